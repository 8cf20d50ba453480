/*
 * Holds two picked bend elements, resets their highlight colours and moves coordinate records by
 * the offset between the two bends. The offset is the difference of the bends' PT_TO points
 * divided by EL_PRITERO.GPS. ShowMessage gives the prompts for picking each bend and for
 * confirming the shift.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Tools;
using RalleTro;

namespace S_Gen
{
	public class ShiftCoordsbyBends
	{
		public EL_PRITERO EL_3D1_Red { get; set; }

		public EL_PRITERO EL_3D1 { get; set; }

		public EL_3D EL_3D2_Red { get; set; }

		public EL_3D EL_3D2 { get; set; }

		/// <summary>
		/// Each element that is set gets its DColor fill back, and any that are null are skipped.
		/// </summary>
		public void Reset()
		{
			if (EL_3D1_Red != null)
			{
				EL_3D1_Red.V3D.Fill = EL_3D1_Red.DColor;
			}
			if (EL_3D1 != null)
			{
				EL_3D1.V3D.Fill = EL_3D1.DColor;
			}
			if (EL_3D2_Red != null)
			{
				EL_3D2_Red.V3D.Fill = EL_3D2_Red.DColor;
			}
			if (EL_3D2 != null)
			{
				EL_3D2.V3D.Fill = EL_3D2.DColor;
			}
		}

		/// <summary>
		/// EL_3D1 and EL_3D2 must both be set. For example, PT_TO.X values of 1000 and 1500 with
		/// GPS = 1000 add 0.5 to every COOR_X.
		/// </summary>
		public void ExecuteShift(List<CII_COOR_TBL> cII_COOR_TBLs)
		{
			double dx = (EL_3D2.PT_TO.X - EL_3D1.PT_TO.X) / EL_PRITERO.GPS;
			double dy = (EL_3D2.PT_TO.Y - EL_3D1.PT_TO.Y) / EL_PRITERO.GPS;
			double dz = (EL_3D2.PT_TO.Z - EL_3D1.PT_TO.Z) / EL_PRITERO.GPS;
			foreach (CII_COOR_TBL cII_COOR_TBL in cII_COOR_TBLs)
			{
				cII_COOR_TBL.COOR_X += dx;
				cII_COOR_TBL.COOR_Y += dy;
				cII_COOR_TBL.COOR_Z += dz;
			}
		}

		public void ExecuteShift(List<SPDF> sPDFs)
		{
			double dx = (EL_3D2.PT_TO.X - EL_3D1.PT_TO.X) / EL_PRITERO.GPS;
			double dy = (EL_3D2.PT_TO.Y - EL_3D1.PT_TO.Y) / EL_PRITERO.GPS;
			double dz = (EL_3D2.PT_TO.Z - EL_3D1.PT_TO.Z) / EL_PRITERO.GPS;
			// Items that have no sReport are skipped, and every coordinate in the other items gets
			// the same offset.
			foreach (SPDF item in sPDFs.Where((SPDF r) => r.sReport != null))
			{
				foreach (CII_COOR_TBL cII_COOR_TBL in item.sReport.CII_COOR_TBLs)
				{
					cII_COOR_TBL.COOR_X += dx;
					cII_COOR_TBL.COOR_Y += dy;
					cII_COOR_TBL.COOR_Z += dz;
				}
			}
		}

		/// <summary>
		/// Categories 1 and 2 only inform the user and return OK. Category 3 returns the user's OK
		/// or Cancel choice. Any other value shows nothing and returns OK.
		/// </summary>
		public MessageBoxResult ShowMessage(int cate)
		{
			MessageBoxResult result = MessageBoxResult.OK;
			if (cate == 1)
			{
				string messageBoxText = "Select a bend from Reference Model!";
				MessageBox.Show(messageBoxText, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else if (cate == 2)
			{
				string messageBoxText2 = "Select a bend from Working Model!";
				MessageBox.Show(messageBoxText2, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else if (cate == 3)
			{
				string messageBoxText3 = "Do you want to shift Reference Model coordinates by matching two bends?";
				result = MessageBox.Show(messageBoxText3, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
			}
			return result;
		}
	}
}

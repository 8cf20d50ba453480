/*
 * Handles the show-report command by turning configuration flags into display and unit settings on
 * the shared sReport object and, in the upgrade run mode, rebuilding the restraint and load
 * tables. It then offers to shift every model coordinate onto a stored origin and rebuilds the
 * grdLoads columns to match the chosen display option and units. Finally it shows status messages
 * and refreshes the element list, the plot and any project spec values. The progress bar steps
 * through 10, 50, 80 and 100, and an error from the restraint upgrade returns early after emptying
 * the grid. Later steps read the unit strings, DisplayOpt and filled tables set earlier, so the
 * order of steps matters.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using S_Report.Properties;
using System;
using System.IO;
using DocumentFormat.OpenXml;
using WinForm = System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace S_Report
{
	/// <summary>
	/// FrmSReport.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class FrmSReport : Window
	{
		private void MnuShowReport_Click(object sender, RoutedEventArgs e)
		{
			// The first group of locals holds the model's own coordinates of the origin node; the
			// "2" group holds the stored origin read back for this job.
			long node = 0;
			double x = 0, y = 0, z = 0;
			long oNode2 = 0;
			double x2 = 0, y2 = 0, z2 = 0;
			double dx, dy, dz;
			string MSG = "";
			bool blShift = false;
			string mBttn = "";
			MessageBoxResult tResult;
			int intProgress;
			string ErrMsg = "";
			int iLine = 0;

			// DisplayOpt packs two choices into one number: 1 means global X/Y/Z columns and 2
			// means vertical/north/east columns.
			if (config_SReport.OPTXYZ.ToBool())
			{
				sReport.DisplayOpt = 1;
			}
			else
			{
				sReport.DisplayOpt = 2;
			}

			// The max option adds 10, giving the four possible values 1, 2, 11 and 12. Later code
			// tests "> 10" for this flag and "1 or 11" for the column layout.
			if (config_SReport.CHKMAX.ToBool())
			{
				sReport.DisplayOpt = sReport.DisplayOpt + 10;
			}

			// Load factor, unit and flag setup and the restraint-table upgrade run only in the
			// upgrade mode; in other modes the values already on sReport are kept.
			if (SReportRunMode == SReportRunModes.UpgradeWithC2Report)
			{
				// The load factor is fixed at 1 for the licence company tested here; otherwise it
				// comes from the configured load margin.
				if (MyLicense.Company == Companies.AIM) sReport.LF = 1;
				else sReport.LF = config_SReport.LOADMARGIN.ToDouble();
				if (config_SReport.CHKKN.ToBool())
				{
					// The single "|" evaluates both comparisons, so the force unit may be written
					// either "N." or "N".
					if (sReport.FUNITS == "N." | sReport.FUNITS == "N")
					{
						sReport.BlkN = true;
						// The load factor also carries the N-to-kN scaling. For example, a margin
						// of 1.1 becomes 0.0011, and the force unit shown in headers becomes "kN".
						sReport.LF = sReport.LF / 1000;
						sReport.FUNITS2 = "kN";
					}
					else
					{
						sReport.BlkN = false;
						sReport.FUNITS2 = sReport.FUNITS;
					}
				}
				else
				{
					sReport.BlkN = false;
					sReport.FUNITS2 = sReport.FUNITS;
				}

				if (config_SReport.CHKFRICTION.ToBool())
				{
					sReport.BlNoFriction = true;
				}
				else
				{
					sReport.BlNoFriction = false;
				}

				if (config_SReport.CHKMINANCHORL.ToBool())
				{
					sReport.BlMinAnchorL = true;
				}
				else
				{
					sReport.BlMinAnchorL = false;
				}

				// The progress bar is set directly on this call's thread, with no separate worker.
				intProgress = 10;
				this.pbProgress.Value = intProgress;

				List<OUTPUT_RESTRAINTS_TBL> elements = sReport.OUTPUT_RESTRAINTS_TBLs;
				// ErrMsg is filled by reference; a non-empty text means the restraint upgrade
				// failed and the rest of the method is skipped.
				sReport.TableUpgrade_OUTPUT_RESTRAINTS_CAESARII(sReport.BlMinAnchorL, ref ErrMsg);

				if (ErrMsg != "")
				{
					// The text is copied to the form's own ErrMsg field so it outlives this local.
					this.ErrMsg = ErrMsg;
					// The load table is emptied and rebound, so the grid shows no rows after a
					// failure. The columns from any earlier run are left in place because the
					// return happens before they are rebuilt.
					sReport.LOADS_TBLs.Clear();
					iLine = sReport.DisplayOpt > 10 ? 0 : 999;
					grdLoads.ItemsSource = sReport.LOADS_TBLs.Where(r => r.CASE != "N/A" && r.LCASE_NUM <= iLine).OrderBy(r => r.SORT);
					intProgress = 0;
					this.pbProgress.Value = intProgress;
					return;
				}
			}

			intProgress = 50;
			this.pbProgress.Value = intProgress;

			// MSG is reused here as the job name passed to the origin lookup, not as a message.
			MSG = sReport.JOBNAME2;
			blShift = false;
			// Without a config folder the lookup is skipped, so oNode2 stays 0 and blShift stays
			// false, and no shift is offered.
			if (SReport.DFolder_Config != "")
			{
				ShiftStressModel.C2_Orgins_Get(MSG, ref oNode2, ref x2, ref y2, ref z2, ref blShift);
			}

			// Takes the first coordinate row whose node equals the stored origin node; if none
			// matches, ct is null and node, x, y and z keep their zero defaults.
			var ct = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == oNode2).Select(r => new { oNode1 = r.COOR_NODE, oX1 = r.COOR_X, oY1 = r.COOR_Y, oZ1 = r.COOR_Z }).FirstOrDefault();
			if (ct != null)
			{
				node = ct.oNode1;
				x = ct.oX1;
				y = ct.oY1;
				z = ct.oZ1;
			}
			if (blShift)
			{
				if (ct != null)
				{
					// A shift is offered only when the model's origin node lies more than 3
					// coordinate units from the stored origin, so small differences are ignored.
					if (node == oNode2 && MyFunctions.Dis(x, y, z, x2, y2, z2) > 3)
					{
						mBttn = "Do you want to shift model as per the previous data?";
						mBttn = mBttn + "\rNode Number: " + node;
						// Inch models show the stored origin in feet-and-inches with 2 decimals;
						// other units print the raw numbers.
						if (sReport.COOR_UNIT_L == Unit_Ls.inch)
						{
							mBttn = mBttn + "\rX: " + MyFunctions.ShowFtInch(x2, 2);
							mBttn = mBttn + "\rY: " + MyFunctions.ShowFtInch(y2, 2);
							mBttn = mBttn + "\rZ: " + MyFunctions.ShowFtInch(z2, 2);
						}
						else
						{
							mBttn = mBttn + "\rX: " + x2;
							mBttn = mBttn + "\rY: " + y2;
							mBttn = mBttn + "\rZ: " + z2;
						}
						tResult = MessageBox.Show(mBttn, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
						if (tResult == MessageBoxResult.Yes)
						{
							// The offset is stored origin minus current position. For example, a
							// current origin at (100, 0, 50) and a stored one at (110, 0, 45) give
							// dx = 10, dy = 0, dz = -5.
							dx = x2 - x;
							dy = y2 - y;
							dz = z2 - z;
							var ct2 = sReport.CII_COOR_TBLs.Select(r2 => r2);
							// The same offset is added in place to every coordinate row, so the
							// whole model moves rigidly and the origin node lands on the stored
							// origin.
							foreach (var ct3 in sReport.CII_COOR_TBLs)
							{
								ct3.COOR_X = ct3.COOR_X + dx;
								ct3.COOR_Y = ct3.COOR_Y + dy;
								ct3.COOR_Z = ct3.COOR_Z + dz;
							}
							// Called after the translation so it works from the shifted
							// coordinates.
							sReport.CreateVBoxes();
						}
					}
				}
			}

			// Filled by the load-table fill below and shown as a warning near the end of the
			// method.
			string restraintMsg = "";

			if (SReportRunMode == SReportRunModes.UpgradeWithC2Report)
			{

				// This setting is passed to the load-table fill as its first argument.
				bool removeRestTableDues = config_SReport.chkMaxDisplTblforLoadTbl.ToBool();

				// The load tables are refilled on every call in upgrade mode, after any coordinate
				// shift above.
				sReport.TableFill_LOADS_TBLs(removeRestTableDues, LOADS_TBL.ValidTs, ref restraintMsg);
				sReport.TableFill_LOADS_VG_TBLs();
				// The trunnion (dummy leg) calculations take their loads from this table; the review
				// window exports them.
				sReport.TableFill_DUMMY_CALC_TBL();

				// ISO names and line numbers are taken from the loaded PDFs only when at least one
				// is present.
				if (sPDFs.Count > 0)
				{
					RalleTro.SPDF.UpdateISONameandLINENOpersPDF(sPDFs, sReport.LOADS_TBLs, sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs, IsUpdateElementswithMulitpleLineNos);
				}
			}

			intProgress = 80;
			this.pbProgress.Value = intProgress;

			// When the max flag is set (DisplayOpt 11 or 12), only rows with LCASE_NUM <= 0 are
			// shown; otherwise any case number up to 999 passes. Unlike the failure path above,
			// rows must also be valid and not "N/A".
			iLine = sReport.DisplayOpt > 10 ? 0 : 999;
			grdLoads.ItemsSource = sReport.LOADS_TBLs.Where(r => r.IsValid && r.CASE != "N/A" && r.LCASE_NUM <= iLine).OrderBy(r => r.SORT);

			// The grid is read-only with fixed order, and its columns are cleared so that repeated
			// calls do not append duplicate columns.
			grdLoads.CanUserAddRows = false;
			grdLoads.CanUserDeleteRows = false;
			grdLoads.CanUserSortColumns = false;
			grdLoads.Columns.Clear();

			// Each column follows the same steps: create with a binding, set cell alignment, add,
			// then size the last-added column. Numbers are right-aligned and text is stretched.
			DataGridTextColumn dataGridTextColumn = new DataGridTextColumn() { Header = "NO.", Binding = new System.Windows.Data.Binding("SORT"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

			// Inch coordinates are shown as feet-and-inches, so the header reads "ft-in"; other
			// units use the enum name.
			string CUNIT = "";
			if (sReport.COOR_UNIT_L == Unit_Ls.inch) CUNIT = "ft-in";
			else CUNIT = sReport.COOR_UNIT_L.ToString();
			dataGridTextColumn = new DataGridTextColumn() { Header = "East Coord.\r[" + CUNIT + "]", Binding = new System.Windows.Data.Binding("C_EAST_SHOW"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			// From here on, most columns also get a 60-pixel minimum width so short values do not
			// collapse them.
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "North Coord.\r[" + CUNIT + "]", Binding = new System.Windows.Data.Binding("C_NORTH_SHOW"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "Elevation\r[" + CUNIT + "]", Binding = new System.Windows.Data.Binding("C_EL_SHOW"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "S. File", Binding = new System.Windows.Data.Binding("CALCNAME"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "Node", Binding = new System.Windows.Data.Binding("NODE"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			// Area and Pipe Spec columns are added only when their config flags are on; the same
			// flags later decide which project spec values are copied.
			if (config_SReport.CHKAREAUSED.ToBool())
			{
				dataGridTextColumn = new DataGridTextColumn() { Header = "Area", Binding = new System.Windows.Data.Binding("LINEAREA"), IsReadOnly = true };
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
				grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
			}

			dataGridTextColumn = new DataGridTextColumn() { Header = "Line No", Binding = new System.Windows.Data.Binding("LINENO"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
			
			if (config_SReport.CHKPIPESPECUSED.ToBool())
			{
				dataGridTextColumn = new DataGridTextColumn() { Header = "Pipe Spec", Binding = new System.Windows.Data.Binding("LINEPIPESPEC"), IsReadOnly = true };
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
				grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
			}

			dataGridTextColumn = new DataGridTextColumn() { Header = "ISO Name", Binding = new System.Windows.Data.Binding("ISONAME"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "NPS\r[inch]", Binding = new System.Windows.Data.Binding("NPS"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "Supp Type", Binding = new System.Windows.Data.Binding("TYPE"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			dataGridTextColumn = new DataGridTextColumn() { Header = "Load Cases", Binding = new System.Windows.Data.Binding("CASE"), IsReadOnly = true };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

			// Numeric formats default to whole numbers. Forces in kN get one decimal, and
			// displacements get one decimal unless the unit is millimetres.
			string lf1 = "0";
			string dis1 = "0";

			if (sReport.FUNITS2 == "kN") lf1 = "0.0";
			if (sReport.DISUNITS != "mm" & sReport.DISUNITS != "mm.") dis1 = "0.0";

			// DisplayOpt 1 or 11 gives global Fx/Fy/Fz and Dx/Dy/Dz columns; 2 or 12 gives the
			// vertical/north/east layout in the else branch.
			if (sReport.DisplayOpt == 1 | sReport.DisplayOpt == 11)
			{
				dataGridTextColumn = new DataGridTextColumn() { Header = "Fx\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FX") };
				dataGridTextColumn.Binding.StringFormat = lf1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Fy\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FY") };
				dataGridTextColumn.Binding.StringFormat = lf1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Fz\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FZ") };
				dataGridTextColumn.Binding.StringFormat = lf1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Dx\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DX") };
				dataGridTextColumn.Binding.StringFormat = dis1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Dy\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY") };
				dataGridTextColumn.Binding.StringFormat = dis1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Dz\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DZ") };
				dataGridTextColumn.Binding.StringFormat = dis1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
			}
			else
			{
				// Vertical force binds to the same FY member that the X/Y/Z layout uses.
				dataGridTextColumn = new DataGridTextColumn() { Header = "F__vertical\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FY") };
				dataGridTextColumn.Binding.StringFormat = lf1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "F__north\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FN") };
				// The three-section format prints positive values with a leading minus and
				// negative values without a sign. With "0.0", 12.3 shows as "-12.3", -5 shows as
				// "5.0" and zero as "0.0". The stored value is not changed.
				if (IsSignTurnedforTrinity("FN"))
				{
					dataGridTextColumn.Binding.StringFormat = "-" + lf1 + ";" + lf1 + ";" + lf1; 
				}
				else
				{
					dataGridTextColumn.Binding.StringFormat = lf1;
				}

				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "F__east\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FE") };
				if (IsSignTurnedforTrinity("FE"))
				{
					dataGridTextColumn.Binding.StringFormat = "-" + lf1 + ";" + lf1 + ";" + lf1;
				}
				else
				{
					dataGridTextColumn.Binding.StringFormat = lf1;
				}
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Dis__north\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DN") };
				if (IsSignTurnedforTrinity("DN"))
				{
					dataGridTextColumn.Binding.StringFormat = "-" + dis1 + ";" + dis1 + ";" + dis1;
				}
				else
				{
					dataGridTextColumn.Binding.StringFormat = dis1;
				}
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				dataGridTextColumn = new DataGridTextColumn() { Header = "Dis__east\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DE") };
				if (IsSignTurnedforTrinity("DE"))
				{
					dataGridTextColumn.Binding.StringFormat = "-" + dis1 + ";" + dis1 + ";" + dis1;
				}
				else
				{
					dataGridTextColumn.Binding.StringFormat = dis1;
				}
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

				// Vertical displacement binds DY, like the X/Y/Z layout, and is never sign-turned.
				dataGridTextColumn = new DataGridTextColumn() { Header = "Dis__vertical\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY") };
				dataGridTextColumn.Binding.StringFormat = dis1;
				// Set HorizontalAlignment for the column's cells
				MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
				grdLoads.Columns.Add(dataGridTextColumn);
				grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

			}

			// Axial and lateral force and displacement columns are added in both layouts; unlike
			// the others, these four are not given an auto width.
			dataGridTextColumn = new DataGridTextColumn() { Header = "F__axial\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FA") };
			dataGridTextColumn.Binding.StringFormat = lf1;
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			dataGridTextColumn = new DataGridTextColumn() { Header = "F__lateral\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FL") };
			dataGridTextColumn.Binding.StringFormat = lf1;
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			dataGridTextColumn = new DataGridTextColumn() { Header = "Dis__axial\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DA") };
			dataGridTextColumn.Binding.StringFormat = dis1;
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			dataGridTextColumn = new DataGridTextColumn() { Header = "Dis__lateral\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DL") };
			dataGridTextColumn.Binding.StringFormat = dis1;
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Right); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);

			dataGridTextColumn = new DataGridTextColumn() { Header = "Remarks", Binding = new System.Windows.Data.Binding("REMARK") };
			// Set HorizontalAlignment for the column's cells
			MyFunctions.SetStyleHorizontalAlignmentforDataGrid(dataGridTextColumn, System.Windows.HorizontalAlignment.Stretch); // Set alignment here
			grdLoads.Columns.Add(dataGridTextColumn);
			grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

			// A null sender means the handler was called from code, so the completion message is
			// skipped.
			if (sender != null)
			{
				// The message depends on the whole load table, not on the filtered rows, so it can
				// report an update even when the grid shows none.
				if (sReport.LOADS_TBLs.Count > 0)
				{
					mBttn = "Load table updated as below.";
				}
				else
				{
					// In the adjust-without-report mode an empty table gets an explanation; in
					// other modes an empty table shows no message.
					if (SReportRunMode == SReportRunModes.AdjustWithoutC2Report)
					{
						mBttn = "No load table to show.\r\nC2 Report includes inputs only.";
					}
					else
					{
						mBttn = "";
					}
				}
				if (mBttn != "") MessageBox.Show(mBttn, "Done", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

			// Shown whatever the sender, so warnings from the load-table fill are not lost when
			// the handler is called from code.
			if (restraintMsg != "")
			{
				MessageBox.Show(restraintMsg, "Importnat Warning!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

			intProgress = 100;
			this.pbProgress.Value = intProgress;

			// The database backup prompt appears only when the Windows user name equals the
			// literal compared here.
			if (WinForm.SystemInformation.UserName == "dev_user01")
			{
				tResult = MessageBox.Show("Do you want to save the data to mdb?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (tResult == MessageBoxResult.Yes)
				{
					DBBackup_SReport.Backup(sReport);
					this.lblStatus.Content = "MDB back-up is complete";
				}
			}
			// The plot and element list are refreshed only when the model has elements. The plot
			// handler is called with null arguments, like a code call.
			if (sReport.CII_EL_TBLs.Count > 0)
			{
				MnuShowPlot_Click(null, null);
				// Sets a static conversion factor from the report's input units.
				LIB_INSUL_TBL.Convf_InsulD = sReport.INPUT_UNITS_TBL.INSUL_DENSITY_CONVF;
				
				// Setting ItemsSource to null first makes the list rebind even when the same
				// collection instance is assigned again.
				lstEL.ItemsSource = null;
				lstEL.ItemsSource = sReport.EL_3DMs;

				UpdateElementListColumnWidth();
			}

			if (sReport.EL_3DMs.Count() > 0)
			{
				if (config_SReport.ISPRJSPECDB.ToBool())
				{
					// The project spec database is created once, on first need, and kept in the
					// field for later calls.
					if (prjSpecDB_SReport == null)
					{
						prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
					}

					// Its tables are filled only while the line spec table is empty, so later
					// calls reuse the loaded data.
					if (prjSpecDB_SReport.S_LINE_SPEC_TBLs.Count() == 0)
					{
						prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
					}
					// Project name and element spec values are copied only when the spec database
					// reports it is available; otherwise elements keep their current values.
					if (prjSpecDB_SReport.IsSPECDBAvailable)
					{
						sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
						EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs,
							config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
					}
				}

				// Rebound again so the list shows any values just copied from the spec database.
				lstEL.ItemsSource = null;
				lstEL.ItemsSource = sReport.EL_3DMs;
				UpdateElementListColumnWidth();

				// If the plot view's review is open, it is run again so it reflects the rebuilt
				// tables.
				if (frmSReportPlotView.IsReviewOn)
				{
					frmSReportPlotView.mnuReview_Click(null, null);
				}

			}
		}

		/// <summary>
		/// Whether the support-load table shows the load or displacement member (FN, FE, DN, DE)
		/// with its sign turned: Trinity's north ones, and its east ones with north along -X.
		/// </summary>
		private bool IsSignTurnedforTrinity(string member)
		{
			// "&&" binds tighter than "||", so for the licence company tested FN and DN are always
			// turned, while FE and DE are turned only when north lies along -X. Any other company
			// gets false for every member.
			return MyLicense.Company == Companies.Trinity && (member == "FN" || member == "DN" || sReport.NorthDir == "-X" && (member == "FE" || member == "DE"));
		}
	}
}

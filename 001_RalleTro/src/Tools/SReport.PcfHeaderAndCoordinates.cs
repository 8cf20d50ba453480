/*
 * Builds the text lines of a PCF file and joins disconnected pipe parts. PCF_Write_Header appends
 * unit, pipeline-reference and file-ID lines, and the unit lines depend on COOR_UNIT_L. PCF_COOR
 * and PCF_COOR2 turn a model point into an east/north/up text triple based on a north direction.
 * PreparePCF_Subpart_for_FicticiousElementforConnection reads the shared segment, element,
 * coordinate and source tables. It adds a connecting pipe between the closest node pair and then
 * merges the two part numbers.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools {
public partial class SReport
	{
		/// <summary>
		/// Every unit other than inch falls to the MM/KGS block. Lines are appended to the caller's
		/// list.
		/// </summary>
		public void PCF_Write_Header(string SFILE_KEY, int jj, string fILE_IDs_Str, ref List<string> lStrings)
		{
			lStrings.Add("ISOGEN-FILES ISOGEN.FLS");
			switch (COOR_UNIT_L)
			{
				case Unit_Ls.inch:
					{
						lStrings.Add("UNITS-BORE  INCH");
						lStrings.Add("UNITS-CO-ORDS  INCH");
						lStrings.Add("UNITS-WEIGHT  LBS");
						lStrings.Add("UNITS-BOLT-DIA  INCH");
						lStrings.Add("UNITS-BOLT-LENGTH  INCH");
						break;
					}
				default:
					{
						lStrings.Add("UNITS-BORE  MM");
						lStrings.Add("UNITS-CO-ORDS  MM");
						lStrings.Add("UNITS-WEIGHT  KGS");
						lStrings.Add("UNITS-BOLT-DIA  MM");
						lStrings.Add("UNITS-BOLT-LENGTH  MM");
						break;
					}
			}
			// jj is zero-based and printed one-based with at least two digits, so SFILE_KEY "A"
			// with jj 0 gives "PIPELINE-REFERENCE    _A_01".
			lStrings.Add("PIPELINE-REFERENCE" + new string(' ', 4) + "_" + SFILE_KEY + "_" + (jj + 1).ToString("00"));
			lStrings.Add(new string(' ', 4) + "ATTRIBUTE38 FILE_IDS:  " + fILE_IDs_Str);
		}

		/// <summary>
		/// The mapping depends on NorthDir. With "-X" the output is (-z, -x, y), and otherwise it
		/// is (x, -z, y). In mm the values first go through an integer conversion, so the "0.0000"
		/// format shows only zeros after the point.
		/// </summary>
		private string PCF_COOR(double x, double y, double z)
		{
			switch (NorthDir)
			{
				case "-X":
					{
						if (COOR_UNIT_L == Unit_Ls.mm)
						{
							return ((-z).ToLong()).ToString("0.0000") + new string(' ', 4) + ((-x).ToLong()).ToString("0.0000") + new string(' ', 4) + (y.ToLong()).ToString("0.0000");
						}

						break;
					}
				default:
					{
						if (COOR_UNIT_L == Unit_Ls.mm)
						{
							return ((x).ToLong()).ToString("0.0000") + new string(' ', 4) + ((-z).ToLong()).ToString("0.0000") + new string(' ', 4) + ((y).ToInt32()).ToString("0.0000");
						}
						// In non-mm units the default case keeps the fractional digits.
						return ((x)).ToString("0.0000") + new string(' ', 4) + (-z).ToString("0.0000") + new string(' ', 4) + y.ToString("0.0000");
					}
			}
			// This is reached only by "-X" in non-mm units, whose case breaks out of the switch.
			return ((-z).ToString("0.0000")) + new string(' ', 4) + ((-x).ToString("0.0000")) + new string(' ', 4) + (y.ToString("0.0000"));
		}

		/// <summary>
		/// It uses the same mapping as PCF_COOR, but the north direction and unit come in as
		/// arguments, so it needs no instance.
		/// </summary>
		private static string PCF_COOR2(double x, double y, double z, string northDir, Unit_Ls cOOR_UNIT_L)
		{
			switch (northDir)
			{
				case "-X":
					{
						if (cOOR_UNIT_L == Unit_Ls.mm)
						{
							return ((-z).ToInt32()).ToString("0.0000") + new string(' ', 4) + ((-x).ToInt32()).ToString("0.0000") + new string(' ', 4) + (y.ToInt32()).ToString("0.0000");
						}
						break;
					}
				default:
					{
						if (cOOR_UNIT_L == Unit_Ls.mm)
						{
							return ((x).ToInt32()).ToString("0.0000") + new string(' ', 4) + ((-z).ToInt32()).ToString("0.0000") + new string(' ', 4) + (y.ToInt32()).ToString("0.0000");
						}
						return (x.ToString("0.0000")) + new string(' ', 4) + ((-z).ToString("0.0000")) + new string(' ', 4) + (y.ToString("0.0000"));
					}
			}
			return ((-z)).ToString("0.0000") + new string(' ', 4) + ((-x).ToString("0.0000")) + new string(' ', 4) + (y.ToString("0.0000"));
		}

		/// <summary>
		/// It returns false and changes nothing when no candidate pair exists. Otherwise it adds
		/// one pipe, shrinks endNodes and relabels parts.
		/// </summary>
		public bool PreparePCF_Subpart_for_FicticiousElementforConnection(int smallestPartNum, List<int> endNodes)
		{
			var sEGM_IDs = (
				from r in PCF_SEGM_TBLs
				where r.SEGM_PART == smallestPartNum
				select r.SEGM_ID).ToList();
			// Union removes duplicate nodes shared by neighbouring elements.
			var nODEs = (
				from r in PCF_EL_TBLs.Where((CII_EL_TBL r) => sEGM_IDs.Contains(r.EL_REF_SEGNO))
				select r.EL_FROM).Union(from r in PCF_EL_TBLs.Where((CII_EL_TBL r) => sEGM_IDs.Contains(r.EL_REF_SEGNO))
									   select r.EL_TO).ToList();
			// This widens the search to segments touching either the part's nodes or the given end
			// nodes.
			var sEGM_IDs2 = (
				from r in PCF_SEGM_TBLs
				where endNodes.Contains(r.SEGM_SNODE) || endNodes.Contains(r.SEGM_ENODE) || nODEs.Contains(r.SEGM_SNODE) || nODEs.Contains(r.SEGM_ENODE)
				select r.SEGM_ID).ToList();
			var nODEs2 = (
				from r in PCF_EL_TBLs.Where((CII_EL_TBL r) => sEGM_IDs2.Contains(r.EL_REF_SEGNO))
				select r.EL_FROM).Union(from r in PCF_EL_TBLs.Where((CII_EL_TBL r) => sEGM_IDs2.Contains(r.EL_REF_SEGNO))
									   select r.EL_TO).ToList();
			// Every candidate node is paired with every end-node coordinate row except its own
			// node. The pairs are sorted by MyFunctions.Dis, and the first pair is the chosen
			// connection.
			var r1_1 = PCF_COOR_TBLs
						.Where((CII_COOR_TBL r) => nODEs2.Contains(r.COOR_NODE))
						.SelectMany((CII_COOR_TBL r1) => PCF_COOR_TBLs.Where((CII_COOR_TBL r) => endNodes.Contains(r.COOR_NODE) && r.COOR_NODE != r1.COOR_NODE), (CII_COOR_TBL r1, CII_COOR_TBL r2) => new
				{
					r1,
					r2
				})
						.OrderBy(a => MyFunctions.Dis(a.r1.COOR_X, a.r1.COOR_Y, a.r1.COOR_Z, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z))
						.Select(a => new
						{
							NODE1 = a.r1.COOR_NODE,
							X1 = a.r1.COOR_X,
							Y1 = a.r1.COOR_Y,
							Z1 = a.r1.COOR_Z,
							NODE2 = a.r2.COOR_NODE,
							X2 = a.r2.COOR_X,
							Y2 = a.r2.COOR_Y,
							Z2 = a.r2.COOR_Z
						}).FirstOrDefault();
			if (r1_1 != null)
			{
				Point3D pos = new Point3D(r1_1.X1, r1_1.Y1, r1_1.Z1);
				Point3D pos2 = new Point3D(r1_1.X2, r1_1.Y2, r1_1.Z2);
				// The new pipe copies area, line number, specs and FID from the first element with
				// EL_REF_SEGNO of zero. First throws if there is none.
				CII_EL_TBL cII_EL_TBL = PCF_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_SEGNO == 0).First();
				// The first segment touching an end node supplies the part number that both parts
				// will take.
				int num = (from r in PCF_SEGM_TBLs
						   where endNodes.Contains(r.SEGM_SNODE) || endNodes.Contains(r.SEGM_ENODE)
						   select r).First().SEGM_PART;
				// The new source row gets the next line number for that FID. Max throws if the FID
				// has no source rows.
				int num2 = (from r in SOURCE_TBLs
							where r.SOUR_FID == cII_EL_TBL.EL_REF_FID
							select r.SOUR_LN).Max() + 1;
				// The connecting pipe is always shown at size "1".
				string line = pCF_NPS_SHOW("1".PSize(), "1".OD_inch());
				TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref num2, cII_EL_TBL.EL_REF_AREA, cII_EL_TBL.EL_REF_LINENO, cII_EL_TBL.EL_REF_PIPESPEC, cII_EL_TBL.EL_INSULSPEC, cII_EL_TBL.EL_REF_FID, r1_1.NODE1, r1_1.NODE2, line, pos, pos2, true);
				// The caller's list loses the joined nodes. Remove drops only one occurrence and
				// does nothing if the node is absent.
				endNodes.Remove(r1_1.NODE1);
				endNodes.Remove(r1_1.NODE2);
				// ToList takes a snapshot before the part numbers are rewritten.
				foreach (REF_SEGM_TBL item in PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => r.SEGM_PART == num || r.SEGM_PART == smallestPartNum).ToList())
				{
					item.SEGM_PART = num;
				}

				return true;
			}
			return false;
		}
	}
}

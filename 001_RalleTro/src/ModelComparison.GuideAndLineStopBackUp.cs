/*
 * Rewrites the REST_TYPEs set of each restraint record in place, replacing code 2 or 4 with 8 or 9
 * according to how the node's COOR_VH vector lines up with the X and Z axes. Two passes first
 * handle codes 2 and 4 at restraints that have a matching coordinate row. A third step turns
 * restraints still holding both codes into 8. A fourth step reclassifies restraints at the start
 * node of certain segments. Each step reads the codes left by the step before, so their order
 * matters.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro
{
    public static partial class ModelComparison
    {
		/// <summary>
		/// Only the REST_TYPEs of items in oRI_REST_TBLs are changed; the other lists are only
		/// searched. Rows are matched on FID plus node number, and each lookup takes the first
		/// match.
		/// </summary>
		public static void ConverSupportsToGuideAndLineStop_BackUp(List<RalleTro.Tools.CII_EL_TBL> cII_EL_TBLs, List<RalleTro.Tools.CII_REST_TBL> cII_REST_TBLs, List<RalleTro.Tools.ORI_REST_TBL> oRI_REST_TBLs, List<RalleTro.Tools.CII_BEND_TBL> cII_BEND_TBLs, List<RalleTro.Tools.CII_COOR_TBL> cII_COOR_TBLs, List<RalleTro.Tools.REF_SEGM_TBL> rEF_SEGM_TBLs)
		{
			RalleTro.Tools.CII_COOR_TBL cII_COOR_TBL;
			// Code 2 becomes 8 when the vector is nearly along Z (|Z| > 0.98), or 9 when it is
			// nearly along X. A vector whose |X| and |Z| are both at or below 0.02, such as a zero
			// one, leaves the code unchanged. The new code is always added before the old one is
			// removed.
			foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(2)))
			{
				cII_COOR_TBL = cII_COOR_TBLs.Where(r => ((r.COOR_FID == r1.REST_FID) && (r.COOR_NODE == r1.REST_NODE))).FirstOrDefault(); if (cII_COOR_TBL != null)
				{
					if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // => Guide
					{
						r1.REST_TYPEs.Add(8);
						r1.REST_TYPEs.Remove(2);
					}
					else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // Line Stop North-South
					{
						r1.REST_TYPEs.Add(9);
						r1.REST_TYPEs.Remove(2);
					}
					else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.02 || cII_COOR_TBL.COOR_VH.Z.Abs() > 0.02)
					{
						// For an oblique vector the choice falls back to the direction of the
						// paired type-2 row; if that row is missing or its X/Z direction is zero,
						// code 2 stays.
						var pair = cII_REST_TBLs.Where(r => ((r.REST_FID == r1.REST_FID) && (r.REST_NODE == r1.REST_NODE) && (r.REST_TYPE == 2))).FirstOrDefault();
						if (pair != null && (pair.REST_DIR_X != 0 || pair.REST_DIR_Z != 0))
						{
							// The absolute dot product in the X-Z plane picks the case: VH with X
							// 0.6 and Z 0.8 against direction (0.6, 0.8) gives 1.0 and code 9,
							// while direction (0.8, -0.6) gives 0.0 and code 8. Values between
							// 0.01 and 0.99 leave code 2.
							if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() > 0.99) // Line Stop North-South
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(2);
							}
							else if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() < 0.01) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(2);
							}
						}
					}
				}
			}
			// Same rules for code 4 with the axes swapped: nearly along X gives 8, nearly along Z
			// gives 9, and the fallback uses the type-4 row.
			foreach (var r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(4)))
			{
				cII_COOR_TBL = cII_COOR_TBLs.Where(r => ((r.COOR_FID == r1.REST_FID) && (r.COOR_NODE == r1.REST_NODE))).FirstOrDefault(); if (cII_COOR_TBL != null)
				{
					if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // => Guide
					{
						r1.REST_TYPEs.Add(8);
						r1.REST_TYPEs.Remove(4);
					}
					else if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // Line Stop East-West
					{
						r1.REST_TYPEs.Add(9);
						r1.REST_TYPEs.Remove(4);
					}
					else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.02 || cII_COOR_TBL.COOR_VH.Z.Abs() > 0.02)
					{
						var pair = cII_REST_TBLs.Where(r => ((r.REST_FID == r1.REST_FID) && (r.REST_NODE == r1.REST_NODE) && (r.REST_TYPE == 4))).FirstOrDefault();
						if (pair != null && (pair.REST_DIR_X != 0 || pair.REST_DIR_Z != 0))
						{
							if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() > 0.99) // Line Stop East-West
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(4);
							}
							else if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() < 0.01) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(4);
							}
						}
					}
				}
			}
			//////
			var segs = from r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(2) && r.REST_TYPEs.Contains(4))
					   join r2 in cII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) on new { F = r1.REST_FID, N = r1.REST_NODE } equals new { F = r2.COOR_FID, N = r2.COOR_NODE }
					   join r3 in rEF_SEGM_TBLs.Where(r => new int[] { 9, 10, 11, 19, 20, 21 }.Contains(r.SEGM_HEADERTYPE)) on new { F = r1.REST_FID, N = r1.REST_NODE } equals new { F = r3.SEGM_FID, N = r3.SEGM_ENODE } into rs3
					   from r3 in rs3.DefaultIfEmpty()
					   where r3 == null
					   select new { r1.REST_FID, r1.REST_NODE };
			// segs holds restraints that still carry both 2 and 4, sit at a node whose vector has
			// length zero, and have no segment of header type 9, 10, 11, 19, 20 or 21 ending at
			// that node. The group join with DefaultIfEmpty and r3 == null keeps only these
			// unmatched restraints. Each one gets 8 and loses both codes.
			foreach (var r2 in segs)
			{
				var r1 = oRI_REST_TBLs.Where(r => (r.REST_FID == r2.REST_FID) && (r.REST_NODE == r2.REST_NODE)).FirstOrDefault();
				if (r1 != null) { r1.REST_TYPEs.Add(8); r1.REST_TYPEs.Remove(2); r1.REST_TYPEs.Remove(4); }
			}
			//////
			var st = from r1 in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(2) || r.REST_TYPEs.Contains(4))
					 join r2 in cII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) on new { F = r1.REST_FID, N = r1.REST_NODE } equals new { F = r2.COOR_FID, N = r2.COOR_NODE }
					 join r3 in rEF_SEGM_TBLs.Where(r => new int[] { 9, 10, 11, 19, 20, 21 }.Contains(r.SEGM_HEADERTYPE)) on new { F = r1.REST_FID, N = r1.REST_NODE } equals new { F = r3.SEGM_FID, N = r3.SEGM_ENODE }
					 select new { r1.REST_FID, r1.REST_NODE, r3.SEGM_SNODE };
			// st pairs each restraint with 2 or 4 at a zero-length-vector node with every listed
			// segment that ends there, and carries that segment's start node. The restraint found
			// at the start node, not the one at the end node, is the one reclassified.
			foreach (var r3 in st)
			{
				var r1 = oRI_REST_TBLs.Where(r => (r.REST_FID == r3.REST_FID) && (r.REST_NODE == r3.SEGM_SNODE)).FirstOrDefault(); if (r1 == null) continue;
				// A bend row whose second node is the end node and third node is the start node
				// enables the full rules, including the direction fallback; without such a row
				// only the axis thresholds apply.
				var r2 = cII_BEND_TBLs.Where(r => ((r.BEND_FID == r3.REST_FID) && (r.BEND_NODE2 == r3.REST_NODE) && (r.BEND_NODE3 == r3.SEGM_SNODE))).FirstOrDefault();
				if (r2 != null)
				{
					cII_COOR_TBL = cII_COOR_TBLs.Where(r => r.COOR_FID == r1.REST_FID && r.COOR_NODE == r1.REST_NODE).FirstOrDefault();
					if (cII_COOR_TBL != null)
					{
						// Code 2 is handled before code 4 and both blocks run, so one restraint
						// can lose both codes.
						if (r1.REST_TYPEs.Contains(2))
						{
							if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(2);
							}
							else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // Line Stop North-South
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(2);
							}
							else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.02 || cII_COOR_TBL.COOR_VH.Z.Abs() > 0.02)
							{
								var pair = cII_REST_TBLs.Where(r => ((r.REST_FID == r1.REST_FID) && (r.REST_NODE == r1.REST_NODE) && (r.REST_TYPE == 2))).FirstOrDefault();
								if (pair != null && (pair.REST_DIR_X != 0 || pair.REST_DIR_Z != 0))
								{
									if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() > 0.99) // Line Stop North-South
									{
										r1.REST_TYPEs.Add(9);
										r1.REST_TYPEs.Remove(2);
									}
									else if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() < 0.01) // => Guide
									{
										r1.REST_TYPEs.Add(8);
										r1.REST_TYPEs.Remove(2);
									}
								}
							}
						}
						if (r1.REST_TYPEs.Contains(4))
						{
							if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(4);
							}
							else if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // Line Stop East-West
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(4);
							}
							else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.02 || cII_COOR_TBL.COOR_VH.Z.Abs() > 0.02)
							{
								var pair = cII_REST_TBLs.Where(r => ((r.REST_FID == r1.REST_FID) && (r.REST_NODE == r1.REST_NODE) && (r.REST_TYPE == 4))).FirstOrDefault();
								if (pair != null && (pair.REST_DIR_X != 0 || pair.REST_DIR_Z != 0))
								{
									if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() > 0.99) // Line Stop East-West
									{
										r1.REST_TYPEs.Add(9);
										r1.REST_TYPEs.Remove(4);
									}
									else if ((pair.REST_DIR_X * cII_COOR_TBL.COOR_VH.X + pair.REST_DIR_Z * cII_COOR_TBL.COOR_VH.Z).Abs() < 0.01) // => Guide
									{
										r1.REST_TYPEs.Add(8);
										r1.REST_TYPEs.Remove(4);
									}
								}
							}
						}
					}
				}
				else
				{
					// Here an oblique vector keeps its code, since this branch has no fallback to
					// the paired direction.
					cII_COOR_TBL = cII_COOR_TBLs.Where(r => r.COOR_FID == r1.REST_FID && r.COOR_NODE == r1.REST_NODE).FirstOrDefault();
					if (cII_COOR_TBL != null)
					{
						if (r1.REST_TYPEs.Contains(2))
						{
							if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(2);
							}
							else if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // Line Stop North-South
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(2);
							}
						}
						if (r1.REST_TYPEs.Contains(4))
						{
							if (cII_COOR_TBL.COOR_VH.X.Abs() > 0.98) // => Guide
							{
								r1.REST_TYPEs.Add(8);
								r1.REST_TYPEs.Remove(4);
							}
							else if (cII_COOR_TBL.COOR_VH.Z.Abs() > 0.98) // Line Stop East-West
							{
								r1.REST_TYPEs.Add(9);
								r1.REST_TYPEs.Remove(4);
							}
						}
					}
				}
			}
		}
    }
}

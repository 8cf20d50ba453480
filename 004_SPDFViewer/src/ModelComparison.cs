/*
 * Reclassifies support restraint type codes from vector and element data.
 * GetGuideOrLineStopfromXorZ maps one CII_REST_TBL of type 2 or 4 to 8 or 9 from the X and Z parts
 * of a vector. ConverSupportsToGuideAndLineStop applies the same thresholds in place to the
 * ORI_REST_TBL records. It converts 2, then 4, using the node's COOR_VH, turns some 8s back into 2
 * plus 4 at zero-length vectors with matching segments, and finally folds the pairs 13+16 and
 * 15+18 into 2 and 4.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using SPDFViewer.Pages;
using System.Windows.Controls;
using System.Windows;
using SPDFViewer.Models;
using SPDFViewer.Pages.CustomResultView;
using System.Runtime.Remoting.Messaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Data.SqlTypes;
using RalleTro.Tools.Models;
using RalleTro.Views;
using System.Windows.Threading;



namespace SPDFViewer
{
	public static partial class ModelComparison
	{
		/// <summary>
		/// Any type other than 2 or 4 is returned as is. A 2 or 4 whose vector meets none of the
		/// thresholds keeps its code too.
		/// </summary>
		public static int GetGuideOrLineStopfromXorZ(CII_REST_TBL cII_REST_TBL, Vector3D cOOR_VH)
		{
			int returnType = cII_REST_TBL.REST_TYPE;
			if (cII_REST_TBL.REST_TYPE == 2)
			{
				if (cOOR_VH.Z.Abs() > 0.98)
				{
					returnType = 8;
				}
				else if (cOOR_VH.X.Abs() > 0.98)
				{
					returnType = 9;
				}
				else if (cOOR_VH.X.Abs() > 0.02 || cOOR_VH.Z.Abs() > 0.02)
				{
					// Dot product of the restraint direction and the vector in the XZ plane. For
					// type 2 with vector (0.6, 0, 0.8), direction (0.6, 0.8) gives 1.0 and returns
					// 9, while direction (0.8, -0.6) gives 0 and returns 8.
					if ((cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z).Abs() > 0.99)
					{
						returnType = 9;
					}
					else if ((cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z).Abs() < 0.01)
					{
						returnType = 8;
					}
				}
			}
			// Tested on REST_TYPE rather than returnType, so a type 2 already mapped above never
			// enters this block. Here the X and Z axis tests swap their results, while the
			// dot-product rule stays the same.
			if (cII_REST_TBL.REST_TYPE == 4)
			{
				if (cOOR_VH.X.Abs() > 0.98)
				{
					returnType = 8;
				}
				else if (cOOR_VH.Z.Abs() > 0.98)
				{
					returnType = 9;
				}
				else if (cOOR_VH.X.Abs() > 0.02 || cOOR_VH.Z.Abs() > 0.02)
				{
					if ((cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z).Abs() > 0.99)
					{
						returnType = 9;
					}
					else if ((cII_REST_TBL.REST_DIR_X * cOOR_VH.X + cII_REST_TBL.REST_DIR_Z * cOOR_VH.Z).Abs() < 0.01)
					{
						returnType = 8;
					}
				}
			}
			return returnType;
		}

		/// <summary>
		/// Edits each ORI_REST_TBL's REST_TYPEs in place and returns nothing. The passes run in
		/// order, and each later pass sees the codes left by the earlier ones.
		/// </summary>
		public static void ConverSupportsToGuideAndLineStop(List<CII_EL_TBL> cII_EL_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<ORI_REST_TBL> oRI_REST_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<REF_SEGM_TBL> rEF_SEGM_TBLs)
		{
			foreach (var oRI_REST_TBL in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(2)).ToList())
			{
				CII_COOR_TBL r1 = cII_COOR_TBLs.FirstOrDefault(r => r.COOR_FID == oRI_REST_TBL.REST_FID && r.COOR_NODE == oRI_REST_TBL.REST_NODE);
				if (r1 != null)
				{
					if (r1.COOR_VH.Z.Abs() > 0.98)
					{
						oRI_REST_TBL.REST_TYPEs.Add(8);
						oRI_REST_TBL.REST_TYPEs.Remove(2);
					}
					else if (r1.COOR_VH.X.Abs() > 0.98)
					{
						oRI_REST_TBL.REST_TYPEs.Add(9);
						oRI_REST_TBL.REST_TYPEs.Remove(2);
					}
					else if (r1.COOR_VH.X.Abs() > 0.02 || r1.COOR_VH.Z.Abs() > 0.02)
					{
						// Only the CII restraint of the same type at this FID and node supplies
						// the direction; with none, the code stays 2.
						CII_REST_TBL cII_REST_TBL = cII_REST_TBLs.FirstOrDefault(r => r.REST_FID == oRI_REST_TBL.REST_FID && r.REST_NODE == oRI_REST_TBL.REST_NODE && r.REST_TYPE == 2);
						if (cII_REST_TBL != null)
						{
							if ((cII_REST_TBL.REST_DIR_X * r1.COOR_VH.X + cII_REST_TBL.REST_DIR_Z * r1.COOR_VH.Z).Abs() > 0.99)
							{
								oRI_REST_TBL.REST_TYPEs.Add(9);
								oRI_REST_TBL.REST_TYPEs.Remove(2);
							}
							else if ((cII_REST_TBL.REST_DIR_X * r1.COOR_VH.X + cII_REST_TBL.REST_DIR_Z * r1.COOR_VH.Z).Abs() < 0.01)
							{
								oRI_REST_TBL.REST_TYPEs.Add(8);
								oRI_REST_TBL.REST_TYPEs.Remove(2);
							}
						}
					}
					else
					{
						// Reached when both X and Z are at most 0.02, including a zero vector. If
						// exactly two elements meet at this node with |EL_REF_VY| above 0.99 and
						// the record also holds 4, the pair 2 and 4 becomes a single 8.
						if (cII_EL_TBLs.Where(r=>r.EL_REF_FID == oRI_REST_TBL.REST_FID && (r.EL_FROM == oRI_REST_TBL.REST_NODE || r.EL_TO == oRI_REST_TBL.REST_NODE) && r.EL_REF_VY.Abs() > 0.99).Count() == 2)
						{
							if (oRI_REST_TBL.REST_TYPEs.Contains(4))
							{
								oRI_REST_TBL.REST_TYPEs.Remove(2);
								oRI_REST_TBL.REST_TYPEs.Remove(4);
								oRI_REST_TBL.REST_TYPEs.Add(8);
							}
						}
					}
				}
			}

			// A record whose 2 was turned into 8 or 9 above but still holds 4 is taken again here,
			// so it can gain a second code from the 4.
			foreach (var oRI_REST_TBL in oRI_REST_TBLs.Where(r => r.REST_TYPEs.Contains(4)))
			{
				CII_COOR_TBL r1 = cII_COOR_TBLs.FirstOrDefault(r => r.COOR_FID == oRI_REST_TBL.REST_FID && r.COOR_NODE == oRI_REST_TBL.REST_NODE);
				if (r1 != null)
				{
					if (r1.COOR_VH.X.Abs() > 0.98)
					{
						oRI_REST_TBL.REST_TYPEs.Add(8);
						oRI_REST_TBL.REST_TYPEs.Remove(4);
					}
					else if (r1.COOR_VH.Z.Abs() > 0.98)
					{
						oRI_REST_TBL.REST_TYPEs.Add(9);
						oRI_REST_TBL.REST_TYPEs.Remove(4);
					}
					else if (r1.COOR_VH.X.Abs() > 0.02 || r1.COOR_VH.Z.Abs() > 0.02)
					{
						CII_REST_TBL cII_REST_TBL = cII_REST_TBLs.FirstOrDefault(r => r.REST_FID == oRI_REST_TBL.REST_FID && r.REST_NODE == oRI_REST_TBL.REST_NODE && r.REST_TYPE == 4);
						if (cII_REST_TBL != null)
						{
							if ((cII_REST_TBL.REST_DIR_X * r1.COOR_VH.X + cII_REST_TBL.REST_DIR_Z * r1.COOR_VH.Z).Abs() > 0.99)
							{
								oRI_REST_TBL.REST_TYPEs.Add(9);
								oRI_REST_TBL.REST_TYPEs.Remove(4);
							}
							else if ((cII_REST_TBL.REST_DIR_X * r1.COOR_VH.X + cII_REST_TBL.REST_DIR_Z * r1.COOR_VH.Z).Abs() < 0.01)
							{
								oRI_REST_TBL.REST_TYPEs.Add(8);
								oRI_REST_TBL.REST_TYPEs.Remove(4);
							}
						}
					}
					else
					{
						if (cII_EL_TBLs.Where(r => r.EL_REF_FID == oRI_REST_TBL.REST_FID && (r.EL_FROM == oRI_REST_TBL.REST_NODE || r.EL_TO == oRI_REST_TBL.REST_NODE) && r.EL_REF_VY.Abs() > 0.99).Count() == 2)
						{
							if (oRI_REST_TBL.REST_TYPEs.Contains(2))
							{
								oRI_REST_TBL.REST_TYPEs.Remove(2);
								oRI_REST_TBL.REST_TYPEs.Remove(4);
								oRI_REST_TBL.REST_TYPEs.Add(8);
							}
						}
					}
				}
			}

			// Selects records holding 8 whose coordinate vector has zero length and whose FID and
			// node match a segment's SEGM_FID and SEGM_ENODE with a header type in the listed set.
			// DefaultIfEmpty followed by the null filter keeps only matched rows, and the Contains
			// checks keep 2 and 4 from being added twice.
			foreach (var doc in from t in
								 (from r1 in oRI_REST_TBLs
								  where r1.REST_TYPEs.Contains(8)
								  join r2 in cII_COOR_TBLs.Where(c => c.COOR_VH.Length == 0)
								  on new { FID = r1.REST_FID, NODE = r1.REST_NODE } equals new { FID = r2.COOR_FID, NODE = r2.COOR_NODE }
								  select new { r1, r2 })
							 join s in rEF_SEGM_TBLs.Where(s => (new[] { 9, 10, 11, 19, 20, 21}).Contains(s.SEGM_HEADERTYPE))
							 on new { FID = t.r1.REST_FID, NODE = t.r1.REST_NODE } equals new { FID = s.SEGM_FID, NODE = s.SEGM_ENODE } into rs3 
							 from r3 in rs3.DefaultIfEmpty()
							 where r3 != null
							 select new { t.r1.REST_FID, t.r1.REST_NODE })
			{
				ORI_REST_TBL oRI_REST = oRI_REST_TBLs
					.Where(r => r.REST_FID == doc.REST_FID && r.REST_NODE == doc.REST_NODE)
						.FirstOrDefault();
				if (oRI_REST != null)
				{
					if(!oRI_REST.REST_TYPEs.Contains(2))
						oRI_REST.REST_TYPEs.Add(2);
					if(!oRI_REST.REST_TYPEs.Contains(4))
						oRI_REST.REST_TYPEs.Add(4);
					oRI_REST.REST_TYPEs.Remove(8);
				}
			}

			// Runs after the axis passes, so a 2 made here is not turned into 8 or 9 during this
			// call.
			foreach (var r in oRI_REST_TBLs.Where(r=>r.REST_TYPEs.Contains(13) && r.REST_TYPEs.Contains(16)).ToList())
			{
				r.REST_TYPEs.Add(2);
				r.REST_TYPEs.Remove(13);
				r.REST_TYPEs.Remove(16);
			}
			
			foreach (var r in oRI_REST_TBLs.Where(r=>r.REST_TYPEs.Contains(15) && r.REST_TYPEs.Contains(18)).ToList())
			{
				r.REST_TYPEs.Add(4);
				r.REST_TYPEs.Remove(15);
				r.REST_TYPEs.Remove(18);
			}
		}
	}
}

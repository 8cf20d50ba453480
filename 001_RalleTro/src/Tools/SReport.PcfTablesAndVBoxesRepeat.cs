/*
 * Derives the PCF element and segment tables from the CII ones, builds VBOX volumes from element
 * end coordinates, and finds nodes where elements with different EL_REF_FID meet. The methods
 * share the SReport tables, such as CII_EL_TBLs, PCF_EL_TBLs and CNODE_TBLs, and CreatePCFTables
 * may write segment numbers back into CII_EL_TBLs.
 */
using RalleTro.Extensions;
using Xbim.Common.Collections;
using DocumentFormat.OpenXml.Vml;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;
using Xbim.IO.Memory;

namespace RalleTro.Tools
{
	public partial class SReport
	{
		public void CreatePCFTables(bool isPipingOnly, bool isforTemporarySegment)
		{
			CopyPCFTables(isPipingOnly);

			// Clears every PCF segment number before the fill, so no value from an earlier run
			// carries over.
			foreach (CII_EL_TBL r in PCF_EL_TBLs) r.EL_REF_SEGNO = 0;
			TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(JunctionNodes_PCF);

			foreach (REF_SEGM_TBL r in PCF_SEGM_TBLs) r.Update_ELIDs(PCF_EL_TBLs); 

			// Temporary-segment runs leave CII_EL_TBLs unchanged; otherwise segment numbers are
			// copied back by EL_ID, and unmatched CII rows keep their old value.
			if (!isforTemporarySegment)
			{
				var table = from r1 in CII_EL_TBLs
							join r2 in PCF_EL_TBLs on r1.EL_ID equals r2.EL_ID
							select new { cII_EL_TBL = r1, pCF_EL_TBL = r2 };

				foreach (var r in table) { r.cII_EL_TBL.EL_REF_SEGNO = r.pCF_EL_TBL.EL_REF_SEGNO; }
			}
		}

		public void CreateVBoxes()
		{
			VBoxes.Clear();
			// Drops to fewer filters only when a stricter one yields nothing: first sized elements
			// not in RBIDswZeroWgt, then any element not in that set, then all elements.
			var els = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1" && !RBIDswZeroWgt.Contains(r.EL_RBAUX)).ToList();
			if (els.Count() == 0) els = CII_EL_TBLs.Where(r => !RBIDswZeroWgt.Contains(r.EL_RBAUX)).ToList();
			if (els.Count() == 0) els = CII_EL_TBLs; 

			// Elements whose end node has no coordinate row get no box.
			var table = from r1 in els
						join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
						join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
						select new
						{
							r1.EL_REF_FID, r1.EL_ID, r1.EL_OD, r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_TO, r1.EL_REF_VZ,
							X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z, PSIZE = r1.EL_REF_PSIZE, X2 = r3.COOR_X, Y2 = r3.COOR_Y, Z2 = r3.COOR_Z
						};

			foreach (var r in table)
			{
				VBOX vbox = new VBOX(NorthDir, r.EL_REF_FID, r.EL_ID, r.PSIZE.PSize_NPS_INCH(), new Point3D(r.X1, r.Y1, r.Z1), 
																new Point3D(r.X2, r.Y2, r.Z2), r.EL_OD, r.EL_TO);
				VBoxes.Add(vbox);
			}
			
			VBox.Update(VBoxes);
		}

		public void Return_Nodes_Continued(ref List<int> nODES_Continued_All, ref List<int> cNODES_Continued_All)
		{
			var vEL_TBLs = new List<CII_EL_TBL>();  //Need a deep copy of CII_EL_TBLs
			foreach (var r in CII_EL_TBLs) { vEL_TBLs.Add(new CII_EL_TBL() { EL_ID = r.EL_ID, EL_FROM = r.EL_FROM, EL_TO = r.EL_TO, EL_REF_FID = r.EL_REF_FID } ); }

			// Remaps anchor CNODE ends to their NODE in the copy only; if both ends match, only
			// EL_FROM changes.
			CNODE_TBLs.Where(r => r.ISANCHOR).ToList().ForEach(r1 => {
				vEL_TBLs.Where(r => r.EL_FROM == r1.CNODE || r.EL_TO == r1.CNODE).ToList().ForEach(r2 => {
					if (r2.EL_FROM == r1.CNODE) r2.EL_FROM = r1.NODE; else r2.EL_TO = r1.NODE;
				});
			});

			// Example: an element with FID 1 ending at node 30 and one with FID 2 starting there
			// put 30 in the list.
			var table = from r1 in vEL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_FROM, r.EL_REF_FID }).Union(vEL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_TO, r.EL_REF_FID }))
						from r2 in vEL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_FROM, r.EL_REF_FID }).Union(vEL_TBLs.Select(r => new { EL_ID = r.EL_ID, NODE = r.EL_TO, r.EL_REF_FID }))
						where r1.EL_REF_FID < r2.EL_REF_FID && r1.NODE == r2.NODE
						select r1.NODE;
			nODES_Continued_All = table.ToList();
			nODES_Continued_All = nODES_Continued_All.Distinct().OrderBy(r => r).ToList();

			string a = string.Join(",", nODES_Continued_All.ToArray());
			// A lambda cannot capture a ref parameter, so a local copy is needed.
			var nc = nODES_Continued_All;
			cNODES_Continued_All = CNODE_TBLs.Where(r => nc.Contains(r.NODE)).Select(r => r.CNODE).Distinct().OrderBy(r => r).ToList();
			a = string.Join(",", cNODES_Continued_All.ToArray());
		}
	}
}

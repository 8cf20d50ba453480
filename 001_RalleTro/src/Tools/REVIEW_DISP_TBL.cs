/*
 * Builds the displacement review rows for a report. TableFill takes the element list, optionally
 * only elements whose EL_REF_FID is not -1, and collects their end nodes. It then joins
 * coordinates, summary displacements with CNODE 0 and per-case output displacements by node,
 * giving a row for each node and load case. Each row gets the IDs of the elements that meet its
 * node.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class REVIEW_DISP_TBL
    {
        public System.Windows.Media.Brush RColor { get; set; }
        public List<int>        DISP_ELIDs      { get; set; } = new List<int>();
        public int              DISP_NODE       { get; set; } = 0;
        /// <summary>
        /// The default "-1" is the marker checked after PSize() to choose the fallback text for
        /// DISP_NPS.
        /// </summary>
        public string           DISP_PSIZE      { get; set; } = "-1";
        public double           DISP_PSIZEN     { get; set; } = 0;
        public string           DISP_NPS        { get; set; } = "";
        //---------------------------------------------
        public string           DISP_CASE       { get; set; } = "";
        public int              DISP_CASE_NUM   { get; set; } = 0;
        public double           DISP_DX         { get; set; } = 0; // Displ X-Direction
        public double           DISP_DY         { get; set; } = 0; // Displ y-Direction
        public double           DISP_DZ         { get; set; } = 0; // Displ Z-Direction
        public double           DISP_DA         { get; set; } = 0; // Displ Axial-Direction
        public double           DISP_DL         { get; set; } = 0; // Displ Lateral-Direction
        public bool             IsValid         { get; set; } = true;
        //---------------------------------------------
        public static void TableFill(SReport _sReport, List<REVIEW_DISP_TBL> rEVIEW_DISP_TBLs, bool isExcludeRefModel)
        {
            var _cii_EL_TBLs = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel)
            {
                _cii_EL_TBLs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }
            // Union drops repeated node numbers, so elements 10->20 and 20->30 give nodes 10, 20
            // and 30, each once.
            var nodeList = (_cii_EL_TBLs.Select(r => r.EL_FROM).Union(_cii_EL_TBLs.Select(r => r.EL_TO))).ToList();
            // Only displacement rows with CNODE equal to 0 take part. Each node is then paired
            // with every output row for that node, so one node yields one result per load case.
            var jegn = _sReport.CII_COOR_TBLs.Where(r => nodeList.Contains(r.COOR_NODE))
                .Join(_sReport.DISPLACEMENTS_TBLs.Where(r => r.CNODE == 0), r1 => r1.COOR_NODE, r2 => r2.NODE, (r1, r2) => new { r1, r2 })
                .Join(_sReport.OUTPUT_DISPLACEMENTS_TBLs, a => a.r2.NODE, r3 => r3.NODE, (a, r3) => new { a.r1.COOR_NODE, a.r1.COOR_REF_PSIZEN, a.r2.DX_MAX, a.r2.DY_MAX, a.r2.DZ_MAX, a.r2.DY_SUS, a.r2.DA_MAX, a.r2.DL_MAX, r3.LCASE_NUM, r3.CASE, r3.DX, r3.DY, r3.DZ, r3.DA, r3.DL, r3.DISUNITS });

            // The list is emptied first, so after the call it holds only this report's rows.
            rEVIEW_DISP_TBLs.Clear();
            foreach (var dd in jegn)
            {
                // The CASE text loses its "CASE " prefix. When LENGTH_CONVF is above 1, DX, DZ, DA
                // and DL are rounded to whole numbers and DY to one decimal; otherwise they get
                // one and two decimals. For example, a DX of 12.34 is kept as 12 or as 12.3.
                rEVIEW_DISP_TBLs.Add(new REVIEW_DISP_TBL
                {
                    DISP_NODE = dd.COOR_NODE,
                    DISP_PSIZEN = dd.COOR_REF_PSIZEN,
                    DISP_NPS = (dd.COOR_REF_PSIZEN.ToString().OD(EL_PRITERO.UNIT_L).ToDouble()).NPSFROMOD(EL_PRITERO.UNIT_L) + "\"",
                    DISP_PSIZE = dd.COOR_REF_PSIZEN.ToString().PSize(),
                    DISP_CASE = dd.CASE.Replace("CASE ", ""),
                    DISP_CASE_NUM = dd.LCASE_NUM,
                    DISP_DX = _sReport.INPUT_UNITS_TBL.LENGTH_CONVF > 1 ? dd.DX.Round(0) : dd.DX.Round(1),
                    DISP_DY = _sReport.INPUT_UNITS_TBL.LENGTH_CONVF > 1 ? dd.DY.Round(1) : dd.DY.Round(2),
                    DISP_DZ = _sReport.INPUT_UNITS_TBL.LENGTH_CONVF > 1 ? dd.DZ.Round(0) : dd.DZ.Round(1),
                    DISP_DA = _sReport.INPUT_UNITS_TBL.LENGTH_CONVF > 1 ? dd.DA.Round(0) : dd.DA.Round(1),
                    DISP_DL = _sReport.INPUT_UNITS_TBL.LENGTH_CONVF > 1 ? dd.DL.Round(0) : dd.DL.Round(1),
                });

                // Element IDs come from the full CII_EL_TBLs, not from the filtered list, and take
                // any element whose from or to node matches. Last() is the row just added.
                rEVIEW_DISP_TBLs.Last().DISP_ELIDs.AddRange(_sReport.CII_EL_TBLs.Where(r => r.EL_FROM == dd.COOR_NODE || r.EL_TO==dd.COOR_NODE).Select(r => r.EL_ID).ToList());
                // When the size has no PSize text, DISP_NPS becomes the plain size followed by the
                // unit name. In mm mode the size is multiplied by 25.4, so 2 becomes "50.8mm".
                if (rEVIEW_DISP_TBLs.Last().DISP_PSIZE== "-1")
                {
                    rEVIEW_DISP_TBLs.Last().DISP_NPS = (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 * rEVIEW_DISP_TBLs.Last().DISP_PSIZEN : rEVIEW_DISP_TBLs.Last().DISP_PSIZEN) + EL_PRITERO.UNIT_L.ToString();
                }

            }

            // Rows with no connected element are dropped.
            rEVIEW_DISP_TBLs.RemoveAll(r => r.DISP_ELIDs.Count == 0);
        }
    }
}

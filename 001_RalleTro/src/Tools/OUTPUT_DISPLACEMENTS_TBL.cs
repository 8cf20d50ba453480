/*
 * Holds one displacement report row per node and case, and builds such rows from summary data.
 * TableFillFromSummaryTable turns each summary row into a sustained row and a maximum row, then
 * tags rows at bend nodes as BEND and rows at restraint nodes as SUPP. The _S properties format
 * the values for display using the length unit held by EL_PRITERO.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class OUTPUT_DISPLACEMENTS_TBL
    {
        public string JOBNAME;

        public DateTime UPDATE_TIME;

        public string CASE;
        public string CATE;

        public string NODE_S { get { return NODE.ToString(); } }

        /// <summary>
        /// Inch output keeps two decimals and any other unit shows whole numbers, so DX 12.345
        /// shows as 12.35 in inches and 12 otherwise.
        /// </summary>
        public string DX_S { get { return DX.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0"); } }
        public string DY_S { get { return DY.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0"); } }
        public string DZ_S { get { return DZ.ToString(EL_PRITERO.UNIT_L == Unit_Ls.inch ? "0.00" : "0"); } }

        public int NODE = 0;

        /// <summary>
        /// TableFillFromSummaryTable marks its sustained rows with -999 and its maximum rows with
        /// 999.
        /// </summary>
        public int LCASE_NUM { set; get; } = 0;

        public double DX = 0;
        public double DY = 0;
        public double DZ = 0;

        public double RX = 0;
        public double RY = 0;
        public double RZ = 0;

        public double DA = 0;
        public double DL { set; get; } = 0;

        public string DISUNITS = "mm";

        public OUTPUT_DISPLACEMENTS_TBL() { }

        public static void TableFillFromSummaryTable(List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<OUTPUT_DISPLACEMENTS_TBL> oUTPUT_DISPLACEMENTS_TBLs)
        {
            // The output list is cleared first, so each call replaces earlier rows; n summary rows
            // give 2n output rows in summary order, each sustained row before its maximum row.
            oUTPUT_DISPLACEMENTS_TBLs.Clear();
            foreach (var r in dISPLACEMENTS_TBLs)
            {
                // The sustained row carries only the vertical displacement; its other components
                // stay 0.
                oUTPUT_DISPLACEMENTS_TBLs.Add(new OUTPUT_DISPLACEMENTS_TBL
                {
                    NODE = r.NODE,
                    LCASE_NUM = -999,
                    DY = r.DY_SUS,
                    CASE = "(SUS)",
                    DISUNITS = EL_PRITERO.UNIT_L.ToString()
                });

                oUTPUT_DISPLACEMENTS_TBLs.Add(new OUTPUT_DISPLACEMENTS_TBL
                {
                    NODE = r.NODE,
                    LCASE_NUM = 999,
                    DX = r.DX_MAX,
                    DY = r.DY_MAX,
                    DZ = r.DZ_MAX,
                    DA = r.DA_MAX,
                    DL = r.DL_MAX,
                    CASE = "(MAX)",
                    DISUNITS = EL_PRITERO.UNIT_L.ToString()
                });
            }

            // Tagging runs after all rows exist, so both rows of a matching node are tagged;
            // restraint tagging runs last and overwrites BEND where a node appears in both tables.
            foreach (var r1 in cII_BEND_TBLs) 
            {
                foreach (var r in oUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.BEND_REF_NODE 
                                                || r.NODE == r1.BEND_NODE1 
                                                || r.NODE == r1.BEND_NODE2 
                                                || r.NODE == r1.BEND_NODE3))
                {
                    r.CATE = "BEND";
                }
            }

            foreach (var i in cII_REST_TBLs.Select(r => r.REST_NODE).Distinct())
            {
                foreach (var r in oUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == i))
                {
                    r.CATE = "SUPP";
                }
            }

        }
    }

}

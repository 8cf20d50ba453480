/*
 * Builds the lists the review grids show from one loaded report: stress rows per node and load
 * case, and support rows per restraint. Each TableFill clears the list it is given and refills it
 * in place, so callers keep the same list instance. When asked, each TableFill first drops
 * elements or supports whose element has EL_REF_FID of -1. Stress rows are tied back to element
 * IDs, directly through element end nodes or else through bends, and rows that find no element are
 * discarded. SFILE_TBL holds per-file counters and dates keyed by an upper-cased file name.
 */
using RalleTro.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace RalleTro.Tools
{
    public class REVIEW_STRESS_TBL
    {
        public Brush RColor { get; set; }
        /// <summary>
        /// Joins coordinate rows for nodes at either end of the kept elements with stress rows on
        /// the node number. This gives one row per node and stress-row match, so a node with three
        /// load cases yields three rows.
        /// </summary>
        public static void TableFill(SReport _sReport, List<REVIEW_STRESS_TBL> rEVIEW_STRESS_TBLs, bool isExcludeRefModel)
        {
            var cII_EL_TBLs = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel)
            {
                // Elements with EL_REF_FID of -1 are dropped here, which removes their nodes from
                // the node set. The element-ID lookup further down still searches the full
                // CII_EL_TBLs.
                cII_EL_TBLs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }
            // Union removes duplicates, so a node shared by two elements appears once and its
            // stress rows are not doubled by the join.
            var nODEs = cII_EL_TBLs.Select(r => r.EL_FROM).Union(cII_EL_TBLs.Select(r => r.EL_TO)).ToList();

            var J2 = (from r1 in _sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE))
                      join r2 in _sReport.STRESSES_TBLs on r1.COOR_NODE equals r2.NODE
                      select new { r1.COOR_NODE, r1.COOR_REF_PSIZEN, r2.ALLOW_STRESS, r2.CODE_STRESS, r2.RATIO, r2.LCASE_NUM, r2.LCASEDESC2, r2.LCASE });

            rEVIEW_STRESS_TBLs.Clear();
            foreach (var r1 in J2)
            {
                // Case text joins number, case and description with spaces, so LCASE_NUM 3 and
                // LCASE "OPE" give text starting "3 OPE ".
                rEVIEW_STRESS_TBLs.Add(new REVIEW_STRESS_TBL
                {
                    STRESS_NODE = r1.COOR_NODE,
                    STRESS_PSIZEN = r1.COOR_REF_PSIZEN,
                    STRESS_NPS = r1.COOR_REF_PSIZEN.ToString().OD(EL_PRITERO.UNIT_L).ToDouble().NPSFROMOD(EL_PRITERO.UNIT_L) + "\"",
                    STRESS_PSIZE = r1.COOR_REF_PSIZEN.ToString().PSize(),
                    STRESS_CASE = $"{r1.LCASE_NUM} {r1.LCASE} {r1.LCASEDESC2}",
                    STRESS_LCASE = r1.LCASE,
                    STRESS_CASE_NUM = r1.LCASE_NUM,
                    STRESS_CODE = r1.CODE_STRESS,
                    STRESS_ALLOW = r1.ALLOW_STRESS,
                    STRESS_RATIO = r1.RATIO
                });
                // Elements whose from or to node is this node supply the element IDs for the row
                // just added, which Last() returns.
                var els1 = _sReport.CII_EL_TBLs.Where(r => r.EL_FROM == r1.COOR_NODE || r.EL_TO == r1.COOR_NODE).Select(r => r.EL_ID);
                if (els1.Count() > 0)
                {
                    rEVIEW_STRESS_TBLs.Last().STRESS_ELIDs.AddRange(els1.ToList());
                }
                else
                {
                    // A node that is no element end is found through bends that list it as any of
                    // their three nodes. Those bends are then mapped to the elements whose
                    // EL_BENDAUX is the bend ID.
                    var els2 = from r1_ in _sReport.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == r1.COOR_NODE || r.BEND_NODE2 == r1.COOR_NODE || r.BEND_NODE3 == r1.COOR_NODE)
                               join r2 in _sReport.CII_EL_TBLs on r1_.BEND_ID equals r2.EL_BENDAUX
                               select r2.EL_ID;
                    rEVIEW_STRESS_TBLs.Last().STRESS_ELIDs.AddRange(els2.ToList());
                }

                // When PSize gives "-1", the NPS text falls back to the numeric size. The size is
                // multiplied by 25.4 when UNIT_L casts to 0 and left as is otherwise, and UNIT_L's
                // name is appended.
                if(rEVIEW_STRESS_TBLs.Last().STRESS_PSIZE == "-1")
                {
                    rEVIEW_STRESS_TBLs.Last().STRESS_NPS = (((int)EL_PRITERO.UNIT_L == 0) ? rEVIEW_STRESS_TBLs.Last().STRESS_PSIZEN * 25.4 : rEVIEW_STRESS_TBLs.Last().STRESS_PSIZEN).ToString() + EL_PRITERO.UNIT_L.ToString();
                }
            }

            // Rows that found neither a direct element nor a bend element are removed, so every
            // remaining row links to at least one element.
            rEVIEW_STRESS_TBLs.RemoveAll(r=>r.STRESS_ELIDs.Count==0);
        }
        public List<int> STRESS_ELIDs { get; set; } = new List<int>();
        public int STRESS_NODE { get; set; } = 0;
        public string STRESS_PSIZE { get; set; } = "-1";
        public double STRESS_PSIZEN { get; set; } = 0;
        public string STRESS_NPS { get; set; } = "";
        public int STRESS_CASE_NUM { get; set; } = 0;
        public string STRESS_LCASE { get; set; } = "";
        public string STRESS_CASE { get; set; } = "";
        public double STRESS_CODE { get; set; } = 0;
        public double STRESS_ALLOW { get; set; } = 0;
        public double STRESS_RATIO { get; set; } = 0;
        public bool IsValid { get; set; } = true;
        /// <summary>
        /// Fixed one-decimal text for display, e.g. 123.456 gives "123.5", using the current
        /// culture's decimal separator.
        /// </summary>
        public string STRESS_CODE_STR => STRESS_CODE.ToString("0.0");
        public string STRESS_ALLOW_STR => STRESS_ALLOW.ToString("0.0");
        public string STRESS_RATIO_STR => STRESS_RATIO.ToString("0.0");
    }

    public class REVIEW_SUPPI_TBL
    {
        public Brush RColor { get; set; }
        public static void TableFill(SReport _sReport, List<REVIEW_SUPPI_TBL> rEVIEW_SUPPI_TBLs, bool isExcludeRefModel)
        {
            var sUPP_3DMs = _sReport.SUPP_3DMs;
            if (isExcludeRefModel)
            {
                sUPP_3DMs = _sReport.SUPP_3DMs.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();
            }

            // Distinct compares the anonymous projection by value, so supports repeated with the
            // same node, NPS, size, OD and restraint ID give one row. Restraints with REST_NODE 0
            // never join.
            var J2 = (from r1 in sUPP_3DMs.Select(r => new { r.NODE, r.NPS, r.PSIZE, r.OD, r.REST_ID }).Distinct()
                      join r2 in _sReport.CII_REST_TBLs.Where(r => r.REST_NODE != 0) on r1.REST_ID equals r2.REST_ID
                      select new { r1.NODE, r1.NPS, r1.PSIZE, r1.OD, r2.REST_TYPE, r2.REST_TYPE_S, r2.REST_TYPE_S2, r2.REST_GAP, r2.REST_MU });
            
            rEVIEW_SUPPI_TBLs.Clear();
            foreach (var r1 in J2)
            {
                rEVIEW_SUPPI_TBLs.Add(new REVIEW_SUPPI_TBL
                {
                    SUPPI_NODE = r1.NODE,
                    SUPPI_NPS = r1.NPS,
                    SUPPI_PSIZE = r1.PSIZE,
                    SUPPI_TYPE = r1.REST_TYPE,
                    SUPPI_TYPE_C2 = r1.REST_TYPE_S,
                    SUPPI_GAP = r1.REST_GAP,
                    SUPPI_MU = r1.REST_MU
                });
            }
        }
        public int SUPPI_NODE { get; set; } = 0;
        public string SUPPI_PSIZE { get; set; } = "-1";
        public string SUPPI_NPS { get; set; } = "";
        public int SUPPI_TYPE { get; set; } = 0;
        public string SUPPI_TYPE_C2 { get; set; } = "";
        public double SUPPI_MU { get; set; } = 0;
        public double SUPPI_GAP { get; set; } = 0;
    }

    public class SFILE_TBL
    {
        public string SFILE_NAME { get; set; }
        /// <summary>
        /// Text before the first underscore of the upper-cased name, e.g. "AB12_REV2.C2" gives
        /// "AB12"; a name without an underscore is returned whole.
        /// </summary>
        public string SFILE_NAMEID => SFILE_NAME.Split('_')[0];
        public bool IsLatest { get; set; } = true;
        public bool IsStressed { get; set; } = true;
        /// <summary>
        /// Starts at the Unix epoch; the Z suffix makes Parse return it converted to local time.
        /// </summary>
        public System.DateTime Date_Stress = System.DateTime.Parse("1970-01-01 00:00:00Z");
        public int CNT_STRESSED { get; set; } = 0;
        public int CNT_NEW { get; set; } = 0;
        public int CNT_LAYOUTCHANGED { get; set; } = 0;
        public int CNT_SUPPORTCHANGED { get; set; } = 0;
        public int CNT_NOTCHANGED { get; set; } = 0;
        public int CNT_NOTFOUND { get; set; } = 0;
        public int CNT_DUPLICATE { get; set; } = 0;
        public System.DateTime Date_Design;
        public SFILE_TBL(string sFILE_NAME)
        {
            SFILE_NAME = sFILE_NAME.ToUpper();
        }
    }

}

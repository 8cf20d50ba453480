/*
 * Builds the support review rows, one per support node and load case, with vertical displacement
 * and restraint forces formatted for display. TableFill joins support models to the load table by
 * node, then to the restraint output by node and load case number. It then replaces the
 * displacement of a support tied to a connected node with its displacement relative to that node,
 * using 9999 when the connected node has no displacement row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools {
    public class REVIEW_SUPP_TBL {
        public System.Windows.Media.Brush RColor { get; set; }
        public int SUPP_NODE { get; set; }=0;
        public int SUPP_CNODE { get; set; } = 0;
        public string SUPP_NODE_S {
            get {
                if (SUPP_CNODE != 0) { 
                return String.Format("{0} @{1}", SUPP_NODE, SUPP_CNODE);
                } else {
                    return SUPP_NODE.ToString();
                }
            }
        }
        public string SUPP_PSIZE { get; set; } = "-1";
        public string SUPP_NPS { get; set; } = "";
        public string SUPP_TYPE { get; set; } = "";
        public string SUPP_TYPE_C2 { get; set; } = "";
        public string SUPP_CASE { get; set; } = "";
        public int SUPP_CASE_NUM { get; set; } = 0;
        public double SUPP_DY { get; set; } = 0;
        public string SUPP_DY_S {
            get {
                if (SUPP_DY == 9999) { return "n/a"; } else {
                    string t = "";
                    // Millimetres get two decimals and other length units three; a leading # marks
                    // a value taken relative to a connected node, as in "#3.50".
                    if (EL_PRITERO.UNIT_L == Unit_Ls.mm) {
                        t = SUPP_DY.ToString("0.00");
                    } else {
                        t = SUPP_DY.ToString("0.000");
                    }
                    if (SUPP_CNODE > 0) { t = "#"+t; }
                    return t; 
                }
            }
        }
        public double SUPP_FY { get; set; } = 0;
        public double SUPP_FA { get; set; } = 0;
        public double SUPP_FL { get; set; } = 0;
        public static void TableFill(SReport _sReport, List<REVIEW_SUPP_TBL> rEVIEW_SUPP_TBLs, bool isExcludeRefModel) {
            var r_8 = _sReport.SUPP_3DMs;
            if (isExcludeRefModel) {
                r_8 = _sReport.SUPP_3DMs.Where(r => r.EL_TBL.EL_REF_FID != -1).ToList();
            }
            // Distinct uses the anonymous type's value equality, so support models at one node
            // with identical node, connected node and size data yield a single set of rows. The
            // second join keys on node and load case together, so each load row pairs only with
            // restraint results of its own case.
            var rsElements = r_8.Select(r => new {r.NODE,r.CNODE,r.NPS,r.OD,r.PSIZE}).Distinct().Join(_sReport.LOADS_TBLs, rsla => rsla.NODE, rslc => rslc.NODE, (rsla, rslc) => new { rsla, rslc })
                .Join(_sReport.OUTPUT_RESTRAINTS_TBLs, rslac => new { NODE = rslac.rslc.NODE, LCASE_NUM = rslac.rslc.LCASE_NUM } , rscd => new { NODE = rscd.NODE, LCASE_NUM = rscd.LCASE_NUM }, (rslac, rscd) => new {
                    NODE = rslac.rsla.NODE, CNODE = rslac.rsla.CNODE, NPS = rslac.rsla.NPS, PSIZE = rslac.rsla.PSIZE,OD=rslac.rsla.OD,
                    TYPE = rslac.rslc.TYPE, TYPE_C2=rslac.rslc.TYPE_C2 , CASE1 = rslac.rslc.CASE, CASE2=rscd.CASE, LCASE_NUM = rslac.rslc.LCASE_NUM, DY = rslac.rslc.DY, FY=rscd.FY, FA = rscd.FA, FL = rscd.FL,
                });
            
               
            rEVIEW_SUPP_TBLs.Clear();
            foreach (var r2 in rsElements) {
                rEVIEW_SUPP_TBLs.Add(new REVIEW_SUPP_TBL { SUPP_NODE = r2.NODE, SUPP_CNODE = r2.CNODE, SUPP_NPS = r2.NPS, SUPP_PSIZE = r2.PSIZE, SUPP_TYPE = r2.TYPE, SUPP_TYPE_C2 = r2.TYPE_C2, 
                    SUPP_CASE = r2.CASE1.Replace("(*)", "") + (r2.CASE2.Contains("MIN") ? "(*)" : ""), SUPP_CASE_NUM = r2.LCASE_NUM, SUPP_DY = r2.DY,
                    SUPP_FY = _sReport.INPUT_UNITS_TBL.FORCE_CONVF >=1? r2.FY.Round(0):r2.FY.Round(1)
                    ,
                    SUPP_FA = _sReport.INPUT_UNITS_TBL.FORCE_CONVF >= 1 ? r2.FA.Round(0) : r2.FA.Round(1)
                    ,
                    SUPP_FL = _sReport.INPUT_UNITS_TBL.FORCE_CONVF >= 1 ? r2.FL.Round(0) : r2.FL.Round(1)
                });

                if (r2.CNODE > 0) {
                    var last=rEVIEW_SUPP_TBLs.Last();
                    // Only the first displacement row for the connected node and case is used; a
                    // support DY of 5.0 and a connected-node DY of 1.5 give 3.5.
                    var cods = _sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == last.SUPP_CNODE && r.LCASE_NUM == last.SUPP_CASE_NUM).FirstOrDefault();
                    if (cods != null) {
                       last.SUPP_DY = last.SUPP_DY - cods.DY;
                    } else {
                        last.SUPP_DY = 9999;
                    }
                }
            }
        }
    }
}

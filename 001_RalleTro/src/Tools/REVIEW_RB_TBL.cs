/*
 * Lists the rigid elements as distinct kinds. TableFill keeps elements with a rigid link (EL_RBAUX
 * above 0) and a known size, optionally only those whose EL_REF_FID is not -1. It joins them to
 * their rigid and 3D model data, groups equal combinations, and makes one row per group with the
 * IDs of all elements in it.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public class REVIEW_RB_TBL
    {
        public System.Windows.Media.Brush RColor { get; set; }
        public List<int>        RB_ELIDs        { get; set; } = new List<int>();
        public string           RB_PSIZE        { get; set; } = "-1";
        public double           RB_LEN          { get; set; } = 0;
        public double           RB_WGT          { get; set; } = 0;
        public int              RB_RATI         { get; set; } = 0;
        public string           RB_TYPE         { get; set; } = "-";
        /// <summary>
        /// RB_NPS stays null until TableFill sets it.
        /// </summary>
        public string           RB_NPS          { get; set; }
        public static void TableFill(SReport _sReport, List<REVIEW_RB_TBL> rEVIEW_RB_TBLs, bool isExcludeRefModel)
        {
            // The list is cleared first, so it holds only this call's groups.
            rEVIEW_RB_TBLs.Clear();
            var _cii_EL_TBLs = _sReport.CII_EL_TBLs;
            if (isExcludeRefModel)
            {
                _cii_EL_TBLs = _sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID != -1).ToList();
            }
            // Length is rounded to one decimal in inch mode and to whole numbers otherwise, and
            // weight to whole numbers. An element whose 3D model is a flange is typed "FLG".
            var jjj = _cii_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_PSIZE != "-1")
                .Join(_sReport.CII_RIGID_TBLs, r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => new { r1, r2 })
                .Join(_sReport.EL_3DMs, a => a.r1.EL_ID, r3 => r3.EL_ID, (a, r3) => new { RB_LEN = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? Math.Round(a.r1.EL_LEN, 1) : Math.Round(a.r1.EL_LEN, 0)), RB_PSIZE = a.r1.EL_REF_PSIZE, RB_RATI = a.r2.RIGI_REF_RATI, RB_WGT = Math.Round(a.r2.RIGI_WGT, 0), a.r1.EL_ID, RB_TYPE = (r3.IsFlange ? "FLG" : "-") }).ToList();

            // Grouping runs on the rounded values, so inch lengths 12.01 and 12.04 both become
            // 12.0 and fall into one row if all other keys match.
            var jjj2 = jjj.GroupBy(r => new { r.RB_LEN, r.RB_PSIZE, r.RB_RATI, r.RB_WGT, r.RB_TYPE }).Select(gr => new { gr.Key.RB_PSIZE, gr.Key.RB_RATI, gr.Key.RB_LEN, gr.Key.RB_WGT, gr.Key.RB_TYPE });

            foreach (var dd in jjj2)
            {
                // RB_ELIDs scans the joined list again for elements with the same five key values,
                // so each element ID ends up in exactly one group.
                rEVIEW_RB_TBLs.Add(new REVIEW_RB_TBL
                {
                    RB_NPS = dd.RB_PSIZE.PSize_NPS() + "\"",
                    RB_PSIZE = dd.RB_PSIZE,
                    RB_RATI = dd.RB_RATI,
                    RB_LEN = dd.RB_LEN,
                    RB_WGT = dd.RB_WGT,
                    RB_TYPE = dd.RB_TYPE,
                    RB_ELIDs = jjj.Where(r => r.RB_PSIZE == dd.RB_PSIZE && r.RB_RATI == dd.RB_RATI && r.RB_LEN == dd.RB_LEN && r.RB_WGT == dd.RB_WGT && r.RB_TYPE == dd.RB_TYPE).Select(r => r.EL_ID).ToList()
                });
            }
        }

    }
}

/*
 * Builds the hanger list CII_HGRD_TBLs from restraint records and pipe element data, and refreshes
 * the 3D support view. For source versions starting with "CII" or "OUT" the existing list is kept
 * and only counted. Otherwise it is rebuilt from REF_REST_TBLs rows of type -1000, and per-node
 * EL_REF_VY ranges decide HGRD_MXSPACE. Every path then drops later entries that repeat a node and
 * renumbers the IDs from 1. ResetSupport runs the restraint fill, this hanger fill and the redraw,
 * in that order.
 */
using HelixToolkit.Wpf;
using System; using System.Collections.Generic; using System.Data;
using System.Drawing; using System.IO;
using System.Linq; using System.Windows; using System.Windows.Media;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen {
    public partial class SGen {
        public void TableFill_CII_HGRDATA(string sOURCE_VER, ref int nOHGRS) {
            int i;
            // Only the first three characters of the version pick the branch; in the "CII" and
            // "OUT" cases the list is left unchanged and nOHGRS gets its current count.
            switch (sOURCE_VER.Left(3)) {
                case "CII":
                    nOHGRS = CII_HGRD_TBLs.Count();
                    break;
                case "OUT":
                    nOHGRS = CII_HGRD_TBLs.Count();
                    break;
                default:
                    CII_HGRD_TBLs.Clear();
                    // The inner join keeps only restraints on nodes that are an EL_FROM or EL_TO
                    // of an element with EL_REF_AVAIL. The two left joins add the min and max
                    // EL_REF_VY over elements ending at the node (VY1) and starting at it (VY2),
                    // left null when no such element exists.
                    var rs2 = from r1 in (from r in REF_REST_TBLs
                                          where r.REST_TYPE == -1000
                                          select r).Distinct()
                              join r2 in (from r in CII_EL_TBLs
                                          where r.EL_REF_AVAIL
                                          select new { NODE = r.EL_FROM }).Distinct()
                                         .Union((from r in CII_EL_TBLs
                                                 where r.EL_REF_AVAIL
                                                 select new { NODE = r.EL_TO }).Distinct())
                                    on r1.REST_NODE equals r2.NODE
                              join r3 in (from r in CII_EL_TBLs
                                          group r by r.EL_TO into gr
                                          select new {
                                              EL_TO = gr.Key,
                                              MIN_VY1 = gr.Min(r => r.EL_REF_VY),
                                              MAX_VY1 = gr.Max(r => r.EL_REF_VY),
                                              EL_BENDAUX = gr.Max(r => r.EL_BENDAUX)
                                          })
                                    on r1.REST_NODE equals r3.EL_TO into r3D
                              from r3 in r3D.DefaultIfEmpty()
                              join r4 in (from r in CII_EL_TBLs
                                          group r by r.EL_FROM into gr
                                          select new {
                                              EL_FROM = gr.Key,
                                              MIN_VY2 = gr.Min(r => r.EL_REF_VY),
                                              MAX_VY2 = gr.Max(r => r.EL_REF_VY),
                                              EL_BENDAUX = gr.Max(r => r.EL_BENDAUX)
                                          })
                                    on r1.REST_NODE equals r4.EL_FROM into r4D
                              from r4 in r4D.DefaultIfEmpty()
                              select new {
                                  r1.REST_NODE,
                                  r1.REST_TAG,
                                  MAX_VY1 = r3 != null ? r3.MAX_VY1.ToString() : null,
                                  MIN_VY1 = r3 != null ? r3.MIN_VY1.ToString() : null,
                                  MAX_VY2 = r4 != null ? r4.MAX_VY2.ToString() : null,
                                  MIN_VY2 = r4 != null ? r4.MIN_VY2.ToString() : null
                              };
                    // nOHGRS counts rows before duplicate nodes are removed below; rs2 is
                    // deferred, so Count and the loop each run the query.
                    nOHGRS = rs2.Count();
                    i = 0;
                    foreach (var r in rs2) {
                        CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                        // The record just added is fetched back by index and filled in place.
                        CII_HGRD_TBL cHGRD = CII_HGRD_TBLs[CII_HGRD_TBLs.Count() - 1];
                        i += 1;
                        cHGRD.HGRD_ID = i;
                        cHGRD.HGRD_NODE = r.REST_NODE;
                        if (r.REST_TAG != "") {
                            // Example: the tag "H1:PART-2" becomes "(H1)"; an empty tag leaves
                            // HGRD_TAG unset.
                            cHGRD.HGRD_TAG = "(" + r.REST_TAG.Replace(":PART-1","").Replace(":PART-2","") + ")";
                        }
                        if (r.MAX_VY1 != null) {
                            // HGRD_MXSPACE becomes -1000 when the largest VY1 is below -0.99 (e.g.
                            // -1.0), or when every VY1 lies within 0.01 of zero (max 0, min 0) and
                            // the smallest VY2 exceeds 0.99 (e.g. 1.0); otherwise it stays unset.
                            if (r.MAX_VY1.ToDouble() < -0.99)
                                cHGRD.HGRD_MXSPACE = -1000d;
                            else if (r.MAX_VY1.ToDouble() < 0.01 && r.MIN_VY1.ToDouble() > -0.01)
                                if (r.MIN_VY2 != null)
                                    if (r.MIN_VY2.ToDouble() > 0.99)
                                        cHGRD.HGRD_MXSPACE = -1000d;
                        }
                    }
                    break;
            }

            // The self-join pairs each entry with any later entry on the same node; those later
            // IDs are removed, so the first entry per node survives.
            var rs2_1 = from r1 in CII_HGRD_TBLs
                        join r2 in CII_HGRD_TBLs on r1.HGRD_NODE equals r2.HGRD_NODE
                        where r1.HGRD_ID < r2.HGRD_ID
                        select r2.HGRD_ID;
            if (rs2_1.Count() > 0) {
                CII_HGRD_TBLs.RemoveAll(r => rs2_1.Contains(r.HGRD_ID));
                // IDs are renumbered 1..n in list order so they stay contiguous after removal.
                i = 0;
                foreach (var rr in CII_HGRD_TBLs) {
                    i += 1;
                    rr.HGRD_ID = i;
                }
            }
        }

        public void ResetSupport(FrmSGenPlot frmSGenPlot) {
            // The restraint table is rebuilt before the hanger fill, and the redraw comes last.
            TableFill_CII_RESTRANT(SOURCE_VER, C2_TARGET_VER);
            int nOHGRS = 0;
            // The returned hanger count is not used here.
            TableFill_CII_HGRDATA(SOURCE_VER, ref nOHGRS);
            frmSGenPlot.Show_Supports_SGen3D(frmSGenPlot.frmSGen.SGenRunMode, true, true);
        }
    }
}

using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableFill_REF_FILES_TBL_PER_SEGMENT_C2PCF()
        {
            REF_FILES_TBLs.Clear();

            int nFileId = -1;
            int nSupCnt = 0;
            int MAX_SUPS_MAX = 9999;
            int MAX_SUPS = 9999;
            // Without the limit, or for other generation cases, 9999 leaves segments effectively
            // unsplit.
            if (IsLimit_MaxSupportPerSEGM && this.C2ISOGenCase == 2)
            {
                MAX_SUPS_MAX = this.MaxSupportPerSEGM;
            }
            foreach (REF_SEGM_TBL r in this.PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE <= 1).OrderBy(r => r.SEGM_SORT))
            {
                nFileId += 1;
                nSupCnt = 0;
                this.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = nFileId, AREA = "_", FLUID = "SEGM", SERIAL = r.SEGM_ID.ToString("000"), PIPESPEC = "_" });

                var sup_Cnt_all = this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == r.SEGM_ID && rr.EL_RESAUX > 0).Count();
                if (sup_Cnt_all > MAX_SUPS_MAX)
                {
                    // Spreads the supports evenly over the fewest files that respect the limit:
                    // for 23 supports and a limit of 10, ceil(23/10) = 3 files and ceil(23/3) = 8
                    // supports per file.
                    MAX_SUPS = Math.Ceiling((double)sup_Cnt_all / (double)Math.Ceiling((double)sup_Cnt_all / (double)MAX_SUPS_MAX).ToInt32()).ToInt32();
                }

                foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == r.SEGM_ID).OrderBy(rr => rr.EL_REF_SORT))
                {
                    rr.EL_REF_FID = nFileId;
                    if (rr.EL_RESAUX > 0)
                    {
                        nSupCnt = nSupCnt + 1;
                    }
                    if (nSupCnt > MAX_SUPS)
                    {
                        nFileId = nFileId + 1;
                        this.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = nFileId, AREA = "_", FLUID = "SEGM", SERIAL = r.SEGM_ID.ToString("000"), PIPESPEC = "_" });
                        nSupCnt = 0;
                    }
                }
            }
            


            // This must run after the header loop, because branch and bend segments take the
            // EL_REF_FID already given to the header element at their junction node.
            foreach (REF_SEGM_TBL r in this.PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE > 1).OrderBy(r => r.SEGM_SORT))
            {
                nFileId += 1;
                if (r.SEGM_HEADERTYPE == 2 || r.SEGM_HEADERTYPE == 10)
                {
                    // The node is wrapped in dashes so that, for example, node 12 does not match
                    // inside 112. First() throws when no other segment passes through the node.
                    REF_SEGM_TBL segm_h = this.PCF_SEGM_TBLs.Where(rr => rr.SEGM_ID != r.SEGM_ID && rr.SEGM_MEMO.Contains("-" + r.SEGM_SNODE.ToString() + "-")).First();
                    int fid_H = this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == segm_h.SEGM_ID && (rr.EL_FROM == r.SEGM_SNODE || rr.EL_TO == r.SEGM_SNODE)).First().EL_REF_FID;
                    foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == r.SEGM_ID))
                    {
                        rr.EL_REF_FID = fid_H;
                    }
                }
                else
                {
                    // For a bend segment, the junction is the bend's reference node, whichever of
                    // its nodes the segment starts at.
                    int bNODE = this.PCF_BEND_TBLs.Where(rr => rr.BEND_NODE1 == r.SEGM_SNODE || rr.BEND_NODE2 == r.SEGM_SNODE || rr.BEND_NODE3 == r.SEGM_SNODE || rr.BEND_REF_NODE == r.SEGM_SNODE).First().BEND_REF_NODE;
                    REF_SEGM_TBL segm_h = this.PCF_SEGM_TBLs.Where(rr => rr.SEGM_ID != r.SEGM_ID && rr.SEGM_MEMO.Contains("-" + bNODE.ToString() + "-")).First();
                    int fid_H = this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == segm_h.SEGM_ID && (rr.EL_FROM == bNODE || rr.EL_TO == bNODE)).First().EL_REF_FID;
                    foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(rr => rr.EL_REF_SEGNO == r.SEGM_ID))
                    {
                        rr.EL_REF_FID = fid_H;
                    }
                }
            }



            // Only files with more than five elements can absorb others, and only files with fewer
            // than five are merged, so a file of exactly five stays as it is.
            List<int> f_ids_big = this.PCF_EL_TBLs.GroupBy(r => r.EL_REF_FID).Where(gr => gr.Count() > 5).Select(gr => gr.Key).ToList();
            foreach (int f_id in this.PCF_EL_TBLs.GroupBy(r => r.EL_REF_FID).Where(gr => gr.Count() < 5).Select(gr => gr.Key))
            {
                List<int> NODEs = this.PCF_EL_TBLs.Where(r => r.EL_REF_FID == f_id).Select(r => r.EL_FROM).Union(this.PCF_EL_TBLs.Where(r => r.EL_REF_FID == f_id).Select(r => r.EL_TO)).Distinct().ToList();
                // A small file joins the first big file that shares any node with it. If none
                // shares a node, it keeps its own id.
                CII_EL_TBL rr = this.PCF_EL_TBLs.Where(r => f_ids_big.Contains(r.EL_REF_FID) && (NODEs.Contains(r.EL_FROM) || NODEs.Contains(r.EL_TO))).FirstOrDefault();
                if (rr != null)
                {
                    foreach (CII_EL_TBL r in this.PCF_EL_TBLs.Where(r => r.EL_REF_FID == f_id).ToList())
                    {
                        r.EL_REF_FID = rr.EL_REF_FID;
                    }
                }
            }




            // This left join keeps the file ids that no element references any more, such as files
            // emptied by merging, and removes them.
            List<int> rs1_3 = (from r1 in this.REF_FILES_TBLs
                               join r2 in this.PCF_EL_TBLs
                                         on r1.FILE_ID equals r2.EL_REF_FID into r2D
                               from r2 in r2D.DefaultIfEmpty()
                               where r2 == null
                               select r1.FILE_ID).ToList();
            this.REF_FILES_TBLs.RemoveAll(r => rs1_3.Contains(r.FILE_ID));
        }

        public void TableUpgrade_REF_FILES_TBL_PER_LINE_ID_AND_SEGMENT_C2PCF()
        {
            int nFileId = -1;
            int nSupCnt = 0;
            int maxSupp = this.MaxSupportPerSEGM;
            // A limit below one disables the split.
            if (maxSupp < 1)
                return;
            // New file ids continue above the highest existing id. Max throws if REF_FILES_TBLs is
            // empty.
            int Nmax = this.REF_FILES_TBLs.Max(r => r.FILE_ID);

            var supp_groups = this.PCF_EL_TBLs.Where(r => r.EL_RESAUX > 0)
                                   .GroupBy(r => new { r.EL_REF_SEGNO, r.EL_REF_FID })
                                   .Where(gr => gr.Count() > maxSupp)
                                   .Select(gr => new { SEGM_ID = gr.Key.EL_REF_SEGNO, F_ID = gr.Key.EL_REF_FID, supp_Count = gr.Count() });

            
            List<string> line_nos = new List<string>();
            foreach (var sr in supp_groups)
            {
                int nSuppCnt_all = sr.supp_Count;
                // This uses the same even split as the first pass: for 23 supports and a limit of
                // 10, each file gets at most 8.
                int maxSUPPs = Math.Ceiling((double)nSuppCnt_all / (double)Math.Ceiling((double)nSuppCnt_all / (double)maxSupp).ToInt32()).ToInt32();

                bool isInnerFID = false;
                nSupCnt = 0;
                foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sr.SEGM_ID && r.EL_REF_FID == sr.F_ID).OrderBy(r => r.EL_REF_SORT).ToList())
                {
                    // isInnerFID is set only after this assignment, so the support that trips the
                    // count stays in the old file and the elements after it move to the newest id.
                    if (isInnerFID) rr.EL_REF_FID = Nmax;
                    if (rr.EL_RESAUX > 0)
                    {
                        nSupCnt++;
                    }
                    if (nSupCnt > maxSUPPs)
                    {
                        Nmax++;
                        isInnerFID = true;
                        // The line number must contain at least one '-' or divStr2[1] throws. The
                        // part before the first dash becomes FLUID and the next part becomes
                        // SERIAL.
                        string[] divStr2 = rr.EL_REF_LINENO.Split('-');
                        this.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = Nmax, AREA = rr.EL_REF_AREA, FLUID = divStr2[0], SERIAL = divStr2[1], PIPESPEC = rr.EL_REF_PIPESPEC });
                        line_nos.Add(rr.EL_REF_LINENO);

                        nSupCnt = 0;
                    }
                }
            }
            // When nothing was split, no branch needs to be reattached.
            if (line_nos.Count == 0) return;

            List<int> segm_ids = supp_groups.Select(r => r.SEGM_ID).ToList();


            int jNode = 0;
            foreach (REF_SEGM_TBL sEGM in this.PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE > 1).OrderBy(r => r.SEGM_SORT))
            {
                nFileId += 1;
                string[] divStr = sEGM.SEGM_MEMO.Split2("-");

                // This finds the element leaving the segment's start node toward the node at index
                // 1 of the memo, on a line that was just split.
                var eL_S = this.PCF_EL_TBLs.Where(r => line_nos.Contains(r.EL_REF_LINENO) && r.EL_REF_SEGNO == sEGM.SEGM_ID && r.EL_FROM == sEGM.SEGM_SNODE && r.EL_TO == divStr[1].ToInt32()).FirstOrDefault();
                if (eL_S != null)
                {
                    if (sEGM.SEGM_HEADERTYPE == 2 || sEGM.SEGM_HEADERTYPE == 10)
                    {
                        jNode = sEGM.SEGM_SNODE;
                    }
                    else
                    {
                        jNode = this.PCF_BEND_TBLs.Where(r => r.BEND_REF_NODE == sEGM.SEGM_SNODE || r.BEND_NODE1 == sEGM.SEGM_SNODE || r.BEND_NODE2 == sEGM.SEGM_SNODE || r.BEND_NODE3 == sEGM.SEGM_SNODE).First().BEND_REF_NODE;
                    }
                    REF_SEGM_TBL segm_h = this.PCF_SEGM_TBLs.Where(r => segm_ids.Contains(r.SEGM_ID) && r.SEGM_MEMO.Contains("-" + jNode.ToString() + "-")).FirstOrDefault();
                    if (segm_h != null)
                    {
                        // The target must be on the same line but in a different file, so that the
                        // branch joins the split piece at the junction.
                        CII_EL_TBL eL_H = this.PCF_EL_TBLs.Where(r => r.EL_REF_FID != eL_S.EL_REF_FID && r.EL_REF_LINENO == eL_S.EL_REF_LINENO && r.EL_REF_SEGNO == segm_h.SEGM_ID && (r.EL_FROM == jNode || r.EL_TO == jNode)).FirstOrDefault();
                        if (eL_H != null)
                        {
                            // Every element of this line in the branch segment moves to the header
                            // piece's file.
                            foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(r => r.EL_REF_LINENO == eL_S.EL_REF_LINENO && r.EL_REF_SEGNO == eL_S.EL_REF_SEGNO))
                            {
                                rr.EL_REF_FID = eL_H.EL_REF_FID;
                            }
                        }
                    }
                }

                // Segments of header type 9 are only reattached at their start node.
                if (sEGM.SEGM_HEADERTYPE == 9)
                {
                    continue;
                }

                // This checks the element arriving at the end node from the second-to-last memo
                // entry.
                var eL_E = this.PCF_EL_TBLs.Where(r => line_nos.Contains(r.EL_REF_LINENO) && r.EL_REF_SEGNO == sEGM.SEGM_ID && r.EL_FROM == divStr[divStr.Count() - 2].ToInt32() && r.EL_TO == sEGM.SEGM_ENODE).FirstOrDefault();
                if (eL_E != null)
                {
                    REF_SEGM_TBL segm_h = this.PCF_SEGM_TBLs.Where(r => segm_ids.Contains(r.SEGM_ID) && r.SEGM_MEMO.Contains("-" + sEGM.SEGM_ENODE.ToString() + "-")).FirstOrDefault();
                    if (segm_h != null)
                    {
                        CII_EL_TBL eL_H = this.PCF_EL_TBLs.Where(r => r.EL_REF_FID != eL_E.EL_REF_FID && r.EL_REF_LINENO == eL_E.EL_REF_LINENO && r.EL_REF_SEGNO == segm_h.SEGM_ID && (r.EL_FROM == sEGM.SEGM_ENODE || r.EL_TO == sEGM.SEGM_ENODE)).FirstOrDefault();
                        if (eL_H != null)
                        {
                            foreach (CII_EL_TBL rr in this.PCF_EL_TBLs.Where(r => r.EL_REF_LINENO == eL_E.EL_REF_LINENO && r.EL_REF_SEGNO == eL_E.EL_REF_SEGNO))
                            {
                                rr.EL_REF_FID = eL_H.EL_REF_FID;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// This writes three lines, SUPPORT, CO-ORDS and SKEY ANCH. ii is raised before each line,
        /// so it ends on the last line number written.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_01_Anchor(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z)
        {
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "SUPPORT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_NODE = aNODE, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "SKEY ANCH", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }

        private void PreparePCF_Subpart_for_Nozzle(int sOUR_COMP_NO, ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z, string nozTag)
        {
            // The "NOZ:" prefix is dropped so that only the tag follows CONNECTION-REFERENCE.
            if (nozTag.StartsWith("NOZ:"))
                nozTag = nozTag.Right(nozTag.Length - 4).Trim();
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "END-CONNECTION-EQUIPMENT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO, SOUR_PSIZEN = nPS_SHOW.ToDouble() });
            ii = ii + 1;
            this.SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CONNECTION-REFERENCE " + nozTag, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID, SOUR_COMP_NO = sOUR_COMP_NO });
        }
    }
}

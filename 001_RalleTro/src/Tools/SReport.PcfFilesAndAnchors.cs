using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Assigns each PCF element a file id (EL_REF_FID) and rebuilds REF_FILES_TBLs with one
        /// entry per file. Main segments (header type 0 or 1) get their own files in SEGM_SORT
        /// order, with a further split when they carry too many supports. Branch segments are then
        /// folded into the file of the segment they join. Small files are merged into a large
        /// neighbour, and file entries left without elements are removed.
        /// </summary>
        public void TableFill_REF_FILES_TBL_PER_SEGMENT_C2PCF()
        {
            REF_FILES_TBLs.Clear();
            int FILE_ID = -1;
            int FILE_ID_CNT = 0;
            // 9999 acts as no limit. A real limit applies only when the per-segment limit is
            // switched on and C2ISOGenCase is 2.
            int MAX_SUPP_PER_LINE = 9999;
            int MAX_SUPP_PER_LINE_for_VERT_VENTS = 9999;
            if (IsLimit_MaxSupportPerSEGM && C2ISOGenCase == 2)
                MAX_SUPP_PER_LINE = MaxSupportPerSEGM;

            // File ids are handed out consecutively from 0 in SEGM_SORT order. FILE_ID_CNT counts
            // supports (EL_RESAUX > 0) in the current file only.
            foreach (REF_SEGM_TBL segm_0 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE <= 1).OrderBy(r => r.SEGM_SORT))
            {
                FILE_ID += 1;
                FILE_ID_CNT = 0;
                REF_FILES_TBLs.Add(new REF_FILES_TBL
                {
                    FILE_ID = FILE_ID,
                    AREA = "_",
                    FLUID = "SEGM",
                    SERIAL = segm_0.SEGM_ID.ToString("000"),
                    PIPESPEC = "_",
                });

                int currCount = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_0.SEGM_ID && r.EL_RESAUX > 0).Count();
                if (currCount > MAX_SUPP_PER_LINE)
                {
                    // The limit is evened out across the files it implies. For example, 23
                    // supports with limit 10 need Ceiling(23/10)=3 files, and Ceiling(23/3)=8
                    // gives a cap of 8 per file instead of 10, 10 and 3.
                    double file_NUM = Math.Ceiling((double)currCount / (int)Math.Ceiling((double)currCount / MAX_SUPP_PER_LINE));
                    MAX_SUPP_PER_LINE_for_VERT_VENTS = file_NUM.ToInt32();
                }

                // Walking in EL_REF_SORT order places each split at a point along the run.
                foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_0.SEGM_ID).OrderBy(r => r.EL_REF_SORT))
                {
                    r.EL_REF_FID = FILE_ID;
                    if (r.EL_RESAUX > 0)

                        FILE_ID_CNT += 1;
                    // The id is set before this test, so the element whose support pushes the
                    // count past the cap stays in the current file. Only the elements after it go
                    // to the new file, whose counter restarts at 0.
                    if (FILE_ID_CNT > MAX_SUPP_PER_LINE_for_VERT_VENTS)
                    {
                        FILE_ID += 1;
                        REF_FILES_TBLs.Add(new REF_FILES_TBL
                        {
                            FILE_ID = FILE_ID,
                            AREA = "_",
                            FLUID = "SEGM",
                            SERIAL = segm_0.SEGM_ID.ToString("000"),
                            PIPESPEC = "_",
                        });
                        FILE_ID_CNT = 0;
                    }
                }
            }
            // Branch segments (header type above 1) never keep a file of their own; their elements
            // take the file of another segment at the joint.
            foreach (REF_SEGM_TBL segm_0 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE > 1).OrderBy(r => r.SEGM_SORT))
            {
                FILE_ID += 1;

                // Types 2 and 10 join at their own start node. The partner is the first other
                // segment whose memo contains that node framed by dashes, and the file comes from
                // its first element starting or ending there. First() throws if either lookup
                // finds nothing, so every such branch must meet a segment filled above.
                if (segm_0.SEGM_HEADERTYPE == 2 || segm_0.SEGM_HEADERTYPE == 10)
                {
                    REF_SEGM_TBL segm_1 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID != segm_0.SEGM_ID && r.SEGM_MEMO.Contains("-" + segm_0.SEGM_SNODE.ToString() + "-")).First();
                    int file_ID_NEW = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_1.SEGM_ID && (r.EL_FROM == segm_0.SEGM_SNODE || r.EL_TO == segm_0.SEGM_SNODE)).First().EL_REF_FID;
                    foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_0.SEGM_ID))
                    {
                        r.EL_REF_FID = file_ID_NEW;
                    }
                }
                else
                {
                    // Other types reach the joint through a bend. The first bend whose three nodes
                    // or reference node match the start node gives BEND_REF_NODE, and the partner
                    // and file are looked up at that node instead.
                    int nodeNo = PCF_BEND_TBLs.Where(r => (r.BEND_NODE1 == segm_0.SEGM_SNODE || r.BEND_NODE2 == segm_0.SEGM_SNODE || r.BEND_NODE3 == segm_0.SEGM_SNODE) || r.BEND_REF_NODE == segm_0.SEGM_SNODE).First().BEND_REF_NODE;
                    REF_SEGM_TBL segm_1 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID != segm_0.SEGM_ID && r.SEGM_MEMO.Contains("-" + nodeNo.ToString() + "-")).First();
                    int file_ID_NEW = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_1.SEGM_ID && (r.EL_FROM == nodeNo || r.EL_TO == nodeNo)).First().EL_REF_FID;
                    foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == segm_0.SEGM_ID))
                    {
                        r.EL_REF_FID = file_ID_NEW;
                    }
                }
            }

            //Verify smaller
            List<int> check_ids = PCF_EL_TBLs.GroupBy(r => r.EL_REF_FID).Where(gr => gr.Count() > 5).Select(gr => gr.Key).ToList();
            // Files with fewer than five elements are merged, while a file of exactly five is left
            // alone. GroupBy buffers its groups when enumeration starts, so changing EL_REF_FID
            // inside the loop does not change which files are visited.
            foreach (int file_id in PCF_EL_TBLs.GroupBy(r => r.EL_REF_FID).Where(gr => gr.Count() < 5).Select(gr => gr.Key))
            {
                List<int> nodes = PCF_EL_TBLs.Where(r => r.EL_REF_FID == file_id).Select(r => r.EL_FROM).Union(PCF_EL_TBLs.Where(r => r.EL_REF_FID == file_id).Select(r => r.EL_TO)).Distinct().ToList();
                // A small file joins the first large file owning an element that shares any end
                // node with it. With no such element it stays as it is.
                CII_EL_TBL r_found = PCF_EL_TBLs.Where(r => check_ids.Contains(r.EL_REF_FID) && (nodes.Contains(r.EL_FROM) || nodes.Contains(r.EL_TO))).FirstOrDefault();
                if (r_found != null)
                {
                    foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_FID == file_id).ToList())
                    {
                        r.EL_REF_FID = r_found.EL_REF_FID;
                    }
                }
            }


            //Delete empty files
            List<int> rs = REF_FILES_TBLs.GroupJoin(PCF_EL_TBLs, r1 => r1.FILE_ID, r2 => r2.EL_REF_FID, (r1, r2D) => new { r1, r2D }).SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a, r2 }).Where(a => a.r2 == null).Select(a => a.a.r1.FILE_ID).ToList();
            REF_FILES_TBLs.RemoveAll(r => rs.Contains(r.FILE_ID));
        }


        /// <summary>
        /// Runs a second pass over the ids from the fill. Any segment-and-file pair with more
        /// supports than MaxSupportPerSEGM is split into new files numbered after the current
        /// highest id, each named from the line data of the element where it begins. Branch
        /// segments of split lines are then reattached to the file of the split segment they meet
        /// at their start or end node.
        /// </summary>
        public void TableUpgrade_REF_FILES_TBL_PER_LINE_ID_AND_SEGMENT_C2PCF()
        {
            int FILE_ID = -1;
            int FILE_ID_CNT = 0;
            // A limit below 1 turns this pass off.
            int maxSupp = MaxSupportPerSEGM;
            if (maxSupp < 1)
                return;

            // Max throws on an empty table, so this must run after REF_FILES_TBLs has entries.
            int currFID = REF_FILES_TBLs.Max(r => r.FILE_ID);
            var grs = PCF_EL_TBLs.Where(r => r.EL_RESAUX > 0).
                GroupBy(r => new { r.EL_REF_SEGNO, r.EL_REF_FID }).Where(gr => gr.Count() > maxSupp).
                Select(gr => new { SEGM_ID = gr.Key.EL_REF_SEGNO, FILE_ID = gr.Key.EL_REF_FID, Supp_Count = gr.Count() }).ToList();

            List<string> line_nos = new List<string>();
            foreach (var r1 in grs)
            {
                int count = r1.Supp_Count;
                // This uses the same even spread as the fill: 23 supports with limit 10 gives a
                // cap of 8 per file.
                int maxSupp1 = (int)Math.Ceiling((double)count / (int)Math.Ceiling((double)count / maxSupp));
                bool isNewFID = false; FILE_ID_CNT = 0;
                foreach (var r in PCF_EL_TBLs.Where(r => r.EL_REF_FID == r1.FILE_ID && r.EL_REF_SEGNO == r1.SEGM_ID).OrderBy(r => r.EL_REF_SORT).ToList())
                {
                    // isNewFID stays false until the first overflow, so elements before it keep
                    // their id. Later elements take currFID, which moves up at each overflow. The
                    // element that trips the cap is handled here before currFID increments, so it
                    // stays with the previous file.
                    if (isNewFID) r.EL_REF_FID = currFID;
                    if (r.EL_RESAUX > 0)
                        FILE_ID_CNT += 1;
                    if (FILE_ID_CNT > maxSupp1)
                    {
                        currFID += 1;
                        isNewFID = true;
                        // The line number must contain a dash: the text before the first dash
                        // becomes FLUID and the next part becomes SERIAL. Without a dash,
                        // divStr_1[1] is out of range.
                        var divStr_1 = r.EL_REF_LINENO.Split('-');
                        REF_FILES_TBLs.Add(new REF_FILES_TBL
                        {
                            FILE_ID = currFID,
                            AREA = r.EL_REF_AREA,
                            FLUID = divStr_1[0],
                            SERIAL = divStr_1[1],
                            PIPESPEC = r.EL_REF_PIPESPEC,
                        });
                        // Records each line where a new file started; the same line can appear
                        // more than once.
                        line_nos.Add(r.EL_REF_LINENO);
                        FILE_ID_CNT = 0;
                    }
                }
            }
            // Without any split, no branch needs reattaching.
            if (line_nos.Count == 0) return;

            // grs was taken as a list before the split, so this reads the segments that went
            // over the limit.
            List<int> segm_ids = grs.Select(r => r.SEGM_ID).ToList();
            int jNode = 0;
            foreach (REF_SEGM_TBL segm_0 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE > 1).OrderBy(r => r.SEGM_SORT))
            {
                FILE_ID += 1;
                var divStr = segm_0.SEGM_MEMO.Split2("-");
                // eL_S is the element of a split line in this branch that runs from the start node
                // to the node at position 1 of the memo split on dashes.
                CII_EL_TBL eL_S = PCF_EL_TBLs.Where(r => line_nos.Contains(r.EL_REF_LINENO) && r.EL_REF_SEGNO == segm_0.SEGM_ID && r.EL_FROM == segm_0.SEGM_SNODE && r.EL_TO == divStr[1].ToInt32()).FirstOrDefault();

                if (eL_S != null)
                {
                    if (segm_0.SEGM_HEADERTYPE == 2 || segm_0.SEGM_HEADERTYPE == 10)
                    {
                        // Types 2 and 10 meet their partner at their own start node.
                        jNode = segm_0.SEGM_SNODE;
                    }
                    else
                    {
                        // Other types meet their partner at the reference node of the first bend
                        // touching the start node; First() throws when there is none.
                        jNode = PCF_BEND_TBLs.Where(r => r.BEND_REF_NODE == segm_0.SEGM_SNODE || r.BEND_NODE1 == segm_0.SEGM_SNODE || r.BEND_NODE2 == segm_0.SEGM_SNODE || r.BEND_NODE3 == segm_0.SEGM_SNODE).First().BEND_REF_NODE;
                    }

                    // Only segments that went over the limit are candidates for the partner.
                    REF_SEGM_TBL segm_1 = PCF_SEGM_TBLs.Where(r => segm_ids.Contains(r.SEGM_ID) && r.SEGM_MEMO.Contains("-" + jNode.ToString() + "-")).FirstOrDefault();
                    if (segm_1 != null)
                    {
                        // eL_S1 is an element on the same line, in that partner segment, touching
                        // jNode and already in a different file. When one is found, every element
                        // of this line in the branch moves to its file.
                        CII_EL_TBL eL_S1 = PCF_EL_TBLs.Where(r => r.EL_REF_FID != eL_S.EL_REF_FID && r.EL_REF_LINENO == eL_S.EL_REF_LINENO && r.EL_REF_SEGNO == segm_1.SEGM_ID && (r.EL_FROM == jNode || r.EL_TO == jNode)).FirstOrDefault();
                        if (eL_S1 != null)
                        {
                            foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_LINENO == eL_S.EL_REF_LINENO && r.EL_REF_SEGNO == eL_S.EL_REF_SEGNO))
                            {
                                r.EL_REF_FID = eL_S1.EL_REF_FID;
                            }
                        }
                    }
                }
                // Type 9 segments are checked only at their start.
                if (segm_0.SEGM_HEADERTYPE == 9)
                {
                    continue;
                }

                // eL_E is the split-line element ending at ENODE and starting at the
                // second-to-last memo entry. It is matched against the split segments the same way
                // as at the start.
                CII_EL_TBL eL_E = PCF_EL_TBLs.Where(r => line_nos.Contains(r.EL_REF_LINENO) && r.EL_REF_SEGNO == segm_0.SEGM_ID &&
                r.EL_FROM == divStr[divStr.Count() - 2].ToInt32() && r.EL_TO == segm_0.SEGM_ENODE).FirstOrDefault();
                if (eL_E != null)
                {
                    REF_SEGM_TBL segm_1 = PCF_SEGM_TBLs.Where(r => segm_ids.Contains(r.SEGM_ID) && r.SEGM_MEMO.Contains("-" + segm_0.SEGM_ENODE.ToString() + "-")).FirstOrDefault();
                    if (segm_1 != null)
                    {
                        CII_EL_TBL eL_S1 = PCF_EL_TBLs.Where(r => r.EL_REF_FID != eL_E.EL_REF_FID && r.EL_REF_LINENO == eL_E.EL_REF_LINENO && r.EL_REF_SEGNO == segm_1.SEGM_ID && (r.EL_FROM == segm_0.SEGM_ENODE || r.EL_TO == segm_0.SEGM_ENODE)).FirstOrDefault();
                        if (eL_S1 != null)
                        {
                            foreach (CII_EL_TBL r in PCF_EL_TBLs.Where(r => r.EL_REF_LINENO == eL_E.EL_REF_LINENO && r.EL_REF_SEGNO == eL_E.EL_REF_SEGNO))
                            {
                                r.EL_REF_FID = eL_S1.EL_REF_FID;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Appends three PCF source rows for an anchor: SUPPORT, CO-ORDS with the formatted point
        /// and nPS_SHOW, and SKEY ANCH. ii is the caller's running line number, raised before each
        /// row so SOUR_LN stays consecutive across calls. Every row carries the same area, line,
        /// spec and file id.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_01_Anchor(ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z)
        {
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "SUPPORT",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}CO-ORDS{new string(' ', 8)}{PCF_COOR(x, y, z)}{nPS_SHOW}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}SKEY ANCH",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
        }
        private void PreparePCF_Subpart_for_Nozzle(ref int ii, int aNODE, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double x, double y, double z, string nozTag)
        {
            // A tag such as "NOZ: N1" keeps only the text after the four-character prefix, trimmed
            // to "N1".
            if (nozTag.StartsWith("NOZ:"))
                nozTag = nozTag.Right(nozTag.Length - 4).Trim();
            // Writes three rows in the same pattern as the anchor, ending with
            // CONNECTION-REFERENCE and the tag.
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "END-CONNECTION-EQUIPMENT",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}CO-ORDS{new string(' ', 8)}{PCF_COOR(x, y, z)}{nPS_SHOW}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
            ii += 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "CONNECTION-REFERENCE " + nozTag,
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID
            });
        }

        /// <summary>
        /// Picks support rows for a point from the pipe direction (vX, vY, vZ). |vX| &gt; 0.99
        /// means the run is almost parallel to X. For two specific licensed companies, such runs
        /// get DOWN restraints: one STOP row, or a LINE and a LISW row. Every other case gets a
        /// pair of opposite GUID rows, and ii is passed on by ref so all rows share the caller's
        /// counter.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_02_X(ref int ii, string nPS_SHOW, string line_area, string line_no, string line_class, int fID, double vX, double vY, double vZ, double x, double y, double z)
        {
            if (MyLicense.Company == Companies.GARNEMEX && Math.Abs(vX) > 0.99)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "STOP", "DOWN");
            }
            else if (MyLicense.Company == Companies.SELTATOR && Math.Abs(vX) > 0.99)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LINE", "DOWN");
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LISW", "DOWN");
            }
            else
            {
                // When NorthDir is "-X" the guides are labelled NORTH and SOUTH; any other setting
                // gives EAST and WEST.
                if (NorthDir == "-X")
                {
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                }
                else
                {
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                }
            }
        }
    }
}

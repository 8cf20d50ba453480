/*
 * Assigns the source files that carry elements to the given C2PCF targets, then writes one output
 * file per target to its Path_PCF. Targets are cleared first, and the candidate list f_ids shrinks
 * as files are handed out. If C2ISOGenCase is 6 and there are enough targets, each target gets one
 * file. Otherwise each target grows from a start segment by taking files that share a node with
 * what it already holds, and any leftover files are then dealt out to targets that have files.
 * Targets are then reordered by smallest node, a set of nodes to annotate is built from the class
 * tables and the caller's lists, and each target's header, source lines and message blocks are
 * written out.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void SavePCF(string sFILE_KEY ,string calPGM, bool isForced_C2ISOBreak, List<C2PCF> c2PCFs, List<Int32> _tEENodes_BackUp, List<C2PCF_NODE_B> nODEs_B, List<C2PCF_NODE_E> nODEs_ISO_End)
        {
            // Reset every target first, because all the assignment steps below append to FILE_IDs
            // and Nodes.
            foreach (C2PCF c2PCF in c2PCFs) { c2PCF.FILE_IDs.Clear(); c2PCF.Nodes.Clear(); }

            // File IDs come in the order of each file's smallest EL_ID. For example, if file 7's
            // first element is EL_ID 3 and file 2's is EL_ID 9, the list is [7, 2].
            List<Int32> f_ids = PCF_EL_TBLs.GroupBy(gr => gr.EL_REF_FID).OrderBy(gr => gr.Min(x => x.EL_ID)).Select(r => r.Key).Distinct().ToList();

            //Eliminate Those which are only in reducers
            foreach (Int32 f_id in f_ids.ToList()) { if (!SOURCE_TBLs.Any(r => r.SOUR_FID == f_id)) f_ids.Remove(f_id); }

            //Find Total Segments Number and enter values in PCF_SGE_TBLs
            List<Int32> segm_Numparts = PCF_SEGM_TBLs.Select(r => r.SEGM_PART).Distinct().ToList();
            // Cap on files per target. For example, 7 files over 3 targets gives ceil(7/3.0) = 3.
            // The growth loops below compare against this only after a full pass, so one pass can
            // go past it.
            Int32 filesCount_Desired = (Int32)Math.Ceiling((Double)f_ids.Count / c2PCFs.Count);
            // Segment volumes are recomputed from the current element table before any assignment.
            foreach (REF_SEGM_TBL r2 in PCF_SEGM_TBLs) { r2.SEGM_VOL = REF_SEGM_TBL.Return_SEGM_VOL(r2.SEGM_ID, PCF_EL_TBLs); }

            // The one-file-per-target mode needs at least as many targets as files. For example,
            // with 4 targets and 3 files, targets 0 to 2 get one file each and target 3 stays
            // empty.
            if (c2PCFs.Count >= f_ids.Count && C2ISOGenCase == 6)
            {
                /*Each ISO for one C2PCF*/

                for (int a = 0; a < f_ids.Count; a++)
                {
                    c2PCFs[a].FILE_IDs.Add(f_ids[a]);
                    // SOUR_NODE.Value throws if a source row of this file has no node, so every
                    // source row must carry one.
                    c2PCFs[a].Nodes = (SOURCE_TBLs.Where(r => r.SOUR_FID == f_ids[a]).Select(r => r.SOUR_NODE.Value).ToList());

                    // The bend nodes of the file's elements are added too. Zero or negative node
                    // numbers are skipped.
                    var bend_Ids = PCF_EL_TBLs.Where(r => r.EL_FILE == f_ids[a]).Select(r => r.EL_BENDAUX).ToList();
                    var bendData = PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID));
                    foreach (CII_BEND_TBL x in bendData)
                    {
                        if (x.BEND_NODE1 > 0) c2PCFs[a].Nodes.Add(x.BEND_NODE1);
                        if (x.BEND_NODE2 > 0) c2PCFs[a].Nodes.Add(x.BEND_NODE2);
                        if (x.BEND_NODE3 > 0) c2PCFs[a].Nodes.Add(x.BEND_NODE3);
                    }

                    // Duplicate nodes from the source rows and the bends are collapsed.
                    c2PCFs[a].Nodes = c2PCFs[a].Nodes.Distinct().ToList();
                    // The start segment is the one holding the most elements of this file. First()
                    // throws unless at least one element has EL_FILE equal to the file ID.
                    c2PCFs[a].StartSEGM_ID = PCF_EL_TBLs.Where(r => r.EL_FILE == f_ids[a]).GroupBy(gr => gr.EL_REF_SEGNO).OrderByDescending(gr => gr.Count()).First().Key;
                }
            }
            else //Default PCF_GEN
            {
                // added_SEGM_IDs records the start segments used in the first pass so the second
                // pass can skip them. c is the index of the last target filled, and -1 means none
                // yet.
                var added_SEGM_IDs = new List<Int32>();
                Int32 c = -1;

                if (segm_Numparts.Count() > 1)
                {
                    // Only segments whose SEGM_MEMO splits on '-' into at least three pieces take
                    // part. They are ordered by the third smallest number among the pieces. For
                    // example, "12-5-30-7" sorts to 5, 7, 12, 30 and ranks by 12. Each SEGM_PART
                    // is taken once, in that order.
                    IEnumerable<Int32> filesITeration2_1_IDs = PCF_SEGM_TBLs.Where(r => r.SEGM_MEMO.Split2('-').Count() >= 3).OrderBy(r => r.SEGM_MEMO.Split2('-').Select(x => x.ToInt32()).OrderBy(x => x).Skip(2).First()).Select(r => r.SEGM_PART).Distinct();
                    foreach (Int32 r2_1 in filesITeration2_1_IDs)
                    {
                        // Within a part, the segment with the most elements becomes the start
                        // segment.
                        Int32 SEGM_ID = PCF_SEGM_TBLs.Where(r => r.SEGM_PART == r2_1).OrderByDescending(r => r.SEGM_NUMEL).First().SEGM_ID;

                        // These are the distinct files whose elements belong to the start segment,
                        // in element order.
                        var files2_1 = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == SEGM_ID).OrderBy(r => r.EL_ID).Select(r => new { r.EL_REF_FID }).Distinct().ToList();

                        // A target is opened only when the segment has files and an unfilled
                        // target remains.
                        if (files2_1.Count() > 0 && c + 1 < c2PCFs.Count)
                        {
                            c++;
                            c2PCFs[c].StartSEGM_ID = SEGM_ID;

                            Boolean ok = false;
                            // The loop repeats passes while a pass accepts at least one file and
                            // the cap has not been reached. The node set grows within a pass, so a
                            // file late in the pass can connect through a file accepted earlier in
                            // the same pass.
                            do
                            {
                                ok = false;
                                // Files already given to any target are dropped before each pass,
                                // so a file never lands in two targets.
                                files2_1 = files2_1.Where(r => f_ids.Contains(r.EL_REF_FID)).ToList();
                                foreach (var r2_1A in files2_1)
                                {
                                    List<Int32> _nodes = SOURCE_TBLs.Where(r => r.SOUR_FID == r2_1A.EL_REF_FID).Select(r => r.SOUR_NODE.Value).ToList();
                                    var bend_Ids = PCF_EL_TBLs.Where(r => r.EL_FILE == r2_1A.EL_REF_FID).Select(r => r.EL_BENDAUX).ToList();
                                    var bendData = PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID));
                                    foreach (CII_BEND_TBL x in bendData)
                                    {
                                        if (x.BEND_NODE1 > 0) _nodes.Add(x.BEND_NODE1);
                                        if (x.BEND_NODE2 > 0) _nodes.Add(x.BEND_NODE2);
                                        if (x.BEND_NODE3 > 0) _nodes.Add(x.BEND_NODE3);
                                    }

                                    // The first file is always accepted. Later files must share at
                                    // least one node. For example, with target nodes {10, 20} and
                                    // file nodes {20, 30}, the shared 20 admits the file.
                                    if (c2PCFs[c].Nodes.Count == 0 || c2PCFs[c].Nodes.Where(r => _nodes.Contains(r)).Count() > 0)
                                    {
                                        ok = true;
                                        c2PCFs[c].Nodes.AddRange(_nodes);

                                        c2PCFs[c].FILE_IDs.Add(r2_1A.EL_REF_FID);
                                        f_ids.Remove(r2_1A.EL_REF_FID);
                                    }
                                }

                            } while (ok && c2PCFs[c].FILE_IDs.Count() < filesCount_Desired);

                            // Nodes can repeat while files are appended, so they are made distinct
                            // once the target is finished.
                            c2PCFs[c].Nodes = c2PCFs[c].Nodes.Distinct().ToList();
                            added_SEGM_IDs.Add(SEGM_ID);
                        }
                    }
                }

                //For the rest which can not go through above procedure AND due to vertical pipes not connected effectively
                if (c2PCFs.Count > (c + 1))
                {
                    // Any targets still unopened are started from unused segments, largest element
                    // count first.
                    var seg_ID = PCF_SEGM_TBLs.Where(r => !added_SEGM_IDs.Contains(r.SEGM_ID)).OrderByDescending(r => r.SEGM_NUMEL);
                    /*in case of CII not in order the below mentioned if will work*/
                    if (seg_ID.Count() < c2PCFs.Where(r => r.Nodes.Count == 0).Count()) seg_ID = PCF_SEGM_TBLs.OrderByDescending(r => r.SEGM_NUMEL);

                    foreach (REF_SEGM_TBL r2_1 in seg_ID)
                    {
                        // This follows the same connectivity growth as the first pass, but
                        // segments are not filtered by SEGM_PART or SEGM_MEMO.
                        var files2_2 = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == r2_1.SEGM_ID).OrderBy(r => r.EL_ID).Select(r => new { r.EL_REF_FID }).Distinct().ToList();
                        if (files2_2.Count() > 0)
                        {
                            c++;
                            c2PCFs[c].StartSEGM_ID = r2_1.SEGM_ID;

                            Boolean ok = false;
                            do
                            {
                                ok = false;
                                files2_2 = files2_2.Where(r => f_ids.Contains(r.EL_REF_FID)).ToList();
                                foreach (var r2_1A in files2_2)
                                {
                                    List<Int32> _nodes = SOURCE_TBLs.Where(r => r.SOUR_FID == r2_1A.EL_REF_FID).Select(r => r.SOUR_NODE.Value).ToList();
                                    var bend_Ids = PCF_EL_TBLs.Where(r => r.EL_FILE == r2_1A.EL_REF_FID).Select(r => r.EL_BENDAUX).ToList();
                                    var bendData = PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID));
                                    foreach (CII_BEND_TBL x in bendData)
                                    {
                                        if (x.BEND_NODE1 > 0) _nodes.Add(x.BEND_NODE1);
                                        if (x.BEND_NODE2 > 0) _nodes.Add(x.BEND_NODE2);
                                        if (x.BEND_NODE3 > 0) _nodes.Add(x.BEND_NODE3);
                                    }

                                    if (c2PCFs[c].Nodes.Count == 0 || c2PCFs[c].Nodes.Where(r => _nodes.Contains(r)).Count() > 0)
                                    {
                                        ok = true;
                                        c2PCFs[c].Nodes.AddRange(_nodes);

                                        c2PCFs[c].FILE_IDs.Add(r2_1A.EL_REF_FID);
                                        f_ids.Remove(r2_1A.EL_REF_FID);
                                    }
                                }

                            } while (ok && c2PCFs[c].FILE_IDs.Count() < filesCount_Desired);

                            c2PCFs[c].Nodes = c2PCFs[c].Nodes.Distinct().ToList();
                            // The segment loop stops once the last target has been opened.
                            if (c == c2PCFs.Count - 1) { break; }
                        }
                    }
                }

                /*For rest PCF files (containing no element)*/
                do
                {
                    // Each pass gives at most one remaining file to each target that already has
                    // files, starting with the target that has the fewest nodes. There is no
                    // node-sharing check here. The outer loop runs until f_ids is empty.
                    foreach (var c2PCF in c2PCFs.Where(r => r.FILE_IDs.Count > 0).OrderBy(r => r.Nodes.Count))
                    {
                        // Candidate source rows belong to unassigned files. Each is paired with
                        // the count of elements whose EL_REF_FID matches its file among this
                        // target's files, using 0 when there is no match. The highest count wins,
                        // and ties keep SOURCE_TBLs order.
                        var r2_1 = SOURCE_TBLs.Where(r1 => f_ids.Contains(r1.SOUR_FID))
                                        .GroupJoin(PCF_EL_TBLs.Where(gr => c2PCF.FILE_IDs.Contains(gr.EL_REF_FID)).GroupBy(gr => gr.EL_REF_FID).Select(gr => new { FID = gr.Key, count = gr.Count() }), r1 => r1.SOUR_FID, r2 => r2.FID, (r1, r2D) => new { r1, r2D })
                                        .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a.r1.SOUR_FID, EL_Count = r2 == null ? 0 : r2.count })
                                        .OrderByDescending(r => r.EL_Count).FirstOrDefault();

                        if (r2_1 != null)
                        {
                            c2PCF.FILE_IDs.Add(r2_1.SOUR_FID);
                            f_ids.Remove(r2_1.SOUR_FID);

                            c2PCF.Nodes.AddRange(SOURCE_TBLs.Where(r => r.SOUR_FID == r2_1.SOUR_FID).Select(r => r.SOUR_NODE.Value).ToList());
                            var bend_Ids = PCF_EL_TBLs.Where(r => r.EL_FILE == r2_1.SOUR_FID).Select(r => r.EL_BENDAUX).ToList();
                            var bendData = PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID));
                            foreach (CII_BEND_TBL x in bendData)
                            {
                                if (x.BEND_NODE1 > 0) c2PCF.Nodes.Add(x.BEND_NODE1);
                                if (x.BEND_NODE2 > 0) c2PCF.Nodes.Add(x.BEND_NODE2);
                                if (x.BEND_NODE3 > 0) c2PCF.Nodes.Add(x.BEND_NODE3);
                            }
                            c2PCF.Nodes = c2PCF.Nodes.Distinct().ToList();

                        }
                    }

                } while (f_ids.Count > 0);
            }


            //Sort C2PCFs Based On Node Reference *
            for (int i = 0; i < c2PCFs.Count() - 1; i++)
            {
                for (int j = i + 1; j < c2PCFs.Count(); j++)
                {
                    if (c2PCFs[i].Nodes.Count > 0 && c2PCFs[j].Nodes.Count > 0 && c2PCFs[j].Nodes.Min(r => r) < c2PCFs[i].Nodes.Min(r => r))
                    {
                        // Contents are swapped instead of list positions, so each Path_PCF stays
                        // at its index and receives the swapped data. The ToList copies are needed
                        // because the source list is cleared before it is refilled.
                        var nodes_J = c2PCFs[j].Nodes.ToList();
                        c2PCFs[j].Nodes.Clear();
                        c2PCFs[j].Nodes.AddRange(c2PCFs[i].Nodes);

                        c2PCFs[i].Nodes.Clear();
                        c2PCFs[i].Nodes.AddRange(nodes_J);

                        var temp_SEGM_ID = c2PCFs[j].StartSEGM_ID;
                        c2PCFs[j].StartSEGM_ID = c2PCFs[i].StartSEGM_ID;
                        c2PCFs[i].StartSEGM_ID = temp_SEGM_ID;

                        var files_J = c2PCFs[j].FILE_IDs.ToList();
                        c2PCFs[j].FILE_IDs.Clear();
                        c2PCFs[j].FILE_IDs.AddRange(c2PCFs[i].FILE_IDs);

                        c2PCFs[i].FILE_IDs.Clear();
                        c2PCFs[i].FILE_IDs.AddRange(files_J);

                    }
                }
            }

            /*Build PCF*/
            List<Int32> nODEs_Show = new List<Int32>();

            // For one licensed company value, a restraint node is shown only if it has no
            // connected node or its type is not 1. For all other companies, both restraint nodes
            // and connected nodes are shown.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                nODEs_Show = CII_REST_TBLs.Where(r => r.REST_NODE > 0 && (r.REST_CNODE == 0 || r.REST_TYPE != 1)).Select(r => r.REST_NODE).Distinct().ToList();
            }
            else
            {
                nODEs_Show = CII_REST_TBLs.Where(r => r.REST_NODE > 0).Select(r => r.REST_NODE).Distinct().ToList();
                nODEs_Show.AddRange(CII_REST_TBLs.Where(r => r.REST_CNODE > 0).Select(r => r.REST_CNODE).Distinct().ToList());
            }

            // Bends whose usage contains the support label (compared in upper case, label trimmed)
            // add their reference node.
            List<Int32> bendIDswithSupport = PCF_BEND_TBLs.Where(r => r.BEND_USAGE.ToUpper().Contains(CII_FromTo.BENDNODELBL_SUPPORT_FROM.ToUpper().Trim())).Select(r => r.BEND_ID).ToList();
            nODEs_Show.AddRange(PCF_BEND_TBLs.Where(r => bendIDswithSupport.Contains(r.BEND_ID)).Select(r => r.BEND_REF_NODE));

            nODEs_Show.AddRange(_tEENodes_BackUp);
            nODEs_Show.AddRange(REF_NODENAME_TBLs.Where(r => r.NNAM_SHOW.StartsWith("NOZ: ")).Select(r => r.NNAM_NODE));
            // For reducer elements, the larger of the from and to node numbers is used. For
            // example, from 30 to 40 gives 40.
            nODEs_Show.AddRange(PCF_EL_TBLs.Where(r => r.EL_REDAUX > 0).Select(r => r.EL_FROM > r.EL_TO ? r.EL_FROM : r.EL_TO));
            nODEs_Show.AddRange(L_HANGERS_TBLs.Select(r => r.NODE).ToList());

            //Start isNodeEndOfISO
            List<Int32> f_IDs_ISO = new List<int>();
            // This finds end or branch point nodes that are single within one target's files but
            // not single across all files. Those nodes continue in another output file. For
            // example, an END-POINT node 200 seen once in target 0 and once in target 1 has a
            // global count of 2, so it is not removed and is flagged. A null node is counted as 0
            // through GetValueOrDefault.
            if (C2ISOGenCase != 6)
            {
                List<Int32> endNodes_ISO = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.Contains("END-POINT") || r.SOUR_CONTENTS.Contains("BRANCH1-POINT") || r.SOUR_CONTENTS.Contains("BRANCH2-POINT")).GroupBy(r => r.SOUR_NODE).Where(gr => gr.Count() == 1).Select(gr => gr.Key.GetValueOrDefault()).ToList();

                foreach (C2PCF c2PCF in c2PCFs)
                {
                    IEnumerable<Int32> f_ISO = SOURCE_TBLs.Where(r => c2PCF.FILE_IDs.Contains(r.SOUR_FID) && (r.SOUR_CONTENTS.Contains("END-POINT") || r.SOUR_CONTENTS.Contains("BRANCH1-POINT") || r.SOUR_CONTENTS.Contains("BRANCH2-POINT"))).GroupBy(r => r.SOUR_NODE).Where(gr => gr.Count() == 1).Select(gr => gr.Key.GetValueOrDefault());

                    f_IDs_ISO.AddRange(f_ISO.ToList());
                }

                f_IDs_ISO.RemoveAll(r => endNodes_ISO.Contains(r));

                //End  isNodeEndOfISO
            }


            // These are the nodes that may get any annotation. A node gets blocks only if it also
            // lies in the target's own Nodes.
            List<Int32> nODEs_ToStopCase1 = new List<Int32>();
            nODEs_ToStopCase1.AddRange(nODEs_Show);
            nODEs_ToStopCase1.AddRange(nODEs_B.Select(r => r.NODE));

            nODEs_ToStopCase1.AddRange(f_IDs_ISO);
            nODEs_ToStopCase1.AddRange(nODEs_ISO_End.Select(r => r.NODE));
            nODEs_ToStopCase1 = nODEs_ToStopCase1.Distinct().ToList();

            Int32 k = -1;

            var f_IDs_ISO_Lst = PCF_EL_TBLs.Select(r => r.EL_REF_FID).Distinct().ToList();

            /*allocate isoNo_s to c2PCF based on file Order */
            foreach (C2PCF c2PCF in c2PCFs)
            {
                // k is the zero-based output index passed to the header writer.
                k++;
                List<String> lines = new List<string>();

                PCF_Write_Header(sFILE_KEY, k, c2PCF.FILE_IDs_Str, ref lines);
                // Source lines are copied verbatim, ordered by file and then by line number.
                lines.AddRange(SOURCE_TBLs.Where(r => c2PCF.FILE_IDs.Contains(r.SOUR_FID)).OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN).Select(r => r.SOUR_CONTENTS).ToList());

                // This left-joins each annotated node to its coordinates and restraint notes. A
                // missing coordinate gives 0, 0, 0 and missing notes give "". Several coordinate
                // or note rows for one node produce several rows, and each row writes its own
                // blocks.
                var let = nODEs_ToStopCase1.Where(r1 => c2PCF.Nodes.Contains(r1))
                            .GroupJoin(PCF_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, rs2) => new { r1, rs2 })
                            .SelectMany(a => a.rs2.DefaultIfEmpty(), (a, r2) => new { a.r1, r2 })
                            .GroupJoin(REST_NOTE_TBLs, a => a.r1, r4 => r4.REST_NODE, (a, rs4) => new { a, rs4 })
                            .SelectMany(a => a.rs4.DefaultIfEmpty(), (a, r4) => new { a.a.r1, a.a.r2, r4 })
                            .OrderBy(a => a.r1)
                            .Select(a => new { COOR_NODE = a.r1, X = a.r2 != null ? a.r2.COOR_X : 0d, Y = a.r2 != null ? a.r2.COOR_Y : 0d, Z = a.r2 != null ? a.r2.COOR_Z : 0d, INPUT_NOTE = a.r4 != null ? a.r4.REST_NOTE_INPUT : "", OUTPUT_NOTE = a.r4 != null ? a.r4.REST_NOTE_OUTPUT : "", INPUT_NOTE2 = a.r4 != null ? a.r4.REST_NOTE_INPUT2 : "", INPUT_NOTE3 = a.r4 != null ? a.r4.REST_NOTE_INPUT3 : "" });

                foreach (var r5 in let)
                {
                    // Shown nodes get a round message labelled with the node number.
                    if (nODEs_Show.Contains(r5.COOR_NODE))
                    {
                        lines.Add("MESSAGE-ROUND");
                        lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                        lines.Add(new string(' ', 4) + "TEXT" + new string(' ', 1) + r5.COOR_NODE);
                        lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                    }

                    // Input and output notes are combined with '$'. For example, "A" and "B" give
                    // "A$B", and only "B" gives "B".
                    if (r5.INPUT_NOTE != "" || r5.OUTPUT_NOTE != "")
                    {
                        String _str = "";
                        if (r5.INPUT_NOTE != "")
                        {
                            _str = r5.INPUT_NOTE;
                        }

                        if (r5.OUTPUT_NOTE != "")
                        {
                            if (_str == "") _str = r5.OUTPUT_NOTE; else _str += '$' + r5.OUTPUT_NOTE;
                        }

                        if (_str != "")
                        {
                            lines.Add("MESSAGE-SQUARE");
                            lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                            lines.Add(new string(' ', 4) + "TEXT " + _str);
                            lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                        }
                    }


                    // The pointed message for the second input note has no UNDIMENSIONED line.
                    if (r5.INPUT_NOTE2 != "")
                    {
                        string _str = r5.INPUT_NOTE2;

                        lines.Add("MESSAGE-POINTED");
                        lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                        lines.Add(new string(' ', 4) + "TEXT " + _str);
                    }

                    if (r5.INPUT_NOTE3 != "")
                    {
                        lines.Add("MESSAGE");
                        lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                        lines.Add(new string(' ', 4) + "TEXT " + r5.INPUT_NOTE3);
                    }

                    // For break nodes, a node used by more than one source row gets a split point.
                    // Otherwise a continuation message is written.
                    if (nODEs_B.Select(r => r.NODE).Contains(r5.COOR_NODE))
                    {
                        if (SOURCE_TBLs.Where(r => r.SOUR_NODE == r5.COOR_NODE).Count() > 1)
                        {
                            lines.Add("ISO-SPLIT-POINT");
                            lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                        }
                        else
                        {
                            // This looks for the node in the target's first file and joins it to
                            // its file record, which gives the name and line number shown in the
                            // message.
                            var prv = SOURCE_TBLs.Where(r => r.SOUR_NODE == r5.COOR_NODE && r.SOUR_FID == c2PCF.FILE_IDs[0]).Join(REF_FILES_TBLs, r1 => r1.SOUR_FID, r2 => r2.FILE_ID, (r1, r2) => new { r2.FILE_NAME2, r2.LINENO, r2.FILE_ID }).FirstOrDefault();

                            if (prv != null)
                            {
                                // When InStr on LINENO for "SEGM-" returns 0, the message names
                                // FILE_NAME2, or "LINE# " plus LINENO if the name is empty.
                                // Otherwise it names the nearest element node.
                                if ((prv.LINENO).InStr("SEGM-") == 0)
                                {
                                    lines.Add("MESSAGE");
                                    lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                                    lines.Add(new string(' ', 4) + "TEXT CONTINUE ON: $" + (prv.FILE_NAME2 != "" ? prv.FILE_NAME2 : "LINE# " + prv.LINENO));
                                    lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                                }
                                else
                                {
                                    var _nODEs = PCF_EL_TBLs.Select(r => r.EL_FROM).Union(PCF_EL_TBLs.Select(r => r.EL_TO)).Distinct().ToList();
                                    // The nearest element end node is found by squared distance,
                                    // so no square root is needed for ordering. For example,
                                    // squared distances 4 and 9 pick the first. Ties keep
                                    // CII_COOR_TBLs order.
                                    CII_COOR_TBL refCoor = CII_COOR_TBLs.Where(r => _nODEs.Contains(r.COOR_NODE)).OrderBy(r => Math.Pow(r.COOR_X - r5.X, 2) + Math.Pow(r.COOR_Y - r5.Y, 2) + Math.Pow(r.COOR_Z - r5.Z, 2)).FirstOrDefault();

                                    if (refCoor != null)
                                    {
                                        lines.Add("MESSAGE");
                                        lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                                        lines.Add(new string(' ', 4) + "TEXT CONTINUE NODE: $" + refCoor.COOR_NODE.ToString());
                                        lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                                    }
                                }
                            }
                            else
                            {
                                // Without a source row, the first element of the first file gives
                                // the file record. The block then uses the node's coordinates from
                                // CII_COOR_TBLs, and nothing is written if the node has none
                                // there.
                                var rep = CII_EL_TBLs.Where(r1 => r1.EL_FILE == c2PCF.FILE_IDs[0])
                                          .Join(REF_FILES_TBLs, r1 => r1.EL_REF_FID, r2 => r2.FILE_ID, (r1, r2) => new { r1, r2 })
                                          .SelectMany(a => CII_COOR_TBLs.Where(r => r.COOR_NODE == r5.COOR_NODE), (a, r3) => new { a.r2.FILE_NAME2, a.r2.LINENO, a.r2.FILE_ID, X = r3.COOR_X, Y = r3.COOR_Y, Z = r3.COOR_Z })
                                          .FirstOrDefault();

                                if (rep != null)
                                {
                                    lines.Add("MESSAGE");
                                    lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(rep.X, rep.Y, rep.Z));
                                    lines.Add(new string(' ', 4) + "TEXT CONTINUE ON: $" + (rep.FILE_NAME2 != "" ? rep.FILE_NAME2 : "LINE# " + rep.LINENO));
                                    lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                                }
                            }
                        }
                    }

                    // Nodes found by the single-within-target check get a continuation message
                    // quoting the node number.
                    if (f_IDs_ISO.Contains(r5.COOR_NODE))
                    {
                        lines.Add("MESSAGE");
                        lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                        lines.Add(new string(' ', 4) + "TEXT CONTINUE ON: $[NODE==" + r5.COOR_NODE.ToString() + "]");
                        lines.Add(new string(' ', 4) + "UNDIMENSIONED");
                    }

                    // The end connection block is skipped whenever any collected line contains the
                    // fixed marker text. Its reference is the CONTINUATION of the first end entry
                    // for the node.
                    if (nODEs_ISO_End.Select(r => r.NODE).Contains(r5.COOR_NODE))
                    {
                        string vr = lines.Where(r => r.Contains("WA-9601CH1-12002-B-01")).FirstOrDefault();
                        if (vr == null)
                        {
                            lines.Add("END-CONNECTION-PIPELINE");
                            lines.Add(new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5.X, r5.Y, r5.Z));
                            lines.Add(new string(' ', 4) + "CONNECTION-REFERENCE   " + nODEs_ISO_End.Where(r => r.NODE == r5.COOR_NODE).First().CONTINUATION);
                        }
                    }

                }

                // Every target gets a file, even one holding only the header. Any existing file at
                // Path_PCF is overwritten.
                File.WriteAllLines(c2PCF.Path_PCF, lines);
            }
          
        }
    }
}

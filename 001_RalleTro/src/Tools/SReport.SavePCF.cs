/*
 * Splits the source files into the drawings given in c2PCFs, then writes one text file per
 * drawing: a header, the source lines of its files, and annotation blocks at chosen nodes. Files
 * are listed in order of their smallest element ID and consumed from f_ids as drawings claim them.
 * A drawing either gets one file each (case 6 with enough drawings) or grows from a seed segment
 * by taking files that share nodes with it. Any leftover files go out one at a time to the
 * drawings with the fewest nodes. After the drawings are sorted by their smallest node, a node set
 * is built from restraints, bends, tees, nozzles, reducers, hangers, boundaries, small gaps and
 * ISO ends. Each drawing writes a block for every such node it contains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Dynamic;
using System.IO;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Reads the class tables and rewrites FILE_IDs, Nodes and StartSEGM_ID on every drawing.
        /// It then writes each drawing's Path_PCF, and a drawing's position in c2PCFs is its index
        /// in the header. _tEENodes_BackUp adds nodes that get a round label. nODEs_B marks
        /// boundary nodes that get a split or continuation note. nODEs_ISO_End marks nodes that may
        /// get an end connection with their CONTINUATION text.
        /// </summary>
        public void SavePCF(string sFILE_KEY, string calPGM, bool isForced_C2ISOBreak, List<C2PCF> c2PCFs,
            List<int> _tEENodes_BackUp, List<C2PCF_NODE_B> nODEs_B, List<C2PCF_NODE_E>  nODEs_ISO_End)
        {
            // FILE_IDs and Nodes are reset, and the growth steps treat an empty Nodes list as a
            // drawing not yet seeded.
            foreach (C2PCF c2PCF in c2PCFs)
            {
                c2PCF.FILE_IDs.Clear();
                c2PCF.Nodes.Clear();
            }
            // Lists each file that has elements, ordered by the smallest EL_ID among its elements.
            // For example, a file with elements 3 and 9 comes before a file whose only element is
            // 5. Because every ID here comes from the element table, each listed file has at least
            // one element row.
            List<int> f_ids =
                (from gr in (from gr in PCF_EL_TBLs group gr by gr.EL_REF_FID into gr
                        select new {Key = gr.Key, MinELID = gr.Min(x => x.EL_ID)})
                    orderby gr.MinELID
                    select gr.Key).Distinct().Select(r => r).ToList();

            // Loops over a copy because removing from the list being enumerated would throw. A
            // file with no source rows is dropped here, so it is never assigned and never written.
            foreach (int f_id in f_ids.ToList())
            {
                if (!SOURCE_TBLs.Any(r => r.SOUR_FID == f_id))
                    f_ids.Remove(f_id);
            }

            // Sets the target number of files per drawing, rounded up. For example, 10 files over
            // 3 drawings gives ceiling(3.33) = 4. The growth loops stop adding passes once a
            // drawing reaches this count.
            int approxNFile = (int)Math.Ceiling((double)f_ids.Count / (double)c2PCFs.Count);

            // Recomputes SEGM_VOL for every segment from the element rows through Return_SEGM_VOL
            // before any drawing is built.
            foreach (REF_SEGM_TBL r in PCF_SEGM_TBLs)
            {
                r.SEGM_VOL = REF_SEGM_TBL.Return_SEGM_VOL(r.SEGM_ID, PCF_EL_TBLs);
            }

            // Uses a one-to-one mapping only in case 6 and only when there are at least as many
            // drawings as files. Drawing ii gets file ii, and any drawings past the last file keep
            // empty lists.
            if (c2PCFs.Count >= f_ids.Count() && C2ISOGenCase == 6)
            {
                for (int ii = 0; ii < f_ids.Count; ii++)
                {
                    c2PCFs[ii].FILE_IDs.Add(f_ids[ii]);
                    // A drawing's nodes are the non-null source nodes of its file plus every
                    // positive node of each bend that the file's elements point to through
                    // EL_BENDAUX. The same rule builds _nodes in the passes below.
                    c2PCFs[ii].Nodes = (from r in SOURCE_TBLs where r.SOUR_FID == f_ids[ii] && r.SOUR_NODE.HasValue select r.SOUR_NODE.Value).ToList();
                    List<int> bend_Ids = (from r in PCF_EL_TBLs where r.EL_REF_FID == f_ids[ii] select r.EL_BENDAUX).ToList();
                    foreach (CII_BEND_TBL r in PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID)))
                    {
                        if (r.BEND_NODE1 > 0) c2PCFs[ii].Nodes.Add(r.BEND_NODE1);
                        if (r.BEND_NODE2 > 0) c2PCFs[ii].Nodes.Add(r.BEND_NODE2);
                        if (r.BEND_NODE3 > 0) c2PCFs[ii].Nodes.Add(r.BEND_NODE3);
                    }
                    c2PCFs[ii].Nodes = c2PCFs[ii].Nodes.Distinct().ToList();
                    // The start segment is the segment number holding the most elements of this
                    // file. The group cannot be empty, because the file came from the element
                    // table.
                    c2PCFs[ii].StartSEGM_ID = PCF_EL_TBLs.Where(r => r.EL_REF_FID == f_ids[ii])
                        .GroupBy(gr => gr.EL_REF_SEGNO)
                        .OrderByDescending(gr => gr.Count())
                        .First().Key;
                }
            }
            else
            {
                // added_SEGM_IDs keeps the seeds used by the part pass so that the fallback pass
                // can prefer other segments. final_I is the index of the last drawing filled, and
                // -1 means none yet.
                List<int> added_SEGM_IDs = new List<int>();
                int final_I=-1;
                // The part-based pass runs only when the segments belong to more than one
                // SEGM_PART.
                if (PCF_SEGM_TBLs.Select(r => r.SEGM_PART).Distinct().Count() > 1)
                {
                    // Takes segments whose memo yields at least three pieces from Split2('-') and
                    // orders their parts by the third-smallest number in the memo. For example,
                    // pieces 12, 4, 9 and 30 sort to 4, 9, 12, 30, so the key is 12.
                    foreach (int r2_1 in PCF_SEGM_TBLs.Where(r => r.SEGM_MEMO.Split2('-').Count() >= 3).OrderBy(r => r.SEGM_MEMO.Split2('-').Select(x => x.ToInt32()).OrderBy(x => x).Skip(2).First()).Select(r => r.SEGM_PART).Distinct())
                    {
                        // Within the part, the segment with the most elements seeds the
                        // drawing.
                        int sEGM_ID = PCF_SEGM_TBLs.Where(r => r.SEGM_MEMO.Split2('-').Count() >= 3 && r.SEGM_PART == r2_1).OrderByDescending(r => r.SEGM_NUMEL).First().SEGM_ID;
                        // Lists the files whose elements lie in the seed segment, in order of
                        // element ID. The anonymous type compares by value, so Distinct removes
                        // repeats of the same file.
                        var r2s_FID = (from r in PCF_EL_TBLs where r.EL_REF_SEGNO == sEGM_ID orderby r.EL_ID select new { r.EL_REF_FID }).Distinct().ToList();
                        if (r2s_FID.Count > 0 && final_I + 1 < c2PCFs.Count)
                        {
                            // Each seed takes the next drawing slot; seeds beyond the last drawing
                            // are skipped.
                            final_I++;
                            c2PCFs[final_I].StartSEGM_ID = sEGM_ID;
                            bool I_FACTOR = false;
                            // Grows the drawing in passes. Each pass first narrows the candidates
                            // to files still in f_ids. A file joins when the drawing has no nodes
                            // yet or shares at least one node with it. The loop repeats while a
                            // pass added a file and the count is below approxNFile. Candidates
                            // never reach beyond the seed segment's own files.
                            do
                            {
                                I_FACTOR = false;
                                // The candidate list is rebuilt and snapshotted once per pass, so
                                // removing files from f_ids inside the loop does not disturb this
                                // enumeration. The file limit is checked only between passes. For
                                // example, with approxNFile = 2, one pass can add four connected
                                // files.
                                foreach (var r2_1A in r2s_FID = r2s_FID.Where(r => f_ids.Contains(r.EL_REF_FID)).ToList())
                                {
                                    List<int> _nodes = (from r in SOURCE_TBLs where r.SOUR_FID == r2_1A.EL_REF_FID && r.SOUR_NODE.HasValue select r.SOUR_NODE.Value).ToList();
                                    List<int> bend_Ids = (from r in PCF_EL_TBLs where r.EL_REF_FID == r2_1A.EL_REF_FID select r.EL_BENDAUX).ToList();
                                    foreach (CII_BEND_TBL r in PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID)))
                                    {
                                        if (r.BEND_NODE1 > 0) _nodes.Add(r.BEND_NODE1);
                                        if (r.BEND_NODE2 > 0) _nodes.Add(r.BEND_NODE2);
                                        if (r.BEND_NODE3 > 0) _nodes.Add(r.BEND_NODE3);
                                    }
                                    // A file whose node list is empty adds no nodes. While the
                                    // drawing still has none, the next candidate also joins
                                    // without needing a shared node.
                                    if (c2PCFs[final_I].Nodes.Count == 0 || c2PCFs[final_I].Nodes.Where(r => _nodes.Contains(r)).Count() > 0)   //probably start of a new file
                                    {
                                        I_FACTOR = true;
                                        c2PCFs[final_I].Nodes.AddRange(_nodes);
                                        c2PCFs[final_I].FILE_IDs.Add(r2_1A.EL_REF_FID);
                                        f_ids.Remove(r2_1A.EL_REF_FID);
                                    }
                                }
                                //we reached the min required file, let us break the loop
                            }
                            while (I_FACTOR && c2PCFs[final_I].FILE_IDs.Count < approxNFile);
                            // Overlapping files add the same nodes more than once, so duplicates
                            // are removed after growth.
                            c2PCFs[final_I].Nodes = c2PCFs[final_I].Nodes.Distinct().ToList();
                            added_SEGM_IDs.Add(sEGM_ID);
                        }
                    }
                }
                // Fills the remaining drawings from the largest segments. This also covers the
                // case where the part pass did not run and final_I is still -1.
                if (final_I < c2PCFs.Count - 1)
                {
                    // Prefers segments not used as seeds. If there are fewer of those than
                    // drawings with no nodes, every segment is considered again. re1 is a deferred
                    // query, so it is evaluated both by Count and by the foreach.
                    var re1 = PCF_SEGM_TBLs.Where(r => !added_SEGM_IDs.Contains(r.SEGM_ID)).OrderByDescending(r => r.SEGM_NUMEL);
                    if (re1.Count() < c2PCFs.Where(r => r.Nodes.Count == 0).Count())
                    {
                        re1 = PCF_SEGM_TBLs.OrderByDescending(r => r.SEGM_NUMEL);
                    }
                    foreach (REF_SEGM_TBL r2_1 in re1)
                    {
                        var r2s_FID = (from r in PCF_EL_TBLs where r.EL_REF_SEGNO == r2_1.SEGM_ID orderby r.EL_ID select new { r.EL_REF_FID }).Distinct().ToList();
                        // The slot is taken whenever the segment has any elements, checked before
                        // filtering out assigned files. If every file of the segment is already
                        // assigned, the drawing gets this StartSEGM_ID but no files.
                        if (r2s_FID.Count > 0)
                        {
                            final_I++;
                            c2PCFs[final_I].StartSEGM_ID = r2_1.SEGM_ID;
                            bool GoToken = false;
                            // Grows the drawing by the same rule as the part pass: shared nodes,
                            // files still in f_ids, and passes stopping at approxNFile.
                            do
                            {
                                GoToken = false;
                                foreach (var r2_1A in r2s_FID = r2s_FID.Where(r => f_ids.Contains(r.EL_REF_FID)).ToList())
                                {
                                    List<int> _nodes = (from r in SOURCE_TBLs where r.SOUR_FID == r2_1A.EL_REF_FID && r.SOUR_NODE.HasValue select r.SOUR_NODE.Value).ToList();
                                    List<int> bend_Ids = (from r in PCF_EL_TBLs where r.EL_REF_FID == r2_1A.EL_REF_FID select r.EL_BENDAUX).ToList();
                                    foreach (CII_BEND_TBL r in PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID)))
                                    {
                                        if (r.BEND_NODE1 > 0) _nodes.Add(r.BEND_NODE1);
                                        if (r.BEND_NODE2 > 0) _nodes.Add(r.BEND_NODE2);
                                        if (r.BEND_NODE3 > 0) _nodes.Add(r.BEND_NODE3);
                                    }
                                    if (c2PCFs[final_I].Nodes.Count == 0 || c2PCFs[final_I].Nodes.Where(r => _nodes.Contains(r)).Count() > 0)   //probably start of a new file
                                    {
                                        GoToken = true;
                                        c2PCFs[final_I].Nodes.AddRange(_nodes);
                                        c2PCFs[final_I].FILE_IDs.Add(r2_1A.EL_REF_FID);
                                        f_ids.Remove(r2_1A.EL_REF_FID);
                                    }
                                }
                                //we reached the min required file, let us break the loop
                            }
                            while (GoToken && c2PCFs[final_I].FILE_IDs.Count < approxNFile);
                            c2PCFs[final_I].Nodes = c2PCFs[final_I].Nodes.Distinct().ToList();
                            // No free-slot check happens before final_I++ here, so this break,
                            // taken after the last drawing is filled, ends the pass.
                            if (final_I == c2PCFs.Count - 1)
                                break;
                        }
                    }
                }

                // Hands out the leftover files one at a time. In each round, every drawing that
                // already has files takes one, starting with the drawing that has the fewest
                // nodes. Rounds repeat until f_ids is empty.
                do
                {
                    foreach (C2PCF c2PCF in (from r in c2PCFs where r.FILE_IDs.Count > 0 orderby r.Nodes.Count select r).ToList())
                    {
                        // Takes one still-unassigned file from the source rows. The left join
                        // keeps every such row, and FirstOrDefault returns the first row after
                        // ordering by joined element count. It returns null once no unassigned
                        // file remains.
                        var r2_1 = (from r1 in SOURCE_TBLs
                                    join r2 in (from gr in PCF_EL_TBLs where c2PCF.FILE_IDs.Contains(gr.EL_REF_FID) group gr by gr.EL_REF_FID into gr
                                                select new {F_ID = gr.Key, EL_Count = gr.Count()}) on r1.SOUR_FID equals r2.F_ID into c
                                    from r2 in c.DefaultIfEmpty()
                                    where f_ids.Contains(r1.SOUR_FID)
                                    orderby r2?.EL_Count descending
                                    select new { F_ID = r1.SOUR_FID, EL_Count = r2 == null? 0:r2.EL_Count }).FirstOrDefault();
                        if (r2_1 != null)
                        {
                            // The chosen file is added and removed from f_ids. Its source and bend
                            // nodes are merged in the same way as in the growth passes, then the
                            // list is deduplicated.
                            c2PCF.FILE_IDs.Add(r2_1.F_ID);
                            f_ids.Remove(r2_1.F_ID);
                            c2PCF.Nodes.AddRange((from r in SOURCE_TBLs where r.SOUR_FID == r2_1.F_ID && r.SOUR_NODE.HasValue select r.SOUR_NODE.Value).ToList());
                            List<int> bend_Ids = (from r in PCF_EL_TBLs where r.EL_REF_FID == r2_1.F_ID select r.EL_BENDAUX).ToList();
                            foreach (CII_BEND_TBL r in PCF_BEND_TBLs.Where(r => bend_Ids.Contains(r.BEND_ID)))
                            {
                                if (r.BEND_NODE1 > 0) c2PCF.Nodes.Add(r.BEND_NODE1);
                                if (r.BEND_NODE2 > 0) c2PCF.Nodes.Add(r.BEND_NODE2);
                                if (r.BEND_NODE3 > 0) c2PCF.Nodes.Add(r.BEND_NODE3);
                            }
                            c2PCF.Nodes = c2PCF.Nodes.Distinct().ToList();
                        }
                    }

                } while (f_ids.Count > 0);
            }

            // Sorts the drawings by their smallest node, in a selection-style order. Only the
            // contents move (Nodes, StartSEGM_ID and FILE_IDs), so each Path_PCF and header index
            // stays with its list position. Drawings with no nodes are never swapped. For example,
            // minimums of [30, 10, 20] become [10, 30, 20] and then [10, 20, 30].
            for (int i = 0; i < c2PCFs.Count() - 1; i++)
            {
                for (int ii = i + 1; ii < c2PCFs.Count(); ii++)
                {
                    if (c2PCFs[i].Nodes.Count > 0 && c2PCFs[ii].Nodes.Count > 0 && c2PCFs[ii].Nodes.Min(r => r) < c2PCFs[i].Nodes.Min(r => r))
                    {
                        // The swapped lists are copied with ToList before Clear, because clearing
                        // first would empty the data being moved.
                        List<int> _tNODE = c2PCFs[ii].Nodes.ToList();
                        c2PCFs[ii].Nodes.Clear();
                        c2PCFs[ii].Nodes.AddRange(c2PCFs[i].Nodes);
                        c2PCFs[i].Nodes.Clear();
                        c2PCFs[i].Nodes.AddRange(_tNODE);
                        int _tSEGM = c2PCFs[ii].StartSEGM_ID;
                        c2PCFs[ii].StartSEGM_ID = c2PCFs[i].StartSEGM_ID;
                        c2PCFs[i].StartSEGM_ID = _tSEGM;
                        List<int> _tFID = c2PCFs[ii].FILE_IDs.ToList();
                        c2PCFs[ii].FILE_IDs.Clear();
                        c2PCFs[ii].FILE_IDs.AddRange(c2PCFs[i].FILE_IDs);
                        c2PCFs[i].FILE_IDs.Clear();
                        c2PCFs[i].FILE_IDs.AddRange(_tFID);
                    }
                }
            }

            List<int> nODEs_Show = new List<int>();
            // For one licensed company, a restraint node is shown only when it has no connected
            // node or is not of type 1. For all other licences, every restraint node and every
            // connected node is shown.
            if(MyLicense.Company == Companies.GARNEMEX)
            // Only one node should come from nozzle node not the C Side of SIF
                nODEs_Show = (from r in CII_REST_TBLs where r.REST_NODE > 0 && (r.REST_CNODE == 0 || r.REST_TYPE != 1) select r.REST_NODE).Distinct().ToList();
            else
            {
                nODEs_Show = (from r in CII_REST_TBLs where r.REST_NODE > 0 select r.REST_NODE).Distinct().ToList();
                nODEs_Show.AddRange((from r in CII_REST_TBLs where r.REST_CNODE > 0 select r.REST_CNODE).Distinct().ToList());
            }

            // Selects bends that have a restraint at their reference node or at any of their three
            // nodes, and shows each such bend's reference node.
            List<int> bendIDswithSupport = (from r in PCF_BEND_TBLs where CII_REST_TBLs.Any(x => x.REST_NODE == r.BEND_REF_NODE || x.REST_NODE == r.BEND_NODE1 || x.REST_NODE == r.BEND_NODE2 || x.REST_NODE == r.BEND_NODE3) select r.BEND_ID).ToList();
            nODEs_Show.AddRange((from r in PCF_BEND_TBLs where bendIDswithSupport.Contains(r.BEND_ID) select r.BEND_REF_NODE));

            // Adds tee backup nodes, nozzle-named nodes, hanger nodes, and for each element with
            // EL_REDAUX above zero, the larger of its two nodes. Duplicates are harmless because
            // the list is only used with Contains.
            nODEs_Show.AddRange(_tEENodes_BackUp);
            //add new node addition
            nODEs_Show.AddRange((from r in REF_NODENAME_TBLs where r.NNAM_SHOW.StartsWith("NOZ: ") select r.NNAM_NODE));
            nODEs_Show.AddRange((from r in PCF_EL_TBLs where r.EL_REDAUX > 0 select r.EL_FROM > r.EL_TO ? r.EL_FROM : r.EL_TO));
            nODEs_Show.AddRange((from r in L_HANGERS_TBLs select r.NODE).ToList());

            //here we are trying to add little components between pipes to the PCF.
            //like small gap nodes
            var endNodes_ISO = new List<int>();
            var smallGaps = new List<int>();
            // Small gaps are computed only outside case 6. endNodes_ISO holds nodes that appear on
            // exactly one END-POINT, BRANCH1-POINT or BRANCH2-POINT row across all source rows. A
            // null node groups as 0.
            if (C2ISOGenCase != 6)
            {
                endNodes_ISO.AddRange((from gr in
                                          (from r in SOURCE_TBLs
                                           where r.SOUR_CONTENTS.Contains("END-POINT") ||
                                               r.SOUR_CONTENTS.Contains("BRANCH1-POINT") ||
                                               r.SOUR_CONTENTS.Contains("BRANCH2-POINT")
                                           group r by r.SOUR_NODE into gr select gr)
                                       where gr.Count() == 1
                                       select gr.Key).Select(r => r.GetValueOrDefault()).ToList());

                // Counts the same endpoint rows within this drawing's files only. Removing the
                // global single-use nodes afterwards leaves the nodes shared with other files. For
                // example, node 150 as an END-POINT in a file of drawing 0 and in a file of
                // drawing 1 counts 2 overall and 1 in each drawing, so it is kept as a small gap.
                foreach (var c2PCF in c2PCFs)
                {
                    var MIN_SMALLGAP_NODE = (from gr in
                                                 (from r in SOURCE_TBLs
                                                  where c2PCF.FILE_IDs.Contains(r.SOUR_FID)
                                                      && (r.SOUR_CONTENTS.Contains("END-POINT") ||
                                                             r.SOUR_CONTENTS.Contains("BRANCH1-POINT") ||
                                                             r.SOUR_CONTENTS.Contains("BRANCH2-POINT")
                                                             )
                                                  group r by r.SOUR_NODE
                                                 into gr
                                                  select gr)
                                             where gr.Count() == 1 //there is only one node with ID EP
                                             select gr.Key).ToList();

                    //THIS FILE MIGHT HAVE A SMALL GAP AND THIS NODE /IS NOT GENERATED IN THE SOURCE BECAUSE IT BELONGS TO ANOTHER FILE
                    smallGaps.AddRange(MIN_SMALLGAP_NODE.Select(r => r.GetValueOrDefault()).ToList());
                }

                //REMOVE END POINT NODE IF IT ALREADY EXISTS IN ISO
                smallGaps.RemoveAll(r => endNodes_ISO.Contains(r));
            }

            // Gathers every node that may get a block: shown nodes, boundary nodes, small gaps and
            // ISO end nodes, without repeats.
            List<int> CII_COORD_NODES_IN_PCF = new List<int>();
            CII_COORD_NODES_IN_PCF.AddRange(nODEs_Show);
            CII_COORD_NODES_IN_PCF.AddRange(nODEs_B.Select(r => r.NODE));
            CII_COORD_NODES_IN_PCF.AddRange(smallGaps);
            CII_COORD_NODES_IN_PCF.AddRange(nODEs_ISO_End.Select(r => r.NODE));
            CII_COORD_NODES_IN_PCF = CII_COORD_NODES_IN_PCF.Distinct().ToList();

            var I_Number = -1;
            // Lists all file IDs from the element table, rebuilt here because f_ids has been
            // consumed by the assignment. It limits the element search used when a boundary node
            // has no source row.
            var f_IDs_ISO = (from r in PCF_EL_TBLs select r.EL_REF_FID).Distinct().ToList();
            foreach (var c2PCF in c2PCFs)
            {
                I_Number++;
                List<string> tempInfo = new List<string>();
                // The header goes first in tempInfo, keyed by sFILE_KEY, the drawing index and the
                // drawing's file list.
                PCF_Write_Header(sFILE_KEY, I_Number, c2PCF.FILE_IDs_Str, ref tempInfo);
                var _sourceTbl = SOURCE_TBLs.Where(r => c2PCF.FILE_IDs.Contains(r.SOUR_FID)).ToList();
                var _cooTbl = new List<CII_COOR_TBL>();
                // AdjustCoordinates turns this drawing's source rows and the raw coordinates into
                // _cooTbl using NorthDir. Those adjusted values are used in preference to the raw
                // ones below.
                SOURCE_TBL.AdjustCoordinates(_sourceTbl, PCF_COOR_TBLs, out _cooTbl, NorthDir);
                //These in tempinfo here are generated by ISOGen
                tempInfo.AddRange(_sourceTbl.OrderBy(r => r.SOUR_FID).ThenBy(r => r.SOUR_LN).Select(r => r.SOUR_CONTENTS).ToList());

                // Keeps only the nodes this drawing actually holds. A drawing with no nodes
                // therefore writes just its header and source lines.
                var cII_COORD_NODES_IN_PCF = CII_COORD_NODES_IN_PCF.Where(r => c2PCF.Nodes.Contains(r)).ToList();
                // Left joins mean each node gets adjusted coordinates if present, otherwise raw
                // ones, otherwise 0. Missing notes default to empty strings. Ordering by node
                // writes the blocks in ascending node order.
                var a1 = (from r1 in cII_COORD_NODES_IN_PCF
                          join r2 in _cooTbl on r1 equals r2.COOR_NODE into rs2
                          from r2 in rs2.DefaultIfEmpty()
                          join r3 in PCF_COOR_TBLs on r1 equals r3.COOR_NODE into rs3
                          from r3 in rs3.DefaultIfEmpty()
                          join r4 in REST_NOTE_TBLs on r1 equals r4.REST_NODE into rs4
                          from r4 in rs4.DefaultIfEmpty()
                          orderby r1
                          select new
                          {
                              NODE = r1,
                              X = r2?.COOR_X ?? r3?.COOR_X ?? 0,
                              Y = r2?.COOR_Y ?? r3?.COOR_Y ?? 0,
                              Z = r2?.COOR_Z ?? r3?.COOR_Z ?? 0,
                              INPUT_NOTE = r4 != null ? r4.REST_NOTE_INPUT : "",
                              OUTPUT_NOTE = r4 != null ? r4.REST_NOTE_OUTPUT : "",
                              INPUT_NOTE2 = r4 != null ? r4.REST_NOTE_INPUT2 : "",
                              INPUT_NOTE3 = r4 != null ? r4.REST_NOTE_INPUT3 : "",
                              INPUT_NOTE_MERGED = r4?.REST_MERGED_INPUTNOTE ?? ""

                          }).ToList();

                foreach (var r5_1 in a1)
                {
                    // A shown node gets a round message whose text is its node number.
                    if (nODEs_Show.Contains(r5_1.NODE))
                    {
                        tempInfo.Add("MESSAGE-ROUND");
                        tempInfo.Add(new string(' ', 4) +
                                              "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                        tempInfo.Add(new string(' ', 4) + "TEXT" + new string(' ', 1) + r5_1.NODE.ToString());
                        tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                    }

                    //REMARK INPUTS & OUTPUTS
                    if (r5_1.INPUT_NOTE != "" || r5_1.OUTPUT_NOTE != "")
                    {
                        // Builds the remark from the input note, which is skipped under IsExo, and
                        // the output note, joined by "$". For example, input "A" and output "B"
                        // give "A$B", or just "B" under IsExo.
                        string remarks = "";
                        if (!EL_PRITERO.IsExo && r5_1.INPUT_NOTE != "")
                        {
                            remarks = r5_1.INPUT_NOTE;
                        }
                        if (r5_1.OUTPUT_NOTE != "")
                        {
                            if (remarks == "")
                                remarks = r5_1.OUTPUT_NOTE;
                            else
                                remarks = remarks + "$" + r5_1.OUTPUT_NOTE;
                        }
                        if (remarks != "")
                        {
                            tempInfo.Add("MESSAGE-SQUARE");
                            tempInfo.Add(new string(' ', 4) +
                                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                            tempInfo.Add(new string(' ', 4) + "TEXT " + remarks);
                            tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                        }
                    }

                    // Under IsExo, the merged input note is written as one pointed message with
                    // commas turned into "$", so "X,Y" becomes "X$Y". Otherwise, note 2 becomes a
                    // pointed message and note 3 a plain one.
                    if (EL_PRITERO.IsExo)
                    {
                        if (r5_1.INPUT_NOTE_MERGED != "")
                        {
                            string txtAnnot = r5_1.INPUT_NOTE_MERGED.Replace(",", "$");
                            tempInfo.Add("MESSAGE-POINTED");
                            tempInfo.Add(new string(' ', 4) +
                                    "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                            tempInfo.Add(new string(' ', 4) + "TEXT " + txtAnnot);
                        }
                    }
                    else
                    {
                        if (r5_1.INPUT_NOTE2 != "")
                        {
                            string txtAnnot = r5_1.INPUT_NOTE2;
                            tempInfo.Add("MESSAGE-POINTED");
                            tempInfo.Add(new string(' ', 4) +
                                    "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                            tempInfo.Add(new string(' ', 4) + "TEXT " + txtAnnot);
                        }
                        if (r5_1.INPUT_NOTE3 != "")
                        {
                            tempInfo.Add("MESSAGE");
                            tempInfo.Add(new string(' ', 4) +
                                    "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                            tempInfo.Add(new string(' ', 4) + "TEXT " + r5_1.INPUT_NOTE3);
                        }
                    }

                    //CONTINUE ON
                    if (nODEs_B.Select(r => r.NODE).Contains(r5_1.NODE))
                    {
                        // Counts source rows across all files. If more than one row carries the
                        // node, it is marked as a split point. With a single row, a continuation
                        // note is written. With none, the code searches the element table.
                        if (SOURCE_TBLs.Where(r => r.SOUR_NODE == r5_1.NODE).Count() > 1)
                        {
                            tempInfo.Add("ISO-SPLIT-POINT");
                            tempInfo.Add(new string(' ', 4) +
                                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                        }
                        else
                        {
                            // Takes the file record of the source row carrying the node. The note
                            // uses FILE_NAME2, or "LINE# " plus LINENO when the name is empty, and
                            // is written when LINENO.InStr("SEGM-") returns 0.
                            var _continueOn = (from r1 in SOURCE_TBLs
                                               where r1.SOUR_NODE == r5_1.NODE
                                               join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                                                   select new
                                                   {
                                                       FILE_NAME2 = r2.FILE_NAME2,
                                                       LINENO = r2.LINENO,
                                                       FILE_ID = r2.FILE_ID
                                                   }).FirstOrDefault();
                            if (_continueOn != null)
                            {
                                if (_continueOn.LINENO.InStr("SEGM-") == 0)
                                {

                                    tempInfo.Add("MESSAGE");
                                    tempInfo.Add(new string(' ', 4) +
                                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                                    tempInfo.Add(new string(' ', 4) + "TEXT CONTINUE ON: $" + (_continueOn.FILE_NAME2 != "" ? _continueOn.FILE_NAME2 : "LINE# " + _continueOn.LINENO));
                                    tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                                }
                                else
                                {
                                    // Otherwise the note names the element node nearest to this
                                    // one among the PCF elements' end nodes. Squared distance
                                    // gives the same order as true distance without a square root.
                                    var node_list = (from r in PCF_EL_TBLs select r.EL_FROM).Union(from r in PCF_EL_TBLs select r.EL_TO).Distinct();
                                    var contNode = (from r in CII_COOR_TBLs where node_list.Contains(r.COOR_NODE)
                                                    orderby Math.Pow(r.COOR_X - r5_1.X, 2) + Math.Pow(r.COOR_Y - r5_1.Y, 2) + Math.Pow(r.COOR_Z - r5_1.Z, 2)
                                                    select r).FirstOrDefault();
                                    if (contNode != null)
                                    {
                                        tempInfo.Add("MESSAGE");
                                        tempInfo.Add(new string(' ', 4) +
                                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                                        tempInfo.Add(new string(' ', 4) + "TEXT CONTINUE NODE: $" + contNode.COOR_NODE.ToString());
                                        tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                                    }
                                }
                            }
                            else
                            {
                                // I need to find nearest ISO
                                var FILE_X = (from r1 in CII_EL_TBLs
                                              where f_IDs_ISO.Contains(r1.EL_REF_FID) && (r1.EL_FROM == r5_1.NODE || r1.EL_TO == r5_1.NODE)
                                              join r2 in REF_FILES_TBLs on r1.EL_REF_FID equals r2.FILE_ID
                                              from r3 in (from r4 in CII_COOR_TBLs where r4.COOR_NODE == r1.EL_FROM || r4.COOR_NODE == r1.EL_TO select r4)
                                              select new { FILE_NAME2 = r2.FILE_NAME2, LINENO = r2.LINENO, FILE_ID = r2.FILE_ID,X=r3.COOR_X,Y=r3.COOR_Y,Z=r3.COOR_Z }).FirstOrDefault();
                                if (FILE_X != null)
                                {
                                    tempInfo.Add("MESSAGE");
                                    tempInfo.Add(new string(' ', 4) +
                                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(FILE_X.X, FILE_X.Y, FILE_X.Z));
                                    tempInfo.Add(new string(' ', 4) + "TEXT CONTINUE ON: $" + (FILE_X.FILE_NAME2 != "" ? FILE_X.FILE_NAME2 : "LINE# " + FILE_X.LINENO));
                                    tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                                }

                            }
                        }
                    }

                    if (smallGaps.Contains(r5_1.NODE))
                    {
                        tempInfo.Add("MESSAGE");
                        tempInfo.Add(new string(' ', 4) +
                                    "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                        // A small-gap node is labelled with its own number in the form
                        // "[NODE==n]".
                        tempInfo.Add(new string(' ', 4) + "TEXT CONTINUE ON: $[NODE==" + r5_1.NODE + "]");
                        tempInfo.Add(new string(' ', 4) + "UNDIMENSIONED");
                    }

                    if (nODEs_ISO_End.Select(r => r.NODE).Contains(r5_1.NODE))
                    {
                        // Looks for any line already in tempInfo starting with "CONTINUE-ON". The
                        // blocks added by this method never start that way, so only header or
                        // source lines can match. If one exists, no end connection is written.
                        string existed_Str = tempInfo.Where(x => x.StartsWith("CONTINUE-ON")).FirstOrDefault();
                        if (existed_Str == null)
                        {
                            tempInfo.Add("END-CONNECTION-PIPELINE");
                            tempInfo.Add(new string(' ', 4) +
                                "CO-ORDS" + new string(' ', 8) + PCF_COOR(r5_1.X, r5_1.Y, r5_1.Z));
                            // If the node is listed more than once in nODEs_ISO_End, the first
                            // entry's CONTINUATION is used.
                            tempInfo.Add(new string(' ', 4) + "CONNECTION-REFERENCE" + new string(' ', 3) + nODEs_ISO_End.First(r => r.NODE == r5_1.NODE).CONTINUATION);
                        }
                    }
                }
                // Overwrites the drawing's file with all lines collected for it. A drawing with no
                // files still gets a header-only file.
                File.WriteAllLines(c2PCF.Path_PCF, tempInfo);
            }
        }
    }
}

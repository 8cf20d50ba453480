/*
 * Orders pipe segments for output. It sorts segments into header types and turns some round so
 * they run from the larger size, or toward increasing X or Z. It then links the main segments into
 * groups through the nodes their dash-delimited memos share, and writes a sort number and a part
 * number into every segment. Each reversal goes through the supplied callback, and later steps
 * read the segment's nodes and memo again after it runs. Header-2 segments are slotted in after
 * the main ones, and header-9 and header-10 segments after those, each next to the main segment
 * whose memo holds their anchor node. A last pass renumbers all segments and swaps pairs until no
 * main segment sorts after one whose start node it passes through.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using SS = System.Linq;
using SD = System.Data;
using SM = System.Math;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Instance entry point: runs the shared sort on this report's PCF tables, passing each
        /// distinct restraint node of CII_REST_TBLs once and this instance's Segment_Reverse_C2PCF
        /// as the reversal callback.
        /// </summary>
        private void Segments_SEGM_SORT2_C2PCF(List<int> _juncNodes, List<int> _bendNodes)
        {
            Segments_SEGM_SORT2_C2PCF(PCF_SEGM_TBLs, PCF_COOR_TBLs, PCF_BEND_TBLs, CII_REST_TBLs.Select(r => r.REST_NODE).Distinct().ToList(),
                _juncNodes, _bendNodes, Segment_Reverse_C2PCF);
        }

        /// <summary>
        /// The sort on the given segment, coordinate and bend tables and restraint nodes;
        /// Segment_Reverse_C2PCF turns a segment round in its owner's tables. SReport runs it on
        /// its PCF tables, S-Gen on its own, SGenM on the model's.
        /// </summary>
        public static void Segments_SEGM_SORT2_C2PCF(List<REF_SEGM_TBL> PCF_SEGM_TBLs, List<CII_COOR_TBL> PCF_COOR_TBLs, List<CII_BEND_TBL> PCF_BEND_TBLs,
            List<int> restNodes, List<int> _juncNodes, List<int> _bendNodes, Action<int> Segment_Reverse_C2PCF)
        {
            // k has three separate jobs: it counts root groups during linking, holds a swap value
            // in the key sort, and acts as the done flag in the last pass, so its value is never
            // carried from one stage to the next.
            int i = 0, j = 0, k = 0, k2 = 0, ws = 0, we = 0;
            // Parallel lists indexed alike: entry n of each list describes the same main segment,
            // so any reordering must move all of them together.
            List<int> addConnSEGM_IDs = new List<int>(), addConnSNODES = new List<int>(), addConnENODES = new List<int>(), addConnConnPart = new List<int>();
            List<bool> addConnConnRev = new List<bool>();
            // addConnConns holds each entry's connection key, empty until the entry is linked;
            // addConnConnsMEMO holds a working copy of the segment memo, reversed locally when the
            // entry is marked for reversal, while the table itself is only turned later through
            // the callback.
            List<string> addConnConnsMEMO = new List<string>(), addConnConns = new List<string>();
            bool loop1FLAG, loop2FLAG;
            int hh=0;
            string tmp_conn = "";
            bool loop1END = false;
            // flagNTICS marks a row of alike header-0 segments in the leading size group;
            // flgNTICS_dir holds the row axis, "X" or "Z".
            var flagNTICS = false;
            string flgNTICS_dir = "";

            // Segments with both end types 0 start as header type 0; other segments keep whatever
            // header type they already carry.
            foreach (var r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0 && r.SEGM_ETYPE == 0))
                r1.SEGM_HEADERTYPE = 0;

            // Short segments (fewer than 3 elements) with end type 0 that touch a bend are taken
            // out of the main ordering as header 9, with the bend node as their start. ToList
            // buffers the matches so the reversals do not run inside a live query over the table.
            foreach (var r5 in PCF_SEGM_TBLs.Where(r => (r.SEGM_STYPE == 0 || r.SEGM_STYPE == 1) && r.SEGM_ETYPE == 0 && r.SEGM_NUMEL < 3).ToList())
            {
                if (_bendNodes.Contains(r5.SEGM_SNODE))
                    r5.SEGM_HEADERTYPE = 9;
                else if (_bendNodes.Contains(r5.SEGM_ENODE))
                {
                    // The bend lies at the end, so the segment is turned round; the header-9
                    // placement near the end looks the bend up by SEGM_SNODE.
                    r5.SEGM_HEADERTYPE = 9;
                    Segment_Reverse_C2PCF(r5.SEGM_ID);
                }
                else if (r5.SEGM_STYPE == 1 && r5.SEGM_ETYPE == 0 && restNodes.Contains(r5.SEGM_ENODE)) //first segment w const
                    r5.SEGM_HEADERTYPE = 10;

            }

            // Header-0 segments joined to the coordinates of both their start and end nodes; a
            // segment whose node has no coordinate row drops out of the inner joins and is left as
            // it is.
            var rs3 = (from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 0)
                       join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                       select new
                       {
                           r1.SEGM_ID,
                           r1.SEGM_ENODE,
                           r1.SEGM_SPSIZE,
                           r1.SEGM_EPSIZE,
                           X_S = r2.COOR_X,
                           Y_S = r2.COOR_Y,
                           Z_S = r2.COOR_Z
                       } into a
                       join r3 in PCF_COOR_TBLs on a.SEGM_ENODE equals r3.COOR_NODE
                       select new
                       {
                           a.SEGM_ID,
                           a.SEGM_SPSIZE,
                           a.SEGM_EPSIZE,
                           a.X_S,
                           a.Y_S,
                           a.Z_S,
                           X_E = r3.COOR_X,
                           Y_E = r3.COOR_Y,
                           Z_E = r3.COOR_Z
                       }).OrderBy(r => r.SEGM_ID);

            foreach (var rs in rs3)
            {
                // Orient each header-0 segment. A larger end size (compared as integers) means it
                // is turned to run from the larger size. With equal sizes, direction follows
                // whichever of X or Z changes more, ignoring Y, with ties going to X, and the
                // segment is turned if it runs toward the smaller coordinate. Example: start
                // (10,0,5), end (2,0,6) gives |dX| 8 ≥ |dZ| 1 and 10 > 2, so it is reversed.
                if (System.Convert.ToInt32(rs.SEGM_EPSIZE) > System.Convert.ToInt32(rs.SEGM_SPSIZE))
                    Segment_Reverse_C2PCF(rs.SEGM_ID);
                else if (rs.SEGM_EPSIZE == rs.SEGM_SPSIZE)
                {
                    if (SM.Abs(rs.X_S - rs.X_E) >= SM.Abs(rs.Z_S - rs.Z_E))
                    {
                        if (rs.X_S > rs.X_E)
                            Segment_Reverse_C2PCF(rs.SEGM_ID);
                    }
                    else
                    {
                        if (rs.Z_S > rs.Z_E)
                            Segment_Reverse_C2PCF(rs.SEGM_ID);
                    }
                }
            }

            // Key nodes are the junctions, bend reference nodes and restraint nodes; the anonymous
            // type compares by value, so Union removes repeats across the three sources.
            var rs3_1 = _juncNodes.Select(r1 => new { NODE = r1 }).Distinct().Union(
                PCF_BEND_TBLs.Select(r2 => new { NODE = r2.BEND_REF_NODE }).Distinct()).Union(
                restNodes.Select(r3 => new { NODE = r3 }));
            // Header-2 segments whose memo lists a key node anywhere but at their own start;
            // matching on "-node-" keeps node 12 from matching 112. A segment can appear once per
            // key node, which only sets the same value again.
            var rs3_2 = from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 2) from r2 in rs3_1
                        select new { r1, r2 } into a
                        where a.r1.SEGM_SNODE != a.r2.NODE && a.r1.SEGM_MEMO.Contains("-" + a.r2.NODE + "-")
                        select new { SEGM_ID = a.r1.SEGM_ID };

            foreach (var r3_1 in rs3_2)
            {
                var r3_2 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == r3_1.SEGM_ID).FirstOrDefault();
                if (r3_2 != null)
                    r3_2.SEGM_HEADERTYPE = 1;
            }

            // Header-2 segments whose smallest size, as an integer, is at least that of the value
            // PSize returns for the string "3" are also raised to header 1.
            var r31_1 = PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 2 & System.Convert.ToInt32(r.SEGM_MINPSIZE) >= System.Convert.ToInt32(3.ToString().PSize()));
            foreach (var r31 in r31_1)
                r31.SEGM_HEADERTYPE = 1;

            // Start coordinates and volumes of header-0 segments, used only to detect a row of
            // alike segments.
            var r32_1 = (from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 0)
                         join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                         select new
                         {
                             r1.SEGM_SNODE,
                             r1.SEGM_SPSIZE,
                             r1.SEGM_VOL,
                             X = r2.COOR_X,
                             Y = r2.COOR_Y,
                             Z = r2.COOR_Z
                         });

            // Only the group that comes first in descending SEGM_SPSIZE order is kept. STDEV_X and
            // STDEV_Z are population standard deviations, sqrt(mean of squares minus square of
            // mean); for start X of 0, 10, 20 and 30 that is sqrt(350 - 225) ≈ 11.18.
            var rs222 = r32_1.GroupBy(r => r.SEGM_SPSIZE).Select(g => new
            {
                SEGM_SPSIZE = g.Key,
                NUM_SEG = g.Count(),
                STDEV_X = SM.Pow((g.Average(r => SM.Pow(r.X, 2)) - SM.Pow(g.Average(r => r.X), 2)), .5),
                STDEV_Z = SM.Pow((g.Average(r => SM.Pow(r.Z, 2)) - SM.Pow(g.Average(r => r.Z), 2)), .5),
                MAX_VOL = g.Max(r => r.SEGM_VOL),
                MIN_VOL = g.Min(r => r.SEGM_VOL)
            }).OrderByDescending(g => g.SEGM_SPSIZE).FirstOrDefault();

            if (rs222 != null)
            {
                // The row flag needs at least 4 segments in that group and volumes within 5% of
                // the largest: volumes 100, 99, 98 and 97 give 3/100 = 0.03 and set it. The axis
                // with the wider spread of start points becomes the row direction, Z on a tie.
                if (rs222.NUM_SEG >= 4 && rs222.MAX_VOL > 0)
                {
                    if (SM.Abs(rs222.MAX_VOL - rs222.MIN_VOL) / rs222.MAX_VOL < 0.05)
                    {
                        flagNTICS = true;
                        if (rs222.STDEV_X > rs222.STDEV_Z)
                        {
                            flgNTICS_dir = "X";
                        }
                        else
                        {
                            flgNTICS_dir = "Z";
                        }
                    }
                }
            }

            if (flagNTICS)
            {
                // With a row found, header-1 segments with both end types 1 and equal sizes are
                // turned so they run toward increasing coordinate on the row axis; those with
                // unequal sizes keep their current orientation.
                var rs16 = (from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 1 && r.SEGM_STYPE == 1 && r.SEGM_ETYPE == 1)
                            join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                            select new
                            {
                                r1.SEGM_ID,
                                r1.SEGM_ENODE,
                                r1.SEGM_SPSIZE,
                                r1.SEGM_EPSIZE,
                                X_S = r2.COOR_X,
                                Y_S = r2.COOR_Y,
                                Z_S = r2.COOR_Z
                            } into a
                            join r3 in PCF_COOR_TBLs on a.SEGM_ENODE equals r3.COOR_NODE
                            select new
                            {
                                a.SEGM_ID,
                                a.SEGM_SPSIZE,
                                a.SEGM_EPSIZE,
                                a.X_S,
                                a.Y_S,
                                a.Z_S,
                                X_E = r3.COOR_X,
                                Y_E = r3.COOR_Y,
                                Z_E = r3.COOR_Z
                            });

                foreach (var r16 in rs16)
                {
                    if (r16.SEGM_EPSIZE == r16.SEGM_SPSIZE)
                    {
                        if (flgNTICS_dir == "X")
                        {
                            if (r16.X_E < r16.X_S)
                                Segment_Reverse_C2PCF(r16.SEGM_ID);
                        }
                        else
                        {
                            if (r16.Z_E < r16.Z_S)
                                Segment_Reverse_C2PCF(r16.SEGM_ID);
                        }
                    }
                }
            }

            // Main segments (header type below 2) in priority order: header 0 before 1, start size
            // descending, volume descending, then start X and Z. The first of this order becomes
            // the root of the first group.
            var rs17 = from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE < 2)
                       join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                       select new
                       {
                           r1.SEGM_ID,
                           r2.COOR_X,
                           r2.COOR_Y,
                           r2.COOR_Z,
                           r1.SEGM_HEADERTYPE,
                           r1.SEGM_SNODE,
                           r1.SEGM_ENODE,
                           r1.SEGM_MEMO,
                           r1.SEGM_SPSIZE,
                           r1.SEGM_VOL
                       } into a
                       orderby a.SEGM_HEADERTYPE, a.SEGM_SPSIZE descending, a.SEGM_VOL descending, a.COOR_X, a.COOR_Z
                       select new
                       {
                           a.SEGM_ID,
                           a.SEGM_HEADERTYPE,
                           a.SEGM_SNODE,
                           a.SEGM_ENODE,
                           a.SEGM_MEMO,
                           a.SEGM_SPSIZE,
                           a.SEGM_VOL,
                           COOR_X = a.COOR_X,
                           COOR_Z = a.COOR_Z
                       };

            // For a row, volume is dropped from the keys because the volumes were found
            // near-equal, and the row axis comes before the other axis, so the row is taken in
            // coordinate order.
            if (flagNTICS)
            {
                if (flgNTICS_dir == "X")
                    rs17 = rs17.OrderBy(r => r.SEGM_HEADERTYPE).ThenByDescending(r => r.SEGM_SPSIZE).ThenBy(r => r.COOR_X).ThenBy(r => r.COOR_Z);
                else
                    rs17 = rs17.OrderBy(r => r.SEGM_HEADERTYPE).ThenByDescending(r => r.SEGM_SPSIZE).ThenBy(r => r.COOR_Z).ThenBy(r => r.COOR_X);
            }

            k2 = rs17.Count();
            i = 0;
            // Fill the parallel lists in priority order; each entry starts unlinked (empty key),
            // unreversed and in part 0.
            foreach (var r6 in rs17)
            {
                i++;
                addConnSEGM_IDs.Add(r6.SEGM_ID);
                addConnConns.Add("");
                addConnConnRev.Add(false);
                addConnConnsMEMO.Add(r6.SEGM_MEMO);
                addConnSNODES.Add(r6.SEGM_SNODE);
                addConnENODES.Add(r6.SEGM_ENODE);
                addConnConnPart.Add(0);
            }


            loop1END = false;
            k = 1;
            // The top-priority entry seeds group 1 with root key "0001". With no main segments,
            // the linking loop ends after one empty pass.
            if (addConnConns.Count() > 0)
            {
                addConnConns[0] = k.ToString("0000");
                addConnConnPart[0] = k;
            }
            // Link until every entry has a key. Each pass tries every ordered pair where exactly
            // one side is keyed and attaches the other side by a shared node. A key is the
            // parent's key plus "_" and a 4-digit position, so keys form a path within a group.
            // When a whole pass links nothing and entries remain, the next unlinked entry starts a
            // new group, so each pass links or seeds and the loop ends.
            do
            {
                loop2FLAG = false;
                for (i = 0; i < addConnSEGM_IDs.Count(); i++)//outer loop
                {
                    for (j = 0; j < addConnSEGM_IDs.Count(); j++)//inner loop
                    {
                        if (i != j)
                        {
                            if (addConnConns[i] != "" && addConnConns[j] == "")
                            {
                                // The code treats InStr as a 1-based character position, with 0
                                // for not found. ws and we are where the inner entry's start and
                                // end nodes sit in the outer entry's memo; for example, "-7-" sits
                                // at 3 in "-5-7-9-".
                                ws = addConnConnsMEMO[i].InStr("-" + addConnSNODES[j] + "-");
                                we = addConnConnsMEMO[i].InStr("-" + addConnENODES[j] + "-");

                                // The inner start lies on the outer: attach at that position and
                                // inherit the outer's part (group number); parent "0001" with
                                // position 3 gives "0001_0003".
                                if (ws != 0)//outer含有inner的start node
                                {
                                    addConnConns[j] = addConnConns[i] + "_" + ws.ToString("0000");
                                    addConnConnPart[j] = addConnConnPart[i];
                                    // Both ends lie on the outer. If the key built from the start
                                    // position ranks above the one from the end position, the
                                    // entry attaches at the end instead and is marked reversed, so
                                    // it hangs from whichever end comes first along the outer.
                                    if (we != 0)//outer含有inner的end node, inner是subset
                                    {
                                        if (CONNECT_Compare_conn1_Bigger_conn2_C2PCF(addConnConns[j], addConnConns[i] + "_" + we.ToString("0000")))//如果inner的end node也被呼叫, 則至少轉向inner
                                        {
                                            addConnConns[j] = addConnConns[i] + "_" + we.ToString("0000");
                                            addConnConnRev[j] = true;
                                            // Reverse the working memo: "-a-b-c-" splits into "",
                                            // a, b, c, "" and is rebuilt from index 3 down to 1 as
                                            // "-c-b-a-"; start and end nodes are swapped to match.
                                            string[] memoNodes = addConnConnsMEMO[j].Split('-');
                                            addConnConnsMEMO[j] = "-" + memoNodes[memoNodes.Count() - 2] + "-";
                                            for (hh = memoNodes.Count() - 3; hh > 0; hh--)
                                                addConnConnsMEMO[j] = addConnConnsMEMO[j] + memoNodes[hh] + "-";
                                            // nodes also need to update
                                            tmp_conn = addConnSNODES[j].ToString();
                                            addConnSNODES[j] = addConnENODES[j];
                                            addConnENODES[j] = Convert.ToInt32(tmp_conn);
                                        }
                                    }
                                    loop2FLAG = true;
                                }
                                else if (we != 0)//outer含有inner的end node, inner是subset
                                {
                                    // Only the inner end lies on the outer: attach there and mark
                                    // the entry reversed, so its linked end becomes its start.
                                    addConnConns[j] = addConnConns[i] + "_" + we.ToString("0000");
                                    addConnConnPart[j] = addConnConnPart[i];
                                    addConnConnRev[j] = true;
                                    string[] memoNodes = addConnConnsMEMO[j].Split('-');
                                    addConnConnsMEMO[j] = "-" + memoNodes[memoNodes.Length - 2] + "-";
                                    for (hh = memoNodes.Length - 3; hh >= 1; hh = hh - 1)
                                        addConnConnsMEMO[j] = addConnConnsMEMO[j] + memoNodes[hh] + "-";
                                    // nodes also need to update
                                    tmp_conn = addConnSNODES[j].ToString();
                                    addConnSNODES[j] = addConnENODES[j];
                                    addConnENODES[j] = Convert.ToInt32(tmp_conn);
                                    loop2FLAG = true;
                                }
                                else if (addConnConnsMEMO[j].InStr("-" + addConnSNODES[i] + "-") != 0)// inner含有outer的start node
                                {
                                    // The outer's start lies on the inner entry. A non-root outer
                                    // takes the inner as a child at position 0000. A root outer
                                    // instead hangs under the inner: every key of its group gets
                                    // its root replaced by the root plus "_" plus the position of
                                    // the outer start in the inner memo, and the inner takes the
                                    // bare root. Example: root "0001" with start 7 at 3 in
                                    // "-5-7-9-" turns "0001_0012" into "0001_0003_0012", and the
                                    // inner becomes "0001".
                                    if (addConnConns[i].Length > 4)
                                        addConnConns[j] = addConnConns[i] + "_0000";
                                    else
                                    {
                                        ws = addConnConnsMEMO[j].InStr("-" + addConnSNODES[i] + "-");
                                        tmp_conn = addConnConns[i] + "_" + ws.ToString("0000");
                                        for (hh = 0; hh < addConnSEGM_IDs.Count(); hh++)
                                        {
                                            if (addConnConns[hh].InStr(addConnConns[i].Left(4)) == 1)
                                                addConnConns[hh] = tmp_conn + addConnConns[hh].Right(addConnConns[hh].Length - 4);
                                        }
                                        addConnConns[j] = addConnConns[i].Left(4);
                                    }
                                    addConnConnPart[j] = addConnConnPart[i];
                                    loop2FLAG = true;
                                }
                                else if (addConnConnsMEMO[j].InStr("-" + addConnENODES[i] + "-") != 0)//inner含有outer的end node
                                {
                                    // The outer's end lies on the inner entry: the position used
                                    // is the length of the outer memo, which is larger than any
                                    // position a node inside that memo can have.
                                    addConnConns[j] = addConnConns[i] + "_" + addConnConnsMEMO[i].Length.ToString("0000");
                                    addConnConnPart[j] = addConnConnPart[i];
                                    loop2FLAG = true;
                                }
                            }
                            else if (addConnConns[i] == "" && addConnConns[j] != "")
                            {
                                // Mirror of the branch above with the roles swapped: j is keyed
                                // and i is attached to it by the same rules, including the
                                // reversal and re-rooting cases.
                                ws = addConnConnsMEMO[j].InStr("-" + addConnSNODES[i] + "-");
                                we = addConnConnsMEMO[j].InStr("-" + addConnENODES[i] + "-");
                                if (ws != 0)
                                {
                                    addConnConns[i] = addConnConns[j] + "_" + ws.ToString("0000");
                                    addConnConnPart[i] = addConnConnPart[j];
                                    if (we != 0)
                                    {
                                        if (CONNECT_Compare_conn1_Bigger_conn2_C2PCF(addConnConns[i], addConnConns[j] + "_" + we.ToString("0000")))
                                        {
                                            addConnConns[i] = addConnConns[j] + "_" + we.ToString("0000");
                                            addConnConnRev[i] = true;
                                            string[] memoNodes = addConnConnsMEMO[i].Split('-');
                                            addConnConnsMEMO[i] = "-" + memoNodes[memoNodes.Length - 2] + "-";
                                            for (hh = memoNodes.Length - 3; hh >= 1; hh = hh - 1)
                                                addConnConnsMEMO[i] = addConnConnsMEMO[i] + memoNodes[hh] + "-";
                                            // nodes also need to update
                                            tmp_conn = addConnSNODES[i].ToString();
                                            addConnSNODES[i] = addConnENODES[i];
                                            addConnENODES[i] = Convert.ToInt32(tmp_conn);
                                        }
                                    }
                                    loop2FLAG = true;
                                }
                                else if (we != 0)
                                {
                                    addConnConns[i] = addConnConns[j] + "_" + we.ToString("0000");
                                    addConnConnPart[i] = addConnConnPart[j];
                                    addConnConnRev[i] = true;
                                    string[] memoNodes = addConnConnsMEMO[i].Split('-');
                                    addConnConnsMEMO[i] = "-" + memoNodes[memoNodes.Length - 2] + "-";
                                    for (hh = memoNodes.Length - 3; hh >= 1; hh = hh - 1)
                                        addConnConnsMEMO[i] = addConnConnsMEMO[i] + memoNodes[hh] + "-";
                                    // nodes also need to update
                                    tmp_conn = addConnSNODES[i].ToString();
                                    addConnSNODES[i] = addConnENODES[i];
                                    addConnENODES[i] = Convert.ToInt32(tmp_conn);
                                    loop2FLAG = true;
                                }
                                else if (addConnConnsMEMO[i].InStr("-" + addConnSNODES[j] + "-") != 0)
                                {
                                    if (addConnConns[j].Length > 4)
                                        addConnConns[i] = addConnConns[j] + "_0000";
                                    else
                                    {
                                        ws = addConnConnsMEMO[i].InStr("-" + addConnSNODES[j] + "-");
                                        tmp_conn = addConnConns[j] + "_" + ws.ToString("0000");
                                        for (hh = 0; hh < addConnSEGM_IDs.Count(); hh++)
                                        {
                                            if (addConnConns[hh].InStr(addConnConns[j].Left(4)) == 1)
                                                addConnConns[hh] = tmp_conn + addConnConns[hh].Right(addConnConns[hh].Length - 4);
                                        }
                                        addConnConns[i] = addConnConns[j].Left(4);
                                    }
                                    addConnConnPart[i] = addConnConnPart[j];
                                    loop2FLAG = true;
                                }
                                else if (addConnConnsMEMO[i].InStr("-" + addConnENODES[j] + "-") != 0)
                                {
                                    addConnConns[i] = addConnConns[j] + "_" + addConnConnsMEMO[j].Length.ToString("0000");
                                    addConnConnPart[i] = addConnConnPart[j];
                                    loop2FLAG = true;
                                }
                            }
                        }
                    }
                }
                // A pass that links nothing seeds at most one new group: the first unkeyed entry
                // gets root k+1 and part k+1, and the break stops the scan.
                loop1END = true;
                for (i = 0; i < addConnSEGM_IDs.Count; i++)
                {
                    if (addConnConns[i] == "")
                    {
                        loop1END = false;
                        if (loop2FLAG == false)
                        {
                            k = k + 1;
                            addConnConns[i] = k.ToString("0000");
                            addConnConnPart[i] = k;
                            break;
                        }
                    }
                }
            } while (loop1END == false);

            // Exchange sort by connection key: whenever CONNECT_Compare_conn1_Bigger_conn2_C2PCF
            // is true for an earlier and a later entry, all parallel lists are swapped together.
            // The start and end node lists are not read after this point and stay where they are.
            for (i = 0; i < addConnSEGM_IDs.Count; i++)
            {
                for (j = i + 1; j < addConnSEGM_IDs.Count; j++)
                {
                    if (CONNECT_Compare_conn1_Bigger_conn2_C2PCF(addConnConns[i], addConnConns[j]))
                    {
                        k = addConnSEGM_IDs[i];
                        addConnSEGM_IDs[i] = addConnSEGM_IDs[j];
                        addConnSEGM_IDs[j] = k;
                        tmp_conn = addConnConnsMEMO[i];
                        addConnConnsMEMO[i] = addConnConnsMEMO[j];
                        addConnConnsMEMO[j] = tmp_conn;
                        k = addConnConnPart[i];
                        addConnConnPart[i] = addConnConnPart[j];
                        addConnConnPart[j] = k;
                        tmp_conn = addConnConns[i];
                        addConnConns[i] = addConnConns[j];
                        addConnConns[j] = tmp_conn;
                        loop1FLAG = addConnConnRev[i];
                        addConnConnRev[i] = addConnConnRev[j];
                        addConnConnRev[j] = loop1FLAG;
                    }
                }
            }


            // Main segments get SEGM_SORT 1..n from their place in key order and the part of their
            // group; entries marked reversed during linking are now turned in the tables through
            // the callback.
            var rss01 = PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE < 2);
            foreach (var r7 in rss01)
            {

                for (i = 0; i < addConnSEGM_IDs.Count; i++)
                {
                    if (r7.SEGM_ID == addConnSEGM_IDs[i])
                    {
                        r7.SEGM_SORT = i + 1;
                        r7.SEGM_PART = addConnConnPart[i];
                        if (addConnConnRev[i])
                            Segment_Reverse_C2PCF(r7.SEGM_ID);
                        break;
                    }
                }
            }


            // Each header-2 segment is placed by the first main entry, in key order, whose memo
            // holds its start node: sort = (entry index + 1) * 1000 + position. Example: the third
            // entry with position 7 gives 3007. A header-2 segment found on no memo keeps its
            // earlier SEGM_SORT and part.
            var rs18 = PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 2);
            foreach (var r18 in rs18)
            {
                for (i = 0; i < addConnSEGM_IDs.Count; i++)
                {
                    ws = addConnConnsMEMO[i].InStr("-" + r18.SEGM_SNODE + "-");
                    if (ws > 0)
                    {
                        r18.SEGM_PART = addConnConnPart[i];
                        r18.SEGM_SORT = (i + 1) * 1000 + ws;
                        break;
                    }
                }
            }

            // Header-9 and header-10 segments are offset by the current maximum sort so they land
            // after everything placed so far. A header-9 segment is anchored at the reference node
            // of the first bend listing its start node among its three nodes, and a header-10
            // segment at its own start; First throws if no bend matches.
            int PCF_SEGM_TOPSORT1 = PCF_SEGM_TBLs.Max(r => r.SEGM_SORT);
            var rs19 = PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10);
            foreach (var r19 in rs19)
            {
                for (i = 0; i < addConnSEGM_IDs.Count; i++)
                {
                    int NODE = 0;
                    if (r19.SEGM_HEADERTYPE == 9)
                        NODE = PCF_BEND_TBLs.Where(r => r.BEND_NODE1 == r19.SEGM_SNODE || r.BEND_NODE2 == r19.SEGM_SNODE || r.BEND_NODE3 == r19.SEGM_SNODE).First().BEND_REF_NODE;
                    else
                        NODE = r19.SEGM_SNODE;
                    ws = addConnConnsMEMO[i].InStr("-" + NODE + "-");
                    if (ws > 0)
                    {
                        r19.SEGM_PART = addConnConnPart[i];
                        r19.SEGM_SORT = PCF_SEGM_TOPSORT1 + (i + 1) * 1000 + ws;
                        break;
                    }
                }
            }

            // Renumber every segment 1..n by current sort. OrderBy buffers the whole table before
            // yielding, so rewriting SEGM_SORT inside the loop does not disturb the order, and
            // equal sorts keep table order.
            i = 0;
            var rs19_1 = PCF_SEGM_TBLs.OrderBy(r => r.SEGM_SORT);
            foreach (var r19 in rs19_1) { i++; r19.SEGM_SORT = i; }      //改回 1~n

            // Repair pass over main segments: pairs where the first sorts after the second are
            // scanned in segment ID order. If the later one's memo holds the earlier one's start
            // node but not the reverse, their sorts are swapped and the query is rebuilt; k = 1
            // means a full scan found no such pair. Example: sort 5 with memo "-3-4-8-" against
            // sort 2 starting at 4, whose memo "-4-6-" lacks 3, swap to 2 and 5.
            do
            {
                var rs20 = (from r1 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE <= 1)
                            from r2 in PCF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE <= 1)
                            select new { r1, r2 }).Where(a => a.r1.SEGM_SORT > a.r2.SEGM_SORT).OrderBy(a => a.r1.SEGM_ID).ThenBy(a => a.r2.SEGM_ID).Select(a => new
                            {
                                SEGMID1 = a.r1.SEGM_ID,
                                SEGMSORT1 = a.r1.SEGM_SORT,
                                SEGMMEMO1 = a.r1.SEGM_MEMO,
                                SEGMSNODE1 = a.r1.SEGM_SNODE,
                                SEGMID2 = a.r2.SEGM_ID,
                                SEGMSORT2 = a.r2.SEGM_SORT,
                                SEGMMEMO2 = a.r2.SEGM_MEMO,
                                SEGMSNODE2 = a.r2.SEGM_SNODE
                            });


                k = 1;
                foreach (var r20 in rs20)
                {
                    if (r20.SEGMMEMO1.InStr("-" + r20.SEGMSNODE2 + "-") != 0 &&
                       r20.SEGMMEMO2.InStr("-" + r20.SEGMSNODE1 + "-") == 0)
                    {
                        var r201 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == r20.SEGMID1).FirstOrDefault();
                        if (r201 != null)
                            r201.SEGM_SORT = r20.SEGMSORT2;
                        var r202 = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == r20.SEGMID2).FirstOrDefault();
                        if (r202 != null)
                            r202.SEGM_SORT = r20.SEGMSORT1;
                        k = 0;
                        break;
                    }
                }
            } while (k == 0);
        }
    }
}

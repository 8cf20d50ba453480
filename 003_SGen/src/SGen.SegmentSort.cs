/*
 * Sets the direction, header type, sort order and part of the piping segment rows in
 * REF_SEGM_TBLs. Segment ends at blind flange weld nodes become SHOE, header-0 segments are turned
 * to run from the larger to the smaller size or along increasing X or Z, and WDPR segments drop to
 * SEGM when any of three tests described below holds. Segments below WDPR then receive
 * hierarchical string keys: repeated passes attach unplaced segments to placed ones through nodes
 * found in their memos, and a new part is opened whenever a pass places nothing. The keys are
 * sorted and written back as SEGM_SORT and SEGM_PART, and any reversal recorded while keying is
 * applied through Segment_Reverse. WDPR segments are then placed by the segment whose memo holds
 * their start node, all rows are renumbered, and a bounded swap pass corrects pairs whose order
 * contradicts their node containment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using static RalleTro.Extensions.StringExtensions;
using System.Windows;
using RalleTro;
using Property = System.Collections.Generic.KeyValuePair<string, object>;
using Point = System.Windows.Point;
using HelixToolkit.Wpf;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Data;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Works only on the rows of REF_SEGM_TBLs, read against the coordinate, SIF, bend,
        /// restraint, element, file and source tables. The steps must run in this order, because
        /// the directions and header types set early decide which rows the later queries select and
        /// how their memos read.
        /// </summary>
        private void Segments_SEGM_SORT2()
        {
            int j, k, m, n;
            int i = 0, kk = 0, mm = 0;
            // id, nodeS, nodeE, segmPart, segmSorts, needSwap and memoObjects are parallel lists
            // indexed by position in rs2's order, so entry i of each list describes the same
            // segment.
            List<int> id = new List<int>();
            List<int> nodeS = new List<int>();
            List<int> nodeE = new List<int>();
            List<int> segmPart = new List<int>();
            List<int> segmSort = new List<int>();
            List<bool> needSwap = new List<bool>();
            // Memo strings list node numbers between dashes, such as -10-20-30-, so a node is
            // found by searching for -node-. An empty segmSorts entry means that the segment has
            // not been placed yet.
            List<string> memoObjects = new List<string>(), segmSorts = new List<string>();
            bool flag = false;
            string[] StrArr;
            // T records whether a pass placed any segment. T1 first records that a main axis was
            // found, and after its last use for that it is reused as the loop flag of the chain
            // walk.
            bool T = false, T1 = false;
            // Holds the chosen axis, "X" or "Z", once T1 is set.
            string STR1A = "";
            // A segment whose start or end node is one of the blind flange weld nodes gets SHOE as
            // that end type.
            List<int> nodesAtBlindWeld = GetNodesAtBlindFlangeWeld();
            foreach (var r in (from r in REF_SEGM_TBLs where nodesAtBlindWeld.Contains(r.SEGM_SNODE) select r))
            {
                r.SEGM_STYPE = (int)SegmEndTypes.SHOE;
            }
            foreach (var r in (from r in REF_SEGM_TBLs where nodesAtBlindWeld.Contains(r.SEGM_ENODE) select r))
            {
                r.SEGM_ETYPE = (int)SegmEndTypes.SHOE;
            }

            // A segment with SHOE at both ends gets header type 0, which the direction and axis
            // steps below select on.
            var rs1 = from r in REF_SEGM_TBLs where r.SEGM_STYPE == (int)SegmEndTypes.SHOE & r.SEGM_ETYPE == (int)SegmEndTypes.SHOE select r;
            foreach (var RFSGM in rs1) { RFSGM.SEGM_HEADERTYPE = 0; }

            // Joins each header-0 segment to the coordinates of its start and end nodes. A segment
            // whose node has no coordinate row drops out of the join and is left unchanged.
            var rls = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == 0 join c in CII_COOR_TBLs on r.SEGM_SNODE equals c.COOR_NODE select new { r1 = r, r2 = c }) join c in CII_COOR_TBLs on r.r1.SEGM_ENODE equals c.COOR_NODE orderby r.r1.SEGM_ID select new
                  {
                      r.r1.SEGM_ID,
                      r.r1.SEGM_SPSIZE,
                      r.r1.SEGM_EPSIZE,
                      X_S = r.r2.COOR_X,
                      Y_S = r.r2.COOR_Y,
                      Z_S = r.r2.COOR_Z,
                      X_E = c.COOR_X,
                      Y_E = c.COOR_Y,
                      Z_E = c.COOR_Z
                  };
            // Turns each segment so that it runs from the larger size to the smaller. With equal
            // sizes it runs in increasing X when the X span is at least the Z span, otherwise in
            // increasing Z, and Y is never read. Example: start (5,0,2) and end (1,0,3) give an X
            // span of 4 against a Z span of 1, and 5 > 1, so the segment is reversed.
            foreach (var rs2a in rls)
            {
                if (Convert.ToInt32(rs2a.SEGM_EPSIZE) > Convert.ToInt32(rs2a.SEGM_SPSIZE)) Segment_Reverse(rs2a.SEGM_ID);
                else if (rs2a.SEGM_EPSIZE == rs2a.SEGM_SPSIZE)
                {
                    if (Math.Abs(rs2a.X_S - rs2a.X_E) >= Math.Abs(rs2a.Z_S - rs2a.Z_E)) { if (rs2a.X_S > rs2a.X_E) { Segment_Reverse(rs2a.SEGM_ID); } }
                    else { if (rs2a.Z_S > rs2a.Z_E) { Segment_Reverse(rs2a.SEGM_ID); } }
                }
            }

            // Collects the distinct nodes that carry a SIF, a bend or a restraint into one set.
            var rs3_1A = ((from r in CII_SIFS_TBLs select new { NODE = r.SIFS_REF_NODE }).Distinct().Union((from r in CII_BEND_TBLs select new { NODE = r.BEND_REF_NODE }).Distinct())).Union((from r in REF_REST_TBLs select new { NODE = r.REST_NODE }).Distinct());
            // Pairs every WDPR segment with every such node and keeps the pairs where the node
            // appears in the memo but is not the segment's start node. A segment can therefore
            // appear once for each matching node.
            var rs3 = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == (int)SegmHeaderTypes.WDPR select r).SelectMany(s => rs3_1A, (r1, r2) => new { r1, r2 }) where (r.r1.SEGM_SNODE != r.r2.NODE) && (r.r1.SEGM_MEMO.Contains("-" + r.r2.NODE.ToString() + "-")) select new { r.r1.SEGM_ID };
            foreach (var rs4 in rs3)
            {
                // Looks the row up again by SEGM_ID. A repeated ID only sets SEGM again, and a
                // missing row is skipped.
                var rrsg = (from r in REF_SEGM_TBLs where r.SEGM_ID == rs4.SEGM_ID select r).FirstOrDefault();
                if (rrsg != null) rrsg.SEGM_HEADERTYPE = (int)SegmHeaderTypes.SEGM;
            }
            // WDPR segments whose end node is the EL_TO of an element that refers to a file with
            // SOURCE_TYPE PCF.
            var rs5 = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == (int)SegmHeaderTypes.WDPR join c in CII_EL_TBLs on r.SEGM_ENODE equals c.EL_TO select new { r1 = r, r2 = c }) join c in REF_FILES_TBLs on r.r2.EL_REF_FID equals c.FILE_ID where c.SOURCE_TYPE == "PCF" select new { SEGM_TBL = r.r1, r.r2.EL_REF_FID };
            // ToList fixes this set before any header type changes, since the query filters on
            // SEGM_HEADERTYPE.
            foreach (var rs6 in rs5.ToList())
            {
                var rs7 = (from r in SOURCE_TBLs where r.SOUR_FID == rs6.EL_REF_FID select r).FirstOrDefault();
                // When no SOURCE_TBLs row belongs to that file, the segment drops from WDPR to
                // SEGM.
                if (rs7 == null)
                {
                    rs6.SEGM_TBL.SEGM_HEADERTYPE = (int)SegmHeaderTypes.SEGM;
                    var rf = (from r in REF_FILES_TBLs where r.FILE_ID == rs6.EL_REF_FID select r).FirstOrDefault();
                }
            }

            // WDPR segments whose SEGM_MINPSIZE, converted to an integer, is at least the integer
            // value of "3".PSize() also become SEGM.
            var rs8 = from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == (int)SegmHeaderTypes.WDPR & Convert.ToInt32(r.SEGM_MINPSIZE) >= (Convert.ToInt32("3".PSize())) select r;
            foreach (var r in rs8)
            {
                r.SEGM_HEADERTYPE = (int)SegmHeaderTypes.SEGM;
            }

            // Start coordinates, start size and volume of every header-0 segment, used to test
            // whether these segments form a regular row.
            var freeSegmStarts = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == 0 join c in CII_COOR_TBLs on r.SEGM_SNODE equals c.COOR_NODE select new { r1 = r, r2 = c }) select new { r.r1.SEGM_SNODE, r.r1.SEGM_SPSIZE, r.r1.SEGM_VOL, X = r.r2.COOR_X, Y = r.r2.COOR_Y, Z = r.r2.COOR_Z };
            // Takes only the group with the largest start size. It computes population standard
            // deviations of X and Z as the square root of the mean of squares minus the square of
            // the mean, plus the largest and smallest volume.
            var rsq = (from g in (from r in freeSegmStarts group r by r.SEGM_SPSIZE).OrderByDescending(r => r.Key) select new { g.Key, Number = g.Count(), Stdev_X = Math.Pow((g.Average(r => Math.Pow(r.X, 2)) - (Math.Pow(g.Average(r => r.X), 2))), 0.5), Stdev_Z = Math.Pow((g.Average(r => Math.Pow(r.Z, 2)) - (Math.Pow(g.Average(r => r.Z), 2))), 0.5), MaxVol = g.Max(r => r.SEGM_VOL), MinVol = g.Min(r => r.SEGM_VOL) }).FirstOrDefault();
            // An axis is chosen only when that group has at least four segments, a positive
            // largest volume, and volumes within 5 percent of it. Example: volumes 100, 98, 97 and
            // 99 give (100-97)/100 = 0.03, so T1 is set and the axis with the larger spread wins,
            // with Z taken on a tie.
            if (rsq != null) { if ((rsq.Number >= 4) && (rsq.MaxVol > 0)) { if ((Math.Abs(rsq.MaxVol - rsq.MinVol) / rsq.MaxVol) < 0.05) { T1 = true; if (rsq.Stdev_X > rsq.Stdev_Z) { STR1A = "X"; } else { STR1A = "Z"; } } } }
            if (T1)
            {
                // With an axis chosen, SEGM segments that have SEAM at both ends and equal end
                // sizes are turned to run in increasing order along that axis.
                var rs9 = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == (int)SegmHeaderTypes.SEGM & r.SEGM_STYPE == (int)SegmEndTypes.SEAM & r.SEGM_ETYPE == (int)SegmEndTypes.SEAM join c in CII_COOR_TBLs on r.SEGM_SNODE equals c.COOR_NODE select new { r1 = r, r2 = c }) join c in CII_COOR_TBLs on r.r1.SEGM_ENODE equals c.COOR_NODE select new { r.r1.SEGM_ID, r.r1.SEGM_SPSIZE, r.r1.SEGM_EPSIZE, X_S = r.r2.COOR_X, Y_S = r.r2.COOR_Y, Z_S = r.r2.COOR_Z, X_E = c.COOR_X, Y_E = c.COOR_Y, Z_E = c.COOR_Z };
                foreach (var rs1A in rs9)
                {
                    if (rs1A.SEGM_EPSIZE == rs1A.SEGM_SPSIZE)
                    {
                        if (STR1A == "X") { if (rs1A.X_E < rs1A.X_S) { Segment_Reverse(rs1A.SEGM_ID); } }
                        else { if (rs1A.Z_E < rs1A.Z_S) { Segment_Reverse(rs1A.SEGM_ID); } }
                    }
                }
            }
            // Takes every segment with a header type below WDPR that has start coordinates. They
            // are ordered by header type, then larger start size, larger volume, and start X and
            // Z. This order decides which segment seeds key 0001 and which segments open later
            // parts first.
            var rs2 = from r in (from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE < (int)SegmHeaderTypes.WDPR join c in CII_COOR_TBLs on r.SEGM_SNODE equals c.COOR_NODE orderby r.SEGM_HEADERTYPE, r.SEGM_SPSIZE descending, r.SEGM_VOL descending, c.COOR_X, c.COOR_Z select new { r1 = r, r2 = c }) select new { SEGM_ID = r.r1.SEGM_ID, SEGM_HEADERTYPE = r.r1.SEGM_HEADERTYPE, SEGM_SNODE = r.r1.SEGM_SNODE, SEGM_ENODE = r.r1.SEGM_ENODE, SEGM_MEMO = r.r1.SEGM_MEMO, SEGM_SPSIZE = r.r1.SEGM_SPSIZE, SEGM_VOL = r.r1.SEGM_VOL, COOR_X = r.r2.COOR_X, COOR_Z = r.r2.COOR_Z };
            if (T1)
            {
                // With an axis chosen, volume is dropped and the chosen coordinate is compared
                // before the other one, so equal-sized segments of a regular row are taken in
                // order along the axis.
                if (STR1A == "X") { rs2 = rs2.OrderBy(r => r.SEGM_HEADERTYPE).ThenByDescending(r => r.SEGM_SPSIZE).ThenBy(r => r.COOR_X).ThenBy(r => r.COOR_Z); } else { rs2 = rs2.OrderBy(r => r.SEGM_HEADERTYPE).ThenByDescending(r => r.SEGM_SPSIZE).ThenBy(r => r.COOR_Z).ThenBy(r => r.COOR_X); }
            }
            n = rs2.Count() ;j = 0;
            // Copies each row into the parallel lists. Each entry starts unplaced, in part 0 and
            // not marked for reversal.
            foreach (var a in rs2)
            {
                j++;
                id.Add(a.SEGM_ID);
                segmSorts.Add("");
                needSwap.Add(false);
                memoObjects.Add(a.SEGM_MEMO);
                nodeS.Add(a.SEGM_SNODE);
                nodeE.Add(a.SEGM_ENODE);
                segmPart.Add(0);
            }
            flag = false;kk = 1;
            // The first segment becomes the root of part 1 with key 0001. Keys are four-digit
            // groups joined by underscores, so by string comparison 0001 < 0001_0006 < 0001_0013 <
            // 0002, and every child sorts after its parent and before the next root.
            if (segmSorts.Count() > 0) { segmSorts[0] = kk.ToString("0000"); segmPart[0] = kk;}
            // Each pass tries every ordered pair in which exactly one segment has a key, and
            // attaches the other segment to it. The loop ends only once every segment has a key.
            do
            {
                T = false;
                for (j = 0; j < id.Count; j++)
                {
                    for (k = 0; k < id.Count; k++)
                    {
                        if (j != k)
                        {
                            if (segmSorts[j] != "" && segmSorts[k] == "")
                            {
                                // m and n are the positions of k's start and end nodes inside j's
                                // memo, and the code treats 0 as not found.
                                m = RalleTro.Extensions.StringExtensions.InStr(memoObjects[j], "-" + nodeS[k].ToString() + "-");
                                n = RalleTro.Extensions.StringExtensions.InStr(memoObjects[j], "-" + nodeE[k].ToString() + "-");
                                mm = 0;
                                // sn is the first memo token of j that also appears in k's memo,
                                // and mm is its position in j's memo.
                                string sn = (from r in memoObjects[j].Split2('-') where memoObjects[k].Split2('-').Contains(r)  select r).FirstOrDefault();
                                if (sn != null) mm = RalleTro.Extensions.StringExtensions.InStr(memoObjects[j], "-" + sn + "-");
                                // k attaches at the position of its start node, taking j's key
                                // plus that position plus one; for example, key 0001 with m = 5
                                // gives 0001_0006.
                                if (m != 0)
                                {
                                    segmSorts[k] = segmSorts[j] + "_" + (m + 1).ToString("0000");
                                    segmPart[k] = segmPart[j];
                                    if (n != 0)
                                    {
                                        // If k's end node also lies in j's memo and gives the
                                        // smaller key, k attaches there instead and is reversed.
                                        // Example: m = 12 and n = 5 compare 0001_0013 with
                                        // 0001_0006, so the end node wins.
                                        if ((segmSorts[k].CompareTo(segmSorts[j] + "_" + (n + 1).ToString("0000"))) == 1)
                                        {
                                            segmSorts[k] = segmSorts[j] + "_" + (n + 1).ToString("0000");
                                            needSwap[k] = true;
                                            // Reverses the memo: splitting -10-20-30- on dashes
                                            // gives empty first and last entries, so the rebuild
                                            // starts from the last node and yields -30-20-10-. The
                                            // start and end nodes are swapped to match, and
                                            // needSwap makes the real row reverse later.
                                            StrArr = memoObjects[k].Split('-');memoObjects[k] = "-" + StrArr[StrArr.Count() - 2] + "-";
                                            for (i= StrArr.Count() - 3 ; i > 0; i--) { memoObjects[k] = memoObjects[k] + StrArr[i] + "-"; }
                                            Int32 SWAP = nodeS[k];nodeS[k] = nodeE[k]; nodeE[k] = SWAP;
                                        }
                                    }
                                    T = true;
                                }
                                else if (n != 0)
                                {
                                    // Only k's end node lies in j's memo, so k attaches there and
                                    // is always reversed so that it starts at that node.
                                    segmSorts[k] = segmSorts[j] + "_" + (n + 1).ToString("0000");
                                    segmPart[k] = segmPart[j];
                                    needSwap[k] = true;
                                    StrArr = memoObjects[k].Split('-');memoObjects[k] = "-" + StrArr[StrArr.Length - 2] + "-";
                                    for (i = StrArr.Length - 3; i >= 1; i--) { memoObjects[k] = memoObjects[k] + StrArr[i] + "-"; }
                                    Int32 SWAP = nodeS[k]; nodeS[k] = nodeE[k]; nodeE[k] = SWAP;
                                    T = true;
                                }
                                else if (mm != 0)
                                {
                                    // Neither end of k lies in j's memo, but the two share a node.
                                    // k attaches at that node's position in j's memo, and is
                                    // reversed when IstheNodeAtLastPart holds for the shared node
                                    // on k's memo.
                                    segmSorts[k] = segmSorts[j] + "_" + (mm + 1).ToString("0000");
                                    segmPart[k] = segmPart[j];
                                    if (REF_SEGM_TBL.IstheNodeAtLastPart(memoObjects[k], sn.ToInt32()))
                                    {
                                        needSwap[k] = true;
                                        StrArr = memoObjects[k].Split('-');memoObjects[k] = "-" + StrArr[StrArr.Length - 2] + "-";
                                        for (i = StrArr.Length - 3; i >= 1; i--) { memoObjects[k] = memoObjects[k] + StrArr[i] + "-"; }
                                        Int32 SWAP = nodeS[k]; nodeS[k] = nodeE[k]; nodeE[k] = SWAP;
                                    }
                                    T = true;
                                    T1 = true;
                                    // From k, walks a chain of unplaced segments. Each step looks
                                    // for unplaced segments whose memo IsConnectedAtMiddle with
                                    // the current memo, and it continues only when exactly one is
                                    // found.
                                    string m1 = memoObjects[k];
                                    string sS1 = segmSorts[k];
                                    do
                                    {
                                        T1 = false;
                                        // IDX is evaluated lazily, so each step sees the keys
                                        // assigned by the step before it.
                                        var IDX = from r in segmSorts.Select((s, idx) => new { CONNECT = s, Idx = idx }) where r.CONNECT == "" select r.Idx;
                                        var R1 = from r in memoObjects.Select((s, idx) => new { MEMO = s, Idx = idx }) where (IDX.Contains(r.Idx) && REF_SEGM_TBL.IsConnectedAtMiddle(m1, r.MEMO)) select r;
                                        if (R1.Count() == 1)
                                        {
                                            var RFSGM = R1.First();
                                            T1 = true;
                                            // The next segment in the chain gets the current key
                                            // plus _0001 and the same part, and then becomes the
                                            // current segment. The walk stops at a dead end or at
                                            // a fork.
                                            segmSorts[RFSGM.Idx] = sS1 + "_" + "0001";
                                            segmPart[RFSGM.Idx] = segmPart[k];
                                            Int32 COMM_NODE = REF_SEGM_TBL.GetCommonNode(m1, memoObjects[RFSGM.Idx]);
                                            m1 = memoObjects[RFSGM.Idx];
                                            sS1 = segmSorts[RFSGM.Idx];
                                            Int32 ID = id[RFSGM.Idx];
                                            // The chained segment is reversed when the common node
                                            // sits at the last part of its memo, so that it starts
                                            // at the node it shares.
                                            if (REF_SEGM_TBL.IstheNodeAtLastPart(m1, COMM_NODE))
                                            {
                                                needSwap[RFSGM.Idx] = true;
                                                StrArr = memoObjects[RFSGM.Idx].Split('-');memoObjects[RFSGM.Idx] = "-" + StrArr[StrArr.Length - 2] + "-";
                                                for (i = StrArr.Length - 3; i >= 1; i--) { memoObjects[RFSGM.Idx] = memoObjects[RFSGM.Idx] + StrArr[i] + "-"; }
                                                Int32 SWAP = nodeS[RFSGM.Idx]; nodeS[RFSGM.Idx] = nodeE[RFSGM.Idx]; nodeE[RFSGM.Idx] = SWAP;
                                            }
                                        }
                                    } while (T1);
                                }
                                else
                                {
                                    // None of the node tests above matched, so the code tests
                                    // whether k's memo holds j's start node or j's end node
                                    // instead.
                                    if (memoObjects[k].InStr("-" + nodeS[j].ToString() + "-") != 0)
                                    {
                                        // When j is already a child, meaning its key is longer
                                        // than four characters, k gets j's key plus _0000. That
                                        // key sorts after j and before any child keyed by a
                                        // position.
                                        if (segmSorts[j].Length > 4)
                                        {
                                            segmSorts[k] = segmSorts[j] + "_" + "0000";
                                        }
                                        else
                                        {
                                            // Example: j is root 0002 and its start node sits at
                                            // position 7 of k's memo, so SGSTY1 is 0002_0008.
                                            m = memoObjects[k].InStr("-" + nodeS[j].ToString() + "-");
                                            string SGSTY1 = segmSorts[j] + "_" + (m + 1).ToString("0000");
                                            // j's part moves under k at j's start node, and k
                                            // takes over the part's root key.
                                            for (n = 0; n < (from r in id select r).Count(); n++)
                                            {
                                                // Keys that start with j's root are rewritten: 0002
                                                // becomes 0002_0008, and 0002_0003 becomes
                                                // 0002_0008_0003.
                                                if ((segmSorts[n].InStr(segmSorts[j].Left(4))) == 1)
                                                {
                                                    segmSorts[n] = SGSTY1 + segmSorts[n].Right(segmSorts[n].Length - 4);
                                                }
                                            }
                                            segmSorts[k] = segmSorts[j].Left(4) + "";
                                        }
                                        segmPart[k] = segmPart[j];
                                        T = true;
                                    }
                                    else if (memoObjects[k].InStr("-" + nodeE[j].ToString() + "-") != 0)
                                    {
                                        // k holds j's end node, so k takes the length of j's memo
                                        // as its position. That length is larger than any position
                                        // found inside the memo, so k sorts after every child of j
                                        // placed by node position.
                                        segmSorts[k] = segmSorts[j] + "_" + (memoObjects[j].Length).ToString("0000");
                                        segmPart[k] = segmPart[j];
                                        T = true;
                                    }
                                }
                            }
                            else if (segmSorts[j] == "" & segmSorts[k] != "")
                            {
                                m = memoObjects[k].InStr("-" + nodeS[j].ToString() + "-");
                                n = memoObjects[k].InStr("-" + nodeE[j].ToString() + "-");
                                mm = 0;
                                string sn = (from r in memoObjects[j].Split2('-') where memoObjects[k].Split2('-').Contains(r) select r).FirstOrDefault();
                                if (sn != null) mm = RalleTro.Extensions.StringExtensions.InStr(memoObjects[k], "-" + sn + "-");
                                if (m != 0)
                                {
                                    // j attaches at its start node's position in k's memo, or at
                                    // its end node's position if that key is smaller.
                                    segmSorts[j] = segmSorts[k] + "_" + (m + 1).ToString("0000");
                                    segmPart[j] = segmPart[k];
                                    if (n != 0)
                                    {
                                        if ((segmSorts[j].CompareTo(segmSorts[k] + "_" + (n + 1).ToString("0000"))) == 1)
                                        {
                                            segmSorts[j] = segmSorts[k] + "_" + (n + 1).ToString("0000");
                                            needSwap[j] = true;
                                            StrArr =memoObjects[j].Split('-');memoObjects[j] = "-" + StrArr[StrArr.Length - 2] + "-";
                                            for (i = StrArr.Length - 3; i >= 1; i--) { memoObjects[j] = memoObjects[j] + StrArr[i] + "-"; }
                                            Int32 SWAP = nodeS[j]; nodeS[j] = nodeE[j]; nodeE[j] = SWAP;
                                        }
                                    }
                                    T = true;
                                }
                                else if (n != 0)
                                {
                                    segmSorts[j] = segmSorts[k] + "_" + (n + 1).ToString("0000");
                                    segmPart[j] = segmPart[k];
                                    needSwap[j] = true;
                                    StrArr = memoObjects[j].Split('-');memoObjects[j] = "-" + StrArr[StrArr.Length - 2] + "-";
                                    for (i = StrArr.Length - 3; i >= 1; i--) { memoObjects[j] = memoObjects[j] + StrArr[i] + "-"; }
                                    Int32 SWAP = nodeS[j]; nodeS[j] = nodeE[j]; nodeE[j] = SWAP;
                                    T = true;
                                }
                                else if (mm != 0)
                                {
                                    // Unlike the branch above, this shared-node case does not walk
                                    // a chain of further segments.
                                    segmSorts[j] = segmSorts[k] + "_" + (mm + 1).ToString("0000");
                                    segmPart[j] = segmPart[k];
                                    if (REF_SEGM_TBL.IstheNodeAtLastPart(memoObjects[j], sn.ToInt32()))
                                    {
                                        needSwap[j] = true;
                                        StrArr = memoObjects[j].Split('-');memoObjects[j] = "-" + StrArr[StrArr.Length - 2] + "-";
                                        for (i =StrArr.Length - 3; i >= 1; i--) { memoObjects[j] = memoObjects[j] + StrArr[i] + "-"; }
                                        Int32 SWAP = nodeS[j]; nodeS[j] = nodeE[j]; nodeE[j] = SWAP;
                                    }
                                    T = true;
                                }
                                else
                                {
                                    // Here k is the placed segment. When k is a root, k's whole
                                    // part moves under j and j takes k's root key.
                                    if (memoObjects[j].InStr("-" + nodeS[k].ToString() + "-") != 0)
                                    {
                                        if (segmSorts[k].Length > 4)
                                        {
                                            segmSorts[j] = segmSorts[k] + "_" + "0000";
                                        }
                                        else
                                        {
                                            m = memoObjects[j].InStr("-" + nodeS[k].ToString() + "-");
                                            string SGSTY1 = segmSorts[k] + "_" + (m + 1).ToString("0000");
                                            for (n = 0; n < (from r in id select r).Count(); n++)
                                            {
                                                if (segmSorts[n].InStr(segmSorts[k].Left(4)) == 1)
                                                {
                                                    segmSorts[n] = SGSTY1 + segmSorts[n].Right(segmSorts[n].Length - 4);
                                                }
                                            }
                                            segmSorts[j] = segmSorts[k].Left(4) + "";
                                        }
                                        segmPart[j] = segmPart[k];
                                        T = true;
                                    }
                                    else if (memoObjects[j].InStr("-" + nodeE[k].ToString() + "-") != 0)
                                    {
                                        // j sorts after every child of k that was placed by a node
                                        // position.
                                        segmSorts[j] = segmSorts[k] + "_" + (memoObjects[k].Length).ToString("0000");
                                        segmPart[j] = segmPart[k];
                                        T = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // When some segment is still unplaced and this pass placed nothing, only the first
                // unplaced segment in rs2 order opens a new part, for example key 0002 in part 2.
                // The pass then repeats.
                flag = true;
                for (j = 0; j < id.Count; j++)
                {
                    if (segmSorts[j] == "") { flag = false; if (!T) { kk =kk+1;segmSorts[j] = kk.ToString("0000"); segmPart[j] = kk;break; } }
                }
            } while (!(flag));
            // Exchange sort by key string that moves id, memo, part, key and needSwap together,
            // with flag reused as the swap temporary. nodeS and nodeE are not moved and are not
            // read after this point.
            for (j = 0; j < id.Count; j++)
            {
                for (k = j + 1; k < id.Count; k++)
                {
                    if (segmSorts[j].CompareTo(segmSorts[k]) == 1)
                    {
                        m = id[j]; id[j] = id[k]; id[k] = m;
                        string SWAPS = memoObjects[j]; memoObjects[j] = memoObjects[k]; memoObjects[k] = SWAPS;
                        n = segmPart[j];segmPart[j] = segmPart[k]; segmPart[k] = n;
                        SWAPS = segmSorts[j]; segmSorts[j] = segmSorts[k]; segmSorts[k] = SWAPS;
                        flag= needSwap[j];needSwap[j] = needSwap[k];needSwap[k] = flag;
                    }
                }
            }
            // Each segment below WDPR that was keyed gets its 1-based position as SEGM_SORT and
            // its part. It is reversed through Segment_Reverse when needSwap was set, and a row
            // with no entry in id keeps its old values.
            var rs = from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE < (int)SegmHeaderTypes.WDPR select r;
            foreach (var REF_SEGM_TBL in rs)
            {
                for (j = 0; j < id.Count; j++)
                {
                    if (REF_SEGM_TBL.SEGM_ID == id[j])
                    {
                        REF_SEGM_TBL.SEGM_SORT = j + 1;
                        REF_SEGM_TBL.SEGM_PART =  segmPart[j];
                        if (needSwap[j]) { Segment_Reverse(REF_SEGM_TBL.SEGM_ID); }
                        break;
                    }
                }
            }
            // Each WDPR segment takes its part from the first sorted segment whose memo, in its
            // final direction, holds the WDPR start node. Its sort becomes (index + 1) * 1000 plus
            // that position: a host at index 2 with position 15 gives 3015, which orders WDPR
            // segments by host and then by place along it. A WDPR segment with no host keeps its
            // old SEGM_SORT.
            var rsx = from r in REF_SEGM_TBLs where r.SEGM_HEADERTYPE == (int)SegmHeaderTypes.WDPR select r;
            foreach (var RFSGM in rsx)
            {
                for (j = 0; j < id.Count; j++)
                {
                    m = RalleTro.Extensions.StringExtensions.InStr(memoObjects[j], "-" + RFSGM.SEGM_SNODE.ToString() + "-");
                    if (m > 0) {
                        RFSGM.SEGM_PART =  segmPart[j];RFSGM.SEGM_SORT = ((j + 1) * 1000) + m;
                        break;
                    }
                }
            }
            j = 0;
            // Renumbers every row, whatever its header type, as 1, 2, 3 and so on in SEGM_SORT
            // order, so the large WDPR values become consecutive.
            var sortedSegms = from r in REF_SEGM_TBLs orderby r.SEGM_SORT select r;
            foreach (var RFSGM in sortedSegms)
            {
                j = j + 1;
                RFSGM.SEGM_SORT = j;
            }
            int Len = 0;
            // When the segment with the higher sort has a memo that holds the other segment's
            // start node, and the other memo does not hold its start node, the two sort values are
            // swapped. This puts the segment that passes through a branch's start first.
            do
            {
                var rsPairs = from r1 in REF_SEGM_TBLs where r1.SEGM_HEADERTYPE <= (int)SegmHeaderTypes.SEGM from r2 in REF_SEGM_TBLs where r2.SEGM_HEADERTYPE <= (int)SegmHeaderTypes.SEGM where r1.SEGM_SORT > r2.SEGM_SORT orderby r1.SEGM_ID, r2.SEGM_ID select new { SGMID1 = r1.SEGM_ID, SEGMSORT1 = r1.SEGM_SORT, SEGMMEMO1 = r1.SEGM_MEMO, SEGMSNODE1 = r1.SEGM_SNODE, SGMID2 = r2.SEGM_ID, SEGMSORT2 = r2.SEGM_SORT, SEGMMEMO2 = r2.SEGM_MEMO, SEGMSNODE2 = r2.SEGM_SNODE };
                j = 1;

                // The pairs are a ToList snapshot whose sort values go stale after one swap, so
                // the loop breaks at once and the query runs again.
                foreach (var r in rsPairs.ToList())
                {
                    if ((r.SEGMMEMO1.InStr("-" + r.SEGMSNODE2.ToString() + "-") != 0) & (r.SEGMMEMO2.InStr("-" + r.SEGMSNODE1.ToString() + "-") == 0))
                    {
                        // Len counts swaps across all passes. The loop ends when a full pass finds
                        // no pair, or after 200 swaps even if the swaps never settle.
                        Len = Len + 1;
                        var rrsg1 = (from r1 in REF_SEGM_TBLs where r1.SEGM_ID == r.SGMID1 select r1).FirstOrDefault();
                        if (rrsg1 != null) { rrsg1.SEGM_SORT = r.SEGMSORT2; }
                        var rrsg2 = (from r1 in REF_SEGM_TBLs where r1.SEGM_ID == r.SGMID2 select r1).FirstOrDefault();
                        if (rrsg2 != null) { rrsg2.SEGM_SORT = r.SEGMSORT1; }
                        j = 0;
                        break;
                    }
                }
            } while ((j == 0) & (Len < 200));
        }

    }
}

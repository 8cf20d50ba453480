/*
 * Rebuilds the dummy support segments and elements of a piping model. It works on the class's
 * shared tables: elements (CII_EL_TBLs), coordinates (CII_COOR_TBLs), fittings (CII_SIFS_TBLs),
 * bends (CII_BEND_TBLs), segments (REF_SEGM_TBLs) and restraints (REF_REST_TBLs).
 * Process_For_Dummy_Support_Addition first strips user dummies left by an earlier run, moves their
 * restraints back and calls Add_Dummy_Nodes_Elements_Delete. It then converts short segments into
 * automatic dummies (header types 9, 10, 11), adds user-requested dummies (19, 20, 21) through the
 * Add_*_For_Dummy_By_User helpers, drops duplicates and re-sorts each dummy behind its host. Last,
 * it calls Add_Dummy_Nodes_Elements and fills in the missing coordinates. Segments reach their
 * elements and restraints through SEGM_MEMO, a dash-delimited node list such as "-10-20-30-",
 * matched with "-n-" substring tests.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Runs as one ordered pass over the shared tables and changes them in place. The
        /// REF_SEGM_TBLs and CII_EL_TBLs lists must not be empty, because Enumerable.Max over an
        /// empty int sequence throws. The FLAG_DUMMY_* fields and FLAG_DUMMY_DUPLICATE_DEL_NODES
        /// hold this run's outcome for the caller to read afterwards.
        /// </summary>
        public void Process_For_Dummy_Support_Addition()
        {
            string[] divStr;
            // i counts the user supports added in the user-support loop. The host-node sort later
            // reuses it for a node's position in the host memo.
            int i1, i2, i = 0;
            string mEMO = "";
            int iBC, sortMax, nODE_BEFORE;
            int newSort, x, y, z;
            double vX, vY, vZ;
            string dummyClas = "";
            double offset = 0d;
            string lUnit = "";
            bool flagBaseSupp=false;
            bool flagRb = false;
            List<int> ints = new List<int>();
            // When true, vertical user dummies (REST_D_BYUSER 1) get an offset of half the host
            // element's EL_OD. Otherwise the offset is 0.
            flagBaseSupp = Convert.ToBoolean(config_SGen.CHKFORBASESUPP);
            // The flags are reset here, so they describe only this run and not earlier calls.
            FLAG_DUMMY_BYUSER_IGNORED = false;
            FLAG_DUMMY_UNKNOWN_DIR = false;
            FLAG_DUMMY_DUPLICATE_DEL = false;
            FLAG_DUMMY_DUPLICATE_DEL_NODES.Clear();
            // Takes the EL_UNIT_L value used by the most elements, e.g. 12 rows in one unit and 3
            // in another picks the first. On a tie, the stable sort keeps the value GroupBy met
            // first. With no elements lUnit stays "".
            var ubLen = CII_EL_TBLs
                .GroupBy(r => r.EL_UNIT_L)
                .Select(g => new { Key = g.Key, Count = g.Count() })
                .OrderByDescending(g => g.Count)
                .FirstOrDefault();
            if (ubLen != null) lUnit = ubLen.Key;

            // Lists every fitting node that has more than one CII_SIFS_TBLs row.
            var seSupRows = CII_SIFS_TBLs
                .GroupBy(r => r.SIFS_REF_NODE)
                .Where(g => g.Count() > 1)
                .Select(g => new
                {
                    Key = g.Key,
                })
                .ToList();
            foreach (var row in seSupRows)
            {
                // For each such node, only the row with the largest SIFS_BR_OD is removed. A node
                // with three rows therefore keeps two.
                var seSup = CII_SIFS_TBLs
                    .Where(r => r.SIFS_REF_NODE == row.Key)
                    .OrderByDescending(r => r.SIFS_BR_OD)
                    .FirstOrDefault();
                if (seSup != null) CII_SIFS_TBLs.RemoveAll(r => r == seSup);
            }

            ///// Start:Remove all COOR of supports - add coordinates by user ///
            var rs2_1A = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == -1)
                .Select(r => r.EL_TO)
                .ToList();
            // Elements with EL_REF_FID == -1 are the dummy elements; the coordinate steps near the
            // end look for the same marker. Their To-node coordinates are dropped here, so they
            // can be rebuilt from fresh geometry.
            CII_COOR_TBLs.RemoveAll(r => rs2_1A.Contains(r.COOR_NODE));
            // The From nodes are collected too. Near the end, a From node gets its coordinates
            // again by copying node From+1.
            var rs2_2A = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == -1)
                .Select(r => r.EL_FROM)
                .ToList();
            // The node lists must be built before the elements themselves are removed on the next
            // line. Otherwise the node numbers would be gone.
            CII_COOR_TBLs.RemoveAll(r => rs2_2A.Contains(r.COOR_NODE));
            /////
            CII_EL_TBLs.RemoveAll(r => r.EL_REF_FID == -1);
            // Restraints with REST_MCOMP_NO -1 are the copies this method makes for opposite legs
            // further down. Removing them keeps repeated runs from piling up copies.
            REF_REST_TBLs.RemoveAll(r => r.REST_MCOMP_NO == -1);
            ///// End:Remove all COOR of supports - add coordinates by user /////

            //// Start:Get support information BEFORE all delete processes ///
            var segDummyK = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 19 || r.SEGM_HEADERTYPE == 20)
                            join r2 in REF_DUMMY_TBLs.Where(r => r.DUM_ELBOW == false) on r1.SEGM_SNODE equals r2.DUM_NODE into r2SL
                            from r2 in r2SL.DefaultIfEmpty()
                            select new
                            {
                                r1.SEGM_HEADERTYPE,
                                r1.SEGM_SNODE,
                                r1.SEGM_ENODE,
                                r1.SEGM_MEMO,
                                DUM_NODE_REF = r2 != null ? r2.DUM_NODE_REF : 0
                            };
            foreach (var seg in segDummyK)
            {

                // The query is deferred and re-evaluated per segment. It picks the restraints
                // still sitting on that segment's start node.
                var restTBLk = REF_REST_TBLs.Where(r => r.REST_NODE == seg.SEGM_SNODE);
                // For an old header-19 dummy, its restraints move to ENODE - 1 and get
                // REST_MCOMP_TYPE 2. For example, a dummy 29→31 hands them to node 30.
                if (seg.SEGM_HEADERTYPE == 19)
                {
                    divStr = seg.SEGM_MEMO.Split('-');
                    foreach (var r13 in restTBLk)
                    {
                        r13.REST_MCOMP_TYPE = 2;
                        r13.REST_NODE = seg.SEGM_ENODE - 1;
                    }
                }
                else
                {
                    // An old header-20 dummy with a reference node sends its restraints to that
                    // node. Without one they are set to the segment's start node.
                    if (seg.DUM_NODE_REF != 0)
                    {
                        foreach (var r13 in restTBLk)
                            r13.REST_NODE = seg.DUM_NODE_REF;
                    }
                    else
                    {
                        foreach (var r13 in restTBLk)
                            r13.REST_NODE = seg.SEGM_SNODE;
                    }
                }
            }
            //// End:Get support information BEFORE all delete processes ///

            // Remove all Old Dummy Segment Headers and in CII SEGNO
            REF_SEGM_TBLs.RemoveAll(r => new int[] { 19, 20, 21 }.Contains(r.SEGM_HEADERTYPE));

            // Runs only after the old 19/20/21 headers have been removed. Add_Dummy_Nodes_Elements
            // is called near the end, once all new dummies are in place.
            Add_Dummy_Nodes_Elements_Delete(true, true);

            // Picks available segments of at most 3 elements that have an end node one below a
            // multiple of 10. For example, SNODE 19 qualifies because 19 + 1 = 20 and 20 % 10 ==
            // 0.
            var segU = REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL
                && ((r.SEGM_SNODE + 1) % 10 == 0 || (r.SEGM_ENODE + 1) % 10 == 0)
                && r.SEGM_NUMEL <= 3);
            foreach (var row in segU)
            {
                // A matching start node keeps the segment as it is. Otherwise the end node
                // matched, and the segment is reversed.
                if ((row.SEGM_SNODE + 1) % 10 == 0)
                {
                    iBC = row.SEGM_SNODE + 1;
                }
                else
                {
                    iBC = row.SEGM_ENODE + 1;
                    Segment_Reverse(row.SEGM_ID);
                }
                mEMO = row.SEGM_MEMO;
                // Segment To Dummy Nodes to -DUM-DUM
                var elSup = CII_EL_TBLs
                    .Where(r => mEMO.Contains('-' + r.EL_FROM.ToString() + '-')
                        && mEMO.Contains('-' + r.EL_TO.ToString() + '-'));
                // Every element whose From and To nodes both appear in the memo is tagged as a
                // dummy. The same "_DUM-DUM"/"DUMMY" pair is used for all automatic dummies below.
                foreach (var elRow in elSup)
                {
                    elRow.EL_REF_LINENO = "_DUM-DUM";
                    elRow.EL_REF_AREA = "DUMMY";
                }
                // Header 9 marks this as an automatic dummy. The sorting and merging regions below
                // pick up types 9, 10 and 11.
                row.SEGM_HEADERTYPE = 9;
            }
            /////

            //// Start:Add support at end points of Vertical Pipe at Level Elbow ///
            var segDummyJ = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_NUMEL <= 3 && r.SEGM_HEADERTYPE == 0 && Math.Abs(r.SEGM_SVX * r.SEGM_EVX + r.SEGM_SVY * r.SEGM_EVY + r.SEGM_SVZ * r.SEGM_EVZ) > 0.99 && r.SEGM_REF_AVAIL)
                            select new
                            {
                                P1_NODE = r1.SEGM_ID,
                                P1_NOZ1 = r1.SEGM_SNODE,
                                P1_NOTE = r1.SEGM_MEMO,
                                r1.SEGM_REF_AVAIL,
                                DIR = "F"
                            };
            // Both queries take available header-0 segments of at most 3 elements whose start and
            // end vectors are parallel or opposite (|dot| > 0.99). The first yields the start node
            // with DIR "F", this one the end node with DIR "B".
            var segDummyJ2 = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_NUMEL <= 3 && r.SEGM_HEADERTYPE == 0 && Math.Abs(r.SEGM_SVX * r.SEGM_EVX + r.SEGM_SVY * r.SEGM_EVY + r.SEGM_SVZ * r.SEGM_EVZ) > 0.99 && r.SEGM_REF_AVAIL)
                             select new
                             {
                                 P1_NODE = r1.SEGM_ID,
                                 P1_NOZ1 = r1.SEGM_ENODE,
                                 P1_NOTE = r1.SEGM_MEMO,
                                 r1.SEGM_REF_AVAIL,
                                 DIR = "B"
                             };
            // Union compares every property of the anonymous rows. The two rows of one segment
            // differ in NODE and DIR, so both are kept.
            var segDummyJ1 = segDummyJ.Union(segDummyJ2);

            // Segments holding reinforcement or reduction data are skipped
            var segDummyL = CII_EL_TBLs
                .Where(r => r.EL_RBAUX > 0 || r.EL_REDAUX > 0)
                .Select(r => new { r.EL_REF_SEGNO })
                .Distinct();

            // The inner join drops ends that have no coordinate row. The left join with the null
            // test drops segments listed in segDummyL.
            var segDummyJ3 = from r3 in segDummyJ1
                             join r4 in CII_COOR_TBLs on r3.P1_NOZ1 equals r4.COOR_NODE
                             join r6 in segDummyL on r3.P1_NODE equals r6.EL_REF_SEGNO into rs3L
                             from r6 in rs3L.DefaultIfEmpty()
                             where r6 == null
                             select new
                             {
                                 r3.P1_NODE,
                                 r3.P1_NOTE,
                                 NODE = r3.P1_NOZ1,
                                 r3.DIR,
                                 r4.COOR_X,
                                 r4.COOR_Y,
                                 r4.COOR_Z,
                                 r4.COOR_REF_PSIZEN
                             };
            i1 = segDummyJ3.Count();
            foreach (var r5 in segDummyJ3)
            {
                // factor is the minimum leg length a bend needs to count. It is 0.99 when the
                // model unit is inch and 25.4 for any other unit.
                double factor = 0d;
                switch (EL_PRITERO.UNIT_L)
                {
                    case Unit_Ls.inch: 
                        factor = 0.99; 
                        break;
                    default: 
                        factor = 25.4;
                        break;
                }

                // Node numbers are parsed from the segment memo. Only bends and fittings on these
                // nodes are considered.
                var nodes = r5.P1_NOTE.Split2("-").Select(r => r.ToInt32()).ToList();

                // A bend's legs are the element that ends at its node and the one that starts there
                // (a missing one counts 0).
                Func<int, bool, double> legLength = (node, ending) =>
                {
                    // Uses the first matching element only. An element with deltas (30, 40, 0)
                    // gives a leg of 50.
                    var el = CII_EL_TBLs.FirstOrDefault(e => ending ? e.EL_TO == node : e.EL_FROM == node);
                    return el == null ? 0d : Math.Sqrt(el.EL_DX * el.EL_DX + el.EL_DY * el.EL_DY + el.EL_DZ * el.EL_DZ);
                };
                // Keeps only bends whose incoming and outgoing legs are both longer than factor. A
                // bend with a short leg is not a candidate.
                var segBX = from r1 in CII_BEND_TBLs.Where(r => nodes.Contains(r.BEND_REF_NODE))
                            where legLength(r1.BEND_REF_NODE, true) > factor && legLength(r1.BEND_REF_NODE, false) > factor
                            select new { NODE2 = r1.BEND_REF_NODE, TYPE = "B" };
                // Every fitting on a memo node is a candidate, whatever its size.
                var segTX = from r2 in CII_SIFS_TBLs.Where(r => nodes.Contains(r.SIFS_REF_NODE))
                            select new { NODE2 = r2.SIFS_REF_NODE, TYPE = "T" };
                // Restricts the candidates to the one segment end under test. A bend and a fitting
                // on the same node make two rows.
                var segCK = from r4 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r5.NODE)
                            join r6 in segBX.Union(segTX) on r4.COOR_NODE equals r6.NODE2
                            select new { r6.NODE2, r6.TYPE };
                // Exactly one bend or one fitting must sit on the end node. Ends with none, or
                // with both, are left alone.
                if (segCK.Count() == 1)
                {
                    var nothingZe = segCK.FirstOrDefault();
                    {
                        mEMO = r5.P1_NOTE;
                        nODE_BEFORE = r5.NODE;
                        // The new start node is x. A bend at node 30 gives x = 29, one below it; a
                        // fitting keeps its own node.
                        if (nothingZe.TYPE == "B")
                        {
                            x = nothingZe.NODE2 - 1;
                        }
                        else
                        {
                            x = nothingZe.NODE2;
                        }
                        divStr = mEMO.Split('-');

                        var fLang = CII_EL_TBLs.Select(r => r);
                        // With memo "-10-20-30-", Split gives ["", "10", "20", "30", ""]. DIR "F"
                        // picks element 10→20, and DIR "B" picks element 20→30 via indexes
                        // Length-3 and Length-2.
                        if (r5.DIR == "F")
                            fLang = fLang.Where(r => r.EL_FROM == Convert.ToInt32(divStr[1]) && r.EL_TO == Convert.ToInt32(divStr[2]));
                        else
                            fLang = fLang.Where(r => r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 3]) && r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 2]));
                        // Only a single matching element is rewired. Zero or several matches leave
                        // the elements unchanged.
                        if (fLang.Count() == 1)
                        {
                            var dishCat = fLang.First();
                            // Restraints on the tested end move to the element's other node with
                            // REST_MCOMP_TYPE 1. The element's end at that node is then
                            // reconnected to x.
                            if (dishCat.EL_FROM == nODE_BEFORE)
                            {
                                var rt2 = REF_REST_TBLs.Where(r => r.REST_NODE == nODE_BEFORE);
                                foreach (var r13 in rt2)
                                {
                                    r13.REST_MCOMP_TYPE = 1;
                                    r13.REST_NODE = dishCat.EL_TO;
                                }
                                dishCat.EL_FROM = x;
                            }
                            else
                            {
                                var rt2 = REF_REST_TBLs.Where(r => r.REST_NODE == nODE_BEFORE);
                                foreach (var r13 in rt2)
                                {
                                    r13.REST_MCOMP_TYPE = 1;
                                    r13.REST_NODE = dishCat.EL_FROM;
                                }
                                dishCat.EL_TO = x;
                            }
                        }

                        // A "B" segment is reversed before the lookup below, which searches by
                        // start node.
                        if (r5.DIR == "B")
                        {
                            Segment_Reverse(r5.P1_NODE);
                        }

                        // Exactly one segment must start at the tested node. Otherwise mEMO is
                        // cleared, and no elements are tagged.
                        var rs4 = REF_SEGM_TBLs.Where(r => r.SEGM_SNODE == nODE_BEFORE);
                        if (rs4.Count() == 1)
                        {
                            var r9 = rs4.FirstOrDefault();
                            // The old start node is renamed to x in the memo. For example,
                            // "-30-40-" with x = 29 becomes "-29-40-".
                            mEMO = r9.SEGM_MEMO.Replace("-" + r9.SEGM_SNODE.ToString() + "-", "-" + x.ToString() + "-");

                            r9.SEGM_MEMO = mEMO;
                            r9.SEGM_SNODE = x;
                            // Header 9 marks a dummy made at a bend, 10 one made at a fitting. The
                            // same-start-node region treats several 10s on one node specially.
                            if (nothingZe.TYPE == "B")
                            {
                                r9.SEGM_HEADERTYPE = 9;
                            }
                            else
                            {
                                r9.SEGM_HEADERTYPE = 10;
                            }
                        }
                        else
                        {
                            mEMO = "";
                        }
                        if (mEMO != "")
                        {
                            // Uses the renamed memo, so elements already reconnected to x are
                            // tagged together with the rest.
                            var toVenus = CII_EL_TBLs
                                .Where(r => mEMO.Contains("-" + r.EL_FROM.ToString() + "-") &&
                                    mEMO.Contains("-" + r.EL_TO.ToString() + "-"));
                            foreach (var r3 in toVenus)
                            {
                                r3.EL_REF_LINENO = "_DUM-DUM";
                                r3.EL_REF_AREA = "DUMMY";
                            }
                        }
                    }
                }
            }
            //// End:Add support at end points of Vertical Pipe at Level Elbow ///

            //// Start:Add support to vertical segments starting at a fitting ///
            var addSup = CII_SIFS_TBLs
                .Select(r => r.SIFS_REF_NODE)
                .Distinct()
                .ToList();

            // Picks header 1 or 2 segments of at most 2 elements with SEGM_ETYPE 0, straight
            // vectors, and a start node on a fitting. The SVY test is signed: a start vector Y of
            // -1 passes, +1 does not.
            var segDummyK2 = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_NUMEL <= 2
                                    && (r.SEGM_HEADERTYPE == 1 || r.SEGM_HEADERTYPE == 2)
                                    && r.SEGM_ETYPE == 0 && Math.Abs(r.SEGM_SVX * r.SEGM_EVX + r.SEGM_SVY * r.SEGM_EVY + r.SEGM_SVZ * r.SEGM_EVZ) > 0.99
                                    && r.SEGM_SVY < 0.1)
                             join r2 in addSup on r1.SEGM_SNODE equals r2
                             select new { r1.SEGM_ID, r1.SEGM_MEMO, SIFS_REF_NODE = r2 };

            foreach (var r6 in segDummyK2)
            {
                mEMO = r6.SEGM_MEMO;
                flagRb = false;
                // Any element on the segment with EL_RBAUX > 0 excludes the whole segment.
                var elRb = CII_EL_TBLs
                    .Where(r => r.EL_RBAUX > 0
                        && mEMO.Contains("-" + r.EL_FROM.ToString() + "-")
                        && mEMO.Contains("-" + r.EL_TO.ToString() + "-"))
                    .FirstOrDefault();
                if (elRb != null)
                {
                    flagRb = true;
                }
                if (!flagRb)
                {
                    divStr = mEMO.Split('-');
                    // Only segments that already carry a restraint on one of their memo nodes
                    // become dummies.
                    var restRb = REF_REST_TBLs.Where(r => mEMO.Contains("-" + r.REST_NODE.ToString() + "-"));
                    if (restRb.Count() > 0)
                    {
                        foreach (var r7 in restRb)
                        {
                            // A restraint on the first memo node moves to the second node. All of
                            // them get REST_MCOMP_TYPE 1.
                            if (r7.REST_NODE == Convert.ToInt32(divStr[1]))
                            {
                                r7.REST_NODE = Convert.ToInt32(divStr[2]);
                            }
                            r7.REST_MCOMP_TYPE = 1;
                        }
                        // The segment becomes an available header-10 dummy, and its elements are
                        // tagged below.
                        var segRb = REF_SEGM_TBLs
                            .Where(r => r.SEGM_ID == r6.SEGM_ID)
                            .FirstOrDefault();
                        if (segRb != null)
                        {
                            segRb.SEGM_REF_AVAIL = true;
                            segRb.SEGM_HEADERTYPE = 10;
                        }
                        var elDum = CII_EL_TBLs
                            .Where(r => mEMO.Contains("-" + r.EL_FROM.ToString() + "-")
                                && mEMO.Contains("-" + r.EL_TO.ToString() + "-"));
                        foreach (var r3 in elDum)
                        {
                            r3.EL_REF_LINENO = "_DUM-DUM";
                            r3.EL_REF_AREA = "DUMMY";
                        }
                    }
                }
            }
            //// End:Add support to vertical segments starting at a fitting ///

            #region Same start node
            var segDup10 = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 10 && r.SEGM_REF_AVAIL)
                .GroupBy(r => r.SEGM_SNODE)
                .Where(g => g.Count() > 1)
                .Select(g => new { SEGM_SNODE = g.Key, Count = g.Count() });
            // ints collects the ids from every group, and they are all removed together after the
            // loop.
            ints.Clear();
            foreach (var r7 in segDup10)
            {
                // This lookup does not filter on SEGM_REF_AVAIL, so unavailable header-10 segments
                // on the node are ranked too.
                var segSame = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 10 && r.SEGM_SNODE == r7.SEGM_SNODE)
                    .OrderByDescending(r => r.SEGM_SPSIZE);
                i1 = 0;
                foreach (var segS in segSame)
                {
                    i1++;
                    // The largest SEGM_SPSIZE stays 10, the second becomes 11, and any further
                    // ones are deleted. For example, sizes 8, 6, 4 on node 50 keep 8 as 10, turn 6
                    // into 11 and remove 4.
                    if (i1 == 2)
                    {
                        segS.SEGM_HEADERTYPE = 11;
                    }
                    else if (i1 > 2)
                    {
                        ints.Add(segS.SEGM_ID);
                    }
                }
            }
            REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
            #endregion

            #region Sort after host segment
            // sortMax is added to the host's sort, which keeps the moved segments above every
            // current SEGM_SORT.
            sortMax = REF_SEGM_TBLs.Max(r => r.SEGM_SORT);
            // For header 9 the host node is SNODE + 1, the bend or multiple-of-10 node one past x.
            // Headers 10 and 11 use SNODE itself.
            var segHost = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 9)
                .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE + 1 })
                .Union(REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11)
                    .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE }));
            foreach (var r8 in segHost)
            {
                // The host is the other segment whose memo contains the node and that has the
                // lowest SEGM_SORT.
                var hostSeg = REF_SEGM_TBLs
                    .Where(r => r.SEGM_ID != r8.SEGM_ID && r.SEGM_MEMO.Contains("-" + r8.NODE.ToString() + "-"))
                    .OrderBy(r => r.SEGM_SORT)
                    .FirstOrDefault();
                if (hostSeg != null)
                {
                    var segOwn = REF_SEGM_TBLs.Where(r => r.SEGM_ID == r8.SEGM_ID);
                    foreach (var segO in segOwn)
                    {
                        // For example, sortMax 40 and host sort 7 give 47. Part and availability
                        // are copied from the host as well.
                        segO.SEGM_SORT = hostSeg.SEGM_SORT + sortMax;
                        segO.SEGM_PART = hostSeg.SEGM_PART;
                        segO.SEGM_REF_AVAIL = hostSeg.SEGM_REF_AVAIL;
                    }
                }
            }
            #endregion

            // y and z start at the current highest segment and element ids. Each is incremented
            // before a new segment or element is created, so new ids never clash.
            y = REF_SEGM_TBLs.Max(r => r.SEGM_ID);
            z = CII_EL_TBLs.Max(r => r.EL_ID);

            #region Add support by user
            // A restraint with REST_D_PSIZE2 set is a user dummy request. Each request is tested
            // against the elbow query and the straight-pipe query, and both may add dummies.
            var restDum = REF_REST_TBLs.Where(r => r.REST_D_PSIZE2 != null);
            foreach (var restD in restDum)
            {
                // Support on an elbow
                var segElb = (from r1 in CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == restD.REST_NODE)
                              join r2 in CII_EL_TBLs.Where(r => r.EL_TO == restD.REST_NODE) on r1.BEND_REF_NODE equals r2.EL_TO
                              join r3 in CII_EL_TBLs.Where(r => r.EL_FROM == restD.REST_NODE) on r1.BEND_REF_NODE equals r3.EL_FROM
                              join r4 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL) on r2.EL_REF_SEGNO equals r4.SEGM_ID
                              select new
                              {
                                  NODE = r1.BEND_REF_NODE,
                                  r2.EL_OD,
                                  DUMMY_CLASS = r2.EL_REF_PIPESPEC,
                                  VX1 = r2.EL_REF_VX,
                                  VY1 = r2.EL_REF_VY,
                                  VZ1 = r2.EL_REF_VZ,
                                  VX2 = r3.EL_REF_VX,
                                  VY2 = r3.EL_REF_VY,
                                  VZ2 = r3.EL_REF_VZ
                              }).FirstOrDefault();
                // segElb is the first bend at the restraint node that has an incoming and an
                // outgoing element, with the incoming element's segment available. VX1.. is the
                // incoming direction and VX2.. the outgoing one.
                if (segElb != null)
                {
                    i++;
                    // REST_D_BYUSER 1 adds a header-19 dummy from NODE-1 to NODE+1 pointing (0,
                    // -1, 0). Case 2 picks a direction, and other values add nothing at an elbow.
                    switch (restD.REST_D_BYUSER)
                    {
                        case 1:
                            y++;
                            Add_Segment_For_Dummy_By_User(y, segElb.NODE - 1, segElb.NODE + 1, restD.REST_D_PSIZE2, 19, 0, -1, 0);
                            z++;
                            // REST_D_CLA 0 takes the host pipe spec and 1 takes "DUM". Any other
                            // value keeps dummyClas from the previous request, or "" for the
                            // first.
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segElb.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            if (flagBaseSupp)
                            {
                                offset = 0.5 * segElb.EL_OD;
                            }
                            else
                            {
                                offset = 0;
                            }
                            Add_Element_For_Dummy_By_User(z, segElb.NODE - 1, segElb.NODE + 1, restD.REST_D_PSIZE2, restD.REST_D_LEN, 0, -1, 0, dummyClas, y, lUnit, offset);
                            break;
                        case 2:
                            y++;
                            // If the incoming leg is vertical, the dummy points against the
                            // outgoing leg. For example, outgoing (1, 0, 0) gives (-1, 0, 0).
                            if (Math.Abs(segElb.VY1) > 0.99)
                            {
                                vX = (segElb.VX2 * -1);
                                vY = (segElb.VY2 * -1);
                                vZ = (segElb.VZ2 * -1);
                            }
                            else
                            {
                                vX = segElb.VX1;
                                vY = segElb.VY1;
                                vZ = segElb.VZ1;
                                // If the incoming leg is not vertical, the incoming direction is
                                // the default. When the outgoing leg is horizontal too, a
                                // licence-specific source may replace it.
                                if (Math.Abs(segElb.VY2) < 0.01)
                                {
                                    // For this licence, REST_VD is used when it has length.
                                    // Otherwise FLAG_DUMMY_UNKNOWN_DIR is raised and the incoming
                                    // direction stays.
                                    if (MyLicense.Company == Companies.DE_FenroNor)
                                    {
                                        if (restD.REST_VD.Length == 0)
                                        {
                                            FLAG_DUMMY_UNKNOWN_DIR = true;
                                        }
                                        else
                                        {
                                            vX = restD.REST_VD.X;
                                            vY = restD.REST_VD.Y;
                                            vZ = restD.REST_VD.Z;
                                        }
                                    }
                                    else if (MyLicense.Company == Companies.CYNENIA_RALVODEX)
                                    {
                                        // The helper fills VHWENC through ref from REST_TAG and
                                        // NorthDir. Its return value decides whether that vector
                                        // is used or the flag is raised.
                                        Vector3D VHWENC = new Vector3D(0, 0, 0);
                                        if (IsDummyDirectionAvaiable_HWENC(restD.REST_TAG, NorthDir, ref VHWENC))
                                        {
                                            vX = VHWENC.X;
                                            vY = VHWENC.Y;
                                            vZ = VHWENC.Z;
                                        }
                                        else
                                        {
                                            FLAG_DUMMY_UNKNOWN_DIR = true;
                                        }
                                    }
                                    else
                                    {
                                        FLAG_DUMMY_UNKNOWN_DIR = true;
                                    }
                                }
                            }
                            // The direction chosen above goes to the segment and the element. This
                            // call passes no base offset, unlike case 1.
                            Add_Segment_For_Dummy_By_User(y, segElb.NODE - 1, segElb.NODE + 1, restD.REST_D_PSIZE2, 19, vX, vY, vZ);
                            z++;
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segElb.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            Add_Element_For_Dummy_By_User(z, segElb.NODE - 1, segElb.NODE + 1, restD.REST_D_PSIZE2, restD.REST_D_LEN, vX, vY, vZ, dummyClas, y, lUnit);
                            break;
                    }
                }

                // Support on a straight pipe
                var segStr = (from r0 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && (r.SEGM_HEADERTYPE == 0 || r.SEGM_HEADERTYPE == 1))
                              join r1 in CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_TO == restD.REST_NODE && r.EL_FROM % 10 == 0) on r0.SEGM_ID equals r1.EL_REF_SEGNO
                              join r2 in CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == restD.REST_NODE) on r1.EL_TO equals r2.BEND_REF_NODE into rs2D
                              from r2 in rs2D.DefaultIfEmpty()
                              where r2 == null
                              orderby r1.EL_REF_BRAN
                              select new
                              {
                                  r1.EL_OD,
                                  DUMMY_CLASS = r1.EL_REF_PIPESPEC,
                                  VX1 = r1.EL_REF_VX,
                                  VY1 = r1.EL_REF_VY,
                                  VZ1 = r1.EL_REF_VZ
                              }).FirstOrDefault();
                // segStr is the lowest-EL_REF_BRAN available element that ends at the restraint
                // node. It needs a From node that is a multiple of 10, no bend on the node, and a
                // header 0 or 1 segment.
                if (segStr != null)
                {
                    i++;
                    Vector3D vDir;
                    switch (restD.REST_D_BYUSER)
                    {
                        case 1:
                            y++;
                            // Case 1 adds a header-20 dummy from REST_NODE to REST_NODE+1 pointing
                            // (0, -1, 0), with the base offset when flagBaseSupp is set.
                            Add_Segment_For_Dummy_By_User(y, restD.REST_NODE, restD.REST_NODE + 1, restD.REST_D_PSIZE2, 20, 0, -1, 0);
                            z++;
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segStr.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            if (flagBaseSupp)
                            {
                                offset = 0.5 * segStr.EL_OD;
                            }
                            else
                            {
                                offset = 0;
                            }
                            Add_Element_For_Dummy_By_User(z, restD.REST_NODE, restD.REST_NODE + 1, restD.REST_D_PSIZE2, restD.REST_D_LEN, 0, -1, 0, dummyClas, y, lUnit, offset);
                            break;
                        case 2:
                            y++;
                            vDir = new Vector3D(0, 0, 0);
                            // Direction sources are tried in order: REST_VD with length for the
                            // first licence, then two ref-based tag helpers for the other two
                            // licences. If none applies, the flag is raised and the pipe geometry
                            // is used.
                            if (MyLicense.Company == Companies.DE_FenroNor && restD.REST_VD.Length != 0)
                            {
                                vX = restD.REST_VD.X;
                                vY = restD.REST_VD.Y;
                                vZ = restD.REST_VD.Z;
                            }
                            else if (MyLicense.Company == Companies.CYNENIA_RALVODEX && IsDummyDirectionAvaiable_HWENC(restD.REST_TAG, NorthDir, ref vDir))
                            {
                                vX = vDir.X;
                                vY = vDir.Y;
                                vZ = vDir.Z;
                            }
                            else if (MyLicense.Company == Companies.CYDENIX && IsDummyDirectionAvaiable_HITECHENG(restD.REST_TAG, NorthDir, ref vDir))
                            {
                                vX = vDir.X;
                                vY = vDir.Y;
                                vZ = vDir.Z;
                            }
                            else
                            {
                                FLAG_DUMMY_UNKNOWN_DIR = true;
                                // A vertical pipe gets (1, 0, 0).
                                if (Math.Abs(segStr.VY1) > 0.99)
                                {
                                    vX = 1;
                                    vY = 0;
                                    vZ = 0;
                                }
                                else
                                {
                                    // (VZ1, VY1, -VX1) is the horizontal perpendicular of a
                                    // horizontal pipe. For example, pipe (1, 0, 0) gives (0, 0,
                                    // -1), and the dot product with the pipe is VY1², which is 0
                                    // here.
                                    vX = segStr.VZ1;
                                    vY = segStr.VY1;
                                    vZ = segStr.VX1 * -1;
                                }
                            }
                            int endNode = restD.REST_NODE + 1;
                            int headerType = 20;
                            // If an element from REST_NODE to REST_NODE+1 already runs along the
                            // chosen direction (|dot| > 0.99), the dummy uses node +2 and header
                            // 21 instead.
                            if (CII_EL_TBLs
                                .Where(r => r.EL_FROM == restD.REST_NODE
                                    && r.EL_TO == restD.REST_NODE + 1
                                    && (r.EL_REF_VX * vX + r.EL_REF_VY * vY + r.EL_REF_VZ * vZ).Abs() > 0.99)
                                .Count() > 0)
                            {
                                endNode = restD.REST_NODE + 2;
                                headerType = 21;
                            }
                            Add_Segment_For_Dummy_By_User(y, restD.REST_NODE, endNode, restD.REST_D_PSIZE2, headerType, vX, vY, vZ);
                            z++;
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segStr.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            Add_Element_For_Dummy_By_User(z, restD.REST_NODE, endNode, restD.REST_D_PSIZE2, restD.REST_D_LEN, vX, vY, vZ, dummyClas, y, lUnit);
                            break;
                        // Case 3 adds two opposite legs: a header-20 leg to node +1 and a
                        // header-21 leg to node +2. y is raised twice before the first leg and
                        // once more before the second.
                        case 3:
                            y++;
                            y++;
                            vDir = new Vector3D(0, 0, 0);
                            if (MyLicense.Company == Companies.DE_FenroNor && restD.REST_VD.Length != 0)
                            {
                                vX = restD.REST_VD.X;
                                vY = restD.REST_VD.Y;
                                vZ = restD.REST_VD.Z;
                            }
                            else if (MyLicense.Company == Companies.CYNENIA_RALVODEX && IsDummyDirectionAvaiable_HWENC(restD.REST_TAG, NorthDir, ref vDir))
                            {
                                vX = vDir.X;
                                vY = vDir.Y;
                                vZ = vDir.Z;
                            }
                            else if (MyLicense.Company == Companies.CYDENIX && IsDummyDirectionAvaiable_HITECHENG(restD.REST_TAG, NorthDir, ref vDir))
                            {
                                vX = vDir.X;
                                vY = vDir.Y;
                                vZ = vDir.Z;
                            }
                            else
                            {
                                FLAG_DUMMY_UNKNOWN_DIR = true;
                                if (Math.Abs(segStr.VY1) > 0.99)
                                {
                                    vX = 1;
                                    vY = 0;
                                    vZ = 0;
                                }
                                else
                                {
                                    vX = segStr.VZ1;
                                    vY = segStr.VY1;
                                    vZ = segStr.VX1 * -1;
                                }
                            }
                            Add_Segment_For_Dummy_By_User(y, restD.REST_NODE, restD.REST_NODE + 1, restD.REST_D_PSIZE2, 20, vX, vY, vZ);
                            z++;
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segStr.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            Add_Element_For_Dummy_By_User(z, restD.REST_NODE, restD.REST_NODE + 1, restD.REST_D_PSIZE2, restD.REST_D_LEN, vX, vY, vZ, dummyClas, y, lUnit);
                            // Second leg in the opposite direction
                            y++;
                            // The second leg negates the direction source used by the first leg.
                            // It falls back to pipe geometry when neither REST_VD nor vDir has
                            // length.
                            if (MyLicense.Company == Companies.DE_FenroNor && restD.REST_VD.Length != 0)
                            {
                                vX = -restD.REST_VD.X;
                                vY = -restD.REST_VD.Y;
                                vZ = -restD.REST_VD.Z;
                            }
                            else if ((MyLicense.Company == Companies.CYNENIA_RALVODEX || MyLicense.Company == Companies.CYDENIX) && vDir.Length != 0)
                            {
                                vX = -vDir.X;
                                vY = -vDir.Y;
                                vZ = -vDir.Z;
                            }
                            else
                            {
                                // The fallback mirrors the first leg. A vertical pipe gives (-1,
                                // 0, 0), and pipe (1, 0, 0) gives (-VZ1, VY1, VX1) = (0, 0, 1).
                                if (Math.Abs(segStr.VY1) > 0.99)
                                {
                                    vX = -1;
                                    vY = 0;
                                    vZ = 0;
                                }
                                else
                                {
                                    vX = segStr.VZ1 * -1;
                                    vY = segStr.VY1;
                                    vZ = segStr.VX1;
                                }
                            }
                            Add_Segment_For_Dummy_By_User(y, restD.REST_NODE, restD.REST_NODE + 2, restD.REST_D_PSIZE2, 21, vX, vY, vZ);
                            z++;
                            switch (restD.REST_D_CLA)
                            {
                                case 0:
                                    dummyClas = segStr.DUMMY_CLASS;
                                    break;
                                case 1:
                                    dummyClas = "DUM";
                                    break;
                            }
                            Add_Element_For_Dummy_By_User(z, restD.REST_NODE, restD.REST_NODE + 2, restD.REST_D_PSIZE2, restD.REST_D_LEN, vX, vY, vZ, dummyClas, y, lUnit);
                            break;
                    }
                }
            }
            #endregion

            #region Coordinates of dummy start nodes
            // Finds available dummy elements whose From node has no coordinate and copies the
            // coordinate of node From+1. For example, an elbow dummy starting at 29 takes the
            // coordinates of bend node 30.
            var bvf = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID == -1)
                      join r2 in CII_COOR_TBLs on r1.EL_FROM + 1 equals r2.COOR_NODE
                      join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE into rs3L
                      from r3 in rs3L.DefaultIfEmpty()
                      where r3 == null
                      select new { r1.EL_FROM, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r2.COOR_UNIT_L, r2.COOR_REF_PSIZEN };
            // The join reads CII_COOR_TBLs into a lookup when enumeration starts, so adding rows
            // inside this loop does not disturb it.
            foreach (var rf in bvf)
            {
                CII_COOR_TBLs.Add(new RalleTro.Tools.CII_COOR_TBL());
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = rf.EL_FROM;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = rf.COOR_X;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = rf.COOR_Y;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = rf.COOR_Z;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_UNIT_L = rf.COOR_UNIT_L;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = rf.COOR_REF_PSIZEN;
            }
            #endregion

            // Available 19 and 20 dummies hand the restraints on their host node to their end
            // node.
            var segDumEnd = REF_SEGM_TBLs
                .Where(r => r.SEGM_REF_AVAIL && (r.SEGM_HEADERTYPE == 19 || r.SEGM_HEADERTYPE == 20))
                .Select(r => r);
            foreach (var segD in segDumEnd)
            {
                // The host node is SNODE+1 for header 19 and SNODE for header 20. For example, a
                // 19 dummy 29→31 moves restraints from 30 to 31.
                int nODE1 = segD.SEGM_HEADERTYPE == 19 ? segD.SEGM_SNODE + 1 : segD.SEGM_SNODE;
                var restEnd = REF_REST_TBLs.Where(r => r.REST_NODE == nODE1);
                foreach (var r13 in restEnd)
                {
                    r13.REST_MCOMP_TYPE = 1;
                    r13.REST_NODE = segD.SEGM_ENODE;
                }
            }

            #region Remove duplicate dummies
            // Header-21 duplicates on a start node keep the largest SEGM_SPSIZE, then the lowest
            // id. The rest are deleted together with their elements.
            var segDup21 = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_REF_AVAIL)
                .GroupBy(r => r.SEGM_SNODE)
                .Where(g => g.Count() > 1)
                .Select(g => new { SEGM_SNODE = g.Key, Count = g.Count() });
            foreach (var r12 in segDup21)
            {
                var segSame = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_SNODE == r12.SEGM_SNODE)
                    .OrderByDescending(r => r.SEGM_SPSIZE)
                    .ThenBy(r => r.SEGM_ID);
                i1 = 0;
                ints.Clear();
                foreach (var segS in segSame)
                {
                    i1++;
                    if (i1 > 1)
                    {
                        // The start node is recorded once per deleted segment, so the node list
                        // can repeat a node.
                        FLAG_DUMMY_DUPLICATE_DEL = true;
                        ints.Add(segS.SEGM_ID);
                        FLAG_DUMMY_DUPLICATE_DEL_NODES.Add(r12.SEGM_SNODE);
                    }
                }
                // Here the removal runs per group, because ints is cleared at the start of each
                // group.
                if (ints.Count() > 0)
                {
                    REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                    CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
                }
            }

            // Header-20 duplicates: the first by size then id is kept, and its start vector
            // decides what happens to the second.
            var segDup20 = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 20 && r.SEGM_REF_AVAIL)
                .GroupBy(r => r.SEGM_SNODE)
                .Where(g => g.Count() > 1)
                .Select(g => new { SEGM_SNODE = g.Key, Count = g.Count() });
            ints.Clear();
            foreach (var r13 in segDup20)
            {
                var segSame = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 20 && r.SEGM_SNODE == r13.SEGM_SNODE)
                    .OrderByDescending(r => r.SEGM_SPSIZE)
                    .ThenBy(r => r.SEGM_ID);
                i1 = 0;
                i2 = 0;
                foreach (var segS in segSame)
                {
                    i1++;
                    if (i1 == 1)
                    {
                        // i2 is 1 only when the kept leg is not vertical. In that case the second
                        // leg is turned around instead of deleted.
                        if (Math.Abs(segS.SEGM_SVY) > 0.99)
                        {
                            i2 = 0;
                        }
                        else
                        {
                            i2 = 1;
                        }
                    }
                    else if (i1 == 2 & i2 == 1)
                    {
                        // Second horizontal leg turned to the opposite side
                        segS.SEGM_HEADERTYPE = 21;
                        // The turned leg moves to node SNODE+2 and header 21. For example,
                        // "-40-41-" becomes "-40-42-", with all vectors and element deltas
                        // negated.
                        segS.SEGM_ENODE = segS.SEGM_SNODE + 2;
                        segS.SEGM_MEMO = "-" + segS.SEGM_SNODE.ToString() + "-" + (segS.SEGM_SNODE + 2).ToString() + "-";
                        segS.SEGM_SVX = segS.SEGM_SVX * -1;
                        segS.SEGM_SVY = segS.SEGM_SVY * -1;
                        segS.SEGM_SVZ = segS.SEGM_SVZ * -1;
                        segS.SEGM_EVX = segS.SEGM_EVX * -1;
                        segS.SEGM_EVY = segS.SEGM_EVY * -1;
                        segS.SEGM_EVZ = segS.SEGM_EVZ * -1;
                        var elLeg = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == segS.SEGM_ID);
                        foreach (var elL in elLeg)
                        {
                            // The leg's elements are re-targeted to From+2, which matches the new
                            // memo.
                            elL.EL_TO = elL.EL_FROM + 2;
                            elL.EL_REF_VX = elL.EL_REF_VX * -1;
                            elL.EL_REF_VY = elL.EL_REF_VY * -1;
                            elL.EL_REF_VZ = elL.EL_REF_VZ * -1;
                            elL.EL_DX = elL.EL_DX * -1;
                            elL.EL_DY = elL.EL_DY * -1;
                            elL.EL_DZ = elL.EL_DZ * -1;
                        }
                    }
                    else
                    {
                        FLAG_DUMMY_DUPLICATE_DEL = true;
                        ints.Add(segS.SEGM_ID);
                        FLAG_DUMMY_DUPLICATE_DEL_NODES.Add(r13.SEGM_SNODE);
                    }
                }
            }
            // All legs marked for deletion in this region are removed after the loop, with their
            // elements.
            if (ints.Count() > 0)
            {
                REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
            }

            // Converting a 20 into a 21 can create a new 21 duplicate, so the 21 check runs again.
            // Only the first by size then id is kept, and no flag is set this time.
            var segDup21b = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_REF_AVAIL)
                .GroupBy(r => r.SEGM_SNODE)
                .Where(g => g.Count() > 1)
                .Select(g => new { SEGM_SNODE = g.Key, Count = g.Count() });
            ints.Clear();
            foreach (var r14 in segDup21b)
            {
                var segSame = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_SNODE == r14.SEGM_SNODE)
                    .OrderByDescending(r => r.SEGM_SPSIZE)
                    .ThenBy(r => r.SEGM_ID);
                i1 = 0;
                foreach (var segS in segSame)
                {
                    i1++;
                    if (i1 > 1)
                    {
                        ints.Add(segS.SEGM_ID);
                    }
                }
            }
            if (ints.Count() > 0)
            {
                REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
            }

            // Restraints of a leg are copied to its opposite leg
            var segPair = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 20)
                          join r2 in REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 21) on r1.SEGM_SNODE equals r2.SEGM_SNODE
                          select new
                          {
                              NODE1 = r1.SEGM_ENODE,
                              NODE2 = r2.SEGM_ENODE,
                              ID1 = r1.SEGM_ID,
                              ID2 = r2.SEGM_ID,
                              r1.SEGM_EVX,
                              r1.SEGM_EVZ
                          };
            // Pairs each 20 with the 21 on the same start node. Restraints on the 20's end node
            // are copied to the 21's end node with REST_MCOMP_NO -1, which the next run's cleanup
            // removes.
            foreach (var r15 in segPair)
            {
                // REST_VHH is the horizontal part of the negated 20 end vector. For example, (0.6,
                // 0, 0.8) gives (-0.6, 0, -0.8); a vertical leg leaves a zero vector, which is not
                // normalized.
                Vector3D vhh = new Vector3D(-r15.SEGM_EVX, 0, -r15.SEGM_EVZ);
                if (vhh.Length > 0) vhh.Normalize();
                // ToList takes a snapshot, because adding to REF_REST_TBLs while enumerating a
                // live query over it would throw.
                foreach (var restS in REF_REST_TBLs.Where(r => r.REST_NODE == r15.NODE1).ToList())
                {
                    REF_REST_TBLs.Add(new RalleTro.Tools.REF_REST_TBL());
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MCOMP_NO = -1;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = r15.NODE2;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MCOMP_TYPE = restS.REST_MCOMP_TYPE;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = restS.REST_CCOMP_NO;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_R_PSIZE = restS.REST_R_PSIZE;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = restS.REST_TAG;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TYPE = restS.REST_TYPE;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TYPE_BACKUP = restS.REST_TYPE_BACKUP;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_GAP = restS.REST_GAP;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MU = restS.REST_MU;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_ID = restS.REST_REF_ID;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = restS.REST_REF_FID;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_BYUSER = restS.REST_D_BYUSER;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_PSIZE = restS.REST_D_PSIZE;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_PSIZE2 = restS.REST_D_PSIZE2;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_LEN = restS.REST_D_LEN;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_CLA = restS.REST_D_CLA;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MAPRULE_ID = restS.REST_MAPRULE_ID;
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_VHH = vhh;
                }
            }

            // Header-19 duplicates keep the largest SEGM_SPSIZE and, on a tie, the most vertical
            // start vector. The others are flagged and removed with their elements.
            var segDup19 = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 19 && r.SEGM_REF_AVAIL)
                .GroupBy(r => r.SEGM_SNODE)
                .Where(g => g.Count() > 1)
                .Select(g => new { SEGM_SNODE = g.Key, Count = g.Count() });
            ints.Clear();
            foreach (var r16 in segDup19)
            {
                var segSame = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 19 && r.SEGM_SNODE == r16.SEGM_SNODE)
                    .OrderByDescending(r => r.SEGM_SPSIZE)
                    .ThenByDescending(r => Math.Abs(r.SEGM_SVY));
                i1 = 0;
                foreach (var segS in segSame)
                {
                    i1++;
                    if (i1 > 1)
                    {
                        FLAG_DUMMY_DUPLICATE_DEL = true;
                        ints.Add(segS.SEGM_ID);
                        FLAG_DUMMY_DUPLICATE_DEL_NODES.Add(r16.SEGM_SNODE);
                    }
                }
            }
            if (ints.Count() > 0)
            {
                REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
            }
            #endregion

            #region Sort after host node
            // sortMax is recomputed after the deletions and the earlier re-sort.
            sortMax = REF_SEGM_TBLs.Max(r => r.SEGM_SORT);
            // Headers 9 and 19 use SNODE+1 as host node, while 10, 11, 20 and 21 use SNODE.
            var segSort = REF_SEGM_TBLs
                .Where(r => r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19)
                .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE + 1, r.SEGM_HEADERTYPE })
                .Union(REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 20 || r.SEGM_HEADERTYPE == 21)
                    .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE, r.SEGM_HEADERTYPE }));
            foreach (var r17 in segSort)
            {
                var hostSeg = REF_SEGM_TBLs
                    .Where(r => r.SEGM_ID != r17.SEGM_ID && r.SEGM_MEMO.Contains("-" + r17.NODE.ToString() + "-"))
                    .OrderBy(r => r.SEGM_SORT)
                    .FirstOrDefault();
                if (hostSeg != null)
                {
                    divStr = hostSeg.SEGM_MEMO.Split('-');
                    // i becomes the node's index in the split host memo. Index 1 is the first
                    // node, since index 0 is the empty text before the leading dash.
                    for (i1 = 1; i1 < divStr.Length; i1++)
                    {
                        if (Convert.ToInt32(divStr[i1]) == r17.NODE)
                        {
                            i = i1;
                            break;
                        }
                    }
                    if (r17.SEGM_HEADERTYPE == 9 || r17.SEGM_HEADERTYPE == 10
                        || r17.SEGM_HEADERTYPE == 19 || r17.SEGM_HEADERTYPE == 20)
                    {
                        // newSort = sortMax + 200 × host sort + 2 × index. For example, sortMax
                        // 60, host sort 3 and index 2 give 664. Hosts stay apart while the index
                        // is below 100, since 2 × 99 + 1 < 200.
                        newSort = sortMax + 200 * hostSeg.SEGM_SORT + 2 * i;
                    }
                    else
                    {
                        // Headers 11 and 21 get the odd value one higher. A 21 therefore sorts
                        // directly after the 20 on the same node, e.g. 665.
                        newSort = sortMax + 200 * hostSeg.SEGM_SORT + 2 * i + 1;
                    }
                    var segOwn = REF_SEGM_TBLs.Where(r => r.SEGM_ID == r17.SEGM_ID);
                    foreach (var segO in segOwn)
                    {
                        segO.SEGM_SORT = newSort;
                        segO.SEGM_PART = hostSeg.SEGM_PART;
                    }
                }
            }
            #endregion

            // FLAG_DUMMY_BYUSER_IGNORED is raised when an available automatic dummy exists and any
            // restraint asks for a user dummy.
            var segAuto = REF_SEGM_TBLs
                .Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11)
                    && r.SEGM_REF_AVAIL)
                .FirstOrDefault();
            if (segAuto != null)
            {
                var restUser = REF_REST_TBLs
                    .Where(r => r.REST_D_BYUSER > 0)
                    .FirstOrDefault();
                if (restUser != null)
                {
                    FLAG_DUMMY_BYUSER_IGNORED = true;
                }
            }

            // Remove fittings that touch fewer than two elements
            ints = (from r1 in CII_SIFS_TBLs
                    from r2 in CII_EL_TBLs
                    where r2.EL_FROM == r1.SIFS_REF_NODE || r2.EL_TO == r1.SIFS_REF_NODE
                    select new { r1.SIFS_REF_NODE, r2.EL_ID })
                .GroupBy(gr => gr.SIFS_REF_NODE)
                .Where(gr => gr.Count() < 2)
                .Select(gr => gr.Key)
                .ToList();
            // A fitting touched by exactly one element is removed. One touched by no element
            // yields no pair and stays.
            if (ints.Count() > 0)
            {
                CII_SIFS_TBLs.RemoveAll(r => ints.Contains(r.SIFS_REF_NODE));
            }

            #region allRun
            // Processes available automatic dummies with more than one element. Each memo is split
            // so that indexes Length-2, Length-3 and Length-4 are the last, second-last and
            // third-last nodes.
            var seDup = REF_SEGM_TBLs
                .Where(r =>
                    (r.SEGM_HEADERTYPE == 9
                        || r.SEGM_HEADERTYPE == 10
                        || r.SEGM_HEADERTYPE == 11)
                    && r.SEGM_REF_AVAIL
                    && r.SEGM_NUMEL > 1);
            foreach (var segE in seDup)
            {
                divStr = segE.SEGM_MEMO.Split('-');
                // For a vertical dummy, restraints on the second-last node move to the last node,
                // and that node is cut out. This happens only if such restraints exist.
                if (Math.Abs(segE.SEGM_SVY) > 0.99)
                {
                    var rr1 = REF_REST_TBLs
                        .Where(r => r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 3]));
                    if (rr1.ToList().Count() > 0)
                    {
                        foreach (var r2 in rr1.ToList())
                            r2.REST_NODE = Convert.ToInt32(divStr[divStr.Length - 2]);
                        // For example, "-29-30-31-" becomes "-29-31-", and NUMEL drops by one.
                        segE.SEGM_MEMO = segE.SEGM_MEMO.Replace("-" + divStr[divStr.Length - 3] + "-", "-");
                        segE.SEGM_NUMEL = segE.SEGM_NUMEL - 1;

                        // Looks for the two elements around the removed node: 29→30 and 30→31 in
                        // the example.
                        var segMer = from r1 in CII_EL_TBLs
                                         .Where(r =>
                                             r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 4])
                                             && r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 3]))
                                     from r3 in CII_EL_TBLs
                                         .Where(r =>
                                             r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 3])
                                             && r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 2]))
                                     where r1.EL_ID != r3.EL_ID
                                     select new { ID1 = r1.EL_ID, DY1 = r1.EL_DY, ID2 = r3.EL_ID, DY2 = r3.EL_DY };
                        var mwp = segMer.FirstOrDefault();
                        if (mwp != null)
                        {
                            var staq = CII_EL_TBLs
                                .Where(r =>
                                    r.EL_ID == mwp.ID2)
                                .FirstOrDefault();
                            if (staq != null)
                            {
                                // The second element becomes 29→31. Only EL_DY is summed, and
                                // EL_DX and EL_DZ are left as they were; the first element is then
                                // deleted.
                                staq.EL_FROM = Convert.ToInt32(divStr[divStr.Length - 4]);
                                staq.EL_DY = mwp.DY1 + mwp.DY2;
                            }
                            CII_EL_TBLs.RemoveAll(r => r.EL_ID == mwp.ID1);
                        }                        
                    }
                }
                else
                {
                    var r2 = from r in REF_REST_TBLs
                             select r;
                    // For a non-vertical dummy, restraints on the last node move to the
                    // second-last node, and so do those on the third-last node when the memo has
                    // at least three nodes. For example, with "-29-30-31-", restraints at 31 and
                    // 29 go to 30.
                    r2 = r2.Where(r => r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 2])
                        || (divStr.Length > 4 && r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 4])));
                    foreach (var r13 in r2)
                    {
                        r13.REST_NODE = Convert.ToInt32(divStr[divStr.Length - 3]);
                    }
                }
            }
            #endregion

            #region btwFIND
            // Available automatic dummies with more than one element whose start vector Y is below
            // 0.5 in magnitude.
            var plpQue = REF_SEGM_TBLs
                .Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11)
                    && r.SEGM_REF_AVAIL
                    && r.SEGM_NUMEL > 1 && Math.Abs(r.SEGM_SVY) < 0.5);
            foreach (var r19 in plpQue)
            {
                var dapFurn = REF_REST_TBLs
                    .Where(r => r.REST_NODE == r19.SEGM_ENODE)
                    .Distinct();
                // The left join with the null test keeps the last element only when no restraint
                // sits on the end node.
                var gnScope = from r3D in CII_EL_TBLs
                              .Where(r => r.EL_TO == r19.SEGM_ENODE)
                              join r2D in dapFurn on r3D.EL_TO equals r2D.REST_NODE into r2SL
                              from r2D in r2SL.DefaultIfEmpty()
                              where r2D == null
                              select new
                              {
                                  r3D.EL_ID,
                                  r3D.EL_FROM,
                                  r3D.EL_TO,
                                  r3D.EL_DX,
                                  r3D.EL_DY,
                                  r3D.EL_DZ
                              };
                var scDea = gnScope.FirstOrDefault();
                if (scDea != null)
                {
                    ints.Clear();
                    // The last element is dropped when its length, from MyFunctions.Len, is below
                    // 0.25 for inch models or 6.35 for any other unit.
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.inch:
                            if (MyFunctions.Len(scDea.EL_DX, scDea.EL_DY, scDea.EL_DZ) < 0.25)
                            {
                                ints.Add(scDea.EL_ID);
                            }
                            break;
                        default:
                            if (MyFunctions.Len(scDea.EL_DX, scDea.EL_DY, scDea.EL_DZ) < 6.35)
                            {
                                ints.Add(scDea.EL_ID);
                            }
                            break;
                    }
                    if (ints.Count() > 0)
                    {
                        // The end node is removed from the memo, and the segment ends at the
                        // dropped element's From node with one element fewer.
                        r19.SEGM_MEMO = r19.SEGM_MEMO.Replace("-" + r19.SEGM_ENODE.ToString() + "-", "-");
                        r19.SEGM_ENODE = scDea.EL_FROM;
                        r19.SEGM_NUMEL = r19.SEGM_NUMEL - 1;
                        CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_ID));                        
                    }
                }
            }
            #endregion
            // Runs once every dummy segment and element is final. End coordinates are derived
            // right after it.
            Add_Dummy_Nodes_Elements();
            #region
            // For dummy elements with a From coordinate and no To coordinate, To = From + (DX, DY,
            // DZ). For example, (100, 0, 50) with DY -300 gives (100, -300, 50).
            var bvc = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_FID == -1)
                      join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                      join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE into rs3L
                      from r3 in rs3L.DefaultIfEmpty()
                      where r3 == null
                      select new { r1.EL_TO, r1.EL_DX, r1.EL_DY, r1.EL_DZ, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r2.COOR_REF_PSIZEN, r2.COOR_UNIT_L };
            // The coordinate lookup is built once when the join starts, so a To node created here
            // is not used as a From for another row in this pass.
            foreach (var r in bvc)
            {
                CII_COOR_TBLs.Add(new RalleTro.Tools.CII_COOR_TBL());
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = r.EL_TO;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = r.COOR_X + r.EL_DX;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = r.COOR_Y + r.EL_DY;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = r.COOR_Z + r.EL_DZ;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_UNIT_L = r.COOR_UNIT_L;
                CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = r.COOR_REF_PSIZEN;
            }

            // Negating all parts lets the new numbers 1, 2, 3 be written without matching a group
            // key still waiting, as long as the original parts are positive.
            foreach (var dataRow in REF_SEGM_TBLs)
            {
                dataRow.SEGM_PART = dataRow.SEGM_PART * -1;
            }
            // Sorting negated keys descending is the original ascending order. For example, parts
            // 5, 2, 9 become 1 for 2, 2 for 5 and 3 for 9. Part 0 is left as it is.
            var pqr = from r3 in REF_SEGM_TBLs.Where(r => r.SEGM_PART != 0)
                      group r3 by r3.SEGM_PART into g
                      orderby g.Key descending
                      select new { g.Key };
            int ib1 = 0;
            // ToList fixes the group keys before the loop rewrites SEGM_PART.
            foreach (var blp in pqr.ToList())
            {
                ib1 = ib1 + 1;
                var rp4 = REF_SEGM_TBLs
                    .Where(r => r.SEGM_PART == blp.Key);
                foreach (var r23 in rp4)
                {
                    r23.SEGM_PART = ib1;
                }
            }
            // Automatic dummies whose end vector is vertical get a horizontal reference direction
            // on their restraints.
            foreach (var r23 in REF_SEGM_TBLs
                .Where(r =>
                (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11)
                    && Math.Abs(r.SEGM_EVY) > 0.99))
            {
                // The reference element belongs to another segment and touches SNODE or SNODE+1.
                // The largest EL_OD wins, then the most horizontal element.
                var segP = CII_EL_TBLs
                    .Where(r =>
                        r.EL_REF_SEGNO != r23.SEGM_ID
                            && (r.EL_FROM == r23.SEGM_SNODE
                                || r.EL_FROM == r23.SEGM_SNODE + 1
                                || r.EL_TO == r23.SEGM_SNODE
                                || r.EL_TO == r23.SEGM_SNODE + 1))
                            .OrderByDescending(r => r.EL_OD)
                            .ThenBy(r => Math.Abs(r.EL_REF_VY))
                            .FirstOrDefault();
                if (segP != null)
                {
                    // The element direction with Y removed and then normalized. A vertical
                    // reference element gives a zero vector, which is not normalized.
                    Vector3D hrScUnhs = new Vector3D(segP.EL_REF_VX, 0, segP.EL_REF_VZ);
                    if (hrScUnhs.Length > 0) hrScUnhs.Normalize();
                    // Every restraint on one of the dummy's memo nodes receives this direction.
                    foreach (var restU in REF_REST_TBLs.Where(r => r23.SEGM_MEMO.Contains("-" + r.REST_NODE.ToString() + "-")))
                    {
                        restU.REST_VHH = hrScUnhs;
                    }
                }
            }
            #endregion
        }
    }
}

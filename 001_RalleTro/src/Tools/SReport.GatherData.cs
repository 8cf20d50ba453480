/*
 * Merges the parsed tables of several SReport instances into this one, then cleans the merged
 * lists. The cleanup drops rows repeated under a per-table key, keeping the lowest file ID,
 * renumbers loads, runs the jacket-piping upgrades when they apply, sets a class code on each
 * tagged rigid row, and rebuilds the displacement output and the coordinate file IDs.
 * GatherDatafromSReportofsPDFs is the entry point and needs a non-empty list, because units come
 * from its first report. AddHiddenBendElements extends a caller's element-ID list, and
 * ModifyUndergroundSupports retypes restraint rows of types 36 to 38 that share a REST_ID. All
 * three work on the instance's shared table lists and change rows in place.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Adds to eL_IDs the element that follows each listed bend element in EL_REF_SORT order.
        /// It only does so when that element's length matches the bend's tangent length
        /// R·tan(angle/2), to within 5% of the bend element's own length.
        /// </summary>
        public void AddHiddenBendElements(List<int> eL_IDs) 
        {
            // Example: BEND_R 100 and BEND_DEG 90 give 100·tan(45°) = 100, so a next element of
            // length 102 behind a bend element of length 200 gives 2/200 = 0.01 and is added. The
            // query is deferred and its Where reads eL_IDs row by row, so IDs added in this loop
            // can match later rows of the same pass.
            foreach( var r in (from r in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && eL_IDs.Contains(r.EL_ID)) 
                                                join b in CII_BEND_TBLs on r.EL_BENDAUX equals b.BEND_ID
                                                join r3 in CII_EL_TBLs on r.EL_REF_SORT + 1 equals r3.EL_REF_SORT
                                                where ((r3.EL_LEN - b.BEND_R * Math.Tan((b.BEND_DEG / 2.0) * Math.PI / 180.0)).Abs() / r.EL_LEN < 0.05)
                                                select new { r.EL_REF_FID, r.EL_REF_PSIZE, b.BEND_DEG, b.BEND_R, r3.EL_ID }))
            {
                // Only r3's EL_ID is used; the other projected fields are not read.
                eL_IDs.Add(r.EL_ID);
            }
            eL_IDs = eL_IDs.Distinct().ToList();
        }

        /// <summary>
        /// Appends every table of each sub-report to this report's lists, so rows already held here
        /// stay. It then runs the cleanup steps in order and takes the report path, the unit fields
        /// and the input units from the first report.
        /// </summary>
        public void GatherDatafromSReportofsPDFs(List<SReport> _sReports, string reportFileFullPath)
        {
            foreach (var s in _sReports)
            {
                CII_EL_TBLs.AddRange(s.CII_EL_TBLs);
                CII_BEND_TBLs.AddRange(s.CII_BEND_TBLs);
                CII_SIFS_TBLs.AddRange(s.CII_SIFS_TBLs);
                CII_REDU_TBLs.AddRange(s.CII_REDU_TBLs);
                CII_REST_TBLs.AddRange(s.CII_REST_TBLs);
                CII_COOR_TBLs.AddRange(s.CII_COOR_TBLs);
                CII_RIGID_TBLs.AddRange(s.CII_RIGID_TBLs);
                CII_NODENAME_TBLs.AddRange(s.CII_NODENAME_TBLs);
                REF_NODENAME_TBLs.AddRange(s.REF_NODENAME_TBLs);
                LOADS_TBLs.AddRange(s.LOADS_TBLs);
                LOADS_USER_TBLs.AddRange(s.LOADS_USER_TBLs);
                DISPLACEMENTS_TBLs.AddRange(s.DISPLACEMENTS_TBLs);
                CNODE_TBLs.AddRange(s.CNODE_TBLs);
                L_HANGERS_TBLs.AddRange(s.L_HANGERS_TBLs);
                L_NOZZLES_TBLs.AddRange(s.L_NOZZLES_TBLs);
                CII_DISP_TBLs.AddRange(s.CII_DISP_TBLs);
                REST_NOTE_TBLs.AddRange(s.REST_NOTE_TBLs);
                CONTINUATION_TBLs.AddRange(s.CONTINUATION_TBLs);
                OUTPUT_RESTRAINTS_TBLs.AddRange(s.OUTPUT_RESTRAINTS_TBLs);
                CII_ALLO_TBLs.AddRange(s.CII_ALLO_TBLs);
                STRESSES_TBLs.AddRange(s.STRESSES_TBLs);
                VBoxes.AddRange(s.VBoxes);
            }
            // Runs only after all reports are merged, so this and the later cleanup steps see rows
            // from every report together.
            STRESSES_TBL.RemoveSupersedData(STRESSES_TBLs);
            // First() throws InvalidOperationException when _sReports is empty.
            INPUT_UNITS_TBL.CopyValuesfrom(_sReports.First().INPUT_UNITS_TBL);
            CII_EL_TBL.RemoveElementsForBendsandTEEsConnectivity(CII_EL_TBLs);

            // Self-join on (EL_ID, EL_FROM, EL_TO) selects each row that has a match with a
            // smaller EL_REF_FID, so only the lowest-FID row of each key survives. For FIDs 1, 2
            // and 3 the pairs give 2, 3, 3, and row 3 appears twice in the list. Rows with equal
            // FIDs are both kept.
            var removeList = (from r1 in CII_EL_TBLs
                              join r2 in CII_EL_TBLs on new { r1.EL_ID, r1.EL_FROM, r1.EL_TO } equals new { r2.EL_ID, r2.EL_FROM, r2.EL_TO }
                              where r1.EL_REF_FID < r2.EL_REF_FID
                              select r2).ToList();
            // The query is materialised with ToList first; removing from CII_EL_TBLs while the
            // join still enumerated it would make the List enumerator throw.
            foreach (var v in removeList)
            {
                CII_EL_TBLs.Remove(v);
            }

            // Same lowest-REST_FID rule for restraints, keyed on (REST_ID, REST_NODE, REST_TYPE).
            var removeList2 = (from r1 in CII_REST_TBLs
                               join r2 in CII_REST_TBLs on new { r1.REST_ID, r1.REST_NODE, r1.REST_TYPE } equals new { r2.REST_ID, r2.REST_NODE, r2.REST_TYPE }
                               where r1.REST_FID < r2.REST_FID
                               select r2).ToList();
            foreach (var v in removeList2)
            {
                CII_REST_TBLs.Remove(v);
            }

            // Restraint notes are keyed on REST_NODE alone, so only the note from the lowest
            // REST_FID is kept for each node.
            var removeList2b = (from r1 in REST_NOTE_TBLs
                               join r2 in REST_NOTE_TBLs on r1.REST_NODE equals r2.REST_NODE
                               where r1.REST_FID < r2.REST_FID
                               select r2).ToList();
            foreach (var v in removeList2b)
            {
                REST_NOTE_TBLs.Remove(v);
            }   

            REF_NODENAME_TBL.RemoveDuplcate(REF_NODENAME_TBLs);

            // Keeps one coordinate row per COOR_NODE, the one with the lowest COOR_FID.
            var removeList3 = (from r1 in CII_COOR_TBLs
                               join r2 in CII_COOR_TBLs on r1.COOR_NODE equals r2.COOR_NODE
                               where r1.COOR_FID < r2.COOR_FID
                               select r2).ToList();
            foreach (var v in removeList3)
            {
                CII_COOR_TBLs.Remove(v);
            }
            // Distinct on the anonymous type compares NODE, CNODE and ISANCHOR by value. The list
            // is then rebuilt from new CNODE_TBL objects, so only these three values are carried
            // over.
            var xx = (from r in CNODE_TBLs
                      select new { r.NODE, r.CNODE, r.ISANCHOR }).Distinct().ToList();
            CNODE_TBLs.Clear();
            foreach (var x in xx)
            {
                CNODE_TBLs.Add(new CNODE_TBL { NODE = x.NODE, CNODE = x.CNODE, ISANCHOR = x.ISANCHOR });
            }

            // Numbers loads 1..n by NODE, then LCASE_NUM. OrderBy is stable, so ties keep merge
            // order, and setting SORT does not reorder the sequence being walked.
            int sort = 0;
            foreach (var r in LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r => r.LCASE_NUM))
            {
                sort++;
                r.SORT = sort;
            }

            // CreateVBoxes runs before the two table upgrades, and all three are skipped unless
            // UpdateIsJacketPiping leaves IsJacketPiping true.
            UpdateIsJacketPiping();
            if (IsJacketPiping)
            {
                CreateVBoxes();
                TableUpgrade_CII_REST_TBLforJacketSupport();
                TableUpgrade_CII_EL_TBLforJacketPiping();
            }

            // Rows with an empty tag keep their RIGI_REF_CLASS. Otherwise the class comes from the
            // tag and, for most tags, the connection code; for example, tag "CHK" with conn "W"
            // gives "VCBW", and with an unlisted conn gives "VCFL".
            foreach( var s in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG != ""))
            {
                switch(s.RIGI_REF_TAG)
                {
                    case "FLG":
                        switch(s.RIGI_REF_CONN)
                        {
                            case "S":
                                s.RIGI_REF_CLASS = "FLSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "FLSC";
                                break;
                            case "L":
                                s.RIGI_REF_CLASS = "FLFL";
                                break;
                            case "SO":
                                s.RIGI_REF_CLASS = "FLSO";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "FLWN";
                                break;
                        }
                        break;
                    case "BFL":
                        s.RIGI_REF_CLASS = "FLBL";
                        break;
                    case "CHK":
                        switch(s.RIGI_REF_CONN)
                        {
                            case "W":
                                s.RIGI_REF_CLASS = "VCBW";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VCSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VCSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VCFL";
                                break;
                        }
                        break;
                    case "GAT":
                        switch (s.RIGI_REF_CONN)
                        {
                            case "W":
                                s.RIGI_REF_CLASS = "VTBW";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VTSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VTSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VTFL";
                                break;
                        }
                        break;
                    case "GLB":
                        switch (s.RIGI_REF_CONN)
                        {
                            case "W":
                                s.RIGI_REF_CLASS = "VGBW";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VGSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VGSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VGFL";
                                break;
                        }
                        break;
                    case "PLU":
                        switch (s.RIGI_REF_CONN)
                        {
                            case "W":
                                s.RIGI_REF_CLASS = "VPBW";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VPSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VPSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VPFL";
                                break;
                        }
                        break;
                    case "BAL":
                        switch (s.RIGI_REF_CONN)
                        {
                            case "W":
                                s.RIGI_REF_CLASS = "VBBW";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VBSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VBSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VBFL";
                                break;
                        }
                        break;
                    case "BFY":
                        s.RIGI_REF_CLASS = "VYFL";
                        break;
                    case "CNT":
                        s.RIGI_REF_CLASS = "CVFL";
                        break;
                    // Unlike the other valve tags, "VLV" has an explicit "F" case, and its
                    // fallback for any other connection is "VVBW".
                    case "VLV":
                        switch (s.RIGI_REF_CONN)
                        {
                            case "F":
                                s.RIGI_REF_CLASS = "VVFL";
                                break;
                            case "S":
                                s.RIGI_REF_CLASS = "VVSW";
                                break;
                            case "T":
                                s.RIGI_REF_CLASS = "VVSC";
                                break;
                            default:
                                s.RIGI_REF_CLASS = "VVBW";
                                break;
                        }
                        break;
                    // For an unlisted tag the class changes only when the connection is "SB" or
                    // "OP"; any other value leaves RIGI_REF_CLASS as it was.
                    default:
                        if (s.RIGI_REF_CONN == "SB")
                        {
                            s.RIGI_REF_CLASS = "SB";
                        }
                        else if(s.RIGI_REF_CONN == "OP")
                        {
                            s.RIGI_REF_CLASS = "OP";
                        }
                        break;

                }
            }

            DISPLACEMENTS_TBL.RemoveDuplcate(DISPLACEMENTS_TBLs);

            // Runs after the displacement and restraint duplicates are gone, so the output is
            // built from the cleaned lists.
            OUTPUT_DISPLACEMENTS_TBL.TableFillFromSummaryTable(DISPLACEMENTS_TBLs, CII_BEND_TBLs, CII_REST_TBLs, OUTPUT_DISPLACEMENTS_TBLs);

            ReportFileFullPath = reportFileFullPath;

            var vv = _sReports.First();
            FUNITS2 = vv.FUNITS2;
            DISUNITS = vv.DISUNITS;
            PUNITS = vv.PUNITS;
            TUNITS = vv.TUNITS;
            STUNITS = vv.STUNITS;
            COOR_UNIT_L = vv.COOR_UNIT_L;

            // Runs last, after coordinates and elements have been reduced to one row per key.
            CII_COOR_TBL.Update_COOR_FID(CII_COOR_TBLs, CII_EL_TBLs, CII_BEND_TBLs);
        }

        /// <summary>
        /// Within each REST_ID, rewrites REST_TYPE on groups of three sub-rows, using which rows
        /// are type 36 and whether their direction components are all zero.
        /// </summary>
        public void ModifyUndergroundSupports()
        {
            // Only rows of these types join, so other restraint rows on the same REST_ID play no
            // part.
            int[] rest_types = new int[] { 36, 37, 38 };

            // Builds every triple of sub-rows of one REST_ID with strictly rising REST_ID_SUB. The
            // where clause reduces to t1==t2 || t2==t3 || t1==t3, so triples with three different
            // types are dropped. Items is fixed by ToList, but the rows are shared, so changes
            // from one triple are seen by later triples.
            var Items = (from r1 in CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE))
                        join r2 in CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE))
                        on r1.REST_ID equals r2.REST_ID
                        join r3 in CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE))
                        on r1.REST_ID equals r3.REST_ID
                        where r1.REST_ID_SUB < r2.REST_ID_SUB && r2.REST_ID_SUB < r3.REST_ID_SUB && (!(r1.REST_TYPE != r2.REST_TYPE && r2.REST_TYPE != r3.REST_TYPE) || r1.REST_TYPE == r3.REST_TYPE)
                        select new { REST_TBL1 = r1, REST_TBL2 = r2, REST_TBL3 = r3 }).ToList();
            // Example: three type-36 rows, row 1 with X set, row 2 all zero, row 3 with Y set. The
            // first rule makes row 1 type 38, the second skips row 2, and the third makes row 3
            // type 37, giving 38, 36, 37. With row 1 all zero and rows 2 and 3 set instead, the
            // result is 36, 38, 37.
            foreach (var item in Items)
            {
                // A type-36 row with any nonzero direction becomes 38 when row 2, or failing that
                // row 3, is a type-36 row with all directions zero.
                if (item.REST_TBL1.REST_TYPE == 36 && ( item.REST_TBL1.REST_DIR_X != 0 || (item.REST_TBL1.REST_DIR_Y != 0 || item.REST_TBL1.REST_DIR_Z != 0)))
                {
                    if (item.REST_TBL2.REST_TYPE == 36 && item.REST_TBL2.REST_DIR_X == 0 && item.REST_TBL2.REST_DIR_Y == 0 && item.REST_TBL2.REST_DIR_Z == 0)
                    {
                        item.REST_TBL1.REST_TYPE = 38;
                    }
                    else if (item.REST_TBL3.REST_TYPE == 36 && item.REST_TBL3.REST_DIR_X == 0 && item.REST_TBL3.REST_DIR_Y == 0 && item.REST_TBL3.REST_DIR_Z == 0)
                    {
                        item.REST_TBL1.REST_TYPE = 38;
                    }
                }
                // Reads row 1's type after the rule above, so row 2 is not changed when row 1 has
                // just become 38.
                if (item.REST_TBL2.REST_TYPE == 36 && (item.REST_TBL2.REST_DIR_X != 0 || (item.REST_TBL2.REST_DIR_Y != 0 || item.REST_TBL2.REST_DIR_Z != 0)))
                {
                    if (item.REST_TBL1.REST_TYPE == 36 )
                    {
                        item.REST_TBL2.REST_TYPE = 38;
                    }
                }
                // Row 3 becomes 37 only when, after the two rules above, rows 1 and 2 are one 36
                // and one 38, in either order.
                if (item.REST_TBL3.REST_TYPE == 36 && (item.REST_TBL3.REST_DIR_X != 0 || (item.REST_TBL3.REST_DIR_Y != 0 || item.REST_TBL3.REST_DIR_Z != 0)))
                {
                    if ((item.REST_TBL1.REST_TYPE == 36 && item.REST_TBL2.REST_TYPE == 38) || item.REST_TBL1.REST_TYPE == 38 && item.REST_TBL2.REST_TYPE == 36 )
                    {
                        item.REST_TBL3.REST_TYPE = 37;
                    }
                }
            }
        }
    }
}

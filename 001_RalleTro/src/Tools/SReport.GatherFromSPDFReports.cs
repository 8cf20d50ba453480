/*
 * Merges several per-PDF stress reports into this one and cleans up the combined tables.
 * GatherDatafromSReportofsPDFs appends every table from each source report, then drops duplicate
 * elements, restraints, notes, coordinates and connection nodes. It then renumbers loads, applies
 * jacket-piping upgrades when they are detected, derives rigid-element classes from tag and
 * connection codes, and fills the output displacements. Units are copied from the first report, so
 * the input list must not be empty. AddHiddenBendElements widens a list of element IDs using bend
 * geometry, and ModifyUndergroundSupports retypes groups of restraints of types 36 to 38 in place.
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
        /// Modifies the caller's list in place: it adds the ID of each element that directly
        /// follows a listed bend element whose length matches the bend's tangent length, then
        /// removes duplicate IDs.
        /// </summary>
        public void AddHiddenBendElements(List<int> eL_IDs)
        {
            // r1 is a listed element that has a bend (EL_BENDAUX > 0), r2 is its bend record, and
            // r3 is the element whose EL_REF_SORT is one higher. The tangent length is R·tan(θ/2).
            // For example, with R = 1.5 and θ = 90 the tangent is 1.5. If r3.EL_LEN = 1.52 and
            // r1.EL_LEN = 3, then 0.02 / 3 ≈ 0.0067 < 0.05, so r3 is taken. Note that the
            // difference is divided by r1's length, not r3's.
            var hiddenBendElementList =
                from r1 in (from r in CII_EL_TBLs where r.EL_BENDAUX > 0 && eL_IDs.Contains(r.EL_ID) select r)
                join r2 in CII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID
                join r3 in CII_EL_TBLs on r1.EL_REF_SORT + 1 equals r3.EL_REF_SORT
                where (r3.EL_LEN - r2.BEND_R * Math.Tan(r2.BEND_DEG / 2 * Math.PI / 180)).Abs() / r1.EL_LEN < 0.05d
                select new { r1.EL_REF_FID, r1.EL_REF_PSIZE, r2.BEND_DEG, r2.BEND_R, r3.EL_ID };

            // ToList fixes the matches to the IDs present before any are added, because the query
            // reads eL_IDs through Contains. Only one step past each bend is followed.
            foreach (var hiddenBendElement in hiddenBendElementList.ToList())
            {
                eL_IDs.Add(hiddenBendElement.EL_ID);
            }

            // Distinct keeps the first occurrence of each ID. Clearing and refilling keeps the
            // same list instance, so the caller sees the result.
            var distinctIds = eL_IDs.Distinct().ToList();
            eL_IDs.Clear();
            eL_IDs.AddRange(distinctIds);
        }

        /// <summary>
        /// The order of the steps matters: all reports are appended first, each de-duplication then
        /// works on the merged lists, and coordinate FIDs are updated last, once elements and bends
        /// are final.
        /// </summary>
        public void GatherDatafromSReportofsPDFs(List<SReport> _sReports, string reportFileFullPath)
        {
            // Records are appended in report order, so the FIDs of earlier reports come first when
            // the later passes keep the lowest-FID copy.
            foreach (var item in _sReports)
            {
                this.CII_EL_TBLs.AddRange(item.CII_EL_TBLs);
                this.CII_BEND_TBLs.AddRange(item.CII_BEND_TBLs);
                this.CII_SIFS_TBLs.AddRange(item.CII_SIFS_TBLs);
                this.CII_REDU_TBLs.AddRange(item.CII_REDU_TBLs);
                this.CII_REST_TBLs.AddRange(item.CII_REST_TBLs);
                this.CII_COOR_TBLs.AddRange(item.CII_COOR_TBLs);
                this.CII_RIGID_TBLs.AddRange(item.CII_RIGID_TBLs);
                this.CII_NODENAME_TBLs.AddRange(item.CII_NODENAME_TBLs);
                this.REF_NODENAME_TBLs.AddRange(item.REF_NODENAME_TBLs);

                this.LOADS_TBLs.AddRange(item.LOADS_TBLs);
                this.LOADS_USER_TBLs.AddRange(item.LOADS_USER_TBLs);

                this.DISPLACEMENTS_TBLs.AddRange(item.DISPLACEMENTS_TBLs);

                this.CNODE_TBLs.AddRange(item.CNODE_TBLs);

                this.L_HANGERS_TBLs.AddRange(item.L_HANGERS_TBLs);
                this.L_NOZZLES_TBLs.AddRange(item.L_NOZZLES_TBLs);
                this.CII_DISP_TBLs.AddRange(item.CII_DISP_TBLs);
                this.REST_NOTE_TBLs.AddRange(item.REST_NOTE_TBLs);
                this.CONTINUATION_TBLs.AddRange(item.CONTINUATION_TBLs);
                this.OUTPUT_RESTRAINTS_TBLs.AddRange(item.OUTPUT_RESTRAINTS_TBLs);
                this.CII_ALLO_TBLs.AddRange(item.CII_ALLO_TBLs);
                this.STRESSES_TBLs.AddRange(item.STRESSES_TBLs);

                this.VBoxes.AddRange(item.VBoxes);
            }
            // Runs on the merged stresses once every report has been appended.
            STRESSES_TBL.RemoveSupersedData(this.STRESSES_TBLs);

            // First() throws if _sReports is empty. Input units are taken from the first report
            // only.
            this.INPUT_UNITS_TBL.CopyValuesfrom(_sReports.First().INPUT_UNITS_TBL);

            // Runs before the duplicate-element pass below, on the full merged element list.
            CII_EL_TBL.RemoveElementsForBendsandTEEsConnectivity(CII_EL_TBLs);

            // Self-join on EL_ID, EL_FROM and EL_TO selects every copy that has a lower-FID twin.
            // For copies with FIDs 1, 2 and 3, the pairs (1,2), (1,3) and (2,3) select 2, 3 and 3,
            // so only FID 1 is left. Copies with equal FIDs select nothing and all of them stay.
            var similarRecords =
                from r1 in CII_EL_TBLs
                join r2 in CII_EL_TBLs on new { r1.EL_ID, r1.EL_FROM, r1.EL_TO } equals new { r2.EL_ID, r2.EL_FROM, r2.EL_TO }
                where r1.EL_REF_FID < r2.EL_REF_FID
                select r2;

            // ToList snapshots the matches, because removing from CII_EL_TBLs while the query
            // still enumerates it would throw. A record selected twice is removed by its first
            // Remove call.
            foreach (var item in similarRecords.ToList()) this.CII_EL_TBLs.Remove(item);



            // Same keep-lowest-FID rule for restraints, keyed by restraint ID, node and type, so
            // different restraint types at one node all survive.
            var similarRestsRecords =
            from r1 in CII_REST_TBLs
            join r2 in CII_REST_TBLs on new { r1.REST_ID, r1.REST_NODE, r1.REST_TYPE } equals new { r2.REST_ID, r2.REST_NODE, r2.REST_TYPE }
            where r1.REST_FID < r2.REST_FID
            select r2;

            foreach (var item in similarRestsRecords.ToList()) this.CII_REST_TBLs.Remove(item);




            // Notes are keyed by node alone, so only the lowest-FID note per node is kept.
            var similarNotesRecords =
            from r1 in REST_NOTE_TBLs
            join r2 in REST_NOTE_TBLs on r1.REST_NODE equals r2.REST_NODE
            where r1.REST_FID < r2.REST_FID
            select r2;

            foreach (var item in similarNotesRecords.ToList()) this.REST_NOTE_TBLs.Remove(item);

            REF_NODENAME_TBL.RemoveDuplcate(REF_NODENAME_TBLs);

            // One coordinate record per node is kept, the one with the lowest COOR_FID.
            var similarCOOR_TBLsRecords =
            from r1 in this.CII_COOR_TBLs
            join r2 in this.CII_COOR_TBLs on r1.COOR_NODE equals r2.COOR_NODE
            where r1.COOR_FID < r2.COOR_FID
            select r2;

            foreach (var item in similarCOOR_TBLsRecords.ToList()) this.CII_COOR_TBLs.Remove(item);

            

            // Tuple Distinct compares NODE, CNODE and ISANCHOR by value. The list is then rebuilt
            // from new CNODE_TBL objects that set only these three fields.
            List<(int NODE, int CNODE, bool ISANCHOR)> _CNODE_TBLs = (from r in CNODE_TBLs select (r.NODE, r.CNODE, r.ISANCHOR)).Distinct().ToList();
            CNODE_TBLs.Clear();
            foreach (var item in _CNODE_TBLs) { CNODE_TBLs.Add(new CNODE_TBL() { NODE = item.NODE, CNODE = item.CNODE, ISANCHOR = item.ISANCHOR }); }

            // SORT numbers start at 1 and follow node, then load case. For example, node 10 with
            // cases 1 and 2, then node 20 with case 1, gives 1, 2 and 3. OrderBy is stable, so
            // ties keep their merged order.
            int index = 0;
            foreach (var item in this.LOADS_TBLs.OrderBy(r => r.NODE).ThenBy(r=>r.LCASE_NUM))
            {
                index++;
                item.SORT = index;
            }

            // IsJacketPiping must be refreshed from the merged data before the check below reads
            // it.
            this.UpdateIsJacketPiping();

            if (this.IsJacketPiping)
            {
                // The three jacket steps run only for jacket piping, and in this order.
                this.CreateVBoxes();
                this.TableUpgrade_CII_REST_TBLforJacketSupport();
                this.TableUpgrade_CII_EL_TBLforJacketPiping();
            }


            // The class is built from the tag plus the connection code. For example, FLG with T
            // gives FLSC, and FLG with an unknown code falls to FLWN. Records with an empty tag
            // are skipped and keep their class. A null tag is not equal to "", so it reaches the
            // default branch.
            foreach (var item in this.CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG != ""))
            {
                switch (item.RIGI_REF_TAG)
                {
                    case "FLG":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "S":
                                item.RIGI_REF_CLASS = "FLSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "FLSC";
                                break;
                            case "L":
                                item.RIGI_REF_CLASS = "FLFL";
                                break;
                            case "SO":
                                item.RIGI_REF_CLASS = "FLSO";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "FLWN";
                                break;
                        }
                        break;
                    case "BFL":
                        item.RIGI_REF_CLASS = "FLBL";
                        break;
                    case "CHK":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "W":
                                item.RIGI_REF_CLASS = "VCBW";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VCSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VCSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VCFL";
                                break;
                        }
                        break;
                    case "GAT":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "W":
                                item.RIGI_REF_CLASS = "VTBW";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VTSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VTSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VTFL";
                                break;
                        }
                        break;
                    case "GLB":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "W":
                                item.RIGI_REF_CLASS = "VGBW";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VGSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VGSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VGFL";
                                break;
                        }
                        break;
                    case "PLU":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "W":
                                item.RIGI_REF_CLASS = "VPBW";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VPSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VPSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VPFL";
                                break;
                        }
                        break;
                    case "BAL":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "W":
                                item.RIGI_REF_CLASS = "VBBW";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VBSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VBSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VBFL";
                                break;
                        }
                        break;
                    case "BFY":
                        item.RIGI_REF_CLASS = "VYFL";
                        break;
                    case "CNT":
                        item.RIGI_REF_CLASS = "CVFL";
                        break;
                    // Here the default is butt weld (VVBW) and F selects flanged, which is the
                    // reverse of the other valve tags, where W is explicit and the default is
                    // flanged.
                    case "VLV":
                        switch (item.RIGI_REF_CONN)
                        {
                            case "F":
                                item.RIGI_REF_CLASS = "VVFL";
                                break;
                            case "S":
                                item.RIGI_REF_CLASS = "VVSW";
                                break;
                            case "T":
                                item.RIGI_REF_CLASS = "VVSC";
                                break;
                            default:
                                item.RIGI_REF_CLASS = "VVBW";
                                break;
                        }
                        break;
                    // For an unmatched tag the class changes only when the connection is SB or OP;
                    // otherwise the existing value stays.
                    default:
                        if (item.RIGI_REF_CONN == "SB") { item.RIGI_REF_CLASS = "SB"; }
                        else if (item.RIGI_REF_CONN == "OP") { item.RIGI_REF_CLASS = "OP"; }
                        break;
                }
            }



            // Duplicates are removed before the output displacement table is filled from this
            // summary, together with the bend and restraint lists.
            DISPLACEMENTS_TBL.RemoveDuplcate(DISPLACEMENTS_TBLs);

            OUTPUT_DISPLACEMENTS_TBL.TableFillFromSummaryTable(DISPLACEMENTS_TBLs, CII_BEND_TBLs, CII_REST_TBLs, this.OUTPUT_DISPLACEMENTS_TBLs);

            this.ReportFileFullPath = reportFileFullPath;

            // Display units come from the first report only, like the input units above.
            var sReport = _sReports.First();
            this.FUNITS2 = sReport.FUNITS2;
            this.DISUNITS = sReport.DISUNITS;
            this.PUNITS = sReport.PUNITS;
            this.TUNITS = sReport.TUNITS;
            this.STUNITS = sReport.STUNITS;
            this.COOR_UNIT_L = sReport.COOR_UNIT_L;

            // Runs last, so it sees the final de-duplicated coordinates, elements and bends.
            CII_COOR_TBL.Update_COOR_FID(this.CII_COOR_TBLs, this.CII_EL_TBLs, this.CII_BEND_TBLs);
        }

        /// <summary>
        /// Retypes restraints of types 36, 37 and 38 within each REST_ID. It looks at triples
        /// ordered by REST_ID_SUB in which at least two members share a type. Records are changed
        /// in place, so later triples see the changes made by earlier ones.
        /// </summary>
        public void ModifyUndergroundSupports()
        {
            int[] rest_types = { 36, 37, 38 };
            // The triple self-join yields every ascending combination of three subs. A group of
            // four subs gives four triples, and a group of fewer than three gives none.
            var query =
            from r1 in CII_REST_TBLs.Where(r=>rest_types.Contains(r.REST_TYPE))
            join r2 in CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE)) on r1.REST_ID equals r2.REST_ID
            join r3 in CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE)) on r1.REST_ID equals r3.REST_ID
            where r1.REST_ID_SUB < r2.REST_ID_SUB && r2.REST_ID_SUB < r3.REST_ID_SUB && (r1.REST_TYPE == r2.REST_TYPE || r2.REST_TYPE == r3.REST_TYPE || r1.REST_TYPE == r3.REST_TYPE)
            
            select new { REST_TBL1 = r1, REST_TBL2 = r2, REST_TBL3 = r3 };

            foreach (var item in query.ToList()) 
            {
                // If the first restraint is 36 with a direction, and the second or third is 36
                // with no direction, the first becomes 38.
                if (item.REST_TBL1.REST_TYPE == 36 && (item.REST_TBL1.REST_DIR_X != 0 || item.REST_TBL1.REST_DIR_Y != 0 || item.REST_TBL1.REST_DIR_Z != 0))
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

                // Checks r1 after the block above may already have changed it, so r2 becomes 38
                // only if r1 is still 36.
                if (item.REST_TBL2.REST_TYPE == 36 &&(item.REST_TBL2.REST_DIR_X != 0 || item.REST_TBL2.REST_DIR_Y != 0 || item.REST_TBL2.REST_DIR_Z != 0))
                {
                    if (item.REST_TBL1.REST_TYPE == 36)
                    {
                        item.REST_TBL2.REST_TYPE = 38;
                    }
                }
                // Example: subs 1, 2 and 3 are all 36, with r1 having no direction, r2 directed
                // (0,1,0) and r3 directed (1,0,0). The first block is skipped, r2 becomes 38, and
                // then r1 = 36 with r2 = 38 turns r3 into 37, giving 36, 38, 37.
                if (item.REST_TBL3.REST_TYPE == 36 && (item.REST_TBL3.REST_DIR_X != 0 || item.REST_TBL3.REST_DIR_Y != 0 || item.REST_TBL3.REST_DIR_Z != 0))
                {
                    if (item.REST_TBL1.REST_TYPE == 36 && item.REST_TBL2.REST_TYPE == 38 || item.REST_TBL1.REST_TYPE == 38 && item.REST_TBL2.REST_TYPE == 36)
                    {
                        item.REST_TBL3.REST_TYPE = 37;
                    }
                }


            }

        }
    }
}

/*
 * Splits lined-piping elements so that short slip-on flange segments sit at their flanged ends. It
 * does this in four passes: straight pipes whose two end nodes are both flange nodes, pairs of
 * BEFL elbow legs that meet at a bend node, REFL/RCFL reducers, and three-legged TEFL tees. In
 * each pass it looks up a flange length by pipe size and pressure rating in the LINED FLG rows of
 * LIB_RB_TBL, or falls back to 10 length units. It then adds a new element, a CII_RIGID_TBL record
 * and a coordinate node at each flanged end, and shortens the original element so that it spans
 * only the new inner nodes. The counters N, B, K and M are shared by all four passes, so element
 * IDs, rigid IDs, node numbers and component numbers stay unique across the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        private void ProcessforLinedPiping()
        {
            // Scale factor for every flange length: library lengths and the 10.0 fallback are
            // divided by 25.4 when the model's length unit is inch, and are used unchanged
            // otherwise.
            double unit = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 1.0 / 25.4 : 1.0;
            // Default rating that each component starts from; a positive rating parsed from the
            // material description replaces it.
            int rATI = 150;
            //  Flange   for lined pipe

            int N = CII_EL_TBLs.Max(r => r.EL_ID);
            // N and B hold the highest existing element ID and rigid-aux ID; every new element and
            // rigid record pre-increments them, so new IDs start one above the current maximum.
            int B = CII_EL_TBLs.Max(r => r.EL_RBAUX);
            // M is the lower of 0 and the smallest referenced component number, and it is
            // decremented before each use, so new component numbers are negative and below any
            // existing one. Example: smallest is -3 → first new is -4; all positive → first new is
            // -1.
            int M = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value)) ;
            // K starts at the highest node number in either source node column and steps by 10 for
            // each new node. Example: max 250 → new nodes 260, 270, ….
            int K = Math.Max(SOURCE_TBLs.Where(r => r.SOUR_NODE != null).Max(r => r.SOUR_NODE.Value),
                SOURCE_TBLs.Where(r => r.SOUR_NODE2 != null).Max(r => r.SOUR_NODE2.Value)) ;
            // Nodes of source rows with SOUR_CATEN 105; Union removes duplicates when a node
            // appears in both columns.
            List<int> NodesFlange =
                SOURCE_TBLs.Where(r => r.SOUR_CATEN == 105 && r.SOUR_NODE != null).Select(r => r.SOUR_NODE.Value)
                .Union(SOURCE_TBLs.Where(r => r.SOUR_CATEN == 105 && r.SOUR_NODE2 != null).Select(r => r.SOUR_NODE2.Value)).ToList();
            CII_EL_TBL R1;
            CII_COOR_TBL CII_COOR;
            // Flange length for the component being processed; reassigned for every component in
            // the pipe, elbow and tee passes.
            double K_INIT = 0.0;

            // Straight pipes flanged at both ends. Source and material are left-joined, so a pipe
            // without a material still appears with MATL_DESC null. When no source row matches,
            // the material key becomes (-1, -1), so the material join matches only a material with
            // FID -1 and ID -1.
            var r1s = from r1 in CII_EL_TBLs.Where(r => NodesFlange.Contains(r.EL_FROM) && NodesFlange.Contains(r.EL_TO))
                      join r2 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r2.SOUR_COMP_NO into r2D
                      from r2 in r2D.DefaultIfEmpty()
                      join r3 in REF_MATL_TBLs on new { R1 = (r2 != null) ? r2.SOUR_FID : -1, R2 = (r2 != null) ? r2.SOUR_MATL_ID : -1 } equals new { R1 = r3.MATL_FID, R2 = r3.MATL_ID } into r3D
                      from r3 in r3D.DefaultIfEmpty()
                      select new { r1.EL_REF_FID, r1.EL_ID, r1.EL_LEN, SOUR_PSIZEN = (r2 != null) ? r2.SOUR_PSIZEN : default, MATL_DESC = r3?.MATL_DESC };

            // The query is materialized first, so the elements that the loop adds to CII_EL_TBLs
            // are not fed back into it.
            foreach (var r1_1 in r1s.ToList())
            {
                // The projection holds only copied values; this is the live element that gets
                // shortened and reconnected below.
                CII_EL_TBL r1_1A = CII_EL_TBLs.Where(r => r.EL_ID == r1_1.EL_ID).First();

                // The original length is captured before any endpoint changes, because both flange
                // offsets and the final middle length come from it.
                double r1_INIT_LEN = r1_1.EL_LEN;

                // The rating must be reset here, otherwise a rating found for the previous pipe
                // would carry over.
                rATI = 150;

                if (r1_1.MATL_DESC != null)
                {
                    var rating = 0;
                    // GetRating fills rating from the material text; a result of 0 or less keeps
                    // 150.
                    GetRating(r1_1.MATL_DESC, ref rating);
                    if (rating > 0) rATI = rating;
                }

                // The library row is matched on exact equality of size and rating, so a size
                // string that parses to a slightly different double finds no row and the fallback
                // applies.
                var r1_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                               where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r1_1A.EL_REF_PSIZE.ToDouble() && r2.RB_RATI == rATI
                               select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r1_avec != null)
                {
                    K_INIT = unit * r1_avec.RB_REF2.Value;
                }
                else
                {
                    K_INIT = unit * 10.0;
                }

                // If two flanges would take the whole pipe, each end gets a third of the length.
                // Example: length 100, flange 60 → 120 ≥ 100 → 33.33 each, leaving 33.33 in the
                // middle.
                if (K_INIT * 2 >= r1_INIT_LEN)
                {
                    K_INIT = r1_INIT_LEN / 3.0;
                }

                // The four counters are advanced together, so the element, rigid record, node and
                // component number created next all belong to one flange.
                N++; B++;  K += 10; M = M - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                // The new element inherits every property of the pipe (size, OD, direction vector,
                // etc.) before its identity and geometry are overwritten.
                CII_EL_TBL.CopyFieldValues(r1_1A, R1);

                R1.EL_ID = N;
                // The first flange runs from the pipe's original start node to the new node K.
                R1.EL_FROM = r1_1A.EL_FROM;
                R1.EL_TO = K;
                R1.EL_RBAUX = B;

                // The delta is the flange length along the pipe's unit direction vector.
                R1.EL_DX = K_INIT * r1_1A.EL_REF_VX;
                R1.EL_DY = K_INIT * r1_1A.EL_REF_VY;
                R1.EL_DZ = K_INIT * r1_1A.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;

                // Rigid record for the start flange, keyed by the new rigid-aux ID B and anchored
                // at the original start node.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r1_1.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r1_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r1_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                // The start node's coordinate row supplies the base position and the FID for the
                // new node.
                CII_COOR_TBL R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_1A.EL_FROM).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // The new node lies K_INIT along the pipe direction from the start node.
                CII_COOR.COOR_X = R2.COOR_X + K_INIT * r1_1A.EL_REF_VX;
                CII_COOR.COOR_Y = R2.COOR_Y + K_INIT * r1_1A.EL_REF_VY;
                CII_COOR.COOR_Z = R2.COOR_Z + K_INIT * r1_1A.EL_REF_VZ;
                CII_COOR.COOR_REF_PSIZEN = r1_1.SOUR_PSIZEN;

                // The pipe now starts at the new node. This must come after the coordinate lookup
                // above, which still needs the old start node.
                r1_1A.EL_FROM = K;

                N++; B++; K += 10; M = M - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                // The copy carries the updated EL_FROM, but both endpoints are overwritten right
                // after.
                CII_EL_TBL.CopyFieldValues(r1_1A, R1);

                R1.EL_ID = N;
                R1.EL_FROM = K;
                // The second flange runs from the new node to the pipe's original end node, which
                // has not been reassigned yet.
                R1.EL_TO = r1_1A.EL_TO;
                R1.EL_RBAUX = B;

                R1.EL_DX = K_INIT * r1_1A.EL_REF_VX;
                R1.EL_DY = K_INIT * r1_1A.EL_REF_VY;
                R1.EL_DZ = K_INIT * r1_1A.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r1_1.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r1_1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r1_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                // The original end node is still in EL_TO here and gives the base position for the
                // inner end flange node.
                R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_1A.EL_TO).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // This node lies K_INIT back from the end node, against the direction vector.
                CII_COOR.COOR_X = R2.COOR_X - K_INIT * r1_1A.EL_REF_VX;
                CII_COOR.COOR_Y = R2.COOR_Y - K_INIT * r1_1A.EL_REF_VY;
                CII_COOR.COOR_Z = R2.COOR_Z - K_INIT * r1_1A.EL_REF_VZ;

                // Reassigned only after the rigid record and coordinate above have used the
                // original end node.
                r1_1A.EL_TO = K;

                // The remaining middle part is the original length minus both flanges. Example:
                // 1000 − 2·50 = 900 along the same direction.
                r1_1A.EL_DX = (r1_INIT_LEN - 2.0 * K_INIT) * r1_1A.EL_REF_VX;
                r1_1A.EL_DY = (r1_INIT_LEN - 2.0 * K_INIT) * r1_1A.EL_REF_VY;
                r1_1A.EL_DZ = (r1_INIT_LEN - 2.0 * K_INIT) * r1_1A.EL_REF_VZ;
            } // end of Pipe

            // Pairs of BEFL elements joined at a bend node (the first leg's end is the second's
            // start), with the first leg's source row of category 30 that has a material; only the
            // material join is optional.
            var r1s_BE_BE = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "BEFL")
                            join r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "BEFL") on r1.EL_TO equals r2.EL_FROM
                            join r3 in CII_BEND_TBLs on r1.EL_TO equals r3.BEND_REF_NODE
                            join r4 in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 30 && r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r4.SOUR_COMP_NO
                            join r5 in REF_MATL_TBLs on new { R1 = r4.SOUR_FID, R2 = r4.SOUR_MATL_ID } equals new { R1 = r5.MATL_FID, R2 = r5.MATL_ID } into r5D
                            from r5 in r5D.DefaultIfEmpty()
                            select new
                            {
                                r1.EL_REF_FID,
                                EL_ID1 = r1.EL_ID,
                                EL_LEN1 = r1.EL_LEN,
                                EL_REF_PSIZE1 = r1.EL_REF_PSIZE,
                                EL_FROM1 = r1.EL_FROM,
                                EL_TO1 = r1.EL_TO,
                                EL_ID2 = r2.EL_ID,
                                EL_LEN2 = r2.EL_LEN,
                                EL_REF_PSIZE2 = r2.EL_REF_PSIZE,
                                EL_FROM2 = r2.EL_FROM,
                                EL_TO2 = r2.EL_TO,
                                r3.BEND_ID,
                                r3.BEND_R,
                                r3.BEND_DEG,
                                r4.SOUR_PSIZEN,
                                MATL_DESC = r5?.MATL_DESC
                            };

            // Snapshot before the loop adds elements and edits the bend table.
            var r1s_BE_BE_List = r1s_BE_BE.ToList();

            foreach (var r2_1 in r1s_BE_BE_List)
            {
                double EL_INIT_1_LEN = r2_1.EL_LEN1;
                double EL_INIT_2_LEN = r2_1.EL_LEN2;
                // Bend radius and angle as read before any change, used for the tangent length and
                // a possible radius reduction.
                double BEND_INIT_R = r2_1.BEND_R;
                double BEND_INIT_DEG = r2_1.BEND_DEG;
                double TAN_INIT_LEN = 0.0;

                // Reset per elbow so ratings do not carry over between components.
                rATI = 150;

                if (r2_1.MATL_DESC != null)
                {
                    var rating = 0;
                    GetRating(r2_1.MATL_DESC, ref rating);
                    if (rating > 0) rATI = rating;
                }

                // Unlike the pipe pass, the size key here is the numeric source size rather than
                // the element's size string.
                var r2_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                               where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r2_1.SOUR_PSIZEN && r2.RB_RATI == rATI
                               select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r2_avec != null)
                {
                    K_INIT = unit * r2_avec.RB_REF2.Value;
                }
                else
                {
                    K_INIT = unit * 10.0;
                }

                // Tangent length is R·tan(half angle), with the supplement used above 100°.
                // Example: R 152.4, 90° → tan 45° = 1 → 152.4; 120° → tan 30° ≈ 0.577 → ≈ 88.
                if (BEND_INIT_DEG > 100.0)
                {
                    TAN_INIT_LEN = BEND_INIT_R * Math.Tan((180.0 - BEND_INIT_DEG) / 2.0 * Math.PI / 180.0);
                }
                else
                {
                    TAN_INIT_LEN = BEND_INIT_R * Math.Tan(BEND_INIT_DEG / 2.0 * Math.PI / 180.0);
                }

                // Each leg must keep room for the bend tangent after its flange is removed; if
                // either does not, the flange falls back to the minimum length.
                if (EL_INIT_1_LEN - K_INIT < TAN_INIT_LEN || EL_INIT_2_LEN - K_INIT < TAN_INIT_LEN)
                {
                    K_INIT = unit * 10.0;
                    // If even the minimum flange leaves too little, the bend radius is reduced so
                    // that the tangent fits the shorter remaining leg. Example: legs 200 and 180,
                    // flange 10, 90° → R = 170 / 1 = 170.
                    if (EL_INIT_1_LEN - K_INIT < TAN_INIT_LEN || EL_INIT_2_LEN - K_INIT < TAN_INIT_LEN)
                    {
                        // The bend may be missing from the table, in which case the radius stays
                        // as it was.
                        CII_BEND_TBL R3 = CII_BEND_TBLs.Where(r => r.BEND_ID == r2_1.BEND_ID).FirstOrDefault();
                        if (R3 != null)
                        {
                            R3.BEND_R = Math.Min(EL_INIT_1_LEN - K_INIT, EL_INIT_2_LEN - K_INIT);
                            if (BEND_INIT_DEG > 100.0)
                            {
                                R3.BEND_R = Math.Min(EL_INIT_1_LEN - K_INIT, EL_INIT_2_LEN - K_INIT) / Math.Tan((180.0 - BEND_INIT_DEG) / 2.0 * Math.PI / 180.0);
                            }
                            else
                            {
                                R3.BEND_R = Math.Min(EL_INIT_1_LEN - K_INIT, EL_INIT_2_LEN - K_INIT) / Math.Tan(BEND_INIT_DEG / 2.0 * Math.PI / 180.0);
                            }
                        }
                    }
                }

                // Live first leg; its flange goes at its outer start, away from the bend node.
                CII_EL_TBL r2_1A = CII_EL_TBLs.First(r => r.EL_ID == r2_1.EL_ID1);

                N++; B++; K += 10; M = M - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r2_1A, R1);

                R1.EL_ID = N;
                // The flange segment runs from the leg's original start node to the new node.
                R1.EL_FROM = r2_1A.EL_FROM;
                R1.EL_TO = K;
                R1.EL_RBAUX = B;

                R1.EL_DX = K_INIT * r2_1A.EL_REF_VX;
                R1.EL_DY = K_INIT * r2_1A.EL_REF_VY;
                R1.EL_DZ = K_INIT * r2_1A.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                // Bend linkage is cleared on the copy so that the flange segment is not treated as
                // part of the bend.
                R1.EL_BENDAUX = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r2_1A.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r2_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r2_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                // Base position is the leg's original outer start node.
                CII_COOR_TBL R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1A.EL_FROM).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                CII_COOR.COOR_X = R2.COOR_X + K_INIT * r2_1A.EL_REF_VX;
                CII_COOR.COOR_Y = R2.COOR_Y + K_INIT * r2_1A.EL_REF_VY;
                CII_COOR.COOR_Z = R2.COOR_Z + K_INIT * r2_1A.EL_REF_VZ;
                CII_COOR.COOR_REF_PSIZEN = r2_1.SOUR_PSIZEN;

                // The first leg now begins at the new node and keeps its end at the bend node.
                r2_1A.EL_FROM = K;

                // The leg loses only one flange length, since the bend end stays untouched.
                r2_1A.EL_DX = (EL_INIT_1_LEN - K_INIT) * r2_1A.EL_REF_VX;
                r2_1A.EL_DY = (EL_INIT_1_LEN - K_INIT) * r2_1A.EL_REF_VY;
                r2_1A.EL_DZ = (EL_INIT_1_LEN - K_INIT) * r2_1A.EL_REF_VZ;

                // Second leg; its flange goes at its outer end, away from the bend node.
                CII_EL_TBL r2_1B = CII_EL_TBLs.First(r => r.EL_ID == r2_1.EL_ID2);

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r2_1B, R1);

                R1.EL_ID = N;
                // The flange segment runs from the new node to the leg's original end node.
                R1.EL_FROM = K;
                R1.EL_TO = r2_1B.EL_TO;
                R1.EL_RBAUX = B;

                R1.EL_DX = K_INIT * r2_1B.EL_REF_VX;
                R1.EL_DY = K_INIT * r2_1B.EL_REF_VY;
                R1.EL_DZ = K_INIT * r2_1B.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                R1.EL_BENDAUX = 0;

                // Anchored at the second leg's original end node, which has not been reassigned
                // yet.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r2_1B.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r2_1B.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r2_1B.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1B.EL_TO).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // The new node lies K_INIT back from the leg's outer end, against the direction.
                CII_COOR.COOR_X = R2.COOR_X - K_INIT * r2_1B.EL_REF_VX;
                CII_COOR.COOR_Y = R2.COOR_Y - K_INIT * r2_1B.EL_REF_VY;
                CII_COOR.COOR_Z = R2.COOR_Z - K_INIT * r2_1B.EL_REF_VZ;

                // The second leg keeps its start at the bend node and now ends at the new node.
                r2_1B.EL_TO = K;

                r2_1B.EL_DX = (EL_INIT_2_LEN - K_INIT) * r2_1B.EL_REF_VX;
                r2_1B.EL_DY = (EL_INIT_2_LEN - K_INIT) * r2_1B.EL_REF_VY;
                r2_1B.EL_DZ = (EL_INIT_2_LEN - K_INIT) * r2_1B.EL_REF_VZ;
            }  // end of Elbow

            // Reducers
            var r1s_REFL = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "REFL" || r.EL_REF_CLASS == "RCFL")
                           join r4 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r4.SOUR_COMP_NO into r4D
                           from r4 in r4D.DefaultIfEmpty()
                           join r5 in REF_MATL_TBLs on new { R1 = (r4 != null) ? r4.SOUR_FID : -1, R2 = (r4 != null) ? r4.SOUR_MATL_ID : -1 } equals new { R1 = r5.MATL_FID, R2 = r5.MATL_ID } into r5D
                           from r5 in r5D.DefaultIfEmpty()
                           select new
                           {
                               r1.EL_REF_FID,
                               r1.EL_ID,
                               r1.EL_LEN,
                               r1.EL_REF_PSIZE,
                               r1.EL_FROM,
                               r1.EL_TO,
                               r1.EL_REF_CLASS,
                               SOUR_PSIZEN = (r4 != null) ? r4.SOUR_PSIZEN : default,
                               SOUR_PSIZEN2 = (r4 != null) ? r4.SOUR_PSIZEN2 : default,
                               MATL_DESC = r5?.MATL_DESC
                           };

            // Reducer elements (REFL or RCFL) with optional source and material rows, using the
            // same (-1, -1) key rule as the pipe query; materialized before the loop adds
            // elements.
            var r1s_REFL_List = r1s_REFL.ToList();

            foreach (var r3_1 in r1s_REFL_List)
            {
                // Captured but not used further; this pass rebuilds the reducer's geometry from
                // node coordinates instead.
                double r3_INIT_LEN = r3_1.EL_LEN;
                double K_INIT_1 = 0.0;
                double K_INIT_2 = 0.0;

                rATI = 150;

                if (r3_1.MATL_DESC != null)
                {
                    var rating = 0;
                    GetRating(r3_1.MATL_DESC, ref rating);
                    if (rating > 0) rATI = rating;
                }

                CII_EL_TBL r3_1A = CII_EL_TBLs.First(r => r.EL_ID == r3_1.EL_ID);

                // Direction used for both flange segments. It may be replaced below by the
                // upstream neighbour's direction.
                Vector3D VEC = new Vector3D(r3_1A.EL_REF_VX, r3_1A.EL_REF_VY, r3_1A.EL_REF_VZ);

                // A Y component that is strictly between 0 and 0.2 or between 0.8 and 1.0 counts
                // as nearly horizontal or nearly vertical; exact 0 or 1 keeps the reducer's own
                // vector.
                if ((VEC.Y.Abs() > 0.0 && VEC.Y.Abs() < 0.2) || (VEC.Y.Abs() > 0.8 && VEC.Y.Abs() < 1.0))
                {
                    // Upstream neighbour is the first element ending at the reducer's start node.
                    CII_EL_TBL R_ADJ = CII_EL_TBLs.Where(r => r.EL_TO == r3_1.EL_FROM).FirstOrDefault();
                    if (R_ADJ != null)
                    {
                        // The neighbour's direction is taken if it is within about 25° of the
                        // reducer's (dot > 0.9), or its reverse if opposite (dot < -0.9);
                        // otherwise VEC stays. Example: dot 0.95 → the neighbour's vector is used.
                        if (R_ADJ.EL_REF_VX * VEC.X + R_ADJ.EL_REF_VY * VEC.Y + R_ADJ.EL_REF_VZ * VEC.Z > 0.9)
                            VEC = new Vector3D(R_ADJ.EL_REF_VX, R_ADJ.EL_REF_VY, R_ADJ.EL_REF_VZ);
                        else if (R_ADJ.EL_REF_VX * VEC.X + R_ADJ.EL_REF_VY * VEC.Y + R_ADJ.EL_REF_VZ * VEC.Z < -0.9)
                            VEC = new Vector3D(-R_ADJ.EL_REF_VX, -R_ADJ.EL_REF_VY, -R_ADJ.EL_REF_VZ);
                    }
                }

                // The inlet flange length comes from the source's first size.
                var r3_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                               where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r3_1.SOUR_PSIZEN && r2.RB_RATI == rATI
                               select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r3_avec != null)
                {
                    K_INIT_1 = unit * r3_avec.RB_REF2.Value;
                }
                else
                {
                    K_INIT_1 = unit * 10.0;
                }

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r3_1A, R1);

                R1.EL_ID = N;
                // The inlet flange runs from the reducer's original start node to the new node.
                R1.EL_FROM = r3_1A.EL_FROM;
                R1.EL_TO = K;
                R1.EL_RBAUX = B;

                // The offsets use VEC, which may be the neighbour's direction rather than the
                // reducer's own.
                R1.EL_DX = K_INIT_1 * VEC.X;
                R1.EL_DY = K_INIT_1 * VEC.Y;
                R1.EL_DZ = K_INIT_1 * VEC.Z;

                R1.EL_REF_RBL = K_INIT_1;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                // Reducer linkage is cleared so that the flange segment is a plain element.
                R1.EL_REDAUX = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r3_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT_1,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r3_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLOP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                // Base position is the reducer's original start node.
                CII_COOR_TBL R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_FROM).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                CII_COOR.COOR_X = R2.COOR_X + K_INIT_1 * VEC.X;
                CII_COOR.COOR_Y = R2.COOR_Y + K_INIT_1 * VEC.Y;
                CII_COOR.COOR_Z = R2.COOR_Z + K_INIT_1 * VEC.Z;
                CII_COOR.COOR_REF_PSIZEN = r3_1.SOUR_PSIZEN;

                // The reducer now starts at the new inlet node.
                r3_1A.EL_FROM = K;

                // The second source size is converted into the size-string format used for the
                // outlet flange.
                string pSIZE2 = r3_1.SOUR_PSIZEN2.ToString().PSize();

                // The outlet flange length is looked up with the second size, which can differ
                // from the inlet.
                r3_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                           where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == pSIZE2.ToDouble() && r2.RB_RATI == rATI
                           select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r3_avec != null)
                {
                    K_INIT_2 = unit * r3_avec.RB_REF2.Value;
                }
                else
                {
                    K_INIT_2 = unit * 10.0;
                }

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r3_1A, R1);

                R1.EL_ID = N;
                // The outlet flange runs from the new node to the reducer's original end node.
                R1.EL_FROM = K;
                R1.EL_TO = r3_1A.EL_TO;
                R1.EL_RBAUX = B;

                // Same direction VEC is used for the outlet flange segment.
                R1.EL_DX = K_INIT_2 * VEC.X;
                R1.EL_DY = K_INIT_2 * VEC.Y;
                R1.EL_DZ = K_INIT_2 * VEC.Z;

                R1.EL_REF_RBL = K_INIT_2;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                // The outlet flange copied the inlet-size properties, so its size and OD are
                // replaced by the outlet size in the model's length unit.
                R1.EL_REF_PSIZE = pSIZE2;
                R1.EL_OD = pSIZE2.PSize_NPS().OD(EL_PRITERO.UNIT_L).ToDouble();
                R1.EL_REDAUX = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = r3_1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT_2,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = pSIZE2,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLOP ON FLANGE, ADDEd BY S-GEN#"
                });

                // Base position is the reducer's original end node, still held in EL_TO.
                R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_TO).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // The outlet node lies K_INIT_2 back from the end node along VEC.
                CII_COOR.COOR_X = R2.COOR_X - K_INIT_2 * VEC.X;
                CII_COOR.COOR_Y = R2.COOR_Y - K_INIT_2 * VEC.Y;
                CII_COOR.COOR_Z = R2.COOR_Z - K_INIT_2 * VEC.Z;
                // The outlet node carries the second (outlet) size.
                CII_COOR.COOR_REF_PSIZEN = r3_1.SOUR_PSIZEN2;

                // The reducer now ends at the new outlet node.
                r3_1A.EL_TO = K;

                // The deltas are rebuilt from the two new node coordinates, because VEC and two
                // different flange lengths may no longer match the old vector times a shortened
                // length. First throws if either node has no coordinate row.
                var DXYZ = (from r1 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_FROM)
                            from r2 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_TO)
                            select new { DX = r2.COOR_X - r1.COOR_X, DY = r2.COOR_Y - r1.COOR_Y, DZ = r2.COOR_Z - r1.COOR_Z }).First();

                r3_1A.EL_DX = DXYZ.DX;
                r3_1A.EL_DY = DXYZ.DY;
                r3_1A.EL_DZ = DXYZ.DZ;

                // The unit direction is recomputed from the new deltas and rounded to three
                // decimals. Example: delta (0, 0, 280) → (0, 0, 1).
                Vector3D VEC_N = new Vector3D(DXYZ.DX, DXYZ.DY, DXYZ.DZ);
                VEC_N.Normalize();

                r3_1A.EL_REF_VX = VEC_N.X.Round(3);
                r3_1A.EL_REF_VY = VEC_N.Y.Round(3);
                r3_1A.EL_REF_VZ = VEC_N.Z.Round(3);
            } // end of Reducer

            // Tee legs: source rows 45 (with material), 46 and 47 of one TEFL component, each
            // matched to the TEFL element whose two nodes equal that row's two nodes in either
            // order. The material is looked up through leg A's component number.
            var r1s_REFL_TE = from r1A in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_MATL_ID > 0 && r.SOUR_CATEN == 45)
                              join r1B in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_CATEN == 46) on r1A.SOUR_COMP_NO equals r1B.SOUR_COMP_NO
                              join r1C in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_CATEN == 47) on r1A.SOUR_COMP_NO equals r1C.SOUR_COMP_NO
                              join r2A in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1A.SOUR_COMP_NO equals r2A.EL_REF_COMP_NO.Value
                              join r2B in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1B.SOUR_COMP_NO equals r2B.EL_REF_COMP_NO.Value
                              join r2C in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1C.SOUR_COMP_NO equals r2C.EL_REF_COMP_NO.Value
                              join r4 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r2A.EL_REF_COMP_NO equals r4.SOUR_COMP_NO into r4D
                              from r4 in r4D.DefaultIfEmpty()
                              join r5 in REF_MATL_TBLs on new { R1 = (r4 != null) ? r4.SOUR_FID : -1, R2 = (r4 != null) ? r4.SOUR_MATL_ID : -1 } equals new { R1 = r5.MATL_FID, R2 = r5.MATL_ID } into r5D
                              from r5 in r5D.DefaultIfEmpty()
                              where ((r1A.SOUR_NODE == r2A.EL_FROM && r1A.SOUR_NODE2 == r2A.EL_TO) ||
                                     (r1A.SOUR_NODE == r2A.EL_TO && r1A.SOUR_NODE2 == r2A.EL_FROM)) &&
                                    ((r1B.SOUR_NODE == r2B.EL_FROM && r1B.SOUR_NODE2 == r2B.EL_TO) ||
                                     (r1B.SOUR_NODE == r2B.EL_TO && r1B.SOUR_NODE2 == r2B.EL_FROM)) &&
                                    ((r1C.SOUR_NODE == r2C.EL_FROM && r1C.SOUR_NODE2 == r2C.EL_TO) ||
                                     (r1C.SOUR_NODE == r2C.EL_TO && r1C.SOUR_NODE2 == r2C.EL_FROM))
                              select new
                              {
                                  // NODE_TEE is the second node of the leg A source row, taken as
                                  // the common centre node of all three legs.
                                  r2A.EL_REF_FID,
                                  NODE_TEE = r1A.SOUR_NODE2,
                                  EL_ID_A = r2A.EL_ID,
                                  EL_LEN_A = r2A.EL_LEN,
                                  EL_REF_PSIZE_A = r2A.EL_REF_PSIZE,
                                  EL_FROM_A = r2A.EL_FROM,
                                  EL_TO_A = r2A.EL_TO,
                                  EL_ID_B = r2B.EL_ID,
                                  EL_LEN_B = r2B.EL_LEN,
                                  EL_REF_PSIZE_B = r2B.EL_REF_PSIZE,
                                  EL_FROM_B = r2B.EL_FROM,
                                  EL_TO_B = r2B.EL_TO,
                                  EL_ID_C = r2C.EL_ID,
                                  EL_LEN_C = r2C.EL_LEN,
                                  EL_REF_PSIZE_C = r2C.EL_REF_PSIZE,
                                  EL_FROM_C = r2C.EL_FROM,
                                  EL_TO_C = r2C.EL_TO,
                                  PSIZEN_A = r1A.SOUR_PSIZEN,
                                  PSIZEN_B = r1B.SOUR_PSIZEN,
                                  PSIZEN_C = r1C.SOUR_PSIZEN,
                                  MATL_DESC = r5?.MATL_DESC
                              };

            // Snapshot before the loop adds elements.
            var r1s_REFL_TE_List = r1s_REFL_TE.ToList();

            // Each leg gets a flange at its end away from the tee node; the tee end is left
            // unchanged.
            foreach (var r4_1 in r1s_REFL_TE_List)
            {
                // Value throws if the source row has no second node.
                int NODE_TEE = r4_1.NODE_TEE.Value;

                // Lengths of the two run legs (A, B) and the branch leg (C), captured before any
                // changes.
                double EL_INIT_1_LEN = r4_1.EL_LEN_A;
                double EL_INIT_2_LEN = r4_1.EL_LEN_B;
                double EL_INIT_UP_LEN = r4_1.EL_LEN_C;

                rATI = 150;

                if (r4_1.MATL_DESC != null)
                {
                    var rating = 0;
                    GetRating(r4_1.MATL_DESC, ref rating);
                    if (rating > 0) rATI = rating;
                }

                // Leg A's flange length comes from leg A's source size.
                var r4_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                               where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r4_1.PSIZEN_A && r2.RB_RATI == rATI
                               select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r4_avec != null)
                {
                    K_INIT = unit * r4_avec.RB_REF2.Value;
                    // Here a flange as long as the leg falls back to the minimum, rather than to a
                    // third of the length as in the pipe pass.
                    if (K_INIT >= EL_INIT_1_LEN) K_INIT = unit * 10.0;
                }
                else
                {
                    K_INIT = unit * 10.0;
                }

                // Live element for leg A, reshaped below.
                CII_EL_TBL r4_1A = CII_EL_TBLs.First(r => r.EL_ID == r4_1.EL_ID_A);

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r4_1A, R1);

                R1.EL_ID = N;

                // If the leg starts at the tee, its far end is EL_TO, so the flange segment runs
                // from the new node to that end; otherwise it runs from the leg's far start node
                // to the new node.
                if (r4_1A.EL_FROM == NODE_TEE)
                {
                    R1.EL_FROM = K;
                    R1.EL_TO = r4_1A.EL_TO;
                }
                else
                {
                    R1.EL_FROM = r4_1A.EL_FROM;
                    R1.EL_TO = K;
                }

                R1.EL_RBAUX = B;

                // Offsets follow the leg's stored direction whichever end the flange is on.
                R1.EL_DX = K_INIT * r4_1A.EL_REF_VX;
                R1.EL_DY = K_INIT * r4_1A.EL_REF_VY;
                R1.EL_DZ = K_INIT * r4_1A.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                R1.EL_BENDAUX = 0;
                // Bend and intersection linkage are cleared so that the flange segment is not
                // treated as part of the tee.
                R1.EL_INTERSAUX = 0;

                // Anchored at the leg's far end: EL_TO when the leg starts at the tee, otherwise
                // EL_FROM.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r4_1A.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = (r4_1A.EL_FROM == NODE_TEE) ? r4_1A.EL_TO : r4_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r4_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();

                // Positions are measured from the tee node, so the new node lies at leg length
                // minus flange along the leg.
                CII_COOR_TBL R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // If the leg starts at the tee, the node lies along the direction; otherwise it
                // lies against it. Example: leg 300 from the tee, flange 40 → node at tee + 260·v.
                if (r4_1A.EL_FROM == NODE_TEE)
                {
                    CII_COOR.COOR_X = R2.COOR_X + (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y + (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z + (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VZ;
                }
                else
                {
                    CII_COOR.COOR_X = R2.COOR_X - (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y - (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z - (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VZ;
                }

                CII_COOR.COOR_REF_PSIZEN = r4_1.PSIZEN_A;

                // The far endpoint is moved to the new node, so the leg runs from the tee to the
                // flange.
                if (r4_1A.EL_FROM == NODE_TEE)
                {
                    r4_1A.EL_TO = K;
                }
                else
                {
                    r4_1A.EL_FROM = K;
                }

                // Leg A keeps length minus one flange, with its direction unchanged.
                r4_1A.EL_DX = (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VX;
                r4_1A.EL_DY = (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VY;
                r4_1A.EL_DZ = (EL_INIT_1_LEN - K_INIT) * r4_1A.EL_REF_VZ;

                // The same steps are repeated for leg B with its own size; K_INIT is recomputed,
                // so leg A's length is not reused.
                r4_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                           where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r4_1.PSIZEN_B && r2.RB_RATI == rATI
                           select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r4_avec != null)
                {
                    K_INIT = unit * r4_avec.RB_REF2.Value;
                    if (K_INIT >= EL_INIT_2_LEN) K_INIT = unit * 10.0;
                }
                else
                {
                    K_INIT = unit * 10.0;
                }

                // Live element for leg B.
                CII_EL_TBL r4_1B = CII_EL_TBLs.First(r => r.EL_ID == r4_1.EL_ID_B);

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r4_1B, R1);

                R1.EL_ID = N;

                // Same orientation rule as leg A: the flange goes at the end that is not the tee
                // node.
                if (r4_1B.EL_FROM == NODE_TEE)
                {
                    R1.EL_FROM = K;
                    R1.EL_TO = r4_1B.EL_TO;
                }
                else
                {
                    R1.EL_FROM = r4_1B.EL_FROM;
                    R1.EL_TO = K;
                }

                R1.EL_RBAUX = B;

                R1.EL_DX = K_INIT * r4_1B.EL_REF_VX;
                R1.EL_DY = K_INIT * r4_1B.EL_REF_VY;
                R1.EL_DZ = K_INIT * r4_1B.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                R1.EL_BENDAUX = 0;
                R1.EL_INTERSAUX = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r4_1B.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = (r4_1B.EL_FROM == NODE_TEE) ? r4_1B.EL_TO : r4_1B.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r4_1B.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // The new node is measured from the tee node, with the sign chosen by which end of
                // leg B touches the tee.
                if (r4_1B.EL_FROM == NODE_TEE)
                {
                    CII_COOR.COOR_X = R2.COOR_X + (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y + (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z + (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VZ;
                }
                else
                {
                    CII_COOR.COOR_X = R2.COOR_X - (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y - (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z - (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VZ;
                }

                CII_COOR.COOR_REF_PSIZEN = r4_1.PSIZEN_B;

                // Leg B's far end is replaced by the new node.
                if (r4_1B.EL_FROM == NODE_TEE)
                {
                    r4_1B.EL_TO = K;
                }
                else
                {
                    r4_1B.EL_FROM = K;
                }

                // Leg B is shortened by its own flange length.
                r4_1B.EL_DX = (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VX;
                r4_1B.EL_DY = (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VY;
                r4_1B.EL_DZ = (EL_INIT_2_LEN - K_INIT) * r4_1B.EL_REF_VZ;

                // The branch leg C uses its own size, which for a reducing tee can differ from the
                // run.
                r4_avec = (from r2 in LIB_RB_TBL.DB_RB_TBLs
                           where r2.RB_TAG == "FLG" && r2.RB_CATE == "LINED" && r2.RB_REF1 == r4_1.PSIZEN_C && r2.RB_RATI == rATI
                           select new { r2.RB_REF1, r2.RB_REF2 }).FirstOrDefault();

                if (r4_avec != null)
                {
                    K_INIT = unit * r4_avec.RB_REF2.Value;
                    if (K_INIT >= EL_INIT_UP_LEN) K_INIT = unit * 10.0;
                }
                else
                {
                    K_INIT = unit * 10.0;
                }

                // Live element for the branch leg.
                CII_EL_TBL r4_1C = CII_EL_TBLs.First(r => r.EL_ID == r4_1.EL_ID_C);

                N++; B++; K += 10; M = M - 1;
                CII_EL_TBLs.Add(new CII_EL_TBL());

                R1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r4_1C, R1);

                R1.EL_ID = N;
                R1.EL_RBAUX = B;

                R1.EL_FROM = K;

                // The final endpoints follow the same rule as the other legs: the flange takes the
                // end that is not the tee node.
                if (r4_1C.EL_FROM == NODE_TEE)
                {
                    R1.EL_FROM = K;
                    R1.EL_TO = r4_1C.EL_TO;
                }
                else
                {
                    R1.EL_FROM = r4_1C.EL_FROM;
                    R1.EL_TO = K;
                }

                R1.EL_RBAUX = B;

                R1.EL_DX = K_INIT * r4_1C.EL_REF_VX;
                R1.EL_DY = K_INIT * r4_1C.EL_REF_VY;
                R1.EL_DZ = K_INIT * r4_1C.EL_REF_VZ;

                R1.EL_REF_RBL = K_INIT;
                R1.EL_REF_CLASS = "FLSO";
                R1.EL_REF_COMP_NO = M;
                R1.EL_BENDAUX = 0;
                R1.EL_INTERSAUX = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r4_1C.EL_REF_FID,
                    RIGI_ID = B,
                    RIGI_REF_NODE = (r4_1C.EL_FROM == NODE_TEE) ? r4_1C.EL_TO : r4_1C.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = K_INIT,
                    RIGI_REF_RATI = rATI,
                    RIGI_REF_PSIZE = r4_1C.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = M,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDEd BY S-GEN#"
                });

                R1 = CII_EL_TBLs.Last();
                R2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First(); //just for link

                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = K, COOR_FID = R2.COOR_FID });

                CII_COOR = CII_COOR_TBLs.Last();
                // The branch node lies at branch length minus flange from the tee node, on the far
                // side.
                if (r4_1C.EL_FROM == NODE_TEE)
                {
                    CII_COOR.COOR_X = R2.COOR_X + (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y + (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z + (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VZ;
                }
                else
                {
                    CII_COOR.COOR_X = R2.COOR_X - (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VX;
                    CII_COOR.COOR_Y = R2.COOR_Y - (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VY;
                    CII_COOR.COOR_Z = R2.COOR_Z - (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VZ;
                }

                CII_COOR.COOR_REF_PSIZEN = r4_1.PSIZEN_C;

                // The branch leg's far end now points to the new node.
                if (r4_1C.EL_FROM == NODE_TEE)
                {
                    r4_1C.EL_TO = K;
                }
                else
                {
                    r4_1C.EL_FROM = K;
                }

                // The branch keeps its direction and loses one flange length.
                r4_1C.EL_DX = (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VX;
                r4_1C.EL_DY = (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VY;
                r4_1C.EL_DZ = (EL_INIT_UP_LEN - K_INIT) * r4_1C.EL_REF_VZ;
            } // end of Tee
        }
    }
}

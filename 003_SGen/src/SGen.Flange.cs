/*
 * Splits selected pipe elements so that each flange end becomes a short rigid element of class
 * FLSO. Four passes handle SLIP elements, pairs of BEFL elements meeting at a bend, REFL and RCFL
 * elements, and three-leg TEFL components. Each pass works the same way for every match: it reads
 * a rating from the material description (default 150) and takes the rigid length from the rating
 * table. It then appends an element row, a rigid record paired with it through a shared auxn
 * value, and a coordinate row for a new node, and reconnects and shortens the original element.
 * The counters elID, auxn, MaxSourceNode and comp are seeded once and advanced together across all
 * passes, so every added row gets unique numbers.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace S_Gen {
    /// <summary>
    /// Interaction logic for SGen.xaml
    /// </summary>
    public partial class SGen {

        /// <summary>
        /// Works only by side effect on CII_EL_TBLs, CII_RIGID_TBLs, CII_COOR_TBLs and
        /// CII_BEND_TBLs, and reads SOURCE_TBLs, REF_MATL_TBLs and LIB_RB_TBL.DB_RB_TBLs as
        /// lookups. The split elements keep their SLIP, BEFL, REFL, RCFL or TEFL class, so a second
        /// call would split them again.
        /// </summary>
        void ProcessforLinedPiping_IDF() {

            // Scale applied to every rigid length below, both to the RB_REF2 value from the rating
            // table and to the fallback 10.0. It is 1.0 for every unit other than inch.
            double dISconv = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.03937007874015748 : 1.0;

            // Default rating used when a material has no description or GetRating leaves the value
            // at zero or below.
            int ratio = 150;

            // Highest existing element ID; each added row takes the next value, so new IDs never
            // collide with existing ones. Max throws on an empty table, so at least one element
            // row is required.
            int elID = CII_EL_TBLs.Max(r => r.EL_ID);

            // Highest existing EL_RBAUX. Each added rigid takes the next value and uses it both as
            // its element's EL_RBAUX and as the RIGI_ID of its rigid record, which is how an added
            // element and its record are paired.
            int auxn = CII_EL_TBLs.Max(r => r.EL_RBAUX);


            // Each added rigid decrements comp before using it as EL_REF_COMP_NO and
            // RIGI_REF_COMP_NO, so added components get numbers counting down from this start
            // value.
            int comp = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count()) == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value);
            // Highest node number in either node column of SOURCE_TBLs. Each new node is placed 10
            // above the previous one, so with a maximum of 1200 the first added node is 1210 and
            // the next is 1220, continuing across all four passes. Each Max throws if no source
            // row has that column set.
            int MaxSourceNode = Math.Max(SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue).Max(r => r.SOUR_NODE.Value), SOURCE_TBLs.Where(r => r.SOUR_NODE2.HasValue).Max(r => r.SOUR_NODE2.Value));
            List<int> NodesFlange = SOURCE_TBLs.Where(r => r.SOUR_CATEN == 105).Where(r => r.SOUR_NODE.HasValue).Select(r => r.SOUR_NODE.Value).Union(SOURCE_TBLs.Where(r => r.SOUR_CATEN == 105).Where(r => r.SOUR_NODE2.HasValue).Select(r => r.SOUR_NODE2.Value)).ToList();

            CII_EL_TBL r1row;

            // Left join of every SLIP element to source rows with a positive material ID on the
            // component number. r2 is null for an element with no such row, and an element
            // matching several rows appears once per row.
            var SlipFlang = from r1 in CII_EL_TBLs
                                .Where(r => r.EL_REF_CLASS == "SLIP")
                            join r2 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r2.SOUR_COMP_NO into r2D
                            from r2 in r2D.DefaultIfEmpty()
                            select new { r1, r2 };

            // Adds the material description. When r2 is null the key falls back to -1/-1 so the
            // join still runs, and an element with no matching material row gets a null MATL_DESC
            // and keeps the default rating. Only plain values are projected, read from the rows
            // when the query is enumerated.
            var SlipFlangwithREFMATL = from a in SlipFlang
                                       join r3 in REF_MATL_TBLs on new { FID = a.r2 != null ? a.r2.SOUR_FID : -1, MID = a.r2 != null ? a.r2.SOUR_MATL_ID : -1 } equals new { FID = r3.MATL_FID, MID = r3.MATL_ID } into r3D
                                       from r3 in r3D.DefaultIfEmpty()
                                       select new { a.r1.EL_REF_FID, EL_ID = a.r1.EL_ID, EL_LEN = a.r1.EL_LEN, SOUR_PSIZEN = a.r2 != null ? a.r2.SOUR_PSIZEN : 0, MATL_DESC = r3?.MATL_DESC };


            // ToList takes the matches before the loop appends rows to CII_EL_TBLs, so the added
            // rows are never visited and the table is not enumerated while it grows.
            foreach (var r1 in SlipFlangwithREFMATL.ToList()) {

                // The projection holds copied values, so the live element row is fetched again by
                // ID. All later edits go to r1A itself.
                var r1A = CII_EL_TBLs.Where(r => r.EL_ID == r1.EL_ID).First();

                #region Fixing RBAUX element from SLIP on flange row with unwaele ELEMENT_LENGTH Value
                //***************************************************************************************************************/
                //Slip on flange row : Fixing RBAUX element from with unwaele ELEMENT_LENGTH Value                              //
                //***************************************************************************************************************/
                double pipeLength = r1.EL_LEN;
                // Reset for each element so a rating found for the previous element does not carry
                // over.
                ratio = 150;
                // GetRating receives the description and writes a rating into rData; only a
                // positive result replaces 150.
                if (r1.MATL_DESC != null) {
                    int rData = 0;
                    GetRating(r1.MATL_DESC, ref rData);
                    if (rData > 0)
                        ratio = rData;
                }

                // Takes the first rating-table row whose RB_RATI equals the rating and uses its
                // RB_REF2 as the rigid length. If no row matches, a fixed 10.0 is used instead;
                // both values are scaled by dISconv. A matching row must have RB_REF2 set, because
                // .Value is read.
                var rbDims = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();

                double raigidlength = 0.0;
                if (rbDims != null)  {
                    raigidlength = dISconv * rbDims.diameter.Value;
                }
                else {
                    raigidlength = dISconv * 10.0;
                }

                // One rigid goes at each end, and they must leave pipe between them. If the two
                // would take the whole element or more, each is cut to a third of its length. For
                // example, a 50-long element with a rigid of 30 (60 ≥ 50) gets two rigids of
                // 16.667 with 16.667 of pipe between.
                if(raigidlength * 2.0 >= pipeLength) {
                    raigidlength = pipeLength / 3.0; 
                }

                // Set the value r1 : row1 for SLIP on flange :                               //
                elID = elID + 1;
                // The four counters advance together for each added rigid: a new element ID, a new
                // RBAUX/RIGI_ID, a node 10 above the last one, and a component number one lower.
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;


                // The new row is reached through Last, which relies on Add appending at the end of
                // the collection.
                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                // CopyFieldValues seeds the new row from the original element. The assignments
                // that follow override the ID, nodes, deltas, rigid length and class, and every
                // other field keeps its copied value.
                CII_EL_TBL.CopyFieldValues(r1A, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = r1A.EL_FROM;
                // The first rigid runs from the element's original start node to the new node,
                // covering raigidlength along the element direction EL_REF_VX/VY/VZ.
                r1row.EL_TO = MaxSourceNode;
                r1row.EL_RBAUX = auxn;
                r1row.EL_DX = raigidlength * r1A.EL_REF_VX;
                r1row.EL_DY = raigidlength * r1A.EL_REF_VY;
                r1row.EL_DZ = raigidlength * r1A.EL_REF_VZ;
                r1row.EL_REF_RBL = raigidlength;
                // The FLSO class marks the added rigids, which keeps them out of the
                // class-filtered queries of the later passes.
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                r1row.EL_REF_BRAN = 0;

             

                // The rigid record's RIGI_ID matches the new row's EL_RBAUX. RIGI_REF_NODE reads
                // r1A.EL_FROM before r1A is reconnected below, so it names the original start
                // node.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL(){
                    RIGI_FID = r1.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });

                // Set the value r2 : row2 for SLIP on flange :                               //
                r1row = CII_EL_TBLs.Last();
                // Coordinate of the original start node; First throws if that node has no
                // coordinate row. The new node sits raigidlength from it along the element
                // direction, so a start at (0,0,0) with direction (1,0,0) and a rigid of 10 gives
                // (10,0,0).
                var Coor1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1A.EL_FROM).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor1.COOR_FID });

                var idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor1.COOR_X + raigidlength * r1A.EL_REF_VX;
                idxCoor.COOR_Y = Coor1.COOR_Y + raigidlength * r1A.EL_REF_VY;
                idxCoor.COOR_Z = Coor1.COOR_Z + raigidlength * r1A.EL_REF_VZ;

                // The new node takes the joined source row's size number, or 0 when no source row
                // was joined.
                idxCoor.COOR_REF_PSIZEN = r1.SOUR_PSIZEN;

                // The original element now starts at the new node, so the chain reads: old start,
                // rigid, new node, pipe.
                r1A.EL_FROM = MaxSourceNode;

             
                #endregion

                #region Fixing RBAUX element from SLIP on flange row with unwaele ELEMENT_LENGTH Value

                //***************************************************************************************************************/
                //Slip on flange row2 : Fixing RBAUX element from with unwaele ELEMENT_LENGTH Value                              //
                //***************************************************************************************************************/


                // Set the value r3 : row1 for SLIP on flange :                               //
                elID = elID + 1;
                // Second rigid at the other end: the counters step again, and a new row runs from
                // a second new node to the element's original end node.
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;


                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                // Copied again from r1A, whose start has already moved, so the explicit EL_FROM
                // and EL_TO that follow are what place this row.
                CII_EL_TBL.CopyFieldValues(r1A, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = MaxSourceNode;
                r1row.EL_TO = r1A.EL_TO;
                r1row.EL_RBAUX = auxn;
                r1row.EL_DX = raigidlength * r1A.EL_REF_VX;
                r1row.EL_DY = raigidlength * r1A.EL_REF_VY;
                r1row.EL_DZ = raigidlength * r1A.EL_REF_VZ;
                r1row.EL_REF_RBL = raigidlength;
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                r1row.EL_REF_BRAN = 0;

                // RIGI_REF_NODE reads r1A.EL_TO, which is still the original end node here.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r1.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });


                // Set the value r4 : row2 for SLIP on flange :                               //
                r1row = CII_EL_TBLs.Last();
                // The second new node is set back from the original end node, against the
                // direction. An end at (100,0,0) with direction (1,0,0) and a rigid of 10 gives
                // (90,0,0).
                var Coor2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1A.EL_TO).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor2.COOR_FID });

                idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor2.COOR_X - raigidlength * r1A.EL_REF_VX;
                idxCoor.COOR_Y = Coor2.COOR_Y - raigidlength * r1A.EL_REF_VY;
                idxCoor.COOR_Z = Coor2.COOR_Z - raigidlength * r1A.EL_REF_VZ;

                // Reconnecting the end and shortening the delta leaves only pipe between the two
                // new nodes: a 100-long element with rigids of 10 keeps 80 along its direction.
                // pipeLength comes from the snapshot, and EL_LEN itself is not changed.
                r1A.EL_TO = MaxSourceNode;
                r1A.EL_DX = (pipeLength - 2.0 * raigidlength) * r1A.EL_REF_VX;
                r1A.EL_DY = (pipeLength - 2.0 * raigidlength) * r1A.EL_REF_VY;
                r1A.EL_DZ = (pipeLength - 2.0 * raigidlength) * r1A.EL_REF_VZ;



                #endregion

            }

            #region Fixing RBAUX element for flange row with unwaele ELEMENT_LENGTH Value - BEFL with BENT Tee

            //***************************************************************************************************************/
            //Slip on flange BENT Tee : Fixing RBAUX element from with unwaele ELEMENT_LENGTH Value                              //
            //***************************************************************************************************************/

            var bebendFlang = from r1 in CII_EL_TBLs
                                .Where(r => r.EL_REF_CLASS == "BEFL")
                              join bend1 in CII_EL_TBLs
                                .Where(r => r.EL_REF_CLASS == "BEFL")
                                on r1.EL_TO equals bend1.EL_FROM
                              join bend in CII_BEND_TBLs
                                on r1.EL_TO equals bend.BEND_REF_NODE
                              join r2D in SOURCE_TBLs.Where(r => r.SOUR_CATEN == 30 && r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r2D.SOUR_COMP_NO
                              select new { r1, bend1, bend, r2D };

            // The query above pairs each BEFL element with a second BEFL element that starts where
            // the first ends, where that shared node is a bend's reference node and the first
            // element has a category-30 source row with a positive material ID. These are inner
            // joins, so a pair missing any partner is skipped. The material join below is a left
            // join, so an unknown material keeps the default rating.
            var bebendFlanRefwithMATL = from a in bebendFlang
                                        join r3 in REF_MATL_TBLs on new { FID = a.r2D.SOUR_FID, MID = a.r2D.SOUR_MATL_ID } equals new { FID = r3.MATL_FID, MID = r3.MATL_ID } into r3D
                                        from r3 in r3D.DefaultIfEmpty()
                                        select new { a.r1.EL_REF_FID, EL_ID = a.r1.EL_ID, EL_LEN1 = a.r1.EL_LEN, EL_REF_PSIZE = a.r1.EL_REF_PSIZE, NODE_FROM = a.r1.EL_FROM, NODE_MID = a.r1.EL_TO, EL2_ID = a.bend1.EL_ID, EL_LEN2 = a.bend1.EL_LEN, EL2_REF_PSIZE = a.bend1.EL_REF_PSIZE, NODE2_FROM = a.bend1.EL_FROM, NODE_TO = a.bend1.EL_TO, BEND_ID = a.bend.BEND_ID, BEND_R = a.bend.BEND_R, BEND_DEG = a.bend.BEND_DEG, SOUR_PSIZEN = a.r2D.SOUR_PSIZEN, MATL_DESC = r3?.MATL_DESC };

            foreach (var r2_1 in bebendFlanRefwithMATL.ToList())
            {

                // EL_LEN1 and EL_LEN2 are the lengths of the legs before and after the bend. The
                // rigids go on the outer ends, away from the bend.
                double pipeLength = r2_1.EL_LEN1;
                double pipeLength2 = r2_1.EL_LEN2;
                double raigidlength = 0.0;
                double bengradius = r2_1.BEND_R;
                double bendangel = r2_1.BEND_DEG;
                double faceToFaceDimensions_of_Fitting = 0.0;

                // Reset for each pair, as in the SLIP pass.
                ratio = 150;
                if (r2_1.MATL_DESC != null) {
                    int rData = 0;
                    GetRating(r2_1.MATL_DESC, ref rData);
                    if (rData > 0)
                        ratio = rData;
                }

                var rbDims = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();

                if (rbDims != null)
                {
                    raigidlength = dISconv * rbDims.diameter.Value;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }


                //  bend pipe tan(angel/2.0)*radius

                if (bendangel > 100.0)
                {
                    // Tangent length of the bend: radius times the tangent of half the angle,
                    // using the supplement for angles above 100. A radius of 150 at 90 degrees
                    // gives 150 × tan 45° = 150, and at 135 degrees gives 150 × tan 22.5° ≈ 62.1.
                    faceToFaceDimensions_of_Fitting = bengradius * Math.Tan((180 - bendangel) / 2 * Math.PI / 180);
                }
                else
                {
                    faceToFaceDimensions_of_Fitting = bengradius * Math.Tan((bendangel / 2) * Math.PI / 180);
                }

                // Each leg, less its rigid, must still hold the bend tangent. If either leg does
                // not, the rigid drops to the fallback 10 × dISconv; if a leg is still too short,
                // the bend radius is reduced instead.
                if ((pipeLength - raigidlength) < faceToFaceDimensions_of_Fitting || (pipeLength2 - raigidlength) < faceToFaceDimensions_of_Fitting)
                {
                    raigidlength = dISconv * 10.0;
                    if ((pipeLength - raigidlength) < faceToFaceDimensions_of_Fitting || (pipeLength2 - raigidlength) < faceToFaceDimensions_of_Fitting)
                    {
                        // If no bend row has this BEND_ID, the radius is left unchanged.
                        var fbends = CII_BEND_TBLs.Where(r => r.BEND_ID == r2_1.BEND_ID).FirstOrDefault();
                        if (fbends != null)
                        {
                            fbends.BEND_R = Math.Min(pipeLength - raigidlength, (pipeLength2 - raigidlength));
                            if (bendangel > 100.0)
                            {
                                // The new radius makes the tangent equal to the shorter leg less
                                // the rigid. Legs of 100 and 80 with a rigid of 10 at 90 degrees
                                // give 70 / tan 45° = 70. Only the bend row is changed; the local
                                // bengradius keeps its old value.
                                fbends.BEND_R = Math.Min(pipeLength - raigidlength, (pipeLength2 - raigidlength)) / Math.Tan((180 - bendangel) / 2 * Math.PI / 180);
                            }
                            else
                            {
                                fbends.BEND_R = Math.Min(pipeLength - raigidlength, (pipeLength2 - raigidlength)) / Math.Tan((bendangel / 2) * Math.PI / 180);
                            }

                        }
                    }

                }


                // Set the value r1 : row1  :                                               //
                var r2_1A = CII_EL_TBLs.Where(r => r.EL_ID == r2_1.EL_ID).First();

                // First leg: the rigid goes at its start, from the original start node to a new
                // node, following the same steps as in the SLIP pass.
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;


                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r2_1A, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = r2_1A.EL_FROM;
                r1row.EL_TO = MaxSourceNode;
                r1row.EL_RBAUX = auxn;
                r1row.EL_DX = raigidlength * r2_1A.EL_REF_VX;
                r1row.EL_DY = raigidlength * r2_1A.EL_REF_VY;
                r1row.EL_DZ = raigidlength * r2_1A.EL_REF_VZ;
                r1row.EL_REF_RBL = raigidlength;
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                // EL_BENDAUX is zeroed on the rigid row, so the bend value copied from the leg
                // stays only on the leg.
                r1row.EL_BENDAUX = 0;
                r1row.EL_REF_BRAN = 0;

                #region Add Flange Datas
                // Rigid record for the first leg's original start node, read before that leg is
                // reconnected.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r2_1A.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r2_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r2_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });


                // Set the value r2 : row2  :                                               //
                r1row = CII_EL_TBLs.Last();
                // The new node sits raigidlength from the first leg's start, along the leg
                // direction.
                var Coor1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1A.EL_FROM).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor1.COOR_FID });

                var idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor1.COOR_X + raigidlength * r2_1A.EL_REF_VX;
                idxCoor.COOR_Y = Coor1.COOR_Y + raigidlength * r2_1A.EL_REF_VY;
                idxCoor.COOR_Z = Coor1.COOR_Z + raigidlength * r2_1A.EL_REF_VZ;

                idxCoor.COOR_REF_PSIZEN = r2_1.SOUR_PSIZEN;

                r2_1A.EL_FROM = MaxSourceNode;
                // The first leg has only one rigid, so its delta shrinks by raigidlength once: a
                // 100-long leg with a rigid of 10 keeps 90 toward the bend.
                r2_1A.EL_DX = (pipeLength - raigidlength) * r2_1A.EL_REF_VX;
                r2_1A.EL_DY = (pipeLength - raigidlength) * r2_1A.EL_REF_VY;
                r2_1A.EL_DZ = (pipeLength - raigidlength) * r2_1A.EL_REF_VZ;
                #endregion

                #region // get the Elbow Data
                // Second leg, fetched live by the ID projected from bend1. Its rigid goes at its
                // far end, from a new node to the leg's original end node.
                var r2_1B = CII_EL_TBLs.Where(r => r.EL_ID == r2_1.EL2_ID).First();

                // Set the value r3 : row3  :                                               //
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;
                
                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r2_1B, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = MaxSourceNode;
                r1row.EL_TO = r2_1B.EL_TO;
                r1row.EL_RBAUX = auxn;
                r1row.EL_DX = raigidlength * r2_1B.EL_REF_VX;
                r1row.EL_DY = raigidlength * r2_1B.EL_REF_VY;
                r1row.EL_DZ = raigidlength * r2_1B.EL_REF_VZ;
                r1row.EL_REF_RBL = raigidlength;
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                r1row.EL_BENDAUX = 0;
                r1row.EL_REF_BRAN = 0;

                // The record names the second leg's original end node, which is reconnected only
                // after this.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r2_1B.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r2_1B.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r2_1B.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });


                // Set the value r4 : row4  :                                               //
                r1row = CII_EL_TBLs.Last();
                // New node set back from the second leg's end, against its direction, by
                // raigidlength.
                var Coor2 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1B.EL_TO).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor2.COOR_FID });

                idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor2.COOR_X - raigidlength * r2_1B.EL_REF_VX;
                idxCoor.COOR_Y = Coor2.COOR_Y - raigidlength * r2_1B.EL_REF_VY;
                idxCoor.COOR_Z = Coor2.COOR_Z - raigidlength * r2_1B.EL_REF_VZ;

                r2_1B.EL_TO = MaxSourceNode;
                // The second leg likewise shrinks by one rigid length, using the pipeLength2
                // captured from the snapshot.
                r2_1B.EL_DX = (pipeLength2 - raigidlength) * r2_1B.EL_REF_VX;
                r2_1B.EL_DY = (pipeLength2 - raigidlength) * r2_1B.EL_REF_VY;
                r2_1B.EL_DZ = (pipeLength2 - raigidlength) * r2_1B.EL_REF_VZ;

                #endregion
            }


            #endregion

            #region Fixing RBAUX element for flange row with unwaele ELEMENT_LENGTH Value - REFL



            // Left join of REFL and RCFL elements to source rows with a positive material ID.
            // Unlike the other passes, this one also carries SOUR_PSIZEN2, the size used for the
            // rigid at the element's end.
            var refFlang = from r1 in CII_EL_TBLs
                                .Where(r => r.EL_REF_CLASS == "REFL" || r.EL_REF_CLASS == "RCFL")
                           join r4 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals r4.SOUR_COMP_NO into r4D
                           from r4 in r4D.DefaultIfEmpty()
                           select new { r1, r4 };

            // -1 keys stand in for a missing source row, as in the SLIP pass. SOUR_PSIZEN and
            // SOUR_PSIZEN2 fall back to 0 when there is none.
            var refFlangRefwithMATL = from a in refFlang
                                      join r5 in REF_MATL_TBLs on new { FID = a.r4 != null ? a.r4.SOUR_FID : -1, MID = a.r4 != null ? a.r4.SOUR_MATL_ID : -1 } equals new { FID = r5.MATL_FID, MID = r5.MATL_ID } into r5D
                                      from r5 in r5D.DefaultIfEmpty()
                                      select new { a.r1.EL_REF_FID, NODE_FROM = a.r1.EL_FROM, EL_ID = a.r1.EL_ID, EL_LEN = a.r1.EL_LEN, EL_REF_PSIZE = a.r1.EL_REF_PSIZE, NODE_MID = a.r1.EL_TO, EL_REF_CLASS = a.r1.EL_REF_CLASS, SOUR_PSIZEN = a.r4 != null ? a.r4.SOUR_PSIZEN : 0, SOUR_PSIZEN2 = a.r4 != null ? a.r4.SOUR_PSIZEN2 : 0, MATL_DESC = r5?.MATL_DESC };



            foreach (var r3_1 in refFlangRefwithMATL.ToList())
            {
                double pipeLength = r3_1.EL_LEN;
                double raigidlength = 0.0;
                Vector3D v;
                string pSIZE2;




                var r3_1A = CII_EL_TBLs.Where(r => r.EL_ID == r3_1.EL_ID).First();

                // Reset for each element, as in the other passes.
                ratio = 150;
                if (r3_1.MATL_DESC != null) {
                    int rData = 0;
                    GetRating(r3_1.MATL_DESC, ref rData);
                    if (rData > 0)
                        ratio = rData;
                }

                // The rigid direction starts as the element's own direction.
                v = new Vector3D(r3_1A.EL_REF_VX, r3_1A.EL_REF_VY, r3_1A.EL_REF_VZ);

                // When Abs() of the Y component lies strictly inside (0, 0.2) or (0.8, 1.0), the
                // direction is taken from the element starting at this element's end: as is when
                // the dot product exceeds 0.9, reversed when it is below -0.9. For example, with
                // an element of (0.98, 0.15, 0) followed by (1, 0, 0), the dot product is 0.98, so
                // v becomes (1, 0, 0). Otherwise v is unchanged.
                if ((v.Y.Abs() > 0.0 && v.Y.Abs() < 0.2) || (v.Y.Abs() > 0.8 && v.Y.Abs() < 1.0)) {

                    // FirstOrDefault takes the first element in the table that starts at this end
                    // node.
                    var cc = CII_EL_TBLs.Where(r => r.EL_FROM == r3_1A.EL_TO).FirstOrDefault();



                    if (cc != null) {
                        if ((cc.EL_REF_VX * r3_1A.EL_REF_VX + cc.EL_REF_VY * r3_1A.EL_REF_VY + cc.EL_REF_VZ * r3_1A.EL_REF_VZ) > 0.9)
                            v = new Vector3D(cc.EL_REF_VX, cc.EL_REF_VY, cc.EL_REF_VZ);
                        else
                        if ((cc.EL_REF_VX * r3_1A.EL_REF_VX + cc.EL_REF_VY * r3_1A.EL_REF_VY + cc.EL_REF_VZ * r3_1A.EL_REF_VZ) < -0.9)
                            v = new Vector3D(-cc.EL_REF_VX, -cc.EL_REF_VY, -cc.EL_REF_VZ);


                    }
                }

                // Here the table value or fallback is used with no check against the element
                // length.
                var rbDims = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();


                if (rbDims != null)
                {
                    raigidlength = dISconv * rbDims.diameter.Value;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }


                // Set the value r1 : row1  :                                               //
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r3_1A, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = r3_1A.EL_FROM;
                r1row.EL_TO = MaxSourceNode;
                r1row.EL_RBAUX = auxn;
                // The start rigid is laid along v rather than the element direction, so after the
                // adjustment above it can leave the element's own line.
                r1row.EL_DX = raigidlength * v.X;
                r1row.EL_DY = raigidlength * v.Y;
                r1row.EL_DZ = raigidlength * v.Z;
                r1row.EL_REF_RBL = raigidlength;
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                // EL_REDAUX is zeroed on the rigid row; the original element keeps its value.
                r1row.EL_REDAUX = 0;
                r1row.EL_REF_BRAN = 0;

                #region Add Flange Datas
                // Rigid record for the original start node, read before r3_1A is reconnected.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r3_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r3_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLOP ON FLANGE, ADDEd BY S-GEN#"
                });




                // Set the value r2 : row2  :                                               //
                r1row = CII_EL_TBLs.Last();
                // The new node sits raigidlength from the original start node, along v.
                var Coor1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_FROM).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor1.COOR_FID });

                var idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor1.COOR_X + raigidlength * v.X;
                idxCoor.COOR_Y = Coor1.COOR_Y + raigidlength * v.Y;
                idxCoor.COOR_Z = Coor1.COOR_Z + raigidlength * v.Z;

                // The start node takes the SOUR_PSIZEN size; the end node below takes
                // SOUR_PSIZEN2.
                idxCoor.COOR_REF_PSIZEN = r3_1.SOUR_PSIZEN;


                r3_1A.EL_FROM = MaxSourceNode;

                // The second size number is converted to a size string by the PSize extension. It
                // becomes the EL_REF_PSIZE of the end rigid row and the RIGI_REF_PSIZE of its
                // record, so the two ends can carry different sizes.
                pSIZE2 = r3_1.SOUR_PSIZEN2.ToString().PSize();

                var rbDims1 = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();

                if (rbDims1 != null)
                {
                    raigidlength = dISconv * rbDims1.diameter.Value;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }

                // add unwaele element and rigid data 
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                r1row = CII_EL_TBLs.Last();

                // End rigid row, copied from the element after its start moved. The explicit nodes
                // place it from a new node to the original end node.
                CII_EL_TBL.CopyFieldValues(r3_1A, r1row);
                r1row.EL_ID = elID;
                r1row.EL_FROM = MaxSourceNode;
                r1row.EL_TO = r3_1A.EL_TO;
                r1row.EL_RBAUX = auxn;
                r1row.EL_DX = raigidlength * v.X;
                r1row.EL_DY = raigidlength * v.Y;
                r1row.EL_DZ = raigidlength * v.Z;
                r1row.EL_REF_RBL = raigidlength;
                r1row.EL_REF_CLASS = "FLSO";
                r1row.EL_REF_COMP_NO = comp;
                r1row.EL_REF_PSIZE = pSIZE2;

                r1row.EL_OD = pSIZE2.PSize_NPS().OD(EL_PRITERO.UNIT_L).ToDouble(); ;

                r1row.EL_REDAUX = 0;
                r1row.EL_REF_BRAN = 0;



                #region add rigidRecord
                // Record for the original end node, with the second size.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = r3_1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = pSIZE2,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLOP ON FLANGE, ADDEd BY S-GEN#"
                });


                // Set the value r2 : row2  :                                               //
                Coor1 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_TO).First();
                // New node set back from the original end node, against v, by the rigid length.
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor1.COOR_FID });

                idxCoor = CII_COOR_TBLs.Last();
                idxCoor.COOR_X = Coor1.COOR_X - raigidlength * v.X;
                idxCoor.COOR_Y = Coor1.COOR_Y - raigidlength * v.Y;
                idxCoor.COOR_Z = Coor1.COOR_Z - raigidlength * v.Z;

                idxCoor.COOR_REF_PSIZEN = r3_1.SOUR_PSIZEN2;


                // The element now runs between the two new nodes.
                r3_1A.EL_TO = MaxSourceNode;


                // Because v can differ from the element's own direction, the remaining pipe's
                // delta is taken from the coordinates of its new end nodes. Start (0,0,0) and end
                // (100,15,0) with v = (1,0,0) and rigids of 10 give new nodes (10,0,0) and
                // (90,15,0), so the delta is (80,15,0). First throws if either node has no
                // coordinate.
                var newv = (from r1 in CII_COOR_TBLs.Where(c => c.COOR_NODE == r3_1A.EL_FROM)
                            from r2 in CII_COOR_TBLs.Where(c => c.COOR_NODE == r3_1A.EL_TO)
                            select new
                            {
                                DX = r2.COOR_X - r1.COOR_X,
                                DY = r2.COOR_Y - r1.COOR_Y,
                                DZ = r2.COOR_Z - r1.COOR_Z,
                            }).First();


                r3_1A.EL_DX = newv.DX;
                r3_1A.EL_DY = newv.DY;
                r3_1A.EL_DZ = newv.DZ;

                // The direction is recomputed from that delta and rounded to three places:
                // (80,15,0) normalizes to about (0.983, 0.184, 0).
                Vector3D v1 = new Vector3D(newv.DX, newv.DY, newv.DZ);
                v1.Normalize();

                r3_1A.EL_REF_VX = v1.X.Round(3);
                r3_1A.EL_REF_VY = v1.Y.Round(3);
                r3_1A.EL_REF_VZ = v1.Z.Round(3);


                #endregion

                #endregion

            }

            #endregion


            #region Fixing RBAUX element for Tefllon row with unwaele ELEMENT_LENGTH Value - TEFL

            // Takes category-45 (with a positive material ID), 46 and 47 TEFL source rows sharing
            // one component number and joins each to TEFL elements with that number. Because all
            // three share the number, these joins produce every combination of that component's
            // elements. The where clause keeps only the combination in which each element's two
            // nodes equal its source row's two nodes, in either order. Every TEFL element must
            // carry a component number, since .Value is read in the join keys.
            var refTees = from r1A in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_MATL_ID > 0 && r.SOUR_CATEN == 45)
                          join r1B in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_CATEN == 46) on r1A.SOUR_COMP_NO equals r1B.SOUR_COMP_NO
                          join r1C in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEFL" && r.SOUR_CATEN == 47) on r1A.SOUR_COMP_NO equals r1C.SOUR_COMP_NO
                          join r2A in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1A.SOUR_COMP_NO equals r2A.EL_REF_COMP_NO.Value
                          join r2B in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1B.SOUR_COMP_NO equals r2B.EL_REF_COMP_NO.Value
                          join r2C in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEFL") on r1C.SOUR_COMP_NO equals r2C.EL_REF_COMP_NO.Value
                          join r4 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r2A.EL_REF_COMP_NO equals r4.SOUR_COMP_NO into r4D
                          from r4 in r4D.DefaultIfEmpty()
                          where ((r1A.SOUR_NODE == r2A.EL_FROM && r1A.SOUR_NODE2 == r2A.EL_TO) || (r1A.SOUR_NODE == r2A.EL_TO && r1A.SOUR_NODE2 == r2A.EL_FROM))
                             && ((r1B.SOUR_NODE == r2B.EL_FROM && r1B.SOUR_NODE2 == r2B.EL_TO) || (r1B.SOUR_NODE == r2B.EL_TO && r1B.SOUR_NODE2 == r2B.EL_FROM))
                             && ((r1C.SOUR_NODE == r2C.EL_FROM && r1C.SOUR_NODE2 == r2C.EL_TO) || (r1C.SOUR_NODE == r2C.EL_TO && r1C.SOUR_NODE2 == r2C.EL_FROM))
                          select new { r1A, r1B, r1C, r2A, r2B, r2C, r4 };

            // NODE_TEE is the second node of the category-45 source row, and all three legs are
            // handled relative to it. The material comes from the source row of leg A's component,
            // with the same -1 fallback as the other passes.
            var refTeesRefwithMATL = from a in refTees
                                     join r5 in REF_MATL_TBLs on new { FID = a.r4 != null ? a.r4.SOUR_FID : -1, MID = a.r4 != null ? a.r4.SOUR_MATL_ID : -1 } equals new { FID = r5.MATL_FID, MID = r5.MATL_ID } into r5D
                                     from r5 in r5D.DefaultIfEmpty()
                                     select new { a.r2A.EL_REF_FID, NODE_TEE = a.r1A.SOUR_NODE2, EL_ID = a.r2A.EL_ID, EL_LEN_A = a.r2A.EL_LEN, EL_REF_PSIZE = a.r2A.EL_REF_PSIZE, NODE_FROM = a.r2A.EL_FROM, NODE_TO = a.r2A.EL_TO, EL2ID = a.r2B.EL_ID, EL_LEN_B = a.r2B.EL_LEN, EL2_REF_PSIZE = a.r2B.EL_REF_PSIZE, NODE2_FROM = a.r2B.EL_FROM, NODE2_TO = a.r2B.EL_TO, EL3ID = a.r2C.EL_ID, EL_LEN_C = a.r2C.EL_LEN, EL3_REF_PSIZE = a.r2C.EL_REF_PSIZE, NODE3_FROM = a.r2C.EL_FROM, NODE3_TO = a.r2C.EL_TO, PSIZEN_A = a.r1A.SOUR_PSIZEN, PSIZEN_B = a.r1B.SOUR_PSIZEN, PSIZEN_C = a.r1C.SOUR_PSIZEN, MATL_DESC = r5?.MATL_DESC };

            foreach (var r4_1 in refTeesRefwithMATL.ToList())
            {
                // .Value throws if that source row has no second node.
                int teenode = r4_1.NODE_TEE.Value;

                var EL_LEN_A = r4_1.EL_LEN_A;
                var EL_LEN_B = r4_1.EL_LEN_B;
                var EL_LEN_C = r4_1.EL_LEN_C;


                double raigidlength = 0.0;
                ratio = 150;
                if (r4_1.MATL_DESC != null) {
                    int rData = 0;
                    GetRating(r4_1.MATL_DESC, ref rData);
                    if (rData > 0)
                        ratio = rData;
                }

                // Rigid length as elsewhere, except that a table value at or above leg A's length
                // falls back to 10 × dISconv. For example, an RB_REF2 of 40 with a leg of 35 and a
                // scale of 1 gives 10.
                var rbDims = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();
                if (rbDims != null)
                {


                    raigidlength = dISconv * rbDims.diameter.Value;
                    if (raigidlength >= EL_LEN_A)
                        raigidlength = dISconv * 10.0;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }

                // Live row for leg A, fetched by the ID taken from the snapshot.
                CII_EL_TBL r4_1A = CII_EL_TBLs.Where(r => r.EL_ID == r4_1.EL_ID).First();

                #region row A portion
                // Set the value r1 : row1  :                                    //
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                var row1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(r4_1A, row1);
                row1.EL_ID = elID;
                // The rigid always sits at the end of the leg away from the tee. A leg starting at
                // the tee gets a rigid from a new node to its far end, and a leg ending at the tee
                // gets one from its far start to a new node. Either way the rigid runs in the leg
                // direction, so its delta needs no sign change.
                if (r4_1A.EL_FROM == teenode) {
                    row1.EL_FROM = MaxSourceNode;
                    row1.EL_TO = r4_1A.EL_TO;
                }
                else {

                    row1.EL_FROM = r4_1A.EL_FROM;
                    row1.EL_TO = MaxSourceNode;
                }


                row1.EL_RBAUX = auxn;
                row1.EL_DX = raigidlength * r4_1A.EL_REF_VX;
                row1.EL_DY = raigidlength * r4_1A.EL_REF_VY;
                row1.EL_DZ = raigidlength * r4_1A.EL_REF_VZ;
                row1.EL_REF_RBL = raigidlength;
                row1.EL_REF_CLASS = "FLSO";
                row1.EL_REF_COMP_NO = comp;
                row1.EL_BENDAUX = 0;
                // EL_BENDAUX and EL_INTERSAUX are zeroed on the rigid row, so those values stay
                // only on the leg.
                row1.EL_INTERSAUX = 0;
                row1.EL_REF_BRAN = 0;



                #region Add RigidData
                // The record names the leg's far end, the node opposite the tee.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = r4_1A.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = (r4_1A.EL_FROM == teenode ? r4_1A.EL_TO : r4_1A.EL_FROM),
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = r4_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });

                // Set the value r2 : row2  :                                    //
                row1 = CII_EL_TBLs.Last();

                // The new node is measured from the tee node: len − rigid along the direction if
                // the leg starts at the tee, or against it if the leg ends there. A tee at (0,0,0)
                // with a leg of 100, a rigid of 10 and direction (1,0,0), starting at the tee,
                // gives (90,0,0).
                var Coor4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == teenode).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor4.COOR_FID });

                var b2 = CII_COOR_TBLs.Last();
                if (r4_1A.EL_FROM == teenode) {
                    b2.COOR_X = Coor4.COOR_X + (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y + (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z + (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VZ;
                }
                else {
                    b2.COOR_X = Coor4.COOR_X - (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y - (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z - (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VZ;
                }

                b2.COOR_REF_PSIZEN = r4_1.PSIZEN_A;

                // The leg's far end moves to the new node and its delta is cut to len − rigid, so
                // tee to new node plus the rigid still spans the original length.
                if (r4_1A.EL_FROM == teenode) {
                    r4_1A.EL_TO = MaxSourceNode;
                }
                else {
                    r4_1A.EL_FROM = MaxSourceNode;
                }

                r4_1A.EL_DX = (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VX;
                r4_1A.EL_DY = (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VY;
                r4_1A.EL_DZ = (EL_LEN_A - raigidlength) * r4_1A.EL_REF_VZ;
                #endregion


                #endregion

                #region row B portion
                // Leg B repeats leg A with its own length check. The rating from leg A's material
                // applies to all three legs.
                var rbDims1 = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();
                if (rbDims1 != null)
                {
                    raigidlength = dISconv * rbDims1.diameter.Value;
                    if (raigidlength >= EL_LEN_B)
                        raigidlength = dISconv * 10.0;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }

                // Live row for leg B.
                var rB = CII_EL_TBLs.Where(r => r.EL_ID == r4_1.EL2ID).First();

                // Set the value r3 : row3  :                                    //
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                row1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(rB, row1);
                row1.EL_ID = elID;
               
                // Same orientation rule as leg A: the rigid sits at the end away from the tee.
                if (rB.EL_FROM == teenode) {
                    row1.EL_FROM = MaxSourceNode;
                    row1.EL_TO = rB.EL_TO;
                }
                else {
                    row1.EL_FROM = rB.EL_FROM;
                    row1.EL_TO = MaxSourceNode;
                }
                row1.EL_RBAUX = auxn;
                row1.EL_DX = raigidlength * rB.EL_REF_VX;
                row1.EL_DY = raigidlength * rB.EL_REF_VY;
                row1.EL_DZ = raigidlength * rB.EL_REF_VZ;
                row1.EL_REF_RBL = raigidlength;
                row1.EL_REF_CLASS = "FLSO";
                row1.EL_REF_COMP_NO = comp;
                row1.EL_BENDAUX = 0;
                row1.EL_INTERSAUX = 0;
                row1.EL_REF_BRAN = 0;


                #region
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = rB.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = (rB.EL_FROM == teenode ? rB.EL_TO : rB.EL_FROM),
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = rB.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });

                // Set the value r4 : row4  :                                    //
                row1 = CII_EL_TBLs.Last();
                // The tee coordinate is looked up again; it has not moved, because only far ends
                // are reconnected.
                Coor4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == teenode).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor4.COOR_FID });

                b2 = CII_COOR_TBLs.Last();
                if (rB.EL_FROM == teenode) {
                    b2.COOR_X = Coor4.COOR_X + (EL_LEN_B - raigidlength) * rB.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y + (EL_LEN_B - raigidlength) * rB.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z + (EL_LEN_B - raigidlength) * rB.EL_REF_VZ;
                }
                else {
                    b2.COOR_X = Coor4.COOR_X - (EL_LEN_B - raigidlength) * rB.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y - (EL_LEN_B - raigidlength) * rB.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z - (EL_LEN_B - raigidlength) * rB.EL_REF_VZ;
                }

                b2.COOR_REF_PSIZEN = r4_1.PSIZEN_B;



                // Leg B's far end moves to the new node and its delta shrinks by one rigid length.
                if (rB.EL_FROM == teenode) {
                    rB.EL_TO = MaxSourceNode;
                }
                else {
                    rB.EL_FROM = MaxSourceNode;
                }
                rB.EL_DX = (EL_LEN_B - raigidlength) * rB.EL_REF_VX;
                rB.EL_DY = (EL_LEN_B - raigidlength) * rB.EL_REF_VY;
                rB.EL_DZ = (EL_LEN_B - raigidlength) * rB.EL_REF_VZ;
                #endregion


                #endregion

                #region row C portion
                // Leg C repeats the same steps with EL_LEN_C.
                rbDims1 = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_RATI == ratio).Select(r => new { length = r.RB_REF1, diameter = r.RB_REF2 }).FirstOrDefault();
                if (rbDims1 != null)
                {
                    raigidlength = dISconv * rbDims1.diameter.Value;
                    if (raigidlength >= EL_LEN_C)
                        raigidlength = dISconv * 10.0;
                }
                else
                {
                    raigidlength = dISconv * 10.0;
                }

                var rC = CII_EL_TBLs.Where(r => r.EL_ID == r4_1.EL3ID).First();

                // Set the value r5 : row5  :                                    //
                elID = elID + 1;
                auxn = auxn + 1;
                MaxSourceNode = MaxSourceNode + 10;
                comp = comp - 1;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                row1 = CII_EL_TBLs.Last();

                CII_EL_TBL.CopyFieldValues(rC, row1);
                row1.EL_ID = elID;
                row1.EL_RBAUX = auxn;
                row1.EL_FROM = MaxSourceNode;
                // Same orientation rule as the other legs.
                if (rC.EL_FROM == teenode) {
                    row1.EL_FROM = MaxSourceNode;
                    row1.EL_TO = rC.EL_TO;
                }
                else {

                    row1.EL_FROM = rC.EL_FROM;
                    row1.EL_TO = MaxSourceNode;
                }

                row1.EL_RBAUX = auxn;
                row1.EL_DX = raigidlength * rC.EL_REF_VX;
                row1.EL_DY = raigidlength * rC.EL_REF_VY;
                row1.EL_DZ = raigidlength * rC.EL_REF_VZ;
                row1.EL_REF_RBL = raigidlength;
                row1.EL_REF_CLASS = "FLSO";
                row1.EL_REF_COMP_NO = comp;
                row1.EL_BENDAUX = 0;
                row1.EL_INTERSAUX = 0;
                row1.EL_REF_BRAN = 0;

                #region
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                {
                    RIGI_FID = rC.EL_REF_FID,
                    RIGI_ID = auxn,
                    RIGI_REF_NODE = (rC.EL_FROM == teenode ? rC.EL_TO : rC.EL_FROM),
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = raigidlength,
                    RIGI_REF_RATI = ratio,
                    RIGI_REF_PSIZE = rC.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = comp,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                });


                // Set the value r6 : row6  :                                    //
                row1 = CII_EL_TBLs.Last();
                // New node for leg C, measured from the tee node as for legs A and B.
                Coor4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == teenode).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = MaxSourceNode, COOR_FID = Coor4.COOR_FID });

                b2 = CII_COOR_TBLs.Last();
                if (rC.EL_FROM == teenode) {
                    b2.COOR_X = Coor4.COOR_X + (EL_LEN_C - raigidlength) * rC.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y + (EL_LEN_C - raigidlength) * rC.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z + (EL_LEN_C - raigidlength) * rC.EL_REF_VZ;
                }
                else {

                    b2.COOR_X = Coor4.COOR_X - (EL_LEN_C - raigidlength) * rC.EL_REF_VX;
                    b2.COOR_Y = Coor4.COOR_Y - (EL_LEN_C - raigidlength) * rC.EL_REF_VY;
                    b2.COOR_Z = Coor4.COOR_Z - (EL_LEN_C - raigidlength) * rC.EL_REF_VZ;
                }

                b2.COOR_REF_PSIZEN = r4_1.PSIZEN_C;


                // Leg C's far end moves to the new node and its delta shrinks by one rigid length.
                if (rC.EL_FROM == teenode) {
                    rC.EL_TO = MaxSourceNode;
                }
                else {
                    rC.EL_FROM = MaxSourceNode;
                }

                rC.EL_DX = (EL_LEN_C - raigidlength) * rC.EL_REF_VX;
                rC.EL_DY = (EL_LEN_C - raigidlength) * rC.EL_REF_VY;
                rC.EL_DZ = (EL_LEN_C - raigidlength) * rC.EL_REF_VZ;
                #endregion


                #endregion

            }

            #endregion
        }
    }
}

/*
 * Inserts slip-on flange rigid elements at the flanged ends of pipes, elbows, reducers and tees,
 * then folds unmerged gaskets into the elements next to them. Each of the four passes picks
 * components from SOURCE_TBLs by an SKEY suffix or by category with an FL connection, and takes a
 * snapshot of the matching elements. It then sets a rating (150 unless GetRating finds a positive
 * one) and looks up a flange length in LIB_RB_TBL by rating and nominal size, falling back to 10
 * mm. For every flange it appends an element copied from the host element, a rigid row paired
 * through EL_RBAUX and RIGI_ID, and a coordinate for a new node. It then moves the host's end to
 * that node and shortens its delta. Four counters (eL_ID, eL_RBAUX, cOOR_NODE, eL_REF_COMP_NO) are
 * shared by all passes, and the passes run in order on tables that earlier passes have already
 * changed.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using static RalleTro.Extensions.DoubleExtensions;
using static RalleTro.Extensions.StringExtensions;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// eL_ID is advanced once for every flange added, and because it is passed by ref the
        /// caller continues numbering after the last new element. uNITS_WEIGHT is copied unchanged
        /// into each new rigid row. CII_EL_TBLs and CII_COOR_TBLs must not be empty, because the
        /// int Max calls below throw on an empty sequence.
        /// </summary>
        private void ProcessforLinedPiping_PCF_M(ref int eL_ID, string uNITS_WEIGHT)
        {
            // Library flange lengths and the 10 mm default are in millimetres. When the model
            // length unit is inches they are multiplied by 1/25.4, otherwise they are used as they
            // are. Example: a 50 mm library value becomes about 1.9685 in an inch model.
            var unit_MMS = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 0.03937007874015748 : 1;
            // Rating used as the library key. It is reset to 150 before each component, so a
            // rating found for one component never carries over to the next.
            int fL_NUM_PSIZE150 = 150;
            // Starting from the highest existing EL_RBAUX and pre-incrementing keeps every new
            // rigid link number above all existing ones.
            int eL_RBAUX = CII_EL_TBLs.Max(r => r.EL_RBAUX);
            // Start for new component numbers: the smallest existing EL_REF_COMP_NO, capped at 0,
            // or 0 when none is set (the ternary avoids Min on an empty sequence). Each flange
            // pre-decrements it, so added flanges get numbers below every existing one. Example:
            // an existing minimum of 5 gives -1, -2, and so on; a minimum of -3 gives -4, -5.
            int eL_REF_COMP_NO = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0 ? 0 :CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));
            // New nodes are numbered upward from the highest existing node in steps of 10, so they
            // cannot collide with a node already in the table.
            int cOOR_NODE = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            // End nodes (types 1 and 2) of FLANGE source components. This is taken before any
            // flange is added and is read only by the gasket merge at the end.
            List<int> NodesFlange = SOURCE_TBLs.Where(r => r.SOUR_CATE.StartsWith("FLANGE") && (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && r.SOUR_NODE != null).Select(r => r.SOUR_NODE.Value).ToList();
            // Scratch references to the flange element being filled in and the coordinate it is
            // measured from; they are reassigned for every flange.
            CII_EL_TBL eL_flange;
            CII_COOR_TBL cOOR_flange;

            // Flange length for the component in hand, already in the model's unit. The pipe,
            // elbow and tee passes reuse it for each end, while reducers keep a separate pair.
            double updated_EL_LEN = 0;

            // A component whose SKEY line ends in FPFL is treated as a flanged pipe. A number
            // listed twice does no harm because membership is tested with Any.
            List<int> flanged_PIPE_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" FPFL")).Select(r => r.SOUR_COMP_NO).ToList();

            // One row per flanged pipe element, joined to the coordinate of its from node for the
            // nominal size and left-joined to its ITEM-DESCRIPTION line, so MATL_DESC is null when
            // there is none. An element whose from node has no coordinate row drops out through
            // the inner join.
            var flanged_PIPE_CompNodes =
            from r1 in CII_EL_TBLs.Where(
                r => r.EL_REF_COMP_NO != null && flanged_PIPE_CompNos.Any(r2 => r2 == r.EL_REF_COMP_NO))
            join r1A in CII_COOR_TBLs on r1.EL_FROM equals r1A.COOR_NODE
            join r2D in SOURCE_TBLs.Where(
                r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals r2D.SOUR_COMP_NO into r2_3
            from r2 in r2_3.DefaultIfEmpty()
            select new { r1.EL_REF_FID, r1.EL_ID, r1.EL_LEN, r1.EL_REF_COMP_NO, PSIZEN = r1A.COOR_REF_PSIZEN, MATL_DESC = r2 == null ? null : r2.SOUR_CONTENTS };


            // ToList takes a snapshot. The loop adds to CII_EL_TBLs, and enumerating the deferred
            // query over that list while it grows would throw. The snapshot also keeps EL_LEN as
            // it was before the pipe is shortened.
            foreach (var r1_1 in flanged_PIPE_CompNodes.ToList())
            {
                // Query rows hold copied values, so every change to the model goes through this
                // live row taken from the table.
                var r1_1A = CII_EL_TBLs.Where(r1 => r1.EL_ID == r1_1.EL_ID).First();
                // Pipe length before any flange is carved out of it. It serves the fit check and
                // the final shortening after both flanges are placed.
                var OFFSET = r1_1.EL_LEN;

                //********* Get Pipe Rating & Flange Rigid ********

                fL_NUM_PSIZE150 = 150;

                // The ITEM-DESCRIPTION prefix is stripped before parsing. A rating is taken only
                // if GetRating reports a positive one; otherwise 150 stays.
                if (r1_1.MATL_DESC != null)
                {
                    int rating = 0;
                    GetRating(r1_1.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref rating);
                    if (rating > 0) fL_NUM_PSIZE150 = rating;
                }
                else //< USE THE DEFAULT MATERIAL DESC, IN THIS CASE THE PCF MUST HV THE RATING ANNOTATED
                {
                    // Without an item description, the material row is the first one whose FID and
                    // item code match an ITEM-CODE or MATERIAL-IDENTIFIER line of this pipe's
                    // component.
                    var rMATL = (from r1 in REF_MATL_TBLs
                                 join r2A in (from r1 in SOURCE_TBLs.Where(
                                                 r1 => r1.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r1.SOUR_COMP_NO == r1_1.EL_REF_COMP_NO)
                                              select new { r1.SOUR_COMP_NO, r1.SOUR_FID, r1.SOUR_MATL_ID, ITEM_CODE = r1.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() })
                                 on new { FID = r1.MATL_FID, ITEM_CODE = r1.MATL_ITEM_CODE } equals new { FID = r2A.SOUR_FID, ITEM_CODE = r2A.ITEM_CODE } into r2_1
                                 from r2A in r2_1.DefaultIfEmpty()
                                 join r2B in (from r1 in SOURCE_TBLs.Where(
                                                 r1 => r1.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ") && r1.SOUR_COMP_NO == r1_1.EL_REF_COMP_NO)
                                              select new { r1.SOUR_COMP_NO, r1.SOUR_FID, r1.SOUR_MATL_ID, ITEM_CODE = r1.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim() })
                                on new { FID = r1.MATL_FID, ITEM_CODE = r1.MATL_ITEM_CODE } equals new { FID = r2B.SOUR_FID, ITEM_CODE = r2B.ITEM_CODE } into r2_2
                                 from r2B in r2_2.DefaultIfEmpty()
                                 where r2A != null || r2B != null
                                 select new { r1.MATL_DESC }).FirstOrDefault();
                    // rMATL is the first REF_MATL_TBLs row that either the ITEM-CODE or the
                    // MATERIAL-IDENTIFIER key matched. When none matches, or its description
                    // yields no positive rating, 150 is kept.
                    if (rMATL != null)
                    {
                        int rating = 0;
                        GetRating(rMATL.MATL_DESC.Trim(), ref rating);
                        if (rating > 0) fL_NUM_PSIZE150 = rating;
                    }
                }

                // The length comes from the first library row with this rating and the from-node
                // nominal size. RB_REF2 must hold a value, since .Value throws on null.
                var rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                               where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                       (r.RB_REF1 == r1_1.PSIZEN)
                               select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();
                if (rBPSize != null)
                {
                    updated_EL_LEN = unit_MMS * rBPSize.RB_REF2.Value;
                }
                else
                {
                    updated_EL_LEN = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                // Example: a 100 mm pipe with a 60 mm library flange gives 120 >= 100, so each
                // flange becomes 33.33 mm and the pipe keeps the middle third. A 50 mm flange (100
                // >= 100) gets the same split.
                if (updated_EL_LEN * 2 >= OFFSET) updated_EL_LEN = OFFSET / 3; //< BOTH FLANGES MUST FIT WITHIN THE PIPE

                //***** ADD THE FROM END FLANGE *****

                eL_ID++;
                // The counters move together for each flange: element ID, rigid link, node (+10)
                // and negative component number. The element, rigid and coordinate rows added
                // below all use these same values, which ties them together.
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                // The row is appended and then fetched with Last, so it must be added before the
                // copy and the edits. It starts as a copy of the pipe, and only the fields set
                // below differ.
                CII_EL_TBLs.Add(new CII_EL_TBL()); //***** ADD THE FROM END FLANGE *****
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r1_1A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                // The from-end flange runs from the pipe's original from node to the new node,
                // along the pipe's reference direction scaled by the flange length.
                eL_flange.EL_FROM = r1_1A.EL_FROM;
                eL_flange.EL_TO = cOOR_NODE;
                // This matches the RIGI_ID of the rigid row added next, which pairs the flange
                // element with its rigid data.
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * r1_1A.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * r1_1A.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * r1_1A.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                // The flange element and its rigid row share a fresh negative component number
                // instead of the pipe's number copied above.
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_REF_BRAN = 0;
                //*** ADD THE FROM END FLANGE COOR IN TO THE COOR_TBL *****


                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r1_1.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r1_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = r1_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                // Coordinate of the pipe's still unchanged from node. It must be read before
                // EL_FROM is moved below, and the query's join ensures the row exists.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_1A.EL_FROM).First();
                // The new node lies one flange length from that node along the pipe direction, and
                // it inherits that node's FID and nominal size. Example: a from node at X=0,
                // direction (1,0,0) and a 50 mm flange give X=50.
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + updated_EL_LEN * r1_1A.EL_REF_VX;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + updated_EL_LEN * r1_1A.EL_REF_VY;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + updated_EL_LEN * r1_1A.EL_REF_VZ;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r1_1.PSIZEN;



                // The pipe now starts at the far end of the flange, so the flange and the pipe
                // share the new node.
                r1_1A.EL_FROM = cOOR_NODE;


                //***** ADD THE END END FLANGE *****

                eL_ID++;
                eL_RBAUX++;
                // The to-end flange runs from a second new node to the pipe's original to node,
                // and its rigid row is attached at that original node.
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL());
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r1_1A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                eL_flange.EL_FROM = cOOR_NODE;
                eL_flange.EL_TO = r1_1A.EL_TO;
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * r1_1A.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * r1_1A.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * r1_1A.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_REF_BRAN = 0;
                //*** ADD THE END END FLANGE COOR IN TO THE COOR_TBL *****
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r1_1.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r1_1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = r1_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                // The pipe's original to node must have a coordinate row, or First throws; the
                // query checked only the from node. The new node is placed one flange length back
                // from it, against the pipe direction.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1_1A.EL_TO).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - updated_EL_LEN * r1_1A.EL_REF_VX;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - updated_EL_LEN * r1_1A.EL_REF_VY;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - updated_EL_LEN * r1_1A.EL_REF_VZ;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r1_1.PSIZEN;

                // With EL_TO moved here as well, the pipe spans the two new nodes. The DX/DY/DZ
                // lines below reset its delta to the original length less two flange lengths.
                // Example: 1000 mm with 50 mm flanges leaves 900 mm, and 50 + 900 + 50 restores
                // the original span.
                r1_1A.EL_TO = cOOR_NODE;

                //*** ADJUST THE PIPE LENGTH TO FIT BETWEEN 2 FLANGES ***

                r1_1A.EL_DX = (OFFSET - 2 * updated_EL_LEN) * r1_1A.EL_REF_VX;
                r1_1A.EL_DY = (OFFSET - 2 * updated_EL_LEN) * r1_1A.EL_REF_VY;
                r1_1A.EL_DZ = (OFFSET - 2 * updated_EL_LEN) * r1_1A.EL_REF_VZ;
            }

            //******************************** ADD FLANGE TO ELBOW ********************************


            List<int> flanged_ELBOW_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" BEFL")).Select(r => r.SOUR_COMP_NO).ToList();
            // Elbow components of category ELBOW with an FL connection on node type 1 are added to
            // those found by the BEFL SKEY. Distinct covers only the added part, and repeats are
            // harmless under Any.
            flanged_ELBOW_CompNos.AddRange(SOURCE_TBLs.Where(r => r.SOUR_CATE == "ELBOW" && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).ToList().Distinct().ToList());

            // An elbow is taken as two elements meeting at the bend node. r1, from a flanged elbow
            // component, ends where r2, also from such a component, starts, and a bend row sits at
            // that node. The size comes from the coordinate of r1's from node. Only the two outer
            // ends receive flanges.
            var flanged_ELBOW_CompNodes =
            from r1 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null && flanged_ELBOW_CompNos.Any(r2 => r2 == r.EL_REF_COMP_NO))
            join r1A in CII_COOR_TBLs on r1.EL_FROM equals r1A.COOR_NODE
            join r2 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null && flanged_ELBOW_CompNos.Any(n => n == r.EL_REF_COMP_NO)) on r1.EL_TO equals r2.EL_FROM
            join r3 in CII_BEND_TBLs on r1.EL_TO equals r3.BEND_REF_NODE
            join r4D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals r4D.SOUR_COMP_NO into r4_3
            from r4 in r4_3.DefaultIfEmpty()
            select new
            {
                r1.EL_REF_FID,
                EL_ID1 = r1.EL_ID,
                EL_LEN1 = r1.EL_LEN,
                PSIZE1 = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r1.EL_OD, EL_PRITERO.UNIT_L)),
                EL_FROM1 = r1.EL_FROM,
                EL_TO1 = r1.EL_TO,
                EL_ID2 = r2.EL_ID,
                EL_LEN2 = r2.EL_LEN,
                PSIZE2 = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r2.EL_OD, EL_PRITERO.UNIT_L)),
                EL_FROM2 = r2.EL_FROM,
                EL_TO2 = r2.EL_TO,
                r3.BEND_ID, r3.BEND_R, r3.BEND_DEG,
                PSIZEN = r1A.COOR_REF_PSIZEN,
                MATL_DESC = r4 == null ? null : r4.SOUR_CONTENTS
            };


            // Snapshot for the same reason as in the pipe loop. EL_LEN1 and EL_LEN2 keep their
            // pre-edit values for the checks and the shortening below.
            foreach (var r2_1 in flanged_ELBOW_CompNodes.ToList())
            {
                double EL_LEN1 = r2_1.EL_LEN1; //< NODE TO NODE
                double EL_LEN2 = r2_1.EL_LEN2; //< NODE TO NODE
                double BEND_R = r2_1.BEND_R; //< Center to NODE_BEND
                double BEND_DEG = r2_1.BEND_DEG;
                double TANGENT = 0;

                //** Get Pipe Rating + Flange Rigid ***

                fL_NUM_PSIZE150 = 150;

                // Elbows take their rating only from ITEM-DESCRIPTION. There is no material table
                // fallback as there is for pipes, so without a description the rating stays 150.
                if (r2_1.MATL_DESC != null)
                {
                    int rating = 0;
                    GetRating(r2_1.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref rating);
                    if (rating > 0) fL_NUM_PSIZE150 = rating;
                }

                // Both elbow flanges are sized from the from-node size of the first half, so both
                // get the same length.
                var rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                               where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                       (r.RB_REF1 == r2_1.PSIZEN)
                               select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();
                if (rBPSize != null)
                {
                    updated_EL_LEN = unit_MMS * rBPSize.RB_REF2.Value;
                }
                else //< DEFAULT
                {
                    updated_EL_LEN = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                //< CALCULATE THAT THE BEND NEED TO THE FLANGE

                if (BEND_DEG > 100) { TANGENT = BEND_R * (Math.Tan((180 - BEND_DEG) / 2 * Math.PI / 180)); }  //CE 100
                else { TANGENT = BEND_R * (Math.Tan((BEND_DEG) / 2 * Math.PI / 180)); }    //NOT CE 90                

                // The tangent is the straight length the bend uses on each side, R * tan(angle/2),
                // where an angle above 100 is taken as 180 minus the value. Example: R 150 at 90
                // degrees gives 150 * tan 45 = 150; 135 degrees is taken as 45, giving 150 * tan
                // 22.5 = 62.1. If either half minus the flange is shorter than the tangent, the
                // flange would overlap the bend.
                if ((EL_LEN1 - updated_EL_LEN < TANGENT) || (EL_LEN2 - updated_EL_LEN < TANGENT))
                {

                    // First remedy: drop to the default flange length, whatever the library gave.
                    updated_EL_LEN = unit_MMS * 10;

                    if ((EL_LEN1 - updated_EL_LEN < TANGENT) || (EL_LEN2 - updated_EL_LEN < TANGENT))
                    {
                        // Second remedy: shrink the radius of the first bend row found at either
                        // end node of the first half, so its tangent equals the shorter remaining
                        // run. Example: halves of 100 and 120 mm, a 10 mm flange and 90 degrees
                        // give min(90, 110) / tan 45 = 90 as the new radius.
                        var bEND = CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == r2_1.EL_FROM1 || r.BEND_REF_NODE == r2_1.EL_TO1).FirstOrDefault();
                        if (bEND != null)
                        {
                            bEND.BEND_R = Math.Min(EL_LEN1 - updated_EL_LEN, EL_LEN2 - updated_EL_LEN);

                            if (BEND_DEG > 100)
                                bEND.BEND_R = Math.Min(EL_LEN1 - updated_EL_LEN, EL_LEN2 - updated_EL_LEN) / (Math.Tan((180 - BEND_DEG) / 2 * Math.PI / 180)); //CE 100

                            else bEND.BEND_R = Math.Min(EL_LEN1 - updated_EL_LEN, EL_LEN2 - updated_EL_LEN) / (Math.Tan((BEND_DEG) / 2 * Math.PI / 180)); //NOT CE 90
                        }
                    }
                }


                // Live row of the first half, which receives the flange at its from end.
                var r2_1A = CII_EL_TBLs.Where(r1 => r1.EL_ID == r2_1.EL_ID1).First();

                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;

                CII_EL_TBLs.Add(new CII_EL_TBL()); //***** ADD THE FROM END FLANGE *****
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r2_1A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                // The flange runs from the first half's original from node to a new node. Its
                // copied bend and branch fields are zeroed, and its rigid row is attached at that
                // original node.
                eL_flange.EL_FROM = r2_1A.EL_FROM;
                eL_flange.EL_TO = cOOR_NODE;
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * r2_1A.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * r2_1A.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * r2_1A.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_BENDAUX = 0;
                eL_flange.EL_REF_BRAN = 0;
                //*** ADD THE FROM END FLANGE *****

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r2_1A.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r2_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = r2_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                // Read before EL_FROM is reassigned below, since this lookup needs the original
                // from node.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1A.EL_FROM).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + updated_EL_LEN * r2_1A.EL_REF_VX;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + updated_EL_LEN * r2_1A.EL_REF_VY;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + updated_EL_LEN * r2_1A.EL_REF_VZ;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r2_1.PSIZEN;

                // The first half now starts at the flange end and is shortened by one flange
                // length along its own direction, while its bend end stays in place. Example: 300
                // mm with a 10 mm flange leaves 290 mm.
                r2_1A.EL_FROM = cOOR_NODE;
                r2_1A.EL_DX = (EL_LEN1 - updated_EL_LEN) * r2_1A.EL_REF_VX;
                r2_1A.EL_DY = (EL_LEN1 - updated_EL_LEN) * r2_1A.EL_REF_VY;
                r2_1A.EL_DZ = (EL_LEN1 - updated_EL_LEN) * r2_1A.EL_REF_VZ;



                //***** ADD THE END END FLANGE *****
                var r2_1B = CII_EL_TBLs.Where(r1 => r1.EL_ID == r2_1.EL_ID2).First();

                // The second half gets its flange at its to end: a new node one flange length back
                // from the original to node, with the same rating and length as the first flange.
                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r2_1B, eL_flange);
                eL_flange.EL_ID = eL_ID;
                eL_flange.EL_FROM = cOOR_NODE;
                eL_flange.EL_TO = r2_1B.EL_TO;
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * r2_1B.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * r2_1B.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * r2_1B.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_BENDAUX = 0;
                eL_flange.EL_REF_BRAN = 0;
                //*** ADD THE END END FLANGE *****

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r2_1B.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r2_1B.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = r2_1B.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                // Original to node of the second half; First throws if it has no coordinate row.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1B.EL_TO).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - updated_EL_LEN * r2_1B.EL_REF_VX;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - updated_EL_LEN * r2_1B.EL_REF_VY;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - updated_EL_LEN * r2_1B.EL_REF_VZ;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r2_1.PSIZEN;

                // The second half now ends at the flange and is shortened by one flange length,
                // mirroring the first half.
                r2_1B.EL_TO = cOOR_NODE;
                r2_1B.EL_DX = (EL_LEN2 - updated_EL_LEN) * r2_1B.EL_REF_VX;
                r2_1B.EL_DY = (EL_LEN2 - updated_EL_LEN) * r2_1B.EL_REF_VY;
                r2_1B.EL_DZ = (EL_LEN2 - updated_EL_LEN) * r2_1B.EL_REF_VZ;
            }

            //******************************** ADD FLANGE TO REDUCER

            List<int> flanged_REDUCER_CompNos = SOURCE_TBLs.Where(
                r => r.SOUR_CONTENTS.StartsWith("SKEY ") &&
                (r.SOUR_CONTENTS.EndsWith(" REFL") || r.SOUR_CONTENTS.EndsWith(" RCFL"))).Select(r =>r.SOUR_COMP_NO).ToList();
            // Eccentric and concentric reducer components with an FL connection on node type 1 are
            // added to those found by the REFL or RCFL SKEY. Repeats are harmless under Any.
            flanged_REDUCER_CompNos.AddRange(SOURCE_TBLs.Where(r =>
                (r.SOUR_CATE == "REDUCER-ECCENTRIC" || r.SOUR_CATE == "REDUCER-CONCENTRIC") && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).ToList().Distinct().ToList());

            // Each reducer element is joined to the node type 1 and node type 2 source rows of its
            // component and to their coordinates. This gives a nominal size at each end (PSIZEN1
            // and PSIZEN2), so the two flanges can differ.
            var flanged_REDUCER_CompNodes =
            from r1 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null && flanged_REDUCER_CompNos.Any(r2 => r2 == r.EL_REF_COMP_NO))
            join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1) on r1.EL_REF_COMP_NO equals r2.SOUR_COMP_NO
            join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on r1.EL_REF_COMP_NO equals r3.SOUR_COMP_NO
            join r2A in CII_COOR_TBLs on r2.SOUR_NODE equals r2A.COOR_NODE
            join r3A in CII_COOR_TBLs on r3.SOUR_NODE equals r3A.COOR_NODE
            join r4D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals r4D.SOUR_COMP_NO into r4_4
            from r4 in r4_4.DefaultIfEmpty()
            select new
            {
                r1.EL_REF_FID,
                r1.EL_ID,
                r1.EL_LEN,
                PSIZE = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r1.EL_OD, EL_PRITERO.UNIT_L)),
                r1.EL_FROM,
                r1.EL_TO,
                r1.EL_REF_CLASS,
                PSIZEN1 = r2A.COOR_REF_PSIZEN,
                PSIZEN2 = r3A.COOR_REF_PSIZEN,
                MATL_DESC = r4 == null ? null : r4.SOUR_CONTENTS
            };

            // Snapshot as in the earlier loops; the reducer itself is edited through its live row.
            foreach (var r3_1 in flanged_REDUCER_CompNodes.ToList())
            {
                // The two ends are sized separately because they carry different nominal sizes.
                double updated_EL_LEN1 = 0; //< FLANGE AT THE FROM END
                double updated_EL_LEN2 = 0; //< FLANGE AT THE TO END

                //** Get Material + Flange Rigid ***

                fL_NUM_PSIZE150 = 150;

                // As for elbows, only ITEM-DESCRIPTION supplies a rating, and both flanges share
                // it.
                if (r3_1.MATL_DESC != null)
                {
                    int rating = 0;
                    GetRating(r3_1.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref rating);
                    if (rating > 0) fL_NUM_PSIZE150 = rating;
                }

                var r3_1A = CII_EL_TBLs.Where(r1 => r1.EL_ID == r3_1.EL_ID).First();

                //< DIRECTION OF THE REDUCER, TAKEN FROM THE ADJOINING ELEMENT WHEN NEARLY PARALLEL
                var vREDUCER = new Vector3D(r3_1A.EL_REF_VX, r3_1A.EL_REF_VY, r3_1A.EL_REF_VZ);
                // When the Y component's magnitude lies strictly between 0 and 0.25 or between 0.9
                // and 1, the element ending at the reducer's from node is checked. If its dot
                // product with the reducer exceeds 0.9 its direction is used, and below -0.9 its
                // reverse is used; otherwise the reducer keeps its own. Example: a reducer at
                // (0.995, 0.1, 0) next to (1, 0, 0) gives 0.995, so (1, 0, 0) is used. An exact 0
                // or 1 skips the test.
                if ((DoubleExtensions.Abs(vREDUCER.Y) > 0 && DoubleExtensions.Abs(vREDUCER.Y) < 0.25) || (DoubleExtensions.Abs(vREDUCER.Y) > 0.9 && DoubleExtensions.Abs(vREDUCER.Y) < 1))
                {
                    var eL_ADJ = CII_EL_TBLs.Where(r => r.EL_TO == r3_1.EL_FROM).FirstOrDefault();
                    if (eL_ADJ != null)
                    {
                        if (eL_ADJ.EL_REF_VX * vREDUCER.X + eL_ADJ.EL_REF_VY * vREDUCER.Y + eL_ADJ.EL_REF_VZ * vREDUCER.Z > 0.9)
                            vREDUCER = new Vector3D(eL_ADJ.EL_REF_VX, eL_ADJ.EL_REF_VY, eL_ADJ.EL_REF_VZ);
                        else if (eL_ADJ.EL_REF_VX * vREDUCER.X + eL_ADJ.EL_REF_VY * vREDUCER.Y + eL_ADJ.EL_REF_VZ * vREDUCER.Z < -0.9)
                            vREDUCER = new Vector3D(-eL_ADJ.EL_REF_VX, -eL_ADJ.EL_REF_VY, -eL_ADJ.EL_REF_VZ);
                    }
                }

                // The from-end flange length comes from the from-end size PSIZEN1.
                var rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                               where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                       (r.RB_REF1 == r3_1.PSIZEN1)
                               select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();
                if (rBPSize != null)
                {
                    updated_EL_LEN1 = unit_MMS * rBPSize.RB_REF2.Value;
                }
                else
                {
                    updated_EL_LEN1 = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                //***** ADD THE FROM END FLANGE *****

                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL());
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r3_1A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                eL_flange.EL_FROM = r3_1A.EL_FROM;
                eL_flange.EL_TO = cOOR_NODE;
                eL_flange.EL_RBAUX = eL_RBAUX;
                // The flange is laid along vREDUCER, which can differ from the reference direction
                // copied into it from the reducer.
                eL_flange.EL_DX = updated_EL_LEN1 * vREDUCER.X;
                eL_flange.EL_DY = updated_EL_LEN1 * vREDUCER.Y;
                eL_flange.EL_DZ = updated_EL_LEN1 * vREDUCER.Z;
                eL_flange.EL_REF_RBL = updated_EL_LEN1;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_REDAUX = 0;
                eL_flange.EL_REF_BRAN = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r3_1A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN1,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = r3_1A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                // Coordinate of the reducer's original from node, read before EL_FROM moves to the
                // new node. First throws if it is missing.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_FROM).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + updated_EL_LEN1 * vREDUCER.X;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + updated_EL_LEN1 * vREDUCER.Y;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + updated_EL_LEN1 * vREDUCER.Z;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r3_1.PSIZEN1;

                // The reducer now starts at the far end of its from-end flange.
                r3_1A.EL_FROM = cOOR_NODE;

                //***** ADD THE END END FLANGE, SIZED TO THE TO END OF THE REDUCER *****

                var pSIZE2 = StringExtensions.PSize(r3_1.PSIZEN2.ToString());

                // The to end is matched against PSIZEN2 by comparing the PSize text of both sides,
                // rather than by numeric equality as at the from end.
                rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                           where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                   (StringExtensions.PSize(r.RB_REF1.ToString()) == pSIZE2)
                           select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();
                if (rBPSize != null)
                {
                    updated_EL_LEN2 = unit_MMS * rBPSize.RB_REF2.Value;
                }
                else
                {
                    updated_EL_LEN2 = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL());
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(r3_1A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                eL_flange.EL_FROM = cOOR_NODE;
                eL_flange.EL_TO = r3_1A.EL_TO;
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN2 * vREDUCER.X;
                eL_flange.EL_DY = updated_EL_LEN2 * vREDUCER.Y;
                eL_flange.EL_DZ = updated_EL_LEN2 * vREDUCER.Z;
                eL_flange.EL_REF_RBL = updated_EL_LEN2;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                // The copy carries the reducer's own size and OD. These are replaced with the
                // to-end size and the OD derived from its NPS in the current length unit.
                eL_flange.EL_REF_PSIZE = pSIZE2;
                eL_flange.EL_OD = StringExtensions.ToDouble(StringExtensions.OD(StringExtensions.PSize_NPS(pSIZE2), EL_PRITERO.UNIT_L));
                eL_flange.EL_REDAUX = 0;
                eL_flange.EL_REF_BRAN = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = r3_1A.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = r3_1A.EL_TO,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN2,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = pSIZE2,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                // The to-end node lies one flange length back from the reducer's original to node
                // along vREDUCER.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_TO).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - updated_EL_LEN2 * vREDUCER.X;
                CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - updated_EL_LEN2 * vREDUCER.Y;
                CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - updated_EL_LEN2 * vREDUCER.Z;
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r3_1.PSIZEN2;

                // Both reducer ends have now moved inward, so its old delta and direction no
                // longer describe it.
                r3_1A.EL_TO = cOOR_NODE;

                //*** RECOMPUTE THE REDUCER BETWEEN THE 2 FLANGES ***

                var dELTA = (from r1 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_FROM)
                             from r2 in CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1A.EL_TO)
                             select new { DX = r2.COOR_X - r1.COOR_X, DY = r2.COOR_Y - r1.COOR_Y, DZ = r2.COOR_Z - r1.COOR_Z }).First();

                // The delta is rebuilt from the two new end coordinates, because the flanges can
                // differ in length and lie along vREDUCER, so the original length minus a fixed
                // amount would not fit. Example: ends at X=0 and X=200 with flanges of 20 and 15
                // leave the reducer from X=20 to X=185, a delta of 165.
                r3_1A.EL_DX = dELTA.DX;
                r3_1A.EL_DY = dELTA.DY;
                r3_1A.EL_DZ = dELTA.DZ;

                // The reference direction is recomputed from that delta and rounded to three
                // decimals, so EL_REF_V* matches the reducer's span between the flanges.
                var vNEW = new Vector3D(dELTA.DX, dELTA.DY, dELTA.DZ);
                vNEW.Normalize();
                r3_1A.EL_REF_VX = DoubleExtensions.Round(vNEW.X, 3);
                r3_1A.EL_REF_VY = DoubleExtensions.Round(vNEW.Y, 3);
                r3_1A.EL_REF_VZ = DoubleExtensions.Round(vNEW.Z, 3);
            }

            //******************************** ADD FLANGE TO TEE

            List<int> flanged_TEE_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" TEFL")).Select(r => r.SOUR_COMP_NO).ToList();
            // Tees of category TEE with an FL connection on node type 1 are added to those found
            // by the TEFL SKEY.
            flanged_TEE_CompNos.AddRange(SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEE" && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).ToList().Distinct().ToList());

            // A tee is three elements of one component: leg A runs from node type 1 into the
            // centre, and legs B and C end at node types 2 and 4. Each end node's coordinate gives
            // that leg's nominal size. The description comes from REF_MATL_TBLs through the
            // component's SOUR_MATL_ID; when no such source row exists, the join uses -1 for both
            // keys.
            var flanged_TEE_CompNodes =
            from r1A in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && flanged_TEE_CompNos.Any(n => n == r.SOUR_COMP_NO))
            join r1B in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on r1A.SOUR_COMP_NO equals r1B.SOUR_COMP_NO
            join r1C in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4) on r1A.SOUR_COMP_NO equals r1C.SOUR_COMP_NO
            join r2A in CII_EL_TBLs on new { COMP_NO = r1A.SOUR_COMP_NO, NODE = r1A.SOUR_NODE.Value } equals new { COMP_NO = r2A.EL_REF_COMP_NO.Value, NODE = r2A.EL_FROM }
            join r2B in CII_EL_TBLs on new { COMP_NO = r1B.SOUR_COMP_NO, NODE = r1B.SOUR_NODE.Value } equals new { COMP_NO = r2B.EL_REF_COMP_NO.Value, NODE = r2B.EL_TO }
            join r2C in CII_EL_TBLs on new { COMP_NO = r1C.SOUR_COMP_NO, NODE = r1C.SOUR_NODE.Value } equals new { COMP_NO = r2C.EL_REF_COMP_NO.Value, NODE = r2C.EL_TO }
            join r3A in CII_COOR_TBLs on r1A.SOUR_NODE equals r3A.COOR_NODE
            join r3B in CII_COOR_TBLs on r1B.SOUR_NODE equals r3B.COOR_NODE
            join r3C in CII_COOR_TBLs on r1C.SOUR_NODE equals r3C.COOR_NODE
            join r4D in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r2A.EL_REF_COMP_NO equals r4D.SOUR_COMP_NO into r4_4
            from r4 in r4_4.DefaultIfEmpty()
            join r5D in REF_MATL_TBLs on new { FID = (r4 != null ? r4.SOUR_FID : -1), SOUR_MATL_ID = (r4 != null ? r4.SOUR_MATL_ID : -1) } equals new { FID = r5D.MATL_FID, SOUR_MATL_ID = r5D.MATL_ID } into r5_3
            from r5 in r5_3.DefaultIfEmpty()
            select new
            {
                r2A.EL_REF_FID,
                NODE_TEE = r2A.EL_TO,
                EL_ID_A = r2A.EL_ID,
                EL_LEN_A = r2A.EL_LEN,
                PSIZE_A = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r2A.EL_OD, EL_PRITERO.UNIT_L)),
                EL_FROM_A = r2A.EL_FROM,
                EL_TO_A = r2A.EL_TO,
                EL_ID_B = r2B.EL_ID,
                EL_LEN_B = r2B.EL_LEN,
                PSIZE_B = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r2B.EL_OD, EL_PRITERO.UNIT_L)),
                EL_FROM_B = r2B.EL_FROM,
                EL_TO_B = r2B.EL_TO,
                EL_ID_C = r2C.EL_ID,
                EL_LEN_C = r2C.EL_LEN,
                PSIZE_C = StringExtensions.PSize(DoubleExtensions.NPSFROMOD(r2C.EL_OD, EL_PRITERO.UNIT_L)),
                EL_FROM_C = r2C.EL_FROM,
                EL_TO_C = r2C.EL_TO,
                PSIZEN_A = r3A.COOR_REF_PSIZEN,
                PSIZEN_B = r3B.COOR_REF_PSIZEN,
                PSIZEN_C = r3C.COOR_REF_PSIZEN,
                MATL_DESC = r5 == null ? null : r5.MATL_DESC
            };

            // Snapshot as before. Each leg is shortened at its end away from NODE_TEE, so the tee
            // centre stays where it is.
            foreach (var r4_1 in flanged_TEE_CompNodes.ToList())
            {
                // Taken as leg A's to node. The EL_FROM == NODE_TEE tests below decide, for each
                // leg, which end is the centre and which end gets the flange.
                int NODE_TEE = r4_1.NODE_TEE;  //< CENTRE NODE OF THE TEE

                // Leg lengths are read before any edit, and each one bounds the flange placed on
                // its leg.
                double TANGENT_A = r4_1.EL_LEN_A; //< LENGTH OF LEG A
                double TANGENT_B = r4_1.EL_LEN_B; //< LENGTH OF LEG B
                double TANGENT_C = r4_1.EL_LEN_C; //< LENGTH OF LEG C (BRANCH)

                //** Get Material + Flange Rigid ***

                fL_NUM_PSIZE150 = 150;

                // MATL_DESC here is a material table description, passed to GetRating without any
                // prefix stripping.
                if (r4_1.MATL_DESC != null)
                {
                    int rating = 0;
                    GetRating(r4_1.MATL_DESC, ref rating);
                    if (rating > 0) fL_NUM_PSIZE150 = rating;
                }

                var rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                               where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                       (r.RB_REF1 == r4_1.PSIZEN_A)
                               select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();

                if (rBPSize != null)
                {
                    updated_EL_LEN = unit_MMS * rBPSize.RB_REF2.Value;
                    // Example: a 60 mm leg with an 80 mm library flange fails this check and falls
                    // back to the default length.
                    if (updated_EL_LEN >= TANGENT_A) updated_EL_LEN = unit_MMS * 10; //< CHECK THAT THE FLANGE FITS WITHIN THE TEE LEG
                }
                else
                {
                    updated_EL_LEN = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                //< ****************** FLANGE R2A at FROM or TO, according eL_R2A.EL_FROM == NODE_TEE ******************

                var eL_R2A = CII_EL_TBLs.Where(r1 => r1.EL_ID == r4_1.EL_ID_A).First();

                // Leg A gets its flange at the end away from the centre. If the leg starts at the
                // centre, the flange runs from a new node to the leg's to node; otherwise it runs
                // from the leg's from node to the new node.
                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL()); //***** ADD THE FLANGE AT THE END OF LEG A *****
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(eL_R2A, eL_flange);
                eL_flange.EL_ID = eL_ID;
                if (eL_R2A.EL_FROM == NODE_TEE)
                {
                    eL_flange.EL_FROM = cOOR_NODE;
                    eL_flange.EL_TO = eL_R2A.EL_TO;
                }
                else
                {
                    eL_flange.EL_FROM = eL_R2A.EL_FROM;
                    eL_flange.EL_TO = cOOR_NODE;
                }
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * eL_R2A.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * eL_R2A.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * eL_R2A.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_BENDAUX = 0;
                eL_flange.EL_INTERSAUX = 0;
                eL_flange.EL_REF_BRAN = 0;

                // The rigid row is attached at the leg's original far end, the one that is not
                // NODE_TEE.
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = eL_R2A.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = eL_R2A.EL_FROM == NODE_TEE ? eL_R2A.EL_TO : eL_R2A.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = eL_R2A.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                // The new node is measured from the tee centre: leg length minus flange length
                // along the leg direction, forward when the leg starts at the centre and backward
                // when it ends there. Example: centre at X=0, leg A ending there with direction
                // (1,0,0), length 200 and a 30 mm flange put the new node at X=-170, 30 short of
                // the far end at -200.
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                if (eL_R2A.EL_FROM == NODE_TEE)
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VZ;
                }
                else
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VZ;
                }
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r4_1.PSIZEN_A;

                //< UPDATE THE ORIGINAL END, SET IT TO THE COOR JOINING THE FLANGE AND TEE
                if (eL_R2A.EL_FROM == NODE_TEE)
                {
                    // The leg's far end moves to the new node, so the leg keeps the centre and
                    // spans its length minus the flange.
                    eL_R2A.EL_TO = cOOR_NODE;

                }
                else
                {
                    eL_R2A.EL_FROM = cOOR_NODE;
                }
                // The delta comes from the original leg length whichever end moved, and its sign
                // is carried by the reference direction.
                eL_R2A.EL_DX = (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VX;
                eL_R2A.EL_DY = (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VY;
                eL_R2A.EL_DZ = (TANGENT_A - updated_EL_LEN) * eL_R2A.EL_REF_VZ;

                // Leg B is sized from its own end size PSIZEN_B, with the same fit check against
                // its own length.
                rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                           where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                   (r.RB_REF1 == r4_1.PSIZEN_B)
                           select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();

                if (rBPSize != null)
                {
                    updated_EL_LEN = unit_MMS * rBPSize.RB_REF2.Value;
                    if (updated_EL_LEN >= TANGENT_B) updated_EL_LEN = unit_MMS * 10; //< CHECK THAT THE FLANGE FITS WITHIN THE TEE LEG
                }
                else
                {
                    updated_EL_LEN = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                //< ****************** FLANGE R2B at FROM or TO, according eL_R2B.EL_FROM == NODE_TEE ******************

                var eL_R2B = CII_EL_TBLs.Where(r1 => r1.EL_ID == r4_1.EL_ID_B).First();

                // Same placement as for leg A, using leg B's length and direction.
                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL()); //***** ADD THE FLANGE AT THE END OF LEG B *****
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(eL_R2B, eL_flange);
                eL_flange.EL_ID = eL_ID;
                if (eL_R2B.EL_FROM == NODE_TEE)
                {
                    eL_flange.EL_FROM = cOOR_NODE;
                    eL_flange.EL_TO = eL_R2B.EL_TO;
                }
                else
                {
                    eL_flange.EL_FROM = eL_R2B.EL_FROM;
                    eL_flange.EL_TO = cOOR_NODE;
                }
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * eL_R2B.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * eL_R2B.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * eL_R2B.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_BENDAUX = 0;
                eL_flange.EL_INTERSAUX = 0;
                eL_flange.EL_REF_BRAN = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = eL_R2B.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = eL_R2B.EL_FROM == NODE_TEE ? eL_R2B.EL_TO : eL_R2B.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = eL_R2B.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                if (eL_R2B.EL_FROM == NODE_TEE)
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VZ;
                }
                else
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VZ;
                }
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r4_1.PSIZEN_B;

                //< UPDATE THE ORIGINAL END, SET IT TO THE COOR JOINING THE FLANGE AND TEE
                if (eL_R2B.EL_FROM == NODE_TEE)
                {
                    eL_R2B.EL_TO = cOOR_NODE;
                }
                else
                {
                    eL_R2B.EL_FROM = cOOR_NODE;
                }
                eL_R2B.EL_DX = (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VX;
                eL_R2B.EL_DY = (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VY;
                eL_R2B.EL_DZ = (TANGENT_B - updated_EL_LEN) * eL_R2B.EL_REF_VZ;

                // Branch leg C is sized from PSIZEN_C, so a branch of another size gets its own
                // library flange length.
                rBPSize = (from r in LIB_RB_TBL.DB_RB_TBLs
                           where (r.RB_RATI == fL_NUM_PSIZE150) &&
                                   (r.RB_REF1 == r4_1.PSIZEN_C)
                           select new { r.RB_REF1, r.RB_REF2 }).FirstOrDefault();

                if (rBPSize != null)
                {
                    updated_EL_LEN = unit_MMS * rBPSize.RB_REF2.Value;
                    if (updated_EL_LEN >= TANGENT_C) updated_EL_LEN = unit_MMS * 10; //< CHECK THAT THE FLANGE FITS WITHIN THE TEE LEG
                }
                else
                {
                    updated_EL_LEN = unit_MMS * 10; //< IF NOT FOUND IN LIBRARY, DEFAULT TO 10MM
                }

                //< ****************** FLANGE R2C at FROM or TO, according eL_R2C.EL_FROM == NODE_TEE ******************

                var eL_R2C = CII_EL_TBLs.Where(r1 => r1.EL_ID == r4_1.EL_ID_C).First();

                // Same placement again for branch leg C.
                eL_ID++;
                eL_RBAUX++;
                cOOR_NODE += 10;
                eL_REF_COMP_NO--;
                CII_EL_TBLs.Add(new CII_EL_TBL()); //***** ADD THE FLANGE AT THE END OF LEG C *****
                eL_flange = CII_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(eL_R2C, eL_flange);
                eL_flange.EL_ID = eL_ID;
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_FROM = cOOR_NODE;
                if (eL_R2C.EL_FROM == NODE_TEE)
                {
                    eL_flange.EL_FROM = cOOR_NODE;
                    eL_flange.EL_TO = eL_R2C.EL_TO;
                }
                else
                {
                    eL_flange.EL_FROM = eL_R2C.EL_FROM;
                    eL_flange.EL_TO = cOOR_NODE;
                }
                eL_flange.EL_RBAUX = eL_RBAUX;
                eL_flange.EL_DX = updated_EL_LEN * eL_R2C.EL_REF_VX;
                eL_flange.EL_DY = updated_EL_LEN * eL_R2C.EL_REF_VY;
                eL_flange.EL_DZ = updated_EL_LEN * eL_R2C.EL_REF_VZ;
                eL_flange.EL_REF_RBL = updated_EL_LEN;
                eL_flange.EL_REF_CLASS = "FLSO";
                eL_flange.EL_REF_COMP_NO = eL_REF_COMP_NO;
                eL_flange.EL_BENDAUX = 0;
                eL_flange.EL_INTERSAUX = 0;
                eL_flange.EL_REF_BRAN = 0;

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                {
                    RIGI_FID = eL_R2C.EL_REF_FID,
                    RIGI_ID = eL_RBAUX,
                    RIGI_REF_NODE = eL_R2C.EL_FROM == NODE_TEE ? eL_R2C.EL_TO : eL_R2C.EL_FROM,
                    RIGI_REF_TAG = "FLG",
                    RIGI_REF_CONN = "SO",
                    RIGI_REF_RBL = updated_EL_LEN,
                    RIGI_REF_RATI = fL_NUM_PSIZE150,
                    RIGI_REF_PSIZE = eL_R2C.EL_REF_PSIZE,
                    RIGI_REF_CLASS = "FLSO",
                    RIGI_REF_COMP_NO = eL_REF_COMP_NO,
                    RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                    RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                }); //RIGI_UNIT_WEIGHT is in KGS/(KGS/M)

                eL_flange = CII_EL_TBLs.Last();
                cOOR_flange = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = cOOR_flange.COOR_FID });
                if (eL_R2C.EL_FROM == NODE_TEE)
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X + (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y + (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z + (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VZ;
                }
                else
                {
                    CII_COOR_TBLs.Last().COOR_X = cOOR_flange.COOR_X - (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VX;
                    CII_COOR_TBLs.Last().COOR_Y = cOOR_flange.COOR_Y - (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VY;
                    CII_COOR_TBLs.Last().COOR_Z = cOOR_flange.COOR_Z - (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VZ;
                }
                CII_COOR_TBLs.Last().COOR_REF_PSIZEN = r4_1.PSIZEN_C;

                //< UPDATE THE ORIGINAL END, SET IT TO THE COOR JOINING THE FLANGE AND TEE
                if (eL_R2C.EL_FROM == NODE_TEE)
                {
                    eL_R2C.EL_TO = cOOR_NODE;
                }
                else
                {
                    eL_R2C.EL_FROM = cOOR_NODE;
                }
                eL_R2C.EL_DX = (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VX;
                eL_R2C.EL_DY = (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VY;
                eL_R2C.EL_DZ = (TANGENT_C - updated_EL_LEN) * eL_R2C.EL_REF_VZ;
            }

            //******************************** MERGE GASKETS INTO THE ADJOINING FLANGES

            var flanged_REDUCER_CompNodesGasket =
                from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASKET" && r.EL_REF_GASKET == 0)
                from r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "GASKET" && (NodesFlange.Contains(r.EL_FROM) || NodesFlange.Contains(r.EL_TO)))
                where !(r1.EL_FROM != r2.EL_FROM && r1.EL_FROM != r2.EL_TO && r1.EL_TO != r2.EL_FROM) || r1.EL_TO == r2.EL_TO
                orderby r2.EL_ID
                select new
                {
                    // Every unmerged gasket is paired with each non-gasket element that touches a
                    // FLANGE end node and shares a node with it. By De Morgan the where clause
                    // reads G.FROM = F.FROM, G.FROM = F.TO, G.TO = F.FROM or G.TO = F.TO. Pairs
                    // are sorted by the element's EL_ID, and these fields are read from the live
                    // rows as each pair is reached in the loop.
                    r1.EL_REF_GASKET,
                    G_FROM = r1.EL_FROM, G_TO = r1.EL_TO, G_ID = r1.EL_ID, G_DX = r1.EL_DX, G_DY = r1.EL_DY, G_DZ = r1.EL_DZ,
                    F_FROM = r2.EL_FROM, F_TO = r2.EL_TO, F_ID = r2.EL_ID, F_DX = r2.EL_DX, F_DY = r2.EL_DY, F_DZ = r2.EL_DZ
                };
            // The loop changes only fields of existing rows and never the list itself, so
            // enumerating the sorted query stays valid.
            foreach (var r5_1 in flanged_REDUCER_CompNodesGasket)
            {
                // Because the values are read live, a gasket already merged into an element with a
                // lower EL_ID shows 1 here. Each gasket is therefore merged only into the first
                // element, in EL_ID order, that shares a node with it.
                if (r5_1.EL_REF_GASKET == 0)
                {
                    // The gasket ends where the element starts, so the element is extended back to
                    // the gasket's from node and adds the gasket's delta. Example: a gasket of
                    // (0,0,3) followed by an element of (0,0,50) gives one element of (0,0,53).
                    if (r5_1.G_TO == r5_1.F_FROM)
                    {
                        var eL = CII_EL_TBLs.Where(r => r.EL_ID == r5_1.F_ID).First();
                        eL.EL_FROM = r5_1.G_FROM;
                        eL.EL_DX = r5_1.F_DX + r5_1.G_DX;
                        eL.EL_DY = r5_1.F_DY + r5_1.G_DY;
                        eL.EL_DZ = r5_1.F_DZ + r5_1.G_DZ;
                    }
                    else if (r5_1.G_FROM == r5_1.F_TO)
                    {
                        // The gasket starts where the element ends, so the element is extended to
                        // the gasket's to node and the deltas are added.
                        var eL = CII_EL_TBLs.Where(r => r.EL_ID == r5_1.F_ID).First();
                        eL.EL_TO = r5_1.G_TO;
                        eL.EL_DX = r5_1.F_DX + r5_1.G_DX;
                        eL.EL_DY = r5_1.F_DY + r5_1.G_DY;
                        eL.EL_DZ = r5_1.F_DZ + r5_1.G_DZ;
                    }
                    else if (r5_1.G_TO == r5_1.F_TO)
                    {
                        // Both end at the same node, so the element is cut back to the gasket's
                        // from node and the gasket's delta is subtracted.
                        var eL = CII_EL_TBLs.Where(r => r.EL_ID == r5_1.F_ID).First();
                        eL.EL_TO = r5_1.G_FROM;
                        eL.EL_DX = r5_1.F_DX - r5_1.G_DX;
                        eL.EL_DY = r5_1.F_DY - r5_1.G_DY;
                        eL.EL_DZ = r5_1.F_DZ - r5_1.G_DZ;
                    }
                    else if (r5_1.G_FROM == r5_1.F_FROM)
                    {
                        // Both start at the same node, so the element now starts at the gasket's
                        // to node and its delta is reduced by the gasket's.
                        var eL = CII_EL_TBLs.Where(r => r.EL_ID == r5_1.F_ID).First();
                        eL.EL_FROM = r5_1.G_TO;
                        eL.EL_DX = r5_1.F_DX - r5_1.G_DX;
                        eL.EL_DY = r5_1.F_DY - r5_1.G_DY;
                        eL.EL_DZ = r5_1.F_DZ - r5_1.G_DZ;
                    }
                    // The where clause ensures one of the four cases applied, so the gasket is
                    // marked only after its single merge.
                    CII_EL_TBLs.Where(r => r.EL_ID == r5_1.G_ID).First().EL_REF_GASKET = 1;
                }
            }

            // Gaskets are deleted only after all merges, so the live reads and EL_ID lookups in
            // the loop still find them. Every element marked 1 is removed here.
            CII_EL_TBLs.RemoveAll(r => r.EL_REF_GASKET == 1);
        }
    }
}

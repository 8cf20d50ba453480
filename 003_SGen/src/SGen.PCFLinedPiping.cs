/*
 * Splits flanged pipes, elbows, reducers and tees in the element table so that a short "FLSO"
 * element sits at each flanged end. Each flange also gets a rigid record in CII_RIGID_TBLs and a
 * new node in CII_COOR_TBLs, and the original element keeps the shortened middle. Which components
 * count as flanged comes from SOURCE_TBLs rows: either an SKEY suffix or a category row with
 * connection "FL". Flange length comes from the LIB_RB_TBL library or a 10-unit fallback, and the
 * rating comes from GetRating on material text, defaulting to 150. Four counters shared by every
 * pass (element id, rigid id, node number and negative component number) advance together per
 * flange, and later passes read the tables as earlier passes left them. A last pass merges each
 * gasket element with the elements it touches and deletes those neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// eL_ID is the caller's element-id counter: it rises by one for each flange element added,
        /// and the caller sees the final value. uNITS_WEIGHT is copied unchanged onto every rigid
        /// record created here.
        /// </summary>
        private void ProcessforLinedPiping_PCF(ref int eL_ID, string uNITS_WEIGHT)
        {
            // Default rating written to a rigid record when no material text yields a positive
            // rating. Each component's loop iteration resets it, so one component's rating never
            // leaks into the next.
            var rating = 150;
            // rating_ starts at the highest EL_RBAUX in use and is advanced before each flange.
            // The same value becomes both the new element's EL_RBAUX and its rigid record's
            // RIGI_ID, which ties the two rows together.
            var rating_ = CII_EL_TBLs.Max(r => r.EL_RBAUX);//initial values
            // REFID is the smaller of 0 and the lowest existing EL_REF_COMP_NO, and it is
            // decremented before each use. New flange numbers are therefore negative and below
            // every component number already on an element. Example: lowest existing 5 gives REFID
            // 0, so the first flange gets -1; lowest existing -3 gives -4.
            var REFID = Math.Min(0, CII_EL_TBLs.Count(r => r.EL_REF_COMP_NO != null) == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));
            // New nodes are numbered upward from the highest existing node in steps of 10, so they
            // never collide with existing nodes. Example: highest node 1230 gives the first two
            // new nodes 1240 and 1250.
            var nODE_ = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            var nodesFlange = SOURCE_TBLs.Where(r => r.SOUR_CATE.StartsWith("FLANGE") && (r.SOUR_NODE_TYPE == 1 || r.SOUR_NODE_TYPE == 2) && r.SOUR_NODE != null).Select(r => r.SOUR_NODE.Value).ToList();
            // Component numbers of pipes whose SKEY line ends in " FPFL"; these pipes get a flange
            // at both ends.
            var flanged_PIPE_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" FPFL")).Select(r => r.SOUR_COMP_NO).ToList();
            // Every flange length taken from the library or from the 10.0 fallback is multiplied
            // by this factor. The factor is 1/25.4 when the length unit is inch and 1 otherwise.
            double n_Add = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 0.03937007874015748 : 1;
            // Each element of a flanged pipe is inner-joined to the coordinate of its from node,
            // so an element whose from node has no coordinate row is skipped. That coordinate
            // supplies the size passed to the library lookup. The ITEM-DESCRIPTION join is a left
            // join, so MATL_DESC is null when the component has no such line.
            var Ds = (
                from r1 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue && flanged_PIPE_CompNos.Contains(r.EL_REF_COMP_NO.Value))
                join r1A in CII_COOR_TBLs on r1.EL_FROM equals r1A.COOR_NODE
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals (int?)r2.SOUR_COMP_NO into r2D
                from r2 in r2D.DefaultIfEmpty()
                select new
                {
                    EL_REF_FID = r1.EL_REF_FID,
                    EL_ID = r1.EL_ID,
                    EL_LEN = r1.EL_LEN,
                    EL_REF_COMP_NO = r1.EL_REF_COMP_NO,
                    PSIZEN = r1A.COOR_REF_PSIZEN,
                    MATL_DESC = r2 == null ? null : r2.SOUR_CONTENTS
                });
            // The results are materialised first because the loop appends to CII_EL_TBLs, which
            // the query reads. Enumerating a List while adding to it would throw, and the new
            // flange rows must not be picked up as pipes.
            foreach (var item in Ds.ToList())
            {
                // The projection holds copies of values, so the live element row is fetched by id;
                // its node links and deltas are rewritten below.
                var items = CII_EL_TBLs.Where(r => r.EL_ID == item.EL_ID).First();
                double rb_calc = 0.0;
                rating = 150;
                if (item.MATL_DESC != null)
                {
                    var ratingcalc = 0;
                    // The "ITEM-DESCRIPTION" keyword is stripped before parsing. Only a positive
                    // parsed rating replaces 150.
                    GetRating(item.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref ratingcalc);
                    if (ratingcalc > 0) rating = ratingcalc;
                }
                else
                {
                    // Without an ITEM-DESCRIPTION, the rating comes from the material reference
                    // table: the first row whose file id and item code match an ITEM-CODE or
                    // MATERIAL-IDENTIFIER line. The match is limited to this pipe's component
                    // number.
                    var cat = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r.SOUR_COMP_NO == item.EL_REF_COMP_NO).Select(r => new { SOUR_COMP_NO = r.SOUR_COMP_NO, SOUR_FID = r.SOUR_FID, SOUR_MATL_ID = r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim() });
                    var matdesc = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ") && r.SOUR_COMP_NO == item.EL_REF_COMP_NO).Select(r => new { SOUR_COMP_NO = r.SOUR_COMP_NO, SOUR_FID = r.SOUR_FID, SOUR_MATL_ID = r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim() });
                    // Both joins are left joins, so a material row survives the where clause when
                    // either its ITEM-CODE text or its MATERIAL-IDENTIFIER text equals the row's
                    // item code within the same file id. The first surviving row in REF_MATL_TBLs
                    // order is used.
                    var rstd =
                        (from r1 in REF_MATL_TBLs
                         join r2A in cat on new { MATL_FID = r1.MATL_FID, ITEM_CODE = r1.MATL_ITEM_CODE } equals new { MATL_FID = r2A.SOUR_FID, ITEM_CODE = r2A.ITEM_CODE } into r2AD
                         from r2A in r2AD.DefaultIfEmpty()
                         join r2B in matdesc on new { MATL_FID = r1.MATL_FID, ITEM_CODE = r1.MATL_ITEM_CODE } equals new { MATL_FID = r2B.SOUR_FID, ITEM_CODE = r2B.ITEM_CODE } into r2BD
                         from r2B in r2BD.DefaultIfEmpty()
                         where !(r2A == null && r2B == null)
                         select new
                         {
                             MATL_DESC = r1.MATL_DESC,
                         }).FirstOrDefault();
                    // With no matching material row the rating stays at 150.
                    if (rstd != null)
                    {
                        var ratingcalc = 0;
                        GetRating(rstd.MATL_DESC.Trim(), ref ratingcalc);
                        if (ratingcalc > 0) rating = ratingcalc;
                    }
                }
                // Takes the first library row matching the file id, a length 1e-6 below the
                // element length, and the from-node size. Its RB_REF2 becomes the flange length at
                // both ends of the pipe.
                var rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(items.EL_REF_FID, items.EL_LEN - 1e-6, item.PSIZEN))
                    .Select(r => new
                    {
                        RB_REF1 = r.RB_REF1,
                        RB_REF2 = r.RB_REF2,
                    }).FirstOrDefault();
                // When no library row matches, the flange length falls back to 10 scaled by n_Add.
                if (rbs != null)
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                else
                    rb_calc = n_Add * 10.0;
                // Two flanges that would meet or overlap are both cut to a third of the pipe,
                // leaving a middle third. Example: length 30 and flange 20 gives 40 >= 30, so the
                // flange becomes 10 and the middle is also 10.
                if (rb_calc * 2 >= item.EL_LEN)
                {
                    rb_calc = item.EL_LEN / 3;
                }

                {
                    // All four counters advance together before each flange, so element id, rigid
                    // id, node number and component number are fresh for this flange.
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    // The empty row is appended first and then fetched with Last() so its fields
                    // can be filled in place.
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    // The flange inherits every field of the pipe and then has its identity and
                    // geometry overwritten. EL_FROM is read here, before the pipe is re-pointed
                    // below, so the flange starts at the pipe's original start node.
                    CII_EL_TBL.CopyFieldValues(items, r1);
                    r1.EL_ID = eL_ID;
                    r1.EL_FROM = items.EL_FROM;
                    r1.EL_TO = nODE_;
                    r1.EL_RBAUX = rating_;
                    // The flange delta is its length times the pipe's direction vector. Example:
                    // flange 10 along (0,0,1) gives delta (0,0,10).
                    r1.EL_DX = rb_calc * items.EL_REF_VX;
                    r1.EL_DY = rb_calc * items.EL_REF_VY;
                    r1.EL_DZ = rb_calc * items.EL_REF_VZ;
                    r1.EL_REF_RBL = rb_calc;
                    r1.EL_REF_CLASS = "FLSO";
                    // A negative component number keeps the flange out of every component-number
                    // list built from the tables.
                    r1.EL_REF_COMP_NO = REFID;
                    r1.EL_REF_BRAN = 0;
                    // The rigid record sits at the pipe's original start node. It carries the same
                    // length, rating, size and component number as the flange element, and its
                    // RIGI_ID equals the element's EL_RBAUX.
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = item.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = items.EL_FROM,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = items.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    // The new node is placed from the existing start-node coordinate; First()
                    // throws if that node has no coordinate row.
                    var r1A = CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_FROM).First();
                    // The new node inherits the start node's file id, and its position is the
                    // start node plus flange length along the pipe direction.
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = r1A.COOR_FID });
                    var r2A = CII_COOR_TBLs.Last();
                    r2A.COOR_X = r1A.COOR_X + rb_calc * items.EL_REF_VX;
                    r2A.COOR_Y = r1A.COOR_Y + rb_calc * items.EL_REF_VY;
                    r2A.COOR_Z = r1A.COOR_Z + rb_calc * items.EL_REF_VZ;
                    r2A.COOR_REF_PSIZEN = item.PSIZEN;

                    // The pipe now begins at the flange's far end; this must come after the flange
                    // copied the original start node.
                    items.EL_FROM = nODE_;

                    // Second flange at the pipe's end node, built the same way but pointing into
                    // the original end node.
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r3 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(items, r3);
                    r3.EL_ID = eL_ID;
                    r3.EL_FROM = nODE_;
                    r3.EL_TO = items.EL_TO;
                    r3.EL_RBAUX = rating_;
                    r3.EL_DX = rb_calc * items.EL_REF_VX;
                    r3.EL_DY = rb_calc * items.EL_REF_VY;
                    r3.EL_DZ = rb_calc * items.EL_REF_VZ;
                    r3.EL_REF_RBL = rb_calc;
                    r3.EL_REF_CLASS = "FLSO";
                    r3.EL_REF_COMP_NO = REFID;
                    r3.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = item.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = items.EL_TO,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = items.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    // The second new node is stepped back from the original end node by the flange
                    // length against the pipe direction.
                    var rT_COOR_ = CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_TO).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = rT_COOR_.COOR_FID });
                    var rT_COOR_1 = CII_COOR_TBLs.Last();
                    rT_COOR_1.COOR_X = rT_COOR_.COOR_X - rb_calc * items.EL_REF_VX;
                    rT_COOR_1.COOR_Y = rT_COOR_.COOR_Y - rb_calc * items.EL_REF_VY;
                    rT_COOR_1.COOR_Z = rT_COOR_.COOR_Z - rb_calc * items.EL_REF_VZ;
                    rT_COOR_1.COOR_REF_PSIZEN = item.PSIZEN;

                    // The pipe now ends where the second flange starts.
                    items.EL_TO = nODE_;
                    // The pipe keeps the length left between the two flanges. Example: length 30
                    // and flange 10 along (1,0,0) gives delta (10,0,0). EL_LEN itself is not
                    // changed here.
                    items.EL_DX = (item.EL_LEN - 2 * rb_calc) * items.EL_REF_VX;
                    items.EL_DY = (item.EL_LEN - 2 * rb_calc) * items.EL_REF_VY;
                    items.EL_DZ = (item.EL_LEN - 2 * rb_calc) * items.EL_REF_VZ;
                }
            }

            // Flanged elbows are taken from SKEY lines ending in " BEFL" and from ELBOW rows with
            // node type 1 and connection "FL". A component in both lists appears twice, which
            // Contains ignores.
            var flanged_ELBOW_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" BEFL")).Select(r => r.SOUR_COMP_NO).ToList();
            flanged_ELBOW_CompNos.AddRange(SOURCE_TBLs.Where(r => r.SOUR_CATE == "ELBOW" && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).Distinct().ToList());
            // Pairs two flanged-elbow elements where the first ends on the node where the second
            // starts and a bend record sits on that node: the two legs meeting at the bend. The
            // size comes from the first leg's start coordinate, and MATL_DESC comes from an
            // optional ITEM-DESCRIPTION line.
            var Buttwelds1 = (
                from r1 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue && flanged_ELBOW_CompNos.Contains(r.EL_REF_COMP_NO.Value))
                join r1A in CII_COOR_TBLs on r1.EL_FROM equals r1A.COOR_NODE
                join r2 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue && flanged_ELBOW_CompNos.Contains(r.EL_REF_COMP_NO.Value)) on r1.EL_TO equals r2.EL_FROM
                join r3 in CII_BEND_TBLs on r1.EL_TO equals r3.BEND_REF_NODE
                join r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals (int?)r4.SOUR_COMP_NO into r4D
                from r4 in r4D.DefaultIfEmpty()
                select new
                {
                    EL_REF_FID = r1.EL_REF_FID,
                    EL_ID1 = r1.EL_ID,
                    EL_LEN1 = r1.EL_LEN,
                    PSIZE1 = r1.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM1 = r1.EL_FROM,
                    EL_TO1 = r1.EL_TO,
                    EL_ID2 = r2.EL_ID,
                    EL_LEN2 = r2.EL_LEN,
                    PSIZE2 = r2.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM2 = r2.EL_FROM,
                    EL_TO2 = r2.EL_TO,
                    BEND_ID = r3.BEND_ID,
                    BEND_R = r3.BEND_R,
                    BEND_DEG = r3.BEND_DEG,
                    PSIZEN = r1A.COOR_REF_PSIZEN,
                    MATL_DESC = r4 == null ? null : r4.SOUR_CONTENTS,
                });
            // Materialised before the loop because flange elements are appended to CII_EL_TBLs
            // inside it.
            foreach (var item in Buttwelds1.ToList())
            {
                double rb_calc = 0.0;
                rating = 150;
                // Unlike pipes, elbows without an ITEM-DESCRIPTION line do not consult the
                // material table and keep rating 150.
                if (item.MATL_DESC != null)
                {
                    var ratingcalc = 0;
                    GetRating(item.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref ratingcalc);
                    if (ratingcalc > 0) rating = ratingcalc;
                }
                // One lookup, using the first leg's length and size, gives the flange length for
                // both legs of the elbow.
                var rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(item.EL_REF_FID, item.EL_LEN1 - 1e-6, item.PSIZEN))
                      .Select(r => new
                      {
                          RB_REF1 = r.RB_REF1,
                          RB_REF2 = r.RB_REF2,
                      }).FirstOrDefault();
                if (rbs != null)
                {
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                }
                else
                    rb_calc = n_Add * 10.0;

                {
                    double theta = item.BEND_DEG;
                    double height1 = 0.0;
                    // height1 is the bend radius times the tangent of half the angle, using 180
                    // minus BEND_DEG when BEND_DEG exceeds 100. Example: R 150 at 90 degrees gives
                    // 150·tan 45° = 150; R 150 at 135 gives 150·tan 22.5° ≈ 62.1.
                    if (theta > 100)
                    {
                        height1 = item.BEND_R * Math.Tan((180 - theta) / 2 * Math.PI / 180);
                    }
                    else
                    {
                        height1 = item.BEND_R * Math.Tan(theta / 2 * Math.PI / 180);
                    }
                    // A leg too short to hold both the flange and height1 first retries with the
                    // 10-unit fallback flange.
                    if ((item.EL_LEN1 - rb_calc < height1) || (item.EL_LEN2 - rb_calc < height1))
                    {
                        rb_calc = n_Add * 10;
                        // If a leg is still too short, the bend radius is reset so that height1
                        // equals the shorter leg minus the flange. Example: legs 100 and 120,
                        // flange 10, 90 degrees: min(90, 110) / tan 45° gives R 90, and height1
                        // becomes 90.
                        if ((item.EL_LEN1 - rb_calc < height1) || (item.EL_LEN2 - rb_calc < height1))
                        {
                            var rrr = CII_BEND_TBLs.Where(r => r.BEND_ID == item.BEND_ID).FirstOrDefault();
                            if (rrr != null)
                            {
                                rrr.BEND_R = Math.Min(item.EL_LEN1 - rb_calc, item.EL_LEN2 - rb_calc);
                                if (theta > 100)
                                {
                                    rrr.BEND_R = Math.Min(item.EL_LEN1 - rb_calc, item.EL_LEN2 - rb_calc) / Math.Tan((180 - theta) / 2 * Math.PI / 180);
                                }
                                else
                                {
                                    rrr.BEND_R = Math.Min(item.EL_LEN1 - rb_calc, item.EL_LEN2 - rb_calc) / Math.Tan(theta / 2 * Math.PI / 180);
                                }
                            }
                        }
                    }

                    // The first element starting at the first leg's start node takes the flange at
                    // that outer end.
                    var r2A = CII_EL_TBLs.Where(r => r.EL_FROM == item.EL_FROM1).First();

                    {
                        // Flange at the outer end of the first leg, pointing away from that end
                        // along the leg's direction.
                        eL_ID++;
                        rating_++;
                        nODE_ += 10;
                        REFID--;
                        CII_EL_TBLs.Add(new CII_EL_TBL() { });
                        var r2 = CII_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r2A, r2);
                        r2.EL_ID = eL_ID;
                        r2.EL_FROM = r2A.EL_FROM;
                        r2.EL_TO = nODE_;
                        r2.EL_RBAUX = rating_;
                        r2.EL_DX = rb_calc * r2A.EL_REF_VX;
                        r2.EL_DY = rb_calc * r2A.EL_REF_VY;
                        r2.EL_DZ = rb_calc * r2A.EL_REF_VZ;
                        r2.EL_REF_RBL = rb_calc;
                        r2.EL_REF_CLASS = "FLSO";
                        r2.EL_REF_COMP_NO = REFID;
                        // Bend and branch links inherited from the leg are cleared on the flange
                        // copy.
                        r2.EL_BENDAUX = 0;
                        r2.EL_REF_BRAN = 0;
                        CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                        {
                            RIGI_FID = r2A.EL_REF_FID,
                            RIGI_ID = rating_,
                            RIGI_REF_NODE = r2A.EL_FROM,
                            RIGI_REF_TAG = "FLG",
                            RIGI_REF_CONN = "SO",
                            RIGI_REF_RBL = rb_calc,
                            RIGI_REF_RATI = rating,
                            RIGI_REF_PSIZE = r2A.EL_REF_PSIZE,
                            RIGI_REF_CLASS = "FLSO",
                            RIGI_REF_COMP_NO = REFID,
                            RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                            RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                        });
                        var r3A = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2A.EL_FROM).First();
                        CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = r3A.COOR_FID });
                        var r3B = CII_COOR_TBLs.Last();
                        r3B.COOR_X = r3A.COOR_X + rb_calc * r2A.EL_REF_VX;
                        r3B.COOR_Y = r3A.COOR_Y + rb_calc * r2A.EL_REF_VY;
                        r3B.COOR_Z = r3A.COOR_Z + rb_calc * r2A.EL_REF_VZ;
                        r3B.COOR_REF_PSIZEN = item.PSIZEN;

                        // The first leg now starts at the flange's far end, and its delta covers
                        // the leg length minus the flange.
                        r2A.EL_FROM = nODE_;
                        r2A.EL_DX = (item.EL_LEN1 - rb_calc) * r2A.EL_REF_VX;
                        r2A.EL_DY = (item.EL_LEN1 - rb_calc) * r2A.EL_REF_VY;
                        r2A.EL_DZ = (item.EL_LEN1 - rb_calc) * r2A.EL_REF_VZ;
                    }
                    // The first element ending at the second leg's end node takes the second
                    // flange at that outer end.
                    var r2B = CII_EL_TBLs.Where(r => r.EL_TO == item.EL_TO2).First();

                    {
                        // Flange at the outer end of the second leg, its node stepped back from
                        // that end against the leg direction.
                        eL_ID++;
                        rating_++;
                        nODE_ += 10;
                        REFID--;
                        CII_EL_TBLs.Add(new CII_EL_TBL() { });
                        var r2 = CII_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r2B, r2);
                        r2.EL_ID = eL_ID;
                        r2.EL_FROM = nODE_;
                        r2.EL_TO = r2B.EL_TO;
                        r2.EL_RBAUX = rating_;
                        r2.EL_DX = rb_calc * r2B.EL_REF_VX;
                        r2.EL_DY = rb_calc * r2B.EL_REF_VY;
                        r2.EL_DZ = rb_calc * r2B.EL_REF_VZ;
                        r2.EL_REF_RBL = rb_calc;
                        r2.EL_REF_CLASS = "FLSO";
                        r2.EL_REF_COMP_NO = REFID;
                        r2.EL_BENDAUX = 0;
                        r2.EL_REF_BRAN = 0;
                        CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                        {
                            RIGI_FID = r2B.EL_REF_FID,
                            RIGI_ID = rating_,
                            RIGI_REF_NODE = r2B.EL_TO,
                            RIGI_REF_TAG = "FLG",
                            RIGI_REF_CONN = "SO",
                            RIGI_REF_RBL = rb_calc,
                            RIGI_REF_RATI = rating,
                            RIGI_REF_PSIZE = r2B.EL_REF_PSIZE,
                            RIGI_REF_CLASS = "FLSO",
                            RIGI_REF_COMP_NO = REFID,
                            RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                            RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                        });
                        var r3A = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2B.EL_TO).First();
                        CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = r3A.COOR_FID });
                        var r3B = CII_COOR_TBLs.Last();
                        r3B.COOR_X = r3A.COOR_X - rb_calc * r2B.EL_REF_VX;
                        r3B.COOR_Y = r3A.COOR_Y - rb_calc * r2B.EL_REF_VY;
                        r3B.COOR_Z = r3A.COOR_Z - rb_calc * r2B.EL_REF_VZ;
                        r3B.COOR_REF_PSIZEN = item.PSIZEN;

                        // The second leg now ends where its flange starts, and its delta covers
                        // the leg length minus the flange.
                        r2B.EL_TO = nODE_;
                        r2B.EL_DX = (item.EL_LEN2 - rb_calc) * r2B.EL_REF_VX;
                        r2B.EL_DY = (item.EL_LEN2 - rb_calc) * r2B.EL_REF_VY;
                        r2B.EL_DZ = (item.EL_LEN2 - rb_calc) * r2B.EL_REF_VZ;
                    }
                }
            }

            // Flanged reducers are taken from SKEY lines ending in " REFL" or " RCFL" and from
            // eccentric or concentric reducer rows with node type 1 and connection "FL".
            var flanged_REDUCER_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && (r.SOUR_CONTENTS.EndsWith(" REFL") || r.SOUR_CONTENTS.EndsWith(" RCFL"))).Select(r => r.SOUR_COMP_NO).ToList();
            flanged_REDUCER_CompNos.AddRange(SOURCE_TBLs.Where(r => (r.SOUR_CATE == "REDUCER-ECCENTRIC" || r.SOUR_CATE == "REDUCER-CONCENTRIC") && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).Distinct().ToList());
            // Each reducer element is joined to its node-type-1 and node-type-2 source rows and
            // their coordinates. PSIZEN1 is the size at end 1 and PSIZEN2 the size at end 2, each
            // of which gets its own flange length.
            var Buttwelds2 = (
                from r1 in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue && flanged_REDUCER_CompNos.Contains(r.EL_REF_COMP_NO.Value))
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1) on r1.EL_REF_COMP_NO equals (int?)r2.SOUR_COMP_NO
                join r3 in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on r1.EL_REF_COMP_NO equals (int?)r3.SOUR_COMP_NO
                join r2A in CII_COOR_TBLs on r2.SOUR_NODE equals (int?)r2A.COOR_NODE
                join r3A in CII_COOR_TBLs on r3.SOUR_NODE equals (int?)r3A.COOR_NODE
                join r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.EL_REF_COMP_NO equals (int?)r4.SOUR_COMP_NO into r4D
                from r4 in r4D.DefaultIfEmpty()
                select new
                {
                    EL_REF_FID = r1.EL_REF_FID,
                    EL_ID = r1.EL_ID,
                    EL_LEN = r1.EL_LEN,
                    PSIZE = r1.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM = r1.EL_FROM,
                    EL_TO = r1.EL_TO,
                    EL_REF_CLASS = r1.EL_REF_CLASS,
                    PSIZEN1 = r2A.COOR_REF_PSIZEN,
                    PSIZEN2 = r3A.COOR_REF_PSIZEN,
                    MATL_DESC = r4 == null ? null : r4.SOUR_CONTENTS,
                });
            // Materialised before the loop because flanges are appended to CII_EL_TBLs inside it.
            foreach (var item in Buttwelds2.ToList())
            {
                double rb_calc = 0.0;
                double rb_calc2 = 0.0;
                rating = 150;
                if (item.MATL_DESC != null)
                {
                    var ratingcalc = 0;
                    GetRating(item.MATL_DESC.Replace("ITEM-DESCRIPTION", "").Trim(), ref ratingcalc);
                    if (ratingcalc > 0) rating = ratingcalc;
                }
                // The live reducer row, re-pointed to both flanges and given a recomputed delta
                // and direction at the end of this iteration.
                var items = CII_EL_TBLs.Where(r => r.EL_ID == item.EL_ID).First();
                // vec is the direction used to place both flanges; it starts as the reducer's own
                // direction.
                var vec = new Vector3D(items.EL_REF_VX, items.EL_REF_VY, items.EL_REF_VZ);
                // When the Y component is nonzero but below 0.25, or above 0.9 but below 1, vec is
                // replaced by the direction of the element ending at the reducer's start, if that
                // direction is within a dot product of 0.9 (reversed when within -0.9). Example:
                // vec (0.995, 0.1, 0) next to (1, 0, 0) gives a dot of 0.995, so vec becomes (1,
                // 0, 0).
                if ((vec.Y.Abs() > 0 && vec.Y.Abs() < 0.25) || (vec.Y.Abs() > 0.9 && vec.Y.Abs() < 1))
                {
                    var adjacent = CII_EL_TBLs.Where(r => r.EL_TO == item.EL_FROM).FirstOrDefault();
                    if (adjacent != null)
                    {
                        if (adjacent.EL_REF_VX * vec.X + adjacent.EL_REF_VY * vec.Y + adjacent.EL_REF_VZ * vec.Z > 0.9)
                            vec = new Vector3D(adjacent.EL_REF_VX, adjacent.EL_REF_VY, adjacent.EL_REF_VZ);
                        else if (adjacent.EL_REF_VX * vec.X + adjacent.EL_REF_VY * vec.Y + adjacent.EL_REF_VZ * vec.Z < -0.9)
                            vec = new Vector3D(-adjacent.EL_REF_VX, -adjacent.EL_REF_VY, -adjacent.EL_REF_VZ);
                    }
                }
                // The end-1 flange length comes from the library using the end-1 size.
                var rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(item.EL_REF_FID, item.EL_LEN - 1e-6, item.PSIZEN1))
                       .Select(r => new
                       {
                           RB_REF1 = r.RB_REF1,
                           RB_REF2 = r.RB_REF2,
                       }).FirstOrDefault();
                if (rbs != null)
                {
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                }
                else
                    rb_calc = n_Add * 10.0;

                {
                    // First flange at the reducer's start node, laid along vec rather than along
                    // the reducer's stored direction.
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(items, r1);
                    r1.EL_ID = eL_ID;
                    r1.EL_FROM = items.EL_FROM;
                    r1.EL_TO = nODE_;
                    r1.EL_RBAUX = rating_;
                    r1.EL_DX = rb_calc * vec.X;
                    r1.EL_DY = rb_calc * vec.Y;
                    r1.EL_DZ = rb_calc * vec.Z;
                    r1.EL_REF_RBL = rb_calc;
                    r1.EL_REF_CLASS = "FLSO";
                    r1.EL_REF_COMP_NO = REFID;
                    // The reducer and branch links copied from the reducer are cleared on the
                    // flange.
                    r1.EL_REDAUX = 0;
                    r1.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = items.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = items.EL_FROM,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = items.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    var r1A = CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_FROM).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = r1A.COOR_FID });
                    var r2A = CII_COOR_TBLs.Last();
                    r2A.COOR_X = r1A.COOR_X + rb_calc * vec.X;
                    r2A.COOR_Y = r1A.COOR_Y + rb_calc * vec.Y;
                    r2A.COOR_Z = r1A.COOR_Z + rb_calc * vec.Z;
                    r2A.COOR_REF_PSIZEN = item.PSIZEN1;

                    // The reducer now starts at the first flange's far end. Its delta is not
                    // rewritten yet because the second flange also moves its end.
                    items.EL_FROM = nODE_;
                }
                // pSIZE2 is the end-2 size in the size-string form used for EL_REF_PSIZE and
                // RIGI_REF_PSIZE.
                var pSIZE2 = item.PSIZEN2.ToString().PSize();
                // The end-2 flange length is looked up separately with the end-2 size, so the two
                // flanges of a reducer can differ in length.
                rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(item.EL_REF_FID, item.EL_LEN - 1e-6, item.PSIZEN2))
                       .Select(r => new
                       {
                           RB_REF1 = r.RB_REF1,
                           RB_REF2 = r.RB_REF2,
                       }).FirstOrDefault();
                if (rbs != null)
                {
                    rb_calc2 = n_Add * rbs.RB_REF2.Value;
                }
                else
                    rb_calc2 = n_Add * 10.0;
                {
                    // Second flange at the reducer's end node, stepped back along vec by the end-2
                    // flange length.
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(items, r1);
                    r1.EL_ID = eL_ID;
                    r1.EL_FROM = nODE_;
                    r1.EL_TO = items.EL_TO;
                    r1.EL_RBAUX = rating_;
                    r1.EL_DX = rb_calc2 * vec.X;
                    r1.EL_DY = rb_calc2 * vec.Y;
                    r1.EL_DZ = rb_calc2 * vec.Z;
                    r1.EL_REF_RBL = rb_calc2;
                    r1.EL_REF_CLASS = "FLSO";
                    r1.EL_REF_COMP_NO = REFID;
                    // Unlike the other flanges, this one takes its size and outer diameter from
                    // end 2 instead of copying the reducer's.
                    r1.EL_REF_PSIZE = pSIZE2;
                    r1.EL_OD = pSIZE2.PSize_NPS().OD(EL_PRITERO.UNIT_L).ToDouble();
                    r1.EL_REDAUX = 0;
                    r1.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = items.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = items.EL_TO,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc2,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = pSIZE2,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    var rT_COOR_ = CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_TO).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = rT_COOR_.COOR_FID });
                    var rT_COOR_1 = CII_COOR_TBLs.Last();
                    rT_COOR_1.COOR_X = rT_COOR_.COOR_X - rb_calc2 * vec.X;
                    rT_COOR_1.COOR_Y = rT_COOR_.COOR_Y - rb_calc2 * vec.Y;
                    rT_COOR_1.COOR_Z = rT_COOR_.COOR_Z - rb_calc2 * vec.Z;
                    rT_COOR_1.COOR_REF_PSIZEN = item.PSIZEN2;

                    items.EL_TO = nODE_;
                }
                // The reducer's delta is rebuilt from the coordinates of its two new end nodes, so
                // any snapping of vec lands in the middle segment. Example: ends (0,0,0) and
                // (100,10,0), vec (1,0,0), both flanges 10: new ends (10,0,0) and (90,10,0) give
                // delta (80,10,0).
                var delta = (
                    from c1 in CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_FROM)
                    from c2 in CII_COOR_TBLs.Where(r => r.COOR_NODE == items.EL_TO)
                    select new
                    {
                        DX = c2.COOR_X - c1.COOR_X,
                        DY = c2.COOR_Y - c1.COOR_Y,
                        DZ = c2.COOR_Z - c1.COOR_Z,
                    }).First();
                items.EL_DX = delta.DX;
                items.EL_DY = delta.DY;
                items.EL_DZ = delta.DZ;
                // The direction is the normalised delta rounded to three places. Example:
                // (80,10,0) gives about (0.992, 0.124, 0).
                var unit = new Vector3D(delta.DX, delta.DY, delta.DZ);
                unit.Normalize();
                items.EL_REF_VX = unit.X.Round(3);
                items.EL_REF_VY = unit.Y.Round(3);
                items.EL_REF_VZ = unit.Z.Round(3);
            }
            // Flanged tees are taken from SKEY lines ending in " TEFL" and from TEE rows with node
            // type 1 and connection "FL".
            var flanged_TEE_CompNos = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY ") && r.SOUR_CONTENTS.EndsWith(" TEFL")).Select(r => r.SOUR_COMP_NO).ToList();
            flanged_TEE_CompNos.AddRange(SOURCE_TBLs.Where(r => r.SOUR_CATE == "TEE" && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN == "FL").Select(r => r.SOUR_COMP_NO).Distinct().ToList());
            // For each flanged tee, rows for node types 1, 2 and 4 give its three end nodes.
            // Element A is the tee element starting at end 1, and elements B and C are those
            // ending at ends 2 and 4. The coordinate of each end gives that branch's size.
            var Buttwelds3 = (
                from r1A in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 1 && flanged_TEE_CompNos.Contains(r.SOUR_COMP_NO))
                join r1B in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 2) on r1A.SOUR_COMP_NO equals r1B.SOUR_COMP_NO
                join r1C in SOURCE_TBLs.Where(r => r.SOUR_NODE_TYPE == 4) on r1A.SOUR_COMP_NO equals r1C.SOUR_COMP_NO
                join r2A in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue) on new { COMP_NO = r1A.SOUR_COMP_NO, NODE = r1A.SOUR_NODE.Value } equals new { COMP_NO = r2A.EL_REF_COMP_NO.Value, NODE = r2A.EL_FROM }
                join r2B in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue) on new { COMP_NO = r1B.SOUR_COMP_NO, NODE = r1B.SOUR_NODE.Value } equals new { COMP_NO = r2B.EL_REF_COMP_NO.Value, NODE = r2B.EL_TO }
                join r2C in CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue) on new { COMP_NO = r1C.SOUR_COMP_NO, NODE = r1C.SOUR_NODE.Value } equals new { COMP_NO = r2C.EL_REF_COMP_NO.Value, NODE = r2C.EL_TO }
                join r3A in CII_COOR_TBLs on r1A.SOUR_NODE equals (int?)r3A.COOR_NODE
                join r3B in CII_COOR_TBLs on r1B.SOUR_NODE equals (int?)r3B.COOR_NODE
                join r3C in CII_COOR_TBLs on r1C.SOUR_NODE equals (int?)r3C.COOR_NODE
                join r4 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r2A.EL_REF_COMP_NO equals (int?)r4.SOUR_COMP_NO into r4D
                from r4 in r4D.DefaultIfEmpty()
                join r5 in REF_MATL_TBLs on new { MATL_FID = (r4 != null ? r4.SOUR_FID : -1), MATL_ID = (r4 != null ? r4.SOUR_MATL_ID : -1) } equals new { MATL_FID = r5.MATL_FID, MATL_ID = r5.MATL_ID } into r5D
                from r5 in r5D.DefaultIfEmpty()
                select new
                {
                    // NODE_TEE is the node where element A ends; every branch flange below is
                    // placed by measuring from this node's coordinate.
                    EL_REF_FID = r2A.EL_REF_FID,
                    NODE_TEE = r2A.EL_TO,
                    EL_ID_A = r2A.EL_ID,
                    EL_LEN_A = r2A.EL_LEN,
                    PSIZE_A = r2A.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM_A = r2A.EL_FROM,
                    EL_TO_A = r2A.EL_TO,
                    EL_ID_B = r2B.EL_ID,
                    EL_LEN_B = r2B.EL_LEN,
                    PSIZE_B = r2B.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM_B = r2B.EL_FROM,
                    EL_TO_B = r2B.EL_TO,
                    EL_ID_C = r2C.EL_ID,
                    EL_LEN_C = r2C.EL_LEN,
                    PSIZE_C = r2C.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize(),
                    EL_FROM_C = r2C.EL_FROM,
                    EL_TO_C = r2C.EL_TO,
                    PSIZEN_A = r3A.COOR_REF_PSIZEN,
                    PSIZEN_B = r3B.COOR_REF_PSIZEN,
                    PSIZEN_C = r3C.COOR_REF_PSIZEN,
                    MATL_DESC = r5 == null ? null : r5.MATL_DESC,
                });
            // Materialised before the loop because flanges are appended to CII_EL_TBLs inside it.
            foreach (var items in Buttwelds3.ToList())
            {
                double rb_calc = 0.0;
                var NODE_TEE = items.NODE_TEE;
                var EL_LEN_A = items.EL_LEN_A;
                var EL_LEN_B = items.EL_LEN_B;
                var EL_LEN_C = items.EL_LEN_C;
                rating = 150;
                if (items.MATL_DESC != null)
                {
                    var ratingcalc = 0;
                    // The material-table description is passed to GetRating as it stands, with no
                    // keyword to strip.
                    GetRating(items.MATL_DESC, ref ratingcalc);
                    if (ratingcalc > 0) rating = ratingcalc;
                }
                // Tee flanges are looked up by size only, without the element length.
                var rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(items.EL_REF_FID, items.PSIZEN_A))
                   .Select(r => new
                   {
                       RB_REF1 = r.RB_REF1,
                       RB_REF2 = r.RB_REF2,
                   }).FirstOrDefault();
                // A library length that reaches the branch length falls back to the 10-unit
                // flange; the fallback itself is not compared with the branch length.
                if (rbs != null)
                {
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                    if (rb_calc >= EL_LEN_A) rb_calc = n_Add * 10.0;
                }
                else
                    rb_calc = n_Add * 10.0;
                // Live row of branch A; each branch is handled by the same steps with its own
                // length, size and element.
                var r1A = CII_EL_TBLs.Where(r => r.EL_ID == items.EL_ID_A).First();

                {
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(r1A, r1);
                    r1.EL_ID = eL_ID;
                    // The flange goes on the branch end away from the tee: if the element starts
                    // at the tee node, the flange runs from the new node to the element's end;
                    // otherwise it runs from the element's start to the new node.
                    if (r1A.EL_FROM == NODE_TEE)
                    {
                        r1.EL_FROM = nODE_;
                        r1.EL_TO = r1A.EL_TO;
                    }
                    else
                    {
                        r1.EL_FROM = r1A.EL_FROM;
                        r1.EL_TO = nODE_;
                    }
                    r1.EL_RBAUX = rating_;
                    r1.EL_DX = rb_calc * r1A.EL_REF_VX;
                    r1.EL_DY = rb_calc * r1A.EL_REF_VY;
                    r1.EL_DZ = rb_calc * r1A.EL_REF_VZ;
                    r1.EL_REF_RBL = rb_calc;
                    r1.EL_REF_CLASS = "FLSO";
                    r1.EL_REF_COMP_NO = REFID;
                    r1.EL_BENDAUX = 0;
                    r1.EL_INTERSAUX = 0;
                    r1.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = r1A.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = (r1A.EL_FROM == NODE_TEE) ? r1A.EL_TO : r1A.EL_FROM,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = r1A.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    // The new node is measured from the tee node by the branch length minus the
                    // flange. Example: A from (0,0,0) to tee (100,0,0), direction (1,0,0), length
                    // 100, flange 10: the node goes to 100 - 90 = (10,0,0), and the flange spans
                    // (0,0,0)-(10,0,0).
                    var rT_COOR_ = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = rT_COOR_.COOR_FID });
                    var r2A = CII_COOR_TBLs.Last();
                    if (r1A.EL_FROM == NODE_TEE)
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X + (EL_LEN_A - rb_calc) * r1A.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y + (EL_LEN_A - rb_calc) * r1A.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z + (EL_LEN_A - rb_calc) * r1A.EL_REF_VZ;
                    }
                    else
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X - (EL_LEN_A - rb_calc) * r1A.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y - (EL_LEN_A - rb_calc) * r1A.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z - (EL_LEN_A - rb_calc) * r1A.EL_REF_VZ;
                    }
                    r2A.COOR_REF_PSIZEN = items.PSIZEN_A;

                    // The branch element keeps its tee end and is re-pointed to the new node at
                    // its outer end.
                    if (r1A.EL_FROM == NODE_TEE)
                    {
                        r1A.EL_TO = nODE_;
                    }
                    else
                    {
                        r1A.EL_FROM = nODE_;
                    }
                    // The branch delta becomes the branch length minus the flange along its
                    // direction, 90 in the example above.
                    r1A.EL_DX = (EL_LEN_A - rb_calc) * r1A.EL_REF_VX;
                    r1A.EL_DY = (EL_LEN_A - rb_calc) * r1A.EL_REF_VY;
                    r1A.EL_DZ = (EL_LEN_A - rb_calc) * r1A.EL_REF_VZ;
                }
                // Branch B uses the same steps, looked up with the end-2 size and capped against
                // branch B's length.
                rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(items.EL_REF_FID, items.PSIZEN_B))
                    .Select(r => new
                    {
                        RB_REF1 = r.RB_REF1,
                        RB_REF2 = r.RB_REF2,
                    }).FirstOrDefault();
                if (rbs != null)
                {
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                    if (rb_calc >= EL_LEN_B) rb_calc = n_Add * 10.0;
                }
                else
                    rb_calc = n_Add * 10.0;
                // Live row of branch B.
                var r2B = CII_EL_TBLs.Where(r => r.EL_ID == items.EL_ID_B).First();

                {
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(r2B, r1);
                    r1.EL_ID = eL_ID;
                    // Branch B normally starts at the tee node, so its flange normally runs from
                    // the new node to the element's outer end.
                    if (r2B.EL_FROM == NODE_TEE)
                    {
                        r1.EL_FROM = nODE_;
                        r1.EL_TO = r2B.EL_TO;
                    }
                    else
                    {
                        r1.EL_FROM = r2B.EL_FROM;
                        r1.EL_TO = nODE_;
                    }
                    r1.EL_RBAUX = rating_;
                    r1.EL_DX = rb_calc * r2B.EL_REF_VX;
                    r1.EL_DY = rb_calc * r2B.EL_REF_VY;
                    r1.EL_DZ = rb_calc * r2B.EL_REF_VZ;
                    r1.EL_REF_RBL = rb_calc;
                    r1.EL_REF_CLASS = "FLSO";
                    r1.EL_REF_COMP_NO = REFID;
                    r1.EL_BENDAUX = 0;
                    r1.EL_INTERSAUX = 0;
                    r1.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = r2B.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = (r2B.EL_FROM == NODE_TEE) ? r2B.EL_TO : r2B.EL_FROM,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = r2B.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    // The new node for branch B is measured from the tee node by branch B's length
                    // minus its flange.
                    var rT_COOR_ = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = rT_COOR_.COOR_FID });
                    var r2A = CII_COOR_TBLs.Last();
                    if (r2B.EL_FROM == NODE_TEE)
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X + (EL_LEN_B - rb_calc) * r2B.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y + (EL_LEN_B - rb_calc) * r2B.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z + (EL_LEN_B - rb_calc) * r2B.EL_REF_VZ;
                    }
                    else
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X - (EL_LEN_B - rb_calc) * r2B.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y - (EL_LEN_B - rb_calc) * r2B.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z - (EL_LEN_B - rb_calc) * r2B.EL_REF_VZ;
                    }
                    r2A.COOR_REF_PSIZEN = items.PSIZEN_B;

                    if (r2B.EL_FROM == NODE_TEE)
                    {
                        r2B.EL_TO = nODE_;
                    }
                    else
                    {
                        r2B.EL_FROM = nODE_;
                    }
                    r2B.EL_DX = (EL_LEN_B - rb_calc) * r2B.EL_REF_VX;
                    r2B.EL_DY = (EL_LEN_B - rb_calc) * r2B.EL_REF_VY;
                    r2B.EL_DZ = (EL_LEN_B - rb_calc) * r2B.EL_REF_VZ;
                }
                // Branch C uses the same steps, looked up with the end-4 size and capped against
                // branch C's length.
                rbs = LIB_RB_TBL.DB_RB_TBLs.Where(LIB_RB_TBL.EL_INFO(items.EL_REF_FID, items.PSIZEN_C))
                   .Select(r => new
                   {
                       RB_REF1 = r.RB_REF1,
                       RB_REF2 = r.RB_REF2,
                   }).FirstOrDefault();
                if (rbs != null)
                {
                    rb_calc = n_Add * rbs.RB_REF2.Value;
                    if (rb_calc >= EL_LEN_C) rb_calc = n_Add * 10.0;
                }
                else
                    rb_calc = n_Add * 10.0;
                // Live row of branch C.
                var r3A = CII_EL_TBLs.Where(r => r.EL_ID == items.EL_ID_C).First();

                {
                    eL_ID++;
                    rating_++;
                    nODE_ += 10;
                    REFID--;
                    CII_EL_TBLs.Add(new CII_EL_TBL() { });
                    var r1 = CII_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(r3A, r1);
                    r1.EL_ID = eL_ID;
                    r1.EL_RBAUX = rating_;
                    r1.EL_FROM = nODE_;
                    // The start node is chosen here by whether branch C begins at the tee node, as
                    // for the other two branches.
                    if (r3A.EL_FROM == NODE_TEE)
                    {
                        r1.EL_FROM = nODE_;
                        r1.EL_TO = r3A.EL_TO;
                    }
                    else
                    {
                        r1.EL_FROM = r3A.EL_FROM;
                        r1.EL_TO = nODE_;
                    }
                    r1.EL_RBAUX = rating_;
                    r1.EL_DX = rb_calc * r3A.EL_REF_VX;
                    r1.EL_DY = rb_calc * r3A.EL_REF_VY;
                    r1.EL_DZ = rb_calc * r3A.EL_REF_VZ;
                    r1.EL_REF_RBL = rb_calc;
                    r1.EL_REF_CLASS = "FLSO";
                    r1.EL_REF_COMP_NO = REFID;
                    r1.EL_BENDAUX = 0;
                    r1.EL_INTERSAUX = 0;
                    r1.EL_REF_BRAN = 0;
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_FID = r3A.EL_REF_FID,
                        RIGI_ID = rating_,
                        RIGI_REF_NODE = (r3A.EL_FROM == NODE_TEE) ? r3A.EL_TO : r3A.EL_FROM,
                        RIGI_REF_TAG = "FLG",
                        RIGI_REF_CONN = "SO",
                        RIGI_REF_RBL = rb_calc,
                        RIGI_REF_RATI = rating,
                        RIGI_REF_PSIZE = r3A.EL_REF_PSIZE,
                        RIGI_REF_CLASS = "FLSO",
                        RIGI_REF_COMP_NO = REFID,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_DESC = "SLIP ON FLANGE, ADDED BY S-GEN# (NON-CAESARII VALUE)"
                    });
                    // The new node for branch C is measured from the tee node by branch C's length
                    // minus its flange.
                    var rT_COOR_ = CII_COOR_TBLs.Where(r => r.COOR_NODE == NODE_TEE).First();
                    CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nODE_, COOR_FID = rT_COOR_.COOR_FID });
                    var r2A = CII_COOR_TBLs.Last();
                    if (r3A.EL_FROM == NODE_TEE)
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X + (EL_LEN_C - rb_calc) * r3A.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y + (EL_LEN_C - rb_calc) * r3A.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z + (EL_LEN_C - rb_calc) * r3A.EL_REF_VZ;
                    }
                    else
                    {
                        r2A.COOR_X = rT_COOR_.COOR_X - (EL_LEN_C - rb_calc) * r3A.EL_REF_VX;
                        r2A.COOR_Y = rT_COOR_.COOR_Y - (EL_LEN_C - rb_calc) * r3A.EL_REF_VY;
                        r2A.COOR_Z = rT_COOR_.COOR_Z - (EL_LEN_C - rb_calc) * r3A.EL_REF_VZ;
                    }
                    r2A.COOR_REF_PSIZEN = items.PSIZEN_C;

                    if (r3A.EL_FROM == NODE_TEE)
                    {
                        r3A.EL_TO = nODE_;
                    }
                    else
                    {
                        r3A.EL_FROM = nODE_;
                    }
                    r3A.EL_DX = (EL_LEN_C - rb_calc) * r3A.EL_REF_VX;
                    r3A.EL_DY = (EL_LEN_C - rb_calc) * r3A.EL_REF_VY;
                    r3A.EL_DZ = (EL_LEN_C - rb_calc) * r3A.EL_REF_VZ;
                }
            }
            // Pairs every gasket element still flagged 0 with each other element sharing any of
            // its nodes, ordered by the neighbour's id. OrderBy buffers the pairs chosen with the
            // node links as they stand now, but the projection reads fields only as each pair is
            // yielded, so later pairs see earlier rewrites.
            var Buttwelds4 = (
                from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASKET" && r.EL_REF_GASKET == 0)
                from r2 in CII_EL_TBLs.Where(r => r.EL_ID != r1.EL_ID)
                where
                    r1.EL_FROM == r2.EL_FROM ||
                    r1.EL_FROM == r2.EL_TO ||
                    r1.EL_TO == r2.EL_FROM ||
                    r1.EL_TO == r2.EL_TO
                orderby r2.EL_ID
                select new
                {
                    EL_REF_GASKET = r1.EL_REF_GASKET,
                    F_FROM = r1.EL_FROM,
                    F_TO = r1.EL_TO,
                    F_ID = r1.EL_ID,
                    F_DX = r1.EL_DX,
                    F_DY = r1.EL_DY,
                    F_DZ = r1.EL_DZ,
                    G_FROM = r2.EL_FROM,
                    G_TO = r2.EL_TO,
                    G_ID = r2.EL_ID,
                    G_DX = r2.EL_DX,
                    G_DY = r2.EL_DY,
                    G_DZ = r2.EL_DZ,
                });
            // No ToList is needed: the loop edits fields only and never adds or removes elements
            // during the enumeration.
            foreach (var item in Buttwelds4)
            {
                // Because the projection reads the live gasket row, a gasket already flagged 1 as
                // the neighbour of an earlier gasket is skipped here.
                if (item.EL_REF_GASKET == 0)
                {
                    // A neighbour ending where the gasket starts is absorbed: the gasket starts at
                    // the neighbour's start and the deltas add. Example: neighbour 10→20 with DX
                    // 10 and gasket 20→30 with DX 5 give a gasket 10→30 with DX 15.
                    if (item.G_TO == item.F_FROM)
                    {
                        var r1A = CII_EL_TBLs.Where(r => r.EL_ID == item.F_ID).First();
                        r1A.EL_FROM = item.G_FROM;
                        r1A.EL_DX = item.F_DX + item.G_DX;
                        r1A.EL_DY = item.F_DY + item.G_DY;
                        r1A.EL_DZ = item.F_DZ + item.G_DZ;
                    }
                    else if (item.G_FROM == item.F_TO)
                    {
                        // A neighbour starting where the gasket ends is absorbed: the gasket ends
                        // at the neighbour's end and the deltas add. Continuing the example, a
                        // neighbour 30→40 with DX 10 gives a gasket 10→40 with DX 25.
                        var r1A = CII_EL_TBLs.Where(r => r.EL_ID == item.F_ID).First();
                        r1A.EL_TO = item.G_TO;
                        r1A.EL_DX = item.F_DX + item.G_DX;
                        r1A.EL_DY = item.F_DY + item.G_DY;
                        r1A.EL_DZ = item.F_DZ + item.G_DZ;
                    }
                    else if (item.G_TO == item.F_TO)
                    {
                        // A neighbour pointing into the gasket's end node runs the other way, so
                        // the gasket ends at the neighbour's start and the neighbour's delta is
                        // subtracted. Example: gasket 10→20 with DX 5 and neighbour 30→20 with DX
                        // -10 give a gasket 10→30 with DX 15.
                        var r1A = CII_EL_TBLs.Where(r => r.EL_ID == item.F_ID).First();
                        r1A.EL_TO = item.G_FROM;
                        r1A.EL_DX = item.F_DX - item.G_DX;
                        r1A.EL_DY = item.F_DY - item.G_DY;
                        r1A.EL_DZ = item.F_DZ - item.G_DZ;
                    }
                    else if (item.G_FROM == item.F_FROM)
                    {
                        // A neighbour leaving the gasket's start node runs the other way, so the
                        // gasket starts at the neighbour's end and the neighbour's delta is
                        // subtracted.
                        var r1A = CII_EL_TBLs.Where(r => r.EL_ID == item.F_ID).First();
                        r1A.EL_FROM = item.G_TO;
                        r1A.EL_DX = item.F_DX - item.G_DX;
                        r1A.EL_DY = item.F_DY - item.G_DY;
                        r1A.EL_DZ = item.F_DZ - item.G_DZ;
                    }
                    // Each paired neighbour is flagged 1, whichever case matched, so it is removed
                    // below and no later pair treats it as a gasket.
                    var r1_ = CII_EL_TBLs.Where(r => r.EL_ID == item.G_ID).First();
                    r1_.EL_REF_GASKET = 1;
                }
            }
            // Deletes every element flagged 1, including every neighbour absorbed above, after the
            // pairing loop has finished.
            CII_EL_TBLs.RemoveAll(r => r.EL_REF_GASKET == 1);
        }
    }
}

/*
 * Builds the rigid table CII_RIGID_TBLs from element rows with a positive EL_RBAUX, joined to
 * their source component and reference material rows. Each rigid gets a sequential RIGI_ID that is
 * written back into its element's EL_RBAUX, and every later step joins rigids to elements through
 * that number. Unrated rows tagged "FLG" then take a rating from LIB_RB_TBL.DB_RB_TBLs. Remaining
 * unrated rigids inherit ratings from rated rigids sharing a node, and flange rows finally get a
 * reference node from their element's end points.
 */
using System.Linq;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    /// <summary>
    ///     Analysis &amp; Stress Class.
    /// </summary>
    public partial class SGenM
    {
        /// <summary>
        ///     Calc Input.
        /// </summary>
        private void TableFill_IDF_ELEMENTS_RIGID_M(string uNITS_WEIGHT)
        {
            var _I_ = 0;
            var I_ = 0;
            var _res_check = "";
            var _position = "";
            var _reftag = "";
            var _refconn = "";
            var _refrati = 0;
            var _refdesc = "";
            var _class_ = "";
            var L_face = "";

            // Clearing first makes each call rebuild the table rather than append to it; I_ then
            // numbers the new rows from 1.
            CII_RIGID_TBLs.Clear();
            
            I_ = 0;
            // Both joins are left joins, so an element with no source or material row still
            // appears, with zero or empty defaults. With no source row the material keys become
            // -1, -1, which match only a material stored under those keys. An element matching
            // several source or material rows yields several rigid rows.
            var L_CII_EL_TBLs = (
                from r1 in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0)
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_MATL_ID > 0) on r1.EL_REF_COMP_NO equals (int?)r2.SOUR_COMP_NO into r2D
                from r2 in r2D.DefaultIfEmpty()
                join r3 in REF_MATL_TBLs on new { A = r2 != null ? r2.SOUR_FID : -1, B = r2 != null ? r2.SOUR_MATL_ID : -1 } equals new { A = r3.MATL_FID, B = r3.MATL_ID } into r3D
                from r3 in r3D.DefaultIfEmpty()
                orderby r1.EL_ID
                select new
                {
                    r1.EL_ID,
                    r1.EL_REF_CLASS,
                    r1.EL_REF_COMP_NO,
                    r1.EL_REF_PSIZE,
                    r1.EL_REF_AVAIL,
                    r1.EL_REF_RBL,
                    SOUR_CATEN = r2 != null ? r2.SOUR_CATEN : 0,
                    SOUR_WGT = r2 != null ? r2.SOUR_WGT : 0d,
                    MATL_DESC = r3 != null ? r3.MATL_DESC : "",
                    MATL_RATI = r3 != null ? r3.MATL_RATI : 0,
                    MATL_TAG = r3 != null ? r3.MATL_TAG : ""
                });
            // Because the query ends in orderby, all matching elements are read before the first
            // row comes out, so rewriting EL_RBAUX in the loop does not change which rows are
            // visited.
            foreach (var r04i in L_CII_EL_TBLs)
            {
                _res_check = r04i.EL_REF_CLASS;
                _refdesc = r04i.MATL_DESC ?? "";
                _refrati = r04i.MATL_RATI;
                var _refeng = r04i.MATL_TAG == null ? "" : r04i.MATL_TAG;
                I_ = I_ + 1;
                // EL_RBAUX is replaced by this rigid's number, which is positive, so the element
                // still passes later EL_RBAUX > 0 filters. An element producing several rows keeps
                // the last number.
                var r1 = CII_EL_TBLs.Where(r => r.EL_ID == r04i.EL_ID).FirstOrDefault();
                if (r1 != null)
                {
                    r1.EL_RBAUX = I_;
                }

                var V = new[]
                {
                    "AVBW", "AVFL", "AVSW", "ARBW", "ARFL",
                    "AXFL", "CABW", "CAFL", "ARSC", "RAFL",
                    "XASC", "XAFL", "SAFL"
                };
                var fwd = "";
                // Only these class codes get a facing. SOUR_CATEN 75 or 90 gives "IN", any other
                // value including the default 0 gives "OUT", and other classes pass an empty
                // facing.
                if (V.Contains(_res_check))
                {
                    switch (r04i.SOUR_CATEN) // facing
                    {
                        case 75: case 90:
                            fwd = "IN";
                            break;
                        default:
                            fwd = "OUT";
                            break;
                    }
                }

                // The ref variables are declared outside the loop, so a value the call does not
                // overwrite carries over from the previous row.
                SplitIntoTagnConn_IDF(_res_check, _refdesc, fwd, _refeng, ref _reftag, ref _refconn, ref _class_, ref L_face);

                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_ID = I_;
                // A null component number throws InvalidOperationException here.
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_COMP_NO = r04i.EL_REF_COMP_NO.Value;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_CLASS = _class_;
                // Empty tag, connection and facing strings are stored as null.
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_TAG = _reftag == "" ? null : _reftag;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_CONN = _refconn == "" ? null : _refconn;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_PSIZE = r04i.EL_REF_PSIZE;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_RATI = _refrati;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_RBL = r04i.EL_REF_RBL;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_DESC = _refdesc;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_AVAIL = r04i.EL_REF_AVAIL;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_WGT_SOUR = r04i.SOUR_WGT;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_REF_FACE = L_face == "" ? null : L_face;
                CII_RIGID_TBLs[CII_RIGID_TBLs.Count - 1].RIGI_ENG_TAGNO = _refeng;
            }

            // The projection is an anonymous type with value equality, so Distinct gives one
            // lookup per tag, connection, size and thickness combination.
            var LL = from r in CII_RIGID_TBLs
                     where r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "W" && r.RIGI_REF_RATI == 0
                     select new
                     {
                         r.RIGI_REF_TAG,
                         r.RIGI_REF_CONN,
                         r.RIGI_REF_PSIZE,
                         r.RIGI_REF_RBL
                     };
            // With _position set to "MM", library rows are also filtered on RB_REF2 matching the
            // thickness.
            _position = "MM";
            foreach (var L in LL.Distinct())
            {
                var r10 = from r in RalleTro.Tools.LIB_RB_TBL.DB_RB_TBLs
                          where r.RB_TAG == L.RIGI_REF_TAG
                          where r.RB_CONN == L.RIGI_REF_CONN
                          select r;
                switch (_position)
                {
                    case "MM":
                        r10 = from r in r10 where r.RB_REF2 == L.RIGI_REF_RBL select r;
                        break;
                    default:
                        break;
                }

                // A rating is taken only when exactly one library row matches; none or several
                // leave the rating at 0. It is then written to every unrated rigid row with the
                // same tag, connection, size and thickness.
                if (r10.Count() == 1)
                {
                    var r11 = r10.FirstOrDefault();
                    var r12 = from r in CII_RIGID_TBLs
                              where r.RIGI_REF_TAG == L.RIGI_REF_TAG
                              where r.RIGI_REF_CONN == L.RIGI_REF_CONN
                              where r.RIGI_REF_PSIZE == L.RIGI_REF_PSIZE
                              where r.RIGI_REF_RBL == L.RIGI_REF_RBL
                              where r.RIGI_REF_RATI == 0
                              select r;
                    foreach (var r13 in r12)
                    {
                        r13.RIGI_REF_RATI = r11.RB_RATI;
                    }
                }
            }
            // Two passes let rigids that gained a rating in the first pass hand it on to their
            // neighbours in the second. Only elements whose EL_REF_AVAIL is true take part on
            // either side.
            for (_I_ = 1; _I_ <= 2; _I_++)
            {
                var rs2_1 = from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_RATI == 0)
                            join r2 in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_AVAIL == true) on r1.RIGI_ID equals r2.EL_RBAUX
                            select new
                            {
                                r1.RIGI_ID,
                                NODE1 = r2.EL_FROM,
                                NODE2 = r2.EL_TO
                            };
                var rs2_1B = from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_RATI > 0)
                             join r2 in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_AVAIL == true) on r1.RIGI_ID equals r2.EL_RBAUX
                             select new
                             {
                                 r1.RIGI_REF_RATI,
                                 NODE1 = r2.EL_FROM,
                                 NODE2 = r2.EL_TO
                             };
                // The condition is true when the two rigids share any node. Example: an unrated
                // rigid from 20 to 30 and one rated 150 from 30 to 40 share node 30, so the first
                // takes 150.
                var rs2_2 = from r1 in rs2_1
                            from r2 in rs2_1B
                            where !(r1.NODE1 != r2.NODE1 && r1.NODE2 != r2.NODE2 && r1.NODE1 != r2.NODE2) || r1.NODE2 == r2.NODE1
                            select new
                            {
                                RIGID = r1.RIGI_ID,
                                r2.RIGI_REF_RATI
                            };
                // An unrated rigid next to several rated ones is overwritten once per match, so
                // the last match in enumeration order wins.
                foreach (var r22 in rs2_2)
                {
                    var r23 = from r in CII_RIGID_TBLs
                              where r.RIGI_ID == r22.RIGID
                              select r;
                    foreach (var r24 in r23)
                    {
                        r24.RIGI_REF_RATI = r22.RIGI_REF_RATI;
                    }
                }
            }
            // Only flange-tagged rows get a reference node. The join pairs each such row with
            // every element carrying its number.
            var rs3 = from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" || r.RIGI_REF_TAG == "FLG_BLD")
                      join r2 in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0) on r1.RIGI_ID equals r2.EL_RBAUX
                      select new
                      {
                          RIGID = r1.RIGI_ID,
                          r2.EL_FROM,
                          r2.EL_TO
                      };

            foreach (var r3 in rs3)
            {
                // A source row whose SOUR_FID equals the rigid number puts the reference node at
                // the element's EL_TO end. The rigid row itself always exists, because RIGID was
                // taken from it.
                var r31 = (from r in SOURCE_TBLs where r.SOUR_FID == r3.RIGID select r).FirstOrDefault();
                if (r31 != null)
                {
                    var r41 = (from r in CII_RIGID_TBLs where r.RIGI_ID == r3.RIGID select r).FirstOrDefault();
                    r41.RIGI_REF_NODE = r3.EL_TO;
                }
                else
                {
                    // Otherwise the code looks for another element of the same rigid that ends
                    // where this element starts. If there is none, this element's EL_TO end is
                    // used.
                    var r32 = (from r in CII_EL_TBLs where r.EL_RBAUX == r3.RIGID && r.EL_TO == r3.EL_FROM select r).FirstOrDefault();
                    if (r32 == null)
                    {
                        var r42 = (from r in CII_RIGID_TBLs where r.RIGI_ID == r3.RIGID select r).FirstOrDefault();
                        r42.RIGI_REF_NODE = r3.EL_TO;
                    }
                    else
                    {
                        // When such a preceding element exists, EL_TO is still used if some
                        // element of the rigid ends at this element's EL_TO. Otherwise EL_FROM is
                        // used.
                        var r33 = (from r in CII_EL_TBLs where r.EL_RBAUX == r3.RIGID && r.EL_TO == r3.EL_TO select r).FirstOrDefault();
                        if (r33 != null)
                        {
                            var r43 = (from r in CII_RIGID_TBLs where r.RIGI_ID == r3.RIGID select r).FirstOrDefault();
                            r43.RIGI_REF_NODE = r3.EL_TO;
                        }
                        else
                        {
                            var r44 = (from r in CII_RIGID_TBLs where r.RIGI_ID == r3.RIGID select r).FirstOrDefault();
                            r44.RIGI_REF_NODE = r3.EL_FROM;
                        }
                    }
                }
            }
        }
    }
}

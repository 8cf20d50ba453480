/*
 * Builds restraint records from the support rows of a PCF source and attaches each one to a node
 * and to a model component. Support coordinates are matched to existing coordinate rows or given
 * new node numbers taken from mAXNODE, and those nodes are written back onto the source rows. Each
 * located support then becomes a REF_REST_TBL row whose tag and direction come from sibling
 * attribute rows of the same component. Later passes set REST_MCOMP_NO and REST_MCOMP_TYPE by
 * matching pipe elements, zero-delta elements, bends and SIFs, moving rests onto nearby nodes and
 * deleting coordinate rows left without rests. The passes run in a fixed order, and each one only
 * picks up rests in the type state that the earlier passes left.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;

using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// mAXNODE is passed by ref, so every node created here raises the caller's counter. For
        /// example, 1000 with two new coordinates returns 1020.
        /// </summary>
        void TableFill_PCF_ELEMENTS_REST_M(ref int mAXNODE, int flag_COORD, string uNITS_BORE, string uNITS_CO_ORDS)
        {
            int j = 0;
            // GetCoordinatesFromString_PCF fills these by ref on each pass, so they hold the last
            // parsed point. cl1 becomes the new coordinate's COOR_REF_PSIZEN.
            double cx1 = 0, cy1 = 0, cz1 = 0, cl1 = 0;


            string name;

            // Identical CO-ORDS strings are grouped, so supports at the same textual position
            // share one node. The groups are visited in file and line order, which fixes the order
            // in which new node numbers are handed out.
            var gp3 =
                   from r in SOURCE_TBLs
                   where r.SOUR_CATE == "SUPPORT" && r.SOUR_CONTENTS.StartsWith("CO-ORDS")
                   group r by r.SOUR_CONTENTS into gr
                   orderby gr.Min(r => r.SOUR_FID), gr.Min(r => r.SOUR_LN)
                   select new { rec = gr.Key, min_ln = gr.Min(r => r.SOUR_LN) };

            j = 0;

            foreach (var rt3 in gp3)
            {


                // Only a return value of 1 counts as a parsed point. Rows that fail to parse get
                // no node and are dropped later by the SOUR_NODE != null filter.
                if (GetCoordinatesFromString_PCF(rt3.rec, ref cx1, ref cy1, ref cz1, flag_COORD, ref cl1, uNITS_BORE) == 1)
                {
                    // The first existing coordinate within tolerance is reused. The inch tolerance
                    // is the 1.0 tolerance divided by 25.4.
                    var cii_coor = CII_COOR_TBLs.Where(r => Tools.MyFunctions.Dis(cx1, cy1, cz1, r.COOR_X, r.COOR_Y, r.COOR_Z) < (uNITS_CO_ORDS == "INCH" ? 0.03937007874015748 : 1.0)).FirstOrDefault();
                    int node_tmp = 0;
                    if (cii_coor != null)
                    {
                        node_tmp = cii_coor.COOR_NODE;
                    }
                    else
                    {
                        // A new node is the running maximum plus 10. The new coordinate row is
                        // added at once, so a later group can match and reuse it.
                        mAXNODE = mAXNODE + 10;
                        node_tmp = mAXNODE;

                        j++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = node_tmp, COOR_X = cx1, COOR_Y = cy1, COOR_Z = cz1, COOR_FID = FILE_ID, COOR_REF_PSIZEN = cl1 });
                    }

                    // Every source row with the same contents string gets the node, matched by
                    // contents only and not by category.
                    var cc = SOURCE_TBLs.Where(r => r.SOUR_CONTENTS == rt3.rec);

                    foreach (var r in cc)
                    {
                        r.SOUR_NODE = node_tmp;
                    }
                }
            }


            // These are the component numbers of supports that carry more than one ITEM-CODE row.
            var gg_afk = (from r in SOURCE_TBLs
                          where r.SOUR_CATE == "SUPPORT" & r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")
                          group r by r.SOUR_COMP_NO into gr
                          where gr.Count() > 1
                          select gr.Key ).ToList();


            // For those components, the ITEM-CODE rows ending in " PSUPPORT" are removed so that
            // the remaining item code becomes the tag. If every item code of a component ends that
            // way, all of them go and the tag falls back to MATERIAL-IDENTIFIER.
            var gg_afg = (from r1 in gg_afk
                          join r2 in SOURCE_TBLs
                          on r1 equals r2.SOUR_COMP_NO
                          where r2.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r2.SOUR_CONTENTS.EndsWith(" PSUPPORT")
                          select new { r1, r2.SOUR_FID, r2.SOUR_LN }).ToList();

            foreach (var rt3 in gg_afg)
            {
                SOURCE_TBLs.RemoveAll(r => r.SOUR_FID == rt3.SOUR_FID && r.SOUR_LN == rt3.SOUR_LN);
            }


            // Each left join multiplies rows. A component with two matching ITEM-CODE rows, or two
            // located SUPPORT rows, yields two restraint records. A missing attribute row leaves
            // that field null.
            var gg2 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPPORT" && r.SOUR_NODE != null)
                      join r2A in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")) on r1.SOUR_COMP_NO equals r2A.SOUR_COMP_NO into r2AD
                      from a in r2AD.DefaultIfEmpty() // left join
                      join r2B in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")) on r1.SOUR_COMP_NO equals r2B.SOUR_COMP_NO into r2BD
                      from b in r2BD.DefaultIfEmpty() // left join
                      join r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SUPPORT-TYPE ")) on r1.SOUR_COMP_NO equals r3.SOUR_COMP_NO into r3D
                      from c in r3D.DefaultIfEmpty() // left join
                      join r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SUPPORT-DIRECTION ")) on r1.SOUR_COMP_NO equals r4.SOUR_COMP_NO into r4D
                      from d in r4D.DefaultIfEmpty() // left join
                      join r5 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("TEXT ")) on r1.SOUR_COMP_NO equals r5.SOUR_COMP_NO into r5D
                      from e in r5D.DefaultIfEmpty() // left join
                      join r6 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("NAME ")) on r1.SOUR_COMP_NO equals r6.SOUR_COMP_NO into r6D
                      from f in r6D.DefaultIfEmpty() // left join

                      select new
                      {
                          r1.SOUR_NODE,
                          r1.SOUR_COMP_NO,
                          r1.SOUR_FID,

                          REST_TAG = a?.SOUR_CONTENTS ?? (b?.SOUR_CONTENTS ?? (string)null),

                          REST_TAG2 = c?.SOUR_CONTENTS ?? (string)null,
                          REST_TAG3 = e?.SOUR_CONTENTS ?? (string)null,
                          REST_DIR = d?.SOUR_CONTENTS ?? (string)null,
                          REST_NAME = f?.SOUR_CONTENTS ?? (string)null
                      };


            // These SUPPORT-TYPE values are too generic to serve as a tag, so the TEXT value is
            // preferred instead.
            var REST_NM = new List<string> { "PIPE SUPPORT", "DUMMY LEG", "LONGITUDINAL GUIDE HORIZONTAL" };

            j = 0;

            foreach (var rt in gg2)
            {

                j++;
                // Each joined row adds one record. The statements below always address the record
                // just appended.
                REF_REST_TBLs.Add(new REF_REST_TBL());
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = rt.SOUR_NODE.Value;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = rt.SOUR_COMP_NO;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = rt.SOUR_FID;


                if (rt.REST_TAG != null)
                {
                    string t1 = rt.REST_TAG.Replace("ITEM-CODE ", "").Replace("MATERIAL-IDENTIFIER ", "").Trim().ToUpper(); // ITEM-CODE PIPE SUPPORT

                    // For these license companies, a NAME row overrides the item code. Without a
                    // NAME row, the first company strips the standard prefix and all underscores.
                    // For example, "PIPING_STANDARD_SUPPORT_A_12" becomes "A12".
                    if (MyLicense.Company == Companies.SK || MyLicense.Company == Companies.GARNEMEX || MyLicense.Company == Companies.SGC)
                    {
                        if (rt.REST_NAME != null)
                        {
                            t1 = rt.REST_NAME.Replace("NAME", "").Trim().ToUpper();
                        }
                        else if (MyLicense.Company == Companies.SK && t1.StartsWith("PIPING_STANDARD_SUPPORT_"))
                        {
                            t1 = t1.Replace("PIPING_STANDARD_SUPPORT_", "").Replace("_", "");
                        }
                    }
                    else
                    {
                        // A purely numeric item code is replaced by the SUPPORT-TYPE value. If
                        // that value is also numeric or generic, the TEXT value replaces it. For
                        // example, 1201 with "Pipe Support" and "TEXT G-5" gives "G-5". With no
                        // SUPPORT-TYPE row, a numeric code goes straight to TEXT. The TEXT value
                        // is not upper-cased.
                        if (t1.IsNumeric() && (rt.REST_TAG2 != null || rt.REST_TAG3 != null)) // SUPPORT-TYPE 1201 or  SUPPORT-TYPE C1207
                        {
                            if (rt.REST_TAG2 != null) t1 = rt.REST_TAG2.Replace("SUPPORT-TYPE ", "").Trim().ToUpper();// 1201 or C1207 or Pipe Support                                                                                                                         

                            if (t1.IsNumeric() || REST_NM.Contains(t1))
                            {
                                if (rt.REST_TAG3 != null) t1 = rt.REST_TAG3.Replace("TEXT", "").Trim();
                            }
                        }
                    }


                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = t1;
                }
                else
                {

                    // With neither an item code nor a material, only a "Pipe Support" type
                    // produces a tag. Any other type leaves REST_TAG at its initial value.
                    if (rt.REST_TAG2 != null)
                    {
                        name = rt.REST_TAG2.Replace("SUPPORT-TYPE ", "").Trim();
                        if (name.Equals("Pipe Support", StringComparison.OrdinalIgnoreCase))
                        {
                            REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = "REST ON STEEL";
                        }

                    }
                }

                if (rt.REST_DIR != null)
                {

                    // The direction word is turned into a vector relative to NorthDir before it is
                    // stored on the record.
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].SetDummyDirection(GetVectorDummmy_M(NorthDir, rt.REST_DIR.Replace("SUPPORT-DIRECTION", "").Trim()));
                }
            }


            j = 0;


            // The constant join key 1 forms a cross product of distinct rest nodes and PIPE
            // elements. The Where clause keeps only the pairs where the rest node is an element
            // end.
            var g5 =
               (from rt0 in REF_REST_TBLs

                select new { DD = rt0.REST_NODE }).Distinct()

                .Join(CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE"), r => 1, r2 => 1, (r1, r2) => new { REST_TBL = r1, EL_TBL = r2 })
                .Where(a => (a.REST_TBL.DD == a.EL_TBL.EL_FROM || a.REST_TBL.DD == a.EL_TBL.EL_TO))

            .Select(a => new { SUP_NODE = a.REST_TBL.DD, a.EL_TBL.EL_REF_COMP_NO, a.EL_TBL.EL_FROM, a.EL_TBL.EL_TO })
            .ToList();


            j = 0;
            // Type 1 marks a rest that sits on a pipe element end. If a node ends several pipes,
            // the last pair in g5 decides REST_MCOMP_NO.
            foreach (var rt1 in g5)
            {
                j++;
                var uuu3t = REF_REST_TBLs.Where(r => r.REST_NODE == rt1.SUP_NODE);

                foreach (var rt in uuu3t)
                {
                    rt.REST_MCOMP_NO = rt1.EL_REF_COMP_NO.Value;
                    rt.REST_MCOMP_TYPE = 1;
                }
            }


            // This pass handles rests not yet tied to a pipe end. They are matched to elements of
            // the same file whose DX, DY and DZ are all zero and whose two end points lie within
            // the 3.0 tolerance, or 3.0/25.4 in inches.
            var gk1 = from r in REF_REST_TBLs.Where(rr => rr.REST_MCOMP_TYPE == 0).Select(rr => new { rr.REST_NODE, rr.REST_REF_FID }).Distinct()
                      join r2 in CII_COOR_TBLs
                      on r.REST_NODE equals r2.COOR_NODE
                      select new { r.REST_REF_FID, r.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };

            j = 0;
            foreach (var rt1 in gk1)
            {
                j++;
                var els = from r in CII_EL_TBLs.Where(el => el.EL_REF_FID == rt1.REST_REF_FID && el.EL_DX == 0 && el.EL_DY == 0 && el.EL_DZ == 0)
                          join r2 in CII_COOR_TBLs on r.EL_FROM equals r2.COOR_NODE
                          join r3 in CII_COOR_TBLs on r.EL_TO equals r3.COOR_NODE
                          where Tools.MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z) < (uNITS_CO_ORDS == "INCH" ? 0.11811023622047245 : 3.0)
                            && Tools.MyFunctions.Dis(rt1.COOR_X, rt1.COOR_Y, rt1.COOR_Z, r2.COOR_X, r2.COOR_Y, r2.COOR_Z) < 15
                          select new { r.EL_REF_COMP_NO, r.EL_DX, r.EL_DY, r.EL_DZ, r2.COOR_X, r2.COOR_Y, r2.COOR_Z, COOR_X2 = r3.COOR_X, COOR_Y2 = r3.COOR_Y, COOR_Z2 = r3.COOR_Z };

                // Only a single candidate within 15 of the rest is accepted, as type 11. Zero or
                // several candidates leave the rest at type 0. els is re-evaluated by both Count
                // and First.
                if (els.Count() == 1)
                {
                    var uuu3 = REF_REST_TBLs.Where(rb => rb.REST_NODE == rt1.REST_NODE);

                    foreach (var rt in uuu3)
                    {
                        rt.REST_MCOMP_NO = els.First().EL_REF_COMP_NO.Value;
                        rt.REST_MCOMP_TYPE = 11;
                    }
                }
            }


            // This repeats the previous search with radius 10 on the rests still at type 0. The
            // filter is otherwise the same, so a match here can only come from a rest that had
            // several candidates within 15 but exactly one within 10. That rest becomes type 13.
            var gk = from r in REF_REST_TBLs.Where(rr => rr.REST_MCOMP_TYPE == 0).Select(rr => new { rr.REST_NODE, rr.REST_REF_FID }).Distinct()
                     join r2 in CII_COOR_TBLs
                     on r.REST_NODE equals r2.COOR_NODE
                     select new { r.REST_REF_FID, r.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };

            j = 0;
            foreach (var rt4 in gk)
            {
                j++;
                var els = from r in CII_EL_TBLs.Where(el => el.EL_REF_FID == rt4.REST_REF_FID && el.EL_DX == 0 && el.EL_DY == 0 && el.EL_DZ == 0)
                          join r2 in CII_COOR_TBLs on r.EL_FROM equals r2.COOR_NODE
                          join r3 in CII_COOR_TBLs on r.EL_TO equals r3.COOR_NODE
                          where Tools.MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z) < (uNITS_CO_ORDS == "INCH" ? 0.11811023622047245 : 3.0)
                            && Tools.MyFunctions.Dis(rt4.COOR_X, rt4.COOR_Y, rt4.COOR_Z, r2.COOR_X, r2.COOR_Y, r2.COOR_Z) < 10
                          select new { r.EL_REF_COMP_NO };

                if (els.Count() == 1)
                {
                    var uuu3 = REF_REST_TBLs.Where(rbb => rbb.REST_NODE == rt4.REST_NODE);

                    foreach (var rt in uuu3)
                    {
                        rt.REST_MCOMP_NO = els.First().EL_REF_COMP_NO.Value;
                        rt.REST_MCOMP_TYPE = 13;
                    }
                }
            }

            string cO_ORDS = uNITS_CO_ORDS;

            // Pairs of type-11 rests on the same component whose points lie within tolerance.
            // a.REST_NODE < b.REST_NODE keeps each pair once and always merges into the lower
            // node.
            var g8 = from a in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11 )
                     join b in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11) on a.REST_MCOMP_NO equals b.REST_MCOMP_NO
                     where a.REST_NODE < b.REST_NODE

                     join e in CII_COOR_TBLs on a.REST_NODE equals e.COOR_NODE
                     join f in CII_COOR_TBLs on b.REST_NODE equals f.COOR_NODE

                     where Tools.MyFunctions.Dis(e.COOR_X, e.COOR_Y, e.COOR_Z, f.COOR_X, f.COOR_Y, f.COOR_Z) < (cO_ORDS == "INCH" ? 0.11811023622047245 : 3.0)

                     select new { NODE1 = a.REST_NODE, NODE2 = b.REST_NODE };


            j = 0;

            List<int> del_NODE = new List<int>();

            // For example, rests at 1010 and 1020 on one component, 2 apart, all move to 1010, and
            // coordinate 1020 is queued for deletion.
            foreach (var rt1 in g8)
            {
                j++;

                var uuu3 = REF_REST_TBLs.Where(r => r.REST_NODE == rt1.NODE2).Select(r => r);
                foreach (var rt in uuu3)
                {
                    rt.REST_NODE = rt1.NODE1;
                }
                del_NODE.Add(rt1.NODE2);
            }

            // Deletion waits until after the loop, so CII_COOR_TBLs is not changed while the lazy
            // g8 query is being enumerated.
            CII_COOR_TBLs.RemoveAll(r => del_NODE.Contains(r.COOR_NODE)); // Delete node


            // Union and Distinct list each PIPE element end node once per component. Type-11 rests
            // close to an end of their own component are snapped onto that end when the end's
            // number is lower.
            var g9 = from rt1 in CII_EL_TBLs
                      .Where(r => r.EL_REF_CLASS == "PIPE")
                      .Select(r => new { NODE = r.EL_FROM, EL_REF_COMP_NO = r.EL_REF_COMP_NO }).Union(CII_EL_TBLs
                      .Where(r => r.EL_REF_CLASS == "PIPE")
                      .Select(r => new { NODE = r.EL_TO, EL_REF_COMP_NO = r.EL_REF_COMP_NO })).Distinct()

                     join rt2 in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11)
                     on rt1.EL_REF_COMP_NO equals (int?)rt2.REST_MCOMP_NO

                     join rt3 in CII_COOR_TBLs
                     on rt1.NODE equals rt3.COOR_NODE
                     join rt4 in CII_COOR_TBLs
                     on rt2.REST_NODE equals rt4.COOR_NODE
                     where Tools.MyFunctions.Dis(rt3.COOR_X, rt3.COOR_Y, rt3.COOR_Z, rt4.COOR_X, rt4.COOR_Y, rt4.COOR_Z) < (cO_ORDS == "INCH" ? 0.11811023622047245 : 3.0) && rt1.NODE < rt2.REST_NODE

                     select new { NODE1 = rt1.NODE, NODE2 = rt2.REST_NODE };



            del_NODE.Clear();

            j = 0;
            foreach (var rt1 in g9)
            {
                j++;

                var uuu3t = REF_REST_TBLs.Where(r => r.REST_NODE == rt1.NODE2);

                // A snapped rest now sits on a pipe end, so it takes type 1 like the rests matched
                // in g5. Its former coordinate is deleted after the loop.
                foreach (var rt in uuu3t)
                {
                    rt.REST_MCOMP_TYPE = 1;

                    rt.REST_NODE = rt1.NODE1;
                }

                del_NODE.Add(rt1.NODE2);
            }

            CII_COOR_TBLs.RemoveAll(r => del_NODE.Contains(r.COOR_NODE)); // Delete node


            // Rests still unmatched are compared by distance with bend reference nodes, which give
            // type 2, and SIF reference nodes, which give type 3.
            var rt__0 = from r in REF_REST_TBLs.Where(rr => rr.REST_MCOMP_TYPE == 0).Select(rr => new { rr.REST_NODE }).Distinct()
                        join r2 in CII_COOR_TBLs
                        on r.REST_NODE equals r2.COOR_NODE
                        select new { r.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };

            var rt8s = from rt8 in CII_BEND_TBLs.Select(r => new { NODE_BT = r.BEND_REF_NODE, MCOMP_TYPE = 2 }).Union(CII_SIFS_TBLs.Select(r => new { NODE_BT = r.SIFS_REF_NODE, MCOMP_TYPE = 3 }))
                       join rt8B in CII_COOR_TBLs
                       on rt8.NODE_BT equals rt8B.COOR_NODE
                       select new { rt8.NODE_BT, rt8.MCOMP_TYPE, rt8B.COOR_X, rt8B.COOR_Y, rt8B.COOR_Z };

            var gg = from rt0 in rt__0
                     from r5 in rt8s
                     where rt0.REST_NODE != r5.NODE_BT
                        && Tools.MyFunctions.Dis(rt0.COOR_X, rt0.COOR_Y, rt0.COOR_Z, r5.COOR_X, r5.COOR_Y, r5.COOR_Z) < (cO_ORDS == "INCH" ? 0.11811023622047245 : 3.0)
                     select new { NODE1 = rt0.REST_NODE, NODE2 = r5.NODE_BT, r5.MCOMP_TYPE };


            j = 0;
            foreach (var rt1 in gg)
            {
                j++;
                // The type 0 filter means only the first nearby bend or SIF in gg order moves a
                // rest. After that move its type is no longer 0.
                var uuu3t = REF_REST_TBLs.Where(r => r.REST_NODE == rt1.NODE1 && r.REST_MCOMP_TYPE == 0);

                foreach (var rt in uuu3t)
                {
                    rt.REST_NODE = rt1.NODE2;
                    rt.REST_MCOMP_TYPE = rt1.MCOMP_TYPE;
                }
            }


            // Rests on pipe ends are moved to a bend when they sit at the far end of an element
            // touching the bend node that is shorter than 1.05 times the bend radius. For example,
            // BEND_R 100 accepts elements shorter than 105.
            var rt__0e = from r in REF_REST_TBLs.Where(rr => rr.REST_MCOMP_TYPE == 1).Select(rr => new { rr.REST_NODE }).Distinct()
                         join r2 in CII_COOR_TBLs
                         on r.REST_NODE equals r2.COOR_NODE
                         select new { r.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };

            var rt8e = from rt8Bc in CII_BEND_TBLs
                       join rt8c in CII_COOR_TBLs
                       on rt8Bc.BEND_REF_NODE equals rt8c.COOR_NODE
                       from a in CII_EL_TBLs
                       where (rt8Bc.BEND_REF_NODE == a.EL_FROM || rt8Bc.BEND_REF_NODE == a.EL_TO) && a.EL_LEN < rt8Bc.BEND_R * 1.05
                       select new { NODE_B = rt8Bc.BEND_REF_NODE, MCOMP_TYPE = 2, rt8Bc.BEND_R, rt8c.COOR_X, rt8c.COOR_Y, rt8c.COOR_Z, a.EL_FROM, a.EL_TO, a.EL_LEN };

            var gg2e = from rt0 in rt__0e
                       from rt8 in rt8e
                       where rt0.REST_NODE != rt8.NODE_B
                       && (rt0.REST_NODE == rt8.EL_FROM || rt0.REST_NODE == rt8.EL_TO)
                       select new { NODE1 = rt0.REST_NODE, NODE2 = rt8.NODE_B, rt8.MCOMP_TYPE };


            foreach (var rt1 in gg2e)
            {
                j++;
                var uuu3t = REF_REST_TBLs.Where(r => r.REST_NODE == rt1.NODE1 && (r.REST_MCOMP_TYPE == 1));

                // ToList copies the matches before their REST_NODE and type are changed.
                foreach (var rt in uuu3t.ToList())
                {
                    rt.REST_NODE = rt1.NODE2;
                    rt.REST_MCOMP_TYPE = rt1.MCOMP_TYPE;
                }
            }


            // Rests whose node is not an end of any element are snapped to a bend node in the same
            // file. The distance limit is the bend coordinate's COOR_REF_PSIZEN, scaled by 25.4
            // when the cast UNIT_L is 0. For example, 4 gives 101.6.
            var nODEs_Els = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO));
            var nODEs_Bends = CII_BEND_TBLs.Select(r => r.BEND_REF_NODE);
            // Direct connection
            var g10 = from r1 in REF_REST_TBLs.Where(r => !nODEs_Els.Contains(r.REST_NODE))
                      join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                      from r3 in CII_COOR_TBLs.Where(r => nODEs_Bends.Contains(r.COOR_NODE))
                      where r2.COOR_FID == r3.COOR_FID
                         && Tools.MyFunctions.Dis(r2.COOR_X, r2.COOR_Y, r2.COOR_Z, r3.COOR_X, r3.COOR_Y, r3.COOR_Z) < r3.COOR_REF_PSIZEN * ((int)EL_PRITERO.UNIT_L == 0 ? 25.4 : 1)
                      select new { NODE = r1, r3.COOR_NODE };

            // The query is materialized first because changing REST_NODE would alter the
            // element-end filter it depends on. If several bends qualify, the last one wins.
            foreach (var rt in g10.ToList())
            {
                rt.NODE.REST_NODE = rt.COOR_NODE;
                rt.NODE.REST_MCOMP_TYPE = 2;
            }

            // Apostrophes are removed from every tag as the final step, after all tag selection is
            // finished.
            var g11 = (
                from r in REF_REST_TBLs
                      where r.REST_TAG!=null && r.REST_TAG.Contains("'")
                select r 
                       ).ToList();

            foreach (var rt in g11.ToList())
            {
                rt.REST_TAG = rt.REST_TAG.Replace("'", "");
            }



        }


    }
}

/*
 * Builds the support records in REF_REST_TBLs from the parsed source rows, then ties each one to a
 * member of the analysis model. Supports come from two passes over SOURCE_TBLs: support categories
 * joined to material rows, and REST rows confirmed by a following comment. Licence-specific rules
 * then settle their tags. Later passes match support nodes against the CII element, bend, SIF and
 * coordinate tables, setting REST_MCOMP_NO and REST_MCOMP_TYPE and moving REST_NODE. Most passes
 * select records by the type or member number that earlier passes left, so their order matters.
 * Two loops also delete rows from CII_COOR_TBLs.
 */
namespace RalleTro.S_GenM
{
    using ADODB;
    using RalleTro.Extensions;
    using RalleTro.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class SGenM
    {
        /// <summary>
        /// Appends to REF_REST_TBLs and then rewrites its entries in place. isError is cleared on
        /// entry, and set with an early return when a support row has no node. The list is not
        /// cleared here, so entries already present take part in every later pass.
        /// </summary>
        private void TableFill_IDF_ELEMENTS_REST_M(string uNITS_CO_ORDS, ref bool isError)
        {
            int count = 0;
            int num2 = 0;
            int num3 = 0;
            double fOO = 0;
            double lOO = 0;

            isError = false;
            var sUPP_CATES = LIB_IDF_CATES.SUPP_CATES;
            // Inner join on both file id and material id, so a support row whose material row is
            // missing in that file yields no record. The query runs lazily when the loop below
            // enumerates it.
            var aa =
                from r1 in SOURCE_TBLs
                    .Where(r => sUPP_CATES.Contains(r.SOUR_CATE))
                join r2 in REF_MATL_TBLs on new { key1 = r1.SOUR_FID, key2 = r1.SOUR_MATL_ID } equals new { key1 = r2.MATL_FID, key2 = r2.MATL_ID }
                select new
                {
                    r1.SOUR_LN,
                    r1.SOUR_CATE,
                    r1.SOUR_NODE,
                    r1.SOUR_COMP_NO,
                    r1.SOUR_FID,
                    r1.SOUR_PSIZEN,
                    r1.SOUR_DIR,

                    r2.MATL_ITEM_CODE,
                    r2.MATL_TAG,
                    r2.MATL_DESC
                };
            count = 0;
            foreach (var r1 in aa)
            {
                count++;
                // Each access below goes through the last index, which is this record. On the
                // early return it stays in the list with its fields unset.
                REF_REST_TBLs.Add(new REF_REST_TBL());
                if (!r1.SOUR_NODE.HasValue)
                {
                    isError = true;
                    int ln = r1.SOUR_LN;
                    return;
                }
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = r1.SOUR_NODE.Value;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = r1.SOUR_COMP_NO;

                // The description becomes the tag when the licence is SELTATOR, CYDENIX or
                // VELRIVEX, when the category is one of the eight listed codes, or when the item
                // code has the given prefix. Every other case takes the material tag. For example,
                // another licence with category SPGU uses the description, while a category not
                // listed uses the tag.
                if (!(MyLicense.Company != Companies.SELTATOR && MyLicense.Company != Companies.CYDENIX && MyLicense.Company != Companies.VELRIVEX
                    && !new[] { "NOAT", "SPAN", "SPGU", "SPRE", "SPST", "SPTD", "SPTR", "SDTE" }.Contains(r1.SOUR_CATE))
                    || r1.MATL_ITEM_CODE.StartsWith("GARNEMEX-SUPPORT-SPEC/") //??? Item Code on Attachment
                )
                {
                    // Removes the case-sensitive phrase SUPPORT TYPE wherever it occurs, then
                    // trims, so "SUPPORT TYPE  G-12 " becomes "G-12".
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = r1.MATL_DESC.Replace("SUPPORT TYPE", "").Trim();

                    // CYDENIX only: a description pointing to the standard drawing is replaced by
                    // the comment on the source line just before, in the same file, if that
                    // comment contains SUPP. Otherwise the stripped description stays.
                    if (REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG.ToUpper() == "SEE STANDARD SUPPORT DWG" && MyLicense.Company == Companies.CYDENIX)
                    {
                        var r = SOURCE_TBLs.Where(r => r.SOUR_FID == r1.SOUR_FID && r.SOUR_LN == r1.SOUR_LN - 1 && r.SOUR_CATE == "COMMENT" && r.SOUR_CONTENTS.Contains("SUPP")).FirstOrDefault();
                        if (r != null)
                        {
                            REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = r.SOUR_CONTENTS;
                        }
                    }
                    else if ((REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG == "" || REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG.ToUpper() == "GENERAL PURPOSE ATTA") && MyLicense.Company == Companies.VELRIVEX)
                    {
                        var r = SOURCE_TBLs.Where(r => r.SOUR_FID == r1.SOUR_FID && r.SOUR_LN >= r1.SOUR_LN - 2 && r.SOUR_LN <= r1.SOUR_LN + 2 && r.SOUR_CATE == "COMMENT").OrderBy(r => r.SOUR_LN).FirstOrDefault();
                        if (r != null)
                        {
                            REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = r.SOUR_CONTENTS;
                        }
                    }
                }
                else
                {
                    // The material tag, or the item code when the tag is null or empty.
                    REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = String.IsNullOrEmpty(r1.MATL_TAG)
                    ? r1.MATL_ITEM_CODE : r1.MATL_TAG;
                }
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = r1.SOUR_FID;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_R_PSIZE = r1.SOUR_PSIZEN.ToString().PSize();
                // Only records from this first pass get a direction; the REST records added below
                // are not given one here.
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].SetDummyDirection(GetVectorDummmy_M(NorthDir, r1.SOUR_DIR));
            }

            // A REST record counts only when the very next line in the same file is a comment
            // containing REST. The left join to PIPE records on the same node supplies the size.
            // When no pipe record matches, the size is empty, so its size code is "-1".
            var bb =
                from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "REST")
                join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "COMMENT" && r.SOUR_CONTENTS.Contains("REST")) on
                    new { key1 = r1.SOUR_FID, key2 = r1.SOUR_LN }
                    equals new { key1 = r2.SOUR_FID, key2 = r2.SOUR_LN - 1 }
                join r3 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "PIPE") on
                    new { key1 = r1.SOUR_FID, key2 = (int?)r1.SOUR_NODE }
                    equals new { key1 = r3.SOUR_FID, key2 = (int?)r3.SOUR_NODE }
                into r4
                from r3 in r4.DefaultIfEmpty()
                select new { r1.SOUR_NODE, r1.SOUR_COMP_NO, r1.SOUR_FID, SOUR_PSIZEN = r3 == null ? "" : r3.SOUR_PSIZEN.ToString() };
            // Unlike the first loop, the node check comes before the record is added. A REST row
            // joined to several PIPE rows on the same node yields one record per pipe row.
            foreach (var r1 in bb)
            {
                if (!r1.SOUR_NODE.HasValue)
                {
                    isError = true;
                    return;
                }
                count++;
                REF_REST_TBLs.Add(new REF_REST_TBL());
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = r1.SOUR_NODE.Value;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = r1.SOUR_COMP_NO;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = "REST ON STEEL";
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = r1.SOUR_FID;
                REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_R_PSIZE = r1.SOUR_PSIZEN.ToString().PSize();
            }

            // SELTATOR only: supports whose tag is empty or the placeholder ATTA COMMENT look for
            // a SUPP source row on the same node. They take the text of the comment row directly
            // after it when that text matches one of the five listed names.
            if (MyLicense.Company == Companies.SELTATOR)
            {//??? SPECIAL COMMENT
                var hh =
                        from r1 in REF_REST_TBLs.Where(r => r.REST_TAG == "" || r.REST_TAG == "ATTA COMMENT")
                        join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPP") on
                            (int?)r1.REST_NODE
                            equals r2.SOUR_NODE
                        select r2;
                foreach (var r1 in hh)
                {
                    int n1 = SOURCE_TBLs.IndexOf(r1);
                    // The index bound stops a SUPP row at the end of the list from reading past
                    // it. The array check is an exact, case-sensitive match, so "SUPPORT 1" does
                    // not qualify.
                    if (n1 + 1 < SOURCE_TBLs.Count && SOURCE_TBLs[n1 + 1].SOUR_CATE == "COMMENT" && new[] { "LOGICAL", "SUPPORT", "L-SUPP", "REST ON STEEL", "REST SUPPORT" }.Contains(SOURCE_TBLs[n1 + 1].SOUR_CONTENTS))
                    {
                        // Only the first still-unnamed record at the node is renamed, so two
                        // placeholders at one node need two matching SUPP rows.
                        var rr = REF_REST_TBLs.Where(r => r.REST_NODE == r1.SOUR_NODE && (r.REST_TAG == "" || r.REST_TAG == "ATTA COMMENT")).FirstOrDefault();
                        if (rr != null)
                        {
                            rr.REST_TAG = SOURCE_TBLs[n1 + 1].SOUR_CONTENTS;
                        }
                    }
                }
                // Placeholders that found no comment are dropped, so no ATTA COMMENT record
                // survives this step.
                REF_REST_TBLs.RemoveAll(r => r.REST_TAG == "ATTA COMMENT");
            }
            else if (MyLicense.Company == Companies.CYDENIX)
            {
                // Empty tags become UNSET, which lets these records pass the non-empty-tag filters
                // of the later passes.
                foreach (var r in REF_REST_TBLs.Where(r => r.REST_TAG == ""))
                {
                    r.REST_TAG = "UNSET";
                }
            }

            // Distinct on an anonymous type compares by value, so each support node appears once.
            var eL0 = REF_REST_TBLs.Select(r => new { r.REST_NODE }).Distinct();

            // Pairs each support node with every CII element that starts or ends there.
            var cc0 =
                from r in eL0
                from r1 in CII_EL_TBLs
                where r.REST_NODE == r1.EL_FROM || r.REST_NODE == r1.EL_TO
                select new { r.REST_NODE, r1.EL_REF_COMP_NO };
            count = 0;
            // When several elements touch a node, each pair overwrites the member number, so the
            // last pair enumerated wins. Type 1 marks a record tied to an element.
            foreach (var r2 in cc0)
            {
                count++;
                var dd =
                    from r in REF_REST_TBLs
                    where r.REST_NODE == r2.REST_NODE
                    && (r.REST_TAG != "")
                    select r;
                foreach (var r3 in dd)
                {
                    // .Value throws if the element has no reference component number.
                    r3.REST_MCOMP_NO = r2.EL_REF_COMP_NO.Value;
                    r3.REST_MCOMP_TYPE = 1; 
                }
            }

            // Nodes of records still at type 0 after the element pass: records with empty tags, or
            // records at nodes no element touches.
            var kks = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0).Select(r => new { r.REST_NODE }).Distinct(); //??? 0 = REST

            var rs3_1A = CII_BEND_TBLs.Select(r => new
            {
                NODE_BT = r.BEND_REF_NODE,
                MCOMP_TYPE = 2
            });
            var rs3_2A = CII_SIFS_TBLs.Select(r => new
            {
                NODE_BT = r.SIFS_REF_NODE,
                MCOMP_TYPE = 3
            });
            // Bend reference nodes carry type 2 and SIF reference nodes type 3. Union drops
            // duplicate node and type pairs.
            var rs3_1B = rs3_1A.Union(rs3_2A);

            var cc =
                from r1 in kks
                from r2 in rs3_1B
                select new { r1.REST_NODE, r2.NODE_BT, r2.MCOMP_TYPE };

            // Keeps each unattached node paired with a bend or SIF node at exactly equal X, Y and
            // Z, with no tolerance. This finds a support that shares a point with a bend under a
            // different node number.
            var cc1 =
                from r1 in cc
                join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                join r3 in CII_COOR_TBLs on r1.NODE_BT equals r3.COOR_NODE
                where r2.COOR_X == r3.COOR_X && r2.COOR_Y == r3.COOR_Y && r2.COOR_Z == r3.COOR_Z
                select new { r1.REST_NODE, r1.NODE_BT, r1.MCOMP_TYPE };

            // All records at the matched node move, not only type 0 ones, and the member number is
            // left as it was. If the node coincides with more than one bend or SIF node, the last
            // match decides.
            foreach (var r in cc1)
            {
                var dd =
                    from r1 in REF_REST_TBLs
                    where r1.REST_NODE == r.REST_NODE
                    select r1;
                foreach (var r1 in dd)
                {
                    r1.REST_NODE = r.NODE_BT;
                    r1.REST_MCOMP_TYPE = r.MCOMP_TYPE;
                }
            }

            IEnumerable<int> kks2 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 1).Select(r => r.REST_NODE).
               Distinct();

            // Pairs each CII bend with the source BEND rows that list its reference node as either
            // of their two nodes.
            var rs3_3A =
                from r1 in CII_BEND_TBLs
                from r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "BEND")
                where r1.BEND_REF_NODE == r2.SOUR_NODE || r1.BEND_REF_NODE == r2.SOUR_NODE2
                select new { r1, r2 };
            var rs3_3B =
                from a in rs3_3A
                select new
                {
                    // NEAR_BEND_NODE is the other node of the source row: for a row with nodes 30
                    // and 35 and bend node 35, it is 30.
                    BEND_NODE = a.r1.BEND_REF_NODE,
                    NEAR_BEND_NODE = a.r1.BEND_REF_NODE == a.r2.SOUR_NODE ? a.r2.SOUR_NODE2 : a.r2.SOUR_NODE
                };

            var rs3_3 = from r2 in kks2
                        from r in rs3_3B
                        where r2 == r.NEAR_BEND_NODE
                        select new { REST_NODE = r2, r.BEND_NODE, MCOMP_TYPE = 2 };

            // Moves type-0 records with a tag that sit on such a near node onto the bend node with
            // type 2, leaving the member number unchanged.
            foreach (var r3_3 in rs3_3)
            {
                var dd =
                    from r1 in REF_REST_TBLs
                    where (r1.REST_TAG != "") &&
                    (r1.REST_NODE == r3_3.REST_NODE && r1.REST_MCOMP_TYPE == 0)
                    select r1;
                foreach (var r1 in dd)
                {
                    r1.REST_NODE = r3_3.BEND_NODE;
                    r1.REST_MCOMP_TYPE = r3_3.MCOMP_TYPE;
                }
            }

            // Supports still without a member number are examined here. The pipe query takes the
            // pipe elements that start at the support's node and have coordinates at both ends.
            // One or two such pipes attach the support to the first one.
            var eL2 = REF_REST_TBLs.Where(r => r.REST_MCOMP_NO == 0)
                .Select(r => new { r.REST_NODE, r.REST_REF_FID }).Distinct()
            ;
            // The coordinate join drops supports whose node has no coordinate row.
            var cc2 =
                from r1 in eL2
                join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                select new { r1.REST_NODE, LOC_REF_FID = r1.REST_REF_FID, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };
            count = 0;
            foreach (var r2 in cc2)
            {
                count++;
                // Takes only pipe elements starting at the node with coordinate rows at both ends,
                // so a support at a pipe's TO end is not matched by this query.
                var cc3 =
                 from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE")
                 join r2_1 in CII_COOR_TBLs on r1.EL_FROM equals r2_1.COOR_NODE
                 join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
                 where r1.EL_FROM == r2.REST_NODE
                 select new { r1.EL_REF_COMP_NO };

                // No pipes, or more than two, leave the supports for the later passes. Records
                // moved onto a bend or SIF node earlier still have member number 0, so they can be
                // reassigned type 11 here.
                if (cc3.Count() == 1 || cc3.Count() == 2)
                {
                    var dd =
                        from r1 in REF_REST_TBLs
                        where r1.REST_NODE == r2.REST_NODE && (r1.REST_MCOMP_NO == 0)
                        && r1.REST_TAG != ""
                        select r1;
                    foreach (var r1 in dd)
                    {
                        r1.REST_MCOMP_NO = cc3.FirstOrDefault().EL_REF_COMP_NO.Value;
                        // Type 11 is the only type the two merge loops at the end read.
                        r1.REST_MCOMP_TYPE = 11; //??? 11 = ACOMPANIING MEMBER
                    }
                }
            }

            var eL3 = REF_REST_TBLs.Where(r => r.REST_MCOMP_NO == 0)
                .Select(r => new { r.REST_NODE, r.REST_REF_FID }).Distinct()
            ;
            var cc4 =
                from r1 in eL3
                join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                select new { r1.REST_NODE, LOC_REF_FID = r1.REST_REF_FID, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };
            count = 0;
            foreach (var r4 in cc4)
            {
                count++;
                var cc5 =
                 from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE")
                 join r2_1 in CII_COOR_TBLs on r1.EL_FROM equals r2_1.COOR_NODE
                 join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
                 where r1.EL_FROM == r4.REST_NODE
                 select new { r1.EL_REF_COMP_NO, r1.EL_ID, r1.EL_FROM, r1.EL_TO };

                // Same element-count rule as above, for supports still unattached. The neighbours at
                // each end of the first pipe decide where the support goes. It moves to the FROM
                // node when that end's neighbour diameter is larger, and to the TO node otherwise.
                // Both values start at -1, so a missing neighbour never wins.
                if (cc5.Count() == 1 || cc5.Count() == 2)
                {
                    // Neighbours are all other elements, of any class, sharing either endpoint of
                    // the first pipe.
                    var d_pipes = CII_EL_TBLs.Where(r =>
                        r.EL_ID !=
                        cc5.FirstOrDefault().EL_ID && (r.EL_FROM == cc5.FirstOrDefault().EL_FROM || r.EL_TO == cc5.FirstOrDefault().EL_FROM || r.EL_FROM == cc5.FirstOrDefault().EL_TO || r.EL_TO == cc5.FirstOrDefault().EL_TO))
                        .Select(r => new { r.EL_OD, r.EL_FROM, r.EL_TO });

                    fOO = -1;
                    lOO = -1;
                    // A neighbour touching the FROM end counts only for that end, even if it also
                    // touches the TO end. With several neighbours at one end, the last one read
                    // sets the diameter. Example: a first pipe from 10 to 20, with neighbour OD
                    // 168.3 at 10 and 114.3 at 20, gives fOO 168.3 and lOO 114.3, so the support
                    // goes to node 10. Equal diameters go to the TO node.
                    foreach (var d_pipe in d_pipes)
                    {
                        if (d_pipe.EL_FROM == cc5.FirstOrDefault().EL_FROM || d_pipe.EL_TO == cc5.FirstOrDefault().EL_FROM)
                        {
                            fOO = d_pipe.EL_OD;
                        }
                        else if (d_pipe.EL_FROM == cc5.FirstOrDefault().EL_TO || d_pipe.EL_TO == cc5.FirstOrDefault().EL_TO)
                        {
                            lOO = d_pipe.EL_OD;
                        }
                    }

                    var dd =
                        from r1 in REF_REST_TBLs
                        where r1.REST_NODE == r4.REST_NODE && (r1.REST_MCOMP_NO == 0)
                        && r1.REST_TAG != ""
                        select r1;
                    foreach (var r1 in dd)
                    {
                        r1.REST_MCOMP_NO = cc5.FirstOrDefault().EL_REF_COMP_NO.Value;
                        r1.REST_MCOMP_TYPE = 4;
                        if (fOO > lOO)
                        {
                            r1.REST_NODE = cc5.FirstOrDefault().EL_FROM;
                        }
                        else
                        {
                            r1.REST_NODE = cc5.FirstOrDefault().EL_TO;
                        }
                    }
                }
            }

            // Links each still-unattached support, through its source component number, to the
            // file, size and line number of that component's source rows.
            var eL4 =
               from r in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0)
               join r1 in SOURCE_TBLs on r.REST_CCOMP_NO equals r1.SOUR_COMP_NO
               select new { r.REST_NODE, FID1 = r1.SOUR_FID, PSIZEN1 = r1.SOUR_PSIZEN, LINENO1 = r1.SOUR_LINENO };
            // Links each bend to the source rows whose second node is the bend node, carrying the
            // bend radius and angle.
            var eL5 = CII_BEND_TBLs.Join(SOURCE_TBLs, r1 => (int?)r1.BEND_REF_NODE, r2 => r2.SOUR_NODE2, (r1, r2) =>
                   new { NODE_B = r1.BEND_REF_NODE, FID2 = r2.SOUR_FID, PSIZEN2 = r2.SOUR_PSIZEN2, LINENO2 = r2.SOUR_LINENO, r1.BEND_R, r1.BEND_DEG, MCOMP_TYPE = 2 });

            // A support and a bend match when file, size and line number agree; the bend side uses
            // the second size field.
            var rs4_1 = eL4.Join(
                eL5
                , r1 => new { r1.FID1, r1.PSIZEN1, r1.LINENO1 }
                , r2 => new { FID1 = r2.FID2, PSIZEN1 = r2.PSIZEN2, LINENO1 = r2.LINENO2 }
                , (r1, r2) => new { r1, r2 });

            var rs4_2 = rs4_1.Join(CII_COOR_TBLs, r => r.r1.REST_NODE, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 }).
                Join(CII_COOR_TBLs, r => r.a.r2.NODE_B, r4 => r4.COOR_NODE, (a, r4) => new { a, r4 });

            // Moves a support onto the bend when MyFunctions.Dis of the two points is below R
            // times the sine of the angle. Example: R 228.6 at 90 degrees gives a limit of 228.6,
            // and at 45 degrees about 161.6.
            var rs4_3 = from r in rs4_2.Where(r => r.a.a.r1.REST_NODE != r.a.a.r2.NODE_B && RalleTro.Tools.MyFunctions.Dis(r.a.r3.COOR_X, r.a.r3.COOR_Y, r.a.r3.COOR_Z, r.r4.COOR_X, r.r4.COOR_Y, r.r4.COOR_Z) < r.a.a.r2.BEND_R * Math.Sin(Math.PI * r.a.a.r2.BEND_DEG / 180))
                        select new { r.a.a.r1.REST_NODE, r.a.a.r2.NODE_B, r.a.a.r2.MCOMP_TYPE };

            // All records at the node move and become type 2, whatever their current type.
            foreach (var r4 in rs4_3)
            {
                var dd =
                 from r1 in REF_REST_TBLs
                 where r1.REST_NODE == r4.REST_NODE
                 select r1;
                foreach (var r1 in dd)
                {
                    r1.REST_NODE = r4.NODE_B;
                    r1.REST_MCOMP_TYPE = r4.MCOMP_TYPE;
                }
            }

            // ToList fixes the set of type-0 nodes before the loop changes records.
            var eL1 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0)
                .Select(r => new { r.REST_NODE, r.REST_REF_FID }).Distinct()
                .Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) =>
                new { NODE = r1.REST_NODE, r1.REST_REF_FID, r2.COOR_X, r2.COOR_Y, r2.COOR_Z }).ToList();

            foreach (var r4 in eL1)
            {
                // The first query takes each element touching the node with its FROM node, and the
                // second adds elements ending there with their TO node. Union keeps rows from the
                // first query first. After the coordinate join, FirstOrDefault takes the first row
                // whose node has coordinates.
                var els =
                    (from r in CII_EL_TBLs.Where(r => r.EL_FROM == r4.NODE || r.EL_TO == r4.NODE) select new { NODE = r.EL_FROM, r.EL_REF_COMP_NO })
                   .Union(from r in CII_EL_TBLs.Where(r => r.EL_TO == r4.NODE) select new { NODE = r.EL_TO, r.EL_REF_COMP_NO })
                    .Join(CII_COOR_TBLs, r1 => r1.NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1.NODE, r1.EL_REF_COMP_NO }).FirstOrDefault()
                    ;
                if (els != null)
                {
                    var dd =
                     from r1 in REF_REST_TBLs
                     where r1.REST_MCOMP_TYPE == 0 && r1.REST_NODE == r4.NODE
                     select r1;
                    foreach (var r1 in dd)
                    {
                        // The support moves to that node and becomes type 1 with that element's
                        // member number.
                        r1.REST_NODE = els.NODE;
                        r1.REST_MCOMP_NO = els.EL_REF_COMP_NO.Value;
                        r1.REST_MCOMP_TYPE = 1;
                    }
                }
            }

            // Repeatedly merges two type-11 supports on the same member that sit on different
            // nodes with identical coordinates; records on the second node move to the first.
            bool found = false;
            do
            {
                var eL7 =
                    from r1 in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11)
                    join r2 in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11) on r1.REST_MCOMP_NO equals r2.REST_MCOMP_NO
                    where r1.REST_NODE != r2.REST_NODE
                    select new { NODE1 = r1.REST_NODE, MCOMP_NO1 = r1.REST_MCOMP_NO, CCOMP_NO1 = r1.REST_CCOMP_NO, NODE2 = r2.REST_NODE, MCOMP_NO2 = r2.REST_MCOMP_NO, CCOMP_NO2 = r2.REST_CCOMP_NO };

                var cc12 =
                    (from r1 in eL7
                     join r2 in CII_COOR_TBLs on r1.NODE1 equals r2.COOR_NODE
                     join r3 in CII_COOR_TBLs on r1.NODE2 equals r3.COOR_NODE
                     where r2.COOR_X == r3.COOR_X && r2.COOR_Y == r3.COOR_Y && r2.COOR_Z == r3.COOR_Z
                     select new { r1.NODE1, r1.NODE2 }).FirstOrDefault();

                if (cc12 == null)
                {
                    found = false;
                }
                else
                {
                    found = true;
                    var kvp =
                        from r1 in REF_REST_TBLs
                        where r1.REST_NODE == cc12.NODE2
                        select r1;
                    foreach (var r1 in kvp)
                    {
                        r1.REST_NODE = cc12.NODE1;
                    }
                    // Removing the second node's coordinates takes it out of the join, so the loop
                    // ends once no coincident pair is left. Later users of CII_COOR_TBLs no longer
                    // see that node.
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == cc12.NODE2);
                }
            } while (found);
            // Each pass finds a type-11 support whose coordinates equal an endpoint of a pipe
            // carrying the same member number, and moves the support to that endpoint. The body
            // runs at least once even though found is already false.
            do
            {
                var eL8 = CII_EL_TBLs.Where(r1 => r1.EL_REF_CLASS == "PIPE").Select(r1 => new { NODE = r1.EL_FROM, r1.EL_REF_COMP_NO }).Distinct()
                .Union(CII_EL_TBLs.Where(r2 => r2.EL_REF_CLASS == "PIPE").Select(r2 => new { NODE = r2.EL_TO, r2.EL_REF_COMP_NO }).Distinct());

                var cc10 =
                       (from r1 in eL8
                        join r2 in REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11) on r1.EL_REF_COMP_NO equals (int?)r2.REST_MCOMP_NO
                        join r3 in CII_COOR_TBLs on r1.NODE equals r3.COOR_NODE
                        join r4 in CII_COOR_TBLs on r2.REST_NODE equals r4.COOR_NODE
                        where r3.COOR_X == r4.COOR_X && r3.COOR_Y == r4.COOR_Y && r3.COOR_Z == r4.COOR_Z
                        select new { NODE1 = r1.NODE, NODE2 = r2.REST_NODE }).FirstOrDefault();

                if (cc10 == null)
                {
                    found = false;
                }
                else
                {
                    found = true;
                    var kvp =
                        from r1 in REF_REST_TBLs
                        where r1.REST_NODE == cc10.NODE2
                        select r1;
                    foreach (var r1 in kvp)
                    {
                        r1.REST_NODE = cc10.NODE1;
                        // Switching to type 1 takes these records out of the next pass's filter,
                        // which lets the loop end.
                        r1.REST_MCOMP_TYPE = 1;
                    }
                    CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE == cc10.NODE2);
                }
            } while (found);

            // Removes single quotes from every tag.
            var ff = REF_REST_TBLs.Where(r => r.REST_TAG.Contains("'"));
            foreach (var r in ff)
            {
                r.REST_TAG = r.REST_TAG.Replace("'", "");
            }
            // SELTATOR only: tags holding a caret are upper-cased and split on it. Tags naming a
            // special, spring or logical support, or starting with SS2B, keep the second part, and
            // others keep the first. So "SPRING SUPPORT^SP-101" becomes "SP-101", and "ps-1^guide"
            // becomes "PS-1".
            if(MyLicense.Company == Companies.SELTATOR)
            {
                var r1s =  REF_REST_TBLs.Where(r => r.REST_TAG.Contains("^")).ToList();
                foreach(var r in r1s)
                {
                    string name = r.REST_TAG.ToUpper();
                    if ( name.Contains("SPECIAL SUPPORT") || name.Contains("SPRING SUPPORT") || name.Contains("LOGICAL SUPPORT") || name.StartsWith("SS2B"))
                    {
                        r.REST_TAG = name.Split('^')[1];
                    }
                    else
                    {
                        r.REST_TAG = name.Split('^')[0];
                    }
                }
            }
        }
    }
}

/*
 * Builds the node-name table for CII, OUT, PCF and IDF sources and links each element row to it.
 * The method first shortens every reference node name to a display form, then joins elements to
 * those names in EL_REF_SORT order to create one node-name row per named element, writing that
 * row's ID into the element's EL_NNAMEAUX. A second pass matches element end nodes against names
 * already placed on any row, so elements whose ends are named elsewhere get a row or have their
 * empty ends filled. Finally, the row IDs and element links are renumbered from 1 in EL_REF_SORT
 * order.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;


using double_t = System.Double;
using int16_t = System.Int16;
using int32_t = System.Int32;


namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Fillout CII_NODENAME between VER
        /// </summary>
        public void TableFill_CII_NODENAME(string sOURCE_VER, double c2_TARGET_VER)
        {

            string gr, preVLineNo = "", preVTxt = "";
            // Only the first three characters are compared, uppercased, so "cii_v7" passes as
            // "CII"; any other prefix returns before any table is touched.
            switch (gr = sOURCE_VER.Left(3).ToUpper())
            {
                case "CII":
                case "OUT":
                case "PCF":
                case "IDF":
                    break;
                default:
                    return;

            }


            // 1. Shorten the length of node names.
            REF_NODENAME_TBL.RemoveDuplcate(REF_NODENAME_TBLs);
            // Display names must be set here because the join below reads NNAM_SHOW. Target
            // version 8 or lower uses the 10-character reduction, and higher versions keep the
            // first 25 characters.
            foreach (var r3 in REF_NODENAME_TBLs)
            {
                if (c2_TARGET_VER <= 8)
                {
                    r3.NNAM_SHOW = r3.NNAM_ORG.ReduceTo10Char();
                }
                else
                {
                    r3.NNAM_SHOW = r3.NNAM_ORG.Left(25);
                }
                // The face markers are tested in this order, so a name containing both "FFFE" and
                // "RFFE" is tagged "FFFE".
                if (r3.NNAM_ORG.InStr("FFFE") != 0)
                {
                    r3.NNAM_FACE = "FFFE";
                }
                else if (r3.NNAM_ORG.InStr("RFFE") != 0)
                {
                    r3.NNAM_FACE = "RFFE";
                }
                else if (r3.NNAM_ORG.InStr("RJFE") != 0)
                {
                    r3.NNAM_FACE = "RJFE";
                }
            }

            // 2.  STEP2:Joining CII_EL & REF_NODENAME
            CII_NODENAME_TBLs.Clear();

            // 2.1 Reset the node name reference of all elements.
            foreach (var r1 in CII_EL_TBLs.Where(r => r.EL_NNAMEAUX > 0).ToList())
                r1.EL_NNAMEAUX = 0;

            Dictionary<int, string> OhDic = new Dictionary<int, string>();
            // Both ends are left joins, so an end without a reference name yields node 0 and an
            // empty display name. The query is deferred and runs when the loop below enumerates
            // it.
            var rs0 = from r1 in CII_EL_TBLs
                      join r2L in REF_NODENAME_TBLs
                       on r1.EL_FROM equals r2L.NNAM_NODE into rs2L
                      from r2 in rs2L.DefaultIfEmpty()
                      join r3L in REF_NODENAME_TBLs
                       on r1.EL_TO equals r3L.NNAM_NODE into rs3L
                      from r3 in rs3L.DefaultIfEmpty()
                      where r1.EL_REF_AVAIL
                      orderby r1.EL_REF_SORT
                      select new { r1.EL_ID, r1.EL_REF_LINENO, r1.EL_REF_AREA, r1.EL_FROM, r1.EL_TO, NODE_FROM = r2 == null ? 0 : r2.NNAM_NODE, SHOW_FROM = r2 == null ? "" : r2.NNAM_SHOW, NODE_TO = r3 == null ? 0 : r3.NNAM_NODE, SHOW_TO = r3 == null ? "" : r3.NNAM_SHOW };

            // 2.3 Write to CII_NODENAME_TBL
            int32_t i = 10000;
            // Temporary IDs start at 10001 (i begins at 10000 and is incremented before use); step
            // 3.3 replaces them with 1-based numbers.
            bool areaFlg = IsAreaUsedAsKey;
            foreach (var r1 in rs0)
            {
                // A row is created when either end has a name, or, for version 8 or lower, when
                // the line number differs from the previous element's. For example, unnamed
                // elements on lines "A", "A", "B" produce rows for the first and third only.
                if ((r1.NODE_FROM != 0 || r1.NODE_TO != 0) || (c2_TARGET_VER <= 8 && r1.EL_REF_LINENO != preVLineNo))
                {
                    i++;
                    CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                    CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_ID = i;

                    // Ends without a name leave the row's node and name fields unset, so step 3
                    // can detect and fill them.
                    if (r1.NODE_FROM != 0)
                    {
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_NODE_FROM = r1.NODE_FROM;
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_FROM = r1.SHOW_FROM;
                    }
                    if (r1.NODE_TO != 0)
                    {
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_NODE_TO = r1.NODE_TO;
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_TO = r1.SHOW_TO;
                    }

                    // E.I Before Ver8 CAESER pipe measured REF_NODE is divided by pipe line
                    if (c2_TARGET_VER <= 8 && r1.EL_REF_LINENO != preVLineNo)
                    {

                        // The label is the line number, prefixed by area and "-" when the area is
                        // part of the key, then cut by Left(9) and prefixed with "*". For example,
                        // area "U1" and line "L-100" give "*U1-L-100".
                        string rEfNo = r1.EL_REF_LINENO;

                        if (areaFlg) rEfNo = r1.EL_REF_AREA + "-" + rEfNo;  // Area-No

                        if (c2_TARGET_VER <= 8)
                        {
                            rEfNo = "*" + rEfNo.Left(9);
                        }
                        else
                        {
                            rEfNo = "*" + rEfNo.Left(24);
                        }
                        // O.I.a Write a pipe line No
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_NODE_TO = r1.EL_TO;
                        CII_NODENAME_TBLs[CII_NODENAME_TBLs.Count - 1].NNAM_TO = rEfNo;
                        // Only the first label for a given EL_TO node is kept, and Add is never
                        // reached for a duplicate key.
                        if (!OhDic.ContainsKey(r1.EL_TO))
                            OhDic.Add(r1.EL_TO, rEfNo);
                    }// E.I

                    // 2.8.3 Write NNAM_ID to CII_EL_TBL:EL_NNAMEAUX 
                    var cII_EL_TBL = CII_EL_TBLs.Where(_r1 => _r1.EL_ID == r1.EL_ID && _r1.EL_FROM == r1.EL_FROM && _r1.EL_TO == r1.EL_TO).FirstOrDefault();
                    // The element is looked up by ID and both end nodes, and it receives the row's
                    // temporary ID. If no element matches, the row stays unlinked.
                    if (cII_EL_TBL != null)
                    { cII_EL_TBL.EL_NNAMEAUX = i; }
                }
                // The previous line number is updated for every element, including those that
                // produced no row.
                preVLineNo = r1.EL_REF_LINENO;
                preVTxt = r1.EL_REF_AREA;
            }

            //3.  STEP1:Fill out nodes w/o name between "Name1" ~ "Last Name"
            var rs1 = from r1 in CII_EL_TBLs
                      join r2D in CII_NODENAME_TBLs
                       on r1.EL_NNAMEAUX equals r2D.NNAM_ID into r2L
                      from a in r2L.DefaultIfEmpty()
                      select new { r1.EL_ID, r1.EL_NNAMEAUX, r1.EL_FROM, r1.EL_TO, NNAM_NODE_FROM = (a == null ? 0 : a.NNAM_NODE_FROM), NNAM_NODE_TO = (a == null ? 0 : a.NNAM_NODE_TO) };
            //3.1 Getting Node list w/o nodename
            var rs2 = (from r1 in CII_NODENAME_TBLs
                       where r1.NNAM_NODE_FROM != 0
                       select new { NNAM_ID = r1.NNAM_ID, NODE = r1.NNAM_NODE_FROM, NAME = r1.NNAM_FROM }).
                       Union(
                       from r1 in CII_NODENAME_TBLs
                       where r1.NNAM_NODE_TO != 0
                       select new { NNAM_ID = r1.NNAM_ID, NODE = r1.NNAM_NODE_TO, NAME = r1.NNAM_TO });

            // Each element's own row ends (FROM1/TO1) are paired with any named node matching its
            // end nodes (FROM2/TO2). Because rs2 is a union of both ends of all rows, one element
            // can yield several pairings. The ToList below takes a snapshot before the loop adds
            // rows.
            var rs3 = from r1 in rs1
                      join r2L in rs2
                       on r1.EL_FROM equals r2L.NODE into r2D
                      from r2 in r2D.DefaultIfEmpty()
                      join r3L in rs2
                       on r1.EL_TO equals r3L.NODE into r3D
                      from r3 in r3D.DefaultIfEmpty()
                      select new { r1.EL_ID, r1.EL_NNAMEAUX, NODE_FROM1 = r1.NNAM_NODE_FROM, NODE_TO1 = r1.NNAM_NODE_TO, NODE_FROM2 = (r2 == null ? 0 : r2.NODE), NODE_TO2 = (r3 == null ? 0 : r3.NODE), NAME_NAME_FROM = (r2 == null ? "" : r2.NAME), NAME_NAME_TO = (r3 == null ? "" : r3.NAME) };
            // 3.2 Fill missing node names into CII_NODENAME_TBL
            foreach (var r2_1C in rs3.Where(r => r.NODE_FROM1 != r.NODE_FROM2 || r.NODE_TO1 != r.NODE_TO2).ToList())
            {
                var rEL = CII_EL_TBLs.First(r1 => r1.EL_ID == r2_1C.EL_ID);
                // An element without a row gets a new one holding only the matched ends.
                // Otherwise, only the empty ends of its existing row are filled, so when there are
                // several pairings the first match for each end wins.
                if (rEL.EL_NNAMEAUX == 0)
                {
                    i++;
                    CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                    CII_NODENAME_TBLs.Last().NNAM_ID = i;
                    if (r2_1C.NODE_FROM1 == 0 && r2_1C.NODE_FROM2 != 0)
                    {
                        CII_NODENAME_TBLs.Last().NNAM_NODE_FROM = r2_1C.NODE_FROM2;
                        CII_NODENAME_TBLs.Last().NNAM_FROM = r2_1C.NAME_NAME_FROM;
                    }
                    if (r2_1C.NODE_TO1 == 0 && r2_1C.NODE_TO2 != 0)
                    {
                        CII_NODENAME_TBLs.Last().NNAM_NODE_TO = r2_1C.NODE_TO2;
                        CII_NODENAME_TBLs.Last().NNAM_TO = r2_1C.NAME_NAME_TO;
                    }
                    rEL.EL_NNAMEAUX = i;
                }
                else
                {
                    var rNN = CII_NODENAME_TBLs.First(rx => rx.NNAM_ID == rEL.EL_NNAMEAUX);
                    if (rNN.NNAM_NODE_FROM == 0 && r2_1C.NODE_FROM2 != 0)
                    {
                        rNN.NNAM_NODE_FROM = r2_1C.NODE_FROM2;
                        rNN.NNAM_FROM = r2_1C.NAME_NAME_FROM;
                    }
                    if (rNN.NNAM_NODE_TO == 0 && r2_1C.NODE_TO2 != 0)
                    {
                        rNN.NNAM_NODE_TO = r2_1C.NODE_TO2;
                        rNN.NNAM_TO = r2_1C.NAME_NAME_TO;
                    }
                }
            }
            // 3.3 renumber NNAM_ID
            i = 0;
            // Linked elements are walked in EL_REF_SORT order, and each element's row is given the
            // next number from 1. The row and the element are rewritten together, so the link
            // holds. Rows linked to no element keep their temporary ID.
            foreach (var r3 in CII_EL_TBLs.Where(r => r.EL_NNAMEAUX > 0).OrderBy(r => r.EL_REF_SORT))
            {
                i++;
                var row = CII_NODENAME_TBLs.First(r => r.NNAM_ID == r3.EL_NNAMEAUX);
                row.NNAM_ID = i;
                r3.EL_NNAMEAUX = i;
            }
        }

    }


}

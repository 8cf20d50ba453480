/*
 * Converts a parsed isometric input, IDF or PCF as chosen by ISOTYPE, into the piping model tables
 * of SGenM and stamps a file ID on their rows. Process reads the source, tidies coordinates and
 * bends, then fills restraints either from the parsed tables or from a restraint string. In the
 * string case it snaps each restraint to a nearby node, or adds a short element out to it from the
 * nearest support node. It then numbers CII_REST_TBLs rows, links them to elements through
 * EL_RESAUX, stamps fID, rebuilds VBoxes and sets rigid weights. Each step works on the shared
 * table lists and reads rows that earlier steps added or removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// strORIREST chooses the restraint source: when empty, restraints come from the parsed
        /// tables; otherwise the string is parsed. fID is written into every table row near the
        /// end.
        /// </summary>
        public void Process(string strORIREST, int fID)
        {
            // When ISOTYPE is empty or lStrings is null, none of the tables are touched.
            if (ISOTYPE == "")
            {
            }
            else if (lStrings == null)
            {
            }
            else
            {
                if (ISOTYPE == "IDF")
                {
                    // ReadIDF_M sets h to true to stop Process before any table is updated.
                    var h = false;
                    ReadIDF_M(ref h);
                    if (h) return;
                }
                else
                {
                    ReadPCF_M();
                }

                // Coordinate cleanup runs before the node pruning below, so the pruning sees the
                // updated coordinates.
                TableUpdate_CII_COOR_TBLs();
                //CII_COOR_TBL
                var nODEs = (CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO))).Distinct().ToList();
                // Only nodes whose number is a multiple of 10 are pruned, and only when no element
                // starts or ends there. For example, an unused node 30 is removed, but an unused
                // node 35 is kept.
                CII_COOR_TBLs.RemoveAll(r => r.COOR_NODE % 10 == 0 && !nODEs.Contains(r.COOR_NODE));

                // Slip-on handling runs only when at least one rigid row is tagged FLG with
                // connection SO.
                if (CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "SO").Count() > 0)
                {
                    TableUpdate_for_SlipOn_Flanges();
                }

                //CII_BEND_TBLs
                TableUpdate_CII_BEND_M();
                TableFill_CII_REDUCERS_M();

                //CII_RESTRANT_TBLs
                if (strORIREST == "")
                {
                    TableFill_CII_RESTRANT_M(ISOTYPE);

                    // n is passed by reference for TableFill_CII_HGRDATA_M to fill in; its value
                    // is not read afterwards.
                    int n = 0;
                    TableFill_CII_HGRDATA_M(ISOTYPE, ref n);

                    TableFill_ORI_REST_TBL_PerExistingTables_M();
                }
                else
                {
                    TableFill_ORI_REST_TBL_PerString(strORIREST);

                    // Left join that finds bends whose BEND_NODE1 has no coordinate row while
                    // BEND_REF_NODE does. A coordinate for BEND_NODE1 is then copied from the
                    // reference node, so those nodes exist for the restraint search and the Max
                    // below.
                    var BendNodePairs = (from r1 in CII_BEND_TBLs
                                         join r3 in CII_COOR_TBLs on r1.BEND_REF_NODE equals r3.COOR_NODE
                                         join r4 in CII_COOR_TBLs on r1.BEND_NODE1 equals r4.COOR_NODE into rs4
                                         from r4 in rs4.DefaultIfEmpty()
                                         where r4 == null
                                         select new { r1.BEND_REF_NODE, r1.BEND_NODE1, r3 });

                    foreach (var pair in BendNodePairs)
                    {
                        CII_COOR_TBLs.Add(new CII_COOR_TBL()
                        {
                            COOR_NODE = pair.BEND_NODE1,
                            COOR_X = pair.r3.COOR_X,
                            COOR_Y = pair.r3.COOR_Y,
                            COOR_Z = pair.r3.COOR_Z,
                            COOR_REF_PSIZEN = pair.r3.COOR_REF_PSIZEN,
                            COOR_VH = pair.r3.COOR_VH,
                            COOR_FID = pair.r3.COOR_FID,
                            COOR_UNIT_L = pair.r3.COOR_UNIT_L,
                        });
                    }

                    if (ORI_REST_TBLs.Count() > 0)
                    {
                        // These maxima are taken once and then incremented, so each added joint
                        // and element gets a number above every existing one. Max throws on an
                        // empty sequence, so at least one element and one coordinate must exist
                        // here.
                        int n_eLID = CII_EL_TBLs.Max(r => r.EL_ID);
                        int n_jOINT = CII_COOR_TBLs.Max(r => r.COOR_NODE);

                        // Both tolerances scale by 25.4 when EL_PRITERO is in inches. The snap
                        // tolerance is then 25.4 instead of 1, and the support search radius is
                        // 2540 instead of 100.
                        var convFactor = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;
                        var tol_dis = (1) * convFactor;
                        List<int> sUPP_NODEs = new List<int>();
                        if (ISOTYPE == "IDF")
                        {
                            // Candidate support nodes come from source rows that carry a node: IDF
                            // matches any category in LIB_IDF_CATES.SUPP_CATES, and PCF matches
                            // only SUPPORT.
                            sUPP_NODEs = SOURCE_TBLs.Where(r => LIB_IDF_CATES.SUPP_CATES.Contains(r.SOUR_CATE) && r.SOUR_NODE.HasValue).Select(r => r.SOUR_NODE.Value).Distinct().ToList();
                        }
                        else
                        {
                            sUPP_NODEs = SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPPORT" && r.SOUR_NODE.HasValue).Select(r => r.SOUR_NODE.Value).Distinct().ToList();
                        }
                        foreach (var r0 in ORI_REST_TBLs)
                        {
                            // find identify nodes
                            var pp = CII_COOR_TBLs
                                .Select(r => new { r.COOR_NODE, r.COOR_X, r.COOR_Y, r.COOR_Z, dis = MyFunctions.Dis(r0.REST_X, r0.REST_Y, r0.REST_Z, r.COOR_X, r.COOR_Y, r.COOR_Z) })
                                .OrderBy(r => r.dis)
                                .Where(r => r.dis < tol_dis)
                                .FirstOrDefault();

                            // A restraint within the snap tolerance of any coordinate takes that
                            // node as is, and no geometry is added.
                            if (pp != null)
                            {
                                r0.REST_NODE = pp.COOR_NODE;
                            }
                            else
                            {
                                // Fallback: only support nodes are searched, with the wider
                                // radius; a restraint that is beyond the radius of every support
                                // node keeps its REST_NODE unchanged.
                                pp = CII_COOR_TBLs
                                    .Where(r => sUPP_NODEs.Contains(r.COOR_NODE))
                                    .Select(r => new { r.COOR_NODE, r.COOR_X, r.COOR_Y, r.COOR_Z, dis = MyFunctions.Dis(r0.REST_X, r0.REST_Y, r0.REST_Z, r.COOR_X, r.COOR_Y, r.COOR_Z) })
                                    .OrderBy(r => r.dis)
                                    .Where(r => r.dis < 100 * convFactor)
                                    .FirstOrDefault();

                                if (pp != null)
                                {
                                    //create a new joint at r0 for restraint 
                                    n_jOINT += 10;
                                    n_eLID += 1;
                                    r0.REST_NODE = n_jOINT;

                                    var ss = MyFunctions.Len(r0.REST_X - pp.COOR_X, r0.REST_Y - pp.COOR_Y, r0.REST_Z - pp.COOR_Z);
                                    var dp = r0.REST_PSIZEN.ToString();
                                    var OD = dp.OD_inch() * convFactor;
                                    // nn is the unit direction from the support node to the
                                    // restraint, because each difference is divided by the length
                                    // ss.
                                    var nn = new Vector3D((r0.REST_X - pp.COOR_X) / ss, (r0.REST_Y - pp.COOR_Y) / ss, (r0.REST_Z - pp.COOR_Z) / ss);
                                    // The vertical component is dropped, and the result is
                                    // normalized only when nonzero. For a straight vertical run,
                                    // nn = (0,1,0) gives a zero COOR_VH.
                                    var horDir = new Vector3D(nn.X, 0, nn.Z); if (horDir.Length > 0) horDir.Normalize();
                                    CII_COOR_TBLs.Add(new CII_COOR_TBL()
                                    {
                                        COOR_NODE = n_jOINT,
                                        COOR_X = r0.REST_X,
                                        COOR_Y = r0.REST_Y,
                                        COOR_Z = r0.REST_Z,
                                        COOR_VH = horDir,
                                        COOR_REF_PSIZEN = r0.REST_PSIZEN,
                                    });
                                    // The new element runs from the support node to the new joint.
                                    // Its direction is rounded to three places, its OD comes from
                                    // the restraint pipe size in inches scaled by convFactor, and
                                    // it is tagged with fID.
                                    CII_EL_TBLs.Add(new CII_EL_TBL()
                                    {
                                        EL_ID = n_eLID,
                                        EL_FROM = pp.COOR_NODE,
                                        EL_TO = n_jOINT,
                                        EL_DX = r0.REST_X - pp.COOR_X,
                                        EL_DY = r0.REST_Y - pp.COOR_Y,
                                        EL_DZ = r0.REST_Z - pp.COOR_Z,
                                        EL_REF_VX = nn.X.Round(3),
                                        EL_REF_VY = nn.Y.Round(3),
                                        EL_REF_VZ = nn.Z.Round(3),
                                        EL_OD = OD,
                                        EL_REF_PSIZE = dp.PSize(),
                                        EL_REF_FID = fID
                                    });
                                }
                            }
                        }
                    }

                    // The search radius below is 0.25 * 0.25 * 25.4 = 1.5875 when COOR_UNIT_L is
                    // inches.
                    var mulitply = COOR_UNIT_L == Unit_Ls.inch ? 25.4 : 0;
                    // Restraints without a pipe size take the size and element direction of the
                    // first nearby coordinate. That coordinate's node must start or end an
                    // element, or be one less than an element's end node.
                    foreach (var r0 in ORI_REST_TBLs.Where(r => r.REST_PSIZEN == 0).ToList())
                    {
                        var rs = ((from r1 in CII_COOR_TBLs
                                   where MyFunctions.Dis(r1.COOR_X, r1.COOR_Y, r1.COOR_Z, r0.REST_X, r0.REST_Y, r0.REST_Z) < 0.25 * 0.25 * mulitply
                                   from r2 in CII_EL_TBLs
                                   where r1.COOR_NODE == r2.EL_FROM || r1.COOR_NODE == r2.EL_TO || (r1.COOR_NODE + 1 == r2.EL_TO)
                                   select new { r1, r2 })
                                   ).Select(a => new { a.r1.COOR_NODE, a.r2.EL_REF_VX, a.r2.EL_REF_VY, a.r2.EL_REF_VZ, a.r1.COOR_REF_PSIZEN }).FirstOrDefault();

                        if (rs != null)
                        {
                            r0.REST_PSIZEN = rs.COOR_REF_PSIZEN;
                            r0.REST_EL_VX = rs.EL_REF_VX;
                            r0.REST_EL_VY = rs.EL_REF_VY;
                            r0.REST_EL_VZ = rs.EL_REF_VZ;
                        }
                    }

                    // CII_REST_TBLs is rebuilt from scratch. REST_ID increments per restraint
                    // node, and REST_ID_SUB counts restraint types within that ID.
                    CII_REST_TBLs.Clear();
                    int reST_ID = 0;
                    int reST_ID_SUB = 0;
                    int reST_NODE = 0;
                    // First pass: restraint rows are joined to elements that end at the restraint
                    // node. Only elements whose direction has squared length above 0.99, meaning
                    // it is unit length, are kept. Rows are processed in element ID order.
                    var rEST_TYPEs_diff = (from rw in (from r0 in (from r1 in (from r in ORI_REST_TBLs
                                                                               select new { r.REST_NODE, r.REST_TYPEs, r.REST_EL_VX, r.REST_EL_VY, r.REST_EL_VZ }).Distinct()
                                                                       join r2 in CII_EL_TBLs on r1.REST_NODE equals r2.EL_TO
                                                                       select new { r1.REST_NODE, r1.REST_TYPEs, r1.REST_EL_VX, r1.REST_EL_VY, r1.REST_EL_VZ, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ, r2.EL_ID })
                                           where (r0.EL_REF_VX * r0.EL_REF_VX + r0.EL_REF_VY * r0.EL_REF_VY + r0.EL_REF_VZ * r0.EL_REF_VZ).Abs() > 0.99
                                           orderby r0.EL_ID
                                           select r0).ToList()
                                           select rw);

                    foreach (var r0 in rEST_TYPEs_diff.ToList())
                    {
                        // A new REST_ID starts only when the node differs from the previous row's
                        // node. For nodes 20, 20, 40 in that order, both rows of node 20 share ID
                        // 1 with continuing sub IDs, and node 40 gets ID 2.
                        if (r0.REST_NODE != reST_NODE) { reST_ID += 1; reST_ID_SUB = 0; reST_NODE = r0.REST_NODE; }
                        foreach (var type in r0.REST_TYPEs)
                        {
                            reST_ID_SUB += 1;
                            CII_REST_TBLs.Add(new CII_REST_TBL()
                            {
                                REST_ID = reST_ID,
                                REST_ID_SUB = reST_ID_SUB,
                                REST_NODE = r0.REST_NODE,
                                REST_TYPE = type
                            });
                        }

                        // The direction compared here was copied from a joined element, so the
                        // exact double match finds that element or an earlier one with the same
                        // end node and direction. The element then records the REST_ID in
                        // EL_RESAUX.
                        var el = CII_EL_TBLs.FirstOrDefault(r => r.EL_REF_VX == r0.EL_REF_VX && r.EL_REF_VY == r0.EL_REF_VY && r.EL_REF_VZ == r0.EL_REF_VZ && r.EL_TO == r0.REST_NODE);
                        if (el != null)
                        {
                            el.EL_RESAUX = reST_ID;
                        }
                    }

                    // Second pass covers restraint nodes that got no row in the first pass,
                    // matching elements that start at the node instead. The ID counters carry on,
                    // so IDs keep rising across both passes.
                    var rEST_NODEs = CII_REST_TBLs.Select(r => r.REST_NODE).Distinct().ToList();
                    var rEST_TYPEs_diff_2 = (from rw in (from r0 in (from r1 in (from r in ORI_REST_TBLs
                                                                                 where !rEST_NODEs.Contains(r.REST_NODE)
                                                                                 select new { r.REST_NODE, r.REST_TYPEs, r.REST_EL_VX, r.REST_EL_VY, r.REST_EL_VZ }).Distinct()
                                                                         join r2 in CII_EL_TBLs on r1.REST_NODE equals r2.EL_FROM
                                                                         select new { r1.REST_NODE, r1.REST_TYPEs, r1.REST_EL_VX, r1.REST_EL_VY, r1.REST_EL_VZ, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ, r2.EL_ID })
                                             where (r0.EL_REF_VX * r0.EL_REF_VX + r0.EL_REF_VY * r0.EL_REF_VY + r0.EL_REF_VZ * r0.EL_REF_VZ).Abs() > 0.99
                                             orderby r0.EL_ID
                                             select r0).ToList()
                                             select rw);

                    foreach (var r0 in rEST_TYPEs_diff_2.ToList())
                    {
                        if (r0.REST_NODE != reST_NODE) { reST_ID += 1; reST_ID_SUB = 0; reST_NODE = r0.REST_NODE; }
                        foreach (var type in r0.REST_TYPEs)
                        {
                            reST_ID_SUB += 1;
                            CII_REST_TBLs.Add(new CII_REST_TBL());
                            CII_REST_TBL r = CII_REST_TBLs.Last();
                            r.REST_ID = reST_ID;
                            r.REST_ID_SUB = reST_ID_SUB;
                            r.REST_NODE = r0.REST_NODE;
                            r.REST_TYPE = type;
                        }

                        // Mirrors the first pass, but matches on EL_FROM, so the element leaving
                        // the restraint node carries the REST_ID.
                        var do2 = CII_EL_TBLs.FirstOrDefault(r => r.EL_REF_VX == r0.EL_REF_VX && r.EL_REF_VY == r0.EL_REF_VY && r.EL_REF_VZ == r0.EL_REF_VZ && r.EL_FROM == r0.REST_NODE);
                        if (do2 != null)
                        {
                            do2.EL_RESAUX = reST_ID;
                        }
                    }
                }

                // Every row of every table is stamped with fID, including rows added above and
                // rows filled by the readers.
                foreach (var item2 in CII_EL_TBLs)
                {
                    item2.EL_REF_FID = fID;
                }

                foreach (CII_COOR_TBL r in CII_COOR_TBLs)
                {
                    r.COOR_FID = fID;
                }

                foreach (CII_BEND_TBL item4 in CII_BEND_TBLs)
                {
                    item4.BEND_FID = fID;
                }

                foreach (CII_RIGID_TBL r in CII_RIGID_TBLs)
                {
                    r.RIGI_FID = fID;
                }

                foreach (CII_REST_TBL r in CII_REST_TBLs)
                {
                    r.REST_FID = fID;
                }

                foreach (REF_SEGM_TBL item8 in REF_SEGM_TBLs)
                {
                    item8.SEGM_FID = fID;
                }

                foreach (CII_HGRD_TBL item9 in CII_HGRD_TBLs)
                {
                    item9.HGRD_FID = fID;
                }

                foreach (ORI_REST_TBL item10 in ORI_REST_TBLs)
                {
                    item10.REST_FID = fID;
                }

                foreach (CII_REDU_TBL item11 in CII_REDU_TBLs)
                {
                    item11.REDU_FID = fID;
                }

                // Inner joins on both end nodes mean an element whose start or end node has no
                // coordinate row gets no VBOX.
                var b = (from a in (from r1 in CII_EL_TBLs
                                    join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                                    select new { r1, r2 })
                         join r3 in CII_COOR_TBLs on a.r1.EL_TO equals r3.COOR_NODE
                         select new { a.r1.EL_ID, a.r1.EL_OD, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, a.r1.EL_TO, X1 = a.r2.COOR_X, Y1 = a.r2.COOR_Y, Z1 = a.r2.COOR_Z, PSIZE = a.r1.EL_REF_PSIZE, X2 = r3.COOR_X, Y2 = r3.COOR_Y, Z2 = r3.COOR_Z })
                         ;
                // VBoxes is cleared so that it holds only boxes for the current elements, built
                // with NorthDir and fID.
                VBoxes.Clear();
                foreach (var item in b)
                {
                    VBOX add = new VBOX(NorthDir, fID, item.EL_ID, item.PSIZE.PSize_NPS_INCH(), new Point3D(item.X1, item.Y1, item.Z1), new Point3D(item.X2, item.Y2, item.Z2), item.EL_OD, item.EL_TO);
                    this.VBoxes.Add(add);
                }
                // VBox.Update runs once over the whole rebuilt list, after all boxes are added.
                VBox.Update(VBoxes);

                // Each rigid row's weight is overwritten with 0.0001 at the very end, after all
                // other table updates.
                foreach (var d in CII_RIGID_TBLs)
                {
                    d.RIGI_WGT = 0.0001;
                }
            }
        }
    }
}

/*
 * Builds the per-node displacement summary list from the raw displacement output rows, the
 * coordinate rows, the restraint rows and the hanger rows held on the report. LINQ groupings
 * compute per-node extremes, and these are joined into one row set. A loop then writes one
 * DISPLACEMENTS_TBL entry per node with its liftoff value. For a node paired with a CNODE it adds
 * a second entry holding node-minus-CNODE displacements. A last pass overwrites the axial and
 * lateral maxima of entries that sit at flat turning elbows.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableFill_DISPLACEMENTS_TBL()
        {
            // The list is refilled from scratch on each call, so calling twice does not duplicate
            // entries.
            DISPLACEMENTS_TBLs.Clear();
            // Splits each output row's horizontal displacement against the node's COOR_VH
            // direction: DA is the size along (VH.X, VH.Z) and DL the size across it. Example:
            // with VH=(1,0,0), DX=2 and DZ=-3, DA=2 and DL=|(-3)(-1)|=3. The inner join drops rows
            // whose node has no coordinate row.
            var rs1 = OUTPUT_DISPLACEMENTS_TBLs.Join(CII_COOR_TBLs,
                r1 => r1.NODE,
                r2 => r2.COOR_NODE,
                (r1, r2) => new { r1.NODE, DA = (r1.DX * r2.COOR_VH.X + r1.DZ * r2.COOR_VH.Z).Abs(), DL = (r1.DX * r2.COOR_VH.Z + r1.DZ * -r2.COOR_VH.X).Abs() });
            // Only cases whose CASE text contains SUS count here. A node with no such case is
            // missing from this set and, because of the inner join below, gets no entry at all.
            var rs2 = OUTPUT_DISPLACEMENTS_TBLs
                     .Where(r => r.CASE.Contains("SUS"))
                     .GroupBy(gr => gr.NODE)
                     .Select(gr => new { NODE = gr.Key, DY_SUS_MAX = gr.Max(r => r.DY), DY_SUS_MIN = gr.Min(r => r.DY) });
            // The extremes cover all cases of a node. Each group holds at least one row, so Max
            // and Min cannot throw.
            var rs3 = OUTPUT_DISPLACEMENTS_TBLs
                        .GroupBy(gr => gr.NODE)
                        .Select(gr => new
                        {
                            NODE = gr.Key,
                            DX_MAX = gr.Max(r => r.DX),
                            DX_MIN = gr.Min(r => r.DX),
                            DY_MAX = gr.Max(r => r.DY),
                            DY_MIN = gr.Min(r => r.DY),
                            DZ_MAX = gr.Max(r => r.DZ),
                            DZ_MIN = gr.Min(r => r.DZ)
                        });
            // Takes CNODE partners from restraints, using the largest CNODE per restraint node,
            // and from hangers. Union keeps one entry per distinct NODE/CNODE pair, so a node
            // listed with two different CNODEs matches twice in the left join below.
            var rsCNODE = CII_REST_TBLs
                                  .Where(r => r.REST_CNODE > 0)
                                  .GroupBy(gr => gr.REST_NODE)
                                  .Select(gr => new { NODE = gr.Key, CNODE = gr.Max(r => r.REST_CNODE) })
                                  .Union(
                                      L_HANGERS_TBLs
                                      .Where(r => r.CNODE > 0)
                                      .Select(r => new { NODE = r.NODE, r.CNODE }))
                                  .Distinct();
            // The first three joins are inner, so a node needs a SUS case, any case and a
            // coordinate row. The coordinate, type-14 restraint and CNODE joins are left joins,
            // which yield null when nothing matches.
            var rs4 = from r1 in rs2
                      join r2 in rs3 on r1.NODE equals r2.NODE
                      join r3 in rs1
                                  .GroupBy(gr => gr.NODE)
                                  .Select(gr => new { NODE = gr.Key, DA_MAX = gr.Max(r => r.DA), DL_MAX = gr.Max(r => r.DL) })
                      on r1.NODE equals r3.NODE
                      join r4 in CII_COOR_TBLs on r1.NODE equals r4.COOR_NODE into rs4D
                      from r4 in rs4D.DefaultIfEmpty()
                      join r5 in CII_REST_TBLs
                                  .Where(r => r.REST_TYPE == 14)
                                  .GroupBy(gr => gr.REST_NODE)
                                  .Select(gr => new { NODE = gr.Key, CNODE = gr.Max(r => r.REST_CNODE) })
                      on r1.NODE equals r5.NODE into rs5D
                      from r5 in rs5D.DefaultIfEmpty()
                      join r6 in rsCNODE on r1.NODE equals r6.NODE into rs6D
                      from r6 in rs6D.DefaultIfEmpty()
                      select new
                      {
                          NODE = r1.NODE,
                          DY_SUS_MAX = r1.DY_SUS_MAX,
                          DY_SUS_MIN = r1.DY_SUS_MIN,
                          DX_MAX = r2.DX_MAX,
                          DX_MIN = r2.DX_MIN,
                          DY_MAX = r2.DY_MAX,
                          DY_MIN = r2.DY_MIN,
                          DZ_MAX = r2.DZ_MAX,
                          DZ_MIN = r2.DZ_MIN,
                          DA_MAX = r3.DA_MAX,
                          DL_MAX = r3.DL_MAX,
                          COOR_TBL = r4,
                          IsAtRestSupport = r5 != null ? true : false,
                          CNODEforREST = r5 != null ? r5.CNODE : 0,
                          CNODEforALL = r6 != null ? r6.CNODE : 0
                      };
            // The rs4 query is only evaluated here. It never reads DISPLACEMENTS_TBLs, so the
            // entries added inside the loop do not feed back into it.
            foreach (var r1 in rs4)
            {
                DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL { NODE = r1.NODE });
                // Last() fetches the entry just added, so all later assignments in this pass write
                // to that entry.
                var r_dISPLACEMENTS_TBL = DISPLACEMENTS_TBLs.Last();
                // Keeps the signed extreme with the larger magnitude, and a tie goes to the
                // minimum. Example: a max of 3 and a min of -5 store -5.
                if (Math.Abs(r1.DY_SUS_MAX) > Math.Abs(r1.DY_SUS_MIN)) r_dISPLACEMENTS_TBL.DY_SUS = r1.DY_SUS_MAX; else r_dISPLACEMENTS_TBL.DY_SUS = r1.DY_SUS_MIN;
                if (Math.Abs(r1.DX_MAX) > Math.Abs(r1.DX_MIN)) r_dISPLACEMENTS_TBL.DX_MAX = r1.DX_MAX; else r_dISPLACEMENTS_TBL.DX_MAX = r1.DX_MIN;
                if (Math.Abs(r1.DY_MAX) > Math.Abs(r1.DY_MIN)) r_dISPLACEMENTS_TBL.DY_MAX = r1.DY_MAX; else r_dISPLACEMENTS_TBL.DY_MAX = r1.DY_MIN;
                if (Math.Abs(r1.DZ_MAX) > Math.Abs(r1.DZ_MIN)) r_dISPLACEMENTS_TBL.DZ_MAX = r1.DZ_MAX; else r_dISPLACEMENTS_TBL.DZ_MAX = r1.DZ_MIN;
                r_dISPLACEMENTS_TBL.COOR_TBL = r1.COOR_TBL;
                if (r_dISPLACEMENTS_TBL.IsVertical)
                {
                    // For a vertical entry, the axial value is the largest vertical movement. The
                    // lateral value joins the largest horizontal magnitudes, which may come from
                    // different cases.
                    r_dISPLACEMENTS_TBL.DA_MAX = Math.Max(r1.DY_MAX.Abs(), r1.DY_MIN.Abs());
                    // Example: DX extremes 3 and -4 and DZ extremes 2 and -1 give the vector (4,
                    // 2) and DL_MAX = sqrt(20) ≈ 4.47.
                    var v = new Vector(Math.Max(r1.DX_MAX.Abs(), r1.DX_MIN.Abs()), Math.Max(r1.DZ_MAX.Abs(), r1.DZ_MIN.Abs()));
                    r_dISPLACEMENTS_TBL.DL_MAX = v.Length;
                }
                else
                {
                    // A non-vertical entry uses the per-case projections from rs1, so each value
                    // comes from a single case.
                    r_dISPLACEMENTS_TBL.DA_MAX = r1.DA_MAX;
                    r_dISPLACEMENTS_TBL.DL_MAX = r1.DL_MAX;
                }
                // Only nodes with a type-14 restraint can get a non-zero liftoff.
                if (r1.IsAtRestSupport)
                {
                    if (r1.CNODEforREST == 0)
                    {
                        // Without a CNODE, liftoff is the largest upward vertical movement,
                        // clamped to zero when every case moves the node down or not at all.
                        if (r1.DY_MAX > 0.0D)
                        {
                            r_dISPLACEMENTS_TBL.DY_LIFTOFF = r1.DY_MAX;
                        }
                        else
                        {
                            r_dISPLACEMENTS_TBL.DY_LIFTOFF = 0.0D;
                        }
                    }
                    else
                    {
                        // Pairs every case-4 row of the node with every case-4 row of its CNODE
                        // and keeps the largest relative rise. Example: node DY 5 against CNODE DY
                        // 2 gives 3.
                        var rs5 = OUTPUT_DISPLACEMENTS_TBLs
                                    .Where(r => r.NODE == r1.NODE && r.LCASE_NUM == 4)//FULL with options
                                    .Join(OUTPUT_DISPLACEMENTS_TBLs
                                    .Where(r => r.NODE == r1.CNODEforREST && r.LCASE_NUM == 4),//FULL with options
                                        o1 => o1.LCASE_NUM, o2 => o2.LCASE_NUM,
                                        (o1, o2) => new { dDY = o1.DY - o2.DY })
                                        .OrderByDescending(r => r.dDY)
                                        .FirstOrDefault();
                        // When either node has no case-4 rows, the join is empty and the code
                        // falls back to the absolute rule used when there is no CNODE.
                        if (rs5 != null)
                        {
                            if (rs5.dDY > 0.0D)
                            {
                                r_dISPLACEMENTS_TBL.DY_LIFTOFF = rs5.dDY;
                            }
                            else
                            {
                                r_dISPLACEMENTS_TBL.DY_LIFTOFF = 0.0D;
                            }
                        }
                        else
                        {
                            if (r1.DY_MAX > 0.0D)
                            {
                                r_dISPLACEMENTS_TBL.DY_LIFTOFF = r1.DY_MAX;
                            }
                            else
                            {
                                r_dISPLACEMENTS_TBL.DY_LIFTOFF = 0.0D;
                            }

                        }
                    }
                }
                else
                {
                    // Nodes without a type-14 restraint report zero liftoff.
                    r_dISPLACEMENTS_TBL.DY_LIFTOFF = 0.0D;
                }

                if (r1.CNODEforALL > 0)
                {
                    // Builds case-4 displacements of the node relative to its CNODE. The dDY field
                    // is the size along the node's COOR_VH direction and feeds DA_MAX. The dDX
                    // field is the size across that direction and feeds DL_MAX, so the field names
                    // do not match the axes they measure.
                    var rs6 = OUTPUT_DISPLACEMENTS_TBLs
                                .Where(r => r.NODE == r1.NODE && r.LCASE_NUM == 4)//FULL with options
                                .Join(OUTPUT_DISPLACEMENTS_TBLs
                                .Where(r => r.NODE == r1.CNODEforALL && r.LCASE_NUM == 4),//FULL with options
                                o1 => o1.LCASE_NUM, o2 => o2.LCASE_NUM,
                                (o1, o2) => new { NODE = o1.NODE, CNODEforALL = o2.NODE, CASE = o1.CASE, DX = o1.DX - o2.DX, DY = o1.DY - o2.DY, DZ = o1.DZ - o2.DZ, dDY = ((o1.DX - o2.DX) * r_dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.X + (o1.DZ - o2.DZ) * r_dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.Z).Abs(), dDX = ((o1.DX - o2.DX) * r_dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.Z + (o1.DZ - o2.DZ) * -r_dISPLACEMENTS_TBL.COOR_TBL.COOR_VH.X).Abs() });
                    //GROUP FOR NODES AND TAKE Max/Min for all DX,DY,DZ, then dDY and dDX for what we need
                    var rs1601 = rs6
                                .Where(r => r.CASE.Contains("SUS"))
                                .GroupBy(gr => gr.NODE)
                                .Select(gr => new
                                {
                                    NODE = gr.Key,
                                    DY_SUS_MAX = gr.Max(r => r.DY),
                                    DY_SUS_MIN = gr.Min(r => r.DY)
                                })
                                .Join(rs6
                                    .GroupBy(gr => gr.NODE)
                                    .Select(gr => new
                                    {
                                        NODE = gr.Key,
                                        DX_MAX = gr.Max(r => r.DX),
                                        DX_MIN = gr.Min(r => r.DX),
                                        DY_MAX = gr.Max(r => r.DY),
                                        DY_MIN = gr.Min(r => r.DY),
                                        DZ_MAX = gr.Max(r => r.DZ),
                                        DZ_MIN = gr.Min(r => r.DZ),
                                        DA_MAX = gr.Max(r => r.dDY),
                                        DL_MAX = gr.Max(r => r.dDX)
                                    }),
                                o1 => o1.NODE, o2 => o2.NODE,
                                (o1, o2) => new
                                {
                                    o1.NODE,
                                    o1.DY_SUS_MAX,
                                    o1.DY_SUS_MIN,
                                    o2.DX_MAX,
                                    o2.DX_MIN,
                                    o2.DY_MAX,
                                    o2.DY_MIN,
                                    o2.DZ_MAX,
                                    o2.DZ_MIN,
                                    o2.DA_MAX,
                                    o2.DL_MAX
                                })
                                .FirstOrDefault();
                    // The SUS grouping is inner-joined, so this is null, and no relative entry is
                    // added, unless some matched case-4 row has SUS in its CASE text.
                    if (rs1601 != null)
                    {
                        // Both values are read before the Add, while the node's own entry is still
                        // the last one in the list.
                        var nIsVertical = r_dISPLACEMENTS_TBL.IsVertical;
                        var dOriginalDY_LIFTOFF = r_dISPLACEMENTS_TBL.DY_LIFTOFF;
                        // The relative entry shares the node's NODE and carries the CNODE. The
                        // elbow join below, which matches on NODE, therefore finds it as well.
                        DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL { NODE = rs1601.NODE, CNODE = r1.CNODEforALL });
                        var rs1601_dISPLACEMENTS_TBL = DISPLACEMENTS_TBLs.Last();
                        rs1601_dISPLACEMENTS_TBL.DY_SUS = MyFunctions.BigABS2(rs1601.DY_SUS_MAX, rs1601.DY_SUS_MIN);
                        rs1601_dISPLACEMENTS_TBL.DX_MAX = MyFunctions.BigABS2(rs1601.DX_MAX, rs1601.DX_MIN);
                        rs1601_dISPLACEMENTS_TBL.DY_MAX = MyFunctions.BigABS2(rs1601.DY_MAX, rs1601.DY_MIN);
                        rs1601_dISPLACEMENTS_TBL.DZ_MAX = MyFunctions.BigABS2(rs1601.DZ_MAX, rs1601.DZ_MIN);
                        rs1601_dISPLACEMENTS_TBL.COOR_TBL = r_dISPLACEMENTS_TBL.COOR_TBL;
                        // The relative entry takes its orientation from the node's own entry and
                        // copies that entry's liftoff in both branches.
                        if (nIsVertical)
                        {
                            rs1601_dISPLACEMENTS_TBL.DA_MAX = Math.Max(rs1601.DY_MAX.Abs(), rs1601.DY_MIN.Abs());
                            var v = new Vector(Math.Max(rs1601.DX_MAX.Abs(), rs1601.DX_MIN.Abs()), Math.Max(rs1601.DZ_MAX.Abs(), rs1601.DZ_MIN.Abs()));
                            rs1601_dISPLACEMENTS_TBL.DL_MAX = v.Length;
                            rs1601_dISPLACEMENTS_TBL.DY_LIFTOFF = dOriginalDY_LIFTOFF;
                        }
                        else
                        {
                            rs1601_dISPLACEMENTS_TBL.DA_MAX = rs1601.DA_MAX;
                            rs1601_dISPLACEMENTS_TBL.DL_MAX = rs1601.DL_MAX;
                            rs1601_dISPLACEMENTS_TBL.DY_LIFTOFF = dOriginalDY_LIFTOFF;
                        }
                    }
                }
            }
            // Pairs each near-horizontal element that has EL_BENDAUX set with the element next in
            // sort order on the same EL_REF_FID, which must also be near-horizontal (|VY| < 0.1).
            // It then attaches every summary entry at the first element's EL_TO node. Because this
            // query is enumerated after the loop, relative entries are included.
            var rsElbows = CII_EL_TBLs
                        .Where(r => r.EL_BENDAUX > 0 && r.EL_REF_VY.Abs() < 0.1)
                        .Join(CII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.1),
                            r1 => new { FID = r1.EL_REF_FID, SORT = r1.EL_REF_SORT + 1 },
                            r2 => new { FID = r2.EL_REF_FID, SORT = r2.EL_REF_SORT },
                            (r1, r2) => new { r1, r2 })
                        .Join(DISPLACEMENTS_TBLs,
                            a => a.r1.EL_TO,
                            r3 => r3.NODE,
                            (a, r3) => new { VX1 = a.r1.EL_REF_VX, VZ1 = a.r1.EL_REF_VZ, VX2 = a.r2.EL_REF_VX, VZ2 = a.r2.EL_REF_VZ, a.r1.EL_TO, dISPLACEMENTS_TBL = r3 });
            foreach (var r1 in rsElbows)
            {
                var r_OUTPUT_DISPLACEMENTS_TBLs = OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.EL_TO);
                // The guard is needed because Max on an empty sequence throws.
                if (r_OUTPUT_DISPLACEMENTS_TBLs.Count() > 0)
                {
                    // Both directions are flattened to the horizontal plane and scaled to unit
                    // length, so the projections below are true distances.
                    var v1 = new Vector3D(r1.VX1, 0, r1.VZ1); v1.Normalize();
                    var v2 = new Vector3D(r1.VX2, 0, r1.VZ2); v2.Normalize();
                    // The axial and lateral values become the largest projection onto either leg,
                    // taken over all absolute output rows of the node. Example: with legs (1,0,0)
                    // and (0,0,1), a row with DX=2 and DZ=-3 gives an axial value of max(2, 3)=3
                    // and a lateral value of max(3, 2)=3.
                    r1.dISPLACEMENTS_TBL.DA_MAX = Math.Max(r_OUTPUT_DISPLACEMENTS_TBLs.Max(r => (r.DX * v1.X + r.DZ * v1.Z).Abs()), r_OUTPUT_DISPLACEMENTS_TBLs.Max(r => (r.DX * v2.X + r.DZ * v2.Z).Abs()));
                    r1.dISPLACEMENTS_TBL.DL_MAX = Math.Max(r_OUTPUT_DISPLACEMENTS_TBLs.Max(r => (r.DX * v1.Z - r.DZ * v1.X).Abs()), r_OUTPUT_DISPLACEMENTS_TBLs.Max(r => (r.DX * v2.Z - r.DZ * v2.X).Abs()));
                    // These values replace whatever the main loop stored, including the values of
                    // relative entries.
                    r1.dISPLACEMENTS_TBL.IsFlatTurnElbow = true;
                }
            }
        }
    }
}

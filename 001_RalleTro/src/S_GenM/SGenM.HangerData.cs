/*
 * Builds two derived tables from the shared element, coordinate, bend, restraint and node-name
 * lists on this partial class. The first method fills CII_HGRD_TBLs with one hanger row per node,
 * and the second method reads those rows when it builds ORI_REST_TBLs. The hanger table should
 * therefore be filled before the restraint table is built. Both methods clear their target list
 * first, so each call rebuilds that list from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// If the first three characters of sOURCE_VER are "CII", nothing changes: the hanger list
        /// is not cleared and nOHGRS keeps its incoming value. Otherwise nOHGRS receives the count
        /// of joined rows, which is taken before duplicate nodes are removed.
        /// </summary>
        public void TableFill_CII_HGRDATA_M(string sOURCE_VER, ref int nOHGRS)
        {
            int nCII_ID = 0;
            switch (sOURCE_VER.Left(3))
            {
                case "CII":
                    break;
                default:
                    CII_HGRD_TBLs.Clear();
                    // Keeps restraint rows of type -1000 whose node is the start or end of an
                    // element with EL_REF_AVAIL set. It then left-joins the EL_REF_VY range of
                    // elements ending at that node (1) and starting from it (2). A node with no
                    // incoming or outgoing element gets nulls in those columns.
                    var iOHGRS = (from g in (from r in REF_REST_TBLs
                                             where r.REST_TYPE == -1000
                                             select r).Distinct()
                                  join h in ((from r in CII_EL_TBLs
                                              where r.EL_REF_AVAIL == true
                                              select new { F = r.EL_FROM }).Distinct().Union(
                                  (from r in CII_EL_TBLs
                                   where r.EL_REF_AVAIL == true
                                   select new { F = r.EL_TO }).Distinct()))
                                  on g.REST_NODE equals h.F
                                  join r in
                                  (from r in CII_EL_TBLs
                                   group r by new { r.EL_TO } into gr
                                   select new
                                   {
                                       gr.Key.EL_TO,
                                       MIN_VY1 = gr.Min(r => r.EL_REF_VY),
                                       MAX_VY1 = gr.Max(r => r.EL_REF_VY),
                                       EL_BENDAUX = gr.Max(r => r.EL_BENDAUX)
                                   }) on g.REST_NODE equals r.EL_TO into
                                   temp2
                                  from r in temp2.DefaultIfEmpty()

                                  join s in
                                  (from r in CII_EL_TBLs
                                   group r by new { r.EL_FROM } into gr
                                   select new
                                   {
                                       gr.Key.EL_FROM,
                                       MIN_VY2 = gr.Min(r => r.EL_REF_VY),
                                       MAX_VY2 = gr.Max(r => r.EL_REF_VY),
                                       EL_BENDAUX = gr.Max(r => r.EL_BENDAUX)
                                   }) on g.REST_NODE equals s.EL_FROM into
                                   temp
                                  from s in temp.DefaultIfEmpty()
                                  select new
                                  {
                                      g.REST_NODE,
                                      MAX_VY1 = r == null ? null : r.MAX_VY1.ToString(),
                                      MIN_VY1 = r == null ? null : r.MIN_VY1.ToString(),
                                      MAX_VY2 = s?.MAX_VY2.ToString(),
                                      MIN_VY2 = s?.MIN_VY2.ToString()
                                  });
                    // Count() runs the whole join once, and the foreach below runs it again.
                    nOHGRS = iOHGRS.Count();
                    nCII_ID = 0;
                    // Each row is appended and then filled, with IDs numbered from 1 in query
                    // order.
                    foreach (var cII_REST_TBL in iOHGRS)
                    {
                        CII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                        CII_HGRD_TBL thGRD_TBL = CII_HGRD_TBLs[CII_HGRD_TBLs.Count - 1];
                        nCII_ID++;
                        thGRD_TBL.HGRD_ID = nCII_ID;
                        thGRD_TBL.HGRD_NODE = cII_REST_TBL.REST_NODE;
                        // HGRD_MXSPACE becomes -1000 in two cases. The first is when every
                        // incoming element has a Y component below -0.99, for example a maximum of
                        // -1.0. The second is when every incoming Y lies within ±0.01 and every
                        // outgoing Y exceeds 0.99, for example incoming 0 and outgoing minimum
                        // 1.0. Otherwise the field is left unset.
                        if (cII_REST_TBL.MAX_VY1 != null)
                            if (cII_REST_TBL.MAX_VY1.ToDouble() < -0.99)
                                thGRD_TBL.HGRD_MXSPACE = -1000;
                            else if (cII_REST_TBL.MAX_VY1.ToDouble() < 0.01 && cII_REST_TBL.MIN_VY1.ToDouble() > -0.01)
                                if (cII_REST_TBL.MIN_VY2 != null)
                                    if (cII_REST_TBL.MIN_VY2.ToDouble() > 0.99)
                                        thGRD_TBL.HGRD_MXSPACE = -1000;
                    }


                    // Collects the IDs of later rows that repeat an earlier row's node, so only
                    // the first row for each node survives.
                    var noOHGRS = (from r1 in CII_HGRD_TBLs
                                   join r2 in CII_HGRD_TBLs on r1.HGRD_NODE equals r2.HGRD_NODE
                                   where r1.HGRD_ID < r2.HGRD_ID
                                   select r2.HGRD_ID).Distinct();
                    // IDs are renumbered only when rows were removed, so the remaining rows run
                    // 1..n with no gaps.
                    if (noOHGRS.Count() > 0)
                    {
                        CII_HGRD_TBLs.RemoveAll(r => noOHGRS.Contains(r.HGRD_ID));
                        nCII_ID = 0;
                        foreach (var cII_REST_TBL in CII_HGRD_TBLs)
                        {
                            nCII_ID++;
                            cII_REST_TBL.HGRD_ID = nCII_ID;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Builds one output row per node that has a positive reference restraint type, a
        /// positive-node hanger, or a type 1 CII restraint. Nodes without coordinates are skipped.
        /// </summary>
        public void TableFill_ORI_REST_TBL_PerExistingTables_M()
        {
            ORI_REST_TBLs.Clear();
            var nodeHanger = (from r in CII_HGRD_TBLs where r.HGRD_NODE > 0 select r.HGRD_NODE).Distinct().ToList();
            var nodeAnchASH = (from r in CII_REST_TBLs where r.REST_TYPE == 1 select r.REST_NODE).Distinct().ToList();
            var REST = (from r in REF_REST_TBLs
                        where r.REST_TYPE > 0
                        select r.REST_NODE).Union(nodeHanger).Union(nodeAnchASH).Distinct();

            // The order of the loop follows the union order of the three node sources.
            foreach (var r1 in REST)
            {
                var x1 = (from r in CII_COOR_TBLs
                          where r.COOR_NODE == r1
                          select new { r.COOR_NODE, r.COOR_X, r.COOR_Y, r.COOR_Z, r.COOR_REF_PSIZEN })
                    .FirstOrDefault();

                // A node with no coordinate row produces no output row.
                if (x1 != null)
                {
                    var nNODE = x1.COOR_NODE;

                    var zz = (from r in REF_REST_TBLs
                              where r.REST_NODE == r1 &&
                              r.REST_REF_FID != null && r.REST_REF_FID >= 0
                              select new { r.REST_REF_FID }).FirstOrDefault();
                    // Takes the first non-negative REST_REF_FID at the node, or -1 when none
                    // exists.
                    var nFID = zz != null ? zz.REST_REF_FID.Value : -1;

                    var xx1 = (from r in CII_BEND_TBLs where r.BEND_REF_NODE == r1 select r).Count();
                    // When the node is a bend reference node, the stored support node is one less
                    // than the coordinate node.
                    var nPIPESUPP_ID = xx1 > 0 ? nNODE - 1 : nNODE;

                    double fRvx = 0, fRvy = 0, fRvz = 0;
                    // Without a reference FID, the first element touching the node supplies both
                    // the FID and the direction components. If no element touches the node, the
                    // FID stays -1 and the components stay 0.
                    if (nFID == -1)
                    {
                        var xxx = (from r in CII_EL_TBLs
                                   where r.EL_FROM == r1 || r.EL_TO == r1

                                   select r).FirstOrDefault();
                        if (xxx != null)
                        {
                            nFID = xxx.EL_REF_FID;
                            fRvx = xxx.EL_REF_VX;
                            fRvy = xxx.EL_REF_VY;
                            fRvz = xxx.EL_REF_VZ;
                        }
                    }
                    else
                    {
                        // With a reference FID, the components come from the element whose
                        // EL_RESAUX matches a CII restraint ID at this node. If there is no match,
                        // they stay 0.
                        var xxx = (from r in CII_REST_TBLs
                                   where r.REST_NODE == r1
                                   join e in CII_EL_TBLs on r.REST_ID equals e.EL_RESAUX
                                   select new { e.EL_REF_VX, e.EL_REF_VY, e.EL_REF_VZ }).FirstOrDefault();
                        if (xxx != null)
                        {
                            fRvx = xxx.EL_REF_VX;
                            fRvy = xxx.EL_REF_VY;
                            fRvz = xxx.EL_REF_VZ;
                        }
                    }

                    var TAGs = (from r in REF_REST_TBLs where r.REST_NODE == r1 && r.REST_TAG != null select r.REST_TAG).Distinct().ToList();
                    // When the node has no restraint tags, it falls back to the node-name table's
                    // NNAM_ORG.
                    if (TAGs.Count == 0)
                    {
                        var naem = (from r in REF_NODENAME_TBLs where r.NNAM_NODE == r1 select r).FirstOrDefault();
                        if (naem != null)
                        {
                            TAGs.Add(naem.NNAM_ORG);
                        }
                    }
                    // Types include every reference restraint type at the node, including
                    // non-positive ones, before the adjustments below.
                    var TYPEs = (from r in REF_REST_TBLs where r.REST_NODE == r1 select r.REST_TYPE).Distinct().ToList();
                    if (nodeHanger.Contains(r1) && !TYPEs.Contains(-1000)) TYPEs.Add(-1000);
                    if (nodeAnchASH.Contains(r1) && !TYPEs.Contains(1)) TYPEs.Add(1);
                    // Type 14 is dropped when type 3 or type 1 is present, and -14 and -10 are
                    // always dropped. For example, {3, 14, -10} becomes {3}.
                    if (TYPEs.Contains(3) && TYPEs.Contains(14)) TYPEs.Remove(14);
                    if (TYPEs.Contains(1) && TYPEs.Contains(14)) TYPEs.Remove(14);
                    TYPEs.Remove(-14);
                    TYPEs.Remove(-10);
                    // A row is added only when tags or types remain. Both lists are stored sorted
                    // ascending.
                    if (TAGs.Count > 0 || TYPEs.Count > 0)
                        ORI_REST_TBLs.Add(new ORI_REST_TBL
                        {
                            REST_NODE = nPIPESUPP_ID,
                            REST_FID = nFID,
                            REST_TAGs = TAGs.OrderBy(r => r).ToList(),
                            REST_TYPEs = TYPEs.OrderBy(r => r).ToList(),
                            REST_X = x1.COOR_X,
                            REST_Y = x1.COOR_Y,
                            REST_Z = x1.COOR_Z,
                            REST_PSIZEN = x1.COOR_REF_PSIZEN,
                            REST_EL_VX = fRvx,
                            REST_EL_VY = fRvy,
                            REST_EL_VZ = fRvz
                        });
                }
            }
        }
    }
}

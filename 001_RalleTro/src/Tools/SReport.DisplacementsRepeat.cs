/*
 * Rebuilds the displacement summary table from per-load-case node displacements, coordinate rows,
 * restraints, hangers and element geometry. Each node first gets a row of signed peak
 * displacements and axial/lateral movements, and a restraint of type 14 adds a vertical lift-off
 * value. A node with a connected node gets a second row built from differences against that node's
 * displacements. A final pass recomputes axial/lateral movement at nodes that end a flat bend,
 * using both adjacent leg directions.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using MessageBox = System.Windows.MessageBox;
using Xbim.Ifc;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Window = System.Windows.Window;
using Xbim.Common.Metadata;
using System.Windows.Media.Effects;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.CodeDom;
using System.Security.Cryptography;
using System.Xml.Linq;
using static System.Net.WebRequestMethods;
using System.Runtime.CompilerServices;
using RalleTro.Extensions;
using DocumentFormat.OpenXml;
using System.Windows.Media.Animation;
using System.Runtime.Remoting.Messaging;
using System.Linq.Expressions;


namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Rows are appended and then filled through Last(), so each step that reads Last() relies
        /// on the row added just before it.
        /// </summary>
        public void TableFill_DISPLACEMENTS_TBL()
        {
            // Cleared first so that a repeated call replaces the table instead of appending to it.
            DISPLACEMENTS_TBLs.Clear();
            // Projects each displacement onto the node's COOR_VH direction in the horizontal X/Z
            // plane: DX becomes the axial part and DZ the perpendicular part, both absolute.
            // Example: VH=(0.6,_,0.8), DX=1, DZ=2 gives axial |0.6+1.6|=2.2 and lateral
            // |0.8-1.2|=0.4. The inner join drops nodes that have no coordinate row.
            var groupBy1 = from r1 in OUTPUT_DISPLACEMENTS_TBLs
                           join r2 in CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE
                           select new { NODE = r1.NODE, DX = (r1.DX * r2.COOR_VH.X + r1.DZ * r2.COOR_VH.Z).Abs(), DZ = (r1.DX * r2.COOR_VH.Z + r1.DZ * -r2.COOR_VH.X).Abs() };
            // Collects node/connected-node pairs from restraints (the largest REST_CNODE per node)
            // and from hangers, keeping only CNODE > 0. Union and Distinct compare anonymous
            // values, so equal pairs collapse, but a node listed with two different CNODEs keeps
            // two pairs and later yields two result rows.
            var groupByALL = (from r1 in (from r in CII_REST_TBLs where r.REST_CNODE > 0 group r by r.REST_NODE into gr select new { NODE = gr.Key, CNODE = gr.Max(r => r.REST_CNODE) })
                              select new { NODE = r1.NODE, CNODE = r1.CNODE })
                             .Union(
                                   from r in L_HANGERS_TBLs where r.CNODE > 0 select new { NODE = r.NODE, CNODE = r.CNODE }
                                  ).Distinct();
            // The first three joins are inner joins, so only nodes with at least one "SUS" case
            // and a coordinate row appear. The last three are left joins, so a missing coordinate
            // row, type-14 restraint or connected node leaves null or 0.
            var dis = (from r1 in (from r in OUTPUT_DISPLACEMENTS_TBLs where r.CASE.Contains("SUS") group r by r.NODE into gr select new { NODE = gr.Key, DY_SUS_MAX = gr.Max(r => r.DY), DY_SUS_MIN = gr.Min(r => r.DY) })
                       join r2 in (from r in OUTPUT_DISPLACEMENTS_TBLs group r by r.NODE into gr select new { NODE = gr.Key, DX_MAX = gr.Max(r => r.DX), DX_MIN = gr.Min(r => r.DX), DY_MAX = gr.Max(r => r.DY), DY_MIN = gr.Min(r => r.DY), DZ_MAX = gr.Max(r => r.DZ), DZ_MIN = gr.Min(r => r.DZ) }) on r1.NODE equals r2.NODE
                       join r3 in (from r in groupBy1 group r by r.NODE into gr select new { NODE = gr.Key, DA = gr.Max(r => r.DX), DL = gr.Max(r => r.DZ) }) on r1.NODE equals r3.NODE
                       join r4 in CII_COOR_TBLs on r1.NODE equals r4.COOR_NODE into g4
                       from rs4D in g4.DefaultIfEmpty()
                       join r5 in (from r in CII_REST_TBLs where r.REST_TYPE == 14 group r by r.REST_NODE into gr select new { NODE = gr.Key, CNODE = gr.Max(r => r.REST_CNODE) }) on r1.NODE equals r5.NODE into g5
                       from rs5D in g5.DefaultIfEmpty()
                       join r6 in groupByALL on r1.NODE equals r6.NODE into g6
                       from rs6D in g6.DefaultIfEmpty()
                       select new
                       {
                           // IsAtRestSupport is true only when the node has a restraint of type
                           // 14. CNODEforREST and CNODEforALL fall back to 0 when there is no
                           // match.
                           NODE = r1.NODE,
                           DY_SUS_MAX = r1.DY_SUS_MAX,
                           DY_SUS_MIN = r1.DY_SUS_MIN,
                           DX_MAX = r2.DX_MAX,
                           DX_MIN = r2.DX_MIN,
                           DY_MAX = r2.DY_MAX,
                           DY_MIN = r2.DY_MIN,
                           DZ_MAX = r2.DZ_MAX,
                           DZ_MIN = r2.DZ_MIN,
                           DA_MAX = r3.DA,
                           DL_MAX = r3.DL,
                           COOR_TBL = rs4D,
                           IsAtRestSupport = (rs5D == null) ? false: true,
                           CNODEforREST = (rs5D != null)? rs5D.CNODE:0,
                           CNODEforALL = (rs6D != null) ? rs6D.CNODE : 0
                       });

            foreach (var r1 in dis)
            {
                DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL()
                {
                    NODE = r1.NODE,                                                                
                });

                // Keeps the signed extreme with the larger magnitude, and ties go to the MIN
                // value. Example: MAX=3, MIN=-5 stores -5.
                DISPLACEMENTS_TBLs.Last().DY_SUS = (r1.DY_SUS_MAX).Abs() > (r1.DY_SUS_MIN).Abs() ? r1.DY_SUS_MAX : r1.DY_SUS_MIN;
                DISPLACEMENTS_TBLs.Last().DX_MAX = (r1.DX_MAX).Abs() > (r1.DX_MIN).Abs() ? r1.DX_MAX : r1.DX_MIN;
                DISPLACEMENTS_TBLs.Last().DY_MAX = (r1.DY_MAX).Abs() > (r1.DY_MIN).Abs() ? r1.DY_MAX : r1.DY_MIN;
                DISPLACEMENTS_TBLs.Last().DZ_MAX = (r1.DZ_MAX).Abs() > (r1.DZ_MIN).Abs() ? r1.DZ_MAX : r1.DZ_MIN;

                // COOR_TBL is assigned before IsVertical is read on the next line.
                DISPLACEMENTS_TBLs.Last().COOR_TBL = r1.COOR_TBL;
                if (DISPLACEMENTS_TBLs.Last().IsVertical)
                {
                    // For vertical nodes, axial is the largest |DY| and lateral is the planar
                    // length of the largest |DX| and |DZ|. Example: 3 and 4 give DL_MAX=5.
                    DISPLACEMENTS_TBLs.Last().DA_MAX = Math.Max((r1.DY_MAX).Abs(), (r1.DY_MIN).Abs());
                    Vector VD = new Vector(Math.Max((r1.DX_MAX).Abs(), (r1.DX_MIN).Abs()), Math.Max((r1.DZ_MAX).Abs(), (r1.DZ_MIN).Abs()));
                    DISPLACEMENTS_TBLs.Last().DL_MAX = VD.Length;
                }
                else
                {
                    // Non-vertical nodes use the projected maxima from groupBy1.
                    DISPLACEMENTS_TBLs.Last().DA_MAX = r1.DA_MAX;
                    DISPLACEMENTS_TBLs.Last().DL_MAX = r1.DL_MAX;
                }
                if (r1.IsAtRestSupport)
                {
                    // Without a connected node, lift-off is the stored signed DY_MAX when
                    // positive. Example: DY between -5 and 2 stores -5, so lift-off is 0.
                    if (r1.CNODEforREST == 0)
                    {
                        if (DISPLACEMENTS_TBLs.Last().DY_MAX > 0 )
                        {
                            DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = DISPLACEMENTS_TBLs.Last().DY_MAX;
                        }
                        else { DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = 0; }
                    }
                    else
                    {
                        // Relative vertical movement of the node against its connected node,
                        // pairing rows by LCASE_NUM.
                        var groupBy3D = from r1D in OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.NODE)
                                        join r2D in OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.CNODEforREST) on r1D.LCASE_NUM equals r2D.LCASE_NUM
                                        select new { DDY = r1D.DY - r2D.DY };
                        // Takes the largest relative DY. This is null when the two nodes share no
                        // load case number, which leads to the fallback below.
                        var oneD = groupBy3D.OrderByDescending(r => r.DDY).FirstOrDefault();
                        if (oneD != null)
                        {
                            if (oneD.DDY > 0)
                            {
                                DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = oneD.DDY;
                            }
                            else { DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = 0; }
                        }
                        else
                        {
                            if (DISPLACEMENTS_TBLs.Last().DY_MAX > 0)
                            {
                                DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = DISPLACEMENTS_TBLs.Last().DY_MAX;
                            }
                            else { DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = 0; }
                        }
                    }
                }
                else { DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = 0; }

                // A positive connected node adds a second row holding displacements relative to
                // that node.
                if (r1.CNODEforALL > 0)
                {
                    // Same projection as groupBy1, applied to the differences and using the
                    // coordinate row of the absolute row just added.
                    var groupBy3 = from r1D in OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.NODE)
                                   join r2D in OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r1.CNODEforALL) on r1D.LCASE_NUM equals r2D.LCASE_NUM
                                   select new { NODE = r1D.NODE, CNODE = r2D.NODE, CASE = r1D.CASE, DX = r1D.DX - r2D.DX, DY = r1D.DY - r2D.DY, DZ = r1D.DZ - r2D.DZ, DA = ((r1D.DX - r2D.DX) * DISPLACEMENTS_TBLs.Last().COOR_TBL.COOR_VH.X + (r1D.DZ - r2D.DZ) * DISPLACEMENTS_TBLs.Last().COOR_TBL.COOR_VH.Z).Abs(), DL = ((r1D.DX - r2D.DX) * DISPLACEMENTS_TBLs.Last().COOR_TBL.COOR_VH.Z + (r1D.DZ - r2D.DZ) * -DISPLACEMENTS_TBLs.Last().COOR_TBL.COOR_VH.X).Abs() };
                    // Every row in groupBy3 has the same NODE, so there is at most one group. The
                    // result is null when no shared case contains "SUS".
                    var one3 = (from rs in (from r in groupBy3 where r.CASE.Contains("SUS") group r by r.NODE into gr select new { NODE = gr.Key, DY_SUS_MAX = gr.Max(r => r.DY), DY_SUS_MIN = gr.Min(r => r.DY) })
                                join r2 in (from r in groupBy3 group r by r.NODE into gr select new { NODE = gr.Key, DX_MAX = gr.Max(r => r.DX), DX_MIN = gr.Min(r => r.DX), DY_MAX = gr.Max(r => r.DY), DY_MIN = gr.Min(r => r.DY), DZ_MAX = gr.Max(r => r.DZ), DZ_MIN = gr.Min(r => r.DZ), DA_MAX = gr.Max(r => r.DA), DL_MAX = gr.Max(r => r.DL) }) on rs.NODE equals r2.NODE
                                select new
                                {
                                    NODE = rs.NODE,
                                    DY_SUS_MAX = rs.DY_SUS_MAX,
                                    DY_SUS_MIN = rs.DY_SUS_MIN,
                                    DX_MAX = r2.DX_MAX,
                                    DX_MIN = r2.DX_MIN,
                                    DY_MAX = r2.DY_MAX,
                                    DY_MIN = r2.DY_MIN,
                                    DZ_MAX = r2.DZ_MAX,
                                    DZ_MIN = r2.DZ_MIN,
                                    DA_MAX = r2.DA_MAX,
                                    DL_MAX = r2.DL_MAX
                                }).FirstOrDefault();
                    if (one3 != null)
                    {
                        // Captured before Add, because Last() points to the new row afterwards.
                        double DY_LIFTOFF = DISPLACEMENTS_TBLs.Last().DY_LIFTOFF;
                        bool IsVertical = DISPLACEMENTS_TBLs.Last().IsVertical;
                        CII_COOR_TBL COOR_TBL = DISPLACEMENTS_TBLs.Last().COOR_TBL;
                        DISPLACEMENTS_TBLs.Add(new DISPLACEMENTS_TBL()
                        {
                            NODE = one3.NODE,
                            CNODE = r1.CNODEforALL,
                        });

                        DISPLACEMENTS_TBLs.Last().DY_SUS = one3.DY_SUS_MAX.BigABS2(one3.DY_SUS_MIN);                        
                        DISPLACEMENTS_TBLs.Last().DX_MAX = one3.DX_MAX.BigABS2(one3.DX_MIN);
                        DISPLACEMENTS_TBLs.Last().DY_MAX = one3.DY_MAX.BigABS2(one3.DY_MIN);
                        DISPLACEMENTS_TBLs.Last().DZ_MAX = one3.DZ_MAX.BigABS2(one3.DZ_MIN);
                        DISPLACEMENTS_TBLs.Last().COOR_TBL = COOR_TBL;
                        // Uses the vertical flag of the absolute row, since the new row's COOR_TBL
                        // is only the copied reference.
                        if (IsVertical)
                        {
                            DISPLACEMENTS_TBLs.Last().DA_MAX = Math.Max((one3.DY_MAX).Abs(), (one3.DY_MIN).Abs());
                            Vector VD = new Vector(Math.Max((one3.DX_MAX).Abs(), (one3.DX_MIN).Abs()), Math.Max((one3.DZ_MAX).Abs(), (one3.DZ_MIN).Abs()));
                            DISPLACEMENTS_TBLs.Last().DL_MAX = VD.Length;
                        }
                        else
                        {
                            DISPLACEMENTS_TBLs.Last().DA_MAX = one3.DA_MAX;
                            DISPLACEMENTS_TBLs.Last().DL_MAX = one3.DL_MAX;
                        }                        
                        // The relative row reuses the lift-off of the absolute row.
                        DISPLACEMENTS_TBLs.Last().DY_LIFTOFF = DY_LIFTOFF;
                    }
                }
            }
            // Pairs each element with EL_BENDAUX > 0 with the next element (sort + 1) of the same
            // EL_REF_FID. Both must have |EL_REF_VY| < 0.1, so both legs are nearly horizontal.
            // FROM is the bend's EL_TO node.
            var groupBy4 = from r1 in CII_EL_TBLs
                           where r1.EL_BENDAUX > 0 && r1.EL_REF_VY.Abs() < 0.1
                           join r2 in CII_EL_TBLs.Where(r => r.EL_REF_VY.Abs() < 0.1)
                           on new { fid = r1.EL_REF_FID, sort = r1.EL_REF_SORT + 1 } equals new { fid = r2.EL_REF_FID, sort = r2.EL_REF_SORT }
                           select new { VX1 = r1.EL_REF_VX, VZ1 = r1.EL_REF_VZ, VX2 = r2.EL_REF_VX, VZ2 = r2.EL_REF_VZ, FROM = r1.EL_TO };

            // Joining on NODE matches both the absolute row and any relative row of that node, so
            // the loop overwrites both.
            var toflt = from a in groupBy4
                        join r3 in DISPLACEMENTS_TBLs on a.FROM equals r3.NODE
                        select new
                        {
                            VX1 = a.VX1,
                            VZ1 = a.VZ1,
                            VX2 = a.VX2,
                            VZ2 = a.VZ2,
                            FROM = a.FROM,
                            DISPLACEMENTS_TBL = r3
                        };
            foreach (var r2 in toflt)
            {
                // Reads the absolute displacements of the node, even when the row being updated is
                // a relative row.
                var groupBy5 = from r3 in OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == r2.FROM)
                               select new { DX = r3.DX, DZ = r3.DZ, CASE = r3.CASE };

                // Guards the Max calls below, which throw on an empty sequence.
                if (groupBy5.Count() > 0)
                {
                    // Y is zeroed and the vectors are normalized, so the dot products below give
                    // planar displacement components in displacement units.
                    Vector3D V1 = new Vector3D(r2.VX1, 0, r2.VZ1);
                    V1.Normalize();
                    Vector3D V2 = new Vector3D(r2.VX2, 0, r2.VZ2);
                    V2.Normalize();
                    // Takes the larger projection over both legs. Example: V1=(1,0,0), V2=(0,0,1),
                    // DX=2, DZ=-3 gives DA_MAX=max(2,3)=3 and DL_MAX=max(|2·0-(-3)·1|,
                    // |2·1-(-3)·0|)=3.
                    r2.DISPLACEMENTS_TBL.DA_MAX = Math.Max(groupBy5.Max(r => (r.DX * V1.X + r.DZ * V1.Z).Abs()), groupBy5.Max(r => (r.DX * V2.X + r.DZ * V2.Z).Abs()));
                    r2.DISPLACEMENTS_TBL.DL_MAX = Math.Max(groupBy5.Max(r => (r.DX * V1.Z - r.DZ * V1.X).Abs()), groupBy5.Max(r => (r.DX * V2.Z - r.DZ * V2.X).Abs()));
                    // Marks rows whose DA_MAX/DL_MAX came from bend legs rather than the node's
                    // own coordinate direction.
                    r2.DISPLACEMENTS_TBL.IsFlatTurnElbow = true;
                }
            }
        }


    }
}

/*
 * Builds LOADS_VG_TBLs from the restraint, coordinate and load tables, then derives per-row force
 * components. Each qualifying restraint supplies a direction vector taken from its connecting
 * node's COOR_VH, and each load row on that connecting node is copied with that vector. Non-"MAX"
 * rows are then split into FRD, FCD and FLD. After that, each "MAX" row takes aggregates of those
 * values over the non-"MAX" rows with the same NODE.
 */
using RalleTro.Extensions;
using Microsoft.CSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.Xml.Schema;
using Xbim.Ifc4.TopologyResource;
using Microsoft.Win32;
using System.Windows;
using Xbim.Ifc4.GeometricModelResource;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void TableFill_LOADS_VG_TBLs()
        {
            List<Vector3D> iPos = new List<Vector3D>();
            Vector3D Vector = new Vector3D();
            // Clearing first means a repeated call rebuilds the list instead of appending to the
            // previous result.
            LOADS_VG_TBLs.Clear();
            // The first join only filters out restraints whose own node has no coordinate row, and
            // the second picks up the connecting node's COOR_VH. Distinct drops repeated node,
            // connecting node and vector triples so their loads are not copied twice.
            foreach (var r1 in CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 2 || r.REST_TYPE == 4 || r.REST_TYPE == 8))
                                             .Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                                             .Join(CII_COOR_TBLs, a => a.r1.REST_CNODE, r3 => r3.COOR_NODE, (a, r3) => new { a.r1.REST_NODE, a.r1.REST_CNODE, VH_CNODE = r3.COOR_VH }).Distinct())
            {
                Vector = new Vector3D(r1.VH_CNODE.X, r1.VH_CNODE.Y, r1.VH_CNODE.Z);
                foreach (var r3 in LOADS_TBLs.Where(r => r.NODE == r1.REST_CNODE))
                {
                    LOADS_VG_TBLs.Add(new LOADS_VG_TBL()
                    {
                        NODE = r3.NODE,
                        CNODE = r1.REST_CNODE,
                        LCASE_NUM = r3.LCASE_NUM,
                        CASE = r3.CASE,
                        CALCID = r3.CALCID,
                        CALCNAME = r3.CALCNAME,
                        ISONAME = r3.ISONAME,
                        ISO_FID = r3.ISO_FID,
                        VRD = new Vector3D(Vector.X, Vector.Y, Vector.Z),
                        FX = r3.FX,
                        FY = r3.FY,
                        FZ = r3.FZ
                    });
                }
            }
            foreach (var r4 in LOADS_VG_TBLs.Where(r => r.CASE != "MAX"))
            {
                // For example, with VRD (1,0,0), FX 3 and FZ 4, FRD is 3 and FCD is sqrt(9+16-9) =
                // 4.
                r4.FRD = Vector3D.DotProduct(r4.VRD, new Vector3D(r4.FX, 0, r4.FZ)).Abs();
                r4.FCD = Math.Pow(Math.Pow(r4.FX, 2) + Math.Pow(r4.FZ, 2) - Math.Pow(r4.FRD, 2), 0.5);
                r4.FLD = r4.FY;
            }
            // This loop must run after the previous one, because it reads the FRD, FCD and FLD
            // values that loop wrote.
            foreach (var r3 in LOADS_VG_TBLs.Where(r => r.CASE == "MAX"))
            {
                r3.FRD = LOADS_VG_TBLs.Where(r => r.CASE != "MAX" && r.NODE == r3.NODE).Max(r => r.FRD);
                r3.FCD = LOADS_VG_TBLs.Where(r => r.CASE != "MAX" && r.NODE == r3.NODE).Max(r => r.FCD);
                r3.FLD = MyFunctions.BigABS(LOADS_VG_TBLs.Where(r => r.CASE != "MAX" && r.NODE == r3.NODE).Max(r => r.FLD),
                                   LOADS_VG_TBLs.Where(r => r.CASE != "MAX" && r.NODE == r3.NODE).Min(r => r.FLD));
            }
        }
    }
}

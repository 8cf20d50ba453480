/*
 * Rebuilds LOADS_VG_TBLs from the restraint, coordinate and load tables. Each load at a restraint
 * node that has a connected node is copied together with that connected node's direction vector,
 * then split into FRD, FCD and FLD components. The passes must run in this order, because every
 * "MAX" row is filled from the non-MAX rows already computed for its node.
 */
using System;
using Xbim.Ifc;
using Xbim.Common;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Controls;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ExternalReferenceResource;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using RalleTro.Extensions;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Bibliography;
using Xbim.Ifc4.Interfaces;
using System.Windows.Media.Animation;
using System.CodeDom;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;

using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using PDFtoImage;

namespace RalleTro.Tools
{
	public partial class SReport
    {
        #region FillTable
        public void TableFill_LOADS_VG_TBLs()
        {
            Vector3D vector3D;

            // Clearing first keeps repeated calls from piling up rows from earlier runs.
            LOADS_VG_TBLs.Clear();

            // Only restraint types 2, 4 and 8 with a connected node qualify. The first join keeps
            // restraints whose node has a coordinate row. The second join fetches the COOR_VH
            // vector of the connected node. Distinct drops repeated (node, connected node, vector)
            // triples.
            var r3s = (from r1 in CII_REST_TBLs
                      where ((r1.REST_TYPE == 2 || r1.REST_TYPE == 4 || r1.REST_TYPE == 8) && r1.REST_CNODE > 0)
                      join r2 in CII_COOR_TBLs
                      on r1.REST_NODE equals r2.COOR_NODE
                      select new { r1, r2 })
                      .Join(CII_COOR_TBLs, a => a.r1.REST_CNODE, r3 => r3.COOR_NODE, (a, r3) => new { a.r1.REST_NODE, a.r1.REST_CNODE, VH_CNODE = r3.COOR_VH })
                      .Distinct();

            foreach (var r1_1 in r3s)
            {
                vector3D = new Vector3D(r1_1.VH_CNODE.X, r1_1.VH_CNODE.Y, r1_1.VH_CNODE.Z); 

                var r2s = from r2 in LOADS_TBLs
                          where r2.NODE == r1_1.REST_NODE
                          select r2;

                // A node restrained towards two different connected nodes yields each of its load
                // rows twice, once per connected node.
                foreach (var r2 in r2s)
                {
                    LOADS_VG_TBLs.Add(new LOADS_VG_TBL
                    {
                        NODE = r2.NODE,
                        CNODE = r1_1.REST_CNODE,
                        LCASE_NUM = r2.LCASE_NUM,
                        CASE = r2.CASE,
                        CALCID = r2.CALCID,
                        CALCNAME = r2.CALCNAME,
                        ISONAME = r2.ISONAME,
                        ISO_FID = r2.ISO_FID,
                        VRD = new Vector3D(vector3D.X, vector3D.Y, vector3D.Z),
                        FX = r2.FX,
                        FY = r2.FY,
                        FZ = r2.FZ
                    });
                }
            }

            var r33 = from r in LOADS_VG_TBLs
                      where (r.CASE != "MAX")
                      select r;

            foreach (var r3i in r33)
            {
                // FY plays no part here. Example: VRD=(1,0,0), FX=3 and FZ=4 give FRD=|3|=3.
                r3i.FRD = ((Vector3D.DotProduct(r3i.VRD, new Vector3D(r3i.FX, 0.0, r3i.FZ))).Abs()); //berekening van RD kracht
                // Circumferential part is the rest of the horizontal force, sqrt(FX² + FZ² -
                // FRD²). Example: FX=3, FZ=4 and FRD=3 give sqrt(9+16-9)=4. A radicand that
                // rounding pushes just below zero is taken as zero.
                r3i.FCD = Math.Pow(Math.Max(0.0, Math.Pow(r3i.FX, 2.0) + Math.Pow(r3i.FZ, 2.0) - Math.Pow(r3i.FRD, 2.0)), 0.5); //berekening van CD kracht
                // Unlike FRD and FCD, FLD keeps the sign of FY.
                r3i.FLD = r3i.FY; //berekening van LD kracht
            }

            var r34 = from r in LOADS_VG_TBLs
                      where (r.CASE == "MAX")
                      select r;

            foreach (var r3i4 in r34)
            {
                // Rows are matched on NODE only, so the rows of all connected nodes of that node
                // are pooled into one maximum.
                r3i4.FRD = (from r in LOADS_VG_TBLs
                          where (r.CASE != "MAX" && r.NODE == r3i4.NODE)
                          select r.FRD).Max();
                r3i4.FCD = (from r in LOADS_VG_TBLs
                          where (r.CASE != "MAX" && r.NODE == r3i4.NODE)
                          select r.FCD).Max();
                // Both the largest and the smallest signed FLD go to BigABS, so a large negative
                // value is not lost the way a plain Max would lose it.
                r3i4.FLD = MyFunctions.BigABS((from r in LOADS_VG_TBLs
                          where (r.CASE != "MAX" && r.NODE == r3i4.NODE)
                          select r.FLD).Max(), (from r in LOADS_VG_TBLs
                                                  where (r.CASE != "MAX" && r.NODE == r3i4.NODE)
                                                  select r.FLD).Min());
            }
        }
        #endregion
    }
}

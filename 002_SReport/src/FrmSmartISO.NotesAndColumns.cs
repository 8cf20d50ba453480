/*
 * Builds 3D annotations for the isometric viewports. One method places text labels at element
 * midpoints for element notes and rigid tags. The other places short column segments beside
 * restraint nodes, each with an optional horizontal dimension. Each method first removes the
 * visuals it created on the previous call from both SortViewPort and MainViewPort, using its own
 * list (eLNOTE_3Ds, or colBEAM_3Ds and colDIM_3Ds). It then clears that list, rebuilds from the
 * given report and adds the new visuals to SortViewPort only. Model coordinates and pipe sizes are
 * scaled by EL_PRITERO.GPS before drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSmartISO.xaml
    /// </summary>
    public partial class FrmSmartISO : Window
    {

        #region PRIVATE METHOD

        /// <summary>
        /// Runs two passes: first elements with a non-empty EL_NOTE, then rigid items with a
        /// non-empty RIGI_ENG_TAGNO that are linked to a report element through EL_RBAUX. The
        /// element IDs come from sPDF.sReport, but the rows and coordinates are read from
        /// masterSReport.
        /// </summary>
        private void Show_EL_Notes(SPDF sPDF,double heightforText)
        {

            // Returning here skips the cleanup below, so labels from an earlier call stay on
            // screen.
            if (sPDF.sReport== null) return;

            // Each label is removed from both viewports, so it is gone whichever one holds it; the
            // leader line is a separate visual and has to be removed on its own.
            foreach(var ele in eLNOTE_3Ds)
            {
                SortViewPort.Children.Remove(ele.T_V3D);
                MainViewPort.Children.Remove(ele.T_V3D);
                if(ele.T_V3D.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(ele.T_V3D.LeaderLine);
                    MainViewPort.Children.Remove(ele.T_V3D.LeaderLine);
                }
            }

            eLNOTE_3Ds.Clear();

            var eLIDs = sPDF.sReport.CII_EL_TBLs.Where(r => r.EL_NOTE != "").Select(r => r.EL_ID).ToList();

            // These are inner joins, so an element whose FROM or TO node has no coordinate row
            // gets no label, and a node with several coordinate rows yields several labels.
            var rResults = from r1 in masterSReport.CII_EL_TBLs
                           where eLIDs.Contains(r1.EL_ID)
                           join r2 in masterSReport.CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                           join r3 in masterSReport.CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
                           select new { r1.EL_FROM, r1.EL_NOTE, vDir = new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ), r2.COOR_REF_PSIZEN, X91 = r2.COOR_X9, Y91 = r2.COOR_Y9, Z91 = r2.COOR_Z9, X92 = r3.COOR_X9, Y92 = r3.COOR_Y9, Z92 = r3.COOR_Z9 };

            foreach (var rl in rResults)
            {
                double dim = 0;
                // The nominal size becomes an outside-diameter string; if it is not numeric, dim
                // stays 0. Example: in inch units an OD of 168.3 gives 168.3 / 25.4 = 6.626, then
                // times GPS.
                string ss = rl.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (ss.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        dim = ss.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        dim = ss.ToDouble() * EL_PRITERO.GPS;
                }
                
                // The label sits at the element midpoint; coordinates are scaled by EL_PRITERO.GPS the
                // same way as the size above.
                var centerX = 0.5 * (rl.X91 + rl.X92) * EL_PRITERO.GPS;
                var centerY = 0.5 * (rl.Y91 + rl.Y92) * EL_PRITERO.GPS;
                var centerZ = 0.5 * (rl.Z91 + rl.Z92) * EL_PRITERO.GPS;

                ELNOTE_3D eLNOTE = new ELNOTE_3D(rl.EL_NOTE, centerX, centerY, centerZ, dim, rl.vDir, heightforText, rl.EL_FROM, masterSReport);
                eLNOTE_3Ds.Add(eLNOTE);

                SortViewPort.Children.Add(eLNOTE.T_V3D);
                if (eLNOTE.T_V3D.LeaderLine != null)
                    SortViewPort.Children.Add(eLNOTE.T_V3D.LeaderLine);
            }

            // Widened to every element in the report, so a rigid tag is shown whether or not its
            // element has a note; an element with both gets two labels.
            eLIDs = sPDF.sReport.CII_EL_TBLs.Select(r => r.EL_ID).ToList();

            var rResults_RIGID = from r1 in masterSReport.CII_RIGID_TBLs
                           where r1.RIGI_ENG_TAGNO != ""
                           join r2 in masterSReport.CII_EL_TBLs.Where(r => eLIDs.Contains(r.EL_ID)) on r1.RIGI_ID equals r2.EL_RBAUX
                           join r3 in masterSReport.CII_COOR_TBLs on r2.EL_FROM equals r3.COOR_NODE
                           join r4 in masterSReport.CII_COOR_TBLs on r2.EL_TO equals r4.COOR_NODE
                           select new { r2.EL_FROM,r1.RIGI_ENG_TAGNO, vDir = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ), r3.COOR_REF_PSIZEN, X91 = r3.COOR_X9, Y91 = r3.COOR_Y9, Z91 = r3.COOR_Z9, X92 = r4.COOR_X9, Y92 = r4.COOR_Y9, Z92 = r4.COOR_Z9 };

            // Uses the same size and midpoint rules as the note pass; only the label text differs.
            foreach (var rl in rResults_RIGID)
            {
                double dim = 0;
                string ss = rl.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if(ss.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        dim = ss.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        dim = ss.ToDouble() * EL_PRITERO.GPS;
                }
                

                var centerX = 0.5 * (rl.X91 + rl.X92) * EL_PRITERO.GPS;
                var centerY = 0.5 * (rl.Y91 + rl.Y92) * EL_PRITERO.GPS;
                var centerZ = 0.5 * (rl.Z91 + rl.Z92) * EL_PRITERO.GPS;

                ELNOTE_3D eLNOTE = new ELNOTE_3D(rl.RIGI_ENG_TAGNO, centerX, centerY, centerZ, dim, rl.vDir, heightforText, rl.EL_FROM, masterSReport);
                eLNOTE_3Ds.Add(eLNOTE);

                SortViewPort.Children.Add(eLNOTE.T_V3D);
                if (eLNOTE.T_V3D.LeaderLine != null)
                    SortViewPort.Children.Add(eLNOTE.T_V3D.LeaderLine);
            }

        }

        /// <summary>
        /// For each restraint node, picks the nearest column whose vertical span contains the node
        /// and draws a column piece 2*dd tall centred on the node's elevation. The column name is
        /// labelled once, and a dimension is added when the node-to-column offset is axis-aligned.
        /// </summary>
        private void Show_Columns(SPDF sPDF, double heightforText)
        {
            // As with the notes, returning here leaves the previous columns and dimensions in
            // place.
            if (sPDF.sReport == null) return;

            foreach (var beam in colBEAM_3Ds)
            {
                SortViewPort.Children.Remove(beam.V3D);
                MainViewPort.Children.Remove(beam.V3D);

                SortViewPort.Children.Remove(beam.T_V3D);
                MainViewPort.Children.Remove(beam.T_V3D);
            }
            colBEAM_3Ds.Clear();


            foreach (var dim in colDIM_3Ds)
            {
                foreach (var v3d in dim.V3Ds)
                {
                    SortViewPort.Children.Remove(v3d);
                    MainViewPort.Children.Remove(v3d);
                }


                foreach (var tv3d in dim.T_V3Ds)
                {
                    SortViewPort.Children.Remove(tv3d);
                    MainViewPort.Children.Remove(tv3d);
                }
            }
            colDIM_3Ds.Clear();


            var nodes = sPDF.sReport.RestNodes;

            List<string> beamNames = new List<string>();

            // len1 is the horizontal search radius; Dis is called with Y set to 0 for both points,
            // so elevation does not count toward the distance.
            double len1 = Unit_L == Unit_Ls.inch ? 240 : 6000;

            // dd is half the drawn height: 40 in or 1000 mm, giving an 80 in or 2000 mm segment.
            double dd = Unit_L == Unit_Ls.inch ? 40 : 1000;

            int aNO = 0;

            // Distinct keeps a node listed twice from drawing two columns.
            foreach (var nODE in nodes.Distinct())
            {
                // The column's Y1..Y2 range must strictly contain the node's Y. Sorting by
                // horizontal distance and taking the first row selects the closest qualifying
                // column.
                var coorResults = (from r2 in sPDF.sReport.CII_COOR_TBLs
                                   where r2.COOR_NODE == nODE
                                   from r3 in strColumns
                                   where MyFunctions.Dis(r2.COOR_X, 0, r2.COOR_Z, r3.X1, 0, r3.Z1) < len1
                                   where (r2.COOR_Y > r3.Y1 && r2.COOR_Y < r3.Y2)
                                   orderby MyFunctions.Dis(r2.COOR_X, 0, r2.COOR_Z, r3.X1, 0, r3.Z1)
                                   select new { r2.COOR_NODE, r2.COOR_REF_PSIZEN, r2.COOR_Y, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r3.Name, r2.COOR_VH, r3.X1, r3.Z1, r3.X91, r3.Z91, r3.East1, r3.North1, r3.Elev1, r3.East2, r3.North2, r3.Elev2, r3.ID, r3.Size, r3.BetaDeg }).FirstOrDefault();

                if (coorResults == null)
                    continue;

                // aNO is bumped once per node of the segment, so the two SteelNodes of every
                // column get distinct numbers within this call.
                aNO += 1;

                // The column geometry uses the unscaled COOR_Y, X1 and Z1, while the dimension
                // below uses the *9 fields scaled by GPS.
                SteelNode sNode1 = new SteelNode { No = aNO, 
                    CoordPoint = new Point3D(coorResults.X1, coorResults.COOR_Y - dd, coorResults.Z1) };

                aNO += 1;

                SteelNode sNode2 = new SteelNode { No = aNO,
                    CoordPoint = new Point3D(coorResults.X1, coorResults.COOR_Y + dd, coorResults.Z1) };

                SteelMember3D sBeam3D = new SteelMember3D(northDir, coorResults.ID, coorResults.Name, coorResults.Size, sNode1, sNode2,
                                                   BeamTypes.Column, coorResults.BetaDeg, false, false,true);

                colBEAM_3Ds.Add(sBeam3D);

                SortViewPort.Children.Add(sBeam3D.V3D);

                // Only the first segment of each column name adds its text, so a column next to
                // several nodes is labelled once.
                if (beamNames.Contains(coorResults.Name) == false)
                {
                    SortViewPort.Children.Add(sBeam3D.T_V3D);
                    beamNames.Add(coorResults.Name);
                }

                //add dim

                var p1 = new Point3D(coorResults.COOR_X9 * EL_PRITERO.GPS, coorResults.COOR_Y9 * EL_PRITERO.GPS, coorResults.COOR_Z9 * EL_PRITERO.GPS);
                // p2 takes the column's X91/Z91 but the node's Y9, so p1 − p2 is a horizontal
                // offset.
                var p2 = new Point3D(coorResults.X91 * EL_PRITERO.GPS, coorResults.COOR_Y9 * EL_PRITERO.GPS, coorResults.Z91 * EL_PRITERO.GPS);
                var vd = Point3D.Subtract(p1, p2);
                vd.Normalize();

                // A dimension is drawn only if the offset runs within about 8° of the X or Z axis
                // (cos 8.1° ≈ 0.99). For example, an offset of (3,0,4) normalises to (0.6,0,0.8)
                // and gets no dimension.
                if (vd.X.Abs() > 0.99 || vd.Z.Abs() > 0.99)
                {
                    // Here the raw nominal size is used rather than an OD, and mm units multiply
                    // by 25.4; for example, 6 becomes 152.4 before the GPS scaling.
                    double dim = Unit_L == Unit_Ls.mm  ? coorResults.COOR_REF_PSIZEN*25.4 : coorResults.COOR_REF_PSIZEN;
                    double dimension = dim * EL_PRITERO.GPS;
                    Vector3D vLocal = new Vector3D(coorResults.COOR_VH.X, coorResults.COOR_VH.Y, coorResults.COOR_VH.Z);
                    // A zero COOR_VH is replaced by the X axis, so DIM_3D always receives a
                    // non-zero direction.
                    Vector3D vH = vLocal.Length == 0 ? new Vector3D(1, 0, 0) : vLocal;
                    DIM_3D dIM_3D = new DIM_3D(p1, p2, dimension, heightforText, vH, false);
                    colDIM_3Ds.Add(dIM_3D);

                    // Both the line and the text visuals are tracked in colDIM_3Ds, so the next
                    // call can remove them.
                    foreach (var vDD in dIM_3D.V3Ds)
                    {
                        SortViewPort.Children.Add(vDD);
                    }

                    foreach (var tvDD in dIM_3D.T_V3Ds)
                    {
                        SortViewPort.Children.Add(tvDD);
                    }
                }

            }


        }
    }
    #endregion
}

/*
 * Adds text labels to MainViewPort for whichever of the plan or section options is checked. In
 * plan view it adds line-number and support-load visuals built by PlotTools and attaches each load
 * visual to the support model with the same file id and node. When columns exist, it also adds two
 * coordinate labels at columns nearest opposite corners of the module box, plus a module title and
 * an elevation range. In section view it adds section line-number visuals, elevation labels on
 * longitudinal beams inside the work box, and a title with the section's north or east range. All
 * labels use the same black-on-light-gray bold style, with sizes derived from scaler and
 * EL_PRITERO.GPS.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Each branch only appends children to MainViewPort and removes nothing, so calling this
        /// twice without clearing the viewport stacks duplicate labels. The two branches are
        /// independent if-blocks, so both would run if both options reported checked.
        /// </summary>
        private void ShowText_forPlanView(ModuleDefineTable mdTbl, Level level, VSection vSection)
        {
            // Lengths below are written as millimetre offsets; dividing by 25.4 turns them into
            // inches when the model unit is inches, and every offset is then multiplied by
            // EL_PRITERO.GPS to reach scene units. Example: 300 becomes about 11.8 in an inch model
            // before GPS scaling.
            double scaler = (EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch) ? 25.4 : 1.0;
            // IsChecked is a nullable bool, so comparing with true treats an indeterminate null
            // state the same as unchecked.
            if (optPlanView.IsChecked == true)
            {
                // Overwrites the lINENO_3Ds field rather than a local, so the plan-view set
                // replaces whatever the field held before.
                lINENO_3Ds = PlotTools.ReturnLINENO_3Ds_Plan(SelsPDFs, level, vSection, mdTbl);
                foreach (var L in lINENO_3Ds)
                {
                    MainViewPort.Children.Add(L.T_V3D);
                }

                // With a null level, sLOADS_3Ds is not rebuilt, and the loop below walks whatever
                // the field already holds.
                if (level != null)
                    sLOADS_3Ds = PlotTools.ReturnSLOADS_3Ds(SelsPDFs, level, vSection, mdTbl);
                foreach (var item in sLOADS_3Ds)
                {
                    // Entries whose sPDF is null are filtered out before the cast to SPDF. If
                    // several supports share a file id and node, only the first gets the load.
                    var grs = SUPP_3DMs.Where(r =>r.sPDF!=null&& (r.sPDF as SPDF).FILE_ID == item.FILE_ID && r.NODE == item.NODE).FirstOrDefault();
                    if (grs != null)
                    {
                        grs.sLOADS_3D = item;
                    }
                    MainViewPort.Children.Add(item.T_V3D);
                    // The leader line is a separate visual, so it has to be added alongside the
                    // text for both to appear.
                    if (item.T_V3D.LeaderLine != null) MainViewPort.Children.Add(item.T_V3D.LeaderLine);
                }

                // This guard keeps the First() calls below from throwing on an empty column
                // sequence.
                if (SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).Count() > 0)
                {
                    TextVisual3D ttX = new TextVisual3D();
                    Point3D CoosX = new Point3D();
                    SteelMember3D ssmX = null;

                    // An absolute component above 0.99 means MainVDir lies within about 8 degrees
                    // of that axis. ss is true when the main direction runs along the north axis,
                    // and ss1 when it runs across it. Any other orientation, or a NorthDir other
                    // than "-X" or "-Z", leaves both false.
                    bool ss = ((mdTbl.NorthDir == "-X" && mdTbl.MainVDir.X.Abs() > 0.99) || (mdTbl.NorthDir == "-Z" && mdTbl.MainVDir.Z.Abs() > 0.99));
                    bool ss1 = ((mdTbl.NorthDir == "-X" && mdTbl.MainVDir.Z.Abs() > 0.99) || (mdTbl.NorthDir == "-Z" && mdTbl.MainVDir.X.Abs() > 0.99));
                    // Picks the column nearest the module box's first corner (VBox.CoordPointA) in plan, with Y ignored, so its grid
                    // coordinate can label one axis of the module.
                    ssmX = (SteelMember3D)SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column) //取得最近角的FC1
                        .OrderBy(r => new Point3D(mdTbl.VBox.CoordPointA.X, 0, mdTbl.VBox.CoordPointA.Z).DistanceTo(new Point3D(r.X1, 0, r.Z1)))
                        .First();

                    // ss shows only the east/west coordinate on this label and ss1 only the
                    // north/south one. Otherwise both are shown on two lines.
                    if (ss)
                    {

                        // The sign picks the prefix, and the value is negated so the printed
                        // number is never negative. For example, East1 = -1500 gives "W: "
                        // followed by 1500 formatted, and East1 = 0 falls to "W:".
                        if (ssmX.East1 > 0) { ttX.Text = "E: " + (ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttX.Text = "W: " + (-ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        ttX.Height = 300 / scaler * EL_PRITERO.GPS;
                    }
                    else if (ss1)
                    {
                        if (ssmX.North1 > 0) { ttX.Text = "N: " + (ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttX.Text = "S: " + (-ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        ttX.Height = 300 / scaler * EL_PRITERO.GPS;
                    }
                    else
                    {
                        if (ssmX.East1 > 0) { ttX.Text = "E: " + (ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttX.Text = "W: " + (-ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        if (ssmX.North1 > 0) { ttX.Text += "\r\nN: " + (ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttX.Text += "\r\nS: " + (-ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        // Height is doubled to 600 because the text has two lines.
                        ttX.Height = 600 / scaler * EL_PRITERO.GPS;
                    }

                    // The label reads along MainVDir with -RefVdir as its up direction, so it lies
                    // flat in the plan.
                    ttX.TextDirection = mdTbl.MainVDir;
                    ttX.UpDirection = -mdTbl.RefVdir;
                    // X and Z come from the column's PT1. Y is level.UpperEL9 plus one millimetre
                    // (1/scaler), scaled by GPS, which places the text just above the level top.
                    // The point is then pushed 300 along the text direction.
                    CoosX = Point3D.Add(new Point3D(ssmX.PT1.X, (1.0 / scaler + level.UpperEL9) * EL_PRITERO.GPS, ssmX.PT1.Z), (300 / scaler) * EL_PRITERO.GPS * ttX.TextDirection);
                    ttX.Position = CoosX;
                    ttX.Foreground = new SolidColorBrush(Colors.Black);
                    ttX.FontWeight = FontWeights.Bold;
                    ttX.Background = new SolidColorBrush(Colors.LightGray);
                    ttX.Padding = new Thickness(0);
                    ttX.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttX);

                    Point3D CoosY = new Point3D();
                    TextVisual3D ttY = new TextVisual3D();
                    // The second axis label uses the column nearest the opposite corner (VBox.CoordPointB). In the ss and ss1
                    // cases it shows the coordinate that the first label does not.
                    ssmX = (SteelMember3D)SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).OrderBy(r => new Point3D(mdTbl.VBox.CoordPointB.X, 0, mdTbl.VBox.CoordPointB.Z).DistanceTo(new Point3D(r.X1, 0, r.Z1))).First();
                    if (ss)
                    {
                        // In the ss case this label carries the north coordinate, the one the
                        // first label omitted.
                        if (ssmX.North1 > 0) { ttY.Text = "N: " + (ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttY.Text = "S: " + (-ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        ttY.Height = 300 / scaler * EL_PRITERO.GPS;
                    }
                    else if (ss1)
                    {
                        if (ssmX.East1 > 0) { ttY.Text = "E: " + (ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttY.Text = "W: " + (-ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        ttY.Height = 300 / scaler * EL_PRITERO.GPS;
                    }
                    else
                    {
                        if (ssmX.North1 > 0) { ttY.Text = "N: " + (ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttY.Text = "S: " + (-ssmX.North1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        if (ssmX.East1 > 0) { ttY.Text += "\r\nE: " + (ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); } else { ttY.Text += "\r\nW: " + (-ssmX.East1).ToDisplayCoord(EL_PRITERO.UNIT_L); }
                        ttY.Height = 600 / scaler * EL_PRITERO.GPS;
                    }
                    // This label reads along RefVdir, at right angles to the first one, with
                    // -MainVDir as up.
                    ttY.TextDirection = mdTbl.RefVdir;
                    ttY.UpDirection = -mdTbl.MainVDir;
                    // UpDirection is -MainVDir, so subtracting 300 times it moves the label 300
                    // along +MainVDir.
                    CoosY = Point3D.Add(new Point3D(ssmX.PT1.X, (1.0 / scaler + level.UpperEL9) * EL_PRITERO.GPS, ssmX.PT1.Z), -(300 / scaler) * EL_PRITERO.GPS * ttY.UpDirection);
                    ttY.Position = CoosY;
                    ttY.Foreground = new SolidColorBrush(Colors.Black);
                    ttY.FontWeight = FontWeights.Bold;
                    ttY.Background = new SolidColorBrush(Colors.LightGray);
                    ttY.Padding = new Thickness(0);
                    ttY.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttY);


                    TextVisual3D ttT = new TextVisual3D();
                    // The module name is whatever text cmbPlotGroup currently shows.
                    ttT.Text = "MODULE: " + cmbPlotGroup.Text;
                    Point3D CoosT = new Point3D();
                    TextVisual3D ttP = new TextVisual3D();
                    // Prints the level's lower and upper elevations as "lower ~ upper".
                    ttP.Text = "EL.: " + level.LowerEL.ToDisplayCoord(EL_PRITERO.UNIT_L) + " ~ " + level.UpperEL.ToDisplayCoord(EL_PRITERO.UNIT_L);

                    // VBox.CoordPointA is shifted by the CII_COOR_TBL offsets before scaling. The title
                    // is then set 3000 back along RefVdir, clear of the module.
                    Vector3D vecT = ((Vector3D)mdTbl.VBox.CoordPointA + new Vector3D(RalleTro.Tools.CII_COOR_TBL.Shift_X, RalleTro.Tools.CII_COOR_TBL.Shift_Y, RalleTro.Tools.CII_COOR_TBL.Shift_Z)) * EL_PRITERO.GPS;
                    vecT -= mdTbl.RefVdir * (3000.0 / scaler) * EL_PRITERO.GPS;
                    // The shifted corner's Y is discarded and replaced with the same lifted
                    // level-top height the coordinate labels use.
                    CoosT = new Point3D(vecT.X, (1.0 / scaler + level.UpperEL9) * (EL_PRITERO.GPS), vecT.Z);
                    ttT.Position = CoosT;
                    ttT.TextDirection = mdTbl.MainVDir;
                    ttT.UpDirection = -mdTbl.RefVdir;
                    // The title's up direction is -RefVdir, so moving 900 along +RefVdir puts the
                    // elevation line below the title. With 600-high text, that leaves a gap of
                    // 300.
                    ttP.Position = (CoosT + mdTbl.RefVdir * ((900 / scaler) * (EL_PRITERO.GPS)));
                    // Copies the title's vectors into new Vector3D values, so both labels share
                    // the same orientation.
                    ttP.TextDirection = new Vector3D(ttT.TextDirection.X, ttT.TextDirection.Y, ttT.TextDirection.Z);
                    ttP.UpDirection = new Vector3D(ttT.UpDirection.X, ttT.UpDirection.Y, ttT.UpDirection.Z);
                    ttT.Height = 600 / scaler * EL_PRITERO.GPS;
                    ttT.Foreground = new SolidColorBrush(Colors.Black);
                    ttT.FontWeight = FontWeights.Bold;
                    ttT.Background = new SolidColorBrush(Colors.LightGray);
                    ttT.Padding = new Thickness(0);
                    ttT.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttT);
                    ttP.Height = 600 / scaler * EL_PRITERO.GPS;
                    ttP.Foreground = new SolidColorBrush(Colors.Black);
                    ttP.FontWeight = FontWeights.Bold;
                    ttP.Background = new SolidColorBrush(Colors.LightGray);
                    ttP.Padding = new Thickness(0);
                    ttP.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttP);
                }
            }

            // This is a separate if, not an else, so it is checked regardless of the plan branch.
            if (optSectionView.IsChecked == true)
            {
                lINENO_3Ds = PlotTools.ReturnLINENO_3Ds_Section(SelsPDFs, vSection, level, mdTbl);
                foreach (var L in lINENO_3Ds)
                {
                    MainViewPort.Children.Add(L.T_V3D);
                }

                // The labels are made only for main (LongiBeam) members whose two end nodes both
                // lie inside the work box.
                if (SteelMember3Ds.Where(r => r.BeamType == BeamTypes.LongiBeam).Count() > 0)
                {
                    var SelBs = SteelMember3Ds.Where(r => r.BeamType == BeamTypes.LongiBeam && mdTbl.WorkVBox.IsIncludes(r.SteelNode1.CoordPoint) && mdTbl.WorkVBox.IsIncludes(r.SteelNode2.CoordPoint)).ToList();

                    foreach (var B in SelBs)
                    {
                        TextVisual3D tt = new TextVisual3D();
                        // The displayed elevation is BOS_EL plus 200 mm. For example, BOS_EL =
                        // 10000 in a millimetre model shows "EL: " with 10200.
                        tt.Text = "EL: " + (B.BOS_EL + 200.0 / scaler).ToDisplayCoord(EL_PRITERO.UNIT_L);
                        // Starts at the beam's PT1, steps 1000 back along RefVdir and lifts 100 in
                        // world Y. The text then reads along -RefVdir with world Y up, so it
                        // stands upright in the section plane.
                        Point3D cc = B.PT1 - 1000.0 / scaler * EL_PRITERO.GPS * mdTbl.RefVdir + 100.0 / scaler * EL_PRITERO.GPS * new Vector3D(0, 1, 0);
                        tt.TextDirection = -mdTbl.RefVdir;
                        tt.Position = cc;
                        tt.UpDirection = new Vector3D(0, 1, 0);
                        tt.Height = 300 / scaler * EL_PRITERO.GPS;
                        tt.Foreground = new SolidColorBrush(Colors.Black);
                        tt.FontWeight = FontWeights.Bold;
                        tt.Background = new SolidColorBrush(Colors.LightGray);
                        tt.Padding = new Thickness(0);
                        tt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        MainViewPort.Children.Add(tt);
                    }
                }

                TextVisual3D ttT = new TextVisual3D();
                ttT.Text = "MODULE: " + cmbPlotGroup.Text;

                Point3D CoosT = new Point3D();
                // Anchors the title 3000 left of the smallest PT1.X and 5000 above the largest
                // PT1.Y among longitudinal beams. If there are none, it uses columns. Z is the
                // midpoint of the section's two corner Z values times GPS. With neither member
                // type present, CoosT stays at the origin.
                if (SteelMember3Ds.Where(r => r.BeamType == BeamTypes.LongiBeam).Count() > 0)
                    CoosT = new Point3D(SteelMember3Ds.Where(r => r.BeamType == BeamTypes.LongiBeam).Select(r => r.PT1.X).Min() - 3000.0 / scaler * EL_PRITERO.GPS, SteelMember3Ds.Where(r => r.BeamType == BeamTypes.LongiBeam).Select(r => r.PT1.Y).Max() + 5000.0 / scaler * EL_PRITERO.GPS, (vSection.CoordPointA9.Z + vSection.CoordPointB9.Z) * 0.5 * EL_PRITERO.GPS);
                else if (SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).Count() > 0)
                    CoosT = new Point3D(SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.PT1.X).Min() - 3000.0 / scaler * EL_PRITERO.GPS, SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.PT1.Y).Max() + 5000.0 / scaler * EL_PRITERO.GPS, (vSection.CoordPointA9.Z + vSection.CoordPointB9.Z) * 0.5 * EL_PRITERO.GPS);
                // The condition is false only when X, Y and Z are all zero, so the title is
                // skipped when no anchor was computed. A computed anchor that lands exactly on the
                // origin is skipped as well.
                if ((!(CoosT.X == 0 && CoosT.Y == 0) || CoosT.Z != 0))
                {
                    ttT.Position = CoosT;


                    // The section view uses fixed world axes: the text runs along X with Y up.
                    ttT.TextDirection = new Vector3D(1, 0, 0);
                    ttT.UpDirection = new Vector3D(0, 1, 0);
                    ttT.Height = 600 / scaler * EL_PRITERO.GPS;
                    ttT.Foreground = new SolidColorBrush(Colors.Black);
                    ttT.FontWeight = FontWeights.Bold;
                    ttT.Background = new SolidColorBrush(Colors.LightGray);
                    ttT.Padding = new Thickness(0);
                    ttT.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttT);
                }



                TextVisual3D ttD = new TextVisual3D();

                // These are the NorthDir and MainDir fields, not mdTbl's values. Under "-X", north
                // is -X and east is -Z, so the coordinates are negated. Min/Max put the smaller
                // value first whichever corner holds it. For example, A.X = 5000 and B.X = 2000
                // give "NORTH: -5000 ~ -2000".
                if (NorthDir == "-X")
                {
                    if (MainDir == "X")
                        ttD.Text = "NORTH: " + (Math.Min(-vSection.CoordPointA.X, -vSection.CoordPointB.X)).ToDisplayCoord(EL_PRITERO.UNIT_L) + " ~ " + (Math.Max(-vSection.CoordPointA.X, -vSection.CoordPointB.X)).ToDisplayCoord(EL_PRITERO.UNIT_L);
                    else if (MainDir == "Z")
                        ttD.Text = "EAST: " + (Math.Min(-vSection.CoordPointA.Z, -vSection.CoordPointB.Z)).ToDisplayCoord(EL_PRITERO.UNIT_L) + " ~ " + (Math.Max(-vSection.CoordPointA.Z, -vSection.CoordPointB.Z)).ToDisplayCoord(EL_PRITERO.UNIT_L);
                    else
                        ttD.Text = "SKEWED ";
                }
                else
                {
                    // Any NorthDir other than "-X" is treated as north along -Z and east along +X.
                    // A MainDir that is neither "X" nor "Z" yields "SKEWED ".
                    if (MainDir == "Z")
                        ttD.Text = "NORTH: " + (Math.Min(-vSection.CoordPointA.Z, -vSection.CoordPointB.Z)).ToDisplayCoord(EL_PRITERO.UNIT_L) + " ~ " + (Math.Max(-vSection.CoordPointA.Z, -vSection.CoordPointB.Z)).ToDisplayCoord(EL_PRITERO.UNIT_L);
                    else if (MainDir == "X")
                        ttD.Text = "EAST: " + (Math.Min(vSection.CoordPointA.X, vSection.CoordPointB.X)).ToDisplayCoord(EL_PRITERO.UNIT_L) + " ~ " + (Math.Max(vSection.CoordPointA.X, vSection.CoordPointB.X)).ToDisplayCoord(EL_PRITERO.UNIT_L);
                    else
                        ttD.Text = "SKEWED ";
                }
                // Uses the same origin test as the title, so the range label only appears when the
                // title does.
                if ((!(CoosT.X == 0 && CoosT.Y == 0) || CoosT.Z != 0))
                {
                    // Placed 900 below the title in world Y, directly under it.
                    ttD.Position = new Point3D(CoosT.X, CoosT.Y - 900 / scaler * EL_PRITERO.GPS, CoosT.Z);

                    ttD.TextDirection = new Vector3D(1, 0, 0);
                    ttD.UpDirection = new Vector3D(0, 1, 0);
                    ttD.Height = 600 / scaler * EL_PRITERO.GPS;
                    ttD.Foreground = new SolidColorBrush(Colors.Black);
                    ttD.FontWeight = FontWeights.Bold;
                    ttD.Background = new SolidColorBrush(Colors.LightGray);
                    ttD.Padding = new Thickness(0);
                    ttD.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    MainViewPort.Children.Add(ttD);
                }
            }
        }
    }
}

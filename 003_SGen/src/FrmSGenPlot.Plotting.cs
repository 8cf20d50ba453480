/*
 * Builds and refreshes the plot window's 3D scene and keeps the main form's lists and equipment
 * inputs in step with it. ShowPlot_Update is the main path. It removes old visuals and has sGen_3D
 * reinitialize the plot data. It then recreates and shows piping elements, resets supports and
 * adds the window's own element and support visuals. After rebuilding the flow markers, it drops
 * equipment that has no matching reference row and rebinds the form's lists. The other helpers add
 * or remove visuals on MainViewPort, build green arrow or line geometry, and map a picked visual
 * back to its reference element or support.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using Forms = System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using CheckBox = System.Windows.Controls.CheckBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Orientation = System.Windows.Controls.Orientation;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using RalleTro;
using System.Windows.Shapes;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using Visibility = System.Windows.Visibility;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGenPlot.xaml
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// Adds the visual of each EL_3D whose EQ_NAME equals the equipment's name; nothing is
        /// removed first, so earlier visuals stay in the viewport.
        /// </summary>
        public void Show_Elements_For_Equipment(Equipment equipment)
        {
            foreach (EL_3D E in sGen_3D.EL_3Ds.Where(r => r.EQ_NAME == equipment.EQ_NAME))
            {
                MainViewPort.Children.Add(E.V3D);
            }
        }       
        public void ShowPlot()
        {
            // Calls the click handlers directly with null sender and event args, so the working
            // and reference layers follow the current checkbox states without a user click.
            chkShowWorking_Click(null, null);
            chkShowReference_Click(null, null);
            // The view-coordinate checkbox is disabled only in Segment_Cut_Section mode and
            // enabled in every other mode.
            if (frmSGen.SGenRunMode == SGenRunModes.Segment_Cut_Section) { chkViewCoord.IsEnabled = false;} else {chkViewCoord.IsEnabled = true;}
            List<CII_COOR_TBL > CII_COOR_TBLs = sGen_3D.CII_COOR_TBLs;
            List<REF_NODEMAPP_TBL> REF_NODEMAPP_TBLs = sGen_3D.REF_NODEMAPP_TBLs;
            if (sGen_CII != null)
            {
                List<CII_COOR_TBL> CII_COOR_TBLs_CII = sGen_CII.CII_COOR_TBLs;
                List<REF_NODEMAPP_TBL> REF_NODEMAPP_TBLs_CII = sGen_CII.REF_NODEMAPP_TBLs;
            }
        }

    public void ShowPlot_Update()
        {
            // Old reference (V3D) and model (L3D) visuals are removed while these lists still hold
            // them, before Plot_Initialize rebuilds the plot data.
            if (sGen_CII != null)
            {
                foreach (EL_PRITERO E in sGen_CII.EL_3DMs) { MainViewPort.Children.Remove(E.V3D); }
                foreach (SUPP_PRITERO S in sGen_CII.SUPP_3DMs) { foreach (var v3D in S.V3Ds) { MainViewPort.Children.Remove(v3D); } }
            }
            if (frmSGen.sGenM != null)
            {
                foreach (EL_PRITERO E in frmSGen.sGenM.EL_3DMs) { MainViewPort.Children.Remove(E.L3D); }
                foreach (SUPP_PRITERO S in frmSGen.sGenM.SUPP_3DMs) { foreach (var v3D in S.L3Ds) { MainViewPort.Children.Remove(v3D); } }
            }

            sGen_3D.Plot_Initialize(frmSGen.SGenRunMode);

            frmSGen.UpdateStressSketch(sGen_3D.REF_FILES_TBLs, frmSGen.Config_SGen.DFOLDER, sGen_3D);

            // Removes the visuals of elements that belong to no equipment (EQ_NAME null) before
            // the piping elements are recreated.
            foreach (EL_3D E in sGen_3D.EL_3Ds.Where(r => r.EQ_NAME == null))
            { MainViewPort.Children.Remove(E.V3D); }

            // Left outer join keeping only reference-available elements that no EL_3D points to
            // through EL_TBL; e.g. two such unmatched elements both on segment 3 yield the single
            // value [3] after Distinct.
            var Eqn_Nodes = (from r1 in sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL)
                            join r2 in sGen_3D.EL_3Ds
                            on r1 equals r2.EL_TBL into r2D
                            from r2 in r2D.DefaultIfEmpty()
                            where r2 == null
                            select r1.EL_REF_SEGNO).Distinct().ToList();

            // Piping elements are created here, so the show call below passes isToReCreate false
            // to avoid building them a second time.
            sGen_3D.Create_Elements3D_For_Piping(frmSGen.SGenRunMode);
            Show_Elements_SGen3D(frmSGen.SGenRunMode, isToReCreate: false, isShow: true);

            sGen_3D.ResetSupport(this);

            // These are the window's own EL_3DMs and SUPP_3DMs, not the sGen_CII lists whose
            // visuals were removed above.
            foreach (EL_PRITERO E in EL_3DMs) { MainViewPort.Children.Add(E.V3D); }

            foreach (SUPP_PRITERO S in SUPP_3DMs) { foreach (var v3D in S.V3Ds) { MainViewPort.Children.Add(v3D); } }

            Show_Flows();

            // Left outer join giving the names of equipment whose EQ_TBL has no equal row in
            // REF_EQ_TBLs; e.g. E1 matched and E2 unmatched gives [E2], and E2's nozzles and E2
            // itself are then removed.
            var runlist1 = (from r1 in sGen_3D.Equipments
                            join r2 in sGen_3D.REF_EQ_TBLs
                            on r1.EQ_TBL equals r2 into r2D
                            from r2 in r2D.DefaultIfEmpty()
                            where r2 == null
                            select r1.EQ_NAME).Distinct().ToList();

            if (runlist1.Count() > 0)
            {
                sGen_3D.Nozzles.RemoveAll(r => runlist1.Contains(r.NOZ_EQ_NAME));
                sGen_3D.Equipments.RemoveAll(r => runlist1.Contains(r.EQ_NAME));
                // The list is changed in place and a List<T> raises no change notification, so the
                // bound list box is refreshed by hand.
                frmSGen.lstEquipment.Items.Refresh();
            }


            if (sGen_3D.Equipments.Count == 0)
            {
                // isbyUser stays false while every equipment input is disabled and emptied, then
                // is set true again once clearing is done.
                frmSGen.isbyUser = false;
                frmSGen.lstNozzle.ItemsSource = null;
                frmSGen.cmdEqRemove.IsEnabled = false;

                frmSGen.cmbEQ_TYPE.IsEnabled = false; frmSGen.cmbEQ_TYPE.SelectedIndex = -1;
                frmSGen.cmbEQ_DIR.IsEnabled = false; frmSGen.cmbEQ_DIR.SelectedIndex = -1;
                frmSGen.cmbEQ_LINENO.IsEnabled = false; frmSGen.cmbEQ_LINENO.SelectedIndex = -1;
                frmSGen.txtEQ_OD.IsEnabled = false; frmSGen.txtEQ_OD.Text = "";
                frmSGen.txtEQ_THK.IsEnabled = false; frmSGen.txtEQ_THK.Text = "";

                frmSGen.txtEQ_Geo1.IsEnabled = false; frmSGen.txtEQ_Geo1.Text = "";
                frmSGen.txtEQ_Geo2.IsEnabled = false; frmSGen.txtEQ_Geo2.Text = "";
                frmSGen.txtEQ_Geo3.IsEnabled = false; frmSGen.txtEQ_Geo3.Text = "";
                frmSGen.txtEQ_Geo4.IsEnabled = false; frmSGen.txtEQ_Geo4.Text = "";
                frmSGen.txtEQ_Geo5.IsEnabled = false; frmSGen.txtEQ_Geo5.Text = "";

                frmSGen.optAtFlange.IsEnabled = false;
                frmSGen.optAtWelding.IsEnabled = false;

                frmSGen.txtEQ_NOZ_L.IsEnabled = false; frmSGen.txtEQ_NOZ_L.Text = "";
                frmSGen.txtEQ_NOZ_OD.IsEnabled = false; frmSGen.txtEQ_NOZ_OD.Text = "";
                frmSGen.txtEQ_NOZ_THK.IsEnabled = false; frmSGen.txtEQ_NOZ_THK.Text = "";
                frmSGen.txtEQ_OD2.IsEnabled = false; frmSGen.txtEQ_OD2.Text = "";
                frmSGen.txtEQ_THK2.IsEnabled = false; frmSGen.txtEQ_THK2.Text = "";
                frmSGen.txtDX.IsEnabled = false; frmSGen.txtDX.Text = "";
                frmSGen.txtDY.IsEnabled = false; frmSGen.txtDY.Text = "";
                frmSGen.txtDZ.IsEnabled = false; frmSGen.txtDZ.Text = "";

                frmSGen.isbyUser = true;

            }
            else { frmSGen.lstEquipment.SelectedIndex = 0; }

            if (sGen_3D.IsElementsAddedorRemoved || sGen_3D.IsDummytChanged)
            {
                // The camera is zoomed to fit only when elements were added or removed or dummies
                // changed; otherwise the user's view is kept.
                ZoomAll(1);
            }
            // ItemsSource is set to null before each new query is bound, so the list rebinds to
            // fresh data; Group-Equipment is excluded from the group list.
            frmSGen.lstGRP.ItemsSource = null;
            frmSGen.lstGRP.ItemsSource = sGen_3D.SegGroups.Where(r => r.IsValid && r.Group_Name != "Group-Equipment").OrderBy(r => r.SORT);

            frmSGen.lstSEGM.ItemsSource = null;
            // Only valid segments of type 0, 1 or 2 are listed, in SORT order.
            frmSGen.lstSEGM.ItemsSource = sGen_3D.Segments.Where(r => r.IsValid && (r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1 || r.SEGM_TYPE == 2)).OrderBy(r => r.SORT);

            frmSGen.lstLINE.ItemsSource = null;
            frmSGen.lstLINE.ItemsSource = sGen_3D.SegLines.OrderBy(r => r.SORT);

            // The file list is rebuilt only outside Segment_Cut_Section mode; IsChecked.Value
            // throws if the sort checkbox is in its indeterminate (null) state.
            if (frmSGen.SGenRunMode != SGenRunModes.Segment_Cut_Section)
            {
                frmSGen.lstFILE.ItemsSource = null;                
                frmSGen.UpdateFileSort(frmSGen.chkSortperNode.IsChecked.Value);
                frmSGen.lstFILE.ItemsSource = sGen_3D.REF_FILES_TBLs.OrderBy(r => r.SORT);
            } 
            frmSGen.lstEL.ItemsSource = null;
             frmSGen.lstEL.ItemsSource = sGen_3D.EL_3Ds.Where(r =>r.IsValid ).OrderBy(r => r.SORT);
        }
        /// <summary>
        /// Current support visuals are always removed first. isToReCreate empties SUPP_3Ds, and
        /// with isShow the supports are regenerated only when the list is empty, then added. With
        /// isShow false the supports stay off the viewport.
        /// </summary>
        public void Show_Supports_SGen3D(SGenRunModes sGenRunMode, bool isToReCreate, bool isShow)
        {
            foreach (SUPP_3D S in SUPP_3Ds)
            { foreach(var v3D in S.V3Ds)
                { MainViewPort.Children.Remove(v3D); }
            }
            if (isToReCreate) { SUPP_3Ds.Clear(); }
            if (isShow)
            {
                if (SUPP_3Ds.Count() == 0)
                {
                    sGen_3D.Create_Supports3D(frmSGen.SGenRunMode);
                }
                foreach (SUPP_3D S in SUPP_3Ds)
                {
                    foreach (var v3D in S.V3Ds)
                    { MainViewPort.Children.Add(v3D); }
                }
            }
        }
        public void Show_Flows()
        {
                // Start and end flow visuals of the previous build are taken off the viewport
                // before the list is cleared, so none are left behind.
                foreach (FLOW_3D F in sGen_3D.FLOW_3Ds)
                {
                    foreach (MeshElement3D v3D in F.V3Ds_S)
                    { MainViewPort.Children.Remove(v3D); }
                    foreach (MeshElement3D v3D in F.V3Ds_E)
                    { MainViewPort.Children.Remove(v3D); }
                }

            sGen_3D.FLOW_3Ds.Clear();

            foreach (var segFlow in sGen_3D.Segments)
            {
                // One FLOW_3D is made per segment, invalid segments included; the segment's
                // IsValid is copied onto it.
                sGen_3D.FLOW_3Ds.Add(new FLOW_3D(sGen_3D));
                var lastFlowM = sGen_3D.FLOW_3Ds.Last();
                lastFlowM.SEGM_ID = segFlow.SEGM_ID;
                lastFlowM.AddV3D(segFlow);
                lastFlowM.IsValid = segFlow.IsValid;
                foreach (MeshElement3D v3D in lastFlowM.V3Ds_S)
                { MainViewPort.Children.Add(v3D); }
                foreach (MeshElement3D v3D in lastFlowM.V3Ds_E)
                { MainViewPort.Children.Add(v3D); }
            }
            // Every flow marker starts hidden after the rebuild, with both start and end
            // visibility off.
            foreach (var F in sGen_3D.FLOW_3Ds)
            {
                F.IsVisible_S = false;
                F.IsVisible_E = false;
            }
        }

        /// <summary>
        /// Builds a green arrow ending at PT1: the cone has its origin at PT1 - d2·V1 and a height
        /// of |V2| along V2, so its tip lands on PT1 for any length of V1. For oD 10, scale 1 and
        /// unit V1: d1 = d2 = 10, cone base radius 3.5, fixed top radius 0.1, shaft from PT1 -
        /// 20·V1 to the cone origin with diameter 2. Both parts are new objects written back
        /// through ref.
        /// </summary>
        private void Draw_Arror(Point3D PT1, Vector3D V1, double oD, double sCale, 
                    ref PipeVisual3D part1, ref TruncatedConeVisual3D part2)
        {
            double d1 = (1.0 * oD) * sCale;
            double d2 = (1.0 * oD) * sCale;

            part1 = new PipeVisual3D();
            part2 = new TruncatedConeVisual3D();

            part2.BaseRadius = 0.35 * oD * sCale;
            part2.TopRadius = 0.1;
            part2.Fill = System.Windows.Media.Brushes.Green;
            part2.Origin = new System.Windows.Media.Media3D.Point3D(PT1.X - d2 * V1.X, PT1.Y - d2 * V1.Y, PT1.Z - d2 * V1.Z);
            System.Windows.Media.Media3D.Vector3D V2 = new System.Windows.Media.Media3D.Vector3D(d2 * V1.X, d2 * V1.Y, d2 * V1.Z);
            part2.Height = V2.Length;
            part2.Normal = V2;

            part1.Point1 = new System.Windows.Media.Media3D.Point3D(PT1.X - (d1 + d2) * V1.X, PT1.Y - (d1 + d2) * V1.Y, PT1.Z - (d1 + d2) * V1.Z);
            part1.Point2 = part2.Origin;
            part1.Fill = System.Windows.Media.Brushes.Green;
            part1.Diameter = 0.2 * oD * sCale;
        }
        /// <summary>
        /// Sets the given pipe's ends and style instead of creating a new one; e.g. oD 10, scale 1
        /// gives diameter 1, half the arrow shaft.
        /// </summary>
        private void Draw_LLine(Point3D PT1, Point3D PT2, double oD, double sCale, PipeVisual3D part1)
        {
            part1.Point1 = PT1;
            part1.Point2 = PT2;
            part1.Fill = System.Windows.Media.Brushes.Green;
            part1.Diameter = 0.1 * oD * sCale;
        }
        /// <summary>
        /// Returns true with the matching reference element or support in the out value. Both out
        /// values are null when it returns false.
        /// </summary>
        private bool IsReferenceSelected(MeshElement3D result, out EL_PRITERO _eL_PRITERO, out SUPP_PRITERO _sUPP_PRITERO)
        {
            _eL_PRITERO = null; _sUPP_PRITERO = null;
            if (frmSGen.sGen_CII != null)
            {
                // Supports are searched only when the reference element list is non-empty, and
                // only after no element visual matched.
                if (frmSGen.sGen_CII.EL_3DMs.Count > 0)
                {
                    foreach (EL_PRITERO E in frmSGen.sGen_CII.EL_3DMs)
                    { if (E.V3D == result) { _eL_PRITERO = E; return true; } }
                    // GetType() is compared exactly, so a visual of a type derived from
                    // MeshSupport3D is not matched as a support.
                    if (result.GetType() == typeof(MeshSupport3D))
                    {
                        foreach (SUPP_PRITERO S in frmSGen.sGen_CII.SUPP_3DMs)
                        {
                            foreach (var v3D in S.V3Ds)
                            { if (v3D == (MeshSupport3D)result) { _sUPP_PRITERO = S; return true; } }
                        }
                    }
                }
            }

            return false;
        }
    }
}

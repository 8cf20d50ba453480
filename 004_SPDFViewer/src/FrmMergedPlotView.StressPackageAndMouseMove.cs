/*
 * Handles several events of the merged plot window. The transparency slider moves element visuals,
 * and sometimes load visuals, into SortViewPort. A menu command copies sPDF files into a chosen
 * folder with OLD and NEW subfolders. Mouse moves over MainViewPort either drag the text held in
 * Tools.TEXT_RELO_TBL.SelectedText, drawing a leader line and moving a displacement arrow, or
 * hit-test text under the cursor for hover highlighting. Other handlers set the rotation center
 * from the selection and toggle beam labels. The drag branch needs SelectedText to be non-null
 * while the left button is held, and each hover pass with the button up sets SelectedText to null.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Extensions = RalleTro.Extensions;
using Steel = RalleTro.Steel;
using Tools = RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Stores the slider value in ViewOptions and reapplies it to every element visual. Each
        /// visual is removed from every container before it is added to SortViewPort, because a WPF
        /// Visual3D can have only one parent and adding it a second time would throw.
        /// </summary>
        public void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ViewOptions.Transparency = sldTransparency.Value;

            // In structural zone mode the visual is also taken out of cutGroup, so after this pass
            // the elements sit in SortViewPort, outside the cutting group.
            if (sPDFReviewMode==sPDFReviewModes.StructuralZone)
            {
                foreach (Tools.EL_PRITERO eL_PRITERO in EL_3DMs)
                {
                    cutGroup.Children.Remove(eL_PRITERO.V3D);
                    SortViewPort.Children.Remove(eL_PRITERO.V3D);
                    MainViewPort.Children.Remove(eL_PRITERO.V3D);

                    eL_PRITERO.Transparency = ViewOptions.Transparency;

                    SortViewPort.Children.Add(eL_PRITERO.V3D);
                }
            }
            else
            {
                foreach (Tools.EL_PRITERO eL_PRITERO in EL_3DMs)
                {
                    eL_PRITERO.Transparency = ViewOptions.Transparency;

                    MainViewPort.Children.Remove(eL_PRITERO.V3D);
                    SortViewPort.Children.Remove(eL_PRITERO.V3D);
                    SortViewPort.Children.Add(eL_PRITERO.V3D);
                }

                // Load text visuals are moved to SortViewPort only when loads are shown; they get
                // no transparency value here.
                if (viewOptions.IsShowLoad)
                {
                    foreach (Tools.SLOADS_3D sLOAD_3D in sLOADS_3Ds)
                    {
                        MainViewPort.Children.Remove(sLOAD_3D.T_V3D);
                        SortViewPort.Children.Remove(sLOAD_3D.T_V3D);
                        SortViewPort.Children.Add(sLOAD_3D.T_V3D);
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Picks the first cutting plane whose normal has Y exactly -1; if there is none,
            // FirstOrDefault gives null and the click does nothing.
            Plane3D trnasparent_Plane = cutGroup.CuttingPlanes.Where(r=>r.Normal.Y==-1).FirstOrDefault();
            if (trnasparent_Plane != null)
            {
                // Each click moves the plane down Y by 1000 * EL_PRITERO.GPS. For example, with GPS =
                // 0.001 the step is 1 unit.
                trnasparent_Plane.Position = new Point3D(trnasparent_Plane.Position.X, trnasparent_Plane.Position.Y - (1000 * EL_PRITERO.GPS), trnasparent_Plane.Position.Z);
            }
        }

        private void chkShowCutPlanes_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A null IsChecked counts as false. Selected members keep their current fill, so the
        /// selection highlight is not overwritten; unselected members are refilled with DColor
        /// after IsTransparent changes.
        /// </summary>
        private void chkBeamTransparency_Click(object sender, RoutedEventArgs e)
        {
            foreach (Steel.SteelMember3D s3D in SteelMember3Ds)
            {
                s3D.IsTransparent = chkBeamTransparency.IsChecked.GetValueOrDefault();
                if (!s3D.IsSelected)
                {
                    s3D.V3D.Fill = s3D.DColor;
                }
            }
        }

        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the image toggles the Smart ISO menu item and then runs its handler
            // directly with null sender and args.
            mnuSmartISO.IsChecked = !mnuSmartISO.IsChecked;
            mnuSmartISO_Click(null, null);
        }

        private void mnuCopyStressPkg_Click(object sender, RoutedEventArgs e)
        {
            // A plot group must be chosen first; the warning text follows the current review mode.
            if (cmbPlotGroup.SelectedItem == null)
            {
                MessageBox.Show(sPDFReviewMode==sPDFReviewModes.StressSystem? "Select stress system first.":"Select Structural Zone first.", "Waring", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            // The selected item's text serves as the stress file ID in the OLD and NEW filters
            // below, in both review modes.
            string StressSystem = cmbPlotGroup.SelectedItem.ToString();

            string path= "";
            // The last used package folder is read from configuration and saved back after a
            // successful copy.
            frmSPDFViewer.ConfigRead("FOLDER_PKG", ref path);

            CommonOpenFileDialog dlg = new CommonOpenFileDialog();
            if (sPDFReviewMode == sPDFReviewModes.StressSystem)
            {
                dlg.Title = "Select a Folder to Save a Selected Package (" + StressSystem + ").";
            }
            else
            {
                dlg.Title = "Select a Folder to Save sPDFs for (" + this.moduleDefineTable.Name + ").";
            }
           
            dlg.IsFolderPicker = true;
            dlg.InitialDirectory = path.ReturnDefaultFolderifNotExists();
            dlg.AddToMostRecentlyUsedList = false;
            dlg.AllowNonFileSystemItems = false;
            dlg.DefaultDirectory = path;
            dlg.EnsureFileExists = true;
            dlg.EnsurePathExists = true;
            dlg.EnsureReadOnly = false;
            dlg.EnsureValidNames = true;
            dlg.Multiselect = false;
            dlg.ShowPlacesList = true;
            // If the dialog is cancelled, nothing is copied and the configuration is left
            // unchanged.
            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // With IsFolderPicker set, FileName holds the chosen folder.
                path = dlg.FileName;
                int N = 0;
                List<SPDF> sPDF_tobe_saveds=new List<SPDF> ();

                // Stress system mode copies the latest stressed sPDFs of that stress file ID.
                // Structural zone mode copies SelsPDFs as they are.
                if (sPDFReviewMode==sPDFReviewModes.StressSystem)
                {
                    sPDF_tobe_saveds = sPDFs.Where(r => r.StressFileID == StressSystem && r.IsLatest && r.IsStressed).ToList();
                }
                else
                {
                    sPDF_tobe_saveds=this.SelsPDFs ;
                }

                foreach (SPDF sp in sPDF_tobe_saveds)
                {
                    N++;
                    // Existing files with the same name are overwritten. File.Copy exceptions,
                    // such as a missing source, are not caught here.
                    File.Copy(sp.Path_sPDF, Path.Combine(path, sp.Name_sPDF), true);
                }


                // OLD holds the non-latest sPDFs of the stress file ID. The folder is created even
                // when nothing is copied into it.
                string OldPath = Path.Combine(path, "OLD");
                if (!Directory.Exists(OldPath)) Directory.CreateDirectory(OldPath);
                foreach (SPDF sp in sPDFs.Where(r => r.StressFileID == StressSystem && r.IsLatest == false))
                {
                    N++;
                    File.Copy(sp.Path_sPDF, Path.Combine(OldPath, sp.Name_sPDF), true);
                }


                // NEW holds the latest sPDFs that are not yet stressed. N counts files from all
                // three copy loops, so the message reports the total.
                string newPath = Path.Combine(path, "NEW");
                if (!Directory.Exists(newPath)) Directory.CreateDirectory(newPath);
                foreach (SPDF sp in sPDFs.Where(r => r.StressFileID == StressSystem && r.IsLatest == true && r.IsStressed == false))
                {
                    N++;
                    File.Copy(sp.Path_sPDF, Path.Combine(newPath, sp.Name_sPDF), true);
                }
                frmSPDFViewer.ConfigSave("FOLDER_PKG", path);

                string Msg = string.Format("Total {0} files of [{1}] have been copied to [{2}] including New & Old sPDFs.", N, this.sPDFReviewMode == sPDFReviewModes.StressSystem? StressSystem:this.moduleDefineTable.Name, path);
                Msg += "Do you want to open File Explore to see them?";
                
                var result = MessageBox.Show(Msg, "Information", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.OK)
                {
                    // The folder path is quoted so a path with spaces reaches Explorer as one
                    // argument.
                    System.Diagnostics.Process.Start("explorer.exe", "\"" + path + "\"");
                }
            }
        }
        /// <summary>
        /// Sets the copy command's header from the review mode each time the submenu opens; the
        /// underscore marks the access key.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (this.sPDFReviewMode == sPDFReviewModes.StressSystem)
            {
                mnuCopyStressPkg.Header = "_Copy sPDFs of Selected Stress Package";
            }
            else
            {
                mnuCopyStressPkg.Header = "_Copy sPDFs of Selected Structural Zone";
            }
        }
        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag branch runs only while the left button is held and a text is selected.
            if (e.LeftButton == MouseButtonState.Pressed && Tools.TEXT_RELO_TBL.SelectedText != null)
            {
                Point position = Mouse.GetPosition(this.MainViewPort);
                // The cursor ray is intersected with the plane through the text's Position with
                // normal Vn. If there is no intersection, GetNearbyPoint3DPerPoint2D supplies a
                // point; if that also fails, this move is ignored.
                var ray = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, position);
                if (!ray.PlaneIntersection(Tools.TEXT_RELO_TBL.SelectedText.Position, Tools.TEXT_RELO_TBL.SelectedText.Vn, out Point3D newpoint))
                {
                    Point point_n = e.GetPosition(MainViewPort);
                    if (!Tools.TEXT_RELO_TBL.SelectedText.GetNearbyPoint3DPerPoint2D(MainViewPort.Viewport, point_n, ref newpoint))
                    {
                        return;
                    }
                }

                // A leader line is shown only when the text is more than a quarter of its height
                // from its original position. For example, with Height 40 the limit is 10, so a
                // drag of 8 removes any leader line.
                if (Point3D.Subtract(Tools.TEXT_RELO_TBL.SelectedText.PositionOrg, newpoint).Length > Tools.TEXT_RELO_TBL.SelectedText.Height * 0.25)
                {
                    // An existing leader line is reused; it is first removed so it is added only
                    // once below.
                    if (Tools.TEXT_RELO_TBL.SelectedText.LeaderLine == null)
                    {
                        Tools.TEXT_RELO_TBL.SelectedText.LeaderLine = new PipeVisual3D();
                    }
                    else
                    {
                        MainViewPort.Children.Remove(Tools.TEXT_RELO_TBL.SelectedText.LeaderLine);
                    }
                    Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Point1 = new Point3D(Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.X, Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.Y, Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                    Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(newpoint.X, newpoint.Y, newpoint.Z);
                    Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Diameter = TextVisual3D_JS.LeaderLineDia;
                    Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Fill = System.Windows.Media.Brushes.Red;



                    // v runs from the original position to the new point. A negative dot product
                    // with TextDirection means the text was dragged against its reading direction.
                    // For example, with origin x=0, direction (1,0,0), Width 30 and a drag to
                    // x=-50, the dot product is -50. Position becomes x=-20, the direction flips
                    // to (-1,0,0), and the leader line ends at the shifted position. Displacement
                    // texts are never flipped.
                    Vector3D v = new Vector3D(newpoint.X - Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.X, newpoint.Y - Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.Y, newpoint.Z - Tools.TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                    if (Vector3D.DotProduct(Tools.TEXT_RELO_TBL.SelectedText.TextDirection, v) < 0 && Tools.TEXT_RELO_TBL.SelectedText.Text_3D_Type!=Text_3D_Types.DISPL_3D)
                    {
                        Tools.TEXT_RELO_TBL.SelectedText.Position = Point3D.Add(new Point3D(newpoint.X, newpoint.Y, newpoint.Z), Tools.TEXT_RELO_TBL.SelectedText.Width * Tools.TEXT_RELO_TBL.SelectedText.TextDirection);
                        newpoint = Tools.TEXT_RELO_TBL.SelectedText.Position;
                        Tools.TEXT_RELO_TBL.SelectedText.TextDirection = new Vector3D(-Tools.TEXT_RELO_TBL.SelectedText.TextDirection.X, -Tools.TEXT_RELO_TBL.SelectedText.TextDirection.Y, -Tools.TEXT_RELO_TBL.SelectedText.TextDirection.Z);

                        Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(Tools.TEXT_RELO_TBL.SelectedText.Position.X, Tools.TEXT_RELO_TBL.SelectedText.Position.Y, Tools.TEXT_RELO_TBL.SelectedText.Position.Z);
                    }

                    // Any exception from adding the leader line is swallowed, so the drag carries
                    // on without it.
                    try
                    {
                        MainViewPort.Children.Add(Tools.TEXT_RELO_TBL.SelectedText.LeaderLine);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // Back within the threshold, the leader line is removed and cleared, so the
                    // next drag past the limit creates a new one.
                    if (Tools.TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(Tools.TEXT_RELO_TBL.SelectedText.LeaderLine);
                        Tools.TEXT_RELO_TBL.SelectedText.LeaderLine = null;
                    }
                }
                // newpoint may hold the flipped position set above.
                Tools.TEXT_RELO_TBL.SelectedText.Position = newpoint;

                // A displacement text is matched to the arrow at the same index in V3Ds as the
                // text in T_V3Ds. The cast throws if that visual is not a MeshArrow3D. The outer
                // break stops the search at the first match.
                if (Tools.TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.DISPL_3D)
                {
                    Tools.MeshArrow3D m = null;
                    foreach (var d in this.dISPL_3Ds)
                    {
                        foreach (var t in d.T_V3Ds)
                        {
                            if (t == Tools.TEXT_RELO_TBL.SelectedText)
                            {
                                m = (Tools.MeshArrow3D)d.V3Ds[d.T_V3Ds.IndexOf(t)];
                                break;
                            }

                        }
                        if (m != null)
                        {
                            break;
                        }
                    }
                    if (m != null)
                    {
                        // The arrow keeps its vector but moves so its tip sits at the text. For
                        // example, an arrow from (0,0,0) to (0,10,0) with the text at (5,5,0)
                        // becomes (5,-5,0) to (5,5,0). Any leader line is then redirected to the
                        // arrow's tail.
                        var v = m.Point2-m.Point1;
                        m.Point2 = new Point3D(Tools.TEXT_RELO_TBL.SelectedText.Position.X, Tools.TEXT_RELO_TBL.SelectedText.Position.Y, Tools.TEXT_RELO_TBL.SelectedText.Position.Z);
                        m.Point1 = new Point3D(Tools.TEXT_RELO_TBL.SelectedText.Position.X- v.X, Tools.TEXT_RELO_TBL.SelectedText.Position.Y- v.Y, Tools.TEXT_RELO_TBL.SelectedText.Position.Z - v.Z);
                        if (Tools.TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                        {
                            Tools.TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(m.Point1.X, m.Point1.Y, m.Point1.Z);
                        }
                    }
                }

            }
            else if( e.LeftButton != MouseButtonState.Pressed && !cmforMainViewPort.IsVisible)
            {
                // The hover branch runs only with the button up and the viewport context menu
                // hidden, and it clears any drag selection. GetTV_3D hit-tests texts from the
                // listed collections at the cursor.
                bool bFound = false;
                Tools.TEXT_RELO_TBL.SelectedText = null;

                Extensions.TextVisual3D_JS t_v3D = null;
                Point position = e.GetPosition(this.MainViewPort);
                Tools.TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, position, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, dIM_3Ds, null, dISPL_3Ds, out t_v3D);
                if (t_v3D != null)
                {
                    bFound = true;
                    // The previous hover text is deselected before the new one is marked, so only
                    // one stays highlighted. When nothing is hit, the old highlight is cleared.
                    if (Tools.TEXT_RELO_TBL.MouseOverText != null) Tools.TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    Tools.TEXT_RELO_TBL.MouseOverText = t_v3D;
                    Tools.TEXT_RELO_TBL.MouseOverText.IsSelected = true;
                }


                if (!bFound && Tools.TEXT_RELO_TBL.MouseOverText != null)
                {
                    Tools.TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    Tools.TEXT_RELO_TBL.MouseOverText = null;
                }

            }             


        }

        /// <summary>
        /// Collects both end points of each selected element and the point of each selected
        /// support.
        /// </summary>
        private void cmforMainViewPort_SetRotationCenter_Click(object sender, RoutedEventArgs e)
        {
            List<Point3D> ppts = new List<Point3D>();
            foreach (var item in this.EL_3DMs.Where(r => r.IsSelected))
            {
                ppts.Add(item.PT_FROM);
                ppts.Add(item.PT_TO);
            }

            foreach (var item in this.SUPP_3DMs.Where(r => r.IsSelected))
            {
                ppts.Add(item.PT0);
            }

            if (ppts.Count() >0)
            {
                // The center is the midpoint of the bounding box of the collected points; for
                // example, x values 0, 4 and 10 give x = 5.
                Point3D rotationcentr = new Point3D(0.5 * (ppts.Min(r => r.X) + ppts.Max(r => r.X)), 0.5 * (ppts.Min(r => r.Y) + ppts.Max(r => r.Y)), 0.5 * (ppts.Min(r => r.Z) + ppts.Max(r => r.Z)));
                RalleTro.PlotTools.SetRotationCenter(rotationcentr, MainViewPort);
            }
            else
            {
                MessageBox.Show("Select any element or support.\r\nThen, try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Only members with a non-zero ID, a text visual, a visible body and a type other than TBD
        /// or Bracing are changed. Checking shows each member's Name and unchecking sets empty
        /// text. Members hidden at that moment keep their previous text.
        /// </summary>
        private void chkViewBeamID_Click(object sender, RoutedEventArgs e)
        {
            if (chkViewBeamID.IsChecked.GetValueOrDefault())
            {
                foreach (var p in SteelMember3Ds.Where(r => r.ID != 0 && r.T_V3D != null && r.V3D.Visible && r.BeamType != BeamTypes.TBD && r.BeamType != BeamTypes.Bracing))
                {
                    p.T_V3D.Text = p.Name;
                }
            }
            else
            {
                foreach (var p in SteelMember3Ds.Where(r => r.ID != 0 && r.T_V3D != null && r.V3D.Visible && r.BeamType != BeamTypes.TBD && r.BeamType != BeamTypes.Bracing))
                {
                    p.T_V3D.Text = "";
                }
            }
        }
    }
}

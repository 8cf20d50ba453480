/*
 * Drives the view side of a WPF 3D tower viewer window: check boxes, sliders and commands change
 * shared view flags and scale factors and then rebuild or re-add visuals in MainViewPort and
 * SortViewPort. Right-button drags use two timestamps, mouseclickstartTime and cmfrozenbyTime, so
 * the viewport context menu stays shut after a drag. Left-button drags move a 3D text label across
 * a plane and keep a red leader line, and for displacement labels their arrow, in step with it.
 * Other handlers set the rotation center from selected items, copy the latest sPDF files into a
 * folder package, and append a tower model from a report file.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMangeTower.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmMangeTower : Window
    {

        /// <summary>
        /// Mirrors one check box into six context-menu items, six main-menu items and six view
        /// flags, then redraws. GetValueOrDefault turns an indeterminate (null) state into false.
        /// The NozzleSPad items are paired with IsShowAnnotation.
        /// </summary>
        private void chkViewSDisplay_Click(object sender, RoutedEventArgs e)
        {
            bool chck = chkViewSDisplay.IsChecked.GetValueOrDefault();
            this.cmforMainViewPort_Smart_Column.IsChecked = chck;
            this.cmforMainViewPort_Smart_Dim.IsChecked = chck;
            this.cmforMainViewPort_Smart_Displ.IsChecked = chck;
            this.cmforMainViewPort_Smart_Load.IsChecked = chck;
            this.cmforMainViewPort_Smart_Node.IsChecked = chck;
            this.cmforMainViewPort_Smart_NozzleSPad.IsChecked = chck;

            this.mnuViewOption_Smart_Column.IsChecked = chck;
            this.mnuViewOption_Smart_Dim.IsChecked = chck;
            this.mnuViewOption_Smart_Displ.IsChecked = chck;
            this.mnuViewOption_Smart_Load.IsChecked = chck;
            this.mnuViewOption_Smart_Node.IsChecked = chck;
            this.mnuViewOption_Smart_NozzleSPad.IsChecked = chck;

            viewOptions.IsShowColumn = chck;
            viewOptions.IsShowDim = chck;
            viewOptions.IsShowDispl = chck;
            viewOptions.IsShowLoad = chck;
            viewOptions.IsShowNode = chck;
            viewOptions.IsShowAnnotation = chck;

            // The handler is reused as a redraw routine and is called here with null sender and
            // arguments.
            SmartViewOption_Click(null , null);
          
        }




        /// <summary>
        /// Values up to 1 are used as they are; above 1 the factor rises five times faster, and
        /// both pieces give 1 at a value of 1. Example: a slider value of 1.4 gives 1 + 0.4 * 5 =
        /// 3.0. Smart labels, coordinates and dimensions are all redrawn because each of them uses
        /// this text scale.
        /// </summary>
        private void sldText_ValueChanged(object sender , RoutedPropertyChangedEventArgs<double> e)
        {
            if (sldText.Value <= 1)
                ViewOptions.TxtGPS = sldText.Value;
            else
            {
                ViewOptions.TxtGPS = 1 + (sldText.Value - 1) * 5;
            }

            SmartViewOption_Click(null , null);
            ChkViewCoord_Click(null , null);

            Show_Dim();
        }

        /// <summary>
        /// Uses the same mapping as the text slider; for example, 2 gives 1 + 1 * 5 = 6. The
        /// supports are then rebuilt at the new size.
        /// </summary>
        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sldSupp.Value <= 1)
                ViewOptions.SupGPS = sldSupp.Value;
            else
            {
                ViewOptions.SupGPS = 1 + (sldSupp.Value - 1) * 5;
            }
            Show_Supports_forSystemView();

        }
        /// <summary>
        /// Rebuilds the support visuals. The old visuals are taken out of both viewports before the
        /// lists are cleared, because after Clear they could no longer be found and would stay on
        /// screen. New ones come from PlotTools for each selected sPDF that has an sReport.
        /// SUPP_3DMs_forSGenM is only emptied here, not refilled.
        /// </summary>
        private void Show_Supports_forSystemView()
        {
            foreach (var item in SUPP_3DMs)
            {
                foreach (var jtem in item.V3Ds)
                {
                    this.MainViewPort.Children.Remove(jtem);
                    SortViewPort.Children.Remove(jtem);
                }
            }
            foreach (var item in this.SUPP_3DMs_forSGenM)
            {
                foreach (var jtem in item.L3Ds)
                {
                    this.MainViewPort.Children.Remove(jtem);
                    SortViewPort.Children.Remove(jtem);
                }
            }

            this.SUPP_3DMs.Clear();
            this.SUPP_3DMs_forSGenM.Clear();

            foreach (var aspdf in SelsPDFs.Where(r=>r.sReport  != null))
            {
                PlotTools.Create_Supports3D_sReport(aspdf, aspdf.IsLatest , false, null);
                this.SUPP_3DMs.AddRange(aspdf.sReport.SUPP_3DMs);
            }

            // The new supports go only into SortViewPort, even though removal above also checks
            // MainViewPort.
            foreach (var item in SUPP_3DMs)
            {
                foreach (var jtem in item.V3Ds)
                {
                    this.SortViewPort.Children.Add(jtem);
                }
            }

        }

     
        /// <summary>
        /// The start time is taken at the first move with the right button held, not at the press
        /// itself. Once a drag has lasted more than 200 ms, each further move pushes the freeze to
        /// one second ahead. Example: after a 300 ms drag, the context menu that would open on
        /// release is still frozen and is suppressed in cmforMainViewPort_ContextMenuOpening.
        /// </summary>
        private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                this.cmforMainViewPort.IsOpen = false;

                // DateTime.MinValue marks that no right drag is in progress;
                // grdMainViewPort_MouseRightButtonUp sets it back to this value.
                if (this.mouseclickstartTime == DateTime.MinValue)
                    mouseclickstartTime = DateTime.Now;

                if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds >200)
                {
                    this.cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
                }
            }
        }

      
        private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.cmforMainViewPort.IsOpen = false;
        }

        /// <summary>
        /// While the freeze time has not passed, the menu is closed and collapsed. It stays
        /// collapsed until a later opening after the freeze sets it Visible again. A collapsed menu
        /// also counts as not visible for the hover check in MainViewPort_MouseMove.
        /// </summary>
        private void cmforMainViewPort_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (DateTime.Now > this.cmfrozenbyTime)
            {
                this.cmforMainViewPort.Visibility = Visibility.Visible;
            }
            else
            {
                this.cmforMainViewPort.IsOpen = false;
                this.cmforMainViewPort.Visibility = Visibility.Collapsed;
            }
        }

        private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.mouseclickstartTime = DateTime.MinValue; 
        }

       

        /// <summary>
        /// The command is always allowed, so its key gesture or button is never disabled.
        /// </summary>
        private void IncreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps by 10. A step that would go past Maximum is dropped, not clamped: with a
            // maximum of 100 and a value of 95, the value stays 95.
            double newvalue = this.sldTransparency.Value + 10;
            if (newvalue <= this.sldTransparency.Maximum)
                this.sldTransparency.Value = newvalue;
        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps down by 10. A step that would go below Minimum is dropped in the same way.
            double newvalue = this.sldTransparency.Value - 10;
            if (newvalue >= this.sldTransparency.Minimum)
                this.sldTransparency.Value = newvalue;
        }

      
       

        /// <summary>
        /// Saves the value even when no model is loaded yet, so it can be used later. Once cutGroup
        /// exists, each element visual is taken out of every parent it could be in, given the new
        /// transparency, and added back to SortViewPort only. This leaves the elements at the end
        /// of its children.
        /// </summary>
        public void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            
            ViewOptions.Transparency = this.sldTransparency.Value;

            if (this.cutGroup == null) return;

            foreach (var aEL_PRITERO in this.EL_3DMs)
            {
                this.cutGroup.Children.Remove(aEL_PRITERO.V3D);
                this.SortViewPort.Children.Remove(aEL_PRITERO.V3D);
                this.MainViewPort.Children.Remove(aEL_PRITERO.V3D);
                aEL_PRITERO.Transparency = ViewOptions.Transparency;
                this.SortViewPort.Children.Add(aEL_PRITERO.V3D);
            }


            // When loads are shown, their label visuals are moved after the element visuals by
            // removing them and adding them again.
            if (viewOptions.IsShowLoad)
            {
                foreach (var aSLOADS_3D in sLOADS_3Ds)
                {
                    this.MainViewPort.Children.Remove(aSLOADS_3D.T_V3D);
                    this.SortViewPort.Children.Remove(aSLOADS_3D.T_V3D);
                    this.SortViewPort.Children.Add(aSLOADS_3D.T_V3D);
                }

            }
        }


        

        /// <summary>
        /// Needs a TowerDefineTable chosen in cmbPlotGroup. The last package folder is read from
        /// and saved to the config key FOLDER_PKG.
        /// </summary>
        private void mnuCopyStressPkg_Click(object sender, RoutedEventArgs e)
        {
            if (this.cmbPlotGroup.SelectedItem == null)
            {
                MessageBox.Show("Select Tower/Tank Name first and then try again." , "Waring" , MessageBoxButton.OK , MessageBoxImage.Asterisk);
                return;
            }

            var sppname = (this.cmbPlotGroup.SelectedItem as TowerDefineTable).Name;
          

            string folder = "";
            frmSPDFViewer.ConfigRead("FOLDER_PKG" , ref folder);

            CommonOpenFileDialog dlg = new CommonOpenFileDialog();
            dlg.Title = "Select a Folder to Save sPDFs.";
            dlg.IsFolderPicker = true;
            dlg.InitialDirectory = folder.ReturnDefaultFolderifNotExists();
            dlg.AddToMostRecentlyUsedList = false;
            dlg.AllowNonFileSystemItems = false;
            dlg.DefaultDirectory = folder;
            dlg.EnsureFileExists = true;
            dlg.EnsurePathExists = true;
            dlg.EnsureReadOnly = false;
            dlg.EnsureValidNames = true;
            dlg.Multiselect = false;
            dlg.ShowPlacesList = true;

            if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // With IsFolderPicker set, FileName holds the chosen folder path.
                folder = dlg.FileName;
                int count = 0;
                // Only the latest revisions are copied: stressed ones go to the chosen folder and
                // the others go to its NEW subfolder. File.Copy overwrites files of the same name.
                // An exception here leaves the handler before the folder is saved to config.
                foreach (var aspdf in this.SelsPDFs.Where(r=>r.IsLatest && r.IsStressed))
                {
                    count++;
                    File.Copy(aspdf.Path_sPDF , System.IO.Path.Combine(folder , aspdf.Name_sPDF), true);
                }

                // The NEW subfolder is created even when no unstressed sPDF is copied into it.
                var newfolder = System.IO.Path.Combine(folder , "NEW");
                if (!Directory.Exists(newfolder))
                {
                    Directory.CreateDirectory(newfolder);
                }
                //New File
                foreach (var aspdf in this.SelsPDFs.Where(r=>r.IsLatest  && r.IsStressed == false))
                {
                    count++;
                    File.Copy(aspdf.Path_sPDF , System.IO.Path.Combine(newfolder , aspdf.Name_sPDF), true);
                }

                frmSPDFViewer.ConfigSave("FOLDER_PKG" , folder);

                // The count covers the files copied to both folders.
                var resultmsg = $"Total {count} sPDFs relevant to [{sppname}] have been copied to [{folder}] including New sPDFs.";
                resultmsg += "\r\nDo you want to open File Explore to see them?";

                var result = MessageBox.Show(resultmsg , "Information" , MessageBoxButton.OKCancel , MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.OK)
                {
                    System.Diagnostics.Process.Start("explorer.exe" , folder);
                }
            }
        }

        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Each time the submenu opens, the copy item is enabled again.
            this.mnuCopyStressPkg.IsEnabled = true;
        }

        /// <summary>
        /// With the left button held and a text chosen, the label follows the mouse on the plane
        /// through its Position with normal Vn. Otherwise the mouse is used to hit-test text labels
        /// and highlight the one under the cursor.
        /// </summary>
        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (TEXT_RELO_TBL.SelectedText != null )
                {
                    var p2d = Mouse.GetPosition(this.MainViewPort);
                    var ray = Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport , p2d);
                    var result = ray.PlaneIntersection(TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Vn, out Point3D xpoint);

                    // If the ray is parallel to the plane, a nearby point is taken from the label
                    // instead. If that also fails, this move is ignored.
                    if (!result)
                    {
                        var p = e.GetPosition(this.MainViewPort);
                        if (!TEXT_RELO_TBL.SelectedText.GetNearbyPoint3DPerPoint2D(this.MainViewPort.Viewport, p, ref xpoint))
                        {
                            return;
                        }
                    }

                    var dif = Point3D.Subtract(TEXT_RELO_TBL.SelectedText.PositionOrg, xpoint).Length;

                    // The leader line is shown only once the label is more than a quarter of its
                    // height from its original point. For example, with a height of 4 the line
                    // appears beyond 1 unit.
                    if (dif > TEXT_RELO_TBL.SelectedText.Height *.25)
                    {
                        // 연필 만들기
                        if (TEXT_RELO_TBL.SelectedText.LeaderLine == null)
                        {
                            TEXT_RELO_TBL.SelectedText.LeaderLine = new PipeVisual3D();
                        }
                        else
                        {
                            // The existing line is taken out before its points change, and it is
                            // added again below.
                            this.MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        }
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Point1 = new Point3D(
                            TEXT_RELO_TBL.SelectedText.PositionOrg.X ,
                            TEXT_RELO_TBL.SelectedText.PositionOrg.Y ,
                            TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(xpoint.X, xpoint.Y, xpoint.Z);
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Diameter = RalleTro.Extensions.TextVisual3D_JS.LeaderLineDia;
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Fill = Brushes.Red;

                   
                        var vec1 = new Vector3D(xpoint.X - TEXT_RELO_TBL.SelectedText.PositionOrg.X,
                                                            xpoint.Y - TEXT_RELO_TBL.SelectedText.PositionOrg.Y,
                                                            xpoint.Z - TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                        // If the drag runs against the text's reading direction, the direction is
                        // reversed. Displacement labels are left out. The Position set in this
                        // block is replaced by xpoint below, so what persists is the reversed
                        // direction and the leader end shifted by Width.
                        if ((Vector3D.DotProduct(TEXT_RELO_TBL.SelectedText.TextDirection , vec1) < 0) && 
                            TEXT_RELO_TBL.SelectedText.Text_3D_Type != Text_3D_Types.DISPL_3D
                            )
                        {
                            TEXT_RELO_TBL.SelectedText.Position = Point3D.Add(new Point3D(xpoint.X, xpoint.Y, xpoint.Z), TEXT_RELO_TBL.SelectedText.Width *
                                                                            TEXT_RELO_TBL.SelectedText.TextDirection);
                            TEXT_RELO_TBL.SelectedText.TextDirection = new Vector3D( - TEXT_RELO_TBL.SelectedText.TextDirection.X,
                                                                                                          - TEXT_RELO_TBL.SelectedText.TextDirection.Y,
                                                                                                             - TEXT_RELO_TBL.SelectedText.TextDirection.Z);
                            TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X , 
                                                                                TEXT_RELO_TBL.SelectedText.Position.Y ,
                                                                                TEXT_RELO_TBL.SelectedText.Position.Z);


                        }
                        // Any exception from adding the line is swallowed so the drag goes on.
                        try
                        {
                            this.MainViewPort.Children.Add(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // 연필 지우기
                        if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                        {
                            this.MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                            TEXT_RELO_TBL.SelectedText.LeaderLine = null;
                        }
                    }

                    // 이동점 변경
                    TEXT_RELO_TBL.SelectedText.Position = xpoint;
                    // A displacement label is paired with its arrow by index: T_V3Ds[i] belongs to
                    // V3Ds[i], which must be a MeshArrow3D or the cast throws. The inner loop runs
                    // through every text, and the outer loop stops at the first group with a
                    // match.
                    if (TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.DISPL_3D) // 텍스트가 변형이면,
                    {
                        //변형 라벨을 이동하면, 해당 화살표도 이동 되어야 함.
                        // 라벨과 연결된 화살표를 찾는다.
                        MeshArrow3D mva3d = null;
                        foreach(var aDISPL_3D in this.dISPL_3Ds)
                        {
                            foreach(var atext in aDISPL_3D.T_V3Ds)
                            {
                                if (atext == TEXT_RELO_TBL.SelectedText)
                                {
                                    mva3d = (MeshArrow3D)aDISPL_3D.V3Ds[aDISPL_3D.T_V3Ds.IndexOf(atext)];
                                }
                                else continue;
                            }

                            if (mva3d != null)
                            {
                                
                                break;
                            }
                            else continue;
                        }

                        if (mva3d != null)
                        {
                            //화살표므로 끝점을 조정하면됨. 현재 끝점 - 시작점
                            var vec = mva3d.Point2 -  mva3d.Point1;

                            mva3d.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X,
                                                                    TEXT_RELO_TBL.SelectedText.Position.Y,
                                                                    TEXT_RELO_TBL.SelectedText.Position.Z);
                            mva3d.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X - vec.X,
                                                                    TEXT_RELO_TBL.SelectedText.Position.Y - vec.Y,
                                                                    TEXT_RELO_TBL.SelectedText.Position.Z - vec.Z);
                            if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                            {
                                TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(mva3d.Point1.X, mva3d.Point1.Y, mva3d.Point1.Z);
                            }
                        }
                    }
                }
            }
            else
            {
                // Hovering works only when the context menu is not visible. SelectedText is
                // cleared on every hover move, so the drag branch does nothing until a text is set
                // again.
                if (e.LeftButton != MouseButtonState.Pressed && this.cmforMainViewPort.IsVisible == false)
                {
                    // 마우스 이동시 텍스트에 음영을 넣음.
                    
                    bool isselected = false;

                    TEXT_RELO_TBL.SelectedText = null;
                    var p = e.GetPosition(this.MainViewPort);

                    TextVisual3D_JS aTextvisualJS = null;
                    // The hit test searches node, load, coordinate, restraint-note, element-note,
                    // dimension and displacement labels. One category is passed as null.
                    TEXT_RELO_TBL.GetTV_3D(this.MainViewPort.Viewport , p , nODE_3Ds , sLOADS_3Ds , cOOR_3Ds , rESTNOTE_3Ds ,eLNOTE_3Ds, dIM_3Ds , null , dISPL_3Ds , out aTextvisualJS);
                 
                    if (aTextvisualJS != null)
                    {
                        isselected = true;

                        // Only one label is highlighted at a time: the old one is unmarked before
                        // the new one is marked.
                        if (TEXT_RELO_TBL.MouseOverText != null)
                           TEXT_RELO_TBL.MouseOverText.IsSelected = false;

                        TEXT_RELO_TBL.MouseOverText = aTextvisualJS;
                        TEXT_RELO_TBL.MouseOverText.IsSelected = true;
                    }

                    // Moving off all labels removes the highlight and forgets the hovered label.
                    if (!isselected && TEXT_RELO_TBL.MouseOverText != null)
                    {
                        TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                        TEXT_RELO_TBL.MouseOverText = null;    
                    }
                }
            }
        
        }

        private void cmforMainViewPort_SetRotationCenter_Click(object sender, RoutedEventArgs e)
        {
            // Both end points of each selected element and the PT0 of each selected support are
            // collected.
            var pts = new List<Point3D>();
            foreach(var aEL3 in this.EL_3DMs.Where(r=>r.IsSelected == true))
            {
                pts.Add(aEL3.PT_FROM);
                pts.Add(aEL3.PT_TO);
            }

            foreach (var aSUPP in SUPP_3DMs.Where(r=>r.IsSelected == true))
            {
                pts.Add(aSUPP.PT0);
            }

            if (pts.Count() > 0 )
            {
                // The center of the box around all the points is used, not their average. Example:
                // (0,0,0), (10,4,2) and (6,-2,8) give (5,1,4).
                var pt = new Point3D(
                                  0.5 * (pts.Min(r => r.X) + pts.Max(r => r.X)),
                                   0.5 * (pts.Min(r => r.Y) + pts.Max(r => r.Y)),
                                   0.5 * (pts.Min(r => r.Z) + pts.Max(r => r.Z)));
                PlotTools.SetRotationCenter(pt , MainViewPort);
            }
            else
            {
                MessageBox.Show("Select any element or support.\r\nThen, try again." , "Information" , MessageBoxButton.OK , MessageBoxImage.Asterisk);
            }

        }

        /// <summary>
        /// The dialog starts in the folder of the first selected sPDF when there is one. A
        /// cancelled dialog returns before any model change.
        /// </summary>
        private void mnuAppendTowerModel_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog op = new OpenFileDialog();
            op.Multiselect = false;
            if (this.SelsPDFs.Count > 0)
                op.InitialDirectory = System.IO.Path.GetDirectoryName(this.SelsPDFs.First().Path_sPDF);

            op.Filter = "C2 Report (*.out)|*.out";

            op.Title = "Select a C3 Report";
            if (op.ShowDialog() == false)
                return;

            // The report is processed into the towerDefineTable field first. The load tables are
            // refilled only after that, so they include the appended model.
            proceedC2Report_Tower(op.FileName, towerDefineTable);
            TableFill_LOADS_VG_TBLs(towerDefineTable);


        }

        /// <summary>
        /// Does the same as the menu command but builds from a given table instead of a report
        /// file. The parameter hides the field of the same name.
        /// </summary>
        private void AppendTowerModel(TowerDefineTable towerDefineTable)
        {
            ProceedModel_Tower(towerDefineTable);
            TableFill_LOADS_VG_TBLs(towerDefineTable);
        }
    }
}

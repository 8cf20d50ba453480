/*
 * Walks through the chosen drawings one at a time and plots each as an orthographic 3D view, with
 * its title block, design parameters, support-load panel and continuation labels. When the content
 * first renders, the window maximises, fits its main grid to the ratio widthoverheight, loads the
 * saved view options into the sliders, checkboxes and load options, and then shows the first
 * drawing that is not done. Show_NextsPDF builds a fresh report for that drawing from
 * masterSReport and passes it to ShowPlot. ShowPlot frames the camera on the combined coordinate
 * bounds, adds the 3D elements to SortViewPort and sets which panels are visible.
 * Show_Continuation replaces the continuation labels, using the shared contText_3Ds list to remove
 * those placed by an earlier call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace S_Report
{
    public partial class FrmSmartISO : System.Windows.Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Runs after the window content is first drawn, so ActualWidth and ActualHeight are known
        /// when the grid is sized below.
        /// </summary>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            WindowState = System.Windows.WindowState.Maximized;

            ResetDetail();
            // The handler is detached while the saved value is loaded and then attached again, so
            // loading the option does not run the handler as if the user had moved the slider. The
            // checkboxes and load options below use the same pattern.
            sldText.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sldText_ValueChanged);
            // Scale values up to 1 go to the slider unchanged.
            if (RalleTro.Extensions.ViewOptions.TxtGPS <= 1)
                sldText.Value = RalleTro.Extensions.ViewOptions.TxtGPS;
            else
            {
                // Larger scales are compressed onto the slider: a TxtGPS of 6 gives (6 - 1) / 5 +
                // 1 = 2, and 11 gives 3.
                sldText.Value = ((RalleTro.Extensions.ViewOptions.TxtGPS - 1) / (2 + 3) + 1);
            }
            sldText.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sldText_ValueChanged);


            sldSupp.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sldSupp_ValueChanged);
            // Uses the same mapping as the text slider, so a SupGPS of 6 puts the slider at 2.
            if (RalleTro.Extensions.ViewOptions.SupGPS <= 1) sldSupp.Value = RalleTro.Extensions.ViewOptions.SupGPS;
            else
            {
                sldSupp.Value = ((RalleTro.Extensions.ViewOptions.SupGPS - 1) / (2 + 3) + 1);
            }
            sldSupp.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sldSupp_ValueChanged);

            sldTransparency.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(sldTransparency_ValueChanged);
            sldTransparency.Value = RalleTro.Extensions.ViewOptions.Transparency;
            sldTransparency.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(sldTransparency_ValueChanged);

            grdMain.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // Trims one side of the grid so that its width over height equals widthoverheight. For
            // example, with a ratio of 1.5 and a 1500 x 1200 window, 1200 > 1000, so the height
            // becomes 1000 and the width is left as it is.
            if (ActualHeight > ActualWidth / widthoverheight) grdMain.Height = ActualWidth / widthoverheight;
            else if (ActualWidth > ActualHeight * widthoverheight) grdMain.Width = ActualHeight * widthoverheight;

            chkAutoRelocationforNext.Click -= new System.Windows.RoutedEventHandler(chkAutoRelocationforNext_Click);
            chkAutoRelocationforNext.IsChecked = IsAutoRelocationforNext;
            chkAutoRelocationforNext.Click += new System.Windows.RoutedEventHandler(chkAutoRelocationforNext_Click);

            chkShowAllKeyDims.Click -= new System.Windows.RoutedEventHandler(chkShowAllKeyDims_Click);
            chkShowAllKeyDims.IsChecked = IsShowAllDims;
            chkShowAllKeyDims.Click += new System.Windows.RoutedEventHandler(chkShowAllKeyDims_Click);

            chkShow3DCADModel.Click -= new System.Windows.RoutedEventHandler(chkShow3DCADModel_Click);
            chkShow3DCADModel.IsChecked = IsShow3DCADModel;
            chkShow3DCADModel.Click += new System.Windows.RoutedEventHandler(chkShow3DCADModel_Click);

            chkViewCoord.Click -= new System.Windows.RoutedEventHandler(ChkViewCoord_Click);
            chkViewCoord.IsChecked = IsShowCoordinate;
            chkViewCoord.Click += new System.Windows.RoutedEventHandler(ChkViewCoord_Click);

            chkShowColumn.Click -= new System.Windows.RoutedEventHandler(chkShowColumn_Click);
            chkShowColumn.IsChecked = IsShowColumn;
            chkShowColumn.Click += new System.Windows.RoutedEventHandler(chkShowColumn_Click);
            // The column option can only be changed when strColumns has entries.
            if (strColumns.Count > 0) chkShowColumn.IsEnabled = true; else chkShowColumn.IsEnabled = false;

            optShowLoadsNode.Click -= new System.Windows.RoutedEventHandler(optShowLoads_Click);
            optShowLoadsTable.Click -= new System.Windows.RoutedEventHandler(optShowLoads_Click);
            optShowLoadsNone.Click -= new System.Windows.RoutedEventHandler(optShowLoads_Click);
            // 1 selects the table, 2 selects none, and any other value falls back to showing loads
            // at the nodes.
            switch (OptShowLoads)
            {
                case 1: optShowLoadsTable.IsChecked = true; break;
                case 2: optShowLoadsNone.IsChecked = true; break;
                default: optShowLoadsNode.IsChecked = true; break;
            }
            optShowLoadsNode.Click += new System.Windows.RoutedEventHandler(optShowLoads_Click);
            optShowLoadsTable.Click += new System.Windows.RoutedEventHandler(optShowLoads_Click);
            optShowLoadsNone.Click += new System.Windows.RoutedEventHandler(optShowLoads_Click);

            // Shows the first drawing once every control reflects the saved options.
            Show_NextsPDF();
        }

        /// <summary>
        /// Shows the first chosen drawing not yet done (IsNotDone): on opening, and after each drawing
        /// is saved into its sPDF.
        /// </summary>
        private void Show_NextsPDF()
        {
            // At least one chosen drawing must be left, since First throws otherwise. The drawing
            // gets a fresh SReport filled from the master report before it is plotted.
            wsPDF = wsPDFs.Where(IsNotDone).First();
            // Each time a drawing is shown, it gets a new SReport built with the drawing's north
            // direction.
            wsPDF.sReport = new RalleTro.Tools.SReport(wsPDF.NorthDir);
            masterSReport.AssignDataTosPDFsReport(wsPDF.FILE_ID, wsPDF.sReport, wsPDF.NODES_Continued);
            ShowPlot(wsPDF);

            // Progress counts drawings already shown: with 4 drawings the bar starts at 0.25 and
            // the label reads "1 of 4"; after one is done, 0.5 and "2 of 4".
            pbProgress.Value = (donesPDFs.Count + 1d) / wsPDFs.Count;
            lblProgress.Text = (donesPDFs.Count + 1).ToString() + " of " + wsPDFs.Count.ToString();
            Title = "Creating Smart ISO for " + wsPDF.Name_sPDF2;

            // For one licensed company value, the logo is hidden and the project name and the
            // support-symbol image are shown. For any other value, the logo is shown and its
            // source is replaced only when BitmapLogo is loaded.
            if (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.CYDENIX)
            {
                imgLogo.Visibility = System.Windows.Visibility.Collapsed;
                brdPrjNameLabel.Visibility = System.Windows.Visibility.Visible;
                brdPrjNameText.Visibility = System.Windows.Visibility.Visible;
                lblPrjName.Text = wsPDF.PRJ_NAME;
                imgHITECH_SUPP_SYMBOLS.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgLogo.Visibility = System.Windows.Visibility.Visible;
                if (BitmapLogo != null) imgLogo.Source = BitmapLogo;
                brdPrjNameLabel.Visibility = System.Windows.Visibility.Collapsed;
                brdPrjNameText.Visibility = System.Windows.Visibility.Collapsed;
                imgHITECH_SUPP_SYMBOLS.Visibility = System.Windows.Visibility.Collapsed;
            }
            // When no signature bitmap is loaded, imgSign keeps whatever source it already had.
            if (BitmapSign != null)
                imgSign.Source = BitmapSign;

            // With auto relocation on, relocation runs for each drawing as soon as it is shown; the
            // handler is called with null sender and args, so it must not rely on them.
            if (chkAutoRelocationforNext.IsChecked.GetValueOrDefault())
            {
                cmdDoRelocation_Click(null, null);
            }
        }


        public void ShowPlot(RalleTro.SPDF sPDF)
        {
            // Clears both viewports first, so nothing from the previous drawing remains, even when
            // the method returns early below.
            RalleTro.PlotTools.ViewPortReset(MainViewPort, SortViewPort);

            grdMain.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            
            // Without a master report, the view is left empty after the reset.
            if (masterSReport == null) return;

            // Sets an isometric look direction of (-1, -1, -1) with Y up. The camera framing
            // further down reads this direction back from CameraLookDirection.
            MainViewPort.SetView(MainViewPort.Camera.Position, new System.Windows.Media.Media3D.Vector3D(-1, -1, -1), new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 1000);
            // The bounds start at plus or minus 10^12, so the first real coordinate replaces them.
            // If no coordinate source applies, they stay at these values and the centre works out
            // to 0.
            double minX = Math.Pow(10, 12), minY = Math.Pow(10, 12), minZ = Math.Pow(10, 12);
            double maxX = -Math.Pow(10, 12), maxY = -Math.Pow(10, 12), maxZ = -Math.Pow(10, 12);
            // Model coordinates count toward the bounds only when the model has 3D elements and
            // the drawing is not an ISO source for multiple drawings. All values are scaled by
            // GPS.
            if (sPDF.sGenM != null && sPDF.sGenM.EL_3DMs.Count > 0 && !sPDF.IsISOSourceforMultiple)
            {
                minX = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * RalleTro.Tools.EL_PRITERO.GPS;
                maxX = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * RalleTro.Tools.EL_PRITERO.GPS;

                minY = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * RalleTro.Tools.EL_PRITERO.GPS;
                maxY = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * RalleTro.Tools.EL_PRITERO.GPS;

                minZ = sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * RalleTro.Tools.EL_PRITERO.GPS;
                maxZ = sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * RalleTro.Tools.EL_PRITERO.GPS;
            }
            // Merges the report's scaled bounds into the bounds found so far, so the box covers
            // both the model and the report.
            if (sPDF.sReport != null)
            {
                var minX1 = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_X9) * RalleTro.Tools.EL_PRITERO.GPS;
                var maxX1 = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_X9) * RalleTro.Tools.EL_PRITERO.GPS;
                var minY1 = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y9) * RalleTro.Tools.EL_PRITERO.GPS;
                var maxY1 = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y9) * RalleTro.Tools.EL_PRITERO.GPS;
                var minZ1 = sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z9) * RalleTro.Tools.EL_PRITERO.GPS;
                var maxZ1 = sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z9) * RalleTro.Tools.EL_PRITERO.GPS;
                if (minX1 < minX) minX = minX1;
                if (maxX1 > maxX) maxX = maxX1;
                if (minY1 < minY) minY = minY1;
                if (maxY1 > maxY) maxY = maxY1;
                if (minZ1 < minZ) minZ = minZ1;
                if (maxZ1 > maxZ) maxZ = maxZ1;
            }
            // Grows the box by 20% about its centre. For example, an axis from 0 to 100 has centre
            // 50 and becomes -10 to 110.
            var xC = 0.5 * (minX + maxX);
            var yC = 0.5 * (minY + maxY);
            var zC = 0.5 * (minZ + maxZ);
            double k = 1.2;
            minX = xC + (minX - xC) * k;
            minY = yC + (minY - yC) * k;
            minZ = zC + (minZ - zC) * k;
            maxX = xC + (maxX - xC) * k;
            maxY = yC + (maxY - yC) * k;
            maxZ = zC + (maxZ - zC) * k;
            // uL is the number of mm per length unit: 25.4 for inch and 1 otherwise.
            var uL = (RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch) ? 25.4 : 1;
            // max is the largest span turned back into model units and then into mm, because uL is
            // 25.4 when the unit is inch.
            double max = Math.Max(Math.Max(maxX - minX, maxY - minY), maxZ - minZ) / RalleTro.Tools.EL_PRITERO.GPS * uL;
            // Together with the line above, this reduces to the largest scaled span divided by 72.
            // It is then clamped to between 100 and 2500 mm, expressed in the current unit and
            // scaled by GPS. With mm and GPS 1, a span of 36000 gives 500, and a span of 3600
            // gives 50, which is raised to 100.
            heightforText = max / 72d / uL * RalleTro.Tools.EL_PRITERO.GPS;
            heightforText = Math.Max(heightforText, 100d / uL * RalleTro.Tools.EL_PRITERO.GPS);
            heightforText = Math.Min(heightforText, 2500d / uL * RalleTro.Tools.EL_PRITERO.GPS);
            if (heightforText == 1) heightforText = 1.001; //This value is to avoid Show_Sizable function

            // Model elements are built only for drawings that have an ISO source. When the source
            // serves multiple drawings, a box made from the report's unscaled coordinates is
            // stored on the report and passed in; otherwise vBox stays null.
            if (sPDF.IsWithISOSource)
            {
                RalleTro.Tools.VBOX vBox = null;
                if (sPDF.IsISOSourceforMultiple)
                {
                    if (sPDF.sReport != null)
                    {
                        sPDF.sReport.VBox = new RalleTro.Tools.VBOX(sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_X), sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Y), sPDF.sReport.CII_COOR_TBLs.Min(r => r.COOR_Z),
                                                                    sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_X), sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Y), sPDF.sReport.CII_COOR_TBLs.Max(r => r.COOR_Z));
                        vBox = sPDF.sReport.VBox;
                    }
                }
                RalleTro.PlotTools.Create_Elements3D_sGenM(sPDF, sPDF.IsLatest, sPDF.IsStressed, 1, Unit_L, (List<RalleTro.Tools.REF_FILES_TBL>)null, vBox);
                // The model lines are added to the scene only when the 3D CAD option is on. The
                // option stays enabled whenever a source exists, so the user can turn it on later.
                if (IsShow3DCADModel)
                {
                    foreach (var el3dm in sPDF.sGenM.EL_3DMs)
                    {
                        SortViewPort.Children.Add(el3dm.L3D);
                    }
                }
                chkShow3DCADModel.IsEnabled = true;
            }
            else
            {
                chkShow3DCADModel.IsEnabled = false;
            }
            if (sPDF.sReport != null)
            {
                // Each report element gets the current transparency setting before it is added to
                // SortViewPort.
                RalleTro.PlotTools.Create_Elements3D_sReport(null, sPDF, sPDF.IsLatest, false);
                foreach (var el3dm in sPDF.sReport.EL_3DMs)
                {
                    el3dm.Transparency = RalleTro.Extensions.ViewOptions.Transparency;
                    SortViewPort.Children.Add(el3dm.V3D);
                }
            }

            // Runs after all elements have been added, using the heightforText computed above.
            Show_Sizables(sPDF, masterSReport);

            MainViewPort.Orthographic = true;
            var pt_Mid = new System.Windows.Media.Media3D.Point3D(0.5 * (minX + maxX), 0.5 * (minY + maxY), 0.5 * (minZ + maxZ));
            System.Windows.Media.Media3D.Vector3D dir = MainViewPort.CameraController.CameraLookDirection;
            dir.Normalize();
            System.Windows.Media.Media3D.Point3D pt_Camera = new System.Windows.Media.Media3D.Point3D();

            MainViewPort.Orthographic = true;
            // dis0 is computed from the enlarged box corners with Y doubled. The camera distance
            // dis is at least 20000 mm, or 20000 / 25.4 in inch units, times GPS.
            var dis0 = RalleTro.Tools.MyFunctions.Dis(minX, 2d * minY, minZ, maxX, 2d * maxY, maxZ);
            var dis = Math.Max(dis0, 20_000 * (RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 1d : 1d / 25.4) * RalleTro.Tools.EL_PRITERO.GPS);
            // Places the camera dis units back from the box middle, against the isometric look
            // direction.
            pt_Camera.X = pt_Mid.X - dir.X * dis;
            pt_Camera.Y = pt_Mid.Y - dir.Y * dis;
            pt_Camera.Z = pt_Mid.Z - dir.Z * dis;
            (MainViewPort.Camera as System.Windows.Media.Media3D.OrthographicCamera).Width = dis0 * 1.1;
            // Recorded before the SetView below, so it holds the camera position from before the
            // new view is applied, not pt_Camera.
            cameraDefaultPosition = MainViewPort.Camera.Position;
            MainViewPort.SetView(pt_Camera, new System.Windows.Media.Media3D.Vector3D(dir.X * dis, dir.Y * dis, dir.Z * dis), new System.Windows.Media.Media3D.Vector3D(0, 1, 0), 500);

            Show_TitleBlock(sPDF);
            Show_DesignParameterBlock(sPDF);
            grdSupportLoads.Visibility = System.Windows.Visibility.Collapsed;
            grdSupportLoadsHTE.Visibility = System.Windows.Visibility.Collapsed;
            // System drawings hide the load options, design parameters and key-dimension option,
            // show line IDs and collapse the line-number row. Other drawings show a support-load
            // panel only when OptShowLoads is 1, and the license decides which of the two panels
            // is used.
            if (sPDF.IsSystemsPDF)
            {
                grpShowLoadsOption.Visibility = System.Windows.Visibility.Collapsed;
                grdLineIDs.Visibility = System.Windows.Visibility.Visible;
                grdDesignParameters.Visibility = System.Windows.Visibility.Collapsed;
                chkShowAllKeyDims.Visibility = System.Windows.Visibility.Collapsed;
                rowDefinitionLineNo.Height = new System.Windows.GridLength(0);
            }
            else
            {
                grpShowLoadsOption.Visibility = System.Windows.Visibility.Visible;
                var grdLoads = (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.CYDENIX) ? grdSupportLoadsHTE : grdSupportLoads;
                if (OptShowLoads == 1)
                {
                    grdLoads.Visibility = System.Windows.Visibility.Visible;
                }
                grdLineIDs.Visibility = System.Windows.Visibility.Collapsed;

                grdDesignParameters.Visibility = System.Windows.Visibility.Visible;
                chkShowAllKeyDims.Visibility = System.Windows.Visibility.Visible;
                rowDefinitionLineNo.Height = new System.Windows.GridLength(20);
            }
            // A changed layout is shown as "Yes" in red and an unchanged one as "No" in black. The
            // support flag below uses the same scheme.
            if (sPDF.IsLayoutChanged)
            {
                lblIsLayoutChanged.Text = "Yes";
                lblIsLayoutChanged.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                lblIsLayoutChanged.Text = "No";
                lblIsLayoutChanged.Foreground = System.Windows.Media.Brushes.Black;
            }
            if (sPDF.IsSupportChanged)
            {
                lblIsSupportChanged.Text = "Yes";
                lblIsSupportChanged.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                lblIsSupportChanged.Text = "No";
                lblIsSupportChanged.Foreground = System.Windows.Media.Brushes.Black;
            }
            txtNotes.Text = sPDF.Notes;

            // SortViewPort is removed and added again so that it ends up as the last child of
            // MainViewPort.
            if (SortViewPort != null)
            {
                if (MainViewPort.Children.Contains(SortViewPort)) MainViewPort.Children.Remove(SortViewPort);
                MainViewPort.Children.Add(SortViewPort);
            }
        }


        /// <summary>
        /// Places continuation labels for sPDF from the rows of masterSReport's continuation table
        /// whose CONTI_FID equals the drawing's FILE_ID. The heightforText parameter hides the
        /// field of the same name.
        /// </summary>
        void Show_Continuation(List<RalleTro.SPDF> sPDFs, RalleTro.SPDF sPDF, double heightforText)
        {
            // When the drawing has no report yet, one is built from its "SREPORT" attribute. If
            // processing does not report IsAllReady, the drawing is downgraded.
            if (sPDF.sReport == null)
            {
                sPDF.sReport = new RalleTro.Tools.SReport(sPDF.NorthDir);
                var p = "";
                bool IsAllReady = false;
                sPDF.GetAttribute("SREPORT", ref p);
                sPDF.sReport.Process(p, sPDF.Name_sPDF2, sPDF.FILE_ID, ref IsAllReady, false);
                if (!IsAllReady) sPDF.DownGrade();
            }
            // Removes the labels and leader lines left by the previous call from both viewports,
            // so that repeated calls do not stack duplicate labels.
            foreach (var txt in contText_3Ds)
            {
                SortViewPort.Children.Remove(txt);
                MainViewPort.Children.Remove(txt);
                if (txt.LeaderLine != null)
                {
                    SortViewPort.Children.Remove(txt.LeaderLine);
                    MainViewPort.Children.Remove(txt.LeaderLine);
                }
            }
            contText_3Ds.Clear();
            double textHeight;
            // A heightforText of exactly 1 selects the default height: 200 in mm, or 200 / 25.4 =
            // 7.874... in inches. Either height is then scaled by the text slider factor.
            if (heightforText == 1) textHeight = 1 * (Unit_L == RalleTro.Tools.Unit_Ls.mm ? 200 : 7.874015748031496);//Default MODE
            else textHeight = heightforText;
            textHeight *= RalleTro.Extensions.ViewOptions.TxtGPS;

            // Distinct drops rows whose node, size, ISO, position and direction are all identical,
            // so each continuation gets one label.
            foreach (var data in masterSReport.CONTINUATION_TBLs.Where(r => r.CONTI_FID == sPDF.FILE_ID).Select(r => new { r.CONTI_NODE, r.CONTI_PSIZE, r.CONTI_ISO, r.CONTI_X, r.CONTI_Y, r.CONTI_Z, r.CONTI_VX, r.CONTI_VY, r.CONTI_VZ }).Distinct().ToList())
            {
                var Node = data.CONTI_NODE;
                // The OD comes in inches and is converted to mm when the unit is mm.
                var OD = data.CONTI_PSIZE.PSize_NPS().OD_inch() * (RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 25.4 : 1);
                var txt3D = new RalleTro.Extensions.TextVisual3D_JS(masterSReport != null ? masterSReport.JOBNAME : "",
                                                                      RalleTro.Tools.Text_3D_Types.CONTINUE_3D, Node, new System.Windows.Media.Media3D.Point3D(data.CONTI_X, data.CONTI_Y, data.CONTI_Z));
                txt3D.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                txt3D.Padding = new System.Windows.Thickness(2);
                txt3D.Text = ("CONT. " + data.CONTI_ISO).ToTwoLinesifTooLong();
                // Text that ToTwoLinesifTooLong splits over two lines gets twice the height.
                if (txt3D.Text.Contains("\r\n"))
                    txt3D.Height = 2 * textHeight;
                else
                    txt3D.Height = textHeight;
                txt3D.FontWeight = System.Windows.FontWeights.Bold;
                var TextDirection = new System.Windows.Media.Media3D.Vector3D(data.CONTI_VX, data.CONTI_VY, data.CONTI_VZ);
                txt3D.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // A direction with |Y| < 0.5 is flattened into the XZ plane and made unit length.
                // For example, (0.6, 0.4, 0) becomes (1, 0, 0).
                if (Math.Abs(TextDirection.Y) < 0.5)
                {
                    TextDirection = new System.Windows.Media.Media3D.Vector3D(TextDirection.X, 0, TextDirection.Z);
                    TextDirection.Normalize();
                }
                txt3D.TextDirection = new System.Windows.Media.Media3D.Vector3D(TextDirection.X, TextDirection.Y, TextDirection.Z);
                // The label sits one OD, scaled by GPS, out from the shifted and scaled
                // continuation point along the text direction. With an OD of 100, GPS 1 and
                // direction (1, 0, 0), it lands 100 further along X.
                txt3D.Position = System.Windows.Media.Media3D.Point3D.Add(new System.Windows.Media.Media3D.Point3D((data.CONTI_X + RalleTro.Tools.CII_COOR_TBL.Shift_X) * RalleTro.Tools.EL_PRITERO.GPS,
                                                                                                                 (data.CONTI_Y + RalleTro.Tools.CII_COOR_TBL.Shift_Y) * RalleTro.Tools.EL_PRITERO.GPS,
                                                                                                                 (data.CONTI_Z + RalleTro.Tools.CII_COOR_TBL.Shift_Z) * RalleTro.Tools.EL_PRITERO.GPS),
                                                                        1d * OD * RalleTro.Tools.EL_PRITERO.GPS * txt3D.TextDirection);//1d * OD => distance from the point
                // Any direction flattened above has Y = 0 and takes Y as its up direction. Only
                // directions with |Y| >= 0.5 use -X as up.
                if (Math.Abs(TextDirection.Y) < 0.1)
                    txt3D.UpDirection = new System.Windows.Media.Media3D.Vector3D(0, 1, 0);
                else
                    txt3D.UpDirection = new System.Windows.Media.Media3D.Vector3D(-1, 0, 0);
                // Stores the computed position before any saved relocation below overrides it.
                txt3D.PositionOrg = new System.Windows.Media.Media3D.Point3D(txt3D.Position.X, txt3D.Position.Y, txt3D.Position.Z);
                RalleTro.Tools.TEXT_RELO_TBL theTextRelo;
                // When a saved relocation matches this label, its position, directions and
                // visibility replace the computed ones, and a leader line is added if one is
                // needed.
                if (masterSReport != null && RalleTro.Tools.TEXT_RELO_TBL.IsExisting(masterSReport.TEXT_RELO_TBLs, txt3D,
                                                    out theTextRelo))
                {
                    txt3D.Position = theTextRelo.Position;
                    txt3D.TextDirection = theTextRelo.TextDirection;
                    txt3D.UpDirection = theTextRelo.UpDirection;
                    txt3D.AddLeaderLineifNeeded();
                    txt3D.IsVisible = theTextRelo.IsVisible;
                }
                // The label is tracked in contText_3Ds so that the next call can remove it and its
                // leader line.
                contText_3Ds.Add(txt3D);
                SortViewPort.Children.Add(txt3D);
                if (txt3D.LeaderLine != null)
                    SortViewPort.Children.Add(txt3D.LeaderLine);
            }
        }
    }
}

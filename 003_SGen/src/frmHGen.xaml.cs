/*
 * Shows one piping model in two 3D viewports and keeps them in step. It also draws dimension
 * markers for the current selection, shows a PDF isometric for the first selected element, and
 * writes text summaries of the selection and of the whole segment. When the window first renders,
 * it sets both cameras, builds the element visuals through PlotTools and fills the segment summary
 * once. A click in either view changes IsSelected on that view's elements and copies the result to
 * the other view by EL_ID, then rebuilds both dimension sets, the PDF and the element summary. All
 * of this shares hGen3D, and dIM_3D and dIM_3D2 keep the last drawn dimensions so they can be
 * removed. hGen3D, the spec lists and sPDFs must be filled before the window renders.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.H_Gen;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for frmHGen.xaml
    /// </summary>
    public partial class FrmHGen : Window
    {
        /// <summary>
        /// Holds both element collections (EL_3DMs for the first view, EL_PRITERO2s for the second)
        /// and the element, coordinate, bend and reducer tables that every summary and dimension
        /// reads.
        /// </summary>
        public HGen hGen3D = new HGen();

        /// <summary>
        /// Matched against a selected element's FILE_ID to find its PDF; when the list is empty,
        /// Show_ISO clears the image.
        /// </summary>
        public List<SPDF> sPDFs = new List<SPDF>();
        /// <summary>
        /// Passed unchanged to Create_Elements3D_hGen for both views and never assigned here, so
        /// the creator of the window sets them before it renders.
        /// </summary>
        public List<S_LINE_SPEC_TBL> S_LINE_SPEC_TBLs;
        public List<S_PIPE_SPEC_TBL> S_PIPE_SPEC_TBLs;
        /// <summary>
        /// Camera positions taken right after the first zoom-all; F10 in the first view returns to
        /// cameraDefaultPosition.
        /// </summary>
        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultPosition2;
        /// <summary>
        /// The dimension object whose visuals are currently in SortViewPort, kept so the next
        /// Show_Dim can remove them before drawing new ones; dIM_3D2 does the same for the second
        /// view.
        /// </summary>
        private DIM_3D dIM_3D;
        private DIM_3D dIM_3D2;
        /// <summary>
        /// Passed through to Create_Elements3D_hGen when each view is built.
        /// </summary>
        public bool IsAreaKey { get; set; } = false;
        public bool IsPipeSpecKey { get; set; } = false;

        /// <summary>
        /// When false, Show_Dim still removes the old dimension but draws no new one; IsViewDim2
        /// does the same for Show_Dim2.
        /// </summary>
        public bool IsViewDim
        {
            get;
            set;
        } = true;

        public bool IsViewDim2
        {
            get;
            set;
        } = true;

        public FrmHGen()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-centres the first view's camera from the cursor position, using the first view's
        /// coordinate table.
        /// </summary>
        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlotTools.CameraResetforCursorPosition(MainViewPort, hGen3D.CII_COOR_TBLs);
        }

        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Returns the topmost visual under the point only if it is a MeshElement3D, and null
        /// otherwise; callers compare the result by reference with each element's V3D.
        /// </summary>
        private MeshElement3D GetHitResult(HelixViewport3D mainViewPort, Point location)
        {
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(mainViewPort, location);
            if ((hitTestResult != null) && (hitTestResult.VisualHit is MeshElement3D))
            {
                MeshElement3D _circle = (MeshElement3D)hitTestResult.VisualHit;
                return _circle;
            }
            return null;
        }

        /// <summary>
        /// Left click in the first view: updates selection in EL_3DMs, then mirrors it into
        /// EL_PRITERO2s and refreshes the dimensions, PDF and element summary.
        /// </summary>
        private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            Point cursorPosition = e.GetPosition(MainViewPort);

            MeshElement3D h = GetHitResult(MainViewPort, cursorPosition);

            bool IsBarColor = false;
            EL_PRITERO hitElement = null;
            SUPP_PRITERO sUPP_PRITERO = null;
            int segmentid = 0;
            int segno = 0;
            int FILE_ID = -1;
            string LINE_NO = "";


            // A hit on a mesh that belongs to no element, such as a dimension visual, leaves
            // hitElement null, so the selection stays as it is while the displays below still
            // refresh.
            if (h != null)
            {
                foreach (var gr in hGen3D.EL_3DMs)
                {
                    if (gr.V3D == h)
                    {
                        hitElement = gr;
                        segmentid = hitElement.SEGM_ID;
                        FILE_ID = hitElement.FILE_ID;
                        LINE_NO = hitElement.LINE_NO;
                        // Whether the element counts as selected is read from its drawn state: it
                        // must be visible, and Right(6) of its fill brush string must equal
                        // Right(6) of its SColor string. The IsSelected flag is not consulted
                        // here.
                        if (gr.V3D.Visible && gr.V3D.Fill.ToString().Right(6) == hitElement.SColor.ToString().Right(6)) { IsBarColor = true; } //Element is Selected  
                        break;
                    }
                }

                if (hitElement != null && hitElement.EL_TBL != null)
                {
                    // Clicking an element that is already selected deselects it only when it is
                    // the sole selection; with two or more selected, the click changes nothing.
                    if (IsBarColor) //already Selected
                    {
                        if (hGen3D.EL_3DMs.Where(r => r.IsSelected).Count() == 1)
                        {
                            hitElement.IsSelected = false;
                        }
                    }
                    else
                    {
                        // Ctrl adds every element sharing the hit element's EL_REF_FID, Shift adds
                        // just the hit element, and a plain click clears all others before
                        // selecting the hit one.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            foreach (var rr1 in hGen3D.EL_3DMs.Where(r => r.EL_TBL.EL_REF_FID == hitElement.EL_TBL.EL_REF_FID))
                            {
                                rr1.IsSelected = true;
                            }
                        }
                        else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            hitElement.IsSelected = true;
                        }
                        else
                        {
                            foreach (var rr1 in hGen3D.EL_3DMs.Where(r => r.IsSelected))
                            {
                                rr1.IsSelected = false;
                            }
                            hitElement.IsSelected = true;
                        }
                    }
                }

            }

            // Show_Dim runs before the sync and Show_Dim2 after it, so the second view's
            // dimensions reflect the mirrored selection.
            Show_Dim();

            // Copies selection from the first view to the second by matching EL_ID, touching only
            // pairs whose states differ. An element with no partner in EL_PRITERO2s is left alone.
            var res1 = from r1 in hGen3D.EL_3DMs
                       join r2 in hGen3D.EL_PRITERO2s on r1.EL_ID equals r2.EL_ID
                       where r1.IsSelected != r2.IsSelected
                       select new { eL_PRITERO2 = r2, IsSelected = r1.IsSelected };

            foreach (var r in res1.ToList())
            {
                r.eL_PRITERO2.IsSelected = r.IsSelected;
            }

            Show_Dim2();

            // Both of these read only EL_3DMs, which is why the second view's handler also calls
            // them after its sync.
            Show_ISO();
            Show_ElementInfo();
        }

        /// <summary>
        /// Same selection rules as the first view's handler, but applied to EL_PRITERO2s, with the
        /// sync running from the second view to the first.
        /// </summary>
        private void MainViewPort2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            Point cursorPosition = e.GetPosition(MainViewPort2);

            MeshElement3D h = GetHitResult(MainViewPort2, cursorPosition);

            bool IsBarColor = false;
            EL_PRITERO hitElement = null;
            SUPP_PRITERO sUPP_PRITERO = null;
            int segmentid = 0;
            int segno = 0;
            int FILE_ID = -1;
            string LINE_NO = "";


            if (h != null)
            {
                foreach (var gr in hGen3D.EL_PRITERO2s)
                {
                    if (gr.V3D == h)
                    {
                        hitElement = gr;
                        segmentid = hitElement.SEGM_ID;
                        FILE_ID = hitElement.FILE_ID;
                        LINE_NO = hitElement.LINE_NO;
                        if (gr.V3D.Visible && gr.V3D.Fill.ToString().Right(6) == hitElement.SColor.ToString().Right(6)) { IsBarColor = true; } //Element is Selected  
                        break;
                    }
                }

                if (hitElement != null && hitElement.EL_TBL != null)
                {
                    if (IsBarColor) //already Selected
                    {
                        if (hGen3D.EL_PRITERO2s.Where(r => r.IsSelected).Count() == 1)
                        {
                            hitElement.IsSelected = false;
                        }
                    }
                    else
                    {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            foreach (var rr1 in hGen3D.EL_PRITERO2s.Where(r => r.EL_TBL.EL_REF_FID == hitElement.EL_TBL.EL_REF_FID))
                            {
                                rr1.IsSelected = true;
                            }
                        }
                        else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                        {
                            hitElement.IsSelected = true;
                        }
                        else
                        {
                            foreach (var rr1 in hGen3D.EL_PRITERO2s.Where(r => r.IsSelected))
                            {
                                rr1.IsSelected = false;
                            }
                            hitElement.IsSelected = true;

                        }
                    }
                }

            }

            // The second view's own dimensions are drawn first; the first view's are redrawn after
            // the sync has updated EL_3DMs.
            Show_Dim2();

            // The same sync as in the first view, run in the other direction: EL_PRITERO2s is the
            // source and EL_3DMs is the target.
            var res1 = from r1 in hGen3D.EL_PRITERO2s
                       join r2 in hGen3D.EL_3DMs on r1.EL_ID equals r2.EL_ID
                       where r1.IsSelected != r2.IsSelected
                       select new { eL_PRITERO = r2, IsSelected = r1.IsSelected };

            foreach (var r in res1.ToList())
            {
                r.eL_PRITERO.IsSelected = r.IsSelected;
            }

            Show_Dim();

            Show_ISO();
            Show_ElementInfo();
        }

        private void MainViewPort2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlotTools.CameraResetforCursorPosition(MainViewPort, hGen3D.CII_COOR_TBLs);
        }

        private void MainViewPort2_MouseMove(object sender, MouseEventArgs e)
        {

        }

        private void MainViewPort2_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Draws a dimension from the lowest to the highest SORT among the selected EL_3DMs, using
        /// the CII_EL_TBLs rows whose EL_REF_SORT matches. For example, selected SORTs 3, 7 and 5
        /// give rows 3 and 7. With nothing selected, or a lowest SORT of 0 or less, both rows
        /// become null and only the old dimension is removed. First() throws if no row has the
        /// wanted sort.
        /// </summary>
        public void Show_Dim()
        {
            if (this.hGen3D == null) return;
            CII_EL_TBL cII_EL_TBL1 = new CII_EL_TBL();
            CII_EL_TBL cII_EL_TBL2 = new CII_EL_TBL();
            int MIN_SORT = 0;
            int MAX_SORT = 0;

            if (hGen3D.EL_3DMs.Where(r => r.IsSelected).Count() > 0)
            {
                MIN_SORT = hGen3D.EL_3DMs.Where(r => r.IsSelected).Min(r => r.SORT);
                MAX_SORT = hGen3D.EL_3DMs.Where(r => r.IsSelected).Max(r => r.SORT);
            }

            if (MIN_SORT > 0)
            {
                cII_EL_TBL1 = hGen3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == MIN_SORT).First();
                cII_EL_TBL2 = hGen3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == MAX_SORT).First();
            }
            else
            {
                cII_EL_TBL1 = null;
                cII_EL_TBL2 = null;
            }

            if (MIN_SORT > 0)
            {
                cII_EL_TBL1 = hGen3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == MIN_SORT).First();
                cII_EL_TBL2 = hGen3D.CII_EL_TBLs.Where(r => r.EL_REF_SORT == MAX_SORT).First();
            }

            else
            {
                cII_EL_TBL1 = null;
                cII_EL_TBL2 = null;
            }

            // The old visuals are removed from both viewports. They were added only to
            // SortViewPort, and removing a visual that is not in a collection just returns false.
            if (dIM_3D != null)
            {
                foreach (var gr in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(gr);
                    SortViewPort.Children.Remove(gr);
                }
                foreach (var gr in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(gr);
                    SortViewPort.Children.Remove(gr);
                }
            }

            if (cII_EL_TBL1 != null)
            {
                if (IsViewDim)
                {
                    // Differs from Show_Dim2 only in the coordinate table, the last flag and the
                    // target viewport.
                    dIM_3D = new DIM_3D(cII_EL_TBL1, cII_EL_TBL2, hGen3D.CII_COOR_TBLs, MyPrograms.SGen, false, false);
                    foreach (var gr in dIM_3D.V3Ds)
                    {
                         SortViewPort.Children.Add(gr);
                    }
                    foreach (var gr in dIM_3D.T_V3Ds)
                    {
                        SortViewPort.Children.Add(gr);
                    }
                }
            }
        }

        /// <summary>
        /// Second-view counterpart of Show_Dim: it takes SORT from EL_PRITERO2s and looks the rows
        /// up in CII_EL_TBL2s and CII_COOR_TBL2s.
        /// </summary>
        public void Show_Dim2()
        {
            if (this.hGen3D == null) return;

            CII_EL_TBL cII_EL_TBL1 = new CII_EL_TBL();
            CII_EL_TBL cII_EL_TBL2 = new CII_EL_TBL();
            int MIN_SORT = 0;
            int MAX_SORT = 0;

            if (hGen3D.EL_PRITERO2s.Where(r => r.IsSelected).Count() > 0)
            {
                MIN_SORT = hGen3D.EL_PRITERO2s.Where(r => r.IsSelected).Min(r => r.SORT);
                MAX_SORT = hGen3D.EL_PRITERO2s.Where(r => r.IsSelected).Max(r => r.SORT);
            }

            if (MIN_SORT > 0)
            {
                cII_EL_TBL1 = hGen3D.CII_EL_TBL2s.Where(r => r.EL_REF_SORT == MIN_SORT).First();
                cII_EL_TBL2 = hGen3D.CII_EL_TBL2s.Where(r => r.EL_REF_SORT == MAX_SORT).First();
            }
            else
            {
                cII_EL_TBL1 = null;
                cII_EL_TBL2 = null;
            }

            if (MIN_SORT > 0)
            {
                cII_EL_TBL1 = hGen3D.CII_EL_TBL2s.Where(r => r.EL_REF_SORT == MIN_SORT).First();
                cII_EL_TBL2 = hGen3D.CII_EL_TBL2s.Where(r => r.EL_REF_SORT == MAX_SORT).First();
            }
            else
            {
                cII_EL_TBL1 = null;
                cII_EL_TBL2 = null;
            }

            if (dIM_3D2 != null)
            {
                foreach (var gr in dIM_3D2.V3Ds)
                {
                    MainViewPort2.Children.Remove(gr);
                    SortViewPort2.Children.Remove(gr);
                }
                foreach (var gr in dIM_3D2.T_V3Ds)
                {
                    MainViewPort2.Children.Remove(gr);
                    SortViewPort2.Children.Remove(gr);
                }
            }

            if (cII_EL_TBL1 != null)
            {
                if (IsViewDim2)
                {
                    dIM_3D2 = new DIM_3D(cII_EL_TBL1, cII_EL_TBL2, hGen3D.CII_COOR_TBL2s, MyPrograms.SGen, false, true);
                    foreach (var gr in dIM_3D2.V3Ds)
                    {
                        SortViewPort2.Children.Add(gr);
                    }
                    foreach (var gr in dIM_3D2.T_V3Ds)
                    {
                        SortViewPort2.Children.Add(gr);
                    }
                }
            }
        }

        /// <summary>
        /// ContentRendered fires once, after the first render, which is when the cameras are set
        /// and the model is built. The first view looks along (-1,-1,-1) and the second straight
        /// down negative Z, both with Y up.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            MainViewPort.SetView(
                new Point3D(0, 0, 0),
                new Vector3D(-1, -1, -1), // lookDirection
                new Vector3D(0, 1, 0),    // upDirection
                0);

            MainViewPort2.SetView(
                new Point3D(0, 0, 0),
                new Vector3D(0, 0, -1), // lookDirection
                new Vector3D(0, 1, 0),    // upDirection
                0);

            
            ShowPlot();
            Show_SegmentInfo();
        }

        /// <summary>
        /// Each view is built in the same order: reset the viewport, build its element collection,
        /// add the visuals, zoom to fit, then store the camera position. The position must be read
        /// after the zoom so that F10 returns to the fitted view.
        /// </summary>
        private void ShowPlot()
        {
            // The first argument picks which collection is filled: true fills EL_3DMs for the
            // first view and false fills EL_PRITERO2s for the second.
            PlotTools.ViewPortReset(MainViewPort, SortViewPort);
            // The first argument picks which collection is filled: true fills EL_3DMs for the
            // first view and false fills EL_PRITERO2s for the second.
            PlotTools.Create_Elements3D_hGen(true, hGen3D, S_LINE_SPEC_TBLs, S_PIPE_SPEC_TBLs, IsAreaKey, IsPipeSpecKey);

            foreach (var v in hGen3D.EL_3DMs)
            {
                SortViewPort.Children.Add(v.V3D);
            }

            PlotTools.ZoomAll_hGen(hGen3D.EL_3DMs, 1, MainViewPort);

            cameraDefaultPosition = MainViewPort.Camera.Position;

            PlotTools.ViewPortReset(MainViewPort2, SortViewPort2);
            PlotTools.Create_Elements3D_hGen(false, hGen3D, S_LINE_SPEC_TBLs, S_PIPE_SPEC_TBLs, IsAreaKey, IsPipeSpecKey);


            foreach (var v in hGen3D.EL_PRITERO2s)
            {
                SortViewPort2.Children.Add(v.V3D);
            }

            PlotTools.ZoomAll_hGen(hGen3D.EL_PRITERO2s, 1, MainViewPort2);

            cameraDefaultPosition2 = MainViewPort2.Camera.Position;

        }

        /// <summary>
        /// WPF reports F10 as a system key, so it arrives in SystemKey rather than Key. It restores
        /// the stored position and look direction, then zooms to fit again.
        /// </summary>
        private void MainViewPort_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.hGen3D == null) return;
            if (e.SystemKey == Key.F10)
            {
                MainViewPort.SetView(
                    cameraDefaultPosition,
                    new Vector3D(-1, -1, -1), // lookDirection
                    new Vector3D(0, 1, 0),    // upDirection
                    0);

                PlotTools.ZoomAll_hGen(hGen3D.EL_3DMs, 1, MainViewPort);
            }
        }

        /// <summary>
        /// Plus and minus scale ViewOptions.TxtGPS by 10 percent each press, so 1.0 becomes 1.1 and
        /// then 1.21. Both dimension sets are rebuilt on every key press, not just these two.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Add)
            {
                ViewOptions.TxtGPS *= 1.1;
            }
            else if (e.Key == Key.Subtract)
            {
                ViewOptions.TxtGPS *= 0.9;
            }

            Show_Dim();
            Show_Dim2();
        }

        /// <summary>
        /// Clears the image when nothing is selected in the first view or no PDFs are loaded;
        /// otherwise it loads through the checkbox handler.
        /// </summary>
        private void Show_ISO()
        {
            if (hGen3D.EL_3DMs.Where(r => r.IsSelected).Count() == 0 || sPDFs.Count() == 0)
            {
                imgPDF.Source = null;
            }
            else
                ChkViewC2ISO_Click(null,null);
        } 

        /// <summary>
        /// Only the first selected element in EL_3DMs order picks the PDF, found by FILE_ID. If no
        /// PDF matches, the previous image stays on screen.
        /// </summary>
        private void ChkViewC2ISO_Click(object sender, RoutedEventArgs e)
        {
            var selected = hGen3D.EL_3DMs.Where(r => r.IsSelected).FirstOrDefault();
            if(selected != null)
            {
                SPDF pDF = sPDFs.Where(r1 => r1.FILE_ID == selected.FILE_ID).FirstOrDefault();
                if (pDF != null)
                {

                    SPDF.Loadpdf(imgPDF, pDF.Path_sPDF, chkViewC2ISO.IsChecked.Value, pDF.IsC2ISO, pDF.IsWithDesignISO);
                }

                var sPDF2s = sPDFs.Select(r1 => new { FILE_ID = r1.FILE_ID, Name_PDF2 = r1.Name_PDF2 });

            }
        }

        /// <summary>
        /// Setting IsChecked in code does not raise the checkbox's Click event, so the handler is
        /// called directly after the toggle to reload with the new state.
        /// </summary>
        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool Val = chkViewC2ISO.IsChecked.Value;
            chkViewC2ISO.IsChecked = !Val;
            ChkViewC2ISO_Click(null, null);
        }

        /// <summary>
        /// Summarises the selected EL_3DMs from their EL_TBL rows, with each distinct line number,
        /// NPS and line class joined by commas.
        /// </summary>
        private void Show_ElementInfo()
        {
            string txt = "";
            var cII_EL_TBLs = hGen3D.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TBL).ToList();

            if (cII_EL_TBLs.Count == 0)
            {
                txt = "No Selected Elements";
            }

            var ELLines = cII_EL_TBLs.Select(r => r.EL_REF_LINENO).ToList().Distinct();
            if (ELLines.Count() == 0) txt = "Line No: -"; else txt = "Line No: " + string.Join(",", ELLines);
            var ELLines2 = cII_EL_TBLs.Select(r => r.EL_REF_PSIZE.PSize_NPS()).ToList().Distinct();
            if (ELLines2.Count() == 0) txt += "\r\nNPS: -"; else txt += "\r\nNPS: " + string.Join(",", ELLines2);
            var ELLines3 = cII_EL_TBLs.Select(r => r.EL_REF_PIPESPEC).ToList().Distinct();
            if (ELLines3.Count() == 0) txt += "\r\nLine Class: -"; else txt += "\r\nLine Class: "+ string.Join(",", ELLines3);

            // Distinct on anonymous objects compares every property by value, so each size and
            // schedule pair appears once.
            var psGams = cII_EL_TBLs.Select(r => new { EL_REF_PSIZE = r.EL_REF_PSIZE, EL_REF_PSCH = r.EL_REF_PSCH }).ToList().Distinct();

            txt += "\r\nPipe Schedules: " + string.Join(", ", psGams.Select(r => r.EL_REF_PSIZE.PSize_NPS() + "\": " + r.EL_REF_PSCH));


            // Inside diameter is EL_OD minus twice the wall thickness for the size and schedule.
            // For example, OD 168.3 and thickness 7.11 give 154.080.
            var IDs = cII_EL_TBLs.Select(r => new
            {
                EL_OD = r.EL_OD,
                NPS = r.EL_REF_PSIZE.PSize_NPS(),
                PTHK = MyFunctions.PipeThk( r.EL_REF_PSIZE.PSize_NPS(), r.EL_REF_PSCH).ToDouble()
            }).ToList().Distinct();

            txt += "\r\nInside Diameters: " + string.Join(", ", IDs.Select(r => r.NPS + "\": " + (r.EL_OD - 2 * r.PTHK).ToString("0.000") + " " + EL_PRITERO.UNIT_L));
            txtElementInfo.Text = txt; 
        }

        /// <summary>
        /// Summarises every row of CII_EL_TBLs, selected or not: pipe length per size, then elbows,
        /// reducers, tees and the start and end elevations. Sizes are ordered by the numeric value
        /// of EL_REF_PSIZE, largest first, and the first group opens each line while the rest are
        /// appended after commas. First() throws when the table is empty.
        /// </summary>
        private void Show_SegmentInfo()
        {
            string txt = "";
            var cii_EL_TBLs = hGen3D.CII_EL_TBLs;

            var lengts = from r in cii_EL_TBLs
                         group r by r.EL_REF_PSIZE into gr
                         orderby gr.Key.ToInt32() descending
                         select new { NPS = gr.Key.PSize_NPS(), Length = gr.Sum(x => x.EL_LEN)};

            txt = string.Format("Piping Length: {0} {1} [{2}{3}]", lengts.First().Length.Round(0), EL_PRITERO.UNIT_L, lengts.First().NPS, '"');

            foreach (var r in lengts.Skip(1))
            {
                txt += string.Format(", {0} {1} [{2}{3}]", r.Length.Round(0), EL_PRITERO.UNIT_L, r.NPS, '"');
            }

            // Only rows with EL_BENDAUX above zero are elbows. They are joined to their bend rows
            // and grouped by size and rounded angle, so 89.6 and 90.2 degrees both count under 90.
            var elbows = from r1 in cii_EL_TBLs
                         where r1.EL_BENDAUX>0
                         join r2 in hGen3D.CII_BEND_TBLs on r1.EL_BENDAUX equals r2.BEND_ID
                         select new { EL_REF_PSIZE = r1.EL_REF_PSIZE, DEG = r2.BEND_DEG.Round(0) };

            var elbow2 = from r in elbows
                         group r by new { EL_REF_PSIZE = r.EL_REF_PSIZE, DEG = r.DEG } into gr
                         orderby gr.Key.EL_REF_PSIZE.ToInt32() descending
                         select new { NPS = gr.Key.EL_REF_PSIZE.PSize_NPS(), DEG = gr.Key.DEG, COUNT = gr.Count() };

            if (elbow2.Count() == 0)
            {
                txt += "\r\nElbow Count: None";
            }
            else
            {
                txt += string.Format("\r\nElbow Count: {0} ea [{1}{2} {3} °]", elbow2.First().COUNT, elbow2.First().NPS, '"', elbow2.First().DEG);
                foreach (var r in elbow2.Skip(1))
                {
                    txt += string.Format(", {0} ea [{1}{2} {3} °]", r.COUNT, r.NPS, '"', r.DEG);
                }
            }

            // The larger of the two reducer diameters always goes in OD1, so 168.3/114.3 and
            // 114.3/168.3 fall into one group.
            var reduc = from r1 in cii_EL_TBLs
                        where r1.EL_REDAUX > 0
                        join r2 in hGen3D.CII_REDU_TBLs on r1.EL_REDAUX equals r2.REDU_ID
                        select new
                        {
                            OD1 = r2.REDU_REF_DIA1 > r2.REDU_DIA2 ? r2.REDU_REF_DIA1 : r2.REDU_DIA2,
                            OD2 = r2.REDU_REF_DIA1 > r2.REDU_DIA2 ? r2.REDU_DIA2 : r2.REDU_REF_DIA1
                        };

            var reduc2 = from r in reduc
                         group r by new { OD1 = r.OD1, OD2 = r.OD2} into gr
                         orderby gr.Key.OD1 descending
                         select new { NPS1 = gr.Key.OD1.NPSFROMOD(EL_PRITERO.UNIT_L.ToString()), NPS2 = gr.Key.OD2.NPSFROMOD(EL_PRITERO.UNIT_L.ToString()), COUNT = gr.Count() };

            if(reduc2.Count() == 0)
            {
                txt += "\r\nReducer Count: None";
            }
            else
            {
                txt += string.Format("\r\nReducer Count: {0} ea [{1}{2}x{3}{4}]", reduc2.First().COUNT, reduc2.First().NPS1, '"', reduc2.First().NPS2, '"');
                foreach (var r in reduc2.Skip(1))
                {
                    txt += string.Format(", {0} ea [{1}{2}x{3}{4}]", r.COUNT, r.NPS1, '"', r.NPS2, '"');
                }
            }

            // Tees are found by pairing every row with every later row by EL_REF_SORT, so the work
            // grows with the square of the row count. A pair counts when the two rows share a node
            // and the absolute dot product of their direction vectors is below 0.9. For unit
            // vectors, that means an angle between about 26 and 154 degrees: perpendicular runs
            // give 0 and qualify, while straight runs give ±1 and do not. The first half checks
            // r1's EL_TO node and skips rows whose r1 is a bend; the second checks r1's EL_FROM
            // node. Union drops records with an equal ID and size pair, so one node found by
            // several pairs counts once per size pair.
            var tees = cii_EL_TBLs.SelectMany( r1 => cii_EL_TBLs, (r1,r2)=> new {r1 = r1, r2 = r2})
                .Where( a => a.r1.EL_REF_SORT < a.r2.EL_REF_SORT &&
                                   a.r1.EL_BENDAUX == 0 && (a.r1.EL_TO == a.r2.EL_FROM || a.r1.EL_TO == a.r2.EL_TO) && 
                                   (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ ).Abs()  < 0.9)
                .Select(a => new { ID = a.r1.EL_TO, PSIZE1 = a.r1.EL_REF_PSIZE.ToInt32() >= a.r2.EL_REF_PSIZE.ToInt32() ? a.r1.EL_REF_PSIZE : a.r2.EL_REF_PSIZE,
                                                          PSIZE2 = a.r1.EL_REF_PSIZE.ToInt32() >= a.r2.EL_REF_PSIZE.ToInt32() ? a.r2.EL_REF_PSIZE : a.r1.EL_REF_PSIZE})
                .Union(cii_EL_TBLs.SelectMany(r1 => cii_EL_TBLs, (r1, r2) => new { r1 = r1, r2 = r2})
                .Where(a => a.r1.EL_REF_SORT < a.r2.EL_REF_SORT &&
                                     (a.r1.EL_FROM == a.r2.EL_FROM || a.r1.EL_FROM == a.r2.EL_TO) &&
                                     (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() < 0.9)
                .Select(a => new { ID = a.r1.EL_FROM, PSIZE1 = a.r1.EL_REF_PSIZE.ToInt32() >= a.r2.EL_REF_PSIZE.ToInt32() ? a.r1.EL_REF_PSIZE : a.r2.EL_REF_PSIZE,
                                                     PSIZE2 = a.r1.EL_REF_PSIZE.ToInt32() >= a.r2.EL_REF_PSIZE.ToInt32() ? a.r2.EL_REF_PSIZE : a.r1.EL_REF_PSIZE}));

            // Tees are counted per size label, with the larger size first, for example one label
            // per distinct PSIZE1 and PSIZE2 pair.
            var tes2 = from r in tees
                       group r by new { SIZE = r.PSIZE1.PSize_NPS() + "\"x" + r.PSIZE2.PSize_NPS() + "\"" } into gr 
                       select new {TSIZE = gr.Key.SIZE, COUNT = gr.Count() };
            if (tees.Count() == 0)
            {
                txt += "\r\nTEE Count: None";
            }
            else
            {
                txt += string.Format("\r\nTEE Count: {0} ea [{1}]", tes2.First().COUNT, tes2.First().TSIZE);
                foreach (var r in tes2.Skip(1))
                {
                    txt += string.Format(", {0} ea [{1}]", r.COUNT, r.TSIZE);
                }
            }
            // Elevations come from COOR_Y of the segment's start and end nodes, rounded to whole
            // units, and the delta is end minus start. For example, 1200 and 3500 give 2300.
            // First() throws if a node is missing from CII_COOR_TBLs.
            var n1_y = hGen3D.CII_COOR_TBLs.Where(r => r.COOR_NODE == hGen3D.REF_SEGM_TBL.SEGM_SNODE).First();
            var n_y = n1_y.COOR_Y.Round(0);
            txt += string.Format("\r\nElevation of Start: {0} {1}", n_y, EL_PRITERO.UNIT_L);

            var n2_y = hGen3D.CII_COOR_TBLs.Where(r => r.COOR_NODE == hGen3D.REF_SEGM_TBL.SEGM_ENODE).First();
            var n2__y = n2_y.COOR_Y.Round(0);
            txt += string.Format("\r\nElevation of End: {0} {1}", n2__y, EL_PRITERO.UNIT_L);
            txt += string.Format("\r\nElevation (Δ): {0} {1}", n2__y-n_y, EL_PRITERO.UNIT_L);

            txtSegmentInfo.Text = txt;
        }
    }
}

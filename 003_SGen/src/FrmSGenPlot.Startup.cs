/*
 * Builds and refreshes a 3D WPF plot window for two SGen models: one is used in design mode
 * (sGen_3D) and the other supplies the CII element and support visuals (sGen_CII). The constructor
 * stores both models and the owning FrmSGen, places the window, and starts a half-second timer
 * that blinks flow markers. ShowPlot_SGen3D drives a full refresh: it initialises the plot, draws
 * elements, supports and flows, fits the camera on a fresh design model, then rebinds the group,
 * segment, line, file and element lists. The Show_* methods follow one pattern: take their visuals
 * out of MainViewPort, optionally drop the cached visual list, rebuild it only when empty, and add
 * it back.
 */
using RalleTro;
using RalleTro.Tools;
using RalleTro.Steel;

using System;
using System.Collections.Generic;
using System.Linq;

using HelixToolkit.Wpf;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

using System.Windows.Threading;

namespace S_Gen
{
    public partial class FrmSGenPlot : Window
    {
        public Point3D cameraDefaultPosition;
        public Point3D cameraDefaultTarget;

        /// <summary>
        /// Model shown in design mode; also the source of flows, element tables and the test-mode
        /// database load.
        /// </summary>
        public SGen sGen_3D = null;
        /// <summary>
        /// Model whose EL_3DMs and SUPP_3DMs feed the CII-side properties below; ShowPlot_SGen3D
        /// also binds its lists when not in design mode.
        /// </summary>
        public SGen sGen_CII = null;
        public FrmSGen frmSGen;

        private DIM_3D dIM_3D;

        /// <summary>
        /// Returns the live list of sGen_3D when it exists, otherwise a new empty list on each
        /// call, so items added to that empty list reach no model.
        /// </summary>
        public List<EL_3D> EL_3Ds 
        {
            get 
            {
                if (sGen_3D != null)
                    return sGen_3D.EL_3Ds;
                return new List<EL_3D>();
            }
        }

        public List<SUPP_3D> SUPP_3Ds
        {
            get
            {
                if (sGen_3D != null)
                    return sGen_3D.SUPP_3Ds;
                return new List<SUPP_3D>();
            }
        }


        /// <summary>
        /// Same rule as EL_3Ds, but reads from sGen_CII.
        /// </summary>
        public List<EL_PRITERO> EL_3DMs
        {
            get
            {
                if (sGen_CII != null)
                    return sGen_CII.EL_3DMs;
                return new List<EL_PRITERO>();
            }
        }

        public List<SUPP_PRITERO> SUPP_3DMs
        {
            get
            {
                if (sGen_CII != null)
                    return sGen_CII.SUPP_3DMs;
                return new List<SUPP_PRITERO>();
            }
        }

        public SelectionModes SelectionMode { get; set; } = SelectionModes.Segment;

        public SegDirModes SegDirMode = SegDirModes.SelectedOnly;

        private ShiftCoordsbyBends shiftCoordsbyBends { get; set; }

        /// <summary>
        /// True when at least one design-model element has IsSelected set; a missing model or list
        /// counts as nothing selected rather than throwing.
        /// </summary>
        private bool IsSGen_3D_EL_Selected
        {
            get
            {
                if (sGen_3D == null || sGen_3D.EL_3Ds == null) return false;
                return sGen_3D.EL_3Ds.Where(r => r.IsSelected).Count() > 0;
            }
        }

        /// <summary>
        /// Same check as IsSGen_3D_EL_Selected, applied to the CII element visuals.
        /// </summary>
        private bool IsSGen_CII_EL_Selected
        {
            get
            {
                if (sGen_CII == null || sGen_CII.EL_3DMs == null) return false;
                return sGen_CII.EL_3DMs.Where(r => r.IsSelected).Count() > 0;
            }
        }

        /// <summary>
        /// Same selection check for design-model supports.
        /// </summary>
        private bool IsSGen_3D_SUPP_Selected
        {
            get
            {
                if (sGen_3D == null || sGen_3D.SUPP_3Ds == null) return false;
                return sGen_3D.SUPP_3Ds.Where(r => r.IsSelected).Count() > 0;
            }
        }

        /// <summary>
        /// Same selection check for CII support visuals.
        /// </summary>
        private bool IsSGen_CII_SUPP_Selected
        {
            get
            {
                if (sGen_CII == null || sGen_CII.SUPP_3DMs == null) return false;
                return sGen_CII.SUPP_3DMs.Where(r => r.IsSelected).Count() > 0;
            }
        }

        private List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();
        public List<NODE_3D> nODE_3Ds = new List<NODE_3D>();
        public List<RESTNOTE_3D> SUPPTAG_3Ds = new List<RESTNOTE_3D>();
        /// <summary>
        /// These list boxes are created in code; ShowPlot_SGen3D sets their ItemsSource on every
        /// refresh.
        /// </summary>
        public ListBox LstEL = new ListBox();
        public ListBox LstSEGM = new ListBox();
        public ListBox LstGRP = new ListBox();
        public ListBox LstLINE = new ListBox();
        public ListBox LstFILE = new ListBox();

        public bool IsAutoZoom = false;
        /// <summary>
        /// Drives timer_Tick, which blinks the selected flow markers; the constructor starts it.
        /// </summary>
        public DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(0.5) };
        /// <summary>
        /// Drives the node pointer blink; the constructor wires its Tick handler but does not start
        /// it.
        /// </summary>
        public DispatcherTimer timerforNodePointer { get; set; } = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        private MeshNodePointer3D meshNodePointer3D { get; set; }

        //dIM 초기화 파라매터
        private EL_PRITERO dIM_EL_PRITERO_From = null;
        private EL_3D dIM_EL_3D_To = null;

        private List<CII_COOR_TBL> dIM_CII_COOR_TBLs { get; set; } = new List<CII_COOR_TBL>();

        /// <summary>
        /// Flips between 1 and -1 on each timer_Tick and decides which end of a selected flow is
        /// visible.
        /// </summary>
        private int iToggle = 1;
        public bool IsClosable = false;

        //Click 시작 타이머
        private DateTime mouseclickstartTime = DateTime.MinValue;
        private DateTime cmfrozenbyTime = DateTime.MinValue; //context menu frozenby timer

        public List<StrSteel> StrSteels = new List<StrSteel>();
        private List<SteelMember3D> SteelMember3Ds = new List<SteelMember3D>();

        /// <summary>
        /// The order of steps matters: the models are assigned before the test-mode load and before
        /// the timer starts, because timer_Tick reads sGen_3D.
        /// </summary>
        public FrmSGenPlot(SGen _sGen_3D, SGen _sGen_CII, FrmSGen _frmSGen)
        {
            InitializeComponent();

            sGen_3D = _sGen_3D;
            sGen_CII = _sGen_CII;
            frmSGen = _frmSGen;

            // 두 번째 화면을 찾음
            System.Windows.Forms.Screen secondaryScreen = System.Windows.Forms.Screen.AllScreens.Where(r => r.Primary == false).FirstOrDefault();

            // With no non-primary screen, the window keeps the position from its XAML; otherwise
            // it moves to that screen's top-left corner and maximizes there.
            if (secondaryScreen != null)
            {
                System.Drawing.Rectangle workingArea = secondaryScreen.Bounds;
                this.Top = workingArea.Top;
                this.Left = workingArea.Left;

                this.WindowState = WindowState.Maximized;
            }

            // 테스트 모드 - 기존 저장 파일 로딩
            if (sGen_3D != null && sGen_3D.IsTestMode)
            {
                // Test mode replaces the model content with a fixed local database file.
                string fileName = @"C:\Users\TestUser\Documents\S-Gen(WPF)_.mdb";

                DBLoad_SGen.LoadDB(sGen_3D, fileName);
            }

            timer.Tick += timer_Tick;
            timer.Start();

            timerforNodePointer.Tick += timerforNodePointer_Tick;

            // The comparison list starts hidden, and two grid columns are collapsed to zero pixels
            // so they take no space.
            this.lstComparison.Visibility = System.Windows.Visibility.Hidden;
            this.colWidht2.Width = new GridLength(0, GridUnitType.Pixel);
            this.colWidht3.Width = new GridLength(0, GridUnitType.Pixel);

            // This is a static system event, so the handler keeps receiving power changes for as
            // long as it stays subscribed.
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;

        }

        /// <summary>
        /// Minimizes the window on suspend and restores it to Normal on resume; other power modes
        /// leave it unchanged.
        /// </summary>
        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                this.WindowState = WindowState.Normal;
            }
        }
        /// <summary>
        /// Nothing blinks until the design model has flows and at least one CII element row with
        /// EL_REF_AVAIL set.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (sGen_3D == null || sGen_3D.FLOW_3Ds == null || sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Count() == 0) return;

            // Each tick reverses the sign, so a selected flow shows its start marker for 0.5 s,
            // then its end marker for 0.5 s, and so on.
            this.iToggle *= -1;

            // Only flows that are both valid and selected alternate; selected but invalid flows
            // keep whatever visibility they had.
            foreach (var item in sGen_3D.FLOW_3Ds.Where(r => r.IsValid && r.IsSelected))
            {
                if (iToggle > 0)
                {
                    item.IsVisible_S = true;
                    item.IsVisible_E = false;
                }
                else
                {
                    item.IsVisible_E = true;
                    item.IsVisible_S = false;
                }

            }

            // Unselected flows are hidden at both ends on every tick, so a deselected flow stops
            // blinking within half a second.
            foreach (var item in sGen_3D.FLOW_3Ds.Where(r => !r.IsSelected))
            {
                item.IsVisible_S = false;
                item.IsVisible_E = false;
            }
        }

        /// <summary>
        /// Blinks the node pointer in SortViewPort every 500 ms by adding it on one tick and
        /// removing it on the next; once the comparison list has no selection, it clears the
        /// pointer from both viewports and stops itself.
        /// </summary>
        private void timerforNodePointer_Tick(object sender, EventArgs e)
        {
            if (lstComparison.SelectedItem == null)
            {
                MainViewPort.Children.Remove(meshNodePointer3D);
                this.SortViewPort.Children.Remove(meshNodePointer3D);

                timerforNodePointer.Stop();
                return;
            }

            if (this.SortViewPort.Children.Contains(meshNodePointer3D))
            {
                MainViewPort.Children.Remove(meshNodePointer3D);
                this.SortViewPort.Children.Remove(meshNodePointer3D);
            }
            else
            {
                this.SortViewPort.Children.Add(meshNodePointer3D);
            }
        }

        /// <summary>
        /// Exits early under the same condition as timer_Tick: no model, or no element row with
        /// EL_REF_AVAIL.
        /// </summary>
        public void ShowPlot_SGen3D(RalleTro.Tools.SGenRunModes sGenRunMode)
        {
            if (sGen_3D == null || sGen_3D.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Count() == 0) return;

            sGen_3D.Plot_Initialize(sGenRunMode);

            if (sGenRunMode == SGenRunModes.DesignMode)
            {
                frmSGen.UpdateStressSketch(this.sGen_3D.REF_FILES_TBLs, this.sGen_3D.config_SGen.DFOLDER, this.sGen_3D);
            }

            // Evaluated before the element views are built, so it records whether the form is in
            // design mode with a design model that had no elements at entry. It uses the form's
            // run mode, not the sGenRunMode argument.
            bool bCondtoRunOpen = this.frmSGen.SGenRunMode == SGenRunModes.DesignMode && (sGen_3D.EL_3Ds == null || sGen_3D.EL_3Ds.Count == 0);

            //ELEMENT 표시 
            Show_Elements_SGen3D(sGenRunMode, false, true);

            //SUPP 표시 
            Show_Supports_SGen3D(sGenRunMode, false, true);

            // Flows are rebuilt from an empty list on every refresh, so flow markers from the
            // previous plot are discarded before Show_Flows runs.
            sGen_3D.FLOW_3Ds = new List<FLOW_3D>();
            Show_Flows();

            // The lists bound below come from the design model in design mode and from the CII
            // model in every other mode.
            SGen sGen = sGenRunMode == SGenRunModes.DesignMode ? sGen_3D : sGen_CII;

            // Fits the camera only when the model started empty and the element build produced
            // elements, so later refreshes keep the user's view.
            if (bCondtoRunOpen && sGen_3D.EL_3Ds.Count() > 0)
            {
                var cII_EL_TBLs = this.sGen_3D.CII_EL_TBLs;

                // The bounds come from both end points of each element; for example, ends at X =
                // 5..12 and X = -3..7 give zoomminX = -3 and zoommaxX = 12.
                double zoomminX = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.X).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.X)).Min();
                double zoomminY = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.Y).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.Y)).Min();
                double zoomminZ = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.Z).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.Z)).Min();

                double zoommaxX = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.X).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.X)).Max();
                double zoommaxY = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.Y).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.Y)).Max();
                double zoommaxZ = sGen_3D.EL_3Ds.Select(r => r.PT_FROM.Z).Union(sGen_3D.EL_3Ds.Select(r => r.PT_TO.Z)).Max();

                Point3D c = new Point3D(0.5 * (zoomminX + zoommaxX), 0.5 * (zoomminY + zoommaxY), 0.5 * (zoomminZ + zoommaxZ));
                //initial default offset
                Vector3D d = EL_PRITERO.IsZUp ? new Vector3D(1, 1, -1) : new Vector3D(-1, -1, -1);
                d.Normalize();

                Point3D p; 
                p = new Point3D();

                // The bounding-box corners are passed with both Y values doubled.
                double km = MyFunctions.Dis(zoomminX, 2 * zoomminY, zoomminZ, zoommaxX, 2 * zoommaxY, zoommaxZ);
                // The larger value wins, so even a tiny model gets a minimum camera distance
                // scaled by the length unit factor and EL_PRITERO.GPS.
                double model_Distance = Math.Max(km, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.m ? 1.0 : 0.03937007874015748) * EL_PRITERO.GPS);

                // The camera sits model_Distance back from the centre against d; for example, c =
                // (0,0,0), distance 1000 and d ≈ (0.577, 0.577, -0.577) give p ≈ (-577, -577,
                // 577).
                p.X = c.X - model_Distance * d.X;
                p.Y = c.Y - model_Distance * d.Y;
                p.Z = c.Z - model_Distance * d.Z;


                MainViewPort.Orthographic = true;
                (MainViewPort.Camera as OrthographicCamera).Width = model_Distance * 1.1;


                // The look vector is d scaled back by model_Distance, so it runs from p to the
                // centre c. The up axis is Z or Y to match EL_PRITERO.IsZUp, and the view change
                // is animated over 500.
                MainViewPort.SetView(p, new Vector3D(d.X * model_Distance, d.Y * model_Distance, d.Z * model_Distance), EL_PRITERO.IsZUp ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0), 500);

            }

            //Group 정보 표시
            LstGRP.ItemsSource = null;
            // Setting ItemsSource to null first forces the list to rebind even when the new query
            // gives the same items.
            LstGRP.ItemsSource = sGen.SegGroups.OrderBy(r => r.SORT);  //SORT 2020-10-28

            //SEGMENT 표시
            LstSEGM.ItemsSource = null;
            // Only valid segments of types 0, 1 and 2 are listed.
            LstSEGM.ItemsSource = sGen.Segments.Where(r => r.IsValid && (r.SEGM_TYPE == 0 || r.SEGM_TYPE == 1 || r.SEGM_TYPE == 2)).OrderBy(r => r.SORT);  //SORT 2020-10-28

            //LINE 표시
            LstLINE.ItemsSource = null;
            LstLINE.ItemsSource = sGen.SegLines.OrderBy(r => r.SORT);  //SORT 2020-10-28

            //File 표시
            frmSGen.lstFILE.ItemsSource = null;
            // The file sort is updated before the new ItemsSource is assigned, and the column
            // widths are adjusted afterwards.
            frmSGen.UpdateFileSort(frmSGen.chkSortperNode.IsChecked.Value);
            frmSGen.lstFILE.ItemsSource = sGen.REF_FILES_TBLs.OrderBy(r => r.SORT);  //SORT
            frmSGen.AdjustColumnWidthforlistFILE();

            //ELEMENT 표시
            LstEL.ItemsSource = null;
            LstEL.ItemsSource = sGen.EL_3Ds.Where(r => r.IsValid);
        }
        /// <summary>
        /// With isShow false this only removes the current visuals from the viewport. With
        /// isToReCreate false and a non-empty cache, the cached visuals are added back without
        /// being rebuilt.
        /// </summary>
        public void Show_Elements_SGenCII(SGen _sGen_CII, RalleTro.Tools.SGenRunModes sGenRunMode, bool isToReCreate, bool isShow)
        {
            if (_sGen_CII == null) return;

            foreach (var item in _sGen_CII.EL_3DMs)
            {
                MainViewPort.Children.Remove(item.V3D);
            }

            if (isToReCreate) { _sGen_CII.EL_3DMs.Clear(); }

            if (isShow)
            {
                if (_sGen_CII.EL_3DMs.Count() == 0)
                {
                    // CII tables take priority; reference PDF reports are used only when the CII
                    // element table is empty, and reports whose sReport is null are skipped.
                    if (_sGen_CII.CII_EL_TBLs.Count() > 0)
                    {
                        RalleTro.PlotTools.Create_Elements3D_sGen_CII(_sGen_CII.CII_EL_TBLs, _sGen_CII.CII_BEND_TBLs, _sGen_CII.CII_RIGID_TBLs, _sGen_CII.CII_COOR_TBLs, _sGen_CII.EL_3DMs, this.frmSGen.SGenRunMode);
                    }
                    else
                    {
                        foreach (var sPDF in frmSGen.sPDFs_Ref)
                        {
                            if (sPDF.sReport != null)
                            {
                                RalleTro.PlotTools.Create_Elements3D_sReport(null, sPDF, sPDF.IsLatest, true);
                                _sGen_CII.EL_3DMs.AddRange(sPDF.sReport.EL_3DMs);
                            }
                        }
                    }

                }

                foreach (var item in _sGen_CII.EL_3DMs)
                {
                    MainViewPort.Children.Add(item.V3D);
                }
            }
        }

        /// <summary>
        /// Follows the same remove, clear, rebuild-if-empty and add pattern as
        /// Show_Elements_SGenCII, but works with the L3D visual of each element and always builds
        /// from the given reference PDFs.
        /// </summary>
        public void Show_Elements_SGenM(List<SPDF> sPDFs_Ref, RalleTro.S_GenM.SGenM sGenM, bool isToReCreate, bool isShow)
        {
            if (sGenM == null) return;

            foreach (var item in sGenM.EL_3DMs)
            {
                MainViewPort.Children.Remove(item.L3D);
            }

            if (isToReCreate) { sGenM.EL_3DMs.Clear(); }

            if (isShow)
            {
                if (sGenM.EL_3DMs.Count() == 0)
                {
                    foreach (var item2 in sPDFs_Ref)
                    {
                        bool isDeterminedSize = true;
                        bool isDeterminedColor = true;

                        int iViewModeGeo = 1; // 색상 테이블로 표시, 고정 사이즈;  0=일반표시, 1=스트레스표시, 2=피팅표시, 3=감육표시

                        RalleTro.PlotTools.Create_Elements3D_sGenM(item2, isDeterminedSize, isDeterminedColor, iViewModeGeo);

                        // Each PDF's elements are appended, so with several reference PDFs the
                        // shared list holds the elements of all of them.
                        sGenM.EL_3DMs.AddRange(item2.sGenM.EL_3DMs);
                    }
                }

                foreach (var item in sGenM.EL_3DMs)
                {
                    MainViewPort.Children.Add(item.L3D);
                }
            }
        }

        /// <summary>
        /// Each support owns several visuals in V3Ds, so removal and addition loop over every
        /// visual of every support.
        /// </summary>
        public void Show_Supports_SGenCII(SGen _sGen_CII, RalleTro.Tools.SGenRunModes sGenRunMode, bool isToReCreate, bool isShow)
        {
            if (_sGen_CII == null) return;

            foreach (var item in _sGen_CII.SUPP_3DMs)
            {
                foreach (var item2 in item.V3Ds)
                {
                    MainViewPort.Children.Remove(item2);
                }
            }

            if (isToReCreate)
            {
                _sGen_CII.SUPP_3DMs.Clear();
            }

            if (isShow)
            {
                bool isDeterminedSize = true;
                // Stress colouring is used in every mode except design mode, and forces are drawn
                // only after a stress run.
                bool isWithStressColor = sGenRunMode != SGenRunModes.DesignMode;

                bool isWithForce = sGenRunMode == SGenRunModes.AfterStress;

                if (_sGen_CII.SUPP_3DMs.Count() == 0)
                {
                    if (_sGen_CII.CII_EL_TBLs.Count() > 0)
                    {
                        RalleTro.PlotTools.Create_Supports3D_sGen_CII(_sGen_CII.CII_EL_TBLs, _sGen_CII.CII_BEND_TBLs, _sGen_CII.CII_RIGID_TBLs, _sGen_CII.CII_REST_TBLs, _sGen_CII.CII_HGRD_TBLs, _sGen_CII.CII_COOR_TBLs, _sGen_CII.PCF_SEGM_TBLs, _sGen_CII.SUPP_3DMs, _sGen_CII.IsJacketPiping, isDeterminedSize, isWithStressColor, isWithForce);
                    }
                    else
                    {
                        foreach (var sPDF in frmSGen.sPDFs_Ref)
                        {
                            if (sPDF.sReport != null)
                            {
                                // In this report fallback, the colour and force flags computed
                                // above are not passed on; fixed values are used instead.
                                RalleTro.PlotTools.Create_Supports3D_sReport(sPDF.sReport, sPDF.IsLatest, false, true, false, false);
                                _sGen_CII.SUPP_3DMs.AddRange(sPDF.sReport.SUPP_3DMs);
                            }
                        }
                    }

                }

                foreach (var item in _sGen_CII.SUPP_3DMs)
                {
                    foreach (var item2 in item.V3Ds)
                    {
                        MainViewPort.Children.Add(item2);
                    }

                }


            }
        }

    }
}

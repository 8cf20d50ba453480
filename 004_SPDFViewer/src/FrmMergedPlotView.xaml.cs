/*
 * A window that works out the merged 3D bounds of a set of SPDF records and builds cutting planes
 * that clip a model to one level and section. The bounds (X1..Z2) come from the active module
 * definition table in StructuralZone review mode, and from the union of the selected records' VBox
 * extents otherwise. The X9/Y9/Z9 values add the CII_COOR_TBL shifts to those bounds, and MainDir
 * picks the longer horizontal span. The constructor stores its inputs and subscribes to two
 * events. The module tables and steel lists are read through frmSPDFViewer, which must be assigned
 * before those properties are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using System.IO;
using System.Xml.Serialization;

using HelixToolkit.Wpf;

using RalleTro;
using RalleTro.Steel;
using RalleTro.Tools;
using RalleTro.OpenSTAAD;
using System.IO.Packaging;
using System.Windows.Threading;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : System.Windows.Window
    {
        #region ViewPort Default

        /// <summary>
        /// Starts at the origin (0,0,0), the default value of Point3D.
        /// </summary>
        public Point3D cameraDefaultTarget = new Point3D();
        #endregion

        #region Virables
        /// <summary>
        /// The full record list given to the constructor; the bounds and MainDir read SelsPDFs
        /// instead.
        /// </summary>
        public List<SPDF> sPDFs;
        public SReport sReport_TEXT_RELO;
        /// <summary>
        /// Starts empty. While it is empty, the Min/Max calls in the bounds and in MainDir throw
        /// InvalidOperationException, as LINQ does on an empty sequence.
        /// </summary>
        public List<SPDF> SelsPDFs { get; set; } = new List<SPDF>();

        public string FUNITS2
        {
            get
            {
                // A fixed unit label; it does not depend on any state.
                return "kN";
            }
        }

        public int DisplayOpt
        {
            get
            {
                return 11;
            }
        }

        public double X1
        {
            get
            {
                var s = SelsPDFs.FirstOrDefault(r => r.VBox.X1 == -100);
                if (s != null)
                {
                    string a = (s).Name_sPDF2;
                }

                // In StructuralZone mode this reads moduleDefineTable without a null check, so the
                // table must be assigned first. In other modes the result is the smallest X1 over
                // the selected boxes; for example, boxes with X1 = 5 and X1 = -3 give -3.
                if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    return moduleDefineTable.X1;
                }
                else
                {
                    return SelsPDFs.Min(r => r.VBox.X1);
                }
            }
        }

        public double Y1
        {
            get
            {
                // If EL1 equals EL2, the zone has no height, so the selected boxes supply the
                // lower bound. For example, EL1 = EL2 = 100 with two boxes whose Y1 are 90 and 95
                // gives 90. With no selection, the result is EL1.
                if(sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    if(moduleDefineTable.EL1 == moduleDefineTable.EL2 && SelsPDFs.Count() > 0)
                    {
                        return SelsPDFs.Min(r => r.VBox.Y1);
                    }
                    else
                    {
                        return moduleDefineTable.EL1;
                    }
                     
                }
                else
                {
                    return SelsPDFs.Min(r => r.VBox.Y1);
                }
            }
        }

        public double Z1
        {
            get
            {
                if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    return moduleDefineTable.Z1;
                }
                else
                {
                    return SelsPDFs.Min(r => r.VBox.Z1);
                }
            }
        }

        public double X2
        {
            get
            {
                if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    return moduleDefineTable.X2;
                }
                else
                {
                    return SelsPDFs.Max(r => r.VBox.X2);
                }
            }
        }


        public double Y2
        {
            get
            {
                // Mirrors Y1: a zone with EL1 == EL2 and at least one selection takes the largest
                // selected Y2; otherwise the result is EL2.
                if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    if (moduleDefineTable.EL1 == moduleDefineTable.EL2 && SelsPDFs.Count() > 0)
                    {
                        return SelsPDFs.Max(r => r.VBox.Y2);
                    }
                    else
                    {
                        return moduleDefineTable.EL2;
                    }
                    

                }
                else
                {
                    return SelsPDFs.Max(r => r.VBox.Y2);
                }
            }
        }

        public double Z2
        {
            get
            {
                if (sPDFReviewMode == sPDFReviewModes.StructuralZone)
                {
                    return moduleDefineTable.Z2;
                }
                else
                {
                    return SelsPDFs.Max(r => r.VBox.Z2);
                }
            }
        }

        public double X9_1
        {
            get
            {
                // Shifted bound. For example, X1 = 10 and CII_COOR_TBL.Shift_X = 5 give 15. Every
                // X9/Y9/Z9 property applies the same shift to its own axis.
                return X1 + CII_COOR_TBL.Shift_X;
            }
        }

        public double Y9_1
        {
            get
            {
                return Y1 + CII_COOR_TBL.Shift_Y;
            }
        }

        public double Z9_1
        {
            get
            {
                return Z1 + CII_COOR_TBL.Shift_Z;

            }
        }

        public double X9_2
        {
            get
            {
                return X2 + CII_COOR_TBL.Shift_X;
            }
        }

        public double Y9_2
        {
            get
            {
                return Y2 + CII_COOR_TBL.Shift_Y;
            }
        }

        public double Z9_2
        {
            get
            {
                return Z2 + CII_COOR_TBL.Shift_Z;
            }
        }

        public SPDF sPDF { get; set; }

        public string MainDir
        {
            get
            {

                // With option 0, the spans come from the selected boxes. X from -10 to 30 (span
                // 40) against Z from 0 to 25 (span 25) gives "X", and equal spans give "Z". Other
                // options use the module table and fall back to "Z" when there is none.
                if (ModuleBreakOption == 0)
                {
                    if (SelsPDFs.Max(r => r.VBox.X2) - SelsPDFs.Min(r => r.VBox.X1) > SelsPDFs.Max(r => r.VBox.Z2) - SelsPDFs.Min(r => r.VBox.Z1))
                    {
                        return "X";

                    }
                    else
                    {
                        return "Z";
                    }
                }
                else
                {
                    if (moduleDefineTable != null)
                    {
                        if (moduleDefineTable.X2 - moduleDefineTable.X1 > moduleDefineTable.Z2 - moduleDefineTable.Z1)
                        {
                            return "X";

                        }
                        else
                        {
                            return "Z";
                        }
                    }
                    else
                    {
                        return "Z";
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the parent viewer, so it throws if frmSPDFViewer has not been set.
        /// </summary>
        public List<ModuleDefineTable> ModuleDefineTables
        {
            get
            {
                return frmSPDFViewer.ModuleDefineTables;
            }
        }

        /// <summary>
        /// The table whose extents drive the StructuralZone bounds and, for non-zero break options,
        /// MainDir. Only MainDir guards against null.
        /// </summary>
        private ModuleDefineTable moduleDefineTable { get; set; }

        public List<StrSteel> strSteels
        {
            get
            {
                return frmSPDFViewer.strSteels;
            }
        }

        #endregion


        #region Reference

        public List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();

        private List<SUPP_PRITERO> SUPP_3DMs_forSGenM = new List<SUPP_PRITERO>();

        private string path_sPDF { get; set; } = "";
        private bool  isViewC2ISO = false;

        /// <summary>
        /// The default is "-X" until a caller changes it.
        /// </summary>
        public string NorthDir { get; set; } = "-X";

        /// <summary>
        /// The default is 1, but the constructor always overwrites it with its argument.
        /// </summary>
        public int ModuleBreakOption { get; set; } = 1;

        private List<Level> levels { get; set; } = new List<Level>();
        private List<VSection> vSections { get; set; } = new List<VSection>();

        private List<DIM_3D> tBEAMDIM_3Ds = new List<DIM_3D>();
        private List<LINENO_3D> lINENO_3Ds = new List<LINENO_3D>();
        private List<COOR_3D> cOOR_3Ds = new List<COOR_3D>();


        private RectangleVisual3D planeUp { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeDown { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeBack { get; set; } = new RectangleVisual3D();
        private RectangleVisual3D planeFront { get; set; } = new RectangleVisual3D();

        private DateTime mouseclickstartTime = DateTime.MinValue;

        private DateTime cmfrozenbyTime = DateTime.MinValue;

        public bool IsChangefromThis { get; set; } = false;

        private List<STAADModel> STAADs { get; set; } = new List<STAADModel>();
        private STAADModel STAAD { get; set; } = null;
        private DIM_3D dIM_3D;
        private FrmViewISO FrmViewISO;
        private DIM_3D colDIM_3D;
        private DispatcherTimer _animTimer;
        private ModelVisual3D _sTAADOriginSymbol;
        private ScaleTransform3D _cylinderScale;
        private double _baseDiameter;
        private double _animDiameter = 0;
        private SolidColorBrush _cylinderBrush;
        private DiffuseMaterial _cylinderMaterial;

        /// <summary>
        /// Evaluated once when the window is constructed, so later changes to EL_PRITERO.UNIT_L or
        /// GPS do not affect it. For metres the step is 500 × GPS; otherwise it is 20 × GPS.
        /// </summary>
        private double ANIM_STEP = (EL_PRITERO.UNIT_L == Unit_Ls.m ? 500 : 20) * EL_PRITERO.GPS;

        /// <summary>
        /// The max is three times the step in both unit branches (1500 vs 500, 60 vs 20). Growing
        /// by ANIM_STEP from zero therefore reaches ANIM_MAX in three steps.
        /// </summary>
        private double ANIM_MAX = (EL_PRITERO.UNIT_L == Unit_Ls.m ? 1500 : 60) * EL_PRITERO.GPS;
        private double _animMax;

        public FrmSPDFViewer frmSPDFViewer { get; set; }

        public sPDFReviewModes sPDFReviewMode { get; set; }

        private HelixToolkit.Wpf.CuttingPlaneGroup cutGroup { get; set; }
        #endregion

        public string Path_STAADOrigins
        {
            get
            {
                // Uses the viewer's working folder when it exists. Otherwise it builds the path
                // under a fixed subfolder of the user's Documents folder, and nothing here checks
                // or creates that subfolder.
                if (Directory.Exists(frmSPDFViewer.WFolder))
                {
                    return Path.Combine(frmSPDFViewer.WFolder, "_STAADOrigins.xml");
                }
                else
                {
                    return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExoStressV"), "_STAADOrigins.xml");
                }
            }
        }

        public FrmMergedPlotView(sPDFReviewModes _sPDFReviewMode, List<SPDF> _sPDFs, int mODULEBREAKOPTION, List<ModuleDefineTable> _moduleDefineTables, List<StrSteel> _strSteels)
        {
            // InitializeComponent must run first, because grdLoads is created by it and is used
            // two lines below.
            this.InitializeComponent();
            sPDFs = _sPDFs;
            ModuleBreakOption = mODULEBREAKOPTION;
            sPDFReviewMode = _sPDFReviewMode;

            // The handler runs whenever the grid's item containers change generation status, so it
            // can act once rows are actually generated.
            this.grdLoads.ItemContainerGenerator.StatusChanged += grdLoads_ItemContainerGenerator_StatusChanged;

            // SystemEvents.PowerModeChanged is a static event. The window stays subscribed until
            // the handler is removed.
            Microsoft.Win32.SystemEvents.PowerModeChanged += OnPowerModeChanged;
        }

        private void OnPowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Suspend minimizes the window and Resume sets it to Normal, so a window that was
            // maximized comes back un-maximized. Any other mode, such as StatusChange, is ignored.
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                // System is entering sleep mode
                this.WindowState = WindowState.Minimized;
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                // System is waking up from sleep mode

                this.WindowState = WindowState.Normal;

            }
        }


        /// <summary>
        /// Builds six cutting planes that keep only the part of the model inside one level and one
        /// section. Each plane is paired with an opposite plane whose normal is reversed, so
        /// together they bound a slab along Y, along MainVDir and along RefVdir. All positions are
        /// multiplied by EL_PRITERO.GPS so they match the scaled model coordinates, not the raw
        /// document values.
        /// </summary>
        private HelixToolkit.Wpf.CuttingPlaneGroup GetCuttingPlangeGroup(ModuleDefineTable moduleDefineTable, Level level, VSection vSection)
        {
            // This local shadows the cutGroup property of the same name. The method only builds
            // and returns the group and does not store it.
            HelixToolkit.Wpf.CuttingPlaneGroup cutGroup = new HelixToolkit.Wpf.CuttingPlaneGroup();

            // Horizontal pair. For example, LowerEL9 = 100, UpperEL9 = 110 and GPS = 0.001 place
            // the planes at y = 0.1 and y = 0.11, with normals +Y and -Y facing each other.
            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(0, level.LowerEL9 * EL_PRITERO.GPS, 0),
                Normal = new Vector3D(0, 1, 0)
            });

            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(0, level.UpperEL9 * EL_PRITERO.GPS, 0),
                Normal = new Vector3D(0, -1, 0)
            });

            // The section's two points, A9 and B9, bound the slab along MainVDir. The three
            // coordinates of each point are scaled, so the plane passes through the scaled point
            // itself.
            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(vSection.CoordPointA9.X * EL_PRITERO.GPS, vSection.CoordPointA9.Y * EL_PRITERO.GPS, vSection.CoordPointA9.Z * EL_PRITERO.GPS),
                Normal = moduleDefineTable.MainVDir
            });

            // The reversed normal makes this plane face back toward the A9 plane, closing the slab
            // between the two section points.
            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(vSection.CoordPointB9.X * EL_PRITERO.GPS, vSection.CoordPointB9.Y * EL_PRITERO.GPS, vSection.CoordPointB9.Z * EL_PRITERO.GPS),
                Normal = -moduleDefineTable.MainVDir
            });

            // The side limits come from the module's shifted corners (X9_1/Z9_1, X9_2/Z9_2) along RefVdir, not from the
            // section. Every section of a module therefore shares the same lateral bounds.
            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(moduleDefineTable.X9_1 * EL_PRITERO.GPS, 0, moduleDefineTable.Z9_1 * EL_PRITERO.GPS),
                Normal = moduleDefineTable.RefVdir
            });

            // The Y coordinate is left at 0 because these side planes are set by X and Z only.
            // Their normals, ±RefVdir, come from the module table.
            cutGroup.CuttingPlanes.Add(new Plane3D()
            {
                Position = new Point3D(moduleDefineTable.X9_2 * EL_PRITERO.GPS, 0, moduleDefineTable.Z9_2 * EL_PRITERO.GPS),
                Normal = -moduleDefineTable.RefVdir
            });

            // The group holds six planes in fixed order: level low/high, then section A/B, then
            // module side 1/2.
            return cutGroup;
        }

    }


}

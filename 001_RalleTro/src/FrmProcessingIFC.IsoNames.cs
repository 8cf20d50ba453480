/*
 * Builds an IFC model from the piping elements and supports given to the window, running all the
 * work on a BackgroundWorker that starts once the window has rendered and closes the window when
 * it finishes. The worker can first swap hot-case entries for deformed copies. It then creates one
 * IfcBuilding per stress system, plus a "-HOT" twin when hot cases are included. Next it walks the
 * sorted elements and then the supports, turns each mesh's points into model coordinates, and adds
 * the created IFC objects to a per-system, per-ISO hierarchy that ReturnIFCISOHierarchy finds or
 * creates. Buildings and hierarchies are shared through two dictionaries, keyed by system name and
 * by "system|iso". When every item is added, building long names are set, each hierarchy is
 * completed, and the model is saved only if some hierarchy received content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4.ProductExtension;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider adding the 'required' modifier or declaring as nullable.

namespace RalleTro
{
    /// <summary>
    /// Interaction logic for FrmProcessingIFC.xaml
    /// </summary>
    public partial class FrmProcessingIFC : Window
    {
        /// <summary>
        /// Set only in bworker_RunWorkerCompleted: true when the worker ends with neither an error
        /// nor a cancellation.
        /// </summary>
        public bool IsOK { get; set;} = false;

        /// <summary>
        /// Set when the worker ends with an exception, for example a save failure that DoWork
        /// rethrows.
        /// </summary>
        public bool IsError { get; set; } = false;

        public bool IsOnlyforSupportLoadTable = false;

        /// <summary>
        /// When true, DoWork replaces every hot entry with freshly deformed copies and creates a
        /// "-HOT" building for each system.
        /// </summary>
        public bool IsIncludeHotCase { get; set; } = false;

        /// <summary>
        /// Lower bound of the progress bar: the worker's 0–100 percentage is scaled into the range
        /// ProgressStart..100 by bworker_ProgressChanged.
        /// </summary>
        public double ProgressStart = 0;

        private string filepath = "";
        private string northDir = "";
        /// <summary>
        /// Static, so all instances of this form share it; it is set just before the worker starts
        /// and read for the elapsed time shown in the title.
        /// </summary>
        private static DateTime startTime;
        readonly private List<EL_PRITERO> eL_3DMs;
        readonly private List<SUPP_PRITERO> sUPP_3DMs;
        readonly private List<SPDF>? sPDFs;
        readonly private List<DISPLACEMENTS_TBL>? dISPLACEMENTS_TBLs;
        private string stressfile_ID = "";

        /// <summary>
        /// Stores the inputs only; nothing is processed until Window_ContentRendered starts the
        /// worker. The support list is kept by reference, but the element list is copied.
        /// </summary>
        public FrmProcessingIFC(string _filepath,string _northDir, string _stressfile_ID,bool _isIncludeHotCase, List<EL_PRITERO> _eL_3DMs, List<SUPP_PRITERO> _sUPP_3DMs, List<SPDF>? _sPDFs, List<DISPLACEMENTS_TBL>? _dISPLACEMENTS_TBLs, double progressMin = 0)
        {
            InitializeComponent();
            this.filepath = _filepath;
            this.northDir = _northDir;
            this.stressfile_ID = _stressfile_ID;
            // Elements are copied into a new list, so the hot-case RemoveAll/AddRange in DoWork
            // leave the caller's element list unchanged. Supports below are not copied, so those
            // same calls act on the caller's support list.
            this.eL_3DMs = new List<EL_PRITERO>(); 
            this.eL_3DMs.AddRange(_eL_3DMs);
            this.sUPP_3DMs = _sUPP_3DMs;
            this.sPDFs = _sPDFs;
            this.dISPLACEMENTS_TBLs = _dISPLACEMENTS_TBLs;
            this.ProgressStart = progressMin;
            this.IsIncludeHotCase = _isIncludeHotCase;
        }
        /// <summary>
        /// Event handlers are attached in Window_ContentRendered; both cancellation and progress
        /// reporting are switched on there.
        /// </summary>
        private BackgroundWorker bworker = new BackgroundWorker();

        /// <summary>
        /// Only requests cancellation after confirmation. The worker sees CancellationPending at
        /// the start of its next element or support, sets e.Cancel and returns, and
        /// RunWorkerCompleted then closes the window with IsOK left false.
        /// </summary>
        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you wnat to stop creating IFC and close this window?", "Confirmation",
                                                            MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                bworker.CancelAsync();
            }
        }



        #region BackgroundWorker

        /// <summary>
        /// Starts the worker after the window content is shown, so the progress bar is visible
        /// while the model is built. Handlers are wired here, just before RunWorkerAsync.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            bworker.WorkerSupportsCancellation = true;
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;
            // Elapsed time is measured from here, right before the worker starts.
            startTime = DateTime.Now;
            bworker.RunWorkerAsync();
        }
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The model is named after the output file without its folder or extension, e.g. a
            // path ending in "Plant.ifc" gives "Plant".
            string stressSystemName = Path.GetFileNameWithoutExtension(this.filepath);

            string line_no = "";
            string folderPath = "";
            string strFileName = "";

            string strDate = "-";
            int progress = 0;

            // Denominator for the progress percentage. It counts all elements and supports,
            // including those filtered out later, and is recounted after the hot-case additions.
            int eCount = eL_3DMs.Count() + sUPP_3DMs.Count();
            int forIFCcnt = 0;

            // ISO mode is on when a stress file ID was passed in: everything then goes under that
            // one ID. Otherwise items are grouped by each sPDF's own StressFileID.
            bool IsISO = this.stressfile_ID != "";

            // These two flags carry over between loop iterations. They are updated only for
            // elements with FILE_ID != -1 and an sPDF; other elements reuse the last values,
            // starting from stressed and not visual-check.
            bool IsStressed = true;
            bool IsVisualCheck = false;

            // Called with every element's EL_TBL before any hot-case entries are swapped in.
            RalleTro.Tools.EL_PRITERO.UpdateMaxPipeOD(eL_3DMs.Select(r => r.EL_TBL).ToList());

            if(IsIncludeHotCase)
            {
                // Old hot entries are dropped first, so the deformed copies produced into rList
                // are the only hot entries left when they are appended.
                eL_3DMs.RemoveAll(r=>r.IsforHot);
                List<EL_PRITERO> rList = new List<EL_PRITERO>();
                Tools.EL_PRITERO.ReturnDeformedPiping(eL_3DMs, dISPLACEMENTS_TBLs, stressfile_ID, 1, rList);

                eL_3DMs.AddRange(rList);

                List<SUPP_PRITERO> rSUPPs = new List<SUPP_PRITERO>();

                sUPP_3DMs.RemoveAll(r => r.IsforHot);
                Tools.SUPP_PRITERO.ReturnDeformedSupports(sUPP_3DMs, dISPLACEMENTS_TBLs, stressfile_ID, 1, false, rSUPPs);

                sUPP_3DMs.AddRange(rSUPPs);
                // Recounted so the progress denominator includes the newly added hot elements and
                // supports.
                eCount = eL_3DMs.Count() + sUPP_3DMs.Count();
            }


            // The model is disposed when this block ends. If creation returns null, only a console
            // message is written and the worker still completes normally, so IsOK becomes true.
            using (var model = MyIFC.CreateandInitModel(stressSystemName))
            {
                if (model != null)
                {
                    Dictionary<string, IfcBuilding> buildings = new Dictionary<string, IfcBuilding>();
                    Dictionary<string, MyIFC.IFCISOHierarchy> isoHierarchies = new Dictionary<string, MyIFC.IFCISOHierarchy>();

                    // In ISO mode only the given stress file ID (and its "-HOT" twin) gets a
                    // building up front. Any other system names are created later, on demand, by
                    // ReturnIFCISOHierarchy.
                    if (IsISO)
                    {
                        buildings.Add(stressfile_ID, MyIFC.CreateBuilding(model, stressfile_ID));
                        if(IsIncludeHotCase)
                        {
                            string stressfile_ID_hot = this.stressfile_ID + "-HOT";
                            buildings.Add(stressfile_ID_hot, MyIFC.CreateBuilding(model, stressfile_ID_hot));
                        }
                    }
                    else
                    {
                        // The fallback building is created only when some element has an sPDF
                        // whose STRESSFILE is blank. Elements without any sPDF get it on demand
                        // later.
                        if (eL_3DMs.Select(r=>r.sPDF as SPDF).Where(r=>r != null).Any(r => string.IsNullOrWhiteSpace(r.STRESSFILE)))
                        {
                            buildings.Add("000-NoSystemName", MyIFC.CreateBuilding(model, "000-NoSystemName"));
                        }

                        // One building for each distinct StressFileID that is not blank and not
                        // "N/A", in alphabetical order. The ContainsKey guards keep Dictionary.Add
                        // from throwing when a name, or its "-HOT" form, already exists as a key.
                        foreach (string cSystem in eL_3DMs.Select(r=>r.sPDF as SPDF).Where(r=>r != null && !string.IsNullOrWhiteSpace(r.STRESSFILE)).Select(r=>r.StressFileID).Distinct().Where(r=>!string.IsNullOrWhiteSpace(r) && r != "N/A").OrderBy(r=>r))
                        {
                            if (!buildings.ContainsKey(cSystem))
                            {
                                buildings.Add(cSystem, MyIFC.CreateBuilding(model, cSystem));
                            }
                            if(IsIncludeHotCase)
                            {
                                string cSystemHot = cSystem + "-HOT";
                                if (!buildings.ContainsKey(cSystemHot))
                                {
                                    buildings.Add(cSystemHot, MyIFC.CreateBuilding(model, cSystemHot));
                                }
                            }

                        }
                    }



                    // Inch coordinates are multiplied by 25.4 so the model is in millimetres;
                    // other units are left as they are.
                    double convRate = Tools.EL_PRITERO.UNIT_L == Unit_Ls.inch? 25.4 : 1;
                    MyIFC.Unit_L = Tools.EL_PRITERO.UNIT_L;
                    // Every size below is enlarged by 5% through this factor.
                    double isoInsulMargin = 1.05;

                    // Equipment is skipped. Sorting groups items by system (when not in ISO mode),
                    // then by ISO name, then by SORT, so each hierarchy receives its items
                    // consecutively and in order.
                    IEnumerable<EL_PRITERO> orderedEL_3DMs = eL_3DMs.Where(r => !r.IsEquipment);
                    if (IsISO)
                    {
                        orderedEL_3DMs = orderedEL_3DMs.OrderBy(r => this.ReturnIFCISOName(r.sPDF as SPDF)).ThenBy(r => r.SORT);
                    }
                    else
                    {
                        orderedEL_3DMs = orderedEL_3DMs.OrderBy(r => r.sPDF is SPDF s ? s.StressFileID : "000-NoSystemName").ThenBy(r => this.ReturnIFCISOName(r.sPDF as SPDF)).ThenBy(r => r.SORT);
                    }

                    foreach (EL_PRITERO eL_PRITERO in orderedEL_3DMs)
                    {
                        if (bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        forIFCcnt += 1;
                        // Integer percentage, reported only on multiples of 5. E.g. with eCount
                        // 200, item 37 gives 18 (not reported) and item 40 gives 20 (reported).
                        // Consecutive items with the same multiple each report it again.
                        progress = forIFCcnt * 100 / (eCount);
                        if(progress % 5 == 0) bworker.ReportProgress(progress);

                        // sPDF may be null; later branches check for that before using it.
                        SPDF? sPDF = (SPDF?)eL_PRITERO.sPDF;
                        if(eL_PRITERO.FILE_ID != -1 && sPDF != null)
                        {
                            IsStressed = sPDF.IsStressed;
                            IsVisualCheck = sPDF.IsVisulCheck;
                        }

                        #region Insulation Thickness
                        double insulT = 0;
                        // Stressed, non-visual-check elements use the table thickness. The others
                        // get a default by pipe size: up to PSize("3") 50, from PSize("24") 100,
                        // otherwise 75. The value is in millimetres when UNIT_L casts to 0;
                        // otherwise it is multiplied by 1/25.4 into inches, e.g. 50 gives 1.9685,
                        // which convRate turns back into 50.
                        if(Options_IFC.IsIncludeInsulT)
                        {
                            if(IsStressed && !IsVisualCheck)
                            {
                                insulT = eL_PRITERO.EL_TBL.EL_INSULTHK;
                            }
                            else
                            {
                                if(eL_PRITERO.PSIZE.ToInt32() <= (RalleTro.Extensions.StringExtensions.PSize("3").ToInt32()))
                                {
                                    insulT = 50 * ((int)Tools.EL_PRITERO.UNIT_L == 0 ? 1 : 0.03937007874015748);
                                }
                                else
                                {
                                    if (eL_PRITERO.PSIZE.ToInt32() >= (RalleTro.Extensions.StringExtensions.PSize("24").ToInt32()))
                                    {
                                        insulT = 100 * ((int)Tools.EL_PRITERO.UNIT_L == 0 ? 1 : 0.03937007874015748);
                                    }
                                    else
                                    {
                                        insulT = 75 * ((int)Tools.EL_PRITERO.UNIT_L == 0 ? 1 : 0.03937007874015748);
                                    }
                                }
                            }
                        }
                        #endregion

                        // Outer size passed to CreatePipe as the radius: convRate × (EL_OD + 2 ×
                        // insulT), then × 1.05. E.g. in inches with EL_OD 6.625 and insulT 1.9685:
                        // 25.4 × 10.562 ≈ 268.3, × 1.05 ≈ 281.7.
                        double radius = eL_PRITERO.PSIZE == "-1" && eL_PRITERO.IsEquipment ? 10 : (convRate * (eL_PRITERO.EL_TBL.EL_OD + (2 * insulT )));

                        //** radius is from CII EL_TBL
                        //** EL_TBL.EL_OD is from  FD
                        radius *= isoInsulMargin;

                        line_no = eL_PRITERO.LINE_NO;

                        List<DISPLACEMENTS_TBL>? dispDatas;
                        if (IsISO)
                        {
                            // In ISO mode, displacement rows are matched by node alone. Otherwise
                            // they must also belong to this element's sPDF file, so an element
                            // without an sPDF gets an empty list.
                            dispDatas = dISPLACEMENTS_TBLs.Where(r => r.NODE == eL_PRITERO.EL_FROM || r.NODE == eL_PRITERO.EL_TO).ToList();
                        }
                        else
                        {
                            dispDatas = dISPLACEMENTS_TBLs.Where(r => sPDF != null && r.FID == sPDF.FILE_ID && (r.NODE == eL_PRITERO.EL_FROM || r.NODE == eL_PRITERO.EL_TO)).ToList();
                        }


                        // Reset for every element so metadata from the previous element cannot
                        // carry over.
                        folderPath = ""; strFileName = ""; strDate = "-";
                        string sName = "";
                        string strFileID = "";

                        strFileID = "";

                        // In ISO mode the file ID is always the given stress file ID and no date
                        // is set. Otherwise the ID, path, date and line number come from the
                        // element's sPDF, and only when FILE_ID is not -1.
                        if (IsISO)
                        {
                            strFileID = stressfile_ID;
                            if(sPDF != null)
                            {
                                folderPath = System.IO.Path.GetDirectoryName(sPDF.Path_sPDF);
                                strFileName = System.IO.Path.GetFileName(sPDF.Path_sPDF);
                            }

                        }
                        else
                        {
                            if (eL_PRITERO.FILE_ID != -1)
                            {
                                
                                if (sPDF != null)
                                {
                                    folderPath = System.IO.Path.GetDirectoryName(sPDF.Path_sPDF);
                                    strFileName = System.IO.Path.GetFileName(sPDF.Path_sPDF);

                                    // Date choice: the stress date if the sPDF is stressed and the
                                    // date is later than the parsed threshold; otherwise the
                                    // design date if it is later than the threshold; otherwise
                                    // "-". Output format is yyyy-MM-dd.
                                    if (sPDF.IsStressed && sPDF.Date_Stress > DateTime.Parse("1970-01-01"))
                                    {
                                        strDate = sPDF.Date_Stress.ToString("yyyy-MM-dd");
                                    }
                                    else
                                    {
                                        if (sPDF.Date_Design > DateTime.Parse("1970-01-01"))
                                        {
                                            strDate = sPDF.Date_Design.ToString("yyyy-MM-dd");
                                        }
                                        else
                                        {
                                            strDate = "-";
                                        }
                                    }
                                    strFileID = sPDF.StressFileID;

                                    // An element's line number of "N/A" or empty is replaced by
                                    // the sPDF's line number.
                                    if (line_no == "N/A" || line_no == "")
                                    {
                                        line_no = sPDF.LINE_NO;
                                    }
                                }
                            }
                        }

                        // The suffix routes hot items to the "-HOT" building and hierarchy. In ISO
                        // mode this gives exactly the key added for stressfile_ID_hot.
                        if(eL_PRITERO.IsforHot)
                        {
                            strFileID += "-HOT";
                        }

                        // Stressed items are named by their node pair, e.g. "ELEM: 10-20".
                        // Unstressed items use the sPDF name and a two-digit SORT, e.g. "(NEW) A:
                        // 07", or a node-pair "NEW" name when there is no sPDF.
                        if (IsStressed)
                            sName = string.Format("ELEM: {0}-{1}", eL_PRITERO.EL_FROM, eL_PRITERO.EL_TO);
                        else
                        {
                            if (sPDF != null)
                                sName = "(NEW) " + sPDF.Name_sPDF2 + ": " + eL_PRITERO.SORT.ToString("00");
                            else
                                sName = string.Format("ELEM (NEW): {0}-{1}", eL_PRITERO.EL_FROM, eL_PRITERO.EL_TO);
                        }

                        // A blank or "N/A" ID maps to the same "000-NoSystemName" key used when
                        // buildings were created.
                        string thestressSystemName = strFileID;
                        if (string.IsNullOrWhiteSpace(thestressSystemName) || thestressSystemName == "N/A")
                        {
                            thestressSystemName = "000-NoSystemName";
                        }

                        // Looks up the hierarchy for this system and ISO, creating the hierarchy
                        // (and its building if needed) on first use.
                        MyIFC.IFCISOHierarchy isoHierarchy = this.ReturnIFCISOHierarchy(model,buildings,isoHierarchies,thestressSystemName,sPDF);
                        var IfcElements = isoHierarchy.Elements;

                        // Dispatch compares the exact runtime type, so a subclass of one of these
                        // meshes is not matched and falls through to the final MeshPipe3D cast.
                        // Each point is converted as convRate × (raw / GPS − Shift). E.g. raw
                        // 12000, GPS 10, shift 1000 in inches gives 25.4 × 200 = 5080.
                        if (eL_PRITERO.V3D.GetType() == typeof(MeshElbow3D))
                        {
                            MeshElbow3D pipe = (MeshElbow3D)eL_PRITERO.V3D;

                            // For rectangular sections or visual-check items, the elbow is drawn
                            // as one straight segment ending at PointB.
                            if (Options_IFC.IFCSection == MyIFC.IFCSections.Rectangle || IsVisualCheck)
                            {
                                Point3D p1;
                                // The start point is taken from PointB of the preceding bend
                                // element (same hot flag, same FILE_ID, EL_REF_SORT one lower,
                                // EL_BENDAUX > 0), so consecutive bends join up. If there is none,
                                // the elbow's own Point1 is used.
                                Tools.EL_PRITERO? prev_EL3DM = eL_3DMs.Where(r => !r.IsEquipment && r.IsforHot == eL_PRITERO.IsforHot && r.FILE_ID == eL_PRITERO.FILE_ID && r.EL_TBL.EL_REF_SORT == eL_PRITERO.EL_TBL.EL_REF_SORT -1 && r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();
                                if(prev_EL3DM != null)
                                {
                                    Tools.MeshElbow3D prev_MeshElbow3D = (Tools.MeshElbow3D)prev_EL3DM .V3D;
                                    p1 = new Point3D(convRate * (((prev_MeshElbow3D.PointB.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                     convRate * (((prev_MeshElbow3D.PointB.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                     convRate * (((prev_MeshElbow3D.PointB.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));

                                }
                                else
                                {
                                    p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                     convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                     convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                }
                                Point3D p2 = new Point3D(convRate * (((pipe.PointB.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.PointB.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.PointB.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                //**\ point B is connected to the next pipe/reducer/flange
                                IfcElements.Add
                                        (MyIFC.CreatePipe(model, northDir, radius, p1, p2, sName, strFileID, IsStressed, Options_IFC.IFCSection, eL_PRITERO.IsElbow, line_no, folderPath, strFileName, strDate, dispDatas,eL_PRITERO.IsforHot,IsVisualCheck)
                                        );
                            }
                            else
                            {
                                // For round sections, the elbow is split into a straight lead from
                                // Point1 to PointA, then an arc built from PointA, PointB, Point2
                                // and PointC.
                                Point3D p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                Point3D p2 = new Point3D(convRate * (((pipe.PointA.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.PointA.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.PointA.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                Point3D p3 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                Point3D p4 = new Point3D(convRate * (((pipe.PointB.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.PointB.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.PointB.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                Point3D p5 = new Point3D(convRate * (((pipe.PointC.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                 convRate * (((pipe.PointC.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                 convRate * (((pipe.PointC.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));

                                double d1 = p2.DistanceTo(p5);
                                // The bend angle comes from the vectors PointC→PointA and
                                // PointC→Point2: acos(dot / d1²), which divides by d1 twice rather
                                // than by both lengths. E.g. perpendicular vectors give a dot
                                // product of 0, so 90°.
                                double radian = Math.Acos(Vector3D.DotProduct(p2 - p5, p3 - p5) / Math.Pow(d1, 2));
                                double midDegree = radian * 180 / Math.PI;

                                double d = p1.DistanceTo(p2);

                                // The straight lead is added only when it is longer than 3
                                // converted units; shorter leads are left out and only the arc is
                                // created.
                                if(d > 3)
                                {
                                    IfcElements.Add
                                    (MyIFC.CreatePipe(model, northDir, radius, p1, p2, sName, strFileID, IsStressed, Options_IFC.IFCSection, false, line_no, folderPath, strFileName, strDate, dispDatas, eL_PRITERO.IsforHot, IsVisualCheck)
                                    );
                                }
                                IfcElements.Add
                                (MyIFC.CreateElbow(model, northDir, radius, d1, midDegree, p2, p4, p3, p5, sName, strFileID, IsStressed, Options_IFC.IFCSection, line_no, folderPath, strFileName, strDate, dispDatas, eL_PRITERO.IsforHot, IsVisualCheck)
                                );
                            }
                        }
                        else if (eL_PRITERO.V3D.GetType() == typeof(MeshReducer3D))
                        {
                            // Each end's diameter, plus twice the insulation, is converted and
                            // enlarged by 5% separately. The eccentric flag is passed through.
                            MeshReducer3D pipe = (MeshReducer3D)eL_PRITERO.V3D;
                            Point3D p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            Point3D p2 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));

                            IfcElements.Add
                                 (MyIFC.CreateReducer(model, northDir, convRate * ((pipe.Diameter1 / EL_PRITERO.GPS) + 2 * insulT) * isoInsulMargin, convRate * ((pipe.Diameter2 / EL_PRITERO.GPS) + 2 * insulT) * isoInsulMargin, p1, p2,
                                                      sName, strFileID, IsStressed, Options_IFC.IFCSection, line_no, folderPath, strFileName, strDate, dispDatas,pipe.isEccentric,eL_PRITERO.IsforHot, IsVisualCheck)
                                 );

                        }
                        else if (eL_PRITERO.V3D.GetType() == typeof(MeshFlange3D))
                        {
                            MeshFlange3D pipe = (MeshFlange3D)eL_PRITERO.V3D;
                            Point3D p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            Point3D p2 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));

                            Point3D p3 = new Point3D(convRate * (((pipe.PointC.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                   convRate * (((pipe.PointC.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                   convRate * (((pipe.PointC.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            bool isSecondary = false;

                            // The flange is marked secondary when the rigid entry matching
                            // EL_RBAUX has its reference node at this element's from-node. With no
                            // matching entry it stays primary.
                            CII_RIGID_TBL? rigidTBL = eL_PRITERO.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_PRITERO.EL_TBL.EL_RBAUX).FirstOrDefault();
                            if(rigidTBL != null)
                            {
                                if (rigidTBL.RIGI_REF_NODE == eL_PRITERO.EL_FROM) isSecondary = true;
                            }

                            // Three diameters are sized the same way as the reducer's. Note the
                            // point order passed is Point1, PointC, Point2.
                            IfcElements.Add
                                 (MyIFC.CreateFlange(model, northDir, convRate * ((pipe.Diameter1 / EL_PRITERO.GPS) + 2 * insulT) * isoInsulMargin,
                                                     convRate * ((pipe.Diameter2 / EL_PRITERO.GPS) + 2 * insulT) * isoInsulMargin,
                                                     convRate * ((pipe.Diameter3 / EL_PRITERO.GPS) + 2 * insulT) * isoInsulMargin,
                                                     p1, p3,p2, pipe.Conn, isSecondary,
                                                   sName, strFileID, IsStressed, Options_IFC.IFCSection, line_no, folderPath, strFileName, strDate, dispDatas,eL_PRITERO.IsforHot, IsVisualCheck)
                                 );

                        }
                        else if (eL_PRITERO.V3D.GetType() == typeof(MeshValve3D))
                        {
                            MeshValve3D pipe = (MeshValve3D)eL_PRITERO.V3D;

                            // Sized from the valve mesh's own Diameter rather than EL_OD, then
                            // enlarged by the same 5% margin.
                            double realRadius = convRate * ((pipe.Diameter / EL_PRITERO.GPS) + 2 * insulT);

                            Point3D p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            Point3D p2 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            IfcElements.Add
                                 (MyIFC.CreateValve(model, northDir, realRadius * isoInsulMargin, p1, p2,
                                                   sName, strFileID, IsStressed, Options_IFC.IFCSection, line_no, folderPath, strFileName, strDate, dispDatas,eL_PRITERO.IsforHot, IsVisualCheck)
                                 );

                        }
                        else if (eL_PRITERO.V3D.GetType() == typeof(MeshExpJoint3D))
                        {
                            MeshExpJoint3D pipe = (MeshExpJoint3D)eL_PRITERO.V3D;
                            Point3D p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            Point3D p2 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            // Expansion joints are drawn as a pipe segment 20% larger than the
                            // element's normal size.
                            IfcElements.Add
                                 (MyIFC.CreatePipe(model, northDir, radius * 1.2 , p1, p2, sName, strFileID, IsStressed, Options_IFC.IFCSection, eL_PRITERO.IsElbow, line_no, folderPath, strFileName, strDate, dispDatas,eL_PRITERO.IsforHot, IsVisualCheck)
                                 );
                        }
                        else
                        {
                            // Any type not matched above is cast here. A mesh of another type
                            // throws InvalidCastException, which ends the worker with an error and
                            // sets IsError.
                            MeshPipe3D pipe = (MeshPipe3D)eL_PRITERO.V3D;

                            Point3D p1; Point3D p2;

                            // Only rectangular sections join to a preceding bend's PointB here.
                            // Unlike elbows, visual-check items do not switch to this path.
                            if (Options_IFC.IFCSection == MyIFC.IFCSections.Rectangle)
                            {
                                EL_PRITERO? prev_EL3DM = eL_3DMs.Where(r => !r.IsEquipment && r.IsforHot == eL_PRITERO.IsforHot && r.FILE_ID == eL_PRITERO.FILE_ID && r.EL_TBL.EL_REF_SORT == eL_PRITERO.EL_TBL.EL_REF_SORT - 1 && r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();
                                
                                if (prev_EL3DM != null)
                                {
                                    Tools.MeshElbow3D prev_MeshElbow3D = (Tools.MeshElbow3D)prev_EL3DM.V3D;
                                    p1 = new Point3D(convRate * (((prev_MeshElbow3D.PointB.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                     convRate * (((prev_MeshElbow3D.PointB.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                     convRate * (((prev_MeshElbow3D.PointB.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                }
                                else
                                {
                                    p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                                }
                            }
                            else
                            {
                                p1 = new Point3D(convRate * (((pipe.Point1.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                                             convRate * (((pipe.Point1.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                                             convRate * (((pipe.Point1.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));
                            }

                            p2 = new Point3D(convRate * (((pipe.Point2.X / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_X)),
                                             convRate * (((pipe.Point2.Y / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Y)),
                                             convRate * (((pipe.Point2.Z / EL_PRITERO.GPS) - CII_COOR_TBL.Shift_Z)));

                            IfcElements.Add
                                 (MyIFC.CreatePipe(model, northDir, radius, p1, p2, sName, strFileID, IsStressed, Options_IFC.IFCSection, eL_PRITERO.IsElbow, line_no, folderPath, strFileName, strDate, dispDatas, eL_PRITERO.IsforHot, IsVisualCheck)
                                 );
                        }
                    }

                    //************
                    //support
                    //************
                    IEnumerable<SUPP_PRITERO> orderedSUPP_3DMS = sUPP_3DMs.Where(r => !r.IsEquipment && !r.IsJacketSupport && !r.IsCNodeAnchor);

                    // Jacket supports, CNode anchors and equipment are skipped. Supports are
                    // sorted like the elements but end with REST_ID, and the progress count
                    // continues from the elements.
                    if(IsISO)
                    {
                        orderedSUPP_3DMS = orderedSUPP_3DMS.OrderBy(r => this.ReturnIFCISOName(r.sPDF as SPDF)).ThenBy(r => r.REST_ID);
                    }
                    else
                    {
                        orderedSUPP_3DMS = orderedSUPP_3DMS.OrderBy(r => r.sPDF is SPDF s ? s.StressFileID : "000-NoSystemName").ThenBy(r => this.ReturnIFCISOName(r.sPDF as SPDF)).ThenBy(r => r.REST_ID);
                    }

                    foreach (SUPP_PRITERO supp_3D in orderedSUPP_3DMS)
                    {
                        if (bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        string strFileID = "";
                        forIFCcnt += 1;
                        progress = forIFCcnt * 100 / (eCount);
                        if(progress % 5 == 0) bworker.ReportProgress(progress);

                        line_no = supp_3D.LINE_NO;
                        folderPath = "";
                        strFileName = "";
                        strDate = "-";

                        SPDF? sPDF = (SPDF?)supp_3D.sPDF;

                        DISPLACEMENTS_TBL? disp = null;
                        // Only the first displacement row for the support's node is used. Outside
                        // ISO mode it must also match the sPDF's file, so a support without an
                        // sPDF gets null.
                        if (IsISO)
                        {
                            disp = dISPLACEMENTS_TBLs.Where(r => r.NODE == supp_3D.NODE).FirstOrDefault();
                            strFileID = stressfile_ID;
                        }
                        else
                        {
                            disp = dISPLACEMENTS_TBLs.Where(r => sPDF != null && r.FID == sPDF.FILE_ID && r.NODE == supp_3D.NODE).FirstOrDefault();
                            strFileID = sPDF?.StressFileID ?? "";
                        }

                        if (supp_3D.IsforHot)
                        {
                            strFileID += "-HOT";
                        }

                        // Path and date come from the sPDFs entry with the support's FILE_ID, not
                        // from the support's own sPDF. Only the stress date is considered here.
                        if (supp_3D.FILE_ID != -1)
                        {

                            SPDF? sPDF2 = this.sPDFs.Where(r => r.FILE_ID == supp_3D.FILE_ID).FirstOrDefault();
                            if(sPDF2 != null)
                            {
                                folderPath = System.IO.Path.GetDirectoryName(sPDF2.Path_sPDF);
                                strFileName = System.IO.Path.GetFileName(sPDF2.Path_sPDF);
                                strDate = sPDF2.Date_Stress > DateTime.Parse("1970-01-01") ? sPDF2.Date_Stress.ToString("yyyy-MM-dd") : "-";
                            }

                        }


                        // Same blank-or-"N/A" mapping as for elements, so supports land in the
                        // same buildings and hierarchies.
                        string thestressSystemName = strFileID;
                        if (string.IsNullOrWhiteSpace(thestressSystemName) || thestressSystemName == "N/A")
                        {
                            thestressSystemName = "000-NoSystemName";
                        }
                        var isoHierarchy = this.ReturnIFCISOHierarchy(model, buildings, isoHierarchies, thestressSystemName, sPDF);

                        var IfcElements = isoHierarchy.Supports;
                        // Passed by ref, so whatever CreateSupport leaves in it is handed on to
                        // CreateSupport_LeadingLine below.
                        double abobe = 0; 
                        IfcElements.Add
                            (MyIFC.CreateSupport(model, northDir, supp_3D, string.Format("SUPP: {0}", supp_3D.NODE), strFileID, line_no, folderPath, strFileName, strDate, disp,
                                                 convRate, 
                                                 ref abobe,
                                                 supp_3D.IsforHot
                                                 )
                            );
                        // A leading line is added for non-vertical supports flagged
                        // IswithUppderLine, or for vertical supports flagged IsIncludeYSupp.
                        if ((!supp_3D.IsVertical && supp_3D.IswithUppderLine) || 
                            (supp_3D.IsVertical && supp_3D.IsIncludeYSupp))
                        {
                            IfcElements.Add
                                (MyIFC.CreateSupport_LeadingLine(model, northDir,
                                                                 supp_3D,
                                                                 convRate, 
                                                                 abobe,
                                                                 supp_3D.IsforHot)
                                );
                        }
                    }

                    // LongName is copied from Name for every building, including any that received
                    // no items.
                    using (var txn2 = model.BeginTransaction("Update IFC Buildings"))
                    {

                        foreach (var building in buildings.Values)
                        {
                            building.LongName = building.Name;
                        }

                        txn2.Commit();
                    }

                    // Completion runs only after all elements and supports are added, so each
                    // hierarchy is completed with its full contents.
                    foreach (var hierarchy in isoHierarchies.Values)
                    {
                        MyIFC.CompleteISOHierarchy(model, hierarchy);
                    }

                    // The file is written only if at least one hierarchy has an element or a
                    // support. Otherwise nothing is saved, yet the worker still completes normally
                    // and IsOK becomes true.
                    bool hasDate = isoHierarchies.Values.Any(r => r.Elements.Count > 0 || r.Supports.Count > 0);
                    if (hasDate)
                    {
                        //save it as file
                        try
                        {
                            // An empty filepath saves to a fixed file under c:\temp instead of a
                            // user-chosen path.
                            if (filepath == "") //temp file
                            {
                                model.SaveAs("c:\\temp\\HelloWallIfc4.ifc");
                            }
                            else
                            {
                                model.SaveAs(filepath);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Save exceptions go to debug output and are passed on, so the worker
                            // completes with an error and IsOK stays false.
                            Debug.WriteLine(ex);
                            throw;
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Failed to initialise the model");
                }
            }

        }
        /// <summary>
        /// Maps the worker's percentage onto the range left after ProgressStart. E.g. ProgressStart
        /// 40 and 50% give 40 + 50 × 0.6 = 70.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This event occur on the main(GUI) thread
            // so it can update safely the UI

            if (e.ProgressPercentage > 100) return;
            Title = "Making an IFC... ";
            pbProgress.Value = ProgressStart + (e.ProgressPercentage * ((100 - ProgressStart)/100));

            // Title format depends on elapsed seconds: over 3600 shows hours, minutes and seconds,
            // over 60 shows minutes and seconds, else seconds only. E.g. 3725 s shows 1 hours 2
            // min. 5 sec. Days are not shown, since only the TimeSpan's hour component is used.
            double dDiff = (DateTime.Now - startTime).TotalSeconds;
            TimeSpan t = TimeSpan.FromSeconds(dDiff);

            if (dDiff > (60 * 60))
            {
                Title += string.Format("({0:D1} hours {1:D1} min. {2:D1} sec. elasped.)", t.Hours, t.Minutes, t.Seconds);
            }
            else if (dDiff > 60)
            {
                Title += string.Format("({0:D1} min. {1:D1} sec. elasped.)", t.Minutes, t.Seconds);
            }
            else
            {
                Title += string.Format("({0:D1} sec. elasped.)", t.Seconds);
            }
        }
        /// <summary>
        /// An error takes precedence over cancellation. A cancelled run leaves IsOK false. The
        /// window closes in every case.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Error != null) IsError = true;
            else if(e.Cancelled) IsOK = false;
            else IsOK = true;

            this.Close();
        }

        /// <summary>
        /// Fallback chain for the ISO name: Name_sPDF2, then Name_sPDF, then the file name of
        /// Path_sPDF without extension, then "000-NoISOName-" plus FILE_ID. A null sPDF gives
        /// "000-NoISOName", which is used for sorting.
        /// </summary>
        private string ReturnIFCISOName(SPDF? sPDF)
        {
            if (sPDF == null)
            {
                return "000-NoISOName";
            }
            else if(!string.IsNullOrWhiteSpace(sPDF.Name_sPDF2))
            {
                return sPDF.Name_sPDF2;
            }
            else if(!string.IsNullOrWhiteSpace(sPDF.Name_sPDF))
            {
                return sPDF.Name_sPDF;
            }
            else if (!string.IsNullOrWhiteSpace(sPDF.Path_sPDF))
            {
                return Path.GetFileNameWithoutExtension(sPDF.Path_sPDF);
            }
            else return string.Format("000-NoISOName-{0}", sPDF.FILE_ID);
        }

        /// <summary>
        /// Hierarchies are cached under "system|iso". E.g. system "S1" with ISO "A" gives key
        /// "S1|A", and later items with the same pair reuse the same hierarchy. A null sPDF uses
        /// "No sPDF" as the ISO name, not the "000-NoISOName" used when sorting.
        /// </summary>
        private MyIFC.IFCISOHierarchy ReturnIFCISOHierarchy(IfcStore model,Dictionary<string, IfcBuilding> buildings, Dictionary<string, MyIFC.IFCISOHierarchy> isoHierarchies ,string stressSystemName, SPDF? sPDF)
        {

            bool isStressed = sPDF?.IsStressed ?? true;
            if (string.IsNullOrWhiteSpace(stressSystemName) || stressSystemName == "N/A")
            {
                stressSystemName = "000-NoSystemName";
            }
            string isoName = sPDF != null ? ReturnIFCISOName(sPDF) : "No sPDF";
            string key = stressSystemName + "|" + isoName;
            
            if (isoHierarchies.TryGetValue(key, out MyIFC.IFCISOHierarchy isoHierarchy))
            {
                return isoHierarchy;
            }
            else 
            {
                // A system without a building (for example one first seen in ISO mode or only
                // through supports) gets its building created and registered here. This keeps the
                // shared dictionary complete for the later LongName update.
                if (!buildings.TryGetValue(stressSystemName, out IfcBuilding building))
                {
                    building = MyIFC.CreateBuilding(model, stressSystemName);
                    buildings.Add(stressSystemName, building);
                }

                isoHierarchy = MyIFC.CreateISOHierarchy(model, building, stressSystemName, isoName);
                isoHierarchies.Add(key, isoHierarchy);
                return isoHierarchy;
            }
        }


        #endregion
    }
}

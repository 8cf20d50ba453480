/*
 * Builds an IFC model from piping elements and supports on a BackgroundWorker while this window
 * shows progress, then saves it to a file. The constructor stores the input lists. When the window
 * is first rendered, the worker starts. DoWork optionally swaps hot items for freshly deformed
 * copies, creates one IFC building per stress-file ID, and converts each element's mesh into pipe,
 * elbow, reducer, flange or valve objects and each support into support objects. It then attaches
 * everything to its building in one transaction and saves. Progress reports feed the bar and the
 * title, and the completion handler sets IsOK or IsError before closing the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

using IOPath = System.IO.Path;

using RalleTro.Tools;
using RalleTro;
using RalleTro.IFC;
using RalleTro.Extensions;
using HelixToolkit.Wpf;

namespace SPDFViewer
{
    /// <summary>
    /// FrmProcessingIFC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmProcessingIFC : Window
    {
        /// <summary>
        /// Set to true only by the completion handler when the worker ends without error and
        /// without cancellation.
        /// </summary>
        public bool IsOK { get; set; } = false;
        /// <summary>
        /// Set to true when DoWork threw, including an exception rethrown from SaveAs; in that case
        /// IsOK stays at its previous value.
        /// </summary>
        public bool IsError { get; set; } = false;
        /// <summary>
        /// When true, DoWork regenerates the "-HOT" elements and supports from the displacement
        /// table and creates a "-HOT" building beside each stress-file building.
        /// </summary>
        public bool IsIncludeHotCase { get; set; } = false;

        /// <summary>
        /// Runs DoWork off the UI thread; its handlers are attached in Window_ContentRendered and
        /// cancellation is requested from cmdClose_Click.
        /// </summary>
        private BackgroundWorker bworker = new BackgroundWorker();

        /// <summary>
        /// Static, so it is shared by every instance of this window; it is reset each time a worker
        /// starts and is read by the elapsed-time title.
        /// </summary>
        static DateTime startTime;

        /// <summary>
        /// Private copy filled in the constructor, so the RemoveAll/AddRange calls in DoWork
        /// reorder this list and not the caller's list object.
        /// </summary>
        List<EL_PRITERO> eL_3DMs;
        /// <summary>
        /// Holds the caller's own list reference, so removing hot supports and appending deformed
        /// ones in DoWork also changes the caller's list.
        /// </summary>
        List<SUPP_PRITERO> sUPP_3DMs;
        List<SPDF> sPDFs;

        public bool IsOnlyforSupportLoadTable = false;

        List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs;

        /// <summary>
        /// Progress bar value that corresponds to 0 % of this job; reports are squeezed into the
        /// range from here to 100.
        /// </summary>
        public double ProgressStart = 0;

        /// <summary>
        /// Target .ifc path; its file name without extension also names the model, and an empty
        /// value makes the save go to a fixed path under c:\temp.
        /// </summary>
        string filepath = "";
        string northDir = "";
        /// <summary>
        /// Non-empty means a single stress file is being exported: every element and support goes
        /// into that one building and displacements are matched by node alone.
        /// </summary>
        string stressfile_ID = "";

        /// <summary>
        /// Only stores its arguments; no IFC work starts until the window has rendered.
        /// </summary>
        public FrmProcessingIFC(string _filepath, 
            string _northDir, string _stressfile_ID, bool _isIncludeHotCase, 
            List<EL_PRITERO> _eL_3DMs, List<SUPP_PRITERO> _sUPP_3DMs, List<SPDF> _sPDFs, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, double progressMin = 0)
        {
            InitializeComponent();

            filepath = _filepath;
            northDir = _northDir;
            stressfile_ID = _stressfile_ID;

            // eL_3DMs is copied into a fresh list, while the support, SPDF and displacement lists
            // keep the caller's references.
            eL_3DMs = new List<EL_PRITERO>();
            eL_3DMs.AddRange(_eL_3DMs);
            sUPP_3DMs = _sUPP_3DMs;
            sPDFs = _sPDFs;
            dISPLACEMENTS_TBLs = _dISPLACEMENTS_TBLs;

            ProgressStart = progressMin;
            IsIncludeHotCase = _isIncludeHotCase;
        }

        /// <summary>
        /// Only requests cancellation; the window is closed by bworker_RunWorkerCompleted once
        /// DoWork notices CancellationPending and returns.
        /// </summary>
        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result =
                MessageBox.Show("Do you wnat to stop creating IFC and close this window?", "Confirmation",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.OK)
            {
                // DoWork checks CancellationPending once per element and once per support, so a
                // cancel takes effect at the next item and skips the save entirely.
                bworker.CancelAsync();
            }
        }

        /// <summary>
        /// Handlers are wired and the worker is started here rather than in the constructor, so the
        /// work begins only after the window is visible.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            bworker.WorkerSupportsCancellation = true;
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += new DoWorkEventHandler(bworker_DoWork);
            bworker.ProgressChanged += new ProgressChangedEventHandler(bworker_ProgressChanged);
            bworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bworker_RunWorkerCompleted);

            // Timestamp used by bworker_ProgressChanged to build the elapsed-time suffix of the
            // title.
            startTime = DateTime.Now;
            bworker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call from DoWork.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Percentages above 100 are ignored so the bar cannot overshoot.
            if (e.ProgressPercentage > 100) return;

            Title = "Making an IFC... ";
            // Maps the worker's 0–100 onto the remaining bar range; with ProgressStart 40 and a
            // report of 50, the bar shows 40 + 50 × 0.6 = 70.
            pbProgress.Value = ProgressStart + e.ProgressPercentage * ((100d - ProgressStart) / 100d);

            // The format is chosen by total seconds, but only the Hours, Minutes and Seconds
            // components are printed; for example, 3725 s gives "1 hours 2 min. 5 sec.".
            double elapsedSeconds = (DateTime.Now - startTime).TotalSeconds;
            TimeSpan elapsed = TimeSpan.FromSeconds(elapsedSeconds);

            if (elapsedSeconds > 3600)
            {
                Title += string.Format("({0:D1} hours {1:D1} min. {2:D1} sec. elasped.)", elapsed.Hours, elapsed.Minutes, elapsed.Seconds);
            }
            else if (elapsedSeconds > 60)
            {
                Title += string.Format("({0:D1} min. {1:D1} sec. elasped.)", elapsed.Minutes, elapsed.Seconds);
            }
            else
            {
                Title += string.Format("({0:D1} sec. elasped.)", elapsed.Seconds);
            }
        }

        /// <summary>
        /// Runs on the worker thread: prepares the item lists, creates buildings, converts every
        /// element and then every support, attaches them to buildings in one transaction, and
        /// saves. Any exception ends up in e.Error for the completion handler.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            string modelName = System.IO.Path.GetFileNameWithoutExtension(filepath);

            string LineNo = "";
            string DrawingNo = "";
            string RefStressFile = "";
            // Default reference-link text, kept when no stress date later than 1970-01-01 is
            // available.
            string RefStressLink = "-";

            // cntLoop counts elements and supports together, so progress runs across both loops
            // against the single total cntTotal.
            int progressValue = 0;
            int cntTotal = eL_3DMs.Count() + sUPP_3DMs.Count();
            int cntLoop = 0;
            // An empty stressfile_ID selects multi-file mode, where buildings and displacement
            // lookups follow each item's own SPDF.
            bool isStressed = stressfile_ID != "";
            // Carries over between loop iterations: it is updated only for elements with FILE_ID
            // not equal to -1 and a non-null SPDF, otherwise the previous element's value is used.
            bool isOriginal = true;
            string elementstr = "";

            // Fed the element tables before any hot-case items are removed or added.
            EL_PRITERO.UpdateMaxPipeOD(eL_3DMs.Select(r => r.EL_TBL).ToList());

            // Hot case: old hot items are dropped first, then fresh deformed copies are generated
            // with a scale of 1 and appended, so each run produces a single set of hot items.
            if (IsIncludeHotCase)
            {
                eL_3DMs.RemoveAll(r => r.IsforHot);
               
                var gEL_3DMs = new List<EL_PRITERO>();

                // Reads the cold elements in eL_3DMs and writes the generated ones into gEL_3DMs,
                // which are then appended to the same list.
                EL_PRITERO.ReturnDeformedPiping(eL_3DMs, dISPLACEMENTS_TBLs, stressfile_ID, 1d, gEL_3DMs);
                eL_3DMs.AddRange(gEL_3DMs);

                var gSUPP_3DMs = new List<SUPP_PRITERO>();           //20210525
                sUPP_3DMs.RemoveAll(r => r.IsforHot);
                SUPP_PRITERO.ReturnDeformedSupports(sUPP_3DMs, dISPLACEMENTS_TBLs, stressfile_ID, 1d, false, gSUPP_3DMs);
                sUPP_3DMs.AddRange(gSUPP_3DMs);

                // The total is recomputed because the list sizes changed; otherwise the percentage
                // would be based on the pre-hot counts.
                cntTotal  = eL_3DMs.Count() + sUPP_3DMs.Count();    // 누락 20211002
            }

            // The model is disposed when this block ends, whether it finished, was cancelled, or
            // threw.
            using (var model = MyIFC.CreateandInitModel(modelName))
            {
                // If model creation returned null, nothing is built and the worker still completes
                // normally, so IsOK becomes true.
                if (model != null)
                {
                    Dictionary<string, Xbim.Ifc4.ProductExtension.IfcBuilding> buildings =
                        new Dictionary<string, Xbim.Ifc4.ProductExtension.IfcBuilding>();
                    Dictionary<string, List<Xbim.Ifc4.ProductExtension.IfcElement>> elements =
                        new Dictionary<string, List<Xbim.Ifc4.ProductExtension.IfcElement>>();
                    Dictionary<string, List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>> supports =
                        new Dictionary<string, List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>>();

                    // The three dictionaries share the same keys: a building, its element list and
                    // its support list are always added together under one name.
                    if (isStressed)
                    {
                        buildings.Add(stressfile_ID, MyIFC.CreateBuilding(model, stressfile_ID));
                        elements.Add(stressfile_ID, new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                        supports.Add(stressfile_ID, new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                        // A "-HOT" building is created only in hot-case mode; items flagged
                        // IsforHot are routed to it by appending "-HOT" to their key.
                        if (IsIncludeHotCase)
                        {
                            buildings.Add(stressfile_ID + "-HOT", MyIFC.CreateBuilding(model, stressfile_ID + "-HOT"));
                            elements.Add(stressfile_ID + "-HOT", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            supports.Add(stressfile_ID + "-HOT", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());
                        }
                    }
                    else
                    {
                        // The fallback building is only made when some element's stress file is
                        // blank, or some exported element or support has no SPDF.
                        if (eL_3DMs.Select(r => r.sPDF as SPDF).Where(r => r != null && r.STRESSFILE == "").Count() > 0
                            || eL_3DMs.Any(r => !r.IsEquipment && !(r.sPDF is SPDF))
                            || sUPP_3DMs.Any(r => !r.IsEquipment && !r.IsJacketSupport && !r.IsCNodeAnchor && !(r.sPDF is SPDF)))
                        {
                            buildings.Add("000-NoSystemName", MyIFC.CreateBuilding(model, "000-NoSystemName"));
                            elements.Add("000-NoSystemName", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            supports.Add("000-NoSystemName", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                        }

                        // One building per distinct non-empty stress-file ID, in sorted order,
                        // based on the elements' SPDFs only, with a matching "-HOT" building when
                        // hot cases are included.
                        var m_stressfile_ID = eL_3DMs.Select(r => r.sPDF as SPDF).Where(r => r != null && r.STRESSFILE != "")
                           .Select(r => r.StressFileID).Distinct().OrderBy(r => r);
                        foreach (var fid in m_stressfile_ID)
                        {
                            buildings.Add(fid, MyIFC.CreateBuilding(model, fid));
                            elements.Add(fid, new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            supports.Add(fid, new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                            if (IsIncludeHotCase)
                            {
                                buildings.Add(fid + "-HOT", MyIFC.CreateBuilding(model, fid + "-HOT"));
                                elements.Add(fid + "-HOT", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                                supports.Add(fid + "-HOT", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());
                            }
                        }
                    }

                    // The multiplier is 25.4 when the source unit is inch-to-millimetre, otherwise
                    // 1; every coordinate and diameter below is multiplied by it.
                    double dUNIT_L = EL_PRITERO.UNIT_L == Unit_Ls.inchtomilimmeter ? 25.4 : 1;

                    MyIFC.Unit_L = EL_PRITERO.UNIT_L;
                    // Every element diameter and reducer, flange and valve diameter below is
                    // multiplied by this factor, after any insulation thickness has been added.
                    double iInsulT = 1.05;        //  ***** 보온 두께 조절 *****

                    EL_PRITERO eL_3D;
                    // Equipment is never exported as an element; the remaining elements are
                    // ordered so buildings receive their contents grouped.
                    var gEL_3DMs = eL_3DMs.Where(r => !r.IsEquipment);

                    if (isStressed)
                    {
                        gEL_3DMs = gEL_3DMs.OrderBy(r => r.SORT);
                    }
                    else
                    {
                        // Elements without an SPDF have a null key and sort ahead of those with a
                        // stress-file ID.
                        gEL_3DMs = gEL_3DMs.OrderBy(r => (r.sPDF as SPDF)?.StressFileID);
                    }

                    // The loop re-enumerates the ordered query for Count and ElementAt, so the
                    // order is fixed by the OrderBy above.
                    for (int i = 0; i < gEL_3DMs.Count(); i++)
                    {
                        eL_3D = gEL_3DMs.ElementAt(i);

                        if (bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        cntLoop += 1;

                        // Integer percentage over elements plus supports; for example, with
                        // cntTotal 40, cntLoop 2 gives 5, which is reported because only multiples
                        // of 5 are sent.
                        progressValue = cntLoop * 100 / cntTotal;

                        if (progressValue % 5 == 0) bworker.ReportProgress(progressValue);

                        SPDF spdf = eL_3D.sPDF as SPDF;

                        // isOriginal takes the SPDF's IsStressed flag; it decides between the
                        // table insulation thickness and a size-based default, and between the
                        // "ELEM:" label and the "(NEW)" label.
                        if (eL_3D.FILE_ID != -1)
                        {
                            if (spdf != null)
                            {
                                isOriginal = spdf.IsStressed;
                            }
                        }

                        double offset_L = 0;

                        // offset_L is an insulation thickness added on each side of the outside
                        // diameter; it stays 0 when insulation is switched off in the IFC options.
                        if (Options_IFC.IsIncludeInsulT)
                        {
                            if (isOriginal)
                            {
                                offset_L = eL_3D.EL_TBL.EL_INSULTHK;
                            }
                            else
                            {
                                // Non-original elements get a default insulation by pipe size: 50
                                // at or below size "3", 100 at or above size "24", and 75 between
                                // them.
                                if (eL_3D.PSIZE.ToInt32() <= "3".PSize().ToInt32())
                                {
                                    // The factor is 1/25.4, so the millimetre defaults are
                                    // converted when the unit is not millimetres.
                                    offset_L = 50 * (EL_PRITERO.UNIT_L == Unit_Ls.milimmeter ? 1d : 0.03937007874015748);
                                }
                                else if (eL_3D.PSIZE.ToInt32() >= "24".PSize().ToInt32())
                                {
                                    offset_L = 100 * (EL_PRITERO.UNIT_L == Unit_Ls.milimmeter ? 1d : 0.03937007874015748);
                                }
                                else
                                {
                                    offset_L = 75 * (EL_PRITERO.UNIT_L == Unit_Ls.milimmeter ? 1d : 0.03937007874015748);
                                }
                            }
                        }

                        // Diameter = (OD + 2 × insulation) × unit factor, then × 1.05; for
                        // example, OD 100 and insulation 50 in millimetres give 200 × 1.05 = 210.
                        var diameter = eL_3D.PSIZE == "-1" && eL_3D.IsEquipment ? 10 : dUNIT_L * (eL_3D.EL_TBL.EL_OD + 2 * offset_L);
                        diameter = diameter * iInsulT;
                        LineNo = eL_3D.LINE_NO;

                        List<DISPLACEMENTS_TBL> displacements;
                        // In single-file mode displacements match either end node; otherwise they
                        // must also match the SPDF's FILE_ID, and an element without an SPDF gets
                        // none.
                        if (isStressed)
                        {
                            displacements = dISPLACEMENTS_TBLs.Where(r => r.NODE == eL_3D.EL_FROM || r.NODE == eL_3D.EL_TO).ToList();
                        }
                        else
                        {
                            displacements = spdf == null ? new List<DISPLACEMENTS_TBL>() :
                                dISPLACEMENTS_TBLs.Where(r => r.FID == spdf.FILE_ID && (r.NODE == eL_3D.EL_FROM || r.NODE == eL_3D.EL_TO)).ToList();
                        }

                        // Per-element IFC property values are reset so an element without an SPDF
                        // does not inherit the previous element's drawing data.
                        DrawingNo = "";
                        RefStressFile = "";
                        RefStressLink = "-";

                        // Local variable that hides the field of the same name; it is the building
                        // key for this element, and the field is reached through
                        // this.stressfile_ID.
                        string stressfile_ID = "";

                        if (isStressed)
                        {
                            stressfile_ID = this.stressfile_ID;
                        }
                        else if (eL_3D.FILE_ID != -1)
                        {
                            if (spdf != null)
                            {
                                DrawingNo = IOPath.GetDirectoryName(spdf.Path_sPDF);
                                RefStressFile = IOPath.GetFileName(spdf.Path_sPDF);
                                // The stress date is written as yyyy-MM-dd only if it is later
                                // than 1970-01-01; otherwise "-" is used.
                                RefStressLink = spdf.Date_Stress > DateTime.Parse("1970-01-01") ?
                                    spdf.Date_Stress.ToString("yyyy-MM-dd") : "-";

                                stressfile_ID = spdf.StressFileID;

                                // The element's own line number wins; the SPDF line number fills
                                // in only when it is "N/A" or empty.
                                if (LineNo == "N/A" || LineNo == "")
                                {
                                    LineNo = spdf.LINE_NO;
                                }
                            }
                        }


                        // Hot items go into the "-HOT" twin building; an empty key is left as is
                        // so it falls through to the fallback building.
                        if (eL_3D.IsforHot && stressfile_ID != "")
                        {
                            stressfile_ID += "-HOT";
                        }

                        // Original elements are labelled by their from–to nodes; new ones use the
                        // SPDF's Name_sPDF2 plus a two-digit SORT, or the nodes when there is no
                        // SPDF.
                        if (isOriginal)
                            elementstr = $"ELEM: {eL_3D.EL_FROM}-{eL_3D.EL_TO}";
                        else
                            elementstr = spdf != null ? "(NEW) " + spdf.Name_sPDF2 + ": " + eL_3D.SORT.ToString("00")
                                    : $"ELEM (NEW): {eL_3D.EL_FROM}-{eL_3D.EL_TO}";

                        List<Xbim.Ifc4.ProductExtension.IfcElement> elements_building;

                        // Empty and "N/A" keys both go to "000-NoSystemName"; any other key is
                        // looked up among the buildings created above.
                        if (stressfile_ID != "" && stressfile_ID != "N/A")
                        {
                            elements_building = elements.FirstOrDefault(r => r.Key == stressfile_ID).Value;
                        }
                        else
                        {
                            elements_building = elements.FirstOrDefault(r => r.Key == "000-NoSystemName").Value;
                        }

                        // The exact runtime type of V3D picks the geometry; any type not matched
                        // here is cast to MeshPipe3D in the final branch.
                        if (eL_3D.V3D.GetType() == typeof(MeshElbow3D))
                        {
                            var mesh = (MeshElbow3D)eL_3D.V3D;

                            // Rectangular-section mode draws the elbow as a straight run ending at
                            // the bend point instead of a curved elbow.
                            if (Options_IFC.IsRectSection)
                            {
                                // Finds the preceding bend in the same file and hot/cold set
                                // (REF_SORT one lower, BENDAUX above 0), so this segment starts
                                // where that bend's PointB ends and the straights meet.
                                var pre_3DMs = eL_3DMs.Where(r => !r.IsEquipment && r.IsforHot == eL_3D.IsforHot &&
                                    r.FILE_ID == eL_3D.FILE_ID && r.EL_TBL.EL_REF_SORT == eL_3D.EL_TBL.EL_REF_SORT - 1 &&
                                    r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();
                                Point3D pointA;
                                if (pre_3DMs != null)
                                {
                                    // Every coordinate is converted the same way: divide by
                                    // EL_PRITERO.GPS, subtract the CII_COOR_TBL shift for that
                                    // axis, then multiply by the unit factor.
                                    var prev3d = (MeshElbow3D)pre_3DMs.V3D;
                                    pointA = new Point3D(dUNIT_L * (prev3d.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (prev3d.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (prev3d.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                }
                                else
                                {
                                    pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                }

                                // The segment ends at this element's own PointB.
                                var pointB = new Point3D(dUNIT_L * (mesh.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                                elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(model, northDir,
                                    diameter, pointA, pointB, elementstr, stressfile_ID,
                                    isOriginal, Options_IFC.IsRectSection, eL_3D.IsElbow,
                                    LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                            }
                            else
                            {
                                // Curved mode: Point1 to PointA is the straight lead-in, PointA to
                                // PointB is the bend with centre PointC, and Point2 is passed as
                                // the third bend point.
                                var pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                var pointAE = new Point3D(dUNIT_L * (mesh.PointA.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.PointA.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.PointA.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                var pointBE = new Point3D(dUNIT_L * (mesh.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                var pointC = new Point3D(dUNIT_L * (mesh.PointC.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.PointC.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.PointC.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                                // The bend radius is taken from the bend start to the centre.
                                double radius = pointAE.DistanceTo(pointC);
                                // The bend angle in degrees comes from the cosine of the two
                                // centre-to-point vectors over radius squared; perpendicular
                                // vectors give acos(0) = 90°.
                                double angleBA = Math.Acos(Vector3D.DotProduct(pointAE - pointC, pointB - pointC) /
                                   Math.Pow(radius, 2)) * 180 / Math.PI;

                                // The straight lead-in is emitted only if it is longer than 3 in
                                // output units; shorter stubs are dropped and only the elbow is
                                // created.
                                if (pointA.DistanceTo(pointAE) > 3)
                                {
                                    elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(model, northDir,
                                    diameter, pointA, pointAE, elementstr, stressfile_ID,
                                    isOriginal, Options_IFC.IsRectSection, false,
                                    LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                                }

                                // Elbow arguments: the bend starts at pointAE, passes pointBE and
                                // pointB, and is centred at pointC; the elbow flag is not passed
                                // here.
                                elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateElbow(model, northDir,
                                    diameter, radius, angleBA, pointAE, pointBE, pointB, pointC, 
                                    elementstr, stressfile_ID, isOriginal, 
                                    LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                            }
                        }
                        else if (eL_3D.V3D.GetType() == typeof(MeshReducer3D))
                        {
                            // Reducer end diameters come from the mesh, each with insulation added
                            // on both sides and then scaled by the unit factor and 1.05.
                            var mesh = (MeshReducer3D)eL_3D.V3D;

                            var pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                            var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                        dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                        dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateReducer(model, northDir,
                                dUNIT_L * (mesh.Diameter1 / EL_PRITERO.GPS + 2 * offset_L) * iInsulT,
                                 dUNIT_L * (mesh.Diameter2 / EL_PRITERO.GPS + 2 * offset_L) * iInsulT,
                                pointA, pointB,
                                elementstr, stressfile_ID, isOriginal, Options_IFC.IsRectSection,
                                LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, mesh.isEccentric, eL_3D.IsforHot));
                        }
                        else if (eL_3D.V3D.GetType() == typeof(MeshFlange3D))
                        {

                            var mesh = (MeshFlange3D)eL_3D.V3D;
                           
                            // The flange gets Point1, PointC and Point2 in that order plus three
                            // mesh diameters, each thickened like the reducer's.
                            var pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                        dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                        dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            var pointC = new Point3D(dUNIT_L * (mesh.PointC.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                        dUNIT_L * (mesh.PointC.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                        dUNIT_L * (mesh.PointC.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            // A flange is flagged as ground when the rigid record referenced by
                            // EL_RBAUX has its reference node equal to this element's from-node;
                            // with no such record it stays false.
                            bool isGroundFlange = false;
                            var ab = eL_3D.CII_RIGID_TBLs.Where(r => r.RIGI_ID == eL_3D.EL_TBL.EL_RBAUX)
                                 .FirstOrDefault();


                            if (ab != null)
                            {
                                if (ab.RIGI_REF_NODE == eL_3D.EL_FROM) isGroundFlange = true;
                            }

                            elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateFlange(model, northDir, 
                                dUNIT_L * (mesh.Diameter1 / EL_PRITERO.GPS + 2 * offset_L) * iInsulT,
                                dUNIT_L * (mesh.Diameter2 / EL_PRITERO.GPS + 2 * offset_L) * iInsulT,
                                dUNIT_L * (mesh.Diameter3 / EL_PRITERO.GPS + 2 * offset_L) * iInsulT,
                                pointA, pointC, pointB, mesh.Conn, isGroundFlange,
                                elementstr, stressfile_ID, isOriginal, 
                                LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                        }
                        else if (eL_3D.V3D.GetType() == typeof(MeshValve3D))
                        {
                            var mesh = (MeshValve3D)eL_3D.V3D;

                            // The valve uses the mesh diameter rather than the element OD, with
                            // insulation added, and is scaled by 1.05 only when passed to
                            // CreateValve.
                            var valveDiameter = dUNIT_L * (mesh.Diameter / EL_PRITERO.GPS + 2 * offset_L);

                            var pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                           dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                           dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                            var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                               dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                               dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateValve(model, northDir,
                                valveDiameter * iInsulT, pointA, pointB, elementstr, stressfile_ID,
                                isOriginal, LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                        }
                        else if (eL_3D.V3D.GetType() == typeof(MeshExpJoint3D))
                        {

                            var mesh = (MeshExpJoint3D)eL_3D.V3D;

                            var pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                    dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                    dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                            var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                    dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                    dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            // Expansion joints are exported as plain pipes 1.2 times the already
                            // insulated element diameter.
                            elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(model, northDir,
                                1.2 * diameter,
                                pointA, pointB, elementstr, stressfile_ID,
                                isOriginal, Options_IFC.IsRectSection, eL_3D.IsElbow,
                                LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                        }
                        else
                        {
                            // Fallback branch: any other mesh type is cast to MeshPipe3D.
                            var mesh = (MeshPipe3D)eL_3D.V3D;

                            Point3D pointA;
                            // As in the elbow branch, in rectangular mode a straight pipe starts
                            // at the preceding bend's PointB when one exists.
                            if (Options_IFC.IsRectSection)
                            {
                                var pre_3DMs = eL_3DMs.Where(r => !r.IsEquipment && r.IsforHot == eL_3D.IsforHot &&
                                    r.FILE_ID == eL_3D.FILE_ID && r.EL_TBL.EL_REF_SORT == eL_3D.EL_TBL.EL_REF_SORT - 1 &&
                                    r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();

                                if (pre_3DMs != null)
                                {
                                    // The preceding element is cast to MeshElbow3D, since the
                                    // lookup selected it by a positive BENDAUX.
                                    var prev3d = (MeshElbow3D)pre_3DMs.V3D;
                                    pointA = new Point3D(dUNIT_L * (prev3d.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (prev3d.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (prev3d.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                }
                                else
                                {
                                    //맨 앞의 Pipe
                                    pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));
                                }
                            }
                            else
                            {
                                pointA = new Point3D(dUNIT_L * (mesh.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                       dUNIT_L * (mesh.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                       dUNIT_L * (mesh.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            }

                            var pointB = new Point3D(dUNIT_L * (mesh.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X),
                                                    dUNIT_L * (mesh.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y),
                                                    dUNIT_L * (mesh.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z));

                            elements_building.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(model, northDir,
                                diameter, pointA, pointB, elementstr, stressfile_ID,
                                isOriginal, Options_IFC.IsRectSection, eL_3D.IsElbow,
                                LineNo, DrawingNo, RefStressFile, RefStressLink, displacements, eL_3D.IsforHot));
                        }
                    }

                    IEnumerable<SUPP_PRITERO> gSUPP_3DMs;
                    // Equipment, jacket supports and CNode anchors are excluded, the same set the
                    // fallback-building check above looks at.
                    gSUPP_3DMs = sUPP_3DMs.Where(r => !r.IsEquipment && !r.IsJacketSupport && !r.IsCNodeAnchor);

                    if (isStressed)
                    {
                        gSUPP_3DMs = gSUPP_3DMs.OrderBy(r => r.REST_ID);
                    }
                    else
                    {
                        // In multi-file mode supports are grouped by stress file and then by
                        // restraint ID; a null stress-file ID sorts first.
                        gSUPP_3DMs = gSUPP_3DMs.OrderBy(r => (r.sPDF as SPDF)?.StressFileID).ThenBy(r => r.REST_ID);
                    }

                    SUPP_PRITERO supp_3D;
                    for (int i = 0; i < gSUPP_3DMs.Count(); i++)
                    {
                        supp_3D = gSUPP_3DMs.ElementAt(i);

                        if (bworker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Local building key for this support, hiding the field of the same name.
                        string stressfile_ID = "";

                        cntLoop += 1;
                        // The count continues from the element loop, so the progress percentage
                        // keeps rising toward 100 across both loops.
                        progressValue = cntLoop * 100 / cntTotal;
                        if (progressValue % 5 == 0) bworker.ReportProgress(progressValue);

                        LineNo = supp_3D.LINE_NO;
                        DrawingNo = "";
                        RefStressFile = "";
                        RefStressLink = "-";
                        SPDF spdf = supp_3D.sPDF as SPDF;

                        DISPLACEMENTS_TBL displacement = null;

                        if (isStressed)
                        {
                            // A support takes the first displacement row for its node; outside
                            // single-file mode the row must also match the SPDF's FILE_ID.
                            displacement = dISPLACEMENTS_TBLs.Where(r => r.NODE == supp_3D.NODE).FirstOrDefault();
                            stressfile_ID = this.stressfile_ID;
                        }
                        else
                        {
                            displacement = spdf == null ? null :
                                dISPLACEMENTS_TBLs.Where(r => r.FID == spdf.FILE_ID && r.NODE == supp_3D.NODE).FirstOrDefault();
                            // Without an SPDF the key is empty, so the support goes to the
                            // fallback building.
                            stressfile_ID = spdf?.StressFileID ?? "";
                        }

                        if (supp_3D.IsforHot && stressfile_ID != "")
                        {
                            stressfile_ID += "-HOT";
                        }

                        // Drawing data for supports is looked up in sPDFs by the support's
                        // FILE_ID, not taken from supp_3D.sPDF.
                        if (supp_3D.FILE_ID != -1)
                        {
                            SPDF fs = sPDFs.Where(r => r.FILE_ID == supp_3D.FILE_ID).FirstOrDefault();
                            if (fs != null)
                            {
                                DrawingNo = IOPath.GetDirectoryName(fs.Path_sPDF);
                                RefStressFile = IOPath.GetFileName(fs.Path_sPDF);
                                RefStressLink =
                                    fs.Date_Stress > DateTime.Parse("1970-01-01") ?
                                    fs.Date_Stress.ToString("yyyy-MM-dd") : "-";
                            }
                        }

                        List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase> supports_building;

                        // Same routing rule as for elements: empty or "N/A" keys use
                        // "000-NoSystemName".
                        if (stressfile_ID != "" && stressfile_ID != "N/A")
                        {
                            supports_building = supports.FirstOrDefault(r => r.Key == stressfile_ID).Value;
                        }
                        else
                        {
                            supports_building = supports.FirstOrDefault(r => r.Key == "000-NoSystemName").Value;
                        }

                        // Passed by ref: CreateSupport writes a length offset into it, and that
                        // value is then handed to CreateSupport_LeadingLine.
                        double offset_SupLengthLine = 0;

                        // The support is named "SUPP: " plus its node number.
                        supports_building.Add(
                            MyIFC.CreateSupport(model, northDir, 
                            supp_3D, $"SUPP: {supp_3D.NODE}", 
                            stressfile_ID, LineNo, DrawingNo, RefStressFile, RefStressLink, 
                            displacement, dUNIT_L, ref offset_SupLengthLine, supp_3D.IsforHot));

                        // A leading line is added for a non-vertical support that has an upper
                        // line, or for a vertical support that includes a Y support.
                        if ((!(supp_3D.IsVertical || !supp_3D.IswithUppderLine)) || (supp_3D.IsVertical && supp_3D.IsIncludeYSupp))
                        {
                            supports_building.Add(MyIFC.CreateSupport_LeadingLine(model, northDir,
                            supp_3D, dUNIT_L, offset_SupLengthLine, supp_3D.IsforHot));
                        }

                    }

                    // Elements and supports are attached to their buildings inside one transaction
                    // and committed before saving.
                    using (var txn = model.BeginTransaction("Create a IFC"))
                    {
                        foreach (var building in buildings)
                        {
                            var _elements_building = elements.FirstOrDefault(r => r.Key == building.Key).Value;

                            foreach (var element in _elements_building)
                            {
                                building.Value.AddElement(element);
                            }

                            // A building's support list is attached only if one was found for its
                            // key.
                            if (supports.FirstOrDefault(r => r.Key == building.Key).Value != null)
                            {
                                var _supports_building = supports.FirstOrDefault(r => r.Key == building.Key).Value;

                                foreach (var support in _supports_building)
                                {
                                    building.Value.AddElement(support);
                                }
                            }
                        }
                        txn.Commit();
                    }

                    // The model is saved only if the first or the last building group holds at
                    // least one element; support counts are not checked.
                    if (elements.First().Value.Count() > 0
                        || elements.Last().Value.Count() > 0)
                    {
                        // Exceptions from SaveAs are passed on to the completion handler, which
                        // sets IsError; the window still closes.
                        try
                        {
                            // An empty target path saves to a fixed file under c:\temp instead of
                            // the caller's path.
                            if (filepath == "")
                            {
                                model.SaveAs("c:\\temp\\HelloWallIfc4.ifc");
                            }
                            else
                            {
                                model.SaveAs(filepath);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // Only a console message is written; no exception reaches the completion
                    // handler.
                    Console.WriteLine("Failed to initialise the model");
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends; callers read IsOK and IsError once the window
        /// has closed.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null) IsError = true;
            else if (e.Cancelled) IsOK = false;
            else IsOK = true;

            // The window closes in all three outcomes: error, cancel and success.
            this.Close();
        }
    }
}

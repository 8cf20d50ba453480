/*
 * Builds an IFC model from piping elements and supports on a background worker while the window
 * shows progress and elapsed time, then closes itself when the worker ends. The constructor stores
 * the inputs, ContentRendered wires the worker's events and starts it, and DoWork does all the
 * building and saving off the UI thread. DoWork can first swap in freshly deformed hot copies,
 * then creates one IFC building per group key and turns each element into a pipe, elbow, reducer,
 * flange, valve or support. It collects the results per key and attaches them to the buildings in
 * one transaction before saving. The close button only asks the worker to cancel, and the
 * completion handler sets IsOK or IsError and closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.IO;
using RalleTro.Tools;
using RalleTro.IFC;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using System.Drawing;

namespace RalleTro
{
    /// <summary>
    /// FrmProcessingIFC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmProcessingIFC : Window
    {
        
        /// <summary>
        /// Start of the current run, set just before the worker starts and read on every progress
        /// report. It is static, so every instance of this window shares it, and starting any
        /// instance resets it.
        /// </summary>
        private static DateTime startTime;

        /// <summary>
        /// Piping elements to convert; a private copy made in the constructor, so DoWork can remove
        /// and append hot copies without changing the caller's list.
        /// </summary>
        private List<EL_PRITERO> eL_3DMs;
        /// <summary>
        /// Supports to convert. This is the caller's own list object, so the hot-case RemoveAll and
        /// AddRange in DoWork also change the caller's list.
        /// </summary>
        private List<SUPP_PRITERO> sUPP_3DMs;
        /// <summary>
        /// Searched by FILE_ID in the support loop to find the source file path and stress date.
        /// </summary>
        private List<SPDF> sPDFs;
        /// <summary>
        /// Displacement rows, filtered per element by node (and by FID when not in single stress
        /// file mode) and passed to each created IFC element.
        /// </summary>
        private List<DISPLACEMENTS_TBL> dISPLACEMENTS_TBLs;


        /// <summary>
        /// Runs on the UI thread for each ReportProgress call and rebuilds the title from scratch,
        /// so the elapsed-time suffix never accumulates.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Percentages above 100 are dropped and do not move the bar.
            if (e.ProgressPercentage > 100)
                return;

            Title = "Making an IFC... ";
            // Maps the worker's 0 to 100 onto the part of the bar from ProgressStart up to 100;
            // with ProgressStart 40 and 50 percent the bar shows 40 + 50 * 0.6 = 70.
            pbProgress.Value = ProgressStart + e.ProgressPercentage * ((100.0 - ProgressStart) / 100.0);

            // Elapsed time picks its format from the total seconds; for example, 3725 seconds is
            // over 3600, so the title reads 1 hours 2 min. 5 sec. using the Hours, Minutes and
            // Seconds parts of the TimeSpan.
            double totSecond = (DateTime.Now - startTime).TotalSeconds;
            TimeSpan t = TimeSpan.FromSeconds(totSecond);
            if (totSecond > 3600.0)
            {
                Title += string.Format("({0:D1} hours {1:D1} min. {2:D1} sec. elasped.)", t.Hours, t.Minutes, t.Seconds);
            }
            else if (totSecond > 60.0)
            {
                Title += string.Format("({0:D1} min. {1:D1} sec. elasped.)", t.Minutes, t.Seconds);
            }
            else
            {
                Title += string.Format("({0:D1} sec. elasped.)", t.Seconds);
            }
        }


        /// <summary>
        /// Created with the window; its options and handlers are set in Window_ContentRendered, not
        /// here.
        /// </summary>
        BackgroundWorker bworker = new BackgroundWorker();
        /// <summary>
        /// Set to true by RunWorkerCompleted only when the worker finishes without error or
        /// cancellation.
        /// </summary>
        public bool IsOK { get; set; } = false;
        /// <summary>
        /// Set to true by RunWorkerCompleted when DoWork throws, for example when SaveAs fails.
        /// </summary>
        public bool IsError { get; set; } = false;

        public bool IsOnlyforSupportLoadTable = false;
        /// <summary>
        /// Lower bound of the progress bar, from the constructor's progressMin; worker progress
        /// fills only the range above it.
        /// </summary>
        public double ProgressStart = 0.0;
        
        /// <summary>
        /// Target IFC path; its file name without extension names the model, and an empty value
        /// makes DoWork save to a fixed path under c:\temp instead.
        /// </summary>
        private string filepath = "";
        /// <summary>
        /// Passed unchanged to every MyIFC create call.
        /// </summary>
        private string northDir = "";
        /// <summary>
        /// A non-empty value switches DoWork to single stress file mode: one building, elements
        /// ordered by SORT and displacements matched by node only.
        /// </summary>
        private string stressfile_ID = "";
        /// <summary>
        /// When true, DoWork regenerates hot copies of pipes and supports and adds a "-HOT"
        /// building next to each group.
        /// </summary>
        public bool IsIncludeHotCase { get; set; } = false;

        /// <summary>
        /// Only stores the inputs; no work starts until the window's content is first rendered.
        /// </summary>
        public FrmProcessingIFC(string _filepath, string _northDir, string _stressfile_ID, bool _isIncludeHotCase, List<EL_PRITERO> _eL_3DMs, 
            List<SUPP_PRITERO> _sUPP_3DMs,  List<SPDF> _sPDFs, List<DISPLACEMENTS_TBL> _dISPLACEMENTS_TBLs, double progressMin = 0.0)
        {
            InitializeComponent();

            filepath = _filepath;
            northDir = _northDir;
            stressfile_ID = _stressfile_ID;

            eL_3DMs = new List<EL_PRITERO>();
            //Copy, not reference
            eL_3DMs.AddRange(_eL_3DMs);


            // Assigned directly, not copied.
            sUPP_3DMs = _sUPP_3DMs;
            sPDFs = _sPDFs;

            dISPLACEMENTS_TBLs = _dISPLACEMENTS_TBLs;


            // Defaults to 0, so without progressMin the worker's percent drives the whole bar.
            ProgressStart = progressMin;

            this.IsIncludeHotCase = _isIncludeHotCase;

        }

        /// <summary>
        /// CancelAsync only raises a flag; the two loops in DoWork check it before each element, so
        /// the window closes later through RunWorkerCompleted, not here.
        /// </summary>
        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            var resultMB1 = MessageBox.Show("Do you wnat to stop creating IFC and close this window?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (resultMB1 == MessageBoxResult.OK)
                bworker.CancelAsync();


        }

        /// <summary>
        /// Setting up and starting the worker here, after the content is rendered, lets the window
        /// and bar appear before work begins.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            bworker.WorkerSupportsCancellation = true;
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;

            // Set before RunWorkerAsync, so the first progress report already measures from the
            // start of the run.
            startTime = DateTime.Now;

            

            bworker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Its own exceptions end up in RunWorkerCompleted as e.Error,
        /// and the store is disposed on every path out of the using block.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Used as the model name passed to CreateandInitModel.
            string trimfilename = Path.GetFileNameWithoutExtension(this.filepath);

            string materialID = "";
            string directoryPath = "";
            string filename = "";
            string date_stress = "-";
            int processPercent = 0;
            // Divisor for the percent; it counts every element and support, including those the
            // loops later filter out, so the last reported percent can stay below 100.
            int processCount = (eL_3DMs.Count()) + (sUPP_3DMs.Count());
            int processIndex = 0;
            // Single stress file mode whenever an ID was given.
            bool isStress = (stressfile_ID != "");
            // These two flags are declared outside the loop, so an element with FILE_ID -1 or no
            // sPDF keeps the values set by the element before it; the first such element sees true
            // and false.
            bool _isStressEl = true;
            bool _IsvisulCheck = false;

            string ifcComment = "";

            //Save maximum Pipe OD from multiselected piping model
            EL_PRITERO.UpdateMaxPipeOD(eL_3DMs.Select(r => r.EL_TBL).ToList());


            // Existing hot elements are removed first, so only the base elements are passed to
            // ReturnDeformedPiping and the list ends up with a single set of hot copies.
            if (IsIncludeHotCase) { 
                //Hot case를 판단하여 Hot case에 해당되는 것은 삭제함.
                eL_3DMs.RemoveAll(r => r.IsforHot);

                //기본 operation 배관을 복사하고
                List<EL_PRITERO> el3DMs_Hot = new List<EL_PRITERO>();
                // Fills el3DMs_Hot, which is then appended to the base list.
                EL_PRITERO.ReturnDeformedPiping(this.eL_3DMs, this.dISPLACEMENTS_TBLs, this.stressfile_ID, 1,el3DMs_Hot);

                //Copy 된 복사본엔 Hot Tag를 넣고, 기존 리스트에 추가함
                eL_3DMs.AddRange(el3DMs_Hot);


                //기본 operation 지지대를 복사하고
                List<SUPP_PRITERO> sUPP3DMs_Hot = new List<SUPP_PRITERO>();
                // Same order as for piping: drop old hot supports, generate new ones into
                // sUPP3DMs_Hot, append them.
                sUPP_3DMs.RemoveAll(r => r.IsforHot);
                SUPP_PRITERO.ReturnDeformedSupports(this.sUPP_3DMs, this.dISPLACEMENTS_TBLs, this.stressfile_ID, 1, false, sUPP3DMs_Hot);

                //Copy 된 복사본엔 Hot Tag를 넣고, 기존 리스트에 추가함
                sUPP_3DMs.AddRange(sUPP3DMs_Hot);

                // Recounted because the lists now also hold the hot copies.
                processCount = (eL_3DMs.Count()) + (sUPP_3DMs.Count());
            }

            // Returns null when the model cannot be set up; then only a console message is
            // written, nothing is saved and the worker still completes without error.
            using (Xbim.Ifc.IfcStore iiifcStore = IFC.MyIFC.CreateandInitModel(trimfilename))
            {
                if (iiifcStore != null)
                {
                    // Three dictionaries share the same keys: the building per group, its piping
                    // elements, and its support elements. Each key is added to all three together,
                    // so a lookup that finds a key in one finds it in all.
                    Dictionary<string, Xbim.Ifc4.ProductExtension.IfcBuilding> ifcBuildingCases = new Dictionary<string, Xbim.Ifc4.ProductExtension.IfcBuilding>();
                    Dictionary<string, List<Xbim.Ifc4.ProductExtension.IfcElement>> ifcElements = new Dictionary<string, List<Xbim.Ifc4.ProductExtension.IfcElement>>();
                    Dictionary<string, List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>> IfcWallStandardCases = new Dictionary<string, List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>>();


                    // In single stress file mode there is exactly one group, named by the given
                    // ID, plus its "-HOT" twin when hot cases are included.
                    if (isStress)
                    {
                        ifcBuildingCases.Add(stressfile_ID, MyIFC.CreateBuilding(iiifcStore, stressfile_ID));
                        ifcElements.Add(stressfile_ID, new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                        IfcWallStandardCases.Add(stressfile_ID, new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                        if (IsIncludeHotCase == true)
                        {
                            ifcBuildingCases.Add(stressfile_ID + "-HOT", MyIFC.CreateBuilding(iiifcStore, stressfile_ID + "-HOT"));
                            ifcElements.Add(stressfile_ID + "-HOT", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            IfcWallStandardCases.Add(stressfile_ID + "-HOT", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());
                        }
                            
                    }
                    else
                    {
                        // Elements whose sPDF has an empty STRESSFILE need the fallback group
                        // "000-NoSystemName"; it exists only when at least one such element is
                        // present and never in single stress file mode.
                        if (eL_3DMs.Select(r => (SPDF)r.sPDF).Where(r => r != null && r.STRESSFILE == "").Count() > 0)
                        {
                            ifcBuildingCases.Add("000-NoSystemName", MyIFC.CreateBuilding(iiifcStore, "000-NoSystemName"));
                            ifcElements.Add("000-NoSystemName", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            IfcWallStandardCases.Add("000-NoSystemName", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                        }


                        // One group per distinct StressFileID among elements with a non-empty
                        // STRESSFILE, sorted so buildings are created in ID order; Distinct keeps
                        // Dictionary.Add from throwing on a repeated key.
                        foreach (var item in eL_3DMs.Select(r => (SPDF)r.sPDF).Where(r => r != null && r.STRESSFILE != "").Select(r => r.StressFileID).Distinct().OrderBy(r => r) )
                        {
                            ifcBuildingCases.Add(item, MyIFC.CreateBuilding(iiifcStore, item));
                            ifcElements.Add(item, new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                            IfcWallStandardCases.Add(item, new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());

                            if (IsIncludeHotCase == true)
                            {
                                ifcBuildingCases.Add(item + "-HOT", MyIFC.CreateBuilding(iiifcStore, item + "-HOT"));
                                ifcElements.Add(item + "-HOT", new List<Xbim.Ifc4.ProductExtension.IfcElement>());
                                IfcWallStandardCases.Add(item + "-HOT", new List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase>());
                            }
                        }


                    }

                    //Unit changed from inches to mm
                    double unit_L = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1;
                    // Shared static unit read by the MyIFC create calls, so it must be set before
                    // any of them runs.
                    MyIFC.Unit_L = EL_PRITERO.UNIT_L;

                    double pipeOffsetSize = 1.05; //Pipe는 1.05배 size로 생성.

                    // Equipment is not drawn as piping.
                    var eL_PRITEROList = eL_3DMs.Where(r => r.IsEquipment == false);


                    // Single-file runs go by SORT; otherwise by stress file ID, which needs every
                    // element to have a non-null sPDF of type SPDF.
                    if (isStress)
                        eL_PRITEROList = eL_PRITEROList.OrderBy(r => r.SORT);
                    else
                        eL_PRITEROList = eL_PRITEROList.OrderBy(r => (r.sPDF as SPDF).StressFileID);


                    //Stress 배관
                    foreach (EL_PRITERO el3d in eL_PRITEROList)
                    {
                        // Cancelling returns before the transaction and the save, so nothing is
                        // written, and RunWorkerCompleted sees Cancelled.
                        if (this.bworker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            return;
                        }

                        processIndex += 1;
                        // Integer division; element 37 of 200 gives 18, which is not reported.
                        // Only multiples of 5 are reported, and several elements in a row can
                        // report the same value.
                        processPercent = (processIndex * 100) / processCount;

                        if (processPercent % 5 == 0) bworker.ReportProgress(processPercent);

                        // FILE_ID -1 or a null sPDF leaves the stress and visual-check flags as
                        // the previous element left them.
                        var sPDF = (SPDF)el3d.sPDF;
                        if (el3d.FILE_ID != -1 && sPDF != null)
                        {
                            _isStressEl = sPDF.IsStressed;
                            _IsvisulCheck = sPDF.IsVisulCheck;
                        }

                        

                        //Insulation Thickness
                        double insultk = 0;

                        // When insulation is wanted, stressed elements that are not visual-check
                        // use the element's own insulation thickness; the others get a fixed
                        // thickness by size.
                        if (Options_IFC.IsIncludeInsulT)
                        {
                            if (_isStressEl && !_IsvisulCheck)
                            {                             
                                insultk = el3d.EL_TBL.EL_INSULTHK;
                            }
                            else
                            {
                                // Sizes are compared as integers after the PSize conversion: up to
                                // size 3 gets 50, size 24 and up gets 100, anything between gets
                                // 75, in mm or multiplied by 0.03937007874015748 (1/25.4) for inch
                                // models. For example, an inch model of size 6 gets 75 / 25.4,
                                // about 2.953.
                                if (el3d.PSIZE.ToInt32() <= ((string)"3").PSize().ToInt32())
                                {
                                    insultk = 50 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                                }
                                else if (el3d.PSIZE.ToInt32() >= ((string)"24").PSize().ToInt32())
                                {
                                    insultk = 100 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                                }
                                else
                                {
                                    insultk = 75 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748);
                                }
                            }

                            
                        }

                        // Diameter is the outer diameter plus insulation on both sides, converted
                        // by unit_L; for example, an inch model with OD 6.625 and insulation 2.953
                        // gives 25.4 * (6.625 + 5.906) = 318.3, and 334.2 after the 1.05 factor.
                        double pipeDia = el3d.PSIZE == "-1" && el3d.IsEquipment ? 10 : unit_L * (el3d.EL_TBL.EL_OD + 2 * insultk); 

                        // The same 1.05 factor is applied to the reducer, flange and valve
                        // diameters below; the expansion joint multiplies this already-enlarged
                        // value by 1.2 again.
                        pipeDia *= pipeOffsetSize;
                        // Line number used as the material ID; it may be replaced below by the
                        // sPDF line number.
                        materialID = el3d.LINE_NO;

                        // Rows for either end node of the element; outside single stress file mode
                        // they must also match the sPDF's FILE_ID, so sPDF must not be null there.
                        var displacementROW = isStress ? this.dISPLACEMENTS_TBLs.Where(r => (r.NODE == el3d.EL_FROM || r.NODE == el3d.EL_TO)).ToList() : this.dISPLACEMENTS_TBLs.Where(r => (r.FID == sPDF.FILE_ID && (r.NODE == el3d.EL_FROM || r.NODE == el3d.EL_TO))).ToList();
                        
                        // Reset per element so file details from the previous element do not carry
                        // over.
                        directoryPath = "";
                        filename = "";
                        date_stress = "-";


                        string _stressfile_ID = "";
                        if (isStress)
                        {
                            _stressfile_ID = this.stressfile_ID;
                        }
                        else
                        {
                            if (el3d.FILE_ID != -1 && sPDF != null)
                            {
                                directoryPath = Path.GetDirectoryName(sPDF.Path_sPDF);
                                filename = Path.GetFileName(sPDF.Path_sPDF);

                                // Only dates later than 1970-01-01 are written. A stressed file
                                // uses its stress date, otherwise its design date is tried, and
                                // "-" is the last resort.
                                if (sPDF.IsStressed && sPDF.Date_Stress > DateTime.Parse("1970-01-01"))
                                {
                                    date_stress = sPDF.Date_Stress.ToString("yyyy-MM-dd");
                                }
                                else if (sPDF.Date_Design > DateTime.Parse("1970-01-01"))
                                {
                                    date_stress = sPDF.Date_Design.ToString("yyyy-MM-dd");
                                }
                                else
                                {
                                    date_stress = "-";
                                }

                                // Group key for this element; it chooses both the building and the
                                // "-HOT" suffix below.
                                _stressfile_ID = sPDF.StressFileID;

                                //Line No
                                if (materialID == "N/A" || materialID == "")
                                {
                                    // Falls back to the sPDF line number only when the element's
                                    // own value is "N/A" or empty.
                                    materialID = sPDF.LINE_NO;
                                }
                                


                            }
                        }

                        // Hot copies go to the matching "-HOT" group created above.
                        if (el3d.IsforHot && _stressfile_ID != "")
                        {
                            _stressfile_ID += "-HOT";
                        }

                        // Stress elements are labelled by their from and to nodes; others are
                        // marked NEW with the sPDF name and a two-digit SORT, or with the nodes
                        // when there is no sPDF.
                        if (_isStressEl)
                            ifcComment = string.Format("ELEM: {0}-{1}", el3d.EL_FROM, el3d.EL_TO);
                        else
                            ifcComment = sPDF != null ? "(NEW) " + sPDF.Name_sPDF2 + ": " + el3d.SORT.ToString("00") : string.Format("ELEM (NEW): {0}-{1}", el3d.EL_FROM, el3d.EL_TO);


                        List<Xbim.Ifc4.ProductExtension.IfcElement> iifcElements;
                        // Empty or "N/A" keys fall back to "000-NoSystemName". FirstOrDefault
                        // yields a null list when no group has this key, so each key reached here
                        // must be one created before the loop.
                        if (_stressfile_ID != "" && _stressfile_ID != "N/A")
                        {
                            iifcElements = ifcElements.FirstOrDefault(r => r.Key == _stressfile_ID).Value;
                        }
                        else
                        {
                            iifcElements = ifcElements.FirstOrDefault(r => r.Key == "000-NoSystemName").Value;
                        }

                        //골칫거리 - 각 하나의 요소를 완벽한 배관으로 만들어야됨.
                        if (el3d.V3D.GetType() == typeof(MeshElbow3D))
                        {
                            //조건이 안되면 Elbow 

                            if (Options_IFC.IFCSection == MyIFC.IFCSections.Rectangle | _IsvisulCheck )
                            {
                                // With rectangular sections or a visual-check file, the elbow is
                                // drawn as one straight pipe ending at its PointB. It starts at
                                // the PointB of the element just before it (same file, same hot
                                // flag, EL_REF_SORT one less, with a bend) so the pieces join;
                                // without such an element it starts at its own Point1. The bitwise
                                // | evaluates both sides, which here has no side effects.
                                var preEL3DM = eL_3DMs.Where(r => r.IsEquipment == false && r.IsforHot == el3d.IsforHot && r.FILE_ID == el3d.FILE_ID && r.EL_TBL.EL_REF_SORT == el3d.EL_TBL.EL_REF_SORT - 1 && r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();
                                MeshElbow3D _mesh2 = (MeshElbow3D)el3d.V3D;

                                Point3D point1;
                                if (preEL3DM != null)
                                {
                                    var mesh2 = (MeshElbow3D)preEL3DM.V3D;
                                    // Each mesh point is divided by GPS, shifted by CII_COOR_TBL
                                    // and scaled by unit_L; an X that is 150 after dividing by
                                    // GPS, with Shift_X 100 in an inch model, becomes (150 - 100)
                                    // * 25.4 = 1270.
                                    point1 = new Point3D((mesh2.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (mesh2.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (mesh2.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                                }
                                else
                                {
                                    point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                                }

                                Point3D point2 = new Point3D((_mesh2.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                                iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(iiifcStore, this.northDir, pipeDia, point1, point2, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection,el3d.IsElbow, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));
                            }
                            else
                            {

                                // Otherwise the elbow is drawn as a straight lead from Point1 to
                                // PointA followed by a true elbow through PointA, PointB, Point2
                                // and PointC.
                                MeshElbow3D _mesh2 = (MeshElbow3D)el3d.V3D;

                                Point3D pointA = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                                var headVector = new Point3D((_mesh2.PointA.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.PointA.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.PointA.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                                var point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                                var tailVector = new Point3D((_mesh2.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                                var tailVector2 = new Point3D((_mesh2.PointC.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.PointC.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.PointC.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                                // The radius is the distance from PointC to PointA, and the angle
                                // is at PointC between the directions to PointA and Point2.
                                // Dividing the dot product by the radius squared gives the cosine
                                // only when Point2 is as far from PointC as PointA; for two
                                // perpendicular legs the dot product is 0 and the angle is 90. A
                                // cosine outside -1 to 1 makes Acos return NaN.
                                double tailHeadDist = headVector.DistanceTo(tailVector2);
                                double tailHeadDelta = Math.Acos(Vector3D.DotProduct(headVector - tailVector2, point2 - tailVector2) / Math.Pow(tailHeadDist, 2)) * 180 / Math.PI;

                                

                                // The straight lead is created only when it is longer than 3 in
                                // the converted units; shorter gaps are left out.
                                if (pointA.DistanceTo(headVector)> 3)
                                    iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(iiifcStore, this.northDir, pipeDia, pointA, headVector, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection, false, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));



                                iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateElbow(iiifcStore, this.northDir, pipeDia, tailHeadDist, tailHeadDelta, headVector, tailVector, point2, tailVector2, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));

                            }

                        }
                        else if (el3d.V3D.GetType() == typeof(MeshReducer3D))
                        {


                            // Both reducer ends get their own diameter from the mesh, each with
                            // insulation, unit conversion and the 1.05 factor; the eccentric flag
                            // comes from the mesh.
                            MeshReducer3D _mesh2 = (MeshReducer3D)el3d.V3D;

                            Point3D point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                            Point3D point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);


                            iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateReducer(iiifcStore, this.northDir, (_mesh2.Diameter1 / EL_PRITERO.GPS + 2 * insultk) * unit_L * pipeOffsetSize, (_mesh2.Diameter2 / EL_PRITERO.GPS + 2 * insultk) * unit_L * pipeOffsetSize, point1, point2, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection, materialID, directoryPath, filename, date_stress, displacementROW, _mesh2.isEccentric, el3d.IsforHot, _IsvisulCheck));


                        }

                        else if (el3d.V3D.GetType() == typeof(MeshFlange3D))
                        {

                            // A flange uses three mesh diameters and an extra PointC between its
                            // two ends, all converted like the other points.
                            MeshFlange3D _mesh2 = (MeshFlange3D)el3d.V3D;

                            Point3D point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                            Point3D point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);


                            var pointOffset = new Point3D((_mesh2.PointC.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.PointC.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.PointC.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                            // add is passed to CreateFlange and is true only when this element's
                            // rigid record (matched by EL_RBAUX) has EL_FROM as its reference
                            // node.
                            bool add = false;
                            var correctRigid = el3d.CII_RIGID_TBLs.Where(r => r.RIGI_ID == el3d.EL_TBL.EL_RBAUX).FirstOrDefault();
                            if (correctRigid != null)
                            {
                                if (correctRigid.RIGI_REF_NODE == el3d.EL_FROM) add = true;
                            }



                            iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateFlange(iiifcStore, this.northDir, (_mesh2.Diameter1 / EL_PRITERO.GPS + 2 * insultk) * unit_L * pipeOffsetSize, (_mesh2.Diameter2 / EL_PRITERO.GPS + 2 * insultk) * unit_L * pipeOffsetSize, (_mesh2.Diameter3 / EL_PRITERO.GPS + 2 * insultk) * unit_L * pipeOffsetSize, point1, pointOffset, point2, _mesh2.Conn, add, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));

                        }
                        else if (el3d.V3D.GetType() == typeof(MeshValve3D))
                        {


                            MeshValve3D _mesh2 = (MeshValve3D)el3d.V3D;


                            // The valve takes its diameter from the mesh rather than from the
                            // element table, then gets the same insulation and 1.05 factor.
                            double pipeDiaVal = unit_L * (_mesh2.Diameter / EL_PRITERO.GPS + 2 * insultk);



                            Point3D point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                            Point3D point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);



                            iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreateValve(iiifcStore, this.northDir, pipeDiaVal * pipeOffsetSize, point1, point2, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));
                        }
                        else if (el3d.V3D.GetType() == typeof(MeshExpJoint3D))
                        {


                            // An expansion joint is drawn as a plain pipe at 1.2 times the pipe
                            // diameter, so 1.26 times the insulated outer diameter in total.
                            MeshExpJoint3D _mesh2 = (MeshExpJoint3D)el3d.V3D;

                            Point3D point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                            Point3D point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);


                            iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(iiifcStore, this.northDir, pipeDia * 1.2, point1, point2, ifcComment, this.stressfile_ID , _isStressEl, Options_IFC.IFCSection,el3d.IsElbow, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));


                        }
                        else
                        {


                            // Every mesh type not matched above must be a MeshPipe3D; any other
                            // type makes this cast throw and ends the worker with an error.
                            MeshPipe3D _mesh2 = (MeshPipe3D)el3d.V3D;

                            Point3D point1;

                            // With rectangular sections a straight pipe starts at the PointB of
                            // the preceding bent element, the same point where that elbow's
                            // straight piece ended. That element's V3D must be a MeshElbow3D for
                            // the cast below.
                            if (Options_IFC.IFCSection == MyIFC.IFCSections.Rectangle)
                            {

                                var preEL3DM = eL_3DMs.Where(r => r.IsEquipment == false && r.IsforHot == el3d.IsforHot && r.FILE_ID == el3d.FILE_ID && r.EL_TBL.EL_REF_SORT == el3d.EL_TBL.EL_REF_SORT - 1 && r.EL_TBL.EL_BENDAUX > 0).FirstOrDefault();
                                if (preEL3DM != null)
                                {
                                    var mesh2 = (MeshElbow3D)preEL3DM.V3D;
                                    point1 = new Point3D((mesh2.PointB.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (mesh2.PointB.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (mesh2.PointB.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);
                                }
                                else
                                {
                                    point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                                }
                            }
                            else
                            {
                                point1 = new Point3D((_mesh2.Point1.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point1.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point1.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);

                            }

                            Point3D point2 = new Point3D((_mesh2.Point2.X / EL_PRITERO.GPS - CII_COOR_TBL.Shift_X) * unit_L, (_mesh2.Point2.Y / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Y) * unit_L, (_mesh2.Point2.Z / EL_PRITERO.GPS - CII_COOR_TBL.Shift_Z) * unit_L);


                            iifcElements.Add((Xbim.Ifc4.ProductExtension.IfcElement)MyIFC.CreatePipe(iiifcStore, this.northDir, pipeDia, point1, point2, ifcComment, _stressfile_ID, _isStressEl, Options_IFC.IFCSection,el3d.IsElbow, materialID, directoryPath, filename, date_stress, displacementROW, el3d.IsforHot, _IsvisulCheck));


                        }

                    }


                    //SUPPORT
                    var sUPP_3DMsList = sUPP_3DMs.Where(r => r.IsEquipment == false && r.IsJacketSupport == false && r.IsCNodeAnchor == false);

                    // Supports follow piping in the progress count, ordered by REST_ID and,
                    // outside single stress file mode, first by stress file ID. Equipment, jacket
                    // supports and C-node anchors are left out.
                    if (isStress)
                        sUPP_3DMsList = sUPP_3DMsList.OrderBy(r => r.REST_ID);
                    else
                        sUPP_3DMsList = sUPP_3DMsList.OrderBy(r => (r.sPDF as SPDF).StressFileID).ThenBy(r => r.REST_ID);

                    foreach (var sUPP_3D in sUPP_3DMsList){ 
                        if (this.bworker.CancellationPending == true)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Declared per support, so the hot suffix never carries over to the next
                        // one.
                        string _stressfile_ID = "";

                        processIndex += 1;
                        processPercent = (processIndex * 100) / processCount;
                        if (processPercent % 5 == 0) bworker.ReportProgress(processPercent);

                        materialID = sUPP_3D.LINE_NO;
                        directoryPath = "";
                        filename = "";
                        date_stress = "-";

                        var sPDF = (SPDF)sUPP_3D.sPDF;

                        DISPLACEMENTS_TBL displacData = null;
                        if (isStress)
                        {
                            // The first displacement row for the support's node, or null when none
                            // matches; outside single stress file mode the FID must also match, so
                            // sPDF must not be null.
                            displacData = this.dISPLACEMENTS_TBLs.Where(r => r.NODE == sUPP_3D.NODE).FirstOrDefault();
                            _stressfile_ID = this.stressfile_ID;
                        }
                        else
                        {
                            displacData = this.dISPLACEMENTS_TBLs.Where(r => r.FID == sPDF.FILE_ID && r.NODE == sUPP_3D.NODE).FirstOrDefault();
                            _stressfile_ID = sPDF.StressFileID;

                        }

                        if (sUPP_3D.IsforHot && _stressfile_ID != "")
                        {
                            _stressfile_ID += "-HOT";
                        }


                        // File details come from the sPDFs list looked up by FILE_ID; unlike
                        // piping, only the stress date is used, with "-" when it is not after
                        // 1970-01-01.
                        if (sUPP_3D.FILE_ID != -1)
                        {
                            var curSPDF = sPDFs.Where(r => r.FILE_ID == sUPP_3D.FILE_ID).FirstOrDefault();
                            if (curSPDF != null)
                            {
                                
                                directoryPath = Path.GetDirectoryName(curSPDF.Path_sPDF);
                                filename = Path.GetFileName(curSPDF.Path_sPDF);
                                date_stress = (curSPDF.Date_Stress > DateTime.Parse("1970-01-01")) ? curSPDF.Date_Stress.ToString("yyyy-MM-dd") : "-";
                            }
                        }

                        List<Xbim.Ifc4.SharedBldgElements.IfcWallStandardCase> iifcElements;
                        // Same key rule as for piping, but into the support lists; a key without a
                        // group gives a null list.
                        if (_stressfile_ID != "" && _stressfile_ID != "N/A")
                        {
                            iifcElements = IfcWallStandardCases.FirstOrDefault(r => r.Key == _stressfile_ID).Value;
                        }
                        else
                        {
                            iifcElements = IfcWallStandardCases.FirstOrDefault(r => r.Key == "000-NoSystemName").Value;
                        }


                        // CreateSupport returns an offset through the ref argument, which the
                        // leading line below reuses.
                        double supOffsetV = 0;
                        // A leading line is added for a non-vertical support with an upper line,
                        // or for a vertical one that includes a Y support; && binds before ||, so
                        // these are the only two cases.
                        iifcElements.Add(MyIFC.CreateSupport(iiifcStore, this.northDir, sUPP_3D, string.Format("SUPP: {0}", sUPP_3D.NODE), _stressfile_ID, materialID, directoryPath, filename, date_stress, displacData, unit_L, ref supOffsetV, sUPP_3D.IsforHot));


                        //Verial 있으면 Y 방향 Supp 그림


                        if (!sUPP_3D.IsVertical && sUPP_3D.IswithUppderLine || (sUPP_3D.IsVertical && sUPP_3D.IsIncludeYSupp))
                             iifcElements.Add(MyIFC.CreateSupport_LeadingLine(iiifcStore, this.northDir, sUPP_3D, unit_L, supOffsetV, sUPP_3D.IsforHot));





                    }

                    // All elements are attached to their buildings inside one transaction and
                    // committed once at the end.
                    using (Xbim.Common.ITransaction transaction = iiifcStore.BeginTransaction("Create a IFC"))
                    {

                        foreach (var builing in ifcBuildingCases)
                        {
                            // The long name is set to the building's name.
                            builing.Value.LongName = builing.Value.Name;

                            //--------Piping
                            var _elements = ifcElements.Where(r => r.Key == builing.Key).FirstOrDefault().Value;
                            // Every building key also has a piping list, even an empty one, so
                            // this lookup is never null.
                            foreach (var pipe in _elements)
                            {
                                builing.Value.AddElement(pipe);
                            }

                            //---------Support
                            //이방식은 WallStandardCase 사용 => Wall 속에 Line, Rectangle and Sphere를 그리는 방식
                            var _wallStandardCases = IfcWallStandardCases.Where(r => r.Key == builing.Key).FirstOrDefault().Value;
                            // Guarded, since a default lookup would give a null list.
                            if (_wallStandardCases != null)
                            {
                                foreach (var supp in _wallStandardCases)
                                {
                                    builing.Value.AddElement(supp);
                                }
                            }


                        }



                        // Commit comes before SaveAs, so the saved file contains the attached
                        // elements.
                        transaction.Commit();
                    }

                    // Every group is checked. A save happens when any of them holds piping.
                    if (ifcElements.Any(r => r.Value.Count() > 0))
                    {
                        // A save failure is passed on, so the worker ends with an error.
                        if (this.filepath == "")
                            iiifcStore.SaveAs(@"c:\temp\HelloWallIfc4.ifc", null, null);
                        else
                            iiifcStore.SaveAs(this.filepath, null, null);
                    }
                }
                else
                {
                    // The run still counts as successful here, because no exception reaches
                    // RunWorkerCompleted.
                    Console.WriteLine("Failed to initialise the model");
                }
            }

        }



        /// <summary>
        /// Runs on the UI thread once DoWork ends by any path. An error sets only IsError and
        /// leaves IsOK false, a cancel sets IsOK false, and a normal finish sets IsOK true.
        /// </summary>
        private void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                IsError = true;
            else if (e.Cancelled)
                IsOK = false;
            else
                IsOK = true;

            // The window closes in every case, including after an error or a cancel.
            Close();
        }
    }
}

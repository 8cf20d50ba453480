/*
 * Drives the merged plot view for selected SPDF records. A grid selection keeps one record from
 * each run of adjacent rows with the same ORIREST. DoProcess builds each record's SReport and
 * SGenM in parallel, and PlotPt turns the report's coordinate, element, bend, support, dimension
 * and steel tables into BodyConnectors shapes for the 3D view. Other methods reload a selected
 * record, restyle supports from displacement rows, copy column section data onto edited nodes, and
 * map a module's columns to MAX load rows of a matching SPDF. SelsPDFs is the list that the
 * selection handler fills and the processing and plotting methods read; the loaded flag decides
 * whether a selection adds to it or replaces it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using RalleTro.Tools;
using RalleTro.Steel;
using System.Windows.Media.Media3D;
using RalleTro;
using System.Collections.ObjectModel;
using RalleTro.OpenSTAAD;
using RalleTro.Extensions;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using static RalleTro.Tools.MyFunctions;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMergedPlotView.xaml 的互動邏輯
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Runs on every grid selection change, in this order: reduce the selection, merge it into
        /// SelsPDFs or replace SelsPDFs with it, run the SPDF view's DoProcess, then reset the
        /// progress UI. Because the handler is async void, an exception rethrown at its end is
        /// raised on the dispatcher rather than returned to a caller.
        /// </summary>
        async private void DataGridSpDFs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {//展示選取的SPDF
            try
            {
                // Holds the ORIREST of the last record kept; the empty string means nothing has
                // been kept yet.
                string i_rest = "";
                List<SPDF> selsPDFs0 = new();
                for (int i = 0; i < this.DataGridSpDFs.SelectedItems.Count; i++)
                {
                    var sPDF = (SPDF)this.DataGridSpDFs.SelectedItems[i];
                    // Keeps a row only when its ORIREST differs from the one just kept, so
                    // adjacent selected rows that share an ORIREST reduce to their first row.
                    // Example: rows with ORIREST A, A, B, A keep rows 1, 3 and 4, because the last
                    // A follows B and is no longer adjacent to the first A.
                    if (i_rest == "" || i_rest != sPDF.ORIREST)
                    {
                        i_rest = sPDF.ORIREST;
                        selsPDFs0.Add(sPDF);

                    }
                }

                // When loaded is false, the reduced selection is merged into SelsPDFs. When it is
                // true, the selection replaces the list and loaded is cleared, so only the first
                // selection after loading replaces the list.
                if (loaded == false)
                {
                    await Task.Delay(500);
                    foreach (var sPDF in selsPDFs0)
                    {
                        if (this.SelsPDFs.Count > 0)
                        {
                            // Adds a record only if no entry with the same FILE_ID is already in
                            // the list, so reselecting a row does not duplicate it. The Count
                            // check only skips the search when the list is empty.
                            if (this.SelsPDFs.Exists(r => r.FILE_ID == sPDF.FILE_ID) == false)
                                this.SelsPDFs.Add(sPDF);
                        }
                        else
                            this.SelsPDFs.Add(sPDF);
                    }
                }
                else //註销loaded,防止DataGridSpDFs_SelectionChanged没被call
                {

                    await Task.Delay(1000);
                    // Assigns the reduced list itself, so SelsPDFs now refers to selsPDFs0 and the
                    // earlier entries are dropped.
                    this.SelsPDFs = selsPDFs0;
                    loaded = false;
                }


                // Passes this window to the SPDF view's DoProcess, which reads the SelsPDFs set
                // above; the returned value is not used here.
                var hr = await this.frmSPDFView.DoProcess(this);


                await Task.Delay(500);

                // The progress widgets and the cursor are reset through the Dispatcher so the
                // changes run on the UI thread. The call is not awaited, so the code below can run
                // before the reset.
                _ = this.Dispatcher.InvokeAsync((Action)(() =>
                {
                    this.ProgressBar1.Value = 0;
                    this.ProgressBar1.Visibility = Visibility.Hidden;
                    this.TextBlock_Status.Visibility = Visibility.Hidden;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }));

                // With viewportsRep 0, the STAAD viewport gets a new style for RadioButton based
                // on the MetroRadioBox resource. TryFindResource returns null when the key is
                // absent, which leaves BasedOn unset.
                if (viewportsRep == 0)
                {
                    var rS = new Style
                    {
                        TargetType = typeof(RadioButton),
                        BasedOn = (Style)TryFindResource("MetroRadioBox")
                    };
                    this.viewport3DOpenSTAAD.Style = rS;
                }
            }
            catch (Exception ex)
            {
                // Rethrows the inner exception when there is one, so the exception wrapped inside
                // another from an awaited call is raised instead of the wrapper; otherwise the
                // original exception is rethrown.
                if (ex.InnerException != null)
                    throw ex.InnerException;
                else
                    throw;
            }

        }

        /// <summary>
        /// 直接從ISO源文件讀取內力, 並使用指定顏色來顯示並返回3DModel
        /// especially load environmental loading "E"
        ///https://stackoverflow.com/questions/56646842/generating-progress-bar-report-with-asynchronous-operation-wpf
        /// </summary>
        /// <param name="num_sPDFs"></param>
        /// <param name="progress"></param>
        public async Task DoProcess(int num_sPDFs, IProgress<ProgressReportModel> progress)
        {
            // Counts records as they are handled and drives the progress percentage; it is
            // captured by the parallel loop bodies below.
            int ii = 0;
            var report = new ProgressReportModel();

            // The column and beam lists are built once before the parallel loop. Beams are
            // non-column members whose two elevations are equal and whose IsHoriBeam flag is set.
            var strColumns = this.frmStAAD.ModelA.StrSteels.Where(r => r.IsColumn).ToList();
            var strBeams = this.frmStAAD.ModelA.StrSteels.Where(r => r.IsColumn == false).Where(r => r.Elev1 == r.Elev2).Where(r => r.IsHoriBeam).ToList();

            await Task.Run(() =>
            {
                // Only records missing an SGenM or an SReport are handled, so records built on an
                // earlier call are skipped. The list is taken once, and records added to SelsPDFs
                // afterwards are not seen.
                var IsProcessedSPDFs = this.SelsPDFs.Where(r => r.sGenM == null || r.sReport == null).ToList();

                // Records are handled concurrently on pool threads, and each body writes the
                // fields of its own SPDF record.
                Parallel.ForEach(IsProcessedSPDFs,
                 (sPDF) =>
                 {
                     ii = ii + 1;
                     var idealization = "";
                     var sPDF_FILE_PATH = "";
                     var isolibcode = "";
                     bool IsC2ISO = false;
                     bool IsSystemsPDF = false;
                     bool IsISOSourceforMultiple = false;
                     string ORIREST = "";
                     // Fills the locals by ref from the record's attributes (file path, ISO
                     // library code, idealization, ORIREST and three flags), then copies the flags
                     // and ORIREST onto the record. The return value is discarded.
                     _ = sPDF.GetAttributsforsPDFViewer(ref sPDF_FILE_PATH, ref isolibcode, ref idealization, ref ORIREST, ref IsC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);
                     sPDF.IsC2ISO = IsC2ISO;
                     sPDF.IsSystemsPDF = IsSystemsPDF;
                     sPDF.ORIREST = ORIREST;
                     sPDF.IsISOSourceforMultiple = IsISOSourceforMultiple;
                     // A record flagged as an ISO source for several SPDFs gets an ISOSourceRep
                     // read from its file path, and it skips the SGenM build further down.
                     if (IsISOSourceforMultiple == true)
                     {
                         sPDF.ISOSourceRep = SPDF.GetISOSourceRep(sPDF_FILE_PATH);
                     }


                     // A report is built only when none exists and LEVEL, converted by ToInt32, is
                     // above 2; records with a lower level get no SReport here.
                     if (sPDF.sReport == null && sPDF.LEVEL.ToInt32() > 2)
                     {
                         sPDF.sReport = new SReport(sPDF.NorthDir);
                         // Parses the ISO source file into the new report, and IsGood2 tells
                         // whether the parse succeeded. The last argument is passed as false.
                         sPDF.sReport.Process(sPDF_FILE_PATH, sPDF.Name_sPDF2, sPDF.FILE_ID, out var IsGood2, false);
                         // Copies NODES_Continued onto the report so that it carries the record's
                         // node-numbering setting.
                         sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;
                         if (IsGood2 == false)
                         {
                             // After a failed parse the record is downgraded, and the partly
                             // filled sReport stays assigned to it.
                             sPDF.DownGrade();
                         }
                         else
                         {
                             // After a successful parse, the steel columns and horizontal beams
                             // are updated from the report's load and coordinate tables.
                             if (strColumns is not null)
                             {
                                 StrSteel.UpdateSteelDataforLoadTable(sPDF.sReport.LOADS_TBLs, sPDF.sReport.CII_COOR_TBLs, strColumns, strBeams, false);
                             }
                         }
                     }

                     // An SGenM is built when none exists and the record is not a shared ISO
                     // source. It uses the viewer's restraint mapping and user restraint tables.
                     if (sPDF.sGenM == null && IsISOSourceforMultiple == false)
                     {
                         sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir)
                         {
                             ISOSource = sPDF_FILE_PATH,
                             ISOTYPE = idealization,
                             FILE_ID = sPDF.FILE_ID,
                             REST_MAPP_TBLs = this.frmSPDFViewer.REST_MAPP_TBLs,
                             USER_REST_TBLs = this.frmSPDFViewer.USER_REST_TBLs

                         };
                         // Process is given the ORIREST read above together with the record's
                         // FILE_ID.
                         sPDF.sGenM.Process(ORIREST, sPDF.FILE_ID);
                         // When the record has no report, for example one with LEVEL 2 or lower,
                         // its VBox is updated from the SGenM boxes, provided there is at least
                         // one box.
                         if (sPDF.sReport == null && sPDF.sGenM.VBoxes.Count() > 0)
                         {
                             sPDF.VBox.Update(sPDF.sGenM.VBoxes);
                         }


                     }

                     // The percentage is recomputed only for counts 1, 6, 11 and so on, and it is
                     // scaled to at most 50. Example: with 20 records, count 6 gives 50 * 6 / 20 =
                     // 15, and count 11 gives 550 / 20 = 27 in integer division. A zero num_sPDFs
                     // skips the division, while Report still runs for every record with the last
                     // value.
                     if (num_sPDFs > 0 && ii % 5 == 1)
                         report.PercentageComplete = 50 * ii / num_sPDFs;
                     progress.Report(report);
                 }
                );
            });
        }

        /// <summary>
        /// Primary: sPDF2 is secondary
        /// Note: if sPDF is larger than sPDF2 in vBox1, then C2 may not be available from sPDF, then give a warning or Clash reports
        /// </summary>
        /// <param name="sPDF1">primary SPDF</param>
        /// <param name="sPDF2"></param>
        private void AssignSecondC2Paired(SPDF sPDF1, SPDF sPDF2)
        {
            // Pairing happens only when both records share ORIREST; otherwise neither record
            // changes. The secondary then shares the primary's report object, or, when the primary
            // has no report, the primary's SGenM updates lift shearing points using the
            // secondary's SGenM.
            if (sPDF1.ORIREST == sPDF2.ORIREST)
            {
                if ((sPDF1.sReport is not null))
                {
                    sPDF2.sReport = sPDF1.sReport;

                }
                else
                {
                    _ = sPDF1.sGenM.UpdateLiftShearingPts(sPDF2.sGenM);
                }
            }
        }
        /// <summary>
        /// Hands a report to every selected record that shares an SGenM with a report-bearing
        /// record, when VBoxes overlap vertically. The sPDF argument is only excluded from the
        /// loop.
        /// </summary>
        private void AssignSecondC2PairedFromISOSource(SPDF sPDF)
        {

            // Records that already have a report act as primaries; this list is re-sorted inside
            // the loop.
            var recordsPrimary1 = this.SelsPDFs.Where(r => r.sReport is not null).ToList(); //原始sPDF

            foreach (var sPDF2 in this.SelsPDFs.Where(r => r.sGenM is not null))
            {
                if (sPDF2 == sPDF)
                    continue;


                // Only records that already have a report go on. sPDF1 is the same record as
                // sPDF2, so the report handed on below is this record's own.
                if (sPDF2.sReport is not null)
                {
                    var sPDF1 = sPDF2;
                    // Subtracting the same Y1 from every key leaves the order unchanged, so this
                    // is an ascending sort of the primaries by VBox.Y1.
                    recordsPrimary1 = recordsPrimary1.OrderBy(r => r.VBox.Y1 - sPDF1.VBox.Y1).ToList();

                    // sPDF_Paired is the highest primary whose Y1 is at or below this record's Y1,
                    // else the lowest primary above it, else null. Example: primaries at Y1 0, 10
                    // and 20 give the one at 10 for a record at 15, and the one at 0 for a record
                    // at -5.
                    var sPDF_Paired = System.Linq.Enumerable.Any(recordsPrimary1, r => r.VBox.Y1 <= sPDF2.VBox.Y1) ? System.Linq.Enumerable.Last(recordsPrimary1, r => r.VBox.Y1 <= sPDF2.VBox.Y1)
                                   : System.Linq.Enumerable.Any(recordsPrimary1, r => r.VBox.Y1 > sPDF2.VBox.Y1) ? System.Linq.Enumerable.First(recordsPrimary1, r => r.VBox.Y1 > sPDF2.VBox.Y1) : null;

                    // sPDF_Pre makes the same choice by Y2: the highest primary ending strictly
                    // below this record's Y1, else the first primary ending at or above it.
                    var sPDF_Pre = System.Linq.Enumerable.Any(recordsPrimary1, r => r.VBox.Y2 < sPDF2.VBox.Y1) ? System.Linq.Enumerable.Last(recordsPrimary1, r => r.VBox.Y2 < sPDF2.VBox.Y1)
                                   : System.Linq.Enumerable.Any(recordsPrimary1, r => r.VBox.Y2 >= sPDF2.VBox.Y1) ? System.Linq.Enumerable.First(recordsPrimary1, r => r.VBox.Y2 >= sPDF2.VBox.Y1) : null;

                    // If either candidate's VBox intersects this record's VBox, every selected
                    // record with the same SGenM object receives the report.
                    if ((sPDF_Paired != null && sPDF2.VBox.IfIntersected(sPDF_Paired.VBox)) || (sPDF_Pre != null && sPDF2.VBox.IfIntersected(sPDF_Pre.VBox)))//case 1: sPDF2被套入
                        foreach (var _sPDF2 in this.SelsPDFs.Where(r => r.sGenM == sPDF2.sGenM))
                            _sPDF2.sReport = sPDF1.sReport;
                }
            }
        }

        /// <summary>
        /// Builds connector shapes for the body returned by GetSelected3DBody and loads them into
        /// the view. The work runs on a pool thread and draws nothing when there is no selected
        /// body or it has no report.
        /// </summary>
        public async Task PlotPt(int changedBend = -3000) //框式桁架變桁架 : change bend node -3000 to 4000 to create chord-type truss 
        {
            // The checkbox is read before Task.Run because WPF controls may only be accessed on
            // the UI thread that owns them.
            bool finishUsingAngles = this.CheckFinishusingAngles.IsChecked == true;
            await Task.Run(() =>//use multi-thread for it will take a time, UI should be locked中
            {
                var BodyConnectors = new BodyConnectors();
                var sPDF = GetSelected3DBody();
                if (sPDF == null) return;
                var rp = sPDF.sReport;
                if (rp is null)
                    return;
                // With NODES_Continued, the node range runs from the report's smallest to its
                // largest COOR_NODE; otherwise the record's StartNodeNo and EndNodeNo bound it.
                var COOR_START = sPDF.NODES_Continued == true ? rp.CII_COOR_TBLs.Min(r => r.COOR_NODE) : sPDF.StartNodeNo;

                var COOR_END = sPDF.NODES_Continued == true ? rp.CII_COOR_TBLs.Max(r => r.COOR_NODE) : sPDF.EndNodeNo;

                // The returned array is read further down three values at a time, as X, Y and Z.
                var steelPT_Driveds = sPDF.GetSteels_PT_Driveds();

                var sUppNodes = new List<int>();

                // iSheet keeps the coordinate rows inside the inclusive node range, and it is the
                // source of the geometry drawn below.
                var iSheet = rp.CII_COOR_TBLs.Where(x => x.COOR_NODE >= COOR_START).Where(r => r.COOR_NODE <= COOR_END).ToList();

                if (sPDF.SUPP_3DMs is not null)
                {
                    // Support nodes are the selected entries of SUPP_3DMs plus every entry of
                    // SUPPO_3DMs, so a node listed in both gets two markers.
                    sUppNodes.AddRange(sPDF.SUPP_3DMs.Where(x => x.IsSelected).Select(r => r.NODE));
                }
                if (sPDF.SUPPO_3DMs is not null)
                {
                    sUppNodes.AddRange(sPDF.SUPPO_3DMs.Select(r => r.NODE));
                }

                // ToDictionary throws if iSheet holds the same COOR_NODE twice among the support
                // nodes. Support nodes outside iSheet get no marker.
                var dictNodeToCoor = iSheet.Where(r => sUppNodes.Contains(r.COOR_NODE)).Select(r => new { r.COOR_NODE, r.COOR_X, r.COOR_Y, r.COOR_Z }).ToDictionary(r => r.COOR_NODE);
                foreach (int sUppNode in sUppNodes)
                {
                    if (dictNodeToCoor.TryGetValue(sUppNode, out var COOR1))
                    {
                        BodyConnectors.Add(BodyConnectorShapes.SUPPORT, new Point3D(COOR1.COOR_X, COOR1.COOR_Y, COOR1.COOR_Z));
                    }
                }

                // Bend rows are filtered from COOR_START upward only; there is no upper bound.
                var iBend = rp.CII_BEND_TBLs.Where(x => x.BEND_REF_NODE >= COOR_START).ToList();

                foreach (var r2 in iSheet)
                {
                    // pStart is this node's position taken from the COOR_X9, COOR_Y9 and COOR_Z9
                    // columns.
                    var pStart = new Point3D(r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9); ;
                    Point3D pEnd;
                    var COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN;
                    // COOR_REF_PSIZEN '1' draws only a start-point marker, '0' draws nothing, and
                    // any other value goes on to the element loops.
                    switch (COOR_REF_PSIZEN)
                    {
                        case '1':
                            BodyConnectors.Add(BodyConnectorShapes.STARTPOINT, pStart);
                            continue;
                        case '0':  //不顯示
                            continue;
                        default:
                            break;
                    }

                    CII_COOR_TBL r2_1;
                    Point3D pStart_removeOffset;

                    // Elements are found by matching EL_FROM or EL_TO to this node, so each
                    // element is visited once from each of its two end nodes.
                    var r1sEL_FROM = iSheet.Where(r1 => r1.EL_FROM == r2.COOR_NODE).ToList();
                    var r1sEL_TO = iSheet.Where(r1 => r1.EL_TO == r2.COOR_NODE).ToList();
                    foreach (var r1 in r1sEL_FROM)
                    {
                        // First throws if the element's other end is not in iSheet, so every
                        // element met here must have both ends inside the node range.
                        r2_1 = iSheet.Where(r2_1 => r2_1.COOR_NODE == r1.EL_TO).First();
                        pEnd = new Point3D(r2_1.COOR_X9, r2_1.COOR_Y9, r2_1.COOR_Z9);
                        // pStart_removeOffset is pStart adjusted by ModifyXYZforOffset, which is
                        // given the bend flag, the element's from-end offset, the far point and
                        // NorthDir.
                        pStart_removeOffset = MyFunctions.ModifyXYZforOffset(r1.EL_BENDAUX > 0, pStart, r1.EL_FROM_OFFSET, pEnd, sPDF.NorthDir);

                        // An EL_BENDAUX above zero draws a BENDUP shape tagged with the element id
                        // and EL_TO. A paired L4C2 connector is added when the report has a lift
                        // shearing point for that element.
                        if (r1.EL_BENDAUX > 0)// stressv.exe不BEND_UP
                        {
                            bool isBend = iBend.Any(r => r.BEND_REF_NODE == r1.EL_TO);
                            BodyConnectors.Add(!isBend ? BodyConnectorShapes.BENDUP : BodyConnectorShapes.BENDUP, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                            if (rp.LiftShearingPts is not null)
                            {
                                var paredPt = rp.LiftShearingPts.FirstOrDefault(r => r.EL_ID == r1.EL_ID);
                                if (paredPt != null)
                                    BodyConnectors.Add(BodyConnectorShapes.PAIREDCONNECTOR_L4C2, Get3DPts(sPDF, paredPt), pEnd);
                            }
                        }
                        else
                        {

                            // regular KSkewed bend or Yardwall
                            if (r1.COOR_REF_ANCPTROW > 0 || r1.COOR_REF_PSIZEN == '3' || r1.COOR_REF_PSIZEN == '2')
                            {
                                // A COOR_END of Int32.MaxValue skips skewed-bend drawing for this
                                // element. Element code '3' and anchor row 14 are skipped as well.
                                if (COOR_END == Int32.MaxValue) continue; //如果只是選了1-2個sPDF沒有包含iEnd
                                if (r1.COOR_REF_PSIZEN == '3') continue;
                                if (r1.COOR_REF_ANCPTROW == 14)
                                    continue; //skip strange nodes, 這些stressv.exe好像也沒處理，所有的4C2配對和3D都錯誤
                                // pInsert picks the second point by anchor row. Row 4 takes X and
                                // Z from the element row and Y from this node; row 5 keeps this
                                // node; row 9 takes this node's X and Z with the far node's Y; any
                                // other row keeps pStart.
                                var pInsert = pStart;
                                switch (r1.COOR_REF_ANCPTROW)
                                {
                                    case 4:
                                        pInsert = new Point3D(r1.COOR_X9, r2.COOR_Y9, r1.COOR_Z9);
                                        break;
                                    case 5:
                                        pInsert = new Point3D(r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9); //skewed bend有時根本就沒有上拱尖點, 除非自已加入中間點
                                        break;
                                    case 9:
                                        pInsert = new Point3D(pStart.X, pEnd.Y, pStart.Z);
                                        break;
                                    default:
                                        break;
                                }
                                // From the EL_FROM side, the start shape runs from the
                                // offset-adjusted point to the far node and carries the tag, and
                                // the end shape runs from pInsert.
                                BodyConnectors.Add(BodyConnectorShapes.SKEWEDBENDONSTART, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                                BodyConnectors.Add(BodyConnectorShapes.SKEWEDBENDONEND, pInsert, pEnd);
                            }
                            else
                            {
                                // A non-blank from-end offset draws an OFFSET shape unless the
                                // element code is '|'.
                                if (r1.EL_FROM_OFFSET.TRIM() != "" && r1.COOR_REF_PSIZEN != '|')  //Offset改为螺栓
                                {
                                    BodyConnectors.Add(BodyConnectorShapes.OFFSET, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                                }
                            }
                        }
                    }

                    // Repeats the loop above for elements that end at this node. It uses
                    // EL_TO_OFFSET, and the far node is EL_FROM.
                    foreach (var r1 in r1sEL_TO)
                    {
                        // As above, First throws when the element's start node is missing from
                        // iSheet.
                        r2_1 = iSheet.Where(r2_1 => r2_1.COOR_NODE == r1.EL_FROM).First();
                        pEnd = new Point3D(r2_1.COOR_X9, r2_1.COOR_Y9, r2_1.COOR_Z9);
                        pStart_removeOffset = MyFunctions.ModifyXYZforOffset(r1.EL_BENDAUX > 0, pStart, r1.EL_TO_OFFSET, pEnd, sPDF.NorthDir);  //去掉offset先

                        if (r1.EL_BENDAUX > 0)
                        {//stressv.exe不BEND_UP
                            BodyConnectors.Add(BodyConnectorShapes.BENDUP, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                            if (rp.LiftShearingPts is not null)
                            {
                                var paredPt = rp.LiftShearingPts.FirstOrDefault(r => r.EL_ID == r1.EL_ID);
                                if (paredPt != null)
                                    BodyConnectors.Add(BodyConnectorShapes.PAIREDCONNECTOR_L4C2, Get3DPts(sPDF, paredPt), pEnd);
                            }
                        }
                        else
                        {

                            // On the EL_TO side the two skewed shapes swap roles: the start shape
                            // runs from pInsert, and the end shape runs from the offset-adjusted
                            // point and carries the tag. Anchor row 5 here uses the far node.
                            if (r1.COOR_REF_ANCPTROW > 0 || r1.COOR_REF_PSIZEN == '3' || r1.COOR_REF_PSIZEN == '2')
                            {
                                if (COOR_END == Int32.MaxValue) continue;
                                if (r1.COOR_REF_PSIZEN == '3') continue;
                                if (r1.COOR_REF_ANCPTROW == 14)
                                    continue; //skip strange nodes, 這些stressv.exe好像也沒處理
                                var pInsert = pStart;
                                switch (r1.COOR_REF_ANCPTROW)
                                {
                                    case 4:
                                        pInsert = new Point3D(r1.COOR_X9, r2.COOR_Y9, r1.COOR_Z9);
                                        break;
                                    case 5:
                                        pInsert = pEnd; //skewed bend有時根本就沒有上拱尖點, 除非自已加入中間點
                                        break;
                                    case 9:

                                        pInsert = new Point3D(pStart.X, pEnd.Y, pStart.Z);
                                        break;
                                    default:
                                        break;
                                }
                                BodyConnectors.Add(BodyConnectorShapes.SKEWEDBENDONSTART, pInsert, pEnd);
                                BodyConnectors.Add(BodyConnectorShapes.SKEWEDBENDONEND, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                            }
                            else
                            {
                                if (r1.EL_TO_OFFSET.TRIM() != "" && r1.COOR_REF_PSIZEN != '|')
                                {
                                    BodyConnectors.Add(BodyConnectorShapes.OFFSET, pStart_removeOffset, pEnd, new Tuple<int, int>(r1.EL_ID, r1.EL_TO));
                                }
                            }
                        }

                    }
                }


                // The connectors gathered so far are loaded now, before the truss, dimension,
                // angle and steel steps; Load3DBodyConnectors runs again at the end, after those
                // additions.
                Load3DBodyConnectors(sPDF);
                if (sPDF.sReport != null)
                {
                    // For a chord-type truss, each MAX load row at a top node is matched to the
                    // nearest longitudinal beam, and both ends of that beam get MERGED markers.
                    if (sPDF.sReport.chordTypeTruss is not null)
                    {
                        var chordLevels = sPDF.sReport.chordTypeTruss.ChordLevels;
                        var nODEs = chordLevels.SelectMany(r => r.TopNodes).ToList(); ;
                        // The search radius is 1500 * 5 / GPS model units, and it is compared
                        // below against distances scaled by EL_PRITERO.GPS.
                        double len1 = 1500 * 5 / GPS;
                        // Only load rows whose CASE is "MAX" and whose node is a top node of some
                        // chord level are used.
                        var selLoadsTBLs = sPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && nODEs.Contains(r.NODE)).ToList();

                        foreach (var r1_1 in selLoadsTBLs)
                        {


                            // Distances are measured in the X-Z plane only, with Y passed as 0,
                            // between the beam's PT1 and the load node's coordinates.
                            var beamStrSteels = this.frmStAAD.StrSteel_3DMs.Where(r => r.BeamType == BeamTypes.LongiBeam && MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1_1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r1_1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS) < len1);
                            if (beamStrSteels is null) continue;

                            // The ordering distance uses the same coordinates scaled by GPS as
                            // the filter above.
                            var beamStrSteel = beamStrSteels.OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, r1_1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r1_1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS)).FirstOrDefault();
                            if (beamStrSteel is null) continue;
                            // A beam that is nearest to several top nodes gets its pair of markers
                            // once for each of those nodes.
                            BodyConnectors.Add(BodyConnectorShapes.MERGED, beamStrSteel.PT1);
                            BodyConnectors.Add(BodyConnectorShapes.MERGED, beamStrSteel.PT2);
                        }
                    }


                    // Dimensions are drawn only for entries not flagged for columns whose node is
                    // among the body's nodes: the COOR_3DMs nodes when there are any, else every
                    // report node.
                    if (sPDF.sReport._DIM_3Ds.Count > 0)  //Draw Dimensions
                    {

                        List<int> nODEs;
                        if (sPDF.COOR_3DMs.Count > 0)
                            nODEs = sPDF.COOR_3DMs.Select(r => r.Node).ToList();
                        else
                            nODEs = sPDF.sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();

                        // A first pass labels the dimensions whose NODE1 is shown with "左", and a
                        // second pass labels those whose NODE2 is shown with "右". A dimension with
                        // both nodes shown is therefore added twice, once with each label.
                        foreach (var r1 in sPDF.sReport._DIM_3Ds)
                        {
                            if (!r1.IsforColumn)
                            {
                                if (nODEs.Contains(r1.NODE1))
                                {
                                    BodyConnectors.AddDimension("左", r1.NODE1, r1.NODE2, r1.DIST);
                                }
                            }
                        }
                        foreach (var r1 in sPDF.sReport._DIM_3Ds)
                        {
                            if (!r1.IsforColumn)
                            {
                                if (nODEs.Contains(r1.NODE2))
                                {
                                    BodyConnectors.AddDimension("右", r1.NODE1, r1.NODE2, r1.DIST);
                                }
                            }
                        }
                    }
                    // The angle finish is drawn only when the checkbox was ticked and the report
                    // has a section of type "L".
                    if (finishUsingAngles && sPDF.sReport.CII_SECT_TBLs.Select(r => r.SECTTYPE).Contains("L") == true)
                    {

                        // When the SGenM has "90.0    DEGREE" connections, the one with the
                        // largest STIFF_ORIG.Z is used, and the angle ending at the last node of
                        // its NODE_ARRAY is drawn.
                        if (sPDF.sGenM is not null && sPDF.sGenM.CONNECTs.Count(r => r.ITERM == "90.0    DEGREE") > 0)
                        {
                            var connect = sPDF.sGenM.CONNECTs.Where(r => r.ITERM == "90.0    DEGREE").OrderByDescending(r => r.STIFF_ORIG.Z).FirstOrDefault(); //stares: 有3個在不同的Y
                            // First() throws when no angle ends at the connection's last node;
                            // FirstOrDefault on the next line can give null, and then no angle
                            // connector is drawn.
                            var r1 = sPDF.sGenM.Angles.First(r => r.J_NODE == connect.NODE_ARRAY.Last());

                            var COOR_PRITERO = sPDF.COOR_3DMs.FirstOrDefault(r => r.Node == r1.J_NODE);
                            if (COOR_PRITERO is not null)
                            {
                                var pEnd = COOR_PRITERO.PT;
                                var r2_1 = sPDF.sGenM.COORDs.First(r => r.NODE == r1.J_NODE);
                                // The point is built as (X1, Z1, Y1), which swaps the Y and Z of
                                // the SGenM coordinate.
                                var pStart = new Point3D(r2_1.X1, r2_1.Z1, r2_1.Y1); ;
                                var pStart_removeOffset = MyFunctions.ModifyXYZforOffset(false, pStart, r1.OFFSET, pEnd, sPDF.NorthDir);
                                // The tag uses 0 as the element id and the angle's J_NODE as the
                                // node.
                                var tuple = new Tuple<int, int>(0, r1.J_NODE); ;

                                BodyConnectors.Add(BodyConnectorShapes.FINISHUSINGANGLES, pStart_removeOffset, pEnd, tuple);
                            }
                        }
                        else
                        {
                            // Without such connections, elements holding a "90EL" section are
                            // searched instead.
                            var el_lsTBLWith_90Elbow = sPDF.sReport.CII_EL_TBLs.Where(x => System.Linq.Enumerable.Count(x.CII_SECT_TBLs, r => r.SECT == "90EL") > 0);
                            // The sections are ordered by the COOR_SY9 of the coordinate row whose
                            // node equals the section's EL_ID. Because OrderBy is stable, the
                            // larger L comes first among equal COOR_SY9 values. First throws if no
                            // such row exists.
                            var sectTBL = el_lsTBLWith_90Elbow.SelectMany(x => x.CII_SECT_TBLs).Where(r => r.SECT == "90EL").OrderByDescending(r => r.L).OrderBy(r => rp.CII_COOR_TBLs.First(s => s.COOR_NODE == r.EL_ID).COOR_SY9).FirstOrDefault();
                            if (sectTBL != null)
                            {
                                var el_lsTBL = el_lsTBLWith_90Elbow.First(r => r.EL_ID == sectTBL.EL_ID);
                                if (el_lsTBL is not null)
                                {
                                    int Node = el_lsTBL.COOR_FROM.COOR_NODE;
                                    // Looks up the ProgressBar3D visuals in Viewport2 whose NODEID
                                    // equals the element's from node; the first match is moved and
                                    // cleared below.
                                    var PT3Ds = this.frmMergedPlotView.Viewport2.FindVisualChildren<ProgressBar3D>().Where(r => r.NODEID == Node).ToList();
                                    if (PT3Ds.Count > 0 && PT3Ds != null)
                                    {
                                        var p3d = PT3Ds.First();
                                        var offset = rp.GetSECT_PARAMETERS_TBL(el_lsTBL.COOR_FROM.COOR_NODE, el_lsTBL.COOR_REF_ID).PA;
                                        // Offsets below 300 are replaced: by 400 while there are
                                        // fewer than 12 beam angle offset clips, otherwise by 0.
                                        // Example: PA 250 with 5 clips gives 400, and PA 350 stays
                                        // 350.
                                        if (offset < 300)
                                        {
                                            if (r1_6_BeamAngleOffsetClips.Count < 12)
                                                offset = 400;
                                            else
                                                offset = 0;
                                        }

                                        // Shifts the visual by -450 and the offset, then clears
                                        // its Attr and sets its Radius to 0.
                                        p3d.TranslatePoint(-450, offset);
                                        p3d.Attr = null;
                                        p3d.Radius = 0;
                                        // Collects the node numbers of coordinate rows at the same
                                        // COOR_X and COOR_Z as the element; Min and Max throw when
                                        // the list is empty.
                                        List<int> colNodeNo4Truss = sPDF.sReport.CII_COOR_TBLs.Where(x => x.COOR_X == el_lsTBL.COOR_X && x.COOR_Z == el_lsTBL.COOR_Z).Select(x => x.COOR_NODE).ToList();
                                        int minY = colNodeNo4Truss.Min();
                                        int maxY = colNodeNo4Truss.Max();

                                        var routeSpec = GetRouteSpecforColumn(sPDF);
                                        if (routeSpec is not null)
                                        {
                                            var columns = routeSpec.Drivens;
                                            if (columns is not null)
                                            {
                                                if (columns.Count > 0)
                                                {
                                                    double x1, y1, z1;
                                                    // For route FCU or PipeX, the back support sits at
                                                    // the smallest X1 and Y1 of the driven entries and
                                                    // 250 below their smallest Z1. For HGRB it sits 250
                                                    // above their largest Z2. Other route names add
                                                    // nothing.
                                                    if (routeSpec.RouteName == "FCU" || routeSpec.RouteName == "PipeX")
                                                    {
                                                        x1 = routeSpec.Drivens.Min(r => r.Value.X1);
                                                        y1 = routeSpec.Drivens.Min(r => r.Value.Y1); ;
                                                        z1 = routeSpec.Drivens.Min(r => r.Value.Z1) - 250;
                                                        BodyConnectors.Add(BodyConnectorShapes.BACKSUPPORT, new Point3D(x1, y1, z1));
                                                    }
                                                    else if (routeSpec.RouteName == "HGRB")
                                                    {
                                                        x1 = routeSpec.Drivens.Min(r => r.Value.X1);
                                                        y1 = routeSpec.Drivens.Min(r => r.Value.Y1); ;
                                                        z1 = routeSpec.Drivens.Max(r => r.Value.Z2) + 250;
                                                        BodyConnectors.Add(BodyConnectorShapes.BACKSUPPORT, new Point3D(x1, y1, z1));
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each member in MemOf30Y becomes a MEMBER line from its PT1 to its PT2.
                if (sPDF.MemOf30Y is not null) //derived from memebers
                {
                    foreach (var membr in sPDF.MemOf30Y)
                    {
                        var pt1 = membr.PT1;
                        var pt2 = membr.PT2;
                        BodyConnectors.Add(BodyConnectorShapes.MEMBER, pt1, pt2);
                    }
                }

                // Steel is placed only when the report is flagged IsSteelFrom3D. The driven-point
                // array takes priority, and the PT2D rows are used only without it.
                if (sPDF.sReport.IsSteelFrom3D == true)
                {
                    List<SteelMember3D> steelMembers = null;
                    if (sPDF.sReport.PT2D > 0)
                    {
                        // steelMembers holds the model members with ID 6 or 9, and it is filled
                        // only when PT2D is positive; the PT2D branch below reads it.
                        steelMembers = this.frmStAAD.StrSteel_3DMs.Where(r => r.ID == 6 || r.ID == 9).ToList();// CResSteelBEAM&COL
                    }

                    System.Collections.ObjectModel.ObservableCollection<SteelMember3D> selStrSteel_3DMs;

                    // Arrays of three values or fewer fall through to the next branch. Points are
                    // read as i*3, i*3+1 and i*3+2 for i below Length / 3, so 7 values give two
                    // points and the last value is not read.
                    if (steelPT_Driveds is not null && steelPT_Driveds.Length > 3)
                    {
                        selStrSteel_3DMs = this.frmStAAD.StrSteel_3DMs;
                        if (selStrSteel_3DMs is not null && selStrSteel_3DMs.Count > 0)
                        {
                            // The match radius is 2000 * 25 / GPS, measured against points scaled
                            // by EL_PRITERO.GPS.
                            double len = 2000 * 25 / GPS;
                            for (int i = 0; i < steelPT_Driveds.Length / 3; i++)
                            {
                                // Every model member whose PT1 lies within len of the scaled
                                // driven point is kept, and all of them are marked together as one
                                // LOCATE set.
                                var steelPT_Driven = selStrSteel_3DMs.Where(r => MyFunctions.Dis(r.PT1.X, r.PT1.Y, r.PT1.Z, steelPT_Driveds[i * 3 + 0] * EL_PRITERO.GPS, steelPT_Driveds[i * 3 + 1] * EL_PRITERO.GPS, steelPT_Driveds[i * 3 + 2] * EL_PRITERO.GPS) < len).ToList();
                                if (steelPT_Driven is not null && steelPT_Driven.Count() > 0)
                                {
                                    BodyConnectors.Add(BodyConnectorShapes.LOCATE, steelPT_Driven.Select(r => r.PT1));
                                }
                                else
                                {
                                    //NG就線來圈定範圍
                                    BodyConnectors.Add(BodyConnectorShapes.LOCATE, new Point3D(-steelPT_Driveds[i * 3 + 0], 0, -steelPT_Driveds[i * 3 + 1]), new Point3D(steelPT_Driveds[i * 3 + 0], 0, steelPT_Driveds[i * 3 + 1]));
                                    // Together with the line above, this draws a cross centred on
                                    // the origin at Y 0, using the unscaled first two values as X
                                    // and Z. Example: values (3, 4, z) give lines from (-3, 0, -4)
                                    // to (3, 0, 4) and from (3, 0, -4) to (-3, 0, 4).
                                    BodyConnectors.Add(BodyConnectorShapes.LOCATE, new Point3D(steelPT_Driveds[i * 3 + 0], 0, -steelPT_Driveds[i * 3 + 1]), new Point3D(-steelPT_Driveds[i * 3 + 0], 0, steelPT_Driveds[i * 3 + 1]));
                                }
                            }
                        }
                    }
                    else if (sPDF.sReport.PT2D > 0)
                    {
                        //柱子，有多個Steel系統BEAMSCOL, 故而要同時已PT1,PT2
                        selStrSteel_3DMs = getSteel_3DMs(iSheet, frmStAAD.StrSteel_3DMs);
                        if (selStrSteel_3DMs is not null && selStrSteel_3DMs.Count > 0)
                        {
                            // A member matches a PT2D row when its PT1 lies within 0.1 of the
                            // scaled coordinate in the X-Z plane.
                            double len = 0.1D;

                            var list0 = steelMembers.Select(r => new { r.ID, N1 = r.N1, N2 = r.N2 }).OrderBy(r => r.ID);
                            var list = selStrSteel_3DMs.Select(r => new { r.ID, r.N1, r.N2 }).OrderBy(r => r.ID).ToList();
                            // Only the longitudinal beams among the members with ID 6 or 9 are
                            // candidates.
                            var selSteelMem = steelMembers.Where(r => r.BeamType == BeamTypes.LongiBeam);

                            // For each PT2D row the nearest candidate is found. The closest
                            // earlier row with the same MasterRow then supplies a second member,
                            // and LOCATE lines link the two members.
                            foreach (PT2D item in sPDF.sReport.PT2Ds)
                            {
                                var powerMeridienCOOR = item.COOR_TBL;
                                var steelPoss = selSteelMem.Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, powerMeridienCOOR.COOR_X9 * EL_PRITERO.GPS, 0, powerMeridienCOOR.COOR_Z9 * EL_PRITERO.GPS) < len);

                                if (steelPoss is not null)
                                {

                                    var steelPos = steelPoss.OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, powerMeridienCOOR.COOR_X9, 0, powerMeridienCOOR.COOR_Z9)).FirstOrDefault();
                                    if (steelPos is not null)
                                    {
                                        int iRow = item.Row;
                                        int masterRow = item.MasterRow;
                                        // The partner is the row with the largest Row below iRow
                                        // among the rows that share MasterRow. Example: for rows
                                        // 2, 5 and 7 under one master, row 7 pairs with row 5, and
                                        // row 2 has no partner.
                                        var pt2D_power = sPDF.sReport.PT2Ds.Where(r => r.MasterRow == masterRow && r.Row < iRow).OrderByDescending(r => r.Row).FirstOrDefault();  //with the same MasterRow Ref
                                        if (pt2D_power is not null)
                                        {
                                            var pt2d_coor9 = pt2D_power.COOR_TBL;
                                            var pt2d_coor9_ = new Point3D(pt2d_coor9.COOR_X9 * EL_PRITERO.GPS, pt2d_coor9.COOR_Y9 * EL_PRITERO.GPS, pt2d_coor9.COOR_Z9 * EL_PRITERO.GPS);
                                            var steelPoss_ = selSteelMem.Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, pt2d_coor9_.X, 0, pt2d_coor9_.Z) < len);
                                            if (steelPoss_ is not null)
                                            {
                                                var steelPos_ = steelPoss_.OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, pt2d_coor9_.X, 0, pt2d_coor9_.Z)).FirstOrDefault();
                                                if (steelPos_ is not null)
                                                {
                                                    //two way linemei 3DM列表中有的，檢查一下stress.exe是否一樣
                                                    if (steelPos.ID == 6 | steelPos.ID == 9)
                                                        BodyConnectors.Add(BodyConnectorShapes.LOCATE, steelPos_.PT1, steelPos.PT2);
                                                    // Each member of the pair with ID 6 or 9 adds its
                                                    // own line, so the same segment can be added twice,
                                                    // in opposite directions.
                                                    if (steelPos_.ID == 6 | steelPos_.ID == 9)
                                                        BodyConnectors.Add(BodyConnectorShapes.LOCATE, steelPos.PT2, steelPos_.PT1);
                                                }
                                            }
                                        }
                                        else //記錄1個Power Meridien and Duct
                                        {
                                            // A row without an earlier partner draws its own
                                            // member from PT1 to PT2 when the member's ID is 6 or
                                            // 9.
                                            if (steelPos.ID == 6 | steelPos.ID == 9)
                                                BodyConnectors.Add(BodyConnectorShapes.LOCATE, steelPos.PT1, steelPos.PT2);
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // Without driven points or PT2D rows, no steel is placed.
                        selStrSteel_3DMs = null;
                    }

                }

                // Loads the connectors again so that the truss, dimension, angle and steel shapes
                // added after the first load are shown.
                Load3DBodyConnectors(sPDF);

            });

        }

        ///列出選中的SPDF, 在CSHMP/Column cross-section table內查找新的Beam cross-section
        ///對已Selected的Node對應的BeamType進行修改
        ///https://community.devexpress.com/blogs/wpf/archive/2014/11/19/editing-template-grids-and-data-editor-buttons-in-detailview.aspx
        private void UpdateZs()
        {
            // Works only on the latest records whose LEVEL is above 2 and that have a report.
            var sPDFs = this.SelsPDFs.Where(r => r.IsLatest && r.LEVEL.ToInt32() > 2 && r.sReport is not null);
            if (sPDFs is not null)
            {
                foreach (var sPDF in sPDFs)
                {
                    var rp = sPDF.sReport;
                    // Editing_Nodes lists the nodes chosen for editing; a record whose list is
                    // null is skipped.
                    var selected_Nodes = rp.Editing_Nodes;
                    if (selected_Nodes is not null)
                    {
                        var rows = rp.CII_COOR_TBLs.Where(r => selected_Nodes.Contains(r.COOR_NODE)).ToList(); //以相同的Y的為一個
                        if (rows.Count() > 0)
                        {
                            // Column candidates leave out members whose Module ends with
                            // "(STAAD)".
                            var selColumns = this.frmStAAD.ModelA.StrSteels.Where(r => r.IsColumn).Where(r => r.Module.EndsWith("(STAAD)") == false);
                            if (selColumns is not null)
                                foreach (var row in rows)
                                {
                                    // A column matches a coordinate row when its X1 and Z1 are
                                    // within 1 of COOR_X9 and COOR_Z9, and the column with the
                                    // nearest Y1 wins. Example: with columns at Y1 0 and 2900 at
                                    // the same X and Z, a row at COOR_Y9 3000 takes the column at
                                    // 2900.
                                    var resCol = selColumns.Where(r => Math.Abs(r.X1 - row.COOR_X9) < 1 && Math.Abs(r.Z1 - row.COOR_Z9) < 1)
                                                 .OrderBy(r => Math.Abs(r.Y1 - row.COOR_Y9)).FirstOrDefault(); //mm to m
                                    if (resCol is not null)
                                    {
                                        // The row takes the column's section as COOR_R1 and its
                                        // Ang2 as COOR_BETA.
                                        row.COOR_R1 = resCol.Sect;
                                        row.COOR_BETA = resCol.Ang2;
                                    }
                                }
                        }
                    }

                }
            }

            // Rebuilds the scattered models after the rows are updated, even when no record
            // matched.
            this.CreateScatteredS3DMs(this);
        }
        /// <summary>
        /// this is a simplified one to MergePlotView
        ///ModelUnit: mm
        /// </summary>
        public void PlotStAAD()
        {

            // ModelA is prepared before it is plotted or used to update the view.
            this.frmStAAD.ModelA.PrepareFor3DView();
            var models = new List<ModelObject>
            {
                this.frmStAAD.ModelA
            };
            // An empty ModelVisual3Ds means a first plot, and InitialPlot builds the view,
            // ascending when ViewportRange starts with "PlanB". Otherwise the existing visuals get
            // new data.
            var cnt = this.ModelVisual3Ds.Children.Count();
            if (cnt < 1)
            {
                var ascending = this.frmStAAD.ViewportRange.StartsWith("PlanB");
                this.InitialPlot(this.frmMergedPlotView, models, ascending);
            }
            else //更新data loading
            {
                this.UpdateModelData(models);
            }
            // The composition and the data grid columns are rebuilt after plotting, and adminView
            // is then taken from frmStAAD.
            this.frmStAAD.InitComposition3D();
            this.frmStAAD.Create_DataGridCols_Bind();
            this.adminView = this.frmStAAD.adminView;
        }


        /// <summary>
        /// Proc_DefineModule
        /// </summary>
        private async Task DefineModuleGeo()
        {

            // Walks moduleDefineTables with short delays between modules. For each named module
            // that has steel members in ModelA, it creates a new steel set, adds the table to
            // ModuleDefines, and lets GetModuleDefine map it.
            await Task.Delay(500);
            for (int m = 0; m < this.moduleDefineTables.Count; m++)
            {
                var moduleName = this.moduleDefineTables[m].Name;
                if (moduleName.TRIM() == "") continue;
                // Where(...).First() returns the first table with this name, so modules sharing a
                // name all use the first table.
                var moduleDefineTable = this.moduleDefineTables.Where(r => r.Name == moduleName).First();

                await Task.Delay(100);
                // Every module is skipped while sPDFs is null.
                if (this.sPDFs is not null)
                {
                    var tStrSteels = this.frmStAAD.ModelA.StrSteels.Where(r => r.Module == moduleName);
                    if (tStrSteels.Count() == 0)
                        continue;

                    var model = this.frmStAAD.ModelA;
                    // ModelNew creates the steel set for this module, and it is assigned to
                    // SteelNew before GetModuleDefine runs.
                    var steelnew = model.ModelNew(moduleName);
                    this.frmStAAD.ModelA.ModuleDefines.Add(moduleDefineTable);
                    model.SteelNew = steelnew;
                    this.frmStAAD.GetModuleDefine(model, moduleDefineTable);

                }
            }

        }


        private void Column_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the selected body only when its PRODUCED_BY is set, and in every case reruns the
        /// SPDF view's processing.
        /// </summary>
        public async Task DoProcessReLoad()
        {
            var sPDF = GetSelected3DBody();
            if (sPDF is not null && string.IsNullOrEmpty(sPDF.PRODUCED_BY) == false)
            {
                // With ReLoadISOfromSource, the report is rebuilt from FILE_PATH and replaces the
                // old one; otherwise DoProcessResU is awaited.
                if (ReLoadISOfromSource == true)
                {
                    sPDF.sReport = new SReport(sPDF.NorthDir);
                    sPDF.sReport.Process(sPDF.FILE_PATH, sPDF.Name_sPDF2, sPDF.FILE_ID);
                    sPDF.sReport.NODES_Continued = sPDF.NODES_Continued;
                }
                else
                    _ = await sPDF.DoProcessResU();

                this.sPDFView.UpdateViewFacilityFromResU(sPDF);
                // PlotPt is started without awaiting, so drawing may still be running when
                // DoProcess below starts.
                _ = this.PlotPt();
            }

            _ = this.frmSPDFView.DoProcess(this);
        }

        /// <summary>
        /// Restyles support connectors from the displacement rows of the selected body, or of the
        /// record that VBox.GetSmallerSelected returns from SelsPDFs.
        /// </summary>
        public void UpdateSupportLoading()
        {
            var item = GetSelected3DBody();
            if (item is not null)
            {
                if (item.sReport is null)
                    return;
                var sPDF = item.VBox.GetSmallerSelected(this.SelsPDFs);
                if (sPDF is null)
                {
                    sPDF = item;
                }
                List<int> nodes_Interest;
                if (sPDF.COOR_3DMs.Count > 0)
                    nodes_Interest = sPDF.COOR_3DMs.Select(r => r.Node).ToList();
                else
                    nodes_Interest = sPDF.sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();



                // Nodes must also lie inside the X1 to X2 and Z1 to Z2 range of moduleDefineTable,
                // bounds included, compared on COOR_X and COOR_Z.
                var iSheetNodeselected = sPDF.sReport.CII_COOR_TBLs.Where(r => nodes_Interest.Contains(r.COOR_NODE) && r.COOR_X >= this.moduleDefineTable.X1 && r.COOR_X <= this.moduleDefineTable.X2 && r.COOR_Z >= this.moduleDefineTable.Z1 && r.COOR_Z <= this.moduleDefineTable.Z2).ToList(); //for superimpose LOADS

                var iSheet = sPDF.sReport.DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE)).ToList();

                // Pairs each such node with its displacement rows. The query is lazy, so each
                // query below evaluates it again.
                var queryDISPLACEMENTperNodes = from r_selected in iSheetNodeselected
                                                let r_ = iSheet.Where(r => r.NODE == r_selected.COOR_NODE)
                                                where r_ != null
                                                select new { r_selected, r_ };

                // For each displacement row, the first SUPPORTSTATE connector is kept when its
                // origin lies within 50 of (VH4, VH5, VH6). When no entry has that key, the
                // default pair has a null Value and is filtered out. The same connector can appear
                // once for each matching row.
                var tpls = from e1 in queryDISPLACEMENTperNodes
                           from r2 in e1.r_
                           let r2_1 = this.BodyConnectorss.Where(r => r.Key == "SUPPORTSTATE").ElementAtOrDefault(0)
                           where r2_1.Value is not null && r2_1.Value.OriginPoint.DistanceTo(new Point3D(r2.VH4, r2.VH5, r2.VH6)) < 50
                           select new { r2_1, r2 };



                //改变支撑的外观
                foreach (var tpl in tpls)
                {
                    var value = tpl.r2_1.Value;
                    _ = value.UpdateSupportAppearance(tpl.r2);
                }

                // Repeats the match for SUPPORTMOVEMENT connectors.
                var tpls2 = from e1 in queryDISPLACEMENTperNodes
                            from r2 in e1.r_
                            let r2_1 = this.BodyConnectorss.Where(r => r.Key == "SUPPORTMOVEMENT").ElementAtOrDefault(0)
                            where r2_1.Value is not null && r2_1.Value.OriginPoint.DistanceTo(new Point3D(r2.VH4, r2.VH5, r2.VH6)) < 50
                            select new { r2_1, r2 };

                //改變支撑的外觀
                foreach (var tpl in tpls2)
                {
                    var value = tpl.r2_1.Value;
                    _ = value.UpdateSupportAppearance(tpl.r2);
                }

                // Reloads the view for the record actually used, which may be the smaller one.
                _ = Load3DBodyConnectors(sPDF);
            }
        }


        /// <summary>
        /// Picks the SPDF whose report feeds the module loads, by viewportsRep. With 0 there must
        /// be exactly one record with a report, since Single throws for none or several. With 2 it
        /// takes the first record whose VBox intersects the current module together with the
        /// checked, appended modules. Other values try the current module, then fall back to the
        /// report-bearing record with the highest LEVEL.
        /// </summary>
        private SPDF GetMergedSelPDF()
        {
            SPDF mergedsPDF;
            switch (this.viewportsRep)
            {
                case 0:
                    mergedsPDF = this.SelsPDFs.Where(r => r.sReport is not null).Single();
                    break;
                case 2:
                    var appendModuleDefineTables = this.moduleDefineTables.Where(r => r.BlockCheckBox == true && this.ModuleAppended.ToList().Contains(r.Name)).ToList();
                    mergedsPDF = this.SelsPDFs.FirstOrDefault(r => r.sReport is not null && r.VBox.IntersectWith(moduleDefineTable, appendModuleDefineTables));
                    break;
                default:
                    mergedsPDF = this.SelsPDFs.FirstOrDefault(r => r.sReport is not null && r.VBox.IntersectWith(moduleDefineTable));
                    if (mergedsPDF is null)
                        mergedsPDF = this.SelsPDFs.Where(r => r.sReport is not null).OrderByDescending(r => r.LEVEL.ToInt32()).FirstOrDefault();
                    break;
            }
            return mergedsPDF;
        }


        /// <summary>
        /// Dispatches by viewportsRep: 0 arranges all structures, 2 arranges all modules, 3 assigns
        /// to the current module at index 0, and any other value marks the current module's table
        /// as checked and assigns at index ii. Single throws unless exactly one table has the
        /// current name.
        /// </summary>
        public void ArrangeModulewithValues(int ii, List<STAAD.LOADS_TBL> iSheet, List<PT2D> PT2_Sheet)
        {//4 modules

            switch (this.viewportsRep)
            {
                case 0:
                    {
                        ArrangeModulesFor3DforAllStruc(iSheet, PT2_Sheet);
                    }
                    break;
                case 2:
                    {
                        ArrangeModulesFor3DforAllModule(iSheet, PT2_Sheet);
                    }
                    break;
                case 3:
                    {
                        AssignValuesToModule(moduleDefineTable.Name, 0, this.moduleDefineTable.Name, iSheet, PT2_Sheet, null, null);
                    }
                    break;
                default:
                    {
                        this.moduleDefineTables.Where(r => r.Name == moduleDefineTable.Name).Single().BlockCheckBox = true;

                        AssignValuesToModule(this.moduleDefineTable.Name, ii, this.moduleDefineTable.Name, iSheet, PT2_Sheet, null, null);
                    }
                    break;
            }
            this.adminView = this.frmStAAD.adminView;
        }

        /// <summary>
        /// this is a combination of GetModuleStrSteels and GetModuleStrSteelsEach 
        /// </summary>
        /// <param name="moduleDefineTable"></param>
        public void GetModuleDefine(ModelObject model, ModuleDefineTable moduleDefineTable)
        {

            // Returns early for a blank module name, a null sPDFs list or a module without
            // columns.
            var moduleName = moduleDefineTable.Name.TRIM();
            if (moduleName == "" || this.sPDFs is null) return;

            var strColumns = model.StrSteels.Where(r => r.Module == moduleName).Where(r => r.IsColumn).ToList();

            if (strColumns.Count == 0) return;

            SPDF mergedsPDF = GetMergedSelPDF();

            if (mergedsPDF is null)
            {
                // With no match, a placeholder SPDF with Idealization "Not Found" and a new
                // SReport is used, so the load query below still has a report to read.
                mergedsPDF = new SPDF() { Idealization = "Not Found", sReport = new SReport() };
            }
            // Load rows must have CASE "MAX" and a positive node that is the N1 node of one of the
            // module's columns.
            var iSheet = mergedsPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX").Where(r => r.NODE > 0).Where(r => strColumns.Select(s => s.N1).Contains(r.NODE)).ToList();

            if (iSheet.Count == 0)
            {// 選中的SPDF這個Module匹配不到任何Column
                // Fallback candidates have a LEVEL above 2, a report, and PR_X and PR_Z no greater
                // than the module's X1 and Z1. With none the method returns, one is used directly,
                // and several ask the user to accept the first.
                var sPDFs = this.sPDFs.Where(r => r.LEVEL.ToInt32() > 2 && r.sReport is not null && r.PR_X <= moduleDefineTable.X1 && r.PR_Z <= moduleDefineTable.Z1).ToList();
                switch (sPDFs.Count())
                {
                    case 0:
                        return;
                    case 1:
                        mergedsPDF = sPDFs.First();
                        break;
                    default:
                        if (MyMessageBox.Show("运用iHVAC," + moduleDefineTable.Name + "自动匹配" + sPDFs.First().Name_sPDF2 + "(" + "X=" + sPDFs.First().PR_X + ",Z=" + sPDFs.First().PR_Z + ")" + ",如您選擇不恰當，請手工添加sPDF(F3 ->添加手工檔(SPDF's).", "提示" + (char)10 + "運用iHVAC匹配") == true)
                            mergedsPDF = sPDFs.First();
                        else
                            return;
                        break;
                }

                // Queries the loads again from the chosen record.
                iSheet = mergedsPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX").Where(r => r.NODE > 0).Where(r => strColumns.Select(s => s.N1).Contains(r.NODE)).ToList();

            }
            var PT2_Sheet = mergedsPDF.sReport.PT2Ds;

            // The PT2D rows and the load rows are kept in fields.
            loadPT2Pt2 = PT2_Sheet;
            loadLOADS_TBL = iSheet;

            // AssignValuesToModule runs once per load row, with i as the row index.
            for (int i = 0; i < iSheet.Count; i++)
            {
                this.AssignValuesToModule(moduleName, i, moduleDefineTable.Name, iSheet, PT2_Sheet, sPDFs);
            }

            // The power-meridien record is the form's SPDF when that one is flagged, else the
            // first viewer record that has an SGenM and the flag.
            var powerMeridienSPDF = this.frmSPDF.SPDF.IsPowerMeridien == true ? this.frmSPDF.SPDF :
                                    this.frmSPDFViewer.sPDFs.Where(r => r.sGenM is not null).FirstOrDefault(r => r.IsPowerMeridien == true);

            if (powerMeridienSPDF is not null)
            {
                var sGenM = powerMeridienSPDF.sGenM;
                var moduleStrSteels = this.frmStAAD.StrSteel_3DMs.Where(r => r.Steel.Module == moduleName).ToList();

                // Its SGenM builds 3D loading from all the steel members and from this module's
                // members, and the result is stored on that record.
                var load3dFromMeridienM = sGenM.Load3d(this.frmStAAD.StrSteel_3DMs, moduleStrSteels);
                powerMeridienSPDF.Loading3DM = load3dFromMeridienM;
            }


            // Stiff connectors are built only when strShortBeams is set and a power-meridien
            // record exists.
            if (strShortBeams is not null && powerMeridienSPDF is not null)
                powerMeridienSPDF.sGenM.BulidStiffConnectors(model, this.frmStAAD.StrSteel_3DMs.Where(r => r.Steel.Module == moduleName).ToList(), strShortBeams);

        }


        private void DataGridColumn_Selection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}

/*
 * Loads analysis source data in the background for the S_Gen window and merges the results into
 * the shared sGen_CII model. A CII input is read in place. An OUT report is parsed stage by stage
 * into a separate SReport and then appended into sGen_CII. Otherwise each reference PDF entry in
 * sPDFs_Ref is processed on its own. After any of these paths, the 3D reference tables are
 * emptied, node numbering is reset, a comparison table is built, and elements from reference
 * reports are merged into sGen_CII when it holds none of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data.OleDb;
using System.IO;
using ColorConverter = System.Windows.Media.ColorConverter;
using Microsoft.Win32;
using System.Windows.Media.Media3D;
using PdfSharp;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using static System.Reflection.Assembly;
using System.Windows.Interop;
using System.Diagnostics;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        #region -------------------- BACKGROUND WORKERS
        /// <summary>
        /// DoWork handler, so it runs on a worker thread. e.Argument must be the source file's
        /// lines as a List&lt;string&gt;. The branch is chosen by sGen_CII.SourceFileType, and a
        /// null sGen_CII falls to the reference PDF branch. Any early return with e.Cancel set
        /// skips everything after it, including the renumbering and CreateComparisonTable at the
        /// end.
        /// </summary>
        private void bworker2_DoWork(object sender, DoWorkEventArgs e)
        {
            // CII input path. sGen_CII parses the lines into its own tables, so no merging step
            // follows.
            if (sGen_CII != null && sGen_CII.SourceFileType == FileTypes.CII)
            {
                // The caller's list is passed through unchanged here, whereas the OUT branch trims
                // its lines first.
                var FLOAD_lines = (List<string>)e.Argument;

                // The worker is passed as sender along with the current SGenRunMode.
                sGen_CII.ReadCII(FLOAD_lines, SGenRunMode, sender);
                //CAESARII INPUT TABLES ARE FILLED COMPLETELY AT THIS STAGE

                //TO BE EXTRA SAFE (MEDIUM-SCALE MODELS ALSO RESET SOMETIMES) !!!
                if (sGen_3D.CII_COOR_TBLs.Count() > 0)
                {
                    // Takes the largest single-axis extent of the 3D coordinates, not the true
                    // diagonal. For example, X spanning 0..100, Y 0..20 and Z 0..50 gives 100.
                    var ModelDiag_3D = Math.Max(Math.Max((sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_X) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_X)).Abs(),
                                                         (sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_Y) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_Y)).Abs()),
                                                         (sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_Z) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_Z)).Abs());
                    // Centroid of the 3D model's coordinates, averaged per axis over every row.
                    var Center_CII_3D = new Point3D(sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_X), sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_Y), sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_Z));
                    // Centroid of the freshly read CII coordinates, computed the same way, so the
                    // two models can be compared.
                    var Center_CII = new Point3D(sGen_CII.CII_COOR_TBLs.Average(r => r.COOR_X), sGen_CII.CII_COOR_TBLs.Average(r => r.COOR_Y), sGen_CII.CII_COOR_TBLs.Average(r => r.COOR_Z));
                    // Shifts only when the centroids are more than ten model extents apart. With
                    // an extent of 100 the limit is 1000, so a CII centroid at (5000,0,0) against
                    // a 3D centroid at (50,10,25) qualifies (distance about 4950).
                    if (Center_CII_3D.DistanceTo(Center_CII) > 10 * ModelDiag_3D)
                    {
                        // The displacement is the CII centroid minus the 3D centroid. In the
                        // example above this is (4950,-10,-25).
                        var Disp_X = Center_CII.X - Center_CII_3D.X;
                        var Disp_Y = Center_CII.Y - Center_CII_3D.Y;
                        var Disp_Z = Center_CII.Z - Center_CII_3D.Z;

                        // Subtracting the displacement from every CII node moves the CII centroid
                        // exactly onto the 3D centroid. Relative node positions are kept.
                        foreach (var r in sGen_CII.CII_COOR_TBLs)
                        {
                            r.COOR_X -= Disp_X;
                            r.COOR_Y -= Disp_Y;
                            r.COOR_Z -= Disp_Z;
                        }
                    }
                }

                // Runs after any recentering, so the boxes use the shifted coordinates.
                sGen_CII.CreateVBoxes();
            }
            else if (sGen_CII != null && sGen_CII.SourceFileType == FileTypes.OUT)
            {
                // OUT path. The report is parsed into a separate SReport, and its tables are only
                // appended to sGen_CII after every stage has succeeded.
                var sGenCII = new SReport(NorthDir, true);
                var inputLines = (List<string>)e.Argument;
                sGenCII.IsDataReady = false;
                var message = "";
                var iProgVal = 0;
                // Trims every line in place before any table-fill stage reads them.
                for (int i = 0; i < inputLines.Count; i++)
                    inputLines[i] = inputLines[i].Trim();

                // Its message is not checked; only the stages after it abort on a non-empty
                // message.
                sGenCII.TableFill_Ready_CAESARII(inputLines, ref message);

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 15, "Reading Units...");
                // Each stage first checks for cancellation and then, after running, aborts if the
                // shared message became non-empty. The progress values climb 15, 16, 20, 45, 47,
                // 80, 98, 99.
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                sGenCII.TableFill_INPUT_UNITS_CAESARII(inputLines, ref message);
                if (message != "") { e.Cancel = true; return; }

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 16, "Reading Controls...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                sGenCII.TableFill_VERSIONS_CAESARII(inputLines, ref message);
                if (message != "") { e.Cancel = true; return; }

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 20, "Reading Inputs...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                sGenCII.TableFill_INPUTS_CAESARII(inputLines, ref message);
                // Only the inputs stage copies its error text into sGen_CII.ErrMsg before
                // cancelling; the other stages cancel silently.
                if (message != "") { sGen_CII.ErrMsg = message; e.Cancel = true; return; }
                // Runs only once the inputs table has been filled successfully.
                sGenCII.TableUpgrade_EL_NAME_CAESARII();


                // Hanger options and execution settings are read from the same trimmed lines.
                // Neither stage checks for cancellation first.
                sGenCII.TableFill_HGR_OPTIONS_FROM_OUT(inputLines, ref message);
                if (message != "") { e.Cancel = true; return; }
                sGenCII.TableFill_CII_EXEC_FROM_OUT(inputLines, ref message);
                if (message != "") { e.Cancel = true; return; }

                // Runs after the inputs stage so the restraints it uses are already filled.
                sGenCII.TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput(ref message);

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 45, "Reading Coordinates...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                sGenCII.TableFill_COORD_CAESARII(inputLines, ref message);
                if (message != "") { e.Cancel = true; return; }

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 47, "Identifying Rigid Body Types...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                // Rigid body types are worked out from the diameter unit, the end nodes, and the
                // element, restraint and rigid tables filled by the earlier stages.
                CII_RIGID_TBL.FindRBTypes_CAESARII((sGenCII.INPUT_UNITS_TBL.DIAMETER), sGenCII.EndNodes, sGenCII.CII_EL_TBLs, sGenCII.CII_REST_TBLs, sGenCII.CII_RIGID_TBLs);
                if (message != "") { e.Cancel = true; return; }

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 80, "Reading Nozzle Data...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                sGenCII.TableFill_L_NOZZLES_CAESARII(ref message);
                if (message != "") { e.Cancel = true; return; }

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 98, "Updating Flange Data...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                // Flange data is updated, and then the restraint note table is filled with false.
                sGenCII.TableFill_FLANGE_CAESARII(ref message);
                if (message != "") { e.Cancel = true; return; }
                sGenCII.TableFill_REST_NOTE_TBL(false);

                ((BackgroundWorker)sender).ReportProgress(iProgVal = 99, "Upgrading Support Types...");
                if (((BackgroundWorker)sender).CancellationPending) { e.Cancel = true; return; }
                // Called with the report's own IsForSGen flag.
                sGenCII.TableUpgrade_INPUT_RESTRAINTS_CAESARII(sGenCII.IsForSGen);
                if (message != "") { e.Cancel = true; return; }

                sGenCII.IsLineNoIntegral = false;
                List<string> LineNos = new List<string>(); LineNos.RemoveAll(r => r == "UNKNOWN");
                sGenCII.IsLineNoIntegral = true;
                if (LineNos.Count > 0) sGenCII.IsLineNoIntegral = false;

                // Same recentering as in the CII path, applied here to the parsed report's
                // coordinates before its boxes are created.
                if (sGen_3D.CII_COOR_TBLs.Count() > 0)
                {
                    var ModelDiag_3D = Math.Max(Math.Max((sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_X) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_X)).Abs(),
                                                         (sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_Y) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_Y)).Abs()),
                                                         (sGen_3D.CII_COOR_TBLs.Max(r => r.COOR_Z) - sGen_3D.CII_COOR_TBLs.Min(r => r.COOR_Z)).Abs());
                    var Center_CII_3D = new Point3D(sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_X), sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_Y), sGen_3D.CII_COOR_TBLs.Average(r => r.COOR_Z));
                    var Center_CII = new Point3D(sGenCII.CII_COOR_TBLs.Average(r => r.COOR_X), sGenCII.CII_COOR_TBLs.Average(r => r.COOR_Y), sGenCII.CII_COOR_TBLs.Average(r => r.COOR_Z));
                    if (Center_CII_3D.DistanceTo(Center_CII) > 10 * ModelDiag_3D)
                    {
                        var Disp_X = Center_CII.X - Center_CII_3D.X;
                        var Disp_Y = Center_CII.Y - Center_CII_3D.Y;
                        var Disp_Z = Center_CII.Z - Center_CII_3D.Z;

                        foreach (var r in sGenCII.CII_COOR_TBLs)
                        {
                            r.COOR_X -= Disp_X;
                            r.COOR_Y -= Disp_Y;
                            r.COOR_Z -= Disp_Z;
                        }
                    }
                }

                // Boxes are created, and then jacket piping is detected.
                sGenCII.CreateVBoxes();
                sGenCII.UpdateIsJacketPiping();
                // The restraint and element tables are upgraded only when jacket piping is
                // detected.
                if (sGenCII.IsJacketPiping)
                {
                    sGenCII.TableUpgrade_CII_REST_TBLforJacketSupport();
                    sGenCII.TableUpgrade_CII_EL_TBLforJacketPiping();
                }
                // PCF tables are built last, after the boxes and any jacket upgrades.
                sGenCII.CreatePCFTables(false, false);
                sGenCII.IsDataReady = true;
                sGen_CII.SourceFileType = FileTypes.OUT;

                //update edit tables
                sGen_CII.CII_EL_TBLs.AddRange(sGenCII.CII_EL_TBLs);
                // Tables are appended with AddRange, so they add to whatever sGen_CII already
                // holds. The one exception is the hanger table, which is cleared and refilled from
                // the report's L_HANGERS_TBLs.
                sGen_CII.CII_BEND_TBLs.AddRange(sGenCII.CII_BEND_TBLs);
                sGen_CII.CII_RIGID_TBLs.AddRange(sGenCII.CII_RIGID_TBLs);
                sGen_CII.CII_REST_TBLs.AddRange(sGenCII.CII_REST_TBLs);
                sGen_CII.CII_SIFS_TBLs.AddRange(sGenCII.CII_SIFS_TBLs);
                sGen_CII.CII_COOR_TBLs.AddRange(sGenCII.CII_COOR_TBLs);
                // The report's PCF segments are stored as sGen_CII's reference segments.
                sGen_CII.REF_SEGM_TBLs.AddRange(sGenCII.PCF_SEGM_TBLs);
                sGen_CII.CII_REDU_TBLs.AddRange(sGenCII.CII_REDU_TBLs);
                sGen_CII.CII_HGRD_TBLs.Clear(); CII_HGRD_TBL.TableFill_From_L_HANGERS_TBL(sGen_CII.CII_HGRD_TBLs, sGenCII.L_HANGERS_TBLs);
                sGen_CII.REF_NODENAME_TBLs.AddRange(sGenCII.REF_NODENAME_TBLs);
                sGen_CII.CII_NOZZ_TBLs.AddRange(sGenCII.CII_NOZZ_TBLs);
                sGen_CII.CII_DISP_TBLs.AddRange(sGenCII.CII_DISP_TBLs);
                sGen_CII.CII_VERS_TBLs.AddRange(sGenCII.CII_VERS_TBLs);
                sGen_CII.REST_NOTE_TBLs.AddRange(sGenCII.REST_NOTE_TBLs);

                //update map
                foreach (var r in sGenCII.CII_COOR_TBLs)
                {
                    // Every node gets an identity mapping entry, with NODE_OLD equal to NODE_NEW.
                    sGen_CII.REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL());
                    sGen_CII.REF_NODEMAPP_TBLs.Last().NODE_OLD = r.COOR_NODE;
                    sGen_CII.REF_NODEMAPP_TBLs.Last().NODE_NEW = r.COOR_NODE;
                }
                //update InfoSP
                sGen_CII.INPUT_UNITS_TBL = new INPUT_UNITS_TBL();
                // Each single-record table is replaced by a new instance, which is then filled
                // through Reflection.CopyProperties with the report's matching table.
                Reflection.CopyProperties(sGenCII.INPUT_UNITS_TBL, sGen_CII.INPUT_UNITS_TBL);
                sGen_CII.CII_EXEC_TBL = new CII_EXEC_TBL();
                Reflection.CopyProperties(sGenCII.CII_EXEC_TBL, sGen_CII.CII_EXEC_TBL);
                sGen_CII.CII_HGRO_TBL = new CII_HGRO_TBL();
                Reflection.CopyProperties(sGenCII.CII_HGRO_TBL, sGen_CII.CII_HGRO_TBL);
                sGen_CII.CII_EXPJT_TBLs.AddRange(sGenCII.CII_EXPJT_TBLs);
                sGen_CII.CII_FLAN_TBLs.AddRange(sGenCII.CII_FLAN_TBLs);
                sGen_CII.CII_EQNL_TBLs.AddRange(sGenCII.CII_EQNL_TBLs);
                sGen_CII.CII_ALLO_TBLs.AddRange(sGenCII.CII_ALLO_TBLs);
                sGen_CII.CII_WIND_TBLs.AddRange(sGenCII.CII_WIND_TBLs);
                sGen_CII.CII_UNIF_TBLs.AddRange(sGenCII.CII_UNIF_TBLs);

                //update PCF TBLs
                sGen_CII.PCF_EL_TBLs.AddRange(sGenCII.PCF_EL_TBLs);
                sGen_CII.PCF_COOR_TBLs.AddRange(sGenCII.PCF_COOR_TBLs);
                sGen_CII.PCF_BEND_TBLs.AddRange(sGenCII.PCF_BEND_TBLs);
                sGen_CII.PCF_RIGID_TBLs.AddRange(sGenCII.PCF_RIGID_TBLs);
                sGen_CII.PCF_SEGM_TBLs.AddRange(sGenCII.PCF_SEGM_TBLs);
                // Boxes are appended, while VBox is overwritten with the report's value.
                sGen_CII.VBoxes.AddRange(sGenCII.VBoxes);
                sGen_CII.VBox = sGenCII.VBox;
                // Called with the report's elements.
                EL_PRITERO.UpdateMaxPipeOD(sGenCII.CII_EL_TBLs);
            }
            else
            {
                // Reference path. Every entry in sPDFs_Ref takes the window's NorthDir, and sGenM
                // takes precedence over sGen_CII. When both are null, entries are left
                // unprocessed.
                foreach (var r in sPDFs_Ref)
                {
                    r.NorthDir = NorthDir;
                    if (sGenM != null)
                    {
                        // A non-empty Path_ISOSource means the source text is read from that file.
                        // Its type is then the extension without the dot, upper-cased, so "a.pcf"
                        // gives "PCF". Otherwise the entry's stored ISOSource and ISOTYPE are
                        // used.
                        bool isISOSource = r.Path_ISOSource != "";
                        r.sGenM = new SGenM(r.NorthDir) { ISOSource = isISOSource ? File.ReadAllText(r.Path_ISOSource) : r.ISOSource, ISOTYPE = isISOSource ? System.IO.Path.GetExtension(r.Path_ISOSource).Substring(1).ToUpper() : r.ISOTYPE, FILE_ID = r.FILE_ID, REST_MAPP_TBLs = sGen_3D.PRJ_REST_MAPP_TBLs };
                        r.sGenM.Process(r.ORIREST, r.FILE_ID);
                    }
                    else if (sGen_CII != null)
                    {
                        r.sReport = new SReport(r.NorthDir, true);
                        var b = false;
                        // Process receives b by reference, and its final value becomes the
                        // report's IsDataReady.
                        r.sReport.Process(r.StrSReport, r.Name_sPDF2, r.FILE_ID, ref b, false);
                        r.sReport.IsDataReady = b;
                    }
                }
            }
            // The 3D reference tables are released once loading ends: REF_SEGM_TBLs and EL_3Ds
            // are left empty (the revision save partitions REF_SEGM_TBLs, the plot lists the
            // revision model's elements from EL_3Ds).
            if (sGen_CII != null)
            {
                //we don't need 3D tables anymore
                sGen_CII.REF_SEGM_TBLs = new List<REF_SEGM_TBL>(); sGen_CII.EL_3Ds = new List<EL_3D>(); //no need now

                //numbering for CII file (cii loads numbers can be huge, large numbers create heaviness, especially in PCF!)
                if (sGen_CII.CII_EL_TBLs.Count() > 0)
                {
                    // The offset 1000000 is used for renumbering when sGen_CII has its own
                    // elements. Otherwise each reference report that has elements is renumbered
                    // with the same offset.
                    sGen_CII.ResetIDsNodesforSGenCII(1000000);
                }
                else
                {
                    foreach (var r in sPDFs_Ref.Where(r => r.sReport != null && r.sReport.CII_EL_TBLs.Count() > 0))
                    {
                        r.sReport.ResetIDsNodesforSReport(1000000);
                    }
                }
            }
            // Runs after the renumbering on every path that did not cancel.
            CreateComparisonTable();
            // Applies only when sGen_CII ended with no elements while at least one reference
            // report has some. Those reports' tables are then merged into sGen_CII.
            if (sGen_CII != null && sGen_CII.CII_EL_TBLs.Count() == 0 && sPDFs_Ref.Where(r => r.sReport != null && r.sReport.CII_EL_TBLs.Count() > 0).Count() > 0)
            {
                // The hanger table is cleared once before the loop, so hangers from every
                // qualifying report accumulate in it.
                sGen_CII.CII_HGRD_TBLs.Clear();
                foreach (var r in sPDFs_Ref.Where(r => r.sReport != null && r.sReport.CII_EL_TBLs.Count() > 0))
                {
                    sGen_CII.CII_EL_TBLs.AddRange(r.sReport.CII_EL_TBLs);
                    sGen_CII.CII_BEND_TBLs.AddRange(r.sReport.CII_BEND_TBLs);
                    sGen_CII.CII_REDU_TBLs.AddRange(r.sReport.CII_REDU_TBLs);
                    sGen_CII.CII_REST_TBLs.AddRange(r.sReport.CII_REST_TBLs);
                    sGen_CII.CII_RIGID_TBLs.AddRange(r.sReport.CII_RIGID_TBLs);
                    sGen_CII.CII_COOR_TBLs.AddRange(r.sReport.CII_COOR_TBLs);
                    sGen_CII.PCF_EL_TBLs.AddRange(r.sReport.PCF_EL_TBLs);
                    sGen_CII.PCF_COOR_TBLs.AddRange(r.sReport.PCF_COOR_TBLs);
                    sGen_CII.PCF_BEND_TBLs.AddRange(r.sReport.PCF_BEND_TBLs);
                    sGen_CII.PCF_RIGID_TBLs.AddRange(r.sReport.PCF_RIGID_TBLs);
                    sGen_CII.PCF_SEGM_TBLs.AddRange(r.sReport.PCF_SEGM_TBLs);
                    sGen_CII.REST_NOTE_TBLs.AddRange(r.sReport.REST_NOTE_TBLs);
                    sGen_CII.VBoxes.AddRange(r.sReport.VBoxes);
                    CII_HGRD_TBL.TableFill_From_L_HANGERS_TBL(sGen_CII.CII_HGRD_TBLs, r.sReport.L_HANGERS_TBLs);
                }
                foreach (var r in sGen_CII.CII_COOR_TBLs)
                {
                    // The new node number is the old one modulo 1000000, so 2000150 maps to 150.
                    // The map covers every row in sGen_CII.CII_COOR_TBLs, including any present
                    // before the merge.
                    sGen_CII.REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_NEW = r.COOR_NODE % 1000000, NODE_OLD = r.COOR_NODE });
                }
            }
        }
        #endregion
    }
}

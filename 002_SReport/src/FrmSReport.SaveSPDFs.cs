/*
 * Saves each S-report PDF entry held in sPDFs whose FILE_ID is zero or more, and reports progress
 * after each one. Node continuation lists, minimum node numbers, nozzle and note tables, and
 * coordinate file IDs are refreshed once before the loop and shared by every file. Entries not
 * flagged IsTobeUpdated only have their continued-nodes string recomputed, and they are saved only
 * if that string changed. Flagged entries get their report text, flags, units, user, date and view
 * box filled from sReport and the form before a full save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf;
using RalleTro;
using System.Threading.Tasks;
using RalleTro.Tools;
using HelixToolkit.Wpf;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Calls Report on progress after every processed file, so progress must not be null; the
        /// shared report object is mutated and re-sent each time.
        /// </summary>
        private async Task SavesPDFsAsync(List<int> doSaveFileIDs, IProgress<ProgressReportModel> progress)
        {
            ProgressReportModel report = new ProgressReportModel();
            int percentageComplete = 0;
            List<int> nodeFroms = new List<int>();
            List<int> nodeTos = new List<int>();
            // nodeFroms and nodeTos are filled once here and passed unchanged to both branches for
            // every file.
            sReport.Return_Nodes_Continued(ref nodeFroms, ref nodeTos);
            // Only elements with EL_REF_FID of zero or more count towards the static MinNodeNos,
            // which is set before any file is handled.
            SReport.MinNodeNos = CII_EL_TBL.GetMinNodeNos(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID >= 0).ToList());
            this.UpdateMinNodeforsPDFs(sPDFs);
            this.UpdateL_NOZZLES_TBLs();
            sReport.TableFill_REST_NOTE_TBL(false);
            CII_COOR_TBL.Update_COOR_FID(sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs);
            // Entries with a negative FILE_ID are skipped and send no progress report.
            foreach (SPDF sPDF in sPDFs.Where(x => x.FILE_ID >= 0))
            {
                bool update_Continuation_Annotation = false;
                if (sPDF.IsTobeUpdated == false)
                {
                    // Set on the shared report and never reset in this method, so later reports
                    // keep it true even for fully updated files.
                    report.IsContinuedNotesOnly = true;

                    List<int> nodelist = new List<int>();
                    string nodelist_str = "";
                    sReport.Return_Nodes_Continued_For_A_File(nodeFroms, nodeTos, sPDF.FILE_ID, sPDF.sGenM, ref nodelist);
                    // An empty list leaves the string as ""; nodes 10 and 20 give "10,20".
                    if (nodelist.Count > 0)
                        nodelist_str = string.Join(",", nodelist.ToArray());

                    // Only saves when the recomputed list differs from the stored one, so
                    // unchanged files are not rewritten.
                    if (nodelist_str != sPDF.NODES_Continued_Str)
                    {
                        sPDF.NODES_Continued_Str = nodelist_str;
                        sPDF.SavesPDFwithNODES_CONTINUED_STRforSReport(ref update_Continuation_Annotation);
                        if (update_Continuation_Annotation) sPDF.IsTobeUpdated = false;
                    }
                }
                else
                {
                    bool removeAnnotationInAnnoSups = false;

                    string str = "";
                    string nodelist_str_PDF = "";
                    string str_ENG_TAGNOs = "";
                    bool isSpring = false;
                    bool isNozzle = false;
                    bool iseJoint = false;
                    List<int> nodes_isvalid = new List<int>();
                    sReport.ReturnStringfromTableforSPDF(sPDF.FILE_ID, sPDF.IsCaptain, sPDF.sGenM, nodeFroms, nodeTos, ref str, ref isSpring, ref isNozzle, ref iseJoint, ref nodelist_str_PDF, ref str_ENG_TAGNOs, ref nodes_isvalid);
                    sPDF.StrSReport = str;
                    sPDF.IsSpring = isSpring;
                    sPDF.IsNozzle = isNozzle;
                    sPDF.ISEJoint = iseJoint;
                    // An empty STRESSEDBY setting falls back to the Windows login name.
                    sPDF.StressedBy = (config_SReport.STRESSEDBY != "") ? config_SReport.STRESSEDBY : SystemInformation.UserName;
                    sPDF.NODES_Continued_Str = nodelist_str_PDF;
                    sPDF.ENG_TAGNOs = str_ENG_TAGNOs;
                    sPDF.Nodes_Valid = nodes_isvalid;
                    sPDF.PRJ_NAME = JOBNO;
                    sPDF.Date_SReport = sReport.FDate;
                    sPDF.Unit_L = EL_PRITERO.UNIT_L;
                    // Units come from the spec database when it is present and available.
                    // Otherwise they come from the input units table.
                    if (prjSpecDB_SReport != null && prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        sPDF.Unit_P = prjSpecDB_SReport.UNIT_P;
                        sPDF.Unit_T = prjSpecDB_SReport.UNIT_T;
                        sPDF.Unit_D = prjSpecDB_SReport.UNIT_D;
                    }
                    else
                    {
                        // Normalised by trimming, upper-casing and dropping periods, so " in. "
                        // becomes "IN".
                        sPDF.Unit_P = sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
                        sPDF.Unit_T = sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
                        sPDF.Unit_D = sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
                    }


                    List<int> eL_IDs;

                    // The sPDF's elements are the C2 elements tied to its file.
                    eL_IDs = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID)
                            .Select(r => r.EL_ID).ToList();

                    // The view box is built from the boxes of the first and last element ID; with
                    // one element, both refer to the same ID.
                    if(eL_IDs.Count() > 0)
                    {
                        var VBs = sReport.VBoxes.Where(r => r.EL_ID == eL_IDs[0]);
                        if (VBs.Count() > 0)
                        {
                            foreach (var vb in VBs)
                            {
                                // The north direction is pushed only into the first element's
                                // boxes before they are copied.
                                vb.NorthDir = NorthDir;
                            }
                        }
                        sPDF.VBox.Update(sReport.VBoxes.Where(r => r.EL_ID == eL_IDs[0] || r.EL_ID == eL_IDs[eL_IDs.Count() - 1]).ToList());
                    }
                    else if (sPDF.IsWithISOSource && sPDF.sGenM != null)
                    {
                        // Files without C2 elements but with an ISO source take their view box
                        // from sGenM instead.
                        if (sPDF.sGenM.VBox.NorthDir != NorthDir)
                        {
                            sPDF.sGenM.VBox.NorthDir = NorthDir;
                        }
                        sPDF.VBox.Update(sPDF.sGenM.VBox);
                    }

                    // The save call sets removeAnnotationInAnnoSups, which gates the flag reset
                    // below.
                    sPDF.SavesPDFwithPropertiesforSReport(ref removeAnnotationInAnnoSups);

                    // Clearing these flags after a successful save sends the file down the
                    // continued-notes-only path on the next run.
                    if (removeAnnotationInAnnoSups)
                    {
                        sPDF.IsTobeUpdated = false;
                        sPDF.IsAnnotationChanged = false;
                    }
                }


                percentageComplete = percentageComplete + 1;
                // Integer division over the full sPDFs count; with 3 files done out of 8, this
                // gives 300 / 8 = 37.
                report.PercentageComplete = percentageComplete * 100 / sPDFs.Count();
                progress.Report(report);
            }
        }
    }
}

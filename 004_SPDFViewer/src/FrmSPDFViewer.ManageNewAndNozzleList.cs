/*
 * Handles two menu commands of the viewer window: managing newly arrived sPDFs against stressed
 * ones, and exporting a nozzle list to Excel. The manage command clears each new sPDF's sGenM and
 * opens a modal form on the new and stressed lists. After the form closes, it reports every new
 * sPDF whose sGenM holds error 101. The export command first fills IsNozzle and sReport for the
 * latest stressed sPDFs, through UpdateIsNozzleProperty or a processing form. It then collects
 * nozzle rows that have an equipment number, filling missing ones from an SGenM built per sPDF,
 * and writes them to a workbook with links to their sPDFs. Each sReport is dropped at the end, so
 * the next export rebuilds it.
 */
using RalleTro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.Win32;
using System.IO;
using RalleTro.Steel;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// With no new sPDFs this only informs the user. Otherwise it returns early if
        /// CheckIfIFCorNEWComparisonReady, given the FOLDER_SPDF config value, rejects the
        /// StressVSNEW comparison.
        /// </summary>
        private async void mnuMangeNewsPDfs_Click(object sender, RoutedEventArgs e)
        {
            if (sPDFs_NEW.Count() > 0)
            {
                string fldName = "";
                ConfigRead("FOLDER_SPDF", ref fldName);
                if (!CheckIfIFCorNEWComparisonReady(fldName,sPDFViewModes.StressVSNEW)) return;
                if (sPDFViewMode==sPDFViewModes.StressVSNEW || sPDFViewMode == sPDFViewModes.DesignVSNEW)
                {
                    // In either NEW comparison mode the list selection is cleared before the form
                    // opens.
                    lstsPDFs_NEW.SelectedItem = null;
                }

                foreach (SPDF s in sPDFs_NEW)
                {
                    // sGenM is reset on each new sPDF so the error 101 check after the form closes
                    // sees only what this run produced, not an earlier one.
                    s.sGenM = null;                    
                }

                sPDFs.Where(r=>r.IsStressed).ToList();

                // The form gets the stressed sPDFs as a new list, together with the window, the
                // sPDF list DB and the NEW-vs-stress change point tables.
                FrmMangeNewsPDFs frmMangeNewsPDFs = new FrmMangeNewsPDFs(sPDFs_NEW,sPDFs.Where(r=>r.IsStressed).ToList(), this, sPDFListDB, CNG_POINT_TBLs_NEWvsStress);  frmMangeNewsPDFs.ShowDialog();

                // ShowDialog blocks, so this check runs after the form closes.
                if (sPDFs_NEW.Count() > 0)
                {
                    // Keeps new sPDFs whose sGenM was set during the form and holds at least one
                    // report with code 101. Those still holding a null sGenM are skipped.
                    IEnumerable<SPDF> rs = sPDFs_NEW.Where(r => r.sGenM!=null &&  r.sGenM.ErrReports.Where(x=>x.ErrCode== 101).Count()>0);
                    
                    if (rs.Count() > 0)
                    {
                        // All affected paths go into one batch message rather than one dialog per
                        // sPDF.
                        ErrReport.ShowMessagesPDFViewerforBatch(101, rs.Select(r => r.Path_sPDF).ToList());
                    }
                }
            }
            else
            {
                string msg = "There is no new sPDFs.";
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Returns true when the processing form reports IsOK. On failure it clears sReport on
        /// every passed sPDF, so callers are left with no partly filled reports. IsSavesPDF is
        /// handed to the form as IsSavesPDFforIsNozzle.
        /// </summary>
        private bool UpdateIsNozzleProperty(List<SPDF> _sPDFs,bool IsSavesPDF=false)
        {
            FrmProcessingsPDFs frmIsNozzlefProcessingsPDFs = new FrmProcessingsPDFs(_sPDFs,null,100);
            frmIsNozzlefProcessingsPDFs.IsSavesPDFforIsNozzle = IsSavesPDF;
            frmIsNozzlefProcessingsPDFs.ShowDialog();

            if (!frmIsNozzlefProcessingsPDFs.IsOK)
            {
                foreach (SPDF s in _sPDFs)
                {
                    s.sReport = null;
                }

                return false;
            }

            return true;
        }

        private void mnuExportNozzleList_Click(object sender, RoutedEventArgs e)
        {
            // Only latest stressed sPDFs whose IsNozzle is still null are processed here, so
            // IsNozzle is decided before the filter on it below.
            List<SPDF> ssPDFs = sPDFs.Where(r => r.IsLatest&&r.IsStressed&&r.IsNozzle.HasValue==false).ToList();

            if (ssPDFs.Count() > 0)
            {
                if (!UpdateIsNozzleProperty(ssPDFs))
                {
                    MessageBox.Show("Unexpected error happened.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            List<L_NOZZLES_TBL> nozzles = new List<L_NOZZLES_TBL>();
            List<LOADS_TBL> lOADS_TBLs = new List<LOADS_TBL>();
            List<REST_NOTE_TBL> rEST_NOTE_TBLs = new List<REST_NOTE_TBL>();

            // IsNozzle == true leaves out both false and any value still null.
            List<SPDF> ssPDFs1 = sPDFs.Where(r => r.IsLatest && r.IsStressed && r.IsNozzle==true).ToList();
            if (ssPDFs1.Where(r => r.sReport == null).Count() > 0)
            {
                FrmProcessingsPDFs frmIsNozzlefProcessingsPDFs = new FrmProcessingsPDFs(ssPDFs1.Where(r => r.sReport == null).ToList(), null, 100);
                frmIsNozzlefProcessingsPDFs.ShowDialog();
                // Export stops if the form fails or any selected sPDF still has no sReport,
                // because the loop below reads p.sReport without a null check.
                if (!frmIsNozzlefProcessingsPDFs.IsOK || ssPDFs1.Where(r => r.sReport == null).Count() > 0)
                {
                    MessageBox.Show("Unexpected error happened.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            if (ssPDFs1.Count() == 0)
            {
                MessageBox.Show("There is no sPDFs having nozzle.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            foreach (SPDF p in ssPDFs1)
            {
                foreach (L_NOZZLES_TBL n in p.sReport.L_NOZZLES_TBLs)
                {
                    // Each row is stamped with its stress file and sPDF name. That name later
                    // matches the keys of the hyperlink dictionary.
                    n.STRESSFILE = p.STRESSFILE;
                    n.NAME_SPDF = p.Name_sPDF2;
                }

                if (p.sReport.L_NOZZLES_TBLs.Count() > 0)
                {
                    //=== p.sGenM is for updating the nozzle card ===//
                    if (p.sReport.L_NOZZLES_TBLs.Where(r => r.EQUIPNO == "").Count() > 0)
                    {
                        // An SGenM is built at most once per sPDF; an existing one is reused.
                        if (p.sGenM == null)
                        {
                            string ii1 = p.ISOSource;
                            string ii2 = p.ISOTYPE;
                            string ii3 = "";
                            string ii4 = p.ORIREST;
                            bool ii5 = p.IsC2ISO;
                            bool ii6 = p.IsSystemsPDF;
                            bool ii7 = p.IsISOSourceforMultiple;

                            // With an empty ISOSource the attributes are read from the sPDF. The
                            // flags and ORIREST are copied back onto it, ii1 and ii2 feed only the
                            // new SGenM, and ii3 is dropped.
                            if (p.ISOSource == "")
                            {
                                p.GetAttributsforsPDFViewer(ref ii1, ref ii2, ref ii3, ref ii4, ref ii5, ref ii6, ref ii7);
                                p.IsC2ISO = ii5;
                                p.IsSystemsPDF = ii6;
                                p.ORIREST = ii4;
                                p.IsISOSourceforMultiple = ii7;
                            }

                            // Without an ISO source no SGenM is built, so rows with an empty
                            // EQUIPNO stay empty and are left out of the export below.
                            if (p.IsWithISOSource)
                            {
                                p.sGenM = new RalleTro.S_GenM.SGenM(p.NorthDir)
                                {
                                    ISOSource = ii1,
                                    ISOTYPE = ii2,
                                    FILE_ID = p.FILE_ID,
                                    REST_MAPP_TBLs = REST_MAPP_TBLs,
                                    USER_REST_TBLs = USER_REST_TBLs
                                };

                                p.sGenM.Process(p.ORIREST, p.FILE_ID);

                                if (p.IsISOSourceforMultiple)
                                {
                                    // For an ISO source shared by several sPDFs, the generated
                                    // data is cut to this sPDF's VBox.
                                    p.sGenM.RemoveOutofVBox(p.VBox);
                                }
                            }
                        }

                        if (p.sGenM != null)
                        {
                            // Runs for a reused SGenM as well. Rows it still leaves with an empty
                            // EQUIPNO are filtered out next.
                            L_NOZZLES_TBL.UpdateEquipNozzlePerSGenM(p.sReport.L_NOZZLES_TBLs, p.sReport.CII_COOR_TBLs, p.sGenM.REF_NODENAME_TBLs, p.sGenM.CII_COOR_TBLs);
                        }
                    }
                    //\\

                    nozzles.AddRange(p.sReport.L_NOZZLES_TBLs.Where(r => r.EQUIPNO != ""));
                }
            }

            // Reached when every collected row lacked an equipment number, even though sPDFs with
            // nozzles exist.
            if (nozzles.Count() == 0)
            {
                MessageBox.Show("There is no sPDFs having nozzle.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            int by = 0, dv = 0, nn = 0, ii = 0;
            string fileName = "";
            

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            SaveFileDialog saveFileDialog_rd = new SaveFileDialog();

            saveFileDialog_rd.Filter = "Excel File (*.xlsx)|*.xlsx";

            //for Org/Equi, PRJ_NAME:			
            string PRJ_NAME = "PROJECT NAME";
            if (sPDFs.Where(r => r.PRJ_NAME != "").Count() > 0)
            {
                // Picks the most frequent non-empty project name across all sPDFs, not only the
                // exported ones. On a tie, GroupBy keeps first-seen order and OrderByDescending is
                // stable, so the earliest name wins. E.g. A, B, B, A, C gives A.
                PRJ_NAME = sPDFs.Where(r => r.PRJ_NAME != "").GroupBy(r => r.PRJ_NAME)
                                        .OrderByDescending(gr => gr.Count())
                                        .Select(gr => gr.Key).First();
            }
            

            // E.g. a project named P1 suggests "P1 (Nozzles).xlsx".
            saveFileDialog_rd.FileName = PRJ_NAME + " (Nozzles).xlsx";

            if (saveFileDialog_rd.ShowDialog() == true)
            {
                fileName = saveFileDialog_rd.FileNames[0];
            }

            // Cancelling the dialog leaves fileName empty and ends the export.
            if (fileName == "") return;

            Companies company = Companies.CALDELIX;
            // The company is chosen by a fixed order of precedence. The first company found in any
            // report wins, and CALDELIX is used when none match.
            if (sPDFs.Where(r => r.Company == Companies.SHELL.ToString()).Count() > 0) company = Companies.SHELL;
            else if (sPDFs.Where(r => r.Company == Companies.CHEVRON.ToString()).Count() > 0) company = Companies.CHEVRON;
            else if (sPDFs.Where(r => r.Company == Companies.TOTAL.ToString()).Count() > 0) company = Companies.TOTAL;
            else if (sPDFs.Where(r => r.Company == Companies.JALVATO.ToString()).Count() > 0) company = Companies.JALVATO;
            else if (sPDFs.Where(r => r.Company == Companies.JX.ToString()).Count() > 0) company = Companies.JX;

                //for Org/Equi.J/(US units)
                string PRJ_JOB = sReport.L_NOZZLES_TBLs.GroupBy(r => r.TUNITS)
                                        .OrderByDescending(gr => gr.Count())
                                        .Select(gr => gr.Key).First();

                // PRJ_JOB above and PRJ_DATE here are the most common TUNITS and PUNITS among the
                // window's own sReport nozzle rows, not the collected nozzles. First throws if
                // that list is empty.
                string PRJ_DATE = sReport.L_NOZZLES_TBLs.GroupBy(r => r.PUNITS)
                                        .OrderByDescending(gr => gr.Count())
                                        .Select(gr => gr.Key).First();

                string reportDirectory = System.IO.Path.GetDirectoryName(fileName);
                // Only the first exported sPDF's folder decides whether relative links are
                // offered.
                string sPDFDirectory = System.IO.Path.GetDirectoryName(ssPDFs1.First().Path_sPDF);

                bool IsRelativePath = false;
                if (sPDFDirectory.StartsWith(reportDirectory))
                {
                    if (MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        IsRelativePath = true;

                        // The trailing backslash makes stripped paths start below the report
                        // folder. E.g. removing C:\Rep\ from C:\Rep\sub\a.pdf leaves sub\a.pdf.
                        if (reportDirectory.Right(1) != "\\") reportDirectory += "\\";
                    }
                }

                Dictionary<string, string> sPDFHpDic = new Dictionary<string, string>();
                // Distinct on the anonymous pair compares both the name and the path. Two reports
                // with the same name but different paths share one key, and the last path is
                // kept.
                foreach (var gr in ssPDFs1.Select(r => new { Name_sPDF2 = r.Name_sPDF2, Path_sPDF = r.Path_sPDF }).Distinct())
                {
                    sPDFHpDic[gr.Name_sPDF2] = IsRelativePath ? gr.Path_sPDF.Replace(reportDirectory, "") : gr.Path_sPDF;
                }

                bool Is_VALVE = true;
                // The dictionary keys are the same Name_sPDF2 values stamped into NAME_SPDF on
                // each nozzle row.
                Report_Nozzles.CreateNozzleListExcel_Default(fileName, nozzles, lOADS_TBLs, rEST_NOTE_TBLs, sPDFHpDic, PRJ_JOB, PRJ_DATE, Is_VALVE);

            //=== Free memory ===//
            foreach (SPDF p in ssPDFs1)
            {
                // A null sReport makes the sReport check earlier in the next export process these
                // sPDFs again.
                p.sReport = null;
            }
            //\\
        }
    }
}

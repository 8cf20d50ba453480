/*
 * Handles two actions of the report window: shifting the coordinates of one selected sPDF through
 * a modal dialog, and editing the line numbers of all sPDFs in a table. The line-number path
 * builds a list of full line numbers and hands it to the table dialog through a static property.
 * On confirmation it writes changed LINE_NO5 values back, optionally refreshes design data from
 * the project spec database, and copies area, pipe spec and line number onto matching loads and
 * elements. It then refreshes the report and lists, reading shared window state such as sPDFs,
 * sReport and config_SReport.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;


using PdfSharp.Charting;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Needs a selected sPDF whose sGenM holds at least one bend record, or it returns. The
        /// plot is zoomed to the selection and focused before the modal dialog opens, and the plot
        /// follow-up runs only when the dialog reports changed data.
        /// </summary>
        public void cmforlstsPDFs_Shift_StressModel_Click(object sender, RoutedEventArgs e)
        {
            SPDF sPDF = (SPDF)this.lstsPDFs.SelectedItem;
            if (sPDF == null) return;

            // A null sGenM is treated like an empty bend table, so the dialog never opens without
            // a bend to refer to.
            if (sPDF.sGenM == null || sPDF.sGenM.CII_BEND_TBLs.Count == 0)
            {
                MessageBox.Show("There is no elbow in this sPDF to refer.\r\nSelect other sPDF", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            this.frmSReportPlotView.ZoomSelectedsPDF(true);
            this.frmSReportPlotView.Focus();

            FrmCoordShiftPersPDF frmCoordShiftPersPDF = new FrmCoordShiftPersPDF(frmSReportPlotView, sReport, sPDF);
            frmCoordShiftPersPDF.ShowDialog();
            if (frmCoordShiftPersPDF.IsDataChanged) 
            {
                this.frmSReportPlotView.FollowUpforShiftedCoordinates(sPDF);
            }
            frmCoordShiftPersPDF = null;
        }

        private void cmdTabularEditLineNos_Click(object sender, RoutedEventArgs e)
        {
            // One entry per sPDF, keyed by FILE_ID; the full line number joins line number, area
            // and class according to the two config flags.
            List<SPDFvsLINENo> spdfVSLINENos = new List<SPDFvsLINENo>();
            foreach (SPDF sPDF in sPDFs)
            {
                string stmpsPDFLINENO = SPDF.GetFullLineNos(sPDF.LINE_NO, sPDF.LINE_AREA, sPDF.LINE_CLASS, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());

                spdfVSLINENos.Add(new SPDFvsLINENo
                {
                    FILE_ID = sPDF.FILE_ID,
                    NAME_sPDF = sPDF.Name_sPDF,
                    FULL_LINE_NO = stmpsPDFLINENO
                });
            }

            // The dialog gets the list through a static property; the loop below reads this same
            // local list, so only edits made to its entries are seen.
            FrmLINEIDTabularEdit.sPDFvsLINENos = spdfVSLINENos;

            FrmLINEIDTabularEdit frmLINEIDTabularEdit = new FrmLINEIDTabularEdit(config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());

            frmLINEIDTabularEdit.ShowDialog();

            if (frmLINEIDTabularEdit.Result)
            {
                List<int> file_ids = new List<int>();
                foreach (SPDFvsLINENo spdfVSLINENo in spdfVSLINENos)
                {
                    // First() finds a match because every entry was built from sPDFs above,
                    // provided sPDFs is not changed while the dialog is open.
                    SPDF sPDF = sPDFs.Where(r => r.FILE_ID == spdfVSLINENo.FILE_ID).First();
                    // The full line number is converted back with the same flags it was built
                    // with, so an unedited row gives the same LINE_NO5 and is not queued here.
                    string _LINENO5 = SPDF.GetLINENO5(spdfVSLINENo.FULL_LINE_NO, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                    if (sPDF.LINE_NO5 != _LINENO5) 
                    {
                        sPDF.LINE_NO5 = _LINENO5;
                        sPDF.IsTobeUpdated = true;
                        file_ids.Add(sPDF.FILE_ID);
                    }
                    else
                    {
                        // An unchanged sPDF carrying several line numbers is still queued when the
                        // multiple-line-number option is on and at least one element references
                        // its FILE_ID.
                        if (sPDF.LINE_NOs.Count > 1 && IsUpdateElementswithMulitpleLineNos)
                        {
                            if (sReport.CII_EL_TBLs.Where(c => c.EL_REF_FID == sPDF.FILE_ID).Count() > 0)
                            {
                                sPDF.IsTobeUpdated = true;
                                file_ids.Add(sPDF.FILE_ID);
                            }
                        }
                    }

                    // While nothing has been queued yet, a system sPDF is added, so a confirmed
                    // edit with no changes still processes the first system sPDF met.
                    if (file_ids.Count() == 0 && sPDF.IsSystemsPDF) file_ids.Add(sPDF.FILE_ID);
                }
                // Removes repeats in case the same FILE_ID was queued twice.
                file_ids = file_ids.Distinct().ToList();

                // The project spec step runs only when something is queued and the project spec
                // option is on.
                if (file_ids.Count() > 0 && config_SReport.ISPRJSPECDB.ToBool())
                {
                    prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        string _StrAlert = "Do you want to update Design Data of all sPDFs per Prj Spec DB, " + prjSpecDB_SReport.PRJSPEC_MDB_PATH + "'?";

                        MessageBoxResult rslt = MessageBox.Show(_StrAlert, "Design Data Update", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        // Answering No skips the design data refresh, but loads and elements are
                        // still updated below.
                        if (rslt == MessageBoxResult.Yes)
                        {
                            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                            sReport.PRJ_NAME = this.prjSpecDB_SReport.PRJ_NAME;

                            foreach (SPDF sPDF in sPDFs.Where(r => file_ids.Contains(r.FILE_ID)))
                            {
                                sPDF.PRJ_NAME = sReport.PRJ_NAME;
                                sPDF.UpdateDesignData(
                                    prjSpecDB_SReport.S_LINE_SPEC_TBLs,
                                    prjSpecDB_SReport.S_PIPE_SPEC_TBLs,
                                    prjSpecDB_SReport.S_INSUL_SPEC_TBLs,
                                    LIB_MATL_TBL.DB_MATL_TBLs, prjSpecDB_SReport.UNIT_P, prjSpecDB_SReport.UNIT_T, prjSpecDB_SReport.UNIT_D,
                                    config_SReport.CHKAREAUSED.ToBool(),
                                    config_SReport.CHKPIPESPECUSED.ToBool(),
                                    false);
                            }
                        }
                    }
                    else
                    {
                        string _StrAlert = "";
                        // The warning wording depends only on whether a path was configured at
                        // all.
                        if (config_SReport.PRJSPEC_MDB_PATH == "")
                        {
                            _StrAlert = "Project Spec DB is to be selected through option.";
                            _StrAlert += "\r\n(Main Menu >> Tools >> Options).";
                            _StrAlert += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                            MessageBox.Show(_StrAlert, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        else
                        {
                            _StrAlert = "Selected Project Spec DB is NOT valid.";
                            _StrAlert += "Project Spec DB is to be selected through option.";
                            _StrAlert += "\r\n(Main Menu >> Tools >> Options).";
                            _StrAlert += "\r\nOr disable Prject Spec DB if you don't want to use it.";
                            MessageBox.Show(_StrAlert, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                        // Returning here skips the load and element updates and the view refresh
                        // below.
                        this.ResetsPDFValues();
                        return;
                    }
                }

                foreach (SPDF sPDF in sPDFs.Where(r => file_ids.Contains(r.FILE_ID)))
                {
                    // Single-line sPDFs always pass their values down; multi-line ones only when
                    // the option is on, with the same writes in both branches.
                    if (sPDF.LINE_NOs.Count <= 1)
                    {
                        // Loads are matched on the sPDF name (Name_sPDF2), under which their ISONAME is written.
                        foreach (LOADS_TBL loads_TBL in (sReport.LOADS_TBLs).Where(r => r.ISONAME == sPDF.Name_sPDF2))
                        {
                            // Every "N/A" in area or class is written as "_", so an area of "N/A"
                            // becomes "_"; the line number is copied as is.
                            loads_TBL.LINEAREA = sPDF.LINE_AREA.Replace("N/A", "_");
                            loads_TBL.LINEPIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                            loads_TBL.LINENO = sPDF.LINE_NO;
                        }

                        // Elements are matched by the FILE_ID they reference, not by name.
                        foreach (CII_EL_TBL isoElTBL in sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID))
                        {
                            isoElTBL.EL_REF_AREA = sPDF.LINE_AREA.Replace("N/A", "_");
                            isoElTBL.EL_REF_PIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                            isoElTBL.EL_REF_LINENO = sPDF.LINE_NO;
                        }
                    }
                    else if (sPDF.LINE_NOs.Count > 1)
                    {
                        if (IsUpdateElementswithMulitpleLineNos)
                        {
                            foreach (LOADS_TBL loads_TBL in (sReport.LOADS_TBLs).Where(r => r.ISONAME == sPDF.Name_sPDF2))
                            {
                                loads_TBL.LINEAREA = sPDF.LINE_AREA.Replace("N/A", "_");
                                loads_TBL.LINEPIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                                loads_TBL.LINENO = sPDF.LINE_NO;
                            }

                            foreach (CII_EL_TBL isoElTBL in sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID))
                            {
                                isoElTBL.EL_REF_AREA = sPDF.LINE_AREA.Replace("N/A", "_");
                                isoElTBL.EL_REF_PIPESPEC = sPDF.LINE_CLASS.Replace("N/A", "_");
                                isoElTBL.EL_REF_LINENO = sPDF.LINE_NO;
                            }
                        }
                    }
                }

                // Rebuilds the report through the menu handler, passing null event args.
                MnuShowReport_Click(sender, null);

                // Clearing ItemsSource first makes the list rebind to EL_3DMs even if the
                // collection instance is unchanged.
                this.lstEL.ItemsSource = null;
                this.lstEL.ItemsSource = sReport.EL_3DMs;

                this.lstsPDFs.Items.Refresh();

                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();

                // Re-runs the selection handler with null arguments so the views showing the
                // selected sPDF pick up the new values.
                LstsPDFs_SelectionChanged(null, null);
            }

            frmLINEIDTabularEdit = null;

        }
    }
}

using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace S_Report
{
    /// <summary>
    /// Members of the main window that its pieces call: the sPDF list state, the folder watchers,
    /// the list and context-menu handlers and the column widths.
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Project name written into saved sPDFs: the Project Spec DB's when it is used, otherwise
        /// the name of the configuration in use (as the sPDF creator and the line ID dialog take it).
        /// </summary>
        private string JOBNO
        {
            get
            {
                if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null && prjSpecDB_SReport.IsSPECDBAvailable)
                    return prjSpecDB_SReport.PRJ_NAME;
                return config_SReport.CUSTOMCONFIG;
            }
        }

        /// <summary>
        /// Window title: program version, the loaded C2 report and the configuration in use.
        /// </summary>
        public void UpdateTitle()
        {
            string title = "S-Report " + SReport.ThisVer;
            if (sReport != null && !string.IsNullOrEmpty(sReport.JOBNAME)) title += " [" + sReport.JOBNAME + "]";
            if (config_SReport != null && config_SReport.CUSTOMCONFIG != "" && config_SReport.CUSTOMCONFIG != "[DEFAULT]") title += " [Config: " + config_SReport.CUSTOMCONFIG + "]";
            Title = title;
        }

        #region sPDF list state
        /// <summary>
        /// Drops the loaded sPDFs and everything shown for them, after an open that could not go on.
        /// </summary>
        private void ResetsPDFValues()
        {
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();

            sPDFs.Clear();
            if (sReport != null) sReport.REF_FILES_TBLs.Clear();
            PresPDF = null;
            IssPDFChanged = false;

            lstsPDFs.ItemsSource = null;
            lstsPDFs.ItemsSource = sPDFs;
            cmbsPDF.Items.Clear();
            imgPDF.Source = null;
            txtsPDF_FULL_LINE_NO.Text = "";
            cmdUpdateDesignData.IsEnabled = false;
            chkLayoutChanged.IsEnabled = false;
            chkSupportChanged.IsEnabled = false;

            mnuAppendsPDFs.IsEnabled = false;
            mnuResetsPDFMatchingwithSReport.IsEnabled = false;
            mnuCoordiatesShift.IsEnabled = false;
            cmforlstsPDFs_Append.IsEnabled = false;
            cmforlstsPDFs_RemovefromList.IsEnabled = false;
            cmforlstsPDFs_Clear_Reference.IsEnabled = false;
            cmforlstsPDFs_EditsPDF.IsEnabled = false;
            cmforlstsPDFs_EditsPDFAll.IsEnabled = false;

            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.lstsPDFs.ItemsSource = null;
                frmSReportPlotView.cmbsPDF.Items.Clear();
                frmSReportPlotView.cmbsPDF2.Items.Clear();
            }
            lblStatus.Content = "";
        }

        /// <summary>
        /// Closes the current C2 report and sPDFs before a new task starts.
        /// </summary>
        private void ResetforNewTask()
        {
            ResetsPDFValues();

            sReport = new SReport(NorthDir);
            AssingConfigs(sReport, config_SReport);
            if (C2SpreadsheetReport != null)
            {
                C2SpreadsheetReport.Close();
                C2SpreadsheetReport = null;
            }

            grdLoads.ItemsSource = null;
            grdLoads.Columns.Clear();
            lstEL.ItemsSource = null;
            lstChanges.ItemsSource = null;

            mnuShowReport.IsEnabled = false;
            mnuExportLoadTable.IsEnabled = false;
            mnuShowPlot.IsEnabled = false;
            mnuCreateSystemsPDF.IsEnabled = false;

            if (frmSReportPlotView != null)
            {
                frmSReportPlotView.sReport = sReport;
                frmSReportPlotView.Visibility = Visibility.Hidden;
            }
            UpdateTitle();
        }

        /// <summary>
        /// Asks before going on when sPDFs hold changes that are not saved; true when there are
        /// none or the user goes on without saving them.
        /// </summary>
        private bool IsContiueAfterCheckifUnSavedsPDFs()
        {
            var unsaved = sPDFs.Where(r => r.IsTobeUpdated).Select(r => r.Name_sPDF2).OrderBy(r => r).ToList();
            if (unsaved.Count == 0) return true;

            string msg = "Following sPDFs have changes which are not saved.";
            msg += "\r\nDo you want to continue without saving them?";
            msg += "\r\n\r\n" + string.Join("\r\n", unsaved);
            return MessageBox.Show(msg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }

        /// <summary>
        /// Ties the C2 elements to the sPDFs (EL_REF_FID). An sPDF of this stress job (StressFileID
        /// == JOBNAME2) whose own C2 data already holds an element keeps it (without isKeepMatches
        /// only the sPDFs without a 3D ISO do); the
        /// others are matched per 3D ISO, by the coordinates of both element ends against the ISO
        /// model's nodes.
        /// </summary>
        public void UpdateSReportFILE_ID(bool isKeepMatches, bool isRefreshLists)
        {
            List<int> matchedEL_IDs = new List<int>();
            var isoFileIDs = sPDFs.Where(r => r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count > 0).Select(r => r.FILE_ID).ToList();
            if (!isKeepMatches)
            {
                // Matches of the sPDFs with a 3D ISO are dropped first and made again from it below.
                foreach (var el in sReport.CII_EL_TBLs.Where(r => isoFileIDs.Contains(r.EL_REF_FID))) el.EL_REF_FID = -1;
            }
            foreach (SPDF s in sPDFs.Where(r => r.FILE_ID >= 0 && r.sReport != null && r.StressFileID == sReport.JOBNAME2 && r.sReport.CII_EL_TBLs.Count > 0 && (isKeepMatches || !isoFileIDs.Contains(r.FILE_ID))))
            {
                var pairs = new HashSet<Tuple<int, int>>(s.sReport.CII_EL_TBLs.Select(r => Tuple.Create(r.EL_FROM, r.EL_TO)));
                foreach (var el in sReport.CII_EL_TBLs.Where(r => pairs.Contains(Tuple.Create(r.EL_FROM, r.EL_TO))))
                {
                    el.EL_REF_FID = s.FILE_ID;
                    matchedEL_IDs.Add(el.EL_ID);
                }
            }

            foreach (SPDF s in sPDFs.Where(r => r.FILE_ID >= 0 && r.sGenM != null && r.sGenM.CII_COOR_TBLs.Count > 0))
            {
                double tol = Math.Max(1.0, s.sGenM.CII_EL_TBLs.Count > 0 ? s.sGenM.CII_EL_TBLs.Max(r => r.EL_OD) / 2 : 1.0);
                var isoPoints = s.sGenM.CII_COOR_TBLs;
                Func<CII_COOR_TBL, bool> onIso = c => isoPoints.Any(p => Math.Abs(p.COOR_X - c.COOR_X) <= tol && Math.Abs(p.COOR_Y - c.COOR_Y) <= tol && Math.Abs(p.COOR_Z - c.COOR_Z) <= tol);
                var nodesOnIso = new HashSet<int>(sReport.CII_COOR_TBLs.Where(onIso).Select(c => c.COOR_NODE));
                foreach (var el in sReport.CII_EL_TBLs.Where(r => !matchedEL_IDs.Contains(r.EL_ID) && nodesOnIso.Contains(r.EL_FROM) && nodesOnIso.Contains(r.EL_TO)))
                {
                    el.EL_REF_FID = s.FILE_ID;
                }
            }

            CII_COOR_TBL.Update_COOR_FID(sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs);
            SPDF.UpdateIsMatchwithSReport(sPDFs, sReport.CII_EL_TBLs, sReport.JOBNAME);
            UpdateMinNodeforsPDFs(sPDFs);

            if (isRefreshLists)
            {
                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            }
        }

        /// <summary>
        /// Each sPDF's lowest node among the C2 elements tied to it (-1 when none is).
        /// </summary>
        private void UpdateMinNodeforsPDFs(List<SPDF> _sPDFs)
        {
            foreach (SPDF s in _sPDFs.Where(r => r.FILE_ID >= 0))
            {
                s.MinNodeNo = CII_EL_TBL.GetMinNodeNo(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == s.FILE_ID).ToList());
            }
        }

        /// <summary>
        /// Gives each nozzle the sPDF and line of the element that ends at its node.
        /// </summary>
        public void UpdateL_NOZZLES_TBLs()
        {
            if (sReport == null) return;
            foreach (L_NOZZLES_TBL nozzle in sReport.L_NOZZLES_TBLs)
            {
                var el = sReport.CII_EL_TBLs.FirstOrDefault(r => (r.EL_FROM == nozzle.NODE || r.EL_TO == nozzle.NODE) && r.EL_REF_FID >= 0);
                if (el == null)
                {
                    nozzle.NOZ_FID = -1;
                    continue;
                }
                nozzle.NOZ_FID = el.EL_REF_FID;
                nozzle.STRESSFILE = sReport.JOBNAME;
                SPDF s = sPDFs.FirstOrDefault(r => r.FILE_ID == el.EL_REF_FID);
                if (s != null)
                {
                    nozzle.LINENO = s.LINE_NO;
                    nozzle.LINEAREA = s.LINE_AREA;
                    nozzle.LINECLASS = s.LINE_CLASS;
                }
            }
        }

        /// <summary>
        /// Fills the support mapping rules and user restraints of the project from the S-Gen user
        /// database, when it is used and can be opened; otherwise both lists are left empty.
        /// </summary>
        private void CreateSupportMappingTableperSGenUserDB(bool isUseSGenUserDB)
        {
            REST_MAPP_TBLs.Clear();
            USER_REST_TBLs.Clear();
            if (!isUseSGenUserDB) return;
            OleDbConnection db = SGenUserDB;
            if (db == null) return;

            string jobNo = sPDFs.Where(r => !string.IsNullOrEmpty(r.PRJ_NAME)).GroupBy(r => r.PRJ_NAME).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).FirstOrDefault() ?? JOBNO;
            try
            {
                REST_MAPP_TBL.Support_Mapping_Table_Project_Retrieve(db, jobNo, REST_MAPP_TBLs);
                USER_REST_TBL.Support_User_Table_Project_Retrieve(db, jobNo, USER_REST_TBLs);
            }
            catch (OleDbException ex)
            {
                REST_MAPP_TBLs.Clear();
                USER_REST_TBLs.Clear();
                lblStatus.Content = "S-Gen user DB could not be read: " + ex.Message;
            }
        }
        #endregion

        #region Folder watchers
        /// <summary>
        /// Watches the sPDF folder; an sPDF of the list saved by another program (a PDF editor) is
        /// stamped and shown as changed.
        /// </summary>
        private void Watcher_sPDF_Start(string path)
        {
            if (Watcher_sPDF != null) Watcher_sPDF_Dispose();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;

            Watcher_sPDF = new FileSystemWatcher(path)
            {
                Filter = "*.sPDF",
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName
            };
            Watcher_sPDF.Changed += Watcher_sPDF_Changed;
            Watcher_sPDF.Created += Watcher_sPDF_Changed;
            Watcher_sPDF.EnableRaisingEvents = true;
        }

        private void Watcher_sPDF_Dispose()
        {
            if (Watcher_sPDF == null) return;
            Watcher_sPDF.EnableRaisingEvents = false;
            Watcher_sPDF.Changed -= Watcher_sPDF_Changed;
            Watcher_sPDF.Created -= Watcher_sPDF_Changed;
            Watcher_sPDF.Dispose();
            Watcher_sPDF = null;
        }

        private void Watcher_sPDF_Changed(object sender, FileSystemEventArgs e)
        {
            // Raised on a pool thread: the list belongs to the window's thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SPDF s = sPDFs.FirstOrDefault(r => string.Equals(r.Path_sPDF, e.FullPath, StringComparison.OrdinalIgnoreCase));
                if (s == null || !File.Exists(e.FullPath)) return;
                DateTime written = File.GetLastWriteTime(e.FullPath);
                if (written <= s.Date_Watcher) return;
                s.Date_Watcher = written;
                IssPDFChanged = true;
                lblStatus.Content = "[" + s.Name_sPDF2 + "] has been changed outside S-Report.";
                lstsPDFs.Items.Refresh();
                if (frmSReportPlotView != null) frmSReportPlotView.lstsPDFs.Items.Refresh();
            }));
        }

        /// <summary>
        /// Watches the C2 ISO (drawing) folder and keeps the names of the files written there,
        /// so drawings still open elsewhere can be named before they are replaced.
        /// </summary>
        private void Watcher_C2ISO_Start(string path)
        {
            if (Watcher_C2ISO != null) Watcher_C2ISO_Dispose();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return;

            Watcher_C2ISO = new FileSystemWatcher(path)
            {
                Filter = "*.*",
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName
            };
            Watcher_C2ISO.Changed += Watcher_C2ISO_Changed;
            Watcher_C2ISO.Created += Watcher_C2ISO_Changed;
            Watcher_C2ISO.EnableRaisingEvents = true;
        }

        private void Watcher_C2ISO_Dispose()
        {
            if (Watcher_C2ISO == null) return;
            Watcher_C2ISO.EnableRaisingEvents = false;
            Watcher_C2ISO.Changed -= Watcher_C2ISO_Changed;
            Watcher_C2ISO.Created -= Watcher_C2ISO_Changed;
            Watcher_C2ISO.Dispose();
            Watcher_C2ISO = null;
            lock (watchedFiles) watchedFiles.Clear();
        }

        private void Watcher_C2ISO_Changed(object sender, FileSystemEventArgs e)
        {
            lock (watchedFiles)
            {
                if (!watchedFiles.Contains(e.FullPath, StringComparer.OrdinalIgnoreCase)) watchedFiles.Add(e.FullPath);
            }
        }

        /// <summary>
        /// Warns and returns true when a DXF drawing of the selected sPDFs in the C2 ISO folder is
        /// open in another program, since the C2 ISO creation replaces those files.
        /// </summary>
        private bool IsShowWarningforOpend_dxf(List<int> sPDFIDs)
        {
            if (!Directory.Exists(config_SReport.DFOLDER_DWG)) return false;
            var names = sPDFs.Where(r => sPDFIDs.Contains(r.FILE_ID)).Select(r => r.Name_sPDF2.ToUpper()).ToList();
            var opened = Directory.GetFiles(config_SReport.DFOLDER_DWG, "*.dxf")
                .Where(f => names.Any(n => Path.GetFileNameWithoutExtension(f).ToUpper().Contains(n)))
                .Where(f => MyFunctions.IsFileExistsAndInUsebyOther(f))
                .Select(f => Path.GetFileName(f)).OrderBy(f => f).ToList();
            if (opened.Count == 0) return false;

            string msg = "Please close following drawing(s) and try again.\r\n" + string.Join("\r\n", opened);
            MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }
        #endregion

        #region Column widths
        /// <summary>
        /// Lets the sPDF name columns fit their text again; a width already NaN is first set to 0
        /// so that setting NaN measures the column anew.
        /// </summary>
        public void AdjustColumnWidthforsPDFName()
        {
            var views = new List<GridView>() { lstsPDFs.View as GridView };
            if (frmSReportPlotView != null) views.Add(frmSReportPlotView.gvsPDF);
            foreach (GridView gv in views.Where(v => v != null && v.Columns.Count > 1))
            {
                GridViewColumn col = gv.Columns[1];
                if (double.IsNaN(col.Width)) col.Width = 0;
                col.Width = double.NaN;
            }
        }

        /// <summary>
        /// Fits the element list columns to their text; the area column stays hidden unless the
        /// area is used as a key.
        /// </summary>
        private void UpdateElementListColumnWidth()
        {
            for (int i = 0; i < gvEL.Columns.Count; i++)
            {
                GridViewColumn col = gvEL.Columns[i];
                if (i == 3 && !config_SReport.CHKAREAUSED.ToBool())
                {
                    col.Width = 0;
                    continue;
                }
                if (double.IsNaN(col.Width)) col.Width = 0;
                col.Width = double.NaN;
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Opens the sPDF list column of the plot window (width from COLWIDTH_LIST2).
        /// </summary>
        public void ShowsPDFListforPlotWindow()
        {
            if (frmSReportPlotView == null) return;
            double width = config_SReport.COLWIDTH_LIST2.ToDouble();
            if (width <= 0) width = 150;
            frmSReportPlotView.grdDivide1.ColumnDefinitions[0].Width = new GridLength(width);
            frmSReportPlotView.grdDivide1.ColumnDefinitions[1].Width = new GridLength(5);
        }
        #endregion
    }
}

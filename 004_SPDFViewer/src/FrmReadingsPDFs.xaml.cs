/*
 * Loads sPDF records in a background worker and keeps a folder's OLD and NEW subfolders in step
 * with a shared database, showing progress in the window title and progress bar. There are two
 * modes. In the first, a plain file list is parsed into SPDF objects. In the second, a folder is
 * given: the database is locked and read, the results decide which files move to OLD, NEW or
 * NEW/Archive, and then sPDFUpdatePerDB runs. Loading either starts the worker at once or waits on
 * a one-second timer while another user is updating the database. When the worker finishes,
 * records still holding the corner box (-100,-100,-100)-(100,100,100) get their box recomputed in
 * two asynchronous passes, renamed files are listed to the user, and the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Data.SQLite;
using System.Diagnostics;
using System.Windows.Threading;

using System.Threading;
using RalleTro.Extensions;
using RalleTro;
using RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmReadingsPDFs.xaml
    /// </summary>
    public partial class FrmReadingsPDFs : Window
    {
        /// <summary>
        /// Empty means file-list mode, where the worker parses path_files and never touches
        /// sPDFListDB; any other value selects database mode.
        /// </summary>
        private string path_folder = "";
        private string computerName;
        /// <summary>
        /// Shared by reference with the caller. In file-list mode it is cleared and refilled; in
        /// database mode it feeds the pending seed list and sPDFUpdatePerDB.
        /// </summary>
        private List<SPDF> sPDFs;
        private List<SPDF_PENDING> sPDFs_Pending;
        /// <summary>
        /// Receives files that fail to parse, appended after any entries the caller already put
        /// there.
        /// </summary>
        private List<SPDF> sPDFs_Corrupted;
        private List<SPDF> sPDFs_FRP = new List<SPDF>();
        private List<string> path_files;
        /// <summary>
        /// Set just before each worker run, and the progress handler measures elapsed time from it.
        /// It is static, so all instances of the window share it.
        /// </summary>
        private static DateTime startTime;

        /// <summary>
        /// Runs bworker_DoWork off the UI thread; its ProgressChanged and RunWorkerCompleted
        /// handlers update the window on the UI thread.
        /// </summary>
        BackgroundWorker bworker = new BackgroundWorker();
        public SPDFListDB sPDFListDB;
        /// <summary>
        /// Polls the database status once a second while another user holds the database.
        /// </summary>
        DispatcherTimer timerforDBStatusCheck;
        public bool IsForcedNewDB = false;
        /// <summary>
        /// Set by the pending-update constructor; it switches the worker from reading the whole
        /// database to handling only pending records.
        /// </summary>
        public bool IsForUpdateofPendingsPDFs { get; set; } = false;
        /// <summary>
        /// In pending mode, chooses ReadsPDFs_Ensuring over ReadsPDFs_Pending.
        /// </summary>
        public bool IsForEnsureofPendingsPDFs = false;

        /// <summary>
        /// Holds the message set when sPDFUpdatePerDB reports failure; it is public, and this class
        /// never displays it.
        /// </summary>
        public string ErrMessage = "";
        public string NORTHDIR = "-X";
        public Unit_Ls UNIT_L = Unit_Ls.mm;
        /// <summary>
        /// Cancelled by the stop button and passed to ReadsPDFsAll, so a full database read can be
        /// interrupted together with the worker.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Passed through unchanged to sPDFUpdatePerDB.
        /// </summary>
        private bool IsforDeletionOnly { get; set; } = false;
        /// <summary>
        /// Names whose earlier copy in OLD was renamed with a timestamp; they are listed to the
        /// user when the worker completes.
        /// </summary>
        List<string> reNamedFilesforOld = new List<string>();
        List<string> reNamedFilesforNew = new List<string>();

        /// <summary>
        /// File-list mode: path_folder stays empty and sPDFListDB stays null, so the worker parses
        /// each given path.
        /// </summary>
        public FrmReadingsPDFs(string _northDir, Unit_Ls _unit_L, List<SPDF> _sPDFs, List<SPDF> _sPDFs_Corrupted, List<string> _path_files)
        {
            InitializeComponent();
            NORTHDIR = _northDir;
            UNIT_L = _unit_L;
            sPDFs = _sPDFs;
            sPDFs_Corrupted = _sPDFs_Corrupted;
            path_files = _path_files;
            frmReadingsPDFs();
        }
        /// <summary>
        /// Database mode for a whole folder. The folder's *.sPDF files are listed at construction,
        /// and Directory.GetFiles throws if the folder does not exist.
        /// </summary>
        public FrmReadingsPDFs(string _northDir, Unit_Ls _unit_L, List<SPDF> _sPDFs, List<SPDF> _sPDFs_Corrupted, string _path_folder, SPDFListDB _sPDFListDB, string _computerName)
        {
            InitializeComponent();
            NORTHDIR = _northDir;
            UNIT_L = _unit_L;
            sPDFs = _sPDFs;
            sPDFs_Corrupted = _sPDFs_Corrupted;
            path_folder = _path_folder;
            computerName = _computerName;
            path_files = Directory.GetFiles(path_folder, "*.sPDF").ToList();
            sPDFListDB = _sPDFListDB;
            frmReadingsPDFs();
        }
        /// <summary>
        /// Pending-update mode: the folder comes from the database object. The worker seeds its
        /// list from latest, stressed records before adding pending ones.
        /// </summary>
        public FrmReadingsPDFs(string _northDir, Unit_Ls _unit_L, List<SPDF> _sPDFs, List<SPDF> _sPDFs_Corrupted, List<SPDF_PENDING> _sPDFs_Pending, SPDFListDB _sPDFListDB, string _computerName, bool isforDeletionOnly)
        {
            InitializeComponent();
            IsforDeletionOnly = isforDeletionOnly;
            NORTHDIR = _northDir;
            UNIT_L = _unit_L;
            IsForUpdateofPendingsPDFs = true;
            sPDFs = _sPDFs;
            sPDFs_Corrupted = _sPDFs_Corrupted;
            sPDFs_Pending = _sPDFs_Pending;
            path_folder = _sPDFListDB.DBFolderPath;
            computerName = _computerName;
            sPDFListDB = _sPDFListDB;
            frmReadingsPDFs();
        }

        /// <summary>
        /// Wires the worker and the status timer. Each constructor calls this exactly once; a
        /// second call would attach every handler again and run each event twice.
        /// </summary>
        public void frmReadingsPDFs()
        {
            bworker.WorkerReportsProgress = true;
            bworker.WorkerSupportsCancellation = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;

            timerforDBStatusCheck = new DispatcherTimer();
            // The timer starts only from Window_Loaded when the database is busy, and it stops
            // itself in its tick handler.
            timerforDBStatusCheck.Interval = TimeSpan.FromSeconds(1);
            timerforDBStatusCheck.Tick += timerforDBStatusCheck_Tick;

        }

        /// <summary>
        /// Chooses between starting the worker now and waiting for another user's update to finish.
        /// A null sPDFListDB means file-list mode, which always starts at once.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            sPDFs_FRP = new List<SPDF>();
            if (sPDFListDB != null)
            {
                // The status must be refreshed before it is read, because it reflects the shared
                // database rather than this instance.
                sPDFListDB.RefreshDBStatus();
                if (sPDFListDB.DBStatus == DBStatuses.BeingUpdatedbyOther)
                {
                    // No percentage is known while waiting, so the bar animates until the timer
                    // tick starts the worker.
                    pbProgress.IsIndeterminate = true;
                    timerforDBStatusCheck.Start();

                }
                else
                {
                    // A forced new database deletes the existing file before the worker runs.
                    if (IsForcedNewDB)
                    {
                        if (File.Exists(sPDFListDB.DBFilePath))
                        {
                            sPDFListDB.CloseDB();

                            string _dbFilePath = sPDFListDB.DBFilePath;

                            SQLiteConnection dbConnection = new SQLiteConnection("Data Source=" + _dbFilePath + ";Version=3;");

                            dbConnection.Close();
                            // Forcing a collection and running pending finalizers lets
                            // unreferenced SQLite connection objects release their hold on the
                            // file. Without this, File.Delete can fail because the file is still
                            // open.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();

                            File.Delete(sPDFListDB.DBFilePath);
                            sPDFListDB.DBFolderPath = sPDFListDB.DBFolderPath;
                        }
                    }

                    pbProgress.IsIndeterminate = false;
                    // Elapsed time shown in the title counts from here.
                    startTime = DateTime.Now;
                    bworker.RunWorkerAsync();
                }
            }
            else
            {
                pbProgress.IsIndeterminate = false;
                startTime = DateTime.Now;
                bworker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on a worker thread, so it touches no controls and reports only through
        /// ReportProgress. Progress values 0–100 belong to the file-reading phase and values above
        /// 100 to the sorting phase; the handler maps both back onto the bar.
        /// </summary>
        private void bworker_DoWork(object sender, DoWorkEventArgs e)
        {
            // ii is shared by the loops below as a running position for progress; in file-list
            // mode it also becomes each FILE_ID.
            int ii = -1;
            int count = 0;
            if (path_folder != "")
            {
                if (sPDFListDB.IsWritePermit)
                {
                    // OLD receives superseded files and NEW receives files not yet stressed; both
                    // are created only when this user has write permission.
                    Directory.CreateDirectory(Path.Combine(path_folder, "OLD"));
                    Directory.CreateDirectory(Path.Combine(path_folder, "NEW"));
                }

                List<SPDF_IMSI> sPDFs_imsi = new List<SPDF_IMSI>();

                // The lock is taken only with write permission, and DB_UnLock releases it after
                // both sorting loops.
                if (sPDFListDB.IsWritePermit) sPDFListDB.DB_Lock();
                // Without a database file nothing can be sorted. Cancelling still lets
                // RunWorkerCompleted run and close the window.
                if (!sPDFListDB.IsDBExits)
                {
                    e.Cancel = true;
                    return;
                }
                sPDFListDB.ConnectDB();

                if (!IsForUpdateofPendingsPDFs)
                {
                    // A full read happens only when the database holds no records; otherwise
                    // sPDFs_imsi stays empty and no files are moved.
                    if (sPDFListDB.RecordsCount_All == 0)
                    {
                        sPDFListDB.ReadsPDFsAll(sender, sPDFs_imsi, sPDFs_Corrupted, cts);
                    }
                }
                else
                {
                    // Seeds the list with records that are already latest and stressed, so the
                    // pending reader works against the current state.
                    foreach (SPDF sPDF in sPDFs.Where(r => r.IsLatest && r.IsStressed))
                    {
                        sPDFs_imsi.Add(new SPDF_IMSI
                        {
                            Name_sPDF = sPDF.Name_sPDF,
                            IsLatest = sPDF.IsLatest,
                            IsStressed = sPDF.IsStressed,
                            Leveli = sPDF.LEVEL.ToInt32(),
                            Date_sPDF = sPDF.Date_sPDF,
                            Date_File = sPDF.Date_File,
                            IsVisualCheck = sPDF.IsVisulCheck
                        });
                    }

                    if (IsForEnsureofPendingsPDFs)
                    {
                        sPDFListDB.ReadsPDFs_Ensuring(sPDFs_Pending, sender, sPDFs_imsi);
                    }
                    else
                    {
                        sPDFListDB.ReadsPDFs_Pending(sPDFs_Pending, sender, sPDFs_imsi);
                    }
                }

                // The query is deferred: Count() evaluates it and the foreach evaluates it again,
                // both after the readers above have filled sPDFs_imsi.
                var _removedSPDFs = from r in sPDFs_imsi where r != null && r.IsLatest == false select new { Name_sPDF = r.Name_sPDF };
                List<string> tobeDeleted = new List<string>();

                count = _removedSPDFs.Count();
                reNamedFilesforOld.Clear();
                foreach (var item1 in _removedSPDFs)
                {
                    ii++;
                    // The sorting phase is offset by 100. With 20 entries, the fourth one (ii = 3)
                    // gives 100 + 100 * 4 / 20 = 120, which the handler shows as 20%. Only
                    // multiples of 5 are sent, which limits UI updates.
                    int progress = 100 + 100 * (ii + 1) / count;

                    if (progress % 5 == 0) (sender as BackgroundWorker).ReportProgress(progress);

                    //Move Old File to Old folder
                    string filePath = Path.Combine(sPDFListDB.DBFolderPath, item1.Name_sPDF);
                    if (File.Exists(filePath))
                    {
                        string _filepath1 = Path.Combine(sPDFListDB.DBFolderPath, "OLD", item1.Name_sPDF);
                        // If an older copy with the same name is already in OLD, it is first
                        // renamed with a timestamp so the move below does not collide. The name is
                        // kept for the completion message.
                        if (File.Exists(_filepath1))
                        {
                            try
                            {
                                this.reNamedFilesforOld.Add(item1.Name_sPDF);
                                string _filepath2 = Path.Combine(sPDFListDB.DBFolderPath, "OLD", Path.GetFileNameWithoutExtension(item1.Name_sPDF) + "_" + DateTime.Now.ToString("yyyy-MM-dd HH mm ss") + ".SPDF");
                                File.Move(_filepath1, _filepath2);
                                File.Delete(_filepath1);

                                // The database entry is removed from the latest set only after the
                                // file has moved. If the move fails, that removal is skipped and
                                // the name goes to tobeDeleted.
                                File.Move(filePath, _filepath1);
                                sPDFListDB.RemovefromLatest(item1.Name_sPDF);
                            }
                            catch { tobeDeleted.Add(item1.Name_sPDF); }
                        }
                        else
                        {
                            try
                            {
                                File.Move(filePath, _filepath1);
                                sPDFListDB.RemovefromLatest(item1.Name_sPDF);
                            }
                            catch { tobeDeleted.Add(item1.Name_sPDF); }
                        }
                    }
                }

                // Second pass: files not yet stressed belong in NEW. If NEW already holds a copy,
                // that copy is pushed to NEW/Archive instead.
                var _removedSPDFs1 = from r in sPDFs_imsi where r != null && r.IsStressed == false select new { Name_sPDF = r.Name_sPDF };
                count = _removedSPDFs1.Count();

                string _foldername = "Archive";
                string _batchname = _foldername;
                string _folderPath = Path.Combine(sPDFListDB.DBFolderPath, "NEW", _batchname);
                // The Archive folder is created only when there is something that may go into it.
                if (_removedSPDFs1.Count() > 0)
                {
                    if (!Directory.Exists(_folderPath))
                    {
                        Directory.CreateDirectory(_folderPath);
                    }
                }

                foreach (var item1 in _removedSPDFs1)
                {
                    ii++;
                    int progress = 100 + 100 * (ii + 1) / count;

                    if (progress % 5 == 0) (sender as BackgroundWorker).ReportProgress(progress);

                    string filePath = Path.Combine(sPDFListDB.DBFolderPath, item1.Name_sPDF);

                    if (File.Exists(filePath))
                    {
                        string _filepath1 = Path.Combine(sPDFListDB.DBFolderPath, "NEW", item1.Name_sPDF);
                        if (File.Exists(_filepath1))
                        {
                            string _filepath2 = Path.Combine(_folderPath, item1.Name_sPDF);
                            // A name clash inside Archive is avoided by appending the current time
                            // in yyyy-MM-dd HH mm ss form.
                            if (File.Exists(_filepath2))
                            {
                                _filepath2 = Path.Combine(_folderPath, Path.GetFileNameWithoutExtension(item1.Name_sPDF) + "_" + DateTime.Now.ToString("yyyy-MM-dd HH mm ss") + ".SPDF");
                            }

                            try
                            {
                                // Here only the copy in NEW moves to Archive and is dropped from
                                // the new set; the file in the main folder stays where it is.
                                File.Move(_filepath1, _filepath2);
                                sPDFListDB.RemovefromNew(item1.Name_sPDF);
                            }
                            catch { tobeDeleted.Add(item1.Name_sPDF); }
                        }
                        else
                        {
                            try
                            {
                                // There is no copy in NEW yet, so the main-folder file itself
                                // moves there and is dropped from the stressed set.
                                File.Move(filePath, _filepath1);
                                sPDFListDB.RemovefromStressed(item1.Name_sPDF);
                            }
                            catch { tobeDeleted.Add(item1.Name_sPDF); }
                        }
                    }
                }
                // The database is closed and unlocked before sPDFUpdatePerDB, which works from the
                // sPDFs list.
                sPDFListDB.CloseDB();
                sPDFListDB.DB_UnLock();
                // A false result is treated as an incompatible database layout: the message is
                // stored and the run is marked cancelled. The window still closes through
                // RunWorkerCompleted.
                if (!sPDFListDB.sPDFUpdatePerDB(sPDFs, sender, IsforDeletionOnly))
                {
                    ErrMessage = "Sorry, Database structure has been changed.\r\nPlease Re-Create DB [Main Menu >> Database >> Re-Create DB]";
                    e.Cancel = true;
                }
                else
                {
                    // Honours a stop request from the button that arrived while the update was
                    // running.
                    if (bworker.CancellationPending)
                    {
                        sPDFListDB.CloseDB();
                        sPDFListDB.DB_UnLock();

                        e.Cancel = true;
                    }
                }
            }
            else
            {
                // File-list mode: each path is parsed into a new SPDF in the caller's list.
                ii = -1;
                (sender as BackgroundWorker).ReportProgress(0);

                // The caller's list is emptied and refilled in place, so the caller sees the
                // result without any return value.
                sPDFs.Clear();
                count = path_files.Count;

                // The delimiter is static, so it is set once from the whole list before any file
                // is parsed and then applies to every SPDF.
                SPDF.IdDelimiter = SPDF.GetDelimiterforID(path_files, 90);

                foreach (string item in path_files)
                {
                    string tmpLINE_PID = "";
                    string tmpLINE_FROM = "";
                    string tmpIsLayoutChanged = "false";
                    string tmpIsSupportChanged = "false";
                    string tmpLEVEL = "1";
                    string tmpSTRESSFILE = "";
                    string tmpLINE_TO = "";
                    string tmpLINE_NO5 = "";
                    string tmpNODES_Continued_Str = "";
                    string tmpIsSpring = "false";
                    string tmpIsNozzle = "-1";
                    string tmpISEJoint = "false";
                    // These are the defaults used when the reader leaves a field unchanged; north
                    // direction and length unit fall back to the window's settings.
                    DateTime tmpDate_File = DateTime.Now;
                    DateTime tmpDate_sPDF = DateTime.Now;
                    string tmpCOMPANY = "";
                    string tmpModelName_inP = "";
                    string tmpCompany_inP = "STD";
                    DateTime tmpDesignTime = DateTime.Now;
                    DateTime tmpStressTime = DateTime.Now;
                    string tmpMODULE = "";
                    double tmpX1 = 0;
                    double tmpY1 = 0;
                    double tmpZ1 = 0;
                    double tmpX2 = 0;
                    double tmpY2 = 0;
                    double tmpZ2 = 0;
                    string tmpNorthDir = NORTHDIR;
                    Unit_Ls tmpUnit_L = UNIT_L;
                    string tmpDGN_TEMP = "-";
                    string tmpDGN_PRESS = "-";
                    string tmpIsSystemsPDF = "false";
                    string tmpENG_TAGNOs = "";
                    string tmpUnit_P = "";
                    string tmpUnit_T = "";
                    string tmpUnit_D = "";
                    string tmpPRJ_NAME = "";
                    string tmpOPER_TEMP = "";
                    string tmpINSUL_SPEC = "";
                    string tmpINSUL_THK = "";
                    string tmpIsISOSourceforMultiple = "false";
                    string tmpMinNodeNo = "0";
                    string tmpIsVisulCheck = "false";
                    string tmpOPER_PRESS = "";
                    string tmpLINE_PHASE = "";
                    string tmpLINE_SG = "";


                    try
                    {
                        // All values come back through ref parameters. Any exception sends the
                        // file to sPDFs_Corrupted instead of the main list.
                        SPDF.ReturnKeyPropertiesbyReadingsPDF(item, ref tmpDate_File, ref tmpDate_sPDF, ref tmpLINE_FROM, ref tmpLINE_TO,
                                               ref tmpLINE_PID, ref tmpIsLayoutChanged, ref tmpIsSupportChanged, ref tmpLEVEL, ref tmpSTRESSFILE,
                                               ref tmpNODES_Continued_Str, ref tmpIsSpring, ref tmpIsNozzle, ref tmpISEJoint,
                                               ref tmpCOMPANY, ref tmpModelName_inP, ref tmpCompany_inP, ref tmpDesignTime, ref tmpStressTime,
                                               ref tmpMODULE, ref tmpX1, ref tmpY1, ref tmpZ1, ref tmpX2,
                                               ref tmpNorthDir, ref tmpUnit_L, ref tmpDGN_TEMP, ref tmpDGN_PRESS, ref tmpY2, ref tmpZ2,
                                               ref tmpIsSystemsPDF, ref tmpENG_TAGNOs, ref tmpLINE_NO5, ref tmpUnit_P, ref tmpUnit_T, ref tmpUnit_D,
                                               ref tmpPRJ_NAME, ref tmpOPER_TEMP, ref tmpINSUL_SPEC, ref tmpINSUL_THK,
                                               ref tmpIsISOSourceforMultiple, ref tmpMinNodeNo, ref tmpIsVisulCheck, ref tmpOPER_PRESS, ref tmpLINE_PHASE, ref tmpLINE_SG);
                        // ii advances only for files that parse, so FILE_ID runs 0, 1, 2 and so on
                        // over the good files with no gaps.
                        ii++;
                        sPDFs.Add(new SPDF(item)
                        {
                            FILE_ID = ii,
                            Date_sPDF = tmpDate_sPDF,
                            Date_File = tmpDate_File,
                            Date_Design = tmpDesignTime,
                            Date_Stress = tmpStressTime,
                            STRESSFILE = tmpSTRESSFILE,
                            LINE_NO5 = tmpLINE_NO5,
                            LINE_FROM = tmpLINE_FROM,
                            LINE_TO = tmpLINE_TO,
                            LINE_PID = tmpLINE_PID,
                            IsLayoutChanged = tmpIsLayoutChanged.ToBool(),
                            IsSupportChanged = tmpIsSupportChanged.ToBool(),
                            IsSpring = tmpIsSpring.ToBool(),
                            IsNozzle = tmpIsNozzle.ToBool2(),
                            ISEJoint = tmpISEJoint.ToBool(),
                            IsTobeUpdated = false,
                            IsMatchwithSReport = true,
                            NODES_Continued_Str = tmpNODES_Continued_Str,
                            LEVEL = tmpLEVEL,
                            MODULE = tmpMODULE,
                            VBox = new VBOX(NORTHDIR, tmpX1, tmpY1, tmpZ1, tmpX2, tmpY2, tmpZ2),
                            NorthDir = tmpNorthDir,
                            Unit_L = tmpUnit_L,
                            Unit_P = tmpUnit_P,
                            Unit_T = tmpUnit_T,
                            Unit_D = tmpUnit_D,
                            Company = tmpCompany_inP,
                            DGN_TEMP = tmpDGN_TEMP,
                            DGN_PRESS = tmpDGN_PRESS,
                            IsSystemsPDF = tmpIsSystemsPDF.ToBool(),
                            ENG_TAGNOs = tmpENG_TAGNOs,
                            PRJ_NAME = tmpPRJ_NAME,
                            OPER_TEMP = tmpOPER_TEMP,
                            INSUL_SPEC = tmpINSUL_SPEC,
                            INSUL_THK = tmpINSUL_THK,
                            IsISOSourceforMultiple = tmpIsISOSourceforMultiple.ToBool(),
                            MinNodeNo = tmpMinNodeNo.ToInt32(),
                            IsVisulCheck = tmpIsVisulCheck.ToBool(),
                            OPER_PRESS = tmpOPER_PRESS,
                            LINE_PHASE = tmpLINE_PHASE,
                            LINE_SG = tmpLINE_SG
                        });
                    }
                    catch
                    {
                        // A corrupted entry carries only its path.
                        sPDFs_Corrupted.Add(new SPDF(item));
                    }

                    // Progress counts good files over all files. For example, 18 good files out of
                    // 20 end at 100 * 18 / 20 = 90, before the final report of 100 below.
                    int progress0 = 100 * (ii + 1) / count;
                    if (progress0 % 5 == 0) (sender as BackgroundWorker).ReportProgress(progress0);
                }
                (sender as BackgroundWorker).ReportProgress(100);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Values up to 100 belong to the reading phase; values above 100
        /// belong to the sorting phase and are shifted down by 100 for the bar.
        /// </summary>
        private void bworker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage <= 100)
            {
                Title = "Reading sPDFs... ";
                pbProgress.Value = e.ProgressPercentage;
            }
            else if (e.ProgressPercentage > 100)
            {
                Title = "Sorting sPDFs to lastest & Old...";
                pbProgress.Value = e.ProgressPercentage - 100;
            }

            else if (e.ProgressPercentage > 200)
            {
                Title = "Creating a list for sPDFs...";
                pbProgress.Value = e.ProgressPercentage - 200;
            }


            // Elapsed time is appended to the title; for example, 3725 seconds becomes "1 hours 2
            // min. 5 sec.".
            double elaspedTime = (DateTime.Now - startTime).TotalSeconds;
            TimeSpan elapsedSpan = TimeSpan.FromSeconds(elaspedTime);
            if (elaspedTime > 3600)
            {
                Title = Title + string.Format("({0:D1} hours {1:D1} min. {2:D1} sec. elasped.)", elapsedSpan.Hours, elapsedSpan.Minutes, elapsedSpan.Seconds);
            }
            else if (elaspedTime > 60)
            {
                Title = Title + string.Format("({0:D1} min. {1:D1} sec. elasped.)", elapsedSpan.Minutes, elapsedSpan.Seconds);
            }
            else
            {
                Title = Title + string.Format("({0:D1} sec. elasped.)", elapsedSpan.Seconds);
            }
        }

        /// <summary>
        /// Runs on the UI thread whether the worker finished or was cancelled, and it always ends
        /// by closing the window.
        /// </summary>
        private async void bworker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A Progress<T> created here captures the UI context, so ReportProgress runs on the UI
            // thread even though ReadsPDFBoundary reports from worker threads.
            Progress<ProgressReportModel> progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            // Box recalculation runs after the worker, so it sees the final contents of sPDFs in
            // either mode.
            await ReadsPDFBoundary(sPDFs, progress);

            progress.ProgressChanged -= ReportProgress;

            pbProgress.Value = 0;

            // Only database mode opened a connection, so only that mode closes one.
            if (path_folder != "")
            {
                sPDFListDB.CloseDB();
            }

            if (reNamedFilesforOld.Count() > 0)
            {
                string msg = "Following old files have been renamed with date as suffix.";
                msg = msg + "\r\n" + string.Join("\r\n", reNamedFilesforOld);
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            if (reNamedFilesforNew.Count() > 0)
            {
                string msg = "Following new files have been renamed with date as suffix.";
                msg = msg + "\r\n" + string.Join("\r\n", reNamedFilesforNew);
                MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            Close();
        }
        /// <summary>
        /// Sets the bar value (0–100) reported by the boundary passes.
        /// </summary>
        private void ReportProgress(object sender, ProgressReportModel e)
        {
            pbProgress.Value = e.PercentageComplete;
        }
        /// <summary>
        /// Fills in real bounding boxes for records that still hold the exact corner box
        /// (-100,-100,-100)-(100,100,100). The first pass uses each file's report data for level 3
        /// and above. The second pass uses ISO source data for records the first pass did not
        /// change.
        /// </summary>
        private async Task ReadsPDFBoundary(List<SPDF> _sPDFs, IProgress<ProgressReportModel> progress)
        {
            ProgressReportModel report = new ProgressReportModel();

            await Task.Run(() =>
            {
                // The level is parsed from its string on each evaluation; only records with level
                // 3 or more get report processing.
                var _sReport_WithLimits = from r in _sPDFs where r.VBox.X1 == -100 && r.VBox.Y1 == -100 && r.VBox.Z1 == -100 && r.VBox.X2 == 100 && r.VBox.Y2 == 100 && r.VBox.Z2 == 100 &&
                                          r.LEVEL.ToInt32() >= 3
                                          select r;

                int count = _sReport_WithLimits.Count();
                if (count > 0)
                {
                    int ii = 0;
                    foreach (SPDF _sPDF in _sReport_WithLimits)
                    {
                        string _name_sPDF2 = "";
                        string _readingsPDXml = "";
                        string _sreportPD = "";
                        string _isoGenPD = "";
                        bool _IsC2ISO = false;
                        bool _IsSystemsPDF = false;
                        bool _IsVisulCheck = false;
                        bool _IsISOSourceforMultiple = false;

                        _sPDF.GetAttributsforsPDFViewer(ref _name_sPDF2, ref _readingsPDXml, ref _sreportPD, ref _isoGenPD, ref _IsC2ISO, ref _IsSystemsPDF, ref _IsISOSourceforMultiple);

                        _sPDF.IsC2ISO = _IsC2ISO;
                        _sPDF.IsSystemsPDF = _IsSystemsPDF;
                        _sPDF.IsISOSourceforMultiple = _IsISOSourceforMultiple;

                        if (_sreportPD != "")
                        {
                            _sPDF.sReport = new SReport(_sPDF.NorthDir);
                            // _IsVisulCheck comes back through ref. A report without it downgrades
                            // the record before the record's box is taken from the report.
                            _sPDF.sReport.Process(_sreportPD, _sPDF.Name_sPDF2, _sPDF.FILE_ID, ref _IsVisulCheck, false);
                            _sPDF.sReport.NODES_Continued = _sPDF.NODES_Continued;
                            if (!_IsVisulCheck)
                            {
                                _sPDF.DownGrade();
                            }
                            _sPDF.VBox.Update(_sPDF.sReport.VBox);
                        }
                        ii++;

                        // The report is discarded once its box has been copied, so large report
                        // data is not kept on every record.
                        _sPDF.sReport = null;

                        // This is an integer percentage: with 8 records, the third reports 3 * 100
                        // / 8 = 37.
                        report.PercentageComplete = (ii * 100) / count;
                        progress.Report(report);
                    }
                }
            });
            // This query is evaluated after the first pass, so records whose box was updated there
            // no longer match and are skipped.
            await Task.Run(() =>
            {
                int ii = 0;
                var _sGenMs = from r in _sPDFs where r.VBox.X1 == -100 && r.VBox.Y1 == -100 && r.VBox.Z1 == -100 && r.VBox.X2 == 100 && r.VBox.Y2 == 100 && r.VBox.Z2 == 100 && r.IsWithISOSource 
                                          select r;

                int count = _sGenMs.Count();
                if (count > 0)
                {
                    // Records are processed concurrently, and each touches only its own SPDF. The
                    // shared counter goes through Interlocked.Increment so no count is lost.
                    Parallel.ForEach(_sGenMs, (sPDF) =>
                    {
                        sPDF.sGenM = new RalleTro.S_GenM.SGenM(sPDF.NorthDir)
                        {
                            ISOTYPE = sPDF.ISOTYPE,
                            FILE_ID = sPDF.FILE_ID,
                            ISOSource = sPDF.ISOSource
                        };
                        sPDF.sGenM.Process(sPDF.ORIREST, sPDF.FILE_ID);

                        // The box is updated only when the coordinate table produced rows;
                        // otherwise the corner box remains.
                        if (sPDF.sGenM.CII_COOR_TBLs.Count() > 0)
                        {
                            sPDF.VBox.Update(sPDF.sGenM.VBox);
                        }

                        int done = Interlocked.Increment(ref ii);
                        sPDF.sGenM = null;
                        // The percentage uses the value returned by this thread's increment rather
                        // than a fresh read of ii.
                        report.PercentageComplete = (done * 100) / count;
                        progress.Report(report);
                    });
                }
            });
            // After the awaits, the method resumes on the UI thread, so the bar can be reset
            // directly.
            pbProgress.Value = 0;
        }

        /// <summary>
        /// Ticks once a second while another user holds the database. When that update ends, it
        /// performs the same optional deletion as Window_Loaded and starts the worker.
        /// </summary>
        private void timerforDBStatusCheck_Tick(object sender, EventArgs e)
        {
            sPDFListDB.RefreshDBStatus();
            if (sPDFListDB.DBStatus == DBStatuses.HasBeenUpdated)
            {
                if (IsForcedNewDB)
                {
                    if (File.Exists(sPDFListDB.DBFilePath))
                    {
                        sPDFListDB.CloseDB();

                        File.Delete(sPDFListDB.DBFilePath);
                    }
                }

                pbProgress.IsIndeterminate = false;
                timerforDBStatusCheck.Stop();
                startTime = DateTime.Now;
                bworker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Asks for confirmation, then signals both the worker and the token passed to
        /// ReadsPDFsAll. The window closes from RunWorkerCompleted once the worker stops.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Do you wnat to stop DB update and close this window?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                // CancelAsync only sets CancellationPending; DoWork checks that flag after
                // sPDFUpdatePerDB.
                bworker.CancelAsync();
                cts.Cancel();
            }
        }
    }
}

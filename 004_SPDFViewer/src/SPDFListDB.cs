/*
 * Keeps a per-folder SQLite table of sPDF header values in step with the sPDF files of a working
 * folder and its OLD and NEW subfolders, and rebuilds the in-memory SPDF list from that table.
 * Each row is keyed by the upper-cased file name plus IsLatest and IsStressed, which come from the
 * file's subfolder: OLD clears IsLatest, NEW clears IsStressed. Writers take a lock row in DB_INFO
 * with DB_Lock, fill the table through ReadsPDFsAll or the pending readers, then call DB_UnLock to
 * stamp the update time that RefreshDBStatus and RefreshDataUpdateRequiements check against. Every
 * query goes through Run, which reuses an open connection or opens and closes one for that single
 * call, so calling ConnectDB before a batch keeps one connection for all its statements.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;

namespace SPDFViewer
{
    /// <summary>
    /// The SQLite database of the sPDF list of a working folder (sPDFList.db in that folder). It
    /// holds one record per sPDF in the folder (latest and stressed), in OLD (IsLatest false) and
    /// in NEW (IsStressed false), and one DB_INFO row with the machine that is updating the
    /// database and the time of the last update. It creates its own tables.
    /// </summary>
    public class SPDFListDB
    {
        public const string DBFileName = "sPDFList.db";
        /// <summary>
        /// The table name is joined into the SQL text rather than bound, because SQLite parameters
        /// cannot stand for identifiers.
        /// </summary>
        private const string TableName = "SPDF_LIST";

        /// <summary>
        /// The columns of SPDF_LIST after Name_sPDF, IsLatest and IsStressed, in the order of the
        /// values that SPDF.ReturnKeyPropertiesbyReadingsPDF reads from a file.
        /// </summary>
        private static readonly string[] ValueColumns =
        {
            "Date_File", "Date_sPDF", "LINE_FROM", "LINE_TO", "LINE_PID", "IsLayoutChanged", "IsSupportChanged", "LEVEL",
            "STRESSFILE", "NODES_Continued_Str", "IsSpring", "IsNozzle", "ISEJoint", "DesignedBy", "StressedBy", "Company",
            "Date_Design", "Date_Stress", "MODULE", "EAST1", "EAST2", "NORTH1", "NORTH2", "NorthDir", "Unit_L", "DGN_TEMP",
            "DGN_PRESS", "EL1", "EL2", "IsSystemsPDF", "ENG_TAGNOs", "LINE_NO5", "Unit_P", "Unit_T", "Unit_D", "PRJ_NAME",
            "OPER_TEMP", "INSUL_SPEC", "INSUL_THK", "IsISOSourceforMultiple", "MinNodeNo", "IsVisulCheck", "OPER_PRESS",
            "LINE_PHASE", "LINE_SG"
        };

        /// <summary>
        /// Default north direction handed to the sPDF reader and to every VBOX built in ToSPDF.
        /// </summary>
        private readonly string northDir;
        /// <summary>
        /// Unit given to the reader before each file and used by ToSPDF when a stored Unit_L does
        /// not parse.
        /// </summary>
        private readonly Unit_Ls unit_L;
        /// <summary>
        /// Compared with the LockedBy value in DB_INFO to tell this machine's lock from another
        /// machine's.
        /// </summary>
        private readonly string computerName;
        /// <summary>
        /// Null or open between calls; Run reuses it only while its State is Open.
        /// </summary>
        private SQLiteConnection connection;
        /// <summary>
        /// An empty string means there is no working folder; every path helper checks for it.
        /// </summary>
        private string dbFolderPath = "";

        /// <summary>
        /// Only stores settings; no file is touched until a folder is set and a query runs.
        /// </summary>
        public SPDFListDB(string _northDir, Unit_Ls _unit_L, string _computerName)
        {
            northDir = _northDir;
            unit_L = _unit_L;
            computerName = _computerName;
        }

        #region Folder and status
        /// <summary>
        /// The working folder. Setting it closes any open connection and refreshes DBStatus; an
        /// empty folder means the sPDFs were picked one by one and no database is used.
        /// </summary>
        public string DBFolderPath
        {
            get => dbFolderPath;
            set
            {
                // Closed first because Run reuses any open connection, so one to the previous
                // folder's database would otherwise serve queries for the new folder.
                CloseDB();
                // Null becomes empty so the comparisons with "" elsewhere keep working.
                dbFolderPath = value ?? "";
                // Recomputed at once so DBStatus always describes the folder just set.
                RefreshDBStatus();
            }
        }

        /// <summary>
        /// Empty when no folder is set, which keeps IsDBExits false without touching the disk.
        /// </summary>
        public string DBFilePath => dbFolderPath == "" ? "" : Path.Combine(dbFolderPath, DBFileName);
        public bool IsDBExits => DBFilePath != "" && File.Exists(DBFilePath);
        public bool IsWritePermit { get; set; } = true;
        public DBStatuses DBStatus { get; private set; } = DBStatuses.NotApplicable;

        /// <summary>The database holds fewer or other records than the folders hold sPDF files.</summary>
        public bool IsDBtoBeUpdated { get; private set; } = false;

        /// <summary>The list in memory holds another number of sPDFs than the database.</summary>
        public bool IssPDFstoBeUpdated { get; private set; } = false;

        /// <summary>Leaves the database: the sPDFs in use were not read from a working folder.</summary>
        public void NotUsed()
        {
            // Going through the setter closes any connection and sets DBStatus to NotApplicable.
            DBFolderPath = "";
        }

        public void RefreshDBStatus()
        {
            if (dbFolderPath == "") { DBStatus = DBStatuses.NotApplicable; return; }
            // Checked before any query because Run would open the path, and opening a SQLite file
            // creates it when it is missing.
            if (!IsDBExits) { DBStatus = DBStatuses.NotExists; return; }
            try
            {
                // A missing row or a NULL value both come back as null here and read as empty
                // text, so the database counts as not locked.
                string lockedBy = (ReadInfo("LockedBy") ?? "").ToString();
                // Example: LockedBy equal to this machine with no DateTimeUpdated row means
                // DB_Lock has run on a new file but DB_UnLock never has, which gives
                // BeingCreatedbyMe.
                if (lockedBy == "")
                    DBStatus = DBStatuses.HasBeenUpdated;
                else if (lockedBy != computerName)
                    DBStatus = DBStatuses.BeingUpdatedbyOther;
                else if (ReadInfo("DateTimeUpdated") == null)
                    DBStatus = DBStatuses.BeingCreatedbyMe;
                else
                    DBStatus = DBStatuses.BeingUpdatedbyMe;
            }
            catch
            {
                // Any exception from the two queries ends up as this status instead of leaving the
                // setter of DBFolderPath.
                DBStatus = DBStatuses.UnexpectedError;
            }
        }

        /// <summary>
        /// The time of the last finished update (DB_UnLock); DateTime.MinValue while the database
        /// has none.
        /// </summary>
        public DateTime DateTimeUpdated
        {
            get
            {
                // Checked first so that reading the property never creates a database file.
                if (!IsDBExits) return DateTime.MinValue;
                object ticks = ReadInfo("DateTimeUpdated");
                // DB_UnLock stores the Ticks of DateTime.Now, so this rebuilds that local time
                // with an unspecified Kind.
                return ticks == null ? DateTime.MinValue : new DateTime(Convert.ToInt64(ticks));
            }
        }

        public int RecordsCount_All
        {
            get
            {
                if (!IsDBExits) return 0;
                // Counts every row whatever its flags, which lines it up with the file count over
                // the folder, OLD and NEW together.
                return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + TableName));
            }
        }

        /// <summary>The database holds as many records as the folder, OLD and NEW hold sPDF files.</summary>
        public bool IsRecordCountMatches => IsDBExits && RecordsCount_All == sPDFFilesInFolders().Count();

        /// <summary>
        /// Sets both flags from the disk and the database; with no database file both are cleared.
        /// </summary>
        public void RefreshDataUpdateRequiements(List<SPDF> sPDFs)
        {
            if (!IsDBExits)
            {
                IsDBtoBeUpdated = false;
                IssPDFstoBeUpdated = false;
                return;
            }
            // Read once so every file's write time is compared with the same stamp.
            DateTime updated = DateTimeUpdated;
            // Example: three files and three rows, but one file written after the last DB_UnLock
            // stamp, marks the database as due; with no stamp yet (MinValue) every existing file
            // counts as newer.
            IsDBtoBeUpdated = !IsRecordCountMatches || sPDFFilesInFolders().Any(f => File.GetLastWriteTime(f) > updated);
            // Only the sizes are compared, so a list with the same count but other members is not
            // flagged.
            IssPDFstoBeUpdated = sPDFs.Count != RecordsCount_All;
        }
        #endregion

        #region Connection and lock
        /// <summary>Opens the database, creating the file and its tables when they are missing.</summary>
        public void ConnectDB()
        {
            // Returns early so calls made during a batch share the one open connection.
            if (connection != null && connection.State == System.Data.ConnectionState.Open) return;
            // Opening creates the file when it is missing, which is why the tables are made
            // straight after.
            connection = new SQLiteConnection("Data Source=" + DBFilePath + ";Version=3;");
            connection.Open();
            // CREATE TABLE IF NOT EXISTS makes this step harmless on every open.
            CreateTables(connection);
        }

        public void CloseDB()
        {
            // Safe to call repeatedly; it does nothing once the connection is null.
            if (connection == null) return;
            connection.Close();
            connection.Dispose();
            connection = null;
        }

        /// <summary>Marks the database as being updated by this machine, creating it if needed.</summary>
        public void DB_Lock()
        {
            // Run opens, and if needed creates, the database, so the first lock is also how a new
            // database file comes into being.
            Run(cn => WriteInfo(cn, "LockedBy", computerName));
            // On a new file there is no DateTimeUpdated row yet, so the status becomes
            // BeingCreatedbyMe.
            RefreshDBStatus();
        }

        /// <summary>Releases the lock and stamps the time of this update.</summary>
        public void DB_UnLock()
        {
            // Both writes run inside one work item, so they share the connection Run supplies.
            Run(cn =>
            {
                // LockedBy is set to empty text rather than deleted; RefreshDBStatus reads empty
                // as not locked and reports HasBeenUpdated.
                WriteInfo(cn, "LockedBy", "");
                // Local time in ticks, the same clock that File.GetLastWriteTime uses in
                // RefreshDataUpdateRequiements, so the two compare directly.
                return WriteInfo(cn, "DateTimeUpdated", DateTime.Now.Ticks);
            });
            RefreshDBStatus();
        }
        #endregion

        #region Reading sPDF files into the database
        /// <summary>
        /// Reads every sPDF of the folder, OLD and NEW into the database. Files that cannot be
        /// read go to sPDFs_Corrupted. The folder's files are added to sPDFs_imsi with IsLatest
        /// false for each one that a newer issue of the same ID supersedes.
        /// </summary>
        public void ReadsPDFsAll(object sender, List<SPDF_IMSI> sPDFs_imsi, List<SPDF> sPDFs_Corrupted, CancellationTokenSource cts)
        {
            // Listed once into a list so the total is known for the progress percentage.
            List<string> files = sPDFFilesInFolders().ToList();
            int ii = 0;
            foreach (string file in files)
            {
                // Stops between files; rows already written stay, and the superseded marking below
                // still runs on what was gathered.
                if (cts != null && cts.IsCancellationRequested) break;
                // The subfolder is decided by the exact parent directory: a file in OLD is not
                // latest, one in NEW is not stressed, one directly in the folder is both.
                bool isLatest = !IsInSubFolder(file, "OLD");
                bool isStressed = !IsInSubFolder(file, "NEW");
                Dictionary<string, object> values = ReadValues(file);
                // An unreadable file gets no row; it is only listed in sPDFs_Corrupted.
                if (values == null)
                    sPDFs_Corrupted.Add(new SPDF(file));
                else
                {
                    // The name is upper-cased so the key ignores file name case; an existing row
                    // with the same key is overwritten.
                    WriteRecord(Path.GetFileName(file).ToUpper(), isLatest, isStressed, values);
                    // Only files directly in the folder reach sPDFs_imsi.
                    if (isLatest && isStressed) sPDFs_imsi.Add(ToIMSI(file, values));
                }
                ii++;
                // Integer division, reported only on multiples of five. Example: with 40 files,
                // file 2 gives 5 and file 4 gives 10; with 3 files the values are 33, 66 and 100,
                // and only 100 is reported.
                int progress = 100 * ii / files.Count;
                if (progress % 5 == 0) (sender as BackgroundWorker)?.ReportProgress(progress);
            }
            // Run after the loop so that all issues of one ID are present before the newest is
            // chosen.
            MarkSuperseded(sPDFs_imsi);
        }

        /// <summary>
        /// Brings the changes the folder watchers noticed into the database: a deleted file loses
        /// its record and a new or changed one is read again. The folder's and NEW's files are
        /// added to sPDFs_imsi, and the folder's superseded issues are marked IsLatest false.
        /// </summary>
        public void ReadsPDFs_Pending(List<SPDF_PENDING> sPDFs_Pending, object sender, List<SPDF_IMSI> sPDFs_imsi)
        {
            ReadPendings(sPDFs_Pending, sender, sPDFs_imsi, false);
        }

        /// <summary>As ReadsPDFs_Pending, but a file whose record already has its file time is not read again.</summary>
        public void ReadsPDFs_Ensuring(List<SPDF_PENDING> sPDFs_Pending, object sender, List<SPDF_IMSI> sPDFs_imsi)
        {
            ReadPendings(sPDFs_Pending, sender, sPDFs_imsi, true);
        }

        /// <summary>
        /// Handles each pending change in list order; isChangedOnly skips the re-read when the
        /// stored Date_File already equals the file's whole-second write time.
        /// </summary>
        private void ReadPendings(List<SPDF_PENDING> sPDFs_Pending, object sender, List<SPDF_IMSI> sPDFs_imsi, bool isChangedOnly)
        {
            int ii = 0;
            foreach (SPDF_PENDING pending in sPDFs_Pending)
            {
                ii++;
                string name = pending.Name_sPDF;
                // A file that no longer exists is treated as deleted, whatever ChangeType says.
                if (pending.ChangeType == ChangeTypes.Deleted || !File.Exists(pending.Path_sPDF))
                {
                    // Only the row of the same folder goes; rows of the same name in the other
                    // folders stay.
                    Execute("DELETE FROM " + TableName + " WHERE Name_sPDF=@Name AND IsLatest=@IsLatest AND IsStressed=@IsStressed",
                        ("@Name", name), ("@IsLatest", pending.IsLatest), ("@IsStressed", pending.IsStressed));
                }
                else
                {
                    // Null when there is no row yet, which forces a read below.
                    object dateFile = Scalar("SELECT Date_File FROM " + TableName + " WHERE Name_sPDF=@Name AND IsLatest=@IsLatest AND IsStressed=@IsStressed",
                        ("@Name", name), ("@IsLatest", pending.IsLatest), ("@IsStressed", pending.IsStressed));
                    Dictionary<string, object> values = null;
                    // Example: a file written at 10:15:30.7 gives FileTime 10:15:30; only a row
                    // holding exactly those ticks is skipped when isChangedOnly is true.
                    if (!(isChangedOnly && dateFile != null && Convert.ToInt64(dateFile) == FileTime(pending.Path_sPDF).Ticks))
                    {
                        values = ReadValues(pending.Path_sPDF);
                        // An unreadable file keeps any row it already had and is not reported as
                        // corrupted here.
                        if (values != null) WriteRecord(name, pending.IsLatest, pending.IsStressed, values);
                    }
                    // Entries from the folder and from NEW both qualify, but only when the list
                    // has none yet with the same name and stressed flag, so repeated pendings for
                    // one file add it once.
                    if (pending.IsLatest && sPDFs_imsi.All(r => r.Name_sPDF != name || r.IsStressed != pending.IsStressed))
                    {
                        // Read here only when the record step above skipped reading.
                        if (values == null) values = ReadValues(pending.Path_sPDF);
                        if (values != null)
                        {
                            SPDF_IMSI imsi = ToIMSI(pending.Path_sPDF, values);
                            // ToIMSI always sets IsStressed true, so it is corrected here for
                            // files in NEW.
                            imsi.IsStressed = pending.IsStressed;
                            sPDFs_imsi.Add(imsi);
                        }
                    }
                }
                // Same truncating percentage as in ReadsPDFsAll, reported on multiples of five.
                int progress = 100 * ii / sPDFs_Pending.Count;
                if (progress % 5 == 0) (sender as BackgroundWorker)?.ReportProgress(progress);
            }
            // MarkSuperseded looks only at stressed entries, so entries from NEW keep IsLatest
            // true.
            MarkSuperseded(sPDFs_imsi);
        }

        /// <summary>
        /// Among the folder's latest stressed entries, only the newest issue (Date_sPDF) of each ID
        /// stays latest.
        /// </summary>
        private static void MarkSuperseded(List<SPDF_IMSI> sPDFs_imsi)
        {
            // ToList fixes the groups before any IsLatest is changed; entries already not latest
            // fall outside the filter and are never set back to true.
            foreach (var gr in sPDFs_imsi.Where(r => r != null && r.IsLatest && r.IsStressed).GroupBy(r => r.Name_sPDFID).ToList())
            {
                // Example: one ID with issues dated day 1, day 5 and day 3 keeps day 5 latest and
                // marks the other two false; on equal dates the earlier entry in the list stays
                // latest, since the ordering is stable.
                foreach (SPDF_IMSI older in gr.OrderByDescending(r => r.Date_sPDF).Skip(1))
                    older.IsLatest = false;
            }
        }

        /// <summary>The folder's file has been moved to OLD.</summary>
        public void RemovefromLatest(string name_sPDF)
        {
            // The existing OLD row is removed first so the UPDATE below cannot collide with it on
            // the primary key.
            Execute("DELETE FROM " + TableName + " WHERE Name_sPDF=@Name AND IsLatest=0", ("@Name", name_sPDF));
            // The row is moved by changing its flag instead of reading the file again.
            Execute("UPDATE " + TableName + " SET IsLatest=0 WHERE Name_sPDF=@Name AND IsLatest=1 AND IsStressed=1", ("@Name", name_sPDF));
        }

        /// <summary>The folder's file has been moved to NEW.</summary>
        public void RemovefromStressed(string name_sPDF)
        {
            // Same order as RemovefromLatest: clear the NEW row first, then move the folder's row
            // to IsStressed 0.
            Execute("DELETE FROM " + TableName + " WHERE Name_sPDF=@Name AND IsStressed=0", ("@Name", name_sPDF));
            Execute("UPDATE " + TableName + " SET IsStressed=0 WHERE Name_sPDF=@Name AND IsLatest=1 AND IsStressed=1", ("@Name", name_sPDF));
        }

        /// <summary>The file in NEW has been moved to NEW\Archive, which the list does not hold.</summary>
        public void RemovefromNew(string name_sPDF)
        {
            // Only NEW rows have IsStressed 0, so the folder's and OLD rows of the same name stay.
            Execute("DELETE FROM " + TableName + " WHERE Name_sPDF=@Name AND IsStressed=0", ("@Name", name_sPDF));
        }

        public void DeleteNewsPDFs(List<SPDF> sPDFs_NEW)
        {
            // Removes rows by name, one statement per sPDF.
            foreach (SPDF sPDF in sPDFs_NEW) RemovefromNew(sPDF.Name_sPDF);
        }

        public void UpdateDBforIsNozzleProperty(List<SPDF> sPDFs)
        {
            foreach (SPDF sPDF in sPDFs)
            {
                // A null IsNozzle is stored as "-1", the same text ReadValues uses before the
                // reader runs.
                Execute("UPDATE " + TableName + " SET IsNozzle=@IsNozzle WHERE Name_sPDF=@Name AND IsLatest=@IsLatest AND IsStressed=@IsStressed",
                    ("@IsNozzle", sPDF.IsNozzle == null ? "-1" : sPDF.IsNozzle.ToString()), ("@Name", sPDF.Name_sPDF),
                    ("@IsLatest", sPDF.IsLatest), ("@IsStressed", sPDF.IsStressed));
            }
        }
        #endregion

        #region Reading the database into the sPDF list
        /// <summary>
        /// Fills sPDFs from the database: all of it, or for isForDeletionOnly only removing the
        /// sPDFs whose record is gone. It returns false when the table does not have the columns
        /// this version writes, so the database has to be created again.
        /// </summary>
        public bool sPDFUpdatePerDB(List<SPDF> sPDFs, object sender = null, bool isForDeletionOnly = false)
        {
            // No file counts as success and leaves the list as it is; querying would create an
            // empty file.
            if (!IsDBExits) return true;
            return (bool)Run(cn =>
            {
                var columns = new List<string>();
                using (var cmd = new SQLiteCommand("PRAGMA table_info(" + TableName + ")", cn))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read()) columns.Add(reader["name"].ToString());
                // Any expected column missing returns false before anything is read, leaving sPDFs
                // untouched; extra columns do not matter.
                if (!AllColumns.All(c => columns.Contains(c))) return false;

                var records = new List<SPDF>();
                int count;
                // Counted first so the progress percentage has a total.
                using (var cmd = new SQLiteCommand("SELECT COUNT(*) FROM " + TableName, cn)) count = Convert.ToInt32(cmd.ExecuteScalar());
                // Ordered by name, so FILE_ID follows name order.
                using (var cmd = new SQLiteCommand("SELECT * FROM " + TableName + " ORDER BY Name_sPDF", cn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The 0-based position of the row becomes its FILE_ID.
                        records.Add(ToSPDF(reader, records.Count));
                        int progress = 100 * records.Count / count;
                        // Reported values run from 200 to 300, apart from the 0 to 100 range that
                        // the file readers report.
                        if (progress % 5 == 0) (sender as BackgroundWorker)?.ReportProgress(200 + progress);
                    }
                }
                if (isForDeletionOnly)
                    sPDFs.RemoveAll(s => !records.Any(r => r.Name_sPDF == s.Name_sPDF && r.IsLatest == s.IsLatest && r.IsStressed == s.IsStressed));
                else
                {
                    // Full reload: the list becomes exactly the table's rows in name order.
                    sPDFs.Clear();
                    sPDFs.AddRange(records);
                }
                return true;
            });
        }

        private SPDF ToSPDF(SQLiteDataReader r, int fileID)
        {
            bool isLatest = Convert.ToBoolean(r["IsLatest"]);
            bool isStressed = Convert.ToBoolean(r["IsStressed"]);
            // The folder is rebuilt from the flags: IsLatest false means OLD, else IsStressed
            // false means NEW, else the folder itself.
            string folder = !isLatest ? Path.Combine(dbFolderPath, "OLD") : !isStressed ? Path.Combine(dbFolderPath, "NEW") : dbFolderPath;
            // Local readers: s gives text, d a double, t turns stored ticks back into a DateTime.
            string s(string c) => r[c].ToString();
            double d(string c) => Convert.ToDouble(r[c]);
            DateTime t(string c) => new DateTime(Convert.ToInt64(r[c]));
            // Unit_L is stored as the enum name; text that does not parse falls back to the unit
            // given to the constructor.
            Unit_Ls unit = Enum.TryParse(s("Unit_L"), out Unit_Ls u) ? u : unit_L;

            // IsTobeUpdated and IsMatchwithSReport get fixed values here instead of values read
            // from the row.
            return new SPDF(Path.Combine(folder, s("Name_sPDF")))
            {
                FILE_ID = fileID,
                IsLatest = isLatest,
                IsStressed = isStressed,
                Date_sPDF = t("Date_sPDF"),
                Date_File = t("Date_File"),
                Date_Design = t("Date_Design"),
                Date_Stress = t("Date_Stress"),
                STRESSFILE = s("STRESSFILE"),
                LINE_NO5 = s("LINE_NO5"),
                LINE_FROM = s("LINE_FROM"),
                LINE_TO = s("LINE_TO"),
                LINE_PID = s("LINE_PID"),
                IsLayoutChanged = s("IsLayoutChanged").ToBool(),
                IsSupportChanged = s("IsSupportChanged").ToBool(),
                IsSpring = s("IsSpring").ToBool(),
                IsNozzle = s("IsNozzle").ToBool2(),
                ISEJoint = s("ISEJoint").ToBool(),
                IsTobeUpdated = false,
                IsMatchwithSReport = true,
                NODES_Continued_Str = s("NODES_Continued_Str"),
                LEVEL = s("LEVEL"),
                MODULE = s("MODULE"),
                VBox = new VBOX(northDir, d("EAST1"), d("EAST2"), d("NORTH1"), d("NORTH2"), d("EL1"), d("EL2")),
                NorthDir = s("NorthDir"),
                Unit_L = unit,
                Unit_P = s("Unit_P"),
                Unit_T = s("Unit_T"),
                Unit_D = s("Unit_D"),
                Company = s("Company"),
                DesignedBy = s("DesignedBy"),
                StressedBy = s("StressedBy"),
                DGN_TEMP = s("DGN_TEMP"),
                DGN_PRESS = s("DGN_PRESS"),
                IsSystemsPDF = s("IsSystemsPDF").ToBool(),
                ENG_TAGNOs = s("ENG_TAGNOs"),
                PRJ_NAME = s("PRJ_NAME"),
                OPER_TEMP = s("OPER_TEMP"),
                INSUL_SPEC = s("INSUL_SPEC"),
                INSUL_THK = s("INSUL_THK"),
                IsISOSourceforMultiple = s("IsISOSourceforMultiple").ToBool(),
                MinNodeNo = s("MinNodeNo").ToInt32(),
                IsVisulCheck = s("IsVisulCheck").ToBool(),
                OPER_PRESS = s("OPER_PRESS"),
                LINE_PHASE = s("LINE_PHASE"),
                LINE_SG = s("LINE_SG")
            };
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Key columns first, then ValueColumns; the column check and WriteRecord both build from
        /// this one sequence.
        /// </summary>
        private static IEnumerable<string> AllColumns => new[] { "Name_sPDF", "IsLatest", "IsStressed" }.Concat(ValueColumns);

        /// <summary>The sPDF files of the folder, OLD and NEW (not of NEW\Archive).</summary>
        private IEnumerable<string> sPDFFilesInFolders()
        {
            // The folder itself, then OLD, then NEW; a missing subfolder is skipped.
            foreach (string folder in new[] { dbFolderPath, Path.Combine(dbFolderPath, "OLD"), Path.Combine(dbFolderPath, "NEW") })
            {
                if (!Directory.Exists(folder)) continue;
                // The extension is compared upper-cased, so .spdf and .SPDF both match;
                // TopDirectoryOnly keeps NEW\Archive out.
                foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.TopDirectoryOnly)
                                                 .Where(f => Path.GetExtension(f).ToUpper() == ".SPDF"))
                    yield return file;
            }
        }

        private bool IsInSubFolder(string file, string subFolder)
        {
            // Compares the file's parent directory with the subfolder path, ignoring case; files
            // in deeper folders or in the folder itself do not match.
            return string.Equals(Path.GetDirectoryName(file), Path.Combine(dbFolderPath, subFolder), StringComparison.OrdinalIgnoreCase);
        }

        private static DateTime FileTime(string file)
        {
            DateTime t = File.GetLastWriteTime(file);
            // Drops the fraction of a second. Example: 10:15:30.7 becomes 10:15:30, with an
            // unspecified Kind.
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }

        /// <summary>The values of one sPDF file by column, or null when the file cannot be read.</summary>
        private Dictionary<string, object> ReadValues(string file)
        {
            // These initial values are what gets stored for any field the reader leaves as it was.
            DateTime dATE_FILE = DateTime.Now, dATE_SPDF = DateTime.Now, dATE_DESIGN = DateTime.Now, dATE_STRESS = DateTime.Now;
            string lINE_FROM = "", lINE_TO = "", lINE_PID = "", iSLAYOUTCHANGED = "false", iSSUPPORTCHANGED = "false", lEVEL = "1",
                sTRESSFILE = "", nODES_CONTINUED_STR = "", iSSPRING = "false", iSNOZZLE = "-1", iSEJOINT = "false", dESIGNEDBY = "",
                sTRESSEDBY = "", cOMPANY = "STD", mODULE = "", nORTHDIR = northDir, dGN_TEMP = "-", dGN_PRESS = "-",
                iSSYSTEMSPDF = "false", eNG_TAGNOs = "", lINE_NO5 = "", uNIT_P = "", uNIT_T = "", uNIT_D = "", pRJ_NAME = "",
                oPER_TEMP = "", iNSUL_SPEC = "", iNSUL_THK = "", iSISOSOURCEFORMULTIPLE = "false", mINNODENO = "0",
                iSVISUALCHECK = "false", oPER_PRESS = "", lINE_PHASE = "", lINE_SG = "";
            double eAST1 = 0, eAST2 = 0, nORTH1 = 0, nORTH2 = 0, eL1 = 0, eL2 = 0;
            Unit_Ls uNIT_L = unit_L;
            try
            {
                // Any exception from the reader makes the file count as unreadable, and the caller
                // gets null.
                SPDF.ReturnKeyPropertiesbyReadingsPDF(file, ref dATE_FILE, ref dATE_SPDF, ref lINE_FROM, ref lINE_TO, ref lINE_PID,
                    ref iSLAYOUTCHANGED, ref iSSUPPORTCHANGED, ref lEVEL, ref sTRESSFILE, ref nODES_CONTINUED_STR, ref iSSPRING,
                    ref iSNOZZLE, ref iSEJOINT, ref dESIGNEDBY, ref sTRESSEDBY, ref cOMPANY, ref dATE_DESIGN, ref dATE_STRESS,
                    ref mODULE, ref eAST1, ref eAST2, ref nORTH1, ref nORTH2, ref nORTHDIR, ref uNIT_L, ref dGN_TEMP, ref dGN_PRESS,
                    ref eL1, ref eL2, ref iSSYSTEMSPDF, ref eNG_TAGNOs, ref lINE_NO5, ref uNIT_P, ref uNIT_T, ref uNIT_D,
                    ref pRJ_NAME, ref oPER_TEMP, ref iNSUL_SPEC, ref iNSUL_THK, ref iSISOSOURCEFORMULTIPLE, ref mINNODENO,
                    ref iSVISUALCHECK, ref oPER_PRESS, ref lINE_PHASE, ref lINE_SG);
            }
            catch
            {
                return null;
            }
            // Must keep the order of ValueColumns, since values are paired by index: values[0]
            // goes to Date_File and values[24], the Unit_L enum name, to Unit_L; dates are stored
            // as Ticks for the INTEGER columns.
            object[] values =
            {
                dATE_FILE.Ticks, dATE_SPDF.Ticks, lINE_FROM, lINE_TO, lINE_PID, iSLAYOUTCHANGED, iSSUPPORTCHANGED, lEVEL,
                sTRESSFILE, nODES_CONTINUED_STR, iSSPRING, iSNOZZLE, iSEJOINT, dESIGNEDBY, sTRESSEDBY, cOMPANY,
                dATE_DESIGN.Ticks, dATE_STRESS.Ticks, mODULE, eAST1, eAST2, nORTH1, nORTH2, nORTHDIR, uNIT_L.ToString(), dGN_TEMP,
                dGN_PRESS, eL1, eL2, iSSYSTEMSPDF, eNG_TAGNOs, lINE_NO5, uNIT_P, uNIT_T, uNIT_D, pRJ_NAME,
                oPER_TEMP, iNSUL_SPEC, iNSUL_THK, iSISOSOURCEFORMULTIPLE, mINNODENO, iSVISUALCHECK, oPER_PRESS,
                lINE_PHASE, lINE_SG
            };
            // Pairs each column name with the value at the same index.
            return ValueColumns.Select((c, i) => (c, i)).ToDictionary(x => x.c, x => values[x.i]);
        }

        /// <summary>
        /// Always latest and stressed; ReadPendings corrects IsStressed afterwards, and the casts
        /// to long hold because ReadValues stores dates as Ticks.
        /// </summary>
        private static SPDF_IMSI ToIMSI(string file, Dictionary<string, object> values)
        {
            return new SPDF_IMSI
            {
                Name_sPDF = Path.GetFileName(file).ToUpper(),
                IsLatest = true,
                IsStressed = true,
                Leveli = values["LEVEL"].ToString().ToInt32(),
                Date_sPDF = new DateTime((long)values["Date_sPDF"]),
                Date_File = new DateTime((long)values["Date_File"]),
                IsVisualCheck = values["IsVisulCheck"].ToString().ToBool()
            };
        }

        private void WriteRecord(string name_sPDF, bool isLatest, bool isStressed, Dictionary<string, object> values)
        {
            string columns = string.Join(", ", AllColumns);
            // Columns and parameter names come from the same sequence, so each @name matches an
            // argument built from a dictionary key.
            string parameters = string.Join(", ", AllColumns.Select(c => "@" + c));
            // The flags are bound as booleans, which SQLite stores as 0 and 1, the values the
            // IsLatest=0 and IsStressed=1 filters elsewhere compare against.
            var args = new List<(string, object)> { ("@Name_sPDF", name_sPDF), ("@IsLatest", isLatest), ("@IsStressed", isStressed) };
            args.AddRange(values.Select(v => ("@" + v.Key, v.Value)));
            // INSERT OR REPLACE on the primary key makes re-reading a file overwrite its row
            // instead of failing.
            Execute("INSERT OR REPLACE INTO " + TableName + " (" + columns + ") VALUES (" + parameters + ")", args.ToArray());
        }

        private static void CreateTables(SQLiteConnection cn)
        {
            string[] reals = { "EAST1", "EAST2", "NORTH1", "NORTH2", "EL1", "EL2" };
            // Columns starting with Date_ become INTEGER for ticks, the six coordinates REAL, and
            // all others TEXT, flags included.
            string columns = string.Join(", ", ValueColumns.Select(c => c + (c.StartsWith("Date_") ? " INTEGER" : reals.Contains(c) ? " REAL" : " TEXT")));
            // The composite primary key allows one row per name in each of the folder, OLD and
            // NEW.
            using (var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS " + TableName + " (Name_sPDF TEXT NOT NULL, IsLatest INTEGER NOT NULL, IsStressed INTEGER NOT NULL, "
                + columns + ", PRIMARY KEY (Name_sPDF, IsLatest, IsStressed))", cn)) cmd.ExecuteNonQuery();
            // VALUE has no declared type, so it keeps ticks as integers and the machine name as
            // text.
            using (var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS DB_INFO (KEY TEXT PRIMARY KEY, VALUE)", cn)) cmd.ExecuteNonQuery();
        }

        private static object WriteInfo(SQLiteConnection cn, string key, object value)
        {
            // Writes or replaces the single row for this key.
            using (var cmd = Command(cn, "INSERT OR REPLACE INTO DB_INFO (KEY, VALUE) VALUES (@Key, @Value)", new[] { ("@Key", (object)key), ("@Value", value) }))
                return cmd.ExecuteNonQuery();
        }

        private object ReadInfo(string key)
        {
            object value = Scalar("SELECT VALUE FROM DB_INFO WHERE KEY=@Key", ("@Key", key));
            // ExecuteScalar gives null when there is no row and DBNull for a NULL value; both come
            // out as null.
            return value == DBNull.Value ? null : value;
        }

        private void Execute(string sql, params (string name, object value)[] args)
        {
            // Goes through Run, so it uses the open connection or a short-lived one.
            Run(cn => { using (var cmd = Command(cn, sql, args)) return cmd.ExecuteNonQuery(); });
        }

        private object Scalar(string sql, params (string name, object value)[] args)
        {
            // Goes through Run like Execute; returns the first column of the first row.
            return Run(cn => { using (var cmd = Command(cn, sql, args)) return cmd.ExecuteScalar(); });
        }

        private static SQLiteCommand Command(SQLiteConnection cn, string sql, (string name, object value)[] args)
        {
            var cmd = new SQLiteCommand(sql, cn);
            // Values are always bound as parameters; only the table name and fixed column names
            // are joined into the SQL.
            foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
            return cmd;
        }

        /// <summary>Runs the work on the open connection, or on one opened (and closed) for it.</summary>
        private object Run(Func<SQLiteConnection, object> work)
        {
            // An open connection is used and left open; ConnectDB is how a caller keeps one across
            // many calls.
            if (connection != null && connection.State == System.Data.ConnectionState.Open) return work(connection);
            ConnectDB();
            // The connection opened here is closed even when the work throws, so the database is
            // not left open.
            try { return work(connection); }
            finally { CloseDB(); }
        }
        #endregion
    }
}

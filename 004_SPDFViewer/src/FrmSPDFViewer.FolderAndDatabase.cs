/*
 * Loads a folder of sPDF files into the viewer window and keeps its list database, menus and file
 * watchers in step with it. Picking a folder runs MnuSelectaFolderforsPDFs_Click, which normalizes
 * and records the path and then calls ProcessforSelectedsPDFFolder. That method reads the sPDFs
 * through the modal FrmReadingsPDFs dialog, derives company and north direction in
 * UpdateCompanynNorthDirnETC, shows the database state on the DB menu, restarts watchers and loads
 * mapping, steel and module tables. The recreate and reread handlers repeat the reading and status
 * steps for the folder already held in sPDFListDB.DBFolderPath. Watchers are stopped around work
 * that rewrites files, and the three pending lists are cleared each time the watchers restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.IO;
using Path = System.IO.Path;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Pdf;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Threading;
using RalleTro.Steel;
using System.Windows.Interop;
using DocumentFormat.OpenXml.Packaging;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Derives shared settings from the loaded sPDFs by majority vote: the license company, the
        /// north direction and the project name. It then enables menus that need loaded data and
        /// refreshes the title. It is called after every full read, so its result replaces whatever
        /// the previous folder set.
        /// </summary>
        private void UpdateCompanynNorthDirnETC(List<SPDF> _sPDFs)
        {

            // Blank and "NONE" companies are excluded before grouping, and the largest group wins.
            // For example, five files of one company and three of another pick the first. On a
            // tie, the group met first in list order stays first, because the descending sort
            // keeps the original order of equal counts. With no usable company, grCompany is null
            // and the company falls back to NONE.
            var grCompany = _sPDFs.Where(r => r.Company != "" && r.Company != "NONE").
                                      GroupBy(gr => gr.Company).OrderByDescending(gr => gr.Count()).FirstOrDefault();

            if (grCompany != null)
            {
                // Each known key maps to a Companies member; two of the keys share one member, and
                // any unlisted key becomes NONE.
                switch (grCompany.Key)
                {
                    case "SK":
                        MyLicense.SetCompany(Companies.SK); break;
                    case "GARNEMEX":
                        MyLicense.SetCompany(Companies.GARNEMEX); break;
                    case "HWENC":
                        MyLicense.SetCompany(Companies.HWENC); break;
                    case "HITECHENG":
                    case "CYDENIX":
                        MyLicense.SetCompany(Companies.CYDENIX); break;
                    case "SGC":
                        MyLicense.SetCompany(Companies.SGC); break;
                    case "PRIVALOR":
                        MyLicense.SetCompany(Companies.PRIVALOR); break;
                    default:
                        MyLicense.SetCompany(Companies.NONE);
                        break;
                }                
            }
            else
            {
                MyLicense.SetCompany(Companies.NONE);
            }

            // Only entries that are not stressed are restamped with the chosen company. Stressed
            // entries keep the company they were read with.
            foreach (var r in _sPDFs.Where(r => r.IsStressed == false && r.Company != MyLicense.Company.ToString()))
            {
                r.Company = MyLicense.Company.ToString();
            }

            // Counts the two accepted north values; entries with any other value count toward
            // neither.
            int n1 = _sPDFs.Where(r => r.NorthDir == "-X").Count();
            int n2 = _sPDFs.Where(r => r.NorthDir == "-Z").Count();


            // The larger count wins and a tie goes to "-X". For example, n1 = 3 and n2 = 5 selects
            // "-Z", while n1 = 4 and n2 = 4 selects "-X".
            if (n2 > n1) EL_PRITERO.NorthDir = "-Z";
            else EL_PRITERO.NorthDir = "-X";

            // The product is positive only when both directions occur, so a folder that uses a
            // single direction gets no warning.
            if(n1*n2>0)
            {
                // Entries that differ from NorthDir are listed by name in the warning and then
                // each is set to NorthDir. Their original value is lost in memory from this point
                // on.
                var sPDFs2 = sPDFs.Where(r => r.NorthDir != NorthDir).OrderBy(r => r.Name_sPDF2);
                string s = "sPDFs have various north directions.\r\n[" + NorthDir + "] will be used.";
                s += "\r\nFor following sPDFs, [" + NorthDir + "] will be considered as north against their original value.";
                s += "\r\n" + string.Join("\r\n", sPDFs2.Select(r => r.Name_sPDF2));
                MessageBox.Show(s, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                foreach (var r in sPDFs2)
                {
                    r.NorthDir = NorthDir;
                }
            }


            // The C2 ISO extraction menu is available only when at least one entry has LEVEL "4".
            if (_sPDFs.Where(r => r.LEVEL == "4").Count() > 0)
                mnuExtractC2ISOs.IsEnabled = true;
            else
                mnuExtractC2ISOs.IsEnabled = false;

            // Enable some stuffs mostly related the result view and structure view
            if(_sPDFs.Count>0)
            {
                // These menus are only switched on here, never off, so an empty list leaves them
                // in whatever state they had before.
                mnuStructure.IsEnabled = true;
                mnuSystem.IsEnabled = true;
                mnuView_IncludeOld.IsEnabled = true;
                mnuView_DesignvsStress.IsEnabled = true;
                mnuView_DesignvsDesign.IsEnabled = true;
                mnuView_StressvsStress.IsEnabled = true;
                
            }


            if (sPDFs.Where(r => r.IsStressed && r.PRJ_NAME != "TBD").Count() > 0)
            {
                // Stressed entries with a real project name vote, and the most frequent PRJ_NAME
                // becomes the license project. If none qualify, the previous project name is kept.
                var grPRJ = sPDFs.Where(r => r.IsStressed && r.PRJ_NAME!="TBD").GroupBy(gr => gr.PRJ_NAME).OrderByDescending(gr => gr.Count()).First();
                MyLicense.PRJ_NAME = grPRJ.Key;
            }
            updateTitle();

        }

        /// <summary>
        /// Full load of a chosen folder. It reads the sPDFs, updates the derived settings and the
        /// DB menu, restarts the watchers, and then loads the support mapping, steel and module
        /// tables and the display limits. Several steps return early, and each early return skips
        /// everything after it.
        /// </summary>
        private void ProcessforSelectedsPDFFolder(string fldName)
        {
            // In StressVSNEW mode the folder must pass the comparison check first; otherwise
            // nothing is reset or read.
            if(sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                if (!CheckIfIFCorNEWComparisonReady(fldName, sPDFViewModes.StressVSNEW))
                    return;
            }


            // before proceed, initialize the shift for CII_COOR_TBL.
            CII_COOR_TBL.ShiftReset();

            // Permission and folder are given to sPDFListDB before the dialog starts, because the
            // dialog receives that same object to work with.
            IsWritePermit = MyFunctions.HasWritePermission(fldName);
            sPDFListDB.IsWritePermit = IsWritePermit;
            sPDFListDB.DBFolderPath = fldName;

            // The dialog is modal and receives the sPDFs and sPDFs_Corrupted lists, so the lines
            // after ShowDialog see the lists as the reading left them.
            var ff = new FrmReadingsPDFs(NorthDir, EL_PRITERO.UNIT_L, sPDFs, sPDFs_Corrupted, fldName, sPDFListDB, computerName) { Owner = this };
            ff.ShowDialog();
            // Runs before the error check, so company and north direction are derived even when
            // reading reported a problem.
            UpdateCompanynNorthDirnETC(sPDFs);
            if (sPDFs_Corrupted.Count() > 0)
            {
                ArchiveCurrupedsPDFs(sPDFs_Corrupted);
            }
            // A reading error stops the load here with the DB menu flagged red. Watchers, mapping
            // and steel tables are left untouched.
            if (ff.ErrMessage != "")
            {
                MessageBox.Show(ff.ErrMessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                mnuDB.IsEnabled = true;
                mnuDB.Foreground = Brushes.Red;
                mnuDB.ToolTip = "Database is to be updated.";
                return;
            }

            ff = null;


            // The drawing standard is reset to ANSI for every newly loaded folder.
            EL_PRITERO.GSTD = GSTDs.ANSI;

            // Check DB Status
            sPDFListDB.RefreshDBStatus();
            sPDFListDB.RefreshDataUpdateRequiements(this.sPDFs);
            // The DB menu is enabled only when the status is known. Red means the database lags
            // behind the files read, and black means it is current.
            if (sPDFListDB.DBStatus != DBStatuses.NotExists && sPDFListDB.DBStatus != DBStatuses.UnexpectedError)
            {
                mnuDB.IsEnabled = true;
                if (sPDFListDB.IsDBtoBeUpdated == false)
                {
                    mnuDB.Foreground = Brushes.Black;
                    mnuDB.ToolTip = "";
                }
                else
                {
                    mnuDB.Foreground = Brushes.Red;
                    mnuDB.ToolTip = "Database is to be updated.";
                }
            }

            
            // Watchers run only when a database file exists. They cover the main folder and its
            // OLD and NEW subfolders.
            if (sPDFListDB.IsDBExits)
            {
                // Watcher Start
                watch1_Start(fldName);
                watch2_Start(Path.Combine(fldName, "OLD"));
                watch3_Start(Path.Combine(fldName, "NEW"));

                // Pending change lists and their counter are emptied so that events from the
                // previous folder are not processed later.
                sPDFs_Pending1.Clear(); sPDFs_Pending2.Clear(); sPDFs_Pending3.Clear(); pending_spdf_count = 0;
                if (sPDFListDB.DBFolderPath != "") lstsPDFs.Tag = sPDFListDB.DateTimeUpdated;
            }



            ResetforIFCsPDFs();

            TxtSearch_KeyDown(null, null);

            string s = "";
            // MAPP file check for R-TBL has been fixed as a single file
            // if multiple MAPP file case ocurs for a folder, then it should be modified as the SteelDefine table has been set up
            DirectoryInfo info = new DirectoryInfo(sPDFListDB.DBFolderPath);
            // Only top-level .MAPP files are considered, and the support mapping is filled only
            // when exactly one is found. With zero or several files, the mapping tables stay as
            // they were.
            FileInfo[] files = info.GetFiles("*.MAPP", SearchOption.TopDirectoryOnly);
            List<string> lst = files.Select(r => r.Name).ToList();

            if (lst.Count == 1)
            {
                string fileName = Path.Combine(sPDFListDB.DBFolderPath, lst[0]);
                string ss = "";
                REST_MAPP_TBL.TableFill_Support_Mapping(fileName, REST_MAPP_TBLs, USER_REST_TBLs, ref ss);

                if (ss != "")
                {
                    MessageBox.Show(ss, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            var v = sPDFs.Where(r => r.IsStressed == true).Select(r => new { Id = r.Name_sPDF, Name = r.Company });


            // Selects the first entry of the list that matches the view mode. If that list is
            // empty the method ends, so the steel tables, module tables and show limits are loaded
            // only when there is something to display.
            if (sPDFViewMode == sPDFViewModes.StressVSNEW || sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                if (sPDFs_NEW.Count == 0) return;
                lstsPDFs_NEW.SelectedIndex = 0;
            }
            else
            {
                if (sPDFs.Count == 0) return;
                lstsPDFs.SelectedIndex = 0;
            }


            // A merged plot window opened for the previous folder is closed so that it does not
            // show stale data.
            if (frmMergedPlotView != null)
            {
                frmMergedPlotView.Close();
            }


            // Both tables are emptied before re-reading, so definitions from a previously opened
            // folder do not mix with the new ones.
            strSteels.Clear();
            ModuleDefineTables.Clear();

            #region Read Steel Define Table

            List<string> steelOutOfLengthNTonnage = new List<string>();
            // read .strs files to check steel members
            StrSteel.ReadSteelDefineTablefromFolder(fldName, strSteels, ModuleDefineTables, ref s);
            if (s != "")
            {
                MessageBox.Show(s, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // steelOutOfLengthNTonnage list is for users to know which sizes have been ignored and why.
            if (steelOutOfLengthNTonnage.Count() > 0)
            {
                string ss = "Steel memebers with following sizes have been ignored.\r\n" + string.Join("\r\n", steelOutOfLengthNTonnage);
                MessageBox.Show(ss, "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            #endregion

            s = "";

            // The module table is read against the vertical extent of all loaded views, from the
            // lowest VBox.Y1 to the highest VBox.Y2.
            ModuleDefineTable.ReadModuleDefineTablefromFolder(fldName,
                ModuleDefineTables, sPDFs.Min(r => r.VBox.Y1), sPDFs.Max(r => r.VBox.Y2),
                                                    ref s);

            if (s != "")
            {
                MessageBox.Show(s, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }



            // Update the show limits here
            //********************************************************************************************
            string mgDispAX = "50 mm";
            // Each preset string is passed by ref to ConfigRead and is then given, with the length
            // unit, to UpdateShowLimits.
            ConfigRead("SHOWLIMIT_AXIALDISPLACEMENT", ref mgDispAX);
            string mgDispLAT = "50 mm";
            ConfigRead("SHOWLIMIT_LATERALDISPLACEMENT", ref mgDispLAT);        
            string mgDispCH = "5 mm";
            ConfigRead("SHOWLIMIT_LIFTOFFDISPLACEMENT", ref mgDispCH);
            DISPLACEMENTS_TBL.UpdateShowLimits(mgDispAX, mgDispLAT, mgDispCH, EL_PRITERO.UNIT_L);
            //********************************************************************************************
        }

        /// <summary>
        /// Lets the user choose a folder, starting from the last remembered one. A chosen NEW or
        /// OLD subfolder is redirected to its parent when the parent holds the database, and is
        /// refused otherwise. The folder is then recorded and loaded.
        /// </summary>
        private void MnuSelectaFolderforsPDFs_Click(object sender, RoutedEventArgs e)
        {
            // get folder path memorized
            string fldName = ""; ConfigRead("FOLDER_SPDF", ref fldName);

            var dialog = new CommonOpenFileDialog();
            dialog.Title = "Select a Folder to Read sPDFs.";
            dialog.IsFolderPicker = true;
            dialog.InitialDirectory = fldName.ReturnDefaultFolderifNotExists();
            dialog.AddToMostRecentlyUsedList = false;
            dialog.AllowNonFileSystemItems = false;
            dialog.DefaultDirectory = fldName;
            dialog.EnsureFileExists = true;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.Multiselect = false;
            dialog.ShowPlacesList = true;

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                fldName = dialog.FileName;
                // The last path segment is uppercased, so "new" and "New" are treated as reserved
                // as well.
                string s = fldName.Split('\\').Last().ToUpper();
                if (s == "NEW" || s == "OLD") // this is for removing NEW/OLD from the input folder name
                {
                    // The last four characters, the separator plus NEW or OLD, are cut off to get
                    // the parent folder. For example, a path ending in "\Project\NEW" becomes one
                    // ending in "\Project", but only if the database file exists there.
                    if (File.Exists(Path.Combine(fldName.Left(fldName.Length-4), SPDFListDB.DBFileName))) // this is to remove hidden NEW/OLD folder issue.
                    {
                        fldName = fldName.Left(fldName.Length - 4);
                        MessageBox.Show("The path has been redirectected to the main folder, [" + fldName.Split('\\').Last() + "]", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        if (s == "NEW")
                        {
                            MessageBox.Show("[" + s + "] is reserved name for 'New ISOs Only' by sPDFViewer. Please rename the folder and try again.",
                                "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show("[" + s + "] is reserved name for 'Old ISOs Only' by sPDFViewer. Please rename the folder and try again.",
                                "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        // Refused folders return before anything is saved or cleared, so the
                        // current view stays loaded.
                        return; // break the if case
                    }
                }


                // clear search text box
                txtSearch.Text = "";
                // Support mapping tables are cleared here because ProcessforSelectedsPDFFolder
                // refills them only when a single .MAPP file is present.
                REST_MAPP_TBLs.Clear();
                USER_REST_TBLs.Clear();
            }
            else
            {
                return; // break the if case
            }


            // Save the folder for later use
            ConfigSave("FOLDER_SPDF", fldName);
            // The folder is remembered in the configuration and in WFolder before loading, even if
            // the load later stops early.
            WFolder = fldName;

            // Recent folders are matched without regard to case. A repeat visit only refreshes its
            // date, so no duplicate row is added.
            var x= RECENTFOLDER_DATE_TBLs.Where(r => r.RECENTFOLDER.ToUpper() == fldName.ToUpper()).FirstOrDefault();
            if(x==null)
            {
                RECENTFOLDER_DATE_TBLs.Add(new RECENTFOLDER_DATE_TBL { RECENTFOLDER = fldName, DATE = DateTime.Now });
            }
            else
            {
                x.DATE = DateTime.Now;
            }

            ProcessforSelectedsPDFFolder(fldName);

            // Check if there is support mapping files
            if (sPDFListDB.IsDBExits)
            {
                List<string> issues = new List<string>();
                CheckifSupportMappingFileAvailable(0, fldName, ref issues);
                UpdateIsNozzlePropertyandDB();
            }
        }

        /// <summary>
        /// Forces the folder's database to be rebuilt from the files. Watchers are stopped first so
        /// the rebuild does not raise their events, and they are restarted afterwards. It then
        /// repeats the status, derived-setting and nozzle steps of a normal load.
        /// </summary>
        private void MnuRecreateDB_Click(object sender, RoutedEventArgs e)
        {

            watcher1_Dispose();
            watcher2_Dispose();
            watcher3_Dispose();            

            // IsForcedNewDB is the only difference from the reread handler's dialog setup.
            FrmReadingsPDFs ff = new FrmReadingsPDFs(NorthDir, EL_PRITERO.UNIT_L, sPDFs, sPDFs_Corrupted, sPDFListDB.DBFolderPath, sPDFListDB, computerName) { IsForcedNewDB = true, Owner = this };
            ff.ShowDialog();
            if (sPDFs_Corrupted.Count() > 0)
            {
                ArchiveCurrupedsPDFs(sPDFs_Corrupted);
            }

            // Check DB Status
            sPDFListDB.RefreshDBStatus();
            sPDFListDB.RefreshDataUpdateRequiements(this.sPDFs);
            if (sPDFListDB.DBStatus != DBStatuses.NotExists && sPDFListDB.DBStatus != DBStatuses.UnexpectedError)
            {
                mnuDB.IsEnabled = true;
                if (sPDFListDB.IsDBtoBeUpdated == false)
                {
                    mnuDB.Foreground = Brushes.Black;
                    mnuDB.ToolTip = "";
                }
                else
                {
                    mnuDB.Foreground = Brushes.Red;
                    mnuDB.ToolTip = "Database is to be updated.";
                }
            }
            watch1_Start(sPDFListDB.DBFolderPath);
            watch2_Start(Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
            watch3_Start(Path.Combine(sPDFListDB.DBFolderPath, "NEW"));

            sPDFs_Pending1.Clear(); sPDFs_Pending2.Clear(); sPDFs_Pending3.Clear(); pending_spdf_count = 0;


            // Here the company and north direction are derived after the watchers restart, whereas
            // a folder load derives them right after reading.
            UpdateCompanynNorthDirnETC(sPDFs);


            UpdateIsNozzlePropertyandDB();

            TxtSearch_KeyDown(null, null);

            // An empty result skips both the selection and the check of files made by the older
            // report tool.
            if (sPDFs.Count == 0) return;
            lstsPDFs.SelectedIndex = 0;


            // check if there are sPDFs prepared by old S-Report
            List<string> v = sPDFs.Where(r => r.IsISOSourceforMultiple).Select(r => r.Name_sPDF2).ToList();
            if (v.Count() > 0)
            {
                SPDF.ShowMessageforIsISOforMultiple(v);
            }


        }

        /// <summary>
        /// Offers to fill the IsNozzle property for current stressed entries that were read without
        /// it. It shows a confirmation first and a completion message afterwards.
        /// </summary>
        public void UpdateIsNozzlePropertyandDB()
        {
            // Update sPDFs prepared by old S-Report
            var u = sPDFs.Where(r => r.IsLatest == true && r.IsStressed == true && r.IsNozzle == null).ToList();

            if (u.Count() > 0)
            {
                string s = "Do you want to update sPDFs prepared by S-Report#V2.62 or older version?";
                s += "\r\nThis update will facilitate searching sPDFs with nozzles.";
                MessageBoxResult result = MessageBox.Show(s, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    // the following code is needed because UpdateIsNozzleProperty involves reading files
                    watcher1_Dispose();
                    watcher2_Dispose();
                    watcher3_Dispose();
                    // The database is written only when the property update reports success. The
                    // watchers are restarted and the completion message is shown either way.
                    if (UpdateIsNozzleProperty(u, true))
                    {
                        // DB UPDATE
                        sPDFListDB.UpdateDBforIsNozzleProperty(u);
                    }
                    watch1_Start(sPDFListDB.DBFolderPath);
                    watch2_Start(Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
                    watch3_Start(Path.Combine(sPDFListDB.DBFolderPath, "NEW"));
                    s = "sPDFs have been updated for the property of [IsNozzle].";
                    MessageBox.Show(s, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Empties the IFC comparison lists. In StressVSIFC mode it also blanks both page images,
        /// the 3D viewport and the comparison list, so no result from an earlier folder is left on
        /// screen.
        /// </summary>
        public void ResetforIFCsPDFs()
        {
            sPDFs_IFC.Clear();
            CNG_POINT_TBLs_IFC.Clear();

            if(sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                #region Old Comparison Case

                // Images
                imgPDF.Source = null;
                imgPDF_Old.Source = null;
                PlotTools.ViewPortReset(MainViewPort);

                // Comparison List
                lstComparison.ItemsSource = null;
                lblComparison.Text = "";

                #endregion
            }
        }

        /// <summary>
        /// Re-reads the current database folder without forcing a rebuild. It does not re-derive
        /// company or north direction, but it recomputes the C2 ISO menu state itself.
        /// </summary>
        private void MnuRereadDB_Click(object sender, RoutedEventArgs e)
        {
            FrmReadingsPDFs ff = new FrmReadingsPDFs(NorthDir, EL_PRITERO.UNIT_L, sPDFs, sPDFs_Corrupted, sPDFListDB.DBFolderPath, sPDFListDB, computerName) { Owner = this };
            ff.ShowDialog();

            if (sPDFs_Corrupted.Count() > 0)
            {
                ArchiveCurrupedsPDFs(sPDFs_Corrupted);
            }

            // Check DB Status
            sPDFListDB.RefreshDBStatus();
            sPDFListDB.RefreshDataUpdateRequiements(this.sPDFs);
            if (sPDFListDB.DBStatus != DBStatuses.NotExists && sPDFListDB.DBStatus != DBStatuses.UnexpectedError)
            {
                mnuDB.IsEnabled = true;
                if (sPDFListDB.IsDBtoBeUpdated == false)
                {
                    mnuDB.Foreground = Brushes.Black;
                    // A null tooltip clears it, the same way the empty string does in the other
                    // handlers.
                    mnuDB.ToolTip = null;
                }
                else
                {
                    mnuDB.Foreground = Brushes.Red;
                    mnuDB.ToolTip = "Database is to be updated.";
                }
            }

            // Watcher Start
            watch1_Start(sPDFListDB.DBFolderPath);
            watch2_Start(Path.Combine(sPDFListDB.DBFolderPath, "OLD"));
            watch3_Start(Path.Combine(sPDFListDB.DBFolderPath, "NEW"));

            sPDFs_Pending1.Clear(); sPDFs_Pending2.Clear(); sPDFs_Pending3.Clear(); pending_spdf_count = 0;

            TxtSearch_KeyDown(null, null);


            if (sPDFs.Where(r => r.LEVEL == "4").Count() > 0)
                mnuExtractC2ISOs.IsEnabled = true;
            else
                mnuExtractC2ISOs.IsEnabled = false;

            if (sPDFs.Count == 0) return;

            lstsPDFs.SelectedIndex = 0;
        }

        /// <summary>
        /// Starts two watchers on one folder, one for *.sPDF and one for *.mapp, both wired to the
        /// same handlers. Any watchers from earlier runs are disposed first, so repeated starts do
        /// not stack.
        /// </summary>
        private void watch1_Start(string path)
        {
            // sPDF
            if (watcher1_sPDF != null) watcher1_Dispose();
            watcher1_sPDF = new FileSystemWatcher();
            watcher1_sPDF.Path = path;
            // Only writes and name changes are reported; changes to attributes or size alone do
            // not raise events.
            watcher1_sPDF.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            watcher1_sPDF.Filter = "*.sPDF";
            watcher1_sPDF.Changed += new FileSystemEventHandler(OnChanged1);
            watcher1_sPDF.Created += new FileSystemEventHandler(OnChanged1);
            watcher1_sPDF.Renamed += new RenamedEventHandler(OnRenamed1);
            watcher1_sPDF.Deleted += new FileSystemEventHandler(OnDeleted1);
            watcher1_sPDF.EnableRaisingEvents = true;
            
            // SMapp
            if (watcher1_SMap != null) watcher1_Dispose();
            watcher1_SMap = new FileSystemWatcher();
            watcher1_SMap.Path = path;
            watcher1_SMap.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            watcher1_SMap.Filter = "*.mapp";
            watcher1_SMap.Changed += new FileSystemEventHandler(OnChanged1);
            watcher1_SMap.Created += new FileSystemEventHandler(OnChanged1);
            watcher1_SMap.Renamed += new RenamedEventHandler(OnRenamed1);
            watcher1_SMap.Deleted += new FileSystemEventHandler(OnDeleted1);
            watcher1_SMap.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Detaches handlers, disposes each existing watcher and sets the field to null, so the
        /// null checks in watch1_Start see a stopped state.
        /// </summary>
        private void watcher1_Dispose()
        {
            if (watcher1_sPDF != null)
            {
                watcher1_sPDF.Changed -= new FileSystemEventHandler(OnChanged1);
                watcher1_sPDF.Created -= new FileSystemEventHandler(OnChanged1);
                watcher1_sPDF.Renamed -= new RenamedEventHandler(OnChanged1);
                watcher1_sPDF.Deleted -= new FileSystemEventHandler(OnChanged1);
                watcher1_sPDF.Dispose(); watcher1_sPDF = null;
            }

            if (watcher1_SMap != null)
            {
                watcher1_SMap.Changed -= new FileSystemEventHandler(OnChanged1);
                watcher1_SMap.Created -= new FileSystemEventHandler(OnChanged1);
                watcher1_SMap.Renamed -= new RenamedEventHandler(OnChanged1);
                watcher1_SMap.Deleted -= new FileSystemEventHandler(OnChanged1);
                watcher1_SMap.Dispose(); watcher1_SMap = null;
            }
        }
    }
}

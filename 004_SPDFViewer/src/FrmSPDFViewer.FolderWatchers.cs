/*
 * Turns file system notifications from three folder watchers into pending sPDF work items. For the
 * first watcher, it can also turn them into an offer to apply a support mapping table. Each sPDF
 * event finds or creates a SPDF_PENDING entry in its watcher's list (sPDFs_Pending1, 2 or 3). The
 * entry is stamped with the time noticed, the change kind and, while the file exists, its last
 * write time. The handler then starts timerforsPDFPendingCheck, which every handler shares. A
 * rename becomes an added-or-changed entry for the new path plus a deleted entry for the old one.
 * Any other file seen by the first watcher can reload the mapping and refresh the active
 * comparison view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.IO;
using Microsoft.Win32;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Data;
using System.Data.SQLite;
using PdfSharp.Drawing;
using RalleTro;
using PdfSharp.Pdf.AcroForms;
using System.Windows.Media.Media3D;
using OxyPlot;
using OxyPlot.Series;
using PdfSharp.Pdf.Content;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using RalleTro.Tools;
using OxyPlot.Annotations;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Handles change notifications from the first watcher. The extension is upper-cased before
        /// the test, so .sPDF in any letter case is queued and every other file is treated as a
        /// possible mapping table update.
        /// </summary>
        private void OnChanged1(object source, FileSystemEventArgs e)
        {
            if (System.IO.Path.GetExtension(e.Name).ToUpper() == ".SPDF")
            {
                // Entries are matched on the exact full path string, so the same file reported
                // with different letter case would get a second entry. Reusing a matched entry
                // keeps one record per path for repeated events.
                SPDF_PENDING s = sPDFs_Pending1.FirstOrDefault(r => r.Path_sPDF == e.FullPath);
                if (s != null)
                {
                    s.TimeChangeNoticed = DateTime.Now;
                    // Overwriting ChangeType lets a later change supersede an earlier Deleted mark
                    // for the same path.
                    s.ChangeType = ChangeTypes.AddedOrChanged;
                    s.Date_File = File.GetLastWriteTime(e.FullPath);
                }
                else
                {
                    sPDFs_Pending1.Add(new SPDF_PENDING()
                    {
                        Path_sPDF = e.FullPath,
                        TimeChangeNoticed = DateTime.Now,
                        ChangeType = ChangeTypes.AddedOrChanged,
                        Date_File = File.GetLastWriteTime(e.FullPath)
                    });
                }
                // Every sPDF event starts the shared pending-check timer; the entry, not this
                // handler, carries what must be processed.
                timerforsPDFPendingCheck.Start();
            }
            else
            {
                // A watcher can raise several Changed events for a single save. The upper-cased
                // path and write time of the last handled file let the repeat be dropped. Two
                // events for D:\DB\x.MAPP both stamped 10:00:05 reach this line: the first stores
                // that pair and continues, the second matches it and returns before any prompt.
                DateTime lastWriteTime = File.GetLastWriteTime(e.FullPath);
                if (e.FullPath.ToUpper() == lastReadFile && lastReadTime == lastWriteTime) return;
                lastReadFile = e.FullPath.ToUpper();
                lastReadTime = lastWriteTime;
                // The mapping table is looked up in sPDFListDB.DBFolderPath rather than taken from
                // the event, and only names at the top of that folder are collected.
                DirectoryInfo d = new DirectoryInfo(sPDFListDB.DBFolderPath);
                FileInfo[] fInfos = d.GetFiles("*.MAPP", SearchOption.TopDirectoryOnly);
                List<string> fMAPPs = fInfos.Select(r => r.Name).ToList();
                // Zero or several .MAPP files skip the prompt entirely; only a single candidate is
                // ever applied.
                if (fMAPPs.Count == 1)
                {
                    string msg = "A support mapping table is noticed.";
                    // The question names the file from the event, while the path applied below is
                    // built from the one .MAPP name found in the folder.
                    msg += "\r\nDo you want to apply [" + e.Name + "]?";

                    MessageBoxResult r = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (r == MessageBoxResult.Yes)
                    {
                        string filePath_MAPP = System.IO.Path.Combine(sPDFListDB.DBFolderPath, fMAPPs[0]);
                        string resultMsg = "";
                        // REST_MAPP_TBLs and USER_REST_TBLs are passed along with the mapping file
                        // path. Any text left in resultMsg is shown to the user afterwards, and an
                        // empty string means there is nothing to report.
                        REST_MAPP_TBL.TableFill_Support_Mapping(filePath_MAPP, REST_MAPP_TBLs, USER_REST_TBLs, ref resultMsg);
                        if (resultMsg != "")
                        {
                            MessageBox.Show(resultMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                        // After the mapping is reloaded, only the view mode that is currently
                        // active gets refreshed. Any mode not listed does nothing.
                        switch (sPDFViewMode)
                        {
                            case sPDFViewModes.DesignVSStress: //sPDF Flow 개별 서포트
                                // Watcher events arrive on a worker thread, so the list handler
                                // runs through the window's Dispatcher, called with a null sender
                                // and null arguments.
                                this.Dispatcher.Invoke(new Action(() => { LstsPDFs_SelectionChanged(null, null); }));
                                break;
                            case sPDFViewModes.StressVSIFC: //IFC 비교 뷰 일괄 서포트
                                // Each IFC item's sGenM rebuilds, in parallel across items, its
                                // restraint table, then hanger data, then ORI_REST_TBL from the
                                // existing tables. The lowest point node from the hanger step is
                                // not kept. Parallel.ForEach returns only after every item
                                // finishes, so the refresh below runs on rebuilt tables.
                                Parallel.ForEach(sPDFs_IFC, sPDF_IFC =>
                                {
                                    sPDF_IFC.sGenM.TableFill_CII_RESTRANT_M(sPDF_IFC.sGenM.ISOTYPE);
                                    int lowestPointNode = 0;
                                    sPDF_IFC.sGenM.TableFill_CII_HGRDATA_M(sPDF_IFC.sGenM.ISOTYPE, ref lowestPointNode);

                                    sPDF_IFC.sGenM.TableFill_ORI_REST_TBL_PerExistingTables_M();
                                });
                                this.Dispatcher.Invoke(new Action(() => { lstsPDFs_IFC_SelectionChanged(null, null); }));
                                break;
                            case sPDFViewModes.StressVSNEW: //S3D 비교 뷰 일괄 서포트
                                foreach (SPDF item in sPDFs_NEW)
                                {
                                    // Each item's sGenM reference is dropped before the refresh,
                                    // so no object built before the mapping change stays attached
                                    // to these items.
                                    item.sGenM = null;
                                }
                                this.Dispatcher.Invoke(new Action(() => { lstsPDFs_NEW_SelectionChanged(null, null); }));
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletion counterpart of OnChanged1 for the first watcher, using the same split between
        /// sPDF files and mapping files.
        /// </summary>
        private void OnDeleted1(object source, FileSystemEventArgs e)
        {
            if (System.IO.Path.GetExtension(e.Name).ToUpper() == ".SPDF")
            {
                // No last write time is read for a deleted file. An existing entry keeps whatever
                // Date_File it had, and only its kind and noticed time change.
                SPDF_PENDING s = sPDFs_Pending1.FirstOrDefault(r => r.Path_sPDF == e.FullPath);
                if (s != null)
                {
                    s.TimeChangeNoticed = DateTime.Now;
                    s.ChangeType = ChangeTypes.Deleted;
                }
                else
                {
                    sPDFs_Pending1.Add(new SPDF_PENDING()
                    {
                        Path_sPDF = e.FullPath,
                        TimeChangeNoticed = DateTime.Now,
                        ChangeType = ChangeTypes.Deleted,
                    });
                }
                timerforsPDFPendingCheck.Start();
            }
            else
            {
                // Unlike OnChanged1, no repeat filter on path and write time applies here. The
                // switch below also has no StressVSNEW case, so in that mode the mapping is
                // reloaded without any list refresh.
                DirectoryInfo d = new DirectoryInfo(sPDFListDB.DBFolderPath);
                FileInfo[] fInfos = d.GetFiles("*.MAPP", SearchOption.TopDirectoryOnly);
                List<string> fMAPPs = fInfos.Select(r => r.Name).ToList();
                if (fMAPPs.Count == 1)
                {
                    string msg = "A support mapping table is noticed.";
                    msg += "\r\nDo you want to apply [" + e.Name + "]?";

                    MessageBoxResult r = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (r == MessageBoxResult.Yes)
                    {
                        string filePath_MAPP = System.IO.Path.Combine(sPDFListDB.DBFolderPath, fMAPPs[0]);
                        string resultMsg = "";
                        REST_MAPP_TBL.TableFill_Support_Mapping(filePath_MAPP, REST_MAPP_TBLs, USER_REST_TBLs, ref resultMsg);
                        if (resultMsg != "")
                        {
                            MessageBox.Show(resultMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                        switch (sPDFViewMode)
                        {
                            case sPDFViewModes.DesignVSStress: //sPDF Flow 개별 서포트
                                this.Dispatcher.Invoke(new Action(() => { LstsPDFs_SelectionChanged(null, null); }));
                                break;
                            case sPDFViewModes.StressVSIFC: //IFC 비교 뷰 일괄 서포트
                                Parallel.ForEach(sPDFs_IFC, sPDF_IFC =>
                                {
                                    sPDF_IFC.sGenM.TableFill_CII_RESTRANT_M(sPDF_IFC.sGenM.ISOTYPE);
                                    int lowestPointNode = 0;
                                    sPDF_IFC.sGenM.TableFill_CII_HGRDATA_M(sPDF_IFC.sGenM.ISOTYPE, ref lowestPointNode);

                                    sPDF_IFC.sGenM.TableFill_ORI_REST_TBL_PerExistingTables_M();
                                });
                                this.Dispatcher.Invoke(new Action(() => { lstsPDFs_IFC_SelectionChanged(null, null); }));
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The extension test uses the new name. A rename that ends in .sPDF is queued, and a file
        /// renamed to any other extension goes through the mapping branch.
        /// </summary>
        private void OnRenamed1(object source, RenamedEventArgs e)
        {
            if (System.IO.Path.GetExtension(e.Name).ToUpper() == ".SPDF")
            {
                // The new path is recorded as added or changed, with its write time read from the
                // file under its new name.
                SPDF_PENDING s = sPDFs_Pending1.FirstOrDefault(r => r.Path_sPDF == e.FullPath);
                if (s != null)
                {
                    s.TimeChangeNoticed = DateTime.Now;
                    s.ChangeType = ChangeTypes.AddedOrChanged;
                    s.Date_File = File.GetLastWriteTime(e.FullPath);
                }
                else
                {
                    sPDFs_Pending1.Add(new SPDF_PENDING()
                    {
                        Path_sPDF = e.FullPath,
                        TimeChangeNoticed = DateTime.Now,
                        ChangeType = ChangeTypes.AddedOrChanged,
                        Date_File = File.GetLastWriteTime(e.FullPath)
                    });
                }

                // The old path is recorded as deleted in the same list. For example, renaming
                // a.sPDF to b.sPDF leaves two entries: b.sPDF as AddedOrChanged and a.sPDF as
                // Deleted.
                s = sPDFs_Pending1.FirstOrDefault(r => r.Path_sPDF == e.OldFullPath);
                if (s != null)
                {
                    s.TimeChangeNoticed = DateTime.Now;
                    s.ChangeType = ChangeTypes.Deleted;
                }
                else
                {
                    sPDFs_Pending1.Add(new SPDF_PENDING()
                    {
                        Path_sPDF = e.OldFullPath,
                        TimeChangeNoticed = DateTime.Now,
                        ChangeType = ChangeTypes.Deleted,
                    });
                }
                timerforsPDFPendingCheck.Start();
            }
            else
            {
                // Same mapping flow as OnChanged1, including the StressVSNEW case, but without the
                // repeat filter on path and write time.
                DirectoryInfo d = new DirectoryInfo(sPDFListDB.DBFolderPath);
                FileInfo[] fInfos = d.GetFiles("*.MAPP", SearchOption.TopDirectoryOnly);
                List<string> fMAPPs = fInfos.Select(r => r.Name).ToList();
                if (fMAPPs.Count == 1)
                {
                    string msg = "A support mapping table is noticed.";
                    msg += "\r\nDo you want to apply [" + e.Name + "]?";

                    MessageBoxResult r = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (r == MessageBoxResult.Yes)
                    {
                        string filePath_MAPP = System.IO.Path.Combine(sPDFListDB.DBFolderPath, fMAPPs[0]);
                        string resultMsg = "";
                        REST_MAPP_TBL.TableFill_Support_Mapping(filePath_MAPP, REST_MAPP_TBLs, USER_REST_TBLs, ref resultMsg);
                        if (resultMsg != "")
                        {
                            MessageBox.Show(resultMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                        switch (sPDFViewMode)
                        {
                            case sPDFViewModes.DesignVSStress: //sPDF Flow 개별 서포트
                                this.Dispatcher.Invoke(new Action(() => { LstsPDFs_SelectionChanged(null, null); }));
                                break;
                            case sPDFViewModes.StressVSIFC: //IFC 비교 뷰 일괄 서포트
                                Parallel.ForEach(sPDFs_IFC, sPDF_IFC =>
                                {
                                    sPDF_IFC.sGenM.TableFill_CII_RESTRANT_M(sPDF_IFC.sGenM.ISOTYPE);
                                    int lowestPointNode = 0;
                                    sPDF_IFC.sGenM.TableFill_CII_HGRDATA_M(sPDF_IFC.sGenM.ISOTYPE, ref lowestPointNode);

                                    sPDF_IFC.sGenM.TableFill_ORI_REST_TBL_PerExistingTables_M();
                                });
                                this.Dispatcher.Invoke(new Action(() => { lstsPDFs_IFC_SelectionChanged(null, null); }));
                                break;
                            case sPDFViewModes.StressVSNEW: //S3D 비교 뷰 일괄 서포트
                                foreach (SPDF item in sPDFs_NEW)
                                {
                                    item.sGenM = null;
                                }
                                this.Dispatcher.Invoke(new Action(() => { lstsPDFs_NEW_SelectionChanged(null, null); }));
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Replaces any existing second watcher with one on path that reacts to file name and last
        /// write changes of sPDF files. IncludeSubdirectories keeps its default of false, so only
        /// that folder's own files are reported.
        /// </summary>
        private void watch2_Start(string path)
        {
            if (watcher2 != null) watcher2_Dispose();
            watcher2 = new FileSystemWatcher();
            watcher2.Path = path;
            watcher2.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;

            // Only watch sPDF files.
            watcher2.Filter = "*.sPDF";

            // Add event handlers.
            watcher2.Changed += new FileSystemEventHandler(OnChanged2);
            // Created shares OnChanged2 with Changed, so a new file and a modified file produce
            // the same AddedOrChanged entry.
            watcher2.Created += new FileSystemEventHandler(OnChanged2);
            watcher2.Renamed += new RenamedEventHandler(OnRenamed2);
            watcher2.Deleted += new FileSystemEventHandler(OnDeleted2);

            // Begin watching.
            watcher2.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Public counterpart of watch2_Start. It feeds sPDFs_Pending3 through the third set of
        /// handlers and replaces any watcher already held in watcher3.
        /// </summary>
        public void watch3_Start(string path)
        {
            if (watcher3 != null) watcher3_Dispose();
            watcher3 = new FileSystemWatcher();
            watcher3.Path = path;
            watcher3.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;

            // Only watch sPDF files.
            watcher3.Filter = "*.sPDF";

            // Add event handlers.
            watcher3.Changed += new FileSystemEventHandler(OnChanged3);
            watcher3.Created += new FileSystemEventHandler(OnChanged3);
            watcher3.Renamed += new RenamedEventHandler(OnRenamed3);
            watcher3.Deleted += new FileSystemEventHandler(OnDeleted3);

            // Begin watching.
            watcher3.EnableRaisingEvents = true;
        }
        /// <summary>
        /// The null check makes a call with no watcher do nothing. Setting the field to null
        /// afterwards is what watch2_Start tests before creating a new watcher.
        /// </summary>
        private void watcher2_Dispose()
        {
            if (watcher2 == null) return;
            watcher2.Changed -= new FileSystemEventHandler(OnChanged2);
            watcher2.Created -= new FileSystemEventHandler(OnChanged2);
            watcher2.Renamed -= new RenamedEventHandler(OnChanged2);
            watcher2.Deleted -= new FileSystemEventHandler(OnChanged2);
            watcher2.Dispose();
            watcher2 = null;
        }
        /// <summary>
        /// Third-watcher counterpart of watcher2_Dispose, public like watch3_Start so the folder
        /// can be released from outside this part of the class.
        /// </summary>
        public void watcher3_Dispose()
        {
            if (watcher3 == null) return;
            watcher3.Changed -= new FileSystemEventHandler(OnChanged3);
            watcher3.Created -= new FileSystemEventHandler(OnChanged3);
            watcher3.Renamed -= new RenamedEventHandler(OnChanged3);
            watcher3.Deleted -= new FileSystemEventHandler(OnChanged3);
            watcher3.Dispose();
            watcher3 = null;
        }
        /// <summary>
        /// No extension check is needed here because watcher2's filter already limits events to
        /// sPDF files. Only entries with IsLatest false are reused. Once an entry is flagged
        /// IsLatest, a new event for that path adds a second, unflagged entry instead of changing
        /// the flagged one.
        /// </summary>
        private void OnChanged2(object source, FileSystemEventArgs e)
        {
            SPDF_PENDING s = sPDFs_Pending2.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsLatest);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.AddedOrChanged;
                s.Date_File = File.GetLastWriteTime(e.FullPath);
            }
            else
            {
                sPDFs_Pending2.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.AddedOrChanged,
                    Date_File = File.GetLastWriteTime(e.FullPath),
                    IsLatest = false
                });
            }
            timerforsPDFPendingCheck.Start();
        }
        /// <summary>
        /// Same scheme as OnChanged2 against sPDFs_Pending3, with IsStressed as the flag that stops
        /// an entry from being reused.
        /// </summary>
        private void OnChanged3(object source, FileSystemEventArgs e)
        {

            SPDF_PENDING s = sPDFs_Pending3.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsStressed);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.AddedOrChanged;
                s.Date_File = File.GetLastWriteTime(e.FullPath);
            }
            else
            {
                sPDFs_Pending3.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.AddedOrChanged,
                    Date_File = File.GetLastWriteTime(e.FullPath),
                    IsStressed = false
                });
            }
            timerforsPDFPendingCheck.Start();

        }

        /// <summary>
        /// Marks the file as deleted in sPDFs_Pending2. Only an entry whose IsLatest is false is
        /// reused, and Date_File is left untouched.
        /// </summary>
        private void OnDeleted2(object source, FileSystemEventArgs e)
        {
            SPDF_PENDING s = sPDFs_Pending2.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsLatest);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.Deleted;
            }
            else
            {
                sPDFs_Pending2.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.Deleted,
                    IsLatest = false
                });
            }
            timerforsPDFPendingCheck.Start();
        }
        /// <summary>
        /// Marks the file as deleted in sPDFs_Pending3. Only an entry whose IsStressed is false is
        /// reused, and Date_File is left untouched.
        /// </summary>
        private void OnDeleted3(object source, FileSystemEventArgs e)
        {
            SPDF_PENDING s = sPDFs_Pending3.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsStressed);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.Deleted;
            }
            else
            {
                sPDFs_Pending3.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.Deleted,
                    IsStressed = false
                });
            }
            timerforsPDFPendingCheck.Start();
        }
        /// <summary>
        /// Splits a rename in the second folder into two records: the new path as AddedOrChanged
        /// and the old path as Deleted. Each is matched only among entries whose IsLatest is false.
        /// </summary>
        private void OnRenamed2(object source, RenamedEventArgs e)
        {
            SPDF_PENDING s = sPDFs_Pending2.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsLatest);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.AddedOrChanged;
                s.Date_File = File.GetLastWriteTime(e.FullPath);
            }
            else
            {
                sPDFs_Pending2.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.AddedOrChanged,
                    Date_File = File.GetLastWriteTime(e.FullPath),
                    IsLatest = false
                });
            }

            s = sPDFs_Pending2.FirstOrDefault(r => r.Path_sPDF == e.OldFullPath && !r.IsLatest);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.Deleted;
            }
            else
            {
                sPDFs_Pending2.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.OldFullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.Deleted,
                    IsLatest = false
                });
            }
            timerforsPDFPendingCheck.Start();
        }
        /// <summary>
        /// Splits a rename in the third folder the same way as OnRenamed2, but entries are matched
        /// only where IsStressed is false.
        /// </summary>
        private void OnRenamed3(object source, RenamedEventArgs e)
        {
            SPDF_PENDING s = sPDFs_Pending3.FirstOrDefault(r => r.Path_sPDF == e.FullPath && !r.IsStressed);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.AddedOrChanged;
                s.Date_File = File.GetLastWriteTime(e.FullPath);
            }
            else
            {
                sPDFs_Pending3.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.FullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.AddedOrChanged,
                    Date_File = File.GetLastWriteTime(e.FullPath),
                    IsStressed = false,
                });
            }

            s = sPDFs_Pending3.FirstOrDefault(r => r.Path_sPDF == e.OldFullPath && !r.IsStressed);
            if (s != null)
            {
                s.TimeChangeNoticed = DateTime.Now;
                s.ChangeType = ChangeTypes.Deleted;
            }
            else
            {
                sPDFs_Pending3.Add(new SPDF_PENDING()
                {
                    Path_sPDF = e.OldFullPath,
                    TimeChangeNoticed = DateTime.Now,
                    ChangeType = ChangeTypes.Deleted,
                    IsStressed = false,
                });
            }
            // All three pending lists share this one timer, so a single check run sees entries
            // from every watcher.
            timerforsPDFPendingCheck.Start();
        }
    }
}

/*
 * Handles the main window's menus, list context menu and close event, all driven by shared window
 * state: the sPDF lists, the list controls, the image and 3D view controls, and sPDFViewMode. The
 * database item refreshes status and update flags before it reads them, pushes pending data into
 * the sPDF list and colours itself red while an update is pending. The comparison items set
 * sPDFViewMode according to which menu item fired and whether it is checked, and the C2 ISO
 * checkbox then uses that mode to pick which list and image to reload. Other handlers export a C2
 * ISO drawing to a DXF file, read the latest version string from a web page, and on close save
 * settings, delete temporary files and end the process.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SPDFViewer
{
    #region Window Action
    public partial class FrmSPDFViewer : Window
    {
        #region Main Menu Item Click Action

        private void MnuDB_Click(object sender, RoutedEventArgs e)
        {
            // The status must be refreshed and the update requirements recomputed before
            // IssPDFstoBeUpdated and IsDBtoBeUpdated are read, because both flags come from these
            // two calls.
            sPDFListDB.RefreshDBStatus();
            sPDFListDB.RefreshDataUpdateRequiements(sPDFs);
            if (sPDFListDB.IssPDFstoBeUpdated)
            {
                sPDFListDB.sPDFUpdatePerDB(sPDFs, null);
            }

            // A red foreground and a tooltip mark a pending database update; black with an empty
            // tooltip clears that mark.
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


        private void MnuShowStatistics_Click(object sender, RoutedEventArgs e)
        {
            // The statistics window is shown non-modally with the current sPDF list, so the main
            // window stays usable.
            var frmStat = new FrmStatistics(sPDFs);
            frmStat.Show();
        }

        private void MnuView_IncludeOld_Click(object sender, RoutedEventArgs e)
        {
            IsIncludeOldnNew = mnuView_IncludeOld.IsChecked;
            // Calls the search handler with null sender and args, so the current search runs again
            // under the new include flag.
            TxtSearch_KeyDown(null, null);
        }

        private void ComparisonOption_Changed(object sender, RoutedEventArgs e)
        {
            // The branch is chosen by the Name of the MenuItem that fired and its checked state.
            // Unchecking StressvsNEW, DesignvsNEW or IFCvsStress matches no named branch and falls
            // to the final else, which sets the mode from the StressvsStress item's state.
            if (((MenuItem)sender).Name == "mnuView_StressvsNEW" && mnuView_StressvsNEW.IsChecked)
            {
                // The previous mode is saved so that it can be put back if the folder is not ready
                // for this comparison.
                var theBackupMode = sPDFViewMode;
                if (!CheckIfIFCorNEWComparisonReady(sPDFListDB.DBFolderPath, sPDFViewModes.StressVSNEW))
                {
                    sPDFViewMode = theBackupMode;
                    return;
                }
                else
                {
                    // Force Loading latest sGenM for NEW sPDFs. MainWindow.cs #sGenM_NEW
                    foreach (var r in sPDFs_NEW) r.sGenM = null;

                    
                    sPDFViewMode = sPDFViewModes.StressVSNEW;
                    // The second list column gets the width of the first, so both lists show side
                    // by side at the same size.
                    colWidth_List2.Width = colWidth_List1.Width;

                    // With NEW items, the first one is selected. With none, the 3D viewport, both
                    // images and sReport are cleared so nothing from the previous mode stays on
                    // screen.
                    if (lstsPDFs_NEW.Items.Count > 0)
                        lstsPDFs_NEW.SelectedIndex = 0;
                    else
                    {
                        MainViewPort.Children.Clear();
                        imgPDF.Source = null;
                        imgPDF_Old.Source = null;
                        sReport = null;
                    }
                }
            }
            else if (((MenuItem)sender).Name == "mnuView_DesignvsNEW" && mnuView_DesignvsNEW.IsChecked)
            {
                var theBackupMode = sPDFViewMode;
                // Here the mode is set before the readiness check, so a failed check has to
                // restore the saved mode.
                sPDFViewMode = sPDFViewModes.DesignVSNEW;
                if (!CheckIfIFCorNEWComparisonReady(sPDFListDB.DBFolderPath, sPDFViewModes.DesignVSNEW))
                {
                    sPDFViewMode = theBackupMode;
                    return;
                }
                else
                {
                    // Force Loading latest sGenM for NEW sPDFs. MainWindow.cs #sGenM_NEW
                    foreach (var r in sPDFs_NEW) r.sGenM = null;

                    sPDFViewMode = sPDFViewModes.DesignVSNEW;
                    colWidth_List2.Width = colWidth_List1.Width;

                    if (lstsPDFs_NEW.Items.Count > 0)
                        lstsPDFs_NEW.SelectedIndex = 0;
                    else
                    {
                        MainViewPort.Children.Clear();
                        imgPDF.Source = null;
                        imgPDF_Old.Source = null;
                        sReport = null;
                    }
                }
            }
            else if (((MenuItem)sender).Name == "mnuView_IFCvsStress" && mnuView_IFCvsStress.IsChecked)
            {
                sPDFViewMode = sPDFViewModes.StressVSIFC;
                colWidth_List2.Width = colWidth_List1.Width;
            }
            else
            {
                // Unchecking DesignvsStress falls back to DesignVSDesign, while unchecking
                // DesignvsDesign or StressvsStress falls back to DesignVSStress.
                if (((MenuItem)sender).Name == "mnuView_DesignvsStress")
                {
                    if (mnuView_DesignvsStress.IsChecked)
                    {
                        sPDFViewMode = sPDFViewModes.DesignVSStress; // Restore
                    }
                    else
                    {
                        sPDFViewMode = sPDFViewModes.DesignVSDesign;
                        colWidth_List2.Width = colWidth_List1.Width;
                    }
                }

                else if (((MenuItem)sender).Name == "mnuView_DesignvsDesign")
                {
                    if (mnuView_DesignvsDesign.IsChecked)
                    {
                        sPDFViewMode = sPDFViewModes.DesignVSDesign;
                        colWidth_List2.Width = colWidth_List1.Width;
                    }
                    else
                    {
                        sPDFViewMode = sPDFViewModes.DesignVSStress; // Restore
                    }
                }
                else
                {
                    if (mnuView_StressvsStress.IsChecked)
                    {
                        sPDFViewMode = sPDFViewModes.StressVSStress;
                        colWidth_List2.Width = colWidth_List1.Width;
                    }
                    else
                    {
                        sPDFViewMode = sPDFViewModes.DesignVSStress; // Restore
                    }
                }
            }
        }

        private void MnusDownloadLatest_Click(object sender, RoutedEventArgs e)
        {

            MyFunctions.OpenWebForLatestVersionsPDFViewer();
        }

        /// <summary>
        /// The result comes back through the ref parameter. It first holds a "Not Found" message
        /// that stays unless a download and parse succeed.
        /// </summary>
        public void GetsPDFViewerVerionFromWeb(ref string theLatestVer)
        {
            theLatestVer = "Not Found (Failed in Accessing Server)";
            string[] spTxt;
            
            string thePathURL = "https://www.viewer-updates.example/history.html";
            string thePathURL2 = "https://mirror.viewer-updates.example/history.html";


            // Takes element 1 of splitting the page on the version marker, then element 0 of
            // splitting that on "<". An unreachable page or a missing marker, which leaves no
            // element 1, throws and moves on to the mirror page.
            try
            {
                using (WebClient wc = new WebClient())
                {
                    string txt = wc.DownloadString(thePathURL);
                    spTxt = txt.Split2("sPDFViewer Ver: ");
                    spTxt = spTxt[1].Split2("<");
                    theLatestVer = spTxt[0].Trim();
                } // End Of Using WebClient wc = new WebClient())
            }
            catch
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        string txt = wc.DownloadString(thePathURL2);
                        spTxt = txt.Split2("sPDFViewer Ver: ");
                        spTxt = spTxt[1].Split2("<");
                        theLatestVer = spTxt[0].Trim();
                    } // End Of Using WebClient wc = new WebClient())
                }
                catch
                {
                    ;
                }
            }
        }

        #endregion

        private void CmforlstsPDFs_ShowC2ISO_Click(object sender, RoutedEventArgs e)
        {
            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;
            // Does nothing when no sPDF is selected or no C2 ISO folder is set.
            if (sPDF == null || C2ISODIR == "") return;

            if (string.IsNullOrEmpty(sPDF.C2ISOSource))
            {
                string message = "Selected sPDF doesn't include C2 ISO.\r\nInstead, smart ISO may be included.";
                MessageBox.Show(message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The file name is the sPDF's Name_sPDF2 plus ".dxf" inside C2ISODIR; for example
            // "A-100" becomes C2ISODIR\A-100.dxf.
            string filePath = Path.Combine(C2ISODIR, sPDF.Name_sPDF2 + ".dxf");
            // The stored source escapes parentheses as "\(" and "\)". These escapes are removed
            // and the text is split on CRLF into lines for writing.
            var dxfTxt = sPDF.C2ISOSource.Replace(@"\(", "(").Replace(@"\)", ")").Split(new[] { "\r\n" }, StringSplitOptions.None);
            // The file is written only when no other program has it open. It is written as
            // ISO-8859-1 and then opened through the shell's default program for .dxf files.
            if (!MyFunctions.IsFileExistsAndInUsebyOther(filePath))
            {
                File.WriteAllLines(filePath, dxfTxt, Encoding.GetEncoding("iso-8859-1"));
                System.Diagnostics.Process.Start(filePath);
            }
            else
            {
                string message = "Please close [" + Path.GetFileName(filePath) + "] from AutoCAD and try again.";
                MessageBox.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ChkViewC2ISO_Click(object sender, RoutedEventArgs e)
        {
            // StressVSIFC and StressVSNEW reload only the old-side image from the Stress list.
            // DesignVSNEW reloads it from the Design list. Every other mode reloads the main image
            // from lstsPDFs and, except in DesignVSStress, also the old-side image from
            // lstsPDFs_Old.
            if (    sPDFViewMode == sPDFViewModes.StressVSIFC 
                 || sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                SPDF tpSPDFStress = (SPDF)lstsPDFs_Stress.SelectedItem;
                if (tpSPDFStress == null) return;
                SPDF.Loadpdf(imgPDF_Old, tpSPDFStress.Path_sPDF, chkViewC2ISO.IsChecked.Value, tpSPDFStress.IsC2ISO, tpSPDFStress.IsWithDesignISO);
            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
            {
                SPDF tpSPDFDesign = (SPDF)lstsPDFs_Design.SelectedItem;
                if (tpSPDFDesign == null) return;
                SPDF.Loadpdf(imgPDF_Old, tpSPDFDesign.Path_sPDF, chkViewC2ISO.IsChecked.Value, tpSPDFDesign.IsC2ISO, tpSPDFDesign.IsWithDesignISO);
            }
            else
            {
                SPDF tpSPDFNew = (SPDF)lstsPDFs.SelectedItem;
                if (tpSPDFNew == null) return;
                SPDF.Loadpdf(imgPDF, tpSPDFNew.Path_sPDF, chkViewC2ISO.IsChecked.Value, tpSPDFNew.IsC2ISO, tpSPDFNew.IsWithDesignISO);

                if (sPDFViewMode != sPDFViewModes.DesignVSStress)
                {
                    SPDF tpSPDFOld = (SPDF)lstsPDFs_Old.SelectedItem;
                    if (tpSPDFOld == null) return;
                    SPDF.Loadpdf(imgPDF_Old, tpSPDFOld.Path_sPDF, chkViewC2ISO.IsChecked.Value, tpSPDFOld.IsC2ISO, tpSPDFOld.IsWithDesignISO);
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A null sender skips saving the configuration and deleting temp files, but the
            // application still shuts down.
            if (sender != null)
            {
                SaveConfigAll();
                // Each sPDF may own up to two temporary files, tmpPath1 and tmpPath2, and each one
                // that still exists is deleted. Design and Stress lists may be null and are
                // checked; NEW and IFC lists are not checked for null and only their tmpPath1 is
                // deleted.
                foreach (var tpSPDF in sPDFs.Where(r => r.tmpPath1 != null)) { if (File.Exists(tpSPDF.tmpPath1)) File.Delete(tpSPDF.tmpPath1); }
                foreach (var tpSPDF in sPDFs.Where(r => r.tmpPath2 != null)) { if (File.Exists(tpSPDF.tmpPath2)) File.Delete(tpSPDF.tmpPath2); }

                if (sPDFs_Design != null)
                {
                    foreach (var tpSPDF in sPDFs_Design.Where(r => r.tmpPath1 != null)) { if (File.Exists(tpSPDF.tmpPath1)) File.Delete(tpSPDF.tmpPath1); }
                    foreach (var tpSPDF in sPDFs_Design.Where(r => r.tmpPath2 != null)) { if (File.Exists(tpSPDF.tmpPath2)) File.Delete(tpSPDF.tmpPath2); }
                }

                if (sPDFs_Stress != null)
                {
                    foreach (var tpSPDF in sPDFs_Stress.Where(r => r.tmpPath1 != null)) { if (File.Exists(tpSPDF.tmpPath1)) File.Delete(tpSPDF.tmpPath1); }
                    foreach (var tpSPDF in sPDFs_Stress.Where(r => r.tmpPath2 != null)) { if (File.Exists(tpSPDF.tmpPath2)) File.Delete(tpSPDF.tmpPath2); }
                }

                foreach (var tpSPDF in sPDFs_NEW.Where(r => r.tmpPath1 != null)) { if (File.Exists(tpSPDF.tmpPath1)) File.Delete(tpSPDF.tmpPath1); }
                foreach (var tpSPDF in sPDFs_IFC.Where(r => r.tmpPath1 != null)) { if (File.Exists(tpSPDF.tmpPath1)) File.Delete(tpSPDF.tmpPath1); }

            }

            // After Shutdown, the current process is killed so that it ends at once, even if other
            // work is still running.
            Application.Current.Shutdown();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void ReportProgress(object sender, ProgressReportModel e)
        { }
    }
    #endregion
}

/*
 * Builds a spring-support list workbook from the loaded sPDFs, and fills the recently-used-folder
 * submenu. The export handler narrows the sPDFs to latest, stressed spring entries and runs a
 * modal processing dialog that must attach an sReport to each. It then merges each report's
 * hanger, load and note rows and picks a file name, company layout and units from the most common
 * values. It writes the .xlsx through one of three writer methods and detaches every sReport
 * afterwards. The submenu handler shows up to five recent folders in five fixed menu items.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using RalleTro.Extensions;

namespace SPDFViewer
{
    /// <summary>
    /// FrmSPDFViewer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Runs the whole export in order: filter, process, merge, ask for a file, resolve layout
        /// and units, build hyperlink paths, write, then release the reports.
        /// </summary>
        private void mnuExportSpringList_Click(object sender, RoutedEventArgs e)
        {
            // Only entries that are latest, stressed and springs at once are exported; every later
            // step works on this list, not on the full sPDFs.
            List<RalleTro.SPDF> sPDFs_Stressed_SpringsOnly = sPDFs.Where(r => r.IsLatest && r.IsStressed && r.IsSpring).ToList();
            List<RalleTro.Tools.L_HANGERS_TBL> l_HANGERS_TBLs = new List<RalleTro.Tools.L_HANGERS_TBL>();
            List<RalleTro.Tools.LOADS_TBL> lOADS_TBLs = new List<RalleTro.Tools.LOADS_TBL>();
            List<RalleTro.Tools.REST_NOTE_TBL> rEST_NOTE_TBLs = new List<RalleTro.Tools.REST_NOTE_TBL>();

            // An empty selection stops here, before the processing dialog or the save dialog is
            // shown.
            if (sPDFs_Stressed_SpringsOnly.Count() == 0)
            {
                MessageBox.Show("There is no sPDFs having spring supoort.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The merge loop below reads s.sReport on every filtered entry, so when IsOK is set
            // this dialog must have filled sReport on each of them.
            FrmProcessingsPDFs f = new FrmProcessingsPDFs(sPDFs_Stressed_SpringsOnly, null, 100);
            f.ShowDialog();

            // On a failed or cancelled run, sReport is reset on each filtered entry, the same
            // cleanup done after a successful write.
            if (!f.IsOK)
            {
                foreach (var s in sPDFs_Stressed_SpringsOnly)
                {
                    s.sReport = null;
                }
                return;
            }

            foreach (var s in sPDFs_Stressed_SpringsOnly)
            {
                // Hanger rows are stamped with their source STRESSFILE before merging so they stay
                // traceable in the combined list; load and note rows are not stamped.
                foreach (var t in s.sReport.L_HANGERS_TBLs)
                    t.STRESSFILE = s.STRESSFILE;

                l_HANGERS_TBLs.AddRange(s.sReport.L_HANGERS_TBLs);
                lOADS_TBLs.AddRange(s.sReport.LOADS_TBLs);
                rEST_NOTE_TBLs.AddRange(s.sReport.REST_NOTE_TBLs);
            }
            int i = 0, j = 0, k = 0, m = 0;

            string FileName = "";
            var dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Filter = "Excel File (*.xlsx)|*.xlsx";

            // The default name is used only when no sPDF has a non-empty PRJ_NAME; all sPDFs are
            // counted, not just the filtered ones.
            string prj_name = "PROJECT NAME";
            if (sPDFs.Where(r => r.PRJ_NAME != "").Count() > 0)
            {
                // Picks the most frequent project name: for names A, A, B the result is A. On a
                // tie, GroupBy keeps first-appearance order and OrderByDescending is stable, so
                // the name seen first wins.
                prj_name = sPDFs.Where(r => r.PRJ_NAME != "").GroupBy(r => r.PRJ_NAME).OrderByDescending(gr => gr.Count()).Select(gr => gr.Key).First();
            }

            dlg.FileName = prj_name + " (Springs).xlsx";

            // A cancelled dialog leaves FileName empty, which ends the export at the next check.
            if (dlg.ShowDialog() == true)
            {
                FileName = dlg.FileNames[0];
            }
            if (FileName == "")
                return;

            // The checks run in a fixed order and the first company found on any sPDF wins, even
            // if another company is more common; with no match the initial value stays.
            RalleTro.Tools.Companies company = RalleTro.Tools.Companies.VXRA_Canada;
            if (sPDFs.Where(r => r.Company == RalleTro.Tools.Companies.GARNEMEX.ToString()).Count() > 0)
                company = RalleTro.Tools.Companies.GARNEMEX;
            else if (sPDFs.Where(r => r.Company == RalleTro.Tools.Companies.NSC.ToString()).Count() > 0)
                company = RalleTro.Tools.Companies.NSC;
            else if (sPDFs.Where(r => r.Company == RalleTro.Tools.Companies.MD3esign.ToString()).Count() > 0)
                company = RalleTro.Tools.Companies.MD3esign;
            else if (sPDFs.Where(r => r.Company == RalleTro.Tools.Companies.SGC.ToString()).Count() > 0)
                company = RalleTro.Tools.Companies.SGC;
            else if (sPDFs.Where(r => r.Company == RalleTro.Tools.Companies.ANC.ToString()).Count() > 0)
                company = RalleTro.Tools.Companies.ANC;

            // Default unit labels follow the global UNIT_L: inch selects the imperial labels, any
            // other value the metric ones.
            string fUnit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? "lb." : "N.";
            string sUnit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? "lb./inch." : "N./mm.";

            string lengthUnit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? "inch." : "mm.";
            string tUnit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? "F." : "C.";
            string cUnit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch ? "psi." : "kPa";

            // Each of these sets holds the hanger rows that report their own unit text for one
            // quantity.
            var ee = l_HANGERS_TBLs.Where(r => r.FUNITS != "");
            var ss = l_HANGERS_TBLs.Where(r => r.SRUNITS != "");
            var ll = l_HANGERS_TBLs.Where(r => r.LENUNITS != "");
            var tt = l_HANGERS_TBLs.Where(r => r.TUNITS != "");
            var pp = l_HANGERS_TBLs.Where(r => r.PUNITS != "");

            // A default label is replaced by the most frequent non-empty unit text among the
            // merged hanger rows. For example, two rows with "kN" and one with "N" give "kN". The
            // default survives only when no row carries that unit.
            fUnit = ee.Count() == 0 ? fUnit : ee.GroupBy(r => r.FUNITS).OrderByDescending(gr => gr.Count()).First().Key;
            sUnit = ss.Count() == 0 ? sUnit : ss.GroupBy(r => r.SRUNITS).OrderByDescending(gr => gr.Count()).First().Key;
            lengthUnit = ll.Count() == 0 ? lengthUnit : ll.GroupBy(r => r.LENUNITS).OrderByDescending(gr => gr.Count()).First().Key;
            tUnit = tt.Count() == 0 ? tUnit : tt.GroupBy(r => r.TUNITS).OrderByDescending(gr => gr.Count()).First().Key;
            cUnit = pp.Count() == 0 ? cUnit : pp.GroupBy(r => r.PUNITS).OrderByDescending(gr => gr.Count()).First().Key;

            string exportDirectory = System.IO.Path.GetDirectoryName(FileName);

            // Only the first filtered sPDF's folder is tested, so the relative-link offer assumes
            // all files sit under the same tree.
            string pdfDirectory = System.IO.Path.GetDirectoryName(sPDFs_Stressed_SpringsOnly.First().Path_sPDF);
            bool isRelativePath = false;

            // Relative links are offered only when that folder lies under the export folder, e.g.
            // export C:\Proj with sPDFs in C:\Proj\Stress. The test is case-sensitive, so
            // differing letter case skips the offer.
            if (pdfDirectory.StartsWith(exportDirectory))
            {
                if (MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    isRelativePath = true;
                    // Ending exportDirectory with a backslash makes the Replace below also strip
                    // the separator, so C:\Proj\Stress\a.pdf becomes Stress\a.pdf rather than
                    // \Stress\a.pdf.
                    if (exportDirectory.Right(1) != @"\")
                        exportDirectory += @"\";
                }
            }

            // Maps each sPDF name to the hyperlink target the writers receive.
            Dictionary<string, string> dicSpdfPath = new Dictionary<string, string>();
            // Distinct on the anonymous type compares both fields by value, so repeated name/path
            // pairs collapse to one.
            foreach (var v in sPDFs_Stressed_SpringsOnly.Select(r => new { Name_sPDF2 = r.Name_sPDF2, Path_sPDF = r.Path_sPDF }).Distinct())
            {
                // The indexer overwrites, so if one name appears with two paths the later one is
                // kept. Replace removes every occurrence of the export folder text, not only a
                // leading one.
                dicSpdfPath[v.Name_sPDF2] = isRelativePath == true ? v.Path_sPDF.Replace(exportDirectory, "") : v.Path_sPDF;
            }

            bool isForVXR = true;
            // Two companies get their own layouts, and only one of them also takes the pressure
            // unit cUnit; every other company, including the default, uses the default layout.
            if (company == RalleTro.Tools.Companies.GARNEMEX)
            {
                RalleTro.Tools.Report_Spring_Support.CreateSpringListExcel_GARNEMEX(FileName, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, dicSpdfPath, fUnit, sUnit, lengthUnit, tUnit, isForVXR);
            }
            else if (company == RalleTro.Tools.Companies.SGC)
                RalleTro.Tools.Report_Spring_Support.CreateSpringListExcel_SGC(FileName, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, dicSpdfPath, fUnit, sUnit, lengthUnit, tUnit, cUnit, isForVXR);
            else
                RalleTro.Tools.Report_Spring_Support.CreateSpringListExcel_Default(FileName, l_HANGERS_TBLs, lOADS_TBLs, rEST_NOTE_TBLs, dicSpdfPath, fUnit, sUnit, lengthUnit, tUnit, isForVXR);

            // Detaches the reports from the filtered entries once the workbook has been written.
            foreach (var s in sPDFs_Stressed_SpringsOnly)
            {
                s.sReport = null;
            }

        }

        /// <summary>
        /// Refreshes the five fixed submenu items each time the submenu opens, so they track the
        /// current RECENTFOLDER_DATE_TBLs.
        /// </summary>
        private void mnuSelectaFolderfromRecentlyUsed_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // Keeps the five newest entries by DATE, then reorders them alphabetically by their
            // last path segment, so menu order is by folder name and not by recency.
            List<RalleTro.Tools.RECENTFOLDER_DATE_TBL> rECENTFOLDER_DATE_TBLs_Latest
               = RECENTFOLDER_DATE_TBLs.OrderByDescending(r => r.DATE).Take(5).OrderBy(r => r.RECENTFOLDER.Split('\\').Last()).ToList();

            int cnt = rECENTFOLDER_DATE_TBLs_Latest.Count();
            // Items 2 to 5 start hidden and each branch below shows only as many as there are
            // entries; item 1 stays visible and is disabled when the list is empty.
            mnuRecentlyUsedFolder2.Visibility = Visibility.Collapsed;
            mnuRecentlyUsedFolder3.Visibility = Visibility.Collapsed;
            mnuRecentlyUsedFolder4.Visibility = Visibility.Collapsed;
            mnuRecentlyUsedFolder5.Visibility = Visibility.Collapsed;

            // With no recent folders, item 1 becomes a disabled placeholder and nothing else
            // changes.
            if (rECENTFOLDER_DATE_TBLs_Latest.Count() == 0)
            {
                mnuRecentlyUsedFolder1.Header = "Not Available";
                mnuRecentlyUsedFolder1.IsEnabled = false;
                return;
            }
            else if (rECENTFOLDER_DATE_TBLs_Latest.Count() == 1)
            {
                mnuRecentlyUsedFolder1.IsEnabled = true;
                // The header shows only the last folder segment after an ellipsis, while Tag and
                // ToolTip keep the full path for use when the item is chosen.
                mnuRecentlyUsedFolder1.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder1.Tag = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
                mnuRecentlyUsedFolder1.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
            }
            else if (rECENTFOLDER_DATE_TBLs_Latest.Count() == 2)
            {
                mnuRecentlyUsedFolder1.IsEnabled = true;
                mnuRecentlyUsedFolder1.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder1.Tag = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
                mnuRecentlyUsedFolder1.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;

                mnuRecentlyUsedFolder2.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder2.Tag = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.Visibility = Visibility.Visible;
            }
            else if (rECENTFOLDER_DATE_TBLs_Latest.Count() == 3)
            {
                mnuRecentlyUsedFolder1.IsEnabled = true;
                mnuRecentlyUsedFolder1.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder1.Tag = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
                mnuRecentlyUsedFolder1.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;

                mnuRecentlyUsedFolder2.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder2.Tag = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder3.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder3.Tag = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.Visibility = Visibility.Visible;
            }
            else if (rECENTFOLDER_DATE_TBLs_Latest.Count() == 4)
            {
                mnuRecentlyUsedFolder1.IsEnabled = true;
                mnuRecentlyUsedFolder1.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder1.Tag = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
                mnuRecentlyUsedFolder1.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;

                mnuRecentlyUsedFolder2.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder2.Tag = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder3.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder3.Tag = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder4.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder4.Tag = rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER;
                mnuRecentlyUsedFolder4.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER;
                mnuRecentlyUsedFolder4.Visibility = Visibility.Visible;
            }
            else
            {
                mnuRecentlyUsedFolder1.IsEnabled = true;
                mnuRecentlyUsedFolder1.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder1.Tag = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;
                mnuRecentlyUsedFolder1.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[0].RECENTFOLDER;

                mnuRecentlyUsedFolder2.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder2.Tag = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[1].RECENTFOLDER;
                mnuRecentlyUsedFolder2.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder3.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder3.Tag = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[2].RECENTFOLDER;
                mnuRecentlyUsedFolder3.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder4.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder4.Tag = rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER;
                mnuRecentlyUsedFolder4.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[3].RECENTFOLDER;
                mnuRecentlyUsedFolder4.Visibility = Visibility.Visible;

                mnuRecentlyUsedFolder5.Header = @"...\" + rECENTFOLDER_DATE_TBLs_Latest[4].RECENTFOLDER.Split2('\\').Last();
                mnuRecentlyUsedFolder5.Tag = rECENTFOLDER_DATE_TBLs_Latest[4].RECENTFOLDER;
                mnuRecentlyUsedFolder5.ToolTip = rECENTFOLDER_DATE_TBLs_Latest[4].RECENTFOLDER;
                mnuRecentlyUsedFolder5.Visibility = Visibility.Visible;

            }
        }
    }
}

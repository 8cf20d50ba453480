/*
 * Handles the tower definition table actions of the tower management window. Double-clicking the
 * 3D viewport re-aims the camera using coordinate rows gathered from the selected sPDFs. The menu
 * items export and import tower definition tables as Excel files. Import merges incoming
 * definitions into the current list by name, asking before it replaces duplicates. It then
 * rewrites a fixed workbook beside the latest sPDF and rebinds the plot-group combo box, keeping
 * the previous selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;


using System.Windows.Shapes;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System.IO;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows.Threading;
using System.Windows.Automation;
using RalleTro;
using RalleTro.Tools;
using System.Windows.Controls.Primitives;
using OxyPlot.Wpf;
using static RalleTro.PlotTools;
using DocumentFormat.OpenXml.Office.CustomUI;
using System.Windows.Documents;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {

        private void MainViewPort_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
            // Report coordinate tables take priority: sGenM tables are used only when no selected
            // sPDF has an sReport, so the two sources are never mixed.
            if (SelsPDFs.Where(r => r.sReport != null).Count() > 0)
            {
                foreach (SPDF sPDF in SelsPDFs.Where(r => r.sReport != null))
                {
                    CII_COOR_TBLs.AddRange(sPDF.sReport.CII_COOR_TBLs);
                }
            }
            else if (SelsPDFs.Where(r => r.sGenM != null).Count() > 0)
            {
                foreach (SPDF sPDF in SelsPDFs.Where(r => r.sGenM != null))
                {
                    CII_COOR_TBLs.AddRange(sPDF.sGenM.CII_COOR_TBLs);
                }
            }
            // With nothing selected, or no rows collected, the camera is left unchanged.
            if (CII_COOR_TBLs.Count > 0) CameraResetforCursorPosition(MainViewPort, CII_COOR_TBLs);
        }




        private void mnuExportTowerTable_Click(object sender, RoutedEventArgs e)
        {
            int npts = 0;
            int npdfs = 0;
            int ntdts = 0;
            int ntdes = 0;
            string rs = "";
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = "Export Tower Definition Table";
            dlg.Filter = "Excel File (*.xlsx)|*.xlsx";


            // The default file name uses the first sPDF's project name, falling back to "Project";
            // e.g. PRJ_NAME "A1" gives "Tower Def Table (A1).xlsx".
            string prjname = "Project";
            var prjnames = sPDFs.Select(r => r.PRJ_NAME);
            if (prjnames.Count() > 0)
            {
                prjname = prjnames.First();
            }
            dlg.FileName = "Tower Def Table (" + prjname + ").xlsx";
            if (dlg.ShowDialog() == true)
            {
                rs = dlg.FileNames[0];
            }
            // A cancelled dialog leaves rs empty, so nothing is exported.
            if (rs == "") return;

            // This call passes true, whereas the reserved copy written after an import passes
            // false.
            TowerDefineTable.ExportExcel(rs, TowerDefineTables, true);

        }



        /// <summary>
        /// Resolves to the folder of the first sPDF flagged IsLatest plus the fixed file name, e.g.
        /// "folder\a.spdf" gives "folder\00Tower_Define_Table.xlsx"; returns an empty string when
        /// no sPDF is flagged.
        /// </summary>
        public string Path_ReservedfileTowerDef
        {
            get
            {
                string rs = "";
                var t = sPDFs.Where(r => r.IsLatest);
                if (t.Count() > 0)
                {
                    rs = System.IO.Path.GetDirectoryName(t.First().Path_sPDF);
                }
                else
                {
                    return "";
                }
                return System.IO.Path.Combine(rs, "00Tower_Define_Table.xlsx");
            }
        }


        private void mnuImportTowerTable_Click(object sender, RoutedEventArgs e)
        {
            string rs = "";


            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel File (*.xlsx)|*.xlsx";
            if (dlg.ShowDialog() == true)
            {
                rs = dlg.FileNames[0];
            }
            if (rs == "") return;

            // The import is refused while another program holds the workbook open.
            if (MyFunctions.IsFileExistsAndInUsebyOther(rs))
            {
                MessageBox.Show("Close the file, " + System.IO.Path.GetFileName(rs) + " and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                return;
            }

            List<TowerDefineTable> newTables = new List<TowerDefineTable>();
            TowerDefineTable.ImportExcel(rs, newTables, NorthDir);

            bool replace = true;
            // Holds the names of incoming definitions that already exist in TowerDefineTables.
            var dupNames = newTables.Where(r => TowerDefineTables.Select(x => x.Name).Contains(r.Name)).Select(r => r.Name);
            if (dupNames.Count() > 0)
            {
                string msg = "Do you want to replace exisitng Tower Definitions with new ones for\r\n";
                msg += String.Join("\r\n", dupNames);
                if (MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    replace = false;
                }
            }

            // Yes drops the old entries so the imported ones replace them; No drops the incoming
            // duplicates instead. E.g. existing {T1,T2} and imported {T2,T3}: Yes gives T1, new
            // T2, T3; No gives T1, old T2, T3.
            if (replace)
            {
                TowerDefineTables.RemoveAll(r => dupNames.Contains(r.Name));
            }
            else
            {
                newTables.RemoveAll(r => dupNames.Contains(r.Name));
            }
            TowerDefineTables.AddRange(newTables);

            int ntotal = TowerDefineTables.Count();
            if (ntotal > 0)
            {
                // The reserved workbook is deleted and rewritten with the whole merged list.
                string reserved = Path_ReservedfileTowerDef;
                if (File.Exists(reserved))
                {
                    File.Delete(reserved);
                }
                TowerDefineTable.ExportExcel(reserved, TowerDefineTables, false);

                // The added count comes from newTables after duplicate removal, so declined
                // duplicates are not counted.
                MessageBox.Show(String.Format("{0} Tower/Tank Definitions have been added.\r\nTotal {1} Tower/Tank Definitions", newTables.Count(), ntotal), "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MessageBox.Show(System.IO.Path.GetFileName(rs) + " seems to have error.", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // The selection is remembered by name because assigning a new ItemsSource clears it.
            string selName = "";
            object selItem = cmbPlotGroup.SelectedItem;
            if (selItem != null)
            {
                selName = (selItem as TowerDefineTable).Name;
            }

            // The handler is detached during rebinding so the reset does not trigger it; it is
            // reattached before the selection is restored, so restoring the selection runs it
            // once.
            cmbPlotGroup.SelectionChanged -= cmbPlotGroup_SelectionChanged;
            cmbPlotGroup.DisplayMemberPath = "Name";
            cmbPlotGroup.ItemsSource = TowerDefineTables.OrderBy(r => r.Name);
            cmbPlotGroup.SelectionChanged += cmbPlotGroup_SelectionChanged;

            if (selName != "")
            {
                // Matching is by name because the object that was selected may have been replaced
                // by an imported one.
                foreach (object item in cmbPlotGroup.Items)
                {
                    if ((item as TowerDefineTable).Name == selName)
                    {
                        cmbPlotGroup.SelectedItem = item as TowerDefineTable;
                        break;
                    }
                }
            }

        }








        private void chkConnectedOnly_Click(object sender, RoutedEventArgs e)
        {
            // Re-runs the plot-group handler with null arguments, so that handler must not depend
            // on sender or e.
            cmbPlotGroup_SelectionChanged(null, null);
        }
    }
}

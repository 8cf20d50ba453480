/*
 * Builds Excel exports of sPDF lists, keeps the export and context-menu items enabled or disabled
 * to match the data, and maps size sliders and routed commands onto the window's redraw helpers.
 * The export handler chooses its source by the clicked item's Name and by sPDFViewMode, drawing on
 * the shared sPDFs and sPDFs_IFC collections and the list boxes. It then builds a file name, asks
 * for a save path and an optional relative hyperlink base, and hands the rows to
 * ExportsPDFListtoExcel. Command handlers either forward to the shared click handlers, passing the
 * command as sender, or nudge a slider by 0.1, which then runs its ValueChanged handler. A last
 * helper marks supports as IswithUppderLine by matching their node against elements in other sPDF
 * reports that share the same StressFileID.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Diagnostics;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        #region constructors and destructor
        #endregion

        #region public and protected properties and velume variables
        #region public properties
        #endregion

        #region public and protected variables
        #endregion
        #endregion

        #region public and protected methods
        #region Change Current Directory
        /// <summary>
        /// Expects sender to be a MenuItem, because its Name alone selects the source rows; menu
        /// and context-menu items with the same suffix share a case, so one handler serves the menu
        /// bar and both list context menus.
        /// </summary>
        private void mnuExportsPDFList_Click(object sender, RoutedEventArgs e)
        {
            List<SPDF> sPDFs_ = new List<SPDF>();
            // Set only in the filtered cases; it later decides whether the search text is added to
            // the suggested file name.
            bool sPDFs_Selected = false;
            switch ((sender as MenuItem).Name)
            {
                case "mnuExportsPDFList_All":
                case "cmforlstsPDFs_ExportsPDFList_All":
                case "cmforlstsPDFs_IFC_ExportsPDFList_All":
                    // In StressVSIFC mode every IFC entry is exported and the old-entry question
                    // is skipped.
                    if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                    {
                        sPDFs_.AddRange(sPDFs_IFC);
                    }
                    else
                    {
                        // Stays false when no entry has IsLatest false, or when the user answers
                        // No, so only latest entries are taken; with no old entries that subset is
                        // the whole list anyway.
                        bool OldincludedOrNot = false;
                        if (sPDFs.Where(r => r.IsLatest == false).Count() > 0)
                        {
                            MessageBoxResult result = MessageBox.Show("Do you want to included old sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);            
                            if (result == MessageBoxResult.Yes) OldincludedOrNot = true;
                            else if (result == MessageBoxResult.No) OldincludedOrNot = false;
                        }
                        if (OldincludedOrNot)
                        {                            
                            sPDFs_.AddRange(sPDFs);
                        }
                        else
                        {
                            sPDFs_.AddRange(sPDFs.Where(r => r.IsLatest == true));
                        }
                    }                    
                    break;
                // The filtered export takes whatever the list box currently holds in Items, so it
                // follows the active search or filter instead of re-applying it.
                case "mnuExportsPDFList_Filetered":
                case "cmforlstsPDFs_ExportsPDFList_Filetered":
                case "cmforlstsPDFs_IFC_ExportsPDFList_Filetered":
                    sPDFs_Selected = true;
                    if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                    {
                        foreach (var item in lstsPDFs_IFC.Items)
                        {
                            sPDFs_.Add(item as SPDF);
                        }
                    }
                    else
                    {
                        foreach (var item in lstsPDFs.Items)
                        {
                            sPDFs_.Add(item as SPDF);
                        }
                    }                    
                    break;
                // The selected export takes the list box's SelectedItems in the order that
                // collection yields them.
                case "mnuExportsPDFList_Selected":
                case "cmforlstsPDFs_ExportsPDFList_Selected":
                case "cmforlstsPDFs_IFC_ExportsPDFList_Selected":
                    if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                    {
                        foreach (var item in lstsPDFs_IFC.SelectedItems)
                        {
                            sPDFs_.Add(item as SPDF);
                        }
                    }
                    else
                    {
                        foreach (var item in lstsPDFs.SelectedItems)
                        {
                            sPDFs_.Add(item as SPDF);
                        }
                    }                    
                    break;
                // This case fills the list only in StressVSNEW mode; in any other mode it stays
                // empty and the user gets the nothing-to-export message.
                case "cmforlstsPDFs_NEW_ExportsPDFList_All":
                    if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                    {
                        foreach (var item in lstsPDFs_NEW.Items)
                        {
                            sPDFs_.Add(item as SPDF);
                        }
                    }
                    break;                  
                default:
                    break;
            }
            // Everything below runs only when at least one row was gathered; the view mode, not
            // the clicked item, decides the IFC flag and the default name.
            if (sPDFs_.Count() > 0 )
            {
                string xlFileName = "";
                bool type_IFC = false;
                if (sPDFViewMode == sPDFViewModes.StressVSIFC)
                {
                    type_IFC = true;
                    xlFileName = "IFC ISO List";
                }
                else if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                {
                    xlFileName = "New sPDF List";
                }
                else
                    xlFileName = "sPDF List";

                // The search text is appended only for filtered exports, with ':' turned into a
                // space and '<' or '>' into words; for example the search "size>10" yields "sPDF
                // List(size greater 10)".
                if (sPDFs_Selected && txtSearch.Text != "")
                {
                    xlFileName += "(" + txtSearch.Text.Replace(":", " ").Replace("<", " less ").Replace(">"," greater ")  + ")";
                }
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Excel (*.xlsx)|*.xlsx";
                sfd.DefaultExt = "xlsx";
                sfd.FileName = xlFileName;
                sfd.AddExtension = true;
                // ShowDialog returns a nullable bool, so both Cancel and a closed dialog (false or
                // null) end the export here.
                if (sfd.ShowDialog() != true) return;
                string hlinkPath = Path.GetDirectoryName(sfd.FileName) ;
                // Only the first row's folder is checked, so the relative-link offer assumes all
                // rows sit under the same folder.
                string StressFilesPath = Path.GetDirectoryName(sPDFs_.First().Path_sPDF);
                bool useRelativePath = false;
                // The offer appears only when the sPDF folder string begins with the chosen save
                // folder, e.g. saving in C:\Work with sPDFs in C:\Work\Stress; otherwise absolute
                // links are used without asking.
                if (StressFilesPath.StartsWith(hlinkPath))
                {
                    MessageBoxResult result = MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        useRelativePath = true;
                        // Appends a backslash unless Right(1) already returns one, so the base
                        // handed to the exporter ends in a separator.
                        if (hlinkPath.Right(1) != @"\") hlinkPath += @"\";
                    }
                }

                ExportsPDFListtoExcel ePl = new ExportsPDFListtoExcel();
                // An empty string as the last argument is how the exporter is told to use absolute
                // paths.
                ePl.ExportsPDFList(type_IFC, sPDFs_, sfd.FileName, (useRelativePath) ? hlinkPath : "");
                // The confirmation and open prompt appear only when the exporter leaves
                // XlsFileName non-empty.
                if (ePl.XlsFileName != "")
                {
                    {
                        string message = "sPDF List has been saved as " + ePl.XlsFileName + ".";
                        message += "\rDo you want to see it?";
                        MessageBoxResult result = MessageBox.Show(message, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // Process.Start on the saved file path opens it with whatever
                                // program the system associates with the file; any exception is
                                // reported as Excel not being installed.
                                System.Diagnostics.Process.Start(Path.Combine(ePl.XlsFolderName, ePl.XlsFileName));
                            }
                            catch
                            {
                                MessageBox.Show("It seems that Excel is not installed in this computer.", "Warning");
                            }

                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("There is no sPDFs to export list.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }          
        }
        /// <summary>
        /// Opens the tag export dialog only when at least one sPDF has a non-empty ENG_TAGNOs, yet
        /// the dialog receives the whole sPDFs list, not just the tagged ones.
        /// </summary>
        private void mnuExportEngTagList_Click(object sender, RoutedEventArgs e)
        {
            if (sPDFs.Where(r => r.ENG_TAGNOs != "").Count() == 0)
            {
                MessageBox.Show("There is no sPDFs having Engineered Tag.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                FrmExportTagList frm = new FrmExportTagList(sPDFs);
                frm.ShowDialog();
            }
        }
        /// <summary>
        /// The same three menu items serve both views, so their headers are rewritten on every
        /// opening before each is enabled from the matching source: All from the full collection,
        /// Filtered from the list box Items, Selected from its selection.
        /// </summary>
        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                mnuExportsPDFList_All.Header = "Export IFC ISO List to Excel (_All)";
                mnuExportsPDFList_Filetered.Header = "Export IFC ISO List to Excel (_Filtered)";
                mnuExportsPDFList_Selected.Header = "Export IFC ISO List to Excel (_Selected)";
                if (sPDFs_IFC.Count() > 0) mnuExportsPDFList_All.IsEnabled = true;
                else mnuExportsPDFList_All.IsEnabled = false;
                if (lstsPDFs_IFC.Items.Count > 0) mnuExportsPDFList_Filetered.IsEnabled = true;
                else mnuExportsPDFList_Filetered.IsEnabled = false;
                if (lstsPDFs_IFC.SelectedItems.Count > 0) mnuExportsPDFList_Selected.IsEnabled = true;
                else mnuExportsPDFList_Selected.IsEnabled = false;
            }
            else
            {
                mnuExportsPDFList_All.Header = "Export sPDF List to Excel (_All)";
                mnuExportsPDFList_Filetered.Header = "Export sPDF List to Excel (_Filtered)";
                mnuExportsPDFList_Selected.Header = "Export sPDF List to Excel (_Selected)";
                if (sPDFs.Count() > 0) mnuExportsPDFList_All.IsEnabled = true;
                else mnuExportsPDFList_All.IsEnabled = false;
                if (lstsPDFs.Items.Count > 0) mnuExportsPDFList_Filetered.IsEnabled = true;
                else mnuExportsPDFList_Filetered.IsEnabled = false;
                if (lstsPDFs.SelectedItems.Count > 0) mnuExportsPDFList_Selected.IsEnabled = true;
                else mnuExportsPDFList_Selected.IsEnabled = false;
            }
            // These other export items depend on sPDFs alone, so in IFC view they follow the main
            // collection, not the IFC one.
            if(sPDFs.Count > 0)
            {
                mnuExportEngTagList.IsEnabled = true;
                mnuExportAllTheLoads.IsEnabled = true;
                mnuExportSpringList.IsEnabled = true;
                mnuExportNozzleList.IsEnabled = true;
                mnuExportCriticalLineList.IsEnabled = true;
            }
            else
            {
                mnuExportEngTagList.IsEnabled = false;
                mnuExportAllTheLoads.IsEnabled = false;
                mnuExportSpringList.IsEnabled = false;
                mnuExportNozzleList.IsEnabled = false;
                mnuExportCriticalLineList.IsEnabled = false;
            }
        } 
        /// <summary>
        /// Relocate shares the Selected export's rule: it is enabled only while at least one IFC
        /// row is selected.
        /// </summary>
        private void lstsPDFs_IFC_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            cmforlstsPDFs_IFC_ExportsPDFList_All.Header = "Export IFC ISO List to Excel (_All)";
            cmforlstsPDFs_IFC_ExportsPDFList_Filetered.Header = "Export IFC ISO List to Excel (_Filtered)";
            cmforlstsPDFs_IFC_ExportsPDFList_Selected.Header = "Export IFC ISO List to Excel (_Selected)";
            if (sPDFs_IFC.Count() > 0) cmforlstsPDFs_IFC_ExportsPDFList_All.IsEnabled = true;
            else cmforlstsPDFs_IFC_ExportsPDFList_All.IsEnabled = false;
            if (lstsPDFs_IFC.Items.Count > 0) cmforlstsPDFs_IFC_ExportsPDFList_Filetered.IsEnabled = true;
            else cmforlstsPDFs_IFC_ExportsPDFList_Filetered.IsEnabled = false;
            if (lstsPDFs_IFC.SelectedItems.Count > 0)
            {
                cmforlstsPDFs_IFC_ExportsPDFList_Selected.IsEnabled = true;
                cmforlstsPDFs_IFC_Relocate.IsEnabled = true;
            }
            else
            {
                cmforlstsPDFs_IFC_ExportsPDFList_Selected.IsEnabled = false;
                cmforlstsPDFs_IFC_Relocate.IsEnabled = false;
            }
        }        
        /// <summary>
        /// Same pattern for the main list, plus copy and relocation items whose state depends on
        /// what the current selection contains.
        /// </summary>
        private void lstsPDFs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            cmforlstsPDFs_ExportsPDFList_All.Header = "Export sPDF List to Excel (_All)";
            cmforlstsPDFs_ExportsPDFList_Filetered.Header = "Export sPDF List to Excel (_Filtered)";
            cmforlstsPDFs_ExportsPDFList_Selected.Header = "Export sPDF List to Excel (_Selected)";
            if (sPDFs.Count() > 0) cmforlstsPDFs_ExportsPDFList_All.IsEnabled = true;
            else cmforlstsPDFs_ExportsPDFList_All.IsEnabled = false;
            if (lstsPDFs.Items.Count > 0) cmforlstsPDFs_ExportsPDFList_Filetered.IsEnabled = true;
            else cmforlstsPDFs_ExportsPDFList_Filetered.IsEnabled = false;
            if (lstsPDFs.SelectedItems.Count > 0) cmforlstsPDFs_ExportsPDFList_Selected.IsEnabled = true;
            else cmforlstsPDFs_ExportsPDFList_Selected.IsEnabled = false;
            if (lstsPDFs.SelectedItems.Count > 0) cmforlstsPDFs_CopysPDF_Selected.IsEnabled = true;
            else cmforlstsPDFs_CopysPDF_Selected.IsEnabled = false;

            List<SPDF> sPDFs_ = new List<SPDF>();
            foreach (var item in lstsPDFs.SelectedItems)
            {
                sPDFs_.Add(item as SPDF);
            }

            // Enabled only when every selected entry is latest and not stressed; the Count > 0
            // test keeps an empty selection (0 equals 0) from enabling it. Example: three
            // selected, one stressed, gives 3 against 2, so the item is disabled.
            if (sPDFs_.Count() > 0 && sPDFs_.Count() == sPDFs_.Where(r => r.IsStressed == false && r.IsLatest == true).Count())
            {
                cmforlstsPDFs_RelocatedtoNewArchive.IsEnabled = true;
            }
            else
                cmforlstsPDFs_RelocatedtoNewArchive.IsEnabled = false;

            // Mirror rule for moving to old: every selected entry must be latest and already
            // stressed.
            if (sPDFs_.Count() > 0 && sPDFs_.Count() == sPDFs_.Where(r => r.IsStressed == true && r.IsLatest == true).Count())
            {
                cmforlstsPDFs_RelocatedtoOld.IsEnabled = true;
            }
            else
                cmforlstsPDFs_RelocatedtoOld.IsEnabled = false;
        }        

        /// <summary>
        /// Values up to 1 pass straight through, above 1 they grow five times as fast, e.g. 1.4
        /// becomes 1 + 0.4 * 5 = 3. The redraw helpers are then called with null sender and args,
        /// so they must accept nulls.
        /// </summary>
        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sldText.Value <= 1) ViewOptions.TxtGPS = sldText.Value;
            else
                ViewOptions.TxtGPS = 1 + (sldText.Value - 1) * 5;
            SmartViewOption_Click(null, null);
            ChkViewCoord_Click(null, null);
            lstComparison_SelectionChanged(null, null);
            Show_Dim();
            sldTransparency_ValueChanged(null, null);
        }
        /// <summary>
        /// Same mapping for support size, e.g. a slider value of 2 gives SupGPS 6, followed by a
        /// support redraw and a transparency pass.
        /// </summary>
        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sldSupp.Value <= 1) ViewOptions.SupGPS = sldSupp.Value;
            else
                ViewOptions.SupGPS = 1 + (sldSupp.Value - 1) * 5;
            Show_Supports();
            sldTransparency_ValueChanged(null, null);
        }
        private void chkAutoZoom_Click(object sender, RoutedEventArgs e)
        {
            // Zooms only when auto zoom is checked, a comparison item is selected and
            // meshNodePointer3D exists; unchecking does nothing.
            if (chkAutoZoom.IsChecked.Value && lstComparison.SelectedItem != null && meshNodePointer3D != null)
            {
                ZoomSelectedComparisonItem();
            }
        }
        #endregion
        #region ICommand through command bindings
        #region SearchCommand
        private void FindElementCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Cancel or a non-numeric entry ends the search silently; otherwise the node number drives
        /// an element lookup, selection and optional zoom.
        /// </summary>
        private void FindElementCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FrmUserInput frm = new FrmUserInput("Search for a node", "Input node to find." ,"", "");
            frm.ShowDialog();

            if (frm.IsOK && frm.UserInput.IsNumeric() )
            {
                string displayText;
                displayText = "";
                int nODE = frm.UserInput.ToInt32();
                // First looks for elements whose from or to node equals the input.
                List<EL_PRITERO> items = sReport.EL_3DMs.Where(r => r.EL_FROM == nODE || r.EL_TO == nODE).ToList();

                // For a positive node with no direct match, the node may be one of a bend's three
                // nodes: bend rows naming it are joined to elements whose EL_TBL.EL_BENDAUX equals
                // the BEND_ID, and only the first such element is added.
                if (items.Count() == 0 && nODE >0)
                {
                    EL_PRITERO item = sReport.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == nODE || r.BEND_NODE2 == nODE || r.BEND_NODE3 == nODE)
                        .Join(sReport.EL_3DMs, r1 => r1.BEND_ID, r2 => r2.EL_TBL.EL_BENDAUX ,(r1, r2) => r2)
                        .FirstOrDefault();
                    if (item != null)
                    {
                        items.Add(item);
                    }
                }



                if (items.Count() == 0)
                {
                    displayText = string.Format("There is no element with the node, {0}.", nODE);
                    MessageBox.Show(displayText, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                // Stops only when none of the matches is visible; if at least one is visible, all
                // matches, hidden ones too, get selected below.
                if (items.Where(r => r.V3D.Visible).Count() == 0)
                {
                    displayText = string.Format("There are some hidden element with the node, {0}.", nODE);
                    displayText += "\r\nMake them visible first.";
                    MessageBox.Show(displayText, "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // ToList snapshots the selected elements before clearing them, so the later
                // selection holds only this node's elements.
                foreach (var item in sReport.EL_3DMs.Where(r => r.IsSelected).ToList())
                {
                    item.IsSelected = false;
                }
                foreach (var item in items)
                {
                    item.IsSelected = true;
                }
                displayText = string.Format("Do you want to zoom the elments with the node, {0}?", nODE);
                MessageBoxResult result = MessageBox.Show(displayText, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                // The new selection stays even when the user cancels; only the zoom depends on OK.
                if (result == MessageBoxResult.OK)
                {
                    ZoomSelected(); 
                }

            }
        }
        #endregion
        #region General
        private void ShowCoordinatesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowCoordinatesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command object is passed as sender so the shared click handler can tell which
            // view option fired it; the other Show commands below follow the same pattern.
            ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
        }
        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowNodes, e);
        }
        private void ShowLoadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowLoadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowLoads, e);
        }
        private void ShowDisplacementsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowDisplacementsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDisplacements, e);
        }
        private void ShowNozzleSPadsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowNozzleSPadsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
        }
        private void ShowColumnsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowColumnsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowColumns, e);
        }
        private void ShowDimsforChangesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ShowDimsforChangesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
        }
        private void IncreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void IncreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps by 0.1 and only when the result stays within Maximum; setting Value runs
            // sldText_ValueChanged, which rescales and redraws. Near the top, e.g. 2.95 with a
            // Maximum of 3, the step to 3.05 is refused and the slider stays put, not clamped.
            double newSize = sldText.Value + 0.1;
            if (newSize <= sldText.Maximum) sldText.Value = newSize;
        }
        private void IncreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void IncreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same bounded 0.1 step for the support slider, which runs sldSupp_ValueChanged.
            double newSize = sldSupp.Value + 0.1;
            if (newSize <= sldSupp.Maximum) sldSupp.Value = newSize;
        }
        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Refuses any step that would fall below Minimum, leaving the value unchanged.
            double newSize = sldText.Value - 0.1;
            if (newSize >= sldText.Minimum) sldText.Value = newSize;
        }
        private void DecreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void DecreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            double newSize = sldSupp.Value - 0.1;
            if (newSize >= sldSupp.Minimum) sldSupp.Value = newSize;
        }
        private void ExitCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closes the window the same way as the title-bar close button.
            this.Close();
        }
        #endregion
        #endregion        
#endregion

        #region
        /// <summary>
        /// Sets IswithUppderLine on each support whose node touches an element, in a
        /// same-StressFileID report, that leaves the node with EL_REF_VY above 0.99 or reaches it
        /// with EL_REF_VY below -0.99. The flag is only ever set to true, so values set earlier are
        /// never cleared here.
        /// </summary>
        private void UpdateSUPP_PRITERO_IswithUppderLineforIFC(List<SUPP_PRITERO> sUPP_3DMs, List<SPDF> sPDFs)
        {
            foreach (var item in sUPP_3DMs)
            {
                int nODE = item.NODE;
                SPDF s = item.sPDF as SPDF;
                string StressFileID_old = (item.sPDF as SPDF).StressFileID;
                // When the support's node is a bend node in its own report and its element has
                // EL_BENDAUX above 0, that element's EL_TO node is tested instead of the support's
                // node.
                if (s.sReport.BendNodes.Contains(nODE))
                {
                    CII_EL_TBL item1 = s.sReport.CII_EL_TBLs.Where(r => r.EL_ID == item.EL_ID).FirstOrDefault();
                    if (item1 != null && item1.EL_BENDAUX > 0)
                    {
                        nODE = item1.EL_TO;
                    }
                }
                // Entries without an sReport are skipped, and the support's own sPDF counts if it
                // is in the list. Example: an element from the node with EL_REF_VY 1.0 matches,
                // while one ending at the node with 1.0 does not.
                IEnumerable<SPDF> querySPDFs = from r in sPDFs
                                               where r.sReport != null
                                               && r.StressFileID == StressFileID_old                                               
                                               && r.sReport.CII_EL_TBLs.Where(x => (x.EL_FROM == nODE && x.EL_REF_VY > 0.99 ) 
                                               || (x.EL_TO == nODE && x.EL_REF_VY < -0.99)).Count() > 0
                                               select r;
                // Count enumerates the query, scanning each candidate report's element table, once
                // per support.
                if (querySPDFs.Count() > 0)
                {
                    item.IswithUppderLine = true;
                }
            }
        }
        #endregion
    }
}

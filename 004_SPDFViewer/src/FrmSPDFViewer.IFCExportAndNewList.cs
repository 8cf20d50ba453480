/*
 * Handles the viewer window's IFC export, delete-from-list and transparency commands. The IFC
 * export gathers element and support models from the latest sPDFs, optionally maps equipment onto
 * standard pipe sizes, and builds load, friction and gap label strings for each support. It then
 * runs the IFC processing dialog, and afterwards undoes its changes to the shared sPDFs and to the
 * equipment models. Deleting from the new-sPDF list removes the files at once, updates the backing
 * list after a timer and then moves focus to the row that followed the deleted ones. The
 * transparency commands step the slider, and the slider handler re-tints whichever model the
 * current view mode shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Security.AccessControl;
using System.Windows.Threading;
using System.Windows.Ink;
using System.IO;
using System.Windows.Markup;
using RalleTro.S_GenM;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using Rectangle = System.Windows.Shapes.Rectangle;
using Line = System.Windows.Shapes.Line;
using Label = System.Windows.Controls.Label;
using System.Security.Cryptography;
using System.Data.SQLite;
using System.Data.Common;
using System.Windows.Documents.DocumentStructures;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Interop;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using RalleTro.IFC;
using SPDFViewer;
using PdfSharp.Snippets.Drawing;
using Microsoft.Win32;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Runs in a fixed order: pick the target file, get the options, process the latest sPDFs,
        /// then gather models, build support labels and export. Cancelling any dialog returns
        /// before any model is changed. The saved sReport and sGenM of the shown document are put
        /// back at the end, after the loaded models of every document are cleared.
        /// </summary>
        private void mnuExportIFC_Click(object sender, RoutedEventArgs e)
        {
            // Remember pre-created SReport.
            SReport preSReport = (sPDF != null && sPDF.sReport != null) ? sPDF.sReport : null;
            // IFC-3

            SGenM preSGenM = (sPDF != null && sPDF.sGenM != null) ? sPDF.sGenM : null;

            
            string fileName = "";
            SaveFileDialog dlg = new SaveFileDialog();

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Industry Foundation Classes (*.ifc)|*.ifc";

            string path = "";
            ConfigRead("FOLDER_SPDF", ref path);
            if (path != "")
            {
                dialog.FileName = path.Split2("\\").Last() + ".ifc";
            }
            if (dialog.ShowDialog() == true)
            {
                // With one selection allowed, the first entry is the chosen path; a cancelled
                // dialog leaves fileName empty, and the next line then ends the export.
                fileName = dialog.FileNames[0];
            }
            if (fileName == "") return;

            var frmOptionsIFC = new FrmOptionsIFC(this);
            frmOptionsIFC.ShowDialog();
           
            // Result false means the options dialog was closed without confirming, so nothing is
            // exported.
            if (!frmOptionsIFC.Result) return;


            // Only the latest sPDFs are processed, together with the restraint mapping tables and
            // the user restraint tables.
            var frmProcessingsPDFs = new FrmProcessingsPDFs(
                sPDFs.Where(r => r.IsLatest).ToList(),
                REST_MAPP_TBLs,
                USER_REST_TBLs,
                null,
                50);
            
            frmProcessingsPDFs.ShowDialog();
            // If processing was not completed, the export stops here, before any model is
            // collected or altered.
            if (!frmProcessingsPDFs.IsOK) return;



            bool replacedTo3inchequipment = false;
            // Asking about non-standard ODs, and so rounding equipment, happens only for the
            // Ixrario licence.
            if (MyLicense.Company == Companies.Ixrario)
            {
                if (frmProcessingsPDFs.IsIncludesNonStdOD)
                {
                    // The question appears only when the processing step found a non-standard OD;
                    // answering Yes turns on the equipment size mapping below.
                    var Result = MessageBox.Show("Do you want to include Non-Standard ODs?", "Confirmation",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (Result == MessageBoxResult.Yes)
                    {
                        replacedTo3inchequipment = true;
                    }
                }
            }



            // EL_3DMsWhole, SUPP_3DMsWhole.
            var EL_3DMsWhole = new List<EL_PRITERO>();
            var SUPP_3DMsWhole = new List<SUPP_PRITERO>();
            foreach (var r in sPDFs.Where(r => r.IsLatest))
            {
                // Documents at level 3 or higher that have a report add both element and support
                // models. The others add only sGenM elements, so they add no supports. A level-3
                // document without a report also falls back to its sGenM.
                if (StringExtensions.ToInt32(r.LEVEL) >= 3 && r.sReport != null)
                {
                    EL_3DMsWhole.AddRange(r.sReport.EL_3DMs);
                    SUPP_3DMsWhole.AddRange(r.sReport.SUPP_3DMs);
                    
                }
                else if (r.sGenM != null)
                {
                    EL_3DMsWhole.AddRange(r.sGenM.EL_3DMs);
                }
            }

            // Replace equipment to standard pipe size.
            var equipPart = new List<EL_PRITERO>();
            var equipSupp = new List<SUPP_PRITERO>();
            if (replacedTo3inchequipment)
            {
                // * Updated 14-Nov-2021.
                // Collect standard & non-standard OD list.

                // EL_3DMsWhole, get equipment only.
                foreach (var r in EL_3DMsWhole.Where(r => r.EL_TBL.EL_REF_PSIZE == "-1").ToList())
                {
                    // Equipment elements are the ones whose reference pipe size is "-1"; they are
                    // kept in equipPart so the sentinel can be restored after export.
                    equipPart.Add(r);
                }
                foreach (var r in SUPP_3DMsWhole.Where(r => r.IsEquipment).ToList())
                {
                    // These supports are kept so their IsEquipment flag can be set again after
                    // export.
                    equipSupp.Add(r);
                }

                // Get pSize by initial OD.
                var pSizeToODs = new List<PSizevsOD>();
                // Builds a table of the 154 size codes "001" to "154" with their outside diameters
                // in the current length unit. A code whose OD text is not numeric gets OD 0.
                for (int j = 1; j <= 154; j++)
                {
                    string pSize = j.ToString("000");
                    string str_OD = StringExtensions.PSize_NPS(pSize).OD(EL_PRITERO.UNIT_L);
                    double OD = (str_OD.IsNumeric() ? StringExtensions.ToDouble(str_OD) : 0);
                    pSizeToODs.Add(new PSizevsOD
                    {
                        PSize = pSize,
                        OD = OD
                    });
                }
                // Replace to nearest standard pSize.
                foreach (var r1 in equipPart)
                {
                    // Picks the entry whose OD differs least from the element's OD. OrderBy keeps
                    // the original order for ties, so an OD exactly halfway between two table ODs
                    // takes the lower-numbered code.
                    var itemNearest = pSizeToODs.OrderBy(r => (r.OD - r1.EL_TBL.EL_OD).Abs()).First();
                    r1.EL_TBL.EL_REF_PSIZE = itemNearest.PSize;
                }
                foreach (var r in equipSupp)
                {
                    // Clearing the flag lets these supports through the non-equipment filter in
                    // the load-label loop below, so they get labels and export like piping
                    // supports.
                    r.IsEquipment = false;
                }
            }

            // Support with upper line.
            UpdateSUPP_PRITERO_IswithUppderLineforIFC(SUPP_3DMsWhole, sPDFs);

            // Update StringforLoads into SUPP_PRITERO from LOADS_TBL.
            var sPDFFileIDs = sPDFs.Select(r => r.FILE_ID).ToList();
            var DISPs = new List<DISPLACEMENTS_TBL>();
            sPDFFileIDs = EL_3DMsWhole.Select(r => r.FILE_ID).Distinct().ToList();
            foreach (var rSPDF1 in sPDFs.Where(r => r.sReport != null))
            {
                var SUPP_3DMs = rSPDF1.sReport.SUPP_3DMs.Where(r => !r.IsEquipment);
                foreach (var r in SUPP_3DMs)
                {
                    // Only the "MAX" load case row at the support's node is used. A support with
                    // no such row keeps its label strings unchanged, and so does its friction and
                    // gap text.
                    var result = rSPDF1.sReport.LOADS_TBLs.FirstOrDefault(r1 => r1.CASE == "MAX" && r1.NODE == r.NODE);
                    if (result != null)
                    {
                        string resultFV = "";
                        // Each component is added only when non-zero, and entries are joined by a
                        // comma with no space. With FY 0, FX 5 and FZ -3 under NorthDir "-Z", the
                        // string is the Fe entry for 5, a comma, then the Fn entry for 3.
                        if (result.FY.Abs() > 0) resultFV += "Fv= " + result.FY.ToDisplayForce(result.FUNITS);
                        // The horizontal axes depend on the report's north direction: with "-Z"
                        // east comes from FX and north from the negated FZ; otherwise east is the
                        // negated FZ and north the negated FX.
                        if (rSPDF1.sReport.NorthDir == "-Z")
                        {
                            if (result.FX.Abs() > 0) resultFV += (resultFV == "" ? "" : ",") + "Fe= " + result.FX.ToDisplayForce(result.FUNITS);
                            if (result.FZ.Abs() > 0) resultFV += (resultFV == "" ? "" : ",") + "Fn= " + (-result.FZ).ToDisplayForce(result.FUNITS);
                        }
                        else
                        {
                            if (result.FZ.Abs() > 0) resultFV += (resultFV == "" ? "" : ",") + "Fe= " + (-result.FZ).ToDisplayForce(result.FUNITS);
                            if (result.FX.Abs() > 0) resultFV += (resultFV == "" ? "" : ",") + "Fn= " + (-result.FX).ToDisplayForce(result.FUNITS);
                        }
                        // The absolute axial and lateral forces are appended after the directional
                        // components when they are positive.
                        if (result.FA_ABS > 0) resultFV += (resultFV == "" ? "" : ",") + "|Fa|= " + result.FA_ABS.ToDisplayForce(result.FUNITS);
                        if (result.FL_ABS > 0) resultFV += (resultFV == "" ? "" : ",") + "|Fl|= " + result.FL_ABS.ToDisplayForce(result.FUNITS);
                        r.StringforLoads = resultFV;

                        string resultFV_HYD = "";
                        string resultFV_SUS = "";
                        string resultFV_WNC = "";
                        string resultFV_FV_MAX = "";
                        string resultFV_FX_T = "";
                        string resultFV_FY_T = "";
                        string resultFV_FZ_T = "";
                        string resultFV_FX_OPE = "";
                        string resultFV_FY_OPE = "";
                        string resultFV_FZ_OPE = "";
                        string resultFV_OPE = "";
                        // The vertical axis is Z when IsZUp is set and Y otherwise. For Belravel
                        // licences the vertical label is always "Fv= ", whichever axis is up.
                        string loadDir = MyLicense.Company == Companies.BELRAVEL ? "Fv= " : (EL_PRITERO.IsZUp ? "Fz= " : "Fy= ");
                        // In the Z-up case the vertical, hydro, sustained, WNC, maximum and
                        // operating labels use the Z components, and the horizontal operating
                        // labels are FX and FY. In the Y-up branch below, the vertical labels use
                        // Y and the horizontal labels are FX and FZ. The FY_OPE or FZ_OPE label
                        // that matches the vertical axis stays empty.
                        if (EL_PRITERO.IsZUp)
                        {
                            if (result.FZ_H.Abs() > 0) resultFV_HYD = loadDir + result.FZ_H.ToDisplayForce(result.FUNITS);
                            if (result.FZ_S.Abs() > 0) resultFV_SUS = loadDir + result.FZ_S.ToDisplayForce(result.FUNITS);
                            if (result.FZ_E.Abs() > 0) resultFV_WNC = loadDir + result.FZ_E.ToDisplayForce(result.FUNITS);
                            if (result.FZ.Abs() > 0) resultFV_FV_MAX = loadDir + result.FZ.ToDisplayForce(result.FUNITS);
                            if (result.FZ_OPE.Abs() > 0) resultFV_OPE = loadDir + result.FZ_OPE.ToDisplayForce(result.FUNITS);

                            if (result.FX_OPE.Abs() > 0) resultFV_FX_OPE = "Fx= " + result.FX_OPE.ToDisplayForce(result.FUNITS);
                            if (result.FY_OPE.Abs() > 0) resultFV_FY_OPE = "Fy= " + result.FY_OPE.ToDisplayForce(result.FUNITS);
                        }
                        else
                        {
                            if (result.FY_H.Abs() > 0) resultFV_HYD = loadDir + result.FY_H.ToDisplayForce(result.FUNITS);
                            if (result.FY_S.Abs() > 0) resultFV_SUS = loadDir + result.FY_S.ToDisplayForce(result.FUNITS);
                            if (result.FY_E.Abs() > 0) resultFV_WNC = loadDir + result.FY_E.ToDisplayForce(result.FUNITS);
                            if (result.FY.Abs() > 0) resultFV_FV_MAX = loadDir + result.FY.ToDisplayForce(result.FUNITS);
                            if (result.FY_OPE.Abs() > 0) resultFV_OPE = loadDir + result.FY_OPE.ToDisplayForce(result.FUNITS);

                            if (result.FX_OPE.Abs() > 0) resultFV_FX_OPE = "Fx= " + result.FX_OPE.ToDisplayForce(result.FUNITS);
                            if (result.FZ_OPE.Abs() > 0) resultFV_FZ_OPE = "Fz= " + result.FZ_OPE.ToDisplayForce(result.FUNITS);
                        }

                        // The T components are labelled by their own axis whichever axis is
                        // vertical.
                        if (result.FX_T.Abs() > 0) resultFV_FX_T = "Fx= " + result.FX_T.ToDisplayForce(result.FUNITS);
                        if (result.FY_T.Abs() > 0) resultFV_FY_T = "Fy= " + result.FY_T.ToDisplayForce(result.FUNITS);
                        if (result.FZ_T.Abs() > 0) resultFV_FZ_T = "Fz= " + result.FZ_T.ToDisplayForce(result.FUNITS);

                        // East and north operating forces are appended to the vertical operating
                        // label, comma-separated, so the OPE string can hold up to three entries.
                        if (result.FE_OPE.Abs() > 0) resultFV_OPE += (resultFV_OPE == "" ? "" : ",") + "Fe= " + result.FE_OPE.ToDisplayForce(result.FUNITS);
                        if (result.FN_OPE.Abs() > 0) resultFV_OPE += (resultFV_OPE == "" ? "" : ",") + "Fn= " + result.FN_OPE.ToDisplayForce(result.FUNITS);

                        r.StringforLoads_HYD = resultFV_HYD;
                        r.StringforLoads_SUS = resultFV_SUS;
                        r.StringforLoads_WNC = resultFV_WNC;
                        r.StringforLoads_FV_MAX = resultFV_FV_MAX;
                        r.StringforLoads_FX_T = resultFV_FX_T;
                        r.StringforLoads_FY_T = resultFV_FY_T;
                        r.StringforLoads_FZ_T = resultFV_FZ_T;
                        r.StringforLoads_FX_OPE = resultFV_FX_OPE;
                        r.StringforLoads_FY_OPE = resultFV_FY_OPE;
                        r.StringforLoads_FZ_OPE = resultFV_FZ_OPE;
                        r.StringforLoads_OPE = resultFV_OPE;

                        // Friction, gap, engineering tags and note come from the restraint note
                        // for the same node; without a note, these four strings keep whatever
                        // value they had.
                        r.StringforTypes = result.TYPE;
                        var restNOTE = rSPDF1.sReport.REST_NOTE_TBLs.FirstOrDefault(r1 => r1.REST_NODE == r.NODE);
                        if (restNOTE != null)
                        {
                            r.StringforFriction = restNOTE.REST_NOTE_INPUTMU;
                            r.StringforGap = restNOTE.REST_NOTE_INPUTGAP;
                            r.StringEngTag = restNOTE.REST_ENG_ALLTAGS;
                            r.StringNote = restNOTE.REST_NOTE_LOADTBL;
                        }
                    }
                }
                // Displacements are gathered from every document with a report, including
                // documents none of whose supports had a MAX row.
                DISPs.AddRange(rSPDF1.sReport.DISPLACEMENTS_TBLs);

                // Update fileID of Node from root coor, ININCOOR.
                foreach (var DISP in DISPs.Where(r => r.FID == -1).ToList())
                {
                    // Displacements with FID -1 have their coordinate's COOR_FID set to the
                    // FILE_ID of the document being processed in this pass.
                    DISP.COOR_TBL.COOR_FID = rSPDF1.FILE_ID;
                }
            }

            string destPath = "";
            // Export runs only when at least one element is not equipment; when all are equipment,
            // only the message below appears.
            if (EL_3DMsWhole.Where(r => !r.IsEquipment).Count() > 0)
            {
                var frmProcessingIFC = new FrmProcessingIFC(
                    fileName, NorthDir,
                    destPath,
                    // Whether include hot or not if the geometry are same.
                    RalleTro.IFC.Options_IFC.IsIncludeHotCase,
                    EL_3DMsWhole,
                    SUPP_3DMsWhole,
                    sPDFs,  // Latest.
                    DISPs,
                    50
                    );
                frmProcessingIFC.Owner = this;
                frmProcessingIFC.ShowDialog();
                if (frmProcessingIFC.IsOK)
                {
                    // On success the saved file path is also copied to the clipboard so it can be
                    // pasted elsewhere.
                    Clipboard.SetText(fileName);
                    var Result = fileName + " saved.";
                    Result += "\r\nThe path copied to clibboard.";
                    MessageBox.Show(Result, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                MessageBox.Show("There is no standard piping to creat IFC",
                    "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Runs whether or not the export succeeded, releasing the loaded models of every
            // document; the shown document then gets back the objects saved at the start.
            foreach (var r in sPDFs)
            {
                r.sReport = null;
                r.sGenM = null;
            }
            if (sPDF != null)
            {
                sPDF.sReport = preSReport;
                sPDF.sGenM = preSGenM;
            }

            
            if (replacedTo3inchequipment)
            {
                // Return; When having processed completely or nor.
                foreach (var r in equipPart)
                {
                    // Sets the "-1" sentinel again on every mapped equipment element, undoing the
                    // nearest-size mapping made for the export.
                    r.EL_TBL.EL_REF_PSIZE = "-1";
                }
                foreach (var r in equipSupp)
                {
                    r.IsEquipment = true;
                }
            }
        }

        /// <summary>
        /// Only makes the comparison list visible; its label text is left as it is.
        /// </summary>
        private void ShowComparisonTable()
        {
            lstComparison.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hiding also clears the comparison label, so stale text is not shown when the table is
        /// shown again.
        /// </summary>
        private void HideComparionTable()
        {
            lstComparison.Visibility = Visibility.Hidden;
            lblComparison.Text = "";
        }

        private void lstsPDFs_NEW_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The export-all entry is enabled only when the list has at least one item.
            if (lstsPDFs_NEW.Items.Count > 0)
            {
                cmforlstsPDFs_NEW_ExportsPDFList_All.IsEnabled = true;
            }
            else
            {
                cmforlstsPDFs_NEW_ExportsPDFList_All.IsEnabled = false;
            }
        }
        private void DeleteaNewsPDFCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Tracks the highest selected index, so the item just after the last selected row can
            // be chosen once the deletion is done.
            if (lstsPDFs_NEW.SelectedItems.Count == 0) return;

            var selPDFs = new List<SPDF>();
            int selectedIndex = -1;
            foreach (var r in lstsPDFs_NEW.SelectedItems)
            {
                if (lstsPDFs_NEW.Items.IndexOf(r) > selectedIndex)
                {
                    selectedIndex = lstsPDFs_NEW.Items.IndexOf(r);
                }
                var item = (SPDF)r;
                // Only entries whose file path is set and exists on disk are deleted; the others
                // are ignored.
                if (item.Path_sPDF != "" && File.Exists(item.Path_sPDF))
                {
                    selPDFs.Add(item);
                }
            }
            string sPDFName2forSelection = "";
            // Selecting rows 2 and 4 of six stores the Name_sPDF2 of row 5. When the last row is
            // selected, the name stays empty.
            if (selectedIndex + 1 < lstsPDFs_NEW.Items.Count)
            {
                sPDFName2forSelection = (((lstsPDFs_NEW.Items[selectedIndex + 1]) as SPDF)).Name_sPDF2;
            }

            // When none of the selected items has an existing file, the method returns without
            // asking.
            if (selPDFs.Count == 0) return;
            var Result = MessageBox.Show("Do you want to delete selected sPDF(s) permanently?", "Confirmation",
            MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (Result == MessageBoxResult.OK)
            {
                {
                    foreach (var r in selPDFs)
                    {
                        // The files are deleted right after confirmation; the backing list and the
                        // displayed list are updated only when the timer fires.
                        File.Delete(r.Path_sPDF);
                    }
                    // The tick handler below stops the timer first, so it runs only once, three
                    // seconds after confirmation.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(3);
                    timer.Start();
                    timer.Tick += delegatefordeleting;
                    void delegatefordeleting(object sender2, EventArgs e2)
                    {
                        timer.Stop();
                        foreach (var r in selPDFs)
                        {
                            // Each deleted document is removed from sPDFs, matching by path in
                            // the backing list.
                            sPDFs.Remove(sPDFs.Where(r1 => r1.Path_sPDF == r.Path_sPDF).FirstOrDefault());
                            // Deleting again is harmless, because File.Delete does not throw when
                            // the file no longer exists.
                            File.Delete(r.Path_sPDF);
                        }
                        // The list is bound through ItemsSource, so it is bound again without the
                        // deleted documents.
                        lstsPDFs_NEW.ItemsSource = lstsPDFs_NEW.Items.Cast<SPDF>().Where(r => !selPDFs.Contains(r)).ToList();
                        // Selects the first item whose Name_sPDF2 matches the stored name, then
                        // stops searching.
                        foreach (var r in lstsPDFs_NEW.Items)
                        {
                            int Index = lstsPDFs_NEW.Items.IndexOf(r);
                            // Items are matched by Name_sPDF2 because the object that comes after
                            // the deleted ones does not keep the same index once they are removed.
                            if ((r as SPDF).Name_sPDF2 == sPDFName2forSelection)
                            {
                                // The row gets the focus once its container is generated.
                                lstsPDFs_NEW.ItemContainerGenerator.StatusChanged += icg_StatusChanged;
                                lstsPDFs_NEW.SelectedIndex = Index;
                                break;
                            }
                        }

                        // Hides the message grid once the list has been refreshed.
                        grdMsg.Visibility = System.Windows.Visibility.Hidden;
                    }

                    
                }
            }
        }
        /// <summary>
        /// Handles the container generator's StatusChanged event until the containers exist, then
        /// focuses the selected row.
        /// </summary>
        void icg_StatusChanged(object sender, EventArgs e)
        {
            if (lstsPDFs_NEW.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // Unsubscribing at once means the handler acts a single time for each deletion
                // that subscribed it.
                lstsPDFs_NEW.ItemContainerGenerator.StatusChanged -= icg_StatusChanged;

                // in some scenarios you will need to put the code in a Dispatcher.BeginInvoke to let other queued events run first
                Action action = () =>
                {
                    // The container is looked up only when the queued action runs, so it matches
                    // the selection at that time.
                    var listViewItem = (UIElement)lstsPDFs_NEW.ItemContainerGenerator.ContainerFromItem(lstsPDFs_NEW.SelectedItem);

                    listViewItem.Focus();
                };

                Dispatcher.BeginInvoke(DispatcherPriority.Input, action);
            }
        }

        /// <summary>
        /// Deletion is offered only in the Stress-vs-New view mode and only while at least one row
        /// is selected.
        /// </summary>
        private void DeleteaNewsPDFCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (sPDFViewMode == sPDFViewModes.StressVSNEW && lstsPDFs_NEW.SelectedItems.Count > 0)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
        private void lstsPDFs_NEW_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete is ignored while the search box has focus, so the key edits the text instead
            // of deleting sPDFs. The execute handler does not use its arguments, so nulls are
            // passed.
            if (!txtSearch.IsFocused && e.Key == Key.Delete && lstsPDFs_NEW.SelectedItems.Count > 0)
            {
                DeleteaNewsPDFCommand_Executed(null, null);
            }

        }

        private void IncreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps by 10 only when the result stays within range; if Maximum were 100, a value of
            // 95 would stay at 95.
            double increase = this.sldTransparency.Value + 10;
            if (increase <= this.sldTransparency.Maximum)
                this.sldTransparency.Value = increase;
        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same rule downwards: the step is skipped when it would go below Minimum.
            double increase = this.sldTransparency.Value - 10;
            if (increase >= this.sldTransparency.Minimum)
                this.sldTransparency.Value = increase;
        }

        private void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Returns while the slider field is still null, which can happen when ValueChanged is
            // raised while the window's XAML is still loading.
            if (sldTransparency == null) return;
            ViewOptions.Transparency = this.sldTransparency.Value;


            // In the Stress-vs-New and Stress-vs-IFC modes the stress document's elements are
            // re-tinted. In the Design-vs-Stress and Stress-vs-Stress modes the main document's
            // elements are re-tinted. In any other mode only the stored option changes.
            if (sPDFViewMode == sPDFViewModes.StressVSNEW ||
                sPDFViewMode == sPDFViewModes.StressVSIFC)
            {
                if (sPDF_Stress != null && sPDF_Stress.sReport != null)
                {
                    foreach (var rEL_PRITERO in sPDF_Stress.sReport.EL_3DMs)
                    {
                        rEL_PRITERO.Transparency = ViewOptions.Transparency;
                        // The element's colour is rebuilt from its current brush, with the new
                        // transparency value applied.
                        rEL_PRITERO.DColor = (rEL_PRITERO.DColor as SolidColorBrush).ApplyTranspancy(rEL_PRITERO.Transparency);
                    }
                }
            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSStress ||
                sPDFViewMode == sPDFViewModes.StressVSStress)
            {
                if (sPDF != null && sPDF.sReport != null)
                {
                    foreach (var rEL_PRITERO in sPDF.sReport.EL_3DMs)
                    {
                        rEL_PRITERO.Transparency = ViewOptions.Transparency;
                        rEL_PRITERO.DColor = (rEL_PRITERO.DColor as SolidColorBrush).ApplyTranspancy(rEL_PRITERO.Transparency);
                    }
                }
            }
        }
    }
}

/*
 * Handles a new selection in the NEW sPDF list. It builds a fresh SGenM model for the selected
 * item, then fills the right-hand pane with matching stress or design sPDFs according to
 * sPDFViewMode, and finally refreshes the 3D view and the comparison table. Everything runs top to
 * bottom in one async handler, and the only awaited step is the batch processing of NEW items that
 * still lack a model. Models, reports and attribute flags are cached on the SPDF items themselves.
 * The form fields sPDF_NEW, sPDF_Stress, sPDF_Design, sReport and sGenM hold the current selection
 * for ShowPlot and the other panes.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using OxyPlot;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Declared async void because it is a WPF event handler; the awaits are needed only when
        /// some NEW items have no model yet.
        /// </summary>
        public async void lstsPDFs_NEW_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection (for example, a cleared list) gives a null sPDF_NEW here; the check
            // below catches it before any member is read.
            sPDF_NEW = (SPDF)lstsPDFs_NEW.SelectedItem;
            // Both shared fields are cleared first, so no later step can pick up the report or
            // model of the previous selection, even when this method returns early.
            sReport = null;
            sGenM = null;

            // With no selection, or a path whose PDF file is gone from disk, the panes are emptied
            // and the handler ends; the hourglass has not been shown yet, so there is nothing to
            // hide.
            if (sPDF_NEW == null || !File.Exists(sPDF_NEW.Path_sPDF))
            {
                if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                    lstsPDFs_Stress.ItemsSource = null;
                else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
                    lstsPDFs_Design.ItemsSource = null;

                imgPDF.Source = null;
                imgPDF_Old.Source = null;
                PlotTools.ViewPortReset(MainViewPort);
                HideComparionTable();
                return;
            }

            // If even one NEW item lacks a model, the whole sPDFs_NEW list is processed against
            // stress or design data, not just the selected item. The refresh afterwards lets the
            // list show the results.
            if (sPDFs_NEW.Where(r => r.sGenM == null).ToList().Count() > 0)
            {
                if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                    await ProcessforSelectedNEWISOsvsStress(sPDFs_NEW);
                else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
                    await ProcessforSelectedNEWISOsvsDesign(sPDFs_NEW);

                lstsPDFs_NEW.Items.Refresh();
            }

            // The table is shown before the slow work starts; the early-return paths further down
            // hide it again.
            ShowComparisonTable();

            // Clearing the cached model means the block below rebuilds it on every selection
            // instead of reusing an older result.
            sPDF_NEW.sGenM = null;
            ShowHourGlass();

            // SGenM is constructed with the item's NorthDir, so the item must carry the viewer's
            // current direction before the model is built.
            if (sPDF_NEW.NorthDir != NorthDir) sPDF_NEW.NorthDir = NorthDir;

            if (sPDF_NEW.sGenM == null)
            {
                string ISOSource = "";
                string ISOTYPE = "";
                string ORIREST_New = "";
                string ORIREST = "";
                bool IsC2ISO = false;
                bool IsSystemsPDF = false;
                bool IsISOSourceforMultiple = false;

                // The ref arguments come back filled with the item's ISO source text, type and
                // restraint data plus three flags; the flags and ORIREST are then stored on the
                // item for later steps and other handlers.
                sPDF_NEW.GetAttributsforsPDFViewer(ref ISOSource, ref ISOTYPE, ref ORIREST_New, ref ORIREST, ref IsC2ISO, ref IsSystemsPDF, ref IsISOSourceforMultiple);
                sPDF_NEW.IsC2ISO = IsC2ISO;
                sPDF_NEW.IsSystemsPDF = IsSystemsPDF;
                sPDF_NEW.ORIREST = ORIREST;
                sPDF_NEW.IsISOSourceforMultiple = IsISOSourceforMultiple;

                // A model is built only when the item has an ISO source. Without one, sGenM stays
                // null and the check after the PDF load shows the warning.
                if (sPDF_NEW.sGenM == null && sPDF_NEW.IsWithISOSource)
                {
                    // The shared restraint mapping and user restraint tables are handed to the
                    // model so that Process can use them.
                    sPDF_NEW.sGenM = new SGenM(sPDF_NEW.NorthDir)
                    {
                        ISOSource = ISOSource,
                        ISOTYPE = ISOTYPE,
                        FILE_ID = sPDF_NEW.FILE_ID,
                        REST_MAPP_TBLs = REST_MAPP_TBLs,
                        USER_REST_TBLs = USER_REST_TBLs
                    };
                    // If Process throws, the model object is already assigned, so sGenM stays
                    // non-null and the viewer carries on with whatever the model holds; only the
                    // warning below is shown.
                    try
                    {
                        sPDF_NEW.sGenM.Process(sPDF_NEW.ORIREST, sPDF_NEW.FILE_ID);
                        // The item's VBox takes the processed model's VBox through Update. This
                        // happens only when Process returns without throwing.
                        sPDF_NEW.VBox.Update(sPDF_NEW.sGenM.VBox);
                    }
                    catch
                    {
                        MessageBox.Show($"There seems an error in ISO Source (IDF/PCF) of [{sPDF_NEW.Name_sPDF}]", "Wanrning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // When the coordinate table is flagged as reset, the model's coordinate rows are
                // passed to ShiftToFaciliteteGraphic. An empty list or missing model skips the
                // shift.
                if (CII_COOR_TBL.IsReset)
                {
                    if (sPDF_NEW.sGenM != null && sPDF_NEW.sGenM.CII_COOR_TBLs.Count() > 0)
                        CII_COOR_TBL.ShiftToFaciliteteGraphic(sPDF_NEW.sGenM.CII_COOR_TBLs);
                }


                ISOSource = null;
                ISOTYPE = null;
                ORIREST_New = null;
                ORIREST = null;
            }

            // The NEW PDF is loaded into the left image even when no model could be built, so the
            // user still sees the drawing beside the warning.
            SPDF.Loadpdf(imgPDF, sPDF_NEW.Path_sPDF, false, false, true);


            // Reaching here with no model means the item had no ISO source. The right pane, 3D
            // view and table are cleared, and the hourglass is hidden before the message box
            // because the handler returns.
            if (sPDF_NEW.sGenM == null)
            {
                if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                    lstsPDFs_Stress.ItemsSource = null;
                else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
                    lstsPDFs_Design.ItemsSource = null;

                imgPDF_Old.Source = null;
                PlotTools.ViewPortReset(MainViewPort);
                HideComparionTable();
                HideHourGlass();
                MessageBox.Show("Selected sPDF doesn't have ISO source.", "Warning", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The stress search only looks at sPDFs that are both the latest revision and
            // stressed.
            if (sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                // A source shared by several sPDFs gets no stress match, so the right pane stays
                // empty and its list is cleared.
                if (!sPDF_NEW.IsISOSourceforMultiple)
                    sPDFs_Stress = SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList(), sPDF_NEW, false);
                else
                {
                    sPDFs_Stress = new List<SPDF>();
                }
                // Reset on each selection so that the label logic near the end reflects only this
                // search.
                isExtendedVBoxforNEW = false;
                // The retry with isExtendedVBoxforNEW set widens the overlap search. For example,
                // if the first pass finds 0 of 40 candidates, the second pass may find 2 nearby
                // ones, and the label then reports them as nearby rather than as a match.
                if (sPDFs_Stress.Count() == 0 && !sPDF_NEW.IsISOSourceforMultiple)
                {
                    isExtendedVBoxforNEW = true;

                    bool without_OneForAll = false;

                    sPDFs_Stress = SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList(), sPDF_NEW, false, isExtendedVBoxforNEW, without_OneForAll);
                }

                // The header shows found/available; with no match and 40 latest stressed sPDFs it
                // reads "Stress ISO: sPDF (0/40)". The placeholder label takes the list's place.
                if (sPDFs_Stress.Count() == 0)
                {
                    lstsPDFs_Stress.ItemsSource = null;
                    lstsPDFs_Stress.Visibility = Visibility.Hidden;
                    lblnosPDF.Visibility = System.Windows.Visibility.Visible;
                    grpsPDFs_Old.Header = $"Stress ISO: sPDF (0/{sPDFs.Where(r => r.IsLatest && r.IsStressed).Count().ToString()})";
                    imgPDF_Old.Source = null;
                    // A null sPDF_Stress here also leaves the shared sReport null, since it was
                    // cleared at the start.
                    sPDF_Stress = null;
                }
                else if (sPDFs_Stress.Count() != 0 && !sPDF_NEW.IsISOSourceforMultiple)
                {
                    //an updated sPDF is alwasy associate with latest stress result
                    sPDF_Stress = sPDFs_Stress.OrderByDescending(r => r.Date_Stress).First();

                    lstsPDFs_Stress.ItemsSource = sPDFs_Stress;
                    lstsPDFs_Stress.Visibility = Visibility.Visible;
                    lblnosPDF.Visibility = System.Windows.Visibility.Hidden;
                    // The highlighted entry is the same item as sPDF_Stress, because both come
                    // from the same ordering of the same list.
                    lstsPDFs_Stress.SelectedItem = sPDFs_Stress.OrderByDescending(r => r.Date_Stress).First();
                    grpsPDFs_Old.Header = $"Stress ISO: sPDF ({sPDFs_Stress.Count()}/{sPDFs.Where(r => r.IsLatest && r.IsStressed).Count()})";

                    if (sPDF_Stress.NorthDir != NorthDir) sPDF_Stress.NorthDir = NorthDir;


                    // The stress report is built once per stress item and then reused from
                    // sPDF_Stress.sReport on later selections.
                    if (sPDF_Stress.sReport == null)
                    {
                        string ISOSource_Stress = "";
                        string ISOTYPE_Stress = "";
                        string ORIREST_New_Stress = "";
                        string ORIREST_Stress = "";
                        bool IsC2ISO_Stress = false;
                        bool IsSystemsPDF_Stress = false;
                        bool IsISOSourceforMultiple_Stress = false;

                        sPDF_Stress.GetAttributsforsPDFViewer(ref ISOSource_Stress, ref ISOTYPE_Stress, ref ORIREST_New_Stress, ref ORIREST_Stress, ref IsC2ISO_Stress, ref IsSystemsPDF_Stress, ref IsISOSourceforMultiple_Stress);
                        sPDF_Stress.IsC2ISO = IsC2ISO_Stress;
                        sPDF_Stress.IsSystemsPDF = IsSystemsPDF_Stress;
                        sPDF_Stress.IsISOSourceforMultiple = IsISOSourceforMultiple_Stress;

                        // A report is built only for LEVEL above 2. At lower levels sReport stays
                        // null, and so does the shared sReport taken from it below.
                        if (sPDF_Stress.LEVEL.ToInt32() > 2)
                        {
                            bool IsStrOK = false;

                            sPDF_Stress.sReport = new SReport(sPDF_Stress.NorthDir);
                            sPDF_Stress.sReport.Process(ORIREST_New_Stress, sPDF_Stress.Name_sPDF2, sPDF_Stress.FILE_ID, ref IsStrOK);
                            sPDF_Stress.sReport.NODES_Continued = sPDF_Stress.NODES_Continued;

                            // Process reports failure through IsStrOK rather than by throwing; a
                            // failed report leads to DownGrade on the stress item, and the report
                            // object is kept.
                            if (!IsStrOK)
                            {
                                sPDF_Stress.DownGrade();
                            }
                        }


                        ISOSource_Stress = null;
                        ISOTYPE_Stress = null;
                        ORIREST_New_Stress = null;
                        ORIREST_Stress = null;
                    }
                    // The shared sReport follows the chosen stress item and may be null.
                    sReport = sPDF_Stress.sReport;
                    // The old pane's flags come from the stress item and the C2ISO check box,
                    // unlike the fixed flags used for the NEW PDF.
                    SPDF.Loadpdf(imgPDF_Old, sPDF_Stress.Path_sPDF, chkViewC2ISO.IsChecked.Value, sPDF_Stress.IsC2ISO, sPDF_Stress.IsWithDesignISO);

                    // These boxes show the matched stress item's metadata, not the NEW item's.
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_AREA, sPDF_Stress.LINE_AREA);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_NO, sPDF_Stress.LINE_NO);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_CLASS, sPDF_Stress.LINE_CLASS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Stress.DGN_TEMP);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Stress.DGN_PRESS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_FROM, sPDF_Stress.LINE_FROM);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_TO, sPDF_Stress.LINE_TO);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_PID, sPDF_Stress.LINE_PID);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSFILE, sPDF_Stress.STRESSFILE);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_NPS, sPDF_Stress.LINE_NPS);

                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DESIGNED_DATE, sPDF_Stress.Date_Design.ToString("yyyy-MM-dd"));
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_PRJ_NAME, sPDF_Stress.PRJ_NAME);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Stress.DGN_PRESS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Stress.DGN_TEMP);
                    // A stress date that converts to zero is shown as "-" instead of being
                    // formatted as yyyy-MM-dd.
                    if (sPDF_Stress.Date_Stress.ToInt() == 0)
                    {
                        SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, "-");
                    }
                    else
                    {
                        SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, sPDF_Stress.Date_Stress.ToString("yyyy-MM-dd"));
                    }

                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_BY, sPDF_Stress.StressedBy);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_Tags, sPDF_Stress.ENG_TAGNOs);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_COMPANY, sPDF_Stress.Company);
                }
            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
            {
                // Design candidates are latest stressed sPDFs with an ISO source that either
                // overlap the NEW item or share its Name_sPDFID.
                sPDFs_Design = SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest && r.IsStressed && r.IsWithISOSource).ToList(), sPDF_NEW, false);
                sPDFs_Design.AddRange(sPDFs.Where(r => r.IsLatest && r.IsStressed && r.IsWithISOSource && r.Name_sPDFID == sPDF_NEW.Name_sPDFID));
                if (sPDFs_Design.Count() == 0)
                {
                    // Only when the latest revisions give nothing are the older, non-latest
                    // revisions searched the same way.
                    sPDFs_Design = SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => !r.IsLatest && r.IsStressed && r.IsWithISOSource).ToList(), sPDF_NEW, false);
                    sPDFs_Design.AddRange(sPDFs.Where(r => !r.IsLatest && r.IsStressed && r.IsWithISOSource && r.Name_sPDFID == sPDF_NEW.Name_sPDFID));
                }
                // An item that both overlaps and shares the ID would otherwise appear twice.
                sPDFs_Design = sPDFs_Design.Distinct().ToList();

                if (sPDFs_Design.Count() == 0)
                {
                    lstsPDFs_Design.ItemsSource = null;
                    lstsPDFs_Design.Visibility = Visibility.Hidden;
                    lblnosPDF.Visibility = System.Windows.Visibility.Visible;
                    // The denominator counts every stressed sPDF, latest or not, unlike the stress
                    // header.
                    grpsPDFs_Old.Header = $"3D CAD ISO: sPDF (0/{sPDFs.Where(r => r.IsStressed).Count()})";
                    imgPDF_Old.Source = null;
                    sPDF_Design = null;
                }
                else
                {
                    // The right pane loads the item with the newest design date.
                    sPDF_Design = sPDFs_Design.OrderByDescending(r => r.Date_Design).First();

                    lstsPDFs_Design.ItemsSource = sPDFs_Design;
                    lstsPDFs_Design.Visibility = Visibility.Visible;
                    lblnosPDF.Visibility = System.Windows.Visibility.Hidden;
                    lstsPDFs_Design.SelectedItem = sPDFs_Design.OrderByDescending(r => r.Date_sPDF).First();
                    grpsPDFs_Old.Header = $"3D CAD ISO: sPDF ({sPDFs_Design.Count()}/{sPDFs.Where(r => r.IsStressed).Count()})";

                    if (sPDF_Design.NorthDir != NorthDir) sPDF_Design.NorthDir = NorthDir;

                    // The design model is built once per design item and reused afterwards; its
                    // Process failure is handled the same way as the NEW model's.
                    if (sPDF_Design.sGenM == null)
                    {
                        string ISOSource_Design = "";
                        string ISOTYPE_Design = "";
                        string ORIREST_Design_New = "";
                        string ORIREST_Design = "";
                        bool IsC2ISO_Design = false;
                        bool IsSystemsPDF_Design = false;
                        bool IsISOSourceforMultiple = false;

                        sPDF_Design.GetAttributsforsPDFViewer(ref ISOSource_Design, ref ISOTYPE_Design, ref ORIREST_Design_New, ref ORIREST_Design, ref IsC2ISO_Design, ref IsSystemsPDF_Design, ref IsISOSourceforMultiple);
                        sPDF_Design.IsC2ISO = IsC2ISO_Design;
                        sPDF_Design.IsSystemsPDF = IsSystemsPDF_Design;
                        sPDF_Design.ORIREST = ORIREST_Design;
                        sPDF_Design.IsISOSourceforMultiple = IsISOSourceforMultiple;

                        if (sPDF_Design.IsWithISOSource)
                        {
                            sPDF_Design.sGenM = new SGenM(sPDF_Design.NorthDir)
                            {
                                ISOSource = ISOSource_Design,
                                ISOTYPE = ISOTYPE_Design,
                                FILE_ID = sPDF_Design.FILE_ID,
                                REST_MAPP_TBLs = REST_MAPP_TBLs,
                                USER_REST_TBLs = USER_REST_TBLs
                            };
                            // As for the NEW model, an exception here only shows a warning and the
                            // viewer continues.
                            try
                            {
                                sPDF_Design.sGenM.Process(sPDF_Design.ORIREST, sPDF_Design.FILE_ID);
                            }
                            catch
                            {
                                MessageBox.Show($"There seems an error in ISO Source (IDF/PCF) of [{sPDF_Design.Name_sPDF}]", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }

                        ISOSource_Design = null;
                        ISOTYPE_Design = null;
                        ORIREST_Design_New = null;
                        ORIREST_Design = null;

                    }

                    // Loads the design item's PDF into the old pane with its own C2ISO and
                    // design-ISO flags.
                    SPDF.Loadpdf(imgPDF_Old, sPDF_Design.Path_sPDF, chkViewC2ISO.IsChecked.Value, sPDF_Design.IsC2ISO, sPDF_Design.IsWithDesignISO);

                    // The field boxes are filled from the chosen design item, in the same layout
                    // as the stress branch.
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_AREA, sPDF_Design.LINE_AREA);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_NO, sPDF_Design.LINE_NO);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_CLASS, sPDF_Design.LINE_CLASS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Design.DGN_TEMP);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Design.DGN_PRESS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_FROM, sPDF_Design.LINE_FROM);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_TO, sPDF_Design.LINE_TO);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_PID, sPDF_Design.LINE_PID);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSFILE, sPDF_Design.STRESSFILE);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_NPS, sPDF_Design.LINE_NPS);

                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DESIGNED_DATE, sPDF_Design.Date_Design.ToString("yyyy-MM-dd"));
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_PRJ_NAME, sPDF_Design.PRJ_NAME);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Design.DGN_PRESS);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Design.DGN_TEMP);

                    // As in the stress branch, a zero stress date is shown as "-".
                    if (sPDF_Design.Date_Stress.ToInt() == 0)
                    {
                        SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, "-");
                    }
                    else
                    {
                        SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, sPDF_Design.Date_Stress.ToString("yyyy-MM-dd"));
                    }

                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_BY, sPDF_Design.StressedBy);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_Tags, sPDF_Design.ENG_TAGNOs);
                    SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_COMPANY, sPDF_Design.Company);
                }

            }

            // The shared model used by ShowPlot is the NEW item's, so the 3D view shows the new
            // geometry in both modes.
            sGenM = sPDF_NEW.sGenM;

            ShowPlot();

            // The camera returns to its default position, looking along (-1,-1,-1) with Y up,
            // before ZoomAll fits the model.
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
            ZoomAll(1);

            //Show lstComparison List
            if (sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                // Deduplication runs only when the change table already has rows for this NEW
                // item, and it works on the whole table, not just those rows.
                if (CNG_POINT_TBLs_NEWvsStress.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).Count() > 0)
                {
                    //to fix duplicated match result
                    ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(CNG_POINT_TBLs_NEWvsStress);
                }

                // Stress-mode rows are the entries whose CNG_SPDF2 equals the NEW item's
                // Name_sPDF2, ordered by CNG_NODE2. Null entries are skipped.
                lstComparison.ItemsSource = CNG_POINT_TBLs_NEWvsStress.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).OrderBy(r => r.CNG_NODE2);
            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
            {
                if (CNG_POINT_TBLs_NEWvsDesign.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).Count() > 0)
                {
                    //to fix duplicated match result
                    ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(CNG_POINT_TBLs_NEWvsDesign);
                }

                // Design-mode rows use the same filter but are ordered by CNG_SORT.
                lstComparison.ItemsSource = CNG_POINT_TBLs_NEWvsDesign.Where(r => r != null && r.CNG_SPDF2 == sPDF_NEW.Name_sPDF2).OrderBy(r => r.CNG_SORT);
            }

            // Items.Count reflects the ItemsSource query just assigned, so an empty filter result
            // shows the explanatory label instead of the list.
            if (lstComparison.Items.Count > 0)
            {
                lstComparison.Visibility = Visibility.Visible;
                lblComparison.Visibility = System.Windows.Visibility.Hidden;

                AdjustComparisonTableColumns();
            }
            else
            {
                lstComparison.Visibility = Visibility.Hidden;
                lblComparison.Visibility = System.Windows.Visibility.Visible;

                if (sPDFViewMode == sPDFViewModes.StressVSNEW)
                {
                    // An empty table gets its wording from three tests in turn: whether a stress
                    // ISO was found for the NEW item, whether the stress list is empty, and
                    // whether the extended search produced the list.
                    if (sPDF_NEW.IsStressISOFound)
                        lblComparison.Text = "NEW ISO matches with Stress ISO.";
                    else
                    {
                        if (lstsPDFs_Stress.Items.Count == 0)
                        {
                            lblComparison.Text = "Stress ISO is not available for the NEW ISO.";
                        }
                        else
                        {
                            // The label reports the found items as nearby only when they came from
                            // the retry with the widened search.
                            if (isExtendedVBoxforNEW)
                            {
                                lblComparison.Text = string.Format("Nearby Stress sPDF (Within {0}M) for the NEW ISO.", 3);
                            }
                            else
                            {
                                lblComparison.Text = "Stress Result is not available for the sPDF.";
                            }
                        }
                    }
                }
                else if (sPDFViewMode == sPDFViewModes.DesignVSNEW)
                {
                    // With design candidates present but no change rows, the label reads that the
                    // NEW ISO matches the old one; with no candidates it reads that no old ISO
                    // exists.
                    if (sPDFs_Design.Count() > 0)
                        lblComparison.Text = "NEW ISO is same as OLD ISO.";
                    else
                        lblComparison.Text = "OLD ISO is not available for the NEW ISO.";
                }

            }



            // Any entry with ErrCode 101 in the NEW model's error reports triggers one message for
            // this file.
            if (sPDF_NEW != null && sPDF_NEW.sGenM != null && sPDF_NEW.sGenM.ErrReports.Where(r => r.ErrCode == 101).Count() > 0)
            {
                ErrReport.ShowMessagesPDFViewerforSingle(101, sPDF_NEW.Path_sPDF);
            }

            // Reached on every path that got past the first return, so the hourglass shown earlier
            // is always hidden here or before the no-source warning.
            HideHourGlass();
        }
    }
}

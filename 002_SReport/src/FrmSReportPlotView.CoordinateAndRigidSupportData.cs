/*
 * Fills the plot view's data panels for the current selection in sReport: node displacements, node
 * coordinates, and the annotation editor for one selected support. Node sets come from the
 * IsSelected flags on the element and support lists. Each grid is bound to a filtered query, and
 * its group box is collapsed when that grid ends up empty. The per-case displacement table follows
 * the case held in FrmHotDeformedCase.TCase. The annotation method may first confirm and save an
 * edit for the previously shown node before it loads the newly selected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Report
{
    /// <summary>
    /// FrmSReportPlotView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        public void Show_Displ_Data()
        {
            var nodes = new List<int>();
            // Collects the start and end nodes of every selected element, then appends the nodes
            // of selected supports. Duplicates across the two lists are harmless, since the list
            // is only used with Contains.
            nodes.AddRange(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList().Union(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TO)).Distinct());
            nodes.AddRange(sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).ToList());

            // Rows are sorted by NODE and then by CNODE, so all rows for one node sit together.
            grdDisplacements.ItemsSource = sReport.DISPLACEMENTS_TBLs.Where(r => nodes.Contains(r.NODE)).OrderBy(r => r.NODE).ThenBy(r => r.CNODE).ToList();

            if (grdDisplacements.Items.Count == 0) grpDisplacements.Visibility = Visibility.Collapsed;
            else grpDisplacements.Visibility = Visibility.Visible;

            nodes.Clear();

            var TCase = FrmHotDeformedCase.TCase;

            // The NODE == 0 query only gives ds its anonymous type with string properties, so each
            // branch below can assign a projection of the same shape. Every branch replaces it.
            var ds = sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => r.NODE == 0).Select(r => new { NODE_S = r.NODE_S, DX_S = r.DX_S, DY_S = r.DY_S, DZ_S = r.DZ_S });

            // This second table uses only the nodes of selected EL_PRITEROH elements. Support
            // nodes are not added here.
            nodes.AddRange(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList().Union(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_TO)).Distinct());

            // The number format is "0" when the length unit is m, and "0.0" otherwise.
            var disPformat = EL_PRITERO.UNIT_L == Unit_Ls.m ? "0" : "0.0";

            // TC keeps only rows whose CASE contains SUS. A TCase whose last character is a digit
            // keeps cases containing "+T" and that digit. Any other value uses every case.
            if (TCase == "TC")
            {
                ds = sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => nodes.Contains(r.NODE) && r.CASE.Contains("SUS")).GroupBy(r => r.NODE).Select(gr => new {
                    NODE_S = gr.Key.ToString(),
                    DX_S = MyFunctions.BigABS(gr.Max(x => x.DX), gr.Min(x => x.DX)).ToString(disPformat),
                    DY_S = MyFunctions.BigABS(gr.Max(x => x.DY), gr.Min(x => x.DY)).ToString(disPformat),
                     DZ_S = MyFunctions.BigABS(gr.Max(x => x.DZ), gr.Min(x => x.DZ)).ToString(disPformat)
                    }
                );

                txtDisplacementsEachCase.Text = "Displacements Data (Sustain Cases)";
            }
            else if (TCase.Right(1).IsNumeric()) //T1T2T3
            {
                // For example, a TCase ending in 2 filters on "+T2", and the heading reads
                // Temperature-2.
                string TempNum = TCase.Right(1);

                // In each branch, a node's rows are grouped, and each axis shows what
                // MyFunctions.BigABS returns from that group's largest and smallest value. The
                // groups keep the order in which their nodes first appear in the table, not sorted
                // node order.
                ds = sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => nodes.Contains(r.NODE) && r.CASE.Contains("+T" + TempNum)).GroupBy(r => r.NODE).Select(gr => new {
                    NODE_S = gr.Key.ToString(),
                    DX_S = MyFunctions.BigABS(gr.Max(x => x.DX), gr.Min(x => x.DX)).ToString(disPformat),
                    DY_S = MyFunctions.BigABS(gr.Max(x => x.DY), gr.Min(x => x.DY)).ToString(disPformat),
                    DZ_S = MyFunctions.BigABS(gr.Max(x => x.DZ), gr.Min(x => x.DZ)).ToString(disPformat)
                    }
                );

                txtDisplacementsEachCase.Text = "Displacements Data (Temperature-" + TempNum + " Cases)";
            }
            else // Max
            {
                ds = sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => nodes.Contains(r.NODE)).GroupBy(r => r.NODE).Select(gr => new {
                    NODE_S = gr.Key.ToString(),
                    DX_S = MyFunctions.BigABS(gr.Max(x => x.DX), gr.Min(x => x.DX)).ToString(disPformat),
                    DY_S = MyFunctions.BigABS(gr.Max(x => x.DY), gr.Min(x => x.DY)).ToString(disPformat),
                    DZ_S = MyFunctions.BigABS(gr.Max(x => x.DZ), gr.Min(x => x.DZ)).ToString(disPformat)
                    }
                );

                txtDisplacementsEachCase.Text = "Displacements Data (Max Case)";
            }

            // ds is a deferred query. It runs when the grid reads it, and reading Items.Count
            // below already forces that.
            grdDisplacementsEachCase.ItemsSource = ds;

            if (grdDisplacementsEachCase.Items.Count == 0) grpDisplacementsEachCase.Visibility = Visibility.Collapsed;
            else grpDisplacementsEachCase.Visibility = Visibility.Visible;
        }

        public void Show_Coordinates_Data()
        {
            var nodes = new List<int>();
            nodes.AddRange(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList().Union(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TO)).Distinct());
            nodes.AddRange(sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).ToList());

            // Uses the same node set as the first displacement grid, sorted by coordinate node.
            grdCoordinates.ItemsSource = sReport.CII_COOR_TBLs.Where(r => nodes.Contains(r.COOR_NODE)).OrderBy(r => r.COOR_NODE);

            if (grdCoordinates.Items.Count == 0) grpCoordinates.Visibility = Visibility.Collapsed;
            else grpCoordinates.Visibility = Visibility.Visible;
        }

        public void Show_Rigid_Support_Annotations_Data()
        {
            // A blue manual box, together with a numeric node in the group's Tag, triggers the
            // save prompt before the panel is reloaded. The group's Tag is set to the node further
            // down, and a Black foreground is restored after each load.
            if(txtRigidSupportAnnotationManual.Foreground == System.Windows.Media.Brushes.Blue && grpRigidSupportAnnotations.Tag != null && grpRigidSupportAnnotations.Tag.ToString().IsNumeric())
            {
                string msg = "";
                // The manual box's Tag holds the note as it was last loaded. An empty box against
                // a non-empty Tag is therefore offered as a removal rather than a save.
                if(txtRigidSupportAnnotationManual.Text.Trim() == "" && txtRigidSupportAnnotationManual.Tag.ToString().Trim() != "")
                {
                    msg = $"Do you want to remove annotation for the node, [{grpRigidSupportAnnotations.Tag}]?";
                }
                else
                {
                    msg = $"Do you want to save the annotation, [{txtRigidSupportAnnotationManual.Text}] for the node, [{grpRigidSupportAnnotations.Tag}]?";
                }

                var res = MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (res == MessageBoxResult.Yes)
                {
                    // The key handler is invoked directly, with a null sender and null event
                    // arguments, to perform the save.
                    txtRigidSupportAnnotationManual_KeyDown(null, null);
                }
            }

            var sUPP_3Ds = sReport.SUPP_3DMs.Where(r => r.IsSelected);

            // The editor only works on exactly one selected support. With none or several
            // selected, it is hidden, and both Tags are cleared so the prompt above cannot fire
            // for a stale node.
            if (sUPP_3Ds.Count() == 0 || sUPP_3Ds.Count() > 1)
            {
                grpRigidSupportAnnotations.Visibility = Visibility.Collapsed;

                grpRigidSupportAnnotations.Tag = null;
                txtRigidSupportAnnotationManual.Tag = null;

                txtRigidSupportAnnotationManual.Text = "";
                txtRigidSupportAnnotationAuto.Text = "";
                txtRigidSupportAnnotationfromC2.Text = "";
                chkC2RigidTagValid.IsEnabled = false;
                chkC2RigidTagValid.IsChecked = false;

                txtRigidSupportAnnotationManual.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                var sUPP_3D = sUPP_3Ds.FirstOrDefault();

                grpRigidSupportAnnotations.Header = $"Support Annotation (Node: {sUPP_3D.NODE})";

                grpRigidSupportAnnotations.Tag = sUPP_3D.NODE;

                grpRigidSupportAnnotations.Visibility = Visibility.Visible;

                // Only the first note found for the node is shown.
                var note = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == sUPP_3D.NODE).FirstOrDefault();

                if (note == null)
                {
                    txtRigidSupportAnnotationAuto.Text = "";
                    txtRigidSupportAnnotationfromC2.Text = "";
                    chkC2RigidTagValid.IsEnabled = false;
                    chkC2RigidTagValid.IsChecked = false;

                    txtRigidSupportAnnotationManual.Text = "";
                    // An empty Tag means no saved note, so clearing the box for this node prompts
                    // a save rather than a removal.
                    txtRigidSupportAnnotationManual.Tag = "";
                }
                else
                {
                    txtRigidSupportAnnotationAuto.Text = note.REST_NOTE_INPUT;
                    txtRigidSupportAnnotationfromC2.Text = note.REST_RIGID_TAG;
                    chkC2RigidTagValid.IsEnabled = true;
                    chkC2RigidTagValid.IsChecked = note.ISC2RIGIDTAG_VALID;
                    // The C2 rigid tag text is struck through when its stored flag marks it as not
                    // valid.
                    if (note.ISC2RIGIDTAG_VALID) txtRigidSupportAnnotationfromC2.TextDecorations = null;
                    else txtRigidSupportAnnotationfromC2.TextDecorations = TextDecorations.Strikethrough;

                    txtRigidSupportAnnotationManual.Text = note.REST_RIGID_USERNOTE;
                    txtRigidSupportAnnotationManual.Tag = note.REST_RIGID_USERNOTE;
                }

                // Resets the colour after loading, so the loaded text is not treated as an unsaved
                // edit the next time this runs.
                txtRigidSupportAnnotationManual.Foreground = System.Windows.Media.Brushes.Black;
            }
        }
    }
}

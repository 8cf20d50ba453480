/*
 * Handles the plot window's commands and control events: it toggles view options, steps the text,
 * support and transparency sliders, redraws the scene when a slider moves, records where dragged
 * texts were dropped, and edits per-node support annotations. Every command CanExecute handler
 * here sets true, so the commands are never disabled by this code. Slider steps only assign a new
 * Value, and the slider's ValueChanged handlers then turn the value into ViewOptions scale factors
 * and redraw. Annotation edits turn the text box blue on any change, and the edit is saved only on
 * Return while it is still blue. A save upserts a REST_NOTE_TBLs record for the node and flags
 * every sPDFs entry whose Nodes_Valid contains that node for update.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

using HelixToolkit.Wpf;

using Microsoft.Win32;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace S_Report
{
    /// Interaction logic for FrmSReportPlotView.xaml
    public partial class FrmSReportPlotView : Window
    {
        #region CommandsCanExecutes

        #region Options_Commands
        /// <summary>
        /// Unconditionally enabled, like every other CanExecute handler here, so the option command
        /// can run whenever it is bound and invoked.
        /// </summary>
        private void ShowNodesCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowNodesCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the routed command itself as the sender, so SmartViewOption_Click receives
            // which option was invoked; the other option handlers below do the same with their own
            // command.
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

        private void ShowHotDeformedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowHotDeformedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SmartViewOption_Click(MyCommands.ShowHotDeformed, e);
        }
        #endregion Options_Commands

        #region Improve_TextSize
        private void IncreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Text size moves in steps of 0.1, and the step is skipped rather than clamped when it
            // would pass the maximum: with Value 4.95 and Maximum 5.0, 5.05 fails the test and the
            // slider stays at 4.95. The assignment raises the slider's ValueChanged event.
            double gps = sldText.Value + 0.1;
            if (gps <= sldText.Maximum)
                sldText.Value = gps;
        }

        private void IncreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same 0.1 step for the support size slider, skipped when it would exceed
            // sldSupp.Maximum.
            double gps = sldSupp.Value + 0.1;
            if (gps <= sldSupp.Maximum)
                sldSupp.Value = gps;
        }

        private void DecreaseTextSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTextSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Decreases by 0.1 only while the result stays at or above the minimum; a step that
            // would go below it is dropped.
            double gps = sldText.Value - 0.1;
            if (gps >= sldText.Minimum)
                sldText.Value = gps;
        }

        private void DecreaseSuppSizeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseSuppSizeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Lower-bound counterpart for the support size slider.
            double gps = sldSupp.Value - 0.1;
            if (gps >= sldSupp.Minimum)
                sldSupp.Value = gps;
        }

        private void sldText_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Piecewise mapping from slider to text scale: up to 1 the value is used as is, above
            // 1 each unit adds 5, so the curve is continuous at 1. Example: 0.6 gives 0.6, 1.2
            // gives 1 + 0.2 * 5 = 2.0, 2.0 gives 6.0.
            if (sldText.Value <= 1)
            {
                ViewOptions.TxtGPS = sldText.Value;
            }
            else
            {
                ViewOptions.TxtGPS = 1.0 + (sldText.Value - 1.0) * 5.0;
            }

            // The leader line uses the raw slider value, not the mapped TxtGPS, so it grows
            // linearly even above 1.
            double Hor = sldText.Value;

            // Base size 10 is divided by 25.4 when lengths are in inches, then scaled by
            // EL_PRITERO.GPS and the slider. Example: mm units, GPS 1, slider 2 gives 20; inch
            // units with the same inputs give 10 / 25.4 * 2 ≈ 0.787.
            TextVisual3D_JS.LeaderLineDia = 10.0 / (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 25.4 : 1) * EL_PRITERO.GPS * Hor;
            // Called with null sender and args to rebuild the option-driven content with the new
            // sizes, then the coordinate display and the dimensions are redrawn in that order.
            SmartViewOption_Click(null, null);
            ChkViewCoord_Click(null, null);
            Show_Dim();
        }

        private void sldSupp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same piecewise mapping as for text: 0.5 stays 0.5, 1.4 becomes 1 + 0.4 * 5 = 3.0.
            if (sldSupp.Value <= 1)
            {
                ViewOptions.SupGPS = sldSupp.Value;
            }
            else
            {
                ViewOptions.SupGPS = 1.0 + (sldSupp.Value - 1.0) * 5.0;
            }

            // Only the supports are redrawn for a support size change; text and dimensions are
            // left as they are.
            Show_Supports();
        }

        #endregion Improve_TextSize
        #endregion

        #region Improve_Visibility

        private void IncreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void IncreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Transparency steps by 10 and, as with the size sliders, the step is dropped when it
            // would pass Maximum.
            double TRANSP = sldTransparency.Value + 10.0;
            if (TRANSP <= sldTransparency.Maximum)
                sldTransparency.Value = TRANSP;
        }

        private void DecreaseTransparencyCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DecreaseTransparencyCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Lower-bound counterpart, dropped when the result would fall below Minimum.
            double TRANSP = sldTransparency.Value - 10.0;
            if (TRANSP >= sldTransparency.Minimum)
                sldTransparency.Value = TRANSP;
        }
        #endregion


        #region Transparency
        private void sldTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Stores the slider value in ViewOptions, then applies it to each element in
            // sReport.EL_3DMs, to the selected supports and, when loads are shown, to the load
            // visuals.
            ViewOptions.Transparency = sldTransparency.Value;

            foreach (EL_PRITERO item in sReport.EL_3DMs)
            {
                item.Transparency = ViewOptions.Transparency;
                // Rebuilds the element brush through ApplyTranspancy with the element's new
                // transparency value.
                item.DColor = (item.DColor as SolidColorBrush).ApplyTranspancy(item.Transparency);

                // A Visual3D can belong to only one parent, so it is removed from both viewports
                // before being added to SortViewPort. This works wherever the visual currently is,
                // and it ends up once, at the end of SortViewPort's children.
                this.MainViewPort.Children.Remove(item.V3D);
                this.SortViewPort.Children.Remove(item.V3D);
                this.SortViewPort.Children.Add(item.V3D);
            }

            // Only supports whose REST_TYPEs contain 1, and jacket supports, are updated; all
            // other supports keep their transparency and stay where they are.
            foreach (SUPP_PRITERO item in sReport.SUPP_3DMs.Where(r => r.REST_TYPEs.Contains(1) || r.IsJacketSupport))
            {
                item.Transparency = ViewOptions.Transparency;

                // A support can own several meshes, and each one is moved the same way as the
                // element visuals.
                foreach (MeshSupport3D item1 in item.V3Ds)
                {
                    this.MainViewPort.Children.Remove(item1);
                    this.SortViewPort.Children.Remove(item1);
                    this.SortViewPort.Children.Add(item1);
                }
            }

            // Load visuals are moved only while loads are displayed; when they are hidden they are
            // left untouched.
            if (ViewOptions.IsShowLoad)
                foreach (SLOADS_3D item in sLOADS_3Ds)
                {
                    this.MainViewPort.Children.Remove(item.T_V3D);
                    this.SortViewPort.Children.Remove(item.T_V3D);
                    this.SortViewPort.Children.Add(item.T_V3D);
                }
        }
        #endregion Transparency

        #region Plot_SelectedText_Move
        private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only while a text is being dragged; with nothing selected the button release
            // does nothing.
            if (TEXT_RELO_TBL.SelectedText != null)
            {
                // If a relocation record already exists for this text, only its manual position
                // and directions are overwritten with where the text was dropped.
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.SelectedText, out TEXT_RELO_TBL tEXT_RELO_TBL))
                {
                    tEXT_RELO_TBL.Position_Manual = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                    tEXT_RELO_TBL.TextDirection_Manual = TEXT_RELO_TBL.SelectedText.TextDirection;
                    tEXT_RELO_TBL.UpDirection_Manual = TEXT_RELO_TBL.SelectedText.UpDirection;
                }
                else
                {
                    // Otherwise a new record is added for the current job, holding both the
                    // original and the current position, the node, the coordinate references and
                    // the directions, so the drop survives redraws.
                    sReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(sReport.JOBNAME, true, TEXT_RELO_TBL.SelectedText.Text_3D_Type, TEXT_RELO_TBL.SelectedText.Text, TEXT_RELO_TBL.SelectedText.PositionOrg,
                        TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Node, TEXT_RELO_TBL.SelectedText.CoordsRef, TEXT_RELO_TBL.SelectedText.CoordsCenter,
                        TEXT_RELO_TBL.SelectedText.TextDirection, TEXT_RELO_TBL.SelectedText.UpDirection));
                }
                // Deselects and clears the static selection, so the next release does not store
                // this text again.
                TEXT_RELO_TBL.SelectedText.IsSelected = false;
                TEXT_RELO_TBL.SelectedText = null;

            }

        }
        #endregion Plot_SelectedText_Move

        #region Rest_Notes_Support

        #region Rigid

        /// <summary>
        /// Saves a rigid support note in one of two ways. Called with a null sender and a numeric
        /// group Tag, it saves immediately for the node in the Tag without checking the key.
        /// Otherwise it saves only on Return while the text is blue, which means unsaved, and
        /// exactly one support is selected.
        /// </summary>
        private void txtRigidSupportAnnotationManual_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Input is normalised to upper case with semicolons turned into commas, for example
            // "a;b" becomes "A,B".
            string newinput = txtRigidSupportAnnotationManual.Text.ToUpper();
            bool IsReplaced = newinput.Contains(";");
            if (IsReplaced) newinput = newinput.Replace(";", ",");

            bool IsChanged = false;
            int NODE = 0;
            if (sender == null && grpRigidSupportAnnotations.Tag != null && grpRigidSupportAnnotations.Tag.ToString().IsNumeric())
            {
                NODE = grpRigidSupportAnnotations.Tag.ToString().ToInt32();

                // Upsert keyed on REST_NODE: the first record for the node is updated, or a new
                // record holding only this note is added.
                var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                if (r_n_requestedUpdated == null)
                {
                    sReport.REST_NOTE_TBLs.Add(new REST_NOTE_TBL()
                    {
                        REST_NODE = grpRigidSupportAnnotations.Tag.ToString().ToInt32(),
                        REST_RIGID_USERNOTE = newinput
                    });
                }
                else
                {
                    r_n_requestedUpdated.REST_RIGID_USERNOTE = newinput;
                }
                // Black marks the text as saved; TextChanged turns it blue again on the next edit.
                txtRigidSupportAnnotationManual.Foreground = Brushes.Black;
                IsChanged = true;
                System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            else if (e.Key == Key.Return && txtRigidSupportAnnotationManual.Foreground == Brushes.Blue)
            {
                // With no support or several supports selected nothing is saved, and the text
                // stays blue.
                var supp_Selected = sReport.SUPP_3DMs.Where(r => r.IsSelected);
                if (supp_Selected.Count() == 1)
                {
                    NODE = supp_Selected.First().NODE;

                    var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                    if (r_n_requestedUpdated == null)
                    {
                        sReport.REST_NOTE_TBLs.Add(new REST_NOTE_TBL()
                        {
                            REST_NODE = NODE,
                            REST_RIGID_USERNOTE = newinput
                        });
                    }
                    else
                    {
                        r_n_requestedUpdated.REST_RIGID_USERNOTE = newinput;
                    }
                    // Setting Text to the normalised string can raise TextChanged, which turns the
                    // box blue again, so the Black assignment has to come after it.
                    txtRigidSupportAnnotationManual.Tag = newinput;
                    txtRigidSupportAnnotationManual.Text = newinput;
                    txtRigidSupportAnnotationManual.Foreground = Brushes.Black;
                    // The plotted notes are redrawn only while annotations are shown; otherwise
                    // the change appears the next time they are displayed.
                    if (ViewOptions.IsShowAnnotation) Show_Rest_Notes_Plot();

                    IsChanged = true;
                    System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);


                }
            }

            // NODE is still 0 when nothing was saved, but IsChanged guards that. After a save,
            // each PDF entry covering the node is flagged and both this window's list and
            // frmSReport's list are refreshed.
            if (IsChanged && sPDFs.Count() > 0 && sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)).Count() > 0)
            {
                foreach (var item in sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)))
                    item.IsTobeUpdated = true;

                lstsPDFs.Items.Refresh();
                frmSReport.lstsPDFs.Items.Refresh();
            }

        }

        private void txtRigidSupportAnnotationManual_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Marks the box blue only when the event came from the manual note box itself; the
            // KeyDown handler takes blue to mean there is a pending edit.
            if ((sender as System.Windows.Controls.Control).Name == "txtRigidSupportAnnotationManual")
            {
                txtRigidSupportAnnotationManual.Foreground = Brushes.Blue;
            }
        }

        #endregion Rigid

        #region Spring

        /// <summary>
        /// Spring counterpart of the rigid handler, with the same two save paths, the same
        /// normalisation and the same upsert, writing REST_SPRING_USERNOTE instead.
        /// </summary>
        private void txtSpringSupportAnnotationManual_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string newinput = txtSpringSupportAnnotationManual.Text.ToUpper();
            bool IsReplaced = newinput.Contains(";");
            if (IsReplaced) newinput = newinput.Replace(";", ",");

            bool IsChanged = false;
            int NODE = 0;

            if (sender == null && grpSpringSupportAnnotations.Tag != null && grpSpringSupportAnnotations.Tag.ToString().IsNumeric())
            {
                NODE = grpSpringSupportAnnotations.Tag.ToString().ToInt32();

                var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                if (r_n_requestedUpdated == null)
                {
                    sReport.REST_NOTE_TBLs.Add(new REST_NOTE_TBL()
                    {
                        REST_NODE = grpSpringSupportAnnotations.Tag.ToString().ToInt32(),
                        REST_SPRING_USERNOTE = newinput
                    });
                }
                else
                {
                    r_n_requestedUpdated.REST_SPRING_USERNOTE = newinput;
                }
                txtSpringSupportAnnotationManual.Foreground = Brushes.Black;
                IsChanged = true;
                System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            else if (e.Key == Key.Return && txtSpringSupportAnnotationManual.Foreground == Brushes.Blue)
            {
                var supp_Selected = sReport.SUPP_3DMs.Where(r => r.IsSelected);
                if (supp_Selected.Count() == 1)
                {
                    NODE = supp_Selected.First().NODE;

                    var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                    if (r_n_requestedUpdated == null)
                    {
                        sReport.REST_NOTE_TBLs.Add(new REST_NOTE_TBL()
                        {
                            REST_NODE = NODE,
                            REST_SPRING_USERNOTE = newinput
                        });
                    }
                    else
                    {
                        r_n_requestedUpdated.REST_SPRING_USERNOTE = newinput;
                    }
                    // As in the rigid handler, Black is set after Text so that a TextChanged
                    // raised by the assignment does not leave the box blue.
                    txtSpringSupportAnnotationManual.Tag = newinput;
                    txtSpringSupportAnnotationManual.Text = newinput;
                    txtSpringSupportAnnotationManual.Foreground = Brushes.Black;
                    if (ViewOptions.IsShowAnnotation) Show_Rest_Notes_Plot();
                    IsChanged = true;
                    System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

                }
            }

            // Flags the PDF entries that cover the saved node and refreshes both lists, as in the
            // rigid handler.
            if (IsChanged && sPDFs.Count() > 0 && sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)).Count() > 0)
            {
                foreach (var item in sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)))
                    item.IsTobeUpdated = true;

                lstsPDFs.Items.Refresh();
                frmSReport.lstsPDFs.Items.Refresh();
            }

        }

        private void txtSpringSupportAnnotationManual_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Blue marks a pending spring note edit for the KeyDown handler.
            if ((sender as System.Windows.Controls.Control).Name == "txtSpringSupportAnnotationManual")
            {
                txtSpringSupportAnnotationManual.Foreground = Brushes.Blue;
            }
        }

        #endregion Spring


        private void chkC2RigidTagValid_Click(object sender, RoutedEventArgs e)
        {
            bool IsChanged = false;
            // Checked clears the decorations on the imported rigid tag text; unchecked strikes it
            // through.
            if (chkC2RigidTagValid.IsChecked == true)
                txtRigidSupportAnnotationfromC2.TextDecorations = null;
            else
            {
                System.Windows.TextDecorationCollection collection = new System.Windows.TextDecorationCollection();
                // Strikethrough[0] takes the single built-in decoration and puts it in a new
                // collection that is assigned to the text.
                collection.Add(System.Windows.TextDecorations.Strikethrough[0]);
                txtRigidSupportAnnotationfromC2.TextDecorations = collection;
            }

            var supp_Selected = sReport.SUPP_3DMs.Where(r => r.IsSelected);
            // The flag is written only when exactly one support is selected and a note record
            // already exists for its node; no record is created here. The confirmation and the PDF
            // flagging still run whenever exactly one support is selected.
            if (supp_Selected.Count() == 1)
            {
                int NODE = supp_Selected.First().NODE;
                var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                if (r_n_requestedUpdated != null)
                {
                    r_n_requestedUpdated.ISC2RIGIDTAG_VALID = chkC2RigidTagValid.IsChecked.Value;
                }
                if (ViewOptions.IsShowAnnotation) Show_Rest_Notes_Plot();
                IsChanged = true;
                System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                // Same flagging and refresh of both PDF lists as the note handlers, for the
                // selected support's node.
                if (IsChanged && sPDFs.Count() > 0 && sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)).Count() > 0)
                {
                    foreach (var item in sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)))
                        item.IsTobeUpdated = true;

                    lstsPDFs.Items.Refresh();
                    frmSReport.lstsPDFs.Items.Refresh();
                }

            }
        }

        private void chkC2SpringTagValid_Click(object sender, RoutedEventArgs e)
        {
            bool IsChanged = false;
            // Spring counterpart: the imported spring tag text is struck through while the box is
            // unchecked.
            if (chkC2SpringTagValid.IsChecked == true)
                txtSpringSupportAnnotationfromC2.TextDecorations = null;
            else
            {
                System.Windows.TextDecorationCollection collection = new System.Windows.TextDecorationCollection();
                collection.Add(System.Windows.TextDecorations.Strikethrough[0]);
                txtSpringSupportAnnotationfromC2.TextDecorations = collection;
            }

            // As for rigid tags, the flag is stored only on an existing record for the single
            // selected support, while the redraw, the message and the PDF flagging do not depend
            // on a record being found.
            var supp_Selected = sReport.SUPP_3DMs.Where(r => r.IsSelected);
            if (supp_Selected.Count() == 1)
            {
                int NODE = supp_Selected.First().NODE;
                var r_n_requestedUpdated = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == NODE).FirstOrDefault();

                if (r_n_requestedUpdated != null)
                {
                    r_n_requestedUpdated.ISC2SPRINGTAG_VALID = chkC2SpringTagValid.IsChecked.Value;
                }
                if (ViewOptions.IsShowAnnotation) Show_Rest_Notes_Plot();
                IsChanged = true;
                System.Windows.MessageBox.Show("Data saved.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);

                if (IsChanged && sPDFs.Count() > 0 && sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)).Count() > 0)
                {
                    foreach (var item in sPDFs.Where(r => r.Nodes_Valid.Contains(NODE)))
                        item.IsTobeUpdated = true;

                    lstsPDFs.Items.Refresh();
                    frmSReport.lstsPDFs.Items.Refresh();
                }
            }
        }
        #endregion Rest_Notes_Support



        private void cmforMainViewPort_TextIsVisible_Click(object sender, RoutedEventArgs e)
        {
            // Sets the visibility of the text under the mouse from the menu item's check state.
            // The relocation record is updated only when the text becomes visible and a record
            // exists, so hiding a text is not written to its record here.
            TEXT_RELO_TBL.MouseOverText.IsVisible = cmforMainViewPort_TextIsVisible.IsChecked;
            if (TEXT_RELO_TBL.MouseOverText.IsVisible)
            {
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.MouseOverText, out TEXT_RELO_TBL tEXT_RELO_TBL))
                {
                    tEXT_RELO_TBL.IsVisible = TEXT_RELO_TBL.MouseOverText.IsVisible;
                }
            }
        }
    }
}

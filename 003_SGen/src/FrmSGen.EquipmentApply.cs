/*
 * Runs the equipment and nozzle edit panel, where each edit follows two steps. A numeric edit in a
 * text box turns it blue and disables Apply. Enter then writes the value into the selected
 * nozzle's or equipment's table, turns the box black and calls
 * Check_Equipment_Status_Update_Apply_Enabled. The shared isbyUser flag is cleared around
 * programmatic text or check changes so the TextChanged handlers do not mark those as edits. DX,
 * DY and DZ commits place the equipment reference point relative to the selected nozzle, and Enter
 * moves focus from DX to DY to DZ. Apply rebuilds the equipment's elements and 3D view, and Remove
 * deletes the equipment with its nozzles, segments and table rows.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using RalleTro.Extensions;
using System.Windows.Input;
using System.IO.Packaging;
using System.Xml.Linq;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Commits the nozzle thickness only when the box is blue, meaning it holds an uncommitted
        /// edit, so pressing Enter again on a black box changes nothing.
        /// </summary>
        private void txtEQ_NOZ_THK_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (txtEQ_NOZ_THK.Foreground == colorBlue)
                {
                    Nozzle selectedNozzle = lstNozzle.SelectedItem as Nozzle;
                    selectedNozzle.NOZ_TBL.EQ_NOZ_THK = txtEQ_NOZ_THK.Text.ToDouble();
                    txtEQ_NOZ_THK.Foreground = colorBlack;
                    txtEQ_NOZ_THK.ToolTip = "";
                    Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_NOZ_THK.Name);
                }
            }
        }

        /// <summary>
        /// Reacts only to user clicks while a nozzle is selected, because isbyUser is false during
        /// programmatic resets.
        /// </summary>
        private void chkEQ_NOZ_ELBOW_Click(object sender, RoutedEventArgs e)
        {
            if (lstNozzle.SelectedIndex >= 0 && isbyUser == true)
            {
                // In feet mode lengths are typed in inches, so the label shows (in), otherwise
                // (mm); the label reads Elbow Height while the box is ticked and Nozzle Length
                // while it is not.
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) if (chkEQ_NOZ_ELBOW.IsChecked == true) lblEQ_NOZ_L.Text = "Elbow Height (in)"; else lblEQ_NOZ_L.Text = "Nozzle Length (in)";
                else if (chkEQ_NOZ_ELBOW.IsChecked == true) lblEQ_NOZ_L.Text = "Elbow Height (mm)"; else lblEQ_NOZ_L.Text = "Nozzle Length (mm)";
                Nozzle selectedNozzle = lstNozzle.SelectedItem as Nozzle;
                if (selectedNozzle == null) return;
                // A Y component above 0.99 in magnitude means the nozzle vector is within a few
                // degrees of the Y axis.
                if ((Math.Abs(selectedNozzle.NOZ_Vector.Y) > 0.99) && chkEQ_NOZ_ELBOW.IsChecked == true) //Nozzle dir is same as vessel
                {
                    MessageBox.Show("Elbow is not allowed for this nozzle as nozzle direction is same as vessel direction.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // The checkbox is unticked with isbyUser cleared so handlers that test the
                    // flag treat the change as programmatic, and the nozzle's elbow flag is left
                    // unchanged.
                    isbyUser = false;
                    chkEQ_NOZ_ELBOW.IsChecked = false;
                    isbyUser = true;
                    return;
                }
                // The new elbow flag is stored on the nozzle table before its length is
                // recalculated below.
                selectedNozzle.NOZ_TBL.EQ_NOZ_ELBOW = chkEQ_NOZ_ELBOW.IsChecked.Value;

                // With the elbow on, the typed length is reapplied through Update_NOZ_L_BY_USER,
                // and the isleftOver output is not used afterwards; with it off, the selected
                // equipment recomputes the nozzle length itself.
                if (chkEQ_NOZ_ELBOW.IsChecked == true)
                {
                    if (txtEQ_NOZ_L.Text.IsNumeric())
                    {
                        if (txtEQ_NOZ_L.Text.IsNumeric())
                        {
                            double nozL = txtEQ_NOZ_L.Text.ToDouble();
                            bool isleftOver = false;
                            selectedNozzle.Update_NOZ_L_BY_USER(nozL, ref isleftOver);
                        }
                    }
                }
                else
                {
                    Equipment eq = lstEquipment.SelectedItem as Equipment;
                    bool ret = eq.Update_NOZ_L(selectedNozzle);
                }
                Check_Equipment_Status_Update_Apply_Enabled(true, chkEQ_NOZ_ELBOW.Name);
            }
        }

        /// <summary>
        /// Only text that IsNumeric2 accepts for the current length unit marks the box as pending;
        /// non-numeric text leaves its colour and the Apply button as they were.
        /// </summary>
        private void txtDX_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtDX.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser == true)
            {
                txtDX.Foreground = colorBlue;
                txtDX.ToolTip = toolTip;
                // Apply stays disabled until the pending value is committed with Enter.
                cmdEQApply.IsEnabled = false;
            }
        }

        private void txtDX_KeyUp(object sender, KeyEventArgs e)
        {
            Equipment? selectedEquipment = lstEquipment.SelectedItem as Equipment;
            Nozzle? selectedNozzle = lstNozzle.SelectedItem as Nozzle;

            // Nothing happens unless Enter is pressed on a pending edit while an equipment is
            // selected.
            if (e.Key == Key.Return)
            {
                if (txtDX.Foreground == colorBlue && selectedEquipment != null)
                {
                    string confirmMessage = "";
                    // Equipment type number 21 asks about the support, 22 about the centre, and
                    // every other type about the anchor.
                    switch (selectedEquipment.EQ_TBL.EQ_TYPE_NO)
                    {
                        case 21:
                            confirmMessage = "Do you want to relocate support according to this change?";
                            break;
                        case 22:
                            confirmMessage = "Do you want to relocate centre according to this change?";
                            break;
                        default:
                            confirmMessage = "Do you want to relocate anchor according to this change?";
                            break;
                    }
                    MessageBoxResult result = MessageBox.Show(confirmMessage, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The equipment reference X is the nozzle X plus the offset; in feet mode
                        // the ToFt result is multiplied by 12, so a nozzle X0 of 100 with a ToFt
                        // value of 2.5 gives 100 + 30 = 130.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft) selectedEquipment.EQ_TBL.EQ_NOZ_X0 = selectedNozzle.NOZ_TBL.EQ_NOZ_X0 + txtDX.Text.ToFt() * 12;
                        else selectedEquipment.EQ_TBL.EQ_NOZ_X0 = selectedNozzle.NOZ_TBL.EQ_NOZ_X0 + txtDX.Text.ToDouble();
                        txtDX.Foreground = colorBlack;
                        txtDX.ToolTip = "";

                        // The assumed anchor is recomputed only for vertical vessels and for
                        // horizontal vessels whose axis is Z.
                        if (selectedEquipment.EQ_Type == EQ_TYPES.V_Vessel || (selectedEquipment.EQ_Type == EQ_TYPES.H_Vessel && selectedEquipment.EQ_Dir_XYZ == "Z"))
                        {
                            Update_EQ_ANCHOR_ASSUMED(selectedEquipment);
                        }
                    }
                    else
                    {
                        // On No, the box is reset to the nozzle's current NOZ_DX with isbyUser
                        // cleared, so TextChanged does not mark it blue again.
                        isbyUser = false;
                        txtDX.Text = selectedNozzle.NOZ_DX;
                        txtDX.Foreground = colorBlack;
                        txtDX.ToolTip = "";
                        isbyUser = true;
                    }
                    // Whichever answer is given, focus moves to DY with all of its text selected
                    // so the next offset can be typed over.
                    txtDY.SelectionStart = 0;
                    txtDY.SelectionLength = txtDY.Text.Length;
                    txtDY.Focus();
                    Check_Equipment_Status_Update_Apply_Enabled(true, txtDX.Name);
                }
            }
        }
        private void txtDY_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtDY.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser == true)
            {
                txtDY.Foreground = colorBlue;
                txtDY.ToolTip = toolTip;
                cmdEQApply.IsEnabled = false;
            }
        }

        private void txtDY_KeyUp(object sender, KeyEventArgs e)
        {
            Equipment? selectedEquipment = lstEquipment.SelectedItem as Equipment;
            Nozzle? selectedNozzle = lstNozzle.SelectedItem as Nozzle;
            string confirmMessage = "";

            if (e.Key == Key.Return)
            {
                // Vertical vessels and pumps ask the same relocate question as DX and DZ, while
                // every other type gets the elevation-or-H choice below.
                if (txtDY.Foreground == colorBlue && selectedEquipment != null)
                {
                    if (selectedEquipment.EQ_Type == EQ_TYPES.V_Vessel || selectedEquipment.EQ_Type == EQ_TYPES.Pump)
                    {
                        switch (selectedEquipment.EQ_TBL.EQ_TYPE_NO)
                        {
                            case 21:
                                confirmMessage = "Do you want to relocate support according to this change?";
                                break;
                            case 22:
                                confirmMessage = "Do you want to relocate centre according to this change?";
                                break;
                            default:
                                confirmMessage = "Do you want to relocate anchor according to this change?";
                                break;
                        }

                        MessageBoxResult result = MessageBox.Show(confirmMessage, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Same rule as DX: equipment Y0 is the nozzle Y0 plus the offset, with
                            // the ToFt result times 12 in feet mode.
                            if (EL_PRITERO.UNIT_L == Unit_Ls.ft) selectedEquipment.EQ_TBL.EQ_NOZ_Y0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Y0 + (sender as TextBox).Text.ToFt() * 12;
                            else selectedEquipment.EQ_TBL.EQ_NOZ_Y0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Y0 + (sender as TextBox).Text.ToDouble();
                            (sender as TextBox).Foreground = colorBlack;
                            (sender as TextBox).ToolTip = "";
                        }
                        else
                        {
                            isbyUser = false;
                            (sender as TextBox).Text = selectedNozzle.NOZ_DY;
                            (sender as TextBox).Foreground = colorBlack;
                            (sender as TextBox).ToolTip = "";
                            isbyUser = true;
                        }
                    }
                    else
                    {
                        // For the remaining types, Yes moves the vessel centre elevation and No
                        // keeps the elevation and changes H instead.
                        confirmMessage = "Do you want to relocate anchor by vessle center elevation according to this change?";
                        confirmMessage += "\nClick 'Yes' if you want to change vessel center elelvation.";
                        confirmMessage += "\nClick 'No' if you want to change 'H' value.";
                        MessageBoxResult result = MessageBox.Show(confirmMessage, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            if (EL_PRITERO.UNIT_L == Unit_Ls.ft) selectedEquipment.EQ_TBL.EQ_NOZ_Y0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Y0 + txtEQ_Geo4.Text.ToDouble() + txtDY.Text.ToFt() * 12;
                            else selectedEquipment.EQ_TBL.EQ_NOZ_Y0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Y0 + txtEQ_Geo4.Text.ToDouble() + txtDY.Text.ToDouble();
                            txtDY.Foreground = colorBlack;
                            txtDY.ToolTip = "";

                            Update_EQ_ANCHOR_ASSUMED(selectedEquipment);
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            // H is the Geo2 value minus the offset minus the nozzle Y0, for
                            // example in mm: 5000 − 1200 − 300 = 3500.
                            if (EL_PRITERO.UNIT_L == Unit_Ls.ft) selectedEquipment.EQ_TBL.EQ_H = txtEQ_Geo2.Text.ToFt() * 12 - txtDY.Text.ToFt() * 12 - selectedNozzle.NOZ_TBL.EQ_NOZ_Y0;
                            else selectedEquipment.EQ_TBL.EQ_H = txtEQ_Geo2.Text.ToDouble() - txtDY.Text.ToDouble() - selectedNozzle.NOZ_TBL.EQ_NOZ_Y0;
                            txtDY.Foreground = colorBlack;
                            txtDY.ToolTip = "";

                            // Both branches recompute the assumed anchor, because either the
                            // reference Y or H has changed.
                            Update_EQ_ANCHOR_ASSUMED(selectedEquipment);
                        }
                        else
                        {
                            isbyUser = false;
                            txtDY.Text = selectedNozzle.NOZ_DY;
                            txtDY.Foreground = colorBlack;
                            txtDY.ToolTip = "";
                            isbyUser = true;
                        }
                    }
                    // Focus moves on to DZ with its text selected, which follows the same
                    // Enter-to-advance order as DX.
                    txtDZ.SelectionStart = 0;
                    txtDZ.SelectionLength = txtDZ.Text.Length;
                    txtDZ.Focus();

                    Check_Equipment_Status_Update_Apply_Enabled(true, txtDY.Name);
                }
            }
        }
        private void txtDZ_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Unlike DX and DY, the numeric test runs first and isbyUser is checked inside it,
            // which gives the same result.
            if (txtDZ.Text.IsNumeric2(EL_PRITERO.UNIT_L))
            {
                if (isbyUser == true)
                {
                    txtDZ.Foreground = colorBlue;
                    txtDZ.ToolTip = toolTip;
                    cmdEQApply.IsEnabled = false;
                }
            }
        }

        private void txtDZ_KeyUp(object sender, KeyEventArgs e)
        {
            Equipment? selectedEquipment = lstEquipment.SelectedItem as Equipment;
            Nozzle? selectedNozzle = lstNozzle.SelectedItem as Nozzle;

            if (e.Key == Key.Return)
            {
                if (txtDZ.Foreground == colorBlue && selectedEquipment != null)
                {
                    string confirmMessage = "";
                    switch (selectedEquipment.EQ_TBL.EQ_TYPE_NO)
                    {
                        case 21:
                            confirmMessage = "Do you want to relocate support according to this change?";
                            break;
                        case 22:
                            confirmMessage = "Do you want to relocate centre according to this change?";
                            break;
                        default:
                            confirmMessage = "Do you want to relocate anchor according to this change?";
                            break;
                    }
                    MessageBoxResult result = MessageBox.Show(confirmMessage, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Same rule as DX: equipment Z0 is the nozzle Z0 plus the offset, scaled
                        // by 12 from the ToFt result in feet mode.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft) selectedEquipment.EQ_TBL.EQ_NOZ_Z0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Z0 + txtDZ.Text.ToFt() * 12;
                        else selectedEquipment.EQ_TBL.EQ_NOZ_Z0 = selectedNozzle.NOZ_TBL.EQ_NOZ_Z0 + txtDZ.Text.ToDouble();
                        txtDZ.Foreground = colorBlack;
                        txtDZ.ToolTip = "";

                        // The anchor is recomputed only for vertical vessels and for horizontal
                        // vessels whose axis is X, which mirrors the Z-axis case in DX.
                        if (selectedEquipment.EQ_Type == EQ_TYPES.V_Vessel || (selectedEquipment.EQ_Type == EQ_TYPES.H_Vessel && selectedEquipment.EQ_Dir_XYZ == "X"))
                        {
                            Update_EQ_ANCHOR_ASSUMED(selectedEquipment);
                        }
                    }
                    else
                    {
                        isbyUser = false;
                        txtDZ.Text = selectedNozzle.NOZ_DZ;
                        txtDZ.Foreground = colorBlack;
                        txtDZ.ToolTip = "";
                        isbyUser = true;
                    }
                    Check_Equipment_Status_Update_Apply_Enabled(true, txtDZ.Name);
                }
            }
        }

        private void cmdEQApply_Click(object sender, RoutedEventArgs e)
        {
            List<int> del_EL_IDs = [];
            Equipment? equipment = lstEquipment.SelectedItem as Equipment;
            if (equipment == null) return;
            // Removes the equipment's current elements and collects their IDs in del_EL_IDs, then
            // builds new elements from the edited tables before node numbers are reassigned.
            equipment.Delete_Equipments_Element(ref del_EL_IDs);
            equipment.Create_Equipments_Element();
            string error = "";
            sGen_3D.Segments_NewNodeNumbers(ref error);
            // A renumbering error is shown and Apply stops before the file is written or the 3D
            // view is changed.
            if (error != "")
            {
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Hand); ;
                return;
            }

            // Writes the equipment's text file under the job number, then refills the node-name
            // table from the renumbered segments.
            equipment.Text_File_Write_Equipment(sGen_3D.JOBNO);
            sGen_3D.TableFill_CII_NODENAME(sGen_3D.SOURCE_VER, sGen_3D.C2_TARGET_VER);

            // Each deleted element's 3D visual is taken out of the viewport first, because EL_3Ds
            // is needed to find those visuals before its entries are removed.
            foreach (EL_3D el in sGen_3D.EL_3Ds.Where(r => del_EL_IDs.Contains(r.EL_ID)))
            {
                frmSGenPlot.MainViewPort.Children.Remove(el.V3D);
            }
            sGen_3D.EL_3Ds.RemoveAll(r => del_EL_IDs.Contains(r.EL_ID));

            // The new reference-file ID is one more than the largest existing FILE_ID; Max needs
            // at least one row in REF_FILES_TBLs.
            int fileId = sGen_3D.REF_FILES_TBLs.Max(r => r.FILE_ID) + 1;
            sGen_3D.REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = fileId, FILE_PATH = equipment.FILE_PATH, FILE_MODIFIED = DateTime.Now });
            // Adds the plot segment, creates 3D elements tagged with the new file ID, and shows
            // them, in that order.
            equipment.Add_Plot_Segment_For_Equipment();
            sGen_3D.Create_Elements3D_For_Equipment(equipment, fileId);
            frmSGenPlot.Show_Elements_For_Equipment(equipment);

            // Supports are reset against the plot window and the lists refreshed after the new
            // elements exist.
            sGen_3D.ResetSupport(frmSGenPlot);
            Lists_Update();


            // Marks the equipment as applied and unchanged, and disables Apply until the next edit
            // re-enables it.
            equipment.IsOnceAdded = true;
            equipment.IsDataChanged = false;
            lstEquipment.Items.Refresh();
            cmdEQApply.IsEnabled = false;
            frmSGenPlot.Show_Nodes(frmSGenPlot.chkViewNode.IsChecked.Value);
        }


        private void cmdEqRemove_Click(object sender, RoutedEventArgs e)
        {
            Equipment? equipment = lstEquipment.SelectedItem as Equipment;
            if (equipment == null) return;
            List<int> del_EL_IDs = [];
            // Elements are deleted and nodes renumbered before any table is touched; on a
            // renumbering error the equipment, its nozzles and its table rows stay in place.
            equipment.Delete_Equipments_Element(ref del_EL_IDs);
            string error = "";
            sGen_3D.Segments_NewNodeNumbers(ref error);
            if (error != "")
            {
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Hand); ;
                return;
            }

            // Equipment table rows are matched by equipment name and segments by the equipment's
            // SEGM_ID.
            sGen_3D.REF_EQ_TBLs.RemoveAll(r => r.EQ_NAME == equipment.EQ_NAME);
            sGen_3D.Segments.RemoveAll(r => r.SEGM_ID == equipment.SEGM_ID);
            // Visuals are removed from the viewport before their EL_3Ds entries, for the same
            // reason as in Apply.
            foreach (EL_3D el in sGen_3D.EL_3Ds.Where(r => del_EL_IDs.Contains(r.EL_ID)))
            {
                frmSGenPlot.MainViewPort.Children.Remove(el.V3D);
            }
            sGen_3D.EL_3Ds.RemoveAll(r => del_EL_IDs.Contains(r.EL_ID));

            sGen_3D.ResetSupport(frmSGenPlot);

            // Every nozzle whose NOZ_EQ_NAME matches is dropped before the equipment itself is
            // removed from the list.
            sGen_3D.Nozzles.RemoveAll(r => r.NOZ_EQ_NAME == equipment.EQ_NAME);
            sGen_3D.Segments.RemoveAll(r => r.SEGM_ID == equipment.SEGM_ID);
            sGen_3D.Equipments.Remove(equipment);
            lstEquipment.Items.Refresh();
            lstNozzle.Items.Refresh();

            // Restraint, hanger and node-name tables are refilled without the removed equipment;
            // hgrno starts at zero and is passed by reference to the hanger fill.
            sGen_3D.TableFill_CII_RESTRANT(sGen_3D.SOURCE_VER, sGen_3D.C2_TARGET_VER);
            int hgrno = 0;
            sGen_3D.TableFill_CII_HGRDATA(sGen_3D.SOURCE_VER, ref hgrno);
            sGen_3D.TableFill_CII_NODENAME(sGen_3D.SOURCE_VER, sGen_3D.C2_TARGET_VER);

            error = "";
            // Nodes are renumbered a second time after the tables are refilled, and an error here
            // stops before the lists are updated.
            sGen_3D.Segments_NewNodeNumbers(ref error);
            if (error != "")
            {
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Lists_Update();
            // When no equipment remains, every input is cleared and disabled with isbyUser false,
            // so the TextChanged handlers do not mark the emptied boxes blue.
            if (lstEquipment.Items.Count == 0)
            {
                isbyUser = false;
                lstNozzle.ItemsSource = null;
                cmdEqRemove.IsEnabled = false;

                cmbEQ_TYPE.IsEnabled = false;
                cmbEQ_TYPE.SelectedIndex = -1;
                cmbEQ_DIR.IsEnabled = false;
                cmbEQ_DIR.SelectedIndex = -1;
                cmbEQ_LINENO.IsEnabled = false;
                cmbEQ_LINENO.SelectedIndex = -1;

                txtEQ_OD.IsEnabled = false;
                txtEQ_OD.Text = "";
                txtEQ_THK.IsEnabled = false;
                txtEQ_THK.Text = "";
                txtEQ_Geo1.IsEnabled = false;
                txtEQ_Geo1.Text = "";
                txtEQ_Geo2.IsEnabled = false;
                txtEQ_Geo2.Text = "";
                txtEQ_Geo3.IsEnabled = false;
                txtEQ_Geo3.Text = "";
                txtEQ_Geo4.IsEnabled = false;
                txtEQ_Geo4.Text = "";
                txtEQ_Geo5.IsEnabled = false;
                txtEQ_Geo5.Text = "";
                optAtFlange.IsEnabled = false;
                optAtWelding.IsEnabled = false;
                txtEQ_NOZ_L.IsEnabled = false;
                txtEQ_NOZ_L.Text = "";
                txtEQ_NOZ_OD.IsEnabled = false;
                txtEQ_NOZ_OD.Text = "";
                txtEQ_NOZ_THK.IsEnabled = false;
                txtEQ_NOZ_THK.Text = "";
                txtEQ_OD2.IsEnabled = false;
                txtEQ_OD2.Text = "";
                txtEQ_THK2.IsEnabled = false;
                txtEQ_THK2.Text = "";
                txtDX.IsEnabled = false;
                txtDX.Text = "";
                txtDY.IsEnabled = false;
                txtDY.Text = "";
                txtDZ.IsEnabled = false;
                txtDZ.Text = "";
                isbyUser = true;
            }
            else
            {
                // When equipment remains, the first item is selected so the panel shows a valid
                // entry.
                lstEquipment.SelectedIndex = 0;
            }

            // Node labels are redrawn to match the view's node checkbox after the removal.
            frmSGenPlot.Show_Nodes(frmSGenPlot.chkViewNode.IsChecked.Value);
        }

        /// <summary>
        /// Although this runs when the flange option is checked, the shell-junction value comes
        /// from the welding option's state.
        /// </summary>
        private void optAtFlange_Checked(object sender, RoutedEventArgs e)
        {
            Equipment? equipment = lstEquipment.SelectedItem as Equipment;
            if (equipment == null) return;

            if (optAtWelding.IsChecked == true)
            {
                // Every equipment table row with this equipment's name gets the same junction
                // flag: true when welding is checked and false otherwise.
                foreach (REF_EQ_TBL r in sGen_3D.REF_EQ_TBLs.Where(r => r.EQ_NAME == equipment.EQ_NAME))
                {
                    r.EQ_NOZ_SHELL_JUNCTION = true;
                }
            }
            else
            {
                foreach (REF_EQ_TBL r in sGen_3D.REF_EQ_TBLs.Where(r => r.EQ_NAME == equipment.EQ_NAME))
                {
                    r.EQ_NOZ_SHELL_JUNCTION = false;
                }
            }


            // The equipment is marked as changed so the status check can enable Apply.
            equipment.IsDataChanged = true;
            Check_Equipment_Status_Update_Apply_Enabled(true, optAtFlange.Name);
        }
    }
}

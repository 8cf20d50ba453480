/*
 * Handles the special-sort button and the equipment list of the main window. The sort handler
 * takes the selected segments and drops vent/drain segments from the list selection. It then opens
 * a sort dialog and, on confirmation, reorders vent/dummy segments, renumbers nodes, and refreshes
 * the lists and plot elbows. Adding equipment resets the editor controls and then selects the new
 * item, which runs the selection handler. That handler fills the editor from the equipment table
 * in the current length unit and marks assumed anchors. The isbyUser flag is false while these
 * fields are set from code and true again at the end.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ThreadState = System.Threading.ThreadState;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        #region Events
        // Special Sort Button
        private void cmdSpecialSort_Click(object sender, RoutedEventArgs e)
        {
            // IDs are gathered from each segment's IsSelected flag, not from the list box's
            // SelectedItems.
            var Selected_Segments = sGen_3D.Segments.Where(r => r.IsSelected).Select(r => r.SEGM_ID).ToList();

            // SEGM_TYPE 2 is the vent/drain kind named in the message; any such selected segment
            // brings up the notice and is removed from the list box selection.
            if (sGen_3D.Segments.Where(r => r.IsSelected && r.SEGM_TYPE == 2).Count() > 0)
            {
                MessageBox.Show("Vent/Drain segment cannot be manuallyed sorted.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                foreach (Segment segment in sGen_3D.Segments.Where(r => r.IsSelected && r.SEGM_TYPE == 2))
                {
                    lstSEGM.SelectedItems.Remove(segment);
                }
            }
            // The dialog receives the model, the selected IDs and the plot window, and reports its
            // outcome through IsYes.
            var Frm = new FrmSpecialSort(sGen_3D) { SEGM_IDs = Selected_Segments, frmSGenPLOT = frmSGenPlot };
            Frm.ShowDialog();
            if (Frm.IsYes)
            {
                // Vent/dummy segments are reordered before renumbering, so the new node numbers
                // follow the final order.
                Segment.ReOrder_Vent_Dummy(sGen_3D);

                String strOUT = "";
                // Errors come back in strOUT by reference; a non-empty string means renumbering
                // reported a problem, and the lists and plot are then left as they were.
                sGen_3D.Segments_NewNodeNumbers(ref strOUT);
                if (strOUT != "") MessageBox.Show(strOUT, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                else
                {
                    Lists_Update();
                    // The elbow elements are recalculated after the lists, because the new order
                    // can change the direction at each elbow.
                    frmSGenPlot.UpdateElbowElementsPerNewDirection();
                }
            }
        }


        // Equipment
        private void cmdEqAddNew_Click(object sender, RoutedEventArgs e)
        {
            // The list is bound to the model's equipment collection so that Items.Refresh below
            // shows the item the dialog added.
            lstEquipment.ItemsSource = sGen_3D.Equipments;
            var Frm = new FrmEquipment_Add(sGen_3D);
            Frm.ShowDialog();

            if (Frm.IsYes)
            {
                // Clearing the selection first makes the assignment at the end a real change, so
                // WPF raises SelectionChanged for the new item.
                lstEquipment.SelectedItem = null;
                lstEquipment.Items.Refresh();
                cmbEQ_MATCODE.ItemsSource = null;
                // With OUTPUTFILE "4", only materials whose MATL_ID_AP is not "NS" are offered,
                // ordered by MATL_ID_AP; otherwise every material is offered, ordered by MATL_ID.
                if (sGen_3D.OUTPUTFILE == "4")
                    cmbEQ_MATCODE.ItemsSource = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID_AP != "NS").OrderBy(r => r.MATL_ID_AP);
                else
                    cmbEQ_MATCODE.ItemsSource = LIB_MATL_TBL.DB_MATL_TBLs.OrderBy(r => r.MATL_ID);

                // Type, direction, line number and all geometry fields are emptied and disabled,
                // so nothing from the previous equipment remains visible.
                cmbEQ_TYPE.SelectedIndex = -1;
                cmbEQ_TYPE.IsEnabled = false;

                cmbEQ_DIR.SelectedIndex = -1;
                cmbEQ_DIR.IsEnabled = false;

                cmbEQ_LINENO.SelectedIndex = -1;
                cmbEQ_LINENO.IsEnabled = false;

                txtEQ_OD.Text = ""; txtEQ_OD.IsEnabled = false;
                txtEQ_THK.Text = ""; txtEQ_THK.IsEnabled = false;
                txtEQ_Geo1.Text = ""; txtEQ_Geo1.IsEnabled = false;
                txtEQ_Geo2.Text = ""; txtEQ_Geo2.IsEnabled = false;
                txtEQ_Geo3.Text = ""; txtEQ_Geo3.IsEnabled = false;
                txtEQ_Geo4.Text = ""; txtEQ_Geo4.IsEnabled = false;
                txtEQ_Geo5.Text = ""; txtEQ_Geo5.IsEnabled = false;

                optAtFlange.IsChecked = false;
                optAtFlange.IsEnabled = false;
                // The welding-point option is the default after adding; the selection handler then
                // sets it from the equipment's junction flag.
                optAtWelding.IsChecked = true;
                optAtWelding.IsEnabled = false;

                // First expects the dialog's EQ_NAME to match an equipment in the collection and
                // throws if none does; selecting it runs lstEquipment_SelectionChanged with the
                // list as sender.
                lstEquipment.SelectedItem = sGen_3D.Equipments.Where(r => r.EQ_NAME == Frm.EQ_NAME).First();
            }
        }

        private void lstEquipment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An index below zero occurs when the selection is cleared, as the add handler does;
            // the editor is then left untouched.
            if (lstEquipment.SelectedIndex < 0) return;
            isbyUser = false;

            var Selected = lstEquipment.SelectedItem as Equipment;

            // The first digit of the table's type number becomes the combo index, e.g. EQ_TYPE_NO
            // 12 gives "1" and index 1, while 5 gives index 5.
            cmbEQ_TYPE.SelectedIndex = Selected.EQ_TBL.EQ_TYPE_NO.ToString().Left(1).ToInt32();
            // A null sender marks a call from code; the type-change handler is then called
            // explicitly as well.
            if (sender == null) cmbEQ_TYPE_SelectionChanged(null, null);

            if (Selected.EQ_TBL.EQ_NOZ_SHELL_JUNCTION)
                optAtWelding.IsChecked = true;
            else
                optAtFlange.IsChecked = true;

            txtEQ_THK.Text = Selected.EQ_TBL.EQ_THK.ToString();

            // Both offsets stay 0 when NorthDir is neither "-X" nor "-Z"; the error message is
            // shown but the fields are still filled.
            var Def_dX = 0d; var Def_dY = 0d;
            // The elevation is rounded to a whole number by formatting and parsing it back, e.g.
            // 1234.6 becomes "1235" and then 1235.
            var Y = Selected.EQ_TBL.EQ_NOZ_Y0.ToString("0").ToDouble();

            switch (sGen_3D.NorthDir)
            {
                // The horizontal offsets are the negated table coordinates, swapped for "-X": Z0 =
                // 500 and X0 = -200 give dX = -500 and dY = 200, while "-Z" keeps the X/Z order.
                case "-X":
                    Def_dX = Selected.EQ_TBL.EQ_NOZ_Z0 * -1;
                    Def_dY = Selected.EQ_TBL.EQ_NOZ_X0 * -1;
                    break;
                case "-Z":
                    Def_dX = Selected.EQ_TBL.EQ_NOZ_X0 * -1;
                    Def_dY = Selected.EQ_TBL.EQ_NOZ_Z0 * -1;
                    break;
                default:
                    MessageBox.Show("There occured unexpected error in lstEquipment.Click", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
            }

            // All three types fill Geo1 to Geo3; the vertical vessel also sets OD, the horizontal
            // vessel also sets OD, height and length, and the pump leaves OD unchanged.
            switch (Selected.EQ_Type)
            {
                case EQ_TYPES.V_Vessel:
                    switch (EL_PRITERO.UNIT_L)
                    {
                        // Millimetres, and any unit not listed, show whole numbers; inches go
                        // through ShowFtInch with 2.
                        case Unit_Ls.mm:
                        default:
                            txtEQ_OD.Text = Selected.EQ_TBL.EQ_OD.ToString();
                            txtEQ_Geo1.Text = Def_dX.ToString("0");
                            txtEQ_Geo2.Text = Def_dY.ToString("0");
                            txtEQ_Geo3.Text = Y.ToString("0");
                            break;
                        case Unit_Ls.inch:
                            txtEQ_OD.Text = MyFunctions.ShowFtInch(Selected.EQ_TBL.EQ_OD, 2);
                            txtEQ_Geo1.Text = MyFunctions.ShowFtInch(Def_dX, 2);
                            txtEQ_Geo2.Text = MyFunctions.ShowFtInch(Def_dY, 2);
                            txtEQ_Geo3.Text = MyFunctions.ShowFtInch(Y, 2);
                            break;
                    }

                    // Assumed anchor coordinates are prefixed "(Assumed) " and shown in red;
                    // otherwise the colour goes back to black and the tooltips are cleared.
                    if (Selected.IsAnchorAssumed)
                    {
                        txtEQ_Geo1.Text = "(Assumed) " + txtEQ_Geo1.Text;
                        txtEQ_Geo2.Text = "(Assumed) " + txtEQ_Geo2.Text;
                        txtEQ_Geo3.Text = "(Assumed) " + txtEQ_Geo3.Text;
                        txtEQ_Geo1.Foreground = colorRed;
                        txtEQ_Geo2.Foreground = colorRed;
                        txtEQ_Geo3.Foreground = colorRed;
                    }
                    else
                    {
                        txtEQ_Geo1.Foreground = colorBlack; txtEQ_Geo1.ToolTip = "";
                        txtEQ_Geo2.Foreground = colorBlack; txtEQ_Geo2.ToolTip = "";
                        txtEQ_Geo3.Foreground = colorBlack; txtEQ_Geo3.ToolTip = "";
                    }
                    break;
                case EQ_TYPES.H_Vessel:
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.mm:
                        default:
                            // Type numbers 10 and 11 put dY first and dX third, and 12 and 13
                            // reverse that, with the elevation always second; any other number
                            // leaves Geo1 to Geo3 as they were.
                            switch (Selected.EQ_TBL.EQ_TYPE_NO)
                            {
                                case 10:
                                case 11:
                                    txtEQ_Geo1.Text = Def_dY.ToString("0");
                                    txtEQ_Geo2.Text = Y.ToString("0");
                                    txtEQ_Geo3.Text = Def_dX.ToString("0");
                                    break;
                                case 12:
                                case 13:
                                    txtEQ_Geo1.Text = Def_dX.ToString("0");
                                    txtEQ_Geo2.Text = Y.ToString("0");
                                    txtEQ_Geo3.Text = Def_dY.ToString("0");
                                    break;
                            }
                            txtEQ_OD.Text = Selected.EQ_TBL.EQ_OD.ToString("0");
                            txtEQ_Geo4.Text = Selected.EQ_TBL.EQ_H.ToString("0");
                            txtEQ_Geo5.Text = Selected.EQ_TBL.EQ_L.ToString("0");
                            break;
                        case Unit_Ls.inch:
                            switch (Selected.EQ_TBL.EQ_TYPE_NO)
                            {
                                case 10:
                                case 11:
                                    txtEQ_Geo1.Text = MyFunctions.ShowFtInch(Def_dY, 2);
                                    txtEQ_Geo2.Text = MyFunctions.ShowFtInch(Y, 2);
                                    txtEQ_Geo3.Text = MyFunctions.ShowFtInch(Def_dX, 2);
                                    break;
                                case 12:
                                case 13:
                                    txtEQ_Geo1.Text = MyFunctions.ShowFtInch(Def_dX, 2);
                                    txtEQ_Geo2.Text = MyFunctions.ShowFtInch(Y, 2);
                                    txtEQ_Geo3.Text = MyFunctions.ShowFtInch(Def_dY, 2);
                                    break;
                            }
                            txtEQ_OD.Text = MyFunctions.ShowFtInch(Selected.EQ_TBL.EQ_OD, 2);
                            txtEQ_Geo4.Text = MyFunctions.ShowFtInch(Selected.EQ_TBL.EQ_H, 2);
                            txtEQ_Geo5.Text = MyFunctions.ShowFtInch(Selected.EQ_TBL.EQ_L, 2);
                            break;
                    }

                    // This is the same assumed-anchor marking as for vertical vessels, applied to
                    // the horizontal layout.
                    if (Selected.IsAnchorAssumed)
                    {
                        txtEQ_Geo1.Text = "(Assumed) " + txtEQ_Geo1.Text;
                        txtEQ_Geo2.Text = "(Assumed) " + txtEQ_Geo2.Text;
                        txtEQ_Geo3.Text = "(Assumed) " + txtEQ_Geo3.Text;
                        txtEQ_Geo1.Foreground = colorRed;
                        txtEQ_Geo2.Foreground = colorRed;
                        txtEQ_Geo3.Foreground = colorRed;
                    }
                    else
                    {
                        txtEQ_Geo1.Foreground = colorBlack; txtEQ_Geo1.ToolTip = "";
                        txtEQ_Geo2.Foreground = colorBlack; txtEQ_Geo2.ToolTip = "";
                        txtEQ_Geo3.Foreground = colorBlack; txtEQ_Geo3.ToolTip = "";
                    }
                    break;
                case EQ_TYPES.Pump:
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.mm:
                        default:
                            txtEQ_Geo1.Text = Def_dX.ToString("0");
                            txtEQ_Geo2.Text = Def_dY.ToString("0");
                            txtEQ_Geo3.Text = Y.ToString("0");
                            break;
                        case Unit_Ls.inch:
                            txtEQ_Geo1.Text = MyFunctions.ShowFtInch(Def_dX, 2);
                            txtEQ_Geo2.Text = MyFunctions.ShowFtInch(Def_dY, 2);
                            txtEQ_Geo3.Text = MyFunctions.ShowFtInch(Y, 2);
                            break;
                    }

                    // This is the same assumed-anchor marking, applied to the pump fields.
                    if (Selected.IsAnchorAssumed)
                    {
                        txtEQ_Geo1.Text = "(Assumed) " + txtEQ_Geo1.Text;
                        txtEQ_Geo2.Text = "(Assumed) " + txtEQ_Geo2.Text;
                        txtEQ_Geo3.Text = "(Assumed) " + txtEQ_Geo3.Text;
                        txtEQ_Geo1.Foreground = colorRed;
                        txtEQ_Geo2.Foreground = colorRed;
                        txtEQ_Geo3.Foreground = colorRed;
                    }
                    else
                    {
                        txtEQ_Geo1.Foreground = colorBlack; txtEQ_Geo1.ToolTip = "";
                        txtEQ_Geo2.Foreground = colorBlack; txtEQ_Geo2.ToolTip = "";
                        txtEQ_Geo3.Foreground = colorBlack; txtEQ_Geo3.ToolTip = "";
                    }
                    break;
            }

            // The material is matched by MATL_ID even when the combo is ordered by MATL_ID_AP;
            // with no match, the first item in the combo is selected.
            var nEQ_MATCODE = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID == Selected.EQ_TBL.EQ_MATCODE).FirstOrDefault();
            if (nEQ_MATCODE != null)
            {
                cmbEQ_MATCODE.SelectedItem = nEQ_MATCODE;
            }
            else
            {
                cmbEQ_MATCODE.SelectedIndex = 0;
            }
            // Nulling ItemsSource before assigning the new query makes the combo rebind to the
            // current nozzles.
            cmbEQ_LINENO.ItemsSource = null;
            // Only line numbers of nozzles belonging to this equipment are offered, in ascending
            // order.
            cmbEQ_LINENO.ItemsSource = sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == Selected.EQ_NAME)
                .OrderBy(r => r.NOZ_LINENO).Select(r => r.NOZ_LINENO);
            cmbEQ_LINENO.SelectedItem = Selected.EQ_TBL.EQ_NOZ_LINENO;

            lstNozzle.ItemsSource = null;
            lstNozzle.ItemsSource = sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == Selected.EQ_NAME)
                .OrderBy(r => r.NOZ_DESC);
            // The first nozzle, ordered by description, is selected whenever the equipment has
            // any.
            if (lstNozzle.Items.Count > 0)
            {
                lstNozzle.SelectedIndex = 0;
            }
            // The status and Apply button update runs only for event-driven calls, with false and
            // this list's name.
            if (sender != null) Check_Equipment_Status_Update_Apply_Enabled(false, lstEquipment.Name);
            isbyUser = true;
        }
        #endregion Events
    }
}

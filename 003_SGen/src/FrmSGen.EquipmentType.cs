/*
 * Drives the equipment panel of the main form. The type combo and the direction combo together
 * encode a two-digit type number stored on the selected equipment. A change rewrites that number,
 * marks the anchor as assumed and hands over to lstEquipment_SelectionChanged; a call without a
 * sender lays out labels, fields, nozzle columns and the picture for the stored number. Text boxes
 * are edited in two steps: a valid entry turns blue, and Return commits it to the equipment, and
 * optionally to its nozzles, turns it black and re-checks Apply. The anchor stays assumed until
 * every coordinate field for the type is black. Once it is confirmed, the nozzle reference points
 * and lengths are refreshed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using RalleTro;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Windows.Shell;
using RalleTro.Extensions;
using System.Xml.Linq;
using System.Windows.Threading;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        #region Private Events Section
        /// <summary>
        /// Settles the stored type number first, then enables every edit field, then shows, hides
        /// and relabels fields by combo index. It ends by selecting the direction entry or setting
        /// the vertical-vessel picture.
        /// </summary>
        private void cmbEQ_TYPE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared combo (index -1) leaves the form unchanged.
            if (cmbEQ_TYPE.SelectedIndex < 0) return;
            Equipment selected_eq = lstEquipment.SelectedItem as Equipment;
            // The old number is read before any change. Selecting the same type again falls
            // through to the layout below and keeps the stored direction digit.
            int eQ_TYPE_NO_Old = selected_eq.EQ_TBL.EQ_TYPE_NO;
            int eQ_TYPE_NO_New = -1;
            // A null sender means the call came from the list-selection handler, so the stored
            // type is kept and only the layout is rebuilt.
            if (sender == null) eQ_TYPE_NO_New = selected_eq.EQ_TBL.EQ_TYPE_NO;
            else
            {
                // The type number is the combo index followed by a zero, e.g. index 2 gives 20;
                // only the vertical vessel at index 0 stays 0, since "00" would also parse to 0.
                if (cmbEQ_TYPE.SelectedIndex == 0) eQ_TYPE_NO_New = 0;
                else eQ_TYPE_NO_New = (cmbEQ_TYPE.SelectedIndex.ToString() + "0").ToInt32();

                // A new type resets the direction digit to 0 and marks the anchor as assumed; the
                // list handler is then re-run to rebuild the whole form, so this pass stops here.
                if (eQ_TYPE_NO_New != eQ_TYPE_NO_Old)
                {
                    selected_eq.EQ_TBL.EQ_TYPE_NO = eQ_TYPE_NO_New;
                    selected_eq.EQ_TBL.EQ_ANCHOR_ASSUMED = true;
                    selected_eq.IsDataChanged = true;
                    // Apply stays disabled until the rebuilt form re-evaluates the equipment
                    // status.
                    cmdEQApply.IsEnabled = false;
                    lstEquipment.Items.Refresh();
                    lstEquipment_SelectionChanged(null, null);
                    return;
                }
            }
            // Every field is enabled here; the cases below mostly change only visibility. The pump
            // case is the exception: it disables the second diameter and thickness boxes.
            cmdEqRemove.IsEnabled = true;
            cmbEQ_TYPE.IsEnabled = true;
            cmbEQ_DIR.IsEnabled = true;
            cmbEQ_LINENO.IsEnabled = true;
            txtEQ_OD.IsEnabled = true;
            txtEQ_THK.IsEnabled = true;
            txtEQ_Geo1.IsEnabled = true;
            txtEQ_Geo2.IsEnabled = true;
            txtEQ_Geo3.IsEnabled = true;
            txtEQ_Geo4.IsEnabled = true;
            txtEQ_Geo5.IsEnabled = true;
            optAtFlange.IsEnabled = true;
            optAtWelding.IsEnabled = true;
            txtEQ_NOZ_L.IsEnabled = true;
            txtEQ_NOZ_OD.IsEnabled = true;
            txtEQ_NOZ_THK.IsEnabled = true;
            txtDX.IsEnabled = true;
            txtDY.IsEnabled = true;
            txtDZ.IsEnabled = true;
            switch (cmbEQ_TYPE.SelectedIndex)
            {
                // Vertical vessel: nozzle columns 2, 6 and 7 go back to automatic width (NaN).
                // Three coordinate fields are shown, the direction combo is hidden and the
                // nozzle-elbow option is shown.
                case 0:
                    (lstNozzle.View as GridView).Columns[2].Width = double.NaN;
                    (lstNozzle.View as GridView).Columns[6].Width = double.NaN;
                    (lstNozzle.View as GridView).Columns[7].Width = double.NaN;
                    txtEQ_OD.Visibility = Visibility.Visible;
                    lblEQ_OD.Visibility = Visibility.Visible;
                    txtEQ_THK.Visibility = Visibility.Visible;
                    lblEQ_THK.Visibility = Visibility.Visible;
                    txtEQ_Geo1.Visibility = Visibility.Visible;
                    lblEQ_Geo1.Visibility = Visibility.Visible;
                    txtEQ_Geo2.Visibility = Visibility.Visible;
                    lblEQ_Geo2.Visibility = Visibility.Visible;
                    txtEQ_Geo3.Visibility = Visibility.Visible;
                    lblEQ_Geo3.Visibility = Visibility.Visible;
                    txtEQ_Geo4.Visibility = Visibility.Hidden;
                    lblEQ_Geo4.Visibility = Visibility.Hidden;
                    txtEQ_Geo5.Visibility = Visibility.Hidden;
                    lblEQ_Geo5.Visibility = Visibility.Hidden;
                    fmVessel.Visibility = Visibility.Visible;
                    lblEQ_DIR.Visibility = Visibility.Hidden;
                    cmbEQ_DIR.Visibility = Visibility.Hidden;
                    chkEQ_NOZ_ELBOW.Visibility = Visibility.Visible;
                    fmAnchor.Header = "Anchor Location";
                    lblNote.Text = "Distance From Flange Face to Anchor";
                    fmAtFlange.Visibility = Visibility.Visible;

                    //00
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.ft:
                            lblEQ_Geo1.Text = "East Coord. (ft-in)";
                            lblEQ_Geo2.Text = "North Coord. (ft-in)";
                            lblEQ_Geo3.Text = "El. Coord. (ft-in)";
                            lblEQ_OD.Text = "Vessel OD (ft-in)";
                            lblEQ_THK.Text = "Vessel Thickness (in)";
                            break;
                        default:
                            lblEQ_Geo1.Text = "East Coord. (mm)";
                            lblEQ_Geo2.Text = "North Coord. (mm)";
                            lblEQ_Geo3.Text = "El. Coord. (mm)";
                            lblEQ_OD.Text = "Vessel OD (mm)";
                            lblEQ_THK.Text = "Vessel Thickness (mm)";
                            break;
                    }
                    lblEQ_NOZ_L.Visibility = Visibility.Visible;
                    txtEQ_NOZ_L.Visibility = Visibility.Visible;
                    lblEQ_OD2.Visibility = Visibility.Visible;
                    txtEQ_OD2.Visibility = Visibility.Visible;
                    lblEQ_THK2.Visibility = Visibility.Visible;
                    txtEQ_THK2.Visibility = Visibility.Visible;
                    txtEQ_OD2.IsEnabled = true;
                    txtEQ_THK2.IsEnabled = true;
                    break;
                // Horizontal vessel: all five geometry fields are shown, and Geo4 and Geo5 hold
                // the anchor distances. Geo1 to Geo3 keep their labels until
                // cmbEQ_DIR_SelectionChanged sets them for the chosen direction.
                case 1:
                    (lstNozzle.View as GridView).Columns[2].Width = double.NaN;
                    (lstNozzle.View as GridView).Columns[6].Width = double.NaN;
                    (lstNozzle.View as GridView).Columns[7].Width = double.NaN;
                    txtEQ_OD.Visibility = Visibility.Visible;
                    lblEQ_OD.Visibility = Visibility.Visible;
                    txtEQ_THK.Visibility = Visibility.Visible;
                    lblEQ_THK.Visibility = Visibility.Visible;
                    txtEQ_Geo1.Visibility = Visibility.Visible;
                    lblEQ_Geo1.Visibility = Visibility.Visible;
                    txtEQ_Geo2.Visibility = Visibility.Visible;
                    lblEQ_Geo2.Visibility = Visibility.Visible;
                    txtEQ_Geo3.Visibility = Visibility.Visible;
                    lblEQ_Geo3.Visibility = Visibility.Visible;
                    txtEQ_Geo4.Visibility = Visibility.Visible;
                    lblEQ_Geo4.Visibility = Visibility.Visible;
                    txtEQ_Geo5.Visibility = Visibility.Visible;
                    lblEQ_Geo5.Visibility = Visibility.Visible;
                    fmVessel.Visibility = Visibility.Visible;
                    lblEQ_DIR.Visibility = Visibility.Visible;
                    cmbEQ_DIR.Visibility = Visibility.Visible;
                    chkEQ_NOZ_ELBOW.Visibility = Visibility.Hidden;
                    fmAnchor.Header = "Anchor Location";
                    lblNote.Text = "Distance From Flange Face to Anchor";
                    fmAtFlange.Visibility = Visibility.Visible;

                    //10-13
                    lblEQ_DIR.Text = "Direction";
                    cmbEQ_DIR.IsEnabled = true;
                    // Refilling the list drops the current selection, so the direction is selected
                    // again from the stored type number at the end of this method.
                    cmbEQ_DIR.Items.Clear();
                    cmbEQ_DIR.Items.Add("East(Fixed)-West(Sliding)");
                    cmbEQ_DIR.Items.Add("West(Fixed)-East(Sliding)");
                    cmbEQ_DIR.Items.Add("North(Fixed)-South(Sliding)");
                    cmbEQ_DIR.Items.Add("South(Fixed)-North(Sliding)");
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.ft:
                            lblEQ_Geo4.Text = "Anchor-Center (H, ft-in)";
                            lblEQ_Geo5.Text = "Anchor-Sliding (L, ft-in)";
                            lblEQ_OD.Text = "Vessel OD (ft-in)";
                            lblEQ_THK.Text = "Vessel Thickness (in)";
                            break;
                        default:
                            lblEQ_Geo4.Text = "Anchor-Center (H, mm)";
                            lblEQ_Geo5.Text = "Anchor-Sliding (L, mm)";
                            lblEQ_OD.Text = "Vessel OD (mm)";
                            lblEQ_THK.Text = "Vessel Thickness (mm)";
                            break;
                    }
                    lblEQ_NOZ_L.Visibility = Visibility.Visible;
                    txtEQ_NOZ_L.Visibility = Visibility.Visible;
                    lblEQ_OD2.Visibility = Visibility.Visible;
                    txtEQ_OD2.Visibility = Visibility.Visible;
                    lblEQ_THK2.Visibility = Visibility.Visible;
                    txtEQ_THK2.Visibility = Visibility.Visible;
                    txtEQ_OD2.IsEnabled = true;
                    txtEQ_THK2.IsEnabled = true;
                    break;
                // Pump: nozzle columns 2, 6 and 7 shrink to zero width, and the thickness and
                // at-flange frames are hidden. The OD box is relabelled as pump weight, and its
                // visibility is left to the direction handler for each pump variant.
                case 2:
                    (lstNozzle.View as GridView).Columns[2].Width = 0;
                    (lstNozzle.View as GridView).Columns[6].Width = 0;
                    (lstNozzle.View as GridView).Columns[7].Width = 0;
                    txtEQ_THK.Visibility = Visibility.Hidden;
                    lblEQ_THK.Visibility = Visibility.Hidden;
                    txtEQ_Geo1.Visibility = Visibility.Visible;
                    lblEQ_Geo1.Visibility = Visibility.Visible;
                    txtEQ_Geo2.Visibility = Visibility.Visible;
                    lblEQ_Geo2.Visibility = Visibility.Visible;
                    txtEQ_Geo3.Visibility = Visibility.Visible;
                    lblEQ_Geo3.Visibility = Visibility.Visible;
                    txtEQ_Geo4.Visibility = Visibility.Hidden;
                    lblEQ_Geo4.Visibility = Visibility.Hidden;
                    txtEQ_Geo5.Visibility = Visibility.Hidden;
                    lblEQ_Geo5.Visibility = Visibility.Hidden;
                    fmVessel.Visibility = Visibility.Visible;
                    lblEQ_DIR.Visibility = Visibility.Visible;
                    cmbEQ_DIR.Visibility = Visibility.Visible;
                    chkEQ_NOZ_ELBOW.Visibility = Visibility.Hidden;
                    fmAtFlange.Visibility = Visibility.Hidden;

                    //20-22
                    lblEQ_DIR.Text = "Pump Type";
                    cmbEQ_DIR.IsEnabled = true;
                    cmbEQ_DIR.Items.Clear();
                    cmbEQ_DIR.Items.Add("Fixed");
                    cmbEQ_DIR.Items.Add("In-Line (w/ Support)");
                    cmbEQ_DIR.Items.Add("In-Line (w/o Support)");
                    switch (EL_PRITERO.UNIT_L)
                    {
                        case Unit_Ls.ft:
                            lblEQ_Geo1.Text = "East Coord. (ft-in)";
                            lblEQ_Geo2.Text = "North Coord. (ft-in)";
                            lblEQ_Geo3.Text = "El. Coord. (ft-in)";
                            lblEQ_OD.Text = "Pump Weight (lbs)";
                            break;
                        default:
                            lblEQ_Geo1.Text = "East Coord. (mm)";
                            lblEQ_Geo2.Text = "North Coord. (mm)";
                            lblEQ_Geo3.Text = "El. Coord. (mm)";
                            lblEQ_OD.Text = "Pump Weight (kg)";
                            break;
                    }
                    // Pumps have no nozzle length, outer diameter or thickness, so these fields
                    // are hidden and disabled.
                    lblEQ_NOZ_L.Visibility = Visibility.Hidden;
                    txtEQ_NOZ_L.Visibility = Visibility.Hidden;
                    lblEQ_OD2.Visibility = Visibility.Hidden;
                    txtEQ_OD2.Visibility = Visibility.Hidden;
                    lblEQ_THK2.Visibility = Visibility.Hidden;
                    txtEQ_THK2.Visibility = Visibility.Hidden;
                    txtEQ_OD2.IsEnabled = false;
                    txtEQ_THK2.IsEnabled = false;
                    break;
            }
            if (eQ_TYPE_NO_New != 0)
            {
                // The last digit of the type number is the direction or pump-type index, e.g. 12
                // gives 2, selecting "North(Fixed)-South(Sliding)"; the bound check guards against
                // a stale list from another type.
                int eQ_DIR = eQ_TYPE_NO_New.ToString().Right(1).ToInt32();
                if (eQ_DIR < cmbEQ_DIR.Items.Count) cmbEQ_DIR.SelectedIndex = eQ_DIR;
            }
            else
            {
                // A vertical vessel has no direction list, so its picture is set here; the other
                // types get theirs from the direction handler.
                imgEQ.Visibility = Visibility.Visible;
                imgEQ.Source = new BitmapImage(new Uri("images/Vertical Vessel.jpg", UriKind.Relative)); ;
            }
        }
        /// <summary>
        /// Finishes the layout for the chosen direction. It rebuilds the type number from both
        /// combos and writes back any change; otherwise it sets the coordinate labels, the pump
        /// anchor wording and the picture.
        /// </summary>
        private void cmbEQ_DIR_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int eQ_TYPE_NO = -1;
            // An empty selection, as left after the item list is refilled, is ignored.
            if (cmbEQ_DIR.SelectedIndex == -1) return;
            Equipment selected_eq = lstEquipment.SelectedItem as Equipment;
            if (selected_eq == null) return;
            // Index 0 gives type 0 with no direction digit, since the vertical vessel has no
            // direction list.
            if (cmbEQ_TYPE.SelectedIndex == 0) eQ_TYPE_NO = cmbEQ_TYPE.SelectedIndex;
            else
            {
                // Type and direction indexes are joined as digits, e.g. type 1 with direction 3
                // gives 13; this holds only while each list has fewer than ten entries.
                if (cmbEQ_DIR.SelectedIndex != -1) eQ_TYPE_NO = (cmbEQ_TYPE.SelectedIndex.ToString() + cmbEQ_DIR.SelectedIndex.ToString()).ToInt32();
            }
            if (eQ_TYPE_NO < 0) return;
            // A changed type or direction is written back, the anchor falls back to assumed, and
            // the form is rebuilt from the list handler, which re-enters this method with the
            // stored value.
            if (selected_eq.EQ_TBL.EQ_TYPE_NO != eQ_TYPE_NO)
            {
                selected_eq.EQ_TBL.EQ_TYPE_NO = eQ_TYPE_NO;
                selected_eq.EQ_TBL.EQ_ANCHOR_ASSUMED = true;
                selected_eq.IsDataChanged = true;
                lstEquipment_SelectionChanged(null, null);
                return;
            }

            // Labels change only for horizontal vessels and pumps; type 0 goes straight to the
            // picture.
            switch (eQ_TYPE_NO)
            {
                // Horizontal vessels running east-west (10, 11) take North as the first
                // coordinate, those running north-south (12, 13) take East; the centre elevation
                // always sits in the second field.
                case int num when (num == 10 || num == 11 || num == 12 || num == 13):
                    switch (EL_PRITERO.UNIT_L)
                    {
                        // In ft mode only the unit suffix differs; the order of the North, Center
                        // EL. and East fields is the same as in the mm branch.
                        case Unit_Ls.ft:
                            switch (eQ_TYPE_NO)
                            {
                                case 10:
                                case 11:
                                    lblEQ_Geo1.Text = "North Coord. (ft-in)";
                                    lblEQ_Geo2.Text = "Center EL. (ft-in)";
                                    lblEQ_Geo3.Text = "East Coord. (ft-in)";
                                    break;
                                case 12:
                                case 13:
                                    lblEQ_Geo1.Text = "East Coord. (ft-in)";
                                    lblEQ_Geo2.Text = "Center EL. (ft-in)";
                                    lblEQ_Geo3.Text = "North Coord. (ft-in)";
                                    break;
                            }
                            break;
                        default:
                            switch (eQ_TYPE_NO)
                            {
                                case 10:
                                case 11:
                                    lblEQ_Geo1.Text = "North Coord. (mm)";
                                    lblEQ_Geo2.Text = "Center EL. (mm)";
                                    lblEQ_Geo3.Text = "East Coord. (mm)";
                                    break;
                                case 12:
                                case 13:
                                    lblEQ_Geo1.Text = "East Coord. (mm)";
                                    lblEQ_Geo2.Text = "Center EL. (mm)";
                                    lblEQ_Geo3.Text = "North Coord. (mm)";
                                    break;
                            }
                            break;
                    }
                    break;
                // Pump 21 is placed by its support and 22 by its centre; only these two show the
                // weight field, while the fixed pump 20 hides it.
                case int num when (num == 20 || num == 21 || num == 22):
                    switch (eQ_TYPE_NO)
                    {
                        case 21:
                            fmAnchor.Header = "Support Location";
                            lblNote.Text = "Distance From Flange Face to Support";
                            break;
                        case 22:
                            fmAnchor.Header = "Centre Location";
                            lblNote.Text = "Distance From Flange Face to Centre";
                            break;
                        default:
                            fmAnchor.Header = "Anchor Location";
                            lblNote.Text = "Distance From Flange Face to Anchor";
                            break;
                    }
                    switch (eQ_TYPE_NO)
                    {
                        case 21:
                        case 22:
                            lblEQ_OD.Visibility = Visibility.Visible;
                            txtEQ_OD.Visibility = Visibility.Visible;
                            break;
                        default:
                            lblEQ_OD.Visibility = Visibility.Hidden;
                            txtEQ_OD.Visibility = Visibility.Hidden;
                            break;
                    }
                    break;
            }
            //Update_EquipmentImage
            imgEQ.Visibility = Visibility.Visible;
            switch (eQ_TYPE_NO)
            {
                case 0:
                    imgEQ.Source = new BitmapImage(new Uri("images/Vertical Vessel.jpg", UriKind.Relative));
                    break;
                case int num when (num == 10 || num == 11 || num == 12 || num == 13):
                    imgEQ.Source = new BitmapImage(new Uri("images/Horizontal Vessel.jpg", UriKind.Relative));
                    break;
                case 20:
                    imgEQ.Source = new BitmapImage(new Uri("images/Horizontal Pump.jpg", UriKind.Relative));
                    break;
                case 21:
                    imgEQ.Source = new BitmapImage(new Uri("images/Vertical Pump with Support.jpg", UriKind.Relative));
                    break;
                case 22:
                    imgEQ.Source = new BitmapImage(new Uri("images/Vertical Pump No Support.jpg", UriKind.Relative));
                    break;
            }
        }

        private void txtEQ_OD_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Blue text marks a numeric value typed by the user but not yet committed with Return;
            // isbyUser keeps text set by code from being flagged.
            if (txtEQ_OD.Text.IsNumeric() && isbyUser)
            {
                txtEQ_OD.Foreground = colorBlue;
                // The pending hint is the shared toolTip; the vessel commit path below resets it
                // to an empty string.
                txtEQ_OD.ToolTip = toolTip;
            }
        }
        private void txtEQ_OD_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return commits only a pending (blue) value; the same box holds the vessel diameter
            // for vessels and the pump weight for pumps.
            if (e.Key == Key.Return && txtEQ_OD.Foreground == colorBlue)
            {
                string msg = "";
                Equipment equipment = lstEquipment.SelectedItem as Equipment;
                // The combo index decides how the box is read: indexes 0 and 1 read a vessel
                // diameter, and 2 reads a pump weight.
                switch (cmbEQ_TYPE.SelectedIndex)
                {
                    case 0:
                    case 1:
                        msg = "Do you want to update vessel outdiameters for all nozzles?";
                        var result = System.Windows.MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        double dValue = 0;
                        // In ft-in mode the entry is read in feet and stored in inches, e.g. 2'-6"
                        // gives 2.5 x 12 = 30; the box is rewritten in ft-in form.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            dValue = txtEQ_OD.Text.ToFt() * 12;
                            txtEQ_OD.Text = (txtEQ_OD.Text.ToFt() * 12).ToShowFtInch(2);
                        }
                        else
                        {
                            dValue = txtEQ_OD.Text.ToDouble();
                        }
                        // The diameter is copied to the nozzles of this equipment only on Yes; the
                        // equipment itself always takes the new value.
                        if (result == MessageBoxResult.Yes)
                        {
                            // Only nozzles whose NOZ_EQ_NAME matches this equipment's name are
                            // changed; nozzles of other equipment keep their diameters.
                            foreach (Nozzle nozzle in sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME))
                            {
                                nozzle.NOZ_TBL.EQ_OD = dValue;
                            }
                        }
                        equipment.EQ_TBL.EQ_OD = dValue;
                        txtEQ_OD.Foreground = colorBlack;
                        txtEQ_OD.ToolTip = "";
                        // Once committed in black, the diameter can settle the anchor status and
                        // the nozzle lengths.
                        Update_EQ_ANCHOR_ASSUMED(lstEquipment.SelectedItem as Equipment);
                        // Committing the diameter comes before the anchor update, because that
                        // update checks for a black OD box before it recomputes nozzle lengths.
                        Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_OD.Name);
                        break;
                    case 2:
                        // A pump weight is stored as typed, in the unit the label shows, with no
                        // ft-in conversion and no anchor or nozzle update.
                        equipment.EQ_TBL.EQ_WGT = txtEQ_OD.Text.ToDouble();
                        Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_OD.Name);
                        break;
                }
                // After either branch, focus moves to the thickness box only when it is visible,
                // which is never the case for a pump.
                if (txtEQ_THK.Visibility == Visibility.Visible) txtEQ_THK.Focus();
            }
        }
        /// <summary>
        /// The anchor counts as confirmed only when every coordinate field for the type is
        /// committed (black); a horizontal vessel also needs its anchor-center and anchor-sliding
        /// distances.
        /// </summary>
        private void Update_EQ_ANCHOR_ASSUMED(Equipment equipment)
        {
            //Update_EQ_ANCHOR_ASSUMED
            bool bAssumed = true;
            // Every type other than the horizontal vessel, pumps included, falls to the
            // three-field default.
            switch (equipment.EQ_Type)
            {
                case EQ_TYPES.V_Vessel:
                    if ((txtEQ_Geo1.Foreground == colorBlack) &&
                    (txtEQ_Geo2.Foreground == colorBlack) &&
                    (txtEQ_Geo3.Foreground == colorBlack)) bAssumed = false;
                    break;
                case EQ_TYPES.H_Vessel:
                    if ((txtEQ_Geo1.Foreground == colorBlack) &&
                    (txtEQ_Geo2.Foreground == colorBlack) &&
                    (txtEQ_Geo3.Foreground == colorBlack) &&
                    (txtEQ_Geo4.Foreground == colorBlack) &&
                    (txtEQ_Geo5.Foreground == colorBlack)) bAssumed = false;
                    break;
                default:
                    if ((txtEQ_Geo1.Foreground == colorBlack) &&
                    (txtEQ_Geo2.Foreground == colorBlack) &&
                    (txtEQ_Geo3.Foreground == colorBlack)) bAssumed = false;
                    break;
            }
            // The flag is written in both directions, so a coordinate field that is blue again
            // brings the assumed state back.
            equipment.EQ_TBL.EQ_ANCHOR_ASSUMED = bAssumed;
            // A confirmed anchor copies the equipment reference coordinates into each nozzle's
            // third point; the axis along which a horizontal vessel runs keeps the nozzle's own
            // value.
            if (!bAssumed)
            {
                if (!bAssumed)
                {
                    foreach (Nozzle nozzle in sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME))
                    {
                        switch (equipment.EQ_Type)
                        {
                            case (EQ_TYPES.V_Vessel):
                            case (EQ_TYPES.Pump):
                                // Vertical vessels and pumps take X and Z from the equipment, and
                                // their Y3 is left unchanged.
                                nozzle.NOZ_TBL.EQ_NOZ_X3 = equipment.EQ_TBL.EQ_NOZ_X0;
                                nozzle.NOZ_TBL.EQ_NOZ_Z3 = equipment.EQ_TBL.EQ_NOZ_Z0;
                                break;
                            case (EQ_TYPES.H_Vessel):
                                // Directions other than "X" and "Z" leave the nozzle points
                                // unchanged.
                                switch (equipment.EQ_Dir_XYZ)
                                {
                                    case ("X"):
                                        // Running along X: X keeps the nozzle's own value, while Y
                                        // and Z come from the equipment.
                                        nozzle.NOZ_TBL.EQ_NOZ_X3 = nozzle.NOZ_TBL.EQ_NOZ_X0;
                                        nozzle.NOZ_TBL.EQ_NOZ_Y3 = equipment.EQ_TBL.EQ_NOZ_Y0;
                                        nozzle.NOZ_TBL.EQ_NOZ_Z3 = equipment.EQ_TBL.EQ_NOZ_Z0;
                                        break;
                                    case ("Z"):
                                        // Running along Z: Z keeps the nozzle's own value, while X
                                        // and Y come from the equipment.
                                        nozzle.NOZ_TBL.EQ_NOZ_X3 = equipment.EQ_TBL.EQ_NOZ_X0;
                                        nozzle.NOZ_TBL.EQ_NOZ_Y3 = equipment.EQ_TBL.EQ_NOZ_Y0;
                                        nozzle.NOZ_TBL.EQ_NOZ_Z3 = nozzle.NOZ_TBL.EQ_NOZ_Z0;
                                        break;
                                }
                                break;
                        }
                    }
                }
            }
            //EQ_NOZ_L without EQ_OD would be computed incorrectly, so update it right away.
            if ((equipment.EQ_Type == EQ_TYPES.V_Vessel || equipment.EQ_Type == EQ_TYPES.H_Vessel) &&
                (txtEQ_OD.Foreground == colorBlack && txtEQ_OD.Text.IsNumeric() && txtEQ_OD.Text.ToDouble() > 0))
            {
                var wasChange = equipment.Update_NOZ_L(sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).ToList());
            }
        }
        private void txtEQ_THK_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_THK.Text.IsNumeric() && isbyUser)
            {
                txtEQ_THK.Foreground = colorBlue;
                txtEQ_THK.ToolTip = toolTip;
            }
        }
        private void txtEQ_THK_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return && txtEQ_THK.Foreground == colorBlue)
            {
                // The thickness goes to the nozzles only on Yes; the equipment always takes it,
                // stored as typed with no unit conversion.
                string msg = "Do you want to update vessel thicknesses for all nozzles?";
                Equipment equipment = lstEquipment.SelectedItem as Equipment;
                var result = System.Windows.MessageBox.Show(msg, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    foreach (Nozzle nozzle in sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME))
                    {
                        nozzle.NOZ_TBL.EQ_THK = txtEQ_THK.Text.ToDouble();
                    }
                }
                equipment.EQ_TBL.EQ_THK = txtEQ_THK.Text.ToDouble();
                txtEQ_THK.Foreground = colorBlack;
                txtEQ_THK.ToolTip = "";
                // Thickness takes no part in the anchor check, so only the Apply state is
                // re-evaluated after this commit.
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_THK.Name);

                // Focus moves to the next visible field so values can be entered in order with
                // Return.
                if (txtEQ_Geo1.Visibility == Visibility.Visible) txtEQ_Geo1.Focus();
            }
        }
        private void txtEQ_Geo1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Coordinates go through the unit-aware check so ft-in entries also count as numeric.
            if (txtEQ_Geo1.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser)
            {
                txtEQ_Geo1.Foreground = colorBlue;
                txtEQ_Geo1.ToolTip = toolTip;
            }
        }
        private void txtEQ_Geo1_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering the field strips the "(Assumed)" tag so the user edits the bare value.
            if (txtEQ_Geo1.Text.InStr("(Assumed)") != 0)
            {
                // Removing the tag changes only the text; the stored coordinate stays as it was
                // until a Return commits a value.
                txtEQ_Geo1.Text = txtEQ_Geo1.Text.Replace("(Assumed)", "");
            }
        }
        #endregion
    }
}

/*
 * Edits the selected equipment's geometry and the selected nozzle's properties through text boxes
 * and a combo box on the form. Each text box works in two steps: its TextChanged handler turns the
 * text blue and sets a tooltip when the text is numeric and isbyUser is set, and its KeyUp handler
 * commits only when Return is pressed while the text is still blue. A commit converts the text
 * according to EL_PRITERO.UNIT_L and writes it into the equipment's EQ_TBL or the nozzle's
 * NOZ_TBL. Which field a geometry box fills depends on EQ_Type and, for plan coordinates, on
 * sGen_3D.NorthDir or the vessel direction. The commit then restores black text and calls
 * Check_Equipment_Status_Update_Apply_Enabled with the control's name; geometry boxes also rewrite
 * their text in display form with isbyUser cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Xaml;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {

        #region  Equipment 3D

        /// <summary>
        /// Commits the first geometry value. For V_Vessel and Pump, NorthDir "-X" stores it in
        /// nozzle Z0 and "-Z" stores it in X0, negated in both cases. Any other NorthDir shows an
        /// error and returns before the text is reset, so the box stays blue.
        /// </summary>
        private void txtEQ_Geo1_KeyUp(object sender, KeyEventArgs e)
        {
            // Blue text marks a pending edit set by the TextChanged handler, so pressing Return on
            // text the user has not changed does nothing.
            if ((e.Key == Key.Return) && (txtEQ_Geo1.Foreground == colorBlue))
            {
                // The handler relies on lstEquipment's selected item being an Equipment, and
                // writes straight into that object's EQ_TBL.
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;

                switch (eq3.EQ_Type)
                {

                    case EQ_TYPES.V_Vessel:
                    case EQ_TYPES.Pump:

                        switch (sGen_3D.NorthDir)
                        {

                            case "-X":

                                // In ft mode the ToFt value is scaled by -12, and in other units
                                // the number is simply negated. For example, metric "1500" stores
                                // -1500, and a ToFt result of 2.5 stores -30.
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo1.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo1.Text.ToDouble() * (-1);
                                }
                                break;

                            case "-Z":
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo1.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo1.Text.ToDouble() * (-1);
                                }
                                break;

                            default:
                                MessageBox.Show("There occured unexpected error in txtEQ_Geo1_KeyDown", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;

                        }

                        break;

                    // For a horizontal vessel the axis comes from the vessel's own EQ_Dir_XYZ
                    // rather than NorthDir.
                    case EQ_TYPES.H_Vessel:

                        // "X" fills Z0 to Z3 and "Z" fills X0 to X3 with the same negated value.
                        // Any other direction writes nothing, yet the finishing steps below still
                        // run and turn the box black.
                        switch (eq3.EQ_Dir_XYZ)
                        {
                            case "X":
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo1.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo1.Text.ToDouble() * (-1);
                                }
                                // Point 0 is computed once and copied to points 1 to 3, so all
                                // four points share this coordinate.
                                eq3.EQ_TBL.EQ_NOZ_Z1 = eq3.EQ_TBL.EQ_NOZ_Z0;
                                eq3.EQ_TBL.EQ_NOZ_Z2 = eq3.EQ_TBL.EQ_NOZ_Z0;
                                eq3.EQ_TBL.EQ_NOZ_Z3 = eq3.EQ_TBL.EQ_NOZ_Z0;

                                break;
                            case "Z":
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo1.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0  = txtEQ_Geo1.Text.ToDouble() * (-1);
                                }
                                eq3.EQ_TBL.EQ_NOZ_X1  = eq3.EQ_TBL.EQ_NOZ_X0;
                                eq3.EQ_TBL.EQ_NOZ_X2 = eq3.EQ_TBL.EQ_NOZ_X0;
                                eq3.EQ_TBL.EQ_NOZ_X3 = eq3.EQ_TBL.EQ_NOZ_X0;
                                break;

                        }
                        break;
                }


                // Resetting the colour means a second Return on the same text is ignored until the
                // user edits it again.
                txtEQ_Geo1.Foreground = colorBlack;
                txtEQ_Geo1.ToolTip = "";
                // The anchor update runs after the new coordinate is stored in EQ_TBL, so it works
                // on the committed value.
                Update_EQ_ANCHOR_ASSUMED(eq3);
                // isbyUser is cleared while the text is rewritten. Otherwise the programmatic
                // change would fire TextChanged, turn the box blue again and make the display text
                // look like a fresh user edit.
                isbyUser = false;
                // In ft mode the text is redisplayed through ShowFtInch, given the ToFt value
                // times 12 and 2. In other units it is rounded to a whole number, e.g. "1499.6"
                // shows as "1500", while the stored value keeps its full precision.
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) { txtEQ_Geo1.Text = MyFunctions.ShowFtInch(txtEQ_Geo1.Text.ToFt() * 12, 2); }
                else { txtEQ_Geo1.Text = txtEQ_Geo1.Text.ToDouble().ToString("0"); }
                isbyUser = true;
                // Every committing handler in this file makes this same call, passing true and the
                // name of the control that changed.
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_Geo1.Name);
                // Return moves focus to the next box only when that box is visible, so data entry
                // steps through the fields the current equipment type shows.
                if (txtEQ_Geo2.Visibility == Visibility.Visible) txtEQ_Geo2.Focus();
            }
        }

        /// <summary>
        /// IsNumeric2 is given the length unit, so text in the current unit's notation can count as
        /// numeric. Text that fails the check leaves the colour as it is.
        /// </summary>
        private void txtEQ_Geo2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_Geo2.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser)
            {
                txtEQ_Geo2.Foreground = colorBlue;
                txtEQ_Geo2.ToolTip = toolTip;
            }
        }


        /// <summary>
        /// Strips the "(Assumed)" marker when InStr returns non-zero, so the user edits the bare
        /// value; Replace removes every occurrence. Setting Text fires TextChanged. If isbyUser is
        /// set and the rest is numeric, the box turns blue, so a Return then commits the assumed
        /// value as a user value.
        /// </summary>
        private void txtEQ_Geo2_GotFocus(object sender, RoutedEventArgs e)
        {

            if (txtEQ_Geo2.Text.InStr("(Assumed)") != 0)
            {
                txtEQ_Geo2.Text = txtEQ_Geo2.Text.Replace("(Assumed)", "");
            }


        }

        /// <summary>
        /// Commits the second geometry value, with the axes swapped from Geo1. For V_Vessel and
        /// Pump, NorthDir "-X" stores it negated in X0 and "-Z" stores it negated in Z0.
        /// </summary>
        private void txtEQ_Geo2_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_Geo2.Foreground == colorBlue))
            {
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;


                switch (eq3.EQ_Type)
                {


                    case EQ_TYPES.V_Vessel:
                    case EQ_TYPES.Pump:

                        switch (sGen_3D.NorthDir)
                        {

                            case "-X":

                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    // The same -12 scale as Geo1 applies in ft mode, so the two
                                    // plan coordinates use one unit and one sign convention.
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo2.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo2.Text.ToDouble() * (-1);
                                }
                                break;

                            case "-Z":
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo2.Text.ToFt() * (-12);
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo2.Text.ToDouble() * (-1);
                                }
                                break;

                            default:
                                // An unknown NorthDir returns here before the colour reset,
                                // leaving the entry pending.
                                MessageBox.Show("There occured unexpected error in txtEQ_Geo1_KeyDown", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                        }
                        break;

                    // For a horizontal vessel the value goes, not negated, into Y0 and is copied
                    // to Y2. This handler does not update Y1 and Y3; Geo4's commit sets them from
                    // whatever Y0 holds at that time.
                    case EQ_TYPES.H_Vessel:

                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            // In ft mode the value is ToFt times 12 without the sign flip used for
                            // plan coordinates. For example, a ToFt result of 10 stores 120.
                            eq3.EQ_TBL.EQ_NOZ_Y0 = txtEQ_Geo2.Text.ToFt() * 12;
                        }
                        else
                        {
                            eq3.EQ_TBL.EQ_NOZ_Y0 = txtEQ_Geo2.Text.ToDouble();
                        }
                        eq3.EQ_TBL.EQ_NOZ_Y2 = eq3.EQ_TBL.EQ_NOZ_Y0;
                        break;
                }



                txtEQ_Geo2.Foreground = colorBlack;
                txtEQ_Geo2.ToolTip = "";
                // The anchor update follows the new Y0 or plan coordinate, so it runs after EQ_TBL
                // has been written.
                Update_EQ_ANCHOR_ASSUMED(eq3);
                isbyUser = false;
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) { txtEQ_Geo2.Text = MyFunctions.ShowFtInch(txtEQ_Geo2.Text.ToFt() * 12, 2); }
                else { txtEQ_Geo2.Text = txtEQ_Geo2.Text.ToDouble().ToString("0"); }
                isbyUser = true;
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_Geo2.Name);
                // Focus moves on to Geo3 only when that box is visible for the current equipment
                // type.
                if (txtEQ_Geo3.Visibility == Visibility.Visible) txtEQ_Geo3.Focus();

            }


        }


        /// <summary>
        /// Uses the same pending-edit marking as the other geometry boxes, gated by isbyUser so
        /// programmatic rewrites are not marked.
        /// </summary>
        private void txtEQ_Geo3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_Geo3.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser)
            {
                txtEQ_Geo3.Foreground = colorBlue;
                txtEQ_Geo3.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Removes the "(Assumed)" marker on focus in the same way as Geo2, with the same
        /// TextChanged side effect.
        /// </summary>
        private void txtEQ_Geo3_GotFocus(object sender, RoutedEventArgs e)
        {
            if (txtEQ_Geo3.Text.InStr("(Assumed)") != 0)
            {
                txtEQ_Geo3.Text = txtEQ_Geo3.Text.Replace("(Assumed)", "");
            }
        }

        /// <summary>
        /// Commits the third geometry value. For V_Vessel and Pump it is Y0, stored positive. For
        /// H_Vessel, the cmbEQ_DIR index together with NorthDir picks a plan axis and the value is
        /// stored negated.
        /// </summary>
        private void txtEQ_Geo3_KeyUp(object sender, KeyEventArgs e)
        {

            if ((e.Key == Key.Return) && (txtEQ_Geo3.Foreground == colorBlue)) 
            {
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;


                switch (eq3.EQ_Type)
                {

                    case EQ_TYPES.V_Vessel:
                    case EQ_TYPES.Pump:
                        // For example, in ft mode a ToFt result of 3 stores Y0 = 36, and metric
                        // "900" stores 900.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            eq3.EQ_TBL.EQ_NOZ_Y0 = txtEQ_Geo3.Text.ToFt() * 12;
                        }
                        else
                        {
                            eq3.EQ_TBL.EQ_NOZ_Y0  = txtEQ_Geo3.Text.ToDouble();
                        }

                        break;

                    case EQ_TYPES.H_Vessel:

                        // Indices 0 and 1 map NorthDir "-X" to Z0 and "-Z" to X0. Indices 2 and 3
                        // swap that mapping. Any other index, including -1, writes nothing but
                        // still finishes the commit.
                        switch (cmbEQ_DIR.SelectedIndex)
                        {
                            case 0:
                            case 1:

                                switch (sGen_3D.NorthDir)
                                {

                                    case "-X":

                                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo3.Text.ToFt() * (-12);
                                        }
                                        else
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo3.Text.ToDouble() * (-1);
                                        }
                                        break;

                                    case "-Z":
                                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo3.Text.ToFt() * (-12);
                                        }
                                        else
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo3.Text.ToDouble() * (-1);
                                        }
                                        break;

                                    default:
                                        // An unknown NorthDir returns here before the colour
                                        // reset, leaving the box blue.
                                        MessageBox.Show("There occured unexpected error in txtEQ_Geo1_KeyDown", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        return;

                                }

                                break;

                            case 2:
                            case 3:
                                switch (sGen_3D.NorthDir)
                                {

                                    case "-X":

                                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo3.Text.ToFt() * (-12);
                                        }
                                        else
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo3.Text.ToDouble() * (-1);
                                        }
                                        break;

                                    case "-Z":
                                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo3.Text.ToFt() * (-12);
                                        }
                                        else
                                        {
                                            eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo3.Text.ToDouble() * (-1);
                                        }
                                        break;

                                    default:
                                        MessageBox.Show("There occured unexpected error in txtEQ_Geo1_KeyDown", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                        return;

                                }



                                break;
                        }

                        break;
                }




                txtEQ_Geo3.Foreground = colorBlack;
                // Geo3 is the only geometry box whose label colour is also reset on commit.
                lblEQ_Geo3.Foreground = colorBlack;
                txtEQ_Geo3.ToolTip = "";
                // The anchor update runs after the Y0 or plan-axis value has been written.
                Update_EQ_ANCHOR_ASSUMED(eq3);
                isbyUser = false;
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) { txtEQ_Geo3.Text = MyFunctions.ShowFtInch(txtEQ_Geo3.Text.ToFt() * 12, 2); }
                else { txtEQ_Geo3.Text = txtEQ_Geo3.Text.ToDouble().ToString("0"); }
                isbyUser = true;
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_Geo3.Name);
                // Focus moves on to Geo4 only when that box is visible.
                if (txtEQ_Geo4.Visibility == Visibility.Visible) txtEQ_Geo4.Focus();



            }

        }

        /// <summary>
        /// Marks Geo4 as pending when its text is numeric in the current length unit and the user
        /// made the change.
        /// </summary>
        private void txtEQ_Geo4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_Geo4.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser)
            {
                txtEQ_Geo4.Foreground = colorBlue;
                txtEQ_Geo4.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Commits the fourth geometry value. For H_Vessel it is the dimension H, which must be
        /// positive, and Y1 and Y3 become Y0 minus H. For Pump it is a plan coordinate chosen by
        /// NorthDir and stored without negation, unlike Geo1 and Geo2.
        /// </summary>
        private void txtEQ_Geo4_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_Geo4.Foreground == colorBlue))
            {
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;

                switch (eq3.EQ_Type)
                {
                    case EQ_TYPES.H_Vessel:
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            // A zero or negative H shows a message and returns before anything is
                            // stored, so the box stays blue. In ft mode, ToFt2 is used without the
                            // 12 scale both here and when the text is redisplayed.
                            if (txtEQ_Geo4.Text.ToFt2() > 0)
                            {
                                eq3.EQ_TBL.EQ_H = txtEQ_Geo4.Text.ToFt2();
                            }
                            else
                            {
                                MessageBox.Show("Dim 'H' should be positive number.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                            // Example: Y0 = 120 and H = 48 give Y1 = Y3 = 72. Y0 must already hold
                            // its final value, because later changes to Y0 do not update Y1 and Y3
                            // here.
                            eq3.EQ_TBL.EQ_NOZ_Y1 = eq3.EQ_TBL.EQ_NOZ_Y0 - txtEQ_Geo4.Text.ToFt2();
                            eq3.EQ_TBL.EQ_NOZ_Y3 = eq3.EQ_TBL.EQ_NOZ_Y0 - txtEQ_Geo4.Text.ToFt2();

                        }
                        else
                        {
                            if (txtEQ_Geo4.Text.ToDouble() > 0)
                            {
                                eq3.EQ_TBL.EQ_H = txtEQ_Geo4.Text.ToDouble();
                            }
                            else
                            {
                                MessageBox.Show("Dim 'H' should be positive number.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                            eq3.EQ_TBL.EQ_NOZ_Y1 = eq3.EQ_TBL.EQ_NOZ_Y0 - txtEQ_Geo4.Text.ToDouble();
                            eq3.EQ_TBL.EQ_NOZ_Y3 = eq3.EQ_TBL.EQ_NOZ_Y0 - txtEQ_Geo4.Text.ToDouble();
                        }


                        break;

                    case EQ_TYPES.Pump:


                        switch (sGen_3D.NorthDir)
                        {

                            // NorthDir "-X" stores the Pump value in X0 and "-Z" stores it in Z0.
                            // In ft mode, a ToFt result of 2 stores 24.
                            case "-X":

                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo4.Text.ToFt() * 12;
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_X0 = txtEQ_Geo4.Text.ToDouble();
                                }
                                break;

                            case "-Z":
                                if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo4.Text.ToFt() * 12;
                                }
                                else
                                {
                                    eq3.EQ_TBL.EQ_NOZ_Z0 = txtEQ_Geo4.Text.ToDouble();
                                }
                                break;

                            default:
                                MessageBox.Show("There occured unexpected error in txtEQ_Geo4_KeyDown", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                // An unknown NorthDir shows an error and returns while the box is
                                // still blue.
                                return;

                        }

                        break;
                }


                txtEQ_Geo4.Foreground = colorBlack;
                txtEQ_Geo4.ToolTip = "";


                isbyUser = false;
                // In ft mode only H_Vessel and Pump text is rewritten; for other types the typed
                // text stays as it is. H goes to ShowFtInch unscaled, and the Pump value goes as
                // ToFt times 12.
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) 
                {

                    switch (eq3.EQ_Type)
                    {
                        case EQ_TYPES.H_Vessel:
                            txtEQ_Geo4.Text = MyFunctions.ShowFtInch(txtEQ_Geo4.Text.ToFt2(), 2);
                            break;
                        case EQ_TYPES.Pump:
                            txtEQ_Geo4.Text = MyFunctions.ShowFtInch(txtEQ_Geo4.Text.ToFt() * 12, 2);
                            break;
                    }
                    
                }
                else { txtEQ_Geo4.Text = txtEQ_Geo4.Text.ToDouble().ToString("0"); }
                isbyUser = true;

                // Only the Pump case refreshes the assumed anchor; a new H for a horizontal vessel
                // does not trigger it.
                if (eq3.EQ_Type == EQ_TYPES.Pump)
                {
                    Update_EQ_ANCHOR_ASSUMED(eq3);
                }

                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_Geo4.Name);
                // Focus moves on to Geo5 only when that box is visible.
                if (txtEQ_Geo5.Visibility == Visibility.Visible) txtEQ_Geo5.Focus();

            }

        }

        /// <summary>
        /// Marks Geo5 as pending under the same numeric and isbyUser rule as the other geometry
        /// boxes.
        /// </summary>
        private void txtEQ_Geo5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_Geo5.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser)
            {
                txtEQ_Geo5.Foreground = colorBlue;
                txtEQ_Geo5.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Commits the fifth geometry value. For H_Vessel it is the dimension L, which must be
        /// positive, and for Pump it is Y0, stored positive. Unlike the other geometry boxes, this
        /// commit neither refreshes the assumed anchor nor moves focus.
        /// </summary>
        private void txtEQ_Geo5_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_Geo5.Foreground == colorBlue)) 
            {
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;

                switch (eq3.EQ_Type)
                {

                    case EQ_TYPES.H_Vessel:
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            // A non-positive L shows a message and returns before anything is
                            // stored or reset, so the entry stays pending.
                            if (txtEQ_Geo5.Text.ToFt2() > 0)
                            {
                                eq3.EQ_TBL.EQ_L = txtEQ_Geo5.Text.ToFt2();
                            }
                            else
                            {
                                MessageBox.Show("Dim 'L' should be positive number.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        }
                        else
                        {
                            if (txtEQ_Geo5.Text.ToFt2() > 0)
                            {
                                eq3.EQ_TBL.EQ_L = txtEQ_Geo5.Text.ToDouble();
                            }
                            else
                            {
                                MessageBox.Show("Dim 'L' should be positive number.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                        }
                        break;

                    case EQ_TYPES.Pump:
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            // In ft mode the Pump's Y0 is ToFt times 12, the same scale Geo3 uses
                            // for vertical equipment.
                            eq3.EQ_TBL.EQ_NOZ_Y0 = txtEQ_Geo5.Text.ToFt() * 12;
                        }
                        else
                        {
                            eq3.EQ_TBL.EQ_NOZ_Y0 = txtEQ_Geo5.Text.ToDouble();
                        }
                        break;
                }


                txtEQ_Geo5.Foreground = colorBlack;
                txtEQ_Geo5.ToolTip = "";
                isbyUser = false;
                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) 
                {

                    // The text is redisplayed with the same per-type scaling used when it was
                    // stored: ToFt2 unscaled for L, and ToFt times 12 for the Pump's Y0.
                    switch (eq3.EQ_Type)
                    {
                        case EQ_TYPES.H_Vessel:
                            txtEQ_Geo5.Text = MyFunctions.ShowFtInch(txtEQ_Geo5.Text.ToFt2(), 2);
                            break;
                        case EQ_TYPES.Pump:
                            txtEQ_Geo5.Text = MyFunctions.ShowFtInch(txtEQ_Geo5.Text.ToFt() * 12, 2);
                            break;
                    }
                    
                    
                }
                else 
                {
                    txtEQ_Geo5.Text = txtEQ_Geo5.Text.ToDouble().ToString("0");
                }
                isbyUser = true;
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_Geo5.Name);


            }



        }


        #endregion

        #region Nozzle


        /// <summary>
        /// Stores the chosen line number in the equipment's EQ_TBL. A cleared selection (-1) and
        /// selections made while isbyUser is false, such as when the list is filled by code, are
        /// ignored.
        /// </summary>
        private void cmbEQ_LINENO_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbEQ_LINENO.SelectedIndex != -1)
            {
                if (isbyUser)
                {
                    Equipment eq3 = lstEquipment.SelectedItem as Equipment;
                    eq3.EQ_TBL.EQ_NOZ_LINENO = cmbEQ_LINENO.SelectedItem as string;
                    Check_Equipment_Status_Update_Apply_Enabled(true, cmbEQ_LINENO.Name);
                }

            }



        }


        /// <summary>
        /// IsNumeric is not given the length unit, so the nozzle length is taken as a plain number
        /// in every unit mode.
        /// </summary>
        private void txtEQ_NOZ_L_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_NOZ_L.Text.IsNumeric() && isbyUser) 
            {
                txtEQ_NOZ_L.Foreground = colorBlue;
                txtEQ_NOZ_L.ToolTip = toolTip ;

            }
        }

        /// <summary>
        /// Commits the nozzle length only when both an equipment and a nozzle are selected.
        /// Update_NOZ_L_BY_USER reports through its ref flag whether the value was accepted.
        /// </summary>
        private void txtEQ_NOZ_L_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_NOZ_L.Foreground == colorBlue))
            {
                if ((lstEquipment.SelectedIndex != -1) && (lstNozzle.SelectedIndex != -1))
                {
                    if (txtEQ_NOZ_L.Text.IsNumeric())
                    {
                        double L0 = txtEQ_NOZ_L.Text.ToDouble();


                        Nozzle noz3 = lstNozzle.SelectedItem as Nozzle;
                        bool bIsValid = false;

                        noz3.Update_NOZ_L_BY_USER(L0, ref bIsValid);
                        // Only an accepted value clears the pending colour. A rejected negative
                        // length, e.g. -5, shows a message, while a rejected non-negative length
                        // stays blue with no message.
                        if (bIsValid)
                        {

                            txtEQ_NOZ_L.Foreground = colorBlack;
                            txtEQ_NOZ_L.ToolTip = "";
                            Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_NOZ_L.Name);
                        }
                        else
                        {
                            if (L0 < 0) { MessageBox.Show("Nozzle length to be > 0", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
                        }
                    }
                    else
                    {
                        // Text that is no longer numeric when Return is pressed is reported here,
                        // and the box stays blue.
                        MessageBox.Show("Nozzle length to be numeric.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                }


            }

        }
        /// <summary>
        /// Unlike the other nozzle boxes, OD2 is checked with the length unit, matching its
        /// unit-dependent conversion on commit.
        /// </summary>
        private void txtEQ_OD2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_OD2.Text.IsNumeric2(EL_PRITERO.UNIT_L) && isbyUser) 
            {
                txtEQ_OD2.Foreground = colorBlue;
                txtEQ_OD2.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Stores the OD in the nozzle's NOZ_TBL, using ToFt2 unscaled in ft mode or the plain
        /// number otherwise. The text is not reformatted afterwards.
        /// </summary>
        private void txtEQ_OD2_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_OD2.Foreground == colorBlue))
            {
                Equipment eq3 = lstEquipment.SelectedItem as Equipment;
                Nozzle noz3 = lstNozzle.SelectedItem as Nozzle;


                if (EL_PRITERO.UNIT_L == Unit_Ls.ft) 
                {
                    noz3.NOZ_TBL.EQ_OD = txtEQ_OD2.Text.ToFt2();
                }
                else
                {
                    noz3.NOZ_TBL.EQ_OD = txtEQ_OD2.Text.ToDouble();
                }


                // The colour is reset before the equipment is asked about the nozzle, so the edit
                // counts as committed whatever Update_NOZ_L returns.
                txtEQ_OD2.Foreground = colorBlack;
                txtEQ_OD2.ToolTip = "";

                // Update_NOZ_L receives a single-item list, so only the edited nozzle is passed to
                // the equipment.
                List<Nozzle> nozList = new List<Nozzle>();
                nozList.Add(noz3);
                bool bIsValid = eq3.Update_NOZ_L(nozList);



                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_OD2.Name);
            }

        }
        /// <summary>
        /// Marks the nozzle OD box as pending using the unit-free numeric check.
        /// </summary>
        private void txtEQ_NOZ_OD_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_NOZ_OD.Text.IsNumeric() && isbyUser) 
            {
                txtEQ_NOZ_OD.Foreground = colorBlue;
                txtEQ_NOZ_OD.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Stores the typed number in EQ_NOZ_OD with no unit conversion, and does not check that a
        /// nozzle is selected.
        /// </summary>
        private void txtEQ_NOZ_OD_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_NOZ_OD.Foreground == colorBlue))
            {
                Nozzle noz3 = lstNozzle.SelectedItem as Nozzle;

                noz3.NOZ_TBL.EQ_NOZ_OD = txtEQ_NOZ_OD.Text.ToDouble();

                txtEQ_NOZ_OD.Foreground = colorBlack;
                txtEQ_NOZ_OD.ToolTip = "";
                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_NOZ_OD.Name);

            }
        }
        /// <summary>
        /// Marks the THK2 box as pending using the unit-free numeric check.
        /// </summary>
        private void txtEQ_THK2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_THK2.Text.IsNumeric() && isbyUser) 
            {
                txtEQ_THK2.Foreground = colorBlue;
                txtEQ_THK2.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Stores the typed thickness in the nozzle's EQ_THK as a plain number, whatever
        /// EL_PRITERO.UNIT_L is.
        /// </summary>
        private void txtEQ_THK2_KeyUp(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Return) && (txtEQ_THK2.Foreground == colorBlue))
            {
                Nozzle noz3 = lstNozzle.SelectedItem as Nozzle;

                noz3.NOZ_TBL.EQ_THK = txtEQ_THK2.Text.ToDouble();

                txtEQ_THK2.Foreground = colorBlack;
                txtEQ_THK2.ToolTip = "";

                Check_Equipment_Status_Update_Apply_Enabled(true, txtEQ_THK2.Name);
            }




        }
        /// <summary>
        /// Marks the nozzle thickness box as pending under the same unit-free numeric and isbyUser
        /// rule.
        /// </summary>
        private void txtEQ_NOZ_THK_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtEQ_NOZ_THK.Text.IsNumeric() && isbyUser) 
            {
                txtEQ_NOZ_THK.Foreground = colorBlue;
                txtEQ_NOZ_THK.ToolTip = toolTip;
            }
        }
        #endregion

    }

}

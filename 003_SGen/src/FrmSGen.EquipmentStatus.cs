/*
 * Validates the equipment and nozzle inputs on this window and decides whether the Apply button is
 * enabled. Each field's label and box are painted red or black, and those colours also serve as
 * validity flags that later steps read back. Check_Equipment_Status_Update_Apply_Enabled runs the
 * rules for the selected equipment's type. When the equipment is changed or not yet added, it may
 * clear the assumed-anchor flag and recompute the anchor and nozzle lengths. It then refreshes
 * both lists and re-runs their selection handlers. lstNozzle_SelectionChanged loads the chosen
 * nozzle into the fields with isbyUser off, then calls Update_NOZ_L_Enable to decide whether the
 * nozzle length is editable.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// callerName is compared with control names such as "txtDY" or "txtEQ_Geo3" and changes
        /// two things: the pump anchor check, and whether the equipment selection is reloaded. The
        /// Foreground colours set here are not only for display, because the anchor, nozzle and
        /// Apply logic further down tests them against colorBlack.
        /// </summary>
        private void Check_Equipment_Status_Update_Apply_Enabled(bool dataChanged, string callerName)
        {
            // isDataOK collects every failed rule; isGeo3ErrCheck only records the pump anchor
            // failure that triggers the message box at the end.
            bool isDataOK = true;
            bool isGeo3ErrCheck = true;

            if (cmbEQ_LINENO.SelectedIndex == -1)
            {
                isDataOK = false;
                lblEQ_LINENO.Foreground = colorRed;
                cmbEQ_LINENO.Foreground = colorRed;
            }
            else
            {
                lblEQ_LINENO.Foreground = colorBlack;
                cmbEQ_LINENO.Foreground = colorBlack;
            }

            // When no equipment is selected, the method returns here after colouring only the line
            // number fields, so the Apply button and the lists are left as they were.
            Equipment equipment = (lstEquipment.SelectedItem as Equipment);

            if (equipment == null) return;

            string eQ_NAME = equipment.EQ_NAME;

            switch (equipment.EQ_Type)
            {
                case EQ_TYPES.V_Vessel:
                case EQ_TYPES.H_Vessel:
                    if (equipment.EQ_Type == EQ_TYPES.H_Vessel)
                    {
                        // In feet mode any Geo5 text converted by ToFt below 1.0 fails. In the
                        // other branch text that is not numeric stays black because IsNumeric is
                        // tested first: "abc" passes, "20" turns red, "30" passes.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
                        {
                            if (this.txtEQ_Geo5.Text.ToFt() < 1.0)
                            {
                                isDataOK = false;
                                lblEQ_Geo5.Foreground = colorRed;
                                this.txtEQ_Geo5.Foreground = colorRed;
                            }
                            else
                            {
                                lblEQ_Geo5.Foreground = colorBlack;
                                this.txtEQ_Geo5.Foreground = colorBlack;
                            }
                        }
                        else
                        {
                            if (this.txtEQ_Geo5.Text.IsNumeric() && this.txtEQ_Geo5.Text.ToDouble() < 25.4)
                            {
                                isDataOK = false;
                                lblEQ_Geo5.Foreground = colorRed;
                                this.txtEQ_Geo5.Foreground = colorRed;
                            }
                            else
                            {
                                lblEQ_Geo5.Foreground = colorBlack;
                                this.txtEQ_Geo5.Foreground = colorBlack;
                            }
                        }
                    }
                    // Shell OD and thickness are judged from the values stored in EQ_TBL, not from
                    // the text now in the boxes.
                    if (equipment.EQ_TBL.EQ_OD > 0)
                    {
                        lblEQ_OD.Foreground = colorBlack;
                        this.txtEQ_OD.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        lblEQ_OD.Foreground = colorRed;
                        this.txtEQ_OD.Foreground = colorRed;
                    }
                    if (equipment.EQ_TBL.EQ_THK > 0)
                    {
                        lblEQ_THK.Foreground = colorBlack;
                        this.txtEQ_THK.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        lblEQ_THK.Foreground = colorRed;
                        this.txtEQ_THK.Foreground = colorRed;
                    }
                    // These four checks take the minimum over all nozzles of this equipment, so
                    // one zero value turns the field red; nozzles with OD 300 and 0 give 0 and
                    // fail. If the equipment has no nozzles, Enumerable.Min throws
                    // InvalidOperationException.
                    double result_1 = this.sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).Min(r => r.NOZ_TBL.EQ_OD);
                    if (result_1 > 0)
                    {
                        this.lblEQ_OD2.Foreground = colorBlack;
                        this.txtEQ_OD2.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        this.lblEQ_OD2.Foreground = colorRed;
                        this.txtEQ_OD2.Foreground = colorRed;
                    }
                    double result_2 = this.sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).Min(r => r.NOZ_TBL.EQ_THK);
                    if (result_2 > 0)
                    {
                        this.lblEQ_THK2.Foreground = colorBlack;
                        this.txtEQ_THK2.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        this.lblEQ_THK2.Foreground = colorRed;
                        this.txtEQ_THK2.Foreground = colorRed;
                    }

                    double result_3 = this.sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).Min(r => r.NOZ_TBL.EQ_NOZ_OD);
                    if (result_3 > 0)
                    {
                        this.lblEQ_NOZ_OD.Foreground = colorBlack;
                        this.txtEQ_NOZ_OD.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        this.lblEQ_NOZ_OD.Foreground = colorRed;
                        this.txtEQ_NOZ_OD.Foreground = colorRed;
                    }

                    double result_4 = this.sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).Min(r => r.NOZ_TBL.EQ_NOZ_THK);
                    if (result_4 > 0)
                    {
                        this.lblEQ_NOZ_THK.Foreground = colorBlack;
                        this.txtEQ_NOZ_THK.Foreground = colorBlack;
                    }
                    else
                    {
                        isDataOK = false;
                        this.lblEQ_NOZ_THK.Foreground = colorRed;
                        this.txtEQ_NOZ_THK.Foreground = colorRed;
                    }

                    break;
                case EQ_TYPES.Pump:
                    // The pump anchor check only runs when the call comes from the DY box or the
                    // Geo3 box.
                    if (callerName == "txtDY" || callerName == "txtEQ_Geo3")
                    {
                        // Joins this pump's available row with EQ_NOZ_NO 0 (the anchor) to the
                        // largest EQ_NOZ_Y0 among its other available rows, which is held in
                        // MIN_NOZ_Y. FirstOrDefault gives null when either side is missing, and
                        // then the check is skipped.
                        var point = this.sGen_3D.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == true && r.EQ_NOZ_NO == 0 && r.EQ_NAME == eQ_NAME).Join(
                                this.sGen_3D.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == true && r.EQ_NOZ_NO != 0 && r.EQ_NAME == eQ_NAME).
                                GroupBy(r => r.EQ_NAME, (key, gr) => new { EQ_NAME = key, MIN_NOZ_Y = gr.Max(r => r.EQ_NOZ_Y0) }),
                                r1 => r1.EQ_NAME, r2 => r2.EQ_NAME,
                                (r1, r2) => new { ANC_Y = r1.EQ_NOZ_Y0, r2.MIN_NOZ_Y }).FirstOrDefault();
                        if (point != null)
                        {
                            switch (EL_PRITERO.UNIT_L)
                            {
                                case Unit_Ls.ft:
                                    // In feet the anchor fails when it is at or above the highest
                                    // nozzle Y.
                                    if (point.ANC_Y >= point.MIN_NOZ_Y + 0.0)
                                    {
                                        isDataOK = false;
                                        isGeo3ErrCheck = false;
                                        lblEQ_Geo3.Foreground = colorRed;
                                        txtEQ_Geo3.Foreground = colorRed;
                                    }
                                    else
                                    {
                                        lblEQ_Geo3.Foreground = colorBlack;
                                        txtEQ_Geo3.Foreground = colorBlack;
                                        txtEQ_Geo3.ToolTip = "";
                                    }
                                    break;
                                default:
                                    // Otherwise a margin of 3.2 is allowed: with the highest
                                    // nozzle at 98, an anchor at 100 passes (100 < 101.2) and one
                                    // at 102 fails.
                                    if (point.ANC_Y >= point.MIN_NOZ_Y + 3.2)
                                    {
                                        isDataOK = false;
                                        isGeo3ErrCheck = false;
                                        lblEQ_Geo3.Foreground = colorRed;
                                        txtEQ_Geo3.Foreground = colorRed;
                                    }
                                    else
                                    {
                                        lblEQ_Geo3.Foreground = colorBlack;
                                        txtEQ_Geo3.Foreground = colorBlack;
                                        txtEQ_Geo3.ToolTip = "";
                                    }
                                    break;
                            }


                        }
                    }
                    break;
            }

            // Runs after the type switch, so for type numbers 21 and 22 it overrides the OD colour
            // set from EQ_TBL. Here it tests the text in txtEQ_OD, which reads zero as failing.
            if (equipment.EQ_TBL.EQ_TYPE_NO == 21 || equipment.EQ_TBL.EQ_TYPE_NO == 22)
            {
                if (this.txtEQ_OD.Text.ToDouble() == 0)
                {
                    isDataOK = false;
                    lblEQ_OD.Foreground = colorRed;
                    this.txtEQ_OD.Foreground = colorRed;
                }
                else
                {
                    lblEQ_OD.Foreground = colorBlack;
                    this.txtEQ_OD.Foreground = colorBlack;
                    this.txtEQ_OD.ToolTip = "";
                }
            }

            equipment.IsDataChanged = dataChanged;

            // Only equipment that is changed or not yet added is re-evaluated. Its assumed-anchor
            // flag in EQ_TBL is cleared once every geometry box relevant to its type is black:
            // Geo1 to Geo3 for vertical vessels, Geo1 to Geo5 for horizontal ones, and Geo3 to
            // Geo5 for the rest. The flag is never set back to true here.
            if (equipment.IsDataChanged || !equipment.IsOnceAdded)
            {
                switch (equipment.EQ_Type)
                {
                    case EQ_TYPES.V_Vessel:
                        if (this.txtEQ_Geo1.Foreground == colorBlack && this.txtEQ_Geo2.Foreground == colorBlack && this.txtEQ_Geo3.Foreground == colorBlack)
                        {
                            equipment.EQ_TBL.EQ_ANCHOR_ASSUMED = false;
                        }
                        break;
                    case EQ_TYPES.H_Vessel:
                        if (this.txtEQ_Geo1.Foreground == colorBlack && this.txtEQ_Geo2.Foreground == colorBlack && this.txtEQ_Geo3.Foreground == colorBlack
                            && this.txtEQ_Geo4.Foreground == colorBlack && this.txtEQ_Geo5.Foreground == colorBlack)
                        {
                            equipment.EQ_TBL.EQ_ANCHOR_ASSUMED = false;
                        }
                        break;
                    default:
                        if (this.txtEQ_Geo3.Foreground == colorBlack && this.txtEQ_Geo4.Foreground == colorBlack && this.txtEQ_Geo5.Foreground == colorBlack)
                        {
                            equipment.EQ_TBL.EQ_ANCHOR_ASSUMED = false;
                        }
                        break;
                }

                // The anchor is recomputed only when IsAnchorAssumed is false, and nozzle lengths
                // only follow for vessels.
                if (!equipment.IsAnchorAssumed)
                {
                    equipment.Update_EQ_ANCHOR();

                    switch (equipment.EQ_Type)
                    {
                        case EQ_TYPES.V_Vessel:
                        case EQ_TYPES.H_Vessel:
                            // Nozzle lengths are recomputed only when the vessel OD2 field passed
                            // above. A false return from Update_NOZ_L marks the nozzle frame red.
                            // A red OD2 also forces the frame red, which blocks readiness below.
                            if (this.txtEQ_OD2.Foreground == colorBlack)
                            {
                                List<Nozzle> msg = this.sGen_3D.Nozzles.Where(r => r.NOZ_EQ_NAME == equipment.EQ_NAME).ToList();
                                if (!equipment.Update_NOZ_L(msg))
                                {
                                    isDataOK = false;
                                    this.fmEachNozzle.Foreground = colorRed;
                                }
                                else
                                {
                                    this.fmEachNozzle.Foreground = colorBlack;
                                }
                            }
                            else
                            {
                                isDataOK = false;
                                this.lblEQ_OD2.Foreground = colorRed;
                                this.txtEQ_OD2.Foreground = colorRed;
                                this.fmEachNozzle.Foreground = colorRed;
                            }
                            break;
                    }
                }
            }
            // Inputs are ready only when all three hold: the nozzle frame is black, no rule
            // failed, and the anchor is not assumed.
            equipment.IsInputsReady = (this.fmEachNozzle.Foreground == colorBlack && isDataOK && !equipment.IsAnchorAssumed) ? true : false;
            // Apply needs ready inputs plus something to apply, meaning a change or equipment that
            // has not been added yet.
            if (equipment.IsInputsReady && (equipment.IsDataChanged || !equipment.IsOnceAdded))
            {
                cmdEQApply.IsEnabled = true;
            }
            else
            {
                cmdEQApply.IsEnabled = false;
            }

            // Refreshes the list so each item's display reflects the flags just set.
            this.lstEquipment.Items.Refresh();

            // Reloads the equipment fields by calling the selection handler with null arguments
            // when data changed, except when the caller is one of the five geometry boxes.
            if (dataChanged && callerName != "txtEQ_Geo1" && callerName != "txtEQ_Geo2"
                    && callerName != "txtEQ_Geo3" && callerName != "txtEQ_Geo4" && callerName != "txtEQ_Geo5")
            {
                lstEquipment_SelectionChanged(null, null);
            }

            this.lstNozzle.Items.Refresh();

            // Reloading the selected nozzle also writes the current Geo4 text into its NOZ_DIM_H.
            if (this.lstNozzle.SelectedItem != null)
            {
                lstNozzle_SelectionChanged(null, null);
            }

            // Geo3 gets focus before the modal message is shown.
            if (!isGeo3ErrCheck)
            {
                txtEQ_Geo3.Focus();
                MessageBox.Show("Anchor elevation should be lower than any other nozzle eleavation [PUMP].",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reacts only to user-driven changes with a material selected, and copies the material's
        /// MATL_ID into the selected equipment. It then revalidates with dataChanged true and this
        /// combo's name as the caller, so the equipment selection is reloaded.
        /// </summary>
        private void cmbEQ_MATCODE_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cmbEQ_MATCODE.SelectedIndex != -1 && this.isbyUser)
            {
                Equipment selEq = this.lstEquipment.SelectedItem as Equipment;
                selEq.EQ_TBL.EQ_MATCODE = (this.cmbEQ_MATCODE.SelectedItem as DB_MATL_TBL).MATL_ID;
                Check_Equipment_Status_Update_Apply_Enabled(true, this.cmbEQ_MATCODE.Name);
            }
        }

        /// <summary>
        /// Copies the selected nozzle's values into the nozzle fields and sets their colours and
        /// labels; it does nothing when no nozzle is selected.
        /// </summary>
        private void lstNozzle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lstNozzle.SelectedIndex == -1)
                return;

            // isbyUser stays false while the fields are filled, so handlers gated on it, such as
            // the material combo, ignore these programmatic changes; it is set back to true at the
            // end.
            this.isbyUser = false;
            Nozzle selNoz = this.lstNozzle.SelectedItem as Nozzle;

            this.txtEQ_NOZ_L.Text = selNoz.NOZ_L;
            // A nozzle length of "Err" is shown in red as-is; any other text clears the tooltip.
            if (selNoz.NOZ_L == "Err")
            {
                txtEQ_NOZ_L.Foreground = colorRed;
            }
            else
            {
                txtEQ_NOZ_L.Foreground = colorBlack;
                txtEQ_NOZ_L.ToolTip = "";
            }


            this.txtEQ_NOZ_OD.Text = selNoz.NOZ_OD;
            this.txtEQ_NOZ_THK.Text = selNoz.NOZ_THK;
            // Thickness passes only if it parses and is above zero, so "0", "" and "abc" all show
            // red.
            if (selNoz.NOZ_THK.IsNumeric() && selNoz.NOZ_THK.ToDouble() > 0)
            {
                txtEQ_NOZ_THK.Foreground = colorBlack;
                txtEQ_NOZ_THK.ToolTip = "";
            }
            else
            {
                txtEQ_NOZ_THK.Foreground = colorRed;
            }

            this.txtEQ_OD2.Text = selNoz.NOZ_EQ_OD;
            this.txtEQ_THK2.Text = selNoz.NOZ_EQ_THK;
            this.chkEQ_NOZ_ELBOW.IsChecked = selNoz.NOZ_ELBOW;
            // This line goes the other way: the nozzle takes its NOZ_DIM_H from the Geo4 box.
            selNoz.NOZ_DIM_H = this.txtEQ_Geo4.Text;
            this.txtDX.Text = selNoz.NOZ_DX;
            this.txtDY.Text = selNoz.NOZ_DY;
            this.txtDZ.Text = selNoz.NOZ_DZ;

            // The elbow option is offered only for type number 0, a nearly horizontal nozzle (|Y|
            // below 0.1) and with optAtWelding checked. A vector (1,0,0) enables it and (0,1,0)
            // disables it.
            if (selNoz.NOZ_EQ_TYPE_NO == 0 && Math.Abs(selNoz.NOZ_Vector.Y) < 0.1 && this.optAtWelding.IsChecked.GetValueOrDefault())
            {
                this.chkEQ_NOZ_ELBOW.IsEnabled = true;
            }
            else
            {
                this.chkEQ_NOZ_ELBOW.IsEnabled = false;
            }

            // Labels follow the length unit; in feet mode the vessel OD and the DX, DY and DZ
            // offsets are labelled ft-in, while the nozzle sizes are in inches.
            switch (EL_PRITERO.UNIT_L)
            {
                case Unit_Ls.ft:
                    if (selNoz.NOZ_ELBOW)
                    {
                        this.lblEQ_NOZ_L.Text = "Elbow Height (in)";
                    }
                    else
                    {
                        this.lblEQ_NOZ_L.Text = "Nozzle Length (in)";
                    }
                    this.lblEQ_NOZ_OD.Text = "Nozzle OD (in)";
                    this.lblEQ_NOZ_THK.Text = "Nozzle Thickness (in)";
                    this.lblEQ_OD2.Text = "Vessel OD (ft-in)";
                    this.lblEQ_THK2.Text = "Vessel Thickness (in)";
                    this.lblDX.Text = "DX (ft-in)";
                    this.lblDY.Text = "DY (ft-in)";
                    this.lblDZ.Text = "DZ (ft-in)";
                    break;
                default:
                    if (selNoz.NOZ_ELBOW)
                    {
                        this.lblEQ_NOZ_L.Text = "Elbow Height (mm)";
                    }
                    else
                    {
                        this.lblEQ_NOZ_L.Text = "Nozzle Length (mm)";
                    }
                    this.lblEQ_NOZ_OD.Text = "Nozzle OD (mm)";
                    this.lblEQ_NOZ_THK.Text = "Nozzle Thickness (mm)";
                    this.lblEQ_OD2.Text = "Vessel OD (mm)";
                    this.lblEQ_THK2.Text = "Vessel Thickness (mm)";
                    this.lblDX.Text = "DX (mm)";
                    this.lblDY.Text = "DY (mm)";
                    this.lblDZ.Text = "DZ (mm)";
                    break;
            }

            // Must run after the elbow checkbox is set, because Update_NOZ_L_Enable reads its
            // checked state.
            Update_NOZ_L_Enable(selNoz.NOZ_EQ_TYPE_NO, selNoz.NOZ_Vector.X, selNoz.NOZ_Vector.Y, selNoz.NOZ_Vector.Z);

            this.isbyUser = true;

        }


        /// <summary>
        /// Enables the nozzle length box from the equipment type number and the nozzle direction,
        /// using 0.99 as the threshold for "along an axis". Type numbers not handled here leave
        /// IsEnabled as it was.
        /// </summary>
        private void Update_NOZ_L_Enable(int eQ_TYPE_NO, double nOZ_VX, double nOZ_VY, double nOZ_VZ)
        {
            // For type number 0 the length is editable for a vertical nozzle, with |Y| above 0.99,
            // or when the elbow box is checked; (0,-1,0) enables it.
            if (eQ_TYPE_NO == 0)
            {
                //  Y-Vector Direction Checking.
                if (Math.Abs(nOZ_VY) > 0.99 || this.chkEQ_NOZ_ELBOW.IsChecked.GetValueOrDefault())
                {
                    this.txtEQ_NOZ_L.IsEnabled = true;
                }
                else
                {
                    this.txtEQ_NOZ_L.IsEnabled = false;
                }
            }
            else if (eQ_TYPE_NO == 10 || eQ_TYPE_NO == 11)
            {
                // For type numbers 10 and 11 the axis depends on NorthDir: with "-X" the nozzle
                // must point along Z, otherwise along X. With NorthDir "+X", (0.995, 0, 0.1)
                // enables the box.
                if (this.sGen_3D.NorthDir == "-X")
                {
                    if (Math.Abs(nOZ_VZ) > 0.99)
                    {
                        this.txtEQ_NOZ_L.IsEnabled = true;
                    }
                    else
                    {
                        this.txtEQ_NOZ_L.IsEnabled = false;
                    }
                }
                else
                {
                    if (Math.Abs(nOZ_VX) > 0.99)
                    {
                        this.txtEQ_NOZ_L.IsEnabled = true;
                    }
                    else
                    {
                        this.txtEQ_NOZ_L.IsEnabled = false;
                    }
                }
            }
            else if (eQ_TYPE_NO == 12 || eQ_TYPE_NO == 13)
            {
                // Type numbers 12 and 13 use the opposite axes: X when NorthDir is "-X", otherwise
                // Z.
                if (this.sGen_3D.NorthDir == "-X")
                {
                    if (Math.Abs(nOZ_VX) > 0.99)
                    {
                        this.txtEQ_NOZ_L.IsEnabled = true;
                    }
                    else
                    {
                        this.txtEQ_NOZ_L.IsEnabled = false;
                    }
                }
                else
                {
                    if (Math.Abs(nOZ_VZ) > 0.99)
                    {
                        this.txtEQ_NOZ_L.IsEnabled = true;
                    }
                    else
                    {
                        this.txtEQ_NOZ_L.IsEnabled = false;
                    }
                }
            }
        }
    }
}

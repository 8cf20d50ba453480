/*
 * Rebuilds the load table on screen and refreshes the related views each time the report is shown.
 * It copies display and unit options from config_SReport into sReport and, in C2 mode, upgrades
 * the restraint output, stopping early if that reports an error. It can then move every model
 * coordinate so that a saved origin node returns to its saved position, fills the load tables, and
 * rebuilds every grdLoads column from scratch. Finally it shows messages, updates the plot and
 * element list, and applies project spec database values to the elements. The progress bar moves
 * through 10, 50, 80 and 100 as these stages finish.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// Handles the show-report menu command and can also be called from code. Passing a null
        /// sender skips only the "Done" message box; the warning for TOBECHECKED and the later
        /// prompts still appear.
        /// </summary>
        private void MnuShowReport_Click(object sender, RoutedEventArgs e)
        {
            // oNode2 and the orig values are filled by C2_Orgins_Get; if that call is skipped they
            // stay 0, and the lookup below then searches for node 0.
            long oNode1 = 0, oNode2 = 0;
            // deltaX/Y/Z are only set when the user accepts the shift, and are added to every
            // coordinate row.
            double oX1 = 0, oY1 = 0, oZ1 = 0, origX = 0, origY = 0, origZ = 0, deltaX = 0, deltaY = 0, deltaZ = 0;

            string msg = "";
            bool chkisShift = false;
            MessageBoxResult msgr;
            int per = 0;

            string cts = "";
            int lCASE_Num = 0;
            // DisplayOpt is 1 for global X/Y/Z columns and 2 for vertical/north/east columns, plus
            // 10 when CHKMAX is set. For example, OPTXYZ true with CHKMAX true gives 11, and
            // OPTXYZ false with CHKMAX false gives 2.
            if (config_SReport.OPTXYZ.ToBool() == true) sReport.DisplayOpt = 1; else sReport.DisplayOpt = 2;
            if (config_SReport.CHKMAX.ToBool() == true) sReport.DisplayOpt += 10;
            // Holds the node number and X/Y/Z of the coordinate row matching the saved origin
            // node, or null when there is no match.
            bo<int, double, double, double> fid;
            // Receives warning text from TableFill_LOADS_TBLs; it is shown in a warning box near
            // the end only when it is not empty.
            string TOBECHECKED = "";

            if (SReportRunMode == SReportRunModes.C2)
            {
                // LF is fixed at 1 for one licence company value; for every other value it comes
                // from the LOADMARGIN setting.
                sReport.LF = MyLicense.Company == Companies.OBBEBEX_KOREA ? 1 : config_SReport.LOADMARGIN.ToDouble();
                // With CHKKN set and forces in N, the report switches to kN; otherwise FUNITS2
                // simply mirrors FUNITS.
                if (config_SReport.CHKKN.ToBool())
                {
                    if (sReport.FUNITS == "N." || sReport.FUNITS == "N")
                    {
                        sReport.BlkN = true;
                        // Scales LF by 1/1000 together with the kN label; for example, a margin of
                        // 1.2 becomes 0.0012.
                        sReport.LF = sReport.LF / 1000;
                        sReport.FUNITS2 = "kN";
                    }
                    else { sReport.BlkN = false; sReport.FUNITS2 = sReport.FUNITS; }
                }
                else
                {
                    sReport.BlkN = false;
                    sReport.FUNITS2 = sReport.FUNITS;
                }

                // Both flags are reset on every call, so unchecking an option takes effect the
                // next time the report is shown.
                if (config_SReport.CHKFRICTION.ToBool()) sReport.BlNoFriction = true; else sReport.BlNoFriction = false;
                if (config_SReport.CHKMINANCHORL.ToBool()) sReport.BlMinAnchorL = true; else sReport.BlMinAnchorL = false;
                per = 10;
                this.pbProgress.Value = per;
                // cts returns error text from the restraint table upgrade; an empty string means
                // success.
                sReport.TableUpgrade_OUTPUT_RESTRAINTS_CAESARII(sReport.BlMinAnchorL, ref cts);
                if (cts != "")
                {
                    // On error the message is kept in ErrMsg, the load list is emptied, the grid
                    // is bound to that empty list and progress drops back to 0. The method then
                    // returns before the shift, table fill and column rebuild, so the existing
                    // columns stay as they are.
                    this.ErrMsg = cts;
                    sReport.LOADS_TBLs.Clear();
                    // A DisplayOpt above 10 keeps only rows with LCASE_NUM <= 0; otherwise the
                    // cut-off is 999. For example, DisplayOpt 11 shows only rows numbered 0 or
                    // below.
                    lCASE_Num = (sReport.DisplayOpt > 10) ? 0 : 999;
                    this.grdLoads.ItemsSource = sReport.LOADS_TBLs.Where(r => r.CASE != "N/A" && r.LCASE_NUM <= lCASE_Num).OrderBy(r => r.SORT);
                    per = 0;
                    this.pbProgress.Value = per;
                    return;
                }
            }
            // This point is also reached directly in modes other than C2, which skip load factors
            // and the restraint upgrade.
            per = 50; this.pbProgress.Value = per;


            #region "Shift model"
            // JOBNAME2 is the key used to look up a previously saved origin node and its
            // coordinates.
            string oNode1_s = sReport.JOBNAME2;
            chkisShift = false;
            // The lookup runs only when a config folder is set; otherwise chkisShift stays false
            // and no shift is offered.
            if (SReport.DFolder_Config != "")
            {
                ShiftStressModel.C2_Orgins_Get(oNode1_s, out oNode2, out origX, out origY, out origZ, out chkisShift);
            }

            // Takes the first coordinate row whose COOR_NODE equals the saved node; FirstOrDefault
            // yields null when no row matches.
            fid = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == oNode2).Select(r => new bo<int, double, double, double>(r.COOR_NODE, r.COOR_X, r.COOR_Y, r.COOR_Z)).FirstOrDefault();
            if (fid != null)
            {
                oNode1 = fid.oNode1;
                oX1 = fid.oX1;
                oY1 = fid.oY1;
                oZ1 = fid.oZ1;
            }
            if (chkisShift == true && fid != null)
            {
                // The shift is offered only when the node is found and MyFunctions.Dis between its
                // current and saved coordinates exceeds 3 coordinate units. Smaller differences
                // are left alone without asking the user.
                if (oNode1 == oNode2 && MyFunctions.Dis(oX1, oY1, oZ1, origX, origY, origZ) > 3)
                {
                    msg = "Do you want to shift model as per the previous data?";
                    msg += "\rNode Number: " + oNode1.ToString();
                    // For feet-inch units the saved coordinates are formatted with ShowFtInch to 2
                    // places; other units use plain ToString.
                    if (sReport.COOR_UNIT_L == Unit_Ls.FtIn)
                    {
                        msg += "\rX: " + MyFunctions.ShowFtInch(origX, 2);
                        msg += "\rY: " + MyFunctions.ShowFtInch(origY, 2);
                        msg += "\rZ: " + MyFunctions.ShowFtInch(origZ, 2);
                    }
                    else
                    {
                        msg += "\rX: " + origX.ToString();
                        msg += "\rY: " + origY.ToString();
                        msg += "\rZ: " + origZ.ToString();
                    }
                    msgr = System.Windows.MessageBox.Show(msg, "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    if (msgr == MessageBoxResult.Yes)
                    {
                        // The offset moves the origin node back onto its saved position. For
                        // example, a saved X of 100 and a current X of 40 gives deltaX 60, and
                        // every node's X then increases by 60.
                        deltaX = origX - oX1;
                        deltaY = origY - oY1;
                        deltaZ = origZ - oZ1;
                        // Every coordinate row gets the same offset, so the shape of the model is
                        // unchanged and only its position moves.
                        foreach (CII_COOR_TBL r in sReport.CII_COOR_TBLs)
                        {
                            r.COOR_X = r.COOR_X + deltaX;
                            r.COOR_Y = r.COOR_Y + deltaY;
                            r.COOR_Z = r.COOR_Z + deltaZ;
                        }
                        // Rebuilt after the move so these boxes use the shifted coordinates.
                        sReport.CreateVBoxes();
                    }

                }
            }
            #endregion

            // Reset here so that, outside C2 mode, the warning box at the end never appears.
            TOBECHECKED = "";

            if (SReportRunMode == SReportRunModes.C2)
            {

                // The shift above has already been applied to CII_COOR_TBLs by the time the load
                // tables are filled here. TOBECHECKED returns any warning text.
                sReport.TableFill_LOADS_TBLs(config_SReport.chkMaxDisplTblforLoadTbl.ToBool(), LOADS_TBL.ValidTs,out TOBECHECKED);
                sReport.TableFill_LOADS_VG_TBLs();

                // ISO names and line numbers are taken from the loaded sPDFs only when at least
                // one is present.
                if (sPDFs.Count > 0)
                {
                    SPDF.UpdateISONameandLINENOpersPDF(sPDFs, sReport.LOADS_TBLs, sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs, IsUpdateElementswithMulitpleLineNos);
                }
            }

            per = 80; this.pbProgress.Value = per;

            #region "Update load list table"
            // Same cut-off as the error path, but rows must also be IsValid to be shown.
            lCASE_Num = (sReport.DisplayOpt > 10) ? 0 : 999;
            this.grdLoads.ItemsSource = sReport.LOADS_TBLs.Where(r => r.IsValid && r.CASE != "N/A" && r.LCASE_NUM <= lCASE_Num).OrderBy(r => r.SORT);

            // The grid is read-only for adding, deleting and sorting. Its columns are cleared and
            // rebuilt on every call, so repeated clicks do not pile up columns and a change in
            // unit or display option is picked up.
            this.grdLoads.CanUserAddRows = false;
            this.grdLoads.CanUserDeleteRows = false;
            this.grdLoads.CanUserSortColumns = false;
            this.grdLoads.Columns.Clear();


            // Each column follows the same steps: create it with a binding, set its alignment, add
            // it, then size the newly added last column through Columns[Count - 1].
            System.Windows.Controls.DataGridTextColumn txtC;
            txtC = new DataGridTextColumn { Header = "NO.", Binding = new System.Windows.Data.Binding("SORT"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

            string strCoordUnit = "";
            // Feet-inch units are labelled "ft-in"; every other unit uses the name of the Unit_Ls
            // enum value.
            if (sReport.COOR_UNIT_L == Unit_Ls.FtIn) strCoordUnit = "ft-in"; else strCoordUnit = sReport.COOR_UNIT_L.ToString();
            txtC = new DataGridTextColumn { Header = "East Coord.\r[" + strCoordUnit + "]", Binding = new System.Windows.Data.Binding("C_EAST_SHOW"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            txtC = new DataGridTextColumn { Header = "North Coord.\r[" + strCoordUnit + "]", Binding = new System.Windows.Data.Binding("C_NORTH_SHOW"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            txtC = new DataGridTextColumn { Header = "Elevation\r[" + strCoordUnit + "]", Binding = new System.Windows.Data.Binding("C_EL_SHOW"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;


            // Calculation file column, always present.
            txtC = new DataGridTextColumn { Header = "S. File", Binding = new System.Windows.Data.Binding("CALCNAME"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            txtC = new DataGridTextColumn { Header = "Node", Binding = new System.Windows.Data.Binding("NODE"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

            // The Area column appears only when the area option is enabled in config.
            if (config_SReport.CHKAREAUSED.ToBool())
            {
                txtC = new DataGridTextColumn { Header = "Area", Binding = new System.Windows.Data.Binding("LINEAREA"), IsReadOnly = true };
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            }

            txtC = new DataGridTextColumn { Header = "Line No", Binding = new System.Windows.Data.Binding("LINENO"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

            // The Pipe Spec column appears only when the pipe spec option is enabled.
            if (config_SReport.CHKPIPESPECUSED.ToBool())
            {
                txtC = new DataGridTextColumn { Header = "Pipe Spec", Binding = new System.Windows.Data.Binding("LINEPIPESPEC"), IsReadOnly = true };
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            }

            {
                // The ISO Name column is always added.
                txtC = new DataGridTextColumn { Header = "ISO Name", Binding = new System.Windows.Data.Binding("ISONAME"), IsReadOnly = true };
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

            }

            txtC = new DataGridTextColumn { Header = "NPS\r[inch]", Binding = new System.Windows.Data.Binding("NPS"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;
            txtC = new DataGridTextColumn { Header = "Supp Type", Binding = new System.Windows.Data.Binding("TYPE"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;

            txtC = new DataGridTextColumn { Header = "Load Cases", Binding = new System.Windows.Data.Binding("CASE"), IsReadOnly = true };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdLoads.Columns[grdLoads.Columns.Count - 1].MinWidth = 60;


            // Forces are shown as whole numbers unless the unit is kN, which gets one decimal; for
            // example, 12.34 kN shows as "12.3" and 12345.6 N shows as "12346". Displacements get
            // one decimal unless the unit is mm or "mm.".
            var strf0 = "0";
            var strf1 = "0";
            if (sReport.FUNITS2 == "kN") strf0 = "0.0";
            if (sReport.DISUNITS != "mm" && sReport.DISUNITS != "mm.") strf1 = "0.0";

            // DisplayOpt 1 or 11 shows global FX/FY/FZ and DX/DY/DZ. Otherwise (2 or 12) the
            // columns are vertical, north and east; vertical force reuses FY and vertical
            // displacement reuses DY.
            if (sReport.DisplayOpt == 1 || sReport.DisplayOpt == 11)
            {


                // These force and displacement columns are not marked IsReadOnly, unlike the
                // descriptive columns above.
                txtC = new DataGridTextColumn { Header = "Fx\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FX") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Fy\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FY") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Fz\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FZ") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                txtC = new DataGridTextColumn { Header = "Dx\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DX") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Dy\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Dz\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DZ") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            }
            else
            {
                txtC = new DataGridTextColumn { Header = "F__vertical\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FY") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "F__north\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FN") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "F__east\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FE") };
                txtC.Binding.StringFormat = strf0;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

                txtC = new DataGridTextColumn { Header = "Dis__north\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DN") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Dis__east\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DE") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                txtC = new DataGridTextColumn { Header = "Dis__vertical\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DY") };
                txtC.Binding.StringFormat = strf1;
                txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
                grdLoads.Columns.Add(txtC);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

            }

            // The axial and lateral force and displacement columns are added in every display
            // option, and no width is set for them.
            txtC = new DataGridTextColumn { Header = "F__axial\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FA") };
            txtC.Binding.StringFormat = strf0;
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            txtC = new DataGridTextColumn { Header = "F__lateral\r[" + sReport.FUNITS2 + "]", Binding = new System.Windows.Data.Binding("FL") };
            txtC.Binding.StringFormat = strf0;
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);

            txtC = new DataGridTextColumn { Header = "Dis__axial\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DA") };
            txtC.Binding.StringFormat = strf1;
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            txtC = new DataGridTextColumn { Header = "Dis__lateral\r[" + sReport.DISUNITS + "]", Binding = new System.Windows.Data.Binding("DL") };
            txtC.Binding.StringFormat = strf1;
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Right);
            grdLoads.Columns.Add(txtC);
            // The Remarks column is the last one and is auto-sized.
            txtC = new DataGridTextColumn { Header = "Remarks", Binding = new System.Windows.Data.Binding("REMARK") };
            txtC.SetStyleHorizontalAlignmentforDataGrid(HorizontalAlignment.Stretch);
            grdLoads.Columns.Add(txtC);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);

            // Runs only for a real click; calls from code with a null sender skip this message.
            if (sender != null)
            {
                if (sReport.LOADS_TBLs.Count > 0)
                {
                    msg = "Load table updated as below.";
                }
                else
                {
                    // In C2Report mode an empty load list is expected and gets an explanatory
                    // note. In other modes an empty list shows no message at all.
                    if (SReportRunMode == SReportRunModes.C2Report)
                        msg = "No load table to show.\r\nC2 Report includes inputs only.";
                    else
                        msg = "";
                }
                if (msg != "") System.Windows.MessageBox.Show(msg, "Done", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
            #endregion

            // The warning from the table fill is shown even when sender is null.
            if (TOBECHECKED != "")
            {
                System.Windows.MessageBox.Show(TOBECHECKED, "Importnat Warning!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
            // Progress reaches 100 before the optional backup prompt and the view refresh that
            // follow.
            per = 100; this.pbProgress.Value = per;

            #region "testing db"

            // The backup prompt appears only when the Windows user name equals one hard-coded
            // value.
            if (System.Windows.Forms.SystemInformation.UserName == "devuser01")
            {
                msgr = System.Windows.MessageBox.Show("Do you want to save the data to mdb?", "Confirmation", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                if (msgr == MessageBoxResult.Yes)
                {
                    // On confirmation sReport is backed up through DBBackup_SReport and the status
                    // label reports completion.
                    DBBackup_SReport.Backup(sReport);
                    this.lblStatus.Content = "MDB back-up is complete";

                }
            }
            #endregion


            // When element rows exist, the plot is redrawn by calling MnuShowPlot_Click directly
            // with null arguments.
            if (sReport.CII_EL_TBLs.Count > 0)
            {
                this.MnuShowPlot_Click(null, null);

                // Sets the shared insulation density conversion factor from the input units table
                // before the element list is rebound.
                LIB_INSUL_TBL.Convf_InsulD = sReport.INPUT_UNITS_TBL.INSUL_DENSITY_CONVF;
                // Clearing ItemsSource first makes the list re-read sReport.EL_3DMs even when the
                // same collection instance is assigned again.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;
                this.UpdateElementListColumnWidth();
            }

            // The project spec update and the second rebind run only when 3D element rows exist.
            if (sReport.EL_3DMs.Count() > 0)
            {
                #region Update projec spec DB
                if (config_SReport.ISPRJSPECDB.ToBool())
                {
                    // The project spec database object is created once from the configured path
                    // and reused on later calls.
                    if (prjSpecDB_SReport == null)
                    {
                        prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
                    }
                    // Spec tables are loaded only while the line spec list is empty, so later
                    // calls reuse the data already loaded.
                    if (prjSpecDB_SReport.S_LINE_SPEC_TBLs.Count() == 0)
                    {
                        prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
                    }
                    // Only when the spec database is reported available are the project name and
                    // the element values overwritten from it.
                    if (prjSpecDB_SReport.IsSPECDBAvailable)
                    {
                        sReport.PRJ_NAME = prjSpecDB_SReport.PRJ_NAME;
                        // The area and pipe spec flags are passed in as well, matching the
                        // optional grid columns above.
                        EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, prjSpecDB_SReport.S_LINE_SPEC_TBLs, prjSpecDB_SReport.S_PIPE_SPEC_TBLs, config_SReport.CHKAREAUSED.ToBool(), config_SReport.CHKPIPESPECUSED.ToBool());
                    }
                }
                #endregion
                // Rebinds again so the list shows the spec values just written into the elements.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;
                this.UpdateElementListColumnWidth();

                // If review mode is on in the plot view, it is rerun against the refreshed data.
                if (frmSReportPlotView.IsReviewOn)
                {
                    frmSReportPlotView.mnuReview_Click(null, null);
                }
            }
        }
    }
}

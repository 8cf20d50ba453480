/*
 * Copies the main window's option controls into the string settings of Config_SGen and into the
 * static state of EL_PRITERO and Options_IFC, and handles edit, key, paste and copy events for the
 * line, pipe, RB and support grids by passing them to Grid_SGen. UpdateOptions takes a forClosing
 * flag. When it is true, the method only stores values. When it is false, it also refreshes the
 * spec DB labels, can rotate the coordinate tables held by sGen_3D when the north direction has
 * changed, and queues warnings on the Dispatcher. The PCF and IDF line-id handlers call the
 * matching area handlers, so the area controls follow both the radio button and the checkbox.
 * Support grid edits, deletes and pastes enable the apply button and turn it red whenever
 * Grid_SGen reports a change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using S_Gen;
using System.Windows.Controls.Primitives;
using System.Data.OleDb;
using System.Windows.Media.Effects;
using RalleTro;
using RalleTro.Tools;
using RalleTro.IFC;
using static RalleTro.IFC.MyIFC;
using System.Xml.Linq;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {

        #region "Options"

        /// <summary>
        /// Most checkbox states are stored through IsChecked.ToString(), which gives "True" or
        /// "False" and an empty string when IsChecked is null. The Config_SGen assignments run
        /// before the non-closing UI work, so the message and label code below reads values that
        /// are already updated. Pass forClosing as true to skip every step that touches the plot,
        /// labels, tabs or message boxes.
        /// </summary>
        private void UpdateOptions(bool forClosing)
        {
            // These codes end up in OPT_IDF_LINEID and OPT_PCF_LINEID. pcffopt starts at 1, which
            // matches the fallback branch below.
            int lineid = 0;
            int pcffopt = 1;

            // Model Options
            Config_SGen.NORTH_DIR = cmbNorth.Text;
            Config_SGen.ISZUP = chkZAxisVertical.IsChecked.ToString();
            // Calling .Value on IsChecked throws InvalidOperationException if the checkbox is ever
            // left in the indeterminate (null) state, so the checkbox must not be three-state
            // here.
            EL_PRITERO.IsZUp = chkZAxisVertical.IsChecked.Value;
            // The plot view is re-oriented only while the window stays open and a plot window
            // exists.
            if (!forClosing && frmSGenPlot != null)
            {
                PlotTools.SetIsoViewUp(frmSGenPlot.MainViewPort, EL_PRITERO.IsZUp);
            }

            Config_SGen.AMB_TEMP = txtAMB_TEMP.Text;
            Config_SGen.CODE = cmbCode.Text;
            Config_SGen.STANDARD = cmbStandard.Text;
            // Any standard other than "JIS" falls back to ANSI.
            if (Config_SGen.STANDARD == "JIS") EL_PRITERO.GSTD = GSTDs.JIS; else EL_PRITERO.GSTD = GSTDs.ANSI;
            Config_SGen.DFOLDER_MDB = txtDFolder_MDB.Text;
            Config_SGen.DFOLDER_SERVER = txtDFolder_SERVER.Text;
            Config_SGen.DFOLDER_SERVER_AVAIL = chkServer.IsChecked.ToString();
            // check path
            if (chkServer.IsChecked.GetValueOrDefault() && !Directory.Exists(txtDFolder_SERVER.Text))
            {
                Config_SGen.DFOLDER_SERVER_AVAIL = "FALSE";
            }
            Config_SGen.CHKKEEPISOBREAKNODES = chkKeepISOBreakNodes.IsChecked.ToString();

            // Default values
            Config_SGen.DEFAULT_MU = txtMu.Text;
            Config_SGen.DEFAULT_MU_SPL = txtMu_SPL.Text;
            Config_SGen.DEFAULT_MU_GUIDE = txtMu_GUIDE.Text;
            Config_SGen.DEFAULT_MU_LIM = txtMu_LIM.Text;
            Config_SGen.DEFAULT_GAP_GUIDE = txtGap_GUIDE.Text;
            Config_SGen.DEFAULT_GAP_LIM = txtGap_LIM.Text;
            Config_SGen.CHKFORBASESUPP = chkForBaseSupp.IsChecked.ToString();
            Config_SGen.CHKLIMGUIPREFERRED = chkLIMGUIPreferred.IsChecked.ToString();


            // PCF File Option
            if (optLINEID_CA.IsChecked.GetValueOrDefault())
            {
                pcffopt = 0;
                Config_SGen.COMP_PCF_FLUID = cmb_PCF_C_Fluid.Text;
                Config_SGen.COMP_PCF_LINE = cmb_PCF_C_LINE.Text;
                Config_SGen.COMP_PCF_AREA = cmb_PCF_C_AREA.Text;
            }
            else if (optLINEID_PR.IsChecked.GetValueOrDefault())
            {
                pcffopt = 1;
            }
            else if (optLINEID_PCFATT.IsChecked.GetValueOrDefault())
            {
                pcffopt = 2;
                // The prefix appears exactly once whatever the user typed. For example,
                // "ATTRIBUTE12 " becomes "12 " after Replace, then "12" after Trim, then
                // "ATTRIBUTE12". Typing "5" gives "ATTRIBUTE5".
                Config_SGen.ATT_PCF_LINEID = "ATTRIBUTE" + txt_PCF_ATT.Text.Replace("ATTRIBUTE", "").Trim();
            }
            else if (optLINEID_PCFFN.IsChecked.GetValueOrDefault())
            {
                pcffopt = 3;
            }
            else
            {
                pcffopt = 1;   // default
            }
            Config_SGen.CHK_PCF_AREA = chk_PCF_AREA.IsChecked.ToString();
            Config_SGen.CHK_PCF_PIPESPEC = chk_PCF_PIPESPEC.IsChecked.ToString();
            Config_SGen.OPT_PCF_LINEID = pcffopt.ToString();
            Config_SGen.COMP_PCF_RATI = cmb_PCF_RATI.Text;


            // IDF File Option
            if (optLINEID_COMP.IsChecked.GetValueOrDefault())
            {
                lineid = 0;
                Config_SGen.OPT_IDF_LINEID = lineid.ToString();
                Config_SGen.COMP_IDF_FLUID = cmb_IDF_C_FLUID.Text;
                Config_SGen.COMP_IDF_LINE = cmb_IDF_C_LINE.Text;
                Config_SGen.COMP_IDF_AREA = cmb_IDF_C_AREA.Text;
            }
            else if (optLINEID_6.IsChecked.GetValueOrDefault())
            {
                lineid = 1;
                Config_SGen.OPT_IDF_LINEID = lineid.ToString();
            }
            else if (optLINEID_IDFFN.IsChecked.GetValueOrDefault())
            {
                lineid = 3;
                Config_SGen.OPT_IDF_LINEID = lineid.ToString();
            }
            else
            {
                lineid = 2;
                Config_SGen.OPT_IDF_LINEID = lineid.ToString();   // default
            }
            // This writes the same code that the chosen branch already stored. The setting ends
            // with the same value whichever branch ran.
            Config_SGen.OPT_IDF_LINEID = lineid.ToString();
            Config_SGen.CHK_IDF_AREA = chk_IDF_AREA.IsChecked.ToString();
            Config_SGen.CHK_IDF_PIPESPEC = chk_IDF_PIPESPEC.IsChecked.ToString();
            Config_SGen.COMP_IDF_RATI = cmb_IDF_RATI.Text;


            // Node Incr
            Config_SGen.NODE_INCREASEMENT1 = cmbNodeIncreasement1.Text;
            Config_SGen.NODE_INCREASEMENT2 = txtNodeIncreasement2.Text;
            Config_SGen.EQUIP_ANCHOR = chkEquipAnchor.IsChecked.ToString();

            // Project Data
            if (optKG.IsChecked.Value)
            {
                Config_SGen.PRJSPEC_UNIT_FORCE = "KG";
            }
            else
            {
                Config_SGen.PRJSPEC_UNIT_FORCE = "N";
            }
            Config_SGen.CHKDENSITYUNITKGPERCUM = chkDensityUnitKgPerCuM.IsChecked.ToString();

            // Bend Type
            Config_SGen.OPT_BEND_TYPE = chkBendType.IsChecked.ToString();
            Config_SGen.OPT_LIBERAL = chkLiberal.IsChecked.ToString();

            // Density Prop #
            Config_SGen.OPTNTL_PROP1 = optNTL_Prop1.IsChecked.ToString();

            // LDT
            if (optLDT_Local.IsChecked.GetValueOrDefault())
            {
                Config_SGen.PRJSPEC_FLAG = "4";
            }
            else
            {
                Config_SGen.PRJSPEC_FLAG = "3";
            };
            Config_SGen.PRJSPEC_MDB_PATH = txtLDT_MDB.Text;

            // Model Build
            Config_SGen.IGNORESLOPEDEG = txtIgnoreSlope.Text;
            Config_SGen.CHKIGNORESLOPE = chkIgnoreSlope.IsChecked.ToString();
            Config_SGen.CHKNC3658 = chkNC3658.IsChecked.ToString();

            Config_SGen.SPLITEL = txtSplitEL.Text;
            Config_SGen.CHKSPLITEL = chkSplitEL.IsChecked.ToString();

            Config_SGen.CHKINCLUDESUPPORTTAGS = chkIncludeSupportTags.IsChecked.ToString();

            // IFC Config
            string ifcopt = "";

            // For each IFC option, Options_IFC is always updated. The Config_SGen string is
            // assigned only when it differs from the stored text.
            ifcopt = chkInsulT.IsChecked.ToString();
            Options_IFC.IsIncludeInsulT = chkInsulT.IsChecked.Value;
            if (Config_SGen.IFC_ISINCLUDEINSULT != ifcopt)
            {
                Config_SGen.IFC_ISINCLUDEINSULT = ifcopt;
            }

            if (optCircular.IsChecked.GetValueOrDefault())
            {
                // The stored section text is the upper-cased enum name, so Circle is saved as
                // "CIRCLE".
                ifcopt = IFCSections.Circle.ToString().ToUpper();
                Options_IFC.IFCSection = IFCSections.Circle;
            }
            else if (optPentagonal.IsChecked.GetValueOrDefault())
            {
                ifcopt = IFCSections.Pentagon.ToString().ToUpper();
                Options_IFC.IFCSection = IFCSections.Pentagon;
            }
            else if (optHexagonal.IsChecked.GetValueOrDefault())
            {
                ifcopt = IFCSections.Hexagon.ToString().ToUpper();
                Options_IFC.IFCSection = IFCSections.Hexagon;
            }
            else if (optOctagonal.IsChecked.GetValueOrDefault())
            {
                ifcopt = IFCSections.Octagon.ToString().ToUpper();
                Options_IFC.IFCSection = IFCSections.Octagon;
            }
            else
            {
                // Rectangle is used when none of the four other section shapes is checked.
                ifcopt = IFCSections.Rectangle.ToString().ToUpper();
                Options_IFC.IFCSection = IFCSections.Rectangle;
            }
            if (Config_SGen.IFC_SECTION != ifcopt)
            {
                Config_SGen.IFC_SECTION = ifcopt;
            }

            // The background cast requires each colour box to use a SolidColorBrush. Any other
            // brush type throws InvalidCastException. The colour is pushed to Options_IFC, and its
            // hex text is what gets compared and saved.
            System.Windows.Media.Color c1 = ((SolidColorBrush)txtColor1.Background).Color;
            Options_IFC.SetColor1(c1);
            ifcopt = Options_IFC.GetHexStringFromColor(c1);
            if (Config_SGen.IFC_COLOR1 != ifcopt)
            {
                Config_SGen.IFC_COLOR1 = ifcopt;
            }

            System.Windows.Media.Color c2 = ((SolidColorBrush)(txtColor2.Background)).Color;
            Options_IFC.SetColor2(c2);
            ifcopt = Options_IFC.GetHexStringFromColor(c2);
            if (Config_SGen.IFC_COLOR2 != ifcopt)
            {
                Config_SGen.IFC_COLOR2 = ifcopt;
            }

            System.Windows.Media.Color c3 = ((SolidColorBrush)(txtColor3.Background)).Color;
            Options_IFC.SetColor3(c3);
            ifcopt = Options_IFC.GetHexStringFromColor(c3);
            if (Config_SGen.IFC_COLOR3 != ifcopt)
            {
                Config_SGen.IFC_COLOR3 = ifcopt;
            }

            // Everything below touches labels, tabs, message boxes or the sGen_3D tables, so it
            // runs only when the window is not closing.
            if (!forClosing)
            {

                string sCaption = "";
                if (optLDT_Local.IsChecked.GetValueOrDefault())
                {
                    // IsSPECDBAvailable_Local fills sCaption by ref. On failure, that caption is
                    // shown in the warning as the connection string.
                    if (sGen_3D.IsSPECDBAvailable_Local(ref sCaption))
                    {
                        // The label shows only the last backslash-separated part of the path. For
                        // example, "dir\sub\spec.mdb" shows "spec.mdb". A path with no backslash
                        // is shown whole.
                        string[] sXX = txtLDT_MDB.Text.Split('\\');
                        lblPRJ.Visibility = Visibility.Visible;
                        lblPRJNO.Visibility = Visibility.Visible;
                        lblPRJSPECDB.Content = sXX[sXX.Length - 1];
                        lblPRJNO.Content = "";
                    }
                    else
                    {
                        // The UI jumps to the Options tab and its seventh sub-tab (index 6), so
                        // the user lands on the LDT settings that need attention.
                        tcMain.SelectedItem = tbOption;
                        tcOption.SelectedIndex = 6;   // LDT
                        string sMsg = "Local MDB for LDT is not available.";
                        sMsg = sMsg + "\r\nConnection String: [" + sCaption + "]";
                        sMsg = sMsg + "\r\nCustom Config: [" + Config_SGen.CUSTOMCONFIG + "]";
                        // BeginInvoke queues the message box, so it appears only after
                        // UpdateOptions has returned and the tab switch has been applied.
                        Dispatcher.BeginInvoke(new Action(() => System.Windows.MessageBox.Show(sMsg, "Information", MessageBoxButton.OK, MessageBoxImage.Warning)));

                        // adjust UNITS_CII
                        Reset_UNITS_CII();
                    }
                }
                else
                {
                    lblPRJSPECDB.Content = "N/A";
                    lblPRJ.Visibility = Visibility.Collapsed;
                    lblPRJNO.Visibility = Visibility.Collapsed;
                    lblPRJNO.Content = "";

                    // adjust UNITS_CII
                    Reset_UNITS_CII();
                }

                // North Direction change
                if (Config_SGen.NORTH_DIR_USED != Config_SGen.NORTH_DIR && cmdSave.IsEnabled)
                {
                    double dTmp = 0, dTmp1 = 0, dTmp2 = 0, dTmp3 = 0, dTmp4 = 0, dTmp5 = 0;
                    // -Z to -X : x=z z=-x
                    if (Config_SGen.NORTH_DIR_USED == "-Z" && Config_SGen.NORTH_DIR == "-X")
                    {
                        // Worked example: a row with EL_DX=3 and EL_DZ=5 becomes EL_DX=5 and
                        // EL_DZ=-3. The reference vector and every coordinate row are turned the
                        // same way. Temporaries keep the old X until the new Z is written.
                        var sRows = from r in sGen_3D.CII_EL_TBLs select r;
                        foreach (CII_EL_TBL row in sRows)
                        {
                            dTmp = row.EL_DZ;
                            dTmp1 = row.EL_DX * -1;
                            dTmp2 = row.EL_REF_VZ;
                            dTmp3 = row.EL_REF_VX * -1;
                            row.EL_DX = dTmp;
                            row.EL_DZ = dTmp1;
                            row.EL_REF_VX = dTmp2;
                            row.EL_REF_VZ = dTmp3;
                        }

                        var sRows2 = from r in sGen_3D.CII_COOR_TBLs select r;
                        foreach (CII_COOR_TBL row in sRows2)
                        {
                            dTmp = row.COOR_Z;
                            dTmp1 = row.COOR_X * -1;
                            row.COOR_X = dTmp;
                            row.COOR_Z = dTmp1;
                        }
                    }
                    // -X to -Z : x=-z z=x
                    else if (Config_SGen.NORTH_DIR_USED == "-X" && Config_SGen.NORTH_DIR == "-Z")
                    {
                        // This branch is the inverse of the one above. EL_DX=5 and EL_DZ=-3 give
                        // EL_DX=3 and EL_DZ=5 again, so switching -Z to -X and back restores the
                        // original values.
                        var sRows = from r in sGen_3D.CII_EL_TBLs select r;
                        foreach (CII_EL_TBL row in sRows)
                        {
                            dTmp = row.EL_DZ * -1;
                            dTmp1 = row.EL_DX;
                            dTmp2 = row.EL_REF_VZ * -1;
                            dTmp3 = row.EL_REF_VX;
                            row.EL_DX = dTmp;
                            row.EL_DZ = dTmp1;
                            row.EL_REF_VX = dTmp2;
                            row.EL_REF_VZ = dTmp3;
                        }

                        var sRows2 = from r in sGen_3D.CII_COOR_TBLs select r;
                        foreach (CII_COOR_TBL row in sRows2)
                        {
                            dTmp = row.COOR_Z * -1;
                            dTmp1 = row.COOR_X;
                            row.COOR_X = dTmp;
                            row.COOR_Z = dTmp1;
                        }
                    }
                }
                // The used direction is recorded even when no rotation ran. A later change is
                // therefore measured from this value.
                Config_SGen.NORTH_DIR_USED = Config_SGen.NORTH_DIR;



                // When cmdSave is enabled, a reminder is queued on the Dispatcher after every
                // non-closing option update, whether or not any option actually changed.
                if (cmdSave.IsEnabled)
                {
                    Dispatcher.BeginInvoke(new Action(() => System.Windows.MessageBox.Show("Please reselect PCF/IDF files to apply changed options if any.", "Information", MessageBoxButton.OK, MessageBoxImage.Warning)));
                }
            }
        }
        #endregion

        /// <summary>
        /// Enabling is recomputed from the current states of both the CA and PCFATT radio buttons,
        /// not from the sender. The fluid and line combos follow CA, and the attribute text box
        /// follows PCFATT. The area handler runs last so the area combo reflects the new option.
        /// </summary>
        private void optLINEID_CA_Click(object sender, RoutedEventArgs e)
        {
            if (optLINEID_CA.IsChecked.GetValueOrDefault())
            {
                lbl_PCF_C_Fluid.IsEnabled = true;
                cmb_PCF_C_Fluid.IsEnabled = true;
                lbl_PCF_C_LINE.IsEnabled = true;
                cmb_PCF_C_LINE.IsEnabled = true;
            }
            else
            {
                lbl_PCF_C_Fluid.IsEnabled = false;
                cmb_PCF_C_Fluid.IsEnabled = false;
                lbl_PCF_C_LINE.IsEnabled = false;
                cmb_PCF_C_LINE.IsEnabled = false;
            }

            if (optLINEID_PCFATT.IsChecked.GetValueOrDefault())
            {
                txt_PCF_ATT.IsEnabled = true;
            }
            else
            {
                txt_PCF_ATT.IsEnabled = false;
            }

            chk_PCF_AREA_Click(sender, e);
        }

        private void chk_PCF_AREA_Click(object sender, RoutedEventArgs e)
        {
            // The area combo is usable only when the area box is ticked and the CA option is
            // chosen. Either one alone keeps it disabled.
            if (chk_PCF_AREA.IsChecked.GetValueOrDefault() && optLINEID_CA.IsChecked.GetValueOrDefault())
            {
                lbl_PCF_C_AREA.IsEnabled = true;
                cmb_PCF_C_AREA.IsEnabled = true;
            }
            else
            {
                lbl_PCF_C_AREA.IsEnabled = false;
                cmb_PCF_C_AREA.IsEnabled = false;
            }
        }

        private void chk_PCF_PIPESPEC_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// The fluid and line combos follow the COMP option. The IDF area handler then runs so the
        /// area controls follow the new state.
        /// </summary>
        private void optLINEID_COMP_Click(object sender, RoutedEventArgs e)
        {
            if (optLINEID_COMP.IsChecked.GetValueOrDefault())
            {
                lbl_IDF_C_Fluid.IsEnabled = true;
                cmb_IDF_C_FLUID.IsEnabled = true;
                lbl_IDF_C_LINE.IsEnabled = true;
                cmb_IDF_C_LINE.IsEnabled = true;
            }
            else
            {
                lbl_IDF_C_Fluid.IsEnabled = false;
                cmb_IDF_C_FLUID.IsEnabled = false;
                lbl_IDF_C_LINE.IsEnabled = false;
                cmb_IDF_C_LINE.IsEnabled = false;
            }

            chk_IDF_AREA_Click(sender, e);
        }

        private void chk_IDF_AREA_Click(object sender, RoutedEventArgs e)
        {
            // The IDF area combo requires both the area checkbox and the COMP option, the same
            // rule as the PCF area combo.
            if (chk_IDF_AREA.IsChecked.GetValueOrDefault() && optLINEID_COMP.IsChecked.GetValueOrDefault())
            {
                lbl_IDF_C_AREA.IsEnabled = true;
                cmb_IDF_C_AREA.IsEnabled = true;
            }
            else
            {
                lbl_IDF_C_AREA.IsEnabled = false;
                cmb_IDF_C_AREA.IsEnabled = false;
            }
        }

        /// <summary>
        /// The weight base is "3D", "AP", or "C2" when neither of the first two is checked. The
        /// caption text changes only for AP and C2, so selecting 3D keeps whatever caption was set
        /// last.
        /// </summary>
        private void OptRB_3D_Checked(object sender, RoutedEventArgs e)
        {
            if (optRB_3D.IsChecked.GetValueOrDefault())
            {
                Config_SGen.RB_WEIGHT_BASE = "3D";
            }
            else if (optRB_AP.IsChecked.GetValueOrDefault())
            {
                Config_SGen.RB_WEIGHT_BASE = "AP";
                txtColorC2.Text = " Values from AutoPIPE";
            }
            else
            {
                Config_SGen.RB_WEIGHT_BASE = "C2";
                txtColorC2.Text = " Values from CAESARII";
            }

            // 단위 및 무게기준 변경
            bool bChange = true;
            // bChange is passed as true, and the RB grid display is then recomputed by Grid_SGen
            // for the selected weight base. The grid gets focus back afterwards.
            Grid_SGen.DisplayOption_RB(grdRB, ref bChange, ref txtRBUnit);
            grdRB.Focus();
        }

        private void grdLine_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
        }

        private void grdPipe_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
        }

        private void grdRB_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
        }

        private void grdSupp_ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The grid is passed by ref along with the edit event, and Grid_SGen applies the edited
        /// value.
        /// </summary>
        private void grdLine_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Grid_SGen.GrdLine_CellEdited(ref grdLine, e);
        }

        private void grdPipe_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Grid_SGen.GrdPipe_CellEdited(ref grdPipe, e);
        }

        private void grdRB_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            Grid_SGen.GrdRB_CellEdited(ref grdRB, e);
        }

        private void grdSupp_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // After the edit is applied, the apply button is enabled and turned red if Grid_SGen
            // reports a support change. Nothing here disables it again.
            Grid_SGen.GrdSupp_CellEdited(ref grdSupp, e);
            if (Grid_SGen.IsSupportChanged(grdSupp)) {
                cmdSupportApply.IsEnabled = true;
                cmdSupportApply.Foreground = Brushes.Red;
            };
        }

        private void grdLine_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete clears through Grid_SGen and then reselects the cell at the stored RowN_Line
            // and ColN_Line indices.
            if (e.Key == Key.Delete)
            {
                Grid_SGen.GrdLine_Clear(grdLine);
                Grid_SGen.SelectCellByIndex(grdLine, Grid_SGen.RowN_Line, Grid_SGen.ColN_Line);
            }
            else
            {
                if (grdLine.SelectedCells.Count == 1)
                {
                    bool bEdit = Grid_SGen.IsEditing(grdLine);
                    // With a single cell in edit mode, an arrow key or Shift without Control
                    // commits the edit before the grid moves. The non-short-circuit | only
                    // evaluates every comparison; the result is the same as with ||.
                    if (bEdit && (e.Key == Key.Up | e.Key == Key.Down | e.Key == Key.Left | e.Key == Key.Right | e.Key == Key.RightShift | e.Key == Key.LeftShift) && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    {
                        grdLine.CommitEdit();
                    };
                };
            };
        }

        private void grdPipe_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the other grids, the pipe grid ignores Delete while the single selected cell
            // is being edited. This lets Delete act inside the editor instead of clearing cells.
            // With several cells selected, it clears at once.
            if (e.Key == Key.Delete)
            {
                if (grdPipe.SelectedCells.Count == 1)
                {
                    // Every selected item must be a GRD_PIPE. The cell is then found by that row
                    // ID and the column's display index.
                    int id = (grdPipe.SelectedCells[0].Item as GRD_PIPE).ID;
                    int colN = grdPipe.SelectedCells[0].Column.DisplayIndex;
                    DataGridCell cell = Grid_SGen.GetCell(grdPipe, id, colN);

                    if (!cell.IsEditing) Grid_SGen.GrdPipe_Clear(grdPipe);
                }
                else
                {
                    Grid_SGen.GrdPipe_Clear(grdPipe);
                }
            }
            else
            {
                if (grdPipe.SelectedCells.Count == 1)
                {
                    // For a single selected cell, any key other than arrows or Shift, and without
                    // Control, starts editing. This lets typing go straight into the cell.
                    if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.RightShift && e.Key != Key.LeftShift && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    {
                        grdPipe.BeginEdit();
                    }
                }
            }
        }

        private void grdRB_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Delete clears the selection through Grid_SGen and then returns the cursor to the
                // stored RowN_RB and ColN_RB position.
                Grid_SGen.GrdRB_Clear(grdRB);
                Grid_SGen.SelectCellByIndex(grdRB, Grid_SGen.RowN_RB, Grid_SGen.ColN_RB);
            }
            else
            {
                if (grdRB.SelectedCells.Count == 1)
                {
                    bool bEdit = Grid_SGen.IsEditing(grdRB);
                    // Same rule as the line grid: an arrow or Shift press while editing a single
                    // cell commits the edit, unless Control is held.
                    if (bEdit && (e.Key == Key.Up | e.Key == Key.Down | e.Key == Key.Left | e.Key == Key.Right | e.Key == Key.RightShift | e.Key == Key.LeftShift) && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    {
                        grdRB.CommitEdit();
                    };
                };
            };
        }

        private void grdSupp_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // After clearing, the stored position is reselected. The apply button is enabled
                // and turned red if the support data now differs.
                Grid_SGen.GrdSupp_Clear(grdSupp);
                Grid_SGen.SelectCellByIndex(grdSupp, Grid_SGen.RowN_Supp, Grid_SGen.ColN_Supp);
                if (Grid_SGen.IsSupportChanged(grdSupp))
                {
                    cmdSupportApply.IsEnabled = true;
                    cmdSupportApply.Foreground = Brushes.Red;
                };
            }
            else
            {
                if (grdSupp.SelectedCells.Count == 1)
                {
                    bool bEdit = Grid_SGen.IsEditing(grdSupp);
                    // An arrow or Shift press without Control commits an in-progress single-cell
                    // edit so the value is kept when moving.
                    if (bEdit && (e.Key == Key.Up | e.Key == Key.Down | e.Key == Key.Left | e.Key == Key.Right | e.Key == Key.RightShift | e.Key == Key.LeftShift) && !((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
                    {
                        grdSupp.CommitEdit();
                    };
                };
            };
        }

        private void grdLine_KeyDown(object sender, KeyEventArgs e)
        {
            string sResult = "";
            // Ctrl+V pastes through Grid_SGen. A non-empty sResult means the paste reported
            // problems and is shown as an error box before the cursor is reselected.
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                Grid_SGen.GrdLine_Paste(grdLine, ref sResult);
                if (sResult != "") System.Windows.MessageBox.Show(sResult, "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                Grid_SGen.SelectCellByIndex(grdLine, Grid_SGen.RowN_Line, Grid_SGen.ColN_Line);
            };
        }

        private void grdPipe_KeyDown(object sender, KeyEventArgs e)
        {
            string sResult = "";
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                // Paste errors are reported the same way. The pipe grid then just takes focus
                // instead of reselecting a stored cell.
                Grid_SGen.GrdPipe_Paste(grdPipe, ref sResult);
                if (sResult != "") System.Windows.MessageBox.Show(sResult, "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                grdPipe.Focus();
            };
        }

        private void grdRB_KeyDown(object sender, KeyEventArgs e)
        {
            string sResult = "";
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                // An RB paste reports errors, if any, and then returns the cursor to the stored
                // RowN_RB and ColN_RB position.
                Grid_SGen.GrdRB_Paste(grdRB, ref sResult);
                if (sResult != "") System.Windows.MessageBox.Show(sResult, "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                Grid_SGen.SelectCellByIndex(grdRB, Grid_SGen.RowN_RB, Grid_SGen.ColN_RB);
            };
        }

        private void grdSupp_KeyDown(object sender, KeyEventArgs e)
        {
            string sResult = "";
            if (e.Key == Key.V && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                // After pasting, the stored cell is reselected and the support data is checked, so
                // a paste can also enable and redden the apply button.
                Grid_SGen.GrdSupp_Paste(grdSupp, ref sResult);
                if (sResult != "") System.Windows.MessageBox.Show(sResult, "Error", System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                Grid_SGen.SelectCellByIndex(grdSupp, Grid_SGen.RowN_Supp, Grid_SGen.ColN_Supp);
                if (Grid_SGen.IsSupportChanged(grdSupp))
                {
                    cmdSupportApply.IsEnabled = true;
                    cmdSupportApply.Foreground = Brushes.Red;
                };
            };
        }

        private void grdPipe_Copy(object sender, ExecutedRoutedEventArgs e)
        {
            string sResult = "";
            // Any text written to sResult by the copy is not shown to the user.
            Grid_SGen.GrdPipe_Copy(grdPipe, ref sResult);
        }
    }
}

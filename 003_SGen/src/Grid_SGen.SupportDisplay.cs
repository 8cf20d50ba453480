/*
 * Builds the WPF grid that shows support (restraint) settings and fills the lists behind it. It
 * also reverts selected cells in the line and pipe grids. GrdSupp_List_Create reads
 * sGen.REF_REST_TBLs into two parallel static lists, gRD_SUPP_BASE and gRD_SUPP_NOW, and overlays
 * user values from USER_REST_TBL onto NOW only. It then turns dummy supports that lack details
 * back into plain rests and snapshots NOW into gRD_SUPP_BACKUP. DisplayOption_SUPPORT binds
 * gRD_SUPP_NOW to a DataGrid and rebuilds its columns and choice lists. The line and pipe clear
 * methods use each row's ID as an index into both the NOW and BASE lists, so IDs must match list
 * positions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Data.OleDb;
using System.Collections.Generic;
using System;
using static RalleTro.Tools.MyFunctions;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        #region Support
        /// <summary>
        /// Rebuilds the support grid from scratch: it sets the unit label, prepares the TYPE and
        /// DUMMY SIZE choice lists, rebinds gRD_SUPP_NOW, replaces all columns with seven new ones,
        /// and marks the grid's coloring as stale.
        /// </summary>
        public static void DisplayOption_SUPPORT(DataGrid grdSupp, ref bool zeroDatatoShow, ref TextBlock txtUnit)
        {
            int i = 0; string str1 = ""; string str2 = "";

            // ToUpper makes the unit match case-insensitive. The four SI settings and MIXED-1 show
            // millimetres, and any other value, including an unknown one, falls to inches.
            switch (sGen.config_SGen.UNITS_CII.ToUpper())
            {
                case "SI-KPA":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                case "MIXED-1":
                    str1 = "mm";
                    break;
                default:
                    str1 = "inch";
                    break;
            }
            txtUnit.Text = "Unit: " + str1;

            // the combo box values for the combo box
            var test1 = new List<string>() {
                (EL_PRITERO.IsZUp? "+Z" : "+Y"), "GUIDE", "LIM", "X", "Y", "Z", "U-BOLT/HOLD-DOWN(GUIDE)", "U-BOLT/HOLD-DOWN(GUIDE & LIM)", "3-WAY(GUIDE & LIM)",
                (EL_PRITERO.IsZUp? "3-WAY(X & Y)" : "3-WAY(X & Z)"), "SLIDING PAD", "SLIDING PAD FOR GUIDE", "SLIDING PAD FOR LIM",
                "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES", "SPRING HANGER", "FULL ANCHOR",
                (EL_PRITERO.IsZUp? "RESTING(+Z) FOR RISER" : "RESTING(+Y) FOR RISER"), "PICK-UP FOR OTHER", "XSNB", "YSNB", "ZSNB", "+X",(EL_PRITERO.IsZUp? "+Y" : "+Z"),"-X","-Y","-Z",
                "+XROD", "+YROD", "+ZROD", "-XROD", "-YROD", "-ZROD", "YROD", "NOT VALID" };

            // The two pad-for-guide and pad-for-limit choices stay in the list only for one
            // licensed company. A row that already holds one of these strings still keeps its
            // text, because the TYPE column binds text rather than a selected item.
            if (MyLicense.Company != Companies.ZALNONEX3)
            {
                test1.Remove("SLIDING PAD FOR GUIDE");
                test1.Remove("SLIDING PAD FOR LIM");
            }
            var test2 = new List<string>();
            // Each code from 004 to 154, zero-padded to three digits, goes through PSize_NPS.
            // Results that are empty or equal to "5" are dropped, and every other result gets an
            // inch mark, e.g. a result of "2" becomes the choice 2".
            for (i = 4; i <= 154; i++)
            {
                str2 = i.ToString("000").PSize_NPS();
                if (str2 != "" && str2 != "5")
                    test2.Add(str2 + "\"");
            }

            // Setting ItemsSource to null first makes the grid rebind even when the same list
            // instance is assigned again.
            grdSupp.ItemsSource = null;
            grdSupp.ItemsSource = gRD_SUPP_NOW;

            grdSupp.CanUserAddRows = false;
            grdSupp.CanUserDeleteRows = false;
            grdSupp.CanUserReorderColumns = false;
            grdSupp.CanUserSortColumns = false;
            // Clearing first lets this method run repeatedly without adding duplicate columns.
            grdSupp.Columns.Clear();

            // The tag identifies the row and comes from the reference data, so its column is
            // read-only and grey, sized to content with at least 100 pixels.
            var txc = new DataGridTextColumn
            {
                Header = "TAG",
                Binding = new System.Windows.Data.Binding("TAG"),
                IsReadOnly = true,
                CellStyle = SetStyleFBColor(typeof(DataGridCell), Brushes.Black, System.Windows.Media.Colors.Silver, true)
            };
            grdSupp.Columns.Add(txc);
            grdSupp.Columns[grdSupp.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdSupp.Columns[grdSupp.Columns.Count - 1].MinWidth = 100;

            Style stylex, stylex1, stylecb, stylecb1; Setter setx;
            DataGridComboBoxColumn cbox;

            // Two styles are needed because a display cell renders a TextBlock while an editing
            // cell renders a TextBox. Both right-align the numeric columns.
            stylex = new Style(typeof(TextBlock)); setx = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right); stylex.Setters.Add(setx);
            stylex1 = new Style(typeof(TextBox)); setx = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right); stylex1.Setters.Add(setx);

            // The left-aligned combo style is used for text choices (type, class option), and the
            // right-aligned one is used for the pipe-size choice.
            stylecb = new Style(typeof(ComboBox));
            setx = new Setter(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Left); stylecb.Setters.Add(setx);
            setx = new Setter(Control.PaddingProperty, new Thickness(0, 0, 0, 0)); stylecb.Setters.Add(setx);

            stylecb1 = new Style(typeof(ComboBox));
            setx = new Setter(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Right); stylecb1.Setters.Add(setx);
            setx = new Setter(Control.PaddingProperty, new Thickness(0, 0, 0, 0)); stylecb1.Setters.Add(setx);


            // TextBinding writes the chosen string straight into the row's TYPE property. The rest
            // of this file compares TYPE as plain text, e.g. against "GUIDE" or the dummy names.
            cbox = new DataGridComboBoxColumn
            {
                Header = "TYPE",
                TextBinding = new System.Windows.Data.Binding("TYPE"),
                ElementStyle = stylecb,
                EditingElementStyle = stylecb,
                ItemsSource = test1
            };
            grdSupp.Columns.Add(cbox);
            grdSupp.Columns[grdSupp.Columns.Count - 1].MinWidth = 180;


            txc = new DataGridTextColumn
            {
                Header = "FRICTION",
                Binding = new System.Windows.Data.Binding("MU"),
                ElementStyle = stylex,
                EditingElementStyle = stylex1
            };
            grdSupp.Columns.Add(txc);

            txc = new DataGridTextColumn
            {
                Header = "GAP",
                Binding = new System.Windows.Data.Binding("GAP"),
                ElementStyle = stylex,
                EditingElementStyle = stylex1
            };
            grdSupp.Columns.Add(txc);

            cbox = new DataGridComboBoxColumn
            {
                Header = "DUMMY SIZE",
                TextBinding = new System.Windows.Data.Binding("DSIZE"),
                ElementStyle = stylecb1,
                EditingElementStyle = stylecb1,
                ItemsSource = test2
            };
            grdSupp.Columns.Add(cbox);

            txc = new DataGridTextColumn
            {
                Header = "DUMMY LENGTH",
                Binding = new System.Windows.Data.Binding("DLEN"),
                ElementStyle = stylex,
                EditingElementStyle = stylex1
            };
            grdSupp.Columns.Add(txc);

            // Two class choices only; GrdSupp_List_Create maps stored class code 0 and 1 to these
            // same strings.
            string[] test3 = new string[] { "SAME AS RUN PIPE", "[DUM]" };
            cbox = new DataGridComboBoxColumn
            {
                Header = "DUMMY CLASS OPTION",
                TextBinding = new System.Windows.Data.Binding("DPCLASS"),
                ElementStyle = stylecb,
                EditingElementStyle = stylecb,
                ItemsSource = test3
            };
            grdSupp.Columns.Add(cbox);

            grdSupp.RowHeight = 20;
            // Marks the support grid's cell coloring as needing an update after the rebuild.
            Color_Updated_Supp = false;
        }
        /// <summary>
        /// Rebuilds the support lists in stages. Reference rows become BASE and NOW entries,
        /// USER_REST_TBL values override NOW, incomplete dummies are downgraded, and NOW is copied
        /// to the backup. BASE keeps the reference-derived values without user changes.
        /// </summary>
        public static void GrdSupp_List_Create()
        {
            // Default friction and gap values from the configuration; they fill GUIDE and LIM rows
            // whose values are still empty, and downgraded dummies get the default friction.
            double fr = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_MU);
            double frSPL = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_MU_SPL);
            double frGuide = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_MU_GUIDE);
            double frLim = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_MU_LIM);
            double gpGuide = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_GAP_GUIDE);
            double gpLim = StringExtensions.ToDouble(sGen.config_SGen.DEFAULT_GAP_LIM);
            string units = sGen.config_SGen.UNITS_CII;

            // This removes untagged rows from the shared reference list itself, not just from this
            // method's view of it.
            sGen.REF_REST_TBLs.RemoveAll(r => r.REST_TAG == "");

            gRD_SUPP_BASE.Clear(); gRD_SUPP_NOW.Clear(); gRD_SUPP_USER.Clear();

            string[] dummies = { "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES" };

            // The type condition is false only for REST_TYPE 1000, since 1000 is neither at most
            // 20 nor 28. Distinct works on all eight projected fields, so one tag that appears
            // with different values yields several rows. Ordering by tag makes IDs follow tag
            // order.
            var templist1 = sGen.REF_REST_TBLs.Where(r => (r.REST_TAG != "") && (r.REST_TYPE != 1000 || r.REST_TYPE <= 20 || r.REST_TYPE == 28))
       .OrderBy(r => r.REST_TAG).Select(r => new { r.REST_TAG, r.REST_TYPE, r.REST_MU, r.REST_GAP, r.REST_D_PSIZE2, r.REST_D_LEN, r.REST_D_CLA, r.REST_D_BYUSER })
       .Distinct();

            foreach (var ss in templist1)
            {
                // BASE and NOW grow together, so entry k in both lists has ID k and the same tag.
                // The clear methods look rows up by using the ID as an index.
                gRD_SUPP_BASE.Add(new GRD_SUPP());
                var gp = gRD_SUPP_BASE[gRD_SUPP_BASE.Count - 1];
                gp.ID = gRD_SUPP_BASE.Count - 1;
                gp.TAG = ss.REST_TAG;

                gRD_SUPP_NOW.Add(new GRD_SUPP());
                var gpx = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1];
                gpx.ID = gRD_SUPP_NOW.Count - 1;
                gpx.TAG = ss.REST_TAG;
                // Converts the numeric restraint code into the grid's TYPE text and fills MU and
                // GAP only for codes that carry them. Codes such as anchor, snubbers and rods set
                // TYPE alone.
                switch (ss.REST_TYPE)
                {
                    // Code 14 with Y up (and 15 with Z up) is the vertical rest. REST_D_BYUSER 0
                    // to 3 picks a plain rest or one of the three dummy kinds, and any other value
                    // leaves TYPE unassigned here. No gap is set in this branch. With the other
                    // axis up, the code is shown as a plain +Y or +Z rest with gap.
                    case 14:
                        if (!EL_PRITERO.IsZUp)
                        {
                            switch (ss.REST_D_BYUSER)
                            {
                                case 0:
                                    gpx.TYPE = "+Y"; break;
                                case 1:
                                    gpx.TYPE = "BASE SUPPORT"; break;
                                case 2:
                                    gpx.TYPE = "HORIZONTAL DUMMY"; break;
                                case 3:
                                    gpx.TYPE = "HORIZONTAL TWO DUMMIES"; break;
                            }
                            gpx.MU = ss.REST_MU.ToString();
                        }
                        else
                        {
                            gpx.TYPE = "+Y"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        }
                        break;
                    case 15:
                        if (EL_PRITERO.IsZUp)
                        {
                            switch (ss.REST_D_BYUSER)
                            {
                                case 0:
                                    gpx.TYPE = "+Z"; break;
                                case 1:
                                    gpx.TYPE = "BASE SUPPORT"; break;
                                case 2:
                                    gpx.TYPE = "HORIZONTAL DUMMY"; break;
                                case 3:
                                    gpx.TYPE = "HORIZONTAL TWO DUMMIES"; break;
                            }
                            gpx.MU = ss.REST_MU.ToString();
                        }
                        else
                        {
                            gpx.TYPE = "+Z"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        }
                        break;
                    case 8:
                        gpx.TYPE = "GUIDE"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case -8:
                        gpx.TYPE = "U-BOLT/HOLD-DOWN(GUIDE)"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case -9:
                        gpx.TYPE = "U-BOLT/HOLD-DOWN(GUIDE & LIM)"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case -3:
                        gpx.TYPE = "3-WAY(GUIDE & LIM)"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case -2:
                        gpx.TYPE = EL_PRITERO.IsZUp ? "3-WAY(X & Y)" : "3-WAY(X & Z)"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 9:
                        gpx.TYPE = "LIM"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 2:
                        gpx.TYPE = "X"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 3:
                        // Gap is kept for Y only when Z is up, and for Z only when Y is up, so it
                        // is set only for the horizontal axis of the two. The -Y and -Z cases
                        // follow the same rule.
                        gpx.TYPE = "Y"; gpx.MU = ss.REST_MU.ToString(); if (EL_PRITERO.IsZUp) gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 4:
                        gpx.TYPE = "Z"; gpx.MU = ss.REST_MU.ToString(); if (!EL_PRITERO.IsZUp) gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case -1:
                        gpx.TYPE = "SLIDING PAD"; gpx.MU = ss.REST_MU.ToString();
                        break;
                    case -108:
                        gpx.TYPE = "SLIDING PAD FOR GUIDE"; gpx.MU = ss.REST_MU.ToString();
                        break;
                    case -109:
                        gpx.TYPE = "SLIDING PAD FOR LIM"; gpx.MU = ss.REST_MU.ToString();
                        break;
                    case -1000:
                        gpx.TYPE = "SPRING HANGER";
                        break;
                    case 1:
                        gpx.TYPE = "FULL ANCHOR";
                        break;
                    case -10:
                        gpx.TYPE = "NOT VALID";
                        break;
                    case -100:
                        gpx.TYPE = "PICK-UP FOR OTHER";
                        break;
                    case -114:
                        gpx.TYPE = EL_PRITERO.IsZUp ? "RESTING(+Z) FOR RISER" : "RESTING(+Y) FOR RISER";
                        gpx.MU = ss.REST_MU.ToString();
                        break;
                    case 10:
                        gpx.TYPE = "XSNB";
                        break;
                    case 11:
                        gpx.TYPE = "YSNB";
                        break;
                    case 12:
                        gpx.TYPE = "ZSNB";
                        break;
                    case 13:
                        gpx.TYPE = "+X"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 16:
                        gpx.TYPE = "-X"; gpx.MU = ss.REST_MU.ToString(); gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 17:
                        gpx.TYPE = "-Y"; gpx.MU = ss.REST_MU.ToString(); if (EL_PRITERO.IsZUp) gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 18:
                        gpx.TYPE = "-Z"; gpx.MU = ss.REST_MU.ToString(); if (!EL_PRITERO.IsZUp) gpx.GAP = ss.REST_GAP.ToString();
                        break;
                    case 28:
                        gpx.TYPE = "YROD"; break;
                    case 30:
                        gpx.TYPE = "+XROD"; break;
                    case 31:
                        gpx.TYPE = "+YROD"; break;
                    case 32:
                        gpx.TYPE = "+ZROD"; break;
                    case 33:
                        gpx.TYPE = "-XROD"; break;
                    case 34:
                        gpx.TYPE = "-YROD"; break;
                    case 35:
                        gpx.TYPE = "-ZROD"; break;
                    // Any unlisted code, e.g. 7 or 19, shows as "+Y" with friction, whichever axis
                    // is up.
                    default:
                        gpx.TYPE = "+Y"; gpx.MU = ss.REST_MU.ToString(); break;
                }
                // Dummy details are filled whenever REST_D_BYUSER is nonzero, whatever the type.
                // Class codes other than 0 and 1 leave DPCLASS as it was.
                if (ss.REST_D_BYUSER != 0)
                {
                    gpx.DSIZE = ss.REST_D_PSIZE2.PSize_NPS() + "\"";
                    gpx.DLEN = ss.REST_D_LEN.Val().ToString();
                    switch (ss.REST_D_CLA)
                    {
                        case 0:
                            gpx.DPCLASS = "SAME AS RUN PIPE"; break;
                        case 1:
                            gpx.DPCLASS = "[DUM]"; break;
                    }
                }

                // BASE receives the values before user overrides are applied, so it holds what the
                // reference data alone gives. GrdLine_Clear and GrdPipe_Clear use the BASE lists
                // of their own grids in the same way.
                gp.TYPE = gpx.TYPE;
                gp.MU = gpx.MU;
                gp.GAP = gpx.GAP;
                gp.DSIZE = gpx.DSIZE;
                gp.DLEN = gpx.DLEN;
                gp.DPCLASS = gpx.DPCLASS;
            }

            // Apply user defined Restraint values (If previous Job was done, values in USER_REST_TBL are used)
            if (sGen.ConnDB_User != null)
            {
                // Loads stored user values for the current job. Rows whose type text contains a
                // comma are skipped, and rows with a null type are kept. OleDb binds the ?
                // placeholder by position, and a null job number is sent as an empty string.
                gRD_SUPP_USER.Clear();
                string strSQL = "Select * From USER_REST_TBL Where JOBNO = ?" +
                    " And (IsNull(REST_TYPE_STR) Or REST_TYPE_STR Not Like '%,%')";
                var cmd = new OleDbCommand(strSQL, sGen.ConnDB_User);
                cmd.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                var DBReader = cmd.ExecuteReader();
                while (DBReader.Read())
                {
                    gRD_SUPP_USER.Add(new GRD_SUPP());
                    var dbg = gRD_SUPP_USER[gRD_SUPP_USER.Count - 1];
                    dbg.ID = gRD_SUPP_USER.Count - 1;
                    dbg.TAG = DBReader["REST_TAG"].ToString();
                    dbg.TYPE = DBToStr(DBReader["REST_TYPE_STR"], "");
                    dbg.MU = DBToStr(DBReader["REST_MU"], "");
                    dbg.GAP = DBToStr(DBReader["REST_GAP"], "");
                    dbg.DSIZE = DBToStr(DBReader["REST_D_PSIZE"], "");
                    dbg.DLEN = DBToStr(DBReader["REST_D_LENGTH"], "");
                    dbg.DPCLASS = DBToStr(DBReader["REST_D_CLASSOPT"], "");
                    // A stored size or length without a class option gets the run-pipe class, so
                    // the dummy check below does not see it as incomplete because of the class
                    // alone.
                    if ((dbg.DSIZE != "" || dbg.DLEN != "") && dbg.DPCLASS == "") dbg.DPCLASS = "SAME AS RUN PIPE";
                }
                DBReader.Close(); DBReader = null;
            }

            // Overlays user values onto NOW in ID order. The first user row with a matching tag
            // wins, and only its nonempty fields replace the computed ones.
            var SuppListSorted1 = gRD_SUPP_NOW.OrderBy(r => r.ID);
            foreach (var x in SuppListSorted1)
            {
                var srCon = gRD_SUPP_USER.Where(r => r.TAG == x.TAG).FirstOrDefault();
                if (srCon != null)
                {
                    if (srCon.TYPE != "") x.TYPE = srCon.TYPE;
                    if (srCon.MU != "") x.MU = srCon.MU;
                    if (srCon.GAP != "") x.GAP = srCon.GAP;
                    if (srCon.DSIZE != "") x.DSIZE = srCon.DSIZE;
                    if (srCon.DLEN != "") x.DLEN = srCon.DLEN;
                    if (srCon.DPCLASS != "") x.DPCLASS = srCon.DPCLASS;

                    // These rules look at the user row's TYPE, not the merged one. NOT VALID and
                    // PICK-UP FOR OTHER clear friction and gap. GUIDE and LIM fill defaults only
                    // where the merged value is still an empty string. For example, a reference MU
                    // of "0.3" under a user GUIDE row with empty MU stays "0.3".
                    if (srCon.TYPE == "NOT VALID" || srCon.TYPE == "PICK-UP FOR OTHER")
                    {
                        x.MU = "";
                        x.GAP = "";
                    }
                    else if (srCon.TYPE == "GUIDE")
                    {
                        if (x.MU == "") x.MU = frGuide.ToString();
                        if (x.GAP == "") x.GAP = gpGuide.ToString();
                    }
                    else if (srCon.TYPE == "LIM")
                    {
                        if (x.MU == "") x.MU = frLim.ToString();
                        if (x.GAP == "") x.GAP = gpLim.ToString();
                    }
                }
            }

            // A dummy-type row needs size, length and class all nonempty. If any is empty, the row
            // becomes the plain vertical rest for the current up axis, gets the default friction,
            // and loses all dummy fields. GAP is left unchanged.
            var SuppList = gRD_SUPP_NOW.Where(r => dummies.Any(rr => rr == r.TYPE)).Select(r => r.ID);
            foreach (var t in SuppList)
            {
                var srCon = gRD_SUPP_NOW.Where(r => r.ID == t).First();
                if ((srCon.DSIZE == "") || (srCon.DLEN == "") || (srCon.DPCLASS == ""))
                {
                    srCon.TYPE = (EL_PRITERO.IsZUp ? "+Z" : "+Y");
                    srCon.MU = fr.ToString();
                    srCon.DSIZE = "";
                    srCon.DLEN = "";
                    srCon.DPCLASS = "";
                }
            }
            // The snapshot is taken after all overrides and downgrades, so the backup matches NOW
            // as finally built.
            BackUp_gRD_SUPP_NOW();
        }
        /// <summary>
        /// Replaces gRD_SUPP_BACKUP with new GRD_SUPP objects ordered by ID. Edits made afterwards
        /// to rows in NOW do not change the backup rows.
        /// </summary>
        public static void BackUp_gRD_SUPP_NOW()
        {
            gRD_SUPP_BACKUP.Clear();
            var srCon = gRD_SUPP_NOW.OrderBy(r => r.ID);
            foreach (var r in srCon)
                gRD_SUPP_BACKUP.Add(new GRD_SUPP
                {
                    ID = r.ID,
                    TAG = r.TAG,
                    TYPE = r.TYPE,
                    MU = r.MU,
                    GAP = r.GAP,
                    DSIZE = r.DSIZE,
                    DLEN = r.DLEN,
                    DPCLASS = r.DPCLASS
                });
        }
        #endregion

        #region Line
        /// <summary>
        /// Reverts each selected cell of the line grid to its BASE value. The row index comes from
        /// the item's ID, and the property name comes from the binding path of the column at that
        /// display index.
        /// </summary>
        public static void GrdLine_Clear(DataGrid grdLine)
        {
            int RowN = 0;
            int ColN = 0;

            for (int i = 0; i < grdLine.SelectedCells.Count; i++)
            {
                RowN = (grdLine.SelectedCells[i].Item as GRD_LINE).ID;
                ColN = grdLine.SelectedCells[i].Column.DisplayIndex;
                string path = GetBindingPath(grdLine, ColN);
                gRD_LINE_NOW[RowN].SetValuebyName(path, gRD_LINE_BASE[RowN].GetValuebyName(path));

                // The first selected cell's row and column are saved in RowN_Line and ColN_Line.
                if (i == 0) { RowN_Line = RowN; ColN_Line = ColN; }
            }

            // With no selection nothing changes, so the coloring flag and refresh are skipped.
            if (grdLine.SelectedCells.Count > 0)
            {
                Color_Updated_Line = false;
                // Refresh redraws the reverted values. The flag reset marks the line coloring as
                // stale.
                try { grdLine.Items.Refresh(); } catch { }
            }
        }
        #endregion

        #region Pipe
        /// <summary>
        /// Same per-cell revert as the line grid, but using the pipe lists and without recording
        /// the first cell's position.
        /// </summary>
        public static void GrdPipe_Clear(DataGrid grd)
        {
            int RowN = 0;
            int ColN = 0;

            for (int i = 0; i < grd.SelectedCells.Count; i++)
            {
                RowN = (grd.SelectedCells[i].Item as GRD_PIPE).ID;
                ColN = grd.SelectedCells[i].Column.DisplayIndex;
                string path = GetBindingPath(grd, ColN);
                gRD_PIPE_NOW[RowN].SetValuebyName(path, gRD_PIPE_BASE[RowN].GetValuebyName(path));
            }

            // After a revert, the pipe coloring is redone at once. The flag ends true only if
            // GrdPipe_Update_ColornUserVal reports success, and otherwise stays false.
            if (grd.SelectedCells.Count > 0)
            {
                Color_Updated_Pipe = false;
                if (GrdPipe_Update_ColornUserVal(grd)) Color_Updated_Pipe = true;
            }
        }
        #endregion
    }
}

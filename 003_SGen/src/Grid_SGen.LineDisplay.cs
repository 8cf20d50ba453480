/*
 * Builds the line grid from the shared sGen state. It collects one OPT_LINE_TBL row for each
 * distinct area, line number and pipe spec among elements flagged EL_REF_AVAIL, and refreshes
 * those rows from the project spec database when one is connected. It then copies each row into
 * two parallel GRD_LINE lists with nine temperature and pressure slots chosen by TEMP_DESC and
 * PRESS_DESC. Non-empty values saved for the job in USER_LINE_TBL are laid over the displayed
 * list. The order matters: OPT_LINE_TBLs must be rebuilt before the spec update and before the
 * grid lists are copied from it, and the saved overlay must come before binding. Statics such as
 * AMB_TEMP_C, UNIT_STR and Color_Updated_Line are set on the way.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows;
using System.Data.Common;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        #region LINE
        /// <summary>
        /// Rebuilds every list it touches on each call. zeroDatatoShow is only ever set to true
        /// here, so a caller's earlier value survives when lines exist. When dummyOnly is true, the
        /// line-spec dialog is skipped.
        /// </summary>
        public static void DisplayOption_LINE(DataGrid grdLine, ref bool zeroDatatoShow, ref TextBlock txtUnit, bool dummyOnly)
        {

            int i, j = 0;
            string strT, strP;
            double dbAmb;
            string strSQL;
            bool bIDFArea, bIDFPipe;

            /* IDF or PCF computation */

            dbAmb = sGen.config_SGen.AMB_TEMP.ToDouble();

            bIDFArea = false;
            bIDFPipe = false;
            // The first three characters of SOURCE_VER choose between the IDF and PCF flag pairs.
            // Only the area flag is read later, to decide whether an AREA column is shown.
            if (sGen.SOURCE_VER.Left(3) == "IDF")
            {
                bIDFArea = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_AREA);
                bIDFPipe = Convert.ToBoolean(sGen.config_SGen.CHK_IDF_PIPESPEC);
            }
            else
            {
                bIDFArea = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_AREA);
                bIDFPipe = Convert.ToBoolean(sGen.config_SGen.CHK_PCF_PIPESPEC);
            }

            i = 0;
            sGen.OPT_LINE_TBLs.Clear();
            // Anonymous types compare by value, so Distinct drops repeated (area, line, spec)
            // triples. The sort uses only line number then pipe spec, not area.
            var lineKeys = sGen.CII_EL_TBLs
                .Where(r => r.EL_REF_AVAIL)
                .OrderBy(r => r.EL_REF_LINENO).ThenBy(r => r.EL_REF_PIPESPEC)
                .Select(r => new
                    {
                        r.EL_REF_AREA,
                        r.EL_REF_LINENO,
                        r.EL_REF_PIPESPEC
                    }).Distinct();
            // Each distinct key becomes a fresh OPT_LINE_TBL with only its three key fields set.
            // OPT_LINE_TBLs was cleared just before, so nothing carries over from a previous call.
            foreach (var r in lineKeys)
            {
                sGen.OPT_LINE_TBLs.Add(new OPT_LINE_TBL());
                i = i + 1;
                sGen.OPT_LINE_TBLs[sGen.OPT_LINE_TBLs.Count - 1].LINE_AREA = r.EL_REF_AREA;
                sGen.OPT_LINE_TBLs[sGen.OPT_LINE_TBLs.Count - 1].LINE_LINENO = r.EL_REF_LINENO;
                sGen.OPT_LINE_TBLs[sGen.OPT_LINE_TBLs.Count - 1].LINE_PIPESPEC = r.EL_REF_PIPESPEC;

            }
            // No available elements means an empty grid, which is reported through the ref flag.
            if (sGen.OPT_LINE_TBLs.Count == 0)
            {
                zeroDatatoShow = true;
            }

            /* DEGC */
            if (sGen.config_SGen.UNITS_CII == "ENGLISH" ||
                sGen.config_SGen.UNITS_CII == "MIXED-1")
            {
                // For ENGLISH and MIXED-1 the configured ambient value goes through value*9/5+32,
                // for example 20 becomes "68.0". In every other unit system the configured text is
                // used unchanged.
                AMB_TEMP_C = ((Convert.ToDouble(sGen.config_SGen.AMB_TEMP) * 9 / 5) + 32).ToString("0.0");
            }
            else
            {
                AMB_TEMP_C = sGen.config_SGen.AMB_TEMP;
            }


            // SI-KPA and SI-KPA-INCH share the kPa label. Any value not listed, including ENGLISH
            // and MIXED-1, falls to the deg F, psi label.
            switch (sGen.config_SGen.UNITS_CII)
            {
                case "SI-KPA":
                case "SI-KPA-INCH":
                    UNIT_STR = "Unit: deg C, kPa";
                    break;
                case "SI-MPA":
                    UNIT_STR = "Unit: deg C, MPa";
                    break;
                case "SI-BAR":
                    UNIT_STR = "Unit: deg C, bar";
                    break;
                case "SI-KG":
                    UNIT_STR = "Unit: deg C, kg/sq.cm";
                    break;
                case "ENGLISH-C":
                    UNIT_STR = "Unit: deg C, psi";
                    break;
                default:
                    UNIT_STR = "Unit: deg F, psi";
                    break;
            }
            txtUnit.Text = UNIT_STR;



            // The project spec step runs only when that connection exists. Otherwise the rows keep
            // just their key fields plus whatever defaults OPT_LINE_TBL gives.
            if (sGen.ConnDB_PrjSpecDB != null)
            {
                //Remove PSC and set MATCODE
                foreach (var r in
                    sGen.CII_EL_TBLs.Where(r => r.EL_REF_PSCH != null || r.EL_MATCODE != 1).ToList())
                {
                    // After this loop every element has EL_REF_PSCH null and EL_MATCODE 1. The
                    // filter only skips elements that already match.
                    r.EL_REF_PSCH = null;
                    r.EL_MATCODE = 1;
                }

                /* add missing MS per line */
                S_LINE_SPEC_TBL.AddDummyLines(sGen.S_LINE_SPEC_TBLs, sGen.CII_EL_TBLs);

                /* update all as per LDT */
                if (dummyOnly)
                {
                    // Both branches update OPT_LINE_TBLs from the LDT with the job number and the
                    // numeric ambient temperature.
                    sGen.AsPerLDT_Update_OPT_LINE_TBL(sGen.JOBNO, dbAmb);
                }
                else
                {
                    sGen.AsPerLDT_Update_OPT_LINE_TBL(sGen.JOBNO, dbAmb);
                    // The dialog is modal, so the grid is built only after the user closes it.
                    FrmGPIMsLine frm = new FrmGPIMsLine(sGen);
                    frm.ShowDialog();
                    frm = null;
                }
            }

            // Writes the unit label again after the spec step, using the same mapping as the first
            // switch.
            switch (sGen.config_SGen.UNITS_CII)
            {
                case "SI-KPA":
                case "SI-KPA-INCH":
                    UNIT_STR = "Unit: deg C, kPa";
                    break;
                case "SI-MPA":
                    UNIT_STR = "Unit: deg C, MPa";
                    break;
                case "SI-BAR":
                    UNIT_STR = "Unit: deg C, bar";
                    break;
                case "SI-KG":
                    UNIT_STR = "Unit: deg C, kg/sq.cm";
                    break;
                case "ENGLISH-C":
                    UNIT_STR = "Unit: deg C, psi";
                    break;
                default:
                    UNIT_STR = "Unit: deg F, psi";
                    break;
            }
            txtUnit.Text = UNIT_STR;


            i = -1;
            // All three grid lists are emptied here. BASE and NOW are then refilled from
            // OPT_LINE_TBLs, and USER from the database.
            gRD_LINE_BASE.Clear();
            gRD_LINE_NOW.Clear();
            gRD_LINE_USER.Clear();


            var lineRows = (from r in sGen.OPT_LINE_TBLs select r);
            foreach (var r in lineRows)
            {
                i = i + 1;

                // BASE and NOW get identical copies of each row. NOW is later overlaid with saved
                // values and bound to the grid, while BASE keeps the computed ones.
                gRD_LINE_BASE.Add(new GRD_LINE());
                gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].ID = gRD_LINE_BASE.Count - 1;
                gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].AREA = r.LINE_AREA;
                gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].LINENO = r.LINE_LINENO;
                gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].PIPESPEC = r.LINE_PIPESPEC;

                gRD_LINE_NOW.Add(new GRD_LINE());
                // Indexing NOW with BASE.Count - 1 works only because both lists gain one entry
                // per iteration and so stay the same length.
                gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].ID = gRD_LINE_BASE.Count - 1;
                gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].AREA = r.LINE_AREA;
                gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].LINENO = r.LINE_LINENO;
                gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].PIPESPEC = r.LINE_PIPESPEC;

                //Update HY P as per sGen.config
                gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].HP = ShowPress(r.TEST_HYD, sGen.config_SGen.UNITS_CII);
                // Hydrostatic test pressure is formatted by ShowPress for the configured unit
                // system, the same way as the other pressures.
                gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].HP = ShowPress(r.TEST_HYD, sGen.config_SGen.UNITS_CII);

                //Update Temp Pres as per sGen.config
                for (i = 0; i < 9; i++)
                {
                    // Slot i takes its meaning from TEMP_DESC[i] and PRESS_DESC[i], so both arrays
                    // need at least nine entries. Any descriptor not listed leaves that slot
                    // empty.
                    switch (sGen.TEMP_DESC[i])
                    {
                        case "DGN_MAX":
                            // A null LINE_UNIT_T is passed as "" rather than null.
                            strT = ShowTemp(r.DGN_TEMP_MAX, r.LINE_UNIT_T ?? "", sGen.config_SGen.UNITS_CII);
                            break;
                        case "DGN_MIN":
                            strT = ShowTemp(r.DGN_TEMP_MIN, r.LINE_UNIT_T ?? "", sGen.config_SGen.UNITS_CII);
                            break;
                        case "OPER_MAX":
                            strT = ShowTemp(r.OPER_TEMP_MAX, r.LINE_UNIT_T ?? "", sGen.config_SGen.UNITS_CII);
                            break;
                        case "OPER_MIN":
                            strT = ShowTemp(r.OPER_TEMP_MIN, r.LINE_UNIT_T ?? "", sGen.config_SGen.UNITS_CII);
                            break;
                        case "AMB":
                            // Every AMB slot shows the same ambient text computed earlier,
                            // whatever line it belongs to.
                            strT = AMB_TEMP_C;
                            break;
                        default:
                            strT = "";
                            break;
                    }

                    strP = "";
                    switch (sGen.PRESS_DESC[i])
                    {
                        case "DGN_MAX":
                            strP = ShowPress(r.DGN_PRESS_MAX, sGen.config_SGen.UNITS_CII);
                            break;
                        case "DGN_MIN":
                            strP = ShowPress(r.DGN_PRESS_MIN, sGen.config_SGen.UNITS_CII);
                            break;
                        case "OPER_MAX":
                            strP = ShowPress(r.OPER_PRESS_MAX, sGen.config_SGen.UNITS_CII);
                            break;
                        case "OPER_MIN":
                            strP = ShowPress(r.OPER_PRESS_MIN, sGen.config_SGen.UNITS_CII);
                            break;
                        case "ATM":
                            // An ATM slot always shows pressure "0".
                            strP = "0";
                            break;
                        default:
                            strP = "";
                            break;
                    }

                    // Slot index i maps to property names T1..T9 and P1..P9; for example i = 0
                    // writes T1 and P1.
                    gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].SetValuebyName("T" + (i + 1).ToString(), strT);
                    gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].SetValuebyName("T" + (i + 1).ToString(), strT);
                    gRD_LINE_BASE[gRD_LINE_BASE.Count - 1].SetValuebyName("P" + (i + 1).ToString(), strP);
                    gRD_LINE_NOW[gRD_LINE_BASE.Count - 1].SetValuebyName("P" + (i + 1).ToString(), strP);
                }

            }

            //Update with saved HP, T & P
            if (sGen.ConnDB_User != null)
            {
                // Saved overrides are read only when the user database is connected. Otherwise
                // USER stays empty and NOW keeps the computed values.
                gRD_LINE_USER.Clear();
                // OleDb binds "?" placeholders by position, so the parameter name has no effect. A
                // null JOBNO is sent as "".
                strSQL = "Select * From USER_LINE_TBL Where JOBNO = ?";
                OleDbCommand cmd = new OleDbCommand(strSQL, sGen.ConnDB_User);
                cmd.Parameters.AddWithValue("@JOBNO", sGen.config_SGen.JOBNO ?? "");
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    j = j + 1;
                    gRD_LINE_USER.Add(new GRD_LINE());
                    gRD_LINE_USER[gRD_LINE_USER.Count - 1].ID = gRD_LINE_USER.Count - 1;
                    gRD_LINE_USER[gRD_LINE_USER.Count - 1].AREA = dr["LINE_AREA"].ToString();
                    gRD_LINE_USER[gRD_LINE_USER.Count - 1].LINENO = dr["LINE_LINENO"].ToString();
                    gRD_LINE_USER[gRD_LINE_USER.Count - 1].PIPESPEC = dr["LINE_PIPESPEC"].ToString();
                    // DBNull becomes "", and the overlay later treats "" as "no saved value".
                    gRD_LINE_USER[gRD_LINE_USER.Count - 1].HP = (dr["LINE_HP"] == DBNull.Value ? "" : dr["LINE_HP"].ToString());
                    for (i = 1; i < 10; i++)
                    {
                        // Reflection requires GRD_LINE to have public T1..T9 and P1..P9
                        // properties. GetProperty returns null for a missing name, and SetValue
                        // would then fail.
                        Type cls = typeof(S_Gen.GRD_LINE);
                        PropertyInfo prop = cls.GetProperty("T" + i.ToString());
                        prop.SetValue(gRD_LINE_USER[gRD_LINE_USER.Count - 1], (dr["LINE_T" + i.ToString()] == DBNull.Value ? "" : dr["LINE_T" + i.ToString()]));

                        prop = cls.GetProperty("P" + i.ToString());
                        prop.SetValue(gRD_LINE_USER[gRD_LINE_USER.Count - 1], (dr["LINE_P" + i.ToString()] == DBNull.Value ? "" : dr["LINE_P" + i.ToString()]));

                    }

                }
                dr.Close();
                dr = null;
            }



            // This is an inner join on the three key fields. Saved rows with no matching displayed
            // line are ignored. A key repeated in either list produces one joined row per pairing,
            // and later pairings overwrite earlier ones.
            var r3 = gRD_LINE_USER.Join(gRD_LINE_NOW,
                r1 => new { r1.AREA, r1.LINENO, r1.PIPESPEC },
                r2 => new { r2.AREA, r2.LINENO, r2.PIPESPEC },
                (r1, r2) => new
                {
                    r1.AREA,
                    r1.LINENO,
                    r1.PIPESPEC,
                    r1.HP,
                    r1.T1,
                    r1.T2,
                    r1.T3,
                    r1.T4,
                    r1.T5,
                    r1.T6,
                    r1.T7,
                    r1.T8,
                    r1.T9,
                    r1.P1,
                    r1.P2,
                    r1.P3,
                    r1.P4,
                    r1.P5,
                    r1.P6,
                    r1.P7,
                    r1.P8,
                    r1.P9
                });
            foreach (var r3_1 in r3)
            {
                // Only the first NOW row with the key is updated.
                var row = gRD_LINE_NOW.Where(r => r.AREA == r3_1.AREA && r.LINENO == r3_1.LINENO && r.PIPESPEC == r3_1.PIPESPEC).FirstOrDefault();
                if (row != null)
                {

                    // Each non-empty saved field replaces the computed one, and empty fields leave
                    // it alone. For example, saved T1 "" with computed "150" keeps "150", while
                    // saved HP "25" replaces the computed HP.
                    if (r3_1.HP != "") row.HP = r3_1.HP;
                    if (r3_1.T1 != "") row.T1 = r3_1.T1;
                    if (r3_1.T2 != "") row.T2 = r3_1.T2;
                    if (r3_1.T3 != "") row.T3 = r3_1.T3;
                    if (r3_1.T4 != "") row.T4 = r3_1.T4;
                    if (r3_1.T5 != "") row.T5 = r3_1.T5;
                    if (r3_1.T6 != "") row.T6 = r3_1.T6;
                    if (r3_1.T7 != "") row.T7 = r3_1.T7;
                    if (r3_1.T8 != "") row.T8 = r3_1.T8;
                    if (r3_1.T9 != "") row.T9 = r3_1.T9;
                    if (r3_1.P1 != "") row.P1 = r3_1.P1;
                    if (r3_1.P2 != "") row.P2 = r3_1.P2;
                    if (r3_1.P3 != "") row.P3 = r3_1.P3;
                    if (r3_1.P4 != "") row.P4 = r3_1.P4;
                    if (r3_1.P5 != "") row.P5 = r3_1.P5;
                    if (r3_1.P6 != "") row.P6 = r3_1.P6;
                    if (r3_1.P7 != "") row.P7 = r3_1.P7;
                    if (r3_1.P8 != "") row.P8 = r3_1.P8;
                    if (r3_1.P9 != "") row.P9 = r3_1.P9;
                }
            }

            // Clearing ItemsSource first makes the grid rebind even when the same list instance is
            // assigned again.
            grdLine.ItemsSource = null;
            grdLine.ItemsSource = gRD_LINE_NOW;
            grdLine.CanUserAddRows = false;
            grdLine.CanUserDeleteRows = false;
            grdLine.CanUserReorderColumns = false;
            grdLine.CanUserSortColumns = false;
            // Columns are rebuilt on every call, so repeated calls do not add duplicates.
            grdLine.Columns.Clear();


            // The AREA column appears only when the area flag for the current source type is set.
            if (bIDFArea)
            {
                // Key columns are read-only with the silver cell style, so users edit only the
                // pressure and temperature values.
                DataGridTextColumn DataCol58 = new DataGridTextColumn();
                DataCol58.Header = "AREA";
                DataCol58.Binding = new Binding("AREA");
                DataCol58.IsReadOnly = true;
                DataCol58.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), (Brush)Brushes.Black, Colors.Silver, true);
                grdLine.Columns.Add(DataCol58);
                grdLine.Columns[grdLine.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }


            DataGridTextColumn DataCol5 = new DataGridTextColumn();
            DataCol5.Header = "LINE NO";
            DataCol5.Binding = new Binding("LINENO");
            DataCol5.IsReadOnly = true;
            DataCol5.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), (Brush)Brushes.Black, Colors.Silver, true);
            grdLine.Columns.Add(DataCol5);
            grdLine.Columns[grdLine.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            grdLine.Columns[grdLine.Columns.Count - 1].MinWidth = 60;

            DataGridTextColumn DataCol6 = new DataGridTextColumn();
            DataCol6.Header = "PIPE SPEC";
            DataCol6.Binding = new Binding("PIPESPEC");
            DataCol6.IsReadOnly = true;
            DataCol6.CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), (Brush)Brushes.Black, Colors.Silver, true);
            grdLine.Columns.Add(DataCol6);
            grdLine.Columns[grdLine.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            // The HYD P column is editable and gets no explicit width, unlike the star-sized
            // columns around it.
            DataGridTextColumn DataCol7 = new DataGridTextColumn();
            DataCol7.Header = "HYD P";
            DataCol7.Binding = new Binding("HP");
            grdLine.Columns.Add(DataCol7);


            // One display style and one editing style right-align text. They are shared by all
            // eighteen Temp and Press columns.
            Style cellStyle = new Style(typeof(TextBlock));
            Setter setter = new Setter(TextBlock.TextAlignmentProperty, System.Windows.TextAlignment.Right);
            cellStyle.Setters.Add(setter);

            Style cellEditingStyle = new Style(typeof(TextBox));
            setter = new Setter(TextBox.TextAlignmentProperty, System.Windows.TextAlignment.Right);
            cellEditingStyle.Setters.Add(setter);

            // Columns are added in pairs, giving the order Temp-1, Press-1, Temp-2, Press-2 and so
            // on up to 9.
            for (i = 1; i < 10; i++)
            {

                DataGridTextColumn DataCol11 = new DataGridTextColumn();
                DataCol11.Header = "Temp-" + i.ToString();
                DataCol11.Binding = new Binding("T" + i.ToString());
                DataCol11.ElementStyle = cellStyle;
                DataCol11.EditingElementStyle = cellEditingStyle;
                grdLine.Columns.Add(DataCol11);
                grdLine.Columns[grdLine.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                DataGridTextColumn DataCol12 = new DataGridTextColumn();
                DataCol12.Header = "Press-" + i.ToString();
                DataCol12.Binding = new Binding("P" + i.ToString());
                DataCol12.ElementStyle = cellStyle;
                DataCol12.EditingElementStyle = cellEditingStyle;
                grdLine.Columns.Add(DataCol12);
                grdLine.Columns[grdLine.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            }
            // After a fresh build, the update flag is reset to false.
            Color_Updated_Line = false;

        }
        #endregion


    }
}

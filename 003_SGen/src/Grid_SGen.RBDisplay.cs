/*
 * Builds the rigid-body weight grid. Rigid-body reference rows are grouped into option rows, then
 * laid out as one grid row per class and rating with one column per pipe size, overlaid with
 * weights saved for the current job, and bound to a WPF DataGrid. DisplayOption_RB runs this in a
 * fixed order: sGen.OPT_RB_TBLs, then the class gRD_RB_BASE, gRD_RB_NOW and gRD_RB_USER lists,
 * then the grid columns. gRD_RB_BASE keeps only the computed weights. gRD_RB_NOW, the list the
 * grid shows and edits, also gets length tooltips and saved user values. The unit system and the
 * weight basis come from sGen.config_SGen.
 */
namespace S_Gen
{
    using System;
    using System.Data.OleDb;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using RalleTro;
    using RalleTro.Extensions;
    using RalleTro.Tools;

    public static partial class Grid_SGen
    {
        /// <summary>
        /// Rebuilds every list it touches from scratch. zeroDatatoShow is only ever set to true
        /// here, never reset, so the caller must clear it beforehand. txtUnit receives the weight
        /// unit label.
        /// </summary>
        public static void DisplayOption_RB(DataGrid grdRB, ref bool zeroDatatoShow, ref TextBlock txtUnit)
        {
            int n1 = 0;
            int n2 = 0;

            string UNIT_MASS = "";

            double weigCii = 0, weigAP = 0;

            string strPsize = "";

            // The case labels are compared against the upper-cased setting, so "si-kg" also
            // selects kilograms. Every other unit system falls back to pounds.
            switch (sGen.config_SGen.UNITS_CII.ToUpper())
            {
                case "SI-KPA":
                case "SI-KPA-INCH":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                    UNIT_MASS = "KGS";
                    break;

                default:
                    UNIT_MASS = "LBS";
                    break;
            }


            // OPT_RB_TBLs is rebuilt from scratch on each call, so rows from an earlier display
            // never survive into the new grid.
            sGen.OPT_RB_TBLs.Clear();


            // Only available references with a nonzero component number count. Rows sharing class,
            // tag, connection, pipe size and rating collapse into one option. Each option keeps
            // the length range, the source weight range and the largest description string.
            var query4 = from r in sGen.CII_RIGID_TBLs
                         where (r.RIGI_REF_AVAIL && r.RIGI_REF_COMP_NO != 0)
                         group r by new { r.RIGI_REF_CLASS, r.RIGI_REF_TAG, r.RIGI_REF_CONN, r.RIGI_REF_PSIZE, r.RIGI_REF_RATI } into gr
                         select new
                         {
                             gr.Key.RIGI_REF_CLASS,
                             gr.Key.RIGI_REF_TAG,
                             gr.Key.RIGI_REF_CONN,
                             gr.Key.RIGI_REF_PSIZE,
                             gr.Key.RIGI_REF_RATI,
                             RB_LEN_MIN = gr.Min(r => r.RIGI_REF_RBL),
                             RB_LEN_MAX = gr.Max(r => r.RIGI_REF_RBL),
                             MIN_WGT_SOUR = gr.Min(r => r.RIGI_WGT_SOUR),
                             MAX_WGT_SOUR = gr.Max(r => r.RIGI_WGT_SOUR),
                             MAX_DESC = gr.Max(r => r.RIGI_REF_DESC)
                         };

            foreach (var r1 in query4)
            {
                sGen.OPT_RB_TBLs.Add(new OPT_RB_TBL());
                n1++;

                // Works on the row just appended, which is always the last item in the list.
                var r2 = sGen.OPT_RB_TBLs[sGen.OPT_RB_TBLs.Count - 1];

                r2.RB_CLASS = r1.RIGI_REF_CLASS;
                r2.RB_TAG = r1.RIGI_REF_TAG;
                r2.RB_CONN = r1.RIGI_REF_CONN;
                r2.RB_PSIZE = r1.RIGI_REF_PSIZE;
                r2.RB_RATI = r1.RIGI_REF_RATI;
                r2.RB_LEN_MIN = r1.RB_LEN_MIN;
                r2.RB_LEN_MAX = r1.RB_LEN_MAX;
                if (r1.MIN_WGT_SOUR == r1.MAX_WGT_SOUR)
                {
                    r2.RB_WGT_SOUR = r1.MIN_WGT_SOUR.ToString();
                }
                else
                {
                    // Unequal source weights become one number only when both are positive and the
                    // spread is under 2% of the maximum. For example, 99 and 100 give 0.01 and
                    // show 99.5. 98 and 100 give exactly 0.02 and show "Varies".
                    if (r1.MAX_WGT_SOUR > 0 && r1.MIN_WGT_SOUR > 0)
                    {
                        if ((r1.MAX_WGT_SOUR - r1.MIN_WGT_SOUR) / r1.MAX_WGT_SOUR < 0.02)
                        {
                            r2.RB_WGT_SOUR = ((r1.MIN_WGT_SOUR + r1.MAX_WGT_SOUR) / 2).ToString();
                        }
                        else
                        {
                            r2.RB_WGT_SOUR = "Varies";
                        }
                    }
                    else
                    {
                        r2.RB_WGT_SOUR = "Varies";

                    }
                }
                r2.RB_DESC = r1.MAX_DESC;






                // Weights are looked up only for tagged groups. Untagged rows keep null CII and AP
                // weights, which later display as "0" when either basis is selected.
                if (string.IsNullOrEmpty(r1.RIGI_REF_TAG) == false)
                {

                    // weigCii and weigAP are filled by reference and reused across loop
                    // iterations. They are read only right after this call sets them.
                    sGen.FindC2nAP_WGT(r1.RIGI_REF_TAG, r1.RIGI_REF_CONN, r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI, ref weigCii, ref weigAP);

                    switch (UNIT_MASS.ToUpper())
                    {
                        case "KGS":
                        case "KG":
                            r2.RB_WGT_CII = weigCii.ToString();
                            r2.RB_WGT_AP = weigAP.ToString();
                            r2.RB_UNIT_WEIGHT = "KGS";
                            break;

                        // For pound units, the looked-up weights are treated as kilograms and
                        // divided by 0.4536. For example, 10 becomes about 22.05.
                        default:
                            r2.RB_WGT_CII = (weigCii / 0.4536).ToString();
                            r2.RB_WGT_AP = (weigAP / 0.4536).ToString();
                            r2.RB_UNIT_WEIGHT = "LBS";
                            break;
                    }
                }
            }


            if (sGen.OPT_RB_TBLs.Count == 0)
            {
                zeroDatatoShow = true;
            }

            // Unlike the switch above, this match is case-sensitive and uses a different set of
            // unit names. The label can therefore read "kg" while the values were converted to
            // pounds, or the reverse.
            switch (sGen.config_SGen.UNITS_CII)
            {
                case "ENGLISH":
                case "MIXED-1":
                case "ENGLISH-C":
                    UNIT_STR = "Unit: lb";
                    break;

                default:
                    UNIT_STR = "Unit: kg";
                    break;
            }

            txtUnit.Text = UNIT_STR;

            // All three grid lists are cleared together so their rows stay aligned with the new
            // OPT_RB_TBLs.
            gRD_RB_BASE.Clear();
            gRD_RB_NOW.Clear();
            gRD_RB_USER.Clear();

            // One grid row per distinct class and rating, ordered by class and then rating. BASE
            // and NOW rows are created in lockstep, so a row at the same index in each list
            // describes the same pair.
            var query1 = (from r in sGen.OPT_RB_TBLs
                          orderby r.RB_CLASS, r.RB_RATI
                          select
                              new { r.RB_CLASS, r.RB_RATI }).Distinct();

            foreach (var grp in query1)
            {
                gRD_RB_BASE.Add(new GRD_RB());
                var r0 = gRD_RB_BASE[gRD_RB_BASE.Count - 1];

                // ID is the row's index at creation time. It is used later to walk the NOW rows in
                // their original order.
                r0.ID = gRD_RB_BASE.Count - 1;
                r0.CLASS = grp.RB_CLASS;
                r0.RATI = grp.RB_RATI.ToString();


                gRD_RB_NOW.Add(new GRD_RB());
                var r1 = gRD_RB_NOW[gRD_RB_NOW.Count - 1];

                r1.ID = gRD_RB_NOW.Count - 1;
                r1.CLASS = grp.RB_CLASS;
                r1.RATI = grp.RB_RATI.ToString();


                var query2 = (from r in sGen.OPT_RB_TBLs

                              where (r.RB_CLASS == grp.RB_CLASS && r.RB_RATI == grp.RB_RATI)
                              select new { r.RB_DESC }).Distinct();

                // A single shared description is used as is. Otherwise each distinct description
                // and pipe-size pair becomes its own line, separated by "\r". The size is shown in
                // NPS inches, for example desc(2").
                if (query2.Count() == 1)
                {
                    r1.DESC = query2.First().RB_DESC;
                }
                else
                {
                    var query3 = (from r in sGen.OPT_RB_TBLs
                                  where (r.RB_CLASS == grp.RB_CLASS && r.RB_RATI == grp.RB_RATI)
                                  select new { r.RB_DESC, r.RB_PSIZE }).Distinct();

                    foreach (var r3 in query3)
                    {
                        if (string.IsNullOrEmpty(r1.DESC))
                        {
                            r1.DESC = r3.RB_DESC + "(" + r3.RB_PSIZE.PSize_NPS() + "\")";
                        }
                        else
                        {
                            r1.DESC = r1.DESC + "\r" + r3.RB_DESC + "(" + r3.RB_PSIZE.PSize_NPS() + "\")";
                        }
                    }
                }

            }



            var query5 = from r in sGen.OPT_RB_TBLs
                         select r;

            foreach (var r2 in query5)
            {
                string strWGT = "0", unit = "";

                // The displayed weight follows the configured basis: "3D" uses the source weight,
                // "AP" uses the AP weight, and anything else uses the CII weight. A missing value
                // shows as "0".
                switch (sGen.config_SGen.RB_WEIGHT_BASE)
                {
                    case "3D":
                        strWGT = r2.RB_WGT_SOUR ?? "0";
                        break;
                    case "AP":
                        strWGT = r2.RB_WGT_AP ?? "0";
                        break;
                    default:
                        strWGT = r2.RB_WGT_CII ?? "0";
                        break;
                }


                // Numeric weights are rounded to one decimal place. Text such as "Varies" passes
                // through unchanged.
                if (strWGT.IsNumeric())
                    strWGT = strWGT.ToDouble().ToString("0.0");


                switch (sGen.config_SGen.UNITS_CII)
                {
                    case "ENGLISH":
                    case "ENGLISH-C":
                    case "SI-KPA-INCH":
                        // Inch systems show lengths to one decimal, and all others show whole
                        // millimetres. A range appears only when the rounded ends differ. For
                        // example, 100.2 and 100.4 mm display as "100 mm".
                        if (r2.RB_LEN_MIN.ToString("0.0") == r2.RB_LEN_MAX.ToString("0.0"))
                        {
                            unit = r2.RB_LEN_MIN.ToString("0.0") + " inch";
                        }
                        else
                        {
                            unit = r2.RB_LEN_MIN.ToString("0.0") + " ~ " + r2.RB_LEN_MAX.ToString("0.0") + " inch";
                        }
                        break;
                    default:
                        if (r2.RB_LEN_MIN.ToString("0") == r2.RB_LEN_MAX.ToString("0"))
                        {
                            unit = r2.RB_LEN_MIN.ToString("0") + " mm";
                        }
                        else
                        {
                            unit = r2.RB_LEN_MIN.ToString("0") + " ~ " + r2.RB_LEN_MAX.ToString("0") + " mm";
                        }
                        break;
                }


                // RATI was stored as text, so the match compares against the rating's string form.
                var r3 =
                    gRD_RB_BASE.Where(r => r.CLASS == r2.RB_CLASS && r.RATI == r2.RB_RATI.ToString())
                        .FirstOrDefault();


                var r4 =
                    gRD_RB_NOW.Where(r => r.CLASS == r2.RB_CLASS && r.RATI == r2.RB_RATI.ToString())
                        .FirstOrDefault();


                // Because BASE and NOW were filled in lockstep, finding r3 implies r4 exists.
                // Several options that differ only by tag or connection write into the same PIPE_
                // cell, and the last one processed wins.
                if (r3 != null)
                {
                    strPsize = r2.RB_PSIZE;
                    r3.SetValuebyName("PIPE_" + strPsize, strWGT);
                    r4.SetValuebyName("PIPE_" + strPsize, strWGT);
                    if (unit == "") unit = "";

                    // Only the NOW row receives the length tooltip. The grid binds each size
                    // column's tooltip to this _TT property.
                    r4.SetValuebyName("PIPE_" + strPsize + "_TT", unit);
                }
            }


            // Records which of the pipe sizes 001 through 154 hold a value, in the form
            // "-003-010-". This runs before saved user values are applied, so sizes filled only by
            // the user are not listed.
            for (n1 = 0; n1 < gRD_RB_NOW.Count; n1++)
            {
                string availPsizes = "-";
                for (n2 = 1; n2 <= 154; n2++)
                {
                    string strVal = gRD_RB_NOW[n1].GetValuebyName("PIPE_" + n2.ToString("000")).Trim();

                    if (strVal != "") availPsizes = availPsizes + n2.ToString("000") + "-";

                }
                gRD_RB_NOW[n1].AVAIL_PSIZES = availPsizes;
            }



            //Assign Saved user configuration.


            if (sGen.ConnDB_User != null)
            {
                gRD_RB_USER.Clear();
                // OleDb binds parameters by position at the "?" placeholder, so the parameter name
                // has no effect. Prefixing with "" turns a null job number into an empty string.
                string strSQL = "Select * From USER_RB_TBL Where JOBNO = ?";
                OleDbCommand cmd = new OleDbCommand(strSQL, sGen.ConnDB_User);
                cmd.Parameters.AddWithValue("@JOBNO", "" + sGen.config_SGen.JOBNO);
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    string class1 = dr["RB_CLASS"].ToString();
                    string rati = dr["RB_RATI"].ToString();
                    string psize = dr["RB_PSIZE"].ToString();

                    // Two-character sizes are padded to three digits, so "12" becomes "012" and
                    // matches the PIPE_012 properties. "-1" is left unchanged.
                    if (psize.Length == 2 && psize != "-1") psize = psize.ToInt32().ToString("000");
                    string weigUser = dr["RB_WGT_USER"].ToString();
                    // Val converts the stored weight to a number before it is formatted to one
                    // decimal.
                    weigUser = weigUser.Val().ToString("0.0");

                    // Saved rows are gathered into one USER row per class and rating. A later row
                    // for the same size overwrites an earlier one.
                    var r3 =
                        gRD_RB_USER.Where(r => r.CLASS == class1 && r.RATI == rati)
                            .FirstOrDefault();
                    if (r3 == null)
                    {
                        gRD_RB_USER.Add(new GRD_RB());
                        r3 = gRD_RB_USER[gRD_RB_USER.Count - 1];

                        r3.ID = gRD_RB_USER.Count - 1;
                        r3.CLASS = class1;
                        r3.RATI = rati;
                    }

                    r3.SetValuebyName("PIPE_" + psize, weigUser);
                }

                dr.Close();
                dr = null;
            }


            // Applies saved user weights over the computed values in the NOW rows, walking them in
            // creation order.
            var q1 = from r in gRD_RB_NOW
                     orderby r.ID
                     select r;

            string[] psizes = { "000" };


            foreach (var r4 in q1)
            {
                var r5 =
                    gRD_RB_USER.Where(r => r.CLASS == r4.CLASS && r.RATI == r4.RATI)
                        .FirstOrDefault();

                if (r5 != null)
                {
                    psizes = r4.AVAIL_PSIZES.Split('-');
                    for (n2 = 1; n2 <= 154; n2++)
                    {
                        // Only non-empty user values override, so any size without a saved weight
                        // keeps its computed value.
                        if (r5.GetValuebyName("PIPE_" + n2.ToString("000")) != "")
                        {

                            r4.SetValuebyName("PIPE_" + n2.ToString("000"), r5.GetValuebyName("PIPE_" + n2.ToString("000")));
                        }
                    }
                }
            }



            // The size columns come from the distinct pipe sizes across all options, ordered as
            // strings. Each one must match a PIPE_ property name on GRD_RB for its binding to
            // resolve.
            var list1 = (from r in sGen.OPT_RB_TBLs

                         orderby r.RB_PSIZE
                         select r.RB_PSIZE).Distinct().ToList();


            // Setting ItemsSource to null first makes the grid rebind even when the same list
            // instance is assigned again.
            grdRB.ItemsSource = null;
            grdRB.ItemsSource = gRD_RB_NOW;
            grdRB.CanUserAddRows = false;

            grdRB.CanUserDeleteRows = false;
            grdRB.CanUserReorderColumns = false;
            grdRB.CanUserSortColumns = false;



            // Columns are rebuilt from scratch because the set of sizes can change between calls.
            grdRB.Columns.Clear();


            var column = new DataGridTextColumn();
            column.Header = "RIGID BODY";
            column.Binding = new Binding("CLASS");
            column.IsReadOnly = true;

            // The class column is read-only with a silver background. It shows the combined
            // description as a tooltip.
            Style cellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            var setter = new Setter(FrameworkElement.ToolTipProperty, new Binding("DESC"));
            cellStyle.Setters.Add(setter);
            column.CellStyle = cellStyle;

            grdRB.Columns.Add(column);
            grdRB.Columns[grdRB.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdRB.Columns[grdRB.Columns.Count - 1].MinWidth = 60;

            column = new DataGridTextColumn();
            column.Header = "RATING";
            column.Binding = new Binding("RATI");
            column.IsReadOnly = true;

            cellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true);
            column.CellStyle = cellStyle;
            grdRB.Columns.Add(column);
            grdRB.Columns[grdRB.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
            grdRB.Columns[grdRB.Columns.Count - 1].MinWidth = 60;

            // Weight cells are right-aligned both when displayed and while being edited.
            Style textStyle = new Style(typeof(TextBlock));
            setter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            textStyle.Setters.Add(setter);
            setter = new Setter(TextBlock.ForegroundProperty, Brushes.Black);
            textStyle.Setters.Add(setter);


            Style textBoxStyle = new Style(typeof(TextBox));
            setter = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            textBoxStyle.Setters.Add(setter);


            for (n1 = 0; n1 < list1.Count; n1++)
            {
                // Each size column's tooltip binds to that size's length text, which is set only
                // on NOW rows.
                setter = new Setter(FrameworkElement.ToolTipProperty, new Binding("PIPE_" + list1[n1] + "_TT"));
                cellStyle = new Style();
                cellStyle.Setters.Add(setter);


                column = new DataGridTextColumn();
                // The header shows the size in NPS inches, for example 2".
                column.Header = list1[n1].PSize_NPS() + "\"";
                column.Binding = new Binding("PIPE_" + list1[n1]);
                column.ElementStyle = textStyle;
                column.EditingElementStyle = textBoxStyle;
                column.CellStyle = cellStyle;

                grdRB.Columns.Add(column);
            }

            // Marks the freshly loaded grid as having no pending colour updates.
            Color_Updated_RB = false;

        }
    }
}

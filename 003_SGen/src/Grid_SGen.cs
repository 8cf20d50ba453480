/*
 * Formats and compares pipe-support, bolt and flange data for WPF DataGrid display. IsDummyChanged
 * pairs rows of the current support collection with rows of the backup collection by TAG and
 * reports whether any dummy or base-support row differs. ShowTemp and ShowPress turn numbers into
 * display strings chosen by a unit-system code. The DisplayOption methods reset a grid's
 * ItemsSource and columns, then add read-only, non-sortable columns with star widths, so calling
 * them again rebuilds a grid rather than adding to it.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace S_Gen
{
    public static partial class Grid_SGen
    {
        /// <summary>
        /// Static, so one reference is shared by every caller of this class.
        /// </summary>
        public static SGen sGen;

        /// <summary>
        /// Returns true only when IsSupportChanged reports a change and at least one TAG-matched
        /// pair of support rows differs in a dummy-related field.
        /// </summary>
        public static bool IsDummyChanged(DataGrid grdLine)
        {
            // Skips the join entirely when IsSupportChanged reports no change.
            if (!IsSupportChanged(grdLine)) return false;

            var changed = false;
            // Only rows whose type, before or after, is in this list are compared.
            var types = new[] { "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES" };

            // An inner join, so a TAG present in only one collection yields no pair and cannot
            // make this method return true. A TAG that appears twice on one side pairs with each
            // matching row on the other side.
            var a = from r1 in gRD_SUPP_NOW
                    join r2 in gRD_SUPP_BACKUP
                    on r1.TAG equals r2.TAG
                    select new
                    {
                        TYPE1 = r1.TYPE,
                        MU1 = r1.MU,
                        GAP1 = r1.GAP,
                        DSIZE1 = r1.DSIZE,
                        DLEN1 = r1.DLEN,
                        DPCLASS1 = r1.DPCLASS,
                        TYPE2 = r2.TYPE,
                        MU2 = r2.MU,
                        GAP2 = r2.GAP,
                        DSIZE2 = r2.DSIZE,
                        DLEN2 = r2.DLEN,
                        DPCLASS2 = r2.DPCLASS
                    };

            foreach (var r in a)
            {
                // Either side may match, so a row whose type changed into or out of these types is
                // still compared, and the TYPE test below then flags it.
                if (types.Contains(r.TYPE1) || types.Contains(r.TYPE2))
                {
                    // A difference in any single one of these six fields is enough.
                    if (r.TYPE1 != r.TYPE2 || r.MU1 != r.MU2 || r.GAP1 != r.GAP2 || r.DSIZE1 != r.DSIZE2
                        || r.DLEN1 != r.DLEN2 || r.DPCLASS1 != r.DPCLASS2)
                    {
                        // Stops at the first differing pair, since one is enough for the result.
                        changed = true; break;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Converts deg F to deg C for the listed codes and deg C to deg F for any other code,
        /// including null. Example: 212 from "deg F" under "SI-BAR" gives (212-32)*5/9 = 100, shown
        /// as "100". Example: 100 from "deg C" under any other code gives 100*9/5+32 = 212, shown
        /// as "212".
        /// </summary>
        public static string ShowTemp(double val, string unitFrom, string cII_UNIT)
        {
            switch (cII_UNIT)
            {
                case "SI-KPA":
                case "SI-KPA-INCH":
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                case "ENGLISH-C":
                    switch (unitFrom)
                    {
                        case "deg F":
                            // The "0" format rounds the converted value to a whole number.
                            var val1 = (val - 32) * 5 / 9;
                            return val1.ToString("0");
                    }
                    break;
                default:
                    switch (unitFrom)
                    {
                        case "deg C":
                            var val2 = val * 9 / 5 + 32;
                            return val2.ToString("0");
                    }
                    break;
            }

            // Reached when unitFrom already matches the target system or is not recognised. The
            // value is then shown with default formatting, so decimals are kept, unlike a
            // converted value.
            return val.ToString();
        }

        /// <summary>
        /// Uses two decimals for the MPa, bar and kg codes and whole numbers otherwise. Example:
        /// 1.234 gives "1.23" under "SI-MPA" and "1" under "SI-KPA". The decimal separator follows
        /// the current culture.
        /// </summary>
        public static string ShowPress(double val, string cII_UNIT)
        {
            switch (cII_UNIT)
            {
                case "SI-KPA":
                case "SI-KPA-INCH":
                    return val.ToString("0");
                case "SI-MPA":
                case "SI-BAR":
                case "SI-KG":
                    return val.ToString("0.00");
                default:
                    return val.ToString("0");
            }
        }

        public static void DisplayOption_BOLT(DataGrid grdBolt, List<OPT_BMATL_TBL> oPT_BMATL_TBLs, INPUT_UNITS_TBL iNPUT_UNITS_TBL)
        {
            // Clearing first makes the grid drop its old rows before the new query is bound.
            grdBolt.ItemsSource = null;
            // A deferred query ordered by the integer form of BMATL_PSIZE, then by BMATL_RATI. The
            // grid enumerates it when it reads ItemsSource.
            grdBolt.ItemsSource = oPT_BMATL_TBLs.OrderBy(r => r.BMATL_PSIZE.ToInt32()).ThenBy(r => r.BMATL_RATI);
            grdBolt.CanUserAddRows = false;
            grdBolt.CanUserDeleteRows = false;
            grdBolt.CanUserReorderColumns = false;
            // Sorting is turned off so the order set above is the only one the user sees.
            grdBolt.CanUserSortColumns = false;
            // Columns are cleared so that repeat calls do not add duplicate columns.
            grdBolt.Columns.Clear();

            var dgcTB = new DataGridTextColumn
            {
                Header = "NPS",
                Binding = new Binding("BMATL_NPS"),
                IsReadOnly = true,
                CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true)
            };
            grdBolt.Columns.Add(dgcTB);
            // Star widths split spare space in the ratio 0.7 : 0.7 : 1 : 1 across the four
            // columns. NPS therefore gets 0.7/3.4 of it, about 21 percent.
            grdBolt.Columns[grdBolt.Columns.Count - 1].Width = new DataGridLength(0.7, DataGridLengthUnitType.Star);

            // Right-aligns numbers. This style is for display and the TextBox style below is for
            // edit mode, and both are shared by every numeric column.
            var textAlignmentStyle = new Style(typeof(TextBlock));
            var setter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            textAlignmentStyle.Setters.Add(setter);

            var textAlignmentStyle1 = new Style(typeof(TextBox));
            setter = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            textAlignmentStyle1.Setters.Add(setter);

            dgcTB = new DataGridTextColumn
            {
                Header = "Pres. Rating",
                Binding = new Binding("BMATL_RATI"),
                ElementStyle = textAlignmentStyle,
                EditingElementStyle = textAlignmentStyle1,
                IsReadOnly = true,
                CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true)
            };
            grdBolt.Columns.Add(dgcTB);
            grdBolt.Columns[grdBolt.Columns.Count - 1].Width = new DataGridLength(0.7, DataGridLengthUnitType.Star);

            dgcTB = new DataGridTextColumn
            {
                Header = "BCD [" + iNPUT_UNITS_TBL.LENGTH.Trim() + "]",
                Binding = new Binding("BMATL_BCD"),
                ElementStyle = textAlignmentStyle,
                EditingElementStyle = textAlignmentStyle1,
                IsReadOnly = true,
            };
            grdBolt.Columns.Add(dgcTB);
            grdBolt.Columns[grdBolt.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dgcTB = new DataGridTextColumn
            {
                Header = "Bolt Area [" + iNPUT_UNITS_TBL.LENGTH.Trim().Left(2) + "2]",
                Binding = new Binding("BMATL_AREA"),
                ElementStyle = textAlignmentStyle,
                EditingElementStyle = textAlignmentStyle1,
                IsReadOnly = true,
            };
            grdBolt.Columns.Add(dgcTB);
            grdBolt.Columns[grdBolt.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

        }

        /// <summary>
        /// Binds the list in the order it is given, since no sort is applied here, and adds four
        /// read-only columns.
        /// </summary>
        public static void DisplayOption_FLANGE(DataGrid grdFlange, List<OPT_FMATL_TBL> oPT_FMATL_TBLs, INPUT_UNITS_TBL iNPUT_UNITS_TBL)
        {
            grdFlange.ItemsSource = null;
            grdFlange.ItemsSource = oPT_FMATL_TBLs;
            grdFlange.CanUserAddRows = false;
            grdFlange.CanUserDeleteRows = false;
            grdFlange.CanUserReorderColumns = false;
            grdFlange.CanUserSortColumns = false;
            grdFlange.Columns.Clear();

            var dgcTB = new DataGridTextColumn
            {
                Header = "PIPE MAT'L",
                Binding = new Binding("FMATL_PIPE_MATL"),
                IsReadOnly = true,
                CellStyle = MyFunctions.SetStyleFBColor(typeof(DataGridCell), Brushes.Black, Colors.Silver, true)
            };
            grdFlange.Columns.Add(dgcTB);
            grdFlange.Columns[grdFlange.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            // Keeps each material column at least 60 units wide when star sizing shrinks it.
            grdFlange.Columns[grdFlange.Columns.Count - 1].MinWidth = 60;

            dgcTB = new DataGridTextColumn
            {
                Header = "FLANGE MAT'L",
                Binding = new Binding("FMATL_FLANGE_MATL"),
                IsReadOnly = true
            };
            grdFlange.Columns.Add(dgcTB);
            grdFlange.Columns[grdFlange.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            grdFlange.Columns[grdFlange.Columns.Count - 1].MinWidth = 60;

            var textAlignmentStyle = new Style(typeof(TextBlock));
            var setter = new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            textAlignmentStyle.Setters.Add(setter);

            var textAlignmentStyle1 = new Style(typeof(TextBox));
            setter = new Setter(TextBox.TextAlignmentProperty, TextAlignment.Right);
            textAlignmentStyle1.Setters.Add(setter);

            dgcTB = new DataGridTextColumn
            {
                Header = "Temperature [°" + iNPUT_UNITS_TBL.TEMP.Trim() + "]",
                Binding = new Binding("FMATL_TEMP"),
                ElementStyle = textAlignmentStyle,
                EditingElementStyle = textAlignmentStyle1,
                IsReadOnly = true,
            };
            grdFlange.Columns.Add(dgcTB);
            grdFlange.Columns[grdFlange.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

            dgcTB = new DataGridTextColumn
            {
                Header = "Yield S. [" + iNPUT_UNITS_TBL.STRESS.Trim() + "]",
                Binding = new Binding("FMATL_SY"),
                ElementStyle = textAlignmentStyle,
                EditingElementStyle = textAlignmentStyle1,
                IsReadOnly = true
            };
            grdFlange.Columns.Add(dgcTB);
            grdFlange.Columns[grdFlange.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

        }

        /// <summary>
        /// Forwards to the four-argument overload with false as the last argument. Both ref
        /// arguments pass straight through, so any value the overload assigns reaches the caller.
        /// </summary>
        public static void DisplayOption_LINE(DataGrid grdLine, ref bool zeroDatatoShow, ref TextBlock txtUnit)
        {
            DisplayOption_LINE(grdLine, ref zeroDatatoShow, ref txtUnit, false);
        }
    }
}

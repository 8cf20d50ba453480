/*
 * Provides a dialog for choosing up to nine chained cases, each pairing a temperature entry with a
 * pressure entry, and stores the choices in the shared SGen object. The constructor scans
 * sGen.OPT_LINE_TBLs to see whether any line has a design or operating temperature or pressure
 * range, builds the combo-box lists from that, and shows a colored note. It then restores each
 * checkbox and combo selection from sGen.config_SGen, calling optLC_Click after each box so the
 * enable chain matches the restored state. optLC_Click allows box n+1 to be enabled only while box
 * n is checked. cmdOK_Click copies the chosen texts into sGen.TEMP_DESC and sGen.PRESS_DESC at
 * indexes 0 to 8, mirrors them into the config, and closes; cmdCancel_Click closes without writing
 * anything.
 */
using RalleTro.Extensions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace S_Gen
{
    /// <summary>
    /// frmGPIMsLine.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmGPIMsLine : Window
    {
        /// <summary>
        /// Holds the SGen given to the constructor. The constructor reads its line table and
        /// config, and cmdOK_Click writes the results back into it.
        /// </summary>
        SGen sGen;

        /// <summary>
        /// InitializeComponent has to run first, because every later step reads or sets the named
        /// controls it creates.
        /// </summary>
        public FrmGPIMsLine(SGen sgen)
        {
            InitializeComponent();

            sGen = sgen;

            // These flags record whether at least one line row has distinct max and min values.
            // They decide both the combo lists and the note text.
            bool lgOPTTempEx = false;
            bool lgOPTPressEx = false;

            // A row counts when either its design pair or its operating pair differs. For example,
            // DGN_TEMP_MAX 120 with DGN_TEMP_MIN 120 but OPER_TEMP_MAX 90 with OPER_TEMP_MIN 60
            // sets the flag. An empty table, or one where every pair is equal, leaves it false.
            if ((from r in sGen.OPT_LINE_TBLs
                 where r.DGN_TEMP_MAX != r.DGN_TEMP_MIN || r.OPER_TEMP_MAX != r.OPER_TEMP_MIN
                 select r.LINE_LINENO).Count() > 0)
            {
                lgOPTTempEx = true;
            }

            // The pressure check mirrors the temperature check but reads the PRESS columns, so the
            // two flags can differ.
            if ((from r in sGen.OPT_LINE_TBLs
                 where r.DGN_PRESS_MAX != r.DGN_PRESS_MIN || r.OPER_PRESS_MAX != r.OPER_PRESS_MIN
                 select r.LINE_LINENO).Count() > 0)
            {
                lgOPTPressEx = true;
            }

            // One array per kind is shared by all nine combo boxes of that kind, so every case
            // offers the same choices.
            string[] ImsTemp;
            string[] ImsPress;

            if (lgOPTTempEx)
            {
                // With a range present, the list holds five entries, including the MIN variants.
                // The ambient entry stays last.
                ImsTemp = new string[] { "DGN_MAX", "DGN_MIN", "OPER_MAX", "OPER_MIN", "AMB" };
            }
            else
            {
                // Without any range, the MIN entries are left out because they would match the MAX
                // values, leaving three entries.
                ImsTemp = new string[] { "DGN_MAX", "OPER_MAX", "AMB" };
            }

            if (lgOPTPressEx)
            {
                // ATM is the pressure counterpart of AMB and is likewise always offered as the
                // last entry.
                ImsPress = new string[] { "DGN_MAX", "DGN_MIN", "OPER_MAX", "OPER_MIN", "ATM" };
            }
            else
            {
                ImsPress = new string[] { "DGN_MAX", "OPER_MAX", "ATM" };
            }

            // Setting IsChecked from code does not raise Click, so the handler is called directly
            // to apply the enable rules; the event args are unused, so null is passed. The calls
            // run from 1 to 9 so each box is handled after the boxes before it.
            optLC1.IsChecked = sGen.config_SGen.OPTLC1.ToBool();
            optLC_Click(optLC1, null);

            optLC2.IsChecked = sGen.config_SGen.OPTLC2.ToBool();
            optLC_Click(optLC2, null);

            optLC3.IsChecked = sGen.config_SGen.OPTLC3.ToBool();
            optLC_Click(optLC3, null);

            optLC4.IsChecked = sGen.config_SGen.OPTLC4.ToBool();
            optLC_Click(optLC4, null);

            optLC5.IsChecked = sGen.config_SGen.OPTLC5.ToBool();
            optLC_Click(optLC5, null);

            optLC6.IsChecked = sGen.config_SGen.OPTLC6.ToBool();
            optLC_Click(optLC6, null);

            optLC7.IsChecked = sGen.config_SGen.OPTLC7.ToBool();
            optLC_Click(optLC7, null);

            optLC8.IsChecked = sGen.config_SGen.OPTLC8.ToBool();
            optLC_Click(optLC8, null);

            optLC9.IsChecked = sGen.config_SGen.OPTLC9.ToBool();
            optLC_Click(optLC9, null);

            // Temp Items Bind
            cmbTemp1.ItemsSource = ImsTemp;
            // The saved string is matched against the list. If it is absent, for example a saved
            // DGN_MIN when the list now has only three entries, the combo shows no selection.
            cmbTemp1.SelectedValue = sGen.config_SGen.TEMP1;

            cmbTemp2.ItemsSource = ImsTemp;
            cmbTemp2.SelectedValue = sGen.config_SGen.TEMP2;

            cmbTemp3.ItemsSource = ImsTemp;
            cmbTemp3.SelectedValue = sGen.config_SGen.TEMP3;

            cmbTemp4.ItemsSource = ImsTemp;
            cmbTemp4.SelectedValue = sGen.config_SGen.TEMP4;

            cmbTemp5.ItemsSource = ImsTemp;
            cmbTemp5.SelectedValue = sGen.config_SGen.TEMP5;

            cmbTemp6.ItemsSource = ImsTemp;
            cmbTemp6.SelectedValue = sGen.config_SGen.TEMP6;

            cmbTemp7.ItemsSource = ImsTemp;
            cmbTemp7.SelectedValue = sGen.config_SGen.TEMP7;

            cmbTemp8.ItemsSource = ImsTemp;
            cmbTemp8.SelectedValue = sGen.config_SGen.TEMP8;

            cmbTemp9.ItemsSource = ImsTemp;
            cmbTemp9.SelectedValue = sGen.config_SGen.TEMP9;

            // Press Items Bind
            cmbPress1.ItemsSource = ImsPress;
            // Pressure combos are restored the same way from PRESS1 to PRESS9.
            cmbPress1.SelectedValue = sGen.config_SGen.PRESS1;

            cmbPress2.ItemsSource = ImsPress;
            cmbPress2.SelectedValue = sGen.config_SGen.PRESS2;

            cmbPress3.ItemsSource = ImsPress;
            cmbPress3.SelectedValue = sGen.config_SGen.PRESS3;

            cmbPress4.ItemsSource = ImsPress;
            cmbPress4.SelectedValue = sGen.config_SGen.PRESS4;

            cmbPress5.ItemsSource = ImsPress;
            cmbPress5.SelectedValue = sGen.config_SGen.PRESS5;

            cmbPress6.ItemsSource = ImsPress;
            cmbPress6.SelectedValue = sGen.config_SGen.PRESS6;

            cmbPress7.ItemsSource = ImsPress;
            cmbPress7.SelectedValue = sGen.config_SGen.PRESS7;

            cmbPress8.ItemsSource = ImsPress;
            cmbPress8.SelectedValue = sGen.config_SGen.PRESS8;

            cmbPress9.ItemsSource = ImsPress;
            cmbPress9.SelectedValue = sGen.config_SGen.PRESS9;

            // Red marks that at least one range was found in temperature, pressure or both, so the
            // MIN entries are offered. Blue marks that neither was found.
            if (lgOPTTempEx && lgOPTPressEx)
            {
                lblNote.Text = "Note ) There are some cases with two different design or operating temperatures and pressures.";
                lblNote.Foreground = Brushes.Red;
            }
            else if (lgOPTTempEx && !lgOPTPressEx)
            {
                lblNote.Text = "Note ) There are some cases with two different design or operating temperatures.";
                lblNote.Foreground = Brushes.Red;
            }
            else if (!lgOPTTempEx && lgOPTPressEx)
            {
                lblNote.Text = "Note ) There are some cases with two different design or operating pressures.";
                lblNote.Foreground = Brushes.Red;
            }
            else
            {
                // In this branch the lists hold only MAX and ambient or atmospheric entries.
                lblNote.Text = "Note ) There is no case with two different design nor operating conditions.";
                lblNote.Foreground = Brushes.Blue;
            }
        }

        /// <summary>
        /// Picks the case from the sender's control name. Checking box n enables box n+1 and case
        /// n's combo pair. Unchecking box n clears and disables boxes n+1 to 9 and disables case
        /// n's combos, so no later case can stay checked behind a cleared one.
        /// </summary>
        private void optLC_Click(object sender, RoutedEventArgs e)
        {
            // If sender is not a CheckBox, the as cast gives null and reading Name throws a
            // NullReferenceException.
            switch ((sender as CheckBox).Name)
            {
                case "optLC1":
                    // IsChecked is a nullable bool, so a null (indeterminate) state goes to the
                    // unchecked branch.
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC2.IsEnabled = true;
                        cmbTemp1.IsEnabled = true;
                        cmbPress1.IsEnabled = true;
                    }
                    else
                    {
                        // Setting IsChecked on the later boxes does not raise their Click
                        // handlers, so this branch has to clear every later box itself instead of
                        // relying on a cascade.
                        optLC2.IsChecked = false;
                        optLC2.IsEnabled = false;
                        optLC3.IsChecked = false;
                        optLC3.IsEnabled = false;
                        optLC4.IsChecked = false;
                        optLC4.IsEnabled = false;
                        optLC5.IsChecked = false;
                        optLC5.IsEnabled = false;
                        optLC6.IsChecked = false;
                        optLC6.IsEnabled = false;
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        // These combos are disabled but keep their selection; cmdOK_Click ignores
                        // them because it checks the box state, not the combo state.
                        cmbTemp1.IsEnabled = false;
                        cmbPress1.IsEnabled = false;
                    }
                    break;
                case "optLC2":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC3.IsEnabled = true;
                        cmbTemp2.IsEnabled = true;
                        cmbPress2.IsEnabled = true;
                    }
                    else
                    {
                        optLC3.IsChecked = false;
                        optLC3.IsEnabled = false;
                        optLC4.IsChecked = false;
                        optLC4.IsEnabled = false;
                        optLC5.IsChecked = false;
                        optLC5.IsEnabled = false;
                        optLC6.IsChecked = false;
                        optLC6.IsEnabled = false;
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp2.IsEnabled = false;
                        cmbPress2.IsEnabled = false;
                    }
                    break;
                // Each case below repeats the same pattern, shifted one position further along the
                // chain.
                case "optLC3":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC4.IsEnabled = true;
                        cmbTemp3.IsEnabled = true;
                        cmbPress3.IsEnabled = true;
                    }
                    else
                    {
                        optLC4.IsChecked = false;
                        optLC4.IsEnabled = false;
                        optLC5.IsChecked = false;
                        optLC5.IsEnabled = false;
                        optLC6.IsChecked = false;
                        optLC6.IsEnabled = false;
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp3.IsEnabled = false;
                        cmbPress3.IsEnabled = false;
                    }
                    break;
                case "optLC4":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC5.IsEnabled = true;
                        cmbTemp4.IsEnabled = true;
                        cmbPress4.IsEnabled = true;
                    }
                    else
                    {
                        optLC5.IsChecked = false;
                        optLC5.IsEnabled = false;
                        optLC6.IsChecked = false;
                        optLC6.IsEnabled = false;
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp4.IsEnabled = false;
                        cmbPress4.IsEnabled = false;
                    }
                    break;
                case "optLC5":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC6.IsEnabled = true;
                        cmbTemp5.IsEnabled = true;
                        cmbPress5.IsEnabled = true;
                    }
                    else
                    {
                        optLC6.IsChecked = false;
                        optLC6.IsEnabled = false;
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp5.IsEnabled = false;
                        cmbPress5.IsEnabled = false;
                    }
                    break;
                case "optLC6":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC7.IsEnabled = true;
                        cmbTemp6.IsEnabled = true;
                        cmbPress6.IsEnabled = true;
                    }
                    else
                    {
                        optLC7.IsChecked = false;
                        optLC7.IsEnabled = false;
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp6.IsEnabled = false;
                        cmbPress6.IsEnabled = false;
                    }
                    break;
                case "optLC7":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC8.IsEnabled = true;
                        cmbTemp7.IsEnabled = true;
                        cmbPress7.IsEnabled = true;
                    }
                    else
                    {
                        optLC8.IsChecked = false;
                        optLC8.IsEnabled = false;
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp7.IsEnabled = false;
                        cmbPress7.IsEnabled = false;
                    }
                    break;
                // Only box 9 remains after box 8, so unchecking here clears just that one box.
                case "optLC8":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        optLC9.IsEnabled = true;
                        cmbTemp8.IsEnabled = true;
                        cmbPress8.IsEnabled = true;
                    }
                    else
                    {
                        optLC9.IsChecked = false;
                        optLC9.IsEnabled = false;

                        cmbTemp8.IsEnabled = false;
                        cmbPress8.IsEnabled = false;
                    }
                    break;
                // The last case has no following box to enable, so only its own combo pair
                // changes.
                case "optLC9":
                    if ((sender as CheckBox).IsChecked == true)
                    {
                        cmbTemp9.IsEnabled = true;
                        cmbPress9.IsEnabled = true;
                    }
                    else
                    {
                        cmbTemp9.IsEnabled = false;
                        cmbPress9.IsEnabled = false;
                    }
                    break;
            }


        }

        /// <summary>
        /// Writes each case in order. A checked box stores the combo texts in TEMP_DESC and
        /// PRESS_DESC at index n-1; an unchecked box stores empty strings. The same values then go
        /// to the config so the constructor can restore them next time.
        /// </summary>
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Case 1 - 1
            if (optLC1.IsChecked == true)
            {
                // Text is read rather than SelectedValue. Example: case 1 checked with DGN_MAX and
                // ATM gives TEMP_DESC[0] = "DGN_MAX" and PRESS_DESC[0] = "ATM".
                sGen.TEMP_DESC[0] = cmbTemp1.Text;
                sGen.PRESS_DESC[0] = cmbPress1.Text;
            }
            else
            {
                // Blanking the entry keeps a stale value from an earlier run out of the arrays
                // when the case is now off.
                sGen.TEMP_DESC[0] = "";
                sGen.PRESS_DESC[0] = "";
            }

            // The ToString of a nullable bool gives "True" or "False", or an empty string when
            // there is no value; the constructor reads this back through ToBool.
            sGen.config_SGen.OPTLC1 = optLC1.IsChecked.ToString(); ;
            // Config stores the values just written to the arrays, so an unchecked case saves
            // empty TEMP and PRESS strings. On reopening, its combos show no selection.
            sGen.config_SGen.TEMP1 = sGen.TEMP_DESC[0];
            sGen.config_SGen.PRESS1 = sGen.PRESS_DESC[0];

            // Case 1 - 2
            if (optLC2.IsChecked == true)
            {
                // Index 1 belongs to case 2. Each later block shifts the array index by one, up to
                // index 8 for case 9.
                sGen.TEMP_DESC[1] = cmbTemp2.Text;
                sGen.PRESS_DESC[1] = cmbPress2.Text;
            }
            else
            {
                sGen.TEMP_DESC[1] = "";
                sGen.PRESS_DESC[1] = "";
            }

            // This is persisted even when box 2 was disabled by box 1 being unchecked; in that
            // case it was cleared, so it is saved as False.
            sGen.config_SGen.OPTLC2 = optLC2.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP2 = sGen.TEMP_DESC[1];
            sGen.config_SGen.PRESS2 = sGen.PRESS_DESC[1];

            // Case 1 - 3
            if (optLC3.IsChecked == true)
            {
                sGen.TEMP_DESC[2] = cmbTemp3.Text;
                sGen.PRESS_DESC[2] = cmbPress3.Text;
            }
            else
            {
                sGen.TEMP_DESC[2] = "";
                sGen.PRESS_DESC[2] = "";
            }

            sGen.config_SGen.OPTLC3 = optLC3.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP3 = sGen.TEMP_DESC[2];
            sGen.config_SGen.PRESS3 = sGen.PRESS_DESC[2];

            // Case 1 - 4
            if (optLC4.IsChecked == true)
            {
                sGen.TEMP_DESC[3] = cmbTemp4.Text;
                sGen.PRESS_DESC[3] = cmbPress4.Text;
            }
            else
            {
                sGen.TEMP_DESC[3] = "";
                sGen.PRESS_DESC[3] = "";
            }

            sGen.config_SGen.OPTLC4 = optLC4.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP4 = sGen.TEMP_DESC[3];
            sGen.config_SGen.PRESS4 = sGen.PRESS_DESC[3];

            // Case 1 - 5
            if (optLC5.IsChecked == true)
            {
                sGen.TEMP_DESC[4] = cmbTemp5.Text;
                sGen.PRESS_DESC[4] = cmbPress5.Text;
            }
            else
            {
                sGen.TEMP_DESC[4] = "";
                sGen.PRESS_DESC[4] = "";
            }

            sGen.config_SGen.OPTLC5 = optLC5.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP5 = sGen.TEMP_DESC[4];
            sGen.config_SGen.PRESS5 = sGen.PRESS_DESC[4];

            // Case 1 - 6
            if (optLC6.IsChecked == true)
            {
                // Cases after the first unchecked box always take this empty branch, because
                // optLC_Click cleared them.
                sGen.TEMP_DESC[5] = cmbTemp6.Text;
                sGen.PRESS_DESC[5] = cmbPress6.Text;
            }
            else
            {
                sGen.TEMP_DESC[5] = "";
                sGen.PRESS_DESC[5] = "";
            }

            sGen.config_SGen.OPTLC6 = optLC6.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP6 = sGen.TEMP_DESC[5];
            sGen.config_SGen.PRESS6 = sGen.PRESS_DESC[5];

            // Case 1 - 7
            if (optLC7.IsChecked == true)
            {
                sGen.TEMP_DESC[6] = cmbTemp7.Text;
                sGen.PRESS_DESC[6] = cmbPress7.Text;
            }
            else
            {
                sGen.TEMP_DESC[6] = "";
                sGen.PRESS_DESC[6] = "";
            }

            sGen.config_SGen.OPTLC7 = optLC7.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP7 = sGen.TEMP_DESC[6];
            sGen.config_SGen.PRESS7 = sGen.PRESS_DESC[6];

            // Case 1 - 8
            if (optLC8.IsChecked == true)
            {
                sGen.TEMP_DESC[7] = cmbTemp8.Text;
                sGen.PRESS_DESC[7] = cmbPress8.Text;
            }
            else
            {
                sGen.TEMP_DESC[7] = "";
                sGen.PRESS_DESC[7] = "";
            }

            sGen.config_SGen.OPTLC8 = optLC8.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP8 = sGen.TEMP_DESC[7];
            sGen.config_SGen.PRESS8 = sGen.PRESS_DESC[7];

            // Case 1 - 9
            if (optLC9.IsChecked == true)
            {
                // Case 9 fills the last array slot, index 8, so TEMP_DESC and PRESS_DESC need at
                // least nine elements.
                sGen.TEMP_DESC[8] = cmbTemp9.Text;
                sGen.PRESS_DESC[8] = cmbPress9.Text;
            }
            else
            {
                sGen.TEMP_DESC[8] = "";
                sGen.PRESS_DESC[8] = "";
            }

            // After this point all nine cases have been written to both the SGen arrays and the
            // config.
            sGen.config_SGen.OPTLC9 = optLC9.IsChecked.ToString(); ;
            sGen.config_SGen.TEMP9 = sGen.TEMP_DESC[8];
            sGen.config_SGen.PRESS9 = sGen.PRESS_DESC[8];

            // DialogResult is not set, so a ShowDialog caller gets false here as well as on
            // cancel. Any changes are already in sGen by this point.
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching sGen, so the arrays and config keep their previous values.
            Close();
        }
    }
}

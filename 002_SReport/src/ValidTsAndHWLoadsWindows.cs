/*
 * Holds two dialog windows. FrmValidTsGARNEMEX takes temperature flags in IsTs from the caller,
 * enables and ticks the matching boxes once its content renders, and on OK rewrites slots 1 to 9
 * from the enabled, ticked boxes, closing only when some flag is true. FrmOptions_HWLoads copies a
 * load unit and six numeric settings from a Config_SReport into its controls and suggests default
 * loads when the unit changes. On OK it validates all six settings, writes them back to the same
 * config object and reports through IsChanged whether any value really differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro;

namespace S_Report
{
    public partial class FrmValidTsGARNEMEX : Window
    {
        /// <summary>
        /// Slots 1 to 9 map to chkT1 to chkT9.
        /// </summary>
        public bool?[] IsTs { get; set; } = new bool?[10];

        public FrmValidTsGARNEMEX()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing the window any other way skips this method and leaves IsTs as the caller set it.
        /// </summary>
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first makes a box the user unticked end up false instead of keeping the
            // caller's true.
            for (int i = 1; i <= 9; i++) IsTs[i] = false;

            // A disabled box never counts, even when it is ticked.
            if (chkT1.IsEnabled && chkT1.IsChecked == true) IsTs[1] = true;
            if (chkT2.IsEnabled && chkT2.IsChecked == true) IsTs[2] = true;
            if (chkT3.IsEnabled && chkT3.IsChecked == true) IsTs[3] = true;
            if (chkT4.IsEnabled && chkT4.IsChecked == true) IsTs[4] = true;
            if (chkT5.IsEnabled && chkT5.IsChecked == true) IsTs[5] = true;
            if (chkT6.IsEnabled && chkT6.IsChecked == true) IsTs[6] = true;
            if (chkT7.IsEnabled && chkT7.IsChecked == true) IsTs[7] = true;
            if (chkT8.IsEnabled && chkT8.IsChecked == true) IsTs[8] = true;
            if (chkT9.IsEnabled && chkT9.IsChecked == true) IsTs[9] = true;

            // GetValueOrDefault turns null into false, so only true entries count.
            if (IsTs.Where(r => r.GetValueOrDefault()).Count() == 0)
            {
                MessageBox.Show("Min. one temerature shall be selected.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else this.Close();
        }

        /// <summary>
        /// Only true entries act here. A false or null entry leaves its box in whatever state the
        /// window's markup gives it, so the caller must fill IsTs before the content renders.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (IsTs[1] == true) { chkT1.IsEnabled = true; chkT1.IsChecked = true; }
            if (IsTs[2] == true) { chkT2.IsEnabled = true; chkT2.IsChecked = true; }
            if (IsTs[3] == true) { chkT3.IsEnabled = true; chkT3.IsChecked = true; }
            if (IsTs[4] == true) { chkT4.IsEnabled = true; chkT4.IsChecked = true; }
            if (IsTs[5] == true) { chkT5.IsEnabled = true; chkT5.IsChecked = true; }
            if (IsTs[6] == true) { chkT6.IsEnabled = true; chkT6.IsChecked = true; }
            if (IsTs[7] == true) { chkT7.IsEnabled = true; chkT7.IsChecked = true; }
            if (IsTs[8] == true) { chkT8.IsEnabled = true; chkT8.IsChecked = true; }
            if (IsTs[9] == true) { chkT9.IsEnabled = true; chkT9.IsChecked = true; }
        }
    }

    public partial class FrmOptions_HWLoads : Window
    {
        /// <summary>
        /// The three values fill txtSusMinLoad, txtRoundUpLoad and txtOverLoad in that order.
        /// Lookup ignores case, so a Tag of "KN" also finds the "kN" row.
        /// </summary>
        private static readonly Dictionary<string, double[]> RecommendedLoads
            = new Dictionary<string, double[]>(StringComparer.OrdinalIgnoreCase)
            {
                { "kgf", new double[] { 50, 20, 100 } },
                { "N",   new double[] { 500, 200, 1000 } },
                { "kN",  new double[] { 0.5, 0.2, 1 } },
                { "lbf", new double[] { 100, 50, 200 } }
            };

        private readonly Config_SReport config;
        /// <summary>
        /// Starts true so that radio checks made during InitializeComponent and LoadFromConfig make
        /// rdoLoadUnit_Checked return at once instead of overwriting the saved loads. The
        /// constructor clears it afterwards.
        /// </summary>
        private bool isLoading = true;

        /// <summary>
        /// True only after a valid OK when the unit or any numeric value differs from what the
        /// config held before. False does not mean the config was untouched, because a valid OK
        /// rewrites it anyway.
        /// </summary>
        public bool IsChanged { get; private set; } = false;

        public FrmOptions_HWLoads(Config_SReport _config)
        {
            InitializeComponent();

            // A null config is rejected up front because every later step reads or writes it.
            config = _config ?? throw new ArgumentNullException(nameof(_config));
            LoadFromConfig();
            isLoading = false;
        }

        private void rdoLoadUnit_Checked(object sender, RoutedEventArgs e)
        {
            if (isLoading) return;

            RadioButton rdo = sender as RadioButton;
            double[] loads;
            // A radio whose Tag is "N" fills in 500, 200 and 1000. A Tag missing from the table
            // leaves the three boxes unchanged.
            if (rdo?.Tag != null && RecommendedLoads.TryGetValue(rdo.Tag.ToString(), out loads))
            {
                // Invariant culture keeps the decimal point a dot, e.g. 0.5 for kN, which matches
                // how TryGetNumber parses.
                txtSusMinLoad.Text = loads[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
                txtRoundUpLoad.Text = loads[1].ToString(System.Globalization.CultureInfo.InvariantCulture);
                txtOverLoad.Text = loads[2].ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private void LoadFromConfig()
        {
            // Normalising lets the stored spelling vary: " lbs. " becomes "LBS" and selects
            // rdoLbf. A null, empty or unknown unit falls back to kgf.
            string unit = (config.LOAD_UNIT_HW ?? string.Empty).Trim()
                .ToUpperInvariant().Replace(".", "");
            switch (unit)
            {
                case "N": rdoN.IsChecked = true; break;
                case "KN": rdoKN.IsChecked = true; break;
                case "LB":
                case "LBS":
                case "LBF": rdoLbf.IsChecked = true; break;
                default: rdoKgf.IsChecked = true; break;
            }

            // Stored strings go in unchanged and are only checked when OK is pressed.
            txtSusMinLoad.Text = config.LOAD_SUS_MIN_HW;
            txtRoundUpLoad.Text = config.LOAD_ROUNDUP_HW;
            txtOverLoad.Text = config.LOAD_OVER_HW;
            txtHydFactor.Text = config.LOAD_HYD_FACTOR_HW;
            txtRegFactor.Text = config.LOAD_REG_FACTOR_HW;
            txtOverFactor.Text = config.LOAD_OVER_FACTOR_HW;
        }

        private string GetSelectedUnit()
        {
            RadioButton[] radios = new RadioButton[] { rdoKgf, rdoN, rdoKN, rdoLbf };
            foreach (RadioButton radio in radios)
            {
                // The stored unit is the checked radio's Tag text, which LoadFromConfig matches
                // after uppercasing and RecommendedLoads matches ignoring case.
                if (radio.IsChecked == true) return radio.Tag.ToString();
            }
            // Reached only when no radio is checked.
            return "KGF";
        }

        private bool TryGetNumber(TextBox txt, string label, double min, bool minExclusive,
                                  out string value)
        {
            // The out value is the trimmed text, not a reformatted number, so the config keeps the
            // user's spelling, such as "1.50".
            value = (txt.Text ?? string.Empty).Trim();
            double parsed;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
            // separator, so "1,000" fails. "NaN" and "Infinity" parse but are rejected explicitly.
            // minExclusive picks > or >=, so with min 0 an entry of "0" passes only when
            // minExclusive is false.
            bool ok = double.TryParse(value, System.Globalization.NumberStyles.Float,
                                      System.Globalization.CultureInfo.InvariantCulture, out parsed)
                      && !double.IsNaN(parsed) && !double.IsInfinity(parsed)
                      && (minExclusive ? parsed > min : parsed >= min);

            if (!ok)
            {
                // Produces, for example, "greater than 0" or "0 or greater" for the message.
                string rule = minExclusive ? string.Format("greater than {0}", min)
                                           : string.Format("{0} or greater", min);
                MessageBox.Show(this, label + " must be a number " + rule + ".", Title,
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Focusing and selecting the bad box lets the user retype at once.
                txt.Focus();
                txt.SelectAll();
            }

            return ok;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            string susMinLoad, roundUpLoad, overLoad, hydFactor, regFactor, overFactor;
            // Boxes are checked in order and the first bad one ends the method, so the config is
            // written only when all six pass. Only the SUS minimum may be zero.
            if (!TryGetNumber(txtSusMinLoad, "SUS Min. Vert. Load", 0, false, out susMinLoad)) return;
            if (!TryGetNumber(txtRoundUpLoad, "Significant Value", 0, true, out roundUpLoad)) return;
            if (!TryGetNumber(txtOverLoad, "Over SUS/OPE Load Limit", 0, true, out overLoad)) return;
            if (!TryGetNumber(txtHydFactor, "HYD Load Multiplier", 0, true, out hydFactor)) return;
            if (!TryGetNumber(txtRegFactor, "SUS/OPE Load Multiplier", 0, true, out regFactor)) return;
            if (!TryGetNumber(txtOverFactor, "Over SUS/OPE Load Multiplier", 0, true, out overFactor)) return;

            // The snapshot is taken before any write, so the comparison below sees the previous
            // values.
            string[] oldValues = GetConfigValues();

            config.LOAD_UNIT_HW = GetSelectedUnit();
            config.LOAD_SUS_MIN_HW = susMinLoad;
            config.LOAD_ROUNDUP_HW = roundUpLoad;
            config.LOAD_OVER_HW = overLoad;
            config.LOAD_HYD_FACTOR_HW = hydFactor;
            config.LOAD_REG_FACTOR_HW = regFactor;
            config.LOAD_OVER_FACTOR_HW = overFactor;

            string[] newValues = GetConfigValues();
            // The unit is compared ignoring case and the rest numerically, so "1" changed to "1.0"
            // is not a change. The loop stops at the first difference.
            IsChanged = !string.Equals(oldValues[0], newValues[0], StringComparison.OrdinalIgnoreCase);
            for (int i = 1; i < oldValues.Length && !IsChanged; i++)
            {
                IsChanged = !IsSameNumber(oldValues[i], newValues[i]);
            }

            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        /// <summary>
        /// Both snapshots come from this method, so each index holds the same setting in both.
        /// Index 0 must stay the unit because cmdOK_Click compares it as text.
        /// </summary>
        private string[] GetConfigValues()
        {
            return new string[]
            {
                config.LOAD_UNIT_HW,
                config.LOAD_SUS_MIN_HW,
                config.LOAD_ROUNDUP_HW,
                config.LOAD_OVER_HW,
                config.LOAD_HYD_FACTOR_HW,
                config.LOAD_REG_FACTOR_HW,
                config.LOAD_OVER_FACTOR_HW
            };
        }

        /// <summary>
        /// When both sides parse, the values compare numerically, so "0.50" equals ".5". Otherwise
        /// the trimmed texts must match exactly, with null counted as empty.
        /// </summary>
        private static bool IsSameNumber(string a, string b)
        {
            a = (a ?? string.Empty).Trim();
            b = (b ?? string.Empty).Trim();

            double p, q;
            if (double.TryParse(a, System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out p)
                && double.TryParse(b, System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out q))
            {
                return p == q;
            }
            return string.Equals(a, b, StringComparison.Ordinal);
        }
    }
}

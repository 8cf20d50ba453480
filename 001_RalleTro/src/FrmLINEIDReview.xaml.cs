using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalleTro
{
    /// <summary>
    /// Lets the user check and correct the line ID parts (area, fluid, serial, pipe spec) found in
    /// each source file before the sPDFs are created. The caller sets the static table and key
    /// flags before opening it and reads Result afterwards.
    /// </summary>
    public partial class FrmLINEIDReview : Window
    {
        public static List<REF_FILES_TBL> rEF_FILES_TBLs = new List<REF_FILES_TBL>();
        public static bool IsUseAreaAsKey { get; set; } = false;
        public static bool IsUsePipeSpecAsKey { get; set; } = false;

        /// <summary>
        /// Last replace rules ("old@new") per column, kept between openings and in the programs'
        /// settings.
        /// </summary>
        public static string FUNC_AREA { get; set; } = "";
        public static string FUNC_FLUID { get; set; } = "";
        public static string FUNC_SERIAL { get; set; } = "";

        public bool Result { get; private set; } = false;

        public FrmLINEIDReview()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            colArea.Visibility = IsUseAreaAsKey ? Visibility.Visible : Visibility.Collapsed;
            colPipeSpec.Visibility = IsUsePipeSpecAsKey ? Visibility.Visible : Visibility.Collapsed;
            lblFuncArea.Visibility = txtFuncArea.Visibility = IsUseAreaAsKey ? Visibility.Visible : Visibility.Collapsed;
            txtFuncArea.Text = FUNC_AREA;
            txtFuncFluid.Text = FUNC_FLUID;
            txtFuncSerial.Text = FUNC_SERIAL;
            dgLineIDs.ItemsSource = rEF_FILES_TBLs.OrderBy(r => r.SORT).ThenBy(r => r.FILE_ID).ToList();
        }

        /// <summary>
        /// "old@new" replaces old by new in the value; text without '@' or with an empty old part
        /// changes nothing.
        /// </summary>
        private static string ApplyRule(string value, string rule)
        {
            if (string.IsNullOrEmpty(rule) || value == null) return value;
            string[] parts = rule.Split('@');
            if (parts.Length != 2 || parts[0] == "") return value;
            return value.Replace(parts[0], parts[1]);
        }

        private void cmdApply_Click(object sender, RoutedEventArgs e)
        {
            dgLineIDs.CommitEdit();
            FUNC_AREA = txtFuncArea.Text;
            FUNC_FLUID = txtFuncFluid.Text;
            FUNC_SERIAL = txtFuncSerial.Text;
            foreach (REF_FILES_TBL r in rEF_FILES_TBLs)
            {
                if (IsUseAreaAsKey) r.AREA = ApplyRule(r.AREA, FUNC_AREA);
                r.FLUID = ApplyRule(r.FLUID, FUNC_FLUID);
                r.SERIAL = ApplyRule(r.SERIAL, FUNC_SERIAL);
            }
            dgLineIDs.Items.Refresh();
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            dgLineIDs.CommitEdit();
            FUNC_AREA = txtFuncArea.Text;
            FUNC_FLUID = txtFuncFluid.Text;
            FUNC_SERIAL = txtFuncSerial.Text;
            Result = true;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            Close();
        }
    }
}

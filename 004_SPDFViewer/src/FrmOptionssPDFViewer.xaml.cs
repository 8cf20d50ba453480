/*
 * Runs an options dialog that edits three displacement show limits and a support-tag checkbox kept
 * in the owning viewer's config. When the window renders, it reads the stored values into the
 * controls. Save turns numeric limit text into "value unit" form and compares each setting with
 * the stored one. A changed checkbox is saved at once and refreshes the viewer. Changed limits set
 * IsDataChanged, are all saved together and are pushed to DISPLACEMENTS_TBL.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmOptionssPDFViewer.xaml
    /// </summary>
    public partial class FrmOptionssPDFViewer : Window
    {
        /// <summary>
        /// Owning viewer that supplies ConfigRead and ConfigSave; every handler dereferences it, so
        /// the constructor must receive a non-null viewer.
        /// </summary>
        FrmSPDFViewer frmSPDFViewer;
        /// <summary>
        /// Public so the opener can read it after the dialog closes; only a changed displacement
        /// limit sets it, so a checkbox-only change leaves it false.
        /// </summary>
        public bool IsDataChanged = false;

        public FrmOptionssPDFViewer(FrmSPDFViewer _frmSPDFViewer)
        {
            InitializeComponent();

            frmSPDFViewer = _frmSPDFViewer;
        }

        private void CmdSave_Click(object sender, RoutedEventArgs e)
        {
            string ShowLimit_AxialDisplacement = "";
            string ShowLimit_LateralDisplacement = "";
            string ShowLimit_LiftOffDisplacement = "";
            string ShowSTDSuppTags = "False";
            ShowLimit_AxialDisplacement = txtShowLimit_AxialDisplacement.Text;
            ShowLimit_LateralDisplacement = txtShowLimit_LateralDisplacement.Text;
            ShowLimit_LiftOffDisplacement = txtShowLimit_LiftOffDisplacement.Text;
            // IsChecked is a nullable bool, so an indeterminate box gives an empty string here
            // rather than "True" or "False".
            ShowSTDSuppTags = chkShowSTDSuppTags.IsChecked.ToString();

            // Only purely numeric text gets the suffix: "5" becomes "5", a space and the first two
            // characters of UNIT_L's name. Text already carrying a suffix, or an empty box, is
            // left as typed, so reopening and saving unchanged values compares equal.
            if (ShowLimit_AxialDisplacement.IsNumeric())
                ShowLimit_AxialDisplacement = ShowLimit_AxialDisplacement + " " + EL_PRITERO.UNIT_L.ToString().Left(2);
            if (ShowLimit_LateralDisplacement.IsNumeric())
                ShowLimit_LateralDisplacement = ShowLimit_LateralDisplacement + " " + EL_PRITERO.UNIT_L.ToString().Left(2);
            if (ShowLimit_LiftOffDisplacement.IsNumeric())
                ShowLimit_LiftOffDisplacement = ShowLimit_LiftOffDisplacement + " " + EL_PRITERO.UNIT_L.ToString().Left(2);

            string oldShowLimit_AxialDisplacement = "";
            string oldShowLimit_LateralDisplacement = "";
            string oldShowLimit_LiftOffDisplacement = "";
            string oldShowSTDSuppTags = "False";

            // Stored values are read back so only real differences mark the dialog dirty; the
            // comparison uses the suffixed forms built above.
            frmSPDFViewer.ConfigRead("SHOWLIMIT_AXIALDISPLACEMENT", ref oldShowLimit_AxialDisplacement);
            frmSPDFViewer.ConfigRead("SHOWLIMIT_LATERALDISPLACEMENT", ref oldShowLimit_LateralDisplacement);
            frmSPDFViewer.ConfigRead("SHOWLIMIT_LIFTOFFDISPLACEMENT", ref oldShowLimit_LiftOffDisplacement);
            frmSPDFViewer.ConfigRead("SHOWSTDSUPPTAGS", ref oldShowSTDSuppTags);

            if (ShowLimit_AxialDisplacement != oldShowLimit_AxialDisplacement)
            {
                IsDataChanged = true;
                // Writes the suffixed form back into the box so the control matches what will be
                // saved.
                txtShowLimit_AxialDisplacement.Text = ShowLimit_AxialDisplacement;
            }
            if (ShowLimit_LateralDisplacement != oldShowLimit_LateralDisplacement)
            {
                IsDataChanged = true;
                txtShowLimit_LateralDisplacement.Text = ShowLimit_LateralDisplacement;
            }
            if (ShowLimit_LiftOffDisplacement != oldShowLimit_LiftOffDisplacement)
            {
                IsDataChanged = true;
                txtShowLimit_LiftOffDisplacement.Text = ShowLimit_LiftOffDisplacement;
            }

            // Compared case-insensitively because the stored text may differ in case from the
            // "True" or "False" produced by ToString.
            if (ShowSTDSuppTags.ToUpper() != oldShowSTDSuppTags.ToUpper())
            {
                frmSPDFViewer.ConfigSave("SHOWSTDSUPPTAGS", ShowSTDSuppTags);

                // The checkbox is set from the parsed string first, so IsChecked.Value on the next
                // line cannot be null.
                chkShowSTDSuppTags.IsChecked = ShowSTDSuppTags.ToBool();
                REST_NOTE_TBL.IsShowSTDSuppTags = chkShowSTDSuppTags.IsChecked.Value;

                // Refreshes the viewer with null sender and args so the new static REST_NOTE_TBL
                // flag takes effect before the dialog closes.
                frmSPDFViewer.SmartViewOption_Click(null, null);
            }

            if (IsDataChanged)
            {
                // All three limits are saved even if only one changed, keeping the stored set
                // consistent with what UpdateShowLimits receives.
                frmSPDFViewer.ConfigSave("SHOWLIMIT_AXIALDISPLACEMENT", ShowLimit_AxialDisplacement);
                frmSPDFViewer.ConfigSave("SHOWLIMIT_LATERALDISPLACEMENT", ShowLimit_LateralDisplacement);
                frmSPDFViewer.ConfigSave("SHOWLIMIT_LIFTOFFDISPLACEMENT", ShowLimit_LiftOffDisplacement);
                DISPLACEMENTS_TBL.UpdateShowLimits(ShowLimit_AxialDisplacement, ShowLimit_LateralDisplacement, ShowLimit_LiftOffDisplacement, EL_PRITERO.UNIT_L);
            }

            Close();
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only the Save handler writes config, so cancelling just clears the flag the opener
            // checks.
            IsDataChanged = false;
            Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            string ShowLimit_AxialDisplacement = "";
            string ShowLimit_LateralDisplacement = "";
            string ShowLimit_LiftOffDisplacement = "";
            string ShowSTDSuppTags = "False";
            frmSPDFViewer.ConfigRead("SHOWLIMIT_AXIALDISPLACEMENT", ref ShowLimit_AxialDisplacement);
            frmSPDFViewer.ConfigRead("SHOWLIMIT_LATERALDISPLACEMENT", ref ShowLimit_LateralDisplacement);            
            frmSPDFViewer.ConfigRead("SHOWLIMIT_LIFTOFFDISPLACEMENT", ref ShowLimit_LiftOffDisplacement);
            frmSPDFViewer.ConfigRead("SHOWSTDSUPPTAGS", ref ShowSTDSuppTags);
            // The boxes show the stored text as is, including any unit suffix added by an earlier
            // save.
            txtShowLimit_AxialDisplacement.Text = ShowLimit_AxialDisplacement;
            txtShowLimit_LateralDisplacement.Text = ShowLimit_LateralDisplacement;
            txtShowLimit_LiftOffDisplacement.Text = ShowLimit_LiftOffDisplacement;

            chkShowSTDSuppTags.IsChecked = ShowSTDSuppTags.ToBool();
        }
    }
}

/*
 * Shows a dialog for the IFC export settings: three include flags, a cross-section shape, four
 * colours with transparency, and East/North/Elevation shift values. When the window renders, it
 * reads each setting from the viewer's config, filling in defaults where nothing is stored. Colour
 * and transparency edits are shown only in the swatch text boxes; nothing is stored until save.
 * CmdSave_Click validates the shift fields, writes every value into the static Options_IFC state
 * and back to the viewer's config, then sets Result and closes. The viewer passed to the
 * constructor supplies the ConfigRead/ConfigSave store that both loading and saving depend on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleTro;
using RalleTro.Tools;
using RalleTro.IFC;
using RalleTro.Extensions;
using Dsafa.WpfColorPicker;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmOptionsIFC.xaml
    /// </summary>
    public partial class FrmOptionsIFC : Window
    {
        /// <summary>
        /// Owner viewer, used only as the config store for reading and writing the IFC_* keys.
        /// </summary>
        private FrmSPDFViewer frmSPDFViewer;
        /// <summary>
        /// Becomes true only when CmdSave_Click gets past validation; cancelling or closing the
        /// window any other way leaves it false, so the caller can tell whether Options_IFC was
        /// changed.
        /// </summary>
        public bool Result = false;

        public FrmOptionsIFC(FrmSPDFViewer _frmSPDFViewer)
        {
            InitializeComponent();
            frmSPDFViewer = _frmSPDFViewer;
        }

        /// <summary>
        /// Shared by the four colour buttons: the button name picks which swatch seeds the picker
        /// and which swatch and percentage box receive the chosen colour. Any name other than
        /// cmdColor1 to cmdColor3 falls to the default branch and acts on swatch 4.
        /// </summary>
        private void cmdColorChange_Click(object sender, RoutedEventArgs e)
        {
            // Placeholder only; every path through the switch below overwrites it.
            Color tmpColor = Colors.Aqua;
            switch ((sender as Button).Name)
            {
                case "cmdColor1":
                    tmpColor = ((SolidColorBrush)txtColor1.Background).Color;
                    break;
                case "cmdColor2":
                    tmpColor = ((SolidColorBrush)txtColor2.Background).Color;
                    break;
                case "cmdColor3":
                    tmpColor = ((SolidColorBrush)txtColor3.Background).Color;
                    break;
                case "cmdColor4":
                default:
                    tmpColor = ((SolidColorBrush)txtColor4.Background).Color;
                    break;
            }
            ColorPickerDialog colorPickerDialog = new ColorPickerDialog(tmpColor);
            bool? dialogresult = colorPickerDialog.ShowDialog();
            // ShowDialog returns bool?, so a null result and a false result are both treated as a
            // cancel and leave the swatch untouched.
            if (dialogresult == true)
            {
                Color theColor = colorPickerDialog.Color;
                switch ((sender as Button).Name)
                {
                    case "cmdColor1":
                        txtColor1.Background = new SolidColorBrush(theColor);
                        // The handler is detached while the percentage text is set in code, so the
                        // box is not painted blue as if the user had typed an unconfirmed value.
                        // It is attached again right after.
                        txtColor1_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(theColor);
                        txtColor1_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        break;
                    case "cmdColor2":
                        txtColor2.Background = new SolidColorBrush(theColor);
                        txtColor2_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(theColor);
                        txtColor2_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        break;
                    case "cmdColor3":
                        txtColor3.Background = new SolidColorBrush(theColor);
                        txtColor3_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(theColor);
                        txtColor3_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        break;
                    case "cmdColor4":
                    default:
                        txtColor4.Background = new SolidColorBrush(theColor);
                        txtColor4_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        txtColor4_TPer.Text = Options_IFC.GetTransparancyPercentage(theColor);
                        txtColor4_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
                        break;
                }
            }
        }

        /// <summary>
        /// A blue foreground marks a percentage the user has typed but not yet applied with Enter;
        /// txtColor_TPer_KeyDown turns it black again.
        /// </summary>
        private void txtColor_TPer_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tmptxt = (TextBox)(sender);
            tmptxt.Foreground = Brushes.Blue;
        }

        /// <summary>
        /// Applies a typed transparency percentage to the matching swatch when Enter is pressed.
        /// Other keys do nothing, so a value left blue was never applied.
        /// </summary>
        private void txtColor_TPer_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TextBox tmptxt = (TextBox)(sender);
                // The text is set back to black even when the value is rejected below, so black
                // means Enter was pressed, not that the value was accepted.
                tmptxt.Foreground = Brushes.Black;

                if (!tmptxt.Text.IsNumeric())
                    System.Windows.MessageBox.Show("Transparancy is to be numeric.", "Warning", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                {
                    // The percentage is mapped to alpha as 255 - trans/100*255 and truncated by
                    // the byte cast. For example, 65 gives 255 - 165.75 = 89.25, which becomes
                    // alpha 89. 0 gives fully opaque (255) and 100 gives fully transparent (0).
                    // RGB is kept from the current swatch.
                    double trans = tmptxt.Text.ToDouble();
                    Color tmpColor;
                    // The sender is matched to its swatch by comparing control names. A box that
                    // matches none of the four is ignored.
                    if (tmptxt.Name == txtColor1_TPer.Name)
                    {
                        tmpColor = ((SolidColorBrush)txtColor1.Background).Color;
                        tmpColor = Color.FromArgb((byte)(255 - trans / 100 * 255), tmpColor.R, tmpColor.G, tmpColor.B);
                        txtColor1.Background = new SolidColorBrush(tmpColor);
                    }
                    else if (tmptxt.Name == txtColor2_TPer.Name)
                    {
                        tmpColor = ((SolidColorBrush)txtColor2.Background).Color;
                        tmpColor = Color.FromArgb((byte)(255 - trans / 100 * 255), tmpColor.R, tmpColor.G, tmpColor.B);
                        txtColor2.Background = new SolidColorBrush(tmpColor);
                    }
                    else if (tmptxt.Name == txtColor3_TPer.Name)
                    {
                        tmpColor = ((SolidColorBrush)txtColor3.Background).Color;
                        tmpColor = Color.FromArgb((byte)(255 - trans / 100 * 255), tmpColor.R, tmpColor.G, tmpColor.B);
                        txtColor3.Background = new SolidColorBrush(tmpColor);
                    }
                    else if (tmptxt.Name == txtColor4_TPer.Name)
                    {
                        tmpColor = ((SolidColorBrush)txtColor4.Background).Color;
                        tmpColor = Color.FromArgb((byte)(255 - trans / 100 * 255), tmpColor.R, tmpColor.G, tmpColor.B);
                        txtColor4.Background = new SolidColorBrush(tmpColor);
                    }
                }
            }
        }

        /// <summary>
        /// After an OK/Cancel confirmation, restores the four swatch colours and sets the three
        /// shifts to "0". Nothing is stored until the dialog is saved, so cancelling the dialog
        /// after a reset keeps the stored values.
        /// </summary>
        private void cmdResetIFCColors_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Do you want to reset the color / shift options to the default values?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                Color tmpColor;
                // The default for colour 1 depends on the licensed company: one company value gets
                // a magenta tint, and all others get white. Both use alpha 89.
                if (MyLicense.Company == Companies.AFG)
                {
                    tmpColor = Color.FromArgb(89, 255, 0, 255);
                    txtColor1.Background = new SolidColorBrush(tmpColor);
                }
                else
                {
                    tmpColor = Color.FromArgb(89, 255, 255, 255);
                    txtColor1.Background = new SolidColorBrush(tmpColor);
                }
                // Unlike the picker and load paths, the TextChanged handler stays attached here,
                // so each percentage box turns blue after a reset.
                txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
                tmpColor = Color.FromArgb(255, 0, 128, 0);
                txtColor2.Background = new SolidColorBrush(tmpColor);
                txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
                tmpColor = Color.FromArgb(255, 255, 156, 0);
                txtColor3.Background = new SolidColorBrush(tmpColor);
                txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
                tmpColor = Color.FromArgb(89, 144, 238, 144);
                txtColor4.Background = new SolidColorBrush(tmpColor);
                txtColor4_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);

                // Shift boxes are reset as text only. Their unit conversion happens in
                // CmdSave_Click.
                txtEast.Text = "0";
                txtNorth.Text = "0";
                txtEL.Text = "0";
            }
        }

        /// <summary>
        /// Validates first and returns before touching any setting, so an invalid shift leaves both
        /// Options_IFC and the config unchanged. After that it updates each option in memory and in
        /// config, then closes with Result = true.
        /// </summary>
        private void CmdSave_Click(object sender, RoutedEventArgs e)
        {
            string err = "";
            string tmp = "";

            // An empty shift field is skipped by validation. A non-empty one is checked with
            // IsNumeric2 against the current length unit, and every failure is collected so all
            // bad fields are reported in one message.
            tmp = txtEast.Text.Trim();
            if (tmp != "")
                if (!tmp.IsNumeric2(EL_PRITERO.UNIT_L))
                    err += "Coordinate of East, " + tmp + " is not acceptable format.\r\n";

            tmp = txtNorth.Text.Trim();
            if (tmp != "")
                if (!tmp.IsNumeric2(EL_PRITERO.UNIT_L))
                    err += "Coordinate of North, " + tmp + " is not acceptable format.\r\n";

            tmp = txtEL.Text.Trim();
            if (tmp != "")
                if (!tmp.IsNumeric2(EL_PRITERO.UNIT_L))
                    err += "Coordinate of Elevation, " + tmp + " is not acceptable format.\r\n";

            if (err != "")
            {
                err += "\r\nPlease correct and try again.";
                System.Windows.MessageBox.Show(err, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            string result = "";
            // bool?.ToString() yields "True" or "False", which is the text stored under the config
            // key. Window_ContentRendered turns it back into a bool with ToBool.
            result = chkInsulT.IsChecked.ToString();
            Options_IFC.IsIncludeInsulT = chkInsulT.IsChecked.Value;
            frmSPDFViewer.ConfigSave("IFC_ISINCLUDEINSULT", result);

            result = chkHotCase.IsChecked.ToString();
            Options_IFC.IsIncludeHotCase = chkHotCase.IsChecked.Value;
            frmSPDFViewer.ConfigSave("IFC_ISINCLUDEHOTCASE", result);

            result = chkISOLink.IsChecked.ToString();
            Options_IFC.IsISOLink = chkISOLink.IsChecked.Value;
            frmSPDFViewer.ConfigSave("IFC_ISINCLUDEISOLINK", result);

            // IFC Section
            if (optCircular.IsChecked ?? false)
            {
                // The section is stored as the upper-case enum name, which is the same form
                // Window_ContentRendered compares against when reloading.
                result = MyIFC.IFCSections.Circle.ToString().ToUpper();
                Options_IFC.IFCSection = MyIFC.IFCSections.Circle;
            }
            else if (optPentagonal.IsChecked ?? false)
            {
                result = MyIFC.IFCSections.Pentagon.ToString().ToUpper();
                Options_IFC.IFCSection = MyIFC.IFCSections.Pentagon;
            }
            else if (optHexagonal.IsChecked ?? false)
            {
                result = MyIFC.IFCSections.Hexagon.ToString().ToUpper();
                Options_IFC.IFCSection = MyIFC.IFCSections.Hexagon;
            }
            else if (optOctagonal.IsChecked ?? false)
            {
                result = MyIFC.IFCSections.Octagon.ToString().ToUpper();
                Options_IFC.IFCSection = MyIFC.IFCSections.Octagon;
            }
            else
            {
                // When no other option is checked, the section falls back to Rectangle.
                result = MyIFC.IFCSections.Rectangle.ToString().ToUpper();
                Options_IFC.IFCSection = MyIFC.IFCSections.Rectangle;
            }
            frmSPDFViewer.ConfigSave("IFC_SECTION", result);

            // IFC Colors
            Color tmpColor;
            // Each swatch colour, including the alpha set through the percentage box, goes to
            // Options_IFC and is stored as a hex string that GetColorFromHexString reads back on
            // the next load.
            tmpColor = ((SolidColorBrush)txtColor1.Background).Color;
            Options_IFC.SetColor1(tmpColor);
            result = Options_IFC.GetHexStringFromColor(tmpColor);
            frmSPDFViewer.ConfigSave("IFC_COLOR1", result);
            tmpColor = ((SolidColorBrush)txtColor2.Background).Color;
            Options_IFC.SetColor2(tmpColor);
            result = Options_IFC.GetHexStringFromColor(tmpColor);
            frmSPDFViewer.ConfigSave("IFC_COLOR2", result);
            tmpColor = ((SolidColorBrush)txtColor3.Background).Color;
            Options_IFC.SetColor3(tmpColor);
            result = Options_IFC.GetHexStringFromColor(tmpColor);
            frmSPDFViewer.ConfigSave("IFC_COLOR3", result);
            tmpColor = ((SolidColorBrush)txtColor4.Background).Color;
            Options_IFC.SetColor4(tmpColor);
            result = Options_IFC.GetHexStringFromColor(tmpColor);
            frmSPDFViewer.ConfigSave("IFC_COLOR4", result);

            // IFC Shift
            if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
            { // ft
                // In Options_IFC, shifts are held in inches for feet projects. For example, a
                // value of 2 ft becomes 24.
                Options_IFC.EastShift = txtEast.Text.Trim().ToFt() * 12; // save shift to inch
                Options_IFC.NorthShift = txtNorth.Text.Trim().ToFt() * 12;
                Options_IFC.ELShift = txtEL.Text.Trim().ToFt() * 12;
            }
            else
            {
                // In Options_IFC, shifts are held in millimetres for metric projects. For example,
                // 2.5 m becomes 2500.
                Options_IFC.EastShift = txtEast.Text.Trim().ToDouble() * 1000; // save shift to mm
                Options_IFC.NorthShift = txtNorth.Text.Trim().ToDouble() * 1000;
                Options_IFC.ELShift = txtEL.Text.Trim().ToDouble() * 1000;
            }
            // The config keeps the raw text in display units rather than the converted value, so
            // reloading shows exactly what was typed.
            frmSPDFViewer.ConfigSave("IFC_EASTSHIFT", txtEast.Text);
            frmSPDFViewer.ConfigSave("IFC_NORTHSHIFT", txtNorth.Text);
            frmSPDFViewer.ConfigSave("IFC_ELSHIFT", txtEL.Text);

            Result = true;

            this.Close();
        }

        /// <summary>
        /// Loads every control from config after the window is first drawn. Before each ConfigRead,
        /// tmp is preset to a default and passed by ref, so the control shows that default unless
        /// ConfigRead writes a stored value into tmp.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            string tmp = "";
            tmp = "true";
            frmSPDFViewer.ConfigRead("IFC_ISINCLUDEINSULT", ref tmp);
            chkInsulT.IsChecked = tmp.ToBool();
            tmp = "false";
            frmSPDFViewer.ConfigRead("IFC_ISINCLUDEHOTCASE", ref tmp);
            chkHotCase.IsChecked = tmp.ToBool();
            tmp = "true";
            frmSPDFViewer.ConfigRead("IFC_ISINCLUDEISOLINK", ref tmp);
            chkISOLink.IsChecked = tmp.ToBool();

            tmp = "RECTANGLE";
            frmSPDFViewer.ConfigRead("IFC_SECTION", ref tmp);
            // Any stored value that matches none of the four upper-case names, including the
            // "RECTANGLE" default, selects the rectangular option.
            if (tmp == MyIFC.IFCSections.Circle.ToString().ToUpper())
                optCircular.IsChecked = true;
            else if (tmp == MyIFC.IFCSections.Pentagon.ToString().ToUpper())
                optPentagonal.IsChecked = true;
            else if (tmp == MyIFC.IFCSections.Hexagon.ToString().ToUpper())
                optHexagonal.IsChecked = true;
            else if (tmp == MyIFC.IFCSections.Octagon.ToString().ToUpper())
                optOctagonal.IsChecked = true;
            else
                optRectangular.IsChecked = true;

            Color tmpColor;
            tmp = "#59FFFFFF";
            frmSPDFViewer.ConfigRead("IFC_COLOR1", ref tmp);
            tmpColor = Options_IFC.GetColorFromHexString(tmp);
            txtColor1.Background = new SolidColorBrush(tmpColor);
            // The handler is detached while the text is filled, and the foreground is forced to
            // black, so loaded percentages never appear as pending edits.
            txtColor1_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
            txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
            txtColor1_TPer.Foreground = Brushes.Black;
            txtColor1_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
            tmp = "#FF008000";
            frmSPDFViewer.ConfigRead("IFC_COLOR2", ref tmp);
            tmpColor = Options_IFC.GetColorFromHexString(tmp);
            txtColor2.Background = new SolidColorBrush(tmpColor);
            txtColor2_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
            txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
            txtColor2_TPer.Foreground = Brushes.Black;
            txtColor2_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
            tmp = "#FFFFA500";
            frmSPDFViewer.ConfigRead("IFC_COLOR3", ref tmp);
            tmpColor = Options_IFC.GetColorFromHexString(tmp);
            txtColor3.Background = new SolidColorBrush(tmpColor);
            txtColor3_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
            txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
            txtColor3_TPer.Foreground = Brushes.Black;
            txtColor3_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);
            tmp = "#5990EE90";
            frmSPDFViewer.ConfigRead("IFC_COLOR4", ref tmp);
            tmpColor = Options_IFC.GetColorFromHexString(tmp);
            txtColor4.Background = new SolidColorBrush(tmpColor);
            txtColor4_TPer.TextChanged -= new TextChangedEventHandler(txtColor_TPer_TextChanged);
            txtColor4_TPer.Text = Options_IFC.GetTransparancyPercentage(tmpColor);
            txtColor4_TPer.Foreground = Brushes.Black;
            txtColor4_TPer.TextChanged += new TextChangedEventHandler(txtColor_TPer_TextChanged);

            tmp = "0";
            frmSPDFViewer.ConfigRead("IFC_EASTSHIFT", ref tmp);
            txtEast.Text = tmp;
            tmp = "0";
            frmSPDFViewer.ConfigRead("IFC_NORTHSHIFT", ref tmp);
            txtNorth.Text = tmp;
            tmp = "0";
            frmSPDFViewer.ConfigRead("IFC_ELSHIFT", ref tmp);
            txtEL.Text = tmp;

            // Unit labels follow the project length unit: feet for ft and meters otherwise. The
            // same test picks the inch or millimetre conversion in CmdSave_Click.
            if (EL_PRITERO.UNIT_L == Unit_Ls.ft)
            {
                lblEastUnit.Text = "feet";
                lblNorthUnit.Text = "feet";
                lblELUnit.Text = "feet";
            }
            else
            {
                lblEastUnit.Text = "meters";
                lblNorthUnit.Text = "meters";
                lblELUnit.Text = "meters";
            }
        }

        /// <summary>
        /// Closes without writing anything, leaving Result false.
        /// </summary>
        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Has no body; the shift boxes are checked and read only in CmdSave_Click.
        /// </summary>
        private void TxtEast_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Has no body, like the other shift-box handlers.
        /// </summary>
        private void txtNorth_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Has no body, like the other shift-box handlers.
        /// </summary>
        private void TxtEL_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}

/*
 * Lets the user shift a stress model so that a chosen node lands on new site coordinates, and
 * reports the shift as D_EAST, D_NORTH and D_EL. The window lists the distinct node numbers of the
 * given coordinate rows; picking one shows that node's coordinates converted to east, north and
 * elevation according to northDir, as reference values in the lbl fields and as editable values in
 * the txt fields. One TextChanged handler serves all three edit fields, rebuilding the origin text
 * and enabling OK only when some value differs from its reference. CmdOK_Click turns the edits
 * into deltas and sets IsDataChanged, which the caller can read once the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using RalleTro.Extensions;

using RalleTro.Tools;
using System.Runtime.CompilerServices;


namespace S_Gen
{
    /// <summary>
    /// Interaction logic for frmCoordShift_SGen.xaml
    /// </summary>

    
    public partial class FrmCoordShift_SGen : Window
    {
        
        public double D_EAST
        {
            get { return d_EAST; }
        }
        
        public double D_NORTH
        {
            get { return d_NORTH; }
        }
        
        public double D_EL
        {
            get { return d_EL; }
        }

        /// <summary>
        /// Rows supplied by the caller; a node may appear in several rows, and the first matching
        /// row supplies the shown coordinates.
        /// </summary>
        private List<CII_COOR_TBL> cII_COOR_TBLs;
        /// <summary>
        /// Set to true only by OK when at least one delta is non-zero; Cancel leaves it as it is.
        /// </summary>
        public bool IsDataChanged = false;

        /// <summary>
        /// Any value other than -X is handled as the -Z convention.
        /// </summary>
        private string northDir = "-X";
        
        /// <summary>
        /// The deltas stay 0 unless CmdOK_Click computes them; each is the new value minus the
        /// node's original value, in the model's length unit.
        /// </summary>
        private double d_EAST = 0;
        
        private double d_NORTH = 0;
        
        private double d_EL = 0;

        public FrmCoordShift_SGen(List < CII_COOR_TBL > _cII_COOR_TBLs, string _northDir)
        {
            
            InitializeComponent();
                                  
            cII_COOR_TBLs = _cII_COOR_TBLs;            
            
            northDir = _northDir;

            // Node numbers are sorted and deduplicated, so each node appears once in ascending
            // order.
            cmbNode.ItemsSource = cII_COOR_TBLs.Select(r=>r.COOR_NODE).OrderBy(r=>r).Distinct().ToList();
            
            cmbNode.SelectedIndex = 0;
            

        }

        private void CmdOK_Click(object sender, RoutedEventArgs e)
        {
            var tmpResult = MessageBox.Show("Do you want to shift stress model as per your inputs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            if (tmpResult != MessageBoxResult.Yes)
            {
                return;
            }

            // In inch mode the text is converted with ToInch2 and a blank field leaves its delta
            // at 0; otherwise a field counts only when IsNumeric accepts it. E.g. lblEast 50 and
            // txtEast 80 give d_EAST = 30.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                if (txtNorth.Text.Trim() != "")
                {
                    d_NORTH = txtNorth.Text.ToInch2() - lblNorth.Text.ToInch2();
                }
                if (txtEast.Text.Trim() != "")
                {
                    d_EAST = txtEast.Text.ToInch2() - lblEast.Text.ToInch2();
                }
                if (txtEL.Text.Trim() != "")
                {
                    d_EL = txtEL.Text.ToInch2() - lblEL.Text.ToInch2();
                }
            }
            else
            {
                if (txtEast.Text.IsNumeric())
                {
                    d_EAST = double.Parse(txtEast.Text) - double.Parse(lblEast.Text);
                }
                if (txtNorth.Text.IsNumeric())
                {
                    d_NORTH = double.Parse(txtNorth.Text) - double.Parse(lblNorth.Text);
                }
                if (txtEL.Text.IsNumeric())
                {
                    d_EL = double.Parse(txtEL.Text) - double.Parse(lblEL.Text);
                }
            }
            // The sum of absolute deltas is zero only when all three are zero; e.g. 30 + 0 + 0
            // marks the data as changed.
            if (d_EAST.Abs() + d_NORTH.Abs() + d_EL.Abs() == 0)
                IsDataChanged = false;
            else IsDataChanged = true;
            Close();
        }

        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CmbNode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item is the shown node number, parsed back to compare with COOR_NODE.
            int nODE = cmbNode.SelectedItem.ToString().ToInt32();
            // The shared handler is detached while the fields are cleared and refilled, so it does
            // not run on half-updated text and change cmdOK; it is attached again at the end.
            txtEast.TextChanged -= TxtEast_TextChanged;
            txtNorth.TextChanged -= TxtEast_TextChanged;
            txtEL.TextChanged -= TxtEast_TextChanged;
            txtEast.Text = "";
            lblEast.Text = "";
            txtNorth.Text = "";
            lblNorth.Text = "";
            txtEL.Text = "";
            lblEL.Text = "";
            var row1 = cII_COOR_TBLs.Where(r => r.COOR_NODE == nODE).First();

            grpOrigin.Header = "Coord. of Origin (Please Copy & Paste This to CAESARII's Title Block)";

            // Inch units show two decimals, other units whole numbers.
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                // Model axes map to site directions: with north along -X, east is -Z and north is
                // -X; otherwise east is X and north is -Z; elevation is Y in both cases. E.g.
                // X=100, Z=-50, Y=10 under -X gives E=50, N=-100, EL=10.
                if (northDir == "-X")
                {
                    lblEast.Text = (-row1.COOR_Z).ToString("0.00");
                    lblNorth.Text = (-row1.COOR_X).ToString("0.00");
                    
                }
                else
                {
                    lblEast.Text = (row1.COOR_X).ToString("0.00");
                    lblNorth.Text = (-row1.COOR_Z).ToString("0.00");
                }

                lblEL.Text = row1.COOR_Y.ToString("0.00");
            }
            else
            {
                if (northDir == "-X")
                {
                    lblEast.Text = (-row1.COOR_Z).ToString("0");
                    lblNorth.Text = (-row1.COOR_X).ToString("0");
                }
                else
                {
                    lblEast.Text = (row1.COOR_X).ToString("0");
                    lblNorth.Text = (-row1.COOR_Z).ToString("0");
                }
                lblEL.Text = row1.COOR_Y.ToString("0");
            }

            
            // The edit fields start equal to the reference values, so only a user edit creates a
            // shift.
            txtEast.Text = lblEast.Text;
            txtNorth.Text = lblNorth.Text;
            txtEL.Text = lblEL.Text;

            // Builds the text to paste into the CAESAR II title block, e.g.
            // NORTH=-X;NODE=20;E=50;N=-100;EL=10 for node 20 with the values above.
            if (northDir == "-X")
            {
                txtOrigin.Text = "NORTH=-X" + ";" + "NODE=" + nODE.ToString();
            }
            else
            {
                txtOrigin.Text = "NORTH=-Z" + ";" + "NODE=" + nODE.ToString();
            }
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                if (northDir == "-X")
                {
                    txtOrigin.Text += ";" + "E=" + (-row1.COOR_Z).ToString("0.00");
                    txtOrigin.Text += ";" + "N=" + (-row1.COOR_X).ToString("0.00");
                    txtOrigin.Text += ";" + "EL=" + row1.COOR_Y.ToString("0.00");
                }
                else
                {
                    txtOrigin.Text += ";" + "E=" + (row1.COOR_X).ToString("0.00");
                    txtOrigin.Text += ";" + "N=" + (-row1.COOR_Z).ToString("0.00");
                    txtOrigin.Text += ";" + "EL=" + row1.COOR_Y.ToString("0.00");
                }
            }
            else
            {
                if (northDir == "-X")
                {
                    txtOrigin.Text += ";" + "E=" + (-row1.COOR_Z).ToString("0");
                    txtOrigin.Text += ";" + "N=" + (-row1.COOR_X).ToString("0");
                    txtOrigin.Text += ";" + "EL=" + row1.COOR_Y.ToString("0");
                }
                else
                {
                    txtOrigin.Text += ";" + "E=" + (row1.COOR_X).ToString("0");
                    txtOrigin.Text += ";" + "N=" + (-row1.COOR_Z).ToString("0");
                    txtOrigin.Text += ";" + "EL=" + row1.COOR_Y.ToString("0");
                }
            }

            txtEast.TextChanged += TxtEast_TextChanged;
            txtNorth.TextChanged += TxtEast_TextChanged;
            txtEL.TextChanged += TxtEast_TextChanged;
        }

        /// <summary>
        /// Rebuilds the origin text from the typed values exactly as entered, without reformatting,
        /// and then decides whether OK is allowed.
        /// </summary>
        private void TxtEast_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (northDir == "-X")
            {
                txtOrigin.Text = "NORTH=-X" + ";" + "NODE=" + cmbNode.Text;
            }
            else
            {
                txtOrigin.Text = "NORTH=-Z" + ";" + "NODE=" + cmbNode.Text;
            }
            txtOrigin.Text += ";" + "E=" + txtEast.Text;
            txtOrigin.Text += ";" + "N=" + txtNorth.Text;
            txtOrigin.Text += ";" + "EL=" + txtEL.Text;

            if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
            {
                // Text that ToInch2 cannot convert throws, and the catch disables OK instead of
                // letting the exception leave the event.
                try
                {
                    // All three fields must be non-blank and the summed absolute difference from
                    // the references must be positive, so unchanged values keep OK disabled.
                    cmdOK.IsEnabled = txtEast.Text.Trim() != "" && txtNorth.Text.Trim() != "" && txtEL.Text.Trim() != "" &&
                        (Math.Abs(lblEast.Text.ToInch2() - txtEast.Text.ToInch2()) +
                        Math.Abs(lblNorth.Text.ToInch2() - txtNorth.Text.ToInch2()) +
                        Math.Abs(lblEL.Text.ToInch2() - txtEL.Text.ToInch2())) > (0);
                }
                catch (Exception)
                {
                    cmdOK.IsEnabled = false;
                }
            }
            else if (lblEast.Text.IsNumeric() && lblNorth.Text.IsNumeric() && lblEL.Text.IsNumeric() && txtEast.Text.IsNumeric() && txtNorth.Text.IsNumeric() && txtEL.Text.IsNumeric())
            {

                // Outside inch mode all six texts must pass IsNumeric, and OK is enabled only when
                // at least one value differs from its reference.
                if (
                    (Math.Abs(lblEast.Text.ToDouble() - txtEast.Text.ToDouble()) +
                    Math.Abs(lblNorth.Text.ToDouble() - txtNorth.Text.ToDouble()) +
                    Math.Abs(lblEL.Text.ToDouble() - txtEL.Text.ToDouble())) > (0)
                    )
                {
                    cmdOK.IsEnabled = true;
                }
                else cmdOK.IsEnabled = false;
            }
            else
            {
                cmdOK.IsEnabled = false;
            }
        }
        

    }
}

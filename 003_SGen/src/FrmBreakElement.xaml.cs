/*
 * Edits the settings for breaking an element in a dialog window. The caller seeds the three
 * properties through the constructor, and the window copies them into its controls once its
 * content is rendered. OK validates both text boxes, writes the parsed values back and closes with
 * a true result.
 */
using System;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen;

/// <summary>
///     FrmBreakElement.xaml 的交互逻辑
/// </summary>
public partial class FrmBreakElement : Window
{
    public double FirstDistance { get; set; }

    public double OtherLengths { get; set; }

    public bool IsAddRest { get; set; } = false;

    public FrmBreakElement(double firstDistance, double otherlengths, bool isAddRest)
    {
        FirstDistance = firstDistance;
        OtherLengths = otherlengths;
        IsAddRest = isAddRest;
        InitializeComponent();
    }

    /// <summary>
    /// Both fields are checked before any property changes, so an invalid entry leaves the previous
    /// values intact and keeps the window open.
    /// </summary>
    private void cmdOK_Click(object sender, RoutedEventArgs e)
    {
        if (!txtFirstDistance.Text.IsNumeric())
        {
            MessageBox.Show("Please input numeric data for the distance.",
                            "Information",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
            return;
        }

        if (!txtOtherLengths.Text.IsNumeric())
        {
            MessageBox.Show("Please input numeric data for the element lengths.",
                            "Information",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
            return;
        }

        this.FirstDistance = txtFirstDistance.Text.ToDouble();
        this.OtherLengths = txtOtherLengths.Text.ToDouble();
        // An indeterminate (null) check box state counts as false.
        this.IsAddRest = chkAddRest.IsChecked.GetValueOrDefault();

        // Setting DialogResult closes the dialog and tells the caller the new values are ready to
        // read.
        DialogResult = true;
    }

    private void cmdCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    /// <summary>
    /// This runs after the constructor, so the seeded property values are already set and can fill
    /// the controls. The labels also show the current length unit.
    /// </summary>
    private void Window_ContentRendered(object sender, EventArgs e)
    {
        lblFirstDistance.Text = $"Distance from Start Node ({EL_PRITERO.UNIT_L}):";
        lblOtherLengths.Text = $"Length of Second and Subsequent Elements ({EL_PRITERO.UNIT_L}):";
        txtFirstDistance.Text = FirstDistance.ToString();
        txtOtherLengths.Text = OtherLengths.ToString();
        chkAddRest.IsChecked = IsAddRest;
    }
}

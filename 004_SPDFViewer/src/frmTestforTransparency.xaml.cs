/*
 * A window whose content comes entirely from its XAML; the constructor only loads that layout.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Windows;
using System.Windows.Controls;
namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for frmTestforTransparency.xaml
    /// </summary>
    public partial class frmTestforTransparency : Window
    {
        public frmTestforTransparency()
        {
            InitializeComponent();
        }
    }
}

/*
 * Defines a progress model whose single counter of completed items starts at zero, next to an
 * empty partial declaration of the FrmC2ISOs window.
 */
using System.IO;

using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using Dsafa.WpfColorPicker;

using RalleTro;


using RalleTro.Tools;

using System.Timers;
using System.Windows.Shapes;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Label = System.Windows.Controls.Label;

using Path = System.IO.Path;
using DocumentFormat.OpenXml.Spreadsheet;




namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmC2ISO.xaml
    /// </summary>
    /// 
    public class ProgressReportModelforC2ISO
    {
        /// <summary>
        /// Starts at zero, so a newly created model reports no completed work.
        /// </summary>
        public int CompletedC2ISO { get; set; } = 0;
    }
    public partial class FrmC2ISOs : Window
    {
    }
}

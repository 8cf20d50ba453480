/*
 * Declares two mode enumerations nested in the plot window class and adds nothing else to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using RalleTro;
using RalleTro.Tools;
using System.IO;
using HelixToolkit.Wpf;
using Dsafa.WpfColorPicker;
using System.IO.Compression;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using S_Gen.Properties;
using System.Management.Instrumentation;

namespace S_Gen
{
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// None is the zero value, so an unset field of this type reads as None.
        /// </summary>
        public enum SegDirModes { None,SelectedOnly,All }
        /// <summary>
        /// Default is the last member (value 4), so an unset field of this type holds Group, not
        /// Default.
        /// </summary>
        public enum SelectionModes { Group,Segment,Line,File,Default }
    }
}

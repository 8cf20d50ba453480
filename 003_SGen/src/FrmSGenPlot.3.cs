using System.Windows;
using System.Windows.Controls;
using RalleTro;
using RalleTro.Tools;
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
    }
}

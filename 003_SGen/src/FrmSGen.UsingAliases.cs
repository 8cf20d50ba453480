using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using ADODB;
using Microsoft.Win32;
using Shell = System.Windows;
using System.Xaml;
using RalleTro;
using RalleTro.Tools;
using RalleTro.H_Gen;
using Media = System.Windows.Media;
using MediaColor = System.Windows.Media.Color;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary> 
    public partial class FrmSGen : Window
    {
    }
}

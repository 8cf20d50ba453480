using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using SPDFViewer;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using static RalleTro.ModelComparison;

namespace SPDFViewer
{
    #region Process_Stressed_Locals_NEW_Load
    public partial class FrmMangeNewsPDFs : Window
    {
    }
    #endregion
}

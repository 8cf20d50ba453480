using RalleTro;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using SPDFViewer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SPDFViewer
{
    #region Validations_sPDF_sReport_sGenM
    public partial class FrmMangeNewsPDFs : Window
    {
    }
    #endregion
}

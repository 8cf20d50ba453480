/*
 * Predicates over SPDF records that compare each record's ISOTYPE with the form's sOURCE_TYPE
 * field: one checks only the type, and one also needs a non-empty type and the IsWithISOSource
 * flag.
 */
using RalleTro;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Shapes;
using System.Security.Cryptography;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Shell;
using Dsafa.WpfColorPicker;
using Window = System.Windows.Window;
using Microsoft.Win32;
using DocumentFormat.OpenXml.Presentation;
using System.Runtime.Remoting.Messaging;
using DocumentFormat.OpenXml.Bibliography;
using System.ComponentModel.Design.Serialization;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Office2016.Drawing.Command;
using DocumentFormat.OpenXml.Office2016.Presentation.Command;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Forms;
using DocumentFormat.OpenXml;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        /// <summary>
        /// String != is ordinal and case-sensitive, so a type differing only in letter case counts
        /// as another type.
        /// </summary>
        private bool IsOtherIsoType(SPDF r)
        {
            return r.ISOTYPE != sOURCE_TYPE;
        }
        /// <summary>
        /// Narrows IsOtherIsoType: a record with an empty ISOTYPE, or whose IsWithISOSource is not
        /// true, is rejected even when its type differs from sOURCE_TYPE.
        /// </summary>
        private bool IsOtherIsoTypeWithSource(SPDF r)
        {
            return (r.ISOTYPE != "" && r.IsWithISOSource == true && r.ISOTYPE != sOURCE_TYPE);
        }
    }
}

/*
 * Predicates that flag SPDF records whose ISOTYPE differs from the form's sOURCE_TYPE value.
 */
using RalleTro;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using PdfSharp.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace S_Report {
    public partial class FrmSReport : Window {
        private bool IsOtherSourceType(SPDF r) {
            return r.ISOTYPE != sOURCE_TYPE;
        }

        /// <summary>
        /// Stricter than IsOtherSourceType: an empty ISOTYPE or a false IsWithISOSource yields
        /// false here.
        /// </summary>
        private bool IsOtherIsoSourceType(SPDF r) {
            return r.ISOTYPE != "" && r.IsWithISOSource && r.ISOTYPE != sOURCE_TYPE;
        }
    }
}

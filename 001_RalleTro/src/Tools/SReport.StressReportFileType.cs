using RalleTro.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// The explicit values fix the stored number for each type: txt 0, pdf 1, AutoPIPE 2.
        /// </summary>
        public enum StressReportFileType { txt = 0, pdf = 1, AutoPIPE = 2 }
    }
}

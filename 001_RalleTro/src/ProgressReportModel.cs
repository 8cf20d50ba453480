/*
 * Bundles a completion percentage, an optional SPDF value and a continued-notes-only flag for
 * progress reporting.
 */
using RalleTro;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RalleTro
{
    public class ProgressReportModel
    {
        /// <summary>
        /// Starts at zero, and nothing here limits it to 0–100.
        /// </summary>
        public int PercentageComplete { get; set; } = 0;
        public SPDF? sPDF { get; set; }
        public bool IsContinuedNotesOnly = false;
    }

}

/*
 * Holds an SPDF value, a completion percentage starting at zero, and a boolean flag.
 */
namespace SPDFViewer
{
    public class   ProgressReportModel
    {
        public SPDF sPDF { get; set; }
        public int PercentageComplete { get; set; } = 0;
        public bool IsContinuedNotesOnly = false;
    }
}

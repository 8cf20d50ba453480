#nullable disable
namespace RalleTro
{
    #region Using Directives

    using RalleTro.Tools;
    using DocumentFormat.OpenXml.Drawing.Charts;
    using HelixToolkit.Wpf;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;
    using Brushes = System.Windows.Media.Brushes;
    using Button = System.Windows.Controls.Button;
    using CheckBox = System.Windows.Controls.CheckBox;
    using ColorConverter = System.Windows.Media.ColorConverter;
    using Label = System.Windows.Controls.Label;
    using Path = System.IO.Path;

    #endregion

    public static partial class PlotTools
    {
        static public void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, bool isForSGenReference = false)
        {
            // Prefer the given report; otherwise fall back to the one held by the PDF record. If
            // both are null this dereferences null and throws.
            SReport _currentReport = _sReport != null ? _sReport : sPDF.sReport;
            // Collects every element ID in the report, so the full build draws all elements. An
            // empty table yields an empty list, not null.
            List<int> selectedELIDs = _currentReport.CII_EL_TBLs.Select(r => r.EL_ID).ToList();
            Create_Elements3D_sReport(_currentReport, sPDF, isLastestsReport, null, selectedELIDs, null, null, isForSGenReference, false, false);
        }

        /// <summary>
        /// Builds only the elements whose IDs are passed, with the SGen reference flag always
        /// false.
        /// </summary>
        static public void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, List<int> eL_IDs)
        {
            Create_Elements3D_sReport(_sReport, sPDF, isLastestsReport, null, eL_IDs, null, null, false, false, false);
        }
    }
}

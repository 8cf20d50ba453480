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
        /// Builds the report's elements (all when eL_IDs is null) from its CII tables into the
        /// report's EL_3DMs: latest reports as revised models, older ones and S-Gen references
        /// as transparent reference models. Each element keeps the source files and the sPDF it
        /// belongs to, and takes its design data from the line/pipe spec tables (keyed by area and
        /// pipe spec as the flags say), as the rebuilt elements lose what was set on the old ones.
        /// </summary>
        static public void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, List<REF_FILES_TBL> rEF_FILES_TBLs,
            List<int> eL_IDs, List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs,
            bool isForSGenReference = false, bool isAreaKey = false, bool isPipeSpecKey = false)
        {
            SReport sReport = _sReport ?? sPDF?.sReport;
            if (sReport == null) return;
            SGenRunModes mode = !isLastestsReport || isForSGenReference ? SGenRunModes.Rep : SGenRunModes.Rev;
            Create_Elements3D_sGen_CII(sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs, sReport.CII_RIGID_TBLs, sReport.CII_COOR_TBLs, sReport.EL_3DMs, mode);
            if (eL_IDs != null) sReport.EL_3DMs.RemoveAll(r => !eL_IDs.Contains(r.EL_TBL.EL_ID));
            foreach (EL_PRITERO eL_3D in sReport.EL_3DMs)
            {
                eL_3D.sPDF = sPDF;
                if (rEF_FILES_TBLs != null) eL_3D.REF_FILES_TBLs = rEF_FILES_TBLs;
            }
            EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, s_LINE_SPEC_TBLs, s_PIPE_SPEC_TBLs, isAreaKey, isPipeSpecKey);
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

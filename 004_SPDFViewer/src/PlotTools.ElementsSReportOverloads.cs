/*
 * Two convenience overloads forward to the ten-argument Create_Elements3D_sReport, filling its
 * remaining arguments with null and false. The first takes its element IDs from the report itself;
 * the second uses the IDs the caller passes.
 */
using RalleTro.Tools;
using DocumentFormat.OpenXml.Presentation;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Shell;
using OxyPlot.Wpf;
using Syncfusion.PdfViewer.WPF;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static RalleTro.Tools.CII_EL_TBL;
using static RalleTro.Tools.MyTools;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        public static void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, bool isForSGenReference = false)
        {
            // A null _sReport falls back to the report held by sPDF.
            var sReport = _sReport != null ? _sReport : sPDF.sReport;
            // Every EL_ID in the report's CII_EL_TBLs is passed on, in table order and with
            // duplicates kept.
            var eL_IDs_for3DModel = sReport.CII_EL_TBLs.Select(r => r.EL_ID).ToList();
            Create_Elements3D_sReport(sReport, sPDF, isLastestsReport, null, eL_IDs_for3DModel, null, null, isForSGenReference, false, false);
        }
        public static void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, List<int> eL_IDs)
        {
            // _sReport is forwarded as given, with no fallback to sPDF.sReport here, and
            // isForSGenReference is fixed to false.
            Create_Elements3D_sReport(_sReport, sPDF, isLastestsReport, null, eL_IDs, null, null, false, false, false);
        }
    }
}

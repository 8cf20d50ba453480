/*
 * Adds a nested enum to the partial SReport class that names the two report file formats, txt and
 * pdf.
 */
using System.Windows;
using RalleTro.Extensions;
using DocumentFormat.OpenXml.Drawing.Diagrams;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml;
using HelixToolkit.Wpf;
using System.Windows.Documents.DocumentStructures;
using PdfSharp.Drawing;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region Txt Stress Report

        public enum StressReportFileType
        {
            /// <summary>
            /// The names are lowercase, so ToString() returns exactly "txt" or "pdf".
            /// </summary>
            txt, pdf
        }

        #endregion Txt Stress Report
    }
}

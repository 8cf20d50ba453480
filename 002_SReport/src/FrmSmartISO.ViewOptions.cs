using System;
using System.Windows;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Advanced;
using System.Linq;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PdfSharp;
using System.Windows.Threading;
using System.Windows.Markup;
using PdfSharp.Fonts;
using S_Report;

using WinForms = System.Windows.Forms;
using System.Xml.XPath;
using System.Windows.Resources;
using Dsafa.WpfColorPicker;
using Point = System.Windows.Point;
using Path = System.IO.Path;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using DocumentFormat.OpenXml.Vml.Spreadsheet;



namespace S_Report
{
    /// <summary>
    /// This Class Creates New Smart ISOS from A Previously Finished Stress Report And Displays The ISOS In A 3D View Port.
    /// </summary>
    public partial class FrmSmartISO : Window
    {

        /// <summary>
        /// Automatically relocate for the next drawing.
        /// </summary>
        public static bool IsAutoRelocationforNext { get; set; } = false;

        /// <summary>
        /// Show all key dimensions.
        /// </summary>
        public static bool IsShowAllDims { get; set; } = true;

        /// <summary>
        /// Show 3D CAD Model checkbox.
        /// </summary>
        public static bool IsShow3DCADModel { get; set; } = true;

        /// <summary>
        /// Show coordinate system inside CAD Model.
        /// </summary>
        public static bool IsShowCoordinate { get; set; } = true;

        /// <summary>
        /// Show columns in init view.
        /// </summary>
        public static bool IsShowColumn { get; set; } = false;

        /// <summary>
        /// 0: nodes, 1: table, 2: none
        /// </summary>
        public static int OptShowLoads { get; set; } = 0;

        /// <summary>
        /// Equal negative components on all three axes give a diagonal, isometric-style look
        /// direction. Being static, it is shared by every window instance, so a change made in one
        /// window carries over to the next.
        /// </summary>
        private static Vector3D viewAngle { get; set; } = new Vector3D(-1, -1, -1);

        /// <summary>
        /// True only while r is absent from donesPDFs. The Contains check of that collection
        /// decides what counts as the same report, so adding r there makes this false from then on.
        /// </summary>
        private bool IsNotDone(RalleTro.SPDF r) => !donesPDFs.Contains(r);

    }
}

/*
 * Compares entries that share an ID with the newest entry for their name, and records changed
 * bends and supports in a shared change list, reporting progress as it goes. It also loads entries
 * into a Syncfusion viewer through temp files, renders a cached thumbnail into a WPF Image, and
 * fills a combo box with entry names and fixed choices. The rest creates a blank 420 x 297 mm PDF
 * with preset info entries, updates each entry's bounding box from a report's node coordinates,
 * and forwards an overlap check with both of its check flags off.
 */
using RalleTro.Extensions;
using RalleTro.S_CII;
using RalleTro.S_GenM;
using RalleTro.S_REF;
using RalleTro.Tools;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;


namespace SPDFViewer
{
    public partial class SPDF
    {
        #region "Functions_C.N.G"

        #region "Fill_the_List_of_CNG_Summary_Table"
        /// <summary>
        /// Pairs each ID that has both a latest and a non-latest entry, then compares sPDF1 with
        /// sPDF2 point by point. sPDF1 is the first entry in list order with that ID, and sPDF2 is
        /// the newest entry with the latest name. A point of sPDF1 with no match at the same
        /// rounded position in sPDF2 adds a row, and so does a matched point whose tags or pipe
        /// size differ.
        /// </summary>
        public static async Task TableFill_CNG_IVSI_TBLs(List<SPDF> sPDFs, List<CNG_POINT_TBL> cNG_IVSI_TBLs, Unit_Ls unit_L, IProgress<ProgressReportModel> progress)
        {
            // Rows with this prefix are cleared before refilling; all other existing rows are
            // kept, and new rows are appended after them.
            cNG_IVSI_TBLs.RemoveAll(r => r.CNG_NOTES_LAYOUT.StartsWith("● Point unmatched"));

            ProgressReportModel report = new ProgressReportModel();
            // Awaiting this makes the zero report go out before any comparison starts; the same
            // report object is changed and reported again later.
            await Task.Run(() =>
            {
                report.PercentageComplete = 0;
                progress.Report(report);
            });

            // Anonymous types compare by value, so Distinct collapses repeats. For example, two
            // old entries with ID 7 joined to one latest entry give two identical pairs, and only
            // one survives.
            var _sPDFs = sPDFs.Where(r => !r.IsLatest).Join(sPDFs.Where(r => r.IsLatest), r1 => r1.Name_sPDFID, r2 => r2.Name_sPDFID,
                    (r1, r2) => new { r2.Name_sPDF2, r2.Name_sPDFID }).Distinct();

            // 25.4 is millimetres per inch; any other unit gives 1.
            double mulitply = unit_L == Unit_Ls.mm ? 25.4 : 1;

            int i = 0;
            foreach (var _sPDF in _sPDFs)
            {
                i = i + 1;
                // The join guarantees an entry with this ID exists, so First does not throw here.
                SPDF sPDF1 = sPDFs.Where(r => r.Name_sPDFID == _sPDF.Name_sPDFID).First();
                // OrderByDescending is stable, so entries with equal dates keep their list order
                // and the first of them wins.
                SPDF sPDF2 = sPDFs.Where(r => r.Name_sPDF2 == _sPDF.Name_sPDF2).OrderByDescending(r => r.Date_sPDF).First();

                //1. Bends
                IEnumerable<CII_COOR_TBL> rs1_1 = sPDF1.sGenM.CII_BEND_TBLs.Join(sPDF1.sGenM.CII_COOR_TBLs, r1 => r1.BEND_REF_NODE, r2 => r2.COOR_NODE, (r1, r2) => r2);
                // rs1_1 holds the coordinate row of each bend's reference node in sPDF1, so a node
                // referenced by two bends appears twice.
                if (rs1_1 != null)
                {
                    foreach (var r1_1 in rs1_1)
                    {
                        // Positions match when X, Y and Z agree after formatting to two decimals.
                        // For example, 1234.567 and 1234.5749 both give "1234.57" and match, while
                        // 1234.564 gives "1234.56" and does not. A matching sPDF2 row counts only
                        // if its node number is a bend reference node in sPDF1's bend table.
                        int _Node_O = sPDF1.sGenM.CII_BEND_TBLs.Join(sPDF2.sGenM.CII_COOR_TBLs.Where(r => r.COOR_Z.ToString("0.00") == r1_1.COOR_Z.ToString("0.00") &&
                                                                                                         r.COOR_Y.ToString("0.00") == r1_1.COOR_Y.ToString("0.00") &&
                                                                                                         r.COOR_X.ToString("0.00") == r1_1.COOR_X.ToString("0.00")),
                                r1 => r1.BEND_REF_NODE, r2 => r2.COOR_NODE, (r1, r2) => r2.COOR_NODE).FirstOrDefault();

                        // FirstOrDefault on int yields 0 when nothing matched, so a match on node
                        // 0 is treated as no match.
                        if (_Node_O == 0)
                        {
                            // With NorthDir "-X", East is -Z and North is -X; otherwise East is X
                            // and North is -Z, and elevation is Y either way. Example: point
                            // (X=10, Y=3, Z=5) gives East -5, North -10 with "-X", and East 10,
                            // North -5 otherwise.
                            cNG_IVSI_TBLs.Add(new CNG_POINT_TBL()
                            {
                                CNG_SPDF2 = _sPDF.Name_sPDF2,
                                CNG_EAST = (sPDF1.NorthDir == "-X" ? -1 * r1_1.COOR_Z : r1_1.COOR_X),
                                CNG_NORTH = (sPDF1.NorthDir == "-X" ? -1 * r1_1.COOR_X : -1 * r1_1.COOR_Z),
                                CNG_EL = r1_1.COOR_Y,
                                CNG_NOTES_LAYOUT = "● Elbow changed.",
                            });
                        }
                    }
                }

                //2. Supports
                var rs1_3 = sPDF1.sGenM.REF_REST_TBLs.Join(sPDF1.sGenM.CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => new
                {
                    COOR_NODE = r1.REST_NODE,
                    COOR_X = r2.COOR_X,
                    COOR_Y = r2.COOR_Y,
                    COOR_Z = r2.COOR_Z,
                    COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN
                });

                // Restraints at the same node project identical rows, so Distinct visits that node
                // once. Its tags are gathered separately below.
                foreach (var r1_3 in rs1_3.Distinct())
                {
                    // For example, node 30 with restraints tagged B and A gives "A;B"; sorting
                    // makes the text independent of table order.
                    string tags1 = string.Join(";", sPDF1.sGenM.REF_REST_TBLs.Where(r => r.REST_NODE == r1_3.COOR_NODE).OrderBy(r => r.REST_TAG).Select(r => r.REST_TAG));

                    // Looks for an sPDF2 coordinate at the same rounded position whose node number
                    // is a restraint node in sPDF1's table; null means no such point.
                    var r1_4 = sPDF1.sGenM.REF_REST_TBLs.Join(sPDF2.sGenM.CII_COOR_TBLs.Where(r => r.COOR_Z.ToString("0.00") == r1_3.COOR_Z.ToString("0.00") &&
                                                                                                     r.COOR_Y.ToString("0.00") == r1_3.COOR_Y.ToString("0.00") &&
                                                                                                     r.COOR_X.ToString("0.00") == r1_3.COOR_X.ToString("0.00")),
                            r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) =>
                            new
                            {
                                COOR_NODE = r1.REST_NODE,
                                COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN
                            })
                            .FirstOrDefault();
                    // No counterpart at that position, so only the new-side tags are recorded.
                    if (r1_4 == null)
                    {
                        cNG_IVSI_TBLs.Add(new CNG_POINT_TBL()
                        {
                            CNG_SPDF2 = _sPDF.Name_sPDF2,
                            CNG_EAST = (sPDF1.NorthDir == "-X" ? -1 * r1_3.COOR_Z : r1_3.COOR_X),
                            CNG_NORTH = (sPDF1.NorthDir == "-X" ? -1 * r1_3.COOR_X : -1 * r1_3.COOR_Z),
                            CNG_EL = r1_3.COOR_Y,
                            CNG_NEW_TAGs = tags1,
                            CNG_NOTES_LAYOUT = "● Support added/deleted/relocated.",
                        });
                    }
                    else
                    {
                        // Uses the same sort and separator as tags1, so equal tag sets give equal
                        // strings.
                        string tags2 = string.Join(";", sPDF2.sGenM.REF_REST_TBLs.Where(r => r.REST_NODE == r1_4.COOR_NODE).OrderBy(r => r.REST_TAG).Select(r => r.REST_TAG));

                        string changeNote = tags1 != tags2 ? "● Support tag changed." : "";
                        if (r1_3.COOR_REF_PSIZEN != r1_4.COOR_REF_PSIZEN)
                        {
                            // Notes join with CRLF. If both the tags and the pipe size differ, the
                            // note is "● Support tag changed.\r\n● Pipe size changed.".
                            changeNote = changeNote == "" ? "● Pipe size changed." : changeNote + "\r\n● Pipe size changed.";
                        }

                        // A support whose tags and pipe size both match adds no row.
                        if (changeNote != "")
                        {
                            cNG_IVSI_TBLs.Add(new CNG_POINT_TBL()
                            {
                                CNG_SPDF2 = _sPDF.Name_sPDF2,
                                CNG_EAST = (sPDF1.NorthDir == "-X" ? -1 * r1_3.COOR_Z : r1_3.COOR_X),
                                CNG_NORTH = (sPDF1.NorthDir == "-X" ? -1 * r1_3.COOR_X : -1 * r1_3.COOR_Z),
                                CNG_EL = r1_3.COOR_Y,
                                CNG_NEW_TAGs = tags1,
                                CNG_OLD_TAGs = tags2,
                                CNG_NOTES_LAYOUT = changeNote,
                            });
                        }
                    }
                }

                // Reported once per compared pair, mutating the shared report object.
                report.PercentageComplete = 50 + i / 200 * rs1_1.Count();
                progress.Report(report);
            }
        }
        #endregion

        #endregion

        #region "Functions_Viewer"

        #region "Change_Syncfusion_PDF_Page_&_Zoom"
        /// <summary>
        /// The stress view goes to page 2 only when the document has more than one page; otherwise
        /// it goes to page 1. Tag then holds "True" or "False", replacing the temp path that
        /// Loadpdf_SFV stores there.
        /// </summary>
        public static void ChangePage_SFV(Syncfusion.Windows.PdfViewer.PdfViewerControl SyncfusionViewer, bool isViewStressISO)
        {
            if (isViewStressISO && SyncfusionViewer.PageCount > 1)
            {
                SyncfusionViewer.GotoPage(2);
            }
            else
            {
                SyncfusionViewer.GotoPage(1);
            }

            SyncfusionViewer.ZoomMode = Syncfusion.Windows.PdfViewer.ZoomMode.FitPage;

            SyncfusionViewer.Tag = isViewStressISO.ToString();
        }
        #endregion

        #region "Load_PDF_to_Syncfusion_PDF_Viewer"
        /// <summary>
        /// The stress view uses tmpPath2 only when the entry also has a design ISO; every other
        /// case uses tmpPath1. The matching temp file is written before Load reads it, and Tag
        /// keeps the loaded path.
        /// </summary>
        public static void Loadpdf_SFV(Syncfusion.Windows.PdfViewer.PdfViewerControl SyncfusionViewer, SPDF _sPDF, bool isViewStressISO, bool isSReportMarkUpKeep = false)
        {
            if (isViewStressISO && _sPDF.IsWithDesignISO)
            {
                _sPDF.SavetmpforsPDFViewer2(isSReportMarkUpKeep);
                SyncfusionViewer.Load(_sPDF.tmpPath2);
                SyncfusionViewer.Tag = _sPDF.tmpPath2;
            }
            else
            {
                _sPDF.SavetmpforsPDFViewer1(isSReportMarkUpKeep);
                SyncfusionViewer.Load(_sPDF.tmpPath1);
                SyncfusionViewer.Tag = _sPDF.tmpPath1;
            }
            SyncfusionViewer.CursorMode = Syncfusion.Windows.PdfViewer.PdfViewerCursorMode.HandTool;
            SyncfusionViewer.ZoomMode = Syncfusion.Windows.PdfViewer.ZoomMode.FitPage;
        }

        #endregion

        #region "Load / Show sPDF Thumbnail in PDF Viewer Location"
        /// <summary>
        /// Tag caches the value from ReturnDataUsingKey for the file shown. When it equals the
        /// current value, nothing is re-rendered. Tag must be null or a KeyValues value, or the
        /// cast throws.
        /// </summary>
        public static async Task Loadpdf(System.Windows.Controls.Image imgPDF, string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {
            if (imgPDF.Tag == null || (SPDF.KeyValues)imgPDF.Tag != ReturnDataUsingKey(filepath, SPDF.KeyValues.FILEID, SPDF.KeyValues.FLAG))
            {
                // Cleared first, so a missing file or a failed render leaves no image and a null
                // Tag, and the next call tries again.
                imgPDF.Tag = null;
                imgPDF.Source = null;

                if (!string.IsNullOrEmpty(filepath) && File.Exists(filepath))
                {
                    using (System.Drawing.Bitmap bitmapImage = await ReturnImagefromPDF(filepath, isViewStressISO, isC2ISO, isWithDesignISO))
                    {
                        if (bitmapImage != null)
                        {
                            // Save leaves the stream at its end, so Position is reset before
                            // decoding. OnLoad decodes fully inside EndInit, which lets the using
                            // block dispose the stream while the image stays usable.
                            using (MemoryStream memory = new MemoryStream())
                            {
                                bitmapImage.Save(memory, ImageFormat.Png);
                                memory.Position = 0;

                                BitmapImage bitmapimage = new BitmapImage();
                                bitmapimage.BeginInit();
                                bitmapimage.StreamSource = memory;
                                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                                bitmapimage.EndInit();

                                imgPDF.Source = bitmapimage;

                                imgPDF.Tag = ReturnDataUsingKey(filepath, SPDF.KeyValues.FILEID, SPDF.KeyValues.FLAG);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region "Return_Image_from_PFD"
        /// <summary>
        /// Any exception, including a missing or unreadable file, is swallowed and null is
        /// returned. The caller owns the returned bitmap and must dispose it, as Loadpdf does.
        /// </summary>
        public static async Task<System.Drawing.Bitmap> ReturnImagefromPDF(string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {
            System.Drawing.Bitmap bitmapImage = null;
            try
            {
                using (FileStream fileStream = File.OpenRead(filepath))
                {
                    bitmapImage = await fileStream.ReadPage(isViewStressISO, isC2ISO, isWithDesignISO, true, 100);
                }
            }
            catch { }

            return bitmapImage;
        }
        #endregion

        #endregion "Functions_Viewer"

        #region "Functions_ComboBox"
        #region "Update_ComboBox_for_SPDF"
        /// <summary>
        /// With an empty ID list nothing is marked, and a selection is set only when sPDFs is
        /// empty.
        /// </summary>
        public static void UpdateComboBoxforsPDFs(System.Windows.Controls.ComboBox cmbsPDF, List<SPDF> sPDFs)
        {
            UpdateComboBoxforsPDFs(cmbsPDF, sPDFs, new List<int>());
        }

        /// <summary>
        /// Names are listed in name order, followed by two fixed "✦" choices. When more than one ID
        /// is given, names whose FILE_ID is in f_IDs get a "✦" prefix. The selection depends on the
        /// ID count: more than one selects "✦Various", one selects that entry (or "✦No sPDF" for
        /// -1), and none selects "✦No sPDF" only when the list is empty.
        /// </summary>
        public static void UpdateComboBoxforsPDFs(System.Windows.Controls.ComboBox cmbsPDF, List<SPDF> sPDFs, List<int> f_IDs)
        {
            cmbsPDF.Items.Clear();
            if (f_IDs.Count > 1)
            {
                foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_sPDF2))
                {
                    if (f_IDs.Contains(sPDF.FILE_ID))
                    {
                        cmbsPDF.Items.Add("✦" + sPDF.Name_sPDF2);
                    }
                    else
                    {
                        cmbsPDF.Items.Add(sPDF.Name_sPDF2);
                    }
                }
            }
            else
            {
                foreach (SPDF sPDF in sPDFs.OrderBy(r => r.Name_sPDF2))
                {
                    cmbsPDF.Items.Add(sPDF.Name_sPDF2);
                }
            }

            cmbsPDF.Items.Add("✦No sPDF");
            cmbsPDF.Items.Add("✦Create a blank sPDF");

            if (f_IDs.Count > 0)
            {
                if (f_IDs.Count > 1)
                {
                    cmbsPDF.SelectedItem = "✦Various";
                }
                else
                {
                    if (f_IDs[0] != -1)
                    {
                        // First throws if no entry has this FILE_ID, so a single ID other than -1
                        // must exist in sPDFs.
                        cmbsPDF.SelectedItem = (sPDFs.Where(r => r.FILE_ID == f_IDs[0]).First().Name_sPDF2);
                    }
                    else
                    {
                        cmbsPDF.SelectedItem = ("✦No sPDF");
                    }
                }
            }
            else
            {
                if (sPDFs.Count == 0)
                {
                    cmbsPDF.SelectedItem = ("✦No sPDF");
                }
            }
        }
        #endregion

        #endregion

        #region "Functions_Fab"

        #region "Create_Blank_PDF"
        /// <summary>
        /// Draws a bold label with the file name 20 mm from the top-left corner. It stores LEVEL
        /// "1" and ISWITHDESIGNISO "False" as document info entries, keyed by enum name with a
        /// leading slash. Returns false on any exception, including a failed save.
        /// </summary>
        public static bool CreateBlnksPDF(string path_sPDF)
        {
            try
            {
                PdfSharp.Pdf.PdfDocument pdf = new PdfSharp.Pdf.PdfDocument();
                PdfSharp.Pdf.PdfPage page = pdf.AddPage();

                page.Width = PdfSharp.Drawing.XUnit.FromMillimeter(420);
                page.Height = PdfSharp.Drawing.XUnit.FromMillimeter(297);

                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);

                PdfSharp.Drawing.XFont font = new PdfSharp.Drawing.XFont("Verdana", 20, PdfSharp.Drawing.XFontStyleEx.Bold);
                gfx.DrawString(string.Format("Blank ISO: {0}", Path.GetFileName(path_sPDF)), font, PdfSharp.Drawing.XBrushes.Navy,
                    PdfSharp.Drawing.XUnit.FromMillimeter(20).Point, PdfSharp.Drawing.XUnit.FromMillimeter(20).Point);

                PdfSharp.Pdf.PdfDictionary.DictionaryElements Elements = pdf.Info.Elements;
                // The key check picks between replacing and adding, so the entry ends up with a
                // single value either way.
                if (Elements.ContainsKey("/" + KeyValues.LEVEL.ToString()))
                    Elements.SetValue(("/" + KeyValues.LEVEL.ToString()), new PdfSharp.Pdf.PdfString("1"));
                else
                    Elements.Add(new KeyValuePair<String, PdfSharp.Pdf.PdfItem>("/" + KeyValues.LEVEL.ToString(), new PdfSharp.Pdf.PdfString("1")));

                if (Elements.ContainsKey("/" + KeyValues.ISWITHDESIGNISO.ToString()))
                    Elements.SetValue(("/" + KeyValues.ISWITHDESIGNISO.ToString()), new PdfSharp.Pdf.PdfString("False"));
                else
                    Elements.Add(new KeyValuePair<String, PdfSharp.Pdf.PdfItem>("/" + KeyValues.ISWITHDESIGNISO.ToString(), new PdfSharp.Pdf.PdfString("False")));


                pdf.Save(path_sPDF);
                pdf.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region "Update_Boundaries_for_SReport"
        /// <summary>
        /// Only entries marked IsTobeUpdated that have elements in the report are changed. For
        /// example, nodes at (0,0,0) and (100,50,-20) give a box from (0,0,-20) to (100,50,0),
        /// built with the report's NorthDir. Min and Max throw if none of the nodes has a
        /// coordinate row.
        /// </summary>
        public static void UpdateBoundariesforSReport(List<SPDF> sPDFs, SReport sReport)
        {
            if (sReport != null)
            {
                foreach (SPDF sPDF in sPDFs.Where(r => r.IsTobeUpdated))
                {
                    if (sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Count() == 0)
                    {
                        //No this sPDF in sReport, do nothing, just continue//
                        continue;
                    }

                    // Collects the nodes at both ends of the entry's elements; a node shared by
                    // two elements appears once.
                    List<int> COOR_NODEs = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_FROM).Union(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_TO)).Distinct().ToList();

                    int Min_X = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_X).ToInt32();
                    int Max_X = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_X).ToInt32();
                    int Min_Y = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Y).ToInt32();
                    int Max_Y = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Y).ToInt32();
                    int Min_Z = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Z).ToInt32();
                    int Max_Z = sReport.CII_COOR_TBLs.Where(r => COOR_NODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Z).ToInt32();

                    sPDF.VBox.Update(new VBOX(sReport.NorthDir, new Point3D(Min_X, Min_Y, Min_Z), new Point3D(Max_X, Max_Y, Max_Z)));
                }
            }
        }
        #endregion

        #region "Check_which_sPDF_will_be_overwrappeds"
        /// <summary>
        /// Forwards to the full overload with both the overlap-N check and the north-direction
        /// check turned off.
        /// </summary>
        public static List<SPDF> GetOverwrappedsPDFs(List<SPDF> sPDFs, SPDF sPDF, bool isSReportAlreadyProcessed)
        {
            bool check_overwrapped_n = false;
            bool check_northdir = false;
            return GetOverwrappedsPDFs(sPDFs, sPDF, isSReportAlreadyProcessed, check_overwrapped_n, check_northdir);
        }
        #endregion

        #endregion
    }
}

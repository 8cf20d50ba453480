/*
 * Turns a PDF file on disk into a displayable image and holds the records for tracked PDF files.
 * Both static loaders resolve the path to a storage file, then pick one of two converters from the
 * same three flags. The chosen converter either fills a WPF Image control or returns a Bitmap.
 * SPDF_IMSI and SPDF_PENDING are plain holders whose name properties are recomputed from a stored
 * name or path on every read.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using RalleTro.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;
using System.Drawing;
using System.Threading.Tasks;
using System.IO;

namespace SPDFViewer
{
    public partial class SPDF
    {
        #region Public Enum
        //spool ID의 한글자짜리 Keyvalues
        public enum KeyValues
        {
            /// <summary>
            /// Members take implicit values from 0 in declaration order (ISOTYPE is 0, LEVEL is 1),
            /// so inserting or reordering a member shifts every later value.
            /// </summary>
            ISOTYPE, //P=Pipe E=Equipment B=Branch V=Valve
            LEVEL, //2=Pipe 3=S Support 4=U Support 5=R Rod Support
            ISOSOURCE, //=Master Design C=C2 DesignO=OtherS=Stress (Joint print)
            SREPORT, //=Stress Report
            C2ISOSOURCE, //C2의데이터로ISO를만든경우
            DATE_SPDF,
            DATE_DESIGN,
            DATE_STRESS,
            DATE_SREPORT,
            ISLAYOUTCHANGED,
            ISSUPPORTCHANGED,
            ISSPRING,
            ISEJOINT,
            LINE_AREA,
            LINE_NO,
            LINE_CLASS,
            LINE_FROM,
            LINE_TO,
            LINE_PID,
            DGN_TEMP,
            DGN_PRESS,
            NPS,
            LINE_SG,
            LINE_RATING,
            INSUL_SPEC,
            INSUL_THK,
            OPER_TEMP,
            OPER_PRESS,
            DGN_TEMP_MAX,
            DGN_TEMP_MIN,
            PIPE_MATL,
            PIPE_SCH,
            PIPE_CA,
            STRESSFILE,
            NODES_CONTINUED_STR,
            DESIGNEDBY,
            STRESSEDBY,
            COMPANY,
            PRJ_NAME,
            MODULE,
            EAST1,
            EAST2,
            NORTH1,
            NORTH2,
            NORTHDIR,
            UNIT_L,
            NOTES,
            ORIREST,
            ISC2ISO,
            ISWITHDESIGNISO,
            EL1,
            EL2,
            ISSYSTEMSPDF,
            GSTD,
            ENG_TAGNOS,
            INSUL_DEN,
            LINE_PHASE,
            TEST_PRESS,
            LINE_NO5,
            UNIT_P,
            UNIT_T,
            UNIT_D,
            C2INPUT_ECHO,
            DATE_C2INPUT_ECHO,
            MINNODENO,
            ISISOSOURCEFORMULTIPLE, //C2ISO와WITHDESIGNISO,STRESSISO가같이있는경우
            TEST_FLAG,
            LINE_NOTEFOR_ISO, //PID로부터얻은LINE_NOFORISO
            ISNOZZLE, //NOZZLE Weld만 있는 경우,
            MADEBY  //PSDR,DEGEN, OpenOrganizer
        }
        #endregion
        #region Static Functions

        /// <summary>
        /// Renders the PDF into imgPDF, then records in its Tag which view was shown.
        /// </summary>
        public static async Task LoadImageAsync(System.Windows.Controls.Image imgPDF, string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {

            // The path must resolve to an existing file, or this await throws before any rendering
            // starts.
            var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filepath);
            // The PDFConversionSpire path is taken only for a C2 ISO that is either viewed as
            // stress or has no design ISO. For example, isC2ISO=true, isViewStressISO=false,
            // isWithDesignISO=true falls through to the Windows.Data.Pdf path.
            if (isC2ISO && (isViewStressISO == true || isWithDesignISO == false))
            {
                // This branch needs a .NET Stream, while the other needs the WinRT stream that
                // PdfDocument.LoadFromStreamAsync requires. The using disposes the stream once the
                // awaited conversion returns.
                using (var inputStream = await file.OpenStreamForReadAsync())
                {
                    await PDFConversionSpire.PdfToImageControlSpire(imgPDF, isViewStressISO, inputStream);
                }
            }
            else
            {
                using (var stream = await file.OpenReadAsync())
                {
                    PdfDocument pdfDoc = await Windows.Data.Pdf.PdfDocument.LoadFromStreamAsync(stream);
                    await PDFConversion.PdfToImageControl(imgPDF, isViewStressISO, pdfDoc);
                    pdfDoc = null;
                }
            }
            // Tag holds "True" or "False". It is set only after conversion succeeds, so a throw
            // leaves the previous Tag unchanged.
            imgPDF.Tag = isViewStressISO.ToString();
            file = null;
        }
        /// <summary>
        /// Uses the same branch test as LoadImageAsync, so a change to one condition should be
        /// mirrored in the other.
        /// </summary>
        public static async Task<Bitmap> LoadImageBitmapAsync(string filepath, bool isViewStressISO, bool isC2ISO, bool isWithDesignISO)
        {
            var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filepath);
            Bitmap image;
            if (isC2ISO && (isViewStressISO == true || isWithDesignISO == false))
            {
                using (var inputStream = await file.OpenStreamForReadAsync())
                {
                    image = await PDFConversionSpire.PdfToBitmapImage(isViewStressISO, inputStream);
                }
            }
            else
            {
                using (var stream = await file.OpenReadAsync())
                {
                    PdfDocument pdfDoc = await Windows.Data.Pdf.PdfDocument.LoadFromStreamAsync(stream);
                    image = await PDFConversion.PdfToBitmapImage(isViewStressISO, pdfDoc);
                }
            }
            file = null;
            return image;
        }

        #endregion

    }

    #region Non-Static Class

    public class SPDF_IMSI
    {
        public string Name_sPDF { get; set; } = "";
        private bool isLatest = true;
        public bool IsStressed { get; set; } = true;
        public int Leveli { get; set; } = 1;
        /// <summary>
        /// Recomputed on every read from Name_sPDF2 using SPDF.IdDelimiter.
        /// </summary>
        public string Name_sPDFID { get => SPDF.GetNameID(Name_sPDF2, SPDF.IdDelimiter); }
        /// <summary>
        /// Takes the file name without its extension, in upper case; "x\\ab-1.pdf" gives "AB-1".
        /// Name_sPDF must not be null when this is read.
        /// </summary>
        public string Name_sPDF2 { get => Path.GetFileNameWithoutExtension(Name_sPDF).ToUpper(); }
        /// <summary>
        /// These are public fields, not properties, so WPF bindings cannot target them.
        /// </summary>
        public DateTime Date_sPDF;
        public DateTime Date_File;
        /// <summary>
        /// Defaults to true and raises no change notification when set.
        /// </summary>
        public bool IsLatest
        {
            get => isLatest;
            set
            {
                isLatest = value;
            }
        }
    }
    public class SPDF_PENDING
    {
        private string path_sPDF = "";
        private bool isLatest = true;
        public bool IsStressed { get; set; } = true;
        public string Path_sPDF { get => path_sPDF; set => path_sPDF = value; }
        /// <summary>
        /// Returns the upper-cased file name with its extension, so "C:\\iso\\ab.pdf" gives
        /// "AB.PDF". An empty path gives "Not Created", and Path_sPDF must not be null when this is
        /// read.
        /// </summary>
        public string Name_sPDF
        {
            get
            {
                if (Path_sPDF != "")
                {
                    return Path.GetFileName(Path_sPDF).ToUpper();
                }
                else { return "Not Created"; }
            }
        }
        public ChangeTypes ChangeType;
        public DateTime TimeChangeNoticed;
        public DateTime Date_File;
        public bool IsLatest
        {
            get => isLatest;
            set
            {
                isLatest = value;
            }
        }
    }
    #endregion
}

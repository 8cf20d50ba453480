using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using System.IO;
using System.Data.SqlClient;

using RalleTro.Tools;

namespace S_Gen
{
    public class ConversionReport
    {
        SGen sGen;
        /// <summary>
        /// Path.GetDirectoryName returns null for a root path and an empty string for a bare file
        /// name.
        /// </summary>
        public string XlsFolderName { get { return Path.GetDirectoryName( xlsPath); } }
        public string XlsFileName { get { return Path.GetFileName( xlsPath); } }
        string xlsPath = "";
        /// <summary>
        /// CAESAR applies only until the constructor runs, which always overwrites it.
        /// </summary>
        StressPrograms sPGMName = StressPrograms.CAESAR;
        public ConversionReport( SGen sGen, string _xlsPath, RalleTro.Tools.StressPrograms sPGM)
        {
            this.xlsPath = _xlsPath;
            this.sGen = sGen;
            this.sPGMName = sPGM;
        }

        public void WriteOutput_Pipe2003(PROJECT_INFO1_TBL p1, PROJECT_INFO2_TBL p2, bool ntlRefNo=false)
        {
            if (File.Exists(xlsPath) == true)
            {
                try
                {
                    // A failed delete is swallowed, so the method returns normally even when the
                    // old file is still there.
                    File.Delete(xlsPath);
                }
                catch { }
            }
        }
    }
}

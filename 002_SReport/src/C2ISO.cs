using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace S_Report
{
    /// <summary>
    /// One isometric drawing made by CAESAR II (PDF or DXF) during the C2 ISO creation: where it
    /// was written, where its upgraded copy goes, and what its text names (ISO and line numbers,
    /// continuation drawings and the C2 PCF break nodes).
    /// </summary>
    public class C2ISO
    {
        private const string IsoTag = "ISO NO#: ";
        private const string LineTag = "LINE NO#: ";
        private const string NodeTagStart = "[NODE==";
        private const string NodeTagEnd = "]";

        public int C2ISO_ID { get; set; }
        public string Path_ISO_Source { get; set; } = "";
        /// <summary>
        /// The upgraded copy: the ISO number as file name, beside the drawing and with its
        /// extension ("" while the drawing has no ISO number).
        /// </summary>
        public string Path_ISO_Target
        {
            get
            {
                if (string.IsNullOrEmpty(ISO_NO) || Path_ISO_Source == "") return "";
                string name = ISO_NO;
                foreach (char ch in Path.GetInvalidFileNameChars()) name = name.Replace(ch, '_');
                return Path.Combine(Path.GetDirectoryName(Path_ISO_Source), name + Path.GetExtension(Path_ISO_Source));
            }
        }
        public string ISO_NO { get; set; }
        public List<string> ISO_NOs { get; set; } = new List<string>();
        public List<string> LINE_NOs { get; set; } = new List<string>();
        public List<int> FILE_IDs { get; set; } = new List<int>();
        public List<int> Nodes_C2PCF_B { get; set; } = new List<int>();
        public List<string> CADFiles_Continue_Org { get; set; } = new List<string>();
        public List<string> CONT_ISO_NOs { get; set; } = new List<string>();
        public bool IsDesignDataUpdated { get; set; }

        /// <summary>The drawing's own CAD file name, as continuation references name it.</summary>
        public string CADFile => GetC2CADFilefromContDRG(Path_ISO_Source);

        /// <summary>The CAD files of the continuation drawings this one refers to.</summary>
        public List<string> CADFiles_Continue => CADFiles_Continue_Org.Select(GetC2CADFilefromContDRG).Distinct().ToList();

        /// <summary>Line shown in the C2 ISO list: the drawing file and, once known, "= ISO number".</summary>
        public string ISO_Upgrade_Status => Path.GetFileName(Path_ISO_Source) + (string.IsNullOrEmpty(ISO_NO) ? "" : " = " + ISO_NO);

        /// <summary>
        /// CAD file name of a continuation reference (or of a drawing path): the file name without
        /// folder and extension, trimmed and in upper case.
        /// </summary>
        public static string GetC2CADFilefromContDRG(string contDRG)
        {
            if (string.IsNullOrWhiteSpace(contDRG)) return "";
            string name = contDRG.Trim().Replace('/', '\\');
            int slash = name.LastIndexOf('\\');
            if (slash >= 0) name = name.Substring(slash + 1);
            return Path.GetFileNameWithoutExtension(name).ToUpper();
        }

        /// <summary>
        /// Reads the text of a C2 ISO PDF and sorts its lines as the DXF reading does: ISO numbers,
        /// continuation references (lines starting with _key_), C2 PCF break nodes and line numbers.
        /// </summary>
        public static void ExtractInformationfromPDF(string path_pdf, string file_Name_Key, out List<string> iSO_NOs, out List<string> cADFiles_Continue_Org,
            out List<int> nodes_C2PCF_B, out List<string> lINE_NOs)
        {
            iSO_NOs = new List<string>();
            cADFiles_Continue_Org = new List<string>();
            nodes_C2PCF_B = new List<int>();
            lINE_NOs = new List<string>();
            foreach (string line in ReadTextLines(path_pdf))
            {
                SortTextLine(line, file_Name_Key, iSO_NOs, cADFiles_Continue_Org, nodes_C2PCF_B, lINE_NOs);
            }
            iSO_NOs = iSO_NOs.Distinct().ToList();
            lINE_NOs = lINE_NOs.Distinct().ToList();
            nodes_C2PCF_B = nodes_C2PCF_B.Distinct().ToList();
        }

        /// <summary>
        /// ISO numbers of the drawings a PDF drawing continues into: those its continuation
        /// references name and those sharing one of its C2 PCF break nodes.
        /// </summary>
        public static List<string> GetCont_ISO_NOs_PDF(C2ISO c2ISO, List<C2ISO> c2ISOs, string file_Name_Key)
        {
            return GetCont_ISO_NOs(c2ISO, c2ISOs, c2ISO.CADFiles_Continue, c2ISO.Nodes_C2PCF_B);
        }

        /// <summary>
        /// The same for a DXF drawing, whose continuation references and break nodes are read from
        /// its lines.
        /// </summary>
        public static List<string> GetCont_ISO_NOs_DXF(C2ISO c2ISO, List<C2ISO> c2ISOs, List<string> lStrings, string file_Name_Key)
        {
            var isoNos = new List<string>();
            var contOrg = new List<string>();
            var nodes = new List<int>();
            var lineNos = new List<string>();
            foreach (string line in lStrings) SortTextLine(line, file_Name_Key, isoNos, contOrg, nodes, lineNos);
            return GetCont_ISO_NOs(c2ISO, c2ISOs, contOrg.Select(GetC2CADFilefromContDRG).ToList(), nodes);
        }

        private static List<string> GetCont_ISO_NOs(C2ISO c2ISO, List<C2ISO> c2ISOs, List<string> cadFiles, List<int> nodes)
        {
            return c2ISOs.Where(r => r.C2ISO_ID != c2ISO.C2ISO_ID && !string.IsNullOrEmpty(r.ISO_NO)
                                     && (cadFiles.Contains(r.CADFile) || r.Nodes_C2PCF_B.Any(n => nodes.Contains(n))))
                         .Select(r => r.ISO_NO).Distinct().ToList();
        }

        /// <summary>
        /// Replaces each tag (key) by its value in the text of every page of the PDF and saves it.
        /// A tag is found within one text string of the page.
        /// </summary>
        public static void ImplementReplacementforPDF(string path_pdf, Dictionary<string, string> tagValues)
        {
            if (tagValues.Count == 0 || !File.Exists(path_pdf)) return;
            using (PdfDocument document = PdfReader.Open(path_pdf, PdfDocumentOpenMode.Modify))
            {
                bool isChanged = false;
                foreach (PdfPage page in document.Pages)
                {
                    CSequence content = ContentReader.ReadContent(page);
                    if (ReplaceInStrings(content, tagValues))
                    {
                        page.Contents.ReplaceContent(content);
                        isChanged = true;
                    }
                }
                if (isChanged) document.Save(path_pdf);
            }
        }

        private static bool ReplaceInStrings(CSequence sequence, Dictionary<string, string> tagValues)
        {
            bool isChanged = false;
            foreach (CObject obj in sequence)
            {
                if (obj is CString cs)
                {
                    string value = cs.Value;
                    foreach (var tag in tagValues.Where(t => t.Key != "" && value.Contains(t.Key)))
                        value = value.Replace(tag.Key, tag.Value);
                    if (value != cs.Value)
                    {
                        cs.Value = value;
                        isChanged = true;
                    }
                }
                else if (obj is COperator op)
                {
                    isChanged |= ReplaceInStrings(op.Operands, tagValues);
                }
                else if (obj is CSequence inner)
                {
                    isChanged |= ReplaceInStrings(inner, tagValues);
                }
            }
            return isChanged;
        }

        /// <summary>The text of each show-text operator of every page, one line per operator.</summary>
        private static List<string> ReadTextLines(string path_pdf)
        {
            var lines = new List<string>();
            if (!File.Exists(path_pdf)) return lines;
            using (PdfDocument document = PdfReader.Open(path_pdf, PdfDocumentOpenMode.Import))
            {
                foreach (PdfPage page in document.Pages)
                {
                    foreach (COperator op in Operators(ContentReader.ReadContent(page)))
                    {
                        if (op.OpCode.Name != "Tj" && op.OpCode.Name != "TJ" && op.OpCode.Name != "'" && op.OpCode.Name != "\"") continue;
                        string text = string.Concat(Strings(op.Operands));
                        if (text.Trim() != "") lines.Add(text);
                    }
                }
            }
            return lines;
        }

        private static IEnumerable<COperator> Operators(CSequence sequence)
        {
            foreach (CObject obj in sequence)
            {
                if (obj is COperator op) yield return op;
                else if (obj is CSequence inner)
                    foreach (COperator innerOp in Operators(inner)) yield return innerOp;
            }
        }

        private static IEnumerable<string> Strings(CSequence sequence)
        {
            foreach (CObject obj in sequence)
            {
                if (obj is CString cs) yield return cs.Value;
                else if (obj is CSequence inner)
                    foreach (string s in Strings(inner)) yield return s;
            }
        }

        /// <summary>Sorts one text line of a drawing into the list it belongs to.</summary>
        private static void SortTextLine(string line, string file_Name_Key, List<string> iSO_NOs, List<string> cADFiles_Continue_Org, List<int> nodes_C2PCF_B, List<string> lINE_NOs)
        {
            string text = line.Trim();
            if (text.Contains(IsoTag))
                iSO_NOs.Add(text.Substring(text.IndexOf(IsoTag) + IsoTag.Length).Replace("?", "").Trim());
            else if (text.Contains(LineTag))
                lINE_NOs.Add(text.Substring(text.IndexOf(LineTag) + LineTag.Length).Replace("?", "").Trim());
            else if (text.Contains(NodeTagStart) && text.Contains(NodeTagEnd))
            {
                string node = text.EXTBETWEEN(NodeTagStart, NodeTagEnd);
                if (node.IsNumeric()) nodes_C2PCF_B.Add(node.ToInt32());
            }
            else if (file_Name_Key != "" && text.StartsWith("_" + file_Name_Key + "_"))
                cADFiles_Continue_Org.Add(text);
        }
    }
}

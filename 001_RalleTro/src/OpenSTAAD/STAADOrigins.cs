/*
 * Stores and reads back each model's reference origin in an XML file, with one OriginValues
 * element per key; the key is the text before the first underscore in the model's FileName2.
 * SetOrigin derives the rotation, the reference node number and E/N/EL from the model, then loads
 * or creates the document. It updates the first matching entry or appends a new one, then rewrites
 * the whole file. GetOriginValue reads a file directly and copies a matching entry into its ref
 * arguments. The static Path_STAADOrgins is shared state, and SetOrigin assigns it before
 * EnsureDirectory reads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RalleTro.Extensions;

namespace RalleTro.OpenSTAAD {
    public static class STAADOrigins {
        /// <summary>
        /// Starts empty; being public and static, every caller sees the last path assigned.
        /// </summary>
        public static string Path_STAADOrgins { get; set; } = "";

        /// <summary>
        /// A null model returns at once, without touching the property or the file.
        /// </summary>
        public static void SetOrigin(string path_STAADOrgins, STAADModel sTAAD) {
            if (sTAAD == null)
                return;

            // Example: "A12_rev_03" gives "A12"; a name with no underscore is used whole.
            var STAADKey = sTAAD.FileName2.Split('_').First();
            var rotate = sTAAD.RotatedAngle;
            var node = sTAAD.RefNode.No;

            // Coordinates are rounded to 0 decimals when the length unit is mm and to 1 otherwise;
            // EL is stored unrounded.
            int deciNum = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 0 : 1;
            // Rounding happens before negation. With deciNum 1, RefNode_X 12.34 and RefNode_Z
            // 5.67: for "-X", E = -5.7 and N = -12.3; otherwise E = 12.3 and N = -5.7.
            var E = sTAAD.NorthDir == "-X"
                    ? -sTAAD.RefNode_Z.Round(deciNum)
                    : sTAAD.RefNode_X.Round(deciNum);
            var N = sTAAD.NorthDir == "-X" 
                    ? -sTAAD.RefNode_X.Round(deciNum)
                    : -sTAAD.RefNode_Z.Round(deciNum);
            var EL = sTAAD.RefNode_Y;

            // Must be set before EnsureDirectory, which reads this property rather than taking a
            // parameter.
            Path_STAADOrgins = path_STAADOrgins;

            // 确保目录存在
            EnsureDirectory();

            // 加载或创建 XML 文档
            XDocument doc = LoadFile(Path_STAADOrgins);
            XElement root = doc.Root ?? new XElement("Origins");

            // 如果文档为空,创建根节点
            if (doc.Root == null)
                doc.Add(root);

            // Keys match after trimming both sides, ignoring case; only the first match is
            // updated, and any later duplicates stay as they are.
            var existingItem = root.Elements("OriginValues")
                            .FirstOrDefault(ov => string.Equals(
                                ov.Element("STAADKey")?.Value?.Trim(),
                                STAADKey?.Trim(),                                
                                StringComparison.OrdinalIgnoreCase));

            // The existing key is rewritten in upper case, and SetOrCreate adds any child element
            // the entry lacks.
            if (existingItem != null) {
                // 更新已有项
                SetOrCreate(existingItem, "STAADKey", STAADKey.ToUpper());
                SetOrCreate(existingItem, "Rotate", rotate);
                SetOrCreate(existingItem, "Node", node);
                SetOrCreate(existingItem, "E", E);
                SetOrCreate(existingItem, "N", N);
                SetOrCreate(existingItem, "EL", EL);
            } else {
                // 添加新项
                root.Add(new XElement("OriginValues",
                    new XElement("STAADKey", STAADKey.ToUpper()),
                    new XElement("Rotate", rotate),
                    new XElement("Node", node),
                    new XElement("E", E),
                    new XElement("N", N),
                    new XElement("EL", EL)
                ));
            }

            // 保存文件
            using (var fileStream = new FileStream(path_STAADOrgins,
                FileMode.Create, FileAccess.Write, FileShare.None))
            using (var writer = System.Xml.XmlWriter.Create(fileStream, new System.Xml.XmlWriterSettings {
                Encoding = new System.Text.UTF8Encoding(false),
                Indent = true
            })) {
                // FileMode.Create truncates an existing file, so the full document, every other
                // entry included, is written again as indented UTF-8 without a byte-order mark;
                // FileShare.None blocks other opens while it writes.
                doc.Save(writer);
            }
        }
        /// <summary>
        /// Creates the folder of Path_STAADOrgins if it is absent; a bare file name has no
        /// directory part and is skipped.
        /// </summary>
        private static void EnsureDirectory() {
            var dir = Path.GetDirectoryName(Path_STAADOrgins);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
        }
        /// <summary>
        /// 从文件加载 XML 文档
        /// </summary>
        private static XDocument LoadFile(string path) {
            // A missing file yields a fresh document with an empty Origins root; nothing is
            // written here.
            if (!File.Exists(path))
                return new XDocument(new XElement("Origins"));

            // FileShare.ReadWrite allows the open while another handle has the file open for
            // writing. A DTD in the file makes the reader throw, because DTD processing is
            // prohibited.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = System.Xml.XmlReader.Create(fileStream, new System.Xml.XmlReaderSettings {
                IgnoreComments = true,
                IgnoreWhitespace = true,
                DtdProcessing = System.Xml.DtdProcessing.Prohibit
            })) {
                var doc = XDocument.Load(reader, LoadOptions.PreserveWhitespace);

                if (doc.Root == null)
                    return new XDocument(new XElement("Origins"));

                return doc;
            }
        }
        /// <summary>
        /// Returns false for a blank path or key, a missing file or no matching entry, leaving
        /// every ref argument unchanged; the ref values are written only on success.
        /// </summary>
        public static bool GetOriginValue(string path_STAADOrgins, string sTAADKey, 
                ref double rotate, ref int node, ref double E, ref double N, ref double EL) {
            if (string.IsNullOrWhiteSpace(path_STAADOrgins))
                return false;

            if (string.IsNullOrWhiteSpace(sTAADKey))
                return false;

            if (!File.Exists(path_STAADOrgins))
                return false;


            var doc = XDocument.Load(path_STAADOrgins);

            // Descendants finds OriginValues at any depth. The stored key is compared untrimmed,
            // ignoring case, and the first match wins.
            var existingItem = doc.Descendants("OriginValues")
                            .FirstOrDefault(ov => string.Equals(
                                (string)ov.Element("STAADKey"),
                                sTAADKey.ToUpper(),                                
                                StringComparison.OrdinalIgnoreCase));

            if (existingItem == null)
                return false;

            // A missing child element passes null to the conversion extension.
            rotate = (existingItem.Element("Rotate")?.Value).ToDouble();
            node =  (existingItem.Element("Node")?.Value).ToInt32();
            E =  (existingItem.Element("E")?.Value).ToDouble();
            N =  (existingItem.Element("N")?.Value).ToDouble();
            EL =  (existingItem.Element("EL")?.Value).ToDouble();

            return true;
        }
        /// <summary>
        /// Existing elements get the value formatted with the invariant culture, so 1.5 is written
        /// as "1.5" whatever the thread culture.
        /// </summary>
        private static void SetOrCreate(XElement parent, string elementName, object value) {
            var element = parent.Element(elementName);
            if (element == null) {
                parent.Add(new XElement(elementName, value));
            } else {
                element.Value = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}

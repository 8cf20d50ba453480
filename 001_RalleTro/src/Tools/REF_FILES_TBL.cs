/*
 * Describes one file in a list, together with its optional sketch file, and derives display values
 * from the paths it is given. Assigning FILE_PATH fills the name, type, bare name and modification
 * time in one step, so those read-only values stay empty until the path is set. Line number, node
 * order, equipment flag and status image are computed on each read from other members. A by-name
 * getter and setter use reflection and only reach properties, not the public fields.
 */
using System;
using System.Windows.Media.Imaging;
using RalleTro.Extensions;
using System.Reflection;
using System.Security.Policy;
using System.IO;

namespace RalleTro.Tools
{
    public class REF_FILES_TBL
    {
        private string file_path = "";
        private string file_name = "";
        private string file_type = "";
        private string file_name2 = "";
        private string fluid = "_";
        private string area = "_";
        private string serial = "_";
        private string pipespec = "_";
        /// <summary>
        /// Public fields such as FILE_ID, FILE_ISO and SOURCE_TYPE are not properties, so
        /// GetValuebyName and SetValuebyName cannot address them.
        /// </summary>
        public int FILE_ID;
        public int FILE_NODE_FROM = 0;
        public int FILE_NODE_TO = 0;

        public string FILE_ISO;
        public string SOURCE_TYPE = "";
        public DateTime FILE_MODIFIED { get; set; }
        public string SKETCH_CURRENT_PATH { get; set; } = "";
        public string FILE_NAME { get => file_name; }
        public string FILE_TYPE { get => file_type; }
        public string FILE_PATH
        {
            get { return file_path; }
            set
            {
                file_path = value;
                // The file name is upper-cased, and then the ".IPDF" extension is set back to
                // ".iPDF". For example, "ab-12.ipdf" gives FILE_NAME "AB-12.iPDF", FILE_TYPE
                // "IPDF" and FILE_NAME2 "AB-12".
                file_name = Path.GetFileName(file_path).ToUpper().Replace( ".IPDF", ".iPDF");
                file_type = Path.GetExtension(file_path).Replace(".", "").ToUpper();
                file_name2 = Path.GetFileNameWithoutExtension(file_path).ToUpper();
                // Reads the timestamp from disk at the moment the path is assigned; later changes
                // to the file are not reflected until FILE_PATH is set again.
                FILE_MODIFIED = File.GetLastWriteTime(file_path);
            }
        }
        public int SORT { get; set; } = 0;
        public string FILE_NAME2 { get => file_name2; }
        /// <summary>
        /// Joins fluid and serial with "-", after turning any "-" inside the serial into "^" so the
        /// separator stays unique. For example, fluid "cw" and serial "10-2" give "CW-10^2". With
        /// the defaults the result is "_-_".
        /// </summary>
        public string LINENO { get => (fluid + "-" + serial.Replace('-', '^')).ToUpper(); }
        public string FLUID { get => fluid.ToUpper(); set => fluid = value; }
        public string SERIAL { get => serial.ToUpper(); set => serial = value; }
        public string AREA { get => area.ToUpper(); set => area = value; }
        /// <summary>
        /// FLUID, SERIAL and AREA upper-case on read, while PIPESPEC upper-cases on write.
        /// </summary>
        public string PIPESPEC { get => pipespec; set => pipespec = value.ToUpper(); }
        public object sPDF { get; set; }
        /// <summary>
        /// Returns "n/a" when no sketch path is set. Otherwise it returns the upper-cased file name
        /// with ".SPDF" set back to ".sPDF". The two members below test for this exact "n/a" text.
        /// </summary>
        public string SKETCH_CURRENT_NAME => !string.IsNullOrEmpty(SKETCH_CURRENT_PATH) ? Path.GetFileName(SKETCH_CURRENT_PATH).ToUpper().Replace(".SPDF", ".sPDF") : "n/a";
        public string SKETCH_ORIGINAL_NAME => SKETCH_CURRENT_NAME != "n/a" ? SKETCH_CURRENT_NAME.GetOriginalISOName() : "";
        public string SKETCH_ORIGINAL_PATH => SKETCH_CURRENT_NAME != "n/a" ? Path.Combine(Path.GetDirectoryName(SKETCH_CURRENT_PATH), SKETCH_ORIGINAL_NAME) : "";
        /// <summary>
        /// Formats NODEORDER_INT with at least three digits: 7 becomes "007" and 1234 stays "1234".
        /// Zero shows as "N/A".
        /// </summary>
        public string NODEORDER { get { if (NODEORDER_INT == 0) return "N/A"; else return NODEORDER_INT.ToString("000"); } }
        public int NODEORDER_INT = 0;
        public bool IsSelected { get; set; } = false;
        public bool IsEquipment
        {
            get
            {
                // A nonzero InStr result for ".EQ" marks equipment. Because FILE_NAME is
                // upper-cased, a lower-case ".eq" in the path matches too.
                if (FILE_NAME.InStr(".EQ") != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Static members are shared by every instance.
        /// </summary>
        public static bool IsSmartSSUpdate = true;
        public static char IdDelimiter { get; set; } = '_';
        private bool isLayoutChanged = false;
        private bool isSupportChanged = false;
        public bool IsLayoutChanged
        {
            get
            {
                return isLayoutChanged;
            }
            set
            {
                if (isLayoutChanged != value)
                {
                    isLayoutChanged = value;
                }
            }
        }
        public bool IsSupportChanged
        {
            get
            {
                return isSupportChanged;
            }
            set
            {
                if (isSupportChanged != value)
                {
                    isSupportChanged = value;
                }
            }
        }
        public BitmapImage ImgStatus
        {
            get
            {
                // A layout change outranks a support change, so a file with both flags set shows
                // the red sign.
                if (IsLayoutChanged)
                {
                    return SPDF.SignRed;
                }
                else if (IsSupportChanged)
                {
                    return SPDF.SignYellow;
                }
                else
                {
                    return SPDF.SignGreen;
                }
            }
        }
        public REF_FILES_TBL Clone()
        {
            // Shallow copy: value fields are duplicated, but the sPDF object reference is shared
            // between the original and the clone.
            return (REF_FILES_TBL)this.MemberwiseClone();
        }
        public string GetValuebyName(string fldName)
        {
            string val = "";
            System.Type TO = typeof(REF_FILES_TBL);
            System.Reflection.PropertyInfo myProperty = TO.GetProperty(fldName);
            // The value's ToString is returned, so a property holding null, such as sPDF before
            // assignment, throws here. An unknown name also throws, because myProperty is then
            // null.
            val = myProperty.GetValue(this).ToString();
            return val;
        }
        public void SetValuebyName(string fldName, string val)
        {
            Type TO = typeof(REF_FILES_TBL);
            System.Reflection.PropertyInfo myProperty = TO.GetProperty(fldName);
            // The string is passed without conversion, so only string properties with setters
            // accept it. Int, bool and read-only properties fail in SetValue.
            myProperty.SetValue(this, val);
        }
    }
}

/*
 * Holds the metadata of one PDF drawing and its companion sPDF file: paths and the names derived
 * from them, a packed line descriptor, design conditions, units and status flags. Most line
 * properties are parsed from LINE_NO5, a pipe-separated list of entries that each have five
 * dash-separated parts, and the SHOW_ properties collapse a pipe list into its distinct values for
 * display. Several setters funnel into IsTobeUpdated, which resets the attached sReport and drops
 * the cached continued-node list, so edits should go through the properties rather than the
 * backing fields. ISOSource and C2ISOSource are read lazily from the sPDF document on first
 * access, and ImgStatus chooses a status icon from the change, stress and match flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.G_DATABASE;
using RalleTro.G_DATABASE.Tools;
using RalleTro.S_GenM;
using RalleTro.Tools;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Filters;
using PdfSharp.Pdf.IO;

namespace SPDFViewer;

public partial class SPDF
{
    /// <summary>
    /// Status icons are static, so they are loaded once from the application's pack resources and
    /// shared by every instance; the Q variants are returned by ImgStatus when the item does not
    /// match its SReport.
    /// </summary>
    private static BitmapImage SignRed = new BitmapImage(new Uri("pack://application:,,,/Resources/SignR1.png"));

    private static BitmapImage SignYellow = new BitmapImage(new Uri("pack://application:,,,/Resources/SignY1.png"));

    private static BitmapImage SignGreen = new BitmapImage(new Uri("pack://application:,,,/Resources/SignG1.png"));

    private static BitmapImage SignBlue = new BitmapImage(new Uri("pack://application:,,,/Resources/SignB1.png"));

    private static BitmapImage QSignRed = new BitmapImage(new Uri("pack://application:,,,/Resources/QSignR1.png"));

    private static BitmapImage QSignYellow = new BitmapImage(new Uri("pack://application:,,,/Resources/QSignY1.png"));

    private static BitmapImage QSignGreen = new BitmapImage(new Uri("pack://application:,,,/Resources/QSignG1.png"));

    public int FILE_ID;

    public DateTime Date_PDF;

    public DateTime Date_ISOSource;

    public DateTime Date_sPDF;

    public DateTime Date_Watcher;

    public DateTime Date_File;

    public DateTime Date_Design;

    public SGenM sGenM;

    /// <summary>
    /// Reset whenever IsTobeUpdated is set to true, and kept in step with NorthDir when that is
    /// assigned.
    /// </summary>
    public SReport sReport;

    /// <summary>
    /// Cache for NODES_Continued; null means it must be parsed again from NODES_Continued_Str on
    /// the next read.
    /// </summary>
    private List<int> nODES_Continued;

    /// <summary>
    /// True only when the static SReport.MinNodeNos list is non-empty and this item's MinNodeNo
    /// equals its smallest value; if several items share that minimum, each of them reports true.
    /// </summary>
    public bool IsCaptain
    {
        get
        {
            if (SReport.MinNodeNos.Count > 0)
            {
                if (MinNodeNo == SReport.MinNodeNos.Min((int r) => r))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }

    public string Path_PDF => path_PDF;

    public string Name_PDF => Path.GetFileName(Path_PDF).ToUpper();

    public string Name_PDF2 => Path.GetFileNameWithoutExtension(Path_PDF).ToUpper();

    /// <summary>
    /// Drops a four-character prefix of three digits followed by an underscore (the character
    /// Mid(4,1) reads); for a seven-character name like that, Right(3) keeps only the last three
    /// characters, and any other name is returned unchanged.
    /// </summary>
    public string Name_PDF2_Org
    {
        get
        {
            string text = Name_PDF2;
            if (text.Length > 4 && StringExtensions.IsNumeric(text.Left(3)) && text.Mid(4, 1) == "_")
            {
                return text.Right(text.Length - 4);
            }
            return text;
        }
    }

    /// <summary>
    /// Takes the part of the file name before the first IdDelimiter, upper-cased; a name without
    /// the delimiter yields the whole name.
    /// </summary>
    public string Name_PDFID => Path.GetFileNameWithoutExtension(Path_PDF).Split(IdDelimiter).First().ToUpper();

    public string Path_sPDF
    {
        get
        {
            return path_sPDF;
        }
        // Keeps name_sPDF and name_sPDF2 in step with the path, so both are upper-cased and
        // name_sPDF2 is derived from the already upper-cased file name.
        set
        {
            path_sPDF = value;
            name_sPDF = Path.GetFileName(path_sPDF).ToUpper();
            name_sPDF2 = Path.GetFileNameWithoutExtension(name_sPDF);
        }
    }

    public string Name_sPDF => name_sPDF;

    public string Name_sPDF2 => name_sPDF2;

    /// <summary>
    /// Falls back to the PDF's own name while the sPDF name still holds the "Not Created" text;
    /// GetNameID then cuts the ID using the shared delimiter.
    /// </summary>
    public string Name_sPDFID => GetNameID((Name_sPDF2 != "Not Created") ? Name_sPDF2 : Name_PDF2, IdDelimiter);

    public DateTime Date_SReport { get; set; }

    public bool IsLayoutChanged
    {
        get
        {
            return isLayoutChanged;
        }
        // Only a real change raises IsTobeUpdated; assigning the current value again leaves the
        // pending-update state and the attached report alone.
        set
        {
            if (isLayoutChanged != value)
            {
                IsTobeUpdated = true;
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
                IsTobeUpdated = true;
                isSupportChanged = value;
            }
        }
    }

    /// <summary>
    /// Collapses the pipe list to distinct values: "A|A" becomes "A", and "A|A|B" becomes "A,B".
    /// </summary>
    public string SHOW_LINE_AREA
    {
        get
        {
            IEnumerable<string> enumerable = LINE_AREA.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    /// <summary>
    /// False when the area list collapses to the single value "N/A", which happens when every
    /// entry's area is N/A or every entry is malformed.
    /// </summary>
    public bool IsAreaUsed
    {
        get
        {
            if (SHOW_LINE_AREA != "N/A")
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Each entry is expected as area-part1-part2-class-NPS, the order used by LINE_AREA, LINE_NO,
    /// LINE_CLASS and LINE_NPS; an empty store reads back as five N/A parts.
    /// </summary>
    public string LINE_NO5
    {
        get
        {
            if (lINE_NO5 == "")
            {
                return "N/A-N/A-N/A-N/A-N/A";
            }
            return lINE_NO5;
        }
        // Entries without exactly five dash parts are dropped with a message box: "A-1-2-C-4|bad"
        // is stored as "A-1-2-C-4". If no entry survives, the previous value is kept unchanged.
        set
        {
            string[] array = value.Split2("|");
            if (array.Length == 0)
            {
                lINE_NO5 = "N/A-N/A-N/A-N/A-N/A";
                return;
            }
            IEnumerable<string> enumerable = array.Where((string r) => r.Split2('-').Count() == 5);
            if (array.Count() != enumerable.Count())
            {
                MessageBox.Show("Something wrong in line_no5");
                if (enumerable.Count() > 0)
                {
                    lINE_NO5 = string.Join("|", enumerable);
                }
            }
            else
            {
                lINE_NO5 = value;
            }
        }
    }

    /// <summary>
    /// Turns '^' back into '-' before removing duplicates. A single entry has its placeholders
    /// normalised, so "_-_" becomes "N/A-N/A" and then "N/A"; several entries are joined with
    /// commas.
    /// </summary>
    public string SHOW_LINE_NO
    {
        get
        {
            IEnumerable<string> enumerable = LINE_NO.Split2("|").Select((string r) => r.Replace('^', '-')).Distinct();
            if (enumerable.Count() == 0)
            {
                return "N/A";
            }
            if (enumerable.Count() == 1)
            {
                return enumerable.First().Replace("_", "N/A").Replace("N/A-N/A", "N/A");
            }
            return string.Join(",", enumerable);
        }
    }

    /// <summary>
    /// Produces one area per LINE_NO5 entry, pipe-joined, with "N/A" for any entry that lacks five
    /// parts so positions stay aligned with the other LINE_ lists.
    /// </summary>
    public string LINE_AREA
    {
        get
        {
            string text = "";
            string[] array = LINE_NO5.Split2("|");
            foreach (string text2 in array)
            {
                if (text != "")
                {
                    text += "|";
                }
                string[] array2 = text2.Split2("-");
                if (array2.Count() == 5)
                {
                    text += array2[0];
                }
                else
                {
                    text += "N/A";
                }
            }
            // '@' and '^' are shown as dashes here; a literal dash inside a part would have split
            // the entry into more than five parts.
            return text.Replace("@", "-").Replace("^", "-");
        }
    }

    /// <summary>
    /// Rebuilds the line number from parts 1 and 2, so "A-10-2001-B1-6" gives "10-2001"; unlike
    /// LINE_AREA it keeps '^' as is, and SHOW_LINE_NO converts it.
    /// </summary>
    public string LINE_NO
    {
        get
        {
            string text = "";
            string[] array = LINE_NO5.Split2("|");
            foreach (string text2 in array)
            {
                if (text != "")
                {
                    text += "|";
                }
                string[] array2 = text2.Split2("-");
                if (array2.Count() == 5)
                {
                    text = text + array2[1] + "-" + array2[2];
                }
                else
                {
                    text += "N/A";
                }
            }
            return text;
        }
    }

    public bool IsLineNumberValid
    {
        get
        {
            // Only the exact single-value placeholders are rejected, so a list such as "N/A|N/A"
            // still counts as valid.
            if (!(LINE_NO == "") && !(LINE_NO == "N/A") && !(LINE_NO == "N/A-N/A"))
            {
                return true;
            }
            return false;
        }
    }

    public string LINE_CLASS
    {
        get
        {
            string text = "";
            string[] array = LINE_NO5.Split2("|");
            foreach (string text2 in array)
            {
                if (text != "")
                {
                    text += "|";
                }
                string[] array2 = text2.Split2("-");
                if (array2.Count() == 5)
                {
                    text += array2[3];
                }
                else
                {
                    text += "N/A";
                }
            }
            return text.Replace("@", "-").Replace("^", "-");
        }
    }

    public string LINE_NPS
    {
        get
        {
            string text = "";
            string[] array = LINE_NO5.Split2("|");
            foreach (string text2 in array)
            {
                if (text != "")
                {
                    text += "|";
                }
                string[] array2 = text2.Split2("-");
                if (array2.Count() == 5)
                {
                    text += array2[4];
                }
                else
                {
                    text += "N/A";
                }
            }
            return text;
        }
    }

    /// <summary>
    /// Splits on both pipes and commas and filters out the placeholder values, giving the line
    /// numbers that are used for lookups.
    /// </summary>
    public List<string> LINE_NOs
    {
        get
        {
            List<string> list = LINE_NO.Split('|', ',').ToList();
            list.Remove("");
            list.Remove("_");
            list.Remove("N/A");
            list.Remove("UNKNOWN");
            return list;
        }
    }

    public string SHOW_LINE_CLASS
    {
        get
        {
            IEnumerable<string> enumerable = LINE_CLASS.Split2('|').Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string SHOW_LINE_FROM
    {
        get
        {
            IEnumerable<string> enumerable = LINE_FROM.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    /// <summary>
    /// Reading an empty value writes "N/A" back into the field, so after the first read the field
    /// no longer holds an empty string.
    /// </summary>
    public string LINE_FROM
    {
        get
        {
            if (lINE_FROM == "")
            {
                lINE_FROM = "N/A";
            }
            return lINE_FROM;
        }
        set
        {
            // The condition reduces to storing the value whenever it differs or the field is
            // empty, so assigning the same value does nothing.
            if (lINE_FROM == "" || lINE_FROM != value)
            {
                lINE_FROM = value;
            }
        }
    }

    public string SHOW_LINE_TO
    {
        get
        {
            IEnumerable<string> enumerable = LINE_TO.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string LINE_TO
    {
        get
        {
            if (lINE_TO == "")
            {
                lINE_TO = "N/A";
            }
            return lINE_TO;
        }
        set
        {
            if (lINE_TO == "" || lINE_TO != value)
            {
                lINE_TO = value;
            }
        }
    }

    public string SHOW_LINE_PID
    {
        get
        {
            IEnumerable<string> enumerable = LINE_PID.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string LINE_PID
    {
        get
        {
            if (lINE_PID == "")
            {
                lINE_PID = "N/A";
            }
            return lINE_PID;
        }
        set
        {
            if (lINE_PID == "" || lINE_PID != value)
            {
                lINE_PID = value;
            }
        }
    }

    public string LINE_NOTEFOR_ISO
    {
        get
        {
            if (lINE_NOTEFOR_ISO == "")
            {
                lINE_NOTEFOR_ISO = "N/A";
            }
            return lINE_NOTEFOR_ISO;
        }
        set
        {
            if (lINE_NOTEFOR_ISO == "" || lINE_NOTEFOR_ISO != value)
            {
                lINE_NOTEFOR_ISO = value;
            }
        }
    }

    public string SHOW_LINE_NPS
    {
        get
        {
            IEnumerable<string> enumerable = LINE_NPS.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string SHOW_DGN_TEMP
    {
        get
        {
            IEnumerable<string> enumerable = DGN_TEMP.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string DGN_TEMP
    {
        get
        {
            if (dGN_TEMP == "")
            {
                return "N/A";
            }
            return dGN_TEMP;
        }
        set
        {
            dGN_TEMP = value;
        }
    }

    /// <summary>
    /// Reduces each pipe entry to its largest number, with commas or slashes separating the
    /// candidates: "150,100|N/A" gives "150|N/A". An entry with no numeric piece is kept verbatim.
    /// </summary>
    public string DGN_TEMP_MAX
    {
        get
        {
            string text = "";
            string[] array = DGN_TEMP.Split2("|");
            foreach (string rStr in array)
            {
                IEnumerable<string> enumerable = rStr.Split(',', '/').Where((string r) => r.IsNumeric());
                if (enumerable.Count() > 0)
                {
                    text = ((!(text == "")) ? (text + "|") : "") + enumerable.Max((string r) => r.ToDouble()).ToString();
                }
                else
                {
                    text = ((!(text == "")) ? (text + "|") : "") + rStr;
                }
            }
            if (text == "")
            {
                text = "N/A";
            }
            return text;
        }
    }

    /// <summary>
    /// Mirror of DGN_TEMP_MAX using the smallest number, so "150,100|N/A" gives "100|N/A".
    /// </summary>
    public string DGN_TEMP_MIN
    {
        get
        {
            string text = "";
            string[] array = DGN_TEMP.Split2("|");
            foreach (string rStr in array)
            {
                IEnumerable<string> enumerable = rStr.Split(',', '/').Where((string r) => r.IsNumeric());
                if (enumerable.Count() > 0)
                {
                    text = ((!(text == "")) ? (text + "|") : "") + enumerable.Min((string r) => r.ToDouble()).ToString();
                }
                else
                {
                    text = ((!(text == "")) ? (text + "|") : "") + rStr;
                }
            }
            if (text == "")
            {
                text = "N/A";
            }
            return text;
        }
    }

    public string SHOW_DGN_PRESS
    {
        get
        {
            IEnumerable<string> enumerable = DGN_PRESS.Split2("|").Select((string r) => r).Distinct();
            if (enumerable.Count() == 1)
            {
                return enumerable.First();
            }
            return string.Join(",", enumerable);
        }
    }

    public string DGN_PRESS
    {
        get
        {
            if (dGN_PRESS == "")
            {
                return "N/A";
            }
            return dGN_PRESS;
        }
        // Stores the raw text and derives min and max from its numeric tokens. With an FV or HV
        // token the minimum is fixed at "-1": "FV/3.5" gives min -1 and max 3.5, while "10/5"
        // gives max 10 and min 5. Without numeric tokens the previous max is kept, and so is the
        // min unless FV or HV set it.
        set
        {
            dGN_PRESS = value;
            string[] source = dGN_PRESS.Split('/', '|', ',');
            if (source.Contains("FV") || source.Contains("HV"))
            {
                dGN_PRESS_MIN = "-1";
                if (source.Where((string r) => r.IsNumeric()).Count() > 0)
                {
                    dGN_PRESS_MAX = (from r in source.Where((string r) => r.IsNumeric())
                                     select r.ToDouble()).Max().ToString();
                }
            }
            else if (source.Where((string r) => r.IsNumeric()).Count() > 0)
            {
                dGN_PRESS_MAX = (from r in source.Where((string r) => r.IsNumeric())
                                 select r.ToDouble()).Max().ToString();
                dGN_PRESS_MIN = (from r in source.Where((string r) => r.IsNumeric())
                                 select r.ToDouble()).Min().ToString();
            }
        }
    }

    public string DGN_PRESS_MAX
    {
        get
        {
            if (dGN_PRESS_MAX == "")
            {
                return "N/A";
            }
            return dGN_PRESS_MAX;
        }
    }

    public string DGN_PRESS_MIN
    {
        get
        {
            if (dGN_PRESS_MIN == "")
            {
                return "N/A";
            }
            return dGN_PRESS_MIN;
        }
    }

    /// <summary>
    /// Everything before the first underscore of STRESSFILE; a name without an underscore is
    /// returned whole.
    /// </summary>
    public string StressFileID
    {
        get
        {
            string text = STRESSFILE.Split('_')[0];
            return text;
        }
    }

    public bool? IsNozzle
    {
        get
        {
            return aug;
        }
        set
        {
            aug = value;
        }
    }

    public bool IsLatest
    {
        get
        {
            return isLatest;
        }
        set
        {
            isLatest = value;
        }
    }

    /// <summary>
    /// Latest revisions draw in black and older ones in slate gray.
    /// </summary>
    public Brush colorText
    {
        get
        {
            if (isLatest)
            {
                return Brushes.Black;
            }
            return Brushes.SlateGray;
        }
    }

    public bool IsStressISOFound
    {
        get
        {
            if (StressISOIDs.Count == 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// With an sPDF, the flags are checked in this order: layout change (red), support change
    /// (yellow), stressed (green), stress ISO found (green), otherwise blue; the first three switch
    /// to the Q icon when IsMatchwithSReport is false. Without an sPDF, a missing stress ISO gives
    /// QSignGreen before any change flag is looked at.
    /// </summary>
    public BitmapImage ImgStatus
    {
        get
        {
            if (path_sPDF != "")
            {
                if (IsLayoutChanged)
                {
                    if (IsMatchwithSReport)
                    {
                        return SignRed;
                    }
                    return QSignRed;
                }
                if (IsSupportChanged)
                {
                    if (IsMatchwithSReport)
                    {
                        return SignYellow;
                    }
                    return QSignYellow;
                }
                if (IsStressed)
                {
                    if (IsMatchwithSReport)
                    {
                        return SignGreen;
                    }
                    return QSignGreen;
                }
                if (IsStressISOFound)
                {
                    return SignGreen;
                }
                return SignBlue;
            }
            if (!IsStressISOFound)
            {
                return QSignGreen;
            }
            if (IsLayoutChanged)
            {
                return SignRed;
            }
            if (IsSupportChanged)
            {
                return SignYellow;
            }
            return SignGreen;
        }
    }

    /// <summary>
    /// Loaded lazily by opening the sPDF at path_sPDF with PdfSharp. One pass reads both the
    /// ISOSOURCE and ISOTYPE attributes, and the document is closed again. An empty attribute
    /// leaves the cache empty, so the next read opens the file again.
    /// </summary>
    public string ISOSource
    {
        get
        {
            if (iSOSource == "")
            {
                PdfDocument pdfDocument = PdfReader.Open(path_sPDF);
                GetAttribute(pdfDocument, KeyValues.ISOSOURCE.ToString(), ref iSOSource);
                GetAttribute(pdfDocument, KeyValues.ISOTYPE.ToString(), ref iSOTYPE);
                pdfDocument.Close();
            }
            return iSOSource;
        }
    }

    public string[] ISOSource_LStrings
    {
        get
        {
            if (ISOSource != "")
            {
                // "\r\n" is listed before "\n" so that a Windows line break splits once rather
                // than leaving a stray carriage return; an empty source gives null instead of an
                // array.
                string[] separator = new string[2] { "\r\n", "\n" };
                return ISOSource.Split(separator, StringSplitOptions.None);
            }
            return null;
        }
    }

    /// <summary>
    /// Uses null, not an empty string, as its "not yet read" marker. After one load, an empty
    /// attribute stays cached.
    /// </summary>
    public string C2ISOSource
    {
        get
        {
            if (c2ISOSource == null)
            {
                GetAttribute(KeyValues.C2ISOSOURCE.ToString(), ref c2ISOSource);
            }
            // Converts escaped backslash-r-backslash-n text into real line breaks and removes
            // doubled backslashes before returning.
            return c2ISOSource.Replace("\\r\\n", "\r\n").Replace("\\\\", "");
        }
        set
        {
            // Any assignment marks the item for update. A non-empty source sets LEVEL to "4";
            // clearing it drops LEVEL from "4" to "3", and other levels are left as they were.
            c2ISOSource = value;
            IsTobeUpdated = true;
            if (value != "")
            {
                LEVEL = "4";
            }
            else if (value == "" && LEVEL == "4")
            {
                LEVEL = "3";
            }
        }
    }

    public string ISOTYPE
    {
        get
        {
            // Reading ISOSource runs the PDF load that fills iSOTYPE as a side effect; the local
            // variable only forces that read.
            if (iSOTYPE == "")
            {
                string iSOSource = ISOSource;
            }
            return iSOTYPE.ToUpper();
        }
    }

    /// <summary>
    /// Returns the text "Not Found" instead of an empty name when no ISO source path is known.
    /// </summary>
    public string Name_ISOSource
    {
        get
        {
            if (Path_ISOSource != "")
            {
                return Path.GetFileName(Path_ISOSource).ToUpper();
            }
            return "Not Found";
        }
    }

    public string Name_ISOSource2
    {
        get
        {
            if (Path_ISOSource != "")
            {
                return Path.GetFileNameWithoutExtension(Path_ISOSource).ToUpper();
            }
            return "Not Found";
        }
    }

    public bool IsTobeUpdated
    {
        get
        {
            return isTobeUpdated;
        }
        // Setting true resets the attached report and discards the cached continued-node list, so
        // NODES_Continued is parsed again on its next read; setting false clears neither.
        set
        {
            if (value && sReport != null)
            {
                sReport.Reset();
            }
            if (value)
            {
                nODES_Continued = null;
            }
            isTobeUpdated = value;
        }
    }

    public string Name_sPDF_Show
    {
        get
        {
            // The asterisk marks unsaved changes, but only in the maker and editor programs; other
            // programs show the plain name.
            if (IsTobeUpdated && (MyProgram == MyPrograms.Win_sPDFMaker || MyProgram == MyPrograms.Win_sPDFEditor))
            {
                return Path.GetFileName(Path_sPDF).ToUpper() + "*";
            }
            return Path.GetFileName(Path_sPDF).ToUpper();
        }
    }

    public bool IsCreated
    {
        get
        {
            if (Path_sPDF != "")
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Parsed once from the comma-separated string and then cached until IsTobeUpdated clears it.
    /// Duplicate text and non-numeric pieces are skipped, so "5,10,5,x" gives [5, 10].
    /// </summary>
    public List<int> NODES_Continued
    {
        get
        {
            if (nODES_Continued == null)
            {
                nODES_Continued = new List<int>();
                string[] array = NODES_Continued_Str.Split2(",");
                foreach (string rStr in array.Distinct())
                {
                    if (rStr.IsNumeric())
                    {
                        nODES_Continued.Add(rStr.ToInt32());
                    }
                }
            }
            return nODES_Continued;
        }
    }

    public string NODES_Continued_Str
    {
        get
        {
            return nODES_Continued_Str;
        }
        set
        {
            // A changed string marks the item for update, which also empties the node cache that
            // NODES_Continued builds from this string.
            if (nODES_Continued_Str != value)
            {
                nODES_Continued_Str = value;
                IsTobeUpdated = true;
            }
        }
    }

    public string MODULE
    {
        get
        {
            return mODULE;
        }
        // Stores the value trimmed; a null, empty or whitespace-only value becomes "_".
        set
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                mODULE = value.Trim();
            }
            else
            {
                mODULE = "_";
            }
        }
    }

    public string NorthDir
    {
        get
        {
            return northDir;
        }
        // An empty value defaults to "-X". The result is pushed to the static VBox setting and to
        // sReport and sGenM when they are attached, so all three read the same direction.
        set
        {
            if (value == "")
            {
                northDir = "-X";
            }
            else
            {
                northDir = value;
            }
            VBox.NorthDir = northDir;
            if (sReport != null)
            {
                sReport.NorthDir = northDir;
            }
            if (sGenM != null)
            {
                sGenM.NorthDir = northDir;
            }
        }
    }

    public string Unit_T
    {
        get
        {
            if (unit_T == "C")
            {
                return "°C";
            }
            if (unit_T == "F")
            {
                return "°F";
            }
            return "";
        }
        // Any value containing C, in any case, is stored as "C", and everything else, including an
        // empty value, as "F"; "deg c" therefore reads back as "°C".
        set
        {
            if (value.ToUpper().Contains("C"))
            {
                unit_T = "C";
            }
            else
            {
                unit_T = "F";
            }
        }
    }

    public string Unit_P
    {
        get
        {
            // Matching is case-insensitive through ToUpper, and an unrecognised stored unit reads
            // back as an empty string.
            if (unit_P.ToUpper() == "PSI")
            {
                return "PSI";
            }
            if (unit_P.ToUpper() == "MPA")
            {
                return "MPa";
            }
            if (unit_P.ToUpper() == "KPA")
            {
                return "kPa";
            }
            if (unit_P.ToUpper() == "BAR")
            {
                return "bar";
            }
            if (unit_P.ToUpper() == "KG/SQCM" || unit_P.ToUpper() == "KG" || unit_P.ToUpper() == "KGF/CM2G")
            {
                return "kg/sq.cm";
            }
            return "";
        }
        set
        {
            // Dots are stripped before storing, so "KG/SQ.CM" is stored as "KG/SQCM" and reads
            // back as "kg/sq.cm".
            unit_P = value.Replace(".", "");
        }
    }

    public string Unit_D
    {
        get
        {
            if (unit_D.ToUpper() == "LB/CUINCH" || unit_D.ToUpper() == "LB/CUIN")
            {
                return "lb/cu.inch";
            }
            if (unit_D.ToUpper() == "KG/CUM" || unit_D.ToUpper() == "KG/M3")
            {
                return "kg/cu.m";
            }
            if (unit_D.ToUpper() == "KG/CUCM")
            {
                return "kg/cu.cm";
            }
            if (unit_D.ToUpper() == "G/CUCM")
            {
                return "g/cu.cm";
            }
            return "";
        }
        set
        {
            // Dots are stripped the same way, so "LB/CU.INCH" is stored as "LB/CUINCH" and reads
            // back as "lb/cu.inch".
            unit_D = value.Replace(".", "");
        }
    }

    public bool IsSystemsPDF
    {
        get
        {
            return isSystemsPDF;
        }
        set
        {
            // Setting true also switches off the design-ISO and ISO-source flags; setting false
            // leaves them as they are.
            isSystemsPDF = value;
            if (isSystemsPDF)
            {
                IsWithDesignISO = false;
                IsWithISOSource = false;
            }
        }
    }

    public bool IsatOldFolder
    {
        get
        {
            bool result = false;
            if (path_sPDF != "")
            {
                // Compares only the last folder of the sPDF path, ignoring case, so a file inside
                // "...\Old\" counts as being in the old folder.
                string text = Path.GetDirectoryName(path_sPDF).Split2('\\').Last().ToUpper();
                if (text == "OLD")
                {
                    result = true;
                }
            }
            return result;
        }
    }

    public List<int> Nodes_Valid
    {
        get
        {
            // When the report has elements with EL_REF_AVAIL, the list is rebuilt on every read
            // from their from and to nodes plus each non-zero bend node, with duplicates removed.
            // Only otherwise is the list stored through the setter returned.
            if (sReport != null && sReport.CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_REF_AVAIL).Count() > 0)
            {
                List<int> list = (from r in sReport.CII_EL_TBLs
                                  where r.EL_REF_AVAIL
                                  select r.EL_FROM).Union(from r in sReport.CII_EL_TBLs
                                                          where r.EL_REF_AVAIL
                                                          select r.EL_TO).ToList();
                foreach (CII_BEND_TBL cII_BEND_TBL in sReport.CII_BEND_TBLs)
                {
                    if (cII_BEND_TBL.BEND_NODE1 != 0)
                    {
                        list.Add(cII_BEND_TBL.BEND_NODE1);
                    }
                    if (cII_BEND_TBL.BEND_NODE2 != 0)
                    {
                        list.Add(cII_BEND_TBL.BEND_NODE2);
                    }
                    if (cII_BEND_TBL.BEND_NODE3 != 0)
                    {
                        list.Add(cII_BEND_TBL.BEND_NODE3);
                    }
                }
                return list.Distinct().ToList();
            }
            return nodes_Valid;
        }
        set
        {
            nodes_Valid = value;
        }
    }

    /// <summary>
    /// Static, so changing the delimiter affects name-ID parsing for every instance at once.
    /// </summary>
    public static char IdDelimiter
    {
        get
        {
            return idDelimiter;
        }
        set
        {
            idDelimiter = value;
        }
    }

    public DateTime Date_C2Input_Echo { get; set; }

    public string tmpPath1
    {
        get
        {
            return _tmpPath1;
        }
        set
        {
            // Assigning null deletes the file at the previous path, if it still exists, before
            // forgetting it; assigning a new path leaves the old file in place.
            if (value == null && _tmpPath1 != null && File.Exists(_tmpPath1))
            {
                File.Delete(_tmpPath1);
            }
            _tmpPath1 = value;
        }
    }

    public string tmpPath2
    {
        get
        {
            return _tmpPath2;
        }
        set
        {
            if (value == null && _tmpPath2 != null && File.Exists(_tmpPath2))
            {
                File.Delete(_tmpPath2);
            }
            _tmpPath2 = value;
        }
    }

    public bool? IsIncludeWNCLoads
    {
        // A nullable flag: null is stored and returned unchanged, separately from false.
        get
        {
            return auh;
        }
        set
        {
            auh = value;
        }
    }

    public bool? IsIncludeSUSLoads
    {
        get
        {
            return aui;
        }
        set
        {
            aui = value;
        }
    }

    public bool? IsIncludeOCCOnlyLoads
    {
        get
        {
            return auj;
        }
        set
        {
            auj = value;
        }
    }
}

/*
 * Holds the per-document properties of an sPDF record, many of them worked out on read from a few
 * backing strings. Line data lives in LINE_NO5 as '|'-separated records of five '-'-separated
 * fields. LINE_AREA, LINE_NO, LINE_CLASS and LINE_NPS each pick one field out of those records,
 * and the SHOW_ properties fold repeated values together for display. Design pressure and
 * temperature strings are parsed into max and min values, and ImgStatus picks a status icon from
 * the change flags. ISOSource reads attributes out of the sPDF file through PdfSharp when first
 * needed. Changes to layout, support or continued nodes go through IsTobeUpdated, which resets
 * sReport and drops the cached node list.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static RalleTro.Extensions.StringExtensions;

namespace RalleTro
{
    public partial class SPDF
    {
        #region "Properties for sPDF"

        // A property, as the sPDF lists (main window, plot view, sPDF pick) show it through a binding.
        public int FILE_ID { get; set; } = 0;
        public DateTime Date_PDF;
        public DateTime Date_ISOSource;
        public DateTime Date_sPDF;
        public DateTime Date_Watcher;
        public DateTime Date_File;
        /// <summary>
        /// Starts at 1 January 1990 rather than the DateTime default value.
        /// </summary>
        public DateTime Date_Design = new DateTime(1990, 1, 1);
        public S_GenM.SGenM sGenM;
        public Tools.SReport sReport;
        /// <summary>
        /// Shared status icons chosen by ImgStatus. The Q variants are returned when
        /// IsMatchwithSReport is false, or, when there is no sPDF path, when no stress ISO is
        /// found.
        /// </summary>
        public static BitmapImage SignRed;
        public static BitmapImage SignYellow;
        public static BitmapImage SignGreen;
        public static BitmapImage SignBlue;
        public static BitmapImage QSignRed;
        public static BitmapImage QSignYellow;
        public static BitmapImage QSignGreen;
        /// <summary>
        /// True only when this document's MinNodeNo equals the smallest entry of the static
        /// SReport.MinNodeNos list, and false when that list is empty. With MinNodeNos {10, 20,
        /// 30}, a document whose MinNodeNo is 10 is the captain. Several documents that share the
        /// minimum all return true.
        /// </summary>
        public bool IsCaptain
        {
            get
            {
                if (Tools.SReport.MinNodeNos.Count > 0)
                {

                    if (this.MinNodeNo == Tools.SReport.MinNodeNos.Min(r => r))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        public string Path_PDF
        {
            get
            {
                return this.path_PDF;
            }
        }
        public string Name_PDF
        {
            get
            {
                return Path.GetFileName(this.Path_PDF).ToUpper();
            }
        }
        public string Name_PDF2
        {
            get
            {
                return Path.GetFileNameWithoutExtension(this.Path_PDF).ToUpper();
            }

        }

        public string Name_PDF2_Org
        {
            get
            {
                var name = Name_PDF2;
                // When the name has more than four characters, Left(3) is numeric and Mid(4, 1) is
                // an underscore, the prefix is dropped by keeping Right(Length-4). A
                // seven-character name such as "012_ABC" therefore yields "ABC".
                if (name.Length > 4 && name.Left(3).IsNumeric() && name.Mid(4, 1) == "_")
                {
                    return name.Right(name.Length-4);
                }
                else
                {
                    return name;
                }
            }
        }

        public string Name_PDFID
        {
            get
            {
                // Takes the text before the first IdDelimiter in the file name without its
                // extension. With IdDelimiter '_', "ab_cd.pdf" gives "AB".
                return Path.GetFileNameWithoutExtension(this.Path_PDF).Split(IdDelimiter).First().ToUpper();

            }
        }

        public string Path_sPDF
        {
            get
            {
                return path_sPDF;
            }
            // Besides storing the path, this setter caches the upper-cased file name and the name
            // without extension. Name_sPDF and Name_sPDF2 return only those cached values, so
            // writing path_sPDF directly leaves them stale.
            set
            {
                path_sPDF = value;
                this.name_sPDF = Path.GetFileName(path_sPDF).ToUpper();
                name_sPDF2 = Path.GetFileNameWithoutExtension(this.name_sPDF);
            }
        }

        public string Name_sPDF
        {
            get
            {
                return this.name_sPDF;
            }
        }

        public string Name_sPDF2
        {
            get
            {
                return name_sPDF2;
            }
        }

        public string Name_sPDFID
        {
            get
            {
                // Uses the PDF name instead of the sPDF name while Name_sPDF2 holds the "Not
                // Created" marker.
                return GetNameID(this.Name_sPDF2 != "Not Created" ? this.Name_sPDF2 : this.Name_PDF2, SPDF.IdDelimiter);

            }
        }

        public DateTime Date_SReport { get; set; }
        public bool IsLayoutChanged
        {
            get
            {

                return isLayoutChanged;
            }
            // Acts only on a real change. The first change raises IsTobeUpdated, which resets
            // sReport and the cached continued nodes. Assigning the current value does nothing.
            set
            {
                if (isLayoutChanged != value)
                {
                    this.IsTobeUpdated = true;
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
            // Same rule as IsLayoutChanged: only a real change stores the value and raises
            // IsTobeUpdated.
            set
            {
                if (isSupportChanged != value)
                {
                    this.IsTobeUpdated = true;
                    isSupportChanged = value;
                }
            }
        }


        public string SHOW_LINE_AREA
        {
            get
            {
                // Distinct area values: a single value is shown alone, and several are joined with
                // commas. "A1|A1" shows "A1", while "A1|B2" shows "A1,B2". The other SHOW_
                // properties below follow the same pattern.
                var line_noS = LINE_AREA.Split2("|").Select(r => r).Distinct();
                if (line_noS.Count() == 1) return line_noS.First();
                else return string.Join(",", line_noS);
            }
        }

        public bool IsAreaUsed
        {
            get
            {
                // False only when the shown area is exactly "N/A", for instance when every record
                // is malformed.
                if (SHOW_LINE_AREA != "N/A") return true;
                else return false;
            }
        }


        public string LINE_NO5
        {
            get
            {

                // An empty backing value is shown as a five-field placeholder, so the
                // field-picking properties below still find five parts.
                if (lINE_NO5 == "") return "N/A-N/A-N/A-N/A-N/A";
                else return lINE_NO5;
            }
            set
            {

                // Only records with exactly five '-' parts are accepted. If some are bad, a
                // message box appears and only the good ones are stored. If none are good, the
                // previous value stays. "A-1-2-C-4|bad" shows the message and stores "A-1-2-C-4".
                var lines = value.Split2("|");
                // An input that yields no pieces resets the value to the placeholder.
                if (lines.Length == 0)
                {
                    lINE_NO5 = "N/A-N/A-N/A-N/A-N/A";
                }
                else
                {
                    var ccc = lines.Where(r => r.Split2('-').Count() == 5);
                    if (lines.Count() != ccc.Count())
                    {
                        MessageBox.Show("Something wrong in line_no5");
                        // With no valid record at all, lINE_NO5 keeps its previous value.
                        if (ccc.Count() > 0)
                        {
                            lINE_NO5 = string.Join("|", ccc);
                        }
                    }
                    else
                    {
                        lINE_NO5 = value;
                    }
                }
            }
        }

        public string SHOW_LINE_NO
        {
            get
            {
                // '^' is turned back into '-' before duplicates are removed. No pieces gives
                // "N/A". A single piece has "_" and "N/A-N/A" collapsed to "N/A", so "N/A-N/A"
                // shows as "N/A".
                var line_noS = LINE_NO.Split2("|").Select(r => r.Replace('^', '-')).Distinct();
                if (line_noS.Count() == 0) return "N/A";
                else if (line_noS.Count() == 1) return line_noS.First().Replace("_", "N/A").Replace("N/A-N/A", "N/A");
                else return string.Join(",", line_noS);
            }
        }

        public string LINE_AREA
        {
            get
            {
                var ret = "";
                // Field 0 of each record, in record order, with "N/A" for a record without five
                // parts. '@' and '^' then become '-', so "A@1-100-20-C-2" yields "A-1".
                foreach (var item in LINE_NO5.Split2("|"))
                {
                    if (ret != "") ret += "|";
                    var ss = item.Split2("-");
                    if (ss.Count() == 5) ret += ss[0];
                    else ret += "N/A";
                }
                return ret.Replace("@", "-").Replace("^", "-");
            }
        }

        public string LINE_NO
        {
            get
            {
                var ret = "";
                // Records are sorted and de-duplicated before fields 1 and 2 are joined with '-'.
                // The positions here therefore need not line up with LINE_AREA, LINE_CLASS or
                // LINE_NPS. Two different records with the same line number, such as
                // "A-100-20-C-2|B-100-20-D-3", give "100-20|100-20".
                foreach (var item in LINE_NO5.Split2("|").OrderBy(r => r).Distinct())
                {
                    if (ret != "") ret += "|";
                    var ss = item.Split2("-");
                    if (ss.Count() == 5) ret += ss[1] + "-" + ss[2];
                    else ret += "N/A";
                }
                return ret;
            }
        }

        public bool IsLineNumberValid
        {
            get
            {
                // Only these exact whole values count as invalid. A multi-record value that
                // contains "N/A" still passes.
                if (LINE_NO == "" || LINE_NO == "N/A" || LINE_NO == "N/A-N/A") return false;
                else return true;
            }
        }

        public string LINE_CLASS
        {
            get
            {
                var ret = "";
                // Field 3 of each record in record order, with the same '@'/'^' replacement as
                // LINE_AREA.
                foreach (var item in LINE_NO5.Split2("|"))
                {
                    if (ret != "") ret += "|";
                    var ss = item.Split2("-");
                    if (ss.Count() == 5) ret += ss[3];
                    else ret += "N/A";
                }
                return ret.Replace("@", "-").Replace("^", "-");
            }
        }

        public string LINE_NPS
        {
            get
            {
                var ret = "";
                // Field 4 of each record in record order. Unlike area and class, no '@'/'^'
                // replacement is made.
                foreach (var item in LINE_NO5.Split2("|"))
                {
                    if (ret != "") ret += "|";
                    var ss = item.Split2("-");
                    if (ss.Count() == 5) ret += ss[4];
                    else ret += "N/A";
                }
                return ret;
            }
        }

        public List<string> LINE_NOs
        {
            get
            {
                // Splits on both '|' and ','. Each List.Remove call then takes out only the first
                // matching placeholder entry.
                var ret = LINE_NO.Split('|', ',').ToList();
                ret.Remove("");
                ret.Remove("_");
                ret.Remove("N/A");
                ret.Remove("UNKNOWN");
                return ret;
            }
        }

        public string SHOW_LINE_CLASS
        {
            get
            {
                var class2 = LINE_CLASS.Split2('|').Select(r => r).Distinct();
                if (class2.Count() == 1) return class2.First();
                else return string.Join(",", class2);
            }
        }

        public string SHOW_LINE_FROM
        {
            get
            {
                var line_froms = LINE_FROM.Split2("|").Select(r => r).Distinct();
                if (line_froms.Count() == 1) return line_froms.First();
                else return string.Join(",", line_froms);
            }
        }

        public string LINE_FROM
        {
            get
            {
                // The getter writes "N/A" into the backing field when it is empty, so reading it
                // changes state. LINE_TO, LINE_PID and LINE_NOTEFOR_ISO behave the same way.
                if (lINE_FROM == "") lINE_FROM = "N/A";
                return lINE_FROM;
            }
            set
            {
                // Stores any value that differs from the current one. An empty value is later read
                // back as "N/A".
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
                var line_tos = LINE_TO.Split2("|").Select(r => r).Distinct();
                if (line_tos.Count() == 1) return line_tos.First();
                else return string.Join(",", line_tos);
            }
        }


        public string LINE_TO
        {
            get
            {
                // Reading replaces an empty backing value with "N/A", as LINE_FROM does.
                if (lINE_TO == "") lINE_TO = "N/A";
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
                var line_pids = LINE_PID.Split2("|").Select(r => r).Distinct();
                if (line_pids.Count() == 1) return line_pids.First();
                else return string.Join(",", line_pids);
            }
        }

        public string LINE_PID
        {
            get
            {
                // Reading replaces an empty backing value with "N/A", as LINE_FROM does.
                if (lINE_PID == "") lINE_PID = "N/A";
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
                // Reading replaces an empty backing value with "N/A", as LINE_FROM does.
                if (lINE_NOTEFOR_ISO == "") lINE_NOTEFOR_ISO = "N/A";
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
                var line_npss = LINE_NPS.Split2("|").Select(r => r).Distinct();
                if (line_npss.Count() == 1) return line_npss.First();
                else return string.Join(",", line_npss);
            }
        }

        public string SHOW_DGN_TEMP
        {
            get
            {
                var line_tempss = DGN_TEMP.Split2("|").Select(r => r).Distinct();
                if (line_tempss.Count() == 1) return line_tempss.First();
                else return string.Join(",", line_tempss);
            }
        }

        public string DGN_TEMP
        {
            get
            {
                // Unlike LINE_FROM, the "N/A" for an empty value is only returned and is not
                // stored.
                if (dGN_TEMP == "") return "N/A";
                else return dGN_TEMP;
            }
            set
            {
                dGN_TEMP = value;
            }
        }

        public string DGN_TEMP_MAX
        {
            get
            {
                var ret = "";
                // For each '|' record, the numeric pieces split on ',' or '/' are reduced to their
                // maximum. A record with no numeric piece passes through unchanged. "100/200|AMB"
                // gives "200|AMB", and an empty result becomes "N/A".
                foreach (var item in DGN_TEMP.Split2("|"))
                {
                    IEnumerable<string> tmps = item.Split(',', '/').Where(r => r.IsNumeric());
                    if (tmps.Count() > 0)
                    {
                        ret = (ret == "" ? "" : ret + "|") + tmps.Max(r => r.ToDouble()).ToString();
                    }
                    else
                    {
                        ret = (ret == "" ? "" : ret + "|") + item;
                    }
                }
                if (ret == "") ret = "N/A";
                return ret;
            }
        }


        public string DGN_TEMP_MIN
        {
            get
            {
                var ret = "";
                // Mirror of DGN_TEMP_MAX using the minimum, so "-10,50" gives "-10".
                foreach (var item in DGN_TEMP.Split2("|"))
                {
                    IEnumerable<string> tmps = item.Split(',', '/').Where(r => r.IsNumeric());
                    if (tmps.Count() > 0)
                    {
                        ret = (ret == "" ? "" : ret + "|") + tmps.Min(r => r.ToDouble()).ToString();
                    }
                    else
                    {
                        ret = (ret == "" ? "" : ret + "|") + item;
                    }
                }
                if (ret == "") ret = "N/A";
                return ret;
            }
        }

        public string SHOW_DGN_PRESS
        {
            get
            {
                var line_pressS = DGN_PRESS.Split2("|").Select(r => r).Distinct();
                if (line_pressS.Count() == 1) return line_pressS.First();
                else return string.Join(",", line_pressS);
            }
        }

        public string DGN_PRESS
        {
            get
            {
                if (dGN_PRESS == "") return "N/A";
                else return dGN_PRESS;
            }
            set
            {
                // Stores the raw text, then derives DGN_PRESS_MAX and DGN_PRESS_MIN across all
                // records together, with no per-record split.
                dGN_PRESS = value;

                var tmp = dGN_PRESS.Split('/', '|', ',');
                // A piece that is exactly "FV" or "HV" forces the minimum to "-1". "FV/3.5" gives
                // min "-1" and max "3.5".
                if (tmp.Contains("FV") || tmp.Contains("HV"))
                {
                    dGN_PRESS_MIN = "-1";
                    if (tmp.Where(r => r.IsNumeric()).Count() > 0)
                        dGN_PRESS_MAX = tmp.Where(r => r.IsNumeric()).Max(r => r.ToDouble()).ToString();
                }
                else
                {
                    // Without numeric pieces, the previous max and min are left as they were.
                    // "10|12" gives max "12" and min "10".
                    if (tmp.Where(r => r.IsNumeric()).Count() > 0)
                    {
                        dGN_PRESS_MAX = tmp.Where(r => r.IsNumeric()).Max(r => r.ToDouble()).ToString();
                        dGN_PRESS_MIN = tmp.Where(r => r.IsNumeric()).Min(r => r.ToDouble()).ToString();
                    }
                }
            }
        }

        public string DGN_PRESS_MAX
        {
            // Has no setter: its value comes only from the DGN_PRESS setter.
            get
            {
                if (dGN_PRESS_MAX == "") return "N/A";
                else return dGN_PRESS_MAX;
            }

        }

        public string DGN_PRESS_MIN
        {
            get
            {
                if (dGN_PRESS_MIN == "") return "N/A";
                else return dGN_PRESS_MIN;
            }
        }

        public string StressFileID
        {
            get
            {
                // Uses the text before the first '_' of STRESSFILE, so "S123_A" gives "S123". When
                // that text is "N/A", the result is "VISUAL CHECK" only if both IsVisulCheck and
                // IsStressed are true.
                var li = STRESSFILE.Split('_').ToList();
                if(li[0] != "N/A") return li[0];
                else
                {
                    if(IsVisulCheck && IsStressed) { 
                        return "VISUAL CHECK";
                    }
                    else
                    {
                        return "N/A";
                    }
                }
            }
        }

        public bool? IsNozzle
        {
            get => cachedFlag1;
            set => cachedFlag1 = value;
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
        public Brush colorText
        {
            get
            {
                // Latest documents are drawn in black and older ones in slate gray.
                if (isLatest) return Brushes.Black;
                else return Brushes.SlateGray;
            }
        }
        public bool IsStressISOFound
        {
            get
            {
                if (StressISOIDs.Count == 0) return false;
                else return true;
            }
        }
        public BitmapImage ImgStatus
        {
            get
            {
                // With an sPDF path, the checks run in this order: layout change first (red), then
                // support change (yellow), then stressed (green). In each of these, the Q icon is
                // used when the report does not match. If the document is not stressed, the icon
                // is green when a stress ISO is found and blue otherwise. With both flags set and
                // a matching report, the result is SignRed.
                if (this.path_sPDF != "")
                {
                    if (isLayoutChanged)
                    {
                        if (IsMatchwithSReport)
                        {
                            return SignRed;
                        }
                        else return QSignRed;
                    }
                    else if (isSupportChanged)
                    {
                        if (IsMatchwithSReport)
                        {
                            return SignYellow;
                        }
                        else return QSignYellow;
                    }
                    else
                    {
                        if (IsStressed)
                        {
                            if (IsMatchwithSReport)
                            {
                                return SignGreen;
                            }
                            else return QSignGreen;
                        }
                        else
                        {
                            if (IsStressISOFound)
                            {
                                return SignGreen;
                            }
                            else return SignBlue;
                        }
                    }
                }
                else
                {
                    // Without an sPDF path, a missing stress ISO gives QSignGreen. Otherwise the
                    // same red, yellow, green priority applies without Q icons.
                    if (!IsStressISOFound)
                    {
                        return QSignGreen;
                    }
                    else
                    {
                        if (isLayoutChanged)
                        {
                            return SignRed;
                        }
                        else if (isSupportChanged)
                        {
                            return SignYellow;
                        }
                        else
                        {
                            return SignGreen;
                        }
                    }
                }
            }
        }



        #endregion


        #region "Properties for ISOSource"

        public string ISOSource
        {
            get
            {
                // The lookup runs while the cached value is empty. It opens the sPDF with
                // PdfReader, reads the ISOSOURCE and ISOTYPE attributes into their backing fields,
                // and then closes it.
                if (iSOSource == "")
                {
                    // A missing file returns "" without caching anything, so later reads check the
                    // disk again.
                    if (!File.Exists(this.path_sPDF))
                    {
                        return "";
                    }
                    try
                    {
                        PdfDocument sPDF_Doc = PdfReader.Open(this.path_sPDF);
                        GetAttribute(sPDF_Doc, KeyValues.ISOSOURCE.ToString(), ref this.iSOSource);
                        GetAttribute(sPDF_Doc, KeyValues.ISOTYPE.ToString(), ref this.iSOTYPE);
                        sPDF_Doc.Close();
                    }
                    catch
                    {
                    }
                }
                return this.iSOSource;
            }
        }

        public string[] ISOSource_LStrings
        {
            get
            {
                if (ISOSource != "")
                {
                    string[] stringSeparators = new string[] { "\r\n", "\n" };
                    return ISOSource.Split(stringSeparators, StringSplitOptions.None);
                }
                else
                {
                    // Returns null rather than an empty array when there is no source, so callers
                    // need a null check.
                    return null;
                }
            }
        }

        public string C2ISOSource
        {
            get
            {
                // Loaded once through the GetAttribute overload, only while the field is null.
                if (c2ISOSource == null)
                {
                    this.GetAttribute(KeyValues.C2ISOSOURCE.ToString(), ref c2ISOSource);
                }
                // Literal backslash-r-backslash-n sequences become real line breaks, and double
                // backslashes are removed.
                return c2ISOSource.Replace("\\r\\n", "\r\n").Replace("\\\\", "");
            }
            set
            {
                c2ISOSource = value;
                // Raises IsTobeUpdated and adjusts LEVEL. Any non-empty value sets "4". An empty
                // value lowers "4" to "3" and leaves other levels alone, so "2" stays "2".
                IsTobeUpdated = true;
                if (value != "") LEVEL = "4";
                else if(value == "" && LEVEL=="4") LEVEL = "3";
            }
        }


        public string ISOTYPE
        {
            get
            {
                if (iSOTYPE == "")
                {
                    // The discarded read of ISOSource fills iSOTYPE as a side effect when the file
                    // is loaded.
                    var j = ISOSource;
                }
                return this.iSOTYPE.ToUpper();
            }
        }

        public string Name_ISOSource
        {
            get
            {
                // Returns "Not Found" when there is no ISO source path. Name_ISOSource2 does the
                // same.
                if (this.Path_ISOSource != "")
                {
                    return Path.GetFileName(this.Path_ISOSource).ToUpper();
                }
                else
                {
                    return "Not Found";
                }
            }
        }

        public string Name_ISOSource2
        {
            get
            {
                if (this.Path_ISOSource != "")
                {
                    return Path.GetFileNameWithoutExtension(this.Path_ISOSource).ToUpper();
                }
                else
                {
                    return "Not Found";
                }
            }
        }




        public bool IsTobeUpdated
        {
            get
            {
                return isTobeUpdated;

            }
            set
            {
                // Setting true resets sReport, when one exists, and drops the cached node list so
                // NODES_Continued rebuilds it from the string. This happens on every assignment of
                // true. Setting false only clears the flag.
                if (value)
                {
                    if (sReport != null)
                    {
                        this.sReport.Reset();
                    }
                    this.nODES_Continued = null;
                }
                isTobeUpdated = value;

            }
        }

        public string Name_sPDF_Show
        {
            get
            {
                // The "*" marks pending changes, and only in the SReport and sPDFViewer programs.
                if (IsTobeUpdated && (MyProgram == Tools.MyPrograms.SReport || MyProgram == Tools.MyPrograms.sPDFViewer))
                    return Path.GetFileName(this.Path_sPDF).ToUpper() + "*";
                else
                    return Path.GetFileName(this.Path_sPDF).ToUpper();
            }
        }

        public bool IsCreated
        {
            get
            {
                if (this.Path_sPDF != "")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        List<int> nODES_Continued;
        public List<int> NODES_Continued
        {
            get
            {
                // Built lazily from the comma string. Duplicate strings and non-numeric pieces are
                // skipped, so "5,12,5,x" gives [5, 12]. "5" and "05" are different strings, so
                // both add 5.
                if (nODES_Continued == null)
                {
                    nODES_Continued = new List<int>();
                    var nodestringss = NODES_Continued_Str.Split2(",");
                    foreach (var item in nodestringss.Distinct())
                    {
                        if (item.IsNumeric()) nODES_Continued.Add(item.ToInt32());

                    }
                }
                return nODES_Continued;
            }
        }

        public string NODES_Continued_Str { 

            get { return nODES_Continued_Str; } 
            set
            {
                // Only a real change stores the string. IsTobeUpdated then nulls the cached list,
                // so NODES_Continued reflects the new text. Writing the backing field directly
                // would leave the old list in place.
                if (nODES_Continued_Str != value)
                {
                    nODES_Continued_Str = value;
                    IsTobeUpdated = true;
                }
            } }

        /// <summary>
        /// A null, empty or whitespace value becomes "_"; any other value is trimmed.
        /// </summary>
        public string MODULE { get { return mODULE; } set { if(!string.IsNullOrWhiteSpace(value)) mODULE =  value.Trim();  else mODULE = "_"; } }

        public string NorthDir
        {
            get { return northDir; }
            set
            {
                // An empty value becomes "-X". The result is pushed to VBox, and to sReport and
                // sGenM when they exist.
                if (value == "") northDir = "-X";
                else northDir = value;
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
                // The getter adds the degree sign and returns "" for anything other than C or F.
                if (unit_T == "C") return "°C";
                else if (unit_T == "F") return "°F";
                else return "";
            }
            set
            {
                // Any value containing "C" in any case becomes C, and every other value, empty
                // included, becomes F. "degC" reads back as "°C".
                if (value.ToUpper().Contains("C")) unit_T = "C"; else unit_T = "F";
            }
        }

        public string Unit_P
        {
            get
            {
                if (unit_P.ToUpper() == "PSI") return "PSI";
                else if (unit_P.ToUpper() == "MPA") return "MPa";
                else if (unit_P.ToUpper() == "KPA") return "kPa";
                else if (unit_P.ToUpper() == "BAR") return "bar";
                else if (unit_P.ToUpper() == "KG/SQCM" || unit_P.ToUpper() == "KG" || unit_P.ToUpper() == "KGF/CM2G" )
                    return  "kg/sq.cm";
                else return "";
            }
            set {
                // Dots are removed on set, and matching in the getter ignores case. "kg/sq.cm" is
                // stored as "kg/sqcm", matches "KG/SQCM" and reads back as "kg/sq.cm".
                unit_P = value.Replace(".", "");
            }
        }


        public string Unit_D
        {
            get
            {
                if (unit_D.ToUpper() == "LB/CUINCH" || unit_D.ToUpper() == "LB/CUIN") return "lb/cu.inch";
                else if (unit_D.ToUpper() == "KG/CUM" || unit_D.ToUpper() == "KG/M3") return "kg/cu.m";
                else if (unit_D.ToUpper() == "KG/CUCM") return "kg/cu.cm";
                else if (unit_D.ToUpper() == "G/CUCM") return "g/cu.cm";
                else return "";
            }
            set
            {
                // Dots are removed on set, so "lb/cu.in" is stored as "lb/cuin" and reads back as
                // "lb/cu.inch". Unmatched units read back as "".
                unit_D = value.Replace(".", "");
            }
        }



        /// <summary>
        /// Static, so changing it affects Name_PDFID and Name_sPDFID on every document.
        /// </summary>
        public static char IdDelimiter { get => idDelimiter; set => idDelimiter = value; }

        public bool IsSystemsPDF
        {
            get { return isSystemsPDF; }
            set {
                isSystemsPDF = value;
                // Setting true clears IsWithDesignISO and IsWithISOSource. Setting false leaves
                // both as they are.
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
                var b = false;
                if (this.path_sPDF != "")
                {
                    // True when the last folder of the sPDF path is "OLD" in any case.
                    // C:\x\Old\a.pdf counts.
                    var s = Path.GetDirectoryName(this.path_sPDF).Split2('\\').Last().ToUpper();
                    if (s.ToUpper() == "OLD") b = true;
                }
                return b;
            }
        }

        public List<int> Nodes_Valid
        {
            get
            {
                List<int> ERREFs;
                // While sReport has element rows with EL_REF_AVAIL, the result is worked out from
                // the report and the stored list is ignored, including whatever the setter wrote.
                if (this.sReport != null && this.sReport.CII_EL_TBLs.Count(r => r.EL_REF_AVAIL) > 0)
                {
                    // Union of the from and to nodes of the available elements, plus the non-zero
                    // nodes of every bend row, then de-duplicated. Elements 10→20 and 20→30 with
                    // bend node 25 give [10, 20, 30, 25].
                    ERREFs = this.sReport.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Select(r => r.EL_FROM).Union(
                  this.sReport.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Select(r => r.EL_TO)).ToList();
                    foreach (var item in this.sReport.CII_BEND_TBLs)
                    {
                        if (item.BEND_NODE1 != 0) ERREFs.Add(item.BEND_NODE1);
                        if (item.BEND_NODE2 != 0) ERREFs.Add(item.BEND_NODE2);
                        if (item.BEND_NODE3 != 0) ERREFs.Add(item.BEND_NODE3);
                    }
                    return ERREFs.Distinct().ToList();
                }
                else
                {
                    return nodes_Valid;
                }
            }
            set
            {
                nodes_Valid = value;
            }
        }



        #endregion


        #region "Properties for ReportPDF"

        public DateTime Date_C2Input_Echo { get; set; }


        public string tmpPath1
        {
            get
            {
                return this._tmpPath1;
            }
            set
            {
                // Assigning null deletes the file at the previous path, if it exists. Assigning
                // another path leaves the old file on disk.
                if (value == null && this._tmpPath1 != null)
                {
                    if (File.Exists(this._tmpPath1))
                    {
                        File.Delete(this._tmpPath1);
                    }
                }
                this._tmpPath1 = value;
            }
        }


        public string tmpPath2
        {
            get
            {
                return this._tmpPath2;
            }
            set
            {
                // Same rule as tmpPath1: only a null assignment deletes the previous file.
                if (value == null && this._tmpPath2 != null)
                {
                    if (File.Exists(this._tmpPath2))
                    {
                        File.Delete(this._tmpPath2);
                    }
                }
                this._tmpPath2 = value;
            }
        }


        #endregion

        public bool? IsIncludeWNCLoads { get => cachedFlag2; set => cachedFlag2 = value; }
        public bool? IsIncludeSUSLoads { get => cachedFlag3; set => cachedFlag3 = value; }
        public bool? IsIncludeOCCOnlyLoads { get => cachedFlag4; set => cachedFlag4 = value; }


        public Tools.PaperSizes PaperSize
        {
            get
            {
                // Resolved once through GetPaperSize(null) and cached. If that call returns TBD,
                // it runs again on the next read.
                if (paperSize == Tools.PaperSizes.TBD)
                {
                    paperSize = GetPaperSize(null);
                }

                return paperSize;
            }
        }
    }
}

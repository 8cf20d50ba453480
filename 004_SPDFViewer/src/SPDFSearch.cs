/*
 * Turns one search string into structured filter criteria, then uses them to render record fields
 * into WPF TextBlocks. Assigning Sword clears every flag and value and normalises the comparison
 * operators. It then splits the text on a fixed token list and keeps the text before the first
 * token as the free keyword GKeyWord. Each token's value goes into a matching IsX flag and WX
 * string, and NumofReservedSearch counts the criteria found. ShowFieldData reads that state
 * afterwards and decides per TextBlock name whether to add marked runs, change the colour or just
 * copy the value, so Sword must be set before fields are shown.
 */
using RalleTro;
using RalleTro.Extensions;
using SPDFViewer;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SPDFViewer
{
    /// <summary>
    /// All criteria are public mutable fields, so anything written to them directly is overwritten
    /// by the next Sword assignment.
    /// </summary>
    public class SPDFSearch
    {
        /// <summary>
        /// Criteria come in pairs: IsX is true when token X was found with a usable value, and WX
        /// holds that value trimmed. A date criterion can leave text in WX while its flag stays
        /// false, so callers go by the flag, not by WX being non-empty.
        /// </summary>
        public bool IsFrom = false;
        public string WFrom = "";
        public bool IsTo = false;
        public string WTo = "";
        public bool IsPID = false;
        public string WPID = "";
        public bool IsTag = false;
        public string WTag = "";
        public bool IsStressF = false;
        public string WStressF = "";
        public bool IsISOName = false;
        public string WISOName = "";
        /// <summary>
        /// NPS, design pressure and design temperature each have three forms: Min from a '&gt;'
        /// token, Max from a '&lt;' token and exact from the bare token. Their values stay strings
        /// and get no numeric check here.
        /// </summary>
        public bool IsMinNPS = false;
        public string WMinNPS = "";
        public bool IsLineNo = false;
        public string WLineNo = "";
        public bool IsLineClass = false;
        public string WLineClass = "";
        public bool IsMaxNPS = false;
        public string WMaxNPS = "";
        public bool IsNPS = false;
        public string WNPS = "";
        /// <summary>
        /// Designed and stressed criteria hold dates as yyyy-MM-dd text and only have Min and Max
        /// forms; the bare DESIGNED: or STRESSED: token with a DAY count also feeds Min.
        /// </summary>
        public bool IsMinDesigned = false;
        public string WMinDesigned = "";
        public bool IsMaxDesigned = false;
        public string WMaxDesigned = "";
        public bool IsMinStressed = false;
        public string WMinStressed = "";
        public bool IsMaxStressed = false;
        public string WMaxStressed = "";
        public bool IsDgnPress = false;
        public string WDgnPress = "";
        public bool IsMinDgnPress = false;
        public string WMinDgnPress = "";
        public bool IsMaxDgnPress = false;
        public string WMaxDgnPress = "";
        public bool IsDgnTemp = false;
        public string WDgnTemp = "";
        public bool IsMinDgnTemp = false;
        public string WMinDgnTemp = "";
        public bool IsMaxDgnTemp = false;
        public string WMaxDgnTemp = "";
        /// <summary>
        /// Flags without a value, set when their marker text appears anywhere in the search string.
        /// </summary>
        public bool IsSpring = false;
        public bool IsNozzle = false;
        public bool IsEJoint = false;
        /// <summary>
        /// LAYOUTCHANGED and SUPPORTCHANGED are matched as substrings, so the ISLAYOUTCHANGED and
        /// ISSUPPORTCHANGED spellings set them too.
        /// </summary>
        public bool IsLayoutChanged = false;
        public bool IsSupportChanged = false;
        /// <summary>
        /// Set only when the text contains CHANGED but neither specific change flag matched, so
        /// ISCHANGED acts as a catch-all; ISNOCHANGE lacks the final D and does not set it.
        /// </summary>
        public bool IsAnyChanged = false;
        public bool IsFirst = false;
        public bool IsNoChanged = false;
        public bool IsNoMatching = false;
        public bool IsVisualCheck = false;
        /// <summary>
        /// Number of criteria recognised by the last Sword assignment; zero means only the free
        /// keyword, if any, applies. One field can add twice, e.g. a DESIGNED:&gt; date plus a
        /// DESIGNED: DAY count both increment it.
        /// </summary>
        public int NumofReservedSearch { get; set; } = 0;
        /// <summary>
        /// Free-text part: whatever precedes the first recognised token, trimmed; empty when the
        /// string starts with a token.
        /// </summary>
        public string GKeyWord { get; set; } = "";
        /// <summary>
        /// Normalised copy of the last assigned text, stored untrimmed.
        /// </summary>
        private string sword = "";
        /// <summary>
        /// Reading returns the normalised text, not what was assigned: 'NPS: &gt;= 6' reads back as
        /// 'NPS:&gt; 6'.
        /// </summary>
        public string Sword
        {
            get { return (sword.Trim()); }
            set
            {
                // Every assignment starts from a clean slate so criteria from a previous search
                // never carry over; a new criterion field must also be reset here.
                IsLineClass = false;
                WLineClass = "";

                IsLineNo = false;
                WLineNo = "";

                IsFrom = false;
                WFrom = "";

                IsTo = false;
                WTo = "";

                IsPID = false;
                WPID = "";

                IsTag = false;
                WTag = "";

                IsStressF = false;
                WStressF = "";

                IsISOName = false;
                WISOName = "";

                IsMinNPS = false;
                WMinNPS = "";

                IsMaxNPS = false;
                WMaxNPS = "";

                IsNPS = false;
                WNPS = "";

                IsMinDesigned = false;
                WMinDesigned = "";

                IsMaxDesigned = false;
                WMaxDesigned = "";

                IsMinStressed = false;
                WMinStressed = "";

                IsMaxStressed = false;
                WMaxStressed = "";

                IsDgnPress = false;
                WDgnPress = "";

                IsMinDgnPress = false;
                WMinDgnPress = "";

                IsMaxDgnPress = false;
                WMaxDgnPress = "";

                IsDgnTemp = false;
                WDgnTemp = "";

                IsMinDgnTemp = false;
                WMinDgnTemp = "";

                IsMaxDgnTemp = false;
                WMaxDgnTemp = "";

                IsSpring = false;
                IsNozzle = false;
                IsEJoint = false;
                IsLayoutChanged = false;
                IsSupportChanged = false;
                IsAnyChanged = false;
                IsNoMatching = false;
                IsFirst = false;
                IsNoChanged = false;
                IsVisualCheck = false;
                NumofReservedSearch = 0;
                GKeyWord = "";

                // Spaces around the colon are removed, so 'NPS : 6' and 'NPS:6' end up the same.
                sword = value;
                sword = sword.Replace(": ", ":");
                sword = sword.Replace(" :", ":");

                // Operators written before the colon are moved after it, so 'NPS<:6' becomes
                // 'NPS:<6' and matches the NPS:< token.
                sword = sword.Replace("<:", ":<");
                sword = sword.Replace(">:", ":>");

                // Both spellings of or-equal collapse to a bare '>' or '<', so '>=' and '>' are
                // treated alike afterwards. The swap must run before the collapse: 'NPS:=>6'
                // becomes 'NPS:>=6', then 'NPS:>6', which sets the minimum NPS.
                sword = sword.Replace("=>", ">=");
                sword = sword.Replace("=<", "<=");
                sword = sword.Replace(">=", ">");//Min
                sword = sword.Replace("<=", "<");//Max

                int i = 0;
                // string.Split compares these tokens ordinally, so they are only split off when
                // written in upper case. Free text must come before the first token to end up in
                // GKeyWord.
                string[] keyword = { "FROM:", "TO:", "PID:", "TAG:", "STRESSFILE:", "ISO:", 
                    "LINENO:", "LINECLASS:", "ISSPRING", "ISNOZZLE", "ISEJOINT" , "ISCHANGED", "ISLAYOUTCHANGED", "ISSUPPORTCHANGED", "NPS:>", "NPS:<", "NPS:>=", "NPS:<=", "NPS:",
                      "DESIGNED:>", "DESIGNED:<", "DESIGNED:>=", "DESIGNED:<=", "DESIGNED:" ,"STRESSED:>", "STRESSED:<", "STRESSED:>=", "STRESSED:<=", "STRESSED:", 
                      "DGNTEMP:>", "DGNTEMP:<", "DGNTEMP:>=", "DGNTEMP:<=", "DGNTEMP:", "DGNPRESS:>", "DGNPRESS:<", "DGNPRESS:>=", "DGNPRESS:<=", "DGNPRESS:", 
                    "ISFIRST", "ISNOCHANGE", "ISNOMATCHING" };
                // Each piece after index 0 is the text between one token and the next. For
                // example, 'PUMP FROM:A TO:B' gives 'PUMP ', 'A ' and 'B', so GKeyWord is PUMP,
                // WFrom is A and WTo is B.
                string[] strs = sword.Split(keyword, StringSplitOptions.None);
                GKeyWord = strs[0].Trim();
                // Every criterion block below does the same lookup. For token s, the value is the
                // first non-blank piece p for which s followed directly by p occurs in the text,
                // which picks the piece sitting right after that token.
                string s = "DESIGNED:>";
                if (sword.InStr(s) > 0)
                {
                    // The break stops at the first accepted piece, so a repeated token keeps only
                    // its first value: 'FROM:A FROM:B' gives WFrom = A.
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            // The adjacency check is what ties a piece to this exact token rather
                            // than to any token present in the text.
                            if (sword.Contains(s + strs[i]))
                            {
                                WMinDesigned = strs[i].Trim();
                                // Only a piece that IsDataTime accepts sets the flag and the
                                // count. A rejected piece is still left in WMinDesigned, and the
                                // loop goes on to later pieces.
                                if (WMinDesigned.IsDataTime())
                                {
                                    // A '>' date D is stored as D plus one day in yyyy-MM-dd form.
                                    WMinDesigned = Convert.ToDateTime(WMinDesigned).AddDays(1).ToString("yyyy-MM-dd");
                                    IsMinDesigned = true;
                                    NumofReservedSearch += 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                s = "DESIGNED:<";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMaxDesigned = strs[i].Trim();
                                if (WMaxDesigned.IsDataTime())
                                {
                                    // The '<' bound is moved one day back instead.
                                    WMaxDesigned = Convert.ToDateTime(WMaxDesigned).AddDays(-1).ToString("yyyy-MM-dd");
                                    IsMaxDesigned = true;
                                    NumofReservedSearch += 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                // The bare token only accepts a relative count such as 7DAY; a plain date after
                // DESIGNED: sets nothing. This guard also passes when only DESIGNED:> is present,
                // but then the adjacency check fails because the operator sits between token and
                // piece.
                s = "DESIGNED:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                if (strs[i].InStr("DAY") > 0)
                                {
                                    // The leading part that Split2 yields for DAY must be numeric;
                                    // that count N drives the bound.
                                    string w = strs[i].Trim().Split2("DAY")[0];
                                    if (w.IsNumeric())
                                    {
                                        IsMinDesigned = true;
                                        // Today is formatted and parsed again to drop the time of
                                        // day, then N days are subtracted: N = 7 sets the minimum
                                        // to seven days before today. This runs after the '>'
                                        // block and overwrites its value if both are given.
                                        WMinDesigned = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddDays(-w.ToInt32()).ToString("yyyy-MM-dd");
                                        NumofReservedSearch += 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Stressed dates follow the same three steps as designed dates: '>' adds a day,
                // '<' subtracts one, and the bare token takes a DAY count relative to today.
                s = "STRESSED:>";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMinStressed = strs[i].Trim();
                                if (WMinStressed.IsDataTime())
                                {
                                    WMinStressed = Convert.ToDateTime(WMinStressed).AddDays(1).ToString("yyyy-MM-dd");
                                    IsMinStressed = true;
                                    NumofReservedSearch += 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                s = "STRESSED:<";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMaxStressed = strs[i].Trim();
                                if (WMaxStressed.IsDataTime())
                                {
                                    WMaxStressed = Convert.ToDateTime(WMaxStressed).AddDays(-1).ToString("yyyy-MM-dd");
                                    IsMaxStressed = true;
                                    NumofReservedSearch += 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                s = "STRESSED:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                if (strs[i].InStr("DAY") > 0)
                                {
                                    string w = strs[i].Trim().Split2("DAY")[0];
                                    if (w.IsNumeric())
                                    {
                                        IsMinStressed = true;
                                        // N days before today becomes the minimum stressed date,
                                        // overwriting any '>' bound found above.
                                        WMinStressed = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")).AddDays(-w.ToInt32()).ToString("yyyy-MM-dd");
                                        NumofReservedSearch += 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // NPS values are kept as raw trimmed text. Worked example: 'NPS: >= 6' normalises
                // to 'NPS:> 6' and splits into '' and ' 6'. This block then finds 'NPS:> 6' in the
                // text and sets WMinNPS to 6.
                s = "NPS:>";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMinNPS = strs[i].Trim();
                                IsMinNPS = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "NPS:<";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMaxNPS = strs[i].Trim();
                                IsMaxNPS = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                // In the example above this block sets nothing: 'NPS: 6' does not occur in 'NPS:>
                // 6'. It only fires when a piece follows NPS: directly.
                s = "NPS:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WNPS = strs[i].Trim();
                                IsNPS = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }

                // Text criteria take the piece as is; ShowFieldData later tests field values
                // against them with MatchString.
                s = "LINENO:";
                if (sword.InStr("LINENO:") > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WLineNo = strs[i].Trim();
                                IsLineNo = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "LINECLASS:";
                if (sword.InStr("LINECLASS:") > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WLineClass = strs[i].Trim();
                                IsLineClass = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "FROM:";
                if (sword.InStr("FROM:") > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WFrom = strs[i].Trim();
                                IsFrom = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                // The loop also visits piece 0, the free-text part, but it passes the adjacency
                // check only if that same text also follows TO: somewhere.
                s = "TO:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WTo = strs[i].Trim();
                                IsTo = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "PID:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WPID = strs[i].Trim();
                                IsPID = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "TAG:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WTag = strs[i].Trim();
                                IsTag = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "STRESSFILE:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WStressF = strs[i].Trim();
                                IsStressF = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "ISO:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WISOName = strs[i].Trim();
                                IsISOName = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                // Marker flags need no value: InStr finding the text anywhere is enough, and both
                // the spaced and the joined spelling are accepted.
                if (sword.InStr("IS SPRING") > 0 || sword.InStr("ISSPRING") > 0)
                {
                    IsSpring = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("IS NOZZLE") > 0 || sword.InStr("ISNOZZLE") > 0)
                {
                    IsNozzle = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("IS EJOINT") > 0 || sword.InStr("ISEJOINT") > 0)
                {
                    IsEJoint = true;
                    NumofReservedSearch += 1;
                }
                // Also matches inside ISLAYOUTCHANGED, the spelling that is in the split list.
                if (sword.InStr("LAYOUTCHANGED") > 0)
                {
                    IsLayoutChanged = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("SUPPORTCHANGED") > 0)
                {
                    IsSupportChanged = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("ISFIRST") > 0)
                {
                    IsFirst = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("ISNOCHANGE") > 0)
                {
                    IsNoChanged = true;
                    NumofReservedSearch += 1;
                }
                if (sword.InStr("ISNOMATCHING") > 0)
                {
                    IsNoMatching = true;
                    NumofReservedSearch += 1;
                }
                // Accepts the joined ISVISUALCHECK and the spaced VISUAL CHECK spelling.
                if (sword.InStr("ISVISUALCHECK") > 0 || sword.InStr("VISUAL CHECK") > 0)
                {
                    IsVisualCheck = true;
                    NumofReservedSearch += 1;
                }
                // Design pressure and temperature use the raw-text Min, Max and exact scheme of
                // NPS, with no date or number conversion.
                s = "DGNPRESS:>";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMinDgnPress = strs[i].Trim();
                                IsMinDgnPress = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "DGNPRESS:<";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMaxDgnPress = strs[i].Trim();
                                IsMaxDgnPress = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "DGNPRESS:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WDgnPress = strs[i].Trim();
                                IsDgnPress = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "DGNTEMP:>";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMinDgnTemp = strs[i].Trim();
                                IsMinDgnTemp = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "DGNTEMP:<";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WMaxDgnTemp = strs[i].Trim();
                                IsMaxDgnTemp = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                s = "DGNTEMP:";
                if (sword.InStr(s) > 0)
                {
                    for (i = 0; i < strs.Count(); i++)
                    {
                        if (strs[i].Trim() != "")
                        {
                            if (sword.Contains(s + strs[i]))
                            {
                                WDgnTemp = strs[i].Trim();
                                IsDgnTemp = true;
                                NumofReservedSearch += 1;
                                break;
                            }
                        }
                    }
                }
                // Runs last because it depends on the two specific change flags set above; placed
                // earlier, it would fire alongside them.
                if (IsLayoutChanged == false && IsSupportChanged == false && sword.InStr("CHANGED") > 0)
                {
                    IsAnyChanged = true;
                    NumofReservedSearch += 1;
                }
            }
        }
        /// <summary>
        /// Fills one result TextBlock with sValue and picks the formatting by the control's Name.
        /// Text columns get runs from ToRuns when their own criterion or the free keyword matches.
        /// Range columns switch foreground colour, and unknown names get plain text.
        /// </summary>
        public static void ShowFieldData(SPDFSearch sPDFSearch, TextBlock txtBL, string sValue)
        {
            // Setting Text replaces any Inlines left from an earlier call, so a reused TextBlock
            // does not pile up runs before new ones are added.
            txtBL.Text = "";
            switch (txtBL.Name)
            {
                // The area column has no criterion of its own, so only the free keyword can mark
                // it; an empty GKeyWord skips MatchString entirely.
                case "txtsPDF_LINE_AREA":
                    if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    break;
                // The column's own criterion wins over the free keyword. The keyword is tried only
                // when the criterion is off or its value does not match.
                case "txtsPDF_LINE_NO":
                    if (sPDFSearch.IsLineNo && sValue.MatchString(sPDFSearch.WLineNo))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WLineNo))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    // The tooltip is set only for non-empty values and is otherwise left as it
                    // was.
                    if (sValue != "") txtBL.ToolTip = sValue;
                    break;
                case "txtsPDF_LINE_CLASS":
                    if (sPDFSearch.IsLineClass && sValue.MatchString(sPDFSearch.WLineClass))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WLineClass))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    break;
                case "txtsPDF_FROM":
                    if (sPDFSearch.IsFrom && sValue.MatchString(sPDFSearch.WFrom))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WFrom))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    if (sValue != "") txtBL.ToolTip = sValue;
                    break;
                case "txtsPDF_TO":
                    if (sPDFSearch.IsTo && sValue.MatchString(sPDFSearch.WTo))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WTo))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    if (sValue != "") txtBL.ToolTip = sValue;
                    break;
                case "txtsPDF_LINE_PID":
                    if (sPDFSearch.IsPID && sValue.MatchString(sPDFSearch.WPID))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WPID))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    break;
                // Both tag column names share one rule based on WTag.
                case "txtsPDF_Tags":
                case "txtEL_TAG":
                    if (sPDFSearch.IsTag && sValue.MatchString(sPDFSearch.WTag))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WTag))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    break;
                case "txtsPDF_STRESSFILE":
                    if (sPDFSearch.IsStressF && sValue.MatchString(sPDFSearch.WStressF))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.WStressF))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else if (sPDFSearch.GKeyWord != "" && sValue.MatchString(sPDFSearch.GKeyWord))
                    {
                        foreach (Run item in sValue.ToRuns(sPDFSearch.GKeyWord))
                        {
                            txtBL.Inlines.Add(item);
                        }
                    }
                    else
                    {
                        txtBL.Text = sValue;
                    }
                    break;
                // Range columns get no runs. Any active NPS criterion turns the whole text blue,
                // and black is set explicitly so a reused block loses an earlier colour.
                case "txtsPDF_NPS":
                    if (sPDFSearch.IsNPS || sPDFSearch.IsMaxNPS || sPDFSearch.IsMinNPS)
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    txtBL.Text = sValue;
                    break;
                // Either date bound colours the column; the DAY form counts too, since it sets
                // IsMinDesigned.
                case "txtsPDF_DESIGNED_DATE":
                    if (sPDFSearch.IsMaxDesigned || sPDFSearch.IsMinDesigned)
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    txtBL.Text = sValue;
                    break;
                // Columns without a criterion are copied as plain text.
                case "txtsPDF_DESIGNED_BY":
                    txtBL.Text = sValue;
                    break;
                case "txtsPDF_STRESSED_DATE":
                    if (sPDFSearch.IsMaxStressed || sPDFSearch.IsMinStressed)
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    txtBL.Text = sValue;
                    break;
                case "txtsPDF_STRESSED_BY":
                    txtBL.Text = sValue;
                    break;
                // Exact, minimum and maximum temperature criteria all give the same blue.
                case "txtsPDF_DGN_TEMP":
                    if (sPDFSearch.IsDgnTemp || sPDFSearch.IsMaxDgnTemp || sPDFSearch.IsMinDgnTemp)
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    txtBL.Text = sValue;
                    break;
                case "txtsPDF_DGN_PRESS":
                    if (sPDFSearch.IsDgnPress || sPDFSearch.IsMaxDgnPress || sPDFSearch.IsMinDgnPress)
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Blue;
                    }
                    else
                    {
                        txtBL.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    txtBL.Text = sValue;
                    break;
                // Any other name gets plain text with no marking or colour change.
                default:
                    txtBL.Text = sValue;
                    break;
            }
        }
    }
}

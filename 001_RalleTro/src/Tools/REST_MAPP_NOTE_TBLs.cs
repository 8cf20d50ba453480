/*
 * Holds support-mapping rules and per-node restraint notes. REST_MAPP_TBL rows come from a
 * tab-separated file (whose optional "USER_REST_TBLS" section feeds USER_REST_TBL rows), from the
 * USER_REST_MAPP_TBL database table, or as copies of a standard list; both loaders rename the rule
 * types "HOLD-DOWN" and "U-BOLT/HOLD-DOWN(LIM)". REST_NOTE_TBL stores raw tag and user-note
 * strings and derives display strings from them by pulling out round- and square-bracket groups
 * and by splitting comma items around "!" and "@". CopyFieldValues copies the members named in
 * KeyValues by reflection.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace RalleTro.Tools
{
    /// <summary>
    /// One mapping rule; RULE_1 and RULE_2 hold condition codes as strings, which RULES turns into
    /// words through Cond.
    /// </summary>
    public class REST_MAPP_TBL
    {
        public string JOBNO = "";
        public int RULE_ID { get; set; }
        public string RULE_DESC { get; set; }
        public string RULE_1 = "";
        public string RULE_1TEXT = "";
        public string RULE_AND = "";
        public string RULE_2 = "";
        public string RULE_2TEXT = "";
        public string RULE_D_SIZE_OPT = "";
        public string RULE_D_SIZE_COMP = "";
        public string RULE_D_LEN_OPT = "";
        public string RULE_D_LEN_COMP = "";
        public string RULE_D_CLASSOPT = "";
        public string RULE_RUN_VS_DUMMY = "";
        public bool RULE_ISINCLUDESPAD = false;
        public double RULE_MUFORSPAD = 0;
        public string RULE_TYPE { get; set; }

        /// <summary>
        /// With RULE_1 "1", RULE_1TEXT "PIPE", RULE_AND true, RULE_2 "2" and RULE_2TEXT "X", this
        /// gives: contains "PIPE" And NOT contains "X". The second condition is added only when
        /// RULE_AND converts to true.
        /// </summary>
        public string RULES
        {
            get
            {
                string iStr = Cond(RULE_1.ToInt32()) + " \"" + RULE_1TEXT + "\"";
                if (RULE_AND.ToBool()) iStr += " And " + Cond(RULE_2.ToInt32()) + " \"" + RULE_2TEXT + "\"";
                return iStr;
            }
        }

        /// <summary>
        /// With RULE_TYPE "Y", S-Pad included and Mu 0.3, this gives "Y w/ S-Pad (Mu=0.3)"; without
        /// S-Pad it is RULE_TYPE alone.
        /// </summary>
        public string RULE_TYPE_DESC
        {
            get
            {
                string iStr = RULE_TYPE;
                if (RULE_ISINCLUDESPAD) iStr += " w/ S-Pad (Mu=" + RULE_MUFORSPAD.ToString() + ")";
                return iStr;
            }
        }

        /// <summary>
        /// Codes 0 to 3 map to a match phrase; any other code gives an empty string, leaving only
        /// the quoted text in RULES.
        /// </summary>
        private string Cond (int i)
        {
            switch (i)
            {
                case 0: return "begins with";
                case 1: return "contains";
                case 2: return "NOT contains";
                case 3: return "ends with";
                default: return "";
            }
        }

        /// <summary>
        /// An empty job number makes the main overload clear both lists and take the job number
        /// from each row's first column.
        /// </summary>
        public static void TableFill_Support_Mapping(string path_Supp_Mapp, List<REST_MAPP_TBL> rEST_MAPP_TBLs, List<USER_REST_TBL> uSER_REST_TBLs, ref string errMsg)
        {
            string jobno = "";
            TableFill_Support_Mapping(jobno, path_Supp_Mapp, rEST_MAPP_TBLs, uSER_REST_TBLs, ref errMsg);
        }

        /// <summary>
        /// Reads every line of the file, then with a job number removes only that job's rows from
        /// both lists, otherwise clears both. Rule rows are read up to the line before the
        /// "USER_REST_TBLS" marker, user rows after it, and the rule IDs are checked last. On error
        /// errMsg is set and the method returns, and rows already added stay in the lists.
        /// </summary>
        public static void TableFill_Support_Mapping(string jobno, string path_Supp_Mapp, List<REST_MAPP_TBL> rEST_MAPP_TBLs, List<USER_REST_TBL> uSER_REST_TBLs, ref string errMsg)
        {
            string thisJobno = "";
            List<string> lines = System.IO.File.ReadAllLines(path_Supp_Mapp).ToList();
            if (jobno != "")
            {
                rEST_MAPP_TBLs.RemoveAll(r => r.JOBNO == jobno);
                uSER_REST_TBLs.RemoveAll(r => r.JOBNO == jobno);
            }
            else
            {
                rEST_MAPP_TBLs.Clear();
                uSER_REST_TBLs.Clear();
            }
            int i = 0;  //--> assume line[0] = "[JOBNO]	NOMINAL_PSIZE	RESTRAINT_LENGTH	WORKINGPOINT_CORRECTION	AVAILABLE_VALUES"
            int lastline = 0;
            int row_uTblStart = lines.IndexOf("USER_REST_TBLS");
            if (row_uTblStart > 0) lastline = row_uTblStart - 1; else lastline = lines.Count - 1;

            i = 0;
            while (true)
            {
                if (i > lastline) break;
                string[] splitted = lines[i].Split('\t');
                // Header or blank lines are skipped this way; a row whose second column is numeric
                // must have at least 17 tab-separated columns, since indices up to 16 are read.
                if (splitted.Length < 2 || !splitted[1].IsNumeric())
                {
                    i++;
                    continue;
                }
                // When a job number is passed it replaces the first column, so this check can only
                // fire when the job number comes from the file and two rows disagree.
                if (thisJobno != "" && thisJobno != (jobno != "" ? jobno : splitted[0].Trim()))
                {
                    errMsg = "Summport mapping file [" + path_Supp_Mapp + "] includes various project name.";
                    return;
                }
                thisJobno = jobno != "" ? jobno : splitted[0].Trim();
                rEST_MAPP_TBLs.Add(new REST_MAPP_TBL
                {
                    JOBNO = thisJobno,
                    RULE_ID = splitted[1].Trim().ToInt32(),       //RULE_ID assumed to be sorted in ascending order...
                    RULE_DESC = splitted[2].Trim(),
                    RULE_1 = splitted[3].Trim(),
                    RULE_1TEXT = splitted[4].Trim(),
                    RULE_AND = splitted[5].Trim(),
                    RULE_2 = splitted[6].Trim(),
                    RULE_2TEXT = splitted[7].Trim(),
                    RULE_TYPE = splitted[8].Trim(),
                    RULE_D_SIZE_OPT = splitted[9].Trim(),
                    RULE_D_SIZE_COMP = splitted[10].Trim(),
                    RULE_D_LEN_OPT = splitted[11].Trim(),
                    RULE_D_LEN_COMP = splitted[12].Trim(),
                    RULE_D_CLASSOPT = splitted[13].Trim(),
                    RULE_RUN_VS_DUMMY = splitted[14].Trim(),
                    RULE_ISINCLUDESPAD = splitted[15].Trim().ToBool(),
                    RULE_MUFORSPAD = splitted[16].Trim().ToDouble()
                });
                i++;
            }

            // The rename runs over the whole list, including rows of other jobs kept from earlier
            // loads.
            var hds = rEST_MAPP_TBLs.Where(r => r.RULE_TYPE == "HOLD-DOWN").ToList();
            foreach (var hd in hds) hd.RULE_TYPE = "Y";
            var ubhd = rEST_MAPP_TBLs.Where(r => r.RULE_TYPE == "U-BOLT/HOLD-DOWN(LIM)").ToList();
            foreach (var hd in ubhd) hd.RULE_TYPE = "(GARNEMEX) HOLD-DOWN(LIM)";

            // Every line after the marker is parsed with no filter, so each needs at least eight
            // tab-separated columns, and its job number must match the one set by the rule rows.
            if (row_uTblStart > 0)                                         ////..if "USER_REST_TBLS" exist,
            {
                i = row_uTblStart + 1;
                while (true)
                {
                    if (i >= lines.Count) break;
                    string[] splitted = lines[i].Split('\t');
                    if (thisJobno != "" && thisJobno != (jobno != "" ? jobno : splitted[0].Trim()))
                    {
                        errMsg = "Support mapping file [" + path_Supp_Mapp + "] includes at lease two different project names.\r\nContact S-Gen# admin.";
                        return;
                    }
                    thisJobno = jobno != "" ? jobno : splitted[0].Trim();
                    uSER_REST_TBLs.Add(new USER_REST_TBL
                    {
                        JOBNO = jobno != "" ? jobno : splitted[0].Trim(),
                        REST_TAG = splitted[1].Trim(),
                        REST_TYPE_STR = splitted[2].Trim(),
                        REST_GAP = splitted[3].Trim(),
                        REST_MU = splitted[4].Trim(),
                        REST_D_PSIZE = splitted[5].Trim(),
                        REST_D_LENGTH = splitted[6].Trim(),
                        REST_D_CLASSOPT = splitted[7].Trim()
                    });
                    i++;
                }
            }

            // Compares row count with distinct RULE_ID count for the loaded job; IDs 1, 2, 2 give
            // 3 against 2 and raise the duplicate error.
            if (rEST_MAPP_TBLs.Where(r => r.JOBNO == thisJobno).Count()
                !=
                rEST_MAPP_TBLs.Where(r => r.JOBNO == thisJobno).Select(r => r.RULE_ID).Distinct().Count())
            {
                errMsg = "Support mapping file [" + path_Supp_Mapp + "] has duplicate Rule IDs.\r\nContact S-Gen# admin.";
                return;
            }
        }

        /// <summary>
        /// Refills PRJ_REST_MAPP_TBLs with the support mapping rules of jOBNO stored in the S-Gen
        /// user database (USER_REST_MAPP_TBL), by rule id; stored legacy rule types are renamed.
        /// </summary>
        public static void Support_Mapping_Table_Project_Retrieve(OleDbConnection ConnDB_User, string jOBNO, List<REST_MAPP_TBL> PRJ_REST_MAPP_TBLs)
        {
            PRJ_REST_MAPP_TBLs.Clear();
            var sql = @"Select * From USER_REST_MAPP_TBL Where JOBNO = ? Order by RULE_ID";

            var cmd = new OleDbCommand(sql, ConnDB_User);
            // OleDb parameters are positional, so this value fills the single "?"; a null job
            // number is sent as "_".
            cmd.Parameters.AddWithValue("@JOBNO", jOBNO ?? "_");
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // A blank row is appended first and then filled through Last().
                PRJ_REST_MAPP_TBLs.Add(new REST_MAPP_TBL());
                var current = PRJ_REST_MAPP_TBLs.Last();
                current.JOBNO = reader["JOBNO"].ToString();
                current.RULE_ID = Convert.ToInt32(reader["RULE_ID"].ToString());
                current.RULE_DESC = reader["RULE_DESC"].ToString();
                current.RULE_1 = reader["RULE_1"].ToString();
                current.RULE_1TEXT = reader["RULE_1TEXT"].ToString();
                current.RULE_2 = reader["RULE_2"].ToString();
                // RULE_2TEXT and RULE_RUN_VS_DUMMY become empty strings when the column is DBNull.
                if (reader["RULE_2TEXT"] != DBNull.Value)
                    current.RULE_2TEXT = reader["RULE_2TEXT"].ToString();
                else
                    current.RULE_2TEXT = "";
                current.RULE_AND = reader["RULE_AND"].ToString();
                current.RULE_D_CLASSOPT = reader["RULE_D_CLASSOPT"].ToString();
                current.RULE_D_LEN_COMP = reader["RULE_D_LEN_COMP"].ToString();
                current.RULE_D_LEN_OPT = reader["RULE_D_LEN_OPT"].ToString();
                current.RULE_D_SIZE_COMP = reader["RULE_D_SIZE_COMP"].ToString();
                current.RULE_D_SIZE_OPT = reader["RULE_D_SIZE_OPT"].ToString();
                if (reader["RULE_RUN_VS_DUMMY"] != DBNull.Value)
                    current.RULE_RUN_VS_DUMMY = reader["RULE_RUN_VS_DUMMY"].ToString();
                else
                    current.RULE_RUN_VS_DUMMY = "";
                current.RULE_TYPE = reader["RULE_TYPE"].ToString();
                current.RULE_ISINCLUDESPAD = reader["RULE_ISINCLUDESPAD"].ToString().ToBool();
                // An empty value leaves RULE_MUFORSPAD at its default 0.
                if (reader["RULE_MUFORSPAD"].ToString() != "")
                {
                    current.RULE_MUFORSPAD = reader["RULE_MUFORSPAD"].ToString().ToDouble();
                }
            }

            foreach (var r in PRJ_REST_MAPP_TBLs.Where(r => r.RULE_TYPE == "HOLD-DOWN").ToList())
            {
                r.RULE_TYPE = "Y";
            }

            foreach (var r in PRJ_REST_MAPP_TBLs.Where(r => r.RULE_TYPE == "U-BOLT/HOLD-DOWN(LIM)").ToList())
            {
                r.RULE_TYPE = "(GARNEMEX) HOLD-DOWN(LIM)";
            }
        }

        /// <summary>
        /// Drops the job's current rows and appends a new row per standard rule, tagged with jOBNO,
        /// in the standard list's order. Every field is copied into a new object, so later edits to
        /// project rows leave the standard rows unchanged.
        /// </summary>
        public static void ResetToStandard(List<REST_MAPP_TBL> pRJ_REST_MAPP_TBLs, List<REST_MAPP_TBL> sTD_REST_MAPP_TBLs, string jOBNO)
        {
            pRJ_REST_MAPP_TBLs.RemoveAll(r => r.JOBNO == jOBNO);
            foreach (var STD in sTD_REST_MAPP_TBLs)
            {
                pRJ_REST_MAPP_TBLs.Add(new REST_MAPP_TBL
                {
                    JOBNO = jOBNO,
                    RULE_ID = STD.RULE_ID,
                    RULE_1 = STD.RULE_1,
                    RULE_1TEXT = STD.RULE_1TEXT,
                    RULE_2 = STD.RULE_2,
                    RULE_2TEXT = STD.RULE_2TEXT,
                    RULE_AND = STD.RULE_AND,
                    RULE_DESC = STD.RULE_DESC,
                    RULE_D_SIZE_OPT = STD.RULE_D_SIZE_OPT,
                    RULE_D_SIZE_COMP = STD.RULE_D_SIZE_COMP,
                    RULE_D_LEN_OPT = STD.RULE_D_LEN_OPT,
                    RULE_D_LEN_COMP = STD.RULE_D_LEN_COMP,
                    RULE_TYPE = STD.RULE_TYPE,
                    RULE_D_CLASSOPT = STD.RULE_D_CLASSOPT,
                    RULE_RUN_VS_DUMMY = STD.RULE_RUN_VS_DUMMY,
                    RULE_ISINCLUDESPAD = STD.RULE_ISINCLUDESPAD,
                    RULE_MUFORSPAD = STD.RULE_MUFORSPAD
                });
            }
        }
    }

    /// <summary>
    /// Restraint note record: raw input note, model tags and user notes for rigid and spring
    /// supports, plus getters that derive display and load-table strings from them.
    /// </summary>
    public class REST_NOTE_TBL
    {
        public int REST_NODE = 0;
        private string rEST_NOTE_INPUT = "";
        public string REST_NOTE_INPUT {
            get
            { 
                return rEST_NOTE_INPUT; 
            }
            set 
            { 
                rEST_NOTE_INPUT = value; 
            } 
        }
        public string REST_NOTE_OUTPUT = "";
        private string rEST_RIGID_TAG = "";
        public string REST_RIGID_TAG
        {
            get { return rEST_RIGID_TAG; }
            // Upper-cases the tag and turns semicolons into commas, so "ab;cd" is stored as
            // "AB,CD" and later comma splits see two items.
            set { rEST_RIGID_TAG = value.ToUpper().Replace(";", ","); }
        }
        private string rEST_RIGID_USERNOTE = "";
        public string REST_RIGID_USERNOTE
        {
            get
            {
                return rEST_RIGID_USERNOTE;
            }
            set
            {
                // Semicolons become commas, but case is kept, unlike the model tags.
                rEST_RIGID_USERNOTE = value.Replace(";", ",");
            }
        }
        /// <summary>
        /// Collects the comma items inside round brackets from the valid model tags and from both
        /// user notes, removes duplicates, sorts them and joins them with " &amp; ".
        /// </summary>
        public string REST_ENG_ALLTAGS
        {
            get
            {
                List<string> tags = new List<string>();
                if (ISC2RIGIDTAG_VALID && this.rEST_RIGID_TAG != "") tags.AddRange(GetListTags(this.rEST_RIGID_TAG, true));
                if (ISC2SPRINGTAG_VALID && this.rEST_SPRING_TAG != "") tags.AddRange(GetListTags(this.rEST_SPRING_TAG, true));
                if (this.rEST_RIGID_USERNOTE != "") tags.AddRange(GetListTags(this.rEST_RIGID_USERNOTE, true));
                if (this.rEST_SPRING_USERNOTE != "") tags.AddRange(GetListTags(this.rEST_SPRING_USERNOTE, true));
                return string.Join(" & ", tags.Distinct().OrderBy(r => r));
            }
        }
        /// <summary>
        /// Same as REST_ENG_ALLTAGS but for square-bracket groups, and duplicates are kept.
        /// </summary>
        public string REST_STD_ALLTAGS
        {
            get
            {
                List<string> tags = new List<string>();
                if (ISC2RIGIDTAG_VALID && this.rEST_RIGID_TAG != "") tags.AddRange(GetListTags(this.rEST_RIGID_TAG, false));
                if (ISC2SPRINGTAG_VALID && this.rEST_SPRING_TAG != "") tags.AddRange(GetListTags(this.rEST_SPRING_TAG, false));
                if (this.rEST_RIGID_USERNOTE != "") tags.AddRange(GetListTags(this.rEST_RIGID_USERNOTE, false));
                if (this.rEST_SPRING_USERNOTE != "") tags.AddRange(GetListTags(this.rEST_SPRING_USERNOTE, false));
                return string.Join(" & ", tags.OrderBy(r => r));
            }
        }

        /// <summary>
        /// Round-bracket items from the spring tag (when valid) and the spring user note only,
        /// sorted, duplicates kept.
        /// </summary>
        public string REST_ENG_SPRINGTAGS
        {
            get
            {
                List<string> tags = new List<string>();
                if (ISC2SPRINGTAG_VALID && this.rEST_SPRING_TAG != "") tags.AddRange(GetListTags(this.rEST_SPRING_TAG, true));
                if (this.rEST_SPRING_USERNOTE != "") tags.AddRange(GetListTags(this.rEST_SPRING_USERNOTE, true));
                return string.Join(" & ", tags.OrderBy(r => r));
            }
        }
        private string rEST_SPRING_TAG = "";
        public string REST_SPRING_TAG
        {
            get { return rEST_SPRING_TAG; }
            set { rEST_SPRING_TAG = value.ToUpper().Replace(";", ","); }
        }
        /// <summary>
        /// When false, the spring model tag is ignored by every derived string, while the spring
        /// user note still counts.
        /// </summary>
        private bool iSC2SPRINGTAG_VALID = true;
        public bool ISC2SPRINGTAG_VALID
        {
            get { return iSC2SPRINGTAG_VALID; }
            set {
                iSC2SPRINGTAG_VALID = value; }
        }
        public bool ISC2RIGIDTAG_VALID { get; set; } = true;
        /// <summary>
        /// Combines the text EXTBETWEEN takes between "[" and "]" of the spring tag (when valid)
        /// and of the spring user note, then splits, sorts, dedups and joins with commas.
        /// </summary>
        public string REST_HGR_DS_TYPE
        {
            get
            {
                string hgr_ds_bymodel = "";
                if (ISC2SPRINGTAG_VALID) hgr_ds_bymodel = rEST_SPRING_TAG.EXTBETWEEN("[", "]");
                string hgr_ds_byui = rEST_SPRING_USERNOTE.EXTBETWEEN("[", "]");
                if (hgr_ds_byui != "")
                {
                    if (hgr_ds_bymodel == "") hgr_ds_bymodel = hgr_ds_byui;
                    else hgr_ds_bymodel += "," + hgr_ds_byui;
                }

                return string.Join(",", hgr_ds_bymodel.Split2(",").OrderBy(r => r).Distinct());
            }
        }
        public int REST_FID { get; set; } = -1;
        /// <summary>
        /// Gathers items from each pre...post group in turn: each found group is cut out along with
        /// everything before it, and an unclosed group takes the rest of the string. With round
        /// brackets, "A(X,Y)B(Z" yields the group "X,Y", then "Z". A string with no pre character
        /// yields an empty list.
        /// </summary>
        private static List<string> GetListTags (string iStr, bool isEngTag)
        {
            char pre = isEngTag ? '(' : '[';
            char post = isEngTag ? ')' : ']';
            int pre_i = 0;
            int post_i = 0;
            iStr = iStr.Trim();
            List<string> tags = new List<string>();

            do
            {
                pre_i = iStr.IndexOf(pre);
                if (pre_i>=0)
                {
                    string thisTags = "";
                    post_i = iStr.IndexOf(post, pre_i + 1);
                    // The closing bracket is looked for only after the opening one, so each pass
                    // shortens the string. The loop then repeats while pre is still present.
                    if (post_i > 0)
                    {
                        thisTags = iStr.Substring(pre_i + 1, post_i - pre_i - 1);
                        iStr = iStr.Substring(post_i + 1, iStr.Length - post_i - 1);
                    }
                    else if (post_i < 0)
                    {
                        thisTags = iStr.Substring(pre_i + 1, iStr.Length - pre_i - 1);
                        iStr = "";
                    }
                    tags.AddRange(thisTags.Split2(","));
                }
            } while (iStr.Contains(pre));
            return tags.OrderBy(r => r).ToList();
        }

        /// <summary>
        /// Removes round-bracket groups with their contents first, then square-bracket groups. A
        /// group in the middle is cut out with both sides kept; a group at the start is dropped
        /// along with its closing bracket, and an unclosed one at the start loses only its opening
        /// bracket.
        /// </summary>
        private static string GetStringTagsRemoved(string iStr)
        {
            int pre_i = 0;
            int post_i = 0;
            string rtn_Str = iStr.Trim();

            // consider the case : DA4(6HR169HR4)abcd(7HR83HR4)#3
            do
            {
                // Each pass removes at least one "(" character, so the loop ends;
                // "DA4(6HR169HR4)abcd(7HR83HR4)#3" becomes "DA4abcd(7HR83HR4)#3", then
                // "DA4abcd#3".
                pre_i = rtn_Str.IndexOf('(');
                if (pre_i>0)    //..case: "DA4(6HR169HR4)abcd(7HR83HR4)", or "abcd(7HR83HR4)#3"
                {
                    post_i = rtn_Str.IndexOf(')', pre_i + 1);
                    if (post_i > 0)
                    {
                        rtn_Str = rtn_Str.Substring(0, pre_i) + rtn_Str.Substring(post_i + 1, rtn_Str.Length - post_i - 1);
                    }
                    else if (post_i < 0)
                    {
                        rtn_Str = rtn_Str.Substring(pre_i + 1, rtn_Str.Length - pre_i - 1);
                    }
                }
                else if (pre_i==0)     //..case: "(DA4)1R4(7HR83HR4)"
                {
                    post_i = rtn_Str.IndexOf(')');
                    if (post_i > 0)
                    {
                        rtn_Str =  rtn_Str.Substring(post_i + 1, rtn_Str.Length - post_i - 1);
                    }
                    else if (post_i < 0)
                    {
                        rtn_Str = rtn_Str.Substring(1, rtn_Str.Length - 1);
                    }
                }

            } while (rtn_Str.Contains('('));

            do
            {
                pre_i = rtn_Str.IndexOf('[');
                if (pre_i > 0)    //..case: "DA4(6HR169HR4)abcd[7HR83HR4]", or "abcd(7HR83HR4)#3"
                {
                    post_i = rtn_Str.IndexOf(']', pre_i + 1);
                    if (post_i > 0)
                    {
                        rtn_Str = rtn_Str.Substring(0, pre_i) + rtn_Str.Substring(post_i + 1, rtn_Str.Length - post_i - 1);
                    }
                    else if (post_i < 0)
                    {
                        rtn_Str = rtn_Str.Substring(pre_i + 1, rtn_Str.Length - pre_i - 1);
                    }
                }
                else if (pre_i == 0)     //..case: "(DA4)1R4(7HR83HR4)"
                {
                    post_i = rtn_Str.IndexOf(']');
                    if (post_i > 0)
                    {
                        rtn_Str = rtn_Str.Substring(post_i + 1, rtn_Str.Length - post_i - 1);
                    }
                    else if (post_i < 0)
                    {
                        rtn_Str = rtn_Str.Substring(1, rtn_Str.Length - 1);
                    }
                }
            } while (rtn_Str.Contains('['));
            return rtn_Str;
        }

        /// <summary>
        /// Joins the valid rigid tag and the rigid user note, strips bracket groups, then maps each
        /// comma item: "!P@Q" gives "Q", "A@B!C" gives "AB" (the part before "!" with "@" removed),
        /// and items without "!" pass unchanged.
        /// </summary>
        public string REST_RIGID_TAG2
        {
            get
            {
                string rtn_Str = "";
                string iStr = ISC2RIGIDTAG_VALID && rEST_RIGID_TAG != "" ? this.rEST_RIGID_TAG : "";
                if (this.rEST_RIGID_USERNOTE != "") iStr = (iStr == "" ? "" : iStr + ",") + this.rEST_RIGID_USERNOTE;
                iStr = GetStringTagsRemoved(iStr);
                foreach (string subStr in iStr.Split2(","))
                {
                    if (subStr.StartsWith("!") && subStr.Contains("@")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('@').Last().Trim(); }
                    else if (!subStr.StartsWith("!") && subStr.Contains("!")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('!').First().Replace("@", "").Trim(); }
                    else rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr;
                }
                return string.Join(",", rtn_Str.Split2(","));
            }
        }
        /// <summary>
        /// Counterpart of REST_RIGID_TAG2 that keeps only items containing "!": "!P@Q" gives "P",
        /// "A!C" gives "C", and "!P" gives "P"; all other items are dropped.
        /// </summary>
        public string REST_RIGID_TAG3
        {
            get
            {
                string rtn_Str = "";
                string iStr = ISC2RIGIDTAG_VALID && rEST_RIGID_TAG != "" ? this.rEST_RIGID_TAG : "";
                if (this.rEST_RIGID_USERNOTE != "") iStr = (iStr == "" ? "" : iStr + ",") + this.rEST_RIGID_USERNOTE;
                iStr = GetStringTagsRemoved(iStr);
                foreach (string subStr in iStr.Split2(","))
                {
                    if (subStr.Contains("!"))
                    {
                        if (subStr.StartsWith("!") && subStr.Contains("@")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('@').First().Trim().Replace("!", ""); }
                        else { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('!').Last().Trim(); }
                    }
                }
                return string.Join(",", rtn_Str.Split2(","));
            }
        }

        /// <summary>
        /// Same mapping as REST_RIGID_TAG2, applied to the spring tag and the spring user note.
        /// </summary>
        public string REST_SPRING_TAG2
        {
            get
            {
                string rtn_Str = "";
                string iStr = (ISC2SPRINGTAG_VALID && rEST_SPRING_TAG != "") ? this.rEST_SPRING_TAG : "";
                if (this.rEST_SPRING_USERNOTE != "") iStr = (iStr == "" ? "" : iStr + ",") + this.rEST_SPRING_USERNOTE;
                iStr = GetStringTagsRemoved(iStr);
                foreach (string subStr in iStr.Split2(","))
                {
                    if (subStr.StartsWith("!") && subStr.Contains("@")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('@').Last().Trim(); }
                    else if (!subStr.StartsWith("!") && subStr.Contains("!")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('!').First().Replace("@", "").Trim(); }
                    else rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr;
                }
                return string.Join(",", rtn_Str.Split2(","));
            }
        }

        /// <summary>
        /// Same mapping as REST_RIGID_TAG3, applied to the spring tag and the spring user note.
        /// </summary>
        public string REST_SPRING_TAG3
        {
            get
            {
                string rtn_Str = "";
                string iStr = (this.ISC2SPRINGTAG_VALID && rEST_SPRING_TAG != "") ? this.rEST_SPRING_TAG : "";
                if (this.rEST_SPRING_USERNOTE != "") iStr = (iStr == "" ? "" : iStr + ",") + this.rEST_SPRING_USERNOTE;
                iStr = GetStringTagsRemoved(iStr);
                foreach (string subStr in iStr.Split2(","))
                {
                    if (subStr.Contains("!"))
                    {
                        if (subStr.StartsWith("!") && subStr.Contains("@")) { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('@').First().Trim().Replace("!", ""); }
                        else { rtn_Str = (rtn_Str == "" ? "" : rtn_Str + ",") + subStr.Split('!').Last().Trim(); }
                    }
                }
                return string.Join(",", rtn_Str.Split2(","));
            }
        }
        /// <summary>
        /// Items of the four tag getters in rigid, rigid, spring, spring order, with duplicates
        /// removed.
        /// </summary>
        public string REST_NOTE_LOADTBL
        {

            get
            {
                string iStr = REST_RIGID_TAG2;
                iStr += "," + REST_RIGID_TAG3;
                iStr += "," + REST_SPRING_TAG2;
                iStr += "," + REST_SPRING_TAG3;
                return string.Join(",", iStr.Split2(",").Select(r => r).Distinct());
            }
        }

        /// <summary>
        /// The "TAG #: " line with engineering tags comes first, then the TAG2 items, all joined
        /// with "$".
        /// </summary>
        public string REST_NOTE_INPUT2
        {
            get
            {
                string iStr = REST_ENG_ALLTAGS != "" ? "TAG #: " + REST_ENG_ALLTAGS : "";
                iStr += "," + REST_RIGID_TAG2;
                iStr += "," + REST_SPRING_TAG2;
                return string.Join("$", iStr.Split2(","));
            }
        }
        public string REST_NOTE_INPUT3
        {
            get
            {
                string iStr = REST_RIGID_TAG3 + "," + REST_SPRING_TAG3;
                return string.Join("$", iStr.Split2(","));
            }
        }
        /// <summary>
        /// Order of parts: engineering tags, square-bracket tags (only when the static
        /// IsShowSTDSuppTags is on, prefixed with "TAG #: " when no engineering tags exist), spring
        /// type, raw input note, then the rigid and spring TAG2 and TAG3 items.
        /// </summary>
        public string REST_MERGED_INPUTNOTE
        {
            get
            {
                string iStr = REST_ENG_ALLTAGS != "" ? "TAG #: " + REST_ENG_ALLTAGS : "";
                if (IsShowSTDSuppTags && REST_STD_ALLTAGS != "")
                {
                    if (iStr=="")
                    {
                        iStr = "TAG #: [" + REST_STD_ALLTAGS + "]";
                    }
                    else
                    {
                        iStr += ",[" + REST_STD_ALLTAGS + "]";
                    }
                }
                    
                iStr += "," + (REST_HGR_DS_TYPE != "" ? "SPR-TYPE: " + REST_HGR_DS_TYPE : "");
                iStr += "," + REST_NOTE_INPUT;
                iStr += "," + REST_RIGID_TAG2 + "," + REST_RIGID_TAG3;
                iStr += "," + REST_SPRING_TAG2 + "," + REST_SPRING_TAG3;
                return string.Join(",", iStr.Split2(","));
            }
        }
        private string rEST_SPRING_USERNOTE = "";
        public string REST_SPRING_USERNOTE
        {
            get
            {
                return rEST_SPRING_USERNOTE;
            }
            set
            {
                rEST_SPRING_USERNOTE = value.Replace(";", ",");
            }
        }
        /// <summary>
        /// Checks the stored strings directly, so a tag counts here even when its validity flag is
        /// off.
        /// </summary>
        public bool IsInputNote { get { return (REST_NOTE_INPUT + REST_NOTE_OUTPUT + REST_RIGID_TAG + REST_RIGID_USERNOTE + REST_SPRING_TAG + REST_SPRING_USERNOTE != ""); } }
        /// <summary>
        /// Splits the input note on CRLF, "$" and "," and keeps pieces containing "MU" in any case;
        /// "GAP=2,Mu=0.3" gives "Mu=0.3".
        /// </summary>
        public string REST_NOTE_INPUTMU
        {
            get
            {
                string[] subNotes = REST_NOTE_INPUT.Split(new string[] { "\r\n", "$", "," }, StringSplitOptions.None);
                return string.Join(", ", subNotes.Where(r => r.ToUpper().Contains("MU")));
            }
        }
        /// <summary>
        /// Same split as REST_NOTE_INPUTMU, keeping the pieces that contain "GAP".
        /// </summary>
        public string REST_NOTE_INPUTGAP
        {
            get
            {
                string[] subNotes = REST_NOTE_INPUT.Split(new string[] { "\r\n", "$", "," }, StringSplitOptions.None);
                return string.Join(", ", subNotes.Where(r => r.ToUpper().Contains("GAP")));
            }
        }
        public static void GetFieldNames(ref List<string> fldNames)
        {
            fldNames.Clear();
            foreach (string fldName in KeyValues.Split2(";"))
            {
                fldNames.Add(fldName);
            }
        }

        /// <summary>
        /// Static and settable, so changing it changes what CopyFieldValues copies for every
        /// instance; each name must match a public member exactly, and REST_NODE is the only public
        /// field among them.
        /// </summary>
        public static string KeyValues { get; set; } = "REST_NODE;REST_NOTE_INPUT;REST_RIGID_TAG;REST_RIGID_USERNOTE;REST_SPRING_TAG;REST_SPRING_USERNOTE;ISC2RIGIDTAG_VALID;ISC2SPRINGTAG_VALID";
        public static bool IsShowSTDSuppTags { get; set; } = true;
        /// <summary>
        /// Copies each listed member from sRESTNOTE to tRESTNOTE; property values go through their
        /// setters, so the tag normalisation runs again on the copy.
        /// </summary>
        public static void CopyFieldValues(REST_NOTE_TBL sRESTNOTE, REST_NOTE_TBL tRESTNOTE)
        {
            List<string> lstFldNames = new List<string>();
            GetFieldNames(ref lstFldNames);
            System.Reflection.FieldInfo fiFld;
            for (int i = 0; i < lstFldNames.Count; i++)
            {
                // GetField without binding flags finds public fields only, so the private
                // lower-case backing fields are never matched and those names resolve to the
                // properties.
                fiFld = typeof(REST_NOTE_TBL).GetField(lstFldNames[i]);
                if (fiFld != null)   //if is not a properties...
                {
                    fiFld.SetValue(tRESTNOTE, fiFld.GetValue(sRESTNOTE));
                }
                else //...consider as properties...
                {
                    System.Reflection.PropertyInfo piProp = typeof(REST_NOTE_TBL).GetProperty(lstFldNames[i]);
                    piProp.SetValue(tRESTNOTE, piProp.GetValue(sRESTNOTE));
                }
            }
        }
    }
}

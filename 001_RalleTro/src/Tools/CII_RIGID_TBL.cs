/*
 * Holds one rigid-body record of a CAESAR II model and converts it to and from element names,
 * display labels and a numeric type code. Get_RB_NAME composes a name from tag, connection and
 * rating, and Set_RBData_Per_EL_NAME parses such a name back into those fields plus a class code.
 * FindRBTypes_CAESARII works on whole lists. It classifies rigids whose class is "na" by where
 * they sit among pipe elements, restraint node pairs and the LIB_RB_TBL flange catalog. It then
 * spreads ratings to neighbouring rigids and fills in reference nodes. Rigids and elements are
 * linked only by RIGI_ID equal to EL_RBAUX, and every pass changes the rigid objects in place.
 */
namespace RalleTro.Tools {
    using System;
    using RalleTro.Extensions;
    using System.Collections.Generic;
    using System.Linq;

    public class CII_RIGID_TBL {
        #region [ Fields ]

        /// <summary>
        /// Tag codes as enum members; the methods in this class compare RIGI_REF_TAG with string
        /// literals that use the same letters, e.g. "GAT", instead of these members.
        /// </summary>
        enum TAGs {
            GAT, GLB, CHK, VLV, PLU,
            BAL, CNT, PSV, AVL, VL3,
            VL4,
            FLG, MIS, BFL
        }

        /// <summary>
        /// Connection codes matching the RIGI_REF_CONN strings F, W, S, T, L, SO, SB and OP that
        /// Set_RBData_Per_EL_NAME writes.
        /// </summary>
        enum CONNs {
            F, W, S, T, L,
            SO, SB, OP
        }

        /// <summary>
        /// Numeric code computed on every read: 0 unless the weight is positive and a tag is set.
        /// Tags in the valve list give 4 with connection "F" and 1 otherwise, so GAT with "W" gives
        /// 1. FLG gives 2. Every other tag gives 0, including BFL, MIS, BFY, VL3 and VL4.
        /// </summary>
        public int RIGI_C2_TYPE {
            get {
                int result;
                if (RIGI_WGT > 0 && RIGI_REF_TAG != null) {
                    if (new[] { "GAT", "GLB", "CHK", "VLV", "CNT",
                        "PLU", "BAL", "PSV", "AVL" }.Contains(RIGI_REF_TAG)) {
                        if (RIGI_REF_CONN == "F") result = 4; else result = 1;
                    } else {
                        if (RIGI_REF_TAG == "FLG") result = 2; else result = 0;
                    }
                } else {
                    result = 0;
                }
                return result;
            }
        }

        public int RIGI_FID { get; set; } = 0;
        /// <summary>
        /// Key of the rigid; elements point to it through EL_RBAUX, and every join and lookup in
        /// FindRBTypes_CAESARII and UpdateAvailability relies on that pair.
        /// </summary>
        public int RIGI_ID = 0;
        /// <summary>
        /// Only rigids with a weight above zero get a nonzero RIGI_C2_TYPE and are visited by the
        /// main loop of FindRBTypes_CAESARII.
        /// </summary>
        public double RIGI_WGT = 0;
        public double RIGI_WGT_SOUR = 0;
        /// <summary>
        /// An empty string means no engineering tag number; GetDisplayRBType and Get_RB_NAME test
        /// against "" rather than null.
        /// </summary>
        public string RIGI_ENG_TAGNO = "";

        /// <summary>
        /// Short type code such as GAT, FLG, BFL or MIS; null until a name is parsed or the rigid
        /// is classified.
        /// </summary>
        public string RIGI_REF_TAG;
        /// <summary>
        /// Connection code; "F" on a non-FLG rigid makes FindRBTypes_CAESARII add both of its
        /// element's ends to the fFaceNodes list.
        /// </summary>
        public string RIGI_REF_CONN;
        public string RIGI_REF_PSIZE;
        /// <summary>
        /// Rating appended to generated names; 0 means not yet known, and several propagation
        /// passes in FindRBTypes_CAESARII fill only rigids still at 0.
        /// </summary>
        public int RIGI_REF_RATI;

        public double RIGI_REF_RBL = 0;

        /// <summary>
        /// Node chosen by FindRBTypes_CAESARII as this rigid's reference end; 0 means none was
        /// chosen, and the last pass of that method fills it for flanges.
        /// </summary>
        public int RIGI_REF_NODE = 0;
        /// <summary>
        /// Kept equal to the linked element's EL_REF_AVAIL by UpdateAvailability.
        /// </summary>
        public bool RIGI_REF_AVAIL = true;
        /// <summary>
        /// Class code such as FLWN, VTBW or SB; "na" marks a rigid that FindRBTypes_CAESARII still
        /// has to classify, and a class starting with V and ending in BW can be rewritten there to
        /// its FL form.
        /// </summary>
        public string RIGI_REF_CLASS;

        public string RIGI_UNIT_L = "MM";
        public string RIGI_UNIT_WEIGHT = "KGS"; //CAESAR II - file.c2
        public string RIGI_UNIT_WEIGHT_FOR_C2 = "N"; //CAESAR II - file.c2
        /// <summary>
        /// Set_RBData_Per_EL_NAME reads a parameter with a similar name, not this property.
        /// </summary>
        public string RIGI_C2_TYPE_RP { get; set; } = "";
        public string RIGI_RB_NAME = "";

        public int RIGI_REF_COMP_NO;
        public string RIGI_REF_DESC;

        public string RIGI_REF_FACE;
        #endregion

        /// <summary>
        /// Shallow copy; every field is a value type or a string, so the copy shares no mutable
        /// state with this instance.
        /// </summary>
        public CII_RIGID_TBL Clone() {
            return (CII_RIGID_TBL)this.MemberwiseClone();
        }

        /// <summary>
        /// Builds a display label. A non-empty engineering tag number wins outright; otherwise the
        /// tag picks the label, e.g. GAT gives "Valve [GAT]". PSV is not in this valve list, so PSV
        /// and a null tag both fall through to "Rigid Body [Other]". A null tag number is not equal
        /// to "", so it is returned as the label.
        /// </summary>
        public static string GetDisplayRBType(string rIGI_REF_TAG, string rIGI_ENG_TAGNO) {
            string result = "";
            if (rIGI_ENG_TAGNO != "") {
                result = rIGI_ENG_TAGNO;
            } else if (new[] { "GAT", "GLB", "CHK", "VLV", "CNT","PLU", "BAL","AVL","VL3","VL4" }.Contains(rIGI_REF_TAG)) {
                result = "Valve [" + rIGI_REF_TAG + "]";
            } else if (rIGI_REF_TAG == "FLG") {
                result = "Flange";
            } else if (rIGI_REF_TAG == "BFL") {
                result = "Flange (Blind)";
            } else {
                result = "Rigid Body [Other]";
            }
            return result;
        }

        /// <summary>
        /// Builds the name that Set_RBData_Per_EL_NAME parses back: a tag word, a connection word,
        /// then the rating. For example, FLG with SO and rating 300 gives "FLANGE_SLIPON_300". A
        /// tag outside these cases, or an FLG with an unlisted connection, gives an empty base
        /// name.
        /// </summary>
        public string Get_RB_NAME() {
            string result = "";
            switch (RIGI_REF_TAG) {
                case "BFL":
                    result = "BLIND_FLG_" + RIGI_REF_RATI.ToString();
                    break;
                // Connection W is written as the word FLG; the parser maps FLANGE_FLG back to
                // connection W and class FLWN.
                case "FLG":
                    switch (RIGI_REF_CONN) {
                        case "W":
                            result = "FLANGE_FLG_" + RIGI_REF_RATI.ToString();
                            break;
                        case "S":
                            result = "FLANGE_SOCKET_" + RIGI_REF_RATI.ToString();
                            break;
                        case "T":
                            result = "FLANGE_THREAD_" + RIGI_REF_RATI.ToString();
                            break;
                        case "L":
                            result = "FLANGE_LAPJNT_" + RIGI_REF_RATI.ToString();
                            break;
                        case "SO":
                            result = "FLANGE_SLIPON_" + RIGI_REF_RATI.ToString();
                            break;
                        default: break;
                    }
                    break;
                case "GAT":
                case "GLB":
                case "CHK":
                case "BFY":
                case "PLU":
                case "BAL":
                case "PSV":
                case "AVL":
                case "CNT":
                case "VLV":
                    // Every tag that reaches this branch matches exactly one line of the chain, so
                    // the base is never empty before the connection suffix is added.
                    if (RIGI_REF_TAG == "GAT") result = "GATE";
                    else if (RIGI_REF_TAG == "GLB") result = "GLOBE";
                    else if (RIGI_REF_TAG == "CHK") result = "CHECK";
                    else if (RIGI_REF_TAG == "BFY") result = "BTRFLY";
                    else if (RIGI_REF_TAG == "PLU") result = "PLUG";
                    else if (RIGI_REF_TAG == "BAL") result = "BALL";
                    else if (RIGI_REF_TAG == "PSV") result = "PSV";
                    else if (RIGI_REF_TAG == "AVL") result = "ANGLE";
                    else if (RIGI_REF_TAG == "CNT") result = "CONTRL";
                    else if (RIGI_REF_TAG == "VLV") result = "VALVE";
                    // Any connection other than F, S or T, including W and null, becomes _NOFLG,
                    // e.g. GAT with W and rating 150 gives "GATE_NOFLG_150".
                    switch (RIGI_REF_CONN) {
                        case "F":
                            result += "_FLG";
                            break;
                        case "S":
                            result += "_SOCKET";
                            break;
                        case "T":
                            result += "_THREAD";
                            break;
                        default:
                            result += "_NOFLG";
                            break;
                    }
                    result += "_" + RIGI_REF_RATI.ToString();
                    break;
                // Only SB and OP produce a name, and the rating is appended only then, so MIS with
                // any other connection stays empty.
                case "MIS":
                    switch (RIGI_REF_CONN) {
                        case "SB": result = "SPEC_BLIND"; break;
                        case "OP": result = "MISC_OP"; break;
                        default: break;
                    }
                    if (result != "") result += "_" + RIGI_REF_RATI.ToString();
                    break;
                default: break;
            }

            // Appends the engineering tag number in brackets unless the name already contains it;
            // with an empty base the whole name is just "(A1)" for tag number A1.
            if (RIGI_ENG_TAGNO != "" && !result.Contains(" (" + RIGI_ENG_TAGNO + ")")) {
                if (result != "") result += " (" + RIGI_ENG_TAGNO + ")";
                else result = "(" + RIGI_ENG_TAGNO + ")";
            }

            return result;
        }

        /// <summary>
        /// Parses a name of the form WORD_CONN_RATING, optionally followed by @, ( or * and further
        /// text, into tag, connection, rating and class. After the blank check, the tag number and
        /// rating are always reassigned, with the rating set to 0 when the third part is missing or
        /// not numeric. Tag, connection and class keep their earlier values whenever a word is not
        /// recognised. rIGI_C2_TYPE_RP can then force the result to a gate valve or to a flange.
        /// </summary>
        public void Set_RBData_Per_EL_NAME(string eL_NAME, string rIGI_C2_TYPE_RP = "") {
            eL_NAME = eL_NAME.Trim();
            // A blank name leaves every field as it was.
            if (eL_NAME == "") return;

            // Read before the name is upper-cased, so the tag number keeps its original letter
            // case.
            this.RIGI_ENG_TAGNO = eL_NAME.EXTBETWEEN("(", ")");

            // strs[0] is the text before the first @, ( or *. Empty pieces are dropped, so a name
            // that starts with "(", as Get_RB_NAME builds for an untyped rigid, leaves the
            // bracketed text such as "A1)" as strs[0], and that text then matches no tag word.
            var strs = eL_NAME.ToUpper().Split(new string[] { "@", "(", "*" }, StringSplitOptions.RemoveEmptyEntries);
            var items = strs[0].ToUpper().Split2("_");

            var tagString = items.First();
            var connString = items.Count() > 1 ? items[1] : "";

            // For "GATE_FLG_150" this gives tag word GATE, connection word FLG and rating 150; a
            // plain "FLANGE" gives an empty connection word and rating 0.
            this.RIGI_REF_RATI = items.Count() > 2 && items[2].IsNumeric() ?
                items[2].ToInt32() : 0;

            // Maps the tag word back to a code; any word not listed, such as VALVE, leaves
            // RIGI_REF_TAG as it was.
            switch (tagString) {
                case "BLIND":
                    this.RIGI_REF_TAG = "BFL";
                    break;
                case "FLANGE":
                    this.RIGI_REF_TAG = "FLG";
                    break;
                case "GATE":
                    this.RIGI_REF_TAG = "GAT";
                    break;
                case "GLOBE":
                    this.RIGI_REF_TAG = "GLB";
                    break;
                case "CHECK":
                    this.RIGI_REF_TAG = "CHK";
                    break;
                case "BTRFLY":
                    this.RIGI_REF_TAG = "BFY";
                    break;
                case "PLUG":
                    this.RIGI_REF_TAG = "PLU";
                    break;
                case "BALL":
                    this.RIGI_REF_TAG = "BAL";
                    break;
                case "CONTRL":
                    this.RIGI_REF_TAG = "CNT";
                    break;
                // SPEC, from SPEC_BLIND, and MISC, from MISC_OP, both map to MIS.
                case "SPEC":
                case "MISC":
                    this.RIGI_REF_TAG = "MIS";
                    break;
                case "PSV":
                    this.RIGI_REF_TAG = "PSV";
                    break;
                case "ANGLE":
                    this.RIGI_REF_TAG = "AVL";
                    break;
                default: break;
            }
            // Sets connection and class from the connection word and the tag just chosen; a tag
            // with no line in a branch, such as PSV or AVL, gets the connection but keeps its
            // earlier class.
            switch (connString) {
                // For valves FLG means connection F, but it is also the word Get_RB_NAME writes
                // for a flange with connection W, so an FLG tag gets W and FLWN here.
                case "FLG":
                    if (this.RIGI_REF_TAG == "FLG") {
                        this.RIGI_REF_CONN = "W";
                        this.RIGI_REF_CLASS = "FLWN";
                    } else if (this.RIGI_REF_TAG == "BFL") {
                        this.RIGI_REF_CONN = "F";
                        this.RIGI_REF_CLASS = "FLBL";
                    } else {
                        this.RIGI_REF_CONN = "F";
                        if (this.RIGI_REF_TAG == "CHK") this.RIGI_REF_CLASS = "VCFL";
                        else if (this.RIGI_REF_TAG == "GAT") this.RIGI_REF_CLASS = "VTFL";
                        else if (this.RIGI_REF_TAG == "GLB") this.RIGI_REF_CLASS = "VGFL";
                        else if (this.RIGI_REF_TAG == "PLU") this.RIGI_REF_CLASS = "VPFL";
                        else if (this.RIGI_REF_TAG == "BAL") this.RIGI_REF_CLASS = "VBFL";
                        else if (this.RIGI_REF_TAG == "BFY") this.RIGI_REF_CLASS = "VYFL";
                        else if (this.RIGI_REF_TAG == "CNT") this.RIGI_REF_CLASS = "CVFL";
                    }
                    break;
                // Valves get connection W and classes ending in BW; BFY gets VYFL here, the same
                // as in the FLG branch.
                case "NOFLG":
                    if (this.RIGI_REF_TAG == "FLG") {
                        this.RIGI_REF_CONN = "W";
                        this.RIGI_REF_CLASS = "FLWN";
                    } else if (this.RIGI_REF_TAG == "BFL") {
                        this.RIGI_REF_CONN = "F";
                        this.RIGI_REF_CLASS = "FLBL";
                    } else {
                        this.RIGI_REF_CONN = "W";
                        if (this.RIGI_REF_TAG == "CHK") this.RIGI_REF_CLASS = "VCBW";
                        else if (this.RIGI_REF_TAG == "GAT") this.RIGI_REF_CLASS = "VTBW";
                        else if (this.RIGI_REF_TAG == "GLB") this.RIGI_REF_CLASS = "VGBW";
                        else if (this.RIGI_REF_TAG == "PLU") this.RIGI_REF_CLASS = "VPBW";
                        else if (this.RIGI_REF_TAG == "BAL") this.RIGI_REF_CLASS = "VBBW";
                        else if (this.RIGI_REF_TAG == "BFY") this.RIGI_REF_CLASS = "VYFL";
                        else if (this.RIGI_REF_TAG == "CNT") this.RIGI_REF_CLASS = "CVBW";
                    }
                    break;
                // SOCKET and THREAD have no blind branch, so a BFL tag gets the connection but
                // keeps its earlier class.
                case "SOCKET":
                    this.RIGI_REF_CONN = "S";
                    if (this.RIGI_REF_TAG == "FLG") {
                        this.RIGI_REF_CLASS = "FLSW";
                    } else {
                        if (this.RIGI_REF_TAG == "CHK") this.RIGI_REF_CLASS = "VCSW";
                        else if (this.RIGI_REF_TAG == "GAT") this.RIGI_REF_CLASS = "VTSW";
                        else if (this.RIGI_REF_TAG == "GLB") this.RIGI_REF_CLASS = "VGSW";
                        else if (this.RIGI_REF_TAG == "PLU") this.RIGI_REF_CLASS = "VPSW";
                        else if (this.RIGI_REF_TAG == "BAL") this.RIGI_REF_CLASS = "VBSW";
                        else if (this.RIGI_REF_TAG == "CNT") this.RIGI_REF_CLASS = "CVSW";
                    }
                    break;
                case "THREAD":
                    this.RIGI_REF_CONN = "T";
                    if (this.RIGI_REF_TAG == "FLG") {
                        this.RIGI_REF_CLASS = "FLSC";
                    } else {
                        if (this.RIGI_REF_TAG == "CHK") this.RIGI_REF_CLASS = "VCSC";
                        else if (this.RIGI_REF_TAG == "GAT") this.RIGI_REF_CLASS = "VTSC";
                        else if (this.RIGI_REF_TAG == "GLB") this.RIGI_REF_CLASS = "VGSC";
                        else if (this.RIGI_REF_TAG == "PLU") this.RIGI_REF_CLASS = "VPSC";
                        else if (this.RIGI_REF_TAG == "BAL") this.RIGI_REF_CLASS = "VBSC";
                        else if (this.RIGI_REF_TAG == "CNT") this.RIGI_REF_CLASS = "CVSC";
                    }
                    break;
                // LAPJNT and SLIPON set connection and class whatever the tag is.
                case "LAPJNT":
                    this.RIGI_REF_CONN = "L";
                    this.RIGI_REF_CLASS = "FLFL";
                    break;
                case "SLIPON":
                    this.RIGI_REF_CONN = "SO";
                    this.RIGI_REF_CLASS = "FLSO";
                    break;
                // SB sets both fields, but SPEC_BLIND splits into SPEC and BLIND, so that name
                // reaches the default case and sets neither.
                case "SB":
                    this.RIGI_REF_CONN = "SB";
                    this.RIGI_REF_CLASS = "SB";
                    break;
                // With no connection word, only FLG and MIS get defaults; any other tag keeps its
                // earlier connection and class.
                case "":
                    if (this.RIGI_REF_TAG == "FLG") {
                        this.RIGI_REF_CLASS = "FLWN";
                        this.RIGI_REF_CONN = "W";
                    }
                    else if(this.RIGI_REF_TAG == "MIS")//misc 는 무조건 OP
                    {
                        this.RIGI_REF_CLASS = "OP"; 
                        this.RIGI_REF_CONN = "OP";
                    }
                    break;
                default: break;
            }

            // A VALVE override turns a parsed flange into a gate valve and picks connection and
            // class from the same word, e.g. FLANGE_SOCKET_300 gives GAT, S and VTSW. Any word
            // other than NOFLG, SOCKET and THREAD gives F and VTFL, and the rating is kept.
            if (rIGI_C2_TYPE_RP == "VALVE" && this.RIGI_REF_TAG == "FLG") {
                this.RIGI_REF_TAG = "GAT";
                switch (connString) {
                    case "NOFLG":
                        this.RIGI_REF_CONN = "W";
                        this.RIGI_REF_CLASS = "VTBW";
                        break;
                    case "SOCKET":
                        this.RIGI_REF_CONN = "S";
                        this.RIGI_REF_CLASS = "VTSW";
                        break;
                    case "THREAD":
                        this.RIGI_REF_CONN = "T";
                        this.RIGI_REF_CLASS = "VTSC";
                        break;
                    default:
                        this.RIGI_REF_CONN = "F";
                        this.RIGI_REF_CLASS = "VTFL";
                        break;
                }
            } else if (rIGI_C2_TYPE_RP == "FLANGE" && (this.RIGI_REF_TAG == null || this.RIGI_REF_TAG != "FLG")
                && (this.RIGI_REF_TAG != "PSV")) {
                // A FLANGE override forces every tag except FLG and PSV, null included, to FLG.
                // The default case gives W and FLWN, e.g. GATE_NOFLG_150 becomes FLG, W, FLWN with
                // rating 150.
                this.RIGI_REF_TAG = "FLG";
                switch (connString) {
                    case "SOCKET":
                        this.RIGI_REF_CONN = "S";
                        this.RIGI_REF_CLASS = "FLSW";
                        break;
                    case "THREAD":
                        this.RIGI_REF_CONN = "T";
                        this.RIGI_REF_CLASS = "FLSC";
                        break;
                    case "LAPJNT":
                        this.RIGI_REF_CONN = "L";
                        this.RIGI_REF_CLASS = "FLFL";
                        break;
                    case "SLIPON":
                        this.RIGI_REF_CONN = "SO";
                        this.RIGI_REF_CLASS = "FLSO";
                        break;
                    default:
                        this.RIGI_REF_CONN = "W";
                        this.RIGI_REF_CLASS = "FLWN";
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the caller's list with the member names that CopyFieldValues copies; the list is
        /// cleared first, so its earlier contents are lost. Members not named here, such as
        /// RIGI_WGT_SOUR, RIGI_REF_RBL or RIGI_REF_AVAIL, are not copied.
        /// </summary>
        public static void GetFieldNames(ref List<string> fldNames) {
            fldNames.Clear();
            fldNames.Add("RIGI_ID");
            fldNames.Add("RIGI_WGT");
            fldNames.Add("RIGI_REF_TAG");
            fldNames.Add("RIGI_REF_CONN");
            fldNames.Add("RIGI_REF_PSIZE");
            fldNames.Add("RIGI_REF_RATI");
            fldNames.Add("RIGI_REF_NODE");
            fldNames.Add("RIGI_UNIT_L");
            fldNames.Add("RIGI_UNIT_WEIGHT");
            fldNames.Add("RIGI_REF_CLASS");
            fldNames.Add("RIGI_ENG_TAGNO");
        }

        /// <summary>
        /// Copies the named members from sRIGID onto tRIGID by reflection, so the source comes
        /// first. Each name is looked up first as a public field and then, if none matches, as a
        /// property. All eleven current names are public fields, so the property path runs only if
        /// a non-field name such as RIGI_FID is added.
        /// </summary>
        public static void CopyFieldValues(CII_RIGID_TBL sRIGID, CII_RIGID_TBL tRIGID) {
            List<string> fldNames = new List<string>();
            CII_RIGID_TBL.GetFieldNames(ref fldNames);

            System.Reflection.FieldInfo rf;
            for (int i = 0; i < fldNames.Count; i++) {
                rf = typeof(CII_RIGID_TBL).GetField(fldNames[i]);
                if (rf != null) {
                    rf.SetValue(tRIGID, rf.GetValue(sRIGID));
                } else {
                    var pf = typeof(CII_RIGID_TBL).GetProperty(fldNames[i]);
                    pf.SetValue(tRIGID, pf.GetValue(sRIGID));
                }
            }
        }

        #region [ Find ]

        /// <summary>
        /// Working values for one FindRBTypes_CAESARII call. nODEN is the node chosen for the
        /// current rigid, nPS is the string from NPSFROMOD, tmpDbl is the adjusted length compared
        /// with the catalog, and fFaceNodes is a node list that grows across the passes.
        /// </summary>
        private sealed class RBSearchState {
            public int nODEN;
            public string nPS;
            public double tmpDbl;
            public List<int> fFaceNodes;
        }

        /// <summary>
        /// Classifies rigids and fills ratings and reference nodes in place, in several passes. A
        /// main loop runs over weighted rigid elements. Ratings then spread from flanges, from VVFL
        /// valves and between rigids with equal RIGI_REF_PSIZE. BW valves touching another rigid's
        /// reference node switch to FL, and flanges still lacking a reference node get one. In the
        /// main loop, a rigid with both ends on plain elements becomes VLV whatever its class;
        /// otherwise only "na" rigids get a new tag and class, and the rest only get RIGI_REF_NODE.
        /// </summary>
        public static void FindRBTypes_CAESARII(string dIAMETERUNITS,
            List<int> endNodes,
            List<CII_EL_TBL> cII_EL_TBLs,
            List<CII_REST_TBL> cII_REST_TBLs,
            List<CII_RIGID_TBL> cII_RIGID_TBLs) {
            var adoc = new RBSearchState {
                nODEN = 0,
                nPS = "",
                tmpDbl = 0.0,
                fFaceNodes = new List<int>(),
            };

            // Length scale of 25.4 when the unit is inch and 1 otherwise, applied to element
            // lengths before they are compared with the catalog's RB_REF2.
            double tmpUNIT = 0;
            if (EL_PRITERO.UNIT_L == Unit_Ls.inch) {
                tmpUNIT = 25.4;
            } else {
                tmpUNIT = 1;
            }

            // ff1 holds the nodes of elements that have neither EL_RBAUX nor EL_EJAUX set, i.e.
            // plain elements; the main loop also adds nodes to it.
            List<int> ff1 = cII_EL_TBLs.Where(r => r.EL_RBAUX == 0 && r.EL_EJAUX == 0).Select(r => r.EL_FROM).Union(
                cII_EL_TBLs.Where(r => r.EL_RBAUX == 0 && r.EL_EJAUX == 0).Select(r => r.EL_TO)).Distinct().ToList();

            // ff2 holds the nodes of elements with EL_EJAUX set; they are used only as the last
            // way to pick nODEN.
            List<int> ff2 = cII_EL_TBLs.Where(r => r.EL_EJAUX != 0).Select(r => r.EL_FROM).Union(
                cII_EL_TBLs.Where(r => r.EL_EJAUX != 0).Select(r => r.EL_TO)).Distinct().ToList();

            // Seeds fFaceNodes with both ends of every rigid that already has connection F and is
            // not an FLG.
            var query = from r1 in cII_RIGID_TBLs
                        where r1.RIGI_REF_CONN == "F" && r1.RIGI_REF_TAG != "FLG"
                        join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                        select new { EL_FROM = r2.EL_FROM, EL_TO = r2.EL_TO };

            adoc.fFaceNodes = query.Select(r => r.EL_FROM).Union(
                query.Select(r => r.EL_TO)).Distinct().ToList();

            // Holds both nodes of every REST_TYPE 1 restraint that has a connecting node. The
            // rating passes hop across such a pair to reach the rigid on the other side.
            var cII_REST_TBLsF = cII_REST_TBLs.Where(r => r.REST_CNODE > 0 && r.REST_TYPE == 1).Select(r => r.REST_NODE).ToList();
            cII_REST_TBLsF.AddRange(cII_REST_TBLs.Where(r => r.REST_CNODE > 0 && r.REST_TYPE == 1).Select(r => r.REST_CNODE).ToList());

            // Weighted rigid elements in EL_RBAUX order. The sort buffers the joined pairs, and
            // the projection runs as each row is reached. So a rigid joined to two elements can
            // show, on its second row, a class that was set while handling the first.
            var query2 = from r1 in cII_EL_TBLs
                     where r1.EL_RBAUX > 0
                     join r2 in cII_RIGID_TBLs on r1.EL_RBAUX equals r2.RIGI_ID
                     where r2.RIGI_WGT > 0
                     orderby r1.EL_RBAUX
                     select new { EL_ID = r1.EL_ID, EL_FROM = r1.EL_FROM, EL_TO = r1.EL_TO, EL_OD = r1.EL_OD, EL_REF_RBL = r1.EL_REF_RBL,
                         EL_REF_PSIZE = r1.EL_REF_PSIZE, EL_RBAUX = r1.EL_RBAUX, EL_REF_VX = r1.EL_REF_VX, EL_REF_VY = r1.EL_REF_VY, EL_REF_VZ = r1.EL_REF_VZ
                     , RIGI_REF_CLASS = r2.RIGI_REF_CLASS, RIGI_REF_TAG = r2.RIGI_REF_TAG };

            foreach (var r in query2) {
                // nODEN is reset for each row; an empty nPS keeps the row out of the first catalog
                // branch.
                adoc.nPS = r.EL_OD.NPSFROMOD(dIAMETERUNITS);
                adoc.nODEN = 0;

                // With both ends on plain elements, the rigid becomes VLV; it gets class VVBW and
                // connection W only if it was still "na", and its reference node is not set here.
                if (ff1.Contains(r.EL_FROM) && ff1.Contains(r.EL_TO)) {
                    var rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();
                    rIGID_TBL.RIGI_REF_TAG = "VLV";
                    if (r.RIGI_REF_CLASS == "na") {
                        rIGID_TBL.RIGI_REF_CLASS = "VVBW";
                        rIGID_TBL.RIGI_REF_CONN = "W";
                    }
                } else {
                    // Otherwise nODEN is chosen in this order. First the end away from a plain
                    // element, marking the plain-side end in fFaceNodes. Next an end already in
                    // fFaceNodes, adding the other end to ff1. Last the end opposite an ff2 node.
                    // E.g. element 10→20 with only 10 in ff1 gives nODEN 20 and adds 10 to
                    // fFaceNodes.
                    if (ff1.Contains(r.EL_FROM) && !ff1.Contains(r.EL_TO)) {
                        adoc.nODEN = r.EL_TO;
                        adoc.fFaceNodes.Add(r.EL_FROM);
                    } else if (ff1.Contains(r.EL_TO) && !ff1.Contains(r.EL_FROM)) {
                        adoc.nODEN = r.EL_FROM;
                        adoc.fFaceNodes.Add(r.EL_TO);
                    } else if (adoc.fFaceNodes.Contains(r.EL_FROM) && !adoc.fFaceNodes.Contains(r.EL_TO)) {
                        adoc.nODEN = r.EL_FROM;
                        ff1.Add(r.EL_TO);
                    } else if (adoc.fFaceNodes.Contains(r.EL_TO) && !adoc.fFaceNodes.Contains(r.EL_FROM)) {
                        adoc.nODEN = r.EL_TO;
                        ff1.Add(r.EL_FROM);
                    } else {
                        if (ff2.Contains(r.EL_FROM)) {
                            adoc.nODEN = r.EL_TO;
                        } else if (ff2.Contains(r.EL_TO)) {
                            adoc.nODEN = r.EL_FROM;
                        }
                    }

                    // Another rigid element at nODEN clears nODEN when the dot product of the
                    // direction components has a magnitude below 0.8, e.g. 0 for perpendicular
                    // unit directions; a near-parallel one, with a product of 1, keeps it.
                    var cII_EL_TBL = cII_EL_TBLs.Where(r1 => r1.EL_ID != r.EL_ID && (r1.EL_FROM == adoc.nODEN || r1.EL_TO == adoc.nODEN)
                     && r1.EL_RBAUX > 0 && Math.Abs(r.EL_REF_VX * r1.EL_REF_VX + r.EL_REF_VY * r1.EL_REF_VY + r.EL_REF_VZ * r1.EL_REF_VZ) < 0.8).FirstOrDefault();
                    if (cII_EL_TBL != null) { //Valve
                        adoc.nODEN = 0;
                    }

                    // Rigids whose class is not "na" only receive the reference node, which may be
                    // 0.
                    if (r.RIGI_REF_CLASS != "na") {
                        CII_RIGID_TBL rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();

                        rIGID_TBL.RIGI_REF_NODE = adoc.nODEN;
                    } else {
                        if (adoc.nPS != "" && adoc.nODEN > 0) {
                            // A rigid shorter than twice the diameter at a known node is matched
                            // as a flange, e.g. OD 100 with length 150 qualifies, while length 200
                            // makes it a VLV with VVBW.
                            if (r.EL_REF_RBL < r.EL_OD * 2) {
                                // tmpDbl is the scaled length less 3.2, e.g. 4 inch gives 4 × 25.4
                                // − 3.2 = 98.4.
                                adoc.tmpDbl = r.EL_REF_RBL * tmpUNIT - 3.2;
                                // The connection is W when the element's size, as an integer, is
                                // at least that of "2".PSize(), and S otherwise.
                                var rB_CONN = r.EL_REF_PSIZE.ToInt32() >= "2".PSize().ToInt32() ? "W" : "S";
                                // A C2 FLG row of the same nPS and connection qualifies when
                                // RB_REF2 is within 5% of tmpDbl, and the closest wins. For 98.4,
                                // RB_REF2 100 passes (1.6%) and 105 fails (about 6.3%).
                                var dB_RB_TBL = LIB_RB_TBL.DB_RB_TBLs.Where(r1 => r1.RB_CATE == "C2" && r1.RB_TAG == "FLG" &&
                                r1.RB_NPS == adoc.nPS && r1.RB_REF2.HasValue && Math.Abs((double)r1.RB_REF2.Value - adoc.tmpDbl) / (double)r1.RB_REF2.Value < 0.05
                                && r1.RB_CONN == rB_CONN).OrderBy(r1 => Math.Abs((double)r1.RB_REF2.Value - adoc.tmpDbl) / (double)r1.RB_REF2.Value).FirstOrDefault();
                                if (dB_RB_TBL != null) {
                                    var rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();

                                    // A catalog match sets rating, tag and connection from the
                                    // row, and class FLWN regardless of the row's connection.
                                    rIGID_TBL.RIGI_REF_RATI = dB_RB_TBL.RB_RATI;
                                    rIGID_TBL.RIGI_REF_TAG = dB_RB_TBL.RB_TAG;
                                    rIGID_TBL.RIGI_REF_CONN = dB_RB_TBL.RB_CONN;
                                    rIGID_TBL.RIGI_REF_PSIZE = adoc.nPS.PSize();
                                    rIGID_TBL.RIGI_REF_NODE = adoc.nODEN;
                                    rIGID_TBL.RIGI_REF_CLASS = "FLWN";
                                } else {
                                    // With no close match, the same-size rating-150 row only
                                    // decides the class. It is FLWN when tmpDbl exceeds that row's
                                    // RB_REF2, and FLSO otherwise or when no row exists. Rating is
                                    // set to 0 and connection to W whatever rB_CONN was.
                                    dB_RB_TBL = LIB_RB_TBL.DB_RB_TBLs.Where(r1 => r1.RB_CATE == "C2" && r1.RB_TAG == "FLG" && r1.RB_NPS == adoc.nPS 
                                    && r1.RB_REF2.HasValue && r1.RB_RATI == 150 && r1.RB_CONN == rB_CONN)
                                    .FirstOrDefault();

                                    var rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();

                                    rIGID_TBL.RIGI_REF_RATI = 0;
                                    rIGID_TBL.RIGI_REF_TAG = "FLG";
                                    rIGID_TBL.RIGI_REF_CONN = "W";
                                    rIGID_TBL.RIGI_REF_PSIZE = adoc.nPS.PSize();
                                    rIGID_TBL.RIGI_REF_NODE = adoc.nODEN;
                                    rIGID_TBL.RIGI_REF_CLASS = dB_RB_TBL != null && adoc.tmpDbl > dB_RB_TBL.RB_REF2 ? "FLWN" : "FLSO";
                                }
                            } else {
                                var rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();
                                rIGID_TBL.RIGI_REF_TAG = "VLV";
                                if (r.RIGI_REF_CLASS == "na") {
                                    rIGID_TBL.RIGI_REF_CLASS = "VVBW";
                                    rIGID_TBL.RIGI_REF_CONN = "W";
                                }
                            }
                        } else if (adoc.nODEN == 0) {
                            // With no usable node, the choice depends on whether the element
                            // touches a node in endNodes.
                            var rIGID_TBL = cII_RIGID_TBLs.Where(r1 => r1.RIGI_ID == r.EL_RBAUX).First();

                            // At an end node the same catalog lookup runs; on a match the end node
                            // itself becomes the reference, EL_FROM first when both ends are end
                            // nodes.
                            if (endNodes.Contains(r.EL_FROM) || endNodes.Contains(r.EL_TO)) {
                                adoc.tmpDbl = r.EL_REF_RBL * tmpUNIT - 3.2;
                                var rB_CONN = r.EL_REF_PSIZE.ToInt32() >= "2".PSize().ToInt32() ? "W" : "S";
                                var dB_RB_TBL = LIB_RB_TBL.DB_RB_TBLs.Where(r1 => r1.RB_CATE == "C2" && r1.RB_TAG == "FLG" &&
                                    r1.RB_NPS == adoc.nPS && r1.RB_REF2.HasValue &&
                                    Math.Abs((double)r1.RB_REF2.Value - adoc.tmpDbl) / (double)r1.RB_REF2.Value < 0.05 
                                    && r1.RB_CONN == rB_CONN)
                                    .OrderBy(r1 => Math.Abs((double)r1.RB_REF2.Value - adoc.tmpDbl) / (double)r1.RB_REF2.Value).FirstOrDefault();
                                if (dB_RB_TBL != null) {
                                    rIGID_TBL.RIGI_REF_RATI = dB_RB_TBL.RB_RATI;
                                    rIGID_TBL.RIGI_REF_TAG = dB_RB_TBL.RB_TAG;
                                    rIGID_TBL.RIGI_REF_CONN = dB_RB_TBL.RB_CONN;
                                    rIGID_TBL.RIGI_REF_PSIZE = adoc.nPS.PSize();
                                    if (endNodes.Contains(r.EL_FROM)) {
                                        rIGID_TBL.RIGI_REF_NODE = r.EL_FROM;
                                    } else {
                                        rIGID_TBL.RIGI_REF_NODE = r.EL_TO;
                                    }
                                    rIGID_TBL.RIGI_REF_CLASS = "FLWN";
                                } else {
                                    // Without a match, a length under the diameter makes a blind
                                    // whose reference node is the end away from the end node; e.g.
                                    // OD 100 with length 40 gives BFL, while length 120 gives a
                                    // VLV with VVFL.
                                    if (r.EL_REF_RBL < r.EL_OD) { //Blind
                                        rIGID_TBL.RIGI_REF_TAG = "BFL";
                                        if (r.RIGI_REF_CLASS == "na") {
                                            rIGID_TBL.RIGI_REF_CLASS = "FLBL";
                                            rIGID_TBL.RIGI_REF_CONN = "F";
                                        }

                                        if (endNodes.Contains(r.EL_FROM)) {
                                            rIGID_TBL.RIGI_REF_NODE = r.EL_TO;
                                        } else {
                                            rIGID_TBL.RIGI_REF_NODE = r.EL_FROM;
                                        }
                                    } else {
                                        rIGID_TBL.RIGI_REF_TAG = "VLV";
                                        if (r.RIGI_REF_CLASS == "na") {
                                            rIGID_TBL.RIGI_REF_CLASS = "VVFL";
                                            rIGID_TBL.RIGI_REF_CONN = "F";
                                        }
                                    }
                                }
                            } else {
                                // Away from end nodes, a length under half the diameter, e.g. 30
                                // for OD 100, gives MIS with SB; anything longer becomes a VLV
                                // with VVFL.
                                if (r.EL_REF_RBL < r.EL_OD * 0.5) { // Spec. Blind
                                    rIGID_TBL.RIGI_REF_TAG = "MIS";
                                    if (r.RIGI_REF_CLASS == "na") {
                                        rIGID_TBL.RIGI_REF_CLASS = "SB";
                                        rIGID_TBL.RIGI_REF_CONN = "SB";
                                    }
                                } else {//Valve
                                    rIGID_TBL.RIGI_REF_TAG = "VLV";
                                    if (r.RIGI_REF_CLASS == "na") {
                                        rIGID_TBL.RIGI_REF_CLASS = "VVFL";
                                        rIGID_TBL.RIGI_REF_CONN = "F";
                                    }
                                }
                            }
                        }
                    }
                }
               
            }
            // Each rated flange passes its rating to the first other rigid element at its
            // reference node, overwriting any rating there. When that node belongs to a restraint
            // pair, the partner node is used instead. The filter is evaluated lazily, so a flange
            // rated earlier in this loop is also visited if it comes later in the list.
            foreach (CII_RIGID_TBL r1 in cII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_RATI > 0)) {
                int fNode = r1.RIGI_REF_NODE;
                if (cII_REST_TBLsF.Contains(fNode)) {
                    var cII_REST = cII_REST_TBLs.Where(r => r.REST_NODE == fNode || r.REST_CNODE == fNode).First();
                    if (cII_REST.REST_NODE == fNode) fNode = cII_REST.REST_CNODE;
                    else fNode = cII_REST.REST_NODE;
                }
                var r2 = cII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_RBAUX != r1.RIGI_ID &&
                (r.EL_FROM == fNode || r.EL_TO == fNode)).FirstOrDefault();
                if (r2 != null) {
                    cII_RIGID_TBLs.Where(r => r.RIGI_ID == r2.EL_RBAUX).First().RIGI_REF_RATI =
                        r1.RIGI_REF_RATI;
                }
            }
            var query3 = from r1 in cII_RIGID_TBLs
                     where r1.RIGI_REF_CLASS == "VVFL" && r1.RIGI_REF_RATI > 0
                     join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                     select new { RIGI_ID = r1.RIGI_ID, RIGI_REF_RATI = r1.RIGI_REF_RATI, EL_FROM = r2.EL_FROM, EL_TO = r2.EL_TO };
            // VVFL valves with a rating pass it out through both element ends, with the same
            // restraint hop, but only to neighbouring rigids whose rating is still 0.
            foreach (var r4_1 in query3) {
                int fNode = r4_1.EL_FROM;
                if (cII_REST_TBLsF.Contains(fNode)) {
                    var cII_REST = cII_REST_TBLs.Where(r => r.REST_NODE == fNode || r.REST_CNODE == fNode).First();
                    if (cII_REST.REST_NODE == fNode) fNode = cII_REST.REST_CNODE;
                    else fNode = cII_REST.REST_NODE;
                }
                var r4_2 = cII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_RBAUX != r4_1.RIGI_ID &&
                (r.EL_FROM == fNode || r.EL_TO == fNode)).FirstOrDefault();
                if (r4_2 != null) {
                    var rIGID_2 = cII_RIGID_TBLs.Where(r => r.RIGI_ID == r4_2.EL_RBAUX && r.RIGI_REF_RATI == 0).FirstOrDefault();
                    if (rIGID_2 != null) rIGID_2.RIGI_REF_RATI = r4_1.RIGI_REF_RATI;
                }

                fNode = r4_1.EL_TO;
                if (cII_REST_TBLsF.Contains(fNode)) {
                    var cII_REST = cII_REST_TBLs.Where(r => r.REST_NODE == fNode || r.REST_CNODE == fNode).First();
                    if (cII_REST.REST_NODE == fNode) fNode = cII_REST.REST_CNODE;
                    else fNode = cII_REST.REST_NODE;
                }
                var r4_3 = cII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_RBAUX != r4_1.RIGI_ID &&
                (r.EL_FROM == fNode || r.EL_TO == fNode)).FirstOrDefault();
                if (r4_3 != null) {
                    var rIGID_3 = cII_RIGID_TBLs.Where(r => r.RIGI_ID == r4_3.EL_RBAUX && r.RIGI_REF_RATI == 0).FirstOrDefault();
                    if (rIGID_3 != null) rIGID_3.RIGI_REF_RATI = r4_1.RIGI_REF_RATI;
                }
            }

            // Pairs every rated rigid with every unrated rigid of equal RIGI_REF_PSIZE. The
            // unrated side is fixed when the join starts, so when several rated rigids share a
            // size, the one reached last in list order decides. Rigids with a null size match
            // nothing, because Join skips null keys.
            var query4 = from r1 in cII_RIGID_TBLs
                     where r1.RIGI_REF_RATI > 0
                     join r2 in cII_RIGID_TBLs.Where(r => r.RIGI_REF_RATI == 0)
                     on r1.RIGI_REF_PSIZE equals r2.RIGI_REF_PSIZE
                     select new { RIGI_REF_RATI = r1.RIGI_REF_RATI, RIGI_ID = r2.RIGI_ID };

            foreach (var r5_1 in query4) {
                cII_RIGID_TBLs.Where(r => r.RIGI_ID == r5_1.RIGI_ID).First().RIGI_REF_RATI = r5_1.RIGI_REF_RATI;
            }

            // Valves with a class such as VTBW switch to the flanged form when an end of their
            // element equals some rigid's RIGI_REF_NODE. The first two letters are kept and FL is
            // added, so VTBW becomes VTFL, and the connection becomes F. The left joins with the
            // null check match on either end, and ToList collects every match before any class
            // changes.
            var r6 = from r1 in cII_RIGID_TBLs
                     where r1.RIGI_REF_CLASS.StartsWith("V") && r1.RIGI_REF_CLASS.EndsWith("BW")
                     join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                     join r3 in cII_RIGID_TBLs on r2.EL_FROM equals r3.RIGI_REF_NODE into r3D
                     from r3 in r3D.DefaultIfEmpty()
                     join r4 in cII_RIGID_TBLs on r2.EL_TO equals r4.RIGI_REF_NODE into r4D
                     from r4 in r4D.DefaultIfEmpty()
                     where r3 != null || r4 != null
                     select new { rIGID_TBL = r1 };

            foreach (var r6_1 in r6.ToList()) {
                r6_1.rIGID_TBL.RIGI_REF_CLASS = r6_1.rIGID_TBL.RIGI_REF_CLASS.Left(2) + "FL";
                r6_1.rIGID_TBL.RIGI_REF_CONN = "F";
            }

            // Rebuilds fFaceNodes from several sources: ends of non-FLG rigids with connection F,
            // then flange reference nodes. Next come the partners of those nodes in type-1
            // restraint pairs, in both directions, and last duplicates are removed.
            var r7 = from r1 in cII_RIGID_TBLs
                     where r1.RIGI_REF_TAG != "FLG" && r1.RIGI_REF_CONN == "F"
                     join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                     select new { EL_FROM = r2.EL_FROM, EL_TO = r2.EL_TO };

            foreach (var r7_1 in r7.ToList()) {
                adoc.fFaceNodes.Add(r7_1.EL_FROM);
                adoc.fFaceNodes.Add(r7_1.EL_TO);
            }
            adoc.fFaceNodes.AddRange(
                 cII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG"
                && r.RIGI_REF_NODE > 0
                ).Select(r => r.RIGI_REF_NODE));

            adoc.fFaceNodes.AddRange(
                cII_REST_TBLs.Where(r => r.REST_CNODE > 0 && r.REST_TYPE == 1 &&
                adoc.fFaceNodes.Contains(r.REST_NODE)).Select(r => r.REST_CNODE));

            adoc.fFaceNodes.AddRange(
                cII_REST_TBLs.Where(r => r.REST_CNODE > 0 && r.REST_TYPE == 1 &&
                adoc.fFaceNodes.Contains(r.REST_CNODE)).Select(r => r.REST_NODE));

            adoc.fFaceNodes = adoc.fFaceNodes.Distinct().ToList();

            // Flanges still without a reference node take the end opposite an ff1 node, else an
            // end in fFaceNodes; e.g. element 30→40 with 30 in ff1 gives node 40. If neither
            // applies, the node stays 0.
            var query5 = from r1 in cII_RIGID_TBLs
                         where r1.RIGI_REF_TAG == "FLG" && r1.RIGI_REF_NODE == 0
                         join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                         select new { rIGID_TBL = r1, EL_FROM = r2.EL_FROM, EL_TO = r2.EL_TO };

            // ToList collects the flanges first, because setting RIGI_REF_NODE changes the query's
            // own filter.
            foreach (var r in query5.ToList()) {
                if (ff1.Contains(r.EL_FROM)) {
                    r.rIGID_TBL.RIGI_REF_NODE = r.EL_TO;
                } else if (ff1.Contains(r.EL_TO)) {
                    r.rIGID_TBL.RIGI_REF_NODE = r.EL_FROM;
                } else if (adoc.fFaceNodes.Contains(r.EL_FROM)) {
                    r.rIGID_TBL.RIGI_REF_NODE = r.EL_FROM;
                } else if (adoc.fFaceNodes.Contains(r.EL_TO)) {
                    r.rIGID_TBL.RIGI_REF_NODE = r.EL_TO;
                }
            }
        }

        /// <summary>
        /// Returns true when any element with EL_RBAUX above zero starts or ends at nODE; no other
        /// property of the element is checked.
        /// </summary>
        public static bool IsFlangedEJ(List<CII_EL_TBL> pCF_EL_TBLs, int nODE) {
            if (pCF_EL_TBLs.Where(r => r.EL_RBAUX > 0 &&
        (r.EL_FROM == nODE || r.EL_TO == nODE)).Count() > 0) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Copies each linked element's EL_REF_AVAIL onto the rigid when the two differ. ToList
        /// fixes the pairs before any change, since the filter reads the value being set. A rigid
        /// linked to several elements with different values ends with the last pair's value.
        /// </summary>
        public static void UpdateAvailability(List<CII_RIGID_TBL> cII_RIGID_TBLs,
            List<CII_EL_TBL> cII_EL_TBLs) {
            var query = from r1 in cII_RIGID_TBLs
                     join r2 in cII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                     where r1.RIGI_REF_AVAIL != r2.EL_REF_AVAIL
                     select new { RIGID_TBL = r1, EL_REF_AVAIL = r2.EL_REF_AVAIL };

            foreach (var r in query.ToList()) {
                r.RIGID_TBL.RIGI_REF_AVAIL = r.EL_REF_AVAIL;
            }
        }

        /// <summary>
        /// Returns the weight unit used by the most rigids. GroupBy keeps first-appearance order
        /// and the descending sort is stable, so a tie goes to the unit seen first. For example,
        /// KGS, LBS gives KGS, and KGS, LBS, LBS gives LBS. With no rigids, ENGLISH, ENGLISH-C and
        /// MIXED-1 give LBS, and anything else, null included, gives KGS.
        /// </summary>
        public static string Get_RIGI_UNIT_WEIGHT(List<CII_RIGID_TBL> cII_RIGID_TBLs, string uNITS_CII) {
            if (cII_RIGID_TBLs.Count() > 0) {
                var query = from r in cII_RIGID_TBLs
                        group r by r.RIGI_UNIT_WEIGHT into gr
                        orderby gr.Count() descending
                        select gr;

                return query.First().Key;
            } else {
                switch (uNITS_CII) {
                    case "ENGLISH":
                    case "ENGLISH-C":
                    case "MIXED-1":
                        return "LBS";
                    default: return "KGS";
                }
            }
        }

        #endregion
    }
}

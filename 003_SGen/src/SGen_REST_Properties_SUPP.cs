/*
 * Maps each support row in REF_REST_TBLs to a restraint type code, friction, gap and optional
 * dummy size, length and class, then reconciles the job's saved user overrides against that
 * result. Apply_Support_Mapping_Table first resets every non-bend row to a default vertical rest.
 * It then loads the project rules and the user table and runs the rules in RULE_ID order over tag
 * lists filtered by rule text, reading dummy size and length from the tag or the rule. The mapped
 * rows pass through the special-support split methods, get their type backed up, have multi-size
 * dummy tags suffixed, and have tags with a lone dummy row reset. When a user connection is open,
 * USER_REST_TBL rows that repeat the mapping are cleared or deleted and written back. Finally the
 * grid is rebuilt and any tag whose rule could not be followed is listed in one warning.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data;

using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen
{
    partial class SGen
    {
        /// <summary>
        /// dUM_UNIT_L is the dummy-length unit text. It is appended to each written REST_D_LEN,
        /// compared with "MM" for the length adjustment, and passed on to the special-split and
        /// grid methods. The method works on the shared REF_REST_TBLs, PRJ_REST_MAPP_TBLs and
        /// PRJ_USER_REST_TBLs lists and the config_SGen job number, and reads EL_PRITERO.IsZUp to
        /// choose between codes 15 and 14.
        /// </summary>
        public void Apply_Support_Mapping_Table(string dUM_UNIT_L)
        {

            int i, j;
            // dTMP1 carries the friction and dTMP2 the gap for the current tag. Both start at 0
            // and are only reassigned by the cases that set them, so a type code with no case
            // reuses the pair left by the previous tag.
            double dTMP1 = 0, dTMP2 = 0;
            double dMU_Default, dMU_Default_SPL, dMU_Default_GUIDE, dMU_Default_LIM, dGAP_Default_Guide, dGAP_Default_LIM;
            string sCII, sTMP, sTMP1 = "", sPSIZE = "", sPSIZE_DUM = "", sLength = "";
            int lREST_TYPE = 0;
            int lDUM_BYUSER;
            string sREST_TAG = "";

            int iAll, iDumSize, iDumLen_Opt, iDumClass_Opt;
            int iDumSize_Pos = 0, iDumLen_Pos = 0, iDumClass = 0;
            string sDumSize = "", sDumLen = "", sRunVSDum = "";

            bool bOK;

            string[] sTMPs;
            // dicNotFollowed holds one message per tag whose rule could not be applied. Keys are
            // tags, so a later attempt for the same tag replaces the earlier entry, and all
            // entries are shown together in a single warning at the end.
            Dictionary<string, string> dicNotFollowed = new Dictionary<string, string>();
            // special_Supports is filled only after the user table is loaded, and it is matched
            // against REST_TAG by exact text.
            List<string> special_Supports;

            // The defaults are parsed from config_SGen text once per call. They are used both for
            // the initial reset and as fallbacks when friction and gap are chosen per type.
            dMU_Default = StringExtensions.ToDouble(config_SGen.DEFAULT_MU);
            dMU_Default_SPL = StringExtensions.ToDouble(config_SGen.DEFAULT_MU_SPL);
            dMU_Default_GUIDE = StringExtensions.ToDouble(config_SGen.DEFAULT_MU_GUIDE);
            dMU_Default_LIM = StringExtensions.ToDouble(config_SGen.DEFAULT_MU_LIM);
            dGAP_Default_Guide = StringExtensions.ToDouble(config_SGen.DEFAULT_GAP_GUIDE);
            dGAP_Default_LIM = StringExtensions.ToDouble(config_SGen.DEFAULT_GAP_LIM);
            sCII = config_SGen.UNITS_CII;

            //'// REF_REST_TBL based on lines (JOBNO & ISO_NAME)
            this.REF_REST_TBLs.RemoveAll(p => p.REST_TAG == null);
            //'// Apply Mapping Rule            
            foreach (var REF_REST_TBLsF in REF_REST_TBLs.Where(p => p.REST_TAG != null && p.REST_TAG.Contains(":PART-1")))
            {
                // Drops the ':PART-1' marker from the tag, so the rule text filters and the later
                // grouping by tag see the plain tag.
                REF_REST_TBLsF.REST_TAG = REF_REST_TBLsF.REST_TAG.Replace(":PART-1", "");
            }

            // Every row whose tag does not contain ':BEND' goes back to a default vertical rest
            // with default friction, zero gap and no dummy, so each call starts from the same
            // state. Bend rows keep whatever they had.
            foreach (var REF_REST_TBLsF in REF_REST_TBLs.Where(p => p.REST_TAG != null && p.REST_TAG.IndexOf(":BEND") == -1))
            {
                //'COL 0. ID : REST_TYPE
                REF_REST_TBLsF.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); //'+Z:15, +Y:14
                REF_REST_TBLsF.REST_MU = dMU_Default;
                REF_REST_TBLsF.REST_GAP = 0;

                REF_REST_TBLsF.REST_D_BYUSER = 0;
                REF_REST_TBLsF.REST_D_PSIZE = null;
                REF_REST_TBLsF.REST_D_LEN = null;
                REF_REST_TBLsF.REST_D_CLA = 0;
                // A REST_MAPRULE_ID of -1 marks a row that no rule has matched. A matching rule
                // later stores its RULE_ID here.
                REF_REST_TBLsF.REST_MAPRULE_ID = -1;

                if (!string.IsNullOrEmpty(REF_REST_TBLsF.REST_TAG))
                {
                    // Keeps only the text before '@'. Tags spread over several run sizes get an
                    // '@' size suffix further down, so stripping it here lets the rule filters see
                    // the plain tag again on the next call. For example, T1 with an '@' suffix
                    // becomes T1.
                    sTMPs = REF_REST_TBLsF.REST_TAG.Split2("@");
                    if (sTMPs.Count() > 0) REF_REST_TBLsF.REST_TAG = sTMPs[0];
                }
            }

            // Loads the project rules only when no non-"GARNEMEX" rule is in memory yet. A rule set
            // already loaded is reused as it is.
            if (PRJ_REST_MAPP_TBLs.Where(p => !p.RULE_RUN_VS_DUMMY.StartsWith("GARNEMEX")).Count() == 0) Support_Mapping_Table_Project_Retrieve(config_SGen.JOBNO);

            // Called on every run, unlike the guarded project-rule load above, and before
            // special_Supports is read from PRJ_USER_REST_TBLs.
            Support_User_Table_Project_Retrieve(config_SGen.JOBNO);
            // Tags that the user table marks as special supports are kept out of rule matching, so no
            // rule changes them.
            special_Supports = PRJ_USER_REST_TBLs.Where(p => p.REST_ISSPECIAL).Select(p => p.REST_TAG).ToList();
            // Rules run in ascending RULE_ID order, and each one overwrites the rows it matches.
            // So when several rules match a tag, the highest RULE_ID wins. Rules whose
            // run-vs-dummy text starts with "GARNEMEX" are left out here, as in the load check above.
            foreach (var mapConfig in PRJ_REST_MAPP_TBLs.Where(p => !p.RULE_RUN_VS_DUMMY.StartsWith("GARNEMEX")).OrderBy(or => or.RULE_ID))
            {
                lREST_TYPE = 0; //'Support Type

                // i keeps the rule's RULE_ID, which is stored in REST_MAPRULE_ID of every row this
                // rule writes.
                i = mapConfig.RULE_ID;
                sTMP = mapConfig.RULE_TYPE;
                iDumSize = StringExtensions.ToInt32(mapConfig.RULE_D_SIZE_OPT); //'0:GIVEN, 1:FROM TAG, 2:RUN SIZE IN TAG, 3:RUN SIZE FROM TABLE
                iDumLen_Opt = StringExtensions.ToInt32(mapConfig.RULE_D_LEN_OPT); //'0:GIVEN[%], 1:RUN - SCH.XX
                // Dummy options are parsed only for size options 0 to 3. Any other size option
                // sets the -1 sentinels, and every tag the rule matches then gets no dummy. Values
                // a branch does not assign keep what an earlier rule left, for example sDumSize
                // under options 1 to 3 or sDumLen under length option 0.
                if (iDumSize == 0 || iDumSize == 1 || iDumSize == 2 || iDumSize == 3)
                {
                    if (iDumSize == 0)
                    {
                        // Option 0 uses the rule's size text as it stands. PSize normalises it
                        // later, per tag.
                        sDumSize = mapConfig.RULE_D_SIZE_COMP;
                    }
                    else if (iDumSize == 1 || iDumSize == 2)
                    {
                        // Options 1 and 2 use only the first character of RULE_D_SIZE_COMP, as a
                        // 1-based position among the tag's '-' parts, so '3' means the third part.
                        // Convert.ToInt32 throws a FormatException if that character is not a
                        // digit.
                        iDumSize_Pos = Convert.ToInt32(StringExtensions.Left(mapConfig.RULE_D_SIZE_COMP, 1));
                    }
                    if (iDumLen_Opt == 0)
                    {
                        // Length option 0 likewise reads a 1-based '-' part position from the
                        // first character of RULE_D_LEN_COMP.
                        iDumLen_Pos = Convert.ToInt32(StringExtensions.Left(mapConfig.RULE_D_LEN_COMP, 1));
                    }
                    else
                    {
                        // Any other length option keeps the whole RULE_D_LEN_COMP text. It later
                        // serves as the separator after which the length is read.
                        sDumLen = mapConfig.RULE_D_LEN_COMP;
                    }
                    // sRunVSDum holds comma-separated 'run:dummy' entries. Size options 2 and 3
                    // look up the dummy size in it.
                    iDumClass_Opt = StringExtensions.ToInt32(mapConfig.RULE_D_CLASSOPT);
                    sRunVSDum = mapConfig.RULE_RUN_VS_DUMMY;
                }
                else
                {
                    iDumSize_Pos = -1;
                    sDumSize = "-1";
                    iDumLen_Opt = -1;
                    iDumLen_Pos = -1;
                    sDumLen = "";
                    iDumClass_Opt = -1;
                }
                iAll = 0; //'1:BASE, 2:HORI/DUM, 3:HORI/2DUM
                // Translates the rule's type text into the numeric REST_TYPE code and, for base
                // and dummy styles, the arrangement iAll, which later becomes REST_D_BYUSER. The
                // base and dummy styles, '+Y' and the default case give 15 when IsZUp and 14
                // otherwise, while '+Z' always gives 15.
                switch (sTMP)
                {
                    case "(GARNEMEX) HOLD-DOWN(LIM)": lREST_TYPE = 93; break;
                    case "(GARNEMEX) BASE SUPPORT": lREST_TYPE = 114; iAll = 1; break;
                    case "(GARNEMEX) HORIZONTAL DUMMY": lREST_TYPE = 114; iAll = 2; break;
                    case "(GARNEMEX) HORIZONTAL TWO DUMMIES": lREST_TYPE = 114; iAll = 3; break;
                    case "(GARNEMEX) GUB": lREST_TYPE = -908; break;
                    case "(GARNEMEX) GUIDE W/ RESTING FOR RISER": lREST_TYPE = -814; break;
                    case "(GARNEMEX) LIM W/ S.PAD FOR LIM": lREST_TYPE = -909; break;
                    case "BASE SUPPORT": lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); iAll = 1; break;
                    case "HORIZONTAL DUMMY": lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); iAll = 2; break;
                    case "HORIZONTAL TWO DUMMIES": lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); iAll = 3; break;
                    // GUIDE becomes 108 when the rule includes a sliding pad. The friction step
                    // below then takes RULE_MUFORSPAD instead of the guide default.
                    case "GUIDE": lREST_TYPE = 8; if (mapConfig.RULE_ISINCLUDESPAD) lREST_TYPE = 108; break;
                    case "U-BOLT/HOLD-DOWN(GUIDE)": lREST_TYPE = -8; break;
                    case "U-BOLT(GUIDE & LIM)":
                    case "U-BOLT/HOLD-DOWN(GUIDE & LIM)": lREST_TYPE = -9; break;
                    case "3-WAY(GUIDE & LIM)": lREST_TYPE = -3; break;
                    case "3-WAY(X & Z)": lREST_TYPE = -2; break;
                    case "LIM": lREST_TYPE = 9; break;
                    case "X": lREST_TYPE = 2; break;
                    case "Y": lREST_TYPE = 3; break;
                    case "Z": lREST_TYPE = 4; break;
                    case "SLIDING PAD":
                    case "SLIDING PAD + SHOE": lREST_TYPE = -1; break;
                    case "SLIDING PAD FOR GUIDE": lREST_TYPE = -108; break;
                    case "SLIDING PAD FOR LIM": lREST_TYPE = -109; break;
                    case "SPRING HANGER": lREST_TYPE = -1000; break;
                    case "FULL ANCHOR": lREST_TYPE = 1; break;
                    case "NOT VALID": lREST_TYPE = -10; break;
                    case "PICK-UP FOR OTHER": lREST_TYPE = -100; break;
                    case "(HW) BASE SUPPORT & F.ANCHOR": lREST_TYPE = 214; iAll = 1; break;
                    case "(HW) BASE SUPPORT & D.STOP": lREST_TYPE = 314; iAll = 1; break;
                    case "(HW) BASE SUPPORT & GUIDE": lREST_TYPE = 414; iAll = 1; break;
                    case "(HW) BASE SUPPORT & EWNS STOP": lREST_TYPE = 514; iAll = 1; break;
                    case "(HW) HORIZONTAL DUMMY & GUIDE": lREST_TYPE = 814; iAll = 2; break;
                    case "(HW) HORIZONTAL TWO DUMMIES & GUIDE": lREST_TYPE = 814; iAll = 3; break;
                    case "(HW) HORIZONTAL DUMMY & D.STOP": lREST_TYPE = 914; iAll = 2; break;
                    case "(HW) HORIZONTAL TWO DUMMIES & D.STOP": lREST_TYPE = 914; iAll = 3; break;
                    case "(HW) HORIZONTAL DUMMY & 3-WAY": lREST_TYPE = 714; iAll = 2; break;
                    case "(HW) HORIZONTAL TWO DUMMIES & 3-WAY": lREST_TYPE = 714; iAll = 3; break;
                    case "(HW) HORIZONTAL DUMMY & U-BOLT/G": lREST_TYPE = 1114; iAll = 2; break;
                    case "(HW) HORIZONTAL DUMMY & U-BOLT/A": lREST_TYPE = 1014; iAll = 2; break;
                    case "(HW) HORIZONTAL TWO DUMMIES & U-BOLT/A": lREST_TYPE = 1014; iAll = 3; break;
                    case "(HTE) BASE SUPPORT & EWNS STOP": lREST_TYPE = 1314; iAll = 0; break;
                    case "(HTE) GUIDE & SLIDING PAD": lREST_TYPE = 1308; iAll = 0; break;
                    case "(HTE) TRUNNION HOLD-DOWN GUIDE (-ABCD)": lREST_TYPE = 1309; iAll = 0; break;
                    case "(SGC) BASE SUPPORT": lREST_TYPE = 1414; iAll = 1; break;
                    case "(SGC) BASE SUPPORT & F.ANCHOR": lREST_TYPE = 1514; iAll = 1; break;
                    case "(SGC) BASE SUPPORT & EWNS STOP": lREST_TYPE = 1614; iAll = 1; break;
                    case "(SGC) GUIDE W/ RESTING FOR RISER": lREST_TYPE = -914; break;
                    case "RESTING(+Y) FOR RISER":
                    case "RESTING(+Z) FOR RISER": lREST_TYPE = -114; iAll = 0; break;
                    case "XSNB": lREST_TYPE = 10; iAll = 0; break; //'Two-Directional - +Z +X
                    case "YSNB": lREST_TYPE = 11; iAll = 0; break; //'Two-Directional - +Z +Y
                    case "ZSNB": lREST_TYPE = 12; iAll = 0; break;
                    case "+X": lREST_TYPE = 13; iAll = 0; break;
                    case "+Y": lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); iAll = 0; break;
                    case "+Z": lREST_TYPE = 15; iAll = 0; break;
                    case "-X": lREST_TYPE = 16; iAll = 0; break;
                    case "-Y": lREST_TYPE = 17; iAll = 0; break;
                    case "-Z": lREST_TYPE = 18; iAll = 0; break;
                    case "YROD": lREST_TYPE = 28; iAll = 0; break;
                    case "+XROD": lREST_TYPE = 30; iAll = 0; break;
                    case "+YROD": lREST_TYPE = 31; iAll = 0; break;
                    case "+ZROD": lREST_TYPE = 32; iAll = 0; break;
                    case "-XROD": lREST_TYPE = 33; iAll = 0; break;
                    case "-YROD": lREST_TYPE = 34; iAll = 0; break;
                    case "-ZROD": lREST_TYPE = 35; iAll = 0; break;
                    default: lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); break; //'LOADTR                    
                }

                if (lREST_TYPE != 0)
                {

                    // Candidate tags are rebuilt for each rule from all rows, minus the special
                    // supports, with duplicates removed. So a rule sees every tag, even one an
                    // earlier rule already wrote.
                    List<string> tAGs = REF_REST_TBLs.Where(p => !special_Supports.Contains(p.REST_TAG)).Select(p => p.REST_TAG).Distinct().ToList();
                    string tmpStr;

                    tmpStr = mapConfig.RULE_1TEXT;
                    // RULE_1 code 0 keeps tags that contain RULE_1TEXT and code 1 keeps tags that
                    // do not. Any other code applies no filter, so the rule reaches every
                    // candidate tag. ToList runs each filter at once, so reusing tmpStr for the
                    // second text does not change the first result.
                    switch (StringExtensions.ToInt32(mapConfig.RULE_1))
                    {
                        case 0: tAGs = tAGs.Where(item => item.Contains(tmpStr)).ToList(); break;
                        case 1: tAGs = tAGs.Where(item => !item.Contains(tmpStr)).ToList(); break;
                        default: break;
                    }
                    // When RULE_AND is true, the second text condition narrows the list further.
                    // Codes 2 and 3 filter exactly as 0 and 1 do, and case-sensitively.
                    if (StringExtensions.ToBool(mapConfig.RULE_AND))
                    {
                        tmpStr = mapConfig.RULE_2TEXT;
                        switch (StringExtensions.ToInt32(mapConfig.RULE_2))
                        {
                            case 0: tAGs = tAGs.Where(item => item.Contains(tmpStr)).ToList(); break;
                            case 1: tAGs = tAGs.Where(item => !item.Contains(tmpStr)).ToList(); break;
                            case 2: tAGs = tAGs.Where(item => item.Contains(tmpStr)).ToList(); break;
                            case 3: tAGs = tAGs.Where(item => !item.Contains(tmpStr)).ToList(); break;
                            default: break;
                        }
                    }

                    // Works per distinct pair of tag and run size. A tag that sits at two run
                    // sizes is handled twice, and under size option 3 each size gets its own dummy
                    // mapping.
                    foreach (var r2_1 in REF_REST_TBLs.Where(p => tAGs.Contains(p.REST_TAG)).Select(p => new { p.REST_TAG, p.REST_R_PSIZE }).Distinct())
                    {
                        bOK = true;
                        sREST_TAG = r2_1.REST_TAG;
                        // Chooses the friction (dTMP1) and gap (dTMP2) from the type code. Codes
                        // with no case in either switch, such as 1, 15, 93 or -1000, keep the pair
                        // left by the previous tag or rule.
                        switch (lREST_TYPE)
                        {
                            case 108: //'and support mapping table apply another mu(for tack sheet) 
                                dTMP1 = mapConfig.RULE_MUFORSPAD;
                                dTMP2 = dGAP_Default_Guide;
                                break;
                            case 114: //'base support for spring hanger
                                // For 114, the friction comes from RULE_MUFORSPAD whenever the
                                // rule includes a pad, even when that value is 0, unlike the pad
                                // cases below.
                                if (mapConfig.RULE_ISINCLUDESPAD)
                                {
                                    dTMP1 = mapConfig.RULE_MUFORSPAD;
                                }
                                else
                                {
                                    dTMP1 = dMU_Default;
                                }
                                dTMP2 = 0;
                                break;
                            case 214: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 314: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 414: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 514: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 1414: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 1514: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            case 1614: dTMP1 = dMU_Default; dTMP2 = 0; break;
                            default:
                                switch (lREST_TYPE)
                                {
                                    case -9: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case -3: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case -2: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case -8: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case 2: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case 8: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    case -914: dTMP1 = dMU_Default_GUIDE; dTMP2 = dGAP_Default_Guide; break;
                                    // When IsZUp, Y (3) takes the guide friction and gap and Z (4)
                                    // takes the default friction with zero gap. Otherwise the two
                                    // swap.
                                    case 3:
                                        if (EL_PRITERO.IsZUp)
                                        {
                                            dTMP1 = dMU_Default_GUIDE;
                                            dTMP2 = dGAP_Default_Guide;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default;
                                            dTMP2 = 0;
                                        }
                                        break;
                                    case 4:
                                        if (EL_PRITERO.IsZUp)
                                        {
                                            dTMP1 = dMU_Default;
                                            dTMP2 = 0;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_GUIDE;
                                            dTMP2 = dGAP_Default_Guide;
                                        }
                                        break;
                                    case 9:
                                        dTMP1 = dMU_Default_LIM;
                                        dTMP2 = dGAP_Default_LIM;
                                        break;
                                    case -909:
                                        // For the pad-style codes -909, -908, -1, -108 and -109, a
                                        // RULE_MUFORSPAD of 0 counts as not set and falls back to
                                        // DEFAULT_MU_SPL. For example, 0.1 in the rule gives
                                        // friction 0.1, while 0 gives the configured pad default.
                                        if (mapConfig.RULE_MUFORSPAD != 0)
                                        {
                                            dTMP1 = mapConfig.RULE_MUFORSPAD;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_SPL;
                                        }
                                        dTMP2 = dGAP_Default_LIM;
                                        break;
                                    case -908:
                                        if (mapConfig.RULE_MUFORSPAD != 0)
                                        {
                                            dTMP1 = mapConfig.RULE_MUFORSPAD;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_SPL;
                                        }
                                        dTMP2 = dGAP_Default_Guide;
                                        break;
                                    case -814:
                                        dTMP1 = dMU_Default_GUIDE;
                                        dTMP2 = dGAP_Default_Guide;
                                        break;
                                    case -1:
                                        if (mapConfig.RULE_MUFORSPAD != 0)
                                        {
                                            dTMP1 = mapConfig.RULE_MUFORSPAD;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_SPL;
                                        }
                                        dTMP2 = 0;
                                        break;
                                    case -108:
                                        if (mapConfig.RULE_MUFORSPAD != 0)
                                        {
                                            dTMP1 = mapConfig.RULE_MUFORSPAD;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_SPL;
                                        }
                                        dTMP2 = 0;
                                        break;
                                    case -109:
                                        if (mapConfig.RULE_MUFORSPAD != 0)
                                        {
                                            dTMP1 = mapConfig.RULE_MUFORSPAD;
                                        }
                                        else
                                        {
                                            dTMP1 = dMU_Default_SPL;
                                        }
                                        dTMP2 = 0;
                                        break;
                                    case -114:
                                        dTMP1 = dMU_Default;
                                        dTMP2 = 0;
                                        break;
                                    case 14:
                                        dTMP1 = dMU_Default;
                                        dTMP2 = 0;
                                        break;
                                }
                                break;
                        }
                        // Clears any message that an earlier rule, or an earlier size pair of this
                        // tag, left behind. The warning then reflects only the latest attempt, and
                        // the checks below may add a new message.
                        if (dicNotFollowed.ContainsKey(sREST_TAG)) dicNotFollowed.Remove(sREST_TAG);

                        // sPSIZE_DUM goes to REST_D_PSIZE and sPSIZE to REST_D_PSIZE2. They are
                        // equal except under option 3, where REST_D_PSIZE holds the marker 'ASRUN'
                        // and REST_D_PSIZE2 holds the mapped dummy size.
                        if (iDumSize == 0 || iDumSize == 1 || iDumSize == 2 || iDumSize == 3)
                        {
                            if (iDumSize == 0)
                            {
                                //'(1) Given
                                sPSIZE_DUM = sDumSize.PSize();
                                sPSIZE = sPSIZE_DUM;
                                // The code treats '-1' from PSize as a size it could not read.
                                // That value is the failure mark in every size option.
                                if (sPSIZE_DUM == "-1")
                                {
                                    bOK = false;
                                    dicNotFollowed.Add(sREST_TAG, " (Dummy size is NOT correct format)");
                                }
                            }
                            else if (iDumSize == 1) //'(2) From Tag
                            {
                                // Option 1 reads the dummy size from the tag part at the chosen
                                // position. With position 3 and a tag of parts A-B-C-D, the text C
                                // is passed to PSize.
                                sTMPs = sREST_TAG.Split2('-');
                                if (sTMPs.Length - 1 >= iDumSize_Pos - 1)
                                {
                                    sDumSize = sTMPs[iDumSize_Pos - 1];
                                    sPSIZE_DUM = sDumSize.PSize();
                                    sPSIZE = sPSIZE_DUM;
                                    if (sPSIZE_DUM == "-1")
                                    {
                                        bOK = false;
                                        dicNotFollowed.Add(sREST_TAG, " (Dummy size missing in tag)");
                                    }
                                }
                                else
                                {
                                    // Unlike option 2, a tag too short for the position adds no
                                    // warning entry here, so it silently gets no dummy.
                                    bOK = false;
                                }
                            }
                            //'(3) Run Pipe Size Given In Tag
                            else if (iDumSize == 2)
                            {
                                sTMPs = sREST_TAG.Split2('-');
                                if (sTMPs.Length - 1 >= iDumSize_Pos - 1)
                                {
                                    // Option 2 reads the run size from the tag part, normalises it
                                    // with PSize, and then looks it up in the run-vs-dummy list.
                                    sTMP = sTMPs[iDumSize_Pos - 1].PSize();
                                    sTMPs = sRunVSDum.Split2(',');
                                    sPSIZE = "-1";
                                    // Scans the entries for one where InStr finds the run size
                                    // plus ':' at position 1, and takes the trimmed text after ':'
                                    // as the dummy size. The first match wins. A two-character
                                    // result gets a leading zero, so '50' becomes '050'.
                                    for (j = 0; j < sTMPs.Length; j++)
                                    {
                                        if (sTMPs[j].InStr(sTMP + ":") == 1)
                                        {
                                            sPSIZE = sTMPs[j].EXTAFTER(":").Trim();
                                            if (sPSIZE.Length == 2) sPSIZE = "0" + sPSIZE;
                                            break;
                                        }
                                    }
                                    sPSIZE_DUM = sPSIZE;
                                    sPSIZE = sPSIZE_DUM;
                                    // If no entry matches, sPSIZE stays '-1'. The tag then fails,
                                    // and the warning names the run size through PSize_NPS.
                                    if (sPSIZE == "-1")
                                    {
                                        bOK = false;
                                        dicNotFollowed.Add(sREST_TAG, " (Run vs. dummy mapping missing for " + sTMP.PSize_NPS() + "\")");
                                    }
                                }
                                else
                                {
                                    bOK = false;
                                    dicNotFollowed.Add(sREST_TAG, " (Run pipe size missing in tag)");
                                }
                            }
                            else if (iDumSize == 3) //'(4) Run Pipe Size From SUP_MATERIAL_TBL
                            {
                                // Option 3 takes the run size from the row's REST_R_PSIZE instead
                                // of the tag, with the same list lookup. REST_R_PSIZE is compared
                                // as it stands, without PSize, so the list must use the same form.
                                sPSIZE_DUM = "ASRUN";
                                sTMP1 = r2_1.REST_R_PSIZE;

                                sTMPs = sRunVSDum.Split2(',');
                                sPSIZE = "-1";
                                for (j = 0; j < sTMPs.Length; j++)
                                {
                                    if (sTMPs[j].InStr(sTMP1 + ":") == 1)
                                    {
                                        sPSIZE = sTMPs[j].EXTAFTER(":").Trim();
                                        if (sPSIZE.Length == 2) sPSIZE = "0" + sPSIZE;
                                        break;
                                    }
                                }
                                if (sPSIZE == "-1")
                                {
                                    bOK = false;
                                    dicNotFollowed.Add(sREST_TAG, " (Run vs. dummy mapping missing for " + sTMP1.PSize_NPS() + "\")");
                                }
                            }
                            else
                            {
                                sTMP = sDumSize.PSize();
                                sPSIZE_DUM = sTMP;
                                sPSIZE = sPSIZE_DUM;
                                if (sPSIZE == "-1")
                                {
                                    bOK = false;
                                    if (!dicNotFollowed.ContainsKey(sREST_TAG))
                                    {
                                        dicNotFollowed.Add(sREST_TAG, " (Error in dummy size)");
                                    }
                                    else
                                    {
                                        dicNotFollowed[sREST_TAG] = " (Error in dummy size)";
                                    }
                                }
                            }
                            // The length is read only after the size succeeded. Otherwise the
                            // dummy fields are cleared below.
                            if (bOK)
                            {
                                //'Span
                                if (iDumLen_Opt == 0)
                                {
                                    //'(1) Given
                                    sTMPs = sREST_TAG.Split2('-');
                                    // Length option 0 takes the tag part at the chosen position
                                    // and keeps the text before the first '('. With position 4 and
                                    // tag A-B-C-600(X), the part 600(X) gives 600, provided
                                    // IsNumeric accepts it.
                                    if (sTMPs.Length - 1 >= iDumLen_Pos - 1)
                                    {
                                        if (sTMPs[iDumLen_Pos - 1].Split(new[] { '(' }).First().IsNumeric())
                                        {
                                            sLength = sTMPs[iDumLen_Pos - 1].Split(new[] { '(' }).First();
                                        }
                                        else
                                        {
                                            bOK = false;
                                            if (!dicNotFollowed.ContainsKey(sREST_TAG))
                                            {
                                                dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                            }
                                            else
                                            {
                                                dicNotFollowed[sREST_TAG] = " (Length missing in tag)";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bOK = false;
                                        if (!dicNotFollowed.ContainsKey(sREST_TAG))
                                        {
                                            dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                        }
                                        else
                                        {
                                            dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                        }
                                    }
                                }
                                else
                                {
                                    //'(2) Run Pipe Size - Sch.XX
                                    sTMPs = sREST_TAG.Split2(sDumLen);
                                    // Length option 1 splits the tag on the rule's separator text
                                    // and needs exactly two parts, so the separator must occur
                                    // once in the tag.
                                    if (sTMPs.Length - 1 == 1)
                                    {
                                        sLength = "0";
                                        // Tries the longest prefix first and shrinks it one
                                        // character at a time, keeping the first prefix IsNumeric
                                        // accepts. For '450(A)' the tries go 450(A), 450(, 450,
                                        // giving '450'. A result of 0 or less, which includes
                                        // having no numeric prefix at all, fails the tag.
                                        for (j = sTMPs[1].Length; j > 0; j--)
                                        {
                                            if (StringExtensions.Left(sTMPs[1], j).IsNumeric())
                                            {
                                                sLength = StringExtensions.Left(sTMPs[1], j);
                                                break;
                                            }
                                        }
                                        if (StringExtensions.ToDouble(sLength) <= 0)
                                        {
                                            bOK = false;
                                            if (!dicNotFollowed.ContainsKey(sREST_TAG))
                                            {
                                                dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                            }
                                            else
                                            {
                                                dicNotFollowed[sREST_TAG] = " (Length missing in tag)";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        bOK = false;
                                        if (!dicNotFollowed.ContainsKey(sREST_TAG))
                                        {
                                            dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                        }
                                        else
                                        {
                                            dicNotFollowed.Add(sREST_TAG, " (Length missing in tag)");
                                        }
                                    }
                                }
                                //'Class
                                if (iDumClass_Opt == 0 || iDumClass_Opt == 1)
                                {
                                    iDumClass = iDumClass_Opt;
                                }
                                else
                                {
                                    bOK = false;
                                }
                                // A failure in length or class clears the size, length and class,
                                // so the rows get no dummy. The type, friction and gap from this
                                // rule are still written.
                                if (!bOK)
                                {
                                    sPSIZE_DUM = null;
                                    sPSIZE = null;
                                    sLength = "0";
                                    iDumClass = 0;
                                }
                            }
                            else
                            {
                                sPSIZE_DUM = null;
                                sPSIZE = null;
                                sLength = "0";
                                iDumClass = 0;
                            }


                        }
                        else
                        {
                            sPSIZE_DUM = null;
                            sPSIZE = null;
                            sLength = "0";
                            iDumClass = 0;
                        }

                        // Writes to every row with this tag and run size, duplicates included, so
                        // all of them carry the same result. Later rules overwrite these values
                        // for any tags they also match.
                        foreach (var r3_1 in REF_REST_TBLs.Where(p => p.REST_R_PSIZE == r2_1.REST_R_PSIZE && p.REST_TAG == r2_1.REST_TAG))
                        {

                            r3_1.REST_TYPE = lREST_TYPE;
                            r3_1.REST_MU = dTMP1;
                            r3_1.REST_GAP = dTMP2;

                            // REST_D_PSIZE2 later decides REST_D_BYUSER: a null size means no
                            // dummy for every type other than 114.
                            r3_1.REST_D_PSIZE = sPSIZE_DUM;
                            r3_1.REST_D_PSIZE2 = sPSIZE;

                            //'Length Change For by Span or Lima                        
                                                    
                            if (StringExtensions.ToDouble(sLength) > 0)
                            {
                                // For one licensed company value, the one- and two-dummy styles
                                // shorten the length: by 200 when the unit is MM, and by 8
                                // otherwise. For example, 700 in MM gives '500 MM', and 30 in
                                // another unit gives 22 followed by that unit.
                                if (MyLicense.Company == Companies.IXRELIA_HI && (iAll == 2 || iAll == 3))
                                {
                                    if (dUM_UNIT_L == "MM")
                                        r3_1.REST_D_LEN = (StringExtensions.ToInt32(sLength) - 200).ToString() + " " + dUM_UNIT_L;
                                    else
                                        r3_1.REST_D_LEN = StringExtensions.ToDouble(sLength) - 8 + " " + dUM_UNIT_L;
                                }
                                else
                                    r3_1.REST_D_LEN = sLength.ToString() + " " + dUM_UNIT_L;
                            }
                            else
                            {
                                // Without a positive length, REST_D_LEN is '0' with no unit. Rows
                                // that no rule matched keep the null from the reset instead.
                                r3_1.REST_D_LEN = "0";
                            }
                            
                            r3_1.REST_D_CLA = iDumClass;
                            // Type 114 keeps its iAll arrangement even without a dummy size. Every
                            // other type records iAll only when a dummy size was resolved, and 0
                            // otherwise.
                            if (lREST_TYPE == 114)
                                r3_1.REST_D_BYUSER = iAll;
                            else if (sPSIZE == null)
                                r3_1.REST_D_BYUSER = 0;
                            else
                                r3_1.REST_D_BYUSER = iAll;
                            r3_1.REST_MAPRULE_ID = i;

                        }
                    }
                }
            }

            // The special-support splits run after all rules and before the backup, so
            // REST_TYPE_BACKUP records the types as these calls leave them.
            Support_Split_Tags_For_Special(dUM_UNIT_L);

            Support_Split_Tags_For_Special_Multi_Functions(dUM_UNIT_L, PRJ_USER_REST_TBLs);

            //'Backup            
            foreach (var r3_1 in REF_REST_TBLs)
            {
                // The backup is taken before the suffixing and the lone-dummy reset below. That
                // reset therefore changes REST_TYPE but not REST_TYPE_BACKUP.
                r3_1.REST_TYPE_BACKUP = r3_1.REST_TYPE;
            }

            // Picks rows that carry at least a base-and-dummy setting (REST_D_BYUSER 1 base
            // support, 2 one horizontal dummy, 3 two dummies, as SGenM.InCoOption_SUPPORT_M writes
            // it) and whose tag stands at more than one run size. The library keeps no backed-up
            // run size to compare with, so a tag spread over several sizes is what marks a size
            // change here.
            var tagsAtSeveralSizes = new HashSet<string>(REF_REST_TBLs.GroupBy(p => p.REST_TAG)
                .Where(g => g.Select(p => p.REST_R_PSIZE).Distinct().Count() > 1).Select(g => g.Key));
            // ToList fixes the selected rows before the loop renames tags, so the renaming cannot
            // change which rows are picked.
            var existDummyTwoRow = REF_REST_TBLs.Where(p => tagsAtSeveralSizes.Contains(p.REST_TAG) && p.REST_D_BYUSER >= 1).ToList();
            foreach (var r3_1 in existDummyTwoRow)
            {
                // Only tags without '@' get the suffix, which keeps it from being added twice.
                // Each row uses its own run size, so the dummy rows of one tag at different sizes
                // now carry different tags. For non-bend rows, the start of the next call removes
                // the suffix again.
                if (r3_1.REST_TAG.InStr("@") == 0)
                {
                    r3_1.REST_TAG = r3_1.REST_TAG + "@" + r3_1.REST_R_PSIZE.PSize_NPS() + "\"";
                }
            }

            // A tag goes back to a plain vertical rest with default friction and no dummy when it
            // sits on two or more rows and exactly one of its rows carries a dummy. Tags renamed
            // with the suffix above are grouped under their new names.
            var Query_RestDup = from t in REF_REST_TBLs
                                group t by t.REST_TAG into g
                                where g.Count() >= 2 && g.Count(p => p.REST_D_BYUSER >= 1) == 1
                                select new { Tag = g.Key, cnt = g.Count(),
                                    cntDum = g.Count(p => p.REST_D_BYUSER >= 1),
                                    REST_R_PSIZE = g.Min(p => p.REST_R_PSIZE) };
            // For each such tag every row is reset, the dummy row included. REST_MAPRULE_ID and
            // REST_TYPE_BACKUP keep the values from the mapping.
            foreach (var r3_1 in Query_RestDup)
            {
                foreach (var r3_2 in REF_REST_TBLs.Where(p => p.REST_TAG == r3_1.Tag))
                {
                    r3_2.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14); //'+Z:15, +Y:14
                    r3_2.REST_MU = dMU_Default;
                    r3_2.REST_GAP = 0;
                    r3_2.REST_D_PSIZE = null;
                    r3_2.REST_D_PSIZE2 = null;
                    r3_2.REST_D_LEN = null;
                    r3_2.REST_D_CLA = 0;
                    r3_2.REST_D_BYUSER = 0;
                }
            }

            // Reconciles the job's saved USER_REST_TBL rows with the mapped result when a user
            // database connection is open. Settings that match are cleared, rows with nothing left
            // are deleted, and the changes are written back.
            if (STD_REST_MAPP_TBLs.Where(p => p.RULE_RUN_VS_DUMMY.StartsWith("GARNEMEX")).Count() >= 0 && ConnDB_User != null)
            {
                var dt_SUPL1 = new DataTable();
                // OleDb binds '?' placeholders by position, so the parameter's name below does not
                // link it to the placeholder. A null job number is sent as an empty string.
                string sSQL = "Select * From USER_REST_TBL Where JOBNO = ? Order By REST_TAG";
                var adapter_SUPL = new OleDbDataAdapter();
                adapter_SUPL.SelectCommand = new OleDbCommand(sSQL, ConnDB_User);
                adapter_SUPL.SelectCommand.Parameters.AddWithValue("@JOBNO", config_SGen.JOBNO ?? "");
                // The command builder derives update and delete commands from this single-table
                // select. It needs the select to return a primary key or unique column.
                var builder = new OleDbCommandBuilder(adapter_SUPL);
                adapter_SUPL.Fill(dt_SUPL1);

                // Walks the rows from last to first. Delete only marks a filled row as deleted
                // rather than removing it, and walking backwards keeps the indexes valid either
                // way.
                for (int t = dt_SUPL1.Rows.Count - 1; t >= 0; t--)
                {
                    bool bSame = false;

                    sREST_TAG = dt_SUPL1.Rows[t]["REST_TAG"].ToString();
                    // Collects the mapped settings of rows with this exact tag, including any '@'
                    // suffix added above. When no row has the tag, the inner loop does not run and
                    // the user row is left untouched.
                    var query_Support_Type = from d in this.REF_REST_TBLs
                                             where d.REST_TAG == sREST_TAG
                                             select new
                                             {
                                                 d.REST_TYPE,
                                                 d.REST_MU,
                                                 d.REST_GAP,
                                                 d.REST_D_BYUSER,
                                                 d.REST_D_PSIZE,
                                                 d.REST_D_PSIZE2,
                                                 d.REST_D_LEN,
                                                 d.REST_D_CLA
                                             };
                    // Distinct compares the anonymous objects by value, so rows with identical
                    // settings are checked only once.
                    foreach (var r2_3 in query_Support_Type.Distinct())
                    {
                        // These locals start from the mapped values and are changed only for
                        // comparison. Nothing in this loop writes back to REF_REST_TBLs.
                        lREST_TYPE = r2_3.REST_TYPE;
                        dTMP1 = r2_3.REST_MU;
                        dTMP2 = r2_3.REST_GAP;
                        
                        lDUM_BYUSER = r2_3.REST_D_BYUSER;
                        bSame = true;
                        // Compares the user's type text with the mapped type and dummy
                        // arrangement. A difference sets bSame false and loads the user's values
                        // into the locals, while a match, or a text with no case, leaves bSame
                        // true. For example, a user 'GUIDE' on a row mapped to 8 with no dummy
                        // counts as a match.
                        switch (dt_SUPL1.Rows[t]["REST_TYPE_STR"].ToString())
                        {
                            case "+Y":
                                if (lREST_TYPE != 14 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "RESTING(+Y) FOR RISER":
                            case "RESTING(+Z) FOR RISER":
                                if (lREST_TYPE != -114 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -114;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "BASE SUPPORT":
                                if (lREST_TYPE != 14 || lDUM_BYUSER != 1)
                                {
                                    bSame = false;
                                    lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
                                    lDUM_BYUSER = 1;
                                }
                                break;
                            case "HORIZONTAL DUMMY":
                                if (lREST_TYPE != 14 || lDUM_BYUSER != 2)
                                {
                                    bSame = false;
                                    lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
                                    lDUM_BYUSER = 2;
                                }
                                break;
                            case "HORIZONTAL TWO DUMMIES":
                                if (lREST_TYPE != 14 || lDUM_BYUSER != 3)
                                {
                                    bSame = false;
                                    lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
                                    lDUM_BYUSER = 3;
                                }
                                break;
                            case "GUIDE":
                                if (lREST_TYPE != 8 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 8;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "U-BOLT/HOLD-DOWN(GUIDE)":
                                if (lREST_TYPE != -8 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -8;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "U-BOLT(GUIDE & LIM)":
                            case "U-BOLT/HOLD-DOWN(GUIDE & LIM)":
                                if (lREST_TYPE != -9 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -9;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "3-WAY(GUIDE & LIM)":
                                if (lREST_TYPE != -3 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -3;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "3-WAY(X & Z)":
                            case "3-WAY(X & Y)":
                                if (lREST_TYPE != -2 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -2;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "LIM":
                                if (lREST_TYPE != 9 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 9;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "X":
                                if (lREST_TYPE != 2 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 2;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "Y":
                                if (lREST_TYPE != 3 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 3;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "Z":
                                if (lREST_TYPE != 4 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 4;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "SLIDING PAD":
                                if (lREST_TYPE != -1 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -1;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "SLIDING PAD FOR GUIDE":
                                if (lREST_TYPE != -108 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -108;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "SLIDING PAD FOR LIM":
                                if (lREST_TYPE != -109 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -109;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "SPRING HANGER":
                                if (lREST_TYPE != -1000 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -1000;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "FULL ANCHOR":
                                if (lREST_TYPE != 1 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 1;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "NOT VALID":
                                if (lREST_TYPE != -10 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -10;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "PICK-UP FOR OTHER":
                                if (lREST_TYPE != -100 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = -100;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "XSNB":
                                if (lREST_TYPE != 10 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 10;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "YSNB":
                                if (lREST_TYPE != 11 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 11;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "ZSNB":
                                if (lREST_TYPE != 12 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 12;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "+X":
                                if (lREST_TYPE != 13 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 13;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "+Z":
                                if (lREST_TYPE != 15 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 15;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-X":
                                if (lREST_TYPE != 16 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 16;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-Y":
                                if (lREST_TYPE != 17 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 17;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-Z":
                                if (lREST_TYPE != 18 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 18;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "YROD":
                                if (lREST_TYPE != 28 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 28;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "+XROD":
                                if (lREST_TYPE != 30 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 30;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "+YROD":
                                if (lREST_TYPE != 31 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 31;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "+ZROD":
                                if (lREST_TYPE != 32 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 32;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-XROD":
                                if (lREST_TYPE != 33 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 33;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-YROD":
                                if (lREST_TYPE != 34 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 34;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                            case "-ZROD":
                                if (lREST_TYPE != 35 || lDUM_BYUSER != 0)
                                {
                                    bSame = false;
                                    lREST_TYPE = 35;
                                    lDUM_BYUSER = 0;
                                }
                                break;
                        }
                        if (bSame) //'(Excluded) Data Imported From Smart3D - EXCEPT SPLM 
                        {
                            dt_SUPL1.Rows[t]["REST_TYPE_STR"] = null;
                        }
                        // While the user row still has its own type, other than NOT VALID or
                        // PICK-UP FOR OTHER, its friction and gap are compared with the mapped
                        // ones. A numeric value that differs is kept and marks the row as
                        // different, while an equal, missing or non-numeric value is cleared. For
                        // example, with mapped friction 0.3, a user value of 0.3 is cleared and
                        // 0.1 is kept.
                        if (dt_SUPL1.Rows[t]["REST_TYPE_STR"] != DBNull.Value && dt_SUPL1.Rows[t]["REST_TYPE_STR"].ToString() != "NOT VALID" && dt_SUPL1.Rows[t]["REST_TYPE_STR"].ToString() != "PICK-UP FOR OTHER")
                        {
                            if (dt_SUPL1.Rows[t]["REST_MU"] != DBNull.Value && dt_SUPL1.Rows[t]["REST_MU"].ToString().IsNumeric() && dTMP1 != dt_SUPL1.Rows[t]["REST_MU"].ToString().ToDouble())
                            {
                                bSame = false; ;
                                dTMP1 = Convert.ToDouble(dt_SUPL1.Rows[t]["REST_MU"]);
                            }
                            else
                            {
                                dt_SUPL1.Rows[t]["REST_MU"] = DBNull.Value;
                            }
                            if (dt_SUPL1.Rows[t]["REST_GAP"] != DBNull.Value && dt_SUPL1.Rows[t]["REST_GAP"].ToString().IsNumeric() && dTMP2 != Convert.ToDouble(dt_SUPL1.Rows[t]["REST_GAP"]))
                            {
                                bSame = false;
                                dTMP2 = Convert.ToDouble(dt_SUPL1.Rows[t]["REST_GAP"]);
                            }
                            else
                            {
                                dt_SUPL1.Rows[t]["REST_GAP"] = DBNull.Value;
                            }
                        }
                        else if (dt_SUPL1.Rows[t]["REST_TYPE_STR"] != DBNull.Value && (dt_SUPL1.Rows[t]["REST_TYPE_STR"].ToString() == "NOT VALID" || dt_SUPL1.Rows[t]["REST_TYPE_STR"].ToString() == "PICK-UP FOR OTHER"))
                        {
                            dt_SUPL1.Rows[t]["REST_MU"] = DBNull.Value;
                            dt_SUPL1.Rows[t]["REST_GAP"] = DBNull.Value;
                        }
                        else if ((dt_SUPL1.Rows[t]["REST_TYPE_STR"] == DBNull.Value) && dt_SUPL1.Rows[t]["REST_MU"] != DBNull.Value && lREST_TYPE == 14 && bSame == true)
                        {
                            if (dTMP1 == StringExtensions.ToDouble(dt_SUPL1.Rows[t]["REST_MU"].ToString()))
                            {
                                dt_SUPL1.Rows[t]["REST_MU"] = DBNull.Value;
                            }
                            else
                            {
                                bSame = false;
                            }
                        }
                        // Dummy fields are compared only when the arrangement, whether mapped or
                        // taken from the user's type, is above 0.
                        if (lDUM_BYUSER > 0)
                        {
                            // sPSIZE and sDumSize are reused here to hold REST_D_PSIZE and
                            // REST_D_PSIZE2. They do not carry their meaning from the rule loop.
                            sPSIZE = r2_3.REST_D_PSIZE;
                            sDumSize = r2_3.REST_D_PSIZE2;
                            sDumLen = r2_3.REST_D_LEN;
                            iDumClass_Opt = r2_3.REST_D_CLA;
                            // The user's dummy size is normalised with PSize before it is compared
                            // with REST_D_PSIZE2. An equal or missing value is cleared.
                            if (dt_SUPL1.Rows[t]["REST_D_PSIZE"] != DBNull.Value && sDumSize != StringExtensions.PSize(dt_SUPL1.Rows[t]["REST_D_PSIZE"].ToString()))
                            {
                                bSame = false;
                                sDumSize = sPSIZE;
                            }
                            else
                            {
                                dt_SUPL1.Rows[t]["REST_D_PSIZE"] = DBNull.Value;
                            }
                            // A stored length is kept only when it differs from the mapped
                            // REST_D_LEN text and Val reads it as positive. The mapped text
                            // includes the unit, for example '500 MM', so the user text must match
                            // it exactly to count as equal.
                            if (dt_SUPL1.Rows[t]["REST_D_LENGTH"] != DBNull.Value && sDumLen != dt_SUPL1.Rows[t]["REST_D_LENGTH"].ToString() && StringExtensions.Val(dt_SUPL1.Rows[t]["REST_D_LENGTH"].ToString()) > 0)
                            {
                                bSame = false;
                                sDumLen = dt_SUPL1.Rows[t]["REST_D_LENGTH"].ToString();
                            }
                            else
                            {
                                dt_SUPL1.Rows[t]["REST_D_LENGTH"] = DBNull.Value;
                            }
                            // Class 0 matches only 'SAME AS RUN PIPE' and class 1 only '[DUM]',
                            // both case-insensitively through ToUpper. Any other stored text is
                            // kept as a difference.
                            if (iDumClass_Opt == 0)
                            {
                                if (dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] != DBNull.Value && dt_SUPL1.Rows[t]["REST_D_CLASSOPT"].ToString().ToUpper() != "SAME AS RUN PIPE")
                                {
                                    bSame = false;
                                    iDumClass_Opt = 1;
                                }
                                else
                                {
                                    dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] = DBNull.Value;
                                }
                            }
                            else if (iDumClass_Opt == 1)
                            {
                                if (dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] != DBNull.Value && dt_SUPL1.Rows[t]["REST_D_CLASSOPT"].ToString().ToUpper() != "[DUM]")
                                {
                                    bSame = false;
                                    iDumClass_Opt = 0;
                                }
                                else
                                {
                                    dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] = DBNull.Value;
                                }
                            }
                            // If the mapped dummy size is '-1' or the mapped length is empty,
                            // every override on the user row is cleared. The locals then fall back
                            // to the default rest with default friction, zero gap and no dummy.
                            if (sPSIZE == "-1" || sDumLen == "")
                            {
                                dt_SUPL1.Rows[t]["REST_TYPE_STR"] = DBNull.Value;
                                dt_SUPL1.Rows[t]["REST_MU"] = DBNull.Value;
                                dt_SUPL1.Rows[t]["REST_GAP"] = DBNull.Value;
                                dt_SUPL1.Rows[t]["REST_D_PSIZE"] = DBNull.Value;
                                dt_SUPL1.Rows[t]["REST_D_LENGTH"] = DBNull.Value;
                                dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] = DBNull.Value;

                                lDUM_BYUSER = 0;
                                lREST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
                                dTMP1 = dMU_Default;
                                dTMP2 = 0;
                            }
                        }
                        // A row that matches the mapping in every compared field is deleted.
                        if (bSame) //' Delete Same Line
                        {
                            dt_SUPL1.Rows[t].Delete();
                        }
                        else
                        {
                            // A row that differs is still deleted when all six override columns
                            // have been cleared. Only rows with at least one remaining override
                            // survive.
                            if (dt_SUPL1.Rows[t]["REST_TYPE_STR"] == DBNull.Value && dt_SUPL1.Rows[t]["REST_MU"] == DBNull.Value && dt_SUPL1.Rows[t]["REST_GAP"] == DBNull.Value && dt_SUPL1.Rows[t]["REST_D_PSIZE"] == DBNull.Value && dt_SUPL1.Rows[t]["REST_D_LENGTH"] == DBNull.Value && dt_SUPL1.Rows[t]["REST_D_CLASSOPT"] == DBNull.Value)
                            {
                                dt_SUPL1.Rows[t].Delete();
                            }
                        }
                    }
                }
                // Update sends rows marked deleted as deletes and edited rows as updates. The
                // command builder supplies the delete command it derived alongside the update
                // command set here.
                adapter_SUPL.UpdateCommand = builder.GetUpdateCommand();
                adapter_SUPL.Update(dt_SUPL1);
            }

            // The grid is rebuilt only after every change to REF_REST_TBLs and the user table has
            // been made.
            Grid_SGen.GrdSupp_List_Create();
            Grid_SGen.InCoOption_SUPPORT(dUM_UNIT_L, false);

            // A single warning lists each failed tag followed by the reason recorded for it, one
            // per line, after the grid is rebuilt.
            if (dicNotFollowed.Count > 0)
            {
                string htmlBOM = "Please recheck mapping rules or tags.\r\nFor following ones:";
                foreach (var gg in dicNotFollowed)
                {
                    htmlBOM += "\r\n" + gg.Key + gg.Value;
                }
                MessageBox.Show(htmlBOM, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
            }
        }
    }
}

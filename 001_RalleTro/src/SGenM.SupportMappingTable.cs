/*
 * Assigns a support type, friction, gap and dummy-pipe data to every row of the reference support
 * table by applying the support mapping rules to the rows' tags. The method first resets every
 * row. It then walks the rules in ascending RULE_ID order: each rule turns its rule-type text into
 * a type code, narrows the tags with one or two text tests, and derives dummy size, length and
 * class from each matching tag and run size. The results are written back to every row of that tag
 * except special user supports. After the rule loop it runs the special-split passes, backs up the
 * types, suffixes tags with the run size, resets lone tags that carry no dummy, and hands a fresh
 * grid list to the option step. Rows are changed in place, so a later rule that matches a tag
 * overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro
{
    namespace S_GenM
    {
        public partial class SGenM
        {
            public string[] Pipe_Props;
            public string[] Line_Conds;


            /// <summary>
            /// Entry point for the mapping pass. dUM_UNIT_L is appended after every nonzero dummy
            /// length, and the value "MM" also picks the integer branch of the length shortening.
            /// The method can be called again on the same table, because the first loop removes the
            /// "@" suffix that the end of this method adds.
            /// </summary>
            public void Apply_Support_Mapping_Table_M(string dUM_UNIT_L)
            {
                // These working values are declared once for the whole rule loop. Each rule and
                // each tag pair reassigns only the ones its branches reach, so a value not touched
                // in a branch keeps what it last held.
                int j = 0; int k = 0;
                int ruleId = 0;
                string sTag = "";
                int gID = 0;
                double rest_mu = 0;
                double rest_gap = 0;
                double rest_mu_default = 0;
                double rest_mu_spad = 0;
                double rest_mu_tie = 0;
                double rest_mu_lim = 0;
                double rest_gap_tie = 0;
                double rest_gap_lim = 0;
                string psize_comp = "";
                string length_comp = "";
                int clsid = 0;
                int size_opt = 0;
                string size_comp = "";
                int psize_comp_type = 0;
                int length_opt = 0;
                string length_text = "";
                int length_spec = 0;
                int class_opt = 0;
                string tagMarkingType = "";
                bool isData = false;
                // Number of dummies a rule type stands for: 1 for the base-support types, 2 for a
                // single horizontal dummy, 3 for two dummies, and 0 for every other type. It ends
                // up in REST_D_BYUSER and decides whether the length shortening applies.
                int dummyAssign = 0;
                // Comma-separated list of "key:value" entries from the rule. Size options 2 and 3
                // look up a pipe size as the key and take the text after the colon as the mapped
                // dummy size.
                string run_vs_dummy_map = "";
                string dummy_p_size = "";
                // Second dummy size written to REST_D_PSIZE2. For size options 0 to 2 it mirrors
                // psize_comp. For option 3 it holds the mapped size while psize_comp holds the
                // fixed text "ASRUN".
                string g_PSIZE_comp = "";
                string tag_marking_text = "";

                string[] arrVals;
                string[] arrTmp;


                // Every row of the reference table, including special supports, so the reset below
                // starts each run from the same state.
                IEnumerable<REF_REST_TBL> refRestTxNl = from id in REF_REST_TBLs select id;


                // Clears the mapping data of each row, so a tag that no rule matches ends up as a
                // plain vertical rest with no dummy.
                foreach (REF_REST_TBL rd in refRestTxNl)
                {
                    // 15 is the vertical rest code when Z is up and 14 otherwise. The rule-type
                    // switch uses the same choice for its base-support and default cases.
                    rd.REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                    rd.REST_MU = rest_mu_default;
                    rd.REST_GAP = 0;
                    rd.REST_D_BYUSER = 0;
                    rd.REST_D_PSIZE = null;
                    rd.REST_D_LEN = null;
                    rd.REST_D_CLA = 0;
                    // -1 marks a row that no rule has claimed; any rule that matches the tag
                    // overwrites it with its own RULE_ID.
                    rd.REST_MAPRULE_ID = -1;
                    // Keeps only the first piece Split2 returns for "@". That removes the "@size"
                    // suffix added near the end of an earlier run, so the text tests below see the
                    // bare tag.
                    if (!string.IsNullOrEmpty(rd.REST_TAG))
                    {
                        var arr2 = rd.REST_TAG.Split2("@");
                        rd.REST_TAG = arr2[0];
                    }
                }

                // Tags that the user table flags as special. Every write in this method filters
                // these out, so their rows keep the values set for them elsewhere.
                List<string> special_Supports = USER_REST_TBLs.Where(x => x.REST_ISSPECIAL).Select(x => x.REST_TAG).ToList();
                // Ascending RULE_ID order matters: when two rules match the same tag, the one with
                // the higher RULE_ID writes last and its values and id remain.
                foreach (REST_MAPP_TBL rm in REST_MAPP_TBLs.OrderBy(x => x.RULE_ID))
                {
                    // Reset per rule so the type code comes only from this rule's type text.
                    gID = 0;
                    ruleId = rm.RULE_ID;

                    tagMarkingType = rm.RULE_TYPE;
                    // Both options are read before the switch because the size branch also decides
                    // how the length option is read.
                    size_opt = rm.RULE_D_SIZE_OPT.ToInt32();
                    length_opt = rm.RULE_D_LEN_OPT.ToInt32();

                    // Options 0 to 3 read the rule's size, length and class settings. Any other
                    // size option stores the -1 sentinels, and later that rule's tags get no dummy
                    // size or length.
                    switch (size_opt)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                            // Option 0 keeps the size text itself. Options 1 and 2 take the first
                            // character of that text as a 1-based field number in the
                            // dash-separated tag, so "2" selects the second field. Option 3 reads
                            // the size from each row's run size instead.
                            if (size_opt == 0)
                                size_comp = rm.RULE_D_SIZE_COMP;
                            else if (size_opt == 1 || size_opt == 2)
                                psize_comp_type = Convert.ToInt32(rm.RULE_D_SIZE_COMP.Left(1));
                            // With length option 0 the first character of the length text is again
                            // a 1-based tag field number. Any other option keeps the whole text as
                            // a marker to split the tag on.
                            if (length_opt == 0)
                                length_spec = Convert.ToInt32((rm.RULE_D_LEN_COMP).Left(1));
                            else
                                length_text = rm.RULE_D_LEN_COMP;

                            // Only 0 and 1 are accepted later as class values; any other value
                            // leaves the pair without dummy data.
                            class_opt = rm.RULE_D_CLASSOPT.ToInt32();
                            run_vs_dummy_map = rm.RULE_RUN_VS_DUMMY;
                            break;

                        default:
                            psize_comp_type = -1;
                            size_comp = "-1";
                            length_opt = -1;
                            length_spec = -1;
                            length_text = "";
                            class_opt = -1;
                            break;
                    }
                    // Reset per rule because only the base-support and dummy types below set it.
                    dummyAssign = 0;
                    // Exact, case-sensitive match of the rule-type text to a type code. Text that
                    // matches no case falls to the default and gets the same vertical rest code as
                    // the reset. Several texts share one code, for example the three dummy
                    // variants of the prefixed base type all give 114 and differ only in
                    // dummyAssign.
                    switch (tagMarkingType)
                    {
                        case "(GARNEMEX) HOLD-DOWN(LIM)":
                            gID = 93;
                            break;
                        case "(GARNEMEX) BASE SUPPORT":
                            gID = 114;
                            dummyAssign = 1;
                            break;
                        case "(GARNEMEX) HORIZONTAL DUMMY":
                            gID = 114;
                            dummyAssign = 2;
                            break;
                        case "(GARNEMEX) HORIZONTAL TWO DUMMIES":
                            gID = 114;
                            dummyAssign = 3;
                            break;
                        case "(GARNEMEX) GUB":
                            gID = -908;
                            break;
                        case "(GARNEMEX) GUIDE W/ RESTING FOR RISER":
                            gID = -814;
                            break;
                        case "(GARNEMEX) LIM W/ S.PAD FOR LIM":
                            gID = -909;
                            break;
                        case "BASE SUPPORT":
                            // The unprefixed base and dummy types reuse the vertical rest code and
                            // keep their dummy count, so they are told apart from a plain rest
                            // only by dummyAssign.
                            gID = EL_PRITERO.IsZUp ? 15 : 14;
                            dummyAssign = 1;
                            break;
                        case "HORIZONTAL DUMMY":
                            gID = EL_PRITERO.IsZUp ? 15 : 14;
                            dummyAssign = 2;
                            break;
                        case "HORIZONTAL TWO DUMMIES":
                            gID = EL_PRITERO.IsZUp ? 15 : 14;
                            dummyAssign = 3;
                            break;
                        case "GUIDE":
                            gID = 8;
                            // A guide rule that includes a sliding pad moves from code 8 to 108.
                            // The friction switch below then takes the rule's own friction value
                            // for it.
                            if (rm.RULE_ISINCLUDESPAD) gID = 108;
                            break;
                        case "U-BOLT/HOLD-DOWN(GUIDE)":
                            gID = -8;
                            break;
                        case "U-BOLT(GUIDE & LIM)":
                            gID = -9;
                            break;
                        case "U-BOLT/HOLD-DOWN(GUIDE & LIM)":
                            gID = -9;
                            break;
                        case "3-WAY(GUIDE & LIM)":
                            gID = -3;
                            break;
                        case "3-WAY(X & Z)":
                            gID = -2;
                            break;
                        case "LIM":
                            gID = 9;
                            break;
                        case "X":
                            gID = 2;
                            break;
                        case "Y":
                            gID = 3;
                            break;
                        case "Z":
                            gID = 4;
                            break;
                        case "SLIDING PAD":
                            gID = -1;
                            break;
                        case "SLIDING PAD + SHOE":
                            gID = -1;
                            break;
                        case "SLIDING PAD FOR GUIDE":
                            gID = -108;
                            break;
                        case "SLIDING PAD FOR LIM":
                            gID = -109;
                            break;
                        case "SPRING HANGER":
                            gID = -1000;
                            break;
                        case "FULL ANCHOR":
                            gID = 1;
                            break;
                        case "NOT VALID":
                            gID = -10;
                            break;
                        case "PICK-UP FOR OTHER":
                            gID = -100;
                            break;
                        case "(HW) BASE SUPPORT & F.ANCHOR":
                            gID = 214;
                            dummyAssign = 1;
                            break;
                        case "(HW) BASE SUPPORT & D.STOP":
                            gID = 314;
                            dummyAssign = 1;
                            break;
                        case "(HW) BASE SUPPORT & GUIDE":
                            gID = 414;
                            dummyAssign = 1;
                            break;
                        case "(HW) BASE SUPPORT & EWNS STOP":
                            gID = 514;
                            dummyAssign = 1;
                            break;
                        case "(HW) HORIZONTAL DUMMY & GUIDE":
                            gID = 814;
                            dummyAssign = 2;
                            break;
                        case "(HW) HORIZONTAL TWO DUMMIES & GUIDE":
                            gID = 814;
                            dummyAssign = 3;
                            break;
                        case "(HW) HORIZONTAL DUMMY & D.STOP":
                            gID = 914;
                            dummyAssign = 2;
                            break;
                        case "(HW) HORIZONTAL TWO DUMMIES & D.STOP":
                            gID = 914;
                            dummyAssign = 3;
                            break;
                        case "(HW) HORIZONTAL DUMMY & 3-WAY":
                            gID = 714;
                            dummyAssign = 2;
                            break;
                        case "(HW) HORIZONTAL TWO DUMMIES & 3-WAY":
                            gID = 714;
                            dummyAssign = 3;
                            break;
                        case "(HW) HORIZONTAL DUMMY & U-BOLT/G":
                            gID = 1114;
                            dummyAssign = 2;
                            break;
                        case "(HW) HORIZONTAL DUMMY & U-BOLT/A":
                            gID = 1014;
                            dummyAssign = 2;
                            break;
                        case "(HW) HORIZONTAL TWO DUMMIES & U-BOLT/A":
                            gID = 1014;
                            dummyAssign = 3;
                            break;
                        case "(HTE) BASE SUPPORT & EWNS STOP":
                            gID = 1314;
                            dummyAssign = 0;
                            break;
                        case "(HTE) GUIDE & SLIDING PAD":
                            gID = 1308;
                            dummyAssign = 0;
                            break;
                        case "(HTE) TRUNNION HOLD-DOWN GUIDE (-ABCD)":
                            gID = 1309;
                            dummyAssign = 0;
                            break;
                        case "(SGC) BASE SUPPORT":
                            gID = 1414;
                            dummyAssign = 1;
                            break;
                        case "(SGC) BASE SUPPORT & F.ANCHOR":
                            gID = 1514;
                            dummyAssign = 1;
                            break;
                        case "(SGC) BASE SUPPORT & EWNS STOP":
                            gID = 1614;
                            dummyAssign = 1;
                            break;
                        case "(SGC) GUIDE W/ RESTING FOR RISER":
                            gID = -914;
                            break;
                        case "RESTING(+Y) FOR RISER":
                        case "RESTING(+Z) FOR RISER":
                            gID = -114;
                            dummyAssign = 0;
                            break;
                        case "XSNB":
                            gID = 10;
                            break;
                        case "YSNB":
                            gID = 11;
                            break;
                        case "ZSNB":
                            gID = 12;
                            break;
                        case "+X":
                            gID = 13;
                            break;
                        case "+Z":
                            gID = 15;
                            break;
                        case "-X":
                            gID = 16;
                            break;
                        case "-Y":
                            gID = 17;
                            break;
                        case "-Z":
                            gID = 18;
                            break;
                        case "+XROD":
                            gID = 30;
                            break;
                        case "+YROD":
                            gID = 31;
                            break;
                        case "+ZROD":
                            gID = 32;
                            break;
                        case "-XROD":
                            gID = 33;
                            break;
                        case "-YROD":
                            gID = 34;
                            break;
                        case "-ZROD":
                            gID = 35;
                            break;
                        default:
                            gID = EL_PRITERO.IsZUp ? 15 : 14;
                            break;

                    }


                    if (gID != 0)
                    {
                        // Candidates are the distinct tags of the rows that are no special (user)
                        // support; the special ones keep what the user table gives them.
                        List<string> tAGs = REF_REST_TBLs.Where(x => !special_Supports.Contains(x.REST_TAG))
                                                         .Select(x => x.REST_TAG).Distinct().ToList();
                        // StartsWith, Contains and EndsWith are plain string tests, so an
                        // underscore in the rule text matches only an underscore in the tag.
                        string tmpStr = (rm.RULE_1TEXT);

                        // Only 0 (starts with) and 1 (contains) filter the list. Any other value
                        // leaves every candidate in, so the rule applies to all tags that are no special support.
                        switch (rm.RULE_1.ToInt32())
                        {
                            case 0:
                                tAGs = tAGs.Where(str => str.StartsWith(tmpStr)).ToList();
                                break;
                            case 1:
                                tAGs = tAGs.Where(str => str.Contains(tmpStr)).ToList();
                                break;
                        }



                        // The second test runs only when RULE_AND is set, and it filters the tags
                        // the first test left, so both must hold. Option 2 keeps tags that end
                        // with the text. Option 3 keeps tags of the same length as the text, for
                        // example a four-character text keeps only four-character tags. Other
                        // values leave the list as it is.
                        if (rm.RULE_AND.ToBool())
                        {
                            // Each Where above is made concrete with ToList at once. The lambdas
                            // capture tmpStr, so without that, reassigning it here would change
                            // the first test too.
                            tmpStr = (rm.RULE_2TEXT);
                            switch (rm.RULE_2.ToInt32())
                            {
                                case 0:
                                    tAGs = tAGs.Where(str => str.StartsWith(tmpStr)).ToList();
                                    break;
                                case 1:
                                    tAGs = tAGs.Where(str => str.Contains(tmpStr)).ToList();
                                    break;
                                case 2:
                                    tAGs = tAGs.Where(str => str.EndsWith(tmpStr)).ToList();
                                    break;
                                case 3:
                                    tAGs = tAGs.Where(str => str.Length == tmpStr.Length).ToList();
                                    break;
                            }
                        }

                        // Distinct over tag and run size visits a tag once for each run size it
                        // sits on. The write-back below updates every row of that tag that is no special support
                        // each time, so the last run size processed sets the final values.
                        using (var r2_iter = (from if_rm in REF_REST_TBLs

                                              where tAGs.Contains(if_rm.REST_TAG) && !special_Supports.Contains(if_rm.REST_TAG)

                                              select new
                                              {
                                                  REST_TAG = if_rm.REST_TAG,
                                                  REST_R_PSIZE = if_rm.REST_R_PSIZE
                                              }).Distinct().GetEnumerator())
                        {
                            // One pass for each distinct pair of matching tag and run size. A tag
                            // on two run sizes is handled twice, and the second pass's write-back
                            // covers both.
                            while (r2_iter.MoveNext())
                            {
                                // Copies the current pair so the rest of the body reads fixed
                                // values rather than the enumerator.
                                var rst_vals = new
                                {
                                    REST_TAG = r2_iter.Current.REST_TAG,
                                    REST_R_PSIZE = r2_iter.Current.REST_R_PSIZE
                                };

                                // Each pair starts as valid; any failed size, length or class step
                                // below clears it, and the dummy data is then blanked.
                                isData = true;

                                sTag = rst_vals.REST_TAG;

                                // Chooses friction and gap from the type code. Codes with no case
                                // here, such as 1, 93, the signed axis codes or the rod codes,
                                // keep whatever rest_mu and rest_gap last held.
                                switch (gID)
                                {
                                    case -914:      // (SGC) GUIDE W/ RESTING FOR RISER
                                    case -814:      // (GARNEMEX) GUIDE W/ RESTING FOR RISER
                                    case -9:        // U-BOLT(GUIDE & LIM)
                                    case -8:        // U-BOLT/HOLD-DOWN(GUIDE)
                                    case -3:
                                    case -2:
                                    case 2:
                                    case 8:
                                        rest_mu = rest_mu_tie;
                                        rest_gap = rest_gap_tie;
                                        break;
                                    case -909:      // (GARNEMEX) LIM W/ S.PAD FOR LIM
                                        // A nonzero friction value on the rule wins; zero falls
                                        // back to the sliding-pad friction. The sliding-pad codes
                                        // -1, -108 and -109 below do the same.
                                        rest_mu = rm.RULE_MUFORSPAD != 0 ? rm.RULE_MUFORSPAD : rest_mu_spad;
                                        rest_gap = rest_gap_lim;
                                        break;
                                    case -908:      // (GARNEMEX) GUB
                                        // Friction comes from the rule when it gives a nonzero
                                        // value, and from the sliding-pad default otherwise.
                                        rest_mu = rm.RULE_MUFORSPAD != 0 ? rm.RULE_MUFORSPAD : rest_mu_spad;
                                        rest_gap = rest_gap_tie;
                                        break;
                                    // The riser resting code and the plain vertical rest share the
                                    // default friction and no gap.
                                    case -114:
                                    case 14:
                                        rest_mu = rest_mu_default;
                                        rest_gap = 0;
                                        break;
                                    case -109:
                                    case -108:
                                    case -1:
                                        rest_mu = rm.RULE_MUFORSPAD != 0 ? rm.RULE_MUFORSPAD : rest_mu_spad;
                                        rest_gap = 0;
                                        break;
                                    // The result for a Y support depends on the vertical axis.
                                    // With Z up it takes the tie friction and gap, otherwise the
                                    // default friction with zero gap. Code 4 for Z below does the
                                    // reverse.
                                    case 3:
                                        if (EL_PRITERO.IsZUp)
                                        {
                                            rest_mu = rest_mu_tie;
                                            rest_gap = rest_gap_tie;
                                        }
                                        else
                                        {
                                            rest_mu = rest_mu_default;
                                            rest_gap = 0;
                                        }
                                        break;
                                    case 4:
                                        if (EL_PRITERO.IsZUp)
                                        {
                                            rest_mu = rest_mu_default;
                                            rest_gap = 0;
                                        }
                                        else
                                        {
                                            rest_mu = rest_mu_tie;
                                            rest_gap = rest_gap_tie;
                                        }
                                        break;
                                    // A limit takes the limit friction and gap.
                                    case 9:
                                        rest_mu = rest_mu_lim;
                                        rest_gap = rest_gap_lim;
                                        break;
                                    // The guide with sliding pad takes the rule's friction value
                                    // as given, with no fallback to the sliding-pad default when
                                    // it is zero.
                                    case 108: //Guide
                                        rest_mu = rm.RULE_MUFORSPAD;
                                        rest_gap = rest_gap_tie;
                                        break;
                                    // Base supports use the rule's friction only when the rule
                                    // includes a sliding pad, otherwise the default, and never a
                                    // gap.
                                    case 114:
                                        if (rm.RULE_ISINCLUDESPAD)
                                            rest_mu = rm.RULE_MUFORSPAD;
                                        else
                                            rest_mu = rest_mu_default;
                                        rest_gap = 0;
                                        break;
                                    // These combined base-support codes all keep the default
                                    // friction with no gap, whatever pad flag the rule has.
                                    case 214:
                                    case 314:
                                    case 414:
                                    case 514:
                                    case 1414:
                                    case 1514:
                                    case 1614:
                                        rest_mu = rest_mu_default;
                                        rest_gap = 0;
                                        break;
                                }

                                // Cleared per pair; the size and length steps below put their
                                // failure messages here, joined with a carriage return when more
                                // than one step fails.
                                tag_marking_text = "";

                                // Only size options 0 to 3 produce dummy data. Any other option
                                // goes to the default branch and blanks it.
                                switch (size_opt)
                                {
                                    case 0:
                                    case 1:
                                    case 2:
                                    case 3:
                                        switch (size_opt)
                                        {
                                            case 0:
                                                // The same fixed size applies to every matching tag.
                                                // A PSize result of "-1" counts as an unreadable
                                                // size and drops the pair.
                                                psize_comp = size_comp.PSize();
                                                g_PSIZE_comp = psize_comp;
                                                if (psize_comp == "-1")
                                                {
                                                    isData = false;
                                                    tag_marking_text = $"{sTag} (Dummy size is NOT correct format)";
                                                }
                                                break;
                                            case 1: //attached pipe size
                                                // The field number is 1-based and must not exceed
                                                // the number of dash-separated fields. For tag
                                                // "A-B-C" with field 2 the test is 2 < 1, false, so
                                                // "B" is used. With field 4 the test is 2 < 3, true,
                                                // and the pair is dropped.
                                                arrTmp = sTag.Split2('-');

                                                if (!(arrTmp.Length - 1 < psize_comp_type - 1))
                                                {
                                                    size_comp = arrTmp[psize_comp_type - 1];
                                                    psize_comp = size_comp.PSize();
                                                    g_PSIZE_comp = psize_comp;
                                                    if (psize_comp == "-1")
                                                    {
                                                        isData = false;
                                                        tag_marking_text = $"{sTag} (Dummy size missing in tag)";
                                                    }
                                                }
                                                else
                                                {
                                                    isData = false;
                                                }
                                                break;
                                            case 2: //Run pipe size
                                                // The selected tag field is normalised with PSize
                                                // and looked up as a key in the run-versus-dummy
                                                // map. The mapped value, not the field itself,
                                                // becomes the dummy size.
                                                arrTmp = sTag.Split2('-');
                                                if (!(arrTmp.Length - 1 < psize_comp_type - 1))
                                                {
                                                    dummy_p_size = arrTmp[psize_comp_type - 1].PSize();
                                                    arrVals = run_vs_dummy_map.Split2(',');
                                                    psize_comp = "-1";
                                                    for (k = 0; k < arrVals.Length; k++)
                                                    {
                                                        // An entry matches when the key followed by a colon
                                                        // is found at position 1, so the key must open the
                                                        // entry. With map "006:003,008:004" and key "006",
                                                        // the first entry gives "003". The first match ends
                                                        // the search.
                                                        if (arrVals[k].InStr(dummy_p_size + ":") == 1)
                                                        {
                                                            psize_comp = arrVals[k].EXTAFTER(":").Trim();
                                                            // A two-character result gets a leading zero, so a
                                                            // mapped " 40" trims to "40" and becomes "040".
                                                            if (psize_comp.Length == 2) psize_comp = "0" + psize_comp;
                                                            break;
                                                        }
                                                    }
                                                    g_PSIZE_comp = psize_comp;
                                                    if (psize_comp == "-1")
                                                    {
                                                        isData = false;
                                                        // The message shows the looked-up size in its NPS
                                                        // form followed by an inch mark.
                                                        tag_marking_text = $"{sTag} (Run vs. dummy mapping missing for {dummy_p_size.PSize_NPS()}\")";
                                                    }
                                                }
                                                else
                                                {
                                                    isData = false;
                                                    tag_marking_text = $"{sTag} (Run pipe size missing in tag)";
                                                }
                                                break;
                                            case 3:
                                                // Uses the row's own run size as the key instead of
                                                // a tag field. REST_D_PSIZE gets the fixed text
                                                // "ASRUN", and only REST_D_PSIZE2 gets the mapped
                                                // size, padded the same way.
                                                psize_comp = "ASRUN";
                                                dummy_p_size = rst_vals.REST_R_PSIZE;
                                                arrVals = run_vs_dummy_map.Split2(',');
                                                g_PSIZE_comp = "-1";
                                                for (k = 0; k < arrVals.Length; k++)
                                                {
                                                    if (arrVals[k].InStr(dummy_p_size + ":") == 1)
                                                    {
                                                        g_PSIZE_comp = arrVals[k].EXTAFTER(":").Trim();
                                                        if (g_PSIZE_comp.Length == 2) g_PSIZE_comp = "0" + g_PSIZE_comp;
                                                        break;
                                                    }
                                                }
                                                // g_PSIZE_comp starts as "-1", so it stays that way
                                                // only when no entry had the run size as its key.
                                                if (g_PSIZE_comp == "-1")
                                                {
                                                    isData = false;
                                                    tag_marking_text = $"{sTag} (Run vs. dummy mapping missing for {dummy_p_size.PSize_NPS()}\")";
                                                }
                                                break;
                                        }
                                        // The length is read only when the size step succeeded, so
                                        // a pair fails at most once here.
                                        if (isData)
                                        {
                                            switch (length_opt)
                                            {
                                                // The 1-based field must exist, and its text before
                                                // the first "(" must be numeric. For tag
                                                // "P-6-1500(A)" with field 3, "1500(A)" gives length
                                                // "1500". A field "(A)" gives an empty, non-numeric
                                                // text and fails.
                                                case 0:
                                                    arrTmp = sTag.Split2('-');
                                                    if (!(arrTmp.Length - 1 < length_spec - 1))
                                                    {
                                                        if (arrTmp[(length_spec - 1)].Split(new char[] { '(' }).First().IsNumeric())
                                                        {
                                                            length_comp = arrTmp[(length_spec - 1)].Split(new char[] { '(' }).First();
                                                        }
                                                        else
                                                        {
                                                            isData = false;
                                                            if (tag_marking_text == "")
                                                            {
                                                                tag_marking_text = $"{sTag} (Length missing in tag)";
                                                            }
                                                            else
                                                            {
                                                                tag_marking_text = tag_marking_text + $"\r{sTag} (Length missing in tag)";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        isData = false;
                                                        if (tag_marking_text == "")
                                                        {
                                                            tag_marking_text = $"{sTag} (Length missing in tag)";
                                                        }
                                                        else
                                                        {
                                                            tag_marking_text = tag_marking_text + $"\r{sTag} (Length missing in tag)";
                                                        }
                                                    }
                                                    break;

                                                default:
                                                    // The tag must contain the marker text exactly once,
                                                    // giving two pieces. The length is then the longest
                                                    // numeric prefix of the text after it. With marker
                                                    // "L=" and tag "P-L=1200MM", j counts down from 6
                                                    // until "1200" is numeric at j = 4.
                                                    arrTmp = sTag.Split2(length_text);
                                                    if (arrTmp.Length - 1 == 1)
                                                    {
                                                        // Starts at "0" so that a tail with no numeric
                                                        // prefix at all falls into the zero check below and
                                                        // fails.
                                                        length_comp = "0";
                                                        j = arrTmp[1].Length;

                                                        while (j > 0)
                                                        {
                                                            if (arrTmp[1].Left(j).IsNumeric())
                                                            {
                                                                length_comp = arrTmp[1].Left(j);
                                                                break;
                                                            }
                                                            j = j - 1;
                                                        }

                                                        // A length of zero or below is rejected as missing,
                                                        // so "L=0" fails like a tag with no number at all.
                                                        if (length_comp.ToDouble() <= 0)
                                                        {
                                                            isData = false;
                                                            if (tag_marking_text == "")
                                                            {
                                                                tag_marking_text = $"{sTag} (Length missing in tag)";
                                                            }
                                                            else
                                                            {
                                                                tag_marking_text = tag_marking_text + $"\r{sTag} (Length missing in tag)";
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        isData = false;
                                                        if (tag_marking_text == "")
                                                        {
                                                            tag_marking_text = $"{sTag} (Length missing in tag)";
                                                        }
                                                        else
                                                        {
                                                            tag_marking_text = tag_marking_text + $"\r{sTag} (Length missing in tag)";
                                                        }
                                                    }
                                                    break;
                                            }
                                        }

                                        // Any class value outside 0 and 1 drops the pair even when
                                        // size and length were found. The sentinel -1 set by the
                                        // size switch is never seen here, because that case goes
                                        // to the default branch.
                                        if (class_opt != 0 && class_opt != 1)
                                        {
                                            isData = false;
                                        }
                                        else
                                        {
                                            clsid = class_opt;
                                        }

                                        // On any failure the dummy fields are blanked, while the
                                        // type code, friction and gap chosen above are still
                                        // written below.
                                        if (!isData)
                                        {
                                            psize_comp = null;
                                            g_PSIZE_comp = null;
                                            length_comp = "0";
                                            clsid = 0;

                                        }
                                        break;
                                    // Rules with a size option outside 0 to 3 write the type,
                                    // friction and gap but never any dummy data.
                                    default:
                                        psize_comp = null;
                                        g_PSIZE_comp = null;
                                        length_comp = "0";
                                        clsid = 0;
                                        break;

                                }
                                // Writes to every row carrying this tag, across all its run sizes,
                                // except special supports. The last pair processed for a tag
                                // therefore sets the values all its rows keep.
                                foreach (var res_tbl in from ref2_iter in REF_REST_TBLs

                                                        where ref2_iter.REST_TAG == rst_vals.REST_TAG
                                                        && !special_Supports.Contains(ref2_iter.REST_TAG)

                                                        select ref2_iter)
                                {
                                    res_tbl.REST_TYPE = gID;
                                    res_tbl.REST_MU = rest_mu;
                                    res_tbl.REST_GAP = rest_gap;
                                    res_tbl.REST_D_PSIZE = psize_comp;
                                    res_tbl.REST_D_PSIZE2 = g_PSIZE_comp;
                                    // Only a positive length is written with its unit, for example
                                    // "1500" with unit "MM" gives "1500 MM". A zero length is
                                    // stored as a bare "0".
                                    if (length_comp.ToDouble() > 0)
                                    {
                                        // For one licensed company and rules with one or two
                                        // horizontal dummies, the written length is shortened.
                                        // With unit "MM" it drops by 200 as an integer, so 1500
                                        // becomes "1300 MM". In any other unit it drops by 8 as a
                                        // double, so 60 becomes "52" followed by the unit.
                                        if (MyLicense.Company == Companies.SELTATOR && (dummyAssign == 2 || dummyAssign == 3))
                                        {
                                            if (dUM_UNIT_L == "MM") res_tbl.REST_D_LEN = (length_comp.ToInt32() - 200).ToString() + " " + dUM_UNIT_L;
                                            else res_tbl.REST_D_LEN = (length_comp.ToDouble() - 8).ToString() + " " + dUM_UNIT_L;
                                        }
                                        else
                                        {
                                            res_tbl.REST_D_LEN = length_comp.ToString() + " " + dUM_UNIT_L;
                                        }

                                    }
                                    else
                                    {
                                        res_tbl.REST_D_LEN = "0";
                                    }
                                    res_tbl.REST_D_CLA = clsid;

                                    // Base supports coded 114 always keep their dummy count. For
                                    // other codes the count is kept only when a dummy size was
                                    // found, so a failed or sizeless pair writes 0.
                                    if (gID == 114)
                                        res_tbl.REST_D_BYUSER = dummyAssign;
                                    else if (g_PSIZE_comp == null)
                                        res_tbl.REST_D_BYUSER = 0;
                                    else
                                        res_tbl.REST_D_BYUSER = dummyAssign;


                                    // The rule id is stored even when the dummy data failed, which
                                    // shows which rule decided the row's type.
                                    res_tbl.REST_MAPRULE_ID = ruleId;
                                }
                            }
                        }
                    }
                }

                // Runs only after every rule has written, so both special-split passes see the
                // final mapped rows. The second pass also receives the user table.
                Support_Split_Tags_For_Special_M(dUM_UNIT_L);
                Support_Split_Tags_For_Special_Multi_Functions_M(dUM_UNIT_L, USER_REST_TBLs);

                // The backup is taken after the special-split passes and before the single-row
                // reset below. It therefore keeps the rule-mapped type even for rows that the
                // reset later turns back to the vertical rest type.
                foreach (REF_REST_TBL rs in REF_REST_TBLs)
                {
                    rs.REST_TYPE_BACKUP = rs.REST_TYPE;
                }

                // The suffix step leaves special supports alone, so their tags stay as given.
                IEnumerable<REF_REST_TBL> refRestNl = from ref_iter in REF_REST_TBLs
                                                      where !special_Supports.Contains(ref_iter.REST_TAG)
                                                      select ref_iter;

                foreach (REF_REST_TBL rs in refRestNl)
                {
                    // The run size is appended once, in NPS form with an inch mark, for example a
                    // tag "S-1" on a 2-inch run becomes "S-1@2\"". Tags that already hold an "@"
                    // are left as they are. The first loop of the next run removes this suffix
                    // again.
                    if (rs.REST_TAG.InStr("@") == 0)
                    {
                        rs.REST_TAG = rs.REST_TAG + "@" + rs.REST_R_PSIZE.PSize_NPS() + "\"";
                    }
                }

                // This groups every row, special supports included, by the suffixed tag. Any tag held
                // by exactly one row that carries no dummy is then sent back to the vertical rest
                // type (15 when Z is up, 14 otherwise) with zero gap, whatever type a rule gave it.
                // REST_MAPRULE_ID is left as the rule set it.
                var resttag = from rest_map in REF_REST_TBLs


                              group rest_map by rest_map.REST_TAG into g

                              where g.Count() == 1 && g.Count(rmp => rmp.REST_D_BYUSER >= 1) == 0

                              select new
                              {
                                  REST_TAG = g.Key,
                                  REST_TYPE = g.Max(rmp => rmp.REST_TYPE),
                                  REST_MU = g.Max(rmp => rmp.REST_MU),
                                  REST_GAP = Convert.ToInt32(g.Max(rmp => rmp.REST_GAP))
                              };

                foreach (var rest_map in resttag)
                {
                    // Special supports are excluded here too, so a special row that is alone in
                    // its group keeps its mapped values.
                    IEnumerable<REF_REST_TBL> refRest = from symg in REF_REST_TBLs
                                                        where symg.REST_TAG == rest_map.REST_TAG && !special_Supports.Contains(symg.REST_TAG)
                                                        select symg;
                    foreach (REF_REST_TBL rst in refRest)
                    {
                        // Puts the row back to the same state as the initial reset, apart from the
                        // rule id. REST_D_PSIZE2 is also cleared here.
                        rst.REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                        rst.REST_MU = rest_mu_default;
                        rst.REST_GAP = 0;
                        rst.REST_D_PSIZE = null;
                        rst.REST_D_PSIZE2 = null;
                        rst.REST_D_LEN = null;
                        rst.REST_D_CLA = 0;
                        rst.REST_D_BYUSER = 0;
                    }
                }

                // The new list is passed first to GrdSupp_List_Create_M and then, with the unit,
                // to InCoOption_SUPPORT_M. Both calls run only after every row of the table has
                // its final values.
                List<GRD_SUPP> gridsp = new List<GRD_SUPP>();
                GrdSupp_List_Create_M(gridsp);
                InCoOption_SUPPORT_M(dUM_UNIT_L, gridsp);
            }
        }
    }
}

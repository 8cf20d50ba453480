/*
 * Translates pipe-support restraints in both directions between the model's numeric restraint
 * codes in REF_REST_TBLs and the text rows of a support list. GrdSupp_List_Create_M empties the
 * given list and refills it from restraints that sit on nodes named in CII_EL_TBLs. It decodes
 * each code into a type name with friction, gap and pipe-dummy fields, then overlays any non-empty
 * values from USER_REST_TBLs that match by tag. InCoOption_SUPPORT_M goes the other way: it
 * encodes each row's type name back to a code and writes it, with the parsed friction, gap and
 * dummy data, into every REF_REST_TBLs row that has the same tag. Because both methods work on
 * REF_REST_TBLs, a list built by the first can be handed, edited or not, to the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;
using System.Windows.Controls;
using RalleTro.Extensions;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        //==============================
        // Section : 支持名リスト
        //==============================
        public void GrdSupp_List_Create_M(List<Tools.GRD_SUPP> gRD_SUPP_NOW)
        {
            // A second list built in step with the output list; at the end of each loop pass it
            // receives a copy of the values decoded from the model, before any user override is
            // applied.
            List<Tools.GRD_SUPP> gRD_SUPP_ADOPT = new List<Tools.GRD_SUPP>();
            // The caller's list is emptied and refilled in place, so the result reaches the caller
            // through this argument rather than a return value.
            gRD_SUPP_NOW.Clear();

            // Holds one entry per USER_REST_TBLs row; its values are laid over the decoded entries
            // by matching tag.
            List<Tools.GRD_SUPP> gRD_SUPP_ADOPT_USER = new List<Tools.GRD_SUPP>();

            // The restraints listed are those on a node of the model's elements.
            var nODEs_VALID = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Distinct().ToList();
            // Rows are sorted by tag and projected to eight value fields, so the IDs given below
            // follow tag order.
            var rEFRESTs = from r in REF_REST_TBLs
                           where nODEs_VALID.Contains(r.REST_NODE)
                           orderby r.REST_TAG
                            select new
                           {
                               r.REST_TAG,
                               r.REST_TYPE,
                               r.REST_D_BYUSER,
                               r.REST_MU,
                               r.REST_GAP,
                               r.REST_D_PSIZE2,
                               r.REST_D_LEN,
                               r.REST_D_CLA
                           };


            // Distinct on an anonymous type compares all eight fields by value, so two rows with
            // the same tag but, say, different MU stay as two entries that share one TAG.
            foreach (var r in rEFRESTs.Distinct())
            {
                gRD_SUPP_ADOPT.Add(new Tools.GRD_SUPP());
                // ID is the zero-based position in the list, for example 2 for the third entry, so
                // IDs are unique and ascend in list order.
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].ID = gRD_SUPP_ADOPT.Count - 1;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].TAG = r.REST_TAG;

                gRD_SUPP_NOW.Add(new Tools.GRD_SUPP());
                gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].ID = gRD_SUPP_NOW.Count - 1;
                gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TAG = r.REST_TAG;

                // Unlisted codes leave TYPE at whatever a new GRD_SUPP holds. MU and GAP are
                // filled only per case, so code 3 gives "Y" with MU and no GAP, and code 1 gives
                // "FULL ANCHOR" with neither.
                switch (r.REST_TYPE)
                {
                    case 2:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "X";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 3:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "Y";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case 4:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "Z";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 13:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+X";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 15:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+Z";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 16:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-X";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 17:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-Y";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case 18:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-Z";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 8:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "GUIDE";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case 9:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "LIM";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case -8:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "U-BOLT/HOLD-DOWN(GUIDE)";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case -9:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "U-BOLT/HOLD-DOWN(GUIDE & LIM)";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case -3:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "3-WAY(GUIDE & LIM)";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case -2:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "3-WAY(X & Z)";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP = r.REST_GAP.ToString();
                        break;
                    case -108:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "SLIDING PAD FOR GUIDE";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case -109:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "SLIDING PAD FOR LIM";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case -1:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "SLIDING PAD";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case -10:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "NOT VALID";
                        break;
                    case 1:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "FULL ANCHOR";
                        break;
                    case -1000:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "SPRING HANGER";
                        break;
                    case -100:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "PICK-UP FOR OTHER";
                        break;
                    case -114:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "RESTING(+Y) FOR RISER";
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case 14:
                        // Code 14 is split by REST_D_BYUSER: 0 gives "+Y" and 1 to 3 give the
                        // dummy styles. Any other non-zero value leaves TYPE unset but still fills
                        // MU.
                        if (r.REST_D_BYUSER == 0)
                            gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+Y";
                        else
                        {
                            switch (r.REST_D_BYUSER)
                            {
                                case 1:
                                    gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "BASE SUPPORT";
                                    break;
                                case 2:
                                    gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "HORIZONTAL DUMMY";
                                    break;
                                case 3:
                                    gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "HORIZONTAL TWO DUMMIES";
                                    break;
                            }
                        }
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU = r.REST_MU.ToString();
                        break;
                    case 10:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "XSNB";
                        break;
                    case 11:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "YSNB";
                        break;
                    case 12:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "ZSNB";
                        break;
                    case 30:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+XROD";
                        break;
                    case 31:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+YROD";
                        break;
                    case 32:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "+ZROD";
                        break;
                    case 33:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-XROD";
                        break;
                    case 34:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-YROD";
                        break;
                    case 35:
                        gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE = "-ZROD";
                        break;
                }

                // The dummy fields are filled for any non-zero REST_D_BYUSER, whatever the
                // restraint code. DSIZE gets an inch mark appended, and DLEN is rebuilt from the
                // stored length through Val().
                if (r.REST_D_BYUSER != 0)
                {
                    gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DSIZE = r.REST_D_PSIZE2.PSize_NPS() + "\"";
                    gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DLEN = r.REST_D_LEN.Val().ToString();
                    // Only classes 0 and 1 are named, and other values leave DPCLASS unset.
                    // "[DUM]" still becomes 1 when written back, because InCoOption_SUPPORT_M
                    // treats any text other than "SAME AS RUN PIPE" as 1.
                    switch (r.REST_D_CLA)
                    {
                        case 0:
                            gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DPCLASS = "SAME AS RUN PIPE";
                            break;
                        case 1:
                            gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DPCLASS = "[DUM]";
                            break;
                    }
                }

                // The copy is taken here, inside the loop, so gRD_SUPP_ADOPT keeps the
                // model-decoded values even after user overrides later change gRD_SUPP_NOW.
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].TYPE = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].TYPE;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].MU = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].MU;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].GAP = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].GAP;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].DSIZE = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DSIZE;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].DLEN = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DLEN;
                gRD_SUPP_ADOPT[gRD_SUPP_ADOPT.Count - 1].DPCLASS = gRD_SUPP_NOW[gRD_SUPP_NOW.Count - 1].DPCLASS;

            }

            if (USER_REST_TBLs.Count > 0)
            {
                gRD_SUPP_ADOPT_USER.Clear();

                foreach (var sup in USER_REST_TBLs)
                {
                    gRD_SUPP_ADOPT_USER.Add(new Tools.GRD_SUPP());
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].ID = gRD_SUPP_ADOPT_USER.Count - 1;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].TAG = sup.REST_TAG;
                    // User rows already hold their values as strings, so they are copied
                    // unchanged, with no code lookup.
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].TYPE = sup.REST_TYPE_STR;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].MU = sup.REST_MU;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].GAP = sup.REST_GAP;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DSIZE = sup.REST_D_PSIZE;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DLEN = sup.REST_D_LENGTH;
                    gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DPCLASS = sup.REST_D_CLASSOPT;

                    // "SAME AS RUN PIPE" class pipe dummies.
                    if ((gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DSIZE != "" || gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DLEN != "") &&
                                gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DPCLASS == "")
                        gRD_SUPP_ADOPT_USER[gRD_SUPP_ADOPT_USER.Count - 1].DPCLASS = "SAME AS RUN PIPE";

                }
            }

            // Since IDs were given in insertion order, this sequence matches list order. Its
            // elements are the same objects, so setting fields on a changes gRD_SUPP_NOW.
            var adpt = gRD_SUPP_NOW.OrderBy(r => Convert.ToInt32(r.ID));

            foreach (var a in adpt)
            {
                // Takes the first user entry with this tag. Every decoded entry that shares the
                // tag gets that same override.
                var gSup = gRD_SUPP_ADOPT_USER.Where(r => r.TAG == a.TAG).FirstOrDefault();

                if (gSup != null)
                {
                    // Only non-empty user values replace decoded ones. For example, a user MU of
                    // "" leaves a decoded "0.3" in place.
                    if (gSup.TYPE != "") a.TYPE = gSup.TYPE;
                    if (gSup.MU != "") a.MU = gSup.MU;
                    if (gSup.GAP != "") a.GAP = gSup.GAP;
                    if (gSup.DSIZE != "") a.DSIZE = gSup.DSIZE;
                    if (gSup.DLEN != "") a.DLEN = gSup.DLEN;
                    if (gSup.DPCLASS != "") a.DPCLASS = gSup.DPCLASS;

                    // These two user types carry no friction or gap, so MU and GAP are blanked
                    // even if the model supplied them.
                    switch (gSup.TYPE)
                    {
                        case "NOT VALID":
                        case "PICK-UP FOR OTHER":
                            a.MU = "";
                            a.GAP = "";
                            break;
                    }
                }
            }


            //Delete wrong input data.
            string[] dummies = new string[] { "BASE SUPPORT", "HORIZONTAL DUMMY", "HORIZONTAL TWO DUMMIES" };

            // This check runs after the user overrides, so it judges the combined values and not
            // only what the model held.
            foreach (var gSup in gRD_SUPP_NOW.Where(r => dummies.Contains(r.TYPE)))
            {
                // IDs are unique positions, so this finds the same entry as gSup.
                var dum = gRD_SUPP_NOW.Where(r => r.ID == gSup.ID).First();
                // A dummy type stays only when DSIZE, DLEN and DPCLASS are all non-empty. For
                // example, "BASE SUPPORT" with DSIZE "2\"" and DLEN "" falls back to "+Y" with its
                // dummy fields cleared.
                if (!(dum.DSIZE != "" && dum.DLEN != "") || dum.DPCLASS == "")
                {
                    dum.TYPE = "+Y";
                    dum.DSIZE = "";
                    dum.DLEN = "";
                    dum.DPCLASS = "";
                }
            }

        }

        //==========================
        // Section : 入力ファイル
        //==========================
        public void InCoOption_SUPPORT_M(string dUM_UNIT_L, List<Tools.GRD_SUPP> gRD_SUPP_NOW)
        {
            // These are declared outside the loop. REST_D_BYUSER is reset for each row, REST_TYPE
            // is set on every switch path, and the dummy values are set on both branches of the
            // later switch, so nothing carries over from the previous row.
            string REST_TAG = "";
            int REST_D_BYUSER = 0;
            int REST_TYPE = 0;
            double REST_MU = 0;
            double REST_GAP = 0;
            string dPIPE = "";
            string dPIPEUNIT = "";
            string dLENG = "";
            int dPCLASS = 0;

            // The upper-cased unit is appended to each dummy length written below.
            dUM_UNIT_L = dUM_UNIT_L.ToUpper();

            // Select(r => r) lazily yields the same GRD_SUPP objects; nothing is copied.
            var grd_supp_now =gRD_SUPP_NOW.Select(r => r);

            foreach (Tools.GRD_SUPP r in grd_supp_now)
            {
                REST_TAG = r.TAG;
                REST_D_BYUSER = 0;

                // Mirrors the decoding in GrdSupp_List_Create_M. "U-BOLT(GUIDE & LIM)" is accepted
                // as a second spelling for -9. Any unlisted text, including "NOT VALID", an empty
                // TYPE or a null TYPE, reaches the default and becomes -10.
                switch (r.TYPE)
                {
                    case "+Y":
                        REST_TYPE = 14;
                        break;
                    case "BASE SUPPORT":
                        REST_TYPE = 14;
                        REST_D_BYUSER = 1;
                        break;
                    case "HORIZONTAL DUMMY":
                        REST_TYPE = 14;
                        REST_D_BYUSER = 2;
                        break;
                    case "HORIZONTAL TWO DUMMIES":
                        REST_TYPE = 14;
                        REST_D_BYUSER = 3;
                        break;
                    case "GUIDE":
                        REST_TYPE = 8;
                        break;
                    case "U-BOLT/HOLD-DOWN(GUIDE)":
                        REST_TYPE = -8;
                        break;
                    case "U-BOLT(GUIDE & LIM)":
                    case "U-BOLT/HOLD-DOWN(GUIDE & LIM)":
                        REST_TYPE = -9;
                        break;
                    case "3-WAY(GUIDE & LIM)":
                        REST_TYPE = -3;
                        break;
                    case "3-WAY(X & Z)":
                        REST_TYPE = -2;
                        break;
                    case "LIM":
                        REST_TYPE = 9;
                        break;
                    case "X":
                        REST_TYPE = 2;
                        break;
                    case "Y":
                        REST_TYPE = 3;
                        break;
                    case "Z":
                        REST_TYPE = 4;
                        break;
                    case "SLIDING PAD":
                        REST_TYPE = -1;
                        break;
                    case "SLIDING PAD FOR GUIDE":
                        REST_TYPE = -108;
                        break;
                    case "SLIDING PAD FOR LIM":
                        REST_TYPE = -109;
                        break;
                    case "SPRING HANGER":
                        REST_TYPE = -1000;
                        break;
                    case "FULL ANCHOR":
                        REST_TYPE = 1;
                        break;
                    case "RESTING(+Y) FOR RISER":
                        REST_TYPE = -114;
                        break;
                    case "XSNB":
                        REST_TYPE = 10;
                        REST_D_BYUSER = 0;
                        break;
                    case "YSNB":
                        REST_TYPE = 11;
                        REST_D_BYUSER = 0;
                        break;
                    case "ZSNB":
                        REST_TYPE = 12;
                        REST_D_BYUSER = 0;
                        break;
                    case "+X":
                        REST_TYPE = 13;
                        REST_D_BYUSER = 0;
                        break;
                    case "+Z":
                        REST_TYPE = 15;
                        REST_D_BYUSER = 0;
                        break;
                    case "-X":
                        REST_TYPE = 16;
                        REST_D_BYUSER = 0;
                        break;
                    case "-Y":
                        REST_TYPE = 17;
                        REST_D_BYUSER = 0;
                        break;
                    case "-Z":
                        REST_TYPE = 18;
                        REST_D_BYUSER = 0;
                        break;
                    case "+XROD":
                        REST_TYPE = 30;
                        REST_D_BYUSER = 0;
                        break;
                    case "+YROD":
                        REST_TYPE = 31;
                        REST_D_BYUSER = 0;
                        break;
                    case "+ZROD":
                        REST_TYPE = 32;
                        REST_D_BYUSER = 0;
                        break;
                    case "-XROD":
                        REST_TYPE = 33;
                        REST_D_BYUSER = 0;
                        break;
                    case "-YROD":
                        REST_TYPE = 34;
                        REST_D_BYUSER = 0;
                        break;
                    case "-ZROD":
                        REST_TYPE = 35;
                        REST_D_BYUSER = 0;
                        break;
                    default:
                        REST_TYPE = -10;
                        break;
                }

                // MU and GAP are parsed through Val() for every type, including types whose
                // decoding never filled them.
                REST_MU = r.MU.Val();
                REST_GAP = r.GAP.Val();

                // Dummy data is taken only for the three dummy styles of code 14; every other type
                // clears it.
                switch (REST_D_BYUSER)
                {
                    case 1: case 2: case 3:
                        // "AS RUN PIPE", in any letter case, becomes the marker "ASRUN". Any other
                        // size text, such as the decoded "2\"" form with its inch mark, is
                        // converted by PSize().
                        switch (r.DSIZE.ToUpper())
                        {
                            case "AS RUN PIPE":
                                dPIPE = "ASRUN";
                                break;
                            default:
                                dPIPE = r.DSIZE.PSize();
                                break;
                        }
                        dLENG = r.DLEN;
                        // Any class text other than "SAME AS RUN PIPE", in any letter case, gives
                        // class 1, and that includes "[DUM]" and an empty string.
                        if (r.DPCLASS.ToUpper() != "SAME AS RUN PIPE") // DUM_CLAS
                            dPCLASS = 1;
                        else
                            dPCLASS = 0;
                        break;
                    // Non-dummy rows clear all dummy values, so the write-back below nulls them in
                    // the table.
                    default:
                        dPIPE = "";
                        dPIPEUNIT = "";
                        dLENG = "";
                        dPCLASS = 0;
                        break;
                }

                // Every table row with this tag is updated, including duplicate-tag rows. No node
                // filter applies here, so rows on nodes outside CII_EL_TBLs are updated too.
                var resrsts = REF_REST_TBLs.Where(rst => rst.REST_TAG == REST_TAG);

                foreach (Tools.REF_REST_TBL resrst in resrsts)
                {
                    resrst.REST_TYPE = REST_TYPE;
                    // The backup code is overwritten with the same new code at the same time.
                    resrst.REST_TYPE_BACKUP = REST_TYPE;
                    resrst.REST_D_BYUSER = REST_D_BYUSER;
                    resrst.REST_MU = REST_MU;
                    resrst.REST_GAP = REST_GAP;

                    if (REST_D_BYUSER > 0)
                    {
                        resrst.REST_D_PSIZE = dPIPE;
                        // REST_D_PSIZE2 changes only for an explicit size, so with "ASRUN" it
                        // keeps its previous size. That column is the one GrdSupp_List_Create_M
                        // reads DSIZE from.
                        if (dPIPE != "ASRUN") resrst.REST_D_PSIZE2 = dPIPE;
                        // The length is stored as number, space, unit. For example, if Val()
                        // yields 150 and the unit is "mm", the stored text is "150 MM".
                        resrst.REST_D_LEN = dLENG.Val() + " " + dUM_UNIT_L;
                        resrst.REST_D_CLA = dPCLASS;
                    }
                    else
                    {
                        // Clears all dummy columns for non-dummy types, so a later decode sees no
                        // dummy data here.
                        resrst.REST_D_PSIZE = null;
                        resrst.REST_D_PSIZE2 = null;
                        resrst.REST_D_LEN = null;
                        resrst.REST_D_CLA = 0;
                    }
                }
            }
        }

    }

}

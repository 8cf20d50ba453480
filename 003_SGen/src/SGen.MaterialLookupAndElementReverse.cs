/*
 * Reads free-text pipe material descriptions and returns, through ref parameters, a material table
 * ID, a pipe schedule and a pressure class rating. It also flips the direction of a stored piping
 * element. GetMATL_ID_PSCH and GetRating both split the description on commas, then semicolons,
 * then spaces, and scan the pieces for known patterns. Material IDs are looked up in
 * LIB_MATL_TBL.DB_MATL_TBLs. ReverseElement edits the matching record of CII_EL_TBLs in place, and
 * its one-argument overload searches without a segment filter.
 */
using Microsoft.Win32;
using RalleTro.Tools;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.Versioning;
using System;
using RalleTro.Extensions;

namespace S_Gen
{
    public partial class SGen
    {
        #region Get|Save LDATA

        /// <summary>
        /// Finds the material row for the spec and grade named in the description, and separately
        /// picks out a schedule token. mATL_C2_DESC is only written when a row matches; otherwise
        /// it keeps the caller's value.
        /// </summary>
        private void GetMATL_ID_PSCH(string mATL_DESC, ref int mATL_ID, ref string mATL_C2_DESC, ref string rEF_PSCH)
        {
            string mATL_SPEC = "";
            string mATL_GRADE = "";

            string b = "";

            // Every marker compared below is upper case, so the description is upper-cased once
            // here.
            mATL_DESC = mATL_DESC.ToUpper();

            // 1 is the result when no table row matches; the fallback loop later treats any ID
            // above 1 as found.
            mATL_ID = 1;
            mATL_SPEC = "";
            mATL_GRADE = "";

            // Step 1: Split B31 Pipe Material Description
            string[] aa = mATL_DESC.Split(',');
            // Fewer than three pieces means the description is not comma-separated, so the next
            // separator is tried.
            if (aa.Length - 1 < 2)
            {
                aa = mATL_DESC.Split(';');
            }
            if (aa.Length - 1 < 2)
            {
                aa = mATL_DESC.SplitSpace(1);
            }

            // Step 2: Search B31 Pipe Material Description
            b = "";
            for (int i = 0; i < aa.Length; i++)
            {

                // The first piece matching any of these four patterns wins because of the break.
                // An InStr result of 1 is taken as the piece starting with ASTM; a bare "ASTM"
                // piece is skipped.
                if ((aa[i].Trim().InStr("ASTM") == 1) && (aa[i].Trim() != "ASTM"))
                {
                    b = aa[i];
                    break;
                }
                else if (aa[i].Trim().Left(7) == "API 5L-")
                {
                    // Keeps the text before any parenthesis and drops spaces, e.g. "API 5L-X52
                    // (PSL2)" becomes "API5L-X52".
                    string[] bb = aa[i].Trim().Split('(');
                    b = bb[0].Replace(" ", "");
                    break;
                }
                else if ((aa[i].Trim().Left(1) == "A") && ((aa[i].InStr("-") != 0) || (aa[i].InStr("GR") != 0)))
                {
                    b = aa[i];
                    break;
                }
                else if ((aa[i].Trim().Replace("CS ", "").Left(1) == "A") && ((aa[i].InStr("-") != 0) || (aa[i].InStr("GR") != 0)))
                {
                    // Same test as above once a leading "CS " is removed, and the stripped text is
                    // what gets passed on.
                    b = aa[i].Trim().Replace("CS ", "");
                    break;
                }
            }

            if (b != "")
            {
                // The lookup runs only if a spec could be split out; an empty spec leaves the
                // default ID of 1.
                SplitIntoSpecnGrade(b, ref mATL_SPEC, ref mATL_GRADE);

                if (mATL_SPEC != "")
                {
                    // Needs an exact match on both spec and grade, and takes the first such row.
                    var current = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_SPEC == mATL_SPEC && r.MATL_GRADE == mATL_GRADE).FirstOrDefault();
                    if (current != null)
                    {
                        mATL_ID = current.MATL_ID;
                        mATL_C2_DESC = current.MATL_C2_DESC;
                    }
                }
            }
            else
            {
                // No piece matched a known pattern, so every piece of exactly two words is tried
                // as a spec and grade pair.
                for (int i = 0; i < aa.Length; i++)
                {
                    string[] bb = aa[i].SplitSpace(1);

                    // Length - 1 == 1 means the split gave exactly two parts.
                    if (bb.Length - 1 == 1)
                    {
                        mATL_SPEC = bb[0];
                        mATL_GRADE = bb[1];

                        var current = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_SPEC == mATL_SPEC && r.MATL_GRADE == mATL_GRADE).FirstOrDefault();
                        if (current != null)
                        {
                            mATL_ID = current.MATL_ID;
                            mATL_C2_DESC = current.MATL_C2_DESC;
                        }

                        // Stops at the first row whose ID is above the default 1; a matching row
                        // whose own ID is 1 does not end the search.
                        if (mATL_ID > 1)
                        {
                            break;
                        }
                    }
                }
            }

            // Step 3: Search REF_PSCH
            rEF_PSCH = "";
            // The loop never exits early, so the last piece that reduces to a listed schedule sets
            // rEF_PSCH; with none, it stays empty.
            for (int i = 0; i < aa.Length; i++)
            {
                // "SCH." is removed before "SCH" so the dot is not left behind: "SCH. 40" becomes
                // " 40", then "40" after the trim.
                b = aa[i].Replace("SCH.", "");
                b = b.Replace("SCH", "");
                b = b.Replace("SMLS", "");
                b = b.Replace("S-", "").Trim().ToUpper();

                // Drops a leading S from values such as "S40" or "S10S", giving "40" and "10S";
                // STD is excluded because its S is part of the value.
                if (b != "STD" && b.InStr("S") == 1 && b.Length > 2)
                {
                    b = b.Right(b.Length - 1);
                }

                switch (b)
                {
                    case "STD"://STD
                    case "10"://10
                    case "10S"://10S
                    case "20"://20
                    case "20S"://20S
                    case "30"://30
                    case "40"://40
                    case "40S"://40S
                    case "60"://60
                    case "80"://80
                    case "100"://100
                    case "120"://120
                    case "140"://140
                    case "160"://160
                    case "XS"://XS
                    case "XXS"://XXS
                        rEF_PSCH = b;
                        break;
                }
            }
        }

        /// <summary>
        /// Derives a pressure class from the description, leaving 0 when nothing is recognised.
        /// Token matches come first, then whole-string searches that can override or fill in.
        /// </summary>
        private void GetRating(string mATL_DESC, ref int mATL_RATI)
        {
            string[] D31;
            string[] D32;

            string B31 = "";

            int i = 0;

            mATL_DESC = mATL_DESC.ToUpper();

            // Step 1: Split B31 Pipe Material Description
            D31 = mATL_DESC.Split2(',');
            if (D31.Length - 1 < 2)
            {
                D31 = mATL_DESC.Split2(';');
                if (D31.Length - 1 < 2)
                {
                    // Joins forms like "150 LB" into "150LB" so the space split keeps the number
                    // and unit in one token.
                    mATL_DESC = mATL_DESC.Replace("0 LB", "0LB");

                    D31 = mATL_DESC.Split2(' ');
                }
            }

            // Step 2: Search B31 Pipe Material Description
            mATL_RATI = 0;
            // Every matching token overwrites mATL_RATI, so the last recognised token wins.
            for (i = 0; i < D31.Length; i++)
            {
                // Removes the RFWN and RFSW markers so a token like "CL.300 RFWN" reduces to its
                // class text.
                B31 = D31[i].Trim().Replace("RFWN", "").Trim();
                B31 = B31.Replace("RFSW", "").Trim();

                // "CL.600 RF" becomes "600 RF", and only the first word, "600", is checked against
                // the list.
                if (B31.InStr("CL.") == 1)//CL.Number
                {
                    B31 = B31.Replace("CL.", "");
                    if (B31.InStr(" ") != 0)
                    {
                        D32 = B31.SplitSpace(1);
                        B31 = D32[0];
                    }

                    switch (B31)
                    {
                        case "150":
                        case "300":
                        case "600":
                        case "800":
                        case "900":
                        case "1500":
                        case "2500":
                        case "4500":
                            mATL_RATI = Convert.ToInt32(B31);
                            break;
                    }
                }
                else if (B31.InStr("CL") == 1)//CLNumber
                {
                    // Handles the undotted "CL" prefix the same way as the "CL." branch above.
                    B31 = B31.Replace("CL", "");
                    if (B31.InStr(" ") != 0)
                    {
                        D32 = B31.SplitSpace(1);
                        B31 = D32[0];
                    }

                    switch (B31)
                    {
                        case "150"://150
                        case "300"://300
                        case "600"://600
                        case "800"://800
                        case "1500"://1500
                        case "2500"://2500
                        case "4500"://4500
                            mATL_RATI = Convert.ToInt32(B31);
                            break;
                    }
                }
                else if (D31[i].InStr("#") != 0)//Number#
                {
                    // This branch works on the untrimmed piece, so only the # sign is removed
                    // before matching.
                    B31 = D31[i].Replace("#", "");
                    switch (B31)
                    {
                        case "150":
                        case "300":
                        case "600":
                        case "800":
                        case "1500":
                        case "2500":
                        case "4500":
                            mATL_RATI = Convert.ToInt32(B31);
                            break;
                    }
                }
                else if (D31[i].InStr("LB") != 0)//NumberLB
                {
                    // Handles "150LB" and similar forms, trimming after LB is removed.
                    B31 = D31[i].Replace("LB", "").Trim();
                    switch (B31)
                    {
                        case "150":
                        case "300":
                        case "600":
                        case "800":
                        case "900":
                        case "1500":
                        case "2500":
                        case "4500":
                            mATL_RATI = Convert.ToInt32(B31);
                            break;
                    }
                }
            }

            // Any "CLASS n" text replaces the token result even when one was found. 1500 is tested
            // before 150 because "CLASS 1500" also contains "CLASS 150".
            if (mATL_DESC.InStr("CLASS 1500") != 0) mATL_RATI = 1500;
            else if (mATL_DESC.InStr("CLASS 300") != 0) mATL_RATI = 300;
            else if (mATL_DESC.InStr("CLASS 600") != 0) mATL_RATI = 600;
            else if (mATL_DESC.InStr("CLASS 900") != 0) mATL_RATI = 900;
            else if (mATL_DESC.InStr("CLASS 150") != 0) mATL_RATI = 150;
            else if (mATL_DESC.InStr("CLASS 2500") != 0) mATL_RATI = 2500;
            else if (mATL_DESC.InStr("CLASS 4500") != 0) mATL_RATI = 4500;

            // Searched only when nothing was found yet, from the largest class down.
            if (mATL_RATI == 0)
            {
                if (mATL_DESC.InStr("4500#") > 0) mATL_RATI = 4500;
                else if (mATL_DESC.InStr("2500#") > 0) mATL_RATI = 2500;
                else if (mATL_DESC.InStr("1500#") > 0) mATL_RATI = 1500;
                else if (mATL_DESC.InStr("900#") > 0) mATL_RATI = 900;
                else if (mATL_DESC.InStr("600#") > 0) mATL_RATI = 600;
                else if (mATL_DESC.InStr("300#") > 0) mATL_RATI = 300;
                else if (mATL_DESC.InStr("150#") > 0) mATL_RATI = 150;
            }

            // Largest first, because "CL1500" also contains "CL150". The underscore form needs the
            // number wrapped on both sides.
            if (mATL_RATI == 0)
            {
                if (mATL_DESC.Contains("CL4500") || mATL_DESC.Contains("_4500_")) mATL_RATI = 4500;
                else if (mATL_DESC.Contains("CL2500") || mATL_DESC.Contains("_2500_")) mATL_RATI = 2500;
                else if (mATL_DESC.Contains("CL1500") || mATL_DESC.Contains("_1500_")) mATL_RATI = 1500;
                else if (mATL_DESC.Contains("CL900") || mATL_DESC.Contains("_900_")) mATL_RATI = 900;
                else if (mATL_DESC.Contains("CL600") || mATL_DESC.Contains("_600_")) mATL_RATI = 600;
                else if (mATL_DESC.Contains("CL300") || mATL_DESC.Contains("_300_")) mATL_RATI = 300;
                else if (mATL_DESC.Contains("CL150") || mATL_DESC.Contains("_150_")) mATL_RATI = 150;
            }

            // Last fallback, used for one licensed company value only. It maps JIS K ratings onto
            // class values. The surrounding spaces mean a JIS rating at the very start or end of
            // the text is not matched.
            if (mATL_RATI == 0 && MyLicense.Company == Companies.FORCE)
            {
                if (mATL_DESC.Contains(" 10K JIS ")) mATL_RATI = 150;
                else if (mATL_DESC.Contains(" 16K JIS ") || mATL_DESC.Contains(" 20K JIS ")) mATL_RATI = 300;
                else if (mATL_DESC.Contains(" 40K JIS ")) mATL_RATI = 600;
            }
        }

        /// <summary>
        /// Reverses an element by swapping its end nodes and negating its offset and reference
        /// vector, so calling it twice restores the record. A sEG_ID of 0 means no segment filter,
        /// and nothing happens if no record matches.
        /// </summary>
        public void ReverseElement(int eL_ID, int sEG_ID)
        {
            int a31 = 0;
            int a32 = 0;

            double b31 = 0;
            double b32 = 0;
            double b33 = 0;

            double c31 = 0;
            double c32 = 0;
            double c33 = 0;

            // A nonzero segment number restricts the match to elements referencing that segment;
            // the first match is the one edited.
            if (sEG_ID != 0)
            {
                var current = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEG_ID && r.EL_ID == eL_ID).FirstOrDefault();
                if (current != null)
                {
                    // Both node numbers are copied before either field is overwritten; assigning
                    // directly would lose the original FROM.
                    a31 = current.EL_TO;
                    a32 = current.EL_FROM;

                    // Example: an element from node 10 to 20 with DX 100 becomes 20 to 10 with DX
                    // -100.
                    b31 = -1 * current.EL_DX;
                    b32 = -1 * current.EL_DY;
                    b33 = -1 * current.EL_DZ;

                    c31 = -1 * current.EL_REF_VX;
                    c32 = -1 * current.EL_REF_VY;
                    c33 = -1 * current.EL_REF_VZ;

                    current.EL_FROM = a31;
                    current.EL_TO = a32;

                    current.EL_DX = b31;
                    current.EL_DY = b32;
                    current.EL_DZ = b33;

                    current.EL_REF_VX = c31;
                    current.EL_REF_VY = c32;
                    current.EL_REF_VZ = c33;
                }
            }
            else
            {
                // Without a segment filter, the first element with this ID in the table is
                // reversed.
                var current = CII_EL_TBLs.Where(r => r.EL_ID == eL_ID).FirstOrDefault();
                if (current != null)
                {
                    a31 = current.EL_TO;
                    a32 = current.EL_FROM;

                    b31 = -1 * current.EL_DX;
                    b32 = -1 * current.EL_DY;
                    b33 = -1 * current.EL_DZ;

                    c31 = -1 * current.EL_REF_VX;
                    c32 = -1 * current.EL_REF_VY;
                    c33 = -1 * current.EL_REF_VZ;

                    current.EL_FROM = a31;
                    current.EL_TO = a32;

                    current.EL_DX = b31;
                    current.EL_DY = b32;
                    current.EL_DZ = b33;

                    current.EL_REF_VX = c31;
                    current.EL_REF_VY = c32;
                    current.EL_REF_VZ = c33;
                }
            }
        }

        /// <summary>
        /// Reverses the first element with this ID whatever its segment, by passing 0 as the
        /// segment number.
        /// </summary>
        public void ReverseElement(int eL_ID)
        {
            ReverseElement(eL_ID, 0);
        }

        #endregion
    }
}

/*
 * Turns the loaded text lines in lStrings into component rows (SOURCE_TBLs), material rows
 * (REF_MATL_TBLs) and numbered coordinate nodes (CII_COOR_TBLs), then reshapes those rows. A first
 * pass reads component records and stops at the first -20 record. A second pass starts on that
 * same line and reads material records until a 999 record. Later passes work only on the shared
 * lists, in a set order: each one relies on the categories, node numbers and component numbers
 * left by the passes before it. New nodes are numbered from the caller's mAXNODE in steps of 10,
 * and merging depends on the dislimit and MERG_TBLs state used after
 * MergeVerySallDifferences_IDF2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

using RalleTro.Tools;
using RalleTro.Extensions;
using Microsoft.Win32;
using System.Xaml;
using Xbim.IO;
using HelixToolkit.Wpf;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        #region SaveTextFileToDB_IDF_M

        /// <summary>
        /// Both bore and coordinate units are set to "MM" by this method, and isFeetOri ends true
        /// only when a 301 record was read. mAXNODE comes back as the last node number handed out,
        /// so a caller can keep numbering from it.
        /// </summary>
        private void SaveTextFileToDB_IDF_M(ref int mAXNODE, ref string uNITS_BORE, ref string uNITS_CO_ORDS, ref string uNITS_WEIGHT, ref bool isFeetOri)
        {
            int sOURCE_CATEN = 0, sOUR_COMP_NO = 0, elemNo;
            int mATL_ID = 0, mATL_IDprev = 0, rating;
            string sOUR_CONTENTS = "", mATL_ITEM_CODE = "", mATL_DESC = "", mATL_TAG = "";
            double coorX = 0, coorY = 0, coorZ = 0, shiftX = 0, shiftY = 0, shiftZ = 0;
            string sOUR_COORD = "", sOUR_COORD2 = "", weight = "";
            double sOUR_PSIZEN = 0;
            int i, k, k1;
            string desc, s, s2;
            // One text buffer for each of the -80 to -89 material records. They are emptied at
            // every -20 record, so values never carry from one material to the next.
            string mATL_COMP_80 = "", mATL_COMP_81 = "", mATL_COMP_82 = "", mATL_COMP_83 = "", mATL_COMP_84 = "", mATL_COMP_85 = "", mATL_COMP_86 = "", mATL_COMP_87 = "", mATL_COMP_88 = "", mATL_COMP_89 = "";

            bool hasUnit = false;
            int jj;
            int ii = 0;
            int n;
            string[] arr;
            string[] cATE_TBLs;
            List<string> sOUR_CATES2;
            List<string> delFID_LNs;
            // Filled by reference through MergeVerySallDifferences_IDF2 and then used as the
            // largest distance at which two nodes from MERG_TBLs are merged.
            double dislimit;

            dislimit = 0.0;
            isFeetOri = false;  // feet format
            #region S10 INITIALISE VARIABLES
            // k1 is only passed on to GetCoordinatesFromString_IDF_M. It is 1 when NorthDir is
            // "-Z" and 0 for any other value.
            if (NorthDir == "-Z")
                k1 = 1;
            else
                k1 = 0;
            // Both units are fixed to "MM" before the test below, so UNITS_CII becomes "SI-KPA" on
            // every call.
            uNITS_CO_ORDS = "MM";
            uNITS_BORE = "MM";

            if (uNITS_CO_ORDS == "MM")
                UNITS_CII = "SI-KPA";
            else
                UNITS_CII = "ENGLISH";

            // These two lists are rebuilt from scratch on each call. Every component row created
            // later gets SOUR_FID = FILE_ID, so all rows here share one file id.
            SOURCE_TBLs.Clear();
            CII_COOR_TBLs.Clear();

            string t = "0";
            string p = "IN";

            // Reads the third line and splits it on spaces. If it has at least 13 tokens and the
            // 13th ends in "2", p becomes "MM"; otherwise p stays "IN". p is handed to
            // GetDataFromIDF for every geometry record.
            desc = lStrings[2];
            arr = desc.Split2(' ');
            if (arr.Count() > 12)
            {
                t = arr[12];
                if (t.Right(1) == "2")
                {
                    p = "MM";
                }
            }
            // Holds tag text keyed by material id while the component section is read. The
            // material pass then copies each tag onto the REF_MATL_TBL row whose counted MATL_ID
            // equals that key.
            List<MATL_TAG> mATL_TAGs = new List<MATL_TAG>();
            #endregion

            #region S20 Find Massage TEXT variables
            // i is 1-based, and SOUR_LN stores it, so row line numbers are 1-based. The loop
            // breaks on the first -20 record. If there is none, i ends at Length + 1 and the
            // material pass below does nothing.
            for (i = 1; i <= lStrings.Length; i++)
            {
                // TrimEnd with an empty char array strips trailing white space.
                desc = (lStrings[i - 1]).TrimEnd(new char[] { });
                // The record code is in the first five characters. A blank or non-numeric code
                // becomes -10000, which still passes the filter below and is handled like any
                // other record that is not a continuation.
                if (desc.Left(5).Trim() != "")
                {
                    s = desc.Left(5).Trim();
                    if (s.IsNumeric())
                        elemNo = Convert.ToInt32(s);
                    else
                        elemNo = -10000;
                }
                else
                    elemNo = -10000;

                // Codes 1 to 4 and codes above 301 are skipped entirely. Every other code,
                // including the -10000 fallback, is processed.
                if (elemNo <= 0 || (elemNo > 4 && elemNo <= 301))
                {
                    if (elemNo == -20)
                    {
                        // The -20 record marks where the material section begins. Its line is read
                        // again by the second pass, which restarts on this same line.
                        mATL_ITEM_CODE = desc.Mid(7, desc.Length - 6);
                        sOURCE_CATEN = elemNo;
                        break;
                    }
                    // A -1 line continues the previous record. It adds 13 characters from position
                    // 7 to the current contents and does not start a new row.
                    if (elemNo == -1)
                        sOUR_CONTENTS = sOUR_CONTENTS + desc.Mid(7, 13);
                    else
                    {
                        // Reads the global shift in metres and converts it to millimetres. For
                        // example, "300 1.5 2 0" gives shiftX 1500, shiftY 2000 and shiftZ 0.
                        if (elemNo == 300)
                        {
                            arr = desc.Split2(' ');
                            shiftX = Convert.ToDouble(arr[1]) * 1000;
                            shiftY = Convert.ToDouble(arr[2]) * 1000;
                            shiftZ = Convert.ToDouble(arr[3]) * 1000;
                        }
                        else if (elemNo == 301)
                        {
                            arr = desc.Split2(' ');
                            // Reads the shift in feet, using 1 ft = 304.8 mm, so a value of 2
                            // becomes 609.6. It also flags the file as feet-based.
                            shiftX = Convert.ToDouble(arr[1]) * 304.8;
                            shiftY = Convert.ToDouble(arr[2]) * 304.8;
                            shiftZ = Convert.ToDouble(arr[3]) * 304.8;
                            isFeetOri = true;
                        }
                        else
                        {
                            // A new row and a new component number start only for records at least
                            // 7 characters long. A shorter record updates the row opened by an
                            // earlier line.
                            if (desc.Length >= 7)  // work array length with spces
                            {
                                SOURCE_TBLs.Add(new SOURCE_TBL());
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                sOUR_CONTENTS = desc.Mid(7, desc.Length - 6);
                            }
                        }
                    }
                    // Builds a tag over several lines. A -22 record starts it, and a -1 line
                    // extends it only while the last non-continuation code was -22. Any other
                    // record flushes the pending tag, cleaned of "$" and spaces, so "AB$ 12"
                    // becomes "AB-12".
                    if (elemNo == -22)
                    {
                        mATL_TAG = desc.Mid(7, desc.Length - 6);
                    }
                    else if (elemNo == -1)
                    {
                        if (sOURCE_CATEN == -22)
                        {
                            mATL_TAG = mATL_TAG + desc.Mid(7, desc.Length - 6);
                        }
                    }
                    else
                    {
                        if (!(mATL_TAG == ""))
                        {
                            // The flush happens before this line's own weight data is read further
                            // down. The tag therefore goes to the material id of an earlier
                            // record, not to the one on this line.
                            if (mATL_ID > 0)
                            {
                                mATL_TAGs.Add(new MATL_TAG() { MID = mATL_ID, TAG = mATL_TAG.Replace("$", "-").Replace(" ", "") });
                                mATL_TAG = "";
                            }
                            else
                            {
                                // When no current material id is set, a pending tag is kept until
                                // one of the codes 76, 91, 93 or 96 appears. It is then stored
                                // under the last positive id seen.
                                if ((elemNo == 76 || elemNo == 91 || elemNo == 93 || elemNo == 96))
                                {
                                    mATL_TAGs.Add(new MATL_TAG() { MID = mATL_IDprev, TAG = mATL_TAG.Replace("$", "-").Replace(" ", "") });
                                    mATL_TAG = "";
                                }

                            }
                        }
                    }

                    // This updates the newest row even on continuation and shift lines. SOUR_LN
                    // therefore ends up as the last line belonging to that row.
                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_FID = FILE_ID;
                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_LN = i;
                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COMP_NO = sOUR_COMP_NO;
                    // These codes leave the row's category number unchanged, so a continuation or
                    // a shift line never overwrites the code of the record it follows.
                    if (elemNo != -1 && elemNo != -33 && elemNo != -36 && elemNo != 300 && elemNo != 301)
                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATEN = elemNo;
                    // sOURCE_CATEN keeps the last code that was not a continuation. The switch
                    // below and the tag logic use it to treat -1 lines as part of that record.
                    if (elemNo != -1)
                        sOURCE_CATEN = elemNo;
                    SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CONTENTS = sOUR_CONTENTS;
                    // Only these negative codes get a fixed text category here. Codes 0 to 299 get
                    // theirs from the weight fields further down, and other codes keep whatever
                    // the row already has.
                    switch (sOURCE_CATEN)
                    {
                        case -6:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "LNNO_6";
                            break;
                        case -7:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "LNNO_7";
                            break;
                        case -26:
                        case -11:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "CLSS";
                            break;
                        case -31:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "NOZZLE";
                            break;
                        case -37:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "COMMENT";
                            break;
                        case -30:
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "CONTINUE";
                            break;
                    }
                    // Only codes 0 to 299, except 115, carry geometry, and a line that trims to
                    // "0" is skipped. GetDataFromIDF returns the coordinates, size and weight
                    // string, and sets hasUnit.
                    if (elemNo >= 0 && elemNo < 300 && elemNo != 115 && desc.Trim() != "0")
                    {
                        GetDataFromIDF(desc, ref sOUR_COORD, ref sOUR_COORD2, ref sOUR_PSIZEN, ref weight, ref hasUnit, p);
                        if (hasUnit)
                        {
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COORD = sOUR_COORD;
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_COORD2 = sOUR_COORD2;
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN = sOUR_PSIZEN;
                            // PSIZEN2 starts equal to the first size. The reducer pass later
                            // replaces it with the size of the component that follows.
                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN2 = SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_PSIZEN;
                            // The weight string must split into exactly five comma fields.
                            // Otherwise the row keeps no material id, weight or category from this
                            // step.
                            arr = weight.Split2(',');

                            if (arr.Length - 1 == 4)
                            {
                                // A material field of four or more characters keeps only its last
                                // three. For example, "1012" gives id 12, while "7" stays 7.
                                if (arr[0].Length >= 4)
                                    mATL_ID = Convert.ToInt32(arr[0].Right(3));
                                else
                                    mATL_ID = Convert.ToInt32(arr[0]);
                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_WGT = Convert.ToDouble(arr[1] != "" ? arr[1] : "0");

                                SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_MATL_ID = mATL_ID;
                                // Remembers the last positive id so that a tag flushed while the
                                // current id is 0 can still be attached.
                                if (mATL_ID > 0)
                                    mATL_IDprev = mATL_ID;
                                s2 = arr[2];
                                // The reference flag is set only when the third field has exactly
                                // seven characters and starts with "11".
                                if (s2.Length == 7)
                                {
                                    if (s2.Left(2) == "11")
                                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_ISREF = true;
                                }
                                switch (elemNo)
                                {
                                    // Codes 100 and 110 get fixed categories. Support (150) and
                                    // rest (149) rows fall back to "SUPP" or "REST" when the
                                    // category field is empty, and support also maps "SPAN" to
                                    // "SUPP". Every other code takes the category straight from
                                    // the fourth field.
                                    case 100:
                                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "PIPE";
                                        break;
                                    case 110:
                                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "GASK";
                                        break;
                                    case 150:
                                        if (arr[3] == "" || arr[3] == "SPAN")
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "SUPP";
                                        else
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = arr[3];
                                        // For supports, the fifth field is split on a space. When
                                        // it has exactly two parts, the second becomes the
                                        // direction, so "A B" gives "B".
                                        arr = arr[4].Split2(" ");
                                        if (arr.Length == 2)
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_DIR = arr[1];
                                        break;
                                    case 149:
                                        if (arr[3] == "")
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = "REST";
                                        else
                                            SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = arr[3];
                                        break;
                                    default:
                                        SOURCE_TBLs[SOURCE_TBLs.Count - 1].SOUR_CATE = arr[3];
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region S30 Find Massage L-Name variables

            // After the break, i is the 1-based number of the -20 line, so k = i - 1 is the
            // 0-based index of that same line. The material pass starts there.
            k = i - 1;
            // jj numbers the materials 1, 2, 3 … in the order of their -20 records. These are the
            // ids matched against the tag keys and later against SOUR_MATL_ID.
            jj = 0;
            while (k <= lStrings.Length - 1)
            {
                // Each line is cut or padded to exactly 19 characters. The payload after the code
                // is therefore a fixed-width field, and values spread over several lines are
                // joined 13 characters at a time.
                desc = (lStrings[(k)]).TrimEnd(new char[] { });
                if (desc.Length > 19)
                    desc = desc.Left(19);
                else if (desc.Length < 19)
                    desc = desc + new string(' ', 19 - desc.Length);

                if (!(desc.Left(5).Trim() == "") && desc.Length > 6)
                {
                    // Unlike the first pass, a non-numeric code here is not caught.
                    // Convert.ToInt32 throws a FormatException.
                    elemNo = Convert.ToInt32(desc.Left(5).Trim());
                    #region L50 global Loop
                    // 999 ends the material section, and any lines after it are ignored.
                    if (elemNo == 999)
                    {
                        break;
                    };
                    // Each -20 record opens a new material row, gives it the next counted id and
                    // the tag stored under that id, if any, and records its 1-based line. It then
                    // empties all -80 to -89 buffers.
                    if (elemNo == -20)
                    {
                        REF_MATL_TBLs.Add(new REF_MATL_TBL());
                        jj++;
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_FID = FILE_ID;
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ID = jj;
                        MATL_TAG tag = mATL_TAGs.FirstOrDefault(x => x.MID == jj);
                        if (tag != null)
                        {
                            REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_TAG = tag.TAG;
                        }
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_LN = k + 1;
                        sOURCE_CATEN = elemNo;
                        mATL_COMP_80 = mATL_COMP_81 = mATL_COMP_82 = mATL_COMP_83 = mATL_COMP_84 = mATL_COMP_85 = mATL_COMP_86 = mATL_COMP_87 = mATL_COMP_88 = mATL_COMP_89 = "";
                    }
                    // Each payload goes to the buffer for its code. A -1 line is appended to the
                    // buffer of the last non-continuation code, held in sOURCE_CATEN.
                    if (!(elemNo != -20))
                        mATL_ITEM_CODE = desc.Mid(7, desc.Length - 6);
                    else if (!(elemNo != -21))
                        mATL_DESC = desc.Mid(7, desc.Length - 6);
                    else if (!(elemNo != -80))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_80 = s;
                    }
                    else if (!(elemNo != -81))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_81 = s;
                    }
                    else if (!(elemNo != -82))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_82 = s;
                    }
                    else if (!(elemNo != -83))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_83 = s;
                    }
                    else if (!(elemNo != -84))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_84 = s;
                    }
                    else if (!(elemNo != -85))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_85 = s;
                    }
                    else if (!(elemNo != -86))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_86 = s;
                    }
                    else if (!(elemNo != -87))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_87 = s;
                    }
                    else if (!(elemNo != -88))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_88 = s;
                    }
                    else if (!(elemNo != -89))
                    {
                        s = desc.Mid(7, desc.Length - 6);
                        mATL_COMP_89 = s;
                    }
                    else if (!(elemNo != -1))
                    {
                        if (!(sOURCE_CATEN != -20))
                            mATL_ITEM_CODE = mATL_ITEM_CODE + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -21))
                            mATL_DESC = mATL_DESC + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -80))
                            mATL_COMP_80 = mATL_COMP_80 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -81))
                            mATL_COMP_81 = mATL_COMP_81 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -82))
                            mATL_COMP_82 = mATL_COMP_82 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -83))
                            mATL_COMP_83 = mATL_COMP_83 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -84))
                            mATL_COMP_84 = mATL_COMP_84 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -85))
                            mATL_COMP_85 = mATL_COMP_85 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -86))
                            mATL_COMP_86 = mATL_COMP_86 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -87))
                            mATL_COMP_87 = mATL_COMP_87 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -88))
                            mATL_COMP_88 = mATL_COMP_88 + desc.Mid(7, 13);
                        else if (!(sOURCE_CATEN != -89))
                            mATL_COMP_89 = mATL_COMP_89 + desc.Mid(7, 13);
                    }

                    #endregion
                    // After every line, the current material row is overwritten with the buffers
                    // built so far. The last line of a material therefore leaves its complete
                    // text.
                    if (elemNo != -1)
                        sOURCE_CATEN = elemNo;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_ITEM_CODE = mATL_ITEM_CODE;
                    REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_DESC = mATL_DESC;
                    // Component texts are cut to 25 characters. A buffer that is blank in those 25
                    // characters is not written, so the row keeps its earlier value.
                    if (mATL_COMP_80.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_80 = mATL_COMP_80.Left(25);
                    if (mATL_COMP_81.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_81 = mATL_COMP_81.Left(25);
                    if (mATL_COMP_82.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_82 = mATL_COMP_82.Left(25);
                    if (mATL_COMP_83.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_83 = mATL_COMP_83.Left(25);
                    if (mATL_COMP_84.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_84 = mATL_COMP_84.Left(25);
                    if (mATL_COMP_85.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_85 = mATL_COMP_85.Left(25);
                    if (mATL_COMP_86.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_86 = mATL_COMP_86.Left(25);
                    if (mATL_COMP_87.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_87 = mATL_COMP_87.Left(25);
                    if (mATL_COMP_88.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_88 = mATL_COMP_88.Left(25);
                    if (mATL_COMP_89.Left(25).Trim() != "")
                        REF_MATL_TBLs[REF_MATL_TBLs.Count - 1].MATL_COMP_89 = mATL_COMP_89.Left(25);
                }
                k++;
            }
            #endregion
            // For one licensed company value only: nozzle rows flagged as valves are dropped. Rows
            // with category code 62, 991 or 992 whose file id and line match a material row's file
            // id and line are recategorised as TEFL.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "NOZZLE" & x.IsValve);
                var r1_1 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATEN == 62 || x.SOUR_CATEN == 991 || x.SOUR_CATEN == 992)
                           join b in REF_MATL_TBLs on new { sOUR_FID = a.SOUR_FID, sOURCE_LN = a.SOUR_LN } equals new { sOUR_FID = b.MATL_FID, sOURCE_LN = b.MATL_LN }
                           select new { a.SOUR_FID, a.SOUR_LN };
                foreach (var r1_1A in r1_1)
                {
                    // First() assumes the row found by the join is still present. It was taken
                    // from SOURCE_TBLs just before, and nothing is removed inside this loop.
                    var source_tbl = SOURCE_TBLs.Where(x => x.SOUR_LN == r1_1A.SOUR_LN & x.SOUR_FID == r1_1A.SOUR_FID).First();
                    source_tbl.SOUR_CATE = "TEFL";

                    source_tbl = SOURCE_TBLs.Where(x => x.SOUR_LN == r1_1A.SOUR_LN & x.SOUR_FID == r1_1A.SOUR_FID + 1).OrderBy(x => x.SOUR_LN).ThenBy(x => x.SOUR_FID).FirstOrDefault();
                    if (source_tbl != null) source_tbl.SOUR_CATE = "TEFL";

                    source_tbl = SOURCE_TBLs.Where(x => x.SOUR_LN == r1_1A.SOUR_LN & x.SOUR_FID == r1_1A.SOUR_FID + 2).OrderBy(x => x.SOUR_LN).ThenBy(x => x.SOUR_FID).FirstOrDefault();
                    if (source_tbl != null) source_tbl.SOUR_CATE = "TEFL";
                }
            }

            #region L100 Find pipe_m data

            // Right(Length - n).Left(1) picks the character at zero-based index n. A pipe row is
            // therefore dropped when its contents have "A" at index 0, 2 or 4, or "X" or "I" at
            // index 5.
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "PIPE" &
                                      ((x.SOUR_CONTENTS.Right(x.SOUR_CONTENTS.Length - 2).Left(1) == "A") |
                                        (x.SOUR_CONTENTS.Right(x.SOUR_CONTENTS.Length - 4).Left(1) == "A") |
                                        (x.SOUR_CONTENTS.Right(x.SOUR_CONTENTS.Length - 5).Left(1) == "X") |
                                        (x.SOUR_CONTENTS.Right(x.SOUR_CONTENTS.Length - 5).Left(1) == "I") |
                                        (x.SOUR_CONTENTS.Left(1) == "A")
                                      ));

            foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE").ToList())
            {
                // Overwrites characters 2 to 6 of a pipe's contents with ".1/2-" while keeping the
                // first character and the rest of the string. The removal above tests characters
                // at fixed positions of the original text.
                item.SOUR_CONTENTS = item.SOUR_CONTENTS.Left(1) + ".1/2-" + item.SOUR_CONTENTS.Right(item.SOUR_CONTENTS.Length - 6);
            }

            #endregion

            #region L102 Carry the following component size to reducers
            var q6 = from a in SOURCE_TBLs.OrderBy(x => x.SOUR_LN).ThenBy(x => x.SOUR_FID)
                     where a.SOUR_CATE != "REDUCER" & a.SOUR_PSIZEN > 0
                     select new { a.SOUR_FID, a.SOUR_LN, a.SOUR_PSIZEN };
            foreach (var r in q6)
            {
                var reducer = SOURCE_TBLs.Where(x => x.SOUR_CATE == "REDUCER" & x.SOUR_FID == r.SOUR_FID & x.SOUR_LN == r.SOUR_LN - 1).FirstOrDefault();
                if (reducer != null)
                    reducer.SOUR_PSIZEN2 = r.SOUR_PSIZEN;
            }
            #endregion

            #region L104 Set ratings of rated materials
            // Joins each material to the rows that use it, by file and material id, and each row's
            // category to the library category table. Distinct keeps one entry per category,
            // rating and description combination.
            var q7 = (from a in REF_MATL_TBLs
                      join b in SOURCE_TBLs on new { fID = a.MATL_FID, mID = a.MATL_ID } equals new { fID = b.SOUR_FID, mID = b.SOUR_MATL_ID }
                      join c in LIB_IDF_CATES.IDF_CATES_TBLs on b.SOUR_CATE equals c.IDFC_CLASS
                      select new { b.SOUR_CATE, a.MATL_RATI, a.MATL_DESC, c.IDFC_ISRB }).Distinct();
            n = 0;
            foreach (var r in q7)
            {
                rating = 0;
                if (r.SOUR_CATE == "PIPE")
                    continue;
                // Pipes and categories whose library entry has IDFC_ISRB false never receive a
                // rating.
                if (!r.IDFC_ISRB)
                    continue;
                // A stored rating wins. Only when it is 0 is the rating read from the description
                // by GetRating, and a result of 0 leaves the materials unchanged.
                if (r.MATL_RATI == 0)
                    GetRating(r.MATL_DESC, ref rating);
                else
                    rating = r.MATL_RATI;
                if (rating > 0)
                {
                    n++;
                    // The rating and category go to every material with the same description, not
                    // only the one in the joined row.
                    foreach (var item in REF_MATL_TBLs.Where(x => x.MATL_DESC == r.MATL_DESC))
                    {
                        item.MATL_CATE = r.SOUR_CATE;
                        item.MATL_RATI = rating;
                    }
                }
            }
            #endregion

            #region L106 Generate nodes from coordinates
            // Gathers every start and end coordinate text, each with the size at that end. Union
            // drops entries where line, text, size and file are all identical.
            var q8 = (from a in SOURCE_TBLs
                      where !string.IsNullOrEmpty(a.SOUR_COORD)
                      select new { a.SOUR_LN, COORD = a.SOUR_COORD, PSIZEN = a.SOUR_PSIZEN, a.SOUR_FID })
                     .Union(from a in SOURCE_TBLs
                            where !string.IsNullOrEmpty(a.SOUR_COORD2)
                            select new { a.SOUR_LN, COORD = a.SOUR_COORD2, PSIZEN = a.SOUR_PSIZEN2, a.SOUR_FID });
            // Points are grouped by exact text, so the same point written two different ways gives
            // two separate nodes. Groups are ordered by their first line, so node numbers rise in
            // file order, and each node keeps the largest size seen at it.
            var q9 = from a in q8
                     group a by a.COORD into g
                     orderby g.Min(x => x.SOUR_LN), g.Min(x => x.SOUR_FID)
                     select new { COORD = g.Key, MAX_PSIZE = g.Max(x => x.PSIZEN), SOUR_LN = g.Min(x => x.SOUR_LN) };
            foreach (var r in q9)
            {
                // A node is created only when the coordinate text parses, signalled by a return of
                // 1, after the shift and the k1 flag are applied. Numbers step by 10, so with
                // mAXNODE at 0 the first three nodes are 10, 20 and 30.
                if (GetCoordinatesFromString_IDF_M(r.COORD, shiftX, shiftY, shiftZ, ref coorX, ref coorY, ref coorZ, k1) == 1)
                {
                    mAXNODE = mAXNODE + 10;
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mAXNODE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = coorX;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = coorY;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = coorZ;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = r.MAX_PSIZE;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_FID = FILE_ID;
                    // Every row with this text at either end gets the node number on that end.
                    // Ends that failed to parse keep a null node, and the ELBW and PIPE removals
                    // below rely on that.
                    foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_COORD == r.COORD | x.SOUR_COORD2 == r.COORD))
                    {
                        if (item.SOUR_COORD == r.COORD)
                            item.SOUR_NODE = mAXNODE;
                        if (item.SOUR_COORD2 == r.COORD)
                            item.SOUR_NODE2 = mAXNODE;
                    }
                }
            }
            #endregion

            // dislimit comes back by reference from this call and bounds the merge loop that
            // follows.
            MergeVerySallDifferences_IDF2(uNITS_CO_ORDS, ref dislimit);

            #region L250 Connect singlen consecutive PIPE SEAM TRACING

            n = 0;
            jj = 0;
            do
            {
                #region M10 Regenerate nodes to fit FABW, FABW Branches and ELBWs
                // Re-run on every pass of the do loop. It finds merge rows joining two different
                // existing nodes whose straight-line distance is within dislimit, and orders them
                // by the node that will be removed.
                var q25 = from m in MERG_TBLs.Where(x => x.MERG_FROM1 > 0 && x.MERG_FROM2 > 0 && x.MERG_FROM1 != x.MERG_FROM2)
                          join c1 in CII_COOR_TBLs on m.MERG_FROM1 equals c1.COOR_NODE
                          join c2 in CII_COOR_TBLs on m.MERG_FROM2 equals c2.COOR_NODE
                          where Math.Sqrt(Math.Pow(c1.COOR_X - c2.COOR_X, 2) + Math.Pow(c1.COOR_Y - c2.COOR_Y, 2) + Math.Pow(c1.COOR_Z - c2.COOR_Z, 2)) <= dislimit
                          orderby c2.COOR_NODE
                          select new { NODE1 = c1.COOR_NODE, NODE2 = c2.COOR_NODE, c2.COOR_FID };
                jj = q25.Count();
                foreach (var r25 in q25)
                {
                    n++;
                    // The second node is deleted and every row end that pointed at it is moved to
                    // the first node. Because that node no longer exists, the same pair cannot
                    // join again, so the loop ends once no close pair remains.
                    CII_COOR_TBLs.RemoveAll(CII_COOR_TBL => CII_COOR_TBL.COOR_NODE == r25.NODE2);
                    var r251 = from a in SOURCE_TBLs.Where(x => (x.SOUR_NODE == r25.NODE2))
                               select new { a };
                    foreach (var r251A in r251)
                        r251A.a.SOUR_NODE = r25.NODE1;

                    var r252 = from a in SOURCE_TBLs.Where(x => x.SOUR_NODE2 == r25.NODE2)
                               select new { a };
                    foreach (var r252A in r252)
                        r252A.a.SOUR_NODE2 = r25.NODE1;
                    // The first merge row naming the removed node as its second node is cleared to
                    // 0. This keeps it from joining again.
                    var r253 = MERG_TBLs.Where(x => (x.MERG_FROM2 == r25.NODE2)).FirstOrDefault();
                    if (r253 != null)
                        r253.MERG_FROM2 = 0;
                    // Any other merge row still naming the removed node is pointed at the
                    // surviving node. The break then ends this pass so the do loop can query the
                    // rewritten merge rows afresh.
                    var r254 = MERG_TBLs.Where(x => (x.MERG_FROM1 == r25.NODE2) | (x.MERG_FROM2 == r25.NODE2));
                    if (r254.Count() > 0)
                    {
                        foreach (var r254A in r254)
                        {
                            if (r254A.MERG_FROM1 == r25.NODE2)
                                r254A.MERG_FROM1 = r25.NODE1;
                            else
                                r254A.MERG_FROM2 = r25.NODE1;
                        }
                        break;
                    }
                }
                #endregion
            } while (jj > 0);
            //
            do
            {
                // The file-id bounds allow only 601 and 602. Since every row carries FILE_ID, this
                // selects reducers with both ends connected only when the current file id is 601
                // or 602.
                var q26 = SOURCE_TBLs.Where(x => (x.SOUR_CATE == "REDUCER") & x.SOUR_FID > 600 & x.SOUR_FID <= 602 & x.SOUR_NODE > 0 & x.SOUR_NODE2 > 0);
                jj = q26.Count();
                foreach (var r26 in q26)
                {
                    // Such a reducer becomes an elbow with code 35. The row on the line before it,
                    // in file 601, becomes an elbow with code 36.
                    r26.SOUR_CATE = "ELBW";
                    r26.SOUR_CATEN = 35;
                    var r260 = SOURCE_TBLs.Where(x => (x.SOUR_FID == 601) & x.SOUR_LN == r26.SOUR_LN - 1).FirstOrDefault();
                    if (r260 != null)
                    {
                        if (r260.SOUR_CATE != "ELBW") r260.SOUR_CATE = "ELBW";
                        r260.SOUR_CATEN = 36;
                    }

                    // Looks for an elbow on this line whose end node is where another elbow
                    // starts. With exactly one such pair, rows starting at that second elbow's end
                    // are moved to this reducer's end, and the second elbow row is deleted.
                    var q27 = from a in SOURCE_TBLs.Where(x => (x.SOUR_CATE == "ELBW") & x.SOUR_CATEN == 35 & x.SOUR_LN == r26.SOUR_LN)
                              join b in SOURCE_TBLs.Where(x => (x.SOUR_CATE == "ELBW")) on a.SOUR_NODE2 equals b.SOUR_NODE
                              select new { SOUR_NODEN = a.SOUR_NODE.GetValueOrDefault(), BL_NODEN = b.SOUR_NODE2.GetValueOrDefault(), BL_FID = b.SOUR_FID, BL_LN = b.SOUR_LN };

                    if (q27.Count() == 1)
                    {
                        var r27 = q27.FirstOrDefault();

                        foreach (var r27_1 in SOURCE_TBLs.Where(x => (x.SOUR_NODE == r27.BL_NODEN)))
                            r27_1.SOUR_NODE = r26.SOUR_NODE2;

                        SOURCE_TBLs.RemoveAll(x => x.SOUR_FID == r27.BL_FID & x.SOUR_LN == r27.BL_LN);

                        // The break is needed because RemoveAll has just changed SOURCE_TBLs while
                        // q26 is enumerating it. Continuing the foreach would throw
                        // InvalidOperationException, so the do loop restarts the query instead.
                        break;
                    }
                }
            } while (jj > 0);
            // Only ELBW and PIPE rows with a missing or zero node are removed here.
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "ELBW" & (x.SOUR_NODE == null | x.SOUR_NODE == 0 |
                        x.SOUR_NODE2 == null | x.SOUR_NODE2 == 0));
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "PIPE" & (x.SOUR_NODE == null | x.SOUR_NODE == 0 |
                x.SOUR_NODE2 == null | x.SOUR_NODE2 == 0));
            #endregion

            #region L255 Join ELBWs with the reducers that follow them
            // Where an elbow ends at the node a reducer starts from, both rows are marked ELBW.
            // Afterwards, any elbow whose two ends are the same node, for example after merging,
            // is dropped.
            var q28 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "ELBW")
                      join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "REDUCER") on a.SOUR_NODE2 equals b.SOUR_NODE
                      select new { SOURCE_TBL1 = a, SOURCE_TBL2 = b };
            foreach (var r28 in q28.ToList())
            {
                r28.SOURCE_TBL1.SOUR_CATE = "ELBW";
                r28.SOURCE_TBL2.SOUR_CATE = "ELBW";
            }
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "ELBW" & x.SOUR_NODE == x.SOUR_NODE2);
            #endregion

            #region L110 Restframe components' restrian number will be overwritten by Support number
            cATE_TBLs = new string[] { "TEBW", //TEE_SPH_HL
                                        "TEFL", //TEE_
                                        "TESW", //TEE_SS
                                        "TESC", //TEE_SOQ
                                        "TEPL", //TEE_RED
                                        "Y1BW" //TEE_BW

            };
            var q2 = from a in SOURCE_TBLs.Where(x => cATE_TBLs.Contains(x.SOUR_CATE))
                     join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "TEBW") on a.SOUR_FID equals b.SOUR_FID
                     where Math.Abs(a.SOUR_LN - b.SOUR_LN) <= 3 & a.SOUR_COMP_NO != b.SOUR_COMP_NO
                     select new { COMP1 = a.SOUR_COMP_NO, COMP2 = b.SOUR_COMP_NO };

            foreach (var r in q2)
                foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == "TEBW" & x.SOUR_COMP_NO == r.COMP2))
                    item.SOUR_COMP_NO = r.COMP1;
            //
            cATE_TBLs = new string[] { "CRBW", //CRS_BW
                                        "CRFL"}; //CRS_
            // The same grouping for crosses: CRFL rows within three lines of a CRBW take the
            // CRBW's component number.
            var q3 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[0])
                     join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[1]) on a.SOUR_FID equals b.SOUR_FID
                     where Math.Abs(a.SOUR_LN - b.SOUR_LN) <= 3
                     select new { COMP1 = a.SOUR_COMP_NO, COMP2 = b.SOUR_COMP_NO };

            foreach (var r in q3)
                foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[1] & x.SOUR_COMP_NO == r.COMP2))
                    item.SOUR_COMP_NO = r.COMP1;

            //

            cATE_TBLs = new string[] { "TERF", //Stiffened ring
                                        "TESO"}; //STRS_XH TEE_
            // A TERF is paired with any TERF or TESO at the same node and coordinate text, on the
            // same line or up to three lines earlier. TERF rows at that node then take the
            // partner's component number. A TERF always matches itself at distance 0.
            var q4 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[0])
                     join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[0] | x.SOUR_CATE == cATE_TBLs[1]) on new { nODE = a.SOUR_NODE, cOORD = a.SOUR_COORD } equals new { nODE = b.SOUR_NODE, cOORD = b.SOUR_COORD }
                     where a.SOUR_LN - b.SOUR_LN >= 0 & Math.Abs(a.SOUR_LN - b.SOUR_LN) <= 3
                     select b;
            foreach (var r in q4)
                foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == cATE_TBLs[0] & x.SOUR_NODE == r.SOUR_NODE))
                    item.SOUR_COMP_NO = r.SOUR_COMP_NO;
            #endregion

            #region L120 Connect PIPE 110-116 using RefNo

            // Node-name rows are rebuilt on each call, with ids counted from 1 by ii.
            REF_NODENAME_TBLs.Clear();

            // Pipes from files 111 to 115, in line order. These bounds again test the FILE_ID that
            // all rows share.
            var q10 = from a in SOURCE_TBLs.Where(x => (x.SOUR_CATE == "PIPE") & x.SOUR_FID > 110 & x.SOUR_FID < 116).OrderBy(x => x.SOUR_LN).ThenBy(x => x.SOUR_FID)
                      select new { a.SOUR_FID, a.SOUR_LN, a.SOUR_CONTENTS };
            foreach (var r10 in q10)
            {
                // Takes the row with the same contents from the highest lower file id in that
                // range. If no such row exists, the else branch falls back to the earliest row
                // with the same contents in any file.
                var r190 = SOURCE_TBLs.Where(x => x.SOUR_FID > 110 & x.SOUR_FID < 116 & x.SOUR_CONTENTS == r10.SOUR_CONTENTS & x.SOUR_FID < r10.SOUR_FID).OrderByDescending(x => x.SOUR_FID).FirstOrDefault();
                SOURCE_TBL r10a = null, r10b = null;
                if (r190 != null)
                {
                    r10a = SOURCE_TBLs.Where(x => x.SOUR_FID == 110 & x.SOUR_CONTENTS == r190.SOUR_CONTENTS).FirstOrDefault();
                    r10b = SOURCE_TBLs.Where(x => x.SOUR_FID == 111 & x.SOUR_CONTENTS == r190.SOUR_CONTENTS).FirstOrDefault();
                    // A node name is recorded only when file 110 or file 111 has no row with these
                    // contents. It uses the start node when the 110 row is missing and the end
                    // node otherwise. Convert.ToInt32 turns a null node into 0.
                    if ((r10a == null) || (r10b == null))
                    {
                        ii = ii + 1;
                        REF_NODENAME_TBLs.Add(new REF_NODENAME_TBL()
                        {
                            NNAM_ID = ii,
                            NNAM_NODE = r10a == null ? Convert.ToInt32(r190.SOUR_NODE) : Convert.ToInt32(r190.SOUR_NODE2),
                            NNAM_NODE_ORG = r10a == null ? Convert.ToInt32(r190.SOUR_NODE) : Convert.ToInt32(r190.SOUR_NODE2),
                            NNAM_ORG = r10.SOUR_CONTENTS
                        });
                    }
                }
                else
                {
                    var r11 = SOURCE_TBLs.Where(x => x.SOUR_CONTENTS == r10.SOUR_CONTENTS).OrderBy(x => x.SOUR_LN).FirstOrDefault();
                    SOURCE_TBL r11a = null, r11b = null;
                    if (r11 != null)
                    {
                        r11a = SOURCE_TBLs.Where(x => x.SOUR_FID == 110 & x.SOUR_CONTENTS == r11.SOUR_CONTENTS).FirstOrDefault();
                        r11b = SOURCE_TBLs.Where(x => x.SOUR_FID == 111 & x.SOUR_CONTENTS == r11.SOUR_CONTENTS).FirstOrDefault();
                        if ((r11a == null) || (r11b == null))
                        {
                            ii = ii + 1;
                            REF_NODENAME_TBLs.Add(new REF_NODENAME_TBL()
                            {
                                NNAM_ID = ii,
                                NNAM_NODE = r11a == null ? Convert.ToInt32(r11.SOUR_NODE) : Convert.ToInt32(r11.SOUR_NODE2),
                                NNAM_NODE_ORG = r11a == null ? Convert.ToInt32(r11.SOUR_NODE) : Convert.ToInt32(r11.SOUR_NODE2),
                                NNAM_ORG = r10.SOUR_CONTENTS
                            });
                        }
                    }

                }
            }
            // The pipe spec copies contents after the ".1/2-" rewrite, so both fields hold the
            // rewritten text.
            foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE"))
                item.SOUR_PIPESPEC = item.SOUR_CONTENTS;
            #endregion

            #region L130 Connect CVBW and CVFL
            // A CVBW in file 11 and a CVFL in file 12 on the very next line, where the CVBW's end
            // is the CVFL's start, are both marked CVFL. Afterwards, CVFL rows of file 13 are
            // dropped.
            var q11 = from a in SOURCE_TBLs.Where(x => (x.SOUR_CATE == "CVBW") & x.SOUR_FID == 11)
                      join b in SOURCE_TBLs.Where(x => (x.SOUR_CATE == "CVFL") & x.SOUR_FID == 12) on new { sOUR_LN = a.SOUR_LN + 1, nODE = a.SOUR_NODE2 } equals new { sOUR_LN = b.SOUR_LN, nODE = b.SOUR_NODE }
                      select new { sOURCE_TBL1 = a, sOURCE_TBL2 = b };
            foreach (var r11 in q11.ToList())
            {
                r11.sOURCE_TBL1.SOUR_CATE = "CVFL";
                r11.sOURCE_TBL2.SOUR_CATE = "CVFL";
            }

            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "CVFL" & x.SOUR_FID == 13);
            #endregion

            #region L200 Find node no. to Identify nodes which are with branches
            // Only the first entry, CVBW, is used as the anchor below. The whole list names the
            // partner categories whose ends are reconnected across each anchor before all CVBW
            // rows are removed.
            sOUR_CATES2 = new List<string>();
            sOUR_CATES2.Add("CVBW");
            sOUR_CATES2.Add("CVBW");
            sOUR_CATES2.Add("CVFL");
            sOUR_CATES2.Add("CVSC");
            sOUR_CATES2.Add("CVSW");
            sOUR_CATES2.Add("IIFL");
            sOUR_CATES2.Add("IIBW");
            sOUR_CATES2.Add("IIPL");
            sOUR_CATES2.Add("IISC");
            sOUR_CATES2.Add("IOFL");
            sOUR_CATES2.Add("SB");
            sOUR_CATES2.Add("SBOP");
            sOUR_CATES2.Add("SR");
            sOUR_CATES2.Add("FTFL");
            sOUR_CATES2.Add("FXFL");
            sOUR_CATES2.Add("OP");
            sOUR_CATES2.Add("OPFL");
            sOUR_CATES2.Add("SP");
            sOUR_CATES2.Add("KSBW");
            sOUR_CATES2.Add("KSFL");
            sOUR_CATES2.Add("EXBW");
            sOUR_CATES2.Add("EXFL");
            sOUR_CATES2.Add("EXSC");
            sOUR_CATES2.Add("NTFL");
            sOUR_CATES2.Add("NCFL");
            sOUR_CATES2.Add("NCSW");
            sOUR_CATES2.Add("FIFL");
            sOUR_CATES2.Add("PL");
            sOUR_CATES2.Add("RPFL");
            sOUR_CATES2.Add("TIFL");
            sOUR_CATES2.Add("BASC");
            sOUR_CATES2.Add("FXSC");
            sOUR_CATES2.Add("SVTF");
            sOUR_CATES2.Add("SVYF");
            sOUR_CATES2.Add("SGFL");
            sOUR_CATES2.Add("RP");
            sOUR_CATES2.Add("FDFL");
            sOUR_CATES2.Add("CHFL");
            sOUR_CATES2.Add("TFBW");
            sOUR_CATES2.Add("FF4P");
            sOUR_CATES2.Add("LG4F");
            sOUR_CATES2.Add("LG4P");
            sOUR_CATES2.Add("RVFL");
            sOUR_CATES2.Add("TFFL");
            sOUR_CATES2.Add("FMIG");
            sOUR_CATES2.Add("FISW");
            sOUR_CATES2.Add("DR");
            sOUR_CATES2.Add("SSFL");
            sOUR_CATES2.Add("K8FL");
            sOUR_CATES2.Add("CCFL");
            sOUR_CATES2.Add("FIBW");
            sOUR_CATES2.Add("OB");
            sOUR_CATES2.Add("VOFL");
            sOUR_CATES2.Add("OFBW");
            sOUR_CATES2.Add("FVEF");
            sOUR_CATES2.Add("FOFL");
            sOUR_CATES2.Add("SVFL");
            // Pairs each CVBW with every other-line row of a listed category in the same file. The
            // query is lazy, so node changes made in the loop are seen by later pairs.
            var q12 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == sOUR_CATES2[0])
                      join b in SOURCE_TBLs.Where(x => sOUR_CATES2.Contains(x.SOUR_CATE)) on a.SOUR_FID equals b.SOUR_FID
                      where a.SOUR_LN != b.SOUR_LN
                      orderby a.SOUR_LN
                      select new { SOUR_CATE = a.SOUR_CATE, sOUR_FID = a.SOUR_FID, NODE1 = a.SOUR_NODE, NODE2 = a.SOUR_NODE2, CATE2 = b.SOUR_CATE, sOUR_LA = b.SOUR_LN, SOUR_NODE = b.SOUR_NODE, SOUR_NODE2 = b.SOUR_NODE2 };

            foreach (var r12 in q12)
            {
                foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_FID == r12.sOUR_FID & x.SOUR_LN == r12.sOUR_LA))
                {
                    // A CVBW paired with a CVFL makes the partner a CVFL. A partner end that sits
                    // on one end of the CVBW is moved to its other end, so with a CVBW from 10 to
                    // 20, a partner starting at 20 is made to start at 10. Only the first matching
                    // of the four tests is applied.
                    if ((r12.SOUR_CATE == "CVBW" && r12.CATE2 == "CVFL") || (r12.SOUR_CATE == "CVFL" && r12.CATE2 == "CVBW"))
                        item.SOUR_CATE = "CVFL";
                    if (r12.SOUR_NODE == r12.NODE1)
                        item.SOUR_NODE = r12.NODE2;
                    else if (r12.SOUR_NODE == r12.NODE2)
                        item.SOUR_NODE = r12.NODE1;
                    else if (r12.SOUR_NODE2 == r12.NODE1)
                        item.SOUR_NODE2 = r12.NODE2;
                    else if (r12.SOUR_NODE2 == r12.NODE2)
                        item.SOUR_NODE2 = r12.NODE1;
                }
            }

            // Every CVBW row is removed here, after its neighbours have been bridged across it.
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == sOUR_CATES2[0]);

            #endregion

            #region L210 CONNECT ELBOWS WITH WELDS
            // An elbow whose end is the start of a pipe on the next line hands that end node, the
            // weld node, to a pipe row on the elbow's own line, if one exists.
            var q14 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "ELBW")
                      join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE") on new { lN = a.SOUR_LN + 1, nODE = a.SOUR_NODE2 } equals new { lN = b.SOUR_LN, nODE = b.SOUR_NODE }
                      select new { NODE_WELD = a.SOUR_NODE2, sOUR_FID = a.SOUR_FID, sOUR_LN = a.SOUR_LN };
            foreach (var r14 in q14.ToList())
            {
                var r141 = SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE" & x.SOUR_FID == r14.sOUR_FID & x.SOUR_LN == r14.sOUR_LN).FirstOrDefault();
                if (r141 != null)
                    r141.SOUR_NODE2 = r14.NODE_WELD;
            }
            // An elbow with the same file and both ends equal to a pipe's ends duplicates that
            // span and is removed.
            var q15 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "ELBW")
                      join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE") on new { sOUR_FID = a.SOUR_FID, nODE1 = a.SOUR_NODE, nODE2 = a.SOUR_NODE2 } equals new { sOUR_FID = b.SOUR_FID, nODE1 = b.SOUR_NODE, nODE2 = b.SOUR_NODE2 }
                      select new { a.SOUR_FID, a.SOUR_LN };
            foreach (var r15 in q15.ToList())
                SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "ELBW" & x.SOUR_FID == r15.SOUR_FID & x.SOUR_LN == r15.SOUR_LN);
            #endregion

            #region L250 connect PIPES considered as branches with ELBWs and REDUCERS

            delFID_LNs = new List<string>();
            delFID_LNs.Clear();
            // Pairs a pipe with only a start node with an elbow that has only an end node at the
            // same point. Both the unset ends must match, and the lines must differ. The matching
            // elbows are deleted.
            var q16 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE" & x.SOUR_NODE > 0 & x.SOUR_NODE2 == 0)
                      join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "ELBW" & x.SOUR_NODE2 > 0 & x.SOUR_NODE == 0) on new { sOUR_FID = a.SOUR_FID, node = a.SOUR_NODE, node2 = a.SOUR_NODE2 } equals new { sOUR_FID = b.SOUR_FID, node = b.SOUR_NODE2, node2 = b.SOUR_NODE }
                      where a.SOUR_LN != b.SOUR_LN
                      select new { b.SOUR_FID, b.SOUR_LN };
            foreach (var r16 in q16)
                delFID_LNs.Add(r16.SOUR_FID.ToString() + "." + r16.SOUR_LN.ToString());

            SOURCE_TBLs.RemoveAll(x => delFID_LNs.Contains(x.SOUR_FID.ToString() + "." + x.SOUR_LN.ToString()));
            q16 = null;
            delFID_LNs.Clear();

            // The same removal as above, for reducers that have only an end node at a loose pipe's
            // start.
            var q17 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE" & x.SOUR_NODE > 0 & x.SOUR_NODE2 == 0)
                      join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "REDUCER" & x.SOUR_NODE2 > 0 & x.SOUR_NODE == 0) on new { sOUR_FID = a.SOUR_FID, nODE1 = a.SOUR_NODE, nODE2 = a.SOUR_NODE2 } equals new { sOUR_FID = b.SOUR_FID, nODE1 = b.SOUR_NODE2, nODE2 = b.SOUR_NODE }
                      where a.SOUR_LN != b.SOUR_LN
                      select new { b.SOUR_FID, b.SOUR_LN };
            foreach (var r17 in q17)
                delFID_LNs.Add(r17.SOUR_FID.ToString() + "." + r17.SOUR_LN.ToString());

            SOURCE_TBLs.RemoveAll(x => delFID_LNs.Contains(x.SOUR_FID.ToString() + "." + x.SOUR_LN.ToString()));
            q17 = null;

            // Among nozzle rows, only those with category code 31 are removed by this range.
            SOURCE_TBLs.RemoveAll(x => x.SOUR_CATE == "NOZZLE" & x.SOUR_CATEN > 30 & x.SOUR_CATEN < 32);
            #endregion

            #region L420 DELETE TERFs WHICH ARE NOT DISTINGUISHED AS ONES FOR SUPPORTS
            // For one licensed company value only: a non-valve TERF whose start matches the start
            // of the pipe on the next line, and whose end matches the end of the pipe on the line
            // before, has all three rows marked TERF.
            if (MyLicense.Company == Companies.VELRIVEX)
            {
                var Q17 = from a in SOURCE_TBLs.Where(x => x.SOUR_CATE == "TERF")
                          join b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE") on a.SOUR_LN + 1 equals b.SOUR_LN
                          join c in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE") on a.SOUR_LN - 1 equals c.SOUR_LN
                          where a.IsValve == false & a.SOUR_NODE == b.SOUR_NODE & a.SOUR_NODE2 == c.SOUR_NODE2
                          select new { sOURCE_TBL1 = a, sOURCE_TBL2 = b, sOURCE_TBL3 = c };
                foreach (var item in Q17.ToList())
                {
                    item.sOURCE_TBL1.SOUR_CATE = "TERF";
                    item.sOURCE_TBL2.SOUR_CATE = "TERF";
                    item.sOURCE_TBL3.SOUR_CATE = "TERF";
                }
                foreach (var item in SOURCE_TBLs.Where(x => x.SOUR_CATE == "TERF" & x.SOUR_CATE != "TERF").ToList())
                    item.SOUR_CATE = "TERF";
            }
            #endregion

            #region L270 Connect singlen PIPE and consecutive PIPE SEAM TRACING
            // For pipe component numbers shared by several rows, the shortest segment is removed
            // when no other component touches its ends. The join repeats the key once per row, so
            // the keys are taken distinct and each component is processed once.
            var q23 = from a in (from b in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE")
                                 group b by b.SOUR_COMP_NO into g
                                 where g.Count() > 1
                                 select g.Key)
                      join c in SOURCE_TBLs.Where(x => x.SOUR_CATE == "PIPE") on a equals c.SOUR_COMP_NO
                      select a;

            foreach (var r23 in q23.Distinct())
            {
                // Among the rows sharing this component number, picks the one whose two end nodes
                // are closest. Rows whose nodes are missing from CII_COOR_TBLs drop out of the
                // join, and First() throws if none remain.
                var r23A = (from a in SOURCE_TBLs.Where(x => x.SOUR_COMP_NO == r23)
                            join c1 in CII_COOR_TBLs on a.SOUR_NODE equals (int?)c1.COOR_NODE
                            join c2 in CII_COOR_TBLs on a.SOUR_NODE2 equals (int?)c2.COOR_NODE
                            orderby Math.Sqrt(Math.Pow(c1.COOR_X - c2.COOR_X, 2) + Math.Pow(c1.COOR_Y - c2.COOR_Y, 2) + Math.Pow(c1.COOR_Z - c2.COOR_Z, 2))
                            select a).First();
                // The shortest row is removed only when no row of another component starts at its
                // end or ends at its start.
                var r2_3 = SOURCE_TBLs.Where(x => x.SOUR_COMP_NO != r23 & (x.SOUR_NODE == r23A.SOUR_NODE2 | x.SOUR_NODE2 == r23A.SOUR_NODE)).FirstOrDefault();
                if (r2_3 == null)
                    SOURCE_TBLs.Remove(r23A);
            }
            #endregion
        }
        #endregion
    }
}

/*
 * These methods write auxiliary-data sections of an output file to an open StreamWriter, reading
 * rows from the class's CII_*_TBLs collections. Each section opens with a "#$ " label padded to 11
 * characters. DISPLMNT, FORCMNT and OFFSETS always copy stored content lines as they are. WIND,
 * ALLOWBLS and FLANGES copy stored lines only when the source version begins with "CII"; otherwise
 * they rebuild lines from typed fields through CFormat, and the target version decides how many
 * lines some records take. Write_SIF_TEES changes shared state: it rewrites stored SIFS_CONTENTS
 * with mapped node numbers and then prints them.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        //Writes: #$ DISPLMNT
        //    10     0.30120    -0.56830     0.00100       800  DISPLMNT
        private void Write_DISPLMNT(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // "#$ DISPLMNT" is exactly 11 characters, so no spaces are added; a label longer than
            // 11 would give a negative count, and new string would throw
            // ArgumentOutOfRangeException.
            outFile.WriteLine("#$ DISPLMNT" + new string(' ', 11 - "#$ DISPLMNT".Length));
            // Sorting by ID and then by line key keeps all lines of one record together and in
            // line-key order.
            var dDISPs = from r in CII_DISP_TBLs orderby r.DISP_ID, r.DISP_LN_KEY select r;
            foreach (var r1_1 in dDISPs)
            {
                // Stored lines are written unchanged, so their column layout must already suit the
                // output.
                outFile.WriteLine(r1_1.DISP_CONTENTS);
            }
        }

        //Writes: #$ FORCMNT
        //    10       5.77      -9.01      -1.39       1400  FORCMNT
        private void Write_FORCMNT(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // "#$ FORCMNT" is 10 characters, so one space pads it to 11.
            outFile.WriteLine("#$ FORCMNT" + new string(' ', 11 - "#$ FORCMNT".Length));
            // As with DISPLMNT, ID then line key keeps each record's lines together and in order.
            var dFORCs = from r in CII_FORC_TBLs orderby r.FORC_ID, r.FORC_LN_KEY select r;
            foreach (var r1_1 in dFORCs)
            {
                outFile.WriteLine(r1_1.FORC_CONTENTS);
            }
        }

        //Writes: #$ UNIFORM (2 lines per record, 4 more lines at 12_0; 6 values per line)
        private void Write_UNIFORM(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // "#$ UNIFORM" is 10 characters, so one space pads it to 11.
            outFile.WriteLine("#$ UNIFORM" + new string(' ', 11 - "#$ UNIFORM".Length));
            // Only line-key-1 rows are read, and every printed value comes from that single row.
            var dUNIFs = from r in CII_UNIF_TBLs where r.UNIF_LN_KEY == 1 orderby r.UNIF_ID select r;
            foreach (var r1_1 in dUNIFs)
            {
                // Values come in groups of four (X, Y, Z, GFLAG), six per line, so groups straddle
                // lines: group 2's Z and GFLAG open the second line, which then holds all of group
                // 3.
                outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_X1) + CFormat(2, r1_1.UNIF_Y1) + CFormat(2, r1_1.UNIF_Z1) + CFormat(2, r1_1.UNIF_GFLAG1) + CFormat(2, r1_1.UNIF_X2) + CFormat(2, r1_1.UNIF_Y2));
                outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_Z2) + CFormat(2, r1_1.UNIF_GFLAG2) + CFormat(2, r1_1.UNIF_X3) + CFormat(2, r1_1.UNIF_Y3) + CFormat(2, r1_1.UNIF_Z3) + CFormat(2, r1_1.UNIF_GFLAG3));
                // At target 12 or above, four more lines carry groups 4 to 9, so a record takes
                // six lines and 36 values; below 12 it takes two lines and 12 values.
                if (c2_TARGET_VER >= 12)
                {
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_X4) + CFormat(2, r1_1.UNIF_Y4) + CFormat(2, r1_1.UNIF_Z4) + CFormat(2, r1_1.UNIF_GFLAG4) + CFormat(2, r1_1.UNIF_X5) + CFormat(2, r1_1.UNIF_Y5));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_Z5) + CFormat(2, r1_1.UNIF_GFLAG5) + CFormat(2, r1_1.UNIF_X6) + CFormat(2, r1_1.UNIF_Y6) + CFormat(2, r1_1.UNIF_Z6) + CFormat(2, r1_1.UNIF_GFLAG6));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_X7) + CFormat(2, r1_1.UNIF_Y7) + CFormat(2, r1_1.UNIF_Z7) + CFormat(2, r1_1.UNIF_GFLAG7) + CFormat(2, r1_1.UNIF_X8) + CFormat(2, r1_1.UNIF_Y8));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.UNIF_Z8) + CFormat(2, r1_1.UNIF_GFLAG8) + CFormat(2, r1_1.UNIF_X9) + CFormat(2, r1_1.UNIF_Y9) + CFormat(2, r1_1.UNIF_Z9) + CFormat(2, r1_1.UNIF_GFLAG9));
                }
            }
        }

        //Writes: #$ WIND (1 line per record; 6 values per line)
        //     0.00     0.00      .      5.3
        private void Write_WIND(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // "#$ WIND" is 7 characters, so four spaces pad it to 11.
            outFile.WriteLine("#$ WIND" + new string(' ', 11 - "#$ WIND".Length));
            var dWINDs = from r in CII_WIND_TBLs orderby r.WIND_ID select r;
            // Only the first three characters of the source version are compared with "CII"; any
            // version starting with them takes the verbatim branch.
            if (sOURCE_VER.Left(3) == "CII")
            {
                foreach (var r1_1 in dWINDs)
                {
                    outFile.WriteLine(r1_1.WIND_CONTENTS);
                }
            }
            else
            {
                foreach (var r1_1 in dWINDs)
                {
                    // There is no line-key filter here, so every row gives one line of six fields.
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.WIND_CATE) + CFormat(2, r1_1.WIND_SHAPEF) + CFormat(2, r1_1.WIND_WAVEMC) + CFormat(2, r1_1.WIND_WLCOEFF) + CFormat(2, r1_1.WIND_WMGROTH) + CFormat(2, r1_1.WIND_MGDENS));
                }
            }
        }

        //Writes: #$ OFFSETS
        //    10   8.6678   0.0000   0.0000   8.6678   0.0000
        private void Write_OFFSETS(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // "#$ OFFSETS" is 10 characters, so one space pads it to 11.
            outFile.WriteLine("#$ OFFSETS" + new string(' ', 11 - "#$ OFFSETS".Length));
            // Ordered by ID only; stored lines are copied unchanged.
            var dOFFSs = from r in CII_OFFS_TBLs orderby r.OFFS_ID select r;
            foreach (var r1_1 in dOFFSs)
            {
                outFile.WriteLine(r1_1.OFFS_CONTENTS);
            }
        }

        //Writes: #$ ALLOWBLS (6 values per line)
        //    10    35000.00    21000.00    18200.00        2.70        2.70        1.00
        //        0.8500                   *12452.00*    34235.20                   129
        //        4000.00       1.500      3781.250     23333.30      4016.66        1.50
        //         500.0005      .87589     .253989E+07*    21000.06    18200.06       35000
        //        1000000.00  3.61100E-04  7.22225E-04  1.08333E-03  1.44445E-03  1.80555E-03
        //       2.166667E-03 2.527778E-03 2.888889E-03 3.250000E-03 3.597222E-03 3.944445E-03
        //        4.29167E-03 4.638889E-03 4.986111E-03 5.333334E-03 5.680556E-03 6.027778E-03
        //       6.375000E-03 6.777778E-03     90000.00       115200 *          *           0
        //              0.00  2.888889E-03  5.777778E-03  8.652778E-03  1.153333E-02  1.440556E-02
        //       1.730833E-02 2.020000E-02 2.311667E-02 2.601389E-02 2.911667E-02 3.200000E-02
        //       3.486667E-02 3.776667E-02 4.070000E-02 4.380000E-02      0.0000      0.0000
        //         0.0000000    9999.99       1.000   1.000000     9999.9900
        private void Write_ALLOWBLS(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            outFile.WriteLine("#$ ALLOWBLS" + new string(' ', 11 - "#$ ALLOWBLS".Length));
            // CII sources keep their stored lines, ordered by ID and line key.
            if (sOURCE_VER.Left(3) == "CII")
            {
                var dALLOs = from r in CII_ALLO_TBLs orderby r.ALLO_ID, r.ALLO_LN_KEY select r;
                foreach (var r1 in dALLOs)
                {
                    outFile.WriteLine(r1.ALLO_CONTENTS);
                }
            }
            else
            {
                // Each line-key-1 row yields an ID, and each ID produces one fixed-size block
                // below.
                var dIDs = from r in CII_ALLO_TBLs where r.ALLO_LN_KEY == 1 orderby r.ALLO_ID select r.ALLO_ID;
                foreach (var r1_1 in dIDs)
                {
                    // The array is used 1-based: cells 1 to 153 are printed and cell 0 never is. A
                    // fresh array per ID keeps values from carrying over between records.
                    double[] dALLOs = new double[154];
                    // If several line-key-1 rows share an ID, that ID occurs several times in
                    // dIDs, and each time the first matching row is written. With no match, cells
                    // 1 to 24 stay zero.
                    var dALLO = (from r in CII_ALLO_TBLs where r.ALLO_ID == r1_1 && r.ALLO_LN_KEY == 1 select r).FirstOrDefault();
                    if (dALLO != null)
                    {
                        // Cells filled as zero times a field print as zero for any finite field
                        // value, so of cells 1 to 24 only the RF factors, FAC and the code ID
                        // carry row data.
                        dALLOs[1] = 0 * dALLO.ALLO_1_1_SC;
                        dALLOs[2] = 0 * dALLO.ALLO_1_2_SH1;
                        dALLOs[3] = 0 * dALLO.ALLO_1_3_SH2;
                        dALLOs[4] = 0 * dALLO.ALLO_1_4_SH3;
                        dALLOs[5] = dALLO.ALLO_1_5_RF1;
                        dALLOs[6] = dALLO.ALLO_1_6_RF2;
                        dALLOs[7] = dALLO.ALLO_2_1_RF3;
                        dALLOs[8] = 0 * dALLO.ALLO_2_2_EFF;
                        dALLOs[9] = 0 * dALLO.ALLO_2_3_SY;
                        dALLOs[10] = dALLO.ALLO_2_4_FAC;
                        dALLOs[11] = 0 * dALLO.ALLO_2_5_PMAX;
                        // The code ID is passed through GetCodeID with the row's own source
                        // version and the target version, so cell 12 holds the converted ID, not
                        // the raw field.
                        dALLOs[12] = CII_ALLO_TBL.GetCodeID(dALLO.ALLO_C2_SOURCE_VER, dALLO.ALLO_2_6_CODEID, c2_TARGET_VER);
                        dALLOs[13] = 0 * dALLO.ALLO_3_1_SH4;
                        dALLOs[14] = 0 * dALLO.ALLO_3_2_SH5;
                        dALLOs[15] = 0 * dALLO.ALLO_3_3_SH6;
                        dALLOs[16] = 0 * dALLO.ALLO_3_4_SH7;
                        dALLOs[17] = 0 * dALLO.ALLO_3_5_SH8;
                        dALLOs[18] = 0 * dALLO.ALLO_3_6_SH9;
                        dALLOs[19] = dALLO.ALLO_4_1_RF4;
                        dALLOs[20] = dALLO.ALLO_4_2_RF5;
                        dALLOs[21] = dALLO.ALLO_4_3_RF6;
                        dALLOs[22] = dALLO.ALLO_4_4_RF7;
                        dALLOs[23] = dALLO.ALLO_4_5_RF8;
                        dALLOs[24] = dALLO.ALLO_4_6_RF9;
                    }
                    // These four lines print cells 1 to 24, six per line.
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[1]) + CFormat(2, dALLOs[2]) + CFormat(2, dALLOs[3]) + CFormat(2, dALLOs[4]) + CFormat(2, dALLOs[5]) + CFormat(2, dALLOs[6]));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[7]) + CFormat(2, dALLOs[8]) + CFormat(2, dALLOs[9]) + CFormat(2, dALLOs[10]) + CFormat(2, dALLOs[11]) + CFormat(2, dALLOs[12]));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[13]) + CFormat(2, dALLOs[14]) + CFormat(2, dALLOs[15]) + CFormat(2, dALLOs[16]) + CFormat(2, dALLOs[17]) + CFormat(2, dALLOs[18]));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[19]) + CFormat(2, dALLOs[20]) + CFormat(2, dALLOs[21]) + CFormat(2, dALLOs[22]) + CFormat(2, dALLOs[23]) + CFormat(2, dALLOs[24]));
                    // Cells 106 and 108 are the only constants in the block. In the loop below,
                    // ML_Key 18 prints cells 103 to 108, so 9999.99 lands fourth and 1 sixth on
                    // that line.
                    dALLOs[106] = 9999.99;
                    dALLOs[108] = 1;
                    // ML_Key 5 to 25 gives 21 lines covering cells 25 to 150. For example, ML_Key
                    // 5 prints cells 6*5-5 = 25 through 30, and ML_Key 25 prints 145 through 150.
                    for (var ML_Key = 5; ML_Key <= 25; ML_Key++)
                        outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[ML_Key * 6 - 5]) + CFormat(2, dALLOs[ML_Key * 6 - 4]) + CFormat(2, dALLOs[ML_Key * 6 - 3]) + CFormat(2, dALLOs[ML_Key * 6 - 2]) + CFormat(2, dALLOs[ML_Key * 6 - 1]) + CFormat(2, dALLOs[ML_Key * 6]));
                    // Cells 151 to 153 are never assigned, so they print as zero. Below 14 the
                    // block ends with one three-value line, 26 lines in all; at 14 or above it
                    // ends with a two-value line and two six-zero lines formatted with 20 as
                    // CFormat's first argument, 28 lines in all.
                    if (c2_TARGET_VER < 14)
                    {
                        outFile.WriteLine(new string(' ', 2) + CFormat(2, dALLOs[151]) + CFormat(2, dALLOs[152]) + CFormat(2, dALLOs[153]));
                    }
                    else
                    {
                        outFile.WriteLine(new string(' ', 2) + CFormat(20, dALLOs[151]) + CFormat(20, dALLOs[152]));
                        outFile.WriteLine(new string(' ', 2) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0));
                        outFile.WriteLine(new string(' ', 2) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0) + CFormat(20, 0));
                    }
                }
            }
        }

        //Writes: #$ SIF&TEES
        //    10      1.08       1.20       1.00                    0.0000    1FILLET      0
        private void Write_SIF_TEES(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            string SIFS_CONTENTS = "";

            List<CII_EL_TBL> dELs = CII_EL_TBLs;
            // The inner join drops line-key-1 rows whose reference node has no NODE_OLD entry, so
            // those keep their old contents. A row matching several entries is rewritten once per
            // match, and the last match wins.
            var dSIFTs = from s1 in CII_SIFS_TBLs
                         where s1.SIFS_LN_KEY == 1
                         join m1 in REF_NODEMAPP_TBLs on s1.SIFS_REF_NODE equals m1.NODE_OLD
                         select new { s1.SIFS_ID, s1.SIFS_CONTENTS, m1.NODE_NEW };
            foreach (var r1_1 in dSIFTs)
            {
                SIFS_CONTENTS = r1_1.SIFS_CONTENTS;
                // Two spaces plus the formatted new node replace everything before the text kept
                // by Right(Length - 15), which is all characters after the first 15.
                SIFS_CONTENTS = new string(' ', 2) + CFormat(2, r1_1.NODE_NEW) + SIFS_CONTENTS.Right(SIFS_CONTENTS.Length - 15);
                // The rewrite goes into the first row with that SIFS_ID in the shared list. It
                // persists after this method, and it must happen before the print query below
                // reads the contents.
                CII_SIFS_TBLs.Where(x => x.SIFS_ID == r1_1.SIFS_ID).First().SIFS_CONTENTS = SIFS_CONTENTS;
            }

            outFile.WriteLine("#$ SIF&TEES" + new string(' ', 11 - "#$ SIF&TEES".Length));
            // All line-key-1 rows are printed by ID, whether remapped or not.
            var sqrySIFT = from r in CII_SIFS_TBLs
                           where r.SIFS_LN_KEY == 1
                           orderby r.SIFS_ID select r.SIFS_CONTENTS;
            foreach (string r1_1 in sqrySIFT)
            {
                outFile.WriteLine(r1_1);
            }
        }

        //Writes: #$ REDUCERS
        //    20      0.8000      0.8000      0.0000                    2.2500      1.7500
        private void Write_REDUCERS(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // The 13-cell array is reused across records. Cells 1 to 5 are overwritten each time,
            // while cells 0 and 6 to 12 are never assigned and stay zero.
            double[] dREDU_CONTENTS = new double[13];
            outFile.WriteLine("#$ REDUCERS" + new string(' ', 11 - "#$ REDUCERS".Length));
            var dREDUD = from r in CII_REDU_TBLs orderby r.REDU_ID select r;
            foreach (var r1_1 in dREDUD)
            {
                dREDU_CONTENTS[1] = r1_1.REDU_DIA2;
                // A null second thickness is written as 0.
                dREDU_CONTENTS[2] = r1_1.REDU_THK2.GetValueOrDefault();
                dREDU_CONTENTS[3] = r1_1.REDU_ALPHA;
                dREDU_CONTENTS[4] = r1_1.REDU_R1;
                dREDU_CONTENTS[5] = r1_1.REDU_R2;
                // Target 13 or above passes a count of 12 to PrintArray6, so cells 6 to 12 go out
                // as zeros; below 13 only cells 1 to 5 are passed.
                if (c2_TARGET_VER >= 13)
                    PrintArray6(outFile, 12, dREDU_CONTENTS, 2);
                else
                    PrintArray6(outFile, 5, dREDU_CONTENTS, 2);
            }
        }

        //Writes: #$ FLANGES
        //    10       1.00      2000.       8.325        .75      .11375              0.0       22000.       21000.       25000.
        private void Write_FLANGES(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // The 17-cell array is reused across records. Cell 6 is never set and never printed,
            // so the first line has five values.
            double[] dFLAN_CONTENTS = new double[17];
            outFile.WriteLine("#$ FLANGES" + new string(' ', 11 - "#$ FLANGES".Length));
            if (sOURCE_VER.Left(3) == "CII")
            {
                // CII sources keep their stored lines, ordered by ID and line key.
                var dFLANs = from r in CII_FLAN_TBLs orderby r.FLAN_ID, r.FLAN_LN_KEY select r;
                foreach (var r1_1 in dFLANs)
                {
                    outFile.WriteLine(r1_1.FLAN_CONTENTS);
                }
            }
            else
            {
                // Each row, with no line-key filter, gives an 11-line block: five-value, six-value
                // and three-value lines, the class line, four T lines and four P lines.
                var dFLANs = from r in CII_FLAN_TBLs orderby r.FLAN_ID select r;
                foreach (var r1_1 in dFLANs)
                {
                    dFLAN_CONTENTS[1] = r1_1.FLAN_FACE;
                    dFLAN_CONTENTS[2] = r1_1.FLAN_METHOD;
                    dFLAN_CONTENTS[3] = r1_1.FLAN_BCD;
                    dFLAN_CONTENTS[4] = r1_1.FLAN_AREA;
                    dFLAN_CONTENTS[5] = r1_1.FLAN_SYC;
                    dFLAN_CONTENTS[7] = r1_1.FLAN_SY1;
                    dFLAN_CONTENTS[8] = r1_1.FLAN_SY2;
                    dFLAN_CONTENTS[9] = r1_1.FLAN_SY3;
                    dFLAN_CONTENTS[10] = r1_1.FLAN_SY4;
                    dFLAN_CONTENTS[11] = r1_1.FLAN_SY5;
                    dFLAN_CONTENTS[12] = r1_1.FLAN_SY6;
                    dFLAN_CONTENTS[13] = r1_1.FLAN_SY7;
                    // Cells 13 to 15 take FLAN_SY7 to FLAN_SY9, and the third line prints them in
                    // that order.
                    dFLAN_CONTENTS[14] = r1_1.FLAN_SY8;
                    dFLAN_CONTENTS[15] = r1_1.FLAN_SY9;
                    dFLAN_CONTENTS[16] = r1_1.FLAN_SY9;
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dFLAN_CONTENTS[1]) + CFormat(2, dFLAN_CONTENTS[2]) + CFormat(2, dFLAN_CONTENTS[3]) + CFormat(2, dFLAN_CONTENTS[4]) + CFormat(2, dFLAN_CONTENTS[5]));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dFLAN_CONTENTS[7]) + CFormat(2, dFLAN_CONTENTS[8]) + CFormat(2, dFLAN_CONTENTS[9]) + CFormat(2, dFLAN_CONTENTS[10]) + CFormat(2, dFLAN_CONTENTS[11]) + CFormat(2, dFLAN_CONTENTS[12]));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, dFLAN_CONTENTS[13]) + CFormat(2, dFLAN_CONTENTS[14]) + CFormat(2, dFLAN_CONTENTS[15]));
                    // The class value is written as it is after two spaces, without CFormat.
                    outFile.WriteLine(new string(' ', 2) + r1_1.FLAN_CLASS);
                    // T01 to T24 follow, six per line over four lines; P01 to P24 then take four
                    // more lines in the same layout.
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_T01) + CFormat(2, r1_1.FLAN_T02) + CFormat(2, r1_1.FLAN_T03) + CFormat(2, r1_1.FLAN_T04) + CFormat(2, r1_1.FLAN_T05) + CFormat(2, r1_1.FLAN_T06));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_T07) + CFormat(2, r1_1.FLAN_T08) + CFormat(2, r1_1.FLAN_T09) + CFormat(2, r1_1.FLAN_T10) + CFormat(2, r1_1.FLAN_T11) + CFormat(2, r1_1.FLAN_T12));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_T13) + CFormat(2, r1_1.FLAN_T14) + CFormat(2, r1_1.FLAN_T15) + CFormat(2, r1_1.FLAN_T16) + CFormat(2, r1_1.FLAN_T17) + CFormat(2, r1_1.FLAN_T18));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_T19) + CFormat(2, r1_1.FLAN_T20) + CFormat(2, r1_1.FLAN_T21) + CFormat(2, r1_1.FLAN_T22) + CFormat(2, r1_1.FLAN_T23) + CFormat(2, r1_1.FLAN_T24));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_P01) + CFormat(2, r1_1.FLAN_P02) + CFormat(2, r1_1.FLAN_P03) + CFormat(2, r1_1.FLAN_P04) + CFormat(2, r1_1.FLAN_P05) + CFormat(2, r1_1.FLAN_P06));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_P07) + CFormat(2, r1_1.FLAN_P08) + CFormat(2, r1_1.FLAN_P09) + CFormat(2, r1_1.FLAN_P10) + CFormat(2, r1_1.FLAN_P11) + CFormat(2, r1_1.FLAN_P12));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_P13) + CFormat(2, r1_1.FLAN_P14) + CFormat(2, r1_1.FLAN_P15) + CFormat(2, r1_1.FLAN_P16) + CFormat(2, r1_1.FLAN_P17) + CFormat(2, r1_1.FLAN_P18));
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r1_1.FLAN_P19) + CFormat(2, r1_1.FLAN_P20) + CFormat(2, r1_1.FLAN_P21) + CFormat(2, r1_1.FLAN_P22) + CFormat(2, r1_1.FLAN_P23) + CFormat(2, r1_1.FLAN_P24));
                }
            }
        }
    }
}

/*
 * Writes miscellaneous sections of a SIF-style text file from tables held on the partial SGen
 * class: equipment nozzle limits, element material codes, nozzles, hanger options, hanger data and
 * execution options. Each method takes an open StreamWriter, the source version string and a
 * numeric target version, and builds fixed-width lines from CFormat pieces or through PrintArray6.
 * The target version decides whether some extra lines or fields are written. The hanger data
 * method sorts its rows once and reuses that order for every block it writes. The execution method
 * may change CII_EXEC_TBL before writing it.
 */
using System;
using System.IO;
using System.Windows;
using System.Data.SqlClient;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Converts the CA100 file to SIF format.
        /// </summary>
        /// <param name="outFile">
        /// The writer of the file to write to
        /// </param>
        private void Write_EQUIPMENT_NOZZE_LIMITS(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {

            // "#$ EQUIPMNT" is 11 characters long, so the padding count is 11 - 11 = 0 and the
            // header line is just the label.
            outFile.WriteLine("#$ EQUIPMNT" + new String(' ', 11 - ("#$ EQUIPMNT".Length)));

            // When sOURCE_VER.Left(3) equals "CII", the stored text lines are copied through
            // unchanged; any other source has its lines rebuilt from the numeric fields.
            if ((sOURCE_VER.Left(3) == "CII")) //'CAESAR II to CAESAR II
            {
                // Sorting by EQNL_ID and then EQNL_LN_KEY keeps each record's lines together and
                // in key order.
                foreach (var p in CII_EQNL_TBLs.OrderBy(r => r.EQNL_ID).ThenBy(r => r.EQNL_LN_KEY))
                {
                    outFile.WriteLine(p.EQNL_CONTENTS);
                }
                
            }

            else
            {

                // Writes one block per distinct EQNL_ID, in ascending ID order.
                foreach (var r1 in CII_EQNL_TBLs.Select(r => r.EQNL_ID).Distinct().OrderBy(id => id))
                {
                    // ii takes only the values 1 and 4 (the next value, 7, ends the loop), so each
                    // ID gets two groups of three lines, one group per row with EQNL_LN_KEY 1 or
                    // 4.
                    for (int ii = 1; ii <= 4; ii += 3)
                    {
                        // A new array is made on each pass and index 0 is never written. If no row
                        // matches, all seventeen values stay zero and a block of zeros is still
                        // written, so the layout never changes.
                        var s = new double[18];
                        // If several rows share the same ID and key, only the first one found is
                        // used.
                        var t = CII_EQNL_TBLs.FirstOrDefault(r => r.EQNL_ID == r1 && r.EQNL_LN_KEY == ii);
                        if (t != null)
                        {
                            s[1] = t.EQNL_NODE;
                            s[2] = t.EQNL_FA;
                            s[3] = t.EQNL_FB;
                            s[4] = t.EQNL_FC;
                            s[5] = t.EQNL_MA;
                            s[6] = t.EQNL_MB;
                            s[7] = t.EQNL_MC;
                            s[8] = t.EQNL_VX;
                            s[9] = t.EQNL_VY;
                            s[10] = t.EQNL_VZ;
                            s[11] = t.EQNL_RATI;
                            s[12] = t.EQNL_CATE;
                            s[13] = 0;
                            s[14] = 0;
                            s[15] = 0;
                            s[16] = 0;
                            s[17] = 0;
                        }
                        // The three lines carry six, six and five values, each line starting with
                        // two spaces.
                        outFile.WriteLine(new String(' ', 2) + CFormat(2, s[1]) + CFormat(2, s[2]) + CFormat(2, s[3]) + CFormat(2, s[4]) + CFormat(2, s[5]) + CFormat(2, s[6]));
                        outFile.WriteLine(new String(' ', 2) + CFormat(2, s[7]) + CFormat(2, s[8]) + CFormat(2, s[9]) + CFormat(2, s[10]) + CFormat(2, s[11]) + CFormat(2, s[12]));
                        outFile.WriteLine(new String(' ', 2) + CFormat(2, s[13]) + CFormat(2, s[14]) + CFormat(2, s[15]) + CFormat(2, s[16]) + CFormat(2, s[17]));

                    }
                }
            }
        }

        /// <summary>
        /// Converts the CII Element table to SIF Element table.
        /// </summary>
        /// <param name="outFile">
        /// The writer of the file to write to
        /// </param>
        private void Write_MISCEL_MATL(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            var nElements = 0;
            var iE = 0;

            // Keeps elements whose EL_REF_AVAIL is true, or whose EL_REF_FID is -100, -101 or -10,
            // sorted by EL_REF_SORT and then EL_ID. The query is deferred, so Count and the
            // foreach each run it.
            var E_ = from r in CII_EL_TBLs
                     where ((r.EL_REF_AVAIL == true) || new[] { -100, -101, -10 }.Contains(r.EL_REF_FID))
                     orderby r.EL_REF_SORT, r.EL_ID
                     select r;

            nElements = E_.Count();

            // The array is filled from index 1, so for 3 elements slots 1 to 3 hold the codes and
            // slot 0 stays 0.
            var sC = new double[nElements + 1];  //dynamic array for position #2 constants

            iE = 0;
            foreach (var r in E_)
            {
                iE++;
                sC[iE] = Convert.ToDouble(r.EL_MATCODE);

            }

            // All material codes go out as one array, with format kind 2.
            PrintArray6(outFile, nElements, sC, 2);  //Write list of material codes for each element.
        }

        /// <summary>
        /// Converts the CII CA100 nozzle table to SIF misc nozzle table.
        /// </summary>
        /// <param name="outFile">
        /// The writer of the file to write to
        /// </param>
        private void Write_MISCEL_NOZZLE(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // Nozzles are written in NOZZ_ID order.
            var nzN_ = from r in CII_NOZZ_TBLs orderby r.NOZZ_ID select r;

            foreach (var r in nzN_)
            {
                // Each nozzle writes three lines of six, six and four values.
                outFile.WriteLine(new String(' ', 2) + CFormat(2, r.NOZZ_NODE) + CFormat(2, r.NOZZ_CNODE) + CFormat(2, r.NOZZ_TYPE) + CFormat(2, r.NOZZ_N_OD) + CFormat(2, r.NOZZ_N_THK) + CFormat(2, r.NOZZ_V_OD));
                outFile.WriteLine(new String(' ', 2) + CFormat(2, r.NOZZ_V_THK) + CFormat(2, r.NOZZ_08) + CFormat(2, r.NOZZ_09) + CFormat(2, r.NOZZ_10) + CFormat(2, r.NOZZ_11) + CFormat(2, r.NOZZ_12));
                outFile.WriteLine(new String(' ', 2) + CFormat(2, r.NOZZ_13) + CFormat(2, r.NOZZ_14) + CFormat(2, r.NOZZ_15) + CFormat(2, r.NOZZ_16));

                // A target version of 12 or higher adds a fourth line with NOZZ_19 to NOZZ_22.
                if (c2_TARGET_VER >= 12)
                {
                    outFile.WriteLine(new String(' ', 2) + CFormat(2, r.NOZZ_19) + CFormat(2, r.NOZZ_20) + CFormat(2, r.NOZZ_21) + CFormat(2, r.NOZZ_22));
                }
            }
        }

        private void Write_MISCEL_HGROPTION(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // With no hanger data rows, no option lines are written at all.
            if (CII_HGRD_TBLs.Count() > 0)
            {
                // Two lines of hanger options are written from the single CII_HGRO_TBL record; the
                // first CFormat argument is 1 for some fields and 2 for others.
                outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_HGRO_TBL.HGRO_TABLE) + CFormat(2, CII_HGRO_TBL.HGRO_VAR) + CFormat(2, CII_HGRO_TBL.HGRO_RIG) + CFormat(2, CII_HGRO_TBL.HGRO_MXTRAVEL) + CFormat(2, CII_HGRO_TBL.HGRO_SHORT) + CFormat(2, CII_HGRO_TBL.HGRO_DEFMUL));
                outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_HGRO_TBL.HGRO_IDFOPER) + CFormat(1, CII_HGRO_TBL.HGRO_IACTCLD) + CFormat(1, CII_HGRO_TBL.HGRO_IHGRLDS) + CFormat(1, CII_HGRO_TBL.HGRO_IACTUAL) + CFormat(1, CII_HGRO_TBL.HGRO_IMULTIOPTS));
            }
        }
        /// <summary>
        /// Converts the CII hanger data table to SIF format
        /// </summary>
        /// <param name="outFile">
        /// The writer of the file to write to
        /// </param>
        private void Write_MISCEL_HGRDATA(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            var nHangers = default(int);
            var iE = 0;

            // One row per hanger, at its node HGRD_NODE written under its new number (the node
            // map's NODE_NEW for its NODE_OLD; a node the map lacks keeps its number). The support
            // at the node gives its component type (REST_MCOMP_TYPE, 0 with none). Rows are sorted
            // by node, and every later position repeats this order.
            var newNumbers = REF_NODEMAPP_TBLs.GroupBy(m => m.NODE_OLD).ToDictionary(g => g.Key, g => g.First().NODE_NEW);
            // Restraints at node 0 or below are ignored. When several restraints share a node, the
            // largest REST_MCOMP_TYPE is kept.
            var mcompTypes = REF_REST_TBLs.Where(a => a.REST_NODE > 0).GroupBy(a => a.REST_NODE).ToDictionary(g => g.Key, g => g.Max(a => a.REST_MCOMP_TYPE));
            // For an old node listed more than once in the node map, the first NODE_NEW found
            // wins. With a map of 10→20, node 10 becomes 20 and an unmapped node 15 stays 15.
            Func<int, int> newNode = n => newNumbers.TryGetValue(n, out int v) ? v : n;
            Func<int, int> mcompType = n => mcompTypes.TryGetValue(n, out int v) ? v : 0;
            // ToList runs the sort once, so every later block walks the same order. OrderBy is
            // stable, so hangers that map to the same new node keep their table order.
            var t = (from r in CII_HGRD_TBLs
                    orderby newNode(r.HGRD_NODE)
                    select new
                    {
                        HGRD_STIFF = r.HGRD_STIFF,
                        HGRD_VAR = r.HGRD_VAR,
                        HGRD_RIG = r.HGRD_RIG,
                        HGRD_MXSPACE = r.HGRD_MXSPACE,
                        HGRD_COLDL1 = r.HGRD_COLDL1,
                        HGRD_HOTL1 = r.HGRD_HOTL1,
                        HGRD_USEROL = r.HGRD_USEROL,
                        HGRD_MXTRAVEL = r.HGRD_MXTRAVEL,
                        HGRD_IMULTIOPTS = r.HGRD_IMULTIOPTS,
                        HGRD_WGT = r.HGRD_WGT,
                        HGRD_CONSTANT = r.HGRD_CONSTANT,
                        HGRD_FREEN1 = r.HGRD_FREEN1,
                        HGRD_FREEN2 = r.HGRD_FREEN2,
                        HGRD_DOF1 = r.HGRD_DOF1,
                        HGRD_DOF2 = r.HGRD_DOF2,
                        HGRD_NUM = r.HGRD_NUM,
                        HGRD_TABLE = r.HGRD_TABLE,
                        HGRD_SHORT = r.HGRD_SHORT,
                        HGRD_CNODE = r.HGRD_CNODE,
                        HGRD_TAG = r.HGRD_TAG,
                        HGRD_GUID = r.HGRD_GUID,
                        REST_MCOMP_TYPE = mcompType(r.HGRD_NODE),
                        NODE = newNode(r.HGRD_NODE)
                    }).ToList();

            nHangers = t.Count();

            // Nothing is written when there are no hangers, so the later nHangers > 0 checks
            // always pass.
            if (nHangers == 0) return;
            var I = new double[nHangers + 1];

            double[] D;

            if (nHangers > 0)
            {
                foreach (var r in t)//for positions #3 and #4
                {
                    iE++;
                    // For sources other than CII or SIF, a hanger whose node holds a restraint
                    // with a positive component type is written one node lower: new node 20 is
                    // written as 19.
                    if (SourceFileType != FileTypes.CII && SourceFileType != FileTypes.SIF && r.REST_MCOMP_TYPE > 0)
                    {
                        I[iE] = r.NODE - 1;
                    }
                    else
                    {
                        I[iE] = r.NODE;
                    }
                }

                // The node numbers of all hangers are written as one array, with format kind 1.
                PrintArray6(outFile, nHangers, I, 1);

                // One array is reused for every hanger, with index 0 unused. Each hanger
                // overwrites slots 1 to 10 before they are written.
                double[] A = new double[12];

                if (nHangers > 0)
                {
                    foreach (var r in t)//for position #5
                    {
                        A[1] = r.HGRD_STIFF;
                        A[2] = r.HGRD_VAR;
                        A[3] = r.HGRD_RIG;
                        A[4] = r.HGRD_MXSPACE;
                        A[5] = r.HGRD_COLDL1;
                        A[6] = r.HGRD_HOTL1;
                        A[7] = r.HGRD_USEROL;
                        A[8] = r.HGRD_MXTRAVEL;
                        A[9] = r.HGRD_IMULTIOPTS;
                        A[10] = r.HGRD_WGT;


                        // A target version of 8 or lower writes ten values per hanger. A later
                        // version adds HGRD_CONSTANT as an eleventh value, then a tag line and a
                        // GUID line.
                        if (c2_TARGET_VER <= 8)
                        {
                            PrintArray6(outFile, 10, A, 2);
                        }
                        else
                        {
                            A[11] = r.HGRD_CONSTANT;
                            PrintArray6(outFile, 11, A, 2);
                            // A text line is seven spaces, the text length formatted with
                            // CFormat(10, …), one space and the text; tag "H1" gives length 2
                            // followed by " H1". An empty string writes only the length 0.
                            if (r.HGRD_TAG != "")
                                outFile.WriteLine(new String(' ', 7) + CFormat(10, r.HGRD_TAG.Length) + new String(' ', 1) + r.HGRD_TAG);
                            else
                                outFile.WriteLine(new String(' ', 7) + CFormat(10, 0));
                            if (r.HGRD_GUID != "")
                                outFile.WriteLine(new String(' ', 7) + CFormat(10, r.HGRD_GUID.Length) + new String(' ', 1) + r.HGRD_GUID);
                            else
                                outFile.WriteLine(new String(' ', 7) + CFormat(10, 0));
                        }
                    }
                }

                // Writes four values for each hanger: two free nodes and two DOF values, each
                // hanger as its own array.
                D = new double[5];//for position #6
                if (nHangers > 0)
                {
                    foreach (var r in t)
                    {
                        D[1] = r.HGRD_FREEN1;
                        D[2] = r.HGRD_FREEN2;
                        D[3] = r.HGRD_DOF1;
                        D[4] = r.HGRD_DOF2;

                        PrintArray6(outFile, 4, D, 1);
                    }
                }

                // One array of nHangers + 1 slots is reused for the next four blocks. Each block
                // refills slots 1 to nHangers, so no values are left over from the block before.
                D = new double[nHangers + 1];  //for position #7
                if (nHangers > 0)
                {
                    iE = 0;
                    foreach (var r in t)
                    {
                        iE++;
                        D[iE] = r.HGRD_NUM;
                    }
                }

                // Hanger numbers, one array for all hangers.
                PrintArray6(outFile, nHangers, D, 1);

                //For position #8 
                if (nHangers > 0)
                {
                    iE = 0;
                    foreach (var r in t)
                    {
                        iE++;
                        D[iE] = r.HGRD_TABLE;
                    }

                }

                // HGRD_TABLE values, in the same hanger order.
                PrintArray6(outFile, nHangers, D, 1);

                //For position #9
                if (nHangers > 0)
                {
                    iE = 0;
                    foreach (var r in t)
                    {
                        iE++;
                        D[iE] = r.HGRD_SHORT;
                    }

                }

                // HGRD_SHORT values, in the same hanger order.
                PrintArray6(outFile, nHangers, D, 1);

                //For position #10
                if (nHangers > 0)
                {
                    iE = 0;
                    foreach (var r in t)
                    {
                        iE++;
                        D[iE] = r.HGRD_CNODE;
                    }

                }
                // HGRD_CNODE values, in the same hanger order.
                PrintArray6(outFile, nHangers, D, 1);
            }
        }

        /// <summary>
        /// Converts the CII CA100 EXEC table to SIF misc EXEC table.
        /// </summary>
        /// <param name="outFile">
        /// The writer of the file to write to
        /// </param>
        private void Write_MISCEL_EXEC(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {

            // For CII or SIF sources the stored settings are kept, except that an EXEC_NORTH of -1
            // is replaced from NorthDir. For all other sources, the liberal flag, ambient
            // temperature, EXEC_FRP_EX and north are set from configuration.
            if (SourceFileType == FileTypes.SIF || SourceFileType == FileTypes.CII)
            {
                if (CII_EXEC_TBL.EXEC_NORTH == -1)
                {
                    // NorthDir "-Z" gives 3; any other value gives 0.
                    if (NorthDir == "-Z")
                        CII_EXEC_TBL.EXEC_NORTH = 3;
                    else
                        CII_EXEC_TBL.EXEC_NORTH = 0;
                }
            }
            else
            {

                // EXEC_LIBERAL becomes 1 when OPT_LIBERAL converts to true, and 0 otherwise.
                if (!Convert.ToBoolean(config_SGen.OPT_LIBERAL))
                {
                    CII_EXEC_TBL.EXEC_LIBERAL = 0;
                }
                else
                {
                    CII_EXEC_TBL.EXEC_LIBERAL = 1;
                }

                // EXEC_AMB is set from config_SGen.AMB_TEMP through Val().
                if (INPUT_UNITS_TBL.TEMP_CONVF == 1)
                {
                    CII_EXEC_TBL.EXEC_AMB = config_SGen.AMB_TEMP.Val();
                }
                else
                {
                    CII_EXEC_TBL.EXEC_AMB = config_SGen.AMB_TEMP.Val();

                }

                // Each of the five SI unit names sets 21.598. Any other string, including null,
                // falls to the default and sets 12.
                switch (config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                        CII_EXEC_TBL.EXEC_FRP_EX = 21.598;
                        break;
                    case "SI-MPA":
                        CII_EXEC_TBL.EXEC_FRP_EX = 21.598;
                        break;
                    case "SI-BAR":
                        CII_EXEC_TBL.EXEC_FRP_EX = 21.598;
                        break;
                    case "SI-KG":
                        CII_EXEC_TBL.EXEC_FRP_EX = 21.598;
                        break;
                    case "SI-KPA-INCH":
                        CII_EXEC_TBL.EXEC_FRP_EX = 21.598;
                        break;
                    default:
                        CII_EXEC_TBL.EXEC_FRP_EX = 12;
                        break;
                }

                // For these sources, north is always reset from NorthDir, whatever value it held
                // before.
                if (NorthDir == "-Z")
                    CII_EXEC_TBL.EXEC_NORTH = 3;
                else
                    CII_EXEC_TBL.EXEC_NORTH = 0;
            }

            // Three lines of six values are written from the record, including any values changed
            // above.
            outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_EXEC_TBL.EXEC_PRINT_RB) + CFormat(1, CII_EXEC_TBL.EXEC_PRINT_ALP) + CFormat(1, CII_EXEC_TBL.EXEC_BOURDON) + CFormat(1, CII_EXEC_TBL.EXEC_LOOP) + CFormat(2, CII_EXEC_TBL.EXEC_BOWING) + CFormat(1, CII_EXEC_TBL.EXEC_LIBERAL));
            outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_EXEC_TBL.EXEC_UNIFORM) + CFormat(1, CII_EXEC_TBL.EXEC_STIFEEN) + CFormat(2, CII_EXEC_TBL.EXEC_AMB) + CFormat(2, CII_EXEC_TBL.EXEC_FRP_EX) + CFormat(1, CII_EXEC_TBL.EXEC_OPTIMIZER) + CFormat(1, CII_EXEC_TBL.EXEC_NEXT_NODE));
            outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_EXEC_TBL.EXEC_FINAL_ORD) + CFormat(1, CII_EXEC_TBL.EXEC_COLLI_ORD) + CFormat(1, CII_EXEC_TBL.EXEC_DEG_DETER) + CFormat(1, CII_EXEC_TBL.EXEC_USER_CONT) + CFormat(2, CII_EXEC_TBL.EXEC_FRP_SH) + CFormat(1, CII_EXEC_TBL.EXEC_FRP_LAMI));

            // A target version of 12 or higher adds a fourth line that holds only EXEC_NORTH.
            if (c2_TARGET_VER >= 12)
            {
                outFile.WriteLine(new String(' ', 2) + CFormat(1, CII_EXEC_TBL.EXEC_NORTH));
            }
        }

    }
}

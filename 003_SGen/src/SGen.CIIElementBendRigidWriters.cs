/*
 * Writes the ELEMENTS, NODENAME, BEND, RIGID and EXPJT sections of a text model file from
 * in-memory tables, each section opening with a "#$ " header line padded to eight characters. The
 * element, bend and rigid writers pick the same elements (available ones or those with file codes
 * -100, -101, -10) in the same EL_REF_SORT order. The element and bend writers also renumber nodes
 * through REF_NODEMAPP_TBLs in the same way. This shared filter and order keep the per-element
 * rigid counter written in ELEMENTS in step with the nth line of RIGID. Layouts change with
 * c2_TARGET_VER (cut-offs at 8 and 12) and, for bends, with the first three characters of
 * sOURCE_VER.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        #region ELEMENTS

        /// <summary>
        /// (2015-07-24)
        /// </summary>
        /// <param name="outFile"></param>
        /// <param name="sOURCE_VER"></param>
        /// <param name="c2_TARGET_VER"></param>
        private void Write_ELEMENTS(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // Loop index for the six-per-line output of the real values; it is reused for every
            // element.
            int i = 0;
            // Slots 1 to 53 hold one element's real values and slot 0 is never written, so the
            // array index equals the value's position in the record.
            double[] C2_TMP = new double[54];
            // Slots 1 to 15 hold the element's auxiliary pointers, with slot 0 unused; slot 2 is
            // computed here rather than copied from the row.
            int[] AUX_TMP = new int[16];
            int intOnlyP1 = 0;
            int intOnlyP2 = 0;
            // Running count of elements that have a rigid pointer; it gives each such element the
            // position of its line in the RIGID section.
            int intRigidRefnumvs = 0;
            string strCII_NAME = "";
            // The line name of the previous element written, so a name is only written again when
            // it changes; it starts empty, so the first non-empty name is always written.
            string strCII_NAME_OLD = "";

            /// To check if refnos are using for P1 or P2 (for compatability with CAEPIPE)
            CheckIfOnlyP1(ref intOnlyP1, ref intOnlyP2);

            // The elements written are the available ones and the added ones (file codes -100,
            // -101, -10), in EL_REF_SORT order: the same rows and order Write_RIGID numbers its
            // rigids by. Their nodes are written under their new numbers (the node map's NODE_NEW
            // for its NODE_OLD; a node the map lacks keeps its number).
            var newNumbers = REF_NODEMAPP_TBLs.GroupBy(m => m.NODE_OLD).ToDictionary(g => g.Key, g => g.First().NODE_NEW);
            // Nodes missing from the map keep their old number, e.g. 50 maps to 50. Where the map
            // lists one old node twice, the first NODE_NEW in the table wins because of First() in
            // the grouping.
            Func<int, int> newNode = n => newNumbers.TryGetValue(n, out int v) ? v : n;
            var countTemp = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL || new int[] { -100, -101, -10 }.Contains(r.EL_REF_FID))
                .OrderBy(r => r.EL_REF_SORT).ToList();

            intRigidRefnumvs = 0;

            // The header is written even when no element qualifies, which leaves an empty section.
            outFile.WriteLine("#$ " + "ELEMENTS".PadRight(8));

            foreach (var row in countTemp)
            {
                // Only elements with a rigid pointer advance the counter, e.g. rigid elements
                // third and seventh in sort order get 1 and 2. Elements without one write 0 in
                // that slot.
                if (row.EL_RBAUX > 0)
                {
                    intRigidRefnumvs = intRigidRefnumvs + 1;
                    AUX_TMP[2] = intRigidRefnumvs;
                }
                else
                {
                    AUX_TMP[2] = 0;
                }

                // A copy of DY, so the slope rule below can zero it without changing the row.
                double d_EL_DY = row.EL_DY;

                // Altered to ignore small slope value based on user input
                if (config_SGen.CHKIGNORESLOPE.ToBool())
                {
                    // The horizontal projection of the element's reference vector. A purely
                    // vertical vector has length 0 and skips the check, which also avoids dividing
                    // by zero.
                    Vector3D v = new Vector3D(row.EL_REF_VX, 0, row.EL_REF_VZ);
                    if (v.Length > 0)
                    {
                        // Slope above horizontal in degrees, e.g. VX 100, VZ 0, VY 1 gives
                        // atan(0.01) ≈ 0.57°. With a threshold of 1 the element's DY becomes 0,
                        // while DX and DZ stay unchanged.
                        double dSlopeDeg = Math.Atan(row.EL_REF_VY / v.Length).Abs() * 180 / Math.PI;
                        if (dSlopeDeg < config_SGen.IGNORESLOPEDEG.ToDouble())
                        {
                            d_EL_DY = 0;
                        }
                    }
                }

                C2_TMP[1] = newNode(row.EL_FROM);
                C2_TMP[2] = newNode(row.EL_TO);
                C2_TMP[3] = row.EL_DX;
                C2_TMP[4] = d_EL_DY;
                C2_TMP[5] = row.EL_DZ;
                C2_TMP[6] = row.EL_OD;
                C2_TMP[7] = row.EL_THK;
                C2_TMP[8] = row.EL_INSULTHK;
                C2_TMP[9] = row.EL_CA;
                C2_TMP[10] = row.EL_T1;
                C2_TMP[11] = row.EL_T2;
                C2_TMP[12] = row.EL_T3;
                C2_TMP[13] = row.EL_T4;
                C2_TMP[14] = row.EL_T5;
                C2_TMP[15] = row.EL_T6;
                C2_TMP[16] = row.EL_T7;
                C2_TMP[17] = row.EL_T8;
                C2_TMP[18] = row.EL_T9;
                // Each of the nine P values goes through P_CII with its position 1 to 9 and the P1
                // flag from CheckIfOnlyP1.
                C2_TMP[19] = P_CII(row.EL_P1, 1, intOnlyP1);
                C2_TMP[20] = P_CII(row.EL_P2, 2, intOnlyP1);
                C2_TMP[21] = P_CII(row.EL_P3, 3, intOnlyP1);
                C2_TMP[22] = P_CII(row.EL_P4, 4, intOnlyP1);
                C2_TMP[23] = P_CII(row.EL_P5, 5, intOnlyP1);
                C2_TMP[24] = P_CII(row.EL_P6, 6, intOnlyP1);
                C2_TMP[25] = P_CII(row.EL_P7, 7, intOnlyP1);
                C2_TMP[26] = P_CII(row.EL_P8, 8, intOnlyP1);
                C2_TMP[27] = P_CII(row.EL_P9, 9, intOnlyP1);
                C2_TMP[28] = row.EL_E;
                C2_TMP[29] = row.EL_PR;
                C2_TMP[30] = row.EL_PD;
                C2_TMP[31] = row.EL_INSULD;
                C2_TMP[32] = row.EL_FD;
                C2_TMP[33] = row.EL_PMT;
                C2_TMP[34] = row.EL_MMT;
                C2_TMP[35] = row.EL_SW;
                C2_TMP[36] = row.EL_HP;
                C2_TMP[37] = row.EL_HE1;
                C2_TMP[38] = row.EL_HE2;
                C2_TMP[39] = row.EL_HE3;
                C2_TMP[40] = row.EL_HE4;
                C2_TMP[41] = row.EL_HE5;
                C2_TMP[42] = row.EL_HE6;
                C2_TMP[43] = row.EL_HE7;
                C2_TMP[44] = row.EL_HE8;
                C2_TMP[45] = row.EL_HE9;
                C2_TMP[46] = row.EL_wL;
                C2_TMP[47] = row.EL_47;
                C2_TMP[48] = row.EL_48;
                C2_TMP[49] = row.EL_49;
                C2_TMP[50] = row.EL_50;
                C2_TMP[51] = row.EL_51;
                C2_TMP[52] = row.EL_52;
                C2_TMP[53] = row.EL_53;

                AUX_TMP[1] = row.EL_BENDAUX;
                AUX_TMP[3] = row.EL_EJAUX;
                AUX_TMP[4] = row.EL_RESAUX;
                AUX_TMP[5] = row.EL_DISAUX;
                AUX_TMP[6] = row.EL_FORAUX;
                AUX_TMP[7] = row.EL_UNIAUX;
                AUX_TMP[8] = row.EL_WINAUX;
                AUX_TMP[9] = row.EL_OFFAUX;
                AUX_TMP[10] = row.EL_ALLOWAUX;
                AUX_TMP[11] = row.EL_INTERSAUX;
                AUX_TMP[12] = row.EL_NNAMEAUX;
                AUX_TMP[13] = row.EL_REDAUX;
                AUX_TMP[14] = row.EL_FLGAUX;
                AUX_TMP[15] = row.EL_EQNLAUX;

                // i takes the values 1, 7, 13, 19, 25, 31, 37 and 43, giving eight lines of six
                // that cover slots 1 to 48.
                for (i = 1; i <= 43; i += 6)
                {
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, C2_TMP[i]) + CFormat(2, C2_TMP[i + 1]) + CFormat(2, C2_TMP[i + 2]) + CFormat(2, C2_TMP[i + 3]) + CFormat(2, C2_TMP[i + 4]) + CFormat(2, C2_TMP[i + 5]));
                }

                // The ninth line carries only the five remaining slots, 49 to 53.
                outFile.WriteLine(new string(' ', 2) + CFormat(2, C2_TMP[49]) + CFormat(2, C2_TMP[50]) + CFormat(2, C2_TMP[51]) + CFormat(2, C2_TMP[52]) + CFormat(2, C2_TMP[53]));

                // Targets of 12 and above get three extra lines per element: the element name, the
                // line name and a fixed pair of -1 values.
                if (c2_TARGET_VER >= 12)
                {
                    string strELEMENT = row.EL_NAME;

                    // A missing area is passed as "_", and a missing pipe spec or line number as
                    // an empty string.
                    strCII_NAME = RalleTro.Tools.CII_EL_TBL.GetShowLineNo(IsAreaUsedAsKey, row.EL_REF_AREA ?? "_", IsPipeSpecUsedAsKey, row.EL_REF_PIPESPEC ?? "", row.EL_REF_LINENO ?? "");
                    if (strCII_NAME != strCII_NAME_OLD)
                    {
                        // On a change of line name, that name is appended after a "*". For
                        // example, "E1" with line name "L2" becomes "E1 *L2", and an empty element
                        // name gives "*L2".
                        strELEMENT += (strELEMENT != "" ? " " : "") + "*" + strCII_NAME;
                    }

                    if (strELEMENT != "")
                    {
                        // Text lines are written as the text's length followed by one space and
                        // the text. An empty text writes a length of 0 with no text.
                        outFile.WriteLine(new string(' ', 7) + CFormat(10, strELEMENT.Length) + new string(' ', 1) + strELEMENT);
                    }
                    else
                    {
                        outFile.WriteLine(new string(' ', 7) + CFormat(10, 0));
                    }

                    if (strCII_NAME != strCII_NAME_OLD)
                    {
                        outFile.WriteLine(new string(' ', 7) + CFormat(10, strCII_NAME.Length) + new string(' ', 1) + strCII_NAME);
                    }
                    else
                    {
                        outFile.WriteLine(new string(' ', 7) + CFormat(10, 0));
                    }
                    // Updated after both name lines are written, since both comparisons above must
                    // see the previous element's name.
                    strCII_NAME_OLD = strCII_NAME;
                    outFile.WriteLine(new string(' ', 2) + CFormat(1, -1) + CFormat(1, -1));
                }

                // The 15 auxiliary values go out as lines of 6, 6 and 3, and slot 2 carries the
                // rigid counter set above.
                outFile.WriteLine(new string(' ', 2) + CFormat(1, AUX_TMP[1]) + CFormat(1, AUX_TMP[2]) + CFormat(1, AUX_TMP[3]) + CFormat(1, AUX_TMP[4]) + CFormat(1, AUX_TMP[5]) + CFormat(1, AUX_TMP[6]));
                outFile.WriteLine(new string(' ', 2) + CFormat(1, AUX_TMP[7]) + CFormat(1, AUX_TMP[8]) + CFormat(1, AUX_TMP[9]) + CFormat(1, AUX_TMP[10]) + CFormat(1, AUX_TMP[11]) + CFormat(1, AUX_TMP[12])); // (v2.0.3.7) 17/08/2015
                outFile.WriteLine(new string(' ', 2) + CFormat(1, AUX_TMP[13]) + CFormat(1, AUX_TMP[14]) + CFormat(1, AUX_TMP[15])); // (v2.0.3.7) 17/08/2015
            }
        }

        #endregion

        #region NODENAME
        /// <summary>
        /// (2015-07-21)
        /// </summary>
        /// <param name="outFile"></param>
        /// <param name="sOURCE_VER"></param>
        /// <param name="c2_TARGET_VER"></param>
        private void Write_NODENAME(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // Missing names are written as empty text and padded like any other.
            string sNAME_FROM = "";
            string sNAME_TO = "";

            var row =
                from r in CII_NODENAME_TBLs
                orderby r.NNAM_ID
                select new { r.NNAM_FROM, r.NNAM_TO };

            // Unlike the other sections, NODENAME is left out entirely, header included, when the
            // table has no rows.
            if (row.Count() > 0)
            {
                outFile.WriteLine("#$ " + "NODENAME".PadRight(8));
                foreach (var r in row)
                {
                    sNAME_FROM = r.NNAM_FROM == null ? "" : r.NNAM_FROM;
                    sNAME_TO = r.NNAM_TO == null ? "" : r.NNAM_TO;
                    // Fixed-width columns of 26 and 25 characters. A name longer than its column
                    // makes the padding count negative, and new string then throws
                    // ArgumentOutOfRangeException.
                    outFile.WriteLine(new string(' ', 2) + sNAME_FROM + new string(' ', 26 - sNAME_FROM.Length) + sNAME_TO + new string(' ', 25 - sNAME_TO.Length));
                }
            }
        }
        #endregion

        #region BEND
        /// <summary>
        /// (2015-07-21)
        /// </summary>
        /// <param name="outFile"></param>
        /// <param name="sOURCE_VER"></param>
        /// <param name="c2_TARGET_VER"></param>
        private void Write_BEND(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // Slots 1 to 14 hold one bend record and slot 0 is unused. The array is reused across
            // records, so a slot that a branch does not set keeps its earlier value; within one
            // call the branch never changes, since sOURCE_VER is fixed.
            double[] mBend = new double[15];
            double PI = Math.PI;

            outFile.WriteLine("#$ " + "BEND".PadRight(8));

            // One record per bend element (EL_BENDAUX > 0, the bend row with that BEND_ID) of
            // non-zero length DL, in the order Write_ELEMENTS writes the elements. NODE_NEW is the
            // new number of the element's to-node (the node map's NODE_NEW for its NODE_OLD); the
            // bend before it is the bend of the element that ends at its from-node (radius and
            // angle 0 with none). A bend with no first node writes type, angle and node 0.
            var newNumbers = REF_NODEMAPP_TBLs.GroupBy(m => m.NODE_OLD).ToDictionary(g => g.Key, g => g.First().NODE_NEW);
            Func<int, int> newNode = n => newNumbers.TryGetValue(n, out int v) ? v : n;
            // The condition DL > 0 guarantees the divisions by DL in the tolerance checks below.
            // The search for the preceding bend runs over every element, whether or not it is
            // available, and takes the first match.
            var bendRows = (from el in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && (r.EL_REF_AVAIL || new int[] { -100, -101, -10 }.Contains(r.EL_REF_FID)))
                            orderby el.EL_REF_SORT
                            let p = CII_BEND_TBLs.FirstOrDefault(b => b.BEND_ID == el.EL_BENDAUX)
                            let DL = MyFunctions.Len(el.EL_DX, el.EL_DY, el.EL_DZ)
                            where p != null && DL > 0.0
                            let prevEl = CII_EL_TBLs.FirstOrDefault(e => e.EL_TO == el.EL_FROM && e.EL_BENDAUX > 0)
                            let prev = prevEl == null ? null : CII_BEND_TBLs.FirstOrDefault(b => b.BEND_ID == prevEl.EL_BENDAUX)
                            select new
                            {
                                p.BEND_R,
                                BEND_TYPE = p.BEND_NODE1 == 0 ? 0 : p.BEND_TYPE,
                                BEND_ANG1 = p.BEND_NODE1 == 0 ? 0 : p.BEND_ANG1,
                                p.BEND_NODE1,
                                p.BEND_ANG2,
                                p.BEND_NODE2,
                                p.BEND_ANG3,
                                p.BEND_NODE3,
                                p.BEND_MITER,
                                p.BEND_THK,
                                p.BEND_SEAM,
                                p.BEND_FLEX,
                                BEND_R_FROM = prev == null ? 0.0 : prev.BEND_R,
                                BEND_DEG_FROM = prev == null ? 0.0 : prev.BEND_DEG,
                                NODE_NEW = newNode(el.EL_TO),
                                DL,
                                p.BEND_DEG
                            }).ToList();
            foreach (var r in bendRows)
            {
                // PXF, PCF and IDF sources get their bend node numbers from the element's
                // renumbered to-node. Every other source copies the bend table's nodes.
                switch (sOURCE_VER.Left(3))
                {
                    case "PXF":
                    case "PCF":
                    case "IDF":
                        {
                            mBend[1] = r.BEND_R;
                            mBend[2] = r.BEND_TYPE;
                            // A fixed value written in place of the first angle for these sources.
                            mBend[3] = -2.0202;
                            // The to-node's new number minus 1, e.g. 30 gives 29, while the second
                            // node below gets 28.
                            mBend[4] = r.NODE_NEW - 1;
                            mBend[7] = r.BEND_ANG3;
                            mBend[8] = r.BEND_NODE3;
                            mBend[9] = r.BEND_MITER;
                            mBend[10] = r.BEND_THK;
                            mBend[11] = r.BEND_SEAM;
                            mBend[12] = r.BEND_FLEX;
                            // With the option off, the bend type is written as 0 for these sources
                            // only.
                            if (!config_SGen.OPT_BEND_TYPE.ToBool())
                            {
                                mBend[2] = 0;
                            }
                            // R·tan(θ/2) is the tangent length of a bend of radius R and angle θ.
                            // For example, R 100 and 90° give 100, and with DL 102 the error is
                            // 2/102 ≈ 0.02, below 0.03. In that case the bend fills the element
                            // and the second angle and node are written as 0.
                            if (((r.BEND_R * Math.Tan(((r.BEND_DEG / 2) * PI) / 180)) - r.DL).Abs() / r.DL < 0.03)
                            {
                                mBend[5] = 0;
                                mBend[6] = 0;
                            }
                            else
                            {
                                if (r.BEND_R_FROM > 0)
                                {
                                    // When a bend precedes this element, both tangent lengths
                                    // together are compared with DL, using a looser 4% tolerance.
                                    if (((r.BEND_R * Math.Tan(((r.BEND_DEG / 2) * PI) / 180)) + (r.BEND_R_FROM * Math.Tan(((r.BEND_DEG_FROM / 2) * PI) / 180)) - r.DL).Abs() / r.DL < 0.04)
                                    {
                                        mBend[5] = 0;
                                        mBend[6] = 0;
                                    }
                                    else {
                                        mBend[5] = r.BEND_ANG2;
                                        mBend[6] = r.NODE_NEW - 2;
                                    }
                                }
                                else
                                {
                                    mBend[5] = r.BEND_ANG2;
                                    mBend[6] = r.NODE_NEW - 2;
                                }
                            }
                            break;
                        }
                    // Slots 13 and 14 are set only in this branch. For PXF, PCF and IDF sources
                    // they stay 0 from the array's creation.
                    default: //For all other version
                        {
                            mBend[1] = r.BEND_R;
                            mBend[2] = r.BEND_TYPE;
                            mBend[3] = r.BEND_ANG1;
                            // Node numbers above 1000000 have 1000000 taken off, e.g. 1000025
                            // becomes 25, and smaller numbers pass through unchanged.
                            mBend[4] = r.BEND_NODE1 > 1000000 ? r.BEND_NODE1 - 1000000 : r.BEND_NODE1;
                            mBend[5] = r.BEND_ANG2;
                            mBend[6] = r.BEND_NODE2 > 1000000 ? r.BEND_NODE2 - 1000000 : r.BEND_NODE2;
                            mBend[7] = r.BEND_ANG3;
                            mBend[8] = r.BEND_NODE3 > 1000000 ? r.BEND_NODE3 - 1000000 : r.BEND_NODE3;
                            mBend[9] = r.BEND_MITER;
                            mBend[10] = r.BEND_THK;
                            mBend[11] = r.BEND_SEAM;
                            mBend[12] = r.BEND_FLEX;
                            mBend[13] = r.BEND_THK;
                            mBend[14] = r.BEND_SEAM;

                            break;
                        }
                }

                // Targets of 8 and below get 13 values per bend, so slot 14 is only output for
                // later targets.
                if (c2_TARGET_VER <= 8)
                    PrintArray6(outFile, 13, mBend, 2);
                else
                    PrintArray6(outFile, 14, mBend, 2);
            }
        }
        #endregion

        #region RIGID
        /// <summary>
        /// (2015-07-21)
        /// </summary>
        /// <param name="outFile"></param>
        /// <param name="sOURCE_VER"></param>
        /// <param name="c2_TARGET_VER"></param>
        private void Write_RIGID(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // The header is written even when no rigid element qualifies.
            outFile.WriteLine("#$ " + "RIGID".PadRight(8));

            // An element is paired with the available rigid whose RIGI_ID equals its rigid
            // pointer. Ordering by EL_REF_SORT lines up the nth line here with the nth rigid
            // element counted in ELEMENTS.
            var row = from rigid in CII_RIGID_TBLs.Where(r => r.RIGI_REF_AVAIL)
                      join el in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && (r.EL_REF_AVAIL || new int[] { -100, -101, -10 }.Contains(r.EL_REF_FID))) on rigid.RIGI_ID equals el.EL_RBAUX
                      orderby el.EL_REF_SORT
                      select new { rigid.RIGI_WGT, rigid.RIGI_C2_TYPE };

            foreach (var r in row)
            {
                // Targets of 8 and below write the weight alone, and later targets add the type on
                // the same line.
                if (c2_TARGET_VER <= 8)
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r.RIGI_WGT));
                else
                    outFile.WriteLine(new string(' ', 2) + CFormat(2, r.RIGI_WGT) + CFormat(2, r.RIGI_C2_TYPE));

            }
        }
        #endregion

        #region EXPJT
        /// <summary>
        /// (2015-07-21)
        /// </summary>
        /// <param name="outFile"></param>
        /// <param name="sOURCE_VER"></param>
        /// <param name="c2_TARGET_VER"></param>
        private void Write_EXPJT(System.IO.StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            // Slots 1 to 5 hold one joint's values and slot 0 is unused. Length - 1 is therefore
            // 5, the number of values passed to PrintArray6.
            double[] mEXPJ = new double[6];
            // The header is written even when the table is empty.
            outFile.WriteLine("#$ " + "EXPJT".PadRight(8));

            // Every joint row is written, ordered by EXPJ_ID, with no availability filter.
            var row =
                        from r in (from r in CII_EXPJT_TBLs orderby r.EXPJ_ID select r)
                        select new { r.EXPJ_AX_STIFF, r.EXPJ_TRANS_STIFF, r.EXPJ_BEND_STIFF, r.EXPJ_TOR_STIFF, r.EXPJ_EFF_DIA };

            foreach (var r in row)
            {
                // The five values are stored in fixed order: axial, transverse, bending and
                // torsional stiffness, then effective diameter.
                mEXPJ[1] = r.EXPJ_AX_STIFF;
                mEXPJ[2] = r.EXPJ_TRANS_STIFF;
                mEXPJ[3] = r.EXPJ_BEND_STIFF;
                mEXPJ[4] = r.EXPJ_TOR_STIFF;
                mEXPJ[5] = r.EXPJ_EFF_DIA;
                PrintArray6(outFile, mEXPJ.Length - 1, mEXPJ, 2);
            }
        }
        #endregion

    }

}

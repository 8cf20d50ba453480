/*
 * Builds dummy pipe members for user-defined supports and splits such supports into several
 * restraint records. The public method reads the user entries whose class option is "[DUM]" and
 * finds the matching restraints in REF_REST_TBLs. For each distinct comma-separated type string of
 * a support it picks a numeric type code, a friction and a gap. The first type rewrites the
 * matched restraint as PART-1, and each further type appends PART-2, PART-3 and so on at the same
 * node. The two private helpers append one segment row to REF_SEGM_TBLs and one element row to
 * CII_EL_TBLs for a dummy member. These three class lists are shared state that the methods append
 * to or edit in place.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {

        #region ********************************-ADD_SEG, ADD_ELE-********************************

        /// <summary>
        /// Appends one segment row for a dummy member. A single pipe size is used for the start,
        /// end, min and max size, and the same direction vector is used at both ends. The memo
        /// records the end nodes, so nodes 10 and 20 give "-10-20-", and NUMEL is fixed at 1.
        /// </summary>
        private void Add_Segment_For_Dummy_By_User_M(int sEGM_ID,
                                                    int sEGM_SNODE,
                                                    int sEGM_ENODE,
                                                    string pPSize,
                                                    int sEGM_HEADERTYPE,
                                                    double vX,
                                                    double vY,
                                                    double vZ)
        {
            // Every field below is set through the last index, so the new row must stay at the end
            // of the list until the method returns.
            REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = sEGM_ID;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = sEGM_SNODE;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ENODE = sEGM_ENODE;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = pPSize;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EPSIZE = pPSize;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MINPSIZE = pPSize;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MAXPSIZE = pPSize;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = vX;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = vY;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = vZ;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVX = vX;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVY = vY;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVZ = vZ;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_HEADERTYPE = sEGM_HEADERTYPE;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + sEGM_SNODE + "-" + sEGM_ENODE + "-";
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = 1;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ETYPE = 0;
            this.REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_NUMEL = 1;
        }

        /// <summary>
        /// Dummy 요소 추가 내용
        /// </summary>
        private void Add_Element_For_Dummy_By_User_M(int eL_ID,
                                                     int eL_FROM,
                                                     int eL_TO,
                                                     string pPSize,
                                                     string eL_L,
                                                     double vX,
                                                     double vY,
                                                     double vZ,
                                                     string eL_REF_PIPESPEC,
                                                     int sEGM_ID,
                                                     string eL_UNIT_L)
        {
            // Overload without extra length: it forwards with l_Added = 0, so the element length
            // is only the number parsed from eL_L.
            Add_Element_For_Dummy_By_User_M(eL_ID, eL_FROM, eL_TO, pPSize, eL_L, vX, vY, vZ, eL_REF_PIPESPEC, sEGM_ID, eL_UNIT_L, 0);
        }

        /// <summary>
        /// Dummy 요소 추가 내용
        /// </summary>
        private void Add_Element_For_Dummy_By_User_M(int eL_ID,
                                                     int eL_FROM,
                                                     int eL_TO,
                                                     string pPSize,
                                                     string eL_L,
                                                     double vX,
                                                     double vY,
                                                     double vZ,
                                                     string eL_REF_PIPESPEC,
                                                     int sEGM_ID,
                                                     string eL_UNIT_L,
                                                     double l_Added)
        {
            double _OD = 0, L1 = 0, L2 = 0, L3 = 0;
            string pipeUnit = "";
            double Pipe_L = 0;
            CII_EL_TBLs.Add(new CII_EL_TBL());
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = eL_ID;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = eL_FROM;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = eL_TO;
            // The unit of the given length is taken from its text. When InStr gives a nonzero
            // result for "INCH" the value is in inches, and anything else counts as millimetres,
            // so "12 INCH" gives INCH and "300" gives MM.
            if (eL_L.ToUpper().InStr("INCH") != 0) pipeUnit = "INCH";
            else
                pipeUnit = "MM";
            // Val turns the length text into the number used as the length, in the unit found
            // above.
            Pipe_L = eL_L.Val();
            // The outside diameter follows the element's own unit: an INCH element takes the NPS
            // outside diameter in inches, and any other unit uses ODfromNPS.
            if (eL_UNIT_L.ToUpper() == "INCH")
            {
                _OD = Convert.ToDouble(pPSize.PSize_NPS().OD(Unit_Ls.inch).ToDouble());
            }
            else
            {
                _OD = Convert.ToDouble(pPSize.PSize_NPS().ODfromNPS());
            }

            // Same unit on both sides: l_Added is added as is and the direction vector is scaled
            // by the sum. For example, "100 MM" with l_Added 20 and vector (1,0,0) gives DX 120.
            if (pipeUnit == eL_UNIT_L.ToUpper())
            {
                Pipe_L += l_Added;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = Pipe_L * vX;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = Pipe_L * vY;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = Pipe_L * vZ;
            }
            else
            {
                // Units differ. l_Added is in the element's unit, so it is converted to the
                // length's unit before adding, and the sum is converted back to the element's unit
                // for the deltas.
                if (eL_UNIT_L.ToUpper() == "INCH")
                {
                    // Length in MM, element in INCH: "254" with l_Added 2 gives 254 + 50.8 = 304.8
                    // mm, and DX = 304.8 / 25.4 = 12 inches for vector (1,0,0).
                    Pipe_L += l_Added * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = Pipe_L * vX / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = Pipe_L * vY / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = Pipe_L * vZ / 25.4;
                }
                else
                {
                    // Reached when the element unit is not INCH and differs from the length's
                    // unit, that is an INCH length with an MM element, or any element unit other
                    // than INCH or MM. For example, "10 INCH" with l_Added 50.8 gives 10 + 2 = 12,
                    // and DX = 12 × 25.4 = 304.8.
                    Pipe_L += l_Added / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = Pipe_L * vX * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = Pipe_L * vY * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = Pipe_L * vZ * 25.4;
                }
            }
            // The unscaled direction vector is kept beside the deltas, so the direction stays
            // available even when the length is zero.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = vX;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = vY;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = vZ;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OD = _OD;
            // Fixed area and line number values tag the row as a dummy element, and EL_REF_FID is
            // set to -1 instead of an id.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_AREA = "DUMMY";
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_LINENO = "_DUM-DUM";
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = eL_REF_PIPESPEC;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PSIZE = pPSize;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_SEGNO = sEGM_ID;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_FID = -1;
            // The unit is stored upper-cased, so later comparisons see "INCH" or "MM" whatever
            // case the caller used.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIT_L = eL_UNIT_L.ToUpper();
        }

        #endregion ********************************-ADD_SEG, ADD_ELE-********************************

        /// <summary>
        /// Dummy 생성 
        /// </summary>
        /// <param name="_dUM_UNIT_L">Dummy 길이의 기본 단위</param>
        /// <param name="uSER_REST_TBLs">User-Defined Support정보</param>
        #region -Make_Dummy_For_Support_User_M-

        public void Support_Split_Tags_For_Special_Multi_Functions_M(string _dUM_UNIT_L,
                                                                     List<USER_REST_TBL> uSER_REST_TBLs)
        {
            // dd1 is the default friction (0.4) and dd2 the friction for sliding pads (0.1). The
            // dd3/dd4 pairs give the friction and gap for the X group and LIM types, and all of
            // them are 0.
            double dd1 = 0.4, dd2 = 0.1, dd3X = 0, dd3Y = 0, dd4X = 0, dd4Y = 0;
            // Only user supports whose class option is exactly "[DUM]" are split, and their tags
            // drive the search below.
            List<string> special_Supports = uSER_REST_TBLs.Where(x => x.REST_D_CLASSOPT == "[DUM]").Select(x => x.REST_TAG).ToList();

            // Nothing to split, so REF_REST_TBLs is left untouched.
            if (special_Supports.Count() == 0) return;

            // The match strips ":PART-2", so a record tagged "T:PART-2" is handled like one tagged
            // "T". ToList takes a snapshot because the loop appends to REF_REST_TBLs, which would
            // otherwise break the enumeration.
            foreach (REF_REST_TBL r1_1 in REF_REST_TBLs.Where(x => (special_Supports.Contains(x.REST_TAG.Replace(":PART-2", "")))).ToList())
            {
                // The first user entry with the base tag supplies the type list, size, length and
                // class option. Without one, the restraint is left as it is.
                var usReTBL = uSER_REST_TBLs.Where(x => x.REST_TAG == r1_1.REST_TAG.Replace(":PART-2", "")).FirstOrDefault();
                if (usReTBL == null) continue;
                string this_Tag = usReTBL.REST_TAG;
                string this_Pipe = usReTBL.REST_D_PSIZE;
                string this_Length = usReTBL.REST_D_LENGTH;
                string this_CLaO = usReTBL.REST_D_CLASSOPT;
                int idx_zIn_Tag = 0;
                // Each distinct non-empty type from the Split2 result becomes one part, numbered
                // from 1 in the order it appears. A repeated type, as in "GUIDE,X,GUIDE", yields
                // only two parts.
                foreach (string _str in usReTBL.REST_TYPE_STR.Split2(",").Where(x => x != "").Distinct())
                {
                    idx_zIn_Tag++;
                    // Each type starts from code 15 when IsZUp is set and 14 otherwise, which are
                    // the codes this switch gives to "+Z" and "+Y".
                    int last_Type = RalleTro.Tools.EL_PRITERO.IsZUp ? 15 : 14;
                    int byUser_Ref = 0;
                    string User_Defined_PSize = null;
                    string User_Defined_Length = null;
                    int User_Class_Number = 0;

                    switch (_str)
                    {
                        // The three dummy types keep that starting code and are the only ones that
                        // set REST_D_BYUSER (1, 2 or 3), the pipe size, the length and the class
                        // number. Every other type leaves these null or 0.
                        case "BASE SUPPORT":
                            last_Type = RalleTro.Tools.EL_PRITERO.IsZUp ? 15 : 14;
                            byUser_Ref = 1;
                            User_Defined_PSize = this_Pipe.PSize();
                            User_Defined_Length = this_Length;
                            User_Class_Number = (this_CLaO == "[DUM]" ? 1 : 0);
                            break;

                        case "HORIZONTAL DUMMY":
                            last_Type = RalleTro.Tools.EL_PRITERO.IsZUp ? 15 : 14;
                            byUser_Ref = 2;
                            User_Defined_PSize = this_Pipe.PSize();
                            User_Defined_Length = this_Length;
                            User_Class_Number = (this_CLaO == "[DUM]" ? 1 : 0);
                            break;

                        case "HORIZONTAL TWO DUMMIES":
                            last_Type = RalleTro.Tools.EL_PRITERO.IsZUp ? 15 : 14;
                            byUser_Ref = 3;
                            User_Defined_PSize = this_Pipe.PSize();
                            User_Defined_Length = this_Length;
                            User_Class_Number = (this_CLaO == "[DUM]" ? 1 : 0);
                            break;

                        case "GUIDE":
                            last_Type = 8;
                            break;

                        case "LIM":
                            last_Type = 9;
                            break;

                        case "X":
                            last_Type = 2;
                            break;

                        case "Y":
                            last_Type = 3;
                            break;

                        case "Z":
                            last_Type = 4;
                            break;

                        case "SLIDING PAD":
                            last_Type = -1;
                            break;

                        case "SLIDING PAD FOR GUIDE":
                            last_Type = -108;
                            break;

                        case "SLIDING PAD FOR LIM":
                            last_Type = -109;
                            break;

                        case "SPRING HANGER":
                            last_Type = -1000;
                            break;

                        case "FULL ANCHOR":
                            last_Type = 1;
                            break;

                        case "PICK-UP FOR OTHER":
                            last_Type = -100;
                            break;

                        // Both riser entries share one code and explicitly set the dummy marker to
                        // 0.
                        case "RESTING(+Y) FOR RISER":
                        case "RESTING(+Z) FOR RISER":
                            last_Type = -114;
                            byUser_Ref = 0;
                            break;

                        case "XSNB":
                            last_Type = 10;
                            break;

                        case "YSNB":
                            last_Type = 11;
                            break;

                        case "ZSNB":
                            last_Type = 12;
                            break;

                        case "+X":
                            last_Type = 13;
                            break;

                        case "+Y":
                            last_Type = 14;
                            break;

                        case "+Z":
                            last_Type = 15;
                            break;

                        case "-X":
                            last_Type = 16;
                            break;

                        case "-Y":
                            last_Type = 17;
                            break;

                        case "-Z":
                            last_Type = 18;
                            break;

                        case "XROD":
                            last_Type = 27;
                            break;

                        case "YROD":
                            last_Type = 28;
                            break;

                        case "ZROD":
                            last_Type = 29;
                            break;

                        case "+XROD":
                            last_Type = 30;
                            break;

                        case "+YROD":
                            last_Type = 31;
                            break;

                        case "+ZROD":
                            last_Type = 32;
                            break;

                        case "-XROD":
                            last_Type = 33;
                            break;

                        case "-YROD":
                            last_Type = 34;
                            break;

                        case "-ZROD":
                            last_Type = 35;
                            break;


                        case "NOT VALID":
                            last_Type = -10;
                            break;

                        // An unknown type string falls back to the +Z or +Y code with no dummy
                        // data, so a misspelt type becomes that code without any error.
                        default:
                            last_Type = RalleTro.Tools.EL_PRITERO.IsZUp ? 15 : 14;
                            byUser_Ref = 0;
                            break;
                    }

                    //For Setting Friction & Gap Parameter...
                    double mu_parameter = dd1;
                    // Gap defaults to 0 and friction to dd1. Codes that match none of the branches
                    // below, such as the +Z/+Y starting codes, the spring hanger or the full
                    // anchor, keep 0.4 and 0.
                    double gap_parameter = 0;

                    // These codes take the dd3X/dd4X pair, which gives 0 friction and 0 gap with
                    // the values above.
                    if (last_Type == 8 //-----------------------[GUIDE]
                     || last_Type == 2 //-----------------------[X]
                     || last_Type == 13 //----------------------[+X]
                     || last_Type == 16 //----------------------[-X] 
                     || last_Type == 18) //---------------------[-Z]
                    {
                        mu_parameter = dd3X;
                        gap_parameter = dd4X;
                    }
                    else if (RalleTro.Tools.EL_PRITERO.IsZUp && (last_Type == 3 || last_Type == 14)) // [Y, +Y]
                    {
                        mu_parameter = dd3X;
                        gap_parameter = dd4X;
                    }
                    else if (!RalleTro.Tools.EL_PRITERO.IsZUp && (last_Type == 4 || last_Type == 15)) // [Z, +Z]
                    {
                        mu_parameter = dd3X;
                        gap_parameter = dd4X;
                    }
                    else if (last_Type == 9) //----------------[LIM]
                    {
                        mu_parameter = dd3Y;
                        gap_parameter = dd4Y;
                    }
                    else if (last_Type == -1) //---------------[SLIDING PAD]
                    {
                        mu_parameter = dd2;
                    }
                    else if (last_Type == -108)//--------------[SLIDING PAD FOR GUIDE]
                    {
                        mu_parameter = dd2;
                    }
                    else if (last_Type == -109)//--------------[SLIDING PAD FOR LIM]
                    {
                        mu_parameter = dd2;
                    }
                    else if (last_Type == 10 //----------------[XSNB]
                          || last_Type == 11 //----------------[YSNB] 
                          || last_Type == 12 //----------------[ZSNB] 
                          || last_Type == 27
                          || last_Type == 28
                          || last_Type == 29
                          || last_Type == 30 //----------------[+XROD]
                          || last_Type == 31 //----------------[+YROD]
                          || last_Type == 32 //----------------[+ZROD]
                          || last_Type == 33 //----------------[-XROD]
                          || last_Type == 34 //----------------[-YROD]
                          || last_Type == 35) //---------------[-ZROD]
                    {
                        mu_parameter = 0;
                        gap_parameter = 0;
                    }
                    // The first part reuses the matched restraint in place and renames it
                    // Tag:PART-1, so it keeps its node and other fields. The base tag comes from
                    // the user entry, not from the old record.
                    if (idx_zIn_Tag == 1)
                    {
                        r1_1.REST_TAG = this_Tag + ":PART-1";
                        r1_1.REST_TYPE = last_Type;
                        r1_1.REST_MU = mu_parameter;
                        r1_1.REST_GAP = gap_parameter;
                        r1_1.REST_D_BYUSER = byUser_Ref;
                        r1_1.REST_D_PSIZE = User_Defined_PSize;
                        r1_1.REST_D_PSIZE2 = User_Defined_PSize;
                        r1_1.REST_D_LEN = User_Defined_Length;
                        r1_1.REST_D_CLA = User_Class_Number;
                    }
                    else
                    {
                        // Later parts are new restraints at the same node, copying the VHH,
                        // component, size and FID fields from the matched record. For example,
                        // "BASE SUPPORT,GUIDE" on tag T gives T:PART-1 with code 15 or 14 and
                        // dummy data, plus a new T:PART-2 with code 8.
                        REF_REST_TBLs.Add(new REF_REST_TBL
                        {
                            REST_TAG = this_Tag + $":PART-{idx_zIn_Tag}",
                            REST_NODE = r1_1.REST_NODE,
                            REST_TYPE = last_Type,
                            REST_MU = mu_parameter,
                            REST_GAP = gap_parameter,
                            REST_VHH = r1_1.REST_VHH,
                            REST_D_BYUSER = byUser_Ref,
                            REST_D_PSIZE = User_Defined_PSize,
                            REST_D_PSIZE2 = User_Defined_PSize,
                            REST_D_LEN = User_Defined_Length,
                            REST_D_CLA = User_Class_Number,
                            REST_MCOMP_NO = r1_1.REST_MCOMP_NO,
                            REST_MCOMP_TYPE = r1_1.REST_MCOMP_TYPE,
                            REST_CCOMP_NO = r1_1.REST_CCOMP_NO,
                            REST_R_PSIZE = r1_1.REST_R_PSIZE,
                            REST_REF_FID = r1_1.REST_REF_FID,
                        });
                    }
                }



            }


        }

        #endregion -Make_Dummy_For_Support_User_M-
    }
}

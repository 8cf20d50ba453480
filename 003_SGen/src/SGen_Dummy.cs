/*
 * Builds dummy piping records and splits multi-function supports into separate restraint parts.
 * Add_Segment_For_Dummy_By_User appends one uniform segment to REF_SEGM_TBLs. The two
 * Add_Element_For_Dummy_By_User overloads append one element to CII_EL_TBLs, turning a length
 * string and a direction vector into element deltas in the element's unit.
 * Support_Split_Tags_For_Special_Multi_Functions matches user restraint rows that carry a dummy
 * size against REF_REST_TBLs by tag, then maps each comma-separated type name to a restraint code,
 * friction and gap. The first part of a tag rewrites the existing row, and every later part is
 * appended as a new row at the same node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Appends a single segment record. Start, end, minimum and maximum sizes all take the one
        /// pPSize value, and start and end direction share one vector, so the segment has no taper
        /// or bend. STYPE, ETYPE and NUMEL are always set to the fixed values 1, 0 and 1.
        /// </summary>
        private void Add_Segment_For_Dummy_By_User(int sEGM_ID, int sEGM_SNODE, int sEGM_ENODE, string pPSize, int sEGM_HEADERTYPE, double vX, double vY, double vZ)
        {
            // The new record is appended first, and each later line writes to index Count - 1.
            // Nothing else may add to REF_SEGM_TBLs until the method returns, or the writes land
            // on the wrong record.
            REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = sEGM_ID;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = sEGM_SNODE;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ENODE = sEGM_ENODE;
            // The same size string goes into all four size fields, so one pipe size describes the
            // whole segment.
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = pPSize;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EPSIZE = pPSize;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MINPSIZE = pPSize;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MAXPSIZE = pPSize;
            // The one direction vector is copied into both the start and end vector fields.
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = vX;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = vY;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = vZ;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVX = vX;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVY = vY;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVZ = vZ;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_HEADERTYPE = sEGM_HEADERTYPE;
            // The memo wraps the node numbers in dashes. For example, start node 10 and end node
            // 20 give "-10-20-".
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + sEGM_SNODE.ToString() + "-" + sEGM_ENODE.ToString() + "-";
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = 1;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ETYPE = 0;
            REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_NUMEL = 1;
        }

        // Overload for Add_Element_For_Dummy_By_User with 12 parameters
        private void Add_Element_For_Dummy_By_User(int eL_ID, int eL_FROM, int eL_TO, string pPSize, string eL_L, double vX, double vY, double vZ, string eL_REF_PIPESPEC, int sEGM_ID, string eL_UNIT_L, double l_Added)
        {
            // Appends one element record. The unit of the length text is set against the element's
            // own unit eL_UNIT_L, and the extra length l_Added is converted when they differ. The
            // resulting length then scales the direction vector into DX, DY and DZ, given in
            // eL_UNIT_L.
            var OD = 0.0;
            double tmpLL = 0;
            var UnitL = "";
            CII_EL_TBLs.Add(new CII_EL_TBL());
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = eL_ID;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = eL_FROM;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = eL_TO;
            // The length text counts as inches when InStr on its upper-cased form for "INCH"
            // returns a nonzero value. Any other text is treated as millimetres.
            if (eL_L.ToUpper().InStr("INCH") != 0)
            {
                UnitL = "INCH";
            }
            else
            {
                UnitL = "MM";
            }
            // Only the numeric value of the length string is kept from here on. The unit word was
            // already read into UnitL above.
            tmpLL = eL_L.Val();
            // The outside diameter comes from the nominal size derived from pPSize. The inch table
            // is used when the element unit is INCH, and ODfromNPS is used otherwise.
            if (eL_UNIT_L.ToUpper() == "INCH")
            {
                OD = RalleTro.Extensions.StringExtensions.OD(RalleTro.Extensions.StringExtensions.PSize_NPS(pPSize), Unit_Ls.inch).ToDouble();
            }
            else
            {
                OD = Convert.ToDouble(RalleTro.Extensions.StringExtensions.ODfromNPS(RalleTro.Extensions.StringExtensions.PSize_NPS(pPSize)));
            }
            // When the text unit matches the element unit, l_Added is in that unit already. It is
            // summed with the length, and the sum multiplies each direction component directly.
            if (UnitL == eL_UNIT_L.ToUpper())
            {
                tmpLL = tmpLL + l_Added;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = tmpLL * vX;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = tmpLL * vY;
                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = tmpLL * vZ;
            }
            else
            {
                // The element unit is INCH but the text was millimetres. l_Added is in inches, so
                // it is scaled by 25.4 before adding, and the sum is divided by 25.4. Example:
                // "254" with l_Added 1 gives 254 + 25.4 = 279.4 mm, so DX = 11 for vX = 1.
                if (eL_UNIT_L.ToUpper() == "INCH")
                {
                    tmpLL = tmpLL + l_Added * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = tmpLL * vX / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = tmpLL * vY / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = tmpLL * vZ / 25.4;
                }
                else
                {
                    // The text was in inches but the element unit is not INCH. l_Added is taken as
                    // millimetres, so it is divided by 25.4 before adding, and the sum is
                    // multiplied by 25.4. Example: "10 INCH" with l_Added 25.4 gives 11 in, so DX
                    // = 279.4 for vX = 1.
                    tmpLL = tmpLL + l_Added / 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = tmpLL * vX * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = tmpLL * vY * 25.4;
                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = tmpLL * vZ * 25.4;
                }
            }
            // The reference vector keeps the unscaled direction, while DX, DY and DZ above carry
            // the length.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = vX;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = vY;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = vZ;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OD = OD;
            // Fixed area and line-number strings plus a reference id of -1 mark every record built
            // here as a dummy element.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_AREA = "DUMMY";
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_LINENO = "_DUM-DUM";
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PIPESPEC = eL_REF_PIPESPEC;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PSIZE = pPSize;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_SEGNO = sEGM_ID;
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_FID = -1;
            // The unit is stored upper-cased, the same form the comparisons above used.
            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIT_L = eL_UNIT_L.ToUpper();
        }
        // Overload for Add_Element_For_Dummy_By_User with 11 parameters
        private void Add_Element_For_Dummy_By_User(int eL_ID, int eL_FROM, int eL_TO, string pPSize, string eL_L, double vX, double vY, double vZ, string eL_REF_PIPESPEC, int sEGM_ID, string eL_UNIT_L)
        {
            // Delegates to the 12-parameter version with zero extra length, so the element length
            // is just the parsed eL_L.
            Add_Element_For_Dummy_By_User(eL_ID, eL_FROM, eL_TO, pPSize, eL_L, vX, vY, vZ, eL_REF_PIPESPEC, sEGM_ID, eL_UNIT_L, 0);
        }

        // 리팩토링 목표: USER_REST_TBLs에서 특별한 지지대(SPR Hanger, Sliding Pad 등)를 찾아
        // 기존 REF_REST_TBL과 연결하고, 부족한 레스트레인트는 새로 생성한다.

        public void Support_Split_Tags_For_Special_Multi_Functions(string _dUM_UNIT_L, List<USER_REST_TBL> uSER_REST_TBLs)
        {
            // 1. 초기 기본값 로드 (소스 텍스트: DEFAULT_MU = Val(S_Gen.DEFAULT_MU) 등)
            double DEFAULT_MU = config_SGen.DEFAULT_MU.ToDouble();
            // The six defaults are parsed from config_SGen once per call. The friction and gap
            // switch further down picks from them for each part.
            double DEFAULT_MU_SPL = config_SGen.DEFAULT_MU_SPL.ToDouble();
            double DEFAULT_MU_GUIDE = config_SGen.DEFAULT_MU_GUIDE.ToDouble();
            double DEFAULT_MU_LIM = config_SGen.DEFAULT_MU_LIM.ToDouble();
            double DEFAULT_GAP_GUIDE = config_SGen.DEFAULT_GAP_GUIDE.ToDouble();
            double DEFAULT_GAP_LIM = config_SGen.DEFAULT_GAP_LIM.ToDouble();

            // 2. 사용자 입력 REST_TAG 목록 추출 (소스 텍스트: REST_TAG IN USER_REST ... Filter)
            // SQL 추상화: SELECT DISTINCT REST_TAG FROM USER_REST WHERE REST_D_PSIZE IS NOT NULL AND REST_D_PSIZE<>''
            var special_Supports = uSER_REST_TBLs
                .Where(t => t.REST_D_PSIZE != null && t.REST_D_PSIZE != "")
                .Select(t => t.REST_TAG)
                .ToList();

            // The tag list holds one entry per user row whose REST_D_PSIZE is neither null nor
            // empty, so a tag can repeat. With no such rows, REF_REST_TBLs is left unchanged.
            if (special_Supports.Count() == 0) return;

            // 3. 연결 및 치환 로직 (소스 텍스트: Do Until rs3.EOF ... c.Split2(",") ... Select Case c)
            // rs3 (REF_REST_TBL) 데이터를 순회하며 특수 Anchor 타입을 설정
            foreach (var rs3 in REF_REST_TBLs.Where(r => special_Supports.Contains(r.REST_TAG)).ToList())
            {
                // "All parameters from USER_REST" - User_RestTable에서 해당 태그 필터링
                var User_RestTbl = uSER_REST_TBLs.Where(u => u.REST_TAG == rs3.REST_TAG).FirstOrDefault();

                // 사용자 입력이 없으면 다음 태그로 넘어감
                if (User_RestTbl == null) continue;

                // The enclosing loop walks a ToList copy of the matching reference rows, so the
                // parts appended below do not disturb it. The user values come from the first user
                // row whose tag matches.
                string tmp_tag = User_RestTbl.REST_TAG;
                string tmp_pp = User_RestTbl.REST_D_PSIZE;
                string tmp_len = User_RestTbl.REST_D_LENGTH;
                string tmp_opt = User_RestTbl.REST_D_CLASSOPT;

                // Counts the parts built for this reference row. Part 1 overwrites the row itself,
                // and parts 2 and up become new rows.
                int x = 0; // 파트 번호 카운터

                // 쉼표로 구분된 REST_TYPE_STR (예: BASE SUPPORT, GUIDE 등) 반복
                foreach (string c in User_RestTbl.REST_TYPE_STR.Split2(",").Where(s => s != "").Distinct())
                {
                    // The counter is raised before the switch, so the first type name in the list
                    // is part 1. Empty entries are dropped, and a name repeated in REST_TYPE_STR
                    // yields only one part.
                    x++;
                    int varREST_TYPE = -1;

                    // 소스 텍스트의 if(SKEY_4D.Fields("SKEY_4D").Value = 2) 로직을 구현
                    if (EL_PRITERO.IsZUp)
                        varREST_TYPE = 15;
                    else
                        varREST_TYPE = 14;

                    // These dummy fields stay at 0 or null unless one of the three dummy cases
                    // below fills them.
                    int varREST_D_BYUSER = 0;
                    string varREST_D_PSIZE = null;
                    string varREST_D_LEN = null;
                    int varREST_D_CLA = 0;

                    // 소스 텍스트의 Select Case c (또는 string switch) 구문을 C#으로 전환
                    switch (c)
                    {
                        // The three dummy cases share the vertical code: 15 when the model is
                        // Z-up, 14 otherwise. They differ only in REST_D_BYUSER (1, 2 or 3). Each
                        // takes the normalized user size and length, and the class flag is 1 only
                        // when the option text is exactly "[DUM]".
                        case "BASE SUPPORT":
                            varREST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                            varREST_D_BYUSER = 1;
                            varREST_D_PSIZE = StringExtensions.PSize(User_RestTbl.REST_D_PSIZE);
                            varREST_D_LEN = tmp_len;
                            varREST_D_CLA = (User_RestTbl.REST_D_CLASSOPT == "[DUM]" ? 1 : 0); // [DUM]이면 1
                            break;
                        case "HORIZONTAL DUMMY":
                            varREST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                            varREST_D_BYUSER = 2;
                            varREST_D_PSIZE = StringExtensions.PSize(User_RestTbl.REST_D_PSIZE);
                            varREST_D_LEN = tmp_len;
                            varREST_D_CLA = (User_RestTbl.REST_D_CLASSOPT == "[DUM]" ? 1 : 0);
                            break;
                        case "HORIZONTAL TWO DUMMIES":
                            varREST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                            varREST_D_BYUSER = 3;
                            varREST_D_PSIZE = StringExtensions.PSize(User_RestTbl.REST_D_PSIZE);
                            varREST_D_LEN = tmp_len;
                            varREST_D_CLA = (User_RestTbl.REST_D_CLASSOPT == "[DUM]" ? 1 : 0);
                            break;
                        case "GUIDE":
                            varREST_TYPE = 8;
                            break;
                        case "LIM":
                            varREST_TYPE = 9;
                            break;
                        case "X":
                            varREST_TYPE = 2;
                            break;

                        case "Y":
                            varREST_TYPE = 3;
                            break;

                        case "Z":
                            varREST_TYPE = 4;
                            break;
                        // The sliding pad, spring hanger, pick-up and "NOT VALID" names map to
                        // negative codes. The friction switch below gives three of these codes
                        // their own values.
                        case "SLIDING PAD":
                            varREST_TYPE = -1;
                            break;
                        case "SLIDING PAD FOR GUIDE":
                            varREST_TYPE = -108;
                            break;
                        case "SLIDING PAD FOR LIM":
                            varREST_TYPE = -109;
                            break;
                        case "SPRING HANGER":
                            varREST_TYPE = -1000;
                            break;
                        case "FULL ANCHOR":
                            varREST_TYPE = 1;
                            break;
                        case "PICK-UP FOR OTHER":
                            varREST_TYPE = -100;
                            break;
                        // Both riser names share one code and clear REST_D_BYUSER, so no dummy
                        // data is stored for them.
                        case "RESTING(+Y) FOR RISER":
                        case "RESTING(+Z) FOR RISER":
                            varREST_TYPE = -114;
                            varREST_D_BYUSER = 0;
                            break;
                        case "XSNB":
                            varREST_TYPE = 10;
                            break;
                        case "YSNB":
                            varREST_TYPE = 11;
                            break;
                        case "ZSNB":
                            varREST_TYPE = 12;
                            break;
                        case "+X":
                            varREST_TYPE = 13;
                            break;
                        case "+Y":
                            varREST_TYPE = 14;
                            break;
                        case "+Z":
                            varREST_TYPE = 15;
                            break;
                        case "-X":
                            varREST_TYPE = 16;
                            break;
                        case "-Y":
                            varREST_TYPE = 17;
                            break;
                        case "-Z":
                            varREST_TYPE = 18;
                            break;
                        case "XROD":
                            varREST_TYPE = 27;
                            break;
                        case "YROD":
                            varREST_TYPE = 28;
                            break;
                        case "ZROD":
                            varREST_TYPE = 29;
                            break;
                        case "+XROD":
                            varREST_TYPE = 30;
                            break;
                        case "+YROD":
                            varREST_TYPE = 31;
                            break;
                        case "+ZROD":
                            varREST_TYPE = 32;
                            break;
                        case "-XROD":
                            varREST_TYPE = 33;
                            break;
                        case "-YROD":
                            varREST_TYPE = 34;
                            break;
                        case "-ZROD":
                            varREST_TYPE = 35;
                            break;
                        case "NOT VALID":
                            varREST_TYPE = -10;
                            break;
                        // A type name not listed here falls back to the vertical code, like a base
                        // support, but gets no dummy size, length or class.
                        default:
                            varREST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
                            varREST_D_BYUSER = 0;
                            break;
                    }

                    // 3.2. 마찰 계수 및 간격 설정 (소스 텍스트: 이중 Select Case varREST_TYPE)
                    double varREST_MU = DEFAULT_MU;
                    // The gap stays 0 and the friction stays DEFAULT_MU for every code the next
                    // switch does not name, such as 1, 17, -10, -100, -114 and -1000.
                    double varREST_GAP = 0;

                    // Picks friction and gap from the code. Example: "+Y" gives 14, which gets the
                    // guide friction and gap in a Z-up model but keeps DEFAULT_MU and a zero gap
                    // in a Y-up model. "GUIDE" gives 8 and always gets the guide values.
                    switch (varREST_TYPE)
                    {
                        case 8: case 2: case 13: case 16: case 18: // Guide, X, +X, -X, -Z
                            varREST_MU = DEFAULT_MU_GUIDE;
                            varREST_GAP = DEFAULT_GAP_GUIDE;
                            break;
                        case 3: case 14: // Z-up 모델에서만
                            if (EL_PRITERO.IsZUp)
                            {
                                varREST_MU = DEFAULT_MU_GUIDE;
                                varREST_GAP = DEFAULT_GAP_GUIDE;
                            }
                            break;
                        case 4: case 15: // Y-up 모델에서만
                            if (!EL_PRITERO.IsZUp)
                            {
                                varREST_MU = DEFAULT_MU_GUIDE;
                                varREST_GAP = DEFAULT_GAP_GUIDE;
                            }
                            break;
                        case 9: // Limit
                            varREST_MU = DEFAULT_MU_LIM;
                            varREST_GAP = DEFAULT_GAP_LIM;
                            break;
                        case -1: // SPL Support
                            varREST_MU = DEFAULT_MU_SPL;
                            break;
                        // Snubber codes (10–12) and rod codes (27–35) get zero friction and zero
                        // gap.
                        case 10: case 11: case 12: case 27: case 28: case 29: case 30: case 31: case 32: case 33: case 34: case 35:
                            varREST_MU = 0; varREST_GAP = 0;
                            break;
                        case -108:
                            varREST_MU = DEFAULT_MU_SPL;
                            break;
                        case -109:
                            varREST_MU = DEFAULT_MU_SPL;
                            break;
                    }

                    // 3.3. 레스트레인트 객체 생성 및 업데이트 (소스 텍스트: If x = 1 ... Else ...)
                    if (x == 1)
                    {
                        // 첫 번째 파트는 기존 객체 업데이트
                        rs3.REST_TAG = tmp_tag + ":PART-1";
                        // Part 1 rewrites the existing row in place, for example tag "S1" becomes
                        // "S1:PART-1", and its node and component links stay as they were. Each
                        // later part is a new row tagged ":PART-n" that copies node, VHH,
                        // component and reference fields from this row. Renamed tags no longer
                        // match the user tag, so a second run does not split them again.
                        rs3.REST_TYPE = varREST_TYPE;
                        rs3.REST_MU = varREST_MU;
                        rs3.REST_GAP = varREST_GAP;
                        rs3.REST_D_BYUSER = varREST_D_BYUSER;
                        rs3.REST_D_PSIZE = varREST_D_PSIZE;
                        // Both size fields take the same normalized user size, so start and end
                        // sizes of the dummy match.
                        rs3.REST_D_PSIZE2 = varREST_D_PSIZE;
                        rs3.REST_D_LEN = varREST_D_LEN;
                        rs3.REST_D_CLA = varREST_D_CLA;
                    }
                    else
                    {
                        // 추가 파트는 새로운 REF_REST_TBL 객체 생성 (소스 텍스트: INSERT INTO REF_REST SELECT ...)
                        REF_REST_TBLs.Add(new REF_REST_TBL()
                        {
                            REST_TAG = tmp_tag + $":PART-{x}",
                            REST_NODE = rs3.REST_NODE, // 동일 노드 유지
                            REST_TYPE = varREST_TYPE,
                            REST_MU = varREST_MU,
                            REST_GAP = varREST_GAP,
                            REST_VHH = rs3.REST_VHH,
                            REST_D_BYUSER = varREST_D_BYUSER,
                            REST_D_PSIZE = varREST_D_PSIZE,
                            REST_D_PSIZE2 = varREST_D_PSIZE,
                            REST_D_LEN = varREST_D_LEN,
                            REST_D_CLA = varREST_D_CLA,
                            REST_MCOMP_NO = rs3.REST_MCOMP_NO,
                            REST_MCOMP_TYPE = rs3.REST_MCOMP_TYPE,
                            REST_CCOMP_NO = rs3.REST_CCOMP_NO,
                            REST_R_PSIZE = rs3.REST_R_PSIZE,
                            REST_REF_FID = rs3.REST_REF_FID,
                        });
                    }
                }
            }
        }
    }
}

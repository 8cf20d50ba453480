/*
 * Rebuilds STAAD input text from the stored source lines in STAAD_SOURCE_TBLs. The concentrated
 * member loads in eight known load blocks are replaced with values computed for SteelLoad3Ds.
 * Source rows are walked in LN order: rows before the first load block are copied as is, and each
 * block keeps its rows except those matching a CON GX/GY/GZ pattern, with new load lines written
 * after it. A block missing from the source gets a written header instead, and rows between and
 * after blocks are copied across. Unit_F and Unit_L set the rounding and distance scale of written
 * numbers, and the text ends with reference-node and rotation markers rebuilt from RefNode,
 * RefNode_X/Y/Z and RotatedAngle.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// Returns a new StringBuilder. Output blocks come in the fixed order R3, R4, 5, 6, 7, 8,
        /// 14, 16, each followed by its computed loads, wherever each block sits in the source.
        /// </summary>
        public StringBuilder  ReturnStringsforSaveOrgSTAAD()
        {
            // First and last LN of each load block, taken as the smallest and largest LN of the
            // source rows tagged with that STAADLoadType. A value of 0 in both marks a block
            // absent from the source, and every later presence test checks START > 0.
            int lnforR3_PEY_START;
            int lnforR3_PEY_END;
            int lnforR4_POY_START;
            int lnforR4_POY_END;
            int lnforL5_PT_START;
            int lnforL5_PT_END;
            int lnforL6_PF_START;
            int lnforL6_PF_END;
            int lnforL7_PA_START;
            int lnforL7_PA_END;
            int lnforL8_LU_START;
            int lnforL8_LU_END;
            int lnforL14_WXP_START;
            int lnforL14_WXP_END;
            int lnforL16_WZP_START;
            int lnforL16_WZP_END;

            StringBuilder stringBuilderReturn = new StringBuilder();
            // Digit count passed to Round for every load magnitude: 1 when forces are in kN_3, 0
            // for any other force unit. A magnitude that rounds to 0 counts as no load and is
            // written nowhere.
            int loadRoundNum = Unit_F == RalleTro.Tools.ForceUnits.kN_3 ? 1 : 0;
            // Factor applied to DisPipeFromColumn before writing: 0.001 for m, 1/12 for ft, 1
            // otherwise. For example, 2500 with m becomes 2.5, and 30 with ft becomes 2.5.
            double lastRoundNum = Unit_L == Unit_Ls.m ? 0.001 : Unit_L == Unit_Ls.ft ? 0.08333333333333333 : 1;
            // Decimals kept for the scaled distance, paired with the factor above: 3 for m, 2 for
            // ft, 1 otherwise.
            int lastDecimal = Unit_L == Unit_Ls.m ? 3 : Unit_L == Unit_Ls.ft ? 2 : 1;

            // Each of the eight checks filters the source rows by load type before taking Min and
            // Max of LN. The Count test keeps Min and Max from running on an empty set, where they
            // would throw.
            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R3_PEY).Count() > 0)
            {
                lnforR3_PEY_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R3_PEY).Min(r => r.LN);
                lnforR3_PEY_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R3_PEY).Max(r => r.LN);
            }
            else { lnforR3_PEY_START = 0; lnforR3_PEY_END = 0; }

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R4_POY).Count() > 0)
            {
                lnforR4_POY_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R4_POY).Min(r => r.LN);
                lnforR4_POY_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R4_POY).Max(r => r.LN);
            }
            else { lnforR4_POY_START = 0; lnforR4_POY_END = 0; }       

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L5_PT).Count() > 0)
            {
                lnforL5_PT_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L5_PT).Min(r => r.LN);
                lnforL5_PT_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L5_PT).Max(r => r.LN);
            }
            else { lnforL5_PT_START = 0; lnforL5_PT_END = 0; }

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L6_PF).Count() > 0)
            {
                lnforL6_PF_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L6_PF).Min(r => r.LN);
                lnforL6_PF_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L6_PF).Max(r => r.LN);
            }
            else { lnforL6_PF_START = 0; lnforL6_PF_END = 0; }

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L7_PA).Count() > 0)
            {
                lnforL7_PA_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L7_PA).Min(r => r.LN);
                lnforL7_PA_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L7_PA).Max(r => r.LN);
            }
            else { lnforL7_PA_START = 0; lnforL7_PA_END = 0; }

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L8_LU).Count() > 0)
            {
                lnforL8_LU_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L8_LU).Min(r => r.LN);
                lnforL8_LU_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L8_LU).Max(r => r.LN);
            }
            else { lnforL8_LU_START = 0; lnforL8_LU_END = 0; }

            // The wind blocks 14 and 16 are located the same way. They are handled apart below
            // because the gap copy before each one compares against the end of all earlier blocks.
            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L14_WXP).Count() > 0)
            {
                lnforL14_WXP_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L14_WXP).Min(r => r.LN);
                lnforL14_WXP_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L14_WXP).Max(r => r.LN);
            }
            else { lnforL14_WXP_START = 0; lnforL14_WXP_END = 0; }

            if (STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L16_WZP).Count() > 0)
            {
                lnforL16_WZP_START = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L16_WZP).Min(r => r.LN);
                lnforL16_WZP_END = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.L16_WZP).Max(r => r.LN);
            }
            else { lnforL16_WZP_START = 0; lnforL16_WZP_END = 0; }


            #region  Header lines
            #region Lines before the first load group

            // The header runs up to the first load block present, or to the first FINISH line when
            // there is none. Min throws if the source has neither a load block nor a FINISH line.
            var blockStarts = new List<int> { lnforR3_PEY_START, lnforR4_POY_START, lnforL5_PT_START, lnforL6_PF_START, lnforL7_PA_START, lnforL8_LU_START, lnforL14_WXP_START, lnforL16_WZP_START }.Where(n => n > 0).ToList();
            int ln_Front = blockStarts.Count > 0 ? blockStarts.Min() : STAAD_SOURCE_TBLs.Where(x => x.Cate == "FINISH").Min(z => z.LN);
            // Header rows are copied verbatim in LN order; the row at ln_Front itself is left to
            // the step that follows.
            foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN < ln_Front))
            {
                stringBuilderReturn.AppendLine(sf.Content);
            }
            #endregion
            #endregion
            #region  Load groups

            #region  Member loads
            #region R3 (PE-Y)

            // Matches a trimmed concentrated member load line, in any letter case. The line holds
            // one or more member numbers, CON, G with axis X, Y or Z, a signed decimal magnitude
            // with optional exponent, and an optional position. For example, "101 102 CON GY -2.5
            // 1.2" matches and "101 UNI GY -2" does not. Matching rows are dropped from each kept
            // block, so the computed loads take their place.
            Regex pat = new Regex(
        @"^\s*(?<members>\d+(?:\s+\d+)*)\s+CON\s+G(?<axis>[XYZ])\s+(?<mag>[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)\s*(?<pos>[+-]?(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)?\s*$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

            // Copies the R3 block minus its CON lines; blank rows are kept because the empty test
            // short-circuits before the match. With no R3 block in the source, the opening of the
            // reference-load section, an R3 header and MEMBER LOAD are written instead.
            if (lnforR3_PEY_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforR3_PEY_START && r.LN <= lnforR3_PEY_END))
                {
                    // Trimming lets indented load lines meet the anchored pattern, while the
                    // untrimmed Content is what gets written back.
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success) {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("DEFINE REFERENCE LOADS");
                stringBuilderReturn.AppendLine("LOAD R3 LOADTYPE Dead  TITLE EMPTY PIPE (PE-Y)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // Deferred query: members whose FY_E_STAAD rounds to nonzero, sorted by beam and then
            // by distance so the loads on one beam appear in order along it. It is enumerated
            // twice, once by Count and once by foreach.
            var members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FY_E_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            // Writes MEMBER LOAD only when there are loads and the last non-empty line so far is
            // not already MEMBER LOAD. This way a kept block ending with that command, or the
            // fallback header, does not get it twice. The check splits the whole builder text each
            // time.
            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");

            foreach (var sm in members3D)
            {
                // One line per member, formatted with the invariant culture so decimals use a
                // point. For example, BeamID 12, rounded magnitude -3.5 and DisPipeFromColumn 1500
                // in m give "12 CON GY -3.5 1.5".
                stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GY {sm.LOAD_TBL_NEW.FY_E_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                // A non-empty Comment_New is written on its own line right after the member's load
                // line.
                if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
            }
            #endregion
            #region R4 (PO-Y)

            // R4 follows the R3 pattern, but its fallback header only adds the R4 load and MEMBER
            // LOAD, since the section opening comes from the R3 step.
            if (lnforR4_POY_START>0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforR4_POY_START && r.LN <= lnforR4_POY_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD R4 LOADTYPE Dead  TITLE OPERATING FLUID (PO-Y)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // members3D is reused for FY_OPE_E_STAAD with the same filter, sort and GY line
            // format.
            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FY_OPE_E_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");
            foreach (var sm in members3D)
            {
                stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GY {sm.LOAD_TBL_NEW.FY_OPE_E_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
            }
            #endregion
            #region End of reference loads and load 5 (PT)

            // Closes the reference-load section. When R4 and load 5 both exist with load 5 after
            // R4, the source rows strictly between them are copied, so whatever the source holds
            // there is carried over. In every other case, including a missing load 5, the END
            // DEFINE REFERENCE LOADS line is written.
            if (lnforR4_POY_END > 0 && (lnforL5_PT_START > lnforR4_POY_END))
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN > lnforR4_POY_END && r.LN < lnforL5_PT_START))
                {
                    stringBuilderReturn.AppendLine(sf.Content);
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("END DEFINE REFERENCE LOADS");
            }

            // Load 5 keeps its block minus CON lines, or gets a written header, and then takes GY
            // loads from FY_H_E_STAAD.
            if (lnforL5_PT_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL5_PT_START && r.LN <= lnforL5_PT_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 5 HYDRO TEST LOAD TITLE (PT)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FY_H_E_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");
            foreach (var sm in members3D)
            {
                stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GY {sm.LOAD_TBL_NEW.FY_H_E_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
            }
            #endregion
            #region Load 6 (PF)

            if (lnforL6_PF_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL6_PF_START && r.LN <= lnforL6_PF_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 6 FRICTION (DEAD LOAD)  TITLE (PF)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // Load 6 selects members whose FX_F_STAAD or FZ_F_STAAD rounds to nonzero; each member
            // then gets a GX line, a GZ line or both.
            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum) != 0 || r.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");
            foreach (var sm in members3D)
            {
                // Comment_New goes after the member's last load line: after GX only when no GZ
                // line follows, otherwise after GZ. For example, FX 1.2 with FZ 0 gives GX then
                // the comment, while FX 1.2 with FZ 0.8 gives GX, GZ, then the comment.
                if (sm.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum) != 0) { 
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GX {sm.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "" && sm.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum) == 0) stringBuilderReturn.AppendLine(sm.Comment_New); 
                }
                if (sm.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum) != 0) { 
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GZ {sm.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}")); 
                    if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New); 
                }
            }
            #endregion
            #region Loads 7 (PA) and 8 (LU)
            if (lnforL7_PA_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL7_PA_START && r.LN <= lnforL7_PA_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 7 ANCHOR AND GUIDE  (DEAD LOAD) TITLE (PA)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }
            
            // Same two-axis rule as load 6, reading FX_OPE_STAAD and FZ_OPE_STAAD.
            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FX_OPE_STAAD.Round(loadRoundNum) != 0 || r.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");

            foreach (var sm in members3D)
            {
                if (sm.LOAD_TBL_NEW.FX_OPE_STAAD.Round(loadRoundNum) != 0)
                {
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GX {sm.LOAD_TBL_NEW.FX_OPE_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "" && sm.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum) == 0) stringBuilderReturn.AppendLine(sm.Comment_New);
                }
                if (sm.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum) != 0) { 
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GZ {sm.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
                }
            }
            
            if (lnforL8_LU_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL8_LU_START && r.LN <= lnforL8_LU_END))
                {
                    string t = sf.Content.Trim();
                    //先判斷是否為CON GX/GY/GZ指令（只比對數字、空白、XYZ、指令字串）
                    //若正則式不符合，才加入，避免誤判"CON GX 半形、注解等"
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 8 LOADTYPE Live  TITLE OCCUPANCY  (LU)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // Load 8 uses all three axes; a member is kept when any of its FX, FY or FZ_OO_D_STAAD
            // values rounds to nonzero.
            members3D = SteelLoad3Ds
          .Where(r => (r.LOAD_TBL_NEW.FX_OO_D_STAAD.Round(loadRoundNum) != 0 || r.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum) != 0) || r.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");

            foreach (var sm in members3D)
            {
                // The comment again lands after the last axis written: after GX only when GY and
                // GZ are both zero, after GY only when GZ is zero, otherwise after GZ.
                if (sm.LOAD_TBL_NEW.FX_OO_D_STAAD.Round(loadRoundNum) != 0)
                {
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GX {sm.LOAD_TBL_NEW.FX_OO_D_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "" && sm.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum) == 0 && sm.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum) == 0 ) stringBuilderReturn.AppendLine(sm.Comment_New);
                }
                if (sm.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum) != 0) {
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GY {sm.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "" && sm.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum) == 0) stringBuilderReturn.AppendLine(sm.Comment_New); 
                }
                if (sm.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum) != 0) { 
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GZ {sm.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New); 
                }
            }
            #endregion
            #region Wind loads 14 (WXP), 16 (WZP) and remaining lines
            // Ends of the six non-wind blocks; their maximum is the last source row already
            // handled before load 14. A missing block contributes 0, which never raises the
            // maximum.
            List<int> lineEnds = new List<int> { lnforR3_PEY_END, lnforR4_POY_END, lnforL5_PT_END, lnforL6_PF_END, lnforL7_PA_END, lnforL8_LU_END};
            int ln_max = lineEnds.Max();
            
            // Copies the source rows lying between the last earlier block and load 14. Nothing is
            // copied when none of the earlier blocks exists, or when load 14 is missing or does
            // not come after them.
            if (ln_max > 0 && lnforL14_WXP_START > ln_max)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN > lineEnds.Max() && r.LN < lnforL14_WXP_START))
                {
                    stringBuilderReturn.AppendLine(sf.Content);
                }
            }

            if (lnforL14_WXP_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL14_WXP_START && r.LN <= lnforL14_WXP_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 14 LOADTYPE Wind  TITLE WIND ON PIPE IN X-DIRECTION (WXP)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // Load 14 writes only GX lines from FX_OO_W_STAAD; the inner test repeats the filter,
            // so each selected member gets exactly one line.
            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");

            foreach (var sm in members3D)
            {
                if (sm.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum) != 0)
                {
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GX {sm.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
                }
            }

            // Adding the load 14 end moves the gap start past load 14, so the gap copy before load
            // 16 skips rows already written. For example, earlier blocks ending at 120, load 14 at
            // 130 to 150 and load 16 starting at 160 copy rows 121 to 129, then 151 to 159.
            lineEnds.Add(lnforL14_WXP_END);
            ln_max = lineEnds.Max();

            if (ln_max > 0 && lnforL16_WZP_START > ln_max)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN > ln_max && r.LN < lnforL16_WZP_START))
                {
                    stringBuilderReturn.AppendLine(sf.Content);
                }
            }
            if (lnforL16_WZP_START > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN >= lnforL16_WZP_START && r.LN <= lnforL16_WZP_END))
                {
                    var t = sf.Content.Trim();
                    if (t == "" || !pat.Match(t).Success)
                    {
                        stringBuilderReturn.AppendLine(sf.Content);
                    }
                }
            }
            else
            {
                stringBuilderReturn.AppendLine("LOAD 16 LOADTYPE Wind  TITLE WIND ON PIPE IN Z-DIRECTION (WZP)");
                stringBuilderReturn.AppendLine("MEMBER LOAD");
            }

            // Load 16 mirrors load 14 for the Z axis, writing GZ lines from FZ_OO_W_STAAD.
            members3D = SteelLoad3Ds
          .Where(r => r.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum) != 0)
          .OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);

            if (members3D.Count() > 0 && stringBuilderReturn.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Last().Trim() != "MEMBER LOAD") stringBuilderReturn.AppendLine("MEMBER LOAD");

            foreach (var sm in members3D)
            {
                if (sm.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum) != 0)
                {
                    stringBuilderReturn.AppendLine(FormattableString.Invariant($"{sm.BeamID} CON GZ {sm.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum)} {(sm.DisPipeFromColumn * lastRoundNum).Round(lastDecimal)}"));
                    if (sm.Comment_New != "") stringBuilderReturn.AppendLine(sm.Comment_New);
                }
            }

            // With both wind ends added, ln_max is the last row of any block. Every later source
            // row is copied except the reference-node and rotation markers, which are rebuilt
            // below, and FINISH rows, which this method does not write. When no block exists,
            // ln_max is 0 and nothing is copied here.
            lineEnds.Add(lnforL16_WZP_END);
            ln_max = lineEnds.Max();
            if (ln_max > 0)
            {
                foreach (var sf in STAAD_SOURCE_TBLs.OrderBy(r => r.LN).Where(r => r.LN > ln_max && !r.Content.StartsWith("*REF NODE=") && !r.Content.StartsWith("*ROTATED ANGLE=") && !r.Content.StartsWith("FINISH")))
                {
                    stringBuilderReturn.AppendLine(sf.Content);
                }
            }
            #endregion
            #endregion
            #endregion
            // Same length scale as lastRoundNum, paired with a format string of matching decimals:
            // "0.000" for m, "0.00" for ft, "0" otherwise.
            double lastRoundNum2 = Unit_L == Unit_Ls.m ? 0.001 : Unit_L == Unit_Ls.ft ? 0.08333333333333333 : 1;
            string decimals = Unit_L == Unit_Ls.m ? "0.000" : Unit_L == Unit_Ls.ft ? "0.00" : "0";
            // Builds the reference-node marker from RefNode.No and the three scaled coordinates,
            // each followed by the upper-cased unit name. For example, node 7 at X 12345, Y 0, Z
            // 500 in m gives "*REF NODE=7;X=12.345M;Y=0.000M;Z=0.500M".
            string line = $"*REF NODE={RefNode.No};X={(RefNode_X * lastRoundNum2).ToString(decimals)}{Unit_L.ToString().ToUpper()};";
            line = line + $"Y={(RefNode_Y * lastRoundNum2).ToString(decimals)}{Unit_L.ToString().ToUpper()};Z={(RefNode_Z * lastRoundNum2).ToString(decimals)}{Unit_L.ToString().ToUpper()}";
            stringBuilderReturn.AppendLine(line);
            // The rotation marker carries RotatedAngle in its default string form, neither scaled
            // nor rounded.
            line = $"*ROTATED ANGLE={RotatedAngle}";
            stringBuilderReturn.AppendLine(line);

            // The builder itself is returned; each line in it ends with the Environment.NewLine
            // that AppendLine adds.
            return stringBuilderReturn;
        }
    }

}

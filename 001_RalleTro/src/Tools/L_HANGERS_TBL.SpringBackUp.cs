/*
 * Recomputes spring hanger results from a chosen set of hot load cases, updating sReport's tables
 * in place. It flags which load cases feed the spring hot load and writes a hot load case label
 * onto every hanger. For each hanger whose HGR_ISREPORT_HLOAD is false, it pairs restraint rows at
 * the hanger's NODE with displacement and restraint rows at its CNODE. From those rows it keeps
 * the largest horizontal movement, the vertical movement of greatest magnitude, and the hot load
 * farthest from the theoretical cold load. Hangers with a negative SIZE are then sized through
 * sReport.GetHangerSize_Fig and the Spring helpers, which supply figure, rate, load limits, height
 * and flange width.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.Tools
{
    public partial class L_HANGERS_TBL
    {
        public static void UpdateTablesPerSpringHotLoadCase_BackUp(List<int> springHotLoadCaseNums, SReport sReport)
        {
            // Load cases whose LCASE_NUM is in the list, in LCASES_TBLs order; their LCASE_SHOW
            // texts become the display labels used below.
            var lcaseForSpringHotLoadTBLs = sReport.LCASES_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM));
            if (lcaseForSpringHotLoadTBLs == null) return;

            List<string> caseListForDisp = lcaseForSpringHotLoadTBLs.Select(r => r.LCASE_SHOW).ToList();
            // Every load case has its flag rewritten, so a case left out of the list loses an
            // earlier true flag.
            foreach (LCASES_TBL lCASES_TBL in sReport.LCASES_TBLs)
            {
                if (springHotLoadCaseNums.Contains(lCASES_TBL.LCASE_NUM))
                { lCASES_TBL.LCASE_ISFORSPRHOT = true; }
                else lCASES_TBL.LCASE_ISFORSPRHOT = false;
            }
            foreach (L_HANGERS_TBL r1 in sReport.L_HANGERS_TBLs)
            {
                // With one case the label is that case's LCASE_SHOW; with several,
                // GetMultipleHotLoadCaseDesc receives the numbers and display texts joined by ",
                // ", for example "3, 5".
                if (springHotLoadCaseNums.Count() == 1)
                {
                    r1.HOT_LOAD_CASE = caseListForDisp.First();
                }
                else
                {
                    r1.HOT_LOAD_CASE = GetMultipleHotLoadCaseDesc(string.Join(", ", springHotLoadCaseNums), string.Join(", ", caseListForDisp));
                }
            }

            // Only hangers with HGR_ISREPORT_HLOAD false have movements and loads recomputed.
            foreach (L_HANGERS_TBL r1 in sReport.L_HANGERS_TBLs.Where(r => r.HGR_ISREPORT_HLOAD == false))
            {
                // Left joins by case number: each restraint row at the hanger NODE is kept even
                // when CNODE has no displacement or restraint row, and the missing CNODE values
                // become 9999. Several matches on one case produce one row per combination.
                var restrs = from r1R in sReport.OUTPUT_RESTRAINTS_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM) && r.NODE == r1.NODE)
                             join r2D in sReport.OUTPUT_DISPLACEMENTS_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM) && r.NODE == r1.CNODE)
                             on r1R.LCASE_NUM equals r2D.LCASE_NUM into r2Ds
                             from r2 in r2Ds.DefaultIfEmpty()
                             join r3D in sReport.OUTPUT_RESTRAINTS_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM) && r.NODE == r1.CNODE)
                             on r1R.LCASE_NUM equals r3D.LCASE_NUM into r3Ds
                             from r3 in r3Ds.DefaultIfEmpty()
                             select new
                             {
                                 FY = r1R.FY,

                                 DX = r1R.DX,
                                 DY = r1R.DY,
                                 DZ = r1R.DZ,

                                 DX_CNODE2 = r2 != null ? r2.DX : 9999,
                                 DY_CNODE2 = r2 != null ? r2.DY : 9999,
                                 DZ_CNODE2 = r2 != null ? r2.DZ : 9999,

                                 DX_CNODE3 = r3 != null ? r3.DX : 9999,
                                 DY_CNODE3 = r3 != null ? r3.DY : 9999,
                                 DZ_CNODE3 = r3 != null ? r3.DZ : 9999,
                             };
                // With no restraint rows at this node for the listed cases, the hanger's stored
                // values stay as they were.
                if (restrs.Count() > 0)
                {
                    // hor and ver use 9999 to mean no value yet; hot starts at the theoretical
                    // cold load, so a case replaces it only by being farther from that load.
                    double hor = 9999;
                    double ver = 9999;
                    double hot = r1.COLD_LOAD_THE;
                    foreach (var all in restrs)
                    {
                        double hroi = 9999;
                        double vroi = 9999;
                        double maxLoad = 0;

                        // CNODE 0 takes the node's own XZ magnitude, e.g. DX 3 and DZ 4 give 5.
                        // Otherwise the movement is taken relative to the CNODE displacement,
                        // falling back to the CNODE restraint row.
                        if (r1.CNODE == 0)
                        {
                            hroi = Math.Pow(Math.Pow(all.DX, 2) + Math.Pow(all.DZ, 2), 0.5);
                        }
                        else
                        {
                            if (all.DX_CNODE2 != 9999)
                            {
                                hroi = Math.Pow(Math.Pow((all.DX - all.DX_CNODE2), 2) + Math.Pow((all.DZ - all.DZ_CNODE2), 2), 0.5);
                            }
                            else if (all.DX_CNODE3 != 9999)
                            {
                                hroi = Math.Pow(Math.Pow((all.DX - all.DX_CNODE3), 2) + Math.Pow((all.DZ - all.DZ_CNODE3), 2), 0.5);
                            }
                        }

                        // Across cases the largest horizontal movement wins.
                        if (hroi != 9999)
                        {
                            if (hor == 9999)
                            {
                                hor = hroi;
                            }
                            else
                            {
                                if (hroi > hor) hor = hroi;
                            }
                        }

                        // Vertical movement keeps its sign; a movement relative to CNODE is
                        // rounded to 3 decimals.
                        if (r1.CNODE == 0)
                        {
                            vroi = all.DY;
                        }
                        else
                        {
                            if (all.DY_CNODE2 != 9999)
                            {
                                vroi = (all.DY - all.DY_CNODE2).Round(3);
                            }
                            else if (all.DY_CNODE3 != 9999)
                            {
                                vroi = (all.DY - all.DY_CNODE3).Round(3);
                            }
                        }

                        if (vroi != 9999)
                        {
                            if (ver == 9999)
                            {
                                ver = vroi;
                            }
                            else
                            {
                                // The comparison is by magnitude but the signed value is kept, so
                                // -0.8 replaces 0.5.
                                if (vroi.Abs() > ver.Abs()) ver = vroi;
                            }
                        }

                        // Load per hanger is |FY| / NUMREQ, e.g. FY -1200 with NUMREQ 2 gives 600.
                        // A zero load is never chosen.
                        maxLoad = all.FY.Abs() / r1.NUMREQ;
                        if (maxLoad > 0 && ((maxLoad - r1.COLD_LOAD_THE).Abs() > (hot - r1.COLD_LOAD_THE).Abs()))
                            hot = maxLoad;
                    }
                    // If no case gave a movement, the 9999 start value is what gets stored.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) r1.HOR_MOVE = hor.Round(3);
                    else r1.HOR_MOVE = hor.Round(3);
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) r1.VER_MOVE = (ver).Round(3);
                    else r1.VER_MOVE = ver.Round(3);
                    r1.HOT_LOAD = hot;

                    if (r1.HOT_LOAD > 0)
                    {
                        // The percent load variation for hot 600 and cold 540 is 100 * 60 / 600 =
                        // 10.0.
                        r1.LOAD_VARI_AC = (100 * (r1.HOT_LOAD - r1.COLD_LOAD_THE).Abs() / r1.HOT_LOAD).Round(1);
                    }

                    // A negative SIZE asks for a spring to be selected.
                    if (r1.SIZE < 0)
                    {
                        int funitcode = -1;
                        int sround = 0;
                        int cround = 0;
                        // Dots are removed and the text is upper-cased, so "lb./in." matches
                        // "LB/IN". funitcode picks the unit code for heights, while sround and
                        // cround give the decimals for rate and loads. Unmatched units leave -1, 0
                        // and 0.
                        switch (sReport.SRUNITS.Replace(".", "").ToUpper())
                        {
                            case "KG/MM":
                                funitcode = 0; sround = 2; cround = 1; break;
                            case "N/MM":
                                funitcode = 1; sround = 1; cround = 0; break;
                            case "LB/IN":
                                funitcode = 2; sround = 0; cround = 0; break;
                            default:
                                break;
                        }
                        int sizeValue = r1.SIZE;
                        int hType = Spring.GetHangerVendorNum(r1.MANUF);
                        // The starting rate is the load change over the vertical movement change,
                        // per hanger. For example, hot 600, sustained cold 500, VER_MOVE -0.5 and
                        // VER_MOVE_SUS 0 give |100 / -0.5| = 200 with NUMREQ 1.
                        r1.SPRING_RATE = (Math.Abs((r1.HOT_LOAD - r1.COLD_LOAD_SUS) / (r1.VER_MOVE - r1.VER_MOVE_SUS)) / r1.NUMREQ).Round(sround);
                        r1.HGR_ISCALC_SR = true;
                        int figNumValue = -1;
                        double loadLM = 0;
                        double loadLX = 0;
                        double calSpringRate = 0;
                        string calHeight = "";
                        string calBFlange = "";

                        // Size, figure, minimum and maximum load limits and the catalogue rate
                        // come back through the ref arguments.
                        sReport.GetHangerSize_Fig(hType, r1.SPRING_RATE, r1.SRUNITS, r1.COLD_LOAD_THE, r1.HOT_LOAD, r1.FUNITS, ref sizeValue, ref figNumValue,
                            ref loadLM, ref loadLX, ref calSpringRate);

                        r1.SIZE = sizeValue;
                        r1.FIGNUM = figNumValue;
                        r1.SPRING_RATE = calSpringRate.Round(sround);
                        // The cold load is rebuilt from the selected rate: hot 600, move -0.5 and
                        // rate 180 give 600 - 90 = 510. The load variation is then recomputed from
                        // it.
                        r1.COLD_LOAD_THE = (r1.HOT_LOAD + r1.VER_MOVE * r1.SPRING_RATE).Round(cround);
                        if (r1.HOT_LOAD > 0)
                        {
                            r1.LOAD_VARI_AC = (100 * (r1.HOT_LOAD - r1.COLD_LOAD_THE).Abs() / r1.HOT_LOAD).Round(1);
                        }


                        r1.MANUF = Spring.GetHangerVendorName(hType);
                        // A negative size after the lookup leaves type, size and figure text,
                        // limits and dimensions unchanged.
                        if (sizeValue >= 0)
                        {
                            r1.HTYPE = "VSH";
                            r1.SIZESTR = Spring.ShowSize(sizeValue, hType);
                            r1.FIGSTR = Spring.ShowFigure2(figNumValue, hType);
                            r1.LOAD_LIMIT_MAX = loadLX.Round(cround);
                            r1.LOAD_LIMIT_MIN = loadLM.Round(cround);
                            // For vendor numbers 1 to 3 the catalogue height is used as is. For
                            // other vendors with zero or downward movement, |VER_MOVE| is added,
                            // multiplied by 25.4 when funitcode is 2.
                            switch (hType)
                            {
                                case 1:
                                case 2:
                                case 3:
                                    calHeight = Spring.ShowHeight(Spring.SpringHeight(hType, sizeValue, figNumValue, funitcode), funitcode);
                                    break;
                                default:
                                    if (r1.VER_MOVE > 0)
                                    {
                                        calHeight = Spring.ShowHeight(Spring.SpringHeight(hType, sizeValue, figNumValue, funitcode), funitcode);
                                    }
                                    else
                                    {
                                        calHeight = Spring.ShowHeight(Spring.SpringHeight(hType, sizeValue, figNumValue, funitcode) + r1.VER_MOVE.Abs() * (funitcode == 2 ? 25.4 : 1), funitcode);
                                    }
                                    break;
                            }
                            // The flange width uses the same size, figure and unit code as the
                            // height.
                            calBFlange = Spring.ShowBFlange(Spring.SpringBFlange(hType, sizeValue, figNumValue), funitcode);
                            r1.HEIGHT = calHeight;
                            r1.WIDTH = calBFlange;
                        }
                    }
                }
            }

        }
    }
}

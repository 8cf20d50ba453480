using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Windows.Documents;




namespace RalleTro.Tools
{
    public class L_HANGERS_TBL
    {
        public int HGR_FID { get; set; } = -1;
        public string STRESSFILE { get; set; } = "";
        public int NODE = 0;
        public int CNODE = 0;
        public string HGR_TAG { get; set; } = "";
        public int HGR_PTR { get; set; } = 0;
        public int HGR_TABLE { get; set; } = 0;
        public int NUMLCASES { get; set; } = 0;
        public int NUMREQ { get; set; } = 0;

        public string HTYPE { get; set; } = "";
        public double AVAIL_SPACE = 0;

        public string FIGSTR { get; set; } = "";
        public string SIZESTR { get; set; } = "";

        public int FIGNUM { get; set; } = 0;

        public string PMATL { get; set; } = "";
        public int SIZE { get; set; } = 0;
        public double VER_MOVE { get; set; } = 0;
        /// <summary>
        /// 9999 stands for "no limit set". The -9999 user values below likewise stand for "not
        /// given".
        /// </summary>
        public double VER_MOVE_MAX_PLUS { get; set; } = 9999;
        public double VER_MOVE_MAX_MINUS { get; set; } = 9999;
        public double HOR_MOVE { get; set; } = 0;
        public double HOR_MOVE_MAX { get; set; } = 0;
        public double VER_MOVE_SUS { get; set; } = 0;
        public List<double> VER_MOVEs { get; set; } = new List<double> { };
        public double VER_MOVE_WNC { get; set; } = 0.0;
        public DateTime UPDATE_TIME;
        public double HOT_LOAD { get; set; } = 0;
        public double HOT_LOAD_MAX { get; set; } = 0;
        public double HOT_LOAD_MIN { get; set; } = 0;

        public double COLD_LOAD_THE { get; set; } = 0;
        public double COLD_LOAD_SUS { get; set; } = 0;
        public double COLD_LOAD_WNC { get; set; } = 0;
        public double COLD_LOAD_USER { get; set; } = 0;
        public double CONST_LOAD_USER { get; set; } = -9999;
        public double HYD_LOAD { get; set; } = 0;
        public double SPRING_RATE { get; set; } = 0;
        public double SPRING_RATE_USER { get; set; } = -9999;
        public double LOAD_VARI_LMT { get; set; } = 0;
        public double LOAD_VARI_AC { get; set; } = 0;
        public string MANUF { get; set; } = "";
        public double LOAD_LIMIT_MAX { get; set; } = 0;
        public double LOAD_LIMIT_MIN { get; set; } = 0;
        public string HEIGHT { get; set; } = "";
        public string WIDTH { get; set; } = "";
        public string FUNITS { get; set; } = "";
        public string LENUNITS { get; set; } = "";
        public string SRUNITS { get; set; } = "";
        public string TEMP { get; set; } = "";
        public string PRESS { get; set; } = "";
        public string TUNITS { get; set; } = "";
        public string PUNITS { get; set; } = "";
        public double INSUL_THK { get; set; } = 0;
        public double TTRAVEL { get; set; } = 0;
        public string HOT_LOAD_CASE { get; set; } = "";
        public string LOAD_MIN_CASE { get; set; } = "";
        public string LOAD_MAX_CASE { get; set; } = "";
        public int DEG_Z { get; set; } = 0;
        public bool ISVERTICAL { get; set; } = false;
        public bool ISBEND = false;
        public double HGR_RIG { get; set; } = 0;
        public double HGR_USEROL { get; set; } = 0;
        public double HGR_MXTRAVEL { get; set; } = 9999.99;
        public int HGR_IMULTIOPTS { get; set; } = 0;
        public double HGR_WGT { get; set; } = 0;
        public double HGR_CONSTANT { get; set; } = 0;
        public string HGR_GUID { get; set; } = "";
        public int HGR_FREEN1 { get; set; } = 0;
        public int HGR_FREEN2 { get; set; } = 0;
        public int HGR_DOF1 { get; set; } = 0;
        public int HGR_DOF2 { get; set; } = 0;
        public int HGR_SHORT { get; set; } = 1;

        public bool HGR_ISCALC_SR { get; set; } = false;
        public bool HGR_ISCALC_CLOAD_THE { get; set; } = false;
        public bool HGR_ISREPORT_FIGSIZE { get; set; } = false;
        public bool HGR_ISREPORT_VMOVE { get; set; } = false;
        public bool HGR_ISREPORT_HLOAD { get; set; } = false;
        public bool HGR_ISREPORT_CLOAD_THE { get; set; } = false;
        public bool HGR_ISREPORT_CLOAD_WNC { get; set; } = false;
        public bool HGR_ISREPORT_SR { get; set; } = false;
        public bool HGR_ISREPORT_HMOVE { get; set; } = false;
        public bool HGR_ISCALC_MAXLOAD { get; set; } = false;
        public bool HGR_ISCALC_MINLOAD { get; set; } = false;
        public bool HGR_ISCALC_CLOAD { get; set; } = false;
        public bool HGR_ISCALC_HLOAD { get; set; } = false;
        /// <summary>
        /// A semicolon-separated list of the field names in the fixed order used when the table is
        /// read or written elsewhere. Keep names and order in step with the fields.
        /// </summary>
        public static string KeyValues
        {
            get
            {
                string output = "NODE;CNODE;AVAIL_SPACE;ISBEND;HGR_TAG;COLD_LOAD_THE;SPRING_RATE;HOT_LOAD;LOAD_VARI_LMT;LOAD_VARI_AC;VER_MOVE;MANUF;SIZESTR;FIGSTR;HEIGHT;WIDTH;HOR_MOVE;HOR_MOVE_MAX;HYD_LOAD;COLD_LOAD_SUS;VER_MOVE_SUS";
                output += ";COLD_LOAD_WNC;VER_MOVE_WNC;HOT_LOAD_MIN;HOT_LOAD_MAX;PMATL;TEMP;INSUL_THK;HOT_LOAD_CASE;LOAD_MIN_CASE;LOAD_MAX_CASE;NUMREQ;TTRAVEL";
                output += ";FUNITS;LENUNITS;SRUNITS";
                output += ";HGR_ISCALC_SR;HGR_ISCALC_CLOAD_THE;HGR_ISREPORT_FIGSIZE;HGR_ISREPORT_VMOVE;HGR_ISREPORT_HLOAD;HGR_ISREPORT_CLOAD_THE;HGR_ISREPORT_CLOAD_WNC;HGR_ISREPORT_SR;HGR_ISREPORT_HMOVE";
                output += ";LOAD_LIMIT_MIN;LOAD_LIMIT_MAX";
                output += ";VER_MOVE_MAX_PLUS;VER_MOVE_MAX_MINUS";
                output += ";PRESS;TUNITS;PUNITS";
                output += ";HGR_ISCALC_MAXLOAD;HGR_ISCALC_MINLOAD;HGR_ISCALC_HLOAD;HGR_ISCALC_CLOAD";
                return output;
            }
        }
        public string StressFileID
        {
            get
            {
                // This is the part of STRESSFILE before the first underscore, for example "ABC_01"
                // gives "ABC". A name with no underscore is returned whole.
                string[] wordList = STRESSFILE.Split('_');
                return wordList[0];
            }
        }
        /// <summary>
        /// The target list is cleared first, then one hanger is added per source row in the same
        /// order. Fields not mapped here keep their declared defaults, such as 9999 limits and
        /// -9999 user values.
        /// </summary>
        public static void TableFill_From_CII_HGRD_TBL(List<L_HANGERS_TBL> l_HANGERS_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs)
        {
            l_HANGERS_TBLs.Clear();
            foreach (CII_HGRD_TBL r in cII_HGRD_TBLs)
            {
                l_HANGERS_TBLs.Add(new L_HANGERS_TBL { });
                L_HANGERS_TBL l = l_HANGERS_TBLs.Last();
                l.HGR_PTR = r.HGRD_ID;
                l.NODE = r.HGRD_NODE;
                l.SPRING_RATE = r.HGRD_STIFF;
                l.LOAD_VARI_LMT = r.HGRD_VAR;
                l.HGR_RIG = r.HGRD_RIG;
                l.AVAIL_SPACE = r.HGRD_MXSPACE;
                l.COLD_LOAD_THE = r.HGRD_COLDL1;
                l.HOT_LOAD = r.HGRD_HOTL1;
                l.HGR_USEROL = r.HGRD_USEROL;
                l.HGR_MXTRAVEL = r.HGRD_MXTRAVEL;
                // The imported multi-options value goes through the ToInt32 extension to fit the
                // integer field.
                l.HGR_IMULTIOPTS = r.HGRD_IMULTIOPTS.ToInt32();
                l.HGR_WGT = r.HGRD_WGT;
                l.HGR_CONSTANT = r.HGRD_CONSTANT;
                l.HGR_TAG = r.HGRD_TAG;
                l.HGR_GUID = r.HGRD_GUID;
                l.HGR_FREEN1 = r.HGRD_FREEN1;
                l.HGR_FREEN2 = r.HGRD_FREEN2;
                l.HGR_DOF1 = r.HGRD_DOF1;
                l.HGR_DOF2 = r.HGRD_DOF2;
                l.NUMREQ = r.HGRD_NUM;
                l.HGR_TABLE = r.HGRD_TABLE;
                l.HGR_SHORT = r.HGRD_SHORT;
                l.CNODE = r.HGRD_CNODE;
            }
        }

        public static void UpdateTablesPerSpringHotLoadCase_BackUp(List<int> springHotLoadCaseNums, SReport sReport)
        {
            var lcaseForSpringHotLoadTBLs = sReport.LCASES_TBLs.Where(r => springHotLoadCaseNums.Contains(r.LCASE_NUM));
            if (lcaseForSpringHotLoadTBLs == null) return;

            List<string> caseListForDisp = lcaseForSpringHotLoadTBLs.Select(r => r.LCASE_SHOW).ToList();
            // The flag marks exactly the chosen cases, clearing any earlier selection.
            foreach (LCASES_TBL lCASES_TBL in sReport.LCASES_TBLs)
            {
                if (springHotLoadCaseNums.Contains(lCASES_TBL.LCASE_NUM))
                { lCASES_TBL.LCASE_ISFORSPRHOT = true; }
                else lCASES_TBL.LCASE_ISFORSPRHOT = false;
            }
            foreach (L_HANGERS_TBL r1 in sReport.L_HANGERS_TBLs)
            {
                // One case shows its display name. Several cases show a combined description.
                if (springHotLoadCaseNums.Count() == 1)
                {
                    r1.HOT_LOAD_CASE = caseListForDisp.First();
                }
                else
                {
                    r1.HOT_LOAD_CASE = GetMultipleHotLoadCaseDesc(string.Join(", ", springHotLoadCaseNums), string.Join(", ", caseListForDisp));
                }
            }

            // Hangers whose hot load is already marked as reported are not recalculated.
            foreach (L_HANGERS_TBL r1 in sReport.L_HANGERS_TBLs.Where(r => r.HGR_ISREPORT_HLOAD == false))
            {
                // One row per hot load case at the hanger's own restraint node, left-joined to the
                // cold node's displacement and restraint rows for the same case. Missing joins
                // become 9999.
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
                if (restrs.Count() > 0)
                {
                    double hor = 9999;
                    double ver = 9999;
                    double hot = r1.COLD_LOAD_THE;
                    foreach (var all in restrs)
                    {
                        double hroi = 9999;
                        double vroi = 9999;
                        double maxLoad = 0;

                        if (r1.CNODE == 0)
                        {
                            // With no cold node, the horizontal movement is the plan resultant of
                            // DX and DZ. For example, DX 3 and DZ 4 give 5.
                            hroi = Math.Pow(Math.Pow(all.DX, 2) + Math.Pow(all.DZ, 2), 0.5);
                        }
                        else
                        {
                            // With a cold node, the movement is taken relative to it. Its
                            // displacement row is used first, and its restraint row only if there
                            // is no displacement row for that case.
                            if (all.DX_CNODE2 != 9999)
                            {
                                hroi = Math.Pow(Math.Pow((all.DX - all.DX_CNODE2), 2) + Math.Pow((all.DZ - all.DZ_CNODE2), 2), 0.5);
                            }
                            else if (all.DX_CNODE3 != 9999)
                            {
                                hroi = Math.Pow(Math.Pow((all.DX - all.DX_CNODE3), 2) + Math.Pow((all.DZ - all.DZ_CNODE3), 2), 0.5);
                            }
                        }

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
                                // The largest vertical movement by magnitude wins, and its sign is
                                // kept. For example, across -3.2 and 1.5 the result is -3.2.
                                if (vroi.Abs() > ver.Abs()) ver = vroi;
                            }
                        }

                        maxLoad = all.FY.Abs() / r1.NUMREQ;
                        // The hot load starts at the cold load (zero difference), and each case's
                        // per-hanger load (|FY| / NUMREQ) replaces it only if it strays further
                        // from the cold load. Zero loads never replace it. With cold 800 and cases
                        // giving 900 and 650, the hot load becomes 650 (150 away versus 100).
                        if (maxLoad > 0 && ((maxLoad - r1.COLD_LOAD_THE).Abs() > (hot - r1.COLD_LOAD_THE).Abs()))
                            hot = maxLoad;
                    }
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) r1.HOR_MOVE = hor.Round(3);
                    else r1.HOR_MOVE = hor.Round(3);
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) r1.VER_MOVE = (ver).Round(3);
                    else r1.VER_MOVE = ver.Round(3);
                    r1.HOT_LOAD = hot;

                    if (r1.HOT_LOAD > 0)
                    {
                        // Load variation is the percent change from hot to cold relative to the
                        // hot load. For example, hot 1000 and cold 800 give 20.0. It is skipped
                        // when the hot load is zero or below, which also avoids dividing by zero.
                        r1.LOAD_VARI_AC = (100 * (r1.HOT_LOAD - r1.COLD_LOAD_THE).Abs() / r1.HOT_LOAD).Round(1);
                    }

                    // Only hangers with a negative SIZE get a rate, size, figure and dimensions
                    // worked out here. Sized hangers keep their imported values apart from
                    // movement and loads.
                    if (r1.SIZE < 0)
                    {
                        int funitcode = -1;
                        int sround = 0;
                        int cround = 0;
                        // Units are compared without dots and in upper case, so "lb./in." matches
                        // LB/IN. sround and cround set the decimals for the spring rate and the
                        // loads. Unknown units leave funitcode at -1 and round to whole numbers.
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
                        // The first spring rate is the load change per unit of vertical travel
                        // between the sustained and hot states, split over NUMREQ hangers. For
                        // example, hot 1000, sustained cold 800, VER_MOVE -2 and VER_MOVE_SUS 0
                        // give |200 / -2| / 1 = 100. It is only a seed for the vendor lookup and
                        // is overwritten at line 329.
                        r1.SPRING_RATE = (Math.Abs((r1.HOT_LOAD - r1.COLD_LOAD_SUS) / (r1.VER_MOVE - r1.VER_MOVE_SUS)) / r1.NUMREQ).Round(sround);
                        r1.HGR_ISCALC_SR = true;
                        int figNumValue = -1;
                        double loadLM = 0;
                        double loadLX = 0;
                        double calSpringRate = 0;
                        string calHeight = "";
                        string calBFlange = "";

                        sReport.GetHangerSize_Fig(hType, r1.SPRING_RATE, r1.SRUNITS, r1.COLD_LOAD_THE, r1.HOT_LOAD, r1.FUNITS, ref sizeValue, ref figNumValue,
                            ref loadLM, ref loadLX, ref calSpringRate);

                        r1.SIZE = sizeValue;
                        r1.FIGNUM = figNumValue;
                        r1.SPRING_RATE = calSpringRate.Round(sround);
                        // The cold load is rebuilt from the vendor spring rate, so this must
                        // follow line 329. For example, hot 1000 + (-2 × 100) = 800. The load
                        // variation is then recomputed because the cold load changed.
                        r1.COLD_LOAD_THE = (r1.HOT_LOAD + r1.VER_MOVE * r1.SPRING_RATE).Round(cround);
                        if (r1.HOT_LOAD > 0)
                        {
                            r1.LOAD_VARI_AC = (100 * (r1.HOT_LOAD - r1.COLD_LOAD_THE).Abs() / r1.HOT_LOAD).Round(1);
                        }


                        r1.MANUF = Spring.GetHangerVendorName(hType);
                        // A negative size back from the lookup means no vendor size fits, so the
                        // type, strings, limits and dimensions are left unchanged.
                        if (sizeValue >= 0)
                        {
                            r1.HTYPE = "VSH";
                            r1.SIZESTR = Spring.ShowSize(sizeValue, hType);
                            r1.FIGSTR = Spring.ShowFigure2(figNumValue, hType);
                            r1.LOAD_LIMIT_MAX = loadLX.Round(cround);
                            r1.LOAD_LIMIT_MIN = loadLM.Round(cround);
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
                                        // For vendor types other than 1 to 3, a hanger that moves
                                        // down or not at all gets its travel added to the height.
                                        // The travel is multiplied by 25.4 in lb/in units, which
                                        // puts it on the same footing as the spring height.
                                        calHeight = Spring.ShowHeight(Spring.SpringHeight(hType, sizeValue, figNumValue, funitcode) + r1.VER_MOVE.Abs() * (funitcode == 2 ? 25.4 : 1), funitcode);
                                    }
                                    break;
                            }
                            calBFlange = Spring.ShowBFlange(Spring.SpringBFlange(hType, sizeValue, figNumValue), funitcode);
                            r1.HEIGHT = calHeight;
                            r1.WIDTH = calBFlange;
                        }
                    }
                }
            }

        }
        private static string GetMultipleHotLoadCaseDesc(string tmpStr1, string tmpStr2)
        {
            int i = 0;
            string tmpStr = "";
            string tmpDesc = "";
            tmpStr = "MULTI: (" + tmpStr1 + ") FOR ";
            // Only T1 to T9 are detected, by substring. This follows from the loop bounds and
            // Contains, so "T10" also counts as T1. For example, cases 2 and 3 shown as "...T1..."
            // and "...T2..." give "MULTI: (2, 3) FOR T1,T2".
            for (i = 1; i <= 9; ++i)
            {
                if (tmpStr2.Contains("T" + i.ToString()))
                {
                    if (tmpDesc == "")
                    {
                        tmpDesc = "T" + i.ToString();
                    }
                    else
                    {
                        tmpDesc = tmpDesc + ",T" + i.ToString();
                    }
                }
            }
            return tmpStr + tmpDesc;
        }
        /// <summary>
        /// Hangers are duplicates when both the stress file and the node match. The earlier entry
        /// is kept and the later one removed. After each removal the search restarts, because the
        /// indexes shift. Each pass is a full self-join, so the cost grows with the square of the
        /// list size on every round.
        /// </summary>
        public static void RemoveDuplicate(List<L_HANGERS_TBL> l_HANGERS_TBLs)
        {
            bool stopFlag = false;
            do
            {
                stopFlag = false;
                var duplicateIndex = l_HANGERS_TBLs.Select((r, i) => new { Index = i, Node = r.NODE, StressFile = r.STRESSFILE })
                                                    .Join(l_HANGERS_TBLs.Select((r, i) => new { Index = i, Node = r.NODE, r.STRESSFILE }),
                                                                r1 => new { StressFile = r1.StressFile, Node = r1.Node },
                                                                r2 => new { StressFile = r2.STRESSFILE, Node = r2.Node },
                                                                (r1, r2) => new { r1, r2 })
                                                    .Where(a => a.r1.Index < a.r2.Index)
                                                    .Select(a => new { Index = a.r2.Index })
                                                    .FirstOrDefault();
                if (duplicateIndex != null)
                {
                    stopFlag = true;
                    l_HANGERS_TBLs.RemoveAt(duplicateIndex.Index);
                }
            }
            while (stopFlag);
        }
    }
}

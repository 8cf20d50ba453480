/*
 * Holds one hanger record as loads, movements, spring rates, unit strings and report or
 * calculation flags, with helpers that build and tidy lists of such records.
 * TableFill_From_CII_HGRD_TBL rebuilds a list with one record for each CII_HGRD_TBL row, copying a
 * subset of columns; every other field keeps its default. RemoveDuplicate then trims a list so
 * each pair of STRESSFILE and NODE keeps only its earliest entry. KeyValues, StressFileID and
 * GetMultipleHotLoadCaseDesc produce strings from the static field list or from stored text, and
 * none of them changes any record.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Windows.Documents;




namespace RalleTro.Tools
{
    public partial class L_HANGERS_TBL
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
        /// Both movement limits start at 9999, not 0 as most numeric fields do, so code reading
        /// them sees a large value until one is assigned.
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
        /// <summary>
        /// CONST_LOAD_USER and SPRING_RATE_USER start at -9999 rather than 0, so an unassigned
        /// value cannot be confused with a real zero.
        /// </summary>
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
        /// The semicolon-separated list mixes properties with the public fields NODE, CNODE,
        /// AVAIL_SPACE and ISBEND. It does not follow declaration order and leaves out members such
        /// as HGR_FID, STRESSFILE and HTYPE, so a change to a member has to be mirrored here by
        /// hand.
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
                // Returns the text before the first underscore, so "ABC_R2_X" gives "ABC". A name
                // with no underscore comes back whole, and an empty STRESSFILE gives "".
                // STRESSFILE must not be null, because Split is called on it.
                string[] wordList = STRESSFILE.Split('_');
                return wordList[0];
            }
        }
        public static void TableFill_From_CII_HGRD_TBL(List<L_HANGERS_TBL> l_HANGERS_TBLs, List<CII_HGRD_TBL> cII_HGRD_TBLs)
        {
            // The target list is cleared first, so anything it held is lost. Afterwards it has
            // exactly one record per input row, in the same order.
            l_HANGERS_TBLs.Clear();
            foreach (CII_HGRD_TBL r in cII_HGRD_TBLs)
            {
                // Each new record is appended and then fetched back with Last, so the assignments
                // below fill the entry already in the list.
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
                // HGRD_IMULTIOPTS goes through the ToInt32 extension from RalleTro.Extensions
                // before it is stored, because the target is an int.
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

        /// <summary>
        /// Builds "MULTI: (" + tmpStr1 + ") FOR " and then a comma-joined list of the tokens T1 to
        /// T9 that appear anywhere in tmpStr2. For example, "MAX" and "T3 T1" give "MULTI: (MAX)
        /// FOR T1,T3", since tokens follow loop order and not their order in the input.
        /// </summary>
        internal static string GetMultipleHotLoadCaseDesc(string tmpStr1, string tmpStr2)
        {
            int i = 0;
            string tmpStr = "";
            string tmpDesc = "";
            tmpStr = "MULTI: (" + tmpStr1 + ") FOR ";
            for (i = 1; i <= 9; ++i)
            {
                // This is a plain substring test, so "T12" in tmpStr2 matches both T1 and T2. If
                // no token is found, the result ends with "FOR ".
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
        /// Each pass of the loop finds a single duplicate, removes it, and repeats until a pass
        /// finds none. The earliest record for each STRESSFILE and NODE pair is kept. For example,
        /// (A,10), (A,20), (A,10) loses index 2 and ends as (A,10), (A,20).
        /// </summary>
        public static void RemoveDuplicate(List<L_HANGERS_TBL> l_HANGERS_TBLs)
        {
            bool stopFlag = false;
            do
            {
                stopFlag = false;
                // The list is self-joined on STRESSFILE and NODE, which also pairs every record
                // with itself. The Index comparison drops those self-pairs, and it keeps only
                // pairs whose second member comes later, so the later index is the one removed.
                var duplicateIndex = l_HANGERS_TBLs.Select((r, i) => new { Index = i, Node = r.NODE, StressFile = r.STRESSFILE })
                                                    .Join(l_HANGERS_TBLs.Select((r, i) => new { Index = i, Node = r.NODE, r.STRESSFILE }),
                                                                r1 => new { StressFile = r1.StressFile, Node = r1.Node },
                                                                r2 => new { StressFile = r2.STRESSFILE, Node = r2.Node },
                                                                (r1, r2) => new { r1, r2 })
                                                    .Where(a => a.r1.Index < a.r2.Index)
                                                    .Select(a => new { Index = a.r2.Index })
                                                    .FirstOrDefault();
                // The projected anonymous type is a reference type, so FirstOrDefault yields null
                // when no pair matches, and the loop then ends.
                if (duplicateIndex != null)
                {
                    stopFlag = true;
                    // RemoveAt shifts every later index down by one. For that reason only one
                    // record is removed per pass, and the indexed query is rebuilt on the next
                    // pass.
                    l_HANGERS_TBLs.RemoveAt(duplicateIndex.Index);
                }
            }
            while (stopFlag);
        }
    }
}

/*
 * Holds one restraint's loads for one load case: force, moment and displacement components with
 * resultants, a second set of forces, and _FO variants of some forces, plus unit labels. The
 * KeyValues list names a subset of these fields.
 */
using System;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class OUTPUT_RESTRAINTS_TBL
    {
        public string JOBNAME;

        public DateTime UPDATE_TIME;

        public string CASE;
        public string FUNITS;
        public string MUNITS;
        public string TYPE;
        public string TYPE2;
        public string CASEKEY => CASE.Split2("(*)").First().Split2(")").Last();

        /// <summary>
        /// Starts at -1 until a row is given an FID.
        /// </summary>
        public int FID { set; get; } = -1;

        public int NODE = 0;
        public int CNODE = 0;

        public int LCASE_NUM = 0;

        public double FX = 0;
        public double FY = 0;
        public double FZ = 0;
        public double RESULTANTF = 0;


        public double MX = 0;
        public double MY = 0;
        public double MZ = 0;
        public double RESULTANTM = 0;

        public double DX = 0;
        public double DY = 0;
        public double DZ = 0;

        public double FX2 = 0;
        public double FY2 = 0;
        public double FZ2 = 0;

        public double FA2 = 0;
        public double FL2 = 0;
        public double FV2 = 0;

        public double FA = 0;
        public double FL = 0;
        public double FV = 0;

        public double DA = 0;
        public double DL = 0;

        public string DISUNITS = "mm";

        public double FX_FO { set; get; } = 0;
        public double FZ_FO { set; get; } = 0;
        public double FA_FO { set; get; } = 0;
        public double FL_FO { set; get; } = 0;

        public double FX2_FO { set; get; } = 0;
        public double FZ2_FO { set; get; } = 0;
        public double FA2_FO { set; get; } = 0;
        public double FL2_FO { set; get; } = 0;


        public OUTPUT_RESTRAINTS_TBL() { }

        /// <summary>
        /// A semicolon-separated list of field names; it is static and settable, so a change
        /// applies to every user of the class.
        /// </summary>
        public static string KeyValues { get; set; } = "CASE;LCASE_NUM;NODE;FX;FY;FZ;MX;MY;MZ;DX;DY;DZ;FA;FL;FUNITS;MUNITS";
    }
}

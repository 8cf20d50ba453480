/*
 * Holds one element's global forces and moments for one load case at both ends: names ending in F
 * belong to the from end and names ending in T to the to end, as the choice made in ANC_L shows.
 */
using RalleTro.Extensions;
using System;
using System.Linq;

namespace RalleTro.Tools
{
    public class OUTPUT_GLOBAL_ELEMENT_FORCES_TBL
    {
        public string JOBNAME;

        public DateTime UPDATE_TIME;

        public string CATE;

        public string CASE;
        /// <summary>
        /// CASEKEY uses Split2 to take the text before the first (*) marker, then keeps the part
        /// after the last closing parenthesis, so it is derived from CASE on every read.
        /// </summary>
        public string CASEKEY => CASE.Split2("(*)").First().Split2(")").Last();

        public int FROM_NODE = 0;
        public int TO_NODE = 0;
        public int LCASE_NUM = 0;

        public double FXT = 0;
        public double FYT = 0;
        public double FZT = 0;

        public double MXT = 0;
        public double MYT = 0;
        public double MZT = 0;

        public double Bending_MomentT = 0;
        public double Torsion_MomentT = 0;
        public double AXIAL_FORCET = 0;

        public double FXF = 0;
        public double FYF = 0;
        public double FZF = 0;

        public double MXF = 0;
        public double MYF = 0;
        public double MZF = 0;

        public double Bending_MomentF = 0;
        public double Torsion_MomentF = 0;
        public double AXIAL_FORCEF = 0;

        public int TMP_VAL = 0;

        /// <summary>
        /// The node the row's forces are reported at, where the report names one (0 otherwise).
        /// </summary>
        public int NODE = 0;

        /// <summary>
        /// The element's axial load at NODE: the from-end axial force when NODE is the from node,
        /// else the to-end one.
        /// </summary>
        public double ANC_L => NODE != 0 && NODE == FROM_NODE ? AXIAL_FORCEF : AXIAL_FORCET;

        public OUTPUT_GLOBAL_ELEMENT_FORCES_TBL() { }
    }
}

/*
 * Holds one restraint record as public fields, with a few properties that normalise or interpret
 * its direction vectors. The REST_TYPE default depends on the static EL_PRITERO.IsZUp at the
 * moment an instance is built. The static helper parses a tag and a lookup string into a dummy
 * size and length through ref parameters.
 */
using System;
using HelixToolkit;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using System.Linq;

namespace RalleTro.Tools
{
    public class REF_REST_TBL
    {
        public int REST_NODE = 0;
        public int REST_MCOMP_NO = 0;
        public int REST_MCOMP_TYPE = 0;
        public int REST_CCOMP_NO = 0;
        public string REST_R_PSIZE;
        public double REST_GAP = 0;
        /// <summary>
        /// Evaluated per instance at construction, so changing IsZUp later does not alter records
        /// that already exist.
        /// </summary>
        public int REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14;
        public int REST_TYPE_BACKUP = EL_PRITERO.IsZUp ? 15 : 14;
        public double REST_MU = 0;
        public string REST_TAG;
        public int? REST_REF_FID;
        public int REST_REF_ID = 0;
        public string REST_D_PSIZE;

        private string rEST_D_PSIZE2;
        public string REST_D_PSIZE2 { get => rEST_D_PSIZE2; set
            {
                rEST_D_PSIZE2 = value;
            }
        }
        private string rEST_D_LEN;
        public string REST_D_LEN { get => rEST_D_LEN; set {
                rEST_D_LEN = value;  } }
        public int REST_D_BYUSER = 0;
        public int REST_D_CLA = 0;
        public int REST_MAPRULE_ID = -1;
        private Vector3D rEST_VHH;
        /// <summary>
        /// Rounds each component to three decimals on assignment, so the skew and vertical checks
        /// below see rounded values.
        /// </summary>
        public Vector3D REST_VHH { get => rEST_VHH; set => rEST_VHH = new Vector3D(value.X.Round(3), value.Y.Round(3), value.Z.Round(3)); }
        /// <summary>
        /// Skewed means both X and Z exceed 0.1 in magnitude; Y is ignored.
        /// </summary>
        public bool REST_IsSkewed { get { if (REST_VHH.X.Abs() > 0.1 && REST_VHH.Z.Abs() > 0.1) return true; else return false; } }
        /// <summary>
        /// Length is exactly zero only when all components round to 0, which includes the default
        /// vector before any assignment.
        /// </summary>
        public bool REST_IsHeaderVertical { get { if (REST_VHH.Length == 0) return true; else return false; } }
        private Vector3D rEST_VD;
        public Vector3D REST_VD { get => rEST_VD; }
        /// <summary>
        /// Vector3D is a struct, so its components are written into the private field itself. This
        /// method is the only writer of REST_VD.
        /// </summary>
        public void SetDummyDirection(Vector3D vD)
        {
            this.rEST_VD.X = vD.X;
            this.rEST_VD.Y = vD.Y;
            this.rEST_VD.Z = vD.Z;
        }
        /// <summary>
        /// Leaves both ref values untouched when the last tag piece yields "-1" or when p + ":" is
        /// not found. On a match it takes three characters after the found position as the size. It
        /// then uses the second-to-last tag piece as the length, but only if the tag has at least
        /// three pieces and that piece is numeric. For example, in "R-250-6" the piece "250" sets
        /// the length to 250.
        /// </summary>
        public static void ReturnDummyPSizeandLength_SGC(string rEST_TAG, string rUN_VS_DUMMY, ref string rEST_D_PSIZE, ref double rEST_D_LEN)
        {
            var s = rEST_TAG.Split('-');
            var p = s.Last().PSize();
            if (p == "-1") return;
            var j = rUN_VS_DUMMY.InStr(p + ":");
            if(j == 0) { }
            else
            {
                rEST_D_PSIZE = rUN_VS_DUMMY.Mid(j + 4, 3);
                if (s.Length > 2)
                {
                    string lsc = s[s.Length-2];
                    if (lsc.IsNumeric())
                    {
                        rEST_D_LEN = lsc.ToDouble();
                    }
                }
            }
        }

    }
}

/*
 * Holds one node's user-entered loads as nullable doubles, where null means no value was given.
 * KeyValues supplies the semicolon-separated column names for the node and those loads.
 * IsUserLoads reports whether any load has a value. Each public load property reads and writes a
 * private backing field directly, with no checks or conversion.
 */
using System.Diagnostics;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class LOADS_USER_TBL
    {
        #region -------------------- KeyValues -------------------------------------------------------
        public static string KeyValues
        {
            get
            {
                // The key list is rebuilt on each read and names 17 columns: NODE, the three base
                // forces, then five FY, four FX and four FZ entries. FX_T, FY_T, FZ_T, ISO_FID and
                // LOADS_C2 are not among them.
                string str = "NODE;FX;FY;FZ";
                str += ";FY_E;FY_S;FY_OPE;FY_H;FY_OO_D";
                str += ";FX_OPE;FX_OO_W;FX_OO_S;FX_OO_D";
                str += ";FZ_OPE;FZ_OO_W;FZ_OO_S;FZ_OO_D";
                return str;
            }
        }
        /// <summary>
        /// Node number these loads belong to.
        /// </summary>
        public int NODE { get; set; }
        public LOADS_TBL LOADS_C2 { get; set; }

        #endregion

        #region -------------------- Properties ------------------------------------------------------
        /// <summary>
        /// Hiding each backing field from the debugger leaves only the public properties listed, so
        /// every value appears once in the watch view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fx;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fxT;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyT;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fz;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fzT;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyE;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyS;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyOpe;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyH;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fyOoD;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fxOpe;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fxOoW;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fxOoS;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fxOoD;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fzOpe;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fzOoW;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fzOoS;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double? fzOoD;
        /// <summary>
        /// Defaults to 0 when not assigned.
        /// </summary>
        public int     ISO_FID { get; set; } = 0;
        #endregion
        /// <summary>
        /// Null on any of these properties means not entered. Zero is a real value and is kept
        /// distinct from null.
        /// </summary>
        public double? FX { get => fx; set => fx = value; }
        public double? FX_T { get => fxT; set => fxT = value; }
        public double? FY { get => fy; set => fy = value; }
        public double? FY_T { get => fyT; set => fyT = value; }
        public double? FZ { get => fz; set => fz = value; }
        public double? FZ_T { get => fzT; set => fzT = value; }

        /// <summary>
        /// FY_E
        /// </summary>
        public double? FY_E { get => fyE; set => fyE = value; }
        /// <summary>
        /// FY_S
        /// </summary>
        public double? FY_S { get => fyS; set => fyS = value; }

        /// <summary>
        /// FY_OPE
        /// </summary>
        public double? FY_OPE { get => fyOpe; set => fyOpe = value; }
        /// <summary>
        /// FY_H
        /// </summary>
        public double? FY_H { get => fyH; set => fyH = value; }
        /// <summary>
        /// FY_OO_D
        /// </summary>
        public double? FY_OO_D { get => fyOoD; set => fyOoD = value; }
        /// <summary>
        /// FX_OPE
        /// </summary>
        public double? FX_OPE { get => fxOpe; set => fxOpe = value; }
        /// <summary>
        /// FX_OO_W
        /// </summary>
        public double? FX_OO_W { get => fxOoW; set => fxOoW = value; }
        /// <summary>
        /// FX_OO_S
        /// </summary>
        public double? FX_OO_S { get => fxOoS; set => fxOoS = value; }
        /// <summary>
        /// FX_OO_D
        /// </summary>
        public double? FX_OO_D { get => fxOoD; set => fxOoD = value; }
        /// <summary>
        /// FZ_OPE
        /// </summary>
        public double? FZ_OPE { get => fzOpe; set => fzOpe = value; }
        /// <summary>
        /// FZ_OO_W
        /// </summary>
        public double? FZ_OO_W { get => fzOoW; set => fzOoW = value; }
        /// <summary>
        /// FZ_OO_S
        /// </summary>
        public double? FZ_OO_S { get => fzOoS; set => fzOoS = value; }
        /// <summary>
        /// FZ_OO_D
        /// </summary>
        public double? FZ_OO_D { get => fzOoD; set => fzOoD = value; }
        /// <summary>
        /// True when at least one of the 19 load properties is non-null, including the three _T
        /// properties. NODE, ISO_FID and LOADS_C2 are not checked. An entered zero still counts, so
        /// a record whose only value is FZ_OO_D = 0.0 returns true. A record with every load null
        /// returns false.
        /// </summary>
        public bool IsUserLoads
        {
            get
            {
                bool isUserLoads = false;
                if (FX    != null || FY    != null || FZ    != null ||
                    FY_E  != null || FY_S  != null ||
                    FY_OPE!= null || FY_H  != null || FY_OO_D != null ||
                    FX_OPE!= null || FX_OO_W  != null || FX_OO_S != null || FX_OO_D != null ||
                    FZ_OPE!= null || FZ_OO_W  != null || FZ_OO_S != null || FZ_OO_D != null ||
                    FX_T  != null || FY_T    != null || FZ_T  != null)
                    isUserLoads = true;
                return isUserLoads;
            }
        }
    }
}

/*
 * Describes one load record per node: calculation and ISO names, node numbers, load type and case,
 * forces, units, pipe size and plant coordinates. KeyValues lists the column names for these
 * records. The FRD_, FCD_ and FLD_ properties turn forces into display text that depends on
 * FUNITS. The static UpdateCoordinates fills east, north and elevation on LOADS_TBL records from a
 * node-coordinate list, and the north direction string chooses the axis mapping.
 */
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public class LOADS_VG_TBL
    {
        #region -------------------- KeyValues -------------------------------------------------------
        public static string KeyValues
        {
            get
            {
                // The key string is rebuilt on each read. Each appended group adds one related set
                // of columns to the base list.
                string str = "SORT;CALCNAME;NODE;TYPE;LCASE_NUM;FX;FY;FZ;FN;FE;FA;FL;RESULTANTF;RESULTANTM;FUNITS;MUNITS;DX;DY;DZ;DN;DE;DA;DL;OD;NPS;C_NORTH;C_EAST;C_EL;C_EL_TOS;LINENO;ISBEND;ISVERTICAL;DEG_NORTH;MIN_AL_APPLIED;CASE";
                str += ";FY_S;FY_H;FY_O;FN_F;FE_F;FN_FL;FE_FL;FY_OO;FN_OO;FE_OO";            //拡大モデル
                str += ";FY_E;FX_T;FY_T;FZ_T;TYPE_C2";                                       //User荷重
                str += ";FY_OPE;FN_OPE;FE_OPE";                                              //新メモリ線荷重
                str += ";LINEAREA;LINEPIPESPEC";
                str += ";FX_OPE;FZ_OPE;FX_OO;FZ_OO";                                       //面荷重
                return str;
            }
        }

        #endregion

        #region -------------------- Functions -------------------------------------------------------
        /// <summary>
        /// Every load's NODE must appear in the coordinate list. Otherwise First throws
        /// InvalidOperationException and the loop stops, leaving earlier loads already updated.
        /// With "-X", east = -Z and north = -X. Any other value, including null, gives east = X and
        /// north = -Z. Elevation is always Y. Example: a node at (100, 50, 200) with "-X" gives
        /// east -200, north -100, elevation 50. With any other value it gives east 100, north -200.
        /// </summary>
        public static void UpdateCoordinates(string _northDir, List<CII_COOR_TBL> _cII_COOR_TBLs, List<LOADS_TBL> _lOADS_TBLs)
        {
            foreach (LOADS_TBL loads in _lOADS_TBLs)
            {
                // When several coordinate rows share the node number, the first one in list order
                // is used.
                CII_COOR_TBL node = _cII_COOR_TBLs.Where(r => r.COOR_NODE == loads.NODE).First();
                if (_northDir == "-X")
                {
                    loads.C_EAST = -node.COOR_Z;
                    loads.C_NORTH = -node.COOR_X;
                }
                else
                {
                    loads.C_EAST = node.COOR_X;
                    loads.C_NORTH = -node.COOR_Z;
                }
                loads.C_EL = node.COOR_Y;
            }
        }
        #endregion

        #region -------------------- Properties ------------------------------------------------------
        /// <summary>
        /// Public field rather than a property, so data binding cannot use it.
        /// </summary>
        public DateTime UPDATE_TIME;                                //データ取り込み時刻
        public int SORT { get; set; }                               //sort key
        public string CALCNAME { get; set; }                        //線名称     
        /// <summary>
        /// Returns the part of CALCNAME before the first LOADS_TBL.IdDelimiter. The whole name is
        /// returned when no delimiter is present, and an empty string when CALCNAME is null.
        /// </summary>
        public string CALCNAMEID
        {
            get
            {
                string _CALCNAMEID = "";
                if(CALCNAME != null)
                {
                    _CALCNAMEID = CALCNAME.Split(LOADS_TBL.IdDelimiter)[0];
                }
                return _CALCNAMEID;
            }
        }

        /// <summary>
        /// -1 is the default until an ISO record is assigned.
        /// </summary>
        public int ISO_FID { get; set; } = -1;

        /// <summary>
        /// "*" is the default name until one is set.
        /// </summary>
        private string iSONAME = "*";
        public string ISONAME                                       //ISO線名称
        {
            get
            {
                return iSONAME;
            }
            set { iSONAME = value; }
        }

        public int CALCID = 0;
        public int NODE0 { get; set; }                              //始点節点NO                               
        public int NODE { get; set; }                               //終点節点NO   
        public int CNODE { get; set; }                              //中間節点NO   
        public string TYPE { get; set; }                            //線荷種別
        public string TYPE_C2 { get; set; } = "";
        public int LCASE_NUM { get; set; }                          //線荷重ケース番号     
        public string CASE { get; set; }                            //荷重ケース名
        public string IMSI_NOTE { get; set; } = "";                 //IMSI

        public double FRD { get; set; }
        /// <summary>
        /// Uses one decimal only when FUNITS is exactly "kN"; any other unit is rounded to a whole
        /// number, and the unit follows a space. Example: FRD = 12.34 gives "12.3 kN" with "kN" and
        /// "12 N" with "N". The decimal separator follows the current culture.
        /// </summary>
        public string FRD_                            
        {
            get 
            {
                if (FUNITS == "kN")
                    return string.Format("{0} {1}", FRD.ToString("0.0"), FUNITS);
                else
                    return string.Format("{0} {1}", FRD.ToString("0"), FUNITS);
            }
        }
        /// <summary>
        /// Same formatting rule as FRD_, applied to FCD.
        /// </summary>
        public double FCD { get; set; }
        public string FCD_
        {
            get
            {
                if (FUNITS == "kN")
                    return string.Format("{0} {1}", FCD.ToString("0.0"), FUNITS);
                else
                    return string.Format("{0} {1}", FCD.ToString("0"), FUNITS);
            }
        }

        public double FLD { get; set; }
        /// <summary>
        /// Same formatting rule as FRD_, applied to FLD.
        /// </summary>
        public string FLD_
        {
            get
            {
                if (FUNITS == "kN")
                    return string.Format("{0} {1}", FLD.ToString("0.0"), FUNITS);
                else
                    return string.Format("{0} {1}", FLD.ToString("0"), FUNITS);
            }
        }
        public double FX { get; set; } = 0;
        public double FY { get; set; } = 0;

        public double FY_H { get; set; } = 0;

        public double FZ { get; set; } = 0;
        public double FLD_H { get; set; } = 0;

        /// <summary>
        /// Hidden from the debugger so that only VRD is listed.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Vector3D vrd = default;
        public Vector3D VRD { get => vrd; set => vrd = value; }      //Vertical Down Direction

        public double NorthDEG { get; set; } = 0;
        public double RadialDis { get; set; } = 0;

        public string NPS0 { get; set; } = "";      //始点管サイズ
        public string NPS { get; set; } = "";       //終点管サイズ

        public string FUNITS { get; set; }                          //出力単位のフォース。
        public string MUNITS { get; set; }                          //出力単位のモーメント。
        /// <summary>
        /// The setter removes every "." from the value, so "in." is stored as "in". Assigning null
        /// throws NullReferenceException. Until it is set, the getter returns the "mm" default
        /// declared below.
        /// </summary>
        public string DISUNITS 
        { 
            get 
            { 
                return dISUNITS; 
            } 
            set 
            { 
                dISUNITS = value.Replace(".", ""); 
            } 
        }                         //配管系の単位

        /// <summary>
        /// "_" is the placeholder for text that has not been filled.
        /// </summary>
        public string LINEAREA { get; set; } = "_";
        public string LINENO { get; set; } = "_";
        public string INSULTHK { get; set; } = "_";
        public string LINEPIPESPEC { get; set; } = "_";
        public double C_EL { get; set; } = 0;
        private string dISUNITS = "mm";
        #endregion
    }
}

/*
 * Plain data rows for the tables of a pipe stress model, each class holding one table row as
 * public fields and properties with preset defaults. Several row types offer a shallow Clone.
 * Hanger rows convert field by field to and from L_HANGERS_TBL lists, and can be copied onto each
 * other by reflection. Reducer rows are built from element rows flagged with EL_REDAUX, taking the
 * second diameter from a neighbouring element or, failing that, from the pipe size on the
 * coordinate row of the element's end node.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalleTro.Tools
{
    /// <summary>
    /// CESAR II Table - Expansion Joint Type
    /// </summary>
    public class CII_EXPJT_TBL
    {
        /// <summary>
        /// EXPJ_FID is an auto-property while the rest are fields, so reflection over fields alone
        /// would not see it.
        /// </summary>
        public int EXPJ_FID { get; set; } = 0;
        public int EXPJ_ID = 0;
        public double EXPJ_AX_STIFF = 0;
        public double EXPJ_TRANS_STIFF = 0;
        public double EXPJ_BEND_STIFF = 0;
        public double EXPJ_TOR_STIFF = 0;
        public double EXPJ_EFF_DIA = 0;
        public string EXPJ_ENG_TAGNO = "";
        /// <summary>
        /// MemberwiseClone copies every field, including the backing field of EXPJ_FID, into a new
        /// object; value types are duplicated and string references are shared.
        /// </summary>
        public CII_EXPJT_TBL Clone()
        {
            return (CII_EXPJT_TBL)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Holds run settings with no Clone or conversion here; most defaults are 0, but EXEC_PRINT_RB,
    /// EXEC_AMB, EXEC_FRP_EX and EXEC_NORTH start from the non-zero values shown.
    /// </summary>
    public class CII_EXEC_TBL
    {
        public int EXEC_PRINT_RB { get; set; } = 1;
        public int EXEC_PRINT_ALP { get; set; } = 0;
        public int EXEC_BOURDON { get; set; } = 0;
        public int EXEC_LOOP { get; set; } = 0;
        public double EXEC_BOWING { get; set; } = 0;
        public int EXEC_LIBERAL { get; set; } = 0;
        public int EXEC_UNIFORM { get; set; } = 0;
        public int EXEC_STIFEEN { get; set; } = 0;
        public double EXEC_AMB { get; set; } = -10;
        public double EXEC_FRP_EX { get; set; } = 21.598;
        public int EXEC_OPTIMIZER { get; set; } = 0;
        public int EXEC_NEXT_NODE { get; set; } = 0;
        public int EXEC_FINAL_ORD { get; set; } = 0;
        public int EXEC_COLLI_ORD { get; set; } = 0;
        public int EXEC_DEG_DETER { get; set; } = 0;
        public int EXEC_USER_CONT { get; set; } = 0;
        public double EXEC_FRP_SH { get; set; } = 0;
        public int EXEC_FRP_LAMI { get; set; } = 0;
        public int EXEC_NORTH { get; set; } = -1;
    }

    public class CII_FLAN_TBL
    {
        public int FLAN_FID { get; set; } = 0;
        public int FLAN_ID = 0;
        public int FLAN_NODE = 0;
        /// <summary>
        /// FLAN_PSIZE is a string defaulting to "000", not a number.
        /// </summary>
        public string FLAN_PSIZE = "000";
        public int FLAN_FACE = 1;
        public int FLAN_RATI = 0;
        public double FLAN_BCD = 0;
        public double FLAN_AREA = 0;
        public double FLAN_SYC = 0;
        public double FLAN_SY1 = 0;
        public double FLAN_SY2 = 0;
        public double FLAN_SY3 = 0;
        public double FLAN_SY4 = 0;
        public double FLAN_SY5 = 0;
        public double FLAN_SY6 = 0;
        public double FLAN_SY7 = 0;
        public double FLAN_SY8 = 0;
        public double FLAN_SY9 { get; set; } = 0;
        public string FLAN_CLASS = "";
        public int FLAN_METHOD = 1;
        public double FLAN_T01 = 0;
        public double FLAN_T02 = 0;
        public double FLAN_T03 = 0;
        public double FLAN_T04 = 0;
        public double FLAN_T05 = 0;
        public double FLAN_T06 = 0;
        public double FLAN_T07 = 0;
        public double FLAN_T08 = 0;
        public double FLAN_T09 = 0;
        public double FLAN_T10 = 0;
        public double FLAN_T11 = 0;
        public double FLAN_T12 = 0;
        public double FLAN_T13 = 0;
        public double FLAN_T14 = 0;
        public double FLAN_T15 = 0;
        public double FLAN_T16 = 0;
        public double FLAN_T17 = 0;
        public double FLAN_T18 = 0;
        public double FLAN_T19 = 0;
        public double FLAN_T20 = 0;
        public double FLAN_T21 = 0;
        public double FLAN_T22 = 0;
        public double FLAN_T23 = 0;
        public double FLAN_T24 = 0;
        public double FLAN_P01 = 0;
        public double FLAN_P02 = 0;
        public double FLAN_P03 = 0;
        public double FLAN_P04 = 0;
        public double FLAN_P05 = 0;
        public double FLAN_P06 = 0;
        public double FLAN_P07 = 0;
        public double FLAN_P08 = 0;
        public double FLAN_P09 = 0;
        public double FLAN_P10 = 0;
        public double FLAN_P11 = 0;
        public double FLAN_P12 = 0;
        public double FLAN_P13 = 0;
        public double FLAN_P14 = 0;
        public double FLAN_P15 = 0;
        public double FLAN_P16 = 0;
        public double FLAN_P17 = 0;
        public double FLAN_P18 = 0;
        public double FLAN_P19 = 0;
        public double FLAN_P20 = 0;
        public double FLAN_P21 = 0;
        public double FLAN_P22 = 0;
        public double FLAN_P23 = 0;
        public double FLAN_P24 = 0;
        /// <summary>
        /// FLAN_LN_KEY and FLAN_CONTENTS have no initializer, so a new row holds 0 and null for
        /// them.
        /// </summary>
        public int FLAN_LN_KEY;
        public string FLAN_CONTENTS;
        /// <summary>
        /// Shallow copy, as with the other Clone methods in this file.
        /// </summary>
        public CII_FLAN_TBL Clone()
        {
            return (CII_FLAN_TBL)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Hanger design row, converted to and from L_HANGERS_TBL rows by the static methods below.
    /// </summary>
    public class CII_HGRD_TBL
    {
        public int HGRD_FID { get; set; } = 0;
        public int HGRD_ID = 0;
        /// <summary>
        /// HGRD_NODE has no initializer and so starts at 0.
        /// </summary>
        public int HGRD_NODE;
        public double HGRD_STIFF = 0;
        /// <summary>
        /// The defaults for HGRD_VAR (25) and HGRD_MXTRAVEL (9999.99) match those of HGRO_VAR and
        /// HGRO_MXTRAVEL in CII_HGRO_TBL.
        /// </summary>
        public double HGRD_VAR = 25;
        public double HGRD_RIG = 0;
        public double HGRD_MXSPACE = 9999.99;
        public double HGRD_COLDL1 = 0;
        public double HGRD_HOTL1 = 0;
        public double HGRD_USEROL = 0;
        public double HGRD_MXTRAVEL = 9999.99;
        /// <summary>
        /// Stored as double here; TableFill_To_L_HANGERS_TBL turns it back into an integer through
        /// the ToInt32 extension.
        /// </summary>
        public double HGRD_IMULTIOPTS = 0;
        public double HGRD_WGT = 0;
        public double HGRD_CONSTANT = 0;
        public string HGRD_TAG = "";
        public string HGRD_GUID = "";
        public int HGRD_FREEN1 = 0;
        public int HGRD_FREEN2 = 0;
        public int HGRD_DOF1 = 0;
        public int HGRD_DOF2 = 0;
        public int HGRD_NUM = 0;
        public int HGRD_TABLE = 0;
        public int HGRD_SHORT = 1;
        public int HGRD_CNODE = 0;
        /// <summary>
        /// Appends one row per hanger row and keeps their order; the target list is not cleared
        /// first, so calling it twice on the same list adds every hanger twice. HGRD_FID is not
        /// assigned and stays 0.
        /// </summary>
        public static void TableFill_From_L_HANGERS_TBL(List<CII_HGRD_TBL> cII_HGRD_TBLs, List<L_HANGERS_TBL> l_HANGERS_TBLs)
        {
            foreach (L_HANGERS_TBL l_HGR_T in l_HANGERS_TBLs)
            {
                cII_HGRD_TBLs.Add(new CII_HGRD_TBL());
                // Last() is the row just added, so each pass fills its own new row.
                var cII_HGR_T = cII_HGRD_TBLs.Last();
                cII_HGR_T.HGRD_ID = l_HGR_T.HGR_PTR;
                cII_HGR_T.HGRD_NODE = l_HGR_T.NODE;
                cII_HGR_T.HGRD_STIFF = l_HGR_T.SPRING_RATE;
                cII_HGR_T.HGRD_VAR = l_HGR_T.LOAD_VARI_LMT;
                cII_HGR_T.HGRD_RIG = l_HGR_T.HGR_RIG;
                cII_HGR_T.HGRD_MXSPACE = l_HGR_T.AVAIL_SPACE;
                cII_HGR_T.HGRD_COLDL1 = l_HGR_T.COLD_LOAD_THE;
                cII_HGR_T.HGRD_HOTL1 = l_HGR_T.HOT_LOAD;
                cII_HGR_T.HGRD_USEROL = l_HGR_T.HGR_USEROL;
                cII_HGR_T.HGRD_MXTRAVEL = l_HGR_T.HGR_MXTRAVEL;
                cII_HGR_T.HGRD_IMULTIOPTS = l_HGR_T.HGR_IMULTIOPTS;
                cII_HGR_T.HGRD_WGT = l_HGR_T.HGR_WGT;
                cII_HGR_T.HGRD_CONSTANT = l_HGR_T.HGR_CONSTANT;
                cII_HGR_T.HGRD_TAG = l_HGR_T.HGR_TAG;
                cII_HGR_T.HGRD_GUID = l_HGR_T.HGR_GUID;
                cII_HGR_T.HGRD_FREEN1 = l_HGR_T.HGR_FREEN1;
                cII_HGR_T.HGRD_FREEN2 = l_HGR_T.HGR_FREEN2;
                cII_HGR_T.HGRD_DOF1 = l_HGR_T.HGR_DOF1;
                cII_HGR_T.HGRD_DOF2 = l_HGR_T.HGR_DOF2;
                cII_HGR_T.HGRD_NUM = l_HGR_T.NUMREQ;
                cII_HGR_T.HGRD_TABLE = l_HGR_T.HGR_TABLE;
                cII_HGR_T.HGRD_SHORT = l_HGR_T.HGR_SHORT;
                cII_HGR_T.HGRD_CNODE = l_HGR_T.CNODE;
            }
        }
        /// <summary>
        /// Clears the target first, so afterwards it holds exactly one row per source row in the
        /// same order; an empty source leaves an empty list.
        /// </summary>
        public static void TableFill_To_L_HANGERS_TBL(List<CII_HGRD_TBL> cII_HGRD_TBLs, List<L_HANGERS_TBL> l_HANGERS_TBLs)
        {
            l_HANGERS_TBLs.Clear();
            foreach (CII_HGRD_TBL cII_HGR_T in cII_HGRD_TBLs)
            {
                l_HANGERS_TBLs.Add(new L_HANGERS_TBL());
                var l_HGR_T = l_HANGERS_TBLs.Last();
                l_HGR_T.HGR_PTR = cII_HGR_T.HGRD_ID;
                l_HGR_T.NODE = cII_HGR_T.HGRD_NODE;
                l_HGR_T.SPRING_RATE = cII_HGR_T.HGRD_STIFF;
                l_HGR_T.LOAD_VARI_LMT = cII_HGR_T.HGRD_VAR;
                l_HGR_T.HGR_RIG = cII_HGR_T.HGRD_RIG;
                l_HGR_T.AVAIL_SPACE = cII_HGR_T.HGRD_MXSPACE;
                l_HGR_T.COLD_LOAD_THE = cII_HGR_T.HGRD_COLDL1;
                l_HGR_T.HOT_LOAD = cII_HGR_T.HGRD_HOTL1;
                l_HGR_T.HGR_USEROL = cII_HGR_T.HGRD_USEROL;
                l_HGR_T.HGR_MXTRAVEL = cII_HGR_T.HGRD_MXTRAVEL;
                l_HGR_T.HGR_IMULTIOPTS = cII_HGR_T.HGRD_IMULTIOPTS.ToInt32();
                l_HGR_T.HGR_WGT = cII_HGR_T.HGRD_WGT;
                l_HGR_T.HGR_CONSTANT = cII_HGR_T.HGRD_CONSTANT;
                l_HGR_T.HGR_TAG = cII_HGR_T.HGRD_TAG;
                l_HGR_T.HGR_GUID = cII_HGR_T.HGRD_GUID;
                l_HGR_T.HGR_FREEN1 = cII_HGR_T.HGRD_FREEN1;
                l_HGR_T.HGR_FREEN2 = cII_HGR_T.HGRD_FREEN2;
                l_HGR_T.HGR_DOF1 = cII_HGR_T.HGRD_DOF1;
                l_HGR_T.HGR_DOF2 = cII_HGR_T.HGRD_DOF2;
                l_HGR_T.NUMREQ = cII_HGR_T.HGRD_NUM;
                l_HGR_T.HGR_TABLE = cII_HGR_T.HGRD_TABLE;
                l_HGR_T.HGR_SHORT = cII_HGR_T.HGRD_SHORT;
                l_HGR_T.CNODE = cII_HGR_T.HGRD_CNODE;
            }
        }
        /// <summary>
        /// Type.GetFields() returns public fields only, so the property HGRD_FID is not in the
        /// list. The list is cleared before filling, so any earlier contents are lost.
        /// </summary>
        public static void GetFieldNames(ref List<string> fldNames)
        {
            fldNames.Clear();
            var fldInfos = typeof(CII_HGRD_TBL).GetFields();
            foreach (FieldInfo fi in fldInfos)
            {
                fldNames.Add(fi.Name);
            }
        }
        /// <summary>
        /// Copies the value of every public field of sHGRD onto tHGRD, looked up by the names from
        /// GetFieldNames. HGRD_FID is a property and not among those names, so tHGRD keeps its own
        /// HGRD_FID. Both arguments must be non-null, or GetValue/SetValue throw.
        /// </summary>
        public static void CopyFieldValues(CII_HGRD_TBL sHGRD, CII_HGRD_TBL tHGRD)
        {
            var fldNames = new List<string>();
            CII_HGRD_TBL.GetFieldNames(ref fldNames);
            FieldInfo fldInf;
            for (int i = 0; i < fldNames.Count; i++)
            {
                fldInf = typeof(CII_HGRD_TBL).GetField(fldNames[i]);
                // A name with no matching field falls back to a property lookup.
                if (fldInf != null)
                {
                    fldInf.SetValue(tHGRD, fldInf.GetValue(sHGRD));
                }
                else
                {
                    var prpInf = typeof(CII_HGRD_TBL).GetProperty(fldNames[i]);
                    prpInf.SetValue(tHGRD, prpInf.GetValue(sHGRD));
                }
            }
        }

    }

    /// <summary>
    /// Cesar II Hanger Option Table
    /// </summary>
    public class CII_HGRO_TBL
    {
        /// <summary>
        /// Hanger option settings with the defaults shown. HGRO_SHORT is a double here, while
        /// HGRD_SHORT is an int.
        /// </summary>
        public int HGRO_TABLE { get; set; } = 1;
        public double HGRO_VAR { get; set; } = 25;
        public double HGRO_RIG { get; set; } = 0;
        public double HGRO_MXTRAVEL { get; set; } = 9999.99;
        public double HGRO_SHORT { get; set; } = 1;
        public double HGRO_DEFMUL { get; set; } = 1;
        public int HGRO_IDFOPER { get; set; } = 1;
        public int HGRO_IACTCLD { get; set; } = 0;
        public int HGRO_IHGRLDS { get; set; } = 0;
        public int HGRO_IACTUAL { get; set; } = 0;
        public int HGRO_IMULTIOPTS { get; set; } = 0;
    }

    /// <summary>
    /// NNAM_FROM and NNAM_TO have no initializer and start as null.
    /// </summary>
    public class CII_NODENAME_TBL
    {
        public int NNAM_FID = 0;
        public int NNAM_ID = 0;
        public int NNAM_NODE_FROM = 0;
        public int NNAM_NODE_TO = 0;
        public string NNAM_FROM;
        public string NNAM_TO;
        public CII_NODENAME_TBL Clone()
        {
            return (CII_NODENAME_TBL)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Nozzle row; every numeric field starts at 0.
    /// </summary>
    public class CII_NOZZ_TBL
    {
        public int NOZZ_ID = 0;
        public int NOZZ_FID { get; set; } = 0;
        public int NOZZ_NODE = 0;
        public int NOZZ_CNODE = 0;
        public int NOZZ_TYPE = 0;
        public double NOZZ_N_OD = 0;
        public double NOZZ_N_THK = 0;
        public double NOZZ_V_OD = 0;
        public double NOZZ_V_THK = 0;
        public double NOZZ_08 = 0;
        public double NOZZ_09 = 0;
        public double NOZZ_10 = 0;
        public double NOZZ_11 = 0;
        public double NOZZ_12 = 0;
        public double NOZZ_13 = 0;
        public double NOZZ_14 = 0;
        public double NOZZ_15 = 0;
        public double NOZZ_16 = 0;
        public double NOZZ_17 = 0;
        public double NOZZ_18 = 0;
        public double NOZZ_19 = 0;
        public double NOZZ_20 = 0;
        public double NOZZ_21 = 0;
        public double NOZZ_22 = 0;
        public CII_NOZZ_TBL Clone()
        {
            return (CII_NOZZ_TBL)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// OFFS_CONTENTS has no initializer and starts as null.
    /// </summary>
    public class CII_OFFS_TBL
    {
        public int OFFS_FID { get; set; } = 0;
        public int OFFS_ID = 0;
        public string OFFS_CONTENTS;
        public CII_OFFS_TBL Clone()
        {
            return (CII_OFFS_TBL)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Reducer row linking two nodes with a diameter at each end; rows are built by
    /// AddTablePerCII_EL_TBL.
    /// </summary>
    public class CII_REDU_TBL
    {
        public int REDU_FID { get; set; } = 0;
        public int REDU_ID = 0;
        public double REDU_ALPHA = 0;
        public double REDU_R1 = 0;
        public double REDU_R2 = 0;
        public int REDU_REF_FROM = 0;
        public int REDU_REF_TO = 0;
        public int REDU_REF_COMP_NO = 0;
        public double REDU_REF_DIA1 = 0;
        public double REDU_REF_THK1 = 0;
        public string REDU_REF_PSIZE1 = "0";
        public string REDU_REF_PSCH1 = "0";
        public double REDU_DIA2;
        /// <summary>
        /// Nullable, so a new row holds null here rather than 0.
        /// </summary>
        public double? REDU_THK2;
        public string REDU_REF_PSIZE2 = "0";
        public string REDU_REF_PSCH2 = "0";
        public string REDU_REF_LINENO;
        /// <summary>
        /// Gives the FROM node only when REDU_REF_DIA1 is strictly greater than REDU_DIA2, and the
        /// TO node otherwise. For example, 10.75 against 8.625 gives REDU_REF_FROM, while equal
        /// diameters give REDU_REF_TO.
        /// </summary>
        public int REDU_NODE_LARGE
        {
            get
            {
                if (this.REDU_REF_DIA1 > this.REDU_DIA2) return this.REDU_REF_FROM;
                else return this.REDU_REF_TO;
            }
        }
        public CII_REDU_TBL Clone()
        {
            return (CII_REDU_TBL)this.MemberwiseClone();
        }
        /// <summary>
        /// A semicolon-separated list of five member names. It is static and settable, so one value
        /// is shared by all rows.
        /// </summary>
        public static string KeyValues { get; set; } = "REDU_ID;REDU_REF_FROM;REDU_REF_TO;REDU_REF_DIA1;REDU_DIA2";

        /// <summary>
        /// Appends one reducer row for each element whose EL_REDAUX is above 0, using that value as
        /// REDU_ID. Existing rows in cII_REDU_TBLs are kept, and no check is made for a reducer
        /// already present.
        /// </summary>
        public static void AddTablePerCII_EL_TBL(List<CII_EL_TBL> cII_EL_TBLs, List<CII_REDU_TBL> cII_REDU_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs)
        {
            foreach (var eL in cII_EL_TBLs.Where(r => r.EL_REDAUX > 0))
            {
                cII_REDU_TBLs.Add(new CII_REDU_TBL());
                var rEDU = cII_REDU_TBLs.Last();
                rEDU.REDU_FID = eL.EL_REF_FID;
                rEDU.REDU_ID = eL.EL_REDAUX;
                rEDU.REDU_REF_FROM = eL.EL_FROM;
                rEDU.REDU_REF_TO = eL.EL_TO;
                rEDU.REDU_REF_DIA1 = eL.EL_OD;
                // DIA2 is preset to the element's own OD, so if neither lookup below finds
                // anything the two diameters are equal and REDU_NODE_LARGE gives the TO node.
                rEDU.REDU_DIA2 = eL.EL_OD;
                // Takes another element (different EL_ID) that starts or ends at this element's TO
                // node; sorting by OD first means the largest such OD wins. For example, if
                // neighbours at node 20 have OD 8.625 and 6.625, DIA2 becomes 8.625. The
                // neighbour's OD may also be larger than DIA1.
                var eL_2 = cII_EL_TBLs.OrderByDescending(r => r.EL_OD).FirstOrDefault(r => r.EL_ID != eL.EL_ID && (r.EL_FROM == rEDU.REDU_REF_TO || r.EL_TO == rEDU.REDU_REF_TO));
                if (eL_2 != null)
                {
                    rEDU.REDU_DIA2 = eL_2.EL_OD;
                }
                else
                {
                    var cOOR = cII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == rEDU.REDU_REF_TO);
                    if (cOOR != null)
                    {
                        rEDU.REDU_DIA2 = cOOR.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                    }
                }

            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Highest coordinate node of the PCF's own points and supports; the nodes above it are the
        /// ones S-Gen adds at flange faces (reducing elbows, lined piping), onto which
        /// TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace_M moves the restraints of a flange face.
        /// </summary>
        int Node_CTB_Begin_At = 0;

        /// <summary>
        /// The PCF counterpart of TableFill_IDF_ELEMENTS_M: builds the elements of the PCF
        /// components that SaveTextFileToDB_PCF_M put in SOURCE_TBLs (node types: 1 end point 1,
        /// 2 end point 2, 3 centre point, 4 branch point). A two-end component gives one element;
        /// an elbow or bend two, meeting at its centre, where the bend is; a tee, cross or olet its
        /// run (through the centre) and a branch element from the centre, with a SIF row at the
        /// centre. Rigid components get a rigid pointer and reducers a reducer pointer. The
        /// supports, their splits, reducing elbows and lined piping follow.
        /// </summary>
        void TableFill_PCF_ELEMENTS_M(ref int mAXNODE, string uNITS_BORE, string uNITS_CO_ORDS, string uNITS_WEIGHT)
        {
            CII_EL_TBLs.Clear();
            CII_SIFS_TBLs.Clear();
            CII_BEND_TBLs.Clear();
            CII_RIGID_TBLs.Clear();
            REF_REST_TBLs.Clear();

            int eL_ID = TableFill_PCF_COMPONENT_ELEMENTS(SOURCE_TBLs, REF_MATL_TBLs, CII_COOR_TBLs, CII_EL_TBLs, CII_BEND_TBLs, CII_SIFS_TBLs, uNITS_BORE, uNITS_CO_ORDS);
            mAXNODE = Math.Max(mAXNODE, CII_COOR_TBLs.Count == 0 ? 0 : CII_COOR_TBLs.Max(r => r.COOR_NODE));

            // The coordinate flag is the one SaveTextFileToDB_PCF_M read the points with.
            int flag_COORD = NorthDir == "-X" ? 0 : 1;
            TableFill_PCF_ELEMENTS_REST_M(ref mAXNODE, flag_COORD, uNITS_BORE, uNITS_CO_ORDS);
            TableFill_PCF_ELEMENTS_SPLIT_BY_REST_M(ref mAXNODE, ref eL_ID, flag_COORD, uNITS_BORE, uNITS_CO_ORDS);

            Node_CTB_Begin_At = CII_COOR_TBLs.Count == 0 ? mAXNODE : Math.Max(mAXNODE, CII_COOR_TBLs.Max(r => r.COOR_NODE));
            ProcessforReducingElbow_PCF_M(ref eL_ID);
            ProcessforLinedPiping_PCF_M(ref eL_ID, uNITS_WEIGHT);
        }

        /// <summary>
        /// The components' elements of TableFill_PCF_ELEMENTS_M (and of S-Gen's TableFill_PCF_ELEMENTS),
        /// from the PCF rows in sOURCE_TBLs into the given element, bend and SIF tables, with their
        /// pipe sizes. Returns the last element ID.
        /// </summary>
        public static int TableFill_PCF_COMPONENT_ELEMENTS(List<SOURCE_TBL> sOURCE_TBLs, List<REF_MATL_TBL> rEF_MATL_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs,
            List<CII_EL_TBL> cII_EL_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, List<CII_SIFS_TBL> cII_SIFS_TBLs, string uNITS_BORE, string uNITS_CO_ORDS)
        {
            int eL_ID = 0, rBAUX = 0, rEDAUX = 0, bEND_ID = 0, sIFS_ID = 0;

            var comps = from r in sOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE_TYPE >= 1 && r.SOUR_NODE_TYPE <= 4)
                        join c in LIB_PCF_CATES.PCF_CATES_TBLs.Where(r => r.PCFC_ISEL) on r.SOUR_CATE equals c.PCFC_CLASS
                        group new { r, c } by r.SOUR_COMP_NO into gr
                        orderby gr.Min(a => a.r.SOUR_FID), gr.Min(a => Math.Abs(a.r.SOUR_LN))
                        select gr;

            foreach (var comp in comps)
            {
                SOURCE_TBL end1 = comp.Where(a => a.r.SOUR_NODE_TYPE == 1).Select(a => a.r).FirstOrDefault();
                SOURCE_TBL end2 = comp.Where(a => a.r.SOUR_NODE_TYPE == 2).Select(a => a.r).FirstOrDefault();
                SOURCE_TBL centre = comp.Where(a => a.r.SOUR_NODE_TYPE == 3).Select(a => a.r).FirstOrDefault();
                SOURCE_TBL branch = comp.Where(a => a.r.SOUR_NODE_TYPE == 4).Select(a => a.r).FirstOrDefault();
                if (end1 == null || end2 == null) continue;
                PCF_CATES_TBL cate = comp.First().c;
                string cls = cate.PCFC_CLASS;
                REF_MATL_TBL matl = rEF_MATL_TBLs.FirstOrDefault(m => m.MATL_FID == end1.SOUR_FID && m.MATL_ID == end1.SOUR_MATL_ID);

                bool isBend = cls == "ELBOW" || cls == "BEND";
                bool isTee = cls == "TEE" || cls == "CROSS" || cls.EndsWith("OLET") || cls == "TEE-STUB" || cls == "TEE-SET-ON";

                if ((isBend || isTee) && centre != null && centre.SOUR_NODE != end1.SOUR_NODE && centre.SOUR_NODE != end2.SOUR_NODE)
                {
                    var el1 = AddPCFElement(cII_COOR_TBLs, cII_EL_TBLs, ++eL_ID, end1, centre, end1, cls, matl);
                    var el2 = AddPCFElement(cII_COOR_TBLs, cII_EL_TBLs, ++eL_ID, centre, end2, end2, cls, matl);
                    if (isBend)
                    {
                        // The bend sits on the element ending at the tangent intersection.
                        el1.EL_BENDAUX = ++bEND_ID;
                        cII_BEND_TBLs.Add(new CII_BEND_TBL { BEND_ID = bEND_ID, BEND_REF_NODE = (int)centre.SOUR_NODE, BEND_CONN = "W" });
                    }
                    if (isTee && branch != null && branch.SOUR_NODE != centre.SOUR_NODE)
                    {
                        var br = AddPCFElement(cII_COOR_TBLs, cII_EL_TBLs, ++eL_ID, centre, branch, branch, cls, matl);
                        br.EL_REF_BRAN = 1;
                        cII_SIFS_TBLs.Add(new CII_SIFS_TBL
                        {
                            SIFS_ID = ++sIFS_ID,
                            SIFS_REF_NODE = (int)centre.SOUR_NODE,
                            SIFS_REF_TYPECODE = 1,
                            SIFS_BR_ELID = br.EL_ID,
                            SIFS_BR_OD = br.EL_OD,
                            SIFS_COMP_NO = end1.SOUR_COMP_NO
                        });
                    }
                }
                else if (end1.SOUR_NODE != end2.SOUR_NODE)
                {
                    var el = AddPCFElement(cII_COOR_TBLs, cII_EL_TBLs, ++eL_ID, end1, end2, end1, cls, matl);
                    if (cls.StartsWith("REDUCER")) el.EL_REDAUX = ++rEDAUX;
                    else if (cate.PCFC_ISRB)
                    {
                        el.EL_REF_RBL = Math.Round(MyFunctions.Dis(0, 0, 0, el.EL_DX, el.EL_DY, el.EL_DZ), uNITS_CO_ORDS.ToUpper() == "MM" ? 0 : 1);
                        el.EL_RBAUX = ++rBAUX;
                    }
                }
            }

            // Pipe sizes, as the IDF fill gives them.
            foreach (double od in cII_EL_TBLs.Select(r => r.EL_OD).Distinct().ToList())
            {
                string pSIZE = od.NPSFROMOD(uNITS_BORE).PSize();
                foreach (CII_EL_TBL r in cII_EL_TBLs.Where(r => r.EL_OD == od)) r.EL_REF_PSIZE = pSIZE;
            }
            return eL_ID;
        }

        static CII_EL_TBL AddPCFElement(List<CII_COOR_TBL> cII_COOR_TBLs, List<CII_EL_TBL> cII_EL_TBLs, int eL_ID, SOURCE_TBL from, SOURCE_TBL to, SOURCE_TBL sized, string cls, REF_MATL_TBL matl)
        {
            CII_COOR_TBL c1 = cII_COOR_TBLs.First(r => r.COOR_NODE == from.SOUR_NODE);
            CII_COOR_TBL c2 = cII_COOR_TBLs.First(r => r.COOR_NODE == to.SOUR_NODE);
            var el = new CII_EL_TBL
            {
                EL_ID = eL_ID,
                EL_FROM = (int)from.SOUR_NODE,
                EL_TO = (int)to.SOUR_NODE,
                EL_OD = Convert.ToDouble(StringExtensions.ODfromNPS(sized.SOUR_PSIZEN.ToString("0.0000"))),
                EL_DX = c2.COOR_X - c1.COOR_X,
                EL_DY = c2.COOR_Y - c1.COOR_Y,
                EL_DZ = c2.COOR_Z - c1.COOR_Z,
                EL_REF_LINENO = from.SOUR_LINENO,
                EL_REF_AREA = from.SOUR_AREA,
                EL_REF_CLASS = cls,
                EL_REF_PIPESPEC = from.SOUR_PIPESPEC,
                EL_REF_COMP_NO = from.SOUR_COMP_NO,
                EL_REF_FID = from.SOUR_FID
            };
            double dIST = MyFunctions.Dis(c1.COOR_X, c1.COOR_Y, c1.COOR_Z, c2.COOR_X, c2.COOR_Y, c2.COOR_Z);
            if (dIST > 0)
            {
                el.EL_REF_VX = DoubleExtensions.Round(el.EL_DX / dIST, 3);
                el.EL_REF_VY = DoubleExtensions.Round(el.EL_DY / dIST, 3);
                el.EL_REF_VZ = DoubleExtensions.Round(el.EL_DZ / dIST, 3);
            }
            if (cls == "PIPE" && matl != null)
            {
                el.EL_MATCODE = matl.MATL_MATCODE;
                el.EL_REF_PSCH = matl.MATL_PSCH;
            }
            cII_EL_TBLs.Add(el);
            return el;
        }
    }
}

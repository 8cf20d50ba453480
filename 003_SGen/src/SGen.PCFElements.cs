using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// The PCF counterpart of TableFill_IDF_ELEMENTS, and the merge of elements at ISO breaks that
    /// both readers run after the fill.
    /// </summary>
    public partial class SGen
    {
        /// <summary>
        /// Builds the elements of the PCF components that SaveTextFileToDB_PCF put in SOURCE_TBLs
        /// (node types: 1 end point 1, 2 end point 2, 3 centre point, 4 branch point): a two-end
        /// component gives one element; an elbow or bend two, meeting at its centre, where the
        /// bend is; a tee, cross or olet gives its run (through the centre) and a branch element
        /// from the centre, with a SIF row at the centre. Rigid components get a rigid pointer and
        /// reducers a reducer pointer. The supports, the splits by supports and olets, reducing
        /// elbows and lined piping follow as for the IDF source.
        /// </summary>
        private void TableFill_PCF_ELEMENTS(string sOURCE_VER, ref int mAXNODE, string uNITS_BORE, string uNITS_CO_ORDS, string uNITS_WEIGHT, object sender)
        {
            var worker = sender as BackgroundWorker;
            int eL_ID = 0, rBAUX = 0, rEDAUX = 0, bEND_ID = 0, sIFS_ID = 0;

            CII_EL_TBLs.Clear();
            CII_SIFS_TBLs.Clear();
            CII_BEND_TBLs.Clear();
            CII_RIGID_TBLs.Clear();
            REF_REST_TBLs.Clear();

            Status = "Filling Elements (Step-1/4)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { SGenStatus = SGenStatuses.CANC_DONE; return; }

            var comps = from r in SOURCE_TBLs.Where(r => r.SOUR_NODE.HasValue && r.SOUR_NODE_TYPE >= 1 && r.SOUR_NODE_TYPE <= 4)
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
                REF_MATL_TBL matl = REF_MATL_TBLs.FirstOrDefault(m => m.MATL_FID == end1.SOUR_FID && m.MATL_ID == end1.SOUR_MATL_ID);

                bool isBend = cls == "ELBOW" || cls == "BEND";
                bool isTee = cls == "TEE" || cls == "CROSS" || cls.EndsWith("OLET") || cls == "TEE-STUB" || cls == "TEE-SET-ON";

                if ((isBend || isTee) && centre != null && centre.SOUR_NODE != end1.SOUR_NODE && centre.SOUR_NODE != end2.SOUR_NODE)
                {
                    var el1 = AddPCFElement(++eL_ID, end1, centre, end1, cls, matl);
                    var el2 = AddPCFElement(++eL_ID, centre, end2, end2, cls, matl);
                    if (isBend)
                    {
                        // The bend sits on the element ending at the tangent intersection.
                        el1.EL_BENDAUX = ++bEND_ID;
                        CII_BEND_TBLs.Add(new CII_BEND_TBL { BEND_ID = bEND_ID, BEND_REF_NODE = (int)centre.SOUR_NODE, BEND_CONN = "W" });
                    }
                    if (isTee && branch != null && branch.SOUR_NODE != centre.SOUR_NODE)
                    {
                        var br = AddPCFElement(++eL_ID, centre, branch, branch, cls, matl);
                        br.EL_REF_BRAN = 1;
                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL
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
                    var el = AddPCFElement(++eL_ID, end1, end2, end1, cls, matl);
                    if (cls.StartsWith("REDUCER")) el.EL_REDAUX = ++rEDAUX;
                    else if (cate.PCFC_ISRB)
                    {
                        el.EL_REF_RBL = Math.Round(MyFunctions.Dis(0, 0, 0, el.EL_DX, el.EL_DY, el.EL_DZ), uNITS_CO_ORDS.ToUpper() == "MM" ? 0 : 1);
                        el.EL_RBAUX = ++rBAUX;
                    }
                }
            }
            mAXNODE = Math.Max(mAXNODE, CII_COOR_TBLs.Count == 0 ? 0 : CII_COOR_TBLs.Max(r => r.COOR_NODE));

            // Pipe sizes, as the IDF fill gives them.
            foreach (double od in CII_EL_TBLs.Select(r => r.EL_OD).Distinct().ToList())
            {
                string pSIZE = od.NPSFROMOD(uNITS_BORE).PSize();
                foreach (CII_EL_TBL r in CII_EL_TBLs.Where(r => r.EL_OD == od)) r.EL_REF_PSIZE = pSIZE;
            }

            Status = "Filling Elements (Step-2/4)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { SGenStatus = SGenStatuses.CANC_DONE; return; }
            // The coordinate flag is the one SaveTextFileToDB_PCF read the points with.
            int flag_COORD = config_SGen.NORTH_DIR == "-X" ? 0 : 1;
            TableFill_PCF_ELEMENTS_REST(ref mAXNODE, flag_COORD, uNITS_BORE, uNITS_CO_ORDS);

            Status = "Filling Elements (Step-3/4)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { SGenStatus = SGenStatuses.CANC_DONE; return; }
            TableFill_PCF_ELEMENTS_SPLIT_BY_REST(ref mAXNODE, ref eL_ID, flag_COORD, uNITS_BORE, uNITS_CO_ORDS);
            TableFill_PCF_ELEMENTS_SPLIT_BY_OLET(ref mAXNODE, ref eL_ID, uNITS_BORE, uNITS_CO_ORDS);

            Status = "Filling Elements (Step-4/4)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { SGenStatus = SGenStatuses.CANC_DONE; return; }
            ProcessforReducingElbow_PCF(ref eL_ID);
            ProcessforLinedPiping_PCF(ref eL_ID, uNITS_WEIGHT);
        }

        private CII_EL_TBL AddPCFElement(int eL_ID, SOURCE_TBL from, SOURCE_TBL to, SOURCE_TBL sized, string cls, REF_MATL_TBL matl)
        {
            CII_COOR_TBL c1 = CII_COOR_TBLs.First(r => r.COOR_NODE == from.SOUR_NODE);
            CII_COOR_TBL c2 = CII_COOR_TBLs.First(r => r.COOR_NODE == to.SOUR_NODE);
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
            CII_EL_TBLs.Add(el);
            return el;
        }

        /// <summary>
        /// Joins the two pipes that meet at an ISO break (a node shared by exactly two elements of
        /// different files), where both are straight pipe of one size and line, running on in one
        /// direction, and nothing else (support, bend, tee) sits at the node. The option "keep ISO
        /// break nodes" leaves them as they are.
        /// </summary>
        private void TableFill_CII_ELEMENTS_Elements_Merge(object sender)
        {
            var worker = sender as BackgroundWorker;
            Status = "Merging elements at ISO breaks...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending || config_SGen.CHKKEEPISOBREAKNODES.ToBool()) return;

            var keptNodes = new HashSet<int>(REF_REST_TBLs.Select(r => r.REST_NODE)
                .Concat(CII_BEND_TBLs.Select(r => r.BEND_REF_NODE))
                .Concat(CII_SIFS_TBLs.Select(r => r.SIFS_REF_NODE)));

            bool merged = true;
            while (merged)
            {
                merged = false;
                var pair = (from e1 in CII_EL_TBLs
                            join e2 in CII_EL_TBLs on e1.EL_TO equals e2.EL_FROM
                            where e1.EL_ID != e2.EL_ID && e1.EL_REF_FID != e2.EL_REF_FID
                               && e1.EL_REF_CLASS == "PIPE" && e2.EL_REF_CLASS == "PIPE"
                               && e1.EL_OD == e2.EL_OD && e1.EL_REF_LINENO == e2.EL_REF_LINENO
                               && e1.EL_REF_PIPESPEC == e2.EL_REF_PIPESPEC && e1.EL_REF_AREA == e2.EL_REF_AREA
                               && e1.EL_RBAUX == 0 && e2.EL_RBAUX == 0 && e1.EL_BENDAUX == 0 && e1.EL_REF_BRAN == e2.EL_REF_BRAN
                               && (e1.EL_REF_VX * e2.EL_REF_VX + e1.EL_REF_VY * e2.EL_REF_VY + e1.EL_REF_VZ * e2.EL_REF_VZ) > 0.999
                               && !keptNodes.Contains(e1.EL_TO)
                               && CII_EL_TBLs.Count(r => r.EL_FROM == e1.EL_TO || r.EL_TO == e1.EL_TO) == 2
                            select new { e1, e2 }).FirstOrDefault();
                if (pair != null)
                {
                    pair.e1.EL_TO = pair.e2.EL_TO;
                    pair.e1.EL_DX += pair.e2.EL_DX;
                    pair.e1.EL_DY += pair.e2.EL_DY;
                    pair.e1.EL_DZ += pair.e2.EL_DZ;
                    pair.e1.EL_BENDAUX = pair.e2.EL_BENDAUX;
                    CII_EL_TBLs.Remove(pair.e2);
                    merged = true;
                }
            }
        }
    }
}

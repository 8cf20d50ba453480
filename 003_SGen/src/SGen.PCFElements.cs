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
        /// Highest coordinate node of the PCF's own points, supports and splits; the nodes above it
        /// are added after them, among them those at flange faces (reducing elbows, lined piping),
        /// onto which TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace moves the restraints of a
        /// flange face.
        /// </summary>
        int Node_CTB_Begin_At = 0;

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

            CII_EL_TBLs.Clear();
            CII_SIFS_TBLs.Clear();
            CII_BEND_TBLs.Clear();
            CII_RIGID_TBLs.Clear();
            REF_REST_TBLs.Clear();

            Status = "Filling Elements (Step-1/4)...";
            worker.ReportProgress(Progress, Status);
            if (worker.CancellationPending) { SGenStatus = SGenStatuses.CANC_DONE; return; }

            int eL_ID = RalleTro.S_GenM.SGenM.TableFill_PCF_COMPONENT_ELEMENTS(SOURCE_TBLs, REF_MATL_TBLs, CII_COOR_TBLs, CII_EL_TBLs, CII_BEND_TBLs, CII_SIFS_TBLs, uNITS_BORE, uNITS_CO_ORDS);
            mAXNODE = Math.Max(mAXNODE, CII_COOR_TBLs.Count == 0 ? 0 : CII_COOR_TBLs.Max(r => r.COOR_NODE));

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
            Node_CTB_Begin_At = CII_COOR_TBLs.Count == 0 ? mAXNODE : Math.Max(mAXNODE, CII_COOR_TBLs.Max(r => r.COOR_NODE));
            ProcessforReducingElbow_PCF(ref eL_ID);
            ProcessforLinedPiping_PCF(ref eL_ID, uNITS_WEIGHT);
        }

        /// <summary>
        /// Puts each bend of the PCF fill back on the element that ends at its bend node (the
        /// tangent intersection), from the elbow half that the segments' reversal of an elbow made
        /// start there; the load check (the bend element followed by the elbow's other half) and
        /// the plot read it on that element.
        /// </summary>
        private void TableUpdate_EL_BENDAUX_AtBendNode()
        {
            foreach (CII_EL_TBL el in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).ToList())
            {
                CII_BEND_TBL bend = CII_BEND_TBLs.FirstOrDefault(r => r.BEND_ID == el.EL_BENDAUX);
                if (bend == null || el.EL_TO == bend.BEND_REF_NODE) continue;
                CII_EL_TBL at = CII_EL_TBLs.FirstOrDefault(r => r.EL_TO == bend.BEND_REF_NODE && r.EL_BENDAUX == 0);
                if (at == null) continue;
                at.EL_BENDAUX = el.EL_BENDAUX;
                el.EL_BENDAUX = 0;
            }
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

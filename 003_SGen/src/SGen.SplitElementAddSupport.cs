/* [CLASS_SGen.cs] - CLASS */
/* Version: 2024.01.02 (补充：Fix Unit bug.). <= 2024.01.01 (补充：WPF_CLASSLIB_S-Gen_Ver3.) <= 2023.12.31 (补充：由旧版本1_SGen转至Ver3项目.) <= 2023.07.19 (补充：建立此文档.) */

using System;
using System.Collections.Generic;
using System.Linq;



using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Documents;

namespace S_Gen {
    public partial class SGen {

        #region CESAR_S_File_Tables
        #endregion //> CESAR_S_File_Tables
        #region Split_El_nAddSupport_ByGap_Step
        /// <summary>
        /// (补充：更新所有数据表中，分割多余阀门有关的信息，并在REF_REST_TBLs末加入新的支架信息.)
        /// </summary>
        public void TableUpdate_to_Split_ElementnAddSupport(CII_EL_TBL eL_TBL, double firstDistance, double otherLengths, bool isAddRest, List<CII_EL_TBL> new_Els) {
            // The from-node's coordinates are the base that every new intermediate node is offset
            // from along the element's direction.
            CII_COOR_TBL d = this.CII_COOR_TBLs.First(r => r.COOR_NODE == eL_TBL.EL_FROM);
            int max_COOR_NODE = this.CII_COOR_TBLs.Max(r => r.COOR_NODE),
                max_EL_ID = this.CII_EL_TBLs.Max(r => r.EL_ID);
            // The result is never above 0: it is the lowest existing component number, or 0 if
            // none exist. Each new piece takes one less, so the numbers it hands out sit below all
            // existing ones.
            int max_REF_COMP_NO = Math.Min(0, this.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count() == 0 ? 0 : this.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value));

            int i = 0;
            List<double> forGap = new List<double>();
            List<int> lst_EL_TO = new List<int>();

            double curLen = eL_TBL.EL_LEN;

            // Smallest piece length worth keeping: 1/25.4 when lengths are in inches, otherwise 1.
            double thisL = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1d / 25.4 : 1d;
            #region Round_Segments_Can_Add_Elbo_ToPipeline
            CII_BEND_TBL bend_fr = this.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eL_TBL.EL_FROM).FirstOrDefault();
            // R·tan(θ/2) is the bend's tangent length measured from its reference node. If a bend
            // at the from-node reaches past firstDistance, the first cut moves out to
            // firstDistance + otherLengths. If the element is too short for that cut, the method
            // returns without changing anything.
            if (bend_fr != null && bend_fr.BEND_R * Math.Tan(0.5d * bend_fr.BEND_DEG * Math.PI / 180d) > firstDistance) {
                if (curLen > firstDistance + otherLengths) {
                    forGap.Add(firstDistance + otherLengths);
                    curLen -= forGap.Last();
                } else {
                    return;
                }
            } else if (firstDistance > thisL) {
                forGap.Add(firstDistance);
                curLen -= forGap.Last();
            }
            #endregion //> Round_Segments_Can_Add_Elbo_ToPipeline
            #region Round_Segments_Can_Add_Elbo_ToPipeline
            CII_BEND_TBL bend_to = this.CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == eL_TBL.EL_TO).FirstOrDefault();
            // Tangent length of any bend at the to-node, so the loop stops cutting before the
            // remainder gets shorter than that bend.
            double tan_ha_to = bend_to != null ? bend_to.BEND_R * Math.Tan(0.5d * bend_to.BEND_DEG * Math.PI / 180d) : 0d;
            // Example with no bends, length 10000, firstDistance 500 and otherLengths 3000: the
            // remainder goes 9500, 6500, 3500, 500, giving the pieces [500, 3000, 3000, 3000]
            // before the last step.
            if (curLen > otherLengths) {
                bool is_True;
                do {
                    forGap.Add(otherLengths);
                    curLen -= forGap.Last();

                    is_True = curLen > otherLengths && curLen > tan_ha_to;
                } while (is_True);
            }
            #endregion //> Round_Segments_Can_Add_Elbo_ToPipeline

            // A leftover longer than thisL becomes the final piece. A shorter one is added to the
            // last piece, so the pieces still add up to EL_LEN.
            if (curLen > thisL) {
                forGap.Add(curLen);
            } else if (forGap.Count > 0) {
                //(补充：cur不足thisL，防止修改的forGap数据有误差而查找CII数组出现异常.)
                forGap[forGap.Count - 1] += curLen;
            }

            if (forGap.Count() == 0) {
                return;
            }

            int traversedSort = eL_TBL.EL_REF_SORT;
            string keyFromTo = string.Format("-{0}-{1}-", eL_TBL.EL_FROM, eL_TBL.EL_TO),
                newFromTo = string.Format("-{0}-", eL_TBL.EL_FROM);

            // Later elements shift by count − 1, which makes room for the new pieces in the sort
            // order at traversedSort onward.
            foreach (CII_EL_TBL eL in this.CII_EL_TBLs.Where(r => r.EL_REF_SORT > traversedSort).ToList()) {
                eL.EL_REF_SORT += forGap.Count() - 1;
            }

            int curFrom = eL_TBL.EL_FROM;

            //(补充：设定新的元素)
            for (i = 0; i < forGap.Count - 1; i++) {
                max_EL_ID++;
                // New node numbers step by 10 above the highest existing node.
                max_COOR_NODE += 10;
                lst_EL_TO.Add(max_COOR_NODE);
                max_REF_COMP_NO--;

                CII_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL newEl = CII_EL_TBLs.Last();
                // The new piece starts as a copy of the original element, then takes its own ID,
                // nodes, length and class.
                CII_EL_TBL.CopyFieldValues(eL_TBL, newEl);
                //
                newEl.EL_ID = max_EL_ID;
                newEl.EL_FROM = curFrom;
                newEl.EL_TO = max_COOR_NODE;

                // Deltas are the piece length times the element's direction components.
                newEl.EL_DX = forGap[i] * eL_TBL.EL_REF_VX;
                newEl.EL_DY = forGap[i] * eL_TBL.EL_REF_VY;
                newEl.EL_DZ = forGap[i] * eL_TBL.EL_REF_VZ;

                newEl.EL_REF_CLASS = "PIPE";
                newEl.EL_REF_COMP_NO = max_REF_COMP_NO;
                newEl.EL_REF_BRAN = 0;
                // Only the first piece, which keeps the original from-node, has its branch flag
                // rechecked. Every other new piece has branch 0.
                if (eL_TBL.EL_REF_BRAN == 1 && newEl.EL_FROM == eL_TBL.EL_FROM) {
                    newEl.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, newEl.EL_FROM, newEl.EL_REF_VX, newEl.EL_REF_VY, newEl.EL_REF_VZ);
                }
                newEl.EL_BENDAUX = 0;
                newEl.EL_REF_SORT = traversedSort;

                new_Els.Add(newEl);
                newFromTo += string.Format("{0}-", newEl.EL_TO);

                traversedSort++;
                curFrom = max_COOR_NODE;

                //(补充：设定新的节点)
                CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = max_COOR_NODE, COOR_FID = d.COOR_FID });
                CII_COOR_TBL newCoor = CII_COOR_TBLs.Last();
                //
                newCoor.COOR_X = d.COOR_X + forGap.Take(i + 1).Sum() * eL_TBL.EL_REF_VX;
                newCoor.COOR_Y = d.COOR_Y + forGap.Take(i + 1).Sum() * eL_TBL.EL_REF_VY;
                newCoor.COOR_Z = d.COOR_Z + forGap.Take(i + 1).Sum() * eL_TBL.EL_REF_VZ;

                newCoor.COOR_REF_PSIZEN = d.COOR_REF_PSIZEN;
            }

            // The original element is reused as the final piece. It keeps its EL_TO, now starts at
            // the last new node, and gets the sort position after the new pieces.
            eL_TBL.EL_FROM = curFrom;
            eL_TBL.EL_DX = forGap.Last() * eL_TBL.EL_REF_VX;
            eL_TBL.EL_DY = forGap.Last() * eL_TBL.EL_REF_VY;
            eL_TBL.EL_DZ = forGap.Last() * eL_TBL.EL_REF_VZ;

            if (eL_TBL.EL_REF_BRAN == 1) {
                // The branch flag is rechecked at the element's to-node, which this element still
                // shares with the rest of the line.
                eL_TBL.EL_REF_BRAN = CII_EL_TBL.CheckIfBranch(CII_EL_TBLs, eL_TBL.EL_TO, eL_TBL.EL_REF_VX, eL_TBL.EL_REF_VY, eL_TBL.EL_REF_VZ);
            }
            eL_TBL.EL_REF_SORT = traversedSort;

            new_Els.Add(eL_TBL);
            newFromTo += string.Format("{0}-", eL_TBL.EL_TO);

            //(补充：找到REF_SEGM_TBLs数据表中的符合的数据，并替换)
            REF_SEGM_TBL segm_TBL_EL_to_updt = REF_SEGM_TBLs.First(r => r.SEGM_ID == eL_TBL.EL_REF_SEGNO);
            // The segment memo's "-from-to-" link is replaced by the full chain "-from-n1-…-to-"
            // so the memo lists every new node.
            segm_TBL_EL_to_updt.SEGM_MEMO = segm_TBL_EL_to_updt.SEGM_MEMO.Replace(keyFromTo, newFromTo);

            if (isAddRest) {
                // The direction is projected onto X and Z, leaving out Y. For an element along Y
                // the vector stays zero and is not normalized.
                Vector3D vz = new Vector3D(eL_TBL.EL_REF_VX, 0.0d, eL_TBL.EL_REF_VZ);
                if (vz.Length > 0d) vz.Normalize();

                // Supports go only on the new intermediate nodes, never on the element's original
                // end nodes.
                foreach (int forAddRest in lst_EL_TO) {
                    REF_REST_TBLs.Add(new REF_REST_TBL());
                    REF_REST_TBL newRest = REF_REST_TBLs.Last();
                    //
                    newRest.REST_NODE = forAddRest;
                    newRest.REST_TAG = "*REST*";
                    newRest.REST_TYPE = 14;
                    newRest.REST_MU = config_SGen.DEFAULT_MU.ToDouble();
                    newRest.REST_REF_FID = eL_TBL.EL_REF_FID;
                    newRest.REST_VHH = new Vector3D(vz.X, vz.Y, vz.Z);
                }
            }
        }
        #endregion //> Split_El_nAddSupport_ByGap_Step
    }
}

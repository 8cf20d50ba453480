/*
 * Joins a straight run across each tee that sits on a SIF node of type code 3, by rewiring pipe or
 * tee rows so they skip that node. Every TEBW and PIPE row is listed in both directions, with
 * NODE2 as the end being matched and the vector negated for the reversed copy. The first pass
 * moves a pipe at least as long as a collinear tee onto the tee's far node. The second pass
 * stretches a tee at least as long as a collinear pipe to the pipe's far node. Both passes write
 * node ids and deltas in place on the shared rows.
 */
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// list and list2 are built with ToList before either pass, so their NODE1 and NODE2 values
        /// are snapshots. The second pass therefore joins on the nodes as they were before the
        /// first pass rewired the pipes.
        /// </summary>
        private void Manuplate_IDF_SGC_PipeExtendedToTEE()
        {
            List<CII_EL_TBL> cii_EL_TBLs = this.CII_EL_TBLs;
            List<CII_SIFS_TBL> cii_SIFS_TBLs = this.CII_SIFS_TBLs;
            List<SOURCE_TBL> source_tbls = this.SOURCE_TBLs;
            // List al nodes de la TEE en el sentido de entrada
            var list = (from r in this.CII_EL_TBLs
                        where r.EL_REF_CLASS == "TEBW"
                        select new { EL_TBL = r, IsReverse = false, NODE1 = r.EL_TO, NODE2 = r.EL_FROM, VX = r.EL_REF_VX, VY = r.EL_REF_VY, VZ = r.EL_REF_VZ, r.EL_REF_PSIZE, r.EL_LEN }).Union(from r in this.CII_EL_TBLs
                                                                                                                                                                                                              where r.EL_REF_CLASS == "TEBW"
                                                                                                                                                                                                              select new { EL_TBL = r, IsReverse = true, NODE1 = r.EL_FROM, NODE2 = r.EL_TO, VX = -r.EL_REF_VX, VY = -r.EL_REF_VY, VZ = -r.EL_REF_VZ, r.EL_REF_PSIZE, r.EL_LEN }).ToList();
            // List de los elementos que no son TEE en sentido de entrada
            var list2 = (from r in this.CII_EL_TBLs
                         where r.EL_REF_CLASS == "PIPE"
                         select new { EL_TBL = r, IsReverse = false, NODE1 = r.EL_TO, NODE2 = r.EL_FROM, VX = r.EL_REF_VX, VY = r.EL_REF_VY, VZ = r.EL_REF_VZ, r.EL_REF_PSIZE, r.EL_LEN }).Union(from r in this.CII_EL_TBLs
                                                                                                                                                                                                               where r.EL_REF_CLASS == "PIPE"
                                                                                                                                                                                                               select new { EL_TBL = r, IsReverse = true, NODE1 = r.EL_FROM, NODE2 = r.EL_TO, VX = -r.EL_REF_VX, VY = -r.EL_REF_VY, VZ = -r.EL_REF_VZ, r.EL_REF_PSIZE, r.EL_LEN }).ToList();

            // The tee and the pipe share the SIF node as NODE2 and have the same EL_REF_PSIZE. A
            // dot product above 0.99 keeps only direction pairs that agree: (0,0,1)·(0,0,1)=1
            // passes, while the negated copy gives -1. With equal EL_LEN, the pipe matches here
            // and the tee also matches in the second pass.
            var list3 =
                from r1 in CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3)
                join r2 in list on r1.SIFS_REF_NODE equals r2.NODE2
                join r3 in list2 on new { r2.NODE2, r2.EL_REF_PSIZE } equals new { r3.NODE2, r3.EL_REF_PSIZE }
                join r4 in CII_COOR_TBLs on r1.SIFS_REF_NODE equals r4.COOR_NODE
                join r5 in CII_COOR_TBLs on r3.NODE1 equals r5.COOR_NODE
                where r2.VX * r3.VX + r2.VY * r3.VY + r2.VZ * r3.VZ > 0.99 && r2.EL_LEN <= r3.EL_LEN
                select new { r3.EL_TBL, r3.IsReverse, FISN = r1.SIFS_REF_NODE, NEW_NODE = r2.NODE1, X1 = r5.COOR_X, Y1 = r5.COOR_Y, Z1 = r5.COOR_Z, X2 = r4.COOR_X, Y2 = r4.COOR_Y, Z2 = r4.COOR_Z };

            // Manipular los from to a partir de la lista list2
            foreach (var r7 in list3.ToList())
            {
                // The pipe's own flag picks the end: reversed means its EL_TO is the SIF node.
                if (r7.IsReverse)
                {
                    // EL_TO moves to the tee's far node, and the delta runs from EL_FROM to the
                    // SIF node: EL_FROM at x=0 and the SIF node at x=2 give EL_DX=2.
                    r7.EL_TBL.EL_TO = r7.NEW_NODE;
                    r7.EL_TBL.EL_DX = r7.X2 - r7.X1;
                    r7.EL_TBL.EL_DY = r7.Y2 - r7.Y1;
                    r7.EL_TBL.EL_DZ = r7.Z2 - r7.Z1;
                }
                else
                {
                    // The delta runs from the SIF node to the unchanged EL_TO, computed as X1 -
                    // X2.
                    r7.EL_TBL.EL_FROM = r7.NEW_NODE;
                    r7.EL_TBL.EL_DX = r7.X1 - r7.X2;
                    r7.EL_TBL.EL_DY = r7.Y1 - r7.Y2;
                    r7.EL_TBL.EL_DZ = r7.Z1 - r7.Z2;
                }
            }

            // The pipe must start at the tee's far node (NODE1), have the same size, and be no
            // longer than the tee. NEW_NODE is the pipe's far node, and X1 holds its coordinates.
            var list4 =
                from r1 in CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3)
                join r2 in list on r1.SIFS_REF_NODE equals r2.NODE2
                join r3 in list2 on new { r2.NODE1, r2.EL_REF_PSIZE } equals new { r3.NODE1, r3.EL_REF_PSIZE }
                join r4 in CII_COOR_TBLs on r1.SIFS_REF_NODE equals r4.COOR_NODE
                join r5 in CII_COOR_TBLs on r3.NODE2 equals r5.COOR_NODE
                where r2.VX * r3.VX + r2.VY * r3.VY + r2.VZ * r3.VZ > 0.99 && r2.EL_LEN >= r3.EL_LEN
                select new { r2.EL_TBL, r2.IsReverse, FISN = r1.SIFS_REF_NODE, NEW_NODE = r3.NODE2, X1 = r5.COOR_X, Y1 = r5.COOR_Y, Z1 = r5.COOR_Z, X2 = r4.COOR_X, Y2 = r4.COOR_Y, Z2 = r4.COOR_Z };

            // // Manipular los from to a partir de la lista list2
            foreach (var r7 in list4.ToList())
            {
                // IsReverse here belongs to the tee. A reversed tee has the SIF node at EL_TO, so
                // its EL_FROM moves to the pipe's far node.
                if (r7.IsReverse)
                {
                    r7.EL_TBL.EL_FROM = r7.NEW_NODE;
                    r7.EL_TBL.EL_DX = r7.X2 - r7.X1;
                    r7.EL_TBL.EL_DY = r7.Y2 - r7.Y1;
                    r7.EL_TBL.EL_DZ = r7.Z2 - r7.Z1;
                }
                else
                {
                    // The tee keeps the SIF node as EL_FROM and ends at the pipe's far node: the
                    // SIF node at (0,0,0) and the pipe's end at (0,0,5) give EL_DZ=5.
                    r7.EL_TBL.EL_TO = r7.NEW_NODE;
                    r7.EL_TBL.EL_DX = r7.X1 - r7.X2;
                    r7.EL_TBL.EL_DY = r7.Y1 - r7.Y2;
                    r7.EL_TBL.EL_DZ = r7.Z1 - r7.Z2;
                }
            }
        }
    }
}

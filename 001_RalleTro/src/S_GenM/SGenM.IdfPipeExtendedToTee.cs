/*
 * Rewrites typecode-3 SIFS nodes where a TEBW element and a PIPE element of the same size run
 * parallel from a shared node. Both element classes are expanded into forward and reversed tuples,
 * so one join key covers either end of an element. The first query moves the pipe's end at the
 * SIFS node onto the TEBW's far node. The second moves the TEBW's far end onto the pipe's far
 * node. Changes are written in place to the CII_EL_TBLs records, including new EL_DX/EL_DY/EL_DZ
 * values.
 */
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.S_GenM {
    public partial class SGenM {

        private void Manuplate_IDF_SGC_PipeExtendedToTEE_M() {
            var _CII_EL_TBLs = this.CII_EL_TBLs;
            var _CII_SIFS_TBLs = this.CII_SIFS_TBLs;
            var _SOURCE_TBLs = this.SOURCE_TBLs;

            // Each TEBW element appears twice. The forward tuple reads NODE1 = EL_TO and NODE2 =
            // EL_FROM with the stored vector. The reversed tuple swaps the nodes and negates the
            // vector. Node numbers are copied into the tuples here, so later edits to the records
            // do not change what the joins match.
            List<(CII_EL_TBL EL_TBL, bool IsReverse, int NODE1, int NODE2, double VX, double VY, double VZ, string EL_REF_PSIZE, double EL_LEN)> list_EL_L1 = _CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEBW").Select(r => (EL_TBL: r, IsReverse: false, NODE1: r.EL_TO, NODE2: r.EL_FROM, VX: r.EL_REF_VX, VY: r.EL_REF_VY, VZ: r.EL_REF_VZ, EL_REF_PSIZE: r.EL_REF_PSIZE, EL_LEN: r.EL_LEN)).Union(
                    _CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "TEBW").Select(r => (EL_TBL: r, IsReverse: true, NODE1: r.EL_FROM, NODE2: r.EL_TO, VX: -r.EL_REF_VX, VY: -r.EL_REF_VY, VZ: -r.EL_REF_VZ, EL_REF_PSIZE: r.EL_REF_PSIZE, EL_LEN: r.EL_LEN))).ToList();

            // PIPE elements get the same two-way expansion, so both lists share one orientation
            // convention.
            List<(CII_EL_TBL EL_TBL, bool IsReverse, int NODE1, int NODE2, double VX, double VY, double VZ, string EL_REF_PSIZE, double EL_LEN)> list_EL_L2 = _CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE").Select(r => (EL_TBL: r, IsReverse: false, NODE1: r.EL_TO, NODE2: r.EL_FROM, VX: r.EL_REF_VX, VY: r.EL_REF_VY, VZ: r.EL_REF_VZ, EL_REF_PSIZE: r.EL_REF_PSIZE, EL_LEN: r.EL_LEN)).Union(
                     _CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE").Select(r => (EL_TBL: r, IsReverse: true, NODE1: r.EL_FROM, NODE2: r.EL_TO, VX: -r.EL_REF_VX, VY: -r.EL_REF_VY, VZ: -r.EL_REF_VZ, EL_REF_PSIZE: r.EL_REF_PSIZE, EL_LEN: r.EL_LEN))).ToList();


            // Matches a TEBW and a same-size PIPE that both have NODE2 at the SIFS node and a
            // vector dot product above 0.99, with the TEBW no longer than the pipe. r5 holds the
            // coordinates of the pipe's other end.
            var query3_1 = (from r1 in _CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3)
                            join r2 in list_EL_L1 on r1.SIFS_REF_NODE equals r2.NODE2
                            join r3 in list_EL_L2 on new { r2.NODE2, r2.EL_REF_PSIZE } equals new { r3.NODE2, r3.EL_REF_PSIZE }
                            join r4 in CII_COOR_TBLs on r1.SIFS_REF_NODE equals r4.COOR_NODE
                            join r5 in CII_COOR_TBLs on r3.NODE1 equals r5.COOR_NODE
                            where (r2.VX * r3.VX + r2.VY * r3.VY + r2.VZ * r3.VZ) > 0.99
                                && r2.EL_LEN <= r3.EL_LEN
                            select (r3.EL_TBL, r3.IsReverse, SIFS_NODE: r1.SIFS_REF_NODE, NEW_NODE: r2.NODE1, X1: r5.COOR_X, Y1: r5.COOR_Y, Z1: r5.COOR_Z, X2: r4.COOR_X, Y2: r4.COOR_Y, Z2: r4.COOR_Z)).ToList();
            // Example: TEBW 10→20 and pipe 10→40 at SIFS node 10 give forward tuples with NODE2 =
            // 10. The pipe's EL_FROM becomes 20 and EL_DX = X(40) − X(10).
            foreach (var r in query3_1) {
                // In a reversed tuple NODE2 was EL_TO, so that end is replaced and the delta is
                // flipped to keep the FROM-to-TO sign.
                if (r.IsReverse) {
                    r.EL_TBL.EL_TO = r.NEW_NODE;
                    r.EL_TBL.EL_DX = r.X2 - r.X1;
                    r.EL_TBL.EL_DY = r.Y2 - r.Y1;
                    r.EL_TBL.EL_DZ = r.Z2 - r.Z1;
                }
                else {
                    r.EL_TBL.EL_FROM = r.NEW_NODE;
                    r.EL_TBL.EL_DX = r.X1 - r.X2;
                    r.EL_TBL.EL_DY = r.Y1 - r.Y2;
                    r.EL_TBL.EL_DZ = r.Z1 - r.Z2;
                }
            }


            // Here the pipe shares the TEBW's far node NODE1 and must be no longer than the TEBW.
            // The TEBW record is the one edited, and its far end becomes the pipe's NODE2.
            var query3_2 = (from r1 in _CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3)
                            join r2 in list_EL_L1 on r1.SIFS_REF_NODE equals r2.NODE2
                            join r3 in list_EL_L2 on new { r2.NODE1, r2.EL_REF_PSIZE } equals new { r3.NODE1, r3.EL_REF_PSIZE }
                            join r4 in CII_COOR_TBLs on r1.SIFS_REF_NODE equals r4.COOR_NODE
                            join r5 in CII_COOR_TBLs on r3.NODE2 equals r5.COOR_NODE
                            where (r2.VX * r3.VX + r2.VY * r3.VY + r2.VZ * r3.VZ) > 0.99
                                && r2.EL_LEN >= r3.EL_LEN
                            select (r2.EL_TBL, r2.IsReverse, SIFS_NODE: r1.SIFS_REF_NODE, NEW_NODE: r3.NODE2, X1: r5.COOR_X, Y1: r5.COOR_Y, Z1: r5.COOR_Z, X2: r4.COOR_X, Y2: r4.COOR_Y, Z2: r4.COOR_Z)).ToList();
            // Example: TEBW 10→20 and pipe 15→20 share node 20, so the TEBW's EL_TO becomes 15 and
            // EL_DX = X(15) − X(10). EL_LEN is not changed in either loop.
            foreach (var r in query3_2) {
                if (r.IsReverse) {
                    r.EL_TBL.EL_FROM = r.NEW_NODE;
                    r.EL_TBL.EL_DX = r.X2 - r.X1;
                    r.EL_TBL.EL_DY = r.Y2 - r.Y1;
                    r.EL_TBL.EL_DZ = r.Z2 - r.Z1;
                }
                else {
                    r.EL_TBL.EL_TO = r.NEW_NODE;
                    r.EL_TBL.EL_DX = r.X1 - r.X2;
                    r.EL_TBL.EL_DY = r.Y1 - r.Y2;
                    r.EL_TBL.EL_DZ = r.Z1 - r.Z2;
                }
            }
        }

    }
}

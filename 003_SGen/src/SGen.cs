/*
 * Builds the PCF working tables from the CII tables. Element rows are filtered, while coordinate,
 * bend and rigid rows are copied whole. Restraint connecting nodes are renamed to their restraint
 * nodes. For piping-only output, some weightless rigid elements are added back as plain elements.
 * CopyPCFTables drives this and clears each PCF list first, so calling it again rebuilds rather
 * than appends; the connector step filters against the already filled PCF element list.
 */
using S_Gen.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using RalleTro.Tools;
namespace S_Gen
{
    public partial class SGen
    {
        public Config_SGen config_SGen;
        public string[] Pipe_Props;
        public string[] Line_Conds;
        public DateTime runStartTime;
        private OleDbConnection connDB_PrjSpecDB;
        private OleDbConnection connDB_User;
        public List<FLOW_3D> FLOW_3Ds;
        private List<int> bendNodes;
        public int[] BackUp_GR_Selected;
         
        public void CopyPCFTables(bool isPipingOnly)
        {

            PCF_EL_TBLs.Clear();
            foreach (var r1 in CII_EL_TBLs)
            {
                var isValid = true;

                // Elements with size reference "-1" and elements on a zero-weight rigid are left
                // out here; the latter may return later as dummy connectors.
                if (r1.EL_REF_PSIZE == "-1") { isValid = false; }
                else if (r1.EL_RBAUX != 0)
                {
                    var r2 = CII_RIGID_TBLs.Where(r => r.RIGI_ID == r1.EL_RBAUX).FirstOrDefault();
                    if (r2 != null && r2.RIGI_WGT == 0) { isValid = false; }
                }

                if (isValid)
                {
                    PCF_EL_TBLs.Add(new CII_EL_TBL());
                    var r3 = PCF_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(r1, r3);
                    // The sort key starts out equal to the element ID.
                    r3.EL_REF_SORT = r3.EL_ID;
                }
            }

            PCF_COOR_TBLs.Clear();
            foreach (var r1 in CII_COOR_TBLs)
            {
                PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                var r2 = PCF_COOR_TBLs.Last();
                CII_COOR_TBL.CopyFieldValues(r1, r2);
            }

            PCF_BEND_TBLs.Clear();
            foreach (var r1 in CII_BEND_TBLs)
            {
                PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                var r2 = PCF_BEND_TBLs.Last();
                CII_BEND_TBL.CopyFieldValues(r1, r2);
            }

            PCF_RIGID_TBLs.Clear();
            foreach (var r1 in CII_RIGID_TBLs)
            {
                PCF_RIGID_TBLs.Add(new CII_RIGID_TBL());
                var r2 = PCF_RIGID_TBLs.Last();
                CII_RIGID_TBL.CopyFieldValues(r1, r2);
            }

            // Example: a restraint on node 30 with connecting node 9030 turns element 9030→40 into
            // 30→40. If both ends equal the connecting node, only EL_FROM is changed.
            foreach (var r1 in CII_REST_TBLs.Where(r => r.REST_CNODE > 0))
            {
                var ls = PCF_EL_TBLs.Where(r => r.EL_FROM == r1.REST_CNODE || r.EL_TO == r1.REST_CNODE);
                foreach (var l in ls)
                {
                    if (l.EL_FROM == r1.REST_CNODE) { l.EL_FROM = r1.REST_NODE; }
                    else { l.EL_TO = r1.REST_NODE; }
                }
            }

            if (isPipingOnly)
            {
                IncludeDummyConnectRigidElements(PCF_EL_TBLs, PCF_RIGID_TBLs);
            }

        }

        public void IncludeDummyConnectRigidElements(List<CII_EL_TBL> pCF_EL_TBLs, List<CII_RIGID_TBL> pCF_RIGID_TBLs)
        {
            // A candidate is kept only if its end node is the start node of some element already
            // in the PCF_EL_TBLs field.
            var connectors = GetDummyConnectRigidElements().Where(r => PCF_EL_TBLs.Select(x => x.EL_FROM).Contains(r.EL_TO)).ToList();
            foreach (var r in connectors)
            {
                var el = new CII_EL_TBL();
                CII_EL_TBL.CopyFieldValues(r, el);
                // The rigid row is dropped and EL_RBAUX is zeroed, so the copy becomes a plain
                // element rather than a rigid.
                pCF_RIGID_TBLs.RemoveAll(r1 => r1.RIGI_ID == r.EL_RBAUX);
                el.EL_RBAUX = 0;
                pCF_EL_TBLs.Add(el);
            }
        }

        private List<CII_EL_TBL> GetDummyConnectRigidElements()
        {
            var list = new List<CII_EL_TBL>();

            var weightlessRigids = CII_EL_TBLs.Join(CII_RIGID_TBLs.Where(r=> r.RIGI_WGT == 0), r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r1);

            foreach (var r1 in weightlessRigids)
            {
                // Other non-rigid elements touching this rigid's start node; two or more means the
                // start is a branch point.
                var lts1 = CII_EL_TBLs.Where(r=> r.EL_ID != r1.EL_ID && r.EL_RBAUX == 0 && (r.EL_TO == r1.EL_FROM || r.EL_FROM == r1.EL_FROM));

                if(lts1.Count() >= 2)
                {

                    var lts2 = CII_EL_TBLs.Where(r => r.EL_ID != r1.EL_ID && r.EL_RBAUX == 0 && r.EL_FROM == r1.EL_TO);

                    // The end node must start exactly one non-rigid element, so the rigid leads
                    // into a single run.
                    if (lts2.Count() == 1)
                    {
                        list.Add(r1);
                    }
                }
            }

            // Weightless rigid elements that start at a bend node.
            var weightlessBendRigids = BendNodes.Join(CII_EL_TBLs, r1 => r1, r2 => r2.EL_FROM, (r1, r2) => new { r1, r2 }).Join(CII_RIGID_TBLs.Where(r=> r.RIGI_WGT == 0), a => a.r2.EL_RBAUX, r3 => r3.RIGI_ID, (a, r3) => a.r2);

            foreach (var r2 in weightlessBendRigids)
            {

                var lts1 = CII_EL_TBLs.Where(r => r.EL_ID != r2.EL_ID && r.EL_RBAUX == 0 && r.EL_FROM == r2.EL_TO);

                // The contains check stops an element already picked by the branch rule from being
                // added twice.
                if (lts1.Count() == 1 && !list.Contains(r2))
                {
                    list.Add(r2);
                }
            }

            return list;
        }
    }
}

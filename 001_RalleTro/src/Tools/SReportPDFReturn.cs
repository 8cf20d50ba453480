/*
 * Builds a new SReport that holds only the rows of this report tied to one file ID, then builds
 * the PCF tables and boxes on that copy. Elements whose EL_REF_FID equals the file ID give the
 * starting element IDs and the nodes at both their ends. Bends, restraints and restraint-only
 * elements marked -1 widen that node set. The final node set then selects coordinates, connection
 * nodes and hangers. Element and coordinate rows are copied with CopyFieldValues, while the other
 * tables' rows are added without it.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;

using RalleTro.S_GenM;

#endregion

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public SReport ReturnSReportforsPDF(int FILE_ID, SGenM sGenM, List<int> NODES_Continued_All, List<int> CNODES_Continued_All) {

            SReport s = new SReport(northDir);
            List<int> NODES_Continued = new List<int>();
            // The helper fills NODES_Continued for this file through ref; below it is used only to
            // select extra bend rows.
            Return_Nodes_Continued_For_A_File(NODES_Continued_All, CNODES_Continued_All, FILE_ID, sGenM, ref NODES_Continued);
            List<int> EL_IDs = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == FILE_ID)
                .Select(r => r.EL_ID)
                .ToList();
            // Takes the from and to nodes of the file's elements, so elements 10→20 and 20→30 give
            // nodes 10, 20 and 30.
            List<int> NODES = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == FILE_ID)
                .Select(r => r.EL_FROM)
                .Union(CII_EL_TBLs
                    .Where(r => r.EL_REF_FID == FILE_ID)
                    .Select(r => r.EL_TO))
                .Distinct()
                .ToList();

            // Nothing filters this list, so each file element adds its EL_RBAUX value even when it
            // is zero; it is matched against RIGI_ID further down.
            List<int> RBAUXs = CII_EL_TBLs
                                    .Where(r => r.EL_REF_FID == FILE_ID)
                                    .Select(r => r.EL_RBAUX)
                                    .ToList();

            List<int> BEND_IDs = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == FILE_ID && r.EL_BENDAUX > 0)
                .Select(r => r.EL_BENDAUX)
                .ToList();

            // Holds the end nodes of the file's bent elements; these pull in the next element from
            // other files and its start coordinates.
            List<int> NODEsforBends = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == FILE_ID && r.EL_BENDAUX > 0)
                .Select(r => r.EL_TO)
                .ToList();

            // A bend whose reference node is in the set adds each of its intermediate nodes that
            // is above zero; duplicates are removed after the restraint nodes are added.
            foreach (CII_BEND_TBL BENDr in CII_BEND_TBLs.Where(r => NODES.Contains(r.BEND_REF_NODE)))
            {
                if (BENDr.BEND_NODE1 > 0) NODES.Add(BENDr.BEND_NODE1);
                if (BENDr.BEND_NODE2 > 0) NODES.Add(BENDr.BEND_NODE2);
                if (BENDr.BEND_NODE3 > 0) NODES.Add(BENDr.BEND_NODE3);
            }

            // Links elements to restraints through EL_RESAUX = REST_ID and keeps each restraint's
            // node.
            List<int> NODES_REST = CII_EL_TBLs.Where(r => r.EL_REF_FID == FILE_ID)
                                    .Join(CII_REST_TBLs,
                                    r1 => r1.EL_RESAUX,
                                    r2 => r2.REST_ID,
                                    (r1, r2) => r2.REST_NODE)
                                    .Distinct()
                                    .ToList();

            NODES.AddRange(NODES_REST.Distinct().ToList());
            NODES = NODES.Distinct().ToList();

            // Elements marked -1 whose restraint sits on a selected node are pulled in, with their
            // IDs, end nodes and restraint node. The query is deferred and runs again at each use
            // below.
            var rs3_a = CII_EL_TBLs
                .Where(r => r.EL_REF_FID == -1)
                .Join(CII_REST_TBLs
                .Where(r => NODES.Contains(r.REST_NODE)),
                r1 => r1.EL_RESAUX,
                r2 => r2.REST_ID,
                (r1, r2) => new { EL_ID = r1.EL_ID, EL_FROM = r1.EL_FROM, EL_TO = r1.EL_TO, REST_NODE = r2.REST_NODE }
                );

            if (rs3_a.Count() > 0)
            {
                EL_IDs.AddRange(rs3_a.Select(r => r.EL_ID).Distinct().ToList());
                NODES_REST.AddRange(rs3_a.Select(r => r.REST_NODE).Distinct().ToList());
                NODES.AddRange(rs3_a.Select(r => r.EL_FROM).Distinct().ToList());
                NODES.AddRange(rs3_a.Select(r => r.EL_TO).Distinct().ToList());
                NODES = NODES.Distinct().ToList();
            }

            List<int> NODES_HANGER = L_HANGERS_TBLs.Where(r => NODES.Contains(r.NODE))
                                    .Select(r => r.NODE)
                                    .ToList();

            // Collects the end nodes of elements that belong to other real files, which excludes
            // the -1 rows; hangers on those nodes are left out of this report.
            var rs1_2 = CII_EL_TBLs
                            .Where(r => r.EL_REF_FID != -1 && r.EL_REF_FID != FILE_ID)
                            .Select(r => r.EL_TO);

            if (rs1_2.Count() > 0)
            {
                NODES_HANGER.RemoveAll(r => rs1_2.ToList().Contains(r));
            }

            var els = CII_EL_TBLs.Where(r => EL_IDs.Contains(r.EL_ID)).OrderBy(r => r.EL_ID);
            CII_EL_TBL sel;
            foreach (CII_EL_TBL el in els)
            {
                sel = new CII_EL_TBL();
                CII_EL_TBL.CopyFieldValues(el, sel);
                s.CII_EL_TBLs.Add(sel);
            }

            // Elements from other files that start at a bent element's end node are copied and
            // relabelled with FILE_ID. They are not added to EL_IDs, so their SIFS and reducer
            // rows are not selected.
            var els_2 = CII_EL_TBLs.Where(r => NODEsforBends.Contains(r.EL_FROM) && r.EL_REF_FID != FILE_ID).OrderBy(r => r.EL_ID);
            CII_EL_TBL sel_2;
            foreach (CII_EL_TBL el in els_2)
            {
                sel_2 = new CII_EL_TBL();
                CII_EL_TBL.CopyFieldValues(el, sel_2);

                sel_2.EL_REF_FID = FILE_ID;
                s.CII_EL_TBLs.Add(sel_2);
            }

            NODES.AddRange(els.Select(r => r.EL_TO));
            NODES = NODES.Distinct().ToList();
            CII_COOR_TBL sc;
            // Every copied coordinate row is relabelled with FILE_ID, whatever file it came from.
            foreach (CII_COOR_TBL cr in CII_COOR_TBLs.Where(r => NODES.Contains(r.COOR_NODE) || NODEsforBends.Contains(r.COOR_NODE)))
            {
                sc = new CII_COOR_TBL();
                CII_COOR_TBL.CopyFieldValues(cr, sc);
                sc.COOR_FID = FILE_ID;
                s.CII_COOR_TBLs.Add(sc);
            }

            // Bends are picked either by the file elements' EL_BENDAUX IDs or by a continued node
            // of this file.
            s.CII_BEND_TBLs.AddRange(CII_BEND_TBLs.Where(r => BEND_IDs.Contains(r.BEND_ID) || NODES_Continued.Contains(r.BEND_REF_NODE)).Distinct().ToList());
            s.CII_REST_TBLs.AddRange(CII_REST_TBLs.Where(r => NODES_REST.Contains(r.REST_NODE)));
            s.CII_RIGID_TBLs.AddRange(CII_RIGID_TBLs.Where(r => RBAUXs.Contains(r.RIGI_ID)));
            s.CNODE_TBLs.AddRange(CNODE_TBLs.Where(r => NODES.Contains(r.NODE) || NODES.Contains(r.CNODE)));
            s.L_HANGERS_TBLs.AddRange(L_HANGERS_TBLs.Where(r => NODES_HANGER.Contains(r.NODE)));

            // Only elements in EL_IDs contribute, and a zero EL_INTERSAUX or EL_REDAUX counts as
            // none.
            List<int> EL_INTERSAUXs = CII_EL_TBLs
                                        .Where(r => EL_IDs.Contains(r.EL_ID) && r.EL_INTERSAUX != 0)
                                        .Select(r => r.EL_INTERSAUX)
                                        .ToList();
            s.CII_SIFS_TBLs.AddRange(CII_SIFS_TBLs.Where(r => EL_INTERSAUXs.Contains(r.SIFS_ID)));

            List<int> EL_REDUAUXs = CII_EL_TBLs
                                        .Where(r => EL_IDs.Contains(r.EL_ID) && r.EL_REDAUX != 0)
                                        .Select(r => r.EL_REDAUX)
                                        .ToList();
            s.CII_REDU_TBLs.AddRange(CII_REDU_TBLs.Where(r => EL_REDUAUXs.Contains(r.REDU_ID)));

            // Runs only after every table of s has been filled.
            s.CreatePCFTables(true, false);
            s.CreateVBoxes();

            return s;
        }
    }
}

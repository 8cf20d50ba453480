/*
 * Builds a new SReport holding only the rows tied to one file id, drawn from this report's tables.
 * It starts from the elements whose EL_REF_FID matches, gathers their end, bend and restraint
 * nodes, then widens the set with elements filed under -1 whose restraint sits on one of those
 * nodes, and with elements of other files that start at a bend end node. Elements and coordinates
 * are copied with CopyFieldValues; bends, restraints, rigids, CNODE, hanger, SIFS and reducer rows
 * are picked by id or node and added as they are. CreatePCFTables and CreateVBoxes run on the new
 * report only after every table is filled.
 */
using RalleTro.S_GenM;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using Hyperlink = DocumentFormat.OpenXml.Wordprocessing.Hyperlink;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
namespace RalleTro.Tools
{
    public partial class SReport
    { 
        public SReport ReturnSReportforsPDF(int fILE_ID, SGenM sGenM, List<int> nODES_Continued_All, List<int> cNODES_Continued_All)
        {
            SReport sReport = new SReport(northDir);
            List<int> nODES_Continued = new List<int>();
            // Fills nODES_Continued through the ref argument; it is used only to choose bends by
            // BEND_REF_NODE.
            Return_Nodes_Continued_For_A_File(nODES_Continued_All, cNODES_Continued_All, fILE_ID, sGenM, ref nODES_Continued);
            List<int> eL_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_ID).ToList();
            
            // Union already removes duplicates, so a node shared by two elements of the file
            // appears once.
            List<int> nODES = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_TO)).Distinct().ToList();
            List<int> rBAUXs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_RBAUX).ToList();
            List<int> bEND_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_BENDAUX).ToList();
            // EL_TO of each element carrying a bend, taken as the bend end node; it later selects
            // the next element from another file and its coordinates.
            List<int> nODEsforBends = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();

            // Only positive bend node values are added, so that their coordinates are copied with
            // the rest.
            foreach (var item in CII_BEND_TBLs.Where(r => nODES.Contains(r.BEND_REF_NODE)))
            {
                if(item.BEND_NODE1 > 0) nODES.Add(item.BEND_NODE1);
                if (item.BEND_NODE2 > 0) nODES.Add(item.BEND_NODE2);
                if (item.BEND_NODE3 > 0) nODES.Add(item.BEND_NODE3);
            }


            // Inner join: an element whose EL_RESAUX matches no REST_ID contributes no restraint
            // node.
            List<int> nODES_REST = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID)
                                                                           .Join(CII_REST_TBLs,
                                                                           r1 => r1.EL_RESAUX,
                                                                           r2 => r2.REST_ID,
                                                                           (r1, r2) => new { r2.REST_NODE })
                                                                           .Select(r => r.REST_NODE).Distinct().ToList();
            nODES.AddRange((from r in nODES_REST.Distinct() select r).ToList());
            nODES.Distinct();
            // For example, an element filed under -1 whose restraint is on node 30, with node 30
            // already in nODES, brings in its EL_ID, node 30 and both of its end nodes.
            var rs1 = CII_EL_TBLs.Where(r => r.EL_REF_FID == -1)
                                                .Join(CII_REST_TBLs.Where(r => nODES.Contains(r.REST_NODE)),  
                                                r1 => r1.EL_RESAUX,
                                                r2 => r2.REST_ID,
                                                (r1, r2) => new { r1.EL_ID, r1.EL_FROM, r1.EL_TO, r2.REST_NODE });
           
            if (rs1.Count() > 0)
            {

                eL_IDs.AddRange((from r in rs1 select r.EL_ID).Distinct().ToList());
                nODES_REST.AddRange((from r in rs1 select r.REST_NODE).Distinct().ToList());
                nODES.AddRange((from r in rs1 select r.EL_FROM).Distinct().ToList());
                nODES.AddRange((from r in rs1 select r.EL_TO).Distinct().ToList());
                nODES.Distinct();
            }

            List<int> nODES_HANGER = L_HANGERS_TBLs.Where(r => nODES.Contains(r.NODE)).Select(r => r.NODE).ToList();

            // End nodes of elements belonging to any other real file, excluding -1 and this file.
            var rs1_2 = CII_EL_TBLs.Where(r => r.EL_REF_FID != -1 && r.EL_REF_FID != fILE_ID).Select(s => s.EL_TO);
            
            if (rs1_2.Count() > 0)
            {
                // For example, if node 50 is the EL_TO of an element in another file, a hanger on
                // node 50 is excluded from this report even though node 50 is in nODES.
                nODES_HANGER.RemoveAll(r =>(rs1_2.ToList()).Contains(r));
            }
            


            var rs = (from r in CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)) orderby  r.EL_ID ascending  select r);
            CII_EL_TBL cii_el_tbl;
            foreach (var item in rs)
            {
                cii_el_tbl = new CII_EL_TBL();
                CII_EL_TBL.CopyFieldValues(item, cii_el_tbl);
                sReport.CII_EL_TBLs.Add(cii_el_tbl);
            }

            // Any element outside this file, including those under -1, whose EL_FROM is a bend end
            // node; its copy is re-tagged with fILE_ID so it is reported under this file.
            var rsfor_bends = (from r in CII_EL_TBLs.Where(r => nODEsforBends.Contains(r.EL_FROM) && (r.EL_REF_FID != fILE_ID)) orderby r.EL_ID ascending select r);
            foreach (var item in rsfor_bends)
            {
                cii_el_tbl = new CII_EL_TBL();
                CII_EL_TBL.CopyFieldValues(item, cii_el_tbl);
                cii_el_tbl.EL_REF_FID = fILE_ID;

                sReport.CII_EL_TBLs.Add(cii_el_tbl);
            }

            nODES.AddRange((from r in rs select r.EL_TO).ToList());
            nODES = nODES.Distinct().ToList();
            // Every copied coordinate is re-tagged with fILE_ID, including those of nodes pulled
            // in from other files.
            foreach (var item in CII_COOR_TBLs.Where(r => nODES.Contains(r.COOR_NODE) || nODEsforBends.Contains(r.COOR_NODE)))
            {
                var currentcoor = new CII_COOR_TBL();
                CII_COOR_TBL.CopyFieldValues(item, currentcoor);
                currentcoor.COOR_FID = fILE_ID;
                sReport.CII_COOR_TBLs.Add(currentcoor);
            }
            // Distinct drops a bend matched both by its id and by a continued node.
            sReport.CII_BEND_TBLs.AddRange((from r in CII_BEND_TBLs.Where(r => bEND_IDs.Contains(r.BEND_ID) || nODES_Continued.Contains(r.BEND_REF_NODE)) select r).Distinct().ToList());
            sReport.CII_REST_TBLs.AddRange((from r in CII_REST_TBLs.Where(r => nODES_REST.Contains(r.REST_NODE)) select r).ToList());
            sReport.CII_RIGID_TBLs.AddRange((from r in CII_RIGID_TBLs.Where(r => rBAUXs.Contains(r.RIGI_ID)) select r).ToList());
            sReport.CNODE_TBLs.AddRange((from r in CNODE_TBLs.Where(r => nODES.Contains(r.NODE) || nODES.Contains(r.CNODE)) select r).ToList());
            sReport.L_HANGERS_TBLs.AddRange((from r in L_HANGERS_TBLs.Where(r => nODES_HANGER.Contains(r.NODE)) select r).ToList());

            // A zero EL_INTERSAUX means no SIFS link, so those elements are skipped; reducers
            // below follow the same rule.
            List<int> eL_INTERSAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_INTERSAUX != 0).Select(r => r.EL_INTERSAUX).ToList();
            sReport.CII_SIFS_TBLs.AddRange((from r in CII_SIFS_TBLs.Where(r => eL_INTERSAUXs.Contains(r.SIFS_ID)) select r).ToList());

            List<int> eL_REDUAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_REDAUX != 0).Select(r => r.EL_REDAUX).ToList();
            sReport.CII_REDU_TBLs.AddRange((from r in CII_REDU_TBLs.Where(r => eL_REDUAUXs.Contains(r.REDU_ID)) select r).ToList());
            // Runs only after all tables above are filled, since it works on the new report's own
            // lists.
            sReport.CreatePCFTables(true, false);
            sReport.CreateVBoxes();
            return sReport;
        }
    }
}

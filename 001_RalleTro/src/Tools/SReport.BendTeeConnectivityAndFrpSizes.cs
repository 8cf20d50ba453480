/*
 * Builds the element and coordinate tables that go with the selected FIDs and sets FRP pipe sizes,
 * both as parts of the SReport class. AddElementsnCooridnatesForBendsandTEEsConnectivity reads
 * CII_EL_TBLs and CII_COOR_TBLs. It copies neighbouring elements outside the selection, those
 * after bends and at junction nodes, into PCF_EL_TBLs, and adds missing node coordinates to the
 * coordinate list passed in. ProcessforFRPODforHWENC edits CII_EL_TBLs and CII_COOR_TBLs in place.
 * It fills default liner thicknesses, then resolves a size for each spec/OD/wall/liner group
 * through LIB_FRP.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using SkiaSharp;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        private void AddElementsnCooridnatesForBendsandTEEsConnectivity(List<CII_EL_TBL> pCF_EL_TBLs, List<CII_COOR_TBL> pCF_COOR_TBLs, List<int> fIDs)
        {
            // Pairs each selected element that has a bend (EL_BENDAUX > 0) with the element whose
            // EL_ID is one higher. That element must lie outside the selection and start at the
            // bend's end node, so the bend's outgoing run is kept.
            var results = from r1 in CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID) && r.EL_BENDAUX > 0)
                          join r2 in CII_EL_TBLs.Where(r => !fIDs.Contains(r.EL_REF_FID)) on r1.EL_ID+1 equals r2.EL_ID
                          where r1.EL_TO == r2.EL_FROM
                          select new { r1.EL_ID, r1.EL_REF_PIPESPEC, r1.EL_REF_LINENO, r1.EL_REF_AREA, r1.EL_REF_FID, r2 };

            foreach (var res in results)
            {
                PCF_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL tEL = PCF_EL_TBLs.Last();
                // The copy keeps the neighbour's geometry, but its reference fields are
                // overwritten below with the selected bend's FID, area, line number and pipe spec.
                CII_EL_TBL.CopyFieldValues(res.r2, tEL);
                tEL.EL_REF_SORT = tEL.EL_ID;
                tEL.EL_REF_FID = res.EL_REF_FID;
                tEL.EL_REF_AREA = res.EL_REF_AREA;
                tEL.EL_REF_LINENO = res.EL_REF_LINENO;
                tEL.EL_REF_PIPESPEC = res.EL_REF_PIPESPEC;
                // Bend rows linked to the copied neighbour are removed and the link cleared, so
                // the copy is written as a plain element.
                if (tEL.EL_BENDAUX != 0)
                {
                    PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                    tEL.EL_BENDAUX = 0;
                }
                tEL.EL_REF_AVAIL = false;
            }
            // Lists the from and to nodes of every selected element, so a node shared by two
            // selected elements appears at least twice, e.g. 10, 20, 20, 30 gives 20.
            var nodes = CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_FROM).ToList();
            nodes.AddRange(CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_TO).ToList());

            // Keeps only repeated nodes that are also in JunctionNodes.
            var potentialJunctionNodes = nodes.Where(r => JunctionNodes.Contains(r)).GroupBy(r => r).Where(gr => gr.Count() > 1).Select(r => r.Key).Distinct().ToList();

            foreach (var r2 in potentialJunctionNodes)
            {
                // Non-selected elements touching the junction with EL_RBAUX of 0 are the branches
                // to copy.
                var otherVertices = CII_EL_TBLs.Where(r => !fIDs.Contains(r.EL_REF_FID) && (r.EL_FROM == r2 || r.EL_TO == r2) && r.EL_RBAUX == 0);
                // Branch copies take area, line number and spec from the element with the largest
                // OD at that node in the passed list. If no element there touches the node,
                // nothing is copied.
                var refElement    = pCF_EL_TBLs.Where(r => r.EL_FROM == r2 || r.EL_TO == r2).OrderByDescending(r => r.EL_OD).FirstOrDefault();
                if (refElement != null)
                    foreach (var r1 in otherVertices)
                    {
                        PCF_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL tEL = PCF_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r1, tEL);
                        tEL.EL_REF_SORT = tEL.EL_ID;

                        tEL.EL_REF_AREA     = refElement.EL_REF_AREA;
                        tEL.EL_REF_LINENO   = refElement.EL_REF_LINENO;
                        tEL.EL_REF_PIPESPEC = refElement.EL_REF_PIPESPEC;

                        if (tEL.EL_BENDAUX != 0)
                        {
                            PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                            tEL.EL_BENDAUX = 0;
                        }
                        tEL.EL_REF_AVAIL = false;
                    }

            }

            // Finds end nodes of the passed elements that have no row yet in the passed coordinate
            // list, and adds their rows from CII_COOR_TBLs.
            var uNODEs = pCF_EL_TBLs.Select(r => r.EL_FROM).Union(pCF_EL_TBLs.Select(r => r.EL_TO)).ToList();
            uNODEs = uNODEs.Where(r => pCF_COOR_TBLs.Where(x => x.COOR_NODE == r).Count() == 0).ToList();

            if (uNODEs.Count() > 0)
            {
                var getCOORs = CII_COOR_TBLs.Where(r => uNODEs.Contains(r.COOR_NODE));
                if (getCOORs.Count() > 0) pCF_COOR_TBLs.AddRange(getCOORs);
            }
        }

        public void ProcessforFRPODforHWENC()
        {
            // Only material code 20 elements whose size is still "-1" are handled. The method
            // returns at once when there are none.
            var results2 = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
            if (results2.Count() == 0) return;
            var results = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_LINERTHK == 0.0);

            foreach (var r in results)
            {
                // Only zero liner thicknesses get a default. Specs not listed here keep 0.
                if (r.EL_REF_PIPESPEC == "K1") r.EL_LINERTHK        = 1.0;
                else if (r.EL_REF_PIPESPEC == "C1L" || r.EL_REF_PIPESPEC == "C2L") r.EL_LINERTHK = 2.5;
                else if (r.EL_REF_PIPESPEC == "C1H" || r.EL_REF_PIPESPEC == "C2H" || r.EL_REF_PIPESPEC == "C3H") r.EL_LINERTHK = 6.4;
            }
            // results2 is a deferred query, so the grouping sees the liner defaults just set.
            var r1s = results2.GroupBy(r => new { r.EL_REF_PIPESPEC, r.EL_OD, r.EL_THK, r.EL_LINERTHK }).Select(gr => new { LINE_CLASS = gr.Key.EL_REF_PIPESPEC, OD = gr.Key.EL_OD, PTHK = gr.Key.EL_THK, LINERTHK = gr.Key.EL_LINERTHK }).OrderBy(gr => gr.OD);
            foreach (var r1 in r1s)
            {
                var lineClass = r1.LINE_CLASS;
                var nPS = ""; var pSize = "-1";
                double frpID = 0.0;
                // Inner bore, e.g. OD 100, wall 5, liner 2.5 gives 100 - 10 - 5 = 85.
                var wallt = r1.OD - 2 * r1.PTHK - 2 * r1.LINERTHK;
                LIB_FRP.ReturnNPSnPSizeforFRPID(lineClass, wallt, ref nPS, ref pSize, ref frpID);

                // A group with no matching entry keeps size "-1" and its coordinates are left
                // unchanged.
                if (pSize == "-1")
                {
                    continue;
                }

                // Only this group's elements (spec, liner, OD and wall) whose size is still "-1"
                // match.
                var r1Is = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_LINERTHK == r1.LINERTHK && r.EL_REF_PIPESPEC == r1.LINE_CLASS && r.EL_OD == r1.OD && r.EL_THK == r1.PTHK);
                foreach (var r1I in r1Is)
                {
                    r1I.EL_REF_PSIZE = pSize;
                    var cOORs = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1I.EL_FROM || r.COOR_NODE == r1I.EL_TO);

                    // A node shared with another group ends with the frpID of whichever group
                    // comes later in OD order.
                    foreach (var cOOR in cOORs)
                    {
                        cOOR.COOR_REF_PSIZEN = frpID;
                    }
                }
            }
        }
    }
}

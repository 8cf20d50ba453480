/*
 * Builds a new tower stress report from a tower definition table and the selected stress files,
 * then shows it in the plot. First, the diameter table, sorted by elevation, becomes a vertical
 * chain of nodes spaced 10 apart. Each pair of consecutive rows gets one element, and a reducer
 * record is added wherever the diameter changes. Next, each selected file that has a report
 * contributes candidate pipe nodes lying strictly inside the tower's bounding box, and each
 * candidate yields a copied element stretched 1000 units outward along the pipe, kept only when
 * that outer point falls within the tower's plan circle. Node and element counters run through
 * both stages, and the report is marked ready only after its derived tables are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Tools;
using Microsoft.Win32;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMangeTower.xaml 的互動邏輯
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        /// <summary>
        /// Replaces sReport_Tower on every call; the new report stays flagged as not ready until
        /// the end of this method.
        /// </summary>
        private void ProceedModel_Tower(TowerDefineTable _towerDefineTable)
        {
            this.sReport_Tower = new SReport(this.NorthDir)
            {
                IsDataReady = false
            };
            // A diaOld of zero means no row has been seen yet, so the first sorted row only seeds
            // the node number, elevation and diameter without creating an element.
            double diaOld = 0;
            int i = 0;
            int nOut = 0;
            int REDU_ID = 0;
            var elOld = 0.0;
            // Example with datum 100 and rows (EL 0, DIA 2), (EL 10, DIA 2), (EL 20, DIA 1.5):
            // nodes 10, 20 and 30 are placed at Y 100, 110 and 120. Element 1 runs 10→20 and
            // element 2 runs 20→30, both with OD 2 and DY 10. Reducer 1 (2 to 1.5) is attached to
            // element 2.
            foreach (var r in _towerDefineTable.TOWER_DIA_TBLs.OrderBy(r => r.EL))
            {
                if (diaOld == 0)
                {
                    nOut += 10;
                    elOld = _towerDefineTable.EL_Datum + r.EL;
                    diaOld = r.DIA;
                }
                else
                {
                    i++;
                    nOut += 10;
                    // Each element spans the previous node to the current one and takes the
                    // diameter of the lower row; its only length is the elevation difference along
                    // Y, and its reference vector points straight up.
                    this.sReport_Tower.CII_EL_TBLs
                                .Add(new CII_EL_TBL()
                                {
                                    EL_ID = i,
                                    EL_FROM = nOut - 10,
                                    EL_TO = nOut,
                                    EL_OD = diaOld,
                                    EL_DY = ( _towerDefineTable.EL_Datum
                                                                                + r.EL) - elOld,
                                    EL_REF_VY = 1
                                });

                    if (diaOld != r.DIA)
                    {
                        REDU_ID ++;
                        this.sReport_Tower.CII_REDU_TBLs.Add(new CII_REDU_TBL()
                        {
                            REDU_ID = REDU_ID,
                            REDU_REF_DIA1 = diaOld,
                            REDU_DIA2 = r.DIA
                        });
                        // The reducer is tied to the element just added, which is the segment
                        // ending at the elevation where the diameter changes.
                        this.sReport_Tower.CII_EL_TBLs.Last().EL_REDAUX = REDU_ID;
                    }

                    elOld = (_towerDefineTable.EL_Datum
                                                                                + r.EL);

                    diaOld = r.DIA;
                }

                // One node is added per row, including the first, and all share one plan position
                // mapped from North/East. With NorthDir "-X", X = -North and Z = -East; otherwise
                // X = East and Z = -North.
                this.sReport_Tower.CII_COOR_TBLs
                                .Add(new CII_COOR_TBL()
                                {
                                    COOR_NODE = nOut,
                                    COOR_X = NorthDir == "-X" ? -_towerDefineTable.North : _towerDefineTable.East,
                                    COOR_Z = NorthDir == "-X" ? -_towerDefineTable.East : -_towerDefineTable.North,
                                    COOR_Y = (_towerDefineTable.EL_Datum
                                                                                + r.EL)
                                });
            }

            // Branch elements continue numbering after the tower. If the table has fewer than two
            // rows, no elements exist and the counters from the loop above are kept.
            i = this.sReport_Tower.CII_EL_TBLs.Select(r => r.EL_ID).DefaultIfEmpty(i).Max();
            nOut = Math.Max(this.sReport_Tower.CII_EL_TBLs.Select(r => r.EL_FROM).DefaultIfEmpty(nOut).Max(),
                                this.sReport_Tower.CII_EL_TBLs.Select(r => r.EL_TO).DefaultIfEmpty(nOut).Max());

            // Branch candidates are gathered per selected file; files without a report are
            // skipped.
            foreach (var r1 in this.SelsPDFs.Where(r => r.sReport != null))
            {
                // Restraint-based candidates are restraints with a positive REST_CNODE and type 1
                // or 19 whose node lies strictly inside the X1..X2, Y1..Y2, Z1..Z2 box, each
                // paired with the element whose EL_RESAUX equals the restraint's REST_ID.
                var query1 = r1.sReport.CII_REST_TBLs.Where(r => r.REST_CNODE > 0
                                                                                            && (r.REST_TYPE == 1 || r.REST_TYPE == 19))
                                                .Join(r1.sReport.CII_COOR_TBLs
                                                                .Where(r => r.COOR_X >_towerDefineTable.X1 && r.COOR_X <_towerDefineTable.X2
                                                                                && r.COOR_Y >_towerDefineTable.Y1 && r.COOR_Y <_towerDefineTable.Y2
                                                                                && r.COOR_Z >_towerDefineTable.Z1 && r.COOR_Z <_towerDefineTable.Z2),
                                                r1 => r1.REST_NODE, r4 => r4.COOR_NODE, (r1, r4) => new { r1, r4 })
                                                .Join(r1.sReport.CII_EL_TBLs, e => e.r1.REST_ID, r5 => r5.EL_RESAUX , (e,r5) => new { NODE = e.r1.REST_NODE, coorTbl = e.r4, elTbl = r5 });

                // endnodes, rb nodes of other model files
                var endNodesOthers = new List<int>();
                // Gathers end nodes of the other selected files that share this file's
                // StressFileID, so a node that continues in another file is not treated as an end
                // below.
                foreach (var r2 in this.SelsPDFs.Where(r => r.FILE_ID != r1.FILE_ID
                                                                && r.StressFileID == r1.StressFileID
                                                                && r.sReport != null))
                {
                    endNodesOthers.AddRange(r2.sReport.EndNodes);
                }

                // <endnodes, rb nodes> not included which rest type are 1 or 19 and with coor in the tower range
                var query3 = from r in r1.sReport.EndNodes.Select(r => new { NODE = r }).Where(r => r1.sReport.RBNodes.Contains(r.NODE)
                                                                                                        && !r1.sReport.RBwithZeroWgtNodes.Contains(r.NODE)
                                                                                                        && !endNodesOthers.Contains(r.NODE))
                                            join r4 in r1.sReport.CII_COOR_TBLs.Where(r => r.COOR_X >_towerDefineTable.X1 && r.COOR_X < _towerDefineTable.X2
                                                                                && r.COOR_Y >_towerDefineTable.Y1 && r.COOR_Y < _towerDefineTable.Y2
                                                                                && r.COOR_Z >_towerDefineTable.Z1 && r.COOR_Z < _towerDefineTable.Z2)
                                            on r.NODE equals r4.COOR_NODE
                                            from r5 in r1.sReport.CII_EL_TBLs
                                            where r.NODE == r5.EL_FROM || r.NODE == r5.EL_TO // node must be EL_FROM or EL_TO
                                            select new { NODE = r.NODE, coorTbl = r4, elTbl = r5 };

                // Both queries project to the same anonymous shape {NODE, coorTbl, elTbl}, which
                // is what lets Union combine them.
                var query = query1.Union(query3);// enumerate coor transferred from RBshoe

                foreach (var r in query.Distinct())
                {
                    double ELOutDistance = 1000;
                    var elTbl = new CII_EL_TBL();
                    CII_EL_TBL.CopyFieldValues(r.elTbl, elTbl);
                    // Two node numbers and one element ID are consumed before the plan-circle
                    // test, so skipped candidates leave gaps in the numbering.
                    nOut += 10;
                    elTbl.EL_FROM = nOut;
                    nOut += 10;
                    elTbl.EL_TO = nOut;
                    i++;
                    // The copy keeps the source element's other values but gets new IDs, a
                    // reference file ID of -1, and zeroed aux fields.
                    elTbl.EL_REF_FID = -1;
                    elTbl.EL_ID = i;
                    elTbl.EL_REF_SORT = i;
                    elTbl.EL_REF_SEGNO = 0;
                    elTbl.EL_RBAUX = 0;
                    elTbl.EL_REDAUX = 0;
                    elTbl.EL_RESAUX = 0;
                    elTbl.EL_EJAUX = 0;

                    Point3D o = new Point3D(r.coorTbl.COOR_X, r.coorTbl.COOR_Y, r.coorTbl.COOR_Z);
                    Point3D to = new Point3D(0, 0, 0);
                    if (r.elTbl.EL_FROM == r.NODE)
                    {
                        to = o - new Vector3D(elTbl.EL_REF_VX, elTbl.EL_REF_VY, elTbl.EL_REF_VZ) * ELOutDistance;
                    }
                    else
                    {
                        to = o + new Vector3D(elTbl.EL_REF_VX, elTbl.EL_REF_VY, elTbl.EL_REF_VZ) * ELOutDistance;
                    }
                    // Only the plan distance in X and Z from the tower axis is compared with the
                    // radius; elevation is ignored, and outer points beyond the circle drop the
                    // candidate.
                    if (MyFunctions.Dis(to.X, 0, to.Z, _towerDefineTable.X, 0, _towerDefineTable.Z) > _towerDefineTable.Diameter * 0.5)
                    {
                        continue;
                    }

                    // COOR_FID, COOR_NODE to be modified
                    var coorTblFrom = new CII_COOR_TBL();
                    // The new FROM node sits at the outer point and the TO node at the original
                    // pipe node; both are marked user-defined.
                    CII_COOR_TBL.CopyFieldValues(r.coorTbl, coorTblFrom);
                    coorTblFrom.COOR_NODE = elTbl.EL_FROM;
                    coorTblFrom.COOR_X = to.X;
                    coorTblFrom.COOR_Y = to.Y;
                    coorTblFrom.COOR_Z = to.Z;
                    coorTblFrom.COOR_FID = -1; // -1 denots user-defined

                    var coorTblTo = new CII_COOR_TBL();
                    CII_COOR_TBL.CopyFieldValues(r.coorTbl, coorTblTo);
                    coorTblTo.COOR_NODE = elTbl.EL_TO;
                    coorTblTo.COOR_X = o.X;
                    coorTblTo.COOR_Y = o.Y;
                    coorTblTo.COOR_Z = o.Z;
                    coorTblTo.COOR_FID = -1;

                    // The new element runs from the outer point to the pipe node. For the EL_TO
                    // example above, v = (-1000,0,0), so EL_DX = -1000 and the reference vector
                    // becomes (-1,0,0).
                    var v = o - to;
                    elTbl.EL_DX = v.X;
                    elTbl.EL_DY = v.Y;
                    elTbl.EL_DZ = v.Z;
                    v.Normalize();
                    elTbl.EL_REF_VX = v.X;
                    elTbl.EL_REF_VY = v.Y;
                    elTbl.EL_REF_VZ = v.Z;

                    this.sReport_Tower.CII_EL_TBLs.Add(elTbl);
                    this.sReport_Tower.CII_COOR_TBLs.Add(coorTblFrom);
                    this.sReport_Tower.CII_COOR_TBLs.Add(coorTblTo);

                }
            }

            // The error list is created empty here, so nothing is removed and the count check
            // never fires; IsLineNoIntegral ends true.
            this.sReport_Tower.IsLineNoIntegral = false;
            var _errorTower = new List<string>();
            _errorTower.RemoveAll(r => r == "UNKNOWN");
            this.sReport_Tower.IsLineNoIntegral = true;
            if (_errorTower.Count > 0)
            {
                {
                    this.sReport_Tower.IsLineNoIntegral = false;
                }
            }

            // These calls run on the finished element, coordinate and reducer tables. The two
            // jacket table upgrades run only when UpdateIsJacketPiping has set IsJacketPiping.
            this.sReport_Tower.CreateVBoxes();
            this.sReport_Tower.UpdateIsJacketPiping();
            if(this.sReport_Tower.IsJacketPiping)
            {
                this.sReport_Tower.TableUpgrade_CII_REST_TBLforJacketSupport();
                this.sReport_Tower.TableUpgrade_CII_EL_TBLforJacketPiping();
            }
            this.sReport_Tower.CreatePCFTables(false, false);
            // IsDataReady becomes true only after every table is built, just before ShowPlot is
            // called.
            this.sReport_Tower.IsDataReady = true;

            ShowPlot();

        }
    }
}

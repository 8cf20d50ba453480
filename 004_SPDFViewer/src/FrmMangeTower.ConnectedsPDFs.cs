/*
 * Picks the reports whose piping connects into a tower, where the tower is given by a bounding box
 * and a circular footprint. Candidate nodes lie strictly inside the box and are either restraint
 * nodes or free end nodes, each paired with an attached element. A point stepped 1000 units along
 * the element's reference vector must fall within the tower radius in the XZ plane. Reports in the
 * same stress file that share continued nodes with a match are then added until no more join.
 */
using RalleTro;
using RalleTro.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeTower.xaml
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        private List<SPDF> GetTowerConnectedsPDFs(List<SPDF> sPDFs, TowerDefineTable _towerDefineTable)
        {
            var rVal = new List<SPDF>();
            foreach (var pdf in from r in sPDFs where r.sReport != null select r)
            {
                SReport sReport = pdf.sReport;
                // Restraints with a positive connected node and type 1 or 19 whose node lies
                // inside the box (all bounds exclusive), paired with the elements whose EL_RESAUX
                // equals the restraint ID.
                var r5s = (from r1 in sReport.CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 1 || r.REST_TYPE == 19))
                           from r4 in sReport.CII_COOR_TBLs.Where(r => r.COOR_X > _towerDefineTable.X1 && r.COOR_X < _towerDefineTable.X2 &&
                           r.COOR_Y > _towerDefineTable.Y1 && r.COOR_Y < _towerDefineTable.Y2 && r.COOR_Z > _towerDefineTable.Z1 && r.COOR_Z < _towerDefineTable.Z2)
                           where r1.REST_NODE == r4.COOR_NODE
                           from r5 in sReport.CII_EL_TBLs
                           where r1.REST_ID == r5.EL_RESAUX
                           select new { r1, r4, r5 }
                           )
                           .Select(e => new { NODE = e.r1.REST_NODE, COOR_TBL = e.r4, EL_TBL = e.r5 });
                var endNodesOthers = new List<int>();
                foreach (var ii in sPDFs.Where(r => r.FILE_ID != pdf.FILE_ID && r.StressFileID == pdf.StressFileID && r.sReport != null))
                {
                    endNodesOthers.AddRange(ii.sReport.EndNodes);
                }
                // Keeps end nodes found in RBNodes but not in RBwithZeroWgtNodes, and pairs each
                // one with every element that starts or ends at it.
                var r5s2 = (from e in (from r1 in sReport.EndNodes.Select(r => new { NODE = r }).Where(r => sReport.RBNodes.Contains(r.NODE) && !sReport.RBwithZeroWgtNodes.Contains(r.NODE) && !endNodesOthers.Contains(r.NODE))
                            from r4 in sReport.CII_COOR_TBLs.Where(r => r.COOR_X > _towerDefineTable.X1 && r.COOR_X < _towerDefineTable.X2 &&
                            r.COOR_Y > _towerDefineTable.Y1 && r.COOR_Y < _towerDefineTable.Y2 && r.COOR_Z > _towerDefineTable.Z1 && r.COOR_Z < _towerDefineTable.Z2)
                            where r1.NODE == r4.COOR_NODE
                            from r5 in sReport.CII_EL_TBLs
                            select new { r1, r4, r5 }
                        )
                            where e.r1.NODE == e.r5.EL_FROM || e.r1.NODE == e.r5.EL_TO
                            select new { NODE = e.r1.NODE, COOR_TBL = e.r4, EL_TBL = e.r5 })
                            ;
                var t1 = r5s.Union(r5s2);
                foreach (var r2 in t1.Distinct())
                {
                    double PCIRCL_R = 1000.0;
                    var r1 = new CII_EL_TBL();
                    CII_EL_TBL.CopyFieldValues(r2.EL_TBL, r1);
                    Point3D EL_TBL_XYZ = new Point3D(r2.COOR_TBL.COOR_X, r2.COOR_TBL.COOR_Y, r2.COOR_TBL.COOR_Z);
                    Point3D EL_TBL_FROM_XYZ = new Point3D(0, 0, 0);
                    // At the element's FROM end the step goes back along the reference vector,
                    // otherwise forward. For a TO node at (0,0,0) with vector (1,0,0), the point
                    // is (1000,0,0).
                    if (r2.EL_TBL.EL_FROM == r2.NODE)
                        EL_TBL_FROM_XYZ = EL_TBL_XYZ - new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ) * PCIRCL_R;
                    else
                        EL_TBL_FROM_XYZ = EL_TBL_XYZ + new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ) * PCIRCL_R;
                    // Both Y values are passed as 0, so this checks distance inside a vertical
                    // cylinder. A report can be added more than once here.
                    if (MyFunctions.Dis(EL_TBL_FROM_XYZ.X, 0, EL_TBL_FROM_XYZ.Z,
                        _towerDefineTable.X, 0, _towerDefineTable.Z) <= _towerDefineTable.Diameter * 0.5
                        )
                        rVal.Add(pdf);
                }
            }
            if (rVal.Count() > 0)
            {
                bool tt1 = false;
                // Each added report may link further reports, so passes repeat until one adds
                // nothing; ToList snapshots allow rVal to grow inside the loops.
                do
                {
                    tt1 = false;
                    foreach (var r1 in rVal.Where(r => r.NODES_Continued.Count() > 0).ToList())
                    {
                        foreach (var item in sPDFs.Where(r => r.StressFileID == r1.StressFileID && !rVal.Contains(r) && r.NODES_Continued.Count() > 0).ToList())
                        {
                            if (item.NODES_Continued.Where(r => r1.NODES_Continued.Contains(r)).Count() > 0)
                            {
                                rVal.Add(item); tt1 = true;
                            }
                        }
                    }
                } while (tt1);
            }
            return rVal.Distinct().ToList();
        }
    }
}

/*
 * Reads a piping stress text report for a tower and runs its trimmed lines through a fixed chain
 * of SReport table-filling steps to build the tower model in sReport_Tower. The model's
 * coordinates are then shifted so its first coordinate row lands on the tower's defined X, ground
 * elevation and Z. For each selected file with a parsed report, restraint nodes and qualifying
 * line-end nodes inside the tower's box each get a stub element copied into the tower model.
 * IsDataReady stays false until the derived tables are rebuilt, and then the plot is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Data;

using Microsoft.WindowsAPICodePack.Dialogs;

using RalleTro;
using RalleTro.Tools;

using Microsoft.Win32;
using System.Windows.Media.Media3D;
using OxyPlot;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMangeTower.xaml 的交互逻辑
    /// </summary>
    public partial class FrmMangeTower : Window
    {
        void proceedC2Report_Tower(string c2ReportPath, TowerDefineTable _towerDefineTable)
        {
            SReport cReport = new SReport(NorthDir, false);
            cReport.ReportFileFullPath = c2ReportPath;
            cReport.FDate = File.GetLastWriteTime(c2ReportPath);
            List<string> ReportText = File.ReadAllLines(cReport.ReportFileFullPath).ToList<string>();
            sReport_Tower = new SReport(NorthDir);
            // A fresh SReport replaces the previous tower model, and it stays marked not ready
            // while its tables are rebuilt.
            sReport_Tower.IsDataReady = false;

            string errmsg = "";
            int lineNoAdd = 0;
            // Every report line is trimmed in place before parsing, so the fill steps below only
            // see text without leading or trailing whitespace.
            for (int i = 0; i < ReportText.Count; i++)
            {
                ReportText[i] = ReportText[i].Trim();
            }

            sReport_Tower.TableFill_Ready_CAESARII(ReportText, ref errmsg);
            sReport_Tower.TableFill_INPUT_UNITS_CAESARII(ReportText, ref errmsg);
            sReport_Tower.TableFill_VERSIONS_CAESARII(ReportText, ref errmsg);
            sReport_Tower.TableFill_INPUTS_CAESARII(ReportText, ref errmsg);
            sReport_Tower.TableUpgrade_EL_NAME_CAESARII();
            sReport_Tower.TableFill_HGR_OPTIONS_FROM_OUT(ReportText, ref errmsg);
            sReport_Tower.TableFill_CII_EXEC_FROM_OUT(ReportText, ref errmsg);
            sReport_Tower.TableFill_OUTPUT_RESTRAINTS_CAESARII_forInput(ref errmsg);
            sReport_Tower.TableFill_COORD_CAESARII(ReportText, ref errmsg);
            // FindRBTypes is handed sReport_Tower's diameter unit, end nodes and element,
            // restraint and rigid tables as they stand at this point, so it has to keep its place
            // after the fill calls above.
            RalleTro.Tools.CII_RIGID_TBL.FindRBTypes_CAESARII(sReport_Tower.INPUT_UNITS_TBL.DIAMETER, sReport_Tower.EndNodes, sReport_Tower.CII_EL_TBLs, sReport_Tower.CII_REST_TBLs, sReport_Tower.CII_RIGID_TBLs);
            sReport_Tower.TableFill_L_NOZZLES_CAESARII(ref errmsg);
            sReport_Tower.TableFill_FLANGE_CAESARII(ref errmsg);
            sReport_Tower.TableFill_REST_NOTE_TBL(false);
            sReport_Tower.TableUpgrade_INPUT_RESTRAINTS_CAESARII(sReport_Tower.IsForSGen);

            //按塔工艺参数进行坐标平移
            if (towerDefineTable != null && sReport_Tower.CII_COOR_TBLs.Count() > 0)
            {
                // The offset is taken from the first coordinate row only and added to every row.
                // For example, tower X = 100 and first row X = 20 give X_move = 80, so each node's
                // X grows by 80.
                var cii_coor = sReport_Tower.CII_COOR_TBLs.First();
                double X_move = towerDefineTable.X - cii_coor.COOR_X;
                double Y_move = towerDefineTable.EL_Ground - cii_coor.COOR_Y;
                double Z_move = towerDefineTable.Z - cii_coor.COOR_Z;
                foreach (var v in sReport_Tower.CII_COOR_TBLs)
                {
                    v.COOR_X += X_move;
                    v.COOR_Y += Y_move;
                    v.COOR_Z += Z_move;
                }
            }

            // Enumerable.Max throws on an empty sequence, so an element table with no rows stops
            // the method here.
            int Max_EL_ID = sReport_Tower.CII_EL_TBLs.Max(r => r.EL_ID);
            int Max_RIGID_ID = sReport_Tower.CII_RIGID_TBLs.Count() > 0 ? sReport_Tower.CII_RIGID_TBLs.Max(r => r.RIGI_ID) : 0;//(临时)删除集中质量点后，会导致塔生成刚性段失败的问题.
            // Taking the highest node over both element ends means every node number created below
            // is above all existing ones.
            int Max_Node = Math.Max(sReport_Tower.CII_EL_TBLs.Max(r => r.EL_FROM), sReport_Tower.CII_EL_TBLs.Max(r => r.EL_TO));

            foreach (var x in SelsPDFs.Where(r => r.sReport != null))
            {
                
                // Restrained nodes are kept only when their coordinates lie strictly inside the
                // tower box, with the bounds themselves excluded. Each one is then paired with the
                // element whose EL_RESAUX matches the restraint's REST_ID.
                var CII_REST_TBLs = x.sReport.CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 1 || r.REST_TYPE == 19))
                    .Join(x.sReport.CII_COOR_TBLs.Where(r => r.COOR_X > _towerDefineTable.X1 && r.COOR_X < _towerDefineTable.X2
                    && r.COOR_Y > _towerDefineTable.Y1 && r.COOR_Y < _towerDefineTable.Y2
                    && r.COOR_Z > _towerDefineTable.Z1 && r.COOR_Z < _towerDefineTable.Z2),
                    r1 => r1.REST_NODE,
                    r4 => r4.COOR_NODE,
                    (r1, r4) => new { r1, r4 }).Join(x.sReport.CII_EL_TBLs, e => e.r1.REST_ID, r5 => r5.EL_RESAUX, (e, r5) => new { NODE = e.r1.REST_NODE, e.r4, r5 });
                // These are the end nodes of the other selected files that share this file's
                // StressFileID, and the end-node query leaves them out.
                List<int> endNodesOthers = new List<int>();
                foreach (var def in SelsPDFs.Where(r => r.FILE_ID != x.FILE_ID && r.StressFileID == x.StressFileID && r.sReport != null))
                {
                    endNodesOthers.AddRange(def.sReport.EndNodes);
                }
                //Line Ends:RBNodes
                var CII_RBENDNODEs = x.sReport.EndNodes.Where(r => x.sReport.RBNodes.Contains(r) && !x.sReport.RBwithZeroWgtNodes.Contains(r) && !endNodesOthers.Contains(r))
                    .Select(r => new { NODE = r })
                    .Join(x.sReport.CII_COOR_TBLs.Where(r => r.COOR_X > _towerDefineTable.X1 && r.COOR_X < _towerDefineTable.X2
                        && r.COOR_Y > _towerDefineTable.Y1 && r.COOR_Y < _towerDefineTable.Y2
                        && r.COOR_Z > _towerDefineTable.Z1 && r.COOR_Z < _towerDefineTable.Z2),
                        r1 => r1.NODE,
                        r4 => r4.COOR_NODE,
                        (r1, r4) => new { r1, r4 })
                    .SelectMany(e => x.sReport.CII_EL_TBLs, (e, r5) => new { e, r5 })
                    .Where(e => e.e.r1.NODE == e.r5.EL_FROM
                        || e.e.r1.NODE == e.r5.EL_TO)
                    .Select(e => new { NODE = e.e.r1.NODE, e.e.r4, r5 = e.r5 });

                // The end-node query keeps end nodes that are in RBNodes and not in
                // RBwithZeroWgtNodes or endNodesOthers, lie inside the box, and touch an element
                // at either end. Both queries produce the same { NODE, r4, r5 } shape, so they can
                // be unioned into one list of node and element pairs.
                var views = CII_REST_TBLs.Union(CII_RBENDNODEs);
                foreach (var v in views.Distinct())
                {
                    // The stub is laid along the source element's reference direction, scaled by
                    // this length.
                    double expand = 1000;
                    RalleTro.Tools.CII_EL_TBL xadd = new CII_EL_TBL();
                    RalleTro.Tools.CII_EL_TBL.CopyFieldValues(v.r5, xadd);
                    // Node numbers step by 10 from the running maximum. With Max_Node = 500, the
                    // first stub gets 510 and 520, and the next gets 530 and 540.
                    Max_Node += 10;
                    xadd.EL_FROM = Max_Node;
                    Max_Node += 10;
                    xadd.EL_TO = Max_Node;

                    Max_EL_ID += 1;
                    xadd.EL_REF_FID = -1;
                    xadd.EL_ID = Max_EL_ID;
                    xadd.EL_REF_SORT = Max_EL_ID;
                    xadd.EL_REF_SEGNO = 0;

                    // These auxiliary links are cleared so the stub does not inherit the source
                    // element's rigid, reducer, restraint or expansion-joint references.
                    xadd.EL_RBAUX = 0;
                    xadd.EL_REDAUX = 0;
                    xadd.EL_RESAUX = 0;
                    xadd.EL_EJAUX = 0;

                    Point3D p3 = new Point3D(v.r4.COOR_X, v.r4.COOR_Y, v.r4.COOR_Z);
                    Point3D p_ = new Point3D(0, 0, 0);
                    // If the element starts at the node, it points away from it, so the stub start
                    // is placed backwards. Otherwise it is placed forwards. Either way the stub
                    // lies outside the element. Node (0,5000,0) with direction (0,1,0) as EL_FROM
                    // gives a start at (0,4000,0).
                    if (v.r5.EL_FROM == v.NODE)
                    {
                        p_ = p3 - new Vector3D(xadd.EL_REF_VX, xadd.EL_REF_VY, xadd.EL_REF_VZ) * expand;
                    }
                    else
                    {
                        p_ = p3 + new Vector3D(xadd.EL_REF_VX, xadd.EL_REF_VY, xadd.EL_REF_VZ) * expand;
                    }
                    CII_COOR_TBL r4_add_from = new CII_COOR_TBL();
                    RalleTro.Tools.CII_COOR_TBL.CopyFieldValues(v.r4, r4_add_from);
                    r4_add_from.COOR_NODE = xadd.EL_FROM;
                    r4_add_from.COOR_X = p_.X;
                    r4_add_from.COOR_Y = p_.Y;
                    r4_add_from.COOR_Z = p_.Z;
                    r4_add_from.COOR_FID = -1;

                    // The stub's end node takes a new number but sits at the original node's
                    // location.
                    CII_COOR_TBL r4_add_to = new CII_COOR_TBL();
                    RalleTro.Tools.CII_COOR_TBL.CopyFieldValues(v.r4, r4_add_to);
                    r4_add_to.COOR_NODE = xadd.EL_TO;
                    r4_add_to.COOR_X = p3.X;
                    r4_add_to.COOR_Y = p3.Y;
                    r4_add_to.COOR_Z = p3.Z;
                    r4_add_to.COOR_FID = -1;

                    // DX, DY and DZ hold the full stub vector, and the reference vector is reset
                    // to its unit direction.
                    Vector3D v3 = p3 - p_;
                    xadd.EL_DX = v3.X;
                    xadd.EL_DY = v3.Y;
                    xadd.EL_DZ = v3.Z;
                    v3.Normalize();
                    xadd.EL_REF_VX = v3.X;
                    xadd.EL_REF_VY = v3.Y;
                    xadd.EL_REF_VZ = v3.Z;

                    sReport_Tower.CII_EL_TBLs.Add(xadd);
                    sReport_Tower.CII_COOR_TBLs.Add(r4_add_from);
                    sReport_Tower.CII_COOR_TBLs.Add(r4_add_to);
                }
            }


            sReport_Tower.IsLineNoIntegral = false;
            // The list is created empty here, so the flag always ends up true.
            var lineNoList = new List<string>();
            lineNoList.RemoveAll(r => r == "UNKNOWN");
            sReport_Tower.IsLineNoIntegral = true;
            if (lineNoList.Count > 0)
            {
                sReport_Tower.IsLineNoIntegral = false;
            }
            sReport_Tower.CreateVBoxes();
            sReport_Tower.UpdateIsJacketPiping();
            // The jacket-specific restraint and element upgrades run only when
            // UpdateIsJacketPiping has flagged the model.
            if (sReport_Tower.IsJacketPiping)
            {
                sReport_Tower.TableUpgrade_CII_REST_TBLforJacketSupport();
                sReport_Tower.TableUpgrade_CII_EL_TBLforJacketPiping();
            }
            sReport_Tower.CreatePCFTables(false, false);
            // The model is marked ready before ShowPlot, after all derived tables are rebuilt.
            sReport_Tower.IsDataReady = true;
            ShowPlot();
        }
    }
}

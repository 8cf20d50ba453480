/*
 * Provides WPF data-grid cell lookup, a connectivity check of piping elements grouped by file ID,
 * element-ID overlap queries against boxes, and a rebuild of the PCF tables from the CII tables.
 * GetCell uses FindVisualChild to locate the row's cell presenter. IsAllConnectedforSamesPDF works
 * on copies of the element records: it merges restraint and bend nodes, then flood-fills each
 * file's elements through shared nodes. The overlap methods and CopyPCFTables read and write
 * instance collections (VBoxes, the CII_* lists and the PCF_* lists). CopyPCFTables must run after
 * the CII tables are filled.
 */
using RalleTro;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Gets the presenter from the row's visual tree, then asks its generator for the container
        /// at the column index. The result is null when the row is null or when no container exists
        /// even after scrolling.
        /// </summary>
        public static DataGridCell? GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    // Builds the row's visual tree when the presenter has not been generated yet,
                    // so the second search has something to find.
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    if (cell == null)
                    {
                        // bring the column into view
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        // Under virtualization, an off-screen column has no container until
                        // ScrollIntoView realizes it, so the lookup is repeated.
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }
        /// <summary>
        /// Depth-first search that tests each child before descending into it. It returns the first
        /// T in that order, or null when none is found at any depth.
        /// </summary>
        public static T? FindVisualChild<T>(DependencyObject? obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // null 체크를 명확히 처리
                if (child is T typedChild)
                    return typedChild;

                T? result = FindVisualChild<T>(child); // 재귀적으로 자식 탐색
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Returns true only when neither the bend check nor the per-file flood fill records a
        /// disconnection. The out lists can hold repeated IDs, because both checks add to them.
        /// </summary>
        public static bool IsAllConnectedforSamesPDF(List<CII_EL_TBL> cII_EL_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, bool isIncludeNSPipe, out List<int> disConnect_FileIDs, out List<int> disConnect_ElIDs)
        {
            disConnect_FileIDs = new List<int>();
            disConnect_ElIDs = new List<int>();
            List<CII_EL_TBL> EL_TBLs_Unique = new List<CII_EL_TBL>();
            foreach (CII_EL_TBL item in cII_EL_TBLs)
            {
                // Copies only the fields used below, so the node renumbering that follows never
                // touches the caller's element objects.
                EL_TBLs_Unique.Add(new CII_EL_TBL { EL_ID = item.EL_ID, EL_REF_FID = item.EL_REF_FID, EL_FROM = item.EL_FROM, EL_TO = item.EL_TO, EL_BENDAUX = item.EL_BENDAUX, EL_REF_PSIZE = item.EL_REF_PSIZE });

            }

            if (isIncludeNSPipe == false)
            {
                // Elements whose size is "-1" are dropped unless isIncludeNSPipe is true.
                EL_TBLs_Unique.RemoveAll(r => r.EL_REF_PSIZE == "-1"); //NS element는 분리해서 검토
            }

            // A restraint with a connecting node (REST_CNODE > 0) is treated as one node. For
            // example, with REST_NODE 10 and REST_CNODE 1010, the element 1010→1020 becomes
            // 10→1020.
            foreach (CII_REST_TBL rEST_TBL in cII_REST_TBLs.Where(r => r.REST_CNODE > 0))
            {

                var lst2m = EL_TBLs_Unique.Where(r => r.EL_FROM == rEST_TBL.REST_CNODE).ToList();
                foreach (var eEL_TBL in lst2m)
                {
                    eEL_TBL.EL_FROM = rEST_TBL.REST_NODE;
                }

                lst2m = EL_TBLs_Unique.Where(r => r.EL_TO == rEST_TBL.REST_CNODE).ToList();
                foreach (var eEL_TBL in lst2m)
                {
                    eEL_TBL.EL_TO = rEST_TBL.REST_NODE;
                }
            }
            // Joins the bends to the caller's original element list through EL_BENDAUX, pairing
            // each bend's three nodes with the owning element's file ID.
            var belbs = (from r1 in cII_BEND_TBLs
                         join r2 in cII_EL_TBLs on r1.BEND_ID equals r2.EL_BENDAUX
                         select new { r1.BEND_REF_NODE, r1.BEND_NODE1, r1.BEND_NODE2, r1.BEND_NODE3, r2.EL_ID, r2.EL_REF_FID });

            foreach (var item in belbs)
            {

                // ToList fixes the matching set before the endpoints are rewritten. Any endpoint
                // on one of the bend's nodes is collapsed to BEND_REF_NODE. If that element
                // belongs to a different file than the bend's element, the bend's file and the
                // element are recorded.
                foreach (var eEL_TBL in EL_TBLs_Unique.Where(r => r.EL_FROM == item.BEND_NODE1 || r.EL_FROM == item.BEND_NODE2 || r.EL_FROM == item.BEND_NODE3).ToList())
                {
                    if (eEL_TBL.EL_REF_FID != item.EL_REF_FID)
                    {
                        disConnect_FileIDs.Add(item.EL_REF_FID);
                        disConnect_ElIDs.Add(eEL_TBL.EL_ID);
                    }
                    eEL_TBL.EL_FROM = item.BEND_REF_NODE;
                }

                foreach (var eEL_TBL in EL_TBLs_Unique.Where(r => r.EL_TO == item.BEND_NODE1 || r.EL_TO == item.BEND_NODE2 || r.EL_TO == item.BEND_NODE3).ToList())
                {
                    if (eEL_TBL.EL_REF_FID != item.EL_REF_FID)
                    {
                        disConnect_FileIDs.Add(item.EL_REF_FID);
                        disConnect_ElIDs.Add(eEL_TBL.EL_ID);
                    }
                    eEL_TBL.EL_TO = item.BEND_REF_NODE;
                }
            }
            // Only non-negative file IDs are checked. Each file is expected to form a single
            // connected network.
            var fIDs1 = EL_TBLs_Unique.Where(r => r.EL_REF_FID >= 0).Select(r => r.EL_REF_FID).Distinct().ToList();
            foreach (int FID in fIDs1)
            {
                List<int> EL_IDs = new List<int>();
                // Starts from a non-NS element when one exists. The fallback First cannot fail,
                // because FID was taken from this same list.
                CII_EL_TBL startEl = EL_TBLs_Unique.FirstOrDefault(r => r.EL_REF_FID == FID && r.EL_REF_PSIZE != "-1");
                if (startEl == null) startEl = EL_TBLs_Unique.First(r => r.EL_REF_FID == FID);
                List<CII_EL_TBL> JoinedELs = new List<CII_EL_TBL>();

                EL_IDs.Add(startEl.EL_ID);
                // Each pass collects every node of the elements reached so far and adds the
                // unreached elements that share a node with them. For example, starting at A(1→2),
                // the first pass adds B(2→3), the next adds C(3→4), and the loop stops when a pass
                // adds nothing.
                do
                {
                    var nodes2 = EL_TBLs_Unique.Where(r => r.EL_REF_FID == FID && EL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM)
                        .Union(EL_TBLs_Unique.Where(r => r.EL_REF_FID == FID && EL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList();

                    JoinedELs = EL_TBLs_Unique.Where(r => r.EL_REF_FID == FID && !EL_IDs.Contains(r.EL_ID) && (nodes2.Contains(r.EL_FROM) || nodes2.Contains(r.EL_TO)))
                        .ToList();
                    if (JoinedELs.Count() > 0) EL_IDs.AddRange(JoinedELs.Select(r => r.EL_ID));
                }
                while (JoinedELs.Count() > 0);

                // If fewer elements were reached than the file holds, the file has disconnected
                // parts, and every unreached element ID is reported.
                if (EL_IDs.Count != EL_TBLs_Unique.Where(r => r.EL_REF_FID == FID).Count())
                {
                    disConnect_FileIDs.Add(FID);
                    disConnect_ElIDs.AddRange(EL_TBLs_Unique.Where(r => r.EL_REF_FID == FID && !EL_IDs.Contains(r.EL_ID)).Select(r => r.EL_ID));
                }
            }

            if (disConnect_FileIDs.Count == 0) return true;
            else return false;
        }


        /// <summary>
        /// With isExtendedVBox, the box is grown by 3000 on each side along all three axes before
        /// the test. When the unit is inch, that value is converted to 3000/25.4 ≈ 118.1.
        /// </summary>
        public List<int> GetOverwrappedELIDs(VBOX vBox, bool isExtendedVBox)
        {

            List<int> el_IDs_Inside = new List<int>();
            if (isExtendedVBox)
            {
                double incre = EL_PRITERO.UNIT_L == Unit_Ls.inch ? (3000.0 / 25.4) : 3000.0;
                VBOX vBox_new = new VBOX(vBox.NorthDir, vBox.EAST1 - incre, vBox.EAST2 + incre, vBox.NORTH1 - incre, vBox.NORTH2 + incre, vBox.EL1 - incre, vBox.EL2 + incre);
                el_IDs_Inside = vBox_new.GetOverwrappedELIDs(VBoxes, false);
            }
            else
            {
                el_IDs_Inside = vBox.GetOverwrappedELIDs(VBoxes, false);
               
            }
            // Removes repeated IDs, so the caller gets each overlapping element ID once.
            el_IDs_Inside = el_IDs_Inside.Distinct().ToList();

            return el_IDs_Inside;
        }
        /// <summary>
        /// Collects the overlapping element IDs of every given box against VBoxes and returns their
        /// distinct union. It returns an empty list when no box overlaps.
        /// </summary>
        public List<int> GetOverwrappedELIDs(List<VBOX> vBoxes_IFC)
        {

            List<int> el_IDs_Inside = new List<int>();
            foreach (var vBox in vBoxes_IFC)
            {
                List<int> el_IDs_Inside_this = new List<int>();
                el_IDs_Inside_this = vBox.GetOverwrappedELIDs(VBoxes, false);
                if (el_IDs_Inside_this.Count() > 0)
                {
                    el_IDs_Inside.AddRange(el_IDs_Inside_this);
                }
            }
            el_IDs_Inside = el_IDs_Inside.Distinct().ToList();

            return el_IDs_Inside;
        }


        /// <summary>
        /// Clears each PCF list and refills it with field copies of the matching CII list. The
        /// element modifications then run in a fixed order before the coordinate and bend copies,
        /// and the restraint renumbering comes last.
        /// </summary>
        public void CopyPCFTables(bool isPipingOnly)
        {
            //RIGID
            PCF_RIGID_TBLs.Clear();
            foreach (var item in CII_RIGID_TBLs)
            {
                PCF_RIGID_TBLs.Add(new CII_RIGID_TBL());
                CII_RIGID_TBL newItem = PCF_RIGID_TBLs.Last();
                CII_RIGID_TBL.CopyFieldValues(item, newItem);
            }

            //ELs
            PCF_EL_TBLs.Clear();
            foreach (var item in CII_EL_TBLs)
            {
                PCF_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL newItem = PCF_EL_TBLs.Last();
                CII_EL_TBL.CopyFieldValues(item, newItem);
                // EL_REF_SORT starts as the element's own ID.
                newItem.EL_REF_SORT = newItem.EL_ID;
            }

            //RB번호 맞추기
            //ELBENDAUX번호 맞추지 않는다. : CII_EL_TBL.SetIndexELBENDAUXs_Optimized_RIGID(isSorted: false)에서 정렬이전에는 ELBENDAUX별로 RB 동일하게 맞춰준다.
            CII_EL_TBL.ModifyDummyConnectRigidElements_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, BendNodes, SuppNodes);
            CII_EL_TBL.ModifyNonEqRBElementstoNonZeroWgtRB_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, new List<int>());
            // Starts from the highest EL_RBAUX among the CII elements, or 0 when there are none.
            // It is passed by ref, so the equipment step continues numbering from it and can
            // advance it.
            int Max_RB = CII_EL_TBLs.Count() > 0 ? CII_EL_TBLs.Max(r=>r.EL_RBAUX) : 0;
            CII_EL_TBL.ModifyEquipmentElementstoZeroWgtRB_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, ref Max_RB);
            CII_EL_TBL.ModifyTieRodRBstoZeroWgtRB_PCF(PCF_EL_TBLs, CII_REST_TBLs, PCF_RIGID_TBLs);
            if(isPipingOnly)
            {
                // Equipment elements are removed only after the rigid-body modifications above
                // have run on them.
                CII_EL_TBL.RemoveEquipmentElements_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs);
                
            }


            //COORD
            PCF_COOR_TBLs.Clear();
            foreach (var item in CII_COOR_TBLs)
            {
                PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                CII_COOR_TBL newItem = PCF_COOR_TBLs.Last();
                CII_COOR_TBL.CopyFieldValues(item, newItem);
            }

            //BENDs
            PCF_BEND_TBLs.Clear();
            foreach (var item in CII_BEND_TBLs)
            {
                PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                CII_BEND_TBL newItem = PCF_BEND_TBLs.Last();
                CII_BEND_TBL.CopyFieldValues(item, newItem);
            }

            //REST 번호 바꾸기
            foreach (var item in CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0 && r.REST_ISJACKET==false))
            {
                foreach (var item2 in PCF_EL_TBLs.Where(r => r.EL_FROM == item.REST_CNODE || r.EL_TO == item.REST_CNODE))
                {
                    if (item2.EL_FROM == item.REST_CNODE) item2.EL_FROM = item.REST_NODE;
                    else item2.EL_TO = item.REST_NODE;
                }

            }
        }
    }
}

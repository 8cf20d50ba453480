/*
 * Finds DataGrid cells in the WPF visual tree, checks whether the pipe elements of each file form
 * one connected network, collects element IDs whose VBOX volumes overlap given boxes, and builds
 * the PCF tables from the CII tables. The connectivity check works on copies of the elements: it
 * first moves element ends from restraint connecting nodes and bend nodes onto shared nodes, then
 * grows a connected set from one start element per file. Both overlap methods pass the query boxes
 * to VBOX.GetOverwrappedELIDs against this.VBoxes and remove duplicates. CopyPCFTables refills
 * each PCF list from its CII list and applies the element modifications in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SkiaSharp;
using PDFtoImage;


using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Returns null when the row is null or no cells presenter appears even after the template
        /// is applied; column is used both as the cell index in the presenter and as the index into
        /// dataGrid.Columns.
        /// </summary>
        public static DataGridCell GetCell(DataGrid dataGrid, DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                {
                    /* if the row has been virtualized away, call its ApplyTemplate() method 
                     * to build its visual tree in order for the DataGridCellsPresenter
                     * and the DataGridCells to be created */
                    rowContainer.ApplyTemplate();
                    presenter = FindVisualChild<DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    // If scrolling still does not create the container, null is returned.
                    if (cell == null)
                    {
                        /* bring the column into view
                         * in case it has been virtualized away */
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }


        /// <summary>
        /// Depth-first search that returns the first match. Each child is tested before its subtree
        /// is searched, so a match deep under an earlier child wins over a later direct child.
        /// Returns null when nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj)
        where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }
        /// <summary>
        /// Returns true only when neither the bend check nor the per-file check records a file. The
        /// output lists may hold the same ID more than once.
        /// </summary>
        public static bool IsAllConnectedforSamesPDF(List<CII_EL_TBL> cII_EL_TBLs, List<CII_REST_TBL> cII_REST_TBLs, List<CII_BEND_TBL> cII_BEND_TBLs, bool isIncludeNSPipe, out List<int> disConnect_FileIDs, out List<int> disConnect_ElIDs)
        {


            #region  
            disConnect_FileIDs = new List<int>();
            disConnect_ElIDs = new List<int>();
            // Copies are renumbered below, so the caller's elements keep their node numbers. Only
            // the copied fields are read later.
            List<CII_EL_TBL> cII_EL_TBLs1 = new List<CII_EL_TBL>();
            foreach (CII_EL_TBL ana in cII_EL_TBLs)
            {
                cII_EL_TBLs1.Add(new CII_EL_TBL() { EL_ID = ana.EL_ID, EL_REF_FID = ana.EL_REF_FID, EL_FROM = ana.EL_FROM, EL_TO = ana.EL_TO, EL_BENDAUX = ana.EL_BENDAUX, EL_REF_PSIZE = ana.EL_REF_PSIZE });
            }
            if (!isIncludeNSPipe) cII_EL_TBLs1.RemoveAll(r => r.EL_REF_PSIZE == "-1");
            // Joins elements across a restraint. For example, with element 10→20, a restraint at
            // node 20 with connecting node 30, and element 30→40, the second element becomes 20→40
            // and now shares node 20 with the first.
            foreach (CII_REST_TBL rest in cII_REST_TBLs.Where(r => r.REST_CNODE > 0))
            {
                foreach (CII_EL_TBL ana in cII_EL_TBLs1.Where(r => r.EL_FROM == rest.REST_CNODE).ToList())
                {
                    ana.EL_FROM = rest.REST_NODE;
                }
                foreach (CII_EL_TBL ana in cII_EL_TBLs1.Where(r => r.EL_TO == rest.REST_CNODE).ToList())
                {
                    ana.EL_TO = rest.REST_NODE;
                }
            }
            // The join reads the caller's list, not the filtered copy, so bends on elements
            // removed at 77 still move other elements' ends.
            var q = cII_BEND_TBLs.Join(cII_EL_TBLs, r1 => r1.BEND_ID, r2 => r2.EL_BENDAUX, (r1, r2) => new { BEND_REF_NODE = r1.BEND_REF_NODE, BEND_NODE1 = r1.BEND_NODE1, BEND_NODE2 = r1.BEND_NODE2, BEND_NODE3 = r1.BEND_NODE3, EL_ID = r2.EL_ID, EL_REF_FID = r2.EL_REF_FID });
            foreach (var r2B in q)
            {
                // An element ending at the bend's first node is moved to the bend reference node.
                // If that element belongs to another file, the bend element's file and this
                // element's ID are recorded, and the method returns false.
                foreach (CII_EL_TBL ana in cII_EL_TBLs1.Where(r => r.EL_FROM == r2B.BEND_NODE1).ToList())
                {
                    if (ana.EL_REF_FID != r2B.EL_REF_FID) { disConnect_FileIDs.Add(r2B.EL_REF_FID); disConnect_ElIDs.Add(ana.EL_ID); }
                    ana.EL_FROM = r2B.BEND_REF_NODE;
                }
                foreach (CII_EL_TBL ana in cII_EL_TBLs1.Where(r => r.EL_TO == r2B.BEND_NODE1).ToList())
                {
                    if (ana.EL_REF_FID != r2B.EL_REF_FID) { disConnect_FileIDs.Add(r2B.EL_REF_FID); disConnect_ElIDs.Add(ana.EL_ID); }
                    ana.EL_TO = r2B.BEND_REF_NODE;
                }

            }
            List<int> FIDs = new List<int>();
            // Only files with a non-negative ID are checked.
            foreach(var itm in cII_EL_TBLs1.Where(r=>r.EL_REF_FID>=0)) FIDs.Add(itm.EL_REF_FID);
            FIDs=FIDs.Distinct().ToList();
            
            foreach (int fid in FIDs)
            {
                List<int> aaEL_IDs = new List<int>();
                CII_EL_TBL elStart;
                List<CII_EL_TBL> aaTemps ;
                // Starts from an element with a real size when the file has one, so the search
                // does not begin on a "-1" element.
                elStart = cII_EL_TBLs1.FirstOrDefault(r => r.EL_REF_FID == fid && r.EL_REF_PSIZE != "-1");
                if (elStart == null) elStart = cII_EL_TBLs1.First(r => r.EL_REF_FID == fid);
                aaTemps = new List<CII_EL_TBL>();
                aaEL_IDs.Add(elStart.EL_ID);
                // Each pass gathers the end nodes of the collected elements and adds every
                // uncollected element of the same file that touches one of them; the loop stops on
                // a pass that adds nothing. For example, A(1→2), B(2→3), C(5→6): the first pass
                // adds B, the second adds nothing, so C is left out.
                do
                {
                    List<int> nodes = cII_EL_TBLs1.Where(r => r.EL_REF_FID == fid && aaEL_IDs.Contains(r.EL_ID)).Select(r => r.EL_FROM).Union(cII_EL_TBLs1.Where(r => r.EL_REF_FID == fid && aaEL_IDs.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList();
                    aaTemps = cII_EL_TBLs1.Where(r => r.EL_REF_FID == fid && !aaEL_IDs.Contains(r.EL_ID) && (nodes.Contains(r.EL_FROM) || nodes.Contains(r.EL_TO))).ToList();
                    if (aaTemps.Count() > 0) aaEL_IDs.AddRange(aaTemps.Select(r => r.EL_ID));
                } while (aaTemps.Count() > 0);
                // Any element left out marks the file as disconnected. In the example above, C's
                // ID is reported.
                if (aaEL_IDs.Count != cII_EL_TBLs1.Where(r => r.EL_REF_FID == fid).Count()) 
                { disConnect_FileIDs.Add(fid); disConnect_ElIDs.AddRange(cII_EL_TBLs1.Where(r => r.EL_REF_FID == fid && !aaEL_IDs.Contains(r.EL_ID)).Select(r => r.EL_ID)); }
            }

            return disConnect_FileIDs.Count == 0 ? true : false;
            #endregion
        }

        public List<int> GetOverwrappedELIDs(VBOX vBox, bool isExtendedVBox)
        {

            List<int> overwrappedELIDs = new List<int>();
            if (isExtendedVBox)
            {
                // The margin is 3000 per side, or 3000/25.4 (about 118.1) when the unit is inch.
                // This keeps the margin the same physical length in either unit.
                double extendLen = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 3000 / 25.4 : 3000;
                // The enlarged box keeps the original NorthDir and grows on all six bounds.
                VBOX vBox1 = new VBOX(vBox.NorthDir, vBox.EAST1 - extendLen, vBox.EAST2 + extendLen, vBox.NORTH1 - extendLen, vBox.NORTH2 + extendLen, vBox.EL1 - extendLen, vBox.EL2 + extendLen);
                overwrappedELIDs = vBox1.GetOverwrappedELIDs(this.VBoxes, isExtendedVBox: false);
            }
            else
            {
                overwrappedELIDs = vBox.GetOverwrappedELIDs(this.VBoxes, isExtendedVBox: false);
            }
            overwrappedELIDs = overwrappedELIDs.Distinct().ToList();
            return overwrappedELIDs;
        }
        /// <summary>
        /// Collects the overlaps of every box and removes duplicates. An empty input gives an empty
        /// list.
        /// </summary>
        public List<int> GetOverwrappedELIDs(List<VBOX> vBoxes_IFC)
        {
            List<int> overwrappedELIDs = new List<int>();
            foreach (var vBox_IFC in vBoxes_IFC)
            {
                List<int> overwraps = new List<int>();
                overwraps = vBox_IFC.GetOverwrappedELIDs(this.VBoxes, isExtendedVBox: false);
                if (overwraps.Count() > 0)
                {
                    overwrappedELIDs.AddRange(overwraps);
                }
            }
            overwrappedELIDs = overwrappedELIDs.Distinct().ToList();

            return overwrappedELIDs;
        }

        /// <summary>
        /// Each PCF list is cleared first, so repeated calls do not add rows twice.
        /// </summary>
        public void CopyPCFTables(bool isPipingOnly)
        {
            PCF_RIGID_TBLs.Clear();
            foreach (CII_RIGID_TBL rgd in CII_RIGID_TBLs)
            {
                PCF_RIGID_TBLs.Add(new CII_RIGID_TBL());
                CII_RIGID_TBL pcf_rgd = (PCF_RIGID_TBLs.Last());
                CII_RIGID_TBL.CopyFieldValues(rgd, pcf_rgd);
            }

            PCF_EL_TBLs.Clear();
            foreach (CII_EL_TBL el in CII_EL_TBLs)
            {
                PCF_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL pcf_el = (PCF_EL_TBLs.Last());
                CII_EL_TBL.CopyFieldValues(el, pcf_el);
                // Records each element's ID as its sort key before the modifications below can add
                // or change elements.
                pcf_el.EL_REF_SORT = pcf_el.EL_ID;
            }


            // The rigid copies are made first because each modification step takes PCF_RIGID_TBLs
            // along with the elements.
            CII_EL_TBL.ModifyDummyConnectRigidElements_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, BendNodes, SuppNodes);

            List<int> aaa = new List<int>();
            CII_EL_TBL.ModifyNonEqRBElementstoNonZeroWgtRB_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, aaa);


            // Starts from the highest EL_RBAUX among the CII elements, or 0 when there are none.
            // It is passed by ref, so the callee can advance it.
            int aaMax = CII_EL_TBLs.Count() > 0 ? CII_EL_TBLs.Max(r => r.EL_RBAUX) : 0;
            CII_EL_TBL.ModifyEquipmentElementstoZeroWgtRB_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs, ref aaMax);


            CII_EL_TBL.ModifyTieRodRBstoZeroWgtRB_PCF(PCF_EL_TBLs, CII_REST_TBLs, PCF_RIGID_TBLs);
            // Equipment is removed only after the earlier steps have converted it.
            if (isPipingOnly)
            {
                CII_EL_TBL.RemoveEquipmentElements_PCF(PCF_EL_TBLs, PCF_RIGID_TBLs);
            }




            PCF_COOR_TBLs.Clear();
            foreach (CII_COOR_TBL coor in CII_COOR_TBLs)
            {
                PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                CII_COOR_TBL pcf_coor = (PCF_COOR_TBLs.Last());
                CII_COOR_TBL.CopyFieldValues(coor, pcf_coor);
            }
            PCF_BEND_TBLs.Clear();
            foreach (CII_BEND_TBL bend in CII_BEND_TBLs)
            {
                PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                CII_BEND_TBL pcf_bend = (PCF_BEND_TBLs.Last());
                CII_BEND_TBL.CopyFieldValues(bend, pcf_bend);
            }
            // Applies only to type-1, non-jacket restraints that have a connecting node. If an
            // element's start matches, only the start is moved; the end is changed only when the
            // start does not match.
            foreach (CII_REST_TBL r1 in CII_REST_TBLs.Where(r => r.REST_TYPE == 1 && r.REST_CNODE > 0 && !r.REST_ISJACKET))
            {
                foreach (CII_EL_TBL ana in PCF_EL_TBLs.Where(r => r.EL_FROM == r1.REST_CNODE || r.EL_TO == r1.REST_CNODE))
                {
                    if (ana.EL_FROM == r1.REST_CNODE) ana.EL_FROM = r1.REST_NODE; else ana.EL_TO = r1.REST_NODE;
                }
            }

        }
    }
}

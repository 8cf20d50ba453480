/*
 * Clears the selected drawing's claim on elements of the report model. The drawing's elements that
 * lie outside its node box, or overlap its volume boxes by under 25 percent, are collected into an
 * ID list. Segment and fitting checks then take some IDs back out. The remaining elements lose
 * their drawing ID, line, area and spec, and so do any nodes, loads and selections that only they
 * used. The handler changes the shared sReport tables in place, so order matters: the list is
 * built, then trimmed, and only then applied, and the handler ends with a connectivity check and
 * list refreshes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using RalleTro;
using RalleTro.Tools;
using PdfSharp.Drawing;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using System.Xml.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using RalleTro.Extensions;
using System.Windows.Controls;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Media.Effects;
using Microsoft.WindowsAPICodePack.Dialogs;


namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : System.Windows.Window
    {
        /// <summary>
        /// Works on the selected item of lstsPDFs and does nothing when none is selected.
        /// </summary>
        public  void CmforlstsPDFs_Clear_Reference_Click(object sender, RoutedEventArgs e)
        {
            SPDF thisSPDF = (SPDF)this.lstsPDFs.SelectedItem;
            #region boundary setup
            // Leaves early when sGenM exists but has no elements or no coordinates, because the
            // Max and Min calls below throw on empty sequences.
            if (thisSPDF == null || (thisSPDF.sGenM != null && (!thisSPDF.sGenM.CII_EL_TBLs.Any() || !thisSPDF.sGenM.CII_COOR_TBLs.Any()))) return;

            // The box is widened by half the largest OD on every side so a pipe whose centreline
            // sits just outside the drawing's node extent still counts as inside. Example: nodes
            // spanning X 0 to 1000 with a max OD of 200 give X1 = -100 and X2 = 1100.
            // Without sGenM there is no box, and the box test below takes no element.
            double element_OD_max = 0, X1 = 0, X2 = 0, Y1 = 0, Y2 = 0, Z1 = 0, Z2 = 0;
            if (thisSPDF.sGenM != null)
            {
                element_OD_max = thisSPDF.sGenM.CII_EL_TBLs.Max(r => r.EL_OD);
                X1 = thisSPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X) - element_OD_max/2;
                X2 = thisSPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X) + element_OD_max / 2;
                Y1 = thisSPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y) - element_OD_max/2;
                Y2 = thisSPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y) + element_OD_max / 2;
                Z1 = thisSPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z) - element_OD_max/2;
                Z2 = thisSPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z) + element_OD_max / 2;
            }

            #endregion

            int fID = thisSPDF.FILE_ID;
            List<int> NODES_Ref = new List<int>();
            List<int> NODES_Exist = new List<int>();
            List<string> strsPSIZES = new List<string>();
            if (thisSPDF.sGenM != null)
            {
                strsPSIZES = thisSPDF.sGenM.CII_EL_TBLs.Select(r => r.EL_REF_PSIZE).Distinct().ToList();
            }
            #region elements deletation

            NODES_Ref.Clear();
            // Joins each element of this drawing to the coordinates of its from and to nodes. An
            // element whose node has no coordinate row drops out here, and duplicate node rows
            // yield duplicate entries.
            var elidlist = this.sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == fID).Join(this.sReport.CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).
                Join(this.sReport.CII_COOR_TBLs, r => r.r1.EL_TO, r3 => r3.COOR_NODE, (r, r3) => new
                {
                    EL_ID = r.r1.EL_ID,
                    EL_OD = r.r1.EL_OD,
                    EL_REF_PSIZE = r.r1.EL_REF_PSIZE,
                    EL_FROM = r.r1.EL_FROM,
                    EL_TO = r.r1.EL_TO,
                    X1 = r.r2.COOR_X, X2 = r3.COOR_X, Y1 = r.r2.COOR_Y, Y2 = r3.COOR_Y, Z1 = r.r2.COOR_Z, Z2 = r3.COOR_Z
                }).ToList();
            List<int> EL_IDs_Ref = new List<int>();
            foreach (var item in elidlist)
            {
                // An element is kept when either end lies inside the box, so only elements with
                // both ends outside go into EL_IDs_Ref. Example: with the box above, and Y and Z
                // inside, an element from X 1200 to X 1050 stays because its end at 1050 is within
                // -100 to 1100.
                if (thisSPDF.sGenM == null || (item.X1 >= X1 && item.X1 <= X2 && item.Y1 >= Y1 && item.Y1 <= Y2 && item.Z1 >= Z1 && item.Z1 <= Z2) || (item.X2 >= X1 && item.X2 <= X2 && item.Y2 >= Y1 && item.Y2 <= Y2 && item.Z2 >= Z1 && item.Z2 <= Z2))
                {

                }
                else
                {
                    EL_IDs_Ref.Add(item.EL_ID);
                }
            }
            if (thisSPDF.sGenM != null)
            {
                var elids = new List<int>();
                foreach (var _item in sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == fID))
                {
                    var V_ARRAY = sReport.VBoxes.Where(r => r.EL_ID == _item.EL_ID).ToList();
                    // Elements that passed the box test can still be added here; IDs already in
                    // EL_IDs_Ref are not added again.
                    var percentage = VBOX.GetOverWrappedVolPercentage(V_ARRAY, thisSPDF.sGenM.VBoxes, false);
                    // Takes an element whose volume boxes overlap the drawing's boxes by under 25
                    // percent; 20 qualifies, while 25 does not.
                    if (percentage < 25 && !EL_IDs_Ref.Contains(_item.EL_ID))
                    {
                        elids.Add(_item.EL_ID);
                    }
                }
                EL_IDs_Ref.AddRange(elids);

            }

            // Copies the drawing ID from each CII element onto the PCF element with the same EL_ID
            // wherever they differ, so both tables agree before the PCF side is used.
            var join = this.sReport.PCF_EL_TBLs.Join(this.sReport.CII_EL_TBLs, r1 => r1.EL_ID, r2 => r2.EL_ID, (r1, r2) => new { r1, r2 }).Where(a => a.r1.EL_REF_FID != a.r2.EL_REF_FID).Select(r => new { EL_TBL = r.r1, EL_REF_FID = r.r2.EL_REF_FID }).ToList();
            foreach (var item in join)
            {
                item.EL_TBL.EL_REF_FID = item.EL_REF_FID;
            }
            // Trims the list segment by segment and restarts the whole scan after every change.
            bool IscontinueLooping = false;
            do
            {
                IscontinueLooping = false;
                // This is a deferred query, so each later Contains call re-reads EL_IDs_Ref and
                // sees the removals.
                var _eLIDs = this.sReport.PCF_EL_TBLs.Where(r => EL_IDs_Ref.Contains(r.EL_ID)).Select(r => r.EL_ID);
                foreach (var r1 in this.sReport.PCF_EL_TBLs.Where(r => EL_IDs_Ref.Contains(r.EL_ID)))
                {
                    // First throws if no segment has this element's EL_REF_SEGNO.
                    var segm = this.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ID == r1.EL_REF_SEGNO).First();
                    var idx = segm.SEGM_ELIDs.IndexOf(r1.EL_ID);
                    // An element at index 0 of its segment, or not found there (-1), is skipped.
                    if (idx > 0 && idx < segm.SEGM_ELIDs.Count())
                    {
                        // Finds the nearest listed element before and after this one within the
                        // same segment.
                        var _indexes = new
                        {
                            idx1 = segm.SEGM_ELIDs.Select((item, index) => new { item, index })
                    .Where(x => x.index < idx && _eLIDs.Contains(x.item))
                    .LastOrDefault(),
                            idx2 = segm.SEGM_ELIDs.Select((item, index) => new { item, index })
                    .Where(x => x.index > idx && _eLIDs.Contains(x.item))
                    .FirstOrDefault()
                        };
                        if (_indexes.idx1 != null && _indexes.idx2 != null)
                        {
                            // Collects the items strictly between those two neighbours that exist
                            // as PCF elements. This always includes r1 itself, so every pass that
                            // gets here removes at least one list entry and the do-while ends.
                            var join1 = segm.SEGM_ELIDs.Select((item, index) => new { item, index })
                .Where(r => r.index > _indexes.idx1.index && r.index < _indexes.idx2.index).Select(r => r.item).Join(this.sReport.PCF_EL_TBLs, r1 => r1, r2 => r2.EL_ID, (r1, r2) => r2);
                            if (join1.Count() > 0)
                            {
                                foreach (var item in join1.ToList())
                                {
                                    EL_IDs_Ref.Remove(item.EL_ID);
                                }
                                IscontinueLooping = true;
                                // Breaks because the list has changed; the do-while then rescans
                                // against the updated list.
                                break;
                            }
                        }
                    }
                }
            }
            while (IscontinueLooping);

            // Refills segments whose ID list is empty from PCF_EL_TBLs. The join below calls
            // First() on the list of each segment of the listed types, and that throws on an empty
            // list.
            foreach (var PCF_SEGM_TBL in this.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ELIDs.Count() == 0))
            {
                PCF_SEGM_TBL.Update_ELIDs(this.sReport.PCF_EL_TBLs);
            }

            #region Stub,Flange,Reducer
            List<int> dummyTypes = new List<int>() { 9, 10, 11, 19, 20, 21 };
            // Pairs each segment of the listed header types with its first element, when that
            // element is still in EL_IDs_Ref.
            var join_F_REST_T = this.sReport.PCF_SEGM_TBLs.Where(r => dummyTypes.Contains(r.SEGM_HEADERTYPE)).Join(this.sReport.PCF_EL_TBLs.Where(r => EL_IDs_Ref.Contains(r.EL_ID)), r1 => r1.SEGM_ELIDs.First(), r2 => r2.EL_ID, (r1, r2) => new { SEGM_ID = r1.SEGM_ID, SEGM_SNODE = r1.SEGM_SNODE, SEGM_HEADERTYPE = r1.SEGM_HEADERTYPE, EL_FROM = r2.EL_FROM, EL_ID = r2.EL_ID });
            foreach (var i in join_F_REST_T.ToList())
            {
                // Finds elements of the same segment that are not in the list and touch the first
                // element's from node. If any exist, the first element is taken out of the
                // reference list.
                var connected = this.sReport.PCF_EL_TBLs.Where(r1 => (r1.EL_FROM == i.EL_FROM || r1.EL_TO == i.EL_FROM) && r1.EL_REF_SEGNO == i.SEGM_ID && !EL_IDs_Ref.Contains(r1.EL_ID));

                if (connected.Count() > 0)
                {
                    foreach (var el in this.sReport.PCF_EL_TBLs.Where(r1 => r1.EL_ID == i.EL_ID))
                    {
                        EL_IDs_Ref.Remove(el.EL_ID);
                    }
                }
                else
                {
                    // branch bend connected to the dummy element
                    connected = this.sReport.CII_BEND_TBLs.Where(r1 => this.sReport.PCF_EL_TBLs.Where(r2 => r2.EL_BENDAUX == r1.BEND_ID).Count() == 1).Join(this.sReport.PCF_EL_TBLs.Where(r2 => CII_EL_TBL.IsDummyNode(new List<CII_EL_TBL> { r2 }, r2.EL_TO) && r2.EL_REF_AREA != "_" && r2.EL_TO == i.EL_FROM), r1 => r1.BEND_ID, r2 => r2.EL_BENDAUX, (r1, r2) => r2);
                    // The fallback looks for bends used by exactly one PCF element and joins them
                    // to PCF elements that end on a dummy node at this from node and have an area
                    // other than "_". A match also takes the first element out of the list.
                    if (connected.Count() > 0)
                    {
                        foreach (var el in this.sReport.PCF_EL_TBLs.Where(r => r.EL_ID == i.EL_ID))
                        {
                            EL_IDs_Ref.Remove(el.EL_ID);
                        }
                    }
                }
            }
            #endregion

            // Gathers the nodes still used by any element outside the list. It is built once,
            // after all trimming, so the loop below tests against the final list.
            NODES_Exist = this.sReport.CII_EL_TBLs.Where(r => !EL_IDs_Ref.Contains(r.EL_ID)).Select(r => r.EL_FROM).Union(this.sReport.CII_EL_TBLs.Where(r => !EL_IDs_Ref.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList();
            foreach (var eL_TBL in this.sReport.CII_EL_TBLs.Where(r => EL_IDs_Ref.Contains(r.EL_ID)))
            {
                #region Element Updation
                eL_TBL.EL_REF_FID = -1;
                eL_TBL.EL_REF_LINENO = "_";
                eL_TBL.EL_REF_AREA = "_";
                eL_TBL.EL_REF_PIPESPEC = "_";
                // A node shared with a kept element is not added, so it keeps its coordinate and
                // loads.
                if (!NODES_Exist.Contains(eL_TBL.EL_FROM)) NODES_Ref.Add(eL_TBL.EL_FROM);
                if (!NODES_Exist.Contains(eL_TBL.EL_TO)) NODES_Ref.Add(eL_TBL.EL_TO);
                if (eL_TBL.EL_BENDAUX > 0)
                {
                    var BEND_TBL = this.sReport.CII_BEND_TBLs.Where(r => r.BEND_ID == eL_TBL.EL_BENDAUX).First();
                    // Bend nodes are added whenever they are non-zero, without the NODES_Exist
                    // check.
                    if (BEND_TBL.BEND_NODE1 != 0) NODES_Ref.Add(BEND_TBL.BEND_NODE1);
                    if (BEND_TBL.BEND_NODE2 != 0) NODES_Ref.Add(BEND_TBL.BEND_NODE2);
                    if (BEND_TBL.BEND_NODE3 != 0) NODES_Ref.Add(BEND_TBL.BEND_NODE3);

                }
                // Marks the drawing for update as soon as any element loses its reference.
                if (!thisSPDF.IsTobeUpdated) thisSPDF.IsTobeUpdated = true;
                var el3dm = this.sReport.EL_3DMs.Where(r => r.EL_TBL == eL_TBL && r.IsSelected).FirstOrDefault();
                if (el3dm != null) el3dm.IsSelected = false;
                #endregion
            }
            // A node shared by two cleared elements is added twice above; Distinct removes the
            // repeats.
            NODES_Ref = NODES_Ref.Distinct().ToList();
            foreach (var item in this.sReport.CII_COOR_TBLs.Where(r => NODES_Ref.Contains(r.COOR_NODE)))
            {
                // COOR_FID -1 detaches the coordinate from any drawing, in step with EL_REF_FID -1
                // on the elements.
                item.COOR_FID = -1;
            }
            foreach (var item in this.sReport.LOADS_TBLs.Where(r => NODES_Ref.Contains(r.NODE)))
            {
                item.LINEAREA = "_";
                item.LINENO = "_";
                item.LINEPIPESPEC = "_";
                item.ISONAME = "_";
            }
            foreach (var r1 in NODES_Ref)
            {
                var supp = this.sReport.SUPP_3DMs.Where(r => r.NODE == r1 && r.IsSelected).FirstOrDefault();
                if (supp != null) supp.IsSelected = false;
            }
            #endregion

            string StrMsg = "";
            MessageBoxResult messageBoxResult = System.Windows.MessageBoxResult.Cancel;
            this.sReport.IsInclude_NSNPS = config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool();
            List<int> _allIDs;
            List<int> disconnectedElIDs;
            // Checks connectivity over the whole model and returns _allIDs and disconnectedElIDs.
            // The user is asked only when _allIDs holds this drawing's FILE_ID.
            if (!SReport.IsAllConnectedforSamesPDF(this.sReport.CII_EL_TBLs, this.sReport.CII_REST_TBLs, this.sReport.CII_BEND_TBLs, true,out _allIDs,out disconnectedElIDs))
            {
                if (_allIDs.Contains(thisSPDF.FILE_ID))
                {
                    StrMsg = "Do you want to select disconnected elements?";
                    messageBoxResult = System.Windows.MessageBox.Show(StrMsg, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                }              
            }
            lstsPDFs.Items.Refresh();
            frmSReportPlotView.lstsPDFs.Items.Refresh();
            lstEL.Items.Refresh();

            // OK selects the disconnected elements in lstEL and clears support selections.
            if (messageBoxResult == System.Windows.MessageBoxResult.OK)
            {
                this.lstEL.SelectedItems.Clear();
                foreach (var item in this.sReport.EL_3DMs.Where(r => disconnectedElIDs.Contains(r.EL_ID)))
                {
                    this.lstEL.SelectedItems.Add(item);
                }
                foreach (var item in this.sReport.SUPP_3DMs.Where(r => r.IsSelected))
                {
                    item.IsSelected = false;
                }
            }
            else
            {               
                // This branch runs both when no question was asked and when the user cancelled.
                // The count is the number of entries left in EL_IDs_Ref after all trimming.
                if(EL_IDs_Ref.Count()>0) StrMsg = String.Format("{0} elements have been converted to reference.", EL_IDs_Ref.Count());
                else StrMsg = String.Format("No element has been converted to reference.");

                System.Windows.MessageBox.Show(StrMsg, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                frmSReportPlotView.LstsPDFs_SelectionChanged(null,null);
                // Setting ItemsSource to null first makes the list rebind to EL_3DMs.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = this.sReport.EL_3DMs;            
            }

            grdLoads.Items.Refresh();
            // The drawing counts as matching the report only while at least one element still
            // carries its FILE_ID.
            if (this.sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == fID).Count() == 0)
                thisSPDF.IsMatchwithSReport = false;
            else
                thisSPDF.IsMatchwithSReport = true;
            IssPDFChanged = true;
        }
    }
}

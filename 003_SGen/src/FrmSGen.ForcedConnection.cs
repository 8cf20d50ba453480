/*
 * Applies a forced connection chosen in a segment dialog, then rebuilds the model's segment parts
 * and groups from the result. A Two_Pipes choice merges the second segment into the first, and a
 * tee choice adds a stress-intensification row for the tee node. Every available reference row's
 * SEGM_PART is then recomputed by flood-filling across shared node numbers, and SegGroups is
 * rebuilt from those parts with the largest pipe size and nozzle names for each group. Sort order
 * and node numbers are renumbered whether or not the dialog was confirmed, and the original
 * segment is reselected at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;

using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ADODB;
using RalleTro.Tools;

using System.Data.SqlClient;
using System.Windows.Threading;

using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Forms;
using System.Drawing.Printing;

using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media.Animation;
using System.IO.Compression;

using Microsoft.Win32;

using HelixToolkit.Wpf;


using System.Text.RegularExpressions;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using System.Security.RightsManagement;
using System.Windows.Forms.Design;

using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Microsoft.Win32.SafeHandles;
using RalleTro.Extensions;
using Path = System.IO.Path;
using Cursors = System.Windows.Input.Cursors;
using Window = System.Windows.Window;
using Point = System.Windows.Point;
using ListBox = System.Windows.Controls.ListBox;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;
using CheckBox = System.Windows.Controls.CheckBox;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using Size = System.Windows.Size;
using Button = System.Windows.Controls.Button;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        public void cmdForcedConnection_Click(object sender, RoutedEventArgs e)
        {
            // xxx has two jobs: in the grouping loop it counts rows newly joined to the current
            // part, and at the end it is the running SEGM_SORT counter.
            int xxx;
            int sEGM_PART;
            int cOUNT;
            cOUNT = 0;
            xxx = 0;
            // At least one item must be selected in lstSEGM, or indexing SelectedItems[0] throws.
            var sEGM_ID = ((Segment)lstSEGM.SelectedItems[0]).SEGM_ID;
            var seg1 = new Segment();
            var seg2 = new Segment();

            // The dialog gets the selected ID and the plot form; after it closes, IsYes,
            // selected_Connection_Type, SEGM_ID2, TEE_NODE, TEE_TYPE and EL_ID are read from it.
            var frm = new FrmSegment_ForcedConnection(sGen_3D)
            {
                SEGM_ID = sEGM_ID,
                frmSGenPLOT = this.frmSGenPlot
            };

            frm.ShowDialog();
            if (frm.IsYes)
            {
            var selectedConnection_Type = frm.selected_Connection_Type;
                
                if (selectedConnection_Type == Connection_Types.Two_Pipes)
                {
                    // First() requires both IDs to exist in Segments; seg1 keeps its ID after
                    // absorbing seg2, so the reselection at the end still finds it.
                    seg1 = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    seg2 = sGen_3D.Segments.Where(r => r.SEGM_ID == frm.SEGM_ID2).First();

                    seg1.MergeWith(seg2);
                    sGen_3D.Segments.Remove(seg2);
                }
                else if (selectedConnection_Type == Connection_Types.Tee_Bend_PipePass)
                {
                    seg1 = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
                    seg1.Update();
                    seg2 = null;

                    // The new SIFS_ID is one past the current maximum, so IDs 3 and 7 give 8, and
                    // an empty table starts at 1.
                    var Max_SIFS_ID = (sGen_3D.CII_SIFS_TBLs.Count == 0) ? 1 : sGen_3D.CII_SIFS_TBLs.Max(r => r.SIFS_ID) + 1;
                    sGen_3D.CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                    {
                        SIFS_ID = Max_SIFS_ID,
                        SIFS_REF_NODE = frm.TEE_NODE,
                        SIFS_REF_TYPECODE = RalleTro.Tools.MyFunctions.GetTEECode(frm.TEE_TYPE)
                    });
                }


                // All parts are set back to 0, which marks a row as not yet grouped, so grouping
                // starts from scratch after the change in connections.
                var REF_SEGM_TBLs = sGen_3D.REF_SEGM_TBLs.Select(r => r);
                foreach (var V in REF_SEGM_TBLs)
                {
                    V.SEGM_PART = 0;
                }


                sEGM_PART = 0;

                // Flood fill: seed a part with one row, then keep pulling in unassigned rows
                // connected to any row of that part until none remain, then seed the next part.
                do
                {
                    // xxx is 0 on the first pass, or when the last scan of the part found no new
                    // neighbours, so a new part starts from the lowest-sort unassigned row.
                    if (xxx == 0)
                    {
                        var P1 = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == 0)
                            .OrderBy(r => r.SEGM_SORT).FirstOrDefault();
                        if (P1 != null)
                        {
                            sEGM_PART += 1;
                            P1.SEGM_PART = sEGM_PART;
                        }
                        else
                        {
                            break;
                        }
                    }


                    var kk = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == sEGM_PART)
                        .OrderBy(r => r.SEGM_SORT);
                    foreach (var r0 in kk)
                    {
                        xxx = 0;

                        // SEGM_MEMO holds node numbers between hyphens, and a row joins if either
                        // row's start or end node appears in the other's memo; with memo
                        // "-10-20-", node 20 matches "-20-" while node 2 does not match.
                        var doc = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL &&
                                r.SEGM_PART == 0 && r.SEGM_ID != r0.SEGM_ID &&
                                ((r0.SEGM_MEMO.Contains("-" + r.SEGM_SNODE.ToString() + "-") ||
                                 r0.SEGM_MEMO.Contains("-" + r.SEGM_ENODE.ToString() + "-")) ||
                                 r.SEGM_MEMO.Contains("-" + r0.SEGM_SNODE.ToString() + "-") ||
                                 r.SEGM_MEMO.Contains("-" + r0.SEGM_ENODE.ToString() + "-")));
                        foreach (var e1 in doc)
                        {
                            xxx++;
                            e1.SEGM_PART = r0.SEGM_PART;
                        }

                        // Header types 09 and 19 also join when their start node plus one is in
                        // r0's memo, e.g. SNODE 14 matches "-15-".
                        var grp = sGen_3D.REF_SEGM_TBLs
                            .Where(r => ((r.SEGM_HEADERTYPE == 09 || r.SEGM_HEADERTYPE == 19) && r.SEGM_REF_AVAIL && r.SEGM_PART == 0 && r.SEGM_ID != r0.SEGM_ID
                                && r0.SEGM_MEMO.Contains("-" + (r.SEGM_SNODE + 1) + "-")));
                        foreach (var e0 in grp)
                        {
                            xxx++;
                            e0.SEGM_PART = r0.SEGM_PART;
                        }

                        // After any additions the scan stops, and the do-loop re-queries the part
                        // so the new members are scanned too; since xxx stays above 0, no new seed
                        // is taken.
                        if (xxx > 0) break;
                    }

                } while (sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART == 0).Count() > 0);

                var P2 = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_PART != 0).Select(r => r.SEGM_PART).Distinct().Count();

                // Rows with header type 0 or 1 are left-joined to the node-name table on start and
                // end node, so a missing name yields "" rather than dropping the row; results are
                // ordered by part, then sort.
                var gR = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && (new[] {0, 1}.Contains(r.SEGM_HEADERTYPE)))
                    .GroupJoin(sGen_3D.REF_NODENAME_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.NNAM_NODE, (r1, r2D) => new {r1, r2D})
                    .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new {a, r2})
                    .GroupJoin(sGen_3D.REF_NODENAME_TBLs, r3 => r3.a.r1.SEGM_ENODE, r3 => r3.NNAM_NODE, (a, r3D) => new {a, r3D})
                    .SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) =>
                        new
                        {
                            PART_node1 = a.a.a.r1.SEGM_PART,
                            SORT_node1 = a.a.a.r1.SEGM_SORT,
                            SEGM_SPSIZE = a.a.a.r1.SEGM_SPSIZE,
                            SEGM_EPSIZE = a.a.a.r1.SEGM_EPSIZE,
                            NOZ_FROM = (a.a.r2 != null ? a.a.r2.NNAM_ORG : ""),
                            NOZ_TO = (r3 != null ? r3.NNAM_ORG : "")
                        }).OrderBy(r => r.PART_node1).ThenBy(r => r.SORT_node1);


                cOUNT = 0;
                // r7 is a placeholder until the first group is created in the loop.
                var r7 = new SegGroup(sGen_3D);
                sGen_3D.SegGroups.Clear();
                foreach (var r0 in gR)
                {
                    // Because gR is ordered by part, a change from the previous part (cOUNT)
                    // starts a new group numbered, named and sorted by that part.
                    if (r0.PART_node1 != cOUNT)
                    {
                        sGen_3D.SegGroups.Add(new SegGroup(sGen_3D));
                        r7 = sGen_3D.SegGroups.Last();

                        r7.GROUP = r0.PART_node1;
                        r7.Group_Name = "Group-" + r0.PART_node1;
                        r7.SORT = r0.PART_node1;

                        // Sizes are compared as integers, so start "4" and end "6" set LPSize to
                        // "6".
                        if (r0.SEGM_SPSIZE.ToInt32() >= r0.SEGM_EPSIZE.ToInt32())
                        {
                            r7.LPSize = r0.SEGM_SPSIZE;
                        }

                        else
                        {
                            r7.LPSize = r0.SEGM_EPSIZE;
                        }

                        r7.NOZ_From = r0.NOZ_FROM;
                        r7.NOZ_To = r0.NOZ_TO;
                    }

                    else
                    {
                        // Later rows of the same group raise LPSize only when one of their sizes
                        // is at least the current value.
                        if (r0.SEGM_SPSIZE.ToInt32() >= r7.LPSize.ToInt32())
                        {
                            r7.LPSize = r0.SEGM_SPSIZE;
                        }

                        if (r0.SEGM_EPSIZE.ToInt32() >= r7.LPSize.ToInt32())
                        {
                            r7.LPSize = r0.SEGM_EPSIZE;
                        }

                        // Nozzle names of a group are joined with "; ", e.g. "N1" then "N2" gives
                        // "N1; N2".
                        if (r0.NOZ_FROM != "")
                        {
                            if (r7.NOZ_From == "")
                            {
                                r7.NOZ_From = r0.NOZ_FROM;
                            }
                            else
                            {
                                r7.NOZ_From = r7.NOZ_From + "; " + r0.NOZ_FROM;
                            }
                        }

                        if (r0.NOZ_TO != "")
                        {
                            if (r7.NOZ_To == "")
                            {
                                r7.NOZ_To = r0.NOZ_TO;
                            }
                            else
                            {
                                r7.NOZ_To = r7.NOZ_To + "; " + r0.NOZ_TO;
                            }
                        }
                    }

                    cOUNT = r0.PART_node1;
                }

                r7 = sGen_3D.SegGroups.Where(r => r.Group_Name == "Group-Equipment").FirstOrDefault();

                // An equipment group is added only when none exists and at least one available
                // equipment row is present.
                if (r7 == null && sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART).Count() > 0)
                {
                    sGen_3D.SegGroups.Add(new SegGroup(sGen_3D));
                    r7 = sGen_3D.SegGroups.Last();
                    // GROUP and SORT are set one past the current maxima, which places the
                    // equipment group last.
                    int seg = sGen_3D.SegGroups.Max(r => r.GROUP) + 1;
                    r7.GROUP = seg;
                    r7.Group_Name = "Group-Equipment";
                    r7.SORT = sGen_3D.SegGroups.Max(r => r.SORT) + 1;
                    r7.IsValid = true;
                }

                var gr = sGen_3D.Segments.OrderBy(r => r.SEGM_TBL.SEGM_SORT);
                foreach (var r6 in gr)
                {
                    // Equipment segments take the GROUP of the last group in the list, which is
                    // the equipment group whenever one was just added.
                    if (r6.SEGM_TBL.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART) r6.SEGM_TBL.SEGM_PART = sGen_3D.SegGroups[sGen_3D.SegGroups.Count - 1].GROUP;
                }
                frmSGenPlot.Show_Flows();



                // A nonzero EL_ID means the dialog produced an element whose 3D visual must be
                // added to the viewport.
                if (frm.EL_ID != 0)
                {
                    var EL1 = sGen_3D.EL_3Ds.Where(r => r.EL_ID == frm.EL_ID).First();
                    frmSGenPlot.MainViewPort.Children.Add(EL1.V3D);

                }


                frmSGenPlot.UpdateElbowElementsPerNewDirection();
                // Hiding and then showing the reference again redraws it against the changed
                // segments, only when that view is enabled and checked.
                if (frmSGenPlot.chkShowReference.IsEnabled && frmSGenPlot.chkShowReference.IsChecked.GetValueOrDefault())
                {
                    frmSGenPlot.Hide_Refernece();
                    frmSGenPlot.UnHide_Refernece();
                }
            }

            // This code and everything below it runs even when the dialog was cancelled.
            Segment.ReOrder_Vent_Dummy(sGen_3D);

            // The IDs are captured with ToList before renumbering, so changing SEGM_SORT does not
            // disturb the order being walked; sorts 2, 5, 9 become 1, 2, 3.
            var s_ID = sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL).OrderBy(r => r.SEGM_SORT).Select(r => r.SEGM_ID).ToList();
            xxx = 0;
            foreach (var r0 in s_ID)
            {
                xxx++;
                sGen_3D.REF_SEGM_TBLs.Where(r => r.SEGM_ID == r0).First().SEGM_SORT = xxx;
            }
            
            string Err_Msg = "";
            // On an error message the method returns, skipping the support reset, list refresh,
            // reselection and timer start.
            sGen_3D.Segments_NewNodeNumbers(ref Err_Msg);
            if (Err_Msg != "")
            {
                MessageBox.Show(Err_Msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            sGen_3D.ResetSupport(frmSGenPlot);
            Lists_Update();

            // The originally selected segment is looked up again by ID and reselected after
            // Lists_Update.
            var ss = sGen_3D.Segments.Where(r => r.SEGM_ID == sEGM_ID).First();
            ss.IsSelected = true;
            lstSEGM.SelectedItems.Add(ss);


            frmSGenPlot?.timer.Start();
            frmSGenPlot.Show_Nodes(frmSGenPlot.chkViewNode.IsChecked.Value);
        }
                
    }
}

/*
 * When the window first renders, this fills in the colored sign images for the grid headers and
 * filter check boxes. It then runs three progress-reported async phases and assigns a stress file
 * ID to every new sPDF between them. New sPDFs are first linked through their first StressISOIDs
 * entry to a stressed sPDF. Those still without an ID are grouped by geometry: their open pipe
 * ends are matched against end coordinates of files that already have an ID, and when nothing
 * matches, a numbered TBD- group is opened. Open-end boxes left on TBD groups are then tested for
 * overlap against stressed reports, so a whole group can take a real ID, and the remaining TBD
 * numbers are renumbered without gaps. The steps share state through ends_Confirmed,
 * ends_NotConfirmed and ends_NotConfirmedVBox, whose keys all have the form node@FILE_ID@ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace SPDFViewer
{
    /// <summary>
    /// FrmMangeNewsPDFs.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Each phase is awaited in turn, so the status label and progress bar can update between
        /// phases. Later regions read the stress IDs set by earlier ones, so the order of the
        /// regions must be kept.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            // Headers and check boxes use the same color for each category: red for layout
            // changed, yellow for support changed, green for unchanged, and blue for not found or
            // first.
            this.grdVNew_Col_LayoutChanged.Header = new Image() { Source = RalleTro.SPDF.SignRed, Width = 12, Height = 12 };
            this.grdVNew_Col_SupportChanged.Header = new Image() { Source = RalleTro.SPDF.SignYellow, Width = 12, Height = 12 };
            this.grdVNew_Col_NoChanged.Header = new Image() { Source = RalleTro.SPDF.SignGreen, Width = 12, Height = 12 };
            this.grdVNew_Col_NotFound.Header = new Image() { Source = RalleTro.SPDF.SignBlue, Width = 12, Height = 12 }; ;

            // Every control gets its own new Image instance, because a WPF element can have only
            // one visual parent.
            this.chkLayoutChanged_SFile.Content = new Image() { Source = RalleTro.SPDF.SignRed, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkSupportChanged_SFile.Content = new Image() { Source = RalleTro.SPDF.SignYellow, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkNotChanged_SFile.Content = new Image() { Source = RalleTro.SPDF.SignGreen, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkFirst_SFile.Content = new Image() { Source = RalleTro.SPDF.SignBlue, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) }; ;

            this.chkLayoutChanged.Content = new Image() { Source = RalleTro.SPDF.SignRed, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkSupportChanged.Content = new Image() { Source = RalleTro.SPDF.SignYellow, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkNotChanged.Content = new Image() { Source = RalleTro.SPDF.SignGreen, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };
            this.chkFirst.Content = new Image() { Source = RalleTro.SPDF.SignBlue, Width = 12, Height = 12, Margin = new Thickness(0, 2, 0, 0) };

            // A Progress created here captures the UI synchronization context, so ReportProgress
            // runs on the UI thread. The handler is detached after the await, and each later phase
            // gets a fresh instance.
            Progress<RalleTro.ProgressReportModel> progress = new Progress<RalleTro.ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await frmSPDFViewer.ProcessforSelectedNEWISOsvsStress(sPDFs_NEW, progress);
            progress.ProgressChanged -= ReportProgress;

            int yy = 0;
            yy = sPDFs_NEW.Where(r => r.ISOSourceRep == "").Count();

            lblStatus.Text = "Data processing for New sPDFs completed.";

            #region CATEGORIZING ROUTINE : Stress Output with respect to sPDFs_NEW
            // This is an inner join, so new sPDFs with no StressISOIDs, or whose first ID matches
            // no stressed FILE_ID, drop out and keep their current stress file. Only the first
            // StressISOIDs entry is used.
            var rs1 = (from r1 in sPDFs_NEW.Where(r => r.StressISOIDs.Count() > 0)
                       join r2 in sPDFs_STRESSED on r1.StressISOIDs.First() equals r2.FILE_ID
                       select new { sPDF_NEW = r1, StressFileID = r2.StressFileID });

            foreach (var r1 in rs1.ToList())
            {
                // IsTobeUpdated is set only when the stress file actually changes, and it is
                // cleared when the value already matches.
                if (r1.sPDF_NEW.STRESSFILE != r1.StressFileID)
                {
                    r1.sPDF_NEW.STRESSFILE = r1.StressFileID;
                    r1.sPDF_NEW.IsTobeUpdated = true;
                }
                else
                {
                    r1.sPDF_NEW.IsTobeUpdated = false;
                }
            }

            #endregion

            #region FINDING OUT STRESS SYSTN NO : CATEGORIZING ENDPOINTS/VBOX => ends_Confirmed[New], ends_NotConfirmed[no]

            // This dictionary is declared outside the if block because the overlap steps further
            // down use whatever is left in it. It stays empty when no new sPDF lacks an ID.
            Dictionary<string, RalleTro.Tools.VBOX> ends_NotConfirmedVBox = new Dictionary<string, RalleTro.Tools.VBOX>();

            if (sPDFs_NEW.Where(r => r.StressFileID == "").Count() > 0)
            {
                #region BUILD ENDPOINTS DICTIONARYES

                Dictionary<string, Point3D> ends_Confirmed = new Dictionary<string, Point3D>();
                Dictionary<string, Point3D> ends_NotConfirmed = new Dictionary<string, Point3D>();

                // With mm units the limit is zero, so an open end must coincide exactly with an
                // anchor point. Otherwise, points up to 3 apart count as connected.
                double distanceLimit = RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 0 : 3;

                // Anchors come from stressed reports that have an ID. For each segment whose start
                // or end type is 0, the joined coordinate row is keyed node@FILE_ID@StressFileID.
                // Each key must be produced only once, since Dictionary.Add throws
                // ArgumentException on a duplicate.
                foreach (var r2 in sPDFs_STRESSED.Where(r => r.StressFileID != "" && r.sReport != null))
                {

                    foreach (var r2A in r2.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0).Join(r2.sReport.CII_COOR_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.COOR_NODE, (r1, r2) => r2))
                        ends_Confirmed.Add($"{r2A.COOR_NODE}@{r2.FILE_ID}@{r2.StressFileID}", new Point3D(r2A.COOR_X, r2A.COOR_Y, r2A.COOR_Z));

                    foreach (var r2B in r2.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0).Join(r2.sReport.CII_COOR_TBLs, r1 => r1.SEGM_ENODE, r2 => r2.COOR_NODE, (r1, r2) => r2))
                        ends_Confirmed.Add($"{r2B.COOR_NODE}@{r2.FILE_ID}@{r2.StressFileID}", new Point3D(r2B.COOR_X, r2B.COOR_Y, r2B.COOR_Z));
                }


                // New sPDFs that already have an ID contribute anchors in the same way, using
                // their sGenM reference segments.
                foreach (var r2 in sPDFs_NEW.Where(r => r.StressFileID != "" && r.sGenM != null))
                {

                    foreach (var r2A in r2.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0).Join(r2.sGenM.CII_COOR_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.COOR_NODE, (r1, r2) => r2))
                        ends_Confirmed.Add($"{r2A.COOR_NODE}@{r2.FILE_ID}@{r2.StressFileID}", new Point3D(r2A.COOR_X, r2A.COOR_Y, r2A.COOR_Z));

                    foreach (var r2B in r2.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0).Join(r2.sGenM.CII_COOR_TBLs, r1 => r1.SEGM_ENODE, r2 => r2.COOR_NODE, (r1, r2) => r2))
                        ends_Confirmed.Add($"{r2B.COOR_NODE}@{r2.FILE_ID}@{r2.StressFileID}", new Point3D(r2B.COOR_X, r2B.COOR_Y, r2B.COOR_Z));
                }


                // Open ends come from new sPDFs still without an ID. Start ends skip header type
                // 2, and they are also joined to the element that starts at that node to get its
                // reference direction and OD.
                foreach (var r2 in sPDFs_NEW.Where(r => r.StressFileID == "" && r.sGenM != null))
                {

                    var rs2A = r2.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE != 2 && r.SEGM_STYPE == 0).Join(r2.sGenM.CII_COOR_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1 = r1, r2 = r2 }).Join(r2.sGenM.CII_EL_TBLs, seg => seg.r1.SEGM_SNODE, r3 => r3.EL_FROM, (seg, r3) => new { COOR_NODE = seg.r2.COOR_NODE, COOR_X = seg.r2.COOR_X, COOR_Y = seg.r2.COOR_Y, COOR_Z = seg.r2.COOR_Z, EL_REF_VX = r3.EL_REF_VX, EL_REF_VY = r3.EL_REF_VY, EL_REF_VZ = r3.EL_REF_VZ, EL_OD = r3.EL_OD });

                    foreach (var r2A in rs2A)
                    {
                        // The trailing _ marks an unassigned end. If the key already exists, the
                        // first entry is kept and no second box is built.
                        string key = $"{r2A.COOR_NODE}@{r2.FILE_ID}@_";
                        if (ends_NotConfirmed.ContainsKey(key))
                        {
                            var rx = sPDFs_NEW.FirstOrDefault(r => r.FILE_ID == r2.FILE_ID);
                        }
                        else
                        {
                            ends_NotConfirmed.Add(key, new Point3D(r2A.COOR_X, r2A.COOR_Y, r2A.COOR_Z));
                            Point3D pt1 = new Point3D(r2A.COOR_X, r2A.COOR_Y, r2A.COOR_Z);
                            // The box runs from the node backwards, against the element direction,
                            // for three ODs, so it covers the space just outside the open start.
                            // For example, node (0,0,0), direction (1,0,0) and OD 100 give pt2
                            // (-300,0,0).
                            Point3D pt2 = Point3D.Add(pt1, new Vector3D(-3 * r2A.EL_REF_VX * r2A.EL_OD, -3 * r2A.EL_REF_VY * r2A.EL_OD, -3 * r2A.EL_REF_VZ * r2A.EL_OD));
                            ends_NotConfirmedVBox.Add($"{r2A.COOR_NODE}@{r2.FILE_ID}@_", new RalleTro.Tools.VBOX(pt1, pt2, r2A.EL_OD));
                        }
                    }


                    // End ends also accept header type 2 when the segment has a single element,
                    // and they join on EL_TO, the element that ends at that node.
                    var rs2B = r2.sGenM.REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE != 2 || r.SEGM_NUMEL == 1) && r.SEGM_ETYPE == 0).Join(r2.sGenM.CII_COOR_TBLs, r1 => r1.SEGM_ENODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1 = r1, r2 = r2 }).Join(r2.sGenM.CII_EL_TBLs, seg => seg.r1.SEGM_ENODE, r3 => r3.EL_TO, (seg, r3) => new { COOR_NODE = seg.r2.COOR_NODE, COOR_X = seg.r2.COOR_X, COOR_Y = seg.r2.COOR_Y, COOR_Z = seg.r2.COOR_Z, EL_REF_VX = r3.EL_REF_VX, EL_REF_VY = r3.EL_REF_VY, EL_REF_VZ = r3.EL_REF_VZ, EL_OD = r3.EL_OD });

                    foreach (var r2B in rs2B)
                    {
                        string key = $"{r2B.COOR_NODE}@{r2.FILE_ID}@_";
                        if (ends_NotConfirmed.ContainsKey(key))
                        {
                            var rx = sPDFs_NEW.FirstOrDefault(r => r.FILE_ID == r2.FILE_ID);
                        }
                        else
                        {
                            ends_NotConfirmed.Add(key, new Point3D(r2B.COOR_X, r2B.COOR_Y, r2B.COOR_Z));
                            Point3D pt1 = new Point3D(r2B.COOR_X, r2B.COOR_Y, r2B.COOR_Z);
                            // Here the box extends forward along the element direction. For
                            // example, node (0,0,0), direction (0,0,1) and OD 50 give pt2
                            // (0,0,150).
                            Point3D pt2 = Point3D.Add(pt1, new Vector3D(3 * r2B.EL_REF_VX * r2B.EL_OD, 3 * r2B.EL_REF_VY * r2B.EL_OD, 3 * r2B.EL_REF_VZ * r2B.EL_OD));
                            ends_NotConfirmedVBox.Add($"{r2B.COOR_NODE}@{r2.FILE_ID}@_", new RalleTro.Tools.VBOX(pt1, pt2, r2B.EL_OD));
                        }
                    }
                }
                #endregion

                #region UPDATING STRESSSYSTN FOR sPDFs_NEW
                int ii = 0;
                // Each pass either links open ends to anchors in range or, when none are in range,
                // opens a new TBD group. Ends of newly linked files become anchors, so the
                // grouping spreads outward through connected files pass by pass.
                while (sPDFs_NEW.Where(r => r.StressFileID == "").Count() > 0)
                {
                    // Every anchor is paired with every open end, so the cost grows with the
                    // product of the two counts. The distance test includes the limit itself.
                    var rs3 = ends_Confirmed.SelectMany(r1 => ends_NotConfirmed, (r1, r2) => new { r1 = r1, r2 = r2 }).Where(pair => pair.r1.Value.DistanceTo(pair.r2.Value) <= distanceLimit).Select(pair => new { Node_StressID = pair.r1.Key, Node_sPDFID = pair.r2.Key });

                    // rs3 is a deferred query: Count() runs the full cross join, and ToList() runs
                    // it again to take a snapshot, so the dictionaries can be changed inside the
                    // loop.
                    if (rs3.Count() > 0)
                    {
                        foreach (var r3 in rs3.ToList())
                        {
                            // The second key part is the FILE_ID, compared as text. The file takes
                            // the anchor's third key part, which may be a real stress file ID or a
                            // TBD- number.
                            var rx = sPDFs_NEW.FirstOrDefault(r => r.FILE_ID.ToString() == r3.Node_sPDFID.Split('@')[1]);
                            if (rx != null)
                            {
                                rx.STRESSFILE = r3.Node_StressID.Split('@').Last();
                                rx.IsTobeUpdated = true;

                                // All open ends of that file move to the anchors under its new ID,
                                // so the next pass can match neighbors at its other ends. For
                                // example, 7@12@_ becomes 7@12@TBD-0001. The @ on both sides keeps
                                // FILE_ID 12 from matching 112.
                                foreach (var r4 in ends_NotConfirmed.Where(r => r.Key.Contains($"@{rx.FILE_ID}@")).ToList())
                                {
                                    string newKey = $"{r4.Key.Split('@')[0]}@{r4.Key.Split('@')[1]}@{rx.STRESSFILE}";
                                    ends_Confirmed.Add(newKey, r4.Value);
                                    ends_NotConfirmed.Remove(r4.Key);
                                }


                                // The box at the matched end is dropped, since that end is now
                                // connected.
                                ends_NotConfirmedVBox.Remove(r3.Node_sPDFID);

                                // For a TBD group the remaining boxes are kept and relabeled, so
                                // the overlap step below can still give the group a real ID. For a
                                // real ID the boxes are no longer needed.
                                if (rx.STRESSFILE.StartsWith("TBD-"))
                                {
                                    foreach (var r4 in ends_NotConfirmedVBox.Where(r => r.Key.Contains($"@{rx.FILE_ID}@")).ToList())
                                    {
                                        string newKey = $"{r4.Key.Split('@')[0]}@{r4.Key.Split('@')[1]}@{rx.STRESSFILE}";
                                        ends_NotConfirmedVBox.Remove(r4.Key);
                                        ends_NotConfirmedVBox.Add(newKey, r4.Value);
                                    }
                                }
                                else
                                {
                                    foreach (var r4 in ends_NotConfirmedVBox.Where(r => r.Key.Contains($"@{rx.FILE_ID}@")).ToList())
                                    {
                                        ends_NotConfirmedVBox.Remove(r4.Key);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ii += 1;
                        // With nothing in range, the unassigned file that comes first by
                        // Name_sPDF2 seeds a new group with a four-digit number, first TBD-0001,
                        // then TBD-0002.
                        var r3 = sPDFs_NEW.Where(r => r.StressFileID == "").OrderBy(r=>r.Name_sPDF2).First();
                        r3.STRESSFILE = $"TBD-{ii.ToString("0000")}";
                        r3.IsTobeUpdated = true;

                        // Its ends become anchors and its boxes take the TBD suffix, the same as
                        // in the matched case, so neighbors can join this group on later passes.
                        foreach (var r4 in ends_NotConfirmed.Where(r => r.Key.Contains($"@{r3.FILE_ID}@")).ToList())
                        {
                            string newKey = $"{r4.Key.Split('@')[0]}@{r4.Key.Split('@')[1]}@{r3.STRESSFILE}";
                            ends_Confirmed.Add(newKey, r4.Value);
                            ends_NotConfirmed.Remove(r4.Key);
                        }

                        foreach (var r4 in ends_NotConfirmedVBox.Where(r => r.Key.Contains($"@{r3.FILE_ID}@")).ToList())
                        {
                            string newKey = $"{r4.Key.Split('@')[0]}@{r4.Key.Split('@')[1]}@{r3.STRESSFILE}";
                            ends_NotConfirmedVBox.Add(newKey, r4.Value);
                            ends_NotConfirmedVBox.Remove(r4.Key);
                        }
                    }

                }
                #endregion
            }
            #endregion

            #region UPDATING STRESSSYSTN FOR sPDFs_STRESSED

            // Stressed sPDFs without a report are passed on for processing only when their VBox
            // overlaps a remaining open-end box with positive volume. Stressed files away from
            // every open end are skipped.
            List <int> sPDFIDs = new List<int>();
            foreach (var r4 in sPDFs_STRESSED.Where(r=>r.sReport == null))
            {
                if (ends_NotConfirmedVBox.Where(r => r4.VBox.GetOverWrappedVolWith(r.Value) > 0).Count() > 0)
                {
                    sPDFIDs.Add(r4.FILE_ID);
                }
            }

            lblStatus.Text = "Data processing...";
            var _sPDFs = sPDFs_STRESSED.Where(r => sPDFIDs.Contains(r.FILE_ID)).ToList();
            progress = new Progress<RalleTro.ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await this.ProcessforStressedsPDFsAsync(_sPDFs, progress);
            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Data processing completed.";

            #region filling out TBD
            // Each pass removes at least the first entry, either directly or because its key ends
            // with its own suffix, so the loop always ends. The first stressed report whose boxes
            // overlap the entry decides the ID for its whole TBD group.
            while (ends_NotConfirmedVBox.Count() > 0)
            {
                var r4 = ends_NotConfirmedVBox.First();
                var vBOXes = new List<RalleTro.Tools.VBOX>();
                vBOXes.Add(r4.Value);

                var rx = sPDFs_STRESSED.Where(r => r.sReport!=null && RalleTro.Tools.VBOX.GetOverWrappedVolPercentage(vBOXes, r.sReport.VBoxes, false)>0).FirstOrDefault();

                if (rx != null)
                {
                    // Every new sPDF in the group, found by the TBD ID in the third key part,
                    // takes the stressed file's ID. All of the group's boxes are then dropped, so
                    // the group is matched only once.
                    foreach (var r4_B in sPDFs_NEW.Where(r => r.StressFileID == r4.Key.Split('@')[2]).ToList())
                    {
                        r4_B.STRESSFILE = rx.StressFileID;
                        r4_B.IsTobeUpdated = true;
                    }

                    foreach (var r5 in ends_NotConfirmedVBox.Where(r => r.Key.EndsWith($"@{r4.Key.Split('@')[2]}")).ToList())
                    {
                        ends_NotConfirmedVBox.Remove(r5.Key);
                    }
                }
                else
                {
                    ends_NotConfirmedVBox.Remove(r4.Key);
                }
            }
            #endregion

            #region FILL OUT BLANKS
            int jj = 0;
            // The remaining four-digit TBD numbers are renumbered in sorted order with three
            // digits, closing gaps left by merged groups: TBD-0001 and TBD-0003 become TBD-001 and
            // TBD-002. OrderBy buffers the IDs before any renaming, and the new values have length
            // 7, so the Length == 8 test never picks them up again.
            foreach (var r5 in sPDFs_NEW.Where(r => r.StressFileID.StartsWith("TBD-") && r.StressFileID.Length == 8).Select(r => r.StressFileID).Distinct().OrderBy(r => r))
            {
                jj += 1;
                foreach (var r5A in sPDFs_NEW.Where(r => r.StressFileID == r5).ToList())
                {
                    r5A.STRESSFILE = $"TBD-" + jj.ToString("000");
                    r5A.IsTobeUpdated = true;
                }
            }
            #endregion
            #endregion

            // The system list is rebuilt only after all IDs are settled, and the group box headers
            // then show the resulting item counts.
            lblStatus.Text = "Making stress system list in processing...";
            progress = new Progress<RalleTro.ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            await this.UpdatelstSystemsAsync(progress);
            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Making stress systme list completed.";

            yy = sPDFs_NEW.Where(r => r.ISOSourceRep == "").Count();
            yy = sPDFs_STRESSED.Where(r => r.ISOSourceRep == "").Count();

            grpsPDFs_NEW.Header = $"New sPDFs ({lstsPDFs_NEW.Items.Count})";
            grpsPDFs.Header = $"Stressed sPDFs ({lstsPDFs.Items.Count})";
            pbProgress.Value = 0;
            lblStatus.Text = "Select a Stress System";

            // Files flagged IsISOSourceforMultiple are listed by Name_sPDF2 in a dedicated
            // message. When there are none, a plain ready message is shown instead.
            var ISISOSourceforMultipleofNEW = sPDFs_NEW.Where(r => r.IsISOSourceforMultiple).Select(r => r.Name_sPDF2).ToList();

            if (ISISOSourceforMultipleofNEW.Count() > 0)
            {
                RalleTro.SPDF.ShowMessageforIsISOforMultiple(null, ISISOSourceforMultipleofNEW);
            }
            else
            {
                MessageBox.Show("Data is ready.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            int xx = sPDFs_STRESSED.Where(r => r.ISOSourceRep == "").Count();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace SPDFViewer
{
    /// <summary>
    ///  FrmMangeNewsPDFs.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Each processing phase gets its own Progress instance, subscribed before and unsubscribed
        /// after its await, so reports from one phase never reach the handler after it has moved
        /// on.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            // Everything below reads StressFileID, sReport and sGenM on the new sPDFs, so it has
            // to wait until this processing has finished.
            await ProcessforSelectedNEWISOsvsStress(sPDFs_NEW, progress);

            progress.ProgressChanged -= ReportProgress;

            lblStatus.Text = "Data processing for New sPDFs completed.";


            // if statically sucessful analyss is not possible, several check point identify the other stress systems or no associated stress systesm
            //target new SPDF.STRESSFILE check
            //1. check failed sPDF's request element is connected with any sPDFStress request element
            var rs1_1 =
                from r in sPDFs_NEW
                where r.StressISOIDs.Count() > 0
                join r1 in sPDFs_STRESSED
                    on r.StressISOIDs.First() equals r1.FILE_ID
                select new { s1 = r, StressFileID = r1.StressFileID };

            // A new sPDF whose first linked stress ISO is already stressed takes that drawing's
            // StressFileID. IsTobeUpdated is set only when the value actually changes, and cleared
            // when it already matched.
            foreach (var r1_1 in rs1_1.ToList())
            {
                if (r1_1.s1.STRESSFILE != r1_1.StressFileID)
                {
                    r1_1.s1.STRESSFILE = r1_1.StressFileID;
                    r1_1.s1.IsTobeUpdated = true;
                }
                else
                {
                    r1_1.s1.IsTobeUpdated = false;
                }
            }

            // 2. if unresolved sPDF STRESSFILE is remained  (sGenM based run and sHtml sensed some of 0.0, 0.0, 0.0 points of end)
            var ends_NotConfirmedVBox = new Dictionary<string, VBOX>();
            // The whole end-point matching only runs when at least one new sPDF is still without a
            // stress file.
            if (sPDFs_NEW.Where(r => r.StressFileID == "").Count() > 0)
            {
                // 2.1 Grouping all the confirmed and not confirmed End points
                var ends_Confirmed = new Dictionary<string, Point3D>();
                var ends_NotConfirmed = new Dictionary<string, Point3D>();

                // distance limit for treating end points as identical depends on the length unit
                var distanceLimit = EL_PRITERO.UNIT_L == Unit_Ls.MM ? 0 : 3;

                // 2.1.1 from Stressed SPDF '_NEW' and grasp all re lated End points coordinates 
                foreach (var r2_1 in sPDFs_STRESSED.Where(r => r.StressFileID != "" && r.sReport != null))
                {
                    // An end is a segment start or end whose type is 0, joined to its node
                    // coordinates. The keys have the form node@FILE_ID@StressFileID.
                    // Dictionary.Add throws if the same key is produced twice.
                    var rs2_1A = from r in r2_1.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0)
                             join r1 in r2_1.sReport.CII_COOR_TBLs
                                 on r.SEGM_SNODE equals r1.COOR_NODE
                             select r1;

                    foreach (var r2_1A in rs2_1A)
                    {
                        ends_Confirmed.Add(string.Format("{0}@{1}@{2}", r2_1A.COOR_NODE, r2_1.FILE_ID, r2_1.StressFileID), new Point3D(r2_1A.COOR_X, r2_1A.COOR_Y, r2_1A.COOR_Z));
                    }

                    var rs2_1B = from r in r2_1.sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0)
                                 join r1 in r2_1.sReport.CII_COOR_TBLs
                                     on r.SEGM_ENODE equals r1.COOR_NODE
                                 select r1;

                    foreach (var r2_1B in rs2_1B)
                    {
                        ends_Confirmed.Add(string.Format("{0}@{1}@{2}", r2_1B.COOR_NODE, r2_1.FILE_ID, r2_1.StressFileID), new Point3D(r2_1B.COOR_X, r2_1B.COOR_Y, r2_1B.COOR_Z));
                    }
                }

                // New sPDFs that already have a stress file count as confirmed too, using their
                // sGenM tables instead of sReport.
                foreach (var r2_1 in sPDFs_NEW.Where(r => r.StressFileID != "" && r.sGenM != null))
                {
                    var rs2_1A = from r in r2_1.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0)
                                 join r1 in r2_1.sGenM.CII_COOR_TBLs
                                     on r.SEGM_SNODE equals r1.COOR_NODE
                                 select r1;

                    foreach (var r2_1A in rs2_1A)
                    {
                        ends_Confirmed.Add(string.Format("{0}@{1}@{2}", r2_1A.COOR_NODE, r2_1.FILE_ID, r2_1.StressFileID), new Point3D(r2_1A.COOR_X, r2_1A.COOR_Y, r2_1A.COOR_Z));
                    }

                    var rs2_1B = from r in r2_1.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0)
                                 join r1 in r2_1.sGenM.CII_COOR_TBLs
                                     on r.SEGM_ENODE equals r1.COOR_NODE
                                 select r1;

                    foreach (var r2_1B in rs2_1B)
                    {
                        ends_Confirmed.Add(string.Format("{0}@{1}@{2}", r2_1B.COOR_NODE, r2_1.FILE_ID, r2_1.StressFileID), new Point3D(r2_1B.COOR_X, r2_1B.COOR_Y, r2_1B.COOR_Z));
                    }
                }

                // 2.1.2 from 'sGenM' item, selecting sGenM Spool End points 
                //       all these points should not in the dictionary of confirmed End Points (this means sGenM file is the only stress file for the target sPDF below)
                foreach (var r2_1 in sPDFs_NEW.Where(r => r.StressFileID == "" && r.sGenM != null))
                {
                    // Start ends are taken only from segments whose header type is not 2. The end
                    // ends below also accept header type 2 when the segment has exactly one
                    // element. The join on CII_EL_TBLs supplies the element direction and OD used
                    // to build each end box.
                    var rs2_1A =
                        from seg in r2_1.sGenM.REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE != 2 && r.SEGM_STYPE == 0)
                        join r1 in r2_1.sGenM.CII_COOR_TBLs
                            on seg.SEGM_SNODE equals r1.COOR_NODE
                        join r3 in r2_1.sGenM.CII_EL_TBLs
                            on seg.SEGM_SNODE equals r3.EL_FROM
                        select new { COOR_NODE = r1.COOR_NODE, COOR_X = r1.COOR_X, COOR_Y = r1.COOR_Y, COOR_Z = r1.COOR_Z, EL_REF_VX = r3.EL_REF_VX, EL_REF_VY = r3.EL_REF_VY, EL_REF_VZ = r3.EL_REF_VZ, EL_OD = r3.EL_OD };

                    foreach (var r2_1A in rs2_1A)
                    {
                        // The third key part is "_" until a stress file is known. ContainsKey
                        // skips a node already seen for this file, so the point and its VBOX are
                        // each added once.
                        string key = string.Format("{0}@{1}@_", r2_1A.COOR_NODE, r2_1.FILE_ID);
                        if (!ends_NotConfirmed.ContainsKey(key))
                        {
                            ends_NotConfirmed.Add(key, new Point3D(r2_1A.COOR_X, r2_1A.COOR_Y, r2_1A.COOR_Z));
                            var pt1 = new Point3D(r2_1A.COOR_X, r2_1A.COOR_Y, r2_1A.COOR_Z);
                            // The box reaches back into the pipe from a start node, three ODs
                            // along the reversed element reference vector. Example: OD 100 with
                            // vector (1,0,0) at (0,0,0) gives pt2 = (-300,0,0). End nodes at line
                            // 155 extend forward instead.
                            var pt2 = Point3D.Add(pt1, new Vector3D(-3 * r2_1A.EL_REF_VX * r2_1A.EL_OD, -3 * r2_1A.EL_REF_VY * r2_1A.EL_OD, -3 * r2_1A.EL_REF_VZ * r2_1A.EL_OD));
                            ends_NotConfirmedVBox.Add(string.Format("{0}@{1}@_", r2_1A.COOR_NODE, r2_1.FILE_ID), new VBOX(pt1, pt2, r2_1A.EL_OD));
                        }
                    }

                    var rs2_1B =
                        from seg in r2_1.sGenM.REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE != 2 || r.SEGM_NUMEL == 1) && r.SEGM_ETYPE == 0)
                        join r1 in r2_1.sGenM.CII_COOR_TBLs
                            on seg.SEGM_ENODE equals r1.COOR_NODE
                        join r3 in r2_1.sGenM.CII_EL_TBLs
                            on seg.SEGM_ENODE equals r3.EL_TO
                        select new { COOR_NODE = r1.COOR_NODE, COOR_X = r1.COOR_X, COOR_Y = r1.COOR_Y, COOR_Z = r1.COOR_Z, EL_REF_VX = r3.EL_REF_VX, EL_REF_VY = r3.EL_REF_VY, EL_REF_VZ = r3.EL_REF_VZ, EL_OD = r3.EL_OD };

                    foreach (var r2_1B in rs2_1B)
                    {
                        string key = string.Format("{0}@{1}@_", r2_1B.COOR_NODE, r2_1.FILE_ID);
                        if (!ends_NotConfirmed.ContainsKey(key))
                        {
                            ends_NotConfirmed.Add(key, new Point3D(r2_1B.COOR_X, r2_1B.COOR_Y, r2_1B.COOR_Z));
                            var pt1 = new Point3D(r2_1B.COOR_X, r2_1B.COOR_Y, r2_1B.COOR_Z);
                            var pt2 = Point3D.Add(pt1, new Vector3D(3 * r2_1B.EL_REF_VX * r2_1B.EL_OD, 3 * r2_1B.EL_REF_VY * r2_1B.EL_OD, 3 * r2_1B.EL_REF_VZ * r2_1B.EL_OD));
                            ends_NotConfirmedVBox.Add(string.Format("{0}@{1}@_", r2_1B.COOR_NODE, r2_1.FILE_ID), new VBOX(pt1, pt2, r2_1B.EL_OD));
                        }
                    }
                }

                // 2.1.3 find and create stressFiles with confirmed EndPoint which is within 3(MM) or 3 INCH
                //       then remote point of target sPDF_NEW is required to find out
                int ii = 0;
                do
                {
                    // This is a full cross product of confirmed and unconfirmed ends, so its cost
                    // grows with the product of the two dictionary sizes.
                    var rs3_1 = (from pair in ends_Confirmed.SelectMany(r1 => ends_NotConfirmed, (r1, r2) => new { r1, r2 })
                                 where pair.r1.Value.DistanceTo(pair.r2.Value) <= distanceLimit
                                 select new { Node_StressID = pair.r1.Key, Node_sPDFID = pair.r2.Key }).ToList();

                    if (rs3_1.ToList().Count() > 0)
                    {
                        // 2.1.3.1 if sPDF_NEW is in the list, set stressfile and remove ends_notconfirmed keys
                        foreach (var r3_1 in rs3_1.ToList())
                        {
                            // Key part 1 is the FILE_ID of the new sPDF, and part 0 is the node.
                            var r3_1A = (from r in sPDFs_NEW where r.FILE_ID.ToString() == r3_1.Node_sPDFID.Split('@')[1] select r).FirstOrDefault();
                            if (r3_1A != null)
                            {
                                // The last key part of the confirmed end is its StressFileID. That
                                // may be a real stress file or a TBD- name given in an earlier
                                // pass.
                                r3_1A.STRESSFILE = r3_1.Node_StressID.Split('@').Last();
                                r3_1A.IsTobeUpdated = true;

                                // instead of re-run of this stressfile2 (which is different from current running file), stressFile2 items are inactivated then  it will be created new stressFile
                                foreach (var r3_2 in (from r in ends_NotConfirmed where r.Key.Contains(string.Format("@{0}@", r3_1A.FILE_ID)) select r).ToList())
                                {
                                    //stressFileID replace for all ends_NotConfirmed where key.Contains(this stressfile2)
                                    string newKey = r3_2.Key.Split('@')[0] + "@" + r3_2.Key.Split('@')[1] + "@" + r3_1A.STRESSFILE;
                                    ends_Confirmed.Add(newKey, r3_2.Value);
                                    ends_NotConfirmed.Remove(r3_2.Key);
                                }

                                //remove ends_NotconfirmedVbox
                                ends_NotConfirmedVBox.Remove(r3_1.Node_sPDFID);

                                //if stressedfile of new spool is TBD, these items are removed from notconfirmVBOX
                                if (r3_1A.STRESSFILE.StartsWith("TBD-"))
                                {
                                    foreach (var r3_2 in (from r in ends_NotConfirmedVBox where r.Key.Contains(string.Format("@{0}@", r3_1A.FILE_ID)) select r).ToList())
                                    {
                                        string newKey = r3_2.Key.Split('@')[0] + "@" + r3_2.Key.Split('@')[1] + "@" + r3_1A.STRESSFILE;
                                        ends_NotConfirmedVBox.Remove(r3_2.Key);
                                        ends_NotConfirmedVBox.Add(newKey, r3_2.Value);
                                    }
                                }
                                else
                                {
                                    foreach (var r3_2 in (from r in ends_NotConfirmedVBox where r.Key.Contains(string.Format("@{0}@", r3_1A.FILE_ID)) select r).ToList())
                                    {
                                        ends_NotConfirmedVBox.Remove(r3_2.Key);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // in odder to avoid endless loop, stressfile system is automatically created first,
                        // I know actual stressfile should be distigushed by the location of pipe spool, but in most cases, this case is occurred for identical stress system
                        // in above rs3_1_1. this stress file should be generated like *_1T , *_2T ...etc, then it will be elegant, but I skipped that one.
                        ii++;
                        // The loop condition guarantees at least one unresolved sPDF, so First()
                        // cannot throw here. Ordering by Name_sPDF2 makes the choice of seed
                        // repeatable.
                        var r3_1A = (from r in sPDFs_NEW where r.StressFileID == "" orderby r.Name_sPDF2 select r).First();
                        // These temporary names have four digits, "TBD-0001", eight characters in
                        // all. Step 2.4 selects them by that length.
                        r3_1A.STRESSFILE = "TBD-" + ii.ToString("0000");
                        r3_1A.IsTobeUpdated = true;

                        //stressFileID replace for all ends_NotConfirmed where key.Contains(this stressfile2)
                        foreach (var r3_2 in (from r in ends_NotConfirmed where r.Key.Contains(string.Format("@{0}@", r3_1A.FILE_ID)) select r).ToList())
                        {
                            string newKey = r3_2.Key.Split('@')[0] + "@" + r3_2.Key.Split('@')[1] + "@" + r3_1A.STRESSFILE;
                            ends_Confirmed.Add(newKey, r3_2.Value);
                            ends_NotConfirmed.Remove(r3_2.Key);
                        }

                        // 2.1.3 3 find and create stressFiles for items of sPDFNEW_
                        foreach (var r3_2 in (from r in ends_NotConfirmedVBox where r.Key.Contains(string.Format("@{0}@", r3_1A.FILE_ID)) select r).ToList())
                        {
                            string newKey = r3_2.Key.Split('@')[0] + "@" + r3_2.Key.Split('@')[1] + "@" + r3_1A.STRESSFILE;
                            ends_NotConfirmedVBox.Add(newKey, r3_2.Value);
                            ends_NotConfirmedVBox.Remove(r3_2.Key);
                        }
                    }


                } while (sPDFs_NEW.Where(r => r.StressFileID == "").Count() > 0);
            }


            // when previous process is finished, some of stressFiles are missed due to only one stresstile system, in this case  remained sPDFs_NEW have STRESSFILE = "" , these items should be assigned one or several stresssystems, generally these stresssystems are associated with stressed vbox of sPDFs_STRESSED 
            // 2.1 step check the stress system of every STRESSED system to END_Nodes_NotConfimedVBox
            var sPDFIDs = new List<int>();
            // Only stressed drawings without an sReport are checked. Those whose VBox overlaps a
            // remaining unconfirmed box are reprocessed next, so that they get an sReport.
            foreach (var r4_1 in sPDFs_STRESSED.Where(r => r.sReport == null))
            {
                if (ends_NotConfirmedVBox.Where(r => r4_1.VBox.GetOverWrappedVolWith(r.Value) > 0).Count() > 0)
                {
                    sPDFIDs.Add(r4_1.FILE_ID);
                }
            }

            // 2.2 run the stressed spool pipe again and re-generate sReport and vbox and Confimed vbox
            lblStatus.Text = "Data processing...";
            var _sPDFs = sPDFs_STRESSED.Where(r => sPDFIDs.Contains(r.FILE_ID)).ToList();
            progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            // Step 2.3 needs the sReport.VBoxes that this processing produces.
            await ProcessforStressedsPDFsAsync(_sPDFs, progress);

            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Data processing completed.";


            // 2.3 and set the stiiFile name
            do
            {
                // The outer check lets the do-while run safely when the dictionary is already
                // empty on entry.
                if (ends_NotConfirmedVBox.Count() > 0)
                {
                    // The third key part is the TBD name. A match moves every new sPDF with that
                    // name onto the stressed file and drops all boxes with that name.
                    var r4_2 = ends_NotConfirmedVBox.First();
                    var vBOXes = new List<VBOX>();
                    vBOXes.Add(r4_2.Value);
                    var s4_2 = sPDFs_STRESSED.Where(r => r.sReport != null && VBOX.GetOverWrappedVolPercentage(vBOXes, r.sReport.VBoxes, false) > 0).FirstOrDefault();

                    if (s4_2 != null)
                    {
                        foreach (var r4_2A in sPDFs_NEW.Where(r => r.StressFileID == r4_2.Key.Split('@')[2]).ToList())
                        {
                            r4_2A.STRESSFILE = s4_2.StressFileID;
                            r4_2A.IsTobeUpdated = true;
                        }

                        foreach (var r4_2A in ends_NotConfirmedVBox.Where(r => r.Key.EndsWith("@" + r4_2.Key.Split('@')[2])).ToList())
                        {
                            ends_NotConfirmedVBox.Remove(r4_2A.Key);
                        }
                    }
                    else
                    {
                        // With no overlap, only this box is removed. This ensures the loop shrinks
                        // the dictionary on every pass and ends.
                        ends_NotConfirmedVBox.Remove(r4_2.Key);
                    }
                }

            } while (ends_NotConfirmedVBox.Count() > 0);


            // 2.4  stress file ID for remained sPDF_NEW is set
            int jj = 0;
            // TBD names still left after step 2.3 are renumbered in sorted order to three digits,
            // "TBD-001" and so on. The new names are seven characters long, so they can never be
            // selected here again.
            foreach (var r5_1 in (from r in sPDFs_NEW where r.StressFileID.StartsWith("TBD-") && r.StressFileID.Length == 8 select r.StressFileID).Distinct().OrderBy(r => r))
            {
                jj++;
                foreach (var r5_1A in sPDFs_NEW.Where(r => r.StressFileID == r5_1).ToList())
                {
                    r5_1A.STRESSFILE = "TBD-" + jj.ToString("000");
                    r5_1A.IsTobeUpdated = true;
                }
            }

            lblStatus.Text = "Making stress system list in processing...";

            progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;

            await UpdatelstSystemsAsync(progress);

            progress.ProgressChanged -= ReportProgress;
            lblStatus.Text = "Making stress systme list completed.";


            grpsPDFs_NEW.Header = string.Format("New sPDFs ({0})", lstsPDFs_NEW.Items.Count);
            grpsPDFs.Header = string.Format("Stressed sPDFs ({0})", lstsPDFs.Items.Count);
            pbProgress.Value = 0;
            lblStatus.Text = "Select a Stress System";

            // When any new sPDF is an ISO source for several systems, that warning is shown in
            // place of the ready message.
            var ISISOSourceforMultipleofNEW = sPDFs_NEW.Where(r => r.IsISOSourceforMultiple).Select(r => r.Name_sPDF2).ToList();
            if (ISISOSourceforMultipleofNEW.Count() > 0)
            {
                SPDF.ShowMessageforIsISOforMultiple(null, ISISOSourceforMultipleofNEW);
            }
            else
            {
                MessageBox.Show("Data is ready.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}

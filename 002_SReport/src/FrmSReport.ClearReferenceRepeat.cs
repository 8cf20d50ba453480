/*
 * Turns elements of the selected file into reference elements and clears their reference data
 * after the user picks "clear reference" on that file. Candidates come from a padded bounding box
 * around the file's geometry and, when that geometry exists, from a low volume-overlap test. They
 * are then pruned by segment scans. Matching element, coordinate and load rows are reset, and the
 * 3D selections of the affected elements and of the supports at their nodes are cleared. Last, a
 * connectivity check runs, and the user may be asked whether to select the disconnected elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Report
{
    public partial class FrmSReport : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Reads and rewrites the shared sReport tables in place, then refreshes the bound lists.
        /// Most filters are predicates held on obj, segmHead or range, so the exact rows each step
        /// touches depend on those members.
        /// </summary>
        public void CmforlstsPDFs_Clear_Reference_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            kx obj = new kx();
            SPDF sPDF = (SPDF)lstsPDFs.SelectedItem;
            if (sPDF == null)
            {
                return;
            }
            // An empty element or coordinate table makes Max or Min throw here. Without sGenM the
            // box stays unset and no element is taken by the box test below.
            double num = 0.0, num2 = 0.0, num3 = 0.0, num4 = 0.0, num5 = 0.0, num6 = 0.0, num7 = 0.0;
            // The box spans the file's coordinates padded by half the largest OD on each side. For
            // example, with X from 0 to 1000 and a max OD of 200, num2..num3 is -100..1100.
            if (sPDF.sGenM != null)
            {
                num = sPDF.sGenM.CII_EL_TBLs.Max((CII_EL_TBL r) => r.EL_OD);
                num2 = sPDF.sGenM.CII_COOR_TBLs.Min((CII_COOR_TBL r) => r.COOR_X) - num / 2.0;
                num3 = sPDF.sGenM.CII_COOR_TBLs.Max((CII_COOR_TBL r) => r.COOR_X) + num / 2.0;
                num4 = sPDF.sGenM.CII_COOR_TBLs.Min((CII_COOR_TBL r) => r.COOR_Y) - num / 2.0;
                num5 = sPDF.sGenM.CII_COOR_TBLs.Max((CII_COOR_TBL r) => r.COOR_Y) + num / 2.0;
                num6 = sPDF.sGenM.CII_COOR_TBLs.Min((CII_COOR_TBL r) => r.COOR_Z) - num / 2.0;
                num7 = sPDF.sGenM.CII_COOR_TBLs.Max((CII_COOR_TBL r) => r.COOR_Z) + num / 2.0;
            }
            obj.fID = sPDF.FILE_ID;
            obj.nODES_Ref = new List<int>();
            obj.nODES_Ref.Clear();
            // Pairs each filtered element with the coordinates of its start and end nodes. Being
            // inner joins, they drop any element whose node has no coordinate row.
            var list3 = (from r1 in sReport.CII_EL_TBLs.Where(obj.fmg)
                         join r2 in sReport.CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                         select new { r1, r2 }
                into a
                join r3 in sReport.CII_COOR_TBLs on a.r1.EL_TO equals r3.COOR_NODE
                select new
                {
                    a.r1.EL_ID,
                    a.r1.EL_OD,
                    a.r1.EL_REF_PSIZE,
                    Node1 = a.r1.EL_FROM,
                    Node2 = a.r1.EL_TO,
                    X1 = a.r2.COOR_X,
                    X2 = r3.COOR_X,
                    Y1 = a.r2.COOR_Y,
                    Y2 = r3.COOR_Y,
                    Z1 = a.r2.COOR_Z,
                    Z2 = r3.COOR_Z
                }).ToList();
            obj.eL_IDs_Ref = new List<int>();
            foreach (var item in list3)
            {
                // Takes elements that start inside the box and end outside it. With the box above,
                // an element from X=1000 to X=1300 qualifies if its start Y and Z are also inside.
                if (sPDF.sGenM != null && item.X1 >= num2 && item.X1 <= num3 && item.Y1 >= num4 && item.Y1 <= num5 && item.Z1 >= num6 && item.Z1 <= num7 && (item.X2 < num2 || item.X2 > num3 || item.Y2 < num4 || item.Y2 > num5 || item.Z2 < num6 || item.Z2 > num7))
                {
                    obj.eL_IDs_Ref.Add(item.EL_ID);
                }
            }
            if (sPDF.sGenM != null)
            {
                List<int> list4 = new List<int>();
                foreach (CII_EL_TBL item2 in sReport.CII_EL_TBLs.Where(obj.flz ?? (obj.flz = obj.fmh)))
                {
                    // Elements whose volume boxes overlap the file's boxes by less than 25 percent
                    // are also taken. These may repeat IDs already added by the box test.
                    if (VBOX.GetOverWrappedVolPercentage(sReport.VBoxes.Where((VBOX r) => r.EL_ID == item2.EL_ID).ToList(), sPDF.sGenM.VBoxes, bTrim: false) < 25.0)
                    {
                        list4.Add(item2.EL_ID);
                    }
                }
                obj.eL_IDs_Ref.AddRange(list4);
            }
            // Copies EL_REF_FID from each CII element onto the PCF element with the same ID
            // wherever they differ. This brings the PCF rows in line before the segment scan reads
            // them.
            var source = from r1 in sReport.PCF_EL_TBLs
                         join r2 in sReport.CII_EL_TBLs on r1.EL_ID equals r2.EL_ID
                         where r1.EL_REF_FID != r2.EL_REF_FID
                         select new { EL_TBL = r1, r2.EL_REF_FID };
            foreach (var item3 in source.ToList())
            {
                item3.EL_TBL.EL_REF_FID = item3.EL_REF_FID;
            }
            bool flag;
            // Repeats full passes until one pass finds no enclosed range with elements; each hit
            // breaks out and restarts the scan.
            do
            {
                flag = false;
                // A deferred query, so each Contains below runs it again against the current PCF
                // table.
                IEnumerable<int> _eLIDs = sReport.PCF_EL_TBLs.Where(obj.fma ?? (obj.fma = obj.fmi)).Select((CII_EL_TBL r) => r.EL_ID);
                foreach (CII_EL_TBL elTbl in sReport.PCF_EL_TBLs.Where(obj.fmb ?? (obj.fmb = obj.fmj)))
                {
                    // First throws if no segment has the element's EL_REF_SEGNO.
                    REF_SEGM_TBL segm = sReport.PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => r.SEGM_ID == elTbl.EL_REF_SEGNO).First();
                    int idx = segm.SEGM_ELIDs.IndexOf(elTbl.EL_ID);
                    // idx is -1 when the element is not in the segment and 0 when it comes first;
                    // both have no earlier neighbour, so they are skipped.
                    if (idx <= 0 || idx >= segm.SEGM_ELIDs.Count())
                    {
                        continue;
                    }
                    lc range = new lc();
                    // Nearest earlier and nearest later members of _eLIDs around idx. For IDs
                    // [5,6,7,8] with the element 7 at idx 2, and 5 and 8 in the set, idx1 is (5,0)
                    // and idx2 is (8,3).
                    range.idx1 = (from x in segm.SEGM_ELIDs.Select((int item, int index) => new cf<int, int>(item, index)).Where((cf<int, int> x) => x.index < idx && _eLIDs.Contains(x.item))
                                  select x).LastOrDefault();
                    range.idx2 = (from x in segm.SEGM_ELIDs.Select((int item, int index) => new cf<int, int>(item, index)).Where((cf<int, int> x) => x.index > idx && _eLIDs.Contains(x.item))
                                  select x).FirstOrDefault();
                    if (range.idx1 == null || range.idx2 == null)
                    {
                        continue;
                    }
                    // Picks the segment entries chosen by range.fmz and maps them to PCF element
                    // rows; their IDs leave the reference list.
                    IEnumerable<CII_EL_TBL> enumerable = segm.SEGM_ELIDs.Select((int item, int index) => new cf<int, int>(item, index)).Where(range.fmz).Select((cf<int, int> r) => r.item)
                        .Join(sReport.PCF_EL_TBLs, (int r1) => r1, (CII_EL_TBL r2) => r2.EL_ID, (int r1, CII_EL_TBL r2) => r2);
                    if (enumerable.Count() > 0)
                    {
                        foreach (CII_EL_TBL item4 in enumerable.ToList())
                        {
                            obj.eL_IDs_Ref.Remove(item4.EL_ID);
                        }
                        flag = true;
                        break;
                    }
                }
            }
            while (flag);
            // Refilling empty SEGM_ELIDs comes first because the join below keys on
            // SEGM_ELIDs.First(), which throws on an empty list.
            foreach (REF_SEGM_TBL item5 in sReport.PCF_SEGM_TBLs.Where((REF_SEGM_TBL r) => r.SEGM_ELIDs.Count() == 0))
            {
                item5.Update_ELIDs(sReport.PCF_EL_TBLs);
            }
            // Stored on obj before the segment-header join and the ld lookups run.
            obj.dummyTypes = new List<int> { 9, 10, 11, 19, 20, 21 };
            IEnumerable<cg<int, int, int, int, int>> enumerable2 = sReport.PCF_SEGM_TBLs.Where(obj.fmk).Join(sReport.PCF_EL_TBLs.Where(obj.fml), (REF_SEGM_TBL r1) => r1.SEGM_ELIDs.First(), (CII_EL_TBL r2) => r2.EL_ID, (REF_SEGM_TBL r1, CII_EL_TBL r2) => new cg<int, int, int, int, int>(r1.SEGM_ID, r1.SEGM_SNODE, r1.SEGM_HEADERTYPE, r2.EL_FROM, r2.EL_ID));
            foreach (cg<int, int, int, int, int> item6 in enumerable2.ToList())
            {
                // Each ld carries obj and the current tuple, so its predicates can read both.
                // Removals go through segmHead.fna, which is obj itself.
                ld segmHead = new ld();
                segmHead.fna = obj;
                segmHead.r2_1 = item6;
                IEnumerable<CII_EL_TBL> enumerable3 = sReport.PCF_EL_TBLs.Where(segmHead.fnd);
                // Without a direct match, the segment is matched only through bend rows joined on
                // EL_BENDAUX; if there is no such match either, the segment is left as is.
                if (enumerable3.Count() == 0)
                {
                    IEnumerable<CII_EL_TBL> enumerable4 = sReport.CII_BEND_TBLs.Where(segmHead.fnf).Join(sReport.PCF_EL_TBLs.Where(segmHead.fng), (CII_BEND_TBL r1) => r1.BEND_ID, (CII_EL_TBL r2) => r2.EL_BENDAUX, (CII_BEND_TBL r1, CII_EL_TBL r2) => r2);
                    if (enumerable4.Count() <= 0)
                    {
                        continue;
                    }
                    // The x ?? (x = y) form stores the predicate in the field on first use and
                    // reuses it afterwards.
                    foreach (CII_EL_TBL item7 in sReport.PCF_EL_TBLs.Where(segmHead.fnc ?? (segmHead.fnc = segmHead.fnh)))
                    {
                        segmHead.fna.eL_IDs_Ref.Remove(item7.EL_ID);
                    }
                    continue;
                }
                foreach (CII_EL_TBL item8 in sReport.PCF_EL_TBLs.Where(segmHead.fnb ?? (segmHead.fnb = segmHead.fne)))
                {
                    segmHead.fna.eL_IDs_Ref.Remove(item8.EL_ID);
                }
            }

            // Union also removes duplicate start nodes. Nodes in this list are not queued for
            // support deselection, though bend nodes below are queued without this check.
            List<int> uNODES = (from r in sReport.CII_EL_TBLs.Where(obj.fmm)
                select r.EL_FROM).Union(from r in sReport.CII_EL_TBLs.Where(obj.fmn)
                select r.EL_FROM).ToList();
            foreach (CII_EL_TBL item9 in sReport.CII_EL_TBLs.Where(obj.fmc ?? (obj.fmc = obj.fmo)))
            {
                // Clears the element's reference fields to -1 and "_".
                item9.EL_REF_FID = -1;
                item9.EL_REF_LINENO = "_";
                item9.EL_REF_AREA = "_";
                item9.EL_REF_PIPESPEC = "_";
                if (!uNODES.Contains(item9.EL_FROM))
                {
                    obj.nODES_Ref.Add(item9.EL_FROM);
                }

                if (!uNODES.Contains(item9.EL_TO))
                {
                    obj.nODES_Ref.Add(item9.EL_TO);
                }
                if (item9.EL_BENDAUX > 0)
                {
                    // First throws when no bend row has this BEND_ID. Node values of 0 are
                    // skipped.
                    CII_BEND_TBL cII_BEND_TBL = sReport.CII_BEND_TBLs.Where((CII_BEND_TBL r) => r.BEND_ID == item9.EL_BENDAUX).First();
                    if (cII_BEND_TBL.BEND_NODE1 != 0)
                    {
                        obj.nODES_Ref.Add(cII_BEND_TBL.BEND_NODE1);
                    }

                    if (cII_BEND_TBL.BEND_NODE2 != 0)
                    {
                        obj.nODES_Ref.Add(cII_BEND_TBL.BEND_NODE2);
                    }
                    if (cII_BEND_TBL.BEND_NODE3 != 0)
                    {
                        obj.nODES_Ref.Add(cII_BEND_TBL.BEND_NODE3);
                    }
                }
                if (!sPDF.IsTobeUpdated)
                {
                    sPDF.IsTobeUpdated = true;
                }
                // Deselects the element's 3D model, matched by reference to the same row object.
                EL_PRITERO eL_PRITERO = sReport.EL_3DMs.Where((EL_PRITERO r) => (object)r.EL_TBL == (object)item9 && r.IsSelected).FirstOrDefault();
                if (eL_PRITERO != null)
                {
                    eL_PRITERO.IsSelected = false;
                }
            }
            // Bend nodes and shared ends can enter more than once, so duplicates are removed
            // before the support loop.
            obj.nODES_Ref = obj.nODES_Ref.Distinct().ToList();
            foreach (CII_COOR_TBL item10 in sReport.CII_COOR_TBLs.Where(obj.fmd ?? (obj.fmd = obj.fmp)))
            {
                item10.COOR_FID = -1;
            }
            foreach (LOADS_TBL item11 in sReport.LOADS_TBLs.Where(obj.fme ?? (obj.fme = obj.fmq)))
            {
                item11.LINEAREA = "_";
                item11.LINENO = "_";
                item11.LINEPIPESPEC = "_";
                item11.ISONAME = "_";
            }
            foreach (int node in obj.nODES_Ref)
            {
                SUPP_PRITERO sUPP_PRITERO = sReport.SUPP_3DMs.Where((SUPP_PRITERO r) => r.NODE == node && r.IsSelected).FirstOrDefault();
                if (sUPP_PRITERO != null)
                {
                    sUPP_PRITERO.IsSelected = false;
                }
            }
            string text = "";
            // Stays Cancel when no prompt appears, which sends control to the summary-message
            // branch.
            MessageBoxResult messageBoxResult = MessageBoxResult.Cancel;
            sReport.IsInclude_NSNPS = config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool();
            // The prompt appears only if the check fails and this file's ID is among the
            // disconnected ones. obj.disconnectedElIDs is filled here for the later fmf filter.
            if (!SReport.IsAllConnectedforSamesPDF(sReport.CII_EL_TBLs, sReport.CII_REST_TBLs, sReport.CII_BEND_TBLs, bCheckLoad: true, out List<int> disconnectedSPDFs, out obj.disconnectedElIDs) && disconnectedSPDFs.Contains(sPDF.FILE_ID))
            {
                text = "Do you want to select disconnected elements?";
                messageBoxResult = MessageBox.Show(text, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            }
            lstsPDFs.Items.Refresh();
            frmSReportPlotView.lstsPDFs.Items.Refresh();
            lstEL.Items.Refresh();
            if (messageBoxResult == MessageBoxResult.OK)
            {
                // Replaces the list selection with the matching element models and clears every
                // selected support.
                lstEL.SelectedItems.Clear();
                foreach (EL_PRITERO item12 in sReport.EL_3DMs.Where(obj.fmf ?? (obj.fmf = obj.fmr)))
                {
                    lstEL.SelectedItems.Add(item12);
                }

                foreach (SUPP_PRITERO item13 in sReport.SUPP_3DMs.Where((SUPP_PRITERO r) => r.IsSelected))
                {
                    item13.IsSelected = false;
                }
            }
            else
            {
                if (obj.eL_IDs_Ref.Count() > 0)
                {
                    // The count is of list entries, so an ID added twice by the box and overlap
                    // tests is counted twice.
                    text = $"{obj.eL_IDs_Ref.Count()} elements have been converted to reference.";
                }
                else
                {
                    text = "No element has been converted to reference.";
                }
                MessageBox.Show(text, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                frmSReportPlotView.LstsPDFs_SelectionChanged(null, null);
                // Setting ItemsSource to null and then back makes the list rebind to EL_3DMs.
                lstEL.ItemsSource = null;
                lstEL.ItemsSource = sReport.EL_3DMs;
            }
            grdLoads.Items.Refresh();

            // The file still matches the report only while at least one element passes obj.fms.
            if (sReport.CII_EL_TBLs.Where(obj.fms).Count() == 0)
            {
                sPDF.IsMatchwithSReport = false;
            }
            else
            {
                sPDF.IsMatchwithSReport = true;
            }
            IssPDFChanged = true;
        }
    }
}

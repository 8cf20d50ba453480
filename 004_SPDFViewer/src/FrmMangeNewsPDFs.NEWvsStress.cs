/*
 * Compares newly selected drawing sets against stressed ones in stages, with one
 * ProgressReportModel carrying progress for the whole run. The first stage refreshes view boxes.
 * The second walks each line number lying above its box and pairs its element ends with those of
 * every linked calculation. It also shifts and rotates the form's dimension rows once, links
 * displacement entries to a node and gathers change points. Later stages collect overlapping
 * stressed sets, reduce the error links on dimension rows and attach loop data to line numbers,
 * then turn the gathered change points into support or layout flags before the list view
 * refreshes.
 */
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit.Wpf;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : System.Windows.Window
    {
        /// <summary>
        /// The stages share the local report, num_sPDFs, ii and progress_before: progress_before is
        /// the base percentage of the current stage and ii counts items within it. Each Task.Run is
        /// awaited before the next stage starts, so stages never overlap. Code between the tasks
        /// resumes on the caller's context after each await.
        /// </summary>
        private async Task ProcessforSelectedNEWISOsvsStress(List<SPDF> sPDFs_NEW, IProgress<ProgressReportModel> progress)
        {
            // An empty list returns before the hourglass is shown, so nothing has to be undone.
            if (sPDFs_NEW.Count() == 0) return;

            ShowHourGlass();
            ProgressReportModel report = new ProgressReportModel();

            int num_sPDFs = 0;
            int ii = 0;
            int progress_before = 0;


            await Task.Run(() =>
            {//First loop
                // Passes null and an empty collection for the extra arguments. It is awaited, so
                // the next stage reads boxes only after this call finishes.
                SPDF.UpdateVBox(viewOptions, this, sPDFs_NEW, null, [], Global.IsOffline, StressReportDataBase.NONE);
            });
            progress_before = 30;

            await Task.Run(() =>
            {
                // Shared by all line numbers and calculations of this stage. HashSet.Add returning
                // false is what filters rows out at the shift step below.
                HashSet<CII_COOR_TBL> dIM_Shifted = new HashSet<CII_COOR_TBL>();
                // Only line numbers that have a drawing set and whose VBox_Z lies above their
                // box's Z2 are walked. ToList snapshots them before the loop.
                lINENO_3Ds.Where(r => r.SPDF != null && r.VBox_Z > r.VBox.Z2).ToList().ForEach(r1 =>
                {
                    // The form's X9_1, Y9_1 and Z9_1 are divided by 12000 and rounded to whole
                    // numbers before matching, so a value of 24000 becomes 2.
                    List<CII_COOR_TBL>? _CII_COOR_TBLs_to = r1.SPDF?.CII_COOR_TBLs?.Where(r => r.Is_PRITERO(Math.Round(this.X9_1 / 12000, 0), Math.Round(this.Y9_1 / 12000, 0), Math.Round(this.Z9_1 / 12000, 0))).ToList();

                    // The element match uses the same rounded coordinates and takes only the first
                    // hit.
                    EL_PRITERO? EL_PRITERO_to = r1.SPDF?.EL_3DMs?.Where(r => r.Is_PRITERO(Math.Round(this.X9_1 / 12000, 0), Math.Round(this.Y9_1 / 12000, 0), Math.Round(this.Z9_1 / 12000, 0))).FirstOrDefault();
                    // When no element matched but the first row has both ends, an element is built
                    // from those ends. Each coordinate is divided by 1000 and written with four
                    // decimals in the current culture, so 12345 becomes 12.3450 where the
                    // separator is a dot.
                    if (EL_PRITERO_to == null && (_CII_COOR_TBLs_to != null && _CII_COOR_TBLs_to.Count > 0 && _CII_COOR_TBLs_to[0].p1 != null && _CII_COOR_TBLs_to[0].p2 != null))
                    {
                        EL_PRITERO_to = new EL_PRITERO("EL", string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p1.X / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p1.Y / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p1.Z / 1000.0),
                            string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p2.X / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p2.Y / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_to[0].p2.Z / 1000.0));
                        EL_PRITERO_to.CII.DIA = _CII_COOR_TBLs_to[0].DIA;
                    }
                    // Appending the first row and then reversing keeps it at index 0 and also puts
                    // it at the end: rows a, b, c become a, b, c, a and then a, c, b, a. Later
                    // steps read index 0 only.
                    if (_CII_COOR_TBLs_to != null && _CII_COOR_TBLs_to.Count > 0)
                    {
                        _CII_COOR_TBLs_to.Add(_CII_COOR_TBLs_to[0]);
                        _CII_COOR_TBLs_to.Reverse();
                    }
                    else
                    {
                        // With no matching rows, the element's own CII becomes the single target
                        // row.
                        if (EL_PRITERO_to != null && EL_PRITERO_to.CII != null)
                        {
                            _CII_COOR_TBLs_to = new List<CII_COOR_TBL>();
                            _CII_COOR_TBLs_to.Add(EL_PRITERO_to.CII);
                        }
                    }

                    // Rows that still have no element, for instance because an end point is
                    // missing, get one built from the drawing set and the first row.
                    if (EL_PRITERO_to == null && _CII_COOR_TBLs_to != null && _CII_COOR_TBLs_to.Count > 0)
                    {
                        EL_PRITERO_to = new EL_PRITERO(r1.SPDF, _CII_COOR_TBLs_to[0], 1);
                    }
                    if (EL_PRITERO_to != null)
                    {
                        // The element's row takes its branch and next links from ComSupNode1 and
                        // NEXT before it is paired with the from side.
                        EL_PRITERO_to.CII.Branch = EL_PRITERO_to.ComSupNode1;
                        EL_PRITERO_to.CII.Next = EL_PRITERO_to.NEXT;
                    }

                    // Each calculation linked through sGenM is searched for rows and elements
                    // matching this line number's X9, Y9 and Z9 from outside. These form the from
                    // side that is paired with the to side found above.
                    r1.SPDF.sGenM.CALCS.ForEach(sCalc =>
                    {
                        List<CII_COOR_TBL>? _CII_COOR_TBLs_from = sCalc.SPDF?.CII_COOR_TBLs?.Where(r => r.IS_MatchedfromOuter(r1.X9, r1.Y9, r1.Z9)).ToList();
                        EL_PRITERO? EL_PRITERO_from = sCalc.SPDF?.EL_3DMs?.Where(r => r.IS_MatchedfromOuter(r1.X9, r1.Y9, r1.Z9)).FirstOrDefault();
                        if (EL_PRITERO_from == null && (_CII_COOR_TBLs_from != null && _CII_COOR_TBLs_from.Count > 0 && _CII_COOR_TBLs_from[0].p1 != null && _CII_COOR_TBLs_from[0].p2 != null))
                        {
                            EL_PRITERO_from = new EL_PRITERO("EL", string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p1.X / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p1.Y / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p1.Z / 1000.0),
                                string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p2.X / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p2.Y / 1000.0), string.Format("{0:F4}", _CII_COOR_TBLs_from[0].p2.Z / 1000.0));
                            EL_PRITERO_from.CII.DIA = _CII_COOR_TBLs_from[0].DIA;
                        }
                        // Here the rows are only reversed, so index 0 is the last match. A missing
                        // list becomes empty so the pairing check below can test it like any
                        // other.
                        if (_CII_COOR_TBLs_from != null) { _CII_COOR_TBLs_from.Reverse(); } else { _CII_COOR_TBLs_from = new List<CII_COOR_TBL>(); }
                        if (EL_PRITERO_from == null && _CII_COOR_TBLs_from != null && _CII_COOR_TBLs_from.Count > 0)
                        {
                            EL_PRITERO_from = new EL_PRITERO(sCalc.SPDF, _CII_COOR_TBLs_from[0], 1);
                        }
                        if (EL_PRITERO_from != null)
                        {
                            EL_PRITERO_from.CII.Branch = EL_PRITERO_from.ComSupNode1;
                            EL_PRITERO_from.CII.Next = EL_PRITERO_from.NEXT;
                        }
                        // The first matching row, not the reversed index 0, is used for the
                        // distance. When no row matches and no from element exists either, a
                        // placeholder row is made at the line number's point, with a zero second
                        // end and the final flag set to true.
                        CII_COOR_TBL? cng_CII_COOR_TBL_from = sCalc.SPDF?.CII_COOR_TBLs?.Where(r => r.IS_MatchedfromOuter(r1.X9, r1.Y9, r1.Z9)).FirstOrDefault();
                        if (cng_CII_COOR_TBL_from == null && r1.SPDF != null)
                        {
                            if (EL_PRITERO_from == null) cng_CII_COOR_TBL_from = new CII_COOR_TBL(r1.SPDF, r1.X9, r1.Y9, r1.Z9, 0, 0, 0, true);
                        }
                        if (cng_CII_COOR_TBL_from != null)
                        {
                            r1.CII_COOR_TBL_from = cng_CII_COOR_TBL_from;
                            // Coordinates are scaled down by 12000 for the distance and the result
                            // is scaled back up and rounded to a whole unit, so OtherDistance is
                            // in the same units as X9. The change-point step compares it with 24.
                            r1.CII_COOR_TBL_from.OtherDistance = Math.Round(cng_CII_COOR_TBL_from.DistanceBetweenPoints(r1.X9 / 12000, r1.Y9 / 12000, r1.Z9 / 12000) * 12000, 0);
                        }
                        // Pairing needs the rows and the element on both sides; otherwise this
                        // calculation adds nothing for the line number.
                        if (_CII_COOR_TBLs_to != null && _CII_COOR_TBLs_from != null && EL_PRITERO_to != null && EL_PRITERO_from != null)
                        {
                            //from connected to start node of this element.
                            if (_CII_COOR_TBLs_from.Count > 0 && _CII_COOR_TBLs_from[0].p2 != null) EL_PRITERO_to.CII.p1 = _CII_COOR_TBLs_from[0].p2;
                            // The to row's second end comes from the line number's own first row.
                            // That list is indexed without a count check, so it has to hold at
                            // least one row here.
                            EL_PRITERO_to.CII.p2 = r1.CII_COOR_TBLs[0].p2;
                            // Shifting, node linking and change points happen only for
                            // calculations whose forceEnvelopB31_1 is set.
                            if (sCalc.forceEnvelopB31_1 != null)
                            {
                                if (r1.SPDF != null)
                                {
                                    if (EL_PRITERO_to != null && r1.CNG_POINT_TBL != null)
                                    {
                                        // The offset from the change point's P1 to the to
                                        // element's p1 is the translation applied to every
                                        // dimension row below.
                                        Point3D distance = EL_PRITERO_to.p1.sub(r1.CNG_POINT_TBL.P1);

                                        double cosvalue = 0, sinvalue = 0;

                                        // NorthDir picks a quarter turn in the X–Z plane: N gives
                                        // sin 1, S gives sin −1, E gives cos 1 and W gives cos −1.
                                        // Any other value, including the null character used when
                                        // NorthDir is missing, leaves both at 0, and the rotated X
                                        // and Z then come out as 0.
                                        switch (r1.SPDF?.NorthDir ?? '\0')
                                        {
                                            case 'N':
                                                sinvalue = +1;
                                                cosvalue = 0;
                                                break;
                                            case 'W':
                                                sinvalue = 0;
                                                cosvalue = -1;
                                                break;
                                            case 'S':
                                                sinvalue = -1;
                                                cosvalue = 0;
                                                break;
                                            case 'E':
                                                sinvalue = 0;
                                                cosvalue = +1;
                                                break;
                                        }
                                        this.dIM_CII_COOR_TBLs.Where(rr => dIM_Shifted.Add(rr)).ToList().ForEach(rr =>
                                        {
                                            // The unshifted ends are kept in X7/Y7/Z7 and X8/Y8/Z8
                                            // before X1..Z2 are overwritten. Each row is shifted
                                            // and rotated once, by the first line number and
                                            // calculation that reach this block.
                                            rr.X7 = rr.X1; rr.Y7 = rr.Y1; rr.Z7 = rr.Z1;
                                            {
                                                double dX = Math.Round(rr.X1 + distance.X, 0);
                                                double dY = Math.Round(rr.Y1 + distance.Y, 0);
                                                double dZ = Math.Round(rr.Z1 + distance.Z, 0);

                                                // Ends lying exactly at the box's Y2 are translated
                                                // but not rotated. Y is never rotated, only shifted.
                                                if (rr.Y1 != r1.SPDF.VBox.Y2)
                                                {
                                                    // The new X is dX·cos − dZ·sin and the new Z is
                                                    // dX·sin + dZ·cos. With N (sin 1, cos 0), dX 100 and
                                                    // dZ 50 give X −50 and Z 100. With W, both values
                                                    // just change sign.
                                                    rr.X1 = Math.Round(dX * cosvalue + dZ * (-sinvalue), 0);
                                                    rr.Z1 = Math.Round(dX * (sinvalue) + dZ * cosvalue, 0);
                                                }
                                                else
                                                { rr.X1 = dX; rr.Z1 = dZ; }
                                                rr.Y1 = dY;
                                            }
                                            // The second end gets the same shift and rotation,
                                            // with its old values saved in X8/Y8/Z8.
                                            rr.X8 = rr.X2; rr.Y8 = rr.Y2; rr.Z8 = rr.Z2;
                                            {
                                                double dX = Math.Round(rr.X2 + distance.X, 0);
                                                double dY = Math.Round(rr.Y2 + distance.Y, 0);
                                                double dZ = Math.Round(rr.Z2 + distance.Z, 0);
                                                if (rr.Y2 != r1.SPDF.VBox.Y2)
                                                {
                                                    rr.X2 = Math.Round(dX * cosvalue + dZ * (-sinvalue), 0);
                                                    rr.Z2 = Math.Round(dX * (sinvalue) + dZ * cosvalue, 0);
                                                }
                                                else
                                                { rr.X2 = dX; rr.Z2 = dZ; }
                                                rr.Y2 = dY;
                                            }
                                        });
                                        {
                                            Point3D r1sptCG;
                                            {
                                                // The support point is lowered from the line
                                                // number's point by the insulation thickness plus
                                                // the SW of the first row that has a diameter. With
                                                // no diameter, the point is used as it is.
                                                CII_COOR_TBL._DIA? dIA2 = r1.CII_COOR_TBLs.Where(r => r.DIA != null).Select(r => r.DIA).FirstOrDefault();
                                                if (dIA2 != null)
                                                {
                                                    double SW_= r1.SPDF.Insul_THK + dIA2.SW;
                                                    r1sptCG = new Point3D(r1.X9, r1.Y9 - SW_, r1.Z9);
                                                }
                                                else { r1sptCG = new Point3D(r1.X9, r1.Y9, r1.Z9); }
                                            }
                                            // A value of 0 means no displacement entry was found,
                                            // so an entry whose N is 0 cannot be told apart from
                                            // no match.
                                            int jjj_pptCG = 0;
                                            this.dISPL_3Ds.ForEach(r =>
                                            {
                                                //X=E/W, Y=ELEV, Z=N/S
                                                if (Math.Pow(Math.Pow(r.X - r1sptCG.X, 2) + Math.Pow(r.Y - r1sptCG.Y, 2) + Math.Pow(r.Z - r1sptCG.Z, 2), 0.5) < 1e-0)
                                                { jjj_pptCG = r.N; this.log.AppendTextA($">>>>>>>>>>>>>>>> r.N:{r.N}  {r.X}={r1sptCG.X}, {r.Y}={r1sptCG.Y}, {r.Z}={r1sptCG.Z}"); return; }
                                                else { return; }
                                            });
                                            if (jjj_pptCG != 0)
                                            {
                                                // The first entry with that N supplies the node, and
                                                // Node.Value requires that node to be set. Entries
                                                // at that node with no pptCG yet take the matched N
                                                // and the node. Entries elsewhere with no pptCG only
                                                // get cCGNode, and entries that already hold a pptCG
                                                // are left alone.
                                                var rs1 = this.dISPL_3Ds.Where(r => r.N == jjj_pptCG).FirstOrDefault();
                                                if (rs1 != null)
                                                {
                                                    r1.sptCGNode = rs1.Node.Value;
                                                    var rs = this.dISPL_3Ds.Where(r => r.Node == rs1.Node && r.pptCG == null).ToList();
                                                    rs.ForEach(r =>
                                                    {
                                                        r.pptCG = jjj_pptCG;
                                                        r.cCGNode = r1.sptCGNode;
                                                    });
                                                    rs = this.dISPL_3Ds.Where(r => r.Node != rs1.Node && r.pptCG == null).ToList();
                                                    rs.ForEach(r =>
                                                    {
                                                        r.cCGNode = r1.sptCGNode;
                                                    });
                                                }
                                            }
                                            // A matching element in the line number's own drawing
                                            // set overrides the node found above. Its CG is copied
                                            // into the first diameter row, and its sptCGNode and
                                            // pptCG fill the entries at that node that still lack
                                            // a pptCG.
                                            EL_PRITERO? fsEL_PRITERO = r1.SPDF?.EL_3DMs.Where(r => r.Comp2Comp3Matched(r1.X9, r1.Y9, r1.Z9)).FirstOrDefault();
                                            if (fsEL_PRITERO != null)
                                            {
                                                CII_COOR_TBL._DIA? dIA2 = r1.CII_COOR_TBLs.Where(r => r.DIA != null).Select(r => r.DIA).FirstOrDefault();
                                                if (dIA2 != null)
                                                {
                                                    EL_PRITERO._DIA feD = fsEL_PRITERO._DIAs.Where(r => r.DIA != null).FirstOrDefault();
                                                    if (feD != null)
                                                    {
                                                        dIA2.CG = feD.DIA.CG;
                                                    }
                                                }
                                                r1.sptCGNode = fsEL_PRITERO.sptCGNode;
                                                var rs = this.dISPL_3Ds.Where(r => r.Node == fsEL_PRITERO.sptCGNode && r.pptCG == null).ToList();
                                                rs.ForEach(r =>
                                                {
                                                    r.pptCG = fsEL_PRITERO.pptCG;
                                                    r.cCGNode = r1.sptCGNode;
                                                });
                                            }
                                        }
                                    }
                                }
                                // A copy of the line number's change point is added once for each
                                // calculation that reaches here, so one point can appear several
                                // times. Only the first one per coordinate is applied in the last
                                // stage.
                                if (r1.CNG_POINT_TBL != null) cNG_POINT_TBLs_NEWvsStress.Add(r1.CNG_POINT_TBL.Clone());
                                // New drawing sets with no change point and exactly one row get a
                                // change point here when the calculation has a row matched to this
                                // line number whose OtherDistance is below 24.
                                sPDFs_NEW.Where(r => r.CNG_POINT_TBL == null && (r.CII_COOR_TBLs != null && r.CII_COOR_TBLs.Count() == 1)).ToList().ForEach(sPDFsNEW =>
                                {
                                    if (sPDFsNEW.CII_COOR_TBLs != null && r1.SPDF != null && r1.CII_COOR_TBL_from != null && sCalc.SPDF != null)
                                    {
                                        var ii = sCalc.SPDF.CII_COOR_TBLs.Where(r => r.OtherDistance < 24 && r.IS_MatchedfromOuter(r1.X9, r1.Y9, r1.Z9)).FirstOrDefault();
                                        if (ii != null)
                                        {
                                            // An existing change point for the drawing set is
                                            // reused. Otherwise one is created from its single
                                            // row, passed as both rows, and looked up again.
                                            // Either way, the calculation's drawing set is
                                            // recorded in IsFirstAtNEWvsStress_SPDF.
                                            var rs = cNG_POINT_TBLs_NEWvsStress.Where(r => r.IS_MatchedfromOuter(sPDFsNEW)).FirstOrDefault();
                                            if (rs == null)
                                            {
                                                cNG_POINT_TBLs_NEWvsStress.Add(new CNG_POINT_TBL(sPDFsNEW.CII_COOR_TBLs[0], sPDFsNEW.CII_COOR_TBLs[0], r1.X9, r1.Y9, r1.Z9, r1.SPDF, sCalc.SPDF));
                                                rs = cNG_POINT_TBLs_NEWvsStress.Where(r => r.IS_MatchedfromOuter(sPDFsNEW)).FirstOrDefault();
                                            }
                                            rs.IsFirstAtNEWvsStress_SPDF.Add(sCalc.SPDF);
                                        }
                                    }
                                });
                            }
                        }
                    });
                    ii++;
                    if (num_sPDFs > 0 && (ii % 5) == 1) report.PercentageComplete = progress_before + 55 * ii / num_sPDFs;
                    progress.Report(report);
                });
            });

            foreach (SPDF _sPDF_NEW in sPDFs_NEW.Where(r => r.sGenM != null))
            {
                // Each new drawing set's box is updated from its sGenM box before the overlap
                // search below runs.
                _sPDF_NEW.VBox.Update(_sPDF_NEW.sGenM.VBox);
            }
            progress_before = 50;

            List<SPDF> sPDFsforSReport = new List<SPDF>();
            // Only new drawing sets with sGenM are counted, the same ones the loop below walks.
            num_sPDFs = sPDFs_NEW.Where(r => r.sGenM != null).Count();
            ii = 0;
            foreach (SPDF _sPDFs_NEW in sPDFs_NEW.Where(r => r.sGenM != null))
            {
                bool isSReportAlreadyProcessed = false;
                bool isExtendedVBox = false;
                bool isUpdateISOSourceRep = true;
                // The flags are passed as: not already processed, no extended box, update the
                // source report. Stressed drawing sets without sGenM are left out.
                sPDFsforSReport.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs_STRESSED.Where(r => r.sGenM != null).ToList(), _sPDFs_NEW, isSReportAlreadyProcessed, isExtendedVBox, isUpdateISOSourceRep));
                ii++;
                // Every fifth item (ii 1, 6, 11, ...) updates the percentage. With progress_before
                // 50 and 10 items, ii 6 gives 50 + 55·6/10 = 83 by integer division. Report is
                // still sent for every item.
                if (num_sPDFs > 0 && (ii % 5) == 1) report.PercentageComplete = progress_before + 55 * ii / num_sPDFs;
                progress.Report(report);
            }

            // Paths are compared after replacing "$$" with "$", so a stressed set whose path
            // differs only in that doubling counts as the same file.
            var rs1_1 = sPDFs_NEW.Select(r => r.FPath.Replace("$$", "$")).Distinct();
            if (rs1_1.Count() > 0)
            {
                List<SPDF> rs1_1A = sPDFs_STRESSED.Where(r => rs1_1.Contains(r.FPath.Replace("$$", "$"))).ToList();
                if (rs1_1A.Count() > 0) sPDFsforSReport.AddRange(rs1_1A);
            }

            // Distinct drops repeats under SPDF's equality, since both steps above can add the
            // same stressed set.
            sPDFsforSReport = sPDFsforSReport.Distinct().ToList();
            progress_before = 55;

            await Task.Run(() =>
            {
                // Stressed sets that have a report get their box updated from the report's boxes
                // and are marked as results.
                sPDFsforSReport.Where(r => r.sReport != null).ToList().ForEach(r1 => { r1.VBox.Update(r1.sReport.VBoxes); r1.isResult = true; });

                #region Support Name 속성 취득(+ve CNG Point)
                this.dIM_CII_COOR_TBLs.ForEach(r1 =>
                {
                    // Each dimension row is handled against the whole list. Its errCII_COOR_TBL21
                    // and errCII_COOR_TBL22 links are then reduced in the next pass.
                    CII_COOR_TBL.Generating_errCII_COOR_TBLOnPoint2(this.dIM_CII_COOR_TBLs, r1, viewOptions);
                });
                report.PercentageComplete = progress_before + 5;
                progress.Report(report);
                // Carries the kept error link from row to row, so the outcome depends on the order
                // of the list.
                errCII_COOR_TBL last_errCII_COOR_TBL1 = null;
                this.dIM_CII_COOR_TBLs.ForEach(r1 =>
                {
                    // Suppose the previous kept link is on set A. Then links A and B keep B, links
                    // B and A keep B, links B and C keep B, and links A and A keep the first.
                    // Without a previous link, two different links both stay. At least one link
                    // always remains.
                    if (r1.errCII_COOR_TBL21 != null && r1.errCII_COOR_TBL22 != null)
                    {//두개일경우 같으면 제거. 그렇지 않으면 전차와 달은지 조사하여 한개로 만든다
                        if (r1.errCII_COOR_TBL21.errSPDF == r1.errCII_COOR_TBL22.errSPDF) r1.errCII_COOR_TBL22 = null;
                        if (last_errCII_COOR_TBL1 != null)
                        {
                            if (last_errCII_COOR_TBL1.errSPDF != r1.errCII_COOR_TBL21.errSPDF) r1.errCII_COOR_TBL22 = null;
                            if (r1.errCII_COOR_TBL22 != null && last_errCII_COOR_TBL1.errSPDF != r1.errCII_COOR_TBL22.errSPDF) r1.errCII_COOR_TBL21 = null;
                        }
                    }
                    if (r1.errCII_COOR_TBL21 != null || r1.errCII_COOR_TBL22 != null)
                    {
                        // The kept link, preferring the second, becomes the previous one for the
                        // next row.
                        last_errCII_COOR_TBL1 = r1.errCII_COOR_TBL22 == null ? r1.errCII_COOR_TBL21 : r1.errCII_COOR_TBL22;
                    }
                });

                report.PercentageComplete = progress_before + 10;
                progress.Report(report);
                #endregion
            });
            progress_before = 65;

            await Task.Run(() =>
            {
                #region Column 생성시 사용
                // For each line number, the NEXT values of its drawing set's smart-looped line
                // numbers are paired with the rows whose PIPELINEREFERENCE equals the line
                // number's Ref.
                this.lINENO_3Ds.Where(r => r.SPDF != null).ToList().ForEach(r1 =>
                 {
                     if (r1.SPDF == null) return;
                     if (r1.SPDF.lINENO_3Ds == null) return;
                     var _ = r1.SPDF.lINENO_3Ds.Where(r => r.Is_SmartLooped()).Select(r => r.NEXT).ToList();
                     if (_ == null) return;
                     var cII_COOR_TBLs = r1.SPDF.CII_COOR_TBLs.Where(r => r.PIPELINEREFERENCE == r1.Ref).ToList();
                     if (cII_COOR_TBLs == null || cII_COOR_TBLs.Count() == 0) return;
                     // Zip stops at the shorter list and keeps only the NEXT values, so 5 NEXT
                     // values and 3 rows give the first 3 NEXT values.
                     var _l = _.Zip(cII_COOR_TBLs, (_sNEXT, _CII) => { return _sNEXT; }).ToList();
                     r1.CIIs_Coor = CII_COOR_TBL.ToPoints(cII_COOR_TBLs);
                     r1.Smart_NEXTs = _l;
                 });
                #endregion
                // This call gets the form's sPDFs_NEW field, not the method's parameter of the
                // same name.
                SPDF.Update_SISO_2(this, this.sPDFs_NEW, this.sPDFs_STRESSED);
            });

            progress_before = 75;
            // The shared change-point list on frmSPDFViewer is emptied before this run fills it
            // again.
            frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Clear();

            // The flags of the new sets are reset so that only this run's change points and rows
            // set them.
            foreach (var r1 in sPDFs_NEW) { r1.IsLayoutChanged = false; r1.IsSupportChanged = false; }
            await Task.Run(() =>
            {
                #region New MTO에 대하여 변경된 화면 보여지게함
                //New MTO에 대하여 변경된 화면 보여지게함
                this.cNG_POINT_TBLs_NEWvsStress.ForEach(r1 =>
                {
                    // A change point is applied only if none with matching coordinates is on the
                    // shared list yet. Adding it below makes later points at the same spot skip.
                    var rs = frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Where(r => r.IS_MatchedCOOR(r1.X, r1.Y, r1.Z)).FirstOrDefault();
                    if (rs == null)
                    {
                        r1.sPDF_to.cNG_POINT_TBLs.Add(r1);
                        // Points for which IS_Others holds update the support tables and
                        // IsSupportChanged on both the to and from sets. All other points update
                        // the smart point tables and IsLayoutChanged.
                        if (r1.IS_Others())
                        {
                            r1.sPDF_to.Supp_POINT_TBL(r1);
                            r1.sPDF_to.IsSupportChanged = true;

                            r1.sPDF_from.Supp_POINT_TBL(r1);
                            r1.sPDF_from.IsSupportChanged = true;

                            frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Add(r1);
                        }
                        else
                        {
                            r1.sPDF_to.Smart_Point_TBL(r1);
                            r1.sPDF_to.IsLayoutChanged = true;

                            r1.sPDF_from.Smart_Point_TBL(r1);
                            r1.sPDF_from.IsLayoutChanged = true;

                            frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress.Add(r1);
                        }
                    }
                });
                #endregion

                //Line# 이 추가 또는 또는 삭제된 MTO의 화면을 보여지게함
                this.sFILE_TBLs.ForEach(r1 =>
                {
                    // The drawing set of every file row and every dimension row is also marked as
                    // layout changed, whatever the change points did.
                    r1.sPDF.IsLayoutChanged = true;
                });
                this.dIM_CII_COOR_TBLs.ForEach(r1 =>
                {
                    r1.SPDF.IsLayoutChanged = true;
                });
            });
            // Works on the shared list that the previous stage just filled.
            ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(frmSPDFViewer.CNG_POINT_TBLs_NEWvsStress);

            // Refreshes the list view so the new flags show. It runs after the last await, on the
            // resumed context.
            frmSPDFViewer.lstsPDFs_NEW.Items.Refresh();
            HideHourGlass();

            report.PercentageComplete = 100;
        }
    }
}

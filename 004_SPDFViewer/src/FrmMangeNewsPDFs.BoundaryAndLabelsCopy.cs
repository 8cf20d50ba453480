/*
 * Rebuilds the 3D overlays for the selected PDFs (load labels, node numbers, restraint notes and
 * support models) and refreshes the bounding boxes of new PDFs in parallel. Each overlay method
 * first removes the visuals it added last time from both MainViewPort and SortViewPort, clears its
 * tracking list, then rebuilds from each SReport's tables and adds the new visuals to SortViewPort
 * only. The tracking lists sLOADS_3Ds, nODE_3Ds, rESTNOTE_3Ds, SUPP_3DMs and SUPP_3DMs_forSGenM
 * are the shared state that lets the next call find and remove the old visuals. Coordinates and
 * diameters are scaled by EL_PRITERO.GPS before they reach the 3D constructors.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Runs the box updates on a worker thread, then resets the progress bar and status text
        /// after the await, on the calling context, which is the UI thread when started from the
        /// window.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs_NEW(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            var i = 0;
            var report = new ProgressReportModel();

            await Task.Run(() =>
            {
                // Only PDFs with a sGenM and a VBox volume of exactly 0 or exactly 8e+06 are
                // updated; these are exact double comparisons, so a volume that differs only
                // slightly is skipped.
                var SPDFs = _selsPDFs.Where(r => r.sGenM != null
                                             && (r.VBox.Volumn == 0d || r.VBox.Volumn == 8e+06));
                // Count enumerates the lazy query once, and Parallel.ForEach enumerates it again.
                int _count = SPDFs.Count();

                if (_count > 0)
                {
                    System.Threading.Tasks.Parallel.ForEach(SPDFs, (sPDF) =>
                    {
                        // Each PDF updates its own VBox from its own sGenM, so the parallel bodies
                        // touch different boxes.
                        sPDF.VBox.Update(sPDF.sGenM.VBoxes);

                        report.PercentageComplete = (i * 100) / _count;
                        progress.Report(report);
                    });
                }
            });
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";
        }

        /// <summary>
        /// Labels every MAX-case load on the stressed reports with its nonzero force components at
        /// the node's scaled position.
        /// </summary>
        private void Show_Loads_Plot_forSystemView()
        {

            // With no stressed PDFs selected, the method returns before removing anything, so
            // earlier labels stay on screen.
            if (SelsPDFs_STRESSED.Count() == 0) return;
            // Removal is tried on both viewports; a visual that is not a child of a viewport is
            // simply not found there.
            foreach (var item in sLOADS_3Ds)
            {
                this.MainViewPort.Children.Remove(item.T_V3D);
                this.SortViewPort.Children.Remove(item.T_V3D);
            }

            sLOADS_3Ds.Clear();

            foreach (SReport _sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Loads are plotted only for nodes that occur in the coordinate table.
                List<int> _Nodes = _sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();

                foreach (LOADS_TBL _LOADS_TBL in _sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && _Nodes.Contains(r.NODE)))
                {
                    var _OD = 0d;
                    // The outside diameter comes from the nominal pipe size; a non-numeric result
                    // leaves the diameter at 0.
                    var _OD_str = _LOADS_TBL.COOR_TBL.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (_OD_str.IsNumeric())
                    {
                        // In English units the diameter is divided by 25.4 before scaling, for
                        // example "168.3" gives 6.626 × GPS.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.English) _OD = _OD_str.ToDouble() / 25.4 * EL_PRITERO.GPS;
                        else _OD = _OD_str.ToDouble() * EL_PRITERO.GPS;
                    }

                    var _sLoad = "";
                    // Skewed loads show Fy, |Fa| and |Fl|; others show Fx, Fy and Fz. Zero
                    // components are left out and commas separate the rest, so Fx=0, Fy=-120,
                    // Fz=30 yields "Fy= …,Fz= …" using the formatted strings.
                    if (_LOADS_TBL.IsSkewed)
                    {
                        if (_LOADS_TBL.FY3.Abs() > 0d) _sLoad += "Fy= " + _LOADS_TBL.FY3_;
                        if (_LOADS_TBL.FA_ABS3 > 0d) _sLoad += (_sLoad == "" ? "" : ",") + "|Fa|= " + _LOADS_TBL.FA_ABS3_;
                        if (_LOADS_TBL.FL_ABS3 > 0d) _sLoad += (_sLoad == "" ? "" : ",") + "|Fl|= " + _LOADS_TBL.FL_ABS3_;
                    }
                    else
                    {
                        if (_LOADS_TBL.FX3.Abs() > 0d) _sLoad += "Fx= " + _LOADS_TBL.FX3_;
                        if (_LOADS_TBL.FY3.Abs() > 0d) _sLoad += (_sLoad == "" ? "" : ",") + "Fy= " + _LOADS_TBL.FY3_;
                        if (_LOADS_TBL.FZ3.Abs() > 0d) _sLoad += (_sLoad == "" ? "" : ",") + "Fz= " + _LOADS_TBL.FZ3_;
                    }

                    var _VRestX = new Vector3D(0, 0, 0);
                    var _sLOADS_3D = new SLOADS_3D(_LOADS_TBL.COOR_TBL.COOR_NODE,
                                                   _LOADS_TBL.COOR_TBL.COOR_X9 * EL_PRITERO.GPS,
                                                   _LOADS_TBL.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS,
                                                   _LOADS_TBL.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS,
                                                   _OD,
                                                   _LOADS_TBL.COOR_TBL.COOR_VH,
                                                   _VRestX,
                                                   _sLoad,1d, _sReport, false);
                    // Kept in the list so the next call can remove this visual.
                    sLOADS_3Ds.Add(_sLOADS_3D);

                    this.SortViewPort.Children.Add(_sLOADS_3D.T_V3D);
                }
            }
        }

        /// <summary>
        /// Places number labels on restraint nodes and on bend auxiliary nodes of each stressed
        /// report.
        /// </summary>
        private void Show_Node_Numbers_forSystemView()
        {
            if (SelsPDFs_STRESSED.Count() == 0) return;

            foreach (var item in nODE_3Ds)
            {
                this.MainViewPort.Children.Remove(item.T_V3D);
                this.SortViewPort.Children.Remove(item.T_V3D);
            }

            nODE_3Ds.Clear();

            foreach (SReport sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                var _RestNodes = sReport.RestNodes;
                var _BendNodes = sReport.BendNodes;
                var _ElementNodes = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // Takes restraint nodes that are not bend nodes and occur in the coordinate table,
                // joined back to their coordinate rows; a node with several rows yields one label
                // per row.
                var _Nodes = _RestNodes.Where(r => !_BendNodes.Contains(r) && _ElementNodes.Contains(r)).Join(sReport.CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r2);
                foreach (CII_COOR_TBL item in _Nodes)
                {
                    var _OD = 0d;
                    var _OD_str = item.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (_OD_str.IsNumeric())
                    {
                        // Unlike the load labels, GPS is applied to the diameter at the
                        // constructor argument, not here.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.English) _OD = _OD_str.ToDouble() / 25.4;
                        else _OD = _OD_str.ToDouble();
                    }

                    var _VRestX = new Vector3D(0, 0, 0);
                    var _NODE_3D = new NODE_3D(sReport.NorthDir,
                                               item.COOR_NODE,
                                               item.COOR_X9 * EL_PRITERO.GPS,
                                               item.COOR_Y9 * EL_PRITERO.GPS,
                                               item.COOR_Z9 * EL_PRITERO.GPS,
                                               _OD * EL_PRITERO.GPS,
                                               item.COOR_VH,
                                               _VRestX,
                                               false, 1d, sReport.BendNodes, sReport);
                    nODE_3Ds.Add(_NODE_3D);

                    this.SortViewPort.Children.Add(_NODE_3D.T_V3D);
                }

                // Finds elements with EL_BENDAUX > 0 whose end node has coordinates, joins the end
                // node's coordinate row and every element starting at that node, and orders by
                // element id; several following elements give several labels for one node.
                var _BENDAUX_Nodes = sReport.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && _ElementNodes.Contains(r.EL_TO)).Join(sReport.CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
                                                                                       .Join(sReport.CII_EL_TBLs, e => e.r1.EL_TO, r3 => r3.EL_FROM, (e, r3) => new { e, r3 }).OrderBy(r => r.e.r1.EL_ID)
                                                                                       .Select(r => new { NODE = r.e.r1.EL_TO, EL_OD = r.e.r1.EL_OD, VX1 = r.e.r1.EL_REF_VX,VY1 = r.e.r1.EL_REF_VY,VZ1 = r.e.r1.EL_REF_VZ, COOR_X9 = r.e.r2.COOR_X9, COOR_Y9 = r.e.r2.COOR_Y9, COOR_Z9 = r.e.r2.COOR_Z9, COOR_VH = r.e.r2.COOR_VH, VX2 = r.r3.EL_REF_VX, VY2 = r.r3.EL_REF_VY, VZ2 = r.r3.EL_REF_VZ });

                foreach (var item in _BENDAUX_Nodes)
                {
                    var _OD = item.EL_OD;

                    Vector3D _VRestX;
                    // When the incoming element's Y reference magnitude exceeds 0.5 the direction
                    // comes from the following element, negated; otherwise from the incoming
                    // element. Y is always zeroed, so VX1=0, VY1=1, VX2=1, VZ2=0 gives (-1, 0, 0).
                    if (item.VY1.Abs() > 0.5)
                    {
                        _VRestX = new Vector3D(-item.VX2, 0, -item.VZ2);
                    }
                    else
                    {
                        _VRestX = new Vector3D(item.VX1, 0, item.VZ1);
                    }

                    // Passes the window's NorthDir, the horizontal direction in place of COOR_VH,
                    // a zero vector and true for the bend auxiliary case.
                    var _NODE_3D = new NODE_3D(NorthDir,
                                                    item.NODE,
                                                    item.COOR_X9 * EL_PRITERO.GPS,
                                                    item.COOR_Y9 * EL_PRITERO.GPS,
                                                    item.COOR_Z9 * EL_PRITERO.GPS,
                                                    _OD * EL_PRITERO.GPS,
                                                    _VRestX,
                                                    new Vector3D(0, 0, 0),
                                                    true, 1d, sReport.BendNodes, sReport);
                    nODE_3Ds.Add(_NODE_3D);

                    this.SortViewPort.Children.Add(_NODE_3D.T_V3D);
                }
            }
        }

        /// <summary>
        /// Shows each restraint's merged input notes as text at the node position.
        /// </summary>
        private void Show_Rest_Notes_Plot_forSystemView()
        {

            if (SelsPDFs_STRESSED.Count() == 0) return;

            foreach (var item in rESTNOTE_3Ds)
            {
                this.MainViewPort.Children.Remove(item.T_V3D);
                this.SortViewPort.Children.Remove(item.T_V3D);
            }

            rESTNOTE_3Ds.Clear();

            foreach (SReport sReport in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Only input notes are used, each joined to the coordinate rows of its node.
                var _Nodes = sReport.REST_NOTE_TBLs.Where(r => r.IsInputNote).Join(sReport.CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) =>
                           new
                           {
                               REST_NODE = r1.REST_NODE,
                               REST_MERGED_INPUTNOTE = r1.REST_MERGED_INPUTNOTE,
                               COOR_REF_PSIZEN = r2.COOR_REF_PSIZEN,
                               COOR_X9 = r2.COOR_X9,
                               COOR_Y9 = r2.COOR_Y9,
                               COOR_Z9 = r2.COOR_Z9,
                               COOR_VH = r2.COOR_VH
                           });

                foreach (var item in _Nodes)
                {
                    var _OD = 0d;
                    var _OD_str = item.COOR_REF_PSIZEN.ToString().ODfromNPS();

                    // Same unit handling as the node labels: English units divide the looked-up
                    // diameter by 25.4 and GPS scaling comes at the constructor.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.English) _OD = _OD_str.ToDouble() / 25.4;
                    else _OD = _OD_str.ToDouble();

                    // Commas become line breaks so each merged note is on its own line, e.g. "A,B"
                    // shows as two lines; an empty note produces no visual.
                    var _RestNotes = item.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");
                    if (_RestNotes != "")
                    {
                        var _REST_3D = new RESTNOTE_3D(_RestNotes,
                                                 item.COOR_X9 * EL_PRITERO.GPS,
                                                 item.COOR_Y9 * EL_PRITERO.GPS,
                                                 item.COOR_Z9 * EL_PRITERO.GPS,
                                                 _OD * EL_PRITERO.GPS,
                                                 item.COOR_VH,
                                                 sReport.BendNodes.Contains(item.REST_NODE),
                                                 1d, item.REST_NODE, sReport);
                        rESTNOTE_3Ds.Add(_REST_3D);

                        this.SortViewPort.Children.Add(_REST_3D.T_V3D);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the support models from stressed reports and from the generated models of new
        /// PDFs.
        /// </summary>
        private void Show_Supports()
        {
            // Report supports are mesh visuals in V3Ds, while generated-model supports are line
            // visuals in L3Ds, so the two lists are cleared separately.
            foreach (var item in SUPP_3DMs)
            {
                foreach (var item1 in item.V3Ds)
                {
                    this.MainViewPort.Children.Remove(item1);
                    this.SortViewPort.Children.Remove(item1);
                }
            }

            foreach (SUPP_PRITERO item in SUPP_3DMs_forSGenM)
            {
                foreach (var item1 in item.L3Ds)
                {
                    this.MainViewPort.Children.Remove(item1);
                    this.SortViewPort.Children.Remove(item1);
                }
            }

            SUPP_3DMs.Clear();
            SUPP_3DMs_forSGenM.Clear();

            foreach (SPDF item in SelsPDFs_STRESSED)
            {
                if (item.sReport != null)
                {
                    // Builds the report's supports first, so its SUPP_3DMs list is filled before
                    // it is copied.
                    item.Create_Supports3D_sReport(item.IsLatest);
                    SUPP_3DMs.AddRange(item.sReport.SUPP_3DMs);
                }
            }

            // PDFs with their own ISO source get supports from their own generated model.
            foreach (SPDF item in SelsPDFs_NEW.Where(r => r.IsWithISOSource && !r.IsISOSourceforMultiple && r.sGenM != null))
            {
                var _pdfIndex = 1;
                PlotTools.Create_Supports3D_sGenM(item.sGenM, item, item.IsLatest, item.IsStressed, _pdfIndex);
                SUPP_3DMs_forSGenM.AddRange(item.sGenM.SUPP_3DMs);
            }

            // PDFs sharing an ISO source are grouped by it, and only the first of each group
            // builds supports, so shared geometry is added once.
            foreach (SPDF item in SelsPDFs_NEW.Where(r => r.IsWithISOSource && r.IsISOSourceforMultiple && r.sGenM != null)
                                              .GroupBy(gr => gr.ISOSource)
                                              .Select(gr => gr.First()))
            {
                var _pdfIndex = 1;
                PlotTools.Create_Supports3D_sGenM(item.sGenM, item, item.IsLatest, item.IsStressed, _pdfIndex);
                SUPP_3DMs_forSGenM.AddRange(item.sGenM.SUPP_3DMs);
            }

            // New visuals go to SortViewPort only, the same as the other overlays.
            foreach (SUPP_PRITERO item in SUPP_3DMs)
            {
                foreach (MeshSupport3D item1 in item.V3Ds)
                {
                    this.SortViewPort.Children.Add(item1);
                }
            }

            foreach (SUPP_PRITERO item in SUPP_3DMs_forSGenM)
            {
                foreach (LinesVisual3D item1 in item.L3Ds)
                {
                    this.SortViewPort.Children.Add(item1);
                }
            }
        }
    }
}

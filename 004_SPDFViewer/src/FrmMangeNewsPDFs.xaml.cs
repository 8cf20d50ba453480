/*
 * Builds the 3D overlays for the selected stress reports: volume boxes are updated in parallel on
 * a background task, and separate routines draw load labels, node labels, restraint notes and
 * supports. Each drawing routine first removes its earlier visuals from both MainViewPort and
 * SortViewPort and clears its list, then creates new objects and adds their visuals to
 * SortViewPort only. Positions and diameters are scaled by EL_PRITERO.GPS, and diameters come from
 * the nominal pipe size through ODfromNPS, divided by 25.4 when the length unit is inch. Shared
 * state is SelsPDFs_STRESSED, SelsPDFs_NEW and the lists sLOADS_3Ds, nODE_3Ds, rESTNOTE_3Ds,
 * SUPP_3DMs and SUPP_3DMs_forSGenM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Tools;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalleTro;
using System.Data;
using System.Data.OleDb;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro.Extensions;
using OxyPlot;
using OxyPlot.Series;
using static System.Net.Mime.MediaTypeNames;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMangeNewsPDFs.xaml
    /// </summary>
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// Updates the VBox of each selected PDF that has an sGenM and whose box volume is 0 or
        /// 8000000, from that sGenM's VBoxes, in parallel off the UI thread, reporting progress as
        /// a whole-number percentage.
        /// </summary>
        private async Task ReadSReportBoundaryforSelectedsPDFs_NEW(List<SPDF> _selsPDFs, IProgress<ProgressReportModel> progress)
        {
            int ii = 0;
            ProgressReportModel report = new ProgressReportModel();
            await Task.Run(() =>
            {  // Boundary Go Here
                // The query is deferred, so Count and Parallel.ForEach each run the filter; the
                // count is taken before any box is updated.
                var grc = _selsPDFs.Where(r => r.sGenM !=null && (r.VBox.Volumn == 0 || r.VBox.Volumn == 8000000));
                int mc = grc.Count();
                
                // The guard keeps mc from being zero in the percentage division below.
                if (mc > 0)
                {
                    // Interlocked.Increment keeps the counter correct across threads; with integer
                    // division and mc = 3 the reports are 33, 66 and 100.
                    Parallel.ForEach(grc, (sPDF) =>
                    {
                        sPDF.VBox.Update( sPDF.sGenM.VBoxes);
                       // Update last Report Percentage in process
                        report.PercentageComplete = Interlocked.Increment(ref ii) * 100 / mc ;
                        progress.Report(report);
                    });
                }
            });
            // Runs only after the background work has finished, so the bar and status are reset
            // once all boxes are updated.
            pbProgress.Value = 0;
            lblStatus.Text = "Select Stress System";  
        }
    
       
       

        private void Show_Loads_Plot_forSystemView()
        {
            // With no stressed PDFs this returns before removing the old load visuals, so they
            // stay on screen.
            if (SelsPDFs_STRESSED.Count() == 0) return;

            foreach (SLOADS_3D item in sLOADS_3Ds)
            {
                 MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
            }
            sLOADS_3Ds.Clear();
          
            // Only PDFs that have an sReport contribute; nODEs limits labels to nodes that have a
            // coordinate row.
            foreach (SReport spr in SelsPDFs_STRESSED.Where(r => r.sReport !=null).Select(r=>r.sReport))
            {
                List<int> nODEs = spr.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();

                // Only loads of the "MAX" case get a label.
                foreach (LOADS_TBL item in spr.LOADS_TBLs.Where(r=> r.CASE == "MAX" && nODEs.Contains(r.NODE)))
                {
                    double oo=0 ;
                    // If the nominal size does not give a numeric diameter, oo stays 0; otherwise
                    // a value of 60.3 in inch mode gives 60.3 / 25.4 = 2.374 times GPS.
                    string ODKinNPS = item.COOR_TBL.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (ODKinNPS.IsNumeric())
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)  oo = ODKinNPS.ToDouble()/25.4 * EL_PRITERO.GPS; else oo = ODKinNPS.ToDouble() * EL_PRITERO.GPS;

                    string dd = "";
                    // Skewed loads list Fy, |Fa| and |Fl|, others Fx, Fy and Fz; only non-zero
                    // values are shown, and a comma is added only after the first, so Fx = 0 with
                    // Fy and Fz set gives "Fy= ...,Fz= ...".
                    if (item.IsSkewed)
                    {
                        if (item.FY3.Abs() > 0)  dd += "Fy= " + item.FY3_;
                        if (item.FA_ABS3 > 0)  dd += (dd == "" ? "" : ",") + "|Fa|= " + item.FA_ABS3_;
                        if (item.FL_ABS3 > 0) dd += (dd == "" ? "" : ",") + "|Fl|= " + item.FL_ABS3_;
                    }
                    else
                    {
                        if (item.FX3.Abs() >0) dd += "Fx= " + item.FX3_ ;
                        if (item.FY3.Abs() > 0) dd += (dd == "" ? "" : ",") + "Fy= " + item.FY3_;
                        if (item.FZ3.Abs() > 0) dd += (dd == "" ? "" : ",") + "Fz= " + item.FZ3_ ;
                    }


                    // A zero direction vector is passed for every load label.
                    Vector3D VDir = new Vector3D(0, 0, 0);
                    SLOADS_3D R_3D_ = new SLOADS_3D(
                           item.COOR_TBL.COOR_NODE,
                           item.COOR_TBL.COOR_X9 * EL_PRITERO.GPS,
                           item.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS,
                           item.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS,
                           oo,
                           item.COOR_TBL.COOR_VH,
                           VDir,
                           dd,
                           1, spr, false);
                    sLOADS_3Ds.Add(R_3D_);
                    SortViewPort.Children.Add(R_3D_.T_V3D);
                }
            }
        }

        /// <summary>
        /// Draws node labels in two passes: restraint nodes that are not bend nodes, then bend
        /// nodes placed by the directions of the elements on either side.
        /// </summary>
        private void Show_Node_Numbers_forSystemView()
        {
            if (SelsPDFs_STRESSED.Count() == 0) return;
            foreach (NODE_3D item in nODE_3Ds) 
            {
                 MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
            }
            nODE_3Ds.Clear();
            foreach (SReport item in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                List<int> rRestNODEs = item.RestNodes;
                List<int> bendNODEs = item.BendNodes;
                List<int> nODEs = item.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();
                // The join gives one label per coordinate row whose node matches a restraint node,
                // so a node with several coordinate rows gets several labels.
                var qq = (from r in rRestNODEs.Where(r => !(bendNODEs.Contains(r)) && nODEs.Contains(r))
                          join r2 in item.CII_COOR_TBLs on r equals r2.COOR_NODE
                          select r2);
                foreach (CII_COOR_TBL item2 in qq)
                {
                    double ODV = 0;
                    string ODKinNPS = item2.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    // Here the diameter is scaled by GPS when the label is built, not when ODV is
                    // computed.
                    if (ODKinNPS.IsNumeric())
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                            ODV = ODKinNPS.ToDouble() / 25.4 ;
                        else ODV = ODKinNPS.ToDouble() ;
                    Vector3D VDir = new Vector3D(0, 0, 0);
                    // Restraint labels take the report's NorthDir; bend labels below use the
                    // window's NorthDir.
                    NODE_3D R_3D_ = new NODE_3D(item.NorthDir,item2.COOR_NODE,
                           item2.COOR_X9 * EL_PRITERO.GPS,
                           item2.COOR_Y9 * EL_PRITERO.GPS,
                           item2.COOR_Z9 * EL_PRITERO.GPS,
                           ODV * EL_PRITERO.GPS,
                           item2.COOR_VH,
                           VDir,
                           false,
                          1,
                          item.BendNodes,item, false, false);
                    nODE_3Ds.Add(R_3D_);
                    SortViewPort.Children.Add(R_3D_.T_V3D);
                }

                // Picks elements with EL_BENDAUX > 0 whose end node has coordinates, joins them to
                // that node's coordinate row and to each element that starts at that node, and
                // orders the result by EL_ID.
                var qqB = (from r1c in item.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && nODEs.Contains(r.EL_TO) )
                           join r2 in item.CII_COOR_TBLs on r1c.EL_TO equals r2.COOR_NODE
                           select new { r1 = r1c, r2 }
                         into e
                           join r3 in item.CII_EL_TBLs on e.r1.EL_TO equals r3.EL_FROM
                           select new { e, r3 }).OrderBy(r => r.e.r1.EL_ID).Select(e =>
                           new { NODE = e.e.r1.EL_TO, e.e.r1.EL_OD, VX1 = e.e.r1.EL_REF_VX, VY1 = e.e.r1.EL_REF_VY, VZ1 = e.e.r1.EL_REF_VZ, e.e.r2.COOR_X9, e.e.r2.COOR_Y9, e.e.r2.COOR_Z9, e.e.r2.COOR_VH, VX2 = e.r3.EL_REF_VX, VY2 = e.r3.EL_REF_VY, VZ2 = e.r3.EL_REF_VZ });
                foreach (var item2 in qqB)
                {
                    double ODV = item2.EL_OD ;
                    Vector3D VDir;
                    // If the incoming element's Y reference component exceeds 0.5 in size, the
                    // negated X and Z of the outgoing element are used, else the X and Z of the
                    // incoming element; Y is always zeroed, so VY1 = 0.9 gives (-VX2, 0, -VZ2).
                    if((item2.VY1 ).Abs()> 0.5)
                    {
                        VDir = new Vector3D(-item2.VX2, 0, -item2.VZ2);
                    }
                    else
                    {
                        VDir = new Vector3D(item2.VX1, 0, item2.VZ1);
                    }
                    // Bend labels pass VDir where restraint labels pass COOR_VH, with a zero
                    // vector next and true for the bend flag.
                    NODE_3D R_3D_ = new NODE_3D(this.NorthDir, item2.NODE,
                            item2.COOR_X9 * EL_PRITERO.GPS,
                            item2.COOR_Y9 * EL_PRITERO.GPS,
                            item2.COOR_Z9 * EL_PRITERO.GPS,
                            ODV * EL_PRITERO.GPS,
                            VDir,
                            new Vector3D(0, 0, 0),
                            true,
                          1,
                          item.BendNodes,item, false, false);
                    nODE_3Ds.Add(R_3D_);
                    SortViewPort.Children.Add(R_3D_.T_V3D);
                }

             }
        }


        /// <summary>
        /// Draws the merged input notes of restraints, joined to their node coordinates, as text at
        /// those nodes.
        /// </summary>
        private void Show_Rest_Notes_Plot_forSystemView()
        {
            if (SelsPDFs_STRESSED.Count() == 0) return;

           foreach (RESTNOTE_3D item in rESTNOTE_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
            }
            rESTNOTE_3Ds.Clear();
            foreach (SReport item in SelsPDFs_STRESSED.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Only notes marked IsInputNote are drawn.
                var qq = (from r1 in item.REST_NOTE_TBLs.Where(r => r.IsInputNote)
                          join r2 in item.CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                          select new { r1.REST_NODE, r1.REST_MERGED_INPUTNOTE, r2.COOR_REF_PSIZEN, r2.COOR_X9, r2.COOR_Y9, r2.COOR_Z9, r2.COOR_VH });
                foreach (var item2 in qq)
                {
                    double ODV = 0;
                    string ODKinNPS = item2.COOR_REF_PSIZEN.ToString().ODfromNPS();
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        ODV = ODKinNPS.ToDouble() / 25.4 ;
                    else ODV = ODKinNPS.ToDouble() ;
                    Vector3D VDir = new Vector3D(0, 0, 0);
                    // Each comma becomes a line break, so "GUIDE,+Y" shows on two lines.
                    string NoteV = item2.REST_MERGED_INPUTNOTE.Replace(",", "\r\n");
                    // Empty notes make no visual, though the diameter has already been computed.
                    if (NoteV != "")
                    {
                        // The flag tells the note whether its node is a bend node of that report.
                        RESTNOTE_3D R_3D_ = new RESTNOTE_3D(NoteV,
                               item2.COOR_X9  * EL_PRITERO.GPS,
                               item2.COOR_Y9  * EL_PRITERO.GPS,
                               item2.COOR_Z9  * EL_PRITERO.GPS,
                               ODV    * EL_PRITERO.GPS,
                               item2.COOR_VH,
                               item.BendNodes.Contains(item2.REST_NODE), 1, item2.REST_NODE, item);
                        rESTNOTE_3Ds.Add(R_3D_);
                        SortViewPort.Children.Add(R_3D_.T_V3D);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds support visuals: mesh supports from stress reports and line supports from sGenM
        /// sources, with no early return when nothing is selected.
        /// </summary>
        private void Show_Supports()
        {

            // SUPP_3DMs hold mesh visuals in V3Ds, while SUPP_3DMs_forSGenM hold line visuals in
            // L3Ds; both kinds are removed from both viewports before the lists are cleared.
            foreach (SUPP_PRITERO item in SUPP_3DMs) 

            {
                foreach (MeshSupport3D item2 in item.V3Ds) 
                {
                     MainViewPort.Children.Remove(item2);
                    SortViewPort.Children.Remove(item2);
                }
            }
            foreach (SUPP_PRITERO item in SUPP_3DMs_forSGenM)

            {
                foreach (LinesVisual3D item2 in item.L3Ds)
                {
                      MainViewPort.Children.Remove(item2);
                     SortViewPort.Children.Remove(item2);
                }
            }

            SUPP_3DMs.Clear();
            SUPP_3DMs_forSGenM.Clear();

            // 3DRoute if CII /////////////////////////////
            foreach (SPDF item2 in SelsPDFs_STRESSED)
            {
                if (item2.sReport != null)
                {
                    // Stressed PDFs with an sReport get supports built from that report, which are
                    // then collected from its SUPP_3DMs.
                    PlotTools.Create_Supports3D_sReport(item2, item2.IsLatest, false, null);
                    SUPP_3DMs.AddRange(item2.sReport.SUPP_3DMs);
                }
            }

            // 3DRoute if Not CII /////////////////////////////
            foreach (SPDF item2 in SelsPDFs_NEW.Where(r => r.IsWithISOSource && !r.IsISOSourceforMultiple && r.sGenM != null))
            {
                int mm = 1;
                PlotTools.Create_Supports3D_sGenM(item2.sGenM, item2, item2.IsLatest, item2.IsStressed, mm, false, null, null, null);
                SUPP_3DMs_forSGenM.AddRange(item2.sGenM.SUPP_3DMs); ;
            }
            // 3DRoute if Not CII  Multile /////////////////////////////
            foreach (SPDF item2 in SelsPDFs_NEW.Where(r => r.IsWithISOSource && r.IsISOSourceforMultiple 
            && r.sGenM != null).GroupBy(gr=>gr.ISOSource).Select(gr=>gr.First()))
            {
                int mm = 1;
                PlotTools.Create_Supports3D_sGenM(item2.sGenM, item2, item2.IsLatest, item2.IsStressed, mm, false, null, null, null);
                SUPP_3DMs_forSGenM.AddRange(item2.sGenM.SUPP_3DMs);
            }
            
            // Visuals are added only after both lists are fully built, and only to SortViewPort.
            foreach (SUPP_PRITERO item in SUPP_3DMs)
            {
                foreach (MeshSupport3D item2 in item.V3Ds)
                {
                    SortViewPort.Children.Add(item2);
                }
            }

            foreach (SUPP_PRITERO item in SUPP_3DMs_forSGenM)
            {
                foreach (LinesVisual3D item2 in item.L3Ds)
                {
                    SortViewPort.Children.Add(item2);
                }
            }
        }
    }
}

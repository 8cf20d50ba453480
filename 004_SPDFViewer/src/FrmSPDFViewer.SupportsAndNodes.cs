/*
 * Rebuilds the support symbols and node-number labels in the 3D viewer for whichever models the
 * current comparison mode shows. For each model involved, the support visuals it created before
 * are removed from both MainViewPort and SortViewPort. PlotTools is then asked to create them
 * again, and the collections are read again afterwards so the new visuals can be added to
 * SortViewPort only. Stress-report models keep their support visuals in V3Ds and design models
 * (sGenM) keep theirs in L3Ds. Node labels are redrawn last: Show_Node_Numbers empties the shared
 * nODE_3Ds list and its visuals, then labels restraint nodes and bend end nodes from the report's
 * coordinate and element tables.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using OxyPlot;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Drawing;
using SPDFViewer.Properties;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer
    {
        /// <summary>
        /// Picks the models by sPDFViewMode: sPDF_Stress with sPDF_IFC or sPDF_NEW, sPDF with
        /// sPDF_Old, or sPDF_NEW with sPDF_Design. Each model follows the same remove, create, add
        /// sequence. Node labels are refreshed at the end only if the view option asks for them.
        /// </summary>
        private void Show_Supports()
        {
            // Group number handed to every Create_Supports3D_sGenM call in this method; nothing
            // here changes it.
            int grp = 1;

            // Both stress-first modes share this block: the stress report is drawn first, then the
            // model it is compared with.
            if (sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                if (sPDF_Stress != null)
                {
                    foreach (SUPP_PRITERO item in sPDF_Stress.sReport.SUPP_3DMs)
                    {
                        foreach (MeshSupport3D item2 in item.V3Ds)
                        {
                            // Old visuals are taken out of both viewports before recreation, so
                            // repeated calls don't pile up duplicates; removing a visual that a
                            // viewport doesn't hold has no effect.
                            MainViewPort.Children.Remove(item2);
                            SortViewPort.Children.Remove(item2);
                        }
                    }

                    // Called just before support creation in each stress-report branch, each time
                    // with the element table of the report about to be drawn.
                    EL_PRITERO.UpdateMaxPipeOD(sPDF_Stress.sReport.CII_EL_TBLs);
                    // Only this call passes nODEs_Overwrapped; every other sReport support call in
                    // the method passes null in that position.
                    PlotTools.Create_Supports3D_sReport(sPDF_Stress, sPDF_Stress.IsLatest, false, null, nODEs_Overwrapped);

                    foreach (SUPP_PRITERO item in sPDF_Stress.sReport.SUPP_3DMs)
                    {
                        foreach (var item2 in item.V3Ds)
                        {
                            // New visuals go into SortViewPort only, even though removal above
                            // also covered MainViewPort.
                            SortViewPort.Children.Add(item2);
                        }
                    }
                }

                // Removal here happens whether or not IsViewSGenM is set, so turning that option
                // off clears the IFC model's supports and nothing is drawn again.
                if (sPDFViewMode == sPDFViewModes.StressVSIFC && sPDF_IFC != null)
                {
                    foreach (SUPP_PRITERO item in sPDF_IFC.sGenM.SUPP_3DMs)
                    {
                        foreach (var item2 in item.L3Ds)
                        {
                            MainViewPort.Children.Remove(item2);
                            SortViewPort.Children.Remove(item2);
                        }
                    }

                    // Recreation and re-adding are gated by the option, unlike the removal above.
                    if (IsViewSGenM)
                    {
                        PlotTools.Create_Supports3D_sGenM(sPDF_IFC.sGenM, sPDF_IFC, sPDF_IFC.IsLatest, false, grp);

                        foreach (SUPP_PRITERO item in sPDF_IFC.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                SortViewPort.Children.Add(item2);
                            }
                        }
                    }
                }
                else if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_NEW != null && sPDF_NEW.sGenM != null)
                {
                    // Same pattern as the IFC branch, applied to the NEW model's design supports.
                    foreach (SUPP_PRITERO item in sPDF_NEW.sGenM.SUPP_3DMs)
                    {
                        foreach (var item2 in item.L3Ds)
                        {
                            MainViewPort.Children.Remove(item2);
                            SortViewPort.Children.Remove(item2);
                        }
                    }

                    if (IsViewSGenM)
                    {
                        PlotTools.Create_Supports3D_sGenM(sPDF_NEW.sGenM, sPDF_NEW, sPDF_NEW.IsLatest, false, grp);

                        foreach (SUPP_PRITERO item in sPDF_NEW.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                SortViewPort.Children.Add(item2);
                            }
                        }
                    }
                }
            }
            else
            {
                // Design versus stress: the design model's sGenM supports (if shown) and the same
                // object's sReport supports are both drawn from sPDF.
                if (sPDFViewMode == sPDFViewModes.DesignVSStress)
                {
                    if (sPDF != null)
                    {
                        if (sPDF.sGenM != null)
                        {
                            // In this branch removal and recreation both happen only when
                            // IsViewSGenM is set.
                            if (IsViewSGenM)
                            {
                                foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                                {
                                    foreach (var item2 in item.L3Ds)
                                    {
                                        MainViewPort.Children.Remove(item2);
                                        SortViewPort.Children.Remove(item2);
                                    }
                                }

                                // The box stays null unless sPDF is an ISO source for multiple and
                                // has a report; in that case the report's VBox is passed to the
                                // support creation.
                                VBOX vBOX = null;
                                if (sPDF.IsISOSourceforMultiple)
                                {
                                    if (sPDF.sReport != null)
                                    { vBOX = sPDF.sReport.VBox; }
                                }

                                // Unlike the stress-first branches, this call passes
                                // sPDF.IsStressed instead of false, plus the optional box as the
                                // last argument.
                                PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, grp, false, null, null, null, 1, vBOX);

                                foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                                {
                                    foreach (var item2 in item.L3Ds)
                                    {
                                        SortViewPort.Children.Add(item2);
                                    }
                                }
                            }
                        }

                        if (sPDF != null)
                        {
                            if (sPDF.sReport != null)
                            {
                                foreach (SUPP_PRITERO item in sPDF.sReport.SUPP_3DMs)
                                {
                                    foreach (var item2 in item.V3Ds)
                                    {
                                        MainViewPort.Children.Remove(item2);
                                        SortViewPort.Children.Remove(item2);
                                    }
                                }

                                // No overlap node list is passed here.
                                PlotTools.Create_Supports3D_sReport(sPDF, sPDF.IsLatest, false, null);

                                foreach (SUPP_PRITERO item in sPDF.sReport.SUPP_3DMs)
                                {
                                    foreach (var item2 in item.V3Ds)
                                    {
                                        SortViewPort.Children.Add(item2);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (sPDFViewMode == sPDFViewModes.StressVSStress && sPDF.sReport != null)
                {
                    // Stress versus stress: the current report is drawn first, then the older one
                    // if it has a report.
                    foreach (SUPP_PRITERO item in sPDF.sReport.SUPP_3DMs)
                    {
                        foreach (var item2 in item.V3Ds)
                        {
                            MainViewPort.Children.Remove(item2);
                            SortViewPort.Children.Remove(item2);
                        }
                    }

                    EL_PRITERO.UpdateMaxPipeOD(sPDF.sReport.CII_EL_TBLs);
                    PlotTools.Create_Supports3D_sReport(sPDF, sPDF.IsLatest, false, null);

                    foreach (SUPP_PRITERO item in sPDF.sReport.SUPP_3DMs)
                    {
                        foreach (var item2 in item.V3Ds)
                        {
                            SortViewPort.Children.Add(item2);
                        }
                    }

                    // Drawing the old report repeats UpdateMaxPipeOD with its own element table,
                    // so after this branch the last value comes from sPDF_Old.
                    if (sPDF_Old != null)
                    {
                        if (sPDF_Old.sReport != null)
                        {
                            foreach (SUPP_PRITERO item in sPDF_Old.sReport.SUPP_3DMs)
                            {
                                foreach (var item2 in item.V3Ds)
                                {
                                    MainViewPort.Children.Remove(item2);
                                    SortViewPort.Children.Remove(item2);
                                }
                            }

                            EL_PRITERO.UpdateMaxPipeOD(sPDF_Old.sReport.CII_EL_TBLs);
                            PlotTools.Create_Supports3D_sReport(sPDF_Old, sPDF_Old.IsLatest, false, null);

                            foreach (SUPP_PRITERO item in sPDF_Old.sReport.SUPP_3DMs)
                            {
                                foreach (var item2 in item.V3Ds)
                                {
                                    SortViewPort.Children.Add(item2);
                                }
                            }
                        }
                    }
                }
                else if (sPDFViewMode == sPDFViewModes.DesignVSDesign)
                {
                    // Design versus design: the current design model is drawn, then the older one
                    // if it carries an ISO source.
                    if (sPDF.sGenM != null)
                    {
                        foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                MainViewPort.Children.Remove(item2);
                                SortViewPort.Children.Remove(item2);
                            }
                        }

                        // Here the box comes from sPDF.VBox directly, not from sPDF.sReport as in
                        // the design versus stress branch.
                        VBOX vBOX = null;
                        if (sPDF.IsISOSourceforMultiple)
                        {
                            vBOX = sPDF.VBox;
                        }

                        PlotTools.Create_Supports3D_sGenM(sPDF.sGenM, sPDF, sPDF.IsLatest, sPDF.IsStressed, grp, false, null, null, null, 1, vBOX);

                        foreach (SUPP_PRITERO item in sPDF.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                SortViewPort.Children.Add(item2);
                            }
                        }

                        // The older design model is drawn only when it has an ISO source;
                        // otherwise its supports from an earlier call are left in place.
                        if (sPDF_Old != null && sPDF_Old.IsWithISOSource)
                        {
                            foreach (SUPP_PRITERO item in sPDF_Old.sGenM.SUPP_3DMs)
                            {
                                foreach (var item2 in item.L3Ds)
                                {
                                    MainViewPort.Children.Remove(item2);
                                    SortViewPort.Children.Remove(item2);
                                }
                            }

                            // The older model's box is chosen by the current sPDF's flag and taken
                            // from sPDF.VBox.
                            VBOX vBOX_Old = null;
                            if (sPDF.IsISOSourceforMultiple)
                            {
                                vBOX_Old = sPDF.VBox;
                            }

                            PlotTools.Create_Supports3D_sGenM(sPDF_Old.sGenM, sPDF_Old, sPDF_Old.IsLatest, sPDF_Old.IsStressed, grp, false, null, null, null, 1, vBOX_Old);

                            foreach (SUPP_PRITERO item in sPDF_Old.sGenM.SUPP_3DMs)
                            {
                                foreach (var item2 in item.L3Ds)
                                {
                                    SortViewPort.Children.Add(item2);
                                }
                            }
                        }
                    }
                }
                else if (sPDFViewMode == sPDFViewModes.DesignVSNEW && sPDF_NEW.sGenM != null)
                {
                    // New versus design: the NEW model's supports are created with false in the
                    // fourth argument and sPDF_Design's with true.
                    foreach (SUPP_PRITERO item in sPDF_NEW.sGenM.SUPP_3DMs)
                    {
                        foreach (var item2 in item.L3Ds)
                        {
                            MainViewPort.Children.Remove(item2);
                            SortViewPort.Children.Remove(item2);
                        }
                    }

                    PlotTools.Create_Supports3D_sGenM(sPDF_NEW.sGenM, sPDF_NEW, sPDF_NEW.IsLatest, false, grp);

                    foreach (SUPP_PRITERO item in sPDF_NEW.sGenM.SUPP_3DMs)
                    {
                        foreach (var item2 in item.L3Ds)
                        {
                            SortViewPort.Children.Add(item2);
                        }
                    }

                    if (sPDF_Design != null)
                    {
                        foreach (SUPP_PRITERO item in sPDF_Design.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                MainViewPort.Children.Remove(item2);
                                SortViewPort.Children.Remove(item2);
                            }
                        }

                        // The design model is the one drawn with true in the fourth argument
                        // position.
                        PlotTools.Create_Supports3D_sGenM(sPDF_Design.sGenM, sPDF_Design, sPDF_Design.IsLatest, true, grp);

                        foreach (SUPP_PRITERO item in sPDF_Design.sGenM.SUPP_3DMs)
                        {
                            foreach (var item2 in item.L3Ds)
                            {
                                SortViewPort.Children.Add(item2);
                            }
                        }
                    }
                }
            }

            // Node labels are rebuilt after the supports so they reflect the same report state.
            if (viewOptions.IsShowNode) { Show_Node_Numbers(); }
        }

        /// <summary>
        /// Labels every node listed in the report's coordinate table; does nothing when there is no
        /// report.
        /// </summary>
        private void Show_Node_Numbers()
        {
            if (sReport == null) { return; }

            var lCII_COOR_TBL = (from r in sReport.CII_COOR_TBLs select r.COOR_NODE).ToList();
            Show_Node_Numbers(lCII_COOR_TBL);
        }

        private void Show_Node_Numbers(List<int> nODEs)
        {
            if (sReport == null) { return; }

            // Search radius for the nearest beam: 240 for inch units, otherwise 6000, multiplied
            // by the GPS scale. For example 6000 with GPS 0.001 gives 6 in scene units.
            double len1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000) * EL_PRITERO.GPS;

            // Every existing label and its leader line is removed from both viewports before the
            // list is cleared, so each call starts from no labels.
            foreach (NODE_3D item in nODE_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
                if (item.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            nODE_3Ds.Clear();

            var bRestNodes = sReport.RestNodes;
            var bBendNodes = sReport.BendNodes;

            // Restraint nodes that are not bend nodes and are in the requested list, joined to
            // their coordinate rows; a node with several coordinate rows yields several labels.
            var tCII_COOR_TBLs0 = from r1 in bRestNodes
                                  where !bBendNodes.Contains(r1) && nODEs.Contains(r1)
                                  join r2 in sReport.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                                  select r2;

            foreach (CII_COOR_TBL item in tCII_COOR_TBLs0)
            {
                // Pipe diameter comes from the nominal size through ODfromNPS; a non-numeric
                // result leaves it at 0. In inch units the value is divided by 25.4, e.g. "168.3"
                // becomes about 6.626.
                double sDiaPipe = 0;
                string desc = item.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (desc.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        sDiaPipe = desc.ToDouble() / 25.4;
                    else
                        sDiaPipe = desc.ToDouble();
                }

                // Nearest beam whose start point lies within len1 of the node, measured in the
                // horizontal XZ plane only (Y is set to 0 on both sides); null when none is that
                // close.
                SteelMember3D pt1 = colBEAM_3Ds.Where(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, item.COOR_X9 * EL_PRITERO.GPS, 0, item.COOR_Z9 * EL_PRITERO.GPS) < len1)?.OrderBy(r => MyFunctions.Dis(r.PT1.X, 0, r.PT1.Z, item.COOR_X9 * EL_PRITERO.GPS, 0, item.COOR_Z9 * EL_PRITERO.GPS))?.FirstOrDefault();

                // Stays the zero vector when no beam is near, and is passed as such to the label.
                Vector3D vTO = new Vector3D(0, 0, 0);
                if (pt1 != null)
                {
                    // Horizontal direction from the node toward the nearest beam start. It is
                    // normalized only when it is nonzero, because normalizing the zero vector
                    // would give NaN components.
                    vTO = new Vector3D(pt1.PT1.X - item.COOR_X9 * EL_PRITERO.GPS, 0, pt1.PT1.Z - item.COOR_Z9 * EL_PRITERO.GPS);
                    if (vTO.Length != 0) vTO.Normalize();
                }

                // Restraint labels pass COOR_VH and the beam direction, with false in the
                // following flag position.
                NODE_3D gfx = new NODE_3D(sReport.NorthDir, item.COOR_NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS, (sDiaPipe) * EL_PRITERO.GPS, item.COOR_VH, vTO, false, 1, sReport.BendNodes, sReport);
                nODE_3Ds.Add(gfx);
                // Labels are added to SortViewPort only, and their leader line as well when the
                // label has one.
                this.SortViewPort.Children.Add(gfx.T_V3D);
                if (gfx.T_V3D.LeaderLine != null)
                    this.SortViewPort.Children.Add(gfx.T_V3D.LeaderLine);
            }

            // Elements with a positive EL_BENDAUX whose end node is one of the requested nodes,
            // paired with that node's coordinate row.
            var tCII_COOR_TBLs1 = from r1 in sReport.CII_EL_TBLs
                                  where r1.EL_BENDAUX > 0 && nODEs.Contains(r1.EL_TO)
                                  join r2 in sReport.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                                  select new { r1, r2 };

            // Joins each such element to every element that starts at its end node, giving one row
            // per following element; rows are ordered by the incoming element's EL_ID.
            var tCII_COOR_TBLs2 = from e in tCII_COOR_TBLs1
                                  join r3 in sReport.CII_EL_TBLs on e.r1.EL_TO equals r3.EL_FROM
                                  orderby e.r1.EL_ID
                                  select new { NODE = e.r1.EL_TO, e.r1.EL_OD, VX2 = e.r1.EL_REF_VX, VY2 = e.r1.EL_REF_VY, VZ2 = e.r1.EL_REF_VZ, e.r2.COOR_X9, e.r2.COOR_Y9, e.r2.COOR_Z9, e.r2.COOR_VH, VX1 = r3.EL_REF_VX, VY1 = r3.EL_REF_VY, VZ1 = r3.EL_REF_VZ };

            foreach (var item in tCII_COOR_TBLs2)
            {
                // Bend labels take the outer diameter straight from the element, with no NPS
                // lookup or inch conversion.
                double sDiaPipe = item.EL_OD;

                Vector3D vTO1;
                // If the following element is mostly vertical (|VY1| above 0.5), the label
                // direction is the reversed horizontal part of the incoming element, otherwise the
                // horizontal part of the following one. For example, following (0,1,0) and
                // incoming (1,0,0) give (-1,0,0). The result is not normalized.
                if (Math.Abs(item.VY1) > 0.5)
                {
                    vTO1 = new Vector3D(-item.VX2, 0, -item.VZ2);
                }
                else
                {
                    vTO1 = new Vector3D(item.VX1, 0, item.VZ1);
                }

                // Bend labels put the computed direction in the argument position where restraint
                // labels put COOR_VH, follow it with a zero vector, and pass true instead of
                // false.
                NODE_3D gfx = new NODE_3D(sReport.NorthDir, item.NODE, item.COOR_X9 * EL_PRITERO.GPS, item.COOR_Y9 * EL_PRITERO.GPS, item.COOR_Z9 * EL_PRITERO.GPS, (sDiaPipe) * EL_PRITERO.GPS, vTO1, new Vector3D(0, 0, 0), true, 1, sReport.BendNodes, sReport);
                nODE_3Ds.Add(gfx);
                this.SortViewPort.Children.Add(gfx.T_V3D);
                if (gfx.T_V3D.LeaderLine != null)
                    this.SortViewPort.Children.Add(gfx.T_V3D.LeaderLine);
            }
        }

        /// <summary>
        /// Builds the list of every node number in the report's coordinate table and hands it to
        /// the overload that takes a node list.
        /// </summary>
        private void Show_Rest_Notes_Plot()
        {
            var lCII_COOR_TBL = (from r in sReport.CII_COOR_TBLs select r.COOR_NODE).ToList();
            Show_Rest_Notes_Plot(lCII_COOR_TBL);
        }
    }
}

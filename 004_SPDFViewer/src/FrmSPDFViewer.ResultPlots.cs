/*
 * Builds and refreshes the result overlays of the 3D piping view: a hot-deformed copy of the
 * model, dimension marks between selected elements, support load labels, displacement labels, and
 * the note text for a picked support. Each Show_ method first removes its previous visuals from
 * both MainViewPort and SortViewPort and clears the list or field that tracks them (EL_PRITEROHs,
 * dIM_3D, sLOADS_3Ds, dISPL_3Ds). It then rebuilds them from the current report and adds the new
 * visuals to SortViewPort only. The parameterless overloads gather the inputs from sReport and
 * pass them to the overloads that do the drawing.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{

    public partial class FrmSPDFViewer : Window
    {
        #region Methods

        /// <summary>
        /// Redraws the hot-deformed overlay for the given report. Old deformed visuals are removed
        /// from both viewports before EL_PRITEROHs is cleared, because the list is the only record
        /// of them. With no displacement rows, the method warns once and turns the option off in
        /// viewOptions, the menu and the context menu, so the three stay in step.
        /// </summary>
        public void Show_HotDefromed_Plot(SReport _sReport)
        {
            if (_sReport == null)
                return;
            foreach (var item in _sReport.EL_PRITEROHs)
            {
                MainViewPort.Children.Remove(item.V3D);
                SortViewPort.Children.Remove(item.V3D);
            }
            _sReport.EL_PRITEROHs.Clear();
            if (_sReport.DISPLACEMENTS_TBLs.Count() == 0)
            {
                MessageBox.Show($"Displacement data are required to show deformed piping.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                viewOptions.IsShowHotDeformed = false;
                mnuViewOption_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
                cmforMainViewPort_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
                return;
            }

            // Fills EL_PRITEROHs with a copy of the model displaced by the hot shape factor.
            EL_PRITERO.ReturnDeformedPiping(_sReport.EL_3DMs, _sReport.DISPLACEMENTS_TBLs, _sReport.JOBNAME, EL_PRITERO.DisShapeFactorHot, _sReport.EL_PRITEROHs);
            // One semi-transparent brush is shared by every deformed element, so they all look
            // alike and the undeformed model stays visible through them.
            Brush clrDeformedColor = Brushes.LightSkyBlue.ApplyTranspancy(50);
            foreach (EL_PRITERO _item in _sReport.EL_PRITEROHs)
            {
                _item.DColor = clrDeformedColor;
                MeshElement3D v3d = _item.V3D;
                // Types are matched exactly with GetType, so a subclass of one of these mesh types
                // would not enter its base type's branch. Anything not listed is cast to
                // MeshPipe3D. Each branch calls Create to rebuild the mesh from the displaced
                // element before the fill is set.
                if (v3d.GetType() == typeof(MeshElbow3D))
                {
                    MeshElbow3D _nv3d = (MeshElbow3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                else if (v3d.GetType() == typeof(MeshFlange3D))
                {

                    MeshFlange3D _nv3d = (MeshFlange3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                else if (v3d.GetType() == typeof(MeshValve3D))
                {
                    MeshValve3D _nv3d = (MeshValve3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                else if (v3d.GetType() == typeof(MeshReducer3D))
                {
                    MeshReducer3D _nv3d = (MeshReducer3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                else if (v3d.GetType() == typeof(MeshExpJoint3D))
                {
                    MeshExpJoint3D _nv3d = (MeshExpJoint3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                else
                {
                    MeshPipe3D _nv3d = (MeshPipe3D)v3d;
                    _nv3d.Create();
                    _nv3d.Fill = clrDeformedColor;
                }
                // The deformed copy goes only into SortViewPort. The removal at the top of the
                // method covers both viewports.
                SortViewPort.Children.Add(v3d);
            }
        }

        #endregion Methods

        /// <summary>
        /// Picks the element range to dimension from the current selection. With no report or
        /// nothing selected, both ends are null and the old dimension is simply cleared. With one
        /// selected element, it is both ends. With several, the rows with the lowest and highest
        /// EL_ID are used: for selected IDs 12, 5 and 30, the dimension runs from the row with
        /// EL_ID 5 to the row with EL_ID 30.
        /// </summary>
        private void Show_Dim()
        {
            CII_EL_TBL first;
            CII_EL_TBL last;
            if (sReport == null || sReport.EL_3DMs.Where(r => r.IsSelected).Count() == 0)
            {
                first = null;
                last = null;
            }
            else if (sReport.EL_3DMs.Where(r => r.IsSelected).Count() == 1)
            {
                EL_PRITERO _nEL_PRITERO = sReport.EL_3DMs.Where(r => r.IsSelected).First();
                first = _nEL_PRITERO.EL_TBL;
                last = _nEL_PRITERO.EL_TBL;
            }
            else
            {
                int mINID = sReport.EL_3DMs.Where(r => r.IsSelected).Min(r => r.EL_ID);
                int mAXID = sReport.EL_3DMs.Where(r => r.IsSelected).Max(r => r.EL_ID);
                // First throws if CII_EL_TBLs has no row with that EL_ID, so every selected
                // element's ID must also appear in that table.
                first = sReport.CII_EL_TBLs.Where(r => r.EL_ID == mINID).First();
                last = sReport.CII_EL_TBLs.Where(r => r.EL_ID == mAXID).First();
            }
            Show_Dim(first, last);
        }
        /// <summary>
        /// The old dimension visuals are always removed, but dIM_3D keeps pointing at the old
        /// object when nothing new is built. Removing its visuals again on a later call does no
        /// harm.
        /// </summary>
        private void Show_Dim(CII_EL_TBL eL_TBL1, CII_EL_TBL eL_TBL2)
        {
            if (dIM_3D != null)
            {
                foreach (MeshElement3D visual3D in dIM_3D.V3Ds)
                {
                    MainViewPort.Children.Remove(visual3D);
                    SortViewPort.Children.Remove(visual3D);
                }
                foreach (TextVisual3D_JS visual3D in dIM_3D.T_V3Ds)
                {
                    MainViewPort.Children.Remove(visual3D);
                    SortViewPort.Children.Remove(visual3D);
                }
            }
            // A new dimension is built only when the start row exists and dimensions are switched
            // on. A null second row is passed through to DIM_3D as it is.
            if (eL_TBL1 != null&& IsViewDim)
            {
                dIM_3D = new DIM_3D(eL_TBL1, eL_TBL2, sReport.CII_COOR_TBLs, MyPrograms.sPDFViewer, false, false);
                foreach (MeshElement3D visual3D in dIM_3D.V3Ds)
                {
                    SortViewPort.Children.Add(visual3D);
                }
                foreach (TextVisual3D_JS visual3D in dIM_3D.T_V3Ds)
                {
                    SortViewPort.Children.Add(visual3D);
                }
            }
        }
        /// <summary>
        /// Plots loads for every node that has a coordinate row.
        /// </summary>
        private void Show_Loads_Plot()
        {
            if (sReport == null)
                return;
            List<int> nODEs = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
            Show_Loads_Plot(nODEs);
        }
        /// <summary>
        /// Replaces the load labels with ones for the listed nodes only. Leader lines are separate
        /// visuals, so they are added and removed on their own.
        /// </summary>
        private void Show_Loads_Plot(List<int> nODEs)
        {
            foreach (SLOADS_3D item in sLOADS_3Ds)
            {
                MainViewPort.Children.Remove(item.T_V3D);
                SortViewPort.Children.Remove(item.T_V3D);
                if (item.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(item.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(item.T_V3D.LeaderLine);
                }
            }
            sLOADS_3Ds.Clear();
            if (sReport == null)
                return;
            double len1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000) * EL_PRITERO.GPS;
            foreach (LOADS_TBL r1 in sReport.LOADS_TBLs.Where(r => nODEs.Contains(r.NODE)))
            {
                double od1 = 0;
                // The nominal pipe size is turned into an outside-diameter string. The inch branch
                // divides it by 25.4, so the value is treated as millimetres. For example, "168.3"
                // gives 168.3 / 25.4 ≈ 6.63 before the GPS scale is applied. A non-numeric result
                // leaves od1 at 0.
                string nOD1 = r1.COOR_TBL.COOR_REF_PSIZEN.ToString().ODfromNPS();
                if (nOD1.IsNumeric())
                {
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                        od1 = nOD1.ToDouble() / 25.4 * EL_PRITERO.GPS;
                    else
                        od1 = nOD1.ToDouble() * EL_PRITERO.GPS;
                }
                string p1 = "";
                // Only non-zero force components are listed, joined by commas. Skewed supports
                // show Fy with the absolute axial and lateral forces; others show the global Fx,
                // Fy and Fz. With Fx = 0, Fy = -500 and Fz = 200, the text is "Fy= …,Fz= …".
                if (r1.IsSkewed)
                {
                    if (r1.FY3.Abs() > 0)
                        p1 = p1 + "Fy= " + r1.FY3_;
                    if (r1.FA_ABS3 > 0)
                        p1 = p1 + (p1 == "" ? "" : ",") + "|Fa|= " + r1.FA_ABS3_;
                    if (r1.FL_ABS3 > 0)
                        p1 = p1 + (p1 == "" ? "" : ",") + "|Fl|= " + r1.FL_ABS3_;
                }
                else
                {
                    if (r1.FX3.Abs() > 0)
                        p1 = p1 + "Fx= " + r1.FX3_;
                    if (r1.FY3.Abs() > 0)
                        p1 = p1 + (p1 == "" ? "" : ",") + "Fy= " + r1.FY3_;
                    if (r1.FZ3.Abs() > 0)
                        p1 = p1 + (p1 == "" ? "" : ",") + "Fz= " + r1.FZ3_;
                }
                // Finds the steel member whose end point (PT2) is nearest the support's plan position
                // (Y forced to 0).
                SteelMember3D p1E_STEEL = colBEAM_3Ds.
                     OrderBy(r => (new Point3D(r.PT2.X, 0, r.PT2.Z) - new Point3D(r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS)).Length).FirstOrDefault();
                // The label direction is the plan-view unit vector from the support toward the PT1
                // end of the nearest steel member. It stays zero when there are no steel members,
                // and it is left unnormalised when PT1 sits on the support in plan, which avoids
                // dividing by zero.
                Vector3D sTU_V1 = new Vector3D(0, 0, 0);
                if (p1E_STEEL != null)
                {
                    sTU_V1 = new Vector3D(p1E_STEEL.PT1.X - r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, 0, p1E_STEEL.PT1.Z - r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS);
                    if (sTU_V1.Length != 0)
                        sTU_V1.Normalize();
                }
                // All coordinates and the diameter are multiplied by EL_PRITERO.GPS so they match
                // the scale of the drawn model.
                SLOADS_3D sLOADS_3D = new SLOADS_3D(r1.COOR_TBL.COOR_NODE, r1.COOR_TBL.COOR_X9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Y9 * EL_PRITERO.GPS, r1.COOR_TBL.COOR_Z9 * EL_PRITERO.GPS, od1, r1.COOR_TBL.COOR_VH, sTU_V1, p1, 1, sReport, false);
                sLOADS_3Ds.Add(sLOADS_3D);

                SortViewPort.Children.Add(sLOADS_3D.T_V3D);
                if (sLOADS_3D.T_V3D.LeaderLine != null)
                    SortViewPort.Children.Add(sLOADS_3D.T_V3D.LeaderLine);
            }
        }
        /// <summary>
        /// Plots displacements for every node that has a coordinate row.
        /// </summary>
        private void Show_Displ_Plot()
        {
            if (sReport == null)
                return;
            List<int> nODEs = sReport.CII_COOR_TBLs.Select(r => r.COOR_NODE).ToList();
            Show_Displ_Plot(nODEs);
        }
        /// <summary>
        /// Rebuilds the displacement labels. Old mesh and text visuals, and any leader lines, are
        /// removed from both viewports before dISPL_3Ds is cleared.
        /// </summary>
        private void Show_Displ_Plot(List<int> nODEs)
        {
            foreach (DISPL_3D item in dISPL_3Ds)
            {
                foreach (MeshElement3D visual3D in item.V3Ds)
                {
                    MainViewPort.Children.Remove(visual3D);
                    SortViewPort.Children.Remove(visual3D);
                }
                foreach (TextVisual3D_JS visual3D in item.T_V3Ds)
                {
                    MainViewPort.Children.Remove(visual3D);
                    SortViewPort.Children.Remove(visual3D);
                    if (visual3D.LeaderLine != null)
                    {
                        MainViewPort.Children.Remove(visual3D.LeaderLine);
                        SortViewPort.Children.Remove(visual3D.LeaderLine);
                    }
                }
            }
            dISPL_3Ds.Clear();
            if (sReport == null)
                return;
            // The report's unit text is normalised so it can be compared with "mm" below, which
            // selects 0 decimals for millimetres and 1 for anything else.
            string dUltis = sReport.DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");

            // Labels are considered only at bend reference nodes and load nodes. A node found in
            // both lists is still matched just once, because the list is used only through
            // Contains. The bend list is kept separately so DISPL_3D can be told whether the node
            // is a bend reference node.
            List<int> nodes_Interest = new List<int>();
            List<int> list = sReport.CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
            nodes_Interest.AddRange(list);
            nodes_Interest.AddRange(sReport.LOADS_TBLs.Select(r => r.NODE).ToList());
            // Displacement rows with no coordinate row give a null r2 in the group join and are
            // skipped, since they have no position to plot.
            var mmm = from r1 in sReport.DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE))
                      join r2 in sReport.CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE into r3D
                      from r2 in r3D.DefaultIfEmpty()
                      where r2 != null
                      select new { r1, VH = r2.COOR_VH };
            foreach (var rr in mmm)
            {
                int nODE = rr.r1.NODE;
                // Skewed nodes, other than flat-turn elbows, use displacements resolved along and
                // across the pipe. Each component must reach its own show limit.
                // UpdateDADLwithSign then gives the rounded values their signs from DX and DZ. The
                // true flag tells DISPL_3D the values are axial and lateral rather than global X
                // and Z.
                if (rr.r1.IsSkewed && !rr.r1.IsFlatTurnElbow)
                {
                    double dAX = 0;
                    double dLAT = 0;
                    double dLFT = 0;

                    if (rr.r1.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                    {
                        dAX =  Math.Round(rr.r1.DA_MAX, dUltis == "mm" ? 0 : 1);
                    }
                    if (rr.r1.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                    {
                        dLAT = Math.Round(rr.r1.DL_MAX, dUltis == "mm" ? 0 : 1);
                    }
                    if (rr.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        dLFT =  Math.Round(rr.r1.DY_LIFTOFF, dUltis == "mm" ? 0 : 1);
                    }
                    // The check runs after rounding, so a value that passes its limit but rounds
                    // to zero is not shown. For example, 0.4 mm becomes 0.
                    if (dAX != 0 || dLAT != 0 || dLFT != 0)
                    {
                        DISPLACEMENTS_TBL.UpdateDADLwithSign(rr.r1.COOR_TBL.COOR_VH, rr.r1.DX_MAX, rr.r1.DZ_MAX, ref dAX, ref dLAT);
                        DISPL_3D dISPL_3D = new DISPL_3D(nODE, list.Contains(nODE), sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, true, dAX, dLAT, dLFT, 1, sReport, false);
                        dISPL_3Ds.Add(dISPL_3D);
                        foreach (MeshElement3D visual3D in dISPL_3D.V3Ds)
                        {
                            SortViewPort.Children.Add(visual3D);
                        }
                        foreach (TextVisual3D_JS visual3D in dISPL_3D.T_V3Ds)
                        {
                            SortViewPort.Children.Add(visual3D);
                            if (visual3D.LeaderLine != null)
                                SortViewPort.Children.Add(visual3D.LeaderLine);
                        }
                    }
                }
                else
                {
                    double dAX = 0;
                    double dLAT = 0;
                    double dLFT = 0;
                    // For global directions, the limit depends on the pipe's run. DX counts as
                    // axial when the pipe runs along X (|VH.X| > 0.99) and as lateral otherwise;
                    // DZ follows the same rule against VH.Z. With VH = (1,0,0) and DX_MAX = 3, DX
                    // is shown only if 3 reaches the axial limit.
                    if ((rr.VH.X.Abs() > 0.99 && rr.r1.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) || (rr.VH.X.Abs() <= 0.99 && rr.r1.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                    {
                        dAX =  Math.Round(rr.r1.DX_MAX, dUltis == "mm" ? 0 : 1);
                    }
                    if ((rr.VH.Z.Abs() > 0.99 && rr.r1.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) || (rr.VH.Z.Abs() <= 0.99 && rr.r1.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement))
                    {
                        dLAT = Math.Round(rr.r1.DZ_MAX, dUltis == "mm" ? 0 : 1);
                    }
                    if (rr.r1.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        dLFT =  Math.Round(rr.r1.DY_LIFTOFF, dUltis == "mm" ? 0 : 1);
                    }
                    if (dAX != 0 || dLAT != 0 || dLFT != 0)
                    {
                        DISPL_3D dISPL_3D = new DISPL_3D(nODE, list.Contains(nODE), sReport.CII_EL_TBLs, sReport.CII_COOR_TBLs, false, dAX, dLAT, dLFT, 1, sReport, false);
                        dISPL_3Ds.Add(dISPL_3D);
                        foreach (MeshElement3D visual3D in dISPL_3D.V3Ds)
                        {
                            SortViewPort.Children.Add(visual3D);
                        }
                        foreach (TextVisual3D_JS visual3D in dISPL_3D.T_V3Ds)
                        {
                            SortViewPort.Children.Add(visual3D);
                            if (visual3D.LeaderLine != null)
                                SortViewPort.Children.Add(visual3D.LeaderLine);
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Shows the merged input note of the first restraint-note row whose node matches the
        /// picked support, or "No notes" when there is none.
        /// </summary>
        public void Show_Support_Note(SUPP_PRITERO sUPP_PRITERO)
        {
            REST_NOTE_TBL zR = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == sUPP_PRITERO.NODE).FirstOrDefault();
            if (zR != null)
                txtSupportNotes.Text = zR.REST_MERGED_INPUTNOTE;
            else
                txtSupportNotes.Text = "No notes";

        }
    }
}

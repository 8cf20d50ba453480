/*
 * Shows details for the selected steel members and draws a 3D dimension for a selected support.
 * Show_ColDIM3D finds a column for the support's MAX load row, either by STAAD beam number or by
 * searching nearby columns. It replaces the dimension held in colDIM_3D, the state it shares
 * across calls. Show_Beam_Info fills the beam text boxes and enables the copy and translate
 * buttons only when one member is selected, and those handlers read the same selection.
 * cmdManageELs_Click edits the module's elevation list, then refreshes the plot and saves the
 * list.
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
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView
    {
        private void Show_ColDIM3D(SUPP_PRITERO sUPP_PRITERO)
        {
            // BEAMID stays 0 when there is no STAAD model or no member matches, and that sends
            // control to the nearby-column search below.
            int BEAMID = 0;
            // The old dimension is removed from both viewports before anything else, so
            // deselecting the support or failing a lookup leaves no stale dimension behind.
            if (colDIM_3D != null)
            {
                foreach (var MeshElement3D in colDIM_3D.V3Ds)
                {
                    SortViewPort.Children.Remove(MeshElement3D);
                    MainViewPort.Children.Remove(MeshElement3D);
                }
                foreach (var TextElement3D in colDIM_3D.T_V3Ds)
                {
                    SortViewPort.Children.Remove(TextElement3D);
                    MainViewPort.Children.Remove(TextElement3D);
                }
            }
            colDIM_3D = null;
            if (sUPP_PRITERO == null || !sUPP_PRITERO.IsSelected) return;

            LOADS_TBL pLOADS_TBL = sUPP_PRITERO.LOADS_TBL_MAX;
            if (pLOADS_TBL == null) return;
            // D is the support OD, or a default of 88.9 (mm) or 3 (other units) when OD is 0,
            // scaled by GPS. With OD 0, mm and GPS 1, D is 88.9, so both dimension points sit 0.6
            // × 88.9 = 53.34 above PT0.Y.
            double D = (sUPP_PRITERO.OD == 0 ? (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 88.9 : 3) : sUPP_PRITERO.OD) * EL_PRITERO.GPS;//column size
            Point3D ptColTop = new Point3D(0, 0, 0);
            if (STAAD != null)
            {
                // Stripping the "Beam-" prefix leaves the number matched against member IDs; the
                // lookup rejects a value of 0 outright.
                BEAMID = pLOADS_TBL.BEAMNAME.Replace("Beam-", "").ToInt32();
                var member = STAAD.Members.FirstOrDefault(r => BEAMID != 0 && r.ID == BEAMID);
                if (member == null) BEAMID = 0;
                if (member != null)
                {
                    var node = member.SteelNode1;
                    // X and Z come from the member's first node, shifted by the CII coordinate
                    // offsets and scaled by GPS. Y is the support's raised Y, the same as
                    // ptColEl's.
                    ptColTop = new Point3D((node.CoordPoint.X + CII_COOR_TBL.Shift_X) * EL_PRITERO.GPS, sUPP_PRITERO.PT0.Y + 0.6d * D, (node.CoordPoint.Z + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS);
                }
            }
            if (BEAMID == 0)
            {
                // The fallback searches columns within len in plan (6000 in mm, 240 otherwise)
                // whose height range overlaps elev ± lenTOL.
                double len = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 6000 : 240;
                // The plan axes depend on NorthDir. With "-X", east = -C_NORTH and north =
                // -C_EAST; otherwise east = C_EAST and north = -C_NORTH. For example, C_EAST 100
                // and C_NORTH 50 give (100, -50) by default.
                double east = NorthDir == "-X" ? -pLOADS_TBL.C_NORTH : pLOADS_TBL.C_EAST;
                double north = NorthDir == "-X" ? -pLOADS_TBL.C_EAST : -pLOADS_TBL.C_NORTH;
                double elev = pLOADS_TBL.C_EL;
                double lenTOL = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1000 : 40;
                // Passing 0 for both Y values makes Dis a plan distance in X and Z. With elev 5000
                // mm and lenTOL 1000, a column from 0 to 4100 passes because 4100 > 4000.
                List<SteelMember3D> members = SteelMember3Ds.Where(r => r.BeamType == BeamTypes.Column && MyFunctions.Dis(east, 0, north, r.X1, 0, r.Z1) < len && Math.Max(r.Y1, r.Y2) > elev - lenTOL && Math.Min(r.Y1, r.Y2) < elev + lenTOL).ToList();
                // Of the candidates, the one whose first point is nearest in plan is used.
                SteelMember3D member = members.OrderBy(r => MyFunctions.Dis(east, 0, north, r.X1, 0, r.Z1)).FirstOrDefault();
                // When no column is found, the method returns and colDIM_3D stays null.
                if (member == null) return;
                ptColTop = new Point3D(member.X91 * EL_PRITERO.GPS, sUPP_PRITERO.PT0.Y + 0.6d * D, member.Z91 * EL_PRITERO.GPS);
            }
            Point3D ptColEl = new Point3D(sUPP_PRITERO.PT0.X, sUPP_PRITERO.PT0.Y + 0.6d * D, sUPP_PRITERO.PT0.Z);

            Vector3D dirDW = Point3D.Subtract(ptColEl, ptColTop); dirDW.Normalize();//pointing to bottom
            // Feet-and-inches text is used only when a STAAD model is loaded in feet.
            bool IsFtIn = STAAD != null && STAAD.Unit_L == Unit_Ls.ft;

            Vector3D DIM_3XYZ = new Vector3D(pLOADS_TBL.COOR_TBL.COOR_VH.X, pLOADS_TBL.COOR_TBL.COOR_VH.Y, pLOADS_TBL.COOR_TBL.COOR_VH.Z);
            // A zero-length COOR_VH vector is replaced by the X axis, so DIM_3D always gets a
            // nonzero direction.
            Vector3D _XYZ = DIM_3XYZ.Length == 0 ? new Vector3D(1, 0, 0) : DIM_3XYZ;
            colDIM_3D = new DIM_3D(ptColTop, ptColEl, 0.6 * D, 1, _XYZ, IsFtIn);
            foreach (var MeshElement3D in colDIM_3D.V3Ds)
            {
                SortViewPort.Children.Add(MeshElement3D);
            }
            foreach (var TextElement3D in colDIM_3D.T_V3Ds)
            {
                SortViewPort.Children.Add(TextElement3D);
            }
        }

        /// <summary>
        /// Copies the start point of the first selected member as one line of text. The "0" format
        /// is used for mm and "0.0" otherwise, so an East1 of 1234.56 mm becomes "EAST: 1235".
        /// </summary>
        private void cmdCopyBeamStartCoord_Click(object sender, RoutedEventArgs e)
        {
            var member3D = SteelMember3Ds.FirstOrDefault(r => r.IsSelected); if (member3D == null) return;

            var mResult = MessageBox.Show("Do you want to copy Start Coordinates of the steel member [" + member3D.Name + "] to Clipboard", "Confrimation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (mResult != MessageBoxResult.OK) return;

            var FMT = EL_PRITERO.UNIT_L == Unit_Ls.mm ? "0" : "0.0";
            string sText = $"EAST: {member3D.East1.ToString(FMT)}; NORTH: {member3D.North1.ToString(FMT)}; ELEVATION: {member3D.Elev1.ToString(FMT)}; UNIT_L: {EL_PRITERO.UNIT_L}";
            Clipboard.SetText(sText);
            // The confirmation shows each "; "-separated field on its own line.
            sText = "Following Coordinates have been copied.\r\n" + sText.Replace("; ", "\r\n") + "\r\nPaste them to STAAD model translation.";
            MessageBox.Show(sText, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Works like the start-coordinate copy but uses the member's second point (East2, North2,
        /// Elev2).
        /// </summary>
        private void cmdCopyBeamEndCoord_Click(object sender, RoutedEventArgs e)
        {
            var member3D = SteelMember3Ds.FirstOrDefault(r => r.IsSelected); if (member3D == null) return;

            var mResult = MessageBox.Show("Do you want to copy End Coordinates of the steel member [" + member3D.Name + "] to Clipboard", "Confrimation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (mResult != MessageBoxResult.OK) return;

            var FMT = EL_PRITERO.UNIT_L == Unit_Ls.mm ? "0" : "0.0";
            string sText = $"EAST: {member3D.East2.ToString(FMT)}; NORTH: {member3D.North2.ToString(FMT)}; ELEVATION: {member3D.Elev2.ToString(FMT)}; UNIT_L: {EL_PRITERO.UNIT_L}";
            Clipboard.SetText(sText);
            sText = "Following Coordinates have been copied.\r\n" + sText.Replace("; ", "\r\n") + "\r\nPaste them to STAAD model translation.";
            MessageBox.Show(sText, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Finds the STAAD node whose No equals the member's N1 and stores it in the button's Tag,
        /// where the shared rotate-and-translate handler can read it. That handler is called with
        /// null event arguments. Any missing selection, model or node ends the method silently.
        /// </summary>
        private void cmdTranslateBeamStart_Click(object sender, RoutedEventArgs e)
        {
            var member3D = SteelMember3Ds.FirstOrDefault(r => r.IsSelected); if (member3D == null) return;
            if (STAAD == null) return;
            var node = STAAD.Nodes.FirstOrDefault(r => r.No == member3D.N1); if (node == null) return;
            cmdTranslateBeamStart.Tag = node;
            mnuRotateAndTranslateSTAAD_Click(sender, null);
        }
        /// <summary>
        /// Same as the start variant but uses N2 and stores the node on cmdTranslateBeamEnd.
        /// </summary>
        private void cmdTranslateBeamEnd_Click(object sender, RoutedEventArgs e)
        {
            var member3D = SteelMember3Ds.FirstOrDefault(r => r.IsSelected); if (member3D == null) return;
            if (STAAD == null) return;
            var node = STAAD.Nodes.FirstOrDefault(r => r.No == member3D.N2); if (node == null) return;
            cmdTranslateBeamEnd.Tag = node;
            mnuRotateAndTranslateSTAAD_Click(sender, null);
        }

        /// <summary>
        /// Collects the MAX-case rows from every loaded report whose point lies inside the module's
        /// box. It uses the same axis mapping as Show_ColDIM3D, but takes C_EL_TOS as the height.
        /// </summary>
        private void cmdManageELs_Click(object sender, RoutedEventArgs e)
        {
            List<LOADS_TBL> MaxLOADS_TBLs = new List<LOADS_TBL>();
            foreach (var pSPDF in SelsPDFs.Where(r => r.sReport != null && r.sReport.LOADS_TBLs.Count() > 0))
            {
                MaxLOADS_TBLs.AddRange(pSPDF.sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" && moduleDefineTable.VBox.IsIncludes(EL_PRITERO.NorthDir == "-X" ? new Point3D(-r.C_NORTH, r.C_EL_TOS, -r.C_EAST) : new Point3D(r.C_EAST, r.C_EL_TOS, -r.C_NORTH))));
            }
            // The list starts from the module's elevations, but a non-empty list loaded from the
            // CSV file replaces it entirely.
            var ELs = new List<double>();
            ELs.AddRange(moduleDefineTable.ELs);
            List<double> elList = ELsCSVManager.Load(frmSPDFViewer.WFolder, moduleDefineTable.Name);
            if (elList.Count() > 0) ELs = elList;
            FrmELsEditor frm = new FrmELsEditor(ELs, SteelMember3Ds, MaxLOADS_TBLs) { Owner = this };
            // On OK the result is deduplicated and sorted, so {3, 1, 3} becomes {1, 3}. The plot
            // group is then refreshed and the list is written back to the CSV.
            if (frm.ShowDialog() == true)
            {
                moduleDefineTable.ELs.Clear();
                moduleDefineTable.ELs.AddRange(frm.Result.Distinct().OrderBy(r => r));
                cmbPlotGroup_SelectionChanged(null, null);
                ELsCSVManager.Save(frmSPDFViewer.WFolder, moduleDefineTable.Name, moduleDefineTable.ELs);
            }
        }

        /// <summary>
        /// Takes the length unit from the STAAD model when one is loaded, otherwise from
        /// EL_PRITERO.
        /// </summary>
        private void Show_Beam_Info()
        {
            List<SteelMember3D> selectedMembers = this.SteelMember3Ds.Where(r => r.IsSelected).ToList();
            var _Unit_L = EL_PRITERO.UNIT_L; if (STAAD != null) _Unit_L = STAAD.Unit_L;

            // With nothing selected, every field is cleared and all four buttons are disabled.
            if (selectedMembers.Count() == 0)
            {
                txtBeamID.Text = "";
                txtBeamSize.Text = "";
                txtBeamLength.Text = "";

                txtSTAADBeamStartNode.Text = "";
                txtBeamStartEast.Text = "";
                txtBeamStartNorth.Text = "";
                txtBeamStartEL.Text = "";

                txtSTAADBeamEndNode.Text = "";
                txtBeamEndEast.Text = "";
                txtBeamEndNorth.Text = "";
                txtBeamEndEL.Text = "";

                cmdTranslateBeamStart.IsEnabled = false;
                cmdTranslateBeamEnd.IsEnabled = false;
                cmdCopyBeamStartCoord.IsEnabled = false;
                cmdCopyBeamEndCoord.IsEnabled = false;
            }
            else if (selectedMembers.Count() > 1)
            {
                txtBeamID.Text = "Various";
                txtBeamSize.Text = selectedMembers.Select(r => r.SecName).Distinct().ToList().Count() == 1 ? selectedMembers[0].SecName : "Various";
                txtBeamLength.Text = selectedMembers.Select(r => r.Length).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].Length, _Unit_L, true) : "Various";

                txtSTAADBeamStartNode.Text = selectedMembers.Select(r => r.N1).Distinct().ToList().Count() == 1 ? selectedMembers[0].N1.ToString() : "Various";
                txtBeamStartEast.Text = selectedMembers.Select(r => r.East1).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].East1, _Unit_L, true) : "Various";
                txtBeamStartNorth.Text = selectedMembers.Select(r => r.North1).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].North1, _Unit_L, true) : "Various";
                txtBeamStartEL.Text = selectedMembers.Select(r => r.Elev1).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].Elev1, _Unit_L, true) : "Various";

                txtSTAADBeamEndNode.Text = selectedMembers.Select(r => r.N2).Distinct().ToList().Count() == 1 ? selectedMembers[0].N2.ToString() : "Various";
                txtBeamEndEast.Text = selectedMembers.Select(r => r.East2).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].East2, _Unit_L, true) : "Various";
                txtBeamEndNorth.Text = selectedMembers.Select(r => r.North2).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].North2, _Unit_L, true) : "Various";
                txtBeamEndEL.Text = selectedMembers.Select(r => r.Elev2).Distinct().ToList().Count() == 1 ? MyFunctions.ShowCoordinates(selectedMembers[0].Elev2, _Unit_L, true) : "Various";

                cmdTranslateBeamStart.IsEnabled = false;
                cmdTranslateBeamEnd.IsEnabled = false;
                cmdCopyBeamStartCoord.IsEnabled = false;
                cmdCopyBeamEndCoord.IsEnabled = false;
            }
            else
            {
                // The ID field shows the STAAD member number when a model is loaded, otherwise the
                // member's name.
                txtBeamID.Text = STAAD != null ? selectedMembers[0].ID.ToString() : selectedMembers[0].Name;
                txtBeamSize.Text = selectedMembers[0].SecName;
                txtBeamLength.Text = MyFunctions.ShowCoordinates(selectedMembers[0].Length, _Unit_L, true);

                txtSTAADBeamStartNode.Text = selectedMembers[0].N1.ToString();
                txtBeamStartEast.Text = MyFunctions.ShowCoordinates(selectedMembers[0].East1, _Unit_L, true);
                txtBeamStartNorth.Text = MyFunctions.ShowCoordinates(selectedMembers[0].North1, _Unit_L, true);
                txtBeamStartEL.Text = MyFunctions.ShowCoordinates(selectedMembers[0].Elev1, _Unit_L, true);

                txtSTAADBeamEndNode.Text = selectedMembers[0].N2.ToString();
                txtBeamEndEast.Text = MyFunctions.ShowCoordinates(selectedMembers[0].East2, _Unit_L, true);
                txtBeamEndNorth.Text = MyFunctions.ShowCoordinates(selectedMembers[0].North2, _Unit_L, true);
                txtBeamEndEL.Text = MyFunctions.ShowCoordinates(selectedMembers[0].Elev2, _Unit_L, true);

                // The copy and translate buttons are enabled only in this single-selection case.
                cmdTranslateBeamStart.IsEnabled = true;
                cmdTranslateBeamEnd.IsEnabled = true;
                cmdCopyBeamStartCoord.IsEnabled = true;
                cmdCopyBeamEndCoord.IsEnabled = true;
            }
        }
    }
}

/*
 * Fills the viewer's detail panels from the current selection in sReport: the element summary text
 * boxes, the displacement grid and the coordinate or support group. Show_Elements_Data handles
 * three cases (no element selected, one selected, several selected), fills the text fields and
 * hands back the first and last element tables through its ref parameters. The displacement and
 * coordinate methods each collect node numbers from the selected elements, PRITEROH elements and
 * supports, then filter the report's tables by those nodes. Neither of those two checks sReport
 * for null, so it must be loaded before they are called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System;
using OxyPlot.Wpf;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        public void Show_Elements_Data(ref CII_EL_TBL EL_TBL1, ref CII_EL_TBL EL_TBL2)
        {
            // A missing report or an empty selection clears every field and sets both out tables
            // to null.
            if (sReport == null || sReport.EL_3DMs.Where(r => r.IsSelected).Count() == 0)
            {
                lblEL_NODES.Text = "Nodes (F / T)";
                txtEL_NPS.Text = "";
                txtEL_NODES.Text = "";
                txtEL_TAG.Text = "";
                txtEL_DX.Text = "";
                txtEL_DY.Text = "";
                txtEL_DZ.Text = "";
                EL_TBL1 = null;
                EL_TBL2 = null;
            }
            else if (sReport.EL_3DMs.Where(r => r.IsSelected).Count() == 1)
            {
                // With exactly one element selected, both ref parameters point to the same table.
                EL_PRITERO EL = sReport.EL_3DMs.Where(r => r.IsSelected).First();
                lblEL_NODES.Text = "Nodes (F / T)";
                txtEL_NPS.Text = EL.NPS;
                txtEL_NODES.Text = string.Format("{0} / {1}", EL.EL_TBL.EL_FROM, EL.EL_TBL.EL_TO);
                SPDFSearch.ShowFieldData(sPDFSearch, txtEL_TAG, EL.ENG_TAG);
                txtEL_DX.Text = EL.DX_STR;
                txtEL_DY.Text = EL.DY_STR;
                txtEL_DZ.Text = EL.DZ_STR;
                EL_TBL1 = EL.EL_TBL;
                EL_TBL2 = EL.EL_TBL;
            }
            else
            {
                lblEL_NODES.Text = "Nodes";
                // With several selected, the span runs from the lowest to the highest EL_ID,
                // whether or not the ids in between are selected.
                int MIN_ID = sReport.EL_3DMs.Where(r => r.IsSelected).Min(r => r.EL_ID);
                int MAX_ID = sReport.EL_3DMs.Where(r => r.IsSelected).Max(r => r.EL_ID);
                // Sizes are made three-digit strings so min and max compare as text; sizes 4 and
                // 12 give "004" and "012", shown as a range with inch marks.
                string NPS_1 = sReport.EL_3DMs.Where(r => r.IsSelected).Min(r => r.PSIZE.ToInt32()).ToString("000");
                string NPS_2 = sReport.EL_3DMs.Where(r => r.IsSelected).Max(r => r.PSIZE.ToInt32()).ToString("000");
                if (NPS_1 == NPS_2) txtEL_NPS.Text = NPS_1.PSize_NPS();
                else txtEL_NPS.Text = NPS_1.PSize_NPS() + "\" ~ " + NPS_2.PSize_NPS() + "\"";
                // The node text joins the FROM node of the lowest-id element with the TO node of
                // the highest-id element.
                txtEL_NODES.Text = string.Format("{0} ~ ", sReport.EL_3DMs.Where(r => r.EL_ID == MIN_ID).First().EL_FROM)
                                 + string.Format("{0}", sReport.EL_3DMs.Where(r => r.EL_ID == MAX_ID).First().EL_TO);
                // The tag list is built from the selected elements with a non-empty tag.
                SPDFSearch.ShowFieldData(sPDFSearch, txtEL_TAG, string.Join(", ", sReport.EL_3DMs.Where(r => r.IsSelected && r.ENG_TAG != "").Select(r => r.ENG_TAG)));
                // The delta is the straight vector from the lowest-id element's start point to the
                // highest-id element's end point, not a sum along the run.
                Vector3D tDxyz = Point3D.Subtract(sReport.EL_3DMs.Where(r => r.EL_ID == MAX_ID).First().PT_TO, sReport.EL_3DMs.Where(r => r.EL_ID == MIN_ID).First().PT_FROM);
                // Metre coordinates keep three decimals; any other unit is rounded to whole
                // numbers.
                if (sReport.COOR_UNIT_L == Unit_Ls.m)
                {
                    txtEL_DX.Text = tDxyz.X.ToString("0.000");
                    txtEL_DY.Text = tDxyz.Y.ToString("0.000");
                    txtEL_DZ.Text = tDxyz.Z.ToString("0.000");
                }
                else
                {
                    txtEL_DX.Text = tDxyz.X.ToString("0");
                    txtEL_DY.Text = tDxyz.Y.ToString("0");
                    txtEL_DZ.Text = tDxyz.Z.ToString("0");
                }
                // First throws InvalidOperationException if either id has no row in CII_EL_TBLs.
                EL_TBL1 = sReport.CII_EL_TBLs.Where(r => r.EL_ID == MIN_ID).First();
                EL_TBL2 = sReport.CII_EL_TBLs.Where(r => r.EL_ID == MAX_ID).First();
            }
        }

        private void Show_Displacements_Data()
        {
            List<int> nodes = new List<int>();
            // Union removes duplicates among element nodes; the nodes added after it may repeat,
            // which only affects the Contains lookup, not the result.
            nodes.AddRange(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList()
                           .Union(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TO)).Distinct());
            nodes.AddRange(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList());
            nodes.AddRange(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_TO).ToList());
            nodes.AddRange(sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).ToList());
            // Items.Count is read right after ItemsSource is set, so the group hides when no
            // displacement row matches a node.
            grdDisplacements.ItemsSource = sReport.DISPLACEMENTS_TBLs.Where(r => nodes.Contains(r.NODE)).OrderBy(r => r.NODE);
            if (grdDisplacements.Items.Count == 0) grpDisplacements.Visibility = Visibility.Collapsed;
            else grpDisplacements.Visibility = Visibility.Visible;
        }

        private void Show_Coordinates_Data()
        {
            List<int> nodes = new List<int>();
            nodes.AddRange(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList()
                           .Union(sReport.EL_3DMs.Where(r => r.IsSelected).Select(r => r.EL_TO)).Distinct());
            nodes.AddRange(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_FROM).ToList());
            nodes.AddRange(sReport.EL_PRITEROHs.Where(r => r.IsSelected).Select(r => r.EL_TO).ToList());
            nodes.AddRange(sReport.SUPP_3DMs.Where(r => r.IsSelected).Select(r => r.NODE).ToList());
            // Each row is projected to an anonymous type, with the reference size turned into its
            // display string through PSize and PSize_NPS.
            var list = sReport.CII_COOR_TBLs.Where(r => nodes.Contains(r.COOR_NODE)).OrderBy(r => r.COOR_NODE)
                     .Select(r => new { r.NODE_P, NPS_S = r.COOR_REF_PSIZEN.ToString().PSize().PSize_NPS(), r.COOR_EAST, r.COOR_NORTH, r.COOR_EL });

            grdCoordinates.ItemsSource = list;
            // A selected support shows the supports group and hides coordinates, even when
            // coordinate rows matched.
            SUPP_PRITERO supp = sReport.SUPP_3DMs.Where(r => r.IsSelected).FirstOrDefault();
            if (supp != null)
            {
                grpSupports.Visibility = Visibility.Visible;
                grpCoordinates.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Without a selected support, coordinates appear only when at least one row
                // matched; otherwise both groups are hidden.
                if (grdCoordinates.Items.Count > 0)
                {
                    grpCoordinates.Visibility = Visibility.Visible;
                    grpSupports.Visibility = Visibility.Collapsed;
                }
                else
                {
                    grpCoordinates.Visibility = Visibility.Collapsed;
                    grpSupports.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}

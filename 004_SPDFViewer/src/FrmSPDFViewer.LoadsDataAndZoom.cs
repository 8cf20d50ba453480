/*
 * Fills the support-load panel and load grid for the selected support, and moves the 3D camera
 * onto the selected elements or onto a comparison marker point. Show_Loads_Data reads the first
 * selected support from sReport and finds its load rows. For the GARNEMEX license it writes a
 * summary from the node's "MAX" row. It then rebuilds the grid columns according to
 * sReport.DisplayOpt. Both zoom methods work the same way: they build a box, take its center,
 * place an orthographic camera a distance back along the current look direction, and call SetView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Drawing;

namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
        #region Me-Methods
        /// <summary>
        /// Fills the support panel for the first selected support. With no selection it hides the
        /// panels, otherwise it shows the load table and, for GARNEMEX only, the max-load summary.
        /// </summary>
        private void Show_Loads_Data()
        {
            // FirstOrDefault returns null when nothing is selected; when several supports are
            // selected, only the first one in SUPP_3DMs is shown.
            SUPP_PRITERO r = sReport.SUPP_3DMs.Where(r0 => r0.IsSelected).FirstOrDefault();

            if (r == null)
            {
                grpSupports.Visibility = Visibility.Hidden;
                if (MyLicense.Company == Companies.GARNEMEX)
                {
                    grpGARNEMEXSupportLoads.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                grpSupports.Visibility = Visibility.Visible;
                // The coordinates group is hidden whenever a support is shown, so the two panels
                // do not appear together.
                grpCoordinates.Visibility = Visibility.Hidden;

                // sLoad is any row for this node, not a specific case. It is used here only to
                // decide whether the GARNEMEX summary is shown and to read the support type.
                LOADS_TBL sLoad = sReport.LOADS_TBLs.Where(r0 => r0.NODE == r.NODE).FirstOrDefault();

                // One number format serves both the summary fields and the grid columns: "0.0"
                // when FUNITS2 is exactly "kN", otherwise whole numbers. For example, 12.34 shows
                // as "12.3" in kN and as "12" in any other unit string.
                String __ = sReport.FUNITS2 == "kN" ? "0.0" : "0";

                // When the node has no load row at all, this whole block is skipped, and the
                // GARNEMEX panel's visibility and fields are left as they were.
                if (MyLicense.Company == Companies.GARNEMEX && sLoad != null)
                {
                    // The summary reads only the row whose CASE is "MAX". If that row is missing,
                    // the GARNEMEX fields are blanked instead of keeping the previous support's values.
                    LOADS_TBL sLoadMax = sReport.LOADS_TBLs.Where(r0 => r0.CASE == "MAX" && r0.NODE == r.NODE).FirstOrDefault();

                    grpGARNEMEXSupportLoads.Visibility = Visibility.Visible;
                    // The "\r\n" puts the unit suffix on a second line of each label.
                    txtVerticalLoadLabelforSupportLoads.Text = "Vertical\r\nLoads [" + sReport.FUNITS2 + "]";
                    txtHorizontalLoadLabelforSupportLoads.Text = "Horizontal\r\nLoads [" + sReport.FUNITS2 + "]";
                    txtOCCLoadLabelforSupportLoads.Text = "Occasional\r\nLoads [" + sReport.FUNITS2 + "]";
                    this.txtNodeNoforSupportLoads.Text = string.Format("{0}", r.NODE);
                    if (sLoadMax != null)
                    {
                        // "Not Included" appears only when the WNC option is off and FY_E is
                        // exactly zero; a nonzero erection load is still printed with the option
                        // off.
                        if (sPDF.IsIncludeWNCLoads == false && sLoadMax.FY_E == 0)
                        {
                            this.txtVL_ERECcforSupportLoads.Text = "Not Included";
                        }
                        else
                        {
                            this.txtVL_ERECcforSupportLoads.Text = sLoadMax.FY_E.ToString(__);
                        }
                        this.txtVL_OPEforSupportLoads.Text = sLoadMax.FY_O.ToString(__);
                        this.txtVL_TESTforSupportLoads.Text = sLoadMax.FY_H.ToString(__);
                        // Unlike the erection field, the sustained field depends only on the
                        // option, not on the value.
                        if (sPDF.IsIncludeSUSLoads == false)
                        {
                            this.txtVL_SUSforSupportLoads.Text = "Not Included";
                        }
                        else
                        {
                            this.txtVL_SUSforSupportLoads.Text = sLoadMax.FY_S.ToString(__);
                        }

                        // The north-south field shows the negated operating FN value; FN_OPE 5.0
                        // shows as "-5.0" in kN.
                        this.txtHL_NSforSupportLoads.Text = ((-sLoadMax.FN_OPE)).ToString(__);
                        // The east-west sign flips only when NorthDir is exactly "-X": FE_OPE 3
                        // then shows "-3", and any other NorthDir keeps the sign.
                        this.txtHL_EWforSupportLoads.Text = (((NorthDir == "-X") ? (-1) : 1) * sLoadMax.FE_OPE).ToString(__);
                        // Each occasional field shows "N/A" only when the OCC-only option is off
                        // and its own value is exactly zero.
                        if (sPDF.IsIncludeOCCOnlyLoads == false && sLoadMax.FY_OO == 0)
                        {
                            this.txtVL_OCCforSupportLoads.Text = "N/A";
                        }
                        else
                        {
                            this.txtVL_OCCforSupportLoads.Text = sLoadMax.FY_OO.ToString(__);
                        }
                        if (sPDF.IsIncludeOCCOnlyLoads == false && sLoadMax.FN_OO == 0)
                        {
                            this.txtHL_OCCNSforSupportLoads.Text = "N/A";
                        }
                        else
                        {
                            // Negated in the same way as the operating north-south value.
                            this.txtHL_OCCNSforSupportLoads.Text = ((-sLoadMax.FN_OO)).ToString(__);
                        }
                        // The east-west occasional field is tested against its own value, FE_OO,
                        // so it shows "N/A" independently of the north-south field.
                        if (sPDF.IsIncludeOCCOnlyLoads == false && sLoadMax.FE_OO == 0)
                        {
                            this.txtHL_OCCEWforSupportLoads.Text = "N/A";
                        }
                        else
                        {
                            // Uses the same NorthDir sign flip as the operating east-west value.
                            this.txtHL_OCCEWforSupportLoads.Text = (((NorthDir == "-X") ? (-1) : 1) * sLoadMax.FE_OO).ToString(__);
                        }

                    }
                    else
                    {
                        // Without a MAX row, all nine summary fields are cleared.
                        this.txtVL_ERECcforSupportLoads.Text = "";
                        this.txtVL_OPEforSupportLoads.Text = "";
                        this.txtVL_TESTforSupportLoads.Text = "";
                        this.txtVL_SUSforSupportLoads.Text = "";
                        this.txtHL_EWforSupportLoads.Text = "";
                        this.txtHL_NSforSupportLoads.Text = "";
                        this.txtVL_OCCforSupportLoads.Text = "";
                        this.txtHL_OCCNSforSupportLoads.Text = "";
                        this.txtHL_OCCEWforSupportLoads.Text = "";
                    }
                }

                // Falls back to "ANC" as the displayed type when the node has no load row.
                this.txtSupport.Text = "Support Data (Node: " + r.NODE_S + "; Type: " + ((sLoad != null) ? (sLoad.TYPE) : "ANC") + ")";

                // The grid only displays rows; users cannot add or delete them.
                grdLoads.CanUserAddRows = false;
                grdLoads.CanUserDeleteRows = false;

                // A DisplayOpt above 10 sets the limit to 0, so only rows with LCASE_NUM of 0 or
                // less are listed. Otherwise rows up to 999 are admitted. Rows whose CASE is "N/A"
                // are always excluded.
                int lCASE_Num = (sReport.DisplayOpt > 10) ? 0 : 999;
                // The query is lazy and is evaluated when the grid enumerates it, ordered by SORT.
                this.grdLoads.ItemsSource = sReport.LOADS_TBLs.Where(r0 => r0.CASE != "N/A" && r0.NODE == r.NODE && r0.LCASE_NUM <= lCASE_Num).OrderBy(r0 => r0.SORT);


                // Columns are cleared on every call so that reselecting a support does not append
                // a second set.
                grdLoads.Columns.Clear();

                DataGridTextColumn sDataGridTextColumn;

                // DisplayOpt 1 or 11 shows Fx/Fy/Fz with star widths. Any other value shows
                // Fv/Fn/Fe with Auto widths.
                switch (sReport.DisplayOpt)
                {
                    case 1:
                    case 11:
                        #region  sDataGridTextColumn
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fx" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FX"),
                        };

                        // Setting StringFormat on the binding gives the grid the same decimals as
                        // the summary fields.
                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        // A width of 1 star gives each force column an equal share of the
                        // remaining space.
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        #endregion

                        #region  sDataGridTextColumn
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fy" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FY"),
                        };

                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        #endregion

                        #region  sDataGridTextColumn
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fz" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FZ"),
                        };

                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                        #endregion

                        break;
                    default:
                        #region  sDataGridTextColumn
                        // The Fv column is bound to FY, so vertical force is the same data as Fy
                        // in the other layout.
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fv" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FY"),
                        };

                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                        #endregion
                        #region  sDataGridTextColumn
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fn" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FN"),
                        };

                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                        #endregion

                        #region  sDataGridTextColumn
                        sDataGridTextColumn = new DataGridTextColumn()
                        {
                            Header = "Fe" + "\r" + "[" + sReport.FUNITS2 + "]",
                            Binding = new System.Windows.Data.Binding("FE"),
                        };

                        sDataGridTextColumn.Binding.StringFormat = __;
                        MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                        grdLoads.Columns.Add(sDataGridTextColumn);
                        grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                        #endregion

                        break;
                }

                #region  sDataGridTextColumn
                // The absolute Fa and Fl columns are appended after either force set.
                sDataGridTextColumn = new DataGridTextColumn()
                {
                    Header = "|Fa|" + "\r" + "[" + sReport.FUNITS2 + "]",
                    Binding = new System.Windows.Data.Binding("FA_ABS"),
                };

                sDataGridTextColumn.Binding.StringFormat = __;
                MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                grdLoads.Columns.Add(sDataGridTextColumn);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                #endregion

                #region  sDataGridTextColumn
                sDataGridTextColumn = new DataGridTextColumn()
                {
                    Header = "|Fl|" + "\r" + "[" + sReport.FUNITS2 + "]",
                    Binding = new System.Windows.Data.Binding("FL_ABS"),
                };

                sDataGridTextColumn.Binding.StringFormat = __;
                MyFunctions.SetStyleHorizontalAlignmentforDataGrid(sDataGridTextColumn, HorizontalAlignment.Right);

                grdLoads.Columns.Add(sDataGridTextColumn);
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                #endregion

                #region  sDataGridTextColumn
                sDataGridTextColumn = new DataGridTextColumn()
                {
                    Header = "Load Cases",
                    Binding = new System.Windows.Data.Binding("CASE"),
                };

                grdLoads.Columns.Add(sDataGridTextColumn);
                // At 2.8 star, the case column is 2.8 times as wide as each 1-star column.
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(2.8, DataGridLengthUnitType.Star);
                #endregion


            }
        }

        /// <summary>
        /// Frames all selected elements in an orthographic view, keeping the current look direction
        /// and using Y as up.
        /// </summary>
        public void ZoomSelected()
        {
            IEnumerable<EL_PRITERO> p33s = sReport.EL_3DMs.Where(r => r.IsSelected);

            // When nothing is selected, the method returns and the camera is unchanged. Each
            // Min/Max below re-runs this lazy query.
            if (p33s.Count() == 0) return;

            // The box spans both endpoints of every selected element.
            double MinX = Math.Min(p33s.Min(r => r.PT_FROM.X), p33s.Min(r => r.PT_TO.X));
            double MinY = Math.Min(p33s.Min(r => r.PT_FROM.Y), p33s.Min(r => r.PT_TO.Y));
            double MinZ = Math.Min(p33s.Min(r => r.PT_FROM.Z), p33s.Min(r => r.PT_TO.Z));
            double MaxX = Math.Max(p33s.Max(r => r.PT_FROM.X), p33s.Max(r => r.PT_TO.X));
            double MaxY = Math.Max(p33s.Max(r => r.PT_FROM.Y), p33s.Max(r => r.PT_TO.Y));
            double MaxZ = Math.Max(p33s.Max(r => r.PT_FROM.Z), p33s.Max(r => r.PT_TO.Z));

            Point3D center = new Point3D(0.5 * (MinX + MaxX), 0.5 * (MinY + MaxY), 0.5 * (MinZ + MaxZ));

            // The look direction is normalized so that multiplying it by d moves exactly distance
            // d.
            Vector3D cld = this.MainViewPort.CameraController.CameraLookDirection;
            cld.Normalize();

            Point3D newPosition = new Point3D();

            // The Y extents are doubled before the diagonal is measured. For example, a box from
            // (0,0,0) to (3,2,0) measures as the distance to (3,4,0), which is 5.
            double diameter = MyFunctions.Dis(MinX, 2d * MinY, MinZ, MaxX, 2d * MaxY, MaxZ);
            // The distance has a floor of 20000 in mm units, or 20000/25.4 otherwise, scaled by
            // GPS. With GPS 1 in mm and a diagonal of 5000, d is 20000.
            double d = Math.Max(diameter, 20000d * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1d : 1d / 25.4d) * EL_PRITERO.GPS);

            // The camera sits d back from the center, opposite the look direction.
            newPosition.X = center.X - cld.X * d;
            newPosition.Y = center.Y - cld.Y * d;
            newPosition.Z = center.Z - cld.Z * d;

            // The view width is 1.1 times the diagonal, giving a 10% margin; it uses the diagonal,
            // not d.
            this.MainViewPort.Orthographic = true;
            (((this.MainViewPort.Camera) as System.Windows.Media.Media3D.OrthographicCamera)).Width = (diameter * 1.1);

            // The look vector has length d, so it reaches from the new position to the center. The
            // 500 is the animation time passed to SetView.
            this.MainViewPort.SetView(newPosition, new Vector3D(cld.X * d, cld.Y * d, cld.Z * d), new Vector3D(0, 1, 0), 500);
        }



        /// <summary>
        /// Frames a cube around meshNodePointer3D.Point2, using the same camera placement as
        /// ZoomSelected.
        /// </summary>
        public void ZoomSelectedComparisonItem()
        {
            // When there is no marker, the method returns and the camera is unchanged.
            if (meshNodePointer3D == null) return;

            Double xmin, ymin, zmin, xmax, ymax, zmax;

            // The half-size of the cube is 1500 scaled by GPS, divided by 25.4 when the length
            // unit is inch.
            double ss = (EL_PRITERO.UNIT_L == Unit_Ls.inch) ? 1500.0d / 25.4d * EL_PRITERO.GPS : 1500.0d * EL_PRITERO.GPS;

            xmin = meshNodePointer3D.Point2.X - ss;
            xmax = meshNodePointer3D.Point2.X + ss;
            ymin = meshNodePointer3D.Point2.Y - ss;
            ymax = meshNodePointer3D.Point2.Y + ss;
            zmin = meshNodePointer3D.Point2.Z - ss;
            zmax = meshNodePointer3D.Point2.Z + ss;

            // The center works out to Point2 itself.
            Point3D center = new Point3D(0.5 * (xmin + xmax), 0.5 * (ymin + ymax), 0.5 * (zmin + zmax));

            Vector3D cld = this.MainViewPort.CameraController.CameraLookDirection;
            cld.Normalize();

            Point3D newPosition = new Point3D();

            // For a cube of half-size ss, the doubled-Y diagonal is ss·√24, about 4.9·ss. With ss
            // 1500 this gives about 7348, so d stays at the 20000 floor when GPS is 1 in mm.
            double sizeInCamera = MyFunctions.Dis(xmin, 2d * ymin, zmin, xmax, 2d * ymax, zmax);
            double d = Math.Max(sizeInCamera, 20000d * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1d : 1d / 25.4d) * EL_PRITERO.GPS);

            newPosition.X = center.X - cld.X * d;
            newPosition.Y = center.Y - cld.Y * d;
            newPosition.Z = center.Z - cld.Z * d;

            this.MainViewPort.Orthographic = true;
            (((this.MainViewPort.Camera) as System.Windows.Media.Media3D.OrthographicCamera)).Width = (sizeInCamera * 1.1);

            // The view is animated over 500, with Y as the up direction, as in ZoomSelected.
            this.MainViewPort.SetView(newPosition, new Vector3D(cld.X * d, cld.Y * d, cld.Z * d), new Vector3D(0, 1, 0), 500);

        }
        #endregion
    }
}

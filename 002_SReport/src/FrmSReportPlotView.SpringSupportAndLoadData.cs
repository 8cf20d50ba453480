/*
 * Fills the plot window's detail panels for the selected support and zooms the 3D view to the
 * selected sPDF entry. Show_Spring_Support_Annotations_Data first offers to save a pending manual
 * annotation edit, which blue text marks. It then shows the annotation group only when exactly one
 * selected spring support exists, filling it from that node's REST_NOTE_TBLs row. Show_Loads_Data
 * rebuilds the load grid's columns for the first selected support, and sReport.DisplayOpt decides
 * which force components appear. ZoomSelectedsPDF builds a coordinate bounding box scaled by
 * EL_PRITERO.GPS and aims an orthographic camera at its centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using System.Security.Cryptography;
using Page = System.Windows.Controls.Page;

namespace S_Report
{
    /// <summary>
    /// FrmSReportPlotView.xaml Interaction Logic
    /// </summary>
    public partial class FrmSReportPlotView : Window
    {
        public void Show_Spring_Support_Annotations_Data()
        {
            // A blue foreground marks an unsaved manual edit, and the group's Tag still holds the
            // node it belongs to, so this check must run before the Tag is replaced below.
            if (txtSpringSupportAnnotationManual.Foreground == System.Windows.Media.Brushes.Blue && grpSpringSupportAnnotations.Tag != null && grpSpringSupportAnnotations.Tag.ToString().IsNumeric())
            {
                var msg = "";
                // Empty text while the Tag holds the note loaded from the table means the user
                // cleared an existing note, so the prompt asks about removal rather than saving.
                if (txtSpringSupportAnnotationManual.Text.Trim() == "" && txtSpringSupportAnnotationManual.Tag.ToString().Trim() != "")
                    msg = string.Format("Do you want to remove annotation for the node, [{0}]?", grpSpringSupportAnnotations.Tag);
                else
                    msg = string.Format("Do you want to save the annotation, [{0}] for the node, [{1}]?", txtSpringSupportAnnotationManual.Text, grpSpringSupportAnnotations.Tag);
                // Any answer other than Yes leaves the edit unsaved, and the panel is refilled
                // below, which discards it.
                var mbr = MessageBox.Show(msg,
                           "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Calls the KeyDown handler directly with null sender and arguments, reusing it
                // for the save or removal that the prompt describes.
                if (mbr == System.Windows.MessageBoxResult.Yes)
                    txtSpringSupportAnnotationManual_KeyDown(null, null);
            }

            // Only selected supports flagged as springs count here, unlike Show_Loads_Data, which
            // takes any selected support.
            var rests = sReport.SUPP_3DMs.Where(r => r.IsSelected == true && r.IsSpring == true);
            // The panel edits a single node, so zero or several matches hide it.
            if (rests.Count() == 0 || rests.Count() > 1)
            {
                // Clearing both Tags makes the next call skip the pending-edit prompt, and the
                // black foreground marks the text as not edited.
                grpSpringSupportAnnotations.Visibility = Visibility.Hidden;
                grpSpringSupportAnnotations.Tag = null;
                txtSpringSupportAnnotationManual.Tag = null;
                txtSpringSupportAnnotationManual.Text = "";
                txtSpringSupportAnnotationfromC2.Text = "";
                chkC2SpringTagValid.IsEnabled = false;
                chkC2SpringTagValid.IsChecked = false;
                txtSpringSupportAnnotationManual.Foreground = System.Windows.Media.Brushes.Black;
                return;
            }

            var sUPP_3D = rests.FirstOrDefault();
            grpSpringSupportAnnotations.Header = string.Format("Spring Annotation (Node: {0})", sUPP_3D.NODE);
            // The node is kept in the Tag so that a later pending-edit prompt knows which node the
            // typed text belongs to.
            grpSpringSupportAnnotations.Tag = sUPP_3D.NODE;
            grpSpringSupportAnnotations.Visibility = Visibility.Visible;

            // Only the first row for the node is used.
            var rs = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == sUPP_3D.NODE).FirstOrDefault();
            if (rs == null)
            {
                txtSpringSupportAnnotationfromC2.Text = "";
                chkC2SpringTagValid.IsEnabled = false;
                chkC2SpringTagValid.IsChecked = false;
                txtSpringSupportAnnotationManual.Text = "";
                // The Tag is set to an empty string rather than null, so the removal test above
                // can call ToString on it and compare it with "".
                txtSpringSupportAnnotationManual.Tag = "";
            }
            else
            {
                txtSpringSupportAnnotationfromC2.Text = rs.REST_SPRING_TAG;
                chkC2SpringTagValid.IsEnabled = true;
                chkC2SpringTagValid.IsChecked = rs.ISC2SPRINGTAG_VALID;
                // A C2 tag marked invalid is still shown, but struck through.
                if (rs.ISC2SPRINGTAG_VALID) txtSpringSupportAnnotationfromC2.TextDecorations = null;
                else txtSpringSupportAnnotationfromC2.TextDecorations = TextDecorations.Strikethrough;

                txtSpringSupportAnnotationManual.Text = rs.REST_SPRING_USERNOTE;
                // The Tag keeps the loaded note as the baseline that a cleared text box is
                // compared against.
                txtSpringSupportAnnotationManual.Tag = rs.REST_SPRING_USERNOTE;
            }
            // Freshly loaded text counts as unedited, so the foreground is reset to black.
            txtSpringSupportAnnotationManual.Foreground = System.Windows.Media.Brushes.Black;
        }

        public void Show_Loads_Data()
        {
            // Takes the first selected support of any kind, so with several supports selected only
            // one of them is shown.
            var sUPP_3D = sReport.SUPP_3DMs.Where(r => r.IsSelected == true).FirstOrDefault();
            if (sUPP_3D == null)
            {
                grpSupports.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            // Any loads row for the node makes the panel visible, even when all its rows are later
            // filtered out as N/A or invalid.
            var load = sReport.LOADS_TBLs.Where(r => r.NODE == sUPP_3D.NODE).FirstOrDefault();
            if (load == null)
            {
                grpSupports.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
            grpSupports.Visibility = System.Windows.Visibility.Visible;

            txtSupport.Text = "Support Data (Node: " + sUPP_3D.NODE_S + "; Type: " + load.TYPE + ")";
            grdLoads.CanUserAddRows = false;
            grdLoads.CanUserDeleteRows = false;
            grdLoads.CanUserSortColumns = false;

            // DisplayOpt above 10 limits rows to LCASE_NUM <= 0; otherwise the limit is 999. For
            // example, DisplayOpt 11 gives 0 and DisplayOpt 1 gives 999.
            int lCASE_Num = sReport.DisplayOpt > 10 ? 0 : 999;

            // This is a deferred query, so it is evaluated when the grid enumerates its items;
            // rows come out in SORT order.
            var rs = sReport.LOADS_TBLs.Where(r => r.CASE != "N/A" && r.NODE == sUPP_3D.NODE && r.LCASE_NUM <= lCASE_Num && r.IsValid).OrderBy(r => r.SORT);

            grdLoads.ItemsSource = rs;
            grdLoads.ItemContainerGenerator.StatusChanged += grdLoads_ItemContainerGenerator_StatusChanged;

            // Columns are rebuilt from scratch on every call, because their headers and bindings
            // depend on the units and on DisplayOpt.
            grdLoads.Columns.Clear();
            // Forces are shown as integers, or with one decimal in kN; for example, 12.34 shows as
            // "12" or as "12.3".
            string strFormat = "0";
            if (sReport.FUNITS2 == "kN") strFormat = "0.0";

            DataGridTextColumn col;
            switch (sReport.DisplayOpt)
            {
                // Options 1 and 11 show the Fx/Fy/Fz components; every other value takes the
                // default branch.
                case 1:
                case 11:
                    col = new DataGridTextColumn()
                    {
                        Header = "Fx\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FX3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    // Each force column takes an equal share of one star unit of width.
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);

                    col = new DataGridTextColumn()
                    {
                        Header = "Fy\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FY3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    col = new DataGridTextColumn()
                    {
                        Header = "Fz\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FZ3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    break;
                // The vertical column binds to FY3, the same property as the Fy column in the
                // branch above.
                default:
                    col = new DataGridTextColumn()
                    {
                        Header = "F__vertical" + "\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FY3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    col = new DataGridTextColumn()
                    {
                        Header = "F__north" + "\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FN3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    col = new DataGridTextColumn()
                    {
                        Header = "F__east" + "\r[" + sReport.FUNITS2 + "]",
                        Binding = new Binding("FE3"),
                    };
                    col.Binding.StringFormat = strFormat;
                    MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
                    grdLoads.Columns.Add(col);
                    grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    break;
            }

            // The axial and lateral magnitude columns are always added, so the column order stays
            // fixed, but they are collapsed unless chkShowAxialnLateral is checked; a star width
            // is set only when the column is shown.
            col = new DataGridTextColumn()
            {
                Header = "|Fa|" + "\r[" + sReport.FUNITS2 + "]",
                Binding = new Binding("FA_ABS3"),
            };
            col.Binding.StringFormat = strFormat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
            grdLoads.Columns.Add(col);
            if (chkShowAxialnLateral.IsChecked.GetValueOrDefault())
            {
                grdLoads.Columns[grdLoads.Columns.Count - 1].Visibility = Visibility.Visible;
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else
            {
                grdLoads.Columns[grdLoads.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }

            // Same handling as the |Fa| column above, bound to FL_ABS3.
            col = new DataGridTextColumn()
            {
                Header = "|Fl|" + "\r[" + sReport.FUNITS2 + "]",
                Binding = new Binding("FL_ABS3"),
            };
            col.Binding.StringFormat = strFormat;
            MyFunctions.SetStyleHorizontalAlignmentforDataGrid(col, System.Windows.HorizontalAlignment.Right);
            grdLoads.Columns.Add(col);
            if (chkShowAxialnLateral.IsChecked.GetValueOrDefault())
            {
                grdLoads.Columns[grdLoads.Columns.Count - 1].Visibility = Visibility.Visible;
                grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else
            {
                grdLoads.Columns[grdLoads.Columns.Count - 1].Visibility = Visibility.Collapsed;
            }
            // The load case name gets two star units, twice the width of each force column, and
            // has no number format.
            col = new DataGridTextColumn()
            {
                Header = "Load Cases",
                Binding = new Binding("CASE"),
            };
            grdLoads.Columns.Add(col);
            grdLoads.Columns[grdLoads.Columns.Count - 1].Width = new DataGridLength(2, DataGridLengthUnitType.Star);
        }

        public void ZoomSelectedsPDF(bool isGenMOnly)
        {
            // Nothing selected gives null, and the method returns without moving the camera.
            SPDF _sPDF = (SPDF)lstsPDFs.SelectedItem;
            if (_sPDF == null) return;

            double minX, minY, minZ, maxX, maxY, maxZ;
            // Uses the entry's own sGenM coordinates when it has some and is not a source for
            // several items; otherwise it uses the report nodes at the ends of elements whose
            // EL_REF_FID matches the entry's FILE_ID.
            if (_sPDF.sGenM != null && !_sPDF.IsISOSourceforMultiple && _sPDF.sGenM.CII_COOR_TBLs.Count() > 0)
            {
                minX = _sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
                minY = _sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
                minZ = _sPDF.sGenM.CII_COOR_TBLs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
                maxX = _sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
                maxY = _sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
                maxZ = _sPDF.sGenM.CII_COOR_TBLs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
            }
            else
            {
                // Union combines the start and end nodes and drops duplicates, so a node shared by
                // two elements is listed once.
                var nodes = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == _sPDF.FILE_ID).Select(r => r.EL_FROM).Union(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == _sPDF.FILE_ID).Select(r => r.EL_TO)).ToList();
                // No elements reference the file, so there is nothing to zoom to and the camera
                // stays where it is.
                if (nodes.Count == 0) return;
                var COORs = sReport.CII_COOR_TBLs.Where(r => nodes.Contains(r.COOR_NODE));
                minX = COORs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
                minY = COORs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
                minZ = COORs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
                maxX = COORs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
                maxY = COORs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
                maxZ = COORs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
            }

            // Unless isGenMOnly is set, a checked chkElementpersPDF widens the box so it also
            // covers the report elements of the file.
            if (!isGenMOnly && chkElementpersPDF.IsChecked.Value)
            {
                var nodes = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == _sPDF.FILE_ID).Select(r => r.EL_FROM).ToList();
                nodes.AddRange(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == _sPDF.FILE_ID).Select(r => r.EL_TO).ToList());
                nodes = nodes.Distinct().ToList();

                double mnd = 0;
                var COORs = sReport.CII_COOR_TBLs.Where(r => nodes.Contains(r.COOR_NODE));
                // The bounds are only widened when coordinates exist; each axis keeps the smaller
                // minimum and the larger maximum.
                if (COORs.Count() > 0)
                {
                    mnd = COORs.Min(r => r.COOR_X9) * EL_PRITERO.GPS;
                    if (mnd < minX) minX = mnd;
                    mnd = COORs.Min(r => r.COOR_Y9) * EL_PRITERO.GPS;
                    if (mnd < minY) minY = mnd;
                    mnd = COORs.Min(r => r.COOR_Z9) * EL_PRITERO.GPS;
                    if (mnd < minZ) minZ = mnd;
                    mnd = COORs.Max(r => r.COOR_X9) * EL_PRITERO.GPS;
                    if (mnd > maxX) maxX = mnd;
                    mnd = COORs.Max(r => r.COOR_Y9) * EL_PRITERO.GPS;
                    if (mnd > maxY) maxY = mnd;
                    mnd = COORs.Max(r => r.COOR_Z9) * EL_PRITERO.GPS;
                    if (mnd > maxZ) maxZ = mnd;
                }
            }
            // The camera targets the centre of the bounding box.
            var pc = new Point3D(.5 * (minX + maxX), .5 * (minY + maxY), .5 * (minZ + maxZ));
            // The direction is normalized so that scaling it by distance gives an offset of
            // exactly that length.
            var lookDir = MainViewPort.CameraController.CameraLookDirection;
            lookDir.Normalize();

            var lookPt = new Point3D();
            // The Y bounds are passed doubled, while X and Z are passed as they are.
            var dis = MyFunctions.Dis(minX, 2 * minY, minZ, maxX, 2 * maxY, maxZ);
            // The distance has a floor of 20000 scaled by GPS when the length unit is mm;
            // otherwise that floor is multiplied by 1/25.4 first, giving about 787.4 before GPS.
            var distance = Math.Max(dis, 20000 * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : (0.03937007874015748)) * EL_PRITERO.GPS);
            // The camera is placed distance units behind the centre along the current look
            // direction, so the view direction is kept while the target moves.
            lookPt.X = pc.X - lookDir.X * distance;
            lookPt.Y = pc.Y - lookDir.Y * distance;
            lookPt.Z = pc.Z - lookDir.Z * distance;
            MainViewPort.Orthographic = true;
            (MainViewPort.Camera as OrthographicCamera).Width = distance * 1.1;
            // The look vector reaches exactly from the camera position to the box centre, Y is the
            // up axis, and HelixToolkit animates the change over 500 ms.
            MainViewPort.SetView(lookPt, new Vector3D(lookDir.X * distance, lookDir.Y * distance, lookDir.Z * distance), new Vector3D(0, 1, 0), 500);
        }
    }
}

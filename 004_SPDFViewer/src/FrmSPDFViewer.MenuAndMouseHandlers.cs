/*
 * Handles the viewer window's menus, context menus, list keys, search box and 3D viewport mouse
 * events. Choosing a recent folder reloads it and saves it as the current sPDF folder. The list
 * commands either move files into an Archive subfolder or unlink stress sPDFs from the selected
 * IFC sPDF, then refresh through cmdRetrieve_Click. In the viewport, hovering without a button
 * pressed highlights the label under the cursor in TEXT_RELO_TBL.MouseOverText. Dragging with the
 * left button moves TEXT_RELO_TBL.SelectedText and draws a leader line to it, and releasing the
 * button stores the new placement in sReport.TEXT_RELO_TBLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

using RalleTro;
using RalleTro.Extensions;

using HelixToolkit.Wpf;


using Dsafa.WpfColorPicker;

using Microsoft.Win32;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using RalleTro.Tools;
using System.Windows.Media;
using System.Data.SQLite;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window 
    {
        /// <summary>
        /// Runs for any clicked recent-folder entry, whose Tag holds the folder path; other menu
        /// items sharing this handler are ignored by the name prefix check.
        /// </summary>
        private void mnuRecentlyUsedFolder_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem).Name.StartsWith("mnuRecentlyUsedFolder"))
            {
                var WFolder2 = (sender as MenuItem).Tag.ToString();
                // The match ignores case, so one folder stored in different casing still finds its
                // record; its DATE is stamped with the current time.
                var _RecentFolder = RECENTFOLDER_DATE_TBLs.Where(r => r.RECENTFOLDER.ToUpper() == WFolder2.ToUpper()).FirstOrDefault();
                if (_RecentFolder != null)
                {
                    _RecentFolder.DATE = DateTime.Now;
                }
                ProcessforSelectedsPDFFolder(WFolder2);
                // Support mapping and nozzle updates need the sPDF list database, so they run only
                // when it exists. The list of ISOs that were not processed is built here but not
                // used afterwards.
                if (sPDFListDB.IsDBExits)
                {
                    List<string> _ISO_Not_Processed = new List<string>();
                    CheckifSupportMappingFileAvailable(0, WFolder2, ref _ISO_Not_Processed);
                    UpdateIsNozzlePropertyandDB();
                }
                // Persisting under FOLDER_SPDF and updating WFolder come last, after the folder
                // has been processed.
                ConfigSave("FOLDER_SPDF", WFolder2);
                WFolder = WFolder2;
            }
        }

        /// <summary>
        /// Moves every selected IFC sPDF, together with its ISO source file, into an Archive folder
        /// beside the first selected file, after an OK/Cancel confirmation.
        /// </summary>
        private void cmforlstsPDFs_IFC_Relocate_Click(object sender, RoutedEventArgs e) // 20160509
        {
            if (lstsPDFs_IFC.SelectedItems.Count == 0) return;
            MessageBoxResult _YN = MessageBox.Show("Do you want to relocate selected files to [Archive Folder]", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (_YN != MessageBoxResult.OK) return;

            // The target folder comes from the first selected item only, so items from other
            // folders are also moved into this one Archive folder.
            string _FolderToArchive = System.IO.Path.GetDirectoryName((lstsPDFs_IFC.SelectedItems[0] as SPDF).Path_PDF);
            string _ArchiveFolder = Path.Combine(_FolderToArchive, "Archive");

            if (!Directory.Exists(_ArchiveFolder))
            {
                Directory.CreateDirectory(_ArchiveFolder);
            }

            foreach (var rr in lstsPDFs_IFC.SelectedItems)
            {
                SPDF _spdf = (SPDF)rr;
                try
                {
                    string _FilePath = Path.Combine(_ArchiveFolder, _spdf.Name_PDF);
                    // File.Move throws when the target already exists, so an earlier archived copy
                    // of the same name is deleted first and the new file replaces it.
                    if (File.Exists(_FilePath)) File.Delete(_FilePath);
                    File.Move(_spdf.Path_PDF, Path.Combine(_ArchiveFolder, _FilePath));

                    _FilePath = Path.Combine(_ArchiveFolder, System.IO.Path.GetFileName(_spdf.Path_ISOSource));
                    if (File.Exists(_FilePath)) File.Delete(_FilePath);
                    File.Move(_spdf.Path_ISOSource, Path.Combine(_ArchiveFolder, _FilePath));
                }
                catch (Exception ex)
                {
                    // If either move throws, the item is skipped and stays in sPDFs_IFC. Its PDF
                    // may already have been moved if only the ISO source move failed.
                    continue;
                }
                sPDFs_IFC.Remove(_spdf);
            }
            // Reloads the lists so they show what is left in the folder after the moves.
            cmdRetrieve_Click(null, null);
        }

        /// <summary>
        /// The Delete key does not delete anything; it starts the same confirmed move to Archive as
        /// the context menu.
        /// </summary>
        private void lstsPDFs_IFC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && lstsPDFs_IFC.SelectedItems.Count > 0)
            {
                cmforlstsPDFs_IFC_Relocate_Click(null, null); // 20160509
            }
        }

        /// <summary>
        /// Delete is only handled in StressVSIFC mode, the only mode in which the stress list's
        /// removal menu is shown.
        /// </summary>
        private void lstsPDFs_Stress_KeyDown(object sender, KeyEventArgs e)
        {
            if (sPDFViewMode == sPDFViewModes.StressVSIFC && e.Key == Key.Delete && lstsPDFs_Stress.SelectedItems.Count > 0)
            {
                cmforlstsPDFs_Stress_Remove_Click(null, null);// 20160509
            }
        }

        /// <summary>
        /// Hides the stress list's context menu outside StressVSIFC mode and shows it inside that
        /// mode.
        /// </summary>
        private void lstsPDFs_Stress_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sPDFViewMode != sPDFViewModes.StressVSIFC)
                cmforlstsPDFs_Stress.Visibility = Visibility.Collapsed;
            else cmforlstsPDFs_Stress.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Unlinks the selected stress sPDFs from the first selected IFC sPDF, then rebuilds that
        /// IFC sPDF's change points from the stress reports still linked to it. An IFC item must be
        /// selected when this runs.
        /// </summary>
        private void cmforlstsPDFs_Stress_Remove_Click(object sender, RoutedEventArgs e) // 20160509
        {
            List<SPDF> _sPDFs_Stressed_Removal = new List<SPDF>();
            foreach (var rr in lstsPDFs_Stress.SelectedItems)
            {
                _sPDFs_Stressed_Removal.Add((SPDF)rr);
            }
            // With no stress item selected, it returns before the IFC selection is read and before
            // any prompt.
            if (_sPDFs_Stressed_Removal.Count == 0) return;
            SPDF _sPDF_IFC = (SPDF)lstsPDFs_IFC.SelectedItems[0];

            MessageBoxResult _YN = MessageBox.Show("Do you want to removed selected sPDFs from the list of relavant stressed ISOs?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (_YN == MessageBoxResult.OK)
            {
                // StressISOIDs keeps FILE_ID values, so the links are removed by matching the
                // FILE_ID of each selected stress sPDF.
                _sPDF_IFC.StressISOIDs.RemoveAll(r => _sPDFs_Stressed_Removal.Select(x => x.FILE_ID).Contains(r));
                // Change points whose CNG_SPDF2 equals sPDF_IFC.Name_PDF2 are dropped here, before
                // the points from the remaining reports are added below.
                CNG_POINT_TBLs_IFC.RemoveAll(r => r.CNG_SPDF2 == sPDF_IFC.Name_PDF2);
                // Only linked sPDFs that carry a loaded sReport take part in the comparison. If
                // none remain, the change flags keep their old values.
                List<object> _sReports = sPDFs.Where(r => _sPDF_IFC.StressISOIDs.Contains(r.FILE_ID) && r.sReport != null).Select(r => (object)r.sReport).ToList();
                if (_sReports.Count() > 0)
                {
                    bool _IsLayoutChanged;
                    bool _IsSupportChanged;
                    List<CNG_POINT_TBL> _CNG_POINT_TBLs = new List<CNG_POINT_TBL>();
                    ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.StressVSIFC, _sPDF_IFC.Name_PDF2, NorthDir, EL_PRITERO.UNIT_L, _sReports, _sPDF_IFC.sGenM, _CNG_POINT_TBLs, out _IsLayoutChanged, out _IsSupportChanged);
                    // Each non-null comparison result is copied into a new CNG_POINT_TBL, so the
                    // IFC list holds its own records rather than the ones in _CNG_POINT_TBLs.
                    foreach (CNG_POINT_TBL r in _CNG_POINT_TBLs.Where(r => r != null))
                    {
                        CNG_POINT_TBLs_IFC.Add(new CNG_POINT_TBL()
                        {
                            CNG_CII_COOR_TBL = r.CNG_CII_COOR_TBL, // needed in excel file creation
                            CNG_CII_EL_TBLs = r.CNG_CII_EL_TBLs, // needed in excel file creation
                            CNG_CII_RIGID_TBLs = r.CNG_CII_RIGID_TBLs,
                            CNG_EAST = r.CNG_EAST,
                            CNG_NORTH = r.CNG_NORTH,
                            CNG_EL = r.CNG_EL,
                            CNG_ID = r.CNG_ID,
                            CNG_NEW_TAGs = r.CNG_NEW_TAGs,
                            CNG_NEW_TYPEs = r.CNG_NEW_TYPEs,
                            CNG_NODE2 = r.CNG_NODE2,
                            CNG_NODE_SHOW = r.CNG_NODE_SHOW,
                            CNG_NOTES_LAYOUT = r.CNG_NOTES_LAYOUT,
                            CNG_NOTES_SUPPORT = r.CNG_NOTES_SUPPORT,
                            CNG_OLD_TAGs = r.CNG_OLD_TAGs,
                            CNG_OLD_TYPEs = r.CNG_OLD_TYPEs,
                            CNG_SORT = r.CNG_SORT,
                            CNG_SPDF2 = r.CNG_SPDF2
                        });
                    }

                    // The layout and support change flags come from the comparison just run and
                    // replace the IFC sPDF's earlier values.
                    _sPDF_IFC.IsLayoutChanged = _IsLayoutChanged;
                    _sPDF_IFC.IsSupportChanged = _IsSupportChanged;
                }
                cmdRetrieve_Click(null, null);
            }
        }

        private void txtSearch_TextChanged(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Test");
        }

        /// <summary>
        /// Pressing Return in the search box runs the same retrieval as the Retrieve command.
        /// </summary>
        private void txtSearch_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                cmdRetrieve_Click(null, null);
            }
        }

        /// <summary>
        /// IsSearchTextFocused follows keyboard focus on the search box; it is set on focus and
        /// cleared on loss of focus.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            IsSearchTextFocused = true;
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            IsSearchTextFocused = false;
        }
        
        // 20160520
        private void cmforMainViewPort_Filter_Displ_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cmforMainViewPort_Filter_Displ_Axial_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cmforMainViewPort_Filter_Displ_Lateral_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cmforMainViewPort_Filter_Displ_LiftOff_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The options dialog is modal, so its IsDataChanged flag is final when ShowDialog returns.
        /// </summary>
        private void mnuOptions_Click(object sender, RoutedEventArgs e)
        {
            FrmOptionssPDFViewer _FrmOptionssPDFViewer = new FrmOptionssPDFViewer(this);
            _FrmOptionssPDFViewer.ShowDialog();
            // After a change, the displacement plot is redrawn in the merged plot window if it is
            // open and visible, otherwise in the main window, using that window's current review
            // mode.
            if (_FrmOptionssPDFViewer.IsDataChanged)
            {
                if (frmMergedPlotView != null && frmMergedPlotView.IsVisible)
                {
                    frmMergedPlotView.Show_Displ_Plot(frmMergedPlotView.sPDFReviewMode);
                }
                else
                {
                    Show_Displ_Plot();
                }
            }
        }

        /// <summary>
        /// Toggling grouping of sPDF headers per node rebuilds the lists through a full retrieval.
        /// </summary>
        private void chkgrpsPDFsHeaderperNodes_Click(object sender, RoutedEventArgs e)
        {
            cmdRetrieve_Click(null, null);
        }

        /// <summary>
        /// For every sPDF, rebuilds STRESSFILE from the first two dash-separated parts of the third
        /// underscore-separated part of the old value and appends "_RA". Writes that value into the
        /// PDF as an attribute and saves a copy to a fixed temp folder, with files that are not the
        /// latest going to its OLD subfolder.
        /// </summary>
        private void mnuGARNEMEX_SACE2_Click(object sender, RoutedEventArgs e)
        {
            foreach (SPDF _sPDF in sPDFs)
            {
                string[] _2 = _sPDF.STRESSFILE.Split2("_")[2].Split2("-");
                _sPDF.STRESSFILE = $"{_2[0]}-{_2[1]}_RA";
                bool _IsSetFileDate = true;
                // The source PDF is opened and saved to a new path, so the file at Path_sPDF is
                // not changed on disk.
                PdfDocument document = PdfSharp.Pdf.IO.PdfReader.Open(_sPDF.Path_sPDF, null);

                _sPDF.SetAttribute(document, "STRESSFILE", _sPDF.STRESSFILE, ref _IsSetFileDate);

                if (_sPDF.IsLatest)
                {
                    document.Save($@"C:\Temp\SACE2\{_sPDF.Name_sPDF}");
                }
                else
                {
                    document.Save($@"C:\Temp\SACE2\OLD\{_sPDF.Name_sPDF}");
                }
                document.Close();
            }
            MessageBox.Show("Done");
        }

        /// <summary>
        /// With the left button down and a label selected, the label follows the cursor. With no
        /// button down and the context menu closed, the label under the cursor is highlighted
        /// instead.
        /// </summary>
        private void MainViewPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && TEXT_RELO_TBL.SelectedText != null)
            {
                System.Windows.Point _Point2D = Mouse.GetPosition(MainViewPort);
                // The mouse ray is intersected with the plane through the label's position whose
                // normal is Vn. If the ray misses the plane, the label's own nearby-point lookup
                // is tried, and if that also fails this move event is ignored.
                Ray3D _point = MainViewPort.Viewport.Point2DtoRay3D(_Point2D);
                Point3D _Point3D;
                if (!_point.PlaneIntersection(TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Vn, out _Point3D))
                {
                    System.Windows.Point _Point = e.GetPosition(MainViewPort);
                    if (!TEXT_RELO_TBL.SelectedText.GetNearbyPoint3DPerPoint2D(MainViewPort.Viewport, _Point, ref _Point3D))
                    {
                        return;
                    }
                }
                // A leader line is only drawn once the label is more than a quarter of its height
                // from its original position. For example, with Height 4 the cursor must be more
                // than 1.0 away from PositionOrg.
                if (Point3D.Subtract(TEXT_RELO_TBL.SelectedText.PositionOrg, _Point3D).Length > TEXT_RELO_TBL.SelectedText.Height * 0.25)
                {
                    if (TEXT_RELO_TBL.SelectedText.LeaderLine == null)
                    {
                        TEXT_RELO_TBL.SelectedText.LeaderLine = new PipeVisual3D();
                    }
                    else
                    {
                        // An existing leader is removed from both viewports before it is changed
                        // and added back to SortViewPort, so it is never added twice.
                        SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                    }
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Point1 = new System.Windows.Media.Media3D.Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new Point3D(_Point3D.X, _Point3D.Y, _Point3D.Z);
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Diameter = TextVisual3D_JS.LeaderLineDia;
                    TEXT_RELO_TBL.SelectedText.LeaderLine.Fill = System.Windows.Media.Brushes.Red;
                    Vector3D _Vec = new Vector3D(_Point3D.X - TEXT_RELO_TBL.SelectedText.PositionOrg.X, _Point3D.Y - TEXT_RELO_TBL.SelectedText.PositionOrg.Y, _Point3D.Z - TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                    // When the drag points against the reading direction, the label is shifted by
                    // its width and its direction is reversed so it reads away from the anchor.
                    // For example, with TextDirection (1,0,0), Width 3 and the cursor at (-5,0,0),
                    // Position becomes (-2,0,0), the direction becomes (-1,0,0), and the leader
                    // ends at (-2,0,0).
                    if (Vector3D.DotProduct(TEXT_RELO_TBL.SelectedText.TextDirection, _Vec) < 0 && TEXT_RELO_TBL.SelectedText.Text_3D_Type != Text_3D_Types.DISPL_3D) // displ could be created
                    {
                        TEXT_RELO_TBL.SelectedText.Position = Point3D.Add(new Point3D(_Point3D.X, _Point3D.Y, _Point3D.Z), TEXT_RELO_TBL.SelectedText.Width * TEXT_RELO_TBL.SelectedText.TextDirection);
                        _Point3D = TEXT_RELO_TBL.SelectedText.Position;
                        TEXT_RELO_TBL.SelectedText.TextDirection = new Vector3D(-TEXT_RELO_TBL.SelectedText.TextDirection.X, -TEXT_RELO_TBL.SelectedText.TextDirection.Y, -TEXT_RELO_TBL.SelectedText.TextDirection.Z);
                        TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new System.Windows.Media.Media3D.Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                    }
                    SortViewPort.Children.Add(TEXT_RELO_TBL.SelectedText.LeaderLine);
                }
                else
                {
                    // Moving back inside the threshold removes the leader from both viewports and
                    // clears it.
                    if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                    {
                        SortViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        MainViewPort.Children.Remove(TEXT_RELO_TBL.SelectedText.LeaderLine);
                        TEXT_RELO_TBL.SelectedText.LeaderLine = null;
                    }
                }

                // An EL_NOTE_3D label with no leader snaps back to its original position, so small
                // drags do not move it. Every other label follows the cursor point.
                if (TEXT_RELO_TBL.SelectedText.LeaderLine == null &&
                    TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.EL_NOTE_3D)
                {
                    TEXT_RELO_TBL.SelectedText.Position = new System.Windows.Media.Media3D.Point3D(TEXT_RELO_TBL.SelectedText.PositionOrg.X, TEXT_RELO_TBL.SelectedText.PositionOrg.Y, TEXT_RELO_TBL.SelectedText.PositionOrg.Z);
                }
                else
                {
                    TEXT_RELO_TBL.SelectedText.Position = _Point3D;
                }

                // A displacement label moves its arrow with it. The arrow is found by the label's
                // index in its DISPL_3D's T_V3Ds, and the same index in V3Ds holds the matching
                // MeshArrow3D.
                if (TEXT_RELO_TBL.SelectedText.Text_3D_Type == Text_3D_Types.DISPL_3D)// ArrowVisual3D
                {
                    MeshArrow3D _ArrowVisual3D = null;
                    foreach (DISPL_3D rr in dISPL_3Ds)
                    { 
                        foreach (TextVisual3D_JS r in rr.T_V3Ds)
                        {
                            if (r == TEXT_RELO_TBL.SelectedText)
                            {
                                _ArrowVisual3D = (MeshArrow3D)rr.V3Ds[rr.T_V3Ds.IndexOf(r)];
                                break;
                            }
                        }

                        if (_ArrowVisual3D != null)
                        {
                            break;
                        }
                    }
                    if (_ArrowVisual3D != null)
                    {
                        // The arrow keeps its length and direction: its head goes to the label
                        // position and its tail is set back by the old Point2 minus Point1 vector.
                        // The leader then ends at the arrow tail instead of at the label.
                        Vector3D _Vec = _ArrowVisual3D.Point2 - _ArrowVisual3D.Point1;
                        _ArrowVisual3D.Point2 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                        _ArrowVisual3D.Point1 = new Point3D(TEXT_RELO_TBL.SelectedText.Position.X - _Vec.X, TEXT_RELO_TBL.SelectedText.Position.Y - _Vec.Y, TEXT_RELO_TBL.SelectedText.Position.Z - _Vec.Z);
                        if (TEXT_RELO_TBL.SelectedText.LeaderLine != null)
                        {
                            TEXT_RELO_TBL.SelectedText.LeaderLine.Point2 = new System.Windows.Media.Media3D.Point3D(_ArrowVisual3D.Point1.X, _ArrowVisual3D.Point1.Y, _ArrowVisual3D.Point1.Z);
                        }
                    }
                }
            }
            else if (e.LeftButton != MouseButtonState.Pressed && !cmforMainViewPort.IsVisible)
            {
                bool _IsFound = false;
                // The selection is cleared on every hover move, so a drag only works after a label
                // has been selected again.
                TEXT_RELO_TBL.SelectedText = null;
                System.Windows.Point _Point2D = e.GetPosition(MainViewPort);

                TextVisual3D_JS _TextVisual3DFound;
                // Hit-tests the node, load, coordinate, restraint-note, elevation-note, dimension
                // and displacement labels at the cursor; the null argument leaves one label group
                // out of the search.
                TEXT_RELO_TBL.GetTV_3D(MainViewPort.Viewport, _Point2D, nODE_3Ds, sLOADS_3Ds, cOOR_3Ds, rESTNOTE_3Ds, eLNOTE_3Ds, dIM_3Ds, null, dISPL_3Ds, out _TextVisual3DFound);

                if (_TextVisual3DFound != null)
                {
                    _IsFound = true;
                    // Only one label is highlighted at a time: the previous hover target is
                    // unhighlighted before the new one is marked.
                    if (TEXT_RELO_TBL.MouseOverText != null) TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    TEXT_RELO_TBL.MouseOverText = _TextVisual3DFound;
                    TEXT_RELO_TBL.MouseOverText.IsSelected = true;
                }

                // When nothing is under the cursor, the old highlight is removed and MouseOverText
                // is cleared.
                if (!_IsFound && TEXT_RELO_TBL.MouseOverText != null)
                {
                    TEXT_RELO_TBL.MouseOverText.IsSelected = false;
                    TEXT_RELO_TBL.MouseOverText = null;
                }
            }
        }

        /// <summary>
        /// Ends a label drag by saving its final placement in the current report's TEXT_RELO_TBLs,
        /// then deselects it.
        /// </summary>
        private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (TEXT_RELO_TBL.SelectedText != null)
            {
                TEXT_RELO_TBL _TEXT_RELO_TBL;
                // An existing record for the label gets the manual position and directions, and
                // its automatic text direction is set to the zero vector.
                if (TEXT_RELO_TBL.IsExisting(sReport.TEXT_RELO_TBLs, TEXT_RELO_TBL.SelectedText, out _TEXT_RELO_TBL))
                {
                    _TEXT_RELO_TBL.Position_Manual = new System.Windows.Media.Media3D.Point3D(TEXT_RELO_TBL.SelectedText.Position.X, TEXT_RELO_TBL.SelectedText.Position.Y, TEXT_RELO_TBL.SelectedText.Position.Z);
                    _TEXT_RELO_TBL.TextDirection_Manual = TEXT_RELO_TBL.SelectedText.TextDirection;
                    _TEXT_RELO_TBL.UpDirection_Manual = TEXT_RELO_TBL.SelectedText.UpDirection;
                    _TEXT_RELO_TBL.TextDirection_Auto = new System.Windows.Media.Media3D.Vector3D(0, 0, 0);
                }
                else
                {
                    // Without a matching record, a new one is added with the report's JOBNAME,
                    // true for its flag argument, the label's original and current positions, its
                    // node, its reference coordinates and its directions.
                    sReport.TEXT_RELO_TBLs.Add(new TEXT_RELO_TBL(sReport.JOBNAME, true, TEXT_RELO_TBL.SelectedText.Text_3D_Type, TEXT_RELO_TBL.SelectedText.Text, TEXT_RELO_TBL.SelectedText.PositionOrg, TEXT_RELO_TBL.SelectedText.Position, TEXT_RELO_TBL.SelectedText.Node, TEXT_RELO_TBL.SelectedText.CoordsRef, TEXT_RELO_TBL.SelectedText.CoordsCenter, TEXT_RELO_TBL.SelectedText.TextDirection, TEXT_RELO_TBL.SelectedText.UpDirection));
                }
                TEXT_RELO_TBL.SelectedText.IsSelected = false;
                TEXT_RELO_TBL.SelectedText = null;
            }
        }

        /// <summary>
        /// The supply load plan window opens only when MyFunctions.IsMe() returns true; otherwise
        /// an information message is shown and the handler returns.
        /// </summary>
        private void mnuSuppLoadPlan_Click(object sender, RoutedEventArgs e)
        {
            if (!MyFunctions.IsMe())
            {
                MessageBox.Show("This feature is under development yet.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            FrmSuppLoadPlan _FrmSuppLoadPlan = new FrmSuppLoadPlan();
            _FrmSuppLoadPlan.ShowDialog();
        }

        /// <summary>
        /// Sets the viewport's rotation center to the middle of the bounding box around the
        /// selected elements' end points and the selected supports' PT0 points.
        /// </summary>
        private void cmforMainViewPort_SetRotationCenter_Click(object sender, RoutedEventArgs e)
        {
            List<Point3D> _Points = new List<Point3D>();

            foreach (EL_PRITERO r in sReport.EL_3DMs.Where(r => r.IsSelected))
            {
                _Points.Add(r.PT_FROM);
                _Points.Add(r.PT_TO);
            }
            foreach (SUPP_PRITERO r in sReport.SUPP_3DMs.Where(r => r.IsSelected))
            {
                _Points.Add(r.PT0);
            }

            if (_Points.Count() > 0)
            {
                // This is the box center, not the average of the points. For example, X values 0,
                // 2 and 10 give (0+10)*0.5 = 5, not 4.
                Point3D _RotationCenter = new Point3D
                    (
                    (_Points.Min(r=>r.X) + _Points.Max(r=>r.X)) * 0.5,
                    (_Points.Min(r => r.Y) + _Points.Max(r => r.Y)) * 0.5,
                    (_Points.Min(r => r.Z) + _Points.Max(r => r.Z)) * 0.5
                    );

                PlotTools.SetRotationCenter(
                    _RotationCenter,
                    MainViewPort
                    );
            }
            else
            {
                // With nothing selected the rotation center is left as it is and the user is asked
                // to select an element or support.
                MessageBox.Show("Select any element or support.\r\nThen, try again.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void mnuSBoxEditor_Click(object sender, RoutedEventArgs e)
        {
            FrmSBox _FrmSBox = new FrmSBox();
            _FrmSBox.ShowDialog();
        }

        private void mnuTools_SubmenuOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Once the viewport is loaded, the camera looks along (-1,-1,-1), toward the origin from
        /// the corner where X, Y and Z are all positive.
        /// </summary>
        private void MainViewPort_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewPort.CameraController.CameraLookDirection = new Vector3D(-1, -1, -1);
        }
    }
}

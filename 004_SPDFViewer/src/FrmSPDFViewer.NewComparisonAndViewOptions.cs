/*
 * Compares NEW ISO sPDFs against the stress reports or design models that GetOverwrappedsPDFs
 * finds for them, and handles the 3D viewport's view options and right-button context menu. Both
 * comparison methods build the NEW models off the UI thread and copy their VBox. They then gather
 * and process the latest stressed sPDFs found for each NEW sPDF, and rebuild a shared change-point
 * table along with per-sPDF layout and support flags before refreshing the list. The view-option
 * handlers keep the menu, context-menu and checkbox copies of each flag in step with viewOptions,
 * and add or remove the matching visuals in both MainViewPort and SortViewPort. The mouse handlers
 * share mouseclickstartTime and cmfrozenbyTime so that a right-button drag suppresses the context
 * menu.
 */
using RalleTro;

using RalleTro.Extensions;

using RalleTro.Steel;

using RalleTro.Tools;

using HelixToolkit.Wpf;

using Microsoft.Win32;

using OxyPlot;

using OxyPlot.Annotations;

using OxyPlot.Series;

using System;

using System.Collections.Generic;


using System.IO;

using System.Linq;


using System.Threading.Tasks;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows.Media;

using System.Windows.Media.Media3D;


#pragma warning disable CS0649
#pragma warning disable CS8618
#pragma warning disable CS0108
#pragma warning disable CS0693
#pragma warning disable CS1591

namespace SPDFViewer;

public partial class FrmSPDFViewer : Window {
  internal async Task ProcessforSelectedNEWISOsvsStress(List<SPDF> sPDFs_NEW, IProgress<ProgressReportModel> progress = null, bool isSaveISOSource = false) {
    // An empty list returns before the hourglass is shown, so nothing has to be hidden on this
    // path.
    if (sPDFs_NEW.Count() == 0) return;
    ShowHourGlass();

    // A NEW sPDF whose file has gone is reported at the end instead of being read.
    List<string> missingFiles = sPDFs_NEW.Where(r => !File.Exists(r.Path_sPDF)).Select(r => r.Path_sPDF).ToList();

    // The models must be built before the VBox update below, because the update reads the sGenM
    // produced here.
    await Task.Run(() => ProcessNEWsPDFs(sPDFs_NEW.Where(r => File.Exists(r.Path_sPDF)).ToList()));
    // Only sPDFs whose model was built have a non-null sGenM, so a missing file's VBox is left as
    // it was.
    foreach (SPDF _sPDF_NEW in sPDFs_NEW.Where(r => r.sGenM != null)) {
      _sPDF_NEW.VBox.Update(_sPDF_NEW.sGenM.VBox);
    }
    // Progress is reported in three fixed steps: 30 after the models, 60 after the reports and 100
    // after the comparison. A null progress skips every report.
    progress?.Report(new ProgressReportModel() { PercentageComplete = 30 });

    List<SPDF> sPDFsforSReport = [];
    foreach (SPDF _sPDFs_NEW in sPDFs_NEW.Where(r => r.sGenM != null)) {
      bool isSReportAlreadyProcessed = false;
      bool isExtnededVBox = false;
      bool isUpdateISOSourceRep = true;
      // Candidates are taken from the form's full sPDFs list, limited to latest stressed ones, and
      // are searched again for every NEW sPDF.
      sPDFsforSReport.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList(), _sPDFs_NEW, isSReportAlreadyProcessed, isExtnededVBox, isUpdateISOSourceRep));
    }
    // Two NEW sPDFs that both find the same stress ISO add it twice; after Distinct it appears
    // once.
    sPDFsforSReport = sPDFsforSReport.Distinct().ToList();

    // Each overlapping stress report is processed once, so the comparison below sees all of them.
    await Task.Run(() => ProcessStressReports(sPDFsforSReport));
    progress?.Report(new ProgressReportModel() { PercentageComplete = 60 });

    // The table and both flags are reset before comparing, so a NEW sPDF with no overlapped report
    // ends with both flags false and no rows.
    CNG_POINT_TBLs_NEWvsStress.Clear();
    foreach (SPDF sPDF in sPDFs_NEW) {
      sPDF.IsLayoutChanged = false;
      sPDF.IsSupportChanged = false;
    }
    // Each NEW model is compared by coordinates with the reports of the stress ISOs it overlaps.
    await Task.Run(() => {
      foreach (SPDF _sPDF_NEW in sPDFs_NEW.Where(r => r.sGenM != null)) {
        // This second search runs only over the already processed candidates, passing true as the
        // third argument, and it drops any whose sReport is still null.
        List<SPDF> overwrapped = SPDF.GetOverwrappedsPDFs(sPDFsforSReport, _sPDF_NEW, true).Where(r => r.sReport != null).ToList();
        if (overwrapped.Count == 0) continue;
        // The overlapped stress ISOs are kept on the NEW sPDF, as for an IFC ISO; the system
        // assignment of the NEW sPDFs joins on them.
        _sPDF_NEW.StressISOIDs = overwrapped.Select(r => r.FILE_ID).ToList();
        // The comparison takes its sources as a list of object, so the reports are cast to object
        // here.
        List<object> _sReports = overwrapped.Select(r => (object)r.sReport).ToList();
        ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.StressVSNEW, _sPDF_NEW.Name_sPDF2, NorthDir, EL_PRITERO.UNIT_L, _sReports, _sPDF_NEW.sGenM, CNG_POINT_TBLs_NEWvsStress, out bool _isLayoutChanged, out bool _isSupportChanged);
        _sPDF_NEW.IsLayoutChanged = _isLayoutChanged;
        _sPDF_NEW.IsSupportChanged = _isSupportChanged;
      }
    });
    // Duplicate rows are removed once, after every NEW sPDF has added its rows to the shared
    // table.
    RalleTro.ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(CNG_POINT_TBLs_NEWvsStress);
    progress?.Report(new ProgressReportModel() { PercentageComplete = 100 });

    // Missing files are reported only after the existing ones have been compared. The DB menu is
    // enabled and shown in red, and the early return skips the list refresh.
    if (missingFiles.Count > 0) {
      string msg = "Following file(s) have been deleted or renamed.";
      msg += "\r\n" + string.Join("\r\n", missingFiles.Select(r => System.IO.Path.GetFileNameWithoutExtension(r)).ToList());
      msg += "\r\nPlease re-create DB and try again.";
      MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
      mnuDB.IsEnabled = true;
      mnuDB.Foreground = Brushes.Red;
      mnuDB.ToolTip = "Database is to be updated.";
      HideHourGlass();
      return;
    }



    // The refresh makes the list show the IsLayoutChanged and IsSupportChanged values set above.
    lstsPDFs_NEW.Items.Refresh();
    HideHourGlass();
  }

  /// <summary>
  /// Follows the same flow as the stress comparison, but compares against design models (sGenM) of
  /// the overlapped stress ISOs instead of their reports, and reports no progress.
  /// </summary>
  private async Task ProcessforSelectedNEWISOsvsDesign(List<SPDF> sPDFs_NEW) {
    if (sPDFs_NEW.Count() == 0) return;
    ShowHourGlass();

    // These paths are listed before processing and shown in the message at the end.
    List<string> missingFiles = sPDFs_NEW.Where(r => !File.Exists(r.Path_sPDF)).Select(r => r.Path_sPDF).ToList();

    await Task.Run(() => ProcessNEWsPDFs(sPDFs_NEW.Where(r => File.Exists(r.Path_sPDF)).ToList()));
    foreach (SPDF _sPDF_NEW in sPDFs_NEW.Where(r => r.sGenM != null)) {
      _sPDF_NEW.VBox.Update(_sPDF_NEW.sGenM.VBox);
    }

    List<SPDF> sPDFsforSGenM = [];
    // Every NEW sPDF is searched here, including those whose model was not built, with false as
    // the third argument.
    foreach (SPDF _sPDF_NEW in sPDFs_NEW) {
      sPDFsforSGenM.AddRange(SPDF.GetOverwrappedsPDFs(sPDFs.Where(r => r.IsLatest && r.IsStressed).ToList(), _sPDF_NEW, false).ToList());
    }
    sPDFsforSGenM = sPDFsforSGenM.Distinct().ToList();

    // Only files that still exist and carry an ISO source get their design model.
    await Task.Run(() => ProcessNEWsPDFs(sPDFsforSGenM.Where(r => File.Exists(r.Path_sPDF) && r.IsWithISOSource).ToList()));

    // Clearing here keeps an earlier run's rows and flags from surviving in this comparison.
    CNG_POINT_TBLs_NEWvsDesign.Clear();
    foreach (SPDF sPDF in sPDFs_NEW) {
      sPDF.IsLayoutChanged = false;
      sPDF.IsSupportChanged = false;
    }

    // Each NEW model is compared by coordinates with the design models of the ISOs it overlaps.
    await Task.Run(() => {
      foreach (SPDF _sPDF_NEW in sPDFs_NEW.Where(r => r.sGenM != null)) {
        // The same candidates are searched again per NEW sPDF, and only those whose design model
        // was built are used.
        List<object> _sGenMs = SPDF.GetOverwrappedsPDFs(sPDFsforSGenM, _sPDF_NEW, false).Where(r => r.sGenM != null).Select(r => (object)r.sGenM).ToList();
        if (_sGenMs.Count == 0) continue;
        ModelComparison.TableUpdate_CNG_POINT_TBLs_byCoord(sPDFViewModes.DesignVSNEW, _sPDF_NEW.Name_sPDF2, NorthDir, EL_PRITERO.UNIT_L, _sGenMs, _sPDF_NEW.sGenM, CNG_POINT_TBLs_NEWvsDesign, out bool _isLayoutChanged, out bool _isSupportChanged);
        _sPDF_NEW.IsLayoutChanged = _isLayoutChanged;
        _sPDF_NEW.IsSupportChanged = _isSupportChanged;
      }
    });
    // Runs once after every NEW sPDF has written to the shared table.
    RalleTro.ModelComparison.TableUpdate_CNG_POINT_TBLs_Delete_Dupleciate(CNG_POINT_TBLs_NEWvsDesign);

    // As in the stress path, the list is refreshed only when no file was missing.
    if (missingFiles.Count > 0) {
      string msg = "Following file(s) have been deleted or renamed.";
      msg += "\r\n" + string.Join("\r\n", missingFiles.Select(r => System.IO.Path.GetFileNameWithoutExtension(r)).ToList());
      msg += "\r\nPlease re-create DB and try again.";
      MessageBox.Show(msg, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
      mnuDB.IsEnabled = true;
      mnuDB.Foreground = Brushes.Red;
      mnuDB.ToolTip = "Database is to be updated.";
      HideHourGlass();
      return;
    }



    lstsPDFs_NEW.Items.Refresh();
    HideHourGlass();
  }

  /// <summary>
  /// Three controls mirror one flag. The clicked control's state is read into viewOptions and then
  /// written back to all three, so they cannot drift apart.
  /// </summary>
  private void ViewCoordinates_Click(object sender, RoutedEventArgs e) {
    if (sender == cmforMainViewPort_ViewCoordinates) viewOptions.IsShowCoordinates = cmforMainViewPort_ViewCoordinates.IsChecked;
    else if (sender == mnuViewOption_ViewCoordinates) viewOptions.IsShowCoordinates = mnuViewOption_ViewCoordinates.IsChecked;
    else if (sender == chkViewCoord) viewOptions.IsShowCoordinates = chkViewCoord.IsChecked.Value;
    cmforMainViewPort_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
    mnuViewOption_ViewCoordinates.IsChecked = viewOptions.IsShowCoordinates;
    // The checkbox is nullable, which is why its state is read above through IsChecked.Value.
    chkViewCoord.IsChecked = viewOptions.IsShowCoordinates;

    if (viewOptions.IsShowCoordinates) {
      Show_Coordinates();
    }
    else {
      // Each coordinate label is removed from both viewports, since it may have been added to
      // either.
      foreach (COOR_3D _COOR_3D in cOOR_3Ds) {
        MainViewPort.Children.Remove(_COOR_3D.T_V3D);
        SortViewPort.Children.Remove(_COOR_3D.T_V3D);
      }
    }
  }

  /// <summary>
  /// Each command toggles its flag and checks the matching menu and context-menu items. The
  /// overlays are then redrawn or removed: only the toggled one, or all of them when sender is
  /// null, which toggles nothing and just applies the current flags. Nothing is drawn or removed
  /// while sReport is null.
  /// </summary>
  public void SmartViewOption_Click(object sender, RoutedEventArgs e) {
    if (sender == MyCommands.ShowNodes) {
      viewOptions.IsShowNode = !viewOptions.IsShowNode;
      mnuViewOption_Smart_Node.IsChecked = viewOptions.IsShowNode;
      cmforMainViewPort_Smart_Node.IsChecked = viewOptions.IsShowNode;
    }
    else if (sender == MyCommands.ShowLoads) {
      viewOptions.IsShowLoad = !viewOptions.IsShowLoad;
      cmforMainViewPort_Smart_Load.IsChecked = viewOptions.IsShowLoad;
      mnuViewOption_Smart_Load.IsChecked = viewOptions.IsShowLoad;
    }
    else if (sender == MyCommands.ShowDisplacements) {
      viewOptions.IsShowDispl = !viewOptions.IsShowDispl;
      cmforMainViewPort_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
      mnuViewOption_Smart_Displ.IsChecked = viewOptions.IsShowDispl;
    }
    else if (sender == MyCommands.ShowNozzleSPads) {
      viewOptions.IsShowAnnotation = !viewOptions.IsShowAnnotation;
      cmforMainViewPort_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
      mnuViewOption_Smart_NozzleSPad.IsChecked = viewOptions.IsShowAnnotation;
    }
    // A given sender matches at most one branch across the two if chains.
    if (sender == MyCommands.ShowColumns) {
      viewOptions.IsShowColumn = !viewOptions.IsShowColumn;
      cmforMainViewPort_Smart_Column.IsChecked = viewOptions.IsShowColumn;
      mnuViewOption_Smart_Column.IsChecked = viewOptions.IsShowColumn;
    }
    else if (sender == MyCommands.ShowDimsforChanges) {
      viewOptions.IsShowDim = !viewOptions.IsShowDim;
      mnuViewOption_Smart_Dim.IsChecked = viewOptions.IsShowDim;
      cmforMainViewPort_Smart_Dim.IsChecked = viewOptions.IsShowDim;
    }
    else if (sender == MyCommands.ShowHotDeformed) {
      viewOptions.IsShowHotDeformed = !viewOptions.IsShowHotDeformed;
      mnuViewOption_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
      cmforMainViewPort_Smart_HotDeformed.IsChecked = viewOptions.IsShowHotDeformed;
    }
    // Across the seven flags, the summary checkbox is checked when all are on, unchecked when all
    // are off, and indeterminate (null) for any mix.
    if (viewOptions.IsShowColumn && viewOptions.IsShowDim && viewOptions.IsShowDispl && viewOptions.IsShowLoad && viewOptions.IsShowNode && viewOptions.IsShowAnnotation && viewOptions.IsShowHotDeformed) {
      chkViewSDisplay.IsChecked = true;
    }
    else if (!viewOptions.IsShowColumn && !viewOptions.IsShowDim && !viewOptions.IsShowDispl && !viewOptions.IsShowLoad && !viewOptions.IsShowNode && !viewOptions.IsShowAnnotation && !viewOptions.IsShowHotDeformed) {
      chkViewSDisplay.IsChecked = false;
    }
    else {
      chkViewSDisplay.IsChecked = null;
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowColumns)) {
      if (viewOptions.IsShowColumn) {
        // In StressVSNEW mode, when the stress sPDF has a report, drawing is limited to
        // nODEs_Overwrapped; otherwise the parameterless overload draws the whole report.
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Columns(nODEs_Overwrapped);
        }
        else {
          Show_Columns();
        }
      }
      else {
        // Each column has both a body (V3D) and a label (T_V3D), and both are removed.
        foreach (SteelMember3D _SteelMember3D in colBEAM_3Ds) {
          MainViewPort.Children.Remove(_SteelMember3D.V3D);
          SortViewPort.Children.Remove(_SteelMember3D.V3D);
          MainViewPort.Children.Remove(_SteelMember3D.T_V3D);
          SortViewPort.Children.Remove(_SteelMember3D.T_V3D);
        }
        // Column dimensions belong to the column overlay and are hidden with it, while the other
        // dimensions follow the Dims toggle.
        foreach (DIM_3D _DIM_3D in dIM_3Ds.Where(r => r.IsforColumn)) {
          foreach (MeshElement3D _MeshElement3D in _DIM_3D.V3Ds) {
            MainViewPort.Children.Remove(_MeshElement3D);
            SortViewPort.Children.Remove(_MeshElement3D);
          }
          foreach (TextVisual3D_JS _TextVisual3D_JS in _DIM_3D.T_V3Ds) {
            MainViewPort.Children.Remove(_TextVisual3D_JS);
            SortViewPort.Children.Remove(_TextVisual3D_JS);
            // Leader lines are separate visuals and must be removed on their own, or they would
            // stay on screen after their label is gone.
            if (_TextVisual3D_JS.LeaderLine != null) {
              MainViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
              SortViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
            }
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowDimsforChanges)) {
      if (viewOptions.IsShowDim) {
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Changed_Dims(nODEs_Overwrapped);
        }
        else {
          // Outside StressVSNEW, changed dimensions are drawn only for a loaded sPDF that is not a
          // system sPDF.
          if(sPDF != null && !sPDF.IsSystemsPDF) Show_Changed_Dims();
        }
      }
      else {
        // Only non-column dimensions are removed here, so hiding the Dims overlay leaves column
        // dimensions in place.
        foreach (DIM_3D _DIM_3D in dIM_3Ds.Where(r => !r.IsforColumn)) {
          foreach (MeshElement3D _MeshElement3D in _DIM_3D.V3Ds) {
            MainViewPort.Children.Remove(_MeshElement3D);
            SortViewPort.Children.Remove(_MeshElement3D);
          }
          foreach (TextVisual3D_JS _TextVisual3D_JS in _DIM_3D.T_V3Ds) {
            MainViewPort.Children.Remove(_TextVisual3D_JS);
            SortViewPort.Children.Remove(_TextVisual3D_JS);
            if (_TextVisual3D_JS.LeaderLine != null) {
              MainViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
              SortViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
            }
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowDisplacements)) {
      if (viewOptions.IsShowDispl) {
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Displ_Plot(nODEs_Overwrapped);
        }
        else {
          Show_Displ_Plot();
        }
      }
      else {
        // Each displacement overlay holds mesh elements and text labels, and both are removed from
        // both viewports.
        foreach (DISPL_3D _DISPL_3D in dISPL_3Ds) {
          foreach (MeshElement3D _MeshElement3D in _DISPL_3D.V3Ds) {
            MainViewPort.Children.Remove(_MeshElement3D);
            SortViewPort.Children.Remove(_MeshElement3D);
          }
          foreach (TextVisual3D_JS _TextVisual3D_JS in _DISPL_3D.T_V3Ds) {
            MainViewPort.Children.Remove(_TextVisual3D_JS);
            SortViewPort.Children.Remove(_TextVisual3D_JS);
            if (_TextVisual3D_JS.LeaderLine != null) {
              MainViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
              SortViewPort.Children.Remove(_TextVisual3D_JS.LeaderLine);
            }
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowHotDeformed)) {
      if (sReport != null) {
        if (viewOptions.IsShowHotDeformed) {
          Show_HotDefromed_Plot(sReport);
        }
        else {
          // The hot-deformed shape is held on the report itself (EL_PRITEROHs), unlike the other
          // overlays, which keep their own visual lists.
          foreach (EL_PRITERO _EL_PRITERO in sReport.EL_PRITEROHs) {
            MainViewPort.Children.Remove(_EL_PRITERO.V3D);
            SortViewPort.Children.Remove(_EL_PRITERO.V3D);
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowLoads)) {
      if (viewOptions.IsShowLoad) {
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Loads_Plot(nODEs_Overwrapped);
        }
        else {
          Show_Loads_Plot();
        }
      }
      else {
        // Load labels keep a single text visual each, with an optional leader line.
        foreach (SLOADS_3D _SLOADS_3D in sLOADS_3Ds) {
          MainViewPort.Children.Remove(_SLOADS_3D.T_V3D);
          SortViewPort.Children.Remove(_SLOADS_3D.T_V3D);
          if (_SLOADS_3D.T_V3D.LeaderLine != null) {
            MainViewPort.Children.Remove(_SLOADS_3D.T_V3D.LeaderLine);
            SortViewPort.Children.Remove(_SLOADS_3D.T_V3D.LeaderLine);
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowNodes)) {
      if (viewOptions.IsShowNode) {
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Node_Numbers(nODEs_Overwrapped);
        }
        else {
          Show_Node_Numbers();
        }
      }
      else {
        // Node-number labels are removed the same way as load labels.
        foreach (NODE_3D _NODE_3D in nODE_3Ds) {
          MainViewPort.Children.Remove(_NODE_3D.T_V3D);
          SortViewPort.Children.Remove(_NODE_3D.T_V3D);
          if (_NODE_3D.T_V3D.LeaderLine != null) {
            MainViewPort.Children.Remove(_NODE_3D.T_V3D.LeaderLine);
            SortViewPort.Children.Remove(_NODE_3D.T_V3D.LeaderLine);
          }
        }
      }
    }

    if (sReport != null && (sender == null || sender == MyCommands.ShowNozzleSPads)) {
      if (viewOptions.IsShowAnnotation) {
        // The annotation toggle controls two overlays at once, restraint notes and EL notes, which
        // are drawn and removed together.
        if (sPDFViewMode == sPDFViewModes.StressVSNEW && sPDF_Stress != null && sPDF_Stress.sReport != null) {
          Show_Rest_Notes_Plot(nODEs_Overwrapped);
          Show_EL_Notes(nODEs_Overwrapped);
        }
        else if (sReport != null) {
          Show_Rest_Notes_Plot();
          Show_EL_Notes();
        }
      }
      else {
        // Both note lists are cleared so that neither overlay stays visible after the toggle is
        // turned off.
        foreach (RESTNOTE_3D _RESTNOTE_3D in rESTNOTE_3Ds) {
          MainViewPort.Children.Remove(_RESTNOTE_3D.T_V3D);
          SortViewPort.Children.Remove(_RESTNOTE_3D.T_V3D);
          if (_RESTNOTE_3D.T_V3D.LeaderLine != null) {
            MainViewPort.Children.Remove(_RESTNOTE_3D.T_V3D.LeaderLine);
            SortViewPort.Children.Remove(_RESTNOTE_3D.T_V3D.LeaderLine);
          }
        }
        foreach (ELNOTE_3D _ELNOTE_3D in eLNOTE_3Ds) {
          MainViewPort.Children.Remove(_ELNOTE_3D.T_V3D);
          SortViewPort.Children.Remove(_ELNOTE_3D.T_V3D);
          if (_ELNOTE_3D.T_V3D.LeaderLine != null) {
            MainViewPort.Children.Remove(_ELNOTE_3D.T_V3D.LeaderLine);
            SortViewPort.Children.Remove(_ELNOTE_3D.T_V3D.LeaderLine);
          }
        }
      }
    }
  }


  /// <summary>
  /// While the right button is held during a move, the menu is closed and timing starts at the
  /// first move. Once more than 200 ms have passed, each move pushes the freeze to one second
  /// ahead. For example, press, move at 250 ms and release at 300 ms: the freeze runs until 1250
  /// ms, so the menu opening at 300 ms is suppressed.
  /// </summary>
  private void grdMainViewPort_MouseMove(object sender, MouseEventArgs e) {
    if (e.RightButton == MouseButtonState.Pressed) {
      cmforMainViewPort.IsOpen = false;

      // DateTime.MinValue marks that no right-button drag is being timed; the button-up handler
      // puts it back.
      if (mouseclickstartTime == DateTime.MinValue) mouseclickstartTime = DateTime.Now;
      if ((DateTime.Now - mouseclickstartTime).TotalMilliseconds > 200) {
        cmfrozenbyTime = DateTime.Now.AddMilliseconds(1000);
      }
    }
  }

  private void grdMainViewPort_MouseDown(object sender, MouseButtonEventArgs e) {
    cmforMainViewPort.IsOpen = false;
  }

  private void cmforMainViewPort_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
    // The menu opens normally only once the freeze time has passed; before that it is closed and
    // hidden. A later opening makes it visible again.
    if (DateTime.Now > cmfrozenbyTime) {
      cmforMainViewPort.Visibility = Visibility.Visible;
    }
    else {
      cmforMainViewPort.IsOpen = false;
      cmforMainViewPort.Visibility = Visibility.Hidden;
    }
  }

  private void grdMainViewPort_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
    // Resetting the timer lets the next right-button press start a fresh 200 ms measurement.
    mouseclickstartTime = DateTime.MinValue;

  }

  private void cmforMainViewPort_CameraReset_Click(object sender, RoutedEventArgs e) {
    // The camera is placed at the origin looking along (-1,-1,-1), with Y up and no animation, and
    // ZoomAll is then called.
    MainViewPort.SetView(new Point3D(0, 0, 0), new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
    ZoomAll(1);
  }

  private void cmforMainViewPort_ReCenter_Click(object sender, RoutedEventArgs e) {
    // Re-centring needs a loaded report, since the cursor-based reset works from that report's
    // coordinate table.
    if (sReport == null) return;
    PlotTools.CameraResetforCursorPosition(MainViewPort, sReport.CII_COOR_TBLs);
  }
}

/*
 * Handles a change of plot group in the tower window by picking the group's sPDFs, running data
 * processing with progress reports, and redrawing the plot. It gathers coordinate tables from
 * those sPDFs, shifts them for drawing, then refreshes the ISO, support, load and displacement
 * panels. In DesignVSStress mode it also updates the main viewer's list header, sort order and
 * selection. It ends by appending the group's tower model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro;
using RalleTro.Tools;

namespace SPDFViewer
{
	public partial class FrmMangeTower : Window
	{
		private async void cmbPlotGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			towerDefineTable = (TowerDefineTable)cmbPlotGroup.SelectedItem;

			// A null selection leaves the current view untouched.
			if (towerDefineTable == null) return;

			SelsPDFs = GetSelectedsPDFsAsync(towerDefineTable, chkConnectedOnly.IsChecked.Value);

			grpsPDFs.Header = string.Format("Latest sPDFs ({0}/{1})", SelsPDFs.Count(), sPDFs.Count());

			// With no matching sPDFs, the viewport, levels and sections are cleared so no stale
			// plot remains, and processing is skipped.
			if (SelsPDFs.Count == 0)
			{
				MainViewPort.Children.Clear();
				levels.Clear();
				vSections.Clear();
				MessageBox.Show("There is no sPDF for selected Module, [" + towerDefineTable.Name + "].", "No sPDF", MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			grpDisplacements.Visibility = Visibility.Collapsed;
			grpSupports.Visibility = Visibility.Collapsed;

			lblStatus.Text = "Data processing...";

			var progress = new Progress<ProgressReportModel>();
			progress.ProgressChanged += ReportProgress;
			await DataProcessAsync(progress);
			progress.ProgressChanged -= ReportProgress;
			lstsPDFs.ItemsSource = SelsPDFs.OrderBy(r => r.Name_sPDF_Show);
			lblStatus.Text = "Data processing completed.";

			List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
			// Each sPDF gives its report's tables when a report exists, otherwise its generated
			// model's tables; sPDFs with neither are skipped.
			foreach (SPDF r in SelsPDFs.Where(r => r.sGenM != null || r.sReport != null))
			{
				if (r.sReport != null)
					CII_COOR_TBLs.AddRange(r.sReport.CII_COOR_TBLs);
				else
					CII_COOR_TBLs.AddRange(r.sGenM.CII_COOR_TBLs);
			}
			CII_COOR_TBL.ShiftToFaciliteteGraphic(CII_COOR_TBLs);

			ShowPlot();

			ZoomAll();

			Show_ISO_Info();
			Show_Support_Info();
			Show_Loads_Data();
			Show_Displacements_Data();

			pbProgress.Value = 0;
			// The transparency handler is re-run with null arguments so the current slider value
			// applies to the newly drawn plot.
			sldTransparency_ValueChanged(null, null);

			if (frmSPDFViewer.sPDFViewMode == sPDFViewModes.DesignVSStress)
			{
				frmSPDFViewer.lblgrpsPDFsHeader.Text = "Latest sPDFs";
				// The total counts only latest, stressed sPDFs: for example, 3 selected of 10
				// gives "Latest sPDFs (3/10)".
				var TotalNum_sPDFs = sPDFs.Where(r => r.IsLatest && r.IsStressed).Count();
				frmSPDFViewer.lblgrpsPDFsHeader.Text += string.Format(" ({0}/{1})", SelsPDFs.Count(), TotalNum_sPDFs);

				// Ordering by node is offered only when all selected sPDFs share one StressFileID.
				if (SelsPDFs.Select(r => r.StressFileID).Distinct().Count() == 1)
					frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled = true;
				else
					frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled = false;

				if (frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsEnabled && frmSPDFViewer.chkgrpsPDFsHeaderperNodes.IsChecked.GetValueOrDefault())
				{
					frmSPDFViewer.lstsPDFs.ItemsSource = SelsPDFs.OrderBy(r => r.StressFileID).ThenBy(r => r.MinNodeNo);
				}
				else
				{
					frmSPDFViewer.lstsPDFs.ItemsSource = SelsPDFs.OrderBy(r => r.Name_sPDF2);
				}

				// The earlier selection is restored only if it is still in the rebuilt list.
				if (frmSPDFViewer.sPDF != null && frmSPDFViewer.lstsPDFs.Items.Contains(frmSPDFViewer.sPDF)) //if there was previous selection
				{
					frmSPDFViewer.lstsPDFs.SelectedItem = frmSPDFViewer.sPDF; //return it
				}
			}

			AppendTowerModel(towerDefineTable);
		}
	}
}

/*
 * Maintains the dimension overlay in the 3D viewport and maps keyboard shortcuts to camera views
 * and display options. Show_Dim always removes the previous DIM_3D visuals from MainViewPort
 * before it may build a new set, so at most one overlay is shown. Window_KeyDown first handles
 * camera keys, which change the look direction and then refit the view to the model bounds scaled
 * by EL_PRITERO.GPS. It then sends letter and plus/minus keys to command and view-option handlers.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using RalleTro;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls;

namespace SPDFViewer
{
	public partial class FrmMangeNewsPDFs : Window
	{
		private void Show_Dim()
		{
			// The old visuals are removed even when the rebuild below is skipped, so failing that
			// condition clears the overlay, while dIM_3D still points to the removed set.
			if (dIM_3D != null)
			{
				foreach (MeshElement3D elem in dIM_3D.V3Ds)
					MainViewPort.Children.Remove(elem);
				foreach (TextVisual3D_JS elem in dIM_3D.T_V3Ds)
					MainViewPort.Children.Remove(elem);
			}

			// A dimension needs both end elements and at least two coordinate rows; with zero or
			// one row nothing is drawn.
			if (dIM_EL_PRITERO_From != null && dIM_EL_PRITERO_To != null && dIM_CII_COOR_TBLs.Count() > 1)
			{
				dIM_3D = new DIM_3D(dIM_EL_PRITERO_From.EL_TBL, dIM_EL_PRITERO_To.EL_TBL, dIM_CII_COOR_TBLs, MyPrograms.sPDFViewer, false, false);
				foreach (MeshElement3D elem in dIM_3D.V3Ds)
					MainViewPort.Children.Add(elem);
				foreach (TextVisual3D_JS elem in dIM_3D.T_V3Ds)
					MainViewPort.Children.Add(elem);
			}
		}

		private void imgPDF_NEW_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
	
		}

		private void zborder_NEW_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{

		}

		private void zborder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{

		}
		private void lstsPDFs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{ 

		}
		private void CmforlstsPDFs_ShowC2ISO_Click(object sender, RoutedEventArgs e)
		{ 

		}
		private void cmforlstsPDFs_RelocatedtoOld_Click(object sender, RoutedEventArgs e)
		{

		}

		private void mnuClose_Click(object sender, RoutedEventArgs e)
		{
			// The menu close goes through the same Window_Closing logic, with null passed for both
			// sender and args.
			Window_Closing(null, null);
		}
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// WPF reports F10 as a system key, so its value arrives in SystemKey while Key holds
			// Key.System.
			if (e.SystemKey == Key.F10)
			{
				MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0);
				// The model bounds are scaled by EL_PRITERO.GPS before fitting. This reset fits with a
				// factor of 1.5, against 1 for the axis views.
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1.5, MainViewPort);
			}
			else if (e.Key == Key.X)
			{
				// The axis views keep the current camera position and change only the look
				// direction, with up fixed at +Y, before refitting.
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(-1, 0, 0), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}
			else if (e.Key == Key.Y)
			{
				// The small x offset keeps the look direction from being exactly parallel to the
				// up vector (0,1,0), where the camera orientation would be undefined.
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(.001, -1, 0), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}
			else if (e.Key == Key.Z)
			{
				MainViewPort.SetView(MainViewPort.Camera.Position, new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 0);
				PlotTools.ZoomAll_sReports(X9_1 * EL_PRITERO.GPS, Y9_1 * EL_PRITERO.GPS, Z9_1 * EL_PRITERO.GPS, X9_2 * EL_PRITERO.GPS, Y9_2 * EL_PRITERO.GPS, Z9_2 * EL_PRITERO.GPS, 1, MainViewPort);
			}

			// This chain is separate from the camera chain. No key appears in both, so one
			// keypress starts at most one action.
			if (e.Key == Key.F)
				FindElementCommand_Executed(null, null);
			else if (e.Key == Key.C)
				ChkViewCoord_Click(MyCommands.ShowCoordinates, e);
			else if (e.Key == Key.N)
				SmartViewOption_Click(MyCommands.ShowNodes, e);
			else if (e.Key == Key.L)
				SmartViewOption_Click(MyCommands.ShowLoads, e);
			else if (e.Key == Key.D)
				SmartViewOption_Click(MyCommands.ShowDisplacements, e);
			else if (e.Key == Key.S)
				SmartViewOption_Click(MyCommands.ShowNozzleSPads, e);
			else if (e.Key == Key.O)
				SmartViewOption_Click(MyCommands.ShowColumns, e);
			else if (e.Key == Key.I)
				SmartViewOption_Click(MyCommands.ShowDimsforChanges, e);
			else if (e.Key == Key.Add)
				IncreaseTextSizeCommand_Executed(null, null);
			else if (e.Key == Key.Subtract)
				DecreaseTextSizeCommand_Executed(null, null);
		}
	}
}

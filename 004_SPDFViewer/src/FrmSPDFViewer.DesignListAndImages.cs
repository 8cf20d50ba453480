/*
 * Keeps the design-list selection, the two PDF previews and the 3D views in step. Changing the
 * design selection either clears every field and pulls the old design's 3D lines out of both
 * viewports, or builds the selected SPDF's geometry model once, caches it on that SPDF, then fills
 * the fields and redraws. Clicking a preview image switches between the C2ISO and normal
 * rendering. In some view modes both images switch together through the shared checkbox; in
 * same-type comparison modes each image switches on its own. A splitter drag keeps the second list
 * column as wide as the first.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using ModelVisual3D = System.Windows.Media.Media3D.ModelVisual3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// Two paths: an empty selection tears down the current design and returns early, while a
        /// real selection loads and shows the chosen SPDF.
        /// </summary>
        private void lstsPDFs_Design_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
            if (lstsPDFs_Design.SelectedItem == null)
            {
                txtsPDF_LINE_AREA.Text = "";
                txtsPDF_LINE_NO.Text = "";
                txtsPDF_LINE_CLASS.Text = "";
                txtsPDF_DGN_TEMP.Text = "";
                txtsPDF_DGN_PRESS.Text = "";
                txtsPDF_FROM.Text = "";
                txtsPDF_TO.Text = "";
                txtsPDF_LINE_PID.Text = "";
                txtsPDF_STRESSFILE.Text = "";
                txtsPDF_NPS.Text = "";
                txtsPDF_DESIGNED_DATE.Text = "";
                txtsPDF_PRJ_NAME.Text = "";
                txtsPDF_DGN_PRESS.Text = "";
                txtsPDF_DGN_TEMP.Text = "";
                txtsPDF_STRESSED_DATE.Text = "";
                txtsPDF_STRESSED_BY.Text = "";
                txtsPDF_Tags.Text = "";
                txtsPDF_COMPANY.Text = "";
                lblEL_NODES.Text = "Nodes (F / T)";
                txtEL_NPS.Text = "";
                txtEL_NODES.Text = "";
                txtEL_TAG.Text = "";
                txtEL_DX.Text = "";
                txtEL_DY.Text = "";
                txtEL_DZ.Text = "";
                grpSupports.Visibility = System.Windows.Visibility.Collapsed;
                if (MyLicense.Company == Companies.Zalvirio_EC) { grpGARNEMEXSupportLoads.Visibility = Visibility.Collapsed; }
                grpDisplacements.Visibility = System.Windows.Visibility.Collapsed;
                imgPDF_Old.Source = null;

                // The 3D visuals can only be reached through sPDF_Design.sGenM, so they must be
                // removed before sPDF_Design is set to null below; otherwise they would stay in
                // the viewports with nothing left pointing to them. Each one is removed from both
                // viewports.
                if (sPDF_Design != null && sPDF_Design.sGenM != null)
                {
                    foreach (var el in sPDF_Design.sGenM.EL_3DMs)
                    {
                        MainViewPort.Children.Remove(el.L3D);
                        SortViewPort.Children.Remove(el.L3D);
                    }
                    foreach (var sup in sPDF_Design.sGenM.SUPP_3DMs)
                    {
                        foreach (var l3d in sup.L3Ds)
                        {
                            MainViewPort.Children.Remove(l3d);
                            SortViewPort.Children.Remove(l3d);
                        }

                    }

                }


                sPDF_Design = null;
                return;
            }

            sPDF_Design = (SPDF)lstsPDFs_Design.SelectedItem;
            // Brings the SPDF's north direction in line with the viewer's current one, so the
            // geometry built next uses the same orientation.
            if(sPDF_Design.NorthDir != NorthDir) sPDF_Design.NorthDir = NorthDir;
            // The model is built only the first time an SPDF is selected and is then kept on that
            // SPDF object. The REST_MAPP_TBLs and USER_REST_TBLs passed to it are the ones in
            // place at that first build.
            if (sPDF_Design.sGenM == null)
            {
                string ISOSource = "";
                string ISOType = "";
                string backPipeLineID = "";
                string ORIREST = "";
                bool bIsC2ISO = false;
                bool bIsSysPDF = false;
                bool isISOSourceforMultiple = false;
                // The ref outputs start as empty strings and false. They are copied onto the SPDF
                // so that later Loadpdf calls and Process can read the flags from the object
                // itself.
                sPDF_Design.GetAttributsforsPDFViewer(ref ISOSource, ref ISOType, ref backPipeLineID, ref ORIREST, ref bIsC2ISO,
                     ref bIsSysPDF, ref isISOSourceforMultiple);
                sPDF_Design.IsC2ISO = bIsC2ISO;
                sPDF_Design.IsSystemsPDF = bIsSysPDF;
                sPDF_Design.ORIREST = ORIREST;
                sPDF_Design.IsISOSourceforMultiple = isISOSourceforMultiple;
                sPDF_Design.sGenM = new RalleTro.S_GenM.SGenM(NorthDir) { ISOSource = ISOSource, ISOTYPE = ISOType, FILE_ID = sPDF_Design.FILE_ID
                    , REST_MAPP_TBLs = REST_MAPP_TBLs, USER_REST_TBLs = USER_REST_TBLs };
                // Process runs only after ORIREST has been stored on the SPDF, because it receives
                // that stored value.
                sPDF_Design.sGenM.Process(sPDF_Design.ORIREST, sPDF_Design.FILE_ID);
            }
            // Loadpdf gets both the requested view, taken from the checkbox, and the file's own
            // IsC2ISO and IsWithDesignISO flags.
            SPDF.Loadpdf(imgPDF_Old, sPDF_Design.Path_sPDF, chkViewC2ISO.IsChecked.Value, sPDF_Design.IsC2ISO, sPDF_Design.IsWithDesignISO);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_AREA, sPDF_Design.LINE_AREA);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_NO, sPDF_Design.LINE_NO);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_CLASS, sPDF_Design.LINE_CLASS);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Design.DGN_TEMP);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Design.DGN_PRESS);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_FROM, sPDF_Design.LINE_FROM);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_TO, sPDF_Design.LINE_TO);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_LINE_PID, sPDF_Design.LINE_PID);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSFILE, sPDF_Design.STRESSFILE);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_NPS, sPDF_Design.LINE_NPS);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DESIGNED_DATE, sPDF_Design.Date_Design.ToString("yyyy-MM-dd"));

            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_PRJ_NAME, sPDF_Design.PRJ_NAME);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_PRESS, sPDF_Design.DGN_PRESS);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_DGN_TEMP, sPDF_Design.DGN_TEMP);
            // A stress date that converts to zero is taken as not stressed, so a dash is shown
            // instead of a formatted date.
            if (sPDF_Design.Date_Stress.ToInt() == 0)
            {
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, "-");
            }
            else
            {
                SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_DATE, sPDF_Design.Date_Stress.ToString("yyyy-MM-dd"));
            }

            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_STRESSED_BY, sPDF_Design.StressedBy);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_Tags, sPDF_Design.ENG_TAGNOs);
            SPDFSearch.ShowFieldData(sPDFSearch, txtsPDF_COMPANY, sPDF_Design.Company);
            sGenM = sPDF_NEW.sGenM;
            // Once the fields are filled, the plot is redrawn and the camera is reset to look
            // along (-1,-1,-1) with Y as up, then zoomed to fit.
            ShowPlot();
            MainViewPort.SetView(cameraDefaultPosition, new Vector3D(-1, -1, -1), new Vector3D(0, 1, 0), 0.0);
            ZoomAll(1);
        }

        /// <summary>
        /// Opens the test dialog modally; ShowDialog blocks until it is closed.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            frmTestforTransparency testDlg = new frmTestforTransparency();
            testDlg.ShowDialog();
        }

        /// <summary>
        /// Click handler for the old-side image; whether the click toggles both images or only this
        /// one depends on sPDFViewMode.
        /// </summary>
        private void imgPDF_Old_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bIsC2ISO = chkViewC2ISO.IsChecked.Value;

            // In these modes the checkbox is flipped and its click handler is called directly with
            // null arguments, so the shared redraw runs as if the user had ticked it.
            if (sPDFViewMode == sPDFViewModes.StressVSIFC || sPDFViewMode == sPDFViewModes.DesignVSNEW ||
                sPDFViewMode == sPDFViewModes.StressVSNEW)
            {
                chkViewC2ISO.IsChecked = !bIsC2ISO;
                ChkViewC2ISO_Click(null, null);
            }
            else if (sPDFViewMode == sPDFViewModes.StressVSStress || sPDFViewMode == sPDFViewModes.DesignVSDesign)
            {
                // The image's Tag holds its current C2ISO state as text, and the new state is its
                // inverse: a Tag of "True" reloads the image with false. With no Tag set, the
                // inverse is not applied and the checkbox value is used as it stands.
                if (imgPDF_Old.Tag != null) { bIsC2ISO = !imgPDF_Old.Tag.ToString().ToBool(); }
                SPDF curSpdf = (SPDF)lstsPDFs_Old.SelectedItem;
                if (curSpdf == null) return;
                SPDF.Loadpdf(imgPDF_Old, curSpdf.Path_sPDF, bIsC2ISO, curSpdf.IsC2ISO, curSpdf.IsWithDesignISO);
                // The checkbox is only updated when the other image already shows the same state,
                // so it reflects the view only when both images agree.
                if (imgPDF.Tag != null)
                {
                    if (imgPDF.Tag.ToString().ToBool() == bIsC2ISO) { chkViewC2ISO.IsChecked = bIsC2ISO; }
                }
            }
        }

        /// <summary>
        /// Mirror of the old-image handler for the new-side image. Here DesignVSStress is the
        /// shared-toggle mode, and lstsPDFs supplies the selected SPDF.
        /// </summary>
        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bIsC2ISO = chkViewC2ISO.IsChecked.Value;
            if (sPDFViewMode == sPDFViewModes.DesignVSStress)
            {
                chkViewC2ISO.IsChecked = !bIsC2ISO;
                ChkViewC2ISO_Click(null, null);
            }
            else if (sPDFViewMode == sPDFViewModes.DesignVSDesign || sPDFViewMode == sPDFViewModes.StressVSStress)
            {
                if (imgPDF.Tag != null) bIsC2ISO = !imgPDF.Tag.ToString().ToBool();
                SPDF curSpdf = (SPDF)lstsPDFs.SelectedItem;
                if (curSpdf == null) return;
                SPDF.Loadpdf(imgPDF, curSpdf.Path_sPDF, bIsC2ISO, curSpdf.IsC2ISO, curSpdf.IsWithDesignISO);
                // As on the other side, the checkbox follows only when the old image's Tag matches
                // the state just loaded.
                if (imgPDF_Old.Tag != null)
                {
                    if (imgPDF_Old.Tag.ToString().ToBool() == bIsC2ISO) { chkViewC2ISO.IsChecked = bIsC2ISO; }
                }
            }
        }

        #region -- SPLIT GRID -- 
        /// <summary>
        /// When the splitter drag ends, the second list's column width is copied from the first so
        /// both lists stay the same width.
        /// </summary>
        private void grdSplUp_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            colWidth_List2.Width = colWidth_List1.Width;
        }
        #endregion
    }
}

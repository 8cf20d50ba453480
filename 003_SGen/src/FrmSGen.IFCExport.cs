/*
 * Handles the IFC part of the main window: three display colours with their transparency text
 * boxes, and export of the loaded model to an IFC file. Export builds an SReport from whichever
 * model the run mode selects and asks for a file name. It then marks supports that have a pipe
 * above them, unless some support is already marked, and fills each non-equipment support's load,
 * friction, gap and note strings from the report tables. Finally it hands the elements and
 * supports to FrmProcessingIFC and reports the result. The colour handlers detach
 * txtColor_TPer_TextChanged while they write the percentage text and reattach it afterwards, so
 * their own updates do not fire that handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;
using Microsoft.Win32;
using Dsafa.WpfColorPicker;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {

        #region IFCSetup


        /// <summary>
        /// Restores the defaults only after the user confirms with OK; Cancel leaves all three
        /// colours and percentages as they are.
        /// </summary>
        private void cmdResetIFCColors_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var answer = MessageBox.Show("Do you want to reset the color options to the default values?", "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (answer == MessageBoxResult.OK)
            {
                Color sColor;
                 
                // Colour 1 depends on the licensed company, but both choices share alpha 89, so it
                // stays partly transparent; colours 2 and 3 below are opaque (alpha 255).
                if (MyLicense.Company == Companies.WRC)
                {
                    sColor = Color.FromArgb(89,255, 0, 255);
                    this.txtColor1.Background = new SolidColorBrush(sColor);
                }
                else
                {
                    sColor = Color.FromArgb(89,255, 255, 255);
                    this.txtColor1.Background = new SolidColorBrush(sColor);
                }
                // Setting Text while the handler is attached would run txtColor_TPer_TextChanged
                // on a value the code itself produced, so it is detached around the write; the
                // same pattern repeats for each colour.
                txtColor1_TPer.TextChanged -= txtColor_TPer_TextChanged;
                txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(sColor);
                txtColor1_TPer.Foreground = Brushes.Black;
                txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;


                sColor = Color.FromArgb(255,0, 128, 0);
                this.txtColor2.Background = new SolidColorBrush(sColor);
                txtColor2_TPer.TextChanged -= txtColor_TPer_TextChanged;
                txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(sColor);
                txtColor2_TPer.Foreground = Brushes.Black;
                txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;

                sColor =Color.FromArgb(255,255, 156, 0);
                this.txtColor3.Background = new SolidColorBrush(sColor);

                txtColor3_TPer.TextChanged -= txtColor_TPer_TextChanged;
                txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(sColor);
                txtColor3_TPer.Foreground = Brushes.Black;
                txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
            }
        }

        /// <summary>
        /// Chooses the text box from the clicked button's Name, and any name other than cmdColor1
        /// or cmdColor2 falls to colour 3. The casts assume the sender is a Button and each
        /// Background is a SolidColorBrush.
        /// </summary>
        private void cmdColorChange_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Color sColor;
            switch ((sender as System.Windows.Controls.Button).Name)
            {
                case "cmdColor1":
                    sColor = (txtColor1.Background as SolidColorBrush).Color;
                    break;
                case "cmdColor2":
                    sColor = (txtColor2.Background as SolidColorBrush).Color;
                    break;
                default:
                    sColor = (txtColor3.Background as SolidColorBrush).Color;
                    break;
            }
            ColorPickerDialog colorPicker = new ColorPickerDialog(sColor);
            var result = colorPicker.ShowDialog();
            // A dialog result of false or null leaves the colour and its percentage unchanged.
            if (result.HasValue && result.Value)
            {
                
                switch ((sender as System.Windows.Controls.Button).Name)
                {
                    case "cmdColor1":
                        txtColor1.Background = new System.Windows.Media.SolidColorBrush(colorPicker.Color);
                    txtColor1_TPer.TextChanged -= txtColor_TPer_TextChanged;
                    txtColor1_TPer.Text = Options_IFC.GetTransparancyPercentage(colorPicker.Color);
                    txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;
                    break;
                    case "cmdColor2":
                        txtColor2.Background =new System.Windows.Media.SolidColorBrush( colorPicker.Color);
                        txtColor2_TPer.TextChanged -= txtColor_TPer_TextChanged;
                        txtColor2_TPer.Text = Options_IFC.GetTransparancyPercentage(colorPicker.Color);
                        txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;
                        break;
                    default:
                        txtColor3.Background = new  System.Windows.Media.SolidColorBrush(colorPicker.Color);
                        txtColor3_TPer.TextChanged -= txtColor_TPer_TextChanged;
                        txtColor3_TPer.Text = Options_IFC.GetTransparancyPercentage(colorPicker.Color);
                        txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
                        break;
                }
              
            }
        }

        private  void mnuExportIFC_Click(object sender, RoutedEventArgs e)
        {
            SReport sReport = new SReport(this.NorthDir);

            // In CII3D mode the report is filled from sGen_3D with the flag true; otherwise it
            // comes from sGen_CII with false.
            if (SGenRunMode== SGenRunModes.CII3D)
            {
                sGen_3D.ConverToSReport(sReport, true);
            }
            else
            {
                sGen_CII.ConverToSReport(sReport, false);
            }


           
            var sFileName = "";
           

            SaveFileDialog frmsave = new SaveFileDialog();
            frmsave.InitialDirectory = this.Config_SGen.IFC_DFOLDER.ReturnDefaultFolderifNotExists();
            frmsave.Filter = "Industry Foundation Classes (*.ifc)|*.ifc";
            // Suggests the job name as the file name, or "IFC FILE.ifc" when the job name is
            // empty.
            frmsave.FileName = sReport.JOBNAME != "" ? sReport.JOBNAME : "IFC FILE.ifc";
            if ((bool)frmsave.ShowDialog())
            {
                sFileName = frmsave.FileNames[0];
                // Remembers the chosen folder so the next export opens there.
                this.Config_SGen.IFC_DFOLDER = Path.GetDirectoryName(sFileName);

            }

            // Cancelling the save dialog leaves sFileName empty and ends the export before any
            // support data is changed.
            if (sFileName == "") return;


            // Runs only when no support is marked yet, so flags already set in the report are
            // kept.
            if (sReport.SUPP_3DMs.Where(r => r.IswithUppderLine).Count() == 0)
            {
               
                foreach (var sSupp in sReport.SUPP_3DMs)
                {
                    var iNOde = sSupp.NODE;

                    // For a support on a bend node whose own element is a bend (EL_BENDAUX > 0),
                    // the check moves to that element's EL_TO node.
                    if  (sReport.BendNodes.Contains(iNOde))
                    {
                        var chk = sReport.CII_EL_TBLs.FirstOrDefault(r => r.EL_ID == sSupp.EL_ID);
                        if (chk != null && chk.EL_BENDAUX>0) iNOde = chk.EL_TO;
                    }

                    // A pipe lies above the node when an element starts there pointing up
                    // (EL_REF_VY > 0.99) or ends there pointing down (EL_REF_VY < -0.99). For
                    // example, element 10→20 with EL_REF_VY = -1 comes down onto node 20 from
                    // above.
                    var sELs = sReport.CII_EL_TBLs.Where(r => (r.EL_FROM == iNOde && r.EL_REF_VY > 0.99) || (r.EL_TO == iNOde && r.EL_REF_VY < -0.99));

                    if (sELs.Count() > 0)
                    {
                        sSupp.IswithUppderLine = true;
                    }


                }


            }



            // Equipment supports get no load or restraint strings.
            foreach (var sSupp in sReport.SUPP_3DMs.Where(r => !r.IsEquipment))
            {

                // Only the first "MAX" row for the support's node is used; nodes without one keep
                // their load strings unset.
                var sLoadCase = sReport.LOADS_TBLs.Where(r => r.CASE == "MAX" & r.NODE == sSupp.NODE).FirstOrDefault();

                if (sLoadCase != null)
                {
                    var tag = "";

                    // Each part is added only when it is non-zero and is joined with a comma, so a
                    // support with only vertical load gets just "Fv= …". The values are formatted
                    // by ToDisplayForce in the row's FUNITS.
                    if (sLoadCase.FY.Abs() > 0) tag += "Fv= " + sLoadCase.FY.ToDisplayForce(sLoadCase.FUNITS);

                    // Maps the model axes to east and north by NorthDir. With "-Z", east is FX and
                    // north is -FZ; otherwise east is -FZ and north is -FX. For example, FZ = 200
                    // with "-Z" gives Fn from -200.
                    if (sReport.NorthDir == "-Z")
                    {
                        if (sLoadCase.FX.Abs() > 0) tag += (tag == "" ? "" : ",") + "Fe= " + (sLoadCase.FX).ToDisplayForce(sLoadCase.FUNITS);


                        if (sLoadCase.FZ.Abs() > 0) tag += (tag == "" ? "" : ",") + "Fn= " + (-sLoadCase.FZ).ToDisplayForce(sLoadCase.FUNITS);
                    }
                    else
                    {
                        if (sLoadCase.FZ.Abs() > 0) tag += (tag == "" ? "" : ",") + "Fe= " + (-sLoadCase.FZ).ToDisplayForce(sLoadCase.FUNITS);


                        if (sLoadCase.FX.Abs() > 0) tag += (tag == "" ? "" : ",") + "Fn= " + (-sLoadCase.FX).ToDisplayForce(sLoadCase.FUNITS);
                    }




                    // The absolute axial and lateral forces are appended after the directional
                    // ones, each only when positive.
                    if (sLoadCase.FA_ABS > 0) tag += (tag == "" ? "" : ",") + "|Fa|= " + (sLoadCase.FA_ABS).ToDisplayForce(sLoadCase.FUNITS);
                    if (sLoadCase.FL_ABS > 0) tag += (tag == "" ? "" : ",") + "|Fl|= " + (sLoadCase.FL_ABS).ToDisplayForce(sLoadCase.FUNITS);





                    sSupp.StringforLoads = tag; 



                     // Builds separate strings per case: hydro and sustained carry only the
                     // vertical force, while operating also carries its east and north values
                     // taken directly from FE_OPE and FN_OPE.
                     tag = "";
                    var tag2 = "";
                    var tag3 = "";

                    if (sLoadCase.FY_H.Abs() > 0) tag += "Fv= " + sLoadCase.FY_H.ToDisplayForce(sLoadCase.FUNITS);
                    if (sLoadCase.FY_S.Abs() > 0) tag2 += "Fv= " + sLoadCase.FY_S.ToDisplayForce(sLoadCase.FUNITS);
                    if (sLoadCase.FY_OPE.Abs() > 0) tag3 += "Fv= " + sLoadCase.FY_OPE.ToDisplayForce(sLoadCase.FUNITS);
                    if (sLoadCase.FE_OPE.Abs() > 0) tag3 += (tag3 == "" ? "" : ",") + "Fe= " + (sLoadCase.FE_OPE).ToDisplayForce(sLoadCase.FUNITS);
                    if (sLoadCase.FN_OPE.Abs() > 0) tag3 += (tag3 == "" ? "" : ",") + "Fn= " + (sLoadCase.FN_OPE).ToDisplayForce(sLoadCase.FUNITS);
                    sSupp.StringforLoads_HYD = tag;
                    sSupp.StringforLoads_SUS = tag2;
                    sSupp.StringforLoads_OPE = tag3;
                    sSupp.StringforTypes = sLoadCase.TYPE;
                    

                }

                // StringforFriction
                var sRest = sReport.REST_NOTE_TBLs.Where(r => r.REST_NODE == sSupp.NODE).FirstOrDefault();

                // Restraint notes come from the first REST_NOTE_TBLs row at the node and are
                // filled whether or not a MAX load row was found.
                if (sRest != null)
                {
                    sSupp.StringforFriction = sRest.REST_NOTE_INPUTMU;
                    sSupp.StringforGap =  sRest.REST_NOTE_INPUTGAP;
                    sSupp.StringEngTag = sRest.REST_ENG_ALLTAGS;
                    sSupp.StringNote = sRest.REST_NOTE_LOADTBL;
                }


            }


            List<EL_PRITERO> sEl_3DMs = new List<EL_PRITERO>();
            List<SUPP_PRITERO> sSupp_PRITERO = new List<SUPP_PRITERO>();

            
                sEl_3DMs = new List<EL_PRITERO>();
                sSupp_PRITERO = new List<SUPP_PRITERO>();

                sEl_3DMs = sReport.EL_3DMs;
                sSupp_PRITERO = sReport.SUPP_3DMs;


                // The viewer runs modally with the file name, north direction, job name, a false
                // flag, the elements, the supports, an empty SPDF list and the displacement table.
                FrmProcessingIFC frm = new FrmProcessingIFC(sFileName, sReport.NorthDir, sReport.JOBNAME, false, sEl_3DMs, sSupp_PRITERO, new List<SPDF>(), sReport.DISPLACEMENTS_TBLs);
                frm.ShowDialog();
                // An error takes precedence, and the saved message appears only when IsOK is true;
                // if neither is set, no message is shown.
                if (frm.IsError == true)
                {
                    MessageBox.Show("Runtime error has happened.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
                else
                {
                    if (frm.IsOK == true) MessageBox.Show(sFileName + " saved.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }

        }





        #endregion
        private void chkIncludeSupportTags_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}

/*
 * Handles a group of main-window commands: picking a writable server folder, colouring the four
 * data grids the first time their tabs get focus, running the PDF creator dialog with line-ID
 * settings copied in and back out, showing license and version details, rebuilding the plot
 * window, and starting sibling programs. ShowLicenseInformOnForm and cmdNewLicense_Click follow
 * the same path: they read a license file through License_SGen, fetch the latest version text with
 * GetSGenVerionFromWeb, and pass both to ShowLicenseInform, which builds the FlowDocument shown in
 * fdLicense. Static settings in Config_SGen are the state that many handlers share, and some of
 * them are also persisted with ConfigSave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Diagnostics;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using ColorConverter = System.Windows.Media.ColorConverter;
using Clipboard = System.Windows.Forms.Clipboard;
using DataFormats = System.Windows.Forms.DataFormats;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;
using ItemsPanelTemplate = System.Windows.Controls.ItemsPanelTemplate;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using Panel = System.Windows.Controls.Panel;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using Screen = System.Windows.Forms.Screen;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Windows.Forms.Timer;
using Window = System.Windows.Window;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Keeps reopening the folder picker until the chosen folder passes a write test, then
        /// stores it in both the text box and Config_SGen.DFOLDER_SERVER.
        /// </summary>
        private void CmdFind_Server_Click(object sender, RoutedEventArgs e)
        {
            string strFolder = "";
            bool isWriteable = false;
            // The counter is not reset between retries, so after a failed folder the next probe
            // names keep counting up, for example Temp3 rather than Temp1.
            int i = 0;
            string temp = "";

            strFolder = txtDFolder_SERVER.Text.Trim();

            // An empty folder leaves isWriteable false, so the loop shows the picker again.
            do
            {
                var dlg = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog
                {
                    Title = "Select a Folder where User Inputs are saved.",
                    IsFolderPicker = true,
                    InitialDirectory = strFolder.ReturnDefaultFolderifNotExists(),

                    AddToMostRecentlyUsedList = false,
                    AllowNonFileSystemItems = false,
                    DefaultDirectory = strFolder.ReturnDefaultFolderifNotExists(),
                    EnsureFileExists = true,
                    EnsurePathExists = true,
                    EnsureReadOnly = false,
                    EnsureValidNames = true,
                    Multiselect = false,
                    ShowPlacesList = true
                };

                if (dlg.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    strFolder = dlg.FileName;
                }
                else
                {
                    // A cancelled dialog ends the command and leaves the text box and the config
                    // as they were.
                    return;
                }

                if (strFolder != "")
                {
                    // we have the folder.
                    // 1. I check whether this folder is writeable.
                    if (strFolder.Right(1) == "\\")
                    {
                        // Dropping a trailing backslash keeps the probe path from getting a double
                        // separator, so "D:\" becomes "D:" and the probe becomes "D:\Temp1".
                        strFolder = strFolder.Left(strFolder.Length - 1);
                    }

                    //you can make sure this folder has access by creating any blank text file and try to save it
                    do
                    {
                        // Picks the first TempN name that does not exist yet, so the probe never
                        // overwrites or deletes a file that was already there.
                        i++;
                        temp = strFolder + "\\" + "Temp" + i.ToString();
                    } while (File.Exists(temp));

                    // Writing and then deleting a probe file is the write test, and any exception
                    // from either step counts as not writable.
                    try
                    {
                        File.WriteAllText(temp, "For Test");
                        File.Delete(temp);
                        isWriteable = true;
                    }
                    catch
                    {
                        MessageBox.Show("You have to select a folder with writing permission for temporary files.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        isWriteable = false;
                    }
                }
            } while (isWriteable == false);


            // The text box and the config are updated only after a successful write test.
            txtDFolder_SERVER.Text = strFolder;
            Config_SGen.DFOLDER_SERVER = strFolder;
        }

        private void OptKG_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Colours the line grid and fills in user values once, the first time this tab gets focus
        /// after the grid has generated its row containers. The flag is set only when the update
        /// returns true, so a failed update is tried again on the next focus.
        /// </summary>
        private void TbLCond_GotFocus(object sender, RoutedEventArgs e)
        {
            // Before the containers exist there are no rows to colour, so the update is skipped
            // and the flag stays false.
            if (grdLine.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (Grid_SGen.Color_Updated_Line == false)
                {
                    if (Grid_SGen.GrdLine_Update_ColornUserVal(grdLine) == true)
                    {
                        Grid_SGen.Color_Updated_Line = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the line tab handler. It also reselects the cell stored in RowN_Pipe and
        /// ColN_Pipe, because recolouring the grid is followed by putting that selection back.
        /// </summary>
        private void TbPMatl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (grdPipe.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (Grid_SGen.Color_Updated_Pipe == false)
                {
                    if (Grid_SGen.GrdPipe_Update_ColornUserVal(grdPipe) == true)
                    {
                        Grid_SGen.SelectCellByIndex(grdPipe, Grid_SGen.RowN_Pipe, Grid_SGen.ColN_Pipe);
                        Grid_SGen.Color_Updated_Pipe = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the line tab handler, for the RB grid and its own flag.
        /// </summary>
        private void TbRB_GotFocus(object sender, RoutedEventArgs e)
        {
            if (grdRB.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (Grid_SGen.Color_Updated_RB == false)
                {
                    if (Grid_SGen.GrdRB_Update_ColornUserVal(grdRB) == true)
                    {
                        Grid_SGen.Color_Updated_RB = true;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the line tab handler, for the support grid and its own flag.
        /// </summary>
        private void TbPSupp_GotFocus(object sender, RoutedEventArgs e)
        {
            if (grdSupp.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (Grid_SGen.Color_Updated_Supp == false)
                {
                    if (Grid_SGen.GrdSupp_Update_ColornUserVal(grdSupp) == true)
                    {
                        Grid_SGen.Color_Updated_Supp = true;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the PDF creator as a modal dialog. Before it opens, the line-ID settings are
        /// pushed from Config_SGen into the static LineIDExtrOps fields. After it closes, the job
        /// number and part of those settings are read back and saved.
        /// </summary>
        private void MnuCreatesPDFs_Click(object sender, RoutedEventArgs e)
        {
            List<string> JOBNOs;
            JOBNOs = sGen_3D.GetJobNos();
            // The spec path stays "N/A" unless the refresh call below leaves at least one line
            // spec table.
            string SPEC_PATH = "N/A";

            sGen_3D.Return_PRJ_SPEC_TBLs_All(sGen_3D.S_LINE_SPEC_TBLs, sGen_3D.S_PIPE_SPEC_TBLs, sGen_3D.S_INSUL_SPEC_TBLs);

            if (sGen_3D.S_LINE_SPEC_TBLs.Count() > 0)
            {
                SPEC_PATH = Config_SGen.PRJSPEC_MDB_PATH;
            }

            // LineIDExtrOps holds static settings that the dialog reads and may change, so they
            // have to be set before the dialog is constructed.
            FrmSPDFCreator.NorthDir = this.NorthDir;
            // Line_ID
            LineIDExtrOps.OPT_IDF_LINEID = Config_SGen.OPT_IDF_LINEID;
            LineIDExtrOps.OPT_PCF_LINEID = Config_SGen.OPT_PCF_LINEID;
            LineIDExtrOps.LINE_ID_DELIMITER = Config_SGen.LINE_ID_DELIMITER;
            LineIDExtrOps.LINE_ID_FLUID_IDF = Config_SGen.LINE_ID_FLUID_IDF;
            LineIDExtrOps.LINE_ID_SERIAL_IDF = Config_SGen.LINE_ID_SERIAL_IDF;
            LineIDExtrOps.LINE_ID_AREA_IDF = Config_SGen.LINE_ID_AREA_IDF;
            LineIDExtrOps.LINE_ID_FLUID_PCF = Config_SGen.LINE_ID_FLUID_PCF;
            LineIDExtrOps.LINE_ID_SERIAL_PCF = Config_SGen.LINE_ID_SERIAL_PCF;
            LineIDExtrOps.LINE_ID_AREA_PCF = Config_SGen.LINE_ID_AREA_PCF;
            LineIDExtrOps.LINE_ID_SPLIT = Config_SGen.LINE_ID_SPLIT;
            LineIDExtrOps.LINE_ID_START = Config_SGen.LINE_ID_START;
            LineIDExtrOps.LINE_ID_LENGTH = Config_SGen.LINE_ID_LENGTH;
            LineIDExtrOps.LINE_ID_LENGTH2 = Config_SGen.LINE_ID_LENGTH2;
            LineIDExtrOps.CMBLINE_ID_ORDER = Config_SGen.CMBLINE_ID_ORDER;
            LineIDExtrOps.CHK_IDF_AREA = Config_SGen.CHK_IDF_AREA;
            LineIDExtrOps.CHK_PCF_AREA = Config_SGen.CHK_PCF_AREA;
            LineIDExtrOps.CHK_IDF_PIPESPEC = Config_SGen.CHK_IDF_PIPESPEC;
            LineIDExtrOps.CHK_PCF_PIPESPEC = Config_SGen.CHK_PCF_PIPESPEC;
            LineIDExtrOps.COMP_PCF_AREA = Config_SGen.COMP_PCF_AREA;
            LineIDExtrOps.COMP_PCF_FLUID = Config_SGen.COMP_PCF_FLUID;
            LineIDExtrOps.COMP_PCF_LINE = Config_SGen.COMP_PCF_LINE;
            LineIDExtrOps.ATT_PCF_LINEID = Config_SGen.ATT_PCF_LINEID;

            string Folder_PDF = Config_SGen.FOLDER_PDF_CREATOR;
            bool IsFolder_PDF = Config_SGen.ISFOLDER_PDF_CREATOR.ToBool();
            string Folder_beltaLixPDF = Config_SGen.FOLDER_SPDF_CREATOR;

            // The folder values are passed in and read back from the dialog's properties once it
            // closes.
            FrmSPDFCreator frm = new FrmSPDFCreator(RalleTro.Tools.MyPrograms.SGen, SPEC_PATH, MyLicense.Company, Folder_PDF, IsFolder_PDF, Folder_beltaLixPDF);

            frm.JOBNOs = JOBNOs;
            frm.JOBNO = sGen_3D.JOBNO;

            frm.S_LINE_SPEC_TBLs = sGen_3D.S_LINE_SPEC_TBLs;
            frm.S_PIPE_SPEC_TBLs = sGen_3D.S_PIPE_SPEC_TBLs;
            frm.S_INSUL_SPEC_TBLs = sGen_3D.S_INSUL_SPEC_TBLs;

            frm.ShowDialog();

            // The three folder settings are assigned in memory here and are not passed to
            // ConfigSave.
            Config_SGen.FOLDER_PDF_CREATOR = frm.Folder_PDF;
            Config_SGen.ISFOLDER_PDF_CREATOR = frm.IsFolder_PDF.ToString();
            Config_SGen.FOLDER_SPDF_CREATOR = frm.Folder_sPDF;

            Config_SGen.JOBNO = frm.JOBNO;
            S_Gen.Config_SGen.ConfigSave("JOBNO", Config_SGen.JOBNO);

            // Only the fluid, serial and area identifiers, the split, start, length and order
            // values come back and are saved. The option, check, comparison and attribute flags
            // pushed in above are not read back.
            Config_SGen.LINE_ID_FLUID_IDF = LineIDExtrOps.LINE_ID_FLUID_IDF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_FLUID_IDF", Config_SGen.LINE_ID_FLUID_IDF);
            Config_SGen.LINE_ID_SERIAL_IDF = LineIDExtrOps.LINE_ID_SERIAL_IDF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_SERIAL_IDF", Config_SGen.LINE_ID_SERIAL_IDF);
            Config_SGen.LINE_ID_AREA_IDF = LineIDExtrOps.LINE_ID_AREA_IDF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_AREA_IDF", Config_SGen.LINE_ID_AREA_IDF);
            Config_SGen.LINE_ID_FLUID_PCF = LineIDExtrOps.LINE_ID_FLUID_PCF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_FLUID_PCF", Config_SGen.LINE_ID_FLUID_PCF);
            Config_SGen.LINE_ID_SERIAL_PCF = LineIDExtrOps.LINE_ID_SERIAL_PCF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_SERIAL_PCF", Config_SGen.LINE_ID_SERIAL_PCF);
            Config_SGen.LINE_ID_AREA_PCF = LineIDExtrOps.LINE_ID_AREA_PCF;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_AREA_PCF", Config_SGen.LINE_ID_AREA_PCF);
            Config_SGen.LINE_ID_SPLIT = LineIDExtrOps.LINE_ID_SPLIT;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_SPLIT", Config_SGen.LINE_ID_SPLIT);
            Config_SGen.LINE_ID_START = LineIDExtrOps.LINE_ID_START;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_START", Config_SGen.LINE_ID_START);
            Config_SGen.LINE_ID_LENGTH = LineIDExtrOps.LINE_ID_LENGTH;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_LENGTH", Config_SGen.LINE_ID_LENGTH);
            Config_SGen.LINE_ID_LENGTH2 = LineIDExtrOps.LINE_ID_LENGTH2;
            S_Gen.Config_SGen.ConfigSave("LINE_ID_LENGTH2", Config_SGen.LINE_ID_LENGTH2);
            Config_SGen.CMBLINE_ID_ORDER = LineIDExtrOps.CMBLINE_ID_ORDER;
            S_Gen.Config_SGen.ConfigSave("CMBLINE_ID_ORDER", Config_SGen.CMBLINE_ID_ORDER);

            frm = null;
        }

        /// <summary>
        /// Fills the license panel at startup. It reads the configured license file and, when no
        /// message comes back, shows the matching company logo and offers a download if the web
        /// version is newer.
        /// </summary>
        public void ShowLicenseInformOnForm()
        {
            string strLicensedTo = "";
            string strExpDate = "";
            string license_ID = "";
            string strMsg = "";
            string licenseVer = "";
            double thisVerNo = 0;
            double latestVerNo = 0;
            string latestVer = "";

            // The version is fetched before the license is read, so a slow or failed web request
            // delays the whole panel.
            GetSGenVerionFromWeb(ref latestVer);

            // here read license file
            string licPath = Config_SGen.LICENSE_PATH;
            // A missing or empty license path skips reading altogether and shows only the "No
            // Valid License" text.
            if (licPath != "" && File.Exists(licPath) == true)
            {
                License_SGen.ReadLicenseFile(SGen.ThisVer, licPath, ref licenseVer, ref strLicensedTo, ref strExpDate, ref license_ID, ref strMsg);
                ShowLicenseInform(licPath, licenseVer, latestVer, strLicensedTo, strExpDate, license_ID, License_SGen.Licensed_Items, License_SGen.LicenseStatus, ref strMsg);

                // The logos, the path write-back and the update prompt run only when neither
                // ReadLicenseFile nor ShowLicenseInform left a message.
                if (strMsg == "")
                {
                    ResetIDFDefaultAsPerCompany(licPath);
                    Config_SGen.LICENSE_PATH = licPath;

                    // Every logo is hidden first, so at most one is visible afterwards. A company
                    // with no case here shows none.
                    imgGARNEMEX.Visibility = Visibility.Hidden;
                    imgSK.Visibility = Visibility.Hidden;
                    imgSELTATOR.Visibility = Visibility.Hidden;
                    imgCYDENIX.Visibility = Visibility.Hidden;
                    imgSTD.Visibility = Visibility.Hidden;
                    imgVELRIVEX.Visibility = Visibility.Hidden;

                    switch (RalleTro.Tools.MyLicense.Company)
                    {
                        case Companies.SK:
                            imgSK.Visibility = Visibility.Visible;
                            break;
                        case Companies.GARNEMEX:
                            imgGARNEMEX.Visibility = Visibility.Visible;
                            break;
                        case Companies.SELTATOR:
                            imgSELTATOR.Visibility = Visibility.Visible;
                            break;
                        case Companies.CYDENIX:
                            imgCYDENIX.Visibility = Visibility.Visible;
                            break;
                        case Companies.STD:
                            imgSTD.Visibility = Visibility.Visible;
                            break;
                        case Companies.VELRIVEX:
                            imgVELRIVEX.Visibility = Visibility.Visible;
                            break;

                    }

                    string s1 = SGen.ThisVer.Replace("64-bit", "").Replace("32-bit", "").Replace("V", "");
                    thisVerNo = s1.ToDouble();

                    // The comparison runs only when the fetched text, without "V", passes
                    // IsNumeric, so the failure placeholder from GetSGenVerionFromWeb does not
                    // trigger it.
                    if (latestVer.Replace("V", "").IsNumeric() == true)
                    {
                        latestVerNo = latestVer.Replace("V", "").ToDouble();
                        // The thisVerNo != 0 check skips the prompt when the own version did not
                        // convert to a number. For example, with a latest version of "V2.6"
                        // against 2.5, the user is offered the download.
                        if (latestVerNo > thisVerNo && thisVerNo != 0)
                        {
                            MessageBoxResult messageBoxResult = MessageBox.Show("Do you want to download the latest version, " + latestVer + "?", "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
                            if (messageBoxResult == System.Windows.MessageBoxResult.OK)
                            {
                                MyFunctions.OpenWebForLatestVersionSGen(MyLicense.Company);
                            }
                        }
                    }

                }
            }
            else
            {
                FlowDocument doc = new FlowDocument();
                Paragraph p = new Paragraph(new Run("No Valid License"));
                doc.Blocks.Add(p);
                fdLicense.Document = doc;
            }

        }

        /// <summary>
        /// Returns the latest version through the ref parameter by downloading a history page and
        /// taking the text after "S-Gen# Ver: " up to the next "&lt;". For example, "S-Gen# Ver:
        /// V2.6&lt;/td&gt;" gives "V2.6".
        /// </summary>
        public void GetSGenVerionFromWeb(ref string theLatestVer)
        {
            // This placeholder stays in place when both attempts throw, and callers treat it as
            // non-numeric.
            theLatestVer = "Not Found (Failed in Accessing Server)";
            string urlLatestVersion = "https://www.product-site.example/history.html";
            string urlLatestVersion2 = "https://mirror.product-site.example/history.html";

            string strHtml;
            string[] strParts;

            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    // Any exception, whether from the download or from the parsing, falls through
                    // to the second address.
                    strHtml = wc.DownloadString(urlLatestVersion);
                    strParts = strHtml.Split2("S-Gen# Ver: ");
                    strParts = strParts[1].Split2("<");
                    theLatestVer = strParts[0].Trim();
                    return;
                }
            }
            catch
            {
                // A failure at the second address is swallowed, and the placeholder text stays.
                try
                {
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        strHtml = wc.DownloadString(urlLatestVersion2);
                        strParts = strHtml.Split2("S-Gen# Ver: ");
                        strParts = strParts[1].Split2("<");
                        theLatestVer = strParts[0].Trim();
                        return;
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Lets the user choose a license file, shows its details, and then reloads everything that
        /// depends on the company: logos, the support mapping table, the material and RB tables,
        /// and the C2 versions. It also saves the path to the config.
        /// </summary>
        private void cmdNewLicense_Click(object sender, RoutedEventArgs e)
        {
            String msg = "";
            // If the dialog is cancelled, strDir keeps the configured license path, so that file
            // is read and applied again. It is skipped only when that path is empty.
            String strDir = Config_SGen.LICENSE_PATH;
            string licenseVer = "";
            string strLicensedTo = "";
            string strExpDate = "";
            string license_ID = "";

            //open file
            string licPath = Config_SGen.LICENSE_PATH;
            string LICfolder = "";
            // The dialog starts in the current license file's folder only when that file exists.
            // Otherwise ReturnDefaultFolderifNotExists picks the start folder.
            if (File.Exists(licPath))
            {
                LICfolder = Path.GetDirectoryName(licPath);
            }

            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                Title = "Select S-Gen License File!",
                Multiselect = false,
                InitialDirectory = LICfolder.ReturnDefaultFolderifNotExists(),
                Filter = "S-Gen License File (*.lic)|*.lic",
                FilterIndex = 1
            };

            if (openFileDialog1.ShowDialog() == true)
            {
                strDir = openFileDialog1.FileName;
            }

            if (strDir != "")
            {
                License_SGen.ReadLicenseFile(SGen.ThisVer, strDir, ref licenseVer, ref strLicensedTo, ref strExpDate, ref license_ID, ref msg);

                // A message from ReadLicenseFile is shown, but the steps below still run and the
                // path is still saved.
                if (msg != "")
                {
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                string strHTML = "";
                GetSGenVerionFromWeb(ref strHTML);
                ShowLicenseInform(strDir, licenseVer, strHTML, strLicensedTo, strExpDate, license_ID, License_SGen.Licensed_Items, License_SGen.LicenseStatus, ref msg);

                imgGARNEMEX.Visibility = Visibility.Hidden;
                imgSK.Visibility = Visibility.Hidden;
                imgSELTATOR.Visibility = Visibility.Hidden;
                imgCYDENIX.Visibility = Visibility.Hidden;
                imgSTD.Visibility = Visibility.Hidden;
                imgVELRIVEX.Visibility = Visibility.Hidden;

                switch (RalleTro.Tools.MyLicense.Company)
                {
                    case Companies.SK:
                        imgSK.Visibility = Visibility.Visible;
                        break;
                    case Companies.GARNEMEX:
                        imgGARNEMEX.Visibility = Visibility.Visible;
                        break;
                    case Companies.SELTATOR:
                        imgSELTATOR.Visibility = Visibility.Visible;
                        break;
                    case Companies.CYDENIX:
                        imgCYDENIX.Visibility = Visibility.Visible;
                        break;
                    case Companies.STD:
                        imgSTD.Visibility = Visibility.Visible;
                        break;
                    case Companies.VELRIVEX:
                        imgVELRIVEX.Visibility = Visibility.Visible;
                        break;

                }

                // The company-specific reloads come after the license read, because they take
                // MyLicense.Company as it stands after that read.
                ResetIDFDefaultAsPerCompany(strDir);
                sGen_3D.Support_Mapping_Table_Company_Retrieve();
                Config_SGen.LICENSE_PATH = strDir;
                S_Gen.Config_SGen.ConfigSave("LICENSE_PATH", strDir);
                LIB_MATL_TBL.Read(LIB_MATL_TBL.DB_MATL_TBLs, MyLicense.Company);
                LIB_RB_TBL.Read(LIB_RB_TBL.DB_RB_TBLs, MyLicense.Company);
                AdjustC2Versions(MyLicense.Company);

            }
        }

        private void cmdLatestVersion_Click(object sender, RoutedEventArgs e)
        {
            MyFunctions.OpenWebForLatestVersionSGen(MyLicense.Company);
        }

        /// <summary>
        /// Builds the license panel document as a series of paragraphs: own version, latest
        /// version, a ruler, the licensee with its items, the expiry line, the license ID and the
        /// file path. An empty license ID replaces all of this with "No Valid License" and a
        /// warning box.
        /// </summary>
        public void ShowLicenseInform(string licFile, string licenseVer, string latestVer, string licensedTo, string expDate, string license_ID, List<int> licensed_Items, LicenseStatuses licenseStatus, ref string msg)
        {
            string strEx = "";
            bool isSameVer = false;

            if (license_ID != "")
            {
                // TimeSpan.Days drops the fraction. For example, an expiry of tomorrow at midnight
                // seen at 15:00 gives 0.375 days, so 0, and the text reads "Expires today". An
                // expiry date of earlier today also gives 0.
                strEx = (Convert.ToDateTime(expDate) - DateTime.Now).Days.ToString();

                string s1 = SGen.ThisVer.Replace("64-bit", "").Replace("32-bit", "");
                double thisVerNo = s1.Replace("V", "").ToDouble();
                double latestVerNo = 0;
                // When the latest version is not numeric, isSameVer stays false and the
                // latest-version line is shown in orange.
                if (latestVer.Replace("V", "").IsNumeric() == true)
                {
                    latestVerNo = latestVer.Replace("V", "").ToDouble();
                    if (thisVerNo >= latestVerNo)
                    {
                        isSameVer = true;
                    }
                }

                FlowDocument doc = new FlowDocument();
                //1. this version
                Paragraph p = new Paragraph(new Run("This Version: " + s1));
                doc.Blocks.Add(p);

                //2. latest version
                p = new Paragraph(new Run("The Latest Version: " + latestVer));
                doc.Blocks.Add(p);

                // The colour is set on the latest-version paragraph, which is blue when this
                // version is equal or newer and orange otherwise.
                if (isSameVer == false) p.Foreground = Brushes.Orange;
                else p.Foreground = Brushes.Blue;

                //3. Ruler
                p = new Paragraph(new Run("---------------------------------------------------------------------------------------"));
                doc.Blocks.Add(p);

                //3. Licensed to
                string licensed_Items_Txt = " (";
                // Item numbers 1 to 4 map to product names and are appended in that order. An
                // empty list gives " ()".
                if (licensed_Items.Contains(1)) licensed_Items_Txt += "S-Gen#";
                if (licensed_Items.Contains(2)) licensed_Items_Txt += ", C2 ISO";
                if (licensed_Items.Contains(3)) licensed_Items_Txt += ", Smart ISO";
                if (licensed_Items.Contains(4)) licensed_Items_Txt += ", C2 Output";
                licensed_Items_Txt += ")";

                p = new Paragraph(new Run("Licensed to: " + licensedTo + licensed_Items_Txt));
                doc.Blocks.Add(p);

                //4. Expiration Date
                if (strEx.ToInt32() > 0)
                {
                    // The fixed expiry string marks a license with no limit, so no day count is
                    // shown for it.
                    if (expDate == "9999-12-31")
                    {
                        p = new Paragraph(new Run("Expiration Date: " + expDate + ", No Limit"));
                        doc.Blocks.Add(p);
                    }
                    else
                    {
                        // The license status is consulted only when days remain and the license is
                        // not unlimited. A status other than Valid then gets the red "expired
                        // before" text.
                        if (licenseStatus == LicenseStatuses.Valid)
                        {
                            p = new Paragraph(new Run("Expiration Date: " + expDate + ", Expires in " + strEx + " days."));
                            doc.Blocks.Add(p);
                            p.Foreground = Brushes.Blue;
                        }
                        else
                        {
                            p = new Paragraph(new Run("This license file was expired before. Not vaild any more."));
                            doc.Blocks.Add(p);
                            p.Foreground = Brushes.Red;
                        }                        
                    }

                }

                else if (strEx.ToInt32() == 0)
                {
                    p = new Paragraph(new Run("Expiration Date: " + expDate + ", Expires today"));
                    doc.Blocks.Add(p);
                    p.Foreground = Brushes.Orange;
                }
                else
                {
                    p = new Paragraph(new Run("Expiration Date: " + expDate + ", Already Expired as of " + expDate + "."));
                    doc.Blocks.Add(p);
                    p.Foreground = Brushes.Red;
                }

                //5. P.K.
                p = new Paragraph(new Run("License ID: " + license_ID));
                doc.Blocks.Add(p);

                //6. Lic File
                p = new Paragraph(new Run("License File: [" + licFile + "]"));
                doc.Blocks.Add(p);

                //7. Display the license information
                fdLicense.Document = doc;
            }
            else
            {
                FlowDocument doc = new FlowDocument();
                Paragraph p = new Paragraph(new Run("No Valid License"));
                doc.Blocks.Add(p);
                fdLicense.Document = doc;
                MessageBox.Show("License File is NOT Valid", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        /// <summary>
        /// For a Custom company license, changes line-ID option "1" to "2" in the config. Other
        /// values and other companies are left unchanged.
        /// </summary>
        public void ResetIDFDefaultAsPerCompany(string lICENSE_PATH)
        {
            if (MyLicense.Company == Companies.Custom)
            {
                if (Config_SGen.OPT_IDF_LINEID == "1")
                {
                    Config_SGen.OPT_IDF_LINEID = "2";
                }
            }
        }

        /// <summary>
        /// Replaces the plot window with a new one on every call. Any existing window is closed
        /// first, then a new one is built, given this window's lists, shown on a screen and set to
        /// the view-up direction.
        /// </summary>
        public void ResetfrmSGenPlot()
        {
            if (frmSGenPlot != null)
            {
                // IsClosable is set before Close is called on the existing window.
                frmSGenPlot.IsClosable = true;
                frmSGenPlot.Close();
                frmSGenPlot = null;
            }

            if (frmSGenPlot == null)
            {
                frmSGenPlot = new FrmSGenPlot(sGen_3D, sGen_CII, this);

                // The cast reads the auto-zoom check box state at the moment the window is
                // created.
                frmSGenPlot.IsAutoZoom = (bool)chkAutoZoom.IsChecked;
                frmSGenPlot.LstSEGM = lstSEGM;
                frmSGenPlot.LstGRP = lstGRP;
                frmSGenPlot.LstLINE = lstLINE;
                frmSGenPlot.LstFILE = lstFILE;
                frmSGenPlot.LstEL = lstEL;
                // The equipment list shows the model the plot is opened on.
                lstEquipment.ItemsSource = sGen_3D.Equipments;

                // With more than one screen the window opens at the top-left of the second
                // screen's working area. With one screen it opens on the first.
                if (Screen.AllScreens.Length > 1)
                {
                    Screen secondScreen = Screen.AllScreens[1];
                    Drawing.Rectangle workingArea = secondScreen.WorkingArea;
                    frmSGenPlot.Top = workingArea.Top;
                    frmSGenPlot.Left = workingArea.Left;
                    frmSGenPlot.Show();
                }
                else
                {
                    Screen secondScreen = Screen.AllScreens[0];
                    Drawing.Rectangle workingArea = secondScreen.WorkingArea;
                    frmSGenPlot.Top = workingArea.Top;
                    frmSGenPlot.Left = workingArea.Left;
                    frmSGenPlot.Show();
                }

                // Runs after Show, so the window's viewport exists when the up direction is set
                // from EL_PRITERO.IsZUp.
                PlotTools.SetIsoViewUp(frmSGenPlot.MainViewPort, EL_PRITERO.IsZUp);
            }
        }

        /// <summary>
        /// Where the build puts a program of the suite: its project's bin folder of the
        /// configuration S-Gen runs from (003_SGen\bin\Debug gives 002_SReport\bin\Debug).
        /// </summary>
        private static string BuiltProgramPath(string projectFolder, string exeName)
        {
            string binFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Path.GetFileName(binFolder) gives the configuration name. For example,
            // "...\003_SGen\bin\Release" goes up three levels and gives
            // "...\002_SReport\bin\Release\S_Report.exe".
            return Path.GetFullPath(Path.Combine(binFolder, "..", "..", "..", projectFolder, "bin", Path.GetFileName(binFolder), exeName));
        }

        /// <summary>
        /// Starts S-Report and passes the current license file in quotes when that file exists. If
        /// no executable is found, it offers the download page instead.
        /// </summary>
        private void MnuLaunchSReport_Click(object sender, RoutedEventArgs e)
        {
            string LaucnchedFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Running from a Debug folder switches to the fixed install folder, so the replacement
            // below has an "\S-Gen#" segment to work on.
            if (LaucnchedFolder.EndsWith("\\Debug"))
            {
                LaucnchedFolder = "C:\\Program Files\\Example Vendor Inc\\S-Gen#";
            }

            // When the folder has no "\S-Gen#" segment, Replace leaves a folder path, and
            // File.Exists is false for it unless the built path below takes over.
            LaucnchedFolder = LaucnchedFolder.Replace("\\S-Gen#", "\\S-Report#\\S-Report.exe");
            // A build keeps S-Report in its own project's bin folder, beside S-Gen's project.
            string builtPath = BuiltProgramPath("002_SReport", "S_Report.exe");
            // A built copy in the S-Report project's bin folder wins over the installed path.
            if (File.Exists(builtPath)) LaucnchedFolder = builtPath;

            if (File.Exists(LaucnchedFolder))
            {
                if (File.Exists(Config_SGen.LICENSE_PATH))
                {
                    // The quotes keep a license path that contains spaces as a single argument.
                    Process.Start(LaucnchedFolder, "\"" + Config_SGen.LICENSE_PATH + "\"");
                }
                else
                {
                    Process.Start(LaucnchedFolder);
                }
            }
            else
            {
                string msg = "It seems that S-Report# is not installed in this computer.";
                msg += "\r\nDo you want to go to the website to download it?";
                MessageBoxResult messageBoxResult = MessageBox.Show(msg, "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
                if (messageBoxResult == System.Windows.MessageBoxResult.OK)
                {
                    MyFunctions.OpenWebForLatestVersionSReport();
                }
            }
        }

        /// <summary>
        /// Follows the same lookup as the S-Report launcher for sPDFViewer, checking the install
        /// path first and then the project's built copy, but starts it without arguments.
        /// </summary>
        private void MnuLaunchsPDFViewer_Click(object sender, RoutedEventArgs e)
        {
            string LaucnchedFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            if (LaucnchedFolder.EndsWith("\\Debug"))
            {
                LaucnchedFolder = "C:\\Program Files\\Example Vendor Inc\\S-Gen#";
            }

            LaucnchedFolder = LaucnchedFolder.Replace("\\S-Gen#", "\\sPDFViewer\\sPDFViewer.exe");
            string builtPath = BuiltProgramPath("004_SPDFViewer", "SPDFViewer.exe");
            if (File.Exists(builtPath)) LaucnchedFolder = builtPath;

            if (File.Exists(LaucnchedFolder))
            {
                Process.Start(LaucnchedFolder);
            }
            else
            {
                string msg = "It seems that sPDFViewer is not installed in this computer.";
                msg += "\r\nDo you want to go to the website to download it?";
                MessageBoxResult messageBoxResult = MessageBox.Show(msg, "Confirmation", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);
                if (messageBoxResult == System.Windows.MessageBoxResult.OK)
                {                    
                    MyFunctions.OpenWebForLatestVersionsPDFViewer();
                }
            }

        }
    }
}

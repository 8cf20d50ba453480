/*
 * Shows the current license in a flow-document panel, picks a company logo, checks a web history
 * page for the latest release, and lets the user load another .lic file. On load,
 * ShowLicenseInformOnForm reads the configured license through the shared license object and
 * fetches the latest version string with GetSReportVerionFromWeb. It then hands both to
 * ShowLicenseInform, which builds the displayed text. cmdNewLicense_Click follows the same read,
 * fetch and render path for a chosen file and writes that path back into the configuration.
 * Closing the window only hides it, so the same instance can be shown again.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Net;
using System.ComponentModel;

using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// FrmLicense_SReport.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmLicense_SReport : Window
    {
        /// <summary>
        /// Reads license files and afterwards exposes Licensed_Items and LicenseStatus, which
        /// ShowLicenseInform displays.
        /// </summary>
        private MyLicense License_SReport;
        private Config_SReport config_SReport;
        private SReport sReport;

        /// <summary>
        /// The license reader and configuration are supplied by the caller, so a license path
        /// stored here is written into the caller's configuration object.
        /// </summary>
        public FrmLicense_SReport(MyLicense _license_SReport, Config_SReport _config_SReport, SReport _sReport)
        {
            InitializeComponent();

            License_SReport = _license_SReport;
            config_SReport = _config_SReport;
            sReport = _sReport;
        }

        /// <summary>
        /// Renders the configured license when its file exists. If the message from the read comes
        /// back empty, it also shows the matching logo and offers a download when the web version
        /// is newer.
        /// </summary>
        public void ShowLicenseInformOnForm()
        {
            string new_Version = "";
            string company = "";
            string licensed_To = "";
            string expire_Date = "";
            string licenseVer = "";
            string latestVer = "";
            double thisVer = 0;
            double latestVerForCompare = 0;
            string theLatestVersion = "";

            // Runs before the file check, so the web lookup happens even when no license file is
            // found.
            GetSReportVerionFromWeb(ref theLatestVersion);

            string licenseFile = config_SReport.LICENSE_PATH;

            // An empty path is tested first so File.Exists is not asked about an empty string.
            if (licenseFile != "" && File.Exists(licenseFile) == true)
            {
                License_SReport.ReadLicenseFile(SReport.ThisVer, licenseFile,
                  ref licenseVer, ref company, ref licensed_To, ref expire_Date, ref new_Version);

                ShowLicenseInform(licenseFile, licenseVer, theLatestVersion,
                  company, licensed_To, expire_Date, License_SReport.Licensed_Items, License_SReport.LicenseStatus, ref new_Version);

                // new_Version receives the message from ReadLicenseFile; ShowLicenseInform never
                // assigns it. The logo and update prompt are shown only when no message was
                // returned.
                if (new_Version == "")
                {
                    config_SReport.LICENSE_PATH = licenseFile;

                    // Every logo is hidden first so that at most one stays visible. A company name
                    // that matches no case leaves all of them hidden.
                    imgGARNEMEX.Visibility = Visibility.Hidden;
                    imgSK.Visibility = Visibility.Hidden;
                    imgSELTATOR.Visibility = Visibility.Hidden;
                    imgCYDENIX.Visibility = Visibility.Hidden;
                    imgSTD.Visibility = Visibility.Hidden;
                    imgVELRIVEX.Visibility = Visibility.Hidden;

                    switch (company)
                    {
                        case "SK E&C Co. Ltd.": imgSK.Visibility = Visibility.Visible; break;
                        case "GARNEMEX": imgGARNEMEX.Visibility = Visibility.Visible; break;
                        case "SELTATOR": imgSELTATOR.Visibility = Visibility.Visible; break;
                        case "HI-TECH ENG": imgCYDENIX.Visibility = Visibility.Visible; break;
                        case "TalroTo": imgSTD.Visibility = Visibility.Visible; break;
                        case "VELRIVEX dalraLio E&C": imgVELRIVEX.Visibility = Visibility.Visible; break;
                    }

                    // Strips the bitness suffix and the "V" prefix before parsing, for example
                    // "V2.5 64-bit" leaves 2.5 plus a trailing space.
                    string thisVerTemp = SReport.ThisVer.Replace("64-bit", "").Replace("32-bit", "").Replace("V", "");
                    thisVer = thisVerTemp.ToDouble();
                    if (theLatestVersion.Replace("V", "").IsNumeric() == true)
                    {
                        latestVerForCompare = theLatestVersion.Replace("V", "").ToDouble();
                        // A this-version of 0 means the local string did not parse, and then no
                        // prompt appears. For example, latest "V2.6" against 2.5 triggers the
                        // question.
                        if (latestVerForCompare > thisVer && thisVer != 0)
                        {
                            MessageBoxResult aa = MessageBox.Show("Do you want to download the latest version, " + theLatestVersion + "?",
                                "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                            if (aa == MessageBoxResult.OK) MyFunctions.OpenWebForLatestVersionSReport();
                        }
                    }
                }
            }
            else
            {
                // With no license file, the panel shows only a placeholder and all logos are
                // hidden. No warning box appears on this path.
                FlowDocument aFlowDocument = new FlowDocument();
                Paragraph wPara = new Paragraph(new Run("No Valid License"));
                aFlowDocument.Blocks.Add(wPara);
                fdLicense.Document = aFlowDocument;

                imgSK.Visibility = Visibility.Hidden;
                imgGARNEMEX.Visibility = Visibility.Hidden;
                imgSELTATOR.Visibility = Visibility.Hidden;
                imgCYDENIX.Visibility = Visibility.Hidden;
                imgSTD.Visibility = Visibility.Hidden;
                imgVELRIVEX.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Puts the text after the "S-Report# Ver: " marker, up to the next "&lt;", into
        /// theLatestVer. It tries the primary page first, then a mirror. If both attempts fail, the
        /// failure text set below is left in place.
        /// </summary>
        public void GetSReportVerionFromWeb(ref string theLatestVer)
        {
            // Preset so that callers get a readable, non-numeric value on failure. Version
            // comparisons then skip it because IsNumeric is false.
            theLatestVer = "Not Found (Failed in Accessing Server)";

            string site1 = @"https://www.product-site.example/history.html";

            try
            {
                using (WebClient client = new WebClient())
                {
                    var downloadHtml = client.DownloadString(site1);
                    // Element 1 is the text after the first marker. If the marker is missing,
                    // indexing it fails, and that failure also leads to the mirror.
                    var versionParts = downloadHtml.Split2("S-Report# Ver: ");
                    string[] versionTail = versionParts[1].Split2("<");

                    theLatestVer = versionTail[0].Trim();
                }
            }
            catch
            {
                // Any exception from the primary attempt, whether from the network or from
                // parsing, falls through to the identical mirror attempt.
                string site2 = @"https://mirror.product-site.example/history.html";

                try
                {
                    using (WebClient client = new WebClient())
                    {
                        var downloadHtml = client.DownloadString(site2);
                        var versionParts = downloadHtml.Split2("S-Report# Ver: ");
                        string[] versionTail = versionParts[1].Split2("<");

                        theLatestVer = versionTail[0].Trim();
                    }
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the user choose a .lic file, validates and displays it, picks the logo, and saves
        /// the path. If the dialog is cancelled, the currently configured path is re-read instead.
        /// </summary>
        private void cmdNewLicense_Click(object sender, RoutedEventArgs e)
        {
            string licenseFile = config_SReport.LICENSE_PATH;
            string initDir = "";

            // The dialog opens in the current license's folder when that file exists, otherwise in
            // the user's Personal folder.
            if (File.Exists(licenseFile) == true)
            {
                initDir = Path.GetDirectoryName(licenseFile);
            }

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Select DaldeVan License File!";

            dlg.Multiselect = false;
            if (initDir != "") dlg.InitialDirectory = initDir;
            else dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            dlg.Filter = "DaldeVan License File (*.lic)|*.lic";
            dlg.FilterIndex = 1;

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                licenseFile = dlg.FileNames[0];
            }

            // Only an empty configured path combined with a cancelled dialog skips the rest.
            if (licenseFile != "")
            {
                string licenseVer = "";
                string company = "";
                string licensed_To = "";
                string expire_Date = "";
                string msg = "";
                string informMsg = "";
                // Any message from the reader is shown as a warning, but processing continues and
                // the path is still saved.
                License_SReport.ReadLicenseFile(SReport.ThisVer, licenseFile, ref licenseVer, ref company, ref licensed_To, ref expire_Date, ref msg);
                if (msg != "")
                {
                    MessageBox.Show(msg, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                string theLatestVersion = "";
                GetSReportVerionFromWeb(ref theLatestVersion);

                ShowLicenseInform(licenseFile, licenseVer, theLatestVersion,
                    company, licensed_To, expire_Date, License_SReport.Licensed_Items, License_SReport.LicenseStatus, ref informMsg);

                imgGARNEMEX.Visibility = Visibility.Hidden;
                imgSK.Visibility = Visibility.Hidden;
                imgSELTATOR.Visibility = Visibility.Hidden;
                imgCYDENIX.Visibility = Visibility.Hidden;
                imgSTD.Visibility = Visibility.Hidden;
                imgVELRIVEX.Visibility = Visibility.Hidden;

                // Unlike the form-load path, the logo here comes from the static MyLicense.Company
                // enum value rather than from the company string.
                switch (MyLicense.Company)
                {
                    case Companies.SK: imgSK.Visibility = Visibility.Visible; break;
                    case Companies.GARNEMEX: imgGARNEMEX.Visibility = Visibility.Visible; break;
                    case Companies.SELTATOR: imgSELTATOR.Visibility = Visibility.Visible; break;
                    case Companies.CYDENIX: imgCYDENIX.Visibility = Visibility.Visible; break;
                    case Companies.STD: imgSTD.Visibility = Visibility.Visible; break;
                    case Companies.VELRIVEX: imgVELRIVEX.Visibility = Visibility.Visible; break;
                }

                config_SReport.LICENSE_PATH = licenseFile;
            }
        }
        private void cmdLatestVersion_Click(object sender, RoutedEventArgs e)
        {
            MyFunctions.OpenWebForLatestVersionSReport();
        }
        /// <summary>
        /// Builds the license text into fdLicense. An empty license_ID means the panel shows "No
        /// Valid License" and a warning box appears. When license_ID is not empty, expDate must
        /// parse with Convert.ToDateTime.
        /// </summary>
        public void ShowLicenseInform(string licFile, string licenseVer, string latestVer,
            string licensedTo, string expDate, string license_ID, List<int> licensed_Items, LicenseStatuses licenseStatus, ref string msg)
        {
            string expirationInform = "";
            bool newVer = false;

            if (license_ID != "")
            {
                // TimeSpan.Days truncates toward zero. An expiry 10 hours ahead, or 10 hours past,
                // gives 0 and is reported as "Expires today".
                expirationInform = (Convert.ToDateTime(expDate) - DateTime.Now).Days.ToString();

                string sReportVer = SReport.ThisVer.Replace("64-bit", "").Replace("32-bit", "");
                double thisVer = sReportVer.Replace("V", "").ToDouble();

                // newVer is true when this version is the same as or newer than the latest one,
                // which colours the latest-version line blue. A non-numeric latest value, such as
                // the server-failure text, leaves it orange.
                if (latestVer.Replace("V", "").IsNumeric() == true)
                {
                    double latestVerForCompare = latestVer.Replace("V", "").ToDouble();
                    if (thisVer >= latestVerForCompare)
                    {
                        newVer = true;
                    }
                }

                FlowDocument myFlowDoc = new FlowDocument();
                Paragraph wPara = new Paragraph(new Run("This Version: " + sReportVer));
                myFlowDoc.Blocks.Add(wPara);
                wPara = new Paragraph(new Run("The Latest Version: " + latestVer));
                myFlowDoc.Blocks.Add(wPara);
                if (newVer == false) wPara.Foreground = Brushes.Orange;
                else wPara.Foreground = Brushes.Blue;

                // Items are appended in the fixed order 1 to 4. For [1,3] this gives " (DaldeVan#,
                // Smart ISO)"; without item 1 the list starts with ", ".
                string strItems = " (";
                if (licensed_Items.Contains(1) == true) strItems = strItems + "DaldeVan#";
                if (licensed_Items.Contains(2) == true) strItems = strItems + ", C2 ISO";
                if (licensed_Items.Contains(3) == true) strItems = strItems + ", Smart ISO";
                if (licensed_Items.Contains(4) == true) strItems = strItems + ", C2 Output";
                strItems = strItems + ")";

                wPara = new Paragraph(new Run("---------------------------------------------------------------------------------------"));
                myFlowDoc.Blocks.Add(wPara);
                wPara = new Paragraph(new Run("Licensed to: " + licensedTo + strItems));
                myFlowDoc.Blocks.Add(wPara);

                // Positive days split three ways. The exact string "9999-12-31" is shown as no
                // limit. Otherwise a Valid status shows the remaining days in blue, and any other
                // status shows an expiry notice in red.
                if (expirationInform.ToInt32() > 0)
                {
                    if (expDate == "9999-12-31")
                    {
                        wPara = new Paragraph(new Run("Expiration Date: " + expDate + ", No Limit"));
                        myFlowDoc.Blocks.Add(wPara);

                    }
                    else
                    {
                        if (licenseStatus == LicenseStatuses.Valid)
                        {
                            wPara = new Paragraph(new Run("Expiration Date: " + expDate + ", Expires in " + expirationInform + " days."));
                            myFlowDoc.Blocks.Add(wPara);
                            wPara.Foreground = Brushes.Blue;
                        }
                        else
                        {
                            wPara = new Paragraph(new Run("This license file was expired before. Not vaild any more."));
                            myFlowDoc.Blocks.Add(wPara);
                            wPara.Foreground = Brushes.Red;
                        }
                    }
                }
                else if (expirationInform.ToInt32() == 0)
                {
                    wPara = new Paragraph(new Run("Expiration Date: " + expDate + ", Expires today"));
                    myFlowDoc.Blocks.Add(wPara);
                    wPara.Foreground = Brushes.Orange;

                }
                else
                {
                    // Negative day counts, meaning the date is already passed by a full day or
                    // more, are shown in red.
                    wPara = new Paragraph(new Run("Expiration Date: " + expDate + ", Already Expired as of " + expDate + "."));
                    myFlowDoc.Blocks.Add(wPara);
                    wPara.Foreground = Brushes.Red;

                }

                wPara = new Paragraph(new Run("License ID: " + license_ID));
                myFlowDoc.Blocks.Add(wPara);

                wPara = new Paragraph(new Run("License File: [" + licFile + "]"));
                myFlowDoc.Blocks.Add(wPara);

                fdLicense.Document = myFlowDoc;
            }
            else
            {
                FlowDocument aFlowDocument = new FlowDocument();
                Paragraph wPara = new Paragraph(new Run("No Valid License"));
                aFlowDocument.Blocks.Add(wPara);
                fdLicense.Document = aFlowDocument;

                MessageBox.Show("License File is NOT Valid", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps this instance alive, so CmdClose_Click's
        /// Close() also only hides the window.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        private void CmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on each Loaded event, repeating the file read and web lookup.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowLicenseInformOnForm();
        }
    }
}

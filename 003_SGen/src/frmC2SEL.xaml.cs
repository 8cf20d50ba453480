/*
 * Lets the user pick an installed CAESAR II iecho.exe and run it on an output file to produce a C2
 * file. FindC2Versions gathers candidate executables from two registry values, a fixed folder, the
 * path stored in sGen.config_SGen.IECHO_PATH and the direct subfolders of every collected parent
 * folder, then shows one label per candidate in lstC2. iecho_Paths_Vers holds (path, label) pairs
 * in the same order as lstC2's items, and cmdYes_Click relies on that order to map the selected
 * index back to a path. When nothing was found, the rendered window opens the browse dialog, and a
 * picked file is appended to the same list. Running and browsing both write the chosen path back
 * to the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for frmC2SEL.xaml
    /// </summary>
    public partial class FrmC2SEL : Window
    {
        /// <summary>
        /// Set only by FindC2Versions, when the stored configuration path is among the candidates;
        /// otherwise it stays empty.
        /// </summary>
        public string Iecho_Path
        {
            get { return iecho_Path; }
        }

        /// <summary>
        /// Reading this property also enables or disables cmdYes to match whether any candidate
        /// exists, so it changes the UI as a side effect.
        /// </summary>
        public bool C2Installed
        {
            get
            {
                if (iecho_Paths_Vers.Count() > 0)
                {
                    cmdYes.IsEnabled = true;
                    return true;
                }
                else
                {
                    cmdYes.IsEnabled = false;
                    return false;
                }
            }
        }

        private SGen sGen;
        /// <summary>
        /// Each pair is (full path to iecho.exe, label), where the label is the name of the folder
        /// holding the executable; the order must stay in step with lstC2's items.
        /// </summary>
        private List<(string, string)> iecho_Paths_Vers = new List<(string, string)>();
        private string tXFN = "";
        string iecho_Path = "";

        public FrmC2SEL(SGen sgen, string outFN)
        {
            tXFN = outFN;
            sGen = sgen;
            InitializeComponent();

        }

        private void cmdYes_Click(object sender, RoutedEventArgs e)
        {
            // The list position maps straight to a path because lstC2's items are projected from
            // this list in the same order.
            var path = iecho_Paths_Vers[lstC2.SelectedIndex].Item1;

            // Wraps the name in quotes unless Right(1) already yields a quote, so a path
            // containing spaces reaches iecho.exe as one argument.
            if (tXFN.Right(1) != "\"") tXFN = "\"" + tXFN + "\"";
            // The process is started without waiting for it, so the message below cannot know
            // whether the conversion succeeded.
            System.Diagnostics.Process.Start(path, tXFN);
            sGen.config_SGen.IECHO_PATH = path;
            var tmpStr = "If there was no error message from CAESARII, C2 file has been created as\r";
            // Left drops the last four characters, e.g. "D:\m.CII" with its quotes becomes "D:\m.
            // and then "D:\m.C2.
            tmpStr += tXFN.Left(tXFN.Length - 4) + "C2";
            MessageBox.Show(tmpStr, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Close();
        }

        private void cmdNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void FindC2Versions()
        {
            string _keyPath = "";
            string tmpPath = "";
            string tmpStr = "";
            int i = 0, j = 0, k = 0, kk = 0;
            string[] tmpArr;
            List<string> parentFoldersPath = new List<string>();
            string tmpGet = "";

            i = 0;
            j = 0;

            //In many cases CAESARII INSTALL path does not appear in Registry.
            //The exception occurs even when you go deeski to Registry level.
            //Therefore, regitried needs extra caution movements.

            //1st priority in checking folder : HKEY_CURRENT_USER\HOOPS
            _keyPath = @"HOOPS";

            Microsoft.Win32.RegistryKey key;
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_keyPath);
            if (key != null)
            {
                var valueObj = key.GetValue("INSTALLATION_DIRECTORY");
                if (valueObj != null)
                {
                    tmpPath = valueObj.ToString();
                    //CASEARII v15:"C:\Program Files\Hexagon\CAESAR II\15.1\HBV2\Win64\" 
                    //CASEARII v16:"C:\Program Files\Hexagon\CAESAR II\17.0\HBV2\Win64\" 
                    //Therefore, it is not "r.1" but "r.2".

                    if (System.IO.File.Exists(tmpPath + "iecho.exe"))
                    {
                        // For a directory value ending in a backslash, e.g. C:\A\B\bin\, Split
                        // gives C:, A, B, bin and an empty last piece, so index Length-2 is bin
                        // (the label) and joining pieces 0 to Length-3 gives C:\A\B, the folder
                        // whose subfolders are scanned later.
                        tmpArr = tmpPath.Split('\\');
                        // At least three pieces are required so both the label index and the
                        // parent join stay in range.
                        if (!(tmpArr.Length - 1 < 2))
                        {
                            iecho_Paths_Vers.Add((tmpPath + "iecho.exe", tmpArr[tmpArr.Length - 2]));
                            tmpStr = tmpArr[0];
                            for (k = 1; k <= tmpArr.Length - 3; k++)
                            {
                                tmpStr += @"\" + tmpArr[k];
                            }
                            parentFoldersPath.Add(tmpStr);
                            
                            
                            
                        }
                    }
                }
            }


            //2nd priority in checking folder : COADE CAESAR II Settings key

            _keyPath = @"SOFTWARE\COADE, Inc.\CAESAR II\Settings";
            // This path is opened under LocalMachine.
            key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(_keyPath);
            if (key != null)
            {
                var valueObj = key.GetValue("InstallDirPath");
                if (valueObj != null)
                {
                    tmpPath = valueObj.ToString();
                    //CASEARII v9:"C:\Program Files (x86)\COADE\CAESARII 2012\bin\" 
                    //CASEARII v16:"C:\Program Files (x86)\COADE\CAESARII 16\Bin\" 

                    if (System.IO.File.Exists(tmpPath + "iecho.exe"))
                    {
                        tmpArr = tmpPath.Split('\\');
                        if (!(tmpArr.Length - 1 < 2))
                        {
                            iecho_Paths_Vers.Add((tmpPath + "iecho.exe", tmpArr[tmpArr.Length - 2]));
                            tmpStr = tmpArr[0];
                            for (k = 1; k <= tmpArr.Length - 3; k++)
                            {
                                tmpStr += @"\" + tmpArr[k];
                            }
                            // A parent already found through the first registry value is not added
                            // twice.
                            if (parentFoldersPath.FirstOrDefault(r => r == tmpStr) == null)
                            {
                                parentFoldersPath.Add(tmpStr);
                            }
                        }
                    }
                }
            }

            //3rd priority in checking folder : "C:\Program Files (x86)\Intergraph CAS"            
            parentFoldersPath.Add(@"C:\Program Files (x86)\Intergraph CAS");

            //4th: Manually selected from DB
            tmpPath = sGen.config_SGen.IECHO_PATH;

            // tmpGet keeps the stored path only when that file exists; it drives the preselection
            // at the end.
            if (File.Exists(tmpPath))
            {
                tmpGet = tmpPath;
                bool okStatus = false;

                if (iecho_Paths_Vers.Any(r => r.Item1 == tmpPath))
                {
                    okStatus = true;
                }                
                else
                {
                    // Here the value is a file path, e.g. C:\A\B\iecho.exe, so the label is B and
                    // the parent is C:\A.
                    tmpArr = tmpPath.Split('\\');
                    iecho_Paths_Vers.Add((tmpPath, tmpArr[tmpArr.Length-2]));
                    tmpStr = tmpArr[0];
                    for (k = 1; k <= tmpArr.Length - 3; k++)
                    {
                        tmpStr += @"\" + tmpArr[k];
                    }
                    if (parentFoldersPath.FirstOrDefault(r => r == tmpStr) != null)
                    {
                        okStatus = true;
                    }
                    if (!okStatus) parentFoldersPath.Add(tmpStr);
                }
            }

            //5th: Others
            k = 0;
            // Only the direct subfolders of each existing parent are searched, and paths already
            // listed are compared without regard to letter case, so an entry found earlier is not
            // repeated.
            for (j = 0; j < parentFoldersPath.Count(); j++)
            {
                if (System.IO.Directory.Exists(parentFoldersPath[j]) == true)
                {
                    var subfolderPaths = System.IO.Directory.GetDirectories(parentFoldersPath[j], "*", System.IO.SearchOption.TopDirectoryOnly);
                    foreach (string tmp in subfolderPaths)
                    {
                        tmpStr = System.IO.Path.Combine(tmp, "iecho.exe");
                        if (File.Exists(tmpStr))
                        {
                                if (iecho_Paths_Vers.Any(r => r.Item1.ToUpper() == tmpStr.ToUpper())==false)
                                {
                                    tmpArr = tmpStr.Split('\\');
                                    iecho_Paths_Vers.Add((tmpStr, tmpArr[tmpArr.Length - 2]));
                                }
                        }
                    }
                }
            }

            if (iecho_Paths_Vers.Count() > 0)
            {
                //DortaNo case where CAESAR15.1 has a bug in v15.1 in .CII to .C2 conversion.
                if (MyLicense.Company != Companies.DortaNo)
                {
                    // Unless the licensed company is DortaNo, entries whose label contains V.15 in
                    // any letter case are dropped, which can empty the list and skip the display
                    // below.
                    iecho_Paths_Vers = iecho_Paths_Vers.Where(r => r.Item2.ToUpper().Contains("V.15") == false).ToList();
                }
            }

            if (iecho_Paths_Vers.Count() > 0)
            {
                //Sorting by their versions
                iecho_Paths_Vers = iecho_Paths_Vers.OrderBy(x => x.Item2).ToList();

                //**********************************************************************
                //Selecte which one will popup at the first time
                i = 0;
                // When the stored path matches an entry, that index is selected; otherwise index 0
                // is, and Iecho_Path stays empty.
                for (j = 0; j < iecho_Paths_Vers.Count(); j++)
                {
                    if (tmpGet == iecho_Paths_Vers[j].Item1)
                    {
                        iecho_Path = tmpGet;
                        i = j;
                    }
                }

                // Only labels are shown; the paths stay in iecho_Paths_Vers at the matching
                // indices.
                lstC2.ItemsSource = iecho_Paths_Vers.Select(r => r.Item2);
                lstC2.SelectedIndex = i;
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Also called from Window_ContentRendered with a null event argument, which this method
        /// never reads.
        /// </summary>
        public void cmdFind_Click(object sender, RoutedEventArgs e)
        {
            int i = 0;
            bool sameExist = false;
            string tmpPath = "";
            string[] tmpArr;

            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "CAESARII iecho (*.exe)|*.exe";
            openFileDialog.Title = "Select the iecho.exe file at CAESARII Folder!";
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.FileName = "iecho.exe";

            if (openFileDialog.ShowDialog() == true)
            {
                tmpPath = openFileDialog.FileName;

                //DortaNo case where CAESAR15.1 has a bug in v15.1 in .CII to .C2 conversion.
                if (tmpPath.ToUpper().Contains("V.15"))
                {
                    if (MyLicense.Company != Companies.DortaNo)
                    {
                        MessageBox.Show("CAESAR II v15/v15.1: Do not use the .CII to .C2 conversion due to a known issue identified by Octave.", "Wanring", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                tmpArr = tmpPath.Split('\\');
                // Only a file named iecho.exe, in any letter case, is accepted; other picks are
                // ignored without a message.
                if (String.Equals(tmpArr[tmpArr.Length - 1], "iecho.exe", StringComparison.OrdinalIgnoreCase))
                {
                    sameExist = false;
                    for (i = 0; i < iecho_Paths_Vers.Count(); i++)
                    {
                        if (String.Equals(tmpPath,iecho_Paths_Vers[i].Item1 , StringComparison.OrdinalIgnoreCase))
                        {
                            sameExist = true;
                            break;
                        }
                    }
                    if (sameExist == false)
                    {
                        // Added to the list, and lstC2 is given a fresh projection of it so the
                        // new entry appears and is selected.
                        iecho_Paths_Vers.Add((tmpPath, tmpArr[tmpArr.Length - 2]));
                        lstC2.ItemsSource = iecho_Paths_Vers.Select(r => r.Item2).ToList();
                        // The new entry was appended without re-sorting, so it sits at the last
                        // index.
                        lstC2.SelectedIndex = iecho_Paths_Vers.Count - 1;
                        cmdYes.IsEnabled = true;
                        lstC2.Items.Refresh();
                        // The pick is stored as the configured path at once, before cmdYes is
                        // pressed.
                        sGen.config_SGen.IECHO_PATH = tmpPath;
                    }
                    else
                    {
                        MessageBox.Show("The file already exists", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
        }

        
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Reading C2Installed also sets cmdYes' enabled state before the browse dialog may
            // open.
            if (C2Installed==false)
            {
                cmdFind_Click(sender, null);
            }
        }
    }
}

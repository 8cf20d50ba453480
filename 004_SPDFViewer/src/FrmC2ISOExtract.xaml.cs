/*
 * A window for picking level-4 SPDF entries and writing each one's C2ISOSource text to a .DXF file
 * in a chosen folder. The list shows only items whose LEVEL converts to 4, sorted by Name_sPDF2.
 * While the folder checkbox is ticked, the output folder is the folder of the first SPDF in the
 * full list, and the browse button is disabled. The extract button is enabled only while at least
 * one item is selected.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmC2ISOExtract.xaml
    /// </summary>
    public partial class FrmC2ISOExtract : Window {
        public List<SPDF> sPDFs;

        public FrmC2ISOExtract(List<SPDF> _sPDFs) {
            InitializeComponent();

            sPDFs = _sPDFs;

            // ItemsSource holds a deferred query over sPDFs, not a copy of the list.
            lstsPDF.ItemsSource = sPDFs.Where(r => r.LEVEL.ToInt32() == 4).OrderBy(r => r.Name_sPDF2);

            chkFolder_C2ISOs.IsChecked = true;
            // The click handler is called directly so the checkbox state applies at startup. The
            // handler never reads its arguments, so null is accepted.
            ChkFolder_C2ISOs_Click(null, null);
        }

        private void ChkFolder_C2ISOs_Click(object sender, RoutedEventArgs e) {
            cmdFolder_C2ISOs.IsEnabled = !chkFolder_C2ISOs.IsChecked.Value;
            if (chkFolder_C2ISOs.IsChecked.Value) {
                // sPDFs[0] is the first item of the unfiltered list, which need not be a level-4
                // entry.
                lblFolder_C2ISO.Text = Path.GetDirectoryName(sPDFs[0].Path_sPDF);
            }
        }

        private void CmdFolder_C2ISOs_Click(object sender, RoutedEventArgs e) {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.Title = "Select a Working Folder";
            dialog.IsFolderPicker = true;
            dialog.InitialDirectory = lblFolder_C2ISO.Text.ReturnDefaultFolderifNotExists();
            dialog.AddToMostRecentlyUsedList = false;
            dialog.AllowNonFileSystemItems = false;
            dialog.DefaultDirectory = dialog.InitialDirectory;
            dialog.EnsureFileExists = true;
            dialog.EnsurePathExists = true;
            dialog.EnsureReadOnly = false;
            dialog.EnsureValidNames = true;
            dialog.Multiselect = false;
            dialog.ShowPlacesList = true;

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok) {
                // With IsFolderPicker set, FileName holds the chosen folder path.
                lblFolder_C2ISO.Text = dialog.FileName;
            }
        }

        private void CmdExtractC2ISOs_Click(object sender, RoutedEventArgs e) {
            List<string> isos = new List<string>();
            foreach (SPDF selectedItem in lstsPDF.SelectedItems) {
                // Each file is named Name_sPDF2 + ".DXF". WriteAllLines replaces any existing file
                // with that name.
                var newFile = Path.Combine(lblFolder_C2ISO.Text.ToString(), selectedItem.Name_sPDF2 + ".DXF");
                // Escaped parentheses are turned back into plain ones before the text is split on
                // CRLF. A lone LF does not split a line.
                var txts = selectedItem.C2ISOSource.Replace("\\(", "(").Replace("\\)", ")").Split(new string[] { "\r\n" }, StringSplitOptions.None);
                File.WriteAllLines(newFile, txts, System.Text.Encoding.GetEncoding("iso-8859-1"));
                isos.Add(newFile);
            }
            // The prompt appears only if at least one file was written. Choosing Yes opens each
            // file through Process.Start.
            if (isos.Count > 0) {
                MessageBoxResult r = MessageBox.Show("Do you want to open the extracted C2 ISOs?", "User Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes) {
                    foreach (string iso in isos) {
                        System.Diagnostics.Process.Start(iso);
                    }
                }
            }
        }

        private void CmdClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void LstsPDF_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            if (lstsPDF.SelectedItems.Count == 0) {
                cmdExtractC2ISOs.IsEnabled = false;
            } else {
                cmdExtractC2ISOs.IsEnabled = true;
            }
        }
    }
}

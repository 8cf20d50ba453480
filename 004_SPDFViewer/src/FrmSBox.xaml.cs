using Microsoft.Win32;
using System.Data.SqlTypes;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
	/// <summary>
	/// Interaction logic for FrmSBox.xaml
	/// </summary>
	public partial class FrmSBox : Window
	{
		/// <summary>
		/// FrmSBox (constructor)
		/// 
		/// Inputs:
		///	none
		///
		/// Discard:
		///		none
		///
		/// Comments:
		///		none
		/// </summary>
		public FrmSBox()
		{
			// Builds the menus and grid from the XAML and hooks up the handlers named there.
			InitializeComponent();
		}

        /// <summary>
        /// Opens when FILE in the menu bar at the top is clicked by the user.
        /// See the MainWindow_SubmenuOpened comments for more details.
        /// </summary>
        private void mnuFile_SubmenuOpened(object sender, RoutedEventArgs e)
        {

		}

        /// <summary>
        /// Opens after the User selects an S-Box PDF from the FILE menu.
        /// </summary>
        private void mnuOpenSBoxPDF_Click(object sender, RoutedEventArgs e)
        {
            //Open an S-Box PDF
            OpenFileDialog dlgOpenPDFFile;
            // Both Open S-Box PDF and Add New S-Box are wired to this handler in the XAML, so
            // changes here affect both menu items.
            dlgOpenPDFFile = new OpenFileDialog();
            // Filter text is "label|pattern", so only files ending in .pdf are listed.
            dlgOpenPDFFile.Filter = "S-Box PDFs (*.pdf)|*.pdf";
            // One file only, so FileName holds a single path.
            dlgOpenPDFFile.Multiselect = false;

            //Open in the sample folder for ease of use
            string sPath = @"C:\Users\user\Documents\Samples\SBoxPDF Sample.pdf";
            // GetDirectoryName drops the file name, so the dialog starts in the folder that holds
            // the sample PDF rather than pointing at the file itself.
            dlgOpenPDFFile.InitialDirectory = Path.GetDirectoryName(sPath);

        }

        #region "======== S-BOX ========"

		/// <summary>
		/// Opens when S-Box in the menu bar at the top is clicked by the user.
		/// </summary>
		private void mnuSBox_SubmenuOpened(object sender, RoutedEventArgs e)
		{

		}

			
		/// <summary>
		/// Runs when Update S-Box is selected from the S-Box menu.
		/// </summary>
		private void mnuUpdateSBox_Click(object sender, RoutedEventArgs e)
		{
			
		}
        #endregion

    }
}

/*
 * A choice dialog: the constructor preselects the markup option when full edit is not requested,
 * and OK stores the full-edit option's state for callers to read through IsFullEdit.
 */
using RalleTro;
using RalleTro.Tools;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Windows;

namespace S_Report
{
    public partial class FrmsPDFEditMode : Window
    {
        /// <summary>
        /// Changes only on OK, so closing the window another way reports true even if constructed
        /// with false.
        /// </summary>
        bool isFullEdit = true;
        public bool IsFullEdit 
        {
            get 
            { 
                return isFullEdit; 
            } 
        }

        public FrmsPDFEditMode(bool _isFullEdit)
        {
            InitializeComponent();

            if (!_isFullEdit)
            {
                optMarkUpnCAD.IsChecked = true;
            }
        }

        private void CmdOk_Click(object sender, RoutedEventArgs e)
        {
            isFullEdit = optFullEdit.IsChecked.Value;

            this.Close();
        }
    }
}

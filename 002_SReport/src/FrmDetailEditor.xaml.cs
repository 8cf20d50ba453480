/*
 * Dialog that edits one DETAIL_3D object in place. The constructor loads the node combo from the
 * caller's list and the name combo from four fixed names, and fills the fields from the object
 * when editing. OK requires a node, then writes the node, name and upper-cased description back
 * into that same object and sets IsOK. Cancel, or closing the window any other way, leaves IsOK
 * false and the object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmDetailEditor.xaml
    /// </summary>
    public partial class frmDetailEditor : Window
    {
        public DETAIL_3D Detail_3D { get; set; }

        public bool IsForNew { get; set; } = false;

        public bool IsOK { get; set; } = false;

        /// <summary>
        /// For a new detail, the node and description start empty, but the name and image are still
        /// taken from the passed object.
        /// </summary>
        public frmDetailEditor(bool _isforNew, DETAIL_3D _detail_3D, List<int> nODEs)
        {
            InitializeComponent();
            this.IsForNew = _isforNew;
            this.Detail_3D = _detail_3D;

            // Items must be empty before ItemsSource is set, or WPF throws
            // InvalidOperationException.
            cmbDetailNode.Items.Clear();
            cmbDetailNode.ItemsSource = nODEs;

            cmbDetailName.Items.Clear();
            cmbDetailName.ItemsSource = new string[4] { "DETAIL A", "DETAIL B", "DETAIL C", "DETAIL D" };

            if (IsForNew)
            {
                this.Title = "Add a new Detail";
            }
            else
            {
                this.Title = "Edit " + Detail_3D.Name_Detail;
                // Selection matches by value against the int list, so a NODE missing from nODEs
                // leaves no node selected.
                this.cmbDetailNode.SelectedItem = Detail_3D.NODE;
                this.txtDetailDesc.Text = Detail_3D.Desc_Detail;
            }
            // A name outside the four fixed entries leaves the name combo blank.
            this.cmbDetailName.SelectedItem = Detail_3D.Name_Detail;
            this.imgDetail.Source = Detail_3D.ImgSource;
            this.IsOK = false;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.cmbDetailNode.SelectedItem == null)
            {
                MessageBox.Show("Select a node number referring to the detail.",
                                "Warning",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Warning);
            }
            else
            {
                // The cast holds because every item comes from the List<int> passed to the
                // constructor.
                Detail_3D.NODE = (int)cmbDetailNode.SelectedItem;
                Detail_3D.Name_Detail = this.cmbDetailName.Text;
                Detail_3D.Desc_Detail = this.txtDetailDesc.Text.ToUpper();
                IsOK = true;
                this.Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // IsOK already starts false in the constructor, so closing the window by other means
            // also reports cancel.
            IsOK = false;
            this.Close();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }
    }
}

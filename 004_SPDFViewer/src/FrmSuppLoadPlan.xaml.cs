/*
 * A WPF window whose constructor builds its controls from the paired XAML markup, which also
 * connects the viewer and menu events to the handler methods below.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SPDFViewer
{
    /// <summary>
    /// Form to view and handle SLoadf Loads
    /// </summary>
    public partial class FrmSuppLoadPlan : Window
    {
        public FrmSuppLoadPlan()
        {
            // Loads the XAML, creates the named controls and attaches their event handlers, so any
            // code using those controls must come after this call.
            InitializeComponent();
        }

        // file handling 
        private void SyncfusionViewer_DocumentLoaded(object sender, System.EventArgs args)
        {
        }


        private void SyncfusionViewer_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }


        private void SyncfusionViewer_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void MenuItem_SubmenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void mnuOpenSLoadPlan_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}

/*
 * Modal text prompt: the caller passes the title, message and initial text, calls ShowDialog, then
 * reads InputValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace SPDFViewer
{
    /// <summary>
    /// frmInput.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmInput : Window
    {
        /// <summary>
        /// Set only by OK; Cancel or closing the window leaves it unchanged, which is null for a
        /// new window.
        /// </summary>
        public string InputValue { get; set; }

        public FrmInput(string msgTitle,string inputmsg, string inputValue)
        {
            this.InitializeComponent();

            this.Title = msgTitle;
            lblInput.Text = inputmsg;
            txtInput.Text = inputValue;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.InputValue = txtInput.Text;
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }


    }
}

/*
 * A selection dialog that lets the user pick a name from a supplied list, or type a new one when
 * that is allowed. The constructor stores the list, flags, title, message and starting text, and
 * Window_Loaded copies them into the combo box and message box. As the text changes, OK is enabled
 * only for a case-insensitive match with a list entry, unless new names are allowed. OK can ask
 * for confirmation, then sets UserInput and IsOK and closes the window. Cancel clears IsOK, so the
 * caller reads IsOK and UserInput after the window has closed.
 */
using RalleTro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSystemSelection.xaml
    /// </summary>
    public partial class FrmSystemSelection : Window
    {
        List<string> StressFiles = new List<string>();
        public string UserInput { get; set; } = "";
        public bool IsNewAllowed { get; set; } = false;
        /// <summary>
        /// This stays false unless OK finishes, so closing the window with its close box also reads
        /// as a cancel.
        /// </summary>
        public bool IsOK { get; set; } = false;
        /// <summary>
        /// An empty string here means OK closes the dialog without asking.
        /// </summary>
        string confirmMessage { get; set; } = "";

        private string UserMessage { get; set; } = "";

        public FrmSystemSelection(List<string> stressFiles, bool isNewAllowed,string title,string userMessage, string userInput, string confirmMessage)
        {
            InitializeComponent();
            this.StressFiles = stressFiles;
            this.IsNewAllowed = isNewAllowed;
            this.Title = title;
            this.UserMessage = userMessage;
            this.UserInput = userInput;
            this.confirmMessage = confirmMessage;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cmbStressFiles.Items.Clear();
            foreach (string s in StressFiles)
            { cmbStressFiles.Items.Add(s); }
            // This is set after the items are filled, so a starting value that matches an entry
            // shows as that entry's text.
            cmbStressFiles.Text = UserInput;
            txtMessage.Text = UserMessage;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // An empty confirmMessage skips the prompt. Choosing Cancel in the prompt leaves this
            // window open with IsOK unchanged.
            // Without new names, an existing entry is returned as the list writes it; any other
            // name is returned upper-cased.
            string chosen = (IsNewAllowed ? null : StressFiles.FirstOrDefault(r => r.ToUpper() == cmbStressFiles.Text.ToUpper())) ?? cmbStressFiles.Text.ToUpper();
            if (confirmMessage != "")
            {
                // The prompt shows the text as typed, which can differ in case from the value
                // stored in UserInput.
                string message = confirmMessage + "\r\n" + cmbStressFiles.Text;
                MessageBoxResult result = MessageBox.Show(message, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    UserInput = chosen;
                    IsOK = true;
                    this.Close();
                }
            }
            else
            {
                UserInput = chosen;
                IsOK = true;
                this.Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            IsOK = false;
            this.Close();
        }

        private void cmbStressFiles_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When new names are allowed, OK stays enabled even for empty text.
            if (IsNewAllowed == false)
            {
                // Both the list entry and the typed text are upper-cased, so matching ignores case.
                if (StressFiles.Where(r => r.ToUpper() == cmbStressFiles.Text.ToUpper()).Count() > 0)
                    cmdOK.IsEnabled = true;
                else
                    cmdOK.IsEnabled = false;
            }
            else
                cmdOK.IsEnabled = true;
        }
    }
}

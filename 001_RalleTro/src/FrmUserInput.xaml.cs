/*
 * A prompt window that shows a title, a message and a prefilled text box. On OK it stores the
 * upper-cased text in UserInput, sets IsOK and closes, so callers read both after the window has
 * closed. When a confirmation message is supplied, OK first asks the user to confirm.
 */
using System;
using System.Windows;

namespace RalleTro
{
    public partial class FrmUserInput : Window
    {
        public string UserInput { get; set; } = "";
        public bool IsOK { get; set; } = false;
        /// <summary>
        /// An empty string skips the confirmation step in cmdOK_Click.
        /// </summary>
        string confirmMessage { get; set; } = "";

        public FrmUserInput(string title, string userMessage, string userInput, string _confirmMessage)
        {
            InitializeComponent();

            // Window Title
            Title = title;

            // User Message
            txtUserMessage.Text = userMessage;

            // User Input
            txtUserInput.Text = userInput;

            confirmMessage = _confirmMessage;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // Confirm Message
            if (confirmMessage != "")
            {
                // The box shows the confirmation text followed by the entered text on a new line,
                // so the user confirms the exact value.
                string message = confirmMessage + "\r\n" + txtUserInput.Text;
                var result = MessageBox.Show(message, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == MessageBoxResult.OK)
                {
                    // Reached only when OK is chosen in the box; choosing Cancel there leaves IsOK
                    // false and keeps this window open for editing.
                    UserInput = txtUserInput.Text.ToUpper();
                    IsOK = true;
                    Close();
                }
            }
            else
            {
                UserInput = txtUserInput.Text.ToUpper();
                IsOK = true;
                Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            IsOK = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus
            txtUserInput.Focus();
        }
    }
}

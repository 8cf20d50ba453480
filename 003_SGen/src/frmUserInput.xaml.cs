/*
 * Collects one line of text from the user. The constructor fills in the title, the prompt and the
 * starting text. OK shows a confirmation box with the confirm message and the typed text, and only
 * an OK there stores the upper-cased text in UserInput and sets IsOK. Cancel closes with IsOK
 * false and UserInput unchanged.
 */
using System.Windows;
using System.Windows.Controls;

using System;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace S_Gen
{
    public partial class FrmUserInput : Window
    {
        public string UserInput { get; set; } = "";

        public bool IsOK { get; set; } = false;

        private string confirmMessage { get; set; } = "";

        public FrmUserInput(string title, string userMessage, string userInput, string _confirmMessage)
        {
            InitializeComponent();
            this.Title = title;
            this.txtUserMessage.Text = userMessage;
            this.txtUserInput.Text = userInput;
            this.confirmMessage = _confirmMessage;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            string strMessage = confirmMessage + "\r\n" + txtUserInput.Text;
            MessageBoxResult messageBoxResult = MessageBox.Show(strMessage, "Confirmation", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            // Choosing Cancel in the confirmation box keeps this window open so the text can be
            // edited.
            if (messageBoxResult == MessageBoxResult.OK)
            {
                // ToUpper uses the current culture's casing rules.
                this.UserInput = this.txtUserInput.Text.ToUpper();
                this.IsOK = true;
                this.Close();
            }
           
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.IsOK = false;
            this.Close();
        }

       

    }
}

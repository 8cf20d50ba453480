/*
 * Shows a dialog where the user picks a temperature case from TCases as radio buttons. Each click
 * writes the choice into the static TCase, and the caller reads it. IsCanceled tells the caller
 * whether the choice was kept, because Cancel puts back the value held when the window rendered.
 * TCases must be set before the window renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using System.Windows.Controls;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmHotDeformedCase.xaml
    /// </summary>
    public partial class FrmHotDeformedCase : Window
    {
        public static string TCase { get; set; } = "Max";
        public List<string> TCases;
        public bool IsCanceled = false;
        /// <summary>
        /// This copy is taken at construction but replaced when the content renders, and that later
        /// value is the one Cancel restores.
        /// </summary>
        private string tCaseOnOpen = TCase;
        public FrmHotDeformedCase()
        {
            InitializeComponent();
        }

        private void cmdApply_Click(object sender, RoutedEventArgs e)
        {
            IsCanceled = false;
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            IsCanceled = true;
            TCase = tCaseOnOpen;
            this.Close();
        }
        private void optTCase_Click(object sender, RoutedEventArgs e)
        {
            // The static case is updated on every click; Cancel restores the case held when the
            // window was shown.
            TCase = (sender as RadioButton).Content.ToString();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            tCaseOnOpen = TCase;
            wPanelTCase.Children.Clear();
            foreach (string s in TCases)
            {
                RadioButton rb = new RadioButton();
                rb.Content = s;
                // A button is checked only when its text equals TCase exactly, case included.
                if (TCase == rb.Content.ToString()) rb.IsChecked = true;
                if (rb.Content.ToString() == "TC")
                {
                    rb.ToolTip = "Deformed shape for cold temperature (Sustain cases)";
                }
                else if (rb.Content.ToString().ToUpper() == "MAX")
                {
                    rb.ToolTip = "Most deformed shape for all the cases";
                }
                else
                {
                    // PadRight(1) changes only an empty name, turning it into a single space.
                    rb.ToolTip = "Deformed shape for temperature-" + rb.Content.ToString().PadRight(1);
                }
                rb.Margin = new Thickness(0, 0, 10, 0);

                rb.Click += optTCase_Click;
                wPanelTCase.Children.Add(rb);
            }

            // An empty TCase falls back to the last listed case. This runs after the buttons are
            // built, so none of them shows as checked, and an empty TCases list makes Last throw.
            if (TCase == "") TCase = TCases.Last().ToString();
        }
    }
}

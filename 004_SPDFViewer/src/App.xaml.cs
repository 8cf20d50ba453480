/*
 * Handles unhandled UI-thread exceptions and installs a PDFsharp font resolver. The constructor
 * sets the global resolver to DualFontResolver. Its ResolveTypeface maps a family name to a face
 * key, and GetFont turns that key into bytes read from the Windows fonts folder. The exception
 * handler warns the user, then either shuts down or lets the app keep running.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.IO;
using PdfSharp.Fonts;

namespace sPDFViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application

    {
        private void Application_DispatcherUnhandledException(object sender,
System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // With a debugger attached, Handled stays false, so the exception propagates and
            // breaks in the debugger.
            if (Debugger.IsAttached) return;

            // This is a case-sensitive substring test, so "Insufficient memory" shuts down but
            // "Out of Memory" takes the other branch.
            if (e.Exception.Message.Contains("memory"))
            {
                MessageBox.Show("Sorry, an unhandled exception just occurred: \r\nStudy is in progress to address this error.\r\nPlease re-launch the software.",
                                  "Exception",
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Warning);
                // Handled is left false here because Shutdown ends the application.
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                MessageBox.Show("An unhandled exception just occurred: " + e.Exception.Message,
                                "Exception",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                // Marking the exception handled keeps the dispatcher running, so the app continues
                // after the message.
                e.Handled = true;
            }
        }


        public App()
        {
            // The resolver is set in the constructor so it is in place before any later PDFsharp
            // font resolution.
            GlobalFontSettings.FontResolver = new DualFontResolver();
        }

        /// <summary>
        /// Application resolver supporting Arial Narrow and Verdana.
        /// </summary>
        public class DualFontResolver : IFontResolver
        {
            public string DefaultFontName => "Arial Narrow";

            /// <summary>
            /// Only the four keys produced by ResolveTypeface are accepted; any other key throws
            /// FileNotFoundException, and so does a missing font file via ReadAllBytes.
            /// </summary>
            public byte[] GetFont(string faceName)
            {
                switch (faceName)
                {
                    case "ArialNarrow#Regular":
                        return File.ReadAllBytes(@"C:\Windows\Fonts\ARIALN.TTF");
                    case "ArialNarrow#Bold":
                        return File.ReadAllBytes(@"C:\Windows\Fonts\ARIALNB.TTF");
                    case "Verdana#Regular":
                        return File.ReadAllBytes(@"C:\Windows\Fonts\VERDANA.TTF");
                    case "Verdana#Bold":
                        return File.ReadAllBytes(@"C:\Windows\Fonts\VERDANAB.TTF");
                    default:
                        throw new FileNotFoundException("Font not found.: " + faceName);
                }
            }

            /// <summary>
            /// The name match ignores case, and italic is ignored, so bold italic Verdana gives
            /// "Verdana#Bold". Any other family, such as "Times New Roman", falls back to regular
            /// Arial Narrow even when bold is requested.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                if (familyName.Equals("Arial Narrow", StringComparison.OrdinalIgnoreCase))
                {
                    return new FontResolverInfo(isBold ? "ArialNarrow#Bold" : "ArialNarrow#Regular");
                }
                if (familyName.Equals("Verdana", StringComparison.OrdinalIgnoreCase))
                {
                    return new FontResolverInfo(isBold ? "Verdana#Bold" : "Verdana#Regular");
                }

                return new FontResolverInfo("ArialNarrow#Regular");
            }
        }

    }
}

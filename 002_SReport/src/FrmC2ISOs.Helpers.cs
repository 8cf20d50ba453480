/*
 * Helper methods for the C2 ISO window. Message boxes can be raised from any thread: they are
 * marshalled to the UI dispatcher and attached to whichever window is visible to own them. Other
 * helpers re-activate the window, show the upgraded PCF list and select ISO records that have line
 * numbers. A small progress model holds a count of completed ISOs.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    /// <summary>
    /// FrmC2ISOs.xaml에 대한 상호 작용 논리
    /// </summary>
    ///
    public partial class FrmC2ISOs : Window
    {
        #region Private Fields

        #endregion Private Fields

        #region Private Methods
        private MessageBoxResult ShowMessage(string msg, string caption,
    MessageBoxButton button = MessageBoxButton.OK,
    MessageBoxImage icon = MessageBoxImage.Information)
        {
            // Off the UI thread, the same call is re-run synchronously through the dispatcher, so
            // the MessageBox is created on the thread that owns the window and its result still
            // reaches the caller.
            if (!Dispatcher.CheckAccess())
                return Dispatcher.Invoke(() => ShowMessage(msg, caption, button, icon));

            var owner = GetMessageOwner();
            return owner != null
                ? MessageBox.Show(owner, msg, caption, button, icon)
                : MessageBox.Show(msg, caption, button, icon);
        }

        /// <summary>
        /// Owner preference runs in this order: this window if loaded and visible, then its visible
        /// Owner, then a visible main window other than this one. Null makes ShowMessage show an
        /// unowned box.
        /// </summary>
        private Window GetMessageOwner()
        {
            if (IsLoaded && IsVisible) return this;
            if (Owner != null && Owner.IsVisible) return Owner;

            var mw = Application.Current?.MainWindow;
            if (mw != null && !ReferenceEquals(mw, this) && mw.IsVisible) return mw;
            return null;
        }
        private bool RunCopyVirtualC2ToWorkingFolder()
        {
            return CopyVirtualC2ToWorkingFolder();
        }

        private void ShowUpgradedC2PCFs()
        {
            // Activation is queued at ApplicationIdle so it runs after pending layout and
            // rendering, while the Activate call below acts at once.
            this.Dispatcher.InvokeAsync(new System.Action(() =>
            {
                WindowUtilities.ActivateWindow(this);
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            this.Activate();

            lstC2PCFs.DisplayMemberPath = "File_Name";
            // The list shows entries sorted by File_Name, but the count text reads Count from the
            // unsorted C2PCFs collection.
            lstC2PCFs.ItemsSource = C2PCFs.OrderBy(r => r.File_Name);
            this.txtC2PCFs.Text = this.C2PCFs.Count.ToString() + " PCF File(s) Created by C2.";

            ShowMessage("PCF files have been upgraded by S-Report#. \r\n" +
                                "Select ISO style and create ISOs by CAESARII.",
                                "Now your turn");
        }

        private void ActivateThisWindow()
        {
            this.Dispatcher.InvokeAsync(new System.Action(() =>
            {
                WindowUtilities.ActivateWindow(this);
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            this.Activate();
        }

        private bool IsIsoNoOrFileKeyLine(string r)
        {
            // A line matches if it holds the "ISO NO#: " marker, or if InStr returns 1 for
            // File_Name_Key wrapped in underscores.
            return r.Contains("ISO NO#: ") || r.InStr("_" + this.File_Name_Key + "_") == 1;
        }

        private System.Collections.Generic.IEnumerable<(string ISO_NO, System.Collections.Generic.List<string> LINE_NOs, int LINE_NO_COUNT)> GetIsoLineNos(C2ISO r1)
        {
            // The query is deferred, so it reads C2ISOs when enumerated. Each entry with at least
            // one line number yields its ISO number, its list and that list's count.
            return from r in this.C2ISOs where r.LINE_NOs.Count() > 0 select (r.ISO_NO, r.LINE_NOs, r.LINE_NOs.Count());
        }
        #endregion Private Methods
    }
    public class ProgressReportModelforC2ISO
    {
        #region Public Properties

        /// <summary>
        /// Starts at zero until a caller sets it.
        /// </summary>
        public int CompletedC2ISO { get; set; } = 0;
        #endregion Public Properties
    }
}

/*
 * Binds the C2 PCF list, keeps the window activated, checks strings for an ISO number marker and
 * projects ISO records that have line numbers. Fill_UI_lstC2PCFs reads C2PCFs and ends with a
 * modal prompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmC2ISOs.xaml
    /// </summary>
    public partial class FrmC2ISOs : Window
    {
        /// <summary>
        /// Static, so every instance of this window shares one value, which starts empty.
        /// </summary>
        static string initialDir = "";

    
        void Fill_UI_lstC2PCFs()
        {
            // Activates now, and again once the dispatcher reaches ApplicationIdle priority.
            Dispatcher.InvokeAsync(() => { WindowUtilities.ActivateWindow(win: this); }, DispatcherPriority.ApplicationIdle);
            Activate();

            lstC2PCFs.DisplayMemberPath = "File_Name";
            // The query is deferred, so the sort by File_Name runs when the list enumerates it.
            lstC2PCFs.ItemsSource = (from r in C2PCFs
                                     orderby r.File_Name
                                     select r);
            txtC2PCFs.Text = C2PCFs.Count.ToString() + " PCF File(s) Created by C2.";

            MessageBox.Show("PCF files have been upgraded by S-Report#. \r\nSelect ISO style and create ISOs by CAESARII.",
                "Now your turn", MessageBoxButton.OK, MessageBoxImage.Asterisk);

        }

        void Enable_UI_Buttons()
        {
           

            Dispatcher.InvokeAsync(() => { WindowUtilities.ActivateWindow(win: this); }, DispatcherPriority.ApplicationIdle);
            Activate();
        }

        bool HasISONoAsync(string s)
        {

            // True if the literal marker appears, or if InStr returns 1 for the key wrapped in
            // underscores.
            return s.Contains("ISO NO#: ") || (s.InStr("_" + File_Name_Key + "_") == 1);
        }

      

        IEnumerable<object> Get_ISO_LINEs(C2ISO c2iso)
        {
            // Drops records with no line numbers, and stores each kept record's count in
            // LINE_NO_COUNT.
            return from r in C2ISOs
                   where r.LINE_NOs.Count() > 0
                   select new
                   {
                       ISO_NO = r.ISO_NO,
                       LINE_NOs = r.LINE_NOs, 
                       LINE_NO_COUNT = r.LINE_NOs.Count()
                   };
        }
    }
}

using System.Windows;

namespace S_Report
{
    /// <summary>
    /// Brings a window of the program to the front (the C2 ISO window once CAESAR II has taken the
    /// focus while writing its drawings).
    /// </summary>
    public static class WindowUtilities
    {
        public static void ActivateWindow(Window win)
        {
            if (win == null || !win.IsLoaded) return;
            if (win.WindowState == WindowState.Minimized) win.WindowState = WindowState.Normal;
            // Topmost on and off again raises the window above the other program's without keeping
            // it on top.
            win.Topmost = true;
            win.Topmost = false;
            win.Activate();
            win.Focus();
        }
    }
}

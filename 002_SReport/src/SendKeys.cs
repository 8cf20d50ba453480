/*
 * Simulates a key press by building a KeyDown event on the primary keyboard and pushing it through
 * the WPF input manager, which routes it to the focused element. Nothing is sent when there is no
 * keyboard device or no active presentation source.
 */
using System.Windows;
using RalleTro;


namespace S_Report
{
    public static class SendKeys
    {
        public static void Send(System.Windows.Input.Key key)
        {
            if (System.Windows.Input.Keyboard.PrimaryDevice != null) 
                if (System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource != null)
                {
                    // Only KeyDown is raised, with timestamp 0. RoutedEvent must be set so that
                    // ProcessInput can route the args.
                    System.Windows.Input.KeyEventArgs e =
                    new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice,
                        System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, key)
                        {
                            RoutedEvent = System.Windows.Input.Keyboard.KeyDownEvent
                        };
                    System.Windows.Input.InputManager.Current.ProcessInput(e);
                }
        }
    }

}

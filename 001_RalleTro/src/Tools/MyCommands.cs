/*
 * Defines the application's routed UI commands, each created with its own keyboard gesture, and an
 * XmlDocument type whose constructor prepares the folder of a target file. The commands are static
 * readonly fields, built once when MyCommands is first used and shared by every window. A window
 * makes one work by adding a CommandBinding for it; WPF then raises the command from any bound
 * menu item or button, or from the gesture itself. The first constructor argument is the display
 * text, where an underscore marks the menu access key, and the second is the command name. Most
 * gestures use Alt, support size uses Ctrl and transparency uses Shift; every size and
 * transparency step sits on the number pad's plus and minus keys (Key.Add, Key.Subtract).
 */
using System.IO;
using System.Xml;

namespace RalleTro.Tools
{
    /// <summary>
    /// Resource Dictionary magic
    /// </summary>
    public static class MyCommands
    {
        /// <summary>
        /// Each command carries its own Alt, Ctrl or Shift key gesture, so the shortcut works
        /// wherever the command is bound, with no separate key binding in XAML.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand
            Exit = new System.Windows.Input.RoutedUICommand("Exit", "Exit", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F4, System.Windows.Input.ModifierKeys.Alt) }),
            FindElement = new System.Windows.Input.RoutedUICommand("Find Element", "Find Element with Node", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.F, System.Windows.Input.ModifierKeys.Alt) }),
            ShowCoordinates = new System.Windows.Input.RoutedUICommand("Show Coordinates", "Show Coordinates", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.C, System.Windows.Input.ModifierKeys.Alt) }),
            ShowNodes = new System.Windows.Input.RoutedUICommand("Show _Nodes", "Show Nodes", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.N, System.Windows.Input.ModifierKeys.Alt) }),
            ShowSupportTags = new System.Windows.Input.RoutedUICommand("Show _Support Tags", "Show Support Tags", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Alt) }),
            ShowLoads = new System.Windows.Input.RoutedUICommand("Show _Loads", "Show Loads", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.L, System.Windows.Input.ModifierKeys.Alt) }),
            ShowDisplacements = new System.Windows.Input.RoutedUICommand("Show _Displacements", "Show Displacements", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.D, System.Windows.Input.ModifierKeys.Alt) }),
            ShowNozzleSPads = new System.Windows.Input.RoutedUICommand("Show _Special Annotations", "Show Special Annotations", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Alt) }),
            ShowColumns = new System.Windows.Input.RoutedUICommand("Show C_olumns", "Show Columns", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.O, System.Windows.Input.ModifierKeys.Alt) }),
            ShowDimsforChanges = new System.Windows.Input.RoutedUICommand("Show D_ims for Changes", "Show Dims for Changes", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.I, System.Windows.Input.ModifierKeys.Alt) }),
            ShowHotDeformed = new System.Windows.Input.RoutedUICommand("Show Deformed Piping", "Show Deformed Piping", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.H, System.Windows.Input.ModifierKeys.Alt) }),
            ShowReference = new System.Windows.Input.RoutedUICommand("Show Reference Model", "Show Reference Model", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.R, System.Windows.Input.ModifierKeys.Alt) }),
            IncreaseTextSize = new System.Windows.Input.RoutedUICommand("Increase Text Size", "Increase Text Size", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Add, System.Windows.Input.ModifierKeys.Alt) }),
            DecreaseTextSize = new System.Windows.Input.RoutedUICommand("Decrease Text Size", "Decrease Text Size", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Subtract, System.Windows.Input.ModifierKeys.Alt) }),
            IncreaseSuppSize = new System.Windows.Input.RoutedUICommand("Increase Support Size", "Increase Support Size", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Add, System.Windows.Input.ModifierKeys.Control) }),
            DecreaseSuppSize = new System.Windows.Input.RoutedUICommand("Decrease Support Size", "Decrease Support Size", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Subtract, System.Windows.Input.ModifierKeys.Control) }),
            IncreaseTransparency = new System.Windows.Input.RoutedUICommand("Increase Transparency", "Increase Transparency", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Add, System.Windows.Input.ModifierKeys.Shift) }),
            DecreaseTransparency = new System.Windows.Input.RoutedUICommand("Decrease Transparency", "Decrease Transparency", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Subtract, System.Windows.Input.ModifierKeys.Shift) }),
            DeleteaNewsPDF = new System.Windows.Input.RoutedUICommand("Delete selected sPDF", "Delete selected sPDF", typeof(MyCommands),
                new System.Windows.Input.InputGestureCollection() { new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Delete, System.Windows.Input.ModifierKeys.Alt) });
    }
    /// <summary>
    /// Derives from XmlDocument, so Load, Save and the whole DOM come from the base class. The only
    /// added step is the folder creation in the constructor, which runs after the base constructor
    /// has made an empty document. A caller can therefore construct it with a path whose folder
    /// does not exist yet and then Save to that path without a separate directory check.
    /// </summary>
    public class MyXML : XmlDocument
    {
        /// <summary>
        /// Only the folder of the given file is made sure to exist; nothing is loaded or saved
        /// here, so the caller still reads or writes the document itself.
        /// </summary>
        public MyXML(string filepath) {
            // The folder part of the path: a file path ending in \out\list.xml gives everything up
            // to \out. A relative path yields a relative folder, which is resolved against the
            // process's current directory.
            var path = Path.GetDirectoryName(filepath);
            // Path.GetDirectoryName gives null or empty for a bare file name or a root path, and
            // Directory.Exists returns false for those, so they are skipped before CreateDirectory.
            if (!string.IsNullOrEmpty(path) && !System.IO.Directory.Exists(path)) {
                // CreateDirectory also makes any missing parent folders, so a path several levels
                // deep needs one call. An invalid path or denied access throws, and the exception
                // leaves the constructor with no document returned.
                System.IO.Directory.CreateDirectory(path);
            }
        }
    }
}

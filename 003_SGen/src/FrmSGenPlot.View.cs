/*
 * Builds the plot window's whole interface in code: keyboard-bound routed commands, the named
 * controls the rest of the class works with, and the docked layout that holds them.
 * InitializeComponent creates and configures every control, then nests them into menus, grids and
 * a dock panel, and then attaches handlers. The named fields are the state those steps share, so
 * they must all be assigned before anything reads them. The View menu and the viewport's context
 * menu reuse the same three display commands, so either menu invokes the same action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using HelixToolkit.Wpf;

namespace S_Gen
{
    /// <summary>
    /// The plot window's view, built in code in the style of FrmSGen's (FrmSGen.Layout.cs):
    /// named elements, InitializeComponent, CreateElements, BuildLayout; ConnectLayoutEvents
    /// (FrmSGenPlot.EventWiring.cs) wires them.
    /// </summary>
    public partial class FrmSGenPlot : Window
    {
        #region "Commands"

        /// <summary>
        /// Each command carries its own Ctrl gesture, such as Ctrl+R here. A gesture only fires
        /// when a CommandBinding for that command is found along the routed path from the focused
        /// element.
        /// </summary>
        public static readonly RoutedCommand ShowReferenceCommand = new RoutedCommand("ShowReference", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.R, ModifierKeys.Control) });
        public static readonly RoutedCommand ShowCoordinatesCommand = new RoutedCommand("ShowCoordinates", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.D, ModifierKeys.Control) });
        public static readonly RoutedCommand ShowNodesCommand = new RoutedCommand("ShowNodes", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.N, ModifierKeys.Control) });
        public static readonly RoutedCommand ShowSupportTagsCommand = new RoutedCommand("ShowSupportTags", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.T, ModifierKeys.Control) });
        /// <summary>
        /// OemPlus and OemMinus are the main-keyboard plus and minus keys, so Ctrl with the numeric
        /// keypad's plus or minus does not raise these two commands.
        /// </summary>
        public static readonly RoutedCommand IncreaseTextSizeCommand = new RoutedCommand("IncreaseTextSize", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.OemPlus, ModifierKeys.Control) });
        public static readonly RoutedCommand DecreaseTextSizeCommand = new RoutedCommand("DecreaseTextSize", typeof(FrmSGenPlot),
            new InputGestureCollection { new KeyGesture(Key.OemMinus, ModifierKeys.Control) });

        #endregion

        #region "Named elements"

        internal FrmSGenPlot wndPlot;

        /// <summary>
        /// SortViewPort starts collapsed and shares a grid cell with MainViewPort, so it stays
        /// hidden until its Visibility is changed.
        /// </summary>
        internal HelixViewport3D MainViewPort, SortViewPort;

        internal Grid grdMainViewPort;

        internal ContextMenu cmforMainViewPort;

        /// <summary>
        /// The seven items from Reverse through BreakElement become children of SegmentManagement
        /// rather than direct context-menu entries. The View* items exist twice: once in the
        /// context menu and once in the View menu.
        /// </summary>
        internal MenuItem cmforMainViewPort_SetRotationCenter, cmforMainViewPort_CameraReset, cmforMainViewPort_ReCenter,
            cmforMainViewPort_SegmentManagement, cmforMainViewPort_Reverse, cmforMainViewPort_Split,
            cmforMainViewPort_Merge, cmforMainViewPort_ForcedConnection, cmforMainViewPort_Remove,
            cmforMainViewPort_CancelRemoval, cmforMainViewPort_BreakElement, cmforMainViewPort_ManageVentDrain,
            cmforMainViewPort_CoordinatesShift, cmforMainViewPort_BendsShift,
            cmforMainViewPort_ViewCoordinates, cmforMainViewPort_ViewNodes, cmforMainViewPort_ViewSupportTags,
            mnuViewOption, mnuViewOption_ViewCoordinates, mnuViewOption_ViewNodes, mnuViewOption_ViewSupportTags;

        /// <summary>
        /// Each RadioButton clears only the others with the same GroupName, so SelectionMode and
        /// SegmentDir each keep exactly one checked button of their own.
        /// </summary>
        internal RadioButton optGRP, optSEGM, optLINE, optFILE, optEL, optNone, optSelOnly, optAll;

        internal CheckBox chkViewCoord, chkViewNode, chkViewSupportTag, chkShowWorking, chkShowReference, chkAutoZoom;

        internal Slider sldText;

        internal ListView lstComparison;

        /// <summary>
        /// These are left at ColumnDefinition's default width of 1*, so the comparison area takes
        /// space until their Width is changed.
        /// </summary>
        internal ColumnDefinition colWidht2, colWidht3;

        internal TextBlock txtDistance;

        #endregion

        #region "Layout"

        /// <summary>
        /// Children are added in argument order. A UIElement can have only one parent, so nothing
        /// passed here may already sit in another panel.
        /// </summary>
        private static StackPanel Row(params UIElement[] children)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement child in children) panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// CreateElements must run first, because BuildLayout and ConnectLayoutEvents read the
        /// fields it assigns.
        /// </summary>
        private void InitializeComponent()
        {
            CreateElements();
            BuildLayout();
            ConnectLayoutEvents();
            // The break-element item has its own handler (FrmSGenPlot.SegmentManagement.cs), which ConnectLayoutEvents
            // does not wire.
            cmforMainViewPort_BreakElement.Click += cmforMainViewPort_BreakElement_Click;
        }

        /// <summary>
        /// Only creates controls and sets their properties without connecting any parent and child,
        /// so every named field is non-null before BuildLayout runs.
        /// </summary>
        private void CreateElements()
        {
            Title = "S-Gen Plot";
            Width = 1200; Height = 800;

            MainViewPort = new HelixViewport3D();
            SortViewPort = new HelixViewport3D { Visibility = Visibility.Collapsed };
            grdMainViewPort = new Grid();

            cmforMainViewPort = new ContextMenu();
            cmforMainViewPort_SetRotationCenter = new MenuItem { Header = "Set Rotation Center" };
            cmforMainViewPort_CameraReset = new MenuItem { Header = "Reset Camera" };
            cmforMainViewPort_ReCenter = new MenuItem { Header = "Re-center" };
            cmforMainViewPort_SegmentManagement = new MenuItem { Header = "Segment Management" };
            cmforMainViewPort_Reverse = new MenuItem { Header = "Reverse" };
            cmforMainViewPort_Split = new MenuItem { Header = "Split" };
            cmforMainViewPort_Merge = new MenuItem { Header = "Merge" };
            cmforMainViewPort_ForcedConnection = new MenuItem { Header = "Connect to Other" };
            cmforMainViewPort_Remove = new MenuItem { Header = "Remove" };
            cmforMainViewPort_CancelRemoval = new MenuItem { Header = "Cancel Removal" };
            cmforMainViewPort_BreakElement = new MenuItem { Header = "Break Element" };
            cmforMainViewPort_ManageVentDrain = new MenuItem { Header = "Manage Vent/Drain" };
            cmforMainViewPort_CoordinatesShift = new MenuItem { Header = "Shift Coordinates" };
            cmforMainViewPort_BendsShift = new MenuItem { Header = "Shift by Bends" };
            // IsCheckable lets each item toggle its own IsChecked on click. The context-menu copy
            // and the View-menu copy share a command, but this code does not link their check
            // marks.
            cmforMainViewPort_ViewCoordinates = new MenuItem { Header = "View Coordinates", IsCheckable = true, Command = ShowCoordinatesCommand };
            cmforMainViewPort_ViewNodes = new MenuItem { Header = "View Nodes", IsCheckable = true, Command = ShowNodesCommand };
            cmforMainViewPort_ViewSupportTags = new MenuItem { Header = "View Support Tags", IsCheckable = true, Command = ShowSupportTagsCommand };
            mnuViewOption = new MenuItem { Header = "_View" };
            mnuViewOption_ViewCoordinates = new MenuItem { Header = "View Coordinates", IsCheckable = true, Command = ShowCoordinatesCommand };
            mnuViewOption_ViewNodes = new MenuItem { Header = "View Nodes", IsCheckable = true, Command = ShowNodesCommand };
            mnuViewOption_ViewSupportTags = new MenuItem { Header = "View Support Tags", IsCheckable = true, Command = ShowSupportTagsCommand };

            // Selection mode and flow direction are two groups of radio buttons.
            optGRP = new RadioButton { Content = "Group", GroupName = "SelectionMode" };
            // The startup state is Segment selection and Selected Only flow; these IsChecked
            // values set those defaults.
            optSEGM = new RadioButton { Content = "Segment", GroupName = "SelectionMode", IsChecked = true };
            optLINE = new RadioButton { Content = "Line", GroupName = "SelectionMode" };
            optFILE = new RadioButton { Content = "File", GroupName = "SelectionMode" };
            optEL = new RadioButton { Content = "Element", GroupName = "SelectionMode" };
            optNone = new RadioButton { Content = "No Flow", GroupName = "SegmentDir" };
            optSelOnly = new RadioButton { Content = "Selected Only", GroupName = "SegmentDir", IsChecked = true };
            optAll = new RadioButton { Content = "All", GroupName = "SegmentDir" };

            chkViewCoord = new CheckBox { Content = "Coordinates" };
            chkViewNode = new CheckBox { Content = "Nodes" };
            chkViewSupportTag = new CheckBox { Content = "Support Tags" };
            chkShowWorking = new CheckBox { Content = "Working Model", IsChecked = true };
            chkShowReference = new CheckBox { Content = "Reference Model" };
            chkAutoZoom = new CheckBox { Content = "Auto Zoom" };

            // IsSnapToTickEnabled is not set, so dragging gives any value between 1 and 5, for
            // example 2.37, not only whole numbers.
            sldText = new Slider { Minimum = 1, Maximum = 5, Value = 1, Width = 120 };

            lstComparison = new ListView();
            var view = new GridView();
            // The columns bind by property name, so the rows must expose CNG_ID, CNG_NODE_SHOW,
            // CNG_NOTES_LAYOUT and CNG_NOTES_SUPPORT as public properties. A missing property
            // leaves its cell blank rather than throwing.
            view.Columns.Add(new GridViewColumn { Header = "ID", DisplayMemberBinding = new Binding("CNG_ID") });
            view.Columns.Add(new GridViewColumn { Header = "Node", DisplayMemberBinding = new Binding("CNG_NODE_SHOW") });
            view.Columns.Add(new GridViewColumn { Header = "Layout", DisplayMemberBinding = new Binding("CNG_NOTES_LAYOUT") });
            view.Columns.Add(new GridViewColumn { Header = "Support", DisplayMemberBinding = new Binding("CNG_NOTES_SUPPORT") });
            lstComparison.View = view;

            colWidht2 = new ColumnDefinition();
            colWidht3 = new ColumnDefinition();

            txtDistance = new TextBlock();
        }

        private void BuildLayout()
        {
            // The array order sets the order of the submenu entries.
            foreach (MenuItem item in new[] { cmforMainViewPort_Reverse, cmforMainViewPort_Split, cmforMainViewPort_Merge,
                cmforMainViewPort_ForcedConnection, cmforMainViewPort_Remove, cmforMainViewPort_CancelRemoval, cmforMainViewPort_BreakElement })
            {
                cmforMainViewPort_SegmentManagement.Items.Add(item);
            }
            // SegmentManagement is added here after its submenu has been filled. The View* copies
            // sit at the end of the context menu.
            foreach (MenuItem item in new[] { cmforMainViewPort_SetRotationCenter, cmforMainViewPort_CameraReset, cmforMainViewPort_ReCenter,
                cmforMainViewPort_SegmentManagement, cmforMainViewPort_ManageVentDrain, cmforMainViewPort_CoordinatesShift,
                cmforMainViewPort_BendsShift, cmforMainViewPort_ViewCoordinates, cmforMainViewPort_ViewNodes, cmforMainViewPort_ViewSupportTags })
            {
                cmforMainViewPort.Items.Add(item);
            }
            // Putting the context menu on the grid, not on a viewport, makes right-click open it
            // over either viewport in the cell.
            grdMainViewPort.ContextMenu = cmforMainViewPort;
            grdMainViewPort.Children.Add(MainViewPort);
            grdMainViewPort.Children.Add(SortViewPort);

            mnuViewOption.Items.Add(mnuViewOption_ViewCoordinates);
            mnuViewOption.Items.Add(mnuViewOption_ViewNodes);
            mnuViewOption.Items.Add(mnuViewOption_ViewSupportTags);
            var menu = new Menu();
            menu.Items.Add(mnuViewOption);

            // Both radio groups and all the check boxes share one horizontal strip, with a
            // Separator between the selection group, the flow group and the display options.
            var options = Row(optGRP, optSEGM, optLINE, optFILE, optEL, new Separator(), optNone, optSelOnly, optAll, new Separator(),
                chkViewCoord, chkViewNode, chkViewSupportTag, chkShowWorking, chkShowReference, chkAutoZoom, sldText, txtDistance);

            // Column 0 holds the plot; columns 1 and 2 (colWidht2, colWidht3) a gap and the
            // comparison list, shown only while a reference model is compared.
            var body = new Grid();
            // With default star columns 1 and 2, the split is 3:1:1. In a 1200-pixel-wide body,
            // that gives about 720 pixels for the plot and 240 for each of the other two columns.
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            body.ColumnDefinitions.Add(colWidht2);
            body.ColumnDefinitions.Add(colWidht3);
            Grid.SetColumn(grdMainViewPort, 0);
            // Nothing is placed in column 1, so it only gives space between the plot and the list.
            Grid.SetColumn(lstComparison, 2);
            body.Children.Add(grdMainViewPort);
            body.Children.Add(lstComparison);

            // DockPanel fills its remaining space with its last child by default. The body, added
            // last and not docked, therefore takes whatever the menu and the options row leave.
            // Both of those dock at the top in the order they are added, so the menu sits above
            // the options.
            var root = new DockPanel();
            DockPanel.SetDock(menu, Dock.Top);
            DockPanel.SetDock(options, Dock.Top);
            root.Children.Add(menu);
            root.Children.Add(options);
            root.Children.Add(body);
            Content = root;
        }

        #endregion
    }
}

/*
 * Builds the plot window's controls in code and connects them to the window's handlers.
 * InitializeComponent names each control after its field, sets headers and texts, nests the menus,
 * and lays out a menu bar above a four-column grid: the sPDF list, a splitter, a scrolling stack
 * of data groups, and the 3D viewport with a strip of view options below it. Some controls are
 * placed according to their names, so renaming a field can move its control to a different menu.
 * InitializeComponent ends by calling InitializeLayout, which attaches the window events,
 * registers the custom commands through AddCommandBinding and hooks each control's events.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using HelixToolkit.Wpf;

namespace S_Report
{
    public partial class FrmSReportPlotView : Window
    {
        /// <summary>
        /// Top-level menu entry with no command; only its Click event is wired, in
        /// InitializeLayout.
        /// </summary>
        internal MenuItem mnuReview = new MenuItem();
        internal MenuItem mnuFindElement = new MenuItem();
        /// <summary>
        /// Placed directly under View Options and given the ShowCoordinates command, the same
        /// command as cmforMainViewPort_ViewCoordinates, so both items run one binding.
        /// </summary>
        internal MenuItem mnuViewOption_ViewCoordinates = new MenuItem();
        /// <summary>
        /// Serves as the submenu for every View Options item whose name contains "_Smart_". Its own
        /// name contains "_SmartDisplay", not "_Smart_", so it lands in View Options and never
        /// inside itself.
        /// </summary>
        internal MenuItem mnuViewOption_SmartDisplay = new MenuItem();
        /// <summary>
        /// Each Smart item here shares its routed command with the cmforMainViewPort_Smart_ item of
        /// the same suffix. Both menus therefore enable, disable and execute through the same
        /// CanExecute and Executed pair registered in InitializeLayout.
        /// </summary>
        internal MenuItem mnuViewOption_Smart_Node = new MenuItem();
        internal MenuItem mnuViewOption_Smart_Load = new MenuItem();
        internal MenuItem mnuViewOption_Smart_Displ = new MenuItem();
        internal MenuItem mnuViewOption_Smart_NozzleSPad = new MenuItem();
        internal MenuItem mnuViewOption_Smart_Column = new MenuItem();
        internal MenuItem mnuViewOption_Smart_Dim = new MenuItem();
        internal MenuItem mnuViewOption_Smart_HotDeformed = new MenuItem();

        /// <summary>
        /// Root content grid with four columns: 0 holds the sPDF list (colWidth_List2), 1 is a
        /// 5-wide GridSplitter, 2 holds the scrolling data groups at 360, and 3 is the star-sized
        /// view column that takes the remaining width.
        /// </summary>
        internal Grid grdDivide1 = new Grid();
        /// <summary>
        /// Starts at 360. This is the only grdDivide1 column kept in a field, so code that resizes
        /// or hides the list column reaches it here.
        /// </summary>
        internal ColumnDefinition colWidth_List2 = new ColumnDefinition();
        /// <summary>
        /// These three check boxes and the Save button sit in a horizontal strip docked above
        /// lstsPDFs. Each one is handled through Click.
        /// </summary>
        internal CheckBox chkSortperNode = new CheckBox();
        internal CheckBox chkElementpersPDF = new CheckBox();
        internal CheckBox chkAutoZoom = new CheckBox();
        internal Button cmdSPDFSave = new Button();
        /// <summary>
        /// Shown through gvsPDF. Its context menu holds the twelve cmforlstsPDFs items in the order
        /// they are declared below.
        /// </summary>
        internal ListView lstsPDFs = new ListView();
        /// <summary>
        /// The main window's element list, handed in by whoever creates this window.
        /// </summary>
        internal ListView LstEL;

        /// <summary>
        /// All twelve items are top-level entries of the list's context menu, in this order, and
        /// each item has its own Click handler.
        /// </summary>
        internal MenuItem cmforlstsPDFs_Layout_Changed = new MenuItem();
        internal MenuItem cmforlstsPDFs_Support_Changed = new MenuItem();
        internal MenuItem cmforlstsPDFs_RemoveC2ISO = new MenuItem();
        internal MenuItem cmforlstsPDFs_Clear_Reference = new MenuItem();
        internal MenuItem cmforlstsPDFs_Shift_StressModel = new MenuItem();
        internal MenuItem cmforlstsPDFs_Save = new MenuItem();
        internal MenuItem cmforlstsPDFs_RemovefromList = new MenuItem();
        internal MenuItem cmforlstsPDFs_Append = new MenuItem();
        internal MenuItem cmforlstsPDFs_CreateC2ISO = new MenuItem();
        internal MenuItem cmforlstsPDFs_CreateSmartISO = new MenuItem();
        internal MenuItem cmforlstsPDFs_EditC2ISO = new MenuItem();
        internal MenuItem cmforlstsPDFs_EditsPDF = new MenuItem();
        /// <summary>
        /// Two columns, bound to the FILE_ID and Name_sPDF2 properties of each list item. Items
        /// without those properties show blank cells.
        /// </summary>
        internal GridView gvsPDF = new GridView();

        /// <summary>
        /// Holds the context menu and receives mouse events, and it contains MainViewPort. The
        /// grid's background is set to White.
        /// </summary>
        internal Grid grdMainViewPort = new Grid();
        /// <summary>
        /// The top-level order follows the Control array in InitializeComponent. Items whose names
        /// contain "_Smart_" go under cmforMainViewPort_SmartDisplay instead, and the separators
        /// stay at the top level.
        /// </summary>
        internal ContextMenu cmforMainViewPort = new ContextMenu();
        internal MenuItem cmforMainViewPort_Camera = new MenuItem();
        internal MenuItem cmforMainViewPort_SetRotationCenter = new MenuItem();
        internal MenuItem cmforMainViewPort_CameraReset = new MenuItem();
        internal MenuItem cmforMainViewPort_ReCenter = new MenuItem();
        internal Separator cmforMainViewPort_Separator1 = new Separator();
        internal MenuItem cmforMainViewPort_Shift = new MenuItem();
        internal MenuItem cmforMainViewPort_BendsShift = new MenuItem();
        internal Separator cmforMainViewPort_Separator2 = new Separator();
        internal MenuItem cmforMainViewPort_AssignsPDF = new MenuItem();
        /// <summary>
        /// Hosted inside the Assign sPDF item rather than in a panel. It shares
        /// CmbsPDF_SelectionChanged with cmbsPDF, so that handler can be raised by either combo.
        /// </summary>
        internal ComboBox cmbsPDF2 = new ComboBox();
        internal MenuItem cmforMainViewPort_ConvertToReference = new MenuItem();
        internal Separator cmforMainViewPort_Separator3 = new Separator();
        internal MenuItem cmforMainViewPort_ViewCoordinates = new MenuItem();
        internal MenuItem cmforMainViewPort_SmartDisplay = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_Node = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_Load = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_Displ = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_NozzleSPad = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_Column = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_Dim = new MenuItem();
        internal MenuItem cmforMainViewPort_Smart_HotDeformed = new MenuItem();
        internal Separator cmforMainViewPort_Separator4 = new Separator();
        /// <summary>
        /// Submenu holding the Segment (Smart), Segment (Regular) and Line No. items. The two
        /// segment items share one Click handler.
        /// </summary>
        internal MenuItem cmforMainViewPort_SlectElements = new MenuItem();
        internal MenuItem cmforMainViewPort_Selection_Segment_Smart = new MenuItem();
        internal MenuItem cmforMainViewPort_Selection_Segment_Regular = new MenuItem();
        internal MenuItem cmforMainViewPort_Selection_LineNO = new MenuItem();
        internal Separator cmforMainViewPort_Separator5 = new Separator();
        internal MenuItem cmforMainViewPort_CreateSmartISOBatchperSelected = new MenuItem();
        /// <summary>
        /// Checkable, so WPF flips IsChecked on each click before the Click handler runs. The
        /// handler reads the new state.
        /// </summary>
        internal MenuItem cmforMainViewPort_TextIsVisible = new MenuItem();
        /// <summary>
        /// Parent of the text-direction tree. Headers and parents come from the names. For example,
        /// cmforMainViewPort_TextDirPlusX_PlusY loses its prefix to become "PlusX_PlusY" and then
        /// reads "+X / +Y". Its name splits on '_' into three parts, so it is added under the item
        /// named cmforMainViewPort_TextDirPlusX. Two-part names such as that one go directly under
        /// this item.
        /// </summary>
        internal MenuItem cmforMainViewPort_TextDir = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusX_PlusY = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusX_MinusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusX_PlusY = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusX_MinusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusY = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusY_MinusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusY_PlusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusY = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusY_MinusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusY_PlusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusZ_MinusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirPlusZ_PlusY = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusZ = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusZ_MinusX = new MenuItem();
        internal MenuItem cmforMainViewPort_TextDirMinusZ_PlusY = new MenuItem();
        /// <summary>
        /// Its header becomes "Default". Its name splits into two parts, so it is added last,
        /// directly under Text Direction.
        /// </summary>
        internal MenuItem cmforMainViewPort_TextDirDefault = new MenuItem();

        /// <summary>
        /// Helix 3D view that fills grdMainViewPort. SortViewPort is the only child added to it
        /// here. Its mouse and Loaded events are wired in InitializeLayout.
        /// </summary>
        internal HelixViewport3D MainViewPort = new HelixViewport3D();
        internal SortingVisual3D SortViewPort = new SortingVisual3D();
        /// <summary>
        /// These two check boxes and the three sliders, each slider preceded by a caption
        /// TextBlock, form the strip docked at the bottom of the view column.
        /// </summary>
        internal CheckBox chkViewCoord = new CheckBox();
        internal CheckBox chkViewSDisplay = new CheckBox();
        /// <summary>
        /// Range 0.1 to 3, starting at 1; sldSupp uses the same range and start. sldTransparency
        /// runs from 0 to 100 and starts at 0. All three are 120 wide and report through
        /// ValueChanged.
        /// </summary>
        internal Slider sldText = new Slider();
        internal Slider sldSupp = new Slider();
        internal Slider sldTransparency = new Slider();

        /// <summary>
        /// Last entry in the data-group stack. It holds txtFile_IDs above its Select button.
        /// </summary>
        internal GroupBox grForJS = new GroupBox();
        internal TextBox txtFile_IDs = new TextBox();
        internal Button cmdSelectElsperFile_IDs = new Button();

        /// <summary>
        /// Stacks cmbsPDF above the five line text blocks. The text blocks get no text here.
        /// </summary>
        internal GroupBox grpLine = new GroupBox();
        internal ComboBox cmbsPDF = new ComboBox();
        internal TextBlock txtsPDF_FULL_LINE_NO = new TextBlock();
        internal TextBlock txtsPDF_LINE_CLASS = new TextBlock();
        internal TextBlock txtsPDF_DGN_TEMP = new TextBlock();
        internal TextBlock txtsPDF_DGN_PRESS = new TextBlock();
        internal TextBlock txtsPDF_LINE_PID = new TextBlock();

        /// <summary>
        /// A plain Grid, not a GroupBox, so unlike the other groups it has no header. Its single
        /// StackPanel lists the element fields in declared order, followed by the two shift buttons
        /// and the Axial/Lateral check.
        /// </summary>
        internal Grid grpElements = new Grid();
        internal TextBox txtAssignLineNoToElement = new TextBox();
        /// <summary>
        /// Only the three lbl text blocks get fixed captions (NPS, From, To). The txtEL_ blocks
        /// beside them start empty.
        /// </summary>
        internal TextBlock lblEL_NPS = new TextBlock();
        internal TextBlock txtEL_NPS = new TextBlock();
        internal TextBlock lblEL_FROM = new TextBlock();
        internal TextBlock txtEL_FROM = new TextBlock();
        internal TextBlock lblEL_TO = new TextBlock();
        internal TextBlock txtEL_TO = new TextBlock();
        internal TextBlock txtEL_DX = new TextBlock();
        internal TextBlock txtEL_DY = new TextBlock();
        internal TextBlock txtEL_DZ = new TextBlock();
        internal TextBlock txtEL_Temp = new TextBlock();
        internal TextBlock txtEL_Press = new TextBlock();
        internal Button cmdShiftfromFromNode = new Button();
        internal Button cmdShiftfromToNode = new Button();
        internal CheckBox chkShowAxialnLateral = new CheckBox();

        /// <summary>
        /// The grid is the group's whole content. This grid and the other three tables have
        /// AutoGenerateColumns turned off, and no columns are added to them here.
        /// </summary>
        internal GroupBox grpDisplacements = new GroupBox();
        internal DataGrid grdDisplacements = new DataGrid();
        internal GroupBox grpDisplacementsEachCase = new GroupBox();
        internal TextBlock txtDisplacementsEachCase = new TextBlock();
        internal DataGrid grdDisplacementsEachCase = new DataGrid();

        /// <summary>
        /// txtSupport sits above grdLoads in a StackPanel.
        /// </summary>
        internal GroupBox grpSupports = new GroupBox();
        internal TextBlock txtSupport = new TextBlock();
        internal DataGrid grdLoads = new DataGrid();

        internal GroupBox grpCoordinates = new GroupBox();
        internal DataGrid grdCoordinates = new DataGrid();

        /// <summary>
        /// Stacks the auto, C2 and manual annotation boxes, with the C2 Tag Valid check between the
        /// C2 and manual boxes.
        /// </summary>
        internal GroupBox grpRigidSupportAnnotations = new GroupBox();
        internal TextBox txtRigidSupportAnnotationAuto = new TextBox();
        internal TextBox txtRigidSupportAnnotationfromC2 = new TextBox();
        internal CheckBox chkC2RigidTagValid = new CheckBox();
        internal TextBox txtRigidSupportAnnotationManual = new TextBox();

        /// <summary>
        /// Same layout as the rigid group but without an auto box: the C2 box, the check, then the
        /// manual box.
        /// </summary>
        internal GroupBox grpSpringSupportAnnotations = new GroupBox();
        internal TextBox txtSpringSupportAnnotationfromC2 = new TextBox();
        internal CheckBox chkC2SpringTagValid = new CheckBox();
        internal TextBox txtSpringSupportAnnotationManual = new TextBox();

        /// <summary>
        /// Placed between the spring annotation group and grForJS in the scrolling stack.
        /// </summary>
        internal Button cmdTabularLoadsEditor = new Button();

        // Builds the window's content from the controls above, then wires them (InitializeLayout)
        private void InitializeComponent()
        {
            // Each control takes its field's name, as x:Name gives it in a XAML view; handlers
            // tell their senders apart by these names.
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if (f.GetValue(this) is FrameworkElement fe && fe.Name == "") fe.Name = f.Name;

            Title = "S-Report Plot View";
            Width = 1400; Height = 900;

            mnuReview.Header = "_Review";
            mnuFindElement.Header = "_Find Element";
            mnuViewOption_ViewCoordinates.Header = "View _Coordinates";
            mnuViewOption_SmartDisplay.Header = "_Smart Display";
            mnuViewOption_Smart_Node.Header = "Show _Nodes";
            mnuViewOption_Smart_Load.Header = "Show _Loads";
            mnuViewOption_Smart_Displ.Header = "Show _Displacements";
            mnuViewOption_Smart_NozzleSPad.Header = "Show Nozzles/S-Pads";
            mnuViewOption_Smart_Column.Header = "Show Columns";
            mnuViewOption_Smart_Dim.Header = "Show Dims for Changes";
            mnuViewOption_Smart_HotDeformed.Header = "Show Hot Deformed";
            MenuItem mnuViewOptions = new MenuItem { Header = "_View Options" };
            foreach (MenuItem m in new[] { mnuViewOption_ViewCoordinates, mnuViewOption_SmartDisplay, mnuViewOption_Smart_Node, mnuViewOption_Smart_Load, mnuViewOption_Smart_Displ,
                                           mnuViewOption_Smart_NozzleSPad, mnuViewOption_Smart_Column, mnuViewOption_Smart_Dim, mnuViewOption_Smart_HotDeformed })
                (m.Name.Contains("_Smart_") ? mnuViewOption_SmartDisplay : mnuViewOptions).Items.Add(m);
            mnuFindElement.Command = RalleTro.Tools.MyCommands.FindElement;
            mnuViewOption_ViewCoordinates.Command = RalleTro.Tools.MyCommands.ShowCoordinates;
            mnuViewOption_Smart_Node.Command = cmforMainViewPort_Smart_Node.Command = RalleTro.Tools.MyCommands.ShowNodes;
            mnuViewOption_Smart_Load.Command = cmforMainViewPort_Smart_Load.Command = RalleTro.Tools.MyCommands.ShowLoads;
            mnuViewOption_Smart_Displ.Command = cmforMainViewPort_Smart_Displ.Command = RalleTro.Tools.MyCommands.ShowDisplacements;
            mnuViewOption_Smart_NozzleSPad.Command = cmforMainViewPort_Smart_NozzleSPad.Command = RalleTro.Tools.MyCommands.ShowNozzleSPads;
            mnuViewOption_Smart_Column.Command = cmforMainViewPort_Smart_Column.Command = RalleTro.Tools.MyCommands.ShowColumns;
            mnuViewOption_Smart_Dim.Command = cmforMainViewPort_Smart_Dim.Command = RalleTro.Tools.MyCommands.ShowDimsforChanges;
            mnuViewOption_Smart_HotDeformed.Command = cmforMainViewPort_Smart_HotDeformed.Command = RalleTro.Tools.MyCommands.ShowHotDeformed;
            cmforMainViewPort_ViewCoordinates.Command = RalleTro.Tools.MyCommands.ShowCoordinates;
            Menu mnuMain = new Menu();
            mnuMain.Items.Add(mnuReview);
            mnuMain.Items.Add(mnuFindElement);
            mnuMain.Items.Add(mnuViewOptions);

            // sPDF list with its context menu
            chkSortperNode.Content = "Sort per Node";
            chkElementpersPDF.Content = "Elements per sPDF";
            chkAutoZoom.Content = "Auto Zoom";
            cmdSPDFSave.Content = "Save";
            cmforlstsPDFs_Layout_Changed.Header = "Layout Changed";
            cmforlstsPDFs_Support_Changed.Header = "Support Changed";
            cmforlstsPDFs_RemoveC2ISO.Header = "Remove C2 ISO";
            cmforlstsPDFs_Clear_Reference.Header = "Clear Reference";
            cmforlstsPDFs_Shift_StressModel.Header = "Shift Stress Model...";
            cmforlstsPDFs_Save.Header = "Save";
            cmforlstsPDFs_RemovefromList.Header = "Remove from List";
            cmforlstsPDFs_Append.Header = "Append sPDFs...";
            cmforlstsPDFs_CreateC2ISO.Header = "Create C2 ISOs...";
            cmforlstsPDFs_CreateSmartISO.Header = "Create Smart ISOs...";
            cmforlstsPDFs_EditC2ISO.Header = "Edit C2 ISO";
            cmforlstsPDFs_EditsPDF.Header = "Edit sPDF";
            ContextMenu cmforlstsPDFs = new ContextMenu();
            foreach (MenuItem m in new[] { cmforlstsPDFs_Layout_Changed, cmforlstsPDFs_Support_Changed, cmforlstsPDFs_RemoveC2ISO, cmforlstsPDFs_Clear_Reference, cmforlstsPDFs_Shift_StressModel,
                                           cmforlstsPDFs_Save, cmforlstsPDFs_RemovefromList, cmforlstsPDFs_Append, cmforlstsPDFs_CreateC2ISO, cmforlstsPDFs_CreateSmartISO, cmforlstsPDFs_EditC2ISO, cmforlstsPDFs_EditsPDF })
                cmforlstsPDFs.Items.Add(m);
            lstsPDFs.ContextMenu = cmforlstsPDFs;
            gvsPDF.Columns.Add(new GridViewColumn { Header = "ID", DisplayMemberBinding = new System.Windows.Data.Binding("FILE_ID") });
            gvsPDF.Columns.Add(new GridViewColumn { Header = "sPDF", DisplayMemberBinding = new System.Windows.Data.Binding("Name_sPDF2") });
            lstsPDFs.View = gvsPDF;
            StackPanel pnlListOptions = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement u in new UIElement[] { chkSortperNode, chkElementpersPDF, chkAutoZoom, cmdSPDFSave }) pnlListOptions.Children.Add(u);
            DockPanel pnlList = new DockPanel();
            DockPanel.SetDock(pnlListOptions, Dock.Top);
            pnlList.Children.Add(pnlListOptions);
            pnlList.Children.Add(lstsPDFs);

            // line, element, displacement, support and coordinate groups
            grpLine.Header = "Line";
            StackPanel pnlLine = new StackPanel();
            foreach (UIElement u in new UIElement[] { cmbsPDF, txtsPDF_FULL_LINE_NO, txtsPDF_LINE_CLASS, txtsPDF_DGN_TEMP, txtsPDF_DGN_PRESS, txtsPDF_LINE_PID }) pnlLine.Children.Add(u);
            grpLine.Content = pnlLine;

            lblEL_NPS.Text = "NPS"; lblEL_FROM.Text = "From"; lblEL_TO.Text = "To";
            cmdShiftfromFromNode.Content = "Shift from From-Node";
            cmdShiftfromToNode.Content = "Shift from To-Node";
            chkShowAxialnLateral.Content = "Axial/Lateral";
            StackPanel pnlElements = new StackPanel();
            foreach (UIElement u in new UIElement[] { txtAssignLineNoToElement, lblEL_NPS, txtEL_NPS, lblEL_FROM, txtEL_FROM, lblEL_TO, txtEL_TO, txtEL_DX, txtEL_DY, txtEL_DZ,
                                                      txtEL_Temp, txtEL_Press, cmdShiftfromFromNode, cmdShiftfromToNode, chkShowAxialnLateral }) pnlElements.Children.Add(u);
            grpElements.Children.Add(pnlElements);

            grpDisplacements.Header = "Displacements";
            grpDisplacements.Content = grdDisplacements;
            grpDisplacementsEachCase.Header = "Displacements per Case";
            StackPanel pnlDisplEach = new StackPanel();
            pnlDisplEach.Children.Add(txtDisplacementsEachCase);
            pnlDisplEach.Children.Add(grdDisplacementsEachCase);
            grpDisplacementsEachCase.Content = pnlDisplEach;
            grpSupports.Header = "Supports";
            StackPanel pnlSupports = new StackPanel();
            pnlSupports.Children.Add(txtSupport);
            pnlSupports.Children.Add(grdLoads);
            grpSupports.Content = pnlSupports;
            grpCoordinates.Header = "Coordinates";
            grpCoordinates.Content = grdCoordinates;
            // The tables build their own columns; left on, a table first measured after its rows are
            // set (its group starts collapsed) appends a column for every property of its rows.
            foreach (DataGrid g in new[] { grdDisplacements, grdDisplacementsEachCase, grdLoads, grdCoordinates }) g.AutoGenerateColumns = false;

            grpRigidSupportAnnotations.Header = "Rigid Support Annotation";
            chkC2RigidTagValid.Content = "C2 Tag Valid";
            StackPanel pnlRigid = new StackPanel();
            foreach (UIElement u in new UIElement[] { txtRigidSupportAnnotationAuto, txtRigidSupportAnnotationfromC2, chkC2RigidTagValid, txtRigidSupportAnnotationManual }) pnlRigid.Children.Add(u);
            grpRigidSupportAnnotations.Content = pnlRigid;
            grpSpringSupportAnnotations.Header = "Spring Support Annotation";
            chkC2SpringTagValid.Content = "C2 Tag Valid";
            StackPanel pnlSpring = new StackPanel();
            foreach (UIElement u in new UIElement[] { txtSpringSupportAnnotationfromC2, chkC2SpringTagValid, txtSpringSupportAnnotationManual }) pnlSpring.Children.Add(u);
            grpSpringSupportAnnotations.Content = pnlSpring;
            cmdTabularLoadsEditor.Content = "Tabular Loads Editor...";

            grForJS.Header = "Select Elements per File IDs";
            cmdSelectElsperFile_IDs.Content = "Select";
            StackPanel pnlJS = new StackPanel();
            pnlJS.Children.Add(txtFile_IDs);
            pnlJS.Children.Add(cmdSelectElsperFile_IDs);
            grForJS.Content = pnlJS;

            StackPanel pnlGroups = new StackPanel();
            foreach (UIElement u in new UIElement[] { grpLine, grpElements, grpDisplacements, grpDisplacementsEachCase, grpSupports, grpCoordinates,
                                                      grpRigidSupportAnnotations, grpSpringSupportAnnotations, cmdTabularLoadsEditor, grForJS }) pnlGroups.Children.Add(u);

            ScrollViewer svGroups = new ScrollViewer { Content = pnlGroups };

            // viewport with its context menu
            cmforMainViewPort_Camera.Header = "Camera";
            cmforMainViewPort_SetRotationCenter.Header = "Set Rotation Center";
            cmforMainViewPort_CameraReset.Header = "Camera Reset";
            cmforMainViewPort_ReCenter.Header = "Re-center";
            cmforMainViewPort_Camera.Items.Add(cmforMainViewPort_SetRotationCenter);
            cmforMainViewPort_Camera.Items.Add(cmforMainViewPort_CameraReset);
            cmforMainViewPort_Camera.Items.Add(cmforMainViewPort_ReCenter);
            cmforMainViewPort_Shift.Header = "Shift...";
            cmforMainViewPort_BendsShift.Header = "Bends Shift...";
            cmforMainViewPort_AssignsPDF.Header = "Assign sPDF";
            cmforMainViewPort_AssignsPDF.Items.Add(cmbsPDF2);
            cmforMainViewPort_ConvertToReference.Header = "Convert to Reference";
            cmforMainViewPort_ViewCoordinates.Header = "View Coordinates";
            cmforMainViewPort_SmartDisplay.Header = "Smart Display";
            cmforMainViewPort_Smart_Node.Header = "Show Nodes";
            cmforMainViewPort_Smart_Load.Header = "Show Loads";
            cmforMainViewPort_Smart_Displ.Header = "Show Displacements";
            cmforMainViewPort_Smart_NozzleSPad.Header = "Show Nozzles/S-Pads";
            cmforMainViewPort_Smart_Column.Header = "Show Columns";
            cmforMainViewPort_Smart_Dim.Header = "Show Dims for Changes";
            cmforMainViewPort_Smart_HotDeformed.Header = "Show Hot Deformed";
            cmforMainViewPort_SlectElements.Header = "Select Elements";
            cmforMainViewPort_Selection_Segment_Smart.Header = "Segment (Smart)";
            cmforMainViewPort_Selection_Segment_Regular.Header = "Segment (Regular)";
            cmforMainViewPort_Selection_LineNO.Header = "Line No.";
            cmforMainViewPort_SlectElements.Items.Add(cmforMainViewPort_Selection_Segment_Smart);
            cmforMainViewPort_SlectElements.Items.Add(cmforMainViewPort_Selection_Segment_Regular);
            cmforMainViewPort_SlectElements.Items.Add(cmforMainViewPort_Selection_LineNO);
            cmforMainViewPort_CreateSmartISOBatchperSelected.Header = "Create Smart ISOs for Selected";
            cmforMainViewPort_TextIsVisible.Header = "Text Visible";
            cmforMainViewPort_TextIsVisible.IsCheckable = true;
            cmforMainViewPort_TextDir.Header = "Text Direction";
            // One submenu per text axis holding its two up directions, then Default; the handlers
            // check the items themselves.
            MenuItem[] textDirs = { cmforMainViewPort_TextDirPlusX, cmforMainViewPort_TextDirPlusX_PlusY, cmforMainViewPort_TextDirPlusX_MinusZ, cmforMainViewPort_TextDirMinusX,
                                    cmforMainViewPort_TextDirMinusX_PlusY, cmforMainViewPort_TextDirMinusX_MinusZ, cmforMainViewPort_TextDirPlusY, cmforMainViewPort_TextDirPlusY_MinusX,
                                    cmforMainViewPort_TextDirPlusY_PlusZ, cmforMainViewPort_TextDirMinusY, cmforMainViewPort_TextDirMinusY_MinusX, cmforMainViewPort_TextDirMinusY_PlusZ,
                                    cmforMainViewPort_TextDirPlusZ, cmforMainViewPort_TextDirPlusZ_MinusX, cmforMainViewPort_TextDirPlusZ_PlusY, cmforMainViewPort_TextDirMinusZ,
                                    cmforMainViewPort_TextDirMinusZ_MinusX, cmforMainViewPort_TextDirMinusZ_PlusY, cmforMainViewPort_TextDirDefault };
            foreach (MenuItem m in textDirs)
            {
                m.Header = m.Name.Replace("cmforMainViewPort_TextDir", "").Replace("Plus", "+").Replace("Minus", "-").Replace("_", " / ");
                string[] parts = m.Name.Split('_');
                (parts.Length == 3 ? textDirs.First(p => p.Name == parts[0] + "_" + parts[1]) : cmforMainViewPort_TextDir).Items.Add(m);
            }
            foreach (Control c in new Control[] { cmforMainViewPort_Camera, cmforMainViewPort_Separator1, cmforMainViewPort_Shift, cmforMainViewPort_BendsShift, cmforMainViewPort_Separator2,
                                                  cmforMainViewPort_AssignsPDF, cmforMainViewPort_ConvertToReference, cmforMainViewPort_Separator3, cmforMainViewPort_ViewCoordinates,
                                                  cmforMainViewPort_SmartDisplay, cmforMainViewPort_Smart_Node, cmforMainViewPort_Smart_Load, cmforMainViewPort_Smart_Displ,
                                                  cmforMainViewPort_Smart_NozzleSPad, cmforMainViewPort_Smart_Column, cmforMainViewPort_Smart_Dim, cmforMainViewPort_Smart_HotDeformed,
                                                  cmforMainViewPort_Separator4, cmforMainViewPort_SlectElements, cmforMainViewPort_Separator5, cmforMainViewPort_CreateSmartISOBatchperSelected,
                                                  cmforMainViewPort_TextIsVisible, cmforMainViewPort_TextDir })
                (c.Name.Contains("_Smart_") ? cmforMainViewPort_SmartDisplay.Items : cmforMainViewPort.Items).Add(c);
            grdMainViewPort.ContextMenu = cmforMainViewPort;
            grdMainViewPort.Background = System.Windows.Media.Brushes.White;
            MainViewPort.Children.Add(SortViewPort);
            grdMainViewPort.Children.Add(MainViewPort);

            chkViewCoord.Content = "View Coordinates";
            chkViewSDisplay.Content = "Smart Display";
            sldText.Minimum = 0.1; sldText.Maximum = 3; sldText.Value = 1; sldText.Width = 120;
            sldSupp.Minimum = 0.1; sldSupp.Maximum = 3; sldSupp.Value = 1; sldSupp.Width = 120;
            sldTransparency.Minimum = 0; sldTransparency.Maximum = 100; sldTransparency.Value = 0; sldTransparency.Width = 120;
            StackPanel pnlViewOptions = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (UIElement u in new UIElement[] { chkViewCoord, chkViewSDisplay, new TextBlock { Text = "Text" }, sldText, new TextBlock { Text = "Support" }, sldSupp,
                                                      new TextBlock { Text = "Transparency" }, sldTransparency }) pnlViewOptions.Children.Add(u);
            DockPanel pnlView = new DockPanel();
            DockPanel.SetDock(pnlViewOptions, Dock.Bottom);
            pnlView.Children.Add(pnlViewOptions);
            pnlView.Children.Add(grdMainViewPort);

            // grdDivide1: sPDF list column and its splitter column (ShowPlot collapses both without
            // sPDFs), data group column and view column
            colWidth_List2.Width = new GridLength(360);
            grdDivide1.ColumnDefinitions.Add(colWidth_List2);
            grdDivide1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5) });
            grdDivide1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(360) });
            grdDivide1.ColumnDefinitions.Add(new ColumnDefinition());
            GridSplitter splitter = new GridSplitter { HorizontalAlignment = HorizontalAlignment.Stretch };
            Grid.SetColumn(pnlList, 0);
            Grid.SetColumn(splitter, 1);
            Grid.SetColumn(svGroups, 2);
            Grid.SetColumn(pnlView, 3);
            grdDivide1.Children.Add(pnlList);
            grdDivide1.Children.Add(splitter);
            grdDivide1.Children.Add(svGroups);
            grdDivide1.Children.Add(pnlView);

            DockPanel pnlRoot = new DockPanel();
            DockPanel.SetDock(mnuMain, Dock.Top);
            pnlRoot.Children.Add(mnuMain);
            pnlRoot.Children.Add(grdDivide1);
            Content = pnlRoot;

            InitializeLayout();
        }

        // Wires the window, command bindings and controls to their handlers
        private void InitializeLayout()
        {
            // Window-level events, attached once because InitializeComponent calls
            // InitializeLayout a single time at its end.
            Closing += Window_Closing;
            KeyDown += Window_KeyDown;
            ContentRendered += Window_ContentRendered;

            // Each binding is added to the window's CommandBindings. The menu items given these
            // commands in InitializeComponent are enabled and executed through the matching pair.
            AddCommandBinding(RalleTro.Tools.MyCommands.FindElement, FindElementCommand_CanExecute, FindElementCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowCoordinates, ShowCoordinatesCommand_CanExecute, ShowCoordinatesCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowNodes, ShowNodesCommand_CanExecute, ShowNodesCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowLoads, ShowLoadsCommand_CanExecute, ShowLoadsCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowDisplacements, ShowDisplacementsCommand_CanExecute, ShowDisplacementsCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowNozzleSPads, ShowNozzleSPadsCommand_CanExecute, ShowNozzleSPadsCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowColumns, ShowColumnsCommand_CanExecute, ShowColumnsCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowDimsforChanges, ShowDimsforChangesCommand_CanExecute, ShowDimsforChangesCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.ShowHotDeformed, ShowHotDeformedCommand_CanExecute, ShowHotDeformedCommand_Executed);
            // The six size and transparency commands are bound here even though none of the
            // controls built above carries them.
            AddCommandBinding(RalleTro.Tools.MyCommands.IncreaseTextSize, IncreaseTextSizeCommand_CanExecute, IncreaseTextSizeCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.DecreaseTextSize, DecreaseTextSizeCommand_CanExecute, DecreaseTextSizeCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.IncreaseSuppSize, IncreaseSuppSizeCommand_CanExecute, IncreaseSuppSizeCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.DecreaseSuppSize, DecreaseSuppSizeCommand_CanExecute, DecreaseSuppSizeCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.IncreaseTransparency, IncreaseTransparencyCommand_CanExecute, IncreaseTransparencyCommand_Executed);
            AddCommandBinding(RalleTro.Tools.MyCommands.DecreaseTransparency, DecreaseTransparencyCommand_CanExecute, DecreaseTransparencyCommand_Executed);

            mnuReview.Click += mnuReview_Click;

            // The three check boxes respond to Click, which WPF raises for user clicks and not
            // when IsChecked is set from code.
            chkSortperNode.Click += chkSortperNode_Click;
            chkElementpersPDF.Click += ChkElementpersPDF_Click;
            chkAutoZoom.Click += ChkAutoZoom_Click;
            cmdSPDFSave.Click += CmdSPDFSave_Click;

            // The list reacts to selection, context-menu opening and keys. Its context-menu items
            // are wired separately below.
            lstsPDFs.SelectionChanged += LstsPDFs_SelectionChanged;
            lstsPDFs.ContextMenuOpening += LstsPDFs_ContextMenuOpening;
            lstsPDFs.KeyDown += lstsPDFs_KeyDown;

            cmforlstsPDFs_Layout_Changed.Click += CmforlstsPDFs_Layout_Changed_Click;
            cmforlstsPDFs_Support_Changed.Click += CmforlstsPDFs_Support_Changed_Click;
            cmforlstsPDFs_RemoveC2ISO.Click += CmforlstsPDFs_RemoveC2ISO_Click;
            cmforlstsPDFs_Clear_Reference.Click += CmforlstsPDFs_Clear_Reference_Click;
            cmforlstsPDFs_Shift_StressModel.Click += cmforlstsPDFs_Shift_StressModel_Click;
            cmforlstsPDFs_Save.Click += CmforlstsPDFs_Save_Click;
            cmforlstsPDFs_RemovefromList.Click += CmforlstsPDFs_RemovefromList_Click;
            cmforlstsPDFs_Append.Click += CmforlstsPDFs_Append_Click;
            cmforlstsPDFs_CreateC2ISO.Click += cmforlstsPDFs_CreateC2ISO_Click;
            cmforlstsPDFs_CreateSmartISO.Click += cmforlstsPDFs_CreateSmartISO_Click;
            cmforlstsPDFs_EditC2ISO.Click += CmforlstsPDFs_EditC2ISO_Click;
            cmforlstsPDFs_EditsPDF.Click += CmforlstsPDFs_EditsPDF_Click;

            // The grid gets both opening and closing events for its context menu, as well as
            // MouseRightButtonUp and general mouse movement and presses.
            grdMainViewPort.MouseMove += grdMainViewPort_MouseMove;
            grdMainViewPort.MouseDown += grdMainViewPort_MouseDown;
            grdMainViewPort.ContextMenuOpening += cmforMainViewPort_ContextMenuOpening;
            grdMainViewPort.ContextMenuClosing += cmforMainViewPort_ContextMenuClosing;
            grdMainViewPort.MouseRightButtonUp += grdMainViewPort_MouseRightButtonUp;

            // These three camera actions are the entries of the Camera submenu.
            cmforMainViewPort_SetRotationCenter.Click += cmforMainViewPort_SetRotationCenter_Click;
            cmforMainViewPort_CameraReset.Click += cmforMainViewPort_CameraReset_Click;
            cmforMainViewPort_ReCenter.Click += cmforMainViewPort_ReCenter_Click;
            cmforMainViewPort_Shift.Click += cmforMainViewPort_Shift_Click;
            cmforMainViewPort_BendsShift.Click += cmforMainViewPort_BendsShift_Click;
            // cmbsPDF is wired to this same handler further down, so both combos drive one
            // selection path.
            cmbsPDF2.SelectionChanged += CmbsPDF_SelectionChanged;
            cmforMainViewPort_ConvertToReference.Click += cmforMainViewPort_ConvertToReference_Click;
            // Both segment items share one handler. The Name set from each field in
            // InitializeComponent is what distinguishes them.
            cmforMainViewPort_Selection_Segment_Smart.Click += cmforMainViewPort_Selection_Segment_Click;
            cmforMainViewPort_Selection_Segment_Regular.Click += cmforMainViewPort_Selection_Segment_Click;
            cmforMainViewPort_Selection_LineNO.Click += cmforMainViewPort_Selection_LineNO_Click;
            cmforMainViewPort_CreateSmartISOBatchperSelected.Click += cmforMainViewPort_CreateSmartISOBatchperSelected_Click;
            cmforMainViewPort_TextIsVisible.Click += cmforMainViewPort_TextIsVisible_Click;

            // All nineteen text-direction items, including the axis items that hold submenus, go
            // to one handler.
            cmforMainViewPort_TextDirPlusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusX_PlusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusX_MinusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusX_PlusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusX_MinusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusY_MinusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusY_PlusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusY_MinusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusY_PlusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusZ_MinusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirPlusZ_PlusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusZ.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusZ_MinusX.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirMinusZ_PlusY.Click += cmforMainViewPort_TextDir_Click;
            cmforMainViewPort_TextDirDefault.Click += cmforMainViewPort_TextDir_Click;

            // MainViewPort handles its left-button, double-click, move and Loaded events itself.
            // grdMainViewPort handles the right-button and context-menu events.
            MainViewPort.MouseLeftButtonDown += MainViewPort_MouseLeftButtonDown;
            MainViewPort.MouseDoubleClick += MainViewPort_MouseDoubleClick;
            MainViewPort.MouseMove += MainViewPort_MouseMove;
            MainViewPort.MouseLeftButtonUp += MainViewPort_MouseLeftButtonUp;
            MainViewPort.Loaded += MainViewPort_Loaded;

            // The strip's two check boxes use Click. Its three sliders report every value change.
            chkViewCoord.Click += ChkViewCoord_Click;
            chkViewSDisplay.Click += chkViewSDisplay_Click;
            sldText.ValueChanged += sldText_ValueChanged;
            sldSupp.ValueChanged += sldSupp_ValueChanged;
            sldTransparency.ValueChanged += sldTransparency_ValueChanged;

            cmdSelectElsperFile_IDs.Click += CmdSelectElsperFile_IDs_Click;
            cmbsPDF.SelectionChanged += CmbsPDF_SelectionChanged;

            // The line-number box is watched both for keys and for every text change.
            txtAssignLineNoToElement.KeyDown += txtAssignLineNoToElement_KeyDown;
            txtAssignLineNoToElement.TextChanged += txtAssignLineNoToElement_TextChanged;

            // Both shift buttons, one for each element end, have their own handlers.
            cmdShiftfromFromNode.Click += CmdShiftfromFromNode_Click;
            cmdShiftfromToNode.Click += CmdShiftfromToNode_Click;
            chkShowAxialnLateral.Click += chkShowAxialnLateral_Click;

            // The rigid and spring groups are wired the same way: the check through Click, and the
            // manual box through KeyDown and TextChanged. The auto and C2 boxes get no handlers
            // here.
            chkC2RigidTagValid.Click += chkC2RigidTagValid_Click;
            txtRigidSupportAnnotationManual.KeyDown += txtRigidSupportAnnotationManual_KeyDown;
            txtRigidSupportAnnotationManual.TextChanged += txtRigidSupportAnnotationManual_TextChanged;

            chkC2SpringTagValid.Click += chkC2SpringTagValid_Click;
            txtSpringSupportAnnotationManual.KeyDown += txtSpringSupportAnnotationManual_KeyDown;
            txtSpringSupportAnnotationManual.TextChanged += txtSpringSupportAnnotationManual_TextChanged;

            // Last wiring step. After this, every named control with an event in use is connected.
            cmdTabularLoadsEditor.Click += cmdTabularLoadsEditor_Click;
        }

        /// <summary>
        /// Creates a binding for the command, attaches both handlers and adds it to the window's
        /// CommandBindings. Calling it again for the same command adds a second binding rather than
        /// replacing the first.
        /// </summary>
        private void AddCommandBinding(ICommand command, CanExecuteRoutedEventHandler canExecute, ExecutedRoutedEventHandler executed)
        {
            CommandBinding binding = new CommandBinding(command);
            binding.CanExecute += canExecute;
            binding.Executed += executed;
            CommandBindings.Add(binding);
        }
    }
}

/*
 * Wires the plot window's controls to their handlers: it stores the window in wndPlot, hooks
 * keyboard, mouse and closing events on the window, registers six routed commands, and attaches
 * option buttons, viewport mouse events, context menu items, display check boxes, the text slider
 * and the comparison list.
 */
namespace S_Gen
{
    using RalleTro;
    using HelixToolkit.Wpf;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using System.Windows.Input;
    using System.Windows.Controls;
    public partial class FrmSGenPlot : Window
    {
        /// <summary>
        /// Each call adds every handler again with +=, so a second call would make each handler run
        /// twice per event.
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // The window's own events below are subscribed through wndPlot, so the field must
            // point at this window before those lines run.
            wndPlot = this;
            wndPlot.KeyDown += Window_KeyDown;
            wndPlot.MouseDown += Window_MouseDown;
            wndPlot.Closing += Window_Closing;

            // Binding on the window lets these commands, raised from any element inside it, route
            // up to these handlers, and WPF asks the CanExecute handler whether controls bound to
            // a command are enabled.
            CommandBindings.Add(new CommandBinding(ShowReferenceCommand, ShowReferenceCommand_Executed, ShowReferenceCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(ShowCoordinatesCommand, ShowCoordinatesCommand_Executed, ShowCoordinatesCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(ShowNodesCommand, ShowNodesCommand_Executed, ShowNodesCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(ShowSupportTagsCommand, ShowSupportTagsCommand_Executed, ShowSupportTagsCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(IncreaseTextSizeCommand, IncreaseTextSizeCommand_Executed, IncreaseTextSizeCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(DecreaseTextSizeCommand, DecreaseTextSizeCommand_Executed, DecreaseTextSizeCommand_CanExecute));

            // All five selection-mode options share one handler, so it has to tell them apart by
            // sender or checked state.
            optGRP.Click += SelectionMode_Checked;
            optSEGM.Click += SelectionMode_Checked;
            optLINE.Click += SelectionMode_Checked;
            optFILE.Click += SelectionMode_Checked;
            optEL.Click += SelectionMode_Checked;

            // The three segment-direction options likewise share a single handler.
            optNone.Click += Segment_dir_Checked;
            optSelOnly.Click += Segment_dir_Checked;
            optAll.Click += Segment_dir_Checked;

            // ContextMenuOpening fires before the grid's menu appears, giving its handler the
            // chance to adjust or cancel the menu.
            grdMainViewPort.MouseMove += grdMainViewPort_MouseMove;
            grdMainViewPort.MouseDown += grdMainViewPort_MouseDown;
            grdMainViewPort.ContextMenuOpening += cmforMainViewPort_ContextMenuOpening;
            grdMainViewPort.MouseRightButtonUp += grdMainViewPort_MouseRightButtonUp;

            cmforMainViewPort_SetRotationCenter.Click += cmforMainViewPort_SetRotationCenter_Click;
            cmforMainViewPort_CameraReset.Click += cmforMainViewPort_CameraReset_Click;
            cmforMainViewPort_ReCenter.Click += cmforMainViewPort_ReCenter_Click;
            // The segment management entry reacts when its submenu opens, while the other menu
            // entries react to clicks.
            cmforMainViewPort_SegmentManagement.SubmenuOpened += cmforMainViewPort_SegmentManagement_SubmenuOpened;
            cmforMainViewPort_Reverse.Click += cmforMainViewPort_Reverse_Click;
            cmforMainViewPort_Split.Click += cmforMainViewPort_Split_Click;
            cmforMainViewPort_Merge.Click += cmforMainViewPort_Merge_Click;
            cmforMainViewPort_ForcedConnection.Click += cmforMainViewPort_ForcedConnection_Click;
            cmforMainViewPort_Remove.Click += cmforMainViewPort_Remove_Click;
            cmforMainViewPort_CancelRemoval.Click += cmforMainViewPort_CancelRemoval_Click;
            cmforMainViewPort_ManageVentDrain.Click += cmforMainViewPort_ManageVentDrain_Click;
            cmforMainViewPort_CoordinatesShift.Click += cmforMainViewPort_CoordinatesShift_Click;
            cmforMainViewPort_BendsShift.Click += cmforMainViewPort_BendsShift_Click;

            MainViewPort.MouseLeftButtonDown += MainViewPort_MouseLeftButtonDown;
            MainViewPort.MouseDoubleClick += MainViewPort_MouseDoubleClick;
            MainViewPort.MouseMove += MainViewPort_MouseMove;

            // ValueChanged on the slider fires on every change, including each step while it is
            // dragged.
            chkViewCoord.Click += ChkViewCoord_Click;
            chkViewNode.Click += ChkViewNode_Click;
            chkViewSupportTag.Click += chkViewSupportTag_Click;
            chkShowWorking.Click += chkShowWorking_Click;
            chkShowReference.Click += chkShowReference_Click;
            sldText.ValueChanged += sldText_ValueChanged;
            chkAutoZoom.Click += chkAutoZoom_Click;

            lstComparison.SelectionChanged += lstComparison_SelectionChanged;
            lstComparison.ContextMenuOpening += lstComparison_ContextMenuOpening;
        }
    }
}

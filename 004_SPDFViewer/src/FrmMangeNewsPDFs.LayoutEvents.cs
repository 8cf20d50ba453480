/*
 * Attaches this window's event and command handlers once it has initialized. OnInitialized first
 * lets the base class raise Initialized and then calls ConnectLayoutEvents, which subscribes
 * handlers to window events, menu items, filter check boxes, lists, images, the viewport and the
 * view sliders. Command handlers are attached by position through BindCommand, so the entries in
 * CommandBindings must already exist and keep the order assumed by the indexes 0 to 14.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SPDFViewer
{
    public partial class FrmMangeNewsPDFs : Window
    {
        /// <summary>
        /// The named controls and the CommandBindings collection must already be populated when
        /// this runs, because every handler is attached to them directly.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Events use += and never remove a handler, so running this a second time would make
            // every handler fire twice.
            ConnectLayoutEvents();
        }

        #region ======================================= LAYOUT EVENT WIRING ====

        private void ConnectLayoutEvents()
        {
            // Window
            this.Closing += Window_Closing;
            this.KeyDown += Window_KeyDown;
            this.ContentRendered += Window_ContentRendered;

            // Command bindings, in declaration order
            BindCommand(0, ExitCommand_CanExecute, ExitCommand_Executed);
            // Each index is the position in CommandBindings, not a command identity. For example,
            // index 3 attaches the ShowNodes handlers to the fourth binding. Reordering or
            // inserting a binding shifts every later pairing without any error.
            BindCommand(1, FindElementCommand_CanExecute, FindElementCommand_Executed);
            BindCommand(2, ShowCoordinatesCommand_CanExecute, ShowCoordinatesCommand_Executed);
            BindCommand(3, ShowNodesCommand_CanExecute, ShowNodesCommand_Executed);
            BindCommand(4, ShowLoadsCommand_CanExecute, ShowLoadsCommand_Executed);
            BindCommand(5, ShowDisplacementsCommand_CanExecute, ShowDisplacementsCommand_Executed);
            BindCommand(6, ShowNozzleSPadsCommand_CanExecute, ShowNozzleSPadsCommand_Executed);
            BindCommand(7, ShowColumnsCommand_CanExecute, ShowColumnsCommand_Executed);
            BindCommand(8, ShowDimsforChangesCommand_CanExecute, ShowDimsforChangesCommand_Executed);
            BindCommand(9, IncreaseTextSizeCommand_CanExecute, IncreaseTextSizeCommand_Executed);
            BindCommand(10, DecreaseTextSizeCommand_CanExecute, DecreaseTextSizeCommand_Executed);
            BindCommand(11, IncreaseSuppSizeCommand_CanExecute, IncreaseSuppSizeCommand_Executed);
            BindCommand(12, DecreaseSuppSizeCommand_CanExecute, DecreaseSuppSizeCommand_Executed);
            BindCommand(13, IncreaseTransparencyCommand_CanExecute, IncreaseTransparencyCommand_Executed);
            BindCommand(14, DecreaseTransparencyCommand_CanExecute, DecreaseTransparencyCommand_Executed);

            // File menu
            if (mnuSavesPDFs.Parent is MenuItem fileMenu)
                fileMenu.SubmenuOpened += MenuItem_SubmenuOpened;

            // Before this, the File menu's SubmenuOpened is hooked only when this item's parent is
            // a MenuItem. Otherwise that hook is skipped silently, while the item Click handlers
            // below are always attached.
            mnuSavesPDFs.Click += mnuSavesPDFs_Click;
            mnuCopyStressPkg.Click += mnuCopyStressPkg_Click;
            mnuCopyStressPkgAll.Click += mnuCopyStressPkgAll_Click;
            mnuOpenandApplyLinevsSystem.Click += mnuOpenandApplyLinevsSystem_Click;

            // View menu
            mnuViewISO.Click += mnuViewISO_Click;
            mnuSmartISO.Click += mnuSmartISO_Click;
            mnuView_Reset.Click += MnuView_Reset_Click;

            // Systems list
            chkAll_SFile.Click += chkSFile_Click;
            // All six system filter boxes share one handler, so that handler must read the boxes'
            // states itself rather than rely on which box raised the click.
            chkLayoutChanged_SFile.Click += chkSFile_Click;
            chkSupportChanged_SFile.Click += chkSFile_Click;
            chkNotChanged_SFile.Click += chkSFile_Click;
            chkFirst_SFile.Click += chkSFile_Click;
            chkDuplcate_SFile.Click += chkSFile_Click;

            lstSystems.SelectionChanged += lstSystems_SelectionChanged;
            mnuRenameSystem.Click += mnuRenameSystem_Click;
            mnuMergeSystem.Click += mnuMergeSystem_Click;

            // News PDFs list
            chkAll.Click += chkNewsPDFs_Click;
            // The News PDF filter boxes likewise share a single handler, separate from the system
            // filter handler.
            chkLayoutChanged.Click += chkNewsPDFs_Click;
            chkSupportChanged.Click += chkNewsPDFs_Click;
            chkNotChanged.Click += chkNewsPDFs_Click;
            chkFirst.Click += chkNewsPDFs_Click;
            chkDuplcate.Click += chkNewsPDFs_Click;

            lstsPDFs_NEW.SelectionChanged += lstsPDFs_NEW_SelectionChanged;
            lstsPDFs_NEW.ContextMenuOpening += lstsPDFs_NEW_ContextMenuOpening;
            // KeyDown bubbles, so a key pressed in this list reaches this handler first and then
            // the window's KeyDown unless it is marked handled.
            lstsPDFs_NEW.KeyDown += lstsPDFs_NEW_KeyDown;

            cmforlstsPDFs_New_RelocatedtoNewArchive.Click += cmforlstsPDFs_New_RelocatedtoNewArchive_Click;
            cmforlstsPDFs_NEW_ReAssignSystem.Click += cmforlstsPDFs_NEW_ReAssignSystem_Click;

            // Old PDFs list
            lstsPDFs.SelectionChanged += LstsPDFs_SelectionChanged;
            lstsPDFs.ContextMenuOpening += lstsPDFs_ContextMenuOpening;

            // PDF images
            zborder_NEW.MouseLeftButtonDown += zborder_NEW_MouseLeftButtonDown;
            // MouseLeftButtonDown bubbles. If the image sits inside its border, one click raises
            // both handlers unless the inner one sets Handled.
            imgPDF_NEW.MouseLeftButtonDown += imgPDF_NEW_MouseLeftButtonDown;
            zborder.MouseLeftButtonDown += zborder_MouseLeftButtonDown;
            imgPDF.MouseLeftButtonDown += imgPDF_MouseLeftButtonDown;

            // 3D view port
            grdMainViewPort.MouseMove += grdMainViewPort_MouseMove;
            grdMainViewPort.MouseDown += grdMainViewPort_MouseDown;
            grdMainViewPort.ContextMenuOpening += cmforMainViewPort_ContextMenuOpening;
            grdMainViewPort.MouseRightButtonUp += grdMainViewPort_MouseRightButtonUp;

            MainViewPort.MouseLeftButtonDown += MainViewPort_MouseLeftButtonDown;
            MainViewPort.MouseLeftButtonUp += MainViewPort_MouseLeftButtonUp;
            MainViewPort.MouseDoubleClick += MainViewPort_MouseDoubleClick;

            // View options
            chkViewCoord.Click += ChkViewCoord_Click;
            chkViewSDisplay.Click += chkViewSDisplay_Click;
            // ValueChanged fires for every change, including values set in code, so each of these
            // handlers also runs during programmatic updates.
            sldText.ValueChanged += sldText_ValueChanged;
            sldSupp.ValueChanged += sldSupp_ValueChanged;
            sldTransparency.ValueChanged += sldTransparency_ValueChanged;
            chkAutoZoom.Click += chkAutoZoom_Click;

            // Comparison list
            lstComparison.SelectionChanged += lstComparison_SelectionChanged;
            lstComparison.ContextMenuOpening += lstComparison_ContextMenuOpening;
        }

        private void BindCommand(int index, CanExecuteRoutedEventHandler canExecute, ExecutedRoutedEventHandler executed)
        {
            // An index outside CommandBindings returns without attaching anything. With 14
            // bindings, index 14 is skipped and its command gets no handlers, instead of the
            // indexer throwing.
            if (index < 0 || index >= this.CommandBindings.Count)
                return;

            CommandBinding binding = this.CommandBindings[index];
            // These handlers are added to any already on the binding, not swapped in for them.
            binding.CanExecute += canExecute;
            binding.Executed += executed;
        }

        #endregion
    }
}

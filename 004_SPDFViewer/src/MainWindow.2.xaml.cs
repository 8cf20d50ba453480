using RalleTro;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Office.CustomUI;
using DocumentFormat.OpenXml.Spreadsheet;
using HelixToolkit.Wpf;
using HelixToolkit.Wpf.SharpDX;
using IxMilia.Iges.Entities;
using IxMilia.Step;
using IxMilia.Step.Syntax;
using Microsoft.WindowsAPICodePack.Shell;
using OfficeOpenXml;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Font;
using sPDFCore;
using SPDFViewer.Properties;
using System;
using System.Collections.Concurrent;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using USCG_PDF;
using Visibility = System.Windows.Visibility;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Colors = System.Windows.Media.Colors;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using GroupBox = System.Windows.Controls.GroupBox;
using TextBox = System.Windows.Controls.TextBox;
using OxyPlot.Wpf.Shared;
using DotNetProjects.Input;
using OxyPlot.Wpf;
using OxyPlot.Series;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        internal FrmSPDFViewer wnd;

        // Main menu
        internal System.Windows.Controls.MenuItem mnuSelectsPDFs;
        internal System.Windows.Controls.MenuItem mnuSelectaFolderforsPDFs;
        internal System.Windows.Controls.MenuItem mnuSelectaFolderfromRecentlyUsed;
        internal System.Windows.Controls.MenuItem mnuRecentlyUsedFolder1;
        internal System.Windows.Controls.MenuItem mnuRecentlyUsedFolder2;
        internal System.Windows.Controls.MenuItem mnuRecentlyUsedFolder3;
        internal System.Windows.Controls.MenuItem mnuRecentlyUsedFolder4;
        internal System.Windows.Controls.MenuItem mnuRecentlyUsedFolder5;
        internal System.Windows.Controls.MenuItem mnuExtractC2ISOs;
        internal System.Windows.Controls.MenuItem mnuSelectIFCISOs;
        internal System.Windows.Controls.MenuItem mnuSelectaFolderforIFCISOs;
        internal System.Windows.Controls.MenuItem mnuImportSteelTable;
        internal System.Windows.Controls.MenuItem mnuExportSteelTable;
        internal System.Windows.Controls.MenuItem mnuImportModuleTable;
        internal System.Windows.Controls.MenuItem mnuExportModuleTable;
        internal System.Windows.Controls.MenuItem mnuCreateCheckPrint;
        internal System.Windows.Controls.MenuItem mnuExportIFC;
        internal System.Windows.Controls.MenuItem mnuExportsPDFList_All;
        internal System.Windows.Controls.MenuItem mnuExportsPDFList_Filetered;
        internal System.Windows.Controls.MenuItem mnuExportsPDFList_Selected;
        internal System.Windows.Controls.MenuItem mnuExportEngTagList;
        internal System.Windows.Controls.MenuItem mnuExportSpringList;
        internal System.Windows.Controls.MenuItem mnuExportNozzleList;
        internal System.Windows.Controls.MenuItem mnuExportAllTheLoads;
        internal System.Windows.Controls.MenuItem mnuExportCriticalLineList;
        internal System.Windows.Controls.MenuItem mnuTest;
        internal System.Windows.Controls.MenuItem mnuDB;
        internal System.Windows.Controls.MenuItem mnuRecreateDB;
        internal System.Windows.Controls.MenuItem mnuView_DesignvsStress;
        internal System.Windows.Controls.MenuItem mnuView_StressvsStress;
        internal System.Windows.Controls.MenuItem mnuView_DesignvsDesign;
        internal System.Windows.Controls.MenuItem mnuView_StressvsNEW;
        internal System.Windows.Controls.MenuItem mnuView_DesignvsNEW;
        internal System.Windows.Controls.MenuItem mnuView_IFCvsStress;
        internal System.Windows.Controls.MenuItem mnuView_IncludeOld;
        internal System.Windows.Controls.MenuItem mnuView_SGenM;
        internal System.Windows.Controls.MenuItem mnuView_Dim;
        internal System.Windows.Controls.MenuItem mnuView_ISOConnector;
        internal System.Windows.Controls.MenuItem mnuViewOption_ViewCoordinates;
        internal System.Windows.Controls.MenuItem mnuViewOption_SmartDisplay;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_Node;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_Load;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_Displ;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_NozzleSPad;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_Column;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_Dim;
        internal System.Windows.Controls.MenuItem mnuViewOption_Smart_HotDeformed;
        internal System.Windows.Controls.MenuItem mnuView_Reset;
        internal System.Windows.Controls.MenuItem mnuTools;
        internal System.Windows.Controls.MenuItem mnuOptions;
        internal System.Windows.Controls.MenuItem mnusPDFCreate;
        internal System.Windows.Controls.MenuItem mnuStructure;
        internal System.Windows.Controls.MenuItem mnuSystem;
        internal System.Windows.Controls.MenuItem mnuMangeNewsPDfs;
        internal System.Windows.Controls.MenuItem mnuMangeTower;
        internal System.Windows.Controls.MenuItem mnusDownloadLatest;
        internal System.Windows.Controls.MenuItem mnuGARNEMEX_SACE2;
        internal System.Windows.Controls.MenuItem mnuSuppLoadPlan;
        internal System.Windows.Controls.MenuItem mnuShowStatistics;

        // Layout grids
        internal System.Windows.Controls.Grid grdDivide2;
        internal System.Windows.Controls.RowDefinition rowHeight1;
        internal System.Windows.Controls.RowDefinition rowHeight2;
        internal System.Windows.Controls.RowDefinition rowHeight3;
        internal System.Windows.Controls.Grid grdDivide3;
        internal System.Windows.Controls.ColumnDefinition colWidth3;
        internal System.Windows.Controls.ColumnDefinition colWidth4;
        internal System.Windows.Controls.ColumnDefinition colWidth_Plot;
        internal System.Windows.Controls.RowDefinition rowHeight_ISO1;
        internal System.Windows.Controls.RowDefinition rowHeight_ISO2;
        internal System.Windows.Controls.ColumnDefinition colWidth_List1;
        internal System.Windows.Controls.ColumnDefinition colWidth_ISO1;

        // Search
        internal System.Windows.Controls.Grid grdSearch;
        internal System.Windows.Controls.AutoCompleteBox txtSearch;
        internal System.Windows.Controls.Button cmdRetrieve;

        // sPDF lists
        internal GroupBox grpsPDFs;
        internal System.Windows.Controls.TextBlock lblgrpsPDFsHeader;
        internal System.Windows.Controls.CheckBox chkgrpsPDFsHeaderperNodes;
        internal System.Windows.Controls.CheckBox chkShowOldNew;
        internal System.Windows.Controls.ListView lstsPDFs;
        internal System.Windows.Controls.ContextMenu cmforListPDFs;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_ShowC2ISO;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_RelocatedtoOld;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_RelocatedtoNewArchive;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_ExportsPDFList_All;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_ExportsPDFList_Filetered;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_ExportsPDFList_Selected;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_CopysPDF_Selected;
        internal System.Windows.Controls.ListView lstsPDFs_NEW;
        internal System.Windows.Controls.ContextMenu cmforlstsPDFs_NEW;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_NEW_ExportsPDFList_All;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_NEW_RelocatedtoNewArchive;
        internal System.Windows.Controls.ListView lstsPDFs_IFC;
        internal System.Windows.Controls.ContextMenu cmforlstsPDFs_IFC;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_IFC_ExportsPDFList_All;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_IFC_ExportsPDFList_Filetered;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_IFC_ExportsPDFList_Selected;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_IFC_Relocate;
        internal System.Windows.Controls.GridSplitter grdSplUp;
        internal RalleTro.ZoomBorder zborder;
        internal System.Windows.Controls.Image imgPDF;
        internal System.Windows.Controls.GridSplitter grdSplit_List;
        internal System.Windows.Controls.ColumnDefinition colWidth_List2;
        internal System.Windows.Controls.ColumnDefinition colWidth_ISO2;
        internal GroupBox grpsPDFs_Old;
        internal System.Windows.Controls.TextBlock lblnosPDF;
        internal System.Windows.Controls.ListView lstsPDFs_Old;
        internal System.Windows.Controls.ListView lstsPDFs_Stress;
        internal System.Windows.Controls.ContextMenu cmforlstsPDFs_Stress;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_Stress_Remove;
        internal System.Windows.Controls.ListView lstsPDFs_Design;
        internal RalleTro.ZoomBorder zborder_Old;
        internal System.Windows.Controls.Image imgPDF_Old;
        internal System.Windows.Controls.RowDefinition rowHeight_Comparison_Tbl;

        // 3D view port
        internal System.Windows.Controls.Grid grdMainViewPort;
        internal System.Windows.Controls.ContextMenu cmforMainViewPort;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_SetRotationCenter;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_CameraReset;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_ReCenter;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_ViewCoordinates;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_SmartDisplay;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_Node;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_Load;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_Displ;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_NozzleSPad;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_Column;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_Dim;
        internal System.Windows.Controls.MenuItem cmforMainViewPort_Smart_HotDeformed;
        internal HelixToolkit.Wpf.HelixViewport3D MainViewPort;
        internal HelixToolkit.Wpf.SortingVisual3D SortViewPort;

        // Support loads
        internal System.Windows.Controls.Border grpGARNEMEXSupportLoads;
        internal System.Windows.Controls.TextBlock txtVerticalLoadLabelforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHorizontalLoadLabelforSupportLoads;
        internal System.Windows.Controls.TextBlock txtOCCLoadLabelforSupportLoads;
        internal System.Windows.Controls.TextBlock txtNodeNoforSupportLoads;
        internal System.Windows.Controls.TextBlock txtVL_ERECcforSupportLoads;
        internal System.Windows.Controls.TextBlock txtVL_OPEforSupportLoads;
        internal System.Windows.Controls.TextBlock txtVL_TESTforSupportLoads;
        internal System.Windows.Controls.TextBlock txtVL_SUSforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHL_NSforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHL_EWforSupportLoads;
        internal System.Windows.Controls.TextBlock txtVL_OCCforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHL_OCCNSforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHL_OCCEWforSupportLoads;

        // View options
        internal GroupBox grpViewOption;
        internal System.Windows.Controls.CheckBox chkViewC2ISO;
        internal System.Windows.Controls.CheckBox chkView3D;
        internal System.Windows.Controls.CheckBox chkViewCoord;
        internal System.Windows.Controls.CheckBox chkViewSDisplay;
        internal System.Windows.Controls.CheckBox chkViewComparison;
        internal System.Windows.Controls.CheckBox chkViewOverwrappedElsOnly;
        internal System.Windows.Controls.Slider sldText;
        internal System.Windows.Controls.Slider sldSupp;
        internal System.Windows.Controls.Slider sldTransparency;
        internal System.Windows.Controls.GridSplitter grdSplit_Plot;
        internal System.Windows.Controls.CheckBox chkAutoZoom;

        // Comparison
        internal System.Windows.Controls.ListView lstComparison;
        internal System.Windows.Controls.MenuItem cmforlstComparison_Remove;
        internal System.Windows.Controls.GridView gvComparison;
        internal System.Windows.Controls.TextBlock lblComparison;

        // Stress results
        internal System.Windows.Controls.Grid grdStressResults;
        internal System.Windows.Controls.TextBlock txtsPDF_LINE_AREA;
        internal System.Windows.Controls.TextBlock txtsPDF_LINE_NO;
        internal System.Windows.Controls.TextBlock txtsPDF_PRJ_NAME;
        internal System.Windows.Controls.TextBlock txtsPDF_LINE_CLASS;
        internal System.Windows.Controls.TextBlock txtsPDF_NPS;
        internal System.Windows.Controls.TextBlock txtsPDF_DESIGNED_DATE;
        internal System.Windows.Controls.TextBlock txtsPDF_DGN_TEMP;
        internal System.Windows.Controls.TextBlock txtsPDF_DGN_PRESS;
        internal System.Windows.Controls.TextBlock txtsPDF_STRESSED_DATE;
        internal System.Windows.Controls.TextBlock txtsPDF_FROM;
        internal System.Windows.Controls.TextBlock txtsPDF_TO;
        internal System.Windows.Controls.TextBlock txtsPDF_STRESSED_BY;
        internal System.Windows.Controls.TextBlock txtsPDF_LINE_PID;
        internal System.Windows.Controls.TextBlock txtsPDF_Tags;
        internal System.Windows.Controls.TextBlock txtsPDF_STRESSFILE;
        internal System.Windows.Controls.TextBlock txtsPDF_COMPANY;

        // Element data
        internal GroupBox grpElementData;
        internal System.Windows.Controls.Grid grpElements;
        internal System.Windows.Controls.TextBlock txtEL_NPS;
        internal System.Windows.Controls.TextBlock lblEL_NODES;
        internal System.Windows.Controls.TextBlock txtEL_NODES;
        internal System.Windows.Controls.TextBlock lblEL_TAG;
        internal System.Windows.Controls.TextBlock txtEL_TAG;
        internal System.Windows.Controls.TextBlock txtEL_DX;
        internal System.Windows.Controls.TextBlock txtEL_DY;
        internal System.Windows.Controls.TextBlock txtEL_DZ;

        // Supports, displacements and coordinates
        internal GroupBox grpSupportData;
        internal System.Windows.Controls.TextBlock txtSupportNotes;
        internal GroupBox grpDisplacements;
        internal System.Windows.Controls.DataGrid grdDisplacements;
        internal GroupBox grpSupports;
        internal System.Windows.Controls.TextBlock txtSupport;
        internal System.Windows.Controls.DataGrid grdLoads;
        internal GroupBox grpCoordinates;
        internal System.Windows.Controls.TextBlock txtCoordinates;
        internal System.Windows.Controls.DataGrid grdCoordinates;

        /// <summary>
        /// Attaches both handlers to the window's existing command binding at the given position in
        /// CommandBindings. The binding is looked up by index, not by command, so the order of
        /// bindings declared for the window must match the indices used in ConnectLayoutEvents.
        /// </summary>
        private void HookCommandBinding(int index, CanExecuteRoutedEventHandler canExecute, ExecutedRoutedEventHandler executed)
        {
            // An index outside the collection is ignored silently rather than throwing. If a
            // binding is removed or the declared order shrinks, the later handlers are simply
            // never attached, and the command stays disabled because nothing sets CanExecute.
            if (index < 0 || index >= CommandBindings.Count)
                return;
            System.Windows.Input.CommandBinding binding = CommandBindings[index];
            // The handlers are added with +=, so calling this twice for the same index runs each
            // handler twice per execution. It should be called once per binding.
            binding.CanExecute += canExecute;
            binding.Executed += executed;
        }

        /// <summary>
        /// Wires every named control to its handler in one place, in code rather than through event
        /// attributes. It must run after the control fields are assigned, because any field still
        /// null here throws a NullReferenceException on the first += and leaves the remaining
        /// handlers unattached.
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // Window
            wnd = this;
            wnd.KeyDown += Window_KeyDown;
            wnd.Closing += Window_Closing;
            wnd.ContentRendered += Window_ContentRendered;

            // Window command bindings
            HookCommandBinding(0, ExitCommand_CanExecute, ExitCommand_Executed);
            HookCommandBinding(1, FindElementCommand_CanExecute, FindElementCommand_Executed);
            HookCommandBinding(2, ShowCoordinatesCommand_CanExecute, ShowCoordinatesCommand_Executed);
            HookCommandBinding(3, ShowNodesCommand_CanExecute, ShowNodesCommand_Executed);
            HookCommandBinding(4, ShowLoadsCommand_CanExecute, ShowLoadsCommand_Executed);
            HookCommandBinding(5, ShowDisplacementsCommand_CanExecute, ShowDisplacementsCommand_Executed);
            HookCommandBinding(6, ShowNozzleSPadsCommand_CanExecute, ShowNozzleSPadsCommand_Executed);
            HookCommandBinding(7, ShowColumnsCommand_CanExecute, ShowColumnsCommand_Executed);
            HookCommandBinding(8, ShowDimsforChangesCommand_CanExecute, ShowDimsforChangesCommand_Executed);
            HookCommandBinding(9, ShowHotDeformedCommand_CanExecute, ShowHotDeformedCommand_Executed);
            HookCommandBinding(10, IncreaseTextSizeCommand_CanExecute, IncreaseTextSizeCommand_Executed);
            HookCommandBinding(11, DecreaseTextSizeCommand_CanExecute, DecreaseTextSizeCommand_Executed);
            HookCommandBinding(12, IncreaseSuppSizeCommand_CanExecute, IncreaseSuppSizeCommand_Executed);
            HookCommandBinding(13, DecreaseSuppSizeCommand_CanExecute, DecreaseSuppSizeCommand_Executed);
            HookCommandBinding(14, DeleteaNewsPDFCommand_CanExecute, DeleteaNewsPDFCommand_Executed);
            HookCommandBinding(15, IncreaseTransparencyCommand_CanExecute, IncreaseTransparencyCommand_Executed);
            HookCommandBinding(16, DecreaseTransparencyCommand_CanExecute, DecreaseTransparencyCommand_Executed);

            // File menu
            if (mnuSelectsPDFs.Parent is System.Windows.Controls.MenuItem fileMenu)
                fileMenu.SubmenuOpened += MenuItem_SubmenuOpened;
            mnuSelectsPDFs.Click += MnuSelectsPDFs_Click;
            mnuSelectaFolderforsPDFs.Click += MnuSelectaFolderforsPDFs_Click;
            mnuSelectaFolderfromRecentlyUsed.SubmenuOpened += mnuSelectaFolderfromRecentlyUsed_SubmenuOpened;
            // All five recent-folder items share one handler, so that handler has to tell the
            // clicked item apart from the sender rather than from which subscription fired.
            mnuRecentlyUsedFolder1.Click += mnuRecentlyUsedFolder_Click;
            mnuRecentlyUsedFolder2.Click += mnuRecentlyUsedFolder_Click;
            mnuRecentlyUsedFolder3.Click += mnuRecentlyUsedFolder_Click;
            mnuRecentlyUsedFolder4.Click += mnuRecentlyUsedFolder_Click;
            mnuRecentlyUsedFolder5.Click += mnuRecentlyUsedFolder_Click;
            mnuExtractC2ISOs.Click += MnuExtractC2ISOs_Click;
            mnuSelectIFCISOs.Click += mnuSelectIFCISOs_Click;
            mnuSelectaFolderforIFCISOs.Click += MnuSelectaFolderforIFCISOs_Click;
            mnuImportSteelTable.Click += mnuImportSteelTable_Click;
            mnuExportSteelTable.Click += mnuExportSteelTable_Click;
            mnuImportModuleTable.Click += mnuImportModuleTable_Click;
            mnuExportModuleTable.Click += mnuExportModuleTable_Click;
            mnuCreateCheckPrint.Click += mnuCreateCheckPrint_Click;
            mnuExportIFC.Click += mnuExportIFC_Click;
            // The All, Filtered and Selected export items share one handler. The same handler is
            // also attached to the matching context-menu items on the main list, the new list and
            // the IFC list, so it has to work out the scope and the source list from the sender.
            mnuExportsPDFList_All.Click += mnuExportsPDFList_Click;
            mnuExportsPDFList_Filetered.Click += mnuExportsPDFList_Click;
            mnuExportsPDFList_Selected.Click += mnuExportsPDFList_Click;
            mnuExportEngTagList.Click += mnuExportEngTagList_Click;
            mnuExportSpringList.Click += mnuExportSpringList_Click;
            mnuExportNozzleList.Click += mnuExportNozzleList_Click;
            mnuExportAllTheLoads.Click += mnuExportAllTheLoads_Click;
            mnuExportCriticalLineList.Click += mnuExportCriticalLineList_Click;
            mnuTest.Click += mnuTest_Click;
            // mnuDB responds both to changes in its enabled state and to clicks. The
            // IsEnabledChanged handler also fires whenever a command or code changes IsEnabled,
            // not only on user action.
            mnuDB.IsEnabledChanged += MnuDB_IsEnabledChanged;
            mnuDB.Click += MnuDB_Click;
            mnuRecreateDB.Click += MnuRecreateDB_Click;

            // View menu
            mnuView_DesignvsStress.Click += ComparisonOption_Changed;
            mnuView_StressvsStress.Click += ComparisonOption_Changed;
            mnuView_DesignvsDesign.Click += ComparisonOption_Changed;
            mnuView_StressvsNEW.Click += ComparisonOption_Changed;
            mnuView_DesignvsNEW.Click += ComparisonOption_Changed;
            mnuView_IFCvsStress.Click += ComparisonOption_Changed;
            mnuView_IncludeOld.Click += MnuView_IncludeOld_Click;
            mnuView_SGenM.Click += MnuView_SGenM_Click;
            mnuView_Dim.Click += MnuView_Dim_Click;
            mnuView_ISOConnector.Click += MnuView_ISOConnector_Click;
            mnuView_Reset.Click += MnuView_Reset_Click;

            // Tools menu
            mnuTools.SubmenuOpened += mnuTools_SubmenuOpened;
            mnuOptions.Click += mnuOptions_Click;
            mnusPDFCreate.Click += MnusPDFCreate_Click;
            mnuStructure.Click += mnuStructure_Click;
            mnuSystem.Click += mnuSystem_Click;
            mnuMangeNewsPDfs.Click += mnuMangeNewsPDfs_Click;
            mnuMangeTower.Click += mnuMangeTower_Click;
            mnusDownloadLatest.Click += MnusDownloadLatest_Click;
            mnuGARNEMEX_SACE2.Click += mnuGARNEMEX_SACE2_Click;
            mnuSuppLoadPlan.Click += mnuSuppLoadPlan_Click;
            mnuShowStatistics.Click += MnuShowStatistics_Click;

            // Search
            txtSearch.KeyDown += TxtSearch_KeyDown;
            txtSearch.GotFocus += txtSearch_GotFocus;
            txtSearch.LostFocus += txtSearch_LostFocus;
            txtSearch.PreviewKeyDown += txtSearch_PreviewKeyDown;
            cmdRetrieve.Click += cmdRetrieve_Click;

            // sPDF list
            grpsPDFs.SizeChanged += GrpsPDFs_SizeChanged;
            chkgrpsPDFsHeaderperNodes.Click += chkgrpsPDFsHeaderperNodes_Click;
            chkShowOldNew.Click += chkShowOldNew_Click;
            lstsPDFs.SelectionChanged += LstsPDFs_SelectionChanged;
            lstsPDFs.ContextMenuOpening += lstsPDFs_ContextMenuOpening;
            // The drag-and-drop events are needed together. DragEnter and DragOver set the allowed
            // effect, and without them Drop is not raised for the list. AllowDrop on the list must
            // also be true for any of these to fire.
            lstsPDFs.DragEnter += lstsPDF_DragEnter;
            lstsPDFs.DragOver += lstsPDF_DragOver;
            lstsPDFs.Drop += lstsPDF_Drop;
            // The preview drag events tunnel and fire before the bubbling DragEnter, and
            // PreviewDragLeave is the only leave notification hooked. Any visual state set on
            // enter should be cleared there.
            lstsPDFs.PreviewDragEnter += lstsPDFs_PreviewDragEnter;
            lstsPDFs.PreviewDragLeave += lstsPDFs_PreviewDragLeave;
            cmforlstsPDFs_ShowC2ISO.Click += CmforlstsPDFs_ShowC2ISO_Click;
            cmforlstsPDFs_RelocatedtoOld.Click += cmforlstsPDFs_RelocatedtoOld_Click;
            cmforlstsPDFs_RelocatedtoNewArchive.Click += cmforlstsPDFs_RelocatedtoNewArchive_Click;
            cmforlstsPDFs_ExportsPDFList_All.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_ExportsPDFList_Filetered.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_ExportsPDFList_Selected.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_CopysPDF_Selected.Click += cmforlstsPDFs_CopysPDF_Selected_Click;

            // New sPDF list
            lstsPDFs_NEW.SelectionChanged += lstsPDFs_NEW_SelectionChanged;
            lstsPDFs_NEW.ContextMenuOpening += lstsPDFs_NEW_ContextMenuOpening;
            // The KeyDown handlers on the new, IFC and stress lists run on keys the ListView does
            // not already consume itself. Arrow and selection keys are handled by the control and
            // normally do not arrive here.
            lstsPDFs_NEW.KeyDown += lstsPDFs_NEW_KeyDown;
            cmforlstsPDFs_NEW_ExportsPDFList_All.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_NEW_RelocatedtoNewArchive.Click += cmforlstsPDFs_NEW_RelocatedtoNewArchive_Click;

            // IFC sPDF list
            lstsPDFs_IFC.SelectionChanged += lstsPDFs_IFC_SelectionChanged;
            lstsPDFs_IFC.ContextMenuOpening += lstsPDFs_IFC_ContextMenuOpening;
            lstsPDFs_IFC.KeyDown += lstsPDFs_IFC_KeyDown;
            cmforlstsPDFs_IFC_ExportsPDFList_All.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_IFC_ExportsPDFList_Filetered.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_IFC_ExportsPDFList_Selected.Click += mnuExportsPDFList_Click;
            cmforlstsPDFs_IFC_Relocate.Click += cmforlstsPDFs_IFC_Relocate_Click;

            // ISO images
            grdSplUp.DragCompleted += grdSplUp_DragCompleted;
            zborder.MouseLeftButtonDown += Zborder_MouseLeftButtonDown;
            imgPDF.MouseDown += imgPDF_MouseDown;

            // Old, stress and design lists
            lstsPDFs_Old.SelectionChanged += LstsPDFs_Old_SelectionChanged;
            lstsPDFs_Stress.SelectionChanged += lstsPDFs_Stress_SelectionChanged;
            lstsPDFs_Stress.KeyDown += lstsPDFs_Stress_KeyDown;
            lstsPDFs_Stress.ContextMenuOpening += lstsPDFs_Stress_ContextMenuOpening;
            cmforlstsPDFs_Stress_Remove.Click += cmforlstsPDFs_Stress_Remove_Click;
            lstsPDFs_Design.SelectionChanged += lstsPDFs_Design_SelectionChanged;
            zborder_Old.MouseLeftButtonDown += Zborder_Old_MouseLeftButtonDown;
            imgPDF_Old.MouseLeftButtonDown += imgPDF_Old_MouseLeftButtonDown;

            // 3D view port
            grdMainViewPort.MouseMove += grdMainViewPort_MouseMove;
            grdMainViewPort.MouseDown += grdMainViewPort_MouseDown;
            // The context menu and the right-button-up handler are attached to the grid
            // surrounding the viewport. Right-clicks inside MainViewPort bubble up to them unless
            // the viewport marks the event handled first.
            grdMainViewPort.ContextMenuOpening += cmforMainViewPort_ContextMenuOpening;
            grdMainViewPort.MouseRightButtonUp += grdMainViewPort_MouseRightButtonUp;
            cmforMainViewPort_SetRotationCenter.Click += cmforMainViewPort_SetRotationCenter_Click;
            cmforMainViewPort_CameraReset.Click += cmforMainViewPort_CameraReset_Click;
            cmforMainViewPort_ReCenter.Click += cmforMainViewPort_ReCenter_Click;
            // Left-button down, move and up on the viewport together form a press-drag-release
            // sequence. Removing one of them leaves the others working from stale state.
            MainViewPort.MouseLeftButtonDown += MainViewPort_MouseLeftButtonDown;
            // MouseDoubleClick is raised in addition to the two MouseLeftButtonDown events of a
            // double-click, so the single-click handler also runs for each press.
            MainViewPort.MouseDoubleClick += MainViewPort_MouseDoubleClick;
            MainViewPort.MouseMove += MainViewPort_MouseMove;
            MainViewPort.MouseLeftButtonUp += MainViewPort_MouseLeftButtonUp;
            // Loaded can fire more than once if the viewport is removed from and added back to the
            // visual tree, so work done in that handler may repeat.
            MainViewPort.Loaded += MainViewPort_Loaded;

            // View options
            chkViewC2ISO.Click += ChkViewC2ISO_Click;
            // The 3D checkbox deliberately reuses the View menu's SGenM handler, so the checkbox
            // and the menu item switch the same view.
            chkView3D.Click += MnuView_SGenM_Click;
            chkViewCoord.Click += ChkViewCoord_Click;
            chkViewSDisplay.Click += chkViewSDisplay_Click;
            chkViewComparison.Click += chkViewComparison_Click;
            chkViewOverwrappedElsOnly.Click += chkViewOverwrappedElsOnly_Click;
            // ValueChanged also fires when code assigns a slider Value, not only when the user
            // drags. Code that sets these sliders will re-enter their handlers.
            sldText.ValueChanged += sldText_ValueChanged;
            sldSupp.ValueChanged += sldSupp_ValueChanged;
            sldTransparency.ValueChanged += sldTransparency_ValueChanged;
            chkAutoZoom.Click += chkAutoZoom_Click;

            // Comparison
            lstComparison.SelectionChanged += lstComparison_SelectionChanged;
            lstComparison.ContextMenuOpening += lstComparison_ContextMenuOpening;
            cmforlstComparison_Remove.Click += cmforlstComparison_Remove_Click;
        }
    }
}

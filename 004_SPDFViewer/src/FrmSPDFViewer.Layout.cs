/*
 * Builds the main sPDF viewer window in code, with every control held in a field. InitializeLayout
 * runs CreateElements, BuildLayout and ConnectLayoutEvents in that order, and each step needs the
 * one before. BuildLayout sets the controls' text and nests them into grids. ConnectLayoutEvents
 * attaches handlers and also reaches some controls through the parents that BuildLayout set. The
 * result is a menu docked at the top over two rows: the sPDF lists with their ISO images above,
 * and the 3D viewport beside a scrolling data panel below, all under a wait overlay. Many rows and
 * panels start hidden or at zero size until handlers reveal them.
 */
using RalleTro;
using HelixToolkit.Wpf;
using SPDFViewer.Properties;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Visibility = System.Windows.Visibility;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Colors = System.Windows.Media.Colors;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using GroupBox = System.Windows.Controls.GroupBox;
using TextBox = System.Windows.Controls.TextBox;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmSPDFViewer.xaml
    /// </summary>
    public partial class FrmSPDFViewer : Window
    {
        /// <summary>
        /// wnd is set to this window at the start of ConnectLayoutEvents and is null until then, so
        /// code that reads wnd must run after that point.
        /// </summary>
        internal FrmSPDFViewer wnd;

        // Main menu
        internal System.Windows.Controls.MenuItem mnuSelectsPDFs;
        internal System.Windows.Controls.MenuItem mnuSelectaFolderforsPDFs;
        internal System.Windows.Controls.MenuItem mnuSelectaFolderfromRecentlyUsed;
        /// <summary>
        /// The five recent-folder items are fixed slots under mnuSelectaFolderfromRecentlyUsed.
        /// BuildLayout adds them without headers, and all five share mnuRecentlyUsedFolder_Click.
        /// </summary>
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
        /// <summary>
        /// mnuDB starts disabled. Re-Read DB is bound to its IsEnabled, and its IsEnabledChanged
        /// handler runs on every change, whatever causes it.
        /// </summary>
        internal System.Windows.Controls.MenuItem mnuDB;
        internal System.Windows.Controls.MenuItem mnuRecreateDB;
        /// <summary>
        /// The six comparison modes below are checkable items that share ComparisonOption_Changed.
        /// BuildLayout disables three of them at start.
        /// </summary>
        internal System.Windows.Controls.MenuItem mnuView_DesignvsStress;
        internal System.Windows.Controls.MenuItem mnuView_StressvsStress;
        internal System.Windows.Controls.MenuItem mnuView_DesignvsDesign;
        internal System.Windows.Controls.MenuItem mnuView_StressvsNEW;
        internal System.Windows.Controls.MenuItem mnuView_DesignvsNEW;
        internal System.Windows.Controls.MenuItem mnuView_IFCvsStress;
        internal System.Windows.Controls.MenuItem mnuView_IncludeOld;
        /// <summary>
        /// mnuView_SGenM and the chkView3D checkbox switch the same view, because both run
        /// MnuView_SGenM_Click.
        /// </summary>
        internal System.Windows.Controls.MenuItem mnuView_SGenM;
        internal System.Windows.Controls.MenuItem mnuView_Dim;
        internal System.Windows.Controls.MenuItem mnuView_ISOConnector;
        /// <summary>
        /// Each View-menu option here has a twin among the cmforMainViewPort_ items of the
        /// viewport's context menu. The twins carry the same command, so both follow one
        /// CanExecute.
        /// </summary>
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
        /// <summary>
        /// These are the rows of grdDivide2. rowHeight1 holds the lists, rowHeight2 holds the
        /// grdSplUp splitter at Auto height, and rowHeight3 holds the plot and data. Rows 1 and 3
        /// start with equal shares.
        /// </summary>
        internal System.Windows.Controls.RowDefinition rowHeight1;
        internal System.Windows.Controls.RowDefinition rowHeight2;
        internal System.Windows.Controls.RowDefinition rowHeight3;
        /// <summary>
        /// grdDivide3 places the plot, the grdSplit_Plot splitter and the data panel side by side,
        /// in colWidth_Plot, colWidth3 and colWidth4.
        /// </summary>
        internal System.Windows.Controls.Grid grdDivide3;
        internal System.Windows.Controls.ColumnDefinition colWidth3;
        internal System.Windows.Controls.ColumnDefinition colWidth4;
        internal System.Windows.Controls.ColumnDefinition colWidth_Plot;
        /// <summary>
        /// These are the rows of the lists grid: rowHeight_ISO1 for the latest lists and ISO,
        /// rowHeight_ISO2 for the old ones. ISO2 starts at zero stars, which hides the old row.
        /// </summary>
        internal System.Windows.Controls.RowDefinition rowHeight_ISO1;
        internal System.Windows.Controls.RowDefinition rowHeight_ISO2;
        /// <summary>
        /// colWidth_List1 and colWidth_List2 are the 320-pixel list columns. colWidth_ISO1 and
        /// colWidth_ISO2 hold the ISO images and take the remaining width.
        /// </summary>
        internal System.Windows.Controls.ColumnDefinition colWidth_List1;
        internal System.Windows.Controls.ColumnDefinition colWidth_ISO1;

        // Search
        internal System.Windows.Controls.Grid grdSearch;
        /// <summary>
        /// The search box sits in grdSearch's stretching column, with the Retrieve button in an
        /// Auto column to its right.
        /// </summary>
        internal System.Windows.Controls.AutoCompleteBox txtSearch;
        internal System.Windows.Controls.Button cmdRetrieve;

        // sPDF lists
        internal GroupBox grpsPDFs;
        internal System.Windows.Controls.TextBlock lblgrpsPDFsHeader;
        /// <summary>
        /// These checkboxes sit in the latest-sPDF group's header, in a horizontal row after
        /// lblgrpsPDFsHeader.
        /// </summary>
        internal System.Windows.Controls.CheckBox chkgrpsPDFsHeaderperNodes;
        internal System.Windows.Controls.CheckBox chkShowOldNew;
        /// <summary>
        /// lstsPDFs, lstsPDFs_NEW and lstsPDFs_IFC share one grid cell. Only lstsPDFs is visible at
        /// start, and visibility decides which list the user sees.
        /// </summary>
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
        /// <summary>
        /// zborder holds imgPDF and clips it to its bounds. zborder_Old does the same for
        /// imgPDF_Old.
        /// </summary>
        internal RalleTro.ZoomBorder zborder;
        internal System.Windows.Controls.Image imgPDF;
        internal System.Windows.Controls.GridSplitter grdSplit_List;
        internal System.Windows.Controls.ColumnDefinition colWidth_List2;
        internal System.Windows.Controls.ColumnDefinition colWidth_ISO2;
        internal GroupBox grpsPDFs_Old;
        /// <summary>
        /// lblnosPDF shares the old-list cell with the old, stress and design lists, and starts
        /// hidden.
        /// </summary>
        internal System.Windows.Controls.TextBlock lblnosPDF;
        internal System.Windows.Controls.ListView lstsPDFs_Old;
        internal System.Windows.Controls.ListView lstsPDFs_Stress;
        internal System.Windows.Controls.ContextMenu cmforlstsPDFs_Stress;
        internal System.Windows.Controls.MenuItem cmforlstsPDFs_Stress_Remove;
        internal System.Windows.Controls.ListView lstsPDFs_Design;
        internal RalleTro.ZoomBorder zborder_Old;
        internal System.Windows.Controls.Image imgPDF_Old;
        /// <summary>
        /// This is the height of the comparison list's row in the data panel. It starts at zero, so
        /// the list stays hidden until this height changes.
        /// </summary>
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
        /// <summary>
        /// SortViewPort is a Helix SortingVisual3D added as a child of MainViewPort. It orders its
        /// children by distance from the camera, which transparent models need to draw correctly.
        /// </summary>
        internal HelixToolkit.Wpf.HelixViewport3D MainViewPort;
        internal HelixToolkit.Wpf.SortingVisual3D SortViewPort;

        // Support loads
        internal System.Windows.Controls.Border grpGARNEMEXSupportLoads;
        internal GroupBox grpPelvaVelLoads;
        internal System.Windows.Controls.TextBlock txtVerticalLoadLabelforSupportLoads;
        internal System.Windows.Controls.TextBlock txtHorizontalLoadLabelforSupportLoads;
        internal System.Windows.Controls.TextBlock txtOCCLoadLabelforSupportLoads;
        /// <summary>
        /// These texts fill the 4 by 4 support-loads grid. The node number is at the top left, the
        /// three load labels run down column 0, and the value texts fill columns 1 to 3.
        /// </summary>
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
        /// <summary>
        /// The text and support size sliders run from 1 to 100 and start at 10. Transparency runs
        /// from 0 to 1 and starts at 0.
        /// </summary>
        internal System.Windows.Controls.Slider sldText;
        internal System.Windows.Controls.Slider sldSupp;
        internal System.Windows.Controls.Slider sldTransparency;
        internal System.Windows.Controls.GridSplitter grdSplit_Plot;
        internal System.Windows.Controls.CheckBox chkAutoZoom;

        // Comparison
        internal System.Windows.Controls.ListView lstComparison;
        /// <summary>
        /// This is the only item of the comparison list's context menu. That menu is built inline
        /// and has no field.
        /// </summary>
        internal System.Windows.Controls.MenuItem cmforlstComparison_Remove;
        /// <summary>
        /// gvComparison becomes lstComparison's View. No columns are added to it here.
        /// </summary>
        internal System.Windows.Controls.GridView gvComparison;
        internal System.Windows.Controls.TextBlock lblComparison;
        /// <summary>
        /// grdMsg is a half-transparent overlay stacked over the whole window content below the
        /// menu. It starts hidden.
        /// </summary>
        internal System.Windows.Controls.Grid grdMsg;

        // Stress results
        internal System.Windows.Controls.Grid grdStressResults;
        /// <summary>
        /// These are the value texts of the sPDF data panel. Field places each one behind a
        /// 110-pixel label.
        /// </summary>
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
        /// <summary>
        /// grpElements is the grid inside grpElementData that holds the element rows.
        /// </summary>
        internal System.Windows.Controls.Grid grpElements;
        internal System.Windows.Controls.TextBlock txtEL_NPS;
        /// <summary>
        /// The Nodes and Tag labels are stacked above their values, unlike the label-beside rows
        /// that Field builds.
        /// </summary>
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
        /// <summary>
        /// The three data grids are set read-only, with no automatically generated columns.
        /// </summary>
        internal System.Windows.Controls.DataGrid grdDisplacements;
        internal GroupBox grpSupports;
        internal System.Windows.Controls.TextBlock txtSupport;
        internal System.Windows.Controls.DataGrid grdLoads;
        internal GroupBox grpCoordinates;
        internal System.Windows.Controls.TextBlock txtCoordinates;
        internal System.Windows.Controls.DataGrid grdCoordinates;

        /// <summary>
        /// Builds the window's view in code: it creates every control of the field list, places
        /// them and wires them through ConnectLayoutEvents. The window's 17 command bindings come
        /// from FrmSPDFViewer.xaml, so this must run after InitializeComponent.
        /// </summary>
        private void InitializeLayout()
        {
            CreateElements();
            BuildLayout();
            ConnectLayoutEvents();
        }

        /// <summary>
        /// Creates every control of the field list, so that none is still null when BuildLayout
        /// and ConnectLayoutEvents read it.
        /// </summary>
        private void CreateElements()
        {
            // Each field gets exactly one new control here. A field left out would stay null, and
            // the first line in BuildLayout or ConnectLayoutEvents that uses it would throw a
            // NullReferenceException.
            mnuSelectsPDFs = new System.Windows.Controls.MenuItem(); mnuSelectaFolderforsPDFs = new System.Windows.Controls.MenuItem(); mnuSelectaFolderfromRecentlyUsed = new System.Windows.Controls.MenuItem();
            mnuRecentlyUsedFolder1 = new System.Windows.Controls.MenuItem(); mnuRecentlyUsedFolder2 = new System.Windows.Controls.MenuItem(); mnuRecentlyUsedFolder3 = new System.Windows.Controls.MenuItem();
            mnuRecentlyUsedFolder4 = new System.Windows.Controls.MenuItem(); mnuRecentlyUsedFolder5 = new System.Windows.Controls.MenuItem(); mnuExtractC2ISOs = new System.Windows.Controls.MenuItem();
            mnuSelectIFCISOs = new System.Windows.Controls.MenuItem(); mnuSelectaFolderforIFCISOs = new System.Windows.Controls.MenuItem(); mnuImportSteelTable = new System.Windows.Controls.MenuItem();
            mnuExportSteelTable = new System.Windows.Controls.MenuItem(); mnuImportModuleTable = new System.Windows.Controls.MenuItem(); mnuExportModuleTable = new System.Windows.Controls.MenuItem();
            mnuCreateCheckPrint = new System.Windows.Controls.MenuItem(); mnuExportIFC = new System.Windows.Controls.MenuItem(); mnuExportsPDFList_All = new System.Windows.Controls.MenuItem();
            mnuExportsPDFList_Filetered = new System.Windows.Controls.MenuItem(); mnuExportsPDFList_Selected = new System.Windows.Controls.MenuItem(); mnuExportEngTagList = new System.Windows.Controls.MenuItem();
            mnuExportSpringList = new System.Windows.Controls.MenuItem(); mnuExportNozzleList = new System.Windows.Controls.MenuItem(); mnuExportAllTheLoads = new System.Windows.Controls.MenuItem();
            mnuExportCriticalLineList = new System.Windows.Controls.MenuItem(); mnuTest = new System.Windows.Controls.MenuItem(); mnuDB = new System.Windows.Controls.MenuItem();
            mnuRecreateDB = new System.Windows.Controls.MenuItem(); mnuView_DesignvsStress = new System.Windows.Controls.MenuItem(); mnuView_StressvsStress = new System.Windows.Controls.MenuItem();
            mnuView_DesignvsDesign = new System.Windows.Controls.MenuItem(); mnuView_StressvsNEW = new System.Windows.Controls.MenuItem(); mnuView_DesignvsNEW = new System.Windows.Controls.MenuItem();
            mnuView_IFCvsStress = new System.Windows.Controls.MenuItem(); mnuView_IncludeOld = new System.Windows.Controls.MenuItem(); mnuView_SGenM = new System.Windows.Controls.MenuItem();
            mnuView_Dim = new System.Windows.Controls.MenuItem(); mnuView_ISOConnector = new System.Windows.Controls.MenuItem(); mnuViewOption_ViewCoordinates = new System.Windows.Controls.MenuItem();
            mnuViewOption_SmartDisplay = new System.Windows.Controls.MenuItem(); mnuViewOption_Smart_Node = new System.Windows.Controls.MenuItem(); mnuViewOption_Smart_Load = new System.Windows.Controls.MenuItem();
            mnuViewOption_Smart_Displ = new System.Windows.Controls.MenuItem(); mnuViewOption_Smart_NozzleSPad = new System.Windows.Controls.MenuItem(); mnuViewOption_Smart_Column = new System.Windows.Controls.MenuItem();
            mnuViewOption_Smart_Dim = new System.Windows.Controls.MenuItem(); mnuViewOption_Smart_HotDeformed = new System.Windows.Controls.MenuItem(); mnuView_Reset = new System.Windows.Controls.MenuItem();
            mnuTools = new System.Windows.Controls.MenuItem(); mnuOptions = new System.Windows.Controls.MenuItem(); mnusPDFCreate = new System.Windows.Controls.MenuItem();
            mnuStructure = new System.Windows.Controls.MenuItem(); mnuSystem = new System.Windows.Controls.MenuItem(); mnuMangeNewsPDfs = new System.Windows.Controls.MenuItem();
            mnuMangeTower = new System.Windows.Controls.MenuItem(); mnusDownloadLatest = new System.Windows.Controls.MenuItem(); mnuGARNEMEX_SACE2 = new System.Windows.Controls.MenuItem();
            // The grids and the row and column definitions are created empty. BuildLayout gives
            // them their sizes and adds them to their parents.
            mnuSuppLoadPlan = new System.Windows.Controls.MenuItem(); mnuShowStatistics = new System.Windows.Controls.MenuItem(); grdDivide2 = new System.Windows.Controls.Grid();
            rowHeight1 = new System.Windows.Controls.RowDefinition(); rowHeight2 = new System.Windows.Controls.RowDefinition(); rowHeight3 = new System.Windows.Controls.RowDefinition();
            grdDivide3 = new System.Windows.Controls.Grid(); colWidth3 = new System.Windows.Controls.ColumnDefinition(); colWidth4 = new System.Windows.Controls.ColumnDefinition();
            colWidth_Plot = new System.Windows.Controls.ColumnDefinition(); rowHeight_ISO1 = new System.Windows.Controls.RowDefinition(); rowHeight_ISO2 = new System.Windows.Controls.RowDefinition();
            colWidth_List1 = new System.Windows.Controls.ColumnDefinition(); colWidth_ISO1 = new System.Windows.Controls.ColumnDefinition(); grdSearch = new System.Windows.Controls.Grid();
            txtSearch = new System.Windows.Controls.AutoCompleteBox(); cmdRetrieve = new System.Windows.Controls.Button(); grpsPDFs = new GroupBox();
            lblgrpsPDFsHeader = new System.Windows.Controls.TextBlock(); chkgrpsPDFsHeaderperNodes = new System.Windows.Controls.CheckBox(); chkShowOldNew = new System.Windows.Controls.CheckBox();
            lstsPDFs = new System.Windows.Controls.ListView(); cmforListPDFs = new System.Windows.Controls.ContextMenu(); cmforlstsPDFs_ShowC2ISO = new System.Windows.Controls.MenuItem();
            cmforlstsPDFs_RelocatedtoOld = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_RelocatedtoNewArchive = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_ExportsPDFList_All = new System.Windows.Controls.MenuItem();
            cmforlstsPDFs_ExportsPDFList_Filetered = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_ExportsPDFList_Selected = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_CopysPDF_Selected = new System.Windows.Controls.MenuItem();
            lstsPDFs_NEW = new System.Windows.Controls.ListView(); cmforlstsPDFs_NEW = new System.Windows.Controls.ContextMenu(); cmforlstsPDFs_NEW_ExportsPDFList_All = new System.Windows.Controls.MenuItem();
            cmforlstsPDFs_NEW_RelocatedtoNewArchive = new System.Windows.Controls.MenuItem(); lstsPDFs_IFC = new System.Windows.Controls.ListView(); cmforlstsPDFs_IFC = new System.Windows.Controls.ContextMenu();
            cmforlstsPDFs_IFC_ExportsPDFList_All = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_IFC_ExportsPDFList_Filetered = new System.Windows.Controls.MenuItem(); cmforlstsPDFs_IFC_ExportsPDFList_Selected = new System.Windows.Controls.MenuItem();
            cmforlstsPDFs_IFC_Relocate = new System.Windows.Controls.MenuItem(); grdSplUp = new System.Windows.Controls.GridSplitter(); zborder = new RalleTro.ZoomBorder();
            imgPDF = new System.Windows.Controls.Image(); grdSplit_List = new System.Windows.Controls.GridSplitter(); colWidth_List2 = new System.Windows.Controls.ColumnDefinition();
            colWidth_ISO2 = new System.Windows.Controls.ColumnDefinition(); grpsPDFs_Old = new GroupBox(); lblnosPDF = new System.Windows.Controls.TextBlock();
            lstsPDFs_Old = new System.Windows.Controls.ListView(); lstsPDFs_Stress = new System.Windows.Controls.ListView(); cmforlstsPDFs_Stress = new System.Windows.Controls.ContextMenu();
            cmforlstsPDFs_Stress_Remove = new System.Windows.Controls.MenuItem(); lstsPDFs_Design = new System.Windows.Controls.ListView(); zborder_Old = new RalleTro.ZoomBorder();
            imgPDF_Old = new System.Windows.Controls.Image(); rowHeight_Comparison_Tbl = new System.Windows.Controls.RowDefinition(); grdMainViewPort = new System.Windows.Controls.Grid();
            cmforMainViewPort = new System.Windows.Controls.ContextMenu(); cmforMainViewPort_SetRotationCenter = new System.Windows.Controls.MenuItem(); cmforMainViewPort_CameraReset = new System.Windows.Controls.MenuItem();
            cmforMainViewPort_ReCenter = new System.Windows.Controls.MenuItem(); cmforMainViewPort_ViewCoordinates = new System.Windows.Controls.MenuItem(); cmforMainViewPort_SmartDisplay = new System.Windows.Controls.MenuItem();
            cmforMainViewPort_Smart_Node = new System.Windows.Controls.MenuItem(); cmforMainViewPort_Smart_Load = new System.Windows.Controls.MenuItem(); cmforMainViewPort_Smart_Displ = new System.Windows.Controls.MenuItem();
            cmforMainViewPort_Smart_NozzleSPad = new System.Windows.Controls.MenuItem(); cmforMainViewPort_Smart_Column = new System.Windows.Controls.MenuItem(); cmforMainViewPort_Smart_Dim = new System.Windows.Controls.MenuItem();
            // SortViewPort is created apart from MainViewPort. BuildLayout later adds it to
            // MainViewPort's children.
            cmforMainViewPort_Smart_HotDeformed = new System.Windows.Controls.MenuItem(); MainViewPort = new HelixToolkit.Wpf.HelixViewport3D(); SortViewPort = new HelixToolkit.Wpf.SortingVisual3D();
            grpGARNEMEXSupportLoads = new System.Windows.Controls.Border(); grpPelvaVelLoads = new GroupBox(); txtVerticalLoadLabelforSupportLoads = new System.Windows.Controls.TextBlock();
            txtHorizontalLoadLabelforSupportLoads = new System.Windows.Controls.TextBlock(); txtOCCLoadLabelforSupportLoads = new System.Windows.Controls.TextBlock(); txtNodeNoforSupportLoads = new System.Windows.Controls.TextBlock();
            txtVL_ERECcforSupportLoads = new System.Windows.Controls.TextBlock(); txtVL_OPEforSupportLoads = new System.Windows.Controls.TextBlock(); txtVL_TESTforSupportLoads = new System.Windows.Controls.TextBlock();
            txtVL_SUSforSupportLoads = new System.Windows.Controls.TextBlock(); txtHL_NSforSupportLoads = new System.Windows.Controls.TextBlock(); txtHL_EWforSupportLoads = new System.Windows.Controls.TextBlock();
            txtVL_OCCforSupportLoads = new System.Windows.Controls.TextBlock(); txtHL_OCCNSforSupportLoads = new System.Windows.Controls.TextBlock(); txtHL_OCCEWforSupportLoads = new System.Windows.Controls.TextBlock();
            grpViewOption = new GroupBox(); chkViewC2ISO = new System.Windows.Controls.CheckBox(); chkView3D = new System.Windows.Controls.CheckBox();
            chkViewCoord = new System.Windows.Controls.CheckBox(); chkViewSDisplay = new System.Windows.Controls.CheckBox(); chkViewComparison = new System.Windows.Controls.CheckBox();
            chkViewOverwrappedElsOnly = new System.Windows.Controls.CheckBox(); sldText = new System.Windows.Controls.Slider(); sldSupp = new System.Windows.Controls.Slider();
            sldTransparency = new System.Windows.Controls.Slider(); grdSplit_Plot = new System.Windows.Controls.GridSplitter(); chkAutoZoom = new System.Windows.Controls.CheckBox();
            // lstComparison gets its View and its context menu in BuildLayout. Only the Remove
            // item and the GridView are kept in fields.
            lstComparison = new System.Windows.Controls.ListView(); cmforlstComparison_Remove = new System.Windows.Controls.MenuItem(); gvComparison = new System.Windows.Controls.GridView();
            lblComparison = new System.Windows.Controls.TextBlock(); grdMsg = new System.Windows.Controls.Grid(); grdStressResults = new System.Windows.Controls.Grid();
            txtsPDF_LINE_AREA = new System.Windows.Controls.TextBlock(); txtsPDF_LINE_NO = new System.Windows.Controls.TextBlock(); txtsPDF_PRJ_NAME = new System.Windows.Controls.TextBlock();
            txtsPDF_LINE_CLASS = new System.Windows.Controls.TextBlock(); txtsPDF_NPS = new System.Windows.Controls.TextBlock(); txtsPDF_DESIGNED_DATE = new System.Windows.Controls.TextBlock();
            txtsPDF_DGN_TEMP = new System.Windows.Controls.TextBlock(); txtsPDF_DGN_PRESS = new System.Windows.Controls.TextBlock(); txtsPDF_STRESSED_DATE = new System.Windows.Controls.TextBlock();
            txtsPDF_FROM = new System.Windows.Controls.TextBlock(); txtsPDF_TO = new System.Windows.Controls.TextBlock(); txtsPDF_STRESSED_BY = new System.Windows.Controls.TextBlock();
            txtsPDF_LINE_PID = new System.Windows.Controls.TextBlock(); txtsPDF_Tags = new System.Windows.Controls.TextBlock(); txtsPDF_STRESSFILE = new System.Windows.Controls.TextBlock();
            txtsPDF_COMPANY = new System.Windows.Controls.TextBlock(); grpElementData = new GroupBox(); grpElements = new System.Windows.Controls.Grid();
            txtEL_NPS = new System.Windows.Controls.TextBlock(); lblEL_NODES = new System.Windows.Controls.TextBlock(); txtEL_NODES = new System.Windows.Controls.TextBlock();
            lblEL_TAG = new System.Windows.Controls.TextBlock(); txtEL_TAG = new System.Windows.Controls.TextBlock(); txtEL_DX = new System.Windows.Controls.TextBlock();
            txtEL_DY = new System.Windows.Controls.TextBlock(); txtEL_DZ = new System.Windows.Controls.TextBlock(); grpSupportData = new GroupBox();
            txtSupportNotes = new System.Windows.Controls.TextBlock(); grpDisplacements = new GroupBox(); grdDisplacements = new System.Windows.Controls.DataGrid();
            grpSupports = new GroupBox(); txtSupport = new System.Windows.Controls.TextBlock(); grdLoads = new System.Windows.Controls.DataGrid();
            // Row and column definitions derive from FrameworkContentElement, not
            // FrameworkElement. The naming loop after these lines therefore skips them, as it
            // skips any field that is still null.
            grpCoordinates = new GroupBox(); txtCoordinates = new System.Windows.Controls.TextBlock(); grdCoordinates = new System.Windows.Controls.DataGrid();

            // Each control takes its field's name, as x:Name gives it in a XAML view; handlers
            // tell their senders apart by these names.
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                if (f.GetValue(this) is FrameworkElement fe && fe.Name == "") fe.Name = f.Name;
        }

        /// <summary>Sets a menu item's header (and command) and adds its sub-items.</summary>
        private static System.Windows.Controls.MenuItem Item(System.Windows.Controls.MenuItem item, string header, params object[] children)
        {
            // Children are appended in argument order, so the menu shows them as listed, and a
            // child may be a menu item or a separator. WPF throws if an item that already has a
            // parent is added again, so each field item can be placed in only one menu.
            item.Header = header;
            foreach (object child in children) item.Items.Add(child);
            return item;
        }

        /// <summary>
        /// A call whose third argument is an ICommand binds here rather than to the params
        /// overload, because C# prefers an overload that applies without expanding params.
        /// </summary>
        private static System.Windows.Controls.MenuItem Item(System.Windows.Controls.MenuItem item, string header, ICommand command)
        {
            item.Header = header;
            // A menu item with a command takes its enabled state from that command's CanExecute.
            // These items are therefore enabled only when a command binding up the tree allows it.
            item.Command = command;
            return item;
        }

        /// <summary>Places a control in a grid cell.</summary>
        private static T Cell<T>(T element, int row, int column = 0) where T : UIElement
        {
            // Grid.SetRow and SetColumn only set attached values, which take effect once the
            // element is a child of a Grid. The element is returned so it can be added inline.
            System.Windows.Controls.Grid.SetRow(element, row);
            System.Windows.Controls.Grid.SetColumn(element, column);
            return element;
        }

        private static System.Windows.Controls.StackPanel Stack(params UIElement[] children)
        {
            // A new StackPanel stacks vertically. Field and the group header switch their panels
            // to horizontal afterwards.
            var panel = new System.Windows.Controls.StackPanel();
            foreach (UIElement child in children) panel.Children.Add(child);
            return panel;
        }

        /// <summary>A label and its value text in one row.</summary>
        private static System.Windows.Controls.StackPanel Field(string label, System.Windows.Controls.TextBlock value)
        {
            // The fixed width of 110 keeps the values of successive Field rows lined up in one
            // column.
            var panel = Stack(new System.Windows.Controls.TextBlock { Text = label, Width = 110 }, value);
            panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
            return panel;
        }

        private void BuildLayout()
        {
            // Because the window opens maximized, Width and Height matter only once the user
            // restores it.
            Title = "sPDFViewer";
            Width = 1400; Height = 900;
            WindowState = WindowState.Maximized;

            // Main menu
            var mnuFile = Item(new System.Windows.Controls.MenuItem(), "_File",
                Item(mnuSelectsPDFs, "Select _sPDFs..."),
                Item(mnuSelectaFolderforsPDFs, "Select a _Folder for sPDFs..."),
                Item(mnuSelectaFolderfromRecentlyUsed, "_Recently Used Folders",
                    mnuRecentlyUsedFolder1, mnuRecentlyUsedFolder2, mnuRecentlyUsedFolder3, mnuRecentlyUsedFolder4, mnuRecentlyUsedFolder5),
                new System.Windows.Controls.Separator(),
                Item(mnuExtractC2ISOs, "E_xtract C2 ISOs..."),
                Item(mnuSelectIFCISOs, "Select _IFC ISOs..."),
                Item(mnuSelectaFolderforIFCISOs, "Select a Folder for IFC ISOs..."),
                new System.Windows.Controls.Separator(),
                Item(mnuImportSteelTable, "Import Steel Table..."),
                Item(mnuExportSteelTable, "Export Steel Table..."),
                Item(mnuImportModuleTable, "Import Module Table..."),
                Item(mnuExportModuleTable, "Export Module Table..."),
                new System.Windows.Controls.Separator(),
                Item(mnuCreateCheckPrint, "Create _Check Print..."),
                Item(mnuExportIFC, "Export IF_C..."),
                Item(new System.Windows.Controls.MenuItem(), "Export sPDF _List",
                    Item(mnuExportsPDFList_All, "All"), Item(mnuExportsPDFList_Filetered, "Filtered"), Item(mnuExportsPDFList_Selected, "Selected")),
                Item(mnuExportEngTagList, "Export _Eng. Tag List..."),
                Item(mnuExportSpringList, "Export Spring List..."),
                Item(mnuExportNozzleList, "Export Nozzle List..."),
                Item(mnuExportAllTheLoads, "Export All the Loads..."),
                Item(mnuExportCriticalLineList, "Export Critical Line List..."),
                new System.Windows.Controls.Separator(),
                Item(mnuTest, "Test"),
                Item(new System.Windows.Controls.MenuItem(), "E_xit", RalleTro.Tools.MyCommands.Exit));
            // Re-Read DB, like Re-Create DB, is enabled with the DB menu, once a folder has been read.
            var mnuRereadDB = Item(new System.Windows.Controls.MenuItem(), "Re-R_ead DB");
            // mnuRereadDB is a local variable, not a field, so its Click handler is attached here.
            // ConnectLayoutEvents has no way to reach it.
            mnuRereadDB.Click += MnuRereadDB_Click;
            // nameof(IsEnabled) only supplies the property name. The binding reads that property
            // on mnuDB, its Source, so enabling or disabling mnuDB does the same to this item.
            mnuRereadDB.SetBinding(UIElement.IsEnabledProperty, new System.Windows.Data.Binding(nameof(IsEnabled)) { Source = mnuDB });
            var mnuDatabase = Item(new System.Windows.Controls.MenuItem(), "_Database",
                Item(mnuDB, "_Update DB"),
                mnuRereadDB,
                Item(mnuRecreateDB, "_Re-Create DB"));
            // The items that a read of sPDFs enables (UpdateCompanynNorthDirnETC) start disabled.
            foreach (var m in new[] { mnuDB, mnuRecreateDB, mnuExtractC2ISOs, mnuStructure, mnuSystem, mnuView_IncludeOld, mnuView_DesignvsStress, mnuView_DesignvsDesign, mnuView_StressvsStress })
                m.IsEnabled = false;
            // A checkable item flips its own IsChecked on each click without code. WPF does not
            // group such items, so several of these can be checked at once unless a handler clears
            // the others.
            foreach (var m in new[] { mnuView_DesignvsStress, mnuView_StressvsStress, mnuView_DesignvsDesign, mnuView_StressvsNEW,
                                      mnuView_DesignvsNEW, mnuView_IFCvsStress, mnuView_IncludeOld, mnuView_SGenM, mnuView_Dim, mnuView_ISOConnector })
                m.IsCheckable = true;
            // The seven Smart Display items here carry the same commands as their twins in the
            // viewport's context menu, so both menus enable and act alike.
            var mnuView = Item(new System.Windows.Controls.MenuItem(), "_View",
                Item(mnuView_DesignvsStress, "Design vs Stress"),
                Item(mnuView_StressvsStress, "Stress vs Stress"),
                Item(mnuView_DesignvsDesign, "Design vs Design"),
                Item(mnuView_StressvsNEW, "Stress vs NEW"),
                Item(mnuView_DesignvsNEW, "Design vs NEW"),
                Item(mnuView_IFCvsStress, "IFC vs Stress"),
                new System.Windows.Controls.Separator(),
                Item(mnuView_IncludeOld, "Include Old sPDFs"),
                Item(mnuView_SGenM, "3D Model (S-Gen)"),
                Item(mnuView_Dim, "Dimensions"),
                Item(mnuView_ISOConnector, "ISO Connectors"),
                new System.Windows.Controls.Separator(),
                Item(mnuViewOption_ViewCoordinates, "Show A_xis Lines", RalleTro.Tools.MyCommands.ShowCoordinates),
                Item(mnuViewOption_SmartDisplay, "Smart Display",
                    Item(mnuViewOption_Smart_Node, "Show Nodes", RalleTro.Tools.MyCommands.ShowNodes),
                    Item(mnuViewOption_Smart_Load, "Show Loads", RalleTro.Tools.MyCommands.ShowLoads),
                    Item(mnuViewOption_Smart_Displ, "Show Displacements", RalleTro.Tools.MyCommands.ShowDisplacements),
                    Item(mnuViewOption_Smart_NozzleSPad, "Show Nozzle Pads", RalleTro.Tools.MyCommands.ShowNozzleSPads),
                    Item(mnuViewOption_Smart_Column, "Show Columns", RalleTro.Tools.MyCommands.ShowColumns),
                    Item(mnuViewOption_Smart_Dim, "Show Dims", RalleTro.Tools.MyCommands.ShowDimsforChanges),
                    Item(mnuViewOption_Smart_HotDeformed, "Show Deformed Piping", RalleTro.Tools.MyCommands.ShowHotDeformed)),
                Item(mnuView_Reset, "_Reset View"));
            // mnuTools is a field, so the returned item is not kept. This call only sets its
            // header and fills it.
            Item(mnuTools, "_Tools",
                Item(mnuOptions, "_Options..."),
                Item(mnusPDFCreate, "_Create sPDFs..."),
                new System.Windows.Controls.Separator(),
                Item(mnuSystem, "Merged View by S_ystem..."),
                Item(mnuStructure, "Merged View by S_tructure..."),
                Item(mnuMangeNewsPDfs, "Manage _NEW sPDFs..."),
                Item(mnuMangeTower, "Manage _Tower..."),
                new System.Windows.Controls.Separator(),
                Item(mnuSuppLoadPlan, "Support _Load Plan..."),
                Item(mnuShowStatistics, "_Statistics..."),
                Item(mnuGARNEMEX_SACE2, "SACE2..."),
                new System.Windows.Controls.Separator(),
                Item(mnusDownloadLatest, "_Download the Latest Version"));
            // Only these four top-level menus go on the menu bar. Every other item is reached
            // through them.
            var menu = new System.Windows.Controls.Menu();
            foreach (var m in new[] { mnuFile, mnuDatabase, mnuView, mnuTools }) menu.Items.Add(m);
            // The menu docks at the top of root. grdWindow is added after it and fills the rest,
            // because a DockPanel's last child fills by default.
            System.Windows.Controls.DockPanel.SetDock(menu, System.Windows.Controls.Dock.Top);

            // Search
            grdSearch.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            // The first column keeps the default star width, so the search box stretches and
            // Retrieve takes only the width of its content.
            grdSearch.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = GridLength.Auto });
            cmdRetrieve.Content = "Retrieve";
            grdSearch.Children.Add(Cell(txtSearch, 0, 0));
            grdSearch.Children.Add(Cell(cmdRetrieve, 0, 1));

            // sPDF lists: the latest, NEW and IFC lists share one place, and so do the old, stress
            // and design lists; the view mode shows one of each.
            lstsPDFs.AllowDrop = true;
            // Extended selection lets Shift and Ctrl pick several sPDFs in the latest and NEW
            // lists. The other lists stay single-select.
            lstsPDFs.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            lstsPDFs_NEW.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
            foreach (var list in new[] { lstsPDFs, lstsPDFs_NEW, lstsPDFs_Old, lstsPDFs_Stress, lstsPDFs_Design })
                list.DisplayMemberPath = "Name_sPDF2";
            lstsPDFs_IFC.DisplayMemberPath = "Name_PDF2";
            // These lists are Hidden, not removed, so they stay in the shared cell under the
            // visible list until their visibility switches.
            lstsPDFs_NEW.Visibility = Visibility.Hidden;
            lstsPDFs_IFC.Visibility = Visibility.Hidden;
            lstsPDFs_Stress.Visibility = Visibility.Hidden;
            lstsPDFs_Design.Visibility = Visibility.Hidden;
            Item(cmforlstsPDFs_ShowC2ISO, "Show C2 ISO");
            Item(cmforlstsPDFs_RelocatedtoOld, "Relocate to OLD");
            Item(cmforlstsPDFs_RelocatedtoNewArchive, "Relocate to NEW Archive");
            Item(cmforlstsPDFs_ExportsPDFList_All, "Export sPDF List: All");
            Item(cmforlstsPDFs_ExportsPDFList_Filetered, "Export sPDF List: Filtered");
            Item(cmforlstsPDFs_ExportsPDFList_Selected, "Export sPDF List: Selected");
            Item(cmforlstsPDFs_CopysPDF_Selected, "Copy Selected sPDFs...");
            // The context menu shows its items in the order of this array.
            foreach (var m in new[] { cmforlstsPDFs_ShowC2ISO, cmforlstsPDFs_RelocatedtoOld, cmforlstsPDFs_RelocatedtoNewArchive,
                                      cmforlstsPDFs_ExportsPDFList_All, cmforlstsPDFs_ExportsPDFList_Filetered,
                                      cmforlstsPDFs_ExportsPDFList_Selected, cmforlstsPDFs_CopysPDF_Selected })
                cmforListPDFs.Items.Add(m);
            lstsPDFs.ContextMenu = cmforListPDFs;
            cmforlstsPDFs_NEW.Items.Add(Item(cmforlstsPDFs_NEW_ExportsPDFList_All, "Export sPDF List: All"));
            cmforlstsPDFs_NEW.Items.Add(Item(cmforlstsPDFs_NEW_RelocatedtoNewArchive, "Relocate to NEW Archive"));
            // Delete sPDF has no field. It carries the DeleteaNewsPDF command, so its enabled
            // state follows that command's CanExecute.
            cmforlstsPDFs_NEW.Items.Add(Item(new System.Windows.Controls.MenuItem(), "Delete sPDF", RalleTro.Tools.MyCommands.DeleteaNewsPDF));
            lstsPDFs_NEW.ContextMenu = cmforlstsPDFs_NEW;
            cmforlstsPDFs_IFC.Items.Add(Item(cmforlstsPDFs_IFC_ExportsPDFList_All, "Export List: All"));
            cmforlstsPDFs_IFC.Items.Add(Item(cmforlstsPDFs_IFC_ExportsPDFList_Filetered, "Export List: Filtered"));
            cmforlstsPDFs_IFC.Items.Add(Item(cmforlstsPDFs_IFC_ExportsPDFList_Selected, "Export List: Selected"));
            cmforlstsPDFs_IFC.Items.Add(Item(cmforlstsPDFs_IFC_Relocate, "Relocate"));
            lstsPDFs_IFC.ContextMenu = cmforlstsPDFs_IFC;
            cmforlstsPDFs_Stress.Items.Add(Item(cmforlstsPDFs_Stress_Remove, "Remove"));
            lstsPDFs_Stress.ContextMenu = cmforlstsPDFs_Stress;

            lblgrpsPDFsHeader.Text = "Latest sPDFs";
            chkgrpsPDFsHeaderperNodes.Content = "per Nodes";
            chkShowOldNew.Content = "Old/New";
            var header = Stack(lblgrpsPDFsHeader, chkgrpsPDFsHeaderperNodes, chkShowOldNew);
            header.Orientation = System.Windows.Controls.Orientation.Horizontal;
            grpsPDFs.Header = header;
            // listsLatest has no rows or columns, so its three lists fill the same cell on top of
            // one another, and only visibility sets them apart.
            var listsLatest = new System.Windows.Controls.Grid();
            foreach (UIElement list in new UIElement[] { lstsPDFs, lstsPDFs_NEW, lstsPDFs_IFC }) listsLatest.Children.Add(list);
            var listsPanel = new System.Windows.Controls.DockPanel();
            // The search grid docks at the top of the panel. listsLatest is added last and fills
            // the space below it.
            System.Windows.Controls.DockPanel.SetDock(grdSearch, System.Windows.Controls.Dock.Top);
            listsPanel.Children.Add(grdSearch);
            listsPanel.Children.Add(listsLatest);
            grpsPDFs.Content = listsPanel;

            grpsPDFs_Old.Header = "Old sPDFs";
            // The old group, its list and the no-sPDF label all start hidden, and the old row
            // itself starts at zero height further down.
            grpsPDFs_Old.Visibility = Visibility.Hidden;
            lstsPDFs_Old.Visibility = Visibility.Hidden;
            lblnosPDF.Visibility = Visibility.Hidden;
            var listsOld = new System.Windows.Controls.Grid();
            // Later children in the same cell draw on top of earlier ones, so this order sets
            // which control covers which when several are visible.
            foreach (UIElement list in new UIElement[] { lblnosPDF, lstsPDFs_Old, lstsPDFs_Stress, lstsPDFs_Design }) listsOld.Children.Add(list);
            grpsPDFs_Old.Content = listsOld;

            zborder.Child = imgPDF;
            zborder_Old.Child = imgPDF_Old;
            // Clipping keeps a zoomed or panned image inside its border instead of painting over
            // the neighbouring controls.
            zborder.ClipToBounds = true;
            zborder_Old.ClipToBounds = true;

            // Lists and ISO images: the latest row above the old row, each with its list and its
            // ISO side by side.
            colWidth_List1.Width = new GridLength(320); colWidth_ISO1.Width = new GridLength(1, GridUnitType.Star);
            // Both rows use the same list width, so the latest and old lists line up.
            colWidth_List2.Width = new GridLength(320); colWidth_ISO2.Width = new GridLength(1, GridUnitType.Star);
            var grdLatest = new System.Windows.Controls.Grid();
            grdLatest.ColumnDefinitions.Add(colWidth_List1);
            grdLatest.ColumnDefinitions.Add(colWidth_ISO1);
            grdLatest.Children.Add(Cell(grpsPDFs, 0, 0));
            grdLatest.Children.Add(Cell(zborder, 0, 1));
            var grdOld = new System.Windows.Controls.Grid();
            grdOld.ColumnDefinitions.Add(colWidth_List2);
            grdOld.ColumnDefinitions.Add(colWidth_ISO2);
            grdOld.Children.Add(Cell(grpsPDFs_Old, 0, 0));
            grdOld.Children.Add(Cell(zborder_Old, 0, 1));
            rowHeight_ISO1.Height = new GridLength(1, GridUnitType.Star);
            // Zero stars for the old row, together with a zero-height splitter, give the latest
            // row all the height and hide the old row until these sizes change.
            rowHeight_ISO2.Height = new GridLength(0, GridUnitType.Star);
            grdSplit_List.Height = 0;
            grdSplit_List.HorizontalAlignment = HorizontalAlignment.Stretch;
            var grdLists = new System.Windows.Controls.Grid();
            grdLists.RowDefinitions.Add(rowHeight_ISO1);
            // The middle Auto row holds grdSplit_List and is only as tall as that splitter.
            grdLists.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
            grdLists.RowDefinitions.Add(rowHeight_ISO2);
            grdLists.Children.Add(Cell(grdLatest, 0));
            grdLists.Children.Add(Cell(grdSplit_List, 1));
            grdLists.Children.Add(Cell(grdOld, 2));

            // 3D view port
            MainViewPort.Children.Add(SortViewPort);
            // These three viewport items get headers only. Their actions come from Click handlers
            // attached in ConnectLayoutEvents.
            Item(cmforMainViewPort_SetRotationCenter, "Set Rotation Center");
            Item(cmforMainViewPort_CameraReset, "Camera Reset");
            Item(cmforMainViewPort_ReCenter, "Re-Center");
            cmforMainViewPort.Items.Add(cmforMainViewPort_SetRotationCenter);
            cmforMainViewPort.Items.Add(cmforMainViewPort_CameraReset);
            cmforMainViewPort.Items.Add(cmforMainViewPort_ReCenter);
            cmforMainViewPort.Items.Add(Item(cmforMainViewPort_ViewCoordinates, "Show A_xis Lines", RalleTro.Tools.MyCommands.ShowCoordinates));
            cmforMainViewPort.Items.Add(Item(cmforMainViewPort_SmartDisplay, "Smart Display",
                Item(cmforMainViewPort_Smart_Node, "Show Nodes", RalleTro.Tools.MyCommands.ShowNodes),
                Item(cmforMainViewPort_Smart_Load, "Show Loads", RalleTro.Tools.MyCommands.ShowLoads),
                Item(cmforMainViewPort_Smart_Displ, "Show Displacements", RalleTro.Tools.MyCommands.ShowDisplacements),
                Item(cmforMainViewPort_Smart_NozzleSPad, "Show Nozzle Pads", RalleTro.Tools.MyCommands.ShowNozzleSPads),
                Item(cmforMainViewPort_Smart_Column, "Show Columns", RalleTro.Tools.MyCommands.ShowColumns),
                Item(cmforMainViewPort_Smart_Dim, "Show Dims", RalleTro.Tools.MyCommands.ShowDimsforChanges),
                Item(cmforMainViewPort_Smart_HotDeformed, "Show Deformed Piping", RalleTro.Tools.MyCommands.ShowHotDeformed)));
            // The context menu sits on the grid around the viewport. Right-clicks reach it as they
            // bubble up from MainViewPort.
            grdMainViewPort.ContextMenu = cmforMainViewPort;
            grdMainViewPort.Children.Add(MainViewPort);

            // Support loads (per company)
            var supportLoads = new System.Windows.Controls.Grid();
            // Four equal star columns and four Auto rows. The Cell calls below give row first,
            // then column.
            for (int i = 0; i < 4; i++) supportLoads.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());
            for (int i = 0; i < 4; i++) supportLoads.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
            // Row 0 starts with the node number. Rows 1 to 3 start with the vertical, horizontal
            // and OCC labels in column 0. The value texts go into columns 1 to 3.
            supportLoads.Children.Add(Cell(txtNodeNoforSupportLoads, 0, 0));
            supportLoads.Children.Add(Cell(txtVerticalLoadLabelforSupportLoads, 1, 0));
            supportLoads.Children.Add(Cell(txtHorizontalLoadLabelforSupportLoads, 2, 0));
            supportLoads.Children.Add(Cell(txtOCCLoadLabelforSupportLoads, 3, 0));
            supportLoads.Children.Add(Cell(txtVL_ERECcforSupportLoads, 1, 1));
            supportLoads.Children.Add(Cell(txtVL_OPEforSupportLoads, 1, 2));
            supportLoads.Children.Add(Cell(txtVL_TESTforSupportLoads, 0, 2));
            supportLoads.Children.Add(Cell(txtVL_SUSforSupportLoads, 1, 3));
            supportLoads.Children.Add(Cell(txtHL_NSforSupportLoads, 2, 1));
            supportLoads.Children.Add(Cell(txtHL_EWforSupportLoads, 2, 2));
            supportLoads.Children.Add(Cell(txtVL_OCCforSupportLoads, 3, 1));
            supportLoads.Children.Add(Cell(txtHL_OCCNSforSupportLoads, 3, 2));
            supportLoads.Children.Add(Cell(txtHL_OCCEWforSupportLoads, 3, 3));
            // The bordered support-loads grid and the Loads group both start Collapsed, so they
            // take no room in the data panel until a handler shows them.
            grpGARNEMEXSupportLoads.Child = supportLoads;
            grpGARNEMEXSupportLoads.BorderThickness = new Thickness(1);
            grpGARNEMEXSupportLoads.BorderBrush = Brushes.Gray;
            grpGARNEMEXSupportLoads.Visibility = Visibility.Collapsed;
            grpPelvaVelLoads.Header = "Loads";
            grpPelvaVelLoads.Visibility = Visibility.Collapsed;

            // View options
            chkViewC2ISO.Content = "C2 ISO"; chkView3D.Content = "3D"; chkViewCoord.Content = "Coordinates";
            chkViewSDisplay.Content = "Smart Display"; chkViewComparison.Content = "Comparison";
            chkViewOverwrappedElsOnly.Content = "Overlapped Elements Only"; chkAutoZoom.Content = "Auto Zoom";
            // These checkboxes are Hidden, not Collapsed, so the stack keeps their space and the
            // controls below do not move when they appear.
            chkViewComparison.Visibility = Visibility.Hidden;
            chkViewOverwrappedElsOnly.Visibility = Visibility.Hidden;
            // These values are set before ConnectLayoutEvents attaches the ValueChanged handlers,
            // so the starting values never run those handlers.
            sldText.Minimum = 1; sldText.Maximum = 100; sldText.Value = 10;
            sldSupp.Minimum = 1; sldSupp.Maximum = 100; sldSupp.Value = 10;
            // Transparency runs as a fraction from 0 to 1 and starts fully at 0.
            sldTransparency.Minimum = 0; sldTransparency.Maximum = 1; sldTransparency.Value = 0;
            grpViewOption.Header = "View Options";
            // The view options stack vertically, with a caption TextBlock above each slider.
            grpViewOption.Content = Stack(chkViewC2ISO, chkView3D, chkViewCoord, chkViewSDisplay, chkViewComparison, chkViewOverwrappedElsOnly,
                chkAutoZoom, new System.Windows.Controls.TextBlock { Text = "Text Size" }, sldText,
                new System.Windows.Controls.TextBlock { Text = "Support Size" }, sldSupp,
                new System.Windows.Controls.TextBlock { Text = "Transparency" }, sldTransparency);

            // sPDF data
            grdStressResults.Children.Add(Stack(
                Field("Project", txtsPDF_PRJ_NAME), Field("Company", txtsPDF_COMPANY), Field("Area", txtsPDF_LINE_AREA),
                Field("Line No.", txtsPDF_LINE_NO), Field("Line Class", txtsPDF_LINE_CLASS), Field("NPS", txtsPDF_NPS),
                Field("P&ID", txtsPDF_LINE_PID), Field("From", txtsPDF_FROM), Field("To", txtsPDF_TO),
                Field("Design Temp.", txtsPDF_DGN_TEMP), Field("Design Press.", txtsPDF_DGN_PRESS),
                Field("Designed", txtsPDF_DESIGNED_DATE), Field("Stressed", txtsPDF_STRESSED_DATE), Field("Stressed by", txtsPDF_STRESSED_BY),
                Field("Stress File", txtsPDF_STRESSFILE), Field("Tags", txtsPDF_Tags)));

            // Element, support, displacement and coordinate data
            lblEL_NODES.Text = "Nodes"; lblEL_TAG.Text = "Tag";
            // Nodes and Tag are inner vertical stacks with the label above the value. The other
            // element rows are Field rows with the label beside the value.
            grpElements.Children.Add(Stack(Field("NPS", txtEL_NPS), Stack(lblEL_NODES, txtEL_NODES), Stack(lblEL_TAG, txtEL_TAG),
                Field("DX", txtEL_DX), Field("DY", txtEL_DY), Field("DZ", txtEL_DZ)));
            grpElementData.Header = "Element";
            grpElementData.Content = grpElements;
            grpSupportData.Header = "Support Notes";
            grpSupportData.Content = txtSupportNotes;
            grpSupports.Header = "Supports";
            // The Supports group holds txtSupport over grdLoads. Coordinates below holds
            // txtCoordinates over grdCoordinates in the same way.
            grpSupports.Content = Stack(txtSupport, grdLoads);
            grpDisplacements.Header = "Displacements";
            grpDisplacements.Content = grdDisplacements;
            grpCoordinates.Header = "Coordinates";
            grpCoordinates.Content = Stack(txtCoordinates, grdCoordinates);
            // With AutoGenerateColumns off, each grid shows only the columns added to it
            // explicitly. IsReadOnly keeps users from editing the cells.
            foreach (var grid in new[] { grdLoads, grdDisplacements, grdCoordinates }) { grid.IsReadOnly = true; grid.AutoGenerateColumns = false; }

            // Comparison
            lstComparison.View = gvComparison;
            // This context menu is built inline and has no field. Its only item is
            // cmforlstComparison_Remove.
            lstComparison.ContextMenu = new System.Windows.Controls.ContextMenu();
            lstComparison.ContextMenu.Items.Add(Item(cmforlstComparison_Remove, "Remove"));

            // This order is the top-to-bottom order of the data panel. The two load panels at the
            // end start collapsed.
            var dataPanel = Stack(grpViewOption, grdStressResults, grpElementData, grpSupportData, grpSupports, grpDisplacements,
                grpCoordinates, grpGARNEMEXSupportLoads, grpPelvaVelLoads);
            // The scroll viewer lets the panel scroll vertically when it grows taller than its
            // star row.
            var dataScroll = new System.Windows.Controls.ScrollViewer { Content = dataPanel, VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto };
            var grdData = new System.Windows.Controls.Grid();
            grdData.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The comparison list's row starts at zero height, while lblComparison in the Auto row
            // above it stays visible.
            rowHeight_Comparison_Tbl.Height = new GridLength(0);
            grdData.RowDefinitions.Add(new System.Windows.Controls.RowDefinition { Height = GridLength.Auto });
            grdData.RowDefinitions.Add(rowHeight_Comparison_Tbl);
            grdData.Children.Add(Cell(dataScroll, 0));
            grdData.Children.Add(Cell(lblComparison, 1));
            grdData.Children.Add(Cell(lstComparison, 2));

            // Plot and data side by side
            colWidth_Plot.Width = new GridLength(1, GridUnitType.Star);
            // colWidth3 is Auto and takes the width of the 4-pixel grdSplit_Plot. The data column
            // starts at 360 pixels, and the plot column takes the rest.
            colWidth3.Width = GridLength.Auto;
            colWidth4.Width = new GridLength(360);
            grdSplit_Plot.Width = 4;
            grdSplit_Plot.HorizontalAlignment = HorizontalAlignment.Stretch;
            grdDivide3.ColumnDefinitions.Add(colWidth_Plot);
            grdDivide3.ColumnDefinitions.Add(colWidth3);
            grdDivide3.ColumnDefinitions.Add(colWidth4);
            grdDivide3.Children.Add(Cell(grdMainViewPort, 0, 0));
            grdDivide3.Children.Add(Cell(grdSplit_Plot, 0, 1));
            grdDivide3.Children.Add(Cell(grdData, 0, 2));

            // Lists above, plot below
            rowHeight1.Height = new GridLength(1, GridUnitType.Star);
            // rowHeight2 is Auto for the 4-pixel grdSplUp, and rows 1 and 3 split the remaining
            // height equally.
            rowHeight2.Height = GridLength.Auto;
            rowHeight3.Height = new GridLength(1, GridUnitType.Star);
            grdSplUp.Height = 4;
            grdSplUp.HorizontalAlignment = HorizontalAlignment.Stretch;
            grdDivide2.RowDefinitions.Add(rowHeight1);
            grdDivide2.RowDefinitions.Add(rowHeight2);
            grdDivide2.RowDefinitions.Add(rowHeight3);
            // The lists go into row 0, the splitter into row 1, and the plot and data into row 2.
            grdDivide2.Children.Add(Cell(grdLists, 0));
            grdDivide2.Children.Add(Cell(grdSplUp, 1));
            grdDivide2.Children.Add(Cell(grdDivide3, 2));

            // A message that covers the window while sPDFs are being deleted.
            grdMsg.Visibility = Visibility.Hidden;
            // The 0x80 alpha makes the white half-transparent, so the window stays faintly visible
            // behind the wait message.
            grdMsg.Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF));
            grdMsg.Children.Add(new System.Windows.Controls.TextBlock { Text = "Please wait...", FontSize = 24, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
            var grdWindow = new System.Windows.Controls.Grid();
            // grdMsg is added after grdDivide2 in the same cell, so it draws on top. When visible,
            // it covers everything below the menu.
            grdWindow.Children.Add(grdDivide2);
            grdWindow.Children.Add(grdMsg);

            // The menu is added first and grdWindow last, so grdWindow fills all the space under
            // the docked menu.
            var root = new System.Windows.Controls.DockPanel();
            root.Children.Add(menu);
            root.Children.Add(grdWindow);
            // Assigning Content replaces whatever content the window had before, so the window
            // shows only the tree built here.
            Content = root;
        }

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
            // The window's KeyDown receives key presses that bubble up unhandled from the focused
            // control.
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
            // Index 14 gets the handlers named for DeleteaNewsPDF, the command carried by the NEW
            // list's Delete sPDF item.
            HookCommandBinding(14, DeleteaNewsPDFCommand_CanExecute, DeleteaNewsPDFCommand_Executed);
            HookCommandBinding(15, IncreaseTransparencyCommand_CanExecute, IncreaseTransparencyCommand_Executed);
            HookCommandBinding(16, DecreaseTransparencyCommand_CanExecute, DecreaseTransparencyCommand_Executed);

            // File menu
            if (mnuSelectsPDFs.Parent is System.Windows.Controls.MenuItem fileMenu)
                fileMenu.SubmenuOpened += MenuItem_SubmenuOpened;
            // The File menu has no field, so the check above reaches it through
            // mnuSelectsPDFs.Parent. That parent is set only once BuildLayout has added the item,
            // so run any earlier, the check would skip without notice.
            mnuSelectsPDFs.Click += MnuSelectsPDFs_Click;
            mnuSelectaFolderforsPDFs.Click += MnuSelectaFolderforsPDFs_Click;
            // SubmenuOpened fires each time the recent-folders submenu opens, before the user sees
            // its five slots.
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
            // Include Old, S-Gen, Dimensions and ISO Connectors are checkable too, and each has a
            // handler of its own.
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
            // GotFocus and LostFocus bubble, so they also fire when focus moves into or out of a
            // part inside the search box.
            txtSearch.GotFocus += txtSearch_GotFocus;
            txtSearch.LostFocus += txtSearch_LostFocus;
            txtSearch.PreviewKeyDown += txtSearch_PreviewKeyDown;
            cmdRetrieve.Click += cmdRetrieve_Click;

            // sPDF list
            grpsPDFs.SizeChanged += GrpsPDFs_SizeChanged;
            chkgrpsPDFsHeaderperNodes.Click += chkgrpsPDFsHeaderperNodes_Click;
            chkShowOldNew.Click += chkShowOldNew_Click;
            // SelectionChanged also fires when code changes the selection or the items, not only
            // when the user clicks.
            lstsPDFs.SelectionChanged += LstsPDFs_SelectionChanged;
            // ContextMenuOpening fires before the menu shows, and setting Handled there keeps the
            // menu closed.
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
            // The NEW list's context menu offers only the All export, which runs the same shared
            // export handler.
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
            // imgPDF sits inside zborder. A left press on the image runs imgPDF_MouseDown first,
            // then bubbles to Zborder_MouseLeftButtonDown unless something marks it handled.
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
            // Unlike imgPDF, imgPDF_Old listens only for the left button, so other buttons reach
            // neither old-image handler.
            imgPDF_Old.MouseLeftButtonDown += imgPDF_Old_MouseLeftButtonDown;

            // 3D view port
            grdMainViewPort.MouseMove += grdMainViewPort_MouseMove;
            grdMainViewPort.MouseDown += grdMainViewPort_MouseDown;
            // The context menu and the right-button-up handler are attached to the grid
            // surrounding the viewport. Right-clicks inside MainViewPort bubble up to them unless
            // the viewport marks the event handled first.
            grdMainViewPort.ContextMenuOpening += cmforMainViewPort_ContextMenuOpening;
            grdMainViewPort.MouseRightButtonUp += grdMainViewPort_MouseRightButtonUp;
            // These three viewport context items have no command, so their Click handlers alone
            // decide what happens.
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
            // This is a Click handler, so it runs on user clicks but not when code sets IsChecked.
            chkAutoZoom.Click += chkAutoZoom_Click;

            // Comparison
            lstComparison.SelectionChanged += lstComparison_SelectionChanged;
            lstComparison.ContextMenuOpening += lstComparison_ContextMenuOpening;
            cmforlstComparison_Remove.Click += cmforlstComparison_Remove_Click;
        }
    }
}

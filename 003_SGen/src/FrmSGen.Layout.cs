/*
 * Builds the main window's visual tree in code. InitializeComponent first creates the named
 * elements into the fields declared here and configures them: list columns, display paths, combo
 * items, grid selection modes, captions, and the Name that handlers switch on. It then subscribes
 * the window's handlers to their events and finally nests everything into menus, tabs, panels and
 * grids under one DockPanel. The order matters because each step works on the instances the one
 * before it assigned. The static helpers Fill, AddItems, Stack and Columns reduce each container
 * to one call.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using RalleTro;

namespace S_Gen
{
    public partial class FrmSGen : Window
    {
        #region "Named elements"

        /// <summary>
        /// Holds the window itself once CreateElements runs, and ConnectEvents subscribes Closing
        /// and Loaded through it. The naming loop skips this field because its value is the window.
        /// </summary>
        internal FrmSGen wnd;

        /// <summary>
        /// Entries of the File and Tools menus; BuildLayout adds them to their submenus in the
        /// order shown there. menuConvert shares cmdSave_Click with the Convert / Save button, and
        /// mnuSupportMappTbl shares CmdSuppMappingRules_Click with the Support tab button.
        /// </summary>
        internal MenuItem mnuFile, mnuAppendRef, mnuImportSuppMap, mnuExportSuppMap, mnuExportIFC,
            mnuCreatesPDFsforOpendISOSources, mnuMergeISOs, menuConvert, mnuLaunchHSGen, menuExit,
            mnuTools, mnuChangeToRevisionModel, mnuCreatesPDFs, mnuSupportMappTbl, mnuLaunchSReport,
            mnuLaunchsPDFViewer, mnuLaunchsSSol;

        /// <summary>
        /// lblStatus and lblTimeElasped sit in the bottom status bar on either side of pbProgress;
        /// lblColorC2 and lblPthkWarning go into sPanelColorIndex; the rest are placed on the Home
        /// tab.
        /// </summary>
        internal Label lblStatus, lblTimeElasped, lblColorC2, lblPthkWarning, lblPRJSPECDB, lblPRJNO,
            lblWF, lblTarget;

        /// <summary>
        /// Sits in the status bar between lblStatus and lblTimeElasped.
        /// </summary>
        internal ProgressBar pbProgress;

        /// <summary>
        /// sPanelColorIndex is the horizontal part of the status bar, tabHome is the Home tab's
        /// whole content, and stpLDT wraps lstLDT below the plot controls.
        /// </summary>
        internal StackPanel sPanelColorIndex, tabHome, stpLDT;

        /// <summary>
        /// These are TextBlocks even where the prefix is lbl, so they are set through Text, not
        /// Content; none of them gets text in this file.
        /// </summary>
        internal TextBlock txtColorC2, txtPthkWarning, lblDB, lblPRJ,
            lblEQ_TYPE, lblEQ_DIR, lblEQ_LINENO, lblEQ_MATCODE, lblEQ_OD, lblEQ_THK,
            lblEQ_Geo1, lblEQ_Geo2, lblEQ_Geo3, lblEQ_Geo4, lblEQ_Geo5,
            lblEQ_NOZ_L, lblEQ_OD2, lblNote, lblDX, lblEQ_NOZ_OD, lblEQ_THK2, lblDY, lblEQ_NOZ_THK, lblDZ,
            txtPipeUnit, txtLineUnit, txtRBUnit, txtSuppUnit,
            lbl_PCF_C_Fluid, lbl_PCF_C_LINE, lbl_PCF_C_AREA, lbl_PCF_RATI,
            lbl_IDF_C_Fluid, lbl_IDF_C_LINE, lbl_IDF_C_AREA, lbl_IDF_RATI,
            txtNoteforPrjSpecDB, txtNoteforNoDB;

        /// <summary>
        /// tcMain holds the top-level tabs, while tcPlot and tcOption are nested inside the Plot
        /// and Options tabs.
        /// </summary>
        internal TabControl tcMain, tcPlot, tcOption;

        /// <summary>
        /// tbGroup to tbEquipment belong to tcPlot and tbGeneral to tbNavis belong to tcOption; the
        /// remaining eleven are tcMain's tabs.
        /// </summary>
        internal TabItem tbHome, tbDrawing, tbSource, tbPlot, tbGroup, tbSegment, tbElement, tbLine,
            tbEquipment, tbPMatl, tbLCond, tbRB, tbPSupp, tbFlange, tbOption, tbGeneral, tbPCF, tbIDF,
            tbSupport, tbCII, tbNTL, tbPrjSpecDB, tbNavis, tbLicense;

        /// <summary>
        /// The group and segment move buttons come in matching pairs (UpUp, Up, Down, DownDown,
        /// Reorder) and get identical captions through chained assignments.
        /// </summary>
        internal Button cmdAppendReference, cmdSourceFile, cmdWF, cmdSave,
            cmdGrUpUp, cmdGrUp, cmdGrDown, cmdGrDownDown, cmdGroup_Reorder,
            cmdSEGMUpUp, cmdSEGMUp, cmdSEGMDown, cmdSEGMDownDown, cmdSpecialSort, cmdSEGM_Reorder,
            cmdReverse, cmdSplit, cmdMerge, cmdForcedConnection, cmdRemove,
            cmdEqAddNew, cmdEqRemove, cmdEQApply, cmdShowPlot, cmdGetGPIMs, cmdExportGPIMsLDT,
            cmdSupportApply, cmdSuppMappingRules,
            cmdConfigNew, cmdConfigDelete, cmdConfigRename, cmdConfigImport, cmdConfigExport,
            cmdFind, cmdResetUserData, cmdFind_Server, cmdFind_LDT,
            cmdColor1, cmdColor2, cmdColor3, cmdResetIFCColors, cmdNewLicense, cmdLatestVersion;

        /// <summary>
        /// chkCutOff and chkCutOff2 share chkCutOff_Click; each other check box has its own handler
        /// or none.
        /// </summary>
        internal CheckBox chkSortperNode, chkSmartSSUpdate, chkAutoZoomforFileList, chkCutOff, chkCutOff2,
            chkViewC2ISO, chkEQ_NOZ_ELBOW, chkAutoZoom, chkZAxisVertical, chkEquipAnchor, chkKeepISOBreakNodes,
            chkServer, chk_PCF_AREA, chk_PCF_PIPESPEC, chk_IDF_AREA, chk_IDF_PIPESPEC, chkForBaseSupp,
            chkLIMGUIPreferred, chkBendType, chkDensityUnitKgPerCuM, chkLiberal, chkIgnoreSlope, chkNC3658,
            chkSplitEL, chkIncludeSupportTags, chkInsulT;

        /// <summary>
        /// Only lstFILE and lstNozzle get a GridView with columns. lstGRP, lstLINE, lstEL,
        /// lstEquipment and lstLDT show one property per item through DisplayMemberPath, and
        /// lstSEGM gets neither.
        /// </summary>
        internal ListView lstFILE, lstGRP, lstSEGM, lstEL, lstLINE, lstEquipment, lstNozzle, lstLDT;

        /// <summary>
        /// The PCF and IDF column choosers and cmbNorth, cmbCode, cmbStandard,
        /// cmbNodeIncreasement1, cmbEQ_TYPE and cmbEQ_DIR get fixed items in CreateElements. The
        /// others get none here.
        /// </summary>
        internal ComboBox cmbC2Version, cmbCutoffSize, cmbEQ_TYPE, cmbEQ_DIR, cmbEQ_LINENO, cmbEQ_MATCODE,
            cmbConfigs, cmbNorth, cmbCode, cmbStandard,
            cmb_PCF_C_Fluid, cmb_PCF_C_LINE, cmb_PCF_C_AREA, cmb_PCF_RATI,
            cmb_IDF_C_FLUID, cmb_IDF_C_LINE, cmb_IDF_C_AREA, cmb_IDF_RATI, cmbNodeIncreasement1;

        /// <summary>
        /// grpCutOffOptions sits on the Home tab; the four fm boxes group the Equipment tab's
        /// inputs.
        /// </summary>
        internal GroupBox grpCutOffOptions, fmVessel, fmAnchor, fmAtFlange, fmEachNozzle;

        /// <summary>
        /// Wraps imgPDF on the Drawing tab.
        /// </summary>
        internal ZoomBorder zborder;

        /// <summary>
        /// imgPDF goes inside zborder and imgEQ into the Equipment grid's second column; the
        /// remaining six are stacked at the end of the License tab.
        /// </summary>
        internal Image imgPDF, imgEQ, imgSK, imgGARNEMEX, imgSELTATOR, imgCYDENIX, imgSTD, imgVELRIVEX;

        /// <summary>
        /// Every text box here is placed exactly once by BuildLayout; txtSource is the Source tab's
        /// whole content.
        /// </summary>
        internal TextBox txtSource, txtEQ_OD, txtEQ_THK, txtEQ_Geo1, txtEQ_Geo2, txtEQ_Geo3, txtEQ_Geo4,
            txtEQ_Geo5, txtEQ_NOZ_L, txtEQ_OD2, txtDX, txtEQ_NOZ_OD, txtEQ_THK2, txtDY, txtEQ_NOZ_THK, txtDZ,
            txtAMB_TEMP, txtDFolder_MDB, txtDFolder_SERVER, txt_PCF_ATT,
            txtMu, txtMu_GUIDE, txtMu_LIM, txtMu_SPL, txtGap_GUIDE, txtGap_LIM,
            txtNodeIncreasement2, txtIgnoreSlope, txtSplitEL, txtLDT_MDB,
            txtColor1, txtColor1_TPer, txtColor2, txtColor2_TPer, txtColor3, txtColor3_TPer;

        /// <summary>
        /// Second column of the Equipment tab's grid, the one imgEQ is set into. A new
        /// ColumnDefinition has a width of 1*, so it shares the grid evenly with the inputs column.
        /// </summary>
        internal ColumnDefinition colImage;

        /// <summary>
        /// Column 0 of the Equipment grid; it holds a single vertical stack with the equipment list
        /// and every equipment input.
        /// </summary>
        internal Grid grInputsforEquipment;

        /// <summary>
        /// No GroupName is set, so WPF groups radio buttons by parent panel. Each option stack
        /// therefore forms one exclusive set: AtFlange/AtWelding, the three RB choices, the four
        /// PCF and four IDF line-ID choices, Newton/KG, the two NTL properties, the two DB choices
        /// and the five shapes.
        /// </summary>
        internal RadioButton optAtFlange, optAtWelding, optRB_3D, optRB_C2, optRB_AP,
            optLINEID_PR, optLINEID_PCFATT, optLINEID_PCFFN, optLINEID_CA,
            optLINEID_6, optLINEID_7, optLINEID_IDFFN, optLINEID_COMP,
            optNewton, optKG, optNTL_Prop1, optNTL_Prop2, optLDT_Local, optNODB,
            optCircular, optRectangular, optPentagonal, optHexagonal, optOctagonal;

        /// <summary>
        /// grdFlange and grdBolt share the Flange tab, with grdFlange stacked above grdBolt.
        /// </summary>
        internal DataGrid grdPipe, grdLine, grdRB, grdSupp, grdFlange, grdBolt;

        /// <summary>
        /// First element of the License tab.
        /// </summary>
        internal FlowDocumentScrollViewer fdLicense;

        #endregion

        #region "Layout"

        /// <summary>
        /// Adds the children in argument order, which is the order a StackPanel stacks them in or
        /// the order a DockPanel docks them in. It returns the same panel so that calls can nest.
        /// An element can be placed only once, because WPF throws an InvalidOperationException when
        /// a child already has a logical parent.
        /// </summary>
        private static T Fill<T>(T panel, params UIElement[] children) where T : Panel
        {
            foreach (UIElement child in children)
            {
                panel.Children.Add(child);
            }
            return panel;
        }

        /// <summary>
        /// Adds the items to the list in argument order.
        /// </summary>
        private static void AddItems(ItemsControl list, params object[] items)
        {
            // A string[] passed alone converts to object[] and is taken as the params array
            // itself. AddItems(list, pcfAttributes) therefore adds ten separate items, not one
            // array.
            foreach (object item in items)
            {
                list.Items.Add(item);
            }
        }

        /// <summary>
        /// A new StackPanel stacks vertically by default; statusPanel is the one stack switched to
        /// horizontal afterwards.
        /// </summary>
        private static StackPanel Stack(params UIElement[] children)
        {
            return Fill(new StackPanel(), children);
        }

        /// <summary>
        /// A GridView with one column per (header, bound property) pair, in the order given.
        /// </summary>
        private static GridView Columns(params (string Header, string Path)[] columns)
        {
            // Each column uses DisplayMemberBinding, so a cell shows the bound property's text
            // from that row's item. A path that matches no property leaves the cell empty rather
            // than throwing.
            GridView view = new GridView();
            foreach (var column in columns)
            {
                view.Columns.Add(new GridViewColumn { Header = column.Header, DisplayMemberBinding = new System.Windows.Data.Binding(column.Path) });
            }
            return view;
        }

        /// <summary>
        /// The three steps must run in this order. ConnectEvents subscribes on the instances
        /// CreateElements assigned, and BuildLayout places those same instances. Running
        /// InitializeComponent twice would create fresh elements and subscribe every handler again.
        /// </summary>
        private void InitializeComponent()
        {
            CreateElements();
            ConnectEvents();
            BuildLayout();
        }

        /// <summary>
        /// Runs in four phases: it assigns every field, configures lists and grids, names each
        /// element after its field by reflection, and then sets captions. An element created after
        /// the naming loop would keep an empty Name.
        /// </summary>
        private void CreateElements()
        {
            // Must come before ConnectEvents, which reaches Closing and Loaded through wnd.
            wnd = this;

            mnuFile = new MenuItem(); mnuAppendRef = new MenuItem(); mnuImportSuppMap = new MenuItem();
            mnuExportSuppMap = new MenuItem(); mnuExportIFC = new MenuItem();
            mnuCreatesPDFsforOpendISOSources = new MenuItem(); mnuMergeISOs = new MenuItem();
            menuConvert = new MenuItem(); mnuLaunchHSGen = new MenuItem(); menuExit = new MenuItem();
            mnuTools = new MenuItem(); mnuChangeToRevisionModel = new MenuItem(); mnuCreatesPDFs = new MenuItem();
            mnuSupportMappTbl = new MenuItem(); mnuLaunchSReport = new MenuItem();
            mnuLaunchsPDFViewer = new MenuItem(); mnuLaunchsSSol = new MenuItem();

            lblStatus = new Label(); lblTimeElasped = new Label(); lblColorC2 = new Label();
            lblPthkWarning = new Label(); lblPRJSPECDB = new Label(); lblPRJNO = new Label();
            lblWF = new Label(); lblTarget = new Label();

            pbProgress = new ProgressBar();

            // Horizontal so that the C2 colour text and the thickness warning sit side by side
            // inside the status bar.
            sPanelColorIndex = new StackPanel { Orientation = Orientation.Horizontal };
            tabHome = new StackPanel(); stpLDT = new StackPanel();

            txtColorC2 = new TextBlock(); txtPthkWarning = new TextBlock(); lblDB = new TextBlock(); lblPRJ = new TextBlock();
            lblEQ_TYPE = new TextBlock(); lblEQ_DIR = new TextBlock(); lblEQ_LINENO = new TextBlock();
            lblEQ_MATCODE = new TextBlock(); lblEQ_OD = new TextBlock(); lblEQ_THK = new TextBlock();
            lblEQ_Geo1 = new TextBlock(); lblEQ_Geo2 = new TextBlock(); lblEQ_Geo3 = new TextBlock();
            lblEQ_Geo4 = new TextBlock(); lblEQ_Geo5 = new TextBlock();
            lblEQ_NOZ_L = new TextBlock(); lblEQ_OD2 = new TextBlock(); lblNote = new TextBlock(); lblDX = new TextBlock();
            lblEQ_NOZ_OD = new TextBlock(); lblEQ_THK2 = new TextBlock(); lblDY = new TextBlock();
            lblEQ_NOZ_THK = new TextBlock(); lblDZ = new TextBlock();
            txtPipeUnit = new TextBlock(); txtLineUnit = new TextBlock(); txtRBUnit = new TextBlock(); txtSuppUnit = new TextBlock();
            lbl_PCF_C_Fluid = new TextBlock(); lbl_PCF_C_LINE = new TextBlock(); lbl_PCF_C_AREA = new TextBlock(); lbl_PCF_RATI = new TextBlock();
            lbl_IDF_C_Fluid = new TextBlock(); lbl_IDF_C_LINE = new TextBlock(); lbl_IDF_C_AREA = new TextBlock(); lbl_IDF_RATI = new TextBlock();
            txtNoteforPrjSpecDB = new TextBlock(); txtNoteforNoDB = new TextBlock();

            tcMain = new TabControl(); tcPlot = new TabControl(); tcOption = new TabControl();

            tbHome = new TabItem(); tbDrawing = new TabItem(); tbSource = new TabItem(); tbPlot = new TabItem();
            tbGroup = new TabItem(); tbSegment = new TabItem(); tbElement = new TabItem(); tbLine = new TabItem();
            tbEquipment = new TabItem(); tbPMatl = new TabItem(); tbLCond = new TabItem(); tbRB = new TabItem();
            tbPSupp = new TabItem(); tbFlange = new TabItem(); tbOption = new TabItem(); tbGeneral = new TabItem();
            tbPCF = new TabItem(); tbIDF = new TabItem(); tbSupport = new TabItem(); tbCII = new TabItem();
            tbNTL = new TabItem(); tbPrjSpecDB = new TabItem(); tbNavis = new TabItem(); tbLicense = new TabItem();

            cmdAppendReference = new Button(); cmdSourceFile = new Button(); cmdWF = new Button(); cmdSave = new Button();
            cmdGrUpUp = new Button(); cmdGrUp = new Button(); cmdGrDown = new Button(); cmdGrDownDown = new Button();
            cmdGroup_Reorder = new Button();
            cmdSEGMUpUp = new Button(); cmdSEGMUp = new Button(); cmdSEGMDown = new Button(); cmdSEGMDownDown = new Button();
            cmdSpecialSort = new Button(); cmdSEGM_Reorder = new Button(); cmdReverse = new Button(); cmdSplit = new Button();
            cmdMerge = new Button(); cmdForcedConnection = new Button(); cmdRemove = new Button();
            cmdEqAddNew = new Button(); cmdEqRemove = new Button(); cmdEQApply = new Button(); cmdShowPlot = new Button();
            cmdGetGPIMs = new Button(); cmdExportGPIMsLDT = new Button(); cmdSupportApply = new Button();
            cmdSuppMappingRules = new Button();
            cmdConfigNew = new Button(); cmdConfigDelete = new Button(); cmdConfigRename = new Button();
            cmdConfigImport = new Button(); cmdConfigExport = new Button();
            cmdFind = new Button(); cmdResetUserData = new Button(); cmdFind_Server = new Button(); cmdFind_LDT = new Button();
            cmdColor1 = new Button(); cmdColor2 = new Button(); cmdColor3 = new Button(); cmdResetIFCColors = new Button();
            cmdNewLicense = new Button(); cmdLatestVersion = new Button();

            chkSortperNode = new CheckBox(); chkSmartSSUpdate = new CheckBox(); chkAutoZoomforFileList = new CheckBox();
            chkCutOff = new CheckBox(); chkCutOff2 = new CheckBox(); chkViewC2ISO = new CheckBox();
            chkEQ_NOZ_ELBOW = new CheckBox(); chkAutoZoom = new CheckBox(); chkZAxisVertical = new CheckBox();
            chkEquipAnchor = new CheckBox(); chkKeepISOBreakNodes = new CheckBox(); chkServer = new CheckBox();
            chk_PCF_AREA = new CheckBox(); chk_PCF_PIPESPEC = new CheckBox(); chk_IDF_AREA = new CheckBox();
            chk_IDF_PIPESPEC = new CheckBox(); chkForBaseSupp = new CheckBox(); chkLIMGUIPreferred = new CheckBox();
            chkBendType = new CheckBox(); chkDensityUnitKgPerCuM = new CheckBox(); chkLiberal = new CheckBox();
            chkIgnoreSlope = new CheckBox(); chkNC3658 = new CheckBox(); chkSplitEL = new CheckBox();
            chkIncludeSupportTags = new CheckBox(); chkInsulT = new CheckBox();

            lstFILE = new ListView(); lstGRP = new ListView(); lstSEGM = new ListView(); lstEL = new ListView();
            lstLINE = new ListView(); lstEquipment = new ListView(); lstNozzle = new ListView(); lstLDT = new ListView();

            // AdjustColumnWidthforlistFILE shows or hides the file columns by header text, and the
            // equipment handlers the nozzle columns 2, 6 and 7 (vessel length, shell OD and
            // thickness) by index, so both lists carry their columns here.
            lstFILE.View = Columns(("Order", "NODEORDER"), ("File Name", "FILE_NAME"), ("ISO Name", "SKETCH_CURRENT_NAME"),
                ("Modified Date", "FILE_MODIFIED"));
            // Column order matters here. Counting from zero, L is index 2, Shell OD is 6 and Shell
            // THK is 7, so inserting or moving a column ahead of them shifts the indexes the
            // equipment handlers use.
            lstNozzle.View = Columns(("No.", "NOZ_NO"), ("NPS", "NOZ_NPS"), ("L", "NOZ_L"), ("OD", "NOZ_OD"), ("THK", "NOZ_THK"),
                ("Line No.", "NOZ_LINENO"), ("Shell OD", "NOZ_EQ_OD"), ("Shell THK", "NOZ_EQ_THK"), ("DX", "NOZ_DX"), ("DY", "NOZ_DY"),
                ("DZ", "NOZ_DZ"));
            // ISO sources can be dropped on the file list (lstFILE_Drop).
            lstFILE.AllowDrop = true;
            // The handlers work on several picked files, groups, segments (Merge takes two),
            // elements and lines.
            foreach (ListView list in new[] { lstFILE, lstGRP, lstSEGM, lstEL, lstLINE }) list.SelectionMode = SelectionMode.Extended;
            // Each of these lists shows a single property of its item as text; lstSEGM has neither
            // columns nor a display path.
            lstGRP.DisplayMemberPath = "Group_Name";
            lstLINE.DisplayMemberPath = "LINE_NO_FULL";
            lstEL.DisplayMemberPath = "ELTYPE";
            lstEquipment.DisplayMemberPath = "EQ_NAME";
            lstLDT.DisplayMemberPath = "LINE";

            cmbC2Version = new ComboBox(); cmbCutoffSize = new ComboBox(); cmbEQ_TYPE = new ComboBox();
            cmbEQ_DIR = new ComboBox(); cmbEQ_LINENO = new ComboBox(); cmbEQ_MATCODE = new ComboBox();
            cmbConfigs = new ComboBox(); cmbNorth = new ComboBox(); cmbCode = new ComboBox(); cmbStandard = new ComboBox();
            cmb_PCF_C_Fluid = new ComboBox(); cmb_PCF_C_LINE = new ComboBox(); cmb_PCF_C_AREA = new ComboBox(); cmb_PCF_RATI = new ComboBox();
            cmb_IDF_C_FLUID = new ComboBox(); cmb_IDF_C_LINE = new ComboBox(); cmb_IDF_C_AREA = new ComboBox(); cmb_IDF_RATI = new ComboBox();
            cmbNodeIncreasement1 = new ComboBox();
            // The code indexes these lists, selects in them by index or matches their text, so
            // they carry their items (the equipment type and direction as FrmEquipment_Add fills
            // its own; chkZAxisVertical_Click swaps the north choices when Z is up;
            // cmbStandard_SelectionChanged reads an item's ": JIS").
            AddItems(cmbNorth, "-X", "-Z");
            AddItems(cmbCode, "B31.3", "B31.1");
            AddItems(cmbStandard, new ComboBoxItem { Content = "ANSI" }, new ComboBoxItem { Content = "JIS" });
            AddItems(cmbNodeIncreasement1, "1", "5", "10");
            // Range(1, 10) yields 1 to 10, giving "COMPONENT-ATTRIBUTE1" through
            // "COMPONENT-ATTRIBUTE10".
            string[] pcfAttributes = Enumerable.Range(1, 10).Select(i => "COMPONENT-ATTRIBUTE" + i).ToArray();
            // Range(80, 10) yields 80 to 89, and negating each gives the strings "-80" through
            // "-89".
            string[] idfRecords = Enumerable.Range(80, 10).Select(i => (-i).ToString()).ToArray();
            // The same string array fills all three combos; the strings are immutable, so sharing
            // them between lists is harmless.
            foreach (ComboBox list in new[] { cmb_PCF_C_Fluid, cmb_PCF_C_LINE, cmb_PCF_C_AREA }) AddItems(list, pcfAttributes);
            foreach (ComboBox list in new[] { cmb_IDF_C_FLUID, cmb_IDF_C_LINE, cmb_IDF_C_AREA }) AddItems(list, idfRecords);
            // The RATI lists start with "N/A", so entry k sits one index later there than in the
            // other three. For example, COMPONENT-ATTRIBUTE1 is index 1 in cmb_PCF_RATI but index
            // 0 in cmb_PCF_C_Fluid, and "-80" is likewise index 1 in cmb_IDF_RATI.
            AddItems(cmb_PCF_RATI, "N/A"); AddItems(cmb_PCF_RATI, pcfAttributes);
            AddItems(cmb_IDF_RATI, "N/A"); AddItems(cmb_IDF_RATI, idfRecords);
            // Selection by index maps 0 to Ver. Vessel, 1 to Hor. Vessel and 2 to Pump;
            // cmbEQ_DIR's four directions are indexed 0 to 3 in the order listed.
            AddItems(cmbEQ_TYPE, "Ver. Vessel", "Hor. Vessel", "Pump");
            AddItems(cmbEQ_DIR, "East(Fixed)-West(Sliding)", "West(Fixed)-East(Sliding)", "North(Fixed)-South(Sliding)",
                "South(Fixed)-North(Sliding)");
            // No items are added here; the combo shows the MATL_C2_DESC property of whatever items
            // it is given.
            cmbEQ_MATCODE.DisplayMemberPath = "MATL_C2_DESC";

            grpCutOffOptions = new GroupBox(); fmVessel = new GroupBox(); fmAnchor = new GroupBox();
            fmAtFlange = new GroupBox(); fmEachNozzle = new GroupBox();

            zborder = new ZoomBorder();

            imgPDF = new Image(); imgEQ = new Image(); imgSK = new Image(); imgGARNEMEX = new Image();
            imgSELTATOR = new Image(); imgCYDENIX = new Image(); imgSTD = new Image(); imgVELRIVEX = new Image();

            txtSource = new TextBox(); txtEQ_OD = new TextBox(); txtEQ_THK = new TextBox();
            txtEQ_Geo1 = new TextBox(); txtEQ_Geo2 = new TextBox(); txtEQ_Geo3 = new TextBox();
            txtEQ_Geo4 = new TextBox(); txtEQ_Geo5 = new TextBox(); txtEQ_NOZ_L = new TextBox(); txtEQ_OD2 = new TextBox();
            txtDX = new TextBox(); txtEQ_NOZ_OD = new TextBox(); txtEQ_THK2 = new TextBox(); txtDY = new TextBox();
            txtEQ_NOZ_THK = new TextBox(); txtDZ = new TextBox();
            txtAMB_TEMP = new TextBox(); txtDFolder_MDB = new TextBox(); txtDFolder_SERVER = new TextBox(); txt_PCF_ATT = new TextBox();
            txtMu = new TextBox(); txtMu_GUIDE = new TextBox(); txtMu_LIM = new TextBox(); txtMu_SPL = new TextBox();
            txtGap_GUIDE = new TextBox(); txtGap_LIM = new TextBox();
            txtNodeIncreasement2 = new TextBox(); txtIgnoreSlope = new TextBox(); txtSplitEL = new TextBox(); txtLDT_MDB = new TextBox();
            txtColor1 = new TextBox(); txtColor1_TPer = new TextBox(); txtColor2 = new TextBox(); txtColor2_TPer = new TextBox();
            txtColor3 = new TextBox(); txtColor3_TPer = new TextBox();

            colImage = new ColumnDefinition();
            grInputsforEquipment = new Grid();

            optAtFlange = new RadioButton(); optAtWelding = new RadioButton();
            optRB_3D = new RadioButton(); optRB_C2 = new RadioButton(); optRB_AP = new RadioButton();
            optLINEID_PR = new RadioButton(); optLINEID_PCFATT = new RadioButton(); optLINEID_PCFFN = new RadioButton();
            optLINEID_CA = new RadioButton();
            optLINEID_6 = new RadioButton(); optLINEID_7 = new RadioButton(); optLINEID_IDFFN = new RadioButton();
            optLINEID_COMP = new RadioButton();
            optNewton = new RadioButton(); optKG = new RadioButton(); optNTL_Prop1 = new RadioButton(); optNTL_Prop2 = new RadioButton();
            optLDT_Local = new RadioButton(); optNODB = new RadioButton();
            optCircular = new RadioButton(); optRectangular = new RadioButton(); optPentagonal = new RadioButton();
            optHexagonal = new RadioButton(); optOctagonal = new RadioButton();

            grdPipe = new DataGrid(); grdLine = new DataGrid(); grdRB = new DataGrid();
            grdSupp = new DataGrid(); grdFlange = new DataGrid(); grdBolt = new DataGrid();
            // Pasting, clearing and Grid_SGen.SelectCellByIndex work on cells of these four.
            foreach (DataGrid grid in new[] { grdPipe, grdLine, grdRB, grdSupp }) grid.SelectionUnit = DataGridSelectionUnit.Cell;
            // Grid_SGen builds every column of the six grids.
            foreach (DataGrid grid in new[] { grdPipe, grdLine, grdRB, grdSupp, grdFlange, grdBolt }) grid.AutoGenerateColumns = false;

            fdLicense = new FlowDocumentScrollViewer();

            // Each element carries its field's name, as x:Name gives it: TabChanged,
            // tcPlot_Changed, cmdColorChange_Click, Grid_SGen.GetBindingPath and the equipment
            // checks switch on the sender's Name.
            foreach (FieldInfo field in typeof(FrmSGen).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // Field names are valid identifiers, so the Name setter accepts them.
                if (field.GetValue(this) is FrameworkElement element && element != this) element.Name = field.Name;
            }

            // Captions. The source and save buttons show "_Cancel" while their worker runs and
            // get these captions back when it ends.
            mnuFile.Header = "_File"; mnuAppendRef.Header = "Append Reference"; mnuImportSuppMap.Header = "Import Support Mapping Rules";
            mnuExportSuppMap.Header = "Export Support Mapping Rules"; mnuExportIFC.Header = "Export IFC";
            mnuCreatesPDFsforOpendISOSources.Header = "Create sPDFs for Opened ISO Sources"; mnuMergeISOs.Header = "Merge ISOs";
            menuConvert.Header = "Convert / Save"; mnuLaunchHSGen.Header = "Launch H-Gen"; menuExit.Header = "Exit";
            mnuTools.Header = "_Tools"; mnuChangeToRevisionModel.Header = "Change to Revision Model"; mnuCreatesPDFs.Header = "Create sPDFs";
            mnuSupportMappTbl.Header = "Support Mapping Rules"; mnuLaunchSReport.Header = "Launch S-Report";
            mnuLaunchsPDFViewer.Header = "Launch sPDF Viewer"; mnuLaunchsSSol.Header = "Launch sSol";

            tbHome.Header = "Home"; tbDrawing.Header = "Drawing"; tbSource.Header = "Source"; tbPlot.Header = "Plot";
            tbGroup.Header = "Group"; tbSegment.Header = "Segment"; tbElement.Header = "Element"; tbLine.Header = "Line";
            tbEquipment.Header = "Equipment"; tbPMatl.Header = "Pipe Matl"; tbLCond.Header = "Line Cond"; tbRB.Header = "Rigid";
            tbPSupp.Header = "Pipe Supp"; tbFlange.Header = "Flange"; tbOption.Header = "Options"; tbGeneral.Header = "General";
            tbPCF.Header = "PCF"; tbIDF.Header = "IDF"; tbSupport.Header = "Support"; tbCII.Header = "CAESAR II";
            tbNTL.Header = "Neutral File"; tbPrjSpecDB.Header = "Project DB"; tbNavis.Header = "IFC"; tbLicense.Header = "License";

            grpCutOffOptions.Header = "Cut-off"; fmVessel.Header = "Equipment"; fmAnchor.Header = "Anchor";
            fmAtFlange.Header = "Nozzle End"; fmEachNozzle.Header = "Nozzles";

            cmdAppendReference.Content = "Append Reference"; cmdSourceFile.Content = "_Open Files";
            cmdWF.Content = "Working Folder..."; cmdSave.Content = "_Convert / Save";
            // Chained assignment gives each group button and its segment twin the same caption.
            cmdGrUpUp.Content = cmdSEGMUpUp.Content = "Top"; cmdGrUp.Content = cmdSEGMUp.Content = "Up";
            cmdGrDown.Content = cmdSEGMDown.Content = "Down"; cmdGrDownDown.Content = cmdSEGMDownDown.Content = "Bottom";
            cmdGroup_Reorder.Content = cmdSEGM_Reorder.Content = "Renumber"; cmdSpecialSort.Content = "Special Sort...";
            cmdReverse.Content = "Reverse"; cmdSplit.Content = "Split..."; cmdMerge.Content = "Merge";
            cmdForcedConnection.Content = "Forced Connection..."; cmdRemove.Content = "Remove";
            cmdEqAddNew.Content = "Add New..."; cmdEqRemove.Content = "Remove"; cmdEQApply.Content = "Apply"; cmdShowPlot.Content = "Show Plot";
            cmdGetGPIMs.Content = "Get GPIMs Cases..."; cmdExportGPIMsLDT.Content = "Export GPIMs LDT";
            cmdSupportApply.Content = "Apply"; cmdSuppMappingRules.Content = "Support Mapping Rules...";
            cmdConfigNew.Content = "New"; cmdConfigDelete.Content = "Delete"; cmdConfigRename.Content = "Rename";
            cmdConfigImport.Content = "Import..."; cmdConfigExport.Content = "Export...";
            cmdFind.Content = cmdFind_Server.Content = cmdFind_LDT.Content = "Find..."; cmdResetUserData.Content = "Reset User Data";
            cmdColor1.Content = cmdColor2.Content = cmdColor3.Content = "Color..."; cmdResetIFCColors.Content = "Reset Colors";
            cmdNewLicense.Content = "New License..."; cmdLatestVersion.Content = "Latest Version";

            chkSortperNode.Content = "Sort per Node"; chkSmartSSUpdate.Content = "Smart Update"; chkAutoZoomforFileList.Content = "Auto Zoom";
            chkCutOff.Content = "Smart Cut-off"; chkCutOff2.Content = "Cut off Sizes up to"; chkViewC2ISO.Content = "View C2 ISO";
            chkEQ_NOZ_ELBOW.Content = "Elbow at Nozzle"; chkAutoZoom.Content = "Auto Zoom"; chkZAxisVertical.Content = "Z Axis Vertical";
            chkEquipAnchor.Content = "Anchor at Equipment"; chkKeepISOBreakNodes.Content = "Keep ISO Break Nodes";
            chkServer.Content = "Server Folder"; chk_PCF_AREA.Content = chk_IDF_AREA.Content = "Area";
            chk_PCF_PIPESPEC.Content = chk_IDF_PIPESPEC.Content = "Pipe Spec";
            chkForBaseSupp.Content = "Base Support Offset (Half OD)"; chkLIMGUIPreferred.Content = "LIM/GUIDE Preferred";
            chkBendType.Content = "Bend Type"; chkDensityUnitKgPerCuM.Content = "Density in kg/m3"; chkLiberal.Content = "Liberal Allowable";
            chkIgnoreSlope.Content = "Ignore Slope up to (deg)"; chkNC3658.Content = "Flange Check (NC-3658)";
            chkSplitEL.Content = "Split Elements Longer than"; chkIncludeSupportTags.Content = "Include Support Tags";
            chkInsulT.Content = "Include Insulation Thickness";

            optAtFlange.Content = "At Flange"; optAtWelding.Content = "At Welding";
            optRB_3D.Content = "3D"; optRB_C2.Content = "CAESAR II"; optRB_AP.Content = "AutoPIPE";
            optLINEID_PR.Content = "Pipeline Reference"; optLINEID_PCFATT.Content = "Attribute";
            optLINEID_PCFFN.Content = optLINEID_IDFFN.Content = "File Name"; optLINEID_CA.Content = "Component Attributes";
            optLINEID_6.Content = "Record -6"; optLINEID_7.Content = "Record -7"; optLINEID_COMP.Content = "Component Records";
            optNewton.Content = "N"; optKG.Content = "kg"; optNTL_Prop1.Content = "Property 1"; optNTL_Prop2.Content = "Property 2";
            optLDT_Local.Content = "Project DB"; optNODB.Content = "No DB";
            optCircular.Content = "Circular"; optRectangular.Content = "Rectangular"; optPentagonal.Content = "Pentagonal";
            optHexagonal.Content = "Hexagonal"; optOctagonal.Content = "Octagonal";
        }

        /// <summary>
        /// Several controls share a handler, such as the two cut-off boxes, the two nozzle-end
        /// radios, the three colour rows and the two DB radios. In those cases the handler tells
        /// the sources apart only through sender.
        /// </summary>
        private void ConnectEvents()
        {
            // wnd is this, so these subscribe the window's own Closing and Loaded events.
            wnd.Closing += wnd_Closing;
            wnd.Loaded += Window_Loaded;

            mnuFile.SubmenuOpened += mnuFile_SubmenuOpened;
            mnuAppendRef.Click += mnuAppendRef_Click;
            mnuImportSuppMap.Click += mnuImportSuppMap_Click;
            mnuExportSuppMap.Click += mnuExportSuppMap_Click;
            mnuExportIFC.Click += mnuExportIFC_Click;
            mnuCreatesPDFsforOpendISOSources.Click += mnuCreatesPDFsforOpendISOSources_Click;
            mnuMergeISOs.Click += mnuMergeISOs_Click;
            // The menu entry reuses the button's handler, so Convert / Save runs the same work
            // from either place, with the menu item as sender.
            menuConvert.Click += cmdSave_Click;
            mnuLaunchHSGen.Click += menuLaunchHSGen_Click;
            menuExit.Click += menuExit_Click;

            mnuTools.SubmenuOpened += mnuTools_SubmenuOpened;
            mnuChangeToRevisionModel.Click += mnuChangeToRevisionModel_Click;
            mnuCreatesPDFs.Click += MnuCreatesPDFs_Click;
            mnuSupportMappTbl.Click += CmdSuppMappingRules_Click;
            mnuLaunchSReport.Click += MnuLaunchSReport_Click;
            mnuLaunchsPDFViewer.Click += MnuLaunchsPDFViewer_Click;
            mnuLaunchsSSol.Click += mnuLaunchsSSol_Click;

            // Selector.SelectedEvent bubbles: besides the tab itself, a tab sees the items selected
            // in its lists and inner tabs (lstFILE, tcPlot, tcOption), which would reload the
            // options over the edits. TabChanged runs for the tab's own selection only.
            RoutedEventHandler tabChanged = (sender, e) => { if (e.OriginalSource == sender) TabChanged(sender, e); };
            // The same filtered delegate instance is reused for every top-level tab that calls
            // TabChanged.
            tbHome.AddHandler(Selector.SelectedEvent, tabChanged);
            cmdAppendReference.Click += mnuAppendRef_Click;
            cmdSourceFile.Click += cmdSourceFile_Click;
            chkSortperNode.Click += chkSortperNode_Click;
            chkSmartSSUpdate.Click += ChkSmartSSUpdate_Click;
            chkAutoZoomforFileList.Click += chkAutoZoomforFileList_Click;
            lstFILE.Drop += lstFILE_Drop;
            lstFILE.SelectionChanged += lstFILE_SelectionChanged;
            cmbC2Version.SelectionChanged += cmbC2Version_SelectionChanged;
            chkCutOff.Click += chkCutOff_Click;
            chkCutOff2.Click += chkCutOff_Click;
            cmbCutoffSize.SelectionChanged += cmbCutoffSize_SelectionChanged;
            cmdWF.Click += cmdWF_Click;
            cmdSave.Click += cmdSave_Click;

            // The Drawing and Source tabs hold no selector, so the unfiltered handlers see only
            // the tab's own selection.
            tbDrawing.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tbDrawing_Selected));
            imgPDF.MouseLeftButtonDown += imgPDF_MouseLeftButtonDown;
            chkViewC2ISO.Click += ChkViewC2ISO_Click;

            tbSource.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tbSource_Selected));

            tbPlot.AddHandler(Selector.SelectedEvent, tabChanged);

            // This handler is not filtered, so besides the tab's own selection it also runs for
            // items chosen in lstGRP, whose Selected event bubbles up. e.OriginalSource
            // distinguishes the two cases; the same holds for the other four plot tabs and their
            // lists.
            tbGroup.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tcPlot_Changed));
            cmdGrUpUp.Click += cmdGrUpUp_Click;
            cmdGrUp.Click += cmdGrUp_Click;
            cmdGrDown.Click += cmdGrDown_Click;
            cmdGrDownDown.Click += cmdGrDownDown_Click;
            cmdGroup_Reorder.Click += cmdGroup_Reorder_Click;
            lstGRP.SelectionChanged += lstGRP_SelectionChanged;

            tbSegment.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tcPlot_Changed));
            cmdSEGMUpUp.Click += cmdSEGMUpUp_Click;
            cmdSEGMUp.Click += cmdSEGMUp_Click;
            cmdSEGMDown.Click += cmdSEGMDown_Click;
            cmdSEGMDownDown.Click += cmdSEGMDownDown_Click;
            cmdSpecialSort.Click += cmdSpecialSort_Click;
            cmdSEGM_Reorder.Click += cmdSEGM_Reorder_Click;
            cmdReverse.Click += cmdReverse_Click;
            cmdSplit.Click += cmdSplit_Click;
            cmdMerge.Click += cmdMerge_Click;
            cmdForcedConnection.Click += cmdForcedConnection_Click;
            cmdRemove.Click += cmdRemove_Click;
            lstSEGM.SelectionChanged += lstSEGM_SelectionChanged;

            tbElement.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tcPlot_Changed));
            lstEL.SelectionChanged += lstEL_SelectionChanged;

            tbLine.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tcPlot_Changed));
            lstLINE.SelectionChanged += lstLINE_SelectionChanged;

            tbEquipment.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(tcPlot_Changed));
            lstEquipment.SelectionChanged += lstEquipment_SelectionChanged;
            cmbEQ_TYPE.SelectionChanged += cmbEQ_TYPE_SelectionChanged;
            cmbEQ_DIR.SelectionChanged += cmbEQ_DIR_SelectionChanged;
            cmbEQ_LINENO.SelectionChanged += cmbEQ_LINENO_SelectionChanged;
            cmbEQ_MATCODE.SelectionChanged += cmbEQ_MATCODE_SelectionChanged;
            txtEQ_OD.TextChanged += txtEQ_OD_TextChanged;
            // Every equipment input gets both a TextChanged and a KeyUp handler; Geo1 to Geo3 also
            // get GotFocus, while Geo4 and Geo5 do not.
            txtEQ_OD.KeyUp += txtEQ_OD_KeyUp;
            txtEQ_THK.TextChanged += txtEQ_THK_TextChanged;
            txtEQ_THK.KeyUp += txtEQ_THK_KeyUp;
            txtEQ_Geo1.TextChanged += txtEQ_Geo1_TextChanged;
            txtEQ_Geo1.KeyUp += txtEQ_Geo1_KeyUp;
            txtEQ_Geo1.GotFocus += txtEQ_Geo1_GotFocus;
            txtEQ_Geo2.TextChanged += txtEQ_Geo2_TextChanged;
            txtEQ_Geo2.KeyUp += txtEQ_Geo2_KeyUp;
            txtEQ_Geo2.GotFocus += txtEQ_Geo2_GotFocus;
            txtEQ_Geo3.TextChanged += txtEQ_Geo3_TextChanged;
            txtEQ_Geo3.KeyUp += txtEQ_Geo3_KeyUp;
            txtEQ_Geo3.GotFocus += txtEQ_Geo3_GotFocus;
            txtEQ_Geo4.TextChanged += txtEQ_Geo4_TextChanged;
            txtEQ_Geo4.KeyUp += txtEQ_Geo4_KeyUp;
            txtEQ_Geo5.TextChanged += txtEQ_Geo5_TextChanged;
            txtEQ_Geo5.KeyUp += txtEQ_Geo5_KeyUp;
            cmdEqAddNew.Click += cmdEqAddNew_Click;
            cmdEqRemove.Click += cmdEqRemove_Click;
            // Checked is raised only on the radio that becomes checked, so each switch between At
            // Flange and At Welding makes one call to the shared handler.
            optAtFlange.Checked += optAtFlange_Checked;
            optAtWelding.Checked += optAtFlange_Checked;
            lstNozzle.SelectionChanged += lstNozzle_SelectionChanged;
            txtEQ_NOZ_L.TextChanged += txtEQ_NOZ_L_TextChanged;
            txtEQ_NOZ_L.KeyUp += txtEQ_NOZ_L_KeyUp;
            txtEQ_OD2.TextChanged += txtEQ_OD2_TextChanged;
            txtEQ_OD2.KeyUp += txtEQ_OD2_KeyUp;
            txtDX.TextChanged += txtDX_TextChanged;
            txtDX.KeyUp += txtDX_KeyUp;
            txtEQ_NOZ_OD.TextChanged += txtEQ_NOZ_OD_TextChanged;
            txtEQ_NOZ_OD.KeyUp += txtEQ_NOZ_OD_KeyUp;
            txtEQ_THK2.TextChanged += txtEQ_THK2_TextChanged;
            txtEQ_THK2.KeyUp += txtEQ_THK2_KeyUp;
            txtDY.TextChanged += txtDY_TextChanged;
            txtDY.KeyUp += txtDY_KeyUp;
            txtEQ_NOZ_THK.TextChanged += txtEQ_NOZ_THK_TextChanged;
            txtEQ_NOZ_THK.KeyUp += txtEQ_NOZ_THK_KeyUp;
            chkEQ_NOZ_ELBOW.Click += chkEQ_NOZ_ELBOW_Click;
            txtDZ.TextChanged += txtDZ_TextChanged;
            txtDZ.KeyUp += txtDZ_KeyUp;
            cmdEQApply.Click += cmdEQApply_Click;

            chkAutoZoom.Click += chkAutoZoom_Click;
            cmdShowPlot.Click += cmdShowPlot_Click;

            tbPMatl.AddHandler(Selector.SelectedEvent, tabChanged);
            // GotFocus bubbles, so this runs whenever the tab or any element inside it, such as a
            // grdPipe cell, receives focus, not only when the header does.
            tbPMatl.GotFocus += TbPMatl_GotFocus;
            grdPipe.CellEditEnding += grdPipe_CellEditEnding;
            grdPipe.KeyDown += grdPipe_KeyDown;
            grdPipe.PreviewKeyDown += grdPipe_PreviewKeyDown;
            // Ctrl+C on grdPipe runs grdPipe_Copy, because a command binding on the element is
            // consulted before the DataGrid's built-in copy. None of the other grids gets this
            // binding.
            grdPipe.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, grdPipe_Copy));

            tbLCond.AddHandler(Selector.SelectedEvent, tabChanged);
            tbLCond.GotFocus += TbLCond_GotFocus;
            cmdGetGPIMs.Click += cmdGetGPIMs_Click;
            grdLine.CellEditEnding += grdLine_CellEditEnding;
            grdLine.KeyDown += grdLine_KeyDown;
            grdLine.PreviewKeyDown += grdLine_PreviewKeyDown;

            tbRB.AddHandler(Selector.SelectedEvent, tabChanged);
            tbRB.GotFocus += TbRB_GotFocus;
            grdRB.CellEditEnding += grdRB_CellEditEnding;
            grdRB.KeyDown += grdRB_KeyDown;
            grdRB.PreviewKeyDown += grdRB_PreviewKeyDown;

            tbPSupp.AddHandler(Selector.SelectedEvent, tabChanged);
            tbPSupp.GotFocus += TbPSupp_GotFocus;
            cmdSupportApply.Click += cmdSupportApply_Click;
            cmdSuppMappingRules.Click += CmdSuppMappingRules_Click;
            grdSupp.CellEditEnding += grdSupp_CellEditEnding;
            grdSupp.KeyDown += grdSupp_KeyDown;
            grdSupp.PreviewKeyDown += grdSupp_PreviewKeyDown;
            // A grid that selects cells raises SelectedCellsChanged, not SelectionChanged.
            grdSupp.SelectedCellsChanged += grdSupp_SelectionChanged;

            tbFlange.AddHandler(Selector.SelectedEvent, tabChanged);
            tbFlange.GotFocus += tbFlange_GotFocus;
            grdFlange.CellEditEnding += grdFlange_CellEditEnding;
            grdFlange.KeyDown += grdFlange_KeyDown;
            grdFlange.PreviewKeyDown += grdFlange_PreviewKeyDown;
            // grdFlange and grdBolt keep the default row selection, so SelectionChanged is the
            // event that reports their selection.
            grdFlange.SelectionChanged += grdFlange_SelectionChanged;
            grdBolt.CellEditEnding += grdBolt_CellEditEnding;
            grdBolt.KeyDown += grdBolt_KeyDown;
            grdBolt.PreviewKeyDown += grdBolt_PreviewKeyDown;
            grdBolt.SelectionChanged += grdBolt_SelectionChanged;

            tbOption.AddHandler(Selector.SelectedEvent, tabChanged);
            cmbConfigs.SelectionChanged += cmbConfigs_SelectionChanged;
            cmdConfigNew.Click += cmdConfigNew_Click;
            cmdConfigDelete.Click += cmdConfigDelete_Click;
            cmdConfigRename.Click += cmdConfigRename_Click;
            cmdConfigImport.Click += cmdConfigImport_Click;
            cmdConfigExport.Click += cmdConfigExport_Click;

            chkZAxisVertical.Click += chkZAxisVertical_Click;
            cmbStandard.SelectionChanged += cmbStandard_SelectionChanged;
            cmdFind.Click += cmdFind_Click;
            cmdResetUserData.Click += CmdResetUserData_Click;
            cmdFind_Server.Click += CmdFind_Server_Click;

            chk_PCF_AREA.Click += chk_PCF_AREA_Click;
            chk_PCF_PIPESPEC.Click += chk_PCF_PIPESPEC_Click;
            // Three of the PCF line-ID radios report to the same handler.
            optLINEID_PR.Click += optLINEID_CA_Click;
            optLINEID_PCFATT.Click += optLINEID_CA_Click;
            optLINEID_CA.Click += optLINEID_CA_Click;

            chk_IDF_AREA.Click += chk_IDF_AREA_Click;
            chk_IDF_PIPESPEC.Click += chk_IDF_PIPESPEC_Click;
            optLINEID_COMP.Click += optLINEID_COMP_Click;

            optKG.Click += OptKG_Click;
            chkNC3658.Click += chkNC3658_Click;
            chkIncludeSupportTags.Click += chkIncludeSupportTags_Click;

            // Both DB choices share one handler, which reads the state of the pair.
            optLDT_Local.Click += optPrjSpecDB_Click;
            cmdFind_LDT.Click += cmdFind_LDT_Click;
            optNODB.Click += optPrjSpecDB_Click;

            // The three colour rows share their three handlers and are told apart by the sender's
            // Name.
            txtColor1_TPer.TextChanged += txtColor_TPer_TextChanged;
            txtColor1_TPer.KeyDown += txtColor_TPer_KeyDown;
            cmdColor1.Click += cmdColorChange_Click;
            txtColor2_TPer.TextChanged += txtColor_TPer_TextChanged;
            txtColor2_TPer.KeyDown += txtColor_TPer_KeyDown;
            cmdColor2.Click += cmdColorChange_Click;
            txtColor3_TPer.TextChanged += txtColor_TPer_TextChanged;
            txtColor3_TPer.KeyDown += txtColor_TPer_KeyDown;
            cmdColor3.Click += cmdColorChange_Click;
            cmdResetIFCColors.Click += cmdResetIFCColors_Click;

            tbLicense.AddHandler(Selector.SelectedEvent, tabChanged);
            cmdNewLicense.Click += cmdNewLicense_Click;
            cmdLatestVersion.Click += cmdLatestVersion_Click;
        }

        /// <summary>
        /// Places the elements into containers from the innermost outward. Each element is added
        /// exactly once, because a second placement would throw.
        /// </summary>
        private void BuildLayout()
        {
            // Menus
            MenuItem mnuSourceFile = new MenuItem { Header = "Open Files" };
            mnuSourceFile.Click += cmdSourceFile_Click;

            // Items appear in the submenu in the order they are added.
            mnuFile.Items.Add(mnuSourceFile);
            mnuFile.Items.Add(mnuAppendRef);
            mnuFile.Items.Add(mnuImportSuppMap);
            mnuFile.Items.Add(mnuExportSuppMap);
            mnuFile.Items.Add(mnuExportIFC);
            mnuFile.Items.Add(mnuCreatesPDFsforOpendISOSources);
            mnuFile.Items.Add(mnuMergeISOs);
            mnuFile.Items.Add(menuConvert);
            mnuFile.Items.Add(mnuLaunchHSGen);
            mnuFile.Items.Add(menuExit);

            mnuTools.Items.Add(mnuChangeToRevisionModel);
            mnuTools.Items.Add(mnuCreatesPDFs);
            mnuTools.Items.Add(mnuSupportMappTbl);
            mnuTools.Items.Add(mnuLaunchSReport);
            mnuTools.Items.Add(mnuLaunchsPDFViewer);
            mnuTools.Items.Add(mnuLaunchsSSol);

            Menu mainMenu = new Menu();
            mainMenu.Items.Add(mnuFile);
            mainMenu.Items.Add(mnuTools);

            // Status
            Fill(sPanelColorIndex, lblColorC2, txtColorC2, lblPthkWarning, txtPthkWarning);
            // Horizontal, so status text, progress bar, elapsed time and the colour panel run left
            // to right.
            StackPanel statusPanel = Stack(lblStatus, pbProgress, lblTimeElasped, sPanelColorIndex);
            statusPanel.Orientation = Orientation.Horizontal;

            // Home
            grpCutOffOptions.Content = Stack(chkCutOff, chkCutOff2, cmbCutoffSize);
            // The Home tab stacks vertically in this order, from the DB and project lines at the
            // top down to cmdSave.
            Fill(tabHome, lblDB, lblPRJSPECDB, lblPRJ, lblPRJNO, cmdAppendReference, cmdSourceFile,
                chkSortperNode, chkSmartSSUpdate, chkAutoZoomforFileList, lstFILE, cmbC2Version,
                grpCutOffOptions, cmdWF, lblWF, lblTarget, cmdSave);
            tbHome.Content = tabHome;

            // Drawing and source
            zborder.Child = imgPDF;
            tbDrawing.Content = Stack(zborder, chkViewC2ISO);
            tbSource.Content = txtSource;

            // Plot
            tbGroup.Content = Stack(cmdGrUpUp, cmdGrUp, cmdGrDown, cmdGrDownDown, cmdGroup_Reorder, lstGRP);
            tbSegment.Content = Stack(cmdSEGMUpUp, cmdSEGMUp, cmdSEGMDown, cmdSEGMDownDown, cmdSpecialSort,
                cmdSEGM_Reorder, cmdReverse, cmdSplit, cmdMerge, cmdForcedConnection, cmdRemove, lstSEGM);
            // The Element and Line tabs show only their list, with no buttons.
            tbElement.Content = lstEL;
            tbLine.Content = lstLINE;

            fmVessel.Content = Stack(lblEQ_TYPE, cmbEQ_TYPE, lblEQ_DIR, cmbEQ_DIR, lblEQ_LINENO, cmbEQ_LINENO,
                lblEQ_MATCODE, cmbEQ_MATCODE, lblEQ_OD, txtEQ_OD, lblEQ_THK, txtEQ_THK,
                lblEQ_Geo1, txtEQ_Geo1, lblEQ_Geo2, txtEQ_Geo2);
            fmAnchor.Content = Stack(lblEQ_Geo3, txtEQ_Geo3, lblEQ_Geo4, txtEQ_Geo4, lblEQ_Geo5, txtEQ_Geo5);
            fmAtFlange.Content = Stack(optAtFlange, optAtWelding);
            fmEachNozzle.Content = Stack(lstNozzle, lblEQ_NOZ_L, txtEQ_NOZ_L, lblEQ_OD2, txtEQ_OD2, lblNote,
                lblDX, txtDX, lblEQ_NOZ_OD, txtEQ_NOZ_OD, lblEQ_THK2, txtEQ_THK2, lblDY, txtDY,
                lblEQ_NOZ_THK, txtEQ_NOZ_THK, chkEQ_NOZ_ELBOW, lblDZ, txtDZ);

            // Fill with a single stack puts every equipment control into column 0 of its own grid.
            Fill(grInputsforEquipment, Stack(lstEquipment, fmVessel, fmAnchor, cmdEqAddNew, cmdEqRemove,
                fmAtFlange, fmEachNozzle, cmdEQApply));

            // Two 1* columns split the tab evenly, with the inputs on the left and imgEQ on the
            // right.
            Grid equipmentGrid = new Grid();
            equipmentGrid.ColumnDefinitions.Add(new ColumnDefinition());
            equipmentGrid.ColumnDefinitions.Add(colImage);
            // Column 0 is also the default; setting it keeps the placement explicit beside imgEQ's
            // column 1.
            Grid.SetColumn(grInputsforEquipment, 0);
            Grid.SetColumn(imgEQ, 1);
            Fill(equipmentGrid, grInputsforEquipment, imgEQ);
            tbEquipment.Content = equipmentGrid;

            tcPlot.Items.Add(tbGroup);
            tcPlot.Items.Add(tbSegment);
            tcPlot.Items.Add(tbElement);
            tcPlot.Items.Add(tbLine);
            tcPlot.Items.Add(tbEquipment);

            Fill(stpLDT, lstLDT);
            // The nested plot tabs sit above the zoom box, the Show Plot button and the LDT list.
            tbPlot.Content = Stack(tcPlot, chkAutoZoom, cmdShowPlot, stpLDT);

            // Data grids
            tbPMatl.Content = Stack(txtPipeUnit, grdPipe);
            tbLCond.Content = Stack(txtLineUnit, cmdGetGPIMs, cmdExportGPIMsLDT, grdLine);
            tbRB.Content = Stack(optRB_3D, optRB_C2, optRB_AP, txtRBUnit, grdRB);
            tbPSupp.Content = Stack(txtSuppUnit, cmdSupportApply, cmdSuppMappingRules, grdSupp);
            tbFlange.Content = Stack(grdFlange, grdBolt);

            // Options
            tbGeneral.Content = Stack(cmbNorth, chkZAxisVertical, txtAMB_TEMP, cmbCode, cmbStandard,
                chkEquipAnchor, chkKeepISOBreakNodes, txtDFolder_MDB, cmdFind, cmdResetUserData,
                chkServer, txtDFolder_SERVER, cmdFind_Server);
            tbPCF.Content = Stack(chk_PCF_AREA, chk_PCF_PIPESPEC, optLINEID_PR, optLINEID_PCFATT, txt_PCF_ATT,
                optLINEID_PCFFN, optLINEID_CA, lbl_PCF_C_Fluid, cmb_PCF_C_Fluid, lbl_PCF_C_LINE, cmb_PCF_C_LINE,
                lbl_PCF_C_AREA, cmb_PCF_C_AREA, lbl_PCF_RATI, cmb_PCF_RATI);
            tbIDF.Content = Stack(chk_IDF_AREA, chk_IDF_PIPESPEC, optLINEID_6, optLINEID_7, optLINEID_IDFFN,
                optLINEID_COMP, lbl_IDF_C_Fluid, cmb_IDF_C_FLUID, lbl_IDF_C_LINE, cmb_IDF_C_LINE,
                lbl_IDF_C_AREA, cmb_IDF_C_AREA, lbl_IDF_RATI, cmb_IDF_RATI);
            tbSupport.Content = Stack(txtMu, txtMu_GUIDE, txtMu_LIM, txtMu_SPL, txtGap_GUIDE, txtGap_LIM,
                chkForBaseSupp, chkLIMGUIPreferred);
            tbCII.Content = Stack(cmbNodeIncreasement1, txtNodeIncreasement2, chkBendType, optNewton, optKG,
                chkDensityUnitKgPerCuM, chkLiberal, chkIgnoreSlope, txtIgnoreSlope, chkNC3658,
                chkSplitEL, txtSplitEL, chkIncludeSupportTags);
            tbNTL.Content = Stack(optNTL_Prop1, optNTL_Prop2);
            tbPrjSpecDB.Content = Stack(optLDT_Local, txtLDT_MDB, cmdFind_LDT, txtNoteforPrjSpecDB,
                optNODB, txtNoteforNoDB);
            tbNavis.Content = Stack(chkInsulT, txtColor1, txtColor1_TPer, cmdColor1,
                txtColor2, txtColor2_TPer, cmdColor2, txtColor3, txtColor3_TPer, cmdColor3,
                cmdResetIFCColors, optCircular, optRectangular, optPentagonal, optHexagonal, optOctagonal);

            // The nested option tabs appear in the order they are added.
            tcOption.Items.Add(tbGeneral);
            tcOption.Items.Add(tbPCF);
            tcOption.Items.Add(tbIDF);
            tcOption.Items.Add(tbSupport);
            tcOption.Items.Add(tbCII);
            tcOption.Items.Add(tbNTL);
            tcOption.Items.Add(tbPrjSpecDB);
            tcOption.Items.Add(tbNavis);

            // The configuration controls sit above the nested option tabs, so they apply across
            // all of them.
            tbOption.Content = Stack(cmbConfigs, cmdConfigNew, cmdConfigDelete, cmdConfigRename,
                cmdConfigImport, cmdConfigExport, tcOption);

            // License
            tbLicense.Content = Stack(fdLicense, cmdNewLicense, cmdLatestVersion,
                imgSK, imgGARNEMEX, imgSELTATOR, imgCYDENIX, imgSTD, imgVELRIVEX);

            // Top-level tab order follows the order of addition; a TabControl shows its first
            // item, tbHome, when nothing else is selected.
            tcMain.Items.Add(tbHome);
            tcMain.Items.Add(tbDrawing);
            tcMain.Items.Add(tbSource);
            tcMain.Items.Add(tbPlot);
            tcMain.Items.Add(tbPMatl);
            tcMain.Items.Add(tbLCond);
            tcMain.Items.Add(tbRB);
            tcMain.Items.Add(tbPSupp);
            tcMain.Items.Add(tbFlange);
            tcMain.Items.Add(tbOption);
            tcMain.Items.Add(tbLicense);

            // A DockPanel fills its last child by default, so tcMain takes the space left between
            // the top menu and the bottom status bar.
            DockPanel root = new DockPanel();
            DockPanel.SetDock(mainMenu, Dock.Top);
            DockPanel.SetDock(statusPanel, Dock.Bottom);
            Fill(root, mainMenu, statusPanel, tcMain);
            // Setting Content replaces anything the window held before with this tree.
            Content = root;
        }

        #endregion
    }
}

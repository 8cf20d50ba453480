using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
    /// <summary>
    /// FrmC2ISOs.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FrmC2ISOs : Window
    {
        private IsogenStatus isogenStatus;
        private List<SPDF> sPDFs;
        /// <summary>
        /// Supplies the job name key, the PCF report folder and the flag telling whether ISO breaks
        /// are controlled.
        /// </summary>
        private RalleTro.Tools.SReport sReport;
        private Config_SReport config_SReport;
        private PrjSpecDB_SReport prjSpecDB_SReport;

        public string Path_PCF = "";
        /// <summary>
        /// These getters read the underlying object each time, so they reflect its current values.
        /// </summary>
        public string File_Name_Key { get => sReport.JOBNAME2; }
        public string Folder_PCF { get => sReport.ReportFileDirectory; }
        public string Folder_ISOs { get => config_SReport.DFOLDER_DWG; }
        public string Folder_sPDFs { get => config_SReport.DFOLDER_SPDF; }
        public bool IsControlled_C2ISOBreak { get => sReport.IsControlled_C2ISOBreak; }
        public bool IsShow_NSGap { get => config_SReport.ISC2ISO_SHOWNSGAP.ToBool(); }
        public double STDGap { get => config_SReport.C2ISO_STDGAP.ToDouble(); }
        public bool IsIgnore_ZEROAndLessGap { get => config_SReport.ISC2ISO_IGNOREZEROANDLESSGAP.ToBool(); }
        public bool IsShow_NSMu { get => config_SReport.ISC2ISO_SHOWNSMU.ToBool(); }
        public double STDMu { get => config_SReport.C2ISO_STDMU.ToDouble(); }
        public bool IsIgnore_ZEROMu { get => config_SReport.ISC2ISO_IGNOREZEROMU.ToBool(); }

        public bool IsShow_NSMu_Lateral { get => config_SReport.ISC2ISO_SHOWNSMU_LATERAL.ToBool(); }
        public double STDMu_Lateral { get => config_SReport.C2ISO_STDMU_LATERAL.ToDouble(); }
        public bool IsIgnore_ZEROMu_Lateral { get => config_SReport.ISC2ISO_IGNOREZEROMU_LATERAL.ToBool(); }

        public bool IsInclude_NSNPS { get => config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool(); }
        public bool IsShow_Loads { get => config_SReport.ISC2ISO_SHOWLOADS.ToBool(); }
        public bool IsShow_Displacements { get => config_SReport.ISC2ISO_SHOWDISPLACEMENTS.ToBool(); }

        /// <summary>
        /// IDs of the PDFs chosen for conversion; its count is the planned number of ISOs.
        /// </summary>
        List<int> wsPDFIDs;
        public List<C2ISO> C2ISOs = new List<C2ISO>();
        public List<C2PCF> C2PCFs = new List<C2PCF>();

        /// <summary>
        /// 선택한 PDF가 C1일 때 : Wizard에서 PCF 요청한 PDF가 C1이고, 이를 ISO로 변환코자할 때 True
        /// </summary>
        private bool isPDFfromC2 { get; set; } = false;
        private int c2ISOs_Planned { get => wsPDFIDs.Count; }

        /// <summary>
        /// 선정한 값 범위 안에 드는 Terminal END Node ID
        /// </summary>
        List<int> tEENodes = new List<int>();

        /// <summary>
        /// 원본 출처 : pcf
        /// </summary>
        List<C2PCF_NODE_B> nODEs_ISO_Break = new List<C2PCF_NODE_B>();

        /// <summary>
        /// 원본 출처 : pcf
        /// </summary>
        List<C2PCF_NODE_E> nODEs_ISO_End = new List<C2PCF_NODE_E>();

        private BackgroundWorker bworker;
        private FileSystemWatcher watcher;
        /// <summary>
        /// Start times and elapsed milliseconds for the PCF and ISO stages; the counters are zero
        /// until assigned.
        /// </summary>
        private DateTime pcf_start;
        private int pcf_millisecond { get; set; } = 0;
        private int iso_millisecond { get; set; } = 0;
        private DateTime iso_start { get; set; }
        /// <summary>
        /// Returns the preset StartSheetNo only when breaks are not controlled and fewer PDFs were
        /// chosen than exist. For example, 2 of 5 chosen gives StartSheetNo, while 5 of 5 or an
        /// empty sPDFs list gives 1.
        /// </summary>
        private int startSheetNoforAutoBreak
        {
            get
            {
                if (!IsControlled_C2ISOBreak)
                {
                    if (sPDFs.Count() > 0)
                        if (wsPDFIDs.Count < sPDFs.Count())
                            return FrmSelectsPDFs.StartSheetNo; // 지정한 PDF만 ISO 만들 때는 사전에 JOB에 넣었던 SheetNo
                }

                return 1; // 마지막 pcf에서 바로 분할하는 경우도 IsControlled_C2ISOBreak이 false이다.
            }
        }

        /// <summary>
        /// Readonly, so every lock on it uses the same instance.
        /// </summary>
        private readonly object watcherLock = new object();

        /// <summary>
        /// Keeps the given references as fields and hooks Closed so StopWatching runs when the
        /// window closes.
        /// </summary>
        public FrmC2ISOs(RalleTro.Tools.SReport _sReport, List<SPDF> _sPDFs, Config_SReport _config_SReport, PrjSpecDB_SReport _prjSpecDB_SReprot, IsogenStatus _isogenStatus, List<int> _wsPDFIDs, bool _isSortperNode)
        {
            InitializeComponent();
            sReport = _sReport;
            sPDFs = _sPDFs;
            config_SReport = _config_SReport;
            prjSpecDB_SReport = _prjSpecDB_SReprot;
            isogenStatus = _isogenStatus;
            wsPDFIDs = _wsPDFIDs;
            IsSortPerNode = _isSortperNode;
            Closed += (s, ev) => StopWatching();
        }
        private void CmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only requests cancellation, which is allowed because WorkerSupportsCancellation is
            // set. The work stops only when DoWork notices the request.
            bworker.CancelAsync();
        }

        /// <summary>
        /// Sort the line by the ends nodes
        /// </summary>
        private bool IsSortPerNode { get; set; } = false;

        private bool isDWGCreated = false;

        /// <summary>
        /// Waiting for ContentRendered means the window is visible before work begins. All handlers
        /// are attached before RunWorkerAsync so that no progress or completion event is missed.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            bworker = new BackgroundWorker();
            bworker.WorkerSupportsCancellation = true;
            bworker.WorkerReportsProgress = true;
            bworker.DoWork += bworker_DoWork;
            bworker.ProgressChanged += bworker_ProgressChanged;
            bworker.RunWorkerCompleted += bworker_RunWorkerCompleted;

            // The bar shows indeterminate progress from the moment the background run starts.
            pbC2PCFs.IsIndeterminate = true;
            bworker.RunWorkerAsync();
        }
    }
}

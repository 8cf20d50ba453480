/*
 * Opens the PDF creator dialog from a menu item. It first gathers job data from the project spec
 * database when that database is enabled and available, and otherwise uses the custom config name
 * as the job number. Line-ID extraction settings are copied from the config into static
 * LineIDExtrOps members, and the dialog is shown modally. Afterwards its folder choices and those
 * settings are written back to the config. The viewport mouse handlers have empty bodies.
 */
using RalleTro;
using RalleTro.Tools;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using RalleTro.Extensions;
namespace S_Report;

public partial class FrmSReport : Window
{
    private void MnusPDFCreate_Click(object sender, RoutedEventArgs e)
    {
        // The instance is created on demand so that the S_*_SPEC_TBLs read when the dialog is
        // built come from a non-null object, even when the spec branch below is skipped.
        if (prjSpecDB_SReport == null)
        {
            prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
        }

        // JOBNOs stays null and prj_SpecDB stays "N/A" unless the spec branch runs, while JOBNO is
        // replaced in both branches.
        List<string>? JOBNOs=null;

        string JOBNO = "_";
        string prj_SpecDB = "N/A";

        if (config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport.IsSPECDBAvailable)
        {
            // A fresh instance is built from the configured path before reading job numbers and
            // project name. Fill_All_PRJ_SPEC_TBLs must run before the dialog initializer reads
            // the spec tables.
            prjSpecDB_SReport = new PrjSpecDB_SReport(config_SReport.PRJSPEC_MDB_PATH);
            JOBNOs = prjSpecDB_SReport.ReturnAllJobNos();
            JOBNO = prjSpecDB_SReport.PRJ_NAME;
            prjSpecDB_SReport.Fill_All_PRJ_SPEC_TBLs();
            prj_SpecDB = config_SReport.PRJSPEC_MDB_PATH;
        }
        else
        {
            JOBNO = config_SReport.CUSTOMCONFIG;
        }

        // These values go into static members rather than dialog parameters, so they must be set
        // before the dialog is created and shown.
        FrmSPDFCreator.NorthDir = NorthDir;
        LineIDExtrOps.OPT_IDF_LINEID = config_SReport.OPT_IDF_LINEID;
        LineIDExtrOps.OPT_PCF_LINEID = config_SReport.OPT_PCF_LINEID;
        LineIDExtrOps.LINE_ID_DELIMITER = config_SReport.LINE_ID_DELIMITER;
        LineIDExtrOps.LINE_ID_FLUID_IDF = config_SReport.LINE_ID_FLUID_IDF;
        LineIDExtrOps.LINE_ID_SERIAL_IDF = config_SReport.LINE_ID_SERIAL_IDF;
        LineIDExtrOps.LINE_ID_AREA_IDF = config_SReport.LINE_ID_AREA_IDF;
        LineIDExtrOps.LINE_ID_FLUID_PCF = config_SReport.LINE_ID_FLUID_PCF;
        LineIDExtrOps.LINE_ID_SERIAL_PCF = config_SReport.LINE_ID_SERIAL_PCF;
        LineIDExtrOps.LINE_ID_AREA_PCF = config_SReport.LINE_ID_AREA_PCF;
        LineIDExtrOps.LINE_ID_SPLIT = config_SReport.LINE_ID_SPLIT;
        LineIDExtrOps.LINE_ID_START = config_SReport.LINE_ID_START;
        LineIDExtrOps.LINE_ID_LENGTH = config_SReport.LINE_ID_LENGTH;
        LineIDExtrOps.LINE_ID_LENGTH2 = config_SReport.LINE_ID_LENGTH2;
        LineIDExtrOps.CMBLINE_ID_ORDER = config_SReport.CMBLINE_ID_ORDER;
        // The IDF and PCF area flags both take the single CHKAREAUSED value, and the pipe-spec
        // flags both take CHKPIPESPECUSED.
        LineIDExtrOps.CHK_IDF_AREA = config_SReport.CHKAREAUSED;
        LineIDExtrOps.CHK_PCF_AREA = config_SReport.CHKAREAUSED;
        LineIDExtrOps.CHK_IDF_PIPESPEC = config_SReport.CHKPIPESPECUSED;
        LineIDExtrOps.CHK_PCF_PIPESPEC = config_SReport.CHKPIPESPECUSED;
        LineIDExtrOps.ATT_PCF_LINEID = config_SReport.ATT_PCF_LINEID;

        string Folder_PDF= config_SReport.FOLDER_PDF_CREATOR;
        bool IsFolder_PDF = config_SReport.ISFOLDER_PDF_CREATOR.ToBool();
        string Folder_sPDF =config_SReport.FOLDER_SPDF_CREATOR;

        var frmPDFCreator = new FrmSPDFCreator(MyPrograms.SReport, prj_SpecDB,MyLicense.Company, Folder_PDF,IsFolder_PDF,Folder_sPDF )
        {
            JOBNOs = JOBNOs,
            JOBNO = JOBNO,
            S_LINE_SPEC_TBLs = prjSpecDB_SReport.S_LINE_SPEC_TBLs,
            S_PIPE_SPEC_TBLs = prjSpecDB_SReport.S_PIPE_SPEC_TBLs,
            S_INSUL_SPEC_TBLs = prjSpecDB_SReport.S_INSUL_SPEC_TBLs
        };
        // ShowDialog blocks until the dialog closes, so the reads below see whatever the user left
        // in the dialog and in LineIDExtrOps.
        frmPDFCreator.ShowDialog();

        config_SReport.FOLDER_PDF_CREATOR = frmPDFCreator.Folder_PDF;
        config_SReport.ISFOLDER_PDF_CREATOR = frmPDFCreator.IsFolder_PDF.ToString();
        config_SReport.FOLDER_SPDF_CREATOR = frmPDFCreator.Folder_sPDF;

        // Only the options listed here are written back. The CHK_ area and pipe-spec flags are not
        // copied to the config.
        config_SReport.OPT_IDF_LINEID = LineIDExtrOps.OPT_IDF_LINEID;
        config_SReport.OPT_PCF_LINEID = LineIDExtrOps.OPT_PCF_LINEID;
        config_SReport.LINE_ID_DELIMITER = LineIDExtrOps.LINE_ID_DELIMITER;
        config_SReport.LINE_ID_FLUID_IDF = LineIDExtrOps.LINE_ID_FLUID_IDF;
        config_SReport.LINE_ID_SERIAL_IDF = LineIDExtrOps.LINE_ID_SERIAL_IDF;
        config_SReport.LINE_ID_AREA_IDF = LineIDExtrOps.LINE_ID_AREA_IDF;
        config_SReport.LINE_ID_FLUID_PCF = LineIDExtrOps.LINE_ID_FLUID_PCF;
        config_SReport.LINE_ID_SERIAL_PCF = LineIDExtrOps.LINE_ID_SERIAL_PCF;
        config_SReport.LINE_ID_AREA_PCF = LineIDExtrOps.LINE_ID_AREA_PCF;
        config_SReport.LINE_ID_SPLIT = LineIDExtrOps.LINE_ID_SPLIT;
        config_SReport.LINE_ID_START = LineIDExtrOps.LINE_ID_START;
        config_SReport.LINE_ID_LENGTH = LineIDExtrOps.LINE_ID_LENGTH;
        config_SReport.LINE_ID_LENGTH2 = LineIDExtrOps.LINE_ID_LENGTH2;
        config_SReport.CMBLINE_ID_ORDER = LineIDExtrOps.CMBLINE_ID_ORDER;
        config_SReport.ATT_PCF_LINEID = LineIDExtrOps.ATT_PCF_LINEID;
       
        frmPDFCreator = null;

    }
    #region Tools
    private void MainViewPort_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
    }

    private void MainViewPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }
    #endregion
}

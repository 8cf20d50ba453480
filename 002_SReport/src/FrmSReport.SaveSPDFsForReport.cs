/*
 * Saves the report PDFs whose FILE_ID is in the requested list. It first refreshes node, element,
 * nozzle, note and coordinate tables once, so every file in the batch reads the same data. A file
 * flagged IsTobeUpdated gets its report text, flags, units and view box rebuilt before a full
 * save. Any other file only has its continued-node string recomputed, and is saved only if that
 * string changed. Progress is reported after each file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmSReport.xaml
    /// </summary>
    public partial class FrmSReport : Window
    {
        public async Task SavesPDFsAsyncforSReport(List<int> doSaveFileIDs, IProgress<RalleTro.ProgressReportModel> progress)
        {
            var report = new RalleTro.ProgressReportModel();
	         int num = 0;
	         List<int> nodes = new List<int>();
	         List<int> source_Type13_Nodes = new List<int>();
	         // The continued-node lists are filled once here and reused for every file at the
	         // per-file calls below.
	         sReport.Return_Nodes_Continued(ref nodes, ref source_Type13_Nodes);

	         // Only element rows with EL_REF_FID of zero or more feed the minimum node numbers.
	         RalleTro.Tools.SReport.MinNodeNos = RalleTro.Tools.CII_EL_TBL.GetMinNodeNos(sReport.CII_EL_TBLs.Where((RalleTro.Tools.CII_EL_TBL r) => r.EL_REF_FID >= 0).ToList());

	         UpdateMinNodeforsPDFs(sPDFs);
	         UpdateL_NOZZLES_TBLs();
	         sReport.TableFill_REST_NOTE_TBL(false);
	         RalleTro.Tools.CII_COOR_TBL.Update_COOR_FID(sReport.CII_COOR_TBLs, sReport.CII_EL_TBLs, sReport.CII_BEND_TBLs);
	         // Files are taken in sPDFs order, and a FILE_ID listed twice still saves that file
	         // once.
	         foreach (RalleTro.SPDF item in sPDFs.Where((RalleTro.SPDF sPDF) => doSaveFileIDs.Contains(sPDF.FILE_ID)))
	         {
		         bool IsSaved = false;
		         if (item.IsTobeUpdated)
		         {
			         string strSReport = "";
			         string res_NODES_Continued_Str = "";
			         string res_ENG_TAGNOs = "";
			         bool IsSpring = false;
			         bool IsNozzle = false;
			         bool ISEJoint = false;
			         List<int> Nodes_Valid = new List<int>();
			         // Each ref local starts from a fresh default on every pass, so values from
			         // the previous file cannot leak into this one.
			         sReport.ReturnStringfromTableforSPDF(item.FILE_ID, item.IsCaptain, item.sGenM, nodes, source_Type13_Nodes, ref strSReport, ref IsSpring, ref IsNozzle, ref ISEJoint, ref res_NODES_Continued_Str, ref res_ENG_TAGNOs, ref Nodes_Valid);
			         item.StrSReport = strSReport;
			         item.IsSpring = IsSpring;
			         item.IsNozzle = IsNozzle;
			         item.ISEJoint = ISEJoint;
			         // An empty configured name falls back to the current Windows user name.
			         item.StressedBy = ((config_SReport.STRESSEDBY == "") ? System.Windows.Forms.SystemInformation.UserName : config_SReport.STRESSEDBY);
			         item.NODES_Continued_Str = res_NODES_Continued_Str;
			         item.ENG_TAGNOs = res_ENG_TAGNOs;
			         item.Nodes_Valid = Nodes_Valid;
			         item.PRJ_NAME = JOBNO;
			         item.Date_SReport = sReport.FDate;
			         item.Unit_L = RalleTro.Tools.EL_PRITERO.UNIT_L;
			         // Units come from the project spec database when it is available. Otherwise
			         // they come from the input units table, normalised so that " bar. " becomes
			         // "BAR".
			         if (prjSpecDB_SReport != null && prjSpecDB_SReport.IsSPECDBAvailable)
			         {
				         item.Unit_P = prjSpecDB_SReport.UNIT_P;
				         item.Unit_T = prjSpecDB_SReport.UNIT_T;
				         item.Unit_D = prjSpecDB_SReport.UNIT_D;
			         }
			         else
			         {
				         item.Unit_P = sReport.INPUT_UNITS_TBL.PRESSURE.Trim().ToUpper().Replace(".", "");
				         item.Unit_T = sReport.INPUT_UNITS_TBL.TEMP.Trim().ToUpper().Replace(".", "");
				         item.Unit_D = sReport.INPUT_UNITS_TBL.INSUL_DENSITY.Trim().ToUpper().Replace(".", "");
			         }
			         // Only this file's elements with EL_BENDAUX above zero and both end nodes in
			         // Nodes_Valid are chosen.
			         List<int> eL_IDs = (from r in sReport.CII_EL_TBLs.Where((RalleTro.Tools.CII_EL_TBL r) => r.EL_REF_FID == item.FILE_ID && r.EL_BENDAUX > 0 && Nodes_Valid.Contains(r.EL_FROM) && Nodes_Valid.Contains(r.EL_TO))
				         select r.EL_ID).ToList();
			         if (eL_IDs.Count() > 0)
			         {
				         // North direction is set on the view boxes of every file in the batch,
				         // not only this one.
				         IEnumerable<RalleTro.Tools.VBOX> vBoxes = sReport.VBoxes.Where((RalleTro.Tools.VBOX r) => doSaveFileIDs.Contains(r.F_ID));
				         if (vBoxes.Count() > 0)
				         {
					         foreach (RalleTro.Tools.VBOX mT in vBoxes)
					         {
						         mT.NorthDir = NorthDir;
					         }
				         }
				         item.VBox.Update(sReport.VBoxes.Where((RalleTro.Tools.VBOX r) => eL_IDs.Contains(r.EL_ID)).ToList());
			         }
			         else if (item.IsWithISOSource && item.sGenM != null)
			         {
				         if (item.sGenM.VBox.NorthDir != NorthDir)
				         {
					         item.sGenM.VBox.NorthDir = NorthDir;
				         }
				         item.VBox.Update(item.sGenM.VBox);
			         }
			         item.SavesPDFwithPropertiesforSReport(ref IsSaved);
			         // These flags are cleared only when the save succeeded.
			         if (IsSaved)
			         {
				         item.IsTobeUpdated = false;
				         item.IsAnnotationChanged = false;
			         }
		         }
		         else
		         {
			         // The shared report object keeps this flag set for all later progress
			         // reports.
			         report.IsContinuedNotesOnly = true;
			         List<int> Nodes_ContinuedNew = new List<int>();
			         string NODES_Continued_StrNew = "";
			         sReport.Return_Nodes_Continued_For_A_File(nodes, source_Type13_Nodes, item.FILE_ID, item.sGenM, ref Nodes_ContinuedNew);
			         if (Nodes_ContinuedNew.Count > 0)
			         {
				         // For example, nodes 10 and 20 give "10,20", while an empty list leaves
				         // "".
				         NODES_Continued_StrNew = string.Join(",", Nodes_ContinuedNew.ToArray());
			         }
			         // The file is rewritten only when the continued-node string differs, and
			         // IsAnnotationChanged is left untouched.
			         if (NODES_Continued_StrNew != item.NODES_Continued_Str)
			         {
				         item.NODES_Continued_Str = NODES_Continued_StrNew;
				         item.SavesPDFwithNODES_CONTINUED_STRforSReport(ref IsSaved);
				         if (IsSaved)
				         {
					         item.IsTobeUpdated = false;
				         }
			         }
		         }
		         num++;
		         // The divisor is all sPDFs, not only the selected ones, so saving 2 of 8 files
		         // reports 12 and then 25.
		         report.PercentageComplete = num * 100 / sPDFs.Count();
		         progress.Report(report);
	         }
        }
    }
}

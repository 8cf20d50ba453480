/*
 * Builds a support-load table workbook from the viewer's loaded stress documents, in the layout of
 * whichever company tag is most common among them. The menu handler asks for a save path and
 * brings column steel data into existing reports. It then runs a processing dialog for latest
 * documents that have no report yet. Next it gathers load rows and restraint notes from every
 * report, flags suspect bend restraints and drops duplicate rows and notes. Finally it checks
 * units, hands everything to one Report_Support_Loads writer, and detaches the reports that the
 * dialog was given.
 */
using System; 
using System.Data; 
using System.IO; 
using System.Collections.Generic; 
using System.Drawing;
using System.Windows; 
using System.Windows.Input;
using System.Windows.Controls; 
using System.Windows.Media; 
using System.Windows.Media.Animation;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using System.Windows.Controls.Primitives;
using RalleTro.Steel;
using System.Security.Policy;
using RalleTro.Extensions;
using RalleTro;
using RalleTro.Tools;
using Colors = System.Windows.Media.Colors;
using SPDFViewer;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;
using System.Security.AccessControl;
using Application = System.Windows.Application;
using Pen = System.Windows.Media.Pen;


namespace SPDFViewer
{
    public partial class FrmSPDFViewer : Window
    {
		#region Export Supports Load data (xlsx)
		/// <summary>
		/// Runs the whole export in order; any cancel or unit conflict returns before a file is
		/// written.
		/// </summary>
		private void mnuExportAllTheLoads_Click(object sender, RoutedEventArgs e)
		{
			int sortNo = 0;
			string path_file = "";
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "Excel File (*.xlsx)|*.xlsx";
			string suggestedPrjName = "PROJECT NAME";
			// Suggests the most frequent non-empty PRJ_NAME; for example, three documents named
			// "A" and one named "B" give "A", and a tie goes to the name seen first.
			if (sPDFs.Where((SPDF r) => r.PRJ_NAME != "").Count() > 0)
			{
				suggestedPrjName = (from gr in sPDFs.Where((SPDF r) => r.PRJ_NAME != "").GroupBy((SPDF r) => r.PRJ_NAME)
						 orderby gr.Count() descending
						 select gr.Key).First();
			}
			saveFileDialog.FileName = $"Support Load Table ({suggestedPrjName}).xlsx";
			// ShowDialog returns a nullable bool, so a closed or cancelled dialog leaves path_file
			// empty and the method returns.
			if (saveFileDialog.ShowDialog() == true)
			{
				path_file = saveFileDialog.FileNames[0];
			}
			if (path_file == "")
			{
				return;
			}
			// Latest documents above level 2 that already hold a report get column steel data
			// merged into their load and coordinate tables, with horizontal beams passed but
			// apply_horibeams set to false.
			List<SPDF> latestsPDFs = (from r in sPDFs
							   where r.IsLatest && StringExtensions.ToInt32(r.LEVEL) > 2 && r.sReport != null
							   select r).ToList();
			if (latestsPDFs.Count > 0 && strSteels.Where((StrSteel r) => r.IsColumn).Count() > 0)
			{
				foreach (SPDF reportedsPDF in latestsPDFs)
				{
					StrSteel.UpdateSteelDataforLoadTable(reportedsPDF.sReport.LOADS_TBLs, reportedsPDF.sReport.CII_COOR_TBLs, strSteels.Where((StrSteel r) => r.IsColumn).ToList(), strSteels.Where((StrSteel r) => r.IsHoriBeam).ToList(), apply_horibeams: false);
				}
			}
			// latestsPDFs is reused for latest level 3+ documents without a report; this same list
			// is cleared again after the export.
			latestsPDFs = (from r in sPDFs
					where r.IsLatest && StringExtensions.ToInt32(r.LEVEL) > 2 && r.sReport == null
					select r).ToList();
			if (latestsPDFs.Count > 0)
			{
				FrmProcessingsPDFs frmProcessingsPDFs = new FrmProcessingsPDFs(latestsPDFs, strSteels, 100.0);
				frmProcessingsPDFs.ShowDialog();
				// On cancel, every document handed to the dialog has its report reset to null so
				// none is left half-processed.
				if (!frmProcessingsPDFs.IsOK)
				{
					foreach (SPDF cancelledsPDF in latestsPDFs)
					{
						cancelledsPDF.sReport = null;
					}
					return;
				}
			}
			Companies companies = Companies.Default;
			// The Company string found on most documents picks the workbook layout; a string that
			// matches none of the listed enum names keeps Companies.Default.
			var companyGroups = (from gr in sPDFs.GroupBy((SPDF r) => r.Company)
												  orderby gr.Count() descending
												  select new { Key = gr.Key }).ToList();
			if (Enumerable.Count(companyGroups) > 0)
			{
				var topCompany = companyGroups.First();
				if (topCompany.Key == Companies.HRSTG.ToString())
				{
					companies = Companies.HRSTG;
				}
				else if (topCompany.Key == Companies.GARNEMEX.ToString())
				{
					companies = Companies.GARNEMEX;
				}
				else if (topCompany.Key == Companies.SGC.ToString())
				{
					companies = Companies.SGC;
				}
				else if (topCompany.Key == Companies.HTE.ToString())
				{
					companies = Companies.HTE;
				}
				else if (topCompany.Key == Companies.HWENC.ToString())
				{
					companies = Companies.HWENC;
				}
				else if (topCompany.Key == Companies.SP3D.ToString())
				{
					companies = Companies.SP3D;
				}
			}
			List<LOADS_TBL> loads = new List<LOADS_TBL>();
			List<REST_NOTE_TBL> restNotes = new List<REST_NOTE_TBL>();
			// Collects from every document with a report, not only the latest ones.
			foreach (SPDF sPDF_WithReport in from r in sPDFs
								   where r.sReport != null
								   select r)
			{
				// Finds elements that carry both bend and restraint data with |EL_REF_VY| > 0.99,
				// keeps restraints of type 2, 4 or 9, pairs each with the next element (EL_ID + 1)
				// and with the load rows at the restraint node, and exposes that next element's
				// direction.
				var bendRestraints = from r1 in sPDF_WithReport.sReport.CII_EL_TBLs.Where(delegate (CII_EL_TBL r)
																													{
																														if (r.EL_BENDAUX > 0 && r.EL_RESAUX > 0)
																														{
																															return DoubleExtensions.Abs(r.EL_REF_VY) > 0.99;
																														}
																														return false;
																													})
																						 join r2 in from r in sPDF_WithReport.sReport.CII_REST_TBLs
																										where new int[3] { 2, 4, 9 }.Contains(r.REST_TYPE)
																										select r on r1.EL_RESAUX equals r2.REST_ID
																						 select new { r1, r2 } into r1r2
																						 join r3 in sPDF_WithReport.sReport.CII_EL_TBLs on r1r2.r1.EL_ID equals r3.EL_ID - 1
																						 select new { r1r2, r3 } into r1r2r3
																						 join r4 in sPDF_WithReport.sReport.LOADS_TBLs on r1r2r3.r1r2.r2.REST_NODE equals r4.NODE
																						 select new { r1r2r3.r1r2.r2.REST_NODE, r1r2r3.r1r2.r2.REST_TYPE, r1r2r3.r3.EL_REF_VX, r1r2r3.r3.EL_REF_VY, r1r2r3.r3.EL_REF_VZ, lOAD_TBL = r4 };
				foreach (var bendRestraint in bendRestraints)
				{
					// A row is flagged when the following element runs along X (type 2 or 9) or Z
					// (type 4 or 9) while the matching force is exactly zero; LOADS_TBL is a
					// reference type, so the note lands on the row added below.
					if (bendRestraint.REST_TYPE == 2 && DoubleExtensions.Abs(bendRestraint.EL_REF_VX) > 0.99 && DoubleExtensions.Abs(bendRestraint.lOAD_TBL.FX) == 0.0)
					{
						bendRestraint.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (bendRestraint.REST_TYPE == 4 && DoubleExtensions.Abs(bendRestraint.EL_REF_VZ) > 0.99 && DoubleExtensions.Abs(bendRestraint.lOAD_TBL.FZ) == 0.0)
					{
						bendRestraint.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (bendRestraint.REST_TYPE == 9 && DoubleExtensions.Abs(bendRestraint.EL_REF_VX) > 0.99 && DoubleExtensions.Abs(bendRestraint.lOAD_TBL.FX) == 0.0)
					{
						bendRestraint.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (bendRestraint.REST_TYPE == 9 && DoubleExtensions.Abs(bendRestraint.EL_REF_VZ) > 0.99 && DoubleExtensions.Abs(bendRestraint.lOAD_TBL.FZ) == 0.0)
					{
						bendRestraint.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
				}
				loads.AddRange(sPDF_WithReport.sReport.LOADS_TBLs);
				restNotes.AddRange(sPDF_WithReport.sReport.REST_NOTE_TBLs);
			}
			if (loads.Count() > 0)
			{
				sortNo = 0;
				// SORT numbers rows 1..n by calculation, ISO, node and load case so duplicates can
				// be told apart.
				foreach (LOADS_TBL load in loads.OrderBy((LOADS_TBL r) => r.CALCNAME).ThenBy((LOADS_TBL r) => r.ISONAME).ThenBy((LOADS_TBL r) => r.NODE)
					.ThenBy((LOADS_TBL r) => r.LCASE_NUM))
				{
					sortNo++;
					load.SORT = sortNo;
				}
				// A self-join on calculation, node and load case yields the higher SORT of each
				// matching pair; for rows numbered 4, 5 and 9 with one key it gives 5, 9 and 9, so
				// only row 4 stays.
				IEnumerable<int> duplicateSorts = from pair in loads.Join(loads, (LOADS_TBL r1) => new { r1.CALCNAME, r1.NODE, r1.LCASE_NUM }, (LOADS_TBL r2) => new { r2.CALCNAME, r2.NODE, r2.LCASE_NUM }, (LOADS_TBL r1, LOADS_TBL r2) => new { r1, r2 })
											   where pair.r1.SORT < pair.r2.SORT
											   select pair.r2.SORT;
				if (duplicateSorts.Count() > 0)
				{
					loads.RemoveAll((LOADS_TBL r) => duplicateSorts.Contains(r.SORT));
				}
				string exportFolder = System.IO.Path.GetDirectoryName(path_file);
				// The trailing backslash makes the later Replace strip the folder prefix fully, so
				// "C:\Exports\ISO\a.pdf" under "C:\Exports\" becomes "ISO\a.pdf".
				if (StringExtensions.Right(exportFolder, 1) != "\\")
				{
					exportFolder += "\\";
				}
				// Only the first document's folder decides whether relative links are offered.
				string directoryName = System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF);
				bool useRelativePaths = false;
				if (directoryName.StartsWith(exportFolder) && System.Windows.MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					useRelativePaths = true;
				}
				Dictionary<string, string> sPDFPaths = new Dictionary<string, string>();
				// Duplicate name/path pairs are removed first. The same name with two different
				// paths keeps the last path.
				foreach (var namePath in (from r in sPDFs.Where((SPDF r) => r.IsStressed && r.IsLatest)
													  select new { r.Name_sPDF2, r.Path_sPDF }).Distinct())
				{
					sPDFPaths[namePath.Name_sPDF2] = useRelativePaths ? namePath.Path_sPDF.Replace(exportFolder, "") : namePath.Path_sPDF;
				}
				// Restraint notes are matched to MAX-case load rows on file id and node to learn
				// their calculation name; the two queries are identical so they can be
				// self-joined.
				var notesWithLoads = restNotes.Join(from r in loads
																		   where r.CASE == "MAX"
																		   select r, (REST_NOTE_TBL r1) => new { FID = r1.REST_FID, NODE = r1.REST_NODE }, (LOADS_TBL r2) => new { FID = r2.ISO_FID, r2.NODE }, (REST_NOTE_TBL r1, LOADS_TBL r2) => new { r1.REST_NODE, r1.REST_FID, r2.CALCNAME });
				var notesWithLoads2 = restNotes.Join(from r in loads
																		   where r.CASE == "MAX"
																		   select r, (REST_NOTE_TBL r1) => new { FID = r1.REST_FID, NODE = r1.REST_NODE }, (LOADS_TBL r2) => new { FID = r2.ISO_FID, r2.NODE }, (REST_NOTE_TBL r1, LOADS_TBL r2) => new { r1.REST_NODE, r1.REST_FID, r2.CALCNAME });
				// For notes sharing a calculation and node, the one with the higher REST_FID is
				// chosen; FIDs 3 and 7 at one node mean the note with FID 7 is removed there.
				var repeatedNotes = from pair in notesWithLoads.Join(notesWithLoads2, r1 => new { r1.CALCNAME, r1.REST_NODE }, r2 => new { r2.CALCNAME, r2.REST_NODE }, (r1, r2) => new { r1, r2 })
														where pair.r1.REST_FID < pair.r2.REST_FID
														select new { pair.r2.REST_FID, pair.r2.REST_NODE };
				if (Enumerable.Count(repeatedNotes) > 0)
				{
					// ToList runs the query before any removal, because the query reads restNotes
					// and a List changed during enumeration throws.
					foreach (var repeatedNote in repeatedNotes.ToList())
					{
						restNotes.RemoveAll((REST_NOTE_TBL r) => r.REST_FID == repeatedNote.REST_FID && r.REST_NODE == repeatedNote.REST_NODE);
					}
				}
				// Every writer call receives isENF as true.
				bool isENF = true;
				IEnumerable<Unit_Ls> lengthUnits = from gr in sPDFs.Where((SPDF r) => r.sReport != null && r.IsStressed && r.IsLatest).GroupBy((SPDF gr) => gr.sReport.COOR_UNIT_L)
												   select gr.Key;
				// Stressed latest reports must agree on one length unit, or the export stops with
				// the list of units found.
				if (lengthUnits.Count() > 1)
				{
					System.Windows.MessageBox.Show("There are various length units for digital stress ISOs.\r\n" + string.Join(", ", lengthUnits), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// First() is used when at least one stressed latest document has a report. If
				// there is none, the unit of the first document with a report is used.
				Unit_Ls lengthUnit = lengthUnits.Any() ? lengthUnits.First() : sPDFs.Where((SPDF r) => r.sReport != null).First().sReport.COOR_UNIT_L;
				string prjName = PRJ_NAME;
				List<string> forceUnits = (from gr in loads.GroupBy((LOADS_TBL r) => r.FUNITS)
									  select gr.Key).ToList();
				// All collected load rows must share one force unit.
				if (forceUnits.Count() > 1)
				{
					System.Windows.MessageBox.Show("There are various load units for digital stress ISOs.\r\n" + string.Join(", ", forceUnits), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// The first document with a report supplies the unit, north direction and display
				// options for most writers; the SP3D layout uses the checked lengthUnit instead.
				SReport sReport = sPDFs.Where((SPDF r) => r.sReport != null).First().sReport;
				if (companies == Companies.GARNEMEX)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_GARNEMEX(path_file, loads, restNotes, sPDFPaths, sReport.COOR_UNIT_L, invokesOpen: true, isENF, NorthDir);
				}
				else if (companies == Companies.HWENC)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_HWENC(path_file, loads, restNotes, sPDFPaths, sReport.COOR_UNIT_L, sReport.NorthDir, true, isENF, false);
				}
				else if (companies == Companies.SGC)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_SGC(path_file, loads, restNotes, sPDFPaths, sReport.COOR_UNIT_L, isENF, NorthDir, ts: false, ModuleDefineTables);
				}
				else if (companies == Companies.HTE)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_HTE(path_file, loads, restNotes, sPDFPaths, sReport.COOR_UNIT_L, sReport.DisplayOpt, isENF, false);
				}
				else if (companies == Companies.SP3D)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_Annexure_1(path_file, prjName, NorthDir, loads, restNotes, sPDFPaths, lengthUnit, isENF);
				}
				else
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_Default(path_file, loads, restNotes, sPDFPaths, sReport.COOR_UNIT_L, sReport.DisplayOpt, isENF, ts: false);
				}
				// Reports that the processing dialog built are dropped after writing, while
				// reports that existed before the export stay attached.
				foreach (SPDF parsedsPDF in latestsPDFs)
				{
					parsedsPDF.sReport = null;
				}
			}
			else
			{
				// Reached when no document with a report contributed any load rows.
				System.Windows.MessageBox.Show("There is no sPDF with support loads data.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}
		#endregion
	}
}

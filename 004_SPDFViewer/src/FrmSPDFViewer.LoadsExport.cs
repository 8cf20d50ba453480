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
		/// Exports one support-load spreadsheet built from every loaded sPDF that carries a report.
		/// The layout follows the company that appears on the most documents. Returns early,
		/// without writing anything, if the dialog is cancelled or the units disagree.
		/// </summary>
		private void mnuExportAllTheLoads_Click(object sender, RoutedEventArgs e)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			string text = "";
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			SaveFileDialog saveFileDialog2 = saveFileDialog;
			saveFileDialog2.Filter = "Excel File (*.xlsx)|*.xlsx";
			string text2 = "PROJECT NAME";
			// The project name in the suggested file name is the most frequent non-empty PRJ_NAME.
			// If every name is empty, the placeholder text is kept.
			if (sPDFs.Where((SPDF r) => r.PRJ_NAME != "").Count() > 0)
			{
				text2 = (from gr in sPDFs.Where((SPDF r) => r.PRJ_NAME != "").GroupBy((SPDF r) => r.PRJ_NAME)
						 orderby gr.Count() descending
						 select gr.Key).First();
			}
			saveFileDialog.FileName = $"Support Load Table ({text2}).xlsx";
			if (saveFileDialog.ShowDialog() == true)
			{
				text = saveFileDialog.FileNames[0];
			}
			// An empty path means the dialog was cancelled.
			if (text == "")
			{
				return;
			}
			// This covers latest documents above level 2 whose reports are already parsed. Their
			// loads are refreshed against column steel only, and horizontal beams are not applied.
			List<SPDF> list = (from r in sPDFs
							   where r.IsLatest && StringExtensions.ToInt32(r.LEVEL) > 2 && r.sReport != null
							   select r).ToList();
			if (list.Count > 0 && strSteels.Where((StrSteel r) => r.IsColumn).Count() > 0)
			{
				foreach (SPDF item in list)
				{
					StrSteel.UpdateSteelDataforLoadTable(item.sReport.LOADS_TBLs, item.sReport.CII_COOR_TBLs, strSteels.Where((StrSteel r) => r.IsColumn).ToList(), strSteels.Where((StrSteel r) => r.IsHoriBeam).ToList(), apply_horibeams: false);
				}
			}
			// The list is reused for latest documents above level 2 that have no report yet. After
			// the export, their reports are set back to null so the parsed data is not kept in
			// memory.
			list = (from r in sPDFs
					where r.IsLatest && StringExtensions.ToInt32(r.LEVEL) > 2 && r.sReport == null
					select r).ToList();
			if (list.Count > 0)
			{
				FrmProcessingsPDFs frmProcessingsPDFs = new FrmProcessingsPDFs(list, strSteels, 100.0);
				frmProcessingsPDFs.ShowDialog();
				// On cancel, every report in this batch is cleared, including any the dialog had
				// already parsed, and the export stops.
				if (!frmProcessingsPDFs.IsOK)
				{
					foreach (SPDF item2 in list)
					{
						item2.sReport = null;
					}
					return;
				}
			}
			Companies companies = Companies.Default;
			// The most frequent company picks the layout. A key that matches none of the listed
			// values leaves Companies.Default, which falls through to the default layout.
			var enumerable = (from gr in sPDFs.GroupBy((SPDF r) => r.Company)
												  orderby gr.Count() descending
												  select new { Key = gr.Key }).ToList();
			if (Enumerable.Count(enumerable) > 0)
			{
				var ci = enumerable.First();
				if (ci.Key == Companies.HRSTG.ToString())
				{
					companies = Companies.HRSTG;
				}
				else if (ci.Key == Companies.GARNEMEX.ToString())
				{
					companies = Companies.GARNEMEX;
				}
				else if (ci.Key == Companies.SGC.ToString())
				{
					companies = Companies.SGC;
				}
				else if (ci.Key == Companies.HTE.ToString())
				{
					companies = Companies.HTE;
				}
				else if (ci.Key == Companies.HWENC.ToString())
				{
					companies = Companies.HWENC;
				}
				else if (ci.Key == Companies.SP3D.ToString())
				{
					companies = Companies.SP3D;
				}
			}
			List<LOADS_TBL> list2 = new List<LOADS_TBL>();
			List<REST_NOTE_TBL> list3 = new List<REST_NOTE_TBL>();
			foreach (SPDF item3 in from r in sPDFs
								   where r.sReport != null
								   select r)
			{
				List<int> list4 = new List<int>();
				// This finds elements with both a bend and a restraint aux whose reference Y
				// direction is near ±1 (|VY| > 0.99). They are joined to their type 2, 4 or 9
				// restraint, to the next element (EL_ID + 1), and to the loads at the restraint
				// node.
				var enumerable2 = from r1 in item3.sReport.CII_EL_TBLs.Where(delegate (CII_EL_TBL r)
																													{
																														if (r.EL_BENDAUX > 0 && r.EL_RESAUX > 0)
																														{
																															return DoubleExtensions.Abs(r.EL_REF_VY) > 0.99;
																														}
																														return false;
																													})
																						 join r2 in from r in item3.sReport.CII_REST_TBLs
																										where new int[3] { 2, 4, 9 }.Contains(r.REST_TYPE)
																										select r on r1.EL_RESAUX equals r2.REST_ID
																						 select new { r1, r2 } into r1r2
																						 join r3 in item3.sReport.CII_EL_TBLs on r1r2.r1.EL_ID equals r3.EL_ID - 1
																						 select new { r1r2, r3 } into r1r2r3
																						 join r4 in item3.sReport.LOADS_TBLs on r1r2r3.r1r2.r2.REST_NODE equals r4.NODE
																						 select new { r1r2r3.r1r2.r2.REST_NODE, r1r2r3.r1r2.r2.REST_TYPE, r1r2r3.r3.EL_REF_VX, r1r2r3.r3.EL_REF_VY, r1r2r3.r3.EL_REF_VZ, lOAD_TBL = r4 };
				foreach (var item4 in enumerable2)
				{
					// A support gets flagged when the next element runs along X (type 2 or 9) or
					// along Z (type 4 or 9) but the load in that direction is exactly zero. Only
					// the note is set; the load values stay as they are.
					if (item4.REST_TYPE == 2 && DoubleExtensions.Abs(item4.EL_REF_VX) > 0.99 && DoubleExtensions.Abs(item4.lOAD_TBL.FX) == 0.0)
					{
						item4.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (item4.REST_TYPE == 4 && DoubleExtensions.Abs(item4.EL_REF_VZ) > 0.99 && DoubleExtensions.Abs(item4.lOAD_TBL.FZ) == 0.0)
					{
						item4.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (item4.REST_TYPE == 9 && DoubleExtensions.Abs(item4.EL_REF_VX) > 0.99 && DoubleExtensions.Abs(item4.lOAD_TBL.FX) == 0.0)
					{
						item4.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
					else if (item4.REST_TYPE == 9 && DoubleExtensions.Abs(item4.EL_REF_VZ) > 0.99 && DoubleExtensions.Abs(item4.lOAD_TBL.FZ) == 0.0)
					{
						item4.lOAD_TBL.IMSI_NOTE = "**Check Support Loads & Symbol**";
					}
				}
				list2.AddRange(item3.sReport.LOADS_TBLs);
				list3.AddRange(item3.sReport.REST_NOTE_TBLs);
			}
			if (list2.Count() > 0)
			{
				num = 0;
				// SORT is numbered from 1 in the order calc, iso, node, load case. The duplicate
				// test below depends on these numbers being unique.
				foreach (LOADS_TBL item5 in list2.OrderBy((LOADS_TBL r) => r.CALCNAME).ThenBy((LOADS_TBL r) => r.ISONAME).ThenBy((LOADS_TBL r) => r.NODE)
					.ThenBy((LOADS_TBL r) => r.LCASE_NUM))
				{
					num++;
					item5.SORT = num;
				}
				// Rows that share calc, node and load case with an earlier row are dropped, so
				// only the lowest SORT survives. For example, with three copies numbered 4, 9 and
				// 12, rows 9 and 12 are removed. ISONAME is not part of the key.
				IEnumerable<int> enumerable3 = from hqv in list2.Join(list2, (LOADS_TBL r1) => new { r1.CALCNAME, r1.NODE, r1.LCASE_NUM }, (LOADS_TBL r2) => new { r2.CALCNAME, r2.NODE, r2.LCASE_NUM }, (LOADS_TBL r1, LOADS_TBL r2) => new { r1, r2 })
											   where hqv.r1.SORT < hqv.r2.SORT
											   select hqv.r2.SORT;
				if (enumerable3.Count() > 0)
				{
					list2.RemoveAll((LOADS_TBL r) => enumerable3.Contains(r.SORT));
				}
				string text3 = System.IO.Path.GetDirectoryName(text);
				// A trailing backslash is added so it gets stripped along with the folder when
				// paths are made relative below.
				if (StringExtensions.Right(text3, 1) != "\\")
				{
					text3 += "\\";
				}
				// Only the first sPDF's folder decides whether relative links are offered. Other
				// documents whose paths don't start with the export folder keep their full path.
				string directoryName = System.IO.Path.GetDirectoryName(sPDFs.First().Path_sPDF);
				bool flag = false;
				if (directoryName.StartsWith(text3) && System.Windows.MessageBox.Show("Do you want to use relative hyperlink path for sPDFs?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					flag = true;
				}
				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				// Duplicate name/path pairs are removed first. The same name with two different
				// paths keeps the last path.
				foreach (var item6 in (from r in sPDFs.Where((SPDF r) => r.IsStressed && r.IsLatest)
													  select new { r.Name_sPDF2, r.Path_sPDF }).Distinct())
				{
					dictionary[item6.Name_sPDF2] = flag ? item6.Path_sPDF.Replace(text3, "") : item6.Path_sPDF;
				}
				// Both joins are identical: restraint notes paired with MAX load rows on file id
				// and node. They are self-joined on calc and node to find notes repeated across
				// files.
				var enumerable4 = list3.Join(from r in list2
																		   where r.CASE == "MAX"
																		   select r, (REST_NOTE_TBL r1) => new { FID = r1.REST_FID, NODE = r1.REST_NODE }, (LOADS_TBL r2) => new { FID = r2.ISO_FID, r2.NODE }, (REST_NOTE_TBL r1, LOADS_TBL r2) => new { r1.REST_NODE, r1.REST_FID, r2.CALCNAME });
				var enumerable5 = list3.Join(from r in list2
																		   where r.CASE == "MAX"
																		   select r, (REST_NOTE_TBL r1) => new { FID = r1.REST_FID, NODE = r1.REST_NODE }, (LOADS_TBL r2) => new { FID = r2.ISO_FID, r2.NODE }, (REST_NOTE_TBL r1, LOADS_TBL r2) => new { r1.REST_NODE, r1.REST_FID, r2.CALCNAME });
				// For each calc and node, only the note from the lowest REST_FID is kept; notes
				// from higher file ids are removed.
				var enumerable6 = from hra in enumerable4.Join(enumerable5, r1 => new { r1.CALCNAME, r1.REST_NODE }, r2 => new { r2.CALCNAME, r2.REST_NODE }, (r1, r2) => new { r1, r2 })
														where hra.r1.REST_FID < hra.r2.REST_FID
														select new { hra.r2.REST_FID, hra.r2.REST_NODE };
				if (Enumerable.Count(enumerable6) > 0)
				{
					foreach (var item7 in enumerable6.ToList())
					{
						list3.RemoveAll((REST_NOTE_TBL r) => r.REST_FID == item7.REST_FID && r.REST_NODE == item7.REST_NODE);
					}
				}
				bool isENF = true;
				// All stressed latest reports must share a single length unit, and all loads a
				// single force unit. A mix stops the export before any file is written.
				IEnumerable<Unit_Ls> enumerable7 = from gr in sPDFs.Where((SPDF r) => r.sReport != null && r.IsStressed && r.IsLatest).GroupBy((SPDF gr) => gr.sReport.COOR_UNIT_L)
												   select gr.Key;
				if (enumerable7.Count() > 1)
				{
					System.Windows.MessageBox.Show("There are various length units for digital stress ISOs.\r\n" + string.Join(", ", enumerable7), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// First() is used when at least one stressed latest document has a report. If
				// there is none, the unit of the first document with a report is used.
				Unit_Ls title = enumerable7.Any() ? enumerable7.First() : sPDFs.Where((SPDF r) => r.sReport != null).First().sReport.COOR_UNIT_L;
				string title2 = PRJ_NAME;
				List<string> list5 = (from gr in list2.GroupBy((LOADS_TBL r) => r.FUNITS)
									  select gr.Key).ToList();
				if (list5.Count() > 1)
				{
					System.Windows.MessageBox.Show("There are various load units for digital stress ISOs.\r\n" + string.Join(", ", list5), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// Unit, north direction and display options come from the first document that has
				// a report, not from the selected company's documents.
				SReport sReport = sPDFs.Where((SPDF r) => r.sReport != null).First().sReport;
				if (companies == Companies.GARNEMEX)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_GARNEMEX(text, list2, list3, dictionary, sReport.COOR_UNIT_L, invokesOpen: true, isENF, NorthDir);
				}
				else if (companies == Companies.HWENC)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_HWENC(text, list2, list3, dictionary, sReport.COOR_UNIT_L, sReport.NorthDir, true, isENF, false);
				}
				else if (companies == Companies.SGC)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_SGC(text, list2, list3, dictionary, sReport.COOR_UNIT_L, isENF, NorthDir, ts: false, ModuleDefineTables);
				}
				else if (companies == Companies.HTE)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_HTE(text, list2, list3, dictionary, sReport.COOR_UNIT_L, sReport.DisplayOpt, isENF, false);
				}
				else if (companies == Companies.SP3D)
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_Annexure_1(text, title2, NorthDir, list2, list3, dictionary, title, isENF);
				}
				else
				{
					RalleTro.Tools.Report_Support_Loads.CreateLoadInformExcel_Default(text, list2, list3, dictionary, sReport.COOR_UNIT_L, sReport.DisplayOpt, isENF, ts: false);
				}
				foreach (SPDF item8 in list)
				{
					item8.sReport = null;
				}
			}
			else
			{
				System.Windows.MessageBox.Show("There is no sPDF with support loads data.", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}
		#endregion
	}
}

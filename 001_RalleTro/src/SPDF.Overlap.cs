/*
 * Supports the sPDF list and their spatial matching: it fills a selection combo box, writes a
 * blank sheet with level metadata, and sizes each sPDF's box from its stress-report node
 * coordinates. It then finds which sPDFs overlap a given one, using shared line numbers, box
 * overlap, shared element IDs and matching sPDF IDs. Stress reports are built on demand during
 * that search, and DownGrade lowers the level when a report cannot reach level 3. Attribute
 * reading for many sPDFs runs in parallel on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

using Xbim.Ifc;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.RepresentationResource;

using RalleTro.Tools;
using RalleTro.Extensions;
using PdfSharp.Pdf.Content.Objects;
using System.Windows.Media.Media3D;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Security;
using System.Diagnostics;

namespace RalleTro
{
	public partial class SPDF
	{
		#region Update SPDF Compos
		/// <summary>
		/// Rebuilds the items from scratch, sorted by Name_sPDF2, and appends the two "✦" action
		/// entries after the names. With one file ID, the matching name is selected and -1 selects
		/// "✦No sPDF". With several IDs, "✦Various" is assigned as the selection. With no IDs, "✦No
		/// sPDF" is selected only when the list is empty.
		/// </summary>
		public static void UpdateComboBoxforsPDFs(ComboBox cmbsPDF,List<SPDF> sPDFs,List<int> f_IDs)
		{
			cmbsPDF.Items.Clear();

			// Only with more than one ID are the chosen names marked with a "✦" prefix.
			if (f_IDs.Count > 1)
			{
				foreach (var r in sPDFs.OrderBy(r => r.Name_sPDF2))
				{
					if (f_IDs.Contains(r.FILE_ID))
					{
						cmbsPDF.Items.Add("✦" + r.Name_sPDF2);
					}
					else
					{
						cmbsPDF.Items.Add(r.Name_sPDF2);
					}
				}
			}
			else
			{
				foreach (var r in sPDFs.OrderBy(r=>r.Name_sPDF2))
				{
					cmbsPDF.Items.Add(r.Name_sPDF2);
				}
			}

			cmbsPDF.Items.Add("✦No sPDF");
			cmbsPDF.Items.Add("✦Create a blank sPDF");

			//Set Current Items
			if (f_IDs.Count > 0)
			{
				if (f_IDs.Count > 1)
				{
					cmbsPDF.SelectedItem = "✦Various";
				}
				else
				{
					if (f_IDs[0] != -1)
					{
						// First() throws if no sPDF carries this ID, so a single non -1 ID must
						// belong to sPDFs.
						cmbsPDF.SelectedItem = sPDFs.Where(r => r.FILE_ID == f_IDs[0]).First().Name_sPDF2;
					}
					else
					{
						cmbsPDF.SelectedItem = "✦No sPDF";
					}
				}
			}
			else
			{
				if (sPDFs.Count == 0)
				{
					cmbsPDF.SelectedItem = "✦No sPDF";
				}
			}
		}

		/// <summary>
		/// Writes a one-page 420 by 297 mm sheet with a heading 20 mm from the top-left corner,
		/// then saves it to the path. Any exception makes it return false.
		/// </summary>
		public static bool CreateBlnksPDF(string path_sPDF)
		{
			try
			{
				PdfDocument doc = new PdfDocument();
				PdfSharp.Pdf.PdfPage page = doc.AddPage();
				page.Width = PdfSharp.Drawing.XUnit.FromMillimeter(420);
				page.Height = PdfSharp.Drawing.XUnit.FromMillimeter(297);
				var gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
				var font = new PdfSharp.Drawing.XFont("Verdana", 20, PdfSharp.Drawing.XFontStyleEx.Bold);
				gfx.DrawString(String.Format("Blank ISO: {0}", System.IO.Path.GetFileName(path_sPDF)), font, PdfSharp.Drawing.XBrushes.Navy, PdfSharp.Drawing.XUnit.FromMillimeter(20).Point, PdfSharp.Drawing.XUnit.FromMillimeter(20).Point);

				var dc = doc.Info.Elements;
				// Info keys are PDF names and need the leading slash. Setting an existing key or
				// adding a missing one keeps a single entry.
				if(dc.ContainsKey("/" + SPDF.KeyValues.LEVEL)) dc.SetValue("/" + SPDF.KeyValues.LEVEL, new PdfString("1"));
				else dc.Add(new KeyValuePair<string, PdfItem>("/" + SPDF.KeyValues.LEVEL, new PdfString("1")));

				if (dc.ContainsKey("/" + SPDF.KeyValues.ISWITHDESIGNISO)) dc.SetValue("/" + SPDF.KeyValues.ISWITHDESIGNISO, new PdfString("False"));
				else dc.Add(new KeyValuePair<string, PdfItem>("/" + SPDF.KeyValues.ISWITHDESIGNISO, new PdfString("False")));

				doc.Save(path_sPDF);
				doc.Close();

				return true;
			}
			catch { return false; }
		}
		#endregion

		#region Update SReport
		/// <summary>
		/// For each sPDF flagged for update, it gathers both end nodes of the report elements whose
		/// EL_REF_FID is that sPDF's FILE_ID. The min and max node coordinates on each axis become
		/// the new box, using the report's north direction. sPDFs with no such elements keep their
		/// box.
		/// </summary>
		public static void UpdateBoundariesforSReport(List<SPDF> sPDFs,SReport sReport)
		{
			if(sReport != null)
			{
				foreach (var sPDF in sPDFs.Where(r => r.IsTobeUpdated == true))
				{
					int _ctr = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Count();
					if (_ctr == 0) continue;

					var nODEs = sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_FROM).Union(sReport.CII_EL_TBLs.Where(r => r.EL_REF_FID == sPDF.FILE_ID).Select(r => r.EL_TO)).Distinct().ToList();

					double x0 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_X).ToInt32();
					double x1 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_X).ToInt32();
					double y0 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Y).ToInt32();
					double y1 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Y).ToInt32();
					double z0 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Min(r => r.COOR_Z).ToInt32();
					double z1 = sReport.CII_COOR_TBLs.Where(r => nODEs.Contains(r.COOR_NODE)).Max(r => r.COOR_Z).ToInt32();
					sPDF.VBox.Update(new VBOX(sReport.NorthDir, new Point3D(x0, y0, z0), new Point3D(x1, y1, z1)));
				}
			}
		}
		#endregion

		#region Select multiple sPDFs
		public static List<SPDF> GetOverwrappedsPDFs(List<SPDF> sPDFs, SPDF sPDF, bool isSReportAlreadyProcessed)
		{
			bool isExtnededVBox = false;
			bool isUpdateISOSourceRep = false;
			return SPDF.GetOverwrappedsPDFs(sPDFs, sPDF, isSReportAlreadyProcessed, isExtnededVBox,isUpdateISOSourceRep);
		}

		/// <summary>
		/// Returns an empty list when the reference box has zero volume. Candidates must share a
		/// line number and overlap the box. A level above 2 triggers a stress report, and that
		/// report must share enough elements with the reference. sPDFs with the same sPDF ID are
		/// then added whether or not they overlap.
		/// </summary>
		public static List<SPDF> GetOverwrappedsPDFs(List<SPDF> sPDFs, SPDF sPDF, bool isSReportAlreadyProcessed, bool isExtnededVBox,bool isUpdateISOSourceRep)
		{
			var rlt = new List<SPDF>();
			if(sPDF.VBox.Volumn == 0) return rlt;

			var cVBox = new VBOX(sPDF.northDir, sPDF.VBox.EAST1, sPDF.VBox.EAST2, sPDF.VBox.NORTH1, sPDF.VBox.NORTH2, sPDF.VBox.EL1, sPDF.VBox.EL2);
			if (isExtnededVBox)
			{
				double _extent = 3000;
				var unit_L = EL_PRITERO.UNIT_L;
				// Each face moves outward by 3000 in millimetre mode, or by 3000/25.4 (about
				// 118.1) otherwise. Each axis therefore grows by twice that amount.
				cVBox.X1 -= (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
				cVBox.X2 += (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
				cVBox.Y1 -= (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
				cVBox.Y2 += (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
				cVBox.Z1 -= (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
				cVBox.Z2 += (int)unit_L == (int)Unit_Ls.mm ? _extent : _extent / 25.4;
			}

			// The reference sPDF itself passes this filter whenever its LINE_NOs is not empty.
			rlt = sPDFs.Where(r => r.LINE_NOs.Where(x => sPDF.LINE_NOs.Contains(x)).Count() > 0).ToList();
			
			#region Check inter wrapped elements
			// Iterates over a copy because rlt is changed inside the loop.
			foreach (var r in rlt.ToList())
			{
				double _m = cVBox.GetOverWrappedVolWith(r.VBox);

				//Exclude out of boundaries
				if (isSReportAlreadyProcessed)
				{
					if (r.sReport == null || _m == 0) rlt.Remove(r);
				}
				else
				{
					// && binds tighter than ||. A candidate is dropped when there is no overlap,
					// or when the overlap is under 10% of both volumes. Example: volumes 100 and
					// 50 with overlap 8 give 8% and 16%, so the candidate is kept.
					if (_m == 0 || _m / cVBox.Volumn * 100 < 10 && _m/r.VBox.Volumn * 100 < 10 ) rlt.Remove(r);
				}

				if (rlt.Contains(r))
				{
					//Process sReport
					if (r.sReport == null && r.LEVEL.ToInt32() > 2)
					{
						string str_isosource = "";
						string str_stressrep = "";
						string str_isotype = "";
						string dgn_temp = "";
						bool isc2 = false;
						bool issystems = false;
						bool isMultiple = false;

						r.GetAttributsforsPDFViewer(ref str_isosource, ref str_isotype, ref str_stressrep, ref dgn_temp, ref isc2, ref issystems,ref isMultiple);
						r.IsISOSourceforMultiple = isMultiple;
						if(isUpdateISOSourceRep) r.ISOSourceRep = GetISOSourceRep(str_isosource);

						r.sReport = new SReport(r.NorthDir);
						bool isLevel3 = false;
						r.sReport.Process(str_stressrep, r.Name_sPDF2, r.FILE_ID, ref isLevel3,false);
						r.sReport.NODES_Continued = r.NODES_Continued;
						if(!isLevel3) { r.DownGrade(); }

						r.IsC2ISO = isc2;
						r.IsSystemsPDF = issystems;
					}

					//Validate sPDF mendatory
					if (isExtnededVBox == false && r.sReport != null)
					{
						List<int> eL_IDs = new List<int>();
						if (sPDF.sReport != null) eL_IDs = r.sReport.GetOverwrappedELIDs(sPDF.sReport.VBoxes);
						else if (sPDF.sGenM != null) eL_IDs = r.sReport.GetOverwrappedELIDs(sPDF.sGenM.VBoxes);
						if (eL_IDs.Count() <= 1) { rlt.Remove(r); continue; }
						else if (eL_IDs.Count() == 2)
						{
							var xELs = r.sReport.CII_EL_TBLs.Where(rr => eL_IDs.Contains(rr.EL_ID));
							if (xELs.First().EL_BENDAUX > 0 && xELs.First().EL_REF_FID != xELs.Last().EL_REF_FID) { rlt.Remove(r); continue; }
						}
					}
				}
			}
			#endregion

			#region Check duplicates via sPDF_ID
			// The key is the reference's sPDF ID, or its PDF ID when the sPDF ID is empty or "NOT
			// CREATED" in any case. The Contains check prevents duplicate entries.
			var _fOriginals = sPDFs.Where(r => r.Name_sPDFID == (sPDF.Name_sPDFID != "" && sPDF.Name_sPDFID.ToUpper() != "NOT CREATED" ? sPDF.Name_sPDFID : sPDF.Name_PDFID));
			foreach (var r in _fOriginals)
			{
				if (!rlt.Contains(r)) rlt.Add(r);
			}
			#endregion

			return rlt;
		}

		/// <summary>
		/// Returns the overlap as a percentage of the smaller box, since the larger ratio is the
		/// one against the smaller volume. Each box side is divided by 1000 and floored at 0.4.
		/// Example: volumes 8 and 2 with overlap 1 give 12.5 and 50, so 50 is returned.
		/// </summary>
		private static double _GetOverLappedVolPercentage(SPDF sPDFR, SPDF sPDFW)
		{
			double vol = Math.Max(0.4, (sPDFW.VBox.EAST2 - sPDFW.VBox.EAST1) / 1000) * Math.Max(0.4, (sPDFW.VBox.NORTH2 - sPDFW.VBox.NORTH1) / 1000) * Math.Max(0.4, (sPDFW.VBox.EL2 - sPDFW.VBox.EL1) / 1000);
			double _r = Math.Max(0.4, (sPDFR.VBox.EAST2 - sPDFR.VBox.EAST1) / 1000) * Math.Max(0.4, (sPDFR.VBox.NORTH2 - sPDFR.VBox.NORTH1) / 1000) * Math.Max(0.4, (sPDFR.VBox.EL2 - sPDFR.VBox.EL1) / 1000);
			double _rVol = GetOverLappedVol(sPDFR,sPDFW);

			return Math.Max(_rVol / vol * 100, _rVol / _r * 100);
		}

		/// <summary>
		/// Ranges that only touch, such as 0,10 and 10,20, give 10+10-20 = 0, which is not
		/// negative. That axis is then floored to 0.2, so touching boxes still return a non-zero
		/// volume.
		/// </summary>
		private static double GetOverLappedVol(SPDF sPDFR, SPDF sPDFW)
		{
			double _x = 0;
			double _y = 0;
			double _z = 0;

			// The overlap is the sum of both lengths minus the span of the four sorted ends. For
			// example, 0,10 and 5,20 give 10+15-20 = 5. Disjoint ranges give a negative value.
			var _o = new List<double>() { sPDFW.VBox.EAST1, sPDFW.VBox.EAST2, sPDFR.VBox.EAST1, sPDFR.VBox.EAST2 };
			_o = _o.OrderBy(r => r).ToList();
			_x = (Math.Abs(sPDFW.VBox.EAST2 - sPDFW.VBox.EAST1) + Math.Abs(sPDFR.VBox.EAST2 - sPDFR.VBox.EAST1) - (_o[3] - _o[0]))/1000;

			_o = new List<double>() { sPDFW.VBox.NORTH1, sPDFW.VBox.NORTH2, sPDFR.VBox.NORTH1, sPDFR.VBox.NORTH2 };
			_o = _o.OrderBy(r => r).ToList();
			_y = (Math.Abs(sPDFW.VBox.NORTH2 - sPDFW.VBox.NORTH1) + Math.Abs(sPDFR.VBox.NORTH2 - sPDFR.VBox.NORTH1) - (_o[3] - _o[0]))/1000;

			_o = new List<double>() { sPDFW.VBox.EL1, sPDFW.VBox.EL2, sPDFR.VBox.EL1, sPDFR.VBox.EL2 };
			_o = _o.OrderBy(r => r).ToList();
			_z = (Math.Abs(sPDFW.VBox.EL2 - sPDFW.VBox.EL1) + Math.Abs(sPDFR.VBox.EL2 - sPDFR.VBox.EL1) - (_o[3] - _o[0]))/1000;

			// Disjoint boxes give zero; otherwise each axis is floored at 0.2.
			if (_x < 0 || _y < 0 || _z < 0) return 0;
			return Math.Max(0.2,_x) * Math.Max(0.2,_y) * Math.Max(0.2,_z);
		}
		#endregion

		#region Test Input Echo
		/// <summary>
		/// Sets or adds the LINE_NO info entry and saves back over the same file.
		/// </summary>
		public static void UpdateLineNoforTest(string file_path,string lineno)
		{
			PdfDocument doc = PdfReader.Open(file_path, (PdfReaderOptions)null);
			PdfDictionary.DictionaryElements e = doc.Info.Elements;

			if (e.ContainsKey("/LINE_NO"))
			{
				e.SetValue("/LINE_NO", new PdfString(lineno));
			}
			else
			{
				e.Add(new KeyValuePair<string, PdfItem>("/LINE_NO", new PdfString(lineno)));
			}
			doc.Save(file_path);
		}
		#endregion

		#region Check Mutiple LinenNos
		public static bool GetUserConfirmationforMumtipleLineNos(SPDF _sPDF)
		{
			List<SPDF> _sPDFs = new List<SPDF> { _sPDF };
			return GetUserConfirmationforMumtipleLineNos(_sPDFs);
		}

		/// <summary>
		/// Only sPDFs with more than one line number count. When there are none it returns false
		/// without asking, and otherwise Yes returns true. The message names the first match.
		/// </summary>
		public static bool GetUserConfirmationforMumtipleLineNos(List<SPDF> sPDFs)
		{
			var mLineNos = sPDFs.Where(r=>r.LINE_NOs.Count() > 1);
			if (mLineNos.Count() == 0) return false;

			string str = "";
			if (mLineNos.Count() == 1) { str = "Do you want to update element line numbers with [" + mLineNos.First().LINE_NO + "] for [" + mLineNos.First().Name_PDF2 + "]?"; }
			else { str = "Do you want to update element line numbers with mupliple ones such as [" + mLineNos.First().LINE_NO + "]?"; }
			str += "Not recommnded as multiple line numbers for elements.";

			var rlt = MessageBox.Show(str, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (rlt == MessageBoxResult.Yes) return true;
			else return false;
		}
		#endregion

		#region == Methods ==
		/// <summary>
		/// LEVEL becomes "2" when DGN_TEMP is neither empty nor "N/A", otherwise "1". The update
		/// flag is set so the change is persisted.
		/// </summary>
		public void DownGrade()
		{
			sReport = null;
			if (this.DGN_TEMP != "" && this.DGN_TEMP != "N/A") LEVEL = "2"; 
			else LEVEL = "1";
			this.IsTobeUpdated = true;
		}

		/// <summary>
		/// Emits the FE FF byte-order mark, then each UTF-16 big-endian byte as one char. This is
		/// the PDF text-string form, so "A" becomes FE FF 00 41.
		/// </summary>
		private static string EncodingforKorean(string str)
		{
			System.Text.Encoding kencoding = System.Text.Encoding.BigEndianUnicode;
			byte[] dats = kencoding.GetBytes(str);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append('\xfe');
			sb.Append('\xff');
			for (int i = 0; i < dats.Length; i++)
			{
				sb.Append((char)dats[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Reads the attributes and sets the flags. ISOSourceRep is replaced only when saving is
		/// requested and the source is non-empty. After the call, sReport is non-null only when a
		/// stress report exists and processing reached level 3. Otherwise the sPDF is downgraded.
		/// </summary>
		public void ProcessSReport(string _northDir,bool isSaveISOSourceRep)
		{
			string str_isosource = "";
			string str_stressrep = "";
			string str_isotype = "";
			string dgn_temp = "";
			bool isc2 = false;
			bool issystems = false;
			bool isLevel3 = false;
			bool isMultiple = false;

			this.GetAttributsforsPDFViewer(ref str_isosource, ref str_isotype, ref str_stressrep, ref dgn_temp, ref isc2, ref issystems, ref isMultiple);
			this.IsC2ISO = isc2;
			this.IsSystemsPDF = issystems;
			this.IsISOSourceforMultiple = isMultiple;
			if (isSaveISOSourceRep && str_isosource != "")
			{
				this.ISOSourceRep = GetISOSourceRep(str_isosource);
			}

			if (str_stressrep != "")
			{
				sReport = new RalleTro.Tools.SReport(_northDir);
				sReport.Process(str_stressrep, Name_sPDF2, this.FILE_ID, ref isLevel3,false);
				sReport.NODES_Continued = this.NODES_Continued;
				if (!isLevel3)
				{
					this.DownGrade();
				}
			}
			else
			{
				sReport = null;
				this.DownGrade();
			}
		}

		/// <summary>
		/// The type is the extension without its dot, upper-cased, so "iso.txt" gives "TXT".
		/// </summary>
		public void ReaadISOSourcefromTextFile(string path)
		{
			this.iSOSource = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
			this.iSOTYPE = System.IO.Path.GetExtension(path).Replace(".","").ToUpper();
		}

		public void SetISOType(string _iSOType)
		{
			this.iSOTYPE = _iSOType;
		}

		/// <summary>
		/// Flags the sPDF for update so the cleared source is persisted.
		/// </summary>
		public void ClearISOSource()
		{
			this.iSOSource = "";
			this.iSOTYPE = "";
			this.IsWithISOSource = false;
			this.IsTobeUpdated = true;
		}
		#endregion

		#region Read all sPDFs
		/// <summary>
		/// Does nothing for a null or empty list. Only sPDFs missing sGenM or sReport are read, in
		/// parallel on the thread pool. The loop body assigns only fields of the sPDF it receives.
		/// It does not set sGenM or sReport, so a later call reads the same sPDFs again.
		/// </summary>
		public static async Task ReadsPDFsAsync(List<SPDF> sPDFs)
		{
			if (sPDFs == null || sPDFs.Count == 0) return;

			await Task.Run(() =>
			{
				var notReadPDFs = sPDFs.Where(r => r.sGenM == null || r.sReport == null);
				Parallel.ForEach(notReadPDFs, sPDF =>
				{
					#region Process
					//Get Atribute
					string str_isosource = "";
					string str_isotype = "";
					string str_stressrep = "";
					string orirest = "";
					string nODES_Continued_Str = "";
					string c2Input_Echo = "";
					string last_Modified = "";
					string stressFile = "";
					bool isc2 = false;
					bool issystems = false;

					sPDF.GetAttributsforSGen(ref str_isosource, ref str_isotype, ref str_stressrep, ref orirest, ref nODES_Continued_Str,ref isc2,ref issystems,ref c2Input_Echo,ref last_Modified,ref stressFile);
					sPDF.IsC2ISO = isc2;
					sPDF.IsSystemsPDF = issystems;
					sPDF.iSOSource = str_isosource;
					sPDF.StrSReport = str_stressrep;
					sPDF.iSOTYPE = str_isotype;
					sPDF.NODES_Continued_Str = nODES_Continued_Str;					
					sPDF.ORIREST = orirest;
					sPDF.C2Input_Echo = c2Input_Echo;
					// The date is set only when the text passes IsDataTime, so Convert does not
					// meet unparsable input.
					if (last_Modified.IsDataTime()) sPDF.Date_C2Input_Echo = Convert.ToDateTime(last_Modified);
					sPDF.STRESSFILE = stressFile;
					#endregion
				});
			});
		}
		#endregion
	}
}

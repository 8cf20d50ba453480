/*
 * Fills the design-data tags in each drawing's DXF text and writes the result to the drawing's
 * target path, as a background job that can be cancelled and reports progress. For each drawing
 * the source is copied to the target when the paths differ, and the target is read. Numbered line
 * slots of tags such as [LINE_NO1] or [P_CA2] are filled from one of three sources, chosen by
 * sReport.C2ISOGenCase. Leftover tags of slots 1 to 4 are then blanked, and the project, date and
 * page tags are set. Lines holding a continuation marker or "[NODE==n]" are replaced by the linked
 * drawing's number. Writes run as tasks that are all awaited at the end, or earlier when a copy is
 * given up.
 */
using System.Linq;
using RalleTro.Extensions;

namespace S_Report
{
	public partial class FrmC2ISOs : System.Windows.Window
	{
		/// <summary>
		/// Runs under the BackgroundWorker bworker, and e carries the cancel flag back to it.
		/// Drawings are handled one at a time in C2ISOs order: each target is read, rewritten in
		/// memory and queued for writing before the next drawing starts.
		/// </summary>
		private async System.Threading.Tasks.Task UpgradeC2ISOasDXF(System.IProgress<ProgressReportModelforC2ISO> progress, System.ComponentModel.DoWorkEventArgs e)
		{
			// Holds one write task per rewritten drawing. The writes run while later drawings are
			// processed and are awaited together, so an exception from a write comes out of
			// Task.WhenAll.
			var tasks = new System.Collections.Generic.List<System.Threading.Tasks.Task>();
			// Scratch value, reused for each tag value in turn.
			var tmpStr = "";
			// Counts every drawing visited, including those with no target, so the percentage
			// reaches 100 on the last one.
			var jj = 0;
			foreach (var r1 in C2ISOs)
			{
				// Checked once before each drawing, so cancelling stops before the next drawing
				// and never partway through a rewrite.
				if (this.bworker.CancellationPending)
				{
					e.Cancel = true;
					return;
				}
				// The copy happens only when a target is set and differs from the source. When
				// both paths are equal, the file is rewritten in place.
				if (r1.Path_ISO_Target != "" && r1.Path_ISO_Source != r1.Path_ISO_Target)
				{
					// A locked target is retried until the user stops; writes already queued are
					// awaited before returning.
					if (!TryCopyWithRetry(r1.Path_ISO_Source, r1.Path_ISO_Target, e, 10000))
					{
						await System.Threading.Tasks.Task.WhenAll(tasks);
						return;
					}
				}
				// A drawing with an empty target is not rewritten, but it is still counted for
				// progress below.
				if (r1.Path_ISO_Target != "")
				{
					// The text is read as ISO-8859-1, which maps every byte to one char, and is
					// written back the same way, so every other byte stays as it was.
					var lString = System.IO.File.ReadAllText(r1.Path_ISO_Target, System.Text.Encoding.GetEncoding("iso-8859-1"));
					// First the '?' after each known drawing number is dropped, then every
					// remaining '?' is deleted and every '^' becomes '-' across the whole text.
					// Values inserted later are not affected by this pass.
					foreach (var item in C2ISOs)
					{
						lString = lString.Replace(item.ISO_NO + "?" , item.ISO_NO);
					}
					lString = lString.Replace("?", "").Replace('^' , '-');
					var count_line_no = 0;
					RalleTro.SPDF sPDF = null;
					// In case 6 the design data comes from the SPDF whose FILE_ID is in this
					// drawing's FILE_IDs. If no SPDF matches or FILE_IDs is empty, sPDF stays
					// null and the generic branch is used.
					if (sReport.C2ISOGenCase == 6)
					{
						if (r1.FILE_IDs.Count() > 0) sPDF = sPDFs.Where(v => r1.FILE_IDs.Contains(v.FILE_ID)).FirstOrDefault();
					}
					// These stay empty unless case 6 finds an SPDF. Each array then holds one
					// '|'-separated value per line, in LINE_NOs order.
					var lINE_NOs = new string[0];
					var nPSs = new string[0];
					var lINE_AREAs = new string[0];
					var lINE_CLASSs = new string[0];
					var lINE_RATINGs = new string[0];
					var lINE_SGs = new string[0];
					var iNSUL_SPECs = new string[0];
					var pIPE_MATLs = new string[0];
					var pIPE_SCHs = new string[0];
					var pIPE_CAs = new string[0];
					var iNSUL_THKs = new string[0];
					var oPER_TEMPs = new string[0];
					var oPER_PRESSs = new string[0];
					var dGN_TEMPs = new string[0];
					var dGN_TEMP_MAXs = new string[0];
					var dGN_TEMP_MINs = new string[0];
					var dGN_PRESSs = new string[0];
					var lINE_PIDs = new string[0];
					var lINE_PHASEs = new string[0];
					var iNSUL_DENs = new string[0];
					var tEST_PRESSs = new string[0];
					var tEST_FLAGs = new string[0];
					if (sReport.C2ISOGenCase == 6 && sPDF != null)
					{
						lINE_NOs = sPDF.LINE_NOs.ToArray();
						count_line_no = sPDF.LINE_NOs.Count();

						// Split always yields at least one element, so Last() below cannot fail.
						// For example, LINE_AREA "A|B" with three line numbers gives slot 1 "A",
						// slot 2 "B" and slot 3 "B", because a missing position falls back to the
						// last value.
						nPSs = sPDF.LINE_NPS.Split('|');
						lINE_AREAs = sPDF.LINE_AREA.Split('|');
						lINE_CLASSs = sPDF.LINE_CLASS.Split('|');
						lINE_RATINGs = sPDF.LINE_RATING.Split('|');
						lINE_SGs = sPDF.LINE_SG.Split('|');
						iNSUL_SPECs = sPDF.INSUL_SPEC.Split('|');
						pIPE_MATLs = sPDF.PIPE_MATL.Split('|');
						pIPE_SCHs = sPDF.PIPE_SCH.Split('|');
						pIPE_CAs = sPDF.PIPE_CA.Split('|');
						iNSUL_THKs = sPDF.INSUL_THK.Split('|');
						oPER_TEMPs = sPDF.OPER_TEMP.Split('|');
						oPER_PRESSs = sPDF.OPER_PRESS.Split('|');
						dGN_TEMPs = sPDF.DGN_TEMP.Split('|');
						dGN_TEMP_MAXs = sPDF.DGN_TEMP_MAX.Split('|');
						dGN_TEMP_MINs = sPDF.DGN_TEMP_MIN.Split('|');
						dGN_PRESSs = sPDF.DGN_PRESS.Split('|');
						lINE_PIDs = sPDF.LINE_PID.Split('|');
						lINE_PHASEs = sPDF.LINE_PHASE.Split('|');
						iNSUL_DENs = sPDF.INSUL_DEN.Split('|');
						tEST_PRESSs = sPDF.TEST_PRESS.Split('|');
						tEST_FLAGs = sPDF.TEST_FLAG.Split('|');
					} else { count_line_no = r1.LINE_NOs.Count; }
					// nn is the number of the last slot filled, and it is the suffix in tags like
					// "[NPS" + nn + "]". A line with no data does not advance it, so the next line
					// takes that slot.
					var nn = 0;
					// Line numbers that already have a slot. The two non-case-6 branches use it to
					// skip repeats.
					var full_Line_nos = new System.Collections.Generic.List<string>();
					for (var mm = 0; mm < count_line_no; mm++)
					{
						if (sReport.C2ISOGenCase == 6 && sPDF != null)
						{
							// Only four slots are filled. Further line numbers still loop but
							// change nothing.
							if (nn < 4)
							{
								nn += 1;
								// Area, NPS and class are copied even when empty. The fields below
								// them get "N/A" for an empty value.
								tmpStr = nn <= lINE_AREAs.Count() ? lINE_AREAs[nn - 1] : lINE_AREAs.Last();
								lString = lString.Replace("[LINE_AREA" + nn + "]", tmpStr);
								lString = lString.Replace("[L_AREA" + nn + "]", tmpStr);

								tmpStr = nn <= nPSs.Count() ? nPSs[nn - 1] : nPSs.Last();
								lString = lString.Replace("[NPS" + nn + "]", tmpStr);

								// No fallback is needed here: lINE_NOs has exactly count_line_no
								// entries, so nn - 1 stays in range.
								lString = lString.Replace("[LINE_NO" + nn + "]", lINE_NOs[nn - 1].Replace('^', '-'));
								lString = lString.Replace("[L_NO" + nn + "]", lINE_NOs[nn - 1].Replace('^', '-'));

								tmpStr = nn <= lINE_CLASSs.Count() ? lINE_CLASSs[nn - 1] : lINE_CLASSs.Last();
								lString = lString.Replace("[LINE_CLASS" + nn + "]", tmpStr);
								lString = lString.Replace("[L_CLASS" + nn + "]", tmpStr);

								tmpStr = nn <= lINE_RATINGs.Count() ? lINE_RATINGs[nn - 1] : lINE_RATINGs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[LINE_RATING" + nn + "]", tmpStr);
								lString = lString.Replace("[L_RATING" + nn + "]", tmpStr);

								tmpStr = nn <= lINE_SGs.Count() ? lINE_SGs[nn - 1] : lINE_SGs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[LINE_SG" + nn + "]", tmpStr);
								lString = lString.Replace("[L_SG" + nn + "]", tmpStr);

								tmpStr = nn <= iNSUL_SPECs.Count() ? iNSUL_SPECs[nn - 1] : iNSUL_SPECs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[INSUL_SPEC" + nn + "]", tmpStr);
								lString = lString.Replace("[I_SPEC" + nn + "]", tmpStr);

								tmpStr = nn <= pIPE_MATLs.Count() ? pIPE_MATLs[nn - 1] : pIPE_MATLs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[PIPE_MATL" + nn + "]", tmpStr);
								lString = lString.Replace("[P_MATL" + nn + "]", tmpStr);

								tmpStr = nn <= pIPE_SCHs.Count() ? pIPE_SCHs[nn - 1] : pIPE_SCHs.Last();
								if (tmpStr == "") tmpStr = "N/A"; 
								lString = lString.Replace("[PIPE_SCH" + nn + "]", tmpStr);
								lString = lString.Replace("[P_SCH" + nn + "]", tmpStr);

								tmpStr = nn <= pIPE_CAs.Count() ? pIPE_CAs[nn - 1] : pIPE_CAs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[PIPE_CA" + nn + "]", tmpStr);
								lString = lString.Replace("[P_CA" + nn + "]", tmpStr);

								tmpStr = nn <= iNSUL_THKs.Count() ? iNSUL_THKs[nn - 1] : iNSUL_THKs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[INSUL_THK" + nn + "]", tmpStr);
								lString = lString.Replace("[I_THK" + nn + "]", tmpStr);

								tmpStr = nn <= oPER_TEMPs.Count() ? oPER_TEMPs[nn - 1] : oPER_TEMPs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[OPER_TEMP" + nn + "]", tmpStr);
								lString = lString.Replace("[O_T" + nn + "]", tmpStr);

								tmpStr = nn <= oPER_PRESSs.Count() ? oPER_PRESSs[nn - 1] : oPER_PRESSs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[OPER_PRESS" + nn + "]", tmpStr);
								lString = lString.Replace("[O_P" + nn + "]", tmpStr);

								tmpStr = nn <= dGN_TEMPs.Count() ? dGN_TEMPs[nn - 1] : dGN_TEMPs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[DGN_TEMP" + nn + "]", tmpStr);
								lString = lString.Replace("[D_T" + nn + "]", tmpStr);

								tmpStr = nn <= dGN_TEMP_MAXs.Count() ? dGN_TEMP_MAXs[nn - 1] : dGN_TEMP_MAXs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[DGN_TEMP_MAX" + nn + "]", tmpStr);
								lString = lString.Replace("[D_T_MAX" + nn + "]", tmpStr);

								tmpStr = nn <= dGN_TEMP_MINs.Count() ? dGN_TEMP_MINs[nn - 1] : dGN_TEMP_MINs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[DGN_TEMP_MIN" + nn + "]", tmpStr);
								lString = lString.Replace("[D_T_MIN" + nn + "]", tmpStr);

								tmpStr = nn <= dGN_PRESSs.Count() ? dGN_PRESSs[nn - 1] : dGN_PRESSs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[DGN_PRESS" + nn + "]", tmpStr);
								lString = lString.Replace("[D_P" + nn + "]", tmpStr);

								tmpStr = nn <= lINE_PIDs.Count() ? lINE_PIDs[nn - 1] : lINE_PIDs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[PID" + nn + "]", tmpStr);

								tmpStr = nn <= lINE_PHASEs.Count() ? lINE_PHASEs[nn - 1] : lINE_PHASEs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[L_PHASE" + nn + "]", tmpStr);

								tmpStr = nn <= iNSUL_DENs.Count() ? iNSUL_DENs[nn - 1] : iNSUL_DENs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[I_DEN" + nn + "]", tmpStr);

								tmpStr = nn <= tEST_PRESSs.Count() ? tEST_PRESSs[nn - 1] : tEST_PRESSs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[T_P" + nn + "]", tmpStr);

								tmpStr = nn <= tEST_FLAGs.Count() ? tEST_FLAGs[nn - 1] : tEST_FLAGs.Last();
								if (tmpStr == "") tmpStr = "N/A";
								lString = lString.Replace("[TEST_FL" + nn + "]", tmpStr);
							}
						}
						else if ((sReport.C2ISOGenCase == 5 || sReport.C2ISOGenCase == 3) && config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null)
						{
							// A line number of three parts is read as area, fluid and serial; one
							// of two parts is read as fluid and serial. Any other count leaves all
							// three as "_". A '^' in the serial becomes '-'.
							var divStr = r1.LINE_NOs[mm].Split2("-");
							bool isArea = false;
							var aREA = "_";
							var fLUID = "_";
							var sERIAL = "_";
							if (divStr.Length == 3)
							{
								isArea = true;
								aREA = divStr[0];
								fLUID = divStr[1];
								sERIAL = divStr[2].Replace('^', '-');
							} else if (divStr.Length == 2)
							{
								fLUID = divStr[0];
								sERIAL = divStr[1].Replace('^', '-');
							}
							// Matching spec rows are sorted by latest revision date first. The check
							// below lets only the first row for each line number fill a slot, so
							// the newest revision wins.
							var _s_LINE_SPEC_TBLs = isArea ? 
							prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(v => v.UNIT == aREA && v.FLUID == fLUID && v.LINE == sERIAL).OrderByDescending(v => v.REV_DATE).ToList() :
							prjSpecDB_SReport.S_LINE_SPEC_TBLs.Where(v => v.FLUID == fLUID && v.LINE == sERIAL).OrderByDescending(v => v.REV_DATE).ToList();

							// When no spec row matches, this line gets no slot and its tags are
							// left for the blanking below.
							foreach (var _s_LINE_SPEC_TBL in _s_LINE_SPEC_TBLs)
							{
								if (nn < 4 && (full_Line_nos.Count == 0 || !full_Line_nos.Contains(r1.LINE_NOs[mm])))   
								{
									nn += 1;
									full_Line_nos.Add(r1.LINE_NOs[mm]);
									tmpStr = _s_LINE_SPEC_TBL.NPS;
									if (tmpStr != "") lString = lString.Replace("[NPS" + nn + "]", tmpStr);

									lString = lString.Replace("[LINE_AREA" + nn + "]", _s_LINE_SPEC_TBL.UNIT);
									lString = lString.Replace("[L_AREA" + nn + "]", _s_LINE_SPEC_TBL.UNIT);

									lString = lString.Replace("[LINE_NO" + nn + "]", r1.LINE_NOs[mm].Replace('^','-'));
									lString = lString.Replace("[L_NO" + nn + "]", r1.LINE_NOs[mm].Replace('^', '-'));

									lString = lString.Replace("[LINE_CLASS" + nn + "]", _s_LINE_SPEC_TBL.CLASS);
									lString = lString.Replace("[L_CLASS" + nn + "]", _s_LINE_SPEC_TBL.CLASS);

									tmpStr = _s_LINE_SPEC_TBL.LINE_RATING;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[LINE_RATING" + nn + "]", tmpStr);
									lString = lString.Replace("[L_RATING" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.T_SG;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[LINE_SG" + nn + "]", tmpStr);
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[L_SG" + nn + "]", tmpStr);

									// Later fields take their values from differently named
									// columns, for example ITCODE for the insulation spec and T_SG
									// for SG.
									tmpStr = _s_LINE_SPEC_TBL.ITCODE;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[INSUL_SPEC" + nn + "]", tmpStr);
									lString = lString.Replace("[I_SPEC" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.ITHICK.ToString();
									if (tmpStr == "") tmpStr = "N/A";
									// [INSUL_THKn] is first turned into [I_THKn], so the second
									// replacement fills both spellings with the thickness.
									lString = lString.Replace("[INSUL_THK" + nn + "]", "[I_THK" + nn + "]").Replace("[I_THK" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.OPER_TEMP;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[OPER_TEMP" + nn + "]", tmpStr);
									lString = lString.Replace("[O_T" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.OPER_PRESS;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[OPER_PRESS" + nn + "]", tmpStr);
									lString = lString.Replace("[O_P" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP.ToString();
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[DGN_TEMP" + nn + "]", tmpStr);
									lString = lString.Replace("[D_T" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP_MAX.ToString();
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[DGN_TEMP_MAX" + nn + "]", tmpStr);
									lString = lString.Replace("[D_T_MAX" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.DGN_TEMP_MIN.ToString();
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[DGN_TEMP_MIN" + nn + "]", tmpStr);
									lString = lString.Replace("[D_T_MIN" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.DGN_PRESS;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[DGN_PRESS" + nn + "]", tmpStr);
									lString = lString.Replace("[D_P" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.PID;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[PID" + nn + "]", tmpStr);

									// Only this branch fills [NOTEISOn].
									tmpStr = _s_LINE_SPEC_TBL.NOTEFOR_ISO;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[NOTEISO" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.PHASE;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[L_PHASE" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.LINE_INSUL_D.ToString();
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[I_DEN" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.TEST_HYD;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[T_P" + nn + "]", tmpStr);

									tmpStr = _s_LINE_SPEC_TBL.TEST_FLAG;
									if (tmpStr == "") tmpStr = "N/A";
									lString = lString.Replace("[TEST_FL" + nn + "]", tmpStr);

									// Takes pipe-spec rows whose spec equals this line's class and
									// joins them to the material library on material code. The
									// first pair supplies the material description, schedule and
									// corrosion allowance.
									var pIPE_SPEC = prjSpecDB_SReport.S_PIPE_SPEC_TBLs.Where(v => v.PIPE_PIPESPEC == _s_LINE_SPEC_TBL.CLASS).Join(
										RalleTro.Tools.LIB_MATL_TBL.DB_MATL_TBLs, w => w.PIPE_MATCODE, x => x.MATL_ID, (y, z) => new { MATL_DESC = z.MATL_C2_DESC, y.PIPE_CA, y.PIPE_PSCH }).FirstOrDefault();
									if (pIPE_SPEC != null)
									{
										tmpStr = pIPE_SPEC.MATL_DESC.ToString();
										lString = lString.Replace("[PIPE_MATL" + nn + "]", tmpStr);
										lString = lString.Replace("[P_MATL" + nn + "]", tmpStr);

										tmpStr = pIPE_SPEC.PIPE_PSCH;
										// An empty schedule leaves the schedule tags for the
										// blanking below.
										if (tmpStr != "") lString = lString.Replace("[PIPE_SCH" + nn + "]", tmpStr);
										if (tmpStr != "") lString = lString.Replace("[P_SCH" + nn + "]", tmpStr);

										// Formatted with three decimals, so 3 becomes "3.000" and
										// 0.125 stays "0.125".
										tmpStr = pIPE_SPEC.PIPE_CA.ToString("0.000");
										lString = lString.Replace("[PIPE_CA" + nn + "]", tmpStr);
										lString = lString.Replace("[P_CA" + nn + "]", tmpStr);
									} else
									{
										// With no matching pipe spec, the material, schedule and
										// allowance tags of this slot are blanked.
										lString = lString.Replace("[PIPE_MATL" + nn + "]", "");
										lString = lString.Replace("[P_MATL" + nn + "]", "");

										lString = lString.Replace("[PIPE_SCH" + nn + "]", "");
										lString = lString.Replace("[P_SCH" + nn + "]", "");
										
										lString = lString.Replace("[PIPE_CA" + nn + "]", "");
										lString = lString.Replace("[P_CA" + nn + "]", "");
									}
								}
							}
						} else
						{
							// Without spec data, the line number is placed, area and class get
							// "_", and every other tag of the slot is blanked. Repeated line
							// numbers are skipped, since each placed number is added to
							// full_Line_nos.
							if (nn < 4 && full_Line_nos.Count == 0 || !full_Line_nos.Contains(r1.LINE_NOs[mm]))
							{
								nn += 1;
								full_Line_nos.Add(r1.LINE_NOs[mm]);
								lString = lString.Replace("[NPS" + nn + "]", "");

								lString = lString.Replace("[LINE_AREA" + nn + "]", "_");
								lString = lString.Replace("[L_AREA" + nn + "]", "_");

								lString = lString.Replace("[LINE_NO" + nn + "]", r1.LINE_NOs[mm].Replace('^', '-'));
								lString = lString.Replace("[L_NO" + nn + "]", r1.LINE_NOs[mm].Replace('^', '-'));

								lString = lString.Replace("[LINE_CLASS" + nn + "]", "_");
								lString = lString.Replace("[L_CLASS" + nn + "]", "_");

								lString = lString.Replace("[LINE_RATING" + nn + "]", "");
								lString = lString.Replace("[L_RATING" + nn + "]", "");

								lString = lString.Replace("[LINE_SG" + nn + "]", "");
								lString = lString.Replace("[L_SG" + nn + "]", "");

								lString = lString.Replace("[INSUL_SPEC" + nn + "]", "");
								lString = lString.Replace("[I_SPEC" + nn + "]", "");

								lString = lString.Replace("[PIPE_MATL" + nn + "]", "");
								lString = lString.Replace("[P_MATL" + nn + "]", "");

								lString = lString.Replace("[PIPE_SCH" + nn + "]", "");
								lString = lString.Replace("[P_SCH" + nn + "]", "");

								lString = lString.Replace("[PIPE_CA" + nn + "]", "");
								lString = lString.Replace("[P_CA" + nn + "]", "");

								lString = lString.Replace("[INSUL_THK" + nn + "]", "");
								lString = lString.Replace("[I_THK" + nn + "]", "");

								lString = lString.Replace("[OPER_TEMP" + nn + "]", "");
								lString = lString.Replace("[O_T" + nn + "]", "");

								lString = lString.Replace("[OPER_PRESS" + nn + "]", "");
								lString = lString.Replace("[O_P" + nn + "]", "");

								lString = lString.Replace("[DGN_TEMP" + nn + "]", "");
								lString = lString.Replace("[D_T" + nn + "]", "");

								lString = lString.Replace("[DGN_TEMP_MAX" + nn + "]", "");
								lString = lString.Replace("[D_T_MAX" + nn + "]", "");

								lString = lString.Replace("[DGN_TEMP_MIN" + nn + "]", "");
								lString = lString.Replace("[D_T_MIN" + nn + "]", "");

								lString = lString.Replace("[DGN_PRESS" + nn + "]", "");
								lString = lString.Replace("[D_P" + nn + "]", "");

								lString = lString.Replace("[PID" + nn + "]", "");

								lString = lString.Replace("[L_PHASE" + nn + "]", "");
								lString = lString.Replace("[I_DEN" + nn + "]", "");
								lString = lString.Replace("[T_P" + nn + "]", "");
								lString = lString.Replace("[TEST_FL" + nn + "]", "");
							}
						}
					}
					// Tags still left in slots 1 to 4 are blanked: those of slots that were never
					// filled, and an empty NPS or schedule that a filled slot left in place. The
					// replaced tags of filled slots are gone, so this has no effect on them. It
					// stops at 4 because four slots are the most used.
					if (nn <= 4)
					{
						for (var mm = 1; mm <= 4; mm++)
						{
							lString = lString.Replace("[NPS" + mm + "]", "");

							lString = lString.Replace("[LINE_AREA" + mm + "]", "");
							lString = lString.Replace("[L_AREA" + mm + "]", "");

							lString = lString.Replace("[LINE_NO" + mm + "]", "");
							lString = lString.Replace("[L_NO" + mm + "]", "");

							lString = lString.Replace("[LINE_CLASS" + mm + "]", "");
							lString = lString.Replace("[L_CLASS" + mm + "]", "");

							lString = lString.Replace("[LINE_RATING" + mm + "]", "");
							lString = lString.Replace("[L_RATING" + mm + "]", "");

							lString = lString.Replace("[LINE_SG" + mm + "]", "");
							lString = lString.Replace("[L_SG" + mm + "]", "");

							lString = lString.Replace("[INSUL_SPEC" + mm + "]", "");
							lString = lString.Replace("[I_SPEC" + mm + "]", "");

							lString = lString.Replace("[PIPE_MATL" + mm + "]", "");
							lString = lString.Replace("[P_MATL" + mm + "]", "");

							lString = lString.Replace("[PIPE_SCH" + mm + "]", "");
							lString = lString.Replace("[P_SCH" + mm + "]", "");

							lString = lString.Replace("[PIPE_CA" + mm + "]", "");
							lString = lString.Replace("[P_CA" + mm + "]", "");

							lString = lString.Replace("[INSUL_THK" + mm + "]", "");
							lString = lString.Replace("[I_THK" + mm + "]", "");

							lString = lString.Replace("[OPER_TEMP" + mm + "]", "");
							lString = lString.Replace("[O_T" + mm + "]", "");

							lString = lString.Replace("[OPER_PRESS" + mm + "]", "");
							lString = lString.Replace("[O_P" + mm + "]", "");

							lString = lString.Replace("[DGN_TEMP" + mm + "]", "");
							lString = lString.Replace("[D_T" + mm + "]", "");

							lString = lString.Replace("[DGN_TEMP_MAX" + mm + "]", "");
							lString = lString.Replace("[D_T_MAX" + mm + "]", "");

							lString = lString.Replace("[DGN_TEMP_MIN" + mm + "]", "");
							lString = lString.Replace("[D_T_MIN" + mm + "]", "");

							lString = lString.Replace("[DGN_PRESS" + mm + "]", "");
							lString = lString.Replace("[D_P" + mm + "]", "");

							lString = lString.Replace("[PID" + mm + "]", "");

							lString = lString.Replace("[L_PHASE" + mm + "]", "");
							lString = lString.Replace("[I_DEN" + mm + "]", "");
							lString = lString.Replace("[T_P" + mm + "]", "");
							lString = lString.Replace("[TEST_FL" + mm + "]", "");
						}
					}
					// An empty project name leaves [PRJ_NAME] in the text unchanged.
					if (sReport.PRJ_NAME != "") lString = lString.Replace("[PRJ_NAME]", sReport.PRJ_NAME);
					// Both spellings are always replaced, with whatever the configuration holds.
					lString = lString.Replace("[STRESSED_BY]", config_SReport.STRESSEDBY);
					lString = lString.Replace("[S_BY]", config_SReport.STRESSEDBY);
					// For the caltaLia licence the stress file name comes from JOBNAME2 and not
					// JOBNAME.
					tmpStr = RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.caltaLia ? sReport.JOBNAME2 : sReport.JOBNAME;
					// An empty job name leaves both stress-file tags in the text.
					if (tmpStr != "") lString = lString.Replace("[STRESS_FILE]", tmpStr);
					if (tmpStr != "") lString = lString.Replace("[S_FILE]", tmpStr); 
					// Four-digit year, two-digit month and day, joined by '-'. The value is never
					// empty, so [DATE] is always replaced.
					tmpStr = string.Format("{0:yyyy-MM-dd}", System.DateTime.Now);
					if (tmpStr != "") lString = lString.Replace("[DATE]", tmpStr);
					// For the caltaLia licence the "SYSTEM# " prefix is removed from the drawing
					// number.
					if (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.caltaLia) tmpStr = r1.ISO_NO.Replace("SYSTEM# ", ""); else tmpStr = r1.ISO_NO;
					if (tmpStr != "") lString =lString.Replace("[DWG_NO]", tmpStr);
					// The id is shifted by one, so id 0 with five drawings gives "1  OF  5".
					tmpStr = (r1.C2ISO_ID + 1).ToString() + "  OF  " + C2ISOs.Count().ToString();
					lString = lString.Replace("[PAGES]", tmpStr);
					// Only "\r\n" separates lines here, so each marker check below looks at one
					// CRLF-delimited line.
					var lStrings = lString.Split(new[] { "\r\n" }, System.StringSplitOptions.None).ToList();

					for (var ii = 0; ii < lStrings.Count; ii++)
					{
						// A continuation line is one where InStr reports File_Name_Key wrapped in
						// underscores at position 1. The whole line is replaced, not just the
						// marker.
						if (lStrings[ii].InStr("_" + File_Name_Key + "_") == 1)
						{
							// The marker's CAD file name is tried as is, then with '.' replaced by
							// '_', as the PDF upgrade matches its continuation references.
							var r1_match = C2ISOs.Where(s => s.CADFile == C2ISO.GetC2CADFilefromContDRG(lStrings[ii])).FirstOrDefault();
							if (r1_match == null)
							{
								r1_match = C2ISOs.Where(s => s.CADFile == C2ISO.GetC2CADFilefromContDRG(lStrings[ii]).Replace('.', '_')).FirstOrDefault();
							}
							// If neither file name matches a drawing, the line is left as it was.
							if (r1_match != null)
                            {
								if (r1_match.ISO_NO != null)
								{
									if (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.caltaLia) {
										lStrings[ii] = r1_match.ISO_NO.Replace("SYSTEM# ", "");
									} else	lStrings[ii] = r1_match.ISO_NO;
								} else
								{
									// The drawing is found but has no number, so the original line
									// is kept with an error text appended.
									lStrings[ii] = lStrings[ii] + " - Iso Break Error";

								}
							}
						} 
						else if (lStrings[ii].InStr("[NODE==") == 1)
						{
							// A "[NODE==n]" line is replaced by the number of the other drawing
							// that lists break node n. If no drawing has that node, the line
							// becomes an error text.
							int node_C2PCF_B = lStrings[ii].EXTBETWEEN("[NODE==", "]").ToInt32();
							// The current drawing is excluded, and the first other drawing in
							// C2ISOs order that lists the node wins.
							var r1_match = C2ISOs.Where(s => s.C2ISO_ID != r1.C2ISO_ID && s.Nodes_C2PCF_B.Contains(node_C2PCF_B)).FirstOrDefault();
							if (r1_match != null)
							{
								if (RalleTro.Tools.MyLicense.Company == RalleTro.Tools.Companies.caltaLia)
								{
									lStrings[ii] = r1_match.ISO_NO.Replace("SYSTEM# ", "");
								}
								else lStrings[ii] = r1_match.ISO_NO;
							}
							else
							{
								lStrings[ii] = "C2 PCF Break Error";
							}
						}
					}
					// Each closure captures this iteration's lStrings and r1, so a queued write
					// keeps this drawing's path and text. WriteAllLines writes the lines back in
					// ISO-8859-1 with a line break after each one.
					tasks.Add(System.Threading.Tasks.Task.Run(() => System.IO.File.WriteAllLines(r1.Path_ISO_Target, lStrings, System.Text.Encoding.GetEncoding("iso-8859-1"))));
					// The flag is set once the write is queued, before the write has finished.
					r1.IsDesignDataUpdated = true;
				}
				jj += 1;
				// Integer percent, rounded down: after 3 of 7 drawings, 300 / 7 gives 42.
				int proVal = (jj * 100) / C2ISOs.Count();
				bworker.ReportProgress(proVal, jj.ToString() + " of " + C2ISOs.Count().ToString() + " Upgraded.");
			};
			// Waits for every queued write after the last drawing, so the method completes only
			// when all files are written.
			await System.Threading.Tasks.Task.WhenAll(tasks);
		}
	}
}

/*
 * Runs a background job that waits for PCF files to appear, checks and saves them, then waits for
 * ISO drawings and reads each one for its numbers, line numbers, nodes and continuation links
 * before the final upgrade. The steps are driven by the shared isogenStatus field, which moves
 * from None through PCF creation, PCF upgrade, ISO creation and ISO upgrade to C2ISO_Upgraded.
 * C2PCFs and C2ISOs are polled here but never added to here, so they are expected to grow from
 * elsewhere while this thread sleeps. Both polling loops check bworker.CancellationPending. Each
 * error path shows a message box and sets e.Cancel before returning. UI work goes through the
 * Dispatcher because this method runs off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.ComponentModel;
using System.Data;

namespace S_Report
{
    /// <summary>
    /// Interaction logic for FrmC2ISOs.xaml
    /// </summary>
    public partial class FrmC2ISOs : Window
    {
    	private void bworker_DoWork(object sender, DoWorkEventArgs e)
		{
			watch(Folder_PCF);
			sReport.TableFill_REST_NOTE_TBL(true);
			var REST_NOTE_TBLs2 =sReport.REST_NOTE_TBLs;
			string errMsg = "";
			// PreparePCF fills tEENodes and the two node lists by reference, and SavePCF needs
			// them later. A non-empty errMsg stops the job before any waiting starts.
			sReport.PreparePCF(sReport.JOBNAME2, "C2", wsPDFIDs, ref tEENodes, ref nODEs_ISO_Break, ref nODEs_ISO_End, sender, ref errMsg);
			if (errMsg != "")
			{
				MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				e.Cancel = true;
				return;
			}
			// The outer loop normally runs once. It starts over at the PCF wait only when the ISO
			// wait ends with the status set back to None.
			while (true)
			{
				
				if (isogenStatus == IsogenStatus.None)
				{
					// Polls every 50 ms. If the last listed PCF is no longer on disk, it is
					// dropped. Otherwise it is read in full, and if no new PCF arrives during the
					// pause, the set counts as complete. With pcf_millisecond at 300 the pause is
					// Math.Max(1000, 1200) = 1200 ms.
					do
					{
						if (bworker.CancellationPending) { e.Cancel = true; return; }
						System.Threading.Thread.Sleep(50);
						if (C2PCFs.Count > 0) isogenStatus = IsogenStatus.C2PCF_CreationInProgress;
						(sender as BackgroundWorker).ReportProgress(0, C2PCFs.Count + " PCF File(s) Created by C2.");
						// After the removal, continue jumps to the while test, which still holds
						// for None or in progress, so polling resumes with the shorter list.
						if (C2PCFs.Count > 0 && !File.Exists(C2PCFs[C2PCFs.Count - 1].Path_PCF))
						{
							    if (!File.Exists(C2PCFs.Last().Path_PCF))
							    {
							    	C2PCFs.Remove(C2PCFs.Last());
							    	System.Threading.Thread.Sleep(Math.Max(1000, pcf_millisecond*4));
									continue;
							    }
						}
						if (C2PCFs.Count > 0) 
						{
							try
							{
								var cnt = C2PCFs.Count;
								// If the read throws, the empty catch leaves the status unchanged
								// and the next pass tries again.
								var txt1 = File.ReadAllText(C2PCFs[C2PCFs.Count - 1].Path_PCF);
								System.Threading.Thread.Sleep(Math.Max(1000, pcf_millisecond*4));
								// The count is taken before the pause and compared after it. For
								// example, 3 before and 4 after keeps the status in progress so
								// the new file gets its own check.
								if (cnt == C2PCFs.Count)
								{
									isogenStatus = IsogenStatus.C2PCF_Created;
								}
								txt1 = null;
							}
							catch { }
						}
					} while (isogenStatus == IsogenStatus.None || isogenStatus == IsogenStatus.C2PCF_CreationInProgress);
				}
				List<string> errL = new List<string>();
				
				if (!(isogenStatus == IsogenStatus.C2PCF_Upgraded))
				{
					// The number of distinct SEGM_PART values is compared with the PCFs found, and
					// more parts than files is treated as a disconnected selection.
					int numForJumper = sReport.PCF_SEGM_TBLs.Select(r => r.SEGM_PART).Distinct().Count();
					if (numForJumper > C2PCFs.Count)
					{
						string errMsg2 = "";
						if (sPDFs.Count> 0)
						{
							//one spdf
							if (wsPDFIDs.Count == 1)
							{
								errMsg2 = string.Format("Selected sPDF is disconnected.");
								if (!config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool())
								{
									errMsg2 += "\r\n\r\nNote: Exclusion of Non-Standard NPS elements might have caused this issue.";
									errMsg2 += "\r\nThe option can be changed at Main Menu >> Opption >> C2 ISOs >> Non-Standard Pipe Size";
								}
							}
							else
								errMsg2 = string.Format("Selected sPDFs are disconnected [{0}] which more than the number of C2 PCF files, [{1}].\r\nTry one by one or by smaller groups.", numForJumper, C2PCFs.Count);
						}
						else
						{
							// Without sPDFs, up to ten attempts try to link pieces. segmNodeNos
							// unites start nodes with SEGM_STYPE 0 and end nodes with SEGM_ETYPE
							// 0, and every attempt receives it.
							var TriedParts = new List<int>();
							int cntTry = 0;
							var segmNodeNos =sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_STYPE == 0).Select(r => r.SEGM_SNODE).Union(sReport.PCF_SEGM_TBLs.Where(r => r.SEGM_ETYPE == 0).Select(r => r.SEGM_ENODE)).ToList();
							do
							{
								var selSegm =from r1 in sReport.PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL)
										join r2 in sReport.PCF_SEGM_TBLs.Where(r => !TriedParts.Contains(r.SEGM_PART)) on r1.EL_REF_SEGNO equals r2.SEGM_ID
											 select new { r1.EL_ID, r2.SEGM_PART };
								// Ordering groups by ascending count picks the untried part with
								// the fewest referenced elements. If no untried part is left, the
								// result is null and the attempt only counts toward the ten.
								var maxSEGM_PART = selSegm.GroupBy(gr => gr.SEGM_PART).OrderBy(gr => gr.Count()).FirstOrDefault();
								if (maxSEGM_PART != null)
								{
									var max_SEGM_PART = maxSEGM_PART.Key;
									// A successful link lowers numForJumper by one. For example, 5
									// parts and 3 PCFs need two successes within ten attempts. The
									// part is marked tried either way so it is not picked again.
									if (sReport.PreparePCF_Subpart_for_FicticiousElementforConnection(max_SEGM_PART, segmNodeNos))
									{
										numForJumper -= 1;
									}
									TriedParts.Add(max_SEGM_PART);
								}
								cntTry += 1;
							} while (cntTry < 10 && numForJumper > C2PCFs.Count);

							if (numForJumper > C2PCFs.Count)
							{
								errMsg2 = string.Format("Model is disconnected [{0}] which more than the number of C2 PCF files, [{1}].\rContact stress lead or Admin for details.", numForJumper, C2PCFs.Count);

								if (!config_SReport.ISC2ISO_NSNPSINCLUDE.ToBool())
								{
									errMsg2 += "\r\n\r\nNote: Exclusion of Non-Standard NPS elements might have caused this issue.";
									errMsg2 += "\r\nThe option can be changed at Main Menu >> Opption >> C2 ISOs >> Non-Standard Pipe Size";}
							}
						}
						if (errMsg2 != "")
						{
							MessageBox.Show(errMsg2, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Cancel = true;
							return;
						}
					}
					if (sReport.IsJacketPiping)
					{
						// Grouping by EL_ISJACKET yields two groups only when jacket and core
						// elements are mixed, and that mix stops the job.
						var jacketCheck = sReport.PCF_EL_TBLs.GroupBy(r => r.EL_ISJACKET).Select(gr => new { EL_ISJACKET = gr.Key, CNT = gr.Count() });
						if (jacketCheck.Count() == 2)
						{
							var errMsg3 = "C2 ISO(s) of jacket and core piping cannot be created together.\r\nSelect the sPDFs of core or jacket separately.";
							MessageBox.Show(errMsg3, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
							e.Cancel = true;
							return;
						}
					}
					sReport.SavePCF(sReport.JOBNAME2, "C2", IsControlled_C2ISOBreak, C2PCFs, tEENodes, nODEs_ISO_Break, nODEs_ISO_End);
					// Invoke blocks this worker until the UI callback ends, including the modal
					// message box, so the status becomes C2PCF_Upgraded only after the user closes
					// it. ActivateWindow is queued at ApplicationIdle and runs after pending UI
					// work, while Activate runs at once.
					Dispatcher.Invoke(new Action(() =>
				                                 {
				                                 	Dispatcher.InvokeAsync(new Action (()=>
				                                 	                            {
				                                 	                            	WindowUtilities.ActivateWindow(this);
				                                 	                            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				                                 	this.Activate();
				                                 	
				                                 	lstC2PCFs.DisplayMemberPath = "File_Name"; 
				                                 	lstC2PCFs.ItemsSource = C2PCFs.OrderBy(r => r.File_Name);
				                                 	txtC2PCFs.Text = C2PCFs.Count.ToString() + " PCF File(s) Created by C2.";
				                                 	System.Windows.MessageBox.Show("PCF files have been upgraded by S-Report#. \r\nSelect ISO style and create ISOs by CAESARII.", "Now your turn", MessageBoxButton.OK, MessageBoxImage.Information);
				                                 }));
					isogenStatus = IsogenStatus.C2PCF_Upgraded;
				}
				
				// isoCnt holds how many ISOs have been read, so each growth of the list triggers
				// one read of the newest file.
				var isoCnt = 0;
				if (isogenStatus == IsogenStatus.C2PCF_Upgraded)
				{
					// isDWGCreated is reset before the ISO folder is watched. If it turns true
					// while C2ISOs is still empty, the job stops with the template hint.
					isDWGCreated = false;
					watch(Folder_ISOs);
					do
					{
						if (bworker.CancellationPending) { e.Cancel = true; return; }
						if (isDWGCreated && C2ISOs.Count == 0)
						{
							var txtMsg2 = "Ensure template file in I-Configure";
							txtMsg2 += "\r\nDWG for V2019 and later.";
							txtMsg2 += "\r\nDXF for previous V2019.";
							var txxMsg = MessageBox.Show(txtMsg2, "Confirmation", MessageBoxButton.OK, MessageBoxImage.Question);
							e.Cancel = true;
							return;
						}
						
						System.Threading.Thread.Sleep(1000);
						// The window is brought forward only when the first ISO is seen, because
						// the status switches to in progress right after.
						if (C2ISOs.Count > 0 && !(isogenStatus == IsogenStatus.C2ISO_CreationInProgress))
						{
							Dispatcher.Invoke(new Action(() =>
				                                 {
				                                 	Dispatcher.InvokeAsync(new Action (()=>
				                                 	                            {
				                                 	                            	WindowUtilities.ActivateWindow(this);
				                                 	                            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
				                                 	this.Activate();
				                                 }));
						}
						if (C2ISOs.Count > 0) isogenStatus = IsogenStatus.C2ISO_CreationInProgress;
						if (IsControlled_C2ISOBreak && sPDFs.Count > 0)
						{
							// Integer division: 3 of 8 planned reports 37 percent.
							var percentComplete = C2ISOs.Count * 100 / c2ISOs_Planned;
							(sender as BackgroundWorker).ReportProgress(percentComplete, C2ISOs.Count + " of " + c2ISOs_Planned + " Created by C2.");
						}
						else
						{
							(sender as BackgroundWorker).ReportProgress(0, C2ISOs.Count + " ISOs Created by C2.");
						}
						if (C2ISOs.Count > 0) 
						{
							try
							{
								if (C2ISOs.Count > isoCnt)
								{
									var txt1 = File.ReadAllText(C2ISOs.Last().Path_ISO_Source);
									isoCnt = C2ISOs.Count;
									System.Threading.Thread.Sleep(1000);
									txt1 = null;
								}
								// ISO creation counts as finished once the time since iso_start
								// passes Math.Max(10000, iso_millisecond*3), which is 15000 ms for
								// an iso_millisecond of 5000. A read that throws skips this test
								// for that pass.
								if ((DateTime.Now - iso_start).TotalMilliseconds > Math.Max(10000, iso_millisecond*3))
								{
									isogenStatus = IsogenStatus.C2ISO_Created;
								}
							}
							catch { }
						}
					} while (isogenStatus == IsogenStatus.C2PCF_Upgraded || isogenStatus == IsogenStatus.C2ISO_CreationInProgress);
					if (isogenStatus == IsogenStatus.None) continue;

				}
				break;
			}
			// ISOs are read only when the wait ended with them created. Any other outcome skips
			// straight to the numbering and upgrade steps.
			if (C2ISOs.Count > 0 && isogenStatus == IsogenStatus.C2ISO_Created)
			{
				isogenStatus = IsogenStatus.C2ISO_UpgradeInProgress;
				
				var cnt = 0;
				string iso_no = "";
				string ln_org2 = "_";
				int f_id_continue = -1;

				if (isPDFfromC2)
				{
					// cnt is still 0, so this first report shows 0 percent before any file is
					// read.
					var percentComplete = cnt * 100 / C2ISOs.Count;
					(sender as BackgroundWorker).ReportProgress(percentComplete, cnt + " of " + C2ISOs.Count() + " went through by S-Report#");
					
				    foreach (var r0_3 in C2ISOs)
				    {
				    	cnt += 1;
				    	C2ISO.ExtractInformationfromPDF(r0_3.Path_ISO_Source, File_Name_Key, out List<string> iSO_Nos, out List<string> cADFiles_Continue_Org, out List<int> nodes_C2PCF_B, out List<string> _line_nos);
				    	
				    	// Every sPDF whose File_Name_Org equals the ISO's File_Name_Org_SPDF adds
				    	// its FILE_ID, so one ISO can hold several IDs.
				    	foreach(var ss in sPDFs.Where(r => r.File_Name_Org == r0_3.File_Name_Org_SPDF))
				    	{
				    		r0_3.FILE_IDs.Add(ss.FILE_ID);
				    	}
						r0_3.CADFiles_Continue_Org.AddRange(cADFiles_Continue_Org);
						r0_3.Nodes_C2PCF_B.AddRange(nodes_C2PCF_B);
						r0_3.ISO_NOs = iSO_Nos;
						r0_3.LINE_NOs.AddRange(_line_nos);
						
						// In case 6 a number is set only when the file gave exactly one, and the
						// rest stay null for the resolution pass below. Other cases build, for
						// C2ISO_ID 4 and startSheetNoforAutoBreak 1 on job JOB1, "SYSTEM#
						// JOB1_005".
						if (sReport.C2ISOGenCase == 6)
						{
							if (r0_3.ISO_NOs.Count == 1)
							{
								r0_3.ISO_NO = r0_3.ISO_NOs[0];
							}
						}
						else
							r0_3.ISO_NO = "SYSTEM# " + sReport.JOBNAME2 + "_" + (r0_3.C2ISO_ID + startSheetNoforAutoBreak).ToString("000");
						
							percentComplete = cnt * 100 / C2ISOs.Count;
							(sender as BackgroundWorker).ReportProgress(percentComplete, cnt + " of " + C2ISOs.Count() + " went through by S-Report#");
				    }
				    // Continuation numbers come in a second pass because each call receives the
				    // whole C2ISOs list, whose ISO_NO values are set in the first pass.
				    foreach(var c2ISO in C2ISOs)
				    {
						c2ISO.CONT_ISO_NOs =  C2ISO.GetCont_ISO_NOs_PDF(c2ISO, C2ISOs, File_Name_Key);
				    }
				}
				else
				{
				    foreach (var c2ISO in C2ISOs.OrderBy(r=>r.C2ISO_ID))
				    {
				    	cnt = cnt + 1;
						if (bworker.CancellationPending) { e.Cancel = true; return; }
						
						var percentComplete = cnt * 100 / C2ISOs.Count;
						(sender as BackgroundWorker).ReportProgress(percentComplete, cnt + " of " + C2ISOs.Count() + " went through by S-Report#");

						
				    	if (sReport.C2ISOGenCase == 6)
				    	{
				    		var _lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
					    	// Label lines give ISO numbers: the label and '?' are removed and the
					    	// value is trimmed. An sPDF is matched when its File_Name_Key_REV
					    	// equals that value with "I_" removed. Lines the InStr test accepts
					    	// for "_" + File_Name_Key + "_" are kept as continuation CAD file
					    	// entries.
					    	foreach(var line in _lines.Where(r => r.Contains("ISO NO#: ") || r.InStr("_"+File_Name_Key +"_") == 1))
					    	{
					    		if (line.Contains("ISO NO#: "))
					    		{
					    			iso_no = line.Replace("ISO NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.ISO_NOs.Add(iso_no);
					    			SPDF spdf = sPDFs.Where(r=> r.File_Name_Key_REV == iso_no.Replace("I_", "")).FirstOrDefault();
					    			if (spdf != null)
					    			{
					    				c2ISO.FILE_IDs.Add(spdf.FILE_ID);
					    			}
					    		}
					    		else
					    		{
					    			c2ISO.CADFiles_Continue_Org.Add(line);
					    		}
					    	}
					    	_lines = null;
					    	// Duplicates are removed before the single-number test, so a number
					    	// repeated on one sheet still counts as one.
					    	c2ISO.ISO_NOs = c2ISO.ISO_NOs.Distinct().ToList();
					    	if (c2ISO.ISO_NOs.Count == 1)
					    	{
					    		c2ISO.ISO_NO = c2ISO.ISO_NOs[0];
					    	}
				    	}
				    	else if (sReport.C2ISOGenCase == 5)
				    	{
				    		var _lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
					    	// Case 5 also collects line numbers and nodes. A node is the text
					    	// between "[NODE==" and "]" read as an integer.
					    	foreach(var line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("ISO NO#: ") || r.Contains("[NODE==")))
					    	{
					    		if (line.Contains("LINE NO#: "))
					    		{
					    			ln_org2 = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.LINE_NOs.Add(ln_org2);
					    			
					    		}
					    		else if (line.Contains("ISO NO#: "))
					    		{
									iso_no = line.Replace("ISO NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.ISO_NOs.Add(iso_no);
					    			SPDF spdf = sPDFs.Where(r=> r.File_Name_Key_REV == iso_no.Replace("I_", "")).FirstOrDefault();
					    			if (spdf != null)
					    			{
					    				f_id_continue = spdf.FILE_ID;
					    				c2ISO.FILE_IDs.Add(f_id_continue);
					    			}
					    		}
					    		else
					    		{
					    			c2ISO.Nodes_C2PCF_B.Add(line.EXTBETWEEN("[NODE==", "]").ToInt32());
					    		}
					    	}
					    	_lines = null;
		
					    	// Case 5 offsets the sheet number by startSheetNoforAutoBreak, whereas
					    	// the branches below add 1 to C2ISO_ID.
					    	c2ISO.ISO_NO = "SYSTEM# " + sReport.JOBNAME2 + "_" + (c2ISO.C2ISO_ID + startSheetNoforAutoBreak).ToString("000");
					    	
				    	}
				    	else if ((sReport.C2ISOGenCase == 3 || sReport.C2ISOGenCase == 4) && (!config_SReport.ISPRJSPECDB.ToBool() || prjSpecDB_SReport == null))
				    	{
				    		// Case 3 or 4 without a project spec database. ln_org2 is not reset
				    		// per ISO, so a file without a line number takes the last one read
				    		// from an earlier ISO, or "_" if none was read yet.
				    		var _lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
					    	foreach(var line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
					    	{
					    		if (line.Contains("LINE NO#: "))
					    		{
					    			ln_org2 = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.LINE_NOs.Add(ln_org2);
					    			
					    		}
					    		else
					    		{
					    			c2ISO.Nodes_C2PCF_B.Add(line.EXTBETWEEN("[NODE==", "]").ToInt32());
					    		}
					    	}
					    	_lines = null;
					    	if (sReport.C2ISOGenCase == 4)
					    	{
					    		c2ISO.ISO_NO = "LINE# " + ln_org2;
					    	}
					    	else
								c2ISO.ISO_NO = "SYSTEM# " + sReport.JOBNAME2 + "_" + (c2ISO.C2ISO_ID + 1).ToString("000");
				    	}
				    	else if (sReport.C2ISOGenCase == 3 && config_SReport.ISPRJSPECDB.ToBool() && prjSpecDB_SReport != null)
				    	{
				    		// Entered only for case 3 with ISPRJSPECDB on and prjSpecDB_SReport
				    		// loaded. The parsing matches the branch above.
				    		var _lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
					    	foreach(var line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
					    	{
					    		if (line.Contains("LINE NO#: "))
					    		{
					    			ln_org2 = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.LINE_NOs.Add(ln_org2);
					    			
					    		}
					    		else
					    		{
					    			c2ISO.Nodes_C2PCF_B.Add(line.EXTBETWEEN("[NODE==", "]").ToInt32());
					    		}
					    	}
					    	_lines = null;
					    	if (sReport.C2ISOGenCase == 4)
					    	{
					    		c2ISO.ISO_NO = "LINE# " + ln_org2;
					    	}
					    	else
								c2ISO.ISO_NO = "SYSTEM# " + sReport.JOBNAME2 + "_" + (c2ISO.C2ISO_ID + 1).ToString("000");
				    	}
				    	else
				    	{
				    		// Every remaining case parses line numbers and nodes the same way and
				    		// names the sheet with C2ISO_ID + 1.
				    		var _lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
					    	foreach(var line in _lines.Where(r => r.Contains("LINE NO#: ") || r.Contains("[NODE==")))
					    	{
					    		if (line.Contains("LINE NO#: "))
					    		{
					    			ln_org2 = line.Replace("LINE NO#: ", "").Replace("?", "").Trim();
					    			c2ISO.LINE_NOs.Add(ln_org2);
					    			
					    		}
					    		else
					    		{
					    			c2ISO.Nodes_C2PCF_B.Add(line.EXTBETWEEN("[NODE==", "]").ToInt32());
					    		}
					    	}
					    	_lines = null;
								c2ISO.ISO_NO = "SYSTEM# " + sReport.JOBNAME2 + "_" + (c2ISO.C2ISO_ID + 1).ToString("000");
				    	}
				    	
						if (bworker.CancellationPending) { e.Cancel = true; return; }
				    }
				    foreach(var c2ISO in C2ISOs)
				    {
				    	// Each file is read again in full, so GetCont_ISO_NOs_DXF sees its lines
				    	// alongside every ISO's number.
				    	var iso_lines = File.ReadAllLines(c2ISO.Path_ISO_Source).ToList();
				    	c2ISO.CONT_ISO_NOs =  C2ISO.GetCont_ISO_NOs_DXF(c2ISO, C2ISOs, iso_lines, File_Name_Key);
				    }
				}
				
				// Runs only in case 6 when some ISO did not end with exactly one number. It
				// assigns sPDF names through shared continuation files and shared nodes.
				if (sReport.C2ISOGenCase == 6 && C2ISOs.Where(r=> r.ISO_NOs.Count != 1).Count() > 0)
				{
					var need_iso_nos = true;
					do
					{
						need_iso_nos = false;
						// For ISOs with several candidates, the search takes the files of other
						// ISOs that share the first CADFiles_Continue entry. It then takes those
						// files' nodes in SOURCE_TBLs and every file touching those nodes. The
						// first unclaimed sPDF among them is accepted only if it is one of the
						// candidates.
						foreach(var r0_3 in C2ISOs.Where(r => r.ISO_NOs.Count > 1 && r.ISO_NO == null).ToList())
						{
							if (r0_3.CADFiles_Continue.Count == 0)
							{
							}
							else
							{
								var f_ids_continue = C2ISOs.Where(r => r != r0_3 && r.CADFiles_Continue.Contains(r0_3.CADFiles_Continue[0]) && r.FILE_IDs.Count > 0).Select(r => r.FILE_IDs[0]).ToList();
								if (f_ids_continue.Count == 0) continue;
								var nodes_continue = sReport.SOURCE_TBLs.Where(r => f_ids_continue.Contains(r.SOUR_FID)).Select(r => r.SOUR_NODE.Value).Distinct().ToList();
								if (nodes_continue.Count == 0) continue;
								var last_f_id = sReport.SOURCE_TBLs.Where(r => nodes_continue.Contains(r.SOUR_NODE.Value)).Select(r => r.SOUR_FID).Distinct().ToList();
								if (last_f_id.Count == 0) continue;
								// Names already held by an ISO are left out of the join so they
								// are not handed out again.
								var confirmed_ISO_NOs = C2ISOs.Where(r => r.ISO_NO != null).Select(r => r.ISO_NO).ToList();
								
								var spdf = last_f_id.Join(sPDFs.Where(r=> !confirmed_ISO_NOs.Contains(r.Name_sPDF2)), r1=> r1, r2=> r2.FILE_ID,
								                           (r1, r2) => new { F_ID = r1, r2.Name_sPDF2 }
								                         ).FirstOrDefault();
								if (spdf != null && r0_3.ISO_NOs.Contains(spdf.Name_sPDF2))
								{
									r0_3.ISO_NO = spdf.Name_sPDF2;
									r0_3.FILE_IDs.Clear();
									r0_3.FILE_IDs.Add(spdf.F_ID);
									need_iso_nos = true;
								}
							}
						}
						// ISOs with no candidate use the same search but accept the first
						// unclaimed match without a candidate check.
						foreach(var r0_3 in C2ISOs.Where(r => r.ISO_NOs.Count == 0 && r.ISO_NO == null).ToList())
						{
							if (r0_3.CADFiles_Continue.Count == 0)
							{
							}
							else
							{
								var f_ids_continue = C2ISOs.Where(r => r != r0_3 && r.CADFiles_Continue.Contains(r0_3.CADFiles_Continue[0]) && r.FILE_IDs.Count > 0).Select(r => r.FILE_IDs[0]).ToList();
								if (f_ids_continue.Count == 0) continue;
								var nodes_continue = sReport.SOURCE_TBLs.Where(r => f_ids_continue.Contains(r.SOUR_FID)).Select(r => r.SOUR_NODE.Value).Distinct().ToList();
								if (nodes_continue.Count == 0) continue;
								var last_f_id = sReport.SOURCE_TBLs.Where(r => nodes_continue.Contains(r.SOUR_NODE.Value)).Select(r => r.SOUR_FID).Distinct().ToList();
								if (last_f_id.Count == 0) continue;
								var confirmed_ISO_NOs = C2ISOs.Where(r => r.ISO_NO != null).Select(r => r.ISO_NO).ToList();

								var spdf = last_f_id.Join(sPDFs.Where(r=> !confirmed_ISO_NOs.Contains(r.Name_sPDF2)), r1=> r1, r2=> r2.FILE_ID,
								                           (r1, r2) => new { F_ID = r1, r2.Name_sPDF2 }
								                         ).FirstOrDefault();
								if (spdf != null)
								{
									r0_3.ISO_NO = spdf.Name_sPDF2;
									r0_3.FILE_IDs.Clear();
									r0_3.FILE_IDs.Add(spdf.F_ID);
									need_iso_nos = true;
								}
							}
						}
						// With exactly one ISO unresolved and exactly one sPDF name unclaimed, the
						// two are paired. This alone does not set need_iso_nos.
						var unknown_c2ISOs = C2ISOs.Where(r => r.ISO_NO == null).ToList();
						if (unknown_c2ISOs.Count() == 1)
						{
							var confirmed_ISO_NOs = C2ISOs.Where(r => r.ISO_NO != null).Select(r => r.ISO_NO).ToList();
							var file2 = sPDFs.Where(r => !confirmed_ISO_NOs.Contains(r.Name_sPDF2)).Select(r => new { r.FILE_ID, r.Name_sPDF2 });
							if (file2.Count() == 1)
							{
								unknown_c2ISOs.First().ISO_NO = file2.First().Name_sPDF2;
								unknown_c2ISOs.First().FILE_IDs.Add(file2.First().FILE_ID);
							}
						}
						// Any assignment reruns both passes, since a newly set ISO_NO or FILE_IDs
						// can resolve a neighbour. Only a round with no assignment names the
						// leftovers UNKNOWN_1, UNKNOWN_2 and so on in list order, which ends the
						// loop.
						if (need_iso_nos) continue;
						var unknownCNT = 0;
						foreach(var file2 in C2ISOs.Where(r => r.ISO_NO == null))
						{
							unknownCNT += 1;
							file2.ISO_NO = "UNKNOWN_" + unknownCNT;
						}
					} while (need_iso_nos);
				}
				// Spreads line numbers to ISOs that have none. Each round picks one such ISO whose
				// CONT_ISO_NOs holds the number of an ISO with lines, prefers the source with the
				// fewest lines, and copies them. The receiver then drops out, so a chain of sheets
				// fills one per round until no pair remains.
				var need_groub = false;
				do
				{
					need_groub = false;
					
					var parent = C2ISOs.Where(r => r.LINE_NOs.Count == 0)
						.SelectMany(r1 => C2ISOs.Where(r => r.LINE_NOs.Count > 0)
						           .Select(r => new { r.ISO_NO, r.LINE_NOs, LINE_NO_COUNT = r.LINE_NOs.Count }), (r1, r2) => new { r1, r2 })
						.Where(a => a.r1.CONT_ISO_NOs.Contains(a.r2.ISO_NO))
						.OrderBy(a => a.r2.LINE_NO_COUNT).Select (a => new { c2ISO = a.r1, a.r2.ISO_NO, a.r2.LINE_NOs }).FirstOrDefault();
					if (parent != null)
					{
						need_groub = true;
						parent.c2ISO.LINE_NOs.AddRange(parent.LINE_NOs);
					}
				} while (need_groub);
				// Lists gathered from several sources are sorted so each ISO holds its line
				// numbers in order.
				foreach(var parent in C2ISOs.Where(r => r.LINE_NOs.Count > 1))
				{
					parent.LINE_NOs = parent.LINE_NOs.OrderBy(r => r).ToList();
				}
			}
			// In case 6, ISOs are joined by their first FILE_ID to sPDFs and renumbered 0, 1, 2 in
			// the chosen order. The order is by MinNodeNo for one licensed company or when
			// IsSortPerNode is set, and by Name_sPDF2 otherwise. ISOs without a match keep their
			// C2ISO_ID. This also runs when the reading step above was skipped.
			if (sReport.C2ISOGenCase == 6)
			{
				var c2isopdf_list = C2ISOs.Where(r => r.FILE_IDs.Count > 0).Select(r => new { c2ISO = r, r.C2ISO_ID, FILE_ID = r.FILE_IDs.First() }).Join(sPDFs, r1 => r1.FILE_ID, r2 => r2.FILE_ID,
				                            (r1, r2) => new { r1.c2ISO, r2.Name_sPDF2, r2.MinNodeNo });
				int continueC2ISO_ID = -1;
				if (MyLicense.Company == Companies.EQ_ENGINEERING || IsSortPerNode)
				{
					c2isopdf_list = c2isopdf_list.OrderBy(r=> r.MinNodeNo);
				}
				else
				{
					c2isopdf_list = c2isopdf_list.OrderBy(r=> r.Name_sPDF2);
				}
				foreach(var r1 in c2isopdf_list)
				{
					continueC2ISO_ID +=1;
					r1.c2ISO.C2ISO_ID = continueC2ISO_ID;
				}
			}
			// The status is set here as well, so it holds even when the reading block above did
			// not run.
			if (C2ISOs.Count > 0)
			{
				isogenStatus = IsogenStatus.C2ISO_UpgradeInProgress;
				
				if (isPDFfromC2)
				{
					var progress = new Progress<ProgressReportModelforC2ISO>();
					progress.ProgressChanged += ReportProgress;
					// The PDF upgrade runs synchronously, and the DXF upgrade is waited for. In
					// both cases the handler is removed afterwards and a cancel set during the
					// upgrade ends the job before the final status is set.
					UpgradeC2ISOasPDF(progress, e);
					
					progress.ProgressChanged -= ReportProgress;
					if (e.Cancel) return;
				}
				else
				{
					var progress = new Progress<ProgressReportModelforC2ISO>();
					progress.ProgressChanged += ReportProgress;
					// GetAwaiter().GetResult() blocks this worker thread until the DXF task has
					// ended.
					UpgradeC2ISOasDXF(progress, e).GetAwaiter().GetResult();
					
					progress.ProgressChanged -= ReportProgress;
					if (e.Cancel) return;
				}

			}
			// Also reached when no ISO was found, because only a cancel returns early.
			isogenStatus = IsogenStatus.C2ISO_Upgraded;
		}
    }
}

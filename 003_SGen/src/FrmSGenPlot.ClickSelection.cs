/*
 * Handles a left click in the 3D viewport in one of two ways. While a bend-based coordinate shift
 * is pending (shiftCoordsbyBends is not null), the click moves that shift forward: it confirms the
 * first picked element, or, after an OK in the dialog, runs the shift, rebuilds the reference
 * volumes and redraws. Otherwise the click is hit-tested and matched to an element or support of
 * the main model (sGen_3D) or of the reference model (sGen_CII). Segment, group, file and line
 * keys are collected from the matched item, and the selection is toggled according to
 * SelectionMode, with Shift adding to it. When the main model gets a selection, a plain click
 * clears the reference model's selection, and the other way round.
 */
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace S_Gen
{
	public partial class FrmSGenPlot : System.Windows.Window
	{
		private void MainViewPort_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// While a shift is pending, clicks only drive its picking steps and never change the
			// selection; the block always returns.
			if (shiftCoordsbyBends != null)
			{
				// This check and the next one cannot both pass on one click: this one needs
				// EL_3D2_Red to be null and the next needs it to be set.
				if (shiftCoordsbyBends.EL_3D1_Red != null && shiftCoordsbyBends.EL_3D2_Red == null)
				{
					shiftCoordsbyBends.EL_3D1 = shiftCoordsbyBends.EL_3D1_Red;
					shiftCoordsbyBends.EL_3D1.V3D.Fill = shiftCoordsbyBends.EL_3D1.SColor;
					shiftCoordsbyBends.ShowMessage(2);
				}
				// Because && short-circuits, ShowMessage(3) is shown only when the first two
				// conditions hold, and the shift runs only on OK.
				if (shiftCoordsbyBends.EL_3D2_Red != null && shiftCoordsbyBends.EL_3D2 == null && shiftCoordsbyBends.ShowMessage(3) == System.Windows.MessageBoxResult.OK)
				{
					shiftCoordsbyBends.EL_3D2 = shiftCoordsbyBends.EL_3D2_Red;
					// The shift moves the reference coordinates, so the old reference meshes are
					// first taken out of the viewport.
					foreach (RalleTro.Tools.EL_PRITERO el3DM in frmSGen.sGen_CII.EL_3DMs)
					{
						MainViewPort.Children.Remove(el3DM.V3D);
					}
					foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in frmSGen.sGen_CII.SUPP_3DMs)
					{
						foreach (RalleTro.Tools.MeshSupport3D v3D in supp3DM.V3Ds)
						{
							MainViewPort.Children.Remove(v3D);
						}
					}
					// The lists are cleared only after their visuals have left the viewport;
					// clearing first would lose the handles to meshes that are still drawn.
					frmSGen.sGen_CII.EL_3DMs.Clear();
					frmSGen.sGen_CII.SUPP_3DMs.Clear();
					// C2 report (OUT) and CII references, and PCF references whose reference model came
					// from a C2 report, are shifted through the reference coordinate table. All other
					// references are shifted PDF by PDF.
					if (sGen_3D.ReferenceFileType == RalleTro.Tools.FileTypes.OUT || sGen_3D.ReferenceFileType == RalleTro.Tools.FileTypes.CII || (sGen_3D.ReferenceFileType == RalleTro.Tools.FileTypes.PCF && sGen_CII != null && sGen_CII.SourceFileType == RalleTro.Tools.FileTypes.OUT))
					{
						// CreateVBoxes follows each shift so that the VBoxes read by the
						// reference-to-model mapping further down match the shifted positions.
						shiftCoordsbyBends.ExecuteShift(sGen_CII.CII_COOR_TBLs);
						sGen_CII.CreateVBoxes();
					}
					else
					{
						// In this branch each reference PDF's report rebuilds its own boxes after
						// the shift.
						shiftCoordsbyBends.ExecuteShift(frmSGen.sPDFs_Ref);
						foreach (RalleTro.SPDF sPDF in frmSGen.sPDFs_Ref)
						{
							sPDF.sReport.CreateVBoxes();
						}
					}
					// The reference model is redrawn and the view refit before the shift state is
					// reset.
					chkShowReference_Click(null, null);
					ZoomAll(1d);
					shiftCoordsbyBends.Reset();
					// Setting this to null ends shift mode, so the next click goes to normal
					// selection.
					shiftCoordsbyBends = null;
					// The comparison table is rebuilt and shown again, and the file list
					// refreshed, so they reflect the shifted reference.
					frmSGen.CreateComparisonTable();
					frmSGen.ShowComparisonTable();
					frmSGen.lstFILE.Items.Refresh();
				}
				return;
			}
			// FromAny tries main-model geometry first and falls back to reference geometry.
			SGenClickModes sGenCIIhiltrationMode = SGenClickModes.FromAny;
			// Ctrl changes the mode only when reference elements are loaded. In SGEN_3D run mode a
			// reference hit is mapped back onto the main model, and in SGEN_CII run mode reference
			// hits are ignored.
			if (sGen_CII != null && sGen_CII.EL_3DMs.Count > 0 && (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)))
			{
				if (frmSGen.SGenRunMode == RalleTro.Tools.SGenRunModes.SGEN_3D)
				{
					sGenCIIhiltrationMode = SGenClickModes.FromSGen3DOnly;
				}
				else if (frmSGen.SGenRunMode == RalleTro.Tools.SGenRunModes.SGEN_CII)
				{
					sGenCIIhiltrationMode = SGenClickModes.FromSGenCIIOnly;
				}
			}
			// The hit test uses the position carried by the event; the reference mapping below
			// reads the mouse position again.
			System.Windows.Point position = e.GetPosition(MainViewPort);
			HelixToolkit.Wpf.MeshElement3D hitResult = GetHitResult(position);
			// These locals carry the keys of whatever was hit into the selection switch. An
			// sEGM_ID_SGen3D of 0 means nothing in the main model has matched yet, and fILE_ID -1
			// means no file.
			bool selected = false;
			int gROUP = 0;
			string lINE_NO_FULL = "";
			int fILE_ID = -1;
			int sEGM_ID_SGen3D = 0;
			// s starts as a fresh placeholder so that Default mode can read s.EL_TBL when the hit
			// was a support.
			EL_3D s = new EL_3D();
			SUPP_3D t;
			int sEGM_ID_SGenCII;
			RalleTro.Tools.EL_PRITERO eL_3DMr;
			RalleTro.Tools.SUPP_PRITERO sUPP_3DMr;
			if (hitResult != null)
			{
				// Elements are matched by comparing their V3D visual with the hit mesh.
				foreach (EL_3D el3D in sGen_3D.EL_3Ds)
				{
					if (el3D.V3D == hitResult)
					{
						s = el3D;
						sEGM_ID_SGen3D = s.SEGM_ID;
						gROUP = s.GROUP;
						fILE_ID = s.FILE_ID;
						lINE_NO_FULL = s.LINE_NO_FULL;
						selected = el3D.IsSelected;
						break;
					}
					if (sEGM_ID_SGen3D > 0)
					{
						break;
					}
				}
				t = null;
				// Supports are searched only if no element matched and the hit is exactly a
				// MeshSupport3D (GetType equality excludes subclasses). Invalid supports are
				// skipped.
				if (sEGM_ID_SGen3D == 0 && sGen_3D != null && sGen_3D.SUPP_3Ds != null && hitResult.GetType() == typeof(RalleTro.Tools.MeshSupport3D))
				{
					foreach (SUPP_3D grp in sGen_3D.SUPP_3Ds.Where((SUPP_3D r) => r.IsValid))
					{
						foreach (RalleTro.Tools.MeshSupport3D v3D in grp.V3Ds)
						{
							if (v3D == (RalleTro.Tools.MeshSupport3D)hitResult)
							{
								t = grp;
								sEGM_ID_SGen3D = grp.SEGM_ID;
								gROUP = grp.GROUP;
								fILE_ID = grp.FILE_ID;
								lINE_NO_FULL = grp.LINE_NO_FULL;
								// A support's selected state is read from its fill: it counts as
								// selected when the fill equals SUPP_3D.SColor.
								if (v3D.Fill == SUPP_3D.SColor)
								{
									selected = true;
								}
								break;
							}
						}
						if (sEGM_ID_SGen3D > 0)
						{
							break;
						}
					}
				}
				// Reference results are reset on every hit so that a stale reference match cannot
				// leak into the main-model path.
				sEGM_ID_SGenCII = 0;
				eL_3DMr = null;
				sUPP_3DMr = null;
				// This path runs only with no main-model match in FromAny mode.
				// IsReferenceSelected returns either a reference element or a reference support.
				if (sEGM_ID_SGen3D == 0 && sGenCIIhiltrationMode == SGenClickModes.FromAny)
				{
					if (IsReferenceSelected(hitResult, out eL_3DMr, out sUPP_3DMr))
					{
						if (eL_3DMr != null)
						{
							selected = eL_3DMr.IsSelected;
							sEGM_ID_SGenCII = eL_3DMr.SEGM_ID;
							fILE_ID = eL_3DMr.FILE_ID;
							lINE_NO_FULL = eL_3DMr.LINE_NO_FULL;
							// The group comes from the SEGM_PART of the PCF segment row with the
							// same SEGM_ID; if there is no such row, gROUP stays 0.
							RalleTro.Tools.REF_SEGM_TBL segmTbl = sGen_CII.PCF_SEGM_TBLs.FirstOrDefault((RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_ID == sEGM_ID_SGenCII);
							if (segmTbl != null)
							{
								gROUP = segmTbl.SEGM_PART;
							}
						}
						else
						{
							// When IsReferenceSelected succeeds without an element, this branch
							// expects the support out value to be set.
							selected = sUPP_3DMr.IsSelected;
							sEGM_ID_SGenCII = sUPP_3DMr.SEGM_ID;
							fILE_ID = sUPP_3DMr.FILE_ID;
							lINE_NO_FULL = sUPP_3DMr.LINE_NO_FULL;
							RalleTro.Tools.REF_SEGM_TBL segmTbl = sGen_CII.PCF_SEGM_TBLs.FirstOrDefault((RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_ID == sEGM_ID_SGenCII);
							if (segmTbl != null)
							{
								gROUP = segmTbl.SEGM_PART;
							}
						}
					}
				}
				else if (sEGM_ID_SGen3D == 0 && sGenCIIhiltrationMode == SGenClickModes.FromSGen3DOnly)
				{
					if (IsReferenceSelected(hitResult, out eL_3DMr, out sUPP_3DMr))
					{
						if (sUPP_3DMr != null)
						{
							// A reference support maps to the first coordinate row lying within
							// half that row's COOR_REF_PSIZEN of the support's coordinate. For
							// example, with COOR_REF_PSIZEN 200 it must be closer than 100.
							RalleTro.Tools.CII_COOR_TBL coorTbl = sGen_3D.CII_COOR_TBLs.Where((RalleTro.Tools.CII_COOR_TBL r) => RalleTro.Tools.MyFunctions.Dis(r.COOR_X, r.COOR_Y, r.COOR_Z, sUPP_3DMr.COOR_TBL.COOR_X, sUPP_3DMr.COOR_TBL.COOR_Y, sUPP_3DMr.COOR_TBL.COOR_Z) < r.COOR_REF_PSIZEN * 0.5).FirstOrDefault();
							if (coorTbl != null)
							{
								// The main-model support is then the valid one whose NODE equals
								// that row's node; it is read from the form's SUPP_3Ds.
								SUPP_3D supp3D = SUPP_3Ds.Where((SUPP_3D r) => r.IsValid && r.NODE == coorTbl.COOR_NODE).FirstOrDefault();
								if (supp3D != null)
								{
									t = supp3D;
									sEGM_ID_SGen3D = supp3D.SEGM_ID;
									gROUP = supp3D.GROUP;
									fILE_ID = supp3D.FILE_ID;
									lINE_NO_FULL = supp3D.LINE_NO_FULL;
									if (supp3D.V3Ds[0].Fill == SUPP_3D.SColor)
									{
										selected = true;
									}
								}
							}
						}
						else
						{
							// Reference endpoints are brought into main-model coordinates by
							// dividing by EL_PRITERO.GPS and subtracting the CII_COOR_TBL shift.
							// For example, with GPS 2 and Shift_X 100, an X of 500 becomes 150.
							System.Windows.Media.Media3D.Point3D ptFrom = new System.Windows.Media.Media3D.Point3D(eL_3DMr.PT_FROM.X / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_X, eL_3DMr.PT_FROM.Y / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Y, eL_3DMr.PT_FROM.Z / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Z);
							System.Windows.Media.Media3D.Point3D ptTo = new System.Windows.Media.Media3D.Point3D(eL_3DMr.PT_TO.X / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_X, eL_3DMr.PT_TO.Y / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Y, eL_3DMr.PT_TO.Z / RalleTro.Tools.EL_PRITERO.GPS - RalleTro.Tools.CII_COOR_TBL.Shift_Z);
							// The sign of vRef is irrelevant, because the filter below takes the
							// absolute value of the dot product.
							System.Windows.Media.Media3D.Vector3D vRef = System.Windows.Media.Media3D.Point3D.Subtract(ptFrom, ptTo);
							vRef.Normalize();
							// Candidates are main-model elements whose EL_REF direction is
							// parallel or antiparallel to the reference element. If those vectors
							// are unit length, |cos| > 0.99 keeps angles within about 8 degrees.
							List<RalleTro.Tools.CII_EL_TBL> eL_TBLs = sGen_3D.CII_EL_TBLs.Where((RalleTro.Tools.CII_EL_TBL r) => (r.EL_REF_VX * vRef.X + r.EL_REF_VY * vRef.Y + r.EL_REF_VZ * vRef.Z).Abs() > 0.99).ToList();
							// The loop runs over a copy, so removing from eL_TBLs inside it does
							// not break the enumeration.
							foreach (RalleTro.Tools.CII_EL_TBL eL_TBL in eL_TBLs.ToList())
							{
								RalleTro.Tools.CII_COOR_TBL fromCoor = sGen_3D.CII_COOR_TBLs.First((RalleTro.Tools.CII_COOR_TBL r) => r.COOR_NODE == eL_TBL.EL_FROM);
								System.Windows.Media.Media3D.Point3D ptNode = new System.Windows.Media.Media3D.Point3D(fromCoor.COOR_X, fromCoor.COOR_Y, fromCoor.COOR_Z);
								// factor is the projection parameter of the candidate's from-node
								// onto the reference line, (F-T)·(F-N)/|F-T|², and ptProjected
								// equals F + factor·(T-F). Example: F=(0,0,0), T=(10,0,0),
								// N=(3,4,0) gives factor 0.3, a projected point of (3,0,0) and a
								// distance of 4.
								double factor = (ptFrom.X - ptTo.X) * (ptFrom.X - ptNode.X) + (ptFrom.Y - ptTo.Y) * (ptFrom.Y - ptNode.Y) + (ptFrom.Z - ptTo.Z) * (ptFrom.Z - ptNode.Z);
								factor /= System.Math.Pow(ptFrom.X - ptTo.X, 2.0) + System.Math.Pow(ptFrom.Y - ptTo.Y, 2.0) + System.Math.Pow(ptFrom.Z - ptTo.Z, 2.0);
								System.Windows.Media.Media3D.Point3D ptProjected = new System.Windows.Media.Media3D.Point3D(factor * ptTo.X + (1.0 - factor) * ptFrom.X, factor * ptTo.Y + (1.0 - factor) * ptFrom.Y, factor * ptTo.Z + (1.0 - factor) * ptFrom.Z);
								// A candidate is dropped when its from-node lies farther from the
								// reference line than the larger of half its EL_OD and a floor of
								// 4 in inch units or 100 otherwise. For example, an EL_OD of 300
								// gives a limit of 150.
								if (System.Windows.Media.Media3D.Point3D.Subtract(ptNode, ptProjected).Length > System.Math.Max(eL_TBL.EL_OD * 0.5, (RalleTro.Tools.EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.inch) ? 4 : 100))
								{
									eL_TBLs.Remove(eL_TBL);
								}
							}
							// The reference element's volume boxes come from sGen_CII when it has
							// element rows, and otherwise from the report of the element's own
							// PDF.
							List<RalleTro.Tools.VBOX> vBOXes = new List<RalleTro.Tools.VBOX>();
							if (sGen_CII.CII_EL_TBLs.Count() > 0)
							{
								vBOXes = sGen_CII.VBoxes.Where((RalleTro.Tools.VBOX r) => r.EL_ID == eL_3DMr.EL_ID).ToList();
							}
							else
							{
								vBOXes = (eL_3DMr.sPDF as RalleTro.SPDF).sReport.VBoxes.Where((RalleTro.Tools.VBOX r) => r.EL_ID == eL_3DMr.EL_ID).ToList();
							}
							// Only candidates whose own main-model boxes overlap the reference
							// boxes by a positive percentage are kept.
							List<int> eL_IDs = (from r in eL_TBLs
								where RalleTro.Tools.VBOX.GetOverWrappedVolPercentage(sGen_3D.VBoxes.Where((RalleTro.Tools.VBOX x) => x.EL_ID == r.EL_ID).ToList(), vBOXes, false) > 0.0
								select r.EL_ID).ToList();
							// A ray is cast through the current mouse position to choose between
							// the remaining candidates.
							System.Windows.Point pt = System.Windows.Input.Mouse.GetPosition(MainViewPort);
							HelixToolkit.Wpf.Ray3D ray = HelixToolkit.Wpf.Viewport3DHelper.Point2DtoRay3D(MainViewPort.Viewport, pt);
							// With no ray or no candidates, the handler returns, which also skips
							// the Show_Dim and Segment_dir_Checked calls at the end.
							if (ray == null || eL_IDs.Count() == 0)
							{
								return;
							}
							// Candidates are ordered by the dot product of the offsets from each
							// endpoint to its nearest point on the ray, and the smallest value
							// wins.
							EL_3D el_3D = EL_3Ds.Where((EL_3D r) => eL_IDs.Contains(r.EL_ID)).OrderBy((EL_3D r) => System.Windows.Media.Media3D.Vector3D.DotProduct(System.Windows.Media.Media3D.Point3D.Subtract(ray.GetNearest(r.PT_FROM), r.PT_FROM), System.Windows.Media.Media3D.Point3D.Subtract(ray.GetNearest(r.PT_TO), r.PT_TO))).First();
							s = el_3D;
							sEGM_ID_SGen3D = s.SEGM_ID;
							gROUP = s.GROUP;
							fILE_ID = s.FILE_ID;
							lINE_NO_FULL = s.LINE_NO_FULL;
							// As with supports, the selected state of the mapped element is read
							// from its fill colour.
							if (el_3D.V3D.Fill == s.SColor)
							{
								selected = true;
							}
						}
					}
				}
				// Main-model path: the selection is applied to sGen_3D items and mirrored in the
				// list boxes.
				if (sEGM_ID_SGen3D > 0)
				{
					// Selected flows are cleared in every mode except Segment, which clears them
					// itself only on a plain click.
					if (SelectionMode != SelectionModes.Segment)
					{
						foreach (FLOW_3D flow in sGen_3D.FLOW_3Ds.Where((FLOW_3D r) => r.IsSelected))
						{
							flow.IsSelected = false;
						}
					}
					switch (SelectionMode)
					{
					// selected describes the clicked element or support, not the group. A selected
					// hit deselects its group; otherwise a plain click replaces the group
					// selection and Shift adds to it.
					case SelectionModes.Group:
					{
						SegGroup segGroup = sGen_3D.SegGroups.Where((SegGroup r) => r.GROUP == gROUP).First();
						if (selected)
						{
							segGroup.IsSelected = false;
							LstGRP.SelectedItems.Remove(segGroup);
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (SegGroup otherGroup in sGen_3D.SegGroups.Where((SegGroup r) => r.IsSelected))
								{
									otherGroup.IsSelected = false;
									LstGRP.SelectedItems.Remove(otherGroup);
								}
							}
							segGroup.IsSelected = true;
							LstGRP.SelectedItems.Add(segGroup);
						}
						LstGRP.ScrollIntoView(segGroup);
						break;
					}
					case SelectionModes.Segment:
					{
						// If no segment has the SEGM_ID, nothing changes in this mode, but the
						// shared steps after the switch still run.
						Segment segment = sGen_3D.Segments.Where((Segment r) => r.SEGM_ID == sEGM_ID_SGen3D).FirstOrDefault();
						if (segment != null)
						{
							if (selected)
							{
								// On a plain click on a selected segment: if no element of another
								// segment is selected, the segment is deselected. Otherwise the
								// selection collapses to this segment.
								if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
								{
									if (sGen_3D.EL_3Ds.Where((EL_3D r) => r.SEGM_ID != sEGM_ID_SGen3D && r.IsSelected).Count() == 0)
									{
										segment.IsSelected = false;
										LstSEGM.SelectedItems.Remove(segment);
									}
									else
									{
										LstSEGM.SelectedItems.Clear();
										foreach (EL_3D el3D in sGen_3D.EL_3Ds.Where((EL_3D r) => r.SEGM_ID != sEGM_ID_SGen3D && r.IsSelected))
										{
											el3D.IsSelected = false;
										}
										LstSEGM.SelectedItems.Add(segment);
										segment.IsSelected = true;
									}
								}
								else
								{
									// Shift-click on a selected segment removes just that segment.
									segment.IsSelected = false;
									LstSEGM.SelectedItems.Remove(segment);
								}
							}
							else
							{
								// A plain click on an unselected segment clears every selected
								// segment, flow, element and support before it selects this one.
								if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
								{
									foreach (Segment otherSegment in sGen_3D.Segments.Where((Segment r) => r.IsSelected))
									{
										otherSegment.IsSelected = false;
										LstSEGM.SelectedItems.Remove(otherSegment);
									}
									foreach (FLOW_3D flow in sGen_3D.FLOW_3Ds.Where((FLOW_3D r) => r.IsSelected))
									{
										flow.IsSelected = false;
									}
									foreach (EL_3D el3D in sGen_3D.EL_3Ds.Where((EL_3D r) => r.IsSelected))
									{
										el3D.IsSelected = false;
									}
									foreach (SUPP_3D supp3D in sGen_3D.SUPP_3Ds.Where((SUPP_3D r) => r.IsSelected))
									{
										supp3D.IsSelected = false;
									}
								}
								segment.IsSelected = true;
								LstSEGM.SelectedItems.Add(segment);
							}
							LstSEGM.ScrollIntoView(segment);
						}
						break;
					}
					case SelectionModes.File:
					{
						// If no file row has this FILE_ID, the handler returns before the
						// auto-zoom and dimension refresh.
						RalleTro.Tools.REF_FILES_TBL filesTbl = sGen_3D.REF_FILES_TBLs.Where((RalleTro.Tools.REF_FILES_TBL r) => r.FILE_ID == fILE_ID).FirstOrDefault();
						if (filesTbl == null)
						{
							return;
						}
						if (selected)
						{
							filesTbl.IsSelected = false;
							LstFILE.SelectedItems.Remove(filesTbl);
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (RalleTro.Tools.REF_FILES_TBL otherFile in sGen_3D.REF_FILES_TBLs.Where((RalleTro.Tools.REF_FILES_TBL r) => r.IsSelected))
								{
									otherFile.IsSelected = false;
									LstFILE.SelectedItems.Remove(otherFile);
								}
							}
							filesTbl.IsSelected = true;
							LstFILE.SelectedItems.Add(filesTbl);
						}
						LstFILE.ScrollIntoView(filesTbl);
						break;
					}
					case SelectionModes.Line:
					{
						// Line mode selects the SegLine whose LINE_NO_FULL equals the hit item's.
						SegLine segLine = sGen_3D.SegLines.Where((SegLine r) => r.LINE_NO_FULL == lINE_NO_FULL).First();
						if (selected)
						{
							segLine.IsSelected = false;
							LstLINE.SelectedItems.Remove(segLine);
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (SegLine otherLine in sGen_3D.SegLines.Where((SegLine r) => r.IsSelected))
								{
									otherLine.IsSelected = false;
									LstLINE.SelectedItems.Remove(otherLine);
								}
							}
							segLine.IsSelected = true;
							LstLINE.SelectedItems.Add(segLine);
						}
						LstLINE.ScrollIntoView(segLine);
						break;
					}
					case SelectionModes.Default:
						// This branch applies when the hit resolved to a table-backed element with
						// a positive EL_ID. Otherwise the hit was a support and t is toggled
						// instead.
						if (s.EL_TBL != null && s.EL_ID > 0)
						{
							if (selected)
							{
								// If s is the only selected element, clicking it deselects it;
								// otherwise the list selection is reduced to s.
								if (sGen_3D.EL_3Ds.Where((EL_3D r) => r.IsSelected).Count() == 1)
								{
									s.IsSelected = false;
									LstEL.SelectedItems.Remove(s);
								}
								else
								{
									LstEL.SelectedItems.Clear();
									LstEL.SelectedItems.Add(s);
								}
							}
							else
							{
								// A plain click on an unselected element clears the selected
								// elements and supports before it selects s.
								if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
								{
									foreach (EL_3D el3D in sGen_3D.EL_3Ds.Where((EL_3D r) => r.IsSelected))
									{
										el3D.IsSelected = false;
										LstEL.SelectedItems.Remove(el3D);
									}
									foreach (SUPP_3D supp3D in sGen_3D.SUPP_3Ds.Where((SUPP_3D r) => r.IsSelected))
									{
										supp3D.IsSelected = false;
									}
								}
								s.IsSelected = true;
								LstEL.SelectedItems.Add(s);
							}
							LstEL.ScrollIntoView(s);
						}
						else
						{
							// Supports have no list box, so only their IsSelected flag is changed.
							if (selected)
							{
								t.IsSelected = false;
							}
							else
							{
								if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
								{
									foreach (EL_3D el3D in sGen_3D.EL_3Ds.Where((EL_3D r) => r.IsSelected))
									{
										el3D.IsSelected = false;
									}
									foreach (SUPP_3D supp3D in sGen_3D.SUPP_3Ds.Where((SUPP_3D r) => r.IsSelected))
									{
										supp3D.IsSelected = false;
									}
								}
								t.IsSelected = true;
							}
						}
						break;
					}
					// A plain click in the main model clears the reference selection; ToList takes
					// a snapshot of the items that are flipped.
					if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
					{
						if (sGen_CII != null && sGen_CII.EL_3DMs != null)
						{
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
							{
								el3DM.IsSelected = false;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
							{
								supp3DM.IsSelected = false;
							}
						}
					}
					// With auto-zoom on, the view is fitted to the new selection.
					if (IsAutoZoom)
					{
						ZoomSelected();
					}
				}
				else
				{
					// A hit that matched nothing in either model only refreshes the dimensions and
					// the segment direction.
					if (sEGM_ID_SGenCII <= 0)
					{
						Show_Dim(false);
						Segment_dir_Checked(null, null);
						return;
					}
					// Reference path: the selection is kept only in the IsSelected flags of
					// EL_3DMs and SUPP_3DMs; no list box is involved.
					List<int> sEGM_IDs = null;
					switch (SelectionMode)
					{
					case SelectionModes.Group:
						// The group is the set of PCF segments whose SEGM_PART equals gROUP,
						// limited to items with the same FILE_ID. When no segment row was found,
						// gROUP is 0.
						sEGM_IDs = sGen_CII.PCF_SEGM_TBLs.Where((RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_PART == gROUP).Select((RalleTro.Tools.REF_SEGM_TBL r) => r.SEGM_ID).ToList();
						if (selected)
						{
							// Clicking a selected item of a partly selected group first selects
							// the rest of the group; a later click deselects the whole group.
							// Segment, File and Line modes work the same way.
							if (sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID) && !r.IsSelected).Count() > 0 || sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID) && !r.IsSelected).Count() > 0)
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)))
								{
									el3DM.IsSelected = true;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)))
								{
									supp3DM.IsSelected = true;
								}
							}
							else
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)))
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)))
								{
									supp3DM.IsSelected = false;
								}
							}
						}
						else
						{
							// A plain click on an unselected item replaces the whole reference
							// selection; Shift adds to it.
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected))
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected))
								{
									supp3DM.IsSelected = false;
								}
							}
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)).ToList())
							{
								el3DM.IsSelected = true;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && sEGM_IDs.Contains(r.SEGM_ID)).ToList())
							{
								supp3DM.IsSelected = true;
							}
						}
						break;
					case SelectionModes.Segment:
						// Segment mode matches on both FILE_ID and SEGM_ID, because segment ids
						// are compared only within one file here.
						if (selected)
						{
							if (sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && !r.IsSelected).Count() > 0 || sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && !r.IsSelected).Count() > 0)
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && !r.IsSelected).ToList())
								{
									el3DM.IsSelected = true;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && !r.IsSelected).ToList())
								{
									supp3DM.IsSelected = true;
								}
							}
							else
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII && r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII))
							{
								el3DM.IsSelected = true;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && r.SEGM_ID == sEGM_ID_SGenCII))
							{
								supp3DM.IsSelected = true;
							}
						}
						break;
					// File mode matches every reference item with the same FILE_ID.
					case SelectionModes.File:
						if (selected)
						{
							if (sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && !r.IsSelected).Count() > 0 || sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && !r.IsSelected).Count() > 0)
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && !r.IsSelected).ToList())
								{
									el3DM.IsSelected = true;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && !r.IsSelected).ToList())
								{
									supp3DM.IsSelected = true;
								}
							}
							else
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID && r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID && r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.FILE_ID == fILE_ID))
							{
								el3DM.IsSelected = true;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.FILE_ID == fILE_ID))
							{
								supp3DM.IsSelected = true;
							}
						}
						break;
					// Line mode matches on LINE_NO_FULL alone, so it reaches items in every file.
					case SelectionModes.Line:
						if (selected)
						{
							if (sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && !r.IsSelected).Count() > 0 || sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && !r.IsSelected).Count() > 0)
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && !r.IsSelected).ToList())
								{
									el3DM.IsSelected = true;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && !r.IsSelected).ToList())
								{
									supp3DM.IsSelected = true;
								}
							}
							else
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL && r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
						}
						else
						{
							if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
							{
								foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
								{
									el3DM.IsSelected = false;
								}
								foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
								{
									supp3DM.IsSelected = false;
								}
							}
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL))
							{
								el3DM.IsSelected = true;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.LINE_NO_FULL == lINE_NO_FULL))
							{
								supp3DM.IsSelected = true;
							}
						}
						break;
					case SelectionModes.Default:
						// This branch applies when the hit resolved to a table-backed reference
						// element; otherwise the support in sUPP_3DMr is toggled.
						if (eL_3DMr != null && eL_3DMr.EL_TBL != null && eL_3DMr.EL_ID > 0)
						{
							if (selected)
							{
								// If the element is the only selected one, it is deselected.
								// Otherwise the other elements are deselected and this one stays
								// selected, while selected supports are left alone.
								if (sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).Count() == 1)
								{
									eL_3DMr.IsSelected = false;
								}
								else
								{
									foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r != eL_3DMr && r.IsSelected).ToList())
									{
										el3DM.IsSelected = false;
									}
								}
							}
							else
							{
								if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
								{
									foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
									{
										el3DM.IsSelected = false;
									}
									foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
									{
										supp3DM.IsSelected = false;
									}
								}
								eL_3DMr.IsSelected = true;
							}
							break;
						}
						// Reference supports toggle alone: a selected one is deselected, and an
						// unselected one replaces the selection unless Shift is held.
						if (selected)
						{
							sUPP_3DMr.IsSelected = false;
							break;
						}
						if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
						{
							foreach (RalleTro.Tools.EL_PRITERO el3DM in sGen_CII.EL_3DMs.Where((RalleTro.Tools.EL_PRITERO r) => r.IsSelected).ToList())
							{
								el3DM.IsSelected = false;
							}
							foreach (RalleTro.Tools.SUPP_PRITERO supp3DM in sGen_CII.SUPP_3DMs.Where((RalleTro.Tools.SUPP_PRITERO r) => r.IsSelected).ToList())
							{
								supp3DM.IsSelected = false;
							}
						}
						sUPP_3DMr.IsSelected = true;
						break;
					}
					// A plain click in the reference model clears the main-model element and
					// support selection and the element list.
					if (!(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift)))
					{
						foreach (EL_3D el3D in sGen_3D.EL_3Ds.Where((EL_3D r) => r.IsSelected).ToList())
						{
							el3D.IsSelected = false;
							LstEL.SelectedItems.Remove(el3D);
						}
						foreach (SUPP_3D supp3D in sGen_3D.SUPP_3Ds.Where((SUPP_3D r) => r.IsSelected).ToList())
						{
							supp3D.IsSelected = false;
						}
					}
					if (IsAutoZoom)
					{
						ZoomSelected();
					}
				}
				// Both paths end by refreshing the dimension display and the segment direction
				// markers.
				Show_Dim(false);
				Segment_dir_Checked(null, null);
			}
		}
	}
}

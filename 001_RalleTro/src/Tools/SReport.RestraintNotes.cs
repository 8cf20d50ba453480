/*
 * Rebuilds the per-node note list REST_NOTE_TBLs for a report from the current model tables.
 * TableFill_REST_NOTE_TBL first saves the user-entered notes and the false tag-validity flags from
 * the existing rows, then clears the list. It then runs a fixed sequence of passes: gaps, vertical
 * gaps, nozzles, friction, lateral friction, restraint and hanger tags, and, for isforC2ISO, loads
 * and displacements. Each pass either merges text into the row for its node or adds a row when the
 * node has none. Finally the saved user notes and flags are written back. The flag isforC2ISO
 * chooses "$" or "," as the separator between input notes and also enables the output notes.
 */
using RalleTro.Extensions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using Window = System.Windows.Window;

namespace RalleTro.Tools;
public partial class SReport
{
    /// <summary>
    /// Keeps one row per node: every pass looks up the row by REST_NODE with FirstOrDefault and
    /// either extends it or adds a new one, so each lookup is a linear scan of the list.
    /// </summary>
    public void TableFill_REST_NOTE_TBL(bool isforC2ISO)
	{
		// User notes survive the rebuild only through these dictionaries, because the list is
		// cleared below. Dictionary.Add throws ArgumentException if two existing rows share a node
		// and both carry a non-empty note of the same kind.
		Dictionary<int, string> dictionary_RIGIDNOTES = new Dictionary<int, string>();
		IEnumerable<REST_NOTE_TBL> enumerable_RIGIDNOTES = from r in REST_NOTE_TBLs
														   where r.REST_RIGID_USERNOTE != ""
														   select r;
		if (enumerable_RIGIDNOTES.Count() > 0)
		{
			foreach (REST_NOTE_TBL rigidNote in enumerable_RIGIDNOTES)
			{
				dictionary_RIGIDNOTES.Add(rigidNote.REST_NODE, rigidNote.REST_RIGID_USERNOTE);
			}
		}
		Dictionary<int, string> dictionary_SPRINGNOTES = new Dictionary<int, string>();
		IEnumerable<REST_NOTE_TBL> enumerable_SPRINGNOTES = from r in REST_NOTE_TBLs
															 where r.REST_SPRING_USERNOTE != ""
															 select r;
		if (enumerable_SPRINGNOTES.Count() > 0)
		{
			foreach (REST_NOTE_TBL springNote in enumerable_SPRINGNOTES)
			{
				dictionary_SPRINGNOTES.Add(springNote.REST_NODE, springNote.REST_SPRING_USERNOTE);
			}
		}
		// Only rows whose flag is false are saved, so every stored value is false; a row with a
		// true flag is rebuilt with whatever value a newly created row holds.
		Dictionary<int, bool> dictionary_RIGIDTAGVALID = new Dictionary<int, bool>();
		IEnumerable<REST_NOTE_TBL> enumerable_RIGIDTAGVALID = from r in REST_NOTE_TBLs
															   where !r.ISC2RIGIDTAG_VALID
															   select r;
		if (enumerable_RIGIDTAGVALID.Count() > 0)
		{
			foreach (REST_NOTE_TBL rigidTagNote in enumerable_RIGIDTAGVALID)
			{
				dictionary_RIGIDTAGVALID.Add(rigidTagNote.REST_NODE, rigidTagNote.ISC2RIGIDTAG_VALID);
			}
		}
		Dictionary<int, bool> dictionary_SPRINGTAGVALID = new Dictionary<int, bool>();
		IEnumerable<REST_NOTE_TBL> enumerable_SPRINGTAGVALID = from r in REST_NOTE_TBLs
															   where !r.ISC2SPRINGTAG_VALID
															   select r;
		if (enumerable_SPRINGTAGVALID.Count() > 0)
		{
			foreach (REST_NOTE_TBL springTagNote in enumerable_SPRINGTAGVALID)
			{
				dictionary_SPRINGTAGVALID.Add(springTagNote.REST_NODE, springTagNote.ISC2SPRINGTAG_VALID);
			}
		}
		string note = "";
		// Everything after this point is rebuilt from the model tables; any field not saved above
		// is lost here.
		REST_NOTE_TBLs.Clear();
		// Gap notes are made only when a standard gap is set, and a restraint is listed only when
		// its gap differs from that standard.
		if (STDGap.HasValue)
		{
			List<CII_REST_TBL> gapRestraints = (from r in CII_REST_TBLs
									   where new int[] { 2, 4, 8, 9, 13, 15, 16, 17, 18, 25, 26 }.Contains(r.REST_TYPE) && r.REST_GAP != STDGap
									   select r).ToList();
			// With this option, gaps smaller than the standard and zero gaps are also dropped,
			// leaving only those above it; for example, with STDGap 3, the gaps 0, 2 and 5 keep
			// only 5.
			if (IsIgnore_ZEROAndLessGap)
			{
				gapRestraints.RemoveAll((CII_REST_TBL r) => r.REST_GAP < STDGap || r.REST_GAP == 0.0);
			}
			// This is an inner join: a restraint without a matching coordinate row gets no gap
			// note. COOR_VH is read only by types 8 and 9.
			var enumerable_Gaps = from r1 in gapRestraints
								  join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
								  select new { r1.REST_TYPE, r1.REST_GAP_P, r1.REST_NODE, r1.REST_CNODE, r2.COOR_VH };
			foreach (var gapItem in enumerable_Gaps)
			{
				note = "";
				// Each restraint type maps to a compass label that depends on NorthDir, so most
				// cases have one branch for "-X" and one for every other setting.
				switch (gapItem.REST_TYPE)
				{
				case 2:
					if (NorthDir == "-X")
					{
						note = "N-S: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "E-W: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 4:
					if (NorthDir == "-X")
					{
						note = "E-W: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "N-S: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 8:
					// For types 8 and 9 the label follows COOR_VH. A zero vector gives all four
					// directions, an X or Z component beyond 0.99 in size gives one axis pair, and
					// anything else gives GUIDE. Type 9 gives the opposite axis pair to type 8.
					if (gapItem.COOR_VH.Length == 0.0)
					{
						note = "N-S-E-W: GAP = " + gapItem.REST_GAP_P;
					}
					else if ( Math.Abs(gapItem.COOR_VH.X) > 0.99)
					{
						if (NorthDir == "-X")
						{
							note = "E-W: GAP = " + gapItem.REST_GAP_P;
						}
						else
						{
							note = "N-S: GAP = " + gapItem.REST_GAP_P;
						}
					}
					else if ( Math.Abs(gapItem.COOR_VH.Z) > 0.99)
					{
						if (NorthDir == "-X")
						{
							note = "N-S: GAP = " + gapItem.REST_GAP_P;
						}
						else
						{
							note = "E-W: GAP = " + gapItem.REST_GAP_P;
						}
					}
					else
					{
						note = "GUIDE: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 9:
					if (gapItem.COOR_VH.Length == 0.0)
					{
						note = "N-S-E-W: GAP = " + gapItem.REST_GAP_P;
					}
					else if ( Math.Abs(gapItem.COOR_VH.X) > 0.99)
					{
						if (NorthDir == "-X")
						{
							note = "N-S: GAP = " + gapItem.REST_GAP_P;
						}
						else
						{
							note = "E-W: GAP = " + gapItem.REST_GAP_P;
						}
					}
					else if ( Math.Abs(gapItem.COOR_VH.Z) > 0.99)
					{
						if (NorthDir == "-X")
						{
							note = "E-W: GAP = " + gapItem.REST_GAP_P;
						}
						else
						{
							note = "N-S: GAP = " + gapItem.REST_GAP_P;
						}
					}
					else
					{
						note = "GUIDE: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 13:
					if (NorthDir == "-X")
					{
						note = "NORTH: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "WEST: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 15:
					if (NorthDir == "-X")
					{
						note = "EAST: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "NORTH: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 16:
					if (NorthDir == "-X")
					{
						note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "EAST: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 17:
					note = "UP: GAP = " + gapItem.REST_GAP_P;
					break;
				case 18:
					if (NorthDir == "-X")
					{
						note = "WEST: GAP = " + gapItem.REST_GAP_P;
					}
					else
					{
						note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
					}
					break;
				case 25:
				{
					// The element is found through the restraint's REST_ID matching EL_RESAUX.
					// When none is found, or its reference vector has no horizontal part, the note
					// stays empty.
					CII_EL_TBL restElement = (from r1 in CII_REST_TBLs
											  where r1.REST_NODE == gapItem.REST_NODE
											  select r1 into r2
											  join r3 in CII_EL_TBLs on r2.REST_ID equals r3.EL_RESAUX
											  select r3).FirstOrDefault();
					if (restElement != null)
					{
						// Y is dropped so only the horizontal part decides the label. After
						// normalising, a component beyond ±0.99 means within about 8 degrees of
						// that axis; otherwise the label is DIRECTION (TBD). Example with NorthDir
						// "-X": (1, 0, 0.05) normalises to X ≈ 0.9988, so the note is NORTH.
						Vector3D refDirection = new Vector3D(restElement.EL_REF_VX, 0.0, restElement.EL_REF_VZ);
						if (refDirection.Length > 0.0)
						{
							refDirection.Normalize();
							if (NorthDir == "-X")
							{
								if (refDirection.X > 0.99)
								{
									note = "NORTH: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.X < -0.99)
								{
									note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.Z > 0.99)
								{
									note = "EAST: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.Z < -0.99)
								{
									note = "WEST: GAP = " + gapItem.REST_GAP_P;
								}
								else
								{
									note = "DIRECTION (TBD): GAP = " + gapItem.REST_GAP_P;
								}
							}
							else if (refDirection.Z > 0.99)
							{
								note = "NORTH: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.Z < -0.99)
							{
								note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.X < -0.99)
							{
								note = "EAST: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.X > 0.99)
							{
								note = "WEST: GAP = " + gapItem.REST_GAP_P;
							}
							else
							{
								note = "DIRECTION (TBD): GAP = " + gapItem.REST_GAP_P;
							}
						}
					}
					break;
				}
				case 26:
				{
					// Uses the same lookup as type 25, but every sign test is reversed, so the
					// same vector gives the opposite compass label.
					CII_EL_TBL restElement = (from r1 in CII_REST_TBLs
											  where r1.REST_NODE == gapItem.REST_NODE
											  select r1 into r2
											  join r3 in CII_EL_TBLs on r2.REST_ID equals r3.EL_RESAUX
											  select r3).FirstOrDefault();
					if (restElement != null)
					{
						Vector3D refDirection = new Vector3D(restElement.EL_REF_VX, 0.0, restElement.EL_REF_VZ);
						if (refDirection.Length > 0.0)
						{
							refDirection.Normalize();
							if (NorthDir == "-X")
							{
								if (refDirection.X < -0.99)
								{
									note = "NORTH: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.X > 0.99)
								{
									note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.Z < -0.99)
								{
									note = "EAST: GAP = " + gapItem.REST_GAP_P;
								}
								else if (refDirection.Z > 0.99)
								{
									note = "WEST: GAP = " + gapItem.REST_GAP_P;
								}
								else
								{
									note = "DIRECTION (TBD): GAP = " + gapItem.REST_GAP_P;
								}
							}
							else if (refDirection.Z < -0.99)
							{
								note = "NORTH: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.Z > 0.99)
							{
								note = "SOUTH: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.X > 0.99)
							{
								note = "EAST: GAP = " + gapItem.REST_GAP_P;
							}
							else if (refDirection.X < -0.99)
							{
								note = "WEST: GAP = " + gapItem.REST_GAP_P;
							}
							else
							{
								note = "DIRECTION (TBD): GAP = " + gapItem.REST_GAP_P;
							}
						}
					}
					break;
				}
				case 3:
				case 5:
				case 6:
				case 7:
				case 10:
				case 11:
				case 12:
				case 14:
					break;
				}
				// This merge rule is shared by every input pass. The first note for a node creates
				// the row, and later ones are appended with "$" for isforC2ISO or "," otherwise;
				// for example, a gap note followed by a Mu note on one node gives "<gap note>$<Mu
				// note>".
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == gapItem.REST_NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = gapItem.REST_NODE,
						REST_NOTE_INPUT = note
					});
				}
				else if (isforC2ISO)
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "$" + note;
				}
				else
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "," + note;
				}
			}
		}
		// Vertical gap notes ignore STDGap and the ignore option: any type 3 or 14 restraint with
		// a nonzero gap is listed.
		IEnumerable<CII_REST_TBL> verticalGapRestraints = from r in CII_REST_TBLs
												where new int[2] { 3, 14 }.Contains(r.REST_TYPE) && r.REST_GAP != 0.0
												select r;
		foreach (CII_REST_TBL verticalRestraint in verticalGapRestraints)
		{
			note = "";
			// Type 3 gets UPPER/LOWER; type 14 gets LOWER, plus the same gap repeated as free
			// downward travel.
			note = ((verticalRestraint.REST_TYPE == 3) ? ("UPPER/LOWER: GAP = " + verticalRestraint.REST_GAP_P) : ("LOWER: GAP = " + verticalRestraint.REST_GAP_P + " FREE TO MOVE DOWN " + verticalRestraint.REST_GAP_P));
			REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == verticalRestraint.REST_NODE);
			if (existingNote == null)
			{
				REST_NOTE_TBLs.Add(new REST_NOTE_TBL
				{
					REST_NODE = verticalRestraint.REST_NODE,
					REST_NOTE_INPUT = note
				});
			}
			else if (isforC2ISO)
			{
				existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "$" + note;
			}
			else
			{
				existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "," + note;
			}
		}

		// Nozzle rows are keyed by the nozzle's NODE, so a nozzle on a restrained node shares that
		// node's row and its note is appended there.
		foreach (L_NOZZLES_TBL nozzle in L_NOZZLES_TBLs.Where((L_NOZZLES_TBL r) => r.EQUIPNO != ""))
		{
			note = "NOZ: " + nozzle.EQUIPNO;
			REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == nozzle.NODE);
			if (existingNote == null)
			{
				REST_NOTE_TBLs.Add(new REST_NOTE_TBL
				{
					REST_NODE = nozzle.NODE,
					REST_NOTE_INPUT = note
				});
			}
			else if (isforC2ISO)
			{
				existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "$" + note;
			}
			else
			{
				existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "," + note;
			}
		}
		// Friction notes cover only types 3 and 14 and list those whose Mu differs from the
		// standard; the ignore option also drops a Mu of zero.
		if (STDMu.HasValue)
		{
			List<CII_REST_TBL> muRestraints = new List<CII_REST_TBL>();
			muRestraints = (from r in CII_REST_TBLs
							   where new int[2] { 3, 14 }.Contains(r.REST_TYPE) && r.REST_MU != STDMu
							   select r).ToList();
			if (IsIgnore_ZEROMu)
			{
				muRestraints.RemoveAll((CII_REST_TBL r) => r.REST_MU == 0.0);
			}
			foreach (CII_REST_TBL muRestraint in muRestraints)
			{
				note = muRestraint.REST_TYPE_S_P + ": Mu = " + muRestraint.REST_MU_P;
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == muRestraint.REST_NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = muRestraint.REST_NODE,
						REST_NOTE_INPUT = note
					});
				}
				else if (isforC2ISO)
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "$" + note;
				}
				else
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "," + note;
				}
			}
		}
		// Lateral friction for types 2, 4, 8 and 9 runs only when its standard is set and the
		// licensed company matches one specific value. The type text is upper-cased here, unlike
		// in the vertical pass.
		if (STDMuLateral.HasValue && MyLicense.Company == Companies.GARNEMEX)
		{
			List<CII_REST_TBL> lateralMuRestraints = new List<CII_REST_TBL>();
			lateralMuRestraints = (from r in CII_REST_TBLs
							   where new int[4] { 2, 4, 8, 9 }.Contains(r.REST_TYPE) && r.REST_MU != STDMuLateral
							   select r).ToList();
			if (IsIgnore_ZEROMuLateral)
			{
				lateralMuRestraints.RemoveAll((CII_REST_TBL r) => r.REST_MU == 0.0);
			}
			foreach (CII_REST_TBL lateralRestraint in lateralMuRestraints)
			{
				note = lateralRestraint.REST_TYPE_S_P.ToUpper() + ": Mu = " + lateralRestraint.REST_MU_P;
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == lateralRestraint.REST_NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = lateralRestraint.REST_NODE,
						REST_NOTE_INPUT = note
					});
				}
				else if (isforC2ISO)
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "$" + note;
				}
				else
				{
					existingNote.REST_NOTE_INPUT = existingNote.REST_NOTE_INPUT + "," + note;
				}
			}
		}
		// Tags go to REST_RIGID_TAG, not to the note text; several tagged restraints on one node
		// are joined with "," regardless of isforC2ISO.
		var enumerable_CII_REST_TBLs = from r in CII_REST_TBLs
									   where r.REST_TAG != ""
									   select new { NODE = r.REST_NODE, TAG = r.REST_TAG };
		using (var rigidTagEnumerator = enumerable_CII_REST_TBLs.GetEnumerator())
		{
			while (rigidTagEnumerator.MoveNext())
			{
				var rtag = rigidTagEnumerator.Current;
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == rtag.NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = rtag.NODE,
						REST_RIGID_TAG = rtag.TAG
					});
				}
				else if (existingNote.REST_RIGID_TAG == "")
				{
					existingNote.REST_RIGID_TAG = rtag.TAG;
				}
				else
				{
					existingNote.REST_RIGID_TAG = existingNote.REST_RIGID_TAG + "," + rtag.TAG;
				}
			}
		}
		// Hanger tags fill REST_SPRING_TAG in the same way, keyed by the hanger NODE.
		var enumerable_L_HANGERS_TBLs = from r in L_HANGERS_TBLs
										where r.HGR_TAG != ""
										select new { NODE = r.NODE, TAG = r.HGR_TAG };
		using (var hangerTagEnumerator = enumerable_L_HANGERS_TBLs.GetEnumerator())
		{
			while (hangerTagEnumerator.MoveNext())
			{
				var htag = hangerTagEnumerator.Current;
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == htag.NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = htag.NODE,
						REST_SPRING_TAG = htag.TAG
					});
				}
				else if (existingNote.REST_SPRING_TAG == "")
				{
					existingNote.REST_SPRING_TAG = htag.TAG;
				}
				else
				{
					existingNote.REST_SPRING_TAG = existingNote.REST_SPRING_TAG + "," + htag.TAG;
				}
			}
		}
		// Load and displacement notes go to REST_NOTE_OUTPUT and are made only for the isforC2ISO
		// output.
		if (IsShow_Loads && isforC2ISO)
		{
			string loadNote = "";
			// Dots are stripped from the unit text. kN gets one decimal, while other units are
			// rounded to whole numbers; for example, FY = -12.34 in kN prints as "Fy=-12.3kN".
			string forceUnit = FUNITS2.Replace(".", "");
			string forceFormat = "0";
			if (forceUnit == "kN")
			{
				forceFormat = "0.0";
			}
			// Only rows of the MAX case are used. Skewed rows show FY with FA_ABS and FL_ABS,
			// DisplayOpt 12 uses the Fv/Fn/Fe labels, and other rows show Fx/Fy/Fz. Each component
			// prints only when it is nonzero.
			foreach (LOADS_TBL load in LOADS_TBLs.Where((LOADS_TBL r) => r.CASE == "MAX"))
			{
				loadNote = "";
				if (load.IsSkewed)
				{
					if (load.FY.Abs() > 0.0)
					{
						loadNote = ((DisplayOpt != 12) ? "Fy=" : "Fv=") + load.FY.ToString(forceFormat) + forceUnit;
					}
					if (load.FA_ABS > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fa=" + load.FA_ABS.ToString(forceFormat) + forceUnit;
					}
					if (load.FL_ABS > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fl=" + load.FL_ABS.ToString(forceFormat) + forceUnit;
					}
				}
				else if (DisplayOpt == 12)
				{
					if (load.FY.Abs() > 0.0)
					{
						loadNote = "Fv=" + load.FY.ToString(forceFormat) + forceUnit;
					}
					if (load.FN.Abs() > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fn=" + load.FN.ToString(forceFormat) + forceUnit;
					}
					if (load.FE.Abs() > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fe=" + load.FE.ToString(forceFormat) + forceUnit;
					}
				}
				else
				{
					if (load.FX.Abs() > 0.0)
					{
						loadNote = "Fx=" + load.FX.ToString(forceFormat) + forceUnit;
					}
					if (load.FY.Abs() > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fy=" + load.FY.ToString(forceFormat) + forceUnit;
					}
					if (load.FZ.Abs() > 0.0)
					{
						loadNote = loadNote + ((loadNote != "") ? ", " : "") + "Fz=" + load.FZ.ToString(forceFormat) + forceUnit;
					}
				}
				// A node with a MAX row whose components are all zero still gets the text NO
				// LOADS.
				if (loadNote == "")
				{
					loadNote = "NO LOADS";
				}
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == load.NODE);
				if (existingNote == null)
				{
					REST_NOTE_TBLs.Add(new REST_NOTE_TBL
					{
						REST_NODE = load.NODE,
						REST_NOTE_OUTPUT = loadNote
					});
				}
				else
				{
					// This is an assignment, not an append, so if a node has several MAX rows the
					// last one wins. Displacement notes are appended to this field afterwards,
					// which is why loads must be written first.
					existingNote.REST_NOTE_OUTPUT = loadNote;
				}
			}
		 }
		if (IsShow_Displacements && isforC2ISO)
		{
			string dispNote = "";
			// The unit text is shortened; only millimetres print as whole numbers, and any other
			// unit gets one decimal.
			string dispUnit = DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");
			string dispFormat = "0";
			if (dispUnit != "mm")
			{
				dispFormat = "0.0";
			}
			// Displacements are reported only for bend reference nodes and load nodes. A node
			// listed twice is still reported once, because the list serves only as a Contains
			// filter.
			List<int> nodes_Interest = CII_BEND_TBLs.Select((CII_BEND_TBL r) => r.BEND_REF_NODE).ToList();
			nodes_Interest.AddRange(LOADS_TBLs.Select((LOADS_TBL r) => r.NODE).Distinct().ToList());
			// A left join keeps displacement rows without a coordinate row. In that case r2 is
			// null, and a zero direction vector is used instead.
			var displacementItems = from r1 in DISPLACEMENTS_TBLs.Where((DISPLACEMENTS_TBL r) => nodes_Interest.Contains(r.NODE))
									join r2 in CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE into r3D
									from r2 in r3D.DefaultIfEmpty()
									select new { dISPLACEMENTS_TBL = r1, VH = (r2 != null) ? r2.COOR_VH : new Vector3D() };


			foreach (var disp in displacementItems)
            {
                dispNote = "";
                // Skewed rows outside flat-turn elbows compare DA_MAX, DL_MAX and DY_LIFTOFF with
                // their limits directly, without taking absolute values.
                if (disp.dISPLACEMENTS_TBL.IsSkewed && !disp.dISPLACEMENTS_TBL.IsFlatTurnElbow)
                {
                    if (disp.dISPLACEMENTS_TBL.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                    {
                        dispNote = "Da=" + disp.dISPLACEMENTS_TBL.DA_MAX.ToString(dispFormat) + dispUnit;
                    }
                    if (disp.dISPLACEMENTS_TBL.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                    {
                        dispNote = dispNote + ((dispNote != "") ? ", " : "") + "Dl=" + disp.dISPLACEMENTS_TBL.DL_MAX.ToString(dispFormat) + dispUnit;
                    }
                    if (disp.dISPLACEMENTS_TBL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        dispNote = dispNote + ((dispNote != "") ? ", " : "") + "Lift Off=" + disp.dISPLACEMENTS_TBL.DY_LIFTOFF.ToString(dispFormat) + dispUnit;
                    }
                }
                else
                {
                    // Here the limit depends on the direction vector: a component beyond 0.99 is
                    // tested against the axial limit, and otherwise against the lateral one. With
                    // VH = (0, 0, 1), DX_MAX is checked with the lateral limit and DZ_MAX with the
                    // axial limit; a zero VH from the left join uses the lateral limit for both.
                    if ((disp.VH.X.Abs() > 0.99 && (disp.dISPLACEMENTS_TBL.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)) || (disp.VH.X.Abs() <= 0.99 && (disp.dISPLACEMENTS_TBL.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)))
                    {
                        dispNote = "Dx=" + disp.dISPLACEMENTS_TBL.DX_MAX.ToString(dispFormat) + dispUnit;
                    }
                    if ((disp.VH.Z.Abs() > 0.99 && (disp.dISPLACEMENTS_TBL.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)) || (disp.VH.Z.Abs() <= 0.99 && (disp.dISPLACEMENTS_TBL.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)))
                    {
                        dispNote = dispNote + ((dispNote != "") ? ", " : "") + "Dz=" + disp.dISPLACEMENTS_TBL.DZ_MAX.ToString(dispFormat) + dispUnit;
                    }
                    if (disp.dISPLACEMENTS_TBL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                    {
                        dispNote = dispNote + ((dispNote != "") ? ", " : "") + "Lift Off=" + disp.dISPLACEMENTS_TBL.DY_LIFTOFF.ToString(dispFormat) + dispUnit;
                    }
                }
                // A node with nothing over a limit adds no row and leaves any load note untouched.
                if (dispNote == "")
                {
                    continue;
                }
                REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == disp.dISPLACEMENTS_TBL.NODE);
                if (existingNote == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL
                    {
                        REST_NODE = disp.dISPLACEMENTS_TBL.NODE,
                        REST_NOTE_OUTPUT = dispNote
                    });
                }
                else if (string.IsNullOrEmpty(existingNote.REST_NOTE_OUTPUT))
                {
                    existingNote.REST_NOTE_OUTPUT = dispNote;
                }
                else
                {
                    // The displacement note is appended with "$" after the load note, for example
                    // "Fy=-12.3kN$Dx=4mm".
                    existingNote.REST_NOTE_OUTPUT = existingNote.REST_NOTE_OUTPUT + "$" + dispNote;
                }
            }
		}

	    // User notes saved before the clear are written back last, creating a row for any node
	    // that no longer has another note.
	    if (dictionary_RIGIDNOTES.Count > 0)
		{
			foreach (KeyValuePair<int, string> rigidUserNote in dictionary_RIGIDNOTES.Where((KeyValuePair<int, string> r) => r.Value != ""))
			{
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == rigidUserNote.Key);
				if (existingNote != null)
				{
					existingNote.REST_RIGID_USERNOTE = rigidUserNote.Value;
					continue;
				}
				REST_NOTE_TBLs.Add(new REST_NOTE_TBL
				{
					REST_NODE = rigidUserNote.Key,
					REST_RIGID_USERNOTE = rigidUserNote.Value
				});
			}
		}
		if (dictionary_SPRINGNOTES.Count > 0)
		{
			foreach (KeyValuePair<int, string> springUserNote in dictionary_SPRINGNOTES.Where((KeyValuePair<int, string> r) => r.Value != ""))
			{
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == springUserNote.Key);
				if (existingNote != null)
				{
					existingNote.REST_SPRING_USERNOTE = springUserNote.Value;
					continue;
				}
				REST_NOTE_TBLs.Add(new REST_NOTE_TBL
				{
					REST_NODE = springUserNote.Key,
					REST_SPRING_USERNOTE = springUserNote.Value
				});
			}
		}
		// Flags are restored only to nodes that still have a row; a saved false flag for a node
		// without one is dropped.
		if (dictionary_RIGIDTAGVALID.Count > 0)
		{
			foreach (KeyValuePair<int, bool> rigidTagValid in dictionary_RIGIDTAGVALID)
			{
				REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == rigidTagValid.Key);
				if (existingNote != null)
				{
					existingNote.ISC2RIGIDTAG_VALID = rigidTagValid.Value;
				}
			}
		}
		// Returns when no spring flags were saved; otherwise they are restored the same way as the
		// rigid flags.
		if (dictionary_SPRINGTAGVALID.Count <= 0)
		{
			return;
		}
		foreach (KeyValuePair<int, bool> springTagValid in dictionary_SPRINGTAGVALID)
		{
			REST_NOTE_TBL existingNote = REST_NOTE_TBLs.FirstOrDefault((REST_NOTE_TBL r) => r.REST_NODE == springTagValid.Key);
			if (existingNote != null)
			{
				existingNote.ISC2SPRINGTAG_VALID = springTagValid.Value;
			}
		}
	}
}

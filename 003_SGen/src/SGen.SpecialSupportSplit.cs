/*
 * Expands special support records in REF_REST_TBLs into simpler restraint codes, running one pass
 * per special REST_TYPE code in a fixed order. Most passes rename the matched record to its tag
 * plus ":PART-1", give it a plainer code, and append a PART-2 record at the same REST_NODE and
 * REST_VHH with a guide, limit or other code and with friction and gap values from config_SGen.
 * Shoe records (114) and the 1414, 1514 and 1614 records also get dummy pipe size and length
 * fields, either parsed from the tag or looked up through PRJ_REST_MAPP_TBLs. Each pass reads
 * REST_TYPE as the earlier passes left it.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
	public partial class SGen
	{
		/// <summary>
		/// Changes REF_REST_TBLs in place and returns nothing. _dUM_UNIT_L is read only in the shoe
		/// pass: if it contains "IN", lengths are converted to inches, and the string is appended
		/// to REST_D_LEN.
		/// </summary>
		public void Support_Split_Tags_For_Special(string _dUM_UNIT_L)
		{
			// Friction and gap values are parsed once and shared by every pass. Guide values go
			// with codes such as 8, -8 and -3, and limit values go with code 9.
			double defaultMu = config_SGen.DEFAULT_MU.ToDouble();
			double splMu = config_SGen.DEFAULT_MU_SPL.ToDouble();
			double guideMu = config_SGen.DEFAULT_MU_GUIDE.ToDouble();
			double limMu = config_SGen.DEFAULT_MU_LIM.ToDouble();
			double guideGap = config_SGen.DEFAULT_GAP_GUIDE.ToDouble();
			double limGap = config_SGen.DEFAULT_GAP_LIM.ToDouble();
			// pos is shared by the shoe pass's size-map and length-map lookups. It is always set
			// again just before it is read.
			int pos = 0;
			// Each entry is a three-character key, a colon and a three-character value, so a key
			// found at pos has its value at pos + 4. For example, key 011 reads 009. A key can
			// only match as a key, because values are followed by a comma, never a colon.
			string sizeMap = "009:008,011:009,013:011,015:013,017:015,019:015,021:017,023:017,025:019,027:019,029:021,033:023,035:023,037:025,039:025,041:027,043:027,044:029,045:029,046:033,047:033,048:033,049:033,050:035,051:035,052:037,053:037,054:039,055:039,056:041,057:041,058:043,059:043,060:044,061:044,062:045,063:045";
			// Single-letter codes map to lengths that are later divided by 25.4 for inch units, so
			// they are treated as millimetres. The trailing comma lets the comma scan also end on
			// the last entry.
			string lengthMap = "A:300,B:400,C:500,D:600,E:700,F:800,G:900,H:1000,J:1100,K:1200,L:1300,M:1400,N:1500,P:1600,R:1700,S:1800,T:1900,U:2000,V:2100,W:2200,X:2300,Y:2500,";
			List<REF_REST_TBL> newRests = new List<REF_REST_TBL>();
			// In this pass the record becomes PART-1 with code -1, and a guide PART-2 with code 8
			// is buffered. New records go into newRests because REF_REST_TBLs is being enumerated
			// by this foreach; they are appended only after the loop ends.
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 108))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 8,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH
				});
				// PART-2's tag was built above, before this rename, so it gets the original tag
				// plus its own suffix rather than ":PART-1:PART-2".
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = -1;
			}
			REF_REST_TBLs.AddRange(newRests);
			// The buffer is cleared after each append; without that, the next pass would add the
			// same records again.
			newRests.Clear();
			// SHOE
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 114))
			{
				// Shoe tags are split on '-'. parts[1] yields the pipe size for the size map,
				// parts[2] holds the length and an optional code letter, and an optional parts[3]
				// gives an explicit dummy size.
				bool valid = true;
				bool split = false;
				string restCode = "";
				string pipeSize = "";
				string dummySize = "";
				string lengthCode = "";
				double length = 0.0;
				bool numericLength = false;
				string[] parts = rest.REST_TAG.Split2("-");
				// Without a length part, the record is reset to 14 or 15 (chosen by
				// EL_PRITERO.IsZUp) and its dummy fields are cleared.
				if (parts.Count() < 3)
				{
					valid = false;
					rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					rest.REST_D_PSIZE = null;
					rest.REST_D_PSIZE2 = null;
					rest.REST_D_LEN = null;
					rest.REST_D_CLA = 0;
					rest.REST_D_BYUSER = 0;
					continue;
				}
				// With four parts, the explicit size from parts[3] is used and sizeMap is skipped.
				// PSize returning "-1" marks the size as unreadable.
				if (parts.Count() == 4)
				{
					dummySize = parts[3].PSize();
					if (dummySize == "-1")
					{
						valid = false;
						rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
						continue;
					}
				}
				else
				{
					// Walks parts[1] backwards until a non-numeric character is found, then keeps
					// the characters after it as the pipe size. If none is found, pipeSize stays
					// empty and the record falls back to 14 or 15.
					int charIndex = parts[1].Length - 1;
					while (charIndex > 0)
					{
						if (!parts[1].Mid(charIndex, 1).IsNumeric())
						{
							pipeSize = parts[1].Right(parts[1].Length - charIndex).PSize();
							break;
						}
						charIndex--;
					}
					if (pipeSize == "")
					{
						valid = false;
						rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
						continue;
					}
					// A size missing from sizeMap (InStr returns 0) also falls back to 14 or 15,
					// with no dummy data written.
					pos = sizeMap.InStr(pipeSize + ":");
					if (pos == 0)
					{
						valid = false;
						rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
						continue;
					}
					dummySize = sizeMap.Mid(pos + 4, 3);
				}
				// A non-numeric first character is a letter code. The scan starts at pos + 2 and
				// stops at the next comma, so for C it reads 500 from "C:500,".
				if (!parts[2].Left(1).IsNumeric())
				{
					lengthCode = parts[2].Left(1);
					pos = lengthMap.InStr(lengthCode + ":");
					int commaIndex = pos + 2;
					while (commaIndex <= lengthMap.Length)
					{
						if (lengthMap.Mid(commaIndex, 1) == ",")
						{
							length = lengthMap.Mid(pos + 2, commaIndex - pos - 2).ToDouble();
							break;
						}
						commaIndex++;
					}
				}
				else
				{
					// Otherwise, every later digit position extends the prefix read as the length,
					// and numericLength is set. For 12G, index 2 reads 12 and G is skipped. A
					// one-character parts[2] never enters the loop, so its length stays 0.
					for (int digitIndex = 2; digitIndex <= parts[2].Length; digitIndex++)
					{
						if (parts[2].Mid(digitIndex, 1).IsNumeric())
						{
							length = parts[2].Left(digitIndex).ToDouble();
							numericLength = true;
						}
					}
				}
				// A zero length only resets the code to 14 or 15; no split is made and no dummy
				// fields are written.
				if (length == 0.0)
				{
					valid = false;
					rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
				}
				else
				{
					// For inch units, C becomes 500 / 25.4, about 19.685.
					if (_dUM_UNIT_L.InStr("IN") > 0)
					{
						length /= 25.4;
					}
					if (valid)
					{
						split = false;
						// The code letter is the last character of parts[2] when a numeric length
						// is followed by a letter, as in 12G, or when parts[2] has two characters,
						// as in CG. Only G, S, A, W and U cause a split.
						if (numericLength && !parts[2].Right(1).IsNumeric())
						{
							restCode = parts[2].Right(1);
						}
						else if (parts[2].Length == 2)
						{
							restCode = parts[2].Right(1);
						}
						switch (restCode)
						{
						case "G":
						case "S":
						case "A":
						case "W":
						case "U":
							split = true;
							break;
						}
					}
					if (split)
					{
						newRests.Add(new REF_REST_TBL
						{
							REST_TAG = rest.REST_TAG + ":PART-2",
							REST_NODE = rest.REST_NODE,
							REST_VHH = rest.REST_VHH
						});
						REF_REST_TBL part2 = newRests.Last();
						// U, G and A give guide codes -8, 8 and -3 with guide friction and gap, S
						// gives limit code 9 with limit values, and W gives code 1 with no
						// friction or gap set.
						switch (restCode)
						{
						case "U":
							part2.REST_TYPE = -8;
							part2.REST_MU = guideMu;
							part2.REST_GAP = guideGap;
							break;
						case "G":
							part2.REST_TYPE = 8;
							part2.REST_MU = guideMu;
							part2.REST_GAP = guideGap;
							break;
						case "S":
							part2.REST_TYPE = 9;
							part2.REST_MU = limMu;
							part2.REST_GAP = limGap;
							break;
						case "A":
							part2.REST_TYPE = -3;
							part2.REST_MU = guideMu;
							part2.REST_GAP = guideGap;
							break;
						case "W":
							part2.REST_TYPE = 1;
							break;
						}
						rest.REST_TAG = rest.REST_TAG + ":PART-1";
					}
					// Every shoe with a nonzero length, split or not, ends as 14 or 15. Both size
					// fields get the same dummy size, and the length string is the number, a space
					// and the unit.
					rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					rest.REST_D_PSIZE = dummySize;
					rest.REST_D_PSIZE2 = dummySize;
					rest.REST_D_LEN = length.ToString() + " " + _dUM_UNIT_L;
					rest.REST_D_CLA = 0;
				}
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 608
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == -908))
			{
				// If parts are missing, the guide letter defaults to G and the hanger letter to
				// empty. S gives 9, A gives -3, and any other letter gives 8.
				string[] tagParts = rest.REST_TAG.Split2("-");
				string guideCode = "G";
				string hangerCode = "";
				if (tagParts.Length > 2)
				{
					guideCode = tagParts[2];
				}
				if (tagParts.Length > 1)
				{
					hangerCode = tagParts[1].Left(1);
				}
				if (guideCode == "S")
				{
					rest.REST_TYPE = 9;
				}
				else if (guideCode == "A")
				{
					rest.REST_TYPE = -3;
				}
				else
				{
					rest.REST_TYPE = 8;
				}
				// The record splits only for hanger G or H with guide G or S. PART-2 is built
				// before the next two lines run, so it keeps the record's original REST_MU while
				// PART-1 switches to guide friction.
				if ((hangerCode == "G" || hangerCode == "H") && (guideCode == "G" || guideCode == "S"))
				{
					newRests.Add(new REF_REST_TBL
					{
						REST_TAG = rest.REST_TAG + ":PART-2",
						REST_NODE = rest.REST_NODE,
						REST_TYPE = ((guideCode == "G") ? (-108) : (-109)),
						REST_MU = rest.REST_MU,
						REST_VHH = rest.REST_VHH
					});
					rest.REST_TAG = rest.REST_TAG + ":PART-1";
					rest.REST_MU = guideMu;
				}
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// Gapped Vertical
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == -814))
			{
				// PART-1 becomes guide code 8, and PART-2 gets -114 in both REST_TYPE and
				// REST_TYPE_BACKUP with the default friction. The -914 pass below does the same.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = -114,
					REST_TYPE_BACKUP = -114,
					REST_MU = defaultMu,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = 8;
				rest.REST_MU = guideMu;
				rest.REST_GAP = guideGap;
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// Fig 103 dual rod hanger
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 93))
			{
				// PART-2 is a limit (9), and PART-1 becomes code 3 with the default friction.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 9,
					REST_TYPE_BACKUP = 9,
					REST_MU = limMu,
					REST_GAP = limGap,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = 3;
				rest.REST_MU = defaultMu;
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 214 CTR
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 214))
			{
				// Each pass from 214 through 1114 turns PART-1 into 14 or 15; only PART-2's code,
				// friction and gap differ.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 1,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 314 Dual CTR
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 314))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 9,
					REST_MU = limMu,
					REST_GAP = limGap,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 414 Dual Pipe Clamp
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 414))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 8,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 514 Z SPRING
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 514))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH
				});
				// EWNS is tested first because such a tag also contains EW and NS and would
				// otherwise match a one-direction branch. Under -X, EW gives 4 and NS gives 2;
				// under -Z it is the reverse.
				if (rest.REST_TAG.Contains("EWNS"))
				{
					newRests.Last().REST_TYPE = -2;
				}
				else if ((config_SGen.NORTH_DIR == "-X" && rest.REST_TAG.Contains("EW")) || (config_SGen.NORTH_DIR == "-Z" && rest.REST_TAG.Contains("NS")))
				{
					newRests.Last().REST_TYPE = 4;
				}
				else if ((config_SGen.NORTH_DIR == "-X" && rest.REST_TAG.Contains("NS")) || (config_SGen.NORTH_DIR == "-Z" && rest.REST_TAG.Contains("EW")))
				{
					newRests.Last().REST_TYPE = 2;
				}
				else
				{
					// Above this the support will be normal
					newRests.Last().REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
				}
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 814 Gapped VERT
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 814))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = 8
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 914 Dual Pipe Cushion
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 914))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = limMu,
					REST_GAP = limGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = 9
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 714 (X-Rod)
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 714))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = -3
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 1014 Disk-X
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1014))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = -9
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// 1114 Disk-Y
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1114))
			{
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = -8
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
			}
			REF_REST_TBLs.AddRange(newRests);
			// The join on REST_MAPRULE_ID = RULE_ID visits only records that have a matching
			// mapping rule, once for each match. No PART-2 is made here, and REST_D_LEN gets the
			// bare number with no unit.
			foreach (var match in Enumerable.Join(Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1414), PRJ_REST_MAPP_TBLs, (REF_REST_TBL r1) => r1.REST_MAPRULE_ID, (REST_MAPP_TBL r2) => r2.RULE_ID, (REF_REST_TBL r1, REST_MAPP_TBL r2) => new { Rest = r1, r2.RULE_RUN_VS_DUMMY, r1.REST_TAG }))
			{
				string dummy_PSize = "";
				double dummy_Len = 0.0;
				REF_REST_TBL.ReturnDummyPSizeandLength_SGC(match.REST_TAG, match.RULE_RUN_VS_DUMMY, ref dummy_PSize, ref dummy_Len);
				// A zero length from the helper clears the dummy fields and REST_D_BYUSER; a
				// nonzero length fills them and sets REST_D_BYUSER to 1.
				if (dummy_Len == 0.0)
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_PSIZE = null;
					match.Rest.REST_D_PSIZE2 = null;
					match.Rest.REST_D_LEN = null;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_BYUSER = 0;
				}
				else
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_BYUSER = 1;
					match.Rest.REST_D_PSIZE = dummy_PSize;
					match.Rest.REST_D_PSIZE2 = dummy_PSize;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_LEN = dummy_Len.ToString();
				}
			}
			// 1514 Rigid Restraint with Dummy
			newRests.Clear();
			// A type-1 PART-2 is added only when a dummy length is found. REST_TAG, REST_NODE and
			// REST_VHH are captured when the join yields, so PART-2's tag comes from the original
			// tag, not from the renamed one.
			foreach (var match in Enumerable.Join(Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1514), PRJ_REST_MAPP_TBLs, (REF_REST_TBL r1) => r1.REST_MAPRULE_ID, (REST_MAPP_TBL r2) => r2.RULE_ID, (REF_REST_TBL r1, REST_MAPP_TBL r2) => new { Rest = r1, r1.REST_NODE, r1.REST_VHH, r2.RULE_RUN_VS_DUMMY, r1.REST_TAG }))
			{
				string dummy_PSize2 = "";
				double dummy_Len2 = 0.0;
				REF_REST_TBL.ReturnDummyPSizeandLength_SGC(match.REST_TAG, match.RULE_RUN_VS_DUMMY, ref dummy_PSize2, ref dummy_Len2);
				if (dummy_Len2 == 0.0)
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_PSIZE = null;
					match.Rest.REST_D_PSIZE2 = null;
					match.Rest.REST_D_LEN = null;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_BYUSER = 0;
				}
				else
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_BYUSER = 1;
					match.Rest.REST_D_PSIZE = dummy_PSize2;
					match.Rest.REST_D_PSIZE2 = dummy_PSize2;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_LEN = dummy_Len2.ToString();
					match.Rest.REST_TAG = match.REST_TAG + ":PART-1";
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					newRests.Add(new REF_REST_TBL
					{
						REST_TAG = match.REST_TAG + ":PART-2",
						REST_NODE = match.REST_NODE,
						REST_TYPE = 1,
						REST_VHH = match.REST_VHH
					});
				}
			}
			REF_REST_TBLs.AddRange(newRests);
			// 1614 Shoulder Rest
			newRests.Clear();
			foreach (var match in Enumerable.Join(Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1614), PRJ_REST_MAPP_TBLs, (REF_REST_TBL r1) => r1.REST_MAPRULE_ID, (REST_MAPP_TBL r2) => r2.RULE_ID, (REF_REST_TBL r1, REST_MAPP_TBL r2) => new { Rest = r1, r1.REST_NODE, r1.REST_VHH, r2.RULE_RUN_VS_DUMMY, r1.REST_TAG }))
			{
				string dummy_PSize3 = "";
				double dummy_Len3 = 0.0;
				REF_REST_TBL.ReturnDummyPSizeandLength_SGC(match.REST_TAG, match.RULE_RUN_VS_DUMMY, ref dummy_PSize3, ref dummy_Len3);

				// Direction is every part from index 3 on, joined with leading and trailing
				// hyphens, so parts E and W give "-E-W-". With fewer than four parts, direction
				// stays empty.
				string[] tagParts = match.REST_TAG.Split(new char[1] { '-' });
				string direction = "";
				for (int partIndex = 3; partIndex < tagParts.Length; partIndex++)
				{
					direction = direction + "-" + tagParts[partIndex];
				}
				if (direction != "")
				{
					direction += "-";
				}

				// The record keeps code 14 or 15 with cleared dummy fields unless it has a dummy
				// length and a direction containing E or N.
				if (dummy_Len3 == 0.0 || direction == "" || (!direction.Contains("E") && !direction.Contains("N")))
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_PSIZE = null;
					match.Rest.REST_D_PSIZE2 = null;
					match.Rest.REST_D_LEN = null;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_BYUSER = 0;
				}
				else
				{
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					match.Rest.REST_D_BYUSER = 1;
					match.Rest.REST_D_PSIZE = dummy_PSize3;
					match.Rest.REST_D_PSIZE2 = dummy_PSize3;
					match.Rest.REST_D_CLA = 0;
					match.Rest.REST_D_LEN = dummy_Len3.ToString();
					match.Rest.REST_TAG = match.REST_TAG + ":PART-1";
					match.Rest.REST_TYPE = (EL_PRITERO.IsZUp ? 15 : 14);
					newRests.Add(new REF_REST_TBL
					{
						REST_TAG = match.REST_TAG + ":PART-2",
						REST_NODE = match.REST_NODE,
						REST_MU = guideMu,
						REST_GAP = guideGap,
						REST_VHH = match.REST_VHH
					});
					// Letters are searched only in the direction parts, not in the whole tag.
					if (direction.Contains("E") && direction.Contains("W"))
					{
						// E together with W gives -2. Otherwise, as in the 514 pass, NORTH_DIR
						// maps E and N to 4 or 2.
						newRests.Last().REST_TYPE = -2;
					}
					else if ((config_SGen.NORTH_DIR == "-X" && direction.Contains("E")) || (config_SGen.NORTH_DIR == "-Z" && direction.Contains("N")))
					{
						newRests.Last().REST_TYPE = 4;
					}
					else if ((config_SGen.NORTH_DIR == "-X" && direction.Contains("N")) || (config_SGen.NORTH_DIR == "-Z" && direction.Contains("E")))
					{
						newRests.Last().REST_TYPE = 2;
					}
					else
					{
						// Above this the support will be normal
						newRests.Last().REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
					}
				}
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// -914 Dual Pipe Support
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == -914))
			{
				// Same split as the -814 pass.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = -114,
					REST_TYPE_BACKUP = -114,
					REST_MU = defaultMu,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = 8;
				rest.REST_MU = guideMu;
				rest.REST_GAP = guideGap;
			}
			// newRests is not cleared here. The 1314 pass adds nothing, and the Clear before the
			// 1308 pass empties the buffer.
			REF_REST_TBLs.AddRange(newRests);
			// 1314
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1314))
			{
				// This pass makes no new record; the tag retypes it in place. Both markers
				// together give -2, and a tag with neither marker returns to 14 or 15 with the
				// default friction and zero gap.
				if (rest.REST_TAG.Contains("E-W") && rest.REST_TAG.Contains("N-S"))
				{
					rest.REST_TYPE = -2;
					rest.REST_MU = guideMu;
					rest.REST_GAP = guideGap;
				}
				else if ((config_SGen.NORTH_DIR == "-X" && rest.REST_TAG.Contains("E-W")) || (config_SGen.NORTH_DIR == "-Z" && rest.REST_TAG.Contains("N-S")))
				{
					rest.REST_TYPE = 4;
					rest.REST_MU = guideMu;
					rest.REST_GAP = guideGap;
				}
				else if ((config_SGen.NORTH_DIR == "-X" && rest.REST_TAG.Contains("N-S")) || (config_SGen.NORTH_DIR == "-Z" && rest.REST_TAG.Contains("E-W")))
				{
					rest.REST_TYPE = 2;
					rest.REST_MU = guideMu;
					rest.REST_GAP = guideGap;
				}
				else
				{
					// Above this the support will be normal
					rest.REST_TYPE = ((!EL_PRITERO.IsZUp) ? 14 : 15);
					rest.REST_MU = defaultMu;
					rest.REST_GAP = 0.0;
				}
			}
			newRests.Clear();
			// Fig 108 Shoe with X REST
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1308))
			{
				// PART-2 gets code -1 with splMu and zero gap, and PART-1 becomes guide code 8.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = splMu,
					REST_GAP = 0.0,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = -1
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = 8;
				rest.REST_MU = guideMu;
				rest.REST_GAP = guideGap;
			}
			REF_REST_TBLs.AddRange(newRests);
			newRests.Clear();
			// fig117
			int supportType;
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == 1309))
			{
				// This pass reads NorthDir, not config_SGen.NORTH_DIR. A tag containing -A gives 4
				// under -Z and stays 2 under -X.
				supportType = 2;
				if ((NorthDir == "-Z" && (rest.REST_TAG.Contains("-A") || rest.REST_TAG.Contains("-C"))) || (NorthDir == "-X" && (rest.REST_TAG.Contains("-B") || rest.REST_TAG.Contains("-D"))))
				{
					supportType = 4;
				}
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-2",
					REST_NODE = rest.REST_NODE,
					REST_MU = guideMu,
					REST_GAP = guideGap,
					REST_VHH = rest.REST_VHH,
					REST_TYPE = supportType
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-1";
				rest.REST_TYPE = 3;
				rest.REST_MU = defaultMu;
				rest.REST_GAP = 0.0;
			}
			REF_REST_TBLs.AddRange(newRests);
			// A new list is used here instead of Clear; either way, the last pass starts with an
			// empty buffer.
			newRests = new List<REF_REST_TBL>();
			// Miscellaneous -909 BACKUP TYPE
			foreach (REF_REST_TBL rest in Enumerable.Where(REF_REST_TBLs, (REF_REST_TBL r) => r.REST_TYPE == -909))
			{
				// The naming is reversed here: the new record is PART-1 with limit code 9, and the
				// existing record becomes PART-2 with -109.
				newRests.Add(new REF_REST_TBL
				{
					REST_TAG = rest.REST_TAG + ":PART-1",
					REST_NODE = rest.REST_NODE,
					REST_TYPE = 9,
					REST_MU = limMu,
					REST_GAP = limGap,
					REST_VHH = rest.REST_VHH
				});
				rest.REST_TAG = rest.REST_TAG + ":PART-2";
				rest.REST_TYPE = -109;
			}

			// The new PART-1 records end up after their PART-2 records in the list.
			REF_REST_TBLs.AddRange(newRests);
		}
	}
}

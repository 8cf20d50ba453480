/*
 * Builds restraint records for PCF supports and ties each one to a node and a host element of the
 * piping model. First, each distinct support coordinate line becomes a node. The node is an
 * existing coordinate within 1 mm, or a new one numbered from mAXNODE, and it is written back onto
 * the source rows. The tag lines of each located support are then combined into one REF_REST_TBL
 * record with a chosen tag and direction. Later passes set REST_MCOMP_TYPE (0 unclassified, 1
 * in-line, 11 on-pipe, 13 on-bend, 2 bend node, 3 SIFS node) and move records onto nearby element,
 * bend or SIFS nodes, deleting coordinates that merges leave behind. Each pass filters on types
 * set by the passes before it, so their order matters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
	public partial class SGen
	{
		/// <summary>
		/// mAXNODE is passed by ref so the caller sees the highest node number handed out here.
		/// flag_COORD and uNITS_BORE are only passed through to GetCoordinatesFromString_PCF.
		/// </summary>
		private void TableFill_PCF_ELEMENTS_REST(ref int mAXNODE, int flag_COORD, string uNITS_BORE, string uNITS_CO_ORDS)
		{
			int num = 0;
			// Two points count as the same position within 3 mm (0.118 in), the tolerance
			// SGenM's support-to-element matching uses; no project table holds another.
			double nodePosTol = uNITS_CO_ORDS == "INCH" ? 3.0 / 25.4 : 3.0;

			double x = 0;
			double y = 0;
			double z = 0;
			double e = 0;

			// One entry per distinct CO-ORDS text among SUPPORT rows, ordered by first file and
			// then first line, so new node numbers follow source order.
			var vv = SOURCE_TBLs
				.Where(r => r.SOUR_CATE == "SUPPORT" && r.SOUR_CONTENTS.StartsWith("CO-ORDS"))
				.GroupBy(r => r.SOUR_CONTENTS)
				.OrderBy(gr => gr.Min(r => r.SOUR_FID))
				.ThenBy(gr => gr.Min(r => r.SOUR_LN))
				.Select(gr => new { SOUR_CONTENTS = gr.Key, SOUR_LN = gr.Min(r => r.SOUR_LN) });

			num = 0;

			foreach (var grp in vv)
			{
				// Only a return value of 1 is treated as a parsed point; any other result skips
				// the coordinate and leaves its rows without a node.
				if (GetCoordinatesFromString_PCF(grp.SOUR_CONTENTS, ref x, ref y, ref z, flag_COORD, ref e, uNITS_BORE) == 1)
				{
					// Reuse uses a tighter 1 mm (about 0.039 in) radius than the 3 mm tolerance
					// used later; the first match in table order wins.
					CII_COOR_TBL r = CII_COOR_TBLs
						.Where(r1 => MyFunctions.Dis(x, y, z, r1.COOR_X, r1.COOR_Y, r1.COOR_Z) < (uNITS_CO_ORDS == "INCH" ? 1 / 25.4 : 1)).FirstOrDefault();

					int nod = 0;

					if (r != null)
					{
						nod = r.COOR_NODE;
					}
					else
					{
						// New nodes step by 10 from the current maximum; with mAXNODE = 100, two
						// new supports get nodes 110 and 120, and mAXNODE ends at 120.
						mAXNODE = mAXNODE + 10;

						nod = mAXNODE;
						num++;

						CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = nod, COOR_X = x, COOR_Y = y, COOR_Z = z, COOR_REF_PSIZEN = e });
					}


					// Every SUPPORT row with this exact CO-ORDS text gets the node, so identical
					// coordinate lines in different components share one node.
					var v1 = SOURCE_TBLs.Where(r1 => (r1.SOUR_CATE == "SUPPORT") && (r1.SOUR_CONTENTS == grp.SOUR_CONTENTS));

					foreach (var r1 in v1)
					{
						r1.SOUR_NODE = nod;
					}
				}
			}


			// Finds components with more than one ITEM-CODE support row. For each ITEM-CODE row of
			// those components ending in " PSUPPORT" (any category), it keeps that row's file and
			// line.
			var qq = SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPPORT" & r.SOUR_CONTENTS.StartsWith("ITEM-CODE "))
				.GroupBy(r => r.SOUR_COMP_NO).Where(gr => gr.Count() > 1).Select(gr => gr.Key)
				.Join(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ") && r.SOUR_CONTENTS.EndsWith(" PSUPPORT")),
					r1 => r1,
					r2 => r2.SOUR_COMP_NO,
					(r1, r2) => new { r2.SOUR_FID, r2.SOUR_LN }).ToList();


			// Each hit truncates its file from that line onward. The query was materialised with
			// ToList first, because removing from the list while it is being enumerated would
			// throw.
			foreach (var r in qq)
			{
				SOURCE_TBLs.RemoveAll(r1 => r1.SOUR_FID == r.SOUR_FID && r1.SOUR_LN >= r.SOUR_LN);
			}


			// Left-joins each SUPPORT row that has a node with the ITEM-CODE, MATERIAL-IDENTIFIER,
			// SUPPORT-TYPE, SUPPORT-DIRECTION, TEXT and NAME rows of the same component.
			// DefaultIfEmpty keeps supports that lack a line, and several matching lines multiply
			// the output rows, each becoming its own record. REST_TAG prefers ITEM-CODE over
			// MATERIAL-IDENTIFIER.
			var qq1 = SOURCE_TBLs.Where(r => r.SOUR_CATE == "SUPPORT" && r.SOUR_NODE.HasValue)
				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")), r1 => r1.SOUR_COMP_NO, r2A => r2A.SOUR_COMP_NO,
										(r1, r2AD) => new { r1, r2AD })
										.SelectMany(a => a.r2AD.DefaultIfEmpty(), (a, r2A) => new { a, r2A })

				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")), a => a.a.r1.SOUR_COMP_NO, r2B => r2B.SOUR_COMP_NO,
										(a, r2BD) => new { a, r2BD })
										.SelectMany(a => a.r2BD.DefaultIfEmpty(), (a, r2B) => new { a, r2B })

				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SUPPORT-TYPE ")), a => a.a.a.a.r1.SOUR_COMP_NO, r3 => r3.SOUR_COMP_NO,
										(a, r3D) => new { a, r3D })
										.SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) => new { a, r3 })

				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SUPPORT-DIRECTION ")), a => a.a.a.a.a.a.r1.SOUR_COMP_NO, r4 => r4.SOUR_COMP_NO,
										(a, r4D) => new { a, r4D })
										.SelectMany(a => a.r4D.DefaultIfEmpty(), (a, r4) => new { a, r4 })

				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("TEXT ")), a => a.a.a.a.a.a.a.a.r1.SOUR_COMP_NO, r5 => r5.SOUR_COMP_NO,
										(a, r5D) => new { a, r5D })
										.SelectMany(a => a.r5D.DefaultIfEmpty(), (a, r5) => new { a, r5 })

				.GroupJoin(SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("NAME ")), a => a.a.a.a.a.a.a.a.a.a.r1.SOUR_COMP_NO, r6 => r6.SOUR_COMP_NO,
										(a, r6D) => new { a, r6D })
										.SelectMany(a => a.r6D.DefaultIfEmpty(), (a, r6) => new { a, r6 })

										.Select(a => new { SOUR_NODE = a.a.a.a.a.a.a.a.a.a.a.a.r1.SOUR_NODE, SOUR_COMP_NO = a.a.a.a.a.a.a.a.a.a.a.a.r1.SOUR_COMP_NO,
														   SOUR_FID = a.a.a.a.a.a.a.a.a.a.a.a.r1.SOUR_FID,
														   REST_TAG = (a.a.a.a.a.a.a.a.a.a.a.r2A != null ? a.a.a.a.a.a.a.a.a.a.a.r2A.SOUR_CONTENTS :
														   (a.a.a.a.a.a.a.a.a.r2B != null ? a.a.a.a.a.a.a.a.a.r2B.SOUR_CONTENTS : null)),
														   REST_TAG2 = a.a.a.a.a.a.a.r3?.SOUR_CONTENTS,
														   REST_TAG3 = a.a.a.r5?.SOUR_CONTENTS,
														   REST_DIR = a.a.a.a.a.r4?.SOUR_CONTENTS,
														   REST_NAME = a.r6?.SOUR_CONTENTS
										});


			// Generic type names that are too vague to use as a tag, so TEXT is used instead.
			var x1s = new System.Collections.Generic.List<string> { "PIPE SUPPORT", "DUMMY LEG", "LONGITUDINAL GUIDE HORIZONTAL" };

			num = 0;

			foreach (var grp in qq1)
			{
				{
					num++;

					string rEST_TAG = "";

					// The record is appended first and then filled through the last index, so
					// every later assignment in this loop targets it.
					REF_REST_TBLs.Add(new REF_REST_TBL());
					REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = grp.SOUR_NODE.Value;
					REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = grp.SOUR_COMP_NO;
					REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = grp.SOUR_FID;

					if (grp.REST_TAG != null)
					{
						// Both prefixes are stripped because REST_TAG may come from either line
						// kind.
						string REST_TAG = grp.REST_TAG.Replace("ITEM-CODE ", "").Replace("MATERIAL-IDENTIFIER ", "").Trim().ToUpper();

						// For these licensed companies a NAME line overrides the item code.
						// Without a NAME, one of them also loses the standard prefix and every
						// underscore, for example PIPING_STANDARD_SUPPORT_A_12 becomes A12.
						if (MyLicense.Company == Companies.L7B || MyLicense.Company == Companies.Partner3 || MyLicense.Company == Companies.Partner7)
						{
							if (grp.REST_NAME != null)
							{
								REST_TAG = grp.REST_NAME.Replace("NAME", "").Trim().ToUpper();

							}
							else if (MyLicense.Company == Companies.L7B && REST_TAG.StartsWith("PIPING_STANDARD_SUPPORT_"))
							{
								REST_TAG = REST_TAG.Replace("PIPING_STANDARD_SUPPORT_", "").Replace("_", "");
							}
						}
						else
						{
							// A purely numeric code is replaced only when a SUPPORT-TYPE or TEXT
							// line exists. Otherwise the number is kept as the tag.
							if (REST_TAG.IsNumeric() && (grp.REST_TAG2 != null || grp.REST_TAG3 != null))
							{
								if (grp.REST_TAG2 != null)
									REST_TAG = grp.REST_TAG2.Replace("SUPPORT-TYPE ", "").Trim().ToUpper();

								// For example ITEM-CODE 12345 with SUPPORT-TYPE DUMMY LEG and TEXT
								// DL-01 gives DUMMY LEG, which is in x1s, so the final tag is
								// DL-01. The TEXT value is not upper-cased.
								if ((REST_TAG.IsNumeric() || x1s.Contains(REST_TAG)) && grp.REST_TAG3 != null)
								{
									REST_TAG = grp.REST_TAG3.Replace("TEXT", "").Trim();
								}
							}
						}

						REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = REST_TAG;
					}
					else
					{
						// Without item code or material, only a SUPPORT-TYPE of Pipe Support in
						// any letter case gives a tag. Any other type leaves REST_TAG unassigned.
						if (grp.REST_TAG2 != null)
						{
							rEST_TAG = grp.REST_TAG2.Replace("SUPPORT-TYPE ", "").Trim();
							if (rEST_TAG.Equals("Pipe Support", System.StringComparison.OrdinalIgnoreCase))
							{
								REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = "REST ON STEEL";
							}
						}
					}

					// The direction text, without its keyword, is turned into a vector relative to
					// NorthDir and stored on the record.
					if (grp.REST_DIR != null)
					{
						REF_REST_TBLs[REF_REST_TBLs.Count - 1].SetDummyDirection(
							GetVectorDummmy(NorthDir, grp.REST_DIR.Replace("SUPPORT-DIRECTION", "").Trim()));
					}
				}
			}

			// Pairs each distinct support node with every PIPE element that starts or ends at it.
			var q8 = REF_REST_TBLs.Select(r => new { r.REST_NODE }).Distinct().SelectMany(r1 => CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE"), (r1, r2) => new { r1, r2 }).Where(a => a.r1.REST_NODE == a.r2.EL_FROM || a.r1.REST_NODE == a.r2.EL_TO)
									.Select(a => new { a.r1.REST_NODE, a.r2.EL_REF_COMP_NO, a.r2.EL_FROM, a.r2.EL_TO });

			num = 0;

			foreach (var row in q8)
			{
				num++;

				var seg = REF_REST_TBLs.Where(r => r.REST_NODE == row.REST_NODE);

				// Every record at that node becomes in-line on the element. If the node ends two
				// pipes, the pair enumerated last sets REST_MCOMP_NO.
				foreach (var r in seg)
				{
					r.REST_MCOMP_NO = row.EL_REF_COMP_NO.Value;
					r.REST_MCOMP_TYPE = 1; // in-line
				}
			}

			// A support still unclassified becomes on-pipe only when exactly one PIPE element has
			// both end nodes within nodePosTol of it.
			var q9 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0).Select(r1 => new { r1.REST_NODE, r1.REST_REF_FID }).Distinct()
				.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE,
				(r1, r2) => new { r1.REST_REF_FID, r1.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z });


			num = 0;

			foreach (var grp in q9)
			{
				num++;

				var q91 = CII_EL_TBLs.Where(r1 => r1.EL_REF_CLASS == "PIPE").Join(CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
				.Join(CII_COOR_TBLs, a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
								.Where(a => MyFunctions.Dis(grp.COOR_X, grp.COOR_Y, grp.COOR_Z, a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z) < nodePosTol
								            && MyFunctions.Dis(grp.COOR_X, grp.COOR_Y, grp.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z) < nodePosTol)
								.Select(a => new
								{
									a.a.r1.EL_REF_COMP_NO,
								});

				// Zero or several candidate elements leave the records at type 0 for the next
				// pass.
				if (q91.Count() == 1)
				{
					var seg = REF_REST_TBLs.Where(r => r.REST_NODE == grp.REST_NODE && r.REST_REF_FID == grp.REST_REF_FID && r.REST_MCOMP_TYPE == 0);
					foreach (var r in seg)
					{
						r.REST_MCOMP_NO = q91.First().EL_REF_COMP_NO.Value;
						r.REST_MCOMP_TYPE = 11; //  // on-pipe
					}
				}
			}


			// Repeats the same search for records still at type 0 and marks a unique match as type
			// 13.
			var q92 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0).Select(r1 => new { r1.REST_NODE, r1.REST_REF_FID }).Distinct()
				.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE,
				(r1, r2) => new { r1.REST_REF_FID, r1.REST_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z });

			num = 0;

			foreach (var grp in q92)
			{
				num++;

				var q91 = CII_EL_TBLs.Where(r1 => r1.EL_REF_CLASS == "PIPE").Join(CII_COOR_TBLs, r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
				.Join(CII_COOR_TBLs, a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
								.Where(a => MyFunctions.Dis(grp.COOR_X, grp.COOR_Y, grp.COOR_Z, a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z) < nodePosTol
								            && MyFunctions.Dis(grp.COOR_X, grp.COOR_Y, grp.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z) < nodePosTol)
								.Select(a => new
								{
									a.a.r1.EL_REF_COMP_NO,
								});

				if (q91.Count() == 1)
				{
					var seg = REF_REST_TBLs.Where(r => r.REST_NODE == grp.REST_NODE && r.REST_REF_FID == grp.REST_REF_FID && r.REST_MCOMP_TYPE == 0);
					foreach (var r in seg)
					{
						r.REST_MCOMP_NO = q91.First().EL_REF_COMP_NO.Value;
						r.REST_MCOMP_TYPE = 13; //  // on-bend
					}
				}
			}


			string cO_ORDS = uNITS_CO_ORDS;

			// Pairs on-pipe supports that lie on the same element. NODE1 < NODE2 drops self-pairs
			// and mirrored duplicates, and only pairs within 3 mm are kept.
			var q12 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11).Join(REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11),
				ra => ra.REST_MCOMP_NO, rb => rb.REST_MCOMP_NO, (ra, rb) => new { NODE1 = ra.REST_NODE, ra.REST_MCOMP_NO, CCOMP_NO1 = ra.REST_CCOMP_NO, NODE2 = rb.REST_NODE, CCOMP_NO2 = rb.REST_CCOMP_NO }).Where(r => r.NODE1 < r.NODE2)
				.Join(CII_COOR_TBLs, r1 => r1.NODE1, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
				.Join(CII_COOR_TBLs, a => a.r1.NODE2, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
				.Where(a => MyFunctions.Dis(a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z) < (cO_ORDS == "INCH" ? 3 / 25.4 : 3))
				.Select(a => new { a.a.r1.NODE1, a.a.r1.NODE2, X1 = a.a.r2.COOR_X, Y1 = a.a.r2.COOR_Y, Z1 = a.a.r2.COOR_Z, X2 = a.r3.COOR_X, Y2 = a.r3.COOR_Y, Z2 = a.r3.COOR_Z });


			num = 0;

			System.Collections.Generic.List<int> del_NODE = new System.Collections.Generic.List<int>();

			foreach (var r4 in q12)
			{
				num++;

				// Records on both nodes move to the lower number; for example supports at 110 and
				// 120, 2 mm apart, both end up on 110.
				var seg = REF_REST_TBLs.Where(r => r.REST_NODE == r4.NODE1 || r.REST_NODE == r4.NODE2).Select(r => r);

				foreach (var r in seg)
				{
					r.REST_NODE = r4.NODE1;
				}

				del_NODE.Add(r4.NODE2);
			}


			// The higher node's coordinate is deleted since no record refers to it any more.
			CII_COOR_TBLs.RemoveAll(r => del_NODE.Contains(r.COOR_NODE));


			// Lists every end node of each PIPE element and matches it with the on-pipe supports
			// on that element. It keeps an end within 3 mm of the support whose number is lower
			// than the support node.
			var q62 = CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE")
								.Select(r => new { NODE = r.EL_FROM, r.EL_REF_COMP_NO })
								.Union(CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "PIPE").Select(r => new { NODE = r.EL_TO, r.EL_REF_COMP_NO }))
								.Distinct()

									.Join(REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 11), r1 => r1.EL_REF_COMP_NO, r2 => r2.REST_MCOMP_NO,
									(r1, r2) => new { r1, r2 })

									.Join(CII_COOR_TBLs, a => a.r1.NODE, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
									.Join(CII_COOR_TBLs, a => a.a.r2.REST_NODE, r4 => r4.COOR_NODE, (a, r4) => new { a, r4 })
									.Where(a => MyFunctions.Dis(a.a.r3.COOR_X, a.a.r3.COOR_Y, a.a.r3.COOR_Z, a.r4.COOR_X, a.r4.COOR_Y, a.r4.COOR_Z) < (cO_ORDS == "INCH" ? 3 / 25.4 : 3)
											&& a.a.a.r1.NODE < a.a.a.r2.REST_NODE)

											.Select(a => new
											{
												NODE1 = a.a.a.r1.NODE,
												NODE2 = a.a.a.r2.REST_NODE
											});


			num = 0;

			del_NODE.Clear();

			foreach (var r5 in q62)
			{
				num++;

				// Such a support is snapped onto the element end, becomes in-line (type 1), and
				// its own coordinate is removed.
				var seg = REF_REST_TBLs.Where(r => r.REST_NODE == r5.NODE2);

				foreach (var r in seg)
				{
					r.REST_MCOMP_TYPE = 1;
					r.REST_NODE = r5.NODE1;
				}

				del_NODE.Add(r5.NODE2);
			}

			CII_COOR_TBLs.RemoveAll(r => del_NODE.Contains(r.COOR_NODE));


			// Supports still unclassified, with their coordinates.
			var q7 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 0).Select(r => new { r.REST_NODE }).Distinct()
				.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE,
				(r1, r2) => new { r1.REST_NODE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z });


			// Bend reference nodes tagged 2 and SIFS reference nodes tagged 3; Union also drops
			// duplicate node/type pairs.
			var q72 = CII_BEND_TBLs.Select(r => new { NODE_BT = r.BEND_REF_NODE, MCOMP_TYPE = 2})
				.Union(CII_SIFS_TBLs.Select(r => new { NODE_BT = r.SIFS_REF_NODE, MCOMP_TYPE = 3}))
				.Join(CII_COOR_TBLs, r1 => r1.NODE_BT, r2 => r2.COOR_NODE,
				(r1, r2) => new { NODE_BT = r1.NODE_BT, r1.MCOMP_TYPE, X2 = r2.COOR_X, Y2 = r2.COOR_Y, Z2 = r2.COOR_Z });


			// Every unclassified support is tested against every bend and SIFS node; a match
			// within 3 mm moves the support onto that node with its type. If several match, the
			// last one applied wins.
			var q71 = q7.SelectMany(r1 => q72, (r1, r2) => new { r1, r2 })
										.Where(a => a.r1.REST_NODE != a.r2.NODE_BT && MyFunctions.Dis(a.r1.X1, a.r1.Y1, a.r1.Z1, a.r2.X2, a.r2.Y2, a.r2.Z2) < (cO_ORDS == "INCH" ? 3 / 25.4 : 3))
										.Select(a => new { a.r1.REST_NODE, a.r2.NODE_BT, a.r2.MCOMP_TYPE});

			num = 0;

			foreach (var grp in q71)
			{
				num++;

				var seg = REF_REST_TBLs.Where(r => r.REST_NODE == grp.REST_NODE);

				foreach (var r in seg)
				{
					r.REST_NODE = grp.NODE_BT;
					r.REST_MCOMP_TYPE = grp.MCOMP_TYPE;  // off-bend
				}
			}


			// In-line supports (type 1) with their coordinates, to test against short elements
			// next to bends.
			var q11 = REF_REST_TBLs.Where(r => r.REST_MCOMP_TYPE == 1).Select(r => new { r.REST_NODE }).Distinct()
				.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE,
				(r1, r2) => new { r1.REST_NODE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z });


			// Elements touching a bend node whose length is below 1.05 times the bend radius. For
			// example, with radius 152.4 the limit is 160.02, so a 150 long element qualifies.
			var q41 = CII_BEND_TBLs.Join(CII_COOR_TBLs, r1 => r1.BEND_REF_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
								    .SelectMany(a => CII_EL_TBLs, (a, r3) => new { a, r3 })
								    .Where(a => (a.a.r1.BEND_REF_NODE == a.r3.EL_FROM || a.a.r1.BEND_REF_NODE == a.r3.EL_TO)
								                 && a.r3.EL_LEN < a.a.r1.BEND_R * 1.05)
								    .Select(a => new { NODE_B = a.a.r1.BEND_REF_NODE, MCOMP_TYPE = 2, B_R = a.a.r1.BEND_R, a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z, a.r3.EL_FROM, a.r3.EL_TO, a.r3.EL_LEN });

			// An in-line support sitting at either end of such an element is moved onto the bend
			// node as type 2.
			var q42 = q11.SelectMany(r1 => q41, (r1, r2) => new { r1, r2 })
										.Where(a => a.r1.REST_NODE != a.r2.NODE_B && (a.r1.REST_NODE == a.r2.EL_FROM || a.r1.REST_NODE == a.r2.EL_TO))
									.Select(a => new { a.r1.REST_NODE, a.r2.NODE_B, a.r2.MCOMP_TYPE });


			foreach (var r6 in q42)
			{
				num++;

				var seg = REF_REST_TBLs.Where(r => r.REST_NODE == r6.REST_NODE);

				foreach (var r in seg)
				{
					r.REST_NODE = r6.NODE_B;
					r.REST_MCOMP_TYPE = r6.MCOMP_TYPE; // off-bend
				}
			}


			// All element end nodes, used to find supports that no element reaches.
			var nODEs_Els = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).ToList();

			var nODEs_Bends = CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();

			// A support off every element is matched with bend nodes from the same file
			// (COOR_FID). The radius is that bend's COOR_REF_PSIZEN, multiplied by 25.4 when
			// lengths are in mm.
			var q15 = REF_REST_TBLs.Where(r => !nODEs_Els.Contains(r.REST_NODE))
											 .Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 })
											 .SelectMany(a => CII_COOR_TBLs.Where(r => nODEs_Bends.Contains(r.COOR_NODE)), (a, r3) => new { a, r3 })
											 .Where(a => a.a.r2.COOR_FID == a.r3.COOR_FID
															&& MyFunctions.Dis(a.a.r2.COOR_X, a.a.r2.COOR_Y, a.a.r2.COOR_Z, a.r3.COOR_X, a.r3.COOR_Y, a.r3.COOR_Z) 
															< a.r3.COOR_REF_PSIZEN * (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25.4 : 1))
																	  .Select(a => new { REST_TBL = a.a.r1, COOR_NODE = a.r3.COOR_NODE });


			// ToList fixes the matches before REST_NODE is changed, since the query filters on
			// REST_NODE. A support near several bends ends on the last one.
			foreach (var r8 in q15.ToList())
			{
				r8.REST_TBL.REST_NODE = r8.COOR_NODE;
				r8.REST_TBL.REST_MCOMP_TYPE = 2;
			}


			// Apostrophes are removed from every tag that has one.
			var q17 = REF_REST_TBLs.Where(r => r.REST_TAG != null && r.REST_TAG.Contains("'"));
			foreach (var r9 in q17)
			{
				r9.REST_TAG = r9.REST_TAG.Replace("'", "");
			}
		}
	}
}

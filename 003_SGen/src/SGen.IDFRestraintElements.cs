/*
 * Builds the restraint list REF_REST_TBLs from the parsed source rows, then ties each restraint to
 * the analysis model by setting the node it sits on and the element or component it attaches to.
 * Restraints come from two places: REST source rows joined to their material rows, and "REST ON
 * STEEL" rows found from the comment line that follows them. Some tag rules depend on the license
 * company. Later passes read the CII element, bend, SIF and coordinate tables to fill
 * REST_MCOMP_NO and REST_MCOMP_TYPE, moving restraints onto bend ends or coincident nodes. The
 * passes run in a fixed order, and two merge loops delete coordinate rows from CII_COOR_TBLs.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;

namespace S_Gen
{
	public partial class SGen
	{
		/// <summary>
		/// Appends to REF_REST_TBLs without clearing it, so any rows already in the list also go
		/// through every later pass. The passes depend on each other's results. Many select only
		/// rows still at REST_MCOMP_TYPE 0 or REST_MCOMP_NO 0, so reordering them changes which
		/// rule claims a restraint.
		/// </summary>
		private void TableFill_IDF_ELEMENTS_REST(string UNITS_CO_ORDS)
		{
			int num = 0;
			double Element_OD1 = 0.0;
			double Element_OD2 = 0.0;

			// This is an inner join on file id and material id. A REST row with no matching
			// material row yields no restraint here. The anonymous keys use the same property
			// names on both sides because C# needs matching key types.
			var r1s3D = from r1 in SOURCE_TBLs
						where r1.SOUR_CATE == "REST"
						join r2 in REF_MATL_TBLs on
						new { FID = r1.SOUR_FID, MATL_ID = r1.SOUR_MATL_ID } equals
						new { FID = r2.MATL_FID, MATL_ID = r2.MATL_ID }
						select new { r1.SOUR_CATE, r1.SOUR_NODE, r1.SOUR_COMP_NO, r1.SOUR_FID, r1.SOUR_LN, r1.SOUR_PSIZEN, r1.SOUR_DIR, r2.MATL_ITEM_CODE, r2.MATL_TAG, r2.MATL_DESC };

			num = 0;

			foreach (var doc in r1s3D)
			{
				num++;
				REF_REST_TBLs.Add(new REF_REST_TBL());
				// SOUR_NODE is nullable, and .Value throws if a REST row has no node.
				REF_REST_TBLs.Last().REST_NODE = doc.SOUR_NODE.Value;
				REF_REST_TBLs.Last().REST_CCOMP_NO = doc.SOUR_COMP_NO;

				// Tags come from the material description when the license or the item-code prefix
				// matches. Otherwise they come from MATL_TAG, falling back to the item code.
				if ((MyLicense.Company == Companies.ALBERTA_4) || (MyLicense.Company == Companies.ALBERTA_6) || (MyLicense.Company == Companies.ALBERTA_7)
					|| (new string[] { "NOAT", "SPAN", "SPGU", "SPRE", "SPST", "SPTD", "SPTR", "SDTE" }.Contains(doc.SOUR_CATE))
					|| doc.MATL_ITEM_CODE.StartsWith("GARNEMEX-SUPPORT-SPEC/"))
				{
					// Removes the "SUPPORT TYPE" text and trims, so a description of "SUPPORT TYPE
					// G2" gives the tag "G2".
					REF_REST_TBLs.Last().REST_TAG = doc.MATL_DESC.Replace("SUPPORT TYPE", "").Trim();

					if ((REF_REST_TBLs.Last().REST_TAG.ToUpper() == "SEE STANDARD SUPPORT DWG") && (MyLicense.Company == Companies.ALBERTA_6))
					{
						// The replacement tag is the first COMMENT row, in list order, at the same
						// node whose component number is one higher than the restraint's.
						var _line = SOURCE_TBLs.Where(_s => _s.SOUR_CATE == "COMMENT"
						&& _s.SOUR_NODE == doc.SOUR_NODE
						&& _s.SOUR_COMP_NO == doc.SOUR_COMP_NO + 1
						).FirstOrDefault();

						if (_line != null)
						{
							REF_REST_TBLs.Last().REST_TAG = _line.SOUR_CONTENTS;
						}
					}
					else if ((MyLicense.Company == Companies.ALBERTA_7) && ((REF_REST_TBLs.Last().REST_TAG == "") || (REF_REST_TBLs.Last().REST_TAG.ToUpper() == "GENERAL PURPOSE ATTA")))
					{
						// Same lookup as the ALBERTA_6 case, but sorted by line number, so the
						// earliest comment line wins when several match.
						SOURCE_TBL r4s = (from r in SOURCE_TBLs
										  where r.SOUR_CATE == "COMMENT"
										  && r.SOUR_NODE == doc.SOUR_NODE
										  && r.SOUR_COMP_NO == doc.SOUR_COMP_NO + 1
										  orderby r.SOUR_LN ascending
										  select r).FirstOrDefault();

						if (r4s != null)
						{
							REF_REST_TBLs.Last().REST_TAG = r4s.SOUR_CONTENTS;
						}
					}
				}
				else
				{
					// Example: an empty MATL_TAG with item code "X" gives the tag "X".
					REF_REST_TBLs.Last().REST_TAG = string.IsNullOrEmpty(doc.MATL_TAG) ? doc.MATL_ITEM_CODE : doc.MATL_TAG;
				}

				REF_REST_TBLs.Last().REST_REF_FID = doc.SOUR_FID;
				REF_REST_TBLs.Last().REST_R_PSIZE = doc.SOUR_PSIZEN.ToString().PSize();
				REF_REST_TBLs.Last().SetDummyDirection(GetVectorDummmy(this.NorthDir, doc.SOUR_DIR));
			}

			// A REST row counts as rest-on-steel when the very next line of the same file is a
			// COMMENT containing "REST". That is why the join shifts the comment's line number
			// back by one. Pipe size comes from the PIPE row at the same file and node; with no
			// such row the size is empty, so its size code is "-1".
			var rs3Ds = from b in
							(from a in (from r1 in SOURCE_TBLs
										where r1.SOUR_CATE == "REST"
										select r1).Join((from r1 in SOURCE_TBLs
														 where r1.SOUR_CATE == "COMMENT"
														 && r1.SOUR_CONTENTS.Contains("REST")
														 select r1), (SOURCE_TBL r1) => new
														 {
															 r1.SOUR_FID,
															 SOUR_LN = r1.SOUR_LN
														 }, (SOURCE_TBL r2) => new
														 {
															 r2.SOUR_FID,
															 SOUR_LN = r2.SOUR_LN - 1
														 }, (SOURCE_TBL r1, SOURCE_TBL r2) => new
														 {
															 r1,
															 r2
														 })
										join r3 in
										(from r in SOURCE_TBLs
										 where r.SOUR_CATE == "PIPE"
										 select r) on new
										{
											a.r1.SOUR_FID,
											a.r1.SOUR_NODE
										} equals new
										{
											r3.SOUR_FID,
											r3.SOUR_NODE
										} into rs3D
										select new
										{
											a,
											rs3D
										})
							from r3 in b.rs3D.DefaultIfEmpty<SOURCE_TBL>()
							select new
							{
								SOUR_NODE = b.a.r1.SOUR_NODE,
								SOUR_COMP_NO = b.a.r1.SOUR_COMP_NO,
								SOUR_FID = b.a.r1.SOUR_FID,
								SOUR_PSIZEN = r3 == null ? "" : r3.SOUR_PSIZEN.ToString()
							};

			foreach (var len in rs3Ds)
			{
				num++;
				REF_REST_TBLs.Add(new REF_REST_TBL());
				REF_REST_TBLs.Last().REST_NODE = len.SOUR_NODE.Value;
				REF_REST_TBLs.Last().REST_CCOMP_NO = len.SOUR_COMP_NO;
				// These rows get a fixed tag and no direction, unlike the material-based rows
				// above.
				REF_REST_TBLs.Last().REST_TAG = "REST ON STEEL";
				REF_REST_TBLs.Last().REST_REF_FID = len.SOUR_FID;
				REF_REST_TBLs.Last().REST_R_PSIZE = len.SOUR_PSIZEN.ToString().PSize();
			}

			// For ALBERTA_4, SUPP rows at a restraint's node are checked. If the source row right
			// after one is a COMMENT holding a known keyword, that comment becomes the tag of a
			// blank or "ATTA COMMENT" restraint at the node. The match is on node only, not file.
			if (MyLicense.Company == Companies.ALBERTA_4)
			{
				var _rs3Ds = from r1 in REF_REST_TBLs
							 join r2 in SOURCE_TBLs on (int?)r1.REST_NODE equals r2.SOUR_NODE
							 where ((r1.REST_TAG == "") || (r1.REST_TAG == "ATTA COMMENT")) && r2.SOUR_CATE == "SUPP"
							 select r2;

				foreach (var r1 in _rs3Ds)
				{
					// The SUPP row's list position gives access to the row directly after it. The
					// bound check stops the last row from reading past the end.
					var _index = SOURCE_TBLs.IndexOf(r1);

					if (
						((_index + 1) < SOURCE_TBLs.Count)
						&&
						((SOURCE_TBLs[_index + 1].SOUR_CATE == "COMMENT")
						&& (new string[] { "LOGICAL", "SUPPORT", "L-SUPP", "REST ON STEEL", "REST SUPPORT" }.Contains(SOURCE_TBLs[_index + 1].SOUR_CONTENTS))))
					{
						// Only the first open row at the node is retagged. Once its tag is no
						// longer blank, a second SUPP row at the same node fills the next open
						// row.
						var _line = REF_REST_TBLs.Where(_r => ((_r.REST_NODE == r1.SOUR_NODE)
						&& ((_r.REST_TAG == "") || (_r.REST_TAG == "ATTA COMMENT")))).FirstOrDefault();

						if (_line != null)
						{
							_line.REST_TAG = SOURCE_TBLs[_index + 1].SOUR_CONTENTS;
						}
					}
				}

				// This runs after retagging, so rows whose "ATTA COMMENT" tag was replaced are
				// kept.
				REF_REST_TBLs.RemoveAll(_r => _r.REST_TAG == "ATTA COMMENT");
			}
			else if (MyLicense.Company == Companies.ALBERTA_6)
			{
				// Marking blank tags "UNSET" matters for later: the outer-diameter pass below only
				// moves rows tagged "UNSET", so under other licenses blank-tagged rows are never
				// moved by it.
				foreach (var rest in from r1 in REF_REST_TBLs
									 where r1.REST_TAG == ""
									 select r1)
				{
					rest.REST_TAG = "UNSET";
				}
			}

			var r1_2s = (from r1 in REF_REST_TBLs
						 select new
						 {
							 NODE = r1.REST_NODE
						 }
						).Distinct();

			// Pairs each restraint node with every element that starts or ends at it. Type 1 marks
			// a restraint that sits on an element end.
			var rs3D__ = from r1 in r1_2s
						 from r2 in CII_EL_TBLs
						 where r1.NODE == r2.EL_FROM || r1.NODE == r2.EL_TO
						 select new
						 {
							 r1.NODE,
							 r2.EL_REF_COMP_NO
						 };

			num = 0;

			// When several elements touch one node, each pair overwrites the previous one, so the
			// last element in CII_EL_TBLs order sets REST_MCOMP_NO. A null EL_REF_COMP_NO throws.
			foreach (var r2_2 in rs3D__)
			{
				num++;
				foreach (var ynr in from r1 in REF_REST_TBLs
									where r1.REST_NODE == r2_2.NODE
									select r1)
				{
					ynr.REST_MCOMP_NO = r2_2.EL_REF_COMP_NO.Value;
					ynr.REST_MCOMP_TYPE = 1;
				}
			}

			var bt_1s = (from r1 in REF_REST_TBLs
						 where r1.REST_MCOMP_TYPE == 0
						 select new
						 {
							 NODE = r1.REST_NODE
						 }).Distinct();

			// Union removes only identical node-and-type pairs. A node found in both the bend and
			// SIF tables appears twice, with types 2 and 3.
			var bt_3s = (from r1 in CII_BEND_TBLs
						 select new
						 {
							 NODE_BT = r1.BEND_REF_NODE,
							 MCOMP_TYPE = 2
						 }).Union(from r1 in CII_SIFS_TBLs
								  select new
								  {
									  NODE_BT = r1.SIFS_REF_NODE,
									  MCOMP_TYPE = 3
								  });

			// Finds bend or SIF nodes that have a different number but exactly the same X, Y and Z
			// as an unmatched restraint node. The coordinates are compared with exact double
			// equality, with no tolerance.
			var rs3_1Bs = from a in
							  (from r1 in bt_1s
							   from r2 in bt_3s
							   select new
							   {
								   NODE_SRC = r1.NODE,
								   NODE_BT = r2.NODE_BT,
								   MCOMP_TYPE = r2.MCOMP_TYPE
							   })
						  join r3 in CII_COOR_TBLs on a.NODE_SRC equals r3.COOR_NODE
						  join r4 in CII_COOR_TBLs on a.NODE_BT equals r4.COOR_NODE
						  where a.NODE_SRC != a.NODE_BT && r3.COOR_X == r4.COOR_X && r3.COOR_Y == r4.COOR_Y && r3.COOR_Z == r4.COOR_Z
						  select new
						  {
							  NODE = a.NODE_SRC,
							  NODE_BT = a.NODE_BT,
							  MCOMP_TYPE = a.MCOMP_TYPE
						  };

			foreach (var r3_1 in rs3_1Bs)
			{
				foreach (var ynw in from r1 in REF_REST_TBLs
									where r1.REST_NODE == r3_1.NODE
									where r1.REST_NODE != r3_1.NODE_BT && r1.REST_MCOMP_TYPE != r3_1.MCOMP_TYPE
									select r1)
				{
					ynw.REST_NODE = r3_1.NODE_BT;
					ynw.REST_MCOMP_TYPE = r3_1.MCOMP_TYPE;
				}
			}

			var rs1s = (from r1 in REF_REST_TBLs
						where r1.REST_MCOMP_TYPE == 1
						select r1.REST_NODE).Distinct();

			// For each bend node, every source row that has the bend node at one end yields its
			// other end as the node next to the bend.
			var rs3_1Bs_ = from r1 in CII_BEND_TBLs
						   from r2 in SOURCE_TBLs
						   where (r1.BEND_REF_NODE == r2.SOUR_NODE || r1.BEND_REF_NODE == r2.SOUR_NODE2)
						   select new
						   {
							   BEND_NODE = r1.BEND_REF_NODE,
							   NEAR_BEND_NODE = ((r1.BEND_REF_NODE == r2.SOUR_NODE) ? r2.SOUR_NODE2 : r2.SOUR_NODE)
						   };

			// A type-1 restraint on a node next to a bend moves onto the bend node as type 2. Its
			// REST_MCOMP_NO from the earlier step is kept.
			var rs3_2Bs = from r1 in rs1s
						  from r2 in rs3_1Bs_
						  where r1 == r2.NEAR_BEND_NODE
						  select new { REST_NODE = r1, r2.BEND_NODE, MCOMP_TYPE = 2 };

			foreach (var doc3_1 in rs3_2Bs)
			{
				foreach (var ynz in from r1 in REF_REST_TBLs
									where r1.REST_NODE == doc3_1.REST_NODE
									select r1)
				{
					ynz.REST_NODE = doc3_1.BEND_NODE;
					ynz.REST_MCOMP_TYPE = doc3_1.MCOMP_TYPE;
				}
			}

			// Takes rows still without a component, distinct by node and file id. The coordinate
			// join drops nodes that have no coordinate row.
			var r1_1s = from r1 in (from r1 in REF_REST_TBLs
									where r1.REST_MCOMP_NO == 0
									select new
									{
										NODE = r1.REST_NODE,
										COMP = r1.REST_REF_FID
									}).Distinct()
						from r2 in CII_COOR_TBLs
						where r1.NODE == r2.COOR_NODE
						select new { NODE = r1.NODE, COMP = r1.COMP, X = r2.COOR_X, Y = r2.COOR_Y, Z = r2.COOR_Z };

			num = 0;

			foreach (var r4_1 in r1_1s)
			{
				num++;

				// Counts the elements that start at the node and have coordinates at both ends.
				// Duplicate coordinate rows would raise this count.
				var r4_2s = from r1 in (from r1 in (from r1 in CII_EL_TBLs
													where r1.EL_FROM == r4_1.NODE
													select r1)
										from r2 in CII_COOR_TBLs
										where r1.EL_FROM == r2.COOR_NODE
										select new { r1, r2 })
							from r3 in CII_COOR_TBLs
							where r1.r1.EL_TO == r3.COOR_NODE
							select new { r1.r1.EL_REF_COMP_NO };

				// With one or two such elements, the first one's component is assigned as type 11.
				// With zero, or three or more, the row is left unchanged.
				if (r4_2s.Count() == 1 || r4_2s.Count() == 2)
				{
					foreach (var you in from r1 in REF_REST_TBLs
										where r1.REST_NODE == r4_1.NODE
										select r1)
					{
						you.REST_MCOMP_NO = r4_2s.FirstOrDefault().EL_REF_COMP_NO.Value;
						you.REST_MCOMP_TYPE = 11;
					}
				}
			}

			// Same selection as the previous pass, but run after it, so it sees only rows that
			// pass left without a component.
			var c6s = from r1 in (from r1 in REF_REST_TBLs
								  where r1.REST_MCOMP_NO == 0
								  select new
								  {
									  NODE = r1.REST_NODE,
									  COMP = r1.REST_REF_FID
								  }).Distinct()
					  join r2 in CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE
					  select new { NODE = r1.NODE, COMP = r1.COMP, COOR = r2.COOR_NODE, r2.COOR_X, r2.COOR_Y, r2.COOR_Z };

			num = 0;

			foreach (var r4_5 in c6s)
			{
				num++;

				var r4_6s = from r1 in (from r1 in (from r1 in CII_EL_TBLs
													where r1.EL_FROM == r4_5.COOR
													select r1)
										from r2 in CII_COOR_TBLs
										where r1.EL_FROM == r2.COOR_NODE
										select new { r1, r2 })
							from r3 in CII_COOR_TBLs
							where r1.r1.EL_TO == r3.COOR_NODE
							select new { r1.r1.EL_REF_COMP_NO, r1.r1.EL_ID, r1.r1.EL_FROM, r1.r1.EL_TO };

				if (r4_6s.Count() == 1 || r4_6s.Count() == 2)
				{
					// Collects the other elements that share either end with the first element
					// leaving the node. Their outer diameters decide which end the restraint moves
					// to.
					var r4_7s = from r1 in CII_EL_TBLs
								where r1.EL_ID != r4_6s.FirstOrDefault().EL_ID
								&& (r1.EL_FROM == r4_6s.FirstOrDefault().EL_FROM
								|| r1.EL_TO == r4_6s.FirstOrDefault().EL_FROM
								|| r1.EL_FROM == r4_6s.FirstOrDefault().EL_TO
								|| r1.EL_TO == r4_6s.FirstOrDefault().EL_TO)
								select new { r1.EL_OD, r1.EL_FROM, r1.EL_TO };

					// -1 marks an end with no neighbour. Later neighbours at the same end
					// overwrite earlier ones.
					Element_OD1 = -1.0;
					Element_OD2 = -1.0;

					foreach (var doc4_2 in r4_7s)
					{
						if ((doc4_2.EL_FROM == r4_6s.FirstOrDefault().EL_FROM) || (doc4_2.EL_TO == r4_6s.FirstOrDefault().EL_FROM))
						{
							Element_OD1 = doc4_2.EL_OD;
						}
						else if ((doc4_2.EL_FROM == r4_6s.FirstOrDefault().EL_TO) || (doc4_2.EL_TO == r4_6s.FirstOrDefault().EL_TO))
						{
							Element_OD2 = doc4_2.EL_OD;
						}
					}

					foreach (var item in (from r1 in REF_REST_TBLs
										  where r1.REST_TAG == "UNSET" && r1.REST_NODE == r4_5.COOR
										  select r1).ToList())
					{
						item.REST_MCOMP_NO = r4_6s.FirstOrDefault().EL_REF_COMP_NO.Value;
						item.REST_MCOMP_TYPE = 4;

						// The restraint moves to the end whose neighbour has the larger OD. For
						// example, OD1 168.3 and OD2 114.3 choose EL_FROM. A tie, including both
						// -1, chooses EL_TO.
						if (Element_OD1 > Element_OD2)
						{
							item.REST_NODE = r4_6s.FirstOrDefault().EL_FROM;
						}
						else
						{
							item.REST_NODE = r4_6s.FirstOrDefault().EL_TO;
						}
					}
				}
			}

			// Rows still at type 0 are matched to source rows by component number only, across all
			// files.
			var rs3AD = from r1 in this.REF_REST_TBLs
						where r1.REST_MCOMP_TYPE == 0
						join r2 in SOURCE_TBLs on r1.REST_CCOMP_NO equals r2.SOUR_COMP_NO
						select new { r1.REST_NODE, r2.SOUR_FID, r2.SOUR_PSIZEN, r2.SOUR_LINENO };

			// Bends are matched to source rows whose second node is the bend node, so the size
			// taken is SOUR_PSIZEN2.
			var rs3BD = from r1 in CII_BEND_TBLs
						join r2 in SOURCE_TBLs on (int?)r1.BEND_REF_NODE equals r2.SOUR_NODE2
						select new { r1.BEND_REF_NODE, r2.SOUR_FID, r2.SOUR_PSIZEN2, r2.SOUR_LINENO, r1.BEND_R, r1.BEND_DEG, MCOMP_TYPE = 2 };

			// A restraint is linked to a bend when file, size and line number agree and the
			// distance from MyFunctions.Dis is below R·sin(angle). With R 152.4 and 90° the limit
			// is 152.4; at 45° it is about 107.8.
			var r3_1sS = from a in (from r3_1 in rs3AD
									join r3_2 in rs3BD on new { r3_1.SOUR_FID, r3_1.SOUR_PSIZEN, r3_1.SOUR_LINENO } equals new { r3_2.SOUR_FID, SOUR_PSIZEN = r3_2.SOUR_PSIZEN2, r3_2.SOUR_LINENO }
									select new { r3_1, r3_2 }).Join(CII_COOR_TBLs, (a) => new { a.r3_1.REST_NODE }, (r3) => new { REST_NODE = r3.COOR_NODE }, (a, r3) => new { a, r3 }).Join(CII_COOR_TBLs, (a) => new { a.a.r3_2.BEND_REF_NODE }, (r4) => new { BEND_REF_NODE = r4.COOR_NODE }, (a, r4) => new { a, r4 })
						where a.a.a.r3_1.REST_NODE != a.a.a.r3_2.BEND_REF_NODE
						&& MyFunctions.Dis(a.a.r3.COOR_X, a.a.r3.COOR_Y, a.a.r3.COOR_Z, a.r4.COOR_X, a.r4.COOR_Y, a.r4.COOR_Z) < a.a.a.r3_2.BEND_R * Math.Sin(Math.PI * a.a.a.r3_2.BEND_DEG / 180.0)
						select new { a.a.a.r3_1.REST_NODE, a.a.a.r3_2.BEND_REF_NODE, a.a.a.r3_2.MCOMP_TYPE };

			foreach (var r4_9 in r3_1sS)
			{
				foreach (var yox in from r1 in REF_REST_TBLs
									where r1.REST_NODE == r4_9.REST_NODE
									where r1.REST_NODE != r4_9.BEND_REF_NODE && r1.REST_MCOMP_TYPE != r4_9.MCOMP_TYPE
									select r1)
				{
					yox.REST_NODE = r4_9.BEND_REF_NODE;
					yox.REST_MCOMP_TYPE = r4_9.MCOMP_TYPE;
				}
			}

			var c7s = (from r1 in REF_REST_TBLs
					   where r1.REST_MCOMP_TYPE == 0
					   select new
					   {
						   NODE = r1.REST_NODE,
						   COMP = r1.REST_REF_FID
					   }).Distinct();

			var r4_11s = (from r1 in c7s
						  join r2 in CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE
						  select new { NODE = r1.NODE, COMP = r1.COMP, r2.COOR_X, r2.COOR_Y, r2.COOR_Z }).ToList();

			foreach (var r4_11 in r4_11s)
			{
				// Looks for the first PIPE element end at exactly the same coordinates as the
				// unmatched restraint node. The restraint moves there as type 1.
				var r5_1s = (from r1 in (from r1 in CII_EL_TBLs
										 where r1.EL_REF_CLASS == "PIPE"
										 select new
										 {
											 NODE = r1.EL_FROM,
											 EL_REF_COMP_NO = r1.EL_REF_COMP_NO
										 }).Union(from r1 in CII_EL_TBLs
												  where r1.EL_REF_CLASS == "PIPE"
												  select new
												  {
													  NODE = r1.EL_TO,
													  EL_REF_COMP_NO = r1.EL_REF_COMP_NO
												  })
							 join r2 in (from r in CII_COOR_TBLs
										 where r.COOR_X == r4_11.COOR_X && r.COOR_Y == r4_11.COOR_Y && r.COOR_Z == r4_11.COOR_Z
										 select r) on r1.NODE equals r2.COOR_NODE
							 select new { r1.NODE, r1.EL_REF_COMP_NO }).FirstOrDefault();

				if ((r5_1s != null))
				{
					foreach (var r6_1 in from r1 in REF_REST_TBLs
										 where r1.REST_NODE == r4_11.NODE
										 select r1)
					{
						r6_1.REST_NODE = r5_1s.NODE;
						r6_1.REST_MCOMP_NO = r5_1s.EL_REF_COMP_NO.Value;
						r6_1.REST_MCOMP_TYPE = 1;
					}
				}
			}

			// Merges type-11 restraints on the same component that sit at different nodes with
			// identical coordinates. NODE2's rows move to NODE1, and NODE2's coordinate rows are
			// deleted. Each pass removes at least one coordinate row, so the loop ends, and a
			// merged pair cannot match again.
			bool cntC8 = false;
			do
			{
				var r5_1s = (from r1 in (from r1 in (from r1 in REF_REST_TBLs
													 where r1.REST_MCOMP_TYPE == 11
													 select r1
													).Join((from r in REF_REST_TBLs
															where r.REST_MCOMP_TYPE == 11
															select r), (r1) => r1.REST_MCOMP_NO, (r2) => r2.REST_MCOMP_NO, (r1, r2) => new { r1, r2 })
										 where r1.r1.REST_NODE != r1.r2.REST_NODE
										 select new { NODE1 = r1.r1.REST_NODE, NODE2 = r1.r2.REST_NODE }
										)
							 join r3 in CII_COOR_TBLs on r1.NODE1 equals r3.COOR_NODE
							 join r4 in CII_COOR_TBLs on r1.NODE2 equals r4.COOR_NODE
							 where r3.COOR_NODE != r4.COOR_NODE && r3.COOR_X == r4.COOR_X && r3.COOR_Y == r4.COOR_Y && r3.COOR_Z == r4.COOR_Z
							 select new { NODE1 = r1.NODE1, NODE2 = r1.NODE2 }).FirstOrDefault();

				if (r5_1s != null)
				{
					cntC8 = true;
					foreach (var ynw in from r3 in REF_REST_TBLs
										where r3.REST_NODE == r5_1s.NODE2
										select r3)
					{
						ynw.REST_NODE = r5_1s.NODE1;
					}

					CII_COOR_TBLs.RemoveAll(_r => _r.COOR_NODE == r5_1s.NODE2);
				}
				else
				{
					cntC8 = false;
				}
			}
			while (cntC8);

			// Moves a type-11 restraint onto a PIPE element end of its own component that sits at
			// the same coordinates, making it type 1. The restraint's old node is removed from
			// CII_COOR_TBLs, which bounds the loop the same way.
			bool cntC9 = false;
			do
			{
				var r6_1s = (from r1 in (from r1 in CII_EL_TBLs
										 where r1.EL_REF_CLASS == "PIPE"
										 select new { NODE = r1.EL_FROM, EL_REF_COMP_NO = r1.EL_REF_COMP_NO }
										 ).Distinct().Union((from r in CII_EL_TBLs
															 where r.EL_REF_CLASS == "PIPE"
															 select new { NODE = r.EL_TO, EL_REF_COMP_NO = r.EL_REF_COMP_NO }
															).Distinct())
							 join r2 in (from r in REF_REST_TBLs
										 where r.REST_MCOMP_TYPE == 11
										 select r) on r1.EL_REF_COMP_NO equals (int?)r2.REST_MCOMP_NO
							 join r3 in CII_COOR_TBLs on r1.NODE equals r3.COOR_NODE
							 join r4 in CII_COOR_TBLs on r2.REST_NODE equals r4.COOR_NODE
							 where r3.COOR_NODE != r4.COOR_NODE && r3.COOR_X == r4.COOR_X && r3.COOR_Y == r4.COOR_Y && r3.COOR_Z == r4.COOR_Z
							 select new { NODE1 = r1.NODE, NODE2 = r2.REST_NODE }).FirstOrDefault();

				if (r6_1s != null)
				{
					cntC9 = true;
					foreach (var ynw in from r1 in REF_REST_TBLs
										where r1.REST_NODE == r6_1s.NODE2
										select r1)
					{
						ynw.REST_NODE = r6_1s.NODE1;
						ynw.REST_MCOMP_TYPE = 1;
					}

					CII_COOR_TBLs.RemoveAll(_r => _r.COOR_NODE == r6_1s.NODE2);
				}
				else
				{
					cntC9 = false;
				}
			}
			while (cntC9);

			// Apostrophes are removed from every tag.
			var r1Sps = from r1 in REF_REST_TBLs
						where r1.REST_TAG.Contains("'")
						select r1;

			foreach (var r2_1 in r1Sps)
			{
				r2_1.REST_TAG = r2_1.REST_TAG.Replace("'", "");
			}

			// For ALBERTA_4, tags containing '^' are cut at the first '^'. The result is uppercase
			// in both cases.
			if (MyLicense.Company == Companies.ALBERTA_4)
			{
				var restraints = from r1 in REF_REST_TBLs
								 where r1.REST_TAG.Contains('^')
								 select r1;

				foreach (var restraint in restraints.ToList())
				{
					var _re = restraint.REST_TAG.ToUpper();
					// Example: "special support^S12" gives "S12", while "A1^NOTE" gives "A1".
					// Index 1 always exists because the tag contains '^'.
					if (_re.Contains("SPECIAL SUPPORT") || _re.Contains("SPRING SUPPORT") || _re.Contains("LOGICAL SUPPORT") || _re.StartsWith("SS2B"))
					{
						restraint.REST_TAG = _re.Split('^')[1];
					}
					else
					{
						restraint.REST_TAG = _re.Split('^')[0];
					}
				}
			}
		}
	}
}

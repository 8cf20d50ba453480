/*
 * Renumbers nodes in the record collections reached through Build.DbAccess, using a list of
 * old-to-new node pairs. RestoreRrhNodes runs two passes in a fixed order. First,
 * RestoreNodeNameTag rewrites the REST_TAG strings of CiiRest, UserRest and RefRest rows from node
 * numbers that still hold old values. Then RestoreCiiAttNodes replaces the node fields of the
 * CiiBend, CiiSifs, CiiRest, CiiHgrd, CiiCoor, CiiRigid and RestNote rows. Where no pair matches,
 * a field keeps its old number and a tag gets the old number written as is. Rows are changed in
 * place.
 */
using RalleTro;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace S_Gen
{
	public partial class SGen
	{
		/// <summary>
		/// Each lookup scans nList with FirstOrDefault, so when NODE_OLD appears twice the first
		/// pair wins. nList is enumerated once per row, so a lazy sequence is re-evaluated each
		/// time.
		/// </summary>
		private void RestoreNodeNameTag(IEnumerable<REF_NODEMAPP_TBL> nList)
		{
			// Tags for parts 2 to 6 get ":" plus a node number appended. The key is the sum of
			// REST_NODE and REST_CNODE. With 10 and 0 the key is 10, and a pair 10→25 turns
			// "X:PART-2" into "X:PART-2:25"; with no pair the tag becomes "X:PART-2:10".
			foreach (CII_REST_TBL r in from r in Build.DbAccess.LcStatements.CiiRest
									   where r.REST_TAG != null && (r.REST_TAG.Contains(":PART-2") || r.REST_TAG.Contains(":PART-3") || r.REST_TAG.Contains(":PART-4") || r.REST_TAG.Contains(":PART-5") || r.REST_TAG.Contains(":PART-6"))
									   select r)
			{
				uint num = (uint)(r.REST_NODE + r.REST_CNODE);
				REF_NODEMAPP_TBL strVal = (from n in nList
										   where n.NODE_OLD == num
										   select n).FirstOrDefault();
				r.REST_TAG = r.REST_TAG + ":" + ((strVal != null) ? strVal.NODE_NEW.ToString() : num.ToString());
			}

			// Applies the same appending to part 1, as a separate pass that runs after parts 2 to
			// 6.
			foreach (CII_REST_TBL r2 in from r in Build.DbAccess.LcStatements.CiiRest
										where r.REST_TAG != null && r.REST_TAG.Contains(":PART-1")
										select r)
			{
				uint num2 = (uint)(r2.REST_NODE + r2.REST_CNODE);
				REF_NODEMAPP_TBL strVal2 = (from n in nList
											where n.NODE_OLD == num2
											select n).FirstOrDefault();
				r2.REST_TAG = r2.REST_TAG + ":" + ((strVal2 != null) ? strVal2.NODE_NEW.ToString() : num2.ToString());
			}

			// The tag is replaced whole by the mapped REST_NODE alone, not appended to. Rows with
			// a null tag are included, and only tags starting with "!EQUIP_" are left as they are.
			foreach (CII_REST_TBL r3 in from r in Build.DbAccess.LcStatements.CiiRest
										where r.REST_TAG == null || !(r.REST_TAG != null && r.REST_TAG.StartsWith("!EQUIP_"))
										select r)
			{
				REF_NODEMAPP_TBL strVal3 = (from n in nList
											where n.NODE_OLD == r3.REST_NODE
											select n).FirstOrDefault();
				r3.REST_TAG = ((strVal3 != null) ? strVal3.NODE_NEW.ToString() : r3.REST_NODE.ToString());
			}

			// Removes every "*" from the tags of rows flagged REST_ISSPECIAL. The ordering affects
			// only the order in which rows are visited, not the result.
			foreach (USER_REST_TBL r4 in from r in Build.DbAccess.Pdms.UserRest
										 where r.REST_ISSPECIAL
										 orderby r.REST_TAG
										 select r)
			{
				r4.REST_TAG = r4.REST_TAG.Replace("*", "");
			}

			foreach (REF_REST_TBL r6 in from r in Build.DbAccess.Pdms.RefRest
										where r.REST_TAG != null && (r.REST_TAG.Contains(":PART-2") || r.REST_TAG.Contains(":PART-3") || r.REST_TAG.Contains(":PART-4") || r.REST_TAG.Contains(":PART-5") || r.REST_TAG.Contains(":PART-6"))
										select r)
			{
				// IndexOf(":PART-") + 7 skips the six marker characters and the single part digit,
				// so the number is read from the text after the digit. Parts 3, 4 and 5 add one to
				// it: if that text converts to 40 in a ":PART-3" tag, the key looked up is 41.
				uint num3 = (uint)(r6.REST_TAG.Substring(r6.REST_TAG.IndexOf(":PART-") + 7).ToInt32(null) + ((r6.REST_TAG.Contains(":PART-3") || r6.REST_TAG.Contains(":PART-4") || r6.REST_TAG.Contains(":PART-5")) ? 1 : 0));
				REF_NODEMAPP_TBL strVal4 = (from n in nList
											where n.NODE_OLD == num3
											select n).FirstOrDefault();
				// Keeps everything before the last ":" and puts the mapped number, or the key
				// itself, in place of the final segment, so that segment is overwritten rather
				// than extended.
				r6.REST_TAG = r6.REST_TAG.Substring(0, r6.REST_TAG.LastIndexOf(":")) + ":" + ((strVal4 != null) ? strVal4.NODE_NEW.ToString() : num3.ToString());
			}

			foreach (REF_REST_TBL r7 in from r in Build.DbAccess.Pdms.RefRest
										where r.REST_TAG != null && r.REST_TAG.Contains(":PART-1")
										select r)
			{
				// Part 1 uses the parsed number with no offset.
				uint num4 = (uint)r7.REST_TAG.Substring(r7.REST_TAG.IndexOf(":PART-") + 7).ToInt32(null);
				REF_NODEMAPP_TBL strVal5 = (from n in nList
											where n.NODE_OLD == num4
											select n).FirstOrDefault();
				r7.REST_TAG = r7.REST_TAG.Substring(0, r7.REST_TAG.LastIndexOf(":")) + ":" + ((strVal5 != null) ? strVal5.NODE_NEW.ToString() : num4.ToString());
			}

			// As in the CiiRest pass, any tag that does not start with "!EQUIP_" becomes just the
			// mapped REST_NODE.
			foreach (REF_REST_TBL r8 in from r in Build.DbAccess.Pdms.RefRest
										where r.REST_TAG == null || !r.REST_TAG.StartsWith("!EQUIP_")
										select r)
			{
				uint restNode = (uint)r8.REST_NODE;
				REF_NODEMAPP_TBL strVal6 = (from n in nList
											where n.NODE_OLD == restNode
											select n).FirstOrDefault();
				r8.REST_TAG = ((strVal6 != null) ? strVal6.NODE_NEW.ToString() : restNode.ToString());
			}
		}

		/// <summary>
		/// Each pass uses join ... into with DefaultIfEmpty as a left outer join, so every row is
		/// kept and an unmatched field keeps its value. All new values are projected before any
		/// assignment, so each field is mapped once, from its original value. If nList holds a
		/// NODE_OLD twice, the row is yielded once per match and the last assignment stands.
		/// </summary>
		private void RestoreCiiAttNodes(IEnumerable<REF_NODEMAPP_TBL> nList)
		{
			foreach (var item in from r0 in Build.DbAccess.LcStatements.CiiBend
								 join r1 in nList on r0.BEND_NODE1 equals r1.NODE_OLD into r1D
								 from r1 in r1D.DefaultIfEmpty()
								 join r2 in nList on r0.BEND_NODE2 equals r2.NODE_OLD into r2D
								 from r2 in r2D.DefaultIfEmpty()
								 join r3 in nList on r0.BEND_NODE3 equals r3.NODE_OLD into r3D
								 from r3 in r3D.DefaultIfEmpty()
								 join r4 in nList on r0.BEND_REF_NODE equals r4.NODE_OLD into r4D
								 from r4 in r4D.DefaultIfEmpty()
								 select new
								 {
									 r0,
									 BendNode1 = (r1 != null) ? r1.NODE_NEW : r0.BEND_NODE1,
									 BendNode2 = (r2 != null) ? r2.NODE_NEW : r0.BEND_NODE2,
									 BendNode3 = (r3 != null) ? r3.NODE_NEW : r0.BEND_NODE3,
									 BendRefNode = (r4 != null) ? r4.NODE_NEW : r0.BEND_REF_NODE
								 })
			{
				item.r0.BEND_NODE1 = item.BendNode1;
				item.r0.BEND_NODE2 = item.BendNode2;
				item.r0.BEND_NODE3 = item.BendNode3;
				item.r0.BEND_REF_NODE = item.BendRefNode;
			}

			// In this pass and in the REST, HGRD and rigid passes, only rows with a positive ID
			// are remapped. The bend and note passes have no such filter.
			foreach (var item in from r in Build.DbAccess.LcStatements.CiiSifs
								 where r.SIFS_ID > 0
								 select r into r1
								 join r2 in nList on r1.SIFS_REF_NODE equals r2.NODE_OLD into r2D
								 from r2 in r2D.DefaultIfEmpty()
								 select new
								 {
									 r1,
									 RefNode = (r2 != null) ? r2.NODE_NEW : r1.SIFS_REF_NODE
								 })
			{
				item.r1.SIFS_REF_NODE = item.RefNode;
			}

			foreach (var item2 in from r in Build.DbAccess.LcStatements.CiiRest
								  where r.REST_ID > 0
								  select r into r1
								  join r2 in nList on r1.REST_NODE equals r2.NODE_OLD into r2D
								  from r2 in r2D.DefaultIfEmpty()
								  join r3 in nList on r1.REST_CNODE equals r3.NODE_OLD into r3D
								  from r3 in r3D.DefaultIfEmpty()
								  select new
								  {
									  r1,
									  RestNode = (r2 != null) ? r2.NODE_NEW : r1.REST_NODE,
									  RestCnode = (r3 != null) ? r3.NODE_NEW : r1.REST_CNODE
								  })
			{
				item2.r1.REST_CNODE = item2.RestCnode;
				item2.r1.REST_NODE = item2.RestNode;
			}

			foreach (var item3 in from r in Build.DbAccess.LcStatements.CiiHgrd
								  where r.HGRD_ID > 0
								  select r into r1
								  join r2 in nList on r1.HGRD_NODE equals r2.NODE_OLD into r2D
								  from r2 in r2D.DefaultIfEmpty()
								  join r3 in nList on r1.HGRD_CNODE equals r3.NODE_OLD into r3D
								  from r3 in r3D.DefaultIfEmpty()
								  select new
								  {
									  r1,
									  HgrdNode = (r2 != null) ? r2.NODE_NEW : r1.HGRD_NODE,
									  HgrdCnode = (r3 != null) ? r3.NODE_NEW : r1.HGRD_CNODE
								  })
			{
				item3.r1.HGRD_NODE = item3.HgrdNode;
				item3.r1.HGRD_CNODE = item3.HgrdCnode;
			}

			// This is an inner join, so only coordinate rows that have a pair are listed. ToList
			// fixes that set before any COOR_NODE is changed.
			List<CII_COOR_TBL> coorList = (from r1 in Build.DbAccess.LcStatements.CiiCoor
										   join r2 in nList on r1.COOR_NODE equals r2.NODE_OLD
										   select r1).ToList();

			foreach (var item4 in from r1 in coorList
								  join r2 in nList on r1.COOR_NODE equals r2.NODE_OLD into r2D
								  from r2 in r2D.DefaultIfEmpty()
								  select new
								  {
									  r1,
									  CoorNode = (r2 != null) ? r2.NODE_NEW : r1.COOR_NODE
								  })
			{
				item4.r1.COOR_NODE = item4.CoorNode;
			}

			foreach (var item5 in from r in Build.DbAccess.LcStatements.CiiRigid
								  where r.RIGI_ID > 0
								  select r into r1
								  join r2 in nList on r1.RIGI_REF_NODE equals r2.NODE_OLD into r2D
								  from r2 in r2D.DefaultIfEmpty()
								  select new
								  {
									  r1,
									  RefNode = (r2 != null) ? r2.NODE_NEW : r1.RIGI_REF_NODE
								  })
			{
				item5.r1.RIGI_REF_NODE = item5.RefNode;
			}

			foreach (var item6 in from r1 in Build.DbAccess.LcStatements.RestNote
								  join r2 in nList on r1.REST_NODE equals r2.NODE_OLD into r2D
								  from r2 in r2D.DefaultIfEmpty()
								  select new
								  {
									  r1,
									  RefNode = (r2 != null) ? r2.NODE_NEW : r1.REST_NODE
								  })
			{
				item6.r1.REST_NODE = item6.RefNode;
			}
		}

		/// <summary>
		/// The order matters. RestoreNodeNameTag reads the CiiRest REST_NODE and REST_CNODE values
		/// as old numbers, and RestoreCiiAttNodes then overwrites them with new ones. If the calls
		/// were reversed, the tag lookups would compare new numbers against NODE_OLD.
		/// </summary>
		private void RestoreRrhNodes(IEnumerable<REF_NODEMAPP_TBL> nList)
		{
			RestoreNodeNameTag(nList);
			RestoreCiiAttNodes(nList);
		}
	}
}

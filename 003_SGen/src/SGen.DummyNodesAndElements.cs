/*
 * Splits pipe elements next to bends and branch junctions by inserting new nodes, then works out
 * missing node coordinates from element offsets. Add_Dummy_Nodes_Elements works in place on the
 * element, coordinate, segment, bend, dummy and SIFS lists shared by the SGen class. When
 * OUTPUTFILE is "4", it first cuts elements that run parallel to the start of a type 9 or 19
 * segment at a bend. It then cuts elements that meet the start of a type 10, 11, 20 or 21 segment
 * at a right angle. Each cut is logged in REF_DUMMY_TBLs and written into segment memo strings.
 * Finally, coordinates are spread forward and backward along elements until no more can be placed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Media.Animation;
using System.Data.SqlTypes;
using System.Windows.Controls;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Runtime.CompilerServices;

namespace S_Gen
{
	public partial class SGen
	{ 
		#region Add Dummy Nodes and Elements
		/// <summary>
		/// Runs its passes in a fixed order, with the coordinate passes last so they see the nodes
		/// and elements created by the splitting passes. Each splitting pass reruns its query after
		/// every change and stops when a run finds nothing. The REF_DUMMY_TBLs entry added for each
		/// handled node keeps that node from matching again.
		/// </summary>
		private void Add_Dummy_Nodes_Elements()
		{
			// el_id also serves as the flag for every do-while loop here. In the splitting passes,
			// a value above zero means a change was made and the query must run again. In the
			// coordinate passes, 1 plays that role.
			int el_id = 0;
			int dum_node_ref = 0;
			int nd1;
			int el;
			int node_from = 0;
			int node_to = 0;
			bool toward = false;
			double units_converter;
			double tangent = 0;
			double x = 0, y = 0, z = 0;
			double x1 = 0, y1 = 0, z1 = 0;
			double x2 = 0, y2 = 0, z2 = 0;
			string[] memo;

			// 39.37007874015748 is inches per metre, so dividing by 1000 gives inches per
			// millimetre (about 0.0394). For the three listed unit names, units_converter is
			// therefore one millimetre in inches; for any other name it stays 1.0. It is the small
			// extra length and the minimum piece length used below. ToUpper makes the name match
			// case-insensitive.
			units_converter = 1.0;
			switch (config_SGen.UNITS_CII.ToUpper())
			{
				case "ENGLISH":
				case "ENGLISH-C":
				case "SI-KPA-INCH":
					units_converter = 39.37007874015748 / 1000;
					break;
			}

			// get maximum code for nodes
			nd1 = (from r in CII_EL_TBLs select new { NODE = r.EL_FROM }).Union
					(from r in CII_EL_TBLs select new { NODE = r.EL_TO }).Union(
					 from r in CII_COOR_TBLs select new { NODE = r.COOR_NODE }
					).Max(r => r.NODE);

			// get maximum code of element
			el = CII_EL_TBLs.Max(r => r.EL_ID);

			// nd1 and el now hold the highest node and element numbers. Each new node adds 10 to
			// nd1 and each new element adds 1 to el, so new numbers never repeat existing ones.
			// Max throws on an empty sequence, so these lists must not be empty here.
			if (config_SGen.OUTPUTFILE == "4")
			{
				// aspen
				//
				// 1. sections with elbow at start of section
				// 2  sections with branch at start of a section
				//
				do
				{
					// Reset before each query so that a run finding nothing ends the do-while.
					el_id = 0;

					// Candidate nodes lie one number after a type 9 or 19 segment's start node
					// (SNODE + 1). Each must have a bend with BEND_ID above zero, an element
					// leaving it (i) and an element arriving at it (j). The left join with where l
					// == null keeps only nodes that have no REF_DUMMY_TBLs entry yet. A node with
					// several matching elements gives one row per combination.
					var query = from r in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL == true && (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19))
								join k in CII_BEND_TBLs.Where(r => r.BEND_ID > 0) on r.SEGM_SNODE + 1 equals k.BEND_REF_NODE
								join i in CII_EL_TBLs on r.SEGM_SNODE + 1 equals i.EL_FROM
								join j in CII_EL_TBLs on r.SEGM_SNODE + 1 equals j.EL_TO
								join l in REF_DUMMY_TBLs on r.SEGM_SNODE + 1 equals l.DUM_NODE_REF into left_join_l
								from l in left_join_l.DefaultIfEmpty()
								where l == null
								select new
								{
									NODE = r.SEGM_SNODE + 1,
									VXD = r.SEGM_SVX,
									VYD = r.SEGM_SVY,
									VZD = r.SEGM_SVZ,
									BEND_R = k.BEND_R,
									BEND_DEG = k.BEND_DEG,
									EL_ID1 = i.EL_ID,
									VX1 = i.EL_REF_VX,
									VY1 = i.EL_REF_VY,
									VZ1 = i.EL_REF_VZ,
									EL_ID2 = j.EL_ID,
									VX2 = j.EL_REF_VX,
									VY2 = j.EL_REF_VY,
									VZ2 = j.EL_REF_VZ,
								};
					// ToList takes a snapshot of the query so the lists can be changed inside the
					// loop. After the first change, the break forces a fresh query on the next
					// do-while round.
					foreach (var p in query.ToList())
					{
						el_id = 0;
						dum_node_ref = p.NODE;

						// An absolute dot product above 0.99 means the element is parallel or
						// antiparallel to the segment's start direction, within about 8 degrees.
						// The leaving element is tried first; the arriving one is tried only if
						// that fails.
						if (Math.Abs(p.VX1 * p.VXD + p.VY1 * p.VYD + p.VZ1 * p.VZD) > 0.99)
						{
							el_id = p.EL_ID1;
							// The cut length is (BEND_R + units_converter) * tan(BEND_DEG / 2)
							// along the element direction. For example, with BEND_R 100, BEND_DEG
							// 90 and units_converter 1, tan 45° is 1, giving 101 units along
							// VX1..VZ1.
							x1 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VX1;
							y1 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VY1;
							z1 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VZ1;
							toward = false;
						}
						else if (Math.Abs(p.VX2 * p.VXD + p.VY2 * p.VYD + p.VZ2 * p.VZD) > 0.99)
						{
							el_id = p.EL_ID2;
							x2 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VX2;
							y2 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VY2;
							z2 = (p.BEND_R + units_converter) * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0) * p.VZ2;
							toward = true;
						}

						if (el_id > 0)
						{
							// found section to add dummy nodes
							nd1 += 10;
							el++;
							// tangent is the bend's tangent length without the extra unit; it
							// sizes the connecting element added below.
							tangent = p.BEND_R * Math.Tan((p.BEND_DEG / 2.0) * Math.PI / 180.0);

							// find element with elbow to disconnect
							var idx = CII_EL_TBLs.Where(
										r => (r.EL_ID == el_id)
									).FirstOrDefault();

							if (idx != null)
							{
								// In both branches, the piece next to the bend node keeps the
								// original id and the cut length, and the new element carries the
								// rest of the offset. For an arriving element, the original
								// becomes nd1 to old EL_TO and the new one runs from old EL_FROM
								// to nd1. For a leaving element, the original becomes old EL_FROM
								// to nd1 and the new one runs from nd1 to old EL_TO.
								if (toward)
								{
									node_from = idx.EL_FROM;
									node_to = nd1;
									idx.EL_FROM = nd1;
									// For example, an offset of (300,0,0) with a cut of (101,0,0)
									// leaves (199,0,0) for the new element.
									x = idx.EL_DX - x2;
									y = idx.EL_DY - y2;
									z = idx.EL_DZ - z2;
									idx.EL_DX = x2;
									idx.EL_DY = y2;
									idx.EL_DZ = z2;
								}
								else
								{
									node_from = nd1;
									node_to = idx.EL_TO;
									idx.EL_TO = nd1;
									x = idx.EL_DX - x1;
									y = idx.EL_DY - y1;
									z = idx.EL_DZ - z1;
									idx.EL_DX = x1;
									idx.EL_DY = y1;
									idx.EL_DZ = z1;
								}

								// A leftover shorter than 1.1 units is replaced by one unit along
								// the element's reference direction. For example, an offset of
								// 101.5 less a cut of 101 leaves 0.5, so the new element gets
								// length 1 and the pair spans 102.
								if (MyFunctions.Len(x, y, z) < 1.1 * units_converter)
								{
									x = idx.EL_REF_VX * units_converter;
									y = idx.EL_REF_VY * units_converter;
									z = idx.EL_REF_VZ * units_converter;
								}

								// The new element copies every field of the split one, then gets
								// its own id, nodes and offset. Its aux fields are zeroed so those
								// references stay on the original element only.
								CII_EL_TBLs.Add(new CII_EL_TBL());
								CII_EL_TBL.CopyFieldValues(idx, CII_EL_TBLs[CII_EL_TBLs.Count - 1]);
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = el;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = node_from;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = node_to;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = x;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = y;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = z;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_BENDAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_EJAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RESAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DISAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FORAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_WINAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OFFAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ALLOWAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_INTERSAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_NNAMEAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FLGAUX = 0;
							}

							// Element from dummy node to element disconnect
							//
							var idx1 = CII_EL_TBLs.Where(
												r => (r.EL_FROM == dum_node_ref - 1)
											).FirstOrDefault();

							// idx1 is the first element leaving dum_node_ref - 1, the node just
							// before the bend node. When it exists, a copy of it is added running
							// from nd1 to that node, with length tangent along its reference
							// direction.
							if (idx1 != null)
							{
								el++;
								CII_EL_TBLs.Add(new CII_EL_TBL());
								CII_EL_TBL.CopyFieldValues(idx1, CII_EL_TBLs[CII_EL_TBLs.Count - 1]);
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = el;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = nd1;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = dum_node_ref - 1;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = tangent * idx1.EL_REF_VX;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = tangent * idx1.EL_REF_VY;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = tangent * idx1.EL_REF_VZ;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_BENDAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_EJAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RESAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DISAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FORAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_WINAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OFFAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ALLOWAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_INTERSAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_NNAMEAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = 0;
								CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FLGAUX = 0;
							}

							// This entry excludes the node from the query's left join on later
							// rounds. DUM_ELBOW true marks a bend split, and DUM_TOWARD records
							// which side was cut.
							REF_DUMMY_TBLs.Add(new REF_DUMMY_TBL());
							REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE_REF = dum_node_ref;
							REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE = nd1;
							REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_ELBOW = true;
							REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_TOWARD = toward;

							// substitute dummy nodes in memo of the segments
							var idx2 = REF_SEGM_TBLs.Where(
										r => (r.SEGM_ID == dum_node_ref - 1)
									).FirstOrDefault();

							// The segment whose SEGM_ID equals the node before the bend gets nd1
							// inserted next to the bend node in its memo: before it when toward is
							// true, after it otherwise. For example, with bend node 12 and nd1
							// 510, "-12-" becomes "-510-12-" or "-12-510-". Replace changes every
							// occurrence and only matches with dashes on both sides.
							if (idx2 != null)
							{
								if (toward)
								{
									idx2.SEGM_MEMO = idx2.SEGM_MEMO.Replace("-" + dum_node_ref.ToString() + "-", "-" + nd1.ToString() + "-" + dum_node_ref.ToString() + "-");
								}
								else
								{
									idx2.SEGM_MEMO = idx2.SEGM_MEMO.Replace("-" + dum_node_ref.ToString() + "-", "-" + dum_node_ref.ToString() + "-" + nd1.ToString() + "-");
								}
								// SEGM_NUMEL is the number of '-' separated parts minus one. For
								// example, "-11-510-12" splits into four parts, giving 3.
								memo = idx2.SEGM_MEMO.Split('-');
								idx2.SEGM_NUMEL = memo.Length - 1;
							}
							var idx3 = REF_SEGM_TBLs.Where(
										r => (r.SEGM_SNODE + 1 == dum_node_ref)
									).FirstOrDefault();

							// The segment starting just before the bend node gets "-nd1" prepended
							// to its memo and takes nd1 as its start node. Its SNODE + 1 then no
							// longer points at this bend node.
							if (idx3 != null)
							{
								idx3.SEGM_MEMO = "-" + nd1.ToString() + idx3.SEGM_MEMO;
								idx3.SEGM_SNODE = nd1;
								memo = idx3.SEGM_MEMO.Split('-');
								idx3.SEGM_NUMEL = memo.Length - 1;
							}
							// Only one change is made per round: the break leaves the foreach, and
							// the do-while reruns the query because el_id is above zero.
							break;
						}
					}
				} while (el_id > 0);
			}

			// for avoiding gaps in pipes with sections of differents bores at long bends
			// after elbows
			//
			do
			{
				// guarantee goes through list only one time
				el_id = 0;

				int[] ints = new int[] { 10, 11, 20, 21 };
				// r1 are segments of types 10, 11, 20 or 21 whose start node is a start or end
				// node of a type 1 segment; s1 supplies the type 1 pipe size at that node. Each is
				// joined with every element arriving at that node and kept only if the node has no
				// dummy entry yet. Union drops duplicate node and size pairs.
				var query = from r1 in REF_SEGM_TBLs.Where(r => ints.Contains(r.SEGM_HEADERTYPE))
							join s1 in
								(from r in REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE == 1 || r.SEGM_HEADERTYPE == 1))
								 select new
								 {
									 NODE = r.SEGM_SNODE,
									 BPSIZE = r.SEGM_SPSIZE
								 }).Union
								(from r in REF_SEGM_TBLs.Where(r => (r.SEGM_HEADERTYPE == 1 || r.SEGM_HEADERTYPE == 1))
								 select new
								 {
									 NODE = r.SEGM_ENODE,
									 BPSIZE = r.SEGM_EPSIZE
								 })
							on r1.SEGM_SNODE equals s1.NODE
							join r3 in CII_EL_TBLs on r1.SEGM_SNODE equals r3.EL_TO
							join r5 in REF_DUMMY_TBLs on r1.SEGM_SNODE equals r5.DUM_NODE_REF into left_join_r5
							from r5 in left_join_r5.DefaultIfEmpty()
							where r5 == null
							select new
							{
								R1ID = r1.SEGM_ID,
								NODE = r1.SEGM_SNODE,
								VXD = r1.SEGM_SVX,
								VYD = r1.SEGM_SVY,
								VZD = r1.SEGM_SVZ,
								DPSIZE = r1.SEGM_SPSIZE,
								BPSIZE = s1.BPSIZE,
								EL_ID1 = r3.EL_ID,
								EL_TO = r3.EL_TO,
								DX1 = r3.EL_DX,
								DY1 = r3.EL_DY,
								DZ1 = r3.EL_DZ,
								VX1 = r3.EL_REF_VX,
								VY1 = r3.EL_REF_VY,
								VZ1 = r3.EL_REF_VZ,
							};
				// el_id is not reset per row here, but it stays zero until a match, and a match
				// breaks out of the loop at once.
				foreach (var p in query.ToList())
				{
					dum_node_ref = p.NODE;

					// find section to add dummy nodes
					if (Math.Abs(p.VX1 * p.VXD + p.VY1 * p.VYD + p.VZ1 * p.VZD) < 0.01)
					{
						// An arriving element qualifies when its direction is perpendicular to the
						// segment's start direction (|dot| below 0.01, about 0.6 degrees off
						// square). The remainder is its offset less one unit along its direction.
						// For example, (0,250,0) with direction (0,1,0) and units_converter 1
						// gives (0,249,0).
						el_id = p.EL_ID1;
						x = p.DX1 - p.VX1 * units_converter;
						y = p.DY1 - p.VY1 * units_converter;
						z = p.DZ1 - p.VZ1 * units_converter;
					}

					if (el_id > 0)
					{
						nd1 += 10;
						el++;

						// find element with elbow to disconnect
						var idx = CII_EL_TBLs.Where(
									r => (r.EL_ID == el_id)
								).FirstOrDefault();

						if (idx != null)
						{
							// The original element keeps its id but becomes a one-unit piece from
							// nd1 to the branch node. The new copy runs from the old start to nd1
							// with the remainder, and its aux fields are zeroed.
							node_from = idx.EL_FROM;
							node_to = nd1;
							idx.EL_FROM = nd1;
							idx.EL_DX = idx.EL_REF_VX * units_converter;
							idx.EL_DY = idx.EL_REF_VY * units_converter;
							idx.EL_DZ = idx.EL_REF_VZ * units_converter;

							CII_EL_TBLs.Add(new CII_EL_TBL());
							CII_EL_TBL.CopyFieldValues(idx, CII_EL_TBLs[CII_EL_TBLs.Count - 1]);
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = el;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = node_from;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = node_to;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = x;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = y;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = z;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_BENDAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_EJAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RESAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DISAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FORAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_WINAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OFFAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ALLOWAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_INTERSAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_NNAMEAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = 0;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FLGAUX = 0;
						}

						// Every element that left the branch node now leaves nd1 instead. ToList
						// takes that set before EL_FROM is changed.
						var idx1 = CII_EL_TBLs.Where(r => r.EL_FROM == p.EL_TO).ToList();
						foreach (var n in idx1)
						{
							n.EL_FROM = nd1;
						}

						REF_DUMMY_TBLs.Add(new REF_DUMMY_TBL());
						REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE_REF = dum_node_ref;
						REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_NODE = nd1;
						// DUM_ELBOW false marks a branch split; like the first pass, the entry
						// removes the node from later query results.
						REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_ELBOW = false;
						REF_DUMMY_TBLs[REF_DUMMY_TBLs.Count - 1].DUM_TOWARD = toward;

						// substitute dummy nodes in memo of the segments
                        var idx2 = REF_SEGM_TBLs.Where(
									r => (r.SEGM_ENODE == dum_node_ref)
								).FirstOrDefault();

						if (idx2 != null)
						{
							// The segment ending at the branch node gets nd1 inserted before that
							// node in its memo. Its element count is increased by one rather than
							// recounted.
							idx2.SEGM_MEMO = idx2.SEGM_MEMO.Replace("-" + dum_node_ref.ToString() + "-", "-" + nd1.ToString() + "-" + dum_node_ref.ToString() + "-");
							idx2.SEGM_NUMEL = idx2.SEGM_NUMEL + 1;
						}

						ints = new int[] { 10, 11, 20, 21 };

						var idx3 = REF_SEGM_TBLs.Where(
									r => ints.Contains(r.SEGM_HEADERTYPE) && (r.SEGM_SNODE == dum_node_ref) 
								).FirstOrDefault();

						if (idx3 != null)
						{
							// The matching segment's start node is replaced by nd1, both in the
							// memo and in SEGM_SNODE, and its count is recounted from the memo.
							idx3.SEGM_MEMO = idx3.SEGM_MEMO.Replace("-" + idx3.SEGM_SNODE.ToString() + "-", "-" + nd1.ToString() + "-");
							idx3.SEGM_SNODE = nd1;
							memo = idx3.SEGM_MEMO.Split('-');
							idx3.SEGM_NUMEL = memo.Length - 1;
						}

						// This runs only when the segment's start size exceeds the type 1 size at
						// the node, with both compared after Convert.ToInt32. If exactly one SIFS
						// entry sits on the node and its branch size equals the segment size, its
						// type code becomes its SIFS_REF_TYPECODE_SBORE value. With zero or
						// several entries, nothing changes.
						if (Convert.ToInt32(p.DPSIZE) > Convert.ToInt32(p.BPSIZE))
						{
							// check reducers disconnected
							var old_node = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == dum_node_ref);

							if (old_node.Count() == 1)
							{
								var q = old_node.FirstOrDefault();

								if (p.DPSIZE == q.SIFS_BR_PSIZE)
								{
									// change code from old node by new code
									var eq = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == q.SIFS_REF_NODE);

									foreach (var u in eq)
									{
										u.SIFS_REF_TYPECODE = q.SIFS_REF_TYPECODE_SBORE;
									}
								}
							}
						}

						break;
					}
				}
			} while (el_id > 0);

			// for avoiding gaps in pipes fill coordinates file with "end coordinates" of elements
			//
			FillForward:
			do
			{
				// coordinate to be added
				// 
				var query2 = from r1 in CII_EL_TBLs
							 join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
							 join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE into left_join_r3
							 from r3 in left_join_r3.DefaultIfEmpty()
							 where r3 == null
							 select new
							 { EL_TO = r1.EL_TO, EL_DX = r1.EL_DX, EL_DY = r1.EL_DY, EL_DZ = r1.EL_DZ, EL_REF_PSIZE = r1.EL_REF_PSIZE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z
							 };

				// Takes the first element whose start node has a coordinate and whose end node has
				// none. The end is placed at start plus offset, for example (0,0,0) plus (101,0,0)
				// gives (101,0,0), with the size taken from PSize_NPS_INCH. Only one node is added
				// per round because each addition changes what the query finds. Nodes that already
				// have coordinates are never moved.
				var coor2 = query2.FirstOrDefault();

				el_id = 0;
				if (coor2 != null)
				{
					// found coordinate to be added
					//
					el_id = 1;

					CII_COOR_TBLs.Add(new CII_COOR_TBL());
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = coor2.EL_TO;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = coor2.X1 + coor2.EL_DX;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = coor2.Y1 + coor2.EL_DY;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = coor2.Z1 + coor2.EL_DZ;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = coor2.EL_REF_PSIZE.PSize_NPS_INCH();
				}
			} while (el_id == 1);

			// for avoiding gaps in pipes fill coordinates file with "start coordinates" of elements
			//
			do
			{
				// coordinate to be added
				// 
				var query2 = from r1 in CII_EL_TBLs
							 join r2 in CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
							 join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE into left_join_r3
							 from r3 in left_join_r3.DefaultIfEmpty()
							 where r3 == null
							 select new
							 {
								 EL_FROM = r1.EL_FROM, EL_DX = r1.EL_DX, EL_DY = r1.EL_DY, EL_DZ = r1.EL_DZ, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z
							 };

				// Takes the first element whose end node has a coordinate and whose start node has
				// none, and places the start at end minus offset, without setting COOR_REF_PSIZEN.
				// After each addition it jumps back to FillForward so forward filling resumes from
				// the new node. The method ends only when both searches find nothing in turn, so
				// elements with no path to a placed node get no coordinates.
				var coor1 = query2.FirstOrDefault();

				el_id = 0;
				if (coor1 != null)
				{
					// found coordinate to be added
					//
					el_id = 1;

					CII_COOR_TBLs.Add(new CII_COOR_TBL());
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = coor1.EL_FROM;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = coor1.X1 - coor1.EL_DX;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = coor1.Y1 - coor1.EL_DY;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = coor1.Z1 - coor1.EL_DZ;
					goto FillForward;
				}
			} while (el_id == 1);

			return;
		}
		#endregion
	}
}

/*
 * Splits pipe elements next to certain segment start nodes by inserting a new node one length unit
 * from that node, then gives coordinates to every node that can be reached from one that already
 * has them. The first loop takes one qualifying node per pass. It edits the element list, records
 * the new node against the original one in the dummy table, and adjusts the segment memos, the
 * segment start node and the SIF type codes. Splitting runs before the coordinate fill, so new
 * nodes get coordinates in the same call. Both phases repeat until a pass changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;
using static RalleTro.Tools.MyFunctions;

namespace RalleTro.S_GenM
{
	public partial class SGenM
	{
		private void Add_Dummy_Nodes_Elements_M()
		{
			int iNode = 0;
			int eL_ID = 0;
			string[] sArr;
			int iID = 0;
			int dUM_NODE_REF = 0;
			bool bToward = false;
			int iAdded = 0;
			double dX = 0;
			double dY = 0;
			double dZ = 0;
			int iReftype = 0;
			int iNode1 = 0;

			// One millimetre expressed in the coordinate unit: 1/25.4 when working in inches,
			// otherwise 1.
			double uU = COOR_UNIT_L == Unit_Ls.inch ? 1.0 / 25.4 : 1.0;

			// The highest node number used by any element end or coordinate row; new nodes are
			// numbered above it.
			iNode = this.CII_EL_TBLs.Select(r => new { NODE = r.EL_FROM }).Union(this.CII_EL_TBLs.Select(r => new { NODE = r.EL_TO })).Union(this.CII_COOR_TBLs.Select(r => new { NODE = r.COOR_NODE })).Max(r => r.NODE);
			iID = this.CII_EL_TBLs.Max(r => r.EL_ID);

			// Each pass splits at most one node and then starts the search again. The dummy row it
			// adds removes that node from st3, so the loop ends once no candidate is left.
			do
			{
				eL_ID = 0;
				int[] ints = { 10, 11, 20, 21 };
				// Start and end nodes of header-type 01 segments, with the pipe size at that end;
				// their sizes are compared against the start size further down.
				var st9 = REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 01 || r.SEGM_HEADERTYPE == 01).Select(r => new { NODE = r.SEGM_SNODE, BPSIZE = r.SEGM_SPSIZE })
					.Union(REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 01 || r.SEGM_HEADERTYPE == 01).Select(r => new { NODE = r.SEGM_ENODE, BPSIZE = r.SEGM_EPSIZE }));

				// Candidates are start nodes of header-type 10, 11, 20 or 21 segments that are
				// also an end of a type-01 segment and the end of an element. The left join with
				// the dummy table drops nodes that already have a dummy node.
				var st3 =
				from r1 in this.REF_SEGM_TBLs.Where(r => ints.Contains(r.SEGM_HEADERTYPE))
				join r2 in st9 on r1.SEGM_SNODE equals r2.NODE
				join r3 in this.CII_EL_TBLs on r1.SEGM_SNODE equals r3.EL_TO
				join da in this.REF_DUMMY_TBLs on r1.SEGM_SNODE equals da.DUM_NODE_REF into daL
				from db in daL.DefaultIfEmpty()
				where db == null
				select new { SEGM_ID = r1.SEGM_ID, SEGM_SNODE = r1.SEGM_SNODE, SEGM_SVX = r1.SEGM_SVX, SEGM_SVY = r1.SEGM_SVY, SEGM_SVZ = r1.SEGM_SVZ, SEGM_SPSIZE = r1.SEGM_SPSIZE, BPSIZE = r2.BPSIZE, EL_ID = r3.EL_ID, EL_TO = r3.EL_TO, EL_DX = r3.EL_DX, EL_DY = r3.EL_DY, EL_DZ = r3.EL_DZ, EL_REF_VX = r3.EL_REF_VX, EL_REF_VY = r3.EL_REF_VY, EL_REF_VZ = r3.EL_REF_VZ };

				foreach (var s in st3)
				{
					dUM_NODE_REF = s.SEGM_SNODE;
					// The element is chosen only when its reference direction is nearly
					// perpendicular to the segment's start direction (absolute dot product below
					// 0.01).
					if (Math.Abs(s.EL_REF_VX * s.SEGM_SVX + s.EL_REF_VY * s.SEGM_SVY + s.EL_REF_VZ * s.SEGM_SVZ) < 0.01)
					{
						eL_ID = s.EL_ID;
						// The new element keeps the old delta minus one unit along the element's
						// own direction. With DX 100 and VX 1 in mm, it gets DX 99 and the old
						// element keeps DX 1.
						dX = s.EL_DX - s.EL_REF_VX * uU;
						dY = s.EL_DY - s.EL_REF_VY * uU;
						dZ = s.EL_DZ - s.EL_REF_VZ * uU;
					}
					if (eL_ID > 0)
					{
						// Node numbers step by 10, so with a maximum of 250 the first dummy node
						// is 260 and the next is 270.
						iNode = iNode + 10;
						iID += 1;
						CII_EL_TBL st8 = this.CII_EL_TBLs.Where(r => r.EL_ID == eL_ID).FirstOrDefault();
						if (st8 != null)
						{
							// The existing element keeps its ID but now runs from the new node to
							// the original end node over one unit of length.
							iReftype = st8.EL_FROM;
							iNode1 = iNode;
							st8.EL_FROM = iNode;
							st8.EL_DX = st8.EL_REF_VX * uU;
							st8.EL_DY = st8.EL_REF_VY * uU;
							st8.EL_DZ = st8.EL_REF_VZ * uU;
							// The copy takes the old start node and the remaining delta, ends at
							// the new node, and has all of its auxiliary references cleared.
							CII_EL_TBLs.Add(new CII_EL_TBL());
							CII_EL_TBL.CopyFieldValues(st8, CII_EL_TBLs[CII_EL_TBLs.Count - 1]);
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ID = iID; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FROM = iReftype; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_TO = iNode1; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DX = dX; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DY = dY; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DZ = dZ;
							CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_BENDAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_EJAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RESAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_DISAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FORAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_UNIAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_WINAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_OFFAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_ALLOWAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_INTERSAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_NNAMEAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = 0; CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_FLGAUX = 0;
						}
						// Other elements that leave the original element's end node are moved to
						// start at the new node.
						IEnumerable<CII_EL_TBL> st28 = CII_EL_TBLs.Where(r => r.EL_FROM == s.EL_TO && r.EL_ID != eL_ID);
						foreach (CII_EL_TBL r3 in st28)
						{
							r3.EL_FROM = iNode;
						}
						this.REF_DUMMY_TBLs.Add(new REF_DUMMY_TBL()); this.REF_DUMMY_TBLs[this.REF_DUMMY_TBLs.Count - 1].DUM_NODE_REF = dUM_NODE_REF; this.REF_DUMMY_TBLs[this.REF_DUMMY_TBLs.Count - 1].DUM_NODE = iNode; this.REF_DUMMY_TBLs[this.REF_DUMMY_TBLs.Count - 1].DUM_ELBOW = false; this.REF_DUMMY_TBLs[this.REF_DUMMY_TBLs.Count - 1].DUM_TOWARD = bToward;
						REF_SEGM_TBL st2 = this.REF_SEGM_TBLs.Where(r => r.SEGM_ENODE == dUM_NODE_REF).FirstOrDefault();
						// In the memo of the segment ending at the original node, the new node is
						// inserted just before it.
						if (st2 != null) st2.SEGM_MEMO = st2.SEGM_MEMO.Replace("-" + dUM_NODE_REF.ToString() + "-", "-" + iNode.ToString() + "-" + dUM_NODE_REF.ToString() + "-");
						ints = new int[] { 10, 11, 20, 21 };
						REF_SEGM_TBL st10 = this.REF_SEGM_TBLs.Where(r => r.SEGM_SNODE == dUM_NODE_REF && ints.Contains(r.SEGM_HEADERTYPE)).FirstOrDefault();
						if (st10 != null)
						{
							// Split gives one more piece than the memo has dashes, so NUMEL
							// becomes the dash count.
							st10.SEGM_MEMO = st10.SEGM_MEMO.Replace("-" + st10.SEGM_SNODE.ToString() + "-", "-" + iNode.ToString() + "-"); st10.SEGM_SNODE = iNode; sArr = st10.SEGM_MEMO.Split(new Char[] { '-' }); st10.SEGM_NUMEL = sArr.Length - 1;
						}
						// When the start size exceeds the branch size and exactly one SIF row
						// names the original node with a matching branch size, every SIF row for
						// that node takes the reduced-bore type code.
						if (Convert.ToInt32(s.SEGM_SPSIZE) > Convert.ToInt32(s.BPSIZE))
						{
							IEnumerable<CII_SIFS_TBL> qs = from r in CII_SIFS_TBLs where r.SIFS_REF_NODE == dUM_NODE_REF select r;
							if (qs.Count() == 1)
							{
								CII_SIFS_TBL rs = qs.FirstOrDefault();
								if (s.SEGM_SPSIZE == rs.SIFS_BR_PSIZE)
								{
									foreach (CII_SIFS_TBL rs2 in CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == rs.SIFS_REF_NODE))
									{
										rs2.SIFS_REF_TYPECODE = rs.SIFS_REF_TYPECODE_SBORE;
									}
								}
							}
						}
						// Ends this pass so that the outer loop queries the updated tables again.
						break;
					}
				}
			} while (eL_ID > 0);

			// Each pass adds one coordinate, for the first element whose start node has
			// coordinates and whose end node has none.
			FillForward:
			do
			{
				var st5 = (from r1 in CII_EL_TBLs
						   join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
						   join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE into r3L
						   from r4 in r3L.DefaultIfEmpty()
						   where r4 == null
						   select new { EL_TO = r1.EL_TO, EL_DX = r1.EL_DX, EL_DY = r1.EL_DY, EL_DZ = r1.EL_DZ, EL_REF_PSIZE = r1.EL_REF_PSIZE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z }).FirstOrDefault();
				iAdded = 0;
				if (st5 != null)
				{
					iAdded = 1;
					// End coordinate is the start coordinate plus the element delta, e.g. start X
					// 1000 with DX 99 gives X 1099.
					CII_COOR_TBLs.Add(new CII_COOR_TBL()); CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = st5.EL_TO; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = st5.X1 + st5.EL_DX; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = st5.Y1 + st5.EL_DY; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = st5.Z1 + st5.EL_DZ;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(st5.EL_REF_PSIZE);
				}
			} while (iAdded == 1);

			// Fills start nodes backwards by subtracting the delta from the end coordinate.
			do
			{
				var st6 = (from r1 in CII_EL_TBLs
						   join r2 in CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
						   join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE into r3L
						   from r4 in r3L.DefaultIfEmpty()
						   where r4 == null
						   select new { EL_FROM = r1.EL_FROM, EL_DX = r1.EL_DX, EL_DY = r1.EL_DY, EL_DZ = r1.EL_DZ, EL_REF_PSIZE = r1.EL_REF_PSIZE, X1 = r2.COOR_X, Y1 = r2.COOR_Y, Z1 = r2.COOR_Z }).FirstOrDefault();
				iAdded = 0;
				if (st6 != null)
				{
					iAdded = 1;
					CII_COOR_TBLs.Add(new CII_COOR_TBL()); CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = st6.EL_FROM; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = st6.X1 - st6.EL_DX; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = st6.Y1 - st6.EL_DY; CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = st6.Z1 - st6.EL_DZ;
					CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(st6.EL_REF_PSIZE);
					// A node reached backwards can open new forward paths, so the forward fill
					// runs again. The method returns only when neither direction adds a node.
					goto FillForward;
				}
			} while (iAdded == 1);
		}
	}
}

/*
 * Rebuilds PCF_SEGM_TBLs by splitting the elements of PCF_EL_TBLs into runs that start either at
 * branch elements of junction nodes or at free pipe ends. Each run is walked node by node: it
 * claims elements through EL_REF_SEGNO, flips elements so they point along the walk, and tracks
 * the smallest and largest size it meets. Elements left unclaimed go to the ring helpers until
 * every element carries a segment number. Start and end sizes are then reset from coordinate data
 * wherever an element with EL_REDAUX above zero touches those nodes. Empty runs are dropped,
 * SReport sorts the result, and a BackgroundWorker passed as sender can stop the work between
 * steps.
 */
using System;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Linq.Expressions;

namespace S_Gen
{
	public partial class SGen
	{
		public void TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(List<int> _juncNodes, object sender)
		{
			var memo = "";
			var segment_id = 0;
			var s_node = 0;
			var e_node = 0;
			var nps = "";
			var s_pipe = "";
			var e_pipe = "";
			var segment_type = 0;
			var etype = 0;
			var s_vx = 0.0;
			var s_vy = 0.0;
			var s_vz = 0.0;
			var loop = 0;
			String[] par_list;
			var _nps = "";
			var _od = 0.0;
			var ring = 0;
			var el_id = 0;
			var _fromnode = 0;
			var _tonode = 0;
			double _vx = 0.0, _vy = 0.0, _vz = 0.0;
			// Collects every bend's reference node and its nonzero extra nodes, for use only in
			// the final sort call; a node can appear more than once.
			var _bendNodes = new List<int> { };
			foreach (var bend in PCF_BEND_TBLs)
			{
				_bendNodes.Add(bend.BEND_REF_NODE);
				if (bend.BEND_NODE1 != 0) _bendNodes.Add(bend.BEND_NODE1);
				if (bend.BEND_NODE2 != 0) _bendNodes.Add(bend.BEND_NODE2);
				if (bend.BEND_NODE3 != 0) _bendNodes.Add(bend.BEND_NODE3);
			}
			// The table is cleared before the empty check, so with no elements the method returns
			// with PCF_SEGM_TBLs empty.
			PCF_SEGM_TBLs.Clear();
			// CALCOLO BRANCH
			if (PCF_EL_TBLs.Count == 0)
				return;
			// inizializzo le colonne
			var _ebranch = new List<int> { };
			// _ebranch and _branch are parallel lists: position i pairs a branch element id with
			// the junction node where it was found.
			var _branch = new List<int> { };
			foreach (var juncnode in _juncNodes)
			{
				// The widest element at the junction gives the reference direction; First throws
				// if no element has this node as an end, so every entry of _juncNodes must be an
				// element endpoint.
				var max_element = 
					PCF_EL_TBLs
					.Where(r => r.EL_FROM == juncnode || r.EL_TO == juncnode)
					.OrderByDescending(r => r.EL_OD)
					.First();
				_vx = max_element.EL_REF_VX; 
				_vy = max_element.EL_REF_VY; 
				_vz = max_element.EL_REF_VZ;
				// verifica se il vettore secondario è perpendicolare al vettore principale
				var primario_non_perpendicolare =
					PCF_EL_TBLs
					.Where(r => (r.EL_FROM == juncnode || r.EL_TO == juncnode) && r.EL_ID != max_element.EL_ID && Math.Abs(r.EL_REF_VX * _vx + r.EL_REF_VY * _vy + r.EL_REF_VZ * _vz) > 0.99)
					.FirstOrDefault();
				// If no other element at the node runs nearly parallel (|dot| above 0.99) to the
				// widest one, the first element at less than 0.8 to it supplies the reference
				// direction instead.
				if (primario_non_perpendicolare == null)
				{
					var secondario_non_perpendicolare =
						PCF_EL_TBLs
						.Where(r => (r.EL_FROM == juncnode || r.EL_TO == juncnode) && r.EL_ID != max_element.EL_ID && Math.Abs(r.EL_REF_VX * _vx + r.EL_REF_VY * _vy + r.EL_REF_VZ * _vz) < 0.8)
						.FirstOrDefault();
					if (secondario_non_perpendicolare != null)
					{
						_vx = secondario_non_perpendicolare.EL_REF_VX;
						_vy = secondario_non_perpendicolare.EL_REF_VY;
						_vz = secondario_non_perpendicolare.EL_REF_VZ;
					}
				}
				// Elements whose direction has |dot| below 0.8 against the reference are marked as
				// branches; an element reached from two junction nodes is listed twice, and
				// IndexOf below finds its first entry.
				var _ebranch_1 =
					PCF_EL_TBLs
					.Where(r => (r.EL_FROM == juncnode || r.EL_TO == juncnode) && Math.Abs(r.EL_REF_VX * _vx + r.EL_REF_VY * _vy + r.EL_REF_VZ * _vz) < 0.8);
				foreach (var element in _ebranch_1)
				{
					element.EL_REF_BRAN = 1;
					_ebranch.Add(element.EL_ID);
					_branch.Add(juncnode);
				}
			}
			segment_id = 0;
			segment_type = 1;
			var _branchElement =
				from elements in PCF_EL_TBLs
				where elements.EL_REF_BRAN == 1
				orderby elements.EL_ID
				select elements;
			// Each branch element opens a type 1 segment at its junction end; when the junction is
			// EL_TO, the start vector is negated and ReverseElement_C2PCF is called for that
			// element.
			foreach (var seg in _branchElement)
			{
				segment_id ++;
				PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segment_id;
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = segment_type;
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = seg.EL_REF_PSIZE;
				var _eSegment = _branch[_ebranch.IndexOf(seg.EL_ID)];
				if (seg.EL_FROM == _eSegment)
				{
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = seg.EL_FROM;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = seg.EL_REF_VX;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = seg.EL_REF_VY;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = seg.EL_REF_VZ;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + seg.EL_FROM + "-";
				}
				else
				{
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = seg.EL_TO;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = (-1) * seg.EL_REF_VX;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = (-1) * seg.EL_REF_VY;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = (-1) * seg.EL_REF_VZ;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + seg.EL_TO + "-";
					ReverseElement_C2PCF(seg.EL_ID);
				}
			}
			// sender must be null or a BackgroundWorker: any other object makes the as cast null,
			// and reading CancellationPending then throws.
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			segment_type = 0;
			// Union drops only identical (id, node) pairs, so a node shared by two elements
			// appears twice and fails the single-count test below; a node with one pair is a free
			// end.
			var _allnodebranch =
				(from r in PCF_EL_TBLs
				 select new
				 {
					 r.EL_ID,
					 node = r.EL_FROM
				 })
				.Union(from r in PCF_EL_TBLs
					   select new
					   {
						   r.EL_ID,
						   node = r.EL_TO
					   });
			var _end_seg =
				from r in _allnodebranch
				group r by r.node into gr
				where gr.Count() == 1
				select new
				{
					node = gr.Key,
					el_id = gr.Min(r1 => r1.EL_ID)
				};
			var _dend =
				from _ in _end_seg
				join el in PCF_EL_TBLs on _.el_id equals el.EL_ID
				orderby _.el_id
				select new
				{
					_.el_id,
					_.node,
					el.EL_FROM,
					el.EL_TO,
					el.EL_REF_VX,
					el.EL_REF_VY,
					el.EL_REF_VZ,
					el.EL_REF_PSIZE
				};
			// Each free end opens a type 0 segment with the same orientation rule as branch
			// starts; the SEGM_ID set in the else branch repeats the value already assigned.
			foreach (var _end in _dend)
			{
				segment_id ++;
				PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segment_id;
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = segment_type;
				PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = _end.EL_REF_PSIZE;
				if (_end.node == _end.EL_FROM)
				{
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = _end.EL_FROM;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = _end.EL_REF_VX;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = _end.EL_REF_VY;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = _end.EL_REF_VZ;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + _end.EL_FROM + "-";
				}
				else
				{
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = segment_id;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = _end.EL_TO;
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = _end.EL_REF_VX * (-1);
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = _end.EL_REF_VY * (-1);
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = _end.EL_REF_VZ * (-1);
					PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + _end.EL_TO + "-";
					ReverseElement_C2PCF(_end.el_id);
				}
			}
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			// Branch segments (type 1) are walked before free-end segments, so branch runs claim
			// shared elements first and a later free-end start may find nothing left.
			var _psegment =
				(from r in PCF_SEGM_TBLs
				 orderby r.SEGM_STYPE descending, r.SEGM_ID
				 select r);
			foreach (var _segment in _psegment)
			{
				s_node = _segment.SEGM_SNODE;
				memo = _segment.SEGM_MEMO;
				segment_id = _segment.SEGM_ID;
				s_vx = _segment.SEGM_SVX;
				s_vy = _segment.SEGM_SVY;
				s_vz = _segment.SEGM_SVZ;
				s_pipe = _segment.SEGM_SPSIZE;
				e_pipe = _segment.SEGM_SPSIZE;
                // Each pass looks at unclaimed elements touching the current node; setting s_node
                // to 0 ends the walk, and etype records how it ended.
                while (s_node != 0)
				{
					if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
						return;
					var _el =
						from elements in PCF_EL_TBLs
						where elements.EL_REF_SEGNO == 0 && (elements.EL_FROM == s_node || elements.EL_TO == s_node)
						orderby elements.EL_ID
						select elements;
					// With one candidate the walk follows it whatever its direction, so bends
					// continue the run.
					if (_el.Count() == 1)
					{
						var _el_1 = _el.FirstOrDefault();
						nps = _el_1.EL_REF_PSIZE;
						// Sizes are strings compared as integers, so they must parse with
						// Convert.ToInt32; s_pipe keeps the minimum and e_pipe the maximum, and
						// both start from the segment's start size.
						if (Convert.ToInt32(nps) < Convert.ToInt32(s_pipe))
						{
							s_pipe = nps;
						}
						else
						{
							if (Convert.ToInt32(nps) > Convert.ToInt32(e_pipe))
							{
								e_pipe = nps;
							}
						}
						// When the element arrives with EL_TO at the current node, it is flipped
						// in place (ends swapped, DX/DY/DZ and the vector negated), so every
						// claimed element points along the walk.
						if (_el_1.EL_TO != s_node)
						{
							memo += _el_1.EL_TO + "-";
							s_node = _el_1.EL_TO;
							s_vx = _el_1.EL_REF_VX;
							s_vy = _el_1.EL_REF_VY;
							s_vz = _el_1.EL_REF_VZ;
							_el_1.EL_REF_SEGNO = segment_id;
							e_node = s_node;
						}
						else
						{
							memo += _el_1.EL_FROM + "-";
							s_node = _el_1.EL_FROM;
							s_vx = _el_1.EL_REF_VX * (-1);
							s_vy = _el_1.EL_REF_VY * (-1);
							s_vz = _el_1.EL_REF_VZ * (-1);
							_el_1.EL_REF_SEGNO = segment_id;
							_el_1.EL_FROM = _el_1.EL_TO;
							_el_1.EL_TO = s_node;
							_el_1.EL_DX = _el_1.EL_DX * (-1);
							_el_1.EL_DY = _el_1.EL_DY * (-1);
							_el_1.EL_DZ = _el_1.EL_DZ * (-1);
							_el_1.EL_REF_VX = _el_1.EL_REF_VX * (-1);
							_el_1.EL_REF_VY = _el_1.EL_REF_VY * (-1);
							_el_1.EL_REF_VZ = _el_1.EL_REF_VZ * (-1);
							e_node = s_node;
						}
						if (_el_1.EL_REF_BRAN == 1)
						{
							// memo holds the walked nodes as -a-b-c-, so Split gives the node
							// count plus two parts. For example, -10-20-30- yields 5 parts and
							// Length - 1 = 4, meaning two elements were walked, and the run stops
							// at this branch element with etype 1.
							par_list = memo.Split(new Char[] { '-' });
							if (par_list.Length - 1 >= 4)
							{
								s_node = 0;
								etype = 1;
							}
							else
							{
								if (par_list.Length - 1 == 3)
								{
									// After a single element (Length - 1 == 3) that joins two
									// junction nodes, the run continues only if an unclaimed
									// element at the new node is nearly parallel (|dot| above
									// 0.99) to it.
									if (_juncNodes.Contains(par_list[1].ToInt32()) && _juncNodes.Contains(par_list[2].ToInt32()))
									{
										var _el_2 =
											PCF_EL_TBLs
											.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == s_node || r.EL_TO == s_node) && Math.Abs(r.EL_REF_VX * _el_1.EL_REF_VX + r.EL_REF_VY * _el_1.EL_REF_VY + r.EL_REF_VZ * _el_1.EL_REF_VZ) > 0.99)
											.FirstOrDefault();
										if (_el_2 == null)
										{ 
											s_node = 0;
											etype = 1;
										}
									}
								}
							}
						}
					}
					else
					{
						// With several candidates, only one nearly collinear with the travel
						// direction continues the run: a dot above 0.99 moves to its EL_TO, and a
						// dot below -0.99 moves to its EL_FROM and flips it.
						if (_el.Count() > 1)
						{
							foreach (var _el_1 in _el)
							{
								if ((s_vx * _el_1.EL_REF_VX + s_vy * _el_1.EL_REF_VY + s_vz * _el_1.EL_REF_VZ) > (0.99))
								{
									nps = _el_1.EL_REF_PSIZE;
									if (Convert.ToInt32(nps) < Convert.ToInt32(s_pipe))
									{
										s_pipe = nps;
									}
									else
									{
										if (Convert.ToInt32(nps) > Convert.ToInt32(e_pipe))
										{
											e_pipe = nps;
										}
									}
									memo += _el_1.EL_TO + "-";
									e_node = _el_1.EL_TO;
									s_node = _el_1.EL_TO;
									s_vx = _el_1.EL_REF_VX;
									s_vy = _el_1.EL_REF_VY;
									s_vz = _el_1.EL_REF_VZ;
									_el_1.EL_REF_SEGNO = segment_id;
									break;
								}
								else
									if ((s_vx * _el_1.EL_REF_VX + s_vy * _el_1.EL_REF_VY + s_vz * _el_1.EL_REF_VZ) < (-0.99))
								{
									nps = _el_1.EL_REF_PSIZE;
									if (Convert.ToInt32(nps) < Convert.ToInt32(s_pipe))
									{
										s_pipe = nps;
									}
									else
									{
										if (Convert.ToInt32(nps) > Convert.ToInt32(e_pipe))
										{
											e_pipe = nps;
										}
									}
									memo += _el_1.EL_FROM + "-";
									e_node = _el_1.EL_FROM;
									s_node = _el_1.EL_FROM;
									s_vx = _el_1.EL_REF_VX * (-1);
									s_vy = _el_1.EL_REF_VY * (-1);
									s_vz = _el_1.EL_REF_VZ * (-1);
									_el_1.EL_REF_SEGNO = segment_id;
									_el_1.EL_FROM = _el_1.EL_TO;
									_el_1.EL_TO = s_node;
									_el_1.EL_DX = _el_1.EL_DX * (-1);
									_el_1.EL_DY = _el_1.EL_DY * (-1);
									_el_1.EL_DZ = _el_1.EL_DZ * (-1);
									_el_1.EL_REF_VX = _el_1.EL_REF_VX * (-1);
									_el_1.EL_REF_VY = _el_1.EL_REF_VY * (-1);
									_el_1.EL_REF_VZ = _el_1.EL_REF_VZ * (-1);
									break;
								}									
								else
								{
									// A candidate off the line sets the stop values but does not
									// break, so a later aligned candidate in the same list still
									// continues the walk.
									s_node = 0;
									etype = 1;
								}
							}
						}
						else
						{
							// No unclaimed element left at the node means a dead end, recorded as
							// etype 0.
							if (_el.Count() == 0)
							{
								e_node = s_node;
								s_node = 0;
								etype = 0;
							}
						}
					}
				}
				// The end vector is the last travel direction, and SEGM_EPSIZE takes nps, the size
				// of the most recently walked element.
				_segment.SEGM_ENODE = e_node;
				_segment.SEGM_MEMO = memo;
				_segment.SEGM_EVX = s_vx;
				_segment.SEGM_EVY = s_vy;
				_segment.SEGM_EVZ = s_vz;
				_segment.SEGM_ETYPE = etype;
				_segment.SEGM_EPSIZE = nps;
				_segment.SEGM_MINPSIZE = s_pipe;
				_segment.SEGM_MAXPSIZE = e_pipe;
			}
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			//************************************************************************
			// RIPASSO
			//************************************************************************
			do
			{
				if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
					return;
				// Elements still unclaimed were not reached from any start; the loop ends only
				// when none has EL_REF_SEGNO 0, so each pass must get at least one element claimed
				// through the two ring calls.
				var _RP =
					from r in PCF_EL_TBLs
					where r.EL_REF_SEGNO == 0
					orderby r.EL_ID
					select r;
				if (_RP.Count() > 0)
				{
					loop = 0;
					FIND_START_RING_C2PCF(_juncNodes, ref el_id, ref _fromnode, ref _tonode, ref nps, ref _vx, ref _vy, ref _vz);
					NEWSEGMENTS_RING_C2PCF(el_id, _fromnode, _tonode, nps, _vx, _vy, _vz, ref segment_id, ref ring);
					// When ring is 1, the starting element el_id is given the segment number held
					// in segment_id after the call.
					if (ring == 1)
					{
						var _reseg =
							from elements in PCF_EL_TBLs
							where elements.EL_ID == el_id
							select elements;
						foreach (var r3 in _reseg) { r3.EL_REF_SEGNO = segment_id; }
					}
				}
				else
				{
					loop = 1;
				}
			}
			while(loop == 0);
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			// For type 0 segments, a start node touched by an element with EL_REDAUX above zero
			// gets its start size recomputed from COOR_REF_PSIZEN; the cross join can repeat a
			// segment once per such element, and repeated rows recompute the same value.
			var _key1 =
			from r1 in PCF_SEGM_TBLs
			from r2 in PCF_EL_TBLs
			where r1.SEGM_STYPE == 0
			&& r2.EL_REDAUX > 0
			select new
			{
				r1,
				r2
			};
			var _step =
				from _ in _key1
				where _.r1.SEGM_SNODE == _.r2.EL_FROM || _.r1.SEGM_SNODE == _.r2.EL_TO
				select new
				{
					_.r1.SEGM_ID,
					_.r1.SEGM_SNODE,
					_.r1.SEGM_SPSIZE
				};
			var key2 =
				from r1 in _step
				join r2 in PCF_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
				orderby r1.SEGM_ID
				select new
				{
					r1.SEGM_ID,
					r1.SEGM_SNODE,
					r1.SEGM_SPSIZE,
					r2.COOR_REF_PSIZEN
				};
				foreach (var _ in key2)
				{
					// A coordinate size of -1 is passed through as "-1"; any other value is
					// formatted to four decimals, run through ODfromNPS and back through NPSFROMOD
					// in millimetres, and then PSize gives the segment size text.
					if (_.COOR_REF_PSIZEN == -1)
						nps = "-1";
					else
					{
						_od = Convert.ToDouble(_.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
						_nps = _od.NPSFROMOD(Unit_Ls.mm.ToString());
						nps = _nps.PSize();
					}
					if (_.SEGM_SPSIZE != nps)
					{
						var _ref_segm =
							from _ref_segments in PCF_SEGM_TBLs
							where _ref_segments.SEGM_ID == _.SEGM_ID
							select _ref_segments;
						foreach (var r1 in _ref_segm)
						{
							r1.SEGM_SPSIZE = nps;
						}
					}
				}
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			// The same correction applies to the end size of segments whose walk ended at a dead
			// end (SEGM_ETYPE 0) with such an element at SEGM_ENODE.
			var _key1_1 =
				from r1 in PCF_SEGM_TBLs
				from r2 in PCF_EL_TBLs
				where r1.SEGM_ETYPE == 0
				&& r2.EL_REDAUX > 0
				select new
				{
					r1,
					r2
				};
			var _vadd =
				from _ in _key1_1
				where _.r1.SEGM_ENODE == _.r2.EL_FROM || _.r1.SEGM_ENODE == _.r2.EL_TO
				select new
				{
					_.r1.SEGM_ID,
					_.r1.SEGM_ENODE,
					_.r1.SEGM_EPSIZE
				};
			var _key2_1 =
				from r1 in _vadd
				join r2 in PCF_COOR_TBLs on r1.SEGM_ENODE equals r2.COOR_NODE
				orderby r1.SEGM_ID
				select new
				{
					r1.SEGM_ID,
					r1.SEGM_ENODE,
					r1.SEGM_EPSIZE,
					r2.COOR_REF_PSIZEN
				};
			foreach (var _ in _key2_1)
			{
				if (_.COOR_REF_PSIZEN == -1)
					nps = "-1";
				else
				{
					_od = Convert.ToDouble(_.COOR_REF_PSIZEN.ToString("0.0000").ODfromNPS());
					_nps = _od.NPSFROMOD("mm");
					nps = _nps.PSize();
				}
				if (_.SEGM_EPSIZE != nps)
				{
					var _ref_segm =
						from _ref_segments in PCF_SEGM_TBLs
						where _ref_segments.SEGM_ID == _.SEGM_ID
						select _ref_segments;
					foreach (var r1 in _ref_segm)
					{
						r1.SEGM_EPSIZE = nps;
					}
				}
			}
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			var _psegm =
				from r in PCF_SEGM_TBLs
				orderby r.SEGM_SPSIZE descending, r.SEGM_NUMEL
				select r;
			// SEGM_NUMEL is the element count taken from the memo: -10-20-30- splits into 5 parts,
			// and minus 3 gives 2; each row uses only its own memo, so the ordering does not
			// change the counts.
			foreach (var r in _psegm)
			{
				par_list = r.SEGM_MEMO.Split(new Char[] { '-' });
				r.SEGM_NUMEL = par_list.Length - 3;
			}
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			// Segments with no elements are removed before sorting, for example a free-end start
			// whose only element a branch walk had already claimed (memo -n-, count 0).
			PCF_SEGM_TBLs.RemoveAll(r => r.SEGM_NUMEL == 0);
			if (sender != null && (sender as BackgroundWorker).CancellationPending == true)
				return;
			// The final sort receives the distinct restraint nodes from CII_REST_TBLs, the
			// junction and bend node lists, and Segment_Reverse_C2PCF.
			SReport.Segments_SEGM_SORT2_C2PCF(PCF_SEGM_TBLs, PCF_COOR_TBLs, PCF_BEND_TBLs, CII_REST_TBLs.Select(r => r.REST_NODE).Distinct().ToList(),
				_juncNodes, _bendNodes, Segment_Reverse_C2PCF);
		}
	}
}

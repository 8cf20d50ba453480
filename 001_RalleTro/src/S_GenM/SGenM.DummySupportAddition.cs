#pragma warning disable CA1416
using RalleTro.Extensions;
using RalleTro.Tools;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.S_GenM
{
     public partial class SGenM
     {

          /// <summary>
          /// Takes no arguments and returns nothing, because every input and result lives in the
          /// class tables. It returns early only when no segment is left after the tee-dummy
          /// duplicates are removed. That early return also skips the user dummies and all later
          /// clean-up.
          /// </summary>
          public void Process_For_Dummy_Support_Addition_M()
          {
               string[] divStr;

               // j is reused as a counter by several loops below. Each loop resets it before use,
               // and the sort step also uses it as a memo index.
               int j = 0;
               int flip = 0;
               // pos is incremented for each user-dummy host found. It is later overwritten with
               // the memo position of a dummy's start node when sort numbers are computed.
               int pos = 0;
               // segMemo holds a dash-delimited node list such as -100-110-120-. The substring
               // tests below wrap a node in dashes so that 10 does not match inside 100.
               string segMemo = "";
               int dummyNode = 0;
               int maxSort = 0;
               int nodeBefore = 0;
               int nodeAfter = 0;
               int segId = 0;
               int elId = 0;
               double vX = 0;
               double vY = 0;
               double vZ = 0;
               string dummyClass = "";
               int sortNo = 0;
               string unitL = "";
               bool hasAux = false;
               bool addHalfOd = false;
               // offset is only passed in by-user mode 1, and it is zero unless addHalfOd is set.
               double offset = 0;
               double fact1;

               // Scratch list of segment ids (and once of SIF node numbers) to delete in bulk with
               // RemoveAll. It is cleared before each use.
               List<int> ints = new List<int>();

               // Whether mode 1 user dummies get a half-OD offset depends only on the licensed
               // company value.
               if (MyLicense.Company == Companies.GARNEMEX)
               {
                    addHalfOd = true;
               }
               else
               {
                    addHalfOd = false;
               }

               // Finds the length unit used by the most elements. OrderByDescending is stable, so
               // on a tie the unit seen first wins. The result is only handed to the user-dummy
               // element builder.
               var rsm = CII_EL_TBLs
                    .GroupBy(r => r.EL_UNIT_L)
                    .OrderByDescending(g => g.Count())
                    .Select(g => new { EL_UNIT_L = g.Key })
                    .FirstOrDefault();
               // rsm is null only when there are no elements, in which case unitL stays empty.
               if (rsm != null)
               {
                    unitL = rsm.EL_UNIT_L;
               }

               // -------------------
               // remove duplicate sifs
               // -------------------
               var rs = CII_SIFS_TBLs
                    .GroupBy(r => r.SIFS_REF_NODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SIFS_REF_NODE = g.Key });

               // GroupBy buffers the SIF list when this loop starts, so the removals inside it do
               // not disturb the enumeration. Example: node 500 with entries of OD 8, 8 and 4
               // loses both OD 8 entries and keeps the OD 4 one.
               foreach (var rs1 in rs)
               {
                    // The sort is stable, so among entries tying on the largest OD, the first in
                    // list order is chosen. That entry is the one kept when every entry at the
                    // node shares one OD.
                    CII_SIFS_TBL rs1L = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == rs1.SIFS_REF_NODE)
                                                    .OrderByDescending(r => r.SIFS_BR_OD)
                                                    .FirstOrDefault();

                    if (rs1L != null)
                    {
                         // All entries at the node with the largest branch OD are removed,
                         // including ties, so the smaller ones remain. If every entry at a node
                         // has the same OD, one remains.
                         if (CII_SIFS_TBLs.Any(r => r.SIFS_REF_NODE == rs1.SIFS_REF_NODE && r.SIFS_BR_OD != rs1L.SIFS_BR_OD))
                         {
                              CII_SIFS_TBLs.RemoveAll(r => r.SIFS_REF_NODE == rs1.SIFS_REF_NODE && r.SIFS_BR_OD == rs1L.SIFS_BR_OD);
                         }
                         else
                         {
                              // Here every entry has the same OD, so the test by reference removes
                              // all rows at the node except the chosen one.
                              CII_SIFS_TBLs.RemoveAll(r => r.SIFS_REF_NODE == rs1.SIFS_REF_NODE && r != rs1L);
                         }
                    }
               }

               // Selects available segments of at most four elements whose start or end node is
               // one below a multiple of ten, such as 109 or 219. When both ends qualify, the
               // start node decides and no reversal happens.
               var fs = REF_SEGM_TBLs
                    .Where(r => r.SEGM_REF_AVAIL == true && ((r.SEGM_SNODE + 1) % 10 == 0 ||
                         (r.SEGM_ENODE + 1) % 10 == 0) &&
                         r.SEGM_NUMEL <= 4);

               foreach (var f in fs)
               {
                    // Example: SNODE 109 gives dummyNode 110 and no reversal. SNODE 100 with ENODE
                    // 119 gives 120, and Segment_Reverse_M is called with this segment's id.
                    if ((f.SEGM_SNODE + 1) % 10 == 0)
                    {
                         dummyNode = f.SEGM_SNODE + 1;
                    }
                    else
                    {
                         dummyNode = f.SEGM_ENODE + 1;
                         Segment_Reverse_M(f.SEGM_ID);
                    }

                    segMemo = f.SEGM_MEMO;

                    // Takes every element whose two end nodes both appear in the segment memo, and
                    // marks it as a dummy through its line number and area.
                    var gs = CII_EL_TBLs.Where(r => segMemo.Contains("-" + r.EL_FROM.ToString() + "-") &&
                         segMemo.Contains("-" + r.EL_TO.ToString() + "-"));
                    foreach (var l1 in gs)
                    {
                         l1.EL_REF_LINENO = "_DUM-DUM";
                         l1.EL_REF_AREA = "DUMMY";
                    }

                    // Header type 9 marks a dummy segment; the host lookups further down find its
                    // host through SNODE plus one.
                    f.SEGM_HEADERTYPE = 9;
               }

               // Candidates are available, header type 0, at most three elements, with start and
               // end directions nearly parallel or opposite (absolute dot product above 0.99 for
               // unit vectors). Each appears twice: with its start node as F and with its end node
               // as B. Union compares the anonymous values, so the differing DIR keeps both rows.
               var DSegments = REF_SEGM_TBLs
                    .Where(r => r.SEGM_REF_AVAIL == true && r.SEGM_NUMEL <= 3 &&
                         (r.SEGM_HEADERTYPE == 0) &&
                         Math.Abs(r.SEGM_SVX * r.SEGM_EVX +
                              r.SEGM_SVY * r.SEGM_EVY +
                              r.SEGM_SVZ * r.SEGM_EVZ) > 0.99)
                    .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE, r.SEGM_MEMO, r.SEGM_REF_AVAIL, DIR = "F" })
                    .Union(REF_SEGM_TBLs
                         .Where(r => r.SEGM_REF_AVAIL == true && r.SEGM_NUMEL <= 3 &&
                              (r.SEGM_HEADERTYPE == 0) &&
                              Math.Abs(r.SEGM_SVX * r.SEGM_EVX +
                                   r.SEGM_SVY * r.SEGM_EVY +
                                   r.SEGM_SVZ * r.SEGM_EVZ) > 0.99)
                         .Select(r => new { r.SEGM_ID, NODE = r.SEGM_ENODE, r.SEGM_MEMO, r.SEGM_REF_AVAIL, DIR = "B" }));

               // Keeps candidates whose node has a coordinate (inner join) and whose segment has
               // no element with EL_RBAUX or EL_REDAUX above zero. The group join with
               // DefaultIfEmpty and the null test forms a left anti-join.
               var smm = from r1 in DSegments
                         join r2 in CII_COOR_TBLs on r1.NODE equals r2.COOR_NODE
                         join r3 in CII_EL_TBLs
                              .Where(r => r.EL_RBAUX > 0 || r.EL_REDAUX > 0)
                              .Select(r => new { r.EL_REF_SEGNO }).Distinct()
                              on r1.SEGM_ID equals r3.EL_REF_SEGNO into rs3L
                         from r3 in rs3L.DefaultIfEmpty()
                         where r3 == null
                         select new
                         {
                              r1.SEGM_ID,
                              r1.SEGM_MEMO,
                              r1.NODE,
                              r1.DIR,
                              r2.COOR_X,
                              r2.COOR_Y,
                              r2.COOR_Z,
                              r2.COOR_REF_PSIZEN
                         };
               j = smm.Count();

               foreach (var xj in smm)
               {
                    switch (COOR_UNIT_L)
                    {
                         case Unit_Ls.inch:
                              fact1 = 0.99;
                              break;
                         default:
                              fact1 = 25.4;
                              break;
                    }
                    // Converts the memo to its node numbers so that fittings on any node of the
                    // segment are found.
                    var segNodes = xj.SEGM_MEMO.Split2("-")
                         .Select(r => r.ToInt32())
                         .ToList();
                    // Bends are tagged B and SIFs T. Union drops repeated node and type pairs, so
                    // two bend rows at one node count once, while a node carrying both a bend and
                    // a SIF yields two rows.
                    var fittingNodes = CII_BEND_TBLs
                         .Where(r => segNodes.Contains(r.BEND_REF_NODE))
                         .Select(r => new { NODE2 = r.BEND_REF_NODE, TYPE = "B" })
                         .Union(CII_SIFS_TBLs
                              .Where(r => segNodes.Contains(r.SIFS_REF_NODE))
                              .Select(r => new { NODE2 = r.SIFS_REF_NODE, TYPE = "T" }));
                    // Only fittings whose node has a coordinate row are counted.
                    var segFittings = CII_COOR_TBLs
                              .Where(r1 => segNodes.Contains(r1.COOR_NODE))
                         .Join(fittingNodes,
                              r1 => r1.COOR_NODE, r2 => r2.NODE2,
                              (r1, r2) => new { r2.NODE2, r2.TYPE });
                    // The segment is reworked only when it holds exactly one fitting; none or
                    // several leave it unchanged.
                    if (segFittings.Count() == 1)
                    {
                         var fitting = segFittings.FirstOrDefault();
                         segMemo = xj.SEGM_MEMO;
                         nodeBefore = xj.NODE;
                         if (fitting.TYPE == "B")
                         {
                              // For a bend the new node sits one below the bend node, so a bend at
                              // 120 gives 119. A tee keeps its own node number.
                              nodeAfter = fitting.NODE2 - 1;
                         }
                         else
                         {
                              nodeAfter = fitting.NODE2;
                         }

                         // Splitting -100-110-120- gives an empty string before and after the
                         // nodes, so index 1 is the first node and Length-2 the last. F takes the
                         // first element of the memo, B the last.
                         divStr = segMemo.Split('-');
                         var firstEls = CII_EL_TBLs.Select(r => r);
                         if (xj.DIR == "F")
                         {
                              firstEls = firstEls.Where(r => r.EL_FROM == Convert.ToInt32(divStr[1]) &&
                                   r.EL_TO == Convert.ToInt32(divStr[2]));
                         }
                         else
                         {
                              firstEls = firstEls.Where(r => r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 3]) &&
                                   r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 2]));
                         }
                         // Zero or several matching elements leave elements and restraints as they
                         // are; the segment rename below still runs.
                         if (firstEls.Count() == 1)
                         {
                              var el = firstEls.First();

                              // F rows start at the segment start, so the element's from node is
                              // the dummy node; B rows match its to node. Restraints on the dummy
                              // node move to the element's other end and get REST_MCOMP_TYPE 1,
                              // then that end is rewired to nodeAfter. Example F: memo
                              // -100-110-120- with a bend at 120 gives nodeAfter 119. Element
                              // 100-110 becomes 119-110, and restraints at 100 move to 110.
                              if (el.EL_FROM == nodeBefore)
                              {
                                   var rests = REF_REST_TBLs.Where(r => r.REST_NODE == el.EL_FROM);
                                   foreach (var v in rests)
                                   {
                                        v.REST_MCOMP_TYPE = 1;
                                        v.REST_NODE = el.EL_TO;
                                   }
                                   el.EL_FROM = nodeAfter;
                              }
                              else
                              {
                                   var rests = REF_REST_TBLs.Where(r => r.REST_NODE == el.EL_TO);
                                   foreach (var v in rests)
                                   {
                                        v.REST_MCOMP_TYPE = 1;
                                        v.REST_NODE = el.EL_FROM;
                                   }
                                   el.EL_TO = nodeAfter;
                              }
                         }

                         // B rows reach Segment_Reverse_M only after the element and restraint
                         // rewiring, which used the memo as it was.
                         if (xj.DIR == "B")
                         {
                              Segment_Reverse_M(xj.SEGM_ID);
                         }

                         // The segment starting at the old node gets nodeAfter as its start in
                         // both memo and SNODE. It becomes header type 9 for a bend or 10 for a
                         // tee. With zero or several such segments nothing is renamed, and segMemo
                         // is cleared so no elements are relabelled.
                         var nextSegs = REF_SEGM_TBLs.Where(r => r.SEGM_SNODE == nodeBefore);
                         if (nextSegs.Count() == 1)
                         {
                              var nextSeg = nextSegs.FirstOrDefault();
                              segMemo = nextSeg.SEGM_MEMO.Replace("-" + nextSeg.SEGM_SNODE.ToString() +
                                   "-", "-" + nodeAfter.ToString() + "-");
                              nextSeg.SEGM_MEMO = segMemo;
                              nextSeg.SEGM_SNODE = nodeAfter;
                              if (fitting.TYPE == "B")
                              {
                                   nextSeg.SEGM_HEADERTYPE = 9;
                              }
                              else
                              {
                                   nextSeg.SEGM_HEADERTYPE = 10;
                              }
                         }
                         else
                         {
                              segMemo = "";
                         }

                         // Uses the rewritten memo, so elements already moved to nodeAfter are
                         // matched.
                         if (segMemo != "")
                         {
                              var dummyEls = CII_EL_TBLs
                                   .Where(r => segMemo.Contains("-" + r.EL_FROM.ToString() + "-") && segMemo.Contains("-" + r.EL_TO.ToString() + "-"));
                              foreach (var q1 in dummyEls)
                              {
                                   q1.EL_REF_LINENO = "_DUM-DUM";
                                   q1.EL_REF_AREA = "DUMMY";
                              }
                         }

                         if (fitting.TYPE == "B")
                         {
                              // First cannot fail here, because the bend was only counted when its
                              // node has a coordinate. The new node nodeAfter gets a copy of the
                              // bend node's position and size, so both numbers sit on one point.
                              var coor = CII_COOR_TBLs.Where(r => r.COOR_NODE == nodeAfter + 1).First();

                              // The new row is appended and then filled through the last index.
                              CII_COOR_TBLs.Add(new CII_COOR_TBL());
                              CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = nodeAfter;
                              CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = coor.COOR_X;
                              CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = coor.COOR_Y;
                              CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = coor.COOR_Z;
                              CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = coor.COOR_REF_PSIZEN;
                         }
                    }
               }

               //------------
               var sifNodes = CII_SIFS_TBLs.Select(r => new { r.SIFS_REF_NODE }).Distinct();
               // Selects short straight main segments (header 1 or 2, ETYPE 0, at most two
               // elements) whose start node carries a SIF. The Y test is signed, so a start
               // direction of (0,-1,0) passes and (0,1,0) does not.
               var smD = REF_SEGM_TBLs
                    .Where(r1 => r1.SEGM_NUMEL <= 2 &&
                         (r1.SEGM_HEADERTYPE == 1 || r1.SEGM_HEADERTYPE == 2) &&
                         (r1.SEGM_ETYPE == 0 && Math.Abs(r1.SEGM_SVX * r1.SEGM_EVX +
                         r1.SEGM_SVY * r1.SEGM_EVY +
                         r1.SEGM_SVZ * r1.SEGM_EVZ) > 0.99) &&
                         r1.SEGM_SVY < 0.1)
                    .Join(sifNodes, r1 => r1.SEGM_SNODE, r2 => r2.SIFS_REF_NODE,
                         (r1, r2) => new { r1.SEGM_ID, r1.SEGM_MEMO, SEGM_SNODE = r2.SIFS_REF_NODE });

               foreach (var sm in smD)
               {
                    segMemo = sm.SEGM_MEMO;
                    hasAux = false;
                    // A segment with any element having EL_RBAUX above zero is left alone.
                    var auxEl = CII_EL_TBLs
                         .Where(r => r.EL_RBAUX > 0 && segMemo.Contains("-" + r.EL_FROM.ToString() + "-") && segMemo.Contains("-" + r.EL_TO.ToString() + "-"))
                         .FirstOrDefault();
                    if (auxEl != null)
                    {
                         hasAux = true;
                    }

                    if (hasAux == false)
                    {
                         divStr = segMemo.Split('-');

                         var segRests = REF_REST_TBLs
                              .Where(r => segMemo.Contains("-" + r.REST_NODE.ToString() + "-"));
                         // Nothing changes unless the segment carries a restraint. Each restraint
                         // on it gets REST_MCOMP_TYPE 1. One on the first memo node moves to the
                         // second, for example from 300 to 305 in -300-305-.
                         if (segRests.Count() > 0)
                         {
                              foreach (var rest in segRests)
                              {
                                   if (rest.REST_NODE == Convert.ToInt32(divStr[1]))
                                   {
                                        rest.REST_NODE = Convert.ToInt32(divStr[2]);
                                   }

                                   rest.REST_MCOMP_TYPE = 1;
                              }

                              // The first segment in list order that starts at the SIF node, which
                              // may be this one, is made available and turned into a type 10
                              // dummy.
                              var startSeg = REF_SEGM_TBLs.Where(r => r.SEGM_SNODE == sm.SEGM_SNODE).FirstOrDefault();
                              if (startSeg != null)
                              {
                                   startSeg.SEGM_REF_AVAIL = true;
                                   startSeg.SEGM_HEADERTYPE = 10;
                              }

                              // All elements lying on this segment are relabelled as dummies, even
                              // when the type 10 flag went to another segment sharing the start
                              // node.
                              var segEls = CII_EL_TBLs
                                   .Where(r => segMemo.Contains("-" + r.EL_FROM.ToString() + "-") &&
                                        segMemo.Contains("-" + r.EL_TO.ToString() + "-"));
                              foreach (var q1 in segEls)
                              {
                                   q1.EL_REF_LINENO = "_DUM-DUM";
                                   q1.EL_REF_AREA = "DUMMY";
                              }
                         }
                    }
               }

               // tee dummies sharing a start node: the second becomes type 11, the rest go
               var dup10 = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 10 && r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_SNODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SEGM_SNODE = g.Key, CNT = g.Count() });
               // Ids from every group are gathered and removed together after the loop. The inner
               // query does not check SEGM_REF_AVAIL, so unavailable type 10 segments at the node
               // are ranked too. Example: sizes 8, 6 and 4 at node 200 keep 8 as type 10, make 6
               // type 11 and remove 4.
               ints.Clear();
               foreach (var g1 in dup10)
               {
                    var segs = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 10 && r.SEGM_SNODE == g1.SEGM_SNODE)
                         .OrderByDescending(r => r.SEGM_SPSIZE);
                    // j counts segments within one start node in descending size order.
                    j = 0;
                    foreach (var seg in segs)
                    {
                         j++;
                         if (j == 2)
                         {
                              seg.SEGM_HEADERTYPE = 11;
                         }
                         else if (j > 2)
                         {
                              ints.Add(seg.SEGM_ID);
                         }
                    }
               }
               REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
               // Max throws on an empty sequence, hence the early return.
               if (REF_SEGM_TBLs.Count() > 0)
               {
                    maxSort = REF_SEGM_TBLs.Max(r => r.SEGM_SORT);
               }
               else
               {
                    return;
               }

               // A type 9 dummy was renamed to start one below its bend node, so SNODE plus one
               // finds the bend (119 gives 120). Tee dummies start on the tee node itself.
               var dummySegs = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 9)
                    .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE + 1 })
                    .Union(REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11)
                         .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE }));
               foreach (var ds in dummySegs)
               {
                    // The host is the non-dummy segment (type below 9) with the lowest sort number
                    // whose memo lists that node. Without a host the dummy keeps its values.
                    var parent = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE < 9 && r.SEGM_MEMO.Contains("-" + ds.NODE.ToString() + "-"))
                         .OrderBy(r => r.SEGM_SORT)
                         .FirstOrDefault();
                    if (parent != null)
                    {
                         var segs = REF_SEGM_TBLs.Where(r => r.SEGM_ID == ds.SEGM_ID);
                         foreach (var seg in segs)
                         {
                              // Adding maxSort moves each hosted dummy after all existing segments
                              // while keeping host order, and part and availability follow the
                              // host. The sort step further down recomputes these sort numbers.
                              seg.SEGM_SORT = parent.SEGM_SORT + maxSort;
                              seg.SEGM_PART = parent.SEGM_PART;
                              seg.SEGM_REF_AVAIL = parent.SEGM_REF_AVAIL;
                         }
                    }
               }

               // -------------------
               // dummies requested by the user
               // -------------------
               segId = REF_SEGM_TBLs.Max(r => r.SEGM_ID);
               // Both counters start at the current maximum and are raised before each new segment
               // or element, so new ids follow the existing ones. Max throws if there are no
               // elements.
               elId = CII_EL_TBLs.Max(r => r.EL_ID);
               // Each restraint with a dummy size other than null or -1 asks for a user dummy.
               // REST_D_BYUSER selects the mode, and values without a case add nothing.
               var dummyRests = REF_REST_TBLs.Where(r => r.REST_D_PSIZE2 != null && r.REST_D_PSIZE2 != "-1");
               foreach (var rest in dummyRests)
               {
                    // Bend host: the restraint node is a bend, with an element ending there
                    // (incoming, direction 1) and one starting there (outgoing, direction 2), and
                    // the incoming element's segment is available. The straight-host query further
                    // down excludes bend nodes, so at most one of the two paths runs per
                    // restraint.
                    var bendEl = (from r1 in CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == rest.REST_NODE)
                                  join r2 in CII_EL_TBLs.Where(r => r.EL_TO == rest.REST_NODE) on r1.BEND_REF_NODE equals r2.EL_TO
                                  join r3 in CII_EL_TBLs.Where(r => r.EL_FROM == rest.REST_NODE) on r1.BEND_REF_NODE equals r3.EL_FROM
                                  join r4 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL) on r2.EL_REF_SEGNO equals r4.SEGM_ID
                                  select new
                                  {
                                       NODE = r1.BEND_REF_NODE,
                                       r2.EL_OD,
                                       DUMMY_CLASS = r2.EL_REF_PIPESPEC,
                                       VX1 = r2.EL_REF_VX,
                                       VY1 = r2.EL_REF_VY,
                                       VZ1 = r2.EL_REF_VZ,
                                       VX2 = r3.EL_REF_VX,
                                       VY2 = r3.EL_REF_VY,
                                       VZ2 = r3.EL_REF_VZ
                                  }).FirstOrDefault();
                    if (bendEl != null)
                    {
                         pos++;
                         // Mode 1 builds a header 19 dummy from one below to one above the bend
                         // node, pointing along (0,-1,0).
                         switch (rest.REST_D_BYUSER)
                         {
                              case 1:
                                   segId++;
                                   // The element gets the same nodes and dummy size, plus the
                                   // requested length REST_D_LEN, the class, the new segment id
                                   // and the common unit.
                                   Add_Segment_For_Dummy_By_User_M(segId, bendEl.NODE - 1, bendEl.NODE + 1, rest.REST_D_PSIZE2, 19, 0, -1, 0);
                                   elId++;
                                   // Class 0 copies the host pipe spec and class 1 uses DUM. Any
                                   // other value keeps the class set for the previous dummy, which
                                   // is empty at first.
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = bendEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   if (addHalfOd)
                                   {
                                        // Example: an OD of 168.3 gives an offset of 84.15.
                                        offset = 0.5 * bendEl.EL_OD;
                                   }
                                   else
                                   {
                                        offset = 0;
                                   }
                                   Add_Element_For_Dummy_By_User_M(elId, bendEl.NODE - 1, bendEl.NODE + 1, rest.REST_D_PSIZE2, rest.REST_D_LEN, 0, -1, 0, dummyClass, segId, unitL, offset);
                                   break;
                              case 2:
                                   segId++;
                                   // Mode 2: if the incoming leg is vertical, the dummy points
                                   // against the outgoing leg, so outgoing (1,0,0) gives (-1,0,0);
                                   // otherwise it follows the incoming leg.
                                   if (Math.Abs(bendEl.VY1) > 0.99)
                                   {
                                        vX = bendEl.VX2 * -1;
                                        vY = bendEl.VY2 * -1;
                                        vZ = bendEl.VZ2 * -1;
                                   }
                                   else
                                   {
                                        vX = bendEl.VX1;
                                        vY = bendEl.VY1;
                                        vZ = bendEl.VZ1;
                                        // The override applies only when the outgoing leg is
                                        // horizontal, with absolute VY2 below 0.01. One licensed
                                        // company value takes REST_VD when it has length; another
                                        // asks a lookup by tag and NorthDir and uses it only on
                                        // success.
                                        if (Math.Abs(bendEl.VY2) < 0.01)
                                        {
                                             if (MyLicense.Company == Companies.GARNEMEX)
                                             {
                                                  if (rest.REST_VD.Length != 0)
                                                  {
                                                       vX = rest.REST_VD.X;
                                                       vY = rest.REST_VD.Y;
                                                       vZ = rest.REST_VD.Z;
                                                  }
                                             }
                                             else if (MyLicense.Company == Companies.SELTATOR)
                                             {
                                                  // userDir starts as the zero vector and is only read
                                                  // when the lookup returns true.
                                                  Vector3D userDir = default(Vector3D);
                                                  if (IsDummyDirectionAvaiable_SELTATOR_M(rest.REST_TAG, NorthDir, ref userDir))
                                                  {
                                                       vX = userDir.X;
                                                       vY = userDir.Y;
                                                       vZ = userDir.Z;
                                                  }
                                             }
                                        }
                                   }
                                   Add_Segment_For_Dummy_By_User_M(segId, bendEl.NODE - 1, bendEl.NODE + 1, rest.REST_D_PSIZE2, 19, vX, vY, vZ);
                                   elId++;
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = bendEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   // No offset is passed in this mode.
                                   Add_Element_For_Dummy_By_User_M(elId, bendEl.NODE - 1, bendEl.NODE + 1, rest.REST_D_PSIZE2, rest.REST_D_LEN, vX, vY, vZ, dummyClass, segId, unitL);
                                   break;
                         }
                    }

                    // Straight host: an available element ending at the restraint node and
                    // starting on a multiple of ten, with no bend at the node, inside an available
                    // segment of header type 0 or 1. Several matches are ranked by EL_REF_BRAN and
                    // the first is used.
                    var straightEl = (from r0 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && (r.SEGM_HEADERTYPE == 0 || r.SEGM_HEADERTYPE == 1))
                                      join r1 in CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_TO == rest.REST_NODE && r.EL_FROM % 10 == 0)
                                           on r0.SEGM_ID equals r1.EL_REF_SEGNO
                                      join r2 in CII_BEND_TBLs.Where(r => r.BEND_REF_NODE == rest.REST_NODE)
                                           on r1.EL_TO equals r2.BEND_REF_NODE into rs2D
                                      from r2 in rs2D.DefaultIfEmpty()
                                      where r2 == null
                                      orderby r1.EL_REF_BRAN
                                      select new
                                      {
                                           r1.EL_OD,
                                           DUMMY_CLASS = r1.EL_REF_PIPESPEC,
                                           VX1 = r1.EL_REF_VX,
                                           VY1 = r1.EL_REF_VY,
                                           VZ1 = r1.EL_REF_VZ
                                      }).FirstOrDefault();
                    if (straightEl != null)
                    {
                         pos++;
                         Vector3D dummyDir;
                         switch (rest.REST_D_BYUSER)
                         {
                              // Mode 1 on a straight pipe builds a header 20 dummy from the
                              // restraint node to the next number along (0,-1,0), with the same
                              // class and offset rules as at bends.
                              case 1:
                                   segId++;
                                   Add_Segment_For_Dummy_By_User_M(segId, rest.REST_NODE, rest.REST_NODE + 1, rest.REST_D_PSIZE2, 20, 0, -1, 0);
                                   elId++;
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = straightEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   if (addHalfOd)
                                   {
                                        offset = 0.5 * straightEl.EL_OD;
                                   }
                                   else
                                   {
                                        offset = 0;
                                   }
                                   Add_Element_For_Dummy_By_User_M(elId, rest.REST_NODE, rest.REST_NODE + 1, rest.REST_D_PSIZE2, rest.REST_D_LEN, 0, -1, 0, dummyClass, segId, unitL, offset);
                                   break;
                              // Mode 2 direction comes from REST_VD or a per-company lookup by tag
                              // and NorthDir when available. Otherwise a vertical pipe gives
                              // (1,0,0), and other pipes give (VZ, VY, -VX). For a horizontal pipe
                              // that is a 90 degree turn about Y: (1,0,0) gives (0,0,-1).
                              case 2:
                                   segId++;
                                   dummyDir = new Vector3D(0, 0, 0);
                                   if (MyLicense.Company == Companies.GARNEMEX && rest.REST_VD.Length != 0)
                                   {
                                        vX = rest.REST_VD.X;
                                        vY = rest.REST_VD.Y;
                                        vZ = rest.REST_VD.Z;
                                   }
                                   else if (MyLicense.Company == Companies.SELTATOR && IsDummyDirectionAvaiable_SELTATOR_M(rest.REST_TAG, NorthDir, ref dummyDir))
                                   {
                                        vX = dummyDir.X;
                                        vY = dummyDir.Y;
                                        vZ = dummyDir.Z;
                                   }
                                   else if (MyLicense.Company == Companies.CYDENIX && IsDummyDirectionAvaiable_CYDENIX_M(rest.REST_TAG, NorthDir, ref dummyDir))
                                   {
                                        vX = dummyDir.X;
                                        vY = dummyDir.Y;
                                        vZ = dummyDir.Z;
                                   }
                                   else
                                   {
                                        if (Math.Abs(straightEl.VY1) > 0.99)
                                        {
                                             vX = 1;
                                             vY = 0;
                                             vZ = 0;
                                        }
                                        else
                                        {
                                             vX = straightEl.VZ1;
                                             vY = straightEl.VY1;
                                             vZ = straightEl.VX1 * -1;
                                        }
                                   }
                                   // If an element from the node to node plus one already runs
                                   // along the chosen direction (absolute dot above 0.99), the
                                   // dummy ends at node plus two with header 21 instead. Example:
                                   // a restraint at 400 with element 400-401 along (0,0,-1) gives
                                   // a dummy 400-402.
                                   int endNode = rest.REST_NODE + 1;
                                   int headerType = 20;
                                   if (CII_EL_TBLs.Where(r => r.EL_FROM == rest.REST_NODE && r.EL_TO == rest.REST_NODE + 1 &&
                                        (r.EL_REF_VX * vX + r.EL_REF_VY * vY + r.EL_REF_VZ * vZ).Abs() > 0.99).Count() > 0)
                                   {
                                        endNode = rest.REST_NODE + 2;
                                        headerType = 21;
                                   }
                                   // Segment and element use the same chosen end node.
                                   Add_Segment_For_Dummy_By_User_M(segId, rest.REST_NODE, endNode, rest.REST_D_PSIZE2, headerType, vX, vY, vZ);
                                   elId++;
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = straightEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   Add_Element_For_Dummy_By_User_M(elId, rest.REST_NODE, endNode, rest.REST_D_PSIZE2, rest.REST_D_LEN, vX, vY, vZ, dummyClass, segId, unitL);
                                   break;
                              // Mode 3 builds two dummies on opposite sides: a header 20 one to
                              // node plus one and a header 21 one to node plus two. segId is
                              // raised twice first, so the first dummy takes the second new id.
                              case 3:
                                   segId++;
                                   segId++;
                                   dummyDir = new Vector3D(0, 0, 0);
                                   if (MyLicense.Company == Companies.GARNEMEX && rest.REST_VD.Length != 0)
                                   {
                                        vX = rest.REST_VD.X;
                                        vY = rest.REST_VD.Y;
                                        vZ = rest.REST_VD.Z;
                                   }
                                   else if (MyLicense.Company == Companies.SELTATOR && IsDummyDirectionAvaiable_SELTATOR_M(rest.REST_TAG, NorthDir, ref dummyDir))
                                   {
                                        vX = dummyDir.X;
                                        vY = dummyDir.Y;
                                        vZ = dummyDir.Z;
                                   }
                                   else if (MyLicense.Company == Companies.CYDENIX && IsDummyDirectionAvaiable_CYDENIX_M(rest.REST_TAG, NorthDir, ref dummyDir))
                                   {
                                        vX = dummyDir.X;
                                        vY = dummyDir.Y;
                                        vZ = dummyDir.Z;
                                   }
                                   else
                                   {
                                        if (Math.Abs(straightEl.VY1) > 0.99)
                                        {
                                             vX = 1;
                                             vY = 0;
                                             vZ = 0;
                                        }
                                        else
                                        {
                                             vX = straightEl.VZ1;
                                             vY = straightEl.VY1;
                                             vZ = straightEl.VX1 * -1;
                                        }
                                   }
                                   Add_Segment_For_Dummy_By_User_M(segId, rest.REST_NODE, rest.REST_NODE + 1, rest.REST_D_PSIZE2, 20, vX, vY, vZ);
                                   elId++;
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = straightEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   Add_Element_For_Dummy_By_User_M(elId, rest.REST_NODE, rest.REST_NODE + 1, rest.REST_D_PSIZE2, rest.REST_D_LEN, vX, vY, vZ, dummyClass, segId, unitL);

                                   // The second dummy points the opposite way. In the fallback a
                                   // pipe along (1,0,0) gives (0,0,-1) first and (0,0,1) here. The
                                   // company lookup is not repeated: its first result is negated,
                                   // and a zero result falls back to the pipe rule.
                                   segId++;
                                   if (MyLicense.Company == Companies.GARNEMEX && rest.REST_VD.Length != 0)
                                   {
                                        vX = -rest.REST_VD.X;
                                        vY = -rest.REST_VD.Y;
                                        vZ = -rest.REST_VD.Z;
                                   }
                                   else if ((MyLicense.Company == Companies.SELTATOR || MyLicense.Company == Companies.CYDENIX) && dummyDir.Length != 0)
                                   {
                                        vX = -dummyDir.X;
                                        vY = -dummyDir.Y;
                                        vZ = -dummyDir.Z;
                                   }
                                   else
                                   {
                                        if (Math.Abs(straightEl.VY1) > 0.99)
                                        {
                                             vX = -1;
                                             vY = 0;
                                             vZ = 0;
                                        }
                                        else
                                        {
                                             vX = straightEl.VZ1 * -1;
                                             vY = straightEl.VY1;
                                             vZ = straightEl.VX1;
                                        }
                                   }
                                   Add_Segment_For_Dummy_By_User_M(segId, rest.REST_NODE, rest.REST_NODE + 2, rest.REST_D_PSIZE2, 21, vX, vY, vZ);
                                   elId++;
                                   switch (rest.REST_D_CLA)
                                   {
                                        case 0:
                                             dummyClass = straightEl.DUMMY_CLASS;
                                             break;
                                        case 1:
                                             dummyClass = "DUM";
                                             break;
                                   }
                                   Add_Element_For_Dummy_By_User_M(elId, rest.REST_NODE, rest.REST_NODE + 2, rest.REST_D_PSIZE2, rest.REST_D_LEN, vX, vY, vZ, dummyClass, segId, unitL);
                                   break;
                         }
                    }
               }

               // Available elements with EL_REF_FID -1 whose from node has no coordinate, but
               // whose next node number has one, borrow that coordinate. For example, an element
               // from 119 takes the position of node 120.
               var missingFrom = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_AVAIL && r.EL_REF_FID == -1)
                                 join r2 in CII_COOR_TBLs on r1.EL_FROM + 1 equals r2.COOR_NODE
                                 join r3 in CII_COOR_TBLs on r1.EL_FROM equals r3.COOR_NODE into rs3L
                                 from r3 in rs3L.DefaultIfEmpty()
                                 where r3 == null
                                 select new
                                 {
                                      r1.EL_FROM,
                                      r2.COOR_X,
                                      r2.COOR_Y,
                                      r2.COOR_Z,
                                      r2.COOR_UNIT_L,
                                      r2.COOR_REF_PSIZEN
                                 };
               // The joins buffer the coordinate list when the loop starts, so adding rows inside
               // it does not disturb the enumeration.
               foreach (var mf in missingFrom)
               {
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = mf.EL_FROM;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = mf.COOR_X;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = mf.COOR_Y;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = mf.COOR_Z;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_UNIT_L = mf.COOR_UNIT_L;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = mf.COOR_REF_PSIZEN;
               }

               // move the restraints to the free end of the user dummies
               var userDummySegs = REF_SEGM_TBLs
                    .Where(r => r.SEGM_REF_AVAIL && (r.SEGM_HEADERTYPE == 19 || r.SEGM_HEADERTYPE == 20))
                    .Select(r => r);
               // For header 19 the restraint sits on the bend node, SNODE plus one; for header 20
               // it sits on SNODE. Those restraints move to the dummy's end node and get
               // REST_MCOMP_TYPE 1, so a 119-121 dummy moves them from 120 to 121. Type 21 dummies
               // are not included.
               foreach (var uds in userDummySegs)
               {
                    int node1 = uds.SEGM_HEADERTYPE == 19 ? uds.SEGM_SNODE + 1 : uds.SEGM_SNODE;
                    var rests = REF_REST_TBLs.Where(r => r.REST_NODE == node1);
                    foreach (var rest in rests)
                    {
                         rest.REST_MCOMP_TYPE = 1;
                         rest.REST_NODE = uds.SEGM_ENODE;
                    }
               }

               // Per start node one type 21 dummy remains: the largest SEGM_SPSIZE, then the
               // lowest id. The others and their elements are removed group by group, after that
               // group's segments have been read.
               var dup21 = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_SNODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SEGM_SNODE = g.Key, CNT = g.Count() });
               foreach (var g1 in dup21)
               {
                    var segs = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_SNODE == g1.SEGM_SNODE)
                         .OrderByDescending(r => r.SEGM_SPSIZE)
                         .ThenBy(r => r.SEGM_ID);
                    j = 0;
                    ints.Clear();
                    foreach (var seg in segs)
                    {
                         j++;
                         if (j > 1)
                         {
                              ints.Add(seg.SEGM_ID);
                         }
                    }
                    if (ints.Count() > 0)
                    {
                         REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                         CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
                    }
               }

               // Per start node the largest type 20 dummy stays. If it is vertical, the rest are
               // removed. If not, the second becomes a type 21 pointing the opposite way. Every
               // other one is removed with its elements after all groups are handled.
               var dup20 = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 20 && r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_SNODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SEGM_SNODE = g.Key, CNT = g.Count() });
               ints.Clear();
               foreach (var g1 in dup20)
               {
                    var segs = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 20 && r.SEGM_SNODE == g1.SEGM_SNODE)
                         .OrderByDescending(r => r.SEGM_SPSIZE)
                         .ThenBy(r => r.SEGM_ID);
                    j = 0;
                    // flip records whether the kept dummy is horizontal (1) or vertical (0).
                    flip = 0;
                    foreach (var seg in segs)
                    {
                         j++;
                         if (j == 1)
                         {
                              if (Math.Abs(seg.SEGM_SVY) > 0.99)
                              {
                                   flip = 0;
                              }
                              else
                              {
                                   flip = 1;
                              }
                         }
                         else if (j == 2 && flip == 1)
                         {
                              // the second horizontal dummy points the other way
                              seg.SEGM_HEADERTYPE = 21;
                              // Example: start 300 with end 301 becomes end 302 with memo
                              // -300-302-. Directions and element offsets are negated, and each
                              // element ends at its from node plus two.
                              seg.SEGM_ENODE = seg.SEGM_SNODE + 2;
                              seg.SEGM_MEMO = "-" + seg.SEGM_SNODE.ToString() + "-" + (seg.SEGM_SNODE + 2).ToString() + "-";
                              seg.SEGM_SVX = seg.SEGM_SVX * -1;
                              seg.SEGM_SVY = seg.SEGM_SVY * -1;
                              seg.SEGM_SVZ = seg.SEGM_SVZ * -1;
                              seg.SEGM_EVX = seg.SEGM_EVX * -1;
                              seg.SEGM_EVY = seg.SEGM_EVY * -1;
                              seg.SEGM_EVZ = seg.SEGM_EVZ * -1;
                              var segEls = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == seg.SEGM_ID);
                              foreach (var el in segEls)
                              {
                                   el.EL_TO = el.EL_FROM + 2;
                                   el.EL_REF_VX = el.EL_REF_VX * -1;
                                   el.EL_REF_VY = el.EL_REF_VY * -1;
                                   el.EL_REF_VZ = el.EL_REF_VZ * -1;
                                   el.EL_DX = el.EL_DX * -1;
                                   el.EL_DY = el.EL_DY * -1;
                                   el.EL_DZ = el.EL_DZ * -1;
                              }
                         }
                         else
                         {
                              ints.Add(seg.SEGM_ID);
                         }
                    }
               }
               if (ints.Count() > 0)
               {
                    REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                    CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
               }

               // The flip above can leave a second type 21 at a start node, so the same
               // one-per-node rule runs again.
               var dup21b = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_SNODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SEGM_SNODE = g.Key, CNT = g.Count() });
               ints.Clear();
               foreach (var g1 in dup21b)
               {
                    var segs = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 21 && r.SEGM_SNODE == g1.SEGM_SNODE)
                         .OrderByDescending(r => r.SEGM_SPSIZE)
                         .ThenBy(r => r.SEGM_ID);
                    j = 0;
                    foreach (var seg in segs)
                    {
                         j++;
                         if (j > 1)
                         {
                              ints.Add(seg.SEGM_ID);
                         }
                    }
               }
               if (ints.Count() > 0)
               {
                    REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                    CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
               }

               // copy the restraints of a type 20 dummy to its opposite type 21 dummy
               var pairs = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 20)
                    .Join(REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == 21),
                         r1 => r1.SEGM_SNODE, r2 => r2.SEGM_SNODE,
                         (r1, r2) => new
                         {
                              NODE1 = r1.SEGM_ENODE,
                              NODE2 = r2.SEGM_ENODE,
                              SEGM_ID1 = r1.SEGM_ID,
                              SEGM_ID2 = r2.SEGM_ID,
                              r1.SEGM_EVX,
                              r1.SEGM_EVZ
                         });
               // For each type 20 and type 21 pair sharing a start node, restraints at the type 20
               // end are copied to the type 21 end with REST_MCOMP_NO -1. REST_VHH is the
               // horizontal part of the type 20 end direction, reversed and normalized, so
               // (0,0,-1) gives (0,0,1). A vertical dummy gives zero, and Normalize is skipped
               // there because it would divide by zero.
               foreach (var pr in pairs)
               {
                    var vhh = new Vector3D(-pr.SEGM_EVX, 0, -pr.SEGM_EVZ);
                    if (vhh.Length > 0) vhh.Normalize();
                    // ToList takes a snapshot, since enumerating the list directly while adding to
                    // it would throw InvalidOperationException.
                    foreach (var src in REF_REST_TBLs.Where(r => r.REST_NODE == pr.NODE1).ToList())
                    {
                         REF_REST_TBLs.Add(new REF_REST_TBL());
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MCOMP_NO = -1;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_NODE = pr.NODE2;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MCOMP_TYPE = src.REST_MCOMP_TYPE;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_CCOMP_NO = src.REST_CCOMP_NO;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_R_PSIZE = src.REST_R_PSIZE;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TAG = src.REST_TAG;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TYPE = src.REST_TYPE;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_TYPE_BACKUP = src.REST_TYPE_BACKUP;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_GAP = src.REST_GAP;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MU = src.REST_MU;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_ID = src.REST_REF_ID;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_REF_FID = src.REST_REF_FID;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_BYUSER = src.REST_D_BYUSER;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_PSIZE = src.REST_D_PSIZE;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_PSIZE2 = src.REST_D_PSIZE2;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_LEN = src.REST_D_LEN;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_D_CLA = src.REST_D_CLA;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_MAPRULE_ID = src.REST_MAPRULE_ID;
                         REF_REST_TBLs[REF_REST_TBLs.Count - 1].REST_VHH = vhh;
                    }
               }

               // Per start node one type 19 dummy remains: the largest SEGM_SPSIZE, then the most
               // vertical start direction. The rest are removed with their elements.
               var dup19 = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 19 && r.SEGM_REF_AVAIL)
                    .GroupBy(r => r.SEGM_SNODE)
                    .Where(g => g.Count() > 1)
                    .Select(g => new { SEGM_SNODE = g.Key, CNT = g.Count() });
               ints.Clear();
               foreach (var g1 in dup19)
               {
                    var segs = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 19 && r.SEGM_SNODE == g1.SEGM_SNODE)
                         .OrderByDescending(r => r.SEGM_SPSIZE)
                         .ThenByDescending(r => Math.Abs(r.SEGM_SVY));
                    j = 0;
                    foreach (var seg in segs)
                    {
                         j++;
                         if (j > 1)
                         {
                              ints.Add(seg.SEGM_ID);
                         }
                    }
               }
               if (ints.Count() > 0)
               {
                    REF_SEGM_TBLs.RemoveAll(r => ints.Contains(r.SEGM_ID));
                    CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_REF_SEGNO));
               }

               // sort the dummies right after the node they start from
               maxSort = REF_SEGM_TBLs.Max(r => r.SEGM_SORT);
               // Uses the same host lookup as before, now also for user dummies: types 9 and 19
               // search SNODE plus one, the others SNODE.
               var dummyTargets = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 19)
                    .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE + 1, r.SEGM_HEADERTYPE })
                    .Union(REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 20 || r.SEGM_HEADERTYPE == 21)
                         .Select(r => new { r.SEGM_ID, NODE = r.SEGM_SNODE, r.SEGM_HEADERTYPE }));
               foreach (var tg in dummyTargets)
               {
                    var parent = REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE < 9 && r.SEGM_MEMO.Contains("-" + tg.NODE.ToString() + "-"))
                         .OrderBy(r => r.SEGM_SORT)
                         .FirstOrDefault();
                    if (parent != null)
                    {
                         // The parent memo contains the node wrapped in dashes, so it is found
                         // before the trailing empty string, which Convert.ToInt32 would reject.
                         // Index 0 is the leading empty string and is skipped.
                         divStr = parent.SEGM_MEMO.Split('-');
                         for (j = 1; j < divStr.Length; j++)
                         {
                              if (Convert.ToInt32(divStr[j]) == tg.NODE)
                              {
                                   pos = j;
                                   break;
                              }
                         }
                         switch (tg.SEGM_HEADERTYPE)
                         {
                              case 9:
                              case 10:
                              case 19:
                              case 20:
                                   // Example: maxSort 50, parent sort 3 and the node at memo index
                                   // 2 give 50 + 600 + 4 = 654. Types 11 and 21 get 655, right
                                   // after the first dummy at that node. The factor 200 keeps
                                   // parents apart while pos stays below 100.
                                   sortNo = maxSort + 200 * parent.SEGM_SORT + 2 * pos;
                                   break;
                              default:
                                   sortNo = maxSort + 200 * parent.SEGM_SORT + 2 * pos + 1;
                                   break;
                         }
                         var segs = REF_SEGM_TBLs.Where(r => r.SEGM_ID == tg.SEGM_ID);
                         foreach (var seg in segs)
                         {
                              seg.SEGM_SORT = sortNo;
                              seg.SEGM_PART = parent.SEGM_PART;
                         }
                    }
               }

               // drop sifs that are not at the end of a main segment
               var segEnds = REF_SEGM_TBLs
                    .Where(r => r.SEGM_HEADERTYPE == 1 || r.SEGM_HEADERTYPE == 2)
                    .Select(r => new { NODE = r.SEGM_SNODE })
                    .Union(REF_SEGM_TBLs
                         .Where(r => r.SEGM_HEADERTYPE == 1 || r.SEGM_HEADERTYPE == 2)
                         .Select(r => new { NODE = r.SEGM_ENODE }));
               // Left anti-join: SIF nodes that are neither the start nor the end of any header 1
               // or 2 segment are collected, and every SIF row at those nodes is removed.
               var orphanSifs = from r1 in CII_SIFS_TBLs
                                join r2 in segEnds on r1.SIFS_REF_NODE equals r2.NODE into rs2L
                                from r2 in rs2L.DefaultIfEmpty()
                                where r2 == null
                                select new { r1.SIFS_REF_NODE };
               ints.Clear();
               foreach (var os in orphanSifs)
               {
                    ints.Add(os.SIFS_REF_NODE);
               }
               if (ints.Count() > 0)
               {
                    CII_SIFS_TBLs.RemoveAll(r => ints.Contains(r.SIFS_REF_NODE));
               }

               // Works on multi-element dummies of types 9, 10 and 11. For a vertical start, a
               // restraint on the second-to-last node moves to the last node, and that node leaves
               // the memo.
               var multiSegs = REF_SEGM_TBLs
                    .Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11) &&
                         r.SEGM_REF_AVAIL && r.SEGM_NUMEL > 1);
               foreach (var ms in multiSegs)
               {
                    divStr = ms.SEGM_MEMO.Split('-');
                    if (Math.Abs(ms.SEGM_SVY) > 0.99)
                    {
                         // Example -110-115-120-: index Length-3 is 115, Length-2 is 120 and
                         // Length-4 is 110. Restraints at 115 go to 120, the memo becomes
                         // -110-120-, and NUMEL drops by one.
                         var midRest = REF_REST_TBLs
                              .Where(r => r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 3]))
                              .ToList();
                         if (midRest.Count > 0)
                         {
                              foreach (var mr in midRest) mr.REST_NODE = Convert.ToInt32(divStr[divStr.Length - 2]);
                              ms.SEGM_MEMO = ms.SEGM_MEMO.Replace("-" + divStr[divStr.Length - 3] + "-", "-");
                              ms.SEGM_NUMEL = ms.SEGM_NUMEL - 1;
                              // Elements 110-115 and 115-120 merge: the second now starts at 110
                              // with the summed DY, and the first is removed. Only DY is summed.
                              var elPair = (from r1 in CII_EL_TBLs.Where(r => r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 4]) &&
                                                 r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 3]))
                                            from r2 in CII_EL_TBLs.Where(r => r.EL_FROM == Convert.ToInt32(divStr[divStr.Length - 3]) &&
                                                 r.EL_TO == Convert.ToInt32(divStr[divStr.Length - 2]))
                                            where r1.EL_ID != r2.EL_ID
                                            select new
                                            {
                                                 EL_ID1 = r1.EL_ID,
                                                 DY1 = r1.EL_DY,
                                                 EL_ID2 = r2.EL_ID,
                                                 DY2 = r2.EL_DY
                                            }).FirstOrDefault();
                              if (elPair != null)
                              {
                                   var lastEl = CII_EL_TBLs.Where(r => r.EL_ID == elPair.EL_ID2).FirstOrDefault();
                                   if (lastEl != null)
                                   {
                                        lastEl.EL_FROM = Convert.ToInt32(divStr[divStr.Length - 4]);
                                        lastEl.EL_DY = elPair.DY1 + elPair.DY2;
                                   }
                                   // The first element is removed by id after the second has been
                                   // rewired, so the chain stays 110-120.
                                   CII_EL_TBLs.RemoveAll(r => r.EL_ID == elPair.EL_ID1);
                              }
                         }
                    }
                    else
                    {
                         // Otherwise restraints on the last node, and on the third-to-last node
                         // when the memo has more than two nodes, move to the second-to-last node.
                         // In -200-205-210- those at 200 and 210 move to 205.
                         var i2L = REF_REST_TBLs.Select(r => r);
                         i2L = i2L
                              .Where(r => r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 2]) || (divStr.Length > 4 && r.REST_NODE == Convert.ToInt32(divStr[divStr.Length - 4])));
                         foreach (var i2 in i2L)
                         {
                              i2.REST_NODE = Convert.ToInt32(divStr[divStr.Length - 3]);
                         }
                    }
               }

               // Mostly horizontal multi-element dummies (absolute start Y below 0.5) lose a very
               // short last element when no restraint sits on their end node.
               var p = REF_SEGM_TBLs
                    .Where(r => (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11) &&
                         (r.SEGM_REF_AVAIL == true && r.SEGM_NUMEL > 1) &&
                         Math.Abs(r.SEGM_SVY) < 0.5);
               foreach (var s7 in p)
               {
                    var endRests = REF_REST_TBLs.Where(r => r.REST_NODE == s7.SEGM_ENODE)
                         .Distinct();
                    // Left anti-join: p3 is null when any restraint is on the end node, so that
                    // node is kept.
                    var p3 = (from r1 in CII_EL_TBLs.Where(r => r.EL_TO == s7.SEGM_ENODE)
                              join r2 in endRests on r1.EL_TO equals r2.REST_NODE into rs2L
                              from r2 in rs2L.DefaultIfEmpty()
                              where r2 == null
                              select new { r1.EL_ID, r1.EL_FROM, r1.EL_DX, r1.EL_DY, r1.EL_DZ })
                         .FirstOrDefault();
                    if (p3 != null)
                    {
                         ints.Clear();
                         // Both limits are a quarter inch, 0.25 in or 6.35 mm, chosen by the
                         // coordinate unit.
                         switch (COOR_UNIT_L)
                         {
                              case Unit_Ls.inch:
                                   if (MyFunctions.Len(p3.EL_DX, p3.EL_DY, p3.EL_DZ) < 0.25)
                                   {
                                        ints.Add(p3.EL_ID);
                                   }
                                   break;
                              default:
                                   if (MyFunctions.Len(p3.EL_DX, p3.EL_DY, p3.EL_DZ) < 6.35)
                                   {
                                        ints.Add(p3.EL_ID);
                                   }
                                   break;
                         }

                         if (ints.Count() > 0)
                         {
                              // Example: -500-505-506- with a 4 mm element 505-506 becomes
                              // -500-505-, with ENODE 505.
                              s7.SEGM_MEMO = s7.SEGM_MEMO.Replace("-" + s7.SEGM_ENODE.ToString() + "-", "-");
                              s7.SEGM_ENODE = p3.EL_FROM;
                              s7.SEGM_NUMEL = s7.SEGM_NUMEL - 1;

                              CII_EL_TBLs.RemoveAll(r => ints.Contains(r.EL_ID));
                         }
                    }
               }

               // Called after the dummy segments and elements are final. The coordinate fill-in
               // below sees the element list as this call leaves it.
               Add_Dummy_Nodes_Elements_M();

               // Elements with EL_REF_FID -1 whose to node has no coordinate get one at the from
               // coordinate plus the element offset, so (1000, 0, 0) plus DY -300 gives (1000,
               // -300, 0). Unit and size come from the from node.
               var missingTo = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_FID == -1)
                               join r2 in CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                               join r3 in CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE into rs3L
                               from r3 in rs3L.DefaultIfEmpty()
                               where r3 == null
                               select new
                               {
                                    r1.EL_TO,
                                    r1.EL_DX,
                                    r1.EL_DY,
                                    r1.EL_DZ,
                                    X1 = r2.COOR_X,
                                    Y1 = r2.COOR_Y,
                                    Z1 = r2.COOR_Z,
                                    r2.COOR_REF_PSIZEN,
                                    r2.COOR_UNIT_L
                               };

               foreach (var tk in missingTo)
               {
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_NODE = tk.EL_TO;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_X = tk.X1 + tk.EL_DX;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Y = tk.Y1 + tk.EL_DY;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_Z = tk.Z1 + tk.EL_DZ;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_UNIT_L = tk.COOR_UNIT_L;
                    CII_COOR_TBLs[CII_COOR_TBLs.Count - 1].COOR_REF_PSIZEN = tk.COOR_REF_PSIZEN;
               }

               // Every part number is negated first. For positive parts, the group keys below are
               // then negative and cannot match the positive numbers already handed out.
               var p1 = REF_SEGM_TBLs.Select(r => r);
               foreach (var p2 in p1)
               {
                    p2.SEGM_PART = p2.SEGM_PART * -1;
               }

               // Example: parts 2 and 5 become -2 and -5. Descending order visits -2 then -5 and
               // renumbers them 1 and 2, so order is kept and gaps close. Part 0 stays 0 and is
               // skipped.
               var zsw = REF_SEGM_TBLs.Where(r => r.SEGM_PART != 0)
                              .GroupBy(r => r.SEGM_PART)
                              .OrderByDescending(g => g.Key)
                              .Select(g => new { SEGM_PART = g.Key });
               // j numbers the parts from 1 in visiting order.
               j = 0;
               foreach (var zs7 in zsw)
               {
                    var zs2W = REF_SEGM_TBLs.Where(r => r.SEGM_PART == zs7.SEGM_PART);
                    j = j + 1;
                    foreach (var zs2 in zs2W)
                    {
                         zs2.SEGM_PART = j;
                    }
               }

               //-------------------------------
               // Look at each dummy segment {9,10,11} that ends vertically
               // and give its restraints the horizontal direction of the pipe it sits on
               var sms = REF_SEGM_TBLs.Where(r =>
                    (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 11) &&
                    Math.Abs(r.SEGM_EVY) > 0.99);
               foreach (var rQ in sms)
               {
                    // The host element is one not in this dummy that touches its start node or the
                    // next number, preferring the largest OD and then the flattest direction.
                    var hostEl = CII_EL_TBLs
                         .Where(r => r.EL_REF_SEGNO != rQ.SEGM_ID && (r.EL_FROM == rQ.SEGM_SNODE || r.EL_FROM == rQ.SEGM_SNODE + 1 ||
                              r.EL_TO == rQ.SEGM_SNODE || r.EL_TO == rQ.SEGM_SNODE + 1))
                         .OrderByDescending(r => r.EL_OD)
                         .ThenBy(r => Math.Abs(r.EL_REF_VY))
                         .FirstOrDefault();
                    if (hostEl != null)
                    {
                         // The host direction without Y, normalized, becomes REST_VHH on every
                         // restraint on the dummy's nodes, so (0.6, 0.8, 0) gives (1, 0, 0).
                         var xW = new Vector3D(hostEl.EL_REF_VX, 0, hostEl.EL_REF_VZ);
                         if (xW.Length > 0) xW.Normalize();
                         foreach (var rsS in REF_REST_TBLs
                              .Where(r => rQ.SEGM_MEMO.Contains("-" + r.REST_NODE.ToString() + "-")))
                         {
                              rsS.REST_VHH = xW;
                         }
                    }
               }
               //-------------------------------


               foreach (var rEl in REF_SEGM_TBLs
                    .Where(r => new int[]
               {
                    9, 10, 11, 19, 20, 21
               }.Contains(r.SEGM_HEADERTYPE)))
               {
                    // Runs last, after all element removals and merges, so the element ids of
                    // every dummy segment of the six header types are read from the current
                    // element list.
                    rEl.Update_ELIDs(CII_EL_TBLs);
               }
          }
     }
}

/*
 * Rebuilds the plot model (segment groups, segments, line entries and the sorted file list) from
 * the segment, node-name, coordinate and element tables for the chosen run mode. Nozzle segments
 * are first gathered into one SegGroup per part number, and equipment segments get an extra group.
 * All segments are then recreated and renumbered, and the distinct line numbers are collected into
 * SegLines. The file table's equipment rows are replaced from Equipments, and every file gets a
 * fresh SORT value. SegGroups, Segments, SegLines and REF_FILES_TBLs are cleared or rebuilt here,
 * so earlier contents do not survive a call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro;

namespace S_Gen
{
    public partial class SGen
    {


        public void Plot_Initialize(RalleTro.Tools.SGenRunModes _sGenRunMode)
        {

            Int32 iCnt = 0;
            Int32 iIndex_Prev = 0;
            Int32 i_Group_Prev = 0;
            // Placeholder so segGr is assigned before the loop. Each new part replaces it with the
            // group actually added to SegGroups.
            SegGroup segGr = new SegGroup(this);

            // REF mode reads the reference segment table; any other mode reads the PCF table.
            var rePart = (_sGenRunMode == SGenRunModes.REF ? REF_SEGM_TBLs : PCF_SEGM_TBLs);
            // Takes only available nozzle-part segments and left-joins the start and end node
            // names, so a segment without a name match stays in with an empty NOZ_FROM or NOZ_TO.
            // Sorting by part and then by sort makes all rows of one part arrive together.
            var grpBys = rePart
                .Where(r => r.SEGM_REF_AVAIL && new[] { SEGM_HTYPES.CP_SCALE_NZZLE_PART, SEGM_HTYPES.RCP_NZZLE_PART }.Contains(r.SEGM_HEADERTYPE))
                .GroupJoin(REF_NODENAME_TBLs,
                r1 => r1.SEGM_SNODE,
                r2 => r2.NNAM_NODE,
                (r1, r2D) => new { r1, r2D })
                .SelectMany(a => a.r2D.DefaultIfEmpty(), (a, r2) => new { a.r1, r2 })
                .GroupJoin(REF_NODENAME_TBLs,
                a => a.r1.SEGM_ENODE,
                r3 => r3.NNAM_NODE,
                (a, r3D) => new { a, r3D })
                .SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) => new { a.a.r1, a.a.r2, r3 })
                .OrderBy(a => a.r1.SEGM_PART)
                .ThenBy(a => a.r1.SEGM_SORT)
                .Select(a => new { a.r1.SEGM_PART, a.r1.SEGM_SPSIZE, a.r1.SEGM_EPSIZE, NOZ_FROM = a.r2 != null ? a.r2.NNAM_ORG : "", NOZ_TO = a.r3 != null ? a.r3.NNAM_ORG : "" });

            SegGroups.Clear();

            foreach (var g in grpBys)
            {
                // A new group starts only when the part number changes, so the sorted rows yield
                // one group per part.
                if (g.SEGM_PART != iIndex_Prev)
                {
                    SegGroups.Add(new SegGroup(this));
                    segGr = SegGroups.Last();
                    segGr.GROUP = g.SEGM_PART;
                    segGr.Group_Name = string.Format("Group-{0}", g.SEGM_PART.ToString());
                    segGr.SORT = g.SEGM_PART;

                    // The group's LPSize starts as the larger of the first row's start and end
                    // sizes, compared as integers.
                    if (g.SEGM_SPSIZE.ToInt32() >= g.SEGM_EPSIZE.ToInt32())
                    {
                        segGr.LPSize = g.SEGM_SPSIZE;
                    }
                    else
                    {
                        segGr.LPSize = g.SEGM_EPSIZE;
                    }

                    segGr.NOZ_From = g.NOZ_FROM;
                    segGr.NOZ_To = g.NOZ_TO;
                }
                else
                {
                    // Later rows of the same part raise LPSize to the largest size seen. For
                    // example, sizes 4/6 then 8/2 give 6 after the first row and 8 after the
                    // second.
                    if (g.SEGM_SPSIZE.ToInt32() >= segGr.LPSize.ToInt32())
                    {
                        segGr.LPSize = g.SEGM_SPSIZE;
                    }

                    if (g.SEGM_EPSIZE.ToInt32() >= segGr.LPSize.ToInt32())
                    {
                        segGr.LPSize = g.SEGM_EPSIZE;
                    }

                    // Non-empty node names are joined with "; ". Rows "N1", "" and "N2" give "N1;
                    // N2".
                    if (g.NOZ_FROM != "")
                    {
                        if (segGr.NOZ_From == "")
                        {
                            segGr.NOZ_From = g.NOZ_FROM;
                        }
                        else
                        {
                            segGr.NOZ_From = segGr.NOZ_From + "; " + g.NOZ_FROM;
                        }
                    }

                    if (g.NOZ_TO != "")
                    {
                        if (segGr.NOZ_To == "")
                        {
                            segGr.NOZ_To = g.NOZ_TO;
                        }
                        else
                        {
                            segGr.NOZ_To = segGr.NOZ_To + "; " + g.NOZ_TO;
                        }
                    }
                }

                iIndex_Prev = g.SEGM_PART;
            }

            segGr = SegGroups.Where(r => r.Group_Name == "Group-Equipment").FirstOrDefault();

            // The equipment group is added only if it is not already present and at least one
            // available equipment segment exists. Its GROUP and SORT values come after the current
            // maxima.
            if (segGr == null && rePart.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART).Count() > 0)
            {
                SegGroups.Add(new SegGroup(this));
                segGr = SegGroups.Last();
                int Index_New = SegGroups.Max(r => r.GROUP) + 1;
                segGr.GROUP = Index_New;
                segGr.Group_Name = "Group-Equipment"; 
                segGr.SORT = SegGroups.Max(r => r.SORT) + 1;
                segGr.IsValid = true;
            }

            int EquipmentsCnt = REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART).Count();

            // Node names are left-joined, but both coordinate joins are inner joins. A segment
            // whose start or end node has no CII_COOR_TBLs row is left out of Segments, and a node
            // with several coordinate rows repeats the segment.
            var rows = from r1 in rePart
                       join r2 in REF_NODENAME_TBLs
                       on r1.SEGM_SNODE equals r2.NNAM_NODE into r2D
                       from a in r2D.DefaultIfEmpty()
                       join r3 in REF_NODENAME_TBLs
                       on r1.SEGM_ENODE equals r3.NNAM_NODE into r3D
                       from r3 in r3D.DefaultIfEmpty()

                       join r4 in CII_COOR_TBLs
                       on r1.SEGM_SNODE equals r4.COOR_NODE

                       join r5 in CII_COOR_TBLs
                       on r1.SEGM_ENODE equals r5.COOR_NODE

                       orderby r1.SEGM_SORT
                       select new
                       {
                           SEGM_ID = r1.SEGM_ID,
                           SEGM_HEADERTYPE = r1.SEGM_HEADERTYPE,
                           SEGM_PART = r1.SEGM_PART,
                           SEGM_SORT = r1.SEGM_SORT,
                           SEGM_SNODE = r1.SEGM_SNODE,
                           SEGM_STYPE = r1.SEGM_STYPE,
                           SEGM_ENODE = r1.SEGM_ENODE,
                           SEGM_ETYPE = r1.SEGM_ETYPE,
                           SEGM_MEMO = r1.SEGM_MEMO,
                           SEGM_MAXPSIZE = r1.SEGM_MAXPSIZE,
                           SEGM_SVX = r1.SEGM_SVX,
                           SEGM_SVY = r1.SEGM_SVY,
                           SEGM_SVZ = r1.SEGM_SVZ,
                           SEGM_EVX = r1.SEGM_EVX,
                           SEGM_EVY = r1.SEGM_EVY,
                           SEGM_EVZ = r1.SEGM_EVZ,
                           SEGM_SPSIZE = r1.SEGM_SPSIZE,
                           SEGM_EPSIZE = r1.SEGM_EPSIZE,
                           NOZ_FROM = a != null ? a.NNAM_ORG : "",
                           NOZ_TO = r3 != null ? r3.NNAM_ORG : ""
                       };

            Segments.Clear();

            // NodesAtCross is set on the Segment type itself before any Segment is created below,
            // so every new instance sees the same value.
            Segment.NodesAtCross = GetNodesAtCross();

            IEnumerable<REF_NODEMAPP_TBL> nodeMaps = REF_NODEMAPP_TBLs;
            iCnt = 0;
            foreach (var r in rows)
            {
                Segments.Add(new Segment(this, r.SEGM_ID));
                Segment seg = Segments.Last();
                iCnt++;

                // Equipment segments are moved into the last group in SegGroups before Update
                // runs.
                if(r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART)
                {
                    seg.SEGM_TBL.SEGM_PART = SegGroups[SegGroups.Count - 1].GROUP;                 
                }

                seg.Update();
                // The running count is written after Update, giving every created segment a
                // provisional sort number in query order.
                seg.SEGM_TBL.SEGM_SORT = iCnt;
            }



            iCnt = 0;

            // Only valid segments are renumbered 1..n in SORT order. Invalid ones keep the
            // provisional number from the loop above.
            var segs = Segments.Where(r => r.IsValid).OrderBy(r => r.SORT)
              .Select(r => r.SEGM_ID).ToList();

            foreach (var id in segs)
            {
                iCnt++;
                Segments.Where(r => r.SEGM_ID == id).First().SEGM_TBL.SEGM_SORT = iCnt;
            }

            SegLines.Clear();

            // Distinct on the anonymous type compares SEGM_LINENO by value, so each valid,
            // non-dummy line number gets one SegLine.
            var r2s = Segments.Where(r => !r.SEGM_LINENO.Contains("_DUM-DUM") && r.IsValid)
             .Select(r => new { r.SEGM_LINENO }).Distinct();

            foreach (var grp in r2s)
            {
                SegLines.Add(new SegLine(this) { LINE_NO_FULL = grp.SEGM_LINENO });
            }

            // Segments carrying several line numbers add any of them not yet listed. This pass
            // does not check IsValid or the dummy marker.
            var r3s = Segments.Where(r => r.SEGM_LINENOS.Count() > 1);

            foreach (var r in r3s)
            {
                foreach (var r2 in r.SEGM_LINENOS)
                {
                    SegLine segLine = SegLines.Where(l => l.LINE_NO_FULL == r2).FirstOrDefault();

                    if (segLine == null)
                    {
                        SegLines.Add(new SegLine(this) { LINE_NO_FULL = r2 });
                    }
                }
            }


           
            // Equipment file rows are dropped and re-added from Equipments with IDs above the
            // current maximum. Max throws if no rows remain after the removal.
            REF_FILES_TBLs.RemoveAll(r => r.IsEquipment == true);

            int iMax = REF_FILES_TBLs.Max(r => r.FILE_ID);
            foreach (var eq in Equipments)
            {
                ++iMax;
                REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = iMax, FILE_PATH = eq.FILE_PATH, FILE_MODIFIED  = DateTime.Now});
            }



            foreach (var r in REF_FILES_TBLs)
            {
                // Rows without an sPDF get an empty sketch path instead of null.
                if(r.sPDF != null) r.SKETCH_CURRENT_PATH = (r.sPDF as SPDF).Path_sPDF; else r.SKETCH_CURRENT_PATH = "";

                // Every SORT is reset to 0, so the numbering below starts from scratch and SORT ==
                // 0 marks files not yet placed.
                r.SORT = 0;
            }

            iCnt = 0;

            if (REF_FILES_TBL.IsSmartSSUpdate == true)
            {
                // Referenced files are ordered by the smallest EL_REF_SORT among their elements.
                // FID 5 with sorts 3 and 9 and FID 2 with sort 7 give FID 5 first (3 < 7), and
                // negative FIDs are skipped.
                var subs = CII_EL_TBLs.Where(r => r.EL_REF_FID >= 0 && r.EL_REF_AVAIL == true)
                    .GroupBy(r => r.EL_REF_FID)
                    .OrderBy(gr => gr.Min(r => r.EL_REF_SORT))
                    .Select(gr => new { FID = gr.Key });


                foreach (var it in subs)
                {
                    REF_FILES_TBL refFile = REF_FILES_TBLs.Where(r => r.FILE_ID == it.FID).FirstOrDefault();

                    // An FID with no matching file row is skipped without using up a number.
                    if (refFile != null)
                    {
                        ++iCnt;
                        refFile.SORT = iCnt;
                    }
                }

                // Non-equipment files not yet numbered follow, ordered by FILE_NAME2.
                foreach (var r in REF_FILES_TBLs.Where(r => r.IsEquipment == false && r.SORT == 0).OrderBy(r => r.FILE_NAME2).ToList())
                {
                    ++iCnt;
                    r.SORT = iCnt;
                }

                // Equipment files come last and are numbered again here, even if the element pass
                // already gave them a value.
                foreach (var r in REF_FILES_TBLs.Where(r => r.IsEquipment == true).OrderBy(r => r.FILE_NAME2).ToList())
                {
                    ++iCnt;
                    r.SORT = iCnt;
                }
            }
            else
            {
                // Without smart update, all non-equipment files come first by FILE_NAME2, then all
                // equipment files, in one continuous sequence.
                foreach (var r in REF_FILES_TBLs.Where(r => r.IsEquipment == false).OrderBy(r => r.FILE_NAME2).ToList())
                {
                    ++iCnt;
                    r.SORT = iCnt;
                }

                foreach (var r in REF_FILES_TBLs.Where(r => r.IsEquipment == true).OrderBy(r => r.FILE_NAME2).ToList())
                {
                    ++iCnt;
                    r.SORT = iCnt;
                }
            }


            return;

        }

    }
}

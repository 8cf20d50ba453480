/*
 * Renumbers the model's nodes and orders its elements. Segments_NewNodeNumbers first rejects
 * segments that repeat a node back to back, reporting the files involved through errMsg. It then
 * walks run segments, then bend segments with their paired branch segments, then equipment
 * segments. Along the way it gives each node not seen before a new number and name in
 * REF_NODEMAPP_TBLs, and gives each element between consecutive nodes a running EL_REF_SORT. The
 * counters iNode, el and ii and the seen-node string symbols carry across all three passes, so the
 * pass order fixes the numbers; ISOsWithErrors builds the file list when a node pair has no
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Reflection.Emit;
using System.Data;
using System.Windows;
using HelixToolkit.Wpf;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAPICodePack.Dialogs;
using static System.Net.WebRequestMethods;
using System.Windows.Controls;
using System.Security.Policy;
using System.Runtime.Remoting.Contexts;
using System.Runtime.ConstrainedExecution;
using Dsafa.WpfColorPicker;
using RalleTro.Tools;
using System.Windows.Forms;
using RalleTro;
using RalleTro.Extensions;
using PdfSharp.Pdf.Content.Objects;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// On success errMsg is left as passed in. On a repeated node, or on a node pair with no
        /// element, it sets errMsg and returns early; in the second case the node map and element
        /// sorts are left partly filled.
        /// </summary>
        public void Segments_NewNodeNumbers(ref string errMsg)
        {
            // nodeInc1 is the step between nodes inside a segment and nodeInc2 the block size a
            // new segment rounds up to. With nodeInc1 = 10 and a block at 100, a segment's nodes
            // become 110, 120 and so on.
            int nodeInc1 = config_SGen.NODE_INCREASEMENT1.ToInt32();
            int nodeInc2 = config_SGen.NODE_INCREASEMENT2.ToInt32();
            // Holds the previous run segment's ID; 0 means no segment has been processed yet.
            int iSaveSegm = 0;
            long lNode = 0;
            int iNode = 0;
            String strNodes = "";
            String[] vNodes = null;
            String[] vNodes2 = null;
            int i = 0;
            int ii = 0;
            int j = 0;
            int symbolIDX = 0;
            int el = 0;

            // Holds every node already numbered, in the form "-a-b-c-". A search for "-n-"
            // therefore finds n without matching a longer number, and the leading "-" lets the
            // first node's check work.
            String symbols = "-";
            String symbol = "";
            String symbolFin = "";
            List<int> goodNodes = new List<int>();
            List<int> deletedNodes = new List<int>();
            List<FilewithError> colErr = new List<FilewithError>();

            //Verification
            foreach (var rs in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART))
            {
                // The node list is split into integers. Two equal neighbours mean a zero-length
                // element, which is traced back to the source rows and files that use that node.
                List<int> snodes = rs.SEGM_MEMO.Split2("-").Select(r => r.ToInt32()).ToList();
                for(i = 0; i < snodes.Count -1; i++)
                {
                    if(snodes[i] == snodes[i + 1])
                    {
                        // With IDF input the node may be in either node column of a source row,
                        // and the description comes from the material table; coordinates are added
                        // when a coordinate row exists.
                        if (config_SGen.SOURCE_TYPE == "IDF")
                        {
                            var q_Issue_SOURCEs = from r1 in SOURCE_TBLs
                                                  join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                                                  join r3D in REF_MATL_TBLs on r1.SOUR_MATL_ID equals r3D.MATL_ID into rs3D
                                                  from r3 in rs3D.DefaultIfEmpty()
                                                  where r1.SOUR_NODE == snodes[i] || r1.SOUR_NODE2 == snodes[i]
                                                  select new { r1.SOUR_CATE, r2.FILE_ID, r2.FILE_NAME, DESC = r3 == null ? "" : r3.MATL_DESC.Trim() };
                            // A repeated node with no matching source row adds no entry, so it
                            // does not stop the renumbering.
                            foreach (var dr in q_Issue_SOURCEs)
                            {
                                string cor = "";
                                CII_COOR_TBL corRec = CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == snodes[i]);
                                if (corRec != null)
                                {
                                    // With north along -Z, east is X and north is -Z; otherwise
                                    // east is -Z and north is -X. Elevation is Y in both cases.
                                    if (NorthDir == "-Z")
                                    {
                                        cor = $", Coordinates = [E {corRec.COOR_X}, N {-corRec.COOR_Z}, EL {corRec.COOR_Y} ]";
                                    }
                                    else
                                    {
                                        cor = $", Coordinates = [E {-corRec.COOR_Z}, N {-corRec.COOR_X}, EL {corRec.COOR_Y} ]";
                                    }
                                }
                                colErr.Add(new FilewithError() { FID = dr.FILE_ID, FName = dr.FILE_NAME, ErrDesc = $"Unexpected Error for sybol key = [{dr.SOUR_CATE}], Node = {snodes[i]}, description = [{dr.DESC}]{(cor == "" ? "" : cor)}" });
                            }
                        }
                        else
                        {
                            // For other input only the first node column is matched. The
                            // description is taken from the same component's ITEM-DESCRIPTION row
                            // with that keyword removed, and no coordinates are added.
                            var q_Issue_SOURCEs = from r1 in SOURCE_TBLs
                                                  join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                                                  join r3D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r1.SOUR_COMP_NO equals r3D.SOUR_COMP_NO into rs3D
                                                  from r3 in rs3D.DefaultIfEmpty()
                                                  where r1.SOUR_NODE == snodes[i]
                                                  select new { r1.SOUR_CATE, r2.FILE_ID, r2.FILE_NAME, DESC = r3 == null ? "" : r3.SOUR_CONTENTS.Replace("ITEM-DESCRIPTION", "").Trim() };
                            foreach (var dr in q_Issue_SOURCEs)
                            {
                                colErr.Add(new FilewithError() { FID = dr.FILE_ID, FName = dr.FILE_NAME, ErrDesc = $"Unexpected Error for sybol key = [{dr.SOUR_CATE}], Node = {snodes[i]}, description = [{dr.DESC}]" });
                            }
                        }
                    }
                }
            }
            // All errors are gathered before reporting. The message lists each file once and then
            // each distinct description, and the sentence about duplicate sections appears only
            // when there are two or more entries.
            if (colErr.Count > 0)
            {
                errMsg = "Following ISOs seem to have some errors such as zero length elements.";
                if(colErr.Count > 1)
                {
                    errMsg = errMsg + "\r\nOr duplicate sections with different lengths from multiple files.\r\n";
                }
                errMsg = errMsg + "\r\n" + string.Join( Environment.NewLine, colErr.Select(r => r.FName).Distinct() );
                errMsg = errMsg + "\r\n" + "\r\n" + "See following items.";
                errMsg = errMsg + "\r\n" + string.Join(Environment.NewLine, colErr.Select(r => r.ErrDesc).Distinct());
                return;

            }


            // The map is rebuilt from scratch, and every element is reset to unsorted (0) and
            // available, so the final step can drop just the elements no segment reached.
            REF_NODEMAPP_TBLs.Clear();
            var queryEL = from r in CII_EL_TBLs select r;
            foreach(var r in queryEL)
            {
                r.EL_REF_SORT = 0;
                r.EL_REF_AVAIL = true;
            }
            // Run segments come first, in SEGM_SORT order. Equipment parts and header types 9, 10,
            // 11, 19, 20 and 21 are left for the passes below.
            var query_SEGMs = from r in REF_SEGM_TBLs where r.SEGM_REF_AVAIL && r.SEGM_HEADERTYPE != SEGM_HTYPES.EQUIPMENT_PART 
                              && r.SEGM_HEADERTYPE != 9 && r.SEGM_HEADERTYPE != 10
                              && r.SEGM_HEADERTYPE != 11 && r.SEGM_HEADERTYPE != 19 && r.SEGM_HEADERTYPE != 20 
                              && r.SEGM_HEADERTYPE != 21
                              orderby r.SEGM_SORT select r;
            iNode = 0;
            el = 0;
            symbols = "-";
            ii = 0;
            foreach (var row in query_SEGMs)
            {
                ii = ii + 1;
                strNodes = row.SEGM_MEMO;
                // ii counts segments across all passes, so each segment, branch and equipment
                // sub-run gets its own name from NTL_SEGM_NAME.
                symbol = NTL_SEGM_NAME(ii);
                vNodes = strNodes.Split2('-');



                // When the segment ID changes, iNode jumps to the next multiple of nodeInc2
                // strictly above it. With nodeInc2 = 100, 130 becomes 200 and 200 becomes 300.
                if (iSaveSegm != 0)
                {
                    if (iSaveSegm != row.SEGM_ID)
                    {

                        iNode = ((iNode + nodeInc2 ) / nodeInc2) * nodeInc2;
                    }
                }
                // A type-0 segment names its nodes from index 0 and any other type from 1, because
                // symbolIDX is raised before each name is built.
                if (row.SEGM_STYPE == 0 )
                {
                    symbolIDX = -1;
                }
                else
                {
                    symbolIDX = 0;
                }
                for (i = 0; i < vNodes.Length; i++)
                {
                    lNode = Convert.ToInt64(vNodes[i]);
                    // A node already numbered by an earlier segment, such as a shared start node,
                    // keeps its first mapping and gets no new number or name here.
                    if (symbols.InStr("-" + lNode.ToString() + "-") == 0)
                    {
                        symbols = symbols + lNode.ToString() + "-";
                        if (row.SEGM_HEADERTYPE != 9 && row.SEGM_HEADERTYPE != 10)
                        {
                            iNode = iNode + nodeInc1;
                        }
                        symbolIDX += 1;
                        // A name is the segment symbol plus a two-digit index while that fits in
                        // four characters. For a two-character symbol "AB", index 5 gives "AB05",
                        // 100 gives "00AB" and 203 gives "A03B".
                        if ((symbol + symbolIDX.ToString("00")).Length <= 4)
                        {
                            symbolFin = symbol + symbolIDX.ToString("00");
                        }
                        else
                        {
                            if (symbolIDX <= 199)
                            {
                                symbolFin = (symbolIDX - 100).ToString("00") + symbol;
                            }
                            else
                            {
                                string tt = symbol.Left(1);
                                symbolFin = tt + (symbolIDX - 200).ToString("00") + symbol.Right(1);
                            }
                        }

                        // The bend and equipment passes below find nodes in these rows by
                        // NODE_OLD.
                        REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_OLD = (int)lNode, NODE_NEW = iNode, NODE_NEW_NTL = symbolFin });
                    }
                }
                // Each consecutive node pair must match an element stored in that same direction.
                // el keeps counting across segments, so EL_REF_SORT gives the overall element
                // order.
                for ( i = 0;i < vNodes.Length - 1; i++ )
                {
                    el = el + 1;
                    var q = CII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == vNodes[i].ToInt32() && r.EL_TO == vNodes[i + 1].ToInt32());
                    if (q != null)
                        q.EL_REF_SORT = el;
                    else
                    {
                        // A node pair with no element ends the method, and the message names the
                        // files that mention either node.
                        errMsg = ISOsWithErrors(vNodes[i].ToInt32(), vNodes[i + 1].ToInt32());
                        return;

                    }
                }
                


                
                // Remembered so that the next row starts a new block only when the segment ID
                // changes.
                iSaveSegm = row.SEGM_ID;

 
            }
            // Bends are types 9, 10, 19 and 20. Each is left-joined to any type 11 or 21 segment
            // with the same start node, and that segment's node list becomes SEGM_MEMO2.
            var query_Bends = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && new int[] { 9, 10, 19, 20 }.Contains(r.SEGM_HEADERTYPE))
                              join r2D in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL && (r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 21)) on r1.SEGM_SNODE equals r2D.SEGM_SNODE into rs2D
                              from r2 in rs2D.DefaultIfEmpty()
                              orderby r1.SEGM_SORT
                              select new { r1.SEGM_STYPE, r1.SEGM_SNODE, r1.SEGM_MEMO, r1.SEGM_HEADERTYPE, SEGM_MEMO2 = r2 == null ? null : r2.SEGM_MEMO };

            foreach(var r3 in query_Bends)
            {
                ii = ii + 1;
                strNodes = r3.SEGM_MEMO;
                symbol = NTL_SEGM_NAME(ii);
                vNodes = strNodes.Split2('-');
                // The start node's mapping. The map rows carry no segment of their own: they are
                // added segment by segment above, so types 9 and 19 (bend stubs) take the node's
                // first mapping and other bends the one added last, from the latest run segment.
                var query_SEGMAPPs = REF_NODEMAPP_TBLs.Where(r => r.NODE_OLD == r3.SEGM_SNODE);
                var rec2 = (r3.SEGM_HEADERTYPE == 9 || r3.SEGM_HEADERTYPE == 19) ? query_SEGMAPPs.FirstOrDefault() : query_SEGMAPPs.LastOrDefault();
                // A bend continues from its start node's new number. If the start node has no
                // mapping, the bend starts a fresh block, as a new run segment does.
                if (rec2 != null)
                {
                    iNode = rec2.NODE_NEW;
                }
                else
                {
                    iNode = ((iNode + nodeInc2) / nodeInc2) * nodeInc2;
                }

                if (r3.SEGM_STYPE == 0)
                {
                    symbolIDX = -1;
                }
                else
                {
                    symbolIDX = 0;
                }
                for (i = 0; i < vNodes.Length; i++)
                {
                    lNode = Convert.ToInt32(vNodes[i]);
                    if (symbols.InStr("-" + lNode.ToString() + "-") == 0)
                    {
                        symbols = symbols + lNode.ToString() + "-";
                        // Bend nodes step by 1, not by nodeInc1. For types 9 and 19 a start node
                        // mapped earlier is skipped, so a start at 150 gives the next nodes 152,
                        // 153. A new start node at block 300 gets 299, and the next node 301.
                        if (r3.SEGM_HEADERTYPE == 9 || r3.SEGM_HEADERTYPE == 19)
                        {
                            if (i == 0)
                            {
                                iNode = iNode - 1;
                            }
                            else if (i == 1)
                            {
                                iNode = iNode + 2;
                            }
                            else
                            {
                                iNode += 1;
                            }
                        }
                        else
                        {
                            // Other bends keep the current number for a new first node and add 1
                            // for each later node, so from 150 they give 151, 152.
                            if (i > 0)
                            {
                                iNode += 1;
                            }
                        }
                        symbolIDX += 1;
                        if ((symbol + symbolIDX.ToString("00")).Length <= 4)
                        {
                            symbolFin = symbol + symbolIDX.ToString("00");
                        }

                        REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_OLD = (int)lNode, NODE_NEW = iNode, NODE_NEW_NTL = symbolFin });
                    }
                }
                for (i = 0; i < vNodes.Length - 1; i++)
                {
                    el = el + 1;
                    // If no element runs from vNodes[i] to vNodes[i + 1] in that direction, the
                    // files are reported and the method returns, as in the run loop.
                    var rr = CII_EL_TBLs.Where(r => r.EL_FROM == vNodes[i].ToInt32() && r.EL_TO == vNodes[i + 1].ToInt32()).FirstOrDefault();
                    if (rr == null)
                    {
                        errMsg = ISOsWithErrors(vNodes[i].ToInt32(), vNodes[i + 1].ToInt32());
                        return;
                    }
                    rr.EL_REF_SORT = el;
                }
                // The joined branch segment is numbered straight after the bend. It takes the next
                // ii for its name, names its nodes from index 1, and adds 1 for each new node
                // after its first.
                if (r3.SEGM_MEMO2 != null)
                {
                    ii = ii + 1;
                    symbol = NTL_SEGM_NAME(ii);
                    strNodes = r3.SEGM_MEMO2;
                    vNodes = strNodes.Split2('-');
                    symbolIDX = 0;
                    for (i = 0; i < vNodes.Length; i++)
                    {
                        lNode = Convert.ToInt32(vNodes[i]);
                        if (symbols.InStr("-" + lNode.ToString() + "-") == 0)
                        {
                            symbols = symbols + lNode.ToString() + "-";
                            if(i > 0)
                            {
                                iNode += 1;
                            }
                            symbolIDX += 1;
                            if ((symbol + symbolIDX.ToString("00")).Length <= 4)
                            {
                                symbolFin = symbol + symbolIDX.ToString("00");
                            }

                            REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_OLD = (int)lNode, NODE_NEW = iNode, NODE_NEW_NTL = symbolFin });
                        }
                    }
                    for (i = 0; i < vNodes.Length - 1; i++)
                    {
                        el = el + 1;
                        var rr = CII_EL_TBLs.Where(r => r.EL_FROM == vNodes[i].ToInt32() && r.EL_TO == vNodes[i + 1].ToInt32()).First();
                        rr.EL_REF_SORT = el;
                    }

                }
            }
            // Equipment segments are placed after every existing ID: the highest SEGM_ID is the
            // base, so the first one placed gets SEGM_SORT = max + 1.
            int maxSegm = REF_SEGM_TBLs.Max(r => r.SEGM_ID);
            // Links each equipment-part segment to the equipment whose nozzle-0 node appears in
            // its node list. The surrounding dashes stop node 12 from matching inside "-120-".
            var j_SEGM_EQ_REFUncon = from r1 in REF_SEGM_TBLs
                                     where r1.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART
                                     from r2 in REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO == 0)
                                     where r1.SEGM_MEMO.Contains("-" + r2.EQ_NOZ_NODE.ToString() + "-")
                                     select new { SEGM_ID = r1.SEGM_ID, r2.EQ_NAME };
            // Then finds every other nozzle of the same equipment name, and the new number its
            // node (in either node column) received in the passes above.
            var j_SEGM_EQ_REF = from ra in j_SEGM_EQ_REFUncon
                                join r1 in REF_EQ_TBLs.Where(r => r.EQ_NOZ_NO != 0)
                                //S-Gen v2.3.0.0 1. EQ Nodes must be determined by name matching based in old structure
                                on ra.EQ_NAME equals r1.EQ_NAME
                                from r2 in REF_NODEMAPP_TBLs
                                where r1.EQ_NOZ_NODE == r2.NODE_OLD || r1.EQ_NOZ_NODE2 == r2.NODE_OLD
                                select new { ra.SEGM_ID, NODE_NEW = r2.NODE_NEW };
            // Orders segments by the lowest new number among their nozzles, so each piece of
            // equipment follows the pipe it connects to. Segments with no mapped nozzle are
            // missing from this list and keep their old SEGM_SORT.
            var query_EQs = (from r in j_SEGM_EQ_REF
                             group r by r.SEGM_ID into gr
                             orderby gr.Min(r => r.NODE_NEW)
                             select new { SEGM_ID = gr.Key }).ToList();


            foreach(var rec in query_EQs) {
                maxSegm += 1;
                var rs = (from jr in REF_SEGM_TBLs where jr.SEGM_ID == rec.SEGM_ID select jr).First();
                rs.SEGM_SORT = maxSegm;
            }

            // Equipment numbering starts above the highest number used so far.
            if (REF_NODEMAPP_TBLs.Count > 0)
            {
                iNode = (from r in REF_NODEMAPP_TBLs select r.NODE_NEW).Max();
            }
            else
            {
                iNode = 0;
            }
            // i = -1 marks the first equipment segment. After the inner loop i is at least 1,
            // since Split always returns at least one element, so later segments use the plain
            // round-up.
            i = -1;
            lNode = 0;
            // Ordered by the SEGM_SORT values just assigned, so this pass has to run after the
            // loop above.
            var query_BENDs = from r in REF_SEGM_TBLs
                              where r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART
                              orderby r.SEGM_SORT
                              select r;
            foreach (var row in query_BENDs)
            {
                // SEGM_MEMO holds sub-runs separated by ';', each a dash list. Each sub-run gets
                // its own name, and only the first names its nodes from index 0.
                vNodes = row.SEGM_MEMO.Split(';');
                // The first equipment block starts at 10000 if every number so far is below it,
                // else at 20000 if below that, else at the next nodeInc2 multiple. For example, a
                // highest number of 12340 gives 20000.
                if (i == -1)
                {
                    if (iNode < 10000)
                    {
                        iNode = 10000;
                    }
                    else if (iNode < 20000)
                    {
                        iNode = 20000;
                    }
                    else
                    {
                        iNode = ((iNode + nodeInc2) / nodeInc2) * nodeInc2;
                    }

                }
                else
                {
                    iNode = ((iNode + nodeInc2) / nodeInc2) * nodeInc2;
                }

                //Segment is devieded
                for (i = 0; i < vNodes.Length; i++)
                {
                    ii = ii + 1;
                    symbol = NTL_SEGM_NAME(ii);
                    strNodes = vNodes[i].Trim();
                    vNodes2 = strNodes.Split2('-');
                    if (i == 0)
                    {
                        symbolIDX = -1;
                    }
                    else
                    {
                        symbolIDX = 0;
                    }
                    for (j = 0; j < vNodes2.Length; j++)
                    {
                        lNode = vNodes2[j].ToInt32();
                        if (symbols.InStr("-" + lNode.ToString() + "-") == 0)
                        {
                            symbols = symbols + lNode.ToString() + "-";
                            // Equipment nodes step by nodeInc1, as run nodes do, and there is no
                            // round-up between sub-runs of one segment.
                            iNode = iNode + nodeInc1;
                            symbolIDX += 1;
                            if ((symbol + symbolIDX.ToString("00")).Length <= 4)
                            {
                                symbolFin = symbol + symbolIDX.ToString("00");
                            }
                            else
                            {
                                if (symbolIDX <= 199)
                                {
                                    symbolFin = (symbolIDX - 100).ToString("00") + symbol;
                                }
                                else
                                {
                                    string tt = symbol.Left(1);
                                    symbolFin = tt + (symbolIDX - 200).ToString("00") + symbol.Right(1);
                                }
                            }

                            REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL() { NODE_OLD = (int)lNode, NODE_NEW = iNode, NODE_NEW_NTL = symbolFin });
                        }
                    }

                    for (j = 0; j < vNodes2.Length - 1; j++)
                    {
                        el = el + 1;
                        var rr = CII_EL_TBLs.Where(r => r.EL_FROM == vNodes2[j].ToInt32() && r.EL_TO == vNodes2[j + 1].ToInt32()).First();
                        rr.EL_REF_SORT = el;
                    }
                }
                
            }
            // Elements that no pass reached keep sort 0 and are marked unavailable rather than
            // removed.
            var deleteRec1 = from r in CII_EL_TBLs where r.EL_REF_SORT == 0 select r;
            foreach(var r in deleteRec1)
            {
                r.EL_REF_AVAIL = false;
            }
        }

        /// <summary>
        /// The error message that names the ISO files whose source rows touch either node.
        /// </summary>
        string ISOsWithErrors(int node1, int node2)
        {
            // A file is named when any of its source rows has either node in either node column,
            // and each file appears once.
            var q1 = from r1 in SOURCE_TBLs
                     join r2 in REF_FILES_TBLs on r1.SOUR_FID equals r2.FILE_ID
                     where r1.SOUR_NODE == node1 || r1.SOUR_NODE == node2 || r1.SOUR_NODE2 == node1 || r1.SOUR_NODE2 == node2
                     select r2.FILE_NAME;
            return "Following ISOs seem to have some errors.\r\n" + string.Join(Environment.NewLine, q1.Distinct());
        }
    }
}

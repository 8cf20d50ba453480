/*
 * Builds the pipe segment table REF_SEGM_TBLs from the element table CII_EL_TBLs, running on a
 * BackgroundWorker that gets a progress report and a cancellation check between steps. Segments
 * are started at reference-branch elements and at free pipe ends, then traced node by node through
 * elements not yet claimed. Each claimed element is stamped with its segment ID in EL_REF_SEGNO
 * and is flipped in place where needed so that it points along the walk. Elements left unclaimed
 * after tracing are handed to the ring routines, and then sizes are corrected, empty segments
 * dropped and the merge, connect, split, volume, sort and part steps run in a fixed order.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Collections.Generic;
using System.ComponentModel;
using System.Media;
using System.Windows.Input;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;
using ADODB;
namespace S_Gen
{
    public partial class SGen
    {
        #region "Form Codes - Main Module"

        /// <summary>
        /// Rebuilds REF_SEGM_TBLs from scratch and mutates CII_EL_TBLs (EL_REF_BRAN, EL_REF_SEGNO,
        /// node order, DX/DY/DZ and reference vectors), so it expects EL_REF_SEGNO to be 0 for
        /// elements that are still free; sender must be a BackgroundWorker that reports progress,
        /// since every step casts it and calls ReportProgress.
        /// </summary>
        private void TableFill_ELEMENTS_NEWSEGMENTS(object sender)
        {
            //Rev20190508
            string Str1 = "";
            // NE is the running segment ID, sNODE the node the walk is currently at (0 stops the
            // walk), and gNODE the last node reached, which becomes the segment end node.
            int NE = 0, sNODE = 0, gNODE = 0;
            // Pipe sizes are kept as strings and compared through Convert.ToInt32, so a size that
            // is not an integer string throws a FormatException during tracing.
            string minps = "", maxps = "", Strps = "";
            // stype is written as SEGM_STYPE (1 for segments started at branch elements, 0 for
            // free ends); etype is written as SEGM_ETYPE, and the walk sets it to 1 where it stops
            // at a branch or at a junction with no aligned continuation, and to 0 at a dead end.
            int stype = 0, etype = 0;
            double svx = 0, svy = 0, svz = 0;
            int z = 0;
            int ERROR = 0;

            //Rev20190508 - Add "Bent-Cross Support"
            List<SOURCE_TBL> SOURCE_TBLs1 = SOURCE_TBLs;
            int STARTNODE = 0, EL_ID = 0, EL_TYPE = 0;
            double NSP = 0, DX = 0, DY = 0;

            string[] str2;
            double od = 0;
            string npsstr = "";
            // BranStr collects the start nodes of branch segments as "-a-b-c-", so a search for
            // "-n-" matches whole node numbers only.
            string BranStr = "";

            //Rev20190508
            REF_SEGM_TBLs.Clear();

            // Selects branch elements whose EL_FROM node touches a non-branch element with
            // EL_RBAUX above 0, a larger EL_OD and a nearly parallel or antiparallel reference
            // vector (absolute dot product above 0.99).
            var results005 = from r in CII_EL_TBLs
                             where r.EL_REF_BRAN == 1
                             from r1 in CII_EL_TBLs
                             where r1.EL_REF_BRAN == 0 && r1.EL_RBAUX > 0
                             where r.EL_FROM == r1.EL_FROM || r.EL_FROM == r1.EL_TO
                             where r1.EL_OD > r.EL_OD && ((r.EL_REF_VX * r1.EL_REF_VX) + (r.EL_REF_VY * r1.EL_REF_VY) + (r.EL_REF_VZ * r1.EL_REF_VZ)).Abs() > 0.99
                             select r;
                             
            // ToList fixes the matched set before any flag changes, because the query itself
            // filters on EL_REF_BRAN.
            foreach (var x05 in results005.ToList())
            {
                // Such an element is no longer treated as a branch start, so it is traced as an
                // ordinary element.
                x05.EL_REF_BRAN = 0;
            }

            Status = "Making Segments (Step-1/10)...";
            Progress = 80;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            // Every cancellation check returns at once, leaving REF_SEGM_TBLs and CII_EL_TBLs as
            // far as they were built.
            if ((sender as BackgroundWorker).CancellationPending) return;
        
            //Rev20190429 - Rev20190628
            NE = 0;
            stype = 1;
            // Step 1: each remaining branch element, in EL_ID order, opens a segment of type 1 at
            // its EL_FROM node, pointing along its own reference vector.
            var results002 = from r in CII_EL_TBLs
                             where r.EL_REF_BRAN == 1
                             orderby r.EL_ID
                             select r;

            foreach (var r02 in results002)
            {
                NE++;

                //Rev20190508
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = NE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = stype;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = r02.EL_REF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = r02.EL_FROM;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = r02.EL_REF_VX;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = r02.EL_REF_VY;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = r02.EL_REF_VZ;
                // The memo records visited nodes as "-n-"; the walk appends "m-" per element, so a
                // segment from node 10 to 30 via 20 reads "-10-20-30-".
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r02.EL_FROM.ToString() + "-";
                
                if (BranStr == "")
                {
                    BranStr = "-" + r02.EL_FROM.ToString() + "-";
                }
                else
                {
                    BranStr = BranStr + r02.EL_FROM.ToString() + "-";
                }
            }
            
            Status = "Making Segments (Step-2/10)...";
            Progress = 81;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;
            
            stype = 0;    
            //Rev20190508 - Add "Bent-Cross Support"
            var RESULTS002 = (from r in CII_EL_TBLs select new { r.EL_ID, NODE = r.EL_FROM }).Union(from r in CII_EL_TBLs select new { r.EL_ID, NODE = r.EL_TO });

            // A node used by exactly one element is a free pipe end; ELID is the ID of that single
            // element.
            var RESULTS003 = from gr in RESULTS002.GroupBy(r => r.NODE) where gr.Count() == 1
                             select new { NODE = gr.Key, ELID = gr.Min(r1 => r1.EL_ID) };


            //Rev20190508 - Add "Bent-Cross Support"
            var RESULTS004 = from r1 in RESULTS003 join r2 in CII_EL_TBLs on r1.ELID equals r2.EL_ID
                             select new { r1.NODE, r2.EL_ID, r2.EL_FROM, r2.EL_TO, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ, r2.EL_REF_PSIZE };
            // Each free end opens a segment of type 0; NE continues from step 1, so IDs stay
            // unique across both kinds.
            foreach (var r04 in RESULTS004.OrderBy(a => a.EL_ID))
            {
                NE++;

                //Rev20190508
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = NE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = stype;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = r04.EL_REF_PSIZE;

                // If the free end is the element's EL_FROM, the element already points away from
                // the end and its vector is used as is.
                if (r04.NODE == r04.EL_FROM)
                {
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = r04.EL_FROM;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = r04.EL_REF_VX;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = r04.EL_REF_VY;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = r04.EL_REF_VZ;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r04.EL_FROM.ToString() + "-";
                }
                else
                {
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = NE;
                    // Otherwise the end is EL_TO, so the start vector is negated and
                    // ReverseElement is called with the element ID.
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = r04.EL_TO;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = r04.EL_REF_VX * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = r04.EL_REF_VY * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = r04.EL_REF_VZ * -1;
                    REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = "-" + r04.EL_TO.ToString() + "-";
                    ReverseElement(r04.EL_ID);
                }
            }

            Status = "Making Segments (Step-3/10)...";
            Progress = 82;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            //Rev20190508
            var results03 = from r in REF_SEGM_TBLs orderby r.SEGM_STYPE descending, r.SEGM_ID select r;

            z = 0;
            foreach (var r03 in results03)
            {
                z++;

                sNODE = r03.SEGM_SNODE;
                Str1 = r03.SEGM_MEMO;
                // NE now holds the ID of the segment being traced, and claimed elements are
                // stamped with it.
                NE = r03.SEGM_ID;

                svx = r03.SEGM_SVX;
                svy = r03.SEGM_SVY;
                svz = r03.SEGM_SVZ;

                minps = r03.SEGM_SPSIZE;
                maxps = r03.SEGM_SPSIZE;
                //Rev20190508
                while (sNODE != 0)
                {
                    // Candidates are unclaimed elements touching the current node, in EL_ID order;
                    // the query is deferred and reruns on each Count call.
                    var results032 = from r in CII_EL_TBLs
                                     where r.EL_REF_SEGNO == 0 && (r.EL_FROM == sNODE || r.EL_TO == sNODE)
                                     orderby r.EL_ID
                                     select r;
                    // Exactly one candidate: the walk continues through it whatever its direction.
                    if (results032.Count() == 1)
                    {
                        var r4 = results032.FirstOrDefault();

                        Strps = r4.EL_REF_PSIZE;
                        // Min and max sizes compare numerically, e.g. sizes "6", "4", "8" along a
                        // segment give min "4" and max "8".
                        if (Convert.ToInt32(Strps) < Convert.ToInt32(minps))
                        {
                            minps = Strps;
                        }
                        else if (Convert.ToInt32(Strps) > Convert.ToInt32(maxps))
                        {
                            maxps = Strps;
                        }

                        // The element leads away if sNODE is its EL_FROM; the walk moves to EL_TO
                        // and keeps its vector.
                        if (r4.EL_TO != sNODE)
                        {
                            Str1 = Str1 + r4.EL_TO.ToString() + "-";
                            sNODE = r4.EL_TO;
                            svx = r4.EL_REF_VX;
                            svy = r4.EL_REF_VY;
                            svz = r4.EL_REF_VZ;
                            r4.EL_REF_SEGNO = NE;
                            gNODE = sNODE;
                        }
                        else
                        {
                            // Otherwise the element points at sNODE, so the walk moves to its
                            // EL_FROM and the element is flipped in place by swapping its nodes
                            // and negating DX/DY/DZ and its vector, so it runs along the segment.
                            Str1 = Str1 + r4.EL_FROM.ToString() + "-";
                            sNODE = r4.EL_FROM;
                            svx = r4.EL_REF_VX * -1;
                            svy = r4.EL_REF_VY * -1;
                            svz = r4.EL_REF_VZ * -1;
                            r4.EL_REF_SEGNO = NE;
                            r4.EL_FROM = r4.EL_TO;
                            r4.EL_TO = sNODE;

                            r4.EL_DX = r4.EL_DX * -1;
                            r4.EL_DY = r4.EL_DY * -1;
                            r4.EL_DZ = r4.EL_DZ * -1;

                            r4.EL_REF_VX = r4.EL_REF_VX * -1;
                            r4.EL_REF_VY = r4.EL_REF_VY * -1;
                            r4.EL_REF_VZ = r4.EL_REF_VZ * -1;
                            gNODE = sNODE;
                        }

                        // When the memo splits into two parts under Split2, the segment's start
                        // vector is overwritten with the direction just taken.
                        if (Str1.Split2('-').Length == 2)
                        {
                            r03.SEGM_SVX = svx;
                            r03.SEGM_SVY = svy;
                            r03.SEGM_SVZ = svz;
                        }

                        // Reaching a branch element can end the segment; Split on '-' of "-10-20-"
                        // gives four parts, so Length - 1 equals the number of nodes plus one.
                        if (r4.EL_REF_BRAN == 1)
                        {
                            str2 = Str1.Split(new char[] { '-' });
                            // Three or more nodes visited (e.g. "-10-20-30-" gives 5 parts, so 4)
                            // ends the segment at this node with etype 1.
                            if (str2.Length - 1 >= 4)
                            {
                                sNODE = 0;
                                etype = 1;
                            }
                            else if (str2.Length - 1 == 3)
                            {
                                // With only two nodes visited and both of them branch start nodes
                                // in BranStr, the segment continues only if an unclaimed element
                                // at the new node runs parallel to the element just taken; if none
                                // exists it ends with etype 1.
                                if (StringExtensions.InStr(BranStr, "-" + str2[1] + "-") != 0 && StringExtensions.InStr(BranStr, "-" + str2[2] + "-") != 0)
                                {
                                    var results033 = from r in CII_EL_TBLs
                                                     where r.EL_REF_SEGNO == 0 && (r.EL_FROM == sNODE || r.EL_TO == sNODE) && Math.Abs((r.EL_REF_VX * r4.EL_REF_VX) + (r.EL_REF_VY * r4.EL_REF_VY) + (r.EL_REF_VZ * r4.EL_REF_VZ)) > 0.99
                                                     select r;
                                    if (results033.FirstOrDefault() == null)
                                    {
                                        sNODE = 0;
                                        etype = 1;
                                    }
                                }
                            }
                        }
                    }
                    else if (results032.Count() > 1)
                    {
                        // At a junction where Split2 gives one part, a stop is made here with
                        // etype 0 only if no candidate starts at sNODE along the current direction
                        // and none ends at sNODE against it.
                        if (Str1.Split2("-").Count() == 1 && 
                            results032.Where(r => r.EL_FROM == sNODE && ((svx * r.EL_REF_VX) + (svy * r.EL_REF_VY) + (svz * r.EL_REF_VZ) > 0.99)).Count() == 0 &&
                            results032.Where(r => r.EL_TO == sNODE && ((svx * r.EL_REF_VX) + (svy * r.EL_REF_VY) + (svz * r.EL_REF_VZ) < -0.99)).Count() == 0)
                        {
                            gNODE = sNODE;
                            sNODE = 0;
                            etype = 0;
                        }
                        else
                        {
                            // Otherwise the first candidate in EL_ID order aligned with the
                            // current direction (dot above 0.99) continues the walk from its
                            // EL_TO.
                            foreach (var r032 in results032.ToList())
                            {
                                if ((svx * r032.EL_REF_VX) + (svy * r032.EL_REF_VY) + (svz * r032.EL_REF_VZ) > 0.99)
                                {
                                    Strps = r032.EL_REF_PSIZE;
                                    if (Convert.ToInt32(Strps) < Convert.ToInt32(minps))
                                    {
                                        minps = Strps;
                                    }

                                    else if (Convert.ToInt32(Strps) > Convert.ToInt32(maxps))
                                    {
                                        maxps = Strps;
                                    }
                                    Str1 = Str1 + r032.EL_TO.ToString() + "-";
                                    gNODE = r032.EL_TO;
                                    sNODE = r032.EL_TO;
                                    svx = r032.EL_REF_VX;
                                    svy = r032.EL_REF_VY;
                                    svz = r032.EL_REF_VZ;
                                    r032.EL_REF_SEGNO = NE;
                                    break;
                                }
                                else if ((svx * r032.EL_REF_VX) + (svy * r032.EL_REF_VY) + (svz * r032.EL_REF_VZ) < -0.99)
                                {
                                    Strps = r032.EL_REF_PSIZE;
                                    if (Convert.ToInt32(Strps) < Convert.ToInt32(minps))
                                    {
                                        minps = Strps;
                                    }

                                    else if (Convert.ToInt32(Strps) > Convert.ToInt32(maxps))
                                    {
                                        maxps = Strps;
                                    }

                                    Str1 = Str1 + r032.EL_FROM.ToString() + "-";
                                    gNODE = r032.EL_FROM;
                                    sNODE = r032.EL_FROM;
                                    svx = r032.EL_REF_VX * -1;
                                    svy = r032.EL_REF_VY * -1;
                                    svz = r032.EL_REF_VZ * -1;
                                    r032.EL_REF_SEGNO = NE;
                                    r032.EL_FROM = r032.EL_TO;
                                    r032.EL_TO = sNODE;

                                    r032.EL_DX = r032.EL_DX * -1;
                                    r032.EL_DY = r032.EL_DY * -1;
                                    r032.EL_DZ = r032.EL_DZ * -1;

                                    r032.EL_REF_VX = r032.EL_REF_VX * -1;
                                    r032.EL_REF_VY = r032.EL_REF_VY * -1;
                                    r032.EL_REF_VZ = r032.EL_REF_VZ * -1;
                                    break;
                                }
                                else
                                {
                                    // A candidate that is neither sets the stop markers, but the
                                    // loop goes on, so a later aligned candidate still picks the
                                    // next node; gNODE keeps the last node reached.
                                    sNODE = 0;
                                    etype = 1;
                                }
                            }
                        }
                    }
                    else if (results032.Count() == 0)
                    {
                        // No unclaimed element touches this node: a dead end, so it becomes the
                        // end node with etype 0.
                        gNODE = sNODE;
                        sNODE = 0; etype = 0;
                    }
                }
                // The end vector is the direction of the last element taken; SEGM_EPSIZE takes the
                // size held in Strps when the walk stopped.
                r03.SEGM_ENODE = gNODE;
                r03.SEGM_MEMO = Str1;
                r03.SEGM_EVX = svx;
                r03.SEGM_EVY = svy;
                r03.SEGM_EVZ = svz;
                r03.SEGM_ETYPE = etype;
                r03.SEGM_EPSIZE = Strps;
                r03.SEGM_MINPSIZE = minps;
                r03.SEGM_MAXPSIZE = maxps;
            }

            Status = "Making Segments (Step-3.1/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Step 3.1: elements still unclaimed were not reachable from any start, so they are
            // handed to FIND_START_RING and NEWSEGMENTS_RING, with NE passed by value as the last
            // traced segment ID.
            do
            {
                (sender as BackgroundWorker).ReportProgress(Progress, Status);
                if ((sender as BackgroundWorker).CancellationPending) return;

                var results02 = from r in CII_EL_TBLs
                                where r.EL_REF_SEGNO == 0
                                orderby r.EL_ID
                                select r;
                // z = 0 repeats the loop, and it ends only when no element has EL_REF_SEGNO 0, so
                // it ends only if each pass leaves fewer unclaimed elements.
                if (results02.Count() > 0)
                {
                    z = 0;
                    FIND_START_RING(ref STARTNODE, ref EL_ID, ref EL_TYPE, ref Strps, ref NSP, ref DX, ref DY);
                    NEWSEGMENTS_RING(STARTNODE, EL_ID, EL_TYPE, Strps, NSP, DX, DY, NE, ref ERROR, sender);

                    (sender as BackgroundWorker).ReportProgress(Progress, Status);
                    if ((sender as BackgroundWorker).CancellationPending) return;

                    // ERROR 0 after the ring call is reported as an unconnected component; the
                    // loop then repeats rather than stopping.
                    if (ERROR == 0)
                    {
                        Status = "Error: Sorry, there is a component which is not connected properly";
                        (sender as BackgroundWorker).ReportProgress(Progress, Status);
                        if ((sender as BackgroundWorker).CancellationPending) return;
                    }
                    
                }
                else
                {
                    z = 1;
                }
            } while (z == 0);

            // Step 4: free-end segments whose start node touches an element with EL_REDAUX above
            // 0; a segment can match more than once, which only repeats the same assignment.
            var results071 = from r in REF_SEGM_TBLs
                             where r.SEGM_STYPE == 0
                             from r1 in CII_EL_TBLs
                             where r1.EL_REDAUX > 0
                             where r.SEGM_SNODE == r1.EL_FROM || r.SEGM_SNODE == r1.EL_TO
                             select r;

            Status = "Making Segments (Step-4/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;
         
            var results072 = from r1 in results071
                             join r2 in CII_COOR_TBLs on r1.SEGM_SNODE equals r2.COOR_NODE
                             orderby r1.SEGM_ID
                             select new { r1.SEGM_ID, r1.SEGM_SNODE, r1.SEGM_SPSIZE, r2.COOR_REF_PSIZEN };

            foreach (var r72 in results072)
            {
                // The node's size from the coordinate table is converted to an outside diameter
                // and back to a size string, and that string replaces the start size when it
                // differs.
                NSP = r72.COOR_REF_PSIZEN;
                od = Convert.ToDouble(StringExtensions.ODfromNPS(NSP.ToString("0.0000")));
                npsstr = od.NPSFROMOD("mm");
                Strps = npsstr.PSize();

                if (r72.SEGM_SPSIZE != Strps)
                {
                    var results073 = from r in REF_SEGM_TBLs where r.SEGM_ID == r72.SEGM_ID select r;
                    foreach (var r73 in results073)
                    {
                        r73.SEGM_SPSIZE = Strps;
                    }
                }
            }

            Status = "Making Segments (Step-5/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Step 5 repeats the same size correction for end nodes of segments with etype 0,
            // writing SEGM_EPSIZE.
            var results081 = from r in REF_SEGM_TBLs
                             where r.SEGM_ETYPE == 0
                             from r1 in CII_EL_TBLs
                             where r1.EL_REDAUX > 0
                             where r.SEGM_ENODE == r1.EL_FROM || r.SEGM_ENODE == r1.EL_TO
                             select r;
            
            var results082 = from r1 in results081
                             join r2 in CII_COOR_TBLs on r1.SEGM_ENODE equals r2.COOR_NODE
                             orderby r1.SEGM_ID
                             select new { r1.SEGM_ID, r1.SEGM_ENODE, r1.SEGM_EPSIZE, r2.COOR_REF_PSIZEN };

            foreach (var r82 in results082)
            {
                NSP = r82.COOR_REF_PSIZEN;
                od = Convert.ToDouble(StringExtensions.ODfromNPS(NSP.ToString("0.0000")));
                npsstr = od.NPSFROMOD("mm");
                Strps = npsstr.PSize();

                if (r82.SEGM_EPSIZE != Strps)
                {
                    var results083 = from r in REF_SEGM_TBLs where r.SEGM_ID == r82.SEGM_ID select r;
                    foreach (var r83 in results083)
                    {
                        r83.SEGM_EPSIZE = Strps;
                    }
                }
            }

            Status = "Making Segments (Step-6/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Step 6: element count is parts minus 3, e.g. "-10-20-" gives 4 parts and 1 element,
            // while "-10-" gives 0; the order of this loop does not affect the counts.
            var results09 = from r in REF_SEGM_TBLs orderby r.SEGM_SPSIZE descending, r.SEGM_NUMEL select r;
            foreach (var r09 in results09)
            {
                str2 = r09.SEGM_MEMO.Split(new char[] { '-' });
                r09.SEGM_NUMEL = str2.Length - 3;
            }

            Status = "Making Segments (Step-7/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Step 7: segments whose walk never took an element are dropped before merging.
            REF_SEGM_TBLs.RemoveAll(r => r.SEGM_NUMEL == 0);

            Status = "Making Segments (Step-8/10)...";
            Progress = 83;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // The merge, connect, split, volume, sort and part calls run in this order on the
            // shared REF_SEGM_TBLs, with a cancellation check between them.
            Segments_SEGM_MERGE2();

            Status = "Making Segments (Step-8.5/10)...";
            Progress = 84;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            Segments_SEGM_CONNECT_UTEE();

            if ((sender as BackgroundWorker).CancellationPending) return;
            Segments_SEGM_CONNECT_CROSS();

            if ((sender as BackgroundWorker).CancellationPending) return;
            Segments_SEGM_SPLIT_STICKOUT_CROSS();

            Status = "Making Segments (Step-8.6/10)...";
            Progress = 85;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Volumes are computed only after the merge, connect and split calls, one
            // Return_SEGM_VOL call per segment in ID order.
            var results10 = from r in REF_SEGM_TBLs orderby r.SEGM_ID select r;

            foreach (var r10 in results10)
            {
                r10.SEGM_VOL = Return_SEGM_VOL(r10.SEGM_ID);
            }

            Status = "Making Segments (Step-9/10)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            Segments_SEGM_SORT2();

            Status = "Making Segments (Step-10/10)...";
            Progress = 85;//MAX=85
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            ReAssignSEGM_PART();
        }

        #endregion
    }
}

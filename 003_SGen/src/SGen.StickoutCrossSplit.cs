/*
 * Splits run segments at nodes where a blind or reducing flange element meets a smaller-diameter
 * element. The node list is built first from CII_EL_TBLs. Then, for each node, the first segment
 * that passes through it without starting or ending there is split at it. After the split, short
 * segments ending at the node that are smaller than a segment starting there are reversed.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Get the distinct TO and FROM element nodes that connect to the flange/olet weld
        /// </summary>
        /// <returns></returns>
        private List<int> GetNodesAtBlindFlangeWeld()
        {
            // Identify if the element is on a blind side of a flange
            string[] blindFlanges = { "FLANGE-REDUCING-CONCENTRIC", "FLANGE-BLIND", "FLBL" };

            // The four joins cover each pairing of the flange's TO or FROM with the other
            // element's TO or FROM; each keeps only the flange's node at the shared end, and Union
            // drops repeated node numbers.
            List<int> lCIIEL = new List<int>();
            lCIIEL = (from r in CII_EL_TBLs
                      where r.EL_RBAUX > 0
                            && blindFlanges.Contains(r.EL_REF_CLASS)
                      select r)
                    .Join(from r in CII_EL_TBLs where r.EL_RBAUX == 0 select r,
                          r1 => r1.EL_TO,
                          r2 => r2.EL_FROM,
                          (r1, r2) => new { r1, r2 })
                    .Where(a => a.r2.EL_OD < a.r1.EL_OD)
                    .Select(a => a.r1.EL_TO)
                    .Union((from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0
                              && blindFlanges.Contains(r.EL_REF_CLASS)
                            select r)
                        .Join(from r in CII_EL_TBLs where r.EL_RBAUX == 0 select r,
                              r1 => r1.EL_TO,
                              r2 => r2.EL_TO,
                              (r1, r2) => new { r1, r2 })
                        .Where(a => a.r2.EL_OD < a.r1.EL_OD)
                        .Select(a => a.r1.EL_TO))
                    .Union((from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0
                              && blindFlanges.Contains(r.EL_REF_CLASS)
                            select r)
                        .Join(from r in CII_EL_TBLs where r.EL_RBAUX == 0 select r,
                              r1 => r1.EL_FROM,
                              r2 => r2.EL_FROM,
                              (r1, r2) => new { r1, r2 })
                        .Where(a => a.r2.EL_OD < a.r1.EL_OD)
                        .Select(a => a.r1.EL_FROM))
                    .Union((from r in CII_EL_TBLs
                            where r.EL_RBAUX > 0
                              && blindFlanges.Contains(r.EL_REF_CLASS)
                            select r)
                        .Join(from r in CII_EL_TBLs where r.EL_RBAUX == 0 select r,
                              r1 => r1.EL_FROM,
                              r2 => r2.EL_TO,
                              (r1, r2) => new { r1, r2 })
                        .Where(a => a.r2.EL_OD < a.r1.EL_OD)
                        .Select(a => a.r1.EL_FROM))
                    .ToList();

            return lCIIEL;
        }

        /// <summary>
        /// Split the straight sections of run pipes at the flange / olet / insul pad interfaces
        /// </summary>
        private void Segments_SEGM_SPLIT_STICKOUT_CROSS()
        {
            // Each node is handled once, and only the first matching segment for it is split.
            foreach (int nodeAtBlind in GetNodesAtBlindFlangeWeld())
            {
                // The node must appear wrapped in dashes in SEGM_MEMO yet be neither end node, so
                // a segment already ending at the node is left alone.
                var r_LHSB = REF_SEGM_TBLs.Where(r => r.SEGM_MEMO.Contains($"-{nodeAtBlind}-")
                                                    && (r.SEGM_SNODE != nodeAtBlind
                                                        && r.SEGM_ENODE != nodeAtBlind))
                    .FirstOrDefault();

                if (r_LHSB != null)
                {
                    // The split changes REF_SEGM_TBLs, so the queries below see the segments it
                    // produced.
                    REF_SEGM_TBL.Split(REF_SEGM_TBLs, CII_EL_TBLs, r_LHSB, nodeAtBlind);

                    // Keeps segments of fewer than 5 elements that end at the node when some
                    // segment starting there has a larger SEGM_MAXPSIZE, compared as integers.
                    var shortSegments = (from r in REF_SEGM_TBLs where r.SEGM_ENODE == nodeAtBlind && r.SEGM_NUMEL < 5 select r)
                             .SelectMany(r1 => from r in REF_SEGM_TBLs where r.SEGM_SNODE == nodeAtBlind select r, (r1, r2) => new { r1, r2 })
                             .Where(a => a.r1.SEGM_MAXPSIZE.ToInt32() < a.r2.SEGM_MAXPSIZE.ToInt32())
                             .Select(a => a.r1);

                    // ToList fixes the set before any reversal, since the deferred query would
                    // otherwise be evaluated while the rows it reads are being changed.
                    foreach (var r in shortSegments.ToList())
                    {
                        Segment_Reverse(r.SEGM_ID);
                    }

                }
            }
        }
    }
}

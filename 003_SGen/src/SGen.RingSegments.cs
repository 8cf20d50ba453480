/*
 * Groups unassigned pipe elements into closed rings. Elements in CII_EL_TBLs with EL_REF_SEGNO 0
 * are unassigned. FIND_START_RING picks a start element and returns its node pair, size and
 * direction through ref parameters, whose types match the inputs of NEWSEGMENTS_RING.
 * NEWSEGMENTS_RING walks from that element's far node through connected unassigned elements,
 * stamping each with a new segment number and calling ReverseElement on any it meets stored
 * backwards. A REF_SEGM_TBLs row is added, and rFlag set to 1, only when the walk stops back at
 * the start node.
 */
using System;
using System.Data;
using System.Windows;
using Microsoft.Win32;

using System.Linq;
using System.Linq.Expressions;
using System.Collections.Concurrent;


using System.ComponentModel;

using System.Windows.Controls;


using HelixToolkit.Wpf;
using System.Media;

using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Prefers an unassigned element end at a node with an SIFS entry of type code 3. Otherwise
        /// it takes the lowest-numbered unassigned element. If there is none, eL_ID ends as 0 and
        /// the other ref values keep what the caller passed.
        /// </summary>
        private void FIND_START_RING(ref int eL_ID, ref int eL_FROM, ref int eL_TO, ref string eL_REF_PSIZE, ref double eL_REF_VX, ref double eL_REF_VY, ref double eL_REF_VZ)
        {
            // Each unassigned element appears twice: once seen from EL_FROM as stored (DIR 0), and
            // once seen from EL_TO with its vector negated (DIR 1). This lets either end become
            // the start node.
            var unassignedEnds = CII_EL_TBLs.Where(r1 => r1.EL_REF_SEGNO == 0).Select(r1 => new { r1.EL_ID, NODE = r1.EL_FROM, NODE2 = r1.EL_TO, DIR = 0, r1.EL_REF_PSIZE, VX = r1.EL_REF_VX, VY = r1.EL_REF_VY, VZ = r1.EL_REF_VZ, r1.EL_REF_SEGNO })
                        .Union(CII_EL_TBLs.Where(r2 => r2.EL_REF_SEGNO == 0).Select(r2 => new { r2.EL_ID, NODE = r2.EL_TO, NODE2 = r2.EL_FROM, DIR = 1, r2.EL_REF_PSIZE, VX = r2.EL_REF_VX * -1, VY = r2.EL_REF_VY * -1, VZ = r2.EL_REF_VZ * -1, r2.EL_REF_SEGNO }));


            // Distinct keeps a node with several type-3 entries from producing repeated candidate
            // rows in the join below.
            var weldingTeeNodes = CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3).Select(r => new { r.SIFS_REF_NODE }).Distinct();

            // Among candidate ends, the lowest COOR_Y wins and the node number breaks ties. For
            // example, nodes 40 at Y=0 and 30 at Y=0 give node 30.
            var startRow = unassignedEnds.Join(weldingTeeNodes, r1 => r1.NODE, r2 => r2.SIFS_REF_NODE, (r1, r2) => new { r1, r2 })
                            .Join(CII_COOR_TBLs, a => a.r1.NODE, r3 => r3.COOR_NODE, (a, r3) => new { a, r3 })
                            .OrderBy(a => a.r3.COOR_Y).ThenBy(a => a.a.r1.NODE)
                            .Select(a => a.a.r1).FirstOrDefault();

            if (startRow != null)
            {
                eL_ID = startRow.EL_ID;
                eL_REF_PSIZE = startRow.EL_REF_PSIZE;
                eL_REF_VX = startRow.VX;
                eL_REF_VY = startRow.VY;
                eL_REF_VZ = startRow.VZ;
                eL_FROM = startRow.NODE;
                eL_TO = startRow.NODE2;
                // The outputs already hold the negated vector and swapped nodes. Reversing the
                // stored element makes the table agree, so that NODE becomes its EL_FROM.
                if (startRow.DIR == 1)
                {
                    ReverseElement(startRow.EL_ID, 0);
                }
            }
            else
            {
                eL_ID = 0;
            }

            if (eL_ID == 0)
            {
                // The fallback takes the element as stored, with no reversal, and its original
                // orientation.
                var r1 = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0).OrderBy(r => r.EL_ID).FirstOrDefault();
                if (r1 != null)
                {
                    eL_ID = r1.EL_ID;
                    eL_REF_PSIZE = r1.EL_REF_PSIZE;
                    eL_REF_VX = r1.EL_REF_VX;
                    eL_REF_VY = r1.EL_REF_VY;
                    eL_REF_VZ = r1.EL_REF_VZ;
                    eL_FROM = r1.EL_FROM;
                    eL_TO = r1.EL_TO;
                }
            }
        }

        /// <summary>
        /// Tags the new segment number onto elements as it walks. For elements 10-20, 20-30 and
        /// 30-10 starting at 10→20, the memo grows to "-10-20-30-10-". The walk then finds nothing
        /// more at node 10, so eNODE = 10 equals eL_FROM and a ring row is written.
        /// </summary>
        private void NEWSEGMENTS_RING(int eL_ID, int eL_FROM, int eL_TO, string eL_REF_PSIZE, double eL_REF_VX, double eL_REF_VY, double eL_REF_VZ, int sEGM_ID, ref int rFlag, object sender)
        {
            int cNT = 0;

            int iNODE = 0;
            int sNODE = 0;
            string mEMO = "";
            string sPSIZE = "";
            string nMinPSIZE = "";
            string nMaxPSIZE = "";
            double sVX = 0;
            double sVY = 0;
            double sVZ = 0;
            double nVX = 0;
            double nVY = 0;
            double nVZ = 0;
            int eNODE = 0;
            int gFlag = 0;

            // The sEGM_ID argument is overwritten here. Max throws if REF_SEGM_TBLs is empty, so
            // at least one row must already exist.
            sEGM_ID = REF_SEGM_TBLs.Max(r => r.SEGM_ID) + 1;
            // The start element is stamped first, so the unassigned-element query below no longer
            // returns it.
            CII_EL_TBLs.First(r => r.EL_ID == eL_ID).EL_REF_SEGNO = sEGM_ID;

            cNT = cNT + 1;

            //Start

            mEMO = "-" + eL_FROM.ToString() + "-" + eL_TO.ToString() + "-";
            // sNODE is the node the walk stands on. nV holds the current travel direction, used
            // for the branch test.
            sNODE = eL_TO;
            sPSIZE = eL_REF_PSIZE;
            nMinPSIZE = eL_REF_PSIZE;
            nMaxPSIZE = eL_REF_PSIZE;
            sVX = eL_REF_VX;
            sVY = eL_REF_VY;
            sVZ = eL_REF_VZ;
            nVX = sVX;
            nVY = sVY;
            nVZ = sVZ;

            while (sNODE != 0)
            {
                (sender as BackgroundWorker).ReportProgress(Progress, Status);
                // On cancellation the method returns without setting rFlag. Stamps and reversals
                // made so far stay in the table.
                if ((sender as BackgroundWorker).CancellationPending == true) { return; }

                // Candidates are the still-unassigned elements touching the current node. Elements
                // already walked are skipped because they carry the segment number.
                var r1 = CII_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == sNODE || r.EL_TO == sNODE) && (r.EL_ID != eL_ID));
                var nextEl = r1.FirstOrDefault();
                // With exactly one continuation it is always taken, whatever its direction.
                if (r1.Count() == 1)
                {
                    eL_REF_PSIZE = nextEl.EL_REF_PSIZE;
                    // Sizes are compared as integers, not strings: "8" and "10" give a minimum of
                    // "8", where string order would give "10". A size that is not numeric makes
                    // Convert.ToInt32 throw.
                    if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(nMinPSIZE))
                    {
                        nMinPSIZE = eL_REF_PSIZE;
                    }
                    if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(nMaxPSIZE))
                    {
                        nMaxPSIZE = eL_REF_PSIZE;
                    }

                    // If the element's EL_TO is not the current node, it is stored in walking
                    // direction and the walk moves to its EL_TO.
                    if (nextEl.EL_TO != sNODE)
                    {
                        mEMO = mEMO + nextEl.EL_TO.ToString() + "-";
                        sNODE = nextEl.EL_TO;
                        nVX = nextEl.EL_REF_VX;
                        nVY = nextEl.EL_REF_VY;
                        nVZ = nextEl.EL_REF_VZ;

                        nextEl.EL_REF_SEGNO = sEGM_ID;
                        //check segment
                        eNODE = sNODE;
                    }
                    else
                    {
                        // Otherwise the element points back at the walk. Its vector is negated to
                        // keep nV as the travel direction, and ReverseElement flips the stored
                        // element.
                        mEMO = mEMO + nextEl.EL_FROM.ToString() + "-";
                        sNODE = nextEl.EL_FROM;
                        nVX = nextEl.EL_REF_VX * -1;
                        nVY = nextEl.EL_REF_VY * -1;
                        nVZ = nextEl.EL_REF_VZ * -1;
                        ReverseElement(nextEl.EL_ID);
                        nextEl.EL_REF_SEGNO = sEGM_ID;
                        //check segment
                        eNODE = sNODE;
                    }
                }
                else if (r1.Count() > 1)
                {
                    // At a branch only the first matching element is tested. For unit vectors, a
                    // dot product above 0.99 means within about 8.1 degrees of the current
                    // direction, and one below -0.99 means the element is stored pointing back. In
                    // either case the walk takes it and goes on from its far end.
                    if (nVX * nextEl.EL_REF_VX + nVY * nextEl.EL_REF_VY + nVZ * nextEl.EL_REF_VZ > 0.99)
                    {
                        eL_REF_PSIZE = nextEl.EL_REF_PSIZE;
                        if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(nMinPSIZE))
                        {
                            nMinPSIZE = eL_REF_PSIZE;
                        }
                        if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(nMaxPSIZE))
                        {
                            nMaxPSIZE = eL_REF_PSIZE;
                        }

                        mEMO = mEMO + nextEl.EL_TO.ToString() + "-";
                        eNODE = nextEl.EL_TO;
                        sNODE = nextEl.EL_TO;
                        nVX = nextEl.EL_REF_VX;
                        nVY = nextEl.EL_REF_VY;
                        nVZ = nextEl.EL_REF_VZ;
                        // This re-fetches the same element by EL_ID and stamps it with the segment
                        // number.
                        var walkedEl = CII_EL_TBLs.Where(r => r.EL_ID == nextEl.EL_ID).FirstOrDefault();
                        if (walkedEl != null) { walkedEl.EL_REF_SEGNO = sEGM_ID; }
                        continue;
                    }
                    else if (nVX * nextEl.EL_REF_VX + nVY * nextEl.EL_REF_VY + nVZ * nextEl.EL_REF_VZ < -0.99)
                    {
                        eL_REF_PSIZE = nextEl.EL_REF_PSIZE;
                        if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(nMinPSIZE))
                        {
                            nMinPSIZE = eL_REF_PSIZE;
                        }
                        if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(nMaxPSIZE))
                        {
                            nMaxPSIZE = eL_REF_PSIZE;
                        }

                        mEMO = mEMO + nextEl.EL_FROM.ToString() + "-";
                        eNODE = nextEl.EL_FROM;
                        sNODE = nextEl.EL_FROM;
                        nVX = nextEl.EL_REF_VX * -1;
                        nVY = nextEl.EL_REF_VY * -1;
                        nVZ = nextEl.EL_REF_VZ * -1;
                        ReverseElement(nextEl.EL_ID);
                        nextEl.EL_REF_SEGNO = sEGM_ID;
                        continue;
                    }
                    else
                    {
                        // When the first candidate at a branch is neither aligned nor opposite,
                        // the walk stops. eNODE keeps the last node reached, which is the branch
                        // node, or 0 if the start element led straight to the branch.
                        sNODE = 0;
                        gFlag = 1;
                        break;
                    }
                }
                else if (r1.Count() == 0) // End
                {
                    // A node with no unassigned elements ends the walk there.
                    eNODE = sNODE;
                    sNODE = 0;
                    gFlag = 0;
                    break;
                }
            }


            //New Segment
            if (eNODE == eL_FROM)
            {
                // The start vector is the start element's direction and the end vector the last
                // direction walked.
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                // Last() is the row just added, so these assignments fill that new row.
                REF_SEGM_TBLs.Last().SEGM_ID = sEGM_ID;
                REF_SEGM_TBLs.Last().SEGM_SNODE = eL_FROM;
                REF_SEGM_TBLs.Last().SEGM_SVX = sVX;
                REF_SEGM_TBLs.Last().SEGM_SVY = sVY;
                REF_SEGM_TBLs.Last().SEGM_SVZ = sVZ;
                REF_SEGM_TBLs.Last().SEGM_STYPE = 0;
                REF_SEGM_TBLs.Last().SEGM_SPSIZE = sPSIZE;
                REF_SEGM_TBLs.Last().SEGM_ENODE = eNODE;
                REF_SEGM_TBLs.Last().SEGM_EVX = nVX;
                REF_SEGM_TBLs.Last().SEGM_EVY = nVY;
                REF_SEGM_TBLs.Last().SEGM_EVZ = nVZ;
                REF_SEGM_TBLs.Last().SEGM_ETYPE = 0;
                // eL_REF_PSIZE holds the size of the last element taken, or the start size if none
                // was taken.
                REF_SEGM_TBLs.Last().SEGM_EPSIZE = eL_REF_PSIZE;
                REF_SEGM_TBLs.Last().SEGM_MINPSIZE = nMinPSIZE;
                REF_SEGM_TBLs.Last().SEGM_MAXPSIZE = nMaxPSIZE;
                REF_SEGM_TBLs.Last().SEGM_MEMO = mEMO;

                rFlag = 1;
            }
            else
            {
                // When the walk does not close, no row is added. The elements stamped with sEGM_ID
                // and any reversals still remain.
                rFlag = 0;
            }
        }
    }
}

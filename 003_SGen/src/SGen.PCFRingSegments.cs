/*
 * Splits the unassigned elements of PCF_EL_TBLs into closed ring segments. FIND_START_RING_C2PCF
 * picks a starting element at the lowest junction node, falling back to the lowest EL_ID when no
 * junction qualifies. Its outputs line up with the inputs of NEWSEGMENTS_RING_C2PCF, which walks
 * from node to node until the path returns to the start node. It stamps each walked element with
 * the new segment number and, when the ring closes, appends one row to PCF_SEGM_TBLs.
 * ReverseElement_C2PCF flips an element in place wherever the walk meets it pointing backwards, so
 * stored elements follow the walk direction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

using System.Data.OleDb;
using ADODB;

using System.Linq;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using Microsoft.Win32;


using RalleTro;
using RalleTro.Tools;





namespace S_Gen
{
    public partial class SGen
    {




        /// <summary>
        /// Passes segment 0, which the two-argument overload reads as "no segment filter", so the
        /// first row with this element id is flipped whatever segment it belongs to.
        /// </summary>
        public void ReverseElement_C2PCF(int eL_ID)
        {
            ReverseElement_C2PCF(eL_ID, 0);
        }

        /// <summary>
        /// Turns one element end for end: it swaps EL_FROM and EL_TO and negates both the DX/DY/DZ
        /// offsets and the reference vector. Only the first matching row is changed, and when no
        /// row matches nothing happens.
        /// </summary>
        public void ReverseElement_C2PCF(int eL_ID, int sEG_ID)
        {
            int tmpSFrom = 0;
            int tmpSTo = 0;
            double tmpDX = 0.0;
            double tmpDY = 0.0;
            double tmpDZ = 0.0;
            double tmpV1 = 0.0;
            double tmpV2 = 0.0;
            double tmpV3 = 0.0;


            // A nonzero segment id narrows the match to that segment, so the same element id under
            // another segment is left untouched.
            if (sEG_ID != 0)
            {
                var query = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEG_ID && r.EL_ID == eL_ID);
                {
                    CII_EL_TBL rw = query.FirstOrDefault<CII_EL_TBL>();
                    if (rw != null)
                    {
                        // Example: an element 10→20 with DX 3 and reference vector (1,0,0) becomes
                        // 20→10 with DX −3 and vector (−1,0,0).
                        tmpSFrom = rw.EL_TO;
                        tmpSTo = rw.EL_FROM;
                        tmpDX = (-1.0) * (rw.EL_DX);
                        tmpDY = (-1.0) * (rw.EL_DY);
                        tmpDZ = (-1.0) * (rw.EL_DZ);
                        tmpV1 = (-1.0) * (rw.EL_REF_VX);
                        tmpV2 = (-1.0) * (rw.EL_REF_VY);
                        tmpV3 = (-1.0) * (rw.EL_REF_VZ);


                        rw.EL_FROM = tmpSFrom;
                        rw.EL_TO = tmpSTo;
                        rw.EL_DX = tmpDX;
                        rw.EL_DY = tmpDY;
                        rw.EL_DZ = tmpDZ;
                        rw.EL_REF_VX = tmpV1;
                        rw.EL_REF_VY = tmpV2;
                        rw.EL_REF_VZ = tmpV3;
                    }
                }
            }
            else
            {
                // With no segment filter, assigned and unassigned rows alike can match, and the
                // first one in table order wins.
                var query = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID);
                {
                    CII_EL_TBL rw = query.FirstOrDefault<CII_EL_TBL>();
                    if (rw != null)
                    {
                        tmpSFrom = rw.EL_TO;
                        tmpSTo = rw.EL_FROM;
                        tmpDX = (-1.0) * (rw.EL_DX);
                        tmpDY = (-1.0) * (rw.EL_DY);
                        tmpDZ = (-1.0) * (rw.EL_DZ);
                        tmpV1 = (-1.0) * (rw.EL_REF_VX);
                        tmpV2 = (-1.0) * (rw.EL_REF_VY);
                        tmpV3 = (-1.0) * (rw.EL_REF_VZ);

                        rw.EL_FROM = tmpSFrom;
                        rw.EL_TO = tmpSTo;
                        rw.EL_DX = tmpDX;
                        rw.EL_DY = tmpDY;
                        rw.EL_DZ = tmpDZ;
                        rw.EL_REF_VX = tmpV1;
                        rw.EL_REF_VY = tmpV2;
                        rw.EL_REF_VZ = tmpV3;

                    }
                }

            }



        }




        #region Segment1 - Ring
        /// <summary>
        /// Returns, through its ref parameters, the element a ring walk should start from. If no
        /// unassigned element exists at all, eL_ID ends as 0 and the other ref values are left as
        /// passed in.
        /// </summary>
        private void FIND_START_RING_C2PCF(List<int> junctionNodes, ref int eL_ID, ref int eL_FROM, ref int eL_TO, ref string eL_REF_PSIZE, ref double eL_REF_VX, ref double eL_REF_VY, ref double eL_REF_VZ)
        {

            //Find the start at the bottom of the model - if you have a leg, this is likely to be the Lower Tee

            var queryfulltable = (from r1 in PCF_EL_TBLs.Where(r1 => r1.EL_REF_SEGNO == 0)
                                  select new
                                  {
                                      // DIR 0 views each unassigned element as stored, with NODE
                                      // as its start node.
                                      EL_ID = r1.EL_ID,
                                      NODE = r1.EL_FROM,
                                      NODE2 = r1.EL_TO,
                                      DIR = 0,
                                      EL_REF_PSIZE = r1.EL_REF_PSIZE,
                                      VX = r1.EL_REF_VX,
                                      VY = r1.EL_REF_VY,
                                      VZ = r1.EL_REF_VZ,
                                      EL_REF_SEGNO = r1.EL_REF_SEGNO
                                  }).Union
                                  (from r2 in PCF_EL_TBLs.Where(r2 => r2.EL_REF_SEGNO == 0)
                                   select new
                                   {
                                       // DIR 1 views the same element from its other end, with the
                                       // nodes swapped and the vector negated. Every element can
                                       // therefore be found by either of its end nodes.
                                       EL_ID = r2.EL_ID,
                                       NODE = r2.EL_TO,
                                       NODE2 = r2.EL_FROM,
                                       DIR = 1,
                                       EL_REF_PSIZE = r2.EL_REF_PSIZE,
                                       VX = (r2.EL_REF_VX * (-1.0)),
                                       VY = (r2.EL_REF_VY * (-1.0)),
                                       VZ = (r2.EL_REF_VZ * (-1.0)),
                                       EL_REF_SEGNO = r2.EL_REF_SEGNO
                                   });





            // Keeps only views that start at a junction node and have a coordinate row, then sorts
            // by the node's Y coordinate and breaks ties by node number. The first row is the
            // lowest junction, seen from the element leaving it.
            var query = from r1 in queryfulltable.Where(r => junctionNodes.Contains(r.NODE))
                        join r3 in PCF_COOR_TBLs on r1.NODE equals r3.COOR_NODE
                        orderby r3.COOR_Y, r1.NODE
                        select r1;




            var rw = query.FirstOrDefault();


            if (rw != null)
            {
                eL_ID = rw.EL_ID;
                eL_REF_PSIZE = rw.EL_REF_PSIZE;
                eL_REF_VX = rw.VX;
                eL_REF_VY = rw.VY;
                eL_REF_VZ = rw.VZ;


                // For a DIR 1 hit, the outputs already describe the flipped element, so the stored
                // row is reversed to match them.
                if (rw.DIR == 0)
                {
                    eL_FROM = rw.NODE;
                    eL_TO = rw.NODE2;
                }
                else
                {
                    eL_FROM = rw.NODE;
                    eL_TO = rw.NODE2;
                    ReverseElement_C2PCF(rw.EL_ID, 0);
                }

            }
            else
            {
                eL_ID = 0;
            }


            // Also taken when no junction has both an unassigned element and a coordinate row. The
            // lowest EL_ID among unassigned elements is then used in its stored direction.
            if (eL_ID == 0)
            {
                var query2 = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0).OrderBy(r => r.EL_ID);
                {


                    CII_EL_TBL rw1 = query2.FirstOrDefault<CII_EL_TBL>();
                    if (rw1 != null)
                    {
                        eL_ID = rw1.EL_ID;
                        eL_REF_PSIZE = rw1.EL_REF_PSIZE;
                        eL_REF_VX = rw1.EL_REF_VX;
                        eL_REF_VY = rw1.EL_REF_VY;
                        eL_REF_VZ = rw1.EL_REF_VZ;
                        eL_FROM = rw1.EL_FROM;
                        eL_TO = rw1.EL_TO;
                    }
                }
            }





        }



        /// <summary>
        /// Tries to walk a ring from element eL_ID, starting at eL_TO and ending when it comes back
        /// to eL_FROM. It returns the new segment id in sEGM_ID, and rFlag is 1 only when the ring
        /// closed and a segment row was added.
        /// </summary>
        private void NEWSEGMENTS_RING_C2PCF(int eL_ID, int eL_FROM, int eL_TO, string eL_REF_PSIZE, double eL_REF_VX, double eL_REF_VY, double eL_REF_VZ, ref int sEGM_ID, ref int rFlag)
        {


            int counter = 0;

            int tocount = 0;
            int foundit = 0;
            int nextNODE = 0;

            string eL_TXT = "";

            string minPSIZE = "";
            string maxPSIZE = "";



            // The new id is one above the largest existing one. This needs at least one row in
            // PCF_SEGM_TBLs, because LINQ Max throws on an empty sequence.
            sEGM_ID = PCF_SEGM_TBLs.Max(r => r.SEGM_ID) + 1;
            counter = counter + 1;



            // The memo records the node path. For a start element 5→8 that walks on through 12
            // back to 5, it ends as "-5-8-12-5-".
            eL_TXT = "-" + eL_FROM.ToString() + "-" + eL_TO.ToString() + "-";
            nextNODE = eL_TO;

            minPSIZE = eL_REF_PSIZE;
            maxPSIZE = eL_REF_PSIZE;
            string tmpPSIZE = eL_REF_PSIZE;






            // These keep the start element's vector for the segment's start. refVX..refVZ instead
            // track the most recently walked element.
            double tmpVX = eL_REF_VX;
            double tmpVY = eL_REF_VY;
            double tmpVZ = eL_REF_VZ;

            // Guardar valores de referência da peça actual
            double refVX = tmpVX;
            double refVY = tmpVY;
            double refVZ = tmpVZ;




            #region Build Ring until Ring back to starting node
            // The loop stops on a dead end or a direction mismatch, which set nextNODE to 0, or on
            // arriving back at the start node. If eL_TO is 0 or equals eL_FROM, the loop never
            // runs and tocount stays 0.
            while ((nextNODE != 0) && (nextNODE != eL_FROM))
            {

                // Candidates are unassigned elements touching the current node, other than the
                // start element. Elements already walked drop out because they now carry sEGM_ID.
                // The query is deferred, so each Count and the foreach run it again, and its
                // filter reads nextNODE at that moment.
                var query = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == 0 && (r.EL_FROM == nextNODE || r.EL_TO == nextNODE) && r.EL_ID != eL_ID);
                {


                    // Nothing connects here, so the walk ends with tocount on this node. The ring
                    // then counts as closed only if this node is the start node.
                    if (query.Count<CII_EL_TBL>() == 0)
                    {
                        tocount = nextNODE;
                        nextNODE = 0;
                        foundit = 0;
                    }

                    foreach (CII_EL_TBL rw in query)
                    {
                        // A single connection is followed whatever its direction.
                        if (query.Count<CII_EL_TBL>() == 1)
                        {
                            // Apenas uma conexão
                            eL_REF_PSIZE = rw.EL_REF_PSIZE;
                            // Pipe sizes are stored as strings but compared as integers, so a size
                            // that is not integer text makes Convert.ToInt32 throw.
                            if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(minPSIZE))
                            {
                                minPSIZE = eL_REF_PSIZE;
                            }
                            else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(maxPSIZE))
                            {
                                maxPSIZE = eL_REF_PSIZE;
                            }

                            // The query guarantees that one end equals nextNODE. If EL_TO is the
                            // other end, the element already points along the walk.
                            if (rw.EL_TO != nextNODE)
                            {
                                eL_TXT = eL_TXT + rw.EL_TO.ToString() + "-";
                                nextNODE = rw.EL_TO;

                                refVX = rw.EL_REF_VX;
                                refVY = rw.EL_REF_VY;
                                refVZ = rw.EL_REF_VZ;
                                rw.EL_REF_SEGNO = sEGM_ID;
                                tocount = nextNODE;
                            }
                            else
                            {
                                eL_TXT = eL_TXT + rw.EL_FROM.ToString() + "-";
                                nextNODE = rw.EL_FROM;

                                // The element points into the current node, so the walk goes to
                                // its EL_FROM. The tracked vector is negated and the stored
                                // element is reversed to follow the walk.
                                refVX = rw.EL_REF_VX * (-1.0);
                                refVY = rw.EL_REF_VY * (-1.0);
                                refVZ = rw.EL_REF_VZ * (-1.0);
                                ReverseElement_C2PCF(rw.EL_ID);
                                rw.EL_REF_SEGNO = sEGM_ID;
                                tocount = nextNODE;
                            }
                        }
                        else if (query.Count<CII_EL_TBL>() > 1)
                        {
                            // Múltiplas conexões, verificar mesma direcção
                            double tmpDotProduct = refVX * rw.EL_REF_VX + refVY * rw.EL_REF_VY + refVZ * rw.EL_REF_VZ;

                            // At a junction, the branch chosen is the one in line with the
                            // previous element. Example: with refV (1,0,0), a candidate (1,0,0)
                            // gives 1 and is followed forwards, (−1,0,0) gives −1 and is followed
                            // reversed, and (0,1,0) gives 0 and is not taken.
                            if (tmpDotProduct > 0.99) // Mesma direcção
                            {
                                eL_REF_PSIZE = rw.EL_REF_PSIZE;
                                if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(minPSIZE))
                                {
                                    minPSIZE = eL_REF_PSIZE;
                                }
                                else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(maxPSIZE))
                                {
                                    maxPSIZE = eL_REF_PSIZE;
                                }

                                eL_TXT = eL_TXT + rw.EL_TO.ToString() + "-";
                                tocount = rw.EL_TO;
                                nextNODE = rw.EL_TO;

                                refVX = rw.EL_REF_VX;
                                refVY = rw.EL_REF_VY;
                                refVZ = rw.EL_REF_VZ;
                                rw.EL_REF_SEGNO = sEGM_ID;
                                // Breaking here stops the remaining candidates from being tested
                                // against the node just reached.
                                break;
                            }
                            else if (tmpDotProduct < -0.99) // Direcção oposta
                            {
                                eL_REF_PSIZE = rw.EL_REF_PSIZE;
                                if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(minPSIZE))
                                {
                                    minPSIZE = eL_REF_PSIZE;
                                }
                                else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(maxPSIZE))
                                {
                                    maxPSIZE = eL_REF_PSIZE;
                                }

                                eL_TXT = eL_TXT + rw.EL_FROM.ToString() + "-";
                                tocount = rw.EL_FROM;
                                nextNODE = rw.EL_FROM;

                                refVX = rw.EL_REF_VX * (-1.0);
                                refVY = rw.EL_REF_VY * (-1.0);
                                refVZ = rw.EL_REF_VZ * (-1.0);
                                ReverseElement_C2PCF(rw.EL_ID);
                                rw.EL_REF_SEGNO = sEGM_ID;
                                break;
                            }
                            else
                            {
                                // A side branch stops the walk only if no later candidate in this
                                // pass is in line, since an in-line one sets nextNODE again.
                                nextNODE = 0;
                                foundit = 1;
                            }

                        }
                        else if (query.Count<CII_EL_TBL>() == 0)
                        {
                            tocount = nextNODE;
                            nextNODE = 0;
                            foundit = 0;
                        }
                    }
                }









            }  // fim Ciclo Ao anel *****
            #endregion

            // The ring is recorded only when the last node reached is the start node.
            if (tocount == eL_FROM)
            {
                PCF_SEGM_TBLs.Add(new REF_SEGM_TBL());

                // Each assignment targets the row just appended, which is always the last index.
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ID = sEGM_ID;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SNODE = eL_FROM;
                // The start vector and size are the first element's, and the end vector and size
                // the final element's.
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVX = tmpVX;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVY = tmpVY;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SVZ = tmpVZ;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_STYPE = 0;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = tmpPSIZE;

                // On a closed ring the end node equals the start node. The end vector and size
                // come from the last element walked.
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ENODE = tocount;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_EVX = refVX;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_EVY = refVY;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_EVZ = refVZ;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_ETYPE = 0;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_EPSIZE = eL_REF_PSIZE;

                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MINPSIZE = minPSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MAXPSIZE = maxPSIZE;
                PCF_SEGM_TBLs[PCF_SEGM_TBLs.Count - 1].SEGM_MEMO = eL_TXT;

                // rFlag 1 tells the caller a segment row was added under sEGM_ID.
                rFlag = 1;


            }
            else
            {
                // On failure no segment row is added, but elements stamped with sEGM_ID keep that
                // number and reversed elements stay reversed.
                rFlag = 0;
            }



        }


    }

    #endregion








}

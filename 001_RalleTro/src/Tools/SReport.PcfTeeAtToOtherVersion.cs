/*
 * Splits the piping elements that meet at a tee node into pipe and tee rows for PCF output.
 * Starting from one element that ends at the tee, the method picks three legs (EL_TBL1, EL_TBL2,
 * EL_TBL3) and sets a type code from EL_TBL1's CII_SIFS_TBLs row and several geometry checks. Each
 * leg is then either trimmed back from the tee point at a new node or absorbed into the tee. It
 * changes the shared PCF_EL_TBLs and PCF_COOR_TBLs lists, advances the caller's newNode and rowN
 * counters, and writes rows through the TableFill_SOURCE_TBL_for_C2PCF_* methods. At the end it
 * removes the tee node from the caller's list and records in nODEs_B each leg node where the
 * output FID changes.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// eL_ID is an element whose EL_TO is the tee node, and pT_To is that node's point. convF
        /// scales the fixed lengths 10, 50 and 100, and _tEENodes and _crossNodes list tee and
        /// cross nodes. The lookups use First(), so eL_ID must exist in PCF_EL_TBLs and at least
        /// one other available element must touch the tee node, or an InvalidOperationException is
        /// thrown.
        /// </summary>
        private void PreparePCF_Subpart_for_TEE_AtTo(ref int rowN, int eL_ID, Point3D pT_To, List<int> _tEENodes, List<int> _crossNodes, List<C2PCF_NODE_B> nODEs_B, ref int newNode, bool is_EQ, double convF)
        {
            // EL_TBL keeps the record for eL_ID. Its EL_TO is taken as the tee node, and its
            // EL_REF_AVAIL is checked again near the end of case 3.
            CII_EL_TBL EL_TBL = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
            int tEENode = EL_TBL.EL_TO;
            int eL_ID_Bran = 0;
            // Holds every other available element touching the tee at either end. Its order
            // supplies the First() and Last() fallbacks used when no distinct branch is found.
            List<int> eL_IDs = PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL == true && r.EL_ID != eL_ID && (r.EL_FROM == tEENode || r.EL_TO == tEENode)).Select(r=> r.EL_ID).ToList();

            // Selects pairs of distinct available elements that both start at the tee and whose
            // direction vectors are nearly parallel (absolute dot product above 0.99). The query
            // is deferred and only runs when Count() is called.
            var rs1_1A = PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL == true && r.EL_FROM == tEENode)
                .SelectMany(r1 => PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL == true && r.EL_FROM == tEENode),(r1,r2) => new {r1,r2})
                .Where(a => a.r1.EL_ID != a.r2.EL_ID && (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs()>0.99)
                .Select(a=>a.r1.EL_ID);

            CII_EL_TBL EL_TBL1 = new CII_EL_TBL();
            CII_EL_TBL EL_TBL2 = new CII_EL_TBL();
            CII_EL_TBL EL_TBL3 = new CII_EL_TBL();

            bool is_Connected = false;
            // When no such pair exists the tee counts as connected, which later forces typeCode 3.
            if (rs1_1A.Count() == 0) is_Connected = true;
            if (is_Connected)
            {
                // Searches for a branch among the elements that end at the tee. r1 must have a
                // larger EL_REF_SORT than r2 and be nearly perpendicular to it (absolute dot
                // product below 0.1), so the later of two crossing legs is chosen.
                var rs1_1B = PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL == true && r.EL_TO == tEENode)
                    .SelectMany(r1 => PCF_EL_TBLs.Where(r => r.EL_REF_AVAIL == true && r.EL_TO == tEENode), (r1, r2) => new { r1, r2 })
                    .Where(a => a.r1.EL_REF_SORT > a.r2.EL_REF_SORT && (a.r1.EL_REF_VX * a.r2.EL_REF_VX + a.r1.EL_REF_VY * a.r2.EL_REF_VY + a.r1.EL_REF_VZ * a.r2.EL_REF_VZ).Abs() < 0.1)
                    .Select(a => a.r1.EL_ID);
                // Without a perpendicular pair eL_ID_Bran stays 0, and EL_TBL1 falls back to the
                // first element in eL_IDs.
                if (rs1_1B.Count() > 0) eL_ID_Bran = rs1_1B.First();
                EL_TBL3 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
                // EL_TBL1 is the branch unless the branch is eL_ID itself or missing. EL_TBL2 is
                // eL_ID unless eL_ID is the branch, in which case the last other element is used.
                // Example: eL_ID 5, eL_IDs {6, 8} and branch 8 give EL_TBL1 = 8, EL_TBL2 = 5 and
                // EL_TBL3 = 5.
                EL_TBL1 = PCF_EL_TBLs.Where(r => r.EL_ID == ((eL_ID_Bran == eL_ID || eL_ID_Bran == 0) ? eL_IDs.First() : eL_ID_Bran)).First();
                EL_TBL2 = PCF_EL_TBLs.Where(r => r.EL_ID == ((eL_ID_Bran == eL_ID) ? eL_IDs.Last() : eL_ID)).First();
            }
            else
            {
                // Here the branch is the first touching element with a larger id than eL_ID.
                // FirstOrDefault gives 0 when none is larger, leaving eL_ID_Bran at 0. It can
                // never equal eL_ID in this path, so EL_TBL2 is always eL_ID.
                int _eL_ID_Bran = eL_IDs.Where(r => r > eL_ID).FirstOrDefault();
                if( _eL_ID_Bran != 0) eL_ID_Bran = _eL_ID_Bran;
                EL_TBL1 = PCF_EL_TBLs.Where(r => r.EL_ID == ((eL_ID_Bran == eL_ID || eL_ID_Bran == 0) ? eL_IDs.First() : eL_ID_Bran)).First();
                EL_TBL2 = PCF_EL_TBLs.Where(r => r.EL_ID == ((eL_ID_Bran == eL_ID) ? eL_IDs.Last() : eL_ID)).First();
                try
                {
                    // A failed lookup is swallowed, which leaves EL_TBL3 as the blank record
                    // created above.
                    EL_TBL3 = PCF_EL_TBLs.Where(r => r.EL_ID == eL_ID).First();
                }
                catch
                {
                }
            }

            Point3D EL_ORIGIN = new Point3D(0, 0, 0);
            // tN is the tee point. fN1, tN2 and tN3 receive the leg-end points computed in the
            // switch.
            Point3D tN = pT_To;
            Point3D fN = new Point3D(0, 0, 0);

            Point3D fN1 = new Point3D(0, 0, 0);
            Point3D tN1 = new Point3D(0, 0, 0);
            Point3D tN2 = new Point3D(0, 0, 0);
            Point3D tN3 = new Point3D(0, 0, 0);

            int fNode1, tNode1, tNode2;
            double areaV, cutLen;


            // A node number left at 0 means no node was produced for that leg; the node
            // bookkeeping after the switch skips it.
            fNode1 = 0; tNode1 = 0; tNode2 = 0;
            areaV = 0; cutLen = 0;
            // When eL_ID is the branch, fN takes EL_TBL1's FROM coordinate. Otherwise EL_ORIGIN
            // takes its TO coordinate, which case 1/2/5 uses as the start of the EL_TBL1 pipe.
            // Case 3 overwrites EL_ORIGIN and fN.
            if (eL_ID_Bran == eL_ID)
            {
                var V1_A = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL1.EL_FROM).First();
                fN = new Point3D(V1_A.COOR_X, V1_A.COOR_Y, V1_A.COOR_Z);
            }
            else
            {
                var V1_B = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL1.EL_TO).First();
                EL_ORIGIN = new Point3D(V1_B.COOR_X, V1_B.COOR_Y, V1_B.COOR_Z);
            }

            // typeCode defaults to 3. Codes 1, 2 and 5 are copied from EL_TBL1's CII_SIFS_TBLs row
            // only when a branch was found, and a missing row gives 2.
            int typeCode = 3;
            var CII_SIFS_TBL1= CII_SIFS_TBLs.Where(r=> r.EL_ID == EL_TBL1.EL_ID).FirstOrDefault();
            if(CII_SIFS_TBL1!= null)
            {
                if( (CII_SIFS_TBL1.SIFS_REF_TYPECODE == 1 || CII_SIFS_TBL1.SIFS_REF_TYPECODE ==2|| CII_SIFS_TBL1.SIFS_REF_TYPECODE == 5) && eL_ID_Bran != 0 )
                {
                    typeCode = CII_SIFS_TBL1.SIFS_REF_TYPECODE;
                }
            }
            else
            {
                typeCode = 2;
            }
            // Any code other than 3 is reset to 3 in four cases: EL_TBL1 and EL_TBL3 are closer to
            // parallel than perpendicular (absolute dot product above 0.5), the tee is connected,
            // EL_TBL1 and EL_TBL2 differ in OD, or C2ISOGenCase is 1, 3 or 5.
            if(typeCode != 3)
            {
                if ((EL_TBL1.EL_REF_VX * EL_TBL3.EL_REF_VX + EL_TBL1.EL_REF_VY * EL_TBL3.EL_REF_VY
                    +EL_TBL1.EL_REF_VZ * EL_TBL3.EL_REF_VZ).Abs() > 0.5) typeCode = 3;
            }
            if (typeCode != 3  && is_Connected) typeCode = 3;

            if (typeCode != 3 && EL_TBL1.EL_OD != EL_TBL2.EL_OD) 
                typeCode = 3;
            if((C2ISOGenCase==1|| C2ISOGenCase == 3 || C2ISOGenCase ==5)&&typeCode!=3)
            {
                typeCode = 3;
            }
            // These identity fields go to the tee row. They start from EL_TBL1 and are reused for
            // the node records after the switch.
            int eL_ID_out=0;
            int eL_Segno_out = 0;
            string eL_AREA_out = "", eL_LINENO_out = "", eL_PIPESPEC_out = "", eL_INSULSPEC_out = "";

            switch (typeCode)
            {
                // Types 1, 2 and 5 trim or absorb only EL_TBL3. If EL_TBL1 and EL_TBL2 have
                // different FIDs, the tee is sent to case 3 before anything is changed.
                case 1: case 2:case 5:
                    if(EL_TBL1.EL_REF_FID != EL_TBL2.EL_REF_FID)
                    {
                        typeCode = 3;
                        goto case 3;
                    }
                    // cutLen is half of EL_TBL1's OD plus 10 scaled by convF. Example: OD 100 and
                    // convF 1 give cutLen 60, and an EL_TBL3 of length 500 exceeds both 60 and
                    // 100, so it is trimmed.
                    areaV = EL_TBL3.EL_LEN; cutLen = EL_TBL1.EL_OD / 2 + 10 / convF;
                    int jNode = 0;
                    // jNode is EL_TBL3's end away from the tee.
                    if (EL_TBL3.EL_TO == tEENode) jNode = EL_TBL3.EL_FROM; else jNode = EL_TBL3.EL_TO;

                    // The leg is trimmed when it is long enough, when its far end is a tee or
                    // cross node, or when EL_BENDAUX is positive. If cutLen then exceeds the leg
                    // length, it is cut to half the leg length so the new point stays on the leg.
                    if ((areaV > cutLen && areaV > EL_TBL1.EL_OD) || _tEENodes.Contains(jNode) || _crossNodes.Contains(jNode) || EL_TBL3.EL_BENDAUX > 0)
                    {
                        // New nodes are numbered in steps of 10 from the caller's counter. It is
                        // passed by ref, so the caller's next use continues from here.
                        newNode = newNode + 10;
                        tNode2 = newNode;
                        if (cutLen > areaV) cutLen = 0.5 * areaV;

                        // The new point moves back from the tee along the direction vector when
                        // the element ends at the tee, and forward when it starts there. That end
                        // is renumbered and the deltas shrink to the remaining length, e.g. 440
                        // for length 500 and cutLen 60.
                        if (EL_TBL3.EL_TO == tEENode)
                        {
                            tN3 = new Point3D(tN.X - cutLen * EL_TBL3.EL_REF_VX, tN.Y - cutLen * EL_TBL3.EL_REF_VY, tN.Z - cutLen * EL_TBL3.EL_REF_VZ);
                            EL_TBL3.EL_TO = tNode2;
                        }
                        else
                        {
                            tN3 = new Point3D(tN.X + cutLen * EL_TBL3.EL_REF_VX, tN.Y + cutLen * EL_TBL3.EL_REF_VY, tN.Z + cutLen * EL_TBL3.EL_REF_VZ);
                            EL_TBL3.EL_FROM = tNode2;                           
                        }
                        EL_TBL3.EL_DX = (areaV - cutLen) * EL_TBL3.EL_REF_VX;
                        EL_TBL3.EL_DY = (areaV - cutLen) * EL_TBL3.EL_REF_VY;
                        EL_TBL3.EL_DZ = (areaV - cutLen) * EL_TBL3.EL_REF_VZ;

                        // Appending the new node's coordinate lets later lookups by node number
                        // find it.
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = Convert.ToInt32(tNode2),
                            COOR_X = tN3.X,
                            COOR_Y = tN3.Y,
                            COOR_Z = tN3.Z
                        });


                    }
                    else
                    {

                        // A short leg is absorbed into the tee, which needs another available
                        // element starting at the tee; without one the tee falls back to case 3.
                        var EL_TBL33=  PCF_EL_TBLs.Where(r => r.EL_ID !=eL_ID && r.EL_REF_AVAIL == true && r.EL_FROM == tEENode).FirstOrDefault();
                        if (EL_TBL33 == null)
                        {
                            typeCode = 3;
                            goto case 3;
                        }
                        else
                        {
                            // EL_TBL3 is marked unavailable and takes EL_TBL33's OD, FID, area,
                            // line and spec. tNode2 and tN3 become its far end, so the tee outlet
                            // reaches there.
                            EL_TBL3.EL_RBAUX = 0;
                            EL_TBL3.EL_OD = EL_TBL33.EL_OD;
                            EL_TBL3.EL_REF_AVAIL = false;
                            tNode2 = jNode;
                            if (EL_TBL3.EL_TO == tEENode)
                            {
                                var V3_F = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL3.EL_FROM).First();
                                tN3 = new Point3D(V3_F.COOR_X, V3_F.COOR_Y, V3_F.COOR_Z);
                            }
                            else
                            {
                                var V3_G = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL3.EL_TO).First();
                                tN3 = new Point3D(V3_G.COOR_X, V3_G.COOR_Y, V3_G.COOR_Z);
                            }

                            EL_TBL3.EL_REF_FID = EL_TBL33.EL_REF_FID;
                            EL_TBL3.EL_REF_AREA = EL_TBL33.EL_REF_AREA;
                            EL_TBL3.EL_REF_LINENO = EL_TBL33.EL_REF_LINENO;
                            EL_TBL3.EL_REF_PIPESPEC = EL_TBL33.EL_REF_PIPESPEC;
                              
                        }
                    }

                    // pCF_NPS_SHOW builds each leg's size text for the rows from its EL_REF_PSIZE
                    // and EL_OD.
                    string r1_OD = pCF_NPS_SHOW(EL_TBL1.EL_REF_PSIZE, EL_TBL1.EL_OD);
                    string r3_OD = pCF_NPS_SHOW(EL_TBL3.EL_REF_PSIZE, EL_TBL3.EL_OD);

                    eL_ID_out = EL_TBL1.EL_REF_FID;
                    eL_AREA_out = EL_TBL1.EL_REF_AREA;
                    eL_LINENO_out = EL_TBL1.EL_REF_LINENO;
                    eL_PIPESPEC_out = EL_TBL1.EL_REF_PIPESPEC;
                    eL_INSULSPEC_out = EL_TBL1.EL_INSULSPEC;
                    eL_Segno_out = EL_TBL1.EL_REF_SEGNO;
                    // Only the element named by eL_ID gets a pipe row here, and only while it is
                    // still available, so an absorbed EL_TBL3 gets none.
                    if (eL_ID == EL_TBL1.EL_ID && EL_TBL1.EL_REF_AVAIL)
                    {
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL1.EL_REF_AREA, EL_TBL1.EL_REF_LINENO, EL_TBL1.EL_REF_PIPESPEC, EL_TBL1.EL_INSULSPEC, EL_TBL1.EL_REF_FID,
                             EL_TBL1.EL_FROM, EL_TBL1.EL_TO, r1_OD, EL_ORIGIN, tN, is_EQ);
                    }
                    else if (eL_ID == EL_TBL3.EL_ID && EL_TBL3.EL_REF_AVAIL)
                    {
                        // EL_TBL3's pipe runs from its FROM coordinate to the point tN3.
                        var V3_H = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL3.EL_FROM).First();
                        fN = new Point3D(V3_H.COOR_X, V3_H.COOR_Y, V3_H.COOR_Z);
                        TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL3.EL_REF_AREA, EL_TBL3.EL_REF_LINENO, EL_TBL3.EL_REF_PIPESPEC, EL_TBL3.EL_INSULSPEC, EL_TBL3.EL_REF_FID,
                       EL_TBL3.EL_FROM, EL_TBL3.EL_TO, r3_OD, fN, tN3, is_EQ);
                    }
                    // The tee row spans the tee node to tNode2 and carries typeCode. This path
                    // sets no fNode1 or tNode1, so they stay 0 for the bookkeeping below.
                    TableFill_SOURCE_TBL_for_C2PCF_NOT_WTEE(ref rowN, eL_AREA_out, eL_LINENO_out, eL_PIPESPEC_out, eL_INSULSPEC_out, eL_ID_out, tEENode, tNode2, r1_OD, r3_OD, tN, tN3, is_EQ, typeCode);


                    break;
                // Case 3 applies one rule to all three legs. A leg longer than 1.2 times its OD is
                // trimmed by 50 scaled by convF, or by half its length when it is at most 100
                // scaled. A shorter leg is marked unavailable, and its far end becomes the tee's
                // end for that leg.
                case 3:
                    // EL_ORIGIN becomes EL_TBL1's end away from the tee, the start of its pipe
                    // row.
                    areaV = EL_TBL1.EL_LEN;
                    if (EL_TBL1.EL_TO == tEENode)
                    {
                        var V1_C = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL1.EL_FROM).First();
                        EL_ORIGIN = new Point3D(V1_C.COOR_X, V1_C.COOR_Y, V1_C.COOR_Z);
                    }
                    else
                    {
                        var V1_D = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL1.EL_TO).First();
                        EL_ORIGIN = new Point3D(V1_D.COOR_X, V1_D.COOR_Y, V1_D.COOR_Z);
                    }
                    if (areaV > EL_TBL1.EL_OD * 1.2)
                    {
                        // Example with convF 1: a 300 long leg of OD 100 exceeds 120, so cutLen is
                        // 50, fN1 lies 50 from tN and the deltas keep 250. A 90 long leg of OD 50
                        // exceeds 60 but not 100, so it gets cutLen 45.
                        if (areaV > 100 / convF) cutLen = 50 / convF; else cutLen = areaV / 2;
                        newNode = newNode + 10;
                        fNode1 = newNode;
                        if (EL_TBL1.EL_TO == tEENode)
                        {
                            fN1 = new Point3D(tN.X - cutLen * EL_TBL1.EL_REF_VX, tN.Y - cutLen * EL_TBL1.EL_REF_VY, tN.Z - cutLen * EL_TBL1.EL_REF_VZ);
                            EL_TBL1.EL_TO = fNode1;
                        }
                        else
                        {
                            EL_TBL1.EL_FROM = fNode1;
                            fN1 = new Point3D(tN.X + cutLen * EL_TBL1.EL_REF_VX, tN.Y + cutLen * EL_TBL1.EL_REF_VY, tN.Z + cutLen * EL_TBL1.EL_REF_VZ);
                        }
                        EL_TBL1.EL_DX = (areaV - cutLen) * EL_TBL1.EL_REF_VX;
                        EL_TBL1.EL_DY = (areaV - cutLen) * EL_TBL1.EL_REF_VY;
                        EL_TBL1.EL_DZ = (areaV - cutLen) * EL_TBL1.EL_REF_VZ;

                        PCF_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = Convert.ToInt32(fNode1),
                            COOR_X = fN1.X,
                            COOR_Y = fN1.Y,
                            COOR_Z = fN1.Z
                        });


                    }
                    else
                    {
                        // EL_TBL1 is too short to keep. Its far end becomes fNode1 and it is
                        // marked unavailable, so it gets no pipe row.
                        if (EL_TBL1.EL_TO == tEENode)
                        {
                            fNode1 = EL_TBL1.EL_FROM;
                            var V1_F = PCF_COOR_TBLs.Where(r => r.COOR_NODE == fNode1).First();
                            fN1 = new Point3D(V1_F.COOR_X, V1_F.COOR_Y, V1_F.COOR_Z);

                        }
                        else
                        {
                            fNode1 = EL_TBL1.EL_TO;
                            var V1_G = PCF_COOR_TBLs.Where(r => r.COOR_NODE == fNode1).First();
                            fN1 = new Point3D(V1_G.COOR_X, V1_G.COOR_Y, V1_G.COOR_Z);

                        }
                        EL_TBL1.EL_REF_AVAIL = false;
                    }



                    //area-b
                    areaV = EL_TBL2.EL_LEN;
                    // tN1 is EL_TBL2's FROM coordinate when it starts at the tee and its TO
                    // coordinate otherwise. It is the start point of EL_TBL2's pipe row.
                    if (EL_TBL2.EL_FROM == tEENode)
                    {
                        var V2_A = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL2.EL_FROM).First();
                        tN1 = new Point3D(V2_A.COOR_X, V2_A.COOR_Y, V2_A.COOR_Z);
                    }
                    else
                    {
                        var V2_B = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL2.EL_TO).First();
                        tN1 = new Point3D(V2_B.COOR_X, V2_B.COOR_Y, V2_B.COOR_Z);
                    }
                    // EL_TBL2 is also trimmed, whatever its length, when its TO node is in
                    // _tEENodes. A short leg then gets cutLen equal to half its length.
                    if (areaV > EL_TBL2.EL_OD * 1.2 || _tEENodes.Contains(EL_TBL2.EL_TO))
                    {
                        if (areaV > 100 / convF) cutLen = 50 / convF; else cutLen = areaV / 2;
                        newNode = newNode + 10;
                        tNode1 = newNode;


                        if (EL_TBL2.EL_FROM == tEENode)
                        {
                            tN2 = new Point3D(tN.X + cutLen * EL_TBL2.EL_REF_VX, tN.Y + cutLen * EL_TBL2.EL_REF_VY, tN.Z + cutLen * EL_TBL2.EL_REF_VZ);
                            EL_TBL2.EL_FROM = tNode1;
                        }
                        else
                        {
                            tN2 = new Point3D(tN.X - cutLen * EL_TBL2.EL_REF_VX, tN.Y - cutLen * EL_TBL2.EL_REF_VY, tN.Z - cutLen * EL_TBL2.EL_REF_VZ);
                            EL_TBL2.EL_TO = tNode1;
                        }
                        EL_TBL2.EL_DX = (areaV - cutLen) * EL_TBL2.EL_REF_VX;
                        EL_TBL2.EL_DY = (areaV - cutLen) * EL_TBL2.EL_REF_VY;
                        EL_TBL2.EL_DZ = (areaV - cutLen) * EL_TBL2.EL_REF_VZ;

                        PCF_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = Convert.ToInt32(tNode1),
                            COOR_X = tN2.X,
                            COOR_Y = tN2.Y,
                            COOR_Z = tN2.Z
                        });
                    }
                    else
                    {

                        // The unkept EL_TBL2 hands its far end to tNode1 and is marked unavailable
                        // below.
                        if (EL_TBL2.EL_FROM == tEENode)
                        {
                            tNode1 = EL_TBL2.EL_TO;
                            var V2_F = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tNode1).First();
                            tN2 = new Point3D(V2_F.COOR_X, V2_F.COOR_Y, V2_F.COOR_Z);

                        }
                        else
                        {
                            tNode1 = EL_TBL2.EL_FROM;
                            var V2_G = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tNode1).First();
                            tN2 = new Point3D(V2_G.COOR_X, V2_G.COOR_Y, V2_G.COOR_Z);

                        }
                        EL_TBL2.EL_REF_AVAIL = false;

                    }


                    //AREA_C
                    areaV = EL_TBL3.EL_LEN;
                    // fN is EL_TBL3's FROM coordinate when that end is the tee, else its TO
                    // coordinate. It serves as one end of EL_TBL3's pipe row.
                    if (EL_TBL3.EL_FROM == tEENode)
                    {
                        var V3_E = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL3.EL_FROM).First();
                        fN = new Point3D(V3_E.COOR_X, V3_E.COOR_Y, V3_E.COOR_Z);
                    }
                    else
                    {
                        var V3_F = PCF_COOR_TBLs.Where(r => r.COOR_NODE == EL_TBL3.EL_TO).First();
                        fN = new Point3D(V3_F.COOR_X, V3_F.COOR_Y, V3_F.COOR_Z);
                    }
                    // Same trim-or-absorb rule as EL_TBL1, without the tee-node exception used for
                    // EL_TBL2.
                    if (areaV > EL_TBL3.EL_OD * 1.2)
                    {
                        if (areaV > 100 / convF) cutLen = 50 / convF; else cutLen = areaV / 2;
                        newNode = newNode + 10;
                        tNode2 = newNode;
                        if (EL_TBL3.EL_TO == tEENode)
                        {
                            EL_TBL3.EL_TO = tNode2;
                            tN3 = new Point3D(tN.X - cutLen * EL_TBL3.EL_REF_VX, tN.Y - cutLen * EL_TBL3.EL_REF_VY, tN.Z - cutLen * EL_TBL3.EL_REF_VZ);
                        }
                        else
                        {
                            EL_TBL3.EL_FROM = tNode2;
                            tN3 = new Point3D(tN.X + cutLen * EL_TBL3.EL_REF_VX, tN.Y + cutLen * EL_TBL3.EL_REF_VY, tN.Z + cutLen * EL_TBL3.EL_REF_VZ);
                        }
                        EL_TBL3.EL_DX = (areaV - cutLen) * EL_TBL3.EL_REF_VX;
                        EL_TBL3.EL_DY = (areaV - cutLen) * EL_TBL3.EL_REF_VY;
                        EL_TBL3.EL_DZ = (areaV - cutLen) * EL_TBL3.EL_REF_VZ;
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL
                        {
                            COOR_NODE = Convert.ToInt32(tNode2),
                            COOR_X = tN3.X,
                            COOR_Y = tN3.Y,
                            COOR_Z = tN3.Z
                        });
                    }
                    else
                    {
                        if (EL_TBL3.EL_TO == tEENode)
                        {
                            tNode2 = EL_TBL3.EL_FROM;
                            var V3_F = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tNode2).First();
                            tN3 = new Point3D(V3_F.COOR_X, V3_F.COOR_Y, V3_F.COOR_Z);

                        }
                        else
                        {
                            tNode2 = EL_TBL3.EL_TO;
                            var V3_G = PCF_COOR_TBLs.Where(r => r.COOR_NODE == tNode2).First();
                            tN3 = new Point3D(V3_G.COOR_X, V3_G.COOR_Y, V3_G.COOR_Z);

                        }
                        EL_TBL3.EL_REF_AVAIL = false;
                    }
                    string r2_OD;
                    r1_OD = pCF_NPS_SHOW(EL_TBL1.EL_REF_PSIZE, EL_TBL1.EL_OD);
                    r2_OD = pCF_NPS_SHOW(EL_TBL2.EL_REF_PSIZE, EL_TBL2.EL_OD);
                    r3_OD = pCF_NPS_SHOW(EL_TBL3.EL_REF_PSIZE, EL_TBL3.EL_OD);

                     eL_ID_out = EL_TBL1.EL_REF_FID;
                     eL_AREA_out = EL_TBL1.EL_REF_AREA;
                     eL_LINENO_out = EL_TBL1.EL_REF_LINENO;
                     eL_PIPESPEC_out = EL_TBL1.EL_REF_PIPESPEC;
                     eL_INSULSPEC_out = EL_TBL1.EL_INSULSPEC;
                     eL_Segno_out = EL_TBL1.EL_REF_SEGNO;
                    // The row takes its identity from EL_TBL1 unless EL_TBL2 and EL_TBL3 share a
                    // different FID. Example: FIDs 7, 9, 9 give 9, while 7, 9, 11 keep 7.
                    if (EL_TBL2.EL_REF_FID != EL_TBL1.EL_REF_FID)
                    {
                        if (EL_TBL2.EL_REF_FID == EL_TBL3.EL_REF_FID )
                        {
                            eL_ID_out = EL_TBL2.EL_REF_FID;
                            eL_AREA_out = EL_TBL2.EL_REF_AREA;
                            eL_LINENO_out = EL_TBL2.EL_REF_LINENO;
                            eL_PIPESPEC_out = EL_TBL2.EL_REF_PIPESPEC;
                            eL_INSULSPEC_out = EL_TBL2.EL_INSULSPEC;
                            eL_Segno_out = EL_TBL2.EL_REF_SEGNO;
                        }
                    }
                    
                    // The pipe row for eL_ID is written only if the record fetched at the start is
                    // still available. It uses whichever of the three legs is eL_ID.
                    if (EL_TBL.EL_REF_AVAIL)
                    {
                        if (EL_TBL1.EL_ID == eL_ID)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL1.EL_REF_AREA, EL_TBL1.EL_REF_LINENO, EL_TBL1.EL_REF_PIPESPEC, EL_TBL1.EL_INSULSPEC, EL_TBL1.EL_REF_FID,
                                EL_TBL1.EL_FROM, EL_TBL1.EL_TO, r1_OD, EL_ORIGIN, fN1, is_EQ);
                        }
                        else if (EL_TBL2.EL_ID == eL_ID)
                        {
                            TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL2.EL_REF_AREA, EL_TBL2.EL_REF_LINENO, EL_TBL2.EL_REF_PIPESPEC, EL_TBL2.EL_INSULSPEC, EL_TBL2.EL_REF_FID,
                            EL_TBL2.EL_FROM, EL_TBL2.EL_TO, r2_OD, tN1, tN2, is_EQ);

                        }
                        else if (EL_TBL3.EL_ID == eL_ID)
                        {
                            // The order of tN3 and fN follows which end of EL_TBL3 is tNode2, so
                            // the row's first point belongs to its FROM node.
                            if (EL_TBL3.EL_FROM == tNode2)
                            {
                                TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL3.EL_REF_AREA, EL_TBL3.EL_REF_LINENO, EL_TBL3.EL_REF_PIPESPEC, EL_TBL3.EL_INSULSPEC, EL_TBL3.EL_REF_FID,
                            EL_TBL3.EL_FROM, EL_TBL3.EL_TO, r3_OD, tN3, fN, is_EQ);
                            }
                            else if (EL_TBL3.EL_TO == tNode2)
                            {
                                TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref rowN, EL_TBL3.EL_REF_AREA, EL_TBL3.EL_REF_LINENO, EL_TBL3.EL_REF_PIPESPEC, EL_TBL3.EL_INSULSPEC, EL_TBL3.EL_REF_FID,
                            EL_TBL3.EL_FROM, EL_TBL3.EL_TO, r3_OD, fN, tN3, is_EQ);
                            }


                        }
                    }
                    // The tee row links the tee node to all three leg nodes and their points.
                    TableFill_SOURCE_TBL_for_C2PCF_WTEE(ref rowN, eL_AREA_out, eL_LINENO_out, eL_PIPESPEC_out, eL_INSULSPEC_out, eL_ID_out,
                       tEENode, fNode1, tNode1, tNode2, r1_OD,r2_OD,r3_OD, tN, fN1, tN2, tN3, is_EQ);


                    break;
            }

            // Removing the tee node from the caller's list means later tee-node checks against
            // _tEENodes no longer match it.
            _tEENodes.Remove(tEENode);
            // For each leg node produced, a C2PCF_NODE_B entry records the node, the output
            // segment and FID, and the leg's own FID. It is added only where the leg's FID differs
            // from the output FID.
            if (fNode1 != 0)
            {
                if (EL_TBL1.EL_REF_FID != eL_ID_out)
                {
                    nODEs_B.Add(new C2PCF_NODE_B(fNode1, eL_Segno_out, eL_ID_out, EL_TBL1.EL_REF_FID));
                }
            }
            if (tNode1 != 0)
            {
                if (EL_TBL2.EL_REF_FID != eL_ID_out)
                {
                    int flg_EL_ID = 0; int tNode_Weld = 0;
                    // For an absorbed EL_TBL2 in case 3, IsWeldNodeForFange may return an element
                    // id and a weld node. The entry is then placed at that weld node with the
                    // element's previous FID, and the element and EL_TBL2 are relabelled with the
                    // output identity. If the element is not found, no entry is added.
                    if (typeCode == 3 && !EL_TBL2.EL_REF_AVAIL && IsWeldNodeForFange(tNode1, ref flg_EL_ID, ref tNode_Weld))
                    {
                            var et_EL =  PCF_EL_TBLs.Where(r=>r.EL_ID== flg_EL_ID).FirstOrDefault();
                            if (et_EL != null)
                            {
                                nODEs_B.Add(new C2PCF_NODE_B(tNode_Weld, eL_Segno_out, eL_ID_out, et_EL.EL_REF_FID));

                                et_EL.EL_REF_FID = eL_ID_out;
                                et_EL.EL_REF_AREA = eL_AREA_out;
                                et_EL.EL_REF_PIPESPEC = eL_PIPESPEC_out;
                                et_EL.EL_INSULSPEC = eL_INSULSPEC_out;
                                et_EL.EL_REF_LINENO = eL_LINENO_out;
                                EL_TBL2.EL_REF_FID = eL_ID_out;


                            }

                    }
                    else
                    {
                         nODEs_B.Add(new C2PCF_NODE_B(tNode1, eL_Segno_out, eL_ID_out, EL_TBL2.EL_REF_FID));
                    }                    
                }
            }
            if (tNode2 != 0)
            {
                if (EL_TBL3.EL_REF_FID != eL_ID_out)
                {

                    int flg_EL_ID = 0; int tNode_Weld = 0;
                    // Same rule for an absorbed EL_TBL3 at tNode2.
                    if (typeCode == 3 && !EL_TBL3.EL_REF_AVAIL && IsWeldNodeForFange(tNode2, ref flg_EL_ID, ref tNode_Weld))
                    {
                        var et_EL = PCF_EL_TBLs.Where(r => r.EL_ID == flg_EL_ID).FirstOrDefault();
                        if (et_EL != null )
                        {
                            nODEs_B.Add(new C2PCF_NODE_B(tNode_Weld, eL_Segno_out, eL_ID_out, et_EL.EL_REF_FID));
                            et_EL.EL_REF_FID = eL_ID_out;
                            et_EL.EL_REF_AREA = eL_AREA_out;
                            et_EL.EL_REF_PIPESPEC = eL_PIPESPEC_out;
                            et_EL.EL_INSULSPEC = eL_INSULSPEC_out;
                            et_EL.EL_REF_LINENO = eL_LINENO_out;
                            EL_TBL3.EL_REF_FID = eL_ID_out;


                        }

                    }
                    else
                    {
                         // Otherwise the entry sits at tNode2 itself and keeps EL_TBL3's FID
                         // unchanged.
                         nODEs_B.Add(new C2PCF_NODE_B(tNode2, eL_Segno_out, eL_ID_out, EL_TBL3.EL_REF_FID));
                    }
                }
            }


        }
    }
}

/*
 * Rebuilds the PCF element, rigid, bend and coordinate tables around equipment connections,
 * working on tables it shares with the rest of the partial class. It first calls
 * CII_EL_TBL.RemoveRBElementsforCNodeSupport. It then gives each qualifying element a zero-weight
 * rigid and copies its size to the elements at its FROM node, and adds bends where such a
 * weld-rigid element meets a weighted-rigid element of another size at a multi-joint node. Two
 * loops then split these elements so each bend gets a short straight leg. A last pass either
 * splits weighted rigid elements at restraint nodes or drops their rigids. The steps must run in
 * this order because later queries read the EL_RBAUX, EL_OD and rigid weights set by earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shell;
using Microsoft.Win32;

// OpenXml imports

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.InkML;
using DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;

using Colors = System.Windows.Media.Colors;
using Document = DocumentFormat.OpenXml.Wordprocessing.Document;
using ParagraphProperties = DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties;
using Path = System.IO.Path;
using RunProperties = DocumentFormat.OpenXml.Drawing.RunProperties;
using Table = DocumentFormat.OpenXml.Drawing.Table;
using TableCell = DocumentFormat.OpenXml.Drawing.TableCell;
using TableProperties = DocumentFormat.OpenXml.Drawing.TableProperties;
using TableRow = DocumentFormat.OpenXml.Drawing.TableRow;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// newNode, bEND_ID, eL_ID and rB_ID are running counters: each new node, bend, element or
        /// rigid takes the next value, and the caller gets the advanced value back. eL_IDs_EQ gains
        /// the IDs of every element this method releases from or creates for an equipment rigid,
        /// plus all EL_FFITTING "Y" elements; an ID can be added more than once.
        /// </summary>
        public void PreparePCF_Subpart_for_Equipments(ref int newNode, ref int bEND_ID, List<int> eL_IDs_EQ, ref int eL_ID, ref int rB_ID)
        {
            // Scratch points for the three Get_Bend_R calls below; each block overwrites all six
            // before use.
            double x1 = 0, y1 = 0, z1 = 0;
            double x2 = 0, y2 = 0, z2 = 0;

            // 2023.02.25 - since version 5.34.00, nodes support restraints will be deleted 

            CII_EL_TBL.RemoveRBElementsforCNodeSupport(false, PCF_EL_TBLs, CII_EL_TBLs, CII_REST_TBLs, PCF_BEND_TBLs, PCF_COOR_TBLs, RBwithZeroWgtNodes, RBIDswZeroWgt, EndNodes);

            // change (non)welded elements + add rigids for welds

            IEnumerable<CII_EL_TBL> sPCF_EL_TBLs = from SearchEL in PCF_EL_TBLs
                                                   where SearchEL.EL_RBAUX.Equals(0)
                                                   from SearchREST in Search_RigidNodes_inPCF_EL_TBL(PCF_EL_TBLs, SearchEL)       // Search in All Elements (since Joint EL can be autowelded to EL in Rigid) 
                                                   where SearchREST != null
                                                   select SearchEL;

            // Distinct is needed because the query yields an element once per non-null match
            // returned by Search_RigidNodes_inPCF_EL_TBL. Each element gets its own new rigid with
            // RIGI_WGT 0; later queries use that zero weight to tell these weld rigids apart from
            // weighted rigids.
            foreach (CII_EL_TBL item in sPCF_EL_TBLs.Distinct())
            {
                // rB_ID is advanced before use, so the first new rigid takes the caller's value
                // plus one.
                rB_ID = rB_ID + 1;
                item.EL_RBAUX = rB_ID;
                this.PCF_RIGID_TBLs.Add(new CII_RIGID_TBL { RIGI_ID = rB_ID, RIGI_WGT = 0.0 }); //add rigid_TBL
                // Every element starting at the same node as the weld-rigid element takes its OD
                // and reference size, so the size comparisons below see no mismatch along that
                // run.
                foreach (CII_EL_TBL toF in PCF_EL_TBLs.Where(e => e.EL_FROM.Equals(item.EL_FROM)))
                {
                    toF.EL_OD = item.EL_OD;
                    toF.EL_REF_PSIZE = item.EL_REF_PSIZE;
                }
                // This also covers elements ending at that node, matching it against the item's
                // EL_FROM rather than EL_TO.
                foreach (CII_EL_TBL toT in PCF_EL_TBLs.Where(e => e.EL_TO.Equals(item.EL_FROM)))
                {
                    toT.EL_OD = item.EL_OD;
                    toT.EL_REF_PSIZE = item.EL_REF_PSIZE;
                }
            }

            // add bends to reduced nozzle/equipment

            List<int> _multiJNodes = (from rt_PCF_NODE in PCF_EL_TBLs.Select(sm => new { nNode = sm.EL_FROM, ffmulti = sm.EL_RIGID.Equals("Y") ? 100 : 0 })
                                          .Union(PCF_EL_TBLs.Select(tt => new { nNode = tt.EL_TO, ffmulti = tt.EL_RIGID.Equals("Y") ? 100 : 0 }))
                                      group rt_PCF_NODE by rt_PCF_NODE.nNode into sF
                                      where sF.Count() > 1
                                      select sF.Key).Distinct().ToList();
            // New bend IDs continue after the largest existing one; with no bends yet, the
            // caller's bEND_ID is kept as the start.
            if (PCF_BEND_TBLs.Count > 0) bEND_ID = PCF_BEND_TBLs.Max(e => e.BEND_ID);

            // Pairs an element with a zero-weight weld rigid (PCF_EL) and an element with a
            // weighted rigid (toF) that share a FROM node, when they differ in OD or reference
            // size. Because Union drops repeated {node, flag} pairs, a node's group in
            // _multiJNodes holds at most two entries, so Count > 1 means the node has both an
            // EL_RIGID "Y" element and a non-"Y" element attached.
            var sPCF_RIGID_TBLs = (from PCF_EL in PCF_EL_TBLs.Where(sm => _multiJNodes.Contains(sm.EL_FROM) || _multiJNodes.Contains(sm.EL_TO))
                                   join toF in PCF_EL_TBLs.Where(nn => !nn.EL_RBAUX.Equals(0)) on PCF_EL.EL_FROM equals toF.EL_FROM
                                   join RT_RIGID_ID in PCF_RIGID_TBLs.Where(ri => !ri.RIGI_WGT.Equals(0)) on toF.EL_RBAUX equals RT_RIGID_ID.RIGI_ID
                                   join RT_WELD_ID in PCF_RIGID_TBLs.Where(ri => ri.RIGI_WGT.Equals(0)) on PCF_EL.EL_RBAUX equals RT_WELD_ID.RIGI_ID
                                   where !PCF_EL.EL_OD.Equals(toF.EL_OD) || !PCF_EL.EL_REF_PSIZE.Equals(toF.EL_REF_PSIZE)
                                   select new
                                   {
                                       // VX1..VZ1 are the direction of the weighted-rigid element
                                       // and VX2..VZ2 that of the weld-rigid element; the bend
                                       // geometry below is built from these two vectors.
                                       EL_ID = PCF_EL.EL_ID,
                                       EQ_EL_ID = toF.EL_ID,
                                       BEND_NODE = PCF_EL.EL_FROM,
                                       EL_OD = PCF_EL.EL_OD,
                                       EL_L = PCF_EL.EL_L,
                                       VX1 = toF.EL_REF_VX,
                                       VY1 = toF.EL_REF_VY,
                                       VZ1 = toF.EL_REF_VZ,
                                       VX2 = PCF_EL.EL_REF_VX,
                                       VY2 = PCF_EL.EL_REF_VY,
                                       VZ2 = PCF_EL.EL_REF_VZ
                                   }).ToList();

            // from this moment, to compare Equipment and Pipeline/Pipe. Element is important to take into account 

            double bEND_R = 10;
            // Receives the second output of Get_Bend_R, which is then stored as BEND_DEG; it is
            // reused by all three bend builders.
            double bPA = 0;
            // Each pair gets a new bend, tagged on the weld-rigid element through EL_BENDAUX and
            // anchored at the shared FROM node.
            foreach (var sEL in sPCF_RIGID_TBLs)
            {
                bEND_ID = bEND_ID + 1;
                PCF_EL_TBLs.First(PCF_EL => PCF_EL.EL_ID.Equals(sEL.EL_ID)).EL_BENDAUX = bEND_ID;
                PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                CII_BEND_TBL last_CII_BEND = PCF_BEND_TBLs.Last();
                last_CII_BEND.BEND_ID = bEND_ID;
                last_CII_BEND.BEND_REF_NODE = sEL.BEND_NODE;
                // Radius rule: if the element is longer than 30 (mm) or 1 (other units), the
                // radius is 10 or 0.5. Otherwise it is a third of the length, e.g. EL_L 24 mm
                // gives 8 and EL_L 50 mm gives 10.
                if (sEL.EL_L > ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 30 : 1)) bEND_R = ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 10 : 0.5);
                else bEND_R = sEL.EL_L / 3;

                // The bend node is placed at the origin. Point 1 lies 1.5 radii back along the
                // weighted-rigid element's direction and point 2 lies 1.5 radii along the
                // weld-rigid element's direction; with radius 10 both are 15 from the origin.
                double x3 = 0, y3 = 0, z3 = 0;
                x1 = x3 - (1.5 * bEND_R) * sEL.VX1; y1 = y3 - (1.5 * bEND_R) * sEL.VY1; z1 = z3 - (1.5 * bEND_R) * sEL.VZ1;
                x2 = x3 + (1.5 * bEND_R) * sEL.VX2; y2 = y3 + (1.5 * bEND_R) * sEL.VY2; z2 = z3 + (1.5 * bEND_R) * sEL.VZ2;

                last_CII_BEND.BEND_R = CII_BEND_TBL.Get_Bend_R(x1, y1, z1, x2, y2, z2, x3, y3, z3, bEND_R, ref bPA);
                last_CII_BEND.BEND_DEG = bPA;
            }

            // Repeats until no match is left. Each pass handles only the first match and moves
            // that element's FROM to newNode. _multiJNodes was built before the loop, so the
            // element drops out of the next query as long as newNode is not in that list.
            bool isAllBendsDone = false;
            do
            {
                isAllBendsDone = false;
                // This pairs a weld-rigid element that starts at a multi-joint node with a
                // weighted-rigid element that ends at the same node, with sizes differing as in
                // the first query.
                var sEL = (from PCF_EL in PCF_EL_TBLs.Where(el => !el.EL_RBAUX.Equals(0) && _multiJNodes.Contains(el.EL_FROM))
                           join toF in PCF_EL_TBLs.Where(fel => !fel.EL_RBAUX.Equals(0) && _multiJNodes.Contains(fel.EL_TO)) on PCF_EL.EL_FROM equals toF.EL_TO
                           join RT_RIGID_ID in PCF_RIGID_TBLs.Where(ri => !ri.RIGI_WGT.Equals(0)) on toF.EL_RBAUX equals RT_RIGID_ID.RIGI_ID
                           join RT_WELD_ID in PCF_RIGID_TBLs.Where(ri => ri.RIGI_WGT.Equals(0)) on PCF_EL.EL_RBAUX equals RT_WELD_ID.RIGI_ID
                           where !PCF_EL.EL_OD.Equals(toF.EL_OD) || !PCF_EL.EL_REF_PSIZE.Equals(toF.EL_REF_PSIZE)
                           select new
                           {
                               EL_ID = PCF_EL.EL_ID,
                               EQ_EL_ID = toF.EL_ID,
                               BEND_NODE = PCF_EL.EL_FROM,
                               EL_OD = PCF_EL.EL_OD,
                               EL_L = PCF_EL.EL_L,
                               VX1 = toF.EL_REF_VX,
                               VY1 = toF.EL_REF_VY,
                               VZ1 = toF.EL_REF_VZ,
                               VX2 = PCF_EL.EL_REF_VX,
                               VY2 = PCF_EL.EL_REF_VY,
                               VZ2 = PCF_EL.EL_REF_VZ
                           }).FirstOrDefault();

                if (sEL != null)
                {
                    // A found match keeps the loop running for another pass; a pass with no match
                    // leaves this false and ends the loop.
                    isAllBendsDone = true;
                    bEND_ID = bEND_ID + 1;
                    PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                    CII_BEND_TBL last_CII_BEND = PCF_BEND_TBLs.Last();
                    last_CII_BEND.BEND_ID = bEND_ID;
                    last_CII_BEND.BEND_REF_NODE = sEL.BEND_NODE;
                    if (sEL.EL_L > ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 30 : 1)) bEND_R = ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 10 : 0.5);
                    else bEND_R = sEL.EL_L / 3;

                    double x3 = 0, y3 = 0, z3 = 0;
                    // Unlike the first bend block, both points are offset in the positive
                    // direction of their own element vectors.
                    x1 = x3 + (1.5 * bEND_R) * sEL.VX1; y1 = y3 + (1.5 * bEND_R) * sEL.VY1; z1 = z3 + (1.5 * bEND_R) * sEL.VZ1;
                    x2 = x3 + (1.5 * bEND_R) * sEL.VX2; y2 = y3 + (1.5 * bEND_R) * sEL.VY2; z2 = z3 + (1.5 * bEND_R) * sEL.VZ2;

                    last_CII_BEND.BEND_R = CII_BEND_TBL.Get_Bend_R(x1, y1, z1, x2, y2, z2, x3, y3, z3, bEND_R, ref bPA);
                    last_CII_BEND.BEND_DEG = bPA;

                    //The stress calculation points between the "FROM_NODE" and the "FROM_NODE+1" points 
                    //are calculated by the system based on the L  distance bewteen these points. 
                    //If L  distance is very small then no stress point are calc. 
                    //Adding a few cm  length straight part to the "FROM_NODE"  typically helps to get the stress points.

                    CII_EL_TBL tEL1 = PCF_EL_TBLs.First(el => el.EL_ID.Equals(sEL.EL_ID));
                    // The copy, SEC_CII_EL, becomes a short straight piece of 1.5 radii between
                    // the bend node and newNode, and the original keeps the rest of the run.
                    PCF_EL_TBLs.Add(new CII_EL_TBL());
                    newNode = newNode + 10;
                    CII_EL_TBL SEC_CII_EL = PCF_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(tEL1, SEC_CII_EL);

                    // The original now starts at newNode, so its delta is reduced by 1.5 radii
                    // along its direction. For radius 10 and direction (1,0,0), a DX of 200
                    // becomes 185.
                    tEL1.EL_FROM = newNode;
                    tEL1.EL_DX = tEL1.EL_DX - ((1.5 * bEND_R) * tEL1.EL_REF_VX);
                    tEL1.EL_DY = tEL1.EL_DY - ((1.5 * bEND_R) * tEL1.EL_REF_VY);
                    tEL1.EL_DZ = tEL1.EL_DZ - ((1.5 * bEND_R) * tEL1.EL_REF_VZ);

                    this.PCF_COOR_TBLs.Add(new CII_COOR_TBL()); //new element for END_NODE
                    // newNode's coordinates are the bend node's coordinates moved 1.5 radii along
                    // the element direction, matching the shortened original's new start.
                    var n1 = PCF_COOR_TBLs.First(th => th.COOR_NODE.Equals(sEL.BEND_NODE));
                    var n2 = PCF_COOR_TBLs.Last();
                    CII_COOR_TBL.CopyFieldValues(n1, n2);
                    n2.COOR_NODE = newNode;
                    n2.COOR_X = n1.COOR_X + ((1.5 * bEND_R) * tEL1.EL_REF_VX);
                    n2.COOR_Y = n1.COOR_Y + ((1.5 * bEND_R) * tEL1.EL_REF_VY);
                    n2.COOR_Z = n1.COOR_Z + ((1.5 * bEND_R) * tEL1.EL_REF_VZ);

                    // In this loop the bend is tagged on the new short piece, not on the original
                    // element.
                    SEC_CII_EL.EL_BENDAUX = bEND_ID;

                    // The piece runs from newNode back to the bend node, so its direction is
                    // reversed and its delta is 1.5 radii along the reversed vector. Adding that
                    // to newNode's coordinates gives back the bend node's position.
                    SEC_CII_EL.EL_TO = SEC_CII_EL.EL_FROM;
                    SEC_CII_EL.EL_FROM = newNode;

                    SEC_CII_EL.EL_REF_VX = -SEC_CII_EL.EL_REF_VX;
                    SEC_CII_EL.EL_REF_VY = -SEC_CII_EL.EL_REF_VY;
                    SEC_CII_EL.EL_REF_VZ = -SEC_CII_EL.EL_REF_VZ;
                    SEC_CII_EL.EL_DX = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VX;
                    SEC_CII_EL.EL_DY = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VY;
                    SEC_CII_EL.EL_DZ = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VZ;

                    // The new element takes the next element ID. Its sort value set from that ID
                    // is only temporary and is replaced below.
                    eL_ID = eL_ID + 1;
                    SEC_CII_EL.EL_ID = eL_ID;
                    SEC_CII_EL.EL_REF_SORT = eL_ID;

                    // Every element sorted after the original is moved down one place, and the new
                    // piece is then placed directly after the original.
                    foreach (CII_EL_TBL item in this.PCF_EL_TBLs.Where(elt => elt.EL_REF_SORT > tEL1.EL_REF_SORT))
                    {
                        item.EL_REF_SORT = item.EL_REF_SORT + 1;
                    }
                    SEC_CII_EL.EL_REF_SORT = tEL1.EL_REF_SORT + 1;
                }

            } while (isAllBendsDone);

            // Mirror of the loop above for a weld-rigid element that ends at a multi-joint node
            // where a weighted-rigid element starts; the same termination reasoning applies to the
            // element's TO end.
            isAllBendsDone = false;
            do
            {
                isAllBendsDone = false;
                // BEND_NODE here is the element's TO node, the shared node.
                var sEL = (from PCF_EL in PCF_EL_TBLs.Where(el => !el.EL_RBAUX.Equals(0) && _multiJNodes.Contains(el.EL_TO))
                           join toF in PCF_EL_TBLs.Where(fel => !fel.EL_RBAUX.Equals(0) && _multiJNodes.Contains(fel.EL_FROM)) on PCF_EL.EL_TO equals toF.EL_FROM
                           join RT_RIGID_ID in PCF_RIGID_TBLs.Where(ri => !ri.RIGI_WGT.Equals(0)) on toF.EL_RBAUX equals RT_RIGID_ID.RIGI_ID
                           join RT_WELD_ID in PCF_RIGID_TBLs.Where(ri => ri.RIGI_WGT.Equals(0)) on PCF_EL.EL_RBAUX equals RT_WELD_ID.RIGI_ID
                           where !PCF_EL.EL_OD.Equals(toF.EL_OD) || !PCF_EL.EL_REF_PSIZE.Equals(toF.EL_REF_PSIZE)
                           select new
                           {
                               EL_ID = PCF_EL.EL_ID,
                               EQ_EL_ID = toF.EL_ID,
                               BEND_NODE = PCF_EL.EL_TO,
                               EL_OD = PCF_EL.EL_OD,
                               EL_L = PCF_EL.EL_L,
                               VX1 = toF.EL_REF_VX,
                               VY1 = toF.EL_REF_VY,
                               VZ1 = toF.EL_REF_VZ,
                               VX2 = PCF_EL.EL_REF_VX,
                               VY2 = PCF_EL.EL_REF_VY,
                               VZ2 = PCF_EL.EL_REF_VZ
                           }).FirstOrDefault();

                if (sEL != null)
                {
                    isAllBendsDone = true;
                    bEND_ID = bEND_ID + 1;
                    PCF_BEND_TBLs.Add(new CII_BEND_TBL());
                    CII_BEND_TBL last_CII_BEND = PCF_BEND_TBLs.Last();
                    last_CII_BEND.BEND_ID = bEND_ID;
                    last_CII_BEND.BEND_REF_NODE = sEL.BEND_NODE;
                    if (sEL.EL_L > ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 30 : 1)) bEND_R = ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 10 : 0.5);
                    else bEND_R = sEL.EL_L / 3;

                    double x3 = 0, y3 = 0, z3 = 0;
                    x1 = x3 + (1.5 * bEND_R) * sEL.VX1; y1 = y3 + (1.5 * bEND_R) * sEL.VY1; z1 = z3 + (1.5 * bEND_R) * sEL.VZ1;
                    x2 = x3 + (1.5 * bEND_R) * sEL.VX2; y2 = y3 + (1.5 * bEND_R) * sEL.VY2; z2 = z3 + (1.5 * bEND_R) * sEL.VZ2;

                    last_CII_BEND.BEND_R = CII_BEND_TBL.Get_Bend_R(x1, y1, z1, x2, y2, z2, x3, y3, z3, bEND_R, ref bPA);
                    last_CII_BEND.BEND_DEG = bPA;

                    //The stress calculation points between the "FROM_NODE" and the "FROM_NODE+1" points 
                    //are calculated by the system based on the L  distance bewteen these points. 
                    //If L  distance is very small then no stress point are calc. 
                    //Adding a few cm  length straight part to the "FROM_NODE"  typically helps to get the stress points.

                    CII_EL_TBL tEL1 = PCF_EL_TBLs.First(el => el.EL_ID.Equals(sEL.EL_ID));

                    // The copy becomes the short piece between the bend node and newNode, while
                    // the original now ends at newNode.
                    PCF_EL_TBLs.Add(new CII_EL_TBL());
                    CII_EL_TBL SEC_CII_EL = PCF_EL_TBLs.Last();
                    CII_EL_TBL.CopyFieldValues(tEL1, SEC_CII_EL);

                    // The original's TO moves to newNode and its delta shrinks by 1.5 radii, so
                    // newNode sits 1.5 radii back from the bend node against the element
                    // direction.
                    newNode = newNode + 10;
                    tEL1.EL_TO = newNode;
                    tEL1.EL_DX = tEL1.EL_DX - ((1.5 * bEND_R) * tEL1.EL_REF_VX);
                    tEL1.EL_DY = tEL1.EL_DY - ((1.5 * bEND_R) * tEL1.EL_REF_VY);
                    tEL1.EL_DZ = tEL1.EL_DZ - ((1.5 * bEND_R) * tEL1.EL_REF_VZ);

                    this.PCF_COOR_TBLs.Add(new CII_COOR_TBL()); //new element for END_NODE
                    var n1 = PCF_COOR_TBLs.First(th => th.COOR_NODE.Equals(sEL.BEND_NODE));
                    var n2 = PCF_COOR_TBLs.Last();
                    CII_COOR_TBL.CopyFieldValues(n1, n2);
                    n2.COOR_NODE = newNode;
                    // newNode's coordinates are the bend node's coordinates minus 1.5 radii along
                    // the element direction, e.g. X 1000 becomes 985 for radius 10 and direction
                    // (1,0,0).
                    n2.COOR_X = n1.COOR_X - ((1.5 * bEND_R) * tEL1.EL_REF_VX);
                    n2.COOR_Y = n1.COOR_Y - ((1.5 * bEND_R) * tEL1.EL_REF_VY);
                    n2.COOR_Z = n1.COOR_Z - ((1.5 * bEND_R) * tEL1.EL_REF_VZ);

                    // The piece runs from the bend node to newNode with the reversed direction, so
                    // its delta leads from the bend node's coordinates to newNode's.
                    SEC_CII_EL.EL_FROM = SEC_CII_EL.EL_TO;
                    SEC_CII_EL.EL_TO = newNode;

                    SEC_CII_EL.EL_REF_VX = -SEC_CII_EL.EL_REF_VX;
                    SEC_CII_EL.EL_REF_VY = -SEC_CII_EL.EL_REF_VY;
                    SEC_CII_EL.EL_REF_VZ = -SEC_CII_EL.EL_REF_VZ;
                    SEC_CII_EL.EL_DX = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VX;
                    SEC_CII_EL.EL_DY = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VY;
                    SEC_CII_EL.EL_DZ = (1.5 * bEND_R) * SEC_CII_EL.EL_REF_VZ;

                    // Same sort-order insertion as in the first loop: the new piece ends up
                    // directly after the original.
                    eL_ID = eL_ID + 1;
                    SEC_CII_EL.EL_ID = eL_ID;
                    SEC_CII_EL.EL_REF_SORT = eL_ID;

                    foreach (CII_EL_TBL item in this.PCF_EL_TBLs.Where(elt => elt.EL_REF_SORT > tEL1.EL_REF_SORT))
                    {
                        item.EL_REF_SORT = item.EL_REF_SORT + 1;
                    }
                    SEC_CII_EL.EL_REF_SORT = tEL1.EL_REF_SORT + 1;

                    // In this loop the bend is tagged on the weighted-rigid element (EQ_EL_ID)
                    // rather than on the new piece.
                    PCF_EL_TBLs.First(el => el.EL_ID.Equals(sEL.EQ_EL_ID)).EL_BENDAUX = bEND_ID;
                }
            } while (isAllBendsDone);

            // create subpart of pipeline with rigids in EQUIPMENTs for Pipes
            #region //---rigids for Equipments---//

            // 1. In an Element of AS {where both (fNnode & EL_TO) have Rigids at the same fNnode & tNode; and the element has EL_RIGID Y}
            // 2. Remove the rigid in the Element
            // 3. the element in contact with the Element in AS will not have rigids 
            // 4. If the remaining element has more than one element, a) add an element, b) add a rigid, add a node, 
            List<int> rB_IDs = PCF_RIGID_TBLs.Where(ri => !ri.RIGI_WGT.Equals(0)).Select(e => e.RIGI_ID).ToList();
            // Restraint nodes and connecting nodes whose number is a multiple of 10. The two parts
            // are gathered separately, so a node can appear twice, which does not affect the
            // Contains checks below.
            List<int> restNodes = CII_REST_TBLs.Where(rests => rests.REST_NODE % 10 == 0).Select(idsss => idsss.REST_NODE).ToList();
            // REST_CNODE values pass the same multiple-of-10 test and are added to the same list.
            restNodes.AddRange(CII_REST_TBLs.Where(restc => restc.REST_CNODE % 10 == 0).Select(idssse => idssse.REST_CNODE).ToList());

            // ToList takes a snapshot because the body adds elements to PCF_EL_TBLs, which would
            // break a live enumeration.
            foreach (CII_EL_TBL PCF_EL in PCF_EL_TBLs.Where(el => el.EL_RIGID.Equals("Y") && rB_IDs.Contains(el.EL_RBAUX)).ToList())
            {
                // check element touches an Rigid Element Node: currently a node ends with 0 (means means aaauxili & REST_NODE)
                int nmm = 0;
                // nmm is the restraint end that equals one of the element's nodes, and nndd is the
                // restraint's other node.
                int nndd = 0;
                // The FROM node is checked first. If no restraint refers to it, the TO node must
                // be the node found in restNodes, so the First call at the TO branch always finds
                // a restraint.
                if (restNodes.Contains(PCF_EL.EL_FROM) || restNodes.Contains(PCF_EL.EL_TO))
                {
                    // FirstOrDefault keeps only the first matching restraint when several share
                    // the node.
                    CII_REST_TBL cOOR_RESTS = CII_REST_TBLs.Where(rets => rets.REST_NODE.Equals(PCF_EL.EL_FROM) || rets.REST_CNODE.Equals(PCF_EL.EL_FROM)).FirstOrDefault();
                    if (cOOR_RESTS != null) //from Node connect to NODE in RESTRAINTS
                    {
                        if (cOOR_RESTS.REST_NODE == PCF_EL.EL_FROM)
                        {
                            nmm = cOOR_RESTS.REST_NODE;
                            nndd = cOOR_RESTS.REST_CNODE;
                        }
                        else
                        {
                            nmm = cOOR_RESTS.REST_CNODE;
                            nndd = cOOR_RESTS.REST_NODE;
                        }
                    }
                    else //to node connect to NODE in RESTRAINTS
                    {
                        // This is the branch where only the TO node matched a restraint.
                        cOOR_RESTS = CII_REST_TBLs.Where(rets => rets.REST_NODE.Equals(PCF_EL.EL_TO) || rets.REST_CNODE.Equals(PCF_EL.EL_TO)).First();
                        if (cOOR_RESTS.REST_NODE == PCF_EL.EL_TO)
                        {
                            nmm = cOOR_RESTS.REST_NODE;
                            nndd = cOOR_RESTS.REST_CNODE;
                        }
                        else
                        {
                            nmm = cOOR_RESTS.REST_CNODE;
                            nndd = cOOR_RESTS.REST_NODE;
                        }
                    }
                    // Only when the restraint has a positive other node and the element query
                    // finds a match is the rigid element split. Otherwise its rigid is removed in
                    // the else branch.
                    if (nndd > 0 && PCF_EL_TBLs.Where(elr => elr.EL_RBAUX.Equals(PCF_EL.EL_RBAUX) && elr.EL_TO.Equals(nndd) || elr.EL_FROM.Equals(nndd)).FirstOrDefault() != null)
                    {
                        //Add new Node with offset +- 10mm
                        newNode = newNode + 10;
                        // The new node starts as a copy of the restraint's other node and is then
                        // shifted 10 along the element direction. The fixed 10 applies whatever
                        // EL_PRITERO.UNIT_L is.
                        var xx = PCF_COOR_TBLs.First(nn => nn.COOR_NODE.Equals(nndd));
                        PCF_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBL newCoor = PCF_COOR_TBLs.Last();
                        // The copy also takes every other coordinate field of that node before
                        // COOR_NODE and the offsets are set.
                        CII_COOR_TBL.CopyFieldValues(xx, newCoor);
                        newCoor.COOR_NODE = newNode;

                        //Add a new PCF_EL 10mm more than selected Rigid Element
                        eL_ID = eL_ID + 1;
                        // The new element is a copy of the rigid element and keeps its EL_RBAUX.
                        // Since the original is released from the rigid at the end of this pass,
                        // only this 10-long piece still carries the rigid.
                        PCF_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL newEl = PCF_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(PCF_EL, newEl);
                        newEl.EL_ID = eL_ID;
                        newEl.EL_RBAUX = PCF_EL.EL_RBAUX;
                        eL_IDs_EQ.Add(eL_ID);

                        // If the restraint node is the element's TO end, the new node sits 10 back
                        // from it: with direction (1,0,0) and X 500 it goes to 490, and the new
                        // piece runs from there to TO. Otherwise it sits at 510 and the new piece
                        // runs from FROM to it.
                        if (nmm == PCF_EL.EL_TO)
                        {
                            newCoor.COOR_X = newCoor.COOR_X - (10 * PCF_EL.EL_REF_VX);
                            newCoor.COOR_Y = newCoor.COOR_Y - (10 * PCF_EL.EL_REF_VY);
                            newCoor.COOR_Z = newCoor.COOR_Z - (10 * PCF_EL.EL_REF_VZ);
                            newEl.EL_FROM = newNode;
                            newEl.EL_TO = PCF_EL.EL_TO;
                            PCF_EL.EL_TO = newNode;
                        }
                        else
                        {
                            newCoor.COOR_X = newCoor.COOR_X + (10 * PCF_EL.EL_REF_VX);
                            newCoor.COOR_Y = newCoor.COOR_Y + (10 * PCF_EL.EL_REF_VY);
                            newCoor.COOR_Z = newCoor.COOR_Z + (10 * PCF_EL.EL_REF_VZ);
                            newEl.EL_FROM = PCF_EL.EL_FROM;
                            newEl.EL_TO = newNode;
                            PCF_EL.EL_FROM = newNode;
                        }
                        // The piece's delta is 10 along the direction, and the original's delta is
                        // reduced by the same amount, so the two deltas together equal the
                        // original delta.
                        newEl.EL_DX = 10 * PCF_EL.EL_REF_VX;
                        newEl.EL_DY = 10 * PCF_EL.EL_REF_VY;
                        newEl.EL_DZ = 10 * PCF_EL.EL_REF_VZ;

                        //Update Current Element with offset
                        PCF_EL.EL_DX = PCF_EL.EL_DX - (10 * PCF_EL.EL_REF_VX);
                        PCF_EL.EL_DY = PCF_EL.EL_DY - (10 * PCF_EL.EL_REF_VY);
                        PCF_EL.EL_DZ = PCF_EL.EL_DZ - (10 * PCF_EL.EL_REF_VZ);

                        // Set RIGID now only to PCF_EL with RESTRAINT Node available along the 
                        CII_RIGID_TBL cII_RIGID_TBL = PCF_RIGID_TBLs.Where(ria => ria.RIGI_ID.Equals(PCF_EL.EL_RBAUX)).First();
                        // RIGI_REF_TAG, RIGI_REF_CLASS and RIGI_REF_CONN are given fixed values
                        // here.
                        cII_RIGID_TBL.RIGI_REF_TAG = "FLG";
                        cII_RIGID_TBL.RIGI_REF_CLASS = "FLWN";
                        cII_RIGID_TBL.RIGI_WGT = 1;
                        cII_RIGID_TBL.RIGI_REF_CONN = "W";
                        cII_RIGID_TBL.RIGI_REF_NODE = cOOR_RESTS.REST_NODE;
                    }
                    else
                    {
                        // if the Rigid in Pipe does not touch any REST_NODE (previous ones was AUXILIARY Rigid, now we consider to REMOVE ANY Rigid with 0 and add new Rigid in "OTHER" weight to prevent constraint failure)
                        PCF_RIGID_TBLs.RemoveAll(ne => ne.RIGI_ID.Equals(PCF_EL.EL_RBAUX)); //remove rigid
                    }
                }
                else
                {
                    // if the Rigid in Pipe does not touch any REST_NODE (previous ones was AUXILIARY Rigid, now we consider to REMOVE ANY Rigid with 0 and add new Rigid in "OTHER" weight to prevent constraint failure)
                    PCF_RIGID_TBLs.RemoveAll(ne => ne.RIGI_ID.Equals(PCF_EL.EL_RBAUX)); //remove rigid
                }

                // Every element visited by this loop is released from its rigid and recorded in
                // eL_IDs_EQ, whether it was split or its rigid was removed.
                PCF_EL.EL_RBAUX = 0;
                eL_IDs_EQ.Add(PCF_EL.EL_ID);
            }

            // EL_FFITTING "Y" elements are recorded too, without a check for IDs already in the
            // list.
            foreach (CII_EL_TBL PCF_EL in PCF_EL_TBLs.Where(near_ver => near_ver.EL_FFITTING.Equals("Y")))
            {
                eL_IDs_EQ.Add(PCF_EL.EL_ID);
            }
            #endregion //---rigids for Equipments---//
        }

    }
}

/*
 * Fills the node coordinate table CII_COOR_TBLs in stages that must run in this order. First come
 * coordinates read from a range of report lines, then extra rows for element, bend and restrained
 * nodes that still have none, then positions for zero rows worked out from element DX/DY/DZ, then
 * rows for element end nodes still missing. Next, each node gets a nominal size and a horizontal
 * reference vector from the element touching it, and bend nodes take those of their first node.
 * Finally a valid NORTH= line shifts every row so that its named node lands on the given E/N/EL
 * position. CII_COOR_TBLs is cleared first and rebuilt, while the element, bend, restraint and
 * reducer tables are only read.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region TableFill_COORD_CAESARII
        /// <summary>
        /// Results go into CII_COOR_TBLs. errMsg is written only when the scanned lines give no
        /// coordinates; in that case a message box is shown and every later stage is skipped.
        /// textlines must hold every index that _ReturnRange returns for both scans, since those
        /// lines are read directly by index.
        /// </summary>
        public void TableFill_COORD_CAESARII(List<string> textlines, ref string errMsg)
        {
            int           vAL_NODE;
            string[]      ss, sj;
            int     i = 0, j = 0, k = 0,
                    ij = 0, cNODE = 0, km = 0, pNODE = 0;
            string  nnControl = "";
            double  dN = 0, dE = 0, dEL = 0,
                    dPositionX_Offset = 0,
                    dPositionY_Offset = 0,
                    dPositionZ_Offset = 0;
            bool isValid = false;
            string northDimrection = "";
            // Index of the last row added. It starts at -1 so the first Add lands at 0, and it
            // stays equal to Count - 1 because the table is cleared first and every Add below is
            // paired with an increment.
            int addmeI = -1;

            vAL_NODE = 0;
            double EL_DX = 0, EL_DY = 0, EL_DZ = 0;
            System.Windows.Media.Media3D.Vector3D vRef;

            //==============================================
            //  1. COORD Information
            //==============================================
            CII_COOR_TBLs.Clear();
            // Find out the Node location
            _ReturnRange(20, ref k, ref km);

            // Sometimes, many nodes are not uniquely. Bring only topmost one
            ij = 0;
            // nnControl holds the nodes seen so far as a dash-delimited list, such as "-10-20-"
            // after nodes 10 and 20. Wrapping the search in dashes stops "-1-" from matching node
            // 10. A repeated node is dropped, so only its first occurrence in the scanned lines is
            // kept.
            nnControl = "-";
            for (i = k; i <= km; i++)
            {
                // IsCoordinates fills node, N, E and EL through its ref arguments, and lines it
                // rejects are skipped. N is stored in COOR_X, E in COOR_Y and EL in COOR_Z.
                if (IsCoordinates(textlines[i], ref cNODE, ref dN, ref dE, ref dEL))
                {
                    if (nnControl.InStr("-" + cNODE.ToString() + "-") == 0)
                    {
                        if (ij == 0)
                        {
                            pNODE = cNODE;
                        }
                        nnControl = nnControl + cNODE.ToString() + "-";

                        addmeI++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        ij++;
                        // The length unit is stored on each row as upper-case text.
                        CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                        CII_COOR_TBLs[addmeI].COOR_NODE = cNODE;
                        CII_COOR_TBLs[addmeI].COOR_X = dN;
                        CII_COOR_TBLs[addmeI].COOR_Y = dE;
                        CII_COOR_TBLs[addmeI].COOR_Z = dEL;
                    }
                }
            }
            // With no coordinate rows nothing can be derived, so the error is reported and the
            // table is left empty.
            if (CII_COOR_TBLs.Count == 0)
            {
                // error

                errMsg = "C2 Report has no coordinate information. \rContact Lead Stress Engineer.";

                System.Windows.MessageBox.Show(
                                errMsg,
                                "Error",
                                System.Windows.MessageBoxButton.OK,
                                System.Windows.MessageBoxImage.Hand);
            }
            else
            {
                // Adds a row for each element node and for the second and third nodes of any bend
                // starting at it, where the node has no row yet. Coordinates are copied from the
                // bend's second node when that node is already listed, and are zero otherwise.
                var query1 = from CIIEL in CII_EL_TBLs
                             where true
                             join CIIBEND in CII_BEND_TBLs on CIIEL.EL_FROM equals CIIBEND.BEND_NODE1 into joined1
                             from j1 in joined1.DefaultIfEmpty()
                             join CIICOOR in CII_COOR_TBLs on (j1 == null ? 0 : j1.BEND_NODE2) equals CIICOOR.COOR_NODE into joined2
                             from j2 in joined2.DefaultIfEmpty()
                             orderby CIIEL.EL_FROM
                             select new
                             {
                                 NODE1 = CIIEL.EL_FROM,
                                 NODE2 = j1 == null ? 0 : j1.BEND_NODE2,
                                 NODE3 = j1 == null ? 0 : j1.BEND_NODE3,
                                 EL_NODE = CIIEL.EL_FROM,
                                 CNODE = j2 == null ? 0 : j2.COOR_NODE,
                                 COOR_X = j2 == null ? 0 : j2.COOR_X,
                                 COOR_Y = j2 == null ? 0 : j2.COOR_Y,
                                 COOR_Z = j2 == null ? 0 : j2.COOR_Z
                             };
                // OrderBy buffers the joined result when this loop starts, so rows added inside
                // the loop do not change the coordinates of later items. An element whose FROM
                // node starts several bends yields one item per bend.
                foreach (var vq1 in query1)
                {
                    // The Any check keeps node numbers unique in the table, and a node of 0 or
                    // below is not added here.
                    if (vq1.NODE1 > 0 && !CII_COOR_TBLs.Any(x => x.COOR_NODE == vq1.NODE1))
                    {
                        addmeI++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());                      
                        CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                        CII_COOR_TBLs[addmeI].COOR_NODE = vq1.NODE1;
                        CII_COOR_TBLs[addmeI].COOR_X = vq1.COOR_X;
                        CII_COOR_TBLs[addmeI].COOR_Y = vq1.COOR_Y;
                        CII_COOR_TBLs[addmeI].COOR_Z = vq1.COOR_Z;
                    }
                    if (vq1.NODE2 > 0 && !CII_COOR_TBLs.Any(x => x.COOR_NODE == vq1.NODE2))
                    {
                        addmeI++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                        CII_COOR_TBLs[addmeI].COOR_NODE = vq1.NODE2;
                        CII_COOR_TBLs[addmeI].COOR_X = vq1.COOR_X;
                        CII_COOR_TBLs[addmeI].COOR_Y = vq1.COOR_Y;
                        CII_COOR_TBLs[addmeI].COOR_Z = vq1.COOR_Z;
                    }
                    if (vq1.NODE3 > 0 && !CII_COOR_TBLs.Any(x => x.COOR_NODE == vq1.NODE3))
                    {
                        addmeI++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                        CII_COOR_TBLs[addmeI].COOR_NODE = vq1.NODE3;
                        CII_COOR_TBLs[addmeI].COOR_X = vq1.COOR_X;
                        CII_COOR_TBLs[addmeI].COOR_Y = vq1.COOR_Y;
                        CII_COOR_TBLs[addmeI].COOR_Z = vq1.COOR_Z;
                    }
                }

                // Collects each distinct node that has a restraint with REST_TYPE 0 and no
                // coordinate row yet. Only unmatched nodes pass the where, so COOR_X/Y/Z are
                // always 0 here and the new rows become candidates for the zero pass below.
                var query2 = from CIIREST in
                                (from CIIREST in CII_REST_TBLs
                                 where CIIREST.REST_TYPE == 0
                                 group CIIREST by CIIREST.REST_NODE into cg
                                 select new
                                 {
                                     CNODE = cg.Key
                                 })
                             join CIICOOR in CII_COOR_TBLs on CIIREST.CNODE equals CIICOOR.COOR_NODE into joined
                             from jn in joined.DefaultIfEmpty()
                             where jn == null
                             select new
                             {
                                 CNODE = CIIREST.CNODE,
                                 COOR_X = jn == null ? 0 : jn.COOR_X,
                                 COOR_Y = jn == null ? 0 : jn.COOR_Y,
                                 COOR_Z = jn == null ? 0 : jn.COOR_Z
                             };

                // The join lookup over CII_COOR_TBLs is built when enumeration starts, so rows
                // added here do not make a later node match. Grouping gives each node only one
                // row.
                foreach (var vq2 in query2)
                {
                    addmeI++;
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                    CII_COOR_TBLs[addmeI].COOR_NODE = vq2.CNODE;
                    CII_COOR_TBLs[addmeI].COOR_X = vq2.COOR_X;
                    CII_COOR_TBLs[addmeI].COOR_Y = vq2.COOR_Y;
                    CII_COOR_TBLs[addmeI].COOR_Z = vq2.COOR_Z;
                }

                // Calculate 0,0,0 coordinate
                // How many rows has 0,0,0 position?
                var zeroCoords = CII_COOR_TBLs.Where(x => x.COOR_X == 0 && x.COOR_Y == 0 && x.COOR_Z == 0)
                                            .Select(x => x.COOR_NODE).ToList();
                // For angled elements, a zero end takes its position from the other end plus or
                // minus the element's DX/DY/DZ. When only the TO end is zero, the FROM end is
                // taken as known. An element with an end that has no row yet is skipped.
                if (zeroCoords.Count > 0)
                {
                    // zeroCoords is a snapshot, so a node filled earlier in this loop still counts
                    // as zero for later elements. Elements are taken in table order, so a chain is
                    // filled from its known end only when its elements come in that order.
                    var el_Temp = CII_EL_TBLs.Where(x => x.EL_LEN > 0);
                    foreach (var el in el_Temp)
                    {
                        var cii_fromPos = CII_COOR_TBLs.Where(z => z.COOR_NODE == el.EL_FROM).FirstOrDefault();
                        var cii_toPos = CII_COOR_TBLs.Where(z => z.COOR_NODE == el.EL_TO).FirstOrDefault();
                        if (cii_fromPos == null || cii_toPos == null) continue;

                        // For example, if node 10 is zero, node 20 is at (500, 0, 0), and element
                        // 10 to 20 has DX 100, DY 0, DZ -50, node 10 becomes (400, 0, 50). When
                        // both ends are zero, FROM becomes the negated deltas.
                        if (zeroCoords.Contains(el.EL_FROM))
                        {
                            cii_fromPos.COOR_X = cii_toPos.COOR_X - el.EL_DX;
                            cii_fromPos.COOR_Y = cii_toPos.COOR_Y - el.EL_DY;
                            cii_fromPos.COOR_Z = cii_toPos.COOR_Z - el.EL_DZ;
                        }
                        else
                        {
                            // This branch also runs when neither end is zero. TO is then rewritten
                            // as FROM plus the deltas, which leaves it unchanged only if the two
                            // already agree.
                            cii_toPos.COOR_X = cii_fromPos.COOR_X + el.EL_DX;
                            cii_toPos.COOR_Y = cii_fromPos.COOR_Y + el.EL_DY;
                            cii_toPos.COOR_Z = cii_fromPos.COOR_Z + el.EL_DZ;
                        }
                    }
                }

                //=======================================================
                // REFERENCE data topmost nodes
                //=============

                var query3 = from CIIEL in (from CIIEL in CII_EL_TBLs select new { r1_3 = CIIEL.EL_FROM })
                                .Union
                                (from CIIEL in CII_EL_TBLs
                                 select new
                                 {
                                     r1_3 = CIIEL.EL_TO
                                 }
                                )
                             join CIICOOR in CII_COOR_TBLs on CIIEL.r1_3 equals CIICOOR.COOR_NODE into joined
                             from jn in joined.DefaultIfEmpty()
                             where jn == null
                             select new
                             {
                                 CNODE = CIIEL.r1_3
                             };

                // -----------------------------------
                // Convention : All Node#@Top being on Zero Position
                // -----------------------------------
                // If topmost node is on not Zero either X or Y or Z
                var cd = query3.Distinct().Select(x => x.CNODE).ToList();
                // cd holds element end nodes that still have no row. Every FROM node above 0
                // already got one from the element pass, so a node here is a TO node or a FROM
                // node of 0 or below. ToList materialises it before the loop, so rows added here
                // do not feed back into it.
                foreach (var st in cd)
                {
                    // Only the first element ending at st is used. A node that ends no element is
                    // left without a row.
                    var cii_el_Temp = CII_EL_TBLs.Where(xx => xx.EL_TO == st).FirstOrDefault();

                    if (cii_el_Temp != null)
                    {
                        CII_COOR_TBL r1;

                        if (cii_el_Temp.EL_FROM == st)
                        {
                            r1 = CII_COOR_TBLs.Where(zz => zz.COOR_NODE == cii_el_Temp.EL_TO).FirstOrDefault();
                            if (r1 != null)
                            {
                                addmeI++;
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                                CII_COOR_TBLs[addmeI].COOR_NODE = st;
                                CII_COOR_TBLs[addmeI].COOR_X = r1.COOR_X - cii_el_Temp.EL_DX;
                                CII_COOR_TBLs[addmeI].COOR_Y = r1.COOR_Y - cii_el_Temp.EL_DY;
                                CII_COOR_TBLs[addmeI].COOR_Z = r1.COOR_Z - cii_el_Temp.EL_DZ;
                            }
                        }
                        else
                        {
                            // The new row is the FROM node's position plus the element deltas. For
                            // example, FROM at (0, 1000, 0) with DY 200 gives (0, 1200, 0). If the
                            // FROM node has no row either, st stays missing.
                            r1 = CII_COOR_TBLs.Where(zz => zz.COOR_NODE == cii_el_Temp.EL_FROM).FirstOrDefault();
                            if (r1 != null)
                            {
                                addmeI++;
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBLs[addmeI].COOR_UNIT_L = (COOR_UNIT_L.ToString()).ToUpper();
                                CII_COOR_TBLs[addmeI].COOR_NODE = st;
                                CII_COOR_TBLs[addmeI].COOR_X = r1.COOR_X + cii_el_Temp.EL_DX;
                                CII_COOR_TBLs[addmeI].COOR_Y = r1.COOR_Y + cii_el_Temp.EL_DY;
                                CII_COOR_TBLs[addmeI].COOR_Z = r1.COOR_Z + cii_el_Temp.EL_DZ;
                            }
                        }
                    }
                }

                var query4 = from CIIEL in (from CIIEL in CII_EL_TBLs
                                            select new
                                            {
                                                r1_4 = CIIEL.EL_FROM
                                            })
                            .Union
                            (from CIIEL in CII_EL_TBLs
                             select new
                             {
                                 r1_4 = CIIEL.EL_TO
                             }
                            )
                             select new
                             {
                                 CNODE = CIIEL.r1_4
                             };

                // Each element end node takes its size and reference vector from the longest
                // element touching it at either end, and the smallest EL_OD breaks ties between
                // equal lengths.
                foreach (var vq4 in query4.Distinct())
                {
                    var sqs = CII_EL_TBLs.Where(x => x.EL_FROM == vq4.CNODE).ToList();
                    sqs.AddRange(CII_EL_TBLs.Where(x => x.EL_TO == vq4.CNODE).ToList());

                    var cii_topPos = sqs.OrderByDescending(x => x.EL_LEN).ThenBy(y => y.EL_OD).FirstOrDefault();
                    // if the node is not on the list as FROM or TO 
                    if (cii_topPos != null)
                    {
                        // First() needs a row for every element end node at this point and throws
                        // for a node the earlier passes could not place.
                        var rock = CII_COOR_TBLs.Where(x => x.COOR_NODE == vq4.CNODE).First();

                        // The nominal size is set only while it is still 0. The OD is converted
                        // using the table's length unit.
                        if (rock.COOR_REF_PSIZEN == 0)
                        {
                            // change od to nPS unit
                            rock.COOR_REF_PSIZEN =
                                DoubleExtensions.NPSFROMOD(cii_topPos.EL_OD, COOR_UNIT_L.ToString().ToUpper())
                                .PSize()
                                .PSize_NPS_INCH();
                        }
                        // An element whose reference vector has a Y part above 0.99 in magnitude
                        // gives a zero vector. Otherwise Y is dropped and X and Z are normalised,
                        // so (3, 0.5, 4) becomes (0.6, 0, 0.8).
                        if (Math.Abs(cii_topPos.EL_REF_VY) > 0.99)
                        {
                            vRef = new System.Windows.Media.Media3D.Vector3D(0, 0, 0);
                        }
                        else
                        {
                            vRef = new System.Windows.Media.Media3D.Vector3D(cii_topPos.EL_REF_VX, 0, cii_topPos.EL_REF_VZ);
                            vRef.Normalize();
                        }
                        rock.COOR_VH = vRef;
                    }
                    else // this Coordinate has no ELEM
                    {
                        // Let's use REDU_TBL
                        var set1 = from CIIEL in CII_EL_TBLs
                                   where CIIEL.EL_FROM == vq4.CNODE
                                   select new
                                   {
                                       EL_FROM = CIIEL.EL_FROM,
                                       EL_OD = CIIEL.EL_OD,
                                       EL_TO = CIIEL.EL_TO,
                                       EL_REF_VX = CIIEL.EL_REF_VX,
                                       EL_REF_VY = CIIEL.EL_REF_VY,
                                       EL_REF_VZ = CIIEL.EL_REF_VZ
                                   };

                        var query = from CIIEL in set1
                                    join CIIREDU in CII_REDU_TBLs on CIIEL.EL_FROM equals CIIREDU.REDU_REF_TO
                                    select new
                                    {
                                        EL_FROM = CIIEL.EL_FROM,
                                        EL_OD = CIIEL.EL_OD,
                                        RDCR_TH = CIIREDU.REDU_THK2,
                                        EL_REF_VX = CIIEL.EL_REF_VX,
                                        EL_REF_VY = CIIEL.EL_REF_VY,
                                        EL_REF_VZ = CIIEL.EL_REF_VZ
                                    };

                        // if thickness is much thicker and give priority to thickness
                        // Sort is better than max
                        var row22 = query.OrderByDescending(x => x.EL_OD).ThenBy(z => z.RDCR_TH).FirstOrDefault();

                        if (row22 != null)
                        {
                            var rock = CII_COOR_TBLs.Where(x => x.COOR_NODE == vq4.CNODE).First();

                            if (rock.COOR_REF_PSIZEN == 0)
                            {
                                // change od to nPS unit
                                rock.COOR_REF_PSIZEN =
                                    DoubleExtensions.NPSFROMOD(row22.EL_OD, COOR_UNIT_L.ToString().ToUpper())
                                    .PSize()
                                    .PSize_NPS_INCH();
                            }
                            if (Math.Abs(row22.EL_REF_VY) > 0.99)
                            {
                                vRef = new System.Windows.Media.Media3D.Vector3D(0, 0, 0);
                            }
                            else
                            {
                                vRef = new System.Windows.Media.Media3D.Vector3D(row22.EL_REF_VX, 0, row22.EL_REF_VZ);
                                vRef.Normalize();
                            }
                            rock.COOR_VH = vRef;
                        }
                    }
                }
                // -----------------------------------
                // Convention :
                // Coordinate info is being preserved mostly on BEND NOTE
                // This BEND Note info is needed to be recorded on COORD table
                // -----------------------------------
                foreach (var item in CII_BEND_TBLs.Where(r => r.BEND_NODE1 > 0))
                {
                    // Copies the direction and size of the bend's first node to all its nodes; a
                    // bend with no node of its own has none to copy. A copy of the vector is taken
                    // before any write, and First() throws if a bend node has no row.
                    var cii_RefVec = CII_COOR_TBLs                                        
                                      .Where(x => x.COOR_NODE == item.BEND_NODE1)
                                      .First();
                    System.Windows.Media.Media3D.Vector3D v1 = new System.Windows.Media.Media3D.Vector3D(
                        cii_RefVec.COOR_VH.X, cii_RefVec.COOR_VH.Y, cii_RefVec.COOR_VH.Z);
                    double refPsizeN = cii_RefVec.COOR_REF_PSIZEN;

                    if (item.BEND_NODE1 > 0)
                    {
                        var cii_bendPos = CII_COOR_TBLs
                                      .Where(x => x.COOR_NODE == item.BEND_NODE1)
                                      .First();
                        cii_bendPos.COOR_VH = v1;
                        cii_bendPos.COOR_REF_PSIZEN = refPsizeN;
                    }
                    // Nodes 2 and 3 of 0 or below are skipped. The others take node 1's vector and
                    // size, replacing whatever the element pass above gave them.
                    if (item.BEND_NODE2 > 0)
                    {
                        var cii_bendPos = CII_COOR_TBLs
                                      .Where(x => x.COOR_NODE == item.BEND_NODE2)
                                      .First();
                        cii_bendPos.COOR_VH = v1;
                        cii_bendPos.COOR_REF_PSIZEN = refPsizeN;
                    }
                    if (item.BEND_NODE3 > 0)
                    {
                        var cii_bendPos = CII_COOR_TBLs
                                      .Where(x => x.COOR_NODE == item.BEND_NODE3)
                                      .First();
                        cii_bendPos.COOR_VH = v1;
                        cii_bendPos.COOR_REF_PSIZEN = refPsizeN;
                    }
                }

                // Final adjustment
                // Add/Minus approrpiate Coordinate based on CAESAR II "north" informmation

                //==================================
                // CAESAR II NORTH data is valid ??
                //=====================
                _ReturnRange(131, ref k, ref km);
                // isValid is set anew by each line containing NORTH=, so the last such line in the
                // range decides, and with none no shift is made. vAL_UNIT2 starts at the table's
                // unit, so no conversion follows when E carries no recognised unit.
                isValid = false;
                var vAL_UNIT2 = COOR_UNIT_L;
                for (i = k; i <= km; i++)
                {
                    // A nonzero InStr result counts as a match, as it does elsewhere in this
                    // method.
                    if (textlines[i].InStr("NORTH=") != 0)
                    {
                        isValid = true;
                        // The line is upper-cased before splitting, so keys and values match in
                        // any case. It must split on ';' into exactly five parts, for example
                        // NORTH=-X;NODE=10;E=1000MM;N=2000;EL=300.
                        ss = textlines[i].ToUpper().Split(';');
                        if (ss.Length - 1 == 4)
                        {
                            for (j = 0; j <= 4; j++)
                            {
                                sj = ss[j].Split('=');
                                // A part without exactly one '=' marks the line invalid, but the
                                // remaining parts are still parsed and earlier values are kept.
                                if (sj.Length - 1 == 1)
                                {
                                    switch (sj[0].Trim()) //LHS
                                    {
                                        case "NORTH":
                                            // The value is not trimmed, so a space on either side
                                            // of it stops it from matching -X or -Z below.
                                            northDimrection = sj[1];
                                            break;
                                        case "NODE":
                                            vAL_NODE = (sj[1]).ToInt32();
                                            break;
                                        // E alone sets the unit for all three offsets. MM means
                                        // mm, INCH means inch, a foot or inch mark means inch read
                                        // through ToFt2, and a bare number means mm. Any other
                                        // value leaves the offset at 0 and the unit unchanged.
                                        case "E":
                                            // some has inch
                                            if (sj[1].InStr("MM") > 0)
                                            {
                                                vAL_UNIT2 = Unit_Ls.mm;
                                                dPositionX_Offset =
                                                    (sj[1].Replace("MM", "")).ToDouble();
                                            }
                                            else if (sj[1].InStr("INCH") > 0)
                                            {
                                                vAL_UNIT2 = Unit_Ls.inch;
                                                dPositionX_Offset =
                                                    (sj[1].Replace("INCH", "")).ToDouble();
                                            }
                                            else if (sj[1].Contains('\'') || sj[1].Contains('"') )
                                            {
                                                vAL_UNIT2 = Unit_Ls.inch;
                                                dPositionX_Offset = sj[1].ToFt2();
                                            }
                                            else if (sj[1].IsNumeric()) {
                                                vAL_UNIT2 = Unit_Ls.mm;
                                                dPositionX_Offset = sj[1].ToDouble();
                                            }
                                            break;
                                        // N and EL strip either unit name but keep E's unit. With
                                        // E=1000MM;N=40INCH, N is therefore taken as 40 mm.
                                        case "N":
                                            if (sj[1].InStr("MM") > 0 || sj[1].InStr("INCH") > 0)
                                                dPositionY_Offset = (sj[1].Replace("MM", "").Replace("INCH", "")).ToDouble();
                                            else if (sj[1].Contains('\'') || sj[1].Contains('"'))
                                                dPositionY_Offset = sj[1].ToFt2(); 
                                            else if (sj[1].IsNumeric())
                                                dPositionY_Offset = sj[1].ToDouble();
                                            break;
                                        case "EL":
                                            if (sj[1].InStr("MM") > 0 || sj[1].InStr("INCH") > 0)
                                                dPositionZ_Offset = (sj[1].Replace("MM", "").Replace("INCH", "")).ToDouble();
                                            else if (sj[1].Contains('\'') || sj[1].Contains('"'))
                                                dPositionZ_Offset = sj[1].ToFt2();
                                            
                                            else if (sj[1].IsNumeric())
                                                dPositionZ_Offset = sj[1].ToDouble();
                                            break;
                                    }
                                }
                                else
                                {
                                    isValid = false;
                                }
                            }

                            // ignore those headache if NORTH DATA IS NOT VALID
                            if (isValid)
                            {
                                // Need to match up INCH / MM
                                if (vAL_UNIT2 != COOR_UNIT_L )
                                {
                                    // There are 25.4 mm to an inch, so E=1000MM against an inch
                                    // table gives 1000 / 25.4, about 39.37. Matching units need no
                                    // change.
                                    if (vAL_UNIT2 == Unit_Ls.mm && COOR_UNIT_L == Unit_Ls.inch)
                                    {
                                        dPositionX_Offset /= 25.4;
                                        dPositionY_Offset /= 25.4;
                                        dPositionZ_Offset /= 25.4;
                                    }
                                    else if(vAL_UNIT2 == Unit_Ls.inch && COOR_UNIT_L == Unit_Ls.mm)
                                    {
                                        dPositionX_Offset *= 25.4;
                                        dPositionY_Offset *= 25.4;
                                        dPositionZ_Offset *= 25.4;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A NORTH= line with any other part count leaves the shift off unless
                            // a later NORTH= line sets isValid again.
                            isValid = false;
                        }
                    }
                }

                //=====================================
                // Adjust Coordinates by "NORTH="
                //=
                if (isValid)
                {
                    // To adjust the X,Y,Z position
                    var cii_firstElementPos = CII_COOR_TBLs.Where(x => x.COOR_NODE == vAL_NODE).FirstOrDefault();
                    // If the NODE named on the line has no row, nothing is shifted and no warning
                    // is shown.
                    if(cii_firstElementPos != null) {
                        //=====================
                        // Check the correctness of direction
                        switch (northDimrection)
                        {
                            // The deltas are chosen so the named node lands on the line's
                            // position. For -X that position is X = -N, Y = EL, Z = -E.
                            case "-X":
                                EL_DX = -1 * dPositionY_Offset - cii_firstElementPos.COOR_X;
                                EL_DY = dPositionZ_Offset - cii_firstElementPos.COOR_Y;
                                EL_DZ = -1 * dPositionX_Offset - cii_firstElementPos.COOR_Z;
                                break;
                            // Here X = E, Y = EL and Z = -N. For example, with E=1000, N=2000,
                            // EL=300 and the node at (100, 50, -20), the deltas are (900, 250,
                            // -1980) and the node ends at (1000, 300, -2000).
                            case "-Z":
                                EL_DX = dPositionX_Offset - cii_firstElementPos.COOR_X;
                                EL_DY = dPositionZ_Offset - cii_firstElementPos.COOR_Y;
                                EL_DZ = -1 * dPositionY_Offset - cii_firstElementPos.COOR_Z;
                                break;
                        }

                        // Any other north value leaves the deltas at their initial 0, so this loop
                        // changes nothing. Every row gets the same delta, which keeps relative
                        // positions.
                        foreach(var udpt in CII_COOR_TBLs)
                        {
                            udpt.COOR_X += EL_DX;
                            udpt.COOR_Y += EL_DY;
                            udpt.COOR_Z += EL_DZ;
                        }
                        // The file's value, upper-cased and untrimmed, is compared with NorthDir,
                        // and nnControl is reused to build the message text.
                        if (northDimrection != NorthDir)
                        {
                            nnControl = "There are critical mismatches.";
                            nnControl = nnControl + "\r\rNorth direction of C2 file is [" + northDimrection + "]";
                            nnControl = nnControl + "\rNorth direction of S-Report# option [" + NorthDir + "]";
                            nnControl += "\r\rPlease update the S-Report# option accordingly to identify sPDFs properly.";

                            // Show configuration issue
                            System.Windows.MessageBox.Show(
                                        nnControl,
                                        "Warning",
                                        System.Windows.MessageBoxButton.OK,
                                        System.Windows.MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
        }
        #endregion

    }
}

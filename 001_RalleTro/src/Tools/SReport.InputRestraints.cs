/*
 * Assigns each restraint row in CII_REST_TBLs a category in REST_TYPE_S2: ANC, GUI, LIM, RES, or
 * its own REST_TYPE_S. Unless isforSGen is set, it first adds an anchor row for each nozzle node
 * that has no restraint and links it to an element through EL_RESAUX. It then joins the restraints
 * to CII_COOR_TBLs by node and finds each restraint id's element. It classifies X and Z restraints
 * by comparing their direction with that element's reference vector. Again unless isforSGen is
 * set, it then merges each node with restraint rows of every type 2 through 7 into one type-1 ANC
 * row. All four tables are changed in place.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace RalleTro.Tools
{
    public partial class SReport
    {

        /// <summary>
        /// When isforSGen is true, only classification runs, and no rows are added or removed.
        /// </summary>
        public void TableUpgrade_INPUT_RESTRAINTS_CAESARII(bool isforSGen)
        {
            int REST_ID = 0;
            //////////////////////////////////////////////////////////
            //// 恢复隐藏约束
            if (CII_NOZZ_TBLs.Count > 0 && !isforSGen)
            {
                // New ids continue after the highest existing REST_ID, and an empty list starts at
                // 0. For example, existing ids 3 and 7 give new anchors 8 and 9.
                REST_ID = CII_REST_TBLs.Select(r => r.REST_ID).DefaultIfEmpty(0).Max();
                foreach (var item1 in CII_NOZZ_TBLs)
                {
                    // A nozzle node that already has any restraint row is skipped, so running this
                    // again adds no duplicate anchors.
                    CII_REST_TBL isExist = CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == item1.NOZZ_NODE);
                    if (isExist == null)
                    {
                        REST_ID++;
                        CII_REST_TBLs.Add(new CII_REST_TBL { REST_ID = REST_ID, REST_ID_SUB = 1, REST_NODE = item1.NOZZ_NODE, REST_CNODE = item1.NOZZ_CNODE, REST_TYPE = 1, REST_TYPE_S = "ANC" });
                        // Links the new anchor to the lowest-EL_ID element at the nozzle node
                        // whose EL_RESAUX is still 0. If none is found, it uses an element at the
                        // connecting node instead.
                        var tosUp = CII_EL_TBLs.Where(r => r.EL_RESAUX == 0 && (r.EL_FROM == item1.NOZZ_NODE || r.EL_TO == item1.NOZZ_NODE)).OrderBy(r => r.EL_ID).FirstOrDefault();
                        if (tosUp != null)
                        {
                            tosUp.EL_RESAUX = REST_ID;
                        }
                        else
                        {
                            var tosDown = CII_EL_TBLs.Where(r => r.EL_RESAUX == 0 && (r.EL_FROM == item1.NOZZ_CNODE || r.EL_TO == item1.NOZZ_CNODE)).OrderBy(r => r.EL_ID).FirstOrDefault();
                            if (tosDown != null)
                            {
                                tosDown.EL_RESAUX = REST_ID;
                            }
                        }
                       
                    }
                }
            }
            //////////////////////////////////////////////////////////

            CII_EL_TBL cII_EL_TBLTmp = new CII_EL_TBL();
            // Reset so that the first restraint id differs from the tracked one and triggers a
            // lookup. A row whose REST_ID is 0 keeps the blank element created just above.
            REST_ID = 0;
            // This is an inner join, so a restraint whose node has no coordinate row is never
            // classified. Ordering by REST_ID keeps rows that share an id together, so the element
            // lookup runs once per id.
            var jo = from r1 in CII_REST_TBLs
                     join r2 in CII_COOR_TBLs
                     on r1.REST_NODE equals r2.COOR_NODE
                     orderby r1.REST_ID
                     select new { cII_REST = r1, r2.COOR_VH };

            foreach (var r2_1A in jo)
            {
                // The element is looked up only when the id changes; later rows with the same id
                // reuse it.
                if (r2_1A.cII_REST.REST_ID != REST_ID)
                {
                    // An anchor added above that found no free element carries no EL_RESAUX; it takes an
                    // empty element, which the ANC branch never reads.
                    cII_EL_TBLTmp = CII_EL_TBLs.FirstOrDefault(r => r.EL_RESAUX == r2_1A.cII_REST.REST_ID) ?? new CII_EL_TBL();
                    REST_ID = r2_1A.cII_REST.REST_ID;
                }

                if (r2_1A.cII_REST.REST_TYPE_S == "ANC")
                {
                    r2_1A.cII_REST.REST_TYPE_S2 = "ANC";
                }
                else if (r2_1A.cII_REST.REST_TYPE_S == "Guide" || r2_1A.cII_REST.REST_TYPE_S == "GUI")
                {
                    r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                }
                else if (r2_1A.cII_REST.REST_TYPE_S == "LIM")
                {
                    r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                }
                else if (r2_1A.cII_REST.REST_TYPE_S == "+Y" || r2_1A.cII_REST.REST_TYPE_S == "Y" || r2_1A.cII_REST.REST_TYPE_S == "-Y" || r2_1A.cII_REST.REST_TYPE_S == "Y2")
                {
                    // Y-direction restraints always become RES, without checking any geometry.
                    r2_1A.cII_REST.REST_TYPE_S2 = "RES";
                }
                else if (r2_1A.cII_REST.REST_TYPE_S == "+X" || r2_1A.cII_REST.REST_TYPE_S == "X" || r2_1A.cII_REST.REST_TYPE_S == "-X" || r2_1A.cII_REST.REST_TYPE_S.InStr("XROD") > 0 || r2_1A.cII_REST.REST_TYPE_S == "X2")
                {

                    ////XROD在水平方向
                    if ((Math.Abs(r2_1A.cII_REST.REST_DIR_X) > 0.01) && (Math.Abs(r2_1A.cII_REST.REST_DIR_Z) > 0.01))
                    {
                        Vector3D vH = new Vector3D(cII_EL_TBLTmp.EL_REF_VX, 0, cII_EL_TBLTmp.EL_REF_VZ);
                        // The zero-length check avoids normalizing the vector of a vertical or
                        // blank element. In that case the dot product below is 0, which gives GUI.
                        if (vH.Length > 0)
                           vH.Normalize();
                        // Nearly parallel means LIM. Example: direction (0.707,0,0.707) against
                        // reference (1,0,1), normalized to (0.707,0,0.707), gives 1.0, so LIM.
                        // Against reference (1,0,0) it gives 0.707, so GUI.
                        if(Math.Abs(vH.X * r2_1A.cII_REST.REST_DIR_X + vH.Z * r2_1A.cII_REST.REST_DIR_Z) > 0.99)
                            r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                        else
                            r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                    }
                    else if (Math.Abs(r2_1A.cII_REST.REST_DIR_X * cII_EL_TBLTmp.EL_REF_VX + r2_1A.cII_REST.REST_DIR_Y * cII_EL_TBLTmp.EL_REF_VY + r2_1A.cII_REST.REST_DIR_Z * cII_EL_TBLTmp.EL_REF_VZ) > 0.99)
                    {
                        r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                    }
                    else    //参考方向与约束方向垂直时
                    {
                        // On a vertical element the reference says nothing about plan direction,
                        // so the X component of the node's COOR_VH decides instead.
                        if (Math.Abs(cII_EL_TBLTmp.EL_REF_VY) > 0.99)// 如果root处是vertical的，那么看node点的坐标
                        {
                            if(Math.Abs(r2_1A.COOR_VH.X) > 0.99)
                                r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                            else
                                r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                        }
                        else
                        {
                            // On a non-vertical element the restraint is LIM only when the
                            // reference runs along X; otherwise it is GUI.
                            if (Math.Abs(cII_EL_TBLTmp.EL_REF_VX) > 0.99)
                            {
                                r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                            }
                            else
                            {
                                r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                            }
                        }
                    }
                }
                else if (r2_1A.cII_REST.REST_TYPE_S == "+Z" || r2_1A.cII_REST.REST_TYPE_S == "Z" || r2_1A.cII_REST.REST_TYPE_S == "-Z" || r2_1A.cII_REST.REST_TYPE_S.InStr("ZROD") > 0 || r2_1A.cII_REST.REST_TYPE_S == "Z2")
                {
                    ////ZROD在水平方向
                    if ((Math.Abs(r2_1A.cII_REST.REST_DIR_X) > 0.01) && (Math.Abs(r2_1A.cII_REST.REST_DIR_Z) > 0.01))
                    {
                        Vector3D vH = new Vector3D(cII_EL_TBLTmp.EL_REF_VX, 0, cII_EL_TBLTmp.EL_REF_VZ);
                        if (vH.Length > 0)
                            vH.Normalize();
                        if (Math.Abs(vH.X * r2_1A.cII_REST.REST_DIR_X + vH.Z * r2_1A.cII_REST.REST_DIR_Z) > 0.99)
                            r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                        else
                            r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                    }
                    else if (Math.Abs(r2_1A.cII_REST.REST_DIR_X * cII_EL_TBLTmp.EL_REF_VX + r2_1A.cII_REST.REST_DIR_Y * cII_EL_TBLTmp.EL_REF_VY + r2_1A.cII_REST.REST_DIR_Z * cII_EL_TBLTmp.EL_REF_VZ) > 0.99)
                    {
                        r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                    }
                    else    //参考方向与约束方向垂直时
                    {
                        if (Math.Abs(cII_EL_TBLTmp.EL_REF_VY) > 0.99)// 如果root处是vertical的，那么看node点的坐标
                        {
                            if(Math.Abs(r2_1A.COOR_VH.Z) > 0.99)
                                r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                            else
                                r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                        }
                        else
                        {
                            if (Math.Abs(cII_EL_TBLTmp.EL_REF_VZ) > 0.99)
                            {
                                r2_1A.cII_REST.REST_TYPE_S2 = "LIM";
                            }
                            else
                            {
                                r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                            }
                        }
                    }
                }
                else if(r2_1A.cII_REST.REST_TYPE_S.InStr("SNB") > 1)
                {
                    r2_1A.cII_REST.REST_TYPE_S2 = r2_1A.cII_REST.REST_TYPE_S;
                }
                else
                {
                    // Any other type is copied as is. The exceptions are types with a nonzero
                    // InStr result for XROD or ZROD, which become GUI, and YROD, which becomes
                    // RES.
                    r2_1A.cII_REST.REST_TYPE_S2 = r2_1A.cII_REST.REST_TYPE_S;
                    string sType = r2_1A.cII_REST.REST_TYPE_S;
                    if ((sType.InStr("XROD") != 0) || (sType.InStr("ZROD") != 0))
                    {
                        r2_1A.cII_REST.REST_TYPE_S2 = "GUI";
                    }
                    else if (sType.InStr("YROD") != 0)
                    {
                        r2_1A.cII_REST.REST_TYPE_S2 = "RES";
                    }
                }

            }

            if (!isforSGen)
            {
                // The six-way join on node keeps only nodes that have rows of every type 2 through
                // 7. A node with several rows of one type appears more than once.
                var v = from lst1 in CII_REST_TBLs.Where(r => r.REST_TYPE == 2)
                        join lst2 in CII_REST_TBLs.Where(r => r.REST_TYPE == 3)
                        on lst1.REST_NODE equals lst2.REST_NODE
                        join lst3 in CII_REST_TBLs.Where(r => r.REST_TYPE == 4)
                        on lst1.REST_NODE equals lst3.REST_NODE
                        join lst4 in CII_REST_TBLs.Where(r => r.REST_TYPE == 5)
                        on lst1.REST_NODE equals lst4.REST_NODE
                        join lst5 in CII_REST_TBLs.Where(r => r.REST_TYPE == 6)
                        on lst1.REST_NODE equals lst5.REST_NODE
                        join lst6 in CII_REST_TBLs.Where(r => r.REST_TYPE == 7)
                        on lst1.REST_NODE equals lst6.REST_NODE
                        select lst1.REST_NODE;
                // ToList takes a full copy of the results first, because RemoveAll below changes
                // CII_REST_TBLs while the lazy join would still be reading it.
                foreach (int s in v.ToList())
                {
                    // For a node that appears twice, the second pass finds no type-2 row, because
                    // it was already turned into type 1, so the null check skips it.
                    CII_REST_TBL aNCTmp = CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == s && r.REST_TYPE == 2);
                    if (aNCTmp != null)
                    {
                        aNCTmp.REST_TYPE = 1;
                        aNCTmp.REST_TYPE_S2 = "ANC";
                        aNCTmp.REST_TYPE_S = "ANC";
                        // Only the converted anchor is kept. Every other non-type-1 row at the
                        // node is removed, including types above 7.
                        CII_REST_TBLs.RemoveAll(r => r.REST_NODE == s && r.REST_TYPE != 1);
                    }
                }
            }
        }
    }
}

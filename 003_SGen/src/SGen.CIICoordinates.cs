/*
 * Builds one coordinate record per piping node and gives each a position, a horizontal direction
 * vector and a nominal pipe size. Node numbers come from the element, bend and restraint tables.
 * Explicit coordinates are read from the COORDS source lines; if there are none, the lowest node
 * is seeded at the origin. A loop then spreads positions along element offsets and across bends
 * and restraint pairs until a full pass places nothing new. After that, an optional VERSION record
 * shifts the whole model, unset direction vectors are filled from attached elements, and pipe
 * sizes are copied from elements or from the element that owns a bend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;


namespace S_Gen
{
    public partial class SGen
    {
        #region TableFill_CII_COOR_FROM_CII
        /// <summary>
        /// Clears and rebuilds CII_COOR_TBLs in place, so the element, bend, restraint, source,
        /// version and units tables must already be loaded before this is called.
        /// </summary>
        public void TableFill_CII_COOR_FROM_CII(Double sOURCE_VER)
        {
            //Process Source
            string cATE = "#$ COORDS";
            int iMakeTemp = 0;
            CII_COOR_TBLs.Clear();

            #region Get Coordinates
            //Set Default UCF
            double uCF = 1.0;
            // The factor is 1000 only when COMP_LEN_CONVF is exactly 0.0254 and 12 only when it is
            // exactly 0.0833333; any other value keeps 1, and the factor applies only to
            // coordinates read from source lines.
            if (INPUT_UNITS_TBL.COMP_LEN_CONVF == 0.0254) { uCF = 1.0 * 1000; } //M
            else if (INPUT_UNITS_TBL.COMP_LEN_CONVF == 0.0833333) { uCF = 1.0 * 12; } //Inch
            else { } //MM
            // A node is collected if it is an element end, a nonzero bend node, or a nonzero
            // restraint connected node, because zero means no node is given.
            List<int> nODE_allLIST = CII_EL_TBLs.Select(r => r.EL_FROM).ToList();
            nODE_allLIST.AddRange(CII_EL_TBLs.Select(r => r.EL_TO).ToList());
            foreach (var item in CII_BEND_TBLs)
            {
                if (item.BEND_NODE1 != 0) { nODE_allLIST.Add(item.BEND_NODE1); }
                if (item.BEND_NODE2 != 0) { nODE_allLIST.Add(item.BEND_NODE2); }
                if (item.BEND_NODE3 != 0) { nODE_allLIST.Add(item.BEND_NODE3); }
            }
            nODE_allLIST.AddRange(CII_REST_TBLs.Where(r => r.REST_CNODE != 0).Select(r => r.REST_CNODE));
            // After duplicates are removed, records are added in ascending node order, so the
            // first record is the lowest node number.
            nODE_allLIST = nODE_allLIST.Distinct().ToList(); ;
            foreach (var item in nODE_allLIST.OrderBy(r => r))
            {
                iMakeTemp++;
                CII_COOR_TBLs.Add(new CII_COOR_TBL()
                {
                    COOR_NODE = item,
                });
            }

            // Takes the lines of the COORDS category in line order, leaving out the header line,
            // which itself contains the category text.
            var dTLs = SOURCE_TBLs.Where(r => r.SOUR_CATE == cATE && !r.SOUR_CONTENTS.Contains(cATE)).OrderBy(r => r.SOUR_LN); //동일한 형태로 진행되는 INPUT CAESAR Version Blank Error
            if (dTLs.Count() > 0)
            {
                foreach (var item in dTLs)
                {
                    var dtl = item.SOUR_CONTENTS;
                    // A line is used only if it splits into exactly four numeric tokens, read as
                    // node, X, Y and Z; for example, "10 0 0 500" with a factor of 1 puts node 10
                    // at (0, 0, 500).
                    String[] div_STR = dtl.Trim().Split2(" ");
                    if (div_STR.Count() == 4)
                    {
                        if (div_STR[0].IsNumeric() && div_STR[1].IsNumeric() && div_STR[2].IsNumeric() && div_STR[3].IsNumeric())
                        {
                            // Coordinates for a node that no element, bend or restraint refers to
                            // find no record and are dropped.
                            var CII_COOR_TBL = CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == div_STR[0].ToInt32());
                            if (CII_COOR_TBL != null)
                            {
                                CII_COOR_TBL.COOR_X = uCF * div_STR[1].ToDouble();
                                CII_COOR_TBL.COOR_Y = uCF * div_STR[2].ToDouble();
                                CII_COOR_TBL.COOR_Z = uCF * div_STR[3].ToDouble();
                                CII_COOR_TBL.COOR_REF_PRINT = 1;

                                // The loop below treats a node whose X, Y, Z length is zero as
                                // unplaced, so a node given at the exact origin gets a tiny X and
                                // still counts as placed.
                                if (CII_COOR_TBL.COOR_X == 0 && CII_COOR_TBL.COOR_Y == 0 && CII_COOR_TBL.COOR_Z == 0) CII_COOR_TBL.COOR_X = 0.0000000001;
                            }
                            else
                            { }//Load value are ignored automatically, due to there are inexistence node.
                        }
                    }
                }
            }
            else
            {
                // With no coordinate lines, the lowest node is marked placed at the origin, giving
                // the loop a start point; everything else is then relative to it.
                var firstCoor = CII_COOR_TBLs.FirstOrDefault();
                if (firstCoor != null)
                {
                    firstCoor.COOR_X = 0.0000000001;
                }
            }
            #region First 
            //FOR FIRST ADD
            bool bMK_true = false;
            // Holds the bend reference nodes still waiting to be processed; each is removed once
            // used, so every bend is applied at most once and the loop can end.
            List<int> bendNODES = CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();

            // Each pass fills only nodes that are still unplaced, apart from bends, which are
            // gated by bendNODES, so the loop stops once a pass changes nothing.
            do
            {
                bMK_true = false;

                //FOR FIRST COOR SET
                var tempcolX_N2 = CII_EL_TBLs.Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) > 0), r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) == 0), a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) => new { r1 = a.r1.EL_FROM, r2 = a.r1.EL_TO, a.r1.EL_DX, a.r1.EL_DY, a.r1.EL_DZ, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, r3.COOR_NODE });
                foreach (var item in tempcolX_N2.ToList())
                {
                    var pREdir = CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == item.r2);
                    if (pREdir != null)
                    {
                        if (bMK_true == false) bMK_true = true;
                        pREdir.COOR_X = item.COOR_X + item.EL_DX;
                        pREdir.COOR_Y = item.COOR_Y + item.EL_DY;
                        pREdir.COOR_Z = item.COOR_Z + item.EL_DZ;
                        if (pREdir.COOR_X == 0 && pREdir.COOR_Y == 0 && pREdir.COOR_Z == 0) pREdir.COOR_X = 0.0000000001;
                        // Only elements whose reference vector has |Y| below 0.99 supply a
                        // direction; the vector's Y is dropped and Normalize is called on the X, Z
                        // part.
                        if (item.EL_REF_VY.Abs() < 0.99)
                        {
                            pREdir.COOR_VH = new System.Windows.Media.Media3D.Vector3D(item.EL_REF_VX, 0, item.EL_REF_VZ);
                            pREdir.COOR_VH.Normalize();
                        }
                    }
                }

                // Backward pass for elements whose TO node is placed and FROM node is not: FROM =
                // TO − (DX, DY, DZ).
                var tempcolX_N1 = CII_EL_TBLs.Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) == 0), r1 => r1.EL_FROM, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) > 0), a => a.r1.EL_TO, r3 => r3.COOR_NODE, (a, r3) => new { r1 = a.r1.EL_FROM, r2 = a.r1.EL_TO, a.r1.EL_DX, a.r1.EL_DY, a.r1.EL_DZ, a.r1.EL_REF_VX, a.r1.EL_REF_VY, a.r1.EL_REF_VZ, r3.COOR_X, r3.COOR_Y, r3.COOR_Z, a.r2.COOR_NODE });
                foreach (var item in tempcolX_N1.ToList())
                {
                    var pREdir = CII_COOR_TBLs.FirstOrDefault(r => r.COOR_NODE == item.r1);
                    if (pREdir != null)
                    {
                        if (bMK_true == false) bMK_true = true;
                        pREdir.COOR_X = item.COOR_X - item.EL_DX;
                        pREdir.COOR_Y = item.COOR_Y - item.EL_DY;
                        pREdir.COOR_Z = item.COOR_Z - item.EL_DZ;
                        if (pREdir.COOR_X == 0 && pREdir.COOR_Y == 0 && pREdir.COOR_Z == 0) pREdir.COOR_X = 0.0000000001;
                        if (item.EL_REF_VY.Abs() < 0.99)
                        {
                            pREdir.COOR_VH = new System.Windows.Media.Media3D.Vector3D(item.EL_REF_VX, 0, item.EL_REF_VZ);
                            pREdir.COOR_VH.Normalize();
                        }
                    }
                }

                // Bends whose reference node is placed and which are still pending copy that
                // node's position onto their nonzero nodes 1 to 3, even if those nodes were
                // already placed.
                var tempcolbend = CII_BEND_TBLs.Where(r => bendNODES.Contains(r.BEND_REF_NODE)).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) > 0), r1 => r1.BEND_REF_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1.BEND_REF_NODE, r1.BEND_NODE1, r1.BEND_NODE2, r1.BEND_NODE3, r2.COOR_X, r2.COOR_Y, r2.COOR_Z });
                foreach (var item in tempcolbend)
                {
                    // Counting a processed bend as progress forces another pass, so elements
                    // starting at the bend nodes can then be reached.
                    if (bMK_true == false) bMK_true = true;
                    bendNODES.Remove(item.BEND_REF_NODE);

                    if (item.BEND_NODE1 != 0)
                    {
                        var pREb1dir = CII_COOR_TBLs.Where(r => r.COOR_NODE == item.BEND_NODE1).FirstOrDefault();
                        if (pREb1dir != null)
                        {
                            pREb1dir.COOR_X = item.COOR_X;
                            pREb1dir.COOR_Y = item.COOR_Y;
                            pREb1dir.COOR_Z = item.COOR_Z;
                        }
                    }
                    if (item.BEND_NODE2 != 0)
                    {
                        var pREb2dir = CII_COOR_TBLs.Where(r => r.COOR_NODE == item.BEND_NODE2).FirstOrDefault();
                        if (pREb2dir != null)
                        {
                            pREb2dir.COOR_X = item.COOR_X;
                            pREb2dir.COOR_Y = item.COOR_Y;
                            pREb2dir.COOR_Z = item.COOR_Z;
                        }
                    }
                    if (item.BEND_NODE3 != 0)
                    {
                        var pREb3dir = CII_COOR_TBLs.Where(r => r.COOR_NODE == item.BEND_NODE3).FirstOrDefault();
                        if (pREb3dir != null)
                        {
                            pREb3dir.COOR_X = item.COOR_X;
                            pREb3dir.COOR_Y = item.COOR_Y;
                            pREb3dir.COOR_Z = item.COOR_Z;
                        }
                    }
                }

                // For restraints with a connected node, a placed restraint node hands its position
                // and direction vector to an unplaced connected node.
                var tempcolrest = CII_REST_TBLs.Where(r => r.REST_CNODE != 0).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) > 0), r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) == 0), a => a.r1.REST_CNODE, r3 => r3.COOR_NODE, (a, r3) => new { a.r1.REST_NODE, a.r1.REST_CNODE, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, a.r2.COOR_VH });
                foreach (var item in tempcolrest)
                {
                    if (bMK_true == false) bMK_true = true;
                    var pREcdir = CII_COOR_TBLs.Where(r => r.COOR_NODE == item.REST_CNODE).FirstOrDefault();
                    if (pREcdir != null)
                    {
                        pREcdir.COOR_X = item.COOR_X;
                        pREcdir.COOR_Y = item.COOR_Y;
                        pREcdir.COOR_Z = item.COOR_Z;
                        pREcdir.COOR_VH = new System.Windows.Media.Media3D.Vector3D(item.COOR_VH.X, item.COOR_VH.Y, item.COOR_VH.Z);
                    }
                }

                //Hanger Length
                var tempcolhanger = CII_REST_TBLs.Where(r => r.REST_CNODE != 0).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) > 0), r1 => r1.REST_CNODE, r2 => r2.COOR_NODE, (r1, r2) => new { r1, r2 }).Join(CII_COOR_TBLs.Where(r => MyFunctions.Len(r.COOR_X, r.COOR_Y, r.COOR_Z) == 0), a => a.r1.REST_NODE, r3 => r3.COOR_NODE, (a, r3) => new { a.r1.REST_NODE, a.r1.REST_CNODE, a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z, a.r2.COOR_VH });
                foreach (var item in tempcolhanger)
                {
                    if (bMK_true == false) bMK_true = true;
                    var pREcdir = CII_COOR_TBLs.Where(r => r.COOR_NODE == item.REST_NODE).FirstOrDefault();
                    if (pREcdir != null)
                    {
                        pREcdir.COOR_X = item.COOR_X;
                        pREcdir.COOR_Y = item.COOR_Y;
                        pREcdir.COOR_Z = item.COOR_Z;
                        pREcdir.COOR_VH = new System.Windows.Media.Media3D.Vector3D(item.COOR_VH.X, item.COOR_VH.Y, item.COOR_VH.Z);
                    }
                }
            } while (bMK_true == true);

            //Rotation ##{VERSION NORTH="+Y" E=0MM N=253MM EL=750MM;NODE=28#}
            var northRecord = CII_VERS_TBLs.Where(r => r.VERS_CONTENTS.Contains("NORTH=") && r.VERS_CONTENTS.Contains("NODE=") && r.VERS_CONTENTS.Contains("E=") && r.VERS_CONTENTS.Contains("N=") && r.VERS_CONTENTS.Contains("EL=")).FirstOrDefault();
            if (northRecord != null)
            {
                var qq = northRecord.VERS_CONTENTS.ToUpper();

                string direction = qq.EXTBETWEEN("NORTH=", ";");
                int centerNode = qq.EXTBETWEEN("NODE=", ";").ToInt32();

                // E, N and EL have MM or INCH removed and are parsed as plain numbers, with no
                // unit factor applied.
                double cdX = qq.EXTBETWEEN(";E=", ";").Replace("MM", "").Replace("INCH", "").ToDouble();
                double cdY = qq.EXTBETWEEN(";N=", ";").Replace("MM", "").Replace("INCH", "").ToDouble();
                double cdZ = qq.EXTBETWEEN(";EL=", ";").Replace("MM", "").Replace("INCH", "").ToDouble();
                var cooTBL = CII_COOR_TBLs.Where(r => r.COOR_NODE == centerNode).FirstOrDefault();
                if (cooTBL != null)
                {
                    double mX, mY, mZ;
                    // Every node is shifted by the same amount, with no rotation. Unless the
                    // direction is "-X", the centre node moves to (E, EL, −N); for example, node
                    // 28 at (100, 0, 200) with E 0, N 253 and EL 750 gives shifts (−100, 750,
                    // −453) and ends at (0, 750, −253).
                    if (direction == "-X")
                    {
                        // With "-X", X comes from −N and Z from −E, so the centre node ends at
                        // (−N, EL, −E).
                        mX = -cdY - cooTBL.COOR_X;
                        mZ = -cdX - cooTBL.COOR_Z;
                    }
                    else
                    {
                        mX = cdX - cooTBL.COOR_X;
                        mZ = -cdY - cooTBL.COOR_Z;
                    }
                    mY = cdZ - cooTBL.COOR_Y;

                    foreach (var item in CII_COOR_TBLs)
                    {
                        item.COOR_X = item.COOR_X + mX;
                        item.COOR_Y = item.COOR_Y + mY;
                        item.COOR_Z = item.COOR_Z + mZ;
                    }
                }
            }

            //Set default REF_VH
            foreach (var r7 in CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0))
            {
                // Nodes still without a direction take one from an attached element whose
                // reference vector has |Y| below 0.99, choosing the smallest |Y|, the most
                // horizontal one.
                var tempele = CII_EL_TBLs.Where(r => (r.EL_FROM == r7.COOR_NODE || r.EL_TO == r7.COOR_NODE) && r.EL_REF_VY.Abs() < 0.99).OrderBy(r => r.EL_REF_VY.Abs()).FirstOrDefault();
                if (tempele != null)
                {
                    r7.COOR_VH = new System.Windows.Media.Media3D.Vector3D(tempele.EL_REF_VX, 0, tempele.EL_REF_VZ);
                    r7.COOR_VH.Normalize();
                }
            }
            #endregion

            //REF PSIZE SET
            var q = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1").Select(r => new { iPSIZE = r.EL_FROM, isPSIZE = r.EL_REF_PSIZE.ToInt32(), r.EL_REF_PSIZE }).Union(CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1").Select(r => new { iPSIZE = r.EL_TO, isPSIZE = r.EL_REF_PSIZE.ToInt32(), r.EL_REF_PSIZE })).Distinct().OrderByDescending(r => r.iPSIZE);
            foreach (var r8 in q)
            {
                var rr8 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r8.iPSIZE).FirstOrDefault();
                if (rr8 != null)
                {
                    rr8.COOR_REF_PSIZEN = r8.EL_REF_PSIZE.PSize_NPS_INCH();
                }
            }
            // Nodes that still have size 0, such as bend nodes that are not element ends, take the
            // size of the element whose EL_BENDAUX equals the bend's BEND_ID.
            foreach (var r8 in CII_COOR_TBLs.Where(r => r.COOR_REF_PSIZEN == 0).ToList())
            {
                var r99 = CII_BEND_TBLs.Where(r => r.BEND_NODE1 == r8.COOR_NODE || r.BEND_NODE2 == r8.COOR_NODE || r.BEND_NODE3 == r8.COOR_NODE).Join(CII_EL_TBLs, r1 => r1.BEND_ID, r2 => r2.EL_BENDAUX, (r1, r2) => r2.EL_REF_PSIZE).FirstOrDefault();
                if (r99 != null)
                {
                    r8.COOR_REF_PSIZEN = r99.PSize_NPS_INCH();
                }
            }
            #endregion
        }
        #endregion //TableFill_CII_COOR_FROM_CII END

    }
}

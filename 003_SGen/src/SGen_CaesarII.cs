using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;

namespace S_Gen;
public partial class SGen
{
    private void Write_RESTRANT(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
    {
        // Fix support directions
        if (!config_SGen.CHKLIMGUIPREFERRED.ToBool())
        {
            // Pairs a type 8 and a type 10 support that share a node and GUID, where that node
            // starts a type 1 element, so that both can be rewritten together.
            var tmpRestList = (from a in CII_REST_TBLs.Where(x => x.REST_TYPE == 8)
                               join b in CII_EL_TBLs.Where(x => x.EL_TYPE == 1) on a.REST_NODE equals b.EL_FROMNODE
                               join c in CII_REST_TBLs.Where(x => x.REST_TYPE == 10) on new { a.REST_NODE, a.GUID } equals new { c.REST_NODE, c.REST_GUID }
                               select new { a.REST_NODE, b.EL_FROMNODE, b.EL_TONODE, a.GUID, c.LINE_NUM }).ToList();

            foreach (var x in tmpRestList)
            {
                var w = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 8 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                var rw = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 10 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                if (w != null && rw != null)
                {
                    // The type 8 support becomes type 2 along X, and its type 10 partner becomes
                    // type 4 along Z. The else branch below swaps which source type takes each
                    // role.
                    w.REST_TYPE = 2;
                    w.REST_DIR_X = 1.0;
                    w.REST_DIR_Y = 0.0;
                    w.REST_DIR_Z = 0.0;

                    rw.REST_TYPE = 4;
                    rw.REST_DIR_X = 0.0;
                    rw.REST_DIR_Y = 0.0;
                    rw.REST_DIR_Z = 1.0;

                    // Copying node, connecting node, stiffness, gap and friction from the first
                    // support keeps both supports of the pair on identical settings.
                    rw.REST_NODE = w.REST_NODE;
                    rw.REST_CNODE = w.REST_CNODE;
                    rw.REST_STIFF = w.REST_STIFF;
                    rw.REST_GAP = w.REST_GAP;
                    rw.REST_MU = w.REST_MU;
                }
            }
        }
        else
        {
            var tmpRestList = (from a in CII_REST_TBLs.Where(x => x.REST_TYPE == 10)
                               join b in CII_EL_TBLs.Where(x => x.EL_TYPE == 1) on a.REST_NODE equals b.EL_FROMNODE
                               join c in CII_REST_TBLs.Where(x => x.REST_TYPE == 8) on new { a.REST_NODE, a.GUID } equals new { c.REST_NODE, c.REST_GUID }
                               select new { a.REST_NODE, b.EL_FROMNODE, b.EL_TONODE, a.GUID, c.LINE_NUM }).ToList();

            foreach (var x in tmpRestList)
            {
                var w = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 10 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                var rw = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 8 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                if (w != null && rw != null)
                {
                    w.REST_TYPE = 2;
                    w.REST_DIR_X = 1.0;
                    w.REST_DIR_Y = 0.0;
                    w.REST_DIR_Z = 0.0;

                    rw.REST_TYPE = 4;
                    rw.REST_DIR_X = 0.0;
                    rw.REST_DIR_Y = 0.0;
                    rw.REST_DIR_Z = 1.0;

                    rw.REST_NODE = w.REST_NODE;
                    rw.REST_CNODE = w.REST_CNODE;
                    rw.REST_STIFF = w.REST_STIFF;
                    rw.REST_GAP = w.REST_GAP;
                    rw.REST_MU = w.REST_MU;
                }
            }

        }

        // Only slots 1 to 9 are set, and every row overwrites all of them, so no values leak from
        // one row into the next. Slot 0 stays 0.
        double[] r = new double[10];

        // The label is exactly 11 characters, so this padding is empty.
        string strSPACE = new string(' ', 11 - "#$ RESTRANT".Length);
        outFile.WriteLine("#$ RESTRANT" + strSPACE);

        // These are left joins throughout. A missing or zero node map keeps the original node, a
        // missing reference support gives connecting node 0, and a missing map entry gives VH
        // (0,0,0).
        var results = from a in CII_REST_TBLs
                      join m in REF_NODEMAPP_TBLs on a.REST_NODE equals m.NODE_OLD into ms
                      from z in ms.DefaultIfEmpty()
                      join rr in REF_REST_TBLs.Where(l => l.CNODE > 0).Select(l => new { l.REST_NODE, l.CNODE }).Distinct() on a.REST_NODE equals rr.REST_NODE into bs
                      from b in bs.DefaultIfEmpty()
                      join n in REF_NODEMAPP_TBLs on (b == null ? 0 : b.CNODE) equals n.NODE_OLD into ns
                      from zc in ns.DefaultIfEmpty()
                      join cc in CII_COOR_TBLs on (z == null || IsZero(z) ? a.REST_NODE : z.NEW_NODE).ToInt() equals cc.COOR_NODE into cs
                      from c in cs.DefaultIfEmpty()
                      orderby a.LINE_NUM, a.REST_NODE
                      select new
                      {
                          REST_NODE2 = config_SGen.CHKRESTNODEMAP.ToBool() ? NodeMap(a.REST_NODE) : Rep((z == null || IsZero(z) ? a.REST_NODE : z.NEW_NODE).ToInt()),//i2
                          a.REST_MCOMP_TYPE,//i3
                          REST_TYPE = Rest2ExtractedRest_Type(a),//d4
                          a.REST_DIR_X,//d5
                          a.REST_DIR_Y,//d6
                          a.REST_DIR_Z,//d7
                          a.REST_STIFF,//d8
                          a.REST_GAP,//d9
                          a.REST_MU,//d10
                          a.REST_TAG,//c1
                          a.REST_GUID,
                          CNODE = (b == null ? 0 : b.CNODE),
                          REF_CNODE = (zc == null || IsZero(zc) ? 0 : zc.NEW_NODE),
                          VH = (!IsZero(z) && z.VH_X != null && z.VH_Y != null && z.VH_Z != null) ? new Vector3D(z.VH_X.ToDbl(), z.VH_Y.ToDbl(), z.VH_Z.ToDbl()) : new Vector3D(0, 0, 0)
                      };

        foreach (var o in results)
        {
            // Negative component types write the node unchanged. Otherwise a positive node is
            // written one lower, so node 11 becomes 10, while 0 or negative values pass through
            // unchanged.
            if (o.REST_MCOMP_TYPE < 0)
            {
                r[1] = o.REST_NODE2;
            }
            else
            {
                if (o.REST_NODE2 > 0)
                {
                    r[1] = o.REST_NODE2 - 1;
                }
                else
                {
                    r[1] = o.REST_NODE2;
                }
            }

            // VH-based direction fixing applies only to types 8 and 9, and only when the
            // preferred-guide option is off.
            if (!config_SGen.CHKLIMGUIPREFERRED.ToBool() && (o.REST_TYPE == 8 || o.REST_TYPE == 9))
            {
                if (o.REST_TYPE == 8)
                {
                    // For type 8, a run almost along X (above 0.999) gives type 4 along Z, and a
                    // run almost along Z gives type 2 along X.
                    if (o.VH.X.Abs() > 0.999)
                    {
                        r[2] = 4;
                        r[7] = 0.0;
                        r[8] = 0.0;
                        r[9] = 1.0;
                    }
                    else if (o.VH.Z.Abs() > 0.999)
                    {
                        r[2] = 2;
                        r[7] = 1.0;
                        r[8] = 0.0;
                        r[9] = 0.0;
                    }
                    else if (o.VH.X.Abs() > 0.001 && o.VH.Z.Abs() > 0.001)
                    {
                        // This direction is perpendicular to VH in the horizontal plane. For
                        // example, VH (0.6, 0, 0.8) gives v (0.8, 0, -0.6). Since 0.8 minus 0.6 is
                        // 0.2, which is not below 0.05, and Z dominates, the result is type 2 with
                        // v.X already positive.
                        Vector3D v = new Vector3D(Math.Round(o.VH.Z, 3), 0.0, Math.Round(-o.VH.X, 3));
                        v.Normalize();
                        // Components within 0.05 of each other are handled the same way as the
                        // X-dominant case, so near-45-degree runs become type 4.
                        if ((o.VH.X.Abs() - o.VH.Z.Abs()).Abs() < 0.05)
                        {
                            r[2] = 4;
                            // The sign is flipped so the dominant component is positive, which
                            // makes the output independent of the run's travel direction.
                            if (v.Z < 0) v.Negate();
                        }
                        else if (o.VH.X.Abs() > o.VH.Z.Abs())
                        {
                            r[2] = 4;
                            if (v.Z < 0) v.Negate();
                        }
                        else
                        {
                            r[2] = 2;
                            if (v.X < 0) v.Negate();
                        }
                        r[7] = v.X;
                        r[8] = 0.0;
                        r[9] = v.Z;
                    }
                    else
                    {
                        // A VH that is zero or lies along Y falls back to the stored type and
                        // direction.
                        r[2] = o.REST_TYPE;
                        r[7] = o.REST_DIR_X;
                        r[8] = o.REST_DIR_Y;
                        r[9] = o.REST_DIR_Z;
                    }
                }
                else
                {
                    if (o.VH.X.Abs() > 0.999)
                    {
                        r[2] = 2;
                        r[7] = 1.0;
                        r[8] = 0.0;
                        r[9] = 0.0;
                    }
                    else if (o.VH.Z.Abs() > 0.999)
                    {
                        r[2] = 4;
                        r[7] = 0.0;
                        r[8] = 0.0;
                        r[9] = 1.0;
                    }
                    else if (o.VH.X.Abs() > 0.001 && o.VH.Z.Abs() > 0.001)
                    {
                        // Type 9 uses the VH direction itself rather than a perpendicular one.
                        // Near-equal components go to type 2.
                        Vector3D v = new Vector3D(Math.Round(o.VH.X, 3), 0.0, Math.Round(o.VH.Z, 3));
                        v.Normalize();
                        if ((o.VH.X.Abs() - o.VH.Z.Abs()).Abs() < 0.05)
                        {
                            r[2] = 2;
                            if (v.X < 0) v.Negate();
                        }
                        else if (o.VH.X.Abs() > o.VH.Z.Abs())
                        {
                            r[2] = 2;
                            if (v.X < 0) v.Negate();
                        }
                        else
                        {
                            r[2] = 4;
                            if (v.Z < 0) v.Negate();
                        }
                        r[7] = v.X;
                        r[8] = 0.0;
                        r[9] = v.Z;
                    }
                    else
                    {
                        r[2] = o.REST_TYPE;
                        r[7] = o.REST_DIR_X;
                        r[8] = o.REST_DIR_Y;
                        r[9] = o.REST_DIR_Z;
                    }
                }
            }
            else
            {
                r[2] = o.REST_TYPE;
                r[7] = o.REST_DIR_X;
                r[8] = o.REST_DIR_Y;
                r[9] = o.REST_DIR_Z;
            }

            // Stiffness, gap, friction and connecting node are written as-is, whatever branch set
            // the type and direction.
            r[3] = o.REST_STIFF;
            r[4] = o.REST_GAP;
            r[5] = o.REST_MU;
            r[6] = o.CNODE;

            PrintArray6(outFile, 9, r, 2);

            // Only target versions 12 and above get the tag and GUID lines. Each line is 7 spaces,
            // then the length in a 10-wide field, a space and the text.
            if (c2_TARGET_VER >= 12)
            {
                string tag = o.REST_TAG;
                // The tag is cut to 100 characters so that the written length never exceeds 100.
                if (tag.Length > 100)
                {
                    tag = tag.Left(100);
                }

                outFile.WriteLine(new string(' ', 7) + CFormat(10, tag.Length) + new string(' ', 1) + (tag));
                outFile.WriteLine(new string(' ', 7) + CFormat(10, o.REST_GUID.Length) + new string(' ', 1) + (o.REST_GUID));
            }
        }
    }
}

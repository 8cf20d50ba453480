/*
 * Writes the restraint section of the output from the shared CII_REST_TBLs list. Before writing,
 * it rewrites paired type 8 and type 10 supports at element start nodes in place, so any later
 * reader of CII_REST_TBLs sees the changed types and properties. Each restraint then becomes one
 * record built in the array r: node numbers are remapped through the node map tables, and for
 * types 8 and 9 the direction can be recomputed from the reference support's run direction VH.
 * CHKLIMGUIPREFERRED picks which row of a pair becomes type 2 and whether that recomputation runs.
 * Target version 12 and above adds tag and GUID lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen;
public partial class SGen
{
    private void Write_RESTRANT(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
    {
        // Fix support directions
        if (!config_SGen.CHKLIMGUIPREFERRED.ToBool())
        {
            // Pairs a type 8 and a type 10 support that share a node and GUID, where that node
            // starts an element, so that both can be rewritten together.
            var tmpRestList = (from a in CII_REST_TBLs.Where(x => x.REST_TYPE == 8 && CII_EL_TBLs.Any(e => e.EL_FROM == x.REST_NODE))
                               join c in CII_REST_TBLs.Where(x => x.REST_TYPE == 10) on new { a.REST_NODE, a.REST_GUID } equals new { c.REST_NODE, c.REST_GUID }
                               select new { a.REST_NODE, GUID = a.REST_GUID }).Distinct().ToList();

            // Each pair is looked up again by node and GUID, so when several type 8 or type 10
            // rows share both values, only the first of each is rewritten.
            foreach (var x in tmpRestList)
            {
                var w = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 8 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                var rw = CII_REST_TBLs.FirstOrDefault(l => l.REST_TYPE == 10 && l.REST_NODE == x.REST_NODE && l.REST_GUID == x.GUID);
                if (w != null && rw != null)
                {
                    // The type 8 row becomes type 2 along X and its partner becomes type 4 along
                    // Z, so one record per horizontal axis replaces the pair.
                    w.REST_TYPE = 2;
                    w.REST_DIR_X = 1.0;
                    w.REST_DIR_Y = 0.0;
                    w.REST_DIR_Z = 0.0;

                    rw.REST_TYPE = 4;
                    rw.REST_DIR_X = 0.0;
                    rw.REST_DIR_Y = 0.0;
                    rw.REST_DIR_Z = 1.0;

                    // The partner takes the first row's node, connecting node, stiffness, gap and
                    // REST_MU; the node copy changes nothing, since both rows were matched on the
                    // same node.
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
            // This is the same pairing with the roles swapped: the type 10 row must start an
            // element and becomes type 2, and the type 8 row becomes type 4.
            var tmpRestList = (from a in CII_REST_TBLs.Where(x => x.REST_TYPE == 10 && CII_EL_TBLs.Any(e => e.EL_FROM == x.REST_NODE))
                               join c in CII_REST_TBLs.Where(x => x.REST_TYPE == 8) on new { a.REST_NODE, a.REST_GUID } equals new { c.REST_NODE, c.REST_GUID }
                               select new { a.REST_NODE, GUID = a.REST_GUID }).Distinct().ToList();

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

        // Slots 1 to 9 hold the nine record values. Each is reassigned for every restraint below,
        // so nothing carries over between records, and slot 0 is never set.
        double[] r = new double[10];

        // The pad width is 11 minus the keyword's 11 characters, which is 0, so the header line is
        // the bare keyword.
        string strSPACE = new string(' ', 11 - "#$ RESTRANT".Length);
        outFile.WriteLine("#$ RESTRANT" + strSPACE);

        // One record per restraint, in the order they were read (REST_ID, REST_ID_SUB), then by
        // node. The node is written under its new number (the node map's NODE_NEW for its
        // NODE_OLD, or the node map option's NodeMap), a node the map lacks keeps its number; the
        // connecting node likewise. The reference support at the node (REF_REST_TBLs) gives the
        // component type (0 with none) and the run direction VH ((0,0,0) with none).
        var refRests = REF_REST_TBLs.Where(l => l.REST_NODE > 0).GroupBy(l => l.REST_NODE).ToDictionary(g => g.Key, g => g.First());
        // Duplicate NODE_OLD entries collapse to the first one, so ToDictionary does not throw on
        // repeats.
        var newNumbers = REF_NODEMAPP_TBLs.GroupBy(m => m.NODE_OLD).ToDictionary(g => g.Key, g => g.First());
        // Both lookups return null for an unknown node instead of throwing; a connecting node of 0
        // or less skips the map and is written unchanged.
        Func<int, REF_NODEMAPP_TBL> mapOf = n => newNumbers.TryGetValue(n, out REF_NODEMAPP_TBL m) ? m : null;
        Func<int, REF_REST_TBL> refOf = n => refRests.TryGetValue(n, out REF_REST_TBL rr) ? rr : null;
        var results = (from a in CII_REST_TBLs
                      let z = mapOf(a.REST_NODE)
                      let zc = a.REST_CNODE > 0 ? mapOf(a.REST_CNODE) : null
                      let b = refOf(a.REST_NODE)
                      orderby a.REST_ID, a.REST_ID_SUB, a.REST_NODE
                      select new
                      {
                          REST_NODE2 = config_SGen.CHKRESTNODEMAP.ToBool() ? NodeMap(a.REST_NODE) : Rep(IsZero(z) ? a.REST_NODE : z.NODE_NEW),//i2
                          REST_MCOMP_TYPE = b == null ? 0 : b.REST_MCOMP_TYPE,//i3
                          REST_TYPE = Rest2ExtractedRest_Type(a),//d4
                          a.REST_DIR_X,//d5
                          a.REST_DIR_Y,//d6
                          a.REST_DIR_Z,//d7
                          a.REST_STIFF,//d8
                          a.REST_GAP,//d9
                          a.REST_MU,//d10
                          REST_TAG = a.REST_TAG ?? "",//c1
                          REST_GUID = a.REST_GUID ?? "",
                          CNODE = a.REST_CNODE > 0 ? (IsZero(zc) ? a.REST_CNODE : zc.NODE_NEW) : a.REST_CNODE,
                          VH = b == null ? new Vector3D(0, 0, 0) : b.REST_VHH
                      }).ToList();

        foreach (var o in results)
        {
            // A negative component type writes the node as it is. Otherwise a positive node is
            // lowered by one, so node 20 is written as 19, while 0 or a negative node stays.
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

            // The recomputation runs only when CHKLIMGUIPREFERRED is off. The Y part of VH is
            // ignored, so the resulting direction always lies in the horizontal plane.
            if (!config_SGen.CHKLIMGUIPREFERRED.ToBool() && (o.REST_TYPE == 8 || o.REST_TYPE == 9))
            {
                if (o.REST_TYPE == 8)
                {
                    // For type 8 the support is set across the run: a run along X gives type 4 on
                    // Z, and a run along Z gives type 2 on X.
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
                        // A quarter turn of (X, Z) gives the horizontal perpendicular (Z, -X). For
                        // example, VH (0.6, 0, 0.8) gives v (0.8, 0, -0.6); the parts differ by
                        // 0.2 and Z dominates, so the result is type 2 with v.X already positive,
                        // written as 0.8, 0, -0.6.
                        Vector3D v = new Vector3D(Math.Round(o.VH.Z, 3), 0.0, Math.Round(-o.VH.X, 3));
                        v.Normalize();
                        // A near-45-degree run, with parts within 0.05, gets the same choice as an
                        // X-dominant run. The negation keeps the chosen axis component
                        // non-negative.
                        if ((o.VH.X.Abs() - o.VH.Z.Abs()).Abs() < 0.05)
                        {
                            r[2] = 4;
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
                        // Some runs keep the extracted type and stored direction: vertical runs,
                        // VH (0,0,0) from a missing reference, and runs with one part at most
                        // 0.001 and the other not above 0.999.
                        r[2] = o.REST_TYPE;
                        r[7] = o.REST_DIR_X;
                        r[8] = o.REST_DIR_Y;
                        r[9] = o.REST_DIR_Z;
                    }
                }
                else
                {
                    // Type 9 follows the pipe instead: a run along X gives type 2 on X, and a run
                    // along Z gives type 4 on Z.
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
                        // Here v is the run itself. VH (0.6, 0, 0.8) gives type 4 with v (0.6, 0,
                        // 0.8), since Z dominates and v.Z is already positive.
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

            // These four slots are filled for every record, whichever branch set the type and
            // direction; the connecting node has already been remapped.
            r[3] = o.REST_STIFF;
            r[4] = o.REST_GAP;
            r[5] = o.REST_MU;
            r[6] = o.CNODE;

            PrintArray6(outFile, 9, r, 2);

            // Targets 12 and above get two extra lines per record, the tag and then the GUID. Each
            // line is seven spaces, the length passed through CFormat with 10, one space, then the
            // text. The tag is first cut to 100 characters; the GUID is not.
            if (c2_TARGET_VER >= 12)
            {
                string tag = o.REST_TAG;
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

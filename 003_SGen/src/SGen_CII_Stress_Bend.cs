/*
 * Reads CAESAR II bend records from the parsed source table into CII_BEND_TBLs, or, in its second
 * mode, cleans and renumbers those bends against the element, coordinate, segment and
 * reference-file tables. The first mode must run before the second, because the second works only
 * on rows the first has filled. In the second mode, zero-radius bends are reported and removed,
 * short bends are dropped, and the welded bends that remain are numbered in element sort order.
 * Their radii are rounded, and BEND_TYPE is reset from how many nearby nodes with EL_RBAUX set lie
 * in line with the legs entering and leaving each bend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Tools;
using RalleTro.Extensions;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// The mode is chosen by the first three characters of sOURCE_VER: "CII" parses, and any
        /// other prefix takes the post-processing path.
        /// </summary>
        public void TableFill_CII_BEND(string sOURCE_VER)
        {
            var unit = "";
            var cATE = "";
            var nr = 0;
            var dataValue = "";
            var dataType = "";
            var dataAngle1 = "";
            var dataNode1 = "";
            var dataAngle2 = "";
            var dataNode2 = "";
            var num = 0.0;
            switch (sOURCE_VER.Left(3))
            {
                case "CII":
                    // The table is emptied first, so parsing again replaces the bends instead of
                    // adding to them.
                    CII_BEND_TBLs.Clear();
                    nr = 0;
                    cATE = "#$ BEND";

                    // Skips the category header row itself and keeps source line order, so BEND_ID
                    // runs 1..n in file order.
                    // Each bend spans 3 source lines, or 2 for version 5.2 and earlier.
                    var bendRows = SOURCE_TBLs.Where(r => r.SOUR_CATE == cATE && !r.SOUR_CONTENTS.EndsWith(cATE)).OrderBy(r => r.SOUR_LN).ToList();
                    for (int k = 0; k < bendRows.Count; k += CII_SOURCE_VER <= 5.2 ? 2 : 3)
                    {
                        nr++;
                        CII_BEND_TBLs.Add(new CII_BEND_TBL());
                        var rowB = CII_BEND_TBLs[CII_BEND_TBLs.Count - 1];
                        // Only the first two rows of each group are parsed, so for three-row
                        // groups the third row is stepped over by k and never read.
                        for (var i = 1; i <= 2; i++)
                        {
                            unit = bendRows[k + i - 1].SOUR_CONTENTS;
                            rowB.BEND_ID = nr;
                            // Get6Val returns six string fields from one row through the shared
                            // ref variables, so each pass overwrites the values from the previous
                            // row.
                            SGen_Functions.Get6Val(unit, ref dataValue, ref dataType, ref dataAngle1, ref dataNode1, ref dataAngle2, ref dataNode2);
                            switch (i)
                            {
                                case 1:
                                    rowB.BEND_R = dataValue.ToDouble();
                                    rowB.BEND_TYPE = dataType.ToInt32();
                                    rowB.BEND_ANG1 = dataAngle1.ToDouble();
                                    rowB.BEND_NODE1 = dataNode1.ToInt32();
                                    rowB.BEND_ANG2 = dataAngle2.ToDouble();
                                    rowB.BEND_NODE2 = dataNode2.ToInt32();
                                    // The reference node is the first node plus one, e.g. node
                                    // 1010 gives 1011; later steps join on it to find the element
                                    // whose EL_TO ends at the bend.
                                    rowB.BEND_REF_NODE = dataNode1.ToInt32() + 1;
                                    break;
                                case 2:
                                    rowB.BEND_ANG3 = dataValue.ToDouble();
                                    rowB.BEND_NODE3 = dataType.ToInt32();
                                    rowB.BEND_MITER = dataAngle1.ToDouble();
                                    rowB.BEND_THK = dataNode1.ToDouble();
                                    rowB.BEND_SEAM = dataAngle2.ToDouble();
                                    rowB.BEND_FLEX = dataNode2.ToDouble();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                default:
                    // Any bend numbering left on elements from an earlier run is cleared before
                    // the bends are filtered.
                    foreach (var rowlL in CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0))
                    {
                        rowlL.EL_BENDAUX = 0;
                    }
                    // A bend with zero radius is treated as a miter or lined elbow spool, per the
                    // inline note.
                    var fu = CII_BEND_TBLs.Where(r => r.BEND_R == 0).FirstOrDefault();
                    if (fu is not null) // miters or lined elbow spools
                    {
                        // Zero-radius bends are matched to the element ending at their reference
                        // node, then to that element's reference file, which yields the source
                        // file names sorted alphabetically.
                        var miter = CII_BEND_TBLs.Where(r => r.BEND_R == 0).Join(CII_EL_TBLs, r1 => r1.BEND_REF_NODE, r2 => r2.EL_TO, (r1, r2) => new { r1, r2 }).Join(REF_FILES_TBLs, a => a.r2.EL_REF_FID, r3 => r3.FILE_ID, (a, r3) => new { a, r3 }).OrderBy(a => a.r3.FILE_NAME).Select(a => a.r3.FILE_NAME);

                        var msg = "There seems to be Miter(s) or lined elbow spool(s).\r" +
                                  "Please check stress model carefully.\r" +
                                  "Model elbow as required.";
                        // Each file is listed once even when it holds several such bends.
                        msg += "\n\r" + string.Join("\r\n", miter.Distinct());

                        System.Windows.Forms.MessageBox.Show(msg, "Warning",
                                                             System.Windows.Forms.MessageBoxButtons.OK,
                                                             System.Windows.Forms.MessageBoxIcon.Warning);
                        // These bends are removed only after the warning, so they take no part in
                        // the numbering below.
                        CII_BEND_TBLs.RemoveAll(r => r.BEND_R == 0);
                    }

                    // Bends of 6 degrees or less are discarded before numbering.
                    CII_BEND_TBLs.RemoveAll(r => r.BEND_DEG <= 6);

                    var els = from r in CII_EL_TBLs select r;
                    foreach (var el in els)
                    {
                        el.EL_BENDAUX = 0;
                    }

                    // Every BEND_ID is cleared, so a bend the numbering below does not reach keeps
                    // 0.
                    var bends = from r in CII_BEND_TBLs select r;
                    foreach (var bend in bends)
                    {
                        bend.BEND_ID = 0;
                    }

                    var bends1 = (from r in CII_BEND_TBLs select r);
                    foreach (var bend in bends1)
                    {
                        // Welded bends (BEND_CONN "W") are paired with available elements whose
                        // EL_TO equals the bend's reference node, ordered by EL_REF_SORT; that
                        // order fixes the bend numbers 1..n.
                        var data = CII_EL_TBLs.Where(r => r.EL_REF_AVAIL).Join(CII_BEND_TBLs.Where(r => r.BEND_CONN == "W"),
                                                        r1 => r1.EL_TO, r2 => r2.BEND_REF_NODE, (r1, r2) => new { r1, r2 })
                                         .OrderBy(a => a.r1.EL_REF_SORT)
                                         .Select(a => new { a.r1.EL_ID, a.r1.EL_TO, a.r1.EL_OD, a.r2.BEND_ID, a.r2.BEND_R, a.r2.BEND_UNIT_L });
                        var num1 = 0;
                        foreach (var row in data)
                        {
                            num1++;
                            // First throws if no element has EL_TO equal to this row's EL_ID; the
                            // element it finds is the one tagged with the bend number.
                            var elsMatch = CII_EL_TBLs.Where(r => r.EL_TO == row.EL_ID).First();
                            elsMatch.EL_BENDAUX = num1;
                            num = row.BEND_R;
                            // Only bends with radius above 5×OD are rounded. Inch radii over 30
                            // are truncated to whole inches, e.g. 48.7 → 48. Otherwise a radius
                            // over 762 is cut to a whole multiple of 25.4, e.g. 1000 → 39×25.4 =
                            // 990.6.
                            if (num / row.EL_OD > 5)
                            {
                                if (row.BEND_UNIT_L.ToUpper() == "INCH" && num > 30)
                                {
                                    num = (int)num;
                                }
                                else
                                {
                                    if (num > 762)
                                    {
                                        num = (int)(num / 25.4) * 25.4;
                                    }
                                }
                            }

                            // Every welded bend on this reference node receives the new number and
                            // the rounded radius, so duplicate bend rows stay consistent.
                            var bendsMatch = CII_BEND_TBLs.Where(r => r.BEND_CONN == "W" && r.BEND_REF_NODE == row.EL_TO);
                            foreach (var bendFil in bendsMatch)
                            {
                                bendFil.BEND_ID = num1;
                                bendFil.BEND_R = num;
                            }
                        }
                    }

                    // These are the FROM and TO nodes of elements with EL_RBAUX above zero, each
                    // listed once; they are the candidates checked beside each bend.
                    var rBNodes = CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Select(r => r.EL_FROM).ToList();
                    rBNodes.AddRange(CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Select(r => r.EL_TO).ToList());
                    rBNodes = rBNodes.Distinct().ToList();

                    // For each numbered bend element, this gathers the bend-node point P0, the
                    // element's direction V1 and, through EL_REF_SORT + 1, the next element's
                    // direction V2, plus the node list of the segment.
                    var bendSegments = CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0)
                                       .Join(CII_COOR_TBLs, r1 => r1.EL_TO, r2 => r2.COOR_NODE,
                                                      (r1, r2) => new { r1, r2 })
                                       .Join(REF_SEGM_TBLs, a => a.r1.EL_REF_SEGNO, r3 => r3.SEGM_ID,
                                                      (a, r3) => new { a, r3 })
                                       .Join(CII_BEND_TBLs, a => a.a.r1.EL_BENDAUX, r4 => r4.BEND_ID,
                                                      (a, r4) => new { a, r4 })
                                       .Join(CII_EL_TBLs, a => a.a.a.r1.EL_REF_SORT + 1, r5 => r5.EL_REF_SORT,
                                                      (a, r5) => new
                                                      {
                                                          BEND_NODE = a.a.a.r1.EL_TO,
                                                          a.a.a.r1.EL_OD,
                                                          SEGM_MEMO = a.a.r3.SEGM_MEMO,
                                                          a.r4.BEND_ID,
                                                          a.r4.BEND_DEG,
                                                          a.r4.BEND_R,
                                                          P0 = new System.Windows.Media.Media3D.Point3D(a.a.a.r2.COOR_X, a.a.a.r2.COOR_Y, a.a.a.r2.COOR_Z),
                                                          V1 = new System.Windows.Media.Media3D.Vector3D(a.a.a.r1.EL_REF_VX, a.a.a.r1.EL_REF_VY, a.a.a.r1.EL_REF_VZ),
                                                          V2 = new System.Windows.Media.Media3D.Vector3D(r5.EL_REF_VX, r5.EL_REF_VY, r5.EL_REF_VZ)
                                                      });
                    foreach (var seg in bendSegments)
                    {
                        var at = 0;
                        // The segment memo is split around the bend node written between dashes;
                        // the part before gives upstream node numbers and the part after gives
                        // downstream ones.
                        var strSegNodes = seg.SEGM_MEMO.Split2("-" + seg.BEND_NODE + "-").ToList();
                        var upNodes = new List<int>();
                        var downNodes = new List<int>();
                        if (strSegNodes[0] != "") upNodes = strSegNodes[0].Split2("-").Select(r => r.ToInt32()).ToList();
                        if (strSegNodes[1] != "") downNodes = strSegNodes[1].Split2("-").Select(r => r.ToInt32()).ToList();
                        // Only the three upstream nodes nearest the bend (the last three) and the
                        // three downstream nodes nearest it (the first three) are kept. For
                        // example, memo 10-20-30-40-50-60-70-80 with bend node 50 keeps 20, 30, 40
                        // and 60, 70, 80.
                        upNodes.RemoveAll(r => upNodes.IndexOf(r) < upNodes.Count - 3);
                        downNodes.RemoveAll(r => downNodes.IndexOf(r) > 2);
                        var holder0 = upNodes.Where(r => rBNodes.Contains(r)).Join(CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE,
                                                                (r1, r2) => new { r1, r2 }).Where(a => rBNodes.Count > 0)
                                             .Select(a => new { P1 = new System.Windows.Media.Media3D.Point3D(a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z) });
                        foreach (var nd in holder0)
                        {
                            var vecChk = new System.Windows.Media.Media3D.Vector3D(seg.P0.X - nd.P1.X, seg.P0.Y - nd.P1.Y, seg.P0.Z - nd.P1.Z);
                            vecChk.Normalize();
                            // The upstream check passes when the unit vector from the candidate
                            // node to the bend has a dot product above 0.99 with V1; for a unit V1
                            // that is within about 8 degrees. At most one hit is counted per side.
                            if (System.Windows.Media.Media3D.Vector3D.DotProduct(vecChk, seg.V1) > 0.99)
                            {
                                at++;
                                break;
                            }
                        }

                        var holder1 = downNodes.Where(r => rBNodes.Contains(r)).Join(CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE,
                                                                (r1, r2) => new { r1, r2 }).Where(a => rBNodes.Count > 0)
                                               .Select(a => new { P2 = new System.Windows.Media.Media3D.Point3D(a.r2.COOR_X, a.r2.COOR_Y, a.r2.COOR_Z) });
                        foreach (var nd in holder1)
                        {
                            var vecChk = new System.Windows.Media.Media3D.Vector3D(nd.P2.X - seg.P0.X, nd.P2.Y - seg.P0.Y, nd.P2.Z - seg.P0.Z);
                            vecChk.Normalize();
                            // The downstream check points from the bend to the candidate and
                            // compares it against the leaving direction V2 in the same way.
                            if (System.Windows.Media.Media3D.Vector3D.DotProduct(vecChk, seg.V2) > 0.99)
                            {
                                at++;
                                break;
                            }
                        }

                        // BEND_TYPE is changed only when at least one side matched, and then
                        // becomes 1 or 2. Otherwise the value parsed from the source stays.
                        if (at > 0)
                        {
                            var bendsMatch = CII_BEND_TBLs.Where(r => r.BEND_CONN == "W" && r.BEND_ID == seg.BEND_ID).FirstOrDefault();
                            if (bendsMatch is not null)
                            {
                                bendsMatch.BEND_TYPE = at;
                            }
                        }
                    }
                    break;
            }
        }
    }
}

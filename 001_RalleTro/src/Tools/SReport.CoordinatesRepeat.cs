/*
 * Builds the node coordinate table CII_COOR_TBLs from the text lines of a C2 report, then
 * completes it and places it in plant coordinates. Rows come first from the coordinate lines in
 * one range of the report. More rows are then added for bend nodes, ASPR restraint nodes, nodes
 * reached through element deltas and nodes across RIGID elements, and each step reads the rows the
 * earlier steps added. Orientation vectors and reference pipe sizes are then set per node from
 * restraint, rigid, reducer and bend data, with bend nodes copied from their from node last.
 * Finally a NORTH= line in a second range gives a plant position for one node, and every row is
 * shifted so that node lands there. CII_EL_TBLs, CII_BEND_TBLs, CII_REST_TBLs and CII_REDU_TBLs
 * are only read here, so whatever they hold at the call decides the result.
 */
using RalleTro.Extensions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.WindowsAPICodePack.Dialogs;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Fills CII_COOR_TBLs from textlines, which holds one string per report line and is
        /// indexed by the row numbers _ReturnRange gives. If the report has no coordinate lines, it
        /// sets errMsg, shows an error box and leaves the table empty. errMsg is not written in any
        /// other case.
        /// </summary>
        public void TableFill_COORD_CAESARII(List<string> textlines, ref string errMsg)
        {
            // coard table
            string[] items, xxx;
            // r0 walks the report rows, and q0..q1 is the inclusive range being scanned. n, x, y
            // and z receive one parsed coordinate line, and c counts the rows kept by the first
            // scan.
            int r0 = 0, n = 0, q0 = 0, q1 = 0, c = 0;
            double x = 0, y = 0, z = 0, dx = 0, dy = 0, dz = 0;
            string ss = "";
            int qNode = 0;
            string northDir = "";
            // c2Unit is the unit the NORTH= position was written in. It is reset to COOR_UNIT_L
            // before that scan, so an E value with no recognised unit leaves the position
            // unconverted.
            Unit_Ls c2Unit = Unit_Ls.inch;
            int valNode = 0;
            double xx = 0, yy = 0, zz = 0;
            bool found = false;
            Vector3D vXYZ;
            string ss2 = "";
            // eachItem is the index of the last row added to CII_COOR_TBLs. Every add below
            // increments it first, so after the Clear it stays equal to Count - 1.
            int eachItem = -1;

            // Clearing first makes a repeated call rebuild the table instead of appending to the
            // previous report's rows.
            CII_COOR_TBLs.Clear();
            _ReturnRange(20, ref q0, ref q1);
            c = 0;
            // ss records the node numbers already taken as a dash-delimited list, for example
            // -10-20-30-. The leading dash lets the lookup below search for -n-, so node 10 is not
            // matched inside 110 or 210.
            ss = "-";
            r0 = q0; // table head is on Row #21

            while (r0 <= q1)
            {
                // IsCoordinates decides whether the row is a coordinate line and, when it returns
                // true, fills n, x, y and z.
                if (IsCoordinates(textlines[r0], ref n, ref x, ref y, ref z) == true)
                {
                    // A node number already in ss is ignored. When a node appears on several
                    // lines, only the first line's coordinates are kept.
                    if (ss.InStr("-" + n + "-") == 0)
                    {
                        if (c == 0) qNode = n;
                        ss += n + "-";
                        eachItem++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        c += 1;
                        // Every row records the upper-case name of COOR_UNIT_L, and every later
                        // add writes the same text.
                        CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                        CII_COOR_TBLs[eachItem].COOR_NODE = n;
                        CII_COOR_TBLs[eachItem].COOR_X = x;
                        CII_COOR_TBLs[eachItem].COOR_Y = y;
                        CII_COOR_TBLs[eachItem].COOR_Z = z;
                    }
                }

                r0 += 1;
            }
            
            // Every later step builds on these scanned rows. With none found, the method ends here
            // and the NORTH= position is never read.
            if(CII_COOR_TBLs.Count == 0)
            {
                // The message uses \r line breaks. It is both returned through errMsg and shown at
                // once.
                errMsg = "C2 Report has no coordinate information. \rContact Lead Stress Engineer.";
                MessageBox.Show(errMsg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {

                // Add Bend nodes....
                var BendNode = (from el in CII_EL_TBLs.Where(i => i.EL_TYPE == "BEND")
                                join b in CII_BEND_TBLs
                                    on el.EL_FROM equals b.FROM_NODE into bGroup
                                from b in bGroup.DefaultIfEmpty()
                                join coor in CII_COOR_TBLs
                                    on el.EL_FROM equals coor.COOR_NODE into cGroup
                                from coor in cGroup.DefaultIfEmpty()
                                orderby coor.COOR_NODE
                                select new { el, b, coor }).
                                Select(i => new
                                {
                                    NODE1 = (i.b != null) ? i.b.BEND_NODE1 : -1,
                                    NODE2 = (i.b != null) ? i.b.ANG2_TO : -1,
                                    NODE3 = (i.b != null) ? i.b.ANG3_TO : -1,
                                    COOR_X = i.coor.COOR_X,
                                    COOR_Y = i.coor.COOR_Y,
                                    COOR_Z = i.coor.COOR_Z
                                });
                // BendNode left-joins each BEND element with its bend row and with the coordinate
                // row of its from node. NODE1 takes BEND_NODE1, and NODE2 and NODE3 take ANG2_TO
                // and ANG3_TO, with -1 when the element has no bend row.
                foreach (var itm in BendNode)
                {
                    // Each positive bend node gets a new row at the bend element's from-node
                    // coordinates, while 0 or -1 means no such node. These rows are added without
                    // checking whether the node already has a row.
                    if (itm.NODE1 > 0)
                    {
                        eachItem++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                        CII_COOR_TBLs[eachItem].COOR_NODE = itm.NODE1;
                        CII_COOR_TBLs[eachItem].COOR_X = itm.COOR_X;
                        CII_COOR_TBLs[eachItem].COOR_Y = itm.COOR_Y;
                        CII_COOR_TBLs[eachItem].COOR_Z = itm.COOR_Z;
                    }
                    if (itm.NODE2 > 0)
                    {
                        eachItem++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                        CII_COOR_TBLs[eachItem].COOR_NODE = itm.NODE2;
                        CII_COOR_TBLs[eachItem].COOR_X = itm.COOR_X;
                        CII_COOR_TBLs[eachItem].COOR_Y = itm.COOR_Y;
                        CII_COOR_TBLs[eachItem].COOR_Z = itm.COOR_Z;
                    }
                    if (itm.NODE3 > 0)
                    {
                        eachItem++;
                        CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                        CII_COOR_TBLs[eachItem].COOR_NODE = itm.NODE3;
                        CII_COOR_TBLs[eachItem].COOR_X = itm.COOR_X;
                        CII_COOR_TBLs[eachItem].COOR_Y = itm.COOR_Y;
                        CII_COOR_TBLs[eachItem].COOR_Z = itm.COOR_Z;
                    }
                }
                // RestNode lists each distinct node of an ASPR restraint that still has no
                // coordinate row after the bend step; the outer join keeps only entries whose
                // coordinate match is null. ToList fixes the list before the loop below adds to
                // CII_COOR_TBLs.
                var RestNode = (from rest in (from rest in (CII_REST_TBLs.Where(i => i.TYPE == "ASPR")
                                .GroupBy(i => i.NODE)
                                .Select(i => new { NODE = i.Key }))
                                join coor in CII_COOR_TBLs
                                 on rest.NODE equals coor.COOR_NODE into gcoor
                                from coor in gcoor.DefaultIfEmpty()
                                select new { rest, coor }).Where(i => i.coor == null)
                                select new
                                {
                                    CNODE = rest.rest.NODE,
                                    COOR_X = 0,
                                    COOR_Y = 0,
                                    COOR_Z = 0
                                }).ToList();
                // Each such node is added at 0,0,0 as a placeholder for the delta pass below to
                // move.
                foreach (var itm in RestNode)
                {
                    eachItem++;
                    CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                    CII_COOR_TBLs[eachItem].COOR_NODE = itm.CNODE;
                    CII_COOR_TBLs[eachItem].COOR_X = itm.COOR_X;
                    CII_COOR_TBLs[eachItem].COOR_Y = itm.COOR_Y;
                    CII_COOR_TBLs[eachItem].COOR_Z = itm.COOR_Z;
                }

                // A node counts as unplaced when it is one of the ASPR placeholders added above at
                // 0,0,0.
                var zeroCoords = (from z0 in RestNode
                                  select z0.CNODE).ToList();
                if (zeroCoords.Count > 0)
                {
                    // This is one pass in element order, so a chain of unplaced nodes only
                    // resolves when each element's other end is already placed by then. An element
                    // with an end that has no coordinate row yet is skipped here. A zero from node is
                    // set to the to node minus the element delta: a to node at (100, 0, 50) with
                    // DX 20 gives a from node at (80, 0, 50). Otherwise the to node is set to the
                    // from node plus the delta, whether or not it was zero.
                    foreach (var itm in CII_EL_TBLs.Where(j => j.EL_TYPE != "BEND"))
                    {
                        // Lookups take the first row for a node. Scanned rows were added first, so
                        // a node read from the report wins over a later duplicate from the bend
                        // step.
                        CII_COOR_TBL t = CII_COOR_TBLs.Where(i => i.COOR_NODE == itm.EL_FROM).FirstOrDefault();
                        CII_COOR_TBL t1 = CII_COOR_TBLs.Where(i => i.COOR_NODE == itm.EL_TO).FirstOrDefault();
                        if (t == null || t1 == null) continue;
                        if (zeroCoords.Contains(itm.EL_FROM))
                        {
                            t.COOR_X = t1.COOR_X - itm.EL_DX;
                            t.COOR_Y = t1.COOR_Y - itm.EL_DY;
                            t.COOR_Z = t1.COOR_Z - itm.EL_DZ;
                        }
                        else
                        {
                            t1.COOR_X = t.COOR_X + itm.EL_DX;
                            t1.COOR_Y = t.COOR_Y + itm.EL_DY;
                            t1.COOR_Z = t.COOR_Z + itm.EL_DZ;
                        }
                    }
                }

                // RIGID
                var RestNodes = (from node in CII_EL_TBLs.Select(i => i.EL_FROM).Union(CII_EL_TBLs.Select(i => i.EL_TO))
                                 join coor in CII_COOR_TBLs
                                    on node equals coor.COOR_NODE into cgroup
                                 from coor in cgroup.DefaultIfEmpty()
                                 where coor == null
                                 select node)
                                .Distinct().ToList();
                // RestNodes holds every element end, from or to, that still has no coordinate row.
                // ToList fixes it before this loop, so a node placed here cannot help place
                // another node in the same pass.
                foreach (var itm in RestNodes)
                {
                    // Only the first RIGID element touching the node is used. A node with no RIGID
                    // element stays without coordinates.
                    var r1 = CII_EL_TBLs.Where(i => i.EL_TYPE == "RIGID" && (i.EL_FROM == itm || i.EL_TO == itm)).FirstOrDefault();
                    if (r1 != null)
                    {
                        // When the node is the to end, it is placed at the from node plus the
                        // element delta: a from node at (10, 0, 0) with DX 5 gives (15, 0, 0).
                        // When it is the from end, it is placed at the to node minus the delta. In
                        // either case nothing is added if the other end also lacks a row.
                        if (r1.EL_FROM != itm)
                        {
                            var coor = CII_COOR_TBLs.Where(i => i.COOR_NODE == r1.EL_FROM).FirstOrDefault();
                            if (coor != null)
                            {
                                eachItem++;
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                                CII_COOR_TBLs[eachItem].COOR_NODE = itm;
                                CII_COOR_TBLs[eachItem].COOR_X = coor.COOR_X + r1.EL_DX;
                                CII_COOR_TBLs[eachItem].COOR_Y = coor.COOR_Y + r1.EL_DY;
                                CII_COOR_TBLs[eachItem].COOR_Z = coor.COOR_Z + r1.EL_DZ;
                            }
                        }
                        else
                        {
                            var coor = CII_COOR_TBLs.Where(i => i.COOR_NODE == r1.EL_TO).FirstOrDefault();
                            if (coor != null)
                            {
                                eachItem++;
                                CII_COOR_TBLs.Add(new CII_COOR_TBL());
                                CII_COOR_TBLs[eachItem].COOR_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                                CII_COOR_TBLs[eachItem].COOR_NODE = itm;
                                CII_COOR_TBLs[eachItem].COOR_X = coor.COOR_X - r1.EL_DX;
                                CII_COOR_TBLs[eachItem].COOR_Y = coor.COOR_Y - r1.EL_DY;
                                CII_COOR_TBLs[eachItem].COOR_Z = coor.COOR_Z - r1.EL_DZ;
                            }
                        }
                    }
                }

                // Orientation and reference size come from the RESTRAINT or RIGID element touching
                // the node that has the largest EL_REF_VY, with ties going to the smallest
                // EL_REF_VX. When such an element is found, a node with no coordinate row is skipped.
                foreach (var itm in CII_EL_TBLs.Select(i => i.EL_FROM).Union(CII_EL_TBLs.Select(i => i.EL_TO)).Distinct())
                {
                    var rs = CII_EL_TBLs.Where(i => (i.EL_TYPE == "RESTRAINT" || i.EL_TYPE == "RIGID") && i.EL_FROM == itm).ToList();
                    rs.AddRange(CII_EL_TBLs.Where(i => (i.EL_TYPE == "RESTRAINT" || i.EL_TYPE == "RIGID") && i.EL_TO == itm).ToList());
                    var r1 = rs.OrderByDescending(i => i.EL_REF_VY).ThenBy(i => i.EL_REF_VX).FirstOrDefault();
                    if (r1 != null)
                    {
                        var coor = CII_COOR_TBLs.Where(i => i.COOR_NODE == itm).FirstOrDefault();
                        if (coor == null) continue;
                        // A reference size that is already set is kept, so the first element to
                        // set it wins. The value comes from the element's EL_OD and the table's
                        // unit name through NPSFROMOD, PSize and PSize_NPS_INCH.
                        if (coor.COOR_REF_PSIZEN == 0)
                        {
                            coor.COOR_REF_PSIZEN = Extensions.StringExtensions.PSize(Extensions.DoubleExtensions.NPSFROMOD(r1.EL_OD, COOR_UNIT_L.ToString().ToUpper())).PSize_NPS_INCH();
                        }
                        // A reference vector whose Y part exceeds 0.99 in size counts as nearly
                        // vertical and is stored as the zero vector. Otherwise the Y part is
                        // dropped and the rest is normalised, so (0.3, 0.1, 0.4) becomes (0.3, 0,
                        // 0.4) and then (0.6, 0, 0.8). Y is the vertical axis here, as the NORTH=
                        // step below maps EL to Y.
                        if (Math.Abs(r1.EL_REF_VY) > 0.99) vXYZ = new Vector3D(0, 0, 0); else
                        {
                            vXYZ = new Vector3D(r1.EL_REF_VX, 0, r1.EL_REF_VZ);
                            vXYZ.Normalize();
                        }
                        coor.COOR_VH = vXYZ;
                    }
                    else
                    {
                        // No RESTRAINT or RIGID element touches this node, so only BEND elements
                        // can pass this filter. Such an element counts only when a reducer row
                        // starts at its from node, and the reducer's REDU_OD then replaces the
                        // element diameter for the size lookup. The same order as above, largest
                        // EL_REF_VY then smallest EL_REF_VX, picks one element.
                        var r0A = (from el in CII_EL_TBLs.Where(i => (i.EL_TYPE == "RESTRAINT" || i.EL_TYPE == "RIGID" || i.EL_TYPE == "BEND") && (i.EL_FROM == itm || i.EL_TO == itm))
                                   join redu in CII_REDU_TBLs on el.EL_FROM equals redu.FROM_NODE
                                   select new { el.EL_FROM, el.EL_REF_VY, el.EL_REF_VX, el.EL_REF_VZ, REDU_OD = redu.REDU_OD, REDU_T = redu.REDU_T }).
                            Select(i => new
                            {
                                EL_FROM = i.EL_FROM,
                                EL_REF_VY = i.EL_REF_VY,
                                EL_REF_VX = i.EL_REF_VX,
                                EL_REF_VZ = i.EL_REF_VZ,
                                EL_OD = i.REDU_OD,
                                EL_T = i.REDU_T
                            }).OrderByDescending(i => i.EL_REF_VY).ThenBy(i => i.EL_REF_VX).FirstOrDefault();
                        if (r0A != null)
                        {
                            // First is used here, so a node matched this way must already have a
                            // coordinate row. Without one the call throws
                            // InvalidOperationException instead of skipping the node.
                            var coor = CII_COOR_TBLs.Where(i => i.COOR_NODE == itm).First();
                            if (coor.COOR_REF_PSIZEN == 0)
                            {
                                coor.COOR_REF_PSIZEN = Extensions.StringExtensions.PSize(Extensions.DoubleExtensions.NPSFROMOD(r0A.EL_OD, COOR_UNIT_L.ToString().ToUpper())).PSize_NPS_INCH();
                            }
                            // The vertical test and the horizontal normalising are the same as in
                            // the branch above.
                            if (Math.Abs(r0A.EL_REF_VY) > 0.99) vXYZ = new Vector3D(0, 0, 0); else
                            {
                                vXYZ = new Vector3D(r0A.EL_REF_VX, 0, r0A.EL_REF_VZ);
                                vXYZ.Normalize();
                            }
                            coor.COOR_VH = vXYZ;
                        }
                    }
                }

                // Add bend last adjusst all COOR_VH
                foreach (var el in CII_BEND_TBLs)
                {
                    // The bend's from node must have a coordinate row, since First throws
                    // otherwise. Its orientation and reference size, even a size of zero, are
                    // copied onto each positive BEND_NODE1, BEND_NODE2 and BEND_NODE3, which must
                    // have rows too. This loop runs after the orientation loop, so these copies
                    // replace whatever that loop set for those nodes.
                    var cCurrent = CII_COOR_TBLs.Where(i => i.COOR_NODE == el.FROM_NODE).First();
                    var vCurrent = new Vector3D(cCurrent.COOR_VH.X, cCurrent.COOR_VH.Y, cCurrent.COOR_VH.Z);
                    double OD_CN = cCurrent.COOR_REF_PSIZEN;
                    if (el.BEND_NODE1 > 0)
                    {
                        var c2 = (from el3 in CII_COOR_TBLs.Where(i => i.COOR_NODE == el.BEND_NODE1)
                                  select el3).First();
                        c2.COOR_VH = vCurrent;
                        c2.COOR_REF_PSIZEN = OD_CN;
                    }
                    if (el.BEND_NODE2 > 0)
                    {
                        var c2 = (from el3 in CII_COOR_TBLs.Where(i => i.COOR_NODE == el.BEND_NODE2)
                                  select el3).First();
                        c2.COOR_VH = vCurrent;
                        c2.COOR_REF_PSIZEN = OD_CN;
                    }
                    if (el.BEND_NODE3 > 0)
                    {
                        var c2 = (from el3 in CII_COOR_TBLs.Where(i => i.COOR_NODE == el.BEND_NODE3)
                                  select el3).First();
                        c2.COOR_VH = vCurrent;
                        c2.COOR_REF_PSIZEN = OD_CN;
                    }
                }
            
                _ReturnRange(131, ref q0, ref q1); // Position is NORT=....
            found = false;
            c2Unit = COOR_UNIT_L;
            r0 = q0;
            // Each row in the range that contains NORTH= is parsed. found is set again on every
            // such row, so when several rows match, the last one decides whether the shift runs.
            // E, N and EL values from earlier rows stay unless a later row overwrites them.
            while (r0 <= q1)
            {
                if (textlines[r0].InStr("NORTH=") != 0)
                {
                    found = true;
                    items = textlines[r0].ToUpper().Split(';');
                    // The line must split on semicolons into exactly five fields. The fields are
                    // matched by key, so their order does not matter, and any other field count
                    // clears found.
                    if (items.Length - 1 == 4)
                    {
                        n = 0;
                        while (n <= 4)
                        {
                            xxx = items[n].Split('=');

                            // Each field must be a single key=value pair. A field with no = or
                            // with more than one clears found, but the remaining fields are still
                            // read. Keys are trimmed and values are not, and unknown keys are
                            // ignored.
                            if (xxx.Length - 1 == 1)
                            {
                                switch (xxx[0].Trim())
                                {
                                    case "NORTH":
                                        // northDir keeps the value exactly as written. Only -X and
                                        // -Z produce a shift below.
                                        northDir = xxx[1];
                                        break;
                                    case "NODE":
                                        valNode = xxx[1].ToInt32();
                                        break;
                                    case "E":
                                        // E alone sets the position unit. MM or INCH text picks
                                        // that unit and is stripped before parsing, a value with a
                                        // foot or inch mark is read by ToFt2 and treated as
                                        // inches, and a bare number is taken as mm. For example,
                                        // E=1200MM gives xx 1200 in mm.
                                        if (xxx[1].InStr("MM") > 0)
                                        {
                                            c2Unit = Unit_Ls.mm;
                                            xx = xxx[1].Replace("MM", "").ToDouble();
                                        }
                                        else if (xxx[1].InStr("INCH") > 0)
                                        {
                                            c2Unit = Unit_Ls.inch;
                                            xx = xxx[1].Replace("INCH", "").ToDouble();
                                        }
                                        else if (xxx[1].Contains('\'') || xxx[1].Contains('\"'))
                                        {
                                            c2Unit = Unit_Ls.inch;
                                            xx = xxx[1].ToFt2();
                                        }
                                        else if (xxx[1].IsNumeric())
                                        {
                                            c2Unit = Unit_Ls.mm;
                                            xx = xxx[1].ToDouble();
                                        }
                                        break;
                                    case "N":
                                        // N and EL only strip MM or INCH and parse the rest. They
                                        // never change c2Unit, so they are read in whatever unit E
                                        // set.
                                        if (xxx[1].InStr("MM") > 0 || xxx[1].InStr("INCH") > 0)
                                        {
                                            yy = xxx[1].Replace("MM", "").Replace("INCH", "").ToDouble();
                                        }
                                        else if (xxx[1].Contains('\'') || xxx[1].Contains('\"'))
                                        {
                                            yy = xxx[1].ToFt2();
                                        }
                                        else if (xxx[1].IsNumeric())
                                        {
                                            yy = xxx[1].ToDouble();
                                        }
                                        break;
                                    case "EL":
                                        if (xxx[1].InStr("MM") > 0 || xxx[1].InStr("INCH") > 0)
                                        {
                                            zz = xxx[1].Replace("MM", "").Replace("INCH", "").ToDouble();
                                        }
                                        else if (xxx[1].Contains('\'') || xxx[1].Contains('\"'))
                                        {
                                            zz = xxx[1].ToFt2();
                                        }
                                        else if (xxx[1].IsNumeric())
                                        {
                                            zz = xxx[1].ToDouble();
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                found = false;
                            }

                            n += 1;
                        }

                        if(found==true)
                        {
                            // All three values are converted from c2Unit to COOR_UNIT_L, so 2540
                            // in mm becomes 100 in inches. Any other pair of units is left as it
                            // is.
                            if (c2Unit != COOR_UNIT_L)
                            {
                                if (c2Unit == Unit_Ls.mm && COOR_UNIT_L == Unit_Ls.inch)
                                {
                                    xx = xx / 25.4;
                                    yy = yy / 25.4;
                                    zz = zz / 25.4;
                                }
                                else if (c2Unit == Unit_Ls.inch && COOR_UNIT_L == Unit_Ls.mm)
                                {
                                    xx = xx * 25.4;
                                    yy = yy * 25.4;
                                    zz = zz * 25.4;
                                }
                            }
                        }
                    }
                    else { found = false; }
                }
                r0 += 1;
            }

            // The shift runs only when the last NORTH= row parsed cleanly and NODE names a node in
            // the table.
            if (found == true)
            {
                var tblE = CII_COOR_TBLs.Where(i => i.COOR_NODE == valNode).FirstOrDefault();
                if (tblE != null)
                {
                    // dx, dy and dz are the offsets that move node valNode onto the plant
                    // position. For -Z the target is (E, EL, -N): with E 100, N 50, EL 10 and the
                    // node at (20, 5, -30), the offsets are (80, 5, -20). For -X the target is
                    // (-N, EL, -E). Any other direction leaves the offsets at zero and nothing
                    // moves.
                    switch (northDir)
                    {
                        case @"-X":
                            dx = -1 * yy - tblE.COOR_X;
                            dy = zz - tblE.COOR_Y;
                            dz = -1 * xx - tblE.COOR_Z;
                            break;
                        case @"-Z":
                            dx = xx - tblE.COOR_X;
                            dy = zz - tblE.COOR_Y;
                            dz = -1 * yy - tblE.COOR_Z;
                            break;
                    }
                    // The same offset goes to every row, bend copies and placeholders included, so
                    // relative positions are kept.
                    foreach (var itm in CII_COOR_TBLs)
                    {
                        itm.COOR_X += dx;
                        itm.COOR_Y += dy;
                        itm.COOR_Z += dz;
                    }
                    // The warning compares the direction read from the report with the NorthDir
                    // option. It is shown after the shift and does not undo it.
                    if (northDir != NorthDir)
                    {
                        ss2 = "There are critical mismatches.";
                        ss2 += "\r\rNorth direction of C2 file is [" + northDir + "]";
                        ss2 += "\rNorth direction of S-Report# option [" + NorthDir + "]";
                        ss2 += "\r\rPlease update the S-Report# option accordingly to identify sPDFs properly.";
                        MessageBox.Show(ss2, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            }
        }
    }
}

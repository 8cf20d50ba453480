/*
 * Builds 3D text labels for the selected reports and puts them in SortViewPort: element notes and
 * rigid tag numbers at element midpoints, and node numbers at restraints and bend ends. Each
 * method first removes the labels it made on its last call from both viewports, using eLNOTE_3Ds
 * or nODE_3Ds as the record of what it added, then rebuilds that list. Labels come from joining a
 * report's element, rigid and coordinate tables, and every model coordinate and size is multiplied
 * by EL_PRITERO.GPS before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;

namespace SPDFViewer
{
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Places element notes and rigid tag numbers of the selected reports in the system view.
        /// </summary>
        private void Show_EL_Notes_forSystemView()
        {
            // With nothing selected this returns before the clearing below, so labels from an
            // earlier call stay in the viewports.
            if (SelsPDFs.Count() == 0) return;

            // Each old label and its leader line are removed from both viewports, whichever one
            // holds them; removing a child that is not there has no effect.
            foreach (ELNOTE_3D x in eLNOTE_3Ds)
            {
                MainViewPort.Children.Remove(x.T_V3D);
                SortViewPort.Children.Remove(x.T_V3D);
                if (x.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(x.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(x.T_V3D.LeaderLine);
                }
            }
            eLNOTE_3Ds.Clear();

            // Selected entries whose sReport is null are skipped.
            foreach (SReport report in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // The inner joins drop any note whose start or end node has no coordinate row; a
                // node with several coordinate rows yields the note once per match.
                var noteRows = from r1 in report.CII_EL_TBLs.Where(r => r.EL_NOTE != "")
                               join r2 in report.CII_COOR_TBLs on r1.EL_FROM equals r2.COOR_NODE
                               join r3 in report.CII_COOR_TBLs on r1.EL_TO equals r3.COOR_NODE
                               select new
                               {
                                   r1.EL_FROM,
                                   r1.EL_NOTE,
                                   vDir = new Vector3D(r1.EL_REF_VX, r1.EL_REF_VY, r1.EL_REF_VZ),
                                   r2.COOR_REF_PSIZEN,
                                   X91 = r2.COOR_X9,
                                   Y91 = r2.COOR_Y9,
                                   Z91 = r2.COOR_Z9,
                                   X92 = r3.COOR_X9,
                                   Y92 = r3.COOR_Y9,
                                   Z92 = r3.COOR_Z9
                               };

                foreach (var row in noteRows)
                {
                    double size = 0d;
                    // The label size comes from the pipe size at the start node; when the
                    // converted outside-diameter text is not numeric, the size stays 0.
                    string odText = StringExtensions.ODfromNPS(row.COOR_REF_PSIZEN.ToString());
                    if (StringExtensions.IsNumeric(odText))
                    {
                        // In inch units the diameter is divided by 25.4, so text of 114.3 gives
                        // 4.5 before scaling by GPS.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch) size = StringExtensions.ToDouble(odText) / 25.4 * EL_PRITERO.GPS; else size = StringExtensions.ToDouble(odText) * EL_PRITERO.GPS;
                    }
                    // The label sits at the element midpoint, so X91 = 0, X92 = 1000 and GPS =
                    // 0.001 give midX = 0.5.
                    double midX = 0.5 * (row.X91 + row.X92) * EL_PRITERO.GPS;
                    double midY = 0.5 * (row.Y91 + row.Y92) * EL_PRITERO.GPS;
                    double midZ = 0.5 * (row.Z91 + row.Z92) * EL_PRITERO.GPS;
                    ELNOTE_3D note3D = new ELNOTE_3D(row.EL_NOTE, midX, midY, midZ, size, row.vDir, 1d, row.EL_FROM, report);
                    // The label is recorded in the list so the next call can remove it.
                    eLNOTE_3Ds.Add(note3D);
                    SortViewPort.Children.Add(note3D.T_V3D);
                }

                // A rigid tag is tied to every element whose EL_RBAUX equals the rigid's RIGI_ID
                // and is placed at that element's midpoint, the same way as a note.
                var tagRows = from r1 in report.CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "")
                              join r2 in report.CII_EL_TBLs on r1.RIGI_ID equals r2.EL_RBAUX
                              join r3 in report.CII_COOR_TBLs on r2.EL_FROM equals r3.COOR_NODE
                              join r4 in report.CII_COOR_TBLs on r2.EL_TO equals r4.COOR_NODE
                              select new
                              {
                                  r2.EL_FROM,
                                  r1.RIGI_ENG_TAGNO,
                                  vDir = new Vector3D(r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ),
                                  r3.COOR_REF_PSIZEN,
                                  X91 = r3.COOR_X9,
                                  Y91 = r3.COOR_Y9,
                                  Z91 = r3.COOR_Z9,
                                  X92 = r4.COOR_X9,
                                  Y92 = r4.COOR_Y9,
                                  Z92 = r4.COOR_Z9
                              };

                foreach (var row in tagRows)
                {
                    double size = 0d;
                    string odText = StringExtensions.ODfromNPS(row.COOR_REF_PSIZEN.ToString());
                    if (StringExtensions.IsNumeric(odText))
                    {
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch) size = StringExtensions.ToDouble(odText) / 25.4 * EL_PRITERO.GPS; else size = StringExtensions.ToDouble(odText) * EL_PRITERO.GPS;
                    }
                    double midX = 0.5 * (row.X91 + row.X92) * EL_PRITERO.GPS;
                    double midY = 0.5 * (row.Y91 + row.Y92) * EL_PRITERO.GPS;
                    double midZ = 0.5 * (row.Z91 + row.Z92) * EL_PRITERO.GPS;
                    ELNOTE_3D tag3D = new ELNOTE_3D(row.RIGI_ENG_TAGNO, midX, midY, midZ, size, row.vDir, 1d, row.EL_FROM, report);
                    eLNOTE_3Ds.Add(tag3D);
                    SortViewPort.Children.Add(tag3D.T_V3D);
                    // Unlike the note loop, this loop also adds the tag's leader line when one
                    // exists.
                    if (tag3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(tag3D.T_V3D.LeaderLine);
                }
            }
        }

        /// <summary>
        /// Places node numbers of restraints and bends of the selected reports in the system view.
        /// </summary>
        private void Show_Node_Numbers_forSystemView()
        {
            if (SelsPDFs.Count() == 0) return;

            // Search radius for a nearby column, 240 in inch units and 6000 otherwise, scaled by
            // GPS; with GPS = 0.001 it becomes 6.
            double len1 = (EL_PRITERO.UNIT_L == Unit_Ls.inch ? 240 : 6000) * EL_PRITERO.GPS;

            // Clears the previous node labels in the same way as the note method.
            foreach (NODE_3D x in nODE_3Ds)
            {
                MainViewPort.Children.Remove(x.T_V3D);
                SortViewPort.Children.Remove(x.T_V3D);
                if (x.T_V3D.LeaderLine != null)
                {
                    MainViewPort.Children.Remove(x.T_V3D.LeaderLine);
                    SortViewPort.Children.Remove(x.T_V3D.LeaderLine);
                }
            }
            nODE_3Ds.Clear();

            foreach (SReport report in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                List<int> restNodes = report.RestNodes;
                List<int> bendNODEs = report.BendNodes;
                // Nodes that have at least one coordinate row.
                List<int> nODEs = report.CII_COOR_TBLs.Select(r => r.COOR_NODE).Distinct().ToList();

                // Restraint nodes that are also bend nodes are left to the bend loop below, and
                // restraint nodes without coordinates are dropped.
                var restCoors = from r1 in restNodes.Where(r => !bendNODEs.Contains(r) && nODEs.Contains(r))
                                join r2 in report.CII_COOR_TBLs on r1 equals r2.COOR_NODE
                                select r2;

                foreach (CII_COOR_TBL coor in restCoors)
                {
                    double od = 0d;
                    string odText = StringExtensions.ODfromNPS(coor.COOR_REF_PSIZEN.ToString());
                    if (StringExtensions.IsNumeric(odText))
                    {
                        // Unlike the note sizes, od is not scaled here; it is multiplied by GPS
                        // only when passed to the constructor.
                        if (EL_PRITERO.UNIT_L == Unit_Ls.inch) od = StringExtensions.ToDouble(odText) / 25.4; else od = StringExtensions.ToDouble(odText);
                    }

                    // Finds the closest column to the node by distance in the XZ plane only, since
                    // both Y values are set to 0; the result is null when no column's PT1 lies
                    // within len1.
                    SteelMember3D nearest = SteelMember3Ds
                        .Where(r => r.BeamType == BeamTypes.Column && MyFunctions.Dis(r.PT1.X, 0d, r.PT1.Z, coor.COOR_X9 * EL_PRITERO.GPS, 0d, coor.COOR_Z9 * EL_PRITERO.GPS) < len1)
                        .OrderBy(r => MyFunctions.Dis(r.PT1.X, 0d, r.PT1.Z, coor.COOR_X9 * EL_PRITERO.GPS, 0d, coor.COOR_Z9 * EL_PRITERO.GPS))
                        .FirstOrDefault();

                    // Stays zero when no column is near. Normalizing is skipped when the column
                    // sits exactly above the node, because dividing by zero length would give NaN
                    // components.
                    Vector3D leaderDir = new Vector3D(0d, 0d, 0d);
                    if (nearest != null)
                    {
                        leaderDir = new Vector3D(nearest.PT1.X - coor.COOR_X9 * EL_PRITERO.GPS, 0d, nearest.PT1.Z - coor.COOR_Z9 * EL_PRITERO.GPS);
                        if (leaderDir.LengthSquared > 0d) leaderDir.Normalize();
                    }

                    // Leader direction points horizontally from the node toward the nearest
                    // column.
                    NODE_3D node3D = new NODE_3D(report.NorthDir, coor.COOR_NODE, coor.COOR_X9 * EL_PRITERO.GPS, coor.COOR_Y9 * EL_PRITERO.GPS, coor.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, coor.COOR_VH, leaderDir, false, 1d, report.BendNodes, report, false, false);
                    nODE_3Ds.Add(node3D);
                    SortViewPort.Children.Add(node3D.T_V3D);
                    if (node3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(node3D.T_V3D.LeaderLine);
                }

                // Each element with EL_BENDAUX > 0 is matched to the element that starts at its
                // end node, giving the direction into and out of the bend; a node that starts
                // several elements yields one label per element, and rows come in EL_ID order.
                var bendRows = from r1 in report.CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0 && nODEs.Contains(r.EL_TO))
                               join r2 in report.CII_COOR_TBLs on r1.EL_TO equals r2.COOR_NODE
                               join r3 in report.CII_EL_TBLs on r1.EL_TO equals r3.EL_FROM
                               orderby r1.EL_ID
                               select new
                               {
                                   NODE = r1.EL_TO,
                                   r1.EL_OD,
                                   VX1 = r1.EL_REF_VX,
                                   VY1 = r1.EL_REF_VY,
                                   VZ1 = r1.EL_REF_VZ,
                                   r2.COOR_X9,
                                   r2.COOR_Y9,
                                   r2.COOR_Z9,
                                   r2.COOR_VH,
                                   VX2 = r3.EL_REF_VX,
                                   VY2 = r3.EL_REF_VY,
                                   VZ2 = r3.EL_REF_VZ
                               };

                foreach (var bend in bendRows)
                {
                    // The bend uses the element's own EL_OD, not a size converted from the pipe
                    // size.
                    double od = bend.EL_OD;
                    Vector3D labelDir;
                    // When the incoming element has a vertical component above 0.5, the label
                    // points along the reversed outgoing direction projected onto XZ; otherwise
                    // along the incoming direction projected onto XZ. Incoming (0, 1, 0) and
                    // outgoing (1, 0, 0) give (-1, 0, 0).
                    if (Math.Abs(bend.VY1) > 0.5)
                    {
                        labelDir = new Vector3D(-bend.VX2, 0d, -bend.VZ2);
                    }
                    else
                    {
                        labelDir = new Vector3D(bend.VX1, 0d, bend.VZ1);
                    }
                    // Here the computed direction takes the slot the restraint call fills with
                    // COOR_VH, the leader direction is zero and the following flag is true; the
                    // north direction is the form's NorthDir, not the report's.
                    NODE_3D node3D = new NODE_3D(NorthDir, bend.NODE, bend.COOR_X9 * EL_PRITERO.GPS, bend.COOR_Y9 * EL_PRITERO.GPS, bend.COOR_Z9 * EL_PRITERO.GPS, od * EL_PRITERO.GPS, labelDir, new Vector3D(0d, 0d, 0d), true, 1d, report.BendNodes, report, false, false);
                    nODE_3Ds.Add(node3D);
                    SortViewPort.Children.Add(node3D.T_V3D);
                    if (node3D.T_V3D.LeaderLine != null) SortViewPort.Children.Add(node3D.T_V3D.LeaderLine);
                }
            }
        }
    }
}

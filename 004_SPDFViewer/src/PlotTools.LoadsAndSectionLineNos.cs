/*
 * Builds 3D text labels for a plot: force labels at loaded nodes, and pipe size and line labels on
 * a vertical section. Both methods read the same SPDF reports and clip coordinate rows to a level,
 * a module's bounds and a section window, joining on node numbers. ReturnSLOADS_3Ds then nudges
 * force labels that collide with labels running the other way, by calling Shift or Rotate on them.
 * Coordinates, outside diameters and elevations are all multiplied by EL_PRITERO.GPS before they
 * reach the label constructors.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        /// <summary>
        /// Returns one label for every node in the window that has a "MAX" load row, then adjusts
        /// labels that overlap.
        /// </summary>
        public static List<SLOADS_3D> ReturnSLOADS_3Ds(List<SPDF> sPDFs, Level level, VSection vSection, ModuleDefineTable mdTbl)
        {
            List<SLOADS_3D> list3D = new List<SLOADS_3D>();
            foreach (SPDF sPDF in sPDFs)
            {
                SReport sReport = sPDF.sReport;
                // PDFs without a parsed report add no labels.
                if ((sReport == null))
                {
                    continue;
                }
                // Here every bound is inclusive, unlike the strict bounds in
                // ReturnLINENO_3Ds_Section. The section window tests X when vSection.MainDir is
                // "X" and Z for any other value.
                var elems = (from r1 in sReport.LOADS_TBLs.Where(r => r.CASE == "MAX")
                             join r2 in sReport.CII_COOR_TBLs.Where(r => (r.COOR_Y >= level.LowerEL & r.COOR_Y <= level.UpperEL) & r.COOR_X >= mdTbl.X1 & r.COOR_X <= mdTbl.X2 & r.COOR_Z >= mdTbl.Z1 & r.COOR_Z <= mdTbl.Z2 & (vSection.MainDir == "X" ? r.COOR_X >= vSection.LowerVal & r.COOR_X <= vSection.UpperVal : r.COOR_Z >= vSection.LowerVal & r.COOR_Z <= vSection.UpperVal)) on r1.NODE equals r2.COOR_NODE
                             select new
                             {
                                 r1.FUNITS,
                                 r1.FX,
                                 r1.FY,
                                 r1.FZ,
                                 r2.COOR_REF_PSIZEN,
                                 r2.COOR_NODE,
                                 r2.COOR_X9,
                                 r2.COOR_Z9,
                                 r2.COOR_Y9,
                                 r2.COOR_VH
                             });
                foreach (var ii in elems)
                {
                    double OD = 0.0;
                    // OD stays 0.0 when the size cannot be turned into a number, so the label is
                    // still built.
                    if (ii.COOR_REF_PSIZEN.ToString().ODfromNPS().IsNumeric())
                        OD = ii.COOR_REF_PSIZEN.ToString().ODfromNPS().ToDouble();
                    // Only nonzero components are listed, joined by commas. For FX = 0, FY = 5 and
                    // FZ = -2, the text is "Fy= …,Fz= …". A node with all three forces zero still
                    // gets a label, with empty text.
                    String Loads = "";

                    if (ii.FX.Abs() > 0.000)
                        Loads += "Fx= " + ii.FX.ToDisplayForce(ii.FUNITS);
                    if (ii.FY.Abs() > 0.000)
                        Loads += (Loads == "" ? "" : ",") + "Fy= " + ii.FY.ToDisplayForce(ii.FUNITS);
                    if (ii.FZ.Abs() > 0.000)
                        Loads += (Loads == "" ? "" : ",") + "Fz= " + ii.FZ.ToDisplayForce(ii.FUNITS);
                        SLOADS_3D modelTextPoint = new SLOADS_3D(mdTbl.NorthDir, mdTbl.MainDir, sPDF.FILE_ID, ii.COOR_NODE, ii.COOR_X9 * EL_PRITERO.GPS, ii.COOR_Y9 * EL_PRITERO.GPS, ii.COOR_Z9 * EL_PRITERO.GPS, OD * EL_PRITERO.GPS, ii.COOR_VH, level.UpperEL9 * EL_PRITERO.GPS, Loads, 1.0, sReport);
                        list3D.Add(modelTextPoint);
                }
            }

            // Labels whose text runs along one horizontal axis are tested against labels that run
            // along the other axis, chosen by the module's main direction.
            if (mdTbl.MainDir == "Z")
            {
                foreach (var r1 in list3D.Where(r => r.T_V3D.TextDirection.X.Abs() > 0.99))
                {
                    // Candidates run along Z, and their span from PT1.Z to PT2.Z strictly contains
                    // this label's anchor Z.
                    var fid = list3D.Where(r => r.T_V3D.TextDirection.Z.Abs() > 0.99 && Math.Min(r.PT1.Z, r.PT2.Z) < r1.PT1.Z && r1.PT1.Z < Math.Max(r.PT1.Z, r.PT2.Z));
                    if (fid.Count() > 0)
                    {
                        // Overlap means a candidate lies at lower X and its GetDistance from this
                        // label's anchor is under the label width.
                        var sel1 = fid.Where(r => r.PT1.X < r1.PT1.X && SLOADS_3D.GetDistance(r1.PT1, r.PT1, r.PT2) < r1.Width);
                        if (sel1.Count() > 0)
                        {
                            // PT1 is the anchor moved back by one label width against the text
                            // direction, which is where a shifted label would sit.
                            var PT1 = Point3D.Add(r1.PT1, -r1.Width * r1.T_V3D.TextDirection);
                            var sel2 = fid.Where(r => r.PT1.X > r1.PT1.X && SLOADS_3D.GetDistance(PT1, r.PT1, r.PT2) < r1.Width);
                            // Shift is used when the shifted spot is clear of candidates at higher
                            // X. Otherwise the label is rotated.
                            if (sel2.Count() == 0)
                            {
                                r1.Shift();
                            }
                            else
                            {
                                r1.Rotate();
                            }
                        }
                    }
                }
            }
            else
            {
                // This is the same test with the axes swapped: X-running labels are the
                // candidates, and sides are judged by Z.
                foreach (var r1 in list3D.Where(r => r.T_V3D.TextDirection.Z.Abs() > 0.99))
                {
                    var fid = list3D.Where(r => r.T_V3D.TextDirection.X.Abs() > 0.99 && Math.Min(r.PT1.X, r.PT2.X) < r1.PT1.X && r1.PT1.X < Math.Max(r.PT1.X, r.PT2.X));
                    if (fid.Count() > 0)
                    {
                        var sel1 = fid.Where(r => r.PT1.Z < r1.PT1.Z && SLOADS_3D.GetDistance(r1.PT1, r.PT1, r.PT2) < r1.Width);
                        if (sel1.Count() > 0)
                        {
                            var PT1 = Point3D.Add(r1.PT1, -r1.Width * r1.T_V3D.TextDirection);
                            var sel2 = fid.Where(r => r.PT1.Z > r1.PT1.Z && SLOADS_3D.GetDistance(PT1, r.PT1, r.PT2) < r1.Width);
                            if (sel2.Count() == 0)
                            {
                                r1.Shift();
                            }
                            else
                            {
                                r1.Rotate();
                            }
                        }
                    }
                }
            }

            return list3D;
        }

        /// <summary>
        /// Places a size and line label at each element end node lying in the section window,
        /// raised by half the element's outside diameter.
        /// </summary>
        public static List<LINENO_3D> ReturnLINENO_3Ds_Section(List<SPDF> sPDFs, VSection vSection, Level level, ModuleDefineTable mdTbl)
        {
            List<LINENO_3D> list3D = new List<LINENO_3D>();
            // Cu sets the fixed offset from the section's upper bound: 100 / 25.4 ≈ 3.94 when
            // UNIT_L is M, otherwise 100.
            double Cu = (EL_PRITERO.UNIT_L == Unit_Ls.M) ? 25.4 : 1.0;
            foreach (SPDF sPDF in sPDFs.Where(r => r.sReport != null))
            {
                if (vSection.MainDir == "Z")
                {
                    // Element end nodes are collected from both EL_FROM and EL_TO and
                    // deduplicated. A node shared by elements with different OD, size or line
                    // values still yields one row per combination. Only coordinate rows whose
                    // COOR_VH is nearly along Z, with strict bounds, are kept.
                    var elems = (from r1 in sPDF.sReport.CII_EL_TBLs.Select(r => new { NODE = r.EL_FROM, EL_OD = r.EL_OD, EL_REF_PSIZE = r.EL_REF_PSIZE, EL_REF_LINENO = r.EL_REF_LINENO })
                                 .Union(sPDF.sReport.CII_EL_TBLs.Select(r => new { NODE = r.EL_TO, EL_OD = r.EL_OD, EL_REF_PSIZE = r.EL_REF_PSIZE, EL_REF_LINENO = r.EL_REF_LINENO })).Distinct()
                                 join r2 in sPDF.sReport.CII_COOR_TBLs.Where(r => (r.COOR_VH.Z).Abs() > 0.99 && r.COOR_Z > vSection.LowerVal && r.COOR_Z < vSection.UpperVal
                                 && r.COOR_X > mdTbl.X1 && r.COOR_X < mdTbl.X2 && r.COOR_Y > level.LowerEL && r.COOR_Y < level.UpperEL) on r1.NODE equals r2.COOR_NODE
                                 select new
                                 {
                                     r1.NODE,
                                     r1.EL_OD,
                                     r1.EL_REF_PSIZE,
                                     r1.EL_REF_LINENO,
                                     r2.COOR_X9,
                                     r2.COOR_Y9,
                                     r2.COOR_Z9
                                 });
                    foreach (var ii in elems)
                    {
                        // The label text is the converted nominal size, an inch mark and the PDF's
                        // line number, giving something like 6"-<LINE_NO>.
                        string lineno = ii.EL_REF_PSIZE.PSize_NPS() + "\"-" + sPDF.LINE_NO;
                        // X and height come from the node, Z is pinned just inside the section's
                        // upper bound, the text up vector is +Y, and the extra height argument is
                        // the pipe top (Y plus the full OD).
                        LINENO_3D modelTextPoint = new LINENO_3D(
                            ii.COOR_X9 * EL_PRITERO.GPS,
                            (ii.COOR_Y9 + 0.5 * ii.EL_OD) * EL_PRITERO.GPS,
                            (vSection.UpperVal9 - 100 / Cu) * EL_PRITERO.GPS, vSection.MainDir,
                            new Vector3D(0, 1, 0), (ii.COOR_Y9 + ii.EL_OD) * EL_PRITERO.GPS, lineno);
                        list3D.Add(modelTextPoint);
                    }
                }
                else
                {
                    // The same query is used for an X-main section: only nodes whose COOR_VH is
                    // nearly along X are kept, and the module's Z range takes the place of its X
                    // range.
                    var elems = (from r1 in sPDF.sReport.CII_EL_TBLs.Select(r => new { NODE = r.EL_FROM, EL_OD = r.EL_OD, EL_REF_PSIZE = r.EL_REF_PSIZE, EL_REF_LINENO = r.EL_REF_LINENO })
                                 .Union(sPDF.sReport.CII_EL_TBLs.Select(r => new { NODE = r.EL_TO, EL_OD = r.EL_OD, EL_REF_PSIZE = r.EL_REF_PSIZE, EL_REF_LINENO = r.EL_REF_LINENO })).Distinct()
                                 join r2 in sPDF.sReport.CII_COOR_TBLs.Where(r => (r.COOR_VH.X).Abs() > 0.99 && r.COOR_X > vSection.LowerVal && r.COOR_X < vSection.UpperVal
                                  && r.COOR_Z > mdTbl.Z1 && r.COOR_Z < mdTbl.Z2 && r.COOR_Y > level.LowerEL && r.COOR_Y < level.UpperEL) on r1.NODE equals r2.COOR_NODE
                                 select new
                                 {
                                     r1.NODE,
                                     r1.EL_OD,
                                     r1.EL_REF_PSIZE,
                                     r1.EL_REF_LINENO,
                                     r2.COOR_X9,
                                     r2.COOR_Y9,
                                     r2.COOR_Z9
                                 });
                    foreach (var ii in elems)
                    {
                        string lineno = ii.EL_REF_PSIZE.PSize_NPS() + "\"-" + sPDF.LINE_NO;
                        // The axes are swapped from the Z branch: X is pinned near the section's
                        // upper bound and Z comes from the node.
                        LINENO_3D modelTextPoint = new LINENO_3D(
                            (vSection.UpperVal9 - 100 / Cu) * EL_PRITERO.GPS,
                            (ii.COOR_Y9 + 0.5 * ii.EL_OD) * EL_PRITERO.GPS,
                            (ii.COOR_Z9) * EL_PRITERO.GPS, vSection.MainDir,
                            new Vector3D(0, 1, 0), (ii.COOR_Y9 + ii.EL_OD) * EL_PRITERO.GPS, lineno);
                        list3D.Add(modelTextPoint);
                    }
                }
            }

            return list3D;
        }
    }
}

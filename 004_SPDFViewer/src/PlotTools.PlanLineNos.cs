/*
 * Builds 3D line-number labels for pipe runs that cross a section band, taking nodes and elements
 * from the report of each SPDF in the list. MainDir picks the axis that is cut. "Z" cuts on Z
 * inside the module's X1..X2 range; any other value cuts on X inside Z1..Z2, and NorthDir picks
 * the side. Both branches keep nodes within the level's LowerEL..UpperEL range on COOR_Y. They
 * then join nearly axis-parallel elements whose two end nodes lie on opposite sides of the band
 * edge. Labels from all SPDFs are gathered into one list.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    public static partial class PlotTools
    {
        /// <summary>
        /// 从谱图的 sReport 中抽取所有与 Plan 设置（level, vSection, mdTbl）匹配的管线，生成立线编号列表
        /// </summary>
        public static List<LINENO_3D> ReturnLINENO_3Ds_Plan(
            List<SPDF> sPDFs,
            Level level,
            VSection vSection,
            ModuleDefineTable mdTbl)
        {
            // Collects the labels from every SPDF; it stays empty if no report has a crossing
            // element.
            List<LINENO_3D> rt = new List<LINENO_3D>();

            if (mdTbl.MainDir == "Z") //X-Y平面立编;
            {
                foreach (var spdf in sPDFs)
                {
                    var sReport = spdf.sReport;
                    // SPDFs without a report give no labels and are not an error.
                    if (sReport == null) continue;

                    // 范围内的管线节点信息
                    var cii_coorR3 = sReport.CII_COOR_TBLs.Where(r => r.COOR_Y >= level.LowerEL && r.COOR_Y <= level.UpperEL
                                          && r.COOR_X >= mdTbl.X1 && r.COOR_X <= mdTbl.X2 && r.COOR_Z >= vSection.LowerVal && r.COOR_Z <= vSection.UpperVal);
                    // cii_coorR3 holds nodes inside the band on Z (LowerVal..UpperVal); cii_coorR
                    // holds nodes below LowerVal. An element only counts when its ends fall one in
                    // each set.
                    var cii_coorR = sReport.CII_COOR_TBLs.Where(r => r.COOR_Y >= level.LowerEL && r.COOR_Y <= level.UpperEL
                                          && r.COOR_X >= mdTbl.X1 && r.COOR_X <= mdTbl.X2 && r.COOR_Z < vSection.LowerVal);
                    // 找出 B 第一个点，小于剖面线的立管;
                    var pipeR1 = from r1 in sReport.CII_EL_TBLs.Where(r => r.EL_REF_VZ.Abs() > 0.99)
                                 join r2 in cii_coorR3 on r1.EL_FROM equals r2.COOR_NODE
                                 select new { r1, r2 };
                    // 找出 B 第二个点;
                    var pipeR2 = from r1 in pipeR1
                                 join r3 in cii_coorR on r1.r1.EL_TO equals r3.COOR_NODE
                                 select new { r1.r1.EL_REF_PSIZE, COOR_REF_PSIZEN = r1.r2.COOR_REF_PSIZEN, r1.r2.COOR_NODE, r1.r2.COOR_X9, r1.r2.COOR_Y9, r1.r2.COOR_Z9, r1.r2.COOR_VH };

                    // 找出 E 第一个点，大于剖面线的立管;
                    var pipeR5 = from r1 in sReport.CII_EL_TBLs.Where(r => r.EL_REF_VZ.Abs() > 0.99)
                                 join r2 in cii_coorR on r1.EL_FROM equals r2.COOR_NODE
                                 select new { r1, r2 };
                    // 找出 E 第二个点;
                    var pipeR6 = from r1 in pipeR5
                                 join r3 in cii_coorR3 on r1.r1.EL_TO equals r3.COOR_NODE
                                 select new { r1.r1.EL_REF_PSIZE, COOR_REF_PSIZEN = r1.r2.COOR_REF_PSIZEN, r1.r2.COOR_NODE, r1.r2.COOR_X9, r1.r2.COOR_Y9, r1.r2.COOR_Z9, r1.r2.COOR_VH };

                    // The anonymous rows compare by value, so Union drops rows whose fields are
                    // all identical. In both joins the fields come from the element's EL_FROM
                    // node.
                    var piperes = pipeR2.Union(pipeR6);

                    foreach (var r in piperes)
                    {
                        // The label is the NPS text of the element size, an inch mark, a dash and
                        // the line number, e.g. 4"-LINE_NO when PSize_NPS gives "4".
                        string lable1 = r.EL_REF_PSIZE.PSize_NPS() + "\"-" + spdf.LINE_NO;
                        // X and Y come from the node's COOR_X9 and COOR_Y9. Z is pinned to the
                        // band's lower edge plus Shift_Z, so with LowerVal = 10 every label sits
                        // at (10 + Shift_Z) before the GPS scaling.
                        LINENO_3D _add1 = new LINENO_3D(r.COOR_X9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS,
                            (vSection.LowerVal + CII_COOR_TBL.Shift_Z) * EL_PRITERO.GPS,
                            mdTbl.MainDir, r.COOR_VH, level.UpperEL9 * EL_PRITERO.GPS, lable1);
                        rt.Add(_add1);
                    }
                }
            }
            else // Y-Z平面立编;
            {
                foreach (var spdf in sPDFs)
                {
                    var sReport = spdf.sReport;
                    if (sReport == null) continue;

                    // 范围内的管线节点信息
                    var cii_coorR3 = sReport.CII_COOR_TBLs.Where(r => r.COOR_Y >= level.LowerEL && r.COOR_Y <= level.UpperEL
                                          && r.COOR_Z >= mdTbl.Z1 && r.COOR_Z <= mdTbl.Z2 && r.COOR_X >= vSection.LowerVal && r.COOR_X <= vSection.UpperVal);
                    // The "outside" set is built in two steps. The Z range is shared, and the X
                    // side is added below from NorthDir.
                    var cii_coorR = sReport.CII_COOR_TBLs.Where(r => r.COOR_Y >= level.LowerEL && r.COOR_Y <= level.UpperEL
                                          && r.COOR_Z >= mdTbl.Z1 && r.COOR_Z <= mdTbl.Z2);
                    // With "-X" the outside nodes lie below LowerVal. Any other NorthDir uses
                    // nodes above UpperVal, so only crossings on that one side of the band are
                    // found.
                    if (mdTbl.NorthDir == "-X")
                    {
                        cii_coorR = cii_coorR.Where(r => r.COOR_X < vSection.LowerVal);
                    }
                    else
                    {
                        cii_coorR = cii_coorR.Where(r => r.COOR_X > vSection.UpperVal);
                    }
                    // 找出 B 第一个点，小于剖面线的立管;
                    var pipeR1 = from r1 in sReport.CII_EL_TBLs.Where(r => r.EL_REF_VX.Abs() > 0.99)
                                 join r2 in cii_coorR3 on r1.EL_FROM equals r2.COOR_NODE
                                 select new { r1, r2 };
                    // 找出 B 第二个点;
                    var pipeR2 = from r1 in pipeR1
                                 join r3 in cii_coorR on r1.r1.EL_TO equals r3.COOR_NODE
                                 select new { r1.r1.EL_REF_PSIZE, COOR_REF_PSIZEN = r1.r2.COOR_REF_PSIZEN, r1.r2.COOR_NODE, r1.r2.COOR_X9, r1.r2.COOR_Y9, r1.r2.COOR_Z9, r1.r2.COOR_VH };

                    // 找出 E 第一个点，大于剖面线的立管;
                    var pipeR5 = from r1 in sReport.CII_EL_TBLs.Where(r => r.EL_REF_VX.Abs() > 0.99)
                                 join r2 in cii_coorR on r1.EL_FROM equals r2.COOR_NODE
                                 select new { r1, r2 };
                    // 找出 E 第二个点;
                    var pipeR6 = from r1 in pipeR5
                                 join r3 in cii_coorR3 on r1.r1.EL_TO equals r3.COOR_NODE
                                 select new { r1.r1.EL_REF_PSIZE, COOR_REF_PSIZEN = r1.r2.COOR_REF_PSIZEN, r1.r2.COOR_NODE, r1.r2.COOR_X9, r1.r2.COOR_Y9, r1.r2.COOR_Z9, r1.r2.COOR_VH };

                    var piperes = pipeR2.Union(pipeR6);

                    double x9 = 0;
                    // The label plane follows the same side that was chosen for cii_coorR, either
                    // LowerVal or UpperVal, each shifted by Shift_X.
                    if (mdTbl.NorthDir == "-X")
                    {
                        x9 = vSection.LowerVal + CII_COOR_TBL.Shift_X;
                    }
                    else
                    {
                        x9 = vSection.UpperVal + CII_COOR_TBL.Shift_X;
                    }
                    foreach (var r in piperes)
                    {
                        string label = r.EL_REF_PSIZE.PSize_NPS() + "\"-" + spdf.LINE_NO;
                        // Unlike the Z branch, Y and Z come from the node and only X is pinned to
                        // the section plane.
                        var _add12 = new LINENO_3D(x9 * EL_PRITERO.GPS, r.COOR_Y9 * EL_PRITERO.GPS, r.COOR_Z9 * EL_PRITERO.GPS,
                                                   mdTbl.MainDir, r.COOR_VH, level.UpperEL9 * EL_PRITERO.GPS, label);
                        rt.Add(_add12);
                    }
                }
            }
            // The order follows the sPDFs list, and within each SPDF the order of the Union.
            return rt;
        }
    }
}

/*
 * Builds the gravity-load table for one tower and drives the PDF preview list.
 * TableFill_LOADS_VG_TBLs takes each selected report that has data and collects loads at
 * restraints and hangers whose nodes lie inside the tower's box. For each point it measures the
 * horizontal bearing and distance from the tower centre, and splits the forces into radial,
 * circumferential and vertical parts. MAX rows then take envelope values from the other cases, and
 * rows at nearly the same bearing and elevation are grouped under one NODE0. The list handlers
 * load the selected PDF into imgPDF and highlight the 3D elements and supports with the same
 * FILE_ID.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Threading;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using HelixToolkit;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using static SPDFViewer.FrmMangeTower;
using System.Xml.Linq;

namespace SPDFViewer
{
    public partial class FrmMangeTower : Window
    {
        #region Load Gravity Functions

        /// <summary>
        /// Rebuilds LOADS_VG_TBLs from scratch for the given tower. Box bounds are exclusive, so a
        /// node lying exactly on X1, X2, Y1, Y2, Z1 or Z2 is left out.
        /// </summary>
        public void TableFill_LOADS_VG_TBLs(TowerDefineTable towerDefineTable)
        {
            Vector3D vec = new Vector3D();
            // Clearing first keeps repeated calls from piling up rows.
            LOADS_VG_TBLs.Clear();
            foreach (var r3 in SelsPDFs.Where(r => r.sReport != null).Select(r => r.sReport))
            {
                // Restraints with a connected node (CNODE > 0) of type 2, 4, 8 or 9 are joined to
                // coordinates that have an empty COOR_VH and lie strictly inside the box. Distinct
                // drops repeated pairs, because anonymous types compare by value.
                var qq = (from r1 in r3.CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 2 || r.REST_TYPE == 4 || r.REST_TYPE == 8 || r.REST_TYPE == 9))
                          join r2 in r3.CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0 && r.COOR_X > towerDefineTable.X1 && r.COOR_X < towerDefineTable.X2 && r.COOR_Y > towerDefineTable.Y1 && r.COOR_Y < towerDefineTable.Y2 && r.COOR_Z > towerDefineTable.Z1 && r.COOR_Z < towerDefineTable.Z2) on r1.REST_NODE equals r2.COOR_NODE
                          select new
                          {
                              r1
                          ,
                              r2
                          }
                          ).Distinct();
                // Insulation comes from elements whose EL_RESAUX equals the restraint's REST_ID. A
                // restraint with no such element yields nothing. One with elements of different
                // thickness gets one entry per thickness, and each entry adds its own load rows.
                var qqx = (from e in qq
                           join r3A in r3.CII_EL_TBLs on e.r1.REST_ID equals r3A.EL_RESAUX
                           select new
                           {
                               SNODE = e.r1.REST_NODE,
                               CNODE = e.r1.REST_CNODE,
                               SNODE_X = e.r2.COOR_X,
                               SNODE_Y = e.r2.COOR_Y,
                               SNODE_Z = e.r2.COOR_Z,
                               INSULTHK = r3A.EL_INSULTHK
                           }
                     ).Distinct();

                foreach (var r1 in qqx)
                {
                    // Both points have Y set to 0, so the vector is horizontal. With the tower
                    // centre at X=0, Z=0 and the node at X=6, Z=8, the vector is (6,0,8) and the
                    // distance is 10.
                    vec = new Point3D(r1.SNODE_X, 0, r1.SNODE_Z) - new Point3D(towerDefineTable.X, 0, towerDefineTable.Z);
                    var dd = vec.Length;
                    // A node on the tower axis gets direction (-1,0,0), so its bearing is 0, while
                    // RadialDis stays 0.
                    if (vec.Length == 0) vec = new Vector3D(-1, 0, 0);

                    vec.Normalize();

                    double São_radial_horizontal_angle_from_North = 0.0;

                    // The bearing is 0 along -X and rises through 90 at -Z, 180 at +X and 270 at
                    // +Z. For example, (-0.7071,0,-0.7071) gives 45 and (0.6,0,0.8) gives
                    // 180+53.13=233.13. Because the vector is a unit vector with Y=0, X==0 means Z
                    // is ±1, and the quadrant branches never divide by a zero X.
                    if (vec.X == 0 && vec.Z < -0.999) São_radial_horizontal_angle_from_North = 90;
                    if (vec.X == 0 && vec.Z > +0.999) São_radial_horizontal_angle_from_North = 270;
                    else if (vec.X < 0 && vec.Z <= 0) { São_radial_horizontal_angle_from_North = Math.Atan(-vec.Z / -vec.X) * 180 / Math.PI; }
                    else if (vec.X > 0 && vec.Z <= 0) { São_radial_horizontal_angle_from_North = 180 - Math.Atan(-vec.Z / vec.X) * 180 / Math.PI; }
                    else if (vec.X > 0 && vec.Z >= 0) { São_radial_horizontal_angle_from_North = 180 + Math.Atan(vec.Z / vec.X) * 180 / Math.PI; }
                    else if (vec.X < 0 && vec.Z >= 0) { São_radial_horizontal_angle_from_North = 360 - Math.Atan(vec.Z / -vec.X) * 180 / Math.PI; }


                    // Each load row at the restraint node becomes one table row. NODE0 starts as
                    // the node itself and may be regrouped at the end.
                    foreach (var r5 in r3.LOADS_TBLs.Where(r => r.NODE == r1.SNODE))
                    {
                        LOADS_VG_TBLs.Add(new LOADS_VG_TBL()
                        {
                            NODE0 = r5.NODE,
                            NODE = r5.NODE,
                            CNODE = r1.CNODE,
                            LCASE_NUM = r5.LCASE_NUM,
                            CASE = r5.CASE,
                            CALCID = r5.CALCID,
                            CALCNAME = r5.CALCNAME,
                            ISONAME = r5.ISONAME,
                            ISO_FID = r5.ISO_FID,
                            LINEAREA = r5.LINEAREA,
                            LINENO = r5.LINENO,
                            INSULTHK = r1.INSULTHK.ToString("0"),
                            NPS0 = r5.NPS,
                            NPS = "-",
                            VRD = new Vector3D(vec.X, vec.Y, vec.Z),
                            NorthDEG = São_radial_horizontal_angle_from_North,
                            RadialDis = dd,
                            FX = r5.FX,
                            FY = r5.FY,
                            FZ = r5.FZ,
                            FY_H = r5.FY_H,
                            FUNITS = r5.FUNITS,
                            C_EL = r5.C_EL
                        });
                    }
                }

                //Hanger

                var qqy = (from r1 in r3.CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 3 || r.REST_TYPE == 14))
                           select new
                           {
                               // Hangers come from restraint types 3 and 14 plus the hanger table.
                               // Union merges identical NODE/CNODE pairs that appear in both
                               // sources.
                               NODE = r1.REST_NODE,
                               CNODE = r1.REST_CNODE
                           })
                              .Union(from r1 in r3.L_HANGERS_TBLs.Where(r => r.CNODE > 0)
                                     select new
                                     {
                                         NODE = r1.NODE,
                                         CNODE = r1.CNODE
                                     }
                              );
                // Unlike the restraint query, this requires a non-empty COOR_VH, still strictly
                // inside the box.
                var qqz = (from r1 in qqy
                           join r2 in r3.CII_COOR_TBLs.Where(r => r.COOR_VH.Length > 0 && r.COOR_X > towerDefineTable.X1 && r.COOR_X < towerDefineTable.X2 && r.COOR_Y > towerDefineTable.Y1 && r.COOR_Y < towerDefineTable.Y2 && r.COOR_Z > towerDefineTable.Z1 && r.COOR_Z < towerDefineTable.Z2) on r1.NODE equals r2.COOR_NODE
                           select new
                           {
                               SNODE = r1.NODE,
                               CNODE = r1.CNODE,
                               SNODE_X = r2.COOR_X,
                               SNODE_Y = r2.COOR_Y,
                               SNODE_Z = r2.COOR_Z
                           }
                         ).Distinct();

                foreach (var r1A in qqz)
                {

                    double INSULTHK = 0.0;
                    string ppap = "_";
                    // The hanger is matched to a PCF segment whose start point (the coordinates of its
                    // SEGM_SNODE) is within 2 in each axis. If there is no such segment, the
                    // hanger is skipped.
                    var r3As = r3.PCF_SEGM_TBLs.Join(r3.CII_COOR_TBLs, r1 => r1.SEGM_SNODE, r2 => r2.COOR_NODE,
                          (r1, r2) => new
                          {
                              NODE0 = r2.COOR_NODE,
                              SNODE_X = r2.COOR_X,
                              SNODE_Y = r2.COOR_Y,
                              SNODE_Z = r2.COOR_Z
                          }
                          ).FirstOrDefault(r => Math.Abs(r.SNODE_X - r1A.SNODE_X) <= 2
                           && Math.Abs(r.SNODE_Y - r1A.SNODE_Y) <= 2
                           && Math.Abs(r.SNODE_Z - r1A.SNODE_Z) <= 2);

                    {
                        if (r3As == null) continue;
                        // This matches an element that ends at the hanger's connected node (CNODE). When none matches, insulation falls back to 0 and NPS to "_".
                        var r3AsUT = r3.CII_EL_TBLs.Where(r => r.EL_TO == r1A.CNODE || r.EL_FROM == r1A.CNODE).
                          OrderByDescending(r => r.EL_OD).FirstOrDefault();
                        // The element may touch CNODE at either end, EL_TO or EL_FROM, and the one
                        // with the largest EL_OD supplies insulation and size. PSize_NPS turns its
                        // EL_REF_PSIZE into NPS text.
                        if (r3AsUT != null) { INSULTHK = r3AsUT.EL_INSULTHK; ppap = r3AsUT.EL_REF_PSIZE.PSize_NPS(); }
                        else { INSULTHK = 0.0; ppap = "_"; }
                    }
                    {
                        // Bearing and distance use the matched segment's start point, not the
                        // hanger's own coordinates, so they can be off by up to 2 in each axis.
                        Vector3D VeC = new Point3D(r3As.SNODE_X, 0, r3As.SNODE_Z) - new Point3D(towerDefineTable.X, 0, towerDefineTable.Z);
                        var dd = VeC.Length;
                        if (VeC.Length == 0) VeC = new Vector3D(-1, 0, 0);
                        VeC.Normalize();

                        double São_radial_horizontal_angle_from_North = 0.0;
                        if (VeC.X == 0 && VeC.Z < -0.999) São_radial_horizontal_angle_from_North = 90;
                        if (VeC.X == 0 && VeC.Z > +0.999) São_radial_horizontal_angle_from_North = 270;
                        else if (VeC.X < 0 && VeC.Z <= 0) { São_radial_horizontal_angle_from_North = Math.Atan(-VeC.Z / -VeC.X) * 180 / Math.PI; }
                        else if (VeC.X > 0 && VeC.Z <= 0) { São_radial_horizontal_angle_from_North = 180 - Math.Atan(-VeC.Z / VeC.X) * 180 / Math.PI; }
                        else if (VeC.X > 0 && VeC.Z >= 0) { São_radial_horizontal_angle_from_North = 180 + Math.Atan(VeC.Z / VeC.X) * 180 / Math.PI; }
                        else if (VeC.X < 0 && VeC.Z >= 0) { São_radial_horizontal_angle_from_North = 360 - Math.Atan(VeC.Z / -VeC.X) * 180 / Math.PI; }


                        // Hanger loads are picked by the hanger's own node (LOADS_TBL rows are per restraint node).
                        foreach (var r5 in r3.LOADS_TBLs.Where(r => r.NODE == r1A.SNODE))
                        {
                            // NODE0 is the matched segment's start node, so hangers that match the
                            // same segment share a NODE0. NPS0 holds the element size and NPS the
                            // load's own size.
                            LOADS_VG_TBLs.Add(new LOADS_VG_TBL()
                            {
                                NODE0 = r3As.NODE0,
                                NODE = r5.NODE,
                                CNODE = r1A.CNODE,
                                LCASE_NUM = r5.LCASE_NUM,
                                CASE = r5.CASE,
                                CALCID = r5.CALCID,
                                CALCNAME = r5.CALCNAME,
                                ISONAME = r5.ISONAME,
                                ISO_FID = r5.ISO_FID,
                                LINEAREA = r5.LINEAREA,
                                LINENO = r5.LINENO,
                                INSULTHK = INSULTHK.ToString("0"),
                                NPS0 = ppap,
                                NPS = r5.NPS,
                                VRD = new Vector3D(VeC.X, VeC.Y, VeC.Z),
                                NorthDEG = São_radial_horizontal_angle_from_North,
                                RadialDis = dd,
                                FX = r5.FX,
                                FY = r5.FY,
                                FZ = r5.FZ,
                                FY_H = r5.FY_H,
                                FUNITS = r5.FUNITS,
                                C_EL = r5.C_EL
                            });
                        }
                    }
                }
            }





            // This loop must run before the MAX loop, which reads FRD and FCD from these rows. FRD
            // is the horizontal force along the radial direction, FCD is the horizontal part
            // across it, and FLD is the size of the vertical force. With VRD (-1,0,0), FX 3, FZ 4
            // and FY -10, the results are FRD 3, FCD sqrt(9+16-9)=4 and FLD 10.
            foreach (var r1 in LOADS_VG_TBLs.Where(r => r.CASE != "MAX"))
            {
                r1.FRD = Math.Abs(Vector3D.DotProduct(r1.VRD, new Vector3D(r1.FX, 0, r1.FZ)));
                // Rounding can make the term under the root slightly negative when the force is
                // almost purely radial; it is then taken as zero.
                r1.FCD = Math.Pow(Math.Max(0.0, Math.Pow(r1.FX, 2) + Math.Pow(r1.FZ, 2) - Math.Pow(r1.FRD, 2)), 0.5);
                r1.FLD = Math.Abs(r1.FY);

            }
            // A MAX row summarises the other cases that share its CALCNAME and NODE.
            foreach (var r3 in LOADS_VG_TBLs.Where(r => r.CASE == "MAX"))
            {
                if (LOADS_VG_TBLs.Where(r => r.CALCNAME == r3.CALCNAME && r.CASE != "MAX" && r.NODE == r3.NODE).Count() > 0)
                {
                    // FRD and FCD take separate maxima, so they can come from different cases.
                    // Cases with FRD/FCD of 3/4 and 5/1 give FRD 5 and FCD 4.
                    r3.FRD = LOADS_VG_TBLs.Where(r => r.CALCNAME == r3.CALCNAME && r.CASE != "MAX" && r.NODE == r3.NODE).Max(r => r.FRD);
                    r3.FCD = LOADS_VG_TBLs.Where(r => r.CALCNAME == r3.CALCNAME && r.CASE != "MAX" && r.NODE == r3.NODE).Max(r => r.FCD);
                    // The vertical value of a MAX row comes from BigABS applied to the max and min
                    // over the non-hydrotest cases of the same calculation and node, or from its own
                    // FY when there are none. Hydrotest load is kept apart in FLD_H.
                    var nonHyd = LOADS_VG_TBLs.Where(r => r.CALCNAME == r3.CALCNAME && r.CASE != "MAX" && !r.CASE.Contains("HYD") && r.NODE == r3.NODE).ToList();
                    r3.FLD = nonHyd.Count > 0 ? MyFunctions.BigABS(nonHyd.Max(r => r.FLD), nonHyd.Min(r => r.FLD)) : Math.Abs(r3.FY);

                    // Only the first hydrotest row is used. With none, FLD_H stays as it was.
                    var rr7h = LOADS_VG_TBLs.Where(r => r.CALCNAME == r3.CALCNAME && r.CASE.Contains("HYD") && r.NODE == r3.NODE).FirstOrDefault();
                    if (rr7h != null)
                    {
                        r3.FLD_H = rr7h.FLD;
                    }
                }
                else
                {
                    // With no other cases to draw on, the MAX row is resolved from its own forces
                    // like any other row, and FLD_H is not set.
                    r3.FRD = Math.Abs(Vector3D.DotProduct(r3.VRD, new Vector3D(r3.FX, 0, r3.FZ)));
                    r3.FCD = Math.Pow(Math.Max(0.0, Math.Pow(r3.FX, 2) + Math.Pow(r3.FZ, 2) - Math.Pow(r3.FRD, 2)), 0.5);
                    r3.FLD = Math.Abs(r3.FY);
                }
            }


            // Every ordered pair of rows is compared, so the cost grows with the square of the row
            // count. When two rows share an ISONAME, have C_EL within 100 and bearings within 1
            // degree, the row with the higher NODE0 takes the lower one. For example, NODE0 30 at
            // 45.9 degrees is relabelled 10 by NODE0 10 at 45.2 degrees when their elevations
            // differ by 50.
            var qq5 = (from r1 in LOADS_VG_TBLs
                       from r2 in LOADS_VG_TBLs
                       where r1.ISONAME == r2.ISONAME
                       && (r1.NODE0 < r2.NODE0
                   && Math.Abs(r1.C_EL - r2.C_EL) < 100
                   && Math.Abs(r1.NorthDEG - r2.NorthDEG) < 1)
                       select new
                       {
                           LOADS_VG = r2,
                           NODE0 = r1.NODE0
                       });

            // ToList works out every pair from the original NODE0 values before any change, so a
            // relabel never feeds into another comparison. When several rows match one row, the
            // last match in list order sets its NODE0.
            foreach (var r in qq5.ToList())
            {

                r.LOADS_VG.NODE0 = r.NODE0;

            }



        #endregion
        }

        /// <summary>
        /// A click toggles between the two PDF views and reloads the selected file. With nothing
        /// selected, the flag does not change.
        /// </summary>
        private void imgPDF_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (lstsPDFs.SelectedItem == null) return;
            isShowStressISO = !isShowStressISO;
            var r = (SPDF)lstsPDFs.SelectedItem;
            SPDF.Loadpdf(imgPDF, r.Path_sPDF, isShowStressISO, r.IsC2ISO, true);
        }

        /// <summary>
        /// Highlighting is cleared first, so only the 3D elements and supports whose FILE_ID
        /// matches the newly selected PDF stay marked.
        /// </summary>
        private void LstsPDFs_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            foreach (var r in EL_3DMs.Where(r => r.IsSelected).ToList()) { r.IsSelected = false; }
            foreach (var r in SUPP_3DMs.Where(r => r.IsSelected).ToList()) { r.IsSelected = false; }

            if (lstsPDFs.SelectedItem != null)
            {
                SPDF r = (SPDF)lstsPDFs.SelectedItem;
                SPDF.Loadpdf(imgPDF, r.Path_sPDF, isShowStressISO, r.IsC2ISO, true);
                foreach (var r3 in EL_3DMs.Where(r1 => r1.FILE_ID == r.FILE_ID))
                {
                    r3.IsSelected = true;
                }
                foreach (var r3 in SUPP_3DMs.Where(r1 => r1.FILE_ID == r.FILE_ID))
                {
                    r3.IsSelected = true;
                }

            }
        
            else
            {
                // With no selection, the preview is emptied and nothing stays highlighted.
                imgPDF.Source = null;
            }
        }

        private void lstsPDFs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
         
        }
    }



}

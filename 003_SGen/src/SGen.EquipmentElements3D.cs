/*
 * Rebuilds the 3D display elements of one piece of equipment from the piping tables.
 * Create_Elements3D_For_Equipment first drops every EL_3D already held under that equipment name.
 * It then gathers the elements of the equipment's segments, each with its end coordinates, bend,
 * rigid and the direction that follows it, and walks them in EL_FROM order. Each element becomes
 * one mesh (an elbow, a flange or valve for flange-tagged rigids, or a straight pipe), which is
 * stored in a new EL_3D's V3D and appended to the shared EL_3Ds list. An offset (trans_x/y/z)
 * carried between loop passes lets an elbow shorten the start of the element drawn after it.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Media;    // Import MediaBrush and its related classes

using System.Data.OleDb;
using Microsoft.WindowsAPICodePack.Dialogs;

using System.Windows;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {


        public void Create_Elements3D_For_Equipment(Equipment equipment, int fILE_ID)
        {
            // Offset left by the last elbow: its tangent length along the next element's
            // direction. The next elbow or pipe starts there, and flange, valve and pipe passes
            // set it back to zero.
            double trans_x = 0;
            double trans_y = 0;
            double trans_z = 0;


            // Library flange and valve sizes are multiplied by this factor: 1/25.4 when lengths
            // are in mm, otherwise 1.
            double conv_to_mm = EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm ? 0.03937007874015748 : 1.000;
            // Constant multiplier applied to every diameter below.
            var scale = 1d;
            // Clearing first lets the method run again for the same equipment without leaving
            // duplicate elements.
            EL_3Ds.RemoveAll(xeg => xeg.EQ_NAME == equipment.EQ_NAME);

            // The equipment's elements are those of its segments (the segments named after it,
            // SEGM_EQ_NAME, and its own SEGM_ID), with coordinates at both ends. Each carries its
            // bend (EL_BENDAUX, a non-zero angle), its rigid (EL_RBAUX) and the direction of the
            // element that starts at its to-node (VX2/VY2/VZ2, 0 with none), which the elbow
            // steps along.
            var eqSegms = new System.Collections.Generic.HashSet<int>(REF_SEGM_TBLs.Where(r => r.SEGM_EQ_NAME == equipment.EQ_NAME).Select(r => r.SEGM_ID)) { equipment.SEGM_ID };
            // The inner joins drop any element that lacks a coordinate row at either end. The
            // elbow offset is carried to the next pass, so the loop depends on this EL_FROM order
            // to put an element right after the one ending at its from-node.
            var CII_EL_TBLMores = (from c in CII_EL_TBLs.Where(x => eqSegms.Contains(x.EL_REF_SEGNO))
                                  join A in CII_COOR_TBLs on c.EL_FROM equals A.COOR_NODE
                                  join B in CII_COOR_TBLs on c.EL_TO equals B.COOR_NODE
                                  let D = c.EL_BENDAUX > 0 ? CII_BEND_TBLs.FirstOrDefault(x => x.BEND_ID == c.EL_BENDAUX && x.BEND_DEG != 0) : null
                                  let E = c.EL_RBAUX > 0 ? CII_RIGID_TBLs.FirstOrDefault(x => x.RIGI_ID == c.EL_RBAUX) : null
                                  let N = CII_EL_TBLs.FirstOrDefault(x => x.EL_FROM == c.EL_TO)
                                  orderby c.EL_FROM
                                  select new
                                  {
                                      EL_TBL = c,
                                      c.EL_FROM,
                                      c.EL_TO,
                                      VX2 = N == null ? 0 : N.EL_REF_VX,
                                      VY2 = N == null ? 0 : N.EL_REF_VY,
                                      VZ2 = N == null ? 0 : N.EL_REF_VZ,
                                      c.EL_REF_LINENO,
                                      c.EL_REF_PIPESPEC,
                                      c.EL_REF_AREA,
                                      c.EL_REF_FID,
                                      c.EL_OD,
                                      BEND = D,
                                      BEND_R = D != null ? D.BEND_R : 0,
                                      BEND_DEG = D != null ? D.BEND_DEG : 0,
                                      RTAG = E != null ? E.RIGI_REF_TAG : null,
                                      RIGI_REF_CONN = E != null ? E.RIGI_REF_CONN : null,
                                  }).ToList();

            foreach (var CII_EL in CII_EL_TBLMores)
            {
                var eL_TBL = CII_EL.EL_TBL;
                // The EL_3D is built from the element row, and its IsElbow, IsRB, SEGM_ID, PT_FROM
                // and PT_TO drive the choices below.
                var eL_3D = new EL_3D(this, eL_TBL);
                eL_3D.EQ_NAME = equipment.EQ_NAME;

                eL_3D.LINE_NO_FULL = CII_EL.EL_REF_LINENO + "-" + CII_EL.EL_REF_PIPESPEC;
                if (CII_EL.EL_REF_AREA != "_")
                {
                    eL_3D.LINE_NO_FULL = CII_EL.EL_REF_AREA + "-" + eL_3D.LINE_NO_FULL;
                }


                eL_3D.FILE_ID = fILE_ID;

                // An elbow is bent only when a following element gives a non-zero direction.
                // Otherwise it falls through to the rigid test and, failing that, is drawn as a
                // straight pipe.
                if (eL_3D.IsElbow && Math.Abs(CII_EL.VX2) + Math.Abs(CII_EL.VY2) + Math.Abs(CII_EL.VZ2)>0)
                {

                    // Elements of the equipment's own segment are gray; those of segments named
                    // after it are blue.
                    eL_3D.DColor = eL_3D.SEGM_ID == equipment.SEGM_ID ? Brushes.Gray : Brushes.Blue;
                    var bend = new MeshElbow3D();
                    // Point1 is pushed forward by the offset of a preceding elbow, so back-to-back
                    // elbows do not overlap.
                    bend.Point1 = Point3D.Add(eL_3D.PT_FROM, new Vector3D(trans_x, trans_y, trans_z));
                    bend.PointB = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);

                    var aTI = CII_EL.BEND;


                    // Tangent length is R·tan(angle/2)·GPS. For R = 100 and 90 degrees, tan 45° =
                    // 1 gives 100 × GPS. It is zero when no bend row with a non-zero angle
                    // matched.
                    double rTO = aTI == null ? 0 : aTI.BEND_R * Math.Tan(0.5 * CII_EL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;

                    // PointA is the tangent point on the incoming leg, rTO back from the bend node
                    // along this element's direction.
                    bend.PointA = Point3D.Add(bend.PointB, -rTO * new Vector3D(
                        eL_3D.EL_TBL.EL_REF_VX,
                        eL_3D.EL_TBL.EL_REF_VY,
                        eL_3D.EL_TBL.EL_REF_VZ
                        ));


                    // Point2 lies rTO along the next element's direction, and the same vector is
                    // kept as the offset for the next pass.
                    trans_x = rTO * CII_EL.VX2;
                    trans_y = rTO * CII_EL.VY2;
                    trans_z = rTO * CII_EL.VZ2;


                    bend.Point2 = Point3D.Add(bend.PointB, new Vector3D(trans_x, trans_y, trans_z));

                    // Arc centre computed from the two tangent points and the bend node.
                    bend.PointC = RalleTro.Tools.MyFunctions.Get_Bend_Centre_PT(bend.PointA, bend.Point2, bend.PointB);
                    bend.Diameter = CII_EL.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;

                    bend.Fill = eL_3D.DColor;
                    bend.Create();
                    eL_3D.V3D = bend;


                }
                else
                if (eL_3D.IsRB == true && CII_EL.RTAG == "FLG")
                {

                    eL_3D.DColor = eL_3D.SEGM_ID == equipment.SEGM_ID ? Brushes.Gray : Brushes.Green;
                    
                    // Flange size comes from a weld-neck (W) flange library row matched by the size
                    // of the rigid at this element's EL_TO node. Without a match the element is
                    // drawn as a valve.
                    var rIG = (from CII_RIGID_TBL in CII_RIGID_TBLs
                               where CII_RIGID_TBL.RIGI_REF_NODE == eL_3D.EL_TO
                               join bData in (from xr in LIB_RB_TBL.DB_RB_TBLs where xr.RB_TAG == "FLG" && xr.RB_CONN == "W" select xr) on CII_RIGID_TBL.RIGI_REF_PSIZE equals bData.RB_PSIZE
                               select new {CII_RIGID_TBL.RIGI_REF_CONN, CII_RIGID_TBL.RIGI_REF_NODE, FThk = (bData.RB_REF3 ?? 0) * conv_to_mm, DIA3 = bData.RB_OD * conv_to_mm }).FirstOrDefault();

                    // Both sizes are library values times conv_to_mm, and FThk is 0 when RB_REF3
                    // is null.
                    if (rIG != null)
                    {
                        var fLANGE = new MeshFlange3D();
                        var dist = eL_3D.PT_FROM.DistanceTo(eL_3D.PT_TO);
                        if (eL_3D.EL_TO == rIG.RIGI_REF_NODE)
                        {
                            fLANGE.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                            fLANGE.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                        }
                        else
                        {
                            fLANGE.Point1 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                            fLANGE.Point2 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                        }

                        // PointC is (FThk·Point1 + (dist − FThk)·Point2)/dist, which sits FThk
                        // from Point2 toward Point1. For dist 100 and FThk 20 it lies 20 from
                        // Point2 and 80 from Point1. An element no longer than the thickness puts
                        // PointC on Point2.
                        if (dist > rIG.FThk * EL_PRITERO.GPS) fLANGE.PointC = Point3D.Add(fLANGE.Point1.Multiply(rIG.FThk * EL_PRITERO.GPS), fLANGE.Point2.Multiply(dist - rIG.FThk * EL_PRITERO.GPS).ToVector3D()).Multiply(1 / dist);
                        else fLANGE.PointC = fLANGE.Point2;

                        fLANGE.Diameter1 = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * scale;
                        // The middle diameter lies a third of the way from pipe OD to flange OD:
                        // OD 100 and DIA3 220 give 140.
                        fLANGE.Diameter2 = ((2 * eL_3D.EL_TBL.EL_OD + rIG.DIA3) / 3) * EL_PRITERO.GPS * scale;
                        fLANGE.Diameter3 = rIG.DIA3 * EL_PRITERO.GPS * scale;

                       
                        fLANGE.Conn = rIG.RIGI_REF_CONN;
                        fLANGE.Fill = eL_3D.DColor;
                        fLANGE.Create();
                        eL_3D.V3D = fLANGE;





                    }
                    else
                    {
                        // The fallback valve spans the whole element from PT_FROM to PT_TO.
                        var val = new MeshValve3D();
                        val.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                        val.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                        var valve_rb = (from CII_RIGID_TBL in CII_RIGID_TBLs
                                        where CII_RIGID_TBL.RIGI_REF_NODE == eL_3D.EL_TO
                                        join bData in (from xr in LIB_RB_TBL.DB_RB_TBLs where xr.RB_TAG == "VLV" select xr) on CII_RIGID_TBL.RIGI_REF_PSIZE equals bData.RB_PSIZE
                                        select new { DIA3 = bData.RB_OD * conv_to_mm }).FirstOrDefault();

                        // Diameter comes from a VLV library row of the same pipe size, or is twice
                        // the pipe OD when none matches.
                        if (valve_rb != null)
                        {
                            val.Diameter = valve_rb.DIA3 * EL_PRITERO.GPS * scale;
                        }
                        else
                        {
                            val.Diameter = eL_3D.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * scale;
                        }

                        val.Fill = eL_3D.DColor;
                        val.Create();
                        eL_3D.V3D = val;

                        // The first rigid at the EL_TO node is retagged VLV unless it is FLG, and
                        // the change stays in the shared CII_RIGID_TBLs row.
                        var aTI = (from CII_RIGID_TBL in CII_RIGID_TBLs
                                   where CII_RIGID_TBL.RIGI_REF_NODE == eL_3D.EL_TO
                                   select CII_RIGID_TBL).FirstOrDefault<CII_RIGID_TBL>();
                        if (aTI != null) {
                            if (aTI.RIGI_REF_TAG != "FLG") aTI.RIGI_REF_TAG = "VLV";
                        }



                        
                    }

                    // Flanges and valves take no elbow offset and pass none on.
                    trans_x = 0;
                    trans_y = 0;
                    trans_z = 0;
                }
                else
                {
                    eL_3D.DColor = eL_3D.SEGM_ID == equipment.SEGM_ID ? Brushes.Gray : Brushes.Blue;
                    var pipe3D = new MeshPipe3D();
                    // The pipe starts past the tangent point of a preceding elbow, if there is
                    // one.
                    pipe3D.Point1 = new Point3D(eL_3D.PT_FROM.X + trans_x, eL_3D.PT_FROM.Y + trans_y, eL_3D.PT_FROM.Z + trans_z);
                    pipe3D.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);

                    pipe3D.Fill = eL_3D.DColor;  

                    double OD = 0;
                    // When EL_REF_FID is -101 the stored OD is replaced by a fixed value: 1 in mm
                    // units, otherwise 25.40.
                    if (CII_EL.EL_REF_FID != -101)
                    {
                        OD = CII_EL.EL_OD;
                    }
                    else
                    {
                        if (EL_PRITERO.UNIT_L == RalleTro.Tools.Unit_Ls.mm) OD = 1;
                        else OD = 25.40;
                    }

                    pipe3D.Diameter = OD * EL_PRITERO.GPS * scale;


                    pipe3D.Create();
                    eL_3D.V3D = pipe3D;

                    // The offset has been used, and clearing it keeps it from shifting later
                    // elements.
                    trans_x = 0;
                    trans_y = 0;
                    trans_z = 0;

                }


                // Add EL_3Ds
                EL_3Ds.Add(eL_3D);


            }
        }

      




    }
}

/*
 * Builds the 3D piping model for a stress report by turning each selected element row into an
 * EL_PRITERO object that carries a colour, a mesh and descriptive text, and storing it in
 * sReport.EL_3DMs. One ordered pass over the element ids picks a colour from the report flags and
 * the element kind. It then builds an elbow, flange, valve, expansion joint, reducer or pipe mesh.
 * Offsets carried between iterations trim the straight element that follows a bend by the bend's
 * tangent length. Later passes fill NPS, elevation, schedule and material text, and the project
 * spec values are applied last.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    /// <summary>
    /// PlotTools
    /// </summary>
    public static partial class PlotTools
    {
        #region Fields

        #endregion Fields

        #region Methods

        public static void Create_Elements3D_sReport(SReport _sReport, SPDF sPDF, bool isLastestsReport, List<REF_FILES_TBL> rEF_FILES_TBLs,
            List<int> eL_IDs, List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs,
            bool isForSGenReference = false, bool isAreaKey = false, bool isPipeSpecKey = false)
        {
            var nODES_Continued = new List<int>();
            // The explicit report wins over the one held by sPDF. If both are null, the method
            // returns at the null check further down.
            var sReport = _sReport != null ? _sReport : sPDF?.sReport;

            if (sPDF != null)
            {
                if (sPDF.sReport != null && sPDF.sReport.CONTINUATION_TBLs.Count() > 0)
                {
                    // Continued nodes come from the report's own continuation rows when it has
                    // any; otherwise the list already held by sPDF is used.
                    nODES_Continued = sPDF.sReport.CONTINUATION_TBLs.Select(t => t.CO_NODE).ToList();
                }
                else
                {
                    nODES_Continued = sPDF.NODES_Continued;
                }
            }

            // These offsets are shared across loop iterations. An elbow or the bend lookup sets
            // them, and the next straight element adds them to its start point, so its start moves
            // off the bend's corner point.
            double x_offset = 0.0;
            double y_offset = 0.0;
            double z_offset = 0.0;
            // The model list is emptied before the null and empty checks below, so a report with
            // no element rows ends up with an empty EL_3DMs rather than stale models.
            sReport?.EL_3DMs.Clear();

            // The shared maximum pipe OD is refreshed only when a report is passed in explicitly,
            // not when it comes from sPDF.
            if (_sReport != null)
                EL_PRITERO.UpdateMaxPipeOD(_sReport.CII_EL_TBLs);
            double conv_to_mm = EL_PRITERO.UNIT_L == Unit_Ls.MM ? 0.03937007874015748 : 1.0;
            #region Element3D
            // Every mesh diameter below is multiplied by this factor. It is 1.2 for an older
            // report or a reference overlay, which draws those outlines slightly thicker, and 1.0
            // for the latest report drawn normally.
            double regionLineWidth = !isLastestsReport || isForSGenReference ? 1.2 : 1.0;

            // Transparency level passed to ApplyTranspancy for the gray and pink brushes.
            double alpha = 50;

            if (sReport == null || sReport.CII_EL_TBLs == null || sReport.CII_EL_TBLs.Count() == 0)
                return;

            // A null id list means draw every element. When the caller passes a list, the
            // RemoveAll below edits that same list in place.
            if (eL_IDs == null)
                eL_IDs = sReport.CII_EL_TBLs.Select(t => t.EL_ID).ToList();

            var eL_IDs_toBend_atSplit = sReport.CII_EL_TBLs.Where(t => t.EL_ISREDTOBEND).Select(t => t.EL_ID).ToList();
            // Elements flagged EL_ISREDTOBEND with both EL_REDDN and EL_REDEQDN equal to zero are
            // split pieces beside a bend. This deferred query is re-evaluated each time Count or
            // Contains runs on it.
            var eL_IDs_fromBend_atSplit = sReport.CII_EL_TBLs.Where(t => t.EL_ISREDTOBEND && t.EL_REDDN == 0 && t.EL_REDEQDN == 0).Select(t => t.EL_ID);
            if (eL_IDs_fromBend_atSplit.Count() > 0)
            {
                // Split pieces are dropped from drawing. The elbow step later clears the carried
                // offset when its following element is one of these, so the trim is not passed on.
                eL_IDs.RemoveAll(t => eL_IDs_fromBend_atSplit.Contains(t));
            }

            // Bend rows are limited to elements still in the drawing list. Each is paired with the
            // element that follows it, so NEXT_EL_ID is the id of the element after the bend.
            var _cII_BEND_TBLs = from b in sReport.CII_BEND_TBLs.Where(t => eL_IDs.Contains(t.EL_ID))
                                 join el in sReport.CII_EL_TBLs on b.EL_ID + 1 equals el.EL_ID
                                 select new
                                 {
                                     BEND_TBL = b,
                                     NEXT_EL_ID = el.EL_ID,
                                 };

            // Elements are walked in ascending EL_ID because the offset carried from one iteration
            // to the next assumes the following element comes right after the elbow.
            foreach (var eL_TBL in sReport.CII_EL_TBLs
                                    .Where(t => eL_IDs.Contains(t.EL_ID))
                                    .OrderBy(t => t.EL_ID)
                    )
            {
                // The constructor gets this element's row, a new list built from the coordinate
                // rows, the rigid rows and the reference files.
                var eL_3D = new EL_PRITERO(
                    sReport.CII_EL_TBLs.First(t => t.EL_ID == eL_TBL.EL_ID),
                    sReport.CII_COOR_TBLs.Select(t => t).ToList(),
                    sReport.CII_RIGID_TBLs, rEF_FILES_TBLs);
                eL_3D.sPDF = sPDF;

                // When this element directly follows a bend row (bend EL_ID + 1), its start is
                // trimmed by the tangent length R·tan(θ/2)·GPS along its own direction vector. For
                // example, R = 100 and θ = 90° give tan 45° = 1, so len = 100·GPS.
                var _cII_BEND_TBL = _cII_BEND_TBLs.FirstOrDefault(t => t.NEXT_EL_ID == eL_TBL.EL_ID);
                if (_cII_BEND_TBL != null)
                {
                    double len = _cII_BEND_TBL.BEND_TBL.BEND_R * Math.Tan(0.5 * _cII_BEND_TBL.BEND_TBL.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                    x_offset = len * eL_TBL.EL_REF_VX;
                    y_offset = len * eL_TBL.EL_REF_VY;
                    z_offset = len * eL_TBL.EL_REF_VZ;
                }

                // Colour rule: a non-latest report is translucent gray; a latest report drawn for
                // SGen reference is translucent pink. Otherwise expansion joints are orange, rigid
                // non-equipment green, equipment purple, jacketed pipe aqua and the rest blue. The
                // expansion-joint check comes first, so it wins over the others.
                if (eL_3D.IsExpJont)
                {
                    if (isLastestsReport)
                    {
                        if (isForSGenReference)
                            eL_3D.DColor = System.Windows.Media.Brushes.Pink.ApplyTranspancy(alpha);
                        else
                            eL_3D.DColor = System.Windows.Media.Brushes.Orange;
                    }
                    else
                    {
                        eL_3D.DColor = System.Windows.Media.Brushes.Gray.ApplyTranspancy(alpha);
                    }
                }
                else if (eL_3D.IsRB && !eL_3D.IsEquipment)
                {
                    if (isLastestsReport)
                    {
                        if (isForSGenReference)
                            eL_3D.DColor = System.Windows.Media.Brushes.Pink.ApplyTranspancy(alpha);
                        else
                            eL_3D.DColor = System.Windows.Media.Brushes.Green;
                    }
                    else
                    {
                        eL_3D.DColor = System.Windows.Media.Brushes.Gray.ApplyTranspancy(alpha);
                    }
                }
                else if (eL_3D.IsEquipment)
                {
                    if (isLastestsReport)
                    {
                        if (isForSGenReference)
                            eL_3D.DColor = System.Windows.Media.Brushes.Pink.ApplyTranspancy(alpha);
                        else
                            eL_3D.DColor = System.Windows.Media.Brushes.Purple;
                    }
                    else
                    {
                        eL_3D.DColor = System.Windows.Media.Brushes.Gray.ApplyTranspancy(alpha);
                    }
                }
                else
                {
                    if (isLastestsReport)
                    {
                        if (isForSGenReference)
                            eL_3D.DColor = System.Windows.Media.Brushes.Pink.ApplyTranspancy(alpha);
                        else
                        {
                            if (eL_3D.EL_TBL.EL_ISJACKET)
                                eL_3D.DColor = System.Windows.Media.Brushes.Aqua;
                            else
                                eL_3D.DColor = System.Windows.Media.Brushes.Blue;
                        }
                    }
                    else
                    {
                        eL_3D.DColor = System.Windows.Media.Brushes.Gray.ApplyTranspancy(alpha);
                    }
                }

                // An elbow runs from its start, shifted by any carried offset, to PointB, the
                // corner at PT_TO. PointA steps back from the corner along this element's
                // direction, and Point2 steps forward along the next element's direction. Both
                // steps use the tangent length, and PointC is the bend centre found from these
                // three points.
                if (eL_3D.IsElbow)
                {
                    var elbow = new MeshElbow3D();
                    elbow.Point1 = eL_3D.PT_FROM + new Vector3D(x_offset, y_offset, z_offset);
                    elbow.PointB = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                    // The bend row is matched by EL_ID equal to this element's EL_INDEX; without
                    // one the elbow is drawn as a straight pipe below.
                    var cII_BEND_TBL = sReport.CII_BEND_TBLs.Where(j => (j.EL_ID == eL_3D.EL_INDEX)).FirstOrDefault();


                    if (cII_BEND_TBL != null)
                    {
                        // For example, R = 50 and θ = 90° give len = 50·tan 45°·GPS = 50·GPS, so
                        // PointA and Point2 each sit 50·GPS from the corner.
                        var len = cII_BEND_TBL.BEND_R * Math.Tan(0.5 * cII_BEND_TBL.BEND_DEG * Math.PI / 180.0) * EL_PRITERO.GPS;
                        elbow.PointA = Point3D.Add(elbow.PointB, -len * new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ));

                        // First throws when no element with EL_INDEX + 1 exists, so an elbow with
                        // a bend row needs a following element row.
                        CII_EL_TBL next_eL_TBL = sReport.CII_EL_TBLs.Where(j => (j.EL_ID == (eL_3D.EL_INDEX + 1))).First();
                        // These values are left set on purpose: besides placing Point2, they trim
                        // the start of the next straight element drawn in the following iteration.
                        x_offset = len * next_eL_TBL.EL_REF_VX;
                        y_offset = len * next_eL_TBL.EL_REF_VY;
                        z_offset = len * next_eL_TBL.EL_REF_VZ;
                        elbow.Point2 = elbow.PointB + new Vector3D(x_offset, y_offset, z_offset);
                        elbow.PointC = MyFunctions.Get_Bend_Centre_PT(elbow.PointA, elbow.Point2, elbow.PointB);

                        elbow.Diameter = eL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                        elbow.Fill = eL_3D.DColor;
                        elbow.Create();
                        eL_3D.V3D = elbow;
                        // When the next element is a dropped split piece, the trim is cancelled so
                        // the element after it starts at its own PT_FROM.
                        if (eL_IDs_fromBend_atSplit.Contains<int>(next_eL_TBL.EL_ID))
                        {
                            x_offset = 0.0;
                            y_offset = 0.0;
                            z_offset = 0.0;
                        }

                    }
                    else
                    {
                        // Fallback for an elbow without a bend row: a straight pipe that still
                        // takes the carried start offset, after which the offset is cleared.
                        var pipe = new MeshPipe3D();
                        pipe.Point1 = new Point3D(eL_3D.PT_FROM.X + x_offset, eL_3D.PT_FROM.Y + y_offset, eL_3D.PT_FROM.Z + z_offset);
                        pipe.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                        pipe.Fill = eL_3D.DColor;
                        pipe.Diameter = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                        pipe.Create();
                        eL_3D.V3D = pipe;
                        x_offset = 0.0;
                        y_offset = 0.0;
                        z_offset = 0.0;

                    }
                }
                else
                {
                    // Every non-elbow branch ends by clearing the offsets, so only the element
                    // right after an elbow is trimmed.
                    if (eL_3D.IsExpJont)
                    {
                        // An expansion joint uses the raw from and to points, ignoring any carried
                        // offset, at the element OD.
                        var expJoint = new MeshExpJoint3D(new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z),
                            new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z), eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth);
                        expJoint.Fill = eL_3D.DColor;
                        expJoint.Create();
                        eL_3D.V3D = expJoint;
                    }
                    else if (eL_3D.IsRB)
                    {
                        if (eL_3D.IsFlange)
                        {
                            // The rigid rows for this element are joined to the rigid library on
                            // name and index to get the flange thickness and DIA3. Only the first
                            // match is used.
                            var dB_RB_TBL1 = (from i in sReport.CII_RIGID_TBLs.Where(t => t.ID == eL_TBL.EL_ID)
                                              join j in LIB_RB_TBL.DB_RB_TBLs
                                              on new { RIGI_REF = i.RIGI_REF, RIGI_REF_NO = i.RIGI_REF_NO, }
                                              equals new { RIGI_REF = j.RIGI_NAME, RIGI_REF_NO = j.RIGI_INDEX, }
                                              select new
                                              {
                                                  RIGI_REF_CONN = i.RIGI_REF_CONN,
                                                  RIGI_REF_NODE = i.RIGI_REF_NODE,
                                                  FThk = j.FThk,
                                                  DIA3 = j.DIA3,
                                              }).FirstOrDefault();
                            if (dB_RB_TBL1 != null)
                            {
                                var expJoint = new MeshFlange3D();
                                double len1 = eL_3D.PT_FROM.DistanceTo(eL_3D.PT_TO);
                                // When the element's TO node is the rigid reference node, Point1
                                // is the FROM end and Point2 the TO end. Otherwise the ends are
                                // swapped, so the mesh faces the other way.
                                if (eL_3D.EL_TO == dB_RB_TBL1.RIGI_REF_NODE)
                                {
                                    //optimize geometry with varying connection directions
                                    expJoint.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                                    expJoint.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                                }
                                else
                                {
                                    expJoint.Point1 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                                    expJoint.Point2 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                                }
                                // PointC is a weighted blend of the ends, (Point1·FThk +
                                // Point2·(len1 − FThk)) / len1 with FThk scaled by GPS. For len1 =
                                // 10 and scaled FThk = 2, this gives 0.2·Point1 + 0.8·Point2,
                                // which is 2 units from Point2. When the element is no longer than
                                // that thickness, PointC falls back onto Point1.
                                if (len1 > dB_RB_TBL1.FThk * EL_PRITERO.GPS)
                                {
                                    expJoint.PointC =
                                    Point3D.Add(expJoint.Point1.Multiply(dB_RB_TBL1.FThk * EL_PRITERO.GPS), expJoint.Point2.Multiply(len1 - dB_RB_TBL1.FThk * EL_PRITERO.GPS).ToVector3D()).Multiply(1 / len1);
                                }
                                else
                                {
                                    expJoint.PointC = expJoint.Point1;
                                }
                                expJoint.Diameter1 = eL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                                // The middle diameter is one third of the way from the element OD
                                // to DIA3. For example, OD = 100 and DIA3 = 160 give (200 + 160) /
                                // 3 = 120 before scaling.
                                expJoint.Diameter2 = (2 * eL_TBL.EL_OD + dB_RB_TBL1.DIA3) / 3 * EL_PRITERO.GPS * regionLineWidth;
                                expJoint.Diameter3 = dB_RB_TBL1.DIA3 * EL_PRITERO.GPS * regionLineWidth;
                                expJoint.Conn = dB_RB_TBL1.RIGI_REF_CONN;
                                expJoint.Fill = eL_3D.DColor;
                                expJoint.Create();
                                eL_3D.V3D = expJoint;
                            }
                            else
                            {
                                // When a flange has no library match it is drawn as a valve. DIA3
                                // is used if the lookup finds one, else twice the element OD.
                                var expJoint = new MeshValve3D();
                                expJoint.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                                expJoint.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                                var dB_RB_TBL2 = (from i in sReport.CII_RIGID_TBLs.Where(t => t.ID == eL_TBL.EL_ID)
                                                  join j in LIB_RB_TBL.DB_RB_TBLs
                                                  on new { RIGI_REF = i.RIGI_REF, RIGI_REF_NO = i.RIGI_REF_NO, }
                                                  equals new { RIGI_REF = j.RIGI_NAME, RIGI_REF_NO = j.RIGI_INDEX, }
                                                  select new
                                                  {
                                                      DIA3 = j.DIA3,
                                                  }).FirstOrDefault();
                                if (dB_RB_TBL2 != null)
                                {
                                    expJoint.Diameter = dB_RB_TBL2.DIA3 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                else
                                {
                                    expJoint.Diameter = eL_3D.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                expJoint.Fill = eL_3D.DColor;
                                expJoint.Create();
                                eL_3D.V3D = expJoint;
                                // The rigid row whose RIGI_REF_NO equals this element's index is
                                // retagged "VLV" unless it is already "FLG". This writes to the
                                // rigid row objects that the element model holds.
                                var rigi = eL_3D.CII_RIGID_TBLs.Where(j => (j.RIGI_REF_NO == eL_3D.EL_INDEX)).FirstOrDefault();
                                if (rigi != null)
                                    if (rigi.RIGI_REF_TAG != "FLG")
                                        rigi.RIGI_REF_TAG = "VLV";
                            }
                        }
                        else
                        {
                            // First throws when the element has no rigid row. A positive RGID_TEMP
                            // draws a valve; otherwise a thin pipe is drawn.
                            if (sReport.CII_RIGID_TBLs.Where(t => t.ID == eL_TBL.EL_ID).Select(t => t.RGID_TEMP).First() > 0.0)
                            {
                                var expJoint = new MeshValve3D();
                                expJoint.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                                expJoint.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                                var dB_RB_TBL3 = (from i in sReport.CII_RIGID_TBLs.Where(t => t.ID == eL_TBL.EL_ID)
                                                  join j in LIB_RB_TBL.DB_RB_TBLs
                                                  on new { RIGI_REF = i.RIGI_REF, RIGI_REF_NO = i.RIGI_REF_NO, }
                                                  equals new { RIGI_REF = j.RIGI_NAME, RIGI_REF_NO = j.RIGI_INDEX, }
                                                  select new
                                                  {
                                                      DIA3 = j.DIA3,
                                                      RIGI_NAME = j.RIGI_NAME,
                                                      RIGI_INDEX = j.RIGI_INDEX,
                                                  }).FirstOrDefault();
                                if (dB_RB_TBL3 != null)
                                {
                                    expJoint.Diameter = dB_RB_TBL3.DIA3 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                else
                                {
                                    expJoint.Diameter = eL_3D.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                expJoint.Fill = eL_3D.DColor;
                                expJoint.Create();
                                eL_3D.V3D = expJoint;
                            }
                            else
                            {
                                var pipe = new MeshPipe3D();
                                pipe.Point1 = new Point3D(eL_3D.PT_FROM.X + x_offset, eL_3D.PT_FROM.Y + y_offset, eL_3D.PT_FROM.Z + z_offset);
                                pipe.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                                pipe.Fill = eL_3D.DColor;
                                // The thin rigid pipe gets a fixed diameter instead of the element
                                // OD: 0.5 when lengths are in MM and 12.7 otherwise, each scaled
                                // by GPS and the width factor.
                                if (EL_PRITERO.UNIT_L == Unit_Ls.MM)
                                {
                                    pipe.Diameter = 0.5 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                else
                                {
                                    pipe.Diameter = 12.7 * EL_PRITERO.GPS * regionLineWidth;
                                }
                                pipe.Create();
                                eL_3D.V3D = pipe;
                            }
                        }
                    }
                    else
                    {
                        if (eL_3D.IsReducer)
                        {
                            // A reducer runs from the element OD at Point1 to a second diameter
                            // that is taken from the following element or from reducer input data.
                            var reducer = new MeshReducer3D();
                            reducer.Point1 = new Point3D(eL_3D.PT_FROM.X, eL_3D.PT_FROM.Y, eL_3D.PT_FROM.Z);
                            reducer.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                            var nextEL_TBL = sReport.CII_EL_TBLs.Where(j => (j.EL_ID == eL_3D.EL_INDEX + 1)).FirstOrDefault();
                            reducer.Diameter1 = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;

                            var _nextEL_TBL = sReport.CII_EL_TBLs.Where(t => t.EL_ID == eL_3D.EL_INDEX + 1).FirstOrDefault();
                            if (_nextEL_TBL == null)
                            {
                                _nextEL_TBL = sReport.CII_EL_TBLs.Where(t => t.EL_ID == eL_3D.EL_INDEX + 1).FirstOrDefault();
                            }
                            // A following element with EL_REDAUX of 0 supplies the outlet OD. The
                            // else-if holds when EL_REDAUX is positive or there is no following
                            // element, since && binds tighter than ||, so the final else is
                            // reached only for a negative EL_REDAUX.
                            if (_nextEL_TBL != null && _nextEL_TBL.EL_REDAUX == 0)
                            {
                                reducer.Diameter2 = _nextEL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                            }
                            else if (_nextEL_TBL != null && _nextEL_TBL.EL_REDAUX > 0 || _nextEL_TBL == null)
                            {
                                // First throws when this element has no coordinate row. An
                                // EL_REDINPUT of -1 means no entered size, so the outlet falls
                                // back to the next element's OD, or to this element's OD when
                                // there is none.
                                var EL_REDINPUT = sReport.CII_COOR_TBLs.Where(j => j.EL_ID == eL_3D.EL_INDEX).Select(j => j.EL_REDINPUT).First();

                                if (EL_REDINPUT != -1)
                                {
                                    // The entered size is formatted to four decimals and passed
                                    // through the OD extension for the current length unit before
                                    // it is scaled.
                                    reducer.Diameter2 = EL_REDINPUT.ToString("0.0000").OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS * regionLineWidth;
                                }
                                else
                                {
                                    if (_nextEL_TBL != null)
                                    {
                                        reducer.Diameter2 = _nextEL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                                    }
                                    else
                                    {
                                        reducer.Diameter2 = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                                    }
                                }
                            }
                            else
                                reducer.Diameter2 = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                            reducer.Fill = eL_3D.DColor;
                            // The end-face normal follows the next element's direction. It is
                            // negated when its dot product with this element's direction is below
                            // -0.5; for example, exactly opposite unit vectors give -1 and are
                            // flipped. Without a usable next element, the reducer's own direction
                            // is used.
                            if (nextEL_TBL != null && nextEL_TBL.EL_REDAUX == 0)
                            {
                                reducer.NVector = new Vector3D(nextEL_TBL.EL_REF_VX, nextEL_TBL.EL_REF_VY, nextEL_TBL.EL_REF_VZ);
                                if (Vector3D.DotProduct(
                                    new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ),
                                    reducer.NVector) < -0.5)
                                {
                                    reducer.NVector.Negate();
                                }
                            }
                            else if (_nextEL_TBL != null && _nextEL_TBL.EL_REDAUX == 0)
                            {
                                reducer.NVector = new Vector3D(_nextEL_TBL.EL_REF_VX, _nextEL_TBL.EL_REF_VY, _nextEL_TBL.EL_REF_VZ);
                                if (Vector3D.DotProduct(
                                    new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ),
                                    reducer.NVector) < -0.5)
                                {
                                    reducer.NVector.Negate();
                                }
                            }
                            else
                                reducer.NVector = new Vector3D(eL_3D.EL_TBL.EL_REF_VX, eL_3D.EL_TBL.EL_REF_VY, eL_3D.EL_TBL.EL_REF_VZ);
                            reducer.Create();
                            eL_3D.V3D = reducer;
                        }
                        else
                        {
                            // A plain pipe at the element OD, with its start moved by any offset
                            // carried from a preceding elbow.
                            var pipe = new MeshPipe3D();
                            pipe.Point1 = new Point3D(eL_3D.PT_FROM.X + x_offset, eL_3D.PT_FROM.Y + y_offset, eL_3D.PT_FROM.Z + z_offset);
                            pipe.Point2 = new Point3D(eL_3D.PT_TO.X, eL_3D.PT_TO.Y, eL_3D.PT_TO.Z);
                            pipe.Fill = eL_3D.DColor;
                            pipe.Diameter = eL_3D.EL_TBL.EL_OD * EL_PRITERO.GPS * regionLineWidth;
                            pipe.Create();
                            eL_3D.V3D = pipe;
                        }
                    }
                    x_offset = 0.0;
                    y_offset = 0.0;
                    z_offset = 0.0;
                }
                // Every element model is added in EL_ID order, whatever mesh branch it took.
                sReport.EL_3DMs.Add(eL_3D);
            }

            #region Descriptive fields

            // NPS text is filled once per distinct PSize for models that have none, and an inch
            // mark is appended to the converted size.
            foreach (var r3_1 in sReport.EL_3DMs.Where(t => t.NPS == null).Select(t => t.PSize).Distinct())
            {
                foreach (var eL_3D in sReport.EL_3DMs.Where(t => t.NPS == null && t.PSize == r3_1))
                {
                    eL_3D.NPS = r3_1.PSize_NPS() + "\"";
                }
            }

            // ELEV is filled once per distinct Y, rescaled by 1/GPS, for every model without an
            // ELEV value.
            foreach (var r3_1 in sReport.EL_3DMs.Where(t => t.ELEV == null).Select(t => t.Y).Distinct())
            {
                // Each Y value is divided by GPS and followed by the report's coordinate unit in
                // lower case.
                foreach (var eL_3D in sReport.EL_3DMs.Where(t => t.ELEV == null && t.Y == r3_1))
                {
                    eL_3D.ELEV = ((r3_1) * 1 / EL_PRITERO.GPS).ToString() + " " + sReport.COOR_UNIT_L.ToString().ToLower();
                }
            }

            // The outer loop walks the distinct OD, thickness, size and NPS groups. The inner
            // filter matches only size and thickness, so when one size and thickness pair appears
            // with more than one NPS, the first group reached sets the text.
            foreach (var r4_1 in sReport.EL_3DMs.Select(t => new
            {
                EL_OD = t.EL_TBL.EL_OD,
                EL_THK = t.EL_TBL.EL_THK,
                EL_REF_PSIZE = t.EL_TBL.EL_REF_PSIZE,
                NPS = t.NPS,
            }).Distinct())
            {
                // Schedule is set per element by reference pipe size and wall thickness. A size of
                // "-1" or one containing a parenthesis gets the raw thickness plus unit instead of
                // a schedule name.
                foreach (var eL_3D in sReport.EL_3DMs.Where(t => t.EL_REF_PSCH == null && t.EL_TBL != null && t.EL_TBL.EL_REF_PSIZE == r4_1.EL_REF_PSIZE && t.EL_TBL.EL_THK == r4_1.EL_THK))
                {
                    if (r4_1.EL_REF_PSIZE != "-1" && r4_1.EL_REF_PSIZE.InStr("(") == 0)
                    {
                        // When the report's coordinate unit is IN, the thickness is divided by
                        // 25.4 before the schedule is looked up with the group's NPS.
                        eL_3D.EL_TBL.EL_REF_PSCH = MyFunctions.PipeSch(r4_1.NPS, sReport.COOR_UNIT_L == Unit_Ls.IN ? r4_1.EL_THK / 25.4 : r4_1.EL_THK);
                    }
                    else
                    {
                        eL_3D.EL_TBL.EL_REF_PSCH = r4_1.EL_THK.ToString() + " " + eL_3D.EL_TBL.EL_UNIT_L.ToLower();
                    }
                }
            }
            foreach (var r5 in sReport.EL_3DMs.Select(t => t.EL_TBL.EL_REF_MATL).Distinct())
            {
                // Each distinct material number is looked up once in the material library. "NS" is
                // kept as the description when no library row matches.
                string MATL_C2_DESC = "NS";
                var dB_MATL_TBL = LIB_MATL_TBL.DB_MATL_TBLs.Where(t => t.MATL_NO == r5).FirstOrDefault();
                if (dB_MATL_TBL != null)
                {
                    MATL_C2_DESC = dB_MATL_TBL.MATL_C2_DESC;
                }

                foreach (var eL_3D in sReport.EL_3DMs.Where(t => t.EL_TBL != null && t.EL_TBL.EL_REF_MATL == r5))
                {
                    eL_3D.MATL_C2_DESC = MATL_C2_DESC;
                }
            }
            #endregion

            // Once all models and their text exist, project line and pipe spec values are applied
            // to the whole list. The area and pipe-spec key flags are passed through unchanged.
            EL_PRITERO.UpdatePrjSpecDBValues(sReport.EL_3DMs, s_LINE_SPEC_TBLs, s_PIPE_SPEC_TBLs, isAreaKey, isPipeSpecKey);
            #endregion Element3D
        }
        #endregion Methods

    }
}

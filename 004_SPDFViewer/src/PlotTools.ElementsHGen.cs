/*
 * Builds a 3D mesh for each piping element of an HGen model, then fills in the size, schedule and
 * material labels those elements carry. One pass walks the element rows in EL_REF_SORT order and
 * wraps each one in an EL_PRITERO. It picks a colour and a mesh type: elbow, expansion joint,
 * flange, valve, rigid link, reducer or straight pipe. A bent elbow passes a tangent offset on to
 * the start point of the next element. Later passes group the finished elements to set nominal
 * size, schedule and material text, then hand them to the project-spec update. The isFor3D flag
 * chooses both which table set is read and which hGen list the results are appended to.
 */
using SPDFViewer.Models;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using static RalleTro.Tools.Units;
using static RalleTro.Tools.Trans_Func;
using RalleTro.Extensions;
using System.Windows.Threading;
using System.Windows;
using OxyPlot.Series;
using OxyPlot;
using RalleTro.Tools.E3x_Tools;
using RalleTro.Tools.H_Gen_Tools;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp;
using RalleTro.H_Gen;

namespace SPDFViewer
{
    public static class PlotTools
    {
        /// <summary>
        /// Reads the primary table set when isFor3D is true and the second set otherwise; the spec
        /// tables and the two key flags are only passed on to UpdatePrjSpecDBValues at the end.
        /// First() throws in three cases: an elbow that has a bend row but no element at the next
        /// sort position, a non-flange rigid with no matching rigid row, or a reducer that needs
        /// the coordinate row of its TO node when none exists.
        /// </summary>
        public static void Create_Elements3D_hGen(bool isFor3D, HGen hGen, List<S_LINE_SPEC_TBL> s_LINE_SPEC_TBLs, List<S_PIPE_SPEC_TBL> s_PIPE_SPEC_TBLs, bool isAreaKey, bool isPipeSpecKey)
        {
            // Get CII PRITERO columns
            List<EL_PRITERO> eL_3DMs = new List<EL_PRITERO>();
            // Only an elbow that has a bend row sets this offset, and every other element clears
            // it, so it shifts the start of the immediately following element alone.
            double dx = 0;// give to next _e
            double dy = 0;// give to next _e
            double dz = 0;// give to next _e
            List<CII_EL_TBL> s_CII_EL_TBLs = (isFor3D ? hGen.CII_EL_TBLs : hGen.CII_EL_TBL2s);
            List<CII_BEND_TBL> s_CII_BEND_TBLs = (isFor3D ? hGen.CII_BEND_TBLs : hGen.CII_BEND_TBL2s);
            List<CII_COOR_TBL> s_CII_COOR_TBLs = (isFor3D ? hGen.CII_COOR_TBLs : hGen.CII_COOR_TBL2s);
            // Factor for library flange dimensions: with unit U1 they are divided by 25.4,
            // otherwise they are used unchanged.
            double conv_to_mm = EL_PRITERO.UNIT_L == Unit_Ls.U1 ? 1 / 25.4 : 1.0;
            // The EL_REF_SORT order matters because the elbow branch looks up the element at sort
            // position plus one, and the carried offset passes along in this same order.
            foreach (CII_EL_TBL _cii_el_tbl in s_CII_EL_TBLs.OrderBy(r => r.EL_REF_SORT))
            {
                // The row is looked up again by EL_ID, so two rows sharing an ID both build from
                // the first; the coordinate rows are passed as a new list holding the same row
                // objects.
                EL_PRITERO _e = new EL_PRITERO(s_CII_EL_TBLs.First(r => r.EL_ID == _cii_el_tbl.EL_ID), s_CII_COOR_TBLs.Select(r => r).ToList(), hGen.CII_RIGID_TBLs, null);
                // The expansion-joint test comes first, so a joint that is also rigid or equipment
                // stays orange; equipment wins over the rigid test.
                if (_e.IsExpJont)
                {
                    _e.DColor = Brushes.Orange;
                }
                else if (_e.IsRB && !_e.IsEquipment)
                {
                    _e.DColor = Brushes.Green;
                }
                else if (_e.IsEquipment)
                {
                    _e.DColor = Brushes.Purple;
                }
                else
                {
                    _e.DColor = Brushes.Blue;
                }
                // Elbows run from the start point, shifted by any incoming offset, to the corner
                // point PT_TO; when a bend row exists, both legs are trimmed back by the bend's
                // tangent length.
                if (_e.IsElbow)
                {
                    MeshElbow3D meshElbow = new MeshElbow3D();
                    meshElbow.Point1 = Point3D.Add(_e.PT_FROM, new Vector3D(dx, dy, dz));
                    meshElbow.PointB = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);

                    CII_BEND_TBL _br = s_CII_BEND_TBLs.Where(r => r.BEND_ID == _e.EL_TBL.EL_BENDAUX).FirstOrDefault();
                    if (_br != null)
                    {
                        // Tangent length from the corner to the bend start is radius times
                        // tan(half angle), scaled by GPS. For example, BEND_R 150 and BEND_DEG 90
                        // give 150 × tan 45° = 150 before scaling; BEND_DEG 0 gives 0, and the
                        // bend collapses onto the corner.
                        double _bl = _br.BEND_R * Math.Tan(.5 * _br.BEND_DEG * Math.PI / 180) * EL_PRITERO.GPS;
                        // PointA steps back from the corner along this element's direction vector
                        // by the tangent length.
                        meshElbow.PointA = Point3D.Add(meshElbow.PointB, -_bl * new Vector3D(_e.EL_TBL.EL_REF_VX, _e.EL_TBL.EL_REF_VY, _e.EL_TBL.EL_REF_VZ));
                        // The next element in sort order supplies the outgoing leg. Its direction
                        // times the tangent length becomes both Point2's offset from the corner
                        // and the start offset handed to that next element.
                        CII_EL_TBL _cii_el_tblNext = s_CII_EL_TBLs.Where(r => r.EL_REF_SORT == _e.EL_TBL.EL_REF_SORT + 1).First();
                        dx = _bl * _cii_el_tblNext.EL_REF_VX;
                        dy = _bl * _cii_el_tblNext.EL_REF_VY;
                        dz = _bl * _cii_el_tblNext.EL_REF_VZ;
                        meshElbow.Point2 = Point3D.Add(meshElbow.PointB, new Vector3D(dx, dy, dz));
                        meshElbow.PointC = MyFunctions.Get_Bend_Centre_PT(meshElbow.PointA, meshElbow.Point2, meshElbow.PointB);
                        meshElbow.Diameter = _cii_el_tbl.EL_OD * EL_PRITERO.GPS;
                        meshElbow.Fill = _e.DColor;
                        meshElbow.Create();
                        _e.V3D = meshElbow;
                    }
                    else
                    {
                        // Without a bend row the elbow is drawn as a straight pipe, and no offset
                        // is carried onward.
                        MeshPipe3D _m = new MeshPipe3D();
                        _m.Point1 = new Point3D(_e.PT_FROM.X + dx, _e.PT_FROM.Y + dy, _e.PT_FROM.Z + dz);
                        _m.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                        _m.Fill = _e.DColor;
                        _m.Diameter = _e.EL_TBL.EL_OD * EL_PRITERO.GPS;
                        _m.Create();
                        _e.V3D = _m;
                        dx = 0;
                        dy = 0;
                        dz = 0;
                    }
                }
                else
                {
                    // Expansion joints, flanges, valves and reducers use PT_FROM as it is; only
                    // the pipe-shaped branches add the carried offset.
                    if (_e.IsExpJont)
                    {
                        MeshExpJoint3D meshExp = new MeshExpJoint3D(new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z), new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z), _e.EL_TBL.EL_OD * EL_PRITERO.GPS);
                        meshExp.Fill = _e.DColor;
                        meshExp.Create();
                        _e.V3D = meshExp;
                    }
                    else if (_e.IsRB)
                    {
                        if (_e.IsFlange)
                        {
                            // Joins this element's rigid row, on pipe size and rating, with
                            // library rows tagged FLG that have connection W and both REF1 and
                            // REF3 set. The first match supplies the flange thickness from REF3
                            // and the outer diameter from REF1, each scaled by conv_to_mm.
                            var rt = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == _cii_el_tbl.EL_RBAUX);
                            var cj = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_CONN == "W" && r.RB_REF1 != null && r.RB_REF3 != null);
                            var anon = rt.Join(cj, r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                r2 => new { r2.RB_PSIZE, r2.RB_RATI }, (_r1, _r2) =>
                                new
                                {
                                    _r1.RIGI_REF_CONN,
                                    _r1.RIGI_REF_NODE,
                                    FThk = (double)_r2.RB_REF3 * conv_to_mm,
                                    DIA3 = (double)_r2.RB_REF1 * conv_to_mm
                                }).FirstOrDefault();
                            if (anon != null)
                            {
                                MeshFlange3D _mf = new MeshFlange3D();

                                double _len = _e.PT_FROM.DistanceTo(_e.PT_TO);
                                // Point2 is the TO end when the TO node is the rigid row's
                                // reference node, and the FROM end in every other case; Point1 is
                                // the opposite end.
                                if (_e.EL_TO == anon.RIGI_REF_NODE)
                                {
                                    _mf.Point1 = new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z);
                                    _mf.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                                }
                                else
                                {
                                    _mf.Point1 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                                    _mf.Point2 = new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z);
                                }
                                if (_len > anon.FThk * EL_PRITERO.GPS)
                                {
                                    // Places PointC one flange thickness t from Point2 toward
                                    // Point1, using (Point1·t + Point2·(len − t)) / len. With len
                                    // 100 and t 20 this gives 0.2·Point1 + 0.8·Point2. An element
                                    // no longer than t puts PointC at Point1.
                                    _mf.PointC = (_mf.Point1.Multiply(anon.FThk * EL_PRITERO.GPS) + _mf.Point2.Multiply(_len - anon.FThk * EL_PRITERO.GPS).ToVector3D()).Multiply(1 / _len);
                                }
                                else
                                {
                                    _mf.PointC = _mf.Point1;
                                }
                                _mf.Diameter1 = _e.EL_TBL.EL_OD * EL_PRITERO.GPS;
                                // The middle diameter lies one third of the way from pipe OD to
                                // flange OD. For OD 168.3 and flange OD 285 it is (336.6 + 285) /
                                // 3 = 207.2 before scaling.
                                _mf.Diameter2 = ((2.0 * _e.EL_TBL.EL_OD + anon.DIA3) / 3.0) * EL_PRITERO.GPS;
                                _mf.Diameter3 = anon.DIA3 * EL_PRITERO.GPS;
                                _mf.Conn = anon.RIGI_REF_CONN;
                                _mf.Fill = _e.DColor;
                                _mf.Create();
                                _e.V3D = _mf;
                            }
                            else
                            {
                                // With no matching W flange in the library, the flange is drawn as
                                // a valve body.
                                MeshValve3D _m2 = new MeshValve3D();
                                _m2.Point1 = new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z);
                                _m2.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                                var ct = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == _cii_el_tbl.EL_RBAUX);
                                // Unlike the flange lookup, this join ignores RB_CONN, so any FLG
                                // row of the same size and rating gives the body diameter; with
                                // none, twice the pipe OD is used.
                                var dj = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null);
                                var anon2 = ct.Join(dj, r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                    r2 => new { r2.RB_PSIZE, r2.RB_RATI }, (_r1, _r2) =>
                                    new
                                    {
                                        DIA3 = ((double)_r2.RB_REF1) * conv_to_mm
                                    }).FirstOrDefault();
                                if (anon2 != null)
                                {
                                    _m2.Diameter = anon2.DIA3 * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    _m2.Diameter = _e.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS;
                                }
                                _m2.Fill = _e.DColor;
                                _m2.Create();
                                _e.V3D = _m2;

                                // Retags the rigid row as VLV unless it already reads FLG. The
                                // change is made on the row object itself, so anything reading
                                // that row later sees the new tag.
                                var xfv = _e.CII_RIGID_TBLs.Where(r => r.RIGI_ID == _e.EL_TBL.EL_RBAUX).FirstOrDefault();
                                if (xfv != null && xfv.RIGI_REF_TAG != "FLG")
                                    xfv.RIGI_REF_TAG = "VLV";
                            }
                        }
                        else
                        {
                            // A non-flange rigid with positive weight becomes a valve sized the
                            // same way as above; First() requires a rigid row matching the
                            // element's EL_RBAUX.
                            if (hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == _cii_el_tbl.EL_RBAUX).Select(r => r.RIGI_WGT).First() > 0)
                            {
                                MeshValve3D _m2 = new MeshValve3D();
                                _m2.Point1 = new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z);
                                _m2.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                                var ct = hGen.CII_RIGID_TBLs.Where(r => r.RIGI_ID == _cii_el_tbl.EL_RBAUX);
                                var dj = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == "FLG" && r.RB_REF1 != null && r.RB_REF3 != null);
                                var anon2 = ct.Join(dj, r1 => new { r1.RIGI_REF_PSIZE, r1.RIGI_REF_RATI },
                                    r2 => new { r2.RB_PSIZE, r2.RB_RATI }, (_r1, _r2) =>
                                    new
                                    {
                                        DIA3 = ((double)_r2.RB_REF1) * conv_to_mm,
                                        _r2.RB_NPS,
                                        _r2.RB_RATI
                                    }).FirstOrDefault();
                                if (anon2 != null)
                                {
                                    _m2.Diameter = anon2.DIA3 * EL_PRITERO.GPS;
                                }
                                else
                                {
                                    _m2.Diameter = _e.EL_TBL.EL_OD * 2 * EL_PRITERO.GPS;
                                }
                                _m2.Fill = _e.DColor;
                                _m2.Create();
                                _e.V3D = _m2;
                            }
                            else
                            {
                                // A rigid with zero or negative weight is drawn as a thin link
                                // instead of at pipe size: diameter 0.5 for U1 or 12.7 otherwise,
                                // scaled by GPS, starting at the offset point.
                                MeshPipe3D _m = new MeshPipe3D();
                                _m.Point1 = new Point3D(_e.PT_FROM.X + dx, _e.PT_FROM.Y + dy, _e.PT_FROM.Z + dz);
                                _m.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                                _m.Fill = _e.DColor;
                                if (EL_PRITERO.UNIT_L == Unit_Ls.U1) { _m.Diameter = 0.5 * EL_PRITERO.GPS; } else { _m.Diameter = 12.7 * EL_PRITERO.GPS; }
                                _m.Create();
                                _e.V3D = _m;
                            }
                        }
                    }
                    else if (_e.IsReducer)
                    {
                        MeshReducer3D _m2 = new MeshReducer3D();
                        _m2.Point1 = new Point3D(_e.PT_FROM.X, _e.PT_FROM.Y, _e.PT_FROM.Z);
                        _m2.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                        // Finds a neighbour sharing this reducer's FROM node whose direction has a
                        // dot product with the reducer's of magnitude above 0.5, which for unit
                        // vectors means within 60 degrees of its axis either way. This neighbour
                        // is used only for the orientation vector.
                        var _cii_el_tblEnd = s_CII_EL_TBLs.Where(r => r.EL_ID != _e.EL_ID &&
                            (r.EL_FROM == _e.EL_FROM || r.EL_TO == _e.EL_FROM) &&
                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(_e.EL_TBL.EL_REF_VX, _e.EL_TBL.EL_REF_VY, _e.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();
                        _m2.Diameter1 = _e.EL_TBL.EL_OD * EL_PRITERO.GPS;
                        // At the TO node a non-rigid parallel neighbour is preferred, and a rigid
                        // one is tried only when none is found.
                        var _cii_el_tblEnd2 = s_CII_EL_TBLs.Where(r => r.EL_ID != _e.EL_ID &&
                            (r.EL_FROM == _e.EL_TO || r.EL_TO == _e.EL_TO) && r.EL_RBAUX == 0 &&
                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(_e.EL_TBL.EL_REF_VX, _e.EL_TBL.EL_REF_VY, _e.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault();
                        if (_cii_el_tblEnd2 == null)
                        { _cii_el_tblEnd2 = s_CII_EL_TBLs.Where(r => r.EL_ID != _e.EL_ID &&
                            (r.EL_FROM == _e.EL_TO || r.EL_TO == _e.EL_TO) && r.EL_RBAUX != 0 &&
                            Math.Abs(Vector3D.DotProduct(new Vector3D(r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ), new Vector3D(_e.EL_TBL.EL_REF_VX, _e.EL_TBL.EL_REF_VY, _e.EL_TBL.EL_REF_VZ))) > 0.5).FirstOrDefault(); }
                        // For the outlet diameter, a non-reducer neighbour's OD is taken directly.
                        // A reducer neighbour, or no neighbour, falls back to the size stored on
                        // the TO node's coordinate row. A value of -1 there means no size, and
                        // then the neighbour's OD or else the reducer's own OD is used.
                        if (_cii_el_tblEnd2 != null && _cii_el_tblEnd2.EL_REDAUX == 0)
                        {
                            _m2.Diameter2 = _cii_el_tblEnd2.EL_OD * EL_PRITERO.GPS;
                        }
                        else if ((_cii_el_tblEnd2 != null && _cii_el_tblEnd2.EL_REDAUX > 0) || _cii_el_tblEnd2 == null)
                        {
                            double _p = s_CII_COOR_TBLs.Where(r => r.COOR_NODE == _e.EL_TO).Select(r => r.COOR_REF_PSIZEN).First();
                            if (_p != -1)
                            {
                                // The node size is formatted to four decimals and converted to an
                                // outside diameter for the current length unit before scaling.
                                _m2.Diameter2 = _p.ToString("0.0000").OD(EL_PRITERO.UNIT_L).ToDouble() * EL_PRITERO.GPS;
                            }
                            else
                            {
                                if (_cii_el_tblEnd2 != null) { _m2.Diameter2 = _cii_el_tblEnd2.EL_OD * EL_PRITERO.GPS; } else { _m2.Diameter2 = _e.EL_TBL.EL_OD * EL_PRITERO.GPS; }
                            }
                        }
                        else
                            _m2.Diameter2 = _e.EL_TBL.EL_OD * EL_PRITERO.GPS;
                        _m2.Fill = _e.DColor;
                        // Orientation comes from the FROM-side neighbour if it is not a reducer,
                        // else from the TO-side neighbour if it is not a reducer, else from the
                        // reducer's own direction.
                        if (!object.ReferenceEquals(_cii_el_tblEnd, null) && _cii_el_tblEnd.EL_REDAUX == 0)
                            _m2.NVector = new Vector3D(_cii_el_tblEnd.EL_REF_VX, _cii_el_tblEnd.EL_REF_VY, _cii_el_tblEnd.EL_REF_VZ);
                        else if (!object.ReferenceEquals(_cii_el_tblEnd2, null) && _cii_el_tblEnd2.EL_REDAUX == 0)
                            _m2.NVector = new Vector3D(_cii_el_tblEnd2.EL_REF_VX, _cii_el_tblEnd2.EL_REF_VY, _cii_el_tblEnd2.EL_REF_VZ);
                        else
                            _m2.NVector = new Vector3D(_e.EL_TBL.EL_REF_VX, _e.EL_TBL.EL_REF_VY, _e.EL_TBL.EL_REF_VZ);
                        _m2.Create();
                        _e.V3D = _m2;
                    }
                    else
                    {
                        MeshPipe3D _m = new MeshPipe3D();
                        _m.Point1 = new Point3D(_e.PT_FROM.X + dx, _e.PT_FROM.Y + dy, _e.PT_FROM.Z + dz);
                        _m.Point2 = new Point3D(_e.PT_TO.X, _e.PT_TO.Y, _e.PT_TO.Z);
                        _m.Fill = _e.DColor;
                        _m.Diameter = _e.EL_TBL.EL_OD * EL_PRITERO.GPS;
                        _m.Create();
                        _e.V3D = _m;
                    }
                    // Clears the carried offset so it never reaches past the element right after a
                    // bent elbow.
                    dx = 0; dy = 0; dz = 0;
                }

                eL_3DMs.Add(_e);
            }
            // Elements with a nominal size, meaning size text other than "-1" for which InStr of
            // "(" gives 0, get an NPS label in inches with a trailing quote mark.
            foreach (string r3 in eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE != "-1" && r.EL_TBL.EL_REF_PSIZE.InStr("(") == 0).Select(r => r.PSIZE).Distinct().ToList())
            {
                var _ep = eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == r3).ToList();
                foreach (var _eppp in _ep) { _eppp.NPS = (r3.PSize_NPS()) + "\"";  }
            }

            // Elements without such a size are labelled by their OD value followed by the
            // lowercased unit name.
            foreach (double r3 in eL_3DMs.Where(r => r.EL_TBL.EL_REF_PSIZE == "-1" || r.EL_TBL.EL_REF_PSIZE.InStr("(") != 0).Select(r => r.EL_TBL.EL_OD).Distinct().ToList())
            {
                var _ep = eL_3DMs.Where(r => r.EL_TBL.EL_OD == r3).ToList();
                foreach (var _eppp in _ep) { _eppp.NPS = (r3.ToString()) + " " + (EL_PRITERO.UNIT_L.ToString()).ToLower(); }
            }
            // Groups by OD, thickness, size text and the NPS label just set, so this pass must run
            // after both NPS passes.
            foreach (var r4 in eL_3DMs.Select(r => new { r.EL_TBL.EL_OD, r.EL_TBL.EL_THK, r.EL_TBL.EL_REF_PSIZE, r.NPS }).Distinct().ToList())
            {
                var _ep = eL_3DMs.Where(r => r.EL_TBL.EL_OD == r4.EL_OD && r.EL_TBL.EL_THK == r4.EL_THK && r.EL_TBL.EL_REF_PSIZE == r4.EL_REF_PSIZE && r.NPS == r4.NPS).ToList();
                foreach (var _eppp in _ep)
                {
                    if (r4.EL_REF_PSIZE != "-1" && r4.EL_REF_PSIZE.InStr("(") == 0)
                    {
                        // PipeSch receives the thickness in inches: for U0 it is divided by 25.4,
                        // so 7.11 becomes about 0.2799, while other units pass it unchanged.
                        _eppp.EL_TBL.EL_REF_PSCH = MyFunctions.PipeSch(r4.NPS, EL_PRITERO.UNIT_L == Unit_Ls.U0 ? r4.EL_THK / 25.4 : r4.EL_THK);
                    }
                    else
                    {
                        // Elements without a nominal size show the raw wall thickness followed by
                        // the element's own lowercased unit.
                        _eppp.EL_TBL.EL_REF_PSCH = r4.EL_THK + " " + (_eppp.EL_TBL.EL_UNIT_L).ToLower();
                    }

                }
            }
            // Each distinct material code is resolved once in the library table, and codes with no
            // row there are shown as NS.
            foreach (int r5 in eL_3DMs.Select(r => r.EL_TBL.EL_MATCODE).Distinct().ToList())
            {
                string _matcode = "NS";
                var _anon = LIB_MATL_TBL.DB_MATL_TBLs.Where(r => r.MATL_ID == r5).FirstOrDefault();
                if(_anon!=null)
                {
                    _matcode = _anon.MATL_C2_DESC;
                }
                var _ep = eL_3DMs.Where(r => r.EL_TBL.EL_MATCODE == r5).ToList();
                foreach (var _eppp in _ep) {
                    _eppp.MATL_C2_DESC = _matcode;
                }
            }
            // Runs after sizes, schedules and materials are set, passing the spec tables and key
            // flags through.
            EL_PRITERO.UpdatePrjSpecDBValues(eL_3DMs, s_LINE_SPEC_TBLs, s_PIPE_SPEC_TBLs, isAreaKey, isPipeSpecKey);
            // Results are appended with AddRange, so anything the target list already holds stays
            // in it.
            if (isFor3D)
            {
                hGen.EL_3DMs.AddRange(eL_3DMs);
            }
            else
            {
                hGen.EL_PRITERO2s.AddRange(eL_3DMs);
            }
        }
    }
}

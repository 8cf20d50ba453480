/*
 * Builds 3D support markers for a piping model and stores them in sGenM.SUPP_3DMs, replacing
 * whatever that list held before. Coordinate nodes are filtered by elevation and by an optional
 * box. Restraint nodes, plus reference-restraint nodes of type -1000, are collected from them and
 * optionally restricted to a caller's list. For each node an element is chosen, then a
 * MeshSupport3D and its wire lines are built. Last, each support gets an NPS label, from PSIZE or,
 * when PSIZE is "-1", from OD and the length unit.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SPDFViewer
{
    #region PlotTools


    public static partial class PlotTools
    {
        public static void Create_Supports3D_sGenM(RalleTro.S_GenM.SGenM _sGenM, SPDF sPDF, bool isLatest, bool isStressed, int showCase, bool isforPlan, Level level, VSection vSection, List<int> _sUPPNodes, double heightforSmartISO, VBOX vBOX = null)
        {
            // A non-null _sGenM takes precedence; otherwise the model held by sPDF is used.
            var sGenM = _sGenM ?? sPDF.sGenM;
            // A null level gives bounds so wide that, in practice, no COOR_Y is filtered out.
            double lowerEL = level == null ? -999999999 : level.LowerEL;
            double upperEL = level == null ? 999999999 : level.UpperEL;
            bool isBendend = false;
            sGenM.SUPP_3DMs.Clear();
            MeshGeometry3D wires;
            LinesVisual3D _lV3;
            // showCase 11 draws thick 10.0 wires, 101 thin 0.9 wires, and any other case 1.8.
            double wireThickness = 1.8; if (showCase == 11) wireThickness = 10.0; else if (showCase == 101) wireThickness = 0.9;
            double facScale = 1.0;
            // The scale passed to Create: for example showCase 1 with isLatest gives 1.10, while
            // showCase 5 without isLatest gives 0.95.
            if (showCase == 1 || showCase == 11 || showCase == 101)
                if (isLatest)
                    facScale = 1.10;
                else
                    facScale = 1.05;
            else if (isLatest)
                facScale = 1;
            else
                facScale = 0.95;

            var NODEs = sGenM.CII_COOR_TBLs.Where(r => r.COOR_Y >= lowerEL && r.COOR_Y <= upperEL)
                .Select(r => r.COOR_NODE).ToList();

            if (vBOX != null)
            {
                // The box is widened by 4 when the unit is mm, otherwise by 100; with X1=0 and
                // X2=500 in mm, a node passes only if its X is strictly between -4 and 504.
                double tol = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 4 : 100;
                var _nODEs = sGenM.CII_COOR_TBLs.Where(r => r.COOR_X > vBOX.X1 - tol && r.COOR_X < vBOX.X2 + tol &&
                r.COOR_Y > vBOX.Y1 - tol && r.COOR_Y < vBOX.Y2 + tol &&
                r.COOR_Z > vBOX.Z1 - tol && r.COOR_Z < vBOX.Z2 + tol)
                    .Select(r => r.COOR_NODE).ToList();
                // Keeps the elevation-filtered nodes that also lie in the widened box, preserving
                // their order.
                NODEs = NODEs.Where(r => _nODEs.Contains(r)).ToList();
            }


            // A node with several restraint rows appears several times here; the Distinct below
            // removes the repeats.
            var sUPPNodes = sGenM.CII_REST_TBLs.Where(r => NODEs.Contains(r.REST_NODE)).Select(r => r.REST_NODE).ToList();


            // These type -1000 nodes are tagged again later by adding -1000 to the support's
            // REST_TYPEs.
            var sSB = sGenM.REF_REST_TBLs.Where(r => NODEs.Contains(r.REST_NODE) && r.REST_TYPE == -1000).Select(r => r.REST_NODE).Distinct().ToList();
            sUPPNodes.AddRange(sSB);
            sUPPNodes = sUPPNodes.Distinct().OrderBy(r => r).ToList();

            // A null list means no restriction, while an empty list leaves no supports at all.
            if (_sUPPNodes != null)
            {
                sUPPNodes = sUPPNodes.Where(r => _sUPPNodes.Contains(r)).ToList();
            }

            // Keeps support nodes whose coordinate row has an empty COOR_VH.
            var sUPPAtCoorNode = sUPPNodes.Join(sGenM.CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0), r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();

            var ELTOs = new List<int>();
            // A node joined to exactly one element is an end of an element run, which marks it as
            // an ELTO.
            foreach (var r in sUPPAtCoorNode)
                if (sGenM.CII_EL_TBLs.Where(r1 => r1.EL_FROM == r || r1.EL_TO == r).Count() == 1)
                    ELTOs.Add(r);



            var REST_TYPEs = new List<int>();
            foreach (var r in sUPPNodes)
            {
                var rS = sGenM.CII_REST_TBLs.Where(r1 => r1.REST_NODE == r).Select(r1 => r1.REST_ID).ToList();
                CII_EL_TBL e;
                // With no restraint row, the first element touching the node is used, falling back
                // to the element ending at a bend's reference node. With one row, the element
                // whose EL_RESAUX matches it is used. With several rows, a REST_TYPE 8 row is
                // preferred.
                if (rS.Count == 0)
                {
                    e = sGenM.CII_EL_TBLs.Where(r1 => r1.EL_FROM == r || r1.EL_TO == r).FirstOrDefault();
                    if (e == null)
                    {
                        var _b = sGenM.CII_BEND_TBLs.Where(r1 => r1.BEND_NODE1 == r || r1.BEND_NODE2 == r || r1.BEND_NODE3 == r).FirstOrDefault();
                        if (_b != null)
                        {
                            e = sGenM.CII_EL_TBLs.Where(r1 => r1.EL_TO == _b.BEND_REF_NODE).FirstOrDefault();
                        }
                    }


                }
                else if (rS.Count == 1)
                    e = sGenM.CII_EL_TBLs.Where(r1 => r1.EL_RESAUX == rS[0]).FirstOrDefault();
                else
                {
                    var _rest = sGenM.CII_REST_TBLs.Where(r1 => rS.Contains(r1.REST_ID) && r1.REST_TYPE == 8).FirstOrDefault();
                    if (_rest == null) _rest = sGenM.CII_REST_TBLs.Where(r1 => rS.Contains(r1.REST_ID)).FirstOrDefault();
                    e = sGenM.CII_EL_TBLs.Where(r1 => r1.EL_RESAUX == _rest.REST_ID).FirstOrDefault();
                }

                // Nodes for which no element was found get no support.
                if (e != null)
                {
                    // First cannot fail here, because every node in sUPPNodes came from
                    // CII_COOR_TBLs through NODEs.
                    var c = sGenM.CII_COOR_TBLs.Where(r1 => r1.COOR_NODE == r).First();

                    // The position is built from the COOR_X9, Y9 and Z9 values, each multiplied by
                    // GPS.
                    var pt = new Point3D(c.COOR_X9 * EL_PRITERO.GPS, c.COOR_Y9 * EL_PRITERO.GPS, c.COOR_Z9 * EL_PRITERO.GPS);
                    var sU = new SUPP_PRITERO(pt, e, false)
                    {
                        sPDF = sPDF,
                        V3Ds = new List<MeshSupport3D>(),
                        L3Ds = new List<LinesVisual3D>()
                    };
                    // Colour and ThetaDivFactor mark the state; the factor scales the mesh's base
                    // ThetaDiv of 12, so 1.0 gives 12.
                    if (isLatest & isStressed)
                    {
                        sU.DLColor = System.Windows.Media.Colors.LightPink;
                        sU.ThetaDivFactor = 1.0;
                    }
                    else if (isLatest && !isStressed)
                    {
                        sU.DLColor = System.Windows.Media.Colors.LightGreen;
                        sU.ThetaDivFactor = 1.1;
                    }
                    else
                    {
                        sU.DLColor = System.Windows.Media.Colors.LightGray;
                        sU.ThetaDivFactor = 0.9;
                    }
                    if (e.EL_RESAUX != 0) sU.REST_ID = e.EL_RESAUX;
                    sU.NODE = r;
                    sGenM.SUPP_3DMs.Add(sU);
                    // REST_TYPEs is rebuilt for each node, so types never carry over from the
                    // previous support.
                    REST_TYPEs = sGenM.CII_REST_TBLs.Where(r1 => r1.REST_NODE == r).Select(r1 => r1.REST_TYPE).ToList();
                    isBendend = false;
                    if (sSB.Contains(r))
                    {
                        // isBendend is set only for type -1000 nodes that are also element ends.
                        if (ELTOs.Contains(r)) isBendend = true;
                        REST_TYPEs.Add(-1000);
                    }
                    var isDummy = false;
                    // Keeps restraint rows whose X and Z direction components both exceed 0.01 in
                    // magnitude.
                    var _CII_REST_TBLs = sGenM.CII_REST_TBLs.Where(r1 => r1.REST_NODE == r && r1.REST_DIR_X.Abs() > 0.01 && r1.REST_DIR_Z.Abs() > 0.01).ToList();
                    var v = new MeshSupport3D(e, c, REST_TYPEs, ELTOs.Contains(r), sGenM.BendNodes.Contains(r), isDummy, isBendend,
                        _CII_REST_TBLs, false, sU.CNODE > 0)
                    { IsLatest = isLatest, IsStressed = isStressed, ThetaDiv = (12 * sU.ThetaDivFactor).ToInt32() };
                    v.Create(isforPlan, heightforSmartISO, facScale);
                    sU.V3Ds.Add(v);
                    sU.REST_TYPEs.AddRange(REST_TYPEs);
                    sU.COOR_TBL = c;
                    sU.IsEquipment = isDummy;
                    wires = v.GetWires();
                    // The wire visual reuses the built mesh's vertex positions as its points and
                    // takes the support's colour.
                    _lV3 = new LinesVisual3D { Color = sU.DLColor, Thickness = wireThickness, Points = wires.Positions };
                    sU.L3Ds.Add(_lV3);
                }
            }

            // Each support with a PSIZE other than "-1" gets PSize_NPS of that size followed by an
            // inch mark.
            foreach (string _PSIZE in sGenM.SUPP_3DMs.Where(r => r.PSIZE != "-1").Select(r => r.PSIZE).Distinct())
                foreach (var r in sGenM.SUPP_3DMs.Where(r => r.PSIZE == _PSIZE))
                    r.NPS = _PSIZE.PSize_NPS() + "\"";

            // A support with PSIZE "-1" is labelled with its OD and the lowercased length unit.
            foreach (double _OD in sGenM.SUPP_3DMs.Where(r => r.PSIZE == "-1").Select(r => r.OD).Distinct())
                foreach (var r in sGenM.SUPP_3DMs.Where(r => r.OD == _OD))
                    r.NPS = _OD + " " + sGenM.COOR_UNIT_L.ToString().ToLower();
        }
    }
    #endregion
}

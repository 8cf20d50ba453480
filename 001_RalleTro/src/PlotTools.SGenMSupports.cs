/*
 * Builds the 3D support markers for a pipe model. It filters node coordinates by an elevation band
 * and an optional padded box, then collects restrained nodes plus nodes carrying restraint type
 * -1000 in the reference table. For each of these nodes it resolves one pipe element and creates a
 * SUPP_PRITERO holding a MeshSupport3D and a wireframe LinesVisual3D. The mesh takes that element,
 * the node's restraint types and flags computed up front for dead-end, bend and hanger nodes.
 * sGenM.SUPP_3DMs is cleared first and then refilled, and a final pass writes each marker's size
 * label.
 */
using RalleTro.Extensions;
using RalleTro.S_GenM;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;


namespace RalleTro
{
    public static partial class PlotTools
    {
        

        /// <summary>
        /// The model comes from _sGenM when given and from sPDF.sGenM otherwise, so sPDF must be
        /// non-null if _sGenM is null; sPDF is also stored on every marker.
        /// </summary>
        public static void Create_Supports3D_sGenM(SGenM _sGenM, SPDF sPDF, 
            bool isLatest, bool isStressed, int showCase = 0, bool isforPlan = false, Level level = null, VSection vSection = null,
            List<int> _sUPPNodes = null, Double heightforSmartISO = 1, VBOX vBOX = null)
        {
            SGenM sGenM = _sGenM != null ? _sGenM : sPDF.sGenM;

            // Without a level, the bounds of -999999999 and 999999999 let through any Y coordinate
            // inside that range, so Y acts as the elevation here.
            double minEL = (level == null) ? -999999999 : level.LowerEL;
            double maxEL = (level == null) ? 999999999 : level.UpperEL;

            bool isHangerExisted = false;

            sGenM.SUPP_3DMs.Clear();

            MeshGeometry3D Wires;
            LinesVisual3D Lines;
            // Line thickness is 10 for showCase 11 and 0.9 in every other case; the 101 branch
            // sets the same 0.9.
            double _thickness = 0.9;
            if (showCase == 11)
            {
                _thickness = 10;
            }
            else if (showCase == 101)
            {
                _thickness = 0.9;
            }

            // The extension factor passed to MeshSupport3D.Create is 1.1 or 1.05 for showCases 1,
            // 11 and 101, and 1 or 0.95 otherwise, with the larger value when isLatest is true.
            double _extenFactor = 1;
            if (showCase == 1 || showCase == 11 || showCase == 101)
            {
                if (isLatest)
                    _extenFactor = 1.1;
                else
                    _extenFactor = 1.05;
            }
            else
            {
                if (isLatest)
                    _extenFactor = 1;
                else
                    _extenFactor = 0.95;
            }

            List<int> nODEs = (from r in sGenM.CII_COOR_TBLs
                               where r.COOR_Y >= minEL && r.COOR_Y <= maxEL
                               select r.COOR_NODE).ToList();

            if (vBOX != null)
            {
                // The box test is strict and widened by tol on each side; for example X1 = 0, X2 =
                // 1000 in a non-inch model accepts X from just above -100 to just below 1100.
                double tol;
                if (EL_PRITERO.UNIT_L == Unit_Ls.inch)
                {
                    tol = 4;
                }
                else
                {
                    tol = 100;
                }
                List<int> _nODEs = (from r in sGenM.CII_COOR_TBLs
                                    where (r.COOR_X > vBOX.X1 - tol && r.COOR_X < vBOX.X2 + tol &&
                                         r.COOR_Y > vBOX.Y1 - tol && r.COOR_Y < vBOX.Y2 + tol &&
                                         r.COOR_Z > vBOX.Z1 - tol && r.COOR_Z < vBOX.Z2 + tol)
                                    select r.COOR_NODE).ToList();

                // This intersects the elevation list with the box list and keeps the elevation
                // list's order.
                nODEs = nODEs.Where(r => _nODEs.Contains(r)).ToList();
            }


            // A node with several restraint rows appears several times here; the Distinct and sort
            // below leave each node once, in ascending order.
            List<int> sUPPNodes = (from r in sGenM.CII_REST_TBLs
                                   where nODEs.Contains(r.REST_NODE)
                                   select r.REST_NODE).ToList<int>();

            List<int> sUPPs_Z = (from r in sGenM.REF_REST_TBLs
                                 where nODEs.Contains(r.REST_NODE) && r.REST_TYPE == -1000
                                 select r.REST_NODE).Distinct().ToList();

            sUPPNodes.AddRange(sUPPs_Z);
            sUPPNodes = sUPPNodes.Distinct().OrderBy(r => r).ToList();

            // A caller list further restricts the nodes, and an empty list leaves no supports at
            // all.
            if (_sUPPNodes != null)
            {
                sUPPNodes = sUPPNodes.Where(r => _sUPPNodes.Contains(r)).ToList();
            }

            // Stand-alone supports are those whose coordinate row has an empty COOR_VH.
            List<int> standAlone_SUPPs = (from r1 in sUPPNodes
                                          join r2 in sGenM.CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) on r1 equals r2.COOR_NODE
                                          select r1).ToList();

            // A stand-alone support touched by exactly one element is treated as a dead end and
            // passed to the mesh as such.
            List<int> deadEnd_SUPPs_NODEs = new List<int>();
            foreach (var item in standAlone_SUPPs)
            {
                if (sGenM.CII_EL_TBLs.Where(r => r.EL_FROM == item || r.EL_TO == item).Count() == 1)
                {
                    deadEnd_SUPPs_NODEs.Add(item);
                }
            }


            List<int> REST_TYPEs;
            foreach (int sUPPNode in sUPPNodes)
            {
                // The element is chosen by case. With no restraint rows (a -1000-only node), the
                // first element touching the node is used, falling back to the element ending at
                // the reference node of a bend that includes it. With one row, the element whose
                // EL_RESAUX matches that ID is used. With several, a type 8 row is preferred, else
                // the first row.
                List<int> rEST_IDs = (from r in sGenM.CII_REST_TBLs
                                      where r.REST_NODE == sUPPNode
                                      select r.REST_ID).ToList();

                CII_EL_TBL eL_TBL;

                if (rEST_IDs.Count == 0)
                {
                    eL_TBL = sGenM.CII_EL_TBLs.Where(r => r.EL_FROM == sUPPNode || r.EL_TO == sUPPNode).FirstOrDefault();
                    if (eL_TBL == null)
                    {
                        CII_BEND_TBL bEND_TBL = sGenM.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == sUPPNode || r.BEND_NODE2 == sUPPNode || r.BEND_NODE3 == sUPPNode).FirstOrDefault();
                        if (bEND_TBL != null)
                            eL_TBL = sGenM.CII_EL_TBLs.Where(r => r.EL_TO == bEND_TBL.BEND_REF_NODE).FirstOrDefault();
                    }
                }
                else if (rEST_IDs.Count == 1)
                {
                    eL_TBL = sGenM.CII_EL_TBLs.Where(r => r.EL_RESAUX == rEST_IDs[0]).FirstOrDefault();
                }
                else
                {
                    CII_REST_TBL rEST_TBL = sGenM.CII_REST_TBLs.Where(r => (rEST_IDs.Contains(r.REST_ID) && r.REST_TYPE == 8)).FirstOrDefault();
                    if (rEST_TBL == null)
                        rEST_TBL = sGenM.CII_REST_TBLs.Where(r => rEST_IDs.Contains(r.REST_ID)).FirstOrDefault();

                    eL_TBL = sGenM.CII_EL_TBLs.Where(r => r.EL_RESAUX == rEST_TBL.REST_ID).FirstOrDefault();
                }

                // Nodes with no resolved element or no coordinate row get no marker.
                if (eL_TBL != null)
                {
                    CII_COOR_TBL cII_COOR_TBL = sGenM.CII_COOR_TBLs.Where(r => r.COOR_NODE == sUPPNode).FirstOrDefault();

                    if (cII_COOR_TBL == null)
                    {
                        continue;
                    }
                    // The marker is centred on the COOR_X9/Y9/Z9 coordinates scaled by
                    // EL_PRITERO.GPS.
                    Point3D center = new Point3D(cII_COOR_TBL.COOR_X9 * EL_PRITERO.GPS, cII_COOR_TBL.COOR_Y9 * EL_PRITERO.GPS, cII_COOR_TBL.COOR_Z9 * EL_PRITERO.GPS);

                    LOADS_TBL LOADS_TBL = null;

                    SUPP_PRITERO q = new SUPP_PRITERO(center, eL_TBL, LOADS_TBL, false);
                    q.sPDF = sPDF;
                    q.V3Ds = new List<MeshSupport3D>();
                    q.L3Ds = new List<LinesVisual3D>();

                    // Colour and mesh resolution follow the state: latest and stressed is pink
                    // with factor 1, latest and unstressed is green with 1.1, anything else is
                    // gray with 0.9. ThetaDiv below is 12 times that factor, e.g. 12 × 1.1 = 13.2
                    // before ToInt32.
                    if (isLatest && isStressed)
                    {
                        q.DLColor = Colors.LightPink;
                        q.ThetaDivFactor = 1;
                    }
                    else if (isLatest && !isStressed)
                    {
                        q.DLColor = Colors.LightGreen;
                        q.ThetaDivFactor = 1.1;
                    }
                    else
                    {
                        q.DLColor = Colors.LightGray;
                        q.ThetaDivFactor = 0.9;
                    }

                    // REST_ID is set only when the chosen element carries a nonzero EL_RESAUX.
                    if (eL_TBL.EL_RESAUX != 0)
                        q.REST_ID = eL_TBL.EL_RESAUX;

                    q.NODE = sUPPNode;

                    // The marker is listed before its mesh, lines and restraint types are filled
                    // in; the same object is updated afterwards.
                    sGenM.SUPP_3DMs.Add(q);

                    REST_TYPEs = (from r in sGenM.CII_REST_TBLs
                                  where r.REST_NODE == sUPPNode
                                  select r.REST_TYPE).ToList();

                    // The flag is reset for each node and becomes true only for a node that is
                    // both a -1000 node and stand-alone; -1000 is appended so the mesh sees the
                    // hanger type.
                    isHangerExisted = false;
                    if (sUPPs_Z.Contains(sUPPNode)) // get z hangers
                    {
                        if (standAlone_SUPPs.Contains(sUPPNode))
                            isHangerExisted = true;
                        
                        REST_TYPEs.Add(-1000);
                    }

                    bool isEquipment = false;

                    List<CII_REST_TBL> rEST_TBLs = null;
                    // These are restraint rows with direction components above 0.01 on X and on
                    // the other horizontal axis, Y when Z is up and Z otherwise, i.e. restraints
                    // skewed in plan.
                    if (EL_PRITERO.IsZUp)
                    {
                        rEST_TBLs = sGenM.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Y.Abs() > 0.01).ToList();
                    }
                    else
                    {
                        rEST_TBLs = sGenM.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Z.Abs() > 0.01).ToList();
                    }

                    MeshSupport3D v = new MeshSupport3D(eL_TBL, cII_COOR_TBL, REST_TYPEs,
                        deadEnd_SUPPs_NODEs.Contains(sUPPNode), sGenM.BendNodes.Contains(sUPPNode),
                        isEquipment, isHangerExisted, rEST_TBLs,false, (q.CNODE > 0))
                    {
                        IsLatest = isLatest,
                        IsStressed = isStressed,
                        ThetaDiv = (12 * q.ThetaDivFactor).ToInt32()
                    };

                    // The mesh is built from the plan flag, the height and the extension factor
                    // before it is stored and its wire positions are read.
                    v.Create(isforPlan, heightforSmartISO, _extenFactor);
                    q.V3Ds.Add(v);

                    q.REST_TYPEs.AddRange(REST_TYPEs);
                    q.COOR_TBL = cII_COOR_TBL;
                    q.IsEquipment = isEquipment;

                    // The wire positions become the line points, which LinesVisual3D draws as
                    // consecutive point pairs, one segment per pair.
                    Wires = v.GetWires();
                    Lines = new LinesVisual3D();
                    Lines.Color = q.DLColor;
                    Lines.Thickness = _thickness;
                    Lines.Points = Wires.Positions;
                    q.L3Ds.Add(Lines);

                }
            }

            // A PSIZE other than "-1" is converted with PSize_NPS and given an inch mark, so every
            // marker of the same PSIZE gets the same label.
            foreach (string item in sGenM.SUPP_3DMs.Where(r => r.PSIZE != "-1").Select(r => r.PSIZE).Distinct())
            {
                foreach (SUPP_PRITERO s3dm in sGenM.SUPP_3DMs.Where(r => r.PSIZE == item))
                {
                    s3dm.NPS = item.PSize_NPS() + "\"";
                }
            }
            // Supports without a nominal size are labelled with their outer diameter in the
            // model's length unit, such as "219.1 mm"; sized supports keep their NPS label.
            foreach (double item in sGenM.SUPP_3DMs.Where(r => r.PSIZE == "-1").Select(r => r.OD).Distinct())
            {
                // Markers are grouped by exact equality with each distinct OD value.
                foreach (SUPP_PRITERO s3dm in sGenM.SUPP_3DMs.Where(r => r.PSIZE == "-1" && r.OD == item))
                {
                    s3dm.NPS = item.ToString() + " " + sGenM.COOR_UNIT_L.ToString().ToLower();
                }
            }
        }

       
        
    } // end of PlotTools
}

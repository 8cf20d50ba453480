/*
 * Builds the 3D support models for a stress report, optionally limited to one elevation band and
 * to a given list of nodes. Every public overload forwards to the full method, which fills
 * sReport.SUPP_3DMs. It first gathers candidate nodes from the restraint and hanger tables and
 * picks a governing element for each. It then classifies each support as equipment, anchor, jacket
 * or connected-node support and builds one MeshSupport3D per support. A final pass sets a display
 * size label on each support created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System.Data;
using DocumentFormat.OpenXml;
using RalleTro.Extensions;
using System.Windows.Controls;

namespace SPDFViewer
{
    public static class PlotTools
    {
        public static void Create_Supports3D_sReport(SReport sReport, bool isLatestsReport, bool isforPlan)
        {
            // Without a level every elevation passes the filter, and the SReport is used directly,
            // so the SPDF link of each support stays null.
            Create_Supports3D_sReport(sReport, null, isLatestsReport, isforPlan, null, null, null, 1.0, false, false, false);
        }

        public static void Create_Supports3D_sReport(SReport sReport, bool isLatestsReport, bool isforPlan, bool isforSGen, bool isforSGenMultiColor, bool isforSGenSolidColor)
        {
            Create_Supports3D_sReport(sReport, null, isLatestsReport, isforPlan, null, null, null, 1.0, isforSGen, isforSGenMultiColor, isforSGenSolidColor);
        }

        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, VSection vSection)
        {
            // Passes no SReport, so the full method takes the report from sPDF.sReport; sPDF must
            // not be null here.
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, vSection, null, 1.0);
        }

        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level)
        {
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, null, 1.0);
        }

        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, double heightforSmartISO)
        {
            // heightforSmartISO is handed unchanged to MeshSupport3D.Create for every support
            // built.
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, null, heightforSmartISO);
        }

        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, List<int> nODEs)
        {
            // Only supports whose node is in nODEs are kept, after the elevation filter has been
            // applied.
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, nODEs, 1.0);
        }

        public static void Create_Supports3D_sReport(SReport _sReport, SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, VSection vSection, List<int> _sUPPNodes, double heightforSmartISO,
            bool isforSGen = false, bool isforSGenMultiColor = false, bool isforSGenSolidColor = false)
        {
            // An explicit report wins over the one held by sPDF; if both are null this line
            // throws.
            SReport sReport = _sReport ?? sPDF.sReport;
            // The sentinel bounds make a null level accept any COOR_Y, so the whole model is
            // processed.
            double LowerEL = level != null ? level.LowerEL : -999999999.99;
            double UpperEL = level != null ? level.UpperEL : 999999999.99;
            bool IsAnchor = false;


            // The list is rebuilt from scratch on each call, so models from an earlier level or
            // filter do not pile up.
            sReport.SUPP_3DMs.Clear();


            // Elevation is tested on COOR_Y only, so Y is taken as the vertical axis for the band
            // test.
            List<int> tNODEs = (from r in sReport.CII_COOR_TBLs
                                where r.COOR_Y >= LowerEL && r.COOR_Y <= UpperEL
                                select r.COOR_NODE).ToList();
            // A node with several restraint rows appears several times here; the Distinct call
            // further down removes the repeats.
            List<int> sUPPNodes = (from r in sReport.CII_REST_TBLs
                                   where tNODEs.Contains(r.REST_NODE)
                                   select r.REST_NODE).ToList();

            //Vertical Hangers with Hanger design
            List<int> HNODEs = (from r in sReport.L_HANGERS_TBLs where tNODEs.Contains(r.NODE) select r.NODE).Distinct().ToList();
            sUPPNodes.AddRange(HNODEs);
            // Merging hanger nodes and then sorting gives one entry per node in ascending order,
            // so supports are created in node order.
            sUPPNodes = sUPPNodes.Distinct().OrderBy(r => r).ToList();
            if (_sUPPNodes != null)
            {
                // The caller's list can only narrow the set; nodes in it that fail the elevation
                // test are not added back.
                sUPPNodes = (from r in sUPPNodes where _sUPPNodes.Contains(r) select r).ToList();
            }



            //Handling the ELements' terminals in Rigid-restraint zone
            List<int> RigidRegRESTs = (from r1 in sUPPNodes
                                       join r2 in sReport.CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0) on r1 equals r2.COOR_NODE
                                       select r1).ToList();

            // A rigid node touched by exactly one element is a free end of a rigid run. The mesh
            // builder gets this as a flag.
            List<int> EndRigidNodes = new List<int>();
            foreach (var RigidNODE in RigidRegRESTs)
            {
                int Count1 = sReport.CII_EL_TBLs.Where(r => r.EL_FROM == RigidNODE || r.EL_TO == RigidNODE).Count();
                if (Count1 == 1)
                {
                    EndRigidNodes.Add(RigidNODE);
                }
            }

            if (MyLicense.Company == Companies.QuavoVo)
            {
                // For this one licensed company, tie-rod nodes get no support model at all.
                sUPPNodes.RemoveAll(r => sReport.TieRodNodes.Contains(r));
            }

            List<int> REST_TYPEs = new List<int>();
            //Get SUPP3Dm's typeID from REST_TBL, instead of "Verdict"
            foreach (int sUPPNode in sUPPNodes)
            {
                List<int> REST_IDs =
                    (from r in sReport.CII_REST_TBLs where r.REST_NODE == sUPPNode select r.REST_ID).Distinct().ToList();

                CII_EL_TBL eL_TBL;
                // With no restraint rows the node is a hanger only, so the element is found by its
                // end nodes. If no element ends there, it falls back to the element that ends at
                // the reference node of a bend using this node.
                if(REST_IDs.Count==0)
                {
                    eL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_FROM == sUPPNode || r.EL_TO == sUPPNode).FirstOrDefault();
                    if (eL_TBL == null)
                    {
                        //Need to check find it in bends. For ticket 10
                        var bend_TBL = sReport.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == sUPPNode || r.BEND_NODE2 == sUPPNode || r.BEND_NODE3 == sUPPNode).FirstOrDefault();
                        if(bend_TBL!=null)
                        {
                            eL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_TO == bend_TBL.BEND_REF_NODE).FirstOrDefault();
                        }
                    }
                }
                else if (REST_IDs.Count == 1)
                {
                    eL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_RESAUX == REST_IDs[0]).FirstOrDefault();
                }
                else
                {
                    // With several restraints, a type 8 row is preferred for choosing the element,
                    // else the first row is used.
                    CII_REST_TBL rEST_TBL = sReport.CII_REST_TBLs.Where(r => REST_IDs.Contains(r.REST_ID) && r.REST_TYPE == 8).FirstOrDefault();
                    if (rEST_TBL == null)
                    {
                        rEST_TBL = sReport.CII_REST_TBLs.Where(r => REST_IDs.Contains(r.REST_ID)).FirstOrDefault();
                    }
                    eL_TBL = sReport.CII_EL_TBLs.Where(r => r.EL_RESAUX == rEST_TBL.REST_ID).FirstOrDefault();
                }
                // A node whose element cannot be resolved is skipped silently and gets no support
                // model.
                if (eL_TBL != null)
                {

                    int CNODE = 0;

                    bool IsSlopedTOS = CII_REST_TBL.IsSlopedTOS(sReport.CII_REST_TBLs, sUPPNode);
                    // First cannot fail here, because every candidate node came from the
                    // coordinate table through tNODEs.
                    CII_COOR_TBL cts = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == sUPPNode).First();
                    Point3D isPoint = new Point3D(cts.COOR_X9 * EL_PRITERO.GPS, cts.COOR_Y9 * EL_PRITERO.GPS, cts.COOR_Z9 * EL_PRITERO.GPS);

                    SUPP_PRITERO sUPP3DM = new SUPP_PRITERO(isPoint, eL_TBL, IsSlopedTOS);
                    sUPP3DM.sPDF = sPDF;
                    sUPP3DM.V3Ds = new List<MeshSupport3D>();
                    if (eL_TBL.EL_RESAUX != 0)
                        sUPP3DM.REST_ID = eL_TBL.EL_RESAUX;
                    sUPP3DM.NODE = sUPPNode;
                    sReport.SUPP_3DMs.Add(sUPP3DM);

                    // Holds every restraint type at the node, repeats included; it is replaced on
                    // each pass of the loop.
                    REST_TYPEs = (from r in sReport.CII_REST_TBLs where r.REST_NODE == sUPPNode select r.REST_TYPE).ToList();
                    // The CNODE comes from the first restraint row with a nonzero connected node.
                    // A hanger row below overrides it.
                    CII_REST_TBL rEST_TBL_CN = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && r.REST_CNODE != 0).FirstOrDefault();
                    if (rEST_TBL_CN != null) CNODE = rEST_TBL_CN.REST_CNODE;

                    IsAnchor = false;
                    if (HNODEs.Contains(sUPPNode))
                    {
                        L_HANGERS_TBL lh = sReport.L_HANGERS_TBLs.Where(r => r.NODE == sUPPNode).FirstOrDefault();
                        // A hanger with negative available space is treated as an anchor. The
                        // -1000 entry tells later code that this node has a hanger.
                        IsAnchor = lh != null && lh.AVAIL_SPACE < 0;
                        REST_TYPEs.Add(-1000);

                        L_HANGERS_TBL lhc = sReport.L_HANGERS_TBLs.Where(r => r.NODE == sUPPNode && r.CNODE != 0).FirstOrDefault();
                        if (lhc != null) CNODE = lhc.CNODE;
                    }

                    sUPP3DM.CNODE = CNODE;

                    bool isEquip = false;
                    // A reference pipe size of "-1" means the element has no nominal size. In that
                    // case it counts as equipment when both its EL_FROM and the support node are
                    // zero-weight rigid nodes, or when its OD exceeds EL_PRITERO.MaxPipeOD.
                    if (eL_TBL.EL_REF_PSIZE == "-1")
                    {
                        if (sReport.RBwithZeroWgtNodes.Contains(eL_TBL.EL_FROM) &&
                            sReport.RBwithZeroWgtNodes.Contains(sUPPNode))
                        {
                            isEquip = true;
                        }
                        else
                        {
                            isEquip = eL_TBL.EL_OD > EL_PRITERO.MaxPipeOD;
                        }
                    }
                    else
                    {
                        if (sReport.RBwithZeroWgtNodes.Contains(sUPPNode))
                        {
                            // Each end of the element other than the support node is checked. If
                            // that end is not a pipe element node, the support sits on equipment.
                            if (eL_TBL.EL_FROM != sUPPNode && !sReport.PipeELNodes.Contains(eL_TBL.EL_FROM))
                            {
                                isEquip = true;
                            }
                            else if (eL_TBL.EL_TO != sUPPNode && !sReport.PipeELNodes.Contains(eL_TBL.EL_TO))
                            {
                                isEquip = true;
                            }
                            else if (eL_TBL.EL_FROM != sUPPNode)
                            {
                                // Counts other elements meeting at EL_FROM whose direction is
                                // nearly perpendicular to this one, with |dot| < 0.01. If none
                                // exist the run ends there, and the support counts as equipment.
                                int count = (from r in sReport.CII_EL_TBLs where
                                             r.EL_ID != eL_TBL.EL_ID &&
                                             (r.EL_FROM == eL_TBL.EL_FROM || r.EL_TO == eL_TBL.EL_FROM) &&
                                            (r.EL_REF_VX * eL_TBL.EL_REF_VX + r.EL_REF_VY * eL_TBL.EL_REF_VY +r.EL_REF_VZ * eL_TBL.EL_REF_VZ).Abs() < 0.01
                                             select r).Count();
                                if (count == 0)
                                {
                                    isEquip = true;
                                }
                            }
                            else if (eL_TBL.EL_TO != sUPPNode)
                            {
                                // Same perpendicular-branch test as above, applied at the EL_TO
                                // end.
                                int count = (from r in sReport.CII_EL_TBLs
                                             where r.EL_ID != eL_TBL.EL_ID && (r.EL_FROM == eL_TBL.EL_TO || r.EL_TO == eL_TBL.EL_TO) 
                                             && (r.EL_REF_VX * eL_TBL.EL_REF_VX + r.EL_REF_VY * eL_TBL.EL_REF_VY + r.EL_REF_VZ * eL_TBL.EL_REF_VZ).Abs() < 0.01
                                             select r).Count();
                                if (count == 0)
                                {
                                    isEquip = true;
                                }
                            }
                        }
                    }

                    #region Mark Anchors
                    // Keeps restraints whose direction is not a single axis: both X and Z above
                    // 0.01, or |Y| between 0.1 and 0.9. Example: direction (0.707, 0, 0.707) is
                    // kept, (0, 1, 0) is not.
                    List<CII_REST_TBL> reSTs = (from r in sReport.CII_REST_TBLs where r.REST_NODE == sUPPNode && ((Math.Abs(r.REST_DIR_X) > 0.01 && Math.Abs(r.REST_DIR_Z) > 0.01) || (Math.Abs(r.REST_DIR_Y) > 0.1 &&  Math.Abs(r.REST_DIR_Y) < 0.9)) select r).ToList();
                    CII_REST_TBL cirt = sReport.CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == sUPPNode);
                    if (cirt != null)
                    {
                        // The jacket flag is read from the first restraint row at the node only; a
                        // hanger-only node keeps its default.
                        sUPP3DM.IsJacketSupport = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).First().REST_ISJACKET;
                    }
                    // Only an anchor type (1) can make a connected-node anchor, and only when the
                    // first restraint row names a CNODE.
                    if (REST_TYPEs.Contains(1))
                    {
                        //Only first rest_type value to determine the support type
                        sUPP3DM.IsCNodeAnchor = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).First().REST_CNODE != 0 ? true : false;
                    }
                    #endregion

                    // The last argument tells the mesh builder whether this support is tied to a
                    // connected node.
                    MeshSupport3D mSupport3D = new MeshSupport3D(eL_TBL, cts, REST_TYPEs, EndRigidNodes.Contains(sUPPNode), 
                        sReport.BendNodes.Contains(sUPPNode), isEquip, IsAnchor, reSTs, sUPP3DM.IsJacketSupport, sUPP3DM.CNODE > 0)
                    {
                        IsLatest = isLatestsReport,
                        IsStressed = true,
                        IsforSGen = isforSGen,
                        IsforSGenMultiColor = isforSGenMultiColor,
                        IsforSGenSolidColor = isforSGenSolidColor
                    };
                    // The mesh must be created before it is added to V3Ds, so that consumers of
                    // the list get built geometry.
                    mSupport3D.Create(isforPlan, heightforSmartISO, 1.0);
                    
                    sUPP3DM.V3Ds.Add(mSupport3D);

                    // This copies the full type list, including the -1000 hanger marker, onto the
                    // support.
                    sUPP3DM.REST_TYPEs.AddRange(REST_TYPEs);
                    sUPP3DM.COOR_TBL = cts;
                    sUPP3DM.IsEquipment = isEquip;
                }
            }

            //NPS
            foreach (string psize in sReport.SUPP_3DMs.Where(r => r.PSIZE != "-1").Select(r => r.PSIZE).Distinct())
            {
                //2021-08-31: Revised to add consider certain unit of already converted values
                foreach (SUPP_PRITERO sUPP3DM in sReport.SUPP_3DMs.Where(r => r.PSIZE == psize))
                {
                    // Supports that share a pipe size get the same label: the NPS value from
                    // PSize_NPS followed by an inch mark.
                    sUPP3DM.NPS = psize.PSize_NPS() + "\"";
                }
            }

            foreach (double od in sReport.SUPP_3DMs.Where(r => r.PSIZE == "-1").Select(r => r.OD).Distinct())
            {
                //2021-08-31: Revised to add consider certain unit of already converted values
                foreach (SUPP_PRITERO sUPP3DM in sReport.SUPP_3DMs.Where(r => r.PSIZE == "-1" && r.OD == od))
                {
                    // Supports with no nominal size are labelled by outside diameter and length
                    // unit. For example, OD 914.4 with unit MM gives "914.4 mm".
                    sUPP3DM.NPS = od.ToString() + " " + sReport.COOR_UNIT_L.ToString().ToLower();
                }
            }


        }




    }
}

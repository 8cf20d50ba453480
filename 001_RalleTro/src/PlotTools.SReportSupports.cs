/*
 * Builds 3D support models for a stress report and stores them in sReport.SUPP_3DMs. Every
 * overload forwards to one worker. The worker clears the list, then selects restraint and hanger
 * nodes whose Y coordinate lies inside a level's elevation band. For each node it picks an element
 * to attach the support to, sets the equipment, isPsvGuide, skewed-restraint, jacket and
 * connected-node flags, and builds one MeshSupport3D. A final pass gives each stored support an
 * NPS size label.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Media.Media3D;
namespace RalleTro
{
    public static partial class PlotTools
    {
        /// <summary>
        /// Whole-report overload: no PDF, level or node filter, so every support node is built,
        /// with a heightforSmartISO of 1.
        /// </summary>
        public static void Create_Supports3D_sReport(SReport sReport, bool isLatestsReport, bool isforPlan)
        {
            Create_Supports3D_sReport(sReport, null, isLatestsReport, isforPlan, null, null, null, 1);
        }

        /// <summary>
        /// Same as the overload above, but the three SGen flags are passed through to each
        /// MeshSupport3D.
        /// </summary>
        public static void Create_Supports3D_sReport(SReport sReport, bool isLatestsReport, bool isforPlan, bool isforSGen, bool isforSGenMultiColor, bool isforSGenSolidColor)
        {
            Create_Supports3D_sReport(sReport, null, isLatestsReport, isforPlan, null, null, null,1,isforSGen, isforSGenMultiColor, isforSGenSolidColor);
        }

        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, VSection vSection)
        {
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, vSection, null, 1);
        }

        /// <summary>
        /// PDF overloads take the report from sPDF.sReport and limit supports to the given level's
        /// elevation band.
        /// </summary>
        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level)
        {
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, null, 1);
        }

        /// <summary>
        /// heightforSmartISO is passed unchanged to MeshSupport3D.Create for every support.
        /// </summary>
        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, double heightforSmartISO)
        {
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, null, heightforSmartISO);
        }

        /// <summary>
        /// nODEs becomes the _sUPPNodes filter, so only support nodes also in this list are kept.
        /// </summary>
        public static void Create_Supports3D_sReport(SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, List<int> nODEs)
        {
            Create_Supports3D_sReport(null, sPDF, isLatestsReport, isforPlan, level, null, nODEs, 1);
        }

        /// <summary>
        /// Either _sReport or sPDF must be non-null, and _sReport wins when both are given.
        /// Supports are rebuilt from scratch on every call because SUPP_3DMs is cleared first.
        /// </summary>
        public static void Create_Supports3D_sReport(SReport _sReport, SPDF sPDF, bool isLatestsReport, bool isforPlan, Level level, VSection vSection, List<int> _sUPPNodes, double heightforSmartISO, bool isforSGen = false, bool isforSGenMultiColor = false, bool isforSGenSolidColor = false)
        {           
            SReport sReport = _sReport != null ? _sReport : sPDF.sReport;

            // With no level the band is ±999999999, which keeps every coordinate row. Otherwise a
            // node is kept when LowerEL <= COOR_Y <= UpperEL, with both bounds inclusive.
            var levelMinEL = level is null ? -999999999d : level.LowerEL;
            var levelMaxEL = level is null ? 999999999d : level.UpperEL;

            bool isPsvGuide = false;

            sReport.SUPP_3DMs.Clear();

            List<int> nODEs = sReport.CII_COOR_TBLs.Where(r => r.COOR_Y >= levelMinEL && r.COOR_Y <= levelMaxEL).Select(r => r.COOR_NODE).ToList();

            // Support nodes are the union of restraint nodes and hanger nodes in the band. A node
            // with several rows appears once after Distinct, and sorting makes supports get added
            // in ascending node order.
            List<int> sUPPNodes = sReport.CII_REST_TBLs.Where(r => nODEs.Contains(r.REST_NODE)).Select(r => r.REST_NODE).ToList();
            List<int> sUGENNodes = sReport.L_HANGERS_TBLs.Where(r => nODEs.Contains(r.NODE)).Select(r => r.NODE).Distinct().ToList();

            sUPPNodes.AddRange(sUGENNodes);
            sUPPNodes = sUPPNodes.Distinct().OrderBy(r => r).ToList();

            // A null filter keeps every node, while an empty list removes every support.
            if (_sUPPNodes != null) {
                sUPPNodes = sUPPNodes.Where(r => _sUPPNodes.Contains(r)).ToList();
            }

            // Support nodes whose coordinate row has an empty COOR_VH. Those touching exactly one
            // element are later passed to the mesh as isBranchWithSingleElm.
            List<int> nodesWithoutCoordinates = sUPPNodes.Join(sReport.CII_COOR_TBLs.Where(r => r.COOR_VH.Length == 0), r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();
            List<int> nodesWith1Elements = new List<int>();

            foreach (var item in nodesWithoutCoordinates)
            {
                if (sReport.CII_EL_TBLs.Where(r => r.EL_FROM == item || r.EL_TO == item).Count() == 1)
                {
                    nodesWith1Elements.Add(item);
                }
            }

            foreach (var sUPPNode in sUPPNodes)
            {
                // The element the support attaches to depends on how many distinct restraint IDs
                // the node has.
                List<int> rEST_IDs = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).Select(r => r.REST_ID).Distinct().ToList();

                CII_EL_TBL ceTBL;

                // Hanger-only node: take the first element touching it. If there is none, look for
                // a bend naming this node and use the element ending at that bend's reference
                // node.
                if (rEST_IDs.Count == 0)
                {
                    ceTBL = sReport.CII_EL_TBLs.Where(r => r.EL_FROM == sUPPNode || r.EL_TO == sUPPNode).FirstOrDefault();

                    if (ceTBL is null)
                    {
                        var ceBend = sReport.CII_BEND_TBLs.Where(r => r.BEND_NODE1 == sUPPNode || r.BEND_NODE2 == sUPPNode || r.BEND_NODE3 == sUPPNode).FirstOrDefault();

                        if (ceBend != null)
                        {
                            ceTBL = sReport.CII_EL_TBLs.Where(r => r.EL_TO == ceBend.BEND_REF_NODE).FirstOrDefault();
                        }
                    }
                    
                }
                else if (rEST_IDs.Count == 1)
                {
                    // A single restraint attaches to the element whose EL_RESAUX equals that
                    // restraint ID.
                    ceTBL = sReport.CII_EL_TBLs.Where(r => r.EL_RESAUX == rEST_IDs[0]).FirstOrDefault();
                }
                else
                {
                    // With several restraints, a REST_TYPE 8 row is preferred, else the first row.
                    // ceRest cannot be null here because rEST_IDs came from rows carrying these
                    // IDs.
                    var ceRest = sReport.CII_REST_TBLs.Where(r => rEST_IDs.Contains(r.REST_ID) && r.REST_TYPE == 8).FirstOrDefault();

                    if (ceRest is null)
                    {
                        ceRest = sReport.CII_REST_TBLs.Where(r => rEST_IDs.Contains(r.REST_ID)).FirstOrDefault();
                    }

                    ceTBL = sReport.CII_EL_TBLs.Where(r => r.EL_RESAUX == ceRest.REST_ID).FirstOrDefault();                    
                }

                // A node with no matching element is skipped and gets no SUPP_PRITERO at all.
                if (ceTBL != null)
                {
                    int cNODE = 0;

                    var isSloped = CII_REST_TBL.IsSlopedTOS(sReport.CII_REST_TBLs, sUPPNode);

                    // First() finds a row, because every node reaching this point was taken from
                    // CII_COOR_TBLs.
                    CII_COOR_TBL cCOOR = sReport.CII_COOR_TBLs.Where(r => r.COOR_NODE == sUPPNode).First();
                    // The X9, Y9 and Z9 coordinates are each multiplied by EL_PRITERO.GPS.
                    System.Windows.Media.Media3D.Point3D sPoint = new(cCOOR.COOR_X9 * EL_PRITERO.GPS, cCOOR.COOR_Y9 * EL_PRITERO.GPS, cCOOR.COOR_Z9 * EL_PRITERO.GPS);

                    // Only the load row with CASE "MAX" is used, so lOADS is null when the node
                    // has none.
                    LOADS_TBL lOADS = sReport.LOADS_TBLs.Where(r => r.NODE == sUPPNode && r.CASE == "MAX").FirstOrDefault();

                    var sUPP_PRITERO = new SUPP_PRITERO(sPoint, ceTBL, lOADS, isSloped);

                    sUPP_PRITERO.sPDF = sPDF;
                    sUPP_PRITERO.V3Ds = new List<MeshSupport3D>();

                    // REST_ID keeps its default when the element's EL_RESAUX is 0.
                    if (ceTBL.EL_RESAUX != 0)
                        sUPP_PRITERO.REST_ID = ceTBL.EL_RESAUX;

                    sUPP_PRITERO.NODE = sUPPNode;

                    sReport.SUPP_3DMs.Add(sUPP_PRITERO);

                    List<int> rEST_TYPEs = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).Select(r => r.REST_TYPE).ToList();

                    // cNODE comes from the first restraint row with a nonzero REST_CNODE, and
                    // stays 0 when there is none.
                    CII_REST_TBL CII_REST_TBL_cNODE = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && r.REST_CNODE != 0).FirstOrDefault();
                    if (CII_REST_TBL_cNODE != null)
                        cNODE = CII_REST_TBL_cNODE.REST_CNODE;
                    
                    // Reset per node so one hanger's flag does not carry over to the next support.
                    isPsvGuide = false;

                    // For hanger nodes, a negative AVAIL_SPACE sets isPsvGuide and -1000 is
                    // appended to the type list. A nonzero hanger CNODE replaces the one taken
                    // from the restraints.
                    if (sUGENNodes.Contains(sUPPNode))
                    {
                        var hanger = sReport.L_HANGERS_TBLs.Where(r => r.NODE == sUPPNode).FirstOrDefault();
                        isPsvGuide = hanger != null && hanger.AVAIL_SPACE < 0;

                        rEST_TYPEs.Add(-1000);

                        var nodeMatch = sReport.L_HANGERS_TBLs.Where(r => r.NODE == sUPPNode && r.CNODE != 0).FirstOrDefault();
                        
                        if (nodeMatch != null)
                        {
                            cNODE = nodeMatch.CNODE;
                        }
                    }

                    sUPP_PRITERO.CNODE = cNODE;

                    bool isEquipment = false;

                    // When EL_REF_PSIZE is "-1", the support counts as equipment if both EL_FROM
                    // and the node are in RBwithZeroWgtNodes, or if EL_OD exceeds
                    // EL_PRITERO.MaxPipeOD.
                    if (ceTBL.EL_REF_PSIZE == "-1")
                    {
                        if (sReport.RBwithZeroWgtNodes.Contains(ceTBL.EL_FROM) && sReport.RBwithZeroWgtNodes.Contains(sUPPNode))
                        {
                            isEquipment = true;
                        }
                        else if (ceTBL.EL_OD > EL_PRITERO.MaxPipeOD)
                        {
                            isEquipment = true;
                        }
                    }
                    else
                    {
                        // Otherwise only nodes in RBwithZeroWgtNodes can be equipment, and the
                        // first test is an element end other than the node that is not in
                        // PipeELNodes.
                        if (sReport.RBwithZeroWgtNodes.Contains(sUPPNode))
                        {
                            if (ceTBL.EL_FROM != sUPPNode && !sReport.PipeELNodes.Contains(ceTBL.EL_FROM))
                            {
                                isEquipment = true;
                            }
                            else if (ceTBL.EL_TO != sUPPNode && !sReport.PipeELNodes.Contains(ceTBL.EL_TO))
                            {
                                isEquipment = true;
                            }
                            else
                            {
                                // When neither test fires, the support is equipment unless the
                                // element's far end has another element with |dot product of
                                // directions| < 0.01. Example: ceTBL along (1,0,0) and a neighbour
                                // along (0,1,0) give 0, so the neighbour counts; a neighbour along
                                // (1,0,0) gives 1 and does not.
                                if (ceTBL.EL_FROM != sUPPNode)
                                {
                                    var tryELs = sReport.CII_EL_TBLs.Where(r => r.EL_ID != ceTBL.EL_ID && (r.EL_FROM == ceTBL.EL_FROM || r.EL_TO == ceTBL.EL_FROM) && (r.EL_REF_VX*ceTBL.EL_REF_VX + r.EL_REF_VY * ceTBL.EL_REF_VY + r.EL_REF_VZ * ceTBL.EL_REF_VZ).Abs() < 0.01);
                                    
                                    if (tryELs.Count() == 0)
                                    {
                                        isEquipment = true;
                                    }
                                }
                                else if (ceTBL.EL_TO != sUPPNode)
                                {
                                    var tryELs = sReport.CII_EL_TBLs.Where(r => r.EL_ID != ceTBL.EL_ID && (r.EL_FROM == ceTBL.EL_TO || r.EL_TO == ceTBL.EL_TO) && (r.EL_REF_VX * ceTBL.EL_REF_VX + r.EL_REF_VY * ceTBL.EL_REF_VY + r.EL_REF_VZ * ceTBL.EL_REF_VZ).Abs() < 0.01);

                                    if (tryELs.Count() == 0)
                                    {
                                        isEquipment = true;
                                    }
                                }
                            }

                        }
                    }
                   
                    var sUPPrEST = new List<CII_REST_TBL>();

                    // Collects skewed or inclined restraints. With Z up, a row qualifies if both
                    // its X and Y magnitudes exceed 0.01, or its Z magnitude lies strictly between
                    // 0.1 and 0.9. For example, (0.707, 0.707, 0) qualifies and (0, 0, 1) does
                    // not. The other branch swaps Y and Z.
                    if (EL_PRITERO.IsZUp)
                    {
                        sUPPrEST = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && ((r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Y.Abs() > 0.01) || (r.REST_DIR_Z.Abs() > 0.1 && r.REST_DIR_Z.Abs() < 0.9))).ToList();
                    }
                    else
                    {
                        sUPPrEST = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode && ((r.REST_DIR_X.Abs() > 0.01 && r.REST_DIR_Z.Abs() > 0.01) || (r.REST_DIR_Y.Abs() > 0.1 && r.REST_DIR_Y.Abs() < 0.9))).ToList();
                    }

                    // The jacket flag is read from the node's first restraint row, so hanger-only
                    // nodes keep the default.
                    var isJacketSupport = sReport.CII_REST_TBLs.FirstOrDefault(r => r.REST_NODE == sUPPNode);

                    if (isJacketSupport != null)
                    {
                        sUPP_PRITERO.IsJacketSupport = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).First().REST_ISJACKET;
                    }

                    // When any restraint is type 1, IsCNodeAnchor is true if the node's first
                    // restraint row has a nonzero REST_CNODE.
                    if (rEST_TYPEs.Contains(1))
                    {
                        sUPP_PRITERO.IsCNodeAnchor = sReport.CII_REST_TBLs.Where(r => r.REST_NODE == sUPPNode).First().REST_CNODE == 0 ? false : true;
                    }

                    var isBranchWithSingleElm = nodesWith1Elements.Contains(sUPPNode);
                    var isBendPointNode = sReport.BendNodes.Contains(sUPPNode);

                    // The last argument is true when a connected node was found above.
                    MeshSupport3D meshSupport3D = new(ceTBL, cCOOR, rEST_TYPEs, isBranchWithSingleElm, isBendPointNode, isEquipment, isPsvGuide, sUPPrEST, sUPP_PRITERO.IsJacketSupport, sUPP_PRITERO.CNODE > 0)
                    {
                        IsLatest = isLatestsReport,
                        IsStressed = true,
                        IsforSGen = isforSGen,
                        IsforSGenMultiColor = isforSGenMultiColor,
                        IsforSGenSolidColor = isforSGenSolidColor
                    };

                    // Create runs after the initializer has set IsLatest, IsStressed and the SGen
                    // flags.
                    meshSupport3D.Create(isforPlan, heightforSmartISO);

                    sUPP_PRITERO.V3Ds.Add(meshSupport3D);


                    sUPP_PRITERO.REST_TYPEs.AddRange(rEST_TYPEs);
                    sUPP_PRITERO.COOR_TBL = cCOOR;
                    sUPP_PRITERO.IsEquipment = isEquipment;
                }
            }


            // Supports with a PSIZE other than "-1" are labelled with PSize_NPS followed by a
            // double-quote character.
            foreach (var pSIZE in sReport.SUPP_3DMs.Where(r => r.PSIZE != "-1").Select(r => r.PSIZE).Distinct())
            {
                foreach (var item in sReport.SUPP_3DMs.Where(r => r.PSIZE == pSIZE))
                {
                    item.NPS = pSIZE.PSize_NPS() + "\"";
                }
            }

            // Supports with PSIZE "-1" are labelled by OD plus the report's length unit in lower
            // case. For example, OD 1200 with a unit printing as MM gives "1200 mm".
            foreach (var od in sReport.SUPP_3DMs.Where(r => r.PSIZE == "-1").Select(r => r.OD).Distinct())
            {
                foreach (var item in sReport.SUPP_3DMs.Where(r => r.PSIZE == "-1" && r.OD == od))
                {
                    item.NPS = od.ToString() + " " + sReport.COOR_UNIT_L.ToString().ToLower();
                }
            } 
        }
    }
}

/*
 * Builds the piping analysis tables from a PCF file, then moves restraints that sit on flange-face
 * reference nodes onto a nearby node. ReadPCF_M runs the fill and update steps in a fixed order.
 * It passes MAXEL and the three unit strings from SaveTextFileToDB_PCF_M into the later steps. It
 * also reconciles the coordinate unit in COOR_UNIT_L with the master unit in EL_PRITERO. The
 * flange-face step comes last because it reads the element, bend, rigid, coordinate and restraint
 * tables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using Xbim.Ifc;
using RalleTro.Tools;
using Xbim.Ifc4.Interfaces;
using System.Diagnostics.Eventing.Reader;

namespace RalleTro
{
    namespace S_GenM
    {
        public partial class SGenM
        {
            public void ReadPCF_M()
            {
                #region Revised Subroutine PCF to Tables
                int Node_N = 0;
                int MAXEL = 0;
                string UNITS_BORE = "";
                string UNITS_CO_ORDS = "";
                string UNITS_WEIGHT = "";
                // The unit strings start empty and are filled through ref parameters.
                SaveTextFileToDB_PCF_M(ref MAXEL, ref UNITS_BORE, ref UNITS_CO_ORDS, ref UNITS_WEIGHT);
                UNITS_PCF_BORE = UNITS_BORE;
                UNITS_PCF_CO_ORDS = UNITS_CO_ORDS;
                #region Fix Coordinates Unit
                // Case and dots are ignored, so "in.", "IN" and "Inch" all select inches. Any
                // other text, including an empty string, selects millimetres.
                if (UNITS_PCF_CO_ORDS.ToUpper().Replace(".", "")=="IN" || UNITS_PCF_CO_ORDS.ToUpper().Replace(".", "") == "INCH")
                {
                    COOR_UNIT_L=Unit_Ls.inch;
                }
                else
                {
                    COOR_UNIT_L=Unit_Ls.mm;
                }
                #endregion
                TableFill_PCF_ELEMENTS_M(ref MAXEL, UNITS_BORE, UNITS_CO_ORDS, UNITS_WEIGHT);
                TableFill_ELEMENTS_NEWSEGMENTS_M();
                Apply_Support_Mapping_Table_M(UNITS_CO_ORDS);
                Process_For_Dummy_Support_Addition_M();
                Elements_Sort();
                TableFill_PCF_ELEMENTS_RIGID_M(UNITS_WEIGHT);
                #region Fix Coordinates Unit Again Match Master Unit
                // An undecided master unit takes the file's unit. Otherwise the tables are
                // converted to the master unit: an inch file with a millimetre master is rescaled,
                // and COOR_UNIT_L then becomes mm.
                if (EL_PRITERO.UNIT_L==Unit_Ls.TBD)
                {
                    EL_PRITERO.UNIT_L = COOR_UNIT_L;
                }
                if (EL_PRITERO.UNIT_L != COOR_UNIT_L)
                {
                    TableUpdate_PCF_PerMasterUnit(EL_PRITERO.UNIT_L);
                    COOR_UNIT_L= EL_PRITERO.UNIT_L;
                }

                #endregion
                TableFill_PCF_CONTINUATIONs();
                TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace_M(UNITS_CO_ORDS);
                #endregion
            }
            public void TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace_M(string uNITS_CO_ORDS)
            {
                #region Subroutine
                #region Get All Nodes as List
                // Union drops duplicates. A zero bend node is left out.
                var NodesAll = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Union(
                    CII_BEND_TBLs.Where(r => r.BEND_NODE1 != 0).Select(r => r.BEND_NODE1)).Union(
                    CII_BEND_TBLs.Where(r => r.BEND_NODE2 != 0).Select(r => r.BEND_NODE2)).Union(
                    CII_BEND_TBLs.Where(r => r.BEND_NODE3 != 0).Select(r => r.BEND_NODE3)).ToList();
                #endregion
                #region Get Nodes At Flange
                // Nodes that rigids use as their reference node, zero excluded.
                var NodesFLFace = CII_RIGID_TBLs.Where(r => r.RIGI_REF_NODE != 0).Select(r => r.RIGI_REF_NODE).Distinct();
                #endregion
                #region Subroutine for Iteration
                // A restraint is handled only if its node is both a connected node and a rigid
                // reference node.
                Func<REF_REST_TBL, bool> txs = r => NodesAll.Contains(r.REST_NODE) && NodesFLFace.Contains(r.REST_NODE);
                var Updated_CII_REF_REST_TBLs = REF_REST_TBLs.Where(txs)
                             .Join(CII_COOR_TBLs,
                             r1 => r1.REST_NODE,
                             r2 => r2.COOR_NODE,
                             (r1, r2) => new
                             {
                                 REST_TBL = r1,
                                 Node_No = r1.REST_NODE,
                                 N_X = r2.COOR_X,
                                 N_Y = r2.COOR_Y,
                                 N_Z = r2.COOR_Z,
                                 OD = r2.COOR_REF_PSIZEN
                             }).ToList();
                #region sub routine
                foreach (var r1_1 in Updated_CII_REF_REST_TBLs)
                {
                    // A candidate lies within a sphere whose radius is 0.55 times the candidate's
                    // own COOR_REF_PSIZEN. For example, size 200 gives radius 110, so squared
                    // distances up to 12100 pass. Only nodes numbered above Node_CTB_Begin_At
                    // qualify.
                    Func<CII_COOR_TBL, bool> txu = r => r.COOR_NODE > Node_CTB_Begin_At && r.COOR_NODE != r1_1.Node_No &&
                    ((r.COOR_X - r1_1.N_X) * (r.COOR_X - r1_1.N_X) +
                    (r.COOR_Y - r1_1.N_Y) * (r.COOR_Y - r1_1.N_Y) +
                    (r.COOR_Z - r1_1.N_Z) * (r.COOR_Z - r1_1.N_Z) <= 1.1 * r.COOR_REF_PSIZEN * 1.1 * r.COOR_REF_PSIZEN / 4);
                    var Connected_Node_Rows = CII_COOR_TBLs.Where(txu);
                    if (Connected_Node_Rows.Count() > 0)
                    {
                        // Sorting uses the signed node-number difference, so the lowest-numbered
                        // candidate wins, even when it is below the restraint's node.
                        var Node_Row = Connected_Node_Rows.OrderBy(r => (r.COOR_NODE - r1_1.Node_No));
                        var First_Node_Row = Node_Row.First();
                        r1_1.REST_TBL.REST_NODE = First_Node_Row.COOR_NODE;
                        // Picks the largest-OD element on the new node. Ties go to the element
                        // with the smallest absolute Y component.
                        var ELs = CII_EL_TBLs.Where(r => r.EL_FROM == First_Node_Row.COOR_NODE || r.EL_TO == First_Node_Row.COOR_NODE).OrderByDescending(r => r.EL_OD).ThenBy(r => Math.Abs(r.EL_REF_VY));
                        var EL_Max_OD = ELs.FirstOrDefault();
                        if (EL_Max_OD != null)
                        {
                            // Dropping Y gives the horizontal direction. An element along Y gives
                            // zero length and is stored without normalising.
                            Vector3D vhh = new Vector3D(EL_Max_OD.EL_REF_VX, 0, EL_Max_OD.EL_REF_VZ);
                            if (vhh.Length > 0) vhh.Normalize();
                            r1_1.REST_TBL.REST_R_PSIZE = EL_Max_OD.EL_REF_PSIZE;
                            r1_1.REST_TBL.REST_VHH = vhh;
                        }
                    }
                }
                #endregion
                #endregion
                #endregion
            }
        }
    }
}

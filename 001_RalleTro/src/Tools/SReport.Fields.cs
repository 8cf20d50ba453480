/*
 * Derives node sets for a pipe-stress report from the loaded model tables (elements, restraints,
 * bends, rigids, hangers, reducers, coordinates) and exposes report metadata such as the job name,
 * units, north direction and the ISO generation case. Most node lists are built on first read and
 * kept in the private fields below; in this file those fields are assigned only while still null,
 * so each list reflects the tables as they stood at that first read. EndNodes relies on BendNodes,
 * and NODES_ContinuedOnly relies on EndNodes. JunctionNodes_PCF, RBIDswZeroWgt and ReducerNodes
 * are recomputed on every read.
 */
using System;
using System.Data;

using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using HelixToolkit.Wpf;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.XPath;

using System.Windows.Shapes;
using System.Drawing;
using System.Xml.Linq;

using SkiaSharp;
using PDFtoImage;
using Xbim.Ifc;
using sPoint = System.Windows.Point;
using WColors = System.Windows.Media.Colors;
using BColors = System.Drawing.Color;
using Xbim.Ifc4.Interfaces;
using RalleTro.Extensions;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.QuantityResource;
using System.Security;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public string PGMVer;
        public StressReportFileType stressReportFileType = StressReportFileType.AutoPIPE;
        /// <summary>
        /// Caches for the node-list properties; each stays null until its property is first read,
        /// then holds the computed list.
        /// </summary>
        private List<int> bendNodes;
        private List<int> suppNodes;
        private List<int> tieRodNodes;
        private List<int> restNodes;
        private List<int> junctionNodes;
        private List<int> rBwithZeroWgtNodes;
        private List<int> pipeELNodes;
        private List<int> rBNodes;
        private List<int> endNodes;

        public string PRJ_NAME { get => pRJ_NAME; set => pRJ_NAME = value; }
        public string JOBNAME
        {
            get
            {
                // The directory and extension are dropped and the rest upper-cased, so a report
                // path ending in pump_line.c2 gives PUMP_LINE.
                string sFileName = System.IO.Path.GetFileNameWithoutExtension(ReportFileFullPath);
                return sFileName.ToUpper();
            }
        }
        public string JOBNAME2
        {
            get
            {
                // When the job name has an underscore, only the first piece from Split2 is
                // returned; otherwise the full upper-cased name is.
                if (JOBNAME.InStr("_") > 0)
                {
                    string[] ss = JOBNAME.Split2("_");
                    string code = ss[0];
                    return code;
                }
                else
                    return JOBNAME;
            }
        }
        public Unit_Ls COOR_UNIT_L
        {
            get
            {
                return cOOR_UNIT_L;
            }
            set
            {
                cOOR_UNIT_L = value;
                // The coordinate length unit is also pushed to EL_PRITERO so both stay in step.
                EL_PRITERO.UNIT_L = value;
            }
        }


        public string FUNITS2
        {
            get { return fUNITS2; }
            set
            {
                // Every period is stripped on assignment, so "in." is stored as "in"; a null value
                // would throw here.
                fUNITS2 = value.Replace(".", "");
            }
        }


        public DateTime FDate { get; set; }
        public string NorthDir
        {
            get => northDir; set
            {
                northDir = value;
                // The new direction is pushed to VBox.NorthDir and to every box already in VBoxes
                // so they all share it.
                VBox.NorthDir = value;
                foreach (VBOX vbox in VBoxes)
                {
                    vbox.NorthDir = value;
                }
            }
        }

        /// <summary>
        /// 1 only when NorthDir is exactly "-Z"; any other value, null included, gives 0.
        /// </summary>
        public int DirOpt { get => NorthDir == "-Z" ? 1 : 0; }

        /// <summary>
        /// An empty path gives an empty string instead of reaching GetDirectoryName.
        /// </summary>
        public string ReportFileDirectory { get => ReportFileFullPath == "" ? "" : System.IO.Path.GetDirectoryName(ReportFileFullPath); }
        public List<int> BendNodes

        {
            get
            {
                // Each bend adds up to three nodes; a zero node number is treated as an unused
                // slot and skipped. Duplicates across bends are kept.
                if (bendNodes == null)
                {
                    bendNodes = new List<int>();
                    foreach (CII_BEND_TBL bend in CII_BEND_TBLs)
                    {
                        if (bend.BEND_NODE1 != 0)
                            bendNodes.Add(bend.BEND_NODE1);
                        if (bend.BEND_NODE2 != 0)
                            bendNodes.Add(bend.BEND_NODE2);
                        if (bend.BEND_NODE3 != 0)
                            bendNodes.Add(bend.BEND_NODE3);
                    }
                }

                return bendNodes;
            }
        }

        public List<int> SuppNodes
        {
            get
            {
                if (suppNodes == null)
                {
                    // Restraint nodes plus hanger nodes, deduplicated; unlike RestNodes, zero
                    // restraint nodes are not filtered out and nodes need no coordinate row.
                    suppNodes = CII_REST_TBLs.Select(r => r.REST_NODE).ToList();
                    suppNodes.AddRange(L_HANGERS_TBLs.Select(r => r.NODE).ToList());
                    suppNodes = suppNodes.Distinct().ToList();
                }

                return suppNodes;
            }
        }

        public List<int> TieRodNodes
        {
            get
            {
                if (tieRodNodes == null)
                {
                    // Keeps restraints of type 5, 6 or 7 that have a connected node and whose
                    // REST_ID matches some element's EL_RBAUX, then returns their own nodes once
                    // each.
                    tieRodNodes = CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && (r.REST_TYPE == 5 || r.REST_TYPE == 6 || r.REST_TYPE == 7))
                        .Join(CII_EL_TBLs.Where(r => r.EL_RBAUX > 0), r1 => r1.REST_ID, r2 => r2.EL_RBAUX, (r1, r2) => r1.REST_NODE)
                     .Distinct()
                     .ToList();
                }

                return tieRodNodes;
            }
        }

        public List<int> NODES_ContinuedOnly //spring hanger node which is connected from end node
        {
            get
            {
                // For each continued node, the first element joining it to an end node is found,
                // checking the from side and then the to side; the end node on the far side is
                // added, not the continued node. Continued nodes with no such element add nothing.
                if (nODES_ContinuedOnly == null)
                {
                    nODES_ContinuedOnly = new List<int>();

                    foreach (int r1 in NODES_Continued)
                    {
                        CII_EL_TBL el = CII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == r1 && EndNodes.Contains(r.EL_TO));
                        if (el != null)
                        {
                            nODES_ContinuedOnly.Add(el.EL_TO);
                            continue;
                        }
                        el = CII_EL_TBLs.FirstOrDefault(r => r.EL_TO == r1 && EndNodes.Contains(r.EL_FROM));
                        if (el != null)
                        {
                            nODES_ContinuedOnly.Add(el.EL_FROM);
                            continue;
                        }
                    }
                }

                return nODES_ContinuedOnly;
            }
        }

        public List<int> RestNodes
        {
            get
            {
                if (restNodes == null)
                {
                    // Nonzero restraint nodes and hanger nodes are merged, then the join with
                    // CII_COOR_TBLs keeps only those having a coordinate row; a node with two
                    // coordinate rows would appear twice.
                    restNodes = CII_REST_TBLs.Where(r => r.REST_NODE != 0).Select(r => r.REST_NODE).Union(L_HANGERS_TBLs.Select(r => r.NODE)).Distinct().Join(CII_COOR_TBLs, r1 => r1, r2 => r2.COOR_NODE, (r1, r2) => r1).ToList();
                }

                return restNodes;
            }
        }

        public List<int> JunctionNodes
        {
            get
            {
                if (junctionNodes == null)
                {
                    // Every element contributes both its end nodes, so a node listed more than
                    // twice joins three or more elements: node 30 in elements 20-30, 30-40 and
                    // 30-50 counts 3 and is a junction, while a straight-run node counts 2.
                    List<int> allNodes = CII_EL_TBLs.Select(r => r.EL_FROM).ToList();//this has many branch
                    allNodes.AddRange(CII_EL_TBLs.Select(r => r.EL_TO).ToList());
                    junctionNodes = allNodes.GroupBy(r => r).Where(gr => gr.Count() > 2).Select(r => r.Key).Distinct().ToList();
                }

                return junctionNodes;
            }
        }

        public List<int> JunctionNodes_PCF
        {
            get
            {
                // Same count as JunctionNodes, applied to the PCF element table.
                List<int> allNodes = PCF_EL_TBLs.Select(r => r.EL_FROM).ToList();
                allNodes.AddRange(PCF_EL_TBLs.Select(r => r.EL_TO).ToList());
                return allNodes.GroupBy(r => r).Where(gr => gr.Count() > 2).Select(r => r.Key).Distinct().ToList();
            }
        }

        public List<int> RBwithZeroWgtNodes
        {
            get
            {
                if (rBwithZeroWgtNodes == null)
                {
                    // Zero-weight rigid IDs are collected first; then both end nodes of every
                    // element referencing one of them through EL_RBAUX are returned once each.
                    List<int> RIGI_IDs = CII_RIGID_TBLs.Where(r => r.RIGI_WGT == 0).Select(r => r.RIGI_ID).ToList();
                    rBwithZeroWgtNodes = CII_EL_TBLs.Where(r => RIGI_IDs.Contains(r.EL_RBAUX)).Select(r => r.EL_FROM).
                                          Union(CII_EL_TBLs.Where(r => RIGI_IDs.Contains(r.EL_RBAUX)).Select(r => r.EL_TO)).Distinct().
                                          ToList();
                }

                return rBwithZeroWgtNodes;
            }
        }

        public List<int> PipeELNodes
        {
            get
            {
                if (pipeELNodes == null)
                {
                    // Elements with a pipe size other than "-1" and neither a rigid nor an
                    // expansion-joint reference count as pipe; both of their end nodes are
                    // returned once each.
                    pipeELNodes = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1" && r.EL_RBAUX == 0 && r.EL_EJAUX == 0).Select(r => r.EL_FROM).
                                          Union(CII_EL_TBLs.Where(r => r.EL_REF_PSIZE != "-1" && r.EL_RBAUX == 0 && r.EL_EJAUX == 0).Select(r => r.EL_TO)).Distinct().ToList();
                }

                return pipeELNodes;
            }
        }

        public List<int> RBIDswZeroWgt
        {
            get
            {
                // One entry per element that references a zero-weight rigid, so a rigid ID used by
                // two elements appears twice.
                return CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Join(CII_RIGID_TBLs.Where(r => r.RIGI_WGT == 0), r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r2.RIGI_ID).ToList();
            }
        }

        public List<int> RBNodes
        {
            get
            {
                if (rBNodes == null)
                {
                    // Both end nodes of every element carrying a rigid reference, deduplicated.
                    rBNodes = CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Select(r => r.EL_FROM).
                                          Union(CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Select(r => r.EL_TO)).Distinct().ToList();
                }

                return rBNodes;
            }
        }

        public List<int> EndNodes
        {
            get
            {
                if (endNodes == null)
                {
                    // (element, node) pairs from both ends are unioned and grouped by node; a node
                    // in exactly one pair is an end. Elements 10-20 and 20-30 give 10 and 30,
                    // since 20 appears in two pairs. Bend nodes are then removed.
                    endNodes = CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_FROM }).Union(CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_TO })).GroupBy(r => r.NODE).Where(gr => gr.Count() == 1).Select(gr => gr.Key).ToList();
                    endNodes.RemoveAll(r => BendNodes.Contains(r));

                    List<int> actualNodes = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Distinct().ToList();
                    // A type-1 restraint whose connected node is itself on an element ties two
                    // points of the model, so both its node and its connected node stop counting
                    // as ends.
                    foreach (CII_REST_TBL rest in CII_REST_TBLs.Where(r1 => r1.REST_TYPE == 1 && r1.REST_CNODE > 0 && actualNodes.Contains(r1.REST_CNODE)))
                    {
                        endNodes.Remove(rest.REST_NODE);
                        endNodes.Remove(rest.REST_CNODE);
                    }
                }

                return endNodes;
            }
        }

        public List<int> ReducerNodes
        {
            // Large-end node of each reducer, in table order, recomputed per read.
            get { return CII_REDU_TBLs.Select(r => r.REDU_NODE_LARGE).ToList(); }
        }

        public bool IsIncludeUndergroundSupports
        {
            get
            {
                int[] rest_types = new int[] { 36, 37, 38 }; //36-Y-Type Buried Slide; 37-X-Type Buried Slide; 38-Z-Type Buried Slide
                // A node qualifies only when exactly three restraints of these types sit on it; a
                // node with two of them does not.
                var ss = CII_REST_TBLs.Where(r => rest_types.Contains(r.REST_TYPE)).GroupBy(gr => new { gr.REST_NODE }).Where(r => r.Count() == 3).Select(gr => gr.Key);
                if (ss.Count() > 0)
                    return true;
                else
                    return false;
            }
        }


        #region Standard PGM Data

        /// <summary>
        /// Null until a value is assigned.
        /// </summary>
        public double? STDGap { get; set; }
        public double? STDMu { get; set; }
        public double? STDMuLateral { get; set; }
        #endregion

        /// <summary>
        /// Static, so one value is shared by every SReport.
        /// </summary>
        public static DateTime Date_C2Input_Echo { get; set; }

        public int C2ISOGenCase
        {
            get
            {
                int iGenCase = 0;
                bool isTrue = false;
                if (!isTrue)
                {
                    // Cases 6 and 5 need at least one reference file and every one having an sPDF,
                    // with 6 chosen when IsControlled_C2ISOBreak holds. Otherwise 3 is returned
                    // when no element has line number "UNKNOWN" and IsLineNoIntegral holds, and 1
                    // in all other cases, including an empty reference-file table.
                    if (REF_FILES_TBLs.Count > 0 && REF_FILES_TBLs.Where(r => r.sPDF == null).Count() == 0)
                    {
                        if (IsControlled_C2ISOBreak)
                            iGenCase = 6;
                        else
                            iGenCase = 5;
                    }
                    else
                    {
                        if (CII_EL_TBLs.Where(r => r.EL_REF_LINENO == "UNKNOWN").Count() == 0 && IsLineNoIntegral)
                            iGenCase = 3;
                        else
                            iGenCase = 1;
                    }
                }

                return iGenCase;
            }
        }

        public bool IsForSGen { get => isForSGen; }
    }
}

/*
 * Builds a STAAD model from 3D steel members and loads, with optional matching sPDF records.
 * Members are copied one by one with their end points merged into shared nodes, then
 * SplitSteelMembers runs on the model's members and nodes. Loads are kept only for member IDs left
 * after that split and are numbered in sequence. A reference node is then picked from the column
 * start points, possibly in a rotated frame. Finally the model is rotated and translated,
 * renumbered, and members with a strongly vertical VDir are adjusted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Steel;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Windows.Media.Media3D;
using System.Windows;
using HelixToolkit.Wpf;
using Xbim.Ifc;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        public static void ConvertFromStrSteels(List<SteelMember3D> steelMember3Ds, List<SteelLoad3D> steelLoad3Ds, List<SPDF> sPDFs, STAADModel sTAADModel)
        {
            // Two points closer than lenlimit are treated as one node; the limit is 1 in mm
            // units and 0.03937007874015748 otherwise.
            var lenlimit = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 0.03937007874015748;
            // Members with ID 0 are skipped. Sorting by the start point's X, then Z, then Y sets
            // the order in which new nodes enter Nodes. That order decides which node a later
            // nearby point merges into.
            foreach (var item in steelMember3Ds.Where(r => r.ID != 0).OrderBy(r => r.SteelNode1.CoordPoint.X).ThenBy(r => r.SteelNode1.CoordPoint.Z).ThenBy(r => r.SteelNode1.CoordPoint.Y))
            {
                Point3D sp = new Point3D(item.SteelNode1.CoordPoint.X, item.SteelNode1.CoordPoint.Y, item.SteelNode1.CoordPoint.Z);
                Point3D ep = new Point3D(item.SteelNode2.CoordPoint.X, item.SteelNode2.CoordPoint.Y, item.SteelNode2.CoordPoint.Z);
                SteelMember3D sM = new SteelMember3D(item.NorthDir, item.ID, true) { SecName = item.SecName, BeamType = item.BeamType, MemberStandard = item.MemberStandard };
                // The first existing node closer than lenlimit is reused, so members that meet
                // share one node object. In mm, a start at (1000,0,0) beside a node at
                // (1000.4,0,0) is 0.4 away and reuses it.
                var node = sTAADModel.Nodes.FirstOrDefault(r => r.CoordPoint.DistanceTo(sp) < lenlimit);
                if (node != null)
                {
                    sM.SteelNode1 = node;
                }
                else
                {
                    // A new node keeps the input node's No and copies its coordinates.
                    node = new SteelNode() { No = item.SteelNode1.No, CoordPoint = new Point3D(sp.X, sp.Y, sp.Z) };
                    sTAADModel.Nodes.Add(node);
                    sM.SteelNode1 = sTAADModel.Nodes.Last();
                }
                var node1 = sTAADModel.Nodes.FirstOrDefault(r => r.CoordPoint.DistanceTo(ep) < lenlimit);
                if (node1 != null)
                {
                    sM.SteelNode2 = node1;
                }
                else
                {
                    node1 = new SteelNode() { No = item.SteelNode2.No, CoordPoint = new Point3D(ep.X, ep.Y, ep.Z) };
                    sTAADModel.Nodes.Add(node1);
                    sM.SteelNode2 = sTAADModel.Nodes.Last();
                }
                var beta = item.BetaDeg;
                // A zero beta is not assigned, so sM keeps the value set by its constructor.
                if (!beta.Equals(0))
                    sM.BetaDeg = beta;
                sTAADModel.Members.Add(sM);
            }
            SplitSteelMembers(sTAADModel.Members, sTAADModel.Nodes);
            //Datadriven 1 sPDf for each steSteelbeam

            List<int> validBeamIDs = sTAADModel.Members.Select(r => r.ID).ToList();
            // The sPDF join is a left join. A null LOAD_TBL uses key -1, and a load with no
            // matching sPDF gets an empty Name_sPDF2.
            var steelMember2Ds = from r1 in steelLoad3Ds.Where(r => validBeamIDs.Contains(r.BeamID))
                                 join r2 in sTAADModel.Members on r1.BeamID equals r2.ID
                                 join r3 in sPDFs on (r1.LOAD_TBL != null ? r1.LOAD_TBL.ISO_FID : -1) equals r3.FILE_ID into r3D
                                 from r3 in r3D.DefaultIfEmpty()
                                 select new { r1.CoordPoint0, r1.CoordPoint1, r1.DisPipeFromColumn, r1.LOAD_TBL, SteelBeam = r2, Name_sPDF2 = r3 != null ? r3.Name_sPDF2 : "" };
            int loadNo = 0;
            // Load numbers start at 1 and follow member ID, then distance from the column.
            foreach (var item in steelMember2Ds.OrderBy(r => r.SteelBeam.ID).ThenBy(r => r.DisPipeFromColumn))
            {
                loadNo++;
                sTAADModel.SteelLoad3Ds.Add(new SteelLoad3D(loadNo) { OnSteelMember3D = item.SteelBeam, DisPipeFromColumn = item.DisPipeFromColumn, CoordPoint0 = new Point3D(item.CoordPoint0.X, item.CoordPoint0.Y, item.CoordPoint0.Z), CoordPoint1 = new Point3D(item.CoordPoint1.X, item.CoordPoint1.Y, item.CoordPoint1.Z), Name_sPDF2 = item.Name_sPDF2, LOAD_TBL = item.LOAD_TBL, LOAD_TBL_NEW = new LOADS_TBL() { CASE = "MAX" } });
                // LOAD_TBL_NEW starts with CASE "MAX" and is then filled from the load's original
                // LOAD_TBL.
                sTAADModel.SteelLoad3Ds.Last().LOAD_TBL_NEW.UpdateforSTAAD(sTAADModel.SteelLoad3Ds.Last().LOAD_TBL);
            }
            //Adjust Model by north for Refnode selection;
            var angleR = sTAADModel.RotatedAngle * Math.PI / 180;
            var cosa = Math.Cos(angleR);
            var sina = Math.Sin(angleR);
            // The candidates are the start nodes of column members. If there are none, Min or
            // First below throws.
            List<(int Node, Point3D Loc)> nodeNcoordinates = sTAADModel.Members.Where(r => r.BeamType == BeamTypes.Column).Select(r => (r.SteelNode1.No, new Point3D(r.SteelNode1.CoordPoint.X, r.SteelNode1.CoordPoint.Y, r.SteelNode1.CoordPoint.Z))).ToList();
            List<(int Node, Point3D Loc)> nodeNcoordinates1 = new List<(int Node, Point3D Loc)>();
            if (sTAADModel.IsRotated)
            {
                foreach (var item in nodeNcoordinates)
                {
                    // Rotates the point about the Y axis by RotatedAngle. At 90°, (1,0,0) becomes
                    // (0,0,-1).
                    Point3D point = new Point3D(item.Loc.Z * sina + item.Loc.X * cosa, item.Loc.Y, item.Loc.Z * cosa - item.Loc.X * sina);
                    nodeNcoordinates1.Add((item.Node, point));
                }

                var refX = nodeNcoordinates1.Min(r => r.Loc.X);
                var refY = nodeNcoordinates1.Min(r => r.Loc.Y);
                // The Z reference is the minimum for TranslateOption -1 or 0, and the maximum
                // otherwise.
                double refZ = (sTAADModel.TranslateOption == -1 || sTAADModel.TranslateOption == 0) ? nodeNcoordinates1.Min(r => r.Loc.Z) : nodeNcoordinates1.Max(r => r.Loc.Z);
                double tolV = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25 : 1;
                // Offsets from the reference are divided by tolV (25 in mm, otherwise 1) and made
                // integers. Points whose X offsets give the same integer then fall through to Z,
                // then Y.
                nodeNcoordinates1 = nodeNcoordinates1.OrderBy(r => ((r.Loc.X - refX).Abs() / tolV).ToInt32()).ThenBy(r => ((r.Loc.Z - refZ).Abs() / tolV).ToInt32()).ThenBy(r => ((r.Loc.Y - refY).Abs() / tolV).ToInt32()).ToList();
            }
            else
            {
                // Without rotation the column order from Members is kept unchanged.
                foreach (var item in nodeNcoordinates)
                {
                    nodeNcoordinates1.Add((item.Node, item.Loc));
                }
            }
            sTAADModel.RefNode = sTAADModel.Nodes.First(r => r.No == nodeNcoordinates1.First().Node);
            sTAADModel.RefNode_X = sTAADModel.RefNode.CoordPoint.X;
            sTAADModel.RefNode_Y = sTAADModel.RefNode.CoordPoint.Y;
            sTAADModel.RefNode_Z = sTAADModel.RefNode.CoordPoint.Z;
            // X and Z translation use the reference node only when TranslateOption is -1,
            // otherwise 0. Y always uses RefNode_Y.
            sTAADModel.RotateAndTranslate(false, sTAADModel.RefNode, sTAADModel.RotatedAngle, sTAADModel.RefNode.No, sTAADModel.TranslateOption == -1 ? sTAADModel.RefNode_X : 0, sTAADModel.RefNode_Y, sTAADModel.TranslateOption == -1 ? sTAADModel.RefNode_Z : 0);
            //Adjust Model by North for Refnode selection Completed
            sTAADModel.Renumber(sTAADModel.TranslateOption);
            // Only members whose VDir Y component exceeds 0.99 in magnitude are passed.
            AdjustColumnCoordinates(sTAADModel.Members.Where(r => r.VDir.Y.Abs() > 0.99).ToList(), sTAADModel.Nodes);
        }
    }
}

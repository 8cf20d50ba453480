/*
 * Reworks a STAAD steel frame model held in this partial class, mostly in place. The Members,
 * Nodes and SteelLoad3Ds collections are edited directly. Node objects are shared between members,
 * so a coordinate written to one node is seen by every member that ends there. Renumber orders
 * nodes and members spatially, and SplitSteelMembers and AdjustColumnCoordinates repair member
 * topology. RotateAndTranslate and RotateLoadsforSaving turn geometry and load tables about the
 * vertical Y axis. CheckIntegrity collects warnings into a message, and the static helpers pick a
 * length unit and ask before discarding unsaved input.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// 2020.0122 #UPDATE_RENUMBER
        /// </summary>
        /// <param name="translateOption"></param>
        public void Renumber(int translateOption)
        {
            // Negating every member ID and node number marks all old values as pending, given they
            // start positive. After the column pass, any node still below zero has not been
            // renumbered yet, which the filter in the second node pass relies on.
            foreach (SteelMember3D steelMember3D in Members) steelMember3D.ID *= -1; //ID 재 부여된 후
            foreach (SteelNode steelNode in Nodes) steelNode.No *= -1; //ID 재 부여된 후


            #region 1. Get Rule, Column, Node
            // Union drops a node shared by two columns, so each column end node gets exactly one
            // new number.
            var steelNode_Column = Members.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.SteelNode1).Union(
                Members.Where(r => r.BeamType == BeamTypes.Column).Select(r => r.SteelNode2));
            // Covers both ends of every member that is not a horizontal beam, so column nodes
            // appear here again; the sign filter below skips them.
            var steelNode_Other = Members.Where(r => !r.IsHoriBeam).Select(r => r.SteelNode1).Union(
                Members.Where(r => !r.IsHoriBeam).Select(r => r.SteelNode2));
            var steelMembers = Members;


            // Min throws on an empty sequence, so the model needs at least one column member.
            var refX = steelNode_Column.Min(r => r.CoordPoint.X);
            var refY = steelNode_Column.Min(r => r.CoordPoint.Y);
            // With translateOption -1 or 0, the Z keys count from the lowest column node; any
            // other value counts from the highest.
            var refZ = (translateOption == -1 || translateOption == 0)
                ? steelNode_Column.Min(r => r.CoordPoint.Z)
                : steelNode_Column.Max(r => r.CoordPoint.Z);
            // Sets the width of the sorting band: 25 when the global length unit is mm, otherwise
            // 1.
            var tolV = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 25 : 1;

            // Each key is the distance from the reference divided by tolV, then made an integer.
            // Example in mm with refX 0: X values 10 and 12 give 0.4 and 0.48, so they share a key
            // and Z, then Y, decide. X 5010 gives about 200, so it sorts after both.
            steelNode_Column = steelNode_Column.OrderBy(r => ((r.CoordPoint.X - refX).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.CoordPoint.Z - refZ).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.CoordPoint.Y - refY).Abs() / tolV).ToInt32()).ToList();
            steelNode_Other = steelNode_Other.OrderBy(r => ((r.CoordPoint.X - refX).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.CoordPoint.Z - refZ).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.CoordPoint.Y - refY).Abs() / tolV).ToInt32()).ToList();

            // Members are ordered only by their first node, with the same banded keys. ToList
            // builds a new list, so Members itself keeps its order.
            steelMembers = steelMembers.OrderBy(r => ((r.SteelNode1.CoordPoint.X - refX).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.SteelNode1.CoordPoint.Z - refZ).Abs() / tolV).ToInt32())
                        .ThenBy(r => ((r.SteelNode1.CoordPoint.Y - refY).Abs() / tolV).ToInt32()).ToList();
            #endregion

            #region 4-1. Renumber Nodes including column
            int loopNum = 0;
            // Column nodes take numbers 1 to n first, in sorted order.
            foreach (var steelNode in steelNode_Column)
            {
                loopNum += 1;
                steelNode.No = loopNum;
            }
            // The remaining non-column nodes continue the count from n+1. Only nodes still
            // negative are taken, so no column node is numbered twice.
            foreach (var steelNode in steelNode_Other.Where(r => r.No < 0))
            {
                loopNum += 1;
                steelNode.No = loopNum;
            }
            #endregion

            #region 4-2. Renumber Mbmers
            // Member IDs restart at 1 in sorted order. Dictionary.Add throws if two members share
            // an old ID.
            loopNum = 0;
            Dictionary<int, int> oldIDAndnewID = new Dictionary<int, int>();
            foreach (var steelMember in steelMembers)
            {
                loopNum += 1;
                oldIDAndnewID.Add(steelMember.ID, loopNum);
                steelMember.ID = loopNum;
            }
            #endregion

            #region 1. 방향을 뒤집고 싶은 Col 필터
            // This test reads the TranslateOption member, not the translateOption argument. Here
            // each non-horizontal member is reversed so that its first end has the smaller X, or
            // with equal X the smaller Z.
            if (TranslateOption == -1 || TranslateOption == 0)
            {
                foreach (var item in (from r in Members
                                      where !r.IsHoriBeam && ((r.X1 > r.X2) || ((r.X1 == r.X2) && r.Z1 > r.Z2))
                                      select r))
                {
                    item.SwapDirection(SteelLoad3Ds);
                }
            }
            else
            {
                // In this branch, with equal X, the end with the larger Z becomes the first end
                // instead.
                foreach (var item in (from r in Members
                                      where !r.IsHoriBeam && ((r.X1 > r.X2) || ((r.X1 == r.X2) && r.Z1 < r.Z2))
                                      select r))
                {
                    item.SwapDirection(SteelLoad3Ds);
                }
            }
            #endregion

        }
        /// <summary>
        /// 만약 Node X, Z가 같으면 적용안됨.
        /// </summary>
        /// <param name="steelMembers"></param>
        private static void SplitSteelMembers(List<SteelMember3D> steelMembers, List<SteelNode> steelNodes)
        {
            // New members are numbered upward from the current highest ID. Max throws if either
            // list is empty.
            var maxNodeNum = steelNodes.Max(r => r.No);
            var maxMemberID = steelMembers.Max(r => r.ID);
            string dir = string.Empty;
            // Iterates a snapshot, so members appended below are not split again in this pass.
            foreach (var item in steelMembers.ToList())
            {
                var node = item.SteelNode1.CoordPoint;
                var node2 = item.SteelNode2.CoordPoint;
                var insideNodes = SteelNode.ReturnInsideSteelNodes(steelNodes, node, node2);
                int totalNum = insideNodes.Count();
                int k = 0;
                SteelNode refNode = null;
                SteelNode refNode2 = null;

                #region Split into continuous members if there are 
                // Inside nodes are taken nearest first from node 1, chaining segments. With inside
                // nodes A and B on N1–N2: the original becomes N1–A, k=2 adds A–B, and the last
                // step adds B–N2.
                foreach (var subItem in insideNodes.OrderBy(r => node.DistanceTo(r.CoordPoint)))
                {
                    ++k;
                    // The original member is shortened to end at the first inside node. Its old
                    // far end is kept in refNode2 for the closing segment.
                    if (k == 1)
                    {
                        refNode2 = item.SteelNode2;
                        item.SteelNode2 = subItem;
                        refNode = item.SteelNode2;
                    }

                    // Each further inside node gets a new member from the previous split point. It
                    // copies section, height, beam type, beta angle and standard.
                    if (k > 1)
                    {
                        ++maxMemberID;
                        steelMembers.Add(new SteelMember3D(item.NorthDir, maxMemberID, item.IsSTAAD));
                        var newItem = steelMembers.Last();
                        newItem.SteelNode1 = refNode;
                        newItem.SteelNode2 = subItem;
                        newItem.SecName = item.SecName;
                        newItem.SecHeight = item.SecHeight;
                        newItem.BeamType = item.BeamType;
                        newItem.BetaDeg = item.BetaDeg;
                        newItem.MemberStandard = item.MemberStandard;
                        refNode = newItem.SteelNode2;
                    }

                    // When there is only one inside node, this block and the k == 1 block both run
                    // in the same iteration. The result is N1–A plus a new A–N2.
                    if (k == totalNum)
                    {
                        ++maxMemberID;
                        steelMembers.Add(new SteelMember3D(item.NorthDir, maxMemberID, item.IsSTAAD));
                        var newItem = steelMembers.Last();
                        newItem.SteelNode1 = refNode;
                        newItem.SteelNode2 = refNode2;
                        newItem.SecName = item.SecName;
                        newItem.SecHeight = item.SecHeight;
                        newItem.BeamType = item.BeamType;
                        newItem.MemberStandard = item.MemberStandard;
                        newItem.BetaDeg = item.BetaDeg;
                    }
                }
                #endregion
            }
            dir = steelMembers.First().NorthDir;
        }

        /// <summary>
        /// 모든 Column 부재의 바닥 좌표는 동일 한 것으로 전제한다
        /// </summary>
        /// <param name="columnMembers"></param>
        public static void AdjustColumnCoordinates(List<SteelMember3D> columnMembers, List<SteelNode> steelNodes)
        {

            //SORT위해서 먼저 동일 시점을 가진 Column 부재는 수동으로 치환해준다.
            //Front와 Back에서 통합관리를 진행해야 하지만... Beam은 수동으로 NODE COORDINATE를 넣지 않기 때문에..
            var filteredColumn = columnMembers.Where(r => r.SteelNode1.CoordPoint.X != r.SteelNode2.CoordPoint.X || r.SteelNode1.CoordPoint.Z != r.SteelNode2.CoordPoint.Z);
            // Only columns whose ends differ in X or Z are changed; already plumb columns are left
            // alone.
            foreach (var item in filteredColumn.ToList())
            {
                // Node 2 is moved straight above or below node 1, taking X and Z from node 1 and
                // keeping its own Y. Because the node object is changed, every other member
                // sharing that node moves with it.
                item.SteelNode2.CoordPoint = new Point3D(item.SteelNode1.CoordPoint.X, item.SteelNode2.CoordPoint.Y, item.SteelNode1.CoordPoint.Z);
                //233에서 abcd to hollorw column으로 변환될때, 253, BelaName은 안바뀌고, BeamType만 바뀌는 문제가 있어서
                //베타각도과 관계 없이 무식하게 컬럼을 바꿔준다.
                if (!item.IsHoriBeam) item.BeamType = BeamTypes.Column;
            }

        }

        #region RotateLoadsforSaving
        public void RotateLoadsforSaving(double rotateAngle)
        {
            // Round(6) trims floating residue from the trigonometry, such as cos 90° coming out as
            // a tiny nonzero value.
            double cosinea = Math.Cos(rotateAngle * Math.PI / 180).Round(6);
            double sinea = Math.Sin(rotateAngle * Math.PI / 180).Round(6);
            foreach (var item in SteelLoad3Ds)
            {
                // Only the LOAD_TBL_NEW tables are rotated here; node coordinates and load points
                // are left unchanged.
                LOADS_TBL.RotateLoads(item.LOAD_TBL_NEW, sinea, cosinea);
            }
        }
       #endregion

        #region RotateAndTranslate
        public void RotateAndTranslate(bool isResetLoads, SteelNode refSteelNode, double rotateAngle, int target_NodeNo, double target_X, double target_Y, double target_Z)
        {
            // First throws if no node has target_NodeNo. The node is found before rotating, but
            // its coordinates are read after, so the translation measures its rotated position.
            var sNode = Nodes.First(r => r.No == target_NodeNo);

            #region Rotation
            if (rotateAngle != 0)
            {
                double cosinea = Math.Cos(rotateAngle * Math.PI / 180);
                double sinea = Math.Sin(rotateAngle * Math.PI / 180);

                foreach (var item in Nodes)
                {
                    // Rotates in the XZ plane about the vertical axis through refSteelNode.
                    // Example at 90°: a point with dx=1, dz=0 moves to dx=0, dz=-1. The pivot maps
                    // to itself, so reading it during the loop stays valid.
                    item.CoordPoint = new Point3D(
                        refSteelNode.CoordPoint.X + ((item.CoordPoint.Z - refSteelNode.CoordPoint.Z) * sinea) + ((item.CoordPoint.X - refSteelNode.CoordPoint.X) * cosinea),
                        item.CoordPoint.Y,
                        refSteelNode.CoordPoint.Z + ((item.CoordPoint.Z - refSteelNode.CoordPoint.Z) * cosinea) - ((item.CoordPoint.X - refSteelNode.CoordPoint.X) * sinea));
                }

                if (isResetLoads)
                {
                    // On reset, loads without a LOAD_TBL_STAAD table are dropped before the rest
                    // are rotated.
                    SteelLoad3Ds.RemoveAll(r=>r.LOAD_TBL_STAAD==null);
                }
                
                //LOAD_TBL_STAAD가 NULL인 경우는 복원 RETROTATE과정이다. 원래 원본 SLOAD3D위치에 LOAD_TBL_NEW를 재료로 ADD NEW해주기 때문에 무시하면 된다.
                var refData = from r1 in SteelLoad3Ds
                              join r2 in Members on r1.BeamID equals r2.ID
                              select new { steelLoad3D = r1, r2.SecHeight };
                // The join skips loads whose BeamID matches no member. Those are not rotated here,
                // though the translation below still moves them.
                foreach (var item in refData.ToList())
                {
                    item.steelLoad3D.CoordPoint0 = new Point3D(
                        refSteelNode.CoordPoint.X + ((item.steelLoad3D.CoordPoint0.Z - refSteelNode.CoordPoint.Z) * sinea) + ((item.steelLoad3D.CoordPoint0.X - refSteelNode.CoordPoint.X) * cosinea),
                        item.steelLoad3D.CoordPoint0.Y,
                        refSteelNode.CoordPoint.Z + ((item.steelLoad3D.CoordPoint0.Z - refSteelNode.CoordPoint.Z) * cosinea) - ((item.steelLoad3D.CoordPoint0.X - refSteelNode.CoordPoint.X) * sinea));

                    // CoordPoint1 is not rotated itself. It is rebuilt from the rotated
                    // CoordPoint0, raised in Y by half the member's section height.
                    item.steelLoad3D.CoordPoint1 = new Point3D(
                        item.steelLoad3D.CoordPoint0.X,
                        item.steelLoad3D.CoordPoint0.Y + (0.5 * item.SecHeight),
                        item.steelLoad3D.CoordPoint0.Z);
                    if (item.steelLoad3D.LOAD_TBL_STAAD !=null)  LOADS_TBL.RotateLoads(item.steelLoad3D.LOAD_TBL_STAAD, sinea, cosinea);
                    if (isResetLoads)
                    {
                        // On reset, both load tables are cleared and CoordPoint2 collapses onto
                        // CoordPoint1.
                        item.steelLoad3D.LOAD_TBL = null;
                        item.steelLoad3D.LOAD_TBL_NEW = null;
                        item.steelLoad3D.CoordPoint2 = new Point3D(item.steelLoad3D.CoordPoint1.X, item.steelLoad3D.CoordPoint1.Y, item.steelLoad3D.CoordPoint1.Z);
                    }
                    else
                    {
                        if (item.steelLoad3D.LOAD_TBL_NEW != null)
                        {
                            LOADS_TBL.RotateLoads(item.steelLoad3D.LOAD_TBL_NEW, sinea, cosinea);
                        }
                        // Without a reset, CoordPoint2 is rotated with the same formula as the
                        // nodes.
                        item.steelLoad3D.CoordPoint2 = new Point3D(
                            refSteelNode.CoordPoint.X + ((item.steelLoad3D.CoordPoint2.Z - refSteelNode.CoordPoint.Z) * sinea) + ((item.steelLoad3D.CoordPoint2.X - refSteelNode.CoordPoint.X) * cosinea),
                            item.steelLoad3D.CoordPoint2.Y,
                            refSteelNode.CoordPoint.Z + ((item.steelLoad3D.CoordPoint2.Z - refSteelNode.CoordPoint.Z) * cosinea) - ((item.steelLoad3D.CoordPoint2.X - refSteelNode.CoordPoint.X) * sinea));
                    }
                }

                // Column beta angles advance by the same degrees as the rotation.
                foreach (var item in Members.Where(r => r.BeamType == BeamTypes.Column))
                {
                    item.BetaDeg += rotateAngle;
                }
            }
            #endregion

            #region Adjust
            // Uses an exact comparison, so any difference at all, however small, triggers the
            // shift.
            if (!(sNode.CoordPoint.X == target_X && sNode.CoordPoint.Y == target_Y && sNode.CoordPoint.Z == target_Z))
            {
                // This offset carries the target node onto the target point. It is then added to
                // every node and to every point of every load.
                var adjX = target_X - sNode.CoordPoint.X;
                var adjY = target_Y - sNode.CoordPoint.Y;
                var adjZ = target_Z - sNode.CoordPoint.Z;



                foreach (var item in Nodes)
                {
                    item.CoordPoint = new Point3D(item.CoordPoint.X + adjX, item.CoordPoint.Y + adjY, item.CoordPoint.Z + adjZ);
                }

                // Covers all loads, including those the rotation join skipped.
                foreach (var item in SteelLoad3Ds)
                {
                    item.CoordPoint0 = new Point3D(item.CoordPoint0.X + adjX, item.CoordPoint0.Y + adjY, item.CoordPoint0.Z + adjZ);
                    item.CoordPoint1 = new Point3D(item.CoordPoint1.X + adjX, item.CoordPoint1.Y + adjY, item.CoordPoint1.Z + adjZ);
                    item.CoordPoint2 = new Point3D(item.CoordPoint2.X + adjX, item.CoordPoint2.Y + adjY, item.CoordPoint2.Z + adjZ);
                }
            }
            #endregion
        }
        #endregion

        #region Check Integrity
        /// <summary>
        /// msg is passed by reference. The first check overwrites it, and the later checks append
        /// with a blank line between blocks.
        /// </summary>
        public void CheckIntegrity(ref string msg, bool isCheckLoadCases = true)
        {
            //1. 각 부재별 치수 제대로 인식되었는가
            var unknownSecNames = (from r in Members where r.SecName == "" orderby r.ID select r.ID);
            // Lists members with an empty section name by ID in ascending order, capped at ten
            // followed by "...".
            if (unknownSecNames.Count() > 0)
            {
                msg = "Following members could not be regonized.\r\nPlease inform admin of this error.";
                if (unknownSecNames.Count() > 10)
                {
                    unknownSecNames = unknownSecNames.Take(10);
                    msg += "\r\n\r\n" + string.Join("\r\n", unknownSecNames);
                    msg += "\r\n...";
                }
                else
                {
                    msg += "\r\n\r\n" + string.Join("\r\n", unknownSecNames);
                }
            }

            // Section names not found in the section database are listed once each, sorted, with
            // the same cap of ten.
            var unknownSecSizes = (from r in Members where !r.IsSecDB && r.SecName != "" select r.SecName).OrderBy(r => r).Distinct();
            if (unknownSecSizes.Count() > 0)
            {
                msg = (msg != "" ? msg + "\r\n\r\n" : "") + "Following members don't have dimension data.\r\nPlease inform admin of this for S-Link Update.";
                if (unknownSecSizes.Count() > 10)
                {
                    unknownSecSizes = unknownSecSizes.Take(10);
                    msg += "\r\r" + string.Join("\r\n", unknownSecSizes);
                    msg += "\r\r...";
                }
                else
                {
                    msg += "\r\r" + string.Join("\r\n", unknownSecSizes);
                }
            }

            //2. Load Cases가 정상적으로 되어 있는가...
            if (isCheckLoadCases)
            {
                // Checks only that at least one source entry has load type R3_PEY.
                var standardLoadCaseCodes = STAAD_SOURCE_TBLs.Where(r => r.STAADLoadType == STAADLoadTypes.R3_PEY).ToList();
                if (standardLoadCaseCodes.Count() == 0)
                {
                    msg = (msg != "" ? msg + "\r\n\r\n" : "") + "This STAAD file is NOT per standard load cases. \r\nUpdating via S-Link is NOT recommended.";
                }
            }
        }
        #endregion

        #region Static
        public static Unit_Ls GetUnits_L(string units_LforSI)
        {
            // With the global unit in mm, returns m only when the argument exactly equals the
            // upper-cased enum name; the comparison is case-sensitive. Otherwise it returns mm.
            if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
            {
                if (units_LforSI == Unit_Ls.m.ToString().ToUpper()) return Unit_Ls.m;
                else return Unit_Ls.mm;
            }
            else
            {
                // Any global length unit other than mm yields ft, whatever the argument.
                return Unit_Ls.ft;
            }
        }
        #endregion
        #region IsProceedwithoutSavingSTAAD
        public static bool IsProceedwithoutSavingSTAAD(string sTAADFileName)
        {
            // IsTobeSaved is a shared static flag. When it is not set, the method returns true
            // without asking.
            if (IsTobeSaved)
            {
                var res = System.Windows.MessageBox.Show("Do you want to proceed?\r\nThen, you may lose your inputs for the current STAAD file, [" + sTAADFileName + "]",
                                               "Warning", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning);
                // Only OK returns true; Cancel or closing the box returns false.
                return res == System.Windows.MessageBoxResult.OK ? true : false;
            }
            else
            {
                return true;
            }
        }
        #endregion
    }
}

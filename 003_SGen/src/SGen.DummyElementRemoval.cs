/*
 * Removes dummy nodes from the piping layout tables by merging the two nearly collinear elements
 * that meet at each dummy node into one element, then deleting the dummy's coordinate rows and
 * dummy records. Each flag runs its own pass: the elbow pass first checks DUM_TOWARD against the
 * elements that actually exist, then merges, while the other pass reads the direction from the
 * element it finds. After each merge the absorbed element is removed, and the '-'-delimited node
 * lists in SEGM_MEMO are rewritten so they skip the dummy node. Both passes change CII_EL_TBLs,
 * REF_SEGM_TBLs, CII_COOR_TBLs and REF_DUMMY_TBLs in place, and the locals eL_ID, tmpStr, strCards
 * and startsWith_nodes carry state between the lambda steps.
 */
using System;
using System.Linq;
using RalleTro.Tools;
using System.Windows;

namespace S_Gen 
{
    // 解析管理クラス
    public partial class SGen
    {
        /// <summary>
        /// 配管配置図用_ダミー要素の削除の隣接要素結合処理
        /// 
        /// 要素ダミー接続種別がエルボの場合 両脇の隣接する要素と結合する
        ///     DUM_TOWARDが Trueの場合 接続順が DUM_NODE(始点 要素管理NO有) - DUM_NODE_REF(終点 要素管理NO無)
        ///     DUM_TOWARDが Falseの場合 接続順が DUM_NODE_REF(始点 要素管理NO無) - DUM_NODE(終点 要素管理NO有)
        /// 
        /// 　ダミー要素の接続順がWrong場合 同じDUM_NODE_REFのダミー要素のDUM_TOWARDの変更を行う
        /// 
        /// 要素ダミー接続種別が配管の場合 両脇の隣接する要素と結合する
        ///     接続順は要素のEL_FROMがDUM_NODEかどうかで判定する
        /// 
        /// </summary>
        private void Add_Dummy_Nodes_Elements_Delete(bool d_Elbow, bool d_Tee_Pipe)
        {
            // 格納要素ID抽出
            int eL_ID = 0;
            string[] strCards;
            string tmpStr = "";
            // Set only when the tee pass finds an element between the dummy and its reference
            // node, and read only after a merge, which needs that element, so each read sees the
            // current dummy's orientation.
            bool startsWith_nodes = false;

            // 種別=5(Dummy_配管_エルボ)がTRUE場合
            if (d_Elbow)
            {
                /*
                 * 接続 = "DUM_NODE-節点番号(始点 要素管理NO有) - DUM_NODE_REF-節点番号(終点 要素管理NO無)"
                 * この接続の要素が見つからない場合 同じDUM_NODE_REFのダミー要素のDUM_TOWARDをFalseにする
                 */
                var r1L = from r1 in this.REF_DUMMY_TBLs
                          where r1.DUM_ELBOW && r1.DUM_TOWARD
                          join r2 in this.CII_EL_TBLs on new { p1 = r1.DUM_NODE, p2 = r1.DUM_NODE_REF } equals
                                                         new { p1 = r2.EL_FROM, p2 = r2.EL_TO }
                                                          into rs2L
                          from r2 in rs2L.DefaultIfEmpty()
                          where r2 is null
                          select r1;

                // An elbow dummy marked toward, with no element running DUM_NODE→DUM_NODE_REF,
                // points the wrong way, so every dummy row sharing its DUM_NODE_REF, elbow or not,
                // is set to false. The query runs only at this ToList, before any flag changes.
                r1L.ToList().ForEach(r1 =>
                {
                    var r3L = from r3 in this.REF_DUMMY_TBLs
                              where r3.DUM_NODE_REF == r1.DUM_NODE_REF
                              select r3;
                    r3L.ToList().ForEach(r3 =>
                    {
                        r3.DUM_TOWARD = false;
                    });
                });

                /*
                 * 接続反対 = "DUM_NODE-節点番号(始点 要素管理NO無) - DUM_NODE_REF-節点番号(終点 要素管理NO有)"
                 * この接続の要素が見つからない場合 同じDUM_NODE_REFでDUM_TOWARDがFalseのダミー要素をTrueにする
                 */
                var r1RevL = from r1 in this.REF_DUMMY_TBLs
                             where r1.DUM_ELBOW && r1.DUM_TOWARD == false
                             join r2 in this.CII_EL_TBLs on new { p1 = r1.DUM_NODE, p2 = r1.DUM_NODE_REF } equals
                                                            new { p1 = r2.EL_TO, p2 = r2.EL_FROM }
                                                             into rs2L
                             from r2 in rs2L.DefaultIfEmpty()
                             where r2 is null
                             select r1;

                // The reverse query is deferred until this ToList, so it already sees the rows set
                // to false above. A row that has no element running DUM_NODE_REF→DUM_NODE either
                // is set back to true, with the other false rows of its DUM_NODE_REF. This step
                // depends on running after the first one.
                r1RevL.ToList().ForEach(r1 => 
                {
                    var r3L = from r3 in this.REF_DUMMY_TBLs
                              where !r3.DUM_TOWARD && r3.DUM_NODE_REF == r1.DUM_NODE_REF
                              select r3;
                    r3L.ToList().ForEach(r3 =>
                    {
                        r3.DUM_TOWARD = true;
                    });
                });

                // [DUM_ELBOWチェック] 配管エルボダミー 要素結合処理
                var r2L = from r2 in this.REF_DUMMY_TBLs
                          where r2.DUM_ELBOW == true
                          select r2;

                // Each elbow dummy's element is extended through the dummy node by absorbing the
                // collinear element on the far side. The coordinate and dummy-row deletes after
                // this loop depend on REF_DUMMY_TBLs still holding the elbow rows, because the
                // node list is read inside the RemoveAll predicate.
                r2L.ToList().ForEach(r2 =>
                {
                    // Reset for each dummy, so a neighbour found for an earlier row is not deleted
                    // again. It stays 0 when there is no element or no collinear neighbour.
                    eL_ID = 0;
                    if (r2.DUM_TOWARD)
                    {
                        // エルボ 節点DUM_NODEを始点とする要素を取得
                        var elTbl = (from rEl in this.CII_EL_TBLs
                                     where rEl.EL_FROM == r2.DUM_NODE && rEl.EL_TO == r2.DUM_NODE_REF
                                     select rEl).FirstOrDefault();

                        // The neighbour must have a reference-vector dot product above 0.99 with
                        // elTbl (nearly the same direction), must end at the dummy node and must
                        // be a different element. Only the first match is used.
                        if (elTbl != null)
                        {
                            // 同じ向きでエルボ節点DUM_NODEを終点とする隣接要素を検索
                            var rCol = (from rC in this.CII_EL_TBLs
                                        where rC.EL_REF_VX * elTbl.EL_REF_VX + rC.EL_REF_VY * elTbl.EL_REF_VY + rC.EL_REF_VZ * elTbl.EL_REF_VZ > 0.99
                                              && rC.EL_TO == r2.DUM_NODE 
                                              && rC.EL_ID != elTbl.EL_ID
                                        select rC).FirstOrDefault();
                            if (rCol != null)
                            {
                                // Example: dummy 10, reference 20, elTbl 10→20 with EL_DX 50, rCol
                                // 5→10 with EL_DX 100. Afterwards elTbl runs 5→20 with EL_DX 150,
                                // and rCol is removed below.
                                elTbl.EL_FROM = rCol.EL_FROM;
                                // エルボ隣接要素結合処理
                                // EL_FROM-M-EL_TO
                                elTbl.EL_DX = elTbl.EL_DX + rCol.EL_DX;
                                elTbl.EL_DY = elTbl.EL_DY + rCol.EL_DY;
                                elTbl.EL_DZ = elTbl.EL_DZ + rCol.EL_DZ;
                                // Only the neighbour's ID is kept. Its offsets are already summed
                                // into elTbl, so deleting it keeps the total span unchanged.
                                eL_ID = rCol.EL_ID;
                            }
                        }
                    }
                    else
                    {
                        // エルボ 節点DUM_NODEを終点とする要素を取得
                        var elTbl = (from rEl in this.CII_EL_TBLs
                                     where rEl.EL_TO == r2.DUM_NODE && rEl.EL_FROM == r2.DUM_NODE_REF
                                     select rEl).FirstOrDefault();

                        // Mirror case: elTbl runs DUM_NODE_REF→DUM_NODE, so the neighbour must
                        // start at the dummy node.
                        if (elTbl != null)
                        {
                            // 同じ向きでエルボ節点DUM_NODEを始点とする隣接要素を検索
                            var rCol = (from rC in this.CII_EL_TBLs
                                        where rC.EL_REF_VX * elTbl.EL_REF_VX + rC.EL_REF_VY * elTbl.EL_REF_VY + rC.EL_REF_VZ * elTbl.EL_REF_VZ > 0.99
                                           && rC.EL_FROM == r2.DUM_NODE 
                                           && rC.EL_ID != elTbl.EL_ID
                                        select rC).FirstOrDefault();
                            if (rCol != null)
                            {
                                // Example: elTbl 20→10 and neighbour 10→5 become 20→5 with summed
                                // deltas.
                                elTbl.EL_TO = rCol.EL_TO;
                                // エルボ隣接要素結合処理
                                // EL_TO-M-EL_FROM
                                elTbl.EL_DX = elTbl.EL_DX + rCol.EL_DX;
                                elTbl.EL_DY = elTbl.EL_DY + rCol.EL_DY;
                                elTbl.EL_DZ = elTbl.EL_DZ + rCol.EL_DZ;
                                // After either branch, a later step drops every element that still
                                // starts at the dummy node. elTbl is not among them, because it
                                // now starts at the neighbour's start or at the reference node.
                                eL_ID = rCol.EL_ID;
                            }
                        }
                    }

                    // 隣接要素が有る場合
                    if (eL_ID > 0)
                    {
                        // 隣接要素は削除
                        this.CII_EL_TBLs.RemoveAll(r1 => r1.EL_ID == eL_ID);

                        // tmpStr is the dummy/reference pair as it appears in a '-'-delimited node
                        // list, in the direction of the kept element. Example: dummy 10, reference
                        // 20, toward gives "-10-20-".
                        if (r2.DUM_TOWARD)
                        {
                            tmpStr = "-" + r2.DUM_NODE.ToString() + "-" + r2.DUM_NODE_REF.ToString() + "-";
                        }
                        else
                        {
                            tmpStr = "-" + r2.DUM_NODE_REF.ToString() + "-" + r2.DUM_NODE.ToString() + "-";
                        }

                        // 図面グループ
                        // SEGM_MEMOのダミー節点を含む節点列をDUM_NODE_REFに置き換える
                        var r2grp = (from rGrp in this.REF_SEGM_TBLs
                                     where (rGrp.SEGM_HEADERTYPE == 0 || rGrp.SEGM_HEADERTYPE == 1)
                                              && rGrp.SEGM_MEMO.Contains(tmpStr)
                                     select rGrp).FirstOrDefault();
                        if (r2grp != null)
                        {
                            // Collapses the pair to the reference node: "-5-10-20-30-" becomes
                            // "-5-20-30-". Only the first group row of header type 0 or 1 that
                            // contains the pair is changed.
                            r2grp.SEGM_MEMO = r2grp.SEGM_MEMO.Replace(tmpStr, "-" + r2.DUM_NODE_REF.ToString() + "-");
                        }

                        // 図面形状グループ
                        // 始点がダミー節点の場合 SEGM_MEMOの次の節点を始点にしてダミー節点をSEGM_MEMOから外す
                        var r2segm = (from rSegm in this.REF_SEGM_TBLs
                                      where (rSegm.SEGM_HEADERTYPE == 9 || rSegm.SEGM_HEADERTYPE == 19)
                                         && rSegm.SEGM_SNODE == r2.DUM_NODE
                                      select rSegm).FirstOrDefault();
                        if (r2segm != null)
                        {
                            // With a memo that starts with '-', strCards[0] is empty, [1] is the
                            // dummy start node and [2] is the next node. Example: "-10-20-30-"
                            // gives start node 20 and memo "-20-30-".
                            strCards = r2segm.SEGM_MEMO.Split('-');
                            r2segm.SEGM_SNODE = Convert.ToInt32(strCards[2]);
                            r2segm.SEGM_MEMO = r2segm.SEGM_MEMO.Replace("-" + strCards[1] + "-", "-");
                        }

                        // ダミー節点を始点とする要素を削除する
                        this.CII_EL_TBLs.RemoveAll(r1 => r1.EL_FROM == r2.DUM_NODE);
                    }
                });

                // 節点削除と要素の削除
                var r2L2 = from r2d in this.REF_DUMMY_TBLs
                           where r2d.DUM_ELBOW
                           select r2d.DUM_NODE;

                // 配置図情報節点ダミー節点を削除する
                this.CII_COOR_TBLs.RemoveAll(r1 => r2L2.ToList().Contains(r1.COOR_NODE));

                // データを削除する
                this.REF_DUMMY_TBLs.RemoveAll(r1 => r1.DUM_ELBOW);
            }

            // 種別=6(Dummy_配管_T変換管)がTRUE場合
            if (d_Tee_Pipe)
            {
                /*
                 * 種別=6(Dummy_配管_T変換管)
                 * DUM_NODE - DUM_NODE_REF の要素に同じ向きでDUM_NODE側に隣接する要素を結合し 隣接要素を削除する
                 */
                // DUM_NODE/DUM_NODE_REF 配管配置図ダミー T変換 要素結合処理
                var r4L = from r4 in this.REF_DUMMY_TBLs
                          where r4.DUM_ELBOW == false
                          select r4;

                // Each non-elbow dummy is merged without reading DUM_TOWARD. The element between
                // DUM_NODE and DUM_NODE_REF is looked up in either direction, and its actual
                // EL_FROM decides which side the neighbour must be on. As in the elbow pass, the
                // deletes after the loop depend on the dummy rows still being present.
                r4L.ToList().ForEach(r4 =>
                {
                    eL_ID = 0;
                    // 配管要素構成ノードにDUM_NODE-DUM_NODE_REFの要素があるかチェック
                    var r4L2 = (from r2 in this.CII_EL_TBLs
                                where (r2.EL_FROM == r4.DUM_NODE && r2.EL_TO == r4.DUM_NODE_REF)
                                    || (r2.EL_TO == r4.DUM_NODE && r2.EL_FROM == r4.DUM_NODE_REF)
                                select r2).FirstOrDefault();
                    if (r4L2 != null)
                    {
                        if (r4L2.EL_FROM == r4.DUM_NODE)
                        {
                            // DUM_NODE-DUM_NODE_REF の場合
                            startsWith_nodes = true;
                            // Same rule as the elbow pass: dot product above 0.99, ending at the
                            // dummy node, and a different element.
                            var nodeL2 = (from r1 in this.CII_EL_TBLs
                                          where r1.EL_REF_VX * r4L2.EL_REF_VX + r1.EL_REF_VY * r4L2.EL_REF_VY + r1.EL_REF_VZ * r4L2.EL_REF_VZ > 0.99
                                             && r1.EL_TO == r4.DUM_NODE
                                             && r1.EL_ID != r4L2.EL_ID
                                          select r1).FirstOrDefault();

                            // 隣接するFROM-DUM_NODE要素がある場合 要素を結合 FROMを変更する
                            if (nodeL2 != null)
                            {
                                // Example: element 10→20 (dummy 10) and neighbour 5→10 become
                                // 5→20, with EL_DX/DY/DZ summed.
                                r4L2.EL_FROM = nodeL2.EL_FROM;
                                r4L2.EL_DX = r4L2.EL_DX + nodeL2.EL_DX;
                                r4L2.EL_DY = r4L2.EL_DY + nodeL2.EL_DY;
                                r4L2.EL_DZ = r4L2.EL_DZ + nodeL2.EL_DZ;
                                eL_ID = nodeL2.EL_ID;
                            }
                        }
                        else
                        {
                            // DUM_NODE_REF-DUM_NODE の場合
                            startsWith_nodes = false;

                            var nodeL2 = (from r1 in this.CII_EL_TBLs
                                          where r1.EL_REF_VX * r4L2.EL_REF_VX + r1.EL_REF_VY * r4L2.EL_REF_VY + r1.EL_REF_VZ * r4L2.EL_REF_VZ > 0.99
                                             && r1.EL_FROM == r4.DUM_NODE
                                             && r1.EL_ID != r4L2.EL_ID
                                          select r1).FirstOrDefault();
                            // 隣接する DUM_NODE-TO要素がある場合 要素を結合 TO座標を加算する toを変更する
                            if (nodeL2 != null)
                            {
                                // Example: element 20→10 and neighbour 10→30 become 20→30, with
                                // the neighbour's deltas added.
                                r4L2.EL_TO = nodeL2.EL_TO;
                                r4L2.EL_DX = r4L2.EL_DX + nodeL2.EL_DX;
                                r4L2.EL_DY = r4L2.EL_DY + nodeL2.EL_DY;
                                r4L2.EL_DZ = r4L2.EL_DZ + nodeL2.EL_DZ;
                                eL_ID = nodeL2.EL_ID;
                            }
                        }
                    }

                    // 隣接要素が有る場合
                    if (eL_ID > 0)
                    {
                        // 隣接要素は削除
                        this.CII_EL_TBLs.RemoveAll(r1 => r1.EL_ID == eL_ID);

                        // Builds the pair string in the order the found element runs, so it
                        // matches the node list in SEGM_MEMO.
                        if (startsWith_nodes)
                        {
                            tmpStr = "-" + r4.DUM_NODE.ToString() + "-" + r4.DUM_NODE_REF.ToString() + "-";
                        }
                        else
                        {
                            tmpStr = "-" + r4.DUM_NODE_REF.ToString() + "-" + r4.DUM_NODE.ToString() + "-";
                        }

                        // 図面グループ
                        // SEGM_MEMOのダミー節点を含む節点列をDUM_NODE_REFに置き換える
                        var r4grp = (from rGrp in this.REF_SEGM_TBLs
                                     where (rGrp.SEGM_HEADERTYPE == 0 || rGrp.SEGM_HEADERTYPE == 1)
                                             && rGrp.SEGM_MEMO.Contains(tmpStr)
                                     select rGrp).FirstOrDefault();
                        if (r4grp != null)
                        {
                            r4grp.SEGM_MEMO = r4grp.SEGM_MEMO.Replace(tmpStr, "-" + r4.DUM_NODE_REF.ToString() + "-");
                        }

                        // 形状のSEGM_SNODEのDUM_NODEをDUM_NODE_REFに変更する
                        int[] ints = new int[] { 10, 11, 20, 21 };
                        // The first shape row of header type 10, 11, 20 or 21 that starts at the
                        // dummy node is moved to the reference node. The elbow pass instead trims
                        // that node and starts at the next one.
                        var r4segm_s = (from rSegm in this.REF_SEGM_TBLs
                                        where ints.Contains(rSegm.SEGM_HEADERTYPE)
                                            && rSegm.SEGM_SNODE == r4.DUM_NODE
                                        select rSegm).FirstOrDefault();
                        if (r4segm_s != null)
                        {
                            r4segm_s.SEGM_SNODE = r4.DUM_NODE_REF;
                            // Replace swaps every "-dummy-" occurrence in that memo, not only the
                            // leading one.
                            r4segm_s.SEGM_MEMO = r4segm_s.SEGM_MEMO.Replace("-" + r4.DUM_NODE.ToString() + "-", "-" + r4.DUM_NODE_REF.ToString() + "-");
                        }

                        // 要素FROMにダミー節点を含む場合 FROMをDUM_NODE_REFに変更する
                        var node_r1 = from rNode in this.CII_EL_TBLs
                                      where rNode.EL_FROM == r4.DUM_NODE
                                      select rNode;
                        // The elbow pass deletes elements that still start at the dummy node. Here
                        // they are reconnected to DUM_NODE_REF instead, so branch elements stay
                        // attached after the dummy coordinates are removed.
                        node_r1.ToList().ForEach(rNode =>
                        {
                            rNode.EL_FROM = r4.DUM_NODE_REF;
                        });
                    }
                });

                // 節点削除と要素の削除
                var r3L = from r3 in this.REF_DUMMY_TBLs
                          where r3.DUM_ELBOW == false
                          select r3.DUM_NODE;

                // 配置図情報節点ダミー節点を削除する
                this.CII_COOR_TBLs.RemoveAll(r1 => r3L.ToList().Contains(r1.COOR_NODE));

                // データを削除する
                this.REF_DUMMY_TBLs.RemoveAll(r1 => !r1.DUM_ELBOW);
            }
        }
    }
}

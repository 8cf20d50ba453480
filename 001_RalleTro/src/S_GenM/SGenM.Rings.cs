/*
 * Picks a starting pipe element and then walks the connected elements from it to find a closed
 * loop of piping, which is recorded as a segment. FIND_START_RING_M fills ref values (element ID,
 * end nodes, pipe size, direction vector) that match the start parameters NEWSEGMENTS_RING_M
 * takes. Both methods treat an EL_REF_SEGNO of 0 as an element not yet in any segment. The walk
 * stamps each element it takes with the new segment number, and it reverses elements through
 * ReverseElement_M where needed so that their FROM-to-TO order follows the walk. A row is added to
 * REF_SEGM_TBLs only when the walk ends at the node it began from.
 */
using System;
using System.Linq;

namespace RalleTro.S_GenM
{
    using System.Collections.Generic;
    using RalleTro.Tools;

    /// <summary>
    /// 3.1.2  配管要素の要素情報、節点情報、構造の抽出をする。配管応力解析プログラムの歴史も参照
    /// </summary>
    public partial class SGenM
    {





        /// <summary>
        /// 開始要素番号の検索 RING M
        /// </summary>
        /// <param name="eL_ID"></param>
        /// <param name="eL_FROM"></param>
        /// <param name="eL_TO"></param>
        /// <param name="eL_REF_PSIZE"></param>
        /// <param name="eL_REF_VX"></param>
        /// <param name="eL_REF_VY"></param>
        /// <param name="eL_REF_VZ"></param>
        private void FIND_START_RING_M(ref int eL_ID, ref int eL_FROM, ref int eL_TO, ref string eL_REF_PSIZE, ref double eL_REF_VX, ref double eL_REF_VY, ref double eL_REF_VZ)
        {
            // Each unassigned element appears twice: once as stored (DIR 0), and once flipped end
            // for end with its direction vector negated (DIR 1). This lets either end serve as the
            // walk's starting node. Union keeps both copies because they differ in DIR and in node
            // order.
            var r1_2 = (from r1 in CII_EL_TBLs
                        where r1.EL_REF_SEGNO == 0
                        select new
                        {
                            r1.EL_ID,
                            NODE = r1.EL_FROM,
                            NODE2 = r1.EL_TO,
                            DIR = 0,
                            r1.EL_REF_PSIZE,
                            VX = r1.EL_REF_VX,
                            VY = r1.EL_REF_VY,
                            VZ = r1.EL_REF_VZ,
                            r1.EL_REF_SEGNO
                        }).Union(from r2 in CII_EL_TBLs
                                 where r2.EL_REF_SEGNO == 0
                                 select new
                                 {
                                     r2.EL_ID,
                                     NODE = r2.EL_TO,
                                     NODE2 = r2.EL_FROM,
                                     DIR = 1,
                                     r2.EL_REF_PSIZE,
                                     VX = r2.EL_REF_VX * -1,
                                     VY = r2.EL_REF_VY * -1,
                                     VZ = r2.EL_REF_VZ * -1,
                                     r2.EL_REF_SEGNO
                                 });

            // These are the nodes that have a SIFS row with type code 3. Distinct stops a node
            // with several such rows from duplicating the join results.
            var r3 = (from r in CII_SIFS_TBLs
                      where r.SIFS_REF_TYPECODE == 3
                      select r.SIFS_REF_NODE).Distinct();

            // Keeps only the element copies whose starting node is one of those nodes. An element
            // with such a node at both ends yields both of its copies.
            var r1_1_r3 = (from r1 in r1_2
                           join r2 in r3 on r1.NODE equals r2
                           select r1);


            // Among the candidates, the copy whose starting node has the lowest COOR_Y wins, and
            // ties go to the lower node number. A candidate whose node has no COOR row drops out
            // of the inner join. For example, node 40 at Y 2.0, node 15 at Y 2.0 and node 7 at Y
            // 5.0 give node 15.
            var end_r1_1_r2_r3 = (from r1_1 in
                                      (from r1_1 in r1_1_r3
                                       join r2 in CII_COOR_TBLs
                                           on r1_1.NODE equals r2.COOR_NODE
                                       orderby r2.COOR_Y, r2.COOR_NODE
                                       select new { r1_1, r2 })
                                  select r1_1).FirstOrDefault();

            if (end_r1_1_r2_r3 != null)
            {
                eL_ID = end_r1_1_r2_r3.r1_1.EL_ID;
                eL_REF_PSIZE = end_r1_1_r2_r3.r1_1.EL_REF_PSIZE;
                eL_REF_VX = end_r1_1_r2_r3.r1_1.VX;
                eL_REF_VY = end_r1_1_r2_r3.r1_1.VY;
                eL_REF_VZ = end_r1_1_r2_r3.r1_1.VZ;
                // FROM and TO follow the walk direction in both cases. If the match came from the
                // flipped copy, the stored element is reversed to match. It is reversed with
                // segment 0 because no segment has been assigned yet.
                eL_FROM = end_r1_1_r2_r3.r1_1.NODE;
                eL_TO = end_r1_1_r2_r3.r1_1.NODE2;
                if (end_r1_1_r2_r3.r1_1.DIR != 0)
                {
                    ReverseElement_M(end_r1_1_r2_r3.r1_1.EL_ID, 0);
                }
            }
            else
            {
                eL_ID = 0;
            }

            // This is the fallback when no candidate sits on a type-3 node: the unassigned element
            // with the lowest EL_ID, taken in its stored direction with no reversal. If every
            // element already has a segment, eL_ID stays 0 and the other ref values keep whatever
            // the caller passed in.
            if (eL_ID == 0)
            {
                var end_r = (from r in CII_EL_TBLs
                             where r.EL_REF_SEGNO == 0
                             orderby r.EL_ID
                             select r).FirstOrDefault();
                if (end_r != null)
                {
                    eL_ID = end_r.EL_ID;
                    eL_REF_PSIZE = end_r.EL_REF_PSIZE;
                    eL_REF_VX = end_r.EL_REF_VX;
                    eL_REF_VY = end_r.EL_REF_VY;
                    eL_REF_VZ = end_r.EL_REF_VZ;
                    eL_FROM = end_r.EL_FROM;
                    eL_TO = end_r.EL_TO;
                }
            }
        }

        /// <summary>
        /// 新規セグメント設定  RING M
        /// </summary>
        /// <param name="eL_ID"></param>
        /// <param name="eL_FROM"></param>
        /// <param name="eL_TO"></param>
        /// <param name="eL_REF_PSIZE"></param>
        /// <param name="eL_REF_VX"></param>
        /// <param name="eL_REF_VY"></param>
        /// <param name="eL_REF_VZ"></param>
        /// <param name="sEGM_ID"></param>
        /// <param name="rFlag"></param>
        private void NEWSEGMENTS_RING_M(int eL_ID, int eL_FROM, int eL_TO, string eL_REF_PSIZE, double eL_REF_VX, double eL_REF_VY, double eL_REF_VZ, int sEGM_ID, ref int rFlag)
        {
            // Walk state: sREF_VX/VY/VZ hold the start element's direction and REF_VX/VY/VZ the
            // direction of travel at the current node. sREF_PSIZE and lREF_PSIZE hold the smallest
            // and largest pipe size seen, nENODE the last node reached, and memo the node path.
            int count = 0;
            int nENODE = 0;
            int sNODE = 0;
            string memo = "";
            string sE_REF_PSIZE = "";
            string sREF_PSIZE = "";
            string lREF_PSIZE = "";
            double sREF_VX = 0;
            double sREF_VY = 0;
            double sREF_VZ = 0;
            double REF_VX = 0;
            double REF_VY = 0;
            double REF_VZ = 0;
            int lASTNODE = 0;
            int next = 0;

            //最大セグメントＮｏ．を取得
            sEGM_ID = (from r in REF_SEGM_TBLs
                       select r.SEGM_ID).Max() + 1;
            //新しくセグメントを設定
            CII_EL_TBLs.First(r => r.EL_ID == eL_ID).EL_REF_SEGNO = sEGM_ID;

            //MemEnt新規　Start
            count++;

            // By this point the incoming sEGM_ID has been replaced by one more than the highest
            // SEGM_ID in REF_SEGM_TBLs. Max throws on an empty table, and because sEGM_ID is
            // passed by value the caller sees the new number only through the segment row. The
            // path lists nodes between dashes: a start element from 10 to 20 gives "-10-20-", and
            // a ring through 30 back to 10 ends as "-10-20-30-10-".
            memo = "-" + eL_FROM + "-" + eL_TO + "-";
            //次に調べる節点　＝　開始Ｅｌｅｍｅｎｔの終了地点ＮＯ（Ｅｌｅｍｅｎｔ接続し続ける）
            //次に調べる要素節点番号　＝　次に調べる節点番号
            sNODE = eL_TO;

            //MemEnt新規　Start
            sE_REF_PSIZE = eL_REF_PSIZE;
            // The minimum and maximum pipe size both start at the start element's size, which is
            // also kept unchanged as the segment's start size.
            sREF_PSIZE = eL_REF_PSIZE;
            lREF_PSIZE = eL_REF_PSIZE;
            sREF_VX = eL_REF_VX;
            sREF_VY = eL_REF_VY;
            sREF_VZ = eL_REF_VZ;
            REF_VX = sREF_VX;
            REF_VY = sREF_VY;
            REF_VZ = sREF_VZ;
            //MemEnt新規　End

            //次要素調査
            while (sNODE != 0)
            {
                // Candidates are the unassigned elements touching the current node. boC is a
                // deferred query, so each Count and FirstOrDefault call re-runs it against the
                // current table.
                var boC = (from r in CII_EL_TBLs
                           where r.EL_REF_SEGNO == 0 //既にセグメント設定されている要素は省く
                                                     //次の要素調査
                           where (r.EL_FROM == sNODE || r.EL_TO == sNODE)
                           //次の開始要素は開始要素ＩＤではない 
                           where r.EL_ID != eL_ID
                           select r);

                var r1_1 = boC.FirstOrDefault();
                // Exactly one candidate means the pipe continues without a branch, so that element
                // is taken whatever its direction.
                if (boC.Count() == 1)
                {
                    //MemEnt 計算値算出条件の要素長さ入力する　Start
                    //要素長さを取る（要素長さはＥｌｅｍｅｎｔ接続される）
                    eL_REF_PSIZE = r1_1.EL_REF_PSIZE;
                    // Pipe sizes are strings compared as integers, so a value Convert.ToInt32
                    // cannot parse throws here. With a start size of "100", a next element of "80"
                    // lowers the minimum to 80, and a later "150" raises the maximum to 150. The
                    // else-if is enough because a value below the minimum cannot also exceed the
                    // maximum.
                    if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(sREF_PSIZE))
                    {
                        sREF_PSIZE = eL_REF_PSIZE;
                    }
                    else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(lREF_PSIZE))
                    {
                        lREF_PSIZE = eL_REF_PSIZE;
                    }
                    //MemEnt 計算値算出条件の要素長さ入力する　End


                    if (r1_1.EL_TO != sNODE)
                    {
                        //配管経路の記録
                        memo = memo + r1_1.EL_TO + "-";
                        // The candidate's FROM is the current node, so the walk moves on to its
                        // TO, and its stored direction is already the direction of travel.
                        sNODE = r1_1.EL_TO;
                        REF_VX = r1_1.EL_REF_VX;
                        REF_VY = r1_1.EL_REF_VY;
                        REF_VZ = r1_1.EL_REF_VZ;
                        r1_1.EL_REF_SEGNO = sEGM_ID;
                        nENODE = sNODE;
                    }
                    else
                    {
                        //配管経路の記録
                        memo = memo + r1_1.EL_FROM + "-";

                        // The candidate's TO is the current node, so the walk moves on to its
                        // FROM. The travel direction is the stored vector negated, and the element
                        // is reversed to follow the walk.
                        sNODE = r1_1.EL_FROM;

                        REF_VX = r1_1.EL_REF_VX * -1;
                        REF_VY = r1_1.EL_REF_VY * -1;
                        REF_VZ = r1_1.EL_REF_VZ * -1;

                        ReverseElement_M(r1_1.EL_ID, sEGM_ID);
                        r1_1.EL_REF_SEGNO = sEGM_ID;
                        nENODE = sNODE;
                    }
                }
                else if (boC.Count() > 1)
                {
                    //MemEnt 計算値算出サブルーチン第１、第２区間のチェックのためのコサインチェック vx=1に近いか？
                    if (((REF_VX * r1_1.EL_REF_VX) + (REF_VY * r1_1.EL_REF_VY) + (REF_VZ * r1_1.EL_REF_VZ)) > 0.99)
                    {
                        //MemEnt 計算値算出条件の要素長さ入力する　Start
                        //要素長さを取る（要素長さはＥｌｅｍｅｎｔ接続される）
                        eL_REF_PSIZE = r1_1.EL_REF_PSIZE;
                        // With several candidates only the first one is checked. A dot product
                        // above 0.99 between the travel direction and its stored direction means
                        // it runs almost straight on; for example, (1,0,0)·(0.999,0.04,0) = 0.999.
                        // The walk then moves on to its TO.
                        if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(sREF_PSIZE))
                        {
                            sREF_PSIZE = eL_REF_PSIZE;
                        }
                        else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(lREF_PSIZE))
                        {
                            lREF_PSIZE = eL_REF_PSIZE;
                        }
                        //MemEnt 計算値算出条件の要素長さ入力する　End
                        //次要素のコサインが１の場合　＝＞　->にの場合

                        memo = memo + r1_1.EL_TO + "-";
                        //配管経路の記録
                        //loop終了条件
                        //分岐条件を外部に記録  ＭＡＬＥＮＤ部分へ記録する
                        //終了＆分岐箇所に記録
                        nENODE = r1_1.EL_TO;
                        sNODE = r1_1.EL_TO;
                        REF_VX = r1_1.EL_REF_VX;
                        REF_VY = r1_1.EL_REF_VY;
                        REF_VZ = r1_1.EL_REF_VZ;

                        var r1_3 = CII_EL_TBLs.Where(r => r.EL_ID == r1_1.EL_ID).FirstOrDefault();
                        if (r1_3 != null) r1_3.EL_REF_SEGNO = sEGM_ID;

                        // The walk goes on from the element's far end, as in the single-candidate
                        // branch.
                        continue;
                    }
                    else if (((REF_VX * r1_1.EL_REF_VX) + (REF_VY * r1_1.EL_REF_VY) + (REF_VZ * r1_1.EL_REF_VZ)) < -0.99)
                    {
                        //MemEnt 計算値算出条件の要素長さ入力する　Start
                        //要素長さを取る（要素長さはＥｌｅｍｅｎｔ接続される）
                        eL_REF_PSIZE = r1_1.EL_REF_PSIZE;
                        // A dot product below -0.99 means the first candidate points back against
                        // the direction of travel. The walk therefore moves on to its FROM, the
                        // direction is negated, and the element is reversed.
                        if (Convert.ToInt32(eL_REF_PSIZE) < Convert.ToInt32(sREF_PSIZE))
                        {
                            sREF_PSIZE = eL_REF_PSIZE;
                        }
                        else if (Convert.ToInt32(eL_REF_PSIZE) > Convert.ToInt32(lREF_PSIZE))
                        {
                            lREF_PSIZE = eL_REF_PSIZE;
                        }
                        //MemEnt 計算値算出条件の要素長さ入力する　End

                        //配管経路の記録
                        memo = memo + r1_1.EL_FROM + "-";
                        //配管経路終了条件　終了＆分岐箇所の記録
                        nENODE = r1_1.EL_FROM;

                        sNODE = r1_1.EL_FROM;
                        REF_VX = r1_1.EL_REF_VX * -1;
                        REF_VY = r1_1.EL_REF_VY * -1;
                        REF_VZ = r1_1.EL_REF_VZ * -1;

                        //次要素のコサインが－１の場合　＝＞　＜－の場合
                        r1_1.EL_REF_SEGNO = sEGM_ID;
                        ReverseElement_M(r1_1.EL_ID, sEGM_ID);

                        continue;
                    }
                    else
                    {
                        //MemEnt ２つ以上にFromが分岐しているが、どっち経路をとるべかの決めにつかう。   Start
                        //前から入る経路をコサイン＝１，－１で方向性を見てとる（直線か同じ方向「－の場合」だが）
                        //MemEnt ２つ以上にFromが分岐しているが、どっち経路をとるべかの決めにつかう。   Start

                        //配管経路の色塗とＢＲＡＮＣＨと仮定しフラグをたてる
                        sNODE = 0;
                        // A turn at a junction ends the walk: sNODE 0 stops the loop, and nENODE
                        // keeps the last node reached. For example, a first candidate of (0,1,0)
                        // against travel along (1,0,0) gives a dot product of 0 and lands here.
                        // This walk counts as a ring only if that last node is eL_FROM.
                        next = 1;
                    }
                }
                else if (boC.Count() == 0)
                {
                    // No unassigned element touches the node. Either the walk has hit a dead end,
                    // or it has come back to the start with nothing left there.
                    nENODE = sNODE;
                    sNODE = 0;
                    next = 0;
                }
            }
            // The walk ended on the start node, so the elements taken form a ring and a segment
            // row is added. Otherwise no row is written and rFlag is 0, while the elements stamped
            // during the walk keep sEGM_ID.
            if (nENODE == eL_FROM)
            {
                REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ID = sEGM_ID;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SNODE = eL_FROM;
                // The start direction is the start element's, and the end direction the last
                // traversed element's.
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVX = sREF_VX;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVY = sREF_VY;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SVZ = sREF_VZ;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_STYPE = 0;
                // The start size is the start element's size and the end size is the last element
                // taken. The minimum and maximum cover the start element and every element taken.
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_SPSIZE = sE_REF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ENODE = nENODE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVX = REF_VX;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVY = REF_VY;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EVZ = REF_VZ;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_ETYPE = 0;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_EPSIZE = eL_REF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MINPSIZE = sREF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MAXPSIZE = lREF_PSIZE;
                REF_SEGM_TBLs[REF_SEGM_TBLs.Count - 1].SEGM_MEMO = memo;
                rFlag = 1;
            }
            else
            {
                rFlag = 0;
            }
        }
    }
}

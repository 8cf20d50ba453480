/*
 * Gives each element row a running reference order by walking the node chains held in the segment
 * rows' memo strings. Every element is first reset to order zero and available. Elements are then
 * numbered along ordinary available segments in SEGM_SORT order, and then along header types 9,
 * 10, 19 and 20, each followed by its type 11 or 21 partner. One counter runs through every walk,
 * and elements still at zero end up unavailable.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Collections.Generic;
using System.Linq;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        //*****************
        //Element Setting
        //set EL_REF_SORT
        public void Elements_Sort()
        {
            string[] Memo_s;
            int i;
            string ErrMsg;
            CII_EL_TBL El_tbl;
            int intMaxEl_Ref_Sort = 0;
            List<CII_EL_TBL> CII_EL_TBLs_all = (from r in CII_EL_TBLs
                                                select r).ToList();

            //Initialize Elements Sequence
            foreach (CII_EL_TBL m in CII_EL_TBLs_all)
            {
                m.EL_REF_SORT = 0;
                m.EL_REF_AVAIL = true;
            }

            // Numbers the elements along one run's memo, continuing the shared counter.
            void SortAlongMemo(string memo)
            {
                Memo_s = memo.Split2('-');
                // Each adjacent pair of memo parts is matched as EL_FROM and EL_TO, so three parts
                // give two elements and a memo of one part numbers nothing.
                for (i = 0; i < (Memo_s.Length - 1); i++)
                {
                    // The counter rises before the lookup, so an element that is not found still
                    // uses up a number and leaves a gap.
                    intMaxEl_Ref_Sort++;
                    El_tbl = CII_EL_TBLs.Where(r => r.EL_FROM == Memo_s[i].ToInt32() && r.EL_TO == Memo_s[i + 1].ToInt32()).FirstOrDefault();
                    if (El_tbl == null)
                    {
                        ErrMsg = "There seems an error in the ISO Source.";
                        ErrReports.Add(new ErrReport { ErrCode = 101, ErrMsg = ErrMsg });
                    }
                    else
                    {
                        // An element reached by more than one memo is renumbered each time, so the
                        // last walk decides its order.
                        El_tbl.EL_REF_SORT = intMaxEl_Ref_Sort;
                    }
                }
            }

            var qrySegm = from r in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL == true && r.SEGM_HEADERTYPE !=100 && r.SEGM_HEADERTYPE != 9 && r.SEGM_HEADERTYPE != 10
                                                                                         && r.SEGM_HEADERTYPE != 11 && r.SEGM_HEADERTYPE != 19 && r.SEGM_HEADERTYPE != 20
                                                                                         && r.SEGM_HEADERTYPE != 21)
                          orderby r.SEGM_SORT 
                          select r;
            // The counter is set to zero only here; the second walk carries on from where the
            // first stopped.
            intMaxEl_Ref_Sort = 0;
            foreach (REF_SEGM_TBL p in qrySegm)
                SortAlongMemo(p.SEGM_MEMO);

            // This is a left join on start node, so a partner memo is walked right after its row;
            // a row with several partners is returned once per partner and its own memo is walked
            // again each time.
            var qrySO_SI = from r1 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL == true && (r.SEGM_HEADERTYPE == 9 || r.SEGM_HEADERTYPE == 10 || r.SEGM_HEADERTYPE == 19 || r.SEGM_HEADERTYPE == 20))
                           join r2 in REF_SEGM_TBLs.Where(r => r.SEGM_REF_AVAIL == true && (r.SEGM_HEADERTYPE == 11 || r.SEGM_HEADERTYPE == 21)) on r1.SEGM_SNODE equals r2.SEGM_SNODE into rs2D
                           from x in rs2D.DefaultIfEmpty()
                           orderby r1.SEGM_SORT
                           select new
                           {
                               r1.SEGM_STYPE,
                               r1.SEGM_SNODE,
                               r1.SEGM_MEMO,
                               r1.SEGM_HEADERTYPE,
                               SEGM_MEMO2 = x != null ? x.SEGM_MEMO : null
                           };
            foreach (var p in qrySO_SI)
            {
                SortAlongMemo(p.SEGM_MEMO);
                if (p.SEGM_MEMO2 != null) SortAlongMemo(p.SEGM_MEMO2);
            }

            var qryOut = from r in CII_EL_TBLs.Where(r => r.EL_REF_SORT == 0)
                         select r;
            // Elements that no walk reached still have order 0 and are marked unavailable.
            foreach (CII_EL_TBL r in qryOut)
            {
                r.EL_REF_AVAIL = false;
            }
            return;

        }
    }
}

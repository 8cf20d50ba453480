/*
 * Builds the SIF rows of CII_SIFS_TBLs and picks a path by sOURCE_VER.Left(3). For "OUT", rows
 * with negative ids get a new node from REF_NODEMAPP_TBLs, a rewritten header and thirteen
 * appended lines. "CII" leaves everything as it is. Any other value rebuilds the table in place.
 * Old continuation lines are dropped, and each line-1 row is tied to an element of CII_EL_TBLs
 * through EL_INTERSAUX, given a fresh id and fourteen lines. The ids are then packed to follow
 * element order. Both tables are shared state that each step reads and rewrites.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace S_Gen
{
    public partial class SGen
    {
        public void TableFill_CII_SIF_TEES(string sOURCE_VER)
        {
            // These locals carry values across loop passes; in the rebuild, l_sSIF_ID ends as the
            // highest id handed out, which sizes overwrites.
            int l_EL_ID = 0;
            int l_sSIF_ID = 0;
            int REF_TYPECODE = 0;
            double BranchDiameter = 0.0;
            int NodeNumber = 0;
            double EL_THK = 0.0;
            bool bDoInterSAUXAssignment = false;

            if (sOURCE_VER.Left(3) == "OUT")
            {
                // Ids above 9999 are removed before the remap; the join below takes only negative
                // ids.
                CII_SIFS_TBLs.RemoveAll(x => x.SIFS_ID > 9999);
                // Only negative-id rows whose SIFS_REF_NODE equals some NODE_OLD are kept, once
                // per matching mapping entry. ToList fixes the result, so rows appended in the
                // loop are not visited.
                var CII_SIFS_TBL_REF_NODEMAPP_TBL = (CII_SIFS_TBLs.Where(x => x.SIFS_ID < 0)
                    .Join(REF_NODEMAPP_TBLs, x => x.SIFS_REF_NODE, y => y.NODE_OLD, (x, y) => new
                    { 
                        cII_SIFS_TBL = x,
                        SIFS_REF_TYPECODE = x.SIFS_REF_TYPECODE,
                        SIFS_REF_NODE = x.SIFS_REF_NODE,
                        SIFS_I = x.SIFS_I,
                        SIFS_O = x.SIFS_O,
                        SIFS_NEW_NODE = y.NODE_NEW,
                        SIFS_ID = x.SIFS_ID,
                        SIFS_RPAD_THK = x.SIFS_RPAD_THK
                    })).ToList();
                foreach (var item in CII_SIFS_TBL_REF_NODEMAPP_TBL)
                {
                    REF_TYPECODE = item.SIFS_REF_TYPECODE;
                    NodeNumber = item.SIFS_NEW_NODE;
                    l_EL_ID = 0;
                    l_sSIF_ID = item.SIFS_ID;
                    BranchDiameter = item.SIFS_RPAD_THK;
                    item.cII_SIFS_TBL.SIFS_LN_KEY = 1;
                    // The header keeps the row's SIFS_I and SIFS_O but shows the mapped node;
                    // SIFS_REF_NODE itself is not changed.
                    item.cII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, item.SIFS_NEW_NODE) + CFormat(2, REF_TYPECODE) + CFormat(2, item.SIFS_I) + CFormat(2, item.SIFS_O) + CFormat(2, 0) + CFormat(2, 0);
                    for (int i = 2; i <= 14; i++)
                    {
                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                        CII_SIFS_TBL CII_SIFS_TBL = CII_SIFS_TBLs.Last();
                        CII_SIFS_TBL.SIFS_ID = l_sSIF_ID;
                        CII_SIFS_TBL.SIFS_LN_KEY = i;
                        if (i == 2 && item.SIFS_REF_TYPECODE == 1)
                        {
                            CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, BranchDiameter) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0);
                        }
                        else if (i == 4 || i == 11)
                        {
                            CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 9999.99) + CFormat(2, 9999.99);
                        }
                        else
                        {
                            CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0);
                        }
                        CII_SIFS_TBL.SIFS_REF_NODE = item.SIFS_REF_NODE;
                    }
                }
            }
            else if (sOURCE_VER.Left(3) == "CII")
            {

            }
            else
            {
                l_sSIF_ID = 0;

                // Existing rows past line 1 are blanked and given id 0, which puts them among the
                // rows removed below.
                foreach (var CII_SIFS_TBL in CII_SIFS_TBLs.Where(x => x.SIFS_LN_KEY > 1))
                {
                    CII_SIFS_TBL.SIFS_ID = 0;
                    CII_SIFS_TBL.SIFS_LN_KEY = null;
                    CII_SIFS_TBL.SIFS_CONTENTS = null;
                    CII_SIFS_TBL.SIFS_MULTI_BR = false;
                }

                // Every element link is cleared so that only the matches made below remain.
                foreach (CII_EL_TBL CII_EL_TBL in CII_EL_TBLs.Select(x => x))
                {
                    CII_EL_TBL.EL_INTERSAUX = 0;
                }
                // This also drops rows whose id was already zero or negative; rows with a positive
                // id and line key 1 or null survive.
                CII_SIFS_TBLs.RemoveAll(x => x.SIFS_ID <= 0);

                // The flag is set when any id is held by more than one remaining row.
                if ((CII_SIFS_TBLs).GroupBy(x => x.SIFS_ID).Where(g => g.Count() > 1).FirstOrDefault() != null)
                {
                    bDoInterSAUXAssignment = true;
                }
                else
                {
                    bDoInterSAUXAssignment = false;
                }

                if (bDoInterSAUXAssignment)
                {
                    List<int> del_SIF_IDs = new List<int>();
                    // OrderBy sorts its whole input before yielding, so rewriting SIFS_ID inside
                    // the loop keeps the order, and equal ids keep list order. Example: ids 4, 4,
                    // 7 become 1, 2, 3.
                    var CII_SIFS_TBL = CII_SIFS_TBLs.OrderBy(x => x.SIFS_ID);
                    int tmpid = 0;
                    foreach (var tmp in CII_SIFS_TBL)
                    {
                        tmpid++;
                        tmp.SIFS_ID = tmpid;
                    }
                    // Groups are built from the ids just assigned, with the lowest and highest
                    // type code and node of each.
                    var idx = CII_SIFS_TBLs.GroupBy(x => x.SIFS_ID).Where(x => x.Count() > 1).Select(x => new {
                        SIFS_ID = x.Key,
                        MIN_TYPE = x.Min(t => t.SIFS_REF_TYPECODE),
                        MAX_TYPE = x.Max(t => t.SIFS_REF_TYPECODE),
                        MIN_NODE = x.Min(y => y.SIFS_REF_NODE),
                        MAX_NODE = x.Max(y => y.SIFS_REF_NODE)
                    });
                    foreach (var let in idx)
                    {
                        if (let.MIN_TYPE == let.MAX_TYPE)
                        {
                            foreach (var tmp in CII_SIFS_TBLs.Where(x => x.SIFS_ID > let.SIFS_ID).Select(x => new { SIFS_ID = x.SIFS_ID - 1 }))
                            {
                                del_SIF_IDs.Add(tmp.SIFS_ID);
                            }
                        }
                        else
                        {
                            // The first row's code is taken; a row with code 2 replaces it, and 2
                            // then stays, while 5 gives way to the next code that is not 5.
                            // Example: codes 5, 3, 2 step 5, 3, 2; codes 5, 3 give 3.
                            REF_TYPECODE = 0;
                            var tmp2r = CII_SIFS_TBLs.Where(x => x.SIFS_ID == let.SIFS_ID);
                            foreach (var seg in tmp2r)
                            {
                                if (REF_TYPECODE == 0)
                                {
                                    REF_TYPECODE = seg.SIFS_REF_TYPECODE;
                                }
                                if (REF_TYPECODE != 2 && seg.SIFS_REF_TYPECODE == 2)
                                {
                                    REF_TYPECODE = seg.SIFS_REF_TYPECODE;
                                }
                                if (REF_TYPECODE == 5 && seg.SIFS_REF_TYPECODE != 5)
                                {
                                    REF_TYPECODE = seg.SIFS_REF_TYPECODE;
                                }
                            }
                            // The merged code is written to the first row of that id only.
                            CII_SIFS_TBLs.Where(x => x.SIFS_ID == let.SIFS_ID).First().SIFS_REF_TYPECODE = REF_TYPECODE;
                            foreach (var tmp in CII_SIFS_TBLs.Where(x => x.SIFS_ID > let.SIFS_ID).Select(x => new { SIFS_ID = x.SIFS_ID - 1 }))
                            {
                                del_SIF_IDs.Add(tmp.SIFS_ID);
                            }
                        }
                    }
                    // Every row whose id was collected above is removed.
                    CII_SIFS_TBLs.RemoveAll(x => del_SIF_IDs.Contains(x.SIFS_ID));
                    foreach (var tmp2 in CII_SIFS_TBLs.Where(x => x.SIFS_ID > 900000 && x.SIFS_REF_NODE < 9000))
                    {
                        tmp2.SIFS_ID = 0;
                    }
                }

                // Only rows with line key exactly 1 are matched. OrderBy buffers them first, so
                // rows appended in the loop neither break the enumeration nor get visited.
                var CII_SIFS_TBL2 = CII_SIFS_TBLs.Where(x => x.SIFS_LN_KEY == 1).OrderBy(x => x.SIFS_ID);
                foreach (var tmp3 in CII_SIFS_TBL2)
                {
                    REF_TYPECODE = tmp3.SIFS_REF_TYPECODE;
                    NodeNumber = tmp3.SIFS_REF_NODE;
                    l_EL_ID = 0;
                    // A branch takes the element ending at the node whose start is the nearest
                    // lower node, ties going to the thicker one. Example: for node 30, elements
                    // 10-30 and 20-30 give 20-30.
                    if (REF_TYPECODE == 1)     // BRANCH
                    {
                        var TMP6 = CII_EL_TBLs.Where(x => x.EL_FROM < NodeNumber && x.EL_TO == NodeNumber).OrderByDescending(x => x.EL_FROM).ThenByDescending(x => x.EL_THK).FirstOrDefault();
                        if (TMP6 != null)
                        {
                            l_EL_ID = TMP6.EL_ID;
                            EL_THK = TMP6.EL_THK;
                        }
                    }
                    else
                    {
                        // Any other code takes the element ending at the node whose start is the
                        // nearest higher node.
                        var TMP6 = CII_EL_TBLs.Where(x => x.EL_FROM > NodeNumber && x.EL_TO == NodeNumber).OrderBy(x => x.EL_FROM).FirstOrDefault();
                        if (TMP6 != null)
                        {
                            l_EL_ID = TMP6.EL_ID;
                            EL_THK = TMP6.EL_THK;
                        }
                    }

                    // If neither rule finds one, the element starting at the node with the
                    // smallest EL_ID is used.
                    if (l_EL_ID == 0)
                    {
                        var TMP6 = CII_EL_TBLs.Where(x => x.EL_FROM == NodeNumber).OrderBy(x => x.EL_ID).FirstOrDefault();
                        if (TMP6 != null)
                        {
                            l_EL_ID = TMP6.EL_ID;
                            EL_THK = TMP6.EL_THK;
                        }
                    }

                    // A row with no element keeps its old id and gets no further lines.
                    if (l_EL_ID != 0)
                    {
                        // Ids are handed out 1, 2, 3 in order of the rows' previous ids.
                        l_sSIF_ID = l_sSIF_ID + 1;
                        tmp3.SIFS_ID = l_sSIF_ID;
                        tmp3.SIFS_LN_KEY = 1;
                        tmp3.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, tmp3.SIFS_REF_NODE) + CFormat(2, REF_TYPECODE) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0);

                        for (int i = 2; i <= 14; i++)
                        {
                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                            var CII_SIFS_TBL = CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1];
                            CII_SIFS_TBL.SIFS_ID = l_sSIF_ID;
                            CII_SIFS_TBL.SIFS_LN_KEY = i;
                            if (i == 2 && tmp3.SIFS_REF_TYPECODE == 1)
                            {
                                CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, EL_THK) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0);
                            }
                            else if (i == 4 || i == 11)
                            {
                                CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 9999.99) + CFormat(2, 9999.99);
                            }
                            else
                            {
                                CII_SIFS_TBL.SIFS_CONTENTS = new string(' ', 2) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0) + CFormat(2, 0);
                            }
                            CII_SIFS_TBL.SIFS_REF_NODE = tmp3.SIFS_REF_NODE;
                        }
                        // The element takes the new id; if a later tee picks the same element,
                        // that tee's id replaces this one.
                        CII_EL_TBLs.First(x => x.EL_ID == l_EL_ID).EL_INTERSAUX = l_sSIF_ID;
                    }
                }

                // Linked elements are walked in order of their SIF id, so the packed numbers keep
                // that order.
                var CII_EL_TBL2 = (CII_EL_TBLs.Where(x => x.EL_INTERSAUX > 0).OrderBy(x => x.EL_INTERSAUX));
                int pos = 0;
                // The array is sized by the highest SIF id handed out, plus one. Indexing by
                // EL_INTERSAUX works because every linked element holds one of those ids,
                // even when several tees share one element.
                var overwrites = new int[l_sSIF_ID + 1];
                foreach (var tmp in CII_EL_TBL2)
                {
                    pos = pos + 1;
                    // Example: elements holding 2 and 5 get 1 and 2, so overwrites[2] = 1 and
                    // overwrites[5] = 2; slots for ids no element holds stay 0.
                    overwrites[tmp.EL_INTERSAUX] = pos;
                    tmp.EL_INTERSAUX = pos;
                }
                // With no linked element, the ids are left as they are.
                if (pos > 0)
                {
                    foreach (var tmp in CII_SIFS_TBLs)
                    {
                        // Negating marks the rows that had a positive id. A 0 stays 0, and a row
                        // that was negative turns positive and keeps that value.
                        tmp.SIFS_ID = tmp.SIFS_ID * -1;
                    }
                    var tmp2 = CII_SIFS_TBLs.Where(x => x.SIFS_ID < 0);
                    foreach (var tmp3 in tmp2)
                    {
                        // Ids past the array end become 0, as do ids no element kept, such as 3 in
                        // the example above.
                        tmp3.SIFS_ID = (tmp3.SIFS_ID * -1) < overwrites.Length ? overwrites[tmp3.SIFS_ID * -1] : 0;
                    }
                }


                // Union compares the anonymous pairs by value, so repeated pairs merge and each
                // group counts distinct elements. EL_INTERSAUX values found on more than one
                // element are joined with the distinct SIF ids.
                var TMP6r = CII_SIFS_TBLs.Select(x => new {x.SIFS_ID}).Distinct().Join(CII_EL_TBLs.Where(x => x.EL_INTERSAUX > 0).Select(x => new { x.EL_INTERSAUX, x.EL_ID }).Union(CII_EL_TBLs.Where(x => x.EL_INTERSAUX > 0).Select(x => new { EL_INTERSAUX = x.EL_INTERSAUX, EL_ID = x.EL_ID })).GroupBy(x => x.EL_INTERSAUX).Where(x => x.Count() > 1).Select(x => new { EL_INTERSAUX = x.Key }), x => x.SIFS_ID, x => x.EL_INTERSAUX, (x, y) => new
                { SIFS_ID = x.SIFS_ID });
                foreach (var tmp6 in TMP6r)
                {
                    var TMP7 = CII_SIFS_TBLs.Where(x => x.SIFS_ID == tmp6.SIFS_ID);
                    foreach (var tmp999 in TMP7)
                    {
                        // Every line of such an id is flagged SIFS_MULTI_BR.
                        tmp999.SIFS_MULTI_BR = true;
                    }
                }
            }
        }
    }
}

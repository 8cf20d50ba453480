/*
 * Builds the element rows used to generate a PCF file. It joins the XML save file's element table
 * with its coordinate, bend, rigid and segment tables, then attaches flange data looked up in the
 * rigid-body database table. Both methods follow the same path: a joined, sorted element query;
 * three flange lookups reduced to two single records; and a projection into new CII_EL_TBL
 * objects, materialized with ToList. The second method also keeps only one segment number and adds
 * a left join on the following element. Neither method writes to the xml object it reads, and
 * every returned row is a newly created object.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using RalleTro;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Создает таблицу элементов для создание файла PCF. 
        /// </summary>
        public IEnumerable<CII_EL_TBL> GCII_EL_TBL(XML_Save_File xml)
        {
            // Coordinates keyed by node number. They are joined twice below, once for the
            // element's start node and once for its end node. The node ordering does not set the
            // output order; the final orderby on EL_REF_SORT does.
            var coord =
                from coor in xml.CII_COOR_TBL
                orderby coor.COOR_NODE
                select coor;

            // Start and end coordinates are inner joins, so an element whose EL_FROM or EL_TO has
            // no coordinate row is dropped, and a node listed twice duplicates the element. Bends
            // and rigids are left joins (into ... DefaultIfEmpty), so a missing one leaves r4 or
            // r5 null and the defaults below apply. Because of the BEND_ID > 0 and RIGI_ID > 0
            // filters, an aux reference of 0 or less never matches. For example, EL_BENDAUX = 0
            // gives angle 0 and radius 0, while EL_BENDAUX = 3 with bend 3 present copies its
            // BEND_DEG and BEND_R. The segment join is inner, so an element with no matching
            // SEGM_ID is dropped.
            var trgSort =
                from r1 in xml.CII_EL_TBL
                join r2 in coord on r1.EL_FROM equals r2.COOR_NODE
                join r3 in coord on r1.EL_TO equals r3.COOR_NODE
                join r4 in xml.CII_BEND_TBL.Where(r => r.BEND_ID > 0) on r1.EL_BENDAUX equals r4.BEND_ID into r4D
                from r4 in r4D.DefaultIfEmpty()
                join r5 in xml.CII_RIGID_TBL.Where(r => r.RIGI_ID > 0) on r1.EL_RBAUX equals r5.RIGI_ID into r5D
                from r5 in r5D.DefaultIfEmpty()
                join r10 in xml.REF_SEGM_TBL on r1.EL_REF_SEGNO equals r10.SEGM_ID
                orderby r1.EL_REF_SORT
                select new
                {
                    // EL_REF_RID, EL_REF_RED and EL_REF_BID carry the element's EL_RBAUX,
                    // EL_REDAUX and EL_BENDAUX under new names. EL_REF_RTAG is "" when the element
                    // has no rigid with a positive id.
                    @this = r1,

                    EL_ID = r1.EL_ID,
                    EL_REF_SORT = r1.EL_REF_SORT,
                    EL_FROM = r1.EL_FROM,
                    EL_TO = r1.EL_TO,
                    EL_DX = r1.EL_DX,
                    EL_DY = r1.EL_DY,
                    EL_DZ = r1.EL_DZ,
                    EL_OD = r1.EL_OD,
                    EL_REF_RID = r1.EL_RBAUX,
                    EL_REF_RED = r1.EL_REDAUX,
                    EL_REF_BID = r1.EL_BENDAUX,
                    EL_REF_AREA = r1.EL_REF_AREA,
                    EL_REF_LINENO = r1.EL_REF_LINENO,
                    EL_REF_PIPESPEC = r1.EL_REF_PIPESPEC,
                    EL_REF_SEGNO = r1.EL_REF_SEGNO,
                    EL_REF_PSIZE = r1.EL_REF_PSIZE,
                    EL_REF_FID = r1.EL_REF_FID,
                    EL_REF_AVAIL = r1.EL_REF_AVAIL,

                    EL_CTRG_X = r2.COOR_X9,
                    EL_CTRG_Y = r2.COOR_Y9,
                    EL_CTRG_Z = r2.COOR_Z9,
                    EL_CISO_X = r3.COOR_X9,
                    EL_CISO_Y = r3.COOR_Y9,
                    EL_CISO_Z = r3.COOR_Z9,
                    EL_BEND_ANGLE = r4 == null ? 0 : r4.BEND_DEG,
                    EL_BEND_RADIUS = r4 == null ? 0 : r4.BEND_R,
                    EL_REF_VX = r1.EL_REF_VX,
                    EL_REF_VY = r1.EL_REF_VY,
                    EL_REF_VZ = r1.EL_REF_VZ,
                    EL_REF_RTAG = r5 == null ? "" : r5.RIGI_REF_TAG,
                    EL_REF_PART = r10.SEGM_PART,
                };

            // Matches every rigid in the whole rigid table against database rows tagged "FLG" with
            // RB_CONN "W" and non-null RB_REF1 and RB_REF3. It does not restrict itself to rigids
            // referenced by elements. The anonymous-type keys compare member by member, so
            // RIGI_REF_PSIZE = RB_PSIZE and RIGI_REF_RATI = RB_RATI must both hold. A rigid
            // matching several rows yields several results; one matching none yields nothing.
            var RB_RIGID_detail =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_CONN == "W" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    // Only database-row fields are kept, so a result cannot be traced back to the
                    // rigid that matched it.
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // Same join without the RB_CONN filter, so flanges with any connection value qualify.
            // It serves as the fallback when the "W" query finds nothing.
            var RB_RIGID_detailASC =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // Same filter and key as the query above, with no ordering clause, so its results come
            // in the same join order. Only its last result is used.
            var RB_RIGID_detailDESC =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // First "W" flange match; if there is none, the first flange match with any
            // connection; if neither exists, null. Example: a rigid matching two "FLG" rows,
            // RB_CONN "B" then "W", gets the "W" row even though "B" comes first.
            var RB_info_FRG = RB_RIGID_detail.FirstOrDefault() ?? RB_RIGID_detailASC.FirstOrDefault();
            // LastOrDefault walks the whole join and keeps its final result, or null when the join
            // is empty. In the example above, both rows qualify here and the later one is taken.
            // When only one row matches, this record is the same row as the fallback choice.
            var RB_info_FLG = RB_RIGID_detailDESC.LastOrDefault();

            // Builds one CII_EL_TBL per joined row. The same two flange records, unsuffixed and
            // __FLG, are copied onto every row, regardless of the element's own EL_RBAUX. When a
            // record is null, its string fields become "" and its rating becomes 0.
            IEnumerable<CII_EL_TBL> glist =
                from detl in trgSort.AsEnumerable()
                select new CII_EL_TBL
                {
                    // The renamed aux references are mapped back here: EL_REF_RID to EL_RBAUX,
                    // EL_REF_RED to EL_REDAUX, and EL_REF_BID to EL_BENDAUX.
                    EL_ID = detl.EL_ID,
                    EL_REF_SORT = detl.EL_REF_SORT,
                    EL_FROM = detl.EL_FROM,
                    EL_TO = detl.EL_TO,
                    EL_DX = detl.EL_DX,
                    EL_DY = detl.EL_DY,
                    EL_DZ = detl.EL_DZ,
                    EL_OD = detl.EL_OD,
                    EL_RBAUX = detl.EL_REF_RID,
                    EL_REDAUX = detl.EL_REF_RED,
                    EL_BENDAUX = detl.EL_REF_BID,
                    EL_REF_AREA = detl.EL_REF_AREA,
                    EL_REF_LINENO = detl.EL_REF_LINENO,
                    EL_REF_PIPESPEC = detl.EL_REF_PIPESPEC,
                    EL_REF_SEGNO = detl.EL_REF_SEGNO,
                    EL_REF_PSIZE = detl.EL_REF_PSIZE,
                    EL_REF_FID = detl.EL_REF_FID,
                    EL_REF_AVAIL = detl.EL_REF_AVAIL,
                    EL_REF_VX = detl.EL_REF_VX,
                    EL_REF_VY = detl.EL_REF_VY,
                    EL_REF_VZ = detl.EL_REF_VZ,
                    EL_CTRG_X = detl.EL_CTRG_X,
                    EL_CTRG_Y = detl.EL_CTRG_Y,
                    EL_CTRG_Z = detl.EL_CTRG_Z,
                    EL_CISO_X = detl.EL_CISO_X,
                    EL_CISO_Y = detl.EL_CISO_Y,
                    EL_CISO_Z = detl.EL_CISO_Z,
                    EL_BEND_ANGLE = detl.EL_BEND_ANGLE,
                    EL_BEND_RADIUS = detl.EL_BEND_RADIUS,
                    EL_REF_RTAG = detl.EL_REF_RTAG,
                    EL_REF_PART = detl.EL_REF_PART,

                    EL_REF_RB_TAG = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_TAG,
                    EL_REF_RB_UNIT = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_UNIT,
                    EL_REF_RB_CONN = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_CONN,
                    EL_REF_RB_BORE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_BORE,
                    EL_REF_RB_PRE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_PRE,
                    EL_REF_RB_TI = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_TI,
                    EL_REF_RB_RCODE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_RCODE,
                    EL_REF_RB_DEF = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_DEF,
                    EL_REF_RB_PSIZE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_PSIZE,
                    EL_REF_RB_RATI = RB_info_FRG == null ? 0 : RB_info_FRG.EL_REF_RB_RATI,

                    EL_REF_RB_TAG__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_TAG,
                    EL_REF_RB_UNIT__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_UNIT,
                    EL_REF_RB_CONN__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_CONN,
                    EL_REF_RB_BORE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_BORE,
                    EL_REF_RB_PRE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_PRE,
                    EL_REF_RB_TI__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_TI,
                    EL_REF_RB_RCODE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_RCODE,
                    EL_REF_RB_DEF__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_DEF,
                    EL_REF_RB_PSIZE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_PSIZE,
                    EL_REF_RB_RATI__FLG = RB_info_FLG == null ? 0 : RB_info_FLG.EL_REF_RB_RATI,
                };

            // All queries above are deferred. ToList runs the joins once, so enumerating the
            // result repeatedly does not repeat them, and later changes to the xml tables do not
            // alter the returned rows.
            List<CII_EL_TBL> list = glist.ToList();

            return list.AsEnumerable();
        }
        /// <summary>
        /// Создает таблицу элементов для создание файла PCF, в соответствие диапазону "WeldSegNo". 
        /// </summary>
        public IEnumerable<CII_EL_TBL> GCII_EL_TBLRangeWeldSegNo(XML_Save_File xml, int? e)
        {
            // The coordinates are ordered by COOR_REF_PSIZEN, but the joins still match on
            // COOR_NODE and the output is still sorted by EL_REF_SORT. Since that sort is stable,
            // this ordering only decides the relative order of duplicate rows for one element.
            var coord =
                from r in xml.CII_COOR_TBL
                orderby r.COOR_REF_PSIZEN
                select r;

            // Same joins as the whole-table method, plus r6 and the segment filter. r6 left-joins
            // the element whose EL_REF_SORT is one higher and whose EL_REF_FID is -10, -100 or
            // -101. For an element with sort 7, only an element with sort 8 and one of those FID
            // values matches. Without a match the row is kept with r6 null; with several matches
            // the row appears once per match. The where clause uses lifted equality against the
            // nullable e, so a null e matches no element with a non-null segment number.
            var trgSort =
                from r1 in xml.CII_EL_TBL
                join r2 in coord on r1.EL_FROM equals r2.COOR_NODE
                join r3 in coord on r1.EL_TO equals r3.COOR_NODE
                join r4 in xml.CII_BEND_TBL.Where(r => r.BEND_ID > 0) on r1.EL_BENDAUX equals r4.BEND_ID into r4D
                from r4 in r4D.DefaultIfEmpty()
                join r5 in xml.CII_RIGID_TBL.Where(r => r.RIGI_ID > 0) on r1.EL_RBAUX equals r5.RIGI_ID into r5D
                from r5 in r5D.DefaultIfEmpty()
                join r6 in xml.CII_EL_TBL.Where(r => new[] { -10, -100, -101 }.Contains(r.EL_REF_FID)) on r1.EL_REF_SORT + 1 equals r6.EL_REF_SORT into r6D
                from r6 in r6D.DefaultIfEmpty()
                join r10 in xml.REF_SEGM_TBL on r1.EL_REF_SEGNO equals r10.SEGM_ID
                where r1.EL_REF_SEGNO == e
                orderby r1.EL_REF_SORT
                select new
                {
                    // Apart from the segment filter and the r6 join, the fields and their defaults
                    // match the whole-table method.
                    @this = r1,

                    EL_ID = r1.EL_ID,
                    EL_REF_SORT = r1.EL_REF_SORT,
                    EL_FROM = r1.EL_FROM,
                    EL_TO = r1.EL_TO,
                    EL_DX = r1.EL_DX,
                    EL_DY = r1.EL_DY,
                    EL_DZ = r1.EL_DZ,
                    EL_OD = r1.EL_OD,
                    EL_REF_RID = r1.EL_RBAUX,
                    EL_REF_RED = r1.EL_REDAUX,
                    EL_REF_BID = r1.EL_BENDAUX,
                    EL_REF_AREA = r1.EL_REF_AREA,
                    EL_REF_LINENO = r1.EL_REF_LINENO,
                    EL_REF_PIPESPEC = r1.EL_REF_PIPESPEC,
                    EL_REF_SEGNO = r1.EL_REF_SEGNO,
                    EL_REF_PSIZE = r1.EL_REF_PSIZE,
                    EL_REF_FID = r1.EL_REF_FID,
                    EL_REF_AVAIL = r1.EL_REF_AVAIL,

                    EL_CTRG_X = r2.COOR_X9,
                    EL_CTRG_Y = r2.COOR_Y9,
                    EL_CTRG_Z = r2.COOR_Z9,
                    EL_CISO_X = r3.COOR_X9,
                    EL_CISO_Y = r3.COOR_Y9,
                    EL_CISO_Z = r3.COOR_Z9,
                    EL_BEND_ANGLE = r4 == null ? 0 : r4.BEND_DEG,
                    EL_BEND_RADIUS = r4 == null ? 0 : r4.BEND_R,
                    EL_REF_VX = r1.EL_REF_VX,
                    EL_REF_VY = r1.EL_REF_VY,
                    EL_REF_VZ = r1.EL_REF_VZ,
                    EL_REF_RTAG = r5 == null ? "" : r5.RIGI_REF_TAG,
                    EL_REF_PART = r10.SEGM_PART,
                };

            // Flange lookups identical to the whole-table method. They scan the full rigid table,
            // not only rigids of elements in segment e, so the two flange records are the same
            // whatever segment number is passed.
            var RB_RIGID_detail =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_CONN == "W" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // Fallback join without the RB_CONN filter, used only when the "W" query returns
            // nothing.
            var RB_RIGID_detailASC =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // Same join as the fallback; only its last result is taken.
            var RB_RIGID_detailDESC =
                from r1 in xml.CII_RIGID_TBL
                join r2 in xml.DB_RB_TBL.Where(r => r.RB_TAG == "FLG" &&
                                                    r.RB_REF1 != null && r.RB_REF3 != null)
                    on new { PSIZE = r1.RIGI_REF_PSIZE, RATI = r1.RIGI_REF_RATI } equals new { PSIZE = r2.RB_PSIZE, RATI = r2.RB_RATI }
                select new
                {
                    EL_REF_RB_TAG = r2.RB_TAG,
                    EL_REF_RB_UNIT = r2.RB_UNIT,
                    EL_REF_RB_CONN = r2.RB_CONN,
                    EL_REF_RB_BORE = r2.RB_BORE,
                    EL_REF_RB_PRE = r2.RB_PRE,
                    EL_REF_RB_TI = r2.RB_TI,
                    EL_REF_RB_RCODE = r2.RB_RCODE,
                    EL_REF_RB_DEF = r2.RB_DEF,
                    EL_REF_RB_PSIZE = r2.RB_PSIZE,
                    EL_REF_RB_RATI = r2.RB_RATI,
                };

            // Same choice as above: first "W" match, else the first match with any connection,
            // else null.
            var RB_info_FRG = RB_RIGID_detail.FirstOrDefault() ?? RB_RIGID_detailASC.FirstOrDefault();
            // Last result in join order, or null when no flange row matches any rigid.
            var RB_info_FLG = RB_RIGID_detailDESC.LastOrDefault();

            // One output row per filtered element row, each carrying the same two flange records.
            // Bend angle and radius get an explicit conversion to double; they are 0 when the
            // element has no bend.
            IEnumerable<CII_EL_TBL> glist =
                from detl in trgSort.AsEnumerable()
                select new CII_EL_TBL
                {
                    EL_ID = detl.EL_ID,
                    EL_REF_SORT = detl.EL_REF_SORT,
                    EL_FROM = detl.EL_FROM,
                    EL_TO = detl.EL_TO,
                    EL_DX = detl.EL_DX,
                    EL_DY = detl.EL_DY,
                    EL_DZ = detl.EL_DZ,
                    EL_OD = detl.EL_OD,
                    EL_RBAUX = detl.EL_REF_RID,
                    EL_REDAUX = detl.EL_REF_RED,
                    EL_BENDAUX = detl.EL_REF_BID,
                    EL_REF_AREA = detl.EL_REF_AREA,
                    EL_REF_LINENO = detl.EL_REF_LINENO,
                    EL_REF_PIPESPEC = detl.EL_REF_PIPESPEC,
                    EL_REF_SEGNO = detl.EL_REF_SEGNO,
                    EL_REF_PSIZE = detl.EL_REF_PSIZE,
                    EL_REF_FID = detl.EL_REF_FID,
                    EL_REF_AVAIL = detl.EL_REF_AVAIL,
                    EL_REF_VX = detl.EL_REF_VX,
                    EL_REF_VY = detl.EL_REF_VY,
                    EL_REF_VZ = detl.EL_REF_VZ,
                    EL_CTRG_X = detl.EL_CTRG_X,
                    EL_CTRG_Y = detl.EL_CTRG_Y,
                    EL_CTRG_Z = detl.EL_CTRG_Z,
                    EL_CISO_X = detl.EL_CISO_X,
                    EL_CISO_Y = detl.EL_CISO_Y,
                    EL_CISO_Z = detl.EL_CISO_Z,
                    EL_BEND_ANGLE = (double)detl.EL_BEND_ANGLE,
                    EL_BEND_RADIUS = (double)detl.EL_BEND_RADIUS,
                    EL_REF_RTAG = detl.EL_REF_RTAG,
                    EL_REF_PART = detl.EL_REF_PART,

                    EL_REF_RB_TAG = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_TAG,
                    EL_REF_RB_UNIT = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_UNIT,
                    EL_REF_RB_CONN = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_CONN,
                    EL_REF_RB_BORE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_BORE,
                    EL_REF_RB_PRE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_PRE,
                    EL_REF_RB_TI = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_TI,
                    EL_REF_RB_RCODE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_RCODE,
                    EL_REF_RB_DEF = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_DEF,
                    EL_REF_RB_PSIZE = RB_info_FRG == null ? "" : RB_info_FRG.EL_REF_RB_PSIZE,
                    EL_REF_RB_RATI = RB_info_FRG == null ? 0 : RB_info_FRG.EL_REF_RB_RATI,

                    EL_REF_RB_TAG__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_TAG,
                    EL_REF_RB_UNIT__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_UNIT,
                    EL_REF_RB_CONN__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_CONN,
                    EL_REF_RB_BORE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_BORE,
                    EL_REF_RB_PRE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_PRE,
                    EL_REF_RB_TI__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_TI,
                    EL_REF_RB_RCODE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_RCODE,
                    EL_REF_RB_DEF__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_DEF,
                    EL_REF_RB_PSIZE__FLG = RB_info_FLG == null ? "" : RB_info_FLG.EL_REF_RB_PSIZE,
                    EL_REF_RB_RATI__FLG = RB_info_FLG == null ? 0 : RB_info_FLG.EL_REF_RB_RATI,
                };

            // ToList runs the deferred joins and the segment filter once. A segment number with no
            // elements gives an empty list, not null.
            List<CII_EL_TBL> list = glist.ToList();

            return list.AsEnumerable();
        }
    }
}

/*
 * Builds one rigid-element record for each analysis element that carries a nonzero EL_RBAUX
 * marker, pulling weight, item code, SKEY, tag and material description from the parsed source
 * rows and the material reference table, then fills in missing connection types, ratings and
 * flange reference nodes. The main query feeds a loop that renumbers each element's EL_RBAUX to a
 * running counter and creates a CII_RIGID_TBL whose RIGI_ID is that same number, so later passes
 * join rigid rows to elements through it. The passes after the loop run in a fixed order, and each
 * reads what the earlier ones wrote.
 */
using System;
using System.Linq;
using System.Windows;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Data.SqlClient;
using System.Data;


namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// uNITS_WEIGHT is stamped unchanged on every newly created rigid row.
        /// </summary>
        void TableFill_PCF_ELEMENTS_RIGID(string sOURCE_VER, string uNITS_WEIGHT)
        {
            // Coordinate units are read once and stored on each new rigid row as RIGI_UNIT_L.
            var units_co_ords = config_SGen.UNITS_PCF_CO_ORDS.ToUpper();

            // Running count of rigid elements; it becomes both the element's new EL_RBAUX and the
            // new row's RIGI_ID.
            int E = 0;
            // Query rows are sorted by EL_ID, so repeated rows for one element are adjacent and
            // comparing with the previous ID is enough to skip them.
            object prevEL_ID = null;
            string reftYPE = "";

            // These are filled by SplitIntoTagnConn_PCF through ref and live outside the loop, so
            // a value can carry over from the previous element unless that method assigns it.
            string rREF_TAG = "";
            string rREF_CONN = "";
            string rREF_CLASS = "";
            string rREF_FACE = "";


            // Each DefaultIfEmpty is a left join: an element with no matching source line still
            // gives one row with null, and an element with several matches (say two TAG lines)
            // gives one row per combination. The item code comes from the ITEM-CODE line, else
            // from MATERIAL-IDENTIFIER, and that line's FID, MATL_ID and code pick the material
            // row. A missing weight becomes "0". r8 is a rigid row already keyed by the element's
            // current EL_RBAUX.
            foreach (var r in (from r1 in CII_EL_TBLs
                               where r1.EL_RBAUX > 0
                               from r2 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               from r3 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("WEIGHT")).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               from r4 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")).Select(r => new { r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim(), r.SOUR_COMP_NO }).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               from r4B in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")).Select(r => new { r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim(), r.SOUR_COMP_NO }).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               from r5 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY")).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               from r6 in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("TAG")).Where(r => r.SOUR_COMP_NO == r1.EL_REF_COMP_NO).DefaultIfEmpty()
                               let HOST_FID = r4 != null ? r4.SOUR_FID : r4B != null ? r4B.SOUR_FID : -1
                               let HOST_MATL_ID = r4 != null ? r4.SOUR_MATL_ID : r4B != null ? r4B.SOUR_MATL_ID : -1
                               let HOST_ITEM_CODE = r4 != null ? r4.ITEM_CODE : r4B != null ? r4B.ITEM_CODE : ""
                               from r7 in REF_MATL_TBLs.Where(r => r.MATL_FID == HOST_FID && r.MATL_ID == HOST_MATL_ID && r.MATL_ITEM_CODE == HOST_ITEM_CODE).DefaultIfEmpty()
                               from r8 in CII_RIGID_TBLs.Where(r => r.RIGI_ID == r1.EL_RBAUX).DefaultIfEmpty()
                               orderby r1.EL_ID
                               select new { r1.EL_ID, r1.EL_REF_CLASS, r1.EL_REF_COMP_NO, r1.EL_REF_PSIZE, r1.EL_REF_RBL, r1.EL_REF_AVAIL, WEIGHT = r3 != null ? r3.SOUR_CONTENTS : "0", ITEM_CODE = r4 != null ? r4.ITEM_CODE : r4B != null ? r4B.ITEM_CODE : "", SKEY = r5?.SOUR_CONTENTS, TAG = r6?.SOUR_CONTENTS, MATL_DESC2 = r7?.MATL_DESC, MATL_RATI = r7 != null ? r7.MATL_RATI : 0, RIGI_TBL = r8 }))
            {
                // Only the first combination of an element is used.
                if (prevEL_ID != null && prevEL_ID.Equals(r.EL_ID)) continue;
                prevEL_ID = r.EL_ID;

                reftYPE = r.EL_REF_CLASS;
                string rREF_DESC = (r.MATL_DESC2 ?? "");
                // The prefix is stripped and $ becomes -, so "TAG V$101" gives "V-101".
                string rREF_TAGNO = (r.TAG ?? "").Replace("TAG ", "").Replace("$", "-").Trim();
                // For one licensed company a purely numeric tag is dropped, so "101" becomes empty
                // while "V-101" is kept.
                if (MyLicense.Company == Companies.BRIMEFEN && rREF_TAGNO != "" && rREF_TAGNO.IsNumeric()) rREF_TAGNO = "";
                string rREF_SKEY = (r.SKEY ?? "").Replace("SKEY ", "").Trim();
                string rREF_IC = r.ITEM_CODE;

                // The rating starts from the matched material row, or 0 when none matched, and the
                // split call may replace it through ref.
                var rREF_RATI = r.MATL_RATI;


                E++;
                // After the loop, elements are numbered 1, 2, 3… in EL_ID order, matching the
                // RIGI_ID of the row created below; every later join on EL_RBAUX == RIGI_ID relies
                // on this.
                CII_EL_TBLs.First(r1 => r1.EL_ID == r.EL_ID).EL_RBAUX = E;


                // Derives class, tag, connection, rating and face from the element class,
                // description, SKEY, item code and tag number.
                SplitIntoTagnConn_PCF(reftYPE, rREF_DESC, rREF_SKEY, rREF_IC, rREF_TAGNO, ref rREF_TAG, ref rREF_CONN, ref rREF_RATI, ref rREF_CLASS, ref rREF_FACE);
                
                // When a rigid row already existed for the old marker, only its pipe size is
                // refreshed and its RIGI_ID keeps the old number.
                if (r.RIGI_TBL == null)
                {
                    // Empty split results are stored as null, which the connection pass below uses
                    // to find rows still lacking a connection. EL_REF_COMP_NO is read with .Value,
                    // so it must be set here. The weight text has its WEIGHT prefix removed before
                    // conversion.
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL
                    {
                        RIGI_ID = E,
                        RIGI_REF_COMP_NO = r.EL_REF_COMP_NO.Value,
                        RIGI_REF_CLASS = rREF_CLASS,
                        RIGI_REF_TAG = rREF_TAG != "" ? rREF_TAG : null,
                        RIGI_REF_CONN = rREF_CONN != "" ? rREF_CONN : null,
                        RIGI_REF_PSIZE = r.EL_REF_PSIZE,
                        RIGI_REF_RATI = rREF_RATI,
                        RIGI_WGT_SOUR = r.WEIGHT.Replace("WEIGHT", "").ToDouble(),
                        RIGI_REF_RBL = r.EL_REF_RBL,
                        RIGI_REF_DESC = rREF_DESC != "" ? rREF_DESC : null,
                        RIGI_REF_AVAIL = r.EL_REF_AVAIL,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_FACE = rREF_FACE != "" ? rREF_FACE : null,
                        RIGI_ENG_TAGNO = rREF_TAGNO,
                        RIGI_UNIT_L = units_co_ords,
                    }
                    );
                }
                else
                {
                    r.RIGI_TBL.RIGI_REF_PSIZE = r.EL_REF_PSIZE;
                }

            }

            //conn update from compNo.
            foreach (var r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_CONN == null).ToList())
            {
                // The first source row of the same component with node type 1 and a nonempty PCF
                // connection decides the connection.
                var rr = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.RIGI_REF_COMP_NO && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN != "").FirstOrDefault();
                if (rr != null)
                {
                    // FL maps to F, BW to W, SW to S and SC to T; any other code leaves the
                    // connection null.
                    if (rr.SOUR_PCF_CONN == "FL") r1.RIGI_REF_CONN = "F";
                    else if (rr.SOUR_PCF_CONN == "BW") r1.RIGI_REF_CONN = "W";
                    else if (rr.SOUR_PCF_CONN == "SW") r1.RIGI_REF_CONN = "S";
                    else if (rr.SOUR_PCF_CONN == "SC") r1.RIGI_REF_CONN = "T";
                }

            }


            //update available  branch ratio with specific FLG length
            //update other element ratio to new one

            foreach (var r in (from r in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "W" && r.RIGI_REF_RATI == 0)
                               select new { r.RIGI_REF_TAG, r.RIGI_REF_CONN, r.RIGI_REF_PSIZE, r.RIGI_REF_RBL }).Distinct())
            {
                // Each distinct combination of unrated weld flanges is looked up in the library by
                // tag, connection, pipe size and RB_REF2 against the row's RBL.
                var _tag = LIB_RB_TBL.DB_RB_TBLs.Where(t => t.RB_TAG == r.RIGI_REF_TAG && t.RB_CONN == r.RIGI_REF_CONN && t.RB_PSIZE == r.RIGI_REF_PSIZE && t.RB_REF2 == r.RIGI_REF_RBL).Select(t => new { t.RB_RATI });

                // Only a single library match is applied; zero or several leave the rating at 0.
                // The rating goes to every rigid row with the same four keys, including ones
                // already rated.
                if (_tag.Count() == 1)
                {
                    foreach (var r1A in CII_RIGID_TBLs.Where(t => t.RIGI_REF_TAG == r.RIGI_REF_TAG && t.RIGI_REF_CONN == r.RIGI_REF_CONN && t.RIGI_REF_PSIZE == r.RIGI_REF_PSIZE && t.RIGI_REF_RBL == r.RIGI_REF_RBL))
                    {
                        r1A.RIGI_REF_RATI = _tag.First().RB_RATI;
                    }
                }
            }


            //-----------------------------------
            //auto match both face conn ratio >0

            for (int n = 1; n <= 2; n++)
            {
                // An unrated, available rigid element that shares any end node, from or to, with a
                // rated one takes that rating; when several neighbours match, the last one
                // enumerated wins. The second round lets ratings assigned in the first reach
                // further neighbours.
                foreach (var r in (from r1 in (from ra in CII_RIGID_TBLs.Where(r => r.RIGI_REF_RATI == 0)
                                               join rb in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_AVAIL) on ra.RIGI_ID equals rb.EL_RBAUX
                                               select new { ra.RIGI_ID, NODE1 = rb.EL_FROM, NODE2 = rb.EL_TO })
                                   from r2 in (from rc in CII_RIGID_TBLs.Where(r => r.RIGI_ID != r1.RIGI_ID && r.RIGI_REF_RATI > 0)
                                               join rd in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_AVAIL) on rc.RIGI_ID equals rd.EL_RBAUX
                                               select new { rc.RIGI_REF_RATI, NODE1 = rd.EL_FROM, NODE2 = rd.EL_TO })
                                   where r1.NODE1 == r2.NODE1 || r1.NODE2 == r2.NODE2
                                      || r1.NODE1 == r2.NODE2 || r1.NODE2 == r2.NODE1
                                   select new { I = r1.RIGI_ID, RATIO = r2.RIGI_REF_RATI }))
                {
                    var rrr = CII_RIGID_TBLs.Where(t => t.RIGI_ID == r.I);
                    rrr.First().RIGI_REF_RATI = r.RATIO;
                   
                }
            }

            // 평가기준이 케이싱이나 기타 파이프가 아닌 실제 emelent의 끝으로 하여야 한다. (위치에 대한 평가)

            foreach (var r in (from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" || r.RIGI_REF_TAG == "FLG_BLD")
                               from r2 in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0).Where(r => r.EL_RBAUX == r1.RIGI_ID)
                               from r3D in SOURCE_TBLs.Where(r => r.SOUR_CATE == "GASKET").Where(r => r.SOUR_NODE != null).Where(r => r.SOUR_NODE == r2.EL_FROM).DefaultIfEmpty()
                               from r4D in SOURCE_TBLs.Where(r => r.SOUR_CATE == "GASKET").Where(r => r.SOUR_NODE != null).Where(r => r.SOUR_NODE == r2.EL_TO).DefaultIfEmpty()
                               select new { R1 = r1.RIGI_ID, R2 = r2.EL_ID, r2.EL_FROM, r2.EL_TO, SOUR_CATE_FROM = r3D?.SOUR_CATE, SOUR_CATE_TO = r4D?.SOUR_CATE }))
            {
                // For each flange or blind flange, the reference node is the from node if a gasket
                // source row sits on it, else the to node if a gasket sits there, else whichever
                // node is listed in EndNodes, from node first.
                var rE = CII_RIGID_TBLs.First(t => t.RIGI_ID == r.R1);

                if (r.SOUR_CATE_FROM != null)
                {
                    rE.RIGI_REF_NODE = r.EL_FROM;
                }
                else if (r.SOUR_CATE_TO != null)
                {
                    rE.RIGI_REF_NODE = r.EL_TO;
                }
                else
                {
                    if (EndNodes.Contains(r.EL_FROM))
                        rE.RIGI_REF_NODE = r.EL_FROM;
                    else if (EndNodes.Contains(r.EL_TO))
                        rE.RIGI_REF_NODE = r.EL_TO;
                    else
                    {
                        // The element R2 came from CII_EL_TBLs in the query, so when it is still
                        // found the to node is taken.
                        var r1 = CII_EL_TBLs.Where(t => t.EL_ID == r.R2);
                        if (r1.Count() > 0)
                            rE.RIGI_REF_NODE = r.EL_TO;
                        else rE.RIGI_REF_NODE = r.EL_FROM;
                    }
                }

            }

        }
    }
}

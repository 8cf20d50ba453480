/*
 * Turns the analysis elements that carry a rigid reference into rigid records, then fills in the
 * rigid data those records still lack. A single query left-joins each element to its source lines
 * (item description, weight, item code or material identifier, SKEY and TAG), to the material
 * reference, and to any existing rigid record. The loop then renumbers EL_RBAUX to a running
 * counter and creates or updates one rigid per element. The later passes depend on the link
 * between RIGI_ID and EL_RBAUX to fill in connection types from source connection codes, ratings
 * from the library and from neighbouring rigids, and a reference node for flanges.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using PdfSharp.Pdf.IO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Visibility = System.Windows.Visibility;


namespace RalleTro.S_GenM
{
    public partial class SGenM
    {

        private void TableFill_PCF_ELEMENTS_RIGID_M(string uNITS_WEIGHT)
        {
            int counter = 0;
            int counterQ = 0;

            string sResultingTAG = "";
            string uNITS_CO_ORDS = "";
            string refItem = "", refLength = "";

            string refMatlDesc = "", refTAG = "", refCONN = "";
            int refMatlRATI = 0;
            string ref_no = "";
            string refClasss = "";
            string refEndFacess = "";

            counter = 0;
            // This starting value lies below any real element id, so the first row is never taken
            // for a duplicate.
            int prevEL_ID = int.MinValue;

            // Every join is a left join, so an element with several matching source lines yields
            // several rows, and an element with none still yields one row with nulls. The material
            // key uses the ITEM-CODE line when there is one, then MATERIAL-IDENTIFIER, and
            // otherwise falls back to -1, -1 and "".
            var PCF_EL_VALVEs = (from r in CII_EL_TBLs
                                 where
                                 r.EL_RBAUX > 0
                                 join r1D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-DESCRIPTION")) on r.EL_REF_COMP_NO equals r1D.SOUR_COMP_NO 
                                     into r1DJ from r1 in r1DJ.DefaultIfEmpty() 
                                 join r2D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("WEIGHT")) on r.EL_REF_COMP_NO equals r2D.SOUR_COMP_NO 
                                     into r2DJ from r2 in r2DJ.DefaultIfEmpty() 
                                 join r4AD in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("ITEM-CODE ")).Select(r => new { r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("ITEM-CODE ", "").Trim(), r.SOUR_COMP_NO })
                                     on r.EL_REF_COMP_NO equals r4AD.SOUR_COMP_NO 
                                     into r4AJ from r4A in r4AJ.DefaultIfEmpty() 
                                 join r4BD in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("MATERIAL-IDENTIFIER ")).Select(r => new { r.SOUR_FID, r.SOUR_MATL_ID, ITEM_CODE = r.SOUR_CONTENTS.Replace("MATERIAL-IDENTIFIER ", "").Trim(), r.SOUR_COMP_NO })
                                     on r.EL_REF_COMP_NO equals r4BD.SOUR_COMP_NO 
                                     into r4BJ from r4B in r4BJ.DefaultIfEmpty() 
                                 join r5D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("SKEY")) on r.EL_REF_COMP_NO equals r5D.SOUR_COMP_NO 
                                     into r5DJ
                                 from r5 in r5DJ.DefaultIfEmpty()
                                 join r6D in SOURCE_TBLs.Where(r => r.SOUR_CONTENTS.StartsWith("TAG")) on r.EL_REF_COMP_NO equals r6D.SOUR_COMP_NO 
                                     into r6DJ 
                                 from r6 in r6DJ.DefaultIfEmpty() 
                                 join r7D in REF_MATL_TBLs on new { F = (r4A == null ? (r4B == null ? -1 : r4B.SOUR_FID) : r4A.SOUR_FID), 
                                     M = (r4A == null ? (r4B == null ? -1 : r4B.SOUR_MATL_ID) : r4A.SOUR_MATL_ID), 
                                     IT = (r4A == null ? (r4B == null ? "" : r4B.ITEM_CODE) : r4A.ITEM_CODE) } 
                                     equals new { F = r7D.MATL_FID, M = r7D.MATL_ID, IT = r7D.MATL_ITEM_CODE } into r7DJ from r7 in r7DJ.DefaultIfEmpty() 
                                 join r8D in CII_RIGID_TBLs on r.EL_RBAUX equals r8D.RIGI_ID
                                     into r8DJ from r8 in r8DJ.DefaultIfEmpty()
                                 orderby r.EL_ID
                                 select new {
                                     // Missing values get defaults: weight "0", material code "",
                                     // a null description and rating 0.
                                     r.EL_ID,
                                     r.EL_REF_CLASS,
                                     r.EL_REF_COMP_NO,
                                     r.EL_REF_PSIZE,
                                     r.EL_REF_RBL,
                                     r.EL_REF_AVAIL,

                                     RIGI_WGT_SOUR = r2 != null ? r2.SOUR_CONTENTS : "0",
                                     RIGI_REF_MATL1 = r4A != null ? r4A.ITEM_CODE : (r4B != null ? r4B.ITEM_CODE : ""),
                                     RIGI_REF_SKEY = r5 != null ? r5.SOUR_CONTENTS : null,
                                     RIGI_REF_TAG = r6 != null ? r6.SOUR_CONTENTS : null,
                                     RIGI_REF_DESC = r7 != null ? r7.MATL_DESC : null,
                                     RIGI_REF_RATI = r7 != null ? r7.MATL_RATI : 0,
                                     r8
                                 });
            foreach (var r1 in PCF_EL_VALVEs)
            {
                // Rows are sorted by EL_ID, so the extra rows of one element sit next to each
                // other, and only the first row of each element is used.
                if (r1.EL_ID == prevEL_ID) continue;
                prevEL_ID = r1.EL_ID;
                refClasss = r1.EL_REF_CLASS;

                refMatlDesc = r1.RIGI_REF_DESC + "";
                // The SKEY text loses its keyword, so "SKEY FLWN" becomes "FLWN".
                refCONN = (r1.RIGI_REF_SKEY + "").Replace("SKEY ", "").Trim();
                refTAG = (r1.RIGI_REF_MATL1 + "").Trim();
                refMatlRATI = r1.RIGI_REF_RATI;

                // The TAG text loses its keyword and "$" becomes "-", so "TAG P$101" becomes
                // "P-101".
                string REFTAG2 = (r1.RIGI_REF_TAG + "").Replace("TAG ", "").Replace("$", "-").Trim();


                counter = counter + 1;
                // The handled elements are renumbered 1, 2, 3 and so on in EL_ID order. The rigid
                // created for an element below takes the same number as RIGI_ID, and all the later
                // joins pair the two on it.
                CII_EL_TBLs.First(ra => ra.EL_ID == r1.EL_ID).EL_RBAUX = counter;

                // The ref arguments carry the item, length, rating, class number and end faces
                // into the record built below; refMatlRATI goes in as the material rating.
                SplitIntoTagnConn_PCF(refClasss, refMatlDesc, refCONN, refTAG,REFTAG2, ref refItem, ref refLength,ref refMatlRATI,ref ref_no, ref refEndFacess);

               
                // A new record stores empty strings as null so the null checks below can find
                // them. An element whose rigid already exists only updates that rigid's pipe size.
                if (r1.r8 == null)
                {
                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL()
                    {
                        RIGI_ID = counter,
                        RIGI_REF_COMP_NO = r1.EL_REF_COMP_NO.Value,
                        RIGI_REF_CLASS = ref_no,
                        RIGI_REF_TAG = (refItem) != "" ? refItem : null,
                        RIGI_REF_CONN = (refLength) != "" ? refLength : null,
                        RIGI_REF_PSIZE = r1.EL_REF_PSIZE,
                        RIGI_REF_RATI = refMatlRATI,
                        RIGI_WGT_SOUR = r1.RIGI_WGT_SOUR.Replace("WEIGHT", "").ToDouble(),
                        RIGI_REF_RBL = r1.EL_REF_RBL,
                        RIGI_REF_DESC = refMatlDesc != "" ? refMatlDesc : null,
                        RIGI_REF_AVAIL = r1.EL_REF_AVAIL,
                        RIGI_UNIT_WEIGHT = uNITS_WEIGHT,
                        RIGI_REF_FACE = (refEndFacess != "") == true ? refEndFacess : null,
                        RIGI_ENG_TAGNO = REFTAG2
                    });
                }
                else
                {
                    r1.r8.RIGI_REF_PSIZE = r1.EL_REF_PSIZE;
                }

            }

            // Rigids without a connection are copied to a list first. Each takes its connection
            // from the first source line of its component that has node type 1 and a connection
            // code: FL gives F, BW gives W, SW gives S and SC gives T, and any other code leaves
            // it null.
            foreach (var r8 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_CONN == null).ToList())
            {
                var r7 = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r8.RIGI_REF_COMP_NO && r.SOUR_NODE_TYPE == 1 && r.SOUR_PCF_CONN != "").FirstOrDefault();
                if (r7 != null)
                {
                    if (r7.SOUR_PCF_CONN == "FL")
                        r8.RIGI_REF_CONN = "F";
                    else if (r7.SOUR_PCF_CONN == "BW")
                        r8.RIGI_REF_CONN = "W";
                    else if (r7.SOUR_PCF_CONN == "SW")
                        r8.RIGI_REF_CONN = "S";
                    else if (r7.SOUR_PCF_CONN == "SC")
                        r8.RIGI_REF_CONN = "T";
                }
            }

            // Distinct size and RBL combinations of unrated FLG rigids with connection W.
            var Flangebolts = (from r in CII_RIGID_TBLs
                               where r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "W" && r.RIGI_REF_RATI == 0
                               select new { r.RIGI_REF_TAG, r.RIGI_REF_CONN, r.RIGI_REF_PSIZE, r.RIGI_REF_RBL }).Distinct();


            uNITS_CO_ORDS = UNITS_PCF_CO_ORDS.ToUpper();
           

            foreach (var r2 in Flangebolts)
            {
                var rx = LIB_RB_TBL.DB_RB_TBLs.Where(r => r.RB_TAG == r2.RIGI_REF_TAG && r.RB_CONN == r2.RIGI_REF_CONN && r.RB_PSIZE == r2.RIGI_REF_PSIZE && r.RB_REF2 == r2.RIGI_REF_RBL).Select(r => new { r.RB_RATI });
                // A rating is taken only when the library holds exactly one match for tag,
                // connection, size and RBL. It then goes to every unrated FLG rigid with
                // connection W of that size.
                if (rx.Count() == 1)
                {
                    var r3 = CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" && r.RIGI_REF_CONN == "W" && r.RIGI_REF_RATI == 0 && r.RIGI_REF_PSIZE == r2.RIGI_REF_PSIZE);
                    foreach (var r in r3)
                    {
                        r.RIGI_REF_RATI = rx.First().RB_RATI;
                    }
                }
            }

            


            // Each pass gives an unrated rigid whose element shares a node with a rated rigid's
            // element that rating. With only A rated in a chain A–B–C, B can take A's rating in
            // the first pass and C can take B's in the second. When several rated neighbours
            // match, the last one read wins.
            for (counterQ = 1; counterQ <= 2; counterQ++)
            {
                // Get list of near by bolts where there is no RATI

                var r1 = from ra in CII_RIGID_TBLs
                         where ra.RIGI_REF_RATI == 0
                         join rb in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0 && r.EL_REF_AVAIL) on ra.RIGI_ID equals rb.EL_RBAUX
                         select new { ra.RIGI_ID, rb.EL_FROM, rb.EL_TO };


                var r2 = from r1v in r1
                         from r2v in (from rc in CII_RIGID_TBLs
                                      where rc.RIGI_REF_RATI != 0
                                      join rd in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0) on rc.RIGI_ID equals rd.EL_RBAUX
                                      select new { rd.EL_FROM, rd.EL_TO, rc.RIGI_REF_RATI })
                         where r1v.EL_FROM == r2v.EL_FROM || r1v.EL_TO == r2v.EL_TO
                         || r1v.EL_FROM == r2v.EL_TO || r1v.EL_TO == r2v.EL_FROM
                         select new { RIGI_ID = r1v.RIGI_ID, r2v.RIGI_REF_RATI };


                foreach (var r3 in r2)
                {
                    CII_RIGID_TBLs.Where(r => r.RIGI_ID == r3.RIGI_ID).First().RIGI_REF_RATI = r3.RIGI_REF_RATI;
                }
            }
            // From, To LOOP if not Check From & To of Flange side
            var xG = from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_REF_TAG == "FLG" || r.RIGI_REF_TAG == "FLG_BLD")
                     join rb in CII_EL_TBLs.Where(r => r.EL_RBAUX > 0) on r1.RIGI_ID equals rb.EL_RBAUX
                     join r3 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "GASKET" && r.SOUR_NODE != null) on rb.EL_FROM equals r3.SOUR_NODE into r3J
                     from r2 in r3J.DefaultIfEmpty()
                     join r4 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "GASKET" && r.SOUR_NODE != null) on rb.EL_TO equals r4.SOUR_NODE into r4J
                     from r31 in r4J.DefaultIfEmpty()
                     select new { RIGI_ID = r1.RIGI_ID, EL_ID_TO = rb.EL_ID, EL_FROM = rb.EL_FROM, EL_TO = rb.EL_TO, SOUR_CATE_FROM = r2 == null ? null : r2.SOUR_CATE, SOUR_CATE_TO = r31 == null ? null : r31.SOUR_CATE };

            // Flange and blind-flange rigids are paired with their element and with any gasket
            // source lines at its from and to nodes.
            var endNodes = EndNodes;

            // The reference node is chosen in this order: a gasket at the from node, then a gasket
            // at the to node, then an end node (from before to). Failing those, it is the to node
            // when an element with EL_RBAUX 0 and no component number touches it, and otherwise
            // the from node. When a rigid has several gasket rows, the last row processed sets the
            // node.
            foreach (var r1 in xG)
            {                
                var r3 = CII_RIGID_TBLs.Where(r => r.RIGI_ID == r1.RIGI_ID).First();
                if (r1.SOUR_CATE_FROM != null)
                {
                    r3.RIGI_REF_NODE = r1.EL_FROM;
                }
                else if (r1.SOUR_CATE_TO != null)
                {
                    r3.RIGI_REF_NODE = r1.EL_TO;
                }
                else 
                {
                    if (endNodes.Contains(r1.EL_FROM))
                        r3.RIGI_REF_NODE = r1.EL_FROM;
                    else if (endNodes.Contains(r1.EL_TO))
                        r3.RIGI_REF_NODE = r1.EL_TO;
                    else
                    {
                        var ELss = CII_EL_TBLs.Any(r => r.EL_RBAUX == 0 && r.EL_REF_COMP_NO == null && (r.EL_FROM == r1.EL_TO || r.EL_TO == r1.EL_TO));
                        if (ELss == true)
                            r3.RIGI_REF_NODE = r1.EL_TO;
                        else
                            r3.RIGI_REF_NODE = r1.EL_FROM;
                    }
                }
            }

        }

    }

}

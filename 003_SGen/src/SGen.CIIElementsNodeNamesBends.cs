/*
 * Builds the element, node-name and bend lists held by the partial SGen class from the line
 * records in SOURCE_TBLs. Each method picks the rows of one category marker and walks them in
 * SOUR_LN order. A record spans a fixed number of rows, set by the source version, and a running
 * row counter taken modulo that count tells which row of the current record is being read. The
 * node-name and bend fills join their records to CII_EL_TBLs through EL_NNAMEAUX and EL_BENDAUX,
 * so the element fill has to run before them for those joins to find anything.
 */
using System;

using System.Collections.Generic;



using System.Linq;
using RalleTro.Tools;
using RalleTro.Extensions;
using RalleTro;

namespace S_Gen
{
    //--------------------------------------------
    // S-Gen Data from CII all arrays
    //--------------------------------------------

    public partial class SGen
    {

        //------------------------------------------
        // Diagrammatic ref data of one model 
        public void TableFill_CII_ELEMENTS_FROM_CII(Double sOURCE_VER)
        {
            // Reads "#$ ELEMENTS" rows into CII_EL_TBLs, one record per k consecutive rows, then
            // fills missing line-number data from the nearest earlier element that has it. Unlike
            // the node-name and bend fills, the list is not cleared first, so new records are
            // appended to whatever it already holds. a1 to a6 are shared by every row and are
            // overwritten by Get6Val on each pass.
            string a1 = "", a2 = "", a3 = "", a4 = "", a5 = "", a6 = "";
            string CATE = "#$ ELEMENTS";
            int ELCount = 0, j = 0;
            int k = 0;

            // Rows per element record: 11 below version 8, 12 from 8 up to but not including 11,
            // and 15 from 11 on.
            if (sOURCE_VER < 8.0)
                k = 11;
            else if (sOURCE_VER >= 8.0 && sOURCE_VER < 11)
                k = 12;
            else if (sOURCE_VER >= 11)
                k = 15;

            var cII_EL_TBL = new CII_EL_TBL();
            // The header row carries the category marker in its own contents and is left out, so
            // the first counted row is the first data row of the first element.
            var rs = from r in SOURCE_TBLs
                     where r.SOUR_CATE == CATE && !(r.SOUR_CONTENTS.Contains(CATE))
                     orderby r.SOUR_LN
                     select r.SOUR_CONTENTS;
            foreach (var rec in rs)
            {
                j += 1;
                SGen_Functions.Get6Val(rec, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);
                {
                    // j % k gives the row's position inside the current element. With k = 12, rows
                    // 1, 13 and 25 give 1 and start a new record, while rows 12 and 24 give 0 and
                    // are the last row. Case labels at k or above are never reached, so cases 12
                    // to 14 only run from version 11 on, and case 11 only from version 8 on. Row 1
                    // always lands on case 1, so the placeholder record made before the loop is
                    // replaced before any field is written.
                    switch (j % k)
                    {
                        case 1:
                            ELCount += 1;
                            CII_EL_TBLs.Add(new CII_EL_TBL());
                            cII_EL_TBL = CII_EL_TBLs.Last();
                            // The first row sets the sequential ID and sort key, the start and end
                            // node numbers, the three deltas and the outer diameter. The node
                            // numbers are parsed as doubles and truncated toward zero, so "10.0"
                            // becomes 10. EL_REF_FID is fixed at 10000 for every element.
                            cII_EL_TBL.EL_REF_FID = 10000;                        
                            cII_EL_TBL.EL_ID = ELCount;
                            cII_EL_TBL.EL_REF_SORT = ELCount;
                            cII_EL_TBL.EL_FROM = (int) (a1.ToDouble());
                            cII_EL_TBL.EL_TO = (int)(a2.ToDouble());
                            cII_EL_TBL.EL_DX = (a3.ToDouble());
                            cII_EL_TBL.EL_DY = (a4.ToDouble());
                            cII_EL_TBL.EL_DZ = (a5.ToDouble());
                            cII_EL_TBL.EL_OD = (a6.ToDouble());
                            // The direction components are each delta divided by the value
                            // MyFunctions.Len returns for the three deltas, rounded to three
                            // decimals.
                            var rLen = MyFunctions.Len(cII_EL_TBL.EL_DX, cII_EL_TBL.EL_DY, cII_EL_TBL.EL_DZ);
                            cII_EL_TBL.EL_REF_VX = (cII_EL_TBL.EL_DX / rLen).Round(3);
                            cII_EL_TBL.EL_REF_VY = (cII_EL_TBL.EL_DY / rLen).Round(3);
                            cII_EL_TBL.EL_REF_VZ = (cII_EL_TBL.EL_DZ / rLen).Round(3);
                            break;
                        case 2:
                            cII_EL_TBL.EL_THK = (a1.ToDouble());
                            cII_EL_TBL.EL_INSULTHK = (a2.ToDouble());
                            cII_EL_TBL.EL_CA = (a3.ToDouble());
                            cII_EL_TBL.EL_T1 = (a4.ToDouble());
                            cII_EL_TBL.EL_T2 = (a5.ToDouble());
                            cII_EL_TBL.EL_T3 = (a6.ToDouble());
                            break;
                        case 3:
                            cII_EL_TBL.EL_T4 = (a1.ToDouble());
                            cII_EL_TBL.EL_T5 = (a2.ToDouble());
                            cII_EL_TBL.EL_T6 = (a3.ToDouble());
                            cII_EL_TBL.EL_T7 = (a4.ToDouble());
                            cII_EL_TBL.EL_T8 = (a5.ToDouble());
                            cII_EL_TBL.EL_T9 = (a6.ToDouble());
                            break;
                        case 4:
                            cII_EL_TBL.EL_P1 = (a1.ToDouble());
                            cII_EL_TBL.EL_P2 = (a2.ToDouble());
                            cII_EL_TBL.EL_P3 = (a3.ToDouble());
                            cII_EL_TBL.EL_P4 = (a4.ToDouble());
                            cII_EL_TBL.EL_P5 = (a5.ToDouble());
                            cII_EL_TBL.EL_P6 = (a6.ToDouble());
                            break;
                        case 5:
                            cII_EL_TBL.EL_P7 = (a1.ToDouble());
                            cII_EL_TBL.EL_P8 = (a2.ToDouble());
                            cII_EL_TBL.EL_P9 = (a3.ToDouble());
                            cII_EL_TBL.EL_E = (a4.ToDouble());
                            cII_EL_TBL.EL_PR = (a5.ToDouble());
                            cII_EL_TBL.EL_PD = (a6.ToDouble());
                            break;
                        case 6:
                            cII_EL_TBL.EL_INSULD = (a1.ToDouble());
                            cII_EL_TBL.EL_FD = (a2.ToDouble());
                            cII_EL_TBL.EL_PMT = (a3.ToDouble());
                            cII_EL_TBL.EL_MMT = (a4.ToDouble());
                            cII_EL_TBL.EL_SW = (a5.ToDouble());
                            cII_EL_TBL.EL_HP = (a6.ToDouble());
                            break;
                        case 7:
                            cII_EL_TBL.EL_HE1 = (a1.ToDouble());
                            cII_EL_TBL.EL_HE2 = (a2.ToDouble());
                            cII_EL_TBL.EL_HE3 = (a3.ToDouble());
                            cII_EL_TBL.EL_HE4 = (a4.ToDouble());
                            cII_EL_TBL.EL_HE5 = (a5.ToDouble());
                            cII_EL_TBL.EL_HE6 = (a6.ToDouble());
                            break;
                        // Before version 8 this row supplies only four values, so a5 and a6 are
                        // not stored; later layouts add EL_47 and EL_48.
                        case 8:
                            if (sOURCE_VER < 8.0)
                            {
                                cII_EL_TBL.EL_HE7 = (a1.ToDouble());
                                cII_EL_TBL.EL_HE8 = (a2.ToDouble());
                                cII_EL_TBL.EL_HE9 = (a3.ToDouble());
                                cII_EL_TBL.EL_wL = (a4.ToDouble());
                            }
                            else
                            {
                                cII_EL_TBL.EL_HE7 = (a1.ToDouble());
                                cII_EL_TBL.EL_HE8 = (a2.ToDouble());
                                cII_EL_TBL.EL_HE9 = (a3.ToDouble());
                                cII_EL_TBL.EL_wL = (a4.ToDouble());
                                cII_EL_TBL.EL_47 = (a5.ToDouble());
                                cII_EL_TBL.EL_48 = (a6.ToDouble());
                            }
                            break;
                        // When the version is 8.0 or lower, the ninth row holds the six aux
                        // indexes starting with EL_BENDAUX; otherwise it holds the five values
                        // EL_49 to EL_53.
                        case 9:
                            if (sOURCE_VER <= 8.0)
                            {
                                cII_EL_TBL.EL_BENDAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_RBAUX = (a2.ToInt32());
                                cII_EL_TBL.EL_EJAUX = (a3.ToInt32());
                                cII_EL_TBL.EL_RESAUX = (a4.ToInt32());
                                cII_EL_TBL.EL_DISAUX = (a5.ToInt32());
                                cII_EL_TBL.EL_FORAUX = (a6.ToInt32());
                            }
                            else
                            {
                                cII_EL_TBL.EL_49 = (a1.ToDouble());
                                cII_EL_TBL.EL_50 = (a2.ToDouble());
                                cII_EL_TBL.EL_51 = (a3.ToDouble());
                                cII_EL_TBL.EL_52 = (a4.ToDouble());
                                cII_EL_TBL.EL_53 = (a5.ToDouble());
                            }
                            break;
                        // The tenth row depends on the layout. Before version 8 it is the second
                        // aux row, and from 8 to below 11 it is the first aux row. From 11 on it
                        // holds the element name, taken as everything after the first 12
                        // characters and trimmed.
                        case 10:
                            if (sOURCE_VER < 8.0)
                            {
                                cII_EL_TBL.EL_UNIAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_WINAUX = (a2.ToInt32());
                                cII_EL_TBL.EL_OFFAUX = (a3.ToInt32());
                                cII_EL_TBL.EL_ALLOWAUX = (a4.ToInt32());
                                cII_EL_TBL.EL_INTERSAUX = (a5.ToInt32());
                                cII_EL_TBL.EL_NNAMEAUX = (a6.ToInt32());
                            }
                            else if(sOURCE_VER>= 8.0 && sOURCE_VER < 11)
                            {
                                cII_EL_TBL.EL_BENDAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_RBAUX = (a2.ToInt32());
                                cII_EL_TBL.EL_EJAUX = (a3.ToInt32());
                                cII_EL_TBL.EL_RESAUX = (a4.ToInt32());
                                cII_EL_TBL.EL_DISAUX = (a5.ToInt32());
                                cII_EL_TBL.EL_FORAUX = (a6.ToInt32());
                            }
                            else
                            {
                                string Namestr = rec.Right(rec.Length - 12).Trim();
                         
                                cII_EL_TBL.EL_NAME = Namestr;
                            }
                            break;
                        // This case is reached only from version 8 on. Below 11 it is the second
                        // aux row. From 11 on it is a line-number text after the first 12
                        // characters, which SplitShowLineNo splits into area, pipe spec and line
                        // number. strName is both the input and, through ref, the returned
                        // line-number part stored in EL_REF_LINENO. An empty text leaves all three
                        // reference fields untouched, so the propagation step below can fill them.
                        case 11:
                            if (sOURCE_VER >= 8.0 && sOURCE_VER < 11)
                            {
                                cII_EL_TBL.EL_UNIAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_WINAUX = (a2.ToInt32());
                                cII_EL_TBL.EL_OFFAUX = (a3.ToInt32());
                                cII_EL_TBL.EL_ALLOWAUX = (a4.ToInt32());
                                cII_EL_TBL.EL_INTERSAUX = (a5.ToInt32());
                                cII_EL_TBL.EL_NNAMEAUX = (a6.ToInt32());
                            }
                            else
                            {
                                string strName = rec.Right(rec.Length - 12).Trim();
                                if (strName != "")
                                {
                                    var refArea = "";string refPipespec="";
                                    CII_EL_TBL.SplitShowLineNo(strName, true, ref refArea, true, ref refPipespec ,ref strName);
                                    cII_EL_TBL.EL_REF_AREA = refArea;
                                    cII_EL_TBL.EL_REF_LINENO = strName;
                                    cII_EL_TBL.EL_REF_PIPESPEC = refPipespec;
                                }

                            }
                            break;
                        case 12:
                            // In the version 11 layout this row is split by fixed columns rather
                            // than by Get6Val. The first 15 characters give the color and the rest
                            // gives the visibility, overwriting a1 and a2.
                            a1 = rec.Left(15).Trim();
                            a2 = rec.Right(rec.Length - 15).Trim();
                            cII_EL_TBL.EL_REF_COLOR = a1.ToInt32();
                            cII_EL_TBL.EL_REF_VISIBILITY = a2.ToInt32();
                            break;
                        case 13:
                            // In the version 11 layout the two aux index rows move to rows 13 and
                            // 14 of each record.
                            cII_EL_TBL.EL_BENDAUX = (a1.ToInt32());
                            cII_EL_TBL.EL_RBAUX = (a2.ToInt32());
                            cII_EL_TBL.EL_EJAUX = (a3.ToInt32());
                            cII_EL_TBL.EL_RESAUX = (a4.ToInt32());
                            cII_EL_TBL.EL_DISAUX = (a5.ToInt32());
                            cII_EL_TBL.EL_FORAUX = (a6.ToInt32());
                            break;
                        case 14:
                            cII_EL_TBL.EL_UNIAUX = (a1.ToInt32());
                            cII_EL_TBL.EL_WINAUX = (a2.ToInt32());
                            cII_EL_TBL.EL_OFFAUX = (a3.ToInt32());
                            cII_EL_TBL.EL_ALLOWAUX = (a4.ToInt32());
                            cII_EL_TBL.EL_INTERSAUX = (a5.ToInt32());
                            cII_EL_TBL.EL_NNAMEAUX = (a6.ToInt32());
                            break;
                        // Position 0 is the last row of every layout, so values that depend on the
                        // whole record are computed here. Before version 8 only the reducer and
                        // flange aux indexes are read; later layouts add EL_EQNLAUX.
                        case 0:
                            if (sOURCE_VER < 8.0)
                            {
                                cII_EL_TBL.EL_REDAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_FLGAUX = (a2.ToInt32());
                            }
                            else
                            {
                                cII_EL_TBL.EL_REDAUX = (a1.ToInt32());
                                cII_EL_TBL.EL_FLGAUX = (a2.ToInt32());
                                cII_EL_TBL.EL_EQNLAUX = (a3.ToInt32());
                            }
                            // EL_OD was set on the record's first row, so it is available here to
                            // derive EL_REF_PSIZE, passing EL_PRITERO.UNIT_L to NPSFROMOD.
                            cII_EL_TBL.EL_REF_PSIZE = cII_EL_TBL.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize();
                            // EL_RBAUX was read earlier in this same record, on its ninth, tenth
                            // or thirteenth row depending on the layout. This test therefore sees
                            // the current element's value, and a positive value copies EL_LEN into
                            // EL_REF_RBL.
                            if (cII_EL_TBL.EL_RBAUX > 0)
                            {
                                cII_EL_TBL.EL_REF_RBL = cII_EL_TBL.EL_LEN;
                            }
                            break;
                    }
                }
            }
            // Propagates the missing data " LINE NO, Area etc"
            var Rec_EL_REF_LINENO = "";
            // This step carries forward the last real line number together with its area and pipe
            // spec. A value counts as real when it is not null, not empty and not "UNKNOWN".
            // Elements before the first real one keep what they have, because nothing is copied
            // while the remembered line number is still empty. Example: for IDs 1 to 4 holding "",
            // "L1", "UNKNOWN" and null, element 1 stays "", element 2 stays "L1", and elements 3
            // and 4 get "L1" with element 2's area and pipe spec.
            var Rec_EL_REF_AREA = "_";
            var Rec_EL_REF_PIPESPEC = "_";
            {
                // The walk is in EL_ID order, so "earlier" means lower ID regardless of list
                // order.
                foreach (var rec in CII_EL_TBLs.OrderBy(r => r.EL_ID))
                {
                    if (rec.EL_REF_LINENO != null && rec.EL_REF_LINENO != "" && rec.EL_REF_LINENO != "UNKNOWN")
                    {
                        Rec_EL_REF_LINENO = rec.EL_REF_LINENO;
                        Rec_EL_REF_AREA = rec.EL_REF_AREA;
                        Rec_EL_REF_PIPESPEC = rec.EL_REF_PIPESPEC;
                    }
                    if (Rec_EL_REF_LINENO != "" && ((rec.EL_REF_LINENO != null && rec.EL_REF_LINENO != "") == false || rec.EL_REF_LINENO == "UNKNOWN"))
                    {
                        rec.EL_REF_LINENO = Rec_EL_REF_LINENO;
                        rec.EL_REF_AREA = Rec_EL_REF_AREA;
                        rec.EL_REF_PIPESPEC = Rec_EL_REF_PIPESPEC;
                    }
                }
            }
        }

        /// <summary>
        /// Reads "#$ NODENAME" rows into CII_NODENAME_TBLs, one record per row with a sequential
        /// NNAM_ID starting at 1. It then links each row to elements and, for names marked with
        /// "*", stamps line data onto elements. The list is cleared first, so repeated calls
        /// rebuild it.
        /// </summary>
        public void TableFill_CII_NODENAME_FROM_CII(Double sOURCE_VER)
        {
            string CATE = "#$ NODENAME";
            var ELCount = 0; // default
            CII_NODENAME_TBLs.Clear();
            // Unlike the element and bend queries, this one does not drop a row whose contents
            // contain the category marker.
            var rs = from r in SOURCE_TBLs where r.SOUR_CATE == CATE orderby r.SOUR_LN select r;
            foreach (var rec in rs)
            {
                ELCount += 1;
                CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                var cII_NODENAME_TBL = CII_NODENAME_TBLs.Last();
               
                cII_NODENAME_TBL.NNAM_ID = ELCount;
                if (sOURCE_VER >= 11)
                {
                    // From version 11 the two names are 20 characters wide, and before that they
                    // are 10. Both start at the fixed offsets 3 and 29 as Mid counts them.
                    cII_NODENAME_TBL.NNAM_FROM = rec.SOUR_CONTENTS.Mid(3, 20).Trim();
                    cII_NODENAME_TBL.NNAM_TO = rec.SOUR_CONTENTS.Mid(29, 20).Trim();
                }
                else
                {
                    cII_NODENAME_TBL.NNAM_FROM = rec.SOUR_CONTENTS.Mid(3, 10).Trim();
                    cII_NODENAME_TBL.NNAM_TO = rec.SOUR_CONTENTS.Mid(29, 10).Trim();
                }
            }

            // EL_NNAMEAUX holds the NNAM_ID of an element's node-name row, so this join copies the
            // element's start and end nodes onto that row. If several elements point at one row,
            // the one joined last decides the stored nodes. Rows that no element points at keep
            // their defaults.
            var part1 = from r1 in CII_NODENAME_TBLs
                        join r2 in CII_EL_TBLs on r1.NNAM_ID equals r2.EL_NNAMEAUX
                        select new
                        {
                            cII_NODENAME_TBL = r1,
                            EL_FROM = r2.EL_FROM,
                            EL_TO = r2.EL_TO
                        };
            foreach (var z in part1)
            {
                z.cII_NODENAME_TBL.NNAM_NODE_FROM = z.EL_FROM;
                z.cII_NODENAME_TBL.NNAM_NODE_TO = z.EL_TO;
            }

            {
                // Only names whose "to" text starts with "*" stamp line data onto elements.
                var validNNAM_IDs = (from r in CII_NODENAME_TBLs where r.NNAM_TO.StartsWith("*") select r.NNAM_ID).ToList();
                {
                    var rss = from r1 in CII_NODENAME_TBLs
                              where validNNAM_IDs.Contains(r1.NNAM_ID)
                              join r2 in CII_EL_TBLs on r1.NNAM_ID equals r2.EL_NNAMEAUX
                              orderby r2.EL_ID
                              select new { r1.NNAM_TO, r2.EL_ID };
                    foreach (var rs3 in rss)
                    {
                        // get 1 record
                        var nextEL_ID = 0;
                        {
                            // The next element is the first in list order with a higher EL_ID, or
                            // one past the largest ID when the marked element is the last. The
                            // element fill gives consecutive IDs in list order, so the range below
                            // then holds only the marked element. For example, marked ID 5 of 9
                            // gives next ID 6, and only element 5 is stamped.
                            var v = CII_EL_TBLs.Where(r => r.EL_ID > rs3.EL_ID).FirstOrDefault();
                            if (v != null)
                                nextEL_ID = v.EL_ID;
                            else
                                nextEL_ID = (from r in CII_EL_TBLs select r.EL_ID).Max() + 1; // for last el_from of the line
                        }
                        // The name loses every "*" and is split on "-". Exactly three parts give
                        // the area and a line number joined without the dash: "*A1-200-B3" gives
                        // area "A1" and line "200B3". Any other count keeps area "_" and uses the
                        // whole stripped name as the line number, so "*200-B3" gives line
                        // "200-B3".
                        var nameNodename = rs3.NNAM_TO.Replace("*", "");
                        string[] nameTO = nameNodename.Split('-');
                        var refArea = "_"; // default
                        var refLineNo = "_-_";
                        var refEqnNo = "_";
                        if (nameTO.Length == 3)
                        {
                            refArea = nameTO[0];
                            refLineNo = nameTO[1] + nameTO[2];
                        }
                        else
                        {
                            refLineNo = nameNodename;
                        }
                        {
                            // These writes replace whatever the element fill stored, including
                            // propagated values. EL_REF_CLASS is set to "_" in every case, and the
                            // pipe spec is left unchanged.
                            foreach (CII_EL_TBL r2x in from r1 in CII_EL_TBLs where r1.EL_ID >= rs3.EL_ID && r1.EL_ID < nextEL_ID select r1)
                            {
                                r2x.EL_REF_LINENO = refLineNo;
                                r2x.EL_REF_AREA = refArea;
                                r2x.EL_REF_CLASS = refEqnNo;
                            }
                        }
                    }
                }
            }
            // The static fill runs only when at least one node-name row was read. It receives the
            // node-name list together with REF_NODENAME_TBLs and CII_REST_TBLs.
            if (CII_NODENAME_TBLs.Count > 0)
            {
                // Fill REF_NODENAME_TBLs
                REF_NODENAME_TBL.TableFill_from_REF_NODENAME_TBLs(CII_NODENAME_TBLs, REF_NODENAME_TBLs, CII_REST_TBLs);
            }
        }

        //------------------------------------------
        public void TableFill_CII_BEND_FROM_CII(Double sOURCE_VER)
        {
            // Reads "#$ BEND" rows into a freshly cleared CII_BEND_TBLs, then records for each
            // bend the end node of an element that refers to it. Each bend takes three rows, or
            // two when the version is 5.2 or lower; that shorter layout lacks the row holding
            // BEND_wL and BEND_OVERT.
            string CATE = "#$ BEND";
            string a1 = "", a2 = "", a3 = "", a4 = "", a5 = "", a6 = "";
            int bendCounter = 0, j = 0;
            int bend_attrFlag;
            bend_attrFlag = 3;
            if (sOURCE_VER <= 5.2)
                bend_attrFlag = 2;

            CII_BEND_TBLs.Clear();
            {
                var rs = from r in SOURCE_TBLs
                         where r.SOUR_CATE == CATE && !(r.SOUR_CONTENTS.Contains(CATE))
                         orderby r.SOUR_LN
                         select r;
                var cII_BEND_TBL = new CII_BEND_TBL();
                foreach (var rec in rs)
                {
                    j += 1;
                    SGen_Functions.Get6Val(rec.SOUR_CONTENTS, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);
                    // With three rows per bend, j % 3 gives 1, 2 and 0 for rows 1, 2 and 3, then
                    // repeats, so row 4 starts bend 2. With two rows, j % 2 gives 1 and 0, the
                    // second branch takes the 0, and the last branch is never reached. Bend IDs
                    // count from 1 in row order.
                    if (j % bend_attrFlag == 1)
                    {
                        bendCounter += 1;
                        CII_BEND_TBLs.Add(new CII_BEND_TBL());
                        cII_BEND_TBL = CII_BEND_TBLs.Last();
                        cII_BEND_TBL.BEND_ID = bendCounter;
                        cII_BEND_TBL.BEND_R = (a1.ToDouble());
                        // The type and node numbers are parsed as doubles and truncated toward
                        // zero.
                        cII_BEND_TBL.BEND_TYPE = (int) (a2.ToDouble());
                        cII_BEND_TBL.BEND_ANG1 = (a3.ToDouble());
                        cII_BEND_TBL.BEND_NODE1 = (int) (a4.ToDouble());
                        cII_BEND_TBL.BEND_ANG2 = (a5.ToDouble());
                        cII_BEND_TBL.BEND_NODE2 = (int) (a6.ToDouble());
                    }
                    else if ((bend_attrFlag == 2 && j % bend_attrFlag == 0) || (bend_attrFlag == 3 && j % bend_attrFlag == 2))
                    {
                        cII_BEND_TBL.BEND_ANG3 = (a1.ToDouble());
                        cII_BEND_TBL.BEND_NODE3 = (int) (a2.ToDouble());
                        cII_BEND_TBL.BEND_MITER = (a3.ToDouble());
                        cII_BEND_TBL.BEND_THK = (a4.ToDouble());
                        cII_BEND_TBL.BEND_SEAM = (a5.ToDouble());
                        cII_BEND_TBL.BEND_FLEX = (a6.ToDouble());
                    }
                    else
                    {
                        cII_BEND_TBL.BEND_wL = (a1.ToDouble());
                        cII_BEND_TBL.BEND_OVERT = (a2.ToDouble());
                    }
                }
            }
            // Prepare to CII_BEND_TBL
            {
                // EL_BENDAUX holds the BEND_ID of an element's bend, so the join pairs each bend
                // with every element pointing at it and stores that element's EL_TO as
                // BEND_REF_NODE. When several elements point at one bend, the last pair processed
                // wins. Bends that no element points at keep the default.
                var part = from r1 in CII_BEND_TBLs
                           join r2 in CII_EL_TBLs on r1.BEND_ID equals r2.EL_BENDAUX
                           select new { r1.BEND_ID, r2.EL_TO };
                foreach (var rec in part)
                {
                    // BEND_IDs are unique, so this lookup returns the same bend the join matched.
                    var re = CII_BEND_TBLs.FirstOrDefault(r => r.BEND_ID == rec.BEND_ID);
                    if (re != null)
                    {
                        re.BEND_REF_NODE = rec.EL_TO;
                    }
                }
            }
        }
    }
}

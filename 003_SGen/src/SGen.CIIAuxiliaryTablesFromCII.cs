/*
 * Rebuilds a set of auxiliary tables from source lines already loaded into SOURCE_TBLs. Each
 * method picks the lines of one category tag, skips the line that carries the tag itself, and
 * walks the rest in SOUR_LN order. Every method clears its target list first, so calling it again
 * replaces the rows rather than adding to them. Several methods group a fixed number of
 * consecutive lines into one record, and the group size depends on sOURCE_VER. The rigid and
 * reducer fillers copy data from CII_EL_TBLs, and the rigid filler also passes CII_REST_TBLs
 * onward, so those lists hold whatever was filled before the call.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Linq;
using static RalleTro.Tools.EL_PRITERO;
using static RalleTro.Tools.SGen_Functions;

namespace S_Gen
{
    public partial class SGen
    {

        #region Tabel fillers


        /// <summary> [TBL: CII_RIGID_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_RIGID_FROM_CII(double sOURCE_VER)
        {
            // Lines whose contents contain the tag text are filtered out below, so only the data
            // lines that follow the category header are read.
            string catE = "#$ RIGID";
            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";
            int rIGID_ID = 0, lN_N = 0;

            CII_RIGID_TBLs.Clear();
            // The query is deferred and sorted by SOUR_LN, so the IDs handed out in the loop
            // follow the order of the lines in the file.
            var rIGID_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var rIGID_TBL = new CII_RIGID_TBL();
            foreach (var Line in rIGID_TBL_SRC_LINES)
            {
                lN_N++;
                // IDs are 1-based and follow line order, so the nth rigid line gets ID n. This is
                // the value that EL_RBAUX is matched against below.
                rIGID_ID++;
                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                rIGID_TBL = CII_RIGID_TBLs.Last();
                rIGID_TBL.RIGI_ID = rIGID_ID;

                // Get6Val fills the six ref strings from the line. Only the first value is kept
                // here, as the weight.
                Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);

                rIGID_TBL.RIGI_WGT = x1.ToDouble();

                // The local function repeats the search on each call: it returns the first element
                // whose EL_RBAUX equals the current ID, or null.
                CII_EL_TBL CII_EL_TBL_ELM() => CII_EL_TBLs.FirstOrDefault(r => r.EL_RBAUX == rIGID_ID);

                if (CII_EL_TBL_ELM() != null)
                {
                    // Only rows that have a matching element get the class "na" and the element's
                    // pipe size. Set_RBData_Per_EL_NAME runs only when that element's name is
                    // non-empty.
                    rIGID_TBL.RIGI_REF_CLASS = "na";
                    var val = CII_EL_TBL_ELM().EL_NAME;
                    rIGID_TBL.RIGI_REF_PSIZE = CII_EL_TBL_ELM().EL_REF_PSIZE;

                    if (val != "") rIGID_TBL.Set_RBData_Per_EL_NAME(val, "");
                }
            }

            // This runs once, after the loop, so FindRBTypes_CAESARII receives the complete rigid
            // list together with the unit string, EndNodes, the element list and the restraint
            // list.
            CII_RIGID_TBL.FindRBTypes_CAESARII(UNIT_L.ToString(), EndNodes, CII_EL_TBLs, CII_REST_TBLs, CII_RIGID_TBLs);
        }

        /// <summary> [TBL: CII_EXPJT_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_EXPJT_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ EXPJT";

            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";
            int eXPJ_ID = 0;

            CII_EXPJT_TBLs.Clear();
            var eXPJT_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var eXPJT_TBL = new CII_EXPJT_TBL();
            foreach (var Line in eXPJT_TBL_SRC_LINES)
            {
                // One row is added per data line, with a 1-based ID in line order.
                eXPJ_ID++;
                CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
                eXPJT_TBL = CII_EXPJT_TBLs.Last();
                eXPJT_TBL.EXPJ_ID = eXPJ_ID;

                Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);

                // The first five of the six fields become the axial, transverse, bending and
                // torsional stiffness and the effective diameter.
                eXPJT_TBL.EXPJ_AX_STIFF = x1.ToDouble();
                eXPJT_TBL.EXPJ_TRANS_STIFF = x2.ToDouble();
                eXPJT_TBL.EXPJ_BEND_STIFF = x3.ToDouble();
                eXPJT_TBL.EXPJ_TOR_STIFF = x4.ToDouble();
                eXPJT_TBL.EXPJ_EFF_DIA = y1.ToDouble();
            }
        }

        /// <summary> [TBL: CII_REST_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_RESTRANT_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ RESTRANT";

            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";

            // lncount is the number of lines in one restraint block, and each block gets one
            // REST_ID. Before version 11 a block has 8 lines of 2-line records, which gives 4
            // restraints. From version 11 on it has 24 lines of 4-line records, which gives 6
            // restraints.
            int rEST_ID = 0, rEST_COUNT = 0, ln = 0, lncount = 8;
            if (sOURCE_VER >= 11) lncount = 24;
            CII_REST_TBLs.Clear();
            var rEST_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var rEST_TBL = new CII_REST_TBL();
            foreach (var Line in rEST_TBL_SRC_LINES)
            {
                ln++;
                if (ln % lncount == 1)
                {
                    rEST_ID++;
                    rEST_COUNT = 0;
                }
                Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);

                // The first line of each record creates the row: node, type, stiffness, gap,
                // friction and connecting node. Integer fields are parsed as doubles and then
                // cast, so "10.0" becomes 10.
                if (ln % (lncount == 24 ? 4 : 2) == 1)
                {
                    rEST_COUNT++;
                    CII_REST_TBLs.Add(new CII_REST_TBL());
                    rEST_TBL = CII_REST_TBLs.Last();
                    rEST_TBL.REST_ID = rEST_ID;
                    rEST_TBL.REST_ID_SUB = rEST_COUNT;
                    rEST_TBL.REST_NODE = (int)x1.ToDouble();
                    rEST_TBL.REST_TYPE = (int)x2.ToDouble();
                    rEST_TBL.REST_STIFF = x3.ToDouble();
                    rEST_TBL.REST_GAP = x4.ToDouble();
                    rEST_TBL.REST_MU = y1.ToDouble();
                    rEST_TBL.REST_CNODE = (int)y2.ToDouble();
                }
                else if (ln % (lncount == 24 ? 4 : 2) == (lncount == 24 ? 2 : 0))
                {
                    rEST_TBL.REST_DIR_X = x1.ToDouble();
                    rEST_TBL.REST_DIR_Y = x2.ToDouble();
                    rEST_TBL.REST_DIR_Z = x3.ToDouble();
                }
                else if (lncount == 24 && ln % 4 == 3)
                {
                    var val = Line.SOUR_CONTENTS.Right(Line.SOUR_CONTENTS.Length - 12).Trim();
                    rEST_TBL.REST_TAG = val;
                }
                else if (lncount == 24 && ln % 4 == 0)
                {
                    var val = Line.SOUR_CONTENTS.Right(Line.SOUR_CONTENTS.Length - 12).Trim();
                    rEST_TBL.REST_GUID = val;
                }
            }
        }

        /// <summary> [TBL: CII_DISP_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_DISPLMNT_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ DISPLMNT";

            int dISP_ID = 0, lN_O = 0, lN_N = 0, dISP_NODE = 0;

            CII_DISP_TBLs.Clear();
            var dISP_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var dISP_TBL = new CII_DISP_TBL();
            foreach (var Line in dISP_TBL_SRC_LINES)
            {
                lN_O++;
                lN_N++;
                if (lN_O % 20 == 1)
                {
                    dISP_ID++;
                    lN_N = 1;
                    dISP_NODE = Line.SOUR_CONTENTS.ToInt32();
                }

                // Every line is stored with its raw contents, block ID, position in the block and
                // the block's node. No field parsing happens here.
                CII_DISP_TBLs.Add(new CII_DISP_TBL());
                dISP_TBL = CII_DISP_TBLs.Last();
                dISP_TBL.DISP_ID = dISP_ID;
                dISP_TBL.DISP_LN_KEY = lN_N;
                dISP_TBL.DISP_CONTENTS = Line.SOUR_CONTENTS;
                dISP_TBL.DISP_NODE = dISP_NODE;
            }
        }

        /// <summary> [TBL: CII_FORC_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_FORCMNT_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ FORCMNT";
            int fORC_ID = 0, lN_O = 0, lN_N = 0, fORC_NODE = 0;

            CII_FORC_TBLs.Clear();
            var fORC_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var fORC_TBL = new CII_FORC_TBL();
            foreach (var Line in fORC_TBL_SRC_LINES)
            {
                lN_O++;
                lN_N++;
                // Forces use the same 20-line blocks as displacements. The first line gives the
                // node, and every line is stored raw with its position key.
                if (lN_O % 20 == 1)
                {
                    fORC_ID++;
                    lN_N = 1;
                    fORC_NODE = Line.SOUR_CONTENTS.ToInt32();
                }

                CII_FORC_TBLs.Add(new CII_FORC_TBL());
                fORC_TBL = CII_FORC_TBLs.Last();
                fORC_TBL.FORC_ID = fORC_ID;
                fORC_TBL.FORC_LN_KEY = lN_N;
                fORC_TBL.FORC_CONTENTS = Line.SOUR_CONTENTS;
                fORC_TBL.FORC_NODE = fORC_NODE;
            }
        }

        /// <summary> [TBL: CII_UNIF_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_UNIFORM_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ UNIFORM";
            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";

            int uNIF_ID = 0, lN_O = 0, lN_N = 0, uNIF_NODE = 0;

            CII_UNIF_TBLs.Clear();
            var uNIF_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var uNIF_TBL = new CII_UNIF_TBL();
            // Each uniform-load block has 2 lines, or 6 lines when the version is strictly above
            // 11. Version 11 itself uses 2, which differs from the restraint filler's >= 11 test.
            int lncount = 2; if (sOURCE_VER > 11) lncount = 6;
            foreach (var Line in uNIF_TBL_SRC_LINES)
            {
                lN_O++;
                lN_N++;
                // Only the first line of a block creates a row. The other lines of the block are
                // passed over by this test and are instead read by the inner loop below.
                if (lN_O % lncount == 1)
                {
                    uNIF_ID++;
                    lN_N = 1;
                    uNIF_NODE = Line.SOUR_CONTENTS.ToInt32();

                    CII_UNIF_TBLs.Add(new CII_UNIF_TBL());
                    uNIF_TBL = CII_UNIF_TBLs.Last();
                    uNIF_TBL.UNIF_ID = uNIF_ID;
                    uNIF_TBL.UNIF_LN_KEY = lN_N;

                    // Each line carries six values, and each vector has X, Y, Z and GFLAG. So the
                    // first line fills vector 1 and the X and Y of vector 2, and the values
                    // continue across the following lines.
                    Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);
                    uNIF_TBL.UNIF_X1 = x1.ToDouble();
                    uNIF_TBL.UNIF_Y1 = x2.ToDouble();
                    uNIF_TBL.UNIF_Z1 = x3.ToDouble();
                    uNIF_TBL.UNIF_GFLAG1 = x4.ToDouble();
                    uNIF_TBL.UNIF_X2 = y1.ToDouble();
                    uNIF_TBL.UNIF_Y2 = y2.ToDouble();

                    // Continuation lines are fetched by absolute SOUR_LN (start + i − 1) from the
                    // whole of SOURCE_TBLs, without a category filter. Each lookup scans the full
                    // list, and a missing line leaves its fields unset. With 2 lines there are 12
                    // values, enough for 3 vectors. With 6 lines there are 36 values, enough for 9
                    // vectors.
                    for (int i = 2; i <= lncount; i++)
                    {
                        var dLine = (from r in SOURCE_TBLs where r.SOUR_LN == (Line.SOUR_LN + i - 1) select r).FirstOrDefault();
                        if (dLine != null)
                        {
                            Get6Val(dLine.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);
                            if (i == 2)
                            {
                                uNIF_TBL.UNIF_Z2 = x1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG2 = x2.ToDouble();
                                uNIF_TBL.UNIF_X3 = x3.ToDouble();
                                uNIF_TBL.UNIF_Y3 = x4.ToDouble();
                                uNIF_TBL.UNIF_Z3 = y1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG3 = y2.ToDouble();
                            }
                            else if (i == 3)
                            {
                                uNIF_TBL.UNIF_X4 = x1.ToDouble();
                                uNIF_TBL.UNIF_Y4 = x2.ToDouble();
                                uNIF_TBL.UNIF_Z4 = x3.ToDouble();
                                uNIF_TBL.UNIF_GFLAG4 = x4.ToDouble();
                                uNIF_TBL.UNIF_X5 = y1.ToDouble();
                                uNIF_TBL.UNIF_Y5 = y2.ToDouble();
                            }
                            else if (i == 4)
                            {
                                uNIF_TBL.UNIF_Z5 = x1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG5 = x2.ToDouble();
                                uNIF_TBL.UNIF_X6 = x3.ToDouble();
                                uNIF_TBL.UNIF_Y6 = x4.ToDouble();
                                uNIF_TBL.UNIF_Z6 = y1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG6 = y2.ToDouble();
                            }
                            else if (i == 5)
                            {
                                uNIF_TBL.UNIF_X7 = x1.ToDouble();
                                uNIF_TBL.UNIF_Y7 = x2.ToDouble();
                                uNIF_TBL.UNIF_Z7 = x3.ToDouble();
                                uNIF_TBL.UNIF_GFLAG7 = x4.ToDouble();
                                uNIF_TBL.UNIF_X8 = y1.ToDouble();
                                uNIF_TBL.UNIF_Y8 = y2.ToDouble();
                            }
                            else if (i == 6)
                            {
                                uNIF_TBL.UNIF_Z8 = x1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG8 = x2.ToDouble();
                                uNIF_TBL.UNIF_X9 = x3.ToDouble();
                                uNIF_TBL.UNIF_Y9 = x4.ToDouble();
                                uNIF_TBL.UNIF_Z9 = y1.ToDouble();
                                uNIF_TBL.UNIF_GFLAG9 = y2.ToDouble();
                            }
                        }
                    }
                }
            }
        }

        /// <summary> [TBL: CII_WIND_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_WIND_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ WIND";
            int wIND_ID = 0;

            CII_WIND_TBLs.Clear();
            var wIND_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var wIND_TBL = new CII_WIND_TBL();
            // Wind data is not parsed. Each line becomes one row with its raw contents and a
            // 1-based ID.
            foreach (var Line in wIND_TBL_SRC_LINES)
            {
                wIND_ID++;
                CII_WIND_TBLs.Add(new CII_WIND_TBL());
                wIND_TBL = CII_WIND_TBLs.Last();
                wIND_TBL.WIND_ID = wIND_ID;
                wIND_TBL.WIND_CONTENTS = Line.SOUR_CONTENTS;
            }
        }

        /// <summary> [TBL: CII_OFFS_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_OFFSETS_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ OFFSETS";
            int oFFS_ID = 0;

            CII_OFFS_TBLs.Clear();
            var oFFS_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var oFFS_TBL = new CII_OFFS_TBL();
            // Offsets are stored the same way, as one raw row per data line.
            foreach (var Line in oFFS_TBL_SRC_LINES)
            {
                oFFS_ID++;
                CII_OFFS_TBLs.Add(new CII_OFFS_TBL());
                oFFS_TBL = CII_OFFS_TBLs.Last();
                oFFS_TBL.OFFS_ID = oFFS_ID;
                oFFS_TBL.OFFS_CONTENTS = Line.SOUR_CONTENTS;
            }
        }

        /// <summary> [TBL: CII_ALLO_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_ALLOWBLS_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ ALLOWBLS";
            int lN = 0, lN_O = 0, lN_N = 0;

            CII_ALLO_TBLs.Clear();
            var aLLO_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var aLLO_TBL = new CII_ALLO_TBL();
            foreach (var Line in aLLO_TBL_SRC_LINES)
            {
                lN_O++;
                lN_N++;
                if (lN_O % (sOURCE_VER == 5.2 ? 18 : 26) == 1)
                {
                    lN++;
                    lN_N = 1;
                }

                CII_ALLO_TBLs.Add(new CII_ALLO_TBL());
                aLLO_TBL = CII_ALLO_TBLs.Last();
                aLLO_TBL.ALLO_ID = lN;
                aLLO_TBL.ALLO_LN_KEY = lN_N;
                aLLO_TBL.ALLO_CONTENTS = Line.SOUR_CONTENTS;
            }
        }

        /// <summary> [TBL: CII_SIFS_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_SIF_TEES_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ SIF&TEES";
            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";

            int sIFS_ID = 0, sIFS_REF_NODE = 0, lN_O = 0, lN_N = 0, sIFS_REF_TYPECODE = 3;

            CII_SIFS_TBLs.Clear();
            var sIFS_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var sIFS_TBL = new CII_SIFS_TBL();
            foreach (var Line in sIFS_TBL_SRC_LINES)
            {
                lN_O++;
                lN_N++;
                // SIF and tee blocks have 14 lines from version 13 on and 10 lines before it. On
                // the first line of a block, x1 gives the reference node and x2 gives the type
                // code. Both values are then copied onto every line row of that block.
                if (lN_O % (sOURCE_VER >= 13 ? 14 : 10) == 1)
                {
                    sIFS_ID++;
                    lN_N = 1;
                    Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);
                    sIFS_REF_NODE = (int)x1.ToDouble();
                    sIFS_REF_TYPECODE = (int)x2.ToDouble();
                }

                CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                sIFS_TBL = CII_SIFS_TBLs.Last();
                sIFS_TBL.SIFS_ID = sIFS_ID;
                sIFS_TBL.SIFS_LN_KEY = lN_N;
                sIFS_TBL.SIFS_CONTENTS = Line.SOUR_CONTENTS;
                sIFS_TBL.SIFS_REF_NODE = sIFS_REF_NODE;
                sIFS_TBL.SIFS_REF_TYPECODE = sIFS_REF_TYPECODE;
            }
        }

        /// <summary> [TBL: CII_REDU_TBL; SOURCE: <c>CII</c>]
        /// </summary>
        public void TableFill_CII_REDUCERS_FROM_CII(double sOURCE_VER)
        {
            string catE = "#$ REDUCERS";
            string x1 = "", x2 = "", x3 = "", x4 = "", y1 = "", y2 = "";

            int rEDU_ID = 0, lN = 0;

            CII_REDU_TBLs.Clear();
            var rEDU_TBL_SRC_LINES = (from r in SOURCE_TBLs where r.SOUR_CATE == catE && !r.SOUR_CONTENTS.Contains(catE) orderby r.SOUR_LN select r);
            var rEDU_TBL = new CII_REDU_TBL();
            foreach (var Line in rEDU_TBL_SRC_LINES)
            {
                lN++;
                if ((sOURCE_VER < 13) || (sOURCE_VER >= 13 && lN % 2 == 1))
                {
                    rEDU_ID++;
                    // The first five fields become the second diameter, the second thickness, the
                    // angle and the two radii. The sixth field is not used.
                    Get6Val(Line.SOUR_CONTENTS, ref x1, ref x2, ref x3, ref x4, ref y1, ref y2);

                    CII_REDU_TBLs.Add(new CII_REDU_TBL());
                    rEDU_TBL = CII_REDU_TBLs.Last();
                    rEDU_TBL.REDU_ID = rEDU_ID;
                    rEDU_TBL.REDU_DIA2 = x1.ToDouble();
                    rEDU_TBL.REDU_THK2 = x2.ToDouble();
                    rEDU_TBL.REDU_ALPHA = x3.ToDouble();
                    rEDU_TBL.REDU_R1 = x4.ToDouble();
                    rEDU_TBL.REDU_R2 = y1.ToDouble();

                    // The matching element is the first one whose EL_REDAUX equals the reducer ID.
                    // When found, its from node, to node and outside diameter are copied, and the
                    // lookup is repeated on each use.
                    CII_EL_TBL CII_EL_TBL_ELM() => CII_EL_TBLs.Where(r => r.EL_REDAUX == rEDU_ID).FirstOrDefault();
                    if (CII_EL_TBL_ELM() != null)
                    {
                        rEDU_TBL.REDU_REF_FROM = CII_EL_TBL_ELM().EL_FROM;
                        rEDU_TBL.REDU_REF_TO = CII_EL_TBL_ELM().EL_TO;
                        rEDU_TBL.REDU_REF_DIA1 = CII_EL_TBL_ELM().EL_OD;
                    }
                }
            }
        }
        #endregion

    }
}

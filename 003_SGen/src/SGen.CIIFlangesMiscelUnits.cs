/*
 * Fills SGen's in-memory tables from SOURCE_TBLs rows picked by a category keyword ("#$ FLANGES",
 * "#$ EQUIPMNT", "#$ UNITS" or "#$ MISCEL_1"), leaving out the category's own header line and
 * walking the rest in SOUR_LN order. Most lines are split into six values by
 * SGen_Functions.Get6Val, and each value is mapped to a field by its position in the line. Four
 * methods read the "#$ MISCEL_1" section and share one layout: ceil(nUMELT/6) material code lines,
 * then 3 lines per nozzle (4 when SOURCE_VER >= 11), then two hanger option lines, with the
 * control lines taken from the end of the section. Each of these methods works out its own
 * offsets, so nUMELT and nUMNOZ must describe the same file in every call. Material codes are
 * written into existing CII_EL_TBLs entries, so that list must already hold the elements in order.
 */
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Rebuilds CII_FLAN_TBLs by cutting the flange lines into blocks of 12 consecutive lines.
        /// It adds one row per source line, tagged with the block number and the line's 1-based
        /// position in that block. Only the first line of each block is parsed, for the face and
        /// method values.
        /// </summary>
        public void TableFill_CII_FLANGES_FROM_CII (double SOURCE_VER)
        {
            string Cate = "#$ FLANGES";                     // Select where keyword
            // RefID is the 1-based block number, and refLineNum is the position within the current
            // block (1 to 12).
            int RefID = 0;
            int refLineNum = 0; int jointNum = 0;

            // Refresh Lists
            CII_FLAN_TBLs.Clear ();

            // Get just Flanges data
            var FLAN_table = SOURCE_TBLs.Where (r => r.SOUR_CATE == Cate 
                && r.SOUR_CONTENTS.Contains ((Cate)) == false).OrderBy (r => r.SOUR_LN);
            
            // Table data transfer to CII_FLAN_TBL
            CII_FLAN_TBL cii_flan_tbl = new CII_FLAN_TBL ();

            foreach (var link in FLAN_table)
            {
                jointNum++;
                refLineNum++;
                if (jointNum % 12 == 1)
                {
                    RefID ++;
                    // refLineNum has already been incremented at this point, so it must be set
                    // back to 1 here. Otherwise the first line of the second block would get key
                    // 13.
                    refLineNum = 1;
                }
                CII_FLAN_TBLs.Add (new CII_FLAN_TBL ());
                // Last() returns the row that was just added, so the assignments below change the
                // stored row itself.
                cii_flan_tbl = CII_FLAN_TBLs.Last ();
                cii_flan_tbl.FLAN_ID = RefID;
                cii_flan_tbl.FLAN_LN_KEY = refLineNum;
                cii_flan_tbl.FLAN_CONTENTS = link.SOUR_CONTENTS;

                // Get Face and Method
                if (refLineNum == 1)
                {
                    string a1 = ""; 
                    string a2 = "";
                    string a3 = "";
                    string a4 = "";
                    string a5 = "";
                    string a6 = "";
                    
                    // Only the first two of the six values are used. Each is read as a double and
                    // then converted to an int, so text such as "1.0" is accepted.
                    SGen_Functions.Get6Val(link.SOUR_CONTENTS, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);

                    cii_flan_tbl.FLAN_FACE = StringExtensions.ToDouble(a1).ToInt32();
                    cii_flan_tbl.FLAN_METHOD = StringExtensions.ToDouble(a2).ToInt32();
                }
            }

            var q1_15 = 
                from r1 in CII_EL_TBLs.Where (r => r.EL_FLGAUX > 0)
                join r2 in CII_FLAN_TBLs.Where (r => r.FLAN_LN_KEY == 1)
                on r1.EL_FLGAUX  equals r2.FLAN_ID
                select new { r1 , r2 };

          
            // EL_FLGAUX is the Flange refernce entry created by the ET_ELBOW to Tee option, new flanages have more
            var flgrefs = q1_15.OrderBy(a => a.r1.EL_REF_SORT).Select
                (a => new
                {
                    node1 = a.r1.EL_FROM,
                    node2 = a.r1.EL_TO,
                    eFlag = a.r2.FLAN_FACE == 0 ? a.r1.EL_FROM : a.r1.EL_TO
                }
                );

         }

        /// <summary>
        /// Rebuilds CII_EQNL_TBLs by cutting the "#$ EQUIPMNT" lines into blocks of 6, numbered the
        /// same way as the flange blocks. It stores each line's raw contents without parsing any
        /// value.
        /// </summary>
        public void TableFill_CII_EQUIPMENTS_FROM_CII (double SOURCE_VER)
        {
            string Cate = "#$ EQUIPMNT";                     // Select where keyword
            int RefID = 0;
            int refLineNum = 0; int jointNum = 0;

            // Refresh Lists
            CII_EQNL_TBLs.Clear ();

            // Get just equipment data
            var FLAN_table = SOURCE_TBLs.Where (r => r.SOUR_CATE == Cate 
                && r.SOUR_CONTENTS.Contains ((Cate)) == false).OrderBy (r => r.SOUR_LN);
            
            // Table data transfer to CII_EQNL_TBL
            CII_EQNL_TBL cii_eqnl_tbl = new CII_EQNL_TBL ();

            foreach (var link in FLAN_table)
            {
                jointNum++;
                refLineNum++;
                if (jointNum % 6 == 1)
                {
                    RefID ++;
                    refLineNum = 1;
                }
                CII_EQNL_TBLs.Add (new CII_EQNL_TBL ());
                cii_eqnl_tbl = CII_EQNL_TBLs.Last ();
                cii_eqnl_tbl.EQNL_ID = RefID;
                cii_eqnl_tbl.EQNL_LN_KEY = refLineNum;
                cii_eqnl_tbl.EQNL_CONTENTS = link.SOUR_CONTENTS;
            }
        }

        /// <summary>
        /// Reads the material codes from the opening lines of "#$ MISCEL_1", which hold six codes
        /// per line in element order. It writes each code into EL_MATCODE of the matching
        /// CII_EL_TBLs entry by index.
        /// </summary>
        public void TableFill_CII_MATL_FROM_CII (double SOURCE_VER, int nUMELT)
        {
            string Cate = "#$ MISCEL_1";                     // Select where keyword
            string a1 = ""; 
            string a2 = "";
            string a3 = "";
            string a4 = "";
            string a5 = "";
            string a6 = "";

            int jointNum = 0;

            int numLine = 0;
            // numLine is nUMELT/6 rounded up. For example, nUMELT = 14 gives 14 % 6 = 2, so
            // (int)(2.33) + 1 = 3 lines, while nUMELT = 12 gives exactly 2.
            if (nUMELT % 6 == 0) 
                numLine = nUMELT / 6;
            else
                numLine = (int) (nUMELT / 6d) + 1;

       
            // Take(numLine) keeps the read to the material lines, so the nozzle and hanger lines
            // that follow are not treated as codes.
            var MATCODs = SOURCE_TBLs.Where (r => r.SOUR_CATE == Cate 
                && r.SOUR_CONTENTS.Contains ((Cate)) == false).OrderBy (r => r.SOUR_LN).Take (numLine);
            
            foreach (var link in MATCODs)
            {
                jointNum++;

                SGen_Functions.Get6Val(link.SOUR_CONTENTS, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);

                // Line jointNum (1-based) covers element indexes 6*jointNum-6 through
                // 6*jointNum-1. The first index needs no bounds check, because for every line up
                // to numLine it is always below nUMELT.
                CII_EL_TBLs[jointNum*6-6].EL_MATCODE = StringExtensions.ToDouble (a1).ToInt32 ();
                if (jointNum*6-5 < nUMELT)
                    CII_EL_TBLs[jointNum*6-5].EL_MATCODE = StringExtensions.ToDouble (a2).ToInt32 ();
                if (jointNum*6-4 < nUMELT)
                    CII_EL_TBLs[jointNum*6-4].EL_MATCODE = StringExtensions.ToDouble (a3).ToInt32 ();
                if (jointNum*6-3 < nUMELT)
                    CII_EL_TBLs[jointNum*6-3].EL_MATCODE = StringExtensions.ToDouble (a4).ToInt32 ();
                if (jointNum*6-2 < nUMELT)
                    CII_EL_TBLs[jointNum*6-2].EL_MATCODE = StringExtensions.ToDouble (a5).ToInt32 ();
                if (jointNum*6-1 < nUMELT)
                    CII_EL_TBLs[jointNum*6-1].EL_MATCODE = StringExtensions.ToDouble (a6).ToInt32 ();
            }
        }

        /// <summary>
        /// Loads the control parameters from the last lines of "#$ MISCEL_1" into CII_EXEC_TBL. It
        /// reads three lines, or four when SOURCE_VER &gt;= 11, and maps each value by its line and
        /// column.
        /// </summary>
        public void TableFill_CII_EXEC_FROM_CII (double SOURCE_VER, int nUMELT)
        {
            string a1 = ""; 
            string a2 = "";
            string a3 = "";
            string a4 = "";
            string a5 = "";
            string a6 = "";
            string Cate = "#$ MISCEL_1";                     // Select where keyword
            // format_CII_EXEC_TBL is called before any value below is assigned.
            format_CII_EXEC_TBL();
            int refLineNum = 0;

            // Control lines...
            var CTRLs = SOURCE_TBLs.Where (r => r.SOUR_CATE == Cate 
                && r.SOUR_CONTENTS.Contains ((Cate)) == false).OrderBy (r => r.SOUR_LN)
                .Select (r => r.SOUR_CONTENTS);
            
            // CSTRESS was not available in v6.4, but things can change so this
            // will find the last 3 (or 4) lines to get control parameters and such...
            // implying that there can be other misc1 lines, but nothing new added
            // before the control paramter lines.
            int nCTRLLINES = 3 + ((SOURCE_VER >= 11) ? 1 : 0);

            int s0 = CTRLs.Count () - nCTRLLINES;
            foreach (var link in CTRLs.Skip (s0))
            {
                refLineNum++;
                SGen_Functions.Get6Val(link, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);

                // The position within the control lines picks the fields. Each field is parsed as
                // an int or a double, depending on its type.
                if (refLineNum == 1)
                {
                    CII_EXEC_TBL.EXEC_PRINT_RB = StringExtensions.ToInt32 (a1);
                    CII_EXEC_TBL.EXEC_PRINT_ALP = StringExtensions.ToInt32 (a2);
                    CII_EXEC_TBL.EXEC_BOURDON = StringExtensions.ToInt32 (a3);
                    CII_EXEC_TBL.EXEC_LOOP = StringExtensions.ToInt32 (a4);
                    CII_EXEC_TBL.EXEC_BOWING = StringExtensions.ToDouble (a5);
                    CII_EXEC_TBL.EXEC_LIBERAL = StringExtensions.ToInt32 (a6);
                }
                else if (refLineNum == 2)
                {
                    CII_EXEC_TBL.EXEC_UNIFORM = StringExtensions.ToInt32 (a1);
                    CII_EXEC_TBL.EXEC_STIFEEN = StringExtensions.ToInt32 (a2);
                    CII_EXEC_TBL.EXEC_AMB = StringExtensions.ToDouble (a3);
                    CII_EXEC_TBL.EXEC_FRP_EX = StringExtensions.ToDouble (a4);
                    CII_EXEC_TBL.EXEC_OPTIMIZER = StringExtensions.ToInt32 (a5);
                    CII_EXEC_TBL.EXEC_NEXT_NODE = StringExtensions.ToInt32 (a6);
                }
                else if (refLineNum == 3)
                {
                    CII_EXEC_TBL.EXEC_FINAL_ORD = StringExtensions.ToInt32 (a1);
                    CII_EXEC_TBL.EXEC_COLLI_ORD = StringExtensions.ToInt32 (a2);
                    CII_EXEC_TBL.EXEC_DEG_DETER = StringExtensions.ToInt32 (a3);
                    CII_EXEC_TBL.EXEC_USER_CONT = StringExtensions.ToInt32 (a4);
                    CII_EXEC_TBL.EXEC_FRP_SH = StringExtensions.ToDouble (a5);
                    CII_EXEC_TBL.EXEC_FRP_LAMI = StringExtensions.ToInt32 (a6);
                }
                else if (refLineNum == 4)
                {
                    // This fourth line is only taken when SOURCE_VER >= 11, and only its first
                    // value is used.
                    CII_EXEC_TBL.EXEC_NORTH = StringExtensions.ToInt32 (a1);
                }
                
                
            }

        }

        public void TableFill_CII_UNITS_FROM_CII (double SOURCE_VER)
        {
            string Cate = "#$ UNITS";                     // Select where keyword
            int refLineNum = 0;
            string o1 = "";
            string o2 = "";
            string o3 = "";
            string o4 = "";
            string o5 = "";
            string o6 = "";

            // A fresh object is created for each call, so any line missing from the source leaves
            // that field at the new object's default instead of a value from an earlier call.
            INPUT_UNITS_TBL = new INPUT_UNITS_TBL ();

            
            var INPUT_UNITs = SOURCE_TBLs.Where 
                (r => r.SOUR_CATE == Cate && r.SOUR_CONTENTS.Contains ((Cate)) == false).OrderBy (r => r.SOUR_LN);
            
            foreach (var link in INPUT_UNITs)
            {
                refLineNum++;
                SGen_Functions.Get6Val(link.SOUR_CONTENTS, ref o1, ref o2, ref o3, ref o4, ref o5, ref o6);

                if (refLineNum == 1)
                {
                    INPUT_UNITS_TBL.LENGTH_CONVF = StringExtensions.ToDouble (o1);
                    INPUT_UNITS_TBL.FORCE_CONVF = StringExtensions.ToDouble (o2);
                    INPUT_UNITS_TBL.MASS_DYN_CONVF = StringExtensions.ToDouble (o3);
                    INPUT_UNITS_TBL.MOMENT_IN_CONVF = StringExtensions.ToDouble (o4);
                    INPUT_UNITS_TBL.MOMENT_OUT_CONVF = StringExtensions.ToDouble (o5);
                    INPUT_UNITS_TBL.STRESS_CONVF = StringExtensions.ToDouble (o6);
                }
                else if (refLineNum == 2)
                {
                    INPUT_UNITS_TBL.TEMP_CONVF = StringExtensions.ToDouble (o1);
                    INPUT_UNITS_TBL.TEMP_OFFSET_CONVF = StringExtensions.ToDouble (o2);
                    INPUT_UNITS_TBL.PRESSURE_CONVF = StringExtensions.ToDouble (o3);
                    INPUT_UNITS_TBL.ELASTIC_CONVF = StringExtensions.ToDouble (o4);
                    INPUT_UNITS_TBL.PIPE_DENSITY_CONVF = StringExtensions.ToDouble (o5);
                    INPUT_UNITS_TBL.INSUL_DENSITY_CONVF = StringExtensions.ToDouble (o6);
                }
                else if (refLineNum == 3)
                {
                    INPUT_UNITS_TBL.FLUID_DENSITY_CONVF = StringExtensions.ToDouble (o1);
                    INPUT_UNITS_TBL.TRANS_STIFF_CONVF = StringExtensions.ToDouble (o2);
                    INPUT_UNITS_TBL.ROTAT_STIFF_CONVF = StringExtensions.ToDouble (o3);
                    INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF = StringExtensions.ToDouble (o4);
                    INPUT_UNITS_TBL.G_LOAD_CONVF = StringExtensions.ToDouble (o5);
                    INPUT_UNITS_TBL.WIND_LOAD_CONVF = StringExtensions.ToDouble (o6);
                }
                else if (refLineNum == 4)
                {
                    INPUT_UNITS_TBL.ELEVATION_CONVF = StringExtensions.ToDouble (o1);
                    INPUT_UNITS_TBL.COMP_LEN_CONVF = StringExtensions.ToDouble (o2);
                    INPUT_UNITS_TBL.DIAMETER_CONVF = StringExtensions.ToDouble (o3);
                    INPUT_UNITS_TBL.WALL_THK_CONVF = StringExtensions.ToDouble (o4);
                }
                else if (refLineNum == 5)
                {
                    INPUT_UNITS_TBL.NAME = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 6)
                {
                    INPUT_UNITS_TBL.NOMAUTOCONV = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 7)
                {
                    INPUT_UNITS_TBL.LENGTH = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 8)
                {
                    INPUT_UNITS_TBL.FORCE = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 9)
                {
                    INPUT_UNITS_TBL.MASS_DYN = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 10)
                {
                    INPUT_UNITS_TBL.MOMENT_IN = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 11)
                {
                    INPUT_UNITS_TBL.MOMENT_OUT = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 12)
                {
                    INPUT_UNITS_TBL.STRESS = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 13)
                {
                    INPUT_UNITS_TBL.TEMP = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 14)
                {
                    INPUT_UNITS_TBL.TEMP_OFFSET = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 15)
                {
                    INPUT_UNITS_TBL.PRESSURE = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 16)
                {
                    INPUT_UNITS_TBL.ELASTIC = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 17)
                {
                    INPUT_UNITS_TBL.PIPE_DENSITY = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 18)
                {
                    INPUT_UNITS_TBL.INSUL_DENSITY = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 19)
                {
                    INPUT_UNITS_TBL.FLUID_DENSITY = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 20)
                {
                    INPUT_UNITS_TBL.TRANS_STIFF = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 21)
                {
                    INPUT_UNITS_TBL.ROTAT_STIFF = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 22)
                {
                    INPUT_UNITS_TBL.UNIFORM_LOAD = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 23)
                {
                    INPUT_UNITS_TBL.G_LOAD = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 24)
                {
                    INPUT_UNITS_TBL.WIND_LOAD = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 25)
                {
                    INPUT_UNITS_TBL.ELEVATION = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 26)
                {
                    INPUT_UNITS_TBL.COMP_LEN = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 27)
                {
                    INPUT_UNITS_TBL.DIAMETER = link.SOUR_CONTENTS.Trim ();
                }
                else if (refLineNum == 28)
                {
                    INPUT_UNITS_TBL.WALL_THK = link.SOUR_CONTENTS.Trim ();
                }
                
                
            }
        }

        /// <summary>
        /// Rebuilds CII_NOZZ_TBLs from the nozzle blocks that follow the material code lines in "#$
        /// MISCEL_1". With no nozzles the list is cleared and it returns, so no rows from an
        /// earlier call remain.
        /// </summary>
        public void TableFill_CII_NOZZLE_FROM_CII (double SOURCE_VER, int nUMELT, int nUMNOZ)
        {
            CII_NOZZ_TBLs.Clear ();
            if (nUMNOZ == 0)
                return;

            string Cate = "#$ MISCEL_1";                     // Select where keyword
            string a1 = ""; 
            string a2 = "";
            string a3 = "";
            string a4 = "";
            string a5 = "";
            string a6 = "";

            int refLine = 0; int jointNum = 0;

            // Refresh Lists
            CII_NOZZ_TBLs.Clear ();

            // This is the count of material code lines (nUMELT/6 rounded up), which sits in front
            // of the nozzle data and must be skipped.
            int numLine = 0;
            if (nUMELT % 6 == 0) 
                numLine = nUMELT / 6;
            else
                numLine = (int) (nUMELT / 6d) + 1;

            // Each nozzle takes 4 lines when SOURCE_VER >= 11 and 3 lines otherwise. For example,
            // nUMNOZ = 2 gives 8 or 6 lines.
            int numLine2 = nUMNOZ * ((SOURCE_VER >= 11d) ? 4 : 3);

            // Skip lines for geometry and count lines for nozzles...
            var NOZZs = SOURCE_TBLs.Where 
                (r => r.SOUR_CATE == Cate && r.SOUR_CONTENTS.Contains ((Cate)) == false)
                .OrderBy (r => r.SOUR_LN).Skip (numLine).Take (numLine2).Select (r => r.SOUR_CONTENTS);

            CII_NOZZ_TBL cii_nozz_tbl = new CII_NOZZ_TBL ();

            foreach (var link in NOZZs)
            {
                jointNum++;
                SGen_Functions.Get6Val(link, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);

                // The first line of a block adds a new row with a 1-based NOZZ_ID. The later lines
                // of that block write into this same row through cii_nozz_tbl.
                if ((SOURCE_VER >= 11d && jointNum % 4 == 1) ||
                    (SOURCE_VER < 11d && jointNum % 3 == 1))
                {
                    refLine++;
                    CII_NOZZ_TBLs.Add (new CII_NOZZ_TBL ());
                    cii_nozz_tbl = CII_NOZZ_TBLs.Last ();
                    cii_nozz_tbl.NOZZ_ID = refLine;
                    cii_nozz_tbl.NOZZ_NODE = StringExtensions.ToDouble (a1).ToInt32 ();
                    cii_nozz_tbl.NOZZ_CNODE = StringExtensions.ToDouble (a2).ToInt32 ();
                    cii_nozz_tbl.NOZZ_TYPE = StringExtensions.ToDouble (a3).ToInt32 ();
                    cii_nozz_tbl.NOZZ_N_OD = StringExtensions.ToDouble (a4);
                    cii_nozz_tbl.NOZZ_N_THK = StringExtensions.ToDouble (a5);
                    cii_nozz_tbl.NOZZ_V_OD = StringExtensions.ToDouble (a6);
                }
                else if ((SOURCE_VER >= 11d && jointNum % 4 == 2) ||
                         (SOURCE_VER < 11d && jointNum % 3 == 2))
                {
                    // This is the second line of a block. With 3-line blocks the third line falls
                    // at jointNum % 3 == 0, which is why the next branch tests for 0.
                    cii_nozz_tbl.NOZZ_V_THK = StringExtensions.ToDouble (a1);
                    cii_nozz_tbl.NOZZ_08 = StringExtensions.ToDouble (a2);
                    cii_nozz_tbl.NOZZ_09 = StringExtensions.ToDouble (a3);
                    cii_nozz_tbl.NOZZ_10 = StringExtensions.ToDouble (a4);
                    cii_nozz_tbl.NOZZ_11 = StringExtensions.ToDouble (a5);
                    cii_nozz_tbl.NOZZ_12 = StringExtensions.ToDouble (a6);
                }
                else if ((SOURCE_VER >= 11d && jointNum % 4 == 3) ||
                         (SOURCE_VER < 11d && jointNum % 3 == 0))
                {
                    // Only the first four values of this line are stored.
                    cii_nozz_tbl.NOZZ_13 = StringExtensions.ToDouble (a1);
                    cii_nozz_tbl.NOZZ_14 = StringExtensions.ToDouble (a2);
                    cii_nozz_tbl.NOZZ_15 = StringExtensions.ToDouble (a3);
                    cii_nozz_tbl.NOZZ_16 = StringExtensions.ToDouble (a4);
                }
                else if (SOURCE_VER >= 11d && jointNum % 4 == 0)
                {
                    // This fourth line exists only for SOURCE_VER >= 11. Only its first four
                    // values are stored.
                    cii_nozz_tbl.NOZZ_19 = StringExtensions.ToDouble (a1);
                    cii_nozz_tbl.NOZZ_20 = StringExtensions.ToDouble (a2);
                    cii_nozz_tbl.NOZZ_21 = StringExtensions.ToDouble (a3);
                    cii_nozz_tbl.NOZZ_22 = StringExtensions.ToDouble (a4);
                }
            }
        }

        public void TableFill_CII_HGROPTION_FROM_CII (double SOURCE_VER, int nUMELT, int nUMNOZ, int nOHGRS)
        {
            if (nOHGRS == 0)
                return;
            string Cate = "#$ MISCEL_1";                     // Select where keyword
            string a1 = ""; 
            string a2 = "";
            string a3 = "";
            string a4 = "";
            string a5 = "";
            string a6 = "";

            int jointNum = 0;

            int numLine = 0;
            if (nUMELT % 6 == 0) 
                numLine = nUMELT / 6;
            else
                numLine = (int) (nUMELT / 6d) + 1;

            // This block size must match the one used in TableFill_CII_NOZZLE_FROM_CII. Otherwise
            // the skip would land on nozzle data instead of the hanger lines.
            int numLine2 = nUMNOZ * ((SOURCE_VER >= 11d) ? 4 : 3);

            // Skip lines for geometry and nozzles...
            var HGRs = SOURCE_TBLs.Where 
                (r => r.SOUR_CATE == Cate && r.SOUR_CONTENTS.Contains ((Cate)) == false)
                .OrderBy (r => r.SOUR_LN).Skip (numLine + numLine2).Take (2).Select (r => r.SOUR_CONTENTS);

            CII_HGRO_TBL cii_hgro_tbl = new CII_HGRO_TBL ();

            foreach (var link in HGRs)
            {
                jointNum++;
                SGen_Functions.Get6Val(link, ref a1, ref a2, ref a3, ref a4, ref a5, ref a6);
                // There are two biz lines, use == 1 to find the odd numbered line (1-> 1)
                if (jointNum % 2 == 1)
                {
                    // The first line gives the table choice as an int and five numeric settings as
                    // doubles.
                    CII_HGRO_TBL.HGRO_TABLE = StringExtensions.ToInt32 (a1);
                    CII_HGRO_TBL.HGRO_VAR = StringExtensions.ToDouble (a2);
                    CII_HGRO_TBL.HGRO_RIG = StringExtensions.ToDouble (a3);
                    CII_HGRO_TBL.HGRO_MXTRAVEL = StringExtensions.ToDouble (a4);
                    CII_HGRO_TBL.HGRO_SHORT = StringExtensions.ToDouble (a5);
                    CII_HGRO_TBL.HGRO_DEFMUL = StringExtensions.ToDouble (a6);
                }
                else
                {
                    // The second line gives five integer options, and its sixth value is not read.
                    CII_HGRO_TBL.HGRO_IDFOPER = StringExtensions.ToInt32 (a1);
                    CII_HGRO_TBL.HGRO_IACTCLD = StringExtensions.ToInt32 (a2);
                    CII_HGRO_TBL.HGRO_IHGRLDS = StringExtensions.ToInt32 (a3);
                    CII_HGRO_TBL.HGRO_IACTUAL = StringExtensions.ToInt32 (a4);
                    CII_HGRO_TBL.HGRO_IMULTIOPTS = StringExtensions.ToInt32 (a5);
                }
            }
        }
    }
}

/*
 * Builds several plain-text sections of an output file and fills line records from a spec
 * database. Write_UNITS fills the shared CII_UNIT_TBLs list from INPUT_UNITS_TBL and writes a "#$
 * UNITS" section. Write_COORDS writes a "#$ COORDS" section from CII_EL_TBLs, CII_COOR_TBLs and
 * REF_NODEMAPP_TBLs. The IsSPECDBAvailable methods check, from the PRJSPEC settings in
 * config_SGen, whether the spec database file can be opened. AsPerLDT_Update_OPT_LINE_TBL resolves
 * ambient temperature ranges in S_LINE_SPEC_TBLs and then copies design, operating, code and test
 * values from the best matching spec row onto each OPT_LINE_TBLs record, so those spec rows must
 * be loaded before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RalleTro.Tools;
using RalleTro.Extensions;
using System.Diagnostics;
using System.Windows;
using System.Data.OleDb;
using System.Data;
using System.Windows.Forms;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Writes 28 keyed rows, then the section. Rows 1 to 4 hold the conversion factors, six per
        /// row except row 4, which holds four. Rows 5 to 28 each hold one trimmed unit name. Every
        /// row starts with two spaces. The version argument only chooses the first CFormat
        /// argument.
        /// </summary>
        private void Write_UNITS(StreamWriter outFile,string sOURCE_VER, double c2_TARGET_VER)
        {
            int COUNTA = 0;
            string NEWXL = "";
            // The list is shared state and is rebuilt on each call, so writing the section twice
            // does not duplicate rows.
            CII_UNIT_TBLs.Clear();
            // A target version below 14 gives 2 and any higher version gives 20. For example, 13.5
            // gives 2 and 14 gives 20. The value is passed as the first CFormat argument for every
            // factor in rows 1 to 4.
            int INTCONSTANT = c2_TARGET_VER < 14 ? 2 : 20;
            COUNTA = 1;
            // COUNTA runs from 1 to 4 and becomes each row's UNIT_LN_KEY. The switch picks which
            // factors go on that row.
            while (COUNTA < 5)
            {
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                switch (COUNTA)
                {
                    case 1:
                        {
                            NEWXL = "  " + CFormat(INTCONSTANT, INPUT_UNITS_TBL.LENGTH_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.FORCE_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.MASS_DYN_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.MOMENT_IN_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.MOMENT_OUT_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.STRESS_CONVF);
                            newRow.UNIT_CONTENTS = NEWXL;
                            break;
                        }
                    case 2:
                        {
                            NEWXL = "  " + CFormat(INTCONSTANT, INPUT_UNITS_TBL.TEMP_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.TEMP_OFFSET_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.PRESSURE_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.ELASTIC_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.PIPE_DENSITY_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.INSUL_DENSITY_CONVF);
                            newRow.UNIT_CONTENTS = NEWXL;
                            break;
                        }
                    case 3:
                        {
                            NEWXL = "  " + CFormat(INTCONSTANT, INPUT_UNITS_TBL.FLUID_DENSITY_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.TRANS_STIFF_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.ROTAT_STIFF_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.UNIFORM_LOAD_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.G_LOAD_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.WIND_LOAD_CONVF);
                            newRow.UNIT_CONTENTS = NEWXL;
                            break;
                        }
                    // Row 4 carries only four factors, so it comes out shorter than rows 1 to 3.
                    case 4:
                        {
                            NEWXL = "  " + CFormat(INTCONSTANT, INPUT_UNITS_TBL.ELEVATION_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.COMP_LEN_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.DIAMETER_CONVF);
                            NEWXL += CFormat(INTCONSTANT, INPUT_UNITS_TBL.WALL_THK_CONVF);
                            newRow.UNIT_CONTENTS = NEWXL;
                            break;
                        }
                }
                COUNTA = COUNTA + 1;
            }
            {
                // From here on, each row holds one unit name from INPUT_UNITS_TBL with two leading
                // spaces. The keys run 5 to 28 in a fixed field order that the written section
                // keeps.
                COUNTA = 5;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.NAME.Trim();
                }
            }
            COUNTA = 6;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.NOMAUTOCONV.Trim();
            }
            {
                COUNTA = 7;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.LENGTH.Trim();
                }
            }
            COUNTA = 8;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.FORCE.Trim();
            }
            {
                COUNTA = 9;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.MASS_DYN.Trim();
                }
            }
            COUNTA = 10;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.MOMENT_IN.Trim();
            }
            {
                COUNTA = 11;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.MOMENT_OUT.Trim();
                }
            }
            COUNTA = 12;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.STRESS.Trim();
            }
            {
                COUNTA = 13;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.TEMP.Trim();
                }
            }
            COUNTA = 14;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.TEMP_OFFSET.Trim();
            }
            {
                COUNTA = 15;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.PRESSURE.Trim();
                }
            }
            COUNTA = 16;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.ELASTIC.Trim();
            }
            {
                COUNTA = 17;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.PIPE_DENSITY.Trim();
                }
            }
            COUNTA = 18;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.INSUL_DENSITY.Trim();
            }
            {
                COUNTA = 19;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.FLUID_DENSITY.Trim();
                }
            }
            COUNTA = 20;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.TRANS_STIFF.Trim();
            }
            {
                COUNTA = 21;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.ROTAT_STIFF.Trim();
                }
            }
            COUNTA = 22;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.UNIFORM_LOAD.Trim();
            }
            {
                COUNTA = 23;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.G_LOAD.Trim();
                }
            }
            COUNTA = 24;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.WIND_LOAD.Trim();
            }
            {
                COUNTA = 25;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.ELEVATION.Trim();
                }
            }
            COUNTA = 26;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.COMP_LEN.Trim();
            }
            {
                COUNTA = 27;
                CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
                {
                    CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                    newRow.UNIT_LN_KEY = COUNTA;
                    newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.DIAMETER.Trim();
                }
            }
            COUNTA = 28;
            CII_UNIT_TBLs.Add(new CII_UNIT_TBL());
            {
                CII_UNIT_TBL newRow = CII_UNIT_TBLs.Last();
                newRow.UNIT_LN_KEY = COUNTA;
                newRow.UNIT_CONTENTS = "  " + INPUT_UNITS_TBL.WALL_THK.Trim();
            }

            // The header is padded to 11 characters: "#$ UNITS" is 8 long, so three spaces follow
            // it.
            string sTemp = "#$ UNITS" + new string(' ', 11 - "#$ UNITS".Length);
            outFile.WriteLine(sTemp);
            // Rows are written in ascending UNIT_LN_KEY order, not insertion order. A change to a
            // key therefore moves that line in the file.
            foreach (CII_UNIT_TBL r in from r in CII_UNIT_TBLs orderby r.UNIT_LN_KEY select r)
            {
                outFile.WriteLine(r.UNIT_CONTENTS);
            }
        }
        /// <summary>
        /// Writes one line per start node: the new node number, then X, Y and Z, each scaled by a
        /// factor, given three decimals, and right-aligned in 13 characters. The factor depends on
        /// the source format and the units settings.
        /// </summary>
        private void Write_COORDS(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            //-------------- coords...
            string sCOOR_X = "";
            string sCOOR_Y ="";
            string sCOOR_Z="";
            double dblConvF = 0;
            // Only the first three characters of the source version are compared. Any value
            // starting with PCF or IDF takes the settings-based branch.
            switch (sOURCE_VER.Left(3))
            {
                case "PCF":
                case "IDF":
                    switch (config_SGen.UNITS_CII)
                    {
                        // For these sources, SI-BAR scales by 0.001, the three English-style unit
                        // sets scale by 1/12, and any other setting leaves coordinates unscaled.
                        case "SI-BAR":
                            dblConvF = .001;
                            break;
                        case "ENGLISH":
                        case "ENGLISH-C":
                        case "SI-KPA-INCH":
                            dblConvF = 1 / 12d;
                            break;
                        default:
                            dblConvF = 1;
                            break;
                    }
                    break;
                default:
                    // For other sources the factor comes from the component length conversion.
                    // Exactly 0.0254 gives 0.001. Exactly 0 gives 1/12. Any other value gives 1.
                    // The comparisons are exact floating-point equality.
                    if (INPUT_UNITS_TBL.COMP_LEN_CONVF == .0254)
                    {
                        dblConvF = .001;
                    }
                    else
                    {
                        dblConvF =0 == INPUT_UNITS_TBL.COMP_LEN_CONVF ? 1 / 12d : 1;
                    }
                    break;
            }

            // The section gives the absolute position of every node where a run starts: a node
            // that begins an element and ends none. Each is written under its new number (the node
            // map's NODE_NEW for its NODE_OLD); a node the map lacks is not written. Rows follow the
            // new node numbers.
            var startNodes = new HashSet<int>(CII_EL_TBLs.Select(e => e.EL_FROM));
            startNodes.ExceptWith(CII_EL_TBLs.Select(e => e.EL_TO));
            // Node 0 is dropped. The node is cast to long to match NODE_OLD for the join. A node
            // with several map entries would produce one row per entry.
            var COOR3 = (from z in CII_COOR_TBLs
                         where z.COOR_NODE != 0 && startNodes.Contains(z.COOR_NODE)
                         join m in REF_NODEMAPP_TBLs on (long)z.COOR_NODE equals m.NODE_OLD
                         orderby m.NODE_NEW
                         select new { z.COOR_X, z.COOR_Y, z.COOR_Z, z.COOR_X9, z.COOR_Z9, COOR_NODE2 = m.NODE_NEW }).ToList();

            // With no rows, the whole section, including its header, is left out.
            if (COOR3.Count() > 0)
            {
            outFile.WriteLine("#$ COORDS" + new string(' ', 11 - "#$ COORDS".Length));
            // The line after the header carries the row count. It is computed after filtering and
            // joining, so it matches the number of coordinate lines that follow.
            outFile.WriteLine("  " + CFormat(1, COOR3.Count()));
            foreach (var r3 in COOR3)
            {
                // For two licensed companies, X and Z come from COOR_X and COOR_Z. For all others
                // they come from COOR_X9 and COOR_Z9. Y always comes from COOR_Y.
                if ( MyLicense.Company == Companies.IPS || MyLicense.Company == Companies.SCPE_SA)
                {
                    sCOOR_X = (r3.COOR_X * dblConvF).ToString("0.000");
                } else
                {
                    sCOOR_X = (r3.COOR_X9 * dblConvF).ToString("0.000");
                }
                
                // Example: 1500 scaled by 0.001 gives "1.500", five characters, so eight spaces
                // are put in front. A value longer than 13 characters keeps only its leftmost 13,
                // which drops trailing digits instead of widening the column.
                if (sCOOR_X.Length > 13)
                {
                    sCOOR_X = sCOOR_X.Left(13);
                }
                else
                {
                    sCOOR_X = new string(' ', 13 - sCOOR_X.Length) + sCOOR_X;
                }

                sCOOR_Y = (r3.COOR_Y * dblConvF).ToString("0.000");
                if (sCOOR_Y.Length > 13)
                {
                    sCOOR_Y = sCOOR_Y.Left(13);
                }
                else
                {
                    sCOOR_Y = new string(' ', 13 - sCOOR_Y.Length) + sCOOR_Y;
                }

                if (MyLicense.Company == Companies.IPS || MyLicense.Company == Companies.SCPE_SA)
                {
                    sCOOR_Z = (r3.COOR_Z * dblConvF).ToString("0.000");
                } else
                {
                    sCOOR_Z = (r3.COOR_Z9 * dblConvF).ToString("0.000");
                }
                if (sCOOR_Z.Length > 13)
                {
                    sCOOR_Z = sCOOR_Z.Left(13);
                }
                else
                {
                    sCOOR_Z = new string(' ', 13 - sCOOR_Z.Length) + sCOOR_Z;
                }
                // Each line is two spaces, the formatted new node number, then the three
                // 13-character coordinate columns with no separators between them.
                outFile.WriteLine("  " +CFormat(1, r3.COOR_NODE2)  + sCOOR_X + sCOOR_Y + sCOOR_Z);
            }
            }
        }
        /// <summary>
        /// Returns whether the spec database can be opened and passes back its connection string
        /// through the ref argument. A PRJSPEC_FLAG of 4 defers to IsSPECDBAvailable_Local. Any
        /// other flag clears the string and gives false.
        /// </summary>
        public bool IsSPECDBAvailable(ref string strConnect_LDT)
        {
            OleDbConnection objConnect_LDT = new OleDbConnection();

            string strPROJECT = "";
            bool boolSearch = false;
            // 'JOBS_TR3 spec takes forever, so verify DB exists

            //Open DB to use...
            do
            {
                strPROJECT = config_SGen.PRJSPEC_FLAG;

                // Convert.ToInt32 throws if the flag is not an integer string, so a malformed
                // setting surfaces as an exception, not as false.
                switch (Convert.ToInt32(strPROJECT))
                {
                    case 4:
                        if (IsSPECDBAvailable_Local(ref strConnect_LDT))
                        {
                            boolSearch = true;
                        }

                        // For flag 4 the method returns here with the local check's result, and
                        // strConnect_LDT holds whatever that check set.
                        return boolSearch;

                    default:
                        // Clearing the string makes the loop condition false, so the method falls
                        // through to return false.
                        strConnect_LDT = "";
                        boolSearch = false;
                        break;
                }
            } while (!boolSearch && strConnect_LDT != "");

            return boolSearch;
        }

        /// <summary>
        /// Convenience overload for callers that only need the yes/no answer and not the connection
        /// string.
        /// </summary>
        public bool IsSPECDBAvailable()
        {
            string strConnect = "";
            return IsSPECDBAvailable(ref strConnect);
        }

        /// <summary>
        /// Asks the shell to open a web page for the database engine download. If the first attempt
        /// throws, it tries exactly once more.
        /// </summary>
        public void OpenWebForMSDBEngine2016()
        {
            var url = "https://www.microsoft.com/en-ca/download/details.aspx?id=50040";
            try
            {
                Process.Start(url);
            }
            catch {
                Process.Start(url);
            }
        }

        /// <summary>
        /// Succeeds only when the flag is 4, the configured file exists, and a test connection
        /// opens. The connection string is set as soon as the file exists, so it can be filled even
        /// when the method returns false.
        /// </summary>
        public bool IsSPECDBAvailable_Local(ref string strConnect_LDT)
        {

            bool boolReturn = false;
            OleDbConnection objConnect_LDT = new OleDbConnection();
            string strPROJECT = "";
            {
                string mdbName = "";
                mdbName = config_SGen.PRJSPEC_MDB_PATH;
                strPROJECT = config_SGen.PRJSPEC_FLAG;

                // With any flag other than 4 the method returns false at once and leaves
                // strConnect_LDT unchanged.
                if (Convert.ToInt32(strPROJECT) != 4) return boolReturn;
                if (File.Exists(mdbName))
                {
                    // The string uses the ACE OLE DB 12.0 provider with the configured path as the
                    // data source.
                    strConnect_LDT = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + mdbName + ";Persist Security Info=False;";
                    objConnect_LDT.ConnectionString = strConnect_LDT;
                    try
                    {
                        // The connection is opened only as a test and closed right away. Any
                        // failure to open, such as a missing provider or a locked file, becomes
                        // false.
                        objConnect_LDT.Open();
                        boolReturn = true;
                        objConnect_LDT.Close();
                    }
                    catch (Exception)
                    {
                        boolReturn = false;
                    }
                }
                return boolReturn;
            }

        }
        

        /// <summary>
        /// Fills line records from spec rows in three passes. The first two resolve design and
        /// operating temperatures given as "AMB" ranges into max and min values using the install
        /// temperature. The third matches each line to a spec row and copies its values.
        /// </summary>
        public void AsPerLDT_Update_OPT_LINE_TBL(string jOBNO, double installTemp)
        {
            string strFLUID = "";
            string sERIAL ="";
            int nROW = 0;

            string[] PROP = new string[] { "UNIT", "PSIZE", "LINE", "FLUID", "CLASS", "FROM_P", "TO_P", "PHASE", "PID", "TEST_HYD", "ITCODE",
                                            "DGN_PRESS", "DGN_TEMP", "OPER_PRESS", "OPER_TEMP", "T_SG" };


            // With no spec rows there is nothing to match, so no line record is touched.
            if (S_LINE_SPEC_TBLs.Count == 0) return;
            var r1 = from r in OPT_LINE_TBLs where !string.IsNullOrEmpty(r.LINE_LINENO) select r;
            nROW = OPT_LINE_TBLs.Count;

            // Only spec rows whose design temperature text contains "AMB", in any letter case, are
            // recomputed. Other rows keep the max and min values they already hold.
            foreach (S_LINE_SPEC_TBL r2 in S_LINE_SPEC_TBLs.Where(r => r.DGN_TEMP.ToUpper().Contains("AMB")))
            {

                r2.DGN_TEMP_MAX = MyFunctions.GetMaxTemp(r2.DGN_TEMP, installTemp);
                r2.DGN_TEMP_MIN = MyFunctions.GetMinTemp(r2.DGN_TEMP, installTemp);


            }
            // ' OPER_TEMP or DGN_TEMP could be AMB -40 95
            foreach (S_LINE_SPEC_TBL r2 in S_LINE_SPEC_TBLs.Where(r => r.OPER_TEMP.ToUpper().Contains("AMB")))
            {

                r2.OPER_TEMP_MAX = MyFunctions.GetMaxTemp(r2.OPER_TEMP, installTemp);
                r2.OPER_TEMP_MIN = MyFunctions.GetMinTemp(r2.OPER_TEMP, installTemp);

             
            }

            string[] r3_SplitArray;
            // Lines with a null line number are skipped. An empty one still goes through matching.
            foreach (OPT_LINE_TBL r3 in OPT_LINE_TBLs.Where(r=>r.LINE_LINENO!=null))
            {

                // The first piece of the line number is the fluid and the second, if present, is
                // the serial, with '^' turned back into '-'. For example, "W-100^A" gives fluid
                // "W" and serial "100-A". With no second piece the serial is empty.
                r3_SplitArray = r3.LINE_LINENO.Split2('-');
                strFLUID = r3_SplitArray[0];
                sERIAL = r3_SplitArray.Length - 1 > 0 ? r3_SplitArray[1].Replace('^', '-') : "";
                // A spec row matches on fluid, serial and pipe class together. Rows are sorted by
                // size, largest first, so when several rows match, the largest size is used.
                IEnumerable<S_LINE_SPEC_TBL> r = from e in S_LINE_SPEC_TBLs where e.FLUID == strFLUID && e.LINE == sERIAL && e.CLASS == r3.LINE_PIPESPEC orderby e.PSIZE.ToInt32() descending select e;

                // When the area is part of the key, the spec row's UNIT must also equal the line's
                // area. A line with no spec row in its area gets no update.
                if (IsAreaUsedAsKey)
                    r = r.Where(r4 => r4.UNIT == r3.LINE_AREA);

                // With no match, the line record keeps its existing values.
                S_LINE_SPEC_TBL gr = r.FirstOrDefault();

                if (gr != null)
                {

                    {
                
                        r3.DGN_TEMP_MAX = gr.DGN_TEMP_MAX;
                        r3.DGN_TEMP_MIN = gr.DGN_TEMP_MIN;

                        r3.DGN_PRESS_MAX = gr.DGN_PRESS_MAX;
                        r3.DGN_PRESS_MIN = gr.DGN_PRESS_MIN;

                        r3.OPER_TEMP_MAX = gr.OPER_TEMP_MAX;
                        r3.OPER_TEMP_MIN = gr.OPER_TEMP_MIN;

                        r3.OPER_PRESS_MAX = gr.OPER_PRESS_MAX;
                        r3.OPER_PRESS_MIN = gr.OPER_PRESS_MIN;

                        r3.ITCODE = gr.ITCODE;
                        r3.IMCODE = gr.IMCODE;
                        // Hydrotest pressure is copied only when the spec text is numeric.
                        // Otherwise the line's previous TEST_HYD is kept. All other fields are
                        // copied as they are.
                        if (gr.TEST_HYD.IsNumeric()) r3.TEST_HYD = Convert.ToDouble(gr.TEST_HYD);

                        r3.HOLD_TEMP = gr.HOLD_TEMP;
                    }
                }
            }
        }
    }
}

/*
 * Writes the in-memory model out as a CII text file: SaveCII opens the target path and calls one
 * writer per section in a fixed order, adding the bare AUX_DATA and MISCEL_1 headers between
 * groups. Every writer gets the same source-version string and target-version number.
 * Write_VERSION rebuilds the shared CII_VERS_TBLs list in place before writing it, so the rows it
 * builds outlast the call. It also uses the element, node-mapping and coordinate tables to rebuild
 * the fourth version row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;


namespace S_Gen
{
    //-----------------------------------------------------------------
    public partial class SGen
    {
        // Save SGen database to .CII text file
        public void SaveCII(string tXFN)
        {
            // The StreamWriter constructor creates the file or overwrites an existing one. Every
            // section below is written to this single writer in call order.
            StreamWriter outFile = new System.IO.StreamWriter(tXFN);
            // The VERSION block has to come first. Each writer receives SOURCE_VER and
            // C2_TARGET_VER so it can pick the layout and contents for that source and target.
            Write_VERSION(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_CONTROL(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_ELEMENTS(outFile, SOURCE_VER, C2_TARGET_VER);
            // This header gets no writer of its own. It opens the auxiliary group whose
            // subsections follow, from NODENAME through the nozzle limits.
            outFile.WriteLine("#$ AUX_DATA");
            Write_NODENAME(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_BEND(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_RIGID(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_EXPJT(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_RESTRANT(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_DISPLMNT(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_FORCMNT(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_UNIFORM(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_WIND(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_OFFSETS(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_ALLOWBLS(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_SIF_TEES(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_REDUCERS(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_FLANGES(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_EQUIPMENT_NOZZE_LIMITS(outFile, SOURCE_VER, C2_TARGET_VER);
            // This header opens the miscellaneous group. The material, nozzle, hanger and
            // execution writers fill it before UNITS and COORDS close the file.
            outFile.WriteLine("#$ MISCEL_1");
            Write_MISCEL_MATL(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_MISCEL_NOZZLE(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_MISCEL_HGROPTION(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_MISCEL_HGRDATA(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_MISCEL_EXEC(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_UNITS(outFile, SOURCE_VER, C2_TARGET_VER);
            Write_COORDS(outFile, SOURCE_VER, C2_TARGET_VER);
            // Close flushes anything still buffered. The file may be incomplete on disk until this
            // runs.
            outFile.Close(); outFile = null;
        }
        // Write VERSION
        private void Write_VERSION(StreamWriter outFile, string sOURCE_VER, double c2_TARGET_VER)
        {
            string sTitle = "";
            string version = ThisVer;
            string sLN1 = "";
            // Row 1 is chosen by target version. For example, 8 or lower gives verString1, and 13,
            // 14 or 15 give their own strings. Any other value, such as 12 or 16, falls through to
            // verString2.
            string verString1 = "    5.00000      8.00000    ";
            string verString2 = "    5.00000      12.0000        1252";
            string verString3 = "    5.00000      13.0000        1252";
            string verString4 = "    5.00000      14.0000        1252";
            string verString5 = "    5.00000      15.0000        1252";
            if (c2_TARGET_VER <= 8)
                sLN1 = verString1;
            else if (c2_TARGET_VER == 13)
                sLN1 = verString3;
            else if (c2_TARGET_VER == 14)
                sLN1 = verString4;
            else if (c2_TARGET_VER == 15)
                sLN1 = verString5;
            else
                sLN1 = verString2;

            // Only the first three characters of the source version are checked. Sources starting
            // with CII or OUT keep and renumber their imported rows, and every other source gets a
            // freshly built table.
            switch (sOURCE_VER.Left(3))
            {
                case "CII":
                case "OUT":
                    if (true)
                    {

                        string sLN4 = "";
                        // Any imported row 4 keeps its trimmed text behind a three-space indent.
                        // Removing every key-4 row afterwards means the row 4 added below is the
                        // only one.
                        CII_VERS_TBL c_IMPRT_VERS_TBL = CII_VERS_TBLs.FirstOrDefault(x => x.VERS_LN_KEY == 4);
                        if (c_IMPRT_VERS_TBL != null)
                            sLN4 = new string(' ', 3) + c_IMPRT_VERS_TBL.VERS_CONTENTS.Trim();
                        CII_VERS_TBLs.RemoveAll(x => x.VERS_LN_KEY == 4);

                        // Imported rows that match a known version string are dropped here, so
                        // they don't repeat the new row 1.
                        CII_VERS_TBLs.RemoveAll(x => x.VERS_CONTENTS == verString1);

                        CII_VERS_TBLs.RemoveAll(x => x.VERS_CONTENTS == verString2);

                        CII_VERS_TBLs.RemoveAll(x => x.VERS_CONTENTS == verString3);

                        // This also drops rows keyed -99, rows that start with "RE", and empty
                        // rows.
                        CII_VERS_TBLs.RemoveAll(x => x.VERS_LN_KEY == -99 || x.VERS_CONTENTS.Left(5) == "LICENSE" || x.VERS_CONTENTS.Left(5) == "License" || x.VERS_CONTENTS.Left(2) == "RE" || x.VERS_CONTENTS == "" || x.VERS_CONTENTS == null);

                        int keyIDX = 4;
                        // The surviving rows are renumbered from 5 upward, in the order of their
                        // old keys. For example, keys 7, 9 and 20 become 5, 6 and 7, which leaves
                        // keys 1 to 4 free for the fixed rows added next.
                        foreach (CII_VERS_TBL tBL in CII_VERS_TBLs.OrderBy(x => x.VERS_LN_KEY).ToList())
                        {
                            keyIDX += 1;
                            tBL.VERS_LN_KEY = keyIDX;
                        }
                        // Rows 1 to 4 are appended at the end of the list. Their output position
                        // comes from the sort by key before writing, not from where they sit in
                        // the list.
                        CII_VERS_TBLs.Add(new CII_VERS_TBL { VERS_LN_KEY = 1, VERS_CONTENTS = sLN1 });
                        CII_VERS_TBLs.Add(new CII_VERS_TBL { VERS_LN_KEY = 2, VERS_CONTENTS = "  " });
                        sTitle = "   Made by S-Gen# Version " + version + " (Licensed to " + MyLicense.Company.ToString() + ")";
                        CII_VERS_TBLs.Add(new CII_VERS_TBL { VERS_LN_KEY = 3, VERS_CONTENTS = sTitle });
                        CII_VERS_TBLs.Add(new CII_VERS_TBL { VERS_LN_KEY = 4, VERS_CONTENTS = sLN4 == "" ? "  " : sLN4 });
                        // Short tables are padded with two-space rows up to key 61. For example,
                        // 10 rows get keys 11 to 61 added, giving 61 in total. A table that
                        // already has 61 or more rows is left as it is.
                        if (CII_VERS_TBLs.Count() < 61)
                        {
                            keyIDX = CII_VERS_TBLs.Count() + 1;
                            for (int idx = keyIDX; idx <= 61; idx++)
                            {
                                CII_VERS_TBLs.Add(new CII_VERS_TBL());
                                var lastVERS = CII_VERS_TBLs.Last();
                                lastVERS.VERS_LN_KEY = idx;
                                lastVERS.VERS_CONTENTS = new string(' ', 2);
                            }
                        }
                    }
                    break;

                default:
                    // Here the stored table is replaced outright: 61 rows, with the version string
                    // in row 1, the title in row 3 and two spaces everywhere else. Row 3 is blank
                    // when JOBNO equals "POLARIS".
                    CII_VERS_TBLs.Clear();
                    for (int idx = 1; idx <= 61; idx++)
                    {
                        CII_VERS_TBLs.Add(new CII_VERS_TBL());
                        var lastVERS = CII_VERS_TBLs.Last();
                        lastVERS.VERS_LN_KEY = idx;
                        string CONTENTS = "";
                        if (lastVERS.VERS_LN_KEY == 1) // Row 1
                            CONTENTS = sLN1;
                        else if (lastVERS.VERS_LN_KEY == 3) // Row 3
                        {
                            CONTENTS = "   Made by S-Gen# Version " + version + " (Licensed to " + MyLicense.Company.ToString() + ")";
                            if (JOBNO == "POLARIS")
                                CONTENTS = "";
                        }
                        else
                            CONTENTS = new string(' ', 2);
                        lastVERS.VERS_CONTENTS = CONTENTS;
                    }
                    break;
            }
            // The header is padded to a width of 11. "#$ VERSION" is 10 characters long, so one
            // space is added.
            outFile.WriteLine("#$ VERSION" + new string(' ', 11 - "#$ VERSION".Length));

            // After either branch the keys are unique, so sorting by key writes rows 1, 2, 3 and
            // so on in order.
            IEnumerable<Tuple<int, string>> vERS_TBLs = CII_VERS_TBLs.OrderBy(x => x.VERS_LN_KEY).Select(x => Tuple.Create(x.VERS_LN_KEY, x.VERS_CONTENTS));
            foreach (Tuple<int, string> vERS in vERS_TBLs)
            {
                string LINE = vERS.Item2;
                // Row 4 holds the reference node line unless the source is a CII file. If no element
                // qualifies, the stored row 4 text is written unchanged.
                if (vERS.Item1 == 4 && SourceFileType != FileTypes.CII)
                {
                    // The reference node is the from-node of the lowest-numbered element whose
                    // node has a node mapping and coordinates for its mapped new node. NODE prints
                    // the original node, but the coordinates come from the mapped node.
                    var c_EL_TBL = CII_EL_TBLs.Where(x => x.EL_FROM > 0).Join(REF_NODEMAPP_TBLs, x => x.EL_FROM, xx => xx.NODE_OLD, (x, xx) => new { c_EL_TBL = x, c_REF_NODEMAPP_TBL = xx }).Join(CII_COOR_TBLs, xx => xx.c_REF_NODEMAPP_TBL.NODE_NEW, xxx => xxx.COOR_NODE, (xx, xxx) => new { xx.c_EL_TBL, c_COOR_TBL = xxx }).OrderBy(x => x.c_EL_TBL.EL_ID).Select(x => new { NODE_NEW = x.c_EL_TBL.EL_FROM, x.c_COOR_TBL.COOR_X, x.c_COOR_TBL.COOR_Y, x.c_COOR_TBL.COOR_Z, x.c_COOR_TBL.COOR_UNIT_L }).FirstOrDefault();
                    if (c_EL_TBL != null)
                    {
                        // NORTH_DIR decides how model axes map to east and north. Elevation is
                        // always taken from COOR_Y.
                        var NORTH_DIR = config_SGen.NORTH_DIR;
                        string c_UNITS = "";
                        // The unit match ignores case, so "MM" and "mm." both count as
                        // millimetres. Any other unit, including an empty one, is written as
                        // inches.
                        switch (c_EL_TBL.COOR_UNIT_L.ToUpper())
                        {
                            case "MM":
                            case "MM.":
                                c_UNITS = " MM";
                                switch (NORTH_DIR)
                                {
                                    // With north on -Z, east is X and north is -Z. For example,
                                    // node 10 at X=1000, Y=500, Z=2000 gives "
                                    // NORTH=-Z;NODE=10;E=1000 MM;N=-2000 MM;EL=500 MM".
                                    case "-Z":
                                        LINE = new string(' ', 3) + "NORTH=" + NORTH_DIR + ";NODE=" + c_EL_TBL.NODE_NEW + ";E=" + (c_EL_TBL.COOR_X).ToString("0") + c_UNITS + ";N=" + (-c_EL_TBL.COOR_Z).ToString("0") + c_UNITS + ";EL=" + (c_EL_TBL.COOR_Y).ToString("0") + c_UNITS;
                                        outFile.WriteLine(LINE);
                                        break;
                                    // For any other NORTH_DIR, east is -Z and north is -X.
                                    // Millimetre values are rounded to whole numbers.
                                    default:
                                        LINE = new string(' ', 3) + "NORTH=" + NORTH_DIR + ";NODE=" + c_EL_TBL.NODE_NEW + ";E=" + (-c_EL_TBL.COOR_Z).ToString("0") + c_UNITS + ";N=" + (-c_EL_TBL.COOR_X).ToString("0") + c_UNITS + ";EL=" + (c_EL_TBL.COOR_Y).ToString("0") + c_UNITS;
                                        outFile.WriteLine(LINE);
                                        break;
                                }
                                break;

                            default:
                                // Inch coordinates keep two decimals, so X=12.345 prints as 12.35,
                                // but the axis mapping is the same as for millimetres.
                                c_UNITS = " INCH";
                                switch (NORTH_DIR)
                                {
                                    case "-Z":
                                        LINE = new string(' ', 3) + "NORTH=" + NORTH_DIR + ";NODE=" + c_EL_TBL.NODE_NEW + ";E=" + (c_EL_TBL.COOR_X).ToString("0.00") + c_UNITS + ";N=" + (-c_EL_TBL.COOR_Z).ToString("0.00") + c_UNITS + ";EL=" + (c_EL_TBL.COOR_Y).ToString("0.00") + c_UNITS;
                                        outFile.WriteLine(LINE);
                                        break;

                                    default:
                                        LINE = new string(' ', 3) + "NORTH=" + NORTH_DIR + ";NODE=" + c_EL_TBL.NODE_NEW + ";E=" + (-c_EL_TBL.COOR_Z).ToString("0.00") + c_UNITS + ";N=" + (-c_EL_TBL.COOR_X).ToString("0.00") + c_UNITS + ";EL=" + (c_EL_TBL.COOR_Y).ToString("0.00") + c_UNITS;
                                        outFile.WriteLine(LINE);
                                        break;
                                }
                                break;
                        }
                    }
                    else
                    {
                        outFile.WriteLine(LINE);
                    }
                }
                else
                {
                    // Every row other than row 4, and row 4 itself when the source is a CII file,
                    // is written exactly as stored.
                    outFile.WriteLine(LINE);
                }
            }
        }

    }
}

/*
 * Loads steel members (columns and beams) from CSV or xlsx tables into a caller-owned list, maps
 * their east, north and elevation coordinates into the model X, Y, Z frame, and uses the members
 * to describe pipe loads. Each reader clears the list, fills it row by row and then links
 * horizontal beams to the columns found at both of their ends. The xlsx readers can also rebuild
 * module boxes from the members' Module values; those boxes are padded and then stretched to meet
 * nearby neighbours. The geometry helpers (plan crossing, point distance, box overlap) feed
 * UpdateSteelDataforLoadTable, which writes the nearest beam and column names, with offset text,
 * into load rows. The static NorthDir field is shared by every instance, so changing it changes
 * every derived coordinate at once.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;


namespace RalleTro.Steel
{
    /// <summary>
    /// One straight member given by two end points in east, north and elevation. Its section
    /// dimensions and member type letter come from parsing Size. The X/Y/Z properties derive model
    /// coordinates from these raw values on each read, so nothing derived is cached.
    /// </summary>
    public class StrSteel
    {
        public string Name { get; set; } = "";
        /// <summary>
        /// Set by the readers to the name of a column whose first-end plan position exactly equals
        /// this horizontal beam's first end. Members that are not linked keep "".
        /// </summary>
        public string ColName1 { get; set; } = ""; // beam name only

        /// <summary>
        /// Set in the same way from a column whose second-end plan position equals this beam's
        /// second end.
        /// </summary>
        public string ColName2 { get; set; } = ""; // beam name only
        /// <summary>
        /// Starts as "W". The Size setter replaces it only when the new size begins with a
        /// non-digit, so a later all-numeric size keeps whatever letter was set before.
        /// </summary>
        private string mType = "W";
        public string MType { get { return mType; } }
        /// <summary>
        /// The grouping key that Create_ModuleDefintTablesPerColumns uses to build one box per
        /// distinct value. "" means the member has no module.
        /// </summary>
        public string Module { get; set; } = "";

        /// <summary>
        /// True, with the list in message, when any steel has no usable section: an empty size or
        /// one whose dimensions do not read as positive numbers.
        /// </summary>
        public static bool ReturnMesaageifAnyNotDefinedStrSteel(List<StrSteel> strSteels, ref string message)
        {
            // The negated comparisons flag zero, negative values and any value that does not
            // compare greater than zero. This means a size whose text failed to parse is caught as
            // well as an empty one.
            var notDefined = strSteels.Where(r => string.IsNullOrWhiteSpace(r.Size) || !(r.EastLen > 0) || !(r.NorthLen > 0)).ToList();
            if (notDefined.Count == 0) return false;
            // The message is written only on the true path; when every section is defined, the
            // caller's message is left as it was.
            message = "The sections of these steels are not defined:\r\n" + string.Join("\r\n", notDefined.Select(r => $"{r.Name} ({r.Size})"));
            return true;
        }
        /// <summary>Member number of the source model (STAAD), 0 when the member comes from a table.</summary>
        public int ID { get; set; } = 0;
        /// <summary>Rotation of the section about the member axis (STAAD BETA angle), in degrees.</summary>
        public double BetaDeg { get; set; } = 0;
        /// <summary>
        /// The raw table coordinates. The xlsx readers reorder the ends before storing them, and
        /// the HW reader lowers horizontal members to the section centre.
        /// </summary>
        public double East1 { get; set; } = 0;
        public double East2 { get; set; } = 0;
        public double North1 { get; set; } = 0;
        public double North2 { get; set; } = 0;
        public double Elev1 { get; set; } = 0;
        public double Elev2 { get; set; } = 0;
        private string size = "";
        /// <summary>
        /// Setting Size is the only way EastLen, NorthLen and MType change. A leading non-digit
        /// becomes the type letter and is removed, and the rest is split at "X". For example,
        /// "H300X150" gives MType "H", EastLen 300 and NorthLen 150. An all-numeric "300X150" gives
        /// the same lengths and leaves MType unchanged. Any type other than "L" needs at least two
        /// parts after the split.
        /// </summary>
        public string Size { get { return size; } set { size = value; string v1 = size; string sType = "";
                if (!size.Left(1).IsNumeric()) { sType = size.Left(1); mType = sType; v1 = size.Right(size.Length - 1); }
                string[] v = v1.Split2("X");

                switch (sType)
                {
                    // An "L" section uses its first leg for both lengths, so "L75X75X6" gives 75
                    // by 75 and the thickness part is ignored.
                    case "L": eastLen = v[0].ToDouble(); northLen = v[0].ToDouble(); break;
                    default: eastLen = v[0].ToDouble(); northLen = v[1].ToDouble(); break;
                }

            } }
        /// <summary>
        /// Written only by the Size setter. FlangeWidth, EL_TOS and IsInside read it directly.
        /// </summary>
        private double eastLen = 0;
        public double EastLen { get { return eastLen; } }
        private double northLen = 0;
        public double NorthLen { get { return northLen; } }

        /// <summary>
        /// Shared by all instances and read by every X/Z property. With "-X", north points along -X
        /// and east along -Z; any other value puts east on +X and north on -Z.
        /// UpdateSteelDataforLoadTable tests for "-Z" explicitly and treats every other value like
        /// "-X".
        /// </summary>
        public static string NorthDir = "-X";
        /// <summary>
        /// Example: with NorthDir "-X" and North1 = 5000, X1 is -5000. With the other setting and
        /// East1 = 2000, X1 is 2000.
        /// </summary>
        public double X1 { get { if (NorthDir == "-X") return -North1; else return East1; } }
        public double X2 { get { if (NorthDir == "-X") return -North2; else return East2; } }

        /// <summary>
        /// The same value shifted by CII_COOR_TBL.Shift_X. The unshifted X1/X2 are what the
        /// distance and crossing helpers in this class use.
        /// </summary>
        public double X91 { get { if (NorthDir == "-X") return -North1 + CII_COOR_TBL.Shift_X; else return East1 + CII_COOR_TBL.Shift_X; } }

        public double X92 { get { if (NorthDir == "-X") return -North2 + CII_COOR_TBL.Shift_X; else return East2 + CII_COOR_TBL.Shift_X; } }


        /// <summary>
        /// Example: with NorthDir "-X" and East1 = 2000, Z1 is -2000. Otherwise North1 = 3000 gives
        /// Z1 = -3000.
        /// </summary>
        public double Z1 { get { if (NorthDir == "-X") return -East1; else return -North1; } }
        public double Z2 { get { if (NorthDir == "-X") return -East2; else return -North2; } }

        public double Z91 { get { if (NorthDir == "-X") return -East1 + CII_COOR_TBL.Shift_Z; else return -North1 + CII_COOR_TBL.Shift_Z; } }
        public double Z92 { get { if (NorthDir == "-X") return -East2 + CII_COOR_TBL.Shift_Z; else return -North2 + CII_COOR_TBL.Shift_Z; } }

        /// <summary>
        /// Elevation maps straight to Y in both orientations; only the shifted form adds
        /// CII_COOR_TBL.Shift_Y.
        /// </summary>
        public double Y1 { get { return Elev1; } }
        public double Y91 { get { return Elev1 + CII_COOR_TBL.Shift_Y; } }
        public double Y2 { get { return Elev2; } }
        public double Y92 { get { return Elev2 + CII_COOR_TBL.Shift_Y; } }

        /// <summary>
        /// A unit vector from end 1 to end 2 in the model frame. For a zero-length member, WPF's
        /// Normalize leaves NaN components, so both IsColumn and IsHoriBeam then read false.
        /// </summary>
        public Vector3D VDir
        {
            get
            {
                var vVector = new Vector3D(X2 - X1, Y2 - Y1, Z2 - Z1);
                vVector.Normalize();
                return vVector;
            }
        }
        /// <summary>
        /// A vertical component above 0.99 in magnitude means the member is within about 8 degrees
        /// of vertical. Because the absolute value is used, a column drawn top-down still counts.
        /// </summary>
        public bool IsColumn
        {
            get
            {
                if (VDir.Y.Abs() > 0.99) return true;
                else return false;
            }
        }
        /// <summary>
        /// A vertical component below 0.01 means the member is within about 0.6 degrees of level.
        /// Members between the column and beam thresholds, such as braces, are neither.
        /// </summary>
        public bool IsHoriBeam
        {
            get
            {
                if (VDir.Y.Abs() < 0.01) return true;
                else return false;
            }
        }

        /// <summary>
        /// Width across the flange: the smaller section dimension, as IsInside takes it across a
        /// beam. "H300X150" gives 150; an "L" gives its leg.
        /// </summary>
        public double FlangeWidth => Math.Min(EastLen, NorthLen);

        /// <summary>
        /// For a pipe element from pt1 to pt2 (model frame, unshifted, as X1/Z1 here): the distance
        /// along the element from pt1 to where it crosses over this horizontal beam in plan, when
        /// the element there lies at or above the top of steel within the beam search distance of
        /// UpdateSteelDataforLoadTable (300 mm or 12 in). -1 when it does not rest on this beam: the
        /// steel is no horizontal beam, the element is parallel to it or vertical, the crossing lies
        /// off either member, or the element runs below or too high above the steel.
        /// </summary>
        public double GetDistanceFromPT1ForNewSupport(Point3D pt1, Point3D pt2)
        {
            // The vertical tolerance between the element and the top of steel: 300 in millimetre
            // mode, 12 otherwise. It matches the beam search radius used for load rows.
            double lenLimit = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 300 : 12;
            if (!IsHoriBeam) return -1;
            // pt1 + t*(pt2-pt1) = (X1,Z1) + s*((X2,Z2)-(X1,Z1)) in plan, solved by 2D cross products.
            double dx = pt2.X - pt1.X, dz = pt2.Z - pt1.Z;
            double bx = X2 - X1, bz = Z2 - Z1;
            // This is the plan cross product of the element and beam directions. Near zero it
            // means they are parallel, or the element is vertical (dx = dz = 0), and then they
            // have no single crossing.
            double den = dx * bz - dz * bx;
            if (Math.Abs(den) < 1e-9) return -1;
            double wx = X1 - pt1.X, wz = Z1 - pt1.Z;
            // t is the fraction along the element and s the fraction along the beam. Example:
            // element (0,y,-500) to (0,y,500) and beam X from -1000 to 1000 at Z 0 give den =
            // -2e6, wx = -1000, wz = 500, t = 0.5 and s = 0.5. The crossing is halfway along both.
            double t = (wx * bz - wz * bx) / den;
            double s = (wx * dz - wz * dx) / den;
            // Fractions outside 0..1 place the crossing beyond an end of the element or of the
            // beam. Endpoints exactly on the beam are accepted.
            if (t < 0 || t > 1 || s < 0 || s > 1) return -1;
            // This is the element height at the crossing minus the beam's top of steel. In
            // millimetres, an element 100 above the top gives 100 and is kept; one 400 above, or
            // any amount below, returns -1.
            double gap = pt1.Y + t * (pt2.Y - pt1.Y) - EL_TOS;
            if (gap < 0 || gap > lenLimit) return -1;
            // This is a 3D length along the element, so on a sloped element it includes the rise.
            // In the example above, t = 0.5 on a level 1000-long element returns 500.
            return t * (pt2 - pt1).Length;
        }

        /// <summary>
        /// A horizontal beam's stored elevation is treated as the section centre, and half the
        /// larger dimension is added. Elev1 = 9850 with H300X150 gives 10000. The HW reader
        /// subtracts the same half depth, so this returns the table value there. For other members
        /// it returns the higher end.
        /// </summary>
        public double EL_TOS//Height top of hbeam
        {
            get
            {
                if (IsHoriBeam)
                    return Elev1 + 0.5 * Math.Max(NorthLen, EastLen);
                else return Math.Max(Elev1, Elev2);
            }
        }

        /// <summary>
        /// Shows a file-open dialog seeded from the current path. The path is cleared before the
        /// dialog opens, so a cancel returns false with path_ColumnTable set to "".
        /// </summary>
        public static bool GetSteelDataFilePath(ref string path_ColumnTable)
        {
            string sFileName = "";
            if (path_ColumnTable != "") sFileName = Path.GetFileName(path_ColumnTable);
            OpenFileDialog openFileDialog = new OpenFileDialog();
            var filters = new List<string>();
            filters.Add("Structural Steel Table (*.xlsx)|*.xlsx");
            // The second filter is added when the current file name starts with "HW_" or the
            // licence matches a particular company. Both filters accept *.xlsx, so they differ
            // only in their label.
            if (sFileName.StartsWith("HW_") || MyLicense.Company == Companies.한화E_C)
            {
                filters.Add("ELMEBEX Str. Table (HW_*.xlsx)|*.xlsx");
            }
            openFileDialog.Filter = String.Join("|", filters);
            if (sFileName.StartsWith("HW_") || MyLicense.Company == Companies.한화E_C)
            {
                // FilterIndex is 1-based, so 2 preselects the added entry.
                openFileDialog.FilterIndex = 2;
            }
            openFileDialog.InitialDirectory = path_ColumnTable.ReturnDefaultFolderifNotExists();
            // Resetting here is what makes a cancelled dialog report an empty path.
            path_ColumnTable = "";
            if (openFileDialog.ShowDialog() == true)
            {
                path_ColumnTable = openFileDialog.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the first top-level .xlsx file whose upper-cased name starts with "_STEELS",
        /// always using the default layout even if the name also matches the HW rule. When no file
        /// matches, the lists and errMsg are left untouched.
        /// </summary>
        public static void ReadSteelDefineTablefromFolder(String fldName, List<StrSteel> strSteels,List<ModuleDefineTable> moduleDefineTables, ref string errMsg)
        {
            var file1 = Directory.GetFiles(fldName, "*", SearchOption.TopDirectoryOnly)
                    .Select(r => new { FName = Path.GetFileName(r).ToUpper(), FPath = r })
                    .Where(r => Path.GetExtension(r.FName).ToUpper() == ".XLSX" && r.FName.StartsWith("_STEELS")).FirstOrDefault();
            if (file1 != null)
            {
                if (MyFunctions.IsFileExistsAndInUsebyOther(file1.FPath) == true)
                {
                    // When the file is locked, errMsg is set and the lists are not cleared or
                    // read.
                    errMsg = "Steel Table, [" + Path.GetFileName(file1.FPath) + "] is being used by another program.\r\nPlease try again after closing it.";
                }
                else ReadSteelDefineTable_XLS_Default(file1.FPath, strSteels, moduleDefineTables);
            }
        }

        /// <summary>
        /// Chooses the reader by extension and, for xlsx, by an "HW_" name prefix. It returns false
        /// for a missing file, a locked file (after warning the user), an unknown extension, or a
        /// read that yields no members.
        /// </summary>
        public static bool ReadSteelDefineTable(string path_SteelTable, List<StrSteel> strColumns, List<ModuleDefineTable> moduleDefineTables)
        {
            if (!File.Exists(path_SteelTable)) return false;
            if (MyFunctions.IsFileExistsAndInUsebyOther(path_SteelTable) == true)
            {
                MessageBox.Show("Selected file is being used by other program.\r\nPlease try again after closing it.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            string filename = Path.GetFileName(path_SteelTable).ToUpper();
            switch (Path.GetExtension(path_SteelTable).ToUpper())
            {
                case ".CSV": ReadSteelDefineTable_CSV(path_SteelTable, strColumns, moduleDefineTables); break;
                case ".XLSX":
                    // filename is already upper-cased, so "hw_plant.xlsx" also takes the HW
                    // layout.
                    if (filename.ToUpper().StartsWith("HW_"))
                    {
                        ReadSteelDefineTable_XLS_HW(path_SteelTable, strColumns, moduleDefineTables);
                    }
                    else ReadSteelDefineTable_XLS_Default(path_SteelTable, strColumns, moduleDefineTables);
                        break;
                default: return false;
            }
            // The xlsx readers create a module box named "" when some members have a module and
            // others do not. That entry is removed only here, after it has taken part in the
            // snapping passes.
            if (moduleDefineTables != null)
            {
             
                moduleDefineTables.RemoveAll(r => r.Name == "");
            }
            // For CSV input, moduleDefineTables is not rebuilt, so the caller's earlier entries
            // remain apart from any with an empty name.
            if (strColumns.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// The first line is the header and each later line is one member. Columns are found by
        /// header text up to its first "(", so a unit suffix such as EAST(FT) still matches. MODULE
        /// is the only optional column.
        /// </summary>
        public static void ReadSteelDefineTable_CSV(string path_columnTable, List<StrSteel> strSteels, List<ModuleDefineTable> moduleDefineTables)
        {

            strSteels.Clear();

            string[] rows = File.ReadAllLines(path_columnTable);
            int r1 = -1, cName = -1, cElevFr = -1, cNorthFr = -1, cEastFr = -1, cElevTo = -1, cE_Len = -1, cN_Len = -1, cModule=-1;
            // Only the EAST header sets feet mode. In that mode every coordinate is multiplied by
            // 12, so 10.5 becomes 126.
            bool isFoot = false;
            foreach (string row in rows)
            {
                r1++;
                if (r1 == 0)
                {
                    string[] cols = row.Split(',');
                    for (int c1 = 0; c1 < cols.Length; c1++)
                    {
                        switch (cols[c1].ToUpper().Trim().Split2("(").First())
                        {
                            case "NAME":
                                cName = c1; break;
                            case "EAST":
                                cEastFr = c1;
                                if (cols[c1].ToUpper().Trim().Contains("(FT)")) isFoot = true;
                                break;
                            case "NORTH":
                                cNorthFr = c1;
                                break;
                            case "ELEV1":
                                cElevFr = c1;
                                break;
                            case "ELEV2":
                                cElevTo = c1;
                                break;
                            case "EAST LEN.": case "EASTLEN.": case "EAST_LEN.": case "EAST_LEN": case "EAST LEN":
                                cE_Len = c1; break;
                            case "NORTH LEN.": case "NORTHLEN.": case "NORTH_LEN.": case "NORTH_LEN": case "NORTH LEN":
                                cN_Len = c1; break;
                            case "MODULE":
                                cModule = c1; break;
                        }
                    }
                }
                else if (r1 > 0)
                {
                    string[] cols = row.Split(',');
                    // If any required header is missing, every data row clears the list again, so
                    // the reader ends with no members rather than a partial set.
                    if (cName != -1 && cEastFr != -1 && cNorthFr != -1 && cElevFr != -1 && cElevTo != -1 && cE_Len != -1 && cN_Len != -1)
                    {
                        // Direction letters are stripped from the values, and "W" or "S" makes a
                        // value negative.
                        string strEast = (cols[cEastFr].Contains("W") ? "-" : "") + cols[cEastFr].Replace("E", "").Replace("W", "").Trim();
                        string strNorth = (cols[cNorthFr].Contains("S") ? "-" : "") + cols[cNorthFr].Replace("N", "").Replace("S", "").Trim();
                        // A "U" marker is removed from elevations; what remains must be numeric or
                        // the row is skipped.
                        string strElev1 = cols[cElevFr].Replace("U", "");
                        string strElev2 = cols[cElevTo].Replace("U", "");
                        // The size is rebuilt as "EAST LEN X NORTH LEN". The values 300 and 150
                        // give "300X150", which begins with a digit, so MType keeps "W".
                        string strSize = (cols[cE_Len] + "X" + cols[cN_Len]).Trim();
                        // Rows with any non-numeric coordinate are dropped without notice.
                        if (strEast.IsNumeric() && strNorth.IsNumeric() && strElev1.IsNumeric() && strElev2.IsNumeric())
                        {
                            // Both ends share one east and north value and only the elevations
                            // differ, so each CSV row is a vertical member. If Elev1 equals Elev2,
                            // it has zero length. Ends are not reordered here.
                            strSteels.Add(new StrSteel
                            {
                                Name = cols[cName],
                                East1 = strEast.ToDouble() * (isFoot ? 12 : 1),
                                North1 = strNorth.ToDouble() * (isFoot ? 12 : 1),
                                Elev1 = strElev1.ToDouble() * (isFoot ? 12 : 1),
                                East2 = strEast.ToDouble() * (isFoot ? 12 : 1),
                                North2 = strNorth.ToDouble() * (isFoot ? 12 : 1),
                                Elev2 = strElev2.ToDouble() * (isFoot ? 12 : 1),
                                Size = strSize
                            });
                            // The module is set after adding, on the member just appended.
                            if (cModule!=-1) strSteels.Last().Module = cols[cModule];
                        }
                    }
                    else
                    {
                        strSteels.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Opens read-only. A single-sheet workbook uses its only sheet; otherwise it needs a sheet
        /// named exactly "Steels". With neither, it returns with the member list cleared and the
        /// module tables unchanged. Module boxes are built from ZONE values first, because the
        /// optional "Plans" sheet then looks them up by name.
        /// </summary>
        public static void ReadSteelDefineTable_XLS_HW(string path_SteelTable, List<StrSteel> strSteels, List<ModuleDefineTable> moduleDefineTables)
        { 
            strSteels.Clear();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path_SteelTable, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;
                WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();
                Worksheet sheet = null;
                if (workbookPart.Workbook.Sheets.Count() == 1)
                {
                    sheet = worksheetPart.Worksheet;
                }
                else
                {
                    string relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Steels"))?.Id;
                    if (relationshipId != null)
                    {
                        sheet = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                    }
                }
                // No usable sheet means no members. Create_ModuleDefintTablesPerColumns is skipped
                // as well, so earlier module tables survive.
                if (sheet == null) return;
                ReadSteelData_HW(workbookPart, sheet, strSteels);
                // This must run before ReadPlanData_HW, because that method only appends levels to
                // tables that already exist.
                Create_ModuleDefintTablesPerColumns(strSteels, moduleDefineTables);
                if (moduleDefineTables != null)
                {
                    worksheetPart = workbookPart.WorksheetParts.First();              
                    // The "Plans" sheet is optional. Without it, the module tables keep only their
                    // boxes and get no levels.
                    string relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Plans"))?.Id;
                    if (relationshipId != null)
                    {
                        sheet = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                        ReadPlanData_HW(workbookPart, sheet, moduleDefineTables);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same sheet choice as the HW reader, but with the default column layout and no
        /// "Plans" sheet.
        /// </summary>
        public static void ReadSteelDefineTable_XLS_Default(string path_SteelTable, List<StrSteel> strSteels, List<ModuleDefineTable> moduleDefineTables)
        {
            strSteels.Clear();
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path_SteelTable, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;
                WorksheetPart worksheetPart = workbookPart.WorksheetParts.First();
                Worksheet sheet = null;
                if (workbookPart.Workbook.Sheets.Count() == 1)
                {
                    sheet = worksheetPart.Worksheet;
                }
                else
                {
                    string relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Steels"))?.Id;
                    if (relationshipId != null)
                    {
                        sheet = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                    }
                }
                if (sheet == null) return;
                ReadSteelData_Default(workbookPart, sheet, strSteels);
                Create_ModuleDefintTablesPerColumns(strSteels, moduleDefineTables);
            }
        }

        /// <summary>
        /// Headers are trimmed and compared case-insensitively. NAME, EAST or EAST1, NORTH or
        /// NORTH1, ELEV1, ELEV2 and SIZE are required. If EAST2 or NORTH2 is absent, end 2 reuses
        /// end 1's plan position, which makes every row a vertical member.
        /// </summary>
        private static void ReadSteelData_Default(WorkbookPart workbookPart, Worksheet sheet, List<StrSteel> strSteels)
        {
            IEnumerable<Row> rows = sheet.Descendants<Row>();

            string[,] arrCell;
            // If the sheet cannot be turned into a cell grid, the list stays cleared.
            if (!MyExcel.ReturnCellValues(workbookPart, sheet, out arrCell)) return;
            int c_Name = -1, iStrSteel_mod = -1,
                c_East1 = -1, c_North1 = -1, c_Elev1 = -1, c_East2 = -1, c_North2 = -1, c_Elev2 = -1,
                c_Size = -1;
            for (int r1 = 0; r1 < arrCell.GetLength(0); r1++)
            {
                if (r1 == 0)
                {
                    for (int c1 = 0; c1 < arrCell.GetLength(1); c1++)
                    {
                        switch (arrCell[r1, c1].Trim().ToUpper())
                        {
                            case "NAME":
                                c_Name = c1; break;
                            case "MODULE":
                                iStrSteel_mod = c1; break;
                            case "EAST": case "EAST1":
                                c_East1 = c1; break;
                            case "NORTH": case "NORTH1":
                                c_North1 = c1; break;
                            case "ELEV1":
                                c_Elev1 = c1; break;
                            case "EAST2":
                                c_East2 = c1; break;
                            case "NORTH2":
                                c_North2 = c1; break;
                            case "ELEV2":
                                c_Elev2 = c1; break;
                            case "SIZE":
                                c_Size = c1; break;
                        }
                    }
                }
                else if (r1 > 0)
                {
                    // As in the CSV reader, a missing required header clears the list on every
                    // data row, so no members survive.
                    if (c_Name != -1 && c_East1 != -1 && c_North1 != -1  && c_Elev1 != -1 && c_Elev2 != -1 && c_Size != -1)
                    {
                        // "=" is removed from names and a "mm" suffix from numbers, so cell text
                        // such as "1500mm" parses as 1500.
                        string strName = arrCell[r1, c_Name].Replace("=", "");
                        string strMod = iStrSteel_mod == -1 ? "" : arrCell[r1, iStrSteel_mod];
                        string strEast1 = arrCell[r1, c_East1].Replace("mm", "");
                        string strNorth1 = arrCell[r1, c_North1].Replace("mm", "");
                        string strElevFr = arrCell[r1, c_Elev1].Replace("mm", "");
                        string strEast2 = c_East2 == -1 ? strEast1 : arrCell[r1, c_East2].Replace("mm", "");
                        string strNorth2 = c_North2 == -1 ? strNorth1 : arrCell[r1, c_North2].Replace("mm", "");
                        string strElevTo = arrCell[r1, c_Elev2].Replace("mm", "");
                        string strSize = arrCell[r1, c_Size].Trim().ToUpper();
                        if (strEast1.IsNumeric() && strNorth1.IsNumeric() && strEast2.IsNumeric() && strNorth2.IsNumeric() && strElevFr.IsNumeric() && strElevTo.IsNumeric())
                        {
                            double East1 = strEast1.ToDouble();
                            double North1 = strNorth1.ToDouble();
                            double East2 = strEast2.ToDouble();
                            double North2 = strNorth2.ToDouble();
                            double Elev1 = strElevFr.ToDouble();
                            double Elev2 = strElevTo.ToDouble();
                            // This vector is in the east, north, elevation frame, so its Z is the
                            // elevation component, not the model Z.
                            var vVec = new Vector3D(East2 - East1, North2 - North1, Elev2 - Elev1);
                            vVec.Normalize();
                            // A member pointing mostly downward (within about 8 degrees of
                            // straight down) gets only its elevations swapped, so Elev1 becomes
                            // the lower one. For example, 12000 to 0 becomes 0 to 12000. Its plan
                            // positions stay as given.
                            if (vVec.Z < -0.99)
                            {
                                var elev_temp = Elev1;
                                Elev1 = Elev2;
                                Elev2 = elev_temp;
                            }
                            else
                            {
                                // For the rest, end 1 is made to lie west or south of end 2 by
                                // swapping whole ends. East 5000 to 0 becomes 0 to 5000. A member
                                // running south-east in plan is swapped too, so one of its axes
                                // still runs from high to low.
                                if (East1 > East2 || North1 > North2)
                                {
                                    var north_temp = North1;
                                    North1 = North2;
                                    North2 = north_temp;

                                    var east_temp = East1;
                                    East1 = East2;
                                    East2 = east_temp;

                                    var elev_temp = Elev1;
                                    Elev1 = Elev2;
                                    Elev2 = elev_temp;
                                }
                            }

                            strSteels.Add(new StrSteel
                            {
                                Name = strName,
                                East1 = East1,
                                North1 = North1,
                                Elev1 = Elev1,
                                East2 = East2,
                                North2 = North2,
                                Elev2 = Elev2,
                                Size = strSize,
                                Module = strMod
                            });
                        }
                    }
                    else
                    {
                        strSteels.Clear();
                    }
                }
            }
            // Links horizontal beams to columns by exact equality of plan coordinates: the beam's
            // end 1 against a column's end 1, and its end 2 against a column's end 2. Any tiny
            // offset breaks the link. If several columns share a point, the beam is matched more
            // than once and the last pair wins.
            if (strSteels.Count() > 0)//COL1, COL2
            {
                var v1 = strSteels.Where(r => r.IsHoriBeam).Join(strSteels.Where(r => r.IsColumn),
                    r1 => new { East = r1.East1, North = r1.North1 },
                r2 => new { East = r2.East1, North = r2.North1 },
                (r1, r2) => new { r1, r2 })
                    .Join(strSteels.Where(r => r.IsColumn),
                r3 => new { East = r3.r1.East2, North = r3.r1.North2 },
                r4 => new { East = r4.East2, North = r4.North2 },
                (r3, r4) => new { strSteel = r3.r1, Name1 = r3.r2.Name, Name2 = r4.Name });

                foreach (var r1 in v1)
                {
                    r1.strSteel.ColName1 = r1.Name1;
                    r1.strSteel.ColName2 = r1.Name2;
                }
            }
        }

        /// <summary>
        /// Headers must match exactly (upper case, no trimming). FROM and TO X, Y, Z are read as
        /// east, north and elevation, and all six are required together with SCTN NAME and SIZE.
        /// SITE, STRU, TYPE, SPREF and LENGTH are recognised but not read.
        /// </summary>
        private static void ReadSteelData_HW(WorkbookPart workbookPart, Worksheet sheet, List<StrSteel> strSteels)
        {
            IEnumerable<Row> rows = sheet.Descendants<Row>();

            string[,] arrCell;
            if (!MyExcel.ReturnCellValues(workbookPart, sheet, out arrCell)) return;
            int c_Name = -1, c_East1 = -1, c_North1 = -1, c_Elev1 = -1, c_East2 = -1, c_North2 = -1, c_Elev2 = -1, c_Size = -1, c_ZONE=-1;
            for (int r1 = 0; r1 < arrCell.GetLength(0); r1++)
            {
                if (r1 == 0)
                {
                    for (int c1 = 0; c1 < arrCell.GetLength(1); c1++)
                    {
                        switch (arrCell[r1, c1])
                        {
                            case "SITE": break;
                            case "ZONE": c_ZONE= c1; break;
                            case "STRU":break;
                            case "SCTN NAME": c_Name = c1; break;
                            case "TYPE": break;
                            case "SPREF": break;
                            case "SIZE": c_Size = c1; break;
                            case "FROM X": c_East1 = c1; break;
                            case "FROM Y": c_North1 = c1; break;
                            case "FROM Z": c_Elev1 = c1; break;
                            case "TO X": c_East2 = c1; break;
                            case "TO Y": c_North2 = c1; break;
                            case "TO Z": c_Elev2 = c1; break;
                            case "LENGTH": break;
                        }
                    }
                }
                else if (r1 > 0)
                {
                    // ZONE is not among the required headers checked here; without it members
                    // get no module.
                    if (c_Name != -1 && c_Size != -1 && c_East1 != -1 && c_North1 != -1 && c_Elev1 != -1 && c_East2 != -1 && c_North2 != -1 && c_Elev2 != -1  )
                    {
                        string strName = arrCell[r1, c_Name].Replace("=", "");
                        // The ZONE value becomes the member's Module, which later names its module
                        // box and links it to the "Plans" rows.
                        string strModule = c_ZONE != -1 ? arrCell[r1, c_ZONE] : "";
                        string strEast1 = arrCell[r1, c_East1].Replace("mm", "");
                        string strNorth1 = arrCell[r1, c_North1].Replace("mm", "");
                        string strElev1 = arrCell[r1, c_Elev1].Replace("mm", "");
                        string strEast2 = arrCell[r1, c_East2].Replace("mm", "");
                        string strNorth2 = arrCell[r1, c_North2].Replace("mm", "");
                        string strElev2 = arrCell[r1, c_Elev2].Replace("mm", "");

                        string strSize = arrCell[r1, c_Size].ToUpper();

                        if (strEast1.IsNumeric() && strNorth1.IsNumeric() && strElev1.IsNumeric() && strEast2.IsNumeric() && strNorth2.IsNumeric() && strElev2.IsNumeric())
                        {
                            double East1 = strEast1.ToDouble();
                            double North1 = strNorth1.ToDouble();
                            double Elev1 = strElev1.ToDouble();
                            double East2 = strEast2.ToDouble();
                            double North2 = strNorth2.ToDouble();
                            double Elev2 = strElev2.ToDouble();

                            var vVec = new Vector3D(East2 - East1, North2 - North1, Elev2 - Elev1);
                            vVec.Normalize();
                            // This uses the same end ordering as the default reader: a downward
                            // member has only its elevations swapped, and otherwise ends lying
                            // east or north are swapped whole.
                            if (vVec.Z < -0.99)
                            {
                                var elev_temp = Elev1;
                                Elev1 = Elev2;
                                Elev2 = elev_temp;
                            }
                            else
                            {
                                if (East1 > East2 || North1 > North2)
                                {
                                    var east_temp = East1;
                                    East1 = East2;
                                    East2 = east_temp;

                                    var north_temp = North1;
                                    North1 = North2;
                                    North2 = north_temp;

                                    var elev_temp = Elev1;
                                    Elev1 = Elev2;
                                    Elev2 = elev_temp;
                                }
                            }

                            // For level members, the table elevation is taken as the top of steel
                            // and lowered to the section centre. H300X150 at 10000 is stored as
                            // 9850, which EL_TOS turns back into 10000. Columns and sloped members
                            // keep their table elevations.
                            if (vVec.Z.Abs() < 0.01)
                            {
                                string sPreFix = "";
                                string v1 = strSize;

                                // This parses the size by the same rules as the Size setter, so
                                // the depth used here matches what EL_TOS adds back. An "L" uses
                                // its first leg for both dimensions.
                                if (!strSize.Left(1).IsNumeric()) { sPreFix = strSize.Left(1); v1 = strSize.Right(strSize.Length - 1); }
                                double dFirst;
                                double dSecond;
                                string[] v = v1.Split2("X");
                                switch (sPreFix)
                                {
                                    case "L": dFirst = v[0].ToDouble(); dSecond = v[0].ToDouble(); break;
                                    default: dFirst = v[0].ToDouble(); dSecond = v[1].ToDouble(); break;
                                }

                                Elev1 = Elev1 - 0.5 * Math.Max(dFirst, dSecond);
                                Elev2 = Elev2 - 0.5 * Math.Max(dFirst, dSecond);
                            }
                            strSteels.Add(new StrSteel
                            {
                                Name = strName,
                                East1 = East1,
                                North1 = North1,
                                Elev1 = Elev1,
                                East2 = East2,
                                North2 = North2,
                                Elev2 = Elev2,
                                Size = strSize,
                                Module = strModule
                            });
                        }
                    }
                    else
                    {
                        strSteels.Clear();
                    }
                }
            }
            // The beam-to-column linking is the same exact-coordinate join as in the default
            // reader.
            if (strSteels.Count() > 0)//COL1, COL2
            {
                var v1 = strSteels.Where(r => r.IsHoriBeam).Join(strSteels.Where(r => r.IsColumn),
                    r1 => new { East = r1.East1, North = r1.North1 },
                r2 => new { East = r2.East1, North = r2.North1 },
                (r1, r2) => new { r1, r2 })
                    .Join(strSteels.Where(r => r.IsColumn),
                r3 => new { East = r3.r1.East2, North = r3.r1.North2 },
                r4 => new { East = r4.East2, North = r4.North2 },
                (r3, r4) => new { strSteel = r3.r1, Name1 = r3.r2.Name, Name2 = r4.Name });

                foreach (var r1 in v1)
                {
                    r1.strSteel.ColName1 = r1.Name1;
                    r1.strSteel.ColName2 = r1.Name2;
                }
            }

        }

        /// <summary>
        /// Builds a grid sized by the row count and the cell count of the first row. Within each
        /// row, cells are placed in document order, not by their column reference, so a cell left
        /// out of the XML shifts later values to the left. Column A is read as the zone name and
        /// column B as a level.
        /// </summary>
        private static void ReadPlanData_HW(WorkbookPart workbookPart, Worksheet sheet, List<ModuleDefineTable> moduleDefineTables)
        {
            IEnumerable<Cell> cells = sheet.Descendants<Cell>();
            IEnumerable<Row> rows = sheet.Descendants<Row>();

            string[,] arrCells = new string[rows.Count(), rows.First().Elements<Cell>().Count()];
            int r1 = -1; int c1 = -1;
            // Shared strings are looked up by the numeric index stored in the cell. If the
            // workbook has no shared string table, those cells stay null.
            SharedStringTablePart shareTablePart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            foreach (Row row in rows)
            {
                r1++;
                foreach (Cell cell in row.Elements<Cell>())
                {
                    c1++;
                    if (cell.DataType != null)
                    {
                        if (cell.DataType.Value == CellValues.SharedString)
                        {

                            if (shareTablePart != null)
                            {
                                arrCells[r1, c1] = shareTablePart.SharedStringTable.ElementAt(cell.CellValue.Text.ToInt32()).InnerText;
                            }
                        }
                        else if (cell.DataType.Value == CellValues.Boolean)
                        {
                            // A boolean cell stores "0" or "1"; anything other than "0" is shown
                            // as TRUE.
                            switch (cell.CellValue.Text)
                            {
                                case "0":
                                    arrCells[r1, c1] = "FALSE";
                                    break;

                                default:
                                    arrCells[r1, c1] = "TRUE";
                                    break;
                            }
                        }
                        else
                        {
                            arrCells[r1, c1] = cell.CellValue.InnerText;
                        }
                    }
                    else
                    {
                        // A cell without a data type gives its raw value, or "" when it has none.
                        if (cell.CellValue != null)
                        {
                            arrCells[r1, c1] = cell.CellValue.InnerText;
                        }
                        else
                        {
                            arrCells[r1, c1] = "";
                        }
                    }
                }

                // Resetting the column counter is what makes each row start at column 0.
                c1 = -1;
            }

            // Fixed positions: column 0 holds the zone and column 1 holds the level. The loop
            // starts at row 1, which skips the header.
            int c_ZONE = 0, c_sFROM = 1;
            for (int r2 = 1; r2 < arrCells.GetLength(0); r2++)
            {
                var strModule = arrCells[r2, c_ZONE];
                if (moduleDefineTables != null)
                {
                    // Zones without a matching module table are ignored. Levels are appended each
                    // time they appear, so repeated rows leave duplicate entries in ELs.
                    var mod1 = moduleDefineTables.Where(r => r.Name == strModule).FirstOrDefault();

                    if (mod1 != null)
                    {
                        var strFrom = arrCells[r2, c_sFROM];
                        if (strFrom.IsNumeric())
                        {
                            // Non-numeric level cells are skipped; numeric ones are converted with
                            // Val.
                            mod1.ELs.Add(strFrom.Val());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the tables only when a list is given and at least one member has a Module.
        /// Otherwise the tables are untouched and the result only says whether any members exist.
        /// Each box is the plan and height extent of its module's members, padded, with extra
        /// headroom above. Nearby boxes are then stretched until their facing edges meet.
        /// </summary>
        public static bool Create_ModuleDefintTablesPerColumns(List<StrSteel> strSteels, List<ModuleDefineTable> moduleDefineTables)
        {
            if (moduleDefineTables != null && strSteels.Where(r=>!string.IsNullOrEmpty(r.Module)).Count()>0)
            {
                // This is the largest corner-to-corner plan distance for two boxes to be joined:
                // 13000 mm or 510 otherwise.
                int lenLimit1 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 13000 : 510;
                // lenLimit2 is the narrow padding on the sides across the main direction, and
                // lenLimit3 is both the wide padding and the headroom added above the highest
                // member.
                int lenLimit2 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 500 : 20;
                int lenLimit3 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 3500 : 140;
                // The tables are cleared only on this path, so an input without modules keeps the
                // caller's previous tables.
                moduleDefineTables.Clear();
                // Distinct includes "" when some members lack a module, so those members also get
                // a box of their own.
                foreach (string modName in strSteels.Select(r => r.Module).Distinct())
                {
                    var strs1 = strSteels.Where(r => r.Module == modName);
                    
                    if (strs1.Count() > 0)
                    {
                        // The box spans the smallest and largest coordinates of both ends across
                        // the module, converted to integers. Members over East 0..6000 and Elev
                        // 0..9000 give East1 0, East2 6000, EL1 0 and EL2 9000 + 3500 = 12500 in
                        // millimetre mode.
                        moduleDefineTables.Add(new ModuleDefineTable(PlotTools.NorthDir)
                        {
                            Name = modName,
                            East1 = Math.Min(strs1.Min(r => r.East1), strs1.Min(r => r.East2)).ToInt32(),
                            East2 = Math.Max(strs1.Max(r => r.East1), strs1.Max(r => r.East2)).ToInt32(),
                            North1 = Math.Min(strs1.Min(r => r.North1), strs1.Min(r => r.North2)).ToInt32(),
                            North2 = Math.Max(strs1.Max(r => r.North1), strs1.Max(r => r.North2)).ToInt32(),
                            EL1 = Math.Min(strs1.Min(r => r.Elev1), strs1.Min(r => r.Elev2)).ToInt32(),
                            EL2 = Math.Max(strs1.Max(r => r.Elev1), strs1.Max(r => r.Elev2)).ToInt32() + lenLimit3
                        });
                        // This branch reads PlotTools.NorthDir, not this class's NorthDir, so the
                        // two must agree for the padding to line up with the members. With "-X"
                        // and MainDir "X", north edges get the wide pad and east edges the narrow
                        // one. North 0..20000 becomes -3500..23500 and East 0..6000 becomes
                        // -500..6500.
                        if (PlotTools.NorthDir == "-X")
                        {
                            if (moduleDefineTables.Last().MainDir == "X")
                            {
                                moduleDefineTables.Last().North1 -= lenLimit3;
                                moduleDefineTables.Last().North2 += lenLimit3;
                                moduleDefineTables.Last().East1 -= lenLimit2;
                                moduleDefineTables.Last().East2 += lenLimit2;
                            }
                            else
                            {
                                moduleDefineTables.Last().North1 -= lenLimit2;
                                moduleDefineTables.Last().North2 += lenLimit2;
                                moduleDefineTables.Last().East1 -= lenLimit3;
                                moduleDefineTables.Last().East2 += lenLimit3;
                            }
                        }
                        else
                        {
                            // For the other orientation, the test is on MainDir "Z". The same
                            // wide-north and narrow-east padding applies, and the else branch
                            // swaps them.
                            if (moduleDefineTables.Last().MainDir == "Z")
                            {
                                moduleDefineTables.Last().North1 -= lenLimit3;
                                moduleDefineTables.Last().North2 += lenLimit3;
                                moduleDefineTables.Last().East1 -= lenLimit2;
                                moduleDefineTables.Last().East2 += lenLimit2;
                            }
                            else
                            {
                                moduleDefineTables.Last().North1 -= lenLimit2;
                                moduleDefineTables.Last().North2 += lenLimit2;
                                moduleDefineTables.Last().East1 -= lenLimit3;
                                moduleDefineTables.Last().East2 += lenLimit3;
                            }
                        }
                    }
                }

                // This pass works on east-elongated boxes. It takes the first pair where one
                // starts east of the other's end and their facing corners are under lenLimit1
                // apart, and moves both edges to the midpoint. Example: East2 10000 and East1
                // 12000 on the same North1 are 2000 apart, so both become 11000. It repeats until
                // no such pair remains.
                bool bExists;
                do
                {
                    bExists = false;
                    var v1 = moduleDefineTables.Where(r => r.East2 - r.East1 > r.North2 - r.North1).SelectMany(r1 => moduleDefineTables.Where(r => r.East2 - r.East1 > r.North2 - r.North1)
                        , (r1, r2) => new { r1, r2 })
                        .Where(a => a.r2.East1 > a.r1.East2 && MyFunctions.Dis(a.r1.East2, a.r1.North1, 0, a.r2.East1, a.r2.North1, 0) < lenLimit1)
                        .Select(a => new { modName1 = a.r1.Name, modName2 = a.r2.Name, NewEast = (0.5 * (a.r1.East2 + a.r2.East1)).ToInt32() }).FirstOrDefault();
                    // After the move the two edges are equal, so the strict comparison no longer
                    // selects that pair. Boxes are found again by name, which is unique because
                    // the names came from Distinct.
                    if (v1 != null)
                    {
                        bExists = true;
                        var q1 = moduleDefineTables.Where(r => r.Name == v1.modName1).First();
                        q1.East2 = v1.NewEast;
                        var q2 = moduleDefineTables.Where(r => r.Name == v1.modName2).First();
                        q2.East1 = v1.NewEast;
                    }
                }
                while (bExists);

                // This is the same pass along north for north-elongated boxes, comparing each
                // box's (East1, North2) corner with the other's (East1, North1). A box with equal
                // east and north extents takes part in neither pass.
                do
                {
                    bExists = false;
                    var v1 = moduleDefineTables.Where(r => r.North2 - r.North1 > r.East2 - r.East1).SelectMany(r1 => moduleDefineTables.Where(r => r.North2 - r.North1 > r.East2 - r.East1)
                        , (r1, r2) => new { r1, r2 })
                        .Where(a => a.r2.North1 > a.r1.North2 && MyFunctions.Dis(a.r1.East1, a.r1.North2, 0, a.r2.East1, a.r2.North1, 0) < lenLimit1)
                        .Select(a => new { modName1 = a.r1.Name, modName2 = a.r2.Name, NewNorth = (0.5 * (a.r1.North2 + a.r2.North1)).ToInt32() }).FirstOrDefault();
                    if (v1 != null)
                    {
                        bExists = true;
                        var q1 = moduleDefineTables.Where(r => r.Name == v1.modName1).First();
                        q1.North2 = v1.NewNorth;
                        var q2 = moduleDefineTables.Where(r => r.Name == v1.modName2).First();
                        q2.North1 = v1.NewNorth;
                    }
                }
                while (bExists);

                // Reached only after a rebuild, so true here means at least one module box exists.
                if (moduleDefineTables.Count() > 0) return true;
                else return false;
            }
            else
            {
                // Without modules, success means only that members were read.
                if (strSteels.Count() > 0) return true;
                else  return false;
            }
            
        }

        /// <summary>
        /// Builds the "Steels" sheet grid: one header row, then one row per member sorted by Name
        /// and numbered from 1. The headers match the names ReadSteelData_Default looks for, so a
        /// saved file can be read back; that reader ignores the "No" column. At least two rows are
        /// allocated so an empty list still shows a row of "-".
        /// </summary>
        private static void FillDataforStrSteelsToExcel_Default(List<StrSteel> strColumns, out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths)
        {
            int iSteel_RowMax = Math.Max(2, strColumns.Distinct().Count() + 1);
            int iSteel_ColMax = 10;
            load_data = new string[iSteel_RowMax, iSteel_ColMax];
            cell_format = new MyCellFormat[iSteel_RowMax, iSteel_ColMax];
            colWidths = new double[iSteel_ColMax];
            load_data[0, 0] = "No";
            cell_format[0, 0] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 1] = "Name";
            cell_format[0, 1] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 2] = "Module";
            cell_format[0, 2] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 3] = "East1";
            cell_format[0, 3] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 4] = "North1";
            cell_format[0, 4] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 5] = "Elev1";
            cell_format[0, 5] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 6] = "East2";
            cell_format[0, 6] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 7] = "North2";
            cell_format[0, 7] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 8] = "Elev2";
            cell_format[0, 8] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 9] = "Size";
            cell_format[0, 9] = MyCellFormat.String_Center_YesBorder_Grey;

            int iSteel_Row = -1;
            // Values are written as stored, after the readers' end reordering and the HW
            // centre-line lowering. Read back with the default layout, EL_TOS therefore gives the
            // same top of steel.
            var qSteels = strColumns.OrderBy(r => r.Name);
            if (qSteels.Count() > 0)
            {
                foreach (StrSteel st in qSteels)
                {
                    iSteel_Row++;
                    load_data[iSteel_Row + 1, 0] = (iSteel_Row + 1).ToString(); cell_format[iSteel_Row + 1, 0] = MyCellFormat.String_Center_YesBorder;
                    load_data[iSteel_Row + 1, 1] = st.Name; cell_format[iSteel_Row + 1, 1] = MyCellFormat.String_Left_YesBorder;
                    load_data[iSteel_Row + 1, 2] = st.Module; cell_format[iSteel_Row + 1, 2] = MyCellFormat.String_Left_YesBorder;
                    load_data[iSteel_Row + 1, 3] = st.East1.ToString(); cell_format[iSteel_Row + 1, 3] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 4] = st.North1.ToString(); cell_format[iSteel_Row + 1, 4] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 5] = st.Elev1.ToString(); cell_format[iSteel_Row + 1, 5] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 6] = st.East2.ToString(); cell_format[iSteel_Row + 1, 6] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 7] = st.North2.ToString(); cell_format[iSteel_Row + 1, 7] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 8] = st.Elev2.ToString(); cell_format[iSteel_Row + 1, 8] = MyCellFormat.Number_1Decimal_YesBorder;
                    load_data[iSteel_Row + 1, 9] = st.Size; cell_format[iSteel_Row + 1, 9] = MyCellFormat.String_Left_YesBorder;
                }
            }
            else
            {
                load_data[1, 0] = "-"; cell_format[1, 0] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 1] = "-"; cell_format[1, 1] = MyCellFormat.String_Left_YesBorder;
                load_data[1, 2] = "-"; cell_format[1, 2] = MyCellFormat.String_Left_YesBorder;
                load_data[1, 3] = "-"; cell_format[1, 3] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 4] = "-"; cell_format[1, 4] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 5] = "-"; cell_format[1, 5] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 6] = "-"; cell_format[1, 6] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 7] = "-"; cell_format[1, 7] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 8] = "-"; cell_format[1, 8] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 9] = "-"; cell_format[1, 9] = MyCellFormat.String_Center_YesBorder;
            }
            colWidths[0] = 8; colWidths[1] = 16; colWidths[2] = 16; colWidths[3] = 16; colWidths[4] = 16;
            colWidths[5] = 16; colWidths[6] = 16; colWidths[7] = 16; colWidths[8] = 16; colWidths[9] = 16;

        }

        /// <summary>
        /// Writes a workbook with the single sheet "Steels", which the xlsx readers select by name
        /// when a workbook has more than one sheet. Returns false when MyExcel reports that the
        /// workbook was not created.
        /// </summary>
        public static bool SaveSteelDefineTable_Default(string path_file, List<StrSteel> strColumns)
        {
            MyExcel xls = new MyExcel(ref path_file);
            if (xls.IsExcelCreated)
            {
          
                string[,] sLoad_data;
                MyCellFormat[,] sLoad_cell;
                double[] sLoad_col;

                FillDataforStrSteelsToExcel_Default(strColumns, out sLoad_data, out sLoad_cell, out sLoad_col);

                xls.AddWorkSheet("Steels", sLoad_data, sLoad_cell, sLoad_col);

                xls.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A horizontal beam is measured along its top of steel rather than its stored centre line,
        /// so a node resting on the beam measures close to zero. Other members use their actual end
        /// elevations. All coordinates are unshifted model coordinates.
        /// </summary>
        public double DistancefromPoint(Point3D nodepoint)
        {
            Point3D v1 = new Point3D(X1, IsHoriBeam ? EL_TOS : Y1, Z1);
            Point3D v2 = new Point3D(X2, IsHoriBeam ? EL_TOS : Y2, Z2);
            return MyFunctions.DistancePointToSegment(nodepoint, v1, v2);
        }

        /// <summary>
        /// Builds an axis-aligned box around the member and reports whether it overlaps vBox1 with
        /// positive volume. A column's box extends a full section dimension each side of its axis,
        /// not a half. For H300X150 at X 0 with mainDir "X", that gives x -150..150 and z
        /// -300..300, running from Elev1 to Elev2.
        /// </summary>
        public bool IsInside(VBOX vBox1, string mainDir)
        {
            double xMin = Math.Min(X1, X2), yMin = Math.Min(Y1, Y2), zMin = Math.Min(Z1, Z2), xMax = Math.Max(X1, X2), yMax = Math.Max(Y1, Y2), zMax = Math.Max(Z1, Z2);
            if (IsColumn)
            {
                if (mainDir == "X")
                {
                    xMin = X1 - Math.Min(eastLen, northLen);
                    xMax = X1 + Math.Min(eastLen, northLen);
                    zMin = Z1 - Math.Max(eastLen, northLen);
                    zMax = Z1 + Math.Max(eastLen, northLen);
                }
                else
                {
                    xMin = X1 - Math.Max(eastLen, northLen);
                    xMax = X1 + Math.Max(eastLen, northLen);
                    zMin = Z1 - Math.Min(eastLen, northLen);
                    zMax = Z1 + Math.Min(eastLen, northLen);
                }
                yMin = Elev1;
                yMax = Elev2;
            }
            else
            {
                // For a beam, the axes where both ends agree take the section around the member,
                // and the others keep the span between the ends. Overlap must be strictly
                // positive, so a box that only touches does not count.
                if (X1 == X2)
                {
                    xMin = X1 - Math.Min(eastLen, northLen);
                    xMax = X1 + Math.Min(eastLen, northLen);
                }
                if (Z1 == Z2)
                {
                    zMin = Z1 - Math.Min(eastLen, northLen);
                    zMax = Z1 + Math.Min(eastLen, northLen);
                }
                // For a level beam, the vertical extent is its centre line plus and minus the
                // larger dimension. H300X150 at Y 10000 covers 9700 to 10300.
                if (Y1 == Y2)
                {
                    yMin = Y1 - Math.Max(eastLen, northLen);
                    yMax = Y1 + Math.Max(eastLen, northLen);
                }
            }
            var steelBox = new VBOX(xMin, yMin, zMin, xMax, yMax, zMax);
            return vBox1.GetOverWrappedVolWith(steelBox) > 0;
        }

        /// <summary>
        /// As the four-argument form; with apply_horibeams false the beams are not applied: the
        /// loads get BEAMNAME "N/A" and the nearest column, as for no beam list.
        /// </summary>
        public static void UpdateSteelDataforLoadTable(List<LOADS_TBL> lOADS_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<StrSteel> strColumns, List<StrSteel> strBeams, bool apply_horibeams)
        {
            // Passing null for the beams sends every row down the no-beam-list path in the
            // four-argument form.
            UpdateSteelDataforLoadTable(lOADS_TBLs, cII_COOR_TBLs, strColumns, apply_horibeams ? strBeams : null);
        }

        /// <summary>
        /// Only load rows with an empty COLNAME are processed; they are joined to coordinate rows
        /// on file id and node. Rows with a column already set, or with no coordinate match, are
        /// left alone. If a row matches several coordinate rows, it is processed for each, and the
        /// last result wins.
        /// </summary>
        public static void UpdateSteelDataforLoadTable(List<LOADS_TBL> lOADS_TBLs, List<CII_COOR_TBL> cII_COOR_TBLs, List<StrSteel> strColumns, List<StrSteel> strBeams)
        {
            // lenLimit2 (100 or 4) is the smallest secondary-axis offset and elevation difference
            // worth reporting. lenLimit3 (300 or 12) is the beam search radius, and values are
            // rounded to 0 or 1 decimal places.
            double lenLimit2 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 100 : 4;
            double lenLimit3 = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 300 : 12;
            int iRoundDigit = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 0 : 1;

            var v1 = lOADS_TBLs.Where(r => r.COLNAME == "").Join(cII_COOR_TBLs, r1 => new { FID = r1.ISO_FID, NODE = r1.NODE }, r2 => new { FID = r2.COOR_FID, NODE = r2.COOR_NODE }, (r1, r2) =>
            new { C_EL_TOS = r1.C_EL_TOS, COOR_X = r2.COOR_X, COOR_Y = r2.COOR_Y, COOR_Z = r2.COOR_Z, LOAD_TBL = r1 });
            foreach (var r1 in v1)
            {
                StrSteel strBeam = null;
                StrSteel strColumn=null;
              
                if (strBeams != null)
                {
                    // This picks the beam closest to the node by DistancefromPoint, among beams
                    // within lenLimit3. A node that is further from every beam gets no beam.
                    strBeam = strBeams.Where(r => r.DistancefromPoint(new Point3D(r1.COOR_X, r1.COOR_Y, r1.COOR_Z)) < lenLimit3)
               .OrderBy(r => r.DistancefromPoint(new Point3D(r1.COOR_X, r1.COOR_Y, r1.COOR_Z))).FirstOrDefault();
                    if (strBeam != null)
                    {
                        r1.LOAD_TBL.BEAMNAME = strBeam.Name;
                        // The reported distance is measured in plan from the beam's end 1, not
                        // from the nearest point on the beam, so a node near the middle of a long
                        // beam can show a large value. It is formatted to at least four digits in
                        // millimetre mode (801.6 becomes "0802") and three otherwise.
                        double dDis = MyFunctions.Dis(strBeam.X1, 0, strBeam.Z1, r1.COOR_X, 0, r1.COOR_Z);
                        string strGap = "dist=" + ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? dDis.ToString("0000") : dDis.ToString("000"));
                        // With "-Z", a larger Z is south and a larger X is east. The axis with the
                        // larger offset is always written; the other is added only above
                        // lenLimit2. Example: beam end at (0, 0) and node at X 50, Z 800 give
                        // "dist=0802; dS=800", and the 50 east offset is omitted.
                        if (NorthDir == "-Z")
                        {
                            if (Math.Abs(r1.COOR_Z - strBeam.Z1) >= Math.Abs(r1.COOR_X - strBeam.X1))
                            {
                                if (r1.COOR_Z > strBeam.Z1)
                                {
                                    strGap += $"; dS={(r1.COOR_Z - strBeam.Z1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dN={(strBeam.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                }
                                if (Math.Abs(r1.COOR_X - strBeam.X1) > lenLimit2)
                                {
                                    if (strBeam.X1 > r1.COOR_X)
                                    {
                                        strGap += $"; dW={(strBeam.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                    }
                                    else
                                    {
                                        strGap += $"; dE={(r1.COOR_X - strBeam.X1).Round(iRoundDigit)}";
                                    }
                                }
                            }
                            else
                            {
                                if (strBeam.X1 > r1.COOR_X)
                                {
                                    strGap += $"; dW={(strBeam.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dE={(r1.COOR_X - strBeam.X1).Round(iRoundDigit)}";
                                }
                                if (Math.Abs(r1.COOR_Z - strBeam.Z1) > lenLimit2)
                                {
                                    if (r1.COOR_Z > strBeam.Z1)
                                    {
                                        strGap += $"; dS={(r1.COOR_Z - strBeam.Z1).Round(iRoundDigit)}";
                                    }
                                    else
                                    {
                                        strGap += $"; dN={(strBeam.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // For any other NorthDir, treated as "-X", a larger Z means west and a
                            // larger X means south, because X = -North and Z = -East.
                            if (Math.Abs(r1.COOR_Z - strBeam.Z1) >= Math.Abs(r1.COOR_X - strBeam.X1))
                            {
                                if (r1.COOR_Z > strBeam.Z1)
                                {
                                    strGap += $"; dW={(r1.COOR_Z - strBeam.Z1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dE={(strBeam.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                }
                                if (Math.Abs(r1.COOR_X - strBeam.X1) > lenLimit2)
                                {
                                    if (r1.COOR_X > strBeam.X1)
                                    {
                                        strGap += $"; dS={(r1.COOR_X - strBeam.X1).Round(iRoundDigit)}";
                                    }
                                    else
                                    {
                                        strGap += $"; dN={(strBeam.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                    }
                                }
                            }
                            else
                            {
                                if (r1.COOR_X > strBeam.X1)
                                {
                                    strGap += $"; dS={(r1.COOR_X - strBeam.X1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dN={(strBeam.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                }
                                if (Math.Abs(r1.COOR_Z - strBeam.Z1) > lenLimit2)
                                {
                                    if (r1.COOR_Z > strBeam.Z1)
                                    {
                                        strGap += $"; dW={(r1.COOR_Z - strBeam.Z1).Round(iRoundDigit)}";
                                    }
                                    else
                                    {
                                        strGap += $"; dE={(strBeam.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                    }
                                }
                            }
                        }
                        // This is the signed height of the load row's top of steel above the
                        // beam's EL_TOS, added only when it exceeds lenLimit2. 10250 against 10000
                        // appends "; dEL=250".
                        if (Math.Abs(r1.C_EL_TOS - strBeam.EL_TOS) > lenLimit2)
                        {
                            strGap += $"; dEL={(r1.C_EL_TOS - strBeam.EL_TOS).Round(iRoundDigit)}";
                        }
                        r1.LOAD_TBL.BEAMDISTANCE = strGap;
                        // The column is taken from the beam's first linked column, looked up by
                        // name. If that name is not in strColumns, it falls back to the nearest
                        // column below.
                        if (strBeam.ColName1 != "")
                        {
                            strColumn = strColumns.Where(r => r.Name == strBeam.ColName1).FirstOrDefault();
                        }
                    }
                    else
                    {
                        // No beam lies within range, so the beam fields are cleared and the
                        // nearest column is used instead.
                        r1.LOAD_TBL.BEAMNAME = "N/A"; r1.LOAD_TBL.BEAMDISTANCE = "";strColumn = null;
                    }
                }
                else
                {
                    // With no beam list, BEAMDISTANCE is left as it was; only the name is set to
                    // "N/A".
                    r1.LOAD_TBL.BEAMNAME = "N/A";
                }
                if (strColumn==null)
                {
                    // This is the nearest member in plan to its end 1, over the whole strColumns
                    // list with no type filter. An empty list gives null and "N/A".
                    strColumn = strColumns.OrderBy(r => MyFunctions.Dis(r.X1, 0, r.Z1, r1.COOR_X, 0, r1.COOR_Z)).FirstOrDefault();

                }
                if (strColumn != null)
                {
                    double dDis = MyFunctions.Dis(strColumn.X1, 0, strColumn.Z1, r1.COOR_X, 0, r1.COOR_Z);

                    r1.LOAD_TBL.COLNAME = strColumn.Name;
                    string strGap = "dist=" + ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? dDis.ToString("0000") : dDis.ToString("000"));
                    // The column offset text uses the same axis and direction rules, thresholds
                    // and rounding as the beam text above, measured from the column's end 1.
                    if (NorthDir == "-Z")
                    {
                        if (Math.Abs(r1.COOR_Z - strColumn.Z1) >= Math.Abs(r1.COOR_X - strColumn.X1))
                        {
                            if (r1.COOR_Z > strColumn.Z1)
                            {
                                strGap += $"; dS={(r1.COOR_Z - strColumn.Z1).Round(iRoundDigit)}";
                            }
                            else
                            {
                                strGap += $"; dN={(strColumn.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                            }
                            if (Math.Abs(r1.COOR_X - strColumn.X1) > lenLimit2)
                            {
                                if (strColumn.X1 > r1.COOR_X)
                                {
                                    strGap += $"; dW={(strColumn.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dE={(r1.COOR_X - strColumn.X1).Round(iRoundDigit)}";
                                }
                            }
                        }
                        else
                        {
                            if (strColumn.X1 > r1.COOR_X)
                            {
                                strGap += $"; dW={(strColumn.X1 - r1.COOR_X).Round(iRoundDigit)}";
                            }
                            else
                            {
                                strGap += $"; dE={(r1.COOR_X - strColumn.X1).Round(iRoundDigit)}";
                            }
                            if (Math.Abs(r1.COOR_Z - strColumn.Z1) > lenLimit2)
                            {
                                if (r1.COOR_Z > strColumn.Z1)
                                {
                                    strGap += $"; dS={(r1.COOR_Z - strColumn.Z1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dN={(strColumn.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Math.Abs(r1.COOR_Z - strColumn.Z1) >= Math.Abs(r1.COOR_X - strColumn.X1))
                        {
                            if (r1.COOR_Z > strColumn.Z1)
                            {
                                strGap += $"; dW={(r1.COOR_Z - strColumn.Z1).Round(iRoundDigit)}";
                            }
                            else
                            {
                                strGap += $"; dE={(strColumn.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                            }
                            if (Math.Abs(r1.COOR_X - strColumn.X1) > lenLimit2)
                            {
                                if (r1.COOR_X > strColumn.X1)
                                {
                                    strGap += $"; dS={(r1.COOR_X - strColumn.X1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dN={(strColumn.X1 - r1.COOR_X).Round(iRoundDigit)}";
                                }
                            }
                        }
                        else
                        {
                            if (r1.COOR_X > strColumn.X1)
                            {
                                strGap += $"; dS={(r1.COOR_X - strColumn.X1).Round(iRoundDigit)}";
                            }
                            else
                            {
                                strGap += $"; dN={(strColumn.X1 - r1.COOR_X).Round(iRoundDigit)}";
                            }
                            if (Math.Abs(r1.COOR_Z - strColumn.Z1) > lenLimit2)
                            {
                                if (r1.COOR_Z > strColumn.Z1)
                                {
                                    strGap += $"; dW={(r1.COOR_Z - strColumn.Z1).Round(iRoundDigit)}";
                                }
                                else
                                {
                                    strGap += $"; dE={(strColumn.Z1 - r1.COOR_Z).Round(iRoundDigit)}";
                                }
                            }
                        }
                    }
                    r1.LOAD_TBL.COLDISTANCE = strGap;
                }
                else
                {
                    // No column is available, so the row is marked "N/A" with an empty distance.
                    // COLNAME stays non-empty, so later calls skip this row.
                    r1.LOAD_TBL.COLNAME = "N/A"; r1.LOAD_TBL.COLDISTANCE = "";
                }
            }
        }
    }
}

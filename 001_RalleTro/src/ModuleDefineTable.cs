/*
 * Models a structural module as a plan box in east/north coordinates with an elevation range and a
 * list of plan-cut elevations, and maps these to model X/Y/Z through NorthDir. With "-X", model X
 * runs against north and Z against east; with other values X follows east and Z runs against
 * north. Setting NorthDir or any bound rebuilds VBox, and WorkVBox narrows that box to the level
 * and section last passed to Update_WorkVBox. Create_LevelsnSections builds the Level and VSection
 * lists in one of two ways: from given VBOX extents, or from the plan-cut elevations and the
 * columns standing inside the box. Static helpers write modules to a "Modules" sheet, read them
 * back from an .xlsx/.xlsm file or from a folder's "_MODULES" workbook, and can fill in missing
 * elevations.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace RalleTro
{
    /// <summary>
    /// One module's bounds in plan and elevation, plus the model-space values derived from them.
    /// </summary>
    public class ModuleDefineTable
    {
        public string Name { get; set; }
        /// <summary>
        /// Only "-X" and "-Z" are tested below. X1..Z2 treat any value other than "-X" like "-Z",
        /// while Xs and Zs treat any value other than "-Z" like "-X".
        /// </summary>
        public String NorthDir
        {
            get => northDir;
            set
            {
                northDir = value;
                Update_VBox();
            }
        }
        /// <summary>
        /// Compares the model spans. For example, X1=0, X2=10, Z1=-5, Z2=0 gives 10 &gt; 5, so "X".
        /// An equal span on both axes gives "Z".
        /// </summary>
        public String MainDir
        {
            get
            {
                if (X2 - X1 > Z2 - Z1) return "X";
                else return "Z";
            }
        }
        public double EL1
        {
            get => eL1;
            set
            {
                eL1 = value;
                Update_VBox();
            }
        }
        public double EL2
        {
            get => eL2;
            set
            {
                eL2 = value;
                Update_VBox();
            }
        }
        public double East1
        {
            get => east1;
            set
            {
                east1 = value;
                Update_VBox();

            }
        }
        public double East2
        {
            get => east2;
            set
            {
                east2 = value;
                Update_VBox();
            }
        }
        public double North1
        {
            get => north1;
            set
            {
                north1 = value;
                Update_VBox();
            }
        }
        public double North2
        {
            get => north2; set
            {
                north2 = value;
                Update_VBox();
            }
        }

        /// <summary>
        /// Plan-cut elevations in stored order. Ys returns them ascending, but
        /// Create_LevelsnSections walks them in this stored order. An empty list means no cuts are
        /// defined.
        /// </summary>
        public List<double> ELs { get; set; } = new List<double>();
        public List<double> Norths { get; set; } = new List<double>();
        public List<double> Easts { get; set; } = new List<double>();
        public List<double> Ys => ELs.OrderBy(r => r).ToList();
        /// <summary>
        /// Ys offset by the shared CII_COOR_TBL.Shift_Y. X9s, Z9s and X9_1..Z9_2 below apply
        /// Shift_X and Shift_Z in the same way.
        /// </summary>
        public List<double> Y9s => Ys.Select(r => r + CII_COOR_TBL.Shift_Y).ToList();
        /// <summary>
        /// Section lines along model X, always ascending. With "-Z" they are the easts sorted up.
        /// Otherwise they are the norths negated from highest down, so Norths {10, 0, 5} gives 10,
        /// 5, 0 and then {-10, -5, 0}.
        /// </summary>
        public List<double> Xs
        {
            get
            {
                List<double> lst = new List<double>();
                if (NorthDir == "-Z")
                {
                    foreach (double t in Easts.OrderBy(r => r))
                    { lst.Add(t); }
                }
                else
                {
                    foreach (double t in Norths.OrderByDescending(r => r))
                    { lst.Add(-t); }
                }
                return lst;
            }
        }
        /// <summary>
        /// Also ascending: norths ("-Z") or easts (other values) are taken from highest down and
        /// negated, because model Z runs against both.
        /// </summary>
        public List<double> Zs
        {
            get
            {
                List<double> lst = new List<double>();
                if (NorthDir == "-Z")
                {
                    foreach (double t in Norths.OrderByDescending(r => r))
                    { lst.Add(-t); }
                }
                else
                {
                    foreach (double t in Easts.OrderByDescending(r => r))
                    { lst.Add(-t); }
                }
                return lst;
            }
        }
        public List<double> X9s => Xs.Select(r => r + CII_COOR_TBL.Shift_X).ToList();
        public List<double> Z9s => Zs.Select(r => r + CII_COOR_TBL.Shift_Z).ToList();
        public double X9_1 => CII_COOR_TBL.Shift_X + X1;
        public double X9_2 => CII_COOR_TBL.Shift_X + X2;
        public double Z9_1 => CII_COOR_TBL.Shift_Z + Z1;
        public double Z9_2 => CII_COOR_TBL.Shift_Z + Z2;
        /// <summary>
        /// Plan bounds in model coordinates. For "-X" with North1=0 and North2=100, X1=-100 and
        /// X2=0. Z1 and Z2 are the negated East2 and East1. So X1 &lt;= X2 and Z1 &lt;= Z2 whenever
        /// the plan bounds are in order.
        /// </summary>
        public double X1 => NorthDir == "-X" ? -North2 : East1;
        public double X2 => NorthDir == "-X" ? -North1 : East2;
        public double Z1 => NorthDir == "-X" ? -East2 : -North2;
        public double Z2 => NorthDir == "-X" ? -East1 : -North1;
        /// <summary>
        /// Unit vector of MainDir in the model (X or Z axis), and RefVdir the other plan axis.
        /// </summary>
        public System.Windows.Media.Media3D.Vector3D MainVDir => MainDir == "X" ? new System.Windows.Media.Media3D.Vector3D(1, 0, 0) : new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
        public System.Windows.Media.Media3D.Vector3D RefVdir => MainDir == "X" ? new System.Windows.Media.Media3D.Vector3D(0, 0, 1) : new System.Windows.Media.Media3D.Vector3D(1, 0, 0);
        public ModuleOrigins ModuleOrgin { get; set; } = ModuleOrigins.TBD;
        /// <summary>
        /// True once plan-cut elevations are given (read from the table or set from the steel).
        /// </summary>
        public bool IsDefinedEls => ELs.Count > 0;
        /// <summary>
        /// The elevation range as model Y.
        /// </summary>
        public double Y1 => EL1;
        public double Y2 => EL2;
        /// <summary>
        /// A module whose main axis runs neither along model X nor Z, with its width across that
        /// axis. The plan bounds here stay axis-aligned, so VBox is the box around such a module.
        /// </summary>
        public bool IsSkewed { get; set; } = false;
        /// <summary>
        /// Stored only through Update_VBox(bool, double); the VBOX constructor call does not
        /// receive it.
        /// </summary>
        public double Width { get; set; } = 0;
        public bool IsPerModuleNo { get; set; } = true;
        public string StartsWithKeyWord = "";
        /// <summary>
        /// The initializers write these fields directly, so no rebuild runs until a setter or the
        /// constructor does. The VBox initializer below repeats the same defaults so the two start
        /// out matching.
        /// </summary>
        string northDir = "-X";
        double eL1=0;
        double eL2=0;
        double east1=0;
        double east2=0;
        double north1=0;
        double north2=0;
        public VBOX VBox { get; set; } = new VBOX("-X",0,0,0,0,0,0);
        /// <summary>
        /// The part of VBox a zone plot works on: VBox narrowed to the elevations of the level and
        /// to the band of the section along its MainDir axis, as last given to Update_WorkVBox.
        /// VBox itself before that, and on the sides that a level or section leaves open.
        /// </summary>
        public VBOX WorkVBox
        {
            get
            {
                double x1 = VBox.X1, x2 = VBox.X2, y1 = VBox.Y1, y2 = VBox.Y2, z1 = VBox.Z1, z2 = VBox.Z2;
                // For example, VBox Y 0..20 with a level 5..10 gives y1=5 and y2=10.
                if (workLevel != null) { y1 = Math.Max(y1, workLevel.LowerEL); y2 = Math.Min(y2, workLevel.UpperEL); }
                // A section narrows only its own MainDir axis. A section whose MainDir is neither
                // "X" nor "Z" leaves the plan unchanged.
                if (workVSection != null && workVSection.MainDir == "X") { x1 = Math.Max(x1, workVSection.LowerVal); x2 = Math.Min(x2, workVSection.UpperVal); }
                else if (workVSection != null && workVSection.MainDir == "Z") { z1 = Math.Max(z1, workVSection.LowerVal); z2 = Math.Min(z2, workVSection.UpperVal); }
                // A level or section wholly outside VBox leaves a flat box at its near side, not a
                // reversed one (VBOX would swap the bounds).
                return new VBOX(x1, y1, z1, Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2)) { NorthDir = NorthDir };
            }
        }
        /// <summary>
        /// Set only by Update_WorkVBox; read on each WorkVBox get.
        /// </summary>
        Level workLevel;
        VSection workVSection;
        /// <summary>
        /// Sets the level and section (either may be null) that WorkVBox is narrowed to.
        /// </summary>
        public void Update_WorkVBox(Level level, VSection vSection)
        {
            workLevel = level;
            workVSection = vSection;
        }
        /// <summary>
        /// Default plan-cut elevations of a steel model: its lowest point, then the elevation of
        /// every horizontal beam, rounded to whole units, without repeats, ascending. Empty for no
        /// steel.
        /// </summary>
        public static List<double> GetDefaultELs(List<SteelMember3D> steelMember3Ds)
        {
            var els = new List<double>();
            if (steelMember3Ds == null || steelMember3Ds.Count == 0) return els;
            els.Add(steelMember3Ds.Min(r => Math.Min(r.Y1, r.Y2)));
            // Each horizontal beam is represented by the mid-height of its two ends.
            els.AddRange(steelMember3Ds.Where(r => r.IsHoriBeam).Select(r => 0.5 * (r.Y1 + r.Y2)));
            // For example, a lowest point of 100, beams at 100 and 150 give 100, 100, 150 before
            // Distinct, so the result is {100, 150}.
            return els.Select(r => r.Round(0)).Distinct().OrderBy(r => r).ToList();
        }

        public ModuleDefineTable(string _northDir)
        {
            // Goes through the setter so VBox is rebuilt with this north direction.
            NorthDir = _northDir;
        }
        /// <summary>
        /// Keeps the skew settings and rebuilds VBox from the current bounds.
        /// </summary>
        public void Update_VBox(bool isSkewed, double width)
        {
            IsSkewed = isSkewed;
            Width = width;
            Update_VBox();
        }
        /// <summary>
        /// Builds the box only from NorthDir, the plan bounds and EL1/EL2.
        /// </summary>
        void Update_VBox()
        {
            VBox = new VBOX(NorthDir, East1, East2, North1, North2, EL1, EL2);
        }

        /// <summary>
        /// Clears and refills levels and vSections. When vBOXes is given, the bounds are reset to
        /// its padded extents and only one "All" level and one "All" section are made. Otherwise
        /// the elevations and section lines come from ELs, sPDFs and the columns inside the box.
        /// Bounds and EL1/EL2 may be changed on the way, and each change rebuilds VBox.
        /// </summary>
        public void Create_LevelsnSections(List<Level> levels, List<VSection> vSections, List<SPDF> sPDFs,List<StrSteel> _strColumns,List<VBOX> vBOXes)
        {
            levels.Clear();
            vSections.Clear();
            // Columns lying fully inside the plan bounds as they stand on entry, before any
            // widening below.
            var strs = _strColumns.Where(r => r.East1 >= East1 && r.East2 <= East2 && r.North1 >= North1 && r.North2 <= North2).ToList();

            // Padding added around bounds and above the top elevation: 3000 when lengths are in
            // mm, 120 otherwise.
            double backup = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 3000 : 120;
            // Must hold at least one box, because LINQ Min and Max throw on an empty sequence.
            if (vBOXes != null)
            {
                EL1 = vBOXes.Min(r => r.Y1) - backup;
                EL2 = vBOXes.Max(r => r.Y2) + backup;
                if (NorthDir == "-X")
                {
                    // Converts model back to plan. With "-X", north is minus X, so the largest X
                    // gives the lowest north. For boxes spanning X 10..50 with a padding of 120,
                    // North1 = -170 and North2 = 110.
                    North1 = -vBOXes.Max(r => r.X2) - backup;
                    North2 = -vBOXes.Min(r => r.X1) + backup;

                    East1 = -vBOXes.Max(r => r.Z2) - backup;
                    East2 = -vBOXes.Min(r => r.Z1) + backup;
                }
                else
                {
                    // Here model X is east and model Z is minus north.
                    North1 = -vBOXes.Max(r => r.Z2) - backup;
                    North2 = -vBOXes.Min(r => r.Z1) + backup;

                    East1 = vBOXes.Min(r => r.X1) - backup;
                    East2 = vBOXes.Max(r => r.X2) + backup;
                }

                levels.Add(new Level() { Name = "All Levels", LowerEL = EL1, UpperEL = EL2 });
                if (MainDir == "X") vSections.Add(new VSection("All", NorthDir, MainDir, X1, X2));
                else vSections.Add(new VSection("All", NorthDir, MainDir, Z1, Z2));
            }
            else
            {
                // Both zero is read as "no elevations given". The lowest positive sPDF EL1 and the
                // highest positive EL2 are taken, and zero or negative values are ignored. If no
                // sPDF qualifies, the elevations stay 0 and ELs becomes {0, padding}.
                if (EL1 == 0 && EL2 == 0)
                {
                    var sdsd4 = sPDFs.Where(r => r.VBox.EL1 > 0).Select(r => r.VBox.EL1);
                    if (sdsd4.Count() > 0) EL1 = sdsd4.Min(r => r);

                    var sdsd5 = sPDFs.Where(r => r.VBox.EL2 > 0).Select(r => r.VBox.EL2);
                    if (sdsd5.Count() > 0) EL2 = sdsd5.Max(r => r);
                    ELs.Clear();
                    ELs.Add(EL1);
                    // The top cut sits one padding above EL2. For example, EL2=400 in non-mm units
                    // gives 520.
                    ELs.Add((EL2 + backup).Round(0));
                }
                else
                {
                    // Fewer than two cuts cannot form a level, so two default cuts replace them.
                    // An existing list of two or more is kept as it is.
                    if (ELs.Count < 2)
                    {
                        if (EL2 <= EL1)
                        {
                            // For example, EL1=100, EL2=100 in non-mm units gives EL2=340, so ELs
                            // = {100, 460}.
                            EL2 = EL1 + ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 6000 : 240);
                        }
                        ELs.Clear();
                        ELs.Add(EL1);
                        ELs.Add((EL2 + backup).Round(0));
                    }
                }


                // Levels use the ELs list order. For example, {0, 10, 20, 30} gives Ground Level
                // 0..10, All Levels 0..30, Level-1 10..20 and Level-2 20..30. With only two cuts
                // there is no Ground Level and the loop adds nothing.
                if (ELs.Count > 2) levels.Add(new Level() { Name = "Ground Level", LowerEL = ELs[0], UpperEL = ELs[1] });
                levels.Add(new Level() { Name = "All Levels", LowerEL = ELs.First(), UpperEL = ELs.Last() });

                for (int i = 1; i < ELs.Count - 1; i++)
                {
                    levels.Add(new Level() { Name = $"Level-{i}", LowerEL = ELs[i], UpperEL = ELs[i + 1] });
                }

                // Sections cut across the main axis. For MainDir X, the lines are norths when
                // NorthDir is "-X" and easts when it is "-Z", matching how Xs reads them.
                if (MainDir == "X")
                {
                    if (NorthDir == "-X")
                    {
                        // An empty or reversed span is widened to twice the padding before the
                        // lines are made.
                        if (North2 <= North1)
                        {
                            North2 = North1 + 2 * backup;
                        }
                        Norths.Clear();
                        // Counts columns, not distinct lines. Two columns sharing one North1 fall
                        // through to the else branch, produce no midpoints, and leave Norths =
                        // {North1, North2}. With zero or one column, one line is placed a padding
                        // outside each bound. For example, 0..300 in non-mm units gives {-120,
                        // 420}.
                        if (strs.Count <= 1)
                        {
                            Norths.Add(North1 - backup);
                            Norths.Add((North2 + backup).Round(0));
                        }
                        else
                        {
                            var current = strs.GroupBy(r => r.North1)
                                .OrderBy(gr => gr.Key).Select(gr => gr.Key).ToList();


                            for (int i = 1; i < current.Count; i++)
                            {
                                // Section lines fall midway between neighbouring column lines.
                                // Columns at north 0, 60 and 120 in a module 0..120 give 30 and
                                // 90, then the bounds 0 and 120 are added. Xs sorts them, so the
                                // unsorted order here has no effect.
                                Norths.Add((0.5 * (current[i - 1] + current[i])));
                            }
                            Norths.Add(North1);
                            Norths.Add(North2);
                        }
                    }
                    else if (NorthDir == "-Z")
                    {
                        // Same construction as the north case, using easts because Xs reads easts
                        // when NorthDir is "-Z".
                        if (East2 <= East1)
                        {
                            East2 = East1 + 2 * backup;
                        }
                        Easts.Clear();
                        if (strs.Count <= 1)
                        {
                            Easts.Add(East1 - backup);
                            Easts.Add((East2 + backup).Round(0));
                        }
                        else
                        {
                            var current = strs.GroupBy(r => r.East1)
                                .OrderBy(gr => gr.Key).Select(gr => gr.Key).ToList();


                            for (int i = 1; i < current.Count; i++)
                            {
                                Easts.Add((0.5 * (current[i - 1] + current[i])));
                            }
                            Easts.Add(East1);
                            Easts.Add(East2);
                        }


                    }

                    // Xs is ascending, so First..Last covers every line. For "-X" with Norths {30,
                    // 90, 0, 120}, Xs = {-120, -90, -30, 0}, giving Section-3 -120..-90, Section-2
                    // -90..-30 and Section-1 -30..0.
                    vSections.Add(new VSection("All", NorthDir, MainDir, Xs.First(), Xs.Last()));
                    if (Xs.Count > 1)
                    {
                        for (int i = 0; i < Xs.Count - 1; i++)
                        {
                            // With "-Z", Section-1 is the band at the lowest east. Otherwise
                            // numbering counts down along X, so Section-1 is the band at the
                            // highest X, which is the lowest north.
                            string name = (NorthDir == "-Z") ? $"Section-{i + 1}" : $"Section-{Xs.Count - i - 1}";
                            vSections.Add(new VSection(name, NorthDir, MainDir, Xs[i], Xs[i + 1]));
                        }
                    }

                }
                else // Z-Direction
                {
                    // For MainDir Z, the lines are easts when NorthDir is "-X" and norths when it
                    // is "-Z", as Zs reads them.
                    if (NorthDir == "-X")
                    {

                        if (East2 <= East1)
                        {
                            East2 = East1 + 2 * backup;
                        }
                        Easts.Clear();
                        if (strs.Count <= 1)
                        {
                            Easts.Add(East1 - backup);
                            Easts.Add((East2 + backup).Round(0));
                        }
                        else
                        {
                            var current = strs.GroupBy(r => r.East1)
                                .OrderBy(gr => gr.Key).Select(gr => gr.Key).ToList();


                            for (int i = 1; i < current.Count; i++)
                            {
                                Easts.Add((0.5 * (current[i - 1] + current[i])));
                            }
                            Easts.Add(East1);
                            Easts.Add(East2);
                        }
                    }
                    else if (NorthDir == "-Z")
                    {
                        // This branch widens an empty north span by 6000 (mm) or 240, not by twice
                        // the padding.
                        if (North2 <= North1)
                        {
                            North2 = North1 + ((EL_PRITERO.UNIT_L == Unit_Ls.mm) ? 6000 : 240);
                        }
                        Norths.Clear();
                        if (strs.Count <= 1)
                        {
                            Norths.Add(North1 - backup);
                            Norths.Add((North2 + backup).Round(0));
                        }
                        else
                        {
                            var current = strs.GroupBy(r => r.North1)
                                .OrderBy(gr => gr.Key).Select(gr => gr.Key).ToList();


                            for (int i = 1; i < current.Count; i++)
                            {
                                Norths.Add((0.5 * (current[i - 1] + current[i])));
                            }
                            Norths.Add(North1);
                            Norths.Add(North2);
                        }
                    }

                    // Numbered sections are added only when there are more than two lines. Exactly
                    // two lines give just the "All" section.
                    vSections.Add(new VSection("All", NorthDir, MainDir, Zs.First(), Zs.Last()));
                    if (Zs.Count > 2)
                    {
                        for (int i = 0; i < Zs.Count - 1; i++)
                        {
                            // Zs is ascending, so Section-1 is the band at the highest Z, which is
                            // the lowest east or north. For example, Zs {-120, -60, 0} gives
                            // Section-2 -120..-60 and Section-1 -60..0.
                            string name = $"Section-{Zs.Count - i - 1}";
                            vSections.Add(new VSection(name, NorthDir, MainDir, Zs[i], Zs[i + 1]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes all modules to one "Modules" sheet. Returns false without writing when MyExcel
        /// could not create the workbook.
        /// </summary>
        public static bool SaveModuleDefineTable_Default(string path_file, List<ModuleDefineTable> moduleDefineTables)
        {
            int rowCnt1 = 0, rowCnt2 = 0, rowCnt3 = 0, rowCnt4 = 0;
            // path_file is passed by ref, so MyExcel may change it.
            MyExcel excel = new MyExcel(ref path_file);
            if (excel.IsExcelCreated)
            {
                FillDataforModulesToExcel_Default(moduleDefineTables, out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths);
                excel.AddWorkSheet("Modules", load_data, cell_format, colWidths);
                excel.Close();
                return true;
            }
            else
            {
                return false;
            }
        }

        static void FillDataforModulesToExcel_Default(List<ModuleDefineTable> moduleDefineTables, out string[,] load_data, out MyCellFormat[,] cell_format, out double[] colWidths)
        {
            // One header row plus one row per distinct entry. The minimum of 2 leaves room for the
            // "-" placeholder row when the list is empty.
            int rowCnt = Math.Max(2, moduleDefineTables.Distinct().Count() + 1);
            int colCnt = 7;
            load_data = new string[rowCnt, colCnt];
            cell_format = new MyCellFormat[rowCnt, colCnt];
            colWidths = new double[colCnt];

            load_data[0, 0] = "No";
            cell_format[0, 0] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 1] = "Name";
            cell_format[0, 1] = MyCellFormat.String_Left_YesBorder_Grey;
            load_data[0, 2] = "East1";
            cell_format[0, 2] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 3] = "East2";
            cell_format[0, 3] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 4] = "North1";
            cell_format[0, 4] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 5] = "North2";
            cell_format[0, 5] = MyCellFormat.String_Center_YesBorder_Grey;
            load_data[0, 6] = "PlanCutEls";
            cell_format[0, 6] = MyCellFormat.String_Center_YesBorder_Grey;

            var cnt = -1;
            // Rows follow name order. The "No" column is a 1-based row counter in that order, not
            // a stored module value.
            var mdSorted = moduleDefineTables.OrderBy((r) => r.Name);
            if (mdSorted.Count() > 0)
            {
                for (int i = 0; i < mdSorted.Count(); i++)
                {
                    var md = mdSorted.ElementAt(i);
                    cnt++;
                    load_data[cnt + 1, 0] = (cnt + 1).ToString(); //No
                    cell_format[cnt + 1, 0] = MyCellFormat.String_Center_YesBorder;

                    load_data[cnt + 1, 1] = md.Name;    // Name
                    cell_format[cnt + 1, 1] = MyCellFormat.String_Left_YesBorder;
                   
                   
                    load_data[cnt + 1, 2] = md.East1.ToString(); // East1
                    cell_format[cnt + 1, 2] = MyCellFormat.Number_1Decimal_YesBorder;

                    load_data[cnt + 1, 3] = md.East2.ToString(); // East2
                    cell_format[cnt + 1, 3] = MyCellFormat.Number_1Decimal_YesBorder;

                    load_data[cnt + 1, 4] = md.North1.ToString(); // North1
                    cell_format[cnt + 1, 4] = MyCellFormat.Number_1Decimal_YesBorder;

                    load_data[cnt + 1, 5] = md.North2.ToString(); // North2
                    cell_format[cnt + 1, 5] = MyCellFormat.Number_1Decimal_YesBorder;

                    // Joined with ";" in stored order, the separator ReadModuleData_Default splits
                    // on when reading back.
                    load_data[cnt + 1, 6] = string.Join(";",md.ELs); // Els
                    cell_format[cnt + 1, 6] = MyCellFormat.String_Center_YesBorder;





                }
            }
            else
            {
                // An empty list still produces one data row of dashes under the header.
                load_data[1, 0] = "-";
                cell_format[1, 0] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 1] = "-";
                cell_format[1, 1] = MyCellFormat.String_Left_YesBorder;
                load_data[1, 2] = "-";
                cell_format[1, 2] = MyCellFormat.String_Center_YesBorder;

                load_data[1, 3] = "-";
                cell_format[1, 3] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 4] = "-";
                cell_format[1, 4] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 5] = "-";
                cell_format[1, 5] = MyCellFormat.String_Center_YesBorder;
                load_data[1, 6] = "-";
                cell_format[1, 6] = MyCellFormat.String_Center_YesBorder;

            }

            colWidths[0] = 8;
            colWidths[1] = 24;
            colWidths[2] = 16;
            colWidths[3] = 16;
            colWidths[4] = 16;
            colWidths[5] = 16;
            colWidths[6] = 32;

        }

        public static bool IsCoordinates = true;
       
        /// <summary>
        /// Lets the user pick an .xlsx file. The dialog starts in the folder that
        /// ReturnDefaultFolderifNotExists returns for the previous path. On cancel the path is left
        /// as "" and the method returns false.
        /// </summary>
        public static bool GetModuleDataFilePath(ref string path_ModuleTable)
        {
            string oldName = "";
            if (path_ModuleTable != "") oldName = Path.GetFileName(path_ModuleTable);
            Microsoft.Win32.OpenFileDialog openDlg = new Microsoft.Win32.OpenFileDialog();
            List<string> exts = new List<string>();
            exts.Add("Structural Module Table (*.xlsx)|*.xlsx");
            openDlg.Filter = string.Join("|", exts);
            openDlg.InitialDirectory = path_ModuleTable.ReturnDefaultFolderifNotExists();
            // Cleared before the dialog opens, so a cancelled dialog never leaves the old path
            // behind.
            path_ModuleTable = "";

            if (openDlg.ShowDialog() == true)
            {
                path_ModuleTable = openDlg.FileName;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Row 0 is the header, matched by column name whatever the case or surrounding spaces.
        /// Every later row becomes one module when all four coordinates are numeric. Returns with
        /// nothing added when the cell values cannot be read.
        /// </summary>
        private static void ReadModuleData_Default(WorkbookPart workbookPart, Worksheet sheet, List<ModuleDefineTable> moduleDefineTables)
        {
            IEnumerable<Row> rows = sheet.Descendants<Row>();
            if (!MyExcel.ReturnCellValues(workbookPart, sheet, out string[,] datas)) return;
            int i_Name = -1, i_East1 = -1, i_North1 = -1, i_East2 = -1, i_North2 = -1,i_ELs=-1;
            for (int rIdx = 0; rIdx < datas.GetLength(0); rIdx++)
            {

                if (rIdx == 0)
                {
                    for (int oo = 0; oo < datas.GetLength(1); oo++)
                    {
                        switch (datas[rIdx, oo].Trim().ToUpper())
                        {
                            case "NAME": i_Name = oo; break;
                            case "EAST1": i_East1 = oo; break;
                            case "NORTH1": i_North1 = oo; break;
                            case "EAST2": i_East2 = oo; break;
                            case "NORTH2": i_North2 = oo; break;
                            case "PLANCUTELS": i_ELs = oo; break;
                        }
                    }
                }
                else if (rIdx > 0)
                {
                    // All of Name, East1, North1, East2 and North2 must be among the headers.
                    // Without them, every data row clears the list, so the read ends empty.
                    if (i_Name != -1 && i_East1 != -1 && i_North1 != -1 && i_East2 != -1 && i_North2 != -1)
                    {
                        // Rows with a blank name are skipped, not treated as the end of the table.
                        if (datas[rIdx, i_Name] == null || datas[rIdx, i_Name].Trim() == "") continue;

                        // "=" characters are removed from the name. A name made only of them
                        // becomes "" and is dropped later by ReadModuleDefineTable.
                        var name = datas[rIdx, i_Name].Replace("=", "");
                        // Only an "mm" suffix is stripped, so "1500mm" reads as 1500. Any other
                        // text stays for IsNumeric to judge, and a failing row is skipped
                        // silently.
                        var sEast1 = datas[rIdx, i_East1].Replace("mm", "");
                        var sNorth1 = datas[rIdx, i_North1].Replace("mm", "");
                        var sEast2 = (i_East2 != -1) ? datas[rIdx, i_East2].Replace("mm", "") : sEast1;
                        var sNorth2 = (i_North2 != -1) ? datas[rIdx, i_North2].Replace("mm", "") : sNorth1;

                        if (sEast1.IsNumeric() && sNorth1.IsNumeric() && sEast2.IsNumeric() && sNorth2.IsNumeric())
                        {
                            double East1 = sEast1.ToDouble();
                            double North1 = sNorth1.ToDouble();
                            double East2 = sEast2.ToDouble();
                            double North2 = sNorth2.ToDouble();
                            var Els = new List<double>();

                            double EL1 = 0;double EL2 = 0;
                            // PlanCutEls is optional. It is used only when it has more than one
                            // value and every value is numeric. For example, "300;100;200" gives
                            // ELs {100, 200, 300} with EL1=100 and EL2=300. A single value or any
                            // non-numeric entry leaves ELs empty and EL1 = EL2 = 0, which
                            // SetElevationWindow and Create_LevelsnSections treat as not given.
                            if (i_ELs != -1)
                            {
                                string Ys = datas[rIdx, i_ELs]?.Trim() ?? "";
                                if (Ys != "")
                                {
                                    var yys = Ys.Split2(';');
                                    if (yys.Count() > 1 &&  yys.Count() == yys.Where(r => r.IsNumeric()).Count())
                                    {
                                        Els = yys.Select(r => r.ToDouble()).OrderBy(r=>r).ToList();
                                        EL1 = Els.First(); EL2 = Els.Last();


                                    }
                                }
                            }
                            // Every module read here gets NorthDir "-X". Each setter in the
                            // initializer rebuilds VBox, and the last one leaves it matching all
                            // read values.
                            moduleDefineTables.Add(new ModuleDefineTable("-X") { Name = name, East1 = East1, North1 = North1, East2 = East2, North2 = North2, ELs=Els,EL1=EL1,EL2=EL2});
                        }

                    }
                    else
                    {
                        // Reached on every data row when the required headers are missing.
                        moduleDefineTables.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Searches only the folder's top level. It takes the first .xlsx whose upper-cased name
        /// starts with "_MODULES", so "_modules.xlsx" and "_Modules_A.xlsx" both match. When
        /// nothing matches, the list and errMsg are left as they were.
        /// </summary>
        public static void ReadModuleDefineTablefromFolder(string fldName, List<ModuleDefineTable> moduleDefineTables, ref string errMsg)
        {
            var files = Directory.GetFiles(fldName, "*", SearchOption.TopDirectoryOnly);
            var name_paths = files.Select(r => new { FName = Path.GetFileName(r).ToUpper(), FPath = r });
            var name_path = name_paths.Where(r => Path.GetExtension(r.FName).ToUpper() == ".XLSX" && r.FName.StartsWith("_MODULES")).FirstOrDefault();
            if (name_path != null)
            {
                // A locked file sets errMsg and is not read, so the list keeps its earlier
                // contents.
                if (MyFunctions.IsFileExistsAndInUsebyOther(name_path.FPath))
                {
                    errMsg = "Module Table, [" + Path.GetFileName(name_path.FPath) + "] is being used by another program.\r\nPlease try again after closing it.";
                    return;
                }
                else
                {
                    ReadModuleDefineTable_Default(name_path.FPath, moduleDefineTables);
                }

            }
        }


        /// <summary>
        /// Clears the list first, so an unreadable or unmatched sheet leaves it empty. Opens the
        /// file read-only.
        /// </summary>
        public static void ReadModuleDefineTable_Default(string path_ModuleTable, List<ModuleDefineTable> moduleDefineTables)
        {
            moduleDefineTables.Clear();
            using (SpreadsheetDocument spreadSheetDocument = SpreadsheetDocument.Open(path_ModuleTable, false))
            {
                WorkbookPart workbookPart = spreadSheetDocument.WorkbookPart;
                WorksheetPart wsPart = workbookPart.WorksheetParts.First();
                Worksheet sheet = null;

                // With one sheet, that sheet is read whatever its name. With several, only a sheet
                // named exactly "Modules" is read, the name SaveModuleDefineTable_Default writes.
                if (workbookPart.Workbook.Sheets.Count() == 1)
                {
                    sheet = wsPart.Worksheet;
                }
                else
                {
                    string relationshipId = workbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => s.Name.Equals("Modules"))?.Id;

                    if (relationshipId != null)
                    {
                        sheet = ((WorksheetPart)workbookPart.GetPartById(relationshipId)).Worksheet;
                    }
                }
                if (sheet == null) return;

                ReadModuleData_Default(workbookPart, sheet, moduleDefineTables);
            }
        }
        /// <summary>
        /// True when the file is a module table with at least one named module.
        /// </summary>
        public static bool IsValidModuleDefineTable(string path_ModuleTable)
        {
            if (string.IsNullOrWhiteSpace(path_ModuleTable)) return false;
            // Reads into a throwaway list. A locked file still brings up the warning box from
            // ReadModuleDefineTable.
            return ReadModuleDefineTable(path_ModuleTable, new List<ModuleDefineTable>());
        }

        /// <summary>
        /// Reads the table as the two-argument form and gives the modules whose elevations the
        /// table leaves out the window elevation1 .. elevation2.
        /// </summary>
        public static bool ReadModuleDefineTable(string path_ModuleTable, double elevation1, double elevation2, List<ModuleDefineTable> moduleDefineTables)
        {
            bool isRead = ReadModuleDefineTable(path_ModuleTable, moduleDefineTables);
            // Applied whatever isRead is, to whatever the list holds after the read.
            SetElevationWindow(moduleDefineTables, elevation1, elevation2);
            return isRead;
        }

        /// <summary>
        /// Reads the folder's module table as the three-argument form, with the elevation window
        /// of the four-argument ReadModuleDefineTable.
        /// </summary>
        public static void ReadModuleDefineTablefromFolder(string fldName, List<ModuleDefineTable> moduleDefineTables, double elevation1, double elevation2, ref string errMsg)
        {
            // The window is applied after the read, including when the folder read stopped on a
            // locked file.
            ReadModuleDefineTablefromFolder(fldName, moduleDefineTables, ref errMsg);
            SetElevationWindow(moduleDefineTables, elevation1, elevation2);
        }

        /// <summary>
        /// Fills in only modules with both EL1 and EL2 exactly zero, which are those that got no
        /// usable PlanCutEls. Each assignment rebuilds VBox, but ELs stays empty, so IsDefinedEls
        /// stays false.
        /// </summary>
        private static void SetElevationWindow(List<ModuleDefineTable> moduleDefineTables, double elevation1, double elevation2)
        {
            foreach (ModuleDefineTable md in moduleDefineTables.Where(r => r.EL1 == 0 && r.EL2 == 0))
            {
                md.EL1 = elevation1;
                md.EL2 = elevation2;
            }
        }

        /// <summary>
        /// The STAAD model as a module (origin PerSTAAD, box from its node extents, as
        /// STAADModel.Create_ModuleDefineTable_StrSteels_BU makes it; the caller names it), with
        /// the members' beam types set: vertical members are columns, horizontal ones longitudinal
        /// along the module's main axis or transverse across it, the rest bracing. Null for a
        /// model without nodes.
        /// </summary>
        public static ModuleDefineTable CreatModulePerSTAADnUpdateBeamTypes(string northDir, RalleTro.OpenSTAAD.STAADModel staad)
        {
            if (staad == null || !staad.Create_ModuleDefineTable_StrSteels_BU("", northDir, new List<StrSteel>(), out ModuleDefineTable module)) return null;
            // The main axis comes from the module's own plan spans, so member types follow
            // whichever of X or Z is longer.
            var mainV = module.MainVDir;
            foreach (SteelMember3D member in staad.Members)
            {
                var v = member.VDir;
                // A near-vertical member (|Y| > 0.99) is a column, and a near-flat one (|Y| <
                // 0.01) is a beam. For example, a flat member along (0.7, 0, 0.7) in an X-main
                // module has a dot product of 0.7 with the main axis, so it becomes TransBeam.
                // Only flat members almost parallel to the main axis are LongiBeam.
                if (Math.Abs(v.Y) > 0.99) member.BeamType = BeamTypes.Column;
                else if (Math.Abs(v.Y) < 0.01)
                    member.BeamType = Math.Abs(System.Windows.Media.Media3D.Vector3D.DotProduct(v, mainV)) > 0.99 ? BeamTypes.LongiBeam : BeamTypes.TransBeam;
                else member.BeamType = BeamTypes.Bracing;
            }
            return module;
        }

        /// <summary>
        /// Returns false for a missing file, a file locked by another program, or an extension
        /// other than .xlsm/.xlsx. Otherwise it returns true only when at least one named module
        /// remains.
        /// </summary>
        public static bool ReadModuleDefineTable(string path_ModuleTable, List<ModuleDefineTable> moduleDefineTables)
        {
            if (!File.Exists(path_ModuleTable)) return false;
            if (MyFunctions.IsFileExistsAndInUsebyOther(path_ModuleTable))
            {
                // This warning box is shown before returning false, so it also appears when
                // IsValidModuleDefineTable checks a locked file.
                MessageBox.Show("Selected file is being used by other program.\rPlease try again after closing it.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            var fName = (Path.GetFileName(path_ModuleTable).ToUpper());
            // The extension is upper-cased before matching, so the test ignores case. .xlsm is
            // accepted here, although the folder search takes only .xlsx.
            switch (Path.GetExtension(path_ModuleTable).ToUpper())
            {
                case ".XLSM":
                case ".XLSX":
                    ReadModuleDefineTable_Default(path_ModuleTable, moduleDefineTables);
                    break;
                default:
                    return false;
            }
            if (moduleDefineTables != null)
            {
                // Drops modules whose names became empty once the reader removed "=" characters.
                moduleDefineTables.RemoveAll(r => r.Name == "");
            }
            if (moduleDefineTables.Count == 0) return false;
            else return true;
        }
    }
   
}

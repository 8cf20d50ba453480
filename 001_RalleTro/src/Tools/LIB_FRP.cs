/*
 * Holds a hard-coded catalogue of FRP pipe rows and looks them up. Each row ties a line-class code
 * and an inner diameter in millimetres to an NPS text, a pipe-size string and a numeric size.
 * Read_IMSI clears whatever list it is given and refills it with 108 rows: 18 sizes for each of
 * six classes. ReturnNPSnPSizeforFRPID works on the shared static DB_FRP_TBLs list, loading it on
 * first use when it is empty, and copies the matching row's values into its ref arguments.
 * ResetVBoxforFRPsPDF_IMSI does not use the catalogue: for one company and project it overwrites
 * the X/Y/Z coordinates of a box in those six classes when its east values are very large.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace RalleTro.Tools
{
    /// <summary>
    /// Fiberglass Reinforced Pipes (FRP) library.
    /// Catalogue of FRP line classes and their nominal sizes (IMSI specification).
    /// </summary>
    public static class LIB_FRP
    {
        /// <summary>
        /// In-memory list of FRP pipe dimensions and classes.
        /// </summary>
        public static List<DB_FRP_TBL> DB_FRP_TBLs = new List<DB_FRP_TBL>();

        /// <summary>
        /// Inner diameter tolerance (mm) used to match a catalogue row.
        /// </summary>
        private static readonly double TOL = 1.6;

        /// <summary>
        /// Clears the given list and fills it with the FRP pipe-dimension rows of the IMSI specification.
        /// </summary>
        /// <param name="dB_FRP_TBLs">Collection that will be filled with FRP pipe dimensions.</param>
        public static void Read_IMSI(List<DB_FRP_TBL> dB_FRP_TBLs)
        {
            // Clearing first makes the call repeatable: running it twice on the same list still
            // leaves exactly 108 rows instead of duplicates. Passing DB_FRP_TBLs itself rebuilds
            // the shared catalogue, and any rows added to it by other code are dropped.
            dB_FRP_TBLs.Clear();

            // --- C1H ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 25, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // In every row, FRP_PSIZE is built from the same text as FRP_NPS through the PSize
            // extension, and FRP_PSIZEN repeats that text as a number. When a row is added or
            // edited, all three fields must be changed together or the lookup will return
            // mismatched values.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 40, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            // Within a class the inner diameters rise in steps of at least 10 mm (40 to 50 here is
            // the smallest). That gap is much wider than the 3.2 mm window that TOL allows around
            // a target diameter, so a lookup can hit at most one row per class.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 50, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 80, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 100, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 150, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            // From 8 NPS upward in the C-classes, the inner diameter is the NPS times 25 (10 × 25
            // = 250). The smaller sizes do not follow that rule (1.5 maps to 40, 3 maps to 80), so
            // every row is listed explicitly.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 300, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 350, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 700, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            // This is the largest C1H size. A search for an inner diameter above roughly 1001.6 mm
            // in this class finds no row, and the caller's outputs stay as they were.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1H", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });

            // --- C2H ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 25, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // C2H repeats the C1H diameters and sizes exactly. Only the FRP_LINE_CLASS text tells
            // the rows apart, so a lookup must pass the class code to choose among them.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 40, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 50, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 80, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 100, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 150, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 300, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 350, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 700, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2H", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });

            // --- C3H ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 25, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // C3H uses the same diameter-to-size mapping as the other C-classes.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 40, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 50, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 80, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 100, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 150, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 300, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 350, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 700, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C3H", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });

            // --- C1L ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 25, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // C1L uses the same diameter-to-size mapping as the H classes.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 40, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 50, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 80, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 100, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 150, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 300, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 350, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 700, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C1L", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });

            // --- C2L ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 25, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // C2L has the same 18 rows. With it, five classes share one table of diameters.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 40, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 50, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 80, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 100, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 150, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 300, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 350, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 700, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "C2L", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });

            // --- K1 ---
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 32, FRP_NPS = "1", FRP_PSIZE = "1".PSize(), FRP_PSIZEN = 1.0 });
            // K1 uses a different diameter for almost every size (32 for NPS 1 against 25 in the
            // C-classes). The same measured diameter can therefore give a different size depending
            // on the class: 50 mm is NPS 1.5 here but NPS 2 in C1H.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 50, FRP_NPS = "1.5", FRP_PSIZE = "1.5".PSize(), FRP_PSIZEN = 1.5 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 63, FRP_NPS = "2", FRP_PSIZE = "2".PSize(), FRP_PSIZEN = 2.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 90, FRP_NPS = "3", FRP_PSIZE = "3".PSize(), FRP_PSIZEN = 3.0 });
            // Example: a K1 inner diameter of 109 mm differs from this row's 110 by 1, which is
            // under TOL (1.6). The lookup returns NPS "4" and size 4.0.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 110, FRP_NPS = "4", FRP_PSIZE = "4".PSize(), FRP_PSIZEN = 4.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 160, FRP_NPS = "6", FRP_PSIZE = "6".PSize(), FRP_PSIZEN = 6.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 200, FRP_NPS = "8", FRP_PSIZE = "8".PSize(), FRP_PSIZEN = 8.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 250, FRP_NPS = "10", FRP_PSIZE = "10".PSize(), FRP_PSIZEN = 10.0 });
            // Here the K1 diameters move away from round figures (315, 355, 710). Lookups must use
            // the K1 values, not the C-class values: 300 mm in K1 misses this row by 15 and finds
            // nothing.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 315, FRP_NPS = "12", FRP_PSIZE = "12".PSize(), FRP_PSIZEN = 12.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 355, FRP_NPS = "14", FRP_PSIZE = "14".PSize(), FRP_PSIZEN = 14.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 400, FRP_NPS = "16", FRP_PSIZE = "16".PSize(), FRP_PSIZEN = 16.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 450, FRP_NPS = "18", FRP_PSIZE = "18".PSize(), FRP_PSIZEN = 18.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 500, FRP_NPS = "20", FRP_PSIZE = "20".PSize(), FRP_PSIZEN = 20.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 600, FRP_NPS = "24", FRP_PSIZE = "24".PSize(), FRP_PSIZEN = 24.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 710, FRP_NPS = "28", FRP_PSIZE = "28".PSize(), FRP_PSIZEN = 28.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 800, FRP_NPS = "32", FRP_PSIZE = "32".PSize(), FRP_PSIZEN = 32.0 });
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 900, FRP_NPS = "36", FRP_PSIZE = "36".PSize(), FRP_PSIZEN = 36.0 });
            // K1 ends at the same 1000 mm / NPS 40 row as the C-classes, so all six classes cover
            // the same 18 NPS values from 1 to 40.
            dB_FRP_TBLs.Add(new DB_FRP_TBL() { FRP_LINE_CLASS = "K1", FRP_ID_MM = 1000, FRP_NPS = "40", FRP_PSIZE = "40".PSize(), FRP_PSIZEN = 40.0 });
        }

        /// <summary>
        /// Looks up the <see cref="DB_FRP_TBL"/> row for a given FRP line class and
        /// inner diameter, matching the diameter within <see cref="TOL"/>.
        /// Loads the catalogue first if it is empty. Outputs are left unchanged when no row matches.
        /// </summary>
        /// <param name="lINE_CLASS">Line-class code (e.g., "C1H", "K1").</param>
        /// <param name="iD_MM">Inner diameter (millimetres).</param>
        /// <param name="nPS">Output: NPS designation string (e.g., "1").</param>
        /// <param name="pSIZE">Output: pipe size string.</param>
        /// <param name="pSIZEN">Output: numeric pipe size.</param>
        public static void ReturnNPSnPSizeforFRPID(string lINE_CLASS, double iD_MM, ref string nPS, ref string pSIZE, ref double pSIZEN)
        {
            // The catalogue is loaded lazily, only when the shared list is empty. If other code
            // has already put any rows into DB_FRP_TBLs, Read_IMSI is not called and the search
            // runs on those rows alone.
            if (DB_FRP_TBLs.Count == 0) Read_IMSI(DB_FRP_TBLs);

            // The class match uses string ==, which is exact and case-sensitive: "c1h" matches
            // nothing, and neither does a null class. The diameter must lie strictly within TOL of
            // the row value. For example, class C1H with 51.5 gives |50 − 51.5| = 1.5 < 1.6 and
            // matches the NPS 2 row, while 47 gives 3 and matches no row.
            var searchRaw = DB_FRP_TBLs.Where(r => r.FRP_LINE_CLASS == lINE_CLASS
                                                   && DoubleExtensions.Abs(r.FRP_ID_MM - iD_MM) < TOL).ToList();

            // When nothing matches, the method returns without touching nPS, pSIZE or pSIZEN.
            // Callers must set defaults before the call and compare against them afterwards to
            // detect a miss.
            if (searchRaw.Count > 0)
            {
                // Because catalogue diameters in a class are at least 10 mm apart, searchRaw holds
                // at most one row from Read_IMSI data. First therefore does not pick between
                // competing candidates.
                var row = searchRaw.First();
                // All three outputs come from the same row, so the NPS text, size string and
                // numeric size stay consistent with each other.
                nPS   = row.FRP_NPS;
                pSIZE = row.FRP_PSIZE;
                pSIZEN= row.FRP_PSIZEN;
            }
        }

        /// <summary>
        /// For the HSC_COSMOS project of the given company, resets the box of FRP lines
        /// (C1H, C2H, C3H, C1L, C2L, K1) to ±100 around the origin when EAST1 or EAST2
        /// exceeds 2,000,000 in absolute value.
        /// </summary>
        /// <param name="company">Company name string.</param>
        /// <param name="pRJ_NAME">Project name string.</param>
        /// <param name="lINE_CLASS">Line class to test.</param>
        /// <param name="vBox">Box whose X/Y/Z coordinates are reset.</param>
        public static void ResetVBoxforFRPsPDF_IMSI(string company, string pRJ_NAME, string lINE_CLASS, VBOX vBox)
        {
            // The company is compared with the enum value's ToString text, and the project with a
            // fixed name. Both comparisons are exact and case-sensitive, and for any other company
            // or project the box is left unchanged.
            if (company == Companies.SELTATOR.ToString() && pRJ_NAME == "HSC_COSMOS")
            {
                // These are the same six class codes that Read_IMSI loads. Adding a class to the
                // catalogue does not add it here, so the two lists must be edited together.
                var lineClassList = new List<string>() { "C1H", "C2H", "C3H", "C1L", "C2L", "K1" };
                if (lineClassList.Contains(lINE_CLASS))
                {
                    // Either east value on its own is enough to trigger the reset. Example: EAST1
                    // = 2,500,000 with EAST2 = 10 resets the box, while 1,999,999 for both leaves
                    // it alone. The EAST fields themselves are only read, never changed.
                    if (DoubleExtensions.Abs(vBox.EAST1) > 2e6 || DoubleExtensions.Abs(vBox.EAST2) > 2e6)
                    {
                        // The box is overwritten with a fixed 200-unit cube centred on the origin,
                        // from −100 to 100 on each axis. Its earlier extents are discarded, not
                        // scaled or shifted.
                        vBox.X1   = -100;
                        vBox.Y1   = -100;
                        vBox.Z1   = -100;
                        vBox.X2   = 100;
                        vBox.Y2   = 100;
                        vBox.Z2   = 100;
                    }
                }
            }
        }
    }
}

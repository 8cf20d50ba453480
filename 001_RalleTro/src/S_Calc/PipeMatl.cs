/*
 * Builds an in-memory table of pipe material rows. Each row holds text identity fields, tensile
 * and yield strengths, a joint factor, and matching temperature and allowable-stress lists stored
 * as comma-separated text. ReadB313Matls_2010 is the only behaviour: it empties a list the caller
 * passes in and refills it with sixteen hard-coded rows, so the caller owns the list and loses
 * anything already in it. Nothing here parses, searches or interpolates the lists. A consumer must
 * split Temps and BAS and pair their entries by position.
 */
using System;
using System.Collections.Generic;

namespace RalleTro.S_Calc
{
    /// <summary>
    /// Plain mutable record with public setters and no validation. The constructor assigns nothing,
    /// so a new instance has null strings and zero for ID, SMTS, SMYS and E until a caller sets
    /// them.
    /// </summary>
    public class PipeMatl
    {
        /// <summary>
        /// In the table, each row has a different value here. It combines standard, grade and
        /// sometimes product form, as in "A312 TP316 Welded, Double Butt Seam", so it tells apart
        /// rows that share SNo and Grade.
        /// </summary>
        public string? MDESC { get; set; } // Material Description
        /// <summary>
        /// Every row has a different value here, and the rows run in ascending ID order. The values
        /// have gaps (2, 43, 61, 62, ...), so ID is not a list position: the row with ID 2 sits at
        /// index 0.
        /// </summary>
        public int ID { get; set; } // Index Number
        /// <summary>
        /// Not a key: "A312" and "A335" each appear in four rows, and "A53" and "A671" in two each.
        /// </summary>
        public string? SNo { get; set; }
        /// <summary>
        /// Stored with its prefix, such as "Gr.B" or "Gr.TP316". A comparison against a bare grade
        /// like "B" would fail without stripping it.
        /// </summary>
        public string? Grade { get; set; }
        /// <summary>
        /// Free text in several shapes. "-" appears where the table gives no class, and other rows
        /// use "Type S", "Type E" or the comma list "12, 22", so it cannot be read as a single
        /// number.
        /// </summary>
        public string? Class { get; set; }
        /// <summary>
        /// Note references joined without separators, as in "(26)(28)". Some rows hold "..."
        /// instead of a parenthesised list, so a parser for note numbers must handle that text.
        /// </summary>
        public string? Notes { get; set; }
        /// <summary>
        /// Mixes signed numbers such as "-425", "-50" and "-20" with the letters "B" and "C".
        /// Numeric parsing fails on the lettered rows, so callers must branch on the form.
        /// </summary>
        public string? MINTEMP { get; set; } // Minimum Temperature
        /// <summary>
        /// Text, not a number: values include "1", "4", "5A", "5B", "8" and "S-1".
        /// </summary>
        public string? PNO { get; set; } // P No.
        /// <summary>
        /// The rows use whole values 60, 70 and 75. It is a double so fractional strengths need no
        /// type change.
        /// </summary>
        public double SMTS { get; set; } // Specified Minimum Tensile Strength, (Sᵤ) ksi.
        /// <summary>
        /// Paired with SMTS in each row. The rows here range from 30 to 38.
        /// </summary>
        public double SMYS { get; set; } // Specified Minimum Yield Strength, (Sy) ksi.
        /// <summary>
        /// Entries are separated by a comma and a space. They rise by 100 from 100 to 600, then by
        /// 50. Their count varies by row: 14, 16, 18 or 24. Row 1 has 16 entries ending at 1100;
        /// the A312 rows have 24 ending at 1500.
        /// </summary>
        public string? Temps { get; set; } // Temperatures, (°F)
        /// <summary>
        /// In every row this list has exactly as many entries as Temps, and the two are read by
        /// position. In row 1, the fourth temperature, 400, pairs with 19.90. Editing one list
        /// without the other breaks the pairing for all later entries.
        /// </summary>
        public string? BAS { get; set; } // Basic Allowable Stress values, (Sh) ksi
        /// <summary>
        /// Held as digit-only text ("800", "1000" or "9999" in these rows). All of them parse as
        /// integers, but nothing here converts them.
        /// </summary>
        public string? Limit { get; set; } // Limit for Stress Intensification rule.
        /// <summary>
        /// "-" appears where the row names no matching material. Otherwise it is free text such as
        /// "A516 Gr.60" or "18Cr-8Ni pipe".
        /// </summary>
        public string? Material { get; set; } // Matching Material.
        /// <summary>
        /// The rows use one of three values: "Carbon Steel", "Stainless Steel" or "Low and
        /// Intermediate Alloy".
        /// </summary>
        public string? Cate1 { get; set; } // Category 1.
        /// <summary>
        /// Repeated across rows of the same standard, so it describes the standard rather than a
        /// single row.
        /// </summary>
        public string? Title { get; set; }
        /// <summary>
        /// This is where rows that share SNo and Grade differ. The three A312 TP316 rows read
        /// "Seamless Tube", "Electric Fusion Welded Pipe, Double Butt Seam" and "Electric Fusion
        /// Welded Pipe, Single Butt Seam".
        /// </summary>
        public string? Descr { get; set; } // Description
        /// <summary>
        /// The only numeric field that differs among the three A312 TP316 rows: 1.0, 0.85 and 0.80,
        /// while their strengths and BAS lists are identical. The rows described as seamless or
        /// 100% radiographed carry 1.0. The A53 ERW row carries 0.85.
        /// </summary>
        public double E { get; set; } // Eₙ Weld joint efficiency factor, dimensionless.
        /// <summary>
        /// The rows use "Ferritic Steels" or "Austenitic Steels". The stainless rows are the
        /// austenitic ones.
        /// </summary>
        public string? Cate2 { get; set; } // Category 2
        /// <summary>
        /// Text, not a number. Several rows share a page, for example "146" for the A106, A333,
        /// A53, API5L and A671 Gr.CC60 rows.
        /// </summary>
        public string? Page { get; set; }
        /// <summary>
        /// Text, and repeated across rows. The three A312 TP316 rows all give page "164" and line
        /// "20", so even Page with LINENO does not identify a single row.
        /// </summary>
        public string? LINENO { get; set; }
        /// <summary>
        /// Comes in two forms: a percentage such as "12.5%" and an absolute amount
        /// "0.01in./0.25mm." on the A671 rows. A reader must detect the form before using it as a
        /// number.
        /// </summary>
        public string? MT { get; set; } // The percentage of Manufacturer Thickness of pipe.

        /// <summary>
        /// Parameterless and empty, so the object initializers in ReadB313Matls_2010 start from
        /// default values and set each property themselves.
        /// </summary>
        public PipeMatl()
        { }

        /// <summary>
        /// Static loader that takes the target list from the caller instead of returning one. Each
        /// call builds sixteen new PipeMatl objects in ascending ID order, so rows from an earlier
        /// call are not reused. A second call leaves sixteen rows, not thirty-two, because of the
        /// Clear below. Rows appended by other code before the call are also removed.
        /// </summary>
        public static void ReadB313Matls_2010(List<PipeMatl> pipeMatls)
        {
            // Clear runs before any Add so that repeated calls replace the table instead of
            // appending duplicates. A null argument throws here before any row is built.
            pipeMatls.Clear();

            // Add Row 1.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A106 Gr.B",
                ID = 2,
                SNo = "A106",
                Grade = "Gr.B",
                Class = "-",
                Notes = "(57)",
                MINTEMP = "B",
                PNO = "1",
                SMTS = 60,
                SMYS = 35,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100",
                BAS = "20.00, 20.00, 20.00, 19.90, 19.00, 17.90, 17.30, 16.70, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50, 1.60, 1.00",
                Limit = "800",
                Material = "-",
                Cate1 = "Carbon Steel",
                Title = "Seamless Carbon Steel Pipe for High-Temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "31",
                MT = "12.5%",
            }
            );

            // Add Row 2.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A312 TP304 SMLS",
                ID = 43,
                SNo = "A312",
                Grade = "Gr.TP304",
                Class = "-",
                Notes = "(26)(28)",
                MINTEMP = "-425",
                PNO = "8",
                SMTS = 75,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250, 1300, 1350, 1400, 1450, 1500",
                BAS = "20.00, 20.00, 20.00, 18.60, 17.50, 16.60, 16.20, 15.80, 15.50, 15.20, 14.90, 14.60, 14.30, 14.00, 12.40, 9.80, 7.70, 6.10, 4.70, 3.70, 2.90, 2.30, 1.80, 1.40",
                Limit = "1000",
                Material = "18Cr-8Ni pipe",
                Cate1 = "Stainless Steel",
                Title = "Seamless and Welded Austenitic Stainless Steel Pipe",
                Descr = "Seamless Tube",
                E = 1.0,
                Cate2 = "Austenitic Steels",
                Page = "166",
                LINENO = "2",
                MT = "12.5%",
            }
            );

            // Add Row 3.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A312 TP316 SMLS",
                ID = 61,
                SNo = "A312",
                Grade = "Gr.TP316",
                Class = "-",
                Notes = "(26)(28)",
                MINTEMP = "-425",
                PNO = "8",
                SMTS = 75,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250, 1300, 1350, 1400, 1450, 1500",
                BAS = "20.00, 20.00, 20.00, 19.30, 18.00, 17.00, 16.60, 16.30, 16.10, 15.90, 15.70, 15.60, 15.40, 15.30, 15.10, 12.40, 9.80, 7.40, 5.50, 4.10, 3.10, 2.30, 1.70, 1.30",
                Limit = "1000",
                Material = "16Cr-12Ni-2Mo pipe",
                Cate1 = "Stainless Steel",
                Title = "Seamless and Welded Austenitic Stainless Steel Pipe",
                Descr = "Seamless Tube",
                E = 1.0,
                Cate2 = "Austenitic Steels",
                Page = "164",
                LINENO = "20",
                MT = "12.5%",
            }
            );

            // Add Row 4.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A312 TP316 Welded, Double Butt Seam",
                ID = 62,
                SNo = "A312",
                Grade = "Gr.TP316",
                Class = "-",
                Notes = "(26)(28)",
                MINTEMP = "-425",
                PNO = "8",
                SMTS = 75,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250, 1300, 1350, 1400, 1450, 1500",
                BAS = "20.00, 20.00, 20.00, 19.30, 18.00, 17.00, 16.60, 16.30, 16.10, 15.90, 15.70, 15.60, 15.40, 15.30, 15.10, 12.40, 9.80, 7.40, 5.50, 4.10, 3.10, 2.30, 1.70, 1.30",
                Limit = "1000",
                Material = "16Cr-12Ni-2Mo pipe",
                Cate1 = "Stainless Steel",
                Title = "Seamless and Welded Austenitic Stainless Steel Pipe",
                Descr = "Electric Fusion Welded Pipe, Double Butt Seam",
                E = 0.85,
                Cate2 = "Austenitic Steels",
                Page = "164",
                LINENO = "20",
                MT = "12.5%",
            }
            );

            // Add Row 5.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A312 TP316 Welded, Single Butt Seam",
                ID = 63,
                SNo = "A312",
                Grade = "Gr.TP316",
                Class = "-",
                Notes = "(26)(28)",
                MINTEMP = "-425",
                PNO = "8",
                SMTS = 75,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250, 1300, 1350, 1400, 1450, 1500",
                BAS = "20.00, 20.00, 20.00, 19.30, 18.00, 17.00, 16.60, 16.30, 16.10, 15.90, 15.70, 15.60, 15.40, 15.30, 15.10, 12.40, 9.80, 7.40, 5.50, 4.10, 3.10, 2.30, 1.70, 1.30",
                Limit = "1000",
                Material = "16Cr-12Ni-2Mo pipe",
                Cate1 = "Stainless Steel",
                Title = "Seamless and Welded Austenitic Stainless Steel Pipe",
                Descr = "Electric Fusion Welded Pipe, Single Butt Seam",
                E = 0.80,
                Cate2 = "Austenitic Steels",
                Page = "164",
                LINENO = "20",
                MT = "12.5%",
            }
            );

            // Add Row 6.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A312 TP321 SMLS",
                ID = 79,
                SNo = "A312",
                Grade = "Gr.TP321",
                Class = "-",
                Notes = "(28)(30)",
                MINTEMP = "-425",
                PNO = "8",
                SMTS = 75,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200, 1250, 1300, 1350, 1400, 1450, 1500",
                BAS = "20.00, 20.00, 20.00, 20.00, 19.30, 18.30, 17.90, 17.50, 17.20, 16.90, 16.70, 16.50, 16.40, 16.20, 12.30, 9.10, 6.90, 5.40, 4.10, 3.20, 2.50, 1.90, 1.50, 1.10",
                Limit = "1000",
                Material = "18Cr-10Ni-Ti pipe smls <= 3/8 in. thk & wld",
                Cate1 = "Stainless Steel",
                Title = "Seamless and Welded Austenitic Stainless Steel Pipe",
                Descr = "Seamless Tube",
                E = 1.0,
                Cate2 = "Austenitic Steels",
                Page = "164",
                LINENO = "13",
                MT = "12.5%",
            }
            );

            // Add Row 7.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A333 Gr.6 SMLS",
                ID = 112,
                SNo = "A333",
                Grade = "Gr.6",
                Class = "-",
                Notes = "(57)",
                MINTEMP = "-50",
                PNO = "1",
                SMTS = 60,
                SMYS = 35,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100",
                BAS = "20.00, 20.00, 20.00, 19.90, 19.00, 17.90, 17.30, 16.70, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50, 1.60, 1.00",
                Limit = "800",
                Material = "-",
                Cate1 = "Carbon Steel",
                Title = "Seamless Carbon Steel Pipe for Low-temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "32",
                MT = "12.5%",
            }
            );

            // Add Row 8.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A335 P11",
                ID = 127,
                SNo = "A335",
                Grade = "Gr.P11",
                Class = "-",
                Notes = "...",
                MINTEMP = "-20",
                PNO = "4",
                SMTS = 60,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200",
                BAS = "20.00, 18.70, 18.00, 17.50, 17.20, 16.70, 16.20, 15.60, 15.20, 15.00, 14.50, 12.80, 9.30, 6.30, 4.20, 2.80, 1.90, 1.20",
                Limit = "9999",
                Material = "1.25Cr-1/2Mo",
                Cate1 = "Low and Intermediate Alloy",
                Title = "Seamless Ferritic Alloy Steel Pipe for High-Temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "154",
                LINENO = "17",
                MT = "12.5%",
            }
            );

            // Add Row 9.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A335 P22",
                ID = 132,
                SNo = "A335",
                Grade = "Gr.P22",
                Class = "-",
                Notes = "(72)(75)",
                MINTEMP = "-20",
                PNO = "5A",
                SMTS = 60,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200",
                BAS = "20.00, 18.50, 18.00, 17.90, 17.90, 17.90, 17.90, 17.90, 17.90, 17.80, 14.50, 12.80, 10.80, 7.80, 5.10, 3.20, 2.00, 1.60",
                Limit = "9999",
                Material = "2.25Cr-1Mo",
                Cate1 = "Low and Intermediate Alloy",
                Title = "Seamless Ferritic Alloy Steel Pipe for High-Temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "156",
                LINENO = "3",
                MT = "12.5%",
            }
            );

            // Add Row 10.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A335 P5",
                ID = 133,
                SNo = "A335",
                Grade = "Gr.P5",
                Class = "-",
                Notes = "...",
                MINTEMP = "-20",
                PNO = "5B",
                SMTS = 60,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200",
                BAS = "20.00, 18.10, 17.40, 17.20, 17.10, 16.80, 16.60, 16.30, 13.20, 12.80, 12.10, 10.90, 8.00, 5.80, 4.20, 2.90, 1.80, 1.00",
                Limit = "9999",
                Material = "5Cr-1/2Mo",
                Cate1 = "Low and Intermediate Alloy",
                Title = "Seamless Ferritic Alloy Steel Pipe for High-Temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "154",
                LINENO = "21",
                MT = "12.5%",
            }
            );

            // Add Row 11.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A335 P9",
                ID = 136,
                SNo = "A335",
                Grade = "Gr.P9",
                Class = "-",
                Notes = "...",
                MINTEMP = "-20",
                PNO = "5B",
                SMTS = 60,
                SMYS = 30,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100, 1150, 1200",
                BAS = "20.00, 18.10, 17.40, 17.20, 17.10, 16.80, 16.60, 16.30, 13.20, 12.80, 12.10, 11.40, 10.60, 7.40, 5.00, 3.30, 2.20, 1.50",
                Limit = "9999",
                Material = "9Cr-1Mo",
                Cate1 = "Low and Intermediate Alloy",
                Title = "Seamless Ferritic Alloy Steel Pipe for High-Temperature Service",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "154",
                LINENO = "25",
                MT = "12.5%",
            }
            );

            // Add Row 12.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A53 Gr.B SMLS",
                ID = 276,
                SNo = "A53",
                Grade = "Gr.B",
                Class = "Type S",
                Notes = "(57)(59)",
                MINTEMP = "B",
                PNO = "1",
                SMTS = 60,
                SMYS = 35,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100",
                BAS = "20.00, 20.00, 20.00, 19.90, 19.00, 17.90, 17.30, 16.70, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50, 1.60, 1.00",
                Limit = "800",
                Material = "-",
                Cate1 = "Carbon Steel",
                Title = "Pipe, Steel, Black and Hot-Dipped, Zinc Coated, Welded and Seamless",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "30",
                MT = "12.5%",
            }
            );

            // Add Row 13.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A53 Gr.B ERW",
                ID = 277,
                SNo = "A53",
                Grade = "Gr.B",
                Class = "Type E",
                Notes = "(57)(59)",
                MINTEMP = "B",
                PNO = "1",
                SMTS = 60,
                SMYS = 35,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100",
                BAS = "20.00, 20.00, 20.00, 19.90, 19.00, 17.90, 17.30, 16.70, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50, 1.60, 1.00",
                Limit = "800",
                Material = "-",
                Cate1 = "Carbon Steel",
                Title = "Pipe, Steel, Black and Hot-Dipped, Zinc Coated, Welded and Seamless",
                Descr = "Electric Resistance Welded",
                E = 0.85,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "30",
                MT = "12.5%",
            }
            );

            // Add Row 14.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A671 Gr.CC60 CL12",
                ID = 287,
                SNo = "A671",
                Grade = "Gr.CC60",
                Class = "12, 22",
                Notes = "(57)(67)",
                MINTEMP = "C",
                PNO = "1",
                SMTS = 60,
                SMYS = 32,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000",
                BAS = "20.00, 19.50, 18.90, 18.20, 17.40, 16.40, 15.80, 15.30, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50",
                Limit = "800",
                Material = "A516 Gr.60",
                Cate1 = "Carbon Steel",
                Title = "Electric-Fusion-Welded Steel Pipe for Atmospheric and Low-Temperatures",
                Descr = "Electric Fusion Welded Pipe, 100% Radiographed",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "23",
                MT = "0.01in./0.25mm.",
            }
            );

            // Add Row 15.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "A671 Gr.CC70 CL12",
                ID = 291,
                SNo = "A671",
                Grade = "Gr.CC70",
                Class = "12, 22",
                Notes = "(57)(67)",
                MINTEMP = "B",
                PNO = "1",
                SMTS = 70,
                SMYS = 38,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000",
                BAS = "23.30, 23.20, 22.40, 21.60, 20.60, 19.40, 18.80, 18.10, 14.80, 12.00, 9.30, 6.70, 4.00, 2.50",
                Limit = "800",
                Material = "A516 Gr.70",
                Cate1 = "Carbon Steel",
                Title = "Electric-Fusion-Welded Steel Pipe for Atmospheric and Low-Temperatures",
                Descr = "Electric Fusion Welded Pipe, 100% Radiographed",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "148",
                LINENO = "16",
                MT = "0.01in./0.25mm.",
            }
            );

            // Add Row 16.
            pipeMatls.Add(new PipeMatl
            {
                MDESC = "API5L Gr.B SMLS",
                ID = 411,
                SNo = "API5L",
                Grade = "Gr.B",
                Class = "-",
                Notes = "(57)(59)(77)",
                MINTEMP = "B",
                PNO = "S-1",
                SMTS = 60,
                SMYS = 35,
                Temps = "100, 200, 300, 400, 500, 600, 650, 700, 750, 800, 850, 900, 950, 1000, 1050, 1100",
                BAS = "20.00, 20.00, 20.00, 19.90, 19.00, 17.90, 17.30, 16.70, 13.90, 11.40, 8.70, 5.90, 4.00, 2.50, 1.60, 1.00",
                Limit = "800",
                Material = "-",
                Cate1 = "Carbon Steel",
                Title = "Line Pipe",
                Descr = "Seamless Pipe",
                E = 1.0,
                Cate2 = "Ferritic Steels",
                Page = "146",
                LINENO = "36",
                MT = "12.5%",
            }
            );
        }
    }
}

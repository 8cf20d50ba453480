/*
 * Builds an in-memory table of flange materials for the SI data set, held in a caller-supplied
 * list. ReadFMatls_SI empties that list and refills it in a fixed order, starting with a
 * placeholder entry whose ID is 0. Each entry carries specification, grade, class and SIZE text,
 * descriptor enums and a list of integer PMatls codes. Some entries also carry parallel
 * temperature and yield-strength lists. Entries without their own curve leave those lists null and
 * set FMatlDescYS to the descriptor of an entry that has one. A final pass looks for entries that
 * share PMatls codes, and two small property-only classes follow the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static RalleTro.Tools.OPT_FMATL_TBL;

namespace RalleTro.Tools
{
    //Flange material table
    public class FlangeMatl
    {
        /// <summary>
        /// Identifier of the entry; 0 is taken by the placeholder, and the table uses both positive
        /// IDs and negative ones (-103, -175, -338, -340), so code that looks entries up must not
        /// assume IDs are positive.
        /// </summary>
        public int ID = 0;
        /// <summary>
        /// The placeholder uses "NA" here; real entries use the specification text that also begins
        /// their FMatlDesc name.
        /// </summary>
        public string SNo = "";     //Specifications (A182/-SA182/--)
        public string Grade = "";   //(F11/F22/F304/--)
        /// <summary>
        /// The placeholder uses "NA", while entries with no class (F304, F316, F5 and others) use
        /// the empty string, so a test for "no class" has to handle both.
        /// </summary>
        public string Class = "";   //Option for Class(1/2/3/--)
        /// <summary>
        /// Values in this table are either "NA" or two comma-separated tokens such as "-,-" or
        /// "-,5"; nothing in this file splits or reads them.
        /// </summary>
        public string SIZE = "";
        /// <summary>
        /// Descriptor naming this entry itself; each entry below has a different value.
        /// </summary>
        public FMatlDescs FMatlDesc; //(A105/F11Cl2/--)
        /// <summary>
        /// Descriptor of the entry whose Temps/YSs curve applies, equal to FMatlDesc when this
        /// entry holds its own curve; the placeholder never sets it, so it keeps the enum's default
        /// value.
        /// </summary>
        public FMatlDescs FMatlDescYS;
        /// <summary>
        /// Starts as an empty list rather than null, so the placeholder, which sets no codes, is
        /// still safe for the Contains checks in the final pass.
        /// </summary>
        public List<int> PMatls = new List<int>();      //list of Pmatls
        /// <summary>
        /// Parallel to YSs: index i of Temps pairs with index i of YSs; null for the placeholder
        /// and for every entry that borrows its curve through FMatlDescYS.
        /// </summary>
        public List<double> Temps;
        /// <summary>
        /// Yield strengths matching Temps one-to-one; null under the same conditions as Temps.
        /// </summary>
        public List<double> YSs;
        /// <summary>
        /// Fills the passed list in place and returns nothing; the list must not be null, and its
        /// previous contents are discarded, so the resulting order is exactly the order of the Add
        /// calls below.
        /// </summary>
        public static void ReadFMatls_SI(List<FlangeMatl> FMatls)
        {
            // Each TRefs_/YSs_ pair must keep the same length and order, because they are copied
            // into Temps and YSs and read by index; for example TRefs_A105[6] is 200 and
            // YSs_A105[6] is 213, so A105 pairs 200 with 213. Every curve shown falls as
            // temperature rises or stays flat.
            double[] TRefs_A105 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A105 = new double[] { 248, 233, 227, 223, 219, 216, 213, 209, 204, 199, 194, 188, 183, 177, 171, 166, 162, 158, 154, 150 };

            double[] TRefs_A182_F11_CL2 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F11_CL2 = new double[] { 276, 262, 253, 247, 242, 237, 233, 229, 225, 222, 219, 215, 211, 208, 204, 199, 195, 189, 183, 176 };

            double[] TRefs_A182_F22_CL3 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F22_CL3 = new double[] { 310, 293, 282, 276, 271, 267, 263, 260, 258, 256, 253, 251, 248, 245, 241, 237, 232, 225, 218, 210 };

            double[] TRefs_F304 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_F304 = new double[] { 207, 184, 170, 161, 154, 148, 144, 139, 135, 132, 129, 126, 123, 121, 118, 117, 114, 112, 110, 108 };

            double[] TRefs_A182_F304L = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            // Values carry decimals (98.9, 97.1), which is why the lists are double rather than
            // int.
            double[] YSs_A182_F304L = new double[] { 172, 157, 146, 138, 132, 126, 121, 117, 114, 111, 108, 106, 104, 103, 101, 100, 98.9, 97.1, 95.2, 93 };

            double[] TRefs_A182_F316 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F316 = new double[] { 207, 189, 176, 168, 161, 154, 148, 144, 139, 136, 132, 129, 127, 125, 123, 122, 121, 120, 118, 117 };

            double[] TRefs_A182_F316L = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F316L = new double[] { 172, 157, 145, 137, 131, 125, 121, 118, 114, 111, 109, 107, 105, 103, 101, 99.4, 97.5, 95.7, 93.8, 92 };

            double[] TRefs_A182_F321 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F321 = new double[] { 207, 194, 184, 177, 171, 165, 160, 154, 150, 146, 142, 139, 136, 133, 132, 130, 128, 127, 126, 125 };

            double[] TRefs_A182_F347 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            // The last four points are all 139, so this curve is flat from 450 to 525.
            double[] YSs_A182_F347 = new double[] { 207, 197, 189, 182, 177, 172, 166, 162, 157, 154, 150, 147, 145, 142, 141, 140, 139, 139, 139, 139 };

            double[] TRefs_A182_F5 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F5 = new double[] { 276, 257, 248, 243, 240, 238, 237, 237, 236, 234, 233, 231, 228, 224, 219, 213, 206, 197, 187, 176 };

            double[] TRefs_A182_F9 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F9 = new double[] { 379, 354, 341, 334, 330, 327, 326, 325, 324, 322, 320, 318, 314, 308, 301, 292, 282, 270, 257, 242 };

            double[] TRefs_A182_F91 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A182_F91 = new double[] { 414, 394, 384, 380, 378, 378, 377, 377, 377, 377, 377, 375, 371, 366, 358, 348, 337, 322, 306, 288 };


            double[] TRefs_A350_LF3 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350, 375, 400, 425, 450, 475, 500, 525 };
            double[] YSs_A350_LF3 = new double[] { 259, 244, 235, 232, 229, 225, 221, 217, 212, 206, 199, 191, 182, 173, 163, 152, 142, 132, 122, 112 };

            // Only 13 points, ending at 350, against 20 points up to 525 for most other grades;
            // data for this grade stops at 350.
            double[] TRefs_F51 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325, 350 };
            double[] YSs_F51 = new double[] { 448, 418, 395, 381, 370, 361, 354, 349, 344, 339, 334, 328, 322 };

            // Only 12 points, ending at 325, the shortest range in the table.
            double[] TRefs_F55 = new double[] { 40, 65, 100, 125, 150, 175, 200, 225, 250, 275, 300, 325 };
            double[] YSs_F55 = new double[] { 550, 489, 455, 437, 424, 415, 409, 405, 404, 403, 402, 401 };



            // Clearing first means calling the method again rebuilds the table instead of
            // appending a second copy of every entry.
            FMatls.Clear();

            // Placeholder entry at index 0 with ID 0, "NA" text, no PMatls codes and no curve; it
            // is added before the real materials so it always comes first.
            FMatls.Add(new FlangeMatl()
            {//Added in RalleTro_2_4_30
                ID = 0,
                FMatlDesc = FMatlDescs.NA,
                SNo = "NA",
                Grade = "NA",
                Class = "NA",
                SIZE = "NA"
            });
            {
                
                // A105 holds its own curve, and its PMatls list (14 codes) is the longest in the
                // table.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 103,
                    FMatlDesc = FMatlDescs.A105,
                    FMatlDescYS = FMatlDescs.A105,
                    SNo = "A105",
                    Grade = "A105",
                    Class = "A105",
                    SIZE = "-,-",
                    Temps = TRefs_A105.ToList(),
                    YSs = YSs_A105.ToList(),
                    PMatls = new List<int>(new int[] { 1, 101, 102, 105, 106, 305, 330, 357, 358, 367, 380, 381, 382, 383 })
                };

                FMatls.Add(FMatl);
            }
            {
                // This entry has no Temps/YSs; FMatlDescYS points at A105, so the A105 curve is
                // the one that applies to it.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = -103,
                    FMatlDesc = FMatlDescs.A350_LF2_CL1,
                    FMatlDescYS = FMatlDescs.A105,
                    SNo = "A350",
                    Grade = "LF2",
                    Class = "1",
                    SIZE = "-,-",
                    PMatls = new List<int>(new int[] { 177, 355, 356, 364 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Has its own curve, so FMatlDesc and FMatlDescYS are the same descriptor.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 115,
                    FMatlDesc = FMatlDescs.A182_F11_CL2,
                    FMatlDescYS = FMatlDescs.A182_F11_CL2,
                    SNo = "A182",
                    Grade = "F11",
                    Class = "2",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F11_CL2.ToList(),
                    YSs = YSs_A182_F11_CL2.ToList(),
                    PMatls = new List<int>(new int[] { 181, 379 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                   
                    ID = 123,
                    FMatlDesc = FMatlDescs.A182_F22_CL3,
                    FMatlDescYS = FMatlDescs.A182_F22_CL3,
                    SNo = "A182",
                    Grade = "F22",
                    Class = "3",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F22_CL3.ToList(),
                    YSs = YSs_A182_F22_CL3.ToList(),
                    PMatls = new List<int>(new int[] { 185 })
                };

                FMatls.Add(FMatl);
            }

            {
                // Class is empty rather than "NA", and SIZE is "-,5", the form shared by the F304,
                // F316 and F321 families.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 124,
                    FMatlDesc = FMatlDescs.A182_F304,
                    FMatlDescYS = FMatlDescs.A182_F304,
                    SNo = "A182",
                    Grade = "F304",
                    Class = "",
                    SIZE = "-,5",
                    Temps = TRefs_F304.ToList(),
                    YSs = YSs_F304.ToList(),
                    PMatls = new List<int>(new int[] { 155, 192, 193, 194, 195, 384 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Has no curve of its own and borrows the F304 curve through FMatlDescYS, even
                // though its FMatlDesc differs.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 125,
                    FMatlDesc = FMatlDescs.A182_F304H,
                    FMatlDescYS = FMatlDescs.A182_F304,
                    SNo = "A182",
                    Grade = "F304H",
                    Class = "",
                    SIZE = "-,5",
                    PMatls = new List<int>(new int[] { 156 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Uses its own F304L curve, not the F304 one, so FMatlDescYS matches its own
                // FMatlDesc.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 126,
                    FMatlDesc = FMatlDescs.A182_F304L,
                    FMatlDescYS = FMatlDescs.A182_F304L,
                    SNo = "A182",
                    Grade = "F304L",
                    Class = "",
                    SIZE = "-,5",
                    Temps = TRefs_A182_F304L.ToList(),
                    YSs = YSs_A182_F304L.ToList(),
                    PMatls = new List<int>(new int[] { 157, 196 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 129,
                    FMatlDesc = FMatlDescs.A182_F316,
                    FMatlDescYS = FMatlDescs.A182_F316,
                    SNo = "A182",
                    Grade = "F316",
                    Class = "",
                    SIZE = "-,5",
                    Temps = TRefs_A182_F316.ToList(),
                    YSs = YSs_A182_F316.ToList(),
                    PMatls = new List<int>(new int[] { 163, 213, 214, 215, 216 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Has no curve; yield data comes from the F316 entry through FMatlDescYS.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 130,
                    FMatlDesc = FMatlDescs.A182_F316H,
                    FMatlDescYS = FMatlDescs.A182_F316,
                    SNo = "A182",
                    Grade = "F316H",
                    Class = "",
                    SIZE = "-,5",
                    PMatls = new List<int>(new int[] { 164 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 131,
                    FMatlDesc = FMatlDescs.A182_F316L,
                    FMatlDescYS = FMatlDescs.A182_F316L,
                    SNo = "A182",
                    Grade = "F316L",
                    Class = "",
                    SIZE = "-,5",
                    Temps = TRefs_A182_F316L.ToList(),
                    YSs = YSs_A182_F316L.ToList(),
                    PMatls = new List<int>(new int[] { 165 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 133,
                    FMatlDesc = FMatlDescs.A182_F321,
                    FMatlDescYS = FMatlDescs.A182_F321,
                    SNo = "A182",
                    Grade = "F321",
                    Class = "",
                    SIZE = "-,5",
                    Temps = TRefs_A182_F321.ToList(),
                    YSs = YSs_A182_F321.ToList(),
                    PMatls = new List<int>(new int[] { 168, 226, 227, 228 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Has no curve; yield data comes from the F321 entry through FMatlDescYS.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 134,
                    FMatlDesc = FMatlDescs.A182_F321H,
                    FMatlDescYS = FMatlDescs.A182_F321,
                    SNo = "A182",
                    Grade = "F321H",
                    Class = "",
                    SIZE = "-,5",
                    PMatls = new List<int>(new int[] { 169 })
                };

                FMatls.Add(FMatl);
            }
            {
                // SIZE is "-,-" here, unlike the "-,5" used by the F304, F316 and F321 entries.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 135,
                    FMatlDesc = FMatlDescs.A182_F347,
                    FMatlDescYS = FMatlDescs.A182_F347,
                    SNo = "A182",
                    Grade = "F347",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F347.ToList(),
                    YSs = YSs_A182_F347.ToList(),
                    PMatls = new List<int>(new int[] { 170 })
                };

                FMatls.Add(FMatl);
            }
            {
                // Has no curve; borrows the F347 curve through FMatlDescYS.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 136,
                    FMatlDesc = FMatlDescs.A182_F347H,
                    FMatlDescYS = FMatlDescs.A182_F347,
                    SNo = "A182",
                    Grade = "F347H",
                    Class = "",
                    SIZE = "-,-",
                    PMatls = new List<int>(new int[] { 171 })
                };

                FMatls.Add(FMatl);
            }

            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 139,
                    FMatlDesc = FMatlDescs.A182_F5,
                    FMatlDescYS = FMatlDescs.A182_F5,
                    SNo = "A182",
                    Grade = "F5",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F5.ToList(),
                    YSs = YSs_A182_F5.ToList(),
                    PMatls = new List<int>(new int[] { 186, 374 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 142,
                    FMatlDesc = FMatlDescs.A182_F9,
                    FMatlDescYS = FMatlDescs.A182_F9,
                    SNo = "A182",
                    Grade = "F9",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F9.ToList(),
                    YSs = YSs_A182_F9.ToList(),
                    PMatls = new List<int>(new int[] { 190, 375 })
                };

                FMatls.Add(FMatl);
            }
            {
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = 143,
                    FMatlDesc = FMatlDescs.A182_F91,
                    FMatlDescYS = FMatlDescs.A182_F91,
                    SNo = "A182",
                    Grade = "F91",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_A182_F91.ToList(),
                    YSs = YSs_A182_F91.ToList(),
                    PMatls = new List<int>(new int[] { 191})
                };

                FMatls.Add(FMatl);
            }
            {
                // Negative ID; this entry's only PMatls code is 175.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = -175,
                    FMatlDesc = FMatlDescs.A350_LF3,
                    FMatlDescYS = FMatlDescs.A350_LF3,
                    SNo = "A350",
                    Grade = "LF3",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_A350_LF3.ToList(),
                    YSs = YSs_A350_LF3.ToList(),
                    PMatls = new List<int>(new int[] { 175 })
                };

                FMatls.Add(FMatl);

            }
            {
                // Negative ID; uses the shorter 13-point curve that ends at 350.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = -338,
                    FMatlDesc = FMatlDescs.A182_F51,
                    FMatlDescYS = FMatlDescs.A182_F51,
                    SNo = "A182",
                    Grade = "F51",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_F51.ToList(),
                    YSs = YSs_F51.ToList(),
                    PMatls = new List<int>(new int[] { 338 })
                };

                FMatls.Add(FMatl);

            }
            {
                // Negative ID; uses the 12-point curve that ends at 325.
                FlangeMatl FMatl = new FlangeMatl()
                {
                    ID = -340,
                    FMatlDesc = FMatlDescs.A182_F55,
                    FMatlDescYS = FMatlDescs.A182_F55,
                    SNo = "A182",
                    Grade = "F55",
                    Class = "",
                    SIZE = "-,-",
                    Temps = TRefs_F55.ToList(),
                    YSs = YSs_F55.ToList(),
                    PMatls = new List<int>(new int[] { 340 })
                };

                FMatls.Add(FMatl);

            }
            {
                //Added in RalleTro_2_4_30
                foreach (FlangeMatl FMatl in FMatls)
                {
                    // For each entry, collects every other entry (compared by reference) whose
                    // PMatls list shares at least one code with it; this checks every pair of
                    // entries. With the codes listed above no two entries share a code, so the
                    // result is empty for every entry.
                    var SimilarMatls = FMatls.Where(r => (r != FMatl) && r.PMatls.Where(x => FMatl.PMatls.Contains(x)).Count() > 0).ToList();
                    // The message is built only when at least one other entry shares a code.
                    if (SimilarMatls.Count() > 0)
                    {
                        // Joins the entry's ID and the IDs of the matching entries with "@"; for
                        // example, if entries 103 and 115 both listed code 181, the text for entry
                        // 103 would be "103@115".
                        string Msg = FMatl.ID + "@" + string.Join("@", SimilarMatls.Select(r => r.ID.ToString()));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Property-only class pairing a PSize text with a numeric OD; it has no logic of its own.
    /// </summary>
    public class PSizevsOD
    {
        public string PSize { get; set; } = "";
        /// <summary>
        /// Defaults to 0 when OD is not set.
        /// </summary>
        public double OD { get; set; } = 0;
    }

    /// <summary>
    /// Property-only class pairing a DateTime with a RECENTFOLDER text.
    /// </summary>
    public class RECENTFOLDER_DATE_TBL
    {
        /// <summary>
        /// Has no initializer, so it stays at DateTime's default value until set; RECENTFOLDER, in
        /// contrast, starts as an empty string.
        /// </summary>
        public DateTime DATE { get; set; }
        public string RECENTFOLDER { get; set; } = "";
    }
}

/*
 * Builds a fixed lookup table of category rows, each pairing a numeric ID with a short class
 * string and two boolean flags, and keeps a separate array of class strings beside it. Read fills
 * a caller-supplied list with 344 rows in one pass, but only when that list is empty, so it acts
 * as a one-time loader for whatever list it is handed. Read never touches the static list field by
 * itself; that field starts empty. SUPP_CATES is a standalone set of 45 class strings, and each of
 * them also occurs in the table as a class with both flags false.
 */
using System.Collections.Generic;

namespace RalleTro.Tools
{
    /// <summary>
    /// Holds the table data and nothing else. Its only state is the two public static members, and
    /// both can be changed by any caller. An edit made through either one is therefore seen by
    /// every other user of it in the process.
    /// </summary>
    public static class LIB_IDF_CATES
    {
        
        /// <summary>
        /// Shared list that starts with zero rows. Read fills the list it receives, not this field,
        /// so this field gains rows when it is the argument, as in Read(IDF_CATES_TBLs). Calling
        /// Read with a different list leaves this one empty. The field is not readonly, so the
        /// whole list can also be replaced.
        /// </summary>
        public static List<IDF_CATES_TBL> IDF_CATES_TBLs = new List<IDF_CATES_TBL>();
        /// <summary>
        /// Appends 344 rows in one fixed order: IDs 1 to 229 in steps of one, then IDs 300 to 414
        /// in steps of one, with no row between 230 and 299. Each row sets only the ID, the class
        /// and the two flags through an object initializer, so any other property of the row type
        /// keeps its default value. A null argument fails at the Count check with a
        /// NullReferenceException before anything is added.
        /// </summary>
        public static void Read(List<IDF_CATES_TBL> iDF_CATES_TBLs)
        {
            {
                // The guard checks only whether the list has any element, not what those elements
                // are. A list that already holds 5 unrelated rows stays at 5 rows. A second call
                // on a filled list adds nothing, so the list stays at 344 rather than growing to
                // 688. To reload, the caller must clear the list first. The braces around this
                // check form a plain block and change nothing.
                if (iDF_CATES_TBLs.Count > 0) return;
            }
               // First row, ID 1 at index 0. Rows are added in ascending order with no gaps up to
               // ID 229, so in that range every row sits at index ID - 1; for example, ID 13 is at
               // index 12. This class also appears in SUPP_CATES and, like every string listed
               // there, has both flags false.
               iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=1,IDFC_CLASS="ANCH",IDFC_ISEL=false,IDFC_ISRB=false});
                // First row with both flags true, which is the most common combination in the
                // table. Across all 344 rows only three combinations occur: both true, ISEL true
                // with ISRB false, and both false. A new row with ISRB true and ISEL false would
                // be the first of its kind.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=2,IDFC_CLASS="ARFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=3,IDFC_CLASS="ARSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=4,IDFC_CLASS="AVBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=5,IDFC_CLASS="AVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=6,IDFC_CLASS="AVSW",IDFC_ISEL=true,IDFC_ISRB=true});
                // First class with a digit inside it. Digits also appear in C3FL, CU45, V3FL,
                // K8FL, FF4P and others, so class text is not purely alphabetic, and any check
                // that expects only letters would reject real rows.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=7,IDFC_CLASS="B2FL",IDFC_ISEL=true,IDFC_ISRB=true});
                // First row with ISEL true but ISRB false. Classes with similar letters can carry
                // different flags: BEFL here differs from BOFL and BRFL just below, which have
                // both flags true. The flags therefore cannot be worked out from the class text,
                // and each row has to be read on its own.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=8,IDFC_CLASS="BEFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=9,IDFC_CLASS="BLLM",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=10,IDFC_CLASS="BOBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=11,IDFC_CLASS="BOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=12,IDFC_CLASS="BRFL",IDFC_ISEL=true,IDFC_ISRB=true});
                // First class of only two characters. Class lengths here run from two ("BW") to
                // seven ("COMMENT"), with some of three ("BWD"), five ("EXBW_") and six ("NOZZLE",
                // "LNNO_6"). Code that splits, pads or slices these strings cannot assume a fixed
                // width of four.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=13,IDFC_CLASS="BW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=14,IDFC_CLASS="C3FL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=15,IDFC_CLASS="CABW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=16,IDFC_CLASS="CAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=17,IDFC_CLASS="CEBW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=18,IDFC_CLASS="CESC",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=19,IDFC_CLASS="CESW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=20,IDFC_CLASS="CKBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=21,IDFC_CLASS="CKFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=22,IDFC_CLASS="CKSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=23,IDFC_CLASS="CLSS",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=24,IDFC_CLASS="COBW",IDFC_ISEL=true,IDFC_ISRB=false});
                // This class text is an ordinary word stored as data. Nothing in this file treats
                // it specially, and it matches like any other class string.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=25,IDFC_CLASS="COMMENT",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=26,IDFC_CLASS="COSW",IDFC_ISEL=true,IDFC_ISRB=false});
                // COSC is listed after COSW although it sorts before it alphabetically, and DRSW
                // at ID 39 likewise comes before DRBW at ID 40. The list is ordered by ID, not by
                // class, so finding a row by class needs a linear scan or a separately built
                // index, not a binary search on the text.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=27,IDFC_CLASS="COSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=28,IDFC_CLASS="CP",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=29,IDFC_CLASS="CPBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=30,IDFC_CLASS="CPSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=31,IDFC_CLASS="CRBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=32,IDFC_CLASS="CRFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=33,IDFC_CLASS="CSBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=34,IDFC_CLASS="CU45",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=35,IDFC_CLASS="CVBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=36,IDFC_CLASS="CVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                // The trailing underscore makes this a different string from "EXBW" at ID 327.
                // With the ordinal equality that C# uses for strings by default, a lookup for
                // "EXBW" finds ID 327, with ISRB false, and never this row, with ISRB true. Which
                // spelling a caller passes therefore changes the flag it gets back.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=37,IDFC_CLASS="CVSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=38,IDFC_CLASS="CVSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=39,IDFC_CLASS="DRSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=40,IDFC_CLASS="DRBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=41,IDFC_CLASS="EEFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=42,IDFC_CLASS="ELBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=43,IDFC_CLASS="ELCP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=44,IDFC_CLASS="ELSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=45,IDFC_CLASS="ELSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=46,IDFC_CLASS="EPBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=47,IDFC_CLASS="EPSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=48,IDFC_CLASS="ETBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=49,IDFC_CLASS="EUBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=50,IDFC_CLASS="EVBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=51,IDFC_CLASS="EXBW_",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=52,IDFC_CLASS="EXFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=53,IDFC_CLASS="EXSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=54,IDFC_CLASS="FIFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=55,IDFC_CLASS="FL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=56,IDFC_CLASS="FLBL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=57,IDFC_CLASS="FLFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=58,IDFC_CLASS="FLLB",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=59,IDFC_CLASS="FLOR",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=60,IDFC_CLASS="FLOW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=61,IDFC_CLASS="FLSO",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=62,IDFC_CLASS="FLRC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=63,IDFC_CLASS="FLSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=64,IDFC_CLASS="FLSE",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=65,IDFC_CLASS="FLSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=66,IDFC_CLASS="FLWN",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=67,IDFC_CLASS="FPFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=68,IDFC_CLASS="FPPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=69,IDFC_CLASS="FTFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=70,IDFC_CLASS="FXFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=71,IDFC_CLASS="GABW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=72,IDFC_CLASS="GASK",IDFC_ISEL=true,IDFC_ISRB=false});
                // The asterisk is a literal character of the class, not a wildcard. Nothing here
                // does pattern matching, so with plain string equality only the exact four
                // characters "GRD*" match this row, and neither "GRD1" nor "GRD" does.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=73,IDFC_CLASS="GRD*",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=74,IDFC_CLASS="GOBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=75,IDFC_CLASS="GOWW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=76,IDFC_CLASS="GTBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=77,IDFC_CLASS="GTWW",IDFC_ISEL=true,IDFC_ISRB=true});
                // HANG, like ANCH at ID 1, is also listed in SUPP_CATES. That array repeats the
                // text rather than referring to these rows, so renaming a class here leaves the
                // array with the old text until it is edited as well.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=78,IDFC_CLASS="HANG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=79,IDFC_CLASS="HCSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=80,IDFC_CLASS="IDFL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=81,IDFC_CLASS="IDPL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=82,IDFC_CLASS="IIBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=83,IDFC_CLASS="IIFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=84,IDFC_CLASS="IISC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=85,IDFC_CLASS="IOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=86,IDFC_CLASS="IRBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=87,IDFC_CLASS="IRFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=88,IDFC_CLASS="ITFL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=89,IDFC_CLASS="IYFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=90,IDFC_CLASS="KABW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=91,IDFC_CLASS="KACP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=92,IDFC_CLASS="KASC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=93,IDFC_CLASS="KASW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=94,IDFC_CLASS="KSBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=95,IDFC_CLASS="KSFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=96,IDFC_CLASS="LABW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=97,IDFC_CLASS="LASC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=98,IDFC_CLASS="LASW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=99,IDFC_CLASS="MISC",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=100,IDFC_CLASS="LGBW",IDFC_ISEL=true,IDFC_ISRB=true});
                // The underscore-and-digit suffix makes LNNO_6 and LNNO_7 two distinct classes
                // with consecutive IDs 101 and 102. They are separate rows, and both have both
                // flags false.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=101,IDFC_CLASS="LNNO_6",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=102,IDFC_CLASS="LNNO_7",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=103,IDFC_CLASS="NBSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=104,IDFC_CLASS="NCBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=105,IDFC_CLASS="NCCP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=106,IDFC_CLASS="NCFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=107,IDFC_CLASS="NCSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=108,IDFC_CLASS="NCSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=109,IDFC_CLASS="NIBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=110,IDFC_CLASS="NIFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=111,IDFC_CLASS="NISC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=112,IDFC_CLASS="NMPL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=113,IDFC_CLASS="NMPP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=114,IDFC_CLASS="NOZZLE",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=115,IDFC_CLASS="NTFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=116,IDFC_CLASS="OP",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=117,IDFC_CLASS="OPBW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=118,IDFC_CLASS="OPFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=119,IDFC_CLASS="ORED",IDFC_ISEL=true,IDFC_ISRB=true});
                // PANC opens a stretch, IDs 120 to 133, where most P classes have both flags false
                // and are listed in SUPP_CATES. PF at ID 124 is also false/false but is absent
                // from that array, while PB, PBBW, PIPE and PL have ISEL true. Membership has to
                // be checked against the array itself, not inferred from a leading P.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=120,IDFC_CLASS="PANC",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=121,IDFC_CLASS="PB",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=122,IDFC_CLASS="PBBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=123,IDFC_CLASS="PELB",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=124,IDFC_CLASS="PF",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=125,IDFC_CLASS="PFOM",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=126,IDFC_CLASS="PDIR",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=127,IDFC_CLASS="PIPE",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=128,IDFC_CLASS="PGUI",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=129,IDFC_CLASS="PGUS",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=130,IDFC_CLASS="PL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=131,IDFC_CLASS="PRES",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=132,IDFC_CLASS="PSHE",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=133,IDFC_CLASS="PSPG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=134,IDFC_CLASS="RCBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=135,IDFC_CLASS="RCCP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=136,IDFC_CLASS="RCFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=137,IDFC_CLASS="RCSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=138,IDFC_CLASS="REBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=139,IDFC_CLASS="RECP",IDFC_ISEL=true,IDFC_ISRB=false});
                // REFD, REST and RPAD are false/false rows scattered inside the RE and RP run,
                // between rows with ISEL true. None of the three is listed in SUPP_CATES.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=140,IDFC_CLASS="REFD",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=141,IDFC_CLASS="REFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=142,IDFC_CLASS="REST",IDFC_ISEL=false,IDFC_ISRB=false});
                // SUPP, SUDM and SUDS (IDs 157 to 159) are the first three strings in SUPP_CATES,
                // where they come before ANCH (ID 1). The array's order follows neither the IDs
                // nor the alphabet, so positions in it carry no meaning.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=143,IDFC_CLASS="RESW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=144,IDFC_CLASS="RPAD",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=145,IDFC_CLASS="RPFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=146,IDFC_CLASS="SB",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=147,IDFC_CLASS="SC",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=148,IDFC_CLASS="SEFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=149,IDFC_CLASS="SESW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=150,IDFC_CLASS="SLFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=151,IDFC_CLASS="SMBW",IDFC_ISEL=true,IDFC_ISRB=true});
                // SKSW here, SKSC at ID 332 and SKBW at ID 406 all share a prefix and have ISEL
                // true with ISRB false. Related classes are spread far apart in ID order, so a
                // range of IDs does not stand for a family of classes.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=152,IDFC_CLASS="SKSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=153,IDFC_CLASS="SOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=154,IDFC_CLASS="SP",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=155,IDFC_CLASS="SPRG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=156,IDFC_CLASS="SR",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=157,IDFC_CLASS="SUPP",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=158,IDFC_CLASS="SUDM",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=159,IDFC_CLASS="SUDS",IDFC_ISEL=false,IDFC_ISRB=false});
                // Like BW, FL, SC and CP, this two-letter row has both flags false. The two-letter
                // SB, SP, SR, OP, DR, OB and RP rows have both flags true, and PB and PL have ISEL
                // only. A short class says nothing about its flags.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=160,IDFC_CLASS="SW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=161,IDFC_CLASS="SWBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=162,IDFC_CLASS="SYSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=163,IDFC_CLASS="TEBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=164,IDFC_CLASS="TECP",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=165,IDFC_CLASS="TEFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=166,IDFC_CLASS="TERF",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=167,IDFC_CLASS="TESC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=168,IDFC_CLASS="TESO",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=169,IDFC_CLASS="TESW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=170,IDFC_CLASS="THSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=171,IDFC_CLASS="UNSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=172,IDFC_CLASS="UNSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=173,IDFC_CLASS="UUBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=174,IDFC_CLASS="V3FL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=175,IDFC_CLASS="VBBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=176,IDFC_CLASS="VBCP",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=177,IDFC_CLASS="VBFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=178,IDFC_CLASS="VBSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=179,IDFC_CLASS="VBSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=180,IDFC_CLASS="VCBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=181,IDFC_CLASS="VCFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=182,IDFC_CLASS="VCSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=183,IDFC_CLASS="VDFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=184,IDFC_CLASS="VGBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=185,IDFC_CLASS="VGFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=186,IDFC_CLASS="VGSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=187,IDFC_CLASS="VGSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=188,IDFC_CLASS="VKBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=189,IDFC_CLASS="VKFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=190,IDFC_CLASS="VKSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=191,IDFC_CLASS="VNBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=192,IDFC_CLASS="VNFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=193,IDFC_CLASS="VNSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=194,IDFC_CLASS="VPBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=195,IDFC_CLASS="VPFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=196,IDFC_CLASS="VPSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=197,IDFC_CLASS="VSFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=198,IDFC_CLASS="VTBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=199,IDFC_CLASS="VTFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=200,IDFC_CLASS="VTSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=201,IDFC_CLASS="VVBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=202,IDFC_CLASS="VVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=203,IDFC_CLASS="VVSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=204,IDFC_CLASS="VVSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=205,IDFC_CLASS="VYBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=206,IDFC_CLASS="VYFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=207,IDFC_CLASS="VYSW",IDFC_ISEL=true,IDFC_ISRB=true});
                // WF, WS, WALL, WM and WW (IDs 208 to 213, with WTBW at 212 in between) all have
                // both flags false, and none of them is listed in SUPP_CATES.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=208,IDFC_CLASS="WF",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=209,IDFC_CLASS="WS",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=210,IDFC_CLASS="WALL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=211,IDFC_CLASS="WM",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=212,IDFC_CLASS="WTBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=213,IDFC_CLASS="WW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=214,IDFC_CLASS="YYBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=215,IDFC_CLASS="ZWBW",IDFC_ISEL=true,IDFC_ISRB=true});
                // VTSC gets ID 216, well away from VTBW, VTFL and VTSW at IDs 198 to 200; FAFL at
                // 217 and GVFL at 218 likewise sit apart from their alphabetical neighbours. From
                // ID 216 on, an ID says nothing about where its class sorts.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=216,IDFC_CLASS="VTSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=217,IDFC_CLASS="FAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=218,IDFC_CLASS="GVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=219,IDFC_CLASS="NRSC",IDFC_ISEL=true,IDFC_ISRB=false});
                // PS01, PS02 and PS05 take IDs 220 to 222, and PS03 and PS04 take IDs 224 and 225,
                // with ETSW at 223 between them. The numeric suffix of a class does not map to its
                // ID, so an ID cannot be computed from the text. All five are listed in
                // SUPP_CATES.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=220,IDFC_CLASS="PS01",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=221,IDFC_CLASS="PS02",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=222,IDFC_CLASS="PS05",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=223,IDFC_CLASS="ETSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=224,IDFC_CLASS="PS03",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=225,IDFC_CLASS="PS04",IDFC_ISEL=false,IDFC_ISRB=false});
                // DUCK is listed in SUPP_CATES, but FTBW on the next line is not, although it also
                // has both flags false. Among false/false rows, only the array decides which ones
                // it contains.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=226,IDFC_CLASS="DUCK",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=227,IDFC_CLASS="FTBW",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=228,IDFC_CLASS="COCP",IDFC_ISEL=true,IDFC_ISRB=false});
                // Last row of the first block, ID 229 at index 228; at this point the list holds
                // 229 rows.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=229,IDFC_CLASS="ARBW",IDFC_ISEL=true,IDFC_ISRB=true});
                // IDs jump from 229 to 300 here, so IDs 230 to 299 have no row, and a search by ID
                // in that range finds nothing. Positions in the list have no gap, so this row, ID
                // 300, sits at index 229 and every later row sits at index ID - 71; for example,
                // ID 301 is at index 230.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=300,IDFC_CLASS="GRSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=301,IDFC_CLASS="ELPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=302,IDFC_CLASS="TEPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=303,IDFC_CLASS="RCPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=304,IDFC_CLASS="REPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=305,IDFC_CLASS="KAPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=306,IDFC_CLASS="RESC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=307,IDFC_CLASS="IIPL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=308,IDFC_CLASS="L2BW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=309,IDFC_CLASS="L4BW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=310,IDFC_CLASS="ZCFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=311,IDFC_CLASS="HCFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=312,IDFC_CLASS="RAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=313,IDFC_CLASS="SBOP",IDFC_ISEL=true,IDFC_ISRB=true});
                // 01HG at ID 314 begins a set of digit-led classes. 08HG, 09HG and 12HG follow at
                // IDs 373 to 375, 02HG to 07HG at 384 to 389, 10HG, 11HG, 13HG and 14HG at 390 to
                // 393, and 99HG at 397. Their IDs do not rise with the leading number. Each of
                // them has both flags false and is listed in SUPP_CATES.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=314,IDFC_CLASS="01HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=315,IDFC_CLASS="ESBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=316,IDFC_CLASS="CHSC",IDFC_ISEL=true,IDFC_ISRB=false});
                // GUII has both flags false but is not listed in SUPP_CATES, unlike PGUI at ID
                // 128, which shares three of its letters.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=317,IDFC_CLASS="GUII",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=318,IDFC_CLASS="TIFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=319,IDFC_CLASS="TOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=320,IDFC_CLASS="FOWN",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=321,IDFC_CLASS="BAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=322,IDFC_CLASS="BASC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=323,IDFC_CLASS="XASC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=324,IDFC_CLASS="FXSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=325,IDFC_CLASS="GKIT",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=326,IDFC_CLASS="SVTF",IDFC_ISEL=true,IDFC_ISRB=true});
                // Counterpart to EXBW_ at ID 51. The two strings differ only by the underscore and
                // carry opposite ISRB values, and this row is the one that an exact match on
                // "EXBW" returns.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=327,IDFC_CLASS="EXBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=328,IDFC_CLASS="VYN2",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=329,IDFC_CLASS="SVYF",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=330,IDFC_CLASS="V4FL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=331,IDFC_CLASS="S4FL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=332,IDFC_CLASS="SKSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=333,IDFC_CLASS="VYN1",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=334,IDFC_CLASS="TUBE",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=335,IDFC_CLASS="SGFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=336,IDFC_CLASS="FABW",IDFC_ISEL=true,IDFC_ISRB=true});
                // "NULL" here is four ordinary characters, not a null reference.
                // string.IsNullOrEmpty returns false for it, and comparing it with null does not
                // match, so code that treats a missing class as null will not treat this row as
                // missing.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=337,IDFC_CLASS="NULL",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=338,IDFC_CLASS="RP",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=339,IDFC_CLASS="FDFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=340,IDFC_CLASS="XAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=341,IDFC_CLASS="CFSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=342,IDFC_CLASS="RFBW",IDFC_ISEL=true,IDFC_ISRB=false});
                // NOAT and the SP-prefixed rows that follow (SPAN to SPTR, IDs 344 to 349) all
                // have both flags false and are all listed in SUPP_CATES, as is SPRG at ID 155. SP
                // at ID 154 has both flags true and is not listed, so the prefix alone does not
                // decide membership.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=343,IDFC_CLASS="NOAT",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=344,IDFC_CLASS="SPAN",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=345,IDFC_CLASS="SPGU",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=346,IDFC_CLASS="SPRE",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=347,IDFC_CLASS="SPST",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=348,IDFC_CLASS="SPTD",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=349,IDFC_CLASS="SPTR",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=350,IDFC_CLASS="GVSW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=351,IDFC_CLASS="CHFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=352,IDFC_CLASS="TFBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=353,IDFC_CLASS="FF4P",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=354,IDFC_CLASS="LG4F",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=355,IDFC_CLASS="OTBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=356,IDFC_CLASS="RCSC",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=357,IDFC_CLASS="MIPL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=358,IDFC_CLASS="FCFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=359,IDFC_CLASS="YFFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=360,IDFC_CLASS="Y1BW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=361,IDFC_CLASS="GVSC",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=362,IDFC_CLASS="LG4P",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=363,IDFC_CLASS="RVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=364,IDFC_CLASS="TFFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=365,IDFC_CLASS="VBPL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=366,IDFC_CLASS="GVBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=367,IDFC_CLASS="FYBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=368,IDFC_CLASS="SDTE",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=369,IDFC_CLASS="FMIG",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=370,IDFC_CLASS="WTFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=371,IDFC_CLASS="FISW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=372,IDFC_CLASS="DR",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=373,IDFC_CLASS="08HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=374,IDFC_CLASS="09HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=375,IDFC_CLASS="12HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=376,IDFC_CLASS="SAFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=377,IDFC_CLASS="SSFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=378,IDFC_CLASS="K8FL",IDFC_ISEL=true,IDFC_ISRB=true});
                // 01AA starts with digits like the HG classes and has both flags false, but it is
                // not listed in SUPP_CATES. BWD on the next line is a three-letter class of its
                // own, distinct from BW at ID 13.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=379,IDFC_CLASS="01AA",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=380,IDFC_CLASS="BWD",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=381,IDFC_CLASS="CCFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=382,IDFC_CLASS="FIBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=383,IDFC_CLASS="OB",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=384,IDFC_CLASS="02HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=385,IDFC_CLASS="03HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=386,IDFC_CLASS="04HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=387,IDFC_CLASS="05HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=388,IDFC_CLASS="06HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=389,IDFC_CLASS="07HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=390,IDFC_CLASS="10HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=391,IDFC_CLASS="11HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=392,IDFC_CLASS="13HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=393,IDFC_CLASS="14HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=394,IDFC_CLASS="VOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=395,IDFC_CLASS="OFBW",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=396,IDFC_CLASS="NIPL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=397,IDFC_CLASS="99HG",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=398,IDFC_CLASS="FVEF",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=399,IDFC_CLASS="ELBC",IDFC_ISEL=true,IDFC_ISRB=false});
                // MAK6 and MAKO differ only in their last character, a digit against a letter.
                // They are separate rows with the same flags, and an exact match keeps them apart.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=400,IDFC_CLASS="MAK6",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=401,IDFC_CLASS="MAKO",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=402,IDFC_CLASS="PLAT",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=403,IDFC_CLASS="TESI",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=404,IDFC_CLASS="ESSW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=405,IDFC_CLASS="LDFL",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=406,IDFC_CLASS="SKBW",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=407,IDFC_CLASS="FOFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=408,IDFC_CLASS="PB3D",IDFC_ISEL=true,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=409,IDFC_CLASS="PB5D",IDFC_ISEL=true,IDFC_ISRB=false});
                // SU01 is also the last string in SUPP_CATES; like every class there, it has both
                // flags false in this table.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=410,IDFC_CLASS="SU01",IDFC_ISEL=false,IDFC_ISRB=false});
                // The slash is part of the class text. Like NULL at ID 337, this is stored as a
                // normal row with both flags false, not as a marker for a missing value.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=411,IDFC_CLASS="N/A",IDFC_ISEL=false,IDFC_ISRB=false});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=412,IDFC_CLASS="SVFL",IDFC_ISEL=true,IDFC_ISRB=true});
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=413,IDFC_CLASS="RIBW",IDFC_ISEL=true,IDFC_ISRB=false});
                // Final row, ID 414 at index 343 (414 - 71). After it the list holds 344 rows
                // while the largest ID is 414, so neither Count nor the last index tells the
                // position of a given ID beyond 229.
                iDF_CATES_TBLs.Add(new IDF_CATES_TBL { IDFC_ID=414,IDFC_CLASS="REBC",IDFC_ISEL=true,IDFC_ISRB=false});
        }

        /// <summary>
        /// Holds 45 class strings. Each one also appears in the table above as a class with both
        /// flags false, but many false/false rows, such as BW, COMMENT, NULL and 01AA, are not
        /// listed here. The order is unsorted, so Array.IndexOf or Contains scans it linearly with
        /// case-sensitive ordinal equality. The array is not readonly and its elements can be
        /// overwritten. Nothing ties it to the rows from Read, so the two must be edited together.
        /// </summary>
        public static string[] SUPP_CATES = new string[] { "SUPP", "SUDM", "SUDS", "ANCH", "HANG", "SPRG", "PELB" ,
"PFOM",
"PGUI",
"PRES",
"PDIR",
"PSHE",
"PSPG",
"PGUS",
"PANC",
"PS01",
"PS02",
"PS03",
"PS04",
"PS05",
"DUCK",
"01HG",
"02HG",
"03HG",
"04HG",
"05HG",
"06HG",
"07HG",
"08HG",
"09HG",
"10HG",
"11HG",
"12HG",
"13HG",
"14HG",
"99HG",
"NOAT",
"SPAN",
"SPGU",
"SPRE",
"SPST",
"SPTD",
"SPTR",
"SDTE",
"SU01"};

    }
}

/*
 * Fills a caller-supplied list with 65 fixed category rows. Each row pairs a numeric PCFC_ID with
 * a PCFC_CLASS text and three boolean flags: PCFC_ISEL, PCFC_ISRES and PCFC_ISRB. The static
 * PCF_CATES_TBLs field starts empty and is filled only when it is the list handed to Read. Read
 * adds nothing to a list that already has entries, so repeated calls leave a filled list
 * unchanged.
 */
using System.Collections.Generic;

namespace RalleTro.Tools {
    /// <summary>
    /// Holds one static list and one static method, with no instance state; anything shared lives
    /// in the PCF_CATES_TBLs field.
    /// </summary>
    public static class LIB_PCF_CATES {
        /// <summary>
        /// The field is created empty when the class is first used. Read does not touch it on its
        /// own: it fills PCF_CATES_TBLs only when that field is passed in as the argument, and
        /// until then anything reading the field sees zero rows.
        /// </summary>
        public static List<PCF_CATES_TBL> PCF_CATES_TBLs = new List<PCF_CATES_TBL>();
        /// <summary>
        /// Builds the table by appending rows one at a time to the given list, so the caller keeps
        /// the list it passed in. A null argument throws a NullReferenceException at the Count
        /// check before anything is added.
        /// </summary>
        public static void Read(List<PCF_CATES_TBL> pCF_CATES_TBLs) {
            // Any list with at least one entry is returned unchanged, even if those entries did
            // not come from this method. Calling Read twice on the same list therefore leaves 65
            // rows rather than 130; a partly filled list is never topped up or cleared.
            if (pCF_CATES_TBLs.Count > 0) return;

            // IDs run from 1 to 65 with no gaps or repeats, in the order the rows are added. When
            // the list starts empty, a row's index is its ID minus one: ID 1 sits at index 0 and
            // ID 65 at index 64.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 1, PCFC_CLASS = "ADDITIONAL-ITEM", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 2, PCFC_CLASS = "BEND", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 3, PCFC_CLASS = "BOLT", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 4, PCFC_CLASS = "CAP", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 5, PCFC_CLASS = "COUPLING", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 6, PCFC_CLASS = "CROSS", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 7, PCFC_CLASS = "ELBOLET", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 8, PCFC_CLASS = "ELBOW", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 9, PCFC_CLASS = "END-CONNECTION-EQUIPMENT", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 10, PCFC_CLASS = "END-CONNECTION-PIPELINE", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 11, PCFC_CLASS = "END-POSITION-CLOSED", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 12, PCFC_CLASS = "END-POSITION-OPEN", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            // Seventeen rows have PCFC_ISRB set, starting with FILTER here. Every one of them also
            // has PCFC_ISEL set, so no row in this table is flagged ISRB alone.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 13, PCFC_CLASS = "FILTER", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 14, PCFC_CLASS = "FLANGE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 15, PCFC_CLASS = "FLANGE-BLIND", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 16, PCFC_CLASS = "FLANGE-REDUCING-CONCENTRIC", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 17, PCFC_CLASS = "FLOOR-SYMBOL", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 18, PCFC_CLASS = "FLOW-ARROW", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 19, PCFC_CLASS = "GAP", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 20, PCFC_CLASS = "GASKET", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            // "INST" and "INSTRUMENT" are separate rows with their own IDs, 21 and 22. A match on
            // the class text must be exact to tell them apart, and a prefix test on "INST" would
            // also hit IDs 22 to 27.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 21, PCFC_CLASS = "INST", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 22, PCFC_CLASS = "INSTRUMENT", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 23, PCFC_CLASS = "INSTRUMENT-3WAY", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 24, PCFC_CLASS = "INSTRUMENT-ANGLE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 25, PCFC_CLASS = "INSTRUMENT-BALLOON", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 26, PCFC_CLASS = "INSTRUMENT-DIAL", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 27, PCFC_CLASS = "INSTRUMENT-RETURN", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 28, PCFC_CLASS = "INSULATION-SYMBOL", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 29, PCFC_CLASS = "LAPJOINT-STUBEND", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 30, PCFC_CLASS = "MATERIALS", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 31, PCFC_CLASS = "MESSAGE", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 32, PCFC_CLASS = "MESSAGE-CIRCLE", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 33, PCFC_CLASS = "MESSAGE-DIAMOND", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 34, PCFC_CLASS = "MESSAGE-POINTED", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 35, PCFC_CLASS = "MESSAGE-ROUND", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 36, PCFC_CLASS = "MESSAGE-SQUARE", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 37, PCFC_CLASS = "MISC-COMPONENT", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 38, PCFC_CLASS = "MISC-COMPONENT-RETURN", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 39, PCFC_CLASS = "MULTI-PORT-COMPONENT", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 40, PCFC_CLASS = "NOZZLE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 41, PCFC_CLASS = "OLET", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 42, PCFC_CLASS = "PIPE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 43, PCFC_CLASS = "PIPE-FIXED", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 44, PCFC_CLASS = "PIPELINE-REFERENCE", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 45, PCFC_CLASS = "REDUCER-CONCENTRIC", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 46, PCFC_CLASS = "REDUCER-ECCENTRIC", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 47, PCFC_CLASS = "REFERENCE-DIMENSION", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 48, PCFC_CLASS = "REINFORCEMENT-PAD", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            // SUPPORT, ID 49, is the only row with PCFC_ISRES set, and it is also the only row
            // with PCFC_ISEL false and PCFC_ISRES true; no other row has all three flags differing
            // from false, true, false in that pattern.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 49, PCFC_CLASS = "SUPPORT", PCFC_ISEL = false, PCFC_ISRES = true, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 50, PCFC_CLASS = "TAP-CONNECTION", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 51, PCFC_CLASS = "TEE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 52, PCFC_CLASS = "TEE-SET-ON", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 53, PCFC_CLASS = "TEE-STUB", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 54, PCFC_CLASS = "TRAP", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 55, PCFC_CLASS = "TRAP-OFFSET", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 56, PCFC_CLASS = "UNION", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 57, PCFC_CLASS = "VALVE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 58, PCFC_CLASS = "VALVE-3WAY", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 59, PCFC_CLASS = "VALVE-ANGLE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = true });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 60, PCFC_CLASS = "WELD", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            // Rows 1 to 60 are in alphabetical order of PCFC_CLASS; rows 61 to 65 are appended
            // after WELD. As a result the list is not sorted by class past ID 60, and
            // MISC-COMPONENT-ANGLE sits away from MISC-COMPONENT at ID 37.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 61, PCFC_CLASS = "MISC-COMPONENT-ANGLE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 62, PCFC_CLASS = "ISO-SPLIT-POINT", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 63, PCFC_CLASS = "TRAP-ANGLE", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 64, PCFC_CLASS = "ELBOW-REDUCING", PCFC_ISEL = true, PCFC_ISRES = false, PCFC_ISRB = false });
            // Last row. The table ends at 65 entries with END-POSITION-NULL at ID 65, apart from
            // its END-POSITION siblings at IDs 11 and 12.
            pCF_CATES_TBLs.Add(new PCF_CATES_TBL() { PCFC_ID = 65, PCFC_CLASS = "END-POSITION-NULL", PCFC_ISEL = false, PCFC_ISRES = false, PCFC_ISRB = false });
        }
    }
}

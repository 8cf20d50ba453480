/*
 * Refills a caller-supplied list with a fixed table of 55 category rows. Each row carries a
 * PXFC_ID, a PXFC_CLASS text starting with "AT_" and the three flags PXFC_ISEL, PXFC_ISRES and
 * PXFC_ISRB. Unlike the PCF table loader, this one keeps no static list of its own. It also clears
 * the target before adding, so the table is rebuilt on every call.
 */
using System.Collections.Generic;

namespace RalleTro.Tools {
    /// <summary>
    /// Stateless static class: the only data it produces goes into the list the caller owns and
    /// passes in.
    /// </summary>
    public static class LIB_PXF_CATES {
        /// <summary>
        /// Produces its result by clearing the given list and then adding the rows in order. It
        /// returns nothing; the caller reads the filled list afterwards. A null argument throws a
        /// NullReferenceException at Clear.
        /// </summary>
        public static void Read(List<PXF_CATES_TBL> pXF_CATES_TBL) {
            // Clearing first makes Read repeatable: calling it twice leaves 55 rows, not 110. Any
            // entries the caller had put in the list before the call are discarded.
            pXF_CATES_TBL.Clear();
            // IDs run from 1 to 55 with no gaps, in the order of addition. The rows are in
            // alphabetical order of PXFC_CLASS, so after Read the list index is the ID minus one:
            // AT_BOLT at index 0, AT_WELDOLET at index 54.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 1,  PXFC_CLASS = "AT_BOLT",                     PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 2,  PXFC_CLASS = "AT_BUTTWELD",                 PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 3,  PXFC_CLASS = "AT_COUPLING",                 PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 4,  PXFC_CLASS = "AT_CROSS",                    PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            // The eight AT_DUCT_ rows, IDs 5 to 12, all have all three flags false.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 5,  PXFC_CLASS = "AT_DUCT_BALL_VALVE",          PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 6,  PXFC_CLASS = "AT_DUCT_BLFLANGE",            PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 7,  PXFC_CLASS = "AT_DUCT_CHECK_VALVE",         PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 8,  PXFC_CLASS = "AT_DUCT_EREDUCER",            PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 9,  PXFC_CLASS = "AT_DUCT_LR_90",               PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 10, PXFC_CLASS = "AT_DUCT_PLUG_VALVE",          PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 11, PXFC_CLASS = "AT_DUCT_TEE",                 PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 12, PXFC_CLASS = "AT_DUCT_TEE_RED",             PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 13, PXFC_CLASS = "AT_ELBOW_3R_90",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 14, PXFC_CLASS = "AT_ELBOW_LR_45",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 15, PXFC_CLASS = "AT_ELBOW_LR_90",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 16, PXFC_CLASS = "AT_EXPJOINT",                 PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            // The flange rows, IDs 17 to 19, set both PXFC_ISEL and PXFC_ISRB. Every PXFC_ISRB row
            // in the table also has PXFC_ISEL set, 18 rows in all.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 17, PXFC_CLASS = "AT_FLANGE_BLD",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 18, PXFC_CLASS = "AT_FLANGE_SW",                PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 19, PXFC_CLASS = "AT_FLANGE_WNK",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 20, PXFC_CLASS = "AT_GASKET",                   PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 21, PXFC_CLASS = "AT_MJ_TEE_RED",               PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            // AT_MTUBE is flagged like the flanges and valves, with both PXFC_ISEL and PXFC_ISRB
            // true, while its neighbours AT_MJ_TEE_RED and AT_NIPPLE have PXFC_ISRB false.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 22, PXFC_CLASS = "AT_MTUBE",                    PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 23, PXFC_CLASS = "AT_NIPPLE",                   PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 24, PXFC_CLASS = "AT_ORIFICE_PLATE",            PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 25, PXFC_CLASS = "AT_PCAP",                     PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 26, PXFC_CLASS = "AT_PIPE",                     PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 27, PXFC_CLASS = "AT_PLUG",                     PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 28, PXFC_CLASS = "AT_REDUCER_CON",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 29, PXFC_CLASS = "AT_REDUCER_ECC",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 30, PXFC_CLASS = "AT_SOCKOLET",                 PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            // IDs 31 to 33 form another run with PXFC_ISEL and PXFC_ISRB both true.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 31, PXFC_CLASS = "AT_SPACER_BLIND",             PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 32, PXFC_CLASS = "AT_SPEC_BLIND_OPEN",          PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 33, PXFC_CLASS = "AT_SSTRAIN",                  PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            // The two AT_SUPPORT_ rows, IDs 34 and 35, are the only rows with PXFC_ISRES set. Both
            // have PXFC_ISEL and PXFC_ISRB false.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 34, PXFC_CLASS = "AT_SUPPORT_SHOECHANNEL",      PXFC_ISEL = false, PXFC_ISRES = true, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 35, PXFC_CLASS = "AT_SUPPORT_STEEL",            PXFC_ISEL = false, PXFC_ISRES = true, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 36, PXFC_CLASS = "AT_SWAGE_CON",                PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 37, PXFC_CLASS = "AT_SWAGE_ECC",                PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 38, PXFC_CLASS = "AT_TEE",                      PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 39, PXFC_CLASS = "AT_TEE_RED_BRANCH",           PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 40, PXFC_CLASS = "AT_THREADOLET",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 41, PXFC_CLASS = "AT_TOPWORKS_GEAROPERATOR",    PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 42, PXFC_CLASS = "AT_UNION",                    PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            // The eleven AT_VALVE_ rows, IDs 43 to 53, all set both PXFC_ISEL and PXFC_ISRB and
            // leave PXFC_ISRES false.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 43, PXFC_CLASS = "AT_VALVE_BALL",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 44, PXFC_CLASS = "AT_VALVE_BFLY",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 45, PXFC_CLASS = "AT_VALVE_CHECK",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 46, PXFC_CLASS = "AT_VALVE_CNTL",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 47, PXFC_CLASS = "AT_VALVE_CNTL_BALL",          PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 48, PXFC_CLASS = "AT_VALVE_CNTL_GLOBE",         PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 49, PXFC_CLASS = "AT_VALVE_GATE",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 50, PXFC_CLASS = "AT_VALVE_GLOBE",              PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 51, PXFC_CLASS = "AT_VALVE_PLUG",               PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 52, PXFC_CLASS = "AT_VALVE_RELIEFI",            PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 53, PXFC_CLASS = "AT_VALVE_YGLOBE",             PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = true });
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 54, PXFC_CLASS = "AT_WAFER_BOLT",               PXFC_ISEL = false, PXFC_ISRES = false, PXFC_ISRB = false });
            // Last row. The table holds 55 entries in all, and AT_WELDOLET, ID 55, has only
            // PXFC_ISEL set.
            pXF_CATES_TBL.Add(new PXF_CATES_TBL() { PXFC_ID = 55, PXFC_CLASS = "AT_WELDOLET",                 PXFC_ISEL = true, PXFC_ISRES = false, PXFC_ISRB = false });
        }
    }
}

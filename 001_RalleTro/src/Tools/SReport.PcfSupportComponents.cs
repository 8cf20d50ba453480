/*
 * Turns one support or restraint at a node into SUPPORT records in SOURCE_TBLs. The SKEY and
 * SUPPORT-DIRECTION texts are chosen from the support kind, the licence in MyLicense.Company, the
 * pipe axis components and NorthDir. The PreparePCF_Subpart_for_Supports_* methods pick these
 * pairs and pass each one to AddSupportToSOURCE_TBL, which writes four rows;
 * AddMessageToSOURCE_TBL writes a three-row message. Row numbers flow through the shared ref
 * counter ii. Methods taking sOUR_COMP_NO by ref can write several records and raise it by one
 * between them, while methods taking it by value write exactly one record.
 */
using RalleTro.Extensions;
using DocumentFormat.OpenXml;
using SkiaSharp;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region PreparePCF_Subpart_for_Supports_02_X ~ 18_Minus_Z

        /// <summary>
        /// Support whose restraint acts along X. GARNEMEX and SELTATOR get their own keys only when the
        /// pipe axis (vX, vY, vZ) is nearly parallel to X. For a unit-length axis, a component
        /// above 0.99 means within about 8 degrees of the axis. Every other case writes a pair of
        /// opposed GUID records whose compass names depend on NorthDir.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_02_X(ref int sOUR_COMP_NO, ref int ii, int nODE,
                                                      string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                      double vX, double vY, double vZ,
                                                      double x, double y, double z)
        {
            // Only the licence branches test the axis. When |vX| is 0.99 or less, every licence
            // falls through to the GUID pair, so off-axis output is the same for all licences. vY
            // and vZ are not read in this method.
            if (MyLicense.Company == Companies.GARNEMEX &&
                Math.Abs(vX) > 0.99)
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "STOP", "DOWN");
            }

            else if (MyLicense.Company == Companies.SELTATOR &&
                     Math.Abs(vX) > 0.99)
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "LINE", "DOWN");
                // Raising the component number between the two records gives LISW its own number.
                // Because the parameter is ref, the caller continues from the LISW number, not the
                // LINE one.
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "LISW", "DOWN");
            }

            else
            {
                // NorthDir is compared only with "-X"; any other text, null included, takes the
                // default. Example, with no licence branch applying: NorthDir "-X", sOUR_COMP_NO 5
                // and ii 20 give GUID NORTH as component 5 in rows 21 to 24 and GUID SOUTH as
                // component 6 in rows 25 to 28, so the caller gets back 6 and 28.
                switch (NorthDir)
                {
                    case "-X":
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "NORTH");
                        sOUR_COMP_NO = sOUR_COMP_NO + 1;
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "SOUTH");
                        break;

                    // Without the "-X" setting the pair is EAST then WEST. For each NorthDir value
                    // this is the opposite of the pair that 04_Z writes.
                    default:
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "EAST");
                        sOUR_COMP_NO = sOUR_COMP_NO + 1;
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "WEST");
                        break;
                }
            }
        }

        /// <summary>
        /// Support acting along vertical Y. For GARNEMEX, a node with a zero-length vH that is not in
        /// EndNodes gets a single VHNG record, and every other case writes an UP/DOWN GUID pair.
        /// vH.Length is compared to zero exactly, so a tiny nonzero vector takes the pair branch.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_03_Y(ref int sOUR_COMP_NO, ref int ii, int nODE,
                                                      string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                      double vX, double vY, double vZ,
                                                      double x, double y, double z,
                                                      Vector3D vH)
        {
            // vX, vY and vZ are not read here; only the licence, vH and EndNodes choose the
            // branch. The VHNG branch writes one record and leaves sOUR_COMP_NO unchanged, while
            // the pair branch raises it by one.
            if (MyLicense.Company == Companies.GARNEMEX &&
                vH.Length == 0 &&
                !EndNodes.Contains(nODE)
               )
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "VHNG", "EAST");
            }
            else
            {
                // This pair is also what the licence-branch nodes get when vH has any nonzero
                // length or the node is in EndNodes.
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "UP");
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "DOWN");
            }
        }

        /// <summary>
        /// Z counterpart of 02_X. The licence branches test |vZ| instead of |vX|, and the compass
        /// pair is swapped: NorthDir "-X" writes GUID EAST and WEST, and any other value writes
        /// GUID NORTH and SOUTH. The GUID pair and the LINE/LISW pair raise sOUR_COMP_NO by one
        /// through the ref parameter; the single STOP record does not.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_04_Z(ref int sOUR_COMP_NO, ref int ii, int nODE,
                                                      string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                      double vX, double vY, double vZ,
                                                      double x, double y, double z)
        {
            if (MyLicense.Company == Companies.GARNEMEX &&
                Math.Abs(vZ) > 0.99)
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "STOP", "DOWN");
            }

            else if (MyLicense.Company == Companies.SELTATOR &&
                     Math.Abs(vZ) > 0.99)
            {
                // Same LINE-then-LISW order as 02_X, now gated by |vZ|, with the component number
                // raised once between the two records.
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "LINE", "DOWN");
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "LISW", "DOWN");
            }
            else
            {
                // Example, with no licence branch applying: a NorthDir other than "-X",
                // sOUR_COMP_NO 2 and ii 8 give GUID NORTH as component 2 in rows 9 to 12 and GUID
                // SOUTH as component 3 in rows 13 to 16.
                switch (NorthDir)
                {
                    case "-X":
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "EAST");
                        sOUR_COMP_NO = sOUR_COMP_NO + 1;
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "WEST");
                        break;

                    default:
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "NORTH");
                        sOUR_COMP_NO = sOUR_COMP_NO + 1;
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "GUID", "SOUTH");
                        break;
                }
            }
        }

        /// <summary>
        /// Guide restraint driven by the horizontal components hVX and hVZ; hVY is not read. When
        /// both are exactly zero, four GUID records cover all compass points. Otherwise one pair is
        /// written, and the component tested for alignment depends on NorthDir: hVX under "-X", hVZ
        /// otherwise.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_08_Guide(ref int sOUR_COMP_NO, ref int ii, int nODE,
                                                      string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                      double hVX, double hVY, double hVZ,
                                                      double x, double y, double z)
        {
            // Math.Abs(v) == 0 holds only for 0 and -0, so a component of 1e-9 takes the pair
            // branch. Example: sOUR_COMP_NO 3 and ii 0 give NORTH 3, SOUTH 4, EAST 5 and WEST 6 in
            // rows 1 to 16, and the caller gets back 6 and 16.
            if (Math.Abs(hVX) == 0 && Math.Abs(hVZ) == 0)
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "NORTH");
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "SOUTH");
                // Each raise comes just before the next call, so after the WEST record
                // sOUR_COMP_NO is three above its entry value, not four.
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "EAST");
                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "WEST");
            }
            else
            {
                switch (NorthDir)
                {
                    case "-X":
                        // Under "-X", a guide with |hVX| above 0.99 writes EAST and WEST. Anything
                        // else, including a diagonal such as hVX = hVZ = 0.707, writes NORTH and
                        // SOUTH.
                        if (Math.Abs(hVX) > 0.99)
                        {
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "EAST");
                            sOUR_COMP_NO = sOUR_COMP_NO + 1;
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "WEST");
                        }
                        else
                        {
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "NORTH");
                            sOUR_COMP_NO = sOUR_COMP_NO + 1;
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "SOUTH");
                        }
                        break;

                    default:
                        // With any other NorthDir the test moves to hVZ, but the outcomes stay the
                        // same: aligned gives EAST/WEST, and everything else, diagonals included,
                        // gives NORTH/SOUTH.
                        if (Math.Abs(hVZ) > 0.99)
                        {
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "EAST");
                            sOUR_COMP_NO = sOUR_COMP_NO + 1;
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "WEST");
                        }
                        else
                        {
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "NORTH");
                            sOUR_COMP_NO = sOUR_COMP_NO + 1;
                            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                   "GUID", "SOUTH");
                        }
                        break;
                }
            }
        }

        //지지대 방향에 따라...
        //지지대가 X 방향(예: East-West 배관)에 있는 경우   GUID를 X축 방향(동/서)으로 배치함.
        //지지대가 Z 방향(예: North-South 배관)에 있는 경우   GUID를 Z축 방향(북/남)으로 배치함.
        private void PreparePCF_Subpart_for_Supports_09_Line_Stop(ref int sOUR_COMP_NO, ref int ii, int nODE,
                                                      string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                      double vX, double vY, double vZ,
                                                      double x, double y, double z,
                                                      bool isGUIorLIMforSkewedPiping)
        {
            // GARNEMEX and SELTATOR line stops ignore both the pipe axis and NorthDir. Only the default
            // branch looks at them.
            switch (MyLicense.Company)
            {
                // A single record, so sOUR_COMP_NO is not raised and any LINE-STOP message below
                // reuses this record's number.
                case Companies.GARNEMEX:
                    AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                           "STOP", "DOWN");
                    break;
                case Companies.SELTATOR:
                    AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                           "LINE", "DOWN");
                    sOUR_COMP_NO = sOUR_COMP_NO + 1;
                    AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                           "LISW", "DOWN");
                    break;


                default:
                    switch (NorthDir)
                    {
                        case "-X":
                            // Under "-X", an X-aligned pipe gets NORTH/SOUTH, a Z-aligned pipe
                            // gets EAST/WEST, and a pipe aligned with neither axis also gets
                            // EAST/WEST. vX is tested before vZ, and vY is never read.
                            if (Math.Abs(vX) > 0.99)
                            {
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "NORTH");
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "SOUTH");
                            }
                            else if (Math.Abs(vZ) > 0.99)
                            {
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "EAST");
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "WEST");
                            }
                            else
                            {
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "EAST");
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "WEST");
                            }
                            break;

                        default:
                            // With any other NorthDir only vZ is tested. A Z-aligned pipe gets
                            // NORTH/SOUTH; everything else, X-aligned and skewed pipes included,
                            // gets EAST/WEST.
                            if (Math.Abs(vZ) > 0.99)
                            {
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "NORTH");
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "SOUTH");
                            }
                            else
                            {
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "EAST");
                                sOUR_COMP_NO = sOUR_COMP_NO + 1;
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "GUID", "WEST");
                            }
                            break;
                    }
                    break;
            }

            // The message is added after the support records and takes the current sOUR_COMP_NO,
            // so it shares the number of the last record written. Example: entering with 7, a pair
            // branch gives records 7 and 8 and a message numbered 8, while the STOP branch gives
            // record 7 and message 7. The message adds three rows to ii.
            if (isGUIorLIMforSkewedPiping)
            {
                AddMessageToSOURCE_TBL(sOUR_COMP_NO,
                                       ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "MESSAGE-POINTED", "LINE-STOP");
            }
        }

        /// <summary>
        /// Snubber along X. Only GARNEMEX has its own output: SNUV UP when the pipe runs along X,
        /// otherwise a single SNUB whose compass depends on NorthDir. Other licences get exactly
        /// the 02_X output.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_10_XSNB(ref int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            switch (MyLicense.Company)
            {
                case Companies.GARNEMEX:

                    // SNUV and SNUB are single records, so this licence branch leaves sOUR_COMP_NO
                    // as passed, whatever the axis.
                    if (Math.Abs(vX) > 0.99)
                    {
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "SNUV", "UP");
                    }
                    else
                    {
                        // The compass word matches the first record of 02_X's GUID pair for the
                        // same setting: "-X" gives NORTH, and anything else gives EAST.
                        switch (NorthDir)
                        {
                            case "-X":
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "SNUB", "NORTH");
                                break;

                            default:
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "SNUB", "EAST");
                                break;
                        }
                    }
                    break;

                default:
                    // sOUR_COMP_NO is passed on by ref, so any increment inside 02_X reaches this
                    // method's caller. 02_X runs its own licence test, so its LINE/LISW branch can
                    // still fire here when |vX| exceeds 0.99.
                    PreparePCF_Subpart_for_Supports_02_X(
                                          ref sOUR_COMP_NO,
                                          ref ii, nODE,
                                          nPS_SHOW, line_area, line_no, line_class, fID,
                                          vX, vY, vZ,
                                          x, y, z);
                    break;
            }
        }

        /// <summary>
        /// Only GARNEMEX writes the single SNUB UP record. Other licences reuse 03_Y, and the unit
        /// vector passed as vH has length 1, so 03_Y always writes its GUID UP/DOWN pair here.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_11_YSNB(ref int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            switch (MyLicense.Company)
            {
                case Companies.GARNEMEX:
                    // One record with no axis or NorthDir test, so sOUR_COMP_NO is unchanged.
                    AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                           "SNUB", "UP");
                    break;

                default:
                    // vX, vY and vZ are passed on, but 03_Y does not read them. The increment
                    // between its UP and DOWN records reaches the caller through the ref
                    // parameter.
                    PreparePCF_Subpart_for_Supports_03_Y(
                                          ref sOUR_COMP_NO,
                                          ref ii, nODE,
                                          nPS_SHOW, line_area, line_no, line_class, fID,
                                          vX, vY, vZ,
                                          x, y, z,
                                          new Vector3D(1, 0, 0));
                    break;
            }
        }

        /// <summary>
        /// For GARNEMEX the Z snubber mirrors 10_XSNB, testing the Z axis and using the swapped compass
        /// mapping. Non-GARNEMEX licences get the 02_X output.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_12_ZSNB(ref int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            switch (MyLicense.Company)
            {
                case Companies.GARNEMEX:
                    // Under "-X" the single SNUB faces EAST, otherwise NORTH. These are the first
                    // directions of 04_Z's GUID pairs for the same NorthDir.
                    if (Math.Abs(vZ) > 0.99)
                    {
                        AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                               "SNUV", "UP");
                    }
                    else
                    {
                        switch (NorthDir)
                        {
                            case "-X":
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "SNUB", "EAST");
                                break;

                            default:
                                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                                       "SNUB", "NORTH");
                                break;
                        }
                    }
                    break;

                default:
                    // sOUR_COMP_NO goes by ref, so the increment inside 02_X's pair reaches this
                    // method's caller.
                    PreparePCF_Subpart_for_Supports_02_X(
                                          ref sOUR_COMP_NO,
                                          ref ii, nODE,
                                          nPS_SHOW, line_area, line_no, line_class, fID,
                                          vX, vY, vZ,
                                          x, y, z);
                    break;
            }
        }

        /// <summary>
        /// One record, so sOUR_COMP_NO is taken by value and never changes for the caller; vX, vY
        /// and vZ are not read. Under "-X" the direction is NORTH, otherwise WEST.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_13_Plus_X(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            // The empty start value is always replaced, because the switch has a default branch.
            string sDir = "";

            switch (NorthDir)
            {
                case "-X":
                    sDir = "NORTH";
                    break;

                default:
                    sDir = "WEST";
                    break;
            }

            // Only the compass word varies here; the node, nPS_SHOW and x, y, z pass straight
            // through to the four rows.
            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "GUID", sDir);
        }

        /// <summary>
        /// +Y writes a downward GUID. GARNEMEX's VSTP EAST record uses the same zero-vH and EndNodes
        /// test as 03_Y.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_14_Plus_Y(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z,
                                               Vector3D vH)
        {
            // Unlike 03_Y, this method takes the component number by value, and both branches
            // write one record, so the caller's count is not changed.
            if (MyLicense.Company == Companies.GARNEMEX &&
                vH.Length == 0 &&
                !EndNodes.Contains(nODE)
                )
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "VSTP", "EAST");
            }
            else
            {
                // The licence branch reaches this GUID DOWN when vH has nonzero length or the node
                // is in EndNodes; every other licence always reaches it.
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "DOWN");
            }
        }

#pragma warning disable IDE0060 // Remove unused parameter

        /// <summary>
        /// GARNEMEX writes a GUID UP record in place of the HANG record that other licences get. vH and
        /// the axis components are not read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_31_Hanger(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z, Vector3D vH)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "GUID", "UP");
            }
            else
            {
                // Both branches write direction UP as a single record; only the SKEY differs
                // between them.
                AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                       "HANG", "UP");
            }
        }


#pragma warning disable IDE0060 // Remove unused parameter

        /// <summary>
        /// Writes one 01HG UP record regardless of licence, NorthDir or geometry. Only the node,
        /// size, line data and x, y, z reach the output, and sOUR_COMP_NO is taken by value as in
        /// the other single-record methods.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_Basic(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z, Vector3D vH)
#pragma warning restore IDE0060 // Remove unused parameter
        {
            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "01HG", "UP");
        }

        /// <summary>
        /// Under "-X", +Z maps to EAST, otherwise NORTH. For each setting 18_Minus_Z writes the
        /// opposite compass word. The axis components are not read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_15_Plus_Z(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            string sDir = "";

            switch (NorthDir)
            {
                case "-X":
                    sDir = "EAST";
                    break;

                default:
                    sDir = "NORTH";
                    break;
            }

            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "GUID", sDir);
        }

        /// <summary>
        /// The opposite of 13_Plus_X for each NorthDir value: "-X" gives SOUTH where +X gives
        /// NORTH, and the default gives EAST where +X gives WEST.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_16_Minus_X(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            string sDir = "";

            switch (NorthDir)
            {
                case "-X":
                    sDir = "SOUTH";
                    break;

                default:
                    sDir = "EAST";
                    break;
            }

            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "GUID", sDir);
        }

        /// <summary>
        /// Always GUID UP, the reverse of the GUID DOWN that 14_Plus_Y writes outside its VSTP
        /// branch. No licence, NorthDir or vH test applies.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_17_Minus_Y(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "GUID", "UP");
        }

        /// <summary>
        /// Under "-X", -Z maps to WEST, otherwise SOUTH; the axis components are not read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_18_Minus_Z(int sOUR_COMP_NO,
                                               ref int ii, int nODE,
                                               string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                              double vX, double vY, double vZ,
                                               double x, double y, double z)
        {
            string sDir = "";

            switch (NorthDir)
            {
                case "-X":
                    sDir = "WEST";
                    break;

                default:
                    sDir = "SOUTH";
                    break;
            }

            AddSupportToSOURCE_TBL(sOUR_COMP_NO, ref ii, nODE, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z,
                                   "GUID", sDir);
        }

        #endregion

        #region AddSupport / AddMessage / Process 05, 06
        /// <summary>
        /// Writes one support record as four consecutive rows: the SUPPORT header, CO-ORDS, SKEY
        /// and SUPPORT-DIRECTION. ii is raised before each Add, so it holds the last row used on
        /// entry and the fourth new row on return; ii 0 yields rows 1 to 4. All four rows carry the
        /// same component number, area, line number, spec and fid. Only the CO-ORDS row gets the
        /// node and the SOUR_PSIZEN value converted from nPS_SHOW. sKEY and sDIR are inserted as
        /// given.
        /// </summary>
        private void AddSupportToSOURCE_TBL(int sOUR_COMP_NO, ref int ii, int nODE,
                                                   string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                   double x, double y, double z,
                                                   string sKEY, string sDIR)
        {
            ii = ii + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "SUPPORT",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO
            });

            ii = ii + 1;
            // PCF_COOR's coordinate text is followed directly by nPS_SHOW with no separator added
            // here, the same layout the pipe END-POINT rows use.
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}CO-ORDS{new string(' ', 8)}" + PCF_COOR(x, y, z) + nPS_SHOW,
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_NODE = nODE,
                SOUR_PSIZEN = nPS_SHOW.ToDouble()
            });

            ii = ii + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}SKEY {sKEY}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO
            });

            ii = ii + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}SUPPORT-DIRECTION {sDIR}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO
            });
        }

        /// <summary>
        /// Same row numbering and shared fields as AddSupportToSOURCE_TBL, but three rows:
        /// messageType on its own row, the CO-ORDS row with node and size, and a TEXT row holding
        /// message. 09_Line_Stop calls it with MESSAGE-POINTED and LINE-STOP.
        /// </summary>
        private void AddMessageToSOURCE_TBL(int sOUR_COMP_NO, ref int ii, int nODE,
                                                   string nPS_SHOW, string line_area, string line_no, string line_class, int fID,
                                                   double x, double y, double z,
                                                   string messageType, string message)
        {
            ii = ii + 1;
            // This first row has no leading spaces, like the SUPPORT and PIPE header rows, while
            // the rows after it are indented by four spaces.
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{messageType}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO
            });

            // This CO-ORDS row repeats AddSupportToSOURCE_TBL's layout and is the only message row
            // carrying a node and SOUR_PSIZEN.
            ii = ii + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}CO-ORDS{new string(' ', 8)}" + PCF_COOR(x, y, z) + nPS_SHOW,
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO,
                SOUR_NODE = nODE,
                SOUR_PSIZEN = nPS_SHOW.ToDouble()
            });

            ii = ii + 1;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = $"{new string(' ', 4)}TEXT {message}",
                SOUR_LN = ii,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fID,
                SOUR_COMP_NO = sOUR_COMP_NO
            });
        }

        #endregion
    }
}

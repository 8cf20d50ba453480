/*
 * Turns support, pipe, line-number, elevation-note and tee data into ordered rows of the shared
 * SOURCE_TBLs list. Each row holds one line of text plus the area, line number, pipe spec and
 * fitting id it belongs to. Every writer takes a running counter by ref and increments it before
 * each row, so SOUR_LN values stay consecutive across calls and the caller sees the advanced
 * counter. The support handlers pick an SKEY and a direction from MyLicense.Company, NorthDir and
 * axis components compared with 0.99, then hand the choice to AddSupportToSOURCE_TBL, which writes
 * a fixed four-row block. Rows appear in SOURCE_TBLs in the order the methods are called.
 */
using System;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Media.Media3D;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using DocumentFormat.OpenXml.Packaging;
using static RalleTro.Tools.SReport;
using DocumentFormat.OpenXml.Math;
using System.Runtime.Remoting.Contexts;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region PCF Elements-05  -----SUPPORT-----

        /// <summary>
        /// Writes one or two four-row support blocks at (x, y, z), so ii grows by 4 or by 8. vX, vY
        /// and vZ are accepted but never read. Only vH, nODE and the licence decide the branch.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_03_Y(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z,
            Vector3D vH,
            int nODE)
        {

            // For GARNEMEX, a support with a zero-length vH on a node that is not in EndNodes gets a
            // single VHNG record facing EAST. Every other case falls through to a GUID pair
            // pointing UP and DOWN.
            if (MyLicense.Company == Companies.GARNEMEX && vH.Length==0 && !EndNodes.Contains(nODE))
            {
                // Example: vH = (0, 0, 0) with node 5 absent from EndNodes under this licence
                // gives one VHNG EAST block, and ii goes from 10 to 14.
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "VHNG", "EAST");
                return;
            }

            // Both blocks share the coordinates and fID. UP is written first, so its rows carry
            // the lower SOUR_LN values, for example 11 to 14, with DOWN on 15 to 18.
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "UP");
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "DOWN");
        }

        /// <summary>
        /// Writes four rows (STOP) or eight rows (two blocks). vX and vY are never read, so the
        /// choice rests on |vZ|, the licence and NorthDir.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_04_Z(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            // For GARNEMEX and SELTATOR, a run whose |vZ| is above 0.99 returns early. Only runs below
            // that threshold, or other companies, reach the NorthDir switch, which never looks at
            // vX or vY.
            if (MyLicense.Company == Companies.GARNEMEX && Math.Abs(vZ)>0.99)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "STOP", "DOWN");
                return;
            }
            // SELTATOR gets two records at the same coordinates: LINE, then LISW, both facing DOWN.
            // That adds eight to ii.
            if (MyLicense.Company == Companies.SELTATOR && Math.Abs(vZ) > 0.99)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LINE", "DOWN");
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LISW", "DOWN");
                return;
            }

            // NorthDir is compared exactly with "-X". Any other text, including a different case
            // or null, takes the default branch.
            switch (NorthDir)
            {
                case "-X":
                    // With NorthDir "-X" the pair written is EAST then WEST. Otherwise it is NORTH
                    // then SOUTH, as in the default case below.
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                    break;
                default:
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                    break;
            }
        }

        /// <summary>
        /// hVY is never read. The choice rests on exact zero tests of hVX and hVZ, then on NorthDir
        /// and the 0.99 threshold. The call writes 16 rows or 8 rows.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_08_Guide(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double hVX,
            double hVY,
            double hVZ,
            double x,
            double y,
            double z)
        {

            // The test is exact equality with zero. A component such as 1e-12 is not zero and
            // sends the call to the else branch. When both are zero, four GUID blocks go out in
            // the order NORTH, SOUTH, EAST, WEST, and ii grows by 16.
            if (Math.Abs(hVX)==0 && Math.Abs(hVZ)==0)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
            }
            else
            {
                // Here at least one of hVX and hVZ is nonzero. Under "-X" only hVX is tested, and
                // under any other NorthDir only hVZ is tested, so the other component does not
                // matter.
                switch (NorthDir)
                {
                    case "-X":
                        // Example: hVX = -1 gives |hVX| = 1 > 0.99, so EAST/WEST is written. hVX =
                        // 0.7 falls below the threshold and gives NORTH/SOUTH, even if hVZ is 0.
                        if (Math.Abs(hVX) > 0.99)
                        {
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                        }
                        else
                        {
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                        }
                        break;
                    default:
                        // Example: hVZ = -1 passes the test and gives EAST/WEST. hVZ = 0.5 gives
                        // NORTH/SOUTH. A value of exactly 0.99 fails the strict test.
                        if (Math.Abs(hVZ) > 0.99)
                        {
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                        }
                        else
                        {
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                        }
                        break;
                }

            }

        }

        /// <summary>
        /// Writes four rows (one STOP block) or eight rows (two blocks), and then, when
        /// isGUIorLIMforSkewedPiping is set, three more message rows. vY is never read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_09_Line_Stop(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z, 
            bool isGUIorLIMforSkewedPiping)
        {

            // GARNEMEX and SELTATOR ignore the pipe direction and NorthDir here. Only other companies
            // pick a GUID pair from the direction and NorthDir.
            switch (MyLicense.Company)
            {
                // One STOP DOWN block, so ii grows by 4 before the optional message.
                case Companies.GARNEMEX:
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "STOP", "DOWN");
                    break;
                case Companies.SELTATOR:
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LINE", "DOWN");
                    AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "LISW", "DOWN");
                    break;
                default:
                    // The default pairing runs opposite to the guide handler. Here an axis
                    // component above 0.99 gives NORTH/SOUTH and a smaller one gives EAST/WEST.
                    // Under "-X" vX is tested, otherwise vZ.
                    switch (NorthDir)
                    {
                        case "-X":
                            // Example: vX = 1 under "-X" gives NORTH then SOUTH. vX = 0.3 gives
                            // EAST then WEST.
                            if (Math.Abs(vX) > 0.99)
                            {
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                            }
                            else
                            {
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                            }
                            break;
                        default:
                            // Example: vZ = 0.995 passes and gives NORTH/SOUTH. vZ = 0 gives
                            // EAST/WEST.
                            if (Math.Abs(vZ) > 0.99)
                            {
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "NORTH");
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "SOUTH");
                            }
                            else
                            {
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "EAST");
                                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "WEST");
                            }
                            break;
                    }

                    break;
            }

            // The message block is added after the support rows for every licence, so it always
            // follows them in SOURCE_TBLs. It reuses the same coordinates and nPS_SHOW and adds
            // three rows.
            if (isGUIorLIMforSkewedPiping)
                AddMessageToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "MESSAGE-POINTED", "LINE-STOP");

        }

        /// <summary>
        /// Writes a single four-row snubber block under one licence and delegates to the X handler
        /// under all others. Only vX and NorthDir affect the snubber choice. vY and vZ are only
        /// passed on.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_10_XSNB(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            // Only GARNEMEX gets snubber keys. Every other company is routed to
            // PreparePCF_Subpart_for_Supports_02_X with the same arguments.
            if (!(MyLicense.Company == Companies.GARNEMEX))
            {
                PreparePCF_Subpart_for_Supports_02_X(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, vX, vY, vZ, x, y, z);
                return;
            }
            // For GARNEMEX, a run along X (|vX| above 0.99) gets a single SNUV UP record. Otherwise a
            // single SNUB record is written, facing NORTH or EAST depending on NorthDir.
            if (Math.Abs(vX) > 0.99)
            {
                // Example: vX = -1 gives |vX| = 1, so one SNUV UP block is written and ii grows by
                // 4.
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUV", "UP");
            }
            else
            {
                // Reached only when |vX| ≤ 0.99. Under "-X" the block faces NORTH, under any other
                // NorthDir it faces EAST. This is the reverse of the Z snubber below.
                switch (NorthDir)
                {
                    case "-X":
                        AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUB", "NORTH");
                        break;
                    default:
                        AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUB", "EAST");
                        break;
                }

            }
        }

        /// <summary>
        /// Under the checked licence, always writes one SNUB UP block, with no test on the vector.
        /// Other licences go through the Y handler and get eight rows.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_11_YSNB(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            if (!(MyLicense.Company == Companies.GARNEMEX))
            {
                // The arguments passed here are a unit vH of (1,0,0) and node 0. Because vH.Length
                // is 1, the GARNEMEX branch in the callee can never fire, so non-GARNEMEX callers always get
                // the GUID UP/DOWN pair.
                PreparePCF_Subpart_for_Supports_03_Y(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, vX, vY, vZ, x, y, z, new Vector3D(1, 0, 0), 0);
                return;
            }
            // No direction component is consulted, so every call on this path writes four rows
            // that face UP.
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUB", "UP");
        }

        /// <summary>
        /// Mirrors the X snubber but tests |vZ| instead of |vX|. The NORTH/EAST choice per NorthDir
        /// is swapped.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_12_ZSNB(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {

            // Non-GARNEMEX companies go to the X handler here as well, not to a Z-specific one.
            if (!(MyLicense.Company == Companies.GARNEMEX))
            {
                PreparePCF_Subpart_for_Supports_02_X(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, vX, vY, vZ, x, y, z);
                return;
            }

            // Example: vZ = 1 gives SNUV UP. vZ = 0.2 falls to the NorthDir switch.
            if (Math.Abs(vZ) > 0.99)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUV", "UP");
            }
            else
            {
                // "-X" gives SNUB EAST, any other value gives SNUB NORTH. Either way one four-row
                // block is written.
                switch (NorthDir)
                {
                    case "-X":
                        AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUB", "EAST");
                        break;
                    default:
                        AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "SNUB", "NORTH");
                        break;
                }

            }
        }

        /// <summary>
        /// Writes one GUID block whose direction depends only on NorthDir. The direction and
        /// coordinate arguments other than x, y and z are not read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_13_Plus_X(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            // The switch has a default case, so SP1 is always reassigned before use and the empty
            // start value never reaches the row.
            string SP1 = "";
            switch (NorthDir)
            {
                case "-X":
                    // "-X" gives NORTH, any other NorthDir gives WEST. The minus-X handler writes
                    // the opposite direction in both cases.
                    SP1 = "NORTH";
                    break;
                default:
                    SP1 = "WEST";
                    break;
            }



            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", SP1);
        }

        /// <summary>
        /// Under the checked licence, with a zero-length vH off the end nodes, this writes VSTP
        /// EAST. Otherwise it writes a single GUID DOWN block. Either way ii grows by exactly 4.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_14_Plus_Y(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z, Vector3D vH, int nODE)
        {

            // This uses the same GARNEMEX, zero-vH, non-end-node condition as the Y support, but writes
            // VSTP instead of VHNG.
            if (MyLicense.Company == Companies.GARNEMEX && vH.Length==0 && !EndNodes.Contains(nODE))
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "VSTP", "EAST");
                return;
            }

            // This DOWN is the opposite of the minus-Y handler, which always writes UP.
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "DOWN");
        }

        /// <summary>
        /// vH, nODE and the direction components are not read. Only the licence picks between two
        /// SKEYs, and both face UP, so ii always grows by 4.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_31_Hanger(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z, Vector3D vH, int nODE)
        {
            // GARNEMEX hangers are written as a GUID UP record. Other companies get the HANG key.
            if (MyLicense.Company == Companies.GARNEMEX)
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "UP");
            }
            else
            {
                AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "HANG", "UP");
            }
        }

        /// <summary>
        /// Always writes one 01HG UP block. No argument except the row metadata and coordinates is
        /// read.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_Basic(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z, Vector3D vH, int nODE)
        {
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "01HG", "UP");
        }

        /// <summary>
        /// Like the plus-X handler, one GUID block whose direction comes from NorthDir alone.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_15_Plus_Z(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            string SP1 = string.Empty;
            switch (NorthDir)
            {
                case "-X":
                    // "-X" gives EAST, otherwise NORTH. The minus-Z handler gives WEST and SOUTH,
                    // the opposite pair.
                    SP1 = "EAST";
                    break;
                default:
                    SP1 = "NORTH";
                    break;
            }

            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", SP1);
        }

        /// <summary>
        /// One GUID block. "-X" gives SOUTH and anything else gives EAST, the opposite of what the
        /// plus-X handler writes for the same NorthDir.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_16_Minus_X(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            string SP1 = "";

            switch (NorthDir)
            {
                case "-X":
                    SP1 = "SOUTH";
                    break;
                default:
                    SP1 = "EAST";
                    break;
            }

            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", SP1);
        }

        /// <summary>
        /// Always one GUID UP block, with no dependence on NorthDir or licence.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_17_Minus_Y(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", "UP");
        }

        /// <summary>
        /// One GUID block. "-X" gives WEST, otherwise SOUTH, the opposite of the plus-Z handler.
        /// </summary>
        private void PreparePCF_Subpart_for_Supports_18_Minus_Z(ref int ii,
            string nPS_SHOW,
            string line_area,
            string line_no,
            string line_class,
            int fID,
            double vX,
            double vY,
            double vZ,
            double x,
            double y,
            double z)
        {
            string SP1 = string.Empty;
            switch (NorthDir)
            {
                case "-X":
                    SP1 = "WEST";
                    break;
                default:
                    SP1 = "SOUTH";
                    break;
            }

            AddSupportToSOURCE_TBL(ref ii, nPS_SHOW, line_area, line_no, line_class, fID, x, y, z, "GUID", SP1);
        }

        /// <summary>
        /// Writes the four-row block that every support path ends in: SUPPORT, CO-ORDS, SKEY,
        /// SUPPORT-DIRECTION, in that order. ii is incremented before each add, so with ii = 10 on
        /// entry the rows get SOUR_LN 11 to 14 and ii leaves as 14. SOUR_NODE is not set on any of
        /// these rows.
        /// </summary>
        private void AddSupportToSOURCE_TBL(ref int ii, string nPS_SHOW, string line_area, string line_no,
            string line_class, int fID, double x, double y, double z, string sKEY, string sDIR)
        {
            ii++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "SUPPORT", SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
            ii++;
            // nPS_SHOW is appended straight after the PCF_COOR text with no separator, so any
            // spacing has to come from one of those two strings.
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
            ii++;

            // sKEY and sDIR are written as given. Only the callers in this section restrict them
            // to their fixed sets of values.
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "SKEY " + sKEY, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
            ii++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "SUPPORT-DIRECTION " + sDIR, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
        }

        /// <summary>
        /// Writes three rows: a header row holding messageType verbatim with no indent, a CO-ORDS
        /// row built like the support one, and a TEXT row. ii grows by 3.
        /// </summary>
        private void AddMessageToSOURCE_TBL(ref int ii, string nPS_SHOW, string line_area, string line_no,
            string line_class, int fID, double x, double y, double z, string messageType, string message)
        {
            ii++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = messageType, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
            ii++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "CO-ORDS" + new string(' ', 8) + PCF_COOR(x, y, z) + nPS_SHOW, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });
            ii++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = new string(' ', 4) + "TEXT " + message, SOUR_LN = ii, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fID });

        }




        #endregion

        #region PCF Elements-07 Files - PIPE, LINE-NO, ELEVATION-POINTED NOTES and TEE
        /// <summary>
        /// Both END-POINT rows use nPS_SHOW1 and carry the node numbers nODE1 and nODE2 in
        /// SOUR_NODE. The PIPE header and any later rows leave SOUR_NODE unset.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_PIPE(ref int rowN,
            string line_area,
            string line_no,
            string line_class,
            string line_insulspec,
            int fitting_fid,
            int nODE1,
            int nODE2,
            string nPS_SHOW1,
            Point3D pT_1,
            Point3D pT_2, bool is_EQ)
        {
            // A pipe block always writes PIPE plus two END-POINT records, so rowN advances by 3.
            // It advances by 1 more when is_EQ is set and by 2 more for SELTATOR, giving a range of
            // 3 to 6.
            rowN++;
            // The header is written before the end points, so it always takes the lowest SOUR_LN
            // in the block.
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "PIPE", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_1.X, pT_1.Y, pT_1.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODE1
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_2.X, pT_2.Y, pT_2.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODE2
            });
            // When present, the STATUS row sits between the second END-POINT and any spec rows, so
            // it shifts their SOUR_LN values by one.
            if (is_EQ)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = new String(' ', 4) + "STATUS    DOTTED-DIMENSIONED",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
            }

            // The SELTATOR extras are written last. In PIPING-SPEC, a null or empty line_class is
            // written as "-", but INSULATION-SPEC writes line_insulspec as it comes, so an empty
            // value leaves nothing after the keyword.
            if (MyLicense.Company == Companies.SELTATOR)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = new String(' ', 4) + "INSULATION-SPEC  " + line_insulspec,
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = new String(' ', 4) + "PIPING-SPEC  " + (string.IsNullOrEmpty(line_class) ? "-" : line_class),
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
            }

        }

        /// <summary>
        /// Writes a three-row block: MESSAGE, a TEXT row and UNDIMENSIONED, so rowN grows by 3. No
        /// coordinates are written.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_LINE_NO(ref int rowN,
            string line_area,
            string line_no,
            string line_class,
            int fitting_fid)
        {

            // The display text is built once, before any row is added, from the line number, the
            // area and IsAreaUsedAsKey.
            string AREA_2 = ShowLineNoAndArea(line_no, line_area, IsAreaUsedAsKey);
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "MESSAGE",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            // The text is the fixed prefix, then the ShowLineNoAndArea result, then a literal "?".
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new String(' ', 4) + "TEXT LINE NO#: " + AREA_2 + "?",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new String(' ', 4) + "UNDIMENSIONED",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
        }

        /// <summary>
        /// Writes three rows, MESSAGE-POINTED, TEXT and UNDIMENSIONED, so rowN grows by 3. Unlike
        /// AddMessageToSOURCE_TBL, no CO-ORDS row is written.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_EL_NOTE(ref int rowN,
            string eL_NOTE,
            string line_area,
            string line_no,
            string line_class,
            int fitting_fid)
        {
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = "MESSAGE-POINTED",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            // eL_NOTE goes in as given after "TEXT ". An empty note leaves only the keyword and
            // one space.
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new String(' ', 4) + "TEXT " + eL_NOTE,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new String(' ', 4) + "UNDIMENSIONED",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });
        }


        /// <summary>
        /// Each END-POINT and BRANCH1-POINT takes its own nPS_SHOW value and node. The CENTRE-POINT
        /// takes tEENode and no size text. line_insulspec is read only on the SELTATOR path.
        /// </summary>
        public void TableFill_SOURCE_TBL_for_C2PCF_WTEE(ref int rowN,
            string line_area,
            string line_no,
            string line_class,
            string line_insulspec,
            int fitting_fid,
            int tEENode,
            int nODEa,
            int nODEb,
            int nODEc,
            string nPS_SHOW1,
            string nPS_SHOW2,
            string nPS_SHOW3,
            Point3D pT_0,
            Point3D pT_a,
            Point3D pT_b,
            Point3D pT_c, bool is_EQ)
        {
            // The tee block is written in this order: TEE, two END-POINT records for the run,
            // CENTRE-POINT, BRANCH1-POINT, the optional STATUS, SKEY TEBW, then the SELTATOR specs.
            // rowN advances by 6 to 9 in total.
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL { SOUR_CONTENTS = "TEE", SOUR_LN = rowN, SOUR_AREA = line_area, SOUR_LINENO = line_no, SOUR_PIPESPEC = line_class, SOUR_FID = fitting_fid });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_a.X, pT_a.Y, pT_a.Z) + nPS_SHOW1,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEa
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "END-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_b.X, pT_b.Y, pT_b.Z) + nPS_SHOW2,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEb
            });
            rowN++;
            // There is no nPS_SHOW suffix here, unlike the three connection points around it.
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "CENTRE-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_0.X, pT_0.Y, pT_0.Z),
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = tEENode
            });
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new string(' ', 4) + "BRANCH1-POINT" + new string(' ', 8) +
                                PCF_COOR(pT_c.X, pT_c.Y, pT_c.Z) + nPS_SHOW3,
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid,
                SOUR_NODE = nODEc
            });
            if (is_EQ)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS =
                        new String(' ', 4) + "STATUS    DOTTED-DIMENSIONED",
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
            }
            // SKEY TEBW is written on every call, after the optional STATUS row and before any
            // spec rows.
            rowN++;
            SOURCE_TBLs.Add(new SOURCE_TBL
            {
                SOUR_CONTENTS = new String(' ', 4) + "SKEY TEBW",
                SOUR_LN = rowN,
                SOUR_AREA = line_area,
                SOUR_LINENO = line_no,
                SOUR_PIPESPEC = line_class,
                SOUR_FID = fitting_fid
            });

            // Same two spec rows as the pipe block: INSULATION-SPEC takes line_insulspec
            // unchanged, and PIPING-SPEC replaces a null or empty line_class with "-".
            if (MyLicense.Company == Companies.SELTATOR)
            {
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = new String(' ', 4) + "INSULATION-SPEC  " + line_insulspec,
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
                rowN++;
                SOURCE_TBLs.Add(new SOURCE_TBL
                {
                    SOUR_CONTENTS = new String(' ', 4) + "PIPING-SPEC  " + (string.IsNullOrEmpty(line_class) ? "-" : line_class),
                    SOUR_LN = rowN,
                    SOUR_AREA = line_area,
                    SOUR_LINENO = line_no,
                    SOUR_PIPESPEC = line_class,
                    SOUR_FID = fitting_fid
                });
            }

        }

        #endregion
    }
}

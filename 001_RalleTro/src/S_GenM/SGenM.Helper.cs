/*
 * Rescales the piping tables' length values in place to a target length unit and relabels each row
 * with that unit's upper-case name.
 */
using RalleTro.Tools;
using System;

namespace RalleTro.S_GenM
{
    // Helper methods
    public partial class SGenM
    {
        private void TableUpdate_PCF_PerMasterUnit(Unit_Ls unit_L = Unit_Ls.mm)
        {
            string tgtUnit = unit_L.ToString().ToUpper(); // Convert to upper case for consistency
            // Inch divides by 25.4 (254 mm becomes 10); any other unit multiplies by 25.4, so an
            // outside diameter of 10 becomes 254.
            double factor = unit_L == Unit_Ls.inch ? 1.0 / 25.4 : 25.4;
            // Existing unit labels are never read, so values must already be in the other unit,
            // and each call scales them again.
            foreach (var element in CII_EL_TBLs)
            {
                element.EL_DX *= factor;
                element.EL_DY *= factor;
                element.EL_DZ *= factor;
                element.EL_OD *= factor;
                element.EL_UNIT_L = tgtUnit; // Update the unit label
            }
            foreach (var coor in CII_COOR_TBLs)
            {
                coor.COOR_X *= factor;
                coor.COOR_Y *= factor;
                coor.COOR_Z *= factor;
                coor.COOR_UNIT_L = tgtUnit; // Update the unit label
            }
            foreach (var bend in CII_BEND_TBLs)
            {
                bend.BEND_R *= factor;
                bend.BEND_UNIT_L = tgtUnit; // Update the unit label
            }
            foreach (var rigid in CII_RIGID_TBLs)
            {
                rigid.RIGI_REF_RBL *= factor;
                rigid.RIGI_UNIT_L = tgtUnit; // Update the unit label
            }
        }
    }
}

/*
 * Lists isogen states in order, with C2PCF and C2ISO creation and upgrade steps, each in progress
 * before done.
 */
namespace S_Report
{
    public enum IsogenStatus
    {
        /// <summary>
        /// Zero, so a default or unset status reads as None.
        /// </summary>
        None,                     // 0
        C2PCF_CreationInProgress, // 1
        C2PCF_Created,            // 2
        C2PCF_UpgradeInProgress,  // 3
        C2PCF_Upgraded,           // 4
        C2ISO_CreationInProgress, // 5
        C2ISO_Created,            // 6
        C2ISO_UpgradeInProgress,  // 7
        C2ISO_Upgraded            // 8
    }
}

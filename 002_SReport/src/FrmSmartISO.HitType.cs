/*
 * Declares the hit categories for this window, from None and Body to the remaining short-named
 * values.
 */
using System.Windows;

namespace S_Report
{
    public partial class FrmSmartISO : Window
    {
        enum HitType
        {
            None, Body, UL, UR, LR, LL, L, R, T, B
        };
    }
}

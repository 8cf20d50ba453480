/*
 * Pairs a 2D direction vector with an STypes value and two flags, all set by the constructor,
 * which overwrites the defaults (Regular, a zero vector and both flags false).
 */
using System.Windows;

namespace S_Report
{
    public class SDir2DvsType
    {
        public STypes SType { get; set; } = STypes.Regular;
        public System.Windows.Vector SDir2D { get; set; } = new Vector();
        public bool IsForRegularLateral { get; set; } = false;
        public bool IsForVerticalResting { get; set; } = false;

        public SDir2DvsType(Vector vector, STypes sType, bool isForRegularLateral,
                            bool isForVerticalResting = false)
        {
            SDir2D = vector;
            SType = sType;
            IsForRegularLateral = isForRegularLateral;
            IsForVerticalResting = isForVerticalResting;
        }
    }
}

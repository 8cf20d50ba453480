/*
 * Holds a named section as a lower and upper bound along one axis, chosen by MainDir, and builds a
 * compass-labelled text for that range. UpperVal9 and LowerVal9 return the bounds offset by a
 * shift read from CII_COOR_TBL. Desc picks the compass letter from NorthDir, MainDir and the sign
 * of the lower bound.
 */
using System.Windows;
using RalleTro.Tools;

namespace SPDFViewer
{
    public class VSection
    {
        public string MainDir { get; set; }
        /// <summary>
        /// The constructor overwrites this starting value, and likewise the lower one.
        /// </summary>
        private double upperVal = 1000000000;
        public double UpperVal
        {
            get { return upperVal; }
            set { upperVal = value; }
        }
        private double lowerVal = -1000000000;
        public double LowerVal
        {
            get { return lowerVal; }
            set { lowerVal = value; }
        }
        public double UpperVal9
        {
            get {
                // Any MainDir other than "X", including null, takes the Z shift.
                if (MainDir == "X") return UpperVal + CII_COOR_TBL.Shift_X;
                else return UpperVal + CII_COOR_TBL.Shift_Z;
            }
        }
        public double LowerVal9
        {
            get
            {
                if (MainDir == "X") return LowerVal + CII_COOR_TBL.Shift_X;
                else return LowerVal + CII_COOR_TBL.Shift_Z;
            }
        }

        public string Name { get; set; }
        public string Desc
        {
            get
            {
                string s = "";
                // Any NorthDir other than "-X" goes to the else branch, where the axes trade
                // roles: Z carries north and south, X carries east and west.
                if (NorthDir == "-X")
                { 
                    if (MainDir == "X")
                    {
                        // A negative range is shown with its signs flipped and its bounds swapped,
                        // so lower -20 and upper -5 give "Name [N.5 ~ N.20]". Only the lower
                        // bound's sign is tested, so -5 to 10 prints "N.-10 ~ N.5".
                        if (lowerVal < 0) { s = string.Format("{0} [N.{1} ~ N.{2}]", Name, -UpperVal, -LowerVal); }
                        else { s = string.Format("{0} [S.{1} ~ S.{2}]", Name, LowerVal, UpperVal); }
                    }
                    else
                    {
                        if (lowerVal < 0) { s = string.Format("{0} [E.{1} ~ E.{2}]", Name, -UpperVal, -LowerVal); }
                        else { s = string.Format("{0} [W.{1} ~ W.{2}]", Name, LowerVal, UpperVal); }
                    }
                }
                else
                {
                    
                    if (MainDir == "Z")
                    {
                        if (lowerVal < 0) { s = string.Format("{0} [N.{1} ~ N.{2}]", Name, -UpperVal, -LowerVal); }
                        else { s = string.Format("{0} [S.{1} ~ S.{2}]", Name, LowerVal, UpperVal); }
                    }
                    else
                    {
                        // This branch tests for a non-negative lower bound, so a lower bound of
                        // exactly zero takes the east label.
                        if (lowerVal >= 0) { s = string.Format("{0} [E.{1} ~ E.{2}]", Name, lowerVal, UpperVal); }
                        else { s = string.Format("{0} [W.{1} ~ W.{2}]", Name, -UpperVal, -LowerVal); }
                    }
                }
                
                return s;
            }
        }
        /// <summary>
        /// The constructor always assigns the passed value over this default.
        /// </summary>
        public string NorthDir { get; set; } = "-X";
        public bool IsByUser { get; set; } = false;
        public VSection(string name, string northDir, string mainDir, double lowerVal, double upperVal)
        {
            Name = name;
            NorthDir = northDir;
            MainDir = mainDir;
            // Fields are written directly, which is the same as setting the properties because
            // their setters only store the value.
            this.lowerVal = lowerVal;
            this.upperVal = upperVal;
        }
    }
}

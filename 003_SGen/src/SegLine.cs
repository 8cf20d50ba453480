/*
 * Holds one line keyed by LINE_NO_FULL within the owning SGen; SORT reads the smallest SORT of its
 * EL_3D items, and IsSelected copies the flag to its EL_3D and SUPP_3D items.
 */
using System.Linq;
using RalleTro.Extensions;

namespace S_Gen
{
    public class SegLine
    {
        public SGen sGen;
        private bool isSelected = false;
        private string lINE_NO_FULL = "";

        /// <summary>
        /// The getter turns each '^' into '-', so 'A^01' is stored as given but read, and matched
        /// against items, as 'A-01'.
        /// </summary>
        public string LINE_NO_FULL { get => lINE_NO_FULL.Replace('^', '-'); set => lINE_NO_FULL = value; }
        public bool IsValid = true;
        public int SORT
        {
            get
            {
                // Unlike SegFile.SORT, IsValid is not checked here; the result is 0 when no item
                // shares the line number, since Min would throw on an empty sequence.
                if (sGen.EL_3Ds.Where(r => r.LINE_NO_FULL == this.LINE_NO_FULL).Count() > 0)
                {
                    return sGen.EL_3Ds.Where(r => r.LINE_NO_FULL == this.LINE_NO_FULL).Min(r => r.SORT);
                }
                else
                {
                    return 0;
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                foreach (EL_3D el3d in sGen.EL_3Ds.Where(r => r.LINE_NO_FULL == this.LINE_NO_FULL))
                {
                    el3d.IsSelected = isSelected;
                }
                foreach (SUPP_3D supp3d in sGen.SUPP_3Ds.Where(r => r.LINE_NO_FULL == this.LINE_NO_FULL))
                {
                    supp3d.IsSelected = isSelected;
                }
            }
        }
        public SegLine(SGen _sgen)
        {
            sGen = _sgen;
        }
    }
}

/*
 * Holds a group of segments keyed by GROUP, with its name, sort value, end nozzles and a size
 * string whose NPS form comes from PSize_NPS. Setting IsSelected or IsValid copies the flag onto
 * every segment of the owning SGen with the same GROUP, so sGen must be set first.
 */
using RalleTro.Extensions;
using System.Linq;

namespace S_Gen
{
    public class SegGroup
    {
        private bool isSelected = false;
        public SGen sGen;
        public int GROUP { get; set; }
        public string Group_Name { get; set; }
        public int SORT { get; set; }
        public string NOZ_From { get; set; }
        public string NOZ_To { get; set; }
        public string NPS
        {
            get
            {
                return LPSize.PSize_NPS();
            }
        }
        /// <summary>
        /// Starts empty and is the only source of NPS.
        /// </summary>
        public string LPSize = "";
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Only segments whose flag differs are written, which skips setter calls on
                // segments already in that state.
                foreach (Segment seg in sGen.Segments.Where(r => r.GROUP == this.GROUP && r.IsSelected != isSelected))
                {
                    seg.IsSelected = isSelected;
                }
            }
        }
        private bool isValid = true;
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
                foreach (Segment seg in sGen.Segments.Where(r => r.GROUP == this.GROUP && r.IsValid != isValid))
                {
                    seg.IsValid = isValid;
                }
            }
        }
        public SegGroup(SGen _sgen)
        {
            sGen = _sgen;
        }
    }
}

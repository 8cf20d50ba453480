/*
 * Data record for one numbered entry: a zero-based id, a name, tags, two note texts and a flag for
 * each note.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public class CNG_SPDF_TBL
    {
        /// <summary>
        /// Derived one-based number that is never stored, e.g. CNG_FID 0 gives 1 and CNG_FID 3
        /// gives 4.
        /// </summary>
        public int CNG_NO => CNG_FID + 1; //1,2...

        public int CNG_FID { get; set; } = 0;

        public string CNG_SPDF_NAME { get; set; } = "";

        public string CNG_TAGs { get; set; } = "";

        public string CNG_NOTES_LAYOUT { get; set; } = "";

        public string CNG_NOTES_SUPPORT { get; set; } = "";

        public bool IsLayoutChanged { get; set; } = false;

        public bool IsSupportChanged { get; set; } = false;
    }
}

namespace RalleTro.Tools
{
    /// <summary>
    /// One change-note record. CNG_NO is always CNG_FID plus one, so FID 0 shows as note 1.
    /// </summary>
    public class CNG_SPDF_TBL
    {
        /// <summary>
        /// this CNG_NO is only for user id purpose
        /// </summary>
        public int CNG_NO { get { return CNG_FID + 1; } }

        /// <summary>
        /// this CNG_FID is only for internal process
        /// no modification by user
        /// </summary>
        public int CNG_FID { get; set; } = 0;

        public string CNG_SPDF_NAME { get; set; } = "";
        public string CNG_TAGs { get; set; } = "";

        public string CNG_NOTES_LAYOUT { get; set; } = "";
        public string CNG_NOTES_SUPPORT { get; set; } = "";

        public bool IsLayoutChanged { get; set; } = false;
        public bool IsSupportChanged { get; set; } = false;
    }
    
}

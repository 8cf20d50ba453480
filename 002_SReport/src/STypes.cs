namespace S_Report {
    /// <summary>
    /// Regular is zero, so an uninitialized STypes field reads as Regular; adding members should go
    /// at the end.
    /// </summary>
    public enum STypes {
        /// <summary>
        /// Represents the regular type.
        /// </summary>
        Regular,

        /// <summary>
        /// Represents the spring hanger type.
        /// </summary>
        Spring_Hanger,

        /// <summary>
        /// Represents the spring base type.
        /// </summary>
        Spring_Base,

        /// <summary>
        /// Represents the rod type.
        /// </summary>
        Rod
    }
}

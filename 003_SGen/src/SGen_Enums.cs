namespace S_Gen
{
    /// <summary>
    /// Equipment kinds, from the equipment type number: 0 a vertical vessel, 10-13 a horizontal
    /// vessel (by direction), anything else a pump.
    /// </summary>
    public enum EQ_TYPES
    {
        V_Vessel,
        H_Vessel,
        Pump,
    }

    /// <summary>
    /// Whether FrmJobNoSelection picks the project number to export the support mapping table to,
    /// or the one to import it from.
    /// </summary>
    public enum JobNoSelectionModes
    {
        Export,
        Import,
    }

    /// <summary>
    /// The edit FrmUserConfirm asks the user to confirm.
    /// </summary>
    public enum FlagUserConfirmForms
    {
        Reverse,
    }

    /// <summary>
    /// Which model a click in the plot picks from while shifting by bends: either, the working
    /// (3D) model only, or the reference (CAESAR II) model only.
    /// </summary>
    public enum SGenClickModes
    {
        FromAny,
        FromSGen3DOnly,
        FromSGenCIIOnly,
    }

    /// <summary>
    /// The six rows of each line's block in the pipe properties grid (GRD_PIPE.ID_REF), in grid
    /// order: material, schedule/thickness, corrosion allowance, fluid S.G., insulation
    /// density/material, insulation thickness.
    /// </summary>
    public enum SGEN_PIPE_COL_Enum
    {
        PIPE_MATL_SOUR,
        PIPE_PSCH_THK,
        PIPE_CA,
        PIPE_FD_SG,
        PIPE_INSULD_MATL,
        PIPE_INSULTHK,
    }

    /// <summary>
    /// The ISO source kinds, as Config_SGen.SOURCE_TYPE names them.
    /// </summary>
    public enum SourceType_Enum
    {
        IDF,
        PCF,
    }

    /// <summary>
    /// File-id codes (CII_EL_TBL.EL_REF_FID) of elements with no usable source data, which the
    /// pipe properties grid leaves out: no reference (file) number, reference data missing, an
    /// incomplete IDF component. Real files are numbered from 1; -2, -10, -100 and -101 are taken
    /// by added elements and equipment.
    /// </summary>
    public enum FLAG_Enum
    {
        CII_REF_REFNO_ZERO = 0,
        CII_REF_DATA_NOT_EXIST = -1,
        IDF_INCOMPLETE_COMPONENT = -3,
    }

    /// <summary>
    /// Segment header types (REF_SEGM_TBL.SEGM_HEADERTYPE) of the parts S-Gen's plot groups: the
    /// piping between nozzles is header types 0 and 1 (the types the group summary of
    /// FrmSGen.ForcedConnection.cs takes), an equipment part is 100, as Equipment.ElementCreation.cs writes its segments.
    /// </summary>
    public static class SEGM_HTYPES
    {
        public const int EQUIPMENT_PART = 100;
        public const int CP_SCALE_NZZLE_PART = 0;
        public const int RCP_NZZLE_PART = 1;
    }

    /// <summary>
    /// Segment end types (REF_SEGM_TBL.SEGM_STYPE/SEGM_ETYPE) as SGen.NewSegments writes them: 0 a free
    /// end (SHOE), 1 an end at a branch junction (SEAM); the same codes SGenM's segment sort reads.
    /// </summary>
    public enum SegmEndTypes
    {
        SHOE = 0,
        SEAM = 1,
    }

    /// <summary>
    /// Segment header types (REF_SEGM_TBL.SEGM_HEADERTYPE) of the segment sort: 1 a header (main)
    /// segment, 2 a branch; 0 (free at both ends) and 9/10/19/20/21 (stubs and supports) are set
    /// as plain numbers where they are written.
    /// </summary>
    public enum SegmHeaderTypes
    {
        SEGM = 1,
        WDPR = 2,
    }
}

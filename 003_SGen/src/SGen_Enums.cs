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
}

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
}

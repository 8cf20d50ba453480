namespace RalleTro.Tools
{
    /// <summary>
    /// Each numeric suffix equals the member's underlying value, because members take 0, 1, 2 and
    /// so on in order. Inserting or reordering members breaks that match.
    /// </summary>
    public enum AreaUnits
    {
        sq_inch_0,
        sq_mm_1,
        sq_cm_2,
        sq_m_3,
        sq_ft_4,
    }

    /// <summary>
    /// NONE sits in the middle, so it is neither the default nor the highest value; an unset field
    /// reads as STD.
    /// </summary>
    public enum Companies
    {
        STD,
        SK,
        DORDALIN,
        GARNEMEX,
        NONE,
        SELTATOR,
        CYDENIX,
        SGC,
        PRIVALOR,
        VELRIVEX,
        한화E_C,
        // Companies and layouts the programs compare with or pick (report layouts by name, e.g.
        // HWENC, HTE, Annexure_1, Default); the licence reader sets only the ones above.
        AFG,
        AIM,
        ALBERTA_4,
        ALBERTA_6,
        ALBERTA_7,
        ALBERTA_BEC,
        ALBERTA_ELMEBEX,
        ALBERTA_HIGH_TEMP,
        ALBERTA_RALRORIO,
        ANC,
        Annexure_1,
        BELRAVEL,
        BENTLEY,
        BRILALOR,
        BRIMEFEN,
        CAESAR_II,
        CALDELIX,
        caltaLia,
        CHEVRON,
        COSMOSPB,
        Custom,
        CYNENIA_RALVODEX,
        DALRETRO,
        DE_FenroNor,
        Default,
        DORDAREX,
        Dormeria,
        DortaNo,
        DorviVex,
        DRADAZO,
        DRALEZO,
        ELLALIA,
        EQ_ENGINEERING,
        EVNODOR,
        FORCE,
        GARBERIO,
        HECA,
        HGC,
        HONEYWELL,
        HRSTG,
        HTE,
        HWENC,
        IPS,
        Ixnezo,
        Ixrario,
        IXRELIA_HI,
        IXSAZA,
        JALVATO,
        JX,
        L7B,
        LOCAL,
        LORSAVIK,
        MD3esign,
        NSC,
        OBBEBEX_KOREA,
        Partner3,
        Partner7,
        PELTEDOR,
        PELTETIX,
        PRIVALIO,
        Privalor_Welrano,
        QuavoVo,
        s_expert,
        SCPE_SA,
        SHELL,
        SNC,
        SNCML,
        SP3D,
        SPV,
        TORLAVEL,
        TorreVio,
        TORVORIO,
        TOTAL,
        Trinity,
        Velsatra,
        VELVIVIA,
        VELVIVIABase,
        VXRA_Canada,
        WELMEREX,
        welrilio_s,
        WOOD,
        WRC,
        ZALNONEX3,
        Zalvirio_EC,
        ZENER,
        Zenvitra,
    }

    public enum Connection_Types
    {
        PointToPoint,
        PointToLine,
        // Names the programs use for the two above: a pipe from a free end to another segment's
        // free end (merging the two segments), or to a new tee on another segment's pipe.
        PIPE = PointToPoint,
        PointAtTee = PointToLine,
        PointOnLine = PointToPoint,
        TEE = PointToLine,
        Tee_Bend_PipePass = PointToLine,
        Two_Pipes = PointToPoint,
    }

    /// <summary>
    /// Suffixes follow the same 0 to 4 order as AreaUnits and LengthUnits.
    /// </summary>
    public enum DensityUnits
    {
        cu_inch_0,
        cu_mm_1,
        cu_cm_2,
        cu_m_3,
        cu_ft_4,
    }

    /// <summary>
    /// TBD is not last; IDF_PCF follows it with underlying value 8.
    /// </summary>
    public enum FileTypes
    {
        OUT,
        IDF,
        PCF,
        SPDF,
        CII,
        PDF,
        TBD,
        SRPT,
        IDF_PCF,
        // Names the programs use beside the ones above.
        C2Report,
        CAEPIPE,
        CAESAR,
        CAESAR2_XML,
        DataBase,
        FBA,
        FLOAD_TXT,
        FLOWNEX,
        HANDHELD,
        IsoFile,
        NEUTRAL,
        None,
        PXF,
        SIF,
        Unknown,
    }

    /// <summary>
    /// The suffix equals the underlying value, for example kN_3 is 3.
    /// </summary>
    public enum ForceUnits
    {
        lbf_0,
        N_1,
        kgf_2,
        kN_3,
        kip_4,
    }

    public enum GSTDs
    {
        ANSI,
        JIS,
        // Names the programs use beside the ones above.
        ASME,
        CII,
        ams,
        en_JISB2238_2018,
    }

    public enum LengthUnits
    {
        inch_0,
        mm_1,
        cm_2,
        m_3,
        ft_4,
    }

    public enum LicenseStatuses
    {
        Valid,
        Expired,
        Forged,
        NotLicenseFile,
    }

    public enum ModelSelectionModes
    {
        ISOSourcevsInputEcho,
        SplittedSReportvsInputEcho,
        // Names the programs use beside the ones above.
        NewModel,
    }

    /// <summary>
    /// This list has six members, 0 to 5, unlike the five-member unit lists, so lbf_in_4 and N_mm_5
    /// have no same-numbered partner there.
    /// </summary>
    public enum MomentUnits
    {
        lbf_ft_0,
        N_m_1,
        kgf_m_2,
        kN_m_3,
        lbf_in_4,
        N_mm_5,
    }

    public enum MyCellFormat
    {
        String_Left_NoBorder,
        String_Center_NoBorder,
        String_Right_NoBorder,
        String_Left_YesBorder,
        String_Center_YesBorder,
        String_Right_YesBorder,
        String_Left_YesBorder_Grey,
        String_Left_YesBorder_Yellow,
        String_Center_YesBorder_Grey,
        String_Right_YesBorder_Grey,
        Number_0Decimal_NoBorder,
        Number_0Decimal_YesBorder,
        Number_1Decimal_YesBorder,
        Number_2Decimal_YesBorder,
        Number_3Decimal_YesBorder,
        Number_4Decimal_YesBorder,
        Number_5Decimal_YesBorder,
        Number_0Decimal_YesBorder_YesComma,
        Number_1Decimal_YesBorder_YesComma,
        String_Left_YesBorder_Link,
        String_Center_YesBorder_Link,
        Number_0Decimal_YesBorder_Grey,
        Number_1Decimal_YesBorder_Grey,
    }

    public enum MyPrograms
    {
        SGen,
        SReport,
        sPDFViewer,
        HGen,
        SLink,
        NONE,
        // S-Gen's CAESAR II 3D view, for the dimension marks (DIM_3D) it draws.
        CAESAR_II_3D,
    }

    public enum OptionsforsPDFSelection
    {
        ForC2ISOs,
        ForSmartISOs,
        // The C2 ISO selection, which offers the ISO break and start sheet options.
        FrompDMSWebAPP = ForC2ISOs,
    }

    /// <summary>
    /// TBD comes first, so an unset PaperSizes value is TBD.
    /// </summary>
    public enum PaperSizes
    {
        TBD,
        AnsiA_Letter,
        AnsiB_11x17,
        AnsiC_17x22,
        AnsiD_22x34,
        AnsiE_34x44,
        Legal,
        A4,
        A3,
        A2,
        A1,
        A0,
        Custom,
    }

    /// <summary>
    /// These names match StressUnits, but the two are separate types and need an explicit
    /// conversion between them.
    /// </summary>
    public enum PressureUnits
    {
        psi_0,
        kPa_1,
        KG_2,
        bar_3,
        MPa_4,
    }

    public enum SGenRunModes
    {
        New,
        Rev,
        Rep,
        // Names the programs use beside the ones above.
        AFTER_CAESAR,
        AfterStress,
        CHECK_MODEL,
        CIIDataOnly,
        Color,
        ConversionMode,
        Highlight,
        Normal,
        PCC_CII_HTML_PCF,
        PCC_PCF,
        PCF_3DModel,
        PCF_OutputReport,
        PcfGen,
        REVIEW,
        Revise_CII,
        RunTypeCII,
        SGen29,
        SGen3D,
        SGenLite,
        SGen_8,
        SLine,
        STRESS,
        Segment_Cut_Section,
        // Normal under its other names: S-Gen's working model is the 3D model read from the ISO
        // sources (sGen_3D, its segments in REF_SEGM_TBLs), a CAESAR II or sPDF model its
        // reference; a load and an appended reference leave this mode, Convert/Save keeps it.
        CII3D = Normal,
        DesignMode = Normal,
        NEDF = Normal,
        REF = Normal,
        RunType3D = Normal,
        SGENCII = Normal,
        SGEN_3D = Normal,
        SGenMain = Normal,
        SPDF_2_CII = Normal,
        // Revise_CII under its other names: the CAESAR II model (sGen_CII) is the working model,
        // revised and saved (upgraded), the 3D model its reference.
        CII = Revise_CII,
        CII_3D_M = Revise_CII,
        CII_UPGRADE = Revise_CII,
        Caesar2_UPGRADE = Revise_CII,
        NEDF_REPORT = Revise_CII,
        RunTypeCIIOld = Revise_CII,
        SGEN3D = Revise_CII,
        SGEN_CII = Revise_CII,
    }

    public enum SGenStatuses
    {
        Initial,
        Preconverion_ing,
        Preconverion_done,
        file_Creation_ing,
        file_Creation_done,
        // Names the programs use beside the ones above.
        CANC_DONE,
        ExportingC2G_S3Smart,
        IDF_PCF_Complete,
        MTO_Complete,
        // Other names of a status above: nothing read yet; the ISO sources read into the model;
        // the model converted and saved.
        NOTSET = Initial,
        WorkFilesLoaded = IDF_PCF_Complete,
        Converted = MTO_Complete,
    }

    public enum SReportRunModes
    {
        UpgradeWithC2Report,
        AdjustWithoutC2Report,
        VisualCheck,
    }

    /// <summary>
    /// There are four members, 0 to 3; N_Per_cm_3 is the highest.
    /// </summary>
    public enum SpringUnits
    {
        lbf_Per_in_0,
        N_Per_mm_1,
        kgf_Per_mm_2,
        N_Per_cm_3,
    }

    public enum StressPrograms
    {
        CAESARII,
        AutoPIPE,
        // Names the programs use beside the ones above.
        None,
    }

    /// <summary>
    /// The members mirror PressureUnits one-to-one by name and underlying value.
    /// </summary>
    public enum StressUnits
    {
        psi_0,
        kPa_1,
        KG_2,
        bar_3,
        MPa_4,
    }

    public enum TARGET_VERs
    {
        CII_8_0,
        CII_12_0,
        CII_13_0,
        CII_14_0,
        CII_15_0,
        NTL_9_0,
        // Names the programs use beside the ones above.
        CII_5,
        CII_6,
        CII_7,
        CII_10,
        CII_11,
    }

    public enum TEE_TYPES
    {
        Reinforced,
        Unreinforced,
        Welding,
        Sweeplolet,
        Weldolet,
        Extruded,
        Socket,
        // Names the programs use beside the ones above.
        REGULAR_TEE,
    }

    public enum TemperatureUnits
    {
        F_0,
        C_1,
    }

    public enum Text_3D_Types
    {
        NODE_3D,
        SLOADS_3D,
        DISPL_3D,
        COOR_3D,
        DIM_3D,
        RESTNOTE_3D,
        EL_NOTE_3D,
        CONTINUE_3D,
    }

    public enum Unit_Ds
    {
        kg_cu_m,
        lb_cu_inch,
    }

    /// <summary>
    /// These members carry no numeric suffix, and their order differs from LengthUnits, where mm_1
    /// is 1 and mm here is 0.
    /// </summary>
    public enum Unit_Ls
    {
        mm,
        m,
        inch,
        ft,
        TBD,
    }

    public enum sPDFReviewModes
    {
        StressSystem,
        StructuralZone,
    }

    public enum sPDFViewModes
    {
        DesignVSStress,
        DesignVSDesign,
        StressVSStress,
        StressVSIFC,
        StressVSNEW,
        DesignVSNEW,
    }
}

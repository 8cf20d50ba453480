// The user settings: one string setting for each value Config_SReport reads and writes by name.
namespace S_Report.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string DFOLDER_OUT { get { return (string)this["DFOLDER_OUT"]; } set { this["DFOLDER_OUT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string DFOLDER_DWG { get { return (string)this["DFOLDER_DWG"]; } set { this["DFOLDER_DWG"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string DFOLDER_SPDF { get { return (string)this["DFOLDER_SPDF"]; } set { this["DFOLDER_SPDF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LICENSE_PATH { get { return (string)this["LICENSE_PATH"]; } set { this["LICENSE_PATH"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISLIMIT_MAXSUPPORTPERSEGM { get { return (string)this["ISLIMIT_MAXSUPPORTPERSEGM"]; } set { this["ISLIMIT_MAXSUPPORTPERSEGM"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string MAXSUPPORPERSEGMT { get { return (string)this["MAXSUPPORPERSEGMT"]; } set { this["MAXSUPPORPERSEGMT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string C2ISO_STDGAP { get { return (string)this["C2ISO_STDGAP"]; } set { this["C2ISO_STDGAP"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_SHOWNSGAP { get { return (string)this["ISC2ISO_SHOWNSGAP"]; } set { this["ISC2ISO_SHOWNSGAP"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_IGNOREZEROANDLESSGAP { get { return (string)this["ISC2ISO_IGNOREZEROANDLESSGAP"]; } set { this["ISC2ISO_IGNOREZEROANDLESSGAP"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string C2ISO_STDMU { get { return (string)this["C2ISO_STDMU"]; } set { this["C2ISO_STDMU"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_SHOWNSMU { get { return (string)this["ISC2ISO_SHOWNSMU"]; } set { this["ISC2ISO_SHOWNSMU"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_IGNOREZEROMU { get { return (string)this["ISC2ISO_IGNOREZEROMU"]; } set { this["ISC2ISO_IGNOREZEROMU"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string C2ISO_STDMU_LATERAL { get { return (string)this["C2ISO_STDMU_LATERAL"]; } set { this["C2ISO_STDMU_LATERAL"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_SHOWNSMU_LATERAL { get { return (string)this["ISC2ISO_SHOWNSMU_LATERAL"]; } set { this["ISC2ISO_SHOWNSMU_LATERAL"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_IGNOREZEROMU_LATERAL { get { return (string)this["ISC2ISO_IGNOREZEROMU_LATERAL"]; } set { this["ISC2ISO_IGNOREZEROMU_LATERAL"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_NSNPSINCLUDE { get { return (string)this["ISC2ISO_NSNPSINCLUDE"]; } set { this["ISC2ISO_NSNPSINCLUDE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_SHOWLOADS { get { return (string)this["ISC2ISO_SHOWLOADS"]; } set { this["ISC2ISO_SHOWLOADS"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISC2ISO_SHOWDISPLACEMENTS { get { return (string)this["ISC2ISO_SHOWDISPLACEMENTS"]; } set { this["ISC2ISO_SHOWDISPLACEMENTS"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string PRJSPEC_MDB_PATH { get { return (string)this["PRJSPEC_MDB_PATH"]; } set { this["PRJSPEC_MDB_PATH"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISPRJSPECDB { get { return (string)this["ISPRJSPECDB"]; } set { this["ISPRJSPECDB"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISSGENUSERDB { get { return (string)this["ISSGENUSERDB"]; } set { this["ISSGENUSERDB"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string STRESSEDBY { get { return (string)this["STRESSEDBY"]; } set { this["STRESSEDBY"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string PATH_LOGO { get { return (string)this["PATH_LOGO"]; } set { this["PATH_LOGO"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string PATH_SIGN { get { return (string)this["PATH_SIGN"]; } set { this["PATH_SIGN"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string OPT_IDF_LINEID { get { return (string)this["OPT_IDF_LINEID"]; } set { this["OPT_IDF_LINEID"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string OPT_PCF_LINEID { get { return (string)this["OPT_PCF_LINEID"]; } set { this["OPT_PCF_LINEID"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ATT_PCF_LINEID { get { return (string)this["ATT_PCF_LINEID"]; } set { this["ATT_PCF_LINEID"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_DELIMITER { get { return (string)this["LINE_ID_DELIMITER"]; } set { this["LINE_ID_DELIMITER"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_FLUID_IDF { get { return (string)this["LINE_ID_FLUID_IDF"]; } set { this["LINE_ID_FLUID_IDF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_SERIAL_IDF { get { return (string)this["LINE_ID_SERIAL_IDF"]; } set { this["LINE_ID_SERIAL_IDF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_AREA_IDF { get { return (string)this["LINE_ID_AREA_IDF"]; } set { this["LINE_ID_AREA_IDF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_FLUID_PCF { get { return (string)this["LINE_ID_FLUID_PCF"]; } set { this["LINE_ID_FLUID_PCF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_SERIAL_PCF { get { return (string)this["LINE_ID_SERIAL_PCF"]; } set { this["LINE_ID_SERIAL_PCF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_AREA_PCF { get { return (string)this["LINE_ID_AREA_PCF"]; } set { this["LINE_ID_AREA_PCF"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_SPLIT { get { return (string)this["LINE_ID_SPLIT"]; } set { this["LINE_ID_SPLIT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_START { get { return (string)this["LINE_ID_START"]; } set { this["LINE_ID_START"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_LENGTH { get { return (string)this["LINE_ID_LENGTH"]; } set { this["LINE_ID_LENGTH"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LINE_ID_LENGTH2 { get { return (string)this["LINE_ID_LENGTH2"]; } set { this["LINE_ID_LENGTH2"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string COMP_PCF_AREA { get { return (string)this["COMP_PCF_AREA"]; } set { this["COMP_PCF_AREA"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string COMP_PCF_FLUID { get { return (string)this["COMP_PCF_FLUID"]; } set { this["COMP_PCF_FLUID"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string COMP_PCF_LINE { get { return (string)this["COMP_PCF_LINE"]; } set { this["COMP_PCF_LINE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CMBLINE_ID_ORDER { get { return (string)this["CMBLINE_ID_ORDER"]; } set { this["CMBLINE_ID_ORDER"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string PATH_COLUMNTABLE { get { return (string)this["PATH_COLUMNTABLE"]; } set { this["PATH_COLUMNTABLE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string PATH_MODULETABLE { get { return (string)this["PATH_MODULETABLE"]; } set { this["PATH_MODULETABLE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISUPDATEMUTIPLELINENOS { get { return (string)this["ISUPDATEMUTIPLELINENOS"]; } set { this["ISUPDATEMUTIPLELINENOS"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string COLWIDTH_LIST { get { return (string)this["COLWIDTH_LIST"]; } set { this["COLWIDTH_LIST"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string COLWIDTH_LIST2 { get { return (string)this["COLWIDTH_LIST2"]; } set { this["COLWIDTH_LIST2"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string MAXSUPPORTPERSEGSMARTISO { get { return (string)this["MAXSUPPORTPERSEGSMARTISO"]; } set { this["MAXSUPPORTPERSEGSMARTISO"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string MINELEMENTPERSEGSMARTISO { get { return (string)this["MINELEMENTPERSEGSMARTISO"]; } set { this["MINELEMENTPERSEGSMARTISO"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKFRICTION { get { return (string)this["CHKFRICTION"]; } set { this["CHKFRICTION"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKKN { get { return (string)this["CHKKN"]; } set { this["CHKKN"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKMARGIN { get { return (string)this["CHKMARGIN"]; } set { this["CHKMARGIN"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKMAX { get { return (string)this["CHKMAX"]; } set { this["CHKMAX"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKMINANCHORL { get { return (string)this["CHKMINANCHORL"]; } set { this["CHKMINANCHORL"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CMBMARGIN { get { return (string)this["CMBMARGIN"]; } set { this["CMBMARGIN"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CMBNORTH { get { return (string)this["CMBNORTH"]; } set { this["CMBNORTH"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_COLOR1 { get { return (string)this["IFC_COLOR1"]; } set { this["IFC_COLOR1"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_COLOR2 { get { return (string)this["IFC_COLOR2"]; } set { this["IFC_COLOR2"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_COLOR3 { get { return (string)this["IFC_COLOR3"]; } set { this["IFC_COLOR3"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_ISINCLUDEINSULT { get { return (string)this["IFC_ISINCLUDEINSULT"]; } set { this["IFC_ISINCLUDEINSULT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_ISINCLUDEHOTCASE { get { return (string)this["IFC_ISINCLUDEHOTCASE"]; } set { this["IFC_ISINCLUDEHOTCASE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string IFC_SECTION { get { return (string)this["IFC_SECTION"]; } set { this["IFC_SECTION"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string OPTXYZ { get { return (string)this["OPTXYZ"]; } set { this["OPTXYZ"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOADMARGIN { get { return (string)this["LOADMARGIN"]; } set { this["LOADMARGIN"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string FUNC_AREA { get { return (string)this["FUNC_AREA"]; } set { this["FUNC_AREA"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string FUNC_FLUID { get { return (string)this["FUNC_FLUID"]; } set { this["FUNC_FLUID"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string FUNC_SERIAL { get { return (string)this["FUNC_SERIAL"]; } set { this["FUNC_SERIAL"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SHOWLIMIT_AXIALDISPLACEMENT { get { return (string)this["SHOWLIMIT_AXIALDISPLACEMENT"]; } set { this["SHOWLIMIT_AXIALDISPLACEMENT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SHOWLIMIT_LATERALDISPLACEMENT { get { return (string)this["SHOWLIMIT_LATERALDISPLACEMENT"]; } set { this["SHOWLIMIT_LATERALDISPLACEMENT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SHOWLIMIT_LIFTOFFDISPLACEMENT { get { return (string)this["SHOWLIMIT_LIFTOFFDISPLACEMENT"]; } set { this["SHOWLIMIT_LIFTOFFDISPLACEMENT"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CUSTOMCONFIG { get { return (string)this["CUSTOMCONFIG"]; } set { this["CUSTOMCONFIG"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SOURCE_TYPE { get { return (string)this["SOURCE_TYPE"]; } set { this["SOURCE_TYPE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string NODENO_SIZE { get { return (string)this["NODENO_SIZE"]; } set { this["NODENO_SIZE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string chkMarkUpforNorth { get { return (string)this["chkMarkUpforNorth"]; } set { this["chkMarkUpforNorth"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string chkSISORefOnly { get { return (string)this["chkSISORefOnly"]; } set { this["chkSISORefOnly"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string NORTHMARK_SIZE { get { return (string)this["NORTHMARK_SIZE"]; } set { this["NORTHMARK_SIZE"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SMART_ISO_RESOLUTION { get { return (string)this["SMART_ISO_RESOLUTION"]; } set { this["SMART_ISO_RESOLUTION"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string chkMaxDisplTblforLoadTbl { get { return (string)this["chkMaxDisplTblforLoadTbl"]; } set { this["chkMaxDisplTblforLoadTbl"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string chkShowModuleName { get { return (string)this["chkShowModuleName"]; } set { this["chkShowModuleName"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string SGENUSERDB_PATH { get { return (string)this["SGENUSERDB_PATH"]; } set { this["SGENUSERDB_PATH"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKAREAUSED { get { return (string)this["CHKAREAUSED"]; } set { this["CHKAREAUSED"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string CHKPIPESPECUSED { get { return (string)this["CHKPIPESPECUSED"]; } set { this["CHKPIPESPECUSED"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string DFOLDER_MDB { get { return (string)this["DFOLDER_MDB"]; } set { this["DFOLDER_MDB"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string chkShowSTDSuppTags { get { return (string)this["chkShowSTDSuppTags"]; } set { this["chkShowSTDSuppTags"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_UNIT_HW { get { return (string)this["LOAD_UNIT_HW"]; } set { this["LOAD_UNIT_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_SUS_MIN_HW { get { return (string)this["LOAD_SUS_MIN_HW"]; } set { this["LOAD_SUS_MIN_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_ROUNDUP_HW { get { return (string)this["LOAD_ROUNDUP_HW"]; } set { this["LOAD_ROUNDUP_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_OVER_HW { get { return (string)this["LOAD_OVER_HW"]; } set { this["LOAD_OVER_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_HYD_FACTOR_HW { get { return (string)this["LOAD_HYD_FACTOR_HW"]; } set { this["LOAD_HYD_FACTOR_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_REG_FACTOR_HW { get { return (string)this["LOAD_REG_FACTOR_HW"]; } set { this["LOAD_REG_FACTOR_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string LOAD_OVER_FACTOR_HW { get { return (string)this["LOAD_OVER_FACTOR_HW"]; } set { this["LOAD_OVER_FACTOR_HW"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string FOLDER_PDF_CREATOR { get { return (string)this["FOLDER_PDF_CREATOR"]; } set { this["FOLDER_PDF_CREATOR"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISFOLDER_PDF_CREATOR { get { return (string)this["ISFOLDER_PDF_CREATOR"]; } set { this["ISFOLDER_PDF_CREATOR"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string FOLDER_SPDF_CREATOR { get { return (string)this["FOLDER_SPDF_CREATOR"]; } set { this["FOLDER_SPDF_CREATOR"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string ISUSEVIRTUALC2 { get { return (string)this["ISUSEVIRTUALC2"]; } set { this["ISUSEVIRTUALC2"] = value; } }
        [global::System.Configuration.UserScopedSetting, global::System.Configuration.DefaultSettingValue("")]
        public string UPDATEREQUIRED { get { return (string)this["UPDATEREQUIRED"]; } set { this["UPDATEREQUIRED"] = value; } }
    }
}

/*
 * Keeps a fixed set of named text values per user across runs by deriving from the .NET
 * ApplicationSettingsBase, which loads values lazily on first read and writes them back only when
 * Save is called. All access goes through the single Default instance, whose properties each map a
 * property name onto the same-named key of the base indexer. Every setting is a user-scoped string
 * that starts empty, so callers get "" until something has been assigned and saved, and must parse
 * any number or flag themselves.
 */
using System.Configuration;

namespace S_Gen.Properties
{
    /// <summary>
    /// The user settings store behind Config_SGen: one string setting for each config value it
    /// reads and writes by name (its public fields and properties, and the line-ID keys). An empty
    /// value means "not stored yet", so Config_SGen keeps its built-in default.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Built once during type initialization, so every caller shares one object and sees the
        /// others' in-memory changes. Synchronized marks the instance so each get or set through
        /// the base indexer takes a lock, but a read followed by a write made as two calls is still
        /// not one atomic step. The cast holds because Synchronized hands back the same instance.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Callers should go through this one instance. A separately constructed Settings would
        /// hold its own copy of the values, so changes made through one would not be seen by the
        /// other.
        /// </summary>
        public static Settings Default
        {
            // Returns the same object on every call; the values behind it are loaded by the base
            // class on the first property read, not here.
            get { return defaultInstance; }
        }

        /// <summary>
        /// Pattern repeated for every property below. UserScopedSetting makes the value per-user
        /// and writable at run time, and DefaultSettingValue("") makes a never-saved value read
        /// back as an empty string. The string key passed to the indexer must equal the property
        /// name, because the base class registers each setting under its property name: a typo such
        /// as this["AMB_TEMPX"] compiles but throws SettingsPropertyNotFoundException on first use.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AMB_TEMP { get { return (string)this["AMB_TEMP"]; } set { this["AMB_TEMP"] = value; } }

        /// <summary>
        /// Assigning only changes memory. For example, setting CODE = "A" and reading it back in
        /// the same run returns "A", but unless Save is called before exit, the next run reads ""
        /// again.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CODE { get { return (string)this["CODE"]; } set { this["CODE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string STANDARD { get { return (string)this["STANDARD"]; } set { this["STANDARD"] = value; } }

        /// <summary>
        /// The DEFAULT_ values are stored as text like everything else, so a value assigned as
        /// "0.3" comes back as the string "0.3". Converting it to a number, and deciding what an
        /// empty or unparsable string means, falls to the reader.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_GAP_GUIDE { get { return (string)this["DEFAULT_GAP_GUIDE"]; } set { this["DEFAULT_GAP_GUIDE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_GAP_LIM { get { return (string)this["DEFAULT_GAP_LIM"]; } set { this["DEFAULT_GAP_LIM"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_MU { get { return (string)this["DEFAULT_MU"]; } set { this["DEFAULT_MU"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_MU_GUIDE { get { return (string)this["DEFAULT_MU_GUIDE"]; } set { this["DEFAULT_MU_GUIDE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_MU_LIM { get { return (string)this["DEFAULT_MU_LIM"]; } set { this["DEFAULT_MU_LIM"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DEFAULT_MU_SPL { get { return (string)this["DEFAULT_MU_SPL"]; } set { this["DEFAULT_MU_SPL"] = value; } }

        /// <summary>
        /// Flag-like settings such as this one are plain strings, not bool, so "True", "true" and
        /// "1" are simply different text here; whoever parses them decides which count as set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKFORBASESUPP { get { return (string)this["CHKFORBASESUPP"]; } set { this["CHKFORBASESUPP"] = value; } }

        /// <summary>
        /// The DFOLDER_ paths are kept exactly as assigned, with no check that the folder exists or
        /// is reachable, so a saved path comes back unchanged in a later run even if it no longer
        /// resolves.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER { get { return (string)this["DFOLDER"]; } set { this["DFOLDER"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER_WF { get { return (string)this["DFOLDER_WF"]; } set { this["DFOLDER_WF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER_MDB { get { return (string)this["DFOLDER_MDB"]; } set { this["DFOLDER_MDB"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER_REF { get { return (string)this["DFOLDER_REF"]; } set { this["DFOLDER_REF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string EQUIP_ANCHOR { get { return (string)this["EQUIP_ANCHOR"]; } set { this["EQUIP_ANCHOR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string JOBNO { get { return (string)this["JOBNO"]; } set { this["JOBNO"] = value; } }

        /// <summary>
        /// Renaming either property also renames its stored key, so a value saved under the old
        /// name would no longer be read and the user would see "" again.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string NODE_INCREASEMENT1 { get { return (string)this["NODE_INCREASEMENT1"]; } set { this["NODE_INCREASEMENT1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string NODE_INCREASEMENT2 { get { return (string)this["NODE_INCREASEMENT2"]; } set { this["NODE_INCREASEMENT2"] = value; } }

        /// <summary>
        /// NORTH_DIR and NORTH_DIR_USED are independent entries; nothing here ties one to the
        /// other, so writing one leaves the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string NORTH_DIR { get { return (string)this["NORTH_DIR"]; } set { this["NORTH_DIR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string NORTH_DIR_USED { get { return (string)this["NORTH_DIR_USED"]; } set { this["NORTH_DIR_USED"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ISZUP { get { return (string)this["ISZUP"]; } set { this["ISZUP"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPT_BEND_TYPE { get { return (string)this["OPT_BEND_TYPE"]; } set { this["OPT_BEND_TYPE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPT_LIBERAL { get { return (string)this["OPT_LIBERAL"]; } set { this["OPT_LIBERAL"] = value; } }

        /// <summary>
        /// Unit settings exist per format family (CII here, with IDF, PCF and PXF further down) as
        /// separate keys, so changing one family's units never alters another's.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_CII { get { return (string)this["UNITS_CII"]; } set { this["UNITS_CII"] = value; } }

        /// <summary>
        /// Though an index, this is held as text. An unsaved value reads "", which int.Parse would
        /// reject, so a reader needs a fallback for the empty case.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FILTERINDEX { get { return (string)this["FILTERINDEX"]; } set { this["FILTERINDEX"] = value; } }

        /// <summary>
        /// The LINE_ID_ entries come in IDF and PCF variants with matching suffixes, each its own
        /// key, so a fluid value saved for IDF does not carry over to PCF.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_DELIMITER { get { return (string)this["LINE_ID_DELIMITER"]; } set { this["LINE_ID_DELIMITER"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_FLUID_IDF { get { return (string)this["LINE_ID_FLUID_IDF"]; } set { this["LINE_ID_FLUID_IDF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_SERIAL_IDF { get { return (string)this["LINE_ID_SERIAL_IDF"]; } set { this["LINE_ID_SERIAL_IDF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_AREA_IDF { get { return (string)this["LINE_ID_AREA_IDF"]; } set { this["LINE_ID_AREA_IDF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_FLUID_PCF { get { return (string)this["LINE_ID_FLUID_PCF"]; } set { this["LINE_ID_FLUID_PCF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_SERIAL_PCF { get { return (string)this["LINE_ID_SERIAL_PCF"]; } set { this["LINE_ID_SERIAL_PCF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_AREA_PCF { get { return (string)this["LINE_ID_AREA_PCF"]; } set { this["LINE_ID_AREA_PCF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_SPLIT { get { return (string)this["LINE_ID_SPLIT"]; } set { this["LINE_ID_SPLIT"] = value; } }

        /// <summary>
        /// LINE_ID_START, LINE_ID_LENGTH and LINE_ID_LENGTH2 are numbers kept as text: "3" and "5"
        /// come back as those strings. Any check that a start plus a length fits within a given
        /// line ID has to happen where the values are used.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_START { get { return (string)this["LINE_ID_START"]; } set { this["LINE_ID_START"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_LENGTH { get { return (string)this["LINE_ID_LENGTH"]; } set { this["LINE_ID_LENGTH"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_LENGTH2 { get { return (string)this["LINE_ID_LENGTH2"]; } set { this["LINE_ID_LENGTH2"] = value; } }

        /// <summary>
        /// Stored per user like every other setting here, so each user account keeps its own path.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LICENSE_PATH { get { return (string)this["LICENSE_PATH"]; } set { this["LICENSE_PATH"] = value; } }

        /// <summary>
        /// PRJSPEC_FLAG and PRJSPEC_MDB_PATH are saved independently, so a stored path stays in
        /// place when the flag is changed.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string PRJSPEC_FLAG { get { return (string)this["PRJSPEC_FLAG"]; } set { this["PRJSPEC_FLAG"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRJSPEC_MDB_PATH { get { return (string)this["PRJSPEC_MDB_PATH"]; } set { this["PRJSPEC_MDB_PATH"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKDENSITYUNITKGPERCUM { get { return (string)this["CHKDENSITYUNITKGPERCUM"]; } set { this["CHKDENSITYUNITKGPERCUM"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRJSPEC_UNIT_FORCE { get { return (string)this["PRJSPEC_UNIT_FORCE"]; } set { this["PRJSPEC_UNIT_FORCE"] = value; } }

        /// <summary>
        /// OPTLC1 to OPTLC9, PRESS1 to PRESS9 and TEMP1 to TEMP9 are nine separate keys each, not
        /// collections. Code that wants a slot by number must build the name, for example "PRESS" +
        /// 4 gives "PRESS4", and pass it to the indexer. A number outside 1 to 9, such as
        /// "PRESS10", throws SettingsPropertyNotFoundException.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC1 { get { return (string)this["OPTLC1"]; } set { this["OPTLC1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC2 { get { return (string)this["OPTLC2"]; } set { this["OPTLC2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC3 { get { return (string)this["OPTLC3"]; } set { this["OPTLC3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC4 { get { return (string)this["OPTLC4"]; } set { this["OPTLC4"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC5 { get { return (string)this["OPTLC5"]; } set { this["OPTLC5"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC6 { get { return (string)this["OPTLC6"]; } set { this["OPTLC6"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC7 { get { return (string)this["OPTLC7"]; } set { this["OPTLC7"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC8 { get { return (string)this["OPTLC8"]; } set { this["OPTLC8"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTLC9 { get { return (string)this["OPTLC9"]; } set { this["OPTLC9"] = value; } }

        /// <summary>
        /// All nine PRESS slots start as "" on a fresh profile, so a reader cannot tell an unset
        /// slot from one that was deliberately cleared to empty.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS1 { get { return (string)this["PRESS1"]; } set { this["PRESS1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS2 { get { return (string)this["PRESS2"]; } set { this["PRESS2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS3 { get { return (string)this["PRESS3"]; } set { this["PRESS3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS4 { get { return (string)this["PRESS4"]; } set { this["PRESS4"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS5 { get { return (string)this["PRESS5"]; } set { this["PRESS5"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS6 { get { return (string)this["PRESS6"]; } set { this["PRESS6"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS7 { get { return (string)this["PRESS7"]; } set { this["PRESS7"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS8 { get { return (string)this["PRESS8"]; } set { this["PRESS8"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PRESS9 { get { return (string)this["PRESS9"]; } set { this["PRESS9"] = value; } }

        /// <summary>
        /// Same nine-slot layout as PRESS, but the two series share no storage: clearing TEMP3
        /// leaves PRESS3 untouched.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP1 { get { return (string)this["TEMP1"]; } set { this["TEMP1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP2 { get { return (string)this["TEMP2"]; } set { this["TEMP2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP3 { get { return (string)this["TEMP3"]; } set { this["TEMP3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP4 { get { return (string)this["TEMP4"]; } set { this["TEMP4"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP5 { get { return (string)this["TEMP5"]; } set { this["TEMP5"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP6 { get { return (string)this["TEMP6"]; } set { this["TEMP6"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP7 { get { return (string)this["TEMP7"]; } set { this["TEMP7"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP8 { get { return (string)this["TEMP8"]; } set { this["TEMP8"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TEMP9 { get { return (string)this["TEMP9"]; } set { this["TEMP9"] = value; } }

        /// <summary>
        /// The IDF group has a PCF twin further down for each key (the CHK_, COMP_, OPT_ and UNITS_
        /// entries). A setting added to one family has no effect on the other unless its twin is
        /// added by hand.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CHK_IDF_AREA { get { return (string)this["CHK_IDF_AREA"]; } set { this["CHK_IDF_AREA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHK_IDF_PIPESPEC { get { return (string)this["CHK_IDF_PIPESPEC"]; } set { this["CHK_IDF_PIPESPEC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_IDF_AREA { get { return (string)this["COMP_IDF_AREA"]; } set { this["COMP_IDF_AREA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_IDF_FLUID { get { return (string)this["COMP_IDF_FLUID"]; } set { this["COMP_IDF_FLUID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_IDF_LINE { get { return (string)this["COMP_IDF_LINE"]; } set { this["COMP_IDF_LINE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_IDF_RATI { get { return (string)this["COMP_IDF_RATI"]; } set { this["COMP_IDF_RATI"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPT_IDF_LINEID { get { return (string)this["OPT_IDF_LINEID"]; } set { this["OPT_IDF_LINEID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_IDF_BORE { get { return (string)this["UNITS_IDF_BORE"]; } set { this["UNITS_IDF_BORE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_IDF_CO_ORDS { get { return (string)this["UNITS_IDF_CO_ORDS"]; } set { this["UNITS_IDF_CO_ORDS"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_IDF_WEIGHT { get { return (string)this["UNITS_IDF_WEIGHT"]; } set { this["UNITS_IDF_WEIGHT"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKNTL_PROP_REVIEW { get { return (string)this["CHKNTL_PROP_REVIEW"]; } set { this["CHKNTL_PROP_REVIEW"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPTNTL_PROP1 { get { return (string)this["OPTNTL_PROP1"]; } set { this["OPTNTL_PROP1"] = value; } }

        /// <summary>
        /// Besides the twins of the IDF keys, the PCF family adds LINE_ID_CATE_PCF, LINE_ID_ENTRY
        /// and ATT_PCF_LINEID, which have no IDF counterpart here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CHK_PCF_AREA { get { return (string)this["CHK_PCF_AREA"]; } set { this["CHK_PCF_AREA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHK_PCF_PIPESPEC { get { return (string)this["CHK_PCF_PIPESPEC"]; } set { this["CHK_PCF_PIPESPEC"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_PCF_AREA { get { return (string)this["COMP_PCF_AREA"]; } set { this["COMP_PCF_AREA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_PCF_FLUID { get { return (string)this["COMP_PCF_FLUID"]; } set { this["COMP_PCF_FLUID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_PCF_LINE { get { return (string)this["COMP_PCF_LINE"]; } set { this["COMP_PCF_LINE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string COMP_PCF_RATI { get { return (string)this["COMP_PCF_RATI"]; } set { this["COMP_PCF_RATI"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_CATE_PCF { get { return (string)this["LINE_ID_CATE_PCF"]; } set { this["LINE_ID_CATE_PCF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LINE_ID_ENTRY { get { return (string)this["LINE_ID_ENTRY"]; } set { this["LINE_ID_ENTRY"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OPT_PCF_LINEID { get { return (string)this["OPT_PCF_LINEID"]; } set { this["OPT_PCF_LINEID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ATT_PCF_LINEID { get { return (string)this["ATT_PCF_LINEID"]; } set { this["ATT_PCF_LINEID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_PCF_BORE { get { return (string)this["UNITS_PCF_BORE"]; } set { this["UNITS_PCF_BORE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_PCF_CO_ORDS { get { return (string)this["UNITS_PCF_CO_ORDS"]; } set { this["UNITS_PCF_CO_ORDS"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_PCF_WEIGHT { get { return (string)this["UNITS_PCF_WEIGHT"]; } set { this["UNITS_PCF_WEIGHT"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_PXF { get { return (string)this["UNITS_PXF"]; } set { this["UNITS_PXF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string UNITS_PXF_WEIGHT { get { return (string)this["UNITS_PXF_WEIGHT"]; } set { this["UNITS_PXF_WEIGHT"] = value; } }

        /// <summary>
        /// CHKCUTOFF, CHKCUTOFF2 and CMBCUTOFFSIZE sit side by side but are not linked, so a saved
        /// size remains stored even when both flags read as off.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKCUTOFF { get { return (string)this["CHKCUTOFF"]; } set { this["CHKCUTOFF"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKCUTOFF2 { get { return (string)this["CHKCUTOFF2"]; } set { this["CHKCUTOFF2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CMBCUTOFFSIZE { get { return (string)this["CMBCUTOFFSIZE"]; } set { this["CMBCUTOFFSIZE"] = value; } }

        /// <summary>
        /// The output path is stored verbatim, so a value saved as "" reads as unset in the next
        /// run, exactly like one never saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string OUTPUTFILE { get { return (string)this["OUTPUTFILE"]; } set { this["OUTPUTFILE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OTHERLENGTHS { get { return (string)this["OTHERLENGTHS"]; } set { this["OTHERLENGTHS"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RB_WEIGHT_BASE { get { return (string)this["RB_WEIGHT_BASE"]; } set { this["RB_WEIGHT_BASE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IECHO_PATH { get { return (string)this["IECHO_PATH"]; } set { this["IECHO_PATH"] = value; } }

        /// <summary>
        /// Whatever selection text is saved here is returned verbatim. No list of allowed values is
        /// enforced, so an unexpected string is only caught where it is interpreted.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SOURCE_TYPE { get { return (string)this["SOURCE_TYPE"]; } set { this["SOURCE_TYPE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FILE_TYPE { get { return (string)this["FILE_TYPE"]; } set { this["FILE_TYPE"] = value; } }

        /// <summary>
        /// DFOLDER_SERVER_AVAIL is its own key and is not recomputed from DFOLDER_SERVER on read;
        /// it holds whatever was last assigned and saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER_SERVER { get { return (string)this["DFOLDER_SERVER"]; } set { this["DFOLDER_SERVER"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string DFOLDER_SERVER_AVAIL { get { return (string)this["DFOLDER_SERVER_AVAIL"]; } set { this["DFOLDER_SERVER_AVAIL"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ISADDREST { get { return (string)this["ISADDREST"]; } set { this["ISADDREST"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CMBLINE_ID_ORDER { get { return (string)this["CMBLINE_ID_ORDER"]; } set { this["CMBLINE_ID_ORDER"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKRESTNODEMAP { get { return (string)this["CHKRESTNODEMAP"]; } set { this["CHKRESTNODEMAP"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKKEEPISOBREAKNODES { get { return (string)this["CHKKEEPISOBREAKNODES"]; } set { this["CHKKEEPISOBREAKNODES"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FILE_TYPE_REF_NUM { get { return (string)this["FILE_TYPE_REF_NUM"]; } set { this["FILE_TYPE_REF_NUM"] = value; } }

        /// <summary>
        /// FUNC_AREA, FUNC_FLUID and FUNC_SERIAL sit alongside the area, fluid and serial LINE_ID_
        /// keys above but are separate entries, so one can be saved while the other stays empty.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FUNC_AREA { get { return (string)this["FUNC_AREA"]; } set { this["FUNC_AREA"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FUNC_FLUID { get { return (string)this["FUNC_FLUID"]; } set { this["FUNC_FLUID"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FUNC_SERIAL { get { return (string)this["FUNC_SERIAL"]; } set { this["FUNC_SERIAL"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKLIMGUIPREFERRED { get { return (string)this["CHKLIMGUIPREFERRED"]; } set { this["CHKLIMGUIPREFERRED"] = value; } }

        /// <summary>
        /// IGNORESLOPEDEG holds a number as text. A value saved as "0,5" under one locale is kept
        /// as exactly that text, so how it is parsed, and under which culture, is decided by the
        /// reader.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string IGNORESLOPEDEG { get { return (string)this["IGNORESLOPEDEG"]; } set { this["IGNORESLOPEDEG"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKIGNORESLOPE { get { return (string)this["CHKIGNORESLOPE"]; } set { this["CHKIGNORESLOPE"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKNC3658 { get { return (string)this["CHKNC3658"]; } set { this["CHKNC3658"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SPLITEL { get { return (string)this["SPLITEL"]; } set { this["SPLITEL"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKSPLITEL { get { return (string)this["CHKSPLITEL"]; } set { this["CHKSPLITEL"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CHKINCLUDESUPPORTTAGS { get { return (string)this["CHKINCLUDESUPPORTTAGS"]; } set { this["CHKINCLUDESUPPORTTAGS"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FOLDER_PDF_CREATOR { get { return (string)this["FOLDER_PDF_CREATOR"]; } set { this["FOLDER_PDF_CREATOR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ISFOLDER_PDF_CREATOR { get { return (string)this["ISFOLDER_PDF_CREATOR"]; } set { this["ISFOLDER_PDF_CREATOR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FOLDER_SPDF_CREATOR { get { return (string)this["FOLDER_SPDF_CREATOR"]; } set { this["FOLDER_SPDF_CREATOR"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string PATH_COLUMNTABLE { get { return (string)this["PATH_COLUMNTABLE"]; } set { this["PATH_COLUMNTABLE"] = value; } }

        /// <summary>
        /// The three IFC_COLOR entries are separate strings. No color format is checked here, so
        /// whatever text a caller assigns, valid or not, is saved and returned.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_COLOR1 { get { return (string)this["IFC_COLOR1"]; } set { this["IFC_COLOR1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_COLOR2 { get { return (string)this["IFC_COLOR2"]; } set { this["IFC_COLOR2"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_COLOR3 { get { return (string)this["IFC_COLOR3"]; } set { this["IFC_COLOR3"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_ISINCLUDEINSULT { get { return (string)this["IFC_ISINCLUDEINSULT"]; } set { this["IFC_ISINCLUDEINSULT"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_SECTION { get { return (string)this["IFC_SECTION"]; } set { this["IFC_SECTION"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string IFC_DFOLDER { get { return (string)this["IFC_DFOLDER"]; } set { this["IFC_DFOLDER"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CUSTOMCONFIG { get { return (string)this["CUSTOMCONFIG"]; } set { this["CUSTOMCONFIG"] = value; } }

        /// <summary>
        /// Last of the settings. A new one follows the same attribute-pair-and-property pattern
        /// under a unique name, and it reads "" for every existing user, because no stored value
        /// exists for it yet.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string UPDATEREQUIRED { get { return (string)this["UPDATEREQUIRED"]; } set { this["UPDATEREQUIRED"] = value; } }
    }
}

// The sPDF viewer's user settings: the keys that FrmSPDFViewer.ConfigRead and ConfigSave read and write, each a text that is empty until first saved.
using System.Configuration;

namespace SPDFViewer.Properties
{
    /// <summary>
    /// Exposes each stored value as a string property, and ApplicationSettingsBase finds these
    /// properties by reflection to build its collection of settings. The class is sealed and
    /// internal, so only this assembly can reach it, normally through Default. Every property is
    /// typed string, so any number, flag or color kept here has to be converted by the caller when
    /// read and turned back into text before it is assigned.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance is created when the class is first used and is wrapped by
        /// Synchronized, so the indexer calls behind every property run one at a time across
        /// threads. Changes stay in memory until the inherited Save writes the user-scoped values
        /// to the current user's configuration store. Calling the inherited Reload or Reset before
        /// that would throw away any unsaved changes.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every property follows one pattern: the getter casts the indexer's result to string, and
        /// the setter stores through the same indexer. Because nameof makes the key equal to the
        /// property name, renaming a property also renames its stored key. A value saved under the
        /// old name would then no longer be found, and the property would read its empty default
        /// instead. DefaultSettingValue("") makes a new user read an empty text rather than null.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string ATT_PCF_LINEID { get => (string)this[nameof(ATT_PCF_LINEID)]; set => this[nameof(ATT_PCF_LINEID)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string CHKFOLDER_SPDF { get => (string)this[nameof(CHKFOLDER_SPDF)]; set => this[nameof(CHKFOLDER_SPDF)] = value; }
        /// <summary>
        /// CHK_IDF_AREA and CHK_PCF_AREA are independent keys, so setting one never changes the
        /// other. The same holds for every IDF/PCF pair further down.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string CHK_IDF_AREA { get => (string)this[nameof(CHK_IDF_AREA)]; set => this[nameof(CHK_IDF_AREA)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string CHK_PCF_AREA { get => (string)this[nameof(CHK_PCF_AREA)]; set => this[nameof(CHK_PCF_AREA)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string CMBLINE_ID_ORDER { get => (string)this[nameof(CMBLINE_ID_ORDER)]; set => this[nameof(CMBLINE_ID_ORDER)] = value; }
        /// <summary>
        /// Only one string is kept under this key. If several values need to be remembered, the
        /// caller must join them into this single text when saving and split them apart when
        /// reading.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string COLWIDTH_LIST1 { get => (string)this[nameof(COLWIDTH_LIST1)]; set => this[nameof(COLWIDTH_LIST1)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string COMP_PCF_AREA { get => (string)this[nameof(COMP_PCF_AREA)]; set => this[nameof(COMP_PCF_AREA)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string COMP_PCF_FLUID { get => (string)this[nameof(COMP_PCF_FLUID)]; set => this[nameof(COMP_PCF_FLUID)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string COMP_PCF_LINE { get => (string)this[nameof(COMP_PCF_LINE)]; set => this[nameof(COMP_PCF_LINE)] = value; }
        /// <summary>
        /// The order in which the properties are declared means nothing, because the indexer finds
        /// each value by name. FOLDER2_SPDF and FOLDER_SPDF are unrelated keys, even though they
        /// sit apart in the list.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string FOLDER2_SPDF { get => (string)this[nameof(FOLDER2_SPDF)]; set => this[nameof(FOLDER2_SPDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FOLDER_PDF { get => (string)this[nameof(FOLDER_PDF)]; set => this[nameof(FOLDER_PDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FOLDER_PKG { get => (string)this[nameof(FOLDER_PKG)]; set => this[nameof(FOLDER_PKG)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FOLDER_SPDF { get => (string)this[nameof(FOLDER_SPDF)]; set => this[nameof(FOLDER_SPDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FUNC_AREA { get => (string)this[nameof(FUNC_AREA)]; set => this[nameof(FUNC_AREA)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FUNC_FLUID { get => (string)this[nameof(FUNC_FLUID)]; set => this[nameof(FUNC_FLUID)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string FUNC_SERIAL { get => (string)this[nameof(FUNC_SERIAL)]; set => this[nameof(FUNC_SERIAL)] = value; }
        /// <summary>
        /// The four numbered color keys are separate properties and are not a collection. The
        /// indexer only accepts names that exist as settings properties, so adding a fifth would
        /// need a new property here; an unknown name makes ApplicationSettingsBase throw
        /// SettingsPropertyNotFoundException.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_COLOR1 { get => (string)this[nameof(IFC_COLOR1)]; set => this[nameof(IFC_COLOR1)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_COLOR2 { get => (string)this[nameof(IFC_COLOR2)]; set => this[nameof(IFC_COLOR2)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_COLOR3 { get => (string)this[nameof(IFC_COLOR3)]; set => this[nameof(IFC_COLOR3)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_COLOR4 { get => (string)this[nameof(IFC_COLOR4)]; set => this[nameof(IFC_COLOR4)] = value; }
        /// <summary>
        /// Shift values are stored as plain text, so this class never checks their format or range.
        /// Until a value has been saved, any number parsing done by the caller receives an empty
        /// string.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_EASTSHIFT { get => (string)this[nameof(IFC_EASTSHIFT)]; set => this[nameof(IFC_EASTSHIFT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_ELSHIFT { get => (string)this[nameof(IFC_ELSHIFT)]; set => this[nameof(IFC_ELSHIFT)] = value; }
        /// <summary>
        /// These three keys hold their values as text as well. Whatever the caller writes when
        /// saving, such as the result of bool.ToString, must match what it expects when reading
        /// back.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_ISINCLUDEHOTCASE { get => (string)this[nameof(IFC_ISINCLUDEHOTCASE)]; set => this[nameof(IFC_ISINCLUDEHOTCASE)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_ISINCLUDEINSULT { get => (string)this[nameof(IFC_ISINCLUDEINSULT)]; set => this[nameof(IFC_ISINCLUDEINSULT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_ISINCLUDEISOLINK { get => (string)this[nameof(IFC_ISINCLUDEISOLINK)]; set => this[nameof(IFC_ISINCLUDEISOLINK)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_NORTHSHIFT { get => (string)this[nameof(IFC_NORTHSHIFT)]; set => this[nameof(IFC_NORTHSHIFT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string IFC_SECTION { get => (string)this[nameof(IFC_SECTION)]; set => this[nameof(IFC_SECTION)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string ISVIEWDIM { get => (string)this[nameof(ISVIEWDIM)]; set => this[nameof(ISVIEWDIM)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string ISVIEWISOCONNECTOR { get => (string)this[nameof(ISVIEWISOCONNECTOR)]; set => this[nameof(ISVIEWISOCONNECTOR)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string ISVIEWOVERWRAPPEDELSONLY { get => (string)this[nameof(ISVIEWOVERWRAPPEDELSONLY)]; set => this[nameof(ISVIEWOVERWRAPPEDELSONLY)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string ISVIEWSGENM { get => (string)this[nameof(ISVIEWSGENM)]; set => this[nameof(ISVIEWSGENM)] = value; }
        /// <summary>
        /// The six LINE_ID_ keys that end in _IDF or _PCF form three pairs, one pair for each of
        /// AREA, FLUID and SERIAL.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_AREA_IDF { get => (string)this[nameof(LINE_ID_AREA_IDF)]; set => this[nameof(LINE_ID_AREA_IDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_AREA_PCF { get => (string)this[nameof(LINE_ID_AREA_PCF)]; set => this[nameof(LINE_ID_AREA_PCF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_DELIMITER { get => (string)this[nameof(LINE_ID_DELIMITER)]; set => this[nameof(LINE_ID_DELIMITER)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_FLUID_IDF { get => (string)this[nameof(LINE_ID_FLUID_IDF)]; set => this[nameof(LINE_ID_FLUID_IDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_FLUID_PCF { get => (string)this[nameof(LINE_ID_FLUID_PCF)]; set => this[nameof(LINE_ID_FLUID_PCF)] = value; }
        /// <summary>
        /// LINE_ID_LENGTH and LINE_ID_LENGTH2 are separate texts. Neither one is derived from the
        /// other.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_LENGTH { get => (string)this[nameof(LINE_ID_LENGTH)]; set => this[nameof(LINE_ID_LENGTH)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_LENGTH2 { get => (string)this[nameof(LINE_ID_LENGTH2)]; set => this[nameof(LINE_ID_LENGTH2)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_SERIAL_IDF { get => (string)this[nameof(LINE_ID_SERIAL_IDF)]; set => this[nameof(LINE_ID_SERIAL_IDF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_SERIAL_PCF { get => (string)this[nameof(LINE_ID_SERIAL_PCF)]; set => this[nameof(LINE_ID_SERIAL_PCF)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_SPLIT { get => (string)this[nameof(LINE_ID_SPLIT)]; set => this[nameof(LINE_ID_SPLIT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string LINE_ID_START { get => (string)this[nameof(LINE_ID_START)]; set => this[nameof(LINE_ID_START)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string MODULEBREAKOPTION { get => (string)this[nameof(MODULEBREAKOPTION)]; set => this[nameof(MODULEBREAKOPTION)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string NORTHDIR { get => (string)this[nameof(NORTHDIR)]; set => this[nameof(NORTHDIR)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string OPT_IDF_LINEID { get => (string)this[nameof(OPT_IDF_LINEID)]; set => this[nameof(OPT_IDF_LINEID)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string OPT_PCF_LINEID { get => (string)this[nameof(OPT_PCF_LINEID)]; set => this[nameof(OPT_PCF_LINEID)] = value; }
        /// <summary>
        /// The table paths are kept exactly as assigned. Nothing here checks that a file exists or
        /// turns a path into an absolute one.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string PATH_COLUMNTABLE { get => (string)this[nameof(PATH_COLUMNTABLE)]; set => this[nameof(PATH_COLUMNTABLE)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string PATH_MODULETABLE { get => (string)this[nameof(PATH_MODULETABLE)]; set => this[nameof(PATH_MODULETABLE)] = value; }
        /// <summary>
        /// The five numbered keys are kept as separate properties. Any shifting of entries from one
        /// slot to the next has to be done by assigning each property in turn before saving.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string RECENTFOLDER_DATE1 { get => (string)this[nameof(RECENTFOLDER_DATE1)]; set => this[nameof(RECENTFOLDER_DATE1)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string RECENTFOLDER_DATE2 { get => (string)this[nameof(RECENTFOLDER_DATE2)]; set => this[nameof(RECENTFOLDER_DATE2)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string RECENTFOLDER_DATE3 { get => (string)this[nameof(RECENTFOLDER_DATE3)]; set => this[nameof(RECENTFOLDER_DATE3)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string RECENTFOLDER_DATE4 { get => (string)this[nameof(RECENTFOLDER_DATE4)]; set => this[nameof(RECENTFOLDER_DATE4)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string RECENTFOLDER_DATE5 { get => (string)this[nameof(RECENTFOLDER_DATE5)]; set => this[nameof(RECENTFOLDER_DATE5)] = value; }
        /// <summary>
        /// The three limit keys hold text, so any comparison against a number needs the caller to
        /// convert the value first.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string SHOWLIMIT_AXIALDISPLACEMENT { get => (string)this[nameof(SHOWLIMIT_AXIALDISPLACEMENT)]; set => this[nameof(SHOWLIMIT_AXIALDISPLACEMENT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string SHOWLIMIT_LATERALDISPLACEMENT { get => (string)this[nameof(SHOWLIMIT_LATERALDISPLACEMENT)]; set => this[nameof(SHOWLIMIT_LATERALDISPLACEMENT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string SHOWLIMIT_LIFTOFFDISPLACEMENT { get => (string)this[nameof(SHOWLIMIT_LIFTOFFDISPLACEMENT)]; set => this[nameof(SHOWLIMIT_LIFTOFFDISPLACEMENT)] = value; }
        [UserScopedSetting, DefaultSettingValue("")] public string SHOWSTDSUPPTAGS { get => (string)this[nameof(SHOWSTDSUPPTAGS)]; set => this[nameof(SHOWSTDSUPPTAGS)] = value; }
        /// <summary>
        /// Because the scope is per user, each user profile keeps its own copy of this key and of
        /// every other key in the class.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string SPDFVIEWMODE { get => (string)this[nameof(SPDFVIEWMODE)]; set => this[nameof(SPDFVIEWMODE)] = value; }
        /// <summary>
        /// This is the last key. Like all the others, it starts empty for a user who has never
        /// saved, and it only changes on disk once the inherited Save runs.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")] public string UPDATEREQUIRED { get => (string)this[nameof(UPDATEREQUIRED)]; set => this[nameof(UPDATEREQUIRED)] = value; }
    }
}

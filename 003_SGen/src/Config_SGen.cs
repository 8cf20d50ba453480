/*
 * Keeps every S-Gen option as a named text value and stores it in one of two places: the per-user
 * application settings, used for the "[DEFAULT]" config, or an XML ".config" file in DFOLDER_MDB,
 * used for a custom config. Public string fields and properties are found by reflection and saved
 * under their own names, so the set of members is the set of saved keys. ConfigsRead loads the
 * values, then pushes some of them into FrmLINEIDReview, Options_IFC and EL_PRITERO and works out
 * JOBNO. ConfigsSave pulls the FrmLINEIDReview values back before writing. ConfigsRead must run
 * before the setters that touch frmSGen are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;

namespace S_Gen
{
    public class Config_SGen
    {
        /// <summary>
        /// Set by ConfigsRead. The JOBNO, LICENSE_PATH and OUTPUTFILE setters and UpdateConfigList
        /// use it, so they need ConfigsRead to have run first.
        /// </summary>
        FrmSGen frmSGen;

        /// <summary>
        /// 설정관련 변수.
        /// </summary>
        public string AMB_TEMP = "21.1";
        /// <summary>
        /// Every public field and property must be a string, because the read paths assign strings
        /// to them by reflection. The only exception is a member listed in noSaveConfigs. The
        /// member's name is its storage key, so renaming one orphans its saved value, and the
        /// default read indexes Properties.Settings by that name. Flags are kept as "TRUE"/"FALSE"
        /// text and parsed with ToBool.
        /// </summary>
        public string CODE = "B31.3";
        public string STANDARD = GSTDs.ANSI.ToString();
        public string DEFAULT_GAP_GUIDE = "0";
        public string DEFAULT_GAP_LIM = "0";
        public string DEFAULT_MU = "0.3";
        public string DEFAULT_MU_GUIDE = "0";
        public string DEFAULT_MU_LIM = "0";
        public string DEFAULT_MU_SPL = "0.1";
        public string CHKFORBASESUPP = "TRUE";
        public string DFOLDER { get; set; } = @"E:\28. Cii Maker\Samples\IDF\DL\PAG-BR-005";
        public string DFOLDER_WF = @"E:\28. Cii Maker\C2 Files\SI";
        private string dFOLDER_MDB = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\S-Gen";
        /// <summary>
        /// This folder holds the custom .config files that UpdateConfigList lists and that
        /// ConfigsSave writes.
        /// </summary>
        public string DFOLDER_MDB { get => dFOLDER_MDB; set => dFOLDER_MDB = value; }
        private string dFOLDER_REF = "";
        /// <summary>
        /// If no folder has been set, or the folder no longer exists, DFOLDER is returned instead.
        /// Saving goes through this getter, so the fallback folder is what gets stored.
        /// </summary>
        public string DFOLDER_REF { get => (dFOLDER_REF == "" || !System.IO.Directory.Exists(dFOLDER_REF)) ? DFOLDER : dFOLDER_REF; set => dFOLDER_REF = value; }
        public string EQUIP_ANCHOR = "TRUE";
        private string jOBNO = "_";
        /// <summary>
        /// Each assignment refreshes the window title through frmSGen.
        /// </summary>
        public string JOBNO { get => jOBNO; set { jOBNO = value; frmSGen.UpdateTitle(); } }
        public string NODE_INCREASEMENT1 = "10";
        public string NODE_INCREASEMENT2 = "100";
        public string NORTH_DIR = "-X";
        public string NORTH_DIR_USED = "-X";
        public string ISZUP { get; set; } = "FALSE";
        public string OPT_BEND_TYPE = "TRUE";
        public string OPT_LIBERAL = "TRUE";
        public string UNITS_CII = "SI-KPA";
        public string FILTERINDEX = "1";

        public string LINE_ID_DELIMITER = "-";

        public string LINE_ID_FLUID_IDF = "1";
        public string LINE_ID_SERIAL_IDF = "1";
        public string LINE_ID_AREA_IDF = "0";
        public string LINE_ID_FLUID_PCF = "1";
        public string LINE_ID_SERIAL_PCF = "1";
        public string LINE_ID_AREA_PCF = "0";
        public string LINE_ID_SPLIT = "TRUE";
        public string LINE_ID_START = "1";
        public string LINE_ID_LENGTH = "3";
        public string LINE_ID_LENGTH2 = "3";
        private string lICENSE_PATH = @"E:\28. Cii Maker\License Files\DORDALIN Until 2018-10-31.lic";
        public string LICENSE_PATH { get => lICENSE_PATH; set { lICENSE_PATH = value; frmSGen.UpdateTitle(); } }

        private string pRJSPEC_FLAG = "4";
        /// <summary>
        /// Flag 3 takes the job number from the config name, with the brackets dropped: "[DEFAULT]"
        /// gives "DEFAULT" and "PLANT_A" stays "PLANT_A".
        /// </summary>
        public string PRJSPEC_FLAG { get => pRJSPEC_FLAG; set { pRJSPEC_FLAG = value; if (pRJSPEC_FLAG.ToInt32() == 3) JOBNO = CUSTOMCONFIG.Replace("[DEFAULT]", "DEFAULT"); } }
        private string pRJSPEC_MDB_PATH = @"C:\Temp\SPEC_DB(PROJECT).mdb";
        /// <summary>
        /// The job number is only taken from the file name when the flag is already 4 at the moment
        /// the path is assigned. With the default path, the name "SPEC_DB(PROJECT)" contains both
        /// parentheses, so EXTBETWEEN is applied to it.
        /// </summary>
        public string PRJSPEC_MDB_PATH { get => pRJSPEC_MDB_PATH; set { pRJSPEC_MDB_PATH = value; if (pRJSPEC_FLAG.ToInt32() == 4) { var name = Path.GetFileNameWithoutExtension(pRJSPEC_MDB_PATH); if (name.Contains("(") && name.Contains(")")) { JOBNO = name.EXTBETWEEN("(", ")"); frmSGen.UpdateTitle(); }; } } }

        public string CHKDENSITYUNITKGPERCUM = "TRUE";
        public string PRJSPEC_UNIT_FORCE = "N";
        public string OPTLC1 = "TRUE";
        public string OPTLC2 = "TRUE";
        public string OPTLC3 = "FALSE";
        public string OPTLC4 = "FALSE";
        public string OPTLC5 = "FALSE";
        public string OPTLC6 = "FALSE";
        public string OPTLC7 = "FALSE";
        public string OPTLC8 = "FALSE";
        public string OPTLC9 = "FALSE";
        public string PRESS1 = "DGN_MAX";
        public string PRESS2 = "OPER_MAX";
        public string PRESS3 = "";
        public string PRESS4 = "";
        public string PRESS5 = "";
        public string PRESS6 = "";
        public string PRESS7 = "";
        public string PRESS8 = "";
        public string PRESS9 = "";
        public string TEMP1 = "DGN_MAX";
        public string TEMP2 = "OPER_MAX";
        public string TEMP3 = "";
        public string TEMP4 = "";
        public string TEMP5 = "";
        public string TEMP6 = "";
        public string TEMP7 = "";
        public string TEMP8 = "";
        public string TEMP9 = "";

        public string CHK_IDF_AREA = "FALSE";
        public string CHK_IDF_PIPESPEC = "FALSE";
        public string COMP_IDF_AREA = "-89";
        public string COMP_IDF_FLUID = "-84";
        public string COMP_IDF_LINE = "-85";
        public string COMP_IDF_RATI = "N/A";
        public string OPT_IDF_LINEID = "1";
        public string UNITS_IDF_BORE = "INCH";
        public string UNITS_IDF_CO_ORDS = "MM";
        public string UNITS_IDF_WEIGHT = "KGS";

        public string CHKNTL_PROP_REVIEW = "TRUE";
        public string OPTNTL_PROP1 = "FALSE";

        public string CHK_PCF_AREA = "FALSE";
        public string CHK_PCF_PIPESPEC = "FALSE";
        public string COMP_PCF_AREA = "COMPONENT-ATTRIBUTE3";
        public string COMP_PCF_FLUID = "COMPONENT-ATTRIBUTE1";
        public string COMP_PCF_LINE = "COMPONENT-ATTRIBUTE2";
        public string COMP_PCF_RATI = "N/A";
        public string LINE_ID_CATE_PCF = "-";
        public string LINE_ID_ENTRY = "PIPELINE-REFERENCE";
        public string OPT_PCF_LINEID = "1";

        public string ATT_PCF_LINEID = "ATTRIBUTE44";
        public string UNITS_PCF_BORE = "INCH";
        public string UNITS_PCF_CO_ORDS = "MM";
        public string UNITS_PCF_WEIGHT = "KGS";

        public string UNITS_PXF = "MMETRIC";
        public string UNITS_PXF_WEIGHT = "KGS";

        public string CHKCUTOFF = "TRUE";
        public string CHKCUTOFF2 = "TRUE";
        public string CMBCUTOFFSIZE = "3/4\"";
        private string oUTPUTFILE = "2";
        /// <summary>
        /// Pushes the value into the cmbC2Version combo box. If that assignment throws, the box
        /// falls back to its second entry.
        /// </summary>
        public string OUTPUTFILE { get => oUTPUTFILE; set { oUTPUTFILE = value; try { frmSGen.cmbC2Version.SelectedValue = oUTPUTFILE; } catch { frmSGen.cmbC2Version.SelectedIndex = 1; }; } }

        private string oTHERLENGTHS = "0";
        /// <summary>
        /// The stored value "0" means "use the unit's default length": 6000 for mm, 240 for ft, and
        /// "0" for any other unit. Saving reads through this getter, so the derived number, not
        /// "0", is what gets written.
        /// </summary>
        public string OTHERLENGTHS { get => oTHERLENGTHS == "0" ? (EL_PRITERO.UNIT_L == Unit_Ls.mm ? "6000" : EL_PRITERO.UNIT_L == Unit_Ls.ft ? "240" : oTHERLENGTHS) : oTHERLENGTHS; set => oTHERLENGTHS = value; }

        public string RB_WEIGHT_BASE = "C2";
        public string IECHO_PATH = "C2";
        public string SOURCE_TYPE = "IDF";
        public string FILE_TYPE = "SPDF";
        public string DFOLDER_SERVER = "";
        public string DFOLDER_SERVER_AVAIL = "FALSE";
        public string ISADDREST { get; set; } = "TRUE";
        public string CMBLINE_ID_ORDER = "0";
        public string CHKKEEPISOBREAKNODES = "TRUE";
        public string CHKRESTNODEMAP = "FALSE";
        public string FILE_TYPE_REF_NUM = "1";
        public string FUNC_AREA = "";
        public string FUNC_FLUID = "";
        public string FUNC_SERIAL = "";
        public string CHKLIMGUIPREFERRED = "TRUE";
        public string IGNORESLOPEDEG = "1";
        public string CHKIGNORESLOPE = "FALSE";
        public string CHKNC3658 = "TRUE";
        public string SPLITEL = "3100 mm";
        public string CHKSPLITEL { get; set; } = "FALSE";
        public string CHKINCLUDESUPPORTTAGS = "FALSE";
        public string FOLDER_PDF_CREATOR { get; set; } = "";
        public string ISFOLDER_PDF_CREATOR { get; set; } = "TRUE";
        public string FOLDER_SPDF_CREATOR { get; set; } = "";
        public string PATH_COLUMNTABLE { get; set; } = "";
        public string IFC_COLOR1 { get; set; } = "#59FFFFFF";
        public string IFC_COLOR2 { get; set; } = "#FF008000";
        public string IFC_COLOR3 { get; set; } = "#FFFFA500";
        public string IFC_ISINCLUDEINSULT { get; set; } = "true";
        public string IFC_SECTION { get; set; } = "RECTANGLE";
        public string IFC_DFOLDER { get; set; } = @"C:\Temp";
        public string CUSTOMCONFIG { get; set; } = "[DEFAULT]";
        /// <summary>
        /// Filled by UpdateConfigList as the item source of cmbConfigs. It is listed in
        /// noSaveConfigs, so it is never read or saved.
        /// </summary>
        public List<Custom_Config> Custom_Configs = new List<Custom_Config>();

        /// <summary>
        /// These two are kept only in the application settings, never in a custom XML file, because
        /// they say which file to open and where to find it. Being private fields, the arrays
        /// themselves are not picked up by GetFields.
        /// </summary>
        string[] defaultOnlyConfigs = { "CUSTOMCONFIG", "DFOLDER_MDB" };
        string[] noSaveConfigs = { "Custom_Configs" };


        /// <summary>
        /// 지정한 XML 파일에서 설정값들을 읽어들인다
        /// </summary>
        public void ConfigsReadXML(string filepath)
        {
            // Each public property and field takes the text of the first Setting element whose
            // Name matches it, ignoring case. Members with no matching element keep their current
            // value. Properties are assigned through their setters, so side effects such as title
            // refreshes run.
            var xdoc = XDocument.Load(filepath);

            var propInfos = GetType().GetProperties();
            foreach (var propInfo in propInfos.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                var configElem = xdoc.Root.Elements("Setting").Where(r => ((string)r.Attribute("Name")).ToUpper() == propInfo.Name.ToUpper()).FirstOrDefault();
                if (configElem != null) propInfo.SetValue(this, configElem.Value);
            }

            var fieldInfos = GetType().GetFields();
            foreach (var fieldInfo in fieldInfos.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                var configElem = xdoc.Root.Elements("Setting").Where(r => ((string)r.Attribute("Name")).ToUpper() == fieldInfo.Name.ToUpper()).FirstOrDefault();
                if (configElem != null) fieldInfo.SetValue(this, configElem.Value);
            }
        }
        /// <summary>
        /// Writes one Setting element per public property and field, using the member name as the
        /// Name attribute and its ToString text as the content. The two default-only members and
        /// Custom_Configs are skipped.
        /// </summary>
        public void ConfigsSaveXML(string filepath)
        {
            var spath = Path.GetDirectoryName(filepath);
            // The target folder is created on demand, so a first save to a new DFOLDER_MDB works.
            if (!Directory.Exists(spath)) Directory.CreateDirectory(spath);

            var xmlDocument = new XmlDocument();
            var rootNode = xmlDocument.CreateElement("Settings");
            xmlDocument.AppendChild(rootNode);

            var propInfos = GetType().GetProperties();
            foreach (var propInfo in propInfos.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                var newNode = xmlDocument.CreateElement("Setting");
                XmlAttribute attr = xmlDocument.CreateAttribute("Name");
                attr.Value = propInfo.Name;
                newNode.Attributes.Append(attr);
                newNode.InnerText = propInfo.GetValue(this).ToString();
                rootNode.AppendChild(newNode);
            }

            var fieldInfos = GetType().GetFields();
            foreach (var fieldInfo in fieldInfos.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                var newNode = xmlDocument.CreateElement("Setting");
                XmlAttribute attr = xmlDocument.CreateAttribute("Name");
                attr.Value = fieldInfo.Name;
                newNode.Attributes.Append(attr);
                newNode.InnerText = fieldInfo.GetValue(this).ToString();
                rootNode.AppendChild(newNode);
            }

            xmlDocument.Save(filepath); // is a Path
        }
        /// <summary>
        /// 기본 설정 읽어들이기.
        /// </summary>
        public void ConfigsRead(FrmSGen _frmSGen)
        {
            // "[DEFAULT]" selects the per-user application settings instead of an XML file. They
            // hold the config active when S-Gen closed (CUSTOMCONFIG), which is read over them.
            ConfigsRead(_frmSGen, "[DEFAULT]");
            if (CUSTOMCONFIG != "[DEFAULT]") ConfigsRead(_frmSGen, CUSTOMCONFIG);
        }
        public void ConfigsRead(FrmSGen _frmSGen, string configName)
        {
            // Stored before any assignment below, because setters such as JOBNO call into the
            // form.
            this.frmSGen = _frmSGen;
            string str = "";

            // Uppercasing makes a later comparison with "[DEFAULT]" match whatever case the caller
            // used.
            CUSTOMCONFIG = configName.ToUpper();

            if (CUSTOMCONFIG == "[DEFAULT]")
            {
                // If the key holds no stored text, ConfigRead keeps "TRUE", so an upgrade runs.
                // Settings.Upgrade copies values from the previous application version, and the
                // flag is then saved as "FALSE" so this happens only once.
                str = "TRUE"; ConfigRead("UPDATEREQUIRED", ref str);
                if (str.ToBool())
                {
                    Properties.Settings.Default.Upgrade();
                    ConfigSave("UPDATEREQUIRED", "FALSE");
                }
                var propInfos = GetType().GetProperties();
                // Unlike the XML path, CUSTOMCONFIG and DFOLDER_MDB are read here too. That is how
                // the one-argument ConfigsRead learns which custom config to load next. The
                // current value is passed in as the fallback, so an empty stored setting leaves
                // the in-code default in place.
                foreach (var propInfo in propInfos.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    str = propInfo.GetValue(this).ToString();
                    ConfigRead(propInfo.Name, ref str);
                    propInfo.SetValue(this, str);
                }

                var fieldInfos = GetType().GetFields();
                foreach (var fieldInfo in fieldInfos.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    str = fieldInfo.GetValue(this).ToString();
                    ConfigRead(fieldInfo.Name, ref str);
                    fieldInfo.SetValue(this, str);
                }
            }
            else
            {
                // The folder is always taken from the application settings, because the XML files
                // do not store it. If the file does not exist, every value stays as it was before
                // this call.
                str = DFOLDER_MDB; ConfigRead("DFOLDER_MDB", ref str); DFOLDER_MDB = str;
                var configPath = Path.Combine(DFOLDER_MDB, configName + ".config");
                if (DFOLDER_MDB != "" && File.Exists(configPath))
                {
                    ConfigsReadXML(configPath);
                }
            }

            // These values are copied into the static fields of FrmLINEIDReview. ConfigsSave
            // copies them back the other way.
            FrmLINEIDReview.FUNC_AREA = FUNC_AREA;
            FrmLINEIDReview.FUNC_FLUID = FUNC_FLUID;
            FrmLINEIDReview.FUNC_SERIAL = FUNC_SERIAL;

            Options_IFC.IsIncludeInsulT = IFC_ISINCLUDEINSULT.ToBool();
            // Parsing ignores case. Text that fails to parse, or a number that names no defined
            // section, falls back to Rectangle.
            if (!Enum.TryParse(IFC_SECTION, true, out MyIFC.IFCSections iFCSection) || !Enum.IsDefined(typeof(MyIFC.IFCSections), iFCSection)) { iFCSection = MyIFC.IFCSections.Rectangle; }
            Options_IFC.IFCSection = iFCSection;
            // The colour strings are in the #AARRGGBB hex form shown in the defaults.
            Options_IFC.SetColor1(Options_IFC.GetColorFromHexString(IFC_COLOR1));
            Options_IFC.SetColor2(Options_IFC.GetColorFromHexString(IFC_COLOR2));
            Options_IFC.SetColor3(Options_IFC.GetColorFromHexString(IFC_COLOR3));

            // Availability is switched off when the server folder cannot be reached, so later code
            // does not rely on it.
            if (DFOLDER_SERVER_AVAIL.ToBool() && !Directory.Exists(DFOLDER_SERVER)) { DFOLDER_SERVER_AVAIL = "FALSE"; }

            // Flag 4 derives JOBNO from the parenthesised part of the spec database file name. If
            // that name has no parentheses, JOBNO keeps its value. Any other case uses the config
            // name, with "[DEFAULT]" becoming "DEFAULT".
            if (PRJSPEC_MDB_PATH != "" && PRJSPEC_FLAG.ToInt32() == 4)
            {
                var name = Path.GetFileNameWithoutExtension(PRJSPEC_MDB_PATH);
                if (name.Contains("(") && name.Contains(")"))
                {
                    JOBNO = name.EXTBETWEEN("(", ")");
                }
            }
            else
            {
                JOBNO = CUSTOMCONFIG.Replace("[DEFAULT]", "DEFAULT");
            }
            EL_PRITERO.IsZUp = ISZUP.ToBool();
        }
        public void ConfigsSave(object sender, string configName)
        {
            // The edited values are pulled back from the FrmLINEIDReview statics before saving,
            // mirroring what ConfigsRead pushed out.
            FUNC_AREA = FrmLINEIDReview.FUNC_AREA;
            FUNC_FLUID = FrmLINEIDReview.FUNC_FLUID;
            FUNC_SERIAL = FrmLINEIDReview.FUNC_SERIAL;

            CUSTOMCONFIG = configName.ToUpper();

            if (CUSTOMCONFIG == "[DEFAULT]")
            {
                var perpropInfos = GetType().GetProperties();
                // Progress uses a 0–10% band for properties and a 10–100% band for fields,
                // reported every fifth member. For example, with 20 properties the reports at
                // member 5 and 20 are 5*10/20 = 2 and 10. With 100 fields, member 5 reports
                // 5*90/100+10 = 14.
                int _calcu = 0; int allcount = perpropInfos.Length;
                foreach (var propInfo in perpropInfos.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    _calcu += 1;
                    if (sender != null && _calcu % 5 == 0) (sender as BackgroundWorker).ReportProgress(_calcu * 10 / allcount);
                    // ConfigSave writes the settings file on every call, so each member costs one
                    // save.
                    ConfigSave(propInfo.Name, propInfo.GetValue(this).ToString());
                }

                var perfieldInfos = GetType().GetFields();
                _calcu = 0; allcount = perfieldInfos.Length;
                foreach (var fieldInfo in perfieldInfos.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    _calcu += 1;
                    if (sender != null && _calcu % 5 == 0) (sender as BackgroundWorker).ReportProgress(_calcu * 90 / allcount + 10);
                    ConfigSave(fieldInfo.Name, fieldInfo.GetValue(this).ToString());
                }
            }
            else
            {
                if (DFOLDER_MDB != "")
                {
                    var configPath = Path.Combine(DFOLDER_MDB, CUSTOMCONFIG + ".config");
                    // Custom configs go to DFOLDER_MDB\NAME.config, with the uppercased name. If
                    // DFOLDER_MDB is empty, nothing is written apart from the two keys below.
                    ConfigsSaveXML(configPath); // is a Path
                }
            }
            // These two always go to the application settings, even for a custom config. The next
            // ConfigsRead(FrmSGen) uses them to reopen that config.
            ConfigSave("DFOLDER_MDB", DFOLDER_MDB);
            ConfigSave("CUSTOMCONFIG", CUSTOMCONFIG);
        }

        public void UpdateConfigList()
        {
            var folder = DFOLDER_MDB;
            Custom_Configs.Clear();
            // The "-" entry always comes first, so index 0 is the fallback selection.
            Custom_Configs.Add(new Custom_Config("-"));
            if (folder != "" && Directory.Exists(folder))
            {
                // Files are ordered by full path. A DEFAULT.config file, in any case, is left out.
                foreach (var item in Directory.GetFiles(folder).Where(r => Path.GetExtension(r).ToUpper() == ".CONFIG").OrderBy(r => r))
                {
                    if (Path.GetFileNameWithoutExtension(item).ToUpper() != "DEFAULT")
                    {
                        Custom_Configs.Add(new Custom_Config(item));
                    }
                }
            }
            var selectedConfig = "Default";
            // The combo box Tag holds the name to reselect, and the match is made ignoring case.
            if (frmSGen.cmbConfigs.Tag != null && frmSGen.cmbConfigs.Tag.ToString() != "") selectedConfig = frmSGen.cmbConfigs.Tag.ToString();
            // The list is the same instance after refilling, so the source is cleared before being
            // set again. This makes the combo box rebind to the new contents.
            frmSGen.cmbConfigs.ItemsSource = null;
            frmSGen.cmbConfigs.ItemsSource = Custom_Configs;
            frmSGen.cmbConfigs.DisplayMemberPath = "Name";
            foreach (var item in frmSGen.cmbConfigs.Items)
            {
                if ((item as Custom_Config).Name.ToUpper() == selectedConfig.ToUpper())
                {
                    frmSGen.cmbConfigs.SelectedItem = item; break;
                }
            }
            if (frmSGen.cmbConfigs.SelectedIndex == -1) { frmSGen.cmbConfigs.SelectedIndex = 0; }
        }

        /// <summary>
        /// The stored text replaces val only when it is non-empty, so an empty stored setting keeps
        /// the caller's fallback. Accessing Properties.Settings.Default by a key fails if no
        /// setting of that name is defined.
        /// </summary>
        public static void ConfigRead(string key, ref string val)
        {
            string str = "";
            str = Properties.Settings.Default[key].ToString();
            if (str != "") val = str;
        }
        /// <summary>
        /// Each call saves the whole settings store immediately.
        /// </summary>
        public static void ConfigSave(string key, string val)
        {
            Properties.Settings.Default[key] = val;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Maps the IDF line-id option to a column name: "2" gives LNNO_7, "3" gives LNNO_FN, and
        /// anything else, including "1" or empty text, gives LNNO_6.
        /// </summary>
        public string GetLINE_ID_CATE_IDF(string oPT_IDF_LINEID)
        {
            switch (oPT_IDF_LINEID)
            {
                case "2": return "LNNO_7";
                case "3": return "LNNO_FN";
                default: return "LNNO_6";
            }
        }
    }
}

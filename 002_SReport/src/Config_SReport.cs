/*
 * Holds the report program's settings as public string members and stores them by reflection,
 * either in the application's user settings store under each member's name or in a per-name XML
 * file in DFOLDER_MDB. ConfigsSave and ConfigsRead choose the store from the configuration name:
 * "[DEFAULT]" uses the settings store, and any other name uses the XML file. Several property
 * setters push their value straight into the main form's grid or into static table and option
 * classes. ConfigsRead then copies the loaded values into the line-ID review, IFC, displacement
 * and view options. Because the constructor supplies the form that those setters touch, it must
 * run before any read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.IFC;
using RalleTro.Tools;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace S_Report
{
    public partial class Config_SReport
    {
        /// <summary>
        /// Main form whose element grid the CHKAREAUSED and CHKPIPESPECUSED setters resize, so it
        /// must be set before those setters run, including the setter calls made by the reflection
        /// loops.
        /// </summary>
        private FrmSReport frmSReport;
        /// <summary>
        /// Options form last passed to ConfigsRead or UpdateConfigList; UpdateConfigList reads its
        /// config combo box.
        /// </summary>
        private FrmOptions frmOptions;

        #region Member Variables
        public string DFOLDER_OUT { get; set; } = "";
        public string DFOLDER_DWG { get; set; } = "";
        public string DFOLDER_SPDF { get; set; } = "";
        public string LICENSE_PATH { get; set; } = "";
        public string ISLIMIT_MAXSUPPORTPERSEGM { get; set; } = "FALSE";
        public string MAXSUPPORPERSEGMT { get; set; }= "20";
        public string C2ISO_STDGAP { get; set; } = "3";
        public string ISC2ISO_SHOWNSGAP { get; set; } = "TRUE";
        public string ISC2ISO_IGNOREZEROANDLESSGAP { get; set; } = "TRUE";
        public string C2ISO_STDMU { get; set; } = "0.3";
        public string ISC2ISO_SHOWNSMU { get; set; } = "TRUE";
        public string ISC2ISO_IGNOREZEROMU { get; set; } = "TRUE";
        public string C2ISO_STDMU_LATERAL { get; set; } = "0.0";
        public string ISC2ISO_SHOWNSMU_LATERAL { get; set; } = "TRUE";
        public string ISC2ISO_IGNOREZEROMU_LATERAL { get; set; } = "TRUE";
        public string ISC2ISO_NSNPSINCLUDE { get; set; } = "FALSE";
        public string ISC2ISO_SHOWLOADS { get; set; } = "FALSE";
        public string ISC2ISO_SHOWDISPLACEMENTS { get; set; } = "FALSE";
        public string PRJSPEC_MDB_PATH { get; set; } = "";
        private string sGENUSERDB_PATH = "";

        public string ISPRJSPECDB { get; set; } = "FALSE";
        public string ISSGENUSERDB { get; set; } = "TRUE";

        /// <summary>
        /// Defaults to the logged-in Windows user name in upper case.
        /// </summary>
        public string STRESSEDBY { get; set; } = SystemInformation.UserName.ToUpper();
        public string PATH_LOGO { get; set; } = "";
        public string PATH_SIGN { get; set; } = "";
        public string OPT_IDF_LINEID { get; set; } = "2";
        public string OPT_PCF_LINEID { get; set; } = "1";
        public string ATT_PCF_LINEID { get; set; } = "ATTRIBUTE44";

        public string LINE_ID_DELIMITER { get; set; } = "-";
        public string LINE_ID_FLUID_IDF { get; set; } = "1";
        public string LINE_ID_SERIAL_IDF { get; set; } = "1";
        public string LINE_ID_AREA_IDF { get; set; } = "0";
        public string LINE_ID_FLUID_PCF { get; set; } = "1";
        public string LINE_ID_SERIAL_PCF { get; set; } = "1";
        public string LINE_ID_AREA_PCF { get; set; } = "0";
        public string LINE_ID_SPLIT { get; set; } = "TRUE";
        public string LINE_ID_START { get; set; } = "1";
        public string LINE_ID_LENGTH { get; set; } = "3";
        public string LINE_ID_LENGTH2 { get; set; } = "3";
        public string COMP_PCF_AREA { get; set; } = "COMPONENT-ATTRIBUTE3";
        public string COMP_PCF_FLUID { get; set; } = "COMPONENT-ATTRIBUTE1";
        public string COMP_PCF_LINE { get; set; } = "COMPONENT-ATTRIBUTE2";

        public string CMBLINE_ID_ORDER { get; set; } = "0";
        public string PATH_COLUMNTABLE { get; set; } = "";
        public string PATH_MODULETABLE { get; set; } = "";
        public string ISUPDATEMUTIPLELINENOS { get; set; } = "";
        public string COLWIDTH_LIST { get; set; } = "150";
        public string COLWIDTH_LIST2 { get; set; } = "150";
        public string MAXSUPPORTPERSEGSMARTISO { get; set; } = "20";
        public string MINELEMENTPERSEGSMARTISO { get; set; } = "5";
        public string CHKFRICTION { get; set; } = "true";
        private string cHKAREAUSED = "false";
        private string cHKPIPESPECUSED = "false";
        public string CHKKN { get; set; } = "true";
        public string CHKMARGIN { get; set; } = "true";
        public string CHKMAX { get; set; } = "true";
        public string CHKMINANCHORL { get; set; } = "true";
        public string CMBMARGIN { get; set; } = "3";
        public string CMBNORTH { get; set; } = "0";
        public string IFC_COLOR1 { get; set; } = "#59FFFFFF";
        public string IFC_COLOR2 { get; set; } = "#FF008000";
        public string IFC_COLOR3 { get; set; } = "#FFFFA500";
        public string IFC_ISINCLUDEINSULT { get; set; } = "true";
        public string IFC_ISINCLUDEHOTCASE { get; set; } = "false";
        public string IFC_SECTION { get; set; } = "RECTANGLE";
        public string OPTXYZ { get; set; } = "true";
        public string LOADMARGIN { get; set; } = "1.2";
        public string FUNC_AREA { get; set; } = "";
        public string FUNC_FLUID { get; set; } = "";
        public string FUNC_SERIAL { get; set; } = "";
        /// <summary>
        /// These three are public fields, not properties, so the GetFields loops save and load
        /// them; the unit suffix in each string is passed on to DISPLACEMENTS_TBL.UpdateShowLimits.
        /// </summary>
        public string SHOWLIMIT_AXIALDISPLACEMENT = "100 mm";
        public string SHOWLIMIT_LATERALDISPLACEMENT = "75 mm";
        public string SHOWLIMIT_LIFTOFFDISPLACEMENT = "5 mm";
        /// <summary>
        /// Default folder for custom .config files: an "S-Report" folder under the user's documents
        /// folder.
        /// </summary>
        private string dFOLDER_MDB = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\S-Report";
        public string CUSTOMCONFIG { get; set; } = "[DEFAULT]";
        public string SOURCE_TYPE { get; set; } = "IDF";
        public string NODENO_SIZE { get; set; } = "1.0";
        public string chkMarkUpforNorth { get; set; } = "FALSE";
        public string chkSISORefOnly { get; set; } = "FALSE";
        public string NORTHMARK_SIZE { get; set; } = "1.0";
        public string SMART_ISO_RESOLUTION { get; set; } = "150";
        private string _chkShowSTDSuppTags = "TRUE";
        public string chkMaxDisplTblforLoadTbl { get; set; } = "FALSE";
        public string chkShowModuleName { get; set; } = "FALSE";

        /// <summary>
        /// Returns the stored path, or fills in a default under the user's documents folder the
        /// first time the getter runs while the stored value is still empty.
        /// </summary>
        public string SGENUSERDB_PATH
        {
            get
            {
                if (sGENUSERDB_PATH == "")
                {
                    sGENUSERDB_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "S-Gen", "S-Gen_User.mdb");
                }
                return sGENUSERDB_PATH;
            }
            set { sGENUSERDB_PATH = value; }
        }
        /// <summary>
        /// Showing the area column makes column 3 auto-sized (NaN) and hiding it sets the width to
        /// 0; either way the sPDF name column is then re-fitted.
        /// </summary>
        public string CHKAREAUSED { get => cHKAREAUSED; set {
                cHKAREAUSED = value;
                if (cHKAREAUSED.ToBool())
                {
                    // If the width is already NaN, it is set to 0 first so that the following NaN
                    // assignment is a real change and the auto width is measured again.
                    if (Double.IsNaN(frmSReport.gvEL.Columns[3].Width)) frmSReport.gvEL.Columns[3].Width = 0;
                    frmSReport.gvEL.Columns[3].Width = Double.NaN;
                }
                else
                {
                    frmSReport.gvEL.Columns[3].Width = 0;
                }
                frmSReport.AdjustColumnWidthforsPDFName();
            }
        }

        /// <summary>
        /// Only refits the sPDF name column; the grid columns themselves are left as they are.
        /// </summary>
        public string CHKPIPESPECUSED{ get => cHKPIPESPECUSED; set {
                cHKPIPESPECUSED = value;
                frmSReport.AdjustColumnWidthforsPDFName();
            }
        }

        public string DFOLDER_MDB { get => dFOLDER_MDB; set => dFOLDER_MDB = value; }
        
        /// <summary>
        /// Also switches REST_NOTE_TBL's standard support tag display, so loading this setting
        /// takes effect at once.
        /// </summary>
        public string chkShowSTDSuppTags { get => _chkShowSTDSuppTags; set {
                _chkShowSTDSuppTags = value;
                REST_NOTE_TBL.IsShowSTDSuppTags = value.ToBool();
            }
        }

        private string lOAD_UNIT_HW = "kgf";
        /// <summary>
        /// Maps loose spellings onto one of four units and sets LOADS_TBL to match. For example, "
        /// k.N " trims, upper-cases and loses the dot to "KN", which stores "kN". Null, empty or
        /// any unknown text falls back to kgf.
        /// </summary>
        public string LOAD_UNIT_HW { get => lOAD_UNIT_HW; set
            {
                var t = (value ?? string.Empty).Trim().ToUpperInvariant().Replace(".", "");
                switch (t)
                {
                    case "N":
                        lOAD_UNIT_HW = "N";
                        LOADS_TBL.LOAD_UNIT_HW = ForceUnits.N_1;
                        break;
                    case "KN":
                        lOAD_UNIT_HW = "kN";
                        LOADS_TBL.LOAD_UNIT_HW = ForceUnits.kN_3;
                        break;
                    case "LB":
                    case "LBS":
                    case "LBF":
                        lOAD_UNIT_HW = "lbf";
                        LOADS_TBL.LOAD_UNIT_HW = ForceUnits.lbf_0;
                        break;
                    default:
                        lOAD_UNIT_HW = "kgf";
                        LOADS_TBL.LOAD_UNIT_HW = ForceUnits.kgf_2;
                        break;
                }
            }
        }
        private string lOAD_SUS_MIN_HW = "50";
        /// <summary>
        /// Each load setter below always keeps the raw string, so it is saved as typed, but only a
        /// numeric value reaches LOADS_TBL; "abc" leaves the table value unchanged.
        /// </summary>
        public string LOAD_SUS_MIN_HW { get => lOAD_SUS_MIN_HW; set { lOAD_SUS_MIN_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_SUS_MIN_HW = value.ToDouble(); } }
        private string lOAD_ROUNDUP_HW = "20";
        public string LOAD_ROUNDUP_HW { get => lOAD_ROUNDUP_HW; set { lOAD_ROUNDUP_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_ROUNDUP_HW = value.ToDouble(); } }
        private string lOAD_OVER_HW = "100";
        public string LOAD_OVER_HW { get => lOAD_OVER_HW; set { lOAD_OVER_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_OVER_HW = value.ToDouble(); } }
        private string lOAD_HYD_FACTOR_HW = "1.10";
        public string LOAD_HYD_FACTOR_HW { get => lOAD_HYD_FACTOR_HW; set { lOAD_HYD_FACTOR_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_HYD_FACTOR_HW = value.ToDouble(); } }
        private string lOAD_REG_FACTOR_HW = "1.20";
        public string LOAD_REG_FACTOR_HW { get => lOAD_REG_FACTOR_HW; set { lOAD_REG_FACTOR_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_REG_FACTOR_HW = value.ToDouble(); } }
        private string lOAD_OVER_FACTOR_HW = "1.05";
        public string LOAD_OVER_FACTOR_HW { get => lOAD_OVER_FACTOR_HW; set { lOAD_OVER_FACTOR_HW = value; if (value.IsNumeric()) LOADS_TBL.LOAD_OVER_FACTOR_HW = value.ToDouble(); } }
        /// <summary>
        /// Public field left out of every save and load by noSaveConfigs; UpdateConfigList fills it
        /// as the combo box's item list.
        /// </summary>
        public List<Custom_Config> Custom_Configs = new List<Custom_Config>();
        /// <summary>
        /// Members that live only in the settings store and are skipped by the XML read and write,
        /// since DFOLDER_MDB locates the XML file and CUSTOMCONFIG names it.
        /// </summary>
        private string[] defaultOnlyConfigs = new string[] { "CUSTOMCONFIG", "DFOLDER_MDB" };

        /// <summary>
        /// Neither array is public, so GetFields never returns them and they are not themselves
        /// saved.
        /// </summary>
        private string[] noSaveConfigs = new string[] { "Custom_Configs" };

        public string FOLDER_PDF_CREATOR { get; set; } = "";
        public string ISFOLDER_PDF_CREATOR { get; set; } = "TRUE";
        public string FOLDER_SPDF_CREATOR { get; set; } = "";
        public string ISUSEVIRTUALC2 { get; set; } = "FALSE";
        #endregion

        public Config_SReport(FrmSReport _frmSReport)
        {
            frmSReport = _frmSReport;
        }

        #region Save & Read
        /// <summary>
        /// Saves without a worker, so no progress is reported.
        /// </summary>
        public void ConfigsSave(string configName)
        {
            ConfigsSave(null, configName);
        }        

        /// <summary>
        /// With a BackgroundWorker as sender, progress is reported on every fifth member:
        /// properties cover 0–90 and fields 90–100. For example, the 10th of 100 properties gives
        /// 10*90/100 = 9, and the 5th of 10 fields gives 5*10/10+90 = 95. The totals count every
        /// member, excluded ones included.
        /// </summary>
        public void ConfigsSave(Object sender, string configName)
        {
            //Save FUNC Variables
            FUNC_AREA = FrmLINEIDReview.FUNC_AREA;
            FUNC_FLUID = FrmLINEIDReview.FUNC_FLUID;
            FUNC_SERIAL = FrmLINEIDReview.FUNC_SERIAL;
            // The name is upper-cased, so "[default]" also selects the settings store and a custom
            // file is named in upper case.
            CUSTOMCONFIG = configName.ToUpper();
            if (CUSTOMCONFIG == "[DEFAULT]")
            {
                int i = 0, total;
                PropertyInfo[] pis = GetType().GetProperties();
                foreach (PropertyInfo pi in pis.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    i++;
                    if (sender != null)
                        if (i % 5 == 0) (sender as BackgroundWorker).ReportProgress(i * 90 / (total = pis.Length));
                    // Each ConfigSave writes one key and persists the whole store at once; every
                    // member name must exist as a key in the application settings.
                    ConfigSave(pi.Name, pi.GetValue(this).ToString());
                }
                FieldInfo[] fis = GetType().GetFields();
                i = 0;
                foreach (FieldInfo fi in fis.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    i++;
                    if (sender != null)
                        if (i % 5 == 0) (sender as BackgroundWorker).ReportProgress(i * 10 / (total = fis.Length) + 90);
                    ConfigSave(fi.Name, fi.GetValue(this).ToString());
                }
            }
            else // Custom One.
            {
                if (DFOLDER_MDB != "")
                {
                    // The XML file is saved as DFOLDER_MDB\NAME.config; with an empty folder
                    // nothing is written.
                    string configDirectory = Path.Combine(DFOLDER_MDB, CUSTOMCONFIG + ".config");
                    ConfigsSaveXML(configDirectory);
                }
            }

            //Option Save
            ConfigSave("DFOLDER_MDB", DFOLDER_MDB);
            ConfigSave("CUSTOMCONFIG", CUSTOMCONFIG);

        }

        public void ConfigsRead()
        {
            ConfigsRead(null, "[DEFAULT]");
        }
        public void ConfigsRead(string configName)
        {
            ConfigsRead(null, configName);
        }

        public void ConfigsRead(FrmOptions _frmOptions)
        {
            ConfigsRead(_frmOptions, "[DEFAULT]");
        }

        /// <summary>
        /// Loads either from the settings store, where members with an empty stored value keep
        /// their current value, or from the named XML file. In both branches it then applies the
        /// result to the dependent static options, so any change to these members must be made
        /// before that final block.
        /// </summary>
        public void ConfigsRead(FrmOptions _frmOptions , string configName)
        {
            frmOptions = _frmOptions;
            string sVal = "";
            CUSTOMCONFIG = configName.ToUpper();
            if (CUSTOMCONFIG == "[DEFAULT]") // default user.config (CONFIG XML)
            {
                // Defaults to TRUE, so Upgrade runs unless a non-empty stored flag says otherwise;
                // saving FALSE afterwards makes it run only once.
                string bUpgradeConfig = "TRUE";
                ConfigRead("UPDATEREQUIRED", ref bUpgradeConfig);
                if (bUpgradeConfig.ToBool())
                {
                    Properties.Settings.Default.Upgrade();
                    ConfigSave("UPDATEREQUIRED", "FALSE");
                }

                PropertyInfo[] pis = GetType().GetProperties();
                foreach (PropertyInfo pi in pis.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    // Seeds the current value so that an empty stored setting leaves the default
                    // in place; SetValue then runs the property setters with their side effects.
                    sVal = pi.GetValue(this).ToString();
                    ConfigRead(pi.Name, ref sVal);
                    pi.SetValue(this, sVal);
                }

                FieldInfo[] fis = GetType().GetFields();
                foreach (FieldInfo fi in fis.Where(r => !noSaveConfigs.Contains(r.Name)))
                {
                    sVal = fi.GetValue(this).ToString();
                    ConfigRead(fi.Name, ref sVal);
                    fi.SetValue(this, sVal);
                }
            }
            else // Custom One.
            {
                // DFOLDER_MDB is one of the default-only members and must come from the settings
                // store first, because it locates the custom file.
                sVal = DFOLDER_MDB;
                ConfigRead("DFOLDER_MDB", ref sVal);
                DFOLDER_MDB = sVal;

                string configDirectory = Path.Combine(DFOLDER_MDB, configName + ".config");
                // A missing folder or file keeps the current in-memory values.
                if (!(DFOLDER_MDB == "") && File.Exists(configDirectory))
                {
                    ConfigsReadXML(configDirectory);
                }
            }

            // The line-ID functions are handed back to the review form here; ConfigsSave copies
            // them the other way.
            FrmLINEIDReview.FUNC_AREA = FUNC_AREA;
            FrmLINEIDReview.FUNC_FLUID = FUNC_FLUID;
            FrmLINEIDReview.FUNC_SERIAL = FUNC_SERIAL;

            //IFC Options initialize.
            Options_IFC.IsIncludeInsulT = IFC_ISINCLUDEINSULT.ToBool();
            Options_IFC.IsIncludeHotCase = IFC_ISINCLUDEHOTCASE.ToBool();
            // Parsing ignores case; text that fails to parse, or a number that names no defined
            // section such as "42", falls back to Rectangle.
            if (!Enum.TryParse<MyIFC.IFCSections>(IFC_SECTION, true, out var section) || !Enum.IsDefined(typeof(MyIFC.IFCSections), section))
            {
                section = MyIFC.IFCSections.Rectangle;
            }
            Options_IFC.IFCSection = section;

            Options_IFC.SetColor1(Options_IFC.GetColorFromHexString(IFC_COLOR1));
            Options_IFC.SetColor2(Options_IFC.GetColorFromHexString(IFC_COLOR2));
            Options_IFC.SetColor3(Options_IFC.GetColorFromHexString(IFC_COLOR3));

            // Displacement limits are converted using the current length unit from EL_PRITERO.
            DISPLACEMENTS_TBL.UpdateShowLimits(SHOWLIMIT_AXIALDISPLACEMENT, SHOWLIMIT_LATERALDISPLACEMENT, SHOWLIMIT_LIFTOFFDISPLACEMENT, EL_PRITERO.UNIT_L);

            ViewOptions.TxtNodeNoGPS = NODENO_SIZE.ToDouble();
        }

        /// <summary>
        /// Uses the value only when the stored text is non-empty, so an empty stored string never
        /// overwrites the caller's default.
        /// </summary>
        public static void ConfigRead(string key, ref string val)
        {
            String sGOT;
            sGOT = Properties.Settings.Default[key].ToString();
            if (sGOT != "") val = sGOT;
        }

        public static void ConfigSave(string key, string val)
        {
            Properties.Settings.Default[key] = val;
            Properties.Settings.Default.Save();
        }
        #endregion

        /// <summary>
        /// Rebuilds the combo box list: a "-" entry first, then each .config file in DFOLDER_MDB
        /// sorted by path. It then re-selects the entry whose Name matches the combo's Tag,
        /// ignoring case, or "Default" when the Tag is empty, and falls back to index 0 when
        /// nothing matches.
        /// </summary>
        public void UpdateConfigList(FrmOptions _frmOptions)
        {
            frmOptions = _frmOptions;
            string dFolder_mdb = DFOLDER_MDB;
            Custom_Configs.Clear();
            Custom_Configs.Add(new Custom_Config("-"));
            if (dFolder_mdb != "" && Directory.Exists(dFolder_mdb))
            {
                // The extension check ignores case, so ".Config" files are listed too.
                foreach (var file in Directory.GetFiles(dFolder_mdb).Where(r => Path.GetExtension(r).ToUpper() == ".CONFIG").OrderBy(r => r))
                {
                    Custom_Configs.Add(new Custom_Config(file));
                }
            }
            string vOPTION_CONFIG = "Default";
            if (frmOptions.cmbConfigs.Tag != null && frmOptions.cmbConfigs.Tag.ToString() != "") vOPTION_CONFIG = frmOptions.cmbConfigs.Tag.ToString();

            // Custom_Configs is the same list object each time, so the binding is cleared first to
            // make the combo box take up the new contents.
            frmOptions.cmbConfigs.ItemsSource = null;                //some reference thing, it caches some stats.
            frmOptions.cmbConfigs.ItemsSource = Custom_Configs;
            frmOptions.cmbConfigs.DisplayMemberPath = "Name";
            foreach (var item in frmOptions.cmbConfigs.Items)
            {
                if ((item as Custom_Config).Name.ToUpper() == vOPTION_CONFIG.ToUpper())
                {
                    frmOptions.cmbConfigs.SelectedItem = item;
                    break;
                }
            }
            if (frmOptions.cmbConfigs.SelectedIndex == -1) frmOptions.cmbConfigs.SelectedIndex = 0;
        }

        #region Configs XML UPDATE
        /// <summary>
        /// Every public member except the excluded ones is matched to a Setting element by Name,
        /// ignoring case; members with no element keep their current value. Property values go
        /// through their setters.
        /// </summary>
        public void ConfigsReadXML(string filepath)
        {
            XDocument doc = XDocument.Load(filepath);

            PropertyInfo[] pis = GetType().GetProperties();
            foreach (PropertyInfo pi in pis.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                XElement element = doc.Root.Elements("Setting").Where(r => ((string)r.Attribute("Name")).ToUpper() == pi.Name.ToUpper()).FirstOrDefault();
                if (element != null)
                    pi.SetValue(this, element.Value);
            }

            FieldInfo[] fis = GetType().GetFields();
            foreach (FieldInfo fi in fis.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                XElement element = doc.Root.Elements("Setting").Where(r => ((string)r.Attribute("Name")).ToUpper() == fi.Name.ToUpper()).FirstOrDefault();
                if (element != null)
                    fi.SetValue(this, element.Value);
            }

            // Refreshes the displacement limits, because the loop above may have replaced the
            // SHOWLIMIT fields.
            DISPLACEMENTS_TBL.UpdateShowLimits(SHOWLIMIT_AXIALDISPLACEMENT, SHOWLIMIT_LATERALDISPLACEMENT, SHOWLIMIT_LIFTOFFDISPLACEMENT, EL_PRITERO.UNIT_L);
        }
        /// <summary>
        /// Writes a Settings root with one Setting element per saved member, named by the member
        /// and holding its ToString() text. The folder is created if needed and any existing file
        /// is overwritten.
        /// </summary>
        public void ConfigsSaveXML(string filepath)
        {
            string folder = Path.GetDirectoryName(filepath);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            //Open document
            XmlDocument doc = new XmlDocument();
            XmlNode docNode = doc.CreateElement("Settings");
            doc.AppendChild(docNode);

            PropertyInfo[] pis = GetType().GetProperties();
            foreach (PropertyInfo pi in pis.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                XmlNode next = doc.CreateElement("Setting");
                XmlAttribute att = doc.CreateAttribute("Name");
                att.Value = pi.Name;
                next.Attributes.Append(att);
                next.InnerText = pi.GetValue(this).ToString();
                docNode.AppendChild(next);
            }
            FieldInfo[] fis = GetType().GetFields();
            foreach (FieldInfo fi in fis.Where(r => !noSaveConfigs.Contains(r.Name) && !defaultOnlyConfigs.Contains(r.Name)))
            {
                XmlNode next = doc.CreateElement("Setting");
                XmlAttribute att = doc.CreateAttribute("Name");
                att.Value = fi.Name;
                next.Attributes.Append(att);
                next.InnerText = fi.GetValue(this).ToString();
                docNode.AppendChild(next);
            }
            // Members the file does not hold are left untouched on a later ConfigsReadXML, so this
            // writes every saved member to keep the file complete.
            doc.Save(filepath);
        }
        #endregion
    }


}

/*
 * Holds the in-memory tables and run state that a conversion fills and reads: element, node,
 * restraint, bend, option and mapping lists for CII and PXF models, separate PCF lists, flags,
 * progress fields and unit settings. Derived properties read config_SGen, SourceFileType and the
 * element and restraint tables to decide whether line IDs come from file names and whether area or
 * pipe spec act as keys, and to find end nodes and PCF junction nodes. CheckSorceVersion reads a
 * source file to label its format version, and SplitIntoSpecnGrade turns a material description
 * into a spec and a grade.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Converters;
using Microsoft.Win32;

namespace S_Gen
{
    public partial class SGen
    {
        public bool IsLineIDfromFileNames
        {
            // Tests the config's SOURCE_TYPE string, not SourceFileType, so it is true only for
            // "IDF" or "PCF" with that type's line-ID option set to "3"; every other combination
            // gives false.
            get
            {
                if (config_SGen.SOURCE_TYPE == "IDF" && config_SGen.OPT_IDF_LINEID == "3") return true;
                else if (config_SGen.SOURCE_TYPE == "PCF" && config_SGen.OPT_PCF_LINEID == "3") return true;
                else return false;
            }
        }

        public bool IsAreaUsedAsKey
        {
            // For IDF and PCF the answer follows the user's area checkbox; for CII and PXF it is
            // true as soon as any element row has an EL_REF_AREA other than "_", and an empty
            // element table gives false.
            get
            {
                if (SourceFileType == FileTypes.IDF && config_SGen.CHK_IDF_AREA.ToBool()) return true;
                else if (SourceFileType == FileTypes.PCF && config_SGen.CHK_PCF_AREA.ToBool()) return true;
                else if ((SourceFileType == FileTypes.CII || SourceFileType == FileTypes.PXF) && CII_EL_TBLs.Where(r => r.EL_REF_AREA != "_").Count() > 0) return true;
                else return false;
            }
        }

        public bool IsPipeSpecUsedAsKey
        {
            // Same rules as IsAreaUsedAsKey, applied to EL_REF_PIPESPEC.
            get
            {
                if (SourceFileType == FileTypes.IDF && config_SGen.CHK_IDF_PIPESPEC.ToBool()) return true;
                else if (SourceFileType == FileTypes.PCF && config_SGen.CHK_PCF_PIPESPEC.ToBool()) return true;
                else if ((SourceFileType == FileTypes.CII || SourceFileType == FileTypes.PXF) && CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC != "_").Count() > 0) return true;
                else return false;
            }
        }

        public List<int> EndNodes
        {
            get{
                // Each element adds an (EL_ID, FROM) and an (EL_ID, TO) pair, and Union drops
                // exact duplicate pairs; a node seen in just one pair is an end. Example: elements
                // 1 (10→20) and 2 (20→30) give (1,10), (1,20), (2,20), (2,30); node 20 appears
                // twice, so the ends are 10 and 30.
                List<int> ENDNODES = CII_EL_TBLs.Select(r2 => new { r2.EL_ID, NODE = r2.EL_FROM }).Union(CII_EL_TBLs.Select(r2 => new { r2.EL_ID, NODE = r2.EL_TO })).GroupBy(r => r.NODE).Where(gr => gr.Count() == 1).Select(gr => gr.Key).ToList();
                ENDNODES.RemoveAll(r => BendNodes.Contains(r)); //Remove EL_BEND_AT nodes
                // Nodes that appear as FROM or TO of any element, used to accept only restraints
                // whose connecting node lies on the model.
                List<int> actualNodes = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Distinct().ToList();
                // A type 1 restraint with a connecting node (REST_CNODE > 0) on an element removes
                // both REST_NODE and REST_CNODE from the ends; Remove does nothing when a node is
                // not in the list, and group keys are unique so one call clears a node.
                foreach (var item in CII_REST_TBLs.Where(r1 => r1.REST_TYPE == 1 && r1.REST_CNODE > 0 && actualNodes.Contains(r1.REST_CNODE)))
                {
                    ENDNODES.Remove(item.REST_NODE);
                    ENDNODES.Remove(item.REST_CNODE);
                }
                return ENDNODES;
            }
        }

        public List<int> JunctionNodes_PCF
        {
            get
            {
                // FROM and TO values are pooled so each element end counts once toward its node.
                List<int> allnodes = PCF_EL_TBLs.Select(r => r.EL_FROM).ToList();
                allnodes.AddRange(PCF_EL_TBLs.Select(r => r.EL_TO).ToList());
                // A node counted more than twice is a junction; for example node 5 as TO of one
                // element and FROM of two others counts 3. Group keys are already unique, so
                // Distinct changes nothing.
                return allnodes.GroupBy(r => r).Where(gr => gr.Count() > 2).Select(r => r.Key).Distinct().ToList();
            }
        }

        public List<CII_VERS_TBL> CII_VERS_TBLs = new List<CII_VERS_TBL>();
        public List<CII_CONT_TBL> CII_CONT_TBLs = new List<CII_CONT_TBL>();
        /// <summary>
        /// CII_EL_TBLs and CII_REST_TBLs feed EndNodes and the area and pipe-spec key checks above.
        /// </summary>
        public List<CII_EL_TBL> CII_EL_TBLs = new List<CII_EL_TBL>();
        public List<CII_NODENAME_TBL> CII_NODENAME_TBLs = new List<CII_NODENAME_TBL>();
        public List<REF_NODENAME_TBL> REF_NODENAME_TBLs = new List<REF_NODENAME_TBL>();
        public List<CII_BEND_TBL> CII_BEND_TBLs = new List<CII_BEND_TBL>();
        public List<CII_RIGID_TBL> CII_RIGID_TBLs = new List<CII_RIGID_TBL>();
        public List<CII_EXPJT_TBL> CII_EXPJT_TBLs = new List<CII_EXPJT_TBL>();
        public List<CII_REST_TBL> CII_REST_TBLs = new List<CII_REST_TBL>();
        public List<REST_NOTE_TBL> REST_NOTE_TBLs = new List<REST_NOTE_TBL>();
        public List<CII_DISP_TBL> CII_DISP_TBLs = new List<CII_DISP_TBL>();
        public List<CII_FORC_TBL> CII_FORC_TBLs = new List<CII_FORC_TBL>();
        public List<CII_UNIF_TBL> CII_UNIF_TBLs = new List<CII_UNIF_TBL>();
        public List<CII_WIND_TBL> CII_WIND_TBLs = new List<CII_WIND_TBL>();
        public List<CII_OFFS_TBL> CII_OFFS_TBLs = new List<CII_OFFS_TBL>();
        public List<CII_ALLO_TBL> CII_ALLO_TBLs = new List<CII_ALLO_TBL>();
        public List<CII_SIFS_TBL> CII_SIFS_TBLs = new List<CII_SIFS_TBL>();
        public List<CII_REDU_TBL> CII_REDU_TBLs = new List<CII_REDU_TBL>();
        public List<CII_FLAN_TBL> CII_FLAN_TBLs = new List<CII_FLAN_TBL>();
        public List<CII_NOZZ_TBL> CII_NOZZ_TBLs = new List<CII_NOZZ_TBL>();
        public List<CII_EQNL_TBL> CII_EQNL_TBLs = new List<CII_EQNL_TBL>();
        /// <summary>
        /// CII_HGRO_TBL and CII_EXEC_TBL hold a single row each rather than a list.
        /// </summary>
        public CII_HGRO_TBL CII_HGRO_TBL = new CII_HGRO_TBL();
        public List<CII_HGRD_TBL> CII_HGRD_TBLs = new List<CII_HGRD_TBL>();        
        public CII_EXEC_TBL CII_EXEC_TBL = new CII_EXEC_TBL();
        public List<CII_UNIT_TBL> CII_UNIT_TBLs = new List<CII_UNIT_TBL>();
        public List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
        public List<SOURCE_TBL> SOURCE_TBLs = new List<SOURCE_TBL>();
        public List<REF_SEGM_TBL> REF_SEGM_TBLs = new List<REF_SEGM_TBL>();
        public List<REF_NODEMAPP_TBL> REF_NODEMAPP_TBLs = new List<REF_NODEMAPP_TBL>();
        public List<REF_REST_TBL> REF_REST_TBLs = new List<REF_REST_TBL>();
        public List<OPT_RB_TBL> OPT_RB_TBLs = new List<OPT_RB_TBL>();
        public List<OPT_PIPE_TBL> OPT_PIPE_TBLs = new List<OPT_PIPE_TBL>();
        public List<OPT_LINE_TBL> OPT_LINE_TBLs = new List<OPT_LINE_TBL>();
        public List<OPT_FMATL_TBL> OPT_FMATL_TBLs = new List<OPT_FMATL_TBL>();
        public List<OPT_BMATL_TBL> OPT_BMATL_TBLs = new List<OPT_BMATL_TBL>();
        public List<REF_MATL_TBL> REF_MATL_TBLs = new List<REF_MATL_TBL>();
        public List<MERG_TBL> MERG_TBLs = new List<MERG_TBL>();
        public List<NTL_PIPEPROP_TBL> NTL_PIPEPROP_TBLs = new List<NTL_PIPEPROP_TBL>();
        public List<S_LINE_SPEC_TBL> S_LINE_SPEC_TBLs = new List<S_LINE_SPEC_TBL>();
        public List<S_PIPE_SPEC_TBL> S_PIPE_SPEC_TBLs = new List<S_PIPE_SPEC_TBL>();
        public List<S_INSUL_SPEC_TBL> S_INSUL_SPEC_TBLs = new List<S_INSUL_SPEC_TBL>();
        public List<REF_FILES_TBL> REF_FILES_TBLs = new List<REF_FILES_TBL>();
        public List<REF_DUMMY_TBL> REF_DUMMY_TBLs = new List<REF_DUMMY_TBL>();
        public List<REF_EQ_TBL> REF_EQ_TBLs = new List<REF_EQ_TBL>();
        /// <summary>
        /// Two mapping lists of the same row type, kept apart as standard and project sets.
        /// </summary>
        public List<REST_MAPP_TBL> STD_REST_MAPP_TBLs = new List<REST_MAPP_TBL>();
        public List<REST_MAPP_TBL> PRJ_REST_MAPP_TBLs = new List<REST_MAPP_TBL>();
        public List<USER_REST_TBL> PRJ_USER_REST_TBLs = new List<USER_REST_TBL>();
        public List<ORI_REST_TBL> ORI_REST_TBLs { get; set; } = new List<ORI_REST_TBL>();

        /// <summary>
        /// PCF tables reuse the CII row types in separate lists; PCF_EL_TBLs feeds
        /// JunctionNodes_PCF.
        /// </summary>
        public List<CII_EL_TBL> PCF_EL_TBLs = new List<CII_EL_TBL>();
        public List<CII_COOR_TBL> PCF_COOR_TBLs = new List<CII_COOR_TBL>();
        public List<CII_BEND_TBL> PCF_BEND_TBLs = new List<CII_BEND_TBL>();
        public List<CII_RIGID_TBL> PCF_RIGID_TBLs = new List<CII_RIGID_TBL>();
        public List<REF_SEGM_TBL> PCF_SEGM_TBLs = new List<REF_SEGM_TBL>();

        public List<ISO_ERRWARN_TBL> ISO_ERRWARN_TBLs { get; set; } = new List<ISO_ERRWARN_TBL>();

        /// <summary>
        /// Maps a warning code to its message text; the constructor registers code 1001.
        /// </summary>
        public Dictionary<int, string> ErrWarnDesc = new Dictionary<int, string>();

        public INPUT_UNITS_TBL INPUT_UNITS_TBL = new INPUT_UNITS_TBL();

        public string DBFN = "";
        public string Pwd_CiiMaker = "";
        /// <summary>
        /// Fixed arrays of nine entries each for temperature and pressure descriptions.
        /// </summary>
        public string[] TEMP_DESC = new string[9];
        public string[] PRESS_DESC = new string[9]; 
        public bool FLAG_DUMMY_CHANGED = false;
        public bool FLAG_DUMMY_BYUSER_IGNORED = false;
        public bool FLAG_DUMMY_UNKNOWN_DIR = false;

        public bool FLAG_DUMMY_DUPLICATE_DEL { get; set; } = false;
        public List<int> FLAG_DUMMY_DUPLICATE_DEL_NODES { get; set; } = new List<int>();
        public bool FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = false;
        public bool FLAG_RB_CHANGED = false;
        public bool FLAG_PIPE_CHANGED = false;
        public bool LineIDfromCompData = false;
        public bool ConversionReady = false; 
        /// <summary>
        /// Progress and Status are plain public fields that a caller can read while work runs.
        /// </summary>
        public int Progress = 0;
        public string Status = "";
        public string ErrMsg { get; set; } = "";
        public string OutFN { get; set; } = "";
        public FileTypes SourceFileType { get; set; } = FileTypes.None;
        /// <summary>
        /// Defaults to 5.2 until a source version is set.
        /// </summary>
        public double CII_SOURCE_VER { get; set; } = 5.2;
             
        public VBOX VBox { get; set; } = new VBOX("-X", 0, 0, 0, 0, 0, 0);        
        public List<VBOX> VBoxes { get; set; } = new List<VBOX>();

        public bool IsTestMode = false;
        Unit_Ls cOOR_UNIT_L = new Unit_Ls();

        //for nemerical input
        public List<Segment> Segments = new List<Segment>();
        public List<SegGroup> SegGroups = new List<SegGroup>();
        public List<SegLine> SegLines = new List<SegLine>();
        public List<Equipment> Equipments = new List<Equipment>();
        public List<Nozzle> Nozzles = new List<Nozzle>();
        public List<EL_3D> EL_3Ds = new List<EL_3D>();
        public List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        public List<SUPP_3D> SUPP_3Ds = new List<SUPP_3D>();
        public List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();

        public bool CHK_AREA = false;
        /// <summary>
        /// Nullable, so it starts as null, a third state apart from true and false.
        /// </summary>
        bool? isJacketPiping = null;

        /// <summary>
        /// The config must be supplied here because the key and line-ID properties read
        /// config_SGen.
        /// </summary>
        public SGen(Config_SGen _config_SGen)
        {
            this.config_SGen = _config_SGen;
            this.ErrWarnDesc.Add(1001, "Following files have duplicate pipe at elbow.");
        }

        /// <summary>
        /// Clears sOURCE_VER first, reads the whole file as UTF-8 and picks the format from the
        /// last three characters of the name, ignoring case; an unknown extension leaves "".
        /// </summary>
        public void CheckSorceVersion(string tXFN, ref string sOURCE_VER)
        {
            string[] fileContent;
            string sVERS_START = "";
            string sVERS_END = "";
            string sSoftVER = "";
            string sSoftDATE = "";
            string sINP = "";
            string sOUT = "";

            sOURCE_VER = "";
            fileContent = System.IO.File.ReadAllLines(tXFN, Encoding.UTF8);

            if (tXFN.Right(3).ToUpper() == "CII")
            {
                // The second line of a CII file is split into six values, and the second of these
                // is read as the software version.
                SGen_Functions.Get6Val(fileContent[1], ref sVERS_START, ref sSoftVER, ref sSoftDATE, ref sVERS_END, ref sINP, ref sOUT);
                if (Convert.ToDouble(sSoftVER) >= 4.5 && Convert.ToDouble(sSoftVER) <= 5.0) sOURCE_VER = "CII_5.0";
                else if (Convert.ToDouble(sSoftVER) >= 5.1 && Convert.ToDouble(sSoftVER) <= 5.2) sOURCE_VER = "CII_5.2";
                else if (Convert.ToDouble(sSoftVER) >= 12) sOURCE_VER = "CII_5.2";
                else sOURCE_VER = "";
            }
            else if (tXFN.Right(3).ToUpper() == "PXF")
            {
                // The first line starting with "1024" supplies the version: "1024 3.1" gives
                // "PXF_3.1". With no such line the result stays "".
                for (int item = 0; item < fileContent.Length; item++)
                {
                    if (fileContent[item].Left(4) == "1024")
                    {
                        sOURCE_VER = "PXF_" + fileContent[item].Right(fileContent[item].Length - 4).Trim();
                        return;
                    }
                }
            }
            else if (tXFN.Right(3).ToUpper() == "PCF") sOURCE_VER = "PCF_n/a";
            else if (tXFN.Right(3).ToUpper() == "IDF") sOURCE_VER = "IDF_n/a";
        }

        /// <summary>
        /// The label's Tag must hold the start time as a date string. The elapsed time is formatted
        /// hh:mm:ss and cut to its last five characters, so 01:02:03 shows "02:03 Elapsed" and
        /// hours are dropped; Text is assigned only when it differs.
        /// </summary>
        void ShowElaspedTime(object lblTimeElasped, object sender)
        {
            string sLabel;
            sLabel = (DateTime.Now - Convert.ToDateTime(((Label)lblTimeElasped).Tag.ToString())).ToString(@"hh\:mm\:ss");
            sLabel = sLabel.Right(5);
            if (((Label)lblTimeElasped).Text != sLabel + " Elapsed")
            {
                ((Label)lblTimeElasped).Text = sLabel + " Elapsed";
            }
        }

        /// <summary>
        /// sender is cast to BackgroundWorker with as, and pVal is passed on as the progress value.
        /// </summary>
        void ShowProgress(int pVal, object sender)
        {
            (sender as BackgroundWorker).ReportProgress(pVal);
        }

        /// <summary>
        /// Cleans the text before splitting: trim, remove "SMLS" and "ASTM", turn hyphens into
        /// spaces, drop a leading comma and join a leading "A " to the number. Example: "ASTM A-106
        /// GR.B SMLS" becomes "A106 GR.B" before the split.
        /// </summary>
        void SplitIntoSpecnGrade(string mATL_DESC, ref string mATL_SPEC, ref string mATL_GRADE)
        {
            string[] s = null;
            string sA;
            int iCnt;

            sA = mATL_DESC.Trim();
            sA = sA.Replace("SMLS", "").Trim();
            sA = sA.Replace("ASTM", "").Trim();
            sA = sA.Replace("-", " ").Trim();
            if ((sA.Left(1) == ",")) sA = sA.Right(sA.Length - 1);
            if (sA.Left(2) == "A ") sA = "A" + sA.Right(sA.Length - 2);

            // When InStr reports "GR", the text is split at "GR" into spec and grade.
            if (sA.InStr("GR") != 0)
            {
                s = StringExtensions.Split2(sA, "GR");
                mATL_SPEC = s[0];
                mATL_GRADE = s[1];
            }
            else
            {
                // Without "GR", the spec is taken from the text before the first space found from
                // position 2 on, and the grade from the rest. If no space is found neither ref is
                // assigned, so both keep the caller's values.
                iCnt = 2;
                for (; iCnt < sA.Length; iCnt++)
                {
                    if (sA.Mid(iCnt, 1) == " ")
                    {
                        mATL_SPEC = sA.Left(iCnt - 1);
                        mATL_GRADE = sA.Right(sA.Length - mATL_SPEC.Length - 1);
                        break;
                    }
                }
            }
            // Runs only when a grade was found. It keeps the first word of the grade and adds the
            // second only if that word contains "CL", removes dots, and folds dual grades such as
            // "316/316L" into a single grade. The spec is trimmed only on this path.
            if (mATL_GRADE != "")
            {
                mATL_SPEC = mATL_SPEC.Trim();
                s = StringExtensions.Split2(mATL_GRADE, " ");
                mATL_GRADE = s[0];
                if (s.Length - 1 > 0)
                {
                    if (s[1].InStr("CL") != 0) mATL_GRADE = mATL_GRADE + " " + s[1].Trim();
                }
                mATL_GRADE = mATL_GRADE.Trim().Replace(".", "");
                mATL_GRADE = mATL_GRADE.Replace("304/304L", "304");
                mATL_GRADE = mATL_GRADE.Replace("304L/304", "304");
                mATL_GRADE = mATL_GRADE.Replace("TP304/TP304L", "304");
                mATL_GRADE = mATL_GRADE.Replace("316/316L", "316");
                mATL_GRADE = mATL_GRADE.Replace("316L/316", "316");
                mATL_GRADE = mATL_GRADE.Replace("TP316/TP316L", "TP316");
                mATL_GRADE = mATL_GRADE.Replace("321/321L", "321");
                mATL_GRADE = mATL_GRADE.Replace("321L/321", "321");
                mATL_GRADE = mATL_GRADE.Replace("CC65CL32", "CC65");
                mATL_GRADE = mATL_GRADE.Replace("CC65CL22", "CC65");
                mATL_GRADE = mATL_GRADE.Replace("5CRCL22", "5CR");
            }
        }
    }
}

/*
 * Holds the shared state of one piping conversion (unit settings, row lists for elements, nodes,
 * bends, restraints and reducers) and derives values from it. CheckSorceVersion_M tags an input
 * file with a source format and version from its extension and content, and GetRating reads a
 * pressure class out of a material description. BendNodes, EndNodes, ReducerNodes and
 * LINE_PIPESPEC are read from the row lists, so they give useful results only after those lists
 * are filled. The NorthDir setter pushes the north direction into VBox and VBoxes, and the two
 * dummy-direction methods turn a restraint tag into a horizontal direction vector that also
 * depends on north.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;
namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        public int FILE_ID = 0;
        public string ThisVer = "V1.00";
        /// <summary>
        /// LINE_PIPESPEC branches on this value: "IDF" reads SOURCE_TBLs, "PCF" reads CII_EL_TBLs,
        /// and any other value yields "_".
        /// </summary>
        public string ISOTYPE { get; set; } = "IDF";

        public string UNITS_IDF_BORE = ""; ///m,mm,in
        public string UNITS_IDF_CO_ORDS = ""; ///m,mm

        public string UNITS_PCF_BORE = "";///m,mm,in
        public string UNITS_PCF_CO_ORDS = "";  ///m,mm

        public Unit_Ls COOR_UNIT_L { get; set; } = Unit_Ls.mm;

        /// <summary>
        /// The initializer runs before the constructor, which then replaces this value through
        /// NorthDir with whatever direction the caller passes.
        /// </summary>
        private string northDir { get; set; } = "-X";

        public string UNITS_CII = "SI-KPA";

        public List<CII_EL_TBL> CII_EL_TBLs = new List<CII_EL_TBL>();
        public List<CII_NODENAME_TBL> CII_NODENAME_TBLs = new List<CII_NODENAME_TBL>();
        public List<REF_NODENAME_TBL> REF_NODENAME_TBLs = new List<REF_NODENAME_TBL>();
        public List<CII_BEND_TBL> CII_BEND_TBLs = new List<CII_BEND_TBL>();
        public List<CII_RIGID_TBL> CII_RIGID_TBLs = new List<CII_RIGID_TBL>();
        public List<CII_REST_TBL> CII_REST_TBLs = new List<CII_REST_TBL>();
        public List<CII_SIFS_TBL> CII_SIFS_TBLs = new List<CII_SIFS_TBL>();
        public List<CII_REDU_TBL> CII_REDU_TBLs = new List<CII_REDU_TBL>();
        public List<CII_HGRD_TBL> CII_HGRD_TBLs = new List<CII_HGRD_TBL>();
        public List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();
        public List<SOURCE_TBL> SOURCE_TBLs = new List<SOURCE_TBL>();
        public List<REF_SEGM_TBL> REF_SEGM_TBLs = new List<REF_SEGM_TBL>();
        public List<REF_REST_TBL> REF_REST_TBLs = new List<REF_REST_TBL>();
        public List<REF_MATL_TBL> REF_MATL_TBLs = new List<REF_MATL_TBL>();
        public List<MERG_TBL> MERG_TBLs = new List<MERG_TBL>();

        public List<REST_MAPP_TBL> REST_MAPP_TBLs { get; set; } = new List<REST_MAPP_TBL>();
        public List<USER_REST_TBL> USER_REST_TBLs { get; set; } = new List<USER_REST_TBL>();
        public List<REF_DUMMY_TBL> REF_DUMMY_TBLs { get; set; } = new List<REF_DUMMY_TBL>();
        public List<ORI_REST_TBL> ORI_REST_TBLs { get; set; } = new List<ORI_REST_TBL>();   //ai icf.def가 Rigid면
        public List<CONTINUATION_TBL> CONTINUATION_TBLs { get; set; } = new List<CONTINUATION_TBL>();
        public string UnitD = "";
        public double ConvD = 0.0;
        public string DBFN = "";
        public bool FLAG_PIPE_SPLITTED_BY_SUPPORT_OR_OLET = false;
        /// <summary>
        /// Lazy cache behind BendNodes; it stays null until that property is first read.
        /// </summary>
        private List<int> bendNodes;
        /// <summary>
        /// Lazy cache behind ReducerNodes; it is filled once on first read.
        /// </summary>
        private List<int> reducerNodes;
        public string LINE_NO { get; set; } = "";
        public string LINE_AREA = "";
        public List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();//modeling.pritero 결과
        public List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();


        /// <summary>
        /// Starts with "-X", but the constructor overwrites its NorthDir through the NorthDir
        /// setter.
        /// </summary>
        public VBOX VBox { get; set; } = new VBOX("-X", 0, 0, 0, 0, 0, 0);
        public List<VBOX> VBoxes = new List<VBOX>();

        public List<ErrReport> ErrReports = new List<ErrReport>();
        /// <summary>
        /// Assigning through the property rather than the backing field makes VBox take the same
        /// direction; VBoxes is still empty here, so only VBox is affected.
        /// </summary>
        public SGenM(string _northDir)
        {
            NorthDir = _northDir;
        }


        /// <summary>
        /// Reads every line of the file as UTF-8 whatever its type, then picks the format from the
        /// last three characters of the name, compared in upper case. The version string comes back
        /// through sOURCE_VER; extensions other than CII, PXF, PCF and IDF leave it empty.
        /// </summary>
        public void CheckSorceVersion_M(string tXFN, ref string sOURCE_VER)
        {
            string[] lines;
            string A, B, C, D, E, F;
            A = B = C = D = E = F = "";
            // Reset first so that a non-matching extension, an unmatched CII version or a PXF file
            // without a "1024" record ends as "".
            sOURCE_VER = "";

            lines = File.ReadAllLines(tXFN, Encoding.UTF8);
            if (tXFN.Right(3).ToUpper() == "CII")
            {
                //Get CII Ver
                SGen_Functions.Get6Val(lines[1], ref A, ref B, ref C, ref D, ref E, ref F);  // 먼저 Header Data를 Reading한다. 
                // Ranges for the CII version: 4.5 to 5.0 gives "CII_5.0", 5.1 to 5.2 gives
                // "CII_5.2", and 12.0 or above gives "CII_12.0". Values in the gaps, such as 5.05
                // or 7.0, give "".
                if (Convert.ToDouble(B) >= 4.5 && Convert.ToDouble(B) <= 5.0)
                {
                    sOURCE_VER = "CII_5.0";
                }
                else if (Convert.ToDouble(B) >= 5.1 && Convert.ToDouble(B) <= 5.2)
                {
                    sOURCE_VER = "CII_5.2";
                }
                else if (Convert.ToDouble(B) >= 12.0)
                {
                    sOURCE_VER = "CII_12.0";
                }
                else
                {
                    sOURCE_VER = "";
                }
            }
            else if (tXFN.Right(3).ToUpper() == "PXF")
            {
                // The first line whose first four characters are "1024" supplies the version. For
                // example "1024  7.3" becomes "PXF_7.3" and the method returns at once.
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Left(4) == "1024")
                    {
                        sOURCE_VER = "PXF_" + (lines[i].Right(lines[i].Length - 4)).Trim();
                        return;
                    }
                }
            }
            else if (tXFN.Right(3).ToUpper() == "PCF")
            {
                // PCF and IDF files carry no version in this scheme, so a fixed "n/a" tag is used.
                sOURCE_VER = "PCF_n/a";
            }
            else if (tXFN.Right(3).ToUpper() == "IDF")
            {
                sOURCE_VER = "IDF_n/a";
            }
        }



        /// <summary>
        /// Derives a pressure rating from a free-text material description and writes it to
        /// mATL_RATI, which ends as 0 if nothing is recognised. The token loop runs first, then
        /// phrase checks, and each later stage may overwrite or fill in the result.
        /// </summary>
        void GetRating(string mATL_DESC, ref int mATL_RATI)
        {
            string[] SPLITS, splits2;
            string SPART;
            int I;

            mATL_DESC = mATL_DESC.ToUpper();
            // Split on commas first. If that gives fewer than three parts, try semicolons, then
            // spaces. For example "VALVE, CL.300, RF" keeps the comma split with three tokens.
            SPLITS = mATL_DESC.Split2(',');
            if (SPLITS.Length - 1 < 2)
            {
                SPLITS = mATL_DESC.Split2(';');
                if (SPLITS.Length - 1 < 2)
                {
                    SPLITS = mATL_DESC.Split2(' ');
                }
            }

            mATL_RATI = 0;
            // Each token that yields an accepted rating overwrites mATL_RATI, so the last matching
            // token in the description wins.
            for (I = 0; I < SPLITS.Length; I++)
            {
                SPART = SPLITS[I].Trim().Replace("RFWN", "").Trim();
                SPART = SPLITS[I].Trim().Replace("RFSW", "").Trim();
                if (SPART.InStr("CL.") == 1)
                {
                    SPART = SPART.Replace("CL.", "");
                    if (SPART.InStr(" ") != 0)
                    {
                        splits2 = SPART.SplitSpace(1);
                        SPART = splits2[0];
                    }
                    // Only the listed ratings are accepted; any other value hits continue and
                    // leaves the rating untouched for this token.
                    switch (SPART)
                    {
                        case "150":
                            break;
                        case "300":
                            break;
                        case "600":
                            break;
                        case "800":
                            break;
                        case "900":
                            break;
                        case "1500":
                            break;
                        case "2500":
                            break;
                        case "4500":
                            break;
                        default:
                            continue;
                    }
                    mATL_RATI = System.Convert.ToInt32(SPART);
                }
                else if (SPART.InStr("CL") == 1)
                {
                    SPART = SPART.Replace("CL", "");
                    if (SPART.InStr(" ") != 0)
                    {
                        splits2 = SPART.SplitSpace(1);
                        SPART = splits2[0];
                    }
                    switch (SPART)
                    {
                        case "150":
                            break;
                        case "300":
                            break;
                        case "600":
                            break;
                        case "800":
                            break;
                        case "1500":
                            break;
                        case "2500":
                            break;
                        case "4500":
                            break;
                        default:
                            continue;
                    }
                    mATL_RATI = Convert.ToInt32(SPART);
                }
                else if (SPLITS[I].InStr("#") != 0)
                {
                    SPART = SPLITS[I].Replace("#", "");
                    switch (SPART)
                    {
                        case "150":
                            break;
                        case "300":
                            break;
                        case "600":
                            break;
                        case "800":
                            break;
                        case "1500":
                            break;
                        case "2500":
                            break;
                        case "4500":
                            break;
                        default:
                            continue;
                    }
                    mATL_RATI = Convert.ToInt32(SPART);
                }
                else if (SPLITS[I].InStr("LB") != 0)
                {
                    SPART = SPLITS[I].Replace("LB", "").Trim();
                    switch (SPART)
                    {
                        case "150":
                            break;
                        case "300":
                            break;
                        case "600":
                            break;
                        case "800":
                            break;
                        case "900":
                            break;
                        case "1500":
                            break;
                        case "2500":
                            break;
                        case "4500":
                            break;
                        default:
                            continue;
                    }
                    mATL_RATI = Convert.ToInt32(SPART);
                }
            }
            // A "CLASS n" phrase anywhere in the description overrides the loop result. 1500 is
            // tested before 150 because "CLASS 1500" also contains "CLASS 150".
            if (mATL_DESC.InStr("CLASS 1500") != 0) mATL_RATI = 1500;
            else if (mATL_DESC.InStr("CLASS 300") != 0) mATL_RATI = 300;
            else if (mATL_DESC.InStr("CLASS 600") != 0) mATL_RATI = 600;
            else if (mATL_DESC.InStr("CLASS 900") != 0) mATL_RATI = 900;
            else if (mATL_DESC.InStr("CLASS 150") != 0) mATL_RATI = 150;
            else if (mATL_DESC.InStr("CLASS 2500") != 0) mATL_RATI = 2500;
            else if (mATL_DESC.InStr("CLASS 4500") != 0) mATL_RATI = 4500;
            // Only when nothing has been found yet, look for a number with a trailing "#" anywhere
            // in the text, largest first.
            if (mATL_RATI == 0)
            {
                if (mATL_DESC.InStr("4500#") > 0) mATL_RATI = 4500;
                else if (mATL_DESC.InStr("2500#") > 0) mATL_RATI = 2500;
                else if (mATL_DESC.InStr("1500#") > 0) mATL_RATI = 1500;
                else if (mATL_DESC.InStr("900#") > 0) mATL_RATI = 900;
                else if (mATL_DESC.InStr("600#") > 0) mATL_RATI = 600;
                else if (mATL_DESC.InStr("300#") > 0) mATL_RATI = 300;
                else if (mATL_DESC.InStr("150#") > 0) mATL_RATI = 150;
            }

            // Last general fallback: "CLn" or "_n_" inside longer text. Larger values come first
            // since "CL1500" also contains "CL150" and would otherwise give 150.
            if (mATL_RATI == 0)
            {
                if (mATL_DESC.Contains("CL4500") || mATL_DESC.Contains("_4500_")) mATL_RATI = 4500;
                else if (mATL_DESC.Contains("CL2500") || mATL_DESC.Contains("_2500_")) mATL_RATI = 2500;
                else if (mATL_DESC.Contains("CL1500") || mATL_DESC.Contains("_1500_")) mATL_RATI = 1500;
                else if (mATL_DESC.Contains("CL900") || mATL_DESC.Contains("_900_")) mATL_RATI = 900;
                else if (mATL_DESC.Contains("CL600") || mATL_DESC.Contains("_600_")) mATL_RATI = 600;
                else if (mATL_DESC.Contains("CL300") || mATL_DESC.Contains("_300_")) mATL_RATI = 300;
                else if (mATL_DESC.Contains("CL150") || mATL_DESC.Contains("_150_")) mATL_RATI = 150;
            }

            //특정 라이선스 회사만 예외처리 적용
            if (mATL_RATI == 0 && (MyLicense.Company == Companies.SELTATOR))
            {
                // Applies only to the license company checked above and only when the rating is
                // still 0. A JIS K-grade enclosed in spaces maps to a class, e.g. " 16K JIS "
                // gives 300.
                if (mATL_DESC.Contains(" 10K JIS ")) mATL_RATI = 150;
                else if (mATL_DESC.Contains(" 16K JIS ") || mATL_DESC.Contains(" 20K JIS ")) mATL_RATI = 300;
                else if (mATL_DESC.Contains(" 40K JIS ")) mATL_RATI = 600;
            }
        }
        #region "설정에 따른..."
        ///제작할 형상의 북쪽방향(X또는-X)
        #region "9개가모두가 Scalling되어 출력되므로 ISOSource를 통해 multi-line을 AP로 보낼수있다."
        public string ISOSource
        {
            // Write-only: a non-empty value is split into lines on CRLF or LF and stored in
            // lStrings, and an empty string clears lStrings to null.
            set
            {
                if (value != "")
                {
                    lStrings = value.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                    if (lStrings.Length == 1)
                    {
                        lStrings = value.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
                    }
                }
                else
                {
                    lStrings = null;
                }
            }
        }
        private string[] lStrings { get; set; } = null;
        #endregion

        //북쪽방향을 -X라고 가정하였으나 요구에 따라 X로 회전해야할수 있으니 아래 Property를 사용해 NorthDir을 Change한다.
        public string NorthDir
        {
            get { return northDir; }
            // Each VBox already in VBoxes is updated too, but boxes added after this assignment
            // keep whatever direction they were given.
            set
            {
                northDir = value;
                VBox.NorthDir = value;
                foreach (VBOX v in VBoxes) { v.NorthDir = value; }
            }
        }
        /// <summary>
        /// Counts each non-null pipe spec and returns the most frequent one. On a tie the spec that
        /// appears first in the list wins, because grouping keeps first-seen order and
        /// OrderByDescending is stable. "_" is returned when no spec is present.
        /// </summary>
        public string LINE_PIPESPEC//가장 많은 PIPESPEC을 반환한다.
        {
            get
            {
                string psp = "_";
                if (ISOTYPE == "IDF")
                {
                    if (SOURCE_TBLs.Where(r => r.SOUR_PIPESPEC != null).Count() > 0)
                    {
                        psp = SOURCE_TBLs.Where(r => r.SOUR_PIPESPEC != null)
                            .GroupBy(gr => gr.SOUR_PIPESPEC)
                            .OrderByDescending(gr => gr.Count())
                            .Select(gr => gr.Key).First();
                    }
                }
                else if (ISOTYPE == "PCF")
                {
                    if (CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC != null).Count() > 0)
                    {
                        psp = CII_EL_TBLs.Where(r => r.EL_REF_PIPESPEC != null)
                            .GroupBy(gr => gr.EL_REF_PIPESPEC)
                            .OrderByDescending(gr => gr.Count())
                            .Select(gr => gr.Key).First();
                    }
                }
                return psp;
            }
        }
        public List<int> BendNodes
        {
            get
            {
                // The result is rebuilt when the cache is null or empty. Once it holds nodes,
                // later changes to CII_EL_TBLs are not reflected.
                if (bendNodes == null || bendNodes.Count == 0)
                {
                    bendNodes = new List<int>();

                    // Every element with a positive EL_BENDAUX contributes its EL_TO node as a
                    // bend node.
                    bendNodes = CII_EL_TBLs.Where(r => r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();//모든 Bend(Set-Override설정노드 포함) 1) 설정 2)At Intersection
                }
                return bendNodes;
            }
        }
        /// <summary>
        /// 필릿의 양단 포함한 모든 End Node들
        /// </summary>
        public List<int> EndNodes
        {
            get
            {
                // Builds (element, node) pairs from both ends of every element and keeps the nodes
                // that occur in exactly one pair. Elements 10→20 and 20→30 give pairs for 10, 20,
                // 20 and 30, so the end nodes are {10, 30}. The result is rebuilt on every read.
                List<int> endNodes = CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_FROM }).Union(CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_TO })).GroupBy(gr => gr.NODE).Where(gr => gr.Count() == 1).Select(gr => gr.Key).ToList();
                // Removes bend nodes, so a node that is both an end and an elbow end is not
                // reported.
                endNodes.RemoveAll(r => this.BendNodes.Contains(r));//엘보우 양단노드 제거
                List<int> actualNodes = CII_EL_TBLs.Select(r => r.EL_FROM).Union(CII_EL_TBLs.Select(r => r.EL_TO)).Distinct().ToList();//0으로 치환되지 않은 노드들
                // For each restraint of type 1 whose connected node is positive and belongs to
                // some element, both the restraint node and its connected node are dropped from
                // the ends.
                foreach (CII_REST_TBL r in CII_REST_TBLs.Where(r1 => r1.REST_TYPE == 1 && r1.REST_CNODE > 0 && actualNodes.Contains(r1.REST_CNODE))) //레스트레인트가 Rigid이면, 레스트레인트 노드를 제거한다.
                {
                    endNodes.Remove(r.REST_NODE);
                    endNodes.Remove(r.REST_CNODE);
                }
                return endNodes;
            }
        }

        public List<int> ReducerNodes
        {
            get
            {
                // Computed once; even an empty list stays cached, so reducers added later are not
                // picked up.
                if (reducerNodes == null)
                {
                    reducerNodes = CII_REDU_TBLs.Select(r => r.REDU_NODE_LARGE).ToList();
                }
                return reducerNodes;
            }
        }
        public bool isSupportMapping
        {
            get
            {
                // True as soon as REST_MAPP_TBLs holds at least one row.
                if (REST_MAPP_TBLs.Count > 0) return true;
                else return false;
            }
        }
        #endregion
        #region "DummyVector.cs"
        /// <summary>
        /// Finds the first "-"-separated token that starts with "D" and uses its text before any
        /// "@" as the direction. It writes a horizontal unit vector to vD (Y is always 0) and
        /// returns true only for a recognised direction. If no D token exists, vD is left as passed
        /// in and the result is false.
        /// </summary>
        private static bool IsDummyDirectionAvaiable_SELTATOR_M(string REST_TAG, string north_Dir, ref Vector3D vD)
        {
            bool tF = false;
            int iDARR = -1;
            string[] TAGS = REST_TAG.Split2("-");
            for (int I = 0; I < TAGS.Length; I++)
            {
                if (TAGS[I].Left(1) == "D")
                {
                    iDARR = I;
                    break;
                }
            }

            // With north "-X", D0 points to -X and D90 to -Z. A plain number θ gives (-cos θ, 0,
            // -sin θ), which agrees with the named cases, e.g. D45 gives about (-0.707, 0,
            // -0.707).
            if (north_Dir == "-X" && iDARR != -1)
            {
                switch (TAGS[iDARR].Split('@').First())
                {
                    case "D0":
                        vD.X = -1.0;
                        vD.Y = 0.0;
                        vD.Z = 0.0;
                        tF = true;
                        break;
                    case "D90":
                        vD.X = 0.0;
                        vD.Y = 0.0;
                        vD.Z = -1.0;
                        tF = true;
                        break;
                    case "D180":
                        vD.X = 1.0;
                        vD.Y = 0.0;
                        vD.Z = 0.0;
                        tF = true;
                        break;
                    case "D270":
                        vD.X = 0.0;
                        vD.Y = 0.0;
                        vD.Z = 1.0;
                        tF = true;
                        break;
                    default:
                        string tmP_D = TAGS[iDARR].Split('@').First().Replace("D", "");
                        // A non-numeric direction, such as "DX", still sets vD to +X but leaves
                        // the return value false.
                        if (tmP_D.IsNumeric())
                        {
                            double radianD = tmP_D.ToDouble() * Math.PI / 180.0;
                            vD.X = -Math.Cos(radianD);
                            vD.Y = 0.0;
                            vD.Z = -Math.Sin(radianD);
                            tF = true;
                        }
                        else
                        {
                            vD.X = 1.0;
                            vD.Y = 0.0;
                            vD.Z = 0.0;
                        }
                        break;
                }
            }
            else if (iDARR != -1)
            {
                // For any other north value the frame is turned 90°: D0 points to -Z and D90 to
                // +X. A number θ gives (sin θ, 0, -cos θ), e.g. D90 gives (1, 0, 0).
                switch (TAGS[iDARR].Split('@').First())
                {
                    case "D0":
                        vD.X = 0.0;
                        vD.Y = 0.0;
                        vD.Z = -1.0;
                        tF = true;
                        break;
                    case "D90":
                        vD.X = 1.0;
                        vD.Y = 0.0;
                        vD.Z = 0.0;
                        tF = true;
                        break;
                    case "D180":
                        vD.X = 0.0;
                        vD.Y = 0.0;
                        vD.Z = 1.0;
                        tF = true;
                        break;
                    case "D270":
                        vD.X = -1.0;
                        vD.Y = 0.0;
                        vD.Z = 0.0;
                        tF = true;
                        break;
                    default:
                        string tmP_D = TAGS[iDARR].Split('@').First().Replace("D", "");
                        if (tmP_D.IsNumeric())
                        {
                            double radianD = tmP_D.ToDouble() * Math.PI / 180.0;
                            vD.X = Math.Sin(radianD);
                            vD.Y = 0.0;
                            vD.Z = -Math.Cos(radianD);
                            tF = true;
                        }
                        else
                        {
                            vD.X = 1.0;
                            vD.Y = 0.0;
                            vD.Z = 0.0;
                        }
                        break;
                }

            }

            // For tags starting with RV or SV, except RV27 and RV37, vD is crossed with +Y. For a
            // horizontal (x, 0, z) this gives (z, 0, -x), e.g. (-1, 0, 0) becomes (0, 0, 1). This
            // runs even when the return value is false.
            if ((REST_TAG.StartsWith("RV") || REST_TAG.StartsWith("SV")) && !(REST_TAG.StartsWith("RV27") || REST_TAG.StartsWith("RV37")))
            {
                vD = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vD);
            }
            return tF;
        }
        /// <summary>
        /// Takes the text between parentheses in the first "-"-separated part of the tag as an
        /// angle in degrees. It fills vD with the same formulas as the numeric D case above, e.g.
        /// "(90)" with north "-X" gives (0, 0, -1). A non-numeric angle returns false without
        /// touching vD.
        /// </summary>
        public bool IsDummyDirectionAvaiable_CYDENIX_M(string rEST_TAG, string north_Dir, ref Vector3D vD)
        {
            string ANGLE = rEST_TAG.Split('-').First().EXTBETWEEN("(", ")");
            double ab_angle = 0.0;
            if (!ANGLE.IsNumeric()) return false;
            else
            {
                ab_angle = ANGLE.ToDouble() * Math.PI / 180.0;
                if (north_Dir == "-X")  //Y축은 고려하지 않는다.
                {
                    vD.X = -Math.Cos(ab_angle);
                    vD.Z = -Math.Sin(ab_angle);
                    vD.Y = 0.0;
                }
                else
                {
                    vD.X = Math.Sin(ab_angle);
                    vD.Z = -Math.Cos(ab_angle);
                    vD.Y = 0.0;
                }
                return true;
            }
        }
        #endregion
    }
}

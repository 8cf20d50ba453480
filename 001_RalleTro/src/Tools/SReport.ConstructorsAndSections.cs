/*
 * Holds the parsed tables of a piping-analysis report as public lists, together with the display
 * units and option flags that go with them. The constructors set only the north direction and the
 * generator flag; the tables are filled afterwards. `TableFill_C2_TOC_TBLs` finds its text section
 * through `_ReturnRange`, so `CAESARIICates` must be loaded first. If it is not, the range is zero
 * and the contents table stays empty. The private helpers derive node sets from the restraint,
 * rigid, bend and element tables. `Reset` nulls the cached node lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ADODB;
using RalleTro;
using RalleTro.Extensions;
namespace RalleTro.Tools
{
    public partial class SReport
    {
        private string xx = "";
        private string pRJ_NAME = "TBD";

        /// <summary>
        /// Coordinate length unit, starting as millimetres until something assigns another value.
        /// </summary>
        private Unit_Ls cOOR_UNIT_L = Unit_Ls.mm;

        public string TUNITS = "";
        public string PUNITS = "";
        public string FUNITS = "";
        string fUNITS2 = "";
        public string MUNITS = "";
        public string STUNITS = "";
        public string SRUNITS = "";

        /// <summary>
        /// Display unit text and its number format; they start as "mm" and "0".
        /// </summary>
        public string DISUNITS { get; set; } = "mm";

        public string DIS_NUM_FORMAT = "0";

        public bool IsC2 = true;

        public int DisplayOpt = 1;

        /// <summary>
        /// Private north direction, defaulting to "-X", the same value `VBox` below is built with.
        /// </summary>
        string northDir { get; set; } = "-X";

        public double LF { get; set; } = 1.2;
        public bool BlNoFriction = true;
        public bool BlMinAnchorL = true;
        public bool BlkN = true;

        public string ReportFileFullPath { get; set; } = "";
        public ADODB.Connection connDB = new ADODB.Connection();

        public ADODB.Connection connDB_NI = new ADODB.Connection();

        public ADODB.Connection connDB_Server = new ADODB.Connection();


        public System.Collections.Generic.List<CII_VERS_TBL> CII_VERS_TBLs = new List<CII_VERS_TBL>();

        public System.Collections.Generic.List<CII_CONT_TBL> CII_CONT_TBLs = new List<CII_CONT_TBL>();

        public System.Collections.Generic.List<CII_EXPJT_TBL> CII_EXPJT_TBLs = new List<CII_EXPJT_TBL>();

        public System.Collections.Generic.List<CII_DISP_TBL> CII_DISP_TBLs = new List<CII_DISP_TBL>();

        public System.Collections.Generic.List<CII_FORC_TBL> CII_FORC_TBLs = new List<CII_FORC_TBL>();

        public System.Collections.Generic.List<CII_UNIF_TBL> CII_UNIF_TBLs = new List<CII_UNIF_TBL>();

        public System.Collections.Generic.List<CII_WIND_TBL> CII_WIND_TBLs = new List<CII_WIND_TBL>();

        public System.Collections.Generic.List<CII_OFFS_TBL> CII_OFFS_TBLs = new List<CII_OFFS_TBL>();

        public System.Collections.Generic.List<CII_ALLO_TBL> CII_ALLO_TBLs = new List<CII_ALLO_TBL>();

        public System.Collections.Generic.List<CII_FLAN_TBL> CII_FLAN_TBLs = new List<CII_FLAN_TBL>();

        public System.Collections.Generic.List<CII_EQNL_TBL> CII_EQNL_TBLs = new List<CII_EQNL_TBL>();

        /// <summary>
        /// Unlike most tables here, this one and `CII_EXEC_TBL` hold a single record rather than a
        /// list.
        /// </summary>
        public CII_HGRO_TBL CII_HGRO_TBL = new CII_HGRO_TBL();

        public System.Collections.Generic.List<CII_HGRD_TBL> CII_HGRD_TBLs = new List<CII_HGRD_TBL>();

        public CII_EXEC_TBL CII_EXEC_TBL = new CII_EXEC_TBL();

        public System.Collections.Generic.List<CII_COOR_TBL> CII_COOR_TBLs = new List<CII_COOR_TBL>();

        public System.Collections.Generic.List<CII_EL_TBL> CII_EL_TBLs = new List<CII_EL_TBL>();

        public System.Collections.Generic.List<REF_NODENAME_TBL> REF_NODENAME_TBLs = new List<REF_NODENAME_TBL>();

        public System.Collections.Generic.List<CII_NODENAME_TBL> CII_NODENAME_TBLs = new List<CII_NODENAME_TBL>();

        public System.Collections.Generic.List<SOURCE_TBL> SOURCE_TBLs = new List<SOURCE_TBL>();

        public System.Collections.Generic.List<CII_BEND_TBL> CII_BEND_TBLs = new List<CII_BEND_TBL>();

        public System.Collections.Generic.List<CII_REDU_TBL> CII_REDU_TBLs = new List<CII_REDU_TBL>();

        public System.Collections.Generic.List<CII_REST_TBL> CII_REST_TBLs = new List<CII_REST_TBL>();

        public System.Collections.Generic.List<CII_RIGID_TBL> CII_RIGID_TBLs = new List<CII_RIGID_TBL>();

        public System.Collections.Generic.List<REF_FILES_TBL> REF_FILES_TBLs { get; set; } = new List<REF_FILES_TBL>();

        public System.Collections.Generic.List<CII_SIFS_TBL> CII_SIFS_TBLs = new List<CII_SIFS_TBL>();

        public System.Collections.Generic.List<REF_SEGM_TBL> PCF_SEGM_TBLs { get; set; } = new List<REF_SEGM_TBL>();

        public System.Collections.Generic.List<CII_NOZZ_TBL> CII_NOZZ_TBLs = new List<CII_NOZZ_TBL>();

        public bool IsDataReady { get; set; } = false;

        /// <summary>
        /// Public list of continued nodes, separate from the private `nODES_ContinuedOnly` cache
        /// below.
        /// </summary>
        public System.Collections.Generic.List<int> NODES_Continued { get; set; } = new List<int>();

        public System.Collections.Generic.List<CAESARIICate> CAESARIICates = new List<CAESARIICate>();


        /// <summary>
        /// Starts as null and is set back to null by `Reset`, so a null value marks the list as not
        /// yet built.
        /// </summary>
        System.Collections.Generic.List<int> nODES_ContinuedOnly = null;

        public System.Collections.Generic.List<FLANGE_TBL> FLANGE_TBLs = new List<FLANGE_TBL>();

        public bool IsLineNoIntegral = false;

        public bool IsControlled_C2ISOBreak { get; set; } = true;

        public bool IsLimit_MaxSupportPerSEGM = false;

        /// <summary>
        /// Cap of 20 supports per segment, consulted together with `IsLimit_MaxSupportPerSEGM`,
        /// which starts as false.
        /// </summary>
        public int MaxSupportPerSEGM = 20;

        public bool IsShow_NSGap = true;
        public bool IsIgnore_ZEROAndLessGap { get; set; } = true;

        public bool IsShow_NSMu { get; set; } = true;
        public bool IsIgnore_ZEROMu { get; set; } = true;
        public bool IsShow_NSMuLateral { get; set; } = true;
        public bool IsIgnore_ZEROMuLateral { get; set; } = true;
        public INPUT_UNITS_TBL INPUT_UNITS_TBL = new INPUT_UNITS_TBL();

        public bool IsAreaUsedAsKey { get; set; } = false;
        public bool IsPipeSpecUsedAsKey { get; set; } = false;
        public bool IsInclude_NSNPS { get; set; }=true;

        public bool IsShow_Loads = true;
        public bool IsShow_Displacements = true;

        public System.Collections.Generic.List<LOADS_TBL> LOADS_TBLs = new List<LOADS_TBL>();
        public System.Collections.Generic.List<LOADS_VG_TBL> LOADS_VG_TBLs = new List<LOADS_VG_TBL>();
        public System.Collections.Generic.List<LOADS_USER_TBL> LOADS_USER_TBLs = new List<LOADS_USER_TBL>();
        public System.Collections.Generic.List<DISPLACEMENTS_TBL> DISPLACEMENTS_TBLs = new List<DISPLACEMENTS_TBL>();
        public System.Collections.Generic.List<L_HANGERS_TBL> L_HANGERS_TBLs = new List<L_HANGERS_TBL>();
        public System.Collections.Generic.List<L_NOZZLES_TBL> L_NOZZLES_TBLs = new List<L_NOZZLES_TBL>();
        public System.Collections.Generic.List<LCASES_TBL> LCASES_TBLs = new List<LCASES_TBL>();
        public System.Collections.Generic.List<OUTPUT_DISPLACEMENTS_TBL> OUTPUT_DISPLACEMENTS_TBLs = new List<OUTPUT_DISPLACEMENTS_TBL>();
        public System.Collections.Generic.List<OUTPUT_GLOBAL_ELEMENT_FORCES_TBL> OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs = new List<OUTPUT_GLOBAL_ELEMENT_FORCES_TBL>();
        public System.Collections.Generic.List<OUTPUT_RESTRAINTS_TBL> OUTPUT_RESTRAINTS_TBLs = new List<OUTPUT_RESTRAINTS_TBL>();

        public System.Collections.Generic.List<EL_PRITERO> EL_3DMs = new List<EL_PRITERO>();
        public System.Collections.Generic.List<EL_PRITERO> EL_PRITEROHs = new List<EL_PRITERO>();
        public System.Collections.Generic.List<SUPP_PRITERO> SUPP_3DMs = new List<SUPP_PRITERO>();

        public bool IsPrjSpecDB = false;

        /// <summary>
        /// Default view box, oriented "-X" with all six numeric arguments zero.
        /// </summary>
        public VBOX VBox { get; set; } = new VBOX("-X", 0, 0, 0, 0, 0, 0);

        public System.Collections.Generic.List<VBOX> VBoxes { get; set; } = new List<VBOX>();

        public System.Collections.Generic.List<CII_COOR_TBL> PCF_COOR_TBLs = new List<CII_COOR_TBL>();
        public System.Collections.Generic.List<CII_EL_TBL> PCF_EL_TBLs = new List<CII_EL_TBL>();
        public System.Collections.Generic.List<CII_BEND_TBL> PCF_BEND_TBLs = new List<CII_BEND_TBL>();
        public System.Collections.Generic.List<CII_RIGID_TBL> PCF_RIGID_TBLs = new List<CII_RIGID_TBL>();
        public System.Collections.Generic.List<REST_NOTE_TBL> REST_NOTE_TBLs = new List<REST_NOTE_TBL>();

        public System.Collections.Generic.List<CNODE_TBL> CNODE_TBLs = new List<CNODE_TBL>();
        public System.Collections.Generic.List<TEXT_RELO_TBL> TEXT_RELO_TBLs = new List<TEXT_RELO_TBL>();
        public System.Collections.Generic.List<CONTINUATION_TBL> CONTINUATION_TBLs = new List<CONTINUATION_TBL>();
        public System.Collections.Generic.List<STRESSES_TBL> STRESSES_TBLs = new List<STRESSES_TBL>();
        public System.Collections.Generic.List<C2_TOC_TBL> C2_TOC_TBLs = new List<C2_TOC_TBL>();

        bool isForSGen = false;

        public System.Collections.Generic.List<SUPP_TAG_TBL> SUPP_TAG_TBLs = new List<SUPP_TAG_TBL>();

        public double C2_SOURCE_VER { get; set; } = 0;

        public bool IsJacketPiping { get; set; } = false;

        public bool IsInputOnly { get; set; } = false;

        public System.Collections.Generic.List<DUMMY_CALC_TBL> DUMMY_CALC_TBLs = new List<DUMMY_CALC_TBL>();


        /// <summary>
        /// Stores the north direction and whether the report is built for the generator; every
        /// table stays empty.
        /// </summary>
        public SReport(string _northDir, bool _isForSGen)
        {
            NorthDir = _northDir;
            this.isForSGen = _isForSGen;

        }
        /// <summary>
        /// Same as the two-argument constructor with `_isForSGen` false, which matches the field
        /// default.
        /// </summary>
        public SReport(string _northDir)
        {
            NorthDir = _northDir;
            this.isForSGen = false;

        }

        /// <summary>
        /// Sets the flag to true when any restraint node passes `CII_REST_TBL.IsJacketAnchor`,
        /// otherwise when any passes `IsJacketGuide`, and otherwise to false. Both checks read
        /// `CII_REST_TBLs` and `CII_EL_TBLs`, so those must be filled first. An empty restraint
        /// list always yields false.
        /// </summary>
        public void UpdateIsJacketPiping()
        {
            if (CII_REST_TBLs.Where(r => CII_REST_TBL.IsJacketAnchor(r.REST_NODE, CII_REST_TBLs, CII_EL_TBLs, true)).Count() > 0)
            {
                IsJacketPiping = true;
            }
            else if (CII_REST_TBLs.Where(r => CII_REST_TBL.IsJacketGuide(r.REST_NODE, CII_REST_TBLs, CII_EL_TBLs, true)).Count() > 0)
            {
                IsJacketPiping = true;
            }
            else IsJacketPiping = false;
        }

        /// <summary>
        /// Copies the flag from another report instead of recomputing it from this report's own
        /// restraints.
        /// </summary>
        public void SetJacketPiping(bool masterSReportIsJacketPiping)
        {
            IsJacketPiping = masterSReportIsJacketPiping;
        }

        /// <summary>
        /// Nulls every cached node list so that no stale node set outlives a change to the tables.
        /// </summary>
        public void Reset()
        {
            this.bendNodes = null;

            this.endNodes = null;

            this.rBwithZeroWgtNodes = null;

            this.restNodes = null;

            this.nODES_ContinuedOnly = null;

            this.suppNodes = null;

            this.tieRodNodes = null;

            this.junctionNodes = null;

            this.pipeELNodes = null;

            this.rBNodes = null;
        }

        /// <summary>
        /// Looks up the first category whose `CodeNO` matches and returns its start and end line
        /// indexes. An unknown code gives 0 and 0, which callers read as "section absent".
        /// </summary>
        private void _ReturnRange(int codeNo, ref int sLN, ref int eLN)
        {
            var n = CAESARIICates.Where(x => x.CodeNO == codeNo)
                .FirstOrDefault();
            if (n != null)
            {
                sLN = n.SLN;
                eLN = n.ELN;
            }
            else
            {
                sLN = 0;
                eLN = 0;
            }
        }

        /// <summary>
        /// Accepts a line only when splitting on spaces leaves exactly four tokens, all numeric.
        /// For example, "12 100.5 0 -3" gives node 12, X 100.5, Y 0 and Z -3. When the test fails,
        /// the ref arguments keep their incoming values.
        /// </summary>
        private bool IsCoordinates(string st1, ref int cNode, ref double cX, ref double cY, ref double cZ)
        {
            bool isCoordinates = false;

            // This local shadows the field named `xx`.
            string[] xx = st1.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);


            if (xx.Length == 4)
            {
                if (xx[0].IsNumeric() && xx[1].IsNumeric() && xx[2].IsNumeric() && xx[3].IsNumeric())
                {
                    isCoordinates = true;
                    cNode = Int32.Parse(xx[0]);
                    cX = double.Parse(xx[1]);
                    cY = double.Parse(xx[2]);
                    cZ = double.Parse(xx[3]);
                }
            }
            return isCoordinates;
        }

        /// <summary>
        /// Merges signed terms from `rlCASE` into `lCase`. Each term in `rlCASE` either cancels its
        /// opposite-signed twin already present in `lCase` or is appended to it. For example, with
        /// `lCase` "+[W]-[T1]" and `rlCASE` "+[T1]", the search text is "-[T1]". It is found and
        /// removed, leaving "+[W]".
        /// </summary>
        private string _LoadCaseReplace(string lCase, string rlCASE)
        {
            long k = 0;

            string STR2 = "";
            string STR1 = "";

            string[] j;
            string loadCaseReplace = "";

            loadCaseReplace = lCase;


            // Adding a comma after each closing bracket makes every bracketed term its own split
            // piece. "+[A]-[B]" becomes "+[A],-[B]," and splits into "+[A]", "-[B]" and "".
            STR2 = rlCASE.Replace("]", "],");

            j = STR2.Split(new char[] { ',' });

            k = 0;
            // Runs up to `Length - 2`, which skips the last piece: the text after the final
            // bracket, empty when `rlCASE` ends with "]". When `rlCASE` has no "]", there is only
            // one piece, the loop does not run, and `lCase` comes back unchanged.
            for (; !(k > j.Length - 2); k++)
            {
                // A "+" term is searched for with every "+" in it turned to "-". If that opposite
                // appears anywhere in the result, all its occurrences are removed; otherwise the
                // term is appended.
                if ((j[k]).Left(1) == "+")
                {
                    STR1 = j[k].Replace("+", "-");
                    if (loadCaseReplace.InStr(STR1) != 0)
                    {
                        loadCaseReplace = loadCaseReplace.Replace(STR1, "");

                    }
                    else
                    {
                        loadCaseReplace += j[k];
                    }
                }
                else
                {
                    // Any other term has each "-" turned to "+". A term with no sign therefore
                    // searches for itself: it is removed if present and appended if absent.
                    STR1 = j[k].Replace("-", "+");
                    if (loadCaseReplace.InStr(STR1) != 0)
                    {
                        loadCaseReplace = loadCaseReplace.Replace(STR1, "");
                    }
                    else
                    {
                        loadCaseReplace += j[k];
                    }
                }
            }


            return loadCaseReplace;
        }

        /// <summary>
        /// Appends to the caller's list, without clearing it, every non-zero rigid reference node
        /// and every restraint node of type "LIM". `Union` and `Distinct` remove repeats only among
        /// these new nodes, not against what the list already held.
        /// </summary>
        private void _ReturnGEFNodes(System.Collections.Generic.List<int> gEFNodes)
        {
            gEFNodes.AddRange(CII_RIGID_TBLs.Where(r => r.RIGI_REF_NODE != 0).Select(r => r.RIGI_REF_NODE)
                .Union(CII_REST_TBLs.Where(r => r.REST_TYPE_S2 == "LIM").Select(r => r.REST_NODE))
                .Distinct());
        }

        /// <summary>
        /// Appends three node groups to the caller's list: positive bend and restraint nodes, open
        /// element ends, and nodes where two elements share a reference direction. Only the first
        /// group is de-duplicated, so the list can contain repeats.
        /// </summary>
        private void _ReturnDISNodes(System.Collections.Generic.List<int> dISNodes)
        {
            dISNodes.AddRange(CII_BEND_TBLs.Where(r => r.BEND_NODE1 > 0).Select(r => r.BEND_NODE1)
                    .Union(CII_BEND_TBLs.Where(r => r.BEND_NODE2 > 0).Select(r => r.BEND_NODE2))
                    .Union(CII_BEND_TBLs.Where(r => r.BEND_NODE3 > 0).Select(r => r.BEND_NODE3))
                    .Union(CII_REST_TBLs.Where(r => r.REST_NODE > 0).Select(r => r.REST_NODE))
                    .Distinct());

            // Pairs each element id with its from node and its to node. Anonymous types compare by
            // value, so `Union` collapses an element whose from and to nodes are equal into one
            // pair.
            foreach (var r2 in CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_FROM }).Union(
               CII_EL_TBLs.Select(r => new { r.EL_ID, NODE = r.EL_TO })).Distinct())
            {

                // A node is added when no other element starts from it. Only `EL_FROM` of the
                // other elements is checked, never `EL_TO`.
                var nextEl = (CII_EL_TBLs.Where(r => r.EL_ID != r2.EL_ID && r.EL_FROM == r2.NODE).FirstOrDefault());


                if (nextEl == null)
                    dISNodes.Add(r2.NODE);
            }

            // For every element end, searches the other elements' ends for the same node with
            // exactly equal `EL_REF_VX`, `EL_REF_VY` and `EL_REF_VZ`. A match adds that node once
            // for each element end that finds one.
            foreach (var r3 in CII_EL_TBLs.Select(r => new { r.EL_ID, NODE1 = r.EL_FROM, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ }).Union(
                CII_EL_TBLs.Select(r => new { r.EL_ID, NODE1 = r.EL_TO, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ })))
            {

                var sameDirEl = (CII_EL_TBLs
                    .Select(r => new { r.EL_ID, NODE1 = r.EL_FROM, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ })
                    .Union(CII_EL_TBLs
                    .Select(r => new { r.EL_ID, NODE1 = r.EL_TO, r.EL_REF_VX, r.EL_REF_VY, r.EL_REF_VZ }))
                    .Where(r2 => r2.EL_ID != r3.EL_ID && r2.NODE1 == r3.NODE1 && r2.EL_REF_VX == r3.EL_REF_VX && r2.EL_REF_VY == r3.EL_REF_VY && r2.EL_REF_VZ == r3.EL_REF_VZ)).FirstOrDefault();
                if (sameDirEl != null)
                    dISNodes.Add(r3.NODE1);

            }
        }


        /// <summary>
        /// Rebuilds `C2_TOC_TBLs` from the report's table of contents, which is category 22. It
        /// then writes layout problems into `errMsg`. The first problem found replaces whatever
        /// `errMsg` held, and later ones are appended after a blank line.
        /// </summary>
        public void TableFill_C2_TOC_TBLs(System.Collections.Generic.List<string> textlines, ref string errMsg)
        {
            int sLN = 0, eLN = 0;

            C2_TOC_TBLs.Clear();

            this._ReturnRange(22, ref sLN, ref eLN);

            // A missing section leaves the table cleared and `errMsg` untouched.
            if (sLN == 0) return;

            // Only these five titles are recorded. A line matches when its trimmed text ends with
            // a title, and the first title in list order wins.
            List<string> cOND = new List<string>()
            {
                "Displacements", "Input Echo",  "Restraint Summary Extended",  "Global Element Forces Extended","Stress Summary (Legacy)"
            };

            // Takes lines `sLN` through `eLN` inclusive. With `sLN` 5 and `eLN` 9 that is a count
            // of 5, and a range past the end of `textlines` makes `GetRange` throw.
            List<string> textlines_cond = textlines.GetRange(sLN,
                        eLN - sLN + 1);

            foreach (var r1 in textlines_cond)
            {
                var cont = cOND.Where(r => r1.Trim().EndsWith(r)).FirstOrDefault();

                if (cont != null)
                {
                    // The first token on the line is the page number. For example, "57
                    // Displacements" gives page 57 with content "Displacements"; lines whose first
                    // token is not numeric are skipped.
                    string[] xs = (r1.Trim().Split(new char[] { ' ', '\t' }));

                    if (xs[0].IsNumeric())
                    {
                        C2_TOC_TBLs
                            .Add(new C2_TOC_TBL()
                            {
                                PAGE = xs[0].ToInt32(),
                                CONTENT = cont
                            });
                    }
                }


            }

            if (C2_TOC_TBLs.Count == 0) return;

            var jj = (C2_TOC_TBLs.Where(r => r.CONTENT == "Restraint Summary Extended"));
            // More than one entry for the restraint summary counts as a split section and is
            // reported.
            if (jj.Count() > 1)
            {
                errMsg = string.Format("There are {0} sets of [Restraint Summary Extended].", jj.Count());
                errMsg += "\r\n[Restraint Summary Extended] should NOT be split.";
            }

            // Reduces each title to its lowest and highest page, so the checks below can see
            // whether another section falls between them.
            var grData = (from gr in C2_TOC_TBLs
                          group gr by gr.CONTENT
                    into gr
                          select new
                          {
                              Content = gr.Key,
                              PAGEMin = gr.Min(r => r.PAGE),
                              PAGEMax = gr.Max(r => r.PAGE),
                          }).ToList();

            var r1_3A = grData.Where(r => r.Content == "Displacements").FirstOrDefault();

            if (r1_3A != null)
            {
                // The check is strictly between the first and last page. For example, with
                // "Displacements" on pages 10 and 30 and "Input Echo" on page 20, the message is
                // added, but a section on page 10 or 30 is not counted.
                if (C2_TOC_TBLs.Where(r => r.CONTENT != "Displacements" && r.PAGE > r1_3A.PAGEMin && r.PAGE < r1_3A.PAGEMax).Count() > 0)
                {
                    errMsg += (errMsg != "" ? "\r\n\r\n" : "") + "[Displacements] should be shown in a row.";
                }
            }

            var r1_3B = grData.Where(r => r.Content == "Global Element Forces Extended").FirstOrDefault();

            if (r1_3B != null)
            {
                // Same interleaving check as above, applied to the global element force pages.
                if (C2_TOC_TBLs.Where(r => r.CONTENT != "Global Element Forces Extended" && r.PAGE > r1_3B.PAGEMin && r.PAGE < r1_3B.PAGEMax).Count() > 0)
                {
                    errMsg += (errMsg != "" ? "\r\n\r\n" : "") + "[Global Element Forces Extended] should be shown in a row.";
                }
            }


        }



    }
}

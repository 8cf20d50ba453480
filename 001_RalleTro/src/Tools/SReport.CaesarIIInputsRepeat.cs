/*
 * Reads the echoed piping-model input held in textlines and rebuilds the in-memory report tables:
 * pipe elements, reducers, rigids, bends, SIFs, restraints, hangers, displacements, flanges,
 * equipment limits, allowables, wind, uniform loads, nozzles and node names. The main pass walks
 * one line range. Each "From … To" header closes the pending element, and per-element values carry
 * over to the next element unless a later line replaces them. The section parsers in between raise
 * flags and counters that are stamped onto that element as aux IDs. Later passes read node names
 * and fallback reducer data, then derive direction cosines, fill in placeholder line numbers, and
 * build the connected-node table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;


namespace RalleTro.Tools
{
    public partial class SReport
    {        
        /// <summary>
        /// Fills the instance tables from textlines. errMsg gets text on a bad temperature field,
        /// on a missing input range or on malformed reducer rows. Apart from the early return on a
        /// missing range and the return when no reducer row is found, the method runs to the end,
        /// so callers must check errMsg as well as the tables.
        /// </summary>
        public void TableFill_INPUTS_CAESARII(List<string> textlines, ref string errMsg)
        {
            // ii is the shared cursor for every parser below, and each nested do-while moves it
            // forward. nn is the end of the current range, so ii must not pass nn before
            // textlines[ii + 1] is read.
            int SY, i, ii, ppRangeS;
            // iID is the element counter. The other iID* counters number aux records: iID2
            // displacements, iID3 SIF nodes, iID4 expansion joints, iID5 hanger sections, iID6
            // reducers, iID7 rigids, iID8 bends and iID9 restraint sections.
            int j, NodeFrom, NodeTo, iID, iID2, iID3, iID4, iID5, iID6, iID7, iID8, iID9;
            int iRange, iAux_El, iAux_Flange, iAux_EqNozzLim, iAux_Allow, iAux_Wind, iAux_Unif;
            // Only slots 1 to 9 are used, one per load case T1–T9 and P1–P9; slot 0 stays unused.
            // The arrays are not cleared between elements, so a case missing on a later element
            // keeps the earlier value.
            double[] d = new double[10], p = new double[10];
            double hydro = 0;
            double ElDiam1 = 0, ElDiam2 = 0, ElWall1 = 0, ElWall2 = 0;
            double dx = 0, dy = 0, dz = 0;
            double eXPJ_AxialStiffness = 0, eXPJ_TransStiffness = 0, eXPJ_BendStiffness = 0, eXPJ_TorStiffness = 0, eXPJ_EffectiveDiameter = 0;
            bool reducer = false, rigid = false, bend = false, intersection = false, restraint = false,
                expansionjoint = false, displacement = false, flange = false, equipmen_limit = false, allowable_stress = false,
                wind = false, uniform = false, nozzle = false;
            double corrosion = 0, liningThk = 0, insulationThk = 0;
            double pipeden = 0, insuden = 0, liningden = 0;
            // The rigid unit-weight label is taken from FUNITS once per call. Every rigid record
            // built in this call gets the same label.
            string eLNname = "", SIFs_AddPad_Type = "", fNote, tmp1, tmp2, tmp3, sUnitWeight = FUNITS;
            int mATCODE = 0;
            // These are the area, pipe spec and line-number defaults. SplitShowLineNo overwrites
            // them when a header carries "*". After that the values stay in force for all later
            // elements until another starred header changes them.
            string sL = "_", sV = "_", sLN = "UNKNOWN";
            int min;
            double x1, x2, x3;
            string sKeyword3 = "From ", sKeyword4 = " To ", DirVec, fKey;
            string elDesp, sComp;
            // dir holds the length-unit token and dis holds its multiplier as text. Both are set
            // from the first element header only, so one scale factor applies to every DX/DY/DZ in
            // the file.
            string dis = "", dir = "";
            string sNum;
            string cts = "", s12 = "";
            double rigid_wgt = 0;
            string rigid_C2_type_RP = "";
            int bend_type = 0, bend_node1 = 0, bend_node2 = 0, bend_node3 = 0;
            double bend_r = 0, bend_angle = 0, bend_angle1 = 0, bend_angle2 = 0, bend_angle3 = 0;
            int SYL_Node, SYL_iRange;
            double SYL_Thk_Pad, SYSIFs_I, SYSIFs_O;
            int restraint_ID_SUB, restraint_node, unode = 0, fff, CNT, lFg, iEq;
            // This starts at -1 so the first "Hanger Node =" line makes it 0, the index of the
            // first hanger row. It counts across all HANGERS sections.
            int ii_LHgr = -1;
            int ff = -1, nn = 0;

            // The standard is reset to the default on each call. The material parsing below can
            // switch it, but nothing in this method switches it back.
            EL_PRITERO.GSTD = GSTDs.ANSI;

            // These are the exact section titles. Each section sub-loop stops when the next line
            // equals one of them, and an "Element Name=" note is not extended with such a line.
            List<string> Keywords = new List<string>()
                { "ALLOWABLE STRESSES", "HANGERS", "SIF's & TEE's", "RESTRAINTS", "DISPLACEMENTS", "UNIFORM LOAD",
                "FLANGES", "EQUIPMENT LIMITS", "WIND", "FORCES & MOMENTS", "WRC 297 NOZZLES", "API 650 NOZZLES", "PD 5500 NOZZLES",
                "CUSTOM NOZZLES", "REDUCER" };
            // All output tables are cleared first, so a second call replaces the previous results
            // and does not append to them.
            CII_EL_TBLs.Clear();
            CII_RIGID_TBLs.Clear();
            CII_BEND_TBLs.Clear();
            CII_REST_TBLs.Clear();
            L_HANGERS_TBLs.Clear();
            CII_SIFS_TBLs.Clear();
            CII_REDU_TBLs.Clear();
            REF_NODENAME_TBLs.Clear();
            CII_NODENAME_TBLs.Clear();
            CII_COOR_TBLs.Clear();
            CII_NOZZ_TBLs.Clear();
            CII_DISP_TBLs.Clear();
            CII_EXPJT_TBLs.Clear();
            CII_FLAN_TBLs.Clear();
            CII_EQNL_TBLs.Clear();
            CII_ALLO_TBLs.Clear();
            CII_WIND_TBLs.Clear();
            CII_UNIF_TBLs.Clear();
            REST_NOTE_TBLs.Clear();

            // Element Sizes 및 Material Numbers 자료 받아 저장하기
            _ReturnRange(13, ref ff, ref nn);
            // The cursor starts one line before the range because the loop's first statement is
            // ii++. The first line read is therefore ff.
            ii = ff - 1;
            NodeFrom = 0; NodeTo = 0;
            iID = 0; iID2 = 0; iID3 = 0; iID4 = 0; iID5 = 0; iID6 = 0; iID7 = 0; iID8 = 0; iID9 = 0;
            iAux_El = 0; iAux_Flange = 0; iAux_EqNozzLim = 0; iAux_Allow = 0; iAux_Wind = 0; iAux_Unif = 0;
            // This check runs after the counters are initialised but before any line is read. If
            // the range is missing (ff == -1), the method returns with every table still empty.
            if (ff == -1) { errMsg = "[Input Echo] to be included."; return; }
            do
            {
                ii++;
                // elDesp keeps the raw header text because the line-number check on "*" below
                // needs it after the pending element has been written out.
                elDesp = textlines[ii];

                // A line holding both markers starts a new element. The values gathered since the
                // previous header belong to the previous element, so that element is written out
                // first, and only then does the parser read the new header.
                if (textlines[ii].InStr("FROM ") != 0 && textlines[ii].InStr(" To ") != 0)
                {
                    //++++++ New Section Element ++
                    {
                        // NodeFrom is 0 only before the first header. This keeps the first header
                        // from writing an empty element.
                        if (NodeFrom > 0)
                        {
                            CII_EL_TBLs.Add(new CII_EL_TBL());
                            CII_EL_TBL r1 = CII_EL_TBLs.Last();
                            // The element ID and the sort key both come from the same running
                            // count. Element order in the table therefore matches the order of the
                            // headers in the text.
                            iID++; r1.EL_ID = iID; r1.EL_REF_SORT = iID; 
                            r1.EL_NAME = eLNname;
                            // The note is the text after the "@" in the element name, cut at the
                            // first "(", with semicolons removed. Names without "@" leave EL_NOTE
                            // unset.
                            var l = eLNname.Split2("@");
                            if (l.Count() > 1) r1.EL_NOTE = l[1].Trim().Split2("(")[0].Replace(";", "");
                            r1.EL_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                            r1.EL_REF_LINENO = sLN; r1.EL_REF_AREA = sL; r1.EL_REF_PIPESPEC = sV;
                            r1.EL_FROM = NodeFrom; r1.EL_TO = NodeTo;
                            r1.EL_DX = dx; r1.EL_DY = dy; r1.EL_DZ = dz;
                            // The stored OD is the parsed diameter times LENGTH_CONVF divided by
                            // DIAMETER_CONVF, rounded to 4 decimals. The same expression is used
                            // for reducer diameters, so the two stay comparable.
                            r1.EL_OD = (ElDiam1 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                            // The OD is looked up as a nominal size. If no nominal size is found,
                            // "-1" is passed to PSize instead of an empty string. The resulting
                            // size text is also reused for the rigid record below.
                            sNum = ElDiam1.NPSFROMOD(INPUT_UNITS_TBL.DIAMETER);
                            if (sNum == "") { cts = "-1"; } else { cts = sNum; };
                            s12 = cts.PSize();
                            r1.EL_REF_PSIZE = s12;
                            r1.EL_THK = ElWall1;
                            r1.EL_LINERTHK = liningThk;
                            r1.EL_INSULTHK = insulationThk;
                            r1.EL_CA = corrosion;
                            r1.EL_FD = pipeden;
                            r1.EL_LINERD = liningden;
                            r1.EL_INSULD = insuden;
                            r1.EL_MATCODE = mATCODE;
                            r1.EL_T1 = d[1]; r1.EL_T2 = d[2]; r1.EL_T3 = d[3]; r1.EL_T4 = d[4]; r1.EL_T5 = d[5];
                            r1.EL_T6 = d[6]; r1.EL_T7 = d[7]; r1.EL_T8 = d[8]; r1.EL_T9 = d[9];
                            r1.EL_P1 = p[1]; r1.EL_P2 = p[2]; r1.EL_P3 = p[3]; r1.EL_P4 = p[4]; r1.EL_P5 = p[5];
                            r1.EL_P6 = p[6]; r1.EL_P7 = p[7]; r1.EL_P8 = p[8]; r1.EL_P9 = p[9];
                            r1.EL_HP = hydro;

                            // Reducer, rigid, bend and expansion-joint counters grow only here,
                            // when the element is written. Each flagged element therefore gets a
                            // new sequential aux ID that matches the ID of the record created
                            // alongside it.
                            if (reducer)
                            {
                                iID6++;
                                r1.EL_REDAUX = iID6;

                                CII_REDU_TBLs.Add(new CII_REDU_TBL());
                                CII_REDU_TBL d1 = CII_REDU_TBLs.Last();
                                d1.REDU_ID = iID6;
                                d1.REDU_DIA2 = (ElDiam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                                d1.REDU_THK2 = ElWall2;
                                d1.REDU_REF_DIA1 = (ElDiam1 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                                d1.REDU_REF_THK1 = ElWall1;
                                d1.REDU_REF_FROM = NodeFrom;
                                d1.REDU_REF_TO = NodeTo;
                            }
                            else
                            {
                                r1.EL_REDAUX = 0;
                            }

                            if (rigid)
                            {
                                iID7++;                            
                                r1.EL_RBAUX = iID7;

                                CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                                CII_RIGID_TBL d2 = CII_RIGID_TBLs.Last();
                                d2.RIGI_ID = iID7;
                                d2.RIGI_WGT = rigid_wgt;
                                d2.RIGI_C2_TYPE_RP = rigid_C2_type_RP;
                                d2.RIGI_REF_PSIZE = s12;
                                d2.RIGI_REF_CLASS = "na";
                                d2.Set_RBData_Per_EL_NAME(eLNname, rigid_C2_type_RP);
                                // The rigid length is the Euclidean length of the element vector.
                                // For example, DX=3, DY=4, DZ=0 gives sqrt(9+16+0)=5.
                                r1.EL_REF_RBL = Math.Pow((Math.Pow(dx, 2) + Math.Pow(dy, 2) + Math.Pow(dz, 2)), 0.5);
                                d2.RIGI_UNIT_WEIGHT = sUnitWeight;
                            }
                            else
                            {
                                r1.EL_RBAUX = 0;
                            }

                            if (bend)
                            {
                                iID8++;
                                r1.EL_BENDAUX = iID8;

                                CII_BEND_TBLs.Add(new CII_BEND_TBL());
                                CII_BEND_TBL d3 = CII_BEND_TBLs.Last();
                                // The node and angle values were parsed from the element's BEND
                                // block. BEND_REF_NODE ties the bend to the element's To node.
                                d3.BEND_TYPE = bend_type;
                                d3.BEND_NODE1 = bend_node1; d3.BEND_ANG1 = bend_angle1;
                                d3.BEND_NODE2 = bend_node2; d3.BEND_ANG2 = bend_angle2;
                                d3.BEND_NODE3 = bend_node3; d3.BEND_ANG3 = bend_angle3;
                                d3.BEND_REF_NODE = NodeTo;
                                d3.BEND_ID = iID8;
                                d3.BEND_R = bend_r;
                                d3.BEND_DEG = bend_angle;
                            }
                            else
                            {
                                r1.EL_BENDAUX = 0;
                            }

                            // The SIF, restraint, displacement, flange, equipment-limit,
                            // allowable, wind, uniform and nozzle counters were already advanced
                            // when their section was read. Here the element only takes the current
                            // counter value, which is the ID of the latest record or section of
                            // that kind.
                            if (intersection)
                            {
                                r1.EL_INTERSAUX = iID3;
                            }
                            else { r1.EL_INTERSAUX = 0; }

                            if (restraint)
                            {
                                r1.EL_RESAUX = iID9;
                            }
                            else { r1.EL_RESAUX = 0; }

                            if (equipmen_limit) r1.EL_EQNLAUX = iAux_EqNozzLim;
                            else r1.EL_EQNLAUX = 0;

                            if (allowable_stress) r1.EL_ALLOWAUX = iAux_Allow;
                            else r1.EL_ALLOWAUX = 0;

                            if (wind) r1.EL_WINAUX = iAux_Wind;
                            else r1.EL_WINAUX = 0;

                            if (uniform) r1.EL_UNIAUX = iAux_Unif;
                            else r1.EL_UNIAUX = 0;

                            if (nozzle) r1.EL_NOZZAUX = iAux_El;
                            else r1.EL_NOZZAUX = 0;

                            if (displacement)
                            {
                                r1.EL_DISAUX = iID2;
                            }
                            else { r1.EL_DISAUX = 0; }

                            if (flange) r1.EL_FLGAUX = iAux_Flange;
                            else r1.EL_FLGAUX = 0;

                            // Stiffness values persist until the next "Axial K=" style line
                            // replaces them. A later expansion joint with a missing stiffness line
                            // reuses the previous joint's value.
                            if (expansionjoint)
                            {
                                iID4++;
                                r1.EL_EJAUX = iID4;

                                CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
                                CII_EXPJT_TBL ex = CII_EXPJT_TBLs.Last();
                                ex.EXPJ_ID = iID4;
                                ex.EXPJ_AX_STIFF = eXPJ_AxialStiffness;
                                ex.EXPJ_TRANS_STIFF = eXPJ_TransStiffness;
                                ex.EXPJ_BEND_STIFF = eXPJ_BendStiffness;
                                ex.EXPJ_TOR_STIFF = eXPJ_TorStiffness;
                                ex.EXPJ_EFF_DIA = eXPJ_EffectiveDiameter;
                            }
                            else
                            {
                                r1.EL_EJAUX = 0;
                            }
                        }
                    }

                    // Flags are per element and must be cleared after the pending element is
                    // written and before the new element's section lines are read. Otherwise an
                    // aux link would leak onto the following element.
                    bend = false; intersection = false; rigid = false; restraint = false; displacement = false; expansionjoint = false;
                    // Only the second diameter and wall are cleared. The primary diameter, wall,
                    // densities, thicknesses, temperatures and pressures carry forward to the next
                    // element.
                    ElDiam2 = 0; ElWall2 = 0;
                    reducer = false; flange = false; equipmen_limit = false; allowable_stress = false; wind = false; uniform = false; nozzle = false;
                    eLNname = "";

                    {
                        // A "*" in the header marks line-number text after the " To " part.
                        // SplitShowLineNo splits the text after the "*" into area, pipe spec and
                        // line number, using the two key flags to decide which parts apply.
                        if (elDesp.Contains("*"))
                        {
                            var l = textlines[ii].Split2(" To ");
                            if (l.Count() > 1)
                                if (l[1].Contains("*"))
                                    CII_EL_TBL.SplitShowLineNo(l[1].Trim().EXTAFTER("*"), IsAreaUsedAsKey, ref sL, IsPipeSpecUsedAsKey, ref sV, ref sLN);
                        }
                        // Both node numbers are parsed strictly with int.Parse. A header whose
                        // text after "From " or " To " is not an integer throws here.
                        NodeFrom = int.Parse(textlines[ii].EXTAFTER("From "));
                        NodeTo = int.Parse(textlines[ii].EXTAFTER(" To "));
                        dx = 0; dy = 0; dz = 0;
                        // The header is cut at the first 'D'. The Right call keeps the last
                        // (length − prefix + 1) characters, so tmp3 starts one character before
                        // that 'D' and runs to the end of the line.
                        var pp = textlines[ii].Split('D');
                        tmp3 = textlines[ii].Right(textlines[ii].Length - pp[0].Length + 1);
                        // This runs only once, on the first header. The last space-separated token
                        // of tmp3 is taken as the unit. For example, "ft" gives multiplier 12, so
                        // DX=2.5 becomes 30, and "m" gives 1000, so DX=1.2 becomes 1200. Any other
                        // token gives 1.
                        if (dir == "")
                        {
                            var lll = tmp3.SplitSpace(1);
                            dir = lll[lll.Length - 1];
                            if (dir == "ft" | dir == "ft.") dis = "12";
                            else if (dir == "m" | dir == "m.") dis = "1000";
                            else dis = "1";
                        }

                        tmp2 = tmp3.EXTAFTER("DX=");
                        if (tmp2 != "")
                        {
                            // The value is parsed as float and then widened. An empty result from
                            // EXTAFTER means the key is absent, and the component then stays 0.
                            dx = float.Parse(tmp2) * double.Parse(dis);
                        }

                        tmp2 = tmp3.EXTAFTER("DY=");
                        if (tmp2 != "")
                        {
                            dy = float.Parse(tmp2) * double.Parse(dis);
                        }

                        tmp2 = tmp3.EXTAFTER("DZ=");
                        if (tmp2 != "")
                        {
                            dz = float.Parse(tmp2) * double.Parse(dis);
                        }

                        // When the header line has no value for a component, the line directly
                        // after the header is tried for that component only.
                        if (dx == 0)
                        {
                            tmp2 = textlines[ii + 1].EXTAFTER("DX=");
                            if (tmp2 != "")
                            {
                                dx = float.Parse(tmp2) * double.Parse(dis);
                            }
                        }
                        if (dy == 0)
                        {
                            tmp2 = textlines[ii + 1].EXTAFTER("DY=");
                            if (tmp2 != "")
                            {
                                dy = float.Parse(tmp2) * double.Parse(dis);
                            }
                        }
                        if (dz == 0)
                        {
                            tmp2 = textlines[ii + 1].EXTAFTER("DZ=");
                            if (tmp2 != "")
                            {
                                dz = float.Parse(tmp2) * double.Parse(dis);
                            }
                        }
                        // If all three components are still zero, lines from the header onward to
                        // the range end are scanned. The scan stops at the first line that yields
                        // any non-zero component, so a truly zero-length element reads to nn
                        // without finding one.
                        if (dx == 0 & dy == 0 & dz == 0)
                        {
                            for (SY = ii; SY < nn; SY++)
                            {
                                tmp2 = textlines[SY].EXTAFTER("DX=");
                                if (tmp2 != "")
                                {
                                    dx = float.Parse(tmp2) * double.Parse(dis);
                                }
                                tmp2 = textlines[SY].EXTAFTER("DY=");
                                if (tmp2 != "")
                                {
                                    dy = float.Parse(tmp2) * double.Parse(dis);
                                }
                                tmp2 = textlines[SY].EXTAFTER("DZ=");
                                if (tmp2 != "")
                                {
                                    dz = float.Parse(tmp2) * double.Parse(dis);
                                }
                                if ((dx != 0 | dy != 0) | dz != 0) break;
                            }
                        }
                    }
                }

                // Only an exact "PIPE" or "GENERAL" line sets this type. In the 5.00/5.20 format
                // it decides whether "Insul=" is read as a thickness or as a density.
                if (textlines[ii] == "PIPE")
                {
                    SIFs_AddPad_Type = "PIPE";
                }

                if (textlines[ii] == "GENERAL")
                {
                    SIFs_AddPad_Type = "GENERAL";
                }

                // The element name may wrap onto the next line. The next line is appended unless
                // it is a divider, a known data line or a section keyword. The name is the text
                // after the last "Element Name=".
                if (textlines[ii].Contains("Element Name="))
                {
                    fNote = textlines[ii];
                    if (!textlines[ii + 1].StartsWith("--------------------------------------") &&
                        !textlines[ii + 1].StartsWith("GENERAL") &&
                        !textlines[ii + 1].StartsWith("RIGID  Weight=") &&
                        !textlines[ii + 1].StartsWith("PHyd=") &&
                        !textlines[ii + 1].StartsWith("Insul Thk=") &&
                        !textlines[ii + 1].Contains("BEND at ") &&
                        !textlines[ii + 1].StartsWith("E= ") &&
                        !Keywords.Contains(textlines[ii + 1]))
                    {
                        fNote += textlines[ii + 1];
                    };
                    eLNname = fNote.Split2("Element Name=").Last();
                }

                // "Eff Dia=" also contains "Dia=", so such lines are excluded here. They feed the
                // expansion-joint effective diameter instead.
                if (textlines[ii].InStr("Dia=") != 0 & textlines[ii].InStr("Eff Dia=") == 0)
                {
                    ElDiam1 = float.Parse(textlines[ii].EXTAFTER("Dia="));
                }
                if (textlines[ii].InStr("Wall=") != 0)
                {
                    ElWall1 = textlines[ii].EXTAFTER("Wall=").ToDouble();
                }

                if (textlines[ii].InStr("Diam2=") != 0)
                {
                    ElDiam2 = textlines[ii].EXTAFTER("Diam2=").ToDouble();
                }
                if (textlines[ii].InStr("Wall2=") != 0)
                {
                    ElWall2 = textlines[ii].EXTAFTER("Wall2=").ToDouble();
                }

                if (textlines[ii].Contains("Refract. Thk="))
                {
                    liningThk = textlines[ii].EXTAFTER("Refract. Thk=").ToDouble();
                }

                if (textlines[ii].Contains("Refract. Den="))
                {
                    liningden = float.Parse(textlines[ii].EXTAFTER("Refract. Den="));
                }

                // The two listed program versions use short labels. The "Fluid=" and "Insul="
                // branches below depend on the same version test, and every other version reads
                // the "… Den="/"Insul Thk=" labels.
                if (PGMVer == "5.00" | PGMVer == "5.20")
                {
                    if (textlines[ii].InStr("Insul=") != 0)
                    {
                        // With the PIPE type the value is the insulation thickness; with any other
                        // type it is the insulation density. Each value is kept until the next
                        // such line.
                        if (SIFs_AddPad_Type == "PIPE")
                        {
                            insulationThk = float.Parse(textlines[ii].EXTAFTER("Insul="));
                        }
                        else { insuden = float.Parse(textlines[ii].EXTAFTER("Insul=")); }
                    }
                }

                else
                {
                    if (textlines[ii].InStr("Insul Thk=") != 0)
                    {
                        insulationThk = float.Parse(textlines[ii].EXTAFTER("Insul Thk="));
                    }
                    if (textlines[ii].InStr("Insul Den=") != 0)
                    {
                        insuden = float.Parse(textlines[ii].EXTAFTER("Insul Den="));
                    }
                }

                if (textlines[ii].InStr("Cor=") != 0)
                {
                    corrosion = float.Parse(textlines[ii].EXTAFTER("Cor="));
                }

                // The keys T1= through T9= are checked on every line. A "-" value means no
                // temperature and stores 0. Any other unparsable value sets errMsg and leaves the
                // slot unchanged, and parsing continues.
                for (i = 1; i < 10; i++)
                {
                    if (textlines[ii].InStr("T" + i.ToString() + "=") != 0)
                    {
                        try
                        {
                            d[i] = float.Parse(textlines[ii].EXTAFTER("T" + i.ToString() + "="));
                        }
                        catch
                        {
                            tmp1 = textlines[ii].EXTAFTER("T" + i.ToString() + "=");
                            if (tmp1 == "-") { d[i] = 0; }
                            else { errMsg = "Unexpected error occured during reading temperature data."; };
                        }
                    }
                }
                // A non-numeric pressure is stored as -1 instead of raising an error. The
                // hydro-test pressure below uses the same rule.
                for (i = 1; i < 10; i++)
                {
                    if (textlines[ii].InStr("P" + i.ToString() + "=") != 0)
                    {
                        tmp3 = textlines[ii].EXTAFTER("P" + i.ToString() + "=");
                        if (tmp3.IsNumeric())
                        { p[i] = float.Parse(tmp3); }
                        else
                        { p[i] = -1; }
                    }
                }

                if (textlines[ii].InStr("PHyd=") != 0)
                {
                    tmp3 = textlines[ii].EXTAFTER("PHyd=");
                    if (tmp3.IsNumeric())
                    { hydro = float.Parse(textlines[ii].EXTAFTER("PHyd=")); }
                    else
                    { hydro = -1; }
                }

                if (PGMVer == "5.00" | PGMVer == "5.20")
                {
                    if (textlines[ii].InStr("Fluid=") != 0)
                    {
                        pipeden = float.Parse(textlines[ii].EXTAFTER("Fluid="));
                    }
                }
                else
                {
                    if (textlines[ii].InStr("Fluid Den=") != 0)
                    {
                        pipeden = float.Parse(textlines[ii].EXTAFTER("Fluid Den="));
                    }
                }

                // The component text is whatever lies between ")" and "E=", and "N/A" is used when
                // it is empty. The number in "Mat= (…)" becomes the material code, and a
                // non-numeric code gives 0.
                if (textlines[ii].InStr("Mat=") != 0)
                {
                    sComp = textlines[ii].EXTBETWEEN(")", "E=");
                    if (sComp == "") { sComp = "N/A"; };
                    tmp1 = textlines[ii].EXTBETWEEN("Mat= (", ")");
                    if (tmp1.IsNumeric()) mATCODE = tmp1.ToInt32();
                    else mATCODE = 0;

                    // Once the standard is JIS, the check is skipped for the rest of the call. A
                    // material code above 600 switches to JIS when its text names JIS.
                    if (EL_PRITERO.GSTD != GSTDs.JIS)
                    {
                        if (mATCODE > 600)
                        {
                            if (sComp.Contains("JIS"))
                            {
                                EL_PRITERO.GSTD = GSTDs.JIS;
                            }
                        }

                        // For one licensed company value, codes above 600 also switch to JIS when
                        // the component text names one of the four listed grades, even without the
                        // word JIS.
                        if (MyLicense.Company == Companies.SELTATOR)
                        {
                            if (mATCODE > 600 && (sComp.Contains("STPG370") || sComp.Contains("STPY400") || sComp.Contains("SUS304TP") || sComp.Contains("SUS316LTP")))
                            {
                                EL_PRITERO.GSTD = GSTDs.JIS;
                            }
                        }

                    }

                }

                if (textlines[ii].Trim() == "REDUCER")
                {
                    reducer = true;
                }

                // Two spaces are part of the marker. A non-numeric weight is stored as -999 so the
                // rigid record is still created.
                if (textlines[ii].InStr("RIGID  Weight=") != 0)
                {
                    rigid = true;
                    tmp3 = textlines[ii].EXTAFTER("RIGID  Weight=");
                    if (tmp3.IsNumeric())
                        rigid_wgt = tmp3.ToDouble();
                    else
                        rigid_wgt = -999;
                }

                // "Type=Flange Valve" also contains "Type=Flange", so the valve test comes first
                // and maps it to VALVE. Only the remaining Flange lines map to FLANGE. The type
                // persists and is applied to any later rigid until another Type= line appears.
                if (textlines[ii].Contains("Type=Valve") | textlines[ii].Contains("Type=Flange") | textlines[ii].Contains("Type=Unspecified"))
                {
                    if (textlines[ii].Contains("Type=Flange Valve") | textlines[ii].Contains("Type=Valve"))
                    {
                        rigid_C2_type_RP = "VALVE";
                    }
                    else if (textlines[ii].Contains("Type=Unspecified"))
                    {
                        rigid_C2_type_RP = "UNSPECIFIED";
                    }
                    else
                    {
                        rigid_C2_type_RP = "FLANGE";
                    }
                }

                if (textlines[ii].InStr("EXPANSION JOINT") != 0)
                {
                    expansionjoint = true;
                }

                // Stiffness keys are read only after an EXPANSION JOINT line has set the flag for
                // the current element. Trailing spaces in the keys keep them from matching other
                // labels.
                if (expansionjoint)
                {
                    if (textlines[ii].InStr("Axial K= ") != 0)
                        eXPJ_AxialStiffness = textlines[ii].EXTAFTER("Axial K= ").ToDouble();
                    if (textlines[ii].InStr("Trans K= ") != 0)
                        eXPJ_TransStiffness = textlines[ii].EXTAFTER("Trans K= ").ToDouble();
                    if (textlines[ii].InStr("Bend K= ") != 0)
                        eXPJ_BendStiffness = textlines[ii].EXTAFTER("Bend K= ").ToDouble();
                    if (textlines[ii].InStr("Tors K= ") != 0)
                        eXPJ_TorStiffness = textlines[ii].EXTAFTER("Tors K= ").ToDouble();
                    if (textlines[ii].InStr("Eff Dia=") != 0)
                        eXPJ_EffectiveDiameter = textlines[ii].EXTAFTER("Eff Dia=").ToDouble();  
                }

                // Section Data 중 BEND 부분 Data
                if (textlines[ii].InStr("BEND at ") != 0)
                {
                    // Bend nodes and angles are cleared for each bend block, but bend_r and
                    // bend_type are overwritten rather than cleared. A bend block with no radius
                    // line keeps the previous radius.
                    bend = true;
                    bend_node1 = 0; bend_node2 = 0; bend_node3 = 0;
                    bend_angle = 0;
                    bend_angle1 = 0; bend_angle2 = 0; bend_angle3 = 0;
                    tmp1 = "";
                    tmp2 = "";
                    if (textlines[ii].StartsWith("SINGLE FLANGED BEND at ")) bend_type = 1;
                    else if (textlines[ii].StartsWith("DOUBLE FLANGED BEND at ")) bend_type = 2;
                    else bend_type = 0;


                    // The cursor skips ahead until the next line carries "Radius=". This loop has
                    // no range limit, so a bend block must contain that label.
                    while (textlines[ii + 1].InStr("Radius=") == 0) { ii++; }

                    // Starting at the radius line, every following line that has "Angle/Node" is
                    // joined with spaces into tmp1. All bend fields are then read from that single
                    // string.
                    do
                    {
                        ii++;
                        tmp1 += textlines[ii] + " ";

                    } while (textlines[ii + 1].InStr("Angle/Node") != 0);

                    // One more line is joined when the next line is a bare number, a Seam/Wl
                    // Factor line, or numeric text in front of "User K-factor=". This captures a
                    // wrapped node number.
                    if (textlines[ii + 1].IsNumeric())
                    {
                        ii++; tmp1 += textlines[ii];
                    }
                    else if (textlines[ii + 1].Contains("Seam= ") & textlines[ii + 1].Contains("Wl Factor= "))
                    {
                        ii++; tmp1 += textlines[ii];
                    }
                    else if (textlines[ii + 1].InStr("User K-factor=") > 0)
                    {
                        tmp2 = textlines[ii + 1].Split2("User K-factor=")[0];
                        if (tmp2.IsNumeric())
                        {
                            ii++; tmp1 += tmp2;
                        }
                    }

                    if (tmp1.Contains("Radius= "))
                    {
                        bend_r = tmp1.EXTAFTER("Radius= ").ToDouble();
                    }
                    if (tmp1.Contains("Bend Angle= "))
                    {
                        bend_angle = tmp1.EXTAFTER("Bend Angle= ").ToDouble();
                    }

                    if (tmp1.Contains("Angle/Node @1= "))
                    {
                        bend_angle1 = tmp1.EXTAFTER("Angle/Node @1= ").ToDouble();
                        tmp2 = tmp1.Split2("Angle/Node @1= ")[1].Trim();
                        // The node is the token between the first two spaces after the angle. For
                        // example, "45.0 1234 …" gives angle 45 and node 1234.
                        bend_node1 = tmp2.EXTBETWEEN(" ", " ").ToInt32();
                        // When the total angle is about twice this node's angle (ratio within 0.05
                        // of 2), the angle is replaced by -2.0202. For example, a 90 bend with 45
                        // at @1 gives 90/45=2, so bend_angle1 becomes -2.0202. Nodes @2 and @3
                        // follow the same rule.
                        if (bend_angle > 0 & bend_angle1 > 0 & Math.Abs( bend_angle/ bend_angle1 - 2 ) < 0.05)
                        {
                            bend_angle1 = -2.0202;
                        }

                    }
                    if (tmp1.Contains("Angle/Node @2= "))
                    {
                        bend_angle2 = tmp1.EXTAFTER("Angle/Node @2= ").ToDouble();
                        tmp2 = tmp1.Split2("Angle/Node @2= ")[1].Trim();
                        bend_node2 = tmp2.EXTBETWEEN(" ", " ").ToInt32();
                        if (bend_angle > 0 & bend_angle2 > 0 & Math.Abs(bend_angle / bend_angle2 - 2) < 0.05)
                        {
                            bend_angle2 = -2.0202;
                        }
                    }

                    if (tmp1.Contains("Angle/Node @3= "))
                    {
                        bend_angle3 = tmp1.EXTAFTER("Angle/Node @3= ").ToDouble();
                        tmp2 = tmp1.Split2("Angle/Node @3= ")[1].Trim();
                        bend_node3 = tmp2.EXTBETWEEN(" ", " ").ToInt32();
                        if (bend_angle > 0 & bend_angle3 > 0 & Math.Abs(bend_angle / bend_angle3 - 2) < 0.05)
                        {
                            bend_angle3 = -2.0202;
                        }
                    }
                }

                // Lines are read until the first one containing "Node". The loop ends as soon as
                // SYL_Node is non-zero, so each "SIF's & TEE's" heading yields one SIF record.
                if (textlines[ii].InStr("SIF's & TEE's") != 0)
                {
                    intersection = true;
                    SYL_Node = 0;
                    do
                    {
                        ii++;
                        tmp1 = ""; tmp2 = "";
                        if (textlines[ii].InStr("Node") != 0)
                        {
                            // The second token is the node. Any tokens after it are joined as type
                            // text, and the following line is passed with them to GetTYPECODE. A
                            // line with only the node gives "N/S".
                            var l = textlines[ii].Split2(" ");
                            SYL_Node = int.Parse(l[1]);
                            if (l.Length >= 3)
                            {
                                tmp1 = string.Join(" ", l.Where((r, x) => x > 1).Select(r => r));
                                tmp2 = textlines[ii + 1];
                            }
                            else { tmp1 = "N/S"; }
                        }

                        if (SYL_Node > 0)
                        {
                            iID3++;
                            SYL_iRange = 0;
                            SYL_Thk_Pad = 0;
                            SYSIFs_I = 0;
                            SYSIFs_O = 0;
                            // GetTYPECODE returns the type code and fills the pad thickness and
                            // both SIF factors by reference. Those three values start at 0 so
                            // nothing leaks from the previous node.
                            SYL_iRange = CII_SIFS_TBL.GetTYPECODE(tmp1, tmp2, ref SYL_Thk_Pad, ref SYSIFs_I, ref SYSIFs_O);
                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                            {
                                SIFS_ID = iID3,
                                SIFS_REF_NODE = SYL_Node,
                                SIFS_REF_TYPECODE = SYL_iRange,
                                SIFS_RPAD_THK = SYL_Thk_Pad,
                                SIFS_LN_KEY = 1,
                                SIFS_I = SYSIFs_I,
                                SIFS_O = SYSIFs_O
                            });
                        }
                    } while (SYL_Node == 0);
                }

                // One RESTRAINTS heading is one restraint ID (iID9). Each node line inside it
                // becomes a row under that ID with a running sub-ID starting at 1.
                if (textlines[ii].InStr("RESTRAINTS") != 0)
                {
                    restraint = true;
                    iID9++;
                    restraint_ID_SUB = 0;
                    // Like the other section loops, this one continues while the cursor is before
                    // nn, the next line is not an element header ("From " at position 1 together
                    // with " To "), and the next line is not a section keyword.
                    do
                    {
                        ii++;
                        // Lines mentioning "Nozzle Node" belong to other data and are skipped,
                        // even though they contain "Node".
                        if (textlines[ii].IndexOf("Node") != -1 && textlines[ii].IndexOf("Nozzle Node") == -1)
                        {
                            //33100                  +Y  Guide    Gap=  0.00637 m.     0.000 N.     0.000 N.      0.000 N.
                            //33200         CNode 33199 - Y    Restrt            1838. N.     0.000 N.      0.000 N.
                            //9200         CNode-7301  +Y    Restrt            1838. N.     0.000 N.      0.000 N.
                            //13301        +Z    Restrt            1759. N.     0.000 N.      0.000 N.
                            //14900          +Z    Anchor          2248. N. 2144453. N.      0.000 N.
                            //4210               @ (      0.000      -1.000       0.000)

                            restraint_node = int.Parse(textlines[ii].Replace("CNode", "-").EXTAFTER("Node"));

                            CII_REST_TBLs.Add(new CII_REST_TBL());
                            CII_REST_TBL l = CII_REST_TBLs.Last();
                            restraint_ID_SUB++;
                            l.REST_ID = iID9;
                            l.REST_ID_SUB = restraint_ID_SUB;
                            l.REST_NODE = restraint_node;

                            // With no CNode the connected node is 0. Rows with 0 are left out of
                            // the connected-node table built at the end.
                            tmp1 = textlines[ii].EXTAFTER("CNode");
                            if (tmp1 == "") { l.REST_CNODE = 0; }
                            else { l.REST_CNODE = tmp1.ToInt32(); }

                            tmp1 = textlines[ii].EXTAFTER("Mu =");
                            if (tmp1 == "")
                                l.REST_MU = 0;
                            else 
                                l.REST_MU = tmp1.ToDouble();

                            // The tag may sit on the restraint line or on the next line, and the
                            // same line is checked first. The tag is everything after "Tag = ".
                            if (textlines[ii].InStr("Tag = ") > 0)
                            {
                                var sp = textlines[ii].Split2("Tag = ");
                                if (sp.Length > 1)
                                {
                                    l.REST_TAG = sp[1];
                                }
                            }
                            else if (textlines[ii + 1].InStr("Tag = ") > 0)
                            {
                                var sp = textlines[ii + 1].Split(new String[] { "Tag = " }, StringSplitOptions.None);
                                if (sp.Length > 1)
                                {
                                    l.REST_TAG = sp[1];
                                }
                            }

                            tmp1 = textlines[ii].EXTAFTER("Gap=");
                            if (tmp1 == "")
                                l.REST_GAP = 0;
                            else
                                l.REST_GAP = tmp1.ToDouble();

                            // The third space-separated token is passed to GetC2RestType to get
                            // the numeric type. The type picks the yield-force and
                            // direction-vector rules below.
                            var s = textlines[ii].SplitSpace(1);
                            l.REST_TYPE_S = s[2];
                            l.REST_TYPE = CII_REST_TBL.GetC2RestType(l.REST_TYPE_S);
                            // Stiffness comes from "K=", then from "Kr=", and is 0 if neither is
                            // present. The yield stiffness uses the same fallback with the "Yield"
                            // keys.
                            tmp1 = textlines[ii].EXTAFTER("K=");
                            if (tmp1 == "") tmp1 = textlines[ii].EXTAFTER("Kr=");
                            if (tmp1 == "")
                                l.REST_STIFF = 0;
                            else
                                l.REST_STIFF = tmp1.ToDouble();

                            tmp1 = textlines[ii].EXTAFTER("Yield K=");
                            if (tmp1 == "") tmp1 = textlines[ii].EXTAFTER("Yield Kr=");
                            if (tmp1 == "")
                                l.REST_STIFF2 = 0;
                            else
                                l.REST_STIFF2 = tmp1.ToDouble();

                            tmp1 = textlines[ii].EXTAFTER("Yield Force=");
                            if (tmp1 == "")  // "Yield Force=" not found
                            {
                                // Only types 36–38 search later lines for "Yield Force=". The
                                // search stops at the range end, the next element header or a
                                // section keyword, and the cursor stays on the last line read.
                                // Every other type gets 0.
                                switch (l.REST_TYPE)
                                {
                                    case 36:
                                    case 37:
                                    case 38:
                                        do
                                        {
                                            ii++;
                                            tmp1 = textlines[ii].EXTAFTER("Yield Force=");
                                        } while ( tmp1 == "" & ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                                        if (tmp1 != "")
                                            l.REST_YFORCE = tmp1.ToDouble();
                                        else
                                            l.REST_YFORCE = 0;
                                        break;
                                    default:
                                        l.REST_YFORCE = 0;
                                        break;
                                }
                            }
                            else
                            {
                                l.REST_YFORCE = tmp1.ToDouble();
                            }

                            // The direction vector needs three numbers. When fewer than three
                            // follow "Dir Vec=", the next line is appended and the cursor moves
                            // past it.
                            if (textlines[ii].InStr("Dir Vec=") != 0)
                            {
                                DirVec = textlines[ii].Split(new String[] { "Dir Vec=" }, StringSplitOptions.None)[1];
                                var sDirVec = DirVec.Split2(" ");
                                if (sDirVec.Count() < 3)
                                {
                                    ii++; DirVec = DirVec + " " + textlines[ii];
                                    sDirVec = DirVec.Split2(" ");
                                }
                                l.REST_DIR_X = sDirVec[0].ToDouble();
                                l.REST_DIR_Y = sDirVec[1].ToDouble();
                                l.REST_DIR_Z = sDirVec[2].ToDouble();
                            }                                
                            else
                            {
                                // For types 36–38 the vector may be on the line after the
                                // restraint. If it wraps again, the cursor skips both lines (ii +=
                                // 2).
                                if (l.REST_TYPE >= 36 & l.REST_TYPE <= 38 & textlines[ii + 1].InStr("Dir Vec=") != 0)
                                {
                                    DirVec = textlines[ii + 1].Split(new String[] { "Dir Vec=" }, StringSplitOptions.None)[1];
                                    var sDirVec = DirVec.Split2(" ");
                                    if (sDirVec.Count() < 3)
                                    {
                                        ii += 2; DirVec = DirVec + " " + textlines[ii];
                                        sDirVec = DirVec.Split2(" ");
                                    }
                                    l.REST_DIR_X = sDirVec[0].ToDouble();
                                    l.REST_DIR_Y = sDirVec[1].ToDouble();
                                    l.REST_DIR_Z = sDirVec[2].ToDouble();
                                }
                            }
                        }

                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                // Here the heading must start at position 1. One HANGERS heading is one pointer
                // value (iID5), shared by every hanger row created inside it.
                if (textlines[ii].InStr("HANGERS") == 1)
                {
                    iID5++;
                    do
                    {
                        ii++;

                        // Each "Hanger Node =" line adds a row. Every other key in this loop
                        // writes into the row at ii_LHgr, so a key line that appears before any
                        // node line would index row -1.
                        if (textlines[ii].InStr("Hanger Node =") != 0)
                        {
                            ii_LHgr++;
                            L_HANGERS_TBLs.Add(new L_HANGERS_TBL());
                            L_HANGERS_TBLs[ii_LHgr].STRESSFILE = JOBNAME;
                            L_HANGERS_TBLs[ii_LHgr].UPDATE_TIME = FDate;
                            L_HANGERS_TBLs[ii_LHgr].NODE = int.Parse(textlines[ii].EXTAFTER("Hanger Node ="));
                            L_HANGERS_TBLs[ii_LHgr].HGR_PTR = iID5;
                        }

                        if (textlines[ii].InStr("Hanger Table =") != 0)
                        {
                            var lT = textlines[ii].EXTAFTER("Hanger Table =");
                            L_HANGERS_TBLs[ii_LHgr].HGR_TABLE = lT.ToDouble().ToInt32();
                        }

                        if (textlines[ii].InStr("Hanger Connecting Node =") != 0)
                        {
                            var lCN = textlines[ii].EXTAFTER("Hanger Connecting Node =");
                            L_HANGERS_TBLs[ii_LHgr].CNODE = lCN.ToInt32();
                        }

                        if (textlines[ii].InStr("Available Space =") != 0)
                        {
                            var lAS = textlines[ii].EXTAFTER("Available Space =");
                            // The available space is rounded to whole units when the length unit
                            // is mm and to one decimal otherwise. For example, 152.37 gives 152 in
                            // mm or 152.4 in another unit.
                            if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                            {
                                L_HANGERS_TBLs[ii_LHgr].AVAIL_SPACE = lAS.ToDouble().Round(0);
                            }
                            else
                            {
                                L_HANGERS_TBLs[ii_LHgr].AVAIL_SPACE = lAS.ToDouble().Round(1);
                            }
                        }

                        if (textlines[ii].InStr("Allowed Load Variation =") != 0)
                        {
                            var lLV = textlines[ii].EXTAFTER("Allowed Load Variation =");
                            L_HANGERS_TBLs[ii_LHgr].LOAD_VARI_LMT = (lLV.ToDouble());
                        }

                        if (textlines[ii].InStr("Rigid Supt Criteria = ") != 0)
                        {
                            L_HANGERS_TBLs[ii_LHgr].HGR_RIG = textlines[ii].EXTAFTER("Rigid Supt Criteria = ").ToDouble();
                        }

                        if (textlines[ii].InStr("Max Allowed Travel = ") != 0)
                        {
                            L_HANGERS_TBLs[ii_LHgr].HGR_MXTRAVEL = textlines[ii].EXTAFTER("Max Allowed Travel = ").ToDouble();
                        }

                        if (textlines[ii].InStr("No. Hangers =") != 0)
                        {
                            var lNumHan = textlines[ii].EXTAFTER("No. Hangers =").ToDouble().ToInt32();
                            // A required count of 0 is stored as 1, so each hanger row asks for at
                            // least one hanger.
                            L_HANGERS_TBLs[ii_LHgr].NUMREQ = lNumHan == 0 ? 1 : lNumHan;
                        }

                        if (textlines[ii].InStr("Short Range Flag = ") != 0)
                        {
                            // The short-range flag is stored as an absolute integer, so -1 and 1
                            // both become 1.
                            L_HANGERS_TBLs[ii_LHgr].HGR_SHORT = textlines[ii].EXTAFTER("Short Range Flag = ").ToDouble().ToInt32().Abs();
                        }

                        if (textlines[ii].InStr("User Operating Load = ") != 0)
                        {
                            var lOL = textlines[ii].EXTAFTER("User Operating Load = ");
                            L_HANGERS_TBLs[ii_LHgr].HGR_USEROL = (lOL.ToDouble());
                        }

                        if (textlines[ii].InStr("Mult. Case Design Option = ") != 0)
                        {
                            L_HANGERS_TBLs[ii_LHgr].HGR_IMULTIOPTS = textlines[ii].EXTAFTER("Mult. Case Design Option = ").ToDouble().ToInt32();
                        }

                        if (textlines[ii].InStr("Free Node =") != 0)
                        {
                            var lFN = textlines[ii].EXTAFTER("Free Node =").ToDouble().ToInt32();
                            if (lFN != 0)
                            {
                                // The first non-zero free node fills slot 1 and any later ones
                                // overwrite slot 2.
                                if (L_HANGERS_TBLs[ii_LHgr].HGR_FREEN1 == 0) L_HANGERS_TBLs[ii_LHgr].HGR_FREEN1 = lFN; else L_HANGERS_TBLs[ii_LHgr].HGR_FREEN2 = lFN;
                            }
                        }

                        if (textlines[ii].InStr("Free Code = ") != 0)
                        {
                            L_HANGERS_TBLs[ii_LHgr].HGR_DOF1 = textlines[ii].EXTAFTER("Free Code = ").ToDouble().ToInt32();
                        }

                        if (textlines[ii].InStr("Spring Rate =") != 0)
                        {
                            var lSR = textlines[ii].EXTAFTER("Spring Rate =");
                            L_HANGERS_TBLs[ii_LHgr].SPRING_RATE_USER = (lSR.ToDouble());
                            // The units are taken as the text after "Spring Rate = " followed by
                            // the parsed value. This assumes a single space after "=". The
                            // cold-load units below use the same method.
                            lSR = textlines[ii].EXTAFTER("Spring Rate = " + lSR);
                            L_HANGERS_TBLs[ii_LHgr].SRUNITS = lSR;
                        }

                        if (textlines[ii].InStr("Theoretical Cold Load =") != 0)
                        {
                            var lSR = textlines[ii].EXTAFTER("Theoretical Cold Load =");
                            L_HANGERS_TBLs[ii_LHgr].COLD_LOAD_USER = double.Parse(lSR);
                            lSR = textlines[ii].EXTAFTER("Theoretical Cold Load = " + lSR);
                            L_HANGERS_TBLs[ii_LHgr].FUNITS = lSR;
                        }

                        if (textlines[ii].InStr("Constant Effort Support Load =") != 0)
                        {
                            var lCL = textlines[ii].EXTAFTER("Constant Effort Support Load =");
                            L_HANGERS_TBLs[ii_LHgr].CONST_LOAD_USER = (lCL.ToDouble());
                        }

                        if (textlines[ii].InStr("Tag = ") != 0)
                        {
                            var sp = textlines[ii].Split(new String[] { "Tag = " }, StringSplitOptions.None);
                            if (sp.Any())
                            {
                                L_HANGERS_TBLs[ii_LHgr].HGR_TAG = sp[1].Trim();
                            }
                        }

                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                // One DISPLACEMENTS heading gets one ID (iID2). Each Node line inside it
                // pre-creates ten rows, sub-IDs 0–9, with a line key that runs across all nodes.
                // For example, the second node gets keys 11–20.
                if (textlines[ii].Trim() == "DISPLACEMENTS")
                {
                    displacement = true;
                    iID2++;
                    fff = 0;
                    CNT = 0;
                    do
                    {
                        ii++;
                        if (textlines[ii].Trim().StartsWith("Node"))
                        {
                            unode = textlines[ii].EXTAFTER("Node").ToInt32();
                            fff = 0;
                            for (; fff < 10; fff++)
                            {
                                CNT++;
                                CII_DISP_TBLs.Add(new CII_DISP_TBL()
                                {
                                    DISP_ID = iID2,
                                    DISP_ID_SUB = fff,
                                    DISP_NODE = unode,
                                    DISP_LN_KEY = CNT
                                });
                            }

                        }
                        // Every line in the section, including the Node line itself, is handed to
                        // TableFill with the current node. unode persists from earlier sections if
                        // a line comes before the first Node line.
                        CII_DISP_TBL.TableFill(CII_DISP_TBLs, unode, textlines[ii]);

                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                if (textlines[ii].Trim() == "FLANGES")
                {
                    // The flag is set again only when a "Location=" line creates a record. A
                    // FLANGES block without one leaves the element unlinked.
                    flange = false;
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();
                        if (tmp1.StartsWith("Location= "))
                        {
                            iAux_Flange++;
                            // The face is 1 for "To", 0 for "From" and 2 for any other location.
                            // Face 2 uses the From node, so only face 1 takes NodeTo.
                            lFg = tmp1.StartsWith("Location= To") ? 1 : tmp1.StartsWith("Location= From") ? 0 : 2;
                            unode = lFg == 1 ? NodeTo : NodeFrom;

                            CII_FLAN_TBLs.Add(new CII_FLAN_TBL()
                            {
                                FLAN_ID = iAux_Flange,
                                FLAN_LN_KEY = 1,
                                FLAN_FACE = lFg,
                                FLAN_NODE = unode,
                                FLAN_BCD = tmp1.EXTAFTER("G/C= ").ToDouble()
                            });

                            // Only "Method= Peq" sets the method to 0 explicitly. The rating table
                            // below is read only while the last record's method is 0.
                            if (tmp1.Contains("Method= Peq")) CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_METHOD = 0;
                            flange = true;
                        }
                        else if (tmp1.StartsWith("Bolt Area= "))
                        {
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_AREA = tmp1.EXTAFTER("Bolt Area= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SYC = tmp1.EXTAFTER("SYC= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY1 = tmp1.EXTAFTER("SY1= ").ToDouble();
                        }
                        else if (tmp1.StartsWith("SY2= "))
                        {
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY2 = tmp1.EXTAFTER("SY2= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY3 = tmp1.EXTAFTER("SY3= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY4 = tmp1.EXTAFTER("SY4= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY5 = tmp1.EXTAFTER("SY5= ").ToDouble();
                        }
                        else if (tmp1.StartsWith("SY6= "))
                        {
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY6 = tmp1.EXTAFTER("SY6= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY7 = tmp1.EXTAFTER("SY7= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY8 = tmp1.EXTAFTER("SY8= ").ToDouble();
                            CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_SY9 = tmp1.EXTAFTER("SY9= ").ToDouble();
                        }

                        if (flange && CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_METHOD == 0)
                        {
                            // The "T/P table" label is removed so the remaining text starts with
                            // the "(n)=" key in the newer layout.
                            tmp1 = tmp1.Replace("T/P table","").Trim(); // For new format

                            if (tmp1.Contains("Class/Grade= ")) CII_FLAN_TBLs.Last<CII_FLAN_TBL>().FLAN_CLASS = tmp1.EXTAFTER("Class/Grade= ");
                            for (ppRangeS = 1; ppRangeS <= 24; ppRangeS++)
                            {                                    
                                // The key is the index right-aligned in two characters. ppRangeS=3
                                // gives "( 3)=" and 12 gives "(12)=". It fills fields
                                // FLAN_T03/FLAN_P03 through FLAN_T24/FLAN_P24 by reflection.
                                fKey = string.Format("({0}{1})=", new string(' ', 2 - ppRangeS.ToString().Length), ppRangeS); // Manual Input Format
                                if (tmp1.Contains(fKey))
                                {
                                    // The temperature follows the key. The pressure follows "-> ".
                                    // When the line starts with the key, the text before the first
                                    // "(" is used; otherwise the text after the key is used.
                                    typeof(CII_FLAN_TBL).GetField("FLAN_T" + ppRangeS.ToString("00")).SetValue(CII_FLAN_TBLs.Last<CII_FLAN_TBL>(), tmp1.EXTAFTER(fKey).ToDouble());
                                    if (tmp1.StartsWith(fKey))
                                        fNote = tmp1.Replace(fKey, "").Split(new char[] { '(' })[0]; // microsoft Excel format
                                    else
                                        fNote = tmp1.Split2(fKey)[1]; // older stress report format
                                    typeof(CII_FLAN_TBL).GetField("FLAN_P" + ppRangeS.ToString("00")).SetValue(CII_FLAN_TBLs.Last<CII_FLAN_TBL>(), fNote.EXTAFTER("-> ").ToDouble());
                                }
                            }
                        }
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                if (textlines[ii].Trim() == "EQUIPMENT LIMITS")
                {
                    equipmen_limit = true;
                    iAux_EqNozzLim++;
                    iEq = 0;
                    do
                    {
                        // The first line of the section gets line key 1 and every later line gets
                        // 4. A nozzle record is created only on "Nozzle Node =" lines, so a
                        // record's key depends on where its node line falls.
                        if (iEq == 0) iEq = 1; else iEq = 4;
                        ii++;
                        tmp1 = textlines[ii].Trim();
                        if (tmp1.StartsWith("Nozzle Node ="))
                        {
                            CII_EQNL_TBLs.Add(new CII_EQNL_TBL()
                            {
                                EQNL_ID = iAux_EqNozzLim,
                                EQNL_LN_KEY = iEq,
                                EQNL_NODE = tmp1.EXTAFTER("Nozzle Node =").ToInt32()
                            });
                        }
                        if (tmp1.Contains("Interact. Mtd= Absolute")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_CATE = 0;
                        if (tmp1.Contains("Interact. Mtd= SRSS")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_CATE = 1;
                        if (tmp1.Contains("Interact. Mtd= Unity Check")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_CATE = 2;
                        if (tmp1.Contains("FA= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_FA = tmp1.EXTAFTER("FA= ").ToDouble();
                        if (tmp1.Contains("FB= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_FB = tmp1.EXTAFTER("FB= ").ToDouble();
                        if (tmp1.Contains("FC= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_FC = tmp1.EXTAFTER("FC= ").ToDouble();
                        if (tmp1.Contains("MA= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_MA = tmp1.EXTAFTER("MA= ").ToDouble();
                        if (tmp1.Contains("MB= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_MB = tmp1.EXTAFTER("MB= ").ToDouble();
                        if (tmp1.Contains("MC= ")) CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_MC = tmp1.EXTAFTER("MC= ").ToDouble();
                        if (tmp1.Contains("Direction Vector= "))
                        {
                            // The vector text after the label is joined with the next trimmed
                            // line, because its components can wrap. ReturnDirVector returns the
                            // three components.
                            ReturnDirVector(tmp1.Split(new String[] { "Direction Vector= " }, StringSplitOptions.None)[1] + " " + textlines[ii+1].Trim(),
                                out x1, out x2, out x3);
                            CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_VX = x1;
                            CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_VY = x2;
                            CII_EQNL_TBLs.Last<CII_EQNL_TBL>().EQNL_VZ = x3;
                        }
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                // min starts at 3 for each line. IsIncludingCodeID can change it by reference and
                // must accept the next line before an allowables record is created.
                min = 3;
                if (textlines[ii].Trim() == "ALLOWABLE STRESSES" && CII_ALLO_TBL.IsIncludingCodeID(textlines[ii + 1].Trim(), ref min))
                {
                    allowable_stress = true;
                    iAux_Allow++;
                    CII_ALLO_TBLs.Add(new CII_ALLO_TBL()
                    {
                        ALLO_ID = iAux_Allow,
                        ALLO_LN_KEY = 1,
                        ALLO_2_6_CODEID = min,
                        ALLO_C2_SOURCE_VER = C2_SOURCE_VER
                    });

                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();
                        if (tmp1.Contains("Sc= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_1_SC = tmp1.EXTAFTER("Sc= ").ToDouble();
                        if (tmp1.Contains("Sh1= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_2_SH1 = tmp1.EXTAFTER("Sh1= ").ToDouble();
                        if (tmp1.Contains("Sh2= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_3_SH2 = tmp1.EXTAFTER("Sh2= ").ToDouble();
                        if (tmp1.Contains("Sh3= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_4_SH3 = tmp1.EXTAFTER("Sh3= ").ToDouble();
                        if (tmp1.Contains("Sh4= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_1_SH4 = tmp1.EXTAFTER("Sh4= ").ToDouble();
                        if (tmp1.Contains("Sh5= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_2_SH5 = tmp1.EXTAFTER("Sh5= ").ToDouble();
                        if (tmp1.Contains("Sh6= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_3_SH6 = tmp1.EXTAFTER("Sh6= ").ToDouble();
                        if (tmp1.Contains("Sh7= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_4_SH7 = tmp1.EXTAFTER("Sh7= ").ToDouble();
                        if (tmp1.Contains("Sh8= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_5_SH8 = tmp1.EXTAFTER("Sh8= ").ToDouble();
                        if (tmp1.Contains("Sh9= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_3_6_SH9 = tmp1.EXTAFTER("Sh9= ").ToDouble();
                        // The "F1= " style keys are tested on every line. A label that merely ends
                        // in such text, for example "RF1= ", would also match.
                        if (tmp1.Contains("F1= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_5_RF1 = tmp1.EXTAFTER("F1= ").ToDouble();
                        if (tmp1.Contains("F2= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_1_6_RF2 = tmp1.EXTAFTER("F2= ").ToDouble();
                        if (tmp1.Contains("F3= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_2_1_RF3 = tmp1.EXTAFTER("F3= ").ToDouble();
                        if (tmp1.Contains("F4= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_1_RF4 = tmp1.EXTAFTER("F4= ").ToDouble();
                        if (tmp1.Contains("F5= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_2_RF5 = tmp1.EXTAFTER("F5= ").ToDouble();
                        if (tmp1.Contains("F6= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_3_RF6 = tmp1.EXTAFTER("F6= ").ToDouble();
                        if (tmp1.Contains("F7= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_4_RF7 = tmp1.EXTAFTER("F7= ").ToDouble();
                        if (tmp1.Contains("F8= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_5_RF8 = tmp1.EXTAFTER("F8= ").ToDouble();
                        if (tmp1.Contains("F9= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_4_6_RF9 = tmp1.EXTAFTER("F9= ").ToDouble();
                        if (tmp1.Contains("Sy= ")) CII_ALLO_TBLs.Last<CII_ALLO_TBL>().ALLO_2_3_SY = tmp1.EXTAFTER("Sy= ").ToDouble();
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                if (textlines[ii].Trim() == "WIND")
                {
                    wind = true;
                    iAux_Wind++;
                    CII_WIND_TBLs.Add(new CII_WIND_TBL()
                    {
                        WIND_ID = iAux_Wind
                    });

                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();
                        if (tmp1.Contains("Wind Shape= "))
                            CII_WIND_TBLs.Last<CII_WIND_TBL>().WIND_SHAPEF = tmp1.EXTAFTER("Wind Shape= ").ToDouble();
                        // This is checked after every line. While the shape factor is still 0, the
                        // category is set to 2, and a later non-zero shape does not reset it.
                        if (CII_WIND_TBLs.Last<CII_WIND_TBL>().WIND_SHAPEF == 0)
                            CII_WIND_TBLs.Last<CII_WIND_TBL>().WIND_CATE = 2;                            
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                if (textlines[ii].Trim() == "UNIFORM LOAD")
                {
                    CII_UNIF_TBL r;
                    Type ctype;
                    uniform = true;
                    iAux_Unif++;
                    CII_UNIF_TBLs.Add(new CII_UNIF_TBL()
                    {
                        UNIF_ID = iAux_Unif,
                        UNIF_LN_KEY = 1
                    });
                    // One uniform-load record per heading. For vectors 1–9, the G-flag, X, Y and Z
                    // fields are named UNIF_GFLAG{i}, UNIF_X{i} and so on, and are set by
                    // reflection.
                    r = CII_UNIF_TBLs.Last();
                    ctype = typeof(CII_UNIF_TBL);
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();
                        for (i = 1; i <= 9; i++)
                        {
                            // Two spaces before "in G-s" are part of the marker. A match sets the
                            // vector's flag to 1.
                            if (tmp1.Contains(string.Format("Vector{0}  in G-s", i)))
                            {
                                ctype.GetField(string.Format("UNIF_GFLAG{0}", i)).SetValue(r, 1);
                            }
                            if (tmp1.Contains(string.Format("X{0} Dir = ", i)))
                            {
                                ctype.GetField(string.Format("UNIF_X{0}", i)).SetValue(r, tmp1.EXTAFTER(string.Format("X{0} Dir = ", i)).ToDouble());
                            }
                            if (tmp1.Contains(string.Format("Y{0} Dir = ", i)))
                            {
                                ctype.GetField(string.Format("UNIF_Y{0}", i)).SetValue(r, tmp1.EXTAFTER(string.Format("Y{0} Dir = ", i)).ToDouble());
                            }
                            if (tmp1.Contains(string.Format("Z{0} Dir = ", i)))
                            {
                                ctype.GetField(string.Format("UNIF_Z{0}", i)).SetValue(r, tmp1.EXTAFTER(string.Format("Z{0} Dir = ", i)).ToDouble());
                            }
                        }
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

                // The four nozzle headings differ only in type code and keys. WRC 297 is 0, API
                // 650 is 1, PD 5500 is 2 and custom is 3. Each heading adds one record with a new
                // iAux_El ID.
                if (textlines[ii].Trim() == "WRC 297 NOZZLES")
                {
                    nozzle = true;
                    iAux_El++;
                    CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL()
                    {
                        NOZZ_ID = iAux_El,
                        NOZZ_TYPE = 0
                    });
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();

                        if (tmp1.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_NODE = tmp1.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_CNODE = tmp1.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_OD = tmp1.EXTAFTER("Nozzle OD = ").ToDouble();
                        if (tmp1.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_THK = tmp1.EXTAFTER("Nozzle Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_OD = tmp1.EXTAFTER("Vessel OD = ").ToDouble();
                        if (tmp1.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_THK = tmp1.EXTAFTER("Vessel Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_08 = tmp1.EXTAFTER("Vessel Pad Thk = ").ToDouble();
                        if (tmp1.Contains("Distance to Support = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_10 = tmp1.EXTAFTER("Distance to Support = ").ToDouble();
                        if (tmp1.Contains("Distance to Opposite Support = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_11 = tmp1.EXTAFTER("Distance to Opposite Support = ").ToDouble();
                        if (tmp1.Contains("Vessel Temp = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_15 = tmp1.EXTAFTER("Vessel Temp = ").ToDouble();
                        if (tmp1.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_16 = tmp1.EXTAFTER("Vessel Mat = ").ToDouble();
                        if (tmp1.Contains("Vessel Dir Vec = "))
                        {
                            // The vessel direction may wrap, so the next line is joined before
                            // parsing. The three values go into NOZZ_12 to NOZZ_14.
                            ReturnDirVector(tmp1.Split(new String[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " " + textlines[ii + 1].Trim(),
                                out x1, out x2, out x3);
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_12 = x1;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_13 = x2;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_14 = x3;
                        }
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }
                if (textlines[ii].Trim() == "API 650 NOZZLES")
                {
                    nozzle = true;
                    iAux_El++;
                    CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL()
                    {
                        NOZZ_ID = iAux_El,
                        NOZZ_TYPE = 1
                    });
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();

                        if (tmp1.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_NODE = tmp1.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Tank Connecting Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_CNODE = tmp1.EXTAFTER("Tank Connecting Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_OD = tmp1.EXTAFTER("Nozzle OD = ").ToDouble();
                        if (tmp1.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_THK = tmp1.EXTAFTER("Nozzle Thk = ").ToDouble();
                        if (tmp1.Contains("Tank OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_OD = tmp1.EXTAFTER("Tank OD = ").ToDouble();
                        if (tmp1.Contains("Tank Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_THK = tmp1.EXTAFTER("Tank Thk = ").ToDouble();
                        if (tmp1.Contains("Reinforcing 1/2 = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_09 = tmp1.EXTAFTER("Reinforcing 1/2 = ").ToDouble();
                        if (tmp1.Contains("Nozzle Height = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_10 = tmp1.EXTAFTER("Nozzle Height = ").ToDouble();
                        if (tmp1.Contains("Fluid Height = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_11 = tmp1.EXTAFTER("Fluid Height = ").ToDouble();
                        // In this nozzle type NOZZ_13 and NOZZ_14 hold specific gravity and
                        // expansion coefficient, not the direction components used by the other
                        // nozzle types.
                        if (tmp1.Contains("Fluid Specific Gravity = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_13 = tmp1.EXTAFTER("Fluid Specific Gravity = ").ToDouble();
                        if (tmp1.Contains("Tank Exp. Coef. = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_14 = tmp1.EXTAFTER("Tank Exp. Coef. = ").ToDouble();
                        if (tmp1.Contains("Delta Temperature = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_15 = tmp1.EXTAFTER("Delta Temperature = ").ToDouble();
                        if (tmp1.Contains("Tank Elastic Modulus = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_16 = tmp1.EXTAFTER("Tank Elastic Modulus = ").ToDouble();

                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }
                if (textlines[ii].Trim() == "PD 5500 NOZZLES")
                {
                    nozzle = true;
                    iAux_El++;
                    CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL()
                    {
                        NOZZ_ID = iAux_El,
                        NOZZ_TYPE = 2
                    });
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();

                        if (tmp1.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_NODE = tmp1.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_CNODE = tmp1.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_OD = tmp1.EXTAFTER("Nozzle OD = ").ToDouble();
                        if (tmp1.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_THK = tmp1.EXTAFTER("Nozzle Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_OD = tmp1.EXTAFTER("Vessel OD = ").ToDouble();
                        if (tmp1.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_THK = tmp1.EXTAFTER("Vessel Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_08 = tmp1.EXTAFTER("Vessel Pad Thk = ").ToDouble();
                        if (tmp1.Contains("Distance to Support = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_10 = tmp1.EXTAFTER("Distance to Support = ").ToDouble();
                        if (tmp1.Contains("Distance to Opposite Support = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_11 = tmp1.EXTAFTER("Distance to Opposite Support = ").ToDouble();
                        if (tmp1.Contains("Vessel Temp = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_15 = tmp1.EXTAFTER("Vessel Temp = ").ToDouble();
                        if (tmp1.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_16 = tmp1.EXTAFTER("Vessel Mat = ").ToDouble();
                        if (tmp1.Contains("Vessel Dir Vec = "))
                        {
                            ReturnDirVector(tmp1.Split(new String[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " " + textlines[ii + 1].Trim(),
                                out x1, out x2, out x3);
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_12 = x1;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_13 = x2;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_14 = x3;
                        }
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }
                if (textlines[ii].Trim() == "CUSTOM NOZZLES")
                {
                    nozzle = true;
                    iAux_El++;
                    CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL()
                    {
                        NOZZ_ID = iAux_El,
                        NOZZ_TYPE = 3
                    });
                    do
                    {
                        ii++;
                        tmp1 = textlines[ii].Trim();

                        if (tmp1.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_NODE = tmp1.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_CNODE = tmp1.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
                        if (tmp1.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_OD = tmp1.EXTAFTER("Nozzle OD = ").ToDouble();
                        if (tmp1.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_N_THK = tmp1.EXTAFTER("Nozzle Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_OD = tmp1.EXTAFTER("Vessel OD = ").ToDouble();
                        if (tmp1.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_V_THK = tmp1.EXTAFTER("Vessel Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_08 = tmp1.EXTAFTER("Vessel Pad Thk = ").ToDouble();
                        if (tmp1.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_16 = tmp1.EXTAFTER("Vessel Mat = ").ToDouble();
                        if (tmp1.Contains("Vessel Dir Vec = "))
                        {
                            ReturnDirVector(tmp1.Split(new String[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " " + textlines[ii + 1].Trim(),
                                out x1, out x2, out x3);
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_12 = x1;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_13 = x2;
                            CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_14 = x3;
                        }
                        if (tmp1.Contains("Axial Stiffness = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_19 = tmp1.EXTAFTER("Axial Stiffness = ").ToDouble();
                        if (tmp1.Contains("In-Plane Stiffness = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_20 = tmp1.EXTAFTER("In-Plane Stiffness = ").ToDouble();
                        if (tmp1.Contains("Out-of-Plane Stiffness = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_21 = tmp1.EXTAFTER("Out-of-Plane Stiffness = ").ToDouble();
                        if (tmp1.Contains("Torsional Stiffness = ")) CII_NOZZ_TBLs.Last<CII_NOZZ_TBL>().NOZZ_22 = tmp1.EXTAFTER("Torsional Stiffness = ").ToDouble();
                    } while (ii <= nn - 1 && (textlines[ii + 1].InStr(sKeyword3) != 1 || textlines[ii + 1].InStr(sKeyword4) == 0) && !Keywords.Contains(textlines[ii + 1]));
                }

            } while (ii < nn);

            // Add the last element
            if (NodeFrom > 0)
            {
                // When the loop ends, one element is still pending. This block repeats the
                // write-out done at each header, and a field added there must also be added here
                // or the last element will lack it.
                CII_EL_TBLs.Add(new CII_EL_TBL());
                iID++;
                CII_EL_TBL r1 = CII_EL_TBLs.Last();
                r1.EL_ID = iID;
                r1.EL_REF_SORT = iID;
                r1.EL_NAME = eLNname;
                var l = eLNname.Split2("@");
                if (l.Count() > 1) r1.EL_NOTE = l[1].Trim().Split2("(")[0].Replace(";", "");
                r1.EL_UNIT_L = COOR_UNIT_L.ToString().ToUpper();
                r1.EL_REF_LINENO = sLN; r1.EL_REF_AREA = sL; r1.EL_REF_PIPESPEC = sV;
                r1.EL_FROM = NodeFrom; r1.EL_TO = NodeTo;
                r1.EL_DX = dx; r1.EL_DY = dy; r1.EL_DZ = dz;
                r1.EL_OD = (ElDiam1 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                sNum = ElDiam1.NPSFROMOD(INPUT_UNITS_TBL.DIAMETER);
                if (sNum == "") { cts = "-1"; } else { cts = sNum; };
                s12 = cts.PSize();
                r1.EL_REF_PSIZE = s12;
                r1.EL_THK = ElWall1;
                r1.EL_LINERTHK = liningThk;
                r1.EL_INSULTHK = insulationThk;
                r1.EL_CA = corrosion;
                r1.EL_FD = pipeden;
                r1.EL_LINERD = liningden;
                r1.EL_INSULD = insuden;
                r1.EL_MATCODE = mATCODE;
                r1.EL_T1 = d[1]; r1.EL_T2 = d[2]; r1.EL_T3 = d[3]; r1.EL_T4 = d[4]; r1.EL_T5 = d[5];
                r1.EL_T6 = d[6]; r1.EL_T7 = d[7]; r1.EL_T8 = d[8]; r1.EL_T9 = d[9];
                r1.EL_P1 = p[1]; r1.EL_P2 = p[2]; r1.EL_P3 = p[3]; r1.EL_P4 = p[4]; r1.EL_P5 = p[5];
                r1.EL_P6 = p[6]; r1.EL_P7 = p[7]; r1.EL_P8 = p[8]; r1.EL_P9 = p[9];
                r1.EL_HP = hydro;

                if (reducer)
                {
                    iID6++;
                    r1.EL_REDAUX = iID6;

                    CII_REDU_TBLs.Add(new CII_REDU_TBL());
                    CII_REDU_TBL d1 = CII_REDU_TBLs.Last();
                    d1.REDU_ID = iID6;
                    d1.REDU_DIA2 = (ElDiam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                    d1.REDU_THK2 = ElWall2;
                    d1.REDU_REF_DIA1 = (ElDiam1 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                    d1.REDU_REF_THK1 = ElWall1;
                    d1.REDU_REF_FROM = NodeFrom;
                    d1.REDU_REF_TO = NodeTo;
                }
                else
                {
                    r1.EL_REDAUX = 0;
                }

                if (rigid)
                {
                    iID7++;
                    r1.EL_RBAUX = iID7;

                    CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                    CII_RIGID_TBL d2 = CII_RIGID_TBLs.Last();
                    d2.RIGI_ID = iID7;
                    d2.RIGI_WGT = rigid_wgt;
                    d2.RIGI_C2_TYPE_RP = rigid_C2_type_RP;
                    d2.RIGI_REF_PSIZE = s12;
                    d2.RIGI_REF_CLASS = "na";
                    d2.Set_RBData_Per_EL_NAME(eLNname, rigid_C2_type_RP);
                    r1.EL_REF_RBL = Math.Pow((Math.Pow(dx, 2) + Math.Pow(dy, 2) + Math.Pow(dz, 2)), 0.5);
                    d2.RIGI_UNIT_WEIGHT = sUnitWeight;
                }
                else
                {
                    r1.EL_RBAUX = 0;
                }

                if (bend)
                {
                    iID8++;
                    r1.EL_BENDAUX = iID8;

                    CII_BEND_TBLs.Add(new CII_BEND_TBL());
                    CII_BEND_TBL d3 = CII_BEND_TBLs.Last();
                    d3.BEND_TYPE = bend_type;
                    d3.BEND_NODE1 = bend_node1; d3.BEND_ANG1 = bend_angle1;
                    d3.BEND_NODE2 = bend_node2; d3.BEND_ANG2 = bend_angle2;
                    d3.BEND_NODE3 = bend_node3; d3.BEND_ANG3 = bend_angle3;
                    d3.BEND_REF_NODE = NodeTo;
                    d3.BEND_ID = iID8;
                    d3.BEND_R = bend_r;
                    d3.BEND_DEG = bend_angle;
                }
                else
                {
                    r1.EL_BENDAUX = 0;
                }

                if (intersection)
                {
                    r1.EL_INTERSAUX = iID3;
                }
                else { r1.EL_INTERSAUX = 0; }

                if (restraint)
                {
                    r1.EL_RESAUX = iID9;
                }
                else { r1.EL_RESAUX = 0; }

                if (displacement)
                {
                    r1.EL_DISAUX = iID2;
                }
                else { r1.EL_DISAUX = 0; }

                if (flange) r1.EL_FLGAUX = iAux_Flange;
                else r1.EL_FLGAUX = 0;

                if (equipmen_limit) r1.EL_EQNLAUX = iAux_EqNozzLim;
                else r1.EL_EQNLAUX = 0;

                if (allowable_stress) r1.EL_ALLOWAUX = iAux_Allow;
                else r1.EL_ALLOWAUX = 0;

                if (wind) r1.EL_WINAUX = iAux_Wind;
                else r1.EL_WINAUX = 0;

                if (uniform) r1.EL_UNIAUX = iAux_Unif;
                else r1.EL_UNIAUX = 0;

                if (nozzle) r1.EL_NOZZAUX = iAux_El;
                else r1.EL_NOZZAUX = 0;

                if (expansionjoint)
                {
                    iID4++;
                    r1.EL_EJAUX = iID4;

                    CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
                    CII_EXPJT_TBL ex = CII_EXPJT_TBLs.Last();
                    ex.EXPJ_ID = iID4;
                    ex.EXPJ_AX_STIFF = eXPJ_AxialStiffness;
                    ex.EXPJ_TRANS_STIFF = eXPJ_TransStiffness;
                    ex.EXPJ_BEND_STIFF = eXPJ_BendStiffness;
                    ex.EXPJ_TOR_STIFF = eXPJ_TorStiffness;
                    ex.EXPJ_EFF_DIA = eXPJ_EffectiveDiameter;
                }
            }

            // Node names are read from a second range. If it is missing, the loop breaks on its
            // first pass and no names are added.
            _ReturnRange(132, ref ff, ref nn);
            ii = ff - 1;
            iRange = 0;
            string FnodeStr, TnodeStr;

            do
            {
                ii++;
                if (ff == -1) break;
                if (textlines[ii].InStr("From=") > 0 && textlines[ii].InStr("To=") > 0)
                {
                    // The first two tokens are the From and To node numbers. The name text is
                    // taken between "From=" and "To=" and after "To=" up to "\r", trimmed and
                    // upper-cased.
                    var l = textlines[ii].Split2(" ");
                    NodeFrom = l[0].ToInt32();
                    NodeTo = l[1].ToInt32();

                    FnodeStr = textlines[ii].EXTBETWEEN("From=", "To=").Trim().ToUpper();
                    TnodeStr = textlines[ii].EXTBETWEEN("To=", "\r").Trim().ToUpper();

                    // A row is added when either name is non-empty. Only the first element with
                    // the same node pair is linked through EL_NNAMEAUX.
                    if (FnodeStr != "" || TnodeStr != "")
                    {
                        iRange++;
                        CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL()
                        {
                            NNAM_ID = iRange,
                            NNAM_NODE_FROM = NodeFrom,
                            NNAM_NODE_TO = NodeTo,
                            NNAM_FROM = FnodeStr,
                            NNAM_TO = TnodeStr
                        });

                        var f = CII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == NodeFrom && r.EL_TO == NodeTo);
                        if (f != null) f.EL_NNAMEAUX = iRange;
                    }
                }
            } while (ii < nn);


            // Reference names are built from the node-name rows, and the restraint rows are passed
            // in as well. The restraint table must already be complete at this point.
            if (CII_NODENAME_TBLs.Count > 0)
            {
                REF_NODENAME_TBL.TableFill_from_REF_NODENAME_TBLs(CII_NODENAME_TBLs, REF_NODENAME_TBLs, CII_REST_TBLs);
            }

            // This fallback runs only when no element got a reducer link in the main pass. It
            // reads reducer rows from another range.
            if (CII_EL_TBLs.Where(r => r.EL_REDAUX > 0).Count() == 0)
            {
                // Read reducer data which was not included in Element data for CAESAR II.
                _ReturnRange(161, ref ff, ref nn);
                ii = ff - 1;
                iRange = 0;
                do
                {
                    ii++;
                    // "Diam2= " marks a reducer row. The text before it is left-padded so it is 36
                    // characters long (37 − i spaces plus i − 1 characters). The From node is the
                    // first 6 characters and the To node is read with Mid(18, 6).
                    i = textlines[ii].InStr("Diam2= ");
                    if (i != 0)  // Not 0, but must be 17
                    {
                        iRange++;
                        tmp1 = new String(' ', 37 - i) + textlines[ii].Left(i - 1);
                        // A non-numeric node field sets errMsg and stops this pass. Rows linked
                        // before the stop keep their reducer records.
                        if (tmp1.Left(6).IsNumeric() == false || tmp1.Mid(18, 6).IsNumeric() == false)
                        {
                            errMsg = "Unexpected error occured during reading reducer data.";
                            break;
                        }
                        NodeFrom = tmp1.Left(6).ToInt32();
                        NodeTo = tmp1.Mid(18, 6).ToInt32();
                        ElDiam2 = textlines[ii].EXTAFTER("Diam2= ").ToDouble();
                        tmp1 = textlines[ii].EXTAFTER("Wall2= ");
                        if (tmp1 != "") ElWall2 = tmp1.ToDouble(); else ElWall2 = 0;

                        // Only rows whose node pair matches an existing element are linked. The
                        // element's OD and wall become the first diameter and wall of the reducer.
                        var f = CII_EL_TBLs.Where(r => r.EL_FROM == NodeFrom && r.EL_TO == NodeTo).FirstOrDefault();
                        if (f != null)
                        {
                            f.EL_REDAUX = iRange;
                            CII_REDU_TBLs.Add(new CII_REDU_TBL());
                            CII_REDU_TBL d1 = CII_REDU_TBLs.Last();
                            d1.REDU_ID = iRange;
                            d1.REDU_REF_DIA1 = f.EL_OD;
                            d1.REDU_DIA2 = (ElDiam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                            d1.REDU_THK2 = ElWall2;
                            d1.REDU_REF_DIA1 = f.EL_OD;
                            d1.REDU_REF_THK1 = f.EL_THK;
                            d1.REDU_REF_FROM = f.EL_FROM;
                            d1.REDU_REF_TO = f.EL_TO;
                        }
                    }
                } while (ii < nn);

                // A non-empty errMsg at this point switches to the newer layout. That layout is
                // read backwards from the range end, so the node row that sits above each "Diam2="
                // row is reached after it.
                if(errMsg != "")
                {
                    // New StressCheck format for reducer
                    _ReturnRange(161, ref ff, ref nn);
                    ii = nn + 1;
                    iRange = 0;
                    do
                    {
                        ii--;
                        i = textlines[ii].InStr("Diam2= ");
                        if (i != 0)  // Not 0, but must be 17
                        {
                            ElDiam2 = textlines[ii].EXTAFTER("Diam2= ").ToDouble();
                            tmp1 = textlines[ii].EXTAFTER("Wall2= ");
                            if (tmp1 != "") ElWall2 = tmp1.ToDouble(); else ElWall2 = 0;
                            NodeFrom = 0; NodeTo = 0;
                            do
                            {
                                ii--;
                                // "         13160          13170       6.000 mm      3.00 mm       20.640 mm    5.59 mm"
                                j = textlines[ii].InStr(" ");
                                // This writes back into textlines. It pads the line so its first
                                // space lands at position 12, which aligns the From node in the
                                // first 11 characters and the To node in Mid(39, 10). For example,
                                // a first space at position 6 gets 6 leading spaces.
                                textlines[ii] = new String(' ', 12 - j) + textlines[ii];
                                tmp1 = textlines[ii].Left(11).Trim();
                                tmp2 = textlines[ii].Mid(39, 10).Trim();
                                if (tmp1.IsNumeric() && tmp2.IsNumeric())
                                {
                                    iRange++;
                                    NodeFrom = tmp1.ToInt32();
                                    NodeTo = tmp2.ToInt32();

                                    var f = CII_EL_TBLs.Where(r => r.EL_FROM == NodeFrom && r.EL_TO ==NodeTo).FirstOrDefault();
                                    if (f != null)
                                    {
                                        f.EL_REDAUX = iRange;
                                        CII_REDU_TBLs.Add(new CII_REDU_TBL());
                                        CII_REDU_TBL d1 = CII_REDU_TBLs.Last();
                                        d1.REDU_ID = iRange;
                                        d1.REDU_REF_DIA1 = f.EL_OD;
                                        d1.REDU_DIA2 = (ElDiam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
                                        d1.REDU_THK2 = ElWall2;
                                        d1.REDU_REF_DIA1 = f.EL_OD;
                                        d1.REDU_REF_THK1 = f.EL_THK;
                                        d1.REDU_REF_FROM = f.EL_FROM;
                                        d1.REDU_REF_TO = f.EL_TO;
                                    }
                                }
                            } while (NodeFrom == 0 & NodeTo == 0 & ii > ff);
                        }
                    } while (ii > ff);

                    // If no reducer row is found in either layout, the method returns here with
                    // errMsg still set. The direction, line-number and connected-node steps below
                    // are then skipped.
                    if (iRange == 0) return; // There is no Diam2

                    errMsg = "";
                }
            }

            // Direction cosines are each component divided by the element length, rounded to 3
            // places. For example, DX=3, DY=0, DZ=4 has length 5 and gives 0.6, 0 and 0.8.
            foreach (CII_EL_TBL r1 in CII_EL_TBLs)
            {
                double len = MyFunctions.Len(r1.EL_DX, r1.EL_DY, r1.EL_DZ);
                r1.EL_REF_VX = (r1.EL_DX / len).Round(3);
                r1.EL_REF_VY = (r1.EL_DY / len).Round(3);
                r1.EL_REF_VZ = (r1.EL_DZ / len).Round(3);
            }

            // An element with the placeholder line number "_DUM-DUM" takes its line number and
            // area from the first element of another line that shares any end node with it.
            foreach (CII_EL_TBL r1 in CII_EL_TBLs.Where(r => r.EL_REF_LINENO == "_DUM-DUM").ToList())
            {
                var u = CII_EL_TBLs.Where(r => r.EL_ID != r1.EL_ID && r.EL_REF_LINENO != "_DUM-DUM" && (r.EL_FROM == r1.EL_FROM ||
                    r.EL_FROM == r1.EL_TO || r.EL_TO == r1.EL_FROM || r.EL_TO == r1.EL_TO)).FirstOrDefault();
                if (u != null)
                {
                    r1.EL_REF_LINENO = u.EL_REF_LINENO;
                    r1.EL_REF_AREA = u.EL_REF_AREA;
                }
                else
                {
                    // If no element shares a node, the line data comes from an element whose bend
                    // record lists this element's From node as bend node 1, 2 or 3.
                    var z = (from r in CII_BEND_TBLs.Where(r => r.BEND_NODE1 == r1.EL_FROM || r.BEND_NODE2 == r1.EL_FROM || r.BEND_NODE3 == r1.EL_FROM)
                             join el in CII_EL_TBLs on r.BEND_ID equals el.EL_BENDAUX
                             select new { el.EL_REF_LINENO, el.EL_REF_AREA }).FirstOrDefault();

                    if (z != null)
                    {
                        r1.EL_REF_LINENO = z.EL_REF_LINENO;
                        r1.EL_REF_AREA = z.EL_REF_AREA;
                    }
                }
            }

            // Update ANCHOR CNODE (Node Number with ANCHOR Condition) In Stress Case Selection Dialog
            CNODE_TBLs.Clear();

            // This lists each distinct node/connected-node pair with a connected node above 0. A
            // left join against the pairs of restraint type 1 sets IsAnchor when such a restraint
            // exists for the same pair.
            var kvp = (from r1 in CII_REST_TBLs.Where(r => r.REST_CNODE > 0).Select(r => new { r.REST_NODE, r.REST_CNODE }).Distinct()
                       join r2 in CII_REST_TBLs.Where(r => r.REST_CNODE > 0 & r.REST_TYPE == 1).Select(r => new { r.REST_NODE, r.REST_CNODE }).Distinct() on new { REST_NODE = r1.REST_NODE, REST_CNODE = r1.REST_CNODE } equals new { REST_NODE = r2.REST_NODE, REST_CNODE = r2.REST_CNODE } into r2D
                       from r2 in r2D.DefaultIfEmpty()
                       select new { r1.REST_NODE, r1.REST_CNODE, IsAnchor = r2 != null });
            foreach (var kv in kvp)
            {
                CNODE_TBLs.Add(new CNODE_TBL()
                {
                    NODE = kv.REST_NODE,
                    CNODE = kv.REST_CNODE,
                    ISANCHOR = kv.IsAnchor
                });
            }

            // Both FID fields are reset to -1 on every element and coordinate row.
            foreach(var l in CII_EL_TBLs)
            {
                l.EL_REF_FID = -1;
            }
            foreach (var l in CII_COOR_TBLs)
            {
                l.COOR_FID = -1;
            }

            // This finds rigid records that share a non-empty equipment tag with a vertical rigid
            // element (|VY| > 0.99). The matching element must be horizontal (|VY| < 0.01), must
            // share an end node with the vertical one and must be a different element. Those
            // horizontal rigids have their tag cleared, so only the vertical rigid keeps the tag.
            var T_vwGLOBAL_ENG_RBLs = (from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "")
                                       join r2 in CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VY) > 0.99) on r1.RIGI_ID equals r2.EL_RBAUX
                                       join r3 in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "") on r1.RIGI_ENG_TAGNO equals r3.RIGI_ENG_TAGNO
                                       join r4 in CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VY) < 0.01) on r3.RIGI_ID equals r4.EL_RBAUX
                                       where r2.EL_ID != r4.EL_ID && (r2.EL_FROM == r4.EL_FROM ||
                                          r2.EL_FROM == r4.EL_TO || r2.EL_TO == r4.EL_FROM || r2.EL_TO == r4.EL_TO)
                                       select r3).ToList();
            foreach (var l in T_vwGLOBAL_ENG_RBLs.ToList())
            {
                l.RIGI_ENG_TAGNO = "";
            }
            
            // This runs after the direction cosines and connected nodes are set. The last call
            // then works on the finished element table.
            CII_REST_TBL.Update_Support_Dir_For_SReport(CII_REST_TBLs);

            CII_EL_TBL.Upgrade_CII_EL_TBLforEffectiveNumbers(CII_EL_TBLs);
        }
    }
}

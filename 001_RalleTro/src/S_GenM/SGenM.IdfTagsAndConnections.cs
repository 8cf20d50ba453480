/*
 * Turns a piping component class code and its item description into four values that
 * SplitIntoTagnConn_IDF hands back through ref parameters: a renamed class, a short tag, a
 * connection code and a face code. A large switch on the class code picks the class name, tag and
 * connection. It reads only EL_PRITERO.GSTD, which decides whether some flange names get a _JIS
 * ending. The optional PSV suffix and engineering tag number are then appended to the class name,
 * in that order. Last, the description is normalised into a comma-separated string and scanned for
 * a facing token, which sets the face code.
 */
using System;
using RalleTro.Tools;
using System.Windows;
using Xbim.Ifc;
using Xbim.Ifc4;
using RalleTro.Extensions;
using Xbim.Common;
using System.Windows.Controls;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// Every output is reset first, so a caller's earlier values never leak through.
        /// iTEM_DESCRIPTION must not be null, because Split is called on it unconditionally and
        /// would throw NullReferenceException. For example, "BAFL" with an empty description,
        /// pSVSuffix "A" and eNG_TAGNO "V-101" gives class "BLOCK_ANGLE_FL_A (V-101)", tag "VAL",
        /// connection "F" and face "".
        /// </summary>
        private void SplitIntoTagnConn_IDF(string eL_REF_CLASS, string iTEM_DESCRIPTION, string pSVSuffix, string eNG_TAGNO,
       ref string rB_TAG, ref string rB_CONN, ref string eL_REF_CLASS_NEW, ref string rIGI_REF_FACE)
        {
            // Holds the description after normalisation, so that facing tokens can be found as
            // items bounded by commas.
            string lZ_V;
            int lINT;
            string[] DescStr;

            // The new class starts as the input code, so a code not listed below passes through
            // unchanged. Cases that set no tag or connection leave those outputs empty.
            rB_TAG = "";
            rB_CONN = "";
            eL_REF_CLASS_NEW = eL_REF_CLASS;
            rIGI_REF_FACE = "";
            // Matching is exact and case-sensitive. A null code matches no case and leaves
            // eL_REF_CLASS_NEW null unless a suffix is appended, where string concatenation treats
            // the null as empty.
            switch (eL_REF_CLASS)
            {
                // The new name is built from the Right(2) ending of the code. The inner switch
                // then maps that ending to a connection code. Every relief code shares the tag
                // "PSV".
                case "ARBW": case "ARFL": case "ARSW": case "ARSC": case "RAFL": case "XAFL":
                    eL_REF_CLASS_NEW = "VALVE_RELIEF_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "PSV";
                    // The endings BW, FL, SW and SC map to W, F, S and T. An ending outside these
                    // four would leave rB_CONN empty. The same mapping recurs for angle and
                    // control valves.
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW":
                            rB_CONN = "W";
                            break;
                        case "FL":
                            rB_CONN = "F";
                            break;
                        case "SW":
                            rB_CONN = "S";
                            break;
                        case "SC":
                            rB_CONN = "T";
                            break;
                    }
                    break;
                case "AVBW": case "AVFL": case "AVSW": case "AVSC":
                    eL_REF_CLASS_NEW = "VALVE_ANGLE_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "AVL";
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW":
                            rB_CONN = "W";
                            break;
                        case "FL":
                            rB_CONN = "F";
                            break;
                        case "SW":
                            rB_CONN = "S";
                            break;
                        case "SC":
                            rB_CONN = "T";
                            break;
                    }
                    break;
                case "AXFL":
                    eL_REF_CLASS_NEW = "VALVE_SAFTY_FL";
                    rB_TAG = "PSV";
                    rB_CONN = "F";
                    break;
                case "BAFL":
                    eL_REF_CLASS_NEW = "BLOCK_ANGLE_FL";
                    rB_TAG = "VAL";
                    rB_CONN = "F";
                    break;
                case "BOFL":
                    eL_REF_CLASS_NEW = "BLOCK_OFFSET_FL";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                case "BRFL":
                    eL_REF_CLASS_NEW = "BLOCK_RETURN_FL";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                // Two input codes collapse into one class here, and several other cases do the
                // same. As a result, the input code cannot be recovered from the outputs.
                case "C3FL": case "V3FL":
                    eL_REF_CLASS_NEW = "1/3_3WAY_VALVE_FL";
                    rB_TAG = "3VA";
                    rB_CONN = "F";
                    break;
                case "CABW":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_ANG_BW";
                    rB_TAG = "CNT";
                    rB_CONN = "W";
                    break;
                case "CAFL":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_ANG_FL";
                    rB_TAG = "CNT";
                    rB_CONN = "F";
                    break;
                case "CKBW": case "VCBW":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_BW";
                    rB_TAG = "CHK";
                    rB_CONN = "W";
                    break;
                case "CKFL":  case "VCFL":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_FL";
                    rB_TAG = "CHK";
                    rB_CONN = "F";
                    break;
                case "CKSW": case "VCSW":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_SW";
                    rB_TAG = "CHK";
                    rB_CONN = "S";
                    break;
                case "CVBW": case "CVFL": case "CVSC": case "CVSW":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "CNT";
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW":
                            rB_CONN = "W";
                            break;
                        case "FL":
                            rB_CONN = "F";
                            break;
                        case "SW":
                            rB_CONN = "S";
                            break;
                        case "SC":
                            rB_CONN = "T";
                            break;
                    }
                    break;
                // Filters handle only the BW and FL endings, giving W or F.
                case "FABW": case "FAFL":
                    eL_REF_CLASS_NEW = "FILTER_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "FLT";
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW":
                            rB_CONN = "W";
                            break;
                        case "FL":
                            rB_CONN = "F";
                            break;
                    }
                    break;
                case "FDFL":
                    eL_REF_CLASS_NEW = "MISC_FIREDEPT_CONN";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                case "FLBL":
                    eL_REF_CLASS_NEW = "BLIND_FLG";
                    // When EL_PRITERO.GSTD equals GSTDs.JIS, the flange name gets a _JIS ending,
                    // for example "BLIND_FLG_JIS". The PSV suffix and tag number are added after
                    // that ending.
                    if (EL_PRITERO.GSTD == GSTDs.JIS) { eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS"; }
                    rB_TAG = "BFL";
                    rB_CONN = "F";
                    break;
                case "FLWN": case "FOWN":
                    eL_REF_CLASS_NEW = "FLANGE_WNK";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) { eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS"; }
                    rB_TAG = "FLG";
                    rB_CONN = "W";
                    break;
                case "FLSC":
                    eL_REF_CLASS_NEW = "FLANGE_TH";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) { eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS"; }
                    rB_TAG = "FLG";
                    rB_CONN = "T";
                    break;
                // The slip-on flange takes no _JIS ending and uses the two-letter connection "SO".
                case "FLSO":
                    eL_REF_CLASS_NEW = "FLANGE_SLIPON";
                    rB_TAG = "FLG";
                    rB_CONN = "SO";
                    break;
                case "FLSW":
                    eL_REF_CLASS_NEW = "FLANGE_SW";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) { eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS"; }
                    rB_TAG = "FLG";
                    rB_CONN = "S";
                    break;
                // Both codes give the lap-joint flange name with connection "L".
                case "FLSE": case "FLFL":
                    eL_REF_CLASS_NEW = "FLANGE_LAPJNT";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) { eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS"; }
                    rB_TAG = "FLG";
                    rB_CONN = "L";
                    break;
                case "FTFL":
                    eL_REF_CLASS_NEW = "FLAME_TRAP_FLANGE";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                case "GVFL":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_FL";
                    rB_TAG = "GLB";
                    rB_CONN = "F";
                    break;
                case "KSFL": case "KSBW":
                    eL_REF_CLASS_NEW = "MISC";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                // Instrument codes set only the class and tag, so rB_CONN keeps its empty starting
                // value. The same holds for the NTFL, NCFL, SGFL, SP, SR, S4FL and SVTF/SVYF cases
                // below.
                case "IIFL": case "IIBW": case "IIPL": case "IISC": case "IOFL":
                    eL_REF_CLASS_NEW = "INSTRUMENT";
                    rB_TAG = "MIS";
                    break;
                case "NTFL":
                    eL_REF_CLASS_NEW = "MISC_STRAINER";
                    rB_TAG = "MIS";
                    break;
                case "NCFL":
                    eL_REF_CLASS_NEW = "MISC";
                    rB_TAG = "MIS";
                    break;
                // Orifice plates and spec blinds carry the multi-letter connection codes "OP" and
                // "SB".
                case "OP":
                    eL_REF_CLASS_NEW = "MISC_ORIFICE_PLATE";
                    rB_TAG = "MIS";
                    rB_CONN = "OP";
                    break;
                case "SB": case "SBOP":
                    eL_REF_CLASS_NEW = "MISC_SPEC_BLIND";
                    rB_TAG = "MIS";
                    rB_CONN = "SB";
                    break;
                case "SGFL":
                    eL_REF_CLASS_NEW = "MISC_SIGHT_GLASS";
                    rB_TAG = "MIS";
                    break;
                case "SP":
                    eL_REF_CLASS_NEW = "MISC_SLIP_PLATE";
                    rB_TAG = "MIS";
                    break;
                case "SR":
                    eL_REF_CLASS_NEW = "MISC_SLIP_RING";
                    rB_TAG = "MIS";
                    break;
                case "S4FL":
                    eL_REF_CLASS_NEW = "1/4_4WAY_FLOWMETER_FL";
                    rB_TAG = "MIS";
                    break;
                case "SVTF":  case "SVYF":
                    eL_REF_CLASS_NEW = "VALVE";
                    rB_TAG = "VAL";
                    break;
                case "TIFL": case "TOFL":
                    eL_REF_CLASS_NEW = "STEAM_TRAP_FLANGE";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;
                case "V4FL":
                    eL_REF_CLASS_NEW = "1/4_4WAY_VALVE_FL";
                    rB_TAG = "VA4";
                    rB_CONN = "F";
                    break;
                case "VBBW":
                    eL_REF_CLASS_NEW = "VALVE_BALL_BW";
                    rB_TAG = "BAL";
                    rB_CONN = "W";
                    break;
                // VBCP is the only code that yields connection "C".
                case "VBCP":
                    eL_REF_CLASS_NEW = "VALVE_BALL_CP";
                    rB_TAG = "BAL";
                    rB_CONN = "C";
                    break;
                case "VBFL":
                    eL_REF_CLASS_NEW = "VALVE_BALL_FL";
                    rB_TAG = "BAL";
                    rB_CONN = "F";
                    break;
                case "VBSC":
                    eL_REF_CLASS_NEW = "VALVE_BALL_SC";
                    rB_TAG = "BAL";
                    rB_CONN = "T";
                    break;
                case "VBSW":
                    eL_REF_CLASS_NEW = "VALVE_BALL_SW";
                    rB_TAG = "BAL";
                    rB_CONN = "S";
                    break;
                case "VGBW": case "GOBW": case "GVBW":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_BW";
                    rB_TAG = "GLB";
                    rB_CONN = "W";
                    break;
                case "VDFL":
                    eL_REF_CLASS_NEW = "VALVE_DIAPHRAGM_FL";
                    rB_TAG = "VAL";
                    rB_CONN = "F";
                    break;
                case "VGFL":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_FL";
                    rB_TAG = "GLB";
                    rB_CONN = "F";
                    break;
                case "VGSC": case "GVSC":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_SC";
                    rB_TAG = "GLB";
                    rB_CONN = "T";
                    break;
                case "VGSW": case "GVSW":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_SW";
                    rB_TAG = "GLB";
                    rB_CONN = "S";
                    break;
                case "VKBW":
                    eL_REF_CLASS_NEW = "VALVE_COCK_BW";
                    rB_TAG = "COK";
                    rB_CONN = "W";
                    break;
                case "VKFL":
                    eL_REF_CLASS_NEW = "VALVE_COCK_FL";
                    rB_TAG = "COK";
                    rB_CONN = "F";
                    break;
                case "VKSW":
                    eL_REF_CLASS_NEW = "VALVE_COCK_SW";
                    rB_TAG = "COK";
                    rB_CONN = "S";
                    break;
                case "VNBW":
                    eL_REF_CLASS_NEW = "VALVE_NIDDLE_BW";
                    rB_TAG = "NID";
                    rB_CONN = "W";
                    break;
                case "VNFL":
                    eL_REF_CLASS_NEW = "VALVE_NIDDLE_FL";
                    rB_TAG = "NID";
                    rB_CONN = "F";
                    break;
                case "VNSW":
                    eL_REF_CLASS_NEW = "VALVE_NIDDLE_SW";
                    rB_TAG = "NID";
                    rB_CONN = "S";
                    break;
                case "VPBW":
                    eL_REF_CLASS_NEW = "VALVE_PLUG_BW";
                    rB_TAG = "PLU";
                    rB_CONN = "W";
                    break;
                case "VPFL":
                    eL_REF_CLASS_NEW = "VALVE_PLUG_FL";
                    rB_TAG = "PLU";
                    rB_CONN = "F";
                    break;
                case "VPSW":
                    eL_REF_CLASS_NEW = "VALVE_PLUG_SW";
                    rB_TAG = "PLU";
                    rB_CONN = "S";
                    break;
                case "VSFL":
                    eL_REF_CLASS_NEW = "VALVE_KNIFE_GATE_FL";
                    rB_TAG = "N_GAT";
                    rB_CONN = "F";
                    break;
                case "VTBW":
                    eL_REF_CLASS_NEW = "VALVE_GATE_BW";
                    rB_TAG = "GAT";
                    rB_CONN = "W";
                    break;
                case "VTFL":
                    eL_REF_CLASS_NEW = "VALVE_GATE_FL";
                    rB_TAG = "GAT";
                    rB_CONN = "F";
                    break;
                case "VTSC":
                    eL_REF_CLASS_NEW = "VALVE_GATE_SC";
                    rB_TAG = "GAT";
                    rB_CONN = "T";
                    break;
                case "VTSW":
                    eL_REF_CLASS_NEW = "VALVE_GATE_SW";
                    rB_TAG = "GAT";
                    rB_CONN = "S";
                    break;
                // The generic valve codes VVBW, VVFL, VVSW and VVSC choose the valve kind from the
                // description text. A match on "GATE VALVE" is tested first, then "GLOBE VALVE";
                // otherwise the valve is basic. A description containing both phrases therefore
                // becomes a gate valve. Each test treats an InStr result of 0 as no match.
                case "VVBW":
                    if (iTEM_DESCRIPTION.InStr("GATE VALVE") != 0)
                    {
                        rB_TAG = "GAT";
                        eL_REF_CLASS_NEW = "VALVE_GATE_BW";
                    }
                    else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") != 0)
                    {
                        rB_TAG = "GLB";
                        eL_REF_CLASS_NEW = "VALVE_GLOBE_BW";
                    }
                    else
                    {
                        rB_TAG = "VAL";
                        eL_REF_CLASS_NEW = "VALVE_BASIC_BW";
                    }
                    // The connection depends only on the code, not on which branch above was
                    // taken.
                    rB_CONN = "W";
                    break;
                case "VVFL":
                    // For VVFL the shorter phrase "GATE VA FLGD" also counts as a gate valve.
                    if (iTEM_DESCRIPTION.InStr("GATE VALVE") != 0 || iTEM_DESCRIPTION.InStr("GATE VA FLGD") != 0)
                    {
                        rB_TAG = "GAT";
                        eL_REF_CLASS_NEW = "VALVE_GATE_FL";
                    }
                    else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") != 0)
                    {
                        rB_TAG = "GLB";
                        eL_REF_CLASS_NEW = "VALVE_GLOBE_FL";
                    }
                    else
                    {
                        rB_TAG = "VAL";
                        eL_REF_CLASS_NEW = "VALVE_BASIC_FL";
                    }
                    rB_CONN = "F";
                    break;
                case "VVSW":
                    // For VVSW the alternative gate phrase is "GATE VA FEML".
                    if (iTEM_DESCRIPTION.InStr("GATE VALVE") != 0 || iTEM_DESCRIPTION.InStr("GATE VA FEML") != 0)
                    {
                        rB_TAG = "GAT";
                        eL_REF_CLASS_NEW = "VALVE_GATE_SW";
                    }
                    else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") != 0)
                    {
                        rB_TAG = "GLB";
                        eL_REF_CLASS_NEW = "VALVE_GLOBE_SW";
                    }
                    else
                    {
                        rB_TAG = "VAL";
                        eL_REF_CLASS_NEW = "VALVE_BASIC_SW";
                    }
                    rB_CONN = "S";
                    break;
                case "VVSC":
                    if (iTEM_DESCRIPTION.InStr("GATE VALVE") != 0)
                    {
                        rB_TAG = "GAT";
                        eL_REF_CLASS_NEW = "VALVE_GATE_SC";
                    }
                    else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") != 0)
                    {
                        rB_TAG = "GLB";
                        eL_REF_CLASS_NEW = "VALVE_GLOBE_SC";
                    }
                    else
                    {
                        rB_TAG = "VAL";
                        eL_REF_CLASS_NEW = "VALVE_BASIC_SC";
                    }
                    rB_CONN = "T";
                    break;
                case "VYBW":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_BW";
                    rB_CONN = "W";
                    break;
                case "VYFL":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_FL";
                    rB_CONN = "F";
                    break;
                // VYN1 and VYN2 produce the same class, tag and connection as VYFL.
                case "VYN1":  case "VYN2":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_FL";
                    rB_CONN = "F";
                    break;
                case "VYSW":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_SW";
                    rB_CONN = "S";
                    break;
                // XASC sets only the class name, so rB_TAG and rB_CONN stay empty. By contrast,
                // AVSC also gets tag "AVL" and a connection code.
                case "XASC":
                    eL_REF_CLASS_NEW = "VALVE_ANGLE_SC";
                    break;
            }
            // The PSV suffix goes before the tag number. Suffix "B" and tag "PSV-01" turn
            // "VALVE_RELIEF_FL" into "VALVE_RELIEF_FL_B (PSV-01)". Both tests compare only with
            // the empty string, so a null argument passes and is concatenated as empty.
            if (pSVSuffix != "")
            {
                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_" + pSVSuffix;
            }
            // The tag number is added in parentheses after a space, even to codes the switch did
            // not recognise.
            if (eNG_TAGNO != "")
            {
                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + " (" + eNG_TAGNO + ")";
            }
            // DescStr.Length - 1 is the number of separators, so this branch runs when there are
            // at least two commas. For example, "GATE VALVE, 150#, RF, A105" becomes
            // "GATEVALVE,150#,RF,A105".
            DescStr = iTEM_DESCRIPTION.Split(char.Parse(","));
            if (DescStr.Length - 1 >= 2)
            {
                lZ_V = iTEM_DESCRIPTION.Replace(" ", "");
            }
            else
            {
                // With fewer than two commas, two or more semicolons mark a semicolon-separated
                // description. The semicolons become commas and the spaces are dropped, so
                // "BALL;FF;CS" becomes "BALL,FF,CS" and later yields "FFFE".
                DescStr = iTEM_DESCRIPTION.Split(char.Parse(";"));
                if (DescStr.Length - 1 >= 2)
                {
                    lZ_V = iTEM_DESCRIPTION.Replace(";", ",");
                    lZ_V = lZ_V.Replace(" ", "");
                }
                else
                {
                    // Otherwise each space becomes a comma, so single words act as items: "GATE
                    // VALVE RF 150" becomes "GATE,VALVE,RF,150". One comma plus spaces, as in
                    // "VALVE, RF 150", gives "VALVE,,RF,150", where ",RF," still matches.
                    lZ_V = iTEM_DESCRIPTION.Replace(" ", ",");
                }
            }
            // A token needs a comma on both sides, so one at the very start or end is missed:
            // "VALVE RF" becomes "VALVE,RF" and leaves the face code empty. RF is tested before
            // FF, and FF before RJ or RTJ, so the first token found in that order decides.
            lINT = lZ_V.InStr(",RF,");
            if (lINT != 0)
            {
                rIGI_REF_FACE = "RFFE";
            }
            else
            {
                lINT = lZ_V.InStr(",FF,");
                if (lINT != 0)
                {
                    rIGI_REF_FACE = "FFFE";
                }
                else
                {
                    // Either ",RJ," or ",RTJ," gives "RJFE". If no token is found at all,
                    // rIGI_REF_FACE keeps the empty value set at the start.
                    lINT = lZ_V.InStr(",RJ,");
                    if (lINT != 0 || lZ_V.InStr(",RTJ,") != 0)
                    {
                        rIGI_REF_FACE = "RJFE";
                    }
                }
            }
        }
    }
}

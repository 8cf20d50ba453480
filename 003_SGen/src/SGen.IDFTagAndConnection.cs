/*
 * Turns a four-letter IDF component class code into a descriptive class name, a short tag code and
 * a connection letter, then reads the facing type from the item description. SplitIntoTagnConn_IDF
 * does all the work in one pass. A switch picks the base name, tag and connection from the class
 * code; for the VV codes it also uses the description text. The optional suffix and engineering
 * tag number are then appended to the name. Last, the description is rewritten into
 * comma-separated form and searched for RF, FF, RJ or RTJ tokens to set the face code. The only
 * outside state read is EL_PRITERO.GSTD, which decides whether some flange names get a _JIS
 * ending.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    // Code line readability guide
    // 1) line spacing 
    // 2) always include curly brackets '{}' after a keyword - may bei empty 
    public partial class SGen
    {
        /// <summary>
        /// Fills the four ref outputs from the class code, description, suffix and tag number.
        /// Whatever the caller passed in those ref arguments is discarded, because each is reset
        /// before use. Precondition: iTEM_DESCRIPTION must not be null, since Split is called on it
        /// in every case. Example: class "FLWN", suffix "A" and tag number "V-101" under a non-JIS
        /// standard give eL_REF_CLASS_NEW "FLANGE_WNK_A (V-101)", rB_TAG "FLG" and rB_CONN "W".
        /// </summary>
        private void SplitIntoTagnConn_IDF
            (
                string eL_REF_CLASS,          // I
                string iTEM_DESCRIPTION,      // I
                string pSVSuffix,             // I
                string eNG_TAGNO,             // I
                ref string rB_TAG,            // O
                ref string rB_CONN,           // O
                ref string eL_REF_CLASS_NEW,  // O
                ref string rIGI_REF_FACE      // O
            )
        {

            // Holds the description rewritten so that its tokens are separated by commas, which is
            // the form the face search at the end relies on.
            string tmpItem_Description = "";
            // Used only to count separators: the length of the Split result minus one equals the
            // number of commas or semicolons found.
            string[] mystringLeft;
            int i = 0;

            // Outputs are reset first, so a class code that matches no case yields an empty tag,
            // connection and face, and a class name equal to the input code.
            rB_TAG = "";
            rB_CONN = "";
            eL_REF_CLASS_NEW = eL_REF_CLASS;
            rIGI_REF_FACE = "";

            // There is no default case, so unmatched codes keep the defaults set above. Some
            // cases, such as the instrument, strainer and sight-glass codes and XASC, assign no
            // connection letter, so rB_CONN stays empty for them.
            switch (eL_REF_CLASS)
            {
                case "ARBW":
                case "ARFL":
                case "ARSW":
                case "ARSC":
                case "RAFL":
                case "XAFL":
                    // The new name keeps the code's Right(2) part after the VALVE_RELIEF_ prefix,
                    // and all six codes in this group share the PSV tag.
                    eL_REF_CLASS_NEW = "VALVE_RELIEF_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "PSV";
                    // Maps the Right(2) part BW, FL, SW or SC to the connection letters W, F, S or
                    // T, the same letter scheme the explicit cases further down use; any other
                    // value leaves rB_CONN empty.
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW": rB_CONN = "W"; break;
                        case "FL": rB_CONN = "F"; break;
                        case "SW": rB_CONN = "S"; break;
                        case "SC": rB_CONN = "T"; break;
                    }
                    break;

                case "AVBW":
                case "AVFL":
                case "AVSW":
                case "AVSC":
                    eL_REF_CLASS_NEW = "VALVE_ANGLE_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "AVL";
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW": rB_CONN = "W"; break;
                        case "FL": rB_CONN = "F"; break;
                        case "SW": rB_CONN = "S"; break;
                        case "SC": rB_CONN = "T"; break;
                    }
                    break;

                // Shares the PSV tag with the relief group above but uses a fixed name and always
                // the flanged letter F.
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

                // Two codes give the same output here; the check, globe and butterfly cases below
                // use the same aliasing pattern.
                case "C3FL":
                case "V3FL":
                    eL_REF_CLASS_NEW = "1/3_3WAY_VALVE_FL";
                    rB_TAG = "3VA";
                    rB_CONN = "F";
                    break;

                case "CABW":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_ANG_BW";
                    rB_TAG = "CTR";
                    rB_CONN = "W";
                    break;

                case "CAFL":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_ANG_FL";
                    rB_TAG = "CTR";
                    rB_CONN = "F";
                    break;

                case "CKBW":
                case "VCBW":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_BW";
                    rB_TAG = "CHK";
                    rB_CONN = "W";
                    break;

                case "CKFL":
                case "VCFL":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_FL";
                    rB_TAG = "CHK";
                    rB_CONN = "F";
                    break;

                case "CKSW":
                case "VCSW":
                    eL_REF_CLASS_NEW = "VALVE_CHECK_SW";
                    rB_TAG = "CHK";
                    rB_CONN = "S";
                    break;

                case "CVBW":
                case "CVFL":
                case "CVSC":
                case "CVSW":
                    eL_REF_CLASS_NEW = "VALVE_CONTROL_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "CTR";
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW": rB_CONN = "W"; break;
                        case "FL": rB_CONN = "F"; break;
                        case "SW": rB_CONN = "S"; break;
                        case "SC": rB_CONN = "T"; break;
                    }
                    break;

                case "FABW":
                case "FAFL":
                    eL_REF_CLASS_NEW = "FILTER_" + eL_REF_CLASS.Right(2);
                    rB_TAG = "FLT";
                    // Only BW and FL are mapped, matching the two filter codes this case accepts.
                    switch (eL_REF_CLASS.Right(2))
                    {
                        case "BW": rB_CONN = "W"; break;
                        case "FL": rB_CONN = "F"; break;
                    }
                    break;

                case "FDFL":
                    eL_REF_CLASS_NEW = "MISC_FIREDEPT_CONN";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;

                // The blind flange gets tag BFL, while the other flange cases below use FLG.
                case "FLBL":
                    eL_REF_CLASS_NEW = "BLIND_FLG";
                    // The _JIS ending is added only when EL_PRITERO.GSTD equals JIS; it
                    // goes before any suffix and tag number added after the switch.
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW += "_JIS";
                    rB_TAG = "BFL";
                    rB_CONN = "F";
                    break;

                // FLWN and FOWN both produce FLANGE_WNK with connection W, with the _JIS ending
                // under the JIS standard.
                case "FLWN":
                case "FOWN":
                    eL_REF_CLASS_NEW = "FLANGE_WNK";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW += "_JIS";
                    rB_TAG = "FLG";
                    rB_CONN = "W";
                    break;

                case "FLSC":
                    eL_REF_CLASS_NEW = "FLANGE_TH";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW += "_JIS";
                    rB_TAG = "FLG";
                    rB_CONN = "T";
                    break;

                // FLSO is the only flange case without the JIS check, and its connection value is
                // the two-letter SO rather than a single letter.
                case "FLSO":
                    eL_REF_CLASS_NEW = "FLANGE_SLIPON";
                    rB_TAG = "FLG";
                    rB_CONN = "SO";
                    break;

                case "FLSW":
                    eL_REF_CLASS_NEW = "FLANGE_SW";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW += "_JIS";
                    rB_TAG = "FLG";
                    rB_CONN = "S";
                    break;

                // FLSE and FLFL share the FLANGE_LAPJNT name and the connection code L.
                case "FLSE":
                case "FLFL":
                    eL_REF_CLASS_NEW = "FLANGE_LAPJNT";
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW += "_JIS";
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

                case "KSFL":
                case "KSBW":
                    eL_REF_CLASS_NEW = "MISC";
                    rB_TAG = "MIS";
                    rB_CONN = "F";
                    break;

                // Instrument codes set no connection letter, so rB_CONN stays empty for all five
                // of them.
                case "IIFL":
                case "IIBW":
                case "IIPL":
                case "IISC":
                case "IOFL":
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

                // The orifice plate here and the spec blind below reuse a short code, OP or SB, as
                // their connection value.
                case "OP":
                    eL_REF_CLASS_NEW = "MISC_ORIFICE_PLATE";
                    rB_TAG = "MIS";
                    rB_CONN = "OP";
                    break;

                case "SB":
                case "SBOP":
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

                // SVTF and SVYF get the generic VALVE name and tag VAL, with no connection letter.
                case "SVTF":
                case "SVYF":
                    eL_REF_CLASS_NEW = "VALVE";
                    rB_TAG = "VAL";
                    break;

                case "TIFL":
                case "TOFL":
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

                case "VGBW":
                case "GOBW":
                case "GVBW":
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

                case "VGSC":
                case "GVSC":
                    eL_REF_CLASS_NEW = "VALVE_GLOBE_SC";
                    rB_TAG = "GLB";
                    rB_CONN = "T";
                    break;

                case "VGSW":
                case "GVSW":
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

                // VSFL is the only case whose tag, N_GAT, is longer than three characters.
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

                case "VVBW":
                    // The description decides the valve kind. A nonzero InStr result for "GATE
                    // VALVE" is tested first, so a description containing both phrases is tagged
                    // GAT. Otherwise "GLOBE VALVE" gives GLB, and anything else falls back to the
                    // VALVE_BASIC name with tag VAL. The connection letter is fixed after the
                    // if-chain, whichever branch ran.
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
                    rB_CONN = "W";
                    break;

                case "VVFL":
                    // The flanged variant also accepts the shorter phrase "GATE VA FLGD" as a gate
                    // marker.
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
                    // The socket-weld variant also accepts "GATE VA FEML" as a gate marker.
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
                    // The SC variant, like BW, checks only the full "GATE VALVE" and "GLOBE VALVE"
                    // phrases.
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

                // VYN1 and VYN2 give exactly the same result as VYFL.
                case "VYN1":
                case "VYN2":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_FL";
                    rB_CONN = "F";
                    break;

                case "VYSW":
                    rB_TAG = "BFY";
                    eL_REF_CLASS_NEW = "VALVE_BFY_SW";
                    rB_CONN = "S";
                    break;

                // XASC only renames the class, so rB_TAG and rB_CONN keep their empty defaults.
                case "XASC":
                    eL_REF_CLASS_NEW = "VALVE_ANGLE_SC";
                    break;

            }// switch

            // Extension
            if (pSVSuffix != "")
            {
                // An empty suffix adds nothing; any other value is joined with an underscore, so
                // VALVE_GATE_FL with suffix "2" gives VALVE_GATE_FL_2. A null suffix is not equal
                // to "", so it passes the test and concatenation adds a bare underscore.
                eL_REF_CLASS_NEW += "_" + pSVSuffix;
            }

            // Tagno
            if (eNG_TAGNO != "")
            {
                // The tag number goes last, after a space and in parentheses, for example
                // VALVE_GATE_FL_2 (HV-7).
                eL_REF_CLASS_NEW += " (" + eNG_TAGNO + ")";
            }

            // If format = RFFE / FFFE / RJFE
            // Ref Face
            mystringLeft = iTEM_DESCRIPTION.Split(',');
            // Three or more fields, meaning two or more commas, show that the description is
            // already comma-delimited, so only spaces are stripped. For example "GATE VALVE, 150#,
            // RF, BW" becomes "GATEVALVE,150#,RF,BW", which contains ",RF,".
            if (mystringLeft.Length - 1 >= 2)
            {
                tmpItem_Description = iTEM_DESCRIPTION.Replace(" ", "");
            }
            else
            {
                // A description with fewer than two commas is then tested for two or more
                // semicolons; if it has them, each semicolon becomes a comma before the spaces are
                // stripped, giving the same form as the comma branch.
                mystringLeft = iTEM_DESCRIPTION.Split(';');
                if (mystringLeft.Length - 1 >= 2)
                {
                    tmpItem_Description = iTEM_DESCRIPTION.Replace(";", ",");
                    tmpItem_Description = tmpItem_Description.Replace(" ", "");
                }
                else
                {
                    // Fallback for free text: each space becomes a comma, so "GATE VALVE RF 150#"
                    // turns into "GATE,VALVE,RF,150#". A face token at the very start or end has a
                    // comma on one side only and is not found; for example "150# RF" becomes
                    // "150#,RF", which has no ",RF,".
                    tmpItem_Description = iTEM_DESCRIPTION.Replace(" ", ",");
                }
            }

            // Face codes are tested in the order RF, FF, then RJ or RTJ, and the first match wins.
            // When none is found, rIGI_REF_FACE keeps the empty value set at the start.
            if (tmpItem_Description.InStr(",RF,") != 0)
            {
                rIGI_REF_FACE = "RFFE";
            }
            else if (tmpItem_Description.InStr(",FF,") != 0)
            {
                rIGI_REF_FACE = "FFFE";
            }
            else if (tmpItem_Description.InStr(",RJ,") != 0 || tmpItem_Description.InStr(",RTJ,") != 0)
            {
                // RJ and RTJ both map to the same code, RJFE.
                rIGI_REF_FACE = "RJFE";
            }

        }




      }
}

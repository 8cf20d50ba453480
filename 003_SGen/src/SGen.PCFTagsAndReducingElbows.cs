/*
 * Derives PCF tagging data for piping components and splits reducing elbows into an elbow plus a
 * short reducer piece. SplitIntoTagnConn_PCF is static and works only on its arguments and
 * EL_PRITERO.GSTD. From the element class, the key and the item description, it returns a tag
 * code, a connection code, a refined class name and a flange-facing code through ref parameters.
 * ProcessforReducingElbow_PCF instead edits the shared CII_EL_TBLs and CII_COOR_TBLs collections
 * in place. It cuts a short reducer element off a straight neighbour of each reducing elbow, adds
 * the node that separates the two pieces, and advances the caller's element counter through its
 * ref argument.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Every output is reset first. A class that matches no branch therefore returns empty tag
        /// and connection codes, an empty face and its own class name, plus the tag-number suffix.
        /// </summary>
        private static void SplitIntoTagnConn_PCF(string eL_REF_CLASS, string iTEM_DESCRIPTION, string sKEY, string iTEM_CODE, string eNG_TAGNO, ref string rB_TAG, ref string rB_CONN, ref int rB_RATI, ref string eL_REF_CLASS_NEW, ref string rIGI_REF_FACE)
        {
            string qstr = "";

            rB_TAG = "";
            rB_CONN = "";

            eL_REF_CLASS_NEW = eL_REF_CLASS;

            rIGI_REF_FACE = "";

            switch (eL_REF_CLASS)
            {
                case "FLANGE":
                case "FLANGE-BLIND":
                case "FLANGE-REDUCING-CONCENTRIC":

                    // Flange keys map to tag FLG and a connection code. Most keys append a style
                    // suffix to the incoming class, FLBL replaces the class outright, and FLRC
                    // keeps it. Example: FLANGE with FLWN gives FLG, W and FLANGE_WNK.
                    switch (sKEY)
                    {
                        case "FLWN":
                        case "FOWN":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_WNK";
                            rB_CONN = "W";
                            break;

                        case "FLSW":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_SW";
                            rB_CONN = "S";
                            break;

                        case "FLSC":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_T";
                            rB_CONN = "T";
                            break;

                        case "FLSJ":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_SLIPON";
                            rB_CONN = "SO";
                            break;

                        case "FLLB":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_LAPJNT";
                            rB_CONN = "L";
                            break;

                        case "FLBL":

                            rB_TAG = "FLG";
                            eL_REF_CLASS_NEW = "FLANGE_BLIND";
                            rB_CONN = "BL";
                            break;

                        case "FLRC":

                            rB_TAG = "FLG";
                            rB_CONN = "BL";
                            break;

                        // Unknown flange keys still produce a result, marked NS in tag, class and
                        // connection.
                        default:
                            rB_TAG = "FLG_NS";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_NS";
                            rB_CONN = "NS";

                            break;
                    }

                    // This runs after the key switch, so the JIS suffix ends every flange class,
                    // e.g. FLANGE_WNK_JIS, and it also applies to FLRC's unchanged name.
                    if (EL_PRITERO.GSTD == GSTDs.JIS) eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_JIS";

                    break;

                case "VALVE":

                    // The valve type comes from Left(2) of the key. Only when that matches none of
                    // the listed codes is the item description searched, in the order shown, with
                    // NS as the last resort.
                    switch (sKEY.Left(2))
                    {
                        case "VT":
                            rB_TAG = "GAT";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_GATE";
                            break;
                        case "VG":
                            rB_TAG = "GLB";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_GLOBE";
                            break;
                        case "VB":
                            rB_TAG = "BAL";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_BALL";
                            break;
                        case "VY":
                            rB_TAG = "BFY";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_BFY";
                            break;
                        case "VP":
                            rB_TAG = "PLG";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_PLUG";
                            break;
                        case "CK":
                            rB_TAG = "CHK";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_CHECK";
                            break;
                        default:
                            // The checks run in order, so a description naming two valve types
                            // takes the first one listed here.
                            if (iTEM_DESCRIPTION.InStr("GATE VALVE") > 0 | iTEM_DESCRIPTION.InStr("GATE VA ") > 0)
                            {
                                rB_TAG = "GAT";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_GATE";
                            }
                            else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") > 0)
                            {
                                rB_TAG = "GLB";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_GLOBE";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BALL VALVE") > 0)
                            {
                                rB_TAG = "BAL";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_BALL";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BUTTERFLY VALVE") > 0)
                            {
                                rB_TAG = "BFY";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_BFY";
                            }
                            else if (iTEM_DESCRIPTION.InStr("FLUG VALVE") > 0)
                            {
                                rB_TAG = "PLG";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_PLUG";
                            }
                            else if (iTEM_DESCRIPTION.InStr("CHECK VALVE") > 0)
                            {
                                rB_TAG = "CHK";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_CHECK";
                            }
                            else
                            {
                                rB_TAG = "NS";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_NS";
                            }
                            break;
                    }

                    // Connection is decided separately from the type and appended after the type
                    // suffix. Example: key VTFL, where Left(2) is VT and Right(2) is FL, gives tag
                    // GAT, connection F and VALVE_GATE_FL.
                    switch (sKEY.Right(2))
                    {
                        case "FL":
                            rB_CONN = "F";
                            eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            break;
                        case "BW":
                            rB_CONN = "W";
                            eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_BW";
                            break;
                        case "SW":
                            rB_CONN = "S";
                            eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SW";
                            break;
                        case "SC":
                            rB_CONN = "T";
                            eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SC";
                            break;
                        // Without a known key suffix, the description decides. FLGD and the RF or
                        // FF facing spellings all lead to F. Because BW is tested last, any
                        // earlier flange or SW match takes precedence over it.
                        default:
                            if (iTEM_DESCRIPTION.InStr("FLGD") > 0)
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if (iTEM_DESCRIPTION.InStr(" RF ") > 0 | iTEM_DESCRIPTION.InStr("RFFE") > 0 | iTEM_DESCRIPTION.InStr(" RF.") > 0 | iTEM_DESCRIPTION.Contains(", RF") | iTEM_DESCRIPTION.Contains(", FF"))
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if (iTEM_DESCRIPTION.InStr(" FF ") > 0 | iTEM_DESCRIPTION.InStr("FFFE") > 0)
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if (iTEM_DESCRIPTION.InStr(" SW ") > 0)
                            {
                                rB_CONN = "S";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SW";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BW") > 0)
                            {
                                rB_CONN = "W";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_BW";
                            }
                            else
                            {
                                rB_CONN = "NS";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_NS";
                            }
                            break;
                    }

                    break;

                case "INSTRUMENT-3WAY":
                case "VALVE-3WAY":
                    // Three-way items get no tag or connection, only a 1/3_ prefix on the class.
                    eL_REF_CLASS_NEW = "1/3_" + eL_REF_CLASS;
                    break;

                case "MISC-COMPONENT":

                    // The default label is listed first, but C# switch order does not affect
                    // matching. PL and the two spec-blind keys are the named cases, and only the
                    // spec blind also sets tag MIS and connection SB. Other keys become MISC_ plus
                    // the raw key.
                    switch (sKEY)
                    {
                        default:
                            eL_REF_CLASS_NEW = "MISC_" + sKEY;
                            break;

                        case "PL":
                            eL_REF_CLASS_NEW = "MISC_PLUG";
                            break;

                        case "SB":
                        case "SBOP":

                            eL_REF_CLASS_NEW = "MISC_SPEC_BLIND";

                            rB_TAG = "MIS";
                            rB_CONN = "SB";

                            break;
                    }

                    break;

                case "MISC-COMPONENT-ANGLE":

                    // Keys whose Left(2) is BA collapse to MISC_BA. Others keep the full key in
                    // the name, and neither branch sets a tag or connection.
                    switch (sKEY.Left(2))
                    {
                        case "BA":
                            eL_REF_CLASS_NEW = "MISC_BA";
                            break;

                        default:
                            eL_REF_CLASS_NEW = "MISC_" + sKEY;
                            break;
                    }

                    break;

                default:

                    // Only angle instruments and angle valves are recognised here, by class
                    // prefix.
                    if (eL_REF_CLASS.StartsWith("INSTRUMENT-ANGLE"))
                    {
                        rB_TAG = "PSV";
                    }
                    else if (eL_REF_CLASS.StartsWith("VALVE-ANGLE"))
                    {
                        rB_TAG = "AVL";
                    }

                    // rB_TAG was reset to empty at the start, so this block runs only when one of
                    // the prefixes above matched. An unmatched key suffix then leaves rB_CONN
                    // empty and the class unchanged.
                    if (rB_TAG != null && rB_TAG != "")
                    {
                        switch (sKEY.Right(2))
                        {
                            case "FL":
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                                break;
                            case "BW":
                                rB_CONN = "W";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_BW";
                                break;
                            case "SW":
                                rB_CONN = "S";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SW";
                                break;
                            case "SC":
                                rB_CONN = "T";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SC";
                                break;
                        }
                    }

                    break;
            }

            // The facing lookup normalises the description into comma-separated tokens. With more
            // than two comma parts (at least two commas), spaces are removed. Failing that,
            // semicolons are tried the same way. Otherwise every space becomes a comma.
            string[] params_ = iTEM_DESCRIPTION.Split(',');

            if (params_.Length > 2)
            {
                qstr = iTEM_DESCRIPTION.Replace(" ", "");
            }
            else
            {
                params_ = iTEM_DESCRIPTION.Split(';');
                if (params_.Length > 2)
                {
                    qstr = iTEM_DESCRIPTION.Replace(";", ",");
                    qstr = qstr.Replace(" ", "");
                }
                else
                {
                    qstr = iTEM_DESCRIPTION.Replace(" ", ",");
                }
            }

            // A facing code is matched only as a whole token with commas on both sides. Example:
            // 'GATE VALVE RF 150' becomes 'GATE,VALVE,RF,150' and yields RFFE. A trailing RF with
            // no comma after it is not found, and the face stays empty.
            if (qstr.InStr(",RF,") > 0) rIGI_REF_FACE = "RFFE";
            else if (qstr.InStr(",FF,") > 0) rIGI_REF_FACE = "FFFE";
            else if (qstr.InStr(",RJ,") > 0 || qstr.InStr(",RTJ,") > 0) rIGI_REF_FACE = "RJFE";

            // The engineering tag number is appended last, after every suffix, e.g. 'VALVE_GATE_FL
            // (V-1)'.
            if (eNG_TAGNO != "")
            {
                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + " (" + eNG_TAGNO + ")";
            }
        }
        /// <summary>
        /// Each reducing elbow whose end touches a straight, parallel element of a different OD
        /// gets a short reducer element split off that neighbour next to the elbow, plus a new node
        /// between the two pieces. Only the first matching neighbour is split, and a FROM-side
        /// neighbour is preferred over a TO-side one.
        /// </summary>
        private void ProcessforReducingElbow_PCF(ref int eL_ID)
        {
            // Starts from the lowest existing component number, capped at zero. The decrements
            // below then give new elements negative numbers lower than any existing one. Example:
            // an existing minimum of 5 gives 0, so the first new element gets -1; a minimum of -3
            // gives -4.
            int compNo = Math.Min(0, CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO.HasValue).Min(r => r.EL_REF_COMP_NO.Value));
            // New nodes are numbered in steps of 10 above the highest existing node.
            int nodeNo = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            // Each split gets its own EL_REDAUX, one above the current maximum. Neighbours are
            // searched only among elements with EL_REDAUX 0, so when that maximum is not negative
            // a new piece is never picked up as a neighbour later.
            int redAux = CII_EL_TBLs.Max(r => r.EL_REDAUX);

            List<DB_RED_TBL> rSORT_CII_RED_TBL = new List<DB_RED_TBL>();
            DB_RED_TBL.Read(rSORT_CII_RED_TBL);

            // ToList takes a snapshot, because elements are appended to CII_EL_TBLs inside the
            // loop and the collection must not be enumerated while it changes.
            foreach (CII_EL_TBL r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "ELBOW-REDUCING").ToList())
            {
                double adjLen;
                // The reducer length is looked up by the nominal size derived from the elbow's OD.
                var red = rSORT_CII_RED_TBL.Where(r => r.RED_PSIZE == r1.EL_OD.NPSFROMOD(EL_PRITERO.UNIT_L).PSize()).FirstOrDefault();

                double EL_LEN;
                if (red != null)
                {
                    EL_LEN = red.RED_LEN;
                    // With mm units the table length is divided by 25.4, e.g. 76.2 becomes 3.0.
                    // Without a table row, the length falls back to 1 for mm and 25 otherwise.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.mm) EL_LEN = EL_LEN / 25.4;
                }
                else
                {
                    EL_LEN = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 25;
                }

                // A candidate neighbour at the elbow's FROM node is a non-elbow element with
                // EL_REDAUX 0 and a different OD that shares that node at either end. Its
                // direction must have an absolute dot product above 0.99 with the elbow's, which
                // for unit vectors means parallel or antiparallel within about 8 degrees.
                var r3_1 = CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "ELBOW-REDUCING" && r.EL_REDAUX == 0 && r.EL_OD != r1.EL_OD && (r.EL_FROM == r1.EL_FROM || r.EL_TO == r1.EL_FROM) && (r1.EL_REF_VX * r.EL_REF_VX + r1.EL_REF_VY * r.EL_REF_VY + r1.EL_REF_VZ * r.EL_REF_VZ).Abs() > 0.99).FirstOrDefault();
                // Same test at the elbow's TO node.
                var r3_2 = CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "ELBOW-REDUCING" && r.EL_REDAUX == 0 && r.EL_OD != r1.EL_OD && (r.EL_FROM == r1.EL_TO || r.EL_TO == r1.EL_TO) && (r1.EL_REF_VX * r.EL_REF_VX + r1.EL_REF_VY * r.EL_REF_VY + r1.EL_REF_VZ * r.EL_REF_VZ).Abs() > 0.99).FirstOrDefault();

                // The element counter and node number advance once per split, and the ref eL_ID
                // hands the new count back to the caller.
                if (r3_1 != null | r3_2 != null)
                {
                    eL_ID = eL_ID + 1;
                    nodeNo = nodeNo + 10;

                    redAux++;

                    if (r3_1 != null)
                    {
                        adjLen = r3_1.EL_LEN;
                        // A reducer longer than the neighbour is replaced by the default length.
                        // That default is not checked against the neighbour again.
                        if (EL_LEN > adjLen)
                        {
                            EL_LEN = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 25;
                        }

                        CII_EL_TBLs.Add(new CII_EL_TBL());
                        var newEl = CII_EL_TBLs.Last();
                        // The new reducer piece starts from CopyFieldValues of the neighbour. It
                        // then gets its own ID, nodes, length, class RE** and component number,
                        // with EL_RBAUX and EL_REF_BRAN cleared.
                        CII_EL_TBL.CopyFieldValues(r3_1, newEl);

                        newEl.EL_ID = eL_ID;

                        // If the neighbour ends at the elbow, the reducer takes the segment from
                        // the new node to the elbow, and the neighbour now ends at the new node.
                        // Otherwise the neighbour starts at the elbow and the pieces are mirrored.
                        // Either way the reducer touches the elbow.
                        if (r3_1.EL_TO == r1.EL_FROM)
                        {
                            newEl.EL_FROM = nodeNo;
                            newEl.EL_TO = r3_1.EL_TO;
                            r3_1.EL_TO = nodeNo;
                        }
                        else
                        {
                            newEl.EL_FROM = r3_1.EL_FROM;
                            newEl.EL_TO = nodeNo;
                            r3_1.EL_FROM = nodeNo;
                        }

                        // The reducer's delta vector is its length along the neighbour's
                        // direction.
                        newEl.EL_DX = EL_LEN * r3_1.EL_REF_VX;
                        newEl.EL_DY = EL_LEN * r3_1.EL_REF_VY;
                        newEl.EL_DZ = EL_LEN * r3_1.EL_REF_VZ;

                        newEl.EL_REDAUX = redAux;
                        newEl.EL_REF_CLASS = "RE**";

                        compNo--;
                        newEl.EL_REF_COMP_NO = compNo;

                        newEl.EL_RBAUX = 0;

                        newEl.EL_REF_BRAN = 0;

                        // The neighbour keeps the remaining length; adjLen was read before this
                        // change. Example: a length of 10 and a reducer of 3 leave 7.
                        r3_1.EL_DX = (adjLen - EL_LEN) * r3_1.EL_REF_VX;
                        r3_1.EL_DY = (adjLen - EL_LEN) * r3_1.EL_REF_VY;
                        r3_1.EL_DZ = (adjLen - EL_LEN) * r3_1.EL_REF_VZ;

                        // The new node sits adjLen minus EL_LEN from the neighbour's far end,
                        // which stays in place. It is placed forward from the FROM node when the
                        // neighbour runs into the elbow, and backward from its TO node otherwise.
                        // Example: far node at x 0, direction (1,0,0), lengths 10 and 3 give x 7.
                        // First throws if a node has no coordinate row.
                        if (newEl.EL_TO == r1.EL_FROM)
                        {
                            var baseCoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1.EL_FROM).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nodeNo, COOR_FID = baseCoor.COOR_FID });
                            var newCoor = CII_COOR_TBLs.Last();
                            newCoor.COOR_X = baseCoor.COOR_X + (adjLen - EL_LEN) * r3_1.EL_REF_VX;
                            newCoor.COOR_Y = baseCoor.COOR_Y + (adjLen - EL_LEN) * r3_1.EL_REF_VY;
                            newCoor.COOR_Z = baseCoor.COOR_Z + (adjLen - EL_LEN) * r3_1.EL_REF_VZ;
                            // The new node inherits the far end's pipe size.
                            newCoor.COOR_REF_PSIZEN = baseCoor.COOR_REF_PSIZEN;
                        }
                        else
                        {
                            var baseCoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_1.EL_TO).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nodeNo, COOR_FID = baseCoor.COOR_FID });
                            var newCoor = CII_COOR_TBLs.Last();
                            newCoor.COOR_X = baseCoor.COOR_X - (adjLen - EL_LEN) * r3_1.EL_REF_VX;
                            newCoor.COOR_Y = baseCoor.COOR_Y - (adjLen - EL_LEN) * r3_1.EL_REF_VY;
                            newCoor.COOR_Z = baseCoor.COOR_Z - (adjLen - EL_LEN) * r3_1.EL_REF_VZ;
                            newCoor.COOR_REF_PSIZEN = baseCoor.COOR_REF_PSIZEN;
                        }

                        // The elbow's FROM node then takes the pipe size of its TO node.
                        CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).First().COOR_REF_PSIZEN = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_TO).First().COOR_REF_PSIZEN;
                    }
                    else
                    {
                        // Mirror of the branch above for a neighbour at the elbow's TO node, used
                        // only when no FROM-side neighbour was found.
                        adjLen = r3_2.EL_LEN;
                        if (EL_LEN > adjLen)
                        {
                            EL_LEN = EL_PRITERO.UNIT_L == Unit_Ls.mm ? 1 : 25;
                        }

                        CII_EL_TBLs.Add(new CII_EL_TBL());
                        var newEl = CII_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r3_2, newEl);

                        newEl.EL_ID = eL_ID;

                        // If the neighbour starts at the elbow, the reducer runs from the elbow to
                        // the new node and the neighbour starts at the new node. Otherwise the
                        // neighbour ends at the elbow and the reducer runs from the new node to
                        // it.
                        if (r1.EL_TO == r3_2.EL_FROM)
                        {
                            newEl.EL_FROM = r3_2.EL_FROM;
                            newEl.EL_TO = nodeNo;
                            r3_2.EL_FROM = nodeNo;
                        }
                        else
                        {
                            newEl.EL_FROM = nodeNo;
                            newEl.EL_TO = r3_2.EL_TO;
                            r3_2.EL_TO = nodeNo;
                        }

                        newEl.EL_DX = EL_LEN * r3_2.EL_REF_VX;
                        newEl.EL_DY = EL_LEN * r3_2.EL_REF_VY;
                        newEl.EL_DZ = EL_LEN * r3_2.EL_REF_VZ;

                        newEl.EL_REDAUX = redAux;
                        newEl.EL_REF_CLASS = "RE**";

                        compNo--;
                        newEl.EL_REF_COMP_NO = compNo;

                        newEl.EL_RBAUX = 0;

                        newEl.EL_REF_BRAN = 0;

                        r3_2.EL_DX = (adjLen - EL_LEN) * r3_2.EL_REF_VX;
                        r3_2.EL_DY = (adjLen - EL_LEN) * r3_2.EL_REF_VY;
                        r3_2.EL_DZ = (adjLen - EL_LEN) * r3_2.EL_REF_VZ;

                        // The new node is placed from the neighbour's far end: back from its TO
                        // node when the neighbour leaves the elbow, forward from its FROM node
                        // otherwise.
                        if (r1.EL_TO == newEl.EL_FROM)
                        {
                            var baseCoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_2.EL_TO).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nodeNo, COOR_FID = baseCoor.COOR_FID });
                            var newCoor = CII_COOR_TBLs.Last();
                            newCoor.COOR_X = baseCoor.COOR_X - (adjLen - EL_LEN) * r3_2.EL_REF_VX;
                            newCoor.COOR_Y = baseCoor.COOR_Y - (adjLen - EL_LEN) * r3_2.EL_REF_VY;
                            newCoor.COOR_Z = baseCoor.COOR_Z - (adjLen - EL_LEN) * r3_2.EL_REF_VZ;
                            newCoor.COOR_REF_PSIZEN = baseCoor.COOR_REF_PSIZEN;
                        }
                        else
                        {
                            var baseCoor = CII_COOR_TBLs.Where(r => r.COOR_NODE == r3_2.EL_FROM).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL() { COOR_NODE = nodeNo, COOR_FID = baseCoor.COOR_FID });
                            var newCoor = CII_COOR_TBLs.Last();
                            newCoor.COOR_X = baseCoor.COOR_X + (adjLen - EL_LEN) * r3_2.EL_REF_VX;
                            newCoor.COOR_Y = baseCoor.COOR_Y + (adjLen - EL_LEN) * r3_2.EL_REF_VY;
                            newCoor.COOR_Z = baseCoor.COOR_Z + (adjLen - EL_LEN) * r3_2.EL_REF_VZ;
                            newCoor.COOR_REF_PSIZEN = baseCoor.COOR_REF_PSIZEN;
                        }

                        // Here it is the elbow's TO node that takes the pipe size of its FROM
                        // node.
                        CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_TO).First().COOR_REF_PSIZEN = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).First().COOR_REF_PSIZEN;
                    }
                }
            }
        }
    }
}

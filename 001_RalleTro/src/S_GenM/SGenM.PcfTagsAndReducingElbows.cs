/*
 * Classifies piping components and splits pipe next to reducing elbows. SplitIntoTagnConn_PCF only
 * maps inputs to outputs: from an element class, a key and a free-text item description it derives
 * a tag, a connection code, a refined class name and a face code, all returned through ref
 * parameters. ProcessforReducingElbow_PCF_M changes the shared element and coordinate tables in
 * place. For each reducing elbow it cuts a short piece off one parallel neighbor of different
 * diameter, which adds a new element and a new node. The caller's element id counter is advanced
 * by ref, so ids given out later stay unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using Unit_Ls = RalleTro.Tools.Unit_Ls;

namespace RalleTro.S_GenM
{
    public partial class SGenM
    {
        /// <summary>
        /// The class picks the branch; within a branch, the key is read first and the description
        /// is the fallback. For example, class "VALVE" with key "VTFL" gives tag "GAT", connection
        /// "F" and class "VALVE_GATE_FL".
        /// </summary>
        static void SplitIntoTagnConn_PCF(string eL_REF_CLASS, string iTEM_DESCRIPTION, string sKEY, string iTEM_CODE,
            string eNG_TAGNO, ref string rB_TAG, ref string rB_CONN, ref int rB_RATI, ref string eL_REF_CLASS_NEW, ref string rIGI_REF_FACE)
        {
            string newstr = "";
            string[] tmpsplit;
            int cnt = 0;
            // Outputs are reset first, so values from an earlier call never carry over. The class
            // name passes through unchanged unless a case below refines it.
            rB_TAG = "";
            rB_CONN = "";
            eL_REF_CLASS_NEW = eL_REF_CLASS;
            rIGI_REF_FACE = "";

            switch (eL_REF_CLASS)
            {
                case "FLANGE":
                case "FLANGE-BLIND":
                case "FLANGE-REDUCING-CONCENTRIC":
                    // For flanges only the whole key is matched. For example, "FLANGE" with "FLWN"
                    // gives tag "FLG", connection "W" and class "FLANGE_WNK".
                    switch (sKEY)
                    {
                        case "FLWN":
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
                            // This case sets a fixed class name, so the same result comes from any
                            // of the three flange classes.
                            eL_REF_CLASS_NEW = "FLANGE_BLIND";
                            rB_CONN = "BL";
                            break;
                        // This case leaves the class name as the input class; only the tag and
                        // connection are set.
                        case "FLRC":
                            rB_TAG = "FLG";
                            rB_CONN = "BL";
                            break;
                        // An unrecognised flange key still yields a tag, connection and class, all
                        // marked "NS".
                        default:
                            rB_TAG = "FLG_NS";
                            eL_REF_CLASS_NEW = eL_REF_CLASS + "_NS";
                            rB_CONN = "NS";
                            break;
                    }
                    break;

                case "VALVE":
                    // The first two key characters choose the valve type. The last two characters
                    // choose the connection further down, so both parts of the key are used.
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
                            // When the key prefix is unknown, the description is searched in this
                            // order and the first phrase found wins. A nonzero InStr result counts
                            // as a match. A description with no listed phrase gets tag "NS".
                            if ((iTEM_DESCRIPTION.InStr("GATE VALVE") != 0) || (iTEM_DESCRIPTION.InStr("GATE VA ") != 0))
                            {
                                rB_TAG = "GAT";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_GATE";
                            }
                            else if (iTEM_DESCRIPTION.InStr("GLOBE VALVE") != 0)
                            {
                                rB_TAG = "GLB";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_GLOBE";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BALL VALVE") != 0)
                            {
                                rB_TAG = "BAL";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_BALL";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BUTTERFLY VALVE") != 0)
                            {
                                rB_TAG = "BFY";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_BFY";
                            }
                            else if (iTEM_DESCRIPTION.InStr("PLUG VALVE") != 0)
                            {
                                rB_TAG = "PLG";
                                eL_REF_CLASS_NEW = eL_REF_CLASS + "_PLUG";
                            }
                            else if (iTEM_DESCRIPTION.InStr("CHECK VALVE") != 0)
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

                    // The connection suffix is appended after the type suffix, so class names come
                    // out as "VALVE_<type>_<conn>", for example "VALVE_BALL_SW".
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

                        default:
                            // The fallback checks run in this order: "FLGD", then raised-face
                            // forms, then flat-face forms, then " SW " with spaces, then "BW".
                            // "BW" has no surrounding spaces, so it also matches inside longer
                            // words. A description that matches none of them gets connection "NS".
                            if (iTEM_DESCRIPTION.InStr("FLGD") != 0)
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if ((iTEM_DESCRIPTION.InStr(" RF ") != 0) || (iTEM_DESCRIPTION.InStr("RFFE") != 0) || (iTEM_DESCRIPTION.InStr(" RF.") != 0) || iTEM_DESCRIPTION.Contains(", RF") || (iTEM_DESCRIPTION.Contains(", FF")))
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if ((iTEM_DESCRIPTION.InStr(" FF ") != 0)|| (iTEM_DESCRIPTION.InStr("FFFE") != 0) )
                            {
                                rB_CONN = "F";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_FL";
                            }
                            else if (iTEM_DESCRIPTION.InStr(" SW ") != 0)
                            {
                                rB_CONN = "S";
                                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + "_SW";
                            }
                            else if (iTEM_DESCRIPTION.InStr("BW") != 0)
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
                    // Three-way items only get a prefixed class, for example "1/3_VALVE-3WAY".
                    // Their tag and connection stay empty.
                    eL_REF_CLASS_NEW = "1/3_" + eL_REF_CLASS;
                    break;

                case "MISC-COMPONENT":
                    // Only the spec-blind keys set a tag and connection here. "PL" and any other
                    // key change only the class name, for example key "XY" gives "MISC_XY".
                    switch (sKEY)
                    {
                        case "PL":
                            eL_REF_CLASS_NEW = "MISC_PLUG";
                            break;

                        case "SB":
                        case "SBOP":
                            eL_REF_CLASS_NEW = "MISC_SPEC_BLIND";
                            rB_TAG = "MIS";
                            rB_CONN = "SB";
                            break;

                        default:
                            eL_REF_CLASS_NEW = "MISC_" + sKEY;
                            break;
                    }
                    break;

                case "MISC-COMPONENT-ANGLE":
                    // Here only the key prefix is tested, so any key starting with "BA" maps to
                    // "MISC_BA".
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
                    // Classes are matched by prefix here, so longer class names that start with
                    // these texts also get a tag.
                    if (eL_REF_CLASS.StartsWith("INSTRUMENT-ANGLE"))
                    {
                        rB_TAG = "PSV";
                    }
                    else
                    if (eL_REF_CLASS.StartsWith("VALVE-ANGLE"))
                    {
                        rB_TAG = "AVL";
                    }
                    // Only instrument-angle and valve-angle classes set a tag here. Without a tag,
                    // the key suffix is not read and the connection stays empty.
                    if (rB_TAG != null && rB_TAG != "")
                    {
                        // This switch has no default. An unmatched suffix leaves the connection
                        // empty and the class without a suffix.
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

            // The description is normalised into comma-separated tokens. With two or more commas,
            // spaces are removed. Otherwise, with two or more semicolons, they become commas and
            // spaces are removed. Otherwise every space becomes a comma. For example, "VALVE,
            // 150#, RF, BW" becomes "VALVE,150#,RF,BW".
            tmpsplit = iTEM_DESCRIPTION.Split(',');
            if (tmpsplit.Length - 1 >= 2)
            {
                newstr = iTEM_DESCRIPTION.Replace(" ", "");
            }
            else
            {
                tmpsplit = iTEM_DESCRIPTION.Split(';');
                if (tmpsplit.Length - 1 >= 2)
                {
                    newstr = iTEM_DESCRIPTION.Replace(";", ",");
                    newstr = newstr.Replace(" ", "");
                }
                else
                {
                    newstr = iTEM_DESCRIPTION.Replace(" ", ",");
                }
            }
            // A face code counts only with a comma on both sides. A code that is the first or last
            // token is therefore not matched, so "BALL VALVE RF" gives no face code. RF is checked
            // before FF, and FF before RJ or RTJ. If none is found the face code stays empty.
            if (newstr.InStr(",RF,") != 0)
            {
                rIGI_REF_FACE = "RFFE";
            }
            else
            if (newstr.InStr(",FF,") != 0)
            {
                rIGI_REF_FACE = "FFFE";
            }
            else
            if (newstr.InStr(",RJ,") != 0 || newstr.InStr(",RTJ,") != 0)
            {
                rIGI_REF_FACE = "RJFE";
            }

            // A non-empty engineering tag is appended in parentheses after all suffixes, for
            // example "VALVE_GATE_FL (V-101)".
            if (eNG_TAGNO != "")
            {
                eL_REF_CLASS_NEW = eL_REF_CLASS_NEW + " (" + eNG_TAGNO + ")";
            }
        }

        /// <summary>
        /// For each reducing elbow, a piece of length d is split off one neighboring element of a
        /// different diameter, on the side next to the elbow. The neighbor is shortened by d. A new
        /// node joins the two parts. Each split increments eL_ID by one.
        /// </summary>
        private void ProcessforReducingElbow_PCF_M(ref int eL_ID)
        {
            // New node numbers are the current maximum plus 10 per split, for example 250 gives
            // 260 and then 270. Both tables must be non-empty, because Max throws on an empty
            // sequence.
            int cOOR_NODE = CII_COOR_TBLs.Max(r => r.COOR_NODE);
            int eL_REDAUX = CII_EL_TBLs.Max(r => r.EL_REDAUX);
            // The starting value is the smallest existing component number, capped at 0. Each new
            // piece takes the next lower number, so new numbers are negative and never collide
            // with existing ones. Minimum 5 starts at 0 and gives -1, -2. Minimum -3 gives -4.
            int ccnt = Math.Min(0, CII_EL_TBLs.Where(r=>r.EL_REF_COMP_NO != null).Count() == 0 ? 0 : CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => (int)r.EL_REF_COMP_NO));

            var r1dbm = new List<DB_RED_TBL>();
            DB_RED_TBL.Read(r1dbm);

            // The elbow list is copied before the loop because elements are added to the table
            // inside it.
            foreach (var r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "ELBOW-REDUCING").ToList())
            {
                double d, d1;
                // A length row is looked up by the size string derived from the elbow's outer
                // diameter in the current length unit. Only the first matching row is used.
                var r2dbm = r1dbm.Where(r => r.RED_PSIZE == ((string)(RalleTro.Extensions.DoubleExtensions.NPSFROMOD(r1.EL_OD, EL_PRITERO.UNIT_L)).PSize())).FirstOrDefault();
                if (r2dbm != null)
                {
                    d = r2dbm.RED_LEN;
                    // The stored length is divided by 25.4 for inch units, so it is held in
                    // millimetres. Without a matching row, 1 inch or 25 mm is used.
                    if (EL_PRITERO.UNIT_L == Unit_Ls.inch) d = d / 25.4;
                }
                else
                    d = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25;
                // A neighbor at the elbow's FROM node qualifies if it is not a reducing elbow, was
                // not made by an earlier split (EL_REDAUX 0) and has a different diameter. Its
                // direction must also be parallel or antiparallel to the elbow's: the absolute dot
                // product must exceed 0.99, about 8 degrees if the vectors are unit length.
                var r2_1 = CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "ELBOW-REDUCING" && r.EL_REDAUX == 0 && r.EL_OD != r1.EL_OD && (r.EL_FROM == r1.EL_FROM || r.EL_TO == r1.EL_FROM)
                        && (r1.EL_REF_VX * r.EL_REF_VX + r1.EL_REF_VY * r.EL_REF_VY + r1.EL_REF_VZ * r.EL_REF_VZ).Abs() > 0.99).FirstOrDefault();
                // This uses the same test at the elbow's TO node.
                var r2_2 = CII_EL_TBLs.Where(r => r.EL_REF_CLASS != "ELBOW-REDUCING" && r.EL_REDAUX == 0 && r.EL_OD != r1.EL_OD && (r.EL_FROM == r1.EL_TO || r.EL_TO == r1.EL_TO)
                        && (r1.EL_REF_VX * r.EL_REF_VX + r1.EL_REF_VY * r.EL_REF_VY + r1.EL_REF_VZ * r.EL_REF_VZ).Abs() > 0.99).FirstOrDefault();
                // At most one neighbor is split per elbow. The FROM side is preferred, and the TO
                // side is used only when no FROM neighbor qualifies.
                if (r2_1 != null || r2_2 != null)
                {
                    eL_ID = eL_ID + 1;
                    cOOR_NODE = cOOR_NODE + 10;
                    eL_REDAUX = eL_REDAUX + 1;
                    if (r2_1 != null)
                    {
                        d1 = r2_1.EL_LEN;
                        // If the piece is longer than the neighbor, it falls back to the default 1
                        // inch or 25 mm.
                        if (d > d1)
                            d = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25;
                        CII_EL_TBLs.Add(new CII_EL_TBL());
                        var r3 = CII_EL_TBLs.Last();
                        // The new piece starts as a field copy of the neighbor, then gets its own
                        // id, nodes, length, markers and component number.
                        CII_EL_TBL.CopyFieldValues(r2_1, r3);
                        r3.EL_ID = eL_ID;
                        // If the neighbor runs into the elbow, the new piece takes the elbow end
                        // and the neighbor now ends at the new node. Otherwise the new piece
                        // starts at the elbow node and the neighbor starts at the new node. Either
                        // way the piece touches the elbow.
                        if (r2_1.EL_TO == r1.EL_FROM)
                        {
                            r3.EL_FROM = cOOR_NODE;
                            r3.EL_TO = r2_1.EL_TO;
                            r2_1.EL_TO = cOOR_NODE;
                        }
                        else
                        {
                            r3.EL_FROM = r2_1.EL_FROM;
                            r3.EL_TO = cOOR_NODE;
                            r2_1.EL_FROM = cOOR_NODE;
                        }
                        // The piece's vector is d along the neighbor's reference direction.
                        r3.EL_DX = d * r2_1.EL_REF_VX;
                        r3.EL_DY = d * r2_1.EL_REF_VY;
                        r3.EL_DZ = d * r2_1.EL_REF_VZ;
                        r3.EL_REDAUX = eL_REDAUX;
                        // Because of the "RE**" class and the nonzero EL_REDAUX, later elbows
                        // never pick this piece as a neighbor.
                        r3.EL_REF_CLASS = "RE**";
                        ccnt = ccnt - 1;
                        r3.EL_REF_COMP_NO = ccnt;
                        // These two fields are cleared so the piece does not keep the neighbor's
                        // values.
                        r3.EL_RBAUX = 0;
                        r3.EL_REF_BRAN = 0;
                        // The neighbor keeps the remaining length d1 - d. For example, with d1 =
                        // 300, d = 50 and direction (1,0,0), the neighbor's DX becomes 250 and the
                        // piece's DX becomes 50.
                        r2_1.EL_DX = (d1 - d) * r2_1.EL_REF_VX;
                        r2_1.EL_DY = (d1 - d) * r2_1.EL_REF_VY;
                        r2_1.EL_DZ = (d1 - d) * r2_1.EL_REF_VZ;

                        // The new node is placed from the neighbor's far end, which was not
                        // renumbered above: far start plus (d1 - d) along the direction, or far
                        // end minus it. In the example, a far node at x = 0 puts the new node at x
                        // = 250. The node inherits the far node's size and COOR_FID.
                        if (r3.EL_TO == r1.EL_FROM)
                        {
                            CII_COOR_TBL r4;
                            r4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1.EL_FROM).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = r4.COOR_FID });
                            var r5 = CII_COOR_TBLs.Last();
                            r5.COOR_X = r4.COOR_X + (d1 - d) * r2_1.EL_REF_VX;
                            r5.COOR_Y = r4.COOR_Y + (d1 - d) * r2_1.EL_REF_VY;
                            r5.COOR_Z = r4.COOR_Z + (d1 - d) * r2_1.EL_REF_VZ;
                            r5.COOR_REF_PSIZEN = r4.COOR_REF_PSIZEN;
                        }
                        else
                        {
                            CII_COOR_TBL r4;
                            r4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_1.EL_TO).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = r4.COOR_FID });
                            var r5 = CII_COOR_TBLs.Last();
                            r5.COOR_X = r4.COOR_X - (d1 - d) * r2_1.EL_REF_VX;
                            r5.COOR_Y = r4.COOR_Y - (d1 - d) * r2_1.EL_REF_VY;
                            r5.COOR_Z = r4.COOR_Z - (d1 - d) * r2_1.EL_REF_VZ;
                            r5.COOR_REF_PSIZEN = r4.COOR_REF_PSIZEN;
                        }
                        // After the split, the elbow's FROM node takes the size value stored on
                        // its TO node.
                        CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).First().COOR_REF_PSIZEN =
                            CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_TO).First().COOR_REF_PSIZEN;
                    }
                    else
                    {
                        // This mirrors the FROM-side split for a neighbor at the elbow's TO node.
                        d1 = r2_2.EL_LEN;
                        if (d > d1)
                            d = EL_PRITERO.UNIT_L == Unit_Ls.inch ? 1 : 25;
                        CII_EL_TBLs.Add(new CII_EL_TBL());
                        var r3 = CII_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r2_2, r3);
                        r3.EL_ID = eL_ID;
                        // If the neighbor leaves the elbow, the piece runs from the elbow node to
                        // the new node. Otherwise the piece runs from the new node into the elbow.
                        if (r1.EL_TO == r2_2.EL_FROM)
                        {
                            r3.EL_FROM = r2_2.EL_FROM;
                            r3.EL_TO = cOOR_NODE;
                            r2_2.EL_FROM = cOOR_NODE;
                        }
                        else
                        {
                            r3.EL_FROM = cOOR_NODE;
                            r3.EL_TO = r2_2.EL_TO;
                            r2_2.EL_TO = cOOR_NODE;
                        }
                        r3.EL_DX = d * r2_2.EL_REF_VX;
                        r3.EL_DY = d * r2_2.EL_REF_VY;
                        r3.EL_DZ = d * r2_2.EL_REF_VZ;
                        r3.EL_REDAUX = eL_REDAUX;
                        r3.EL_REF_CLASS = "RE**";
                        ccnt = ccnt - 1;
                        r3.EL_REF_COMP_NO = ccnt;
                        r3.EL_RBAUX = 0;
                        r3.EL_REF_BRAN = 0;
                        r2_2.EL_DX = (d1 - d) * r2_2.EL_REF_VX;
                        r2_2.EL_DY = (d1 - d) * r2_2.EL_REF_VY;
                        r2_2.EL_DZ = (d1 - d) * r2_2.EL_REF_VZ;

                        // The new node is again measured from the neighbor's unchanged far node.
                        // It is the far end minus (d1 - d) when the neighbor leaves the elbow, and
                        // the far start plus (d1 - d) otherwise.
                        if (r1.EL_TO == r3.EL_FROM)
                        {
                            CII_COOR_TBL r4;
                            r4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_2.EL_TO).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = r4.COOR_FID });
                            var r5 = CII_COOR_TBLs.Last();
                            r5.COOR_X = r4.COOR_X  - (d1 - d) * r2_2.EL_REF_VX;
                            r5.COOR_Y = r4.COOR_Y  - (d1 - d) * r2_2.EL_REF_VY;
                            r5.COOR_Z = r4.COOR_Z  - (d1 - d) * r2_2.EL_REF_VZ;
                            r5.COOR_REF_PSIZEN = r4.COOR_REF_PSIZEN;
                        }
                        else
                        {
                            CII_COOR_TBL r4;
                            r4 = CII_COOR_TBLs.Where(r => r.COOR_NODE == r2_2.EL_FROM).First();
                            CII_COOR_TBLs.Add(new CII_COOR_TBL { COOR_NODE = cOOR_NODE, COOR_FID = r4.COOR_FID });
                            var r5 = CII_COOR_TBLs.Last();
                            r5.COOR_X = r4.COOR_X + (d1 - d) * r2_2.EL_REF_VX;
                            r5.COOR_Y = r4.COOR_Y + (d1 - d) * r2_2.EL_REF_VY;
                            r5.COOR_Z = r4.COOR_Z + (d1 - d) * r2_2.EL_REF_VZ;
                            r5.COOR_REF_PSIZEN = r4.COOR_REF_PSIZEN;
                        }
                        // Here the elbow's TO node takes the size value stored on its FROM node.
                        CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_TO).First().COOR_REF_PSIZEN =
                            CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM).First().COOR_REF_PSIZEN;
                    }
                }
            }
        }
    }
}

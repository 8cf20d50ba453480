/*
 * Rebuilds REST_NOTE_TBLs, the one-row-per-node note table, from the analysis tables on SReport,
 * while keeping user-entered notes and tag validity flags across the rebuild. It first copies
 * those user values into dictionaries keyed by node and then clears the table. It then adds
 * generated text for gaps that differ from STDGap, gaps on types 3 and 14, nozzle equipment
 * numbers, Mu values that differ from the standards, and rigid and spring tags. When isforC2ISO is
 * true it also adds maximum loads and displacements. Every addition first looks up the node's
 * existing row, so later sections extend what earlier ones wrote, and the saved user values are
 * reapplied last.
 */
using RalleTro.Extensions;
using Microsoft.Win32.SafeHandles;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Common.XbimExtensions;
using Xbim.Ifc;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
namespace RalleTro.Tools
{
    /// <summary>
    /// Note Report class
    /// </summary>
    public partial class SReport
    {
        #region " Reports "
        /// <summary>
        /// Regenerates every row from scratch; the only values carried over from the previous
        /// contents are the user notes and the false validity flags saved below. isforC2ISO picks
        /// "$" instead of "," as the separator between input notes for the same node. It also gates
        /// the load and displacement sections.
        /// </summary>
        public void TableFill_REST_NOTE_TBL(bool isforC2ISO)
        {
            //user notes
            var ru = new Dictionary<int, string>();
            // These Where queries are lazy, but each is fully copied into a dictionary before
            // REST_NOTE_TBLs.Clear runs below. If the Clear were moved above these loops, the
            // queries would see an empty list and every user note would be lost.
            var REST_RIGID_USERNOTEs = REST_NOTE_TBLs.Where(r => r.REST_RIGID_USERNOTE != "");
            if (REST_RIGID_USERNOTEs.Count() > 0)
            {                
                foreach (var r1 in REST_RIGID_USERNOTEs)
                {
                    // Dictionary.Add throws if two rows share a REST_NODE. The rebuild below
                    // always checks for an existing row before adding one, so a table produced by
                    // an earlier call has unique nodes.
                    ru.Add(r1.REST_NODE,r1.REST_RIGID_USERNOTE);
                }
            }


            #region "update TABLE - REST_NOTE_TBL"
            // Spring user notes are saved the same way as rigid notes, keyed by node, so they can
            // be written back onto the rebuilt rows.
            var ru_s = new Dictionary<int, string>();
            var REST_SPING_USERNOTEs = REST_NOTE_TBLs.Where(r => r.REST_SPRING_USERNOTE != "");
            if (REST_SPING_USERNOTEs.Count() > 0)
            {             
                foreach (var r1 in REST_SPING_USERNOTEs)
                {
                    ru_s.Add(r1.REST_NODE, r1.REST_SPRING_USERNOTE);
                }
            }
            // Only rows whose rigid tag is flagged invalid are remembered, so the value stored for
            // every key is false.
            var valid_ru = new Dictionary<int, bool>();
            var REST_RIGID_INVALIDs = REST_NOTE_TBLs.Where(r => r.ISC2RIGIDTAG_VALID == false);
            if (REST_RIGID_INVALIDs.Count() > 0)
            {
                foreach (var r1 in REST_RIGID_INVALIDs)
                {
                    valid_ru.Add(r1.REST_NODE, r1.ISC2RIGIDTAG_VALID);
                }
            }

            // Same as the rigid set, for spring tags flagged invalid; every stored value is false.
            var valid_ru_s = new Dictionary<int, bool>();
            var REST_SPRING_INVALIDs = REST_NOTE_TBLs.Where(r => r.ISC2SPRINGTAG_VALID == false);
            if (REST_SPRING_INVALIDs.Count() > 0)
            {
                foreach (var r1 in REST_SPRING_INVALIDs)
                {
                    valid_ru_s.Add(r1.REST_NODE,r1.ISC2SPRINGTAG_VALID);
                }
            }

            string s4 = "";
            // From here on the table holds only what this method adds, so saved user data must
            // already be in the dictionaries above.
            REST_NOTE_TBLs.Clear();
            // The gap notes for the listed restraint types, including the whole switch below, are
            // produced only when a standard gap is set. Types 3 and 14 are handled after this
            // block and do not depend on STDGap.
            if (STDGap != null)
            {
                // Keeps only restraints of the listed types whose gap differs from the standard
                // one. A gap equal to STDGap never gets a note.
                List<RalleTro.CII_REST_TBL> AD = CII_REST_TBLs.Where(r => new[] { 2, 4, 8, 9, 13, 15, 16, 17, 18, 25, 26 }.Contains(r.REST_TYPE) && r.REST_GAP != STDGap).ToList();
                // With the ignore option on, gaps below the standard and zero gaps are also
                // dropped, so only gaps larger than STDGap remain. Example: with STDGap 3, gaps 0,
                // 2 and 6 become just 6.
                if (this.IsIgnore_ZEROAndLessGap) AD.RemoveAll(r => r.REST_GAP < STDGap || r.REST_GAP == 0);
                // An inner join on node, so a restraint with no coordinate row gets no note. A
                // node with several coordinate rows yields one entry, and one appended note, per
                // coordinate row. COOR_VH is carried along for the direction tests in cases 8 and
                // 9.
                var ABs = AD.Join(CII_COOR_TBLs, r1 => r1.REST_NODE, r2 => r2.COOR_NODE, (r1, r2) => new { REST_TYPE = r1.REST_TYPE, REST_GAP_P = r1.REST_GAP_P, REST_NODE = r1.REST_NODE, REST_CNODE = r1.REST_CNODE, COOR_VH = r2.COOR_VH });


            #endregion

            #region "REST_NOTE_INPUT"
            foreach (var r1 in ABs)
                {
                    s4 = "";
                    // Each case turns the restraint type into a compass label. NorthDir "-X" swaps
                    // the labels compared with any other NorthDir value; for example, type 2 reads
                    // N-S when NorthDir is "-X" and E-W otherwise.
                    switch (r1.REST_TYPE)
                    {
                        case 2:
                            if (this.NorthDir == "-X") s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 4:
                            if (this.NorthDir == "-X") s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 8:
                            // A zero-length COOR_VH means no direction is known, so the note
                            // covers all four directions. A vector counts as along X or along Z
                            // only when that component's magnitude exceeds 0.99. Any other vector,
                            // including one pointing mostly along Y, falls to the GUIDE label.
                            if (r1.COOR_VH.Length == 0)
                            {
                                s4 = "N-S-E-W: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else if (Math.Abs(r1.COOR_VH.X) > 0.99)
                            {
                                if (this.NorthDir == "-X") s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                                else s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else if (Math.Abs(r1.COOR_VH.Z) > 0.99)
                            {
                                if (this.NorthDir == "-X") s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                                else s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else
                            {
                                s4 = "GUIDE: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            break;
                        case 9:
                            // Same tests as case 8, but the N-S and E-W labels for the X and Z
                            // branches are swapped relative to it.
                            if (r1.COOR_VH.Length == 0)
                            {
                                s4 = "N-S-E-W: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else if (Math.Abs(r1.COOR_VH.X) > 0.99)
                            {
                                if (this.NorthDir == "-X") s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                                else s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else if (Math.Abs(r1.COOR_VH.Z) > 0.99)
                            {
                                if (this.NorthDir == "-X") s4 = "E-W: GAP = " + r1.REST_GAP_P.ToString();
                                else s4 = "N-S: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            else
                            {
                                s4 = "GUIDE: GAP = " + r1.REST_GAP_P.ToString();
                            }
                            break;
                        case 13:
                            if (this.NorthDir == "-X") s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 15:
                            if (this.NorthDir == "-X") s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 16:
                            if (this.NorthDir == "-X") s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        // Type 17 is labelled UP with no dependence on NorthDir.
                        case 17:
                            s4 = "UP: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 18:
                            if (this.NorthDir == "-X") s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                            else s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                            break;
                        case 25:
                            // Finds, at the same node, a restraint whose REST_ID equals its
                            // REST_LELBOWID and whose REST_UP is false. It then takes the first
                            // elbow row whose EL_RESAUX matches that ID. If nothing matches, or
                            // the elbow's horizontal direction has zero length, s4 stays empty,
                            // and that empty text is still stored or appended below.
                            var EL1 = CII_REST_TBLs.Where(r => r.REST_ID == r.REST_LELBOWID && r.REST_UP == false && r.REST_NODE == r1.REST_NODE).Join(CII_EL_TBLs, r => r.REST_ID, r2 => r2.EL_RESAUX, (r, r2) => r2).FirstOrDefault();
                            if (EL1 != null)
                            {
                                // Y is forced to 0 so only the horizontal direction of the elbow
                                // reference vector is tested. Example: (0.2, y, -5) normalizes to
                                // about (0.04, 0, -0.9992). With NorthDir "-X" that gives WEST;
                                // otherwise it gives SOUTH.
                                var VU1 = new Vector3D(EL1.EL_REF_VX, 0, EL1.EL_REF_VZ);
                                if (VU1.Length > 0)
                                {
                                    VU1.Normalize();
                                    if (this.NorthDir == "-X")
                                    {
                                        if (VU1.X > 0.99) s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.X < -0.99) s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.Z > 0.99) s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.Z < -0.99) s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                                        else s4 = "DIRECTION (TBD): GAP = " + r1.REST_GAP_P.ToString();
                                    }
                                    else
                                    {
                                        if (VU1.Z > 0.99) s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.Z < -0.99) s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.X < -0.99) s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU1.X > 0.99) s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                                        else s4 = "DIRECTION (TBD): GAP = " + r1.REST_GAP_P.ToString();
                                    }
                                }
                            }
                            break;
                        case 26:
                            // Mirror of case 25: it matches REST_RELBOWID instead of
                            // REST_LELBOWID, and every sign test is reversed, so the same vector
                            // gets the opposite compass label.
                            var EL2 = CII_REST_TBLs.Where(r => r.REST_ID == r.REST_RELBOWID && r.REST_UP == false && r.REST_NODE == r1.REST_NODE).Join(CII_EL_TBLs, r => r.REST_ID, r2 => r2.EL_RESAUX, (r, r2) => r2).FirstOrDefault();
                            if (EL2 != null)
                            {
                                var VU2 = new Vector3D(EL2.EL_REF_VX, 0, EL2.EL_REF_VZ);
                                if (VU2.Length > 0)
                                {
                                    VU2.Normalize();
                                    if (this.NorthDir == "-X")
                                    {
                                        if (VU2.X < -0.99) s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.X > 0.99) s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.Z < -0.99) s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.Z > 0.99) s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                                        else s4 = "DIRECTION (TBD): GAP = " + r1.REST_GAP_P.ToString();
                                    }
                                    else
                                    {
                                        if (VU2.Z < -0.99) s4 = "NORTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.Z > 0.99) s4 = "SOUTH: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.X > 0.99) s4 = "EAST: GAP = " + r1.REST_GAP_P.ToString();
                                        else if (VU2.X < -0.99) s4 = "WEST: GAP = " + r1.REST_GAP_P.ToString();
                                        else s4 = "DIRECTION (TBD): GAP = " + r1.REST_GAP_P.ToString();
                                    }
                                }
                            }
                            break;
                        case 3:
                            break;
                        case 5:
                            break;
                        case 6:
                            break;
                        case 7:
                            break;
                        case 10:
                            break;
                        case 11:
                            break;
                        case 12:
                            break;
                        case 14:
                            break;
                    }

                    // Merges into the node's existing row if there is one. This keeps the table at
                    // one row per node, and several gap entries for a node end up in a single
                    // REST_NOTE_INPUT string.
                    var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.REST_NODE);
                    if (rn1 == null)
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.REST_NODE, REST_NOTE_INPUT = s4 });
                    }
                    else
                    {
                        // "$" joins entries when isforC2ISO is true, "," otherwise. Example: "E-W:
                        // GAP = 5" followed by "UP: GAP = 2" becomes "E-W: GAP = 5$UP: GAP = 2".
                        if (isforC2ISO)
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "$" + s4;
                        else
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "," + s4;
                    }
                }
            }

            // Types 3 and 14 get a gap note whenever the gap is nonzero, whether or not STDGap is
            // set or the gap matches it.
            var ADx = CII_REST_TBLs.Where(r => new[] { 3, 14 }.Contains(r.REST_TYPE) && r.REST_GAP != 0);
            foreach (var r1 in ADx)
            {
                s4 = "";
                // Type 3 is written as UPPER/LOWER. Every other row here is type 14, whose note
                // repeats the same gap value as the free downward travel.
                if (r1.REST_TYPE == 3)
                    s4 = "UPPER/LOWER: GAP = " + r1.REST_GAP_P.ToString();
                else
                    s4 = "LOWER: GAP = " + r1.REST_GAP_P.ToString() + " FREE TO MOVE DOWN " + r1.REST_GAP_P.ToString();
                var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.REST_NODE);
                if (rn1 == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.REST_NODE, REST_NOTE_INPUT = s4 });
                }
                else
                {
                    if (isforC2ISO)
                        rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "$" + s4;
                    else
                        rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "," + s4;
                }
            }


            // Every nozzle with a non-empty EQUIPNO adds a note at its node, merged with any gap
            // notes already there.
            foreach (var r1 in L_NOZZLES_TBLs.Where(r => r.EQUIPNO != ""))
            {
                s4 = "NOZ: " + r1.EQUIPNO;
                var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.NODE);
                if (rn1 == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.NODE, REST_NOTE_INPUT = s4 });
                }
                else
                {
                    if (isforC2ISO)
                        rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "$" + s4;
                    else
                        rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "," + s4;
                }
            }


            // Runs only when a standard Mu is set. It notes types 3 and 14 whose Mu differs from
            // it, prefixed by the restraint's REST_TYPE_S_P text.
            if (STDMu != null)
            {
                var els = new List<CII_REST_TBL>();
                els = CII_REST_TBLs.Where(r => new[] { 3, 14 }.Contains(r.REST_TYPE) && r.REST_MU != STDMu).ToList();
                // With the ignore option on, a Mu of zero gets no note even though it differs from
                // STDMu.
                if (this.IsIgnore_ZEROMu) els.RemoveAll(r => r.REST_MU == 0);
                foreach (var r2 in els)
                {
                    s4 = r2.REST_TYPE_S_P + ": Mu = " + r2.REST_MU_P.ToString();
                    var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r2.REST_NODE);
                    if (rn1 == null)
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r2.REST_NODE, REST_NOTE_INPUT = s4 });
                    }
                    else
                    {
                        if (isforC2ISO)
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "$" + s4;
                        else
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "," + s4;
                    }
                }
            }


            // Lateral Mu notes for types 2, 4, 8 and 9 need both STDMuLateral and a particular
            // licensed company value. Otherwise the block is skipped.
            if (STDMuLateral != null && MyLicense.Company == Companies.GARNEMEX)
            {
                var els = new List<CII_REST_TBL>();
                els = CII_REST_TBLs.Where(r => new[] { 2, 4, 8, 9 }.Contains(r.REST_TYPE) && r.REST_MU != STDMuLateral).ToList();
                if (this.IsIgnore_ZEROMuLateral) els.RemoveAll(r => r.REST_MU == 0);
                foreach (var r2 in els)
                {
                    // Unlike the Mu notes for types 3 and 14, the type text here is upper-cased.
                    s4 = r2.REST_TYPE_S_P.ToUpper() + ": Mu = " + r2.REST_MU_P.ToString();
                    var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r2.REST_NODE);
                    if (rn1 == null)
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r2.REST_NODE, REST_NOTE_INPUT = s4 });
                    }
                    else
                    {
                        if (isforC2ISO)
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "$" + s4;
                        else
                            rn1.REST_NOTE_INPUT = rn1.REST_NOTE_INPUT + "," + s4;
                    }
                }
            }
            #endregion

            #region "REST_RIGID_TAG"
            // Every restraint row with a non-empty tag contributes. Several tagged restraints at
            // one node are joined with ",", whatever isforC2ISO is. A row created here carries
            // only the tag, with no input note.
            var r5s = CII_REST_TBLs.Where(r => r.REST_TAG != "").Select(r => new { NODE = r.REST_NODE, TAG = r.REST_TAG });
            foreach (var r1 in r5s)
            {
                var rn5 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.NODE);
                if (rn5 == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.NODE, REST_RIGID_TAG = r1.TAG });
                }
                else
                {
                    // An empty tag on the existing row is replaced rather than appended to, so no
                    // leading comma appears.
                    if (rn5.REST_RIGID_TAG == "")
                        rn5.REST_RIGID_TAG = r1.TAG;
                    else
                        rn5.REST_RIGID_TAG = rn5.REST_RIGID_TAG + "," + r1.TAG;
                }
            }

            #endregion

            #region "REST_SPRING_TAG"
            // Spring tags come from the hanger table and go into REST_SPRING_TAG, merged the same
            // way as rigid tags.
            var r5_HTs = L_HANGERS_TBLs.Where(r => r.HGR_TAG != "").Select(r => new { NODE = r.NODE, TAG = r.HGR_TAG });
            foreach (var r1 in r5_HTs)
            {
                var rn5 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.NODE);
                if (rn5 == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.NODE, REST_SPRING_TAG = r1.TAG });
                }
                else
                {
                    if (rn5.REST_SPRING_TAG == "")
                        rn5.REST_SPRING_TAG = r1.TAG;
                    else
                        rn5.REST_SPRING_TAG = rn5.REST_SPRING_TAG + "," + r1.TAG;
                }
            }
            #endregion

            #region "LOADS"
            // Loads are written only when they are requested and the output is for C2ISO. They go
            // into REST_NOTE_OUTPUT, which is separate from the input notes built above.
            if (this.IsShow_Loads && isforC2ISO)
            {
                var ss1 = "";               
                // Dots are stripped from the force unit text, and "kN" values are printed with one
                // decimal while all other units are rounded to whole numbers. Example: "N."
                // becomes "N"; FX -1234.4 and FZ 56.7 with FY 0 give "Fx=-1234N, Fz=57N".
                var iss = FUNITS2.Replace(".", "");
                var sp = "0";
                if (iss == "kN") sp = "0.0";

                // Only rows whose CASE is "MAX" are used. Each one overwrites the node's output,
                // so if a node has several MAX rows, the last one wins.
                foreach (var l in LOADS_TBLs.Where(r => r.CASE == "MAX"))
                {
                    ss1 = "";
                    // Skewed loads are shown as the vertical value plus absolute axial and lateral
                    // components. DisplayOpt 12 only changes the vertical label from Fy to Fv
                    // here.
                    if  (l.IsSkewed)
                    {
                        if (l.FY.Abs() > 0) ss1 = (this.DisplayOpt == 12 ? "Fv=" : "Fy=") + l.FY.ToString(sp) + iss;
                        if (l.FA_ABS > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fa=" + l.FA_ABS.ToString(sp) + iss;
                        if (l.FL_ABS > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fl=" + l.FL_ABS.ToString(sp) + iss;
                    }
                    else
                    {
                        // DisplayOpt 12 prints vertical, FN and FE components; any other value
                        // prints the global FX, FY and FZ. A component is written only when its
                        // magnitude is above zero.
                        if (this.DisplayOpt == 12)
                        {
                            if (l.FY.Abs() > 0) ss1 = "Fv=" + l.FY.ToString(sp) + iss;
                            if (l.FN.Abs() > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fn=" + l.FN.ToString(sp) + iss;
                            if (l.FE.Abs() > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fe=" + l.FE.ToString(sp) + iss;
                        }
                        else
                        {
                            if (l.FX.Abs() > 0) ss1 = "Fx=" + l.FX.ToString(sp) + iss;
                            if (l.FY.Abs() > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fy=" + l.FY.ToString(sp) + iss;
                            if (l.FZ.Abs() > 0) ss1 = ss1 + (ss1 != "" ? ", " : "") + "Fz=" + l.FZ.ToString(sp) + iss;
                        }
                    }
                    // A MAX row with all components zero still produces a note, so the node shows
                    // "NO LOADS" rather than nothing.
                    if (ss1 == "") ss1 = "NO LOADS";
                   var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == l.NODE);
                    if (rn1 == null)
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = l.NODE, REST_NOTE_OUTPUT = ss1 });
                    }
                    else
                    {
                        // The load text replaces whatever output the node already had. This
                        // section must run before the displacement section, which appends to this
                        // field; in the other order, the loads would erase the displacements.
                        rn1.REST_NOTE_OUTPUT = ss1;
                    }
                }
            }
            #endregion
            #region "Displacements"
            // Displacements are written only when requested and for C2ISO output. They are
            // appended to REST_NOTE_OUTPUT after any load text.
            if (this.IsShow_Displacements && isforC2ISO)
            {
                var ss1 = "";
                // Trailing dots are removed from the unit. Millimetres are rounded to whole
                // numbers, and every other unit gets one decimal.
                var iss = DISUNITS.Replace("mm.", "mm").Replace("inch.", "in").Replace("in.", "in");
                var sp = "0";
                if (iss  != "mm") sp = "0.0";

                // Only bend reference nodes and nodes that have loads are reported. The list can
                // hold duplicates, which does not matter for the Contains test below.
                List<int> nodes_Interest = CII_BEND_TBLs.Select(r => r.BEND_REF_NODE).ToList();
                nodes_Interest.AddRange(LOADS_TBLs.Select(r => r.NODE).Distinct().ToList());

                // A left join with the coordinate table. A displacement with no coordinate row
                // gets a zero VH vector, so both of its horizontal components are tested against
                // the lateral limit. A node with several coordinate rows is processed once per
                // row.
                var r3Ds = DISPLACEMENTS_TBLs.Where(r => nodes_Interest.Contains(r.NODE)).GroupJoin(CII_COOR_TBLs, r1 => r1.NODE, r2 => r2.COOR_NODE,
                    (r1, r3D) => new { r1 = r1, r3D = r3D }).SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r2) => new { dISPLACEMENTS_TBL = a.r1, VH = r2 != null ? r2.COOR_VH : new Vector3D() });
                foreach (var r1 in r3Ds)
                {
                    ss1 = "";
                    // Skewed points that are not flat-turn elbows report their axial, lateral and
                    // lift-off values. Each is compared against its shared ShowLimit threshold as
                    // is, without taking an absolute value.
                    if (r1.dISPLACEMENTS_TBL.IsSkewed && !r1.dISPLACEMENTS_TBL.IsFlatTurnElbow)
                    {
                        if (r1.dISPLACEMENTS_TBL.DA_MAX >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement)
                        {
                            ss1 = "Da=" + r1.dISPLACEMENTS_TBL.DA_MAX.ToString(sp) + iss;
                        }
                        if (r1.dISPLACEMENTS_TBL.DL_MAX >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                        {
                            ss1 = ss1 + (ss1 != "" ? ", " : "") + "Dl=" + r1.dISPLACEMENTS_TBL.DL_MAX.ToString(sp) + iss;
                        }
                        if (r1.dISPLACEMENTS_TBL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            ss1 = ss1 + (ss1 != "" ? ", " : "") + "Lift Off=" +r1.dISPLACEMENTS_TBL.DY_LIFTOFF.ToString(sp) + iss;
                        }
                    }
                    else
                    {

                        // Dx counts as axial when the pipe direction runs along X (|VH.X| > 0.99)
                        // and as lateral otherwise, so it is checked against the matching limit
                        // using its magnitude. Example: with VH (1,0,0), a DX_MAX of -12.3 is
                        // compared as 12.3 against the axial limit. If it passes, it prints as
                        // "Dx=-12mm".
                        if (
                            (r1.VH.X.Abs() > 0.99 && r1.dISPLACEMENTS_TBL.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) ||
                            (r1.VH.X.Abs() <= 0.99 && r1.dISPLACEMENTS_TBL.DX_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                            )

                        {
                            ss1 = "Dx=" + r1.dISPLACEMENTS_TBL.DX_MAX.ToString(sp) + iss;                            
                        }
                        // Same rule as Dx, using the Z direction component and DZ_MAX.
                        if (
                            (r1.VH.Z.Abs() > 0.99 && r1.dISPLACEMENTS_TBL.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_AxialDisplacement) ||
                            (r1.VH.Z.Abs() <= 0.99 && r1.dISPLACEMENTS_TBL.DZ_MAX.Abs() >= DISPLACEMENTS_TBL.ShowLimit_LateralDisplacement)
                            )
                        {
                            ss1 = ss1 + (ss1 != "" ? ", " : "") + "Dz=" + r1.dISPLACEMENTS_TBL.DZ_MAX.ToString(sp) + iss;
                        }
                        // Lift-off is tested against its own limit, whatever the pipe direction.
                        if (r1.dISPLACEMENTS_TBL.DY_LIFTOFF >= DISPLACEMENTS_TBL.ShowLimit_LiftOffDisplacement)
                        {
                            ss1 = ss1 + (ss1 != "" ? ", " : "") + "Lift Off=" + r1.dISPLACEMENTS_TBL.DY_LIFTOFF.ToString(sp) + iss;
                        }                        
                    }
                    // Unlike loads, a point with nothing above its limits adds no text and creates
                    // no row.
                    if (string.IsNullOrEmpty(ss1)) continue;
                    var rn1 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r1.dISPLACEMENTS_TBL.NODE);
                    if (rn1 == null)
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r1.dISPLACEMENTS_TBL.NODE, REST_NOTE_OUTPUT = ss1 });
                    }
                    else
                    {
                        // Displacement text is joined to existing output with "$", so a node with
                        // loads reads like "Fy=-500N$Dx=12mm".
                        if (string.IsNullOrEmpty(rn1.REST_NOTE_OUTPUT)) rn1.REST_NOTE_OUTPUT = ss1;
                        else rn1.REST_NOTE_OUTPUT = rn1.REST_NOTE_OUTPUT + "$" + ss1;
                    }
                }
            }
            #endregion



            // Reapplies saved rigid user notes once every generated row exists. If a node no
            // longer has a row, a new row holding only the note is created, so user notes are
            // never dropped by the rebuild.
            if (ru.Count > 0)
            {
                foreach (var r4 in ru.Where(r => r.Value != ""))
                {
                    var r5 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r4.Key);
                    if (r5 != null)
                    {
                        r5.REST_RIGID_USERNOTE = r4.Value; 
                    }
                    else
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r4.Key, REST_RIGID_USERNOTE = r4.Value  });
                    }
                }
            }

            // Spring user notes are restored the same way, including creating a row when the node
            // has none.
            if (ru_s.Count() > 0)
            {
                //update TABLE - REST_NOTE_TBL
                foreach (var r4 in ru_s.Where(r => r.Value != ""))
                {
                    var re = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r4.Key);
                    if (re != null)
                    {

                        re.REST_SPRING_USERNOTE = r4.Value;                            
                    }
                    else
                    {
                        REST_NOTE_TBLs.Add(new REST_NOTE_TBL { REST_NODE = r4.Key,  REST_SPRING_USERNOTE = r4.Value});

                    }

                }
            }

            // Invalid rigid-tag flags are written back only onto rows that exist after the
            // rebuild. A node with no generated row and no user note loses its flag.
            if (valid_ru.Count() > 0)
            {
                foreach (var r4 in valid_ru)
                {
                    var re = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r4.Key);
                    if (re != null)
                    {
                        re.ISC2RIGIDTAG_VALID = r4.Value;
                    }
                }
            }

            // Same restoration for spring-tag flags, again only onto existing rows.
            if (valid_ru_s.Count() > 0)
            {
                foreach (var r4 in valid_ru_s)
                {
                    var re = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == r4.Key);
                    if (re != null)
                    {
                        re.ISC2SPRINGTAG_VALID = r4.Value;
                    }
                }
            }
        }
        #endregion
    }
}

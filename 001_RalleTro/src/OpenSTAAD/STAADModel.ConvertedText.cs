/*
 * Builds the text of a STAAD SPACE input deck from this model's nodes, members, member attribute
 * dictionaries and SteelLoad3Ds, appending each block to one StringBuilder and returning it. It
 * first fixes the output length and force units and the coordFactor that scales stored lengths
 * into them, and every later block that writes a coordinate or a load distance reuses these
 * values. Blocks run in a fixed order: job information, units, joints, member incidences, section
 * tables, constants and reference data, supports, reference and primary loads, then two starred
 * lines with the reference node and rotation angle. Most blocks are skipped when their source
 * collection is empty, so a model with no nodes, members, attributes or loads yields only the
 * header, the unit line, CONSTANTS and the starred trailer.
 */
using RalleTro.Extensions;
using RalleTro.Steel;
using RalleTro.Tools;
using System;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Text;

namespace RalleTro.OpenSTAAD
{
    public partial class STAADModel
    {
        /// <summary>
        /// Coordinates, beta angles, reference vectors and load values go through ci or
        /// FormattableString.Invariant, so their decimal separator is always a point; the job date
        /// and the starred trailer are formatted with the current culture.
        /// </summary>
        public StringBuilder ReturnStringsforSaveConvertedSTAAD()
        {
            var output = new StringBuilder();
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            output.AppendLine("STAAD SPACE");
            output.AppendLine("START JOB INFORMATION");

            // The user name and the current date come from the machine running the export, so two
            // exports of the same model differ in these lines.
            output.AppendLine("ENGINEER NAME " + Environment.UserName);
            output.AppendLine("JOB NAME " + FileName);
            output.AppendLine("ENGINEER DATE " + DateTime.Now.ToString("dd-MMM-yyyy"));

            output.AppendLine("END JOB INFORMATION");
            output.AppendLine();

            // Lunit and Famunit start from the model's length unit: metres and millimetres pair
            // with NEWTON, and anything else is written as FEET with POUND.
            string Lunit = "";
            string Famunit = "";
            string _f = "";
            if (Unit_L == Unit_Ls.m)
            {
                Lunit = "METER";
                Famunit = "NEWTON";
            }
            else if (Unit_L == Unit_Ls.mm)
            {
                Lunit = "MMS";
                Famunit = "NEWTON";
            }
            else
            {
                Lunit = "FEET";
                Famunit = "POUND";
            }

            //force unit follows the unit used by most load tables
            if (SteelLoad3Ds.Where(r => r.LOAD_TBL != null).Count() > 0)
            {
                // Only records with a LOAD_TBL take part in the vote. The FUNITS value shared by
                // the most tables wins, and on a tie the unit met first in SteelLoad3Ds wins,
                // because GroupBy keeps first-appearance order and OrderByDescending is stable.
                var loadTables = SteelLoad3Ds.Where(r => r.LOAD_TBL != null).Select(r => r.LOAD_TBL).ToList();
                var forceUnit = loadTables.GroupBy(gr => gr.FUNITS).OrderByDescending(gr => gr.Count()).First().Key.ToUpper();
                // Values are compared after ToUpper, so 'kn' and 'KN' both give KNS; an
                // unrecognised unit leaves the default chosen from the length unit in place.
                if (forceUnit == "KN")
                    Famunit = "KNS";
                else if (forceUnit == "KIP")
                    Famunit = "KIP";
                else if (forceUnit == "LB" || forceUnit == "LBF" || forceUnit == "LBS")
                    Famunit = "POUND";
                else if (forceUnit == "NEWTON" || forceUnit == "NEWTONS")
                    Famunit = "NEWTON";
            }
            // The chosen pair is written as, for example, 'UNIT METER KNS'. Every coordinate and
            // load written afterwards must already be in these units.
            output.AppendLine("UNIT " + Lunit + " " + Famunit);
            output.AppendLine();

            // _f and number set the same precision: three decimals for metres, two for feet and
            // none for millimetres. _f formats joint coordinates, while number is passed to Round
            // for load distances.
            _f = Unit_L == Unit_Ls.m ? "0.000" : (Unit_L == Unit_Ls.ft ? "0.00" : "0");
            int number = Unit_L == Unit_Ls.m ? 3 : (Unit_L == Unit_Ls.ft ? 2 : 0);//10.503

            // Famunit must be final before this line, since loadRoundNum depends on it and every
            // load filter and load line below uses it.
            int loadRoundNum = Famunit == "KNS" ? 1 : 2; //loads in KNS are rounded to 0.1KN

            //convert coordinate unit
            var coordFactor = 1.0;
            // coordFactor maps the length unit of EL_PRITERO onto Unit_L. With a millimetre
            // source, 1500 becomes 1.5 when writing metres and about 4.92 (1500/304.8) when
            // writing feet.
            if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
            {
                if (Unit_L == Unit_Ls.m)      
                    coordFactor = 1.0 / 1000.0;
                else if (Unit_L == Unit_Ls.mm) 
                    coordFactor = 1.0;
                else
                    coordFactor = 1.0 / 304.8;
            }
            else // in inch or feet
            {
                // Any source that is not millimetres is scaled as inches: 0.0254 to metres, 25.4
                // to millimetres and 1/12 to feet, so 120 becomes 10.0 in feet.
                if (Unit_L == Unit_Ls.m)
                    coordFactor = 2.54 / 100.0;
                else if (Unit_L == Unit_Ls.mm)
                    coordFactor = 254.0 / 10.0;
                else
                    coordFactor = 1.0 / 12.0;
            }

            // Most sections below follow this pattern: a header only when the source is non-empty,
            // then a blank separator line.
            if (Nodes.Count > 0)
            {
                //ReturnStringsforSaveConvertedSTAAD Nodes Start
                output.AppendLine("JOINT COORDINATES");
                // Joints are sorted by No and written as 'No X Y Z;'. With a mm source and metre
                // output, node 7 at (1500, 0, 2250) becomes '7 1.500 0.000 2.250;'.
                foreach (var n in Nodes.OrderBy(n => n.No))
                {
                    output.AppendLine($"{n.No} {(n.CoordPoint.X * coordFactor).ToString(_f, ci)} {(n.CoordPoint.Y * coordFactor).ToString(_f, ci)} {(n.CoordPoint.Z * coordFactor).ToString(_f, ci)};");
                }
                output.AppendLine();
            }

            if (Members.Count > 0)
            {
                //ReturnStringsforSaveConvertedSTAAD Member 
                output.AppendLine("MEMBER INCIDENCES");

                // Both joins are inner joins against Nodes. A member whose N1 or N2 has no
                // matching node number is left out of the incidences, and a node number present
                // twice in Nodes would repeat the member line.
                foreach (var item in Members.Join(Nodes, r1 => r1.N1, r2 => r2.No, (r1, r2) => new { r1, r2 }).
                    Join(Nodes, m => m.r1.N2, r3 => r3.No, (m, r3) => new { m, r3 }).OrderBy(x => x.m.r1.ID).
                    Select(x => new { ID = x.m.r1.ID, Name = x.m.r1.Name, Node1 = x.m.r2.No, Node2 = x.r3.No }))
                {
                    // Lines are ordered by member ID and carry only the ID and the two node
                    // numbers.
                    output.AppendLine($"{item.ID} {item.Node1} {item.Node2} ;");
                } //must link Nodes to Members
                output.AppendLine();
            }


            if (Members.Count > 0)
            {
                //ReturnStringsforSaveConvertedSTAAD member section
                foreach (var memberStandard in Members.Select(r => (r.MemberStandard)).Distinct())
                {
                    // One MEMBER PROPERTY header is written for each distinct MemberStandard
                    // value, upper-cased.
                    output.AppendLine("MEMBER PROPERTY " + memberStandard.ToString().ToUpper());

                    // Within a standard, members are grouped by SecName and each group is keyed by
                    // its smallest ID, so section lines come out ordered by the lowest member that
                    // uses each section.
                    foreach (var item in Members.Where(r => r.MemberStandard == memberStandard).GroupBy(r => r.SecName).Select(gr => new ValueTuple<string, int>(gr.Key, gr.Min(r => r.ID))).OrderBy(r => r.Item2))
                    {
                        var range = item.Item2.ToString();
                        var ce = item.Item2;

                        // This list is filtered by SecName only, so it gathers every member with
                        // that section name, whatever its MemberStandard.
                        var actualmemberForSectionTable = Members.Where(k => k.SecName == item.Item1).OrderBy(k => k.ID);
                        foreach (var an in actualmemberForSectionTable)
                        {
                            // A gap in consecutive IDs closes the current run and opens a new one.
                            // For IDs 1, 2, 3, 7, 8 the text grows from '1' to '1 TO 3 7', and the
                            // closing step below makes it '1 TO 3 7 TO 8'.
                            if (an.ID > ce + 1)
                            {
                                range = $"{range} TO {ce} {an.ID}";
                            }
                            ce = an.ID;
                        }
                        // The last run is always closed, so a single member 5 is written as '5 TO
                        // 5'.
                        range = $"{range} TO {ce}";

                        // Gives a line such as '1 TO 3 7 TO 8 TABLE ST' followed by the section
                        // name.
                        output.AppendLine(range + " TABLE ST " + item.Item1);
                    }
                    output.AppendLine();
                }
            }

            //ReturnStringsforSaveConvertedSTAAD Beta
            output.AppendLine("CONSTANTS");
            // CONSTANTS is always written, even when no member has a non-zero BetaDeg; in that
            // case no BETA lines and no blank line follow it.
            if (Members.Where(r => r.BetaDeg != 0).Count() > 0)
            {
                // Members are grouped by exact BetaDeg value. Each angle group is ordered by its
                // lowest member ID and then compressed with the same gap rule used for the section
                // tables.
                foreach (var item in Members.Where(r => r.BetaDeg != 0).GroupBy(gr => gr.BetaDeg).
                                                    Select(gr => new ValueTuple<int, double>(gr.Min(r => r.ID), gr.Key)).OrderBy(r => r.Item1))
                {
                    var range = item.Item1.ToString();
                    var ce = item.Item1;

                    var actualmemberForSectionTable = Members.Where(k => k.BetaDeg == item.Item2).OrderBy(k => k.ID);
                    foreach (var an in actualmemberForSectionTable)
                    {
                        if (an.ID > ce + 1)
                        {
                            range = $"{range} TO {ce} {an.ID}";
                        }
                        ce = an.ID;
                    }
                    range = $"{range} TO {ce}";

                    // Members 4, 5 and 6 at 90 give 'BETA 90 MEMB 4 TO 6'.
                    output.AppendLine(FormattableString.Invariant($"BETA {item.Item2} MEMB {range}"));
                }
                output.AppendLine();
            }


            if (MemberBetaFlags.Count > 0)
            {
                // Beta flags are written as lines starting with an asterisk, which STAAD reads as
                // comments. The header appears whenever the collection has entries, even if every
                // value is blank and no flag line follows.
                output.AppendLine("* MEMBER BETA FLAGS");
                foreach (var item in MemberBetaFlags.OrderBy(k => k.Key))
                {
                    // Entries whose value is null or whitespace are skipped; the rest appear in
                    // key order.
                    if (!string.IsNullOrWhiteSpace(item.Value))
                        output.AppendLine($"* {item.Key} {item.Value}");
                }
                output.AppendLine();
            }

            if (MemberRefVector.Count > 0)
            {
                output.AppendLine("REFERENCE VECTOR");
                // Each entry is written in key order as the key followed by the three tuple
                // components, each formatted with ci.
                foreach (var item in MemberRefVector.OrderBy(k => k.Key))
                {
                    var rv = item.Value;
                    output.AppendLine($"{item.Key} {rv.Item1.ToString(ci)} {rv.Item2.ToString(ci)} {rv.Item3.ToString(ci)}");
                }
                output.AppendLine();
            }

            if (MemberRefJoints.Count > 0)
            {
                output.AppendLine("REFJT");
                // Each key is paired with its value in key order. The value goes through plain
                // interpolation, not ci.
                foreach (var item in MemberRefJoints.OrderBy(k => k.Key))
                {
                    output.AppendLine($"{item.Key} {item.Value}");
                }
                output.AppendLine();
            }


            #region SUPPORTS
            // Candidate support locations are the distinct plan positions (X, Z) of the first node
            // of each Column member, matched by exact double equality of the unscaled coordinates.
            var supportsLocation = Members.Where(r => r.BeamType == BeamTypes.Column).
                                           Select(r => new ValueTuple<double, double>(r.SteelNode1.CoordPoint.X, r.SteelNode1.CoordPoint.Z)).
                                           GroupBy(gr => new ValueTuple<double, double>(gr.Item1, gr.Item2)).
                                           Select(gr => new ValueTuple<double, double>(gr.Key.Item1, gr.Key.Item2));
            if (supportsLocation.Count() > 0)
            {
                output.AppendLine("SUPPORTS");
                foreach (var item in supportsLocation)
                {
                    // For each location, this takes members of any type whose first node has that
                    // X and Z. It drops any whose first node is the start or end node of a
                    // transverse or longitudinal beam; the two left joins with DefaultIfEmpty and
                    // the null check act as a 'not connected' filter. It then keeps the candidate
                    // with the lowest Y. Nodes are matched by SteelNode equality.
                    var fixedColumn = (from column in Members.Where(r => r.SteelNode1.CoordPoint.X == item.Item1 && r.SteelNode1.CoordPoint.Z == item.Item2)
                                       join beamJoin in Members.Where(r => r.BeamType == BeamTypes.TransBeam || r.BeamType == BeamTypes.LongiBeam)
                                            on column.SteelNode1 equals beamJoin.SteelNode1 into beams
                                       from beam in beams.DefaultIfEmpty()
                                       join beam2Join in Members.Where(r => r.BeamType == BeamTypes.TransBeam || r.BeamType == BeamTypes.LongiBeam)
                                            on column.SteelNode1 equals beam2Join.SteelNode2 into beams2
                                       from beam2 in beams2.DefaultIfEmpty()
                                       where beam == null && beam2 == null
                                       orderby column.SteelNode1.CoordPoint.Y
                                       select column).FirstOrDefault();
                    // A location where every candidate touches such a beam gets no FIXED line, but
                    // the SUPPORTS header is still written once any Column exists.
                    if (fixedColumn != null)
                    {
                        output.AppendLine($"{fixedColumn.SteelNode1.No} FIXED");
                    }


                }
                output.AppendLine();
            }
            #endregion


            // The load blocks read LOAD_TBL_NEW on every record without a null check, so each
            // record in SteelLoad3Ds needs it set.
            if (SteelLoad3Ds.Count > 0)
            {
                //Reference Load 13
                output.AppendLine("DEFINE REFERENCE LOADS");
                // The reference load definition always includes a self-weight factor of -1.1 in Y.
                output.AppendLine($"SELFWEIGHT Y -1.1");

                //ReturnStringsforSaveConvertedSTAAD LOAD 3 (PE-Y)
                var lLoadPY_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FY_E_STAAD.Round(loadRoundNum) != 0).
                                               OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // Each load block filters records on a force component passed through
                // Round(loadRoundNum), orders them by BeamID then DisPipeFromColumn, and writes
                // its header only when at least one record survives.
                if (lLoadPY_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD R3 LOADTYPE Dead  TITLE EMPTY PIPE (PE-Y)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadPY_NEW)
                    {
                        // Each line reads 'BeamID CON GY force distance'. The distance is
                        // DisPipeFromColumn times coordFactor, rounded with number, so 600 from a
                        // mm source becomes 0.6 when writing metres.
                        output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GY {item.LOAD_TBL_NEW.FY_E_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                        // Comment_New follows its force line whenever it is not the empty string.
                        if (item.Comment_New != "")
                            output.AppendLine(item.Comment_New);
                    }
                }

                //ReturnStringsforSaveConvertedSTAAD LOAD 4 OERATION FORCE (PO-Y)
                var lLoadPOY_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FY_OPE_E_STAAD.Round(loadRoundNum) != 0).
                            OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // The operating fluid load uses FY_OPE_E_STAAD with the same ordering and line
                // format as the empty pipe load.
                if (lLoadPOY_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD R4 LOADTYPE Dead  TITLE OPERATING FLUID (PO-Y)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadPOY_NEW)
                    {
                        output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GY {item.LOAD_TBL_NEW.FY_OPE_E_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                        if (item.Comment_New != "")
                            output.AppendLine(item.Comment_New);
                    }
                }
                // Only R3 and R4 sit inside the reference load definition; loads 5 onward are
                // written after its END line.
                output.AppendLine("END DEFINE REFERENCE LOADS");

                //ReturnStringsforSaveConvertedSTAAD LOAD 5 HYDRO TEST LOAD
                var lLoadPT_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FY_H_E_STAAD.Round(loadRoundNum) != 0).
                          OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // The hydro test load uses FY_H_E_STAAD, and its header has no LOADTYPE.
                if (lLoadPT_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD 5 HYDRO TEST LOAD TITLE (PT)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadPT_NEW)
                    {
                        output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GY {item.LOAD_TBL_NEW.FY_H_E_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                        if (item.Comment_New != "")
                            output.AppendLine(item.Comment_New);
                    }
                }

                //ReturnStringsforSaveConvertedSTAAD LOAD 6 FRICTION (DEAD LOAD)
                var lLoadPF_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum) != 0 || r.LOAD_TBL_NEW.FZ_F_STAAD != 0).
                            OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // The friction filter keeps a record when FX rounds to non-zero or when FZ is
                // non-zero before rounding. Inside the loop, each component is written only if it
                // rounds to non-zero.
                if (lLoadPF_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD 6 FRICTION (DEAD LOAD)  TITLE (PF)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadPF_NEW)
                    {
                        if (item.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GX {item.LOAD_TBL_NEW.FX_F_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            // The comment goes after GX only when FZ is exactly zero; otherwise it
                            // waits for the GZ line, so a record with both forces gets its comment
                            // once, after GZ.
                            if (item.Comment_New != "" && item.LOAD_TBL_NEW.FZ_F_STAAD == 0)
                                output.AppendLine(item.Comment_New);
                        }

                        if (item.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GZ {item.LOAD_TBL_NEW.FZ_F_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "")
                                output.AppendLine(item.Comment_New);
                        }

                    }
                }

                //ReturnStringsforSaveConvertedSTAAD LOAD 7 ANCHOR AND GUIDE LOAD (DEAD LOAD)
                var lLoadPA_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FX_OPE_STAAD != 0 || r.LOAD_TBL_NEW.FZ_OPE_STAAD != 0).
                                               OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // Anchor and guide loads repeat the friction pattern with FX_OPE_STAAD and
                // FZ_OPE_STAAD, but here both filter components are compared unrounded.
                if (lLoadPA_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD 7 ANCHOR AND GUIDE  (DEAD LOAD) TITLE (PA)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadPA_NEW)
                    {
                        if (item.LOAD_TBL_NEW.FX_OPE_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GX {item.LOAD_TBL_NEW.FX_OPE_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "" && item.LOAD_TBL_NEW.FZ_OPE_STAAD == 0)
                                output.AppendLine(item.Comment_New);
                        }

                        if (item.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GZ {item.LOAD_TBL_NEW.FZ_OPE_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "")
                                output.AppendLine(item.Comment_New);
                        }
                    }
                }

                //ReturnStringsforSaveConvertedSTAAD LOAD 8 OCCUPANCY Pp(LL)          
                var lLoadLU_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FX_OO_D_STAAD != 0 || r.LOAD_TBL_NEW.FY_OO_D_STAAD != 0 || r.LOAD_TBL_NEW.FZ_OO_D_STAAD != 0).
                                                OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // Occupancy has three components, and the comment goes after the last of GX, GY
                // and GZ whose unrounded value is non-zero.
                if (lLoadLU_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD 8 LOADTYPE Live  TITLE OCCUPANCY  (LU)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadLU_NEW)
                    {
                        if (item.LOAD_TBL_NEW.FX_OO_D_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GX {item.LOAD_TBL_NEW.FX_OO_D_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            // GX carries the comment only when FY and FZ are both exactly zero.
                            if (item.Comment_New != "" && item.LOAD_TBL_NEW.FY_OO_D_STAAD == 0 && item.LOAD_TBL_NEW.FZ_OO_D_STAAD == 0)
                                output.AppendLine(item.Comment_New);
                        }

                        if (item.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GY {item.LOAD_TBL_NEW.FY_OO_D_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            // GY carries the comment only when FZ is exactly zero; otherwise it
                            // goes with GZ.
                            if (item.Comment_New != "" && item.LOAD_TBL_NEW.FZ_OO_D_STAAD == 0)
                                output.AppendLine(item.Comment_New);
                        }

                        if (item.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GZ {item.LOAD_TBL_NEW.FZ_OO_D_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "")
                                output.AppendLine(item.Comment_New);
                        }
                    }
                }


                //ReturnStringsforSaveConvertedSTAAD LOAD 14 WINDLOAD ON  PIPE   WX     
                var lLoadWX_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum) != 0).
                                               OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                // Each wind block carries one component: X here and Z in load 16. The inner check
                // repeats the filter, so each surviving record writes exactly one line.
                if (lLoadWX_NEW.Count() > 0)
                {
                    output.AppendLine("LOAD 14 LOADTYPE Wind  TITLE WIND ON PIPE IN X-DIRECTION (WXP)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadWX_NEW)
                    {
                        if (item.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GX {item.LOAD_TBL_NEW.FX_OO_W_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "")
                                output.AppendLine(item.Comment_New);
                        }
                    }
                }


                //ReturnStringsforSaveConvertedSTAAD LOAD 16 WINDLOAD ON  PIPE   WZ      
                var lLoadWZ_NEW = SteelLoad3Ds.Where(r => r.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum) != 0).
                                               OrderBy(r => r.BeamID).ThenBy(r => r.DisPipeFromColumn);
                if (lLoadWZ_NEW.Count() > 0)
                {
                    // Load 16 mirrors load 14, using FZ_OO_W_STAAD and direction GZ.
                    output.AppendLine("LOAD 16 LOADTYPE Wind  TITLE WIND ON PIPE IN Z-DIRECTION (WZP)");
                    output.AppendLine("MEMBER LOAD");
                    foreach (var item in lLoadWZ_NEW)
                    {
                        if (item.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum) != 0)
                        {
                            output.AppendLine(FormattableString.Invariant($"{item.BeamID} CON GZ {item.LOAD_TBL_NEW.FZ_OO_W_STAAD.Round(loadRoundNum)} {(item.DisPipeFromColumn * coordFactor).Round(number)}"));
                            if (item.Comment_New != "")
                                output.AppendLine(item.Comment_New);
                        }
                    }
                }

                // The blank line closing the load section is written only when SteelLoad3Ds has
                // records.
                output.AppendLine();
            }

            //ReturnStringsforSaveConvertedSTAAD Ref node and ROTATE
            //converted ref node positon
            var unitFactor = Unit_L == Unit_Ls.m ? (1.0 / 1000.0) : (Unit_L == Unit_Ls.ft ? 1.0 / 12.0 : 1.0);
            // unitFactor above scales RefNode_X, Y and Z by 1/1000 for metres, 1/12 for feet and 1
            // otherwise, without reference to the unit of EL_PRITERO. sunit gives the same
            // precision as the joint lines.
            var sunit = Unit_L == Unit_Ls.m ? "0.000" : (Unit_L == Unit_Ls.ft ? "0.00" : "0");
            // With Unit_L m and RefNode_X 1500, X is written as 'X=1.500M'. ToString(sunit) here
            // uses the current culture.
            var a = $"*REF NODE={RefNode.No};X={(RefNode_X * unitFactor).ToString(sunit)}{Unit_L.ToString().ToUpper()};" +
                    $"Y={(RefNode_Y * unitFactor).ToString(sunit)}{Unit_L.ToString().ToUpper()};" +
                    $"Z={(RefNode_Z * unitFactor).ToString(sunit)}{Unit_L.ToString().ToUpper()}";
            output.AppendLine(a);
            // RotatedAngle goes on its own starred line as interpolated, and the finished builder
            // is returned.
            a = $"*ROTATED ANGLE={RotatedAngle}";
            output.AppendLine(a);
            return output;
        }

    }// end of STAADModel
}

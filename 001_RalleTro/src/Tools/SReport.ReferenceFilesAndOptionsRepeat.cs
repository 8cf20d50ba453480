/*
 * Builds reference-file records from the element table and reads hanger-design and execution
 * options from a line-oriented text output into shared option records. The reference-file routine
 * first treats each line number's elements as a connectivity graph. It grows a node set through
 * element ends, restraint connecting nodes and bend reference nodes, and reports line numbers
 * whose elements cannot all be reached. It then numbers each distinct area/line pair and stamps
 * that number back onto the elements. The two option readers each ask _ReturnRange for a block of
 * text lines, match fixed labels within it, and write the parsed values into CII_HGRO_TBL and
 * CII_EXEC_TBL.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        #region SPF_OUT & SIF_OUT Methods

        /// <summary>
        /// Rebuilds REF_FILES_TBLs from CII_EL_TBLs and appends to lineNos each line number whose
        /// elements do not form one connected group. lineNos is only added to and never cleared
        /// here, so entries already in it stay. It also rewrites EL_REF_FID and EL_REF_PIPESPEC on
        /// every element, so afterwards those fields follow this call's numbering.
        /// </summary>
        public void TableFill_REF_FILES_TBL_PER_LINE_ID(ref List<string> lineNos)
        {
            // Cleared first so that repeated calls do not pile up records; the FILE_IDs below
            // restart at 0 on each call.
            REF_FILES_TBLs.Clear();

            // One connectivity search runs for each distinct line number.
            List<String> lns = CII_EL_TBLs.Select(r => r.EL_REF_LINENO).Distinct().ToList();

            string[] lineNopartition;
            string FLUID = "_";
            string SERIAL = "_";
            foreach (string line in lns)
            {
                {
                    {
                        List<int> nextElements = new List<int>();
                        List<int> currentElements = new List<int>();
                        List<int> chosenElements = new List<int>();
                        int nextElement = 0;
                        List<int> nodes = new List<int>();
                        //START recursive search elements of this line
                        nextElements = CII_EL_TBLs.Where(r => r.EL_REF_LINENO == line).OrderBy(r => r.EL_ID).Select(r => r.EL_ID).ToList();
                        // This list cannot be empty because line was taken from these same
                        // elements. The lowest EL_ID seeds the search, and its end nodes form the
                        // starting node set.
                        nextElement = nextElements.First();
                        nextElements.Remove(nextElement);
                        chosenElements.Add(nextElement);
                        // Later AddRange calls may add nodes that are already present, but nodes
                        // is only ever tested with Contains, so duplicates do not change the
                        // result.
                        nodes = CII_EL_TBLs.Where(r => r.EL_ID == nextElement).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_ID == nextElement).Select(r => r.EL_TO)).ToList();
                        bool anotherFound;
                        // Each pass tries three steps in order, and a later step runs only when
                        // the earlier ones found nothing, so plain adjacency is used up before
                        // restraint or bend links are tried. The loop stops after a pass that adds
                        // nothing. Example: elements 10 (1→2), 20 (2→3) and 30 (7→8). Pass one
                        // picks 20 through node 2, and with no restraint or bend link to node 7 or
                        // 8, element 30 is never reached.
                        do
                        {
                            anotherFound = false;

                            ///STEP-1
                            ///search FROM of next elements to check if any connection exist with already chosen elements
                            List<int> connectedELs = CII_EL_TBLs.Where(r => nextElements.Contains(r.EL_ID) && (nodes.Contains(r.EL_FROM) || nodes.Contains(r.EL_TO))).Select(r => r.EL_ID).ToList();
                            if (connectedELs.Count > 0)
                            {
                                anotherFound = true;
                                nextElements.RemoveAll(r => connectedELs.Contains(r));
                                chosenElements.AddRange(connectedELs);
                                nodes.AddRange(CII_EL_TBLs.Where(r => connectedELs.Contains(r.EL_ID)).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => connectedELs.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList());
                            }

                            ///STEP-2
                            ///search restraint CNODE of nodes not having any connection to check if any connection exist with already chosen elements
                            if (!anotherFound && nextElements.Count > 0)
                            {
                                // Restraints are searched across the whole model, not just this
                                // line. A restraint at a node already reached contributes its
                                // connecting node, so step 1 of the next pass can reach elements
                                // attached on the far side. Only CNODE values above zero count.
                                // CNODEs already in nodes are excluded so that this step cannot
                                // report progress forever and keep the loop running.
                                List<int> RestCNODES = CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && !nodes.Contains(r.REST_CNODE) && nodes.Contains(r.REST_NODE)).Select(r => r.REST_CNODE).ToList();
                                if (RestCNODES.Count > 0)
                                {
                                    anotherFound = true;
                                    nodes.AddRange(RestCNODES);
                                }
                            }

                            ///STEP-3
                            ///search BEND_REF_NODE of nodes not having any connection to check if any connection exist with already chosen elements
                            if (!anotherFound && nextElements.Count > 0)
                            {
                                // Pairs each remaining element whose FROM node is in BendNodes
                                // with every bend row that lists that node as BEND_NODE1, 2 or 3.
                                // Each result carries the element id, its TO node and the bend's
                                // reference node.
                                var connectedBENDs = from r1 in CII_EL_TBLs.Where(r => nextElements.Contains(r.EL_ID) && BendNodes.Contains(r.EL_FROM))
                                                     from r2 in CII_BEND_TBLs
                                                     where ((r1.EL_FROM == r2.BEND_NODE1 || r1.EL_FROM == r2.BEND_NODE2) || (r1.EL_FROM == r2.BEND_NODE3))
                                                     select new vs<int, int, int>(r1.EL_ID, r1.EL_TO, r2.BEND_REF_NODE);
                                foreach (vs<int, int, int> r in connectedBENDs)
                                {
                                    // An element is accepted when its bend's reference node has
                                    // already been reached. Only its TO node is added, because its
                                    // FROM node is the bend node itself.
                                    if (nodes.Contains(r.BEND_REF_NODE))
                                    {
                                        anotherFound = true;
                                        nodes.Add(r.EL_TO);
                                        nextElements.Remove(r.EL_ID);
                                        chosenElements.Add(r.EL_ID);
                                    }
                                }
                            }
                        }
                        while (anotherFound);

                        // Any leftover elements could not be reached through any of the three link
                        // types, so the line is reported as not connected.
                        if (nextElements.Count > 0)
                        {
                            lineNos.Add(line);
                        }
                    }
                }
            }
            // Starts at -1 because it is incremented before use, which gives FILE_ID 0 to the
            // first distinct area/line pair.
            int i = -1;
            // The anonymous type compares by value, so Distinct yields one entry for each
            // area/line combination. The same line number in two areas therefore gets two
            // FILE_IDs.
            foreach (var VARIABLE in CII_EL_TBLs.Select(r => new { AREA = r.EL_REF_AREA, LINENO = r.EL_REF_LINENO }).Distinct())
            {
                i++;
                lineNopartition = VARIABLE.LINENO.Split2("-");
                // A line number is split into fluid and serial only when Split2 returns exactly
                // two parts; any other count stores "_" for both. The else branch resets both
                // values so that those from the previous pair do not carry over.
                if (lineNopartition.Length == 2)
                {
                    FLUID = lineNopartition[0];
                    SERIAL = lineNopartition[1];
                }
                else
                {
                    FLUID = "_";
                    SERIAL = "_";
                }
                REF_FILES_TBLs.Add(new REF_FILES_TBL { FILE_ID = i, AREA = VARIABLE.AREA, FLUID = FLUID, SERIAL = SERIAL, PIPESPEC = "_" });
                // Stamps the new FILE_ID on every element of this pair, which links each element
                // to its reference-file record.
                foreach (CII_EL_TBL r in CII_EL_TBLs.Where(r => r.EL_REF_AREA == VARIABLE.AREA && r.EL_REF_LINENO == VARIABLE.LINENO))
                {
                    r.EL_REF_FID = i;
                    r.EL_REF_PIPESPEC = "_";
                }
            }
        }

        /// <summary>
        /// Reads hanger design options from the block that _ReturnRange gives for 171, covering L1
        /// up to but not including L2. Every label is tested on each line, not as an else-if chain.
        /// HGRO_TABLE ends up as a sum: the Default Hanger Table value, plus 200 for cold load flag
        /// 1, plus 100 for extended range 1, plus 400 for hot-load-centered 1. For example, table 3
        /// with cold load and extended range set gives 303. The additions survive only if the
        /// default table line comes earlier in the block, because that line assigns rather than
        /// adds.
        /// </summary>
        public void TableFill_HGR_OPTIONS_FROM_OUT(List<string> textlines, ref string errMsg)
        {
            int L1 = 0, L2 = 0;
            _ReturnRange(171, ref L1, ref L2);
            string txt;
            for (int i = L1; i < L2; i++)
            {
                txt = textlines[i];
                if (txt.Contains("Default Hanger Table = ")) CII_HGRO_TBL.HGRO_TABLE = txt.EXTAFTER("Default Hanger Table = ").ToDouble().ToInt32();
                if (txt.Contains("Allowed Load Variation (%) = ")) CII_HGRO_TBL.HGRO_VAR = txt.EXTAFTER("Allowed Load Variation (%) = ").ToDouble();
                if (txt.Contains("Rigid Support Displacement = ")) CII_HGRO_TBL.HGRO_RIG = txt.EXTAFTER("Rigid Support Displacement = ").ToDouble();
                if (txt.Contains("Maximum Allowed Travel = ")) CII_HGRO_TBL.HGRO_MXTRAVEL = txt.EXTAFTER("Maximum Allowed Travel = ").ToDouble();
                if (txt.Contains("Short Range Spring Flag = ")) CII_HGRO_TBL.HGRO_SHORT = txt.EXTAFTER("Short Range Spring Flag = ").ToDouble().ToInt32();
                if (txt.Contains("Default Multiple Load Case Design Option = ")) CII_HGRO_TBL.HGRO_DEFMUL = txt.EXTAFTER("Default Multiple Load Case Design Option = ").ToDouble().ToInt32();
                if (txt.Contains("No. of Hanger Design Load Cases = ")) CII_HGRO_TBL.HGRO_IDFOPER = txt.EXTAFTER("No. of Hanger Design Load Cases = ").ToDouble().ToInt32();
                // The text "Cold Load Flag = " also appears inside "Actual Cold Load Flag = ". The
                // second test keeps the actual-flag line from being stored in HGRO_IACTCLD and
                // from adding 200.
                if (txt.Contains("Cold Load Flag = ") && !txt.Contains("Actual Cold Load Flag = ")) { CII_HGRO_TBL.HGRO_IACTCLD = txt.EXTAFTER("Cold Load Flag = ").ToDouble().ToInt32(); if (CII_HGRO_TBL.HGRO_IACTCLD == 1) CII_HGRO_TBL.HGRO_TABLE += 200; }
                if (txt.Contains("Actual Cold Load Flag = ")) CII_HGRO_TBL.HGRO_IACTUAL = txt.EXTAFTER("Actual Cold Load Flag = ").ToDouble().ToInt32();
                if (txt.Contains("Extended Range Flag = ")) if (txt.EXTAFTER("Extended Range Flag = ").ToDouble().ToInt32() == 1) CII_HGRO_TBL.HGRO_TABLE += 100;
                if (txt.Contains("Hot Load Centered Flag = ")) if (txt.EXTAFTER("Hot Load Centered Flag = ").ToDouble().ToInt32() == 1) CII_HGRO_TBL.HGRO_TABLE += 400;
            }

        }
        /// <summary>
        /// Reads execution options from the block that _ReturnRange gives for 19. Labels are
        /// matched with StartsWith against their full dotted padding and chained with else-if, so
        /// each line sets at most one field.
        /// </summary>
        public void TableFill_CII_EXEC_FROM_OUT(List<string> textlines, ref string errMsg)
        {
            int L1 = 0, L2 = 0;
            _ReturnRange(19, ref L1, ref L2);
            string txt;
            for (int i = L1; i < L2; i++)
            {
                txt = textlines[i];
                if (txt.StartsWith(@"Rigid/ExpJt Print Flag ..... ")) CII_EXEC_TBL.EXEC_PRINT_RB = txt.EXTAFTER("Rigid/ExpJt Print Flag ..... ").ToDouble().ToInt32();
                else if (txt.StartsWith(@"Bourdon Option ............. ")) CII_EXEC_TBL.EXEC_BOURDON = txt.EXTAFTER("Bourdon Option ............. ").ToDouble().ToInt32();
                else if (txt.StartsWith(@"Loop Closure Flag .......... ")) CII_EXEC_TBL.EXEC_LOOP = txt.EXTAFTER("Loop Closure Flag .......... ").ToDouble().ToInt32();
                else if (txt.StartsWith("Thermal Bowing Delta Temp .. ")) CII_EXEC_TBL.EXEC_BOWING = txt.EXTAFTER("Thermal Bowing Delta Temp .. ").ToDouble();
                else if (txt.StartsWith("Liberal Allowable Flag ..... ")) CII_EXEC_TBL.EXEC_LIBERAL = txt.EXTAFTER("Liberal Allowable Flag ..... ").ToDouble().ToInt32();
                else if (txt.StartsWith("Uniform Load Option ........ ")) CII_EXEC_TBL.EXEC_UNIFORM = txt.EXTAFTER("Uniform Load Option ........ ").ToDouble().ToInt32();
                else if (txt.StartsWith("Ambient Temperature ........ ")) CII_EXEC_TBL.EXEC_AMB = txt.EXTAFTER("Ambient Temperature ........ ").ToDouble();
                else if (txt.StartsWith("Plastic (FRP) Alpha ........ ")) CII_EXEC_TBL.EXEC_FRP_EX = txt.EXTAFTER("Plastic (FRP) Alpha ........ ").ToDouble();
                else if (txt.StartsWith("Eqn Optimizer .............. ")) CII_EXEC_TBL.EXEC_OPTIMIZER = txt.EXTAFTER("Eqn Optimizer .............. ").ToDouble().ToInt32();
                else if (txt.StartsWith("Node Selection ............. ")) CII_EXEC_TBL.EXEC_NEXT_NODE = txt.EXTAFTER("Node Selection ............. ").ToDouble().ToInt32();
                else if (txt.StartsWith("Eqn Ordering ............... ")) CII_EXEC_TBL.EXEC_FINAL_ORD = txt.EXTAFTER("Eqn Ordering ............... ").ToDouble().ToInt32();
                else if (txt.StartsWith("Collins .................... ")) CII_EXEC_TBL.EXEC_COLLI_ORD = txt.EXTAFTER("Collins .................... ").ToDouble().ToInt32();
                else if (txt.StartsWith("Degree Determination ....... ")) CII_EXEC_TBL.EXEC_DEG_DETER = txt.EXTAFTER("Degree Determination ....... ").ToDouble().ToInt32();
                else if (txt.StartsWith("User Eqn Control ........... ")) CII_EXEC_TBL.EXEC_USER_CONT = txt.EXTAFTER("User Eqn Control ........... ").ToDouble().ToInt32();
                else if (txt.StartsWith("Plastic (FRP) GMOD/EMODa ... ")) CII_EXEC_TBL.EXEC_FRP_SH = txt.EXTAFTER("Plastic (FRP) GMOD/EMODa ... ").ToDouble();
                else if (txt.StartsWith("Plastic (FRP) Laminate Type. ")) CII_EXEC_TBL.EXEC_FRP_LAMI = txt.EXTAFTER("Plastic (FRP) Laminate Type. ").ToDouble().ToInt32();
                else if (txt.StartsWith("North Direction ............ "))
                {
                    // Only "-X" (stored as 0) and "-Z" (stored as 3) are mapped. Any other
                    // direction text leaves EXEC_NORTH unchanged.
                    string north = txt.EXTAFTER("North Direction ............ ");
                    if (north == "-X") CII_EXEC_TBL.EXEC_NORTH = 0;
                    else if (north == "-Z") CII_EXEC_TBL.EXEC_NORTH = 3;
                }
            }
        }

        #endregion
    }
}

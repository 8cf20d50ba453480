/*
 * Builds piping-model records for one equipment item, using the shared lists on sGen and this
 * item's EQ_TBL. The two private helpers add coordinates for anchor or guide nodes, splice the new
 * node into a segment memo chain and record a branch chain. Add_Elements_RBs_For_Pure_Equipment
 * walks the node chains stored in the equipment segment's memo and emits one element and one
 * matching rigid record per node pair. It looks up each node's coordinate with First(), so the
 * coordinates must already exist. Read_Equipments separately loads equipment and nozzle records
 * from a fixed-width text file into REF_EQ_TBLs.
 */
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;
using PdfSharp.Pdf.Filters;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Media3D;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace S_Gen
{
    public partial class Equipment
    {
        /// <summary>
        /// Adds coordinates for the anchor nodes of a horizontal vessel from the X0/Y0/Z0 and
        /// X1/Y1/Z1 fields, then links them into the memo strings that
        /// Add_Elements_RBs_For_Pure_Equipment later splits into elements.
        /// </summary>
        private void Add_Hor_Vessel_Anchor(bool new_Anc0, int nODE_A0, int nODE_A, int nODE, ref string sEGM_MEMO, ref List<string> sEGM_MEMO_BRs)
        {
            if (new_Anc0)
            {
                // When new_Anc0 is false, no coordinate is added for nODE_A0, so one must already
                // be in CII_COOR_TBLs before elements are built from a chain that contains it.
                sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                { COOR_NODE = nODE_A0, COOR_X = EQ_TBL.EQ_NOZ_X0, COOR_Y = EQ_TBL.EQ_NOZ_Y0, COOR_Z = EQ_TBL.EQ_NOZ_Z0, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
            }
            sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
            { COOR_NODE = nODE_A, COOR_X = EQ_TBL.EQ_NOZ_X1, COOR_Y = EQ_TBL.EQ_NOZ_Y1, COOR_Z = EQ_TBL.EQ_NOZ_Z1, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });

            // Ενημερώνεται το SEGM_MEMO  
            if (nODE != 0)
            {
                // Inserts nODE_A0 right after nODE in the dash-delimited chain, for example
                // "-10-20-30-" with nODE 20 and nODE_A0 25 becomes "-10-20-25-30-". Replace
                // affects every occurrence, and nODE 0 leaves the memo untouched.
                sEGM_MEMO = sEGM_MEMO.Replace("-" + nODE.ToString() + "-", "-" + nODE.ToString() + "-" + nODE_A0.ToString() + "-");
            }

            // Records the short chain nODE_A0 to nODE_A as its own branch, in the same
            // dash-delimited form.
            sEGM_MEMO_BRs.Add("-" + nODE_A0.ToString() + "-" + nODE_A.ToString() + "-");
        }
        /// <summary>
        /// Same steps as the anchor helper, but it places the guide nodes at the X2/Y2/Z2 and
        /// X3/Y3/Z3 fields.
        /// </summary>
        private void Add_Hor_Vessel_Guide(bool new_Guide0, int nODE_G0, int nODE_G, int nODE, ref string sEGM_MEMO, ref List<string> sEGM_MEMO_BRs)
        {
            if (new_Guide0)
            {
                sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
                { COOR_NODE = nODE_G0, COOR_X = EQ_TBL.EQ_NOZ_X2, COOR_Y = EQ_TBL.EQ_NOZ_Y2, COOR_Z = EQ_TBL.EQ_NOZ_Z2, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
            }
            sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL
            { COOR_NODE = nODE_G, COOR_X = EQ_TBL.EQ_NOZ_X3, COOR_Y = EQ_TBL.EQ_NOZ_Y3, COOR_Z = EQ_TBL.EQ_NOZ_Z3, COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });

            // Ενημερώνεται το SEGM_MEMO  
            if (nODE != 0)
            {
                sEGM_MEMO = sEGM_MEMO.Replace("-" + nODE.ToString() + "-", "-" + nODE.ToString() + "-" + nODE_G0.ToString() + "-");
            }

            sEGM_MEMO_BRs.Add("-" + nODE_G0.ToString() + "-" + nODE_G.ToString() + "-");
        }

        /// <summary>
        /// Turns the first EQUIPMENT_PART segment of this equipment (lowest SEGM_SORT) into
        /// elements and rigids. The ref counters carry on from the caller: eL_ID, eL_REF_SORT and
        /// eL_RBAUX go up by one per element, and rIGI_REF_COMP_NO goes down by one.
        /// </summary>
        public void Add_Elements_RBs_For_Pure_Equipment(ref int eL_ID, ref int eL_RBAUX, ref int eL_REF_SORT, ref int rIGI_REF_COMP_NO)
        {
            int ii = 0;
            string[] divStr2;

            int i = 0;
            string[] b;

            string a = "";
            double s = 0, t = 0, x = 0;
            i = sGen.REF_SEGM_TBLs.Max(r => r.SEGM_SORT);
            // The unit-weight text is read once, before any rigid is added in this call, and is
            // stamped on every rigid created here.
            string rIGI_UNIT_WEIGHT = CII_RIGID_TBL.Get_RIGI_UNIT_WEIGHT(sGen.CII_RIGID_TBLs, sGen.config_SGen.UNITS_CII);
            REF_SEGM_TBL rEF_SEGM_TBL = sGen.REF_SEGM_TBLs.Where(r => r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_EQ_NAME == EQ_NAME).OrderBy(r => r.SEGM_SORT).FirstOrDefault();
            // If the equipment has no such segment, nothing is added and the ref counters keep
            // their values.
            if (rEF_SEGM_TBL != null)
            {
                // The part before the first ';' is the main chain; each later part is a separate
                // branch chain handled in the second loop.
                b = rEF_SEGM_TBL.SEGM_MEMO.Split(new char[] { ';' });
                a = b[0].Trim();
                divStr2 = a.Split2('-');
                ii = 0;

                // Each pair of neighbouring nodes becomes one element, so a chain of n nodes
                // yields n-1 elements and rigids.
                for (; ii < divStr2.Length - 1; ii++)
                {
                    // Takes the first nozzle of this equipment whose EQ_NOZ_NODE3 equals either
                    // end of the pair, in either direction.
                    Nozzle NOZ_CON = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME && (r.NOZ_TBL.EQ_NOZ_NODE3 == divStr2[ii].ToInt32() || r.NOZ_TBL.EQ_NOZ_NODE3 == divStr2[ii + 1].ToInt32())).FirstOrDefault();

                    // First() throws if a node has no coordinate, so every node in the memo needs
                    // a coordinate entry before this runs.
                    CII_COOR_TBL cOOR_TBL_FROM = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == divStr2[ii].ToInt32()).First();
                    CII_COOR_TBL cOOR_TBL_TO = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == divStr2[ii + 1].ToInt32()).First();

                    // The element is added empty and then filled through Last(), so the list's
                    // last item is the one being filled.
                    sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                    CII_EL_TBL el = sGen.CII_EL_TBLs.Last();
                    eL_ID = eL_ID + 1; el.EL_ID = eL_ID;
                    // -100 marks elements from the main chain; branch elements below get -101 or
                    // -10.
                    el.EL_REF_FID = -100;
                    el.EL_REF_CLASS = EQ_NAME;
                    el.EL_REF_AVAIL = true;
                    eL_REF_SORT = eL_REF_SORT + 1; el.EL_REF_SORT = eL_REF_SORT;
                    el.EL_FROM = Convert.ToInt32(divStr2[ii]);
                    el.EL_TO = Convert.ToInt32(divStr2[ii + 1]);
                    // A matched nozzle with a non-zero EQ_OD supplies both OD and thickness;
                    // otherwise both come from the equipment.
                    if (NOZ_CON != null && NOZ_CON.NOZ_TBL.EQ_OD != 0)
                    {
                        el.EL_OD = NOZ_CON.NOZ_TBL.EQ_OD;
                        el.EL_THK = NOZ_CON.NOZ_TBL.EQ_THK;
                    }
                    else
                    {
                        el.EL_OD = EQ_TBL.EQ_OD;
                        el.EL_THK = EQ_TBL.EQ_THK;
                    }

                    s = cOOR_TBL_TO.COOR_X - cOOR_TBL_FROM.COOR_X;
                    t = cOOR_TBL_TO.COOR_Y - cOOR_TBL_FROM.COOR_Y;
                    x = cOOR_TBL_TO.COOR_Z - cOOR_TBL_FROM.COOR_Z;

                    // Length and unit direction come from the coordinate difference, for example a
                    // delta of (3, 4, 0) gives length 5 and direction (0.6, 0.8, 0) after rounding
                    // to 3 places.
                    el.EL_REF_RBL = MyFunctions.Len(s, t, x);
                    el.EL_REF_VX = ((s) / el.EL_REF_RBL).Round(3);
                    el.EL_REF_VY = ((t) / el.EL_REF_RBL).Round(3);
                    el.EL_REF_VZ = ((x) / el.EL_REF_RBL).Round(3);

                    el.EL_DX = s;
                    el.EL_DY = t;
                    el.EL_DZ = x;

                    // The same eL_RBAUX value becomes RIGI_ID of the rigid added below, which
                    // pairs each element with its rigid record.
                    eL_RBAUX = eL_RBAUX + 1;
                    el.EL_RBAUX = eL_RBAUX;

                    // The equipment line number is split on '-' and needs at least four parts; for
                    // "A-B-C-D-E" the line number is "B-C", the spec is "D" and, since there are
                    // exactly five parts, the area is "E".
                    string[] EQ_NOZ_LINENO = EQ_TBL.EQ_NOZ_LINENO.Split(new char[] { '-' });
                    if (EQ_NOZ_LINENO.Length - 1 == 4)
                    {
                        el.EL_REF_AREA = EQ_NOZ_LINENO[4];
                    }
                    el.EL_REF_LINENO = EQ_NOZ_LINENO[1] + "-" + EQ_NOZ_LINENO[2];
                    el.EL_REF_PIPESPEC = EQ_NOZ_LINENO[3];
                    el.EL_REF_PSIZE = el.EL_OD.NPSFROMOD_MM().PSize();
    
                    el.EL_REF_SEGNO = rEF_SEGM_TBL.SEGM_ID;
                    // The element and its rigid share the same, ever-decreasing component number.
                    rIGI_REF_COMP_NO = rIGI_REF_COMP_NO - 1;
                    el.EL_REF_COMP_NO = rIGI_REF_COMP_NO;
                    el.EL_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();

                    sGen.CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                    CII_RIGID_TBL rIGID = sGen.CII_RIGID_TBLs.Last();
                    rIGID.RIGI_ID = eL_RBAUX;
                    rIGID.RIGI_REF_PSIZE = "-1";
                    rIGID.RIGI_REF_RATI = 0;
                    rIGID.RIGI_REF_CLASS = "-";
                    // The equipment weight goes only on the second-to-last element of the main
                    // chain: with 4 nodes, ii runs 0 to 2 and the weight is set at ii 1. A
                    // two-node chain gets no weight.
                    if (ii == divStr2.Length - 3)
                    {
                        rIGID.RIGI_WGT_SOUR = EQ_TBL.EQ_WGT;
                    }

                    rIGID.RIGI_REF_COMP_NO = rIGI_REF_COMP_NO;

                    rIGID.RIGI_UNIT_WEIGHT = rIGI_UNIT_WEIGHT;
                    // Only inches map to "INCH"; every other length unit is written as "MM".
                    switch (EL_PRITERO.UNIT_L)
                    {
                        default:
                            rIGID.RIGI_UNIT_L = "MM";
                            break;
                        case Unit_Ls.inch:
                            rIGID.RIGI_UNIT_L = "INCH";
                            break;
                    }
                }

                // Indices 1 to b.Length-1 are the branch chains; with no ';' in the memo the range
                // is empty and this loop does nothing.
                foreach (int j in Enumerable.Range(1, b.Length - 1))
                {
                    a = b[j].Trim();
                    divStr2 = a.Split2('-');
                    ii = 0;

                    for (; ii < divStr2.Length - 1; ii++)
                    {
                        // Unlike the main chain, this match depends on direction: the pair must
                        // run NODE3 to NODE2, NODE3 to NODE4 or NODE2 to NODE4 of one nozzle.
                        Nozzle NOZ_CON = sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME &&
                        ((r.NOZ_TBL.EQ_NOZ_NODE3 == divStr2[ii].ToInt32() && r.NOZ_TBL.EQ_NOZ_NODE2 == divStr2[ii + 1].ToInt32()) ||
                            (r.NOZ_TBL.EQ_NOZ_NODE3 == divStr2[ii].ToInt32() && r.NOZ_TBL.EQ_NOZ_NODE4 == divStr2[ii + 1].ToInt32()) ||
                            (r.NOZ_TBL.EQ_NOZ_NODE2 == divStr2[ii].ToInt32() && r.NOZ_TBL.EQ_NOZ_NODE4 == divStr2[ii + 1].ToInt32()))).FirstOrDefault();

                        CII_COOR_TBL cOOR_TBL_FROM = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == divStr2[ii].ToInt32()).First();
                        CII_COOR_TBL cOOR_TBL_TO = sGen.CII_COOR_TBLs.Where(r => r.COOR_NODE == divStr2[ii + 1].ToInt32()).First();

                        sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL el = sGen.CII_EL_TBLs.Last();
                        eL_ID = eL_ID + 1; el.EL_ID = eL_ID;
                        el.EL_REF_AVAIL = true;
                        eL_REF_SORT = eL_REF_SORT + 1; el.EL_REF_SORT = eL_REF_SORT;
                        el.EL_FROM = Convert.ToInt32(divStr2[ii]);
                        el.EL_TO = Convert.ToInt32(divStr2[ii + 1]);
                        string[] EL_REF_LINENO;
                        // If no nozzle matched, or the pair starts at the nozzle's NODE3, the
                        // element is -101 and takes the equipment line number. Nozzle OD and
                        // thickness are used only where they are non-zero; otherwise the equipment
                        // values apply.
                        if (NOZ_CON == null || (NOZ_CON != null && NOZ_CON.NOZ_TBL.EQ_NOZ_NODE3 == divStr2[ii].ToInt32()))
                        {
                            el.EL_REF_FID = -101;
                            el.EL_REF_CLASS = EQ_NAME;
                            EL_REF_LINENO = EQ_TBL.EQ_NOZ_LINENO.Split(new char[] { '-' });
                            if (EL_REF_LINENO.Length - 1 == 4)
                            {
                                el.EL_REF_AREA = EL_REF_LINENO[4];
                            }
                            el.EL_REF_LINENO = EL_REF_LINENO[1] + "-" + EL_REF_LINENO[2];
                          

                            if (NOZ_CON != null && NOZ_CON.NOZ_TBL.EQ_NOZ_OD != 0)
                            {
                                el.EL_OD = NOZ_CON.NOZ_TBL.EQ_NOZ_OD;
                            }
                            else
                            {
                                el.EL_OD = EQ_TBL.EQ_OD;
                            }
                            el.EL_REF_PSIZE = el.EL_OD.NPSFROMOD_MM().PSize();
                            if (NOZ_CON != null && NOZ_CON.NOZ_TBL.EQ_NOZ_THK != 0)
                            {
                                el.EL_THK = NOZ_CON.NOZ_TBL.EQ_NOZ_THK;
                            }
                            else
                            {
                                el.EL_THK = EQ_TBL.EQ_THK;
                            }
                        }
                        else
                        {
                            // The remaining case is the NODE2 to NODE4 pair. It is marked -10 and
                            // takes line number, OD and thickness directly from the nozzle, with
                            // no fallback on zero values.
                            el.EL_REF_FID = -10;
                            el.EL_REF_CLASS = EQ_NAME;
                            EL_REF_LINENO = NOZ_CON.NOZ_TBL.EQ_NOZ_LINENO.Split(new char[] { '-' });
                            if (EL_REF_LINENO.Length - 1 == 4)
                            {
                                el.EL_REF_AREA = EL_REF_LINENO[4];
                            }
                            el.EL_REF_LINENO = EL_REF_LINENO[1] + "-" + EL_REF_LINENO[2];
                            el.EL_OD = NOZ_CON.NOZ_TBL.EQ_NOZ_OD;
                            el.EL_REF_PSIZE = el.EL_OD.NPSFROMOD_MM().PSize();
                            el.EL_THK = NOZ_CON.NOZ_TBL.EQ_NOZ_THK;
                        }

                        s = cOOR_TBL_TO.COOR_X - cOOR_TBL_FROM.COOR_X;
                        t = cOOR_TBL_TO.COOR_Y - cOOR_TBL_FROM.COOR_Y;
                        x = cOOR_TBL_TO.COOR_Z - cOOR_TBL_FROM.COOR_Z;

                        el.EL_REF_RBL = MyFunctions.Len(s, t, x);
                        el.EL_REF_VX = ((s) / el.EL_REF_RBL).Round(3);
                        el.EL_REF_VY = ((t) / el.EL_REF_RBL).Round(3);
                        el.EL_REF_VZ = ((x) / el.EL_REF_RBL).Round(3);

                        el.EL_DX = s;
                        el.EL_DY = t;
                        el.EL_DZ = x;

                        eL_RBAUX = eL_RBAUX + 1;
                        el.EL_RBAUX = eL_RBAUX;

                        // The spec comes from the fourth part of whichever line number was chosen
                        // above, equipment or nozzle.
                        el.EL_REF_PIPESPEC = EL_REF_LINENO[3];
                        el.EL_REF_SEGNO = rEF_SEGM_TBL.SEGM_ID;
                        rIGI_REF_COMP_NO = rIGI_REF_COMP_NO - 1;
                        el.EL_REF_COMP_NO = rIGI_REF_COMP_NO;
                        el.EL_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();

                        sGen.CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                        CII_RIGID_TBL rIGID = sGen.CII_RIGID_TBLs.Last();
                        rIGID.RIGI_ID = eL_RBAUX;
                        rIGID.RIGI_REF_PSIZE = "-1";
                        rIGID.RIGI_REF_RATI = 0;
                        rIGID.RIGI_REF_CLASS = "-";
                        rIGID.RIGI_REF_COMP_NO = -100;
                        rIGID.RIGI_REF_COMP_NO = rIGI_REF_COMP_NO;
                        rIGID.RIGI_UNIT_WEIGHT = rIGI_UNIT_WEIGHT;
                        switch (EL_PRITERO.UNIT_L)
                        {
                            default:
                                rIGID.RIGI_UNIT_L = "MM";
                                break;
                            case Unit_Ls.inch:
                                rIGID.RIGI_UNIT_L = "INCH";
                                break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Loads one equipment file into _sGen.REF_EQ_TBLs and reports success through isAdded.
        /// Each line is fixed-width: the first 30 characters hold the key and the rest holds the
        /// value. Lines before "DATA FOR NOZZLES" describe the equipment and later lines describe
        /// nozzles.
        /// </summary>
        public static void Read_Equipments(SGen _sGen, string eQ_NAME, string tXT_EQ, ref bool isAdded)
        {
            string[] Lines = null;
            string UNIT_L = "", ParamLeft = "", ParamRight = "";
            int i = 0;
  
            // The whole file is read at once as UTF-8. A missing or unreadable file throws here,
            // before isAdded is touched.
            Lines = System.IO.File.ReadAllLines(tXT_EQ, System.Text.Encoding.UTF8);

            // Αρχικός Έλεγχος
            if (Enumerable.Count(Lines) > 0)
            {
                // The first line must be the COOR_UNIT_L key with a value equal to the current
                // length unit in upper case. An empty file, another key or another unit sets
                // isAdded to false and adds nothing.
                ParamLeft = Lines[0].Left(30).Trim();
                ParamRight = Lines[0].Right(Lines[0].Length - 30).Trim();
                if (ParamLeft == "COOR_UNIT_L")
                {
                    UNIT_L = ParamRight;
                    if (UNIT_L != EL_PRITERO.UNIT_L.ToString().ToUpper())
                    {
                        isAdded = false;
                        return;
                    }
                }
                else
                {
                    isAdded = false;
                    return;
                }
            }
            else
            {
                isAdded = false;
                return;
            }


            // When the marker line is found, the loop stops and leaves i on the marker's index, or
            // on the line count if there is no marker.
            for (i = 1; i < Enumerable.Count(Lines); i++)
            {
                if (Lines[i].Trim() == "DATA FOR NOZZLES")
                {
                    break;
                }
                else
                {
                    if (Lines[i].Trim() != "")
                    {
                        ParamLeft = Lines[i].Left(30).Trim();
                        if (Lines[i].Length > 30)
                        {
                            ParamRight = Lines[i].Right(Lines[i].Length - 30).Trim();
                        }
                        else
                        {
                            ParamRight = "";
                        }

                        // An EQ_TYPE line opens a new record for eQ_NAME. Its own value is not
                        // stored, and any keys that come before it are written to whatever record
                        // is last in the shared list.
                        if (ParamLeft == "EQ_TYPE")
                        {
                            _sGen.REF_EQ_TBLs.Add(new REF_EQ_TBL());
                            _sGen.REF_EQ_TBLs.Last().EQ_NAME = eQ_NAME;
                        }
                        else
                        {
                            if (ParamLeft != "" && ParamRight != "")
                            {
                                // SetValuebyName receives the key and value as text, and only when
                                // both are non-blank.
                                _sGen.REF_EQ_TBLs.Last().SetValuebyName(ParamLeft, ParamRight);
                            }
                        }

                    }
                }
            }

            // Starts on the marker line itself, which is skipped when it is 30 characters or fewer
            // because it then has no value column.
            for (int j = i; j < Enumerable.Count(Lines); j++)
            {
                if (Lines[j].Trim() != "")
                {
                    ParamLeft = Lines[j].Left(30).Trim();
                    // Lines of 30 characters or fewer carry no value and are ignored in the nozzle
                    // section.
                    if (Lines[j].Length > 30)
                    {
                        if (Lines[j].Length > 30)
                        {
                            ParamRight = Lines[j].Right(Lines[j].Length - 30).Trim();
                        }
                        else
                        {
                            ParamRight = "";
                        }

                        if (ParamLeft != "" && ParamRight != "")
                        {
                            // Each EQ_OD line starts a new nozzle record, so EQ_OD must come first
                            // in each nozzle block. The lines that follow fill that record until
                            // the next EQ_OD.
                            if (ParamLeft == "EQ_OD")
                            {
                                _sGen.REF_EQ_TBLs.Add(new REF_EQ_TBL());
                                _sGen.REF_EQ_TBLs.Last().EQ_OD = ParamRight.ToDouble();
                                _sGen.REF_EQ_TBLs.Last().EQ_NOZ_AVAIL = false;
                                _sGen.REF_EQ_TBLs.Last().EQ_NAME = eQ_NAME;
                            }

                            else if (ParamLeft.Right(3) == "_X0" || ParamLeft.Right(3) == "_X2" || ParamLeft.Right(3) == "_X5")
                            {
                                _sGen.REF_EQ_TBLs.Last().SetValuebyName(ParamLeft, ParamRight.ToDouble().ToString());
                            }

                            else if (ParamLeft.Right(3) == "_Z0" || ParamLeft.Right(3) == "_Z2" || ParamLeft.Right(3) == "_Z5")
                            {
                                _sGen.REF_EQ_TBLs.Last().SetValuebyName(ParamLeft, ParamRight.ToDouble().ToString());
                            }
                            else if (ParamLeft == "EQ_NOZ_AVAIL")
                            {
                            }
                            else
                            {
                                // Any other key is passed to SetValuebyName with the value text
                                // unchanged.
                                if (ParamLeft != "")
                                {
                                    _sGen.REF_EQ_TBLs.Last().SetValuebyName(ParamLeft, ParamRight);
                                }
                            }
                        }
                    }
                }
            }

            // isAdded becomes true only after both sections have been read and the unit check has
            // passed.
            isAdded = true;
        }
    }
}

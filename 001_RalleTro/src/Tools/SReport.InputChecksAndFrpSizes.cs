/*
 * Extends SReport with checks and fix-ups over the CII, PCF and note tables held in its shared
 * collections. GetC2Input_Echo pulls line ranges out of raw input text, and IsRestNodeTypo flags
 * supports whose node lies on neither the element's ends nor its bend nodes.
 * ResetIDsNodesforSReport shifts IDs and node numbers by one offset across the tables. The two
 * ProcessforFRPOD methods give a pipe size to material-20 elements still marked "-1" and copy it
 * to their end-node coordinates. TableUpgrade_REST_NOTE_TBL_withUserNotes merges saved user notes
 * into REST_NOTE_TBLs for nodes that carry loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Joins, with "||", the input lines of each listed section code that _ReturnRange can
        /// locate, keeping the order of the Is list. Codes with no range found are skipped, so an
        /// input with none of them gives "".
        /// </summary>
        public string GetC2Input_Echo(List<string> lStrings)
        {
            List<int> Is = new List<int>()
            {
                131, 13, 132, 14, 15, 16, 161, 17, 171,172,
                18, 19, 20
            };
            string Output = "";
            foreach (int I in Is)
            {
                int iR = -1, iE = 0;
                // iR is the start index, and iE sets the end: GetRange takes iE - iR - 1 lines.
                // With iR = 5 and iE = 10 it takes indices 5 to 8. iE must be greater than iR and
                // the range must fit lStrings, or GetRange throws.
                _ReturnRange(I, ref iR, ref iE);
                if (iR >= 0 && iE > 0)
                {
                    // Puts the separator only between sections, so the result never starts with
                    // "||".
                    Output += (Output == "") ? "" : "||";
                    Output += string.Join("||", lStrings.GetRange(iR, iE - iR - 1));
                }

            }

            return Output;
        }

        /// <summary>
        /// Appends to warningMsg rather than replacing it, and returns true whenever the message is
        /// non-empty. A caller that passes in text already gets true even if no support is
        /// reported.
        /// </summary>
        public bool IsRestNodeTypo(ref string warningMsg)
        {
            // Pairs each element that has a restraint (EL_RESAUX > 0) with its restraint row and
            // left-joins its bend row, if any. It keeps only the pairs whose restraint node equals
            // neither EL_FROM nor EL_TO.
            var rrs = CII_EL_TBLs.Where(r => r.EL_RESAUX > 0)
                .Join(CII_REST_TBLs, r1 => r1.EL_RESAUX, r2 => r2.REST_ID, (r1, r2) => new { r1, r2 })
                .GroupJoin(CII_BEND_TBLs, a => a.r1.EL_BENDAUX, r3 => r3.BEND_ID, (a, r3D) => new { a, r3D })
                .SelectMany(a => a.r3D.DefaultIfEmpty(), (a, r3) => new { a, r3 })
                .Where(a => a.a.a.r1.EL_FROM != a.a.a.r2.REST_NODE && a.a.a.r1.EL_TO != a.a.a.r2.REST_NODE)
                .Select(a => new { a.a.a.r1, a.a.a.r2, a.r3 });
            foreach (var rr in rrs)
            {
                // Without a bend row, a node off both element ends is always reported.
                if (rr.r3 == null)
                {
                    // The header goes in only while the message is still empty, so it appears once
                    // however many rows follow.
                    if (warningMsg == "")
                        warningMsg = "Following Support Nodes are located at irrelevant element. \r\nPlease ensure they are not a typo." +
                            "\r\n\r\nSupport Node(s)\tFrom Node\tTo Node";
                    warningMsg += string.Format("\r\n{0}\t\t{1}\t\t{2}", rr.r2.REST_NODE, rr.r1.EL_FROM, rr.r1.EL_TO);
                    continue;
                }
                // On a bend, a node off the element ends is still valid when it matches one of the
                // three bend nodes; it is reported only when it matches none.
                if (rr.r2.REST_NODE != rr.r3.BEND_NODE1 && rr.r2.REST_NODE != rr.r3.BEND_NODE2 && rr.r2.REST_NODE != rr.r3.BEND_NODE3)
                {
                    if (warningMsg == "")
                        warningMsg = "Following Support Nodes are located at irrelevant element. \r\nPlease ensure they are not a typo." +
                            "\r\n\r\nSupport Node(s)\tFrom Node\tTo Node";
                    warningMsg += string.Format("\r\n{0}\t\t{1}\t\t{2}", rr.r2.REST_NODE, rr.r1.EL_FROM, rr.r1.EL_TO);
                }
            }

            bool Output = warningMsg != "";
            return Output;
        }

        /// <summary>
        /// Fills the three out values from the first three space-separated tokens of lString. Fewer
        /// than three tokens leave all three at zero, and tokens past the third are ignored.
        /// </summary>
        public static void ReturnDirVector(string lString, out double vX, out double vY, out double vZ)
        {
            vX = 0;
            vY = 0;
            vZ = 0;

            string[] lStrs = lString.Split2(" ");
            if (lStrs.Length >= 3)
            {
                vX = lStrs[0].ToDouble();
                vY = lStrs[1].ToDouble();
                vZ = lStrs[2].ToDouble();
            }
        }

        /// <summary>
        /// Adds numAdd to every ID, FID and node reference in all tables, PCF tables included, so
        /// the links between tables stay matched. It is not idempotent: a second call shifts
        /// everything again. With numAdd = 1000, an element from 10 to 20 becomes 1010 to 1020.
        /// </summary>
        public void ResetIDsNodesforSReport(int numAdd)
        {
            foreach (VBOX vbt in VBoxes)
            {
                vbt.EL_ID = numAdd + vbt.EL_ID;
                vbt.F_ID = vbt.F_ID + numAdd;
                vbt.EL_TO = vbt.EL_TO + numAdd;
            }

            foreach (CII_EL_TBL el_Tbl in CII_EL_TBLs)
            {
                el_Tbl.EL_REF_FID = el_Tbl.EL_REF_FID + numAdd;
                el_Tbl.EL_ID = el_Tbl.EL_ID + numAdd;
                el_Tbl.EL_FROM = el_Tbl.EL_FROM + numAdd;
                el_Tbl.EL_TO = el_Tbl.EL_TO + numAdd;
                el_Tbl.EL_REF_SEGNO = el_Tbl.EL_REF_SEGNO + numAdd;
            }
            foreach (CII_BEND_TBL el_Tbl in CII_BEND_TBLs)
            {
                el_Tbl.BEND_FID = el_Tbl.BEND_FID + numAdd;
                el_Tbl.BEND_REF_NODE = el_Tbl.BEND_REF_NODE + numAdd;
                // A node field holding 0 is left at 0 rather than shifted, so it never becomes
                // numAdd. The same guard is used for REST_CNODE, NOZZ_CNODE, HGRD_CNODE and CNODE.
                if (el_Tbl.BEND_NODE1 != 0) el_Tbl.BEND_NODE1 = el_Tbl.BEND_NODE1 + numAdd;
                if (el_Tbl.BEND_NODE2 != 0) el_Tbl.BEND_NODE2 = el_Tbl.BEND_NODE2 + numAdd;
                if (el_Tbl.BEND_NODE3 != 0) el_Tbl.BEND_NODE3 = el_Tbl.BEND_NODE3 + numAdd;
            }
            foreach (CII_RIGID_TBL el_Tbl in CII_RIGID_TBLs)
            {
                el_Tbl.RIGI_FID = el_Tbl.RIGI_FID + numAdd;
                if (el_Tbl.RIGI_REF_NODE != 0) el_Tbl.RIGI_REF_NODE = el_Tbl.RIGI_REF_NODE + numAdd;
            }
            foreach (CII_REST_TBL el_Tbl in CII_REST_TBLs)
            {
                el_Tbl.REST_FID = el_Tbl.REST_FID + numAdd;
                el_Tbl.REST_NODE = el_Tbl.REST_NODE + numAdd;
                if (el_Tbl.REST_CNODE != 0) el_Tbl.REST_CNODE = el_Tbl.REST_CNODE + numAdd;
            }
            foreach (CII_SIFS_TBL el_Tbl in CII_SIFS_TBLs)
            {
                el_Tbl.SIFS_FID = el_Tbl.SIFS_FID + numAdd;
                el_Tbl.SIFS_REF_NODE = el_Tbl.SIFS_REF_NODE + numAdd;


            }
            foreach (CII_COOR_TBL el_Tbl in CII_COOR_TBLs)
            {
                el_Tbl.COOR_FID = el_Tbl.COOR_FID + numAdd;
                el_Tbl.COOR_NODE = el_Tbl.COOR_NODE + numAdd;

            }
            foreach (CII_REDU_TBL el_Tbl in CII_REDU_TBLs)
            {
                el_Tbl.REDU_FID = el_Tbl.REDU_FID + numAdd;
                el_Tbl.REDU_REF_FROM = el_Tbl.REDU_REF_FROM + numAdd;
                el_Tbl.REDU_REF_TO = el_Tbl.REDU_REF_TO + numAdd;
            }
            foreach (REF_NODENAME_TBL el_Tbl in REF_NODENAME_TBLs)
            {
                el_Tbl.NNAM_FID = el_Tbl.NNAM_FID + numAdd;
                el_Tbl.NNAM_NODE = el_Tbl.NNAM_NODE + numAdd;
                // Stores the offset itself, not a shifted node number.
                el_Tbl.NNAM_NODE_ORG = numAdd;
            }
            foreach (CII_NOZZ_TBL el_Tbl in CII_NOZZ_TBLs)
            {
                el_Tbl.NOZZ_FID = el_Tbl.NOZZ_FID + numAdd;
                el_Tbl.NOZZ_NODE = el_Tbl.NOZZ_NODE + numAdd;
                if (el_Tbl.NOZZ_CNODE != 0) el_Tbl.NOZZ_CNODE = el_Tbl.NOZZ_CNODE + numAdd;
            }
            foreach (CII_ALLO_TBL el_Tbl in CII_ALLO_TBLs)
            {
                el_Tbl.ALLO_FID = el_Tbl.ALLO_FID + numAdd;

            }
            foreach (CII_DISP_TBL el_Tbl in CII_DISP_TBLs)
            {
                el_Tbl.DISP_FID = el_Tbl.DISP_FID + numAdd;
                el_Tbl.DISP_NODE = el_Tbl.DISP_NODE + numAdd;
            }
            foreach (CII_EXPJT_TBL el_Tbl in CII_EXPJT_TBLs)
            {
                el_Tbl.EXPJ_FID = el_Tbl.EXPJ_FID + numAdd;
            }
            foreach (CII_EQNL_TBL el_Tbl in CII_EQNL_TBLs)
            {
                el_Tbl.EQNL_FID = el_Tbl.EQNL_FID + numAdd;
                el_Tbl.EQNL_NODE = el_Tbl.EQNL_NODE + numAdd;
            }
            foreach (CII_FLAN_TBL el_Tbl in CII_FLAN_TBLs)
            {
                el_Tbl.FLAN_FID = el_Tbl.FLAN_FID + numAdd;
                el_Tbl.FLAN_NODE = el_Tbl.FLAN_NODE + numAdd;
            }
            foreach (CII_FORC_TBL el_Tbl in CII_FORC_TBLs)
            {
                el_Tbl.FORC_FID = el_Tbl.FORC_FID + numAdd;
                el_Tbl.FORC_NODE = el_Tbl.FORC_NODE + numAdd;
            }
            foreach (CII_OFFS_TBL el_Tbl in CII_OFFS_TBLs)
            {
                el_Tbl.OFFS_FID = el_Tbl.OFFS_FID + numAdd;
            }
            foreach (CII_UNIF_TBL el_Tbl in CII_UNIF_TBLs)
            {
                el_Tbl.UNIF_FID = el_Tbl.UNIF_FID + numAdd;
            }
            foreach (CII_WIND_TBL el_Tbl in CII_WIND_TBLs)
            {
                el_Tbl.WIND_FID = el_Tbl.WIND_FID + numAdd;
            }

            // PCF
            foreach (CII_EL_TBL el_Tbl in PCF_EL_TBLs)
            {
                el_Tbl.EL_REF_FID = el_Tbl.EL_REF_FID + numAdd;
                el_Tbl.EL_ID = el_Tbl.EL_ID + numAdd;
                el_Tbl.EL_FROM = el_Tbl.EL_FROM + numAdd;
                el_Tbl.EL_TO = el_Tbl.EL_TO + numAdd;
                el_Tbl.EL_REF_SEGNO = el_Tbl.EL_REF_SEGNO + numAdd;
            }
            foreach (CII_COOR_TBL el_Tbl in PCF_COOR_TBLs)
            {
                el_Tbl.COOR_FID = el_Tbl.COOR_FID + numAdd;
                el_Tbl.COOR_NODE = el_Tbl.COOR_NODE + numAdd;

            }
            foreach (CII_BEND_TBL el_Tbl in PCF_BEND_TBLs)
            {
                el_Tbl.BEND_FID = el_Tbl.BEND_FID + numAdd;
                el_Tbl.BEND_REF_NODE = el_Tbl.BEND_REF_NODE + numAdd;
                if (el_Tbl.BEND_NODE1 != 0) el_Tbl.BEND_NODE1 = el_Tbl.BEND_NODE1 + numAdd;
                if (el_Tbl.BEND_NODE2 != 0) el_Tbl.BEND_NODE2 = el_Tbl.BEND_NODE2 + numAdd;
                if (el_Tbl.BEND_NODE3 != 0) el_Tbl.BEND_NODE3 = el_Tbl.BEND_NODE3 + numAdd;
            }
            foreach (CII_RIGID_TBL el_Tbl in PCF_RIGID_TBLs)
            {
                el_Tbl.RIGI_FID = el_Tbl.RIGI_FID + numAdd;
                el_Tbl.RIGI_REF_NODE = el_Tbl.RIGI_REF_NODE + numAdd;
            }

            foreach (REF_SEGM_TBL el_Tbl in PCF_SEGM_TBLs)
            {
                el_Tbl.SEGM_FID = el_Tbl.SEGM_FID + numAdd;
                el_Tbl.SEGM_ID = el_Tbl.SEGM_ID + numAdd;
                el_Tbl.SEGM_SNODE = el_Tbl.SEGM_SNODE + numAdd;
                el_Tbl.SEGM_ENODE = el_Tbl.SEGM_ENODE + numAdd;
                // Each element ID listed in a segment is shifted too, so it still matches the
                // shifted EL_ID values.
                for (int I = 0; I < el_Tbl.SEGM_ELIDs.Count; I++)
                {
                    el_Tbl.SEGM_ELIDs[I] = el_Tbl.SEGM_ELIDs[I] + numAdd;
                }
            }
            foreach (CII_HGRD_TBL el_Tbl in CII_HGRD_TBLs)
            {
                el_Tbl.HGRD_FID = el_Tbl.HGRD_FID + numAdd;
                el_Tbl.HGRD_NODE = el_Tbl.HGRD_NODE + numAdd;
                if (el_Tbl.HGRD_CNODE != 0) el_Tbl.HGRD_CNODE = el_Tbl.HGRD_CNODE + numAdd;
            }
            foreach (REST_NOTE_TBL el_Tbl in REST_NOTE_TBLs)
            {
                el_Tbl.REST_FID = el_Tbl.REST_FID + numAdd;
                el_Tbl.REST_NODE = el_Tbl.REST_NODE + numAdd;
            }
            foreach (L_HANGERS_TBL el_Tbl in L_HANGERS_TBLs)
            {
                el_Tbl.HGR_FID = el_Tbl.HGR_FID + numAdd;
                el_Tbl.NODE = el_Tbl.NODE + numAdd;
                if (el_Tbl.CNODE != 0) el_Tbl.CNODE = el_Tbl.CNODE + numAdd;
            }

        }

        /// <summary>
        /// Sizes FRP elements (EL_MATCODE 20, EL_REF_PSIZE "-1") from their bore by looking it up
        /// in LIB_FRP per pipe spec. It first gives a default liner thickness to rows whose liner
        /// is 0.
        /// </summary>
        public void ProcessforFRPODforSELTATOR()
        {
            // els is a deferred query, so the grouping below runs after the liner defaults are
            // written and sees the updated EL_LINERTHK.
            var els = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
            if (els.Count() == 0) return;
            var els1 = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_LINERTHK == 0);
            foreach(var el in els1)
            {
                // Only the listed specs get a default; rows of any other spec keep a liner of 0.
                if (el.EL_REF_PIPESPEC == "K1") el.EL_LINERTHK = 1.0;
                else if (el.EL_REF_PIPESPEC == "C1L" || el.EL_REF_PIPESPEC == "C2L") el.EL_LINERTHK = 2.5;
                else if (el.EL_REF_PIPESPEC == "C1H" || el.EL_REF_PIPESPEC == "C2H" || el.EL_REF_PIPESPEC == "C3H") el.EL_LINERTHK = 6.4;

            }
            // Gives one entry per distinct spec, OD, wall and liner set, ordered by OD, so each
            // set needs only one size lookup.
            var els_by = from r in els
                         group new { r.EL_REF_PIPESPEC, r.EL_OD, r.EL_THK, r.EL_LINERTHK }
                         by new
                         {
                             r.EL_REF_PIPESPEC,
                             r.EL_OD,
                             r.EL_THK,
                             r.EL_LINERTHK
                         } into gr
                         select new
                         {
                             esd = gr.Key.EL_REF_PIPESPEC,
                             OD = gr.Key.EL_OD,
                             PTHK = gr.Key.EL_THK,
                             LINERTHK = gr.Key.EL_LINERTHK
                         }
                         into gr
                         orderby gr.OD
                         select gr;
            foreach (var item in els_by)
            {
                string LineClass = item.esd;
                string NPSize = "";
                string PSize = "-1";
                double PSizeValue = 0;
                // Inner bore = OD minus both walls and both liners. For OD 110, THK 5 and liner
                // 2.5 it gives 110 - 10 - 5 = 95.
                double ID = (item.OD - 2 * item.PTHK - 2*item.LINERTHK);
                LIB_FRP.ReturnNPSnPSizeforFRPID(LineClass, ID, ref NPSize, ref PSize, ref PSizeValue);
                // If the lookup leaves PSize at "-1", no size exists for this spec and bore, and
                // those elements stay unsized.
                if (PSize == "-1")
                {
                    continue;
                }
                // Matches back on the exact group values. These come from the same rows, so the
                // double comparisons hit.
                var r1s = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_REF_PIPESPEC == item.esd
                    && r.EL_OD == item.OD && r.EL_THK == item.PTHK && r.EL_LINERTHK == item.LINERTHK);
                foreach (CII_EL_TBL r1 in r1s)
                {
                    r1.EL_REF_PSIZE = PSize;
                    // Both end nodes of the element get the numeric size. A node shared with an
                    // element of a larger OD is overwritten later, because the groups run in
                    // ascending OD.
                    var coors = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM || r.COOR_NODE == r1.EL_TO);
                    foreach (var coor in coors)
                    {
                        coor.COOR_REF_PSIZEN = PSizeValue;
                    }
                }
            }
            els = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
        }

        /// <summary>
        /// Sizes the same unsized FRP elements by a fixed OD table instead of by bore. The liner
        /// defaults are not applied here.
        /// </summary>
        public void ProcessforFRPODforVELRIVEX()
        {
            var els = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
            if (els.Count() == 0) return;

            var els_by = from r in els
                         group new { r.EL_REF_PIPESPEC, r.EL_OD, r.EL_THK, r.EL_LINERTHK }
                         by new
                         {
                             r.EL_REF_PIPESPEC,
                             r.EL_OD,
                             r.EL_THK,
                             r.EL_LINERTHK
                         } into gr
                         select new
                         {
                             esd = gr.Key.EL_REF_PIPESPEC,
                             OD = gr.Key.EL_OD,
                             PTHK = gr.Key.EL_THK,
                             LINERTHK = gr.Key.EL_LINERTHK
                         }
                         into gr
                         orderby gr.OD
                         select gr;
            foreach (var item in els_by)
            {
                string NPSize = "";
                string PSize = "-1";
                double PSizeValue = 0;
                double OD = item.OD;
                // Sizes are assigned only when lengths are in mm. Under any other unit every group
                // keeps "-1" and is skipped.
                if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
                {
                    // Only ODs of 110, 160 and 310 map to NPS 4, 6 and 12. Any other OD leaves
                    // PSize at "-1".
                    switch (OD.ToInt32())
                    {
                        case 110:
                            NPSize = "4";
                            PSize = NPSize.PSize();
                            PSizeValue = 4;
                            break;
                        case 160:
                            NPSize = "6";
                            PSize = NPSize.PSize();
                            PSizeValue = 6;
                            break;
                        case 310:
                            NPSize = "12";
                            PSize = NPSize.PSize();
                            PSizeValue = 12;
                            break;
                    }
                }
                if (PSize == "-1")
                {
                    continue;
                }
                // Uses the same write-back as the bore-based method: the element gets the size
                // string and both end-node coordinates get the numeric size.
                var r1s = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_REF_PIPESPEC == item.esd
                    && r.EL_OD == item.OD && r.EL_THK == item.PTHK && r.EL_LINERTHK == item.LINERTHK);
                foreach (CII_EL_TBL r1 in r1s)
                {
                    r1.EL_REF_PSIZE = PSize;
                    var coors = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1.EL_FROM || r.COOR_NODE == r1.EL_TO);
                    foreach (var coor in coors)
                    {
                        coor.COOR_REF_PSIZEN = PSizeValue;
                    }
                }
            }
            els = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
        }

        /// <summary>
        /// Restores user notes from backup rows into REST_NOTE_TBLs, but only for nodes that appear
        /// in LOADS_TBLs.
        /// </summary>
        public void TableUpgrade_REST_NOTE_TBL_withUserNotes(List<REST_NOTE_BU_TBL> rEST_NOTE_BU_TBLs)
        {
            // Distinct keeps a node listed several times in LOADS_TBLs from making the join emit
            // one backup row more than once.
            var rr1s = rEST_NOTE_BU_TBLs.Join(LOADS_TBLs.Select(r => r.NODE).Distinct(),
                r1 => r1.REST_NODE, r2 => r2, (r1, r2) => r1);
            foreach(var rr1 in rr1s)
            {
                // Finds the note row for this node, or adds a new one at the end of the list and
                // takes it with Last().
                var rr2 = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == rr1.REST_NODE);
                if(rr2 == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL() { REST_NODE = rr1.REST_NODE});
                    rr2 = REST_NOTE_TBLs.Last();
                }
                // An empty backup note leaves the current note unchanged.
                if(rr1.REST_RIGID_USERNOTE != "")
                {
                    // Combines the two comma-separated lists without duplicates. Current entries
                    // keep their order and new ones follow: "A, B" with "B,C" becomes "A,B,C".
                    // Entries are trimmed, so the result has no spaces after commas.
                    var note_1s = rr2.REST_RIGID_USERNOTE.Split2(",").Select(r => r.Trim()).ToList();
                    var note_2s = rr1.REST_RIGID_USERNOTE.Split(',').Select(r => r.Trim()).ToList();
                    foreach(var note_2 in note_2s)
                    {
                        if (!note_1s.Contains(note_2)) note_1s.Add(note_2);
                    }
                    if (note_1s.Count() > 0) rr2.REST_RIGID_USERNOTE = string.Join(",", note_1s);
                }
                // The spring note is merged the same way as the rigid note above.
                if (rr1.REST_SPRING_USERNOTE != "")
                {
                    var note_1s = rr2.REST_SPRING_USERNOTE.Split2(",").Select(r => r.Trim()).ToList();
                    var note_2s = rr1.REST_SPRING_USERNOTE.Split(',').Select(r => r.Trim()).ToList();
                    foreach (var note_2 in note_2s)
                    {
                        if (!note_1s.Contains(note_2)) note_1s.Add(note_2);
                    }
                    if (note_1s.Count() > 0) rr2.REST_SPRING_USERNOTE = string.Join(",", note_1s);
                }
            }




        }
    }
}

/*
 * Expands one equipment item into pipe-stress model rows held in the shared sGen tables. For each
 * nozzle of this equipment that meets an existing available element, it numbers new nodes and adds
 * flange rigid, pipe and elbow elements. It also adds rigid, bend and coordinate rows, splices the
 * new nodes into the touched segment's memo and refreshes that segment. It then rebuilds the
 * equipment's own segment: old equipment-part rows for this name are dropped, a type-specific
 * helper extends the node memo and picks restraint nodes, restraints are added and a new segment
 * row is stored. Element, rigid, bend, component and node counters are read once from the tables
 * and carried through the loop and the final helper, so new numbers continue past existing ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using RalleTro;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
    public partial class Equipment
    {
        /// <summary>
        /// Works only on nozzles whose NOZ_EQ_NAME equals this EQ_NAME and mutates the shared sGen
        /// lists in place. Running it again for the same equipment replaces only the equipment-part
        /// segment row. Element, coordinate, rigid, bend and restraint rows from an earlier run
        /// stay in their lists.
        /// </summary>
        public void Create_Equipments_Element()
        {
            double NOZ_L, FLG_L;
            // These counters start at the current maxima and are advanced before each use, so
            // every generated element, rigid or bend number lands above what is already in the
            // tables.
            int MaxElNo, MaxRbNo, MaxBdNo, MaxREF_COMP_NO, MaxSeNo;
            // node1 is the nozzle's existing node. node2 to node6 are new nodes for the flange
            // end, the nozzle end, two further nozzle points and the elbow point. node6 keeps its
            // value between iterations because it is only set for elbow nozzles.
            int COOR_NODE, node1, node2, node3, node4, node5, node6 = 0;
            int i = 0, j = 0;
            int EXIST_SEGM_ID = 0;
            int SORT;
            double L, H0, MIN_L;
            bool EL_REF_AVAIL;
            string SEGM_MEMO = string.Empty;
            string[] plipeno;

            // Max on a non-nullable int throws on an empty sequence, so CII_EL_TBLs must hold at
            // least one row before this runs.
            MaxElNo = sGen.CII_EL_TBLs.Max(r => r.EL_ID);
            MaxRbNo = sGen.CII_EL_TBLs.Max(r => r.EL_RBAUX);
            MaxBdNo = sGen.CII_EL_TBLs.Max(r => r.EL_BENDAUX);
            // Component numbers for generated rows count downward from the smallest existing
            // EL_REF_COMP_NO, capped at 0. If no row has one, the ternary yields 0 instead of
            // calling Min on an empty set. Example: existing values -3 and 5 give -3, so the first
            // new row gets -4.
            MaxREF_COMP_NO = Math.Min(0, sGen.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Count() == 0 ? 0 : sGen.CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO != null).Min(r => r.EL_REF_COMP_NO.Value));
            if (MaxREF_COMP_NO > 0) MaxREF_COMP_NO = 0;
            
            // Takes the highest coordinate node and rounds it down to a multiple of 10. Adding 10
            // before each use then always yields a number above the old maximum. Example: max 1234
            // becomes 1230, and the first new node is 1240.
            COOR_NODE = sGen.CII_COOR_TBLs.Max(r => r.COOR_NODE);
            if (COOR_NODE % 10 != 0)
                COOR_NODE = ((int)(COOR_NODE / 10)) * 10;

            foreach (var nozzle in sGen.Nozzles.Where(r => r.NOZ_EQ_NAME == EQ_NAME))
            {
                // The memo is cleared for each nozzle. A non-empty memo at the end of the
                // iteration is the signal that a segment was edited and must be refreshed.
                SEGM_MEMO = string.Empty;

                node1 = nozzle.NOZ_TBL.EQ_NOZ_NODE;

                // A flange row and node2 exist only when the nozzle is both flanged and a shell
                // junction. Otherwise FLG_L is 0, so the pipe element below spans the full nozzle
                // length from node1.
                if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE
                 && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                {
                    // The rigid length is subtracted from the nozzle length later, so the flange
                    // and pipe elements together reach the nozzle end.
                    FLG_L = nozzle.NOZ_TBL.EQ_NOZ_RB_L;
                    COOR_NODE += 10;
                    node2 = COOR_NODE;
                    nozzle.NOZ_TBL.EQ_NOZ_NODE1 = node2;
                }
                else
                {
                    FLG_L = 0;
                    node2 = 0;
                }

                // New nodes are stored one slot lower than their local names: node2 goes to
                // EQ_NOZ_NODE1, node3 to NODE2, node4 to NODE3, node5 to NODE4 and node6 to NODE5.
                // Example: start 1230 with flange, shell junction and elbow gives nodes 1240,
                // 1250, 1260, 1270 and 1280.
                COOR_NODE += 10;
                node3 = COOR_NODE;
                nozzle.NOZ_TBL.EQ_NOZ_NODE2 = node3;
                COOR_NODE += 10;
                node4 = COOR_NODE;
                nozzle.NOZ_TBL.EQ_NOZ_NODE3 = node4;
                COOR_NODE += 10;
                node5 = COOR_NODE;
                nozzle.NOZ_TBL.EQ_NOZ_NODE4 = node5;

                // With an elbow, the nozzle's straight length is measured between Point0 and
                // Point5 rather than taken from EQ_NOZ_L, and a fifth node is numbered for the
                // bend point.
                if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                {
                    COOR_NODE += 10;
                    node6 = COOR_NODE;
                    nozzle.NOZ_TBL.EQ_NOZ_NODE5 = node6;
                    NOZ_L = Point3D.Subtract(nozzle.NOZ_Point0, nozzle.NOZ_Point5).Length;
                }
                else
                {
                    nozzle.NOZ_TBL.EQ_NOZ_NODE5 = 0;
                    NOZ_L = nozzle.NOZ_TBL.EQ_NOZ_L;
                }

                // Direction is found from the existing piping. An available element that ends at
                // the nozzle node makes the nozzle "IN"; failing that, one that starts there makes
                // it "OUT". If neither exists, the direction stays empty and the nozzle gets no
                // elements.
                nozzle.NOZ_TBL.EQ_NOZ_DIR = "";
                CII_EL_TBL cII_EL_TBL = sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true
                                                        & r.EL_TO == nozzle.NOZ_TBL.EQ_NOZ_NODE)
                                                  .FirstOrDefault();
                if (cII_EL_TBL != null)
                    nozzle.NOZ_TBL.EQ_NOZ_DIR = "IN";
                else
                {
                    cII_EL_TBL = sGen.CII_EL_TBLs.Where(r => r.EL_REF_AVAIL == true
                                                          & r.EL_FROM == nozzle.NOZ_TBL.EQ_NOZ_NODE)
                                                 .FirstOrDefault();
                    if (cII_EL_TBL != null)
                        nozzle.NOZ_TBL.EQ_NOZ_DIR = "OUT";
                }

                // The matched element supplies the segment number, availability flag and sort
                // value that every generated row copies. Its EL_RESAUX and EL_NNAMEAUX are zeroed
                // on the existing row.
                if (cII_EL_TBL != null)
                {
                    EXIST_SEGM_ID = cII_EL_TBL.EL_REF_SEGNO;
                    EL_REF_AVAIL = cII_EL_TBL.EL_REF_AVAIL;
                    cII_EL_TBL.EL_RESAUX = 0;
                    cII_EL_TBL.EL_NNAMEAUX = 0;
                    SORT = cII_EL_TBL.EL_REF_SORT;
                }
                else
                {
                    EXIST_SEGM_ID = 0;
                    EL_REF_AVAIL = false;
                    SORT = 0;
                }

                // Everything below runs only when a connected element with a non-zero segment
                // number was found. Unconnected nozzles still receive their node numbers above,
                // but no rows.
                if (EXIST_SEGM_ID != 0)
                {
                    // The bend number is taken here so that the elbow element and the bend row at
                    // the end of this block share the same id.
                    if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                        MaxBdNo++;

                    if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE
                     && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        // A blank row is appended and read back with Last(), so every following
                        // assignment edits the row now stored in the list.
                        sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL cII_EL_TBL_H = sGen.CII_EL_TBLs.Last();

                        MaxElNo++;
                        cII_EL_TBL_H.EL_ID = MaxElNo;
                        cII_EL_TBL_H.EL_REF_AVAIL = EL_REF_AVAIL;

                        // For "IN", the rigid runs from the old nozzle node outward by EQ_NOZ_RB_L
                        // along the nozzle vector. For "OUT", the end nodes swap and the deltas
                        // and direction vector are negated, so the element follows the piping's
                        // flow order.
                        switch (nozzle.NOZ_TBL.EQ_NOZ_DIR)
                        {
                            case "IN":
                                cII_EL_TBL_H.EL_FROM = node1;
                                cII_EL_TBL_H.EL_TO = node2;
                                cII_EL_TBL_H.EL_REF_SORT = SORT;
                                cII_EL_TBL_H.EL_DX = nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_H.EL_DY = nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_H.EL_DZ = nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                cII_EL_TBL_H.EL_REF_VX = nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_H.EL_REF_VY = nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_H.EL_REF_VZ = nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                break;
                            case "OUT":
                                cII_EL_TBL_H.EL_FROM = node2;
                                cII_EL_TBL_H.EL_TO = node1;
                                cII_EL_TBL_H.EL_REF_SORT = SORT;
                                cII_EL_TBL_H.EL_DX = -nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_H.EL_DY = -nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_H.EL_DZ = -nozzle.NOZ_TBL.EQ_NOZ_RB_L * nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                cII_EL_TBL_H.EL_REF_VX = -nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_H.EL_REF_VY = -nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_H.EL_REF_VZ = -nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                break;
                        }

                        cII_EL_TBL_H.EL_OD = nozzle.NOZ_TBL.EQ_NOZ_OD;
                        // Pipe size is derived from the outside diameter through the extension
                        // chain rather than copied from the nozzle.
                        cII_EL_TBL_H.EL_REF_PSIZE = cII_EL_TBL_H.EL_OD.NPSFROMOD_MM().PSize();
                        cII_EL_TBL_H.EL_THK = nozzle.NOZ_TBL.EQ_NOZ_THK;
                        // The line number must split on '-' into at least four parts. Parts 1 and
                        // 2 become the line number, part 3 the spec, and part 4 the area only when
                        // there are exactly five parts. Example: "P0-P1-P2-P3-P4" gives line
                        // "P1-P2", spec "P3", area "P4".
                        plipeno = nozzle.NOZ_TBL.EQ_NOZ_LINENO.Split('-');
                        if (plipeno.Length - 1 == 4)
                            cII_EL_TBL_H.EL_REF_AREA = plipeno[4];
                        cII_EL_TBL_H.EL_REF_LINENO = plipeno[1] + "-" + plipeno[2];
                        cII_EL_TBL_H.EL_REF_PIPESPEC = plipeno[3];
                        cII_EL_TBL_H.EL_REF_SEGNO = EXIST_SEGM_ID;
                        // FID -10 tags generated rows; the material-code loop after the nozzle
                        // loop selects rows by this value.
                        cII_EL_TBL_H.EL_REF_FID = -10;
                        cII_EL_TBL_H.EL_REF_CLASS = nozzle.NOZ_TBL.EQ_NAME;
                        cII_EL_TBL_H.EL_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();

                        // The rigid number stored on this element is the same MaxRbNo value that
                        // becomes RIGI_ID of the rigid row added further down. The decremented
                        // component number is shared with that rigid row in the same way.
                        MaxRbNo++;
                        cII_EL_TBL_H.EL_RBAUX = MaxRbNo;
                        cII_EL_TBL_H.EL_REF_FID = -10;
                        MaxREF_COMP_NO--;
                        cII_EL_TBL_H.EL_REF_COMP_NO = MaxREF_COMP_NO;
                    }

                    // The main pipe element of the nozzle. It starts at node2 if a flange rigid
                    // precedes it, otherwise at node1, and it ends at the elbow node or at node3.
                    if (nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL cII_EL_TBL_A = sGen.CII_EL_TBLs.Last();

                        MaxElNo++;
                        cII_EL_TBL_A.EL_ID = MaxElNo;
                        cII_EL_TBL_A.EL_REF_AVAIL = EL_REF_AVAIL;

                        switch (nozzle.NOZ_TBL.EQ_NOZ_DIR)
                        {
                            case "IN":
                                if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                                    cII_EL_TBL_A.EL_FROM = node2;
                                else
                                    cII_EL_TBL_A.EL_FROM = node1;

                                if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                                {
                                    cII_EL_TBL_A.EL_TO = node6;
                                    cII_EL_TBL_A.EL_BENDAUX = MaxBdNo;
                                }
                                else
                                    cII_EL_TBL_A.EL_TO = node3;

                                cII_EL_TBL_A.EL_REF_SORT = SORT;
                                // Length is the nozzle length minus the flange rigid. Example:
                                // NOZ_L 500, FLG_L 150 and vector (0,0,1) give DZ 350 with DX and
                                // DY 0.
                                cII_EL_TBL_A.EL_DX = (NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_A.EL_DY = (NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_A.EL_DZ = (NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                cII_EL_TBL_A.EL_REF_VX = nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_A.EL_REF_VY = nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_A.EL_REF_VZ = nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                break;
                            case "OUT":
                                // The "OUT" case mirrors "IN": it starts at the far end (node6 or
                                // node3) and returns to node2 or node1 with negated deltas.
                                if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                                    cII_EL_TBL_A.EL_FROM = node6;
                                else
                                    cII_EL_TBL_A.EL_FROM = node3;

                                if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                                    cII_EL_TBL_A.EL_TO = node2;
                                else
                                    cII_EL_TBL_A.EL_TO = node1;

                                cII_EL_TBL_A.EL_REF_SORT = SORT;
                                cII_EL_TBL_A.EL_DX = -(NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_A.EL_DY = -(NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_A.EL_DZ = -(NOZ_L - FLG_L) * nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                cII_EL_TBL_A.EL_REF_VX = -nozzle.NOZ_TBL.EQ_NOZ_VX;
                                cII_EL_TBL_A.EL_REF_VY = -nozzle.NOZ_TBL.EQ_NOZ_VY;
                                cII_EL_TBL_A.EL_REF_VZ = -nozzle.NOZ_TBL.EQ_NOZ_VZ;
                                break;
                        }

                        cII_EL_TBL_A.EL_OD = nozzle.NOZ_TBL.EQ_NOZ_OD;
                        cII_EL_TBL_A.EL_REF_PSIZE = cII_EL_TBL_A.EL_OD.NPSFROMOD_MM().PSize();
                        cII_EL_TBL_A.EL_THK = nozzle.NOZ_TBL.EQ_NOZ_THK;
                        plipeno = nozzle.NOZ_TBL.EQ_NOZ_LINENO.Split('-');
                        if (plipeno.Length - 1 == 4)
                            cII_EL_TBL_A.EL_REF_AREA = plipeno[4];
                        cII_EL_TBL_A.EL_REF_LINENO = plipeno[1] + "-" + plipeno[2];
                        cII_EL_TBL_A.EL_REF_PIPESPEC = plipeno[3];
                        cII_EL_TBL_A.EL_REF_SEGNO = EXIST_SEGM_ID;
                        cII_EL_TBL_A.EL_REF_FID = -10;
                        cII_EL_TBL_A.EL_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();
                        cII_EL_TBL_A.EL_REF_CLASS = nozzle.NOZ_TBL.EQ_NAME;

                        // An elbow adds a second, purely vertical element between node6 and node3.
                        // On "IN" the bend number sits on the first element, which ends at node6.
                        // On "OUT" it sits on this element, which ends at node6.
                        if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                        {
                            sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                            cII_EL_TBL_A = sGen.CII_EL_TBLs.Last();

                            MaxElNo++;
                            cII_EL_TBL_A.EL_ID = MaxElNo;
                            cII_EL_TBL_A.EL_REF_AVAIL = EL_REF_AVAIL;
                            switch (nozzle.NOZ_TBL.EQ_NOZ_DIR)
                            {
                                case "IN":
                                    cII_EL_TBL_A.EL_FROM = node6;
                                    cII_EL_TBL_A.EL_TO = node3;
                                    cII_EL_TBL_A.EL_REF_SORT = SORT;
                                    cII_EL_TBL_A.EL_DX = 0;
                                    // The vertical leg spans the Y gap between points 2 and 5. VY
                                    // is the sign of that gap. Example: Y2 1000 and Y5 1800 give
                                    // DY -800 and VY -1 for "IN".
                                    cII_EL_TBL_A.EL_DY = nozzle.NOZ_TBL.EQ_NOZ_Y2 - nozzle.NOZ_TBL.EQ_NOZ_Y5;
                                    cII_EL_TBL_A.EL_DZ = 0;
                                    cII_EL_TBL_A.EL_REF_VX = 0;
                                    cII_EL_TBL_A.EL_REF_VY = cII_EL_TBL_A.EL_DY / Math.Abs(cII_EL_TBL_A.EL_DY);
                                    cII_EL_TBL_A.EL_REF_VZ = 0;
                                    break;
                                case "OUT":
                                    cII_EL_TBL_A.EL_FROM = node3;
                                    cII_EL_TBL_A.EL_TO = node6;
                                    cII_EL_TBL_A.EL_BENDAUX = MaxBdNo;
                                    cII_EL_TBL_A.EL_REF_SORT = SORT;
                                    cII_EL_TBL_A.EL_DX = 0;
                                    cII_EL_TBL_A.EL_DY = nozzle.NOZ_TBL.EQ_NOZ_Y5 - nozzle.NOZ_TBL.EQ_NOZ_Y2;
                                    cII_EL_TBL_A.EL_DZ = 0;
                                    cII_EL_TBL_A.EL_REF_VX = 0;
                                    cII_EL_TBL_A.EL_REF_VY = cII_EL_TBL_A.EL_DY / Math.Abs(cII_EL_TBL_A.EL_DY);
                                    cII_EL_TBL_A.EL_REF_VZ = 0;
                                    break;
                            }

                            cII_EL_TBL_A.EL_OD = nozzle.NOZ_TBL.EQ_NOZ_OD;
                            cII_EL_TBL_A.EL_THK = nozzle.NOZ_TBL.EQ_NOZ_THK;
                            plipeno = nozzle.NOZ_TBL.EQ_NOZ_LINENO.Split('-');
                            if (plipeno.Length - 1 == 4)
                                cII_EL_TBL_A.EL_REF_AREA = plipeno[4];
                            cII_EL_TBL_A.EL_REF_LINENO = plipeno[1] + "-" + plipeno[2];
                            cII_EL_TBL_A.EL_REF_PIPESPEC = plipeno[3];
                            // Unlike the other generated elements, this row takes its pipe size
                            // directly from the nozzle's EQ_NOZ_PSIZE.
                            cII_EL_TBL_A.EL_REF_PSIZE = nozzle.NOZ_TBL.EQ_NOZ_PSIZE;
                            cII_EL_TBL_A.EL_REF_SEGNO = EXIST_SEGM_ID;
                            cII_EL_TBL_A.EL_REF_FID = -10;
                            cII_EL_TBL_A.EL_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();
                            cII_EL_TBL_A.EL_REF_FID = -10;
                            cII_EL_TBL_A.EL_REF_CLASS = nozzle.NOZ_TBL.EQ_NAME;
                        }

                        if (nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                        {
                            // The new nodes are spliced into the memo of the segment the connected
                            // element belongs to. "IN" appends them to the end, each followed by
                            // '-'. "OUT" prepends them, each preceded by '-'. Example: "IN" with
                            // flange and no elbow turns "...-1100-" into "...-1100-1240-1250-".
                            Segment RefSegment = sGen.Segments.Where(r => r.SEGM_ID == EXIST_SEGM_ID).FirstOrDefault();
                            if (RefSegment != null)
                            {
                                SEGM_MEMO = RefSegment.SEGM_TBL.SEGM_MEMO;
                                switch (nozzle.NOZ_TBL.EQ_NOZ_DIR)
                                {
                                    case "IN":
                                        if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                                        {
                                            if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE)
                                                SEGM_MEMO += node2.ToString() + "-" + node6.ToString() + "-" + node3.ToString() + "-";
                                            else
                                                SEGM_MEMO += node6.ToString() + "-" + node3.ToString() + "-";
                                        }
                                        else
                                        {
                                            if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE)
                                                SEGM_MEMO += node2.ToString() + "-" + node3.ToString() + "-";
                                            else
                                                SEGM_MEMO += node3.ToString() + "-";
                                        }
                                        break;
                                    case "OUT":
                                        if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                                        {
                                            if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE)
                                                SEGM_MEMO = "-" + node3.ToString() + "-" + node6.ToString() + "-" + node2.ToString() + SEGM_MEMO;
                                            else
                                                SEGM_MEMO = "-" + node3.ToString() + "-" + node6.ToString() + SEGM_MEMO;
                                        }
                                        else
                                        {
                                            if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE)
                                                SEGM_MEMO = "-" + node3.ToString() + "-" + node2.ToString() + SEGM_MEMO;
                                            else
                                                SEGM_MEMO = "-" + node3.ToString() + SEGM_MEMO;
                                        }
                                        break;
                                }

                                // The memo is written back only when the segment exists. A
                                // non-empty SEGM_MEMO therefore means a matching segment was
                                // found, which is what makes the First() call at the end of the
                                // iteration succeed.
                                RefSegment.SEGM_TBL.SEGM_MEMO = SEGM_MEMO;
                            }
                        }
                    }

                    if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE
                     && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        // The rigid row for the flange reuses MaxRbNo and MaxREF_COMP_NO as they
                        // stand after the flange element was built, which links the row to that
                        // element.
                        sGen.CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                        CII_RIGID_TBL cII_RIGIDs = sGen.CII_RIGID_TBLs.Last();
                        cII_RIGIDs.RIGI_ID = MaxRbNo;
                        cII_RIGIDs.RIGI_REF_RATI = nozzle.NOZ_TBL.EQ_NOZ_RB_RATI;
                        cII_RIGIDs.RIGI_REF_TAG = nozzle.NOZ_TBL.EQ_NOZ_RB_TAG;
                        cII_RIGIDs.RIGI_REF_CONN = nozzle.NOZ_TBL.EQ_NOZ_RB_CONN;
                        cII_RIGIDs.RIGI_REF_RATI = nozzle.NOZ_TBL.EQ_NOZ_RB_RATI;
                        cII_RIGIDs.RIGI_REF_RBL = nozzle.NOZ_TBL.EQ_NOZ_RB_L;
                        cII_RIGIDs.RIGI_REF_PSIZE = nozzle.NOZ_TBL.EQ_NOZ_PSIZE;
                        cII_RIGIDs.RIGI_REF_CLASS = nozzle.NOZ_TBL.EQ_NOZ_RB_CLASS;
                        cII_RIGIDs.RIGI_REF_COMP_NO = MaxREF_COMP_NO;
                        cII_RIGIDs.RIGI_REF_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE;
                        // Unit weight is computed from the whole rigid list, including the row
                        // just added, and from the configured units.
                        cII_RIGIDs.RIGI_UNIT_WEIGHT = CII_RIGID_TBL.Get_RIGI_UNIT_WEIGHT(sGen.CII_RIGID_TBLs, sGen.config_SGen.UNITS_CII);
                        switch (EL_PRITERO.UNIT_L)
                        {
                            case Unit_Ls.mm:
                                cII_RIGIDs.RIGI_UNIT_L = "MM";
                                break;
                            case Unit_Ls.inch:
                                cII_RIGIDs.RIGI_UNIT_L = "INCH";
                                break;
                            default:
                                cII_RIGIDs.RIGI_UNIT_L = "MM";
                                break;
                        }
                    }

                    // The bend radius starts at 1.5 times the nominal size in inches, converted to
                    // length units by 25.4 unless lengths are in inches. It is then reduced to the
                    // shorter of the two legs meeting at Point5. Example: a 4 inch size in mm
                    // gives 152.4; legs 300 and 120 make the radius 120.
                    if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW
                     && nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        switch (EL_PRITERO.UNIT_L)
                        {
                            case Unit_Ls.mm:
                                MIN_L = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE) * 25.4 * 1.5;
                                break;
                            case Unit_Ls.inch:
                                MIN_L = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE) * 1.5;
                                break;
                            default:
                                MIN_L = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE) * 25.4 * 1.5;
                                break;
                        }
                        L = Point3D.Subtract(nozzle.NOZ_Point1, nozzle.NOZ_Point5).Length;
                        H0 = Point3D.Subtract(nozzle.NOZ_Point2, nozzle.NOZ_Point5).Length;
                        if (L < H0)
                        {
                            if (L < MIN_L)
                                MIN_L = L;
                        }
                        else
                        {
                            if (H0 < MIN_L)
                                MIN_L = H0;
                        }

                        // The bend sits at EQ_NOZ_NODE5 (node6) and is fixed at 90 degrees,
                        // matching the horizontal-then-vertical elbow legs built above.
                        sGen.CII_BEND_TBLs.Add(new CII_BEND_TBL() { BEND_ID = MaxBdNo, BEND_R = MIN_L, BEND_REF_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE5, BEND_DEG = 90, BEND_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper() });
                    }

                    if (nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        // A node name attached to the old nozzle node is moved to EQ_NOZ_NODE2
                        // (node3), the new nozzle end, so the name follows the piping connection.
                        REF_NODENAME_TBL rEF_NODENAME_TBL = sGen.REF_NODENAME_TBLs.Where(r => r.NNAM_NODE == nozzle.NOZ_TBL.EQ_NOZ_NODE)
                                                                                  .FirstOrDefault();
                        if (rEF_NODENAME_TBL != null)
                            rEF_NODENAME_TBL.NNAM_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE2;
                    }

                    // The flange node gets coordinates only when it was numbered in this run.
                    // EQ_NOZ_NODE1 is assigned only for flanged shell-junction nozzles.
                    if (nozzle.NOZ_TBL.EQ_NOZ_FLANGE
                     && nozzle.NOZ_TBL.EQ_NOZ_NODE1 > 0)
                    {
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBL cII_COOR_TBL_F = sGen.CII_COOR_TBLs.Last();
                        cII_COOR_TBL_F.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE1;
                        cII_COOR_TBL_F.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X1;
                        cII_COOR_TBL_F.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y1;
                        cII_COOR_TBL_F.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z1;
                        cII_COOR_TBL_F.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                        cII_COOR_TBL_F.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();
                    }

                    // EQ_NOZ_NODE2 (node3) is placed at point 2 of the nozzle data for every
                    // connected nozzle.
                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBL cII_COOR_TBL_R = sGen.CII_COOR_TBLs.Last();
                    cII_COOR_TBL_R.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE2;
                    cII_COOR_TBL_R.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X2;
                    cII_COOR_TBL_R.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y2;
                    cII_COOR_TBL_R.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z2;
                    cII_COOR_TBL_R.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                    cII_COOR_TBL_R.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();

                    // For a shell junction, EQ_NOZ_NODE4 is placed at the same point 2 coordinates
                    // as EQ_NOZ_NODE2, so the two nodes coincide. Without a shell junction it goes
                    // to point 0 instead.
                    if (nozzle.NOZ_TBL.EQ_NOZ_SHELL_JUNCTION)
                    {
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBL cII_COOR_TBL_S = sGen.CII_COOR_TBLs.Last();
                        cII_COOR_TBL_S.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE4;
                        cII_COOR_TBL_S.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X2;
                        cII_COOR_TBL_S.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y2;
                        cII_COOR_TBL_S.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z2;
                        cII_COOR_TBL_S.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                        cII_COOR_TBL_S.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();
                    }
                    else
                    {
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBL cII_COOR_TBL = sGen.CII_COOR_TBLs.Last();
                        cII_COOR_TBL.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE4;
                        cII_COOR_TBL.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X0;
                        cII_COOR_TBL.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y0;
                        cII_COOR_TBL.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z0;
                        cII_COOR_TBL.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                        cII_COOR_TBL.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString().ToUpper();
                    }

                    sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                    CII_COOR_TBL cII_COOR_TBL_N = sGen.CII_COOR_TBLs.Last();
                    // EQ_NOZ_NODE3 (node4) is placed at point 3. This row and the elbow row below
                    // store the unit name as returned by ToString, without the upper-casing used
                    // on the other rows.
                    cII_COOR_TBL_N.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE3;
                    cII_COOR_TBL_N.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X3;
                    cII_COOR_TBL_N.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y3;
                    cII_COOR_TBL_N.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z3;
                    cII_COOR_TBL_N.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                    cII_COOR_TBL_N.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString();

                    if (nozzle.NOZ_TBL.EQ_NOZ_ELBOW)
                    {
                        sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                        CII_COOR_TBL cII_COOR_TBL = sGen.CII_COOR_TBLs.Last();
                        cII_COOR_TBL.COOR_NODE = nozzle.NOZ_TBL.EQ_NOZ_NODE5;
                        cII_COOR_TBL.COOR_X = nozzle.NOZ_TBL.EQ_NOZ_X5;
                        cII_COOR_TBL.COOR_Y = nozzle.NOZ_TBL.EQ_NOZ_Y5;
                        cII_COOR_TBL.COOR_Z = nozzle.NOZ_TBL.EQ_NOZ_Z5;
                        cII_COOR_TBL.COOR_REF_PSIZEN = StringExtensions.PSize_NPS_INCH(nozzle.NOZ_TBL.EQ_NOZ_PSIZE);
                        cII_COOR_TBL.COOR_UNIT_L = EL_PRITERO.UNIT_L.ToString();
                    }


                    // Refreshes the segment whose memo was changed for this nozzle.
                    if (SEGM_MEMO != "")
                    {
                        sGen.Segments.Where(r => r.SEGM_ID == EXIST_SEGM_ID)
                                     .First()
                                     .Update();
                    }
                }
            }
            

            // From here the equipment's own segment is rebuilt. The memo starts empty and the
            // type-specific helper fills it.
            SEGM_MEMO = string.Empty;

            // Removing earlier equipment-part segment rows for this name keeps one such row per
            // equipment when the method runs again.
            sGen.REF_SEGM_TBLs.RemoveAll(r => r.SEGM_HEADERTYPE == SEGM_HTYPES.EQUIPMENT_PART && r.SEGM_EQ_NAME == EQ_NAME);

            // Read after the removal, so the new segment number is based on the remaining rows.
            // Max requires at least one segment row to remain.
            MaxSeNo = sGen.REF_SEGM_TBLs.Max(r => r.SEGM_ID);
            SORT = sGen.CII_EL_TBLs.Max(r => r.EL_REF_SORT);

            // Each helper receives the running node counter and the memo by ref and returns in i,
            // and for horizontal vessels also in j, the nodes that receive restraints. Types not
            // listed here add no memo, nodes or restraints.
            switch (EQ_Type)
            {
                case EQ_TYPES.V_Vessel:
                    Return_EQ_SEGM_MEMO_VER_VESSEL(ref COOR_NODE, ref SEGM_MEMO, ref i);

                    // The vertical vessel is held by one restraint of type 1 at node i. MCOMP_NO
                    // -100 marks it as belonging to the equipment.
                    sGen.REF_REST_TBLs.Add(new REF_REST_TBL()
                    { REST_TAG = "!EQUIP_" + EQ_NAME + "_ANCHOR", REST_NODE = i, REST_TYPE = 1, REST_TYPE_BACKUP = 1, REST_MCOMP_NO = -100 });
                    break;
                case EQ_TYPES.Pump:
                    // Every available row of the pump, including the row with EQ_NOZ_NO 0, gets
                    // the largest OD and wall thickness found among its numbered nozzles. Max
                    // throws if the pump has no such nozzle.
                    IEnumerable<REF_EQ_TBL> rs = sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == true & r.EQ_NAME == EQ_NAME & r.EQ_NOZ_NO != 0);
                    double EQ_OD = rs.Max(r => r.EQ_NOZ_OD);
                    double EQ_THK = rs.Max(r => r.EQ_NOZ_THK);
                    foreach (var item in sGen.REF_EQ_TBLs.Where(r => r.EQ_NOZ_AVAIL == true & r.EQ_NAME == EQ_NAME))
                    {
                        item.EQ_OD = EQ_OD;
                        item.EQ_THK = EQ_THK;
                    }

                    Return_EQ_SEGM_MEMO_PUMP(ref COOR_NODE, ref SEGM_MEMO, ref i);

                    // Pump type number 20 adds a type-1 restraint. Type 21 adds a restraint with
                    // friction DEFAULT_MU, of type 15 when IsZUp is set and 14 otherwise. Any
                    // other type number adds no restraint.
                    switch (EQ_TBL.EQ_TYPE_NO)
                    {
                        case 20:
                            sGen.REF_REST_TBLs.Add(new REF_REST_TBL()
                            { REST_TAG = "!EQUIP_" + EQ_NAME + "_ANCHOR", REST_NODE = i, REST_TYPE = 1, REST_TYPE_BACKUP = 1, REST_MCOMP_NO = -100 });
                            break;
                        case 21:
                            sGen.REF_REST_TBLs.Add(new REF_REST_TBL()
                            { REST_TAG = "!EQUIP_" + EQ_NAME + "_RESTING", REST_NODE = i, REST_TYPE = EL_PRITERO.IsZUp ? 15 : 14, REST_TYPE_BACKUP = EL_PRITERO.IsZUp ? 15 : 14, REST_MU = sGen.DEFAULT_MU, REST_MCOMP_NO = -100 });
                            break;
                    }
                    break;
                case EQ_TYPES.H_Vessel:
                    // The horizontal vessel's axis string decides which coordinate is stretched by
                    // EQ_L. Points 2 and 3 lie EQ_L from point 0 along that axis, and point 1
                    // stays at point 0. Example: "+X" with X0 0 and EQ_L 5000 gives X2 = X3 = 5000
                    // and X1 = 0. An unlisted string leaves the X and Z values as they were.
                    switch (sGen.EQ_XYZ(sGen.NorthDir, EQ_TBL.EQ_TYPE_NO))
                    {
                        case "+X":
                            EQ_TBL.EQ_NOZ_X1 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X2 = EQ_TBL.EQ_NOZ_X0 + EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_X3 = EQ_TBL.EQ_NOZ_X0 + EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_Z1 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z2 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z3 = EQ_TBL.EQ_NOZ_Z0;
                            break;
                        case "-X":
                            EQ_TBL.EQ_NOZ_X1 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X2 = EQ_TBL.EQ_NOZ_X0 - EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_X3 = EQ_TBL.EQ_NOZ_X0 - EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_Z1 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z2 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z3 = EQ_TBL.EQ_NOZ_Z0;
                            break;
                        case "+Z":
                            EQ_TBL.EQ_NOZ_Z1 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z2 = EQ_TBL.EQ_NOZ_Z0 + EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_Z3 = EQ_TBL.EQ_NOZ_Z0 + EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_X1 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X2 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X3 = EQ_TBL.EQ_NOZ_X0;
                            break;
                        case "-Z":
                            EQ_TBL.EQ_NOZ_Z1 = EQ_TBL.EQ_NOZ_Z0;
                            EQ_TBL.EQ_NOZ_Z2 = EQ_TBL.EQ_NOZ_Z0 - EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_Z3 = EQ_TBL.EQ_NOZ_Z0 - EQ_TBL.EQ_L;
                            EQ_TBL.EQ_NOZ_X1 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X2 = EQ_TBL.EQ_NOZ_X0;
                            EQ_TBL.EQ_NOZ_X3 = EQ_TBL.EQ_NOZ_X0;
                            break;
                    }
                    // Points 1 and 3 sit EQ_H below point 0 and point 2 stays at Y0. This runs for
                    // every axis string, before the helper that presumably places nodes from these
                    // points.
                    EQ_TBL.EQ_NOZ_Y1 = EQ_TBL.EQ_NOZ_Y0 - EQ_TBL.EQ_H;
                    EQ_TBL.EQ_NOZ_Y2 = EQ_TBL.EQ_NOZ_Y0;
                    EQ_TBL.EQ_NOZ_Y3 = EQ_TBL.EQ_NOZ_Y0 - EQ_TBL.EQ_H;

                    Return_EQ_SEGM_MEMO_HOR_VESSEL(ref COOR_NODE, ref SEGM_MEMO, ref i, ref j);

                    // Node i gets a type-1 restraint. Node j gets a type-3 restraint with friction
                    // plus a guide, whose type is 4 when EQ_Dir_XYZ is "X" and 2 otherwise.
                    sGen.REF_REST_TBLs.Add(new REF_REST_TBL() { REST_TAG = "!EQUIP_" + EQ_NAME + "_ANCHOR", REST_NODE = i, REST_TYPE = 1, REST_TYPE_BACKUP = 1, REST_MCOMP_NO = -100 });
                    sGen.REF_REST_TBLs.Add(new REF_REST_TBL() { REST_TAG = "!EQUIP_" + EQ_NAME + "_Y", REST_NODE = j, REST_TYPE = 3, REST_TYPE_BACKUP = 3, REST_MU = sGen.DEFAULT_MU, REST_MCOMP_NO = -100 });

                    switch (EQ_Dir_XYZ)
                    {
                        case "X":
                            sGen.REF_REST_TBLs.Add(new REF_REST_TBL() { REST_TAG = "!EQUIP_" + EQ_NAME + "_GUIDE", REST_NODE = j, REST_TYPE = 4, REST_TYPE_BACKUP = 4, REST_MCOMP_NO = -100 });
                            break;
                        default:
                            sGen.REF_REST_TBLs.Add(new REF_REST_TBL() { REST_TAG = "!EQUIP_" + EQ_NAME + "_GUIDE", REST_NODE = j, REST_TYPE = 2, REST_TYPE_BACKUP = 2, REST_MCOMP_NO = -100 });
                            break;
                    }

                    break;
            }

            // SEGM_SNODE takes the text after the memo's first '-'. The memo must contain at least
            // one '-', or plipeno[1] throws. Example: "-1300-1310-" splits into "", "1300",
            // "1310", "", giving start node 1300.
            plipeno = SEGM_MEMO.Split('-');
            // Segment numbers advance in steps of 10 from the largest remaining id.
            MaxSeNo += 10;
            sGen.REF_SEGM_TBLs.Add(new REF_SEGM_TBL() { SEGM_ID = MaxSeNo, SEGM_MEMO = SEGM_MEMO, SEGM_HEADERTYPE = SEGM_HTYPES.EQUIPMENT_PART, SEGM_EQ_NAME = EQ_NAME, SEGM_REF_AVAIL = true, SEGM_SNODE = plipeno[1].ToInt32() });

            // The equipment's material code goes onto its generated elements. These are rows of
            // this equipment class whose FID is -10, set in the nozzle loop, or -100 or -101,
            // which are not set in this method.
            foreach (var item in sGen.CII_EL_TBLs.Where(r => (new int[] { -100, -101, -10 }).Contains(r.EL_REF_FID)
                                                        && r.EL_REF_CLASS == EQ_NAME))
            {
                item.EL_MATCODE = EQ_TBL.EQ_MATCODE;
            }

            // The running counters go in by ref, so the helper's elements and rigids continue the
            // numbering used above and the final values come back.
            Add_Elements_RBs_For_Pure_Equipment(ref MaxElNo, ref MaxRbNo, ref SORT, ref MaxREF_COMP_NO);

            // Keeps the new equipment-part segment number on this Equipment instance.
            SEGM_ID = MaxSeNo;
        }
    }
}

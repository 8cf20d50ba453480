using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using SkiaSharp;
using Xbim.Common.Exceptions;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        private void AddElementsnCooridnatesForBendsandTEEsConnectivity(List<CII_EL_TBL> pCF_EL_TBLs, List<CII_COOR_TBL> pCF_COOR_TBLs, List<int> fIDs)
        {
            // Picks bend elements in the selected FIDs whose next element by ID (EL_ID+1) lies
            // outside the selection and starts where the bend ends, so the bend's downstream
            // neighbour can be carried into the PCF set.
            var results = from r1 in CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID) && r.EL_BENDAUX > 0)
                          join r2 in CII_EL_TBLs.Where(r => !fIDs.Contains(r.EL_REF_FID)) on r1.EL_ID+1 equals r2.EL_ID
                          where r1.EL_TO == r2.EL_FROM
                          select new { r1.EL_ID, r1.EL_REF_PIPESPEC, r1.EL_REF_LINENO, r1.EL_REF_AREA, r1.EL_REF_FID, r2 };

            foreach (var res in results)
            {
                PCF_EL_TBLs.Add(new CII_EL_TBL());
                CII_EL_TBL tEL = PCF_EL_TBLs.Last();
                // The copy takes the line, area, spec and FID of the selecting bend so it groups
                // with that bend's line.
                CII_EL_TBL.CopyFieldValues(res.r2, tEL);
                tEL.EL_REF_SORT = tEL.EL_ID;
                tEL.EL_REF_FID = res.EL_REF_FID;
                tEL.EL_REF_AREA = res.EL_REF_AREA;
                tEL.EL_REF_LINENO = res.EL_REF_LINENO;
                tEL.EL_REF_PIPESPEC = res.EL_REF_PIPESPEC;
                // A copied neighbour that is itself a bend loses its bend record here, so it stays
                // plain connectivity rather than a second bend.
                if (tEL.EL_BENDAUX != 0)
                {
                    PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                    tEL.EL_BENDAUX = 0;
                }
                // EL_REF_AVAIL false marks rows added for connectivity rather than selected
                // directly.
                tEL.EL_REF_AVAIL = false;
            }
            var nodes = CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_FROM).ToList();
            nodes.AddRange(CII_EL_TBLs.Where(r => fIDs.Contains(r.EL_REF_FID)).Select(r => r.EL_TO).ToList());

            // A junction node must appear more than once among the selection's From and To nodes,
            // which means two selected elements meet there.
            var potentialJunctionNodes = nodes.Where(r => JunctionNodes.Contains(r)).GroupBy(r => r).Where(gr => gr.Count() > 1).Select(r => r.Key).Distinct().ToList();

            foreach (var r2 in potentialJunctionNodes)
            {
                // Elements with a nonzero EL_RBAUX are left out of the added tee branches.
                var otherVertices = CII_EL_TBLs.Where(r => !fIDs.Contains(r.EL_REF_FID) && (r.EL_FROM == r2 || r.EL_TO == r2) && r.EL_RBAUX == 0);
                // The branch rows take their line attributes from the largest-OD selected element
                // at the node; with none found the node is skipped.
                var refElement    = pCF_EL_TBLs.Where(r => r.EL_FROM == r2 || r.EL_TO == r2).OrderByDescending(r => r.EL_OD).FirstOrDefault();
                if (refElement != null)
                    foreach (var r1 in otherVertices)
                    {
                        PCF_EL_TBLs.Add(new CII_EL_TBL());
                        CII_EL_TBL tEL = PCF_EL_TBLs.Last();
                        CII_EL_TBL.CopyFieldValues(r1, tEL);
                        tEL.EL_REF_SORT = tEL.EL_ID;

                        tEL.EL_REF_AREA     = refElement.EL_REF_AREA;
                        tEL.EL_REF_LINENO   = refElement.EL_REF_LINENO;
                        tEL.EL_REF_PIPESPEC = refElement.EL_REF_PIPESPEC;

                        if (tEL.EL_BENDAUX != 0)
                        {
                            PCF_BEND_TBLs.RemoveAll(r => r.BEND_ID == tEL.EL_BENDAUX);
                            tEL.EL_BENDAUX = 0;
                        }
                        tEL.EL_REF_AVAIL = false;
                    }

            }

            // Nodes used by the PCF elements that have no coordinate row yet; existing rows are
            // not duplicated.
            var uNODEs = pCF_EL_TBLs.Select(r => r.EL_FROM).Union(pCF_EL_TBLs.Select(r => r.EL_TO)).ToList();
            uNODEs = uNODEs.Where(r => pCF_COOR_TBLs.Where(x => x.COOR_NODE == r).Count() == 0).ToList();

            if (uNODEs.Count() > 0)
            {
                var getCOORs = CII_COOR_TBLs.Where(r => uNODEs.Contains(r.COOR_NODE));
                if (getCOORs.Count() > 0) pCF_COOR_TBLs.AddRange(getCOORs);
            }
        }

        public string GetC2Input_Echo(List<string> lStrings)
        {
            string retString = "";
            var ineLines = new List<int>();

            // The order of these section codes sets the order of the echoed sections.
            ineLines.Add(131); ineLines.Add(13); ineLines.Add(132); ineLines.Add(14); ineLines.Add(15); ineLines.Add(16);
            ineLines.Add(161); ineLines.Add(17); ineLines.Add(171); ineLines.Add(172); ineLines.Add(18); ineLines.Add(19);
            ineLines.Add(20);

            foreach (var line in ineLines)
            {
                int eRange = -1, bRange = 0;
                _ReturnRange(line, ref eRange, ref bRange);
                // Sections that _ReturnRange cannot locate are skipped.
                if (eRange >= 0 && bRange > 0)
                {
                    retString += (retString == "" ? "" : "||") + string.Join("||", lStrings.GetRange(eRange, bRange - eRange - 1));
                }
            }

            return retString;
        }

        public bool IsRestNodeTypo(ref string warningMsg)
        {
            // The bend join is a left join, so r3 is null for elements without a bend.
            var REST_EXAM = from r1 in CII_EL_TBLs.Where(r => r.EL_RESAUX > 0)
                            join r2 in CII_REST_TBLs on r1.EL_RESAUX equals r2.REST_ID
                            join r3 in CII_BEND_TBLs on r1.EL_BENDAUX equals r3.BEND_ID into r3D
                            from r3 in r3D.DefaultIfEmpty()
                            where r1.EL_FROM != r2.REST_NODE && r1.EL_TO != r2.REST_NODE
                            select new { r1, r2, r3 };

            foreach (var r in REST_EXAM)
            {
                // Without a bend the off-element node is reported straight away.
                if (r.r3 == null)
                {
                    // The header is written only when the message is empty, so text passed in by
                    // the caller is kept and also makes the method return true.
                    if (warningMsg == "") warningMsg = "Following Support Nodes are located at irrelevant element. \r\nPlease ensure they are not a typo.\r\n\r\nSupport Node(s)\tFrom Node\tTo Node";
                    warningMsg += string.Format("\r\n{0}\t\t{1}\t\t{2}", r.r2.REST_NODE, r.r1.EL_FROM, r.r1.EL_TO);
                    continue;
                }
                else
                {
                    // On a bend the support may sit on one of the three bend nodes, and only a
                    // node matching none of them is reported.
                    if (r.r2.REST_NODE != r.r3.BEND_NODE1 && r.r2.REST_NODE != r.r3.BEND_NODE2 && r.r2.REST_NODE != r.r3.BEND_NODE3)
                    {
                        if (warningMsg == "") warningMsg = "Following Support Nodes are located at irrelevant element. \r\nPlease ensure they are not a typo.\r\n\r\nSupport Node(s)\tFrom Node\tTo Node";
                        warningMsg += string.Format("\r\n{0}\t\t{1}\t\t{2}", r.r2.REST_NODE, r.r1.EL_FROM, r.r1.EL_TO);
                        continue;
                    }
                }
            }
            return warningMsg != "";
        }

        public static void ReturnDirVector(string lString, out double vX, out double vY, out double vZ)
        {
            vX = 0.0; vY = 0.0; vZ = 0.0;
            var vectorSplit = lString.Split2(" ");
            // With fewer than three tokens the vector stays at zero.
            if (vectorSplit.Length < 3) return;
            vX = vectorSplit[0].ToDouble();
            vY = vectorSplit[1].ToDouble();
            vZ = vectorSplit[2].ToDouble();
        }

        /// <summary>
        /// Every ID and node number is shifted by numAdd so a model merged with another does not
        /// collide with its numbering.
        /// </summary>
        public void ResetIDsNodesforSReport(int numAdd)
        {
            foreach (VBOX vBox in VBoxes)
            {
                vBox.SetEL_ID(numAdd + vBox.EL_ID);
                vBox.F_ID += numAdd;
                vBox.EL_TO += numAdd;
            }

            foreach (CII_EL_TBL cII_EL_TBL in CII_EL_TBLs)
            {
                cII_EL_TBL.EL_REF_FID += numAdd;
                cII_EL_TBL.EL_ID += numAdd;
                cII_EL_TBL.EL_FROM += numAdd;
                cII_EL_TBL.EL_TO += numAdd;
                cII_EL_TBL.EL_REF_SEGNO += numAdd;
            }

            foreach (CII_BEND_TBL cII_BEND_TBL in CII_BEND_TBLs)
            {
                cII_BEND_TBL.BEND_FID += numAdd;
                cII_BEND_TBL.BEND_REF_NODE += numAdd;
                // A node of 0 means unset and is left at 0.
                if (cII_BEND_TBL.BEND_NODE1 != 0) cII_BEND_TBL.BEND_NODE1 += numAdd;
                if (cII_BEND_TBL.BEND_NODE2 != 0) cII_BEND_TBL.BEND_NODE2 += numAdd;
                if (cII_BEND_TBL.BEND_NODE3 != 0) cII_BEND_TBL.BEND_NODE3 += numAdd;
            }

            foreach (CII_RIGID_TBL cII_RIGID_TBL in CII_RIGID_TBLs)
            {
                cII_RIGID_TBL.RIGI_FID += numAdd;
                if (cII_RIGID_TBL.RIGI_REF_NODE != 0) cII_RIGID_TBL.RIGI_REF_NODE += numAdd;
            }

            foreach (CII_REST_TBL cII_REST_TBL in CII_REST_TBLs)
            {
                cII_REST_TBL.REST_FID += numAdd;
                cII_REST_TBL.REST_NODE += numAdd;
                if (cII_REST_TBL.REST_CNODE != 0) cII_REST_TBL.REST_CNODE += numAdd;
            }

            foreach (CII_SIFS_TBL cII_SIFS_TBL in CII_SIFS_TBLs)
            {
                cII_SIFS_TBL.SIFS_FID += numAdd;
                cII_SIFS_TBL.SIFS_REF_NODE += numAdd;
            }

            foreach (CII_COOR_TBL cII_COOR_TBL in CII_COOR_TBLs)
            {
                cII_COOR_TBL.COOR_FID += numAdd;
                cII_COOR_TBL.COOR_NODE += numAdd;
            }

            foreach (CII_REDU_TBL cII_REDU_TBL in CII_REDU_TBLs)
            {
                cII_REDU_TBL.REDU_FID += numAdd;
                cII_REDU_TBL.REDU_REF_FROM += numAdd;
                cII_REDU_TBL.REDU_REF_TO += numAdd;
            }

            foreach (REF_NODENAME_TBL rEF_NODENAME_TBL in REF_NODENAME_TBLs)
            {
                rEF_NODENAME_TBL.NNAM_FID += numAdd;
                rEF_NODENAME_TBL.NNAM_NODE += numAdd;
                // NNAM_NODE_ORG is assigned numAdd rather than incremented.
                rEF_NODENAME_TBL.NNAM_NODE_ORG = numAdd;
            }

            foreach (CII_NOZZ_TBL cII_NOZZ_TBL in CII_NOZZ_TBLs)
            {
                cII_NOZZ_TBL.NOZZ_FID += numAdd;
                cII_NOZZ_TBL.NOZZ_NODE += numAdd;
                cII_NOZZ_TBL.NOZZ_CNODE += numAdd;
            }

            foreach (CII_ALLO_TBL cII_ALLO_TBL in CII_ALLO_TBLs)
            {
                cII_ALLO_TBL.ALLO_FID += numAdd;
            }

            foreach (CII_DISP_TBL cII_DISP_TBL in CII_DISP_TBLs)
            {
                cII_DISP_TBL.DISP_FID += numAdd;
                cII_DISP_TBL.DISP_NODE += numAdd;
            }

            foreach (CII_EXPJT_TBL cII_EXPJT_TBL in CII_EXPJT_TBLs)
            {
                cII_EXPJT_TBL.EXPJ_FID += numAdd;
            }

            foreach (CII_EQNL_TBL cII_EQNL_TBL in CII_EQNL_TBLs)
            {
                cII_EQNL_TBL.EQNL_FID += numAdd;
                cII_EQNL_TBL.EQNL_NODE += numAdd;
            }

            foreach (CII_FLAN_TBL cII_FLAN_TBL in CII_FLAN_TBLs)
            {
                cII_FLAN_TBL.FLAN_FID += numAdd;
                cII_FLAN_TBL.FLAN_NODE += numAdd;
            }

            foreach (CII_FORC_TBL cII_FORC_TBL in CII_FORC_TBLs)
            {
                cII_FORC_TBL.FORC_FID += numAdd;
                cII_FORC_TBL.FORC_NODE += numAdd;
            }

            foreach (CII_OFFS_TBL cII_OFFS_TBL in CII_OFFS_TBLs)
            {
                cII_OFFS_TBL.OFFS_FID += numAdd;
            }

            foreach (CII_UNIF_TBL cII_UNIF_TBL in CII_UNIF_TBLs)
            {
                cII_UNIF_TBL.UNIF_FID += numAdd;
            }

            foreach (CII_WIND_TBL cII_WIND_TBL in CII_WIND_TBLs)
            {
                cII_WIND_TBL.WIND_FID += numAdd;
            }

            //Add to PCF
            foreach (CII_EL_TBL pCF_EL_TBL in PCF_EL_TBLs)
            {
                pCF_EL_TBL.EL_REF_FID += numAdd;
                pCF_EL_TBL.EL_ID += numAdd;
                pCF_EL_TBL.EL_FROM += numAdd;
                pCF_EL_TBL.EL_TO += numAdd;
                pCF_EL_TBL.EL_REF_SEGNO += numAdd;
            }

            foreach (CII_COOR_TBL cII_COOR_TBL in PCF_COOR_TBLs)
            {
                cII_COOR_TBL.COOR_FID += numAdd;
                cII_COOR_TBL.COOR_NODE += numAdd;
            }

            foreach (CII_BEND_TBL cII_BEND_TBL in PCF_BEND_TBLs)
            {
                cII_BEND_TBL.BEND_FID += numAdd;
                cII_BEND_TBL.BEND_REF_NODE += numAdd;
                if (cII_BEND_TBL.BEND_NODE1 != 0) cII_BEND_TBL.BEND_NODE1 += numAdd;
                if (cII_BEND_TBL.BEND_NODE2 != 0) cII_BEND_TBL.BEND_NODE2 += numAdd;
                if (cII_BEND_TBL.BEND_NODE3 != 0) cII_BEND_TBL.BEND_NODE3 += numAdd;
            }

            foreach (CII_RIGID_TBL cII_RIGID_TBL in PCF_RIGID_TBLs)
            {
                cII_RIGID_TBL.RIGI_FID += numAdd;
                cII_RIGID_TBL.RIGI_REF_NODE += numAdd;
            }

            foreach (REF_SEGM_TBL pCF_SEGM_TBL in PCF_SEGM_TBLs)
            {
                pCF_SEGM_TBL.SEGM_FID += numAdd;
                pCF_SEGM_TBL.SEGM_ID += numAdd;
                pCF_SEGM_TBL.SEGM_SNODE += numAdd;
                pCF_SEGM_TBL.SEGM_ENODE += numAdd;
                for (int i = 0; i < pCF_SEGM_TBL.SEGM_ELIDs.Count; i++)
                {
                    pCF_SEGM_TBL.SEGM_ELIDs[i] += numAdd;
                }
            }

            foreach (CII_HGRD_TBL cII_HGRD_TBL in CII_HGRD_TBLs)
            {
                cII_HGRD_TBL.HGRD_FID += numAdd;
                cII_HGRD_TBL.HGRD_NODE += numAdd;
                if (cII_HGRD_TBL.HGRD_CNODE != 0) cII_HGRD_TBL.HGRD_CNODE += numAdd;
            }

            foreach (REST_NOTE_TBL rEST_NOTE_TBL in REST_NOTE_TBLs)
            {
                rEST_NOTE_TBL.REST_FID += numAdd;
                rEST_NOTE_TBL.REST_NODE += numAdd;
            }

            foreach (L_HANGERS_TBL lHanger in L_HANGERS_TBLs)
            {
                lHanger.HGR_FID += numAdd;
                lHanger.NODE += numAdd;
                if (lHanger.CNODE != 0) lHanger.CNODE += numAdd;
            }
        }

        public void ProcessforFRPODforHWENC()
        {
            // Material code 20 with a size of "-1" marks elements still needing an FRP size; with
            // none the method returns before changing anything.
            var results2 = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20);
            if (results2.Count() == 0) return;
            var results = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_LINERTHK == 0.0);

            // Liner thickness defaults by line class only where it is still 0; other specs keep 0.
            foreach (var r in results)
            {
                if (r.EL_REF_PIPESPEC == "K1") r.EL_LINERTHK        = 1.0;
                else if (r.EL_REF_PIPESPEC == "C1L" || r.EL_REF_PIPESPEC == "C2L") r.EL_LINERTHK = 2.5;
                else if (r.EL_REF_PIPESPEC == "C1H" || r.EL_REF_PIPESPEC == "C2H" || r.EL_REF_PIPESPEC == "C3H") r.EL_LINERTHK = 6.4;
            }
            // results2 is a deferred query, so this grouping runs after the liner defaults above
            // and sees the thicknesses just set; OrderBy puts the smallest OD groups first.
            var r1s = results2.GroupBy(r => new { r.EL_REF_PIPESPEC, r.EL_OD, r.EL_THK, r.EL_LINERTHK }).Select(gr => new { LINE_CLASS = gr.Key.EL_REF_PIPESPEC, OD = gr.Key.EL_OD, PTHK = gr.Key.EL_THK, LINERTHK = gr.Key.EL_LINERTHK }).OrderBy(gr => gr.OD);
            foreach (var r1 in r1s)
            {
                var lineClass = r1.LINE_CLASS;
                var nPS = ""; var pSize = "-1";
                double frpID = 0.0;
                // This subtracts the pipe wall and the liner on both sides from the OD, e.g. OD
                // 100, THK 5, liner 2.5 gives 100 - 10 - 5 = 85.
                var wallt = r1.OD - 2 * r1.PTHK - 2 * r1.LINERTHK;
                LIB_FRP.ReturnNPSnPSizeforFRPID(lineClass, wallt, ref nPS, ref pSize, ref frpID);

                // No match from LIB_FRP leaves these elements at "-1" for a later pass.
                if (pSize == "-1")
                {
                    continue;
                }

                // Only elements whose size is still "-1" match, so once a group assigns a size
                // those elements drop out of later groups with the same spec and liner.
                var r1Is = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == "-1" && r.EL_MATCODE == 20 && r.EL_LINERTHK == r1.LINERTHK && r.EL_REF_PIPESPEC == r1.LINE_CLASS);
                foreach (var r1I in r1Is)
                {
                    r1I.EL_REF_PSIZE = pSize;
                    // Both end nodes take frpID; a node shared by two elements keeps the value of
                    // the last one written.
                    var cOORs = CII_COOR_TBLs.Where(r => r.COOR_NODE == r1I.EL_FROM || r.COOR_NODE == r1I.EL_TO);

                    foreach (var cOOR in cOORs)
                    {
                        cOOR.COOR_REF_PSIZEN = frpID;
                    }
                }
            }
        }
    }
}

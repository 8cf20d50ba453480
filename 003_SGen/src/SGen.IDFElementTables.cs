/*
 * Rebuilds the element, junction (SIF), bend and restraint tables from the parsed source component
 * rows and node coordinates, in one long method that runs on a BackgroundWorker and checks for
 * cancellation between steps. Each component first becomes an element. Then three kinds of work
 * follow: junction records are added for tees, branch connections and three-way valves; EUBW pairs
 * get a midpoint node; and bend radii come from geometry or from material text. Gaskets are then
 * merged into collinear neighbours and removed, and unit vectors are recomputed. Pipe and branch
 * sizes are labelled, and each node's junction records are cut down to one. After that the
 * restraint, lined-piping and split helpers run, and line data, wall thickness and material codes
 * are spread across matching elements. Each step reads what earlier steps wrote to the shared
 * tables, so the order of the regions is part of the logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using RalleTro.Extensions;
using RalleTro.Tools;

namespace S_Gen
{
   
    public partial class SGen
    {
        #region IDF
        /// <summary>
        /// Clears the output tables and refills them in a fixed order of steps, each reading what
        /// earlier steps left in CII_EL_TBLs, CII_SIFS_TBLs, CII_BEND_TBLs, CII_COOR_TBLs and
        /// REF_REST_TBLs. mAXNODE goes up by 10 for each EUBW pair that gets a midpoint node, so
        /// the caller sees the new highest node number. uNITS_CO_ORDS is passed on to
        /// TableFill_IDF_ELEMENTS_REST. sender is cast with "as" to BackgroundWorker for every
        /// progress report and cancellation check, so any other object gives null and the first
        /// ReportProgress call throws.
        /// </summary>
        private void TableFill_IDF_ELEMENTS(string sOURCE_VER, ref int mAXNODE, string uNITS_BORE, string uNITS_CO_ORDS, object sender)
        {
            // Running element number. Each new element takes ++eL_ID, so ids start at 1 and follow
            // creation order. The variable is reused later to hold other ids, and it is set again
            // from the maximum id before the split step.
            int eL_ID = 0;
            int fROMNODE = 0;
            int tONODE = 0;
            double dX = 0.0, dY = 0.0, dZ = 0.0, eL_OD = 0.0, dIS = 0.0;
            // rBAUX numbers the CATEN 55/60 elements, sORENCODE numbers the rigid-length elements
            // and z numbers the bends. Each counts up from 1 in the order the rows are met.
            int sORENCODE = 0, rBAUX = 0, i = 0, z = 0, h = 0;
            string eL_PSCH = "", doc = "", THICK = "";
            int kk = 0;
            double X1 = 0.0, Y1 = 0.0, Z1 = 0.0, X2 = 0.0, Y2 = 0.0, Z2 = 0.0;
            double X0 = 0.0, Y0 = 0.0, Z0 = 0.0, COOR_REF_PSIZEN = 0.0, pIPE_OD = 0.0;
            int nODE0 = 0, nODE1 = 0, nODE2 = 0;
            double GAMMA = 0.0;
            string newPSIZE = "", dESC = "";
            double R = 0.0, tEMP = 0.0;
            double bR_OD = 0.0;
            // igrp supplies SIFS_ID values. Every record this method adds is preceded by igrp +=
            // 1, so each junction record gets an id no other record has, counting up across all
            // steps.
            int igrp = 0, idx;
            // Set when any CATEN 36 EUBW row is met. The EUBW midpoint step runs only when it is
            // set.
            bool isEUBW = false;
            // Node numbers, one per RFBW source row with both nodes set, that say which end of an
            // RFBW element is its junction node.
            List<int> LogFilesIDFEL = new List<int>();
            List<string> ThreeWAYValves;
            List<string> cATESforLined;

            // The output tables and the restraint table are emptied first, so each run starts from
            // nothing. CII_COOR_TBLs is not cleared here, and the EUBW step adds midpoint rows to
            // it.
            CII_EL_TBLs.Clear();
            CII_SIFS_TBLs.Clear();
            CII_BEND_TBLs.Clear();
            CII_RIGID_TBLs.Clear();

            REF_REST_TBLs.Clear();
            #region "LogOps"

            // For each RFBW row with both nodes set, count how many other components of CATEN 100
            // touch its second node, through either of their ends. If the count is below two, the
            // second node goes in the list; otherwise the first node does.
            var LogOps = SOURCE_TBLs.Where(r => r.SOUR_CATE == "RFBW" && r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue);
            if (LogOps.Count() > 0)
            {
                foreach (var r0 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "RFBW" && r.SOUR_NODE.HasValue && r.SOUR_NODE2.HasValue))
                {
                    // Example: one CATEN 100 pipe ending at NODE2 gives a sum of 1, so NODE2 is
                    // recorded. Two such pipes give 2, so NODE is recorded instead.
                    if (SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r0.SOUR_COMP_NO && r.SOUR_CATEN == 100 && r.SOUR_NODE == r0.SOUR_NODE2).Count() +
                         SOURCE_TBLs.Where(r => r.SOUR_COMP_NO != r0.SOUR_COMP_NO && r.SOUR_CATEN == 100 && r.SOUR_NODE2 == r0.SOUR_NODE2).Count() < 2)
                    {
                        LogFilesIDFEL.Add((int)r0.SOUR_NODE2);
                    }
                    else
                    {
                        LogFilesIDFEL.Add((int)r0.SOUR_NODE);
                    }
                }
            }

            #endregion
            Status = "Filling Elements (Step-1/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            // Returning on cancellation leaves the tables cleared above only partly rebuilt. The
            // same holds at every later cancellation check.
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            // Only source rows whose category is marked IDFC_ISEL in the category library become
            // elements. IDFC_ISRB is carried along to decide the rigid-length handling further
            // down.
            var qry1_1 = from r1 in SOURCE_TBLs
                         join r2 in LIB_IDF_CATES.IDF_CATES_TBLs.Where(r => r.IDFC_ISEL) on r1.SOUR_CATE equals r2.IDFC_CLASS
                         select new
                         {
                             r1.SOUR_COMP_NO,
                             r1.SOUR_NODE,
                             r1.SOUR_NODE2,
                             r1.SOUR_PSIZEN,
                             r1.SOUR_LINENO,
                             r1.SOUR_AREA,
                             r1.SOUR_CATE,
                             r1.SOUR_CATEN,
                             r1.SOUR_FID,
                             r1.SOUR_LN,
                             r1.SOUR_MATL_ID,
                             r1.SOUR_PIPESPEC,
                             r2.IDFC_ISRB
                         };

            // Both end nodes must have a coordinate row. A component with a null node, or a node
            // without coordinates, drops out here and gets no element. A node with two coordinate
            // rows would give more than one row for the same component.
            var qry1_2 = from r1 in qry1_1
                         join r2 in CII_COOR_TBLs on r1.SOUR_NODE equals r2.COOR_NODE
                         join r3 in CII_COOR_TBLs on r1.SOUR_NODE2 equals r3.COOR_NODE
                         select new { r1, r2, r3 };

            // Left join on file id and material id: a component with no material row keeps MATL_ID
            // 0, MATL_MATCODE 0 and a null schedule. Rows are sorted by file id and then line, so
            // element ids follow that order.
            var qry1 = from r1_2 in qry1_2
                       join rs1_Left in REF_MATL_TBLs on new { A = r1_2.r1.SOUR_FID, B = r1_2.r1.SOUR_MATL_ID } equals new { A = rs1_Left.MATL_FID, B = rs1_Left.MATL_ID } into rs1_GJ
                       from r4 in rs1_GJ.DefaultIfEmpty()
                       orderby r1_2.r1.SOUR_FID, r1_2.r1.SOUR_LN
                       select new
                       {
                           r1_2.r1.SOUR_NODE,
                           r1_2.r1.SOUR_NODE2,
                           r1_2.r1.SOUR_PSIZEN,
                           r1_2.r1.SOUR_LINENO,
                           r1_2.r1.SOUR_AREA,
                           r1_2.r1.SOUR_CATE,
                           r1_2.r1.SOUR_PIPESPEC,
                           r1_2.r1.SOUR_COMP_NO,
                           r1_2.r1.SOUR_FID,
                           r1_2.r1.SOUR_CATEN,
                           r1_2.r1.IDFC_ISRB,
                           X1 = r1_2.r2.COOR_X,
                           Y1 = r1_2.r2.COOR_Y,
                           Z1 = r1_2.r2.COOR_Z,
                           X2 = r1_2.r3.COOR_X,
                           Y2 = r1_2.r3.COOR_Y,
                           Z2 = r1_2.r3.COOR_Z,
                           MATL_ID = (r4 == null ? 0 : r4.MATL_ID),
                           MATL_MATCODE = (r4 == null ? 0 : r4.MATL_MATCODE),
                           MATL_PSCH = (r4 == null ? null : r4.MATL_PSCH)
                       };
            if (qry1.Count() > 0)
            {
                foreach (var r1 in qry1)
                {
                    // These casts never see null. A null node finds no coordinate row in the joins
                    // above, so such rows never reach this loop.
                    nODE1 = (int)r1.SOUR_NODE;
                    nODE2 = (int)r1.SOUR_NODE2;
                    // Components whose two nodes are equal, such as point items, make no element
                    // here. Some of them, like TESI, are picked up later by steps that read
                    // SOURCE_TBLs directly.
                    if (nODE1 != nODE2)
                    {
                        X1 = r1.X1;
                        Y1 = r1.Y1;
                        Z1 = r1.Z1;
                        X2 = r1.X2;
                        Y2 = r1.Y2;
                        Z2 = r1.Z2;
                        // The nominal size is formatted with four decimals and turned into an
                        // outside diameter by ODfromNPS. The branch step later compares EL_OD with
                        // an OD made the same way, so both sides must keep this formatting for the
                        // exact equality to hold.
                        pIPE_OD = Convert.ToDouble(StringExtensions.ODfromNPS(r1.SOUR_PSIZEN.ToString("0.0000")));
                        // EL_DX, EL_DY and EL_DZ run from the first node to the second, so the
                        // element's direction follows SOUR_NODE to SOUR_NODE2.
                        CII_EL_TBLs.Add(new CII_EL_TBL()
                        {
                            EL_ID = ++eL_ID,
                            EL_FROM = nODE1,
                            EL_TO = nODE2,
                            EL_OD = pIPE_OD,
                            EL_DX = X2 - X1,
                            EL_DY = Y2 - Y1,
                            EL_DZ = Z2 - Z1,
                            EL_REF_LINENO = r1.SOUR_LINENO,
                            EL_REF_AREA = r1.SOUR_AREA,
                            EL_REF_CLASS = r1.SOUR_CATE,
                            EL_REF_PIPESPEC = r1.SOUR_PIPESPEC,
                            EL_REF_COMP_NO = r1.SOUR_COMP_NO,
                            EL_REF_FID = r1.SOUR_FID
                        });
                        // The stored unit vector is the node delta divided by Dis, rounded to
                        // three decimals. Coincident coordinates give a zero vector instead of a
                        // division by zero. For an offset of (3, 4, 0) with Dis 5 the vector is
                        // (0.6, 0.8, 0). Later collinearity tests compare dot products of these
                        // rounded vectors with 0.9 and 0.99.
                        var dIST = MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2);
                        double vXX, vYY, vZZ;
                        if (dIST > 0)
                        {
                            vXX = (X2 - X1) / dIST;
                            vYY = (Y2 - Y1) / dIST;
                            vZZ = (Z2 - Z1) / dIST;
                        }
                        else
                        {
                            vXX = 0;
                            vYY = 0;
                            vZZ = 0;
                        }
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = DoubleExtensions.Round(vXX, 3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = DoubleExtensions.Round(vYY, 3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = DoubleExtensions.Round(vZZ, 3);

                        // Material code and schedule are copied here only for PIPE rows with a
                        // matched material. Other elements get them from the spreading steps at
                        // the end of the method.
                        if (r1.SOUR_CATE == "PIPE" && r1.MATL_ID != 0)
                        {
                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_MATCODE = r1.MATL_MATCODE;
                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_PSCH = r1.MATL_PSCH;
                        }
                        // SOUR_CATEN selects a group of categories, and within the group the
                        // category string decides which junction record, if any, is added.
                        // SIFS_REF_TYPECODE records the kind of junction. SIFS_BR_ELID and
                        // SIFS_BR_OD point at the branch element when it is already known here.
                        switch (r1.SOUR_CATEN)
                        {
                            case 55:
                            case 60:
                                // Each CATEN 55/60 element other than PLAT gets the next rBAUX
                                // number in EL_REDAUX, counting from 1 in row order.
                                if (r1.SOUR_CATE != "PLAT")
                                {
                                    rBAUX += 1;
                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REDAUX = rBAUX;
                                }
                                break;
                            case 40:
                            case 41:
                                switch (r1.SOUR_CATE)
                                {
                                    // An RFBW element is itself the branch, so its record gets
                                    // this element's id and OD. The junction node is whichever end
                                    // appears in LogFilesIDFEL, and the second node when the first
                                    // is not listed.
                                    case "RFBW":
                                        igrp += 1;
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                        {
                                            SIFS_ID = igrp,
                                            SIFS_REF_NODE = LogFilesIDFEL.Contains(nODE1) ? nODE1 : nODE2,
                                            SIFS_REF_TYPECODE = 1,
                                            SIFS_BR_ELID = eL_ID,
                                            SIFS_BR_OD = pIPE_OD,
                                            SIFS_COMP_NO = r1.SOUR_COMP_NO
                                        });
                                        break;
                                    // Every category in this list sets the branch flag and adds a
                                    // typecode 5 record that points at this element.
                                    case "SKSW":
                                    case "WTBW":
                                    case "THSC":
                                    case "NIBW":
                                    case "NIFL":
                                    case "LABW":
                                    case "LASC":
                                    case "LASW":
                                    case "ITFL":
                                    case "NISC":
                                    case "HCSW":
                                    case "SWBW":
                                    case "HCFL":
                                    case "SKSC":
                                    case "WTFL":
                                    case "SKBW":
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                        igrp += 1;
                                        var rSkew = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO)
                                            .Select(r => new { r.SOUR_LN }).FirstOrDefault();

                                        // The record is added empty and filled through the last
                                        // index. Both arms fill the same fields and differ only in
                                        // the node: the first node when a source row of the same
                                        // component is found, the second node otherwise.
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                        if (rSkew != null)
                                        {
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = igrp;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = pIPE_OD;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;

                                        }
                                        else
                                        {
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = igrp;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = pIPE_OD;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                        }
                                        break;
                                }
                                break;
                            case 45:
                                switch (r1.SOUR_CATE)
                                {
                                    // Tees of these categories add a typecode 3 record at the
                                    // second node, with no branch element or OD set here. The
                                    // later pass over records whose SIFS_BR_OD is 0 picks the
                                    // branch from the geometry at that node.
                                    case "TEBW":
                                    case "TEFL":
                                    case "TESC":
                                    case "TECP":
                                    case "TEPL":
                                        igrp += 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                        {
                                            SIFS_ID = igrp,
                                            SIFS_REF_NODE = nODE2,
                                            SIFS_REF_TYPECODE = 3,
                                            SIFS_COMP_NO = r1.SOUR_COMP_NO
                                        });
                                        break;
                                    // TESW is handled like the tees above but with typecode 8.
                                    case "TESW":
                                        igrp += 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                        {
                                            SIFS_ID = igrp,
                                            SIFS_REF_NODE = nODE2,
                                            SIFS_REF_TYPECODE = 8,
                                            SIFS_COMP_NO = r1.SOUR_COMP_NO
                                        });
                                        break;
                                    // TERF takes its junction node from the first source row of
                                    // the component, not from this element, so a multi-row
                                    // component is anchored at the node of its first row. This
                                    // element is flagged as the branch.
                                    case "TERF":
                                        var rTERf = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO)
                                            .Select(r => new
                                            {
                                                r.SOUR_NODE,
                                                r.SOUR_NODE2
                                            })
                                            .FirstOrDefault();
                                        if (rTERf != null)
                                        {
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                            igrp += 1;
                                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                            {
                                                SIFS_ID = igrp,

                                                SIFS_REF_NODE = (int)rTERf.SOUR_NODE,
                                                SIFS_REF_TYPECODE = 1,
                                                SIFS_BR_ELID = eL_ID,
                                                SIFS_BR_OD = pIPE_OD,
                                                SIFS_COMP_NO = r1.SOUR_COMP_NO
                                            });
                                        }
                                        break;
                                    // TESO follows the TERF handling but uses typecode 2.
                                    case "TESO":
                                        var rTERSo = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO)
                                            .Select(r => new
                                            {
                                                r.SOUR_NODE,
                                                r.SOUR_NODE2
                                            })
                                            .FirstOrDefault();

                                        if (rTERSo != null)
                                        {
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                            igrp += 1;
                                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                            {
                                                SIFS_ID = igrp,
                                                SIFS_REF_NODE = (int)rTERSo.SOUR_NODE,
                                                SIFS_REF_TYPECODE = 2,
                                                SIFS_BR_ELID = eL_ID,
                                                SIFS_BR_OD = pIPE_OD,
                                                SIFS_COMP_NO = r1.SOUR_COMP_NO
                                            });
                                        }
                                        break;
                                    // Y1BW flags this element as the branch and adds a typecode 2
                                    // record at its second node.
                                    case "Y1BW":
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                        igrp += 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                        {
                                            SIFS_ID = igrp,
                                            SIFS_REF_NODE = nODE2,
                                            SIFS_REF_TYPECODE = 2,
                                            SIFS_BR_ELID = eL_ID,
                                            SIFS_BR_OD = pIPE_OD,
                                            SIFS_COMP_NO = r1.SOUR_COMP_NO
                                        });
                                        break;
                                }
                                break;
                            // CATEN 46/47 repeat the TERF and TESO handling of CATEN 45. Other
                            // categories in this group add nothing here.
                            case 46:
                            case 47:
                                switch (r1.SOUR_CATE)
                                {
                                    case "TERF":
                                        var rTEI46RF = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO)
                                            .Select(r => new
                                            {
                                                r.SOUR_NODE,
                                                r.SOUR_NODE2
                                            })
                                            .FirstOrDefault();

                                        if (rTEI46RF != null)
                                        {
                                            igrp += 1;
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                            {
                                                SIFS_ID = igrp,
                                                SIFS_REF_NODE = (int)rTEI46RF.SOUR_NODE,
                                                SIFS_REF_TYPECODE = 1,
                                                SIFS_BR_ELID = eL_ID,
                                                SIFS_BR_OD = pIPE_OD,
                                                SIFS_COMP_NO = r1.SOUR_COMP_NO
                                            });
                                        }
                                        break;
                                    case "TESO":
                                        var rTEI46S = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO)
                                            .Select(r => new
                                            {
                                                r.SOUR_NODE,
                                                r.SOUR_NODE2
                                            })
                                            .FirstOrDefault();
                                        if (rTEI46S != null)
                                        {
                                            igrp += 1;
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                            {
                                                SIFS_ID = igrp,
                                                SIFS_REF_NODE = (int)rTEI46S.SOUR_NODE,
                                                SIFS_REF_TYPECODE = 2,
                                                SIFS_BR_ELID = eL_ID,
                                                SIFS_BR_OD = pIPE_OD,
                                                SIFS_COMP_NO = r1.SOUR_COMP_NO
                                            });
                                        }
                                        break;
                                }
                                break;
                            // Crosses add a typecode 3 record flagged SIFS_MULTI_BR at the second
                            // node, again without a branch OD, so the geometric pass resolves them
                            // too.
                            case 50:
                                switch (r1.SOUR_CATE)
                                {
                                    case "CRBW":
                                    case "CRFL":
                                        igrp += 1;
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                        {
                                            SIFS_ID = igrp,
                                            SIFS_REF_NODE = nODE2,
                                            SIFS_REF_TYPECODE = 3,
                                            SIFS_COMP_NO = r1.SOUR_COMP_NO,
                                            SIFS_MULTI_BR = true
                                        });
                                        break;
                                }
                                break;
                            // Elbow-type rows add a bend at the element's second node. BEND_CONN
                            // is S for ELSW, T for ELSC and W for anything else. BEND_R and
                            // BEND_DEG are filled later in the bend-radius step.
                            case 30:
                            case 35:
                                z += 1;
                                switch (r1.SOUR_CATE)
                                {
                                    case "ELSW":
                                        dESC = "S";
                                        break;
                                    case "ELSC":
                                        dESC = "T";
                                        break;
                                    default:
                                        dESC = "W";
                                        break;
                                }
                                CII_BEND_TBLs.Add(new CII_BEND_TBL()
                                {
                                    BEND_ID = z,
                                    BEND_REF_NODE = nODE2,
                                    BEND_CONN = dESC
                                });
                                foreach (var it in CII_COOR_TBLs.Where(r => r.COOR_NODE == nODE0))
                                {
                                    it.COOR_REF_PSIZEN = COOR_REF_PSIZEN;
                                }
                                break;
                            case 36:
                                // A CATEN 36 EUBW row adds a welded bend at its first node and
                                // sets isEUBW, so the midpoint step runs.
                                if (r1.SOUR_CATE == "EUBW")
                                {
                                    isEUBW = true;
                                    z += 1;
                                    dESC = "W";
                                    CII_BEND_TBLs.Add(new CII_BEND_TBL()
                                    {
                                        BEND_ID = z,
                                        BEND_REF_NODE = nODE1,
                                        BEND_CONN = dESC
                                    });
                                }
                                break;
                            case 126:
                                switch (r1.SOUR_CATE)
                                {
                                    // For ESSW the branch OD comes from the first source row with
                                    // the same component number. That row may not be this one, and
                                    // so may have a different size than this element.
                                    case "ESSW":
                                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                        igrp += 1;
                                        var rESS = SOURCE_TBLs.Where(r => r.SOUR_COMP_NO == r1.SOUR_COMP_NO).FirstOrDefault();
                                        CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                                        if (rESS != null)
                                        {
                                            var eSS_OD = Convert.ToDouble(StringExtensions.ODfromNPS(rESS.SOUR_PSIZEN.ToString("0.0000")));
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = igrp;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE2;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = eSS_OD;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                        }
                                        else
                                        {
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_ID = igrp;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_NODE = nODE1;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_REF_TYPECODE = 5;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_ELID = eL_ID;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_BR_OD = pIPE_OD;
                                            CII_SIFS_TBLs[CII_SIFS_TBLs.Count - 1].SIFS_COMP_NO = r1.SOUR_COMP_NO;
                                        }
                                        break;
                                }
                                break;
                            case 81:
                            case 91:
                                // CATEN 81/91 flag the element as the branch and add a typecode -1
                                // record at its first node.
                                CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_BRAN = 1;
                                igrp += 1;
                                CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                                {
                                    SIFS_ID = igrp,
                                    SIFS_REF_NODE = nODE1,
                                    SIFS_REF_TYPECODE = -1,
                                    SIFS_BR_ELID = eL_ID,
                                    SIFS_BR_OD = pIPE_OD,
                                    SIFS_COMP_NO = r1.SOUR_COMP_NO
                                });
                                // For rigid categories, EL_REF_RBL holds the node-to-node
                                // distance, rounded to a whole number when coordinates are in MM
                                // and to one decimal otherwise. For example, 1234.56 becomes 1235
                                // or 1234.6. EL_RBAUX then numbers these elements from 1.
                                if (r1.IDFC_ISRB)
                                {
                                    switch (config_SGen.UNITS_IDF_CO_ORDS.ToUpper())
                                    {
                                        case "MM":
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2), 0);
                                            break;
                                        default:
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2), 1);
                                            break;
                                    }

                                    sORENCODE += 1;
                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = sORENCODE;
                                }
                                break;
                            default:
                                // Any CATEN not listed above gets only the rigid-length handling.
                                // In the listed groups other than 81/91, rigid categories get no
                                // EL_REF_RBL.
                                if (r1.IDFC_ISRB)
                                {
                                    switch (config_SGen.UNITS_IDF_CO_ORDS.ToUpper())
                                    {
                                        case "MM":
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2), 0);
                                            break;
                                        default:
                                            CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_RBL = Math.Round(MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2), 1);
                                            break;
                                    }

                                    sORENCODE += 1;
                                    CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_RBAUX = sORENCODE;
                                }
                                break;
                        }
                    }
                }
            }

            #region 3-way valves
            // A node where exactly three C3FL/V3FL elements meet is treated as a three-way valve
            // junction. Union removes repeats of the same (file, element, node) triple, so each
            // element counts once for each node it touches.
            ThreeWAYValves = new List<string>() { "C3FL", "V3FL" };
            var qryValve = CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS)).Select(r => new { r.EL_REF_FID, r.EL_ID, NODE = r.EL_FROM })
                .Union(CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS)).Select(r => new { r.EL_REF_FID, r.EL_ID, NODE = r.EL_TO }))
                .GroupBy(gr => gr.NODE)
                .Where(gr => gr.Count() == 3)
                .Select(gr => gr.Key);
            // Each junction is handled on its own. When no qualifying pair exists at a node, the
            // flags there stay as they were.
            foreach (var r1_1A in qryValve)
            {
                // Among the legs at the node, find a collinear pair (|dot| above 0.99) where
                // exactly one leg carries the branch flag. The flag then moves to the remaining
                // leg. Example: A (1→5, flag 1), B (5→9, flag 0) and C (5→7) with A and B in line
                // give a flag sum of 1, so A and B are cleared and C is flagged.
                var r1_1B = (from r1 in CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS) && (r.EL_FROM == r1_1A || r.EL_TO == r1_1A))
                             from r2 in CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS) && (r.EL_FROM == r1_1A || r.EL_TO == r1_1A))
                             where r1.EL_ID < r2.EL_ID
                                && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99
                                && r1.EL_REF_BRAN + r2.EL_REF_BRAN == 1
                             select new { EL_TBL1 = r1, EL_TBL2 = r2 }).FirstOrDefault();
                if (r1_1B != null)
                {
                    var r1_1C = CII_EL_TBLs.Where(r => ThreeWAYValves.Contains(r.EL_REF_CLASS) && (r.EL_FROM == r1_1A || r.EL_TO == r1_1A)
                        && r.EL_ID != r1_1B.EL_TBL1.EL_ID && r.EL_ID != r1_1B.EL_TBL2.EL_ID).FirstOrDefault();
                    if (r1_1C != null)
                    {
                        r1_1B.EL_TBL1.EL_REF_BRAN = 0;
                        r1_1B.EL_TBL2.EL_REF_BRAN = 0;
                        r1_1C.EL_REF_BRAN = 1;
                        // Reverse is called only when the newly flagged leg ends at the junction
                        // node.
                        if (r1_1C.EL_TO == r1_1A)
                        {
                            r1_1C.Reverse();
                        }
                    }
                }
            }
            #endregion
            Status = "Filling Elements (Step-1/13)...";
            Progress = 37;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region EUBW
            if (isEUBW)
            {
                // Pairs a CATEN 35 EUBW row with a CATEN 36 EUBW row of the same file whose
                // component number is 1 or 2 higher. The 35 row's second node and the 36 row's
                // first node are the two ends to bridge.
                var qryEU_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 35)
                              join r2 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "EUBW" && r.SOUR_CATEN == 36) on r1.SOUR_FID equals r2.SOUR_FID
                              where Math.Abs(r1.SOUR_COMP_NO - r2.SOUR_COMP_NO) <= 2 && r1.SOUR_COMP_NO < r2.SOUR_COMP_NO
                              select new
                              {
                                  r1.SOUR_NODE2,
                                  r1.SOUR_PSIZEN,
                                  NODE_B = r2.SOUR_NODE,
                                  r1.SOUR_LINENO,
                                  r1.SOUR_AREA,
                                  r1.SOUR_PIPESPEC,
                                  r1.SOUR_CATE,
                                  r1.SOUR_FID,
                                  r1.SOUR_COMP_NO
                              };
                // Both ends need coordinates. The first end also supplies the reference size and
                // length unit for the new node.
                var qryEU_2 = from r1 in qryEU_1
                              join r2 in CII_COOR_TBLs on r1.SOUR_NODE2 equals (int?)r2.COOR_NODE
                              join r3 in CII_COOR_TBLs on r1.NODE_B equals (int?)r3.COOR_NODE
                              select new
                              {
                                  r1.SOUR_PSIZEN,
                                  r1.SOUR_NODE2,
                                  r1.NODE_B,
                                  r1.SOUR_LINENO,
                                  r1.SOUR_AREA,
                                  r1.SOUR_PIPESPEC,
                                  r1.SOUR_CATE,
                                  r1.SOUR_FID,
                                  r1.SOUR_COMP_NO,
                                  X1 = r2.COOR_X,
                                  Y1 = r2.COOR_Y,
                                  Z1 = r2.COOR_Z,
                                  r2.COOR_REF_PSIZEN,
                                  r2.COOR_UNIT_L,
                                  X2 = r3.COOR_X,
                                  Y2 = r3.COOR_Y,
                                  Z2 = r3.COOR_Z
                              };
                pIPE_OD = 0;
                foreach (var r5 in qryEU_2)
                {
                    X1 = r5.X1;
                    Y1 = r5.Y1;
                    Z1 = r5.Z1;
                    X2 = r5.X2;
                    Y2 = r5.Y2;
                    Z2 = r5.Z2;
                    pIPE_OD = Convert.ToDouble(StringExtensions.ODfromNPS(r5.SOUR_PSIZEN.ToString("0.0000")));
                    // Each pair gets a new node number 10 above the running maximum, written back
                    // through the ref parameter. Two elements span the gap: first end to new node,
                    // then new node to second end, each with half the delta. Both take the unit
                    // vector of the full span. Example: ends at (0,0,0) and (200,0,0) with mAXNODE
                    // 1000 give node 1010 and two elements with DX 100.
                    mAXNODE = mAXNODE + 10;
                    for (h = 1; h <= 2; h++)
                    {
                        CII_EL_TBLs.Add(new CII_EL_TBL()
                        {
                            EL_ID = ++eL_ID,
                            EL_FROM = h == 1 ? r5.SOUR_NODE2.Value : mAXNODE,
                            EL_TO = h == 1 ? mAXNODE : r5.NODE_B.Value,
                            EL_OD = pIPE_OD,
                            EL_DX = 0.5 * (X2 - X1),
                            EL_DY = 0.5 * (Y2 - Y1),
                            EL_DZ = 0.5 * (Z2 - Z1),
                            EL_REF_LINENO = r5.SOUR_LINENO,
                            EL_REF_AREA = r5.SOUR_AREA,
                            EL_REF_CLASS = r5.SOUR_CATE,
                            EL_REF_PIPESPEC = r5.SOUR_PIPESPEC,
                            EL_REF_COMP_NO = r5.SOUR_COMP_NO,
                            EL_REF_FID = r5.SOUR_FID
                        });
                        var dIST = MyFunctions.Dis(X1, Y1, Z1, X2, Y2, Z2);
                        double vXX, vYY, vZZ;
                        if (dIST > 0)
                        {
                            vXX = (X2 - X1) / dIST;
                            vYY = (Y2 - Y1) / dIST;
                            vZZ = (Z2 - Z1) / dIST;
                        }
                        else
                        {
                            vXX = 0;
                            vYY = 0;
                            vZZ = 0;
                        }
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VX = DoubleExtensions.Round(vXX, 3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VY = DoubleExtensions.Round(vYY, 3);
                        CII_EL_TBLs[CII_EL_TBLs.Count - 1].EL_REF_VZ = DoubleExtensions.Round(vZZ, 3);
                    }
                    // The midpoint sits halfway between the ends. The bend added at the 36 row's
                    // first node has this node as the start of its incoming element, so the
                    // coordinate join in the bend step needs this row.
                    CII_COOR_TBLs.Add(new CII_COOR_TBL()
                    {
                        COOR_NODE = mAXNODE,
                        COOR_X = 0.5 * (X2 + X1),
                        COOR_Y = 0.5 * (Y2 + Y1),
                        COOR_Z = 0.5 * (Z2 + Z1),
                        COOR_REF_PSIZEN = r5.COOR_REF_PSIZEN,
                        COOR_FID = r5.SOUR_FID,
                        COOR_UNIT_L = r5.COOR_UNIT_L
                    });
                }
            }
            #endregion

            #region Branches of TESO / TERF / RFBW
            // Groups TESO, TERF and RFBW source rows by category, component and node, keeping the
            // smallest and largest nominal size. The left join then keeps only nodes that have no
            // typecode 1 or 2 record yet.
            var qryBR_1 = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TESO" || r.SOUR_CATE == "TERF" || r.SOUR_CATE == "RFBW")
                          group r1 by new { r1.SOUR_CATE, r1.SOUR_COMP_NO, r1.SOUR_NODE } into g
                          select new
                          {
                              g.Key.SOUR_CATE,
                              g.Key.SOUR_COMP_NO,
                              g.Key.SOUR_NODE,
                              MIN_PSIZEN = g.Min(r => r.SOUR_PSIZEN),
                              MAX_PSIZEN = g.Max(r => r.SOUR_PSIZEN)
                          };
            var qryBR_2 = from r1 in qryBR_1
                          join rs2_Left in CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 2 || r.SIFS_REF_TYPECODE == 1) on r1.SOUR_NODE equals (int?)rs2_Left.SIFS_REF_NODE into rs2D
                          from r2 in rs2D.DefaultIfEmpty()
                          where r2 == null
                          select new
                          {
                              r1.MIN_PSIZEN,
                              r1.SOUR_NODE,
                              r1.SOUR_CATE,
                              r1.SOUR_COMP_NO,
                              r1.MAX_PSIZEN
                          };
            // qryBR_2 is evaluated once for Count and again into a list for the loop. The list
            // fixes the rows before the loop adds records that the left join reads.
            if (qryBR_2.Count() > 0)
            {
                // From here eL_ID holds the current branch element's id. No elements are created
                // in this region.
                eL_ID = 0;
                foreach (var r1_12 in qryBR_2.ToList())
                {
                    var brELs = new List<CII_EL_TBL>();
                    // A reducing component, whose minimum size is below its maximum, takes as
                    // branches its elements whose OD equals the OD of the minimum size.
                    if (r1_12.MIN_PSIZEN < r1_12.MAX_PSIZEN)
                    {
                        var mIN_OD = Convert.ToDouble(StringExtensions.ODfromNPS(r1_12.MIN_PSIZEN.ToString("0.0000")));
                        brELs = CII_EL_TBLs.Where(r => r.EL_REF_COMP_NO == r1_12.SOUR_COMP_NO && r.EL_OD == mIN_OD).ToList();
                    }
                    else if (r1_12.MIN_PSIZEN == r1_12.MAX_PSIZEN)
                    {
                        // An equal-size component looks at the elements meeting at its node. r1
                        // and r2 form a straight run of equal OD. r3 is any other element at an
                        // angle (|dot| below 0.9) and no larger than the run. Example: 168.3 legs
                        // along X on both sides and a 114.3 leg along Y give the Y leg. An r3 that
                        // fits several run pairs is listed once for each pair.
                        brELs = (from r1 in CII_EL_TBLs.Where(r => r.EL_FROM == r1_12.SOUR_NODE || r.EL_TO == r1_12.SOUR_NODE)
                                 from r2 in CII_EL_TBLs.Where(r => r.EL_FROM == r1_12.SOUR_NODE || r.EL_TO == r1_12.SOUR_NODE)
                                 from r3 in CII_EL_TBLs.Where(r => r.EL_FROM == r1_12.SOUR_NODE || r.EL_TO == r1_12.SOUR_NODE)
                                 where r1.EL_ID < r2.EL_ID && r1.EL_ID != r3.EL_ID && r2.EL_ID != r3.EL_ID
                                    && r1.EL_OD == r2.EL_OD && r3.EL_OD <= r1.EL_OD
                                    && (r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ).Abs() > 0.99
                                    && (r3.EL_REF_VX * r2.EL_REF_VX + r3.EL_REF_VY * r2.EL_REF_VY + r3.EL_REF_VZ * r2.EL_REF_VZ).Abs() < 0.9
                                 orderby r3.EL_OD
                                 select r3).ToList();
                    }
                    // Every branch element found is flagged, even when no record is changed for
                    // it.
                    foreach (var r1_13 in brELs)
                    {
                        eL_ID = r1_13.EL_ID;
                        r1_13.EL_REF_BRAN = 1;
                        // The first record at the node, of any typecode, is the one checked. A
                        // second branch element at the same node therefore sees the record made
                        // for the first one.
                        var r1_14 = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == r1_12.SOUR_NODE).FirstOrDefault();
                        // With no record yet, one is added: typecode 1 for TERF and RFBW, 2 for
                        // TESO, sized from the component's minimum nominal size.
                        if (r1_14 == null)
                        {
                            igrp += 1;
                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                            {
                                SIFS_ID = igrp,
                                SIFS_REF_NODE = r1_12.SOUR_NODE.Value,
                                SIFS_REF_TYPECODE = (r1_12.SOUR_CATE == "TERF" || r1_12.SOUR_CATE == "RFBW") ? 1 : 2,
                                SIFS_BR_ELID = eL_ID,
                                SIFS_BR_OD = Convert.ToDouble(StringExtensions.ODfromNPS(r1_12.MIN_PSIZEN.ToString())),
                                SIFS_COMP_NO = r1_12.SOUR_COMP_NO
                            });
                        }
                        else
                        {
                            // An existing record is taken over only when this branch is larger,
                            // and its old typecode moves to SIFS_REF_TYPECODE_SBORE. A typecode 3
                            // tee record whose SIFS_BR_OD is still 0 is replaced this way by any
                            // positive branch OD.
                            bR_OD = Convert.ToDouble(StringExtensions.ODfromNPS(r1_12.MIN_PSIZEN.ToString()));
                            if (bR_OD > r1_14.SIFS_BR_OD)
                            {
                                int sBORE_TYPECODE = r1_14.SIFS_REF_TYPECODE;
                                r1_14.SIFS_REF_TYPECODE = (r1_12.SOUR_CATE == "TERF" || r1_12.SOUR_CATE == "RFBW") ? 1 : 2;
                                r1_14.SIFS_BR_ELID = eL_ID;
                                r1_14.SIFS_BR_OD = bR_OD;
                                r1_14.SIFS_REF_TYPECODE_SBORE = sBORE_TYPECODE;
                                r1_14.SIFS_COMP_NO = r1_12.SOUR_COMP_NO;
                            }
                        }
                    }
                }
            }
            #endregion

            #region TESI
            // Selects TESI rows whose two nodes are equal and whose node has no typecode 2 record
            // yet.
            var qryTESI = from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "TESI" && r.SOUR_CATEN == 46 && r.SOUR_NODE == r.SOUR_NODE2)
                          join rs2_Left in CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 2) on r1.SOUR_NODE equals (int?)rs2_Left.SIFS_REF_NODE into rs2D
                          from r2 in rs2D.DefaultIfEmpty()
                          where r2 == null
                          select new
                          {
                              r1.SOUR_NODE,
                              r1.SOUR_CATE,
                              r1.SOUR_COMP_NO
                          };
            // The list fixes the rows before the loop adds the typecode 2 records that the join
            // reads.
            if (qryTESI.Count() > 0)
            {
                foreach (var r1_12A in qryTESI.ToList())
                {
                    // The first element touching the node in list order becomes the branch, and
                    // its id and OD go into the new record when the node has none.
                    var rTESI = CII_EL_TBLs.Where(r => r.EL_FROM == r1_12A.SOUR_NODE || r.EL_TO == r1_12A.SOUR_NODE).FirstOrDefault();
                    if (rTESI != null)
                    {
                        rTESI.EL_REF_BRAN = 1;
                        var rTESI_SIFS = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == r1_12A.SOUR_NODE).FirstOrDefault();
                        if (rTESI_SIFS == null)
                        {
                            igrp += 1;
                            CII_SIFS_TBLs.Add(new CII_SIFS_TBL()
                            {
                                SIFS_ID = igrp,
                                SIFS_REF_NODE = r1_12A.SOUR_NODE.Value,
                                SIFS_REF_TYPECODE = 2,
                                SIFS_BR_ELID = rTESI.EL_ID,
                                SIFS_BR_OD = rTESI.EL_OD,
                                SIFS_COMP_NO = r1_12A.SOUR_COMP_NO
                            });
                        }
                    }
                }
            }
            #endregion

            // Scratch arrays for the pass below, indexed from 1 in the order elements are read;
            // slot 0 is never used.
            double[] hD_OD = new double[5];
            double[] hD_VX = new double[5];
            double[] hD_VY = new double[5];
            double[] hD_VZ = new double[5];
            int sIFS_REF_NODE = 0;
            Status = "Filling Elements (Step-2/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region Branch of SIFS without branch OD
            // Resolves records still without a branch OD, such as the typecode 3 tees and crosses
            // above. Elements at the node are read largest OD first, then longest first. A run
            // line is sought among the first two or three of them, and kk becomes the index of an
            // element that has an equal-OD, near-collinear partner (|dot| above 0.9).
            foreach (var r2_1 in CII_SIFS_TBLs.Where(r => r.SIFS_BR_OD == 0))
            {
                sIFS_REF_NODE = r2_1.SIFS_REF_NODE;
                var r2_2 = CII_EL_TBLs.Where(r => r.EL_FROM == sIFS_REF_NODE || r.EL_TO == sIFS_REF_NODE)
                    .OrderByDescending(r => r.EL_OD)
                    .ThenByDescending(r => MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ));
                // i counts the elements read. kk stays 0 unless a run pair is found.
                i = 0;
                kk = 0;
                foreach (var r2_3 in r2_2)
                {
                    i += 1;
                    hD_OD[i] = r2_3.EL_OD;
                    hD_VX[i] = r2_3.EL_REF_VX;
                    hD_VY[i] = r2_3.EL_REF_VY;
                    hD_VZ[i] = r2_3.EL_REF_VZ;
                    // If the first two elements already form a run, the scan stops with kk 1.
                    if (i == 2)
                    {
                        if (hD_OD[1] == hD_OD[2] && Math.Abs(hD_VX[1] * hD_VX[2] + hD_VY[1] * hD_VY[2] + hD_VZ[1] * hD_VZ[2]) > 0.9)
                        {
                            kk = 1;
                            break;
                        }
                    }
                    else if (i == 3)
                    {
                        // When a third element is read the scan always stops, after trying the
                        // pairs 1-3 and 2-3 in that order.
                        if (hD_OD[1] == hD_OD[3] && Math.Abs(hD_VX[1] * hD_VX[3] + hD_VY[1] * hD_VY[3] + hD_VZ[1] * hD_VZ[3]) > 0.9)
                        {
                            kk = 1;
                        }
                        else if (hD_OD[2] == hD_OD[3] && Math.Abs(hD_VX[2] * hD_VX[3] + hD_VY[2] * hD_VY[3] + hD_VZ[2] * hD_VZ[3]) > 0.9)
                        {
                            kk = 2;
                        }
                        break;
                    }
                    else if (i == 4)
                    {
                        if (hD_OD[1] == hD_OD[4] && Math.Abs(hD_VX[1] * hD_VX[4] + hD_VY[1] * hD_VY[4] + hD_VZ[1] * hD_VZ[4]) > 0.9)
                        {
                            kk = 1;
                        }
                        else if (hD_OD[2] == hD_OD[4] && Math.Abs(hD_VX[2] * hD_VX[4] + hD_VY[2] * hD_VY[4] + hD_VZ[2] * hD_VZ[4]) > 0.9)
                        {
                            kk = 2;
                        }
                        else if (hD_OD[3] == hD_OD[4] && Math.Abs(hD_VX[3] * hD_VX[4] + hD_VY[3] * hD_VY[4] + hD_VZ[3] * hD_VZ[4]) > 0.9)
                        {
                            kk = 3;
                        }
                        break;
                    }
                }
                // Elements at the node that lie at an angle to the run (|dot| below 0.9) are
                // branches. All of them are flagged, and the largest one sets SIFS_BR_OD and
                // SIFS_BR_ELID. Example: 168.3 runs along X on both sides and a 114.3 leg along Y
                // give kk 1 and a branch OD of 114.3. If every element is in line, the record
                // keeps OD 0.
                if (kk > 0)
                {
                    var r2_4 = CII_EL_TBLs.Where(r => (r.EL_FROM == sIFS_REF_NODE || r.EL_TO == sIFS_REF_NODE)
                            && Math.Abs(r.EL_REF_VX * hD_VX[kk] + r.EL_REF_VY * hD_VY[kk] + r.EL_REF_VZ * hD_VZ[kk]) < 0.9)
                        .OrderByDescending(r => r.EL_OD);
                    foreach (var r2_5 in r2_4)
                    {
                        if (r2_1.SIFS_BR_OD == 0)
                        {
                            r2_1.SIFS_BR_OD = r2_5.EL_OD;
                            r2_1.SIFS_BR_ELID = r2_5.EL_ID;
                        }
                        r2_5.EL_REF_BRAN = 1;
                    }
                }
                else
                {
                    // With no run line found, -1 marks both the branch OD and the branch element.
                    // These values still go through the size labelling below.
                    r2_1.SIFS_BR_OD = -1;
                    r2_1.SIFS_BR_ELID = -1;
                }
            }
            #endregion

            Status = "Filling Elements (Step-3/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region Bend radius
            // Pairs each bend with the EL*, PB* or EUBW element ending at its node and the one
            // starting there, giving the previous, bend and next nodes. A bend whose neighbours do
            // not run through the node in that direction finds no row and gets no radius here.
            var qry3_1 = from r1 in CII_BEND_TBLs
                         join r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS.StartsWith("EL") || r.EL_REF_CLASS.StartsWith("PB") || r.EL_REF_CLASS == "EUBW") on r1.BEND_REF_NODE equals r2.EL_TO
                         join r3 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS.StartsWith("EL") || r.EL_REF_CLASS.StartsWith("PB") || r.EL_REF_CLASS == "EUBW") on r1.BEND_REF_NODE equals r3.EL_FROM
                         select new
                         {
                             r1.BEND_ID,
                             NODE0 = r1.BEND_REF_NODE,
                             NODE1 = r2.EL_FROM,
                             NODE2 = r3.EL_TO
                         };
            // Each bend row also needs coordinates for the bend node and both neighbour nodes.
            var qry3_2 = from r1 in qry3_1
                         join r2 in CII_COOR_TBLs on r1.NODE0 equals r2.COOR_NODE
                         join r3 in CII_COOR_TBLs on r1.NODE1 equals r3.COOR_NODE
                         join r4 in CII_COOR_TBLs on r1.NODE2 equals r4.COOR_NODE
                         select new
                         {
                             r1.BEND_ID,
                             r2.COOR_REF_PSIZEN,
                             X0 = r2.COOR_X,
                             Y0 = r2.COOR_Y,
                             Z0 = r2.COOR_Z,
                             X1 = r3.COOR_X,
                             Y1 = r3.COOR_Y,
                             Z1 = r3.COOR_Z,
                             X2 = r4.COOR_X,
                             Y2 = r4.COOR_Y,
                             Z2 = r4.COOR_Z
                         };
            foreach (var r3_1 in qry3_2)
            {
                X0 = r3_1.X0;
                Y0 = r3_1.Y0;
                Z0 = r3_1.Z0;
                X1 = r3_1.X1;
                Y1 = r3_1.Y1;
                Z1 = r3_1.Z1;
                X2 = r3_1.X2;
                Y2 = r3_1.Y2;
                Z2 = r3_1.Z2;
                // GAMMA is the bend node's reference size, multiplied by 25.4 for the listed CII
                // unit sets and used as it is otherwise. Get_Bend_R returns the radius, and tEMP
                // receives the value stored as BEND_DEG.
                switch (config_SGen.UNITS_CII)
                {
                    case "SI-KPA":
                    case "SI-MPA":
                    case "SI-BAR":
                    case "SI-KG":
                    case "MIXED-1":
                        GAMMA = r3_1.COOR_REF_PSIZEN * 25.4;
                        break;
                    default:
                        GAMMA = r3_1.COOR_REF_PSIZEN;
                        break;
                }
                R = CII_BEND_TBL.Get_Bend_R(X1, Y1, Z1, X2, Y2, Z2, X0, Y0, Z0, GAMMA, ref tEMP);
                // If one bend matched several element pairs, the values from the last row are the
                // ones kept.
                var r3_2 = CII_BEND_TBLs.Where(r => r.BEND_ID == r3_1.BEND_ID).FirstOrDefault();
                if (r3_2 != null)
                {
                    r3_2.BEND_R = R;
                    r3_2.BEND_DEG = tEMP;
                }
            }

            // BEFL bends are sized from the material description of the BEFL source row that ends
            // at the bend node. When a pattern matches, this replaces any radius taken from
            // geometry.
            var qry3_3 = from r1 in CII_BEND_TBLs
                         join r2 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "BEFL") on r1.BEND_REF_NODE equals r2.EL_TO
                         join r3 in CII_COOR_TBLs on r1.BEND_REF_NODE equals r3.COOR_NODE
                         select new
                         {
                             r1.BEND_ID,
                             r1.BEND_REF_NODE,
                             r3.COOR_REF_PSIZEN
                         };
            foreach (var r3_4 in qry3_3)
            {
                var rMATL = (from r1 in SOURCE_TBLs.Where(r => r.SOUR_CATE == "BEFL" && r.SOUR_NODE2 == r3_4.BEND_REF_NODE)
                             join r2 in REF_MATL_TBLs on new { A = r1.SOUR_FID, B = r1.SOUR_MATL_ID } equals new { A = r2.MATL_FID, B = r2.MATL_ID }
                             select new { r2.MATL_DESC }).FirstOrDefault();
                if (rMATL != null)
                {
                    R = 0;
                    tEMP = 0;
                    switch (config_SGen.UNITS_CII)
                    {
                        case "SI-KPA":
                        case "SI-MPA":
                        case "SI-BAR":
                        case "SI-KG":
                        case "MIXED-1":
                            GAMMA = r3_4.COOR_REF_PSIZEN * 25.4;
                            break;
                        default:
                            GAMMA = r3_4.COOR_REF_PSIZEN;
                            break;
                    }
                    // Patterns are tried in order and the first match wins. Long radius gives 1.5
                    // × GAMMA, short radius gives GAMMA, and R=5D or R=3D give 5 or 3 × GAMMA, at
                    // 45 degrees when " 45 DEG " appears and 90 otherwise. Example: a 90 ELBOW(LR)
                    // with GAMMA 150 gives R 225 and 90 degrees. With no match R stays 0 and the
                    // bend is left unchanged.
                    if (rMATL.MATL_DESC.StartsWith("90 ELBOW(LR)") || rMATL.MATL_DESC.Contains("90 DEG ELB LR"))
                    {
                        R = 1.5 * GAMMA;
                        tEMP = 90;
                    }
                    else if (rMATL.MATL_DESC.StartsWith("90 ELBOW(SR)") || rMATL.MATL_DESC.Contains("90 DEG ELB SR"))
                    {
                        R = GAMMA;
                        tEMP = 90;
                    }
                    else if (rMATL.MATL_DESC.StartsWith("45 ELBOW(LR)") || rMATL.MATL_DESC.Contains("45 DEG ELB LR"))
                    {
                        R = 1.5 * GAMMA;
                        tEMP = 45;
                    }
                    else if (rMATL.MATL_DESC.StartsWith("45 ELBOW(SR)") || rMATL.MATL_DESC.Contains("45 DEG ELB SR"))
                    {
                        R = GAMMA;
                        tEMP = 45;
                    }
                    else if (rMATL.MATL_DESC.Contains(" R=5D "))
                    {
                        R = 5 * GAMMA;
                        tEMP = rMATL.MATL_DESC.Contains(" 45 DEG ") ? 45 : 90;
                    }
                    else if (rMATL.MATL_DESC.Contains(" R=3D "))
                    {
                        R = 3 * GAMMA;
                        tEMP = rMATL.MATL_DESC.Contains(" 45 DEG ") ? 45 : 90;
                    }
                    if (R != 0 && tEMP != 0)
                    {
                        var r3_5 = CII_BEND_TBLs.Where(r => r.BEND_ID == r3_4.BEND_ID).FirstOrDefault();
                        if (r3_5 != null)
                        {
                            r3_5.BEND_R = R;
                            r3_5.BEND_DEG = tEMP;
                        }
                    }
                }
            }
            #endregion

            Status = "Filling Elements (Step-4/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region GASK TO GASK
            // A gasket not yet absorbed (EL_REF_GASKET 0) is paired with each later-id collinear
            // element sharing a node. The gasket's length is then added to one of them, so the
            // gasket can be removed without opening a gap.
            var qry6 =
                (from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0)
                 from r2 in CII_EL_TBLs
                 where r1.EL_ID < r2.EL_ID
                    && Math.Abs(r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99
                    && (r1.EL_FROM == r2.EL_FROM || r1.EL_FROM == r2.EL_TO || r1.EL_TO == r2.EL_FROM || r1.EL_TO == r2.EL_TO)
                 select new
                 {
                     F_ID = r1.EL_ID,
                     F_FROM = r1.EL_FROM,
                     F_TO = r1.EL_TO,
                     F_DX = r1.EL_DX,
                     F_DY = r1.EL_DY,
                     F_DZ = r1.EL_DZ,
                     G_ID = r2.EL_ID,
                     G_FROM = r2.EL_FROM,
                     G_TO = r2.EL_TO,
                     G_DX = r2.EL_DX,
                     G_DY = r2.EL_DY,
                     G_DZ = r2.EL_DZ
                 })
                .OrderBy(r => r.F_ID).ThenBy(r => r.G_ID);


            i = 0;
            idx = -1;
            // qry6 is sorted, and sorting reads the whole sequence before the first row. So every
            // row holds element values as they were before this loop changed any of them.
            foreach (var r4_1 in qry6)
            {
                i += 1;
                z = r4_1.G_ID;
                // Rows are sorted by gasket then neighbour. This check skips a repeat of the same
                // neighbour only when rows are consecutive, so a neighbour of two gaskets is
                // extended twice. A gasket already merged is not merged again.
                if (z != idx && CII_EL_TBLs.First(r => r.EL_ID == r4_1.F_ID).EL_REF_GASKET == 0)
                {
                    fROMNODE = r4_1.F_FROM;
                    tONODE = r4_1.F_TO;
                    dX = r4_1.F_DX;
                    dY = r4_1.F_DY;
                    dZ = r4_1.F_DZ;
                    eL_ID = r4_1.F_ID;
                    // The four cases depend on which ends the gasket and the neighbour share. Head
                    // to tail, the deltas add: neighbour 10→20 with DX 100 and gasket 20→21 with
                    // DX 3 become 10→21 with DX 103. When both end, or both start, at the shared
                    // node, the neighbour points the other way, so its delta is subtracted and the
                    // merged element takes the gasket's direction. Gasket 20→21 with DX 3 and
                    // neighbour 30→21 with DX -97 become 20→30 with DX 100.
                    if (r4_1.G_TO == r4_1.F_FROM)
                    {
                        fROMNODE = r4_1.G_FROM;
                        dX = r4_1.F_DX + r4_1.G_DX;
                        dY = r4_1.F_DY + r4_1.G_DY;
                        dZ = r4_1.F_DZ + r4_1.G_DZ;
                    }
                    else if (r4_1.G_FROM == r4_1.F_TO)
                    {
                        tONODE = r4_1.G_TO;
                        dX = r4_1.F_DX + r4_1.G_DX;
                        dY = r4_1.F_DY + r4_1.G_DY;
                        dZ = r4_1.F_DZ + r4_1.G_DZ;
                    }
                    else if (r4_1.G_TO == r4_1.F_TO)
                    {
                        tONODE = r4_1.G_FROM;
                        dX = r4_1.F_DX - r4_1.G_DX;
                        dY = r4_1.F_DY - r4_1.G_DY;
                        dZ = r4_1.F_DZ - r4_1.G_DZ;
                    }
                    else if (r4_1.G_FROM == r4_1.F_FROM)
                    {
                        fROMNODE = r4_1.G_TO;
                        dX = r4_1.F_DX - r4_1.G_DX;
                        dY = r4_1.F_DY - r4_1.G_DY;
                        dZ = r4_1.F_DZ - r4_1.G_DZ;
                    }
                    // Only the neighbour is rewritten. The gasket is marked with EL_REF_GASKET 1
                    // and deleted after the second pass.
                    foreach (var i14 in CII_EL_TBLs.Where(r => r.EL_ID == r4_1.G_ID))
                    {
                        i14.EL_FROM = fROMNODE;
                        i14.EL_TO = tONODE;
                        i14.EL_DX = dX;
                        i14.EL_DY = dY;
                        i14.EL_DZ = dZ;
                    }

                    var i15 = CII_EL_TBLs.Where(r => r.EL_ID == r4_1.F_ID).FirstOrDefault();

                    if (i15 != null)
                    {
                        i15.EL_REF_GASKET = 1;
                    }
                }
                idx = r4_1.G_ID;
            }
            #endregion
            Status = "Filling Elements (Step-5/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region CORR GASK
            // Second pass for gaskets the first pass missed, for example when only a lower-id
            // neighbour exists. The gasket is merged into the first other collinear element
            // sharing a node; once it is marked absorbed, it pairs with no further element.
            var qry7 = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_CLASS == "GASK" && r.EL_REF_GASKET == 0)
                       from r2 in CII_EL_TBLs
                       where r1.EL_REF_GASKET == 0 && r1.EL_ID != r2.EL_ID
                          && Math.Abs(r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ) > 0.99
                          && (r1.EL_FROM == r2.EL_FROM || r1.EL_FROM == r2.EL_TO || r1.EL_TO == r2.EL_FROM || r1.EL_TO == r2.EL_TO)
                       select new
                       {
                           F_ID = r1.EL_ID,
                           F_FROM = r1.EL_FROM,
                           F_TO = r1.EL_TO,
                           F_DX = r1.EL_DX,
                           F_DY = r1.EL_DY,
                           F_DZ = r1.EL_DZ,
                           R_ID = r2.EL_ID,
                           R_FROM = r2.EL_FROM,
                           R_TO = r2.EL_TO,
                           R_DX = r2.EL_DX,
                           R_DY = r2.EL_DY,
                           R_DZ = r2.EL_DZ
                       };
            i = 0;
            idx = -1;
            // qry7 is not sorted, so it is evaluated as the loop runs, and its EL_REF_GASKET test
            // sees marks set inside this loop. The merge uses the same four end cases as the first
            // pass.
            foreach (var r4_4 in qry7)
            {
                i += 1;
                z = r4_4.R_ID;
                if (z != idx)
                {
                    fROMNODE = r4_4.F_FROM;
                    tONODE = r4_4.F_TO;
                    dX = r4_4.F_DX;
                    dY = r4_4.F_DY;
                    dZ = r4_4.F_DZ;
                    eL_ID = r4_4.F_ID;
                    if (r4_4.R_TO == r4_4.F_FROM)
                    {
                        fROMNODE = r4_4.R_FROM;
                        dX = r4_4.F_DX + r4_4.R_DX;
                        dY = r4_4.F_DY + r4_4.R_DY;
                        dZ = r4_4.F_DZ + r4_4.R_DZ;
                    }
                    else if (r4_4.R_FROM == r4_4.F_TO)
                    {
                        tONODE = r4_4.R_TO;
                        dX = r4_4.F_DX + r4_4.R_DX;
                        dY = r4_4.F_DY + r4_4.R_DY;
                        dZ = r4_4.F_DZ + r4_4.R_DZ;
                    }
                    else if (r4_4.R_TO == r4_4.F_TO)
                    {
                        tONODE = r4_4.R_FROM;
                        dX = r4_4.F_DX - r4_4.R_DX;
                        dY = r4_4.F_DY - r4_4.R_DY;
                        dZ = r4_4.F_DZ - r4_4.R_DZ;
                    }
                    else if (r4_4.R_FROM == r4_4.F_FROM)
                    {
                        fROMNODE = r4_4.R_TO;
                        dX = r4_4.F_DX - r4_4.R_DX;
                        dY = r4_4.F_DY - r4_4.R_DY;
                        dZ = r4_4.F_DZ - r4_4.R_DZ;
                    }
                    foreach (var i16 in CII_EL_TBLs.Where(r => r.EL_ID == r4_4.R_ID))
                    {
                        i16.EL_FROM = fROMNODE;
                        i16.EL_TO = tONODE;
                        i16.EL_DX = dX;
                        i16.EL_DY = dY;
                        i16.EL_DZ = dZ;
                    }
                    var i17 = CII_EL_TBLs.Where(r => r.EL_ID == r4_4.F_ID).FirstOrDefault();
                    if (i17 != null)
                    {
                        i17.EL_REF_GASKET = 1;
                    }
                }
                idx = r4_4.R_ID;
            }
            #endregion
            // Every GASK element is removed here, whether or not either pass merged it.
            CII_EL_TBLs.RemoveAll(r => r.EL_REF_CLASS == "GASK");

            Status = "Filling Elements (Step-6/13)...";
            Progress = 41;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region Normalize for HH
            // Gasket merges changed some deltas, so unit vectors are recomputed from EL_DX, EL_DY
            // and EL_DZ for every element of nonzero length. Zero-length elements keep their
            // earlier vectors.
            var n2 = CII_EL_TBLs.Where(r => MyFunctions.Len(r.EL_DX, r.EL_DY, r.EL_DZ) > 0);
            foreach (var r2 in n2)
            {
                var LEN = MyFunctions.Len(r2.EL_DX, r2.EL_DY, r2.EL_DZ);
                r2.EL_REF_VX = (r2.EL_DX / LEN).Round(3);
                r2.EL_REF_VY = (r2.EL_DY / LEN).Round(3);
                r2.EL_REF_VZ = (r2.EL_DZ / LEN).Round(3);
            }

            // An element whose vector has X and Z below 0.001, but whose delta still has some X or
            // Z, is snapped to the Y axis. VY becomes its rounded whole value, and the small X and
            // Z offsets become 0. Example: DX 0.05 and DY 1000 give VX 0 after rounding, so VY
            // becomes 1 and DX 0. ToList fixes the set before the loop clears the values the
            // filter reads.
            var n3 = CII_EL_TBLs.Where(r => (Math.Abs(r.EL_DX) > 0 || Math.Abs(r.EL_DZ) > 0) && Math.Abs(r.EL_REF_VX) < 0.001 && Math.Abs(r.EL_REF_VZ) < 0.001);
            foreach (var r3 in n3.ToList())
            {
                r3.EL_REF_VY = StringExtensions.Val(r3.EL_REF_VY.ToString("0"));
                r3.EL_REF_VX = 0;
                r3.EL_REF_VZ = 0;
                r3.EL_DX = 0;
                r3.EL_DZ = 0;

            }

            #endregion

            Status = "Filling Elements (Step-7/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region Pipe sizes
            // Each distinct OD is converted once to a nominal size label in the IDF bore units and
            // written to every element with that OD. The match relies on exact equality of the
            // stored OD values.
            foreach (var r11 in CII_EL_TBLs.Select(r => new { r.EL_OD }).Distinct())
            {
                eL_OD = Convert.ToDouble(r11.EL_OD);
                doc = eL_OD.NPSFROMOD(config_SGen.UNITS_IDF_BORE);
                newPSIZE = doc.PSize();
                var r1_2 = CII_EL_TBLs.Where(r => r.EL_OD == eL_OD);
                foreach (var r2_2 in r1_2)
                {
                    r2_2.EL_REF_PSIZE = newPSIZE;
                }
            }
            #endregion
            // Branch ODs are labelled the same way, including the 0 and -1 values left on
            // unresolved records.
            foreach (var r11 in CII_SIFS_TBLs.Select(r => new { r.SIFS_BR_OD }).Distinct())
            {
                bR_OD = r11.SIFS_BR_OD;
                doc = bR_OD.NPSFROMOD(config_SGen.UNITS_IDF_BORE);
                newPSIZE = doc.PSize();
                var r1_3 = CII_SIFS_TBLs.Where(r => r.SIFS_BR_OD == bR_OD);
                foreach (var r2_3 in r1_3)
                {
                    r2_3.SIFS_BR_PSIZE = newPSIZE;
                }
            }

            Status = "Filling Elements (Step-9/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            // Joins each record to its branch element on both SIFS_BR_ELID and SIFS_REF_NODE. Only
            // flagged branch elements that end at their record's node are passed to
            // ReverseElement.
            var aaa =
                from t_sifsTBL in CII_SIFS_TBLs
                join t_elTBL in CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 1) on new { A = t_sifsTBL.SIFS_BR_ELID, B = t_sifsTBL.SIFS_REF_NODE } equals new { A = t_elTBL.EL_ID, B = t_elTBL.EL_TO }
                select t_elTBL;
            foreach (var t_elTBL in aaa)
            {
                ReverseElement(t_elTBL.EL_ID);
            }

            // Cuts nodes with several junction records down to one. The typecode of the record
            // with the smallest branch OD is written to SIFS_REF_TYPECODE_SBORE on every record at
            // that node. Then the record with the largest branch OD is kept, the lowest SIFS_ID
            // winning a tie, and the others are removed. Example: typecode 1 at OD 114.3 and
            // typecode 3 at OD 60.3 leave a single typecode 1 record with SBORE 3.
            var n = from g in CII_SIFS_TBLs
                    group g by g.SIFS_REF_NODE into g
                    where g.Count() > 1
                    select new
                    {
                        g.Key
                    };
            // GroupBy reads the whole list before yielding the first group, so the RemoveAll
            // inside this loop does not disturb the enumeration.
            foreach (var r9_2 in n)
            {
                var r9_3 = CII_SIFS_TBLs
                            .Where(r => r.SIFS_REF_NODE == r9_2.Key)
                            .OrderBy(r => r.SIFS_BR_OD)
                            .FirstOrDefault();
                if (r9_3 != null)
                {
                    var ner2 = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == r9_3.SIFS_REF_NODE);
                    foreach (var ner1 in ner2)
                    {
                        ner1.SIFS_REF_TYPECODE_SBORE = r9_3.SIFS_REF_TYPECODE;
                    }
                }
                // The record to keep is chosen after SBORE has been written, so the kept record
                // carries the typecode of the smallest-OD record.
                r9_3 = CII_SIFS_TBLs.Where(r => r.SIFS_REF_NODE == r9_3.SIFS_REF_NODE).OrderByDescending(r => r.SIFS_BR_OD).ThenBy(r => r.SIFS_ID)
                        .FirstOrDefault();
                if (r9_3 != null)
                {
                    CII_SIFS_TBLs.RemoveAll(r => r.SIFS_REF_NODE == r9_3.SIFS_REF_NODE && r.SIFS_ID != r9_3.SIFS_ID);
                }

            }

            #region TableFill_IDF_Elements_REST
            Status = "Filling Elements (Step-10/13)...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            TableFill_IDF_ELEMENTS_REST(uNITS_CO_ORDS);

            #endregion
            // Lined-piping processing runs only when a BEFL, FPFL, REFL or TEFL category appears
            // among the source rows.
            cATESforLined = new List<string> { "BEFL", "FPFL", "REFL", "TEFL" };
            if (SOURCE_TBLs.Select(r => r.SOUR_CATE).Distinct().Where(r => cATESforLined.Contains(r)).Count() > 0)
                ProcessforLinedPiping_IDF();

            #region TableFill_IDF_Elements_Split_by_Rest

            Status = "Filling Elements (Step-11/13)...";
            Progress = 45;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            int sUPPNODE;

            // Elements created by the split take ids above the current maximum, and the id is
            // passed by ref so the split can advance it. Max throws if no element exists at this
            // point.
            eL_ID = CII_EL_TBLs.Max(r => r.EL_ID);
            TableFill_IDF_ELEMENTS_SPLIT_BY_REST(ref eL_ID);
            // Runs after the split, so elements the split created are considered when choosing the
            // element at each restraint node.
            foreach (var r13 in REF_REST_TBLs.Select(r => r.REST_NODE).Distinct())
            {
                sUPPNODE = r13;
                // At each restraint node the chosen element is the one with the largest OD, and on
                // a tie the one with the smallest |VY|. Its size label and horizontal direction
                // are written to every restraint row at that node.
                var r1_3 = CII_EL_TBLs.Where(r => r.EL_FROM == sUPPNODE || r.EL_TO == sUPPNODE).OrderByDescending(r => r.EL_OD).ThenBy(r => Math.Abs(r.EL_REF_VY)).FirstOrDefault();
                if (r1_3 != null)
                {
                    // The horizontal direction drops the vertical component, Z when IsZUp is set
                    // and Y otherwise, and is then normalised. A vertical element gives a zero
                    // vector, which is left as it is. Example: (0.6, 0.8, 0) with Y up gives (0.6,
                    // 0, 0), normalised to (1, 0, 0).
                    var vHH = EL_PRITERO.IsZUp ? new System.Windows.Media.Media3D.Vector3D(r1_3.EL_REF_VX, r1_3.EL_REF_VY, 0) : new System.Windows.Media.Media3D.Vector3D(r1_3.EL_REF_VX, 0, r1_3.EL_REF_VZ);
                    if (vHH.Length > 0) vHH.Normalize();
                    var qry15ea = REF_REST_TBLs.Where(r => r.REST_NODE == sUPPNODE);
                    foreach (var t15ea in qry15ea)
                    {
                        t15ea.REST_R_PSIZE = r1_3.EL_REF_PSIZE;
                        t15ea.REST_VHH = vHH;
                    }
                }
            }
            #endregion

            Status = "Filling Elements (Step-13/13)...";
            Progress = 49;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending == true) return;

            #region TERf TERi WARNING CHECK
            // A branch element whose end node meets an element of another component with a
            // different line number or pipe spec takes that neighbour's area, line number and pipe
            // spec. The query runs lazily, so after values are copied, a further neighbour with
            // the same line and spec no longer qualifies. Among neighbours that differ, the last
            // one met wins.
            var stq131 = from r1 in CII_EL_TBLs.Where(r => r.EL_REF_BRAN == 1)
                         from r2 in CII_EL_TBLs
                         where r1.EL_ID != r2.EL_ID && (r1.EL_TO == r2.EL_FROM || r1.EL_TO == r2.EL_TO) && (r1.EL_REF_LINENO != r2.EL_REF_LINENO || r1.EL_REF_PIPESPEC != r2.EL_REF_PIPESPEC) && r1.EL_REF_COMP_NO != r2.EL_REF_COMP_NO
                         select new
                         {
                             r1.EL_ID,
                             r2.EL_REF_LINENO,
                             r2.EL_REF_PIPESPEC,
                             r2.EL_REF_AREA
                         };
            i = 0;
            foreach (var r131 in stq131)
            {
                i++;
                var r14 = CII_EL_TBLs.Where(r => r.EL_ID == r131.EL_ID).FirstOrDefault();
                if (r14 != null)
                {
                    r14.EL_REF_AREA = r131.EL_REF_AREA;
                    r14.EL_REF_LINENO = r131.EL_REF_LINENO;
                    r14.EL_REF_PIPESPEC = r131.EL_REF_PIPESPEC;
                }
            }
            #endregion
            #region TERf TERi WARNING CHECK-2

            // Collects the elements touching any typecode 3 node. Each one then takes the line
            // number and pipe spec of a collinear neighbour (|dot| above 0.99) from another
            // component that shares any end node and differs in line or spec. When several
            // neighbours qualify, the last one met decides.
            var sqt211 = from r1 in CII_SIFS_TBLs.Where(r => r.SIFS_REF_TYPECODE == 3)
                         from r2 in CII_EL_TBLs
                         where (r1.SIFS_REF_NODE == r2.EL_FROM || r1.SIFS_REF_NODE == r2.EL_TO)
                         select new
                         {
                             r1.SIFS_REF_NODE,
                             r2.EL_ID,
                             r2.EL_REF_COMP_NO,
                             r2.EL_FROM,
                             r2.EL_TO,
                             r2.EL_REF_LINENO,
                             r2.EL_REF_PIPESPEC,
                             r2.EL_REF_VX,
                             r2.EL_REF_VY,
                             r2.EL_REF_VZ
                         };

            i = sqt211.Count();

            var sqt212 = from r1 in sqt211
                         from r2 in CII_EL_TBLs
                         where r1.EL_ID != r2.EL_ID &&
                             (r1.EL_FROM == r2.EL_FROM || r1.EL_FROM == r2.EL_TO || r1.EL_TO == r2.EL_FROM || r1.EL_TO == r2.EL_TO) &&
                             (r1.EL_REF_LINENO != r2.EL_REF_LINENO || r1.EL_REF_PIPESPEC != r2.EL_REF_PIPESPEC) && r1.EL_REF_COMP_NO != r2.EL_REF_COMP_NO &&
                             ((r1.EL_REF_VX * r2.EL_REF_VX + r1.EL_REF_VY * r2.EL_REF_VY + r1.EL_REF_VZ * r2.EL_REF_VZ)).Abs() > 0.99
                         select new
                         {
                             r1.EL_ID,
                             r2.EL_REF_LINENO,
                             r2.EL_REF_PIPESPEC
                         };

            foreach (var r212 in sqt212)
            {
                i++;
                var r23 = CII_EL_TBLs.Where(r => r.EL_ID == r212.EL_ID).FirstOrDefault();
                if (r23 != null)
                {
                    r23.EL_REF_LINENO = r212.EL_REF_LINENO;
                    r23.EL_REF_PIPESPEC = r212.EL_REF_PIPESPEC;
                }
            }
            #endregion
            #region Thk search
            // For each distinct OD, line and schedule where a schedule is set, PipeThk gives a
            // wall thickness from the size label and schedule. The thickness and schedule are
            // written to every element with that OD and line, including elements that had no
            // schedule. Distinct reads the list as the loop runs, and the loop rewrites every
            // matching element's schedule. So when one line has an OD under two schedules, the
            // first one met in list order is the one that stays.
            var qry7_3 =
                from r1 in CII_EL_TBLs.Select(r => new { r.EL_OD, r.EL_REF_LINENO, r.EL_REF_PSCH }).Distinct()
                where r1.EL_REF_PSCH != null
                select new { r1 };
            foreach (var r3 in qry7_3)
            {

                eL_OD = r3.r1.EL_OD;
                doc = eL_OD.NPSFROMOD(config_SGen.UNITS_IDF_BORE);
                eL_PSCH = r3.r1.EL_REF_PSCH;
                THICK = MyFunctions.PipeThk(doc, eL_PSCH);
                dIS = Convert.ToDouble(THICK);
                var rr341 = CII_EL_TBLs.Where(r => r.EL_OD == eL_OD && r.EL_REF_LINENO == r3.r1.EL_REF_LINENO);
                foreach (var rr342 in rr341)
                {
                    rr342.EL_THK = dIS;
                    rr342.EL_REF_PSCH = eL_PSCH;
                }

            }
            #endregion
            // Spreads material codes from each distinct size, line, code, schedule, spec and area
            // combination whose code is not 1. A combination with a schedule matches elements on
            // size, line, schedule and spec, ignoring area. One without a schedule matches on
            // size, line, spec and area, ignoring schedule. Elements holding code 1 can still be
            // overwritten. Rows are read lazily, so codes written by earlier rows are what later
            // rows see.
            var qry7_4 =
                from r1 in CII_EL_TBLs.Select(r => new { r.EL_REF_PSIZE, r.EL_REF_LINENO, r.EL_MATCODE, r.EL_REF_PSCH, r.EL_REF_PIPESPEC, r.EL_REF_AREA }).Distinct()
                where r1.EL_MATCODE != 1
                select new { r1 };
            foreach (var r4 in qry7_4)
            {
                if (r4.r1.EL_REF_PSCH != null)
                {

                    var rIDF4 = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == r4.r1.EL_REF_PSIZE && r.EL_REF_LINENO == r4.r1.EL_REF_LINENO
                        && r.EL_REF_PSCH == r4.r1.EL_REF_PSCH && r.EL_REF_PIPESPEC == r4.r1.EL_REF_PIPESPEC);
                    foreach (var it in rIDF4)
                    {
                        it.EL_MATCODE = r4.r1.EL_MATCODE;
                    }
                }
                else
                {
                    var rIDF4 = CII_EL_TBLs.Where(r => r.EL_REF_PSIZE == r4.r1.EL_REF_PSIZE && r.EL_REF_LINENO == r4.r1.EL_REF_LINENO
                         && r.EL_REF_PIPESPEC == r4.r1.EL_REF_PIPESPEC && r.EL_REF_AREA == r4.r1.EL_REF_AREA);
                    foreach (var it in rIDF4)
                    {
                        it.EL_MATCODE = r4.r1.EL_MATCODE;
                    }
                }
            }

        }
        #endregion        
    }

}

/*
 * Loads a sectioned text model into in-memory tables, shifts its node and ID numbers by an offset,
 * and turns the result into PCF segment tables. ReadCII drives the whole run. SaveTextFileToDB_CII
 * first tags every input line with the "#$" section it falls under, and each TableFill reader then
 * picks rows out of SOURCE_TBLs by that tag. The version reader gates the import, and the control
 * reader's counts are passed to the readers that come after it. After AddNofRevToCII renumbers
 * everything, segments are built and their numbers are copied back onto the CII elements.
 * Segment_Reverse_C2PCF flips one segment's direction in place.
 */
using RalleTro;
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using RalleTro.Tools;
using System.Windows;
using System.Windows.Media.Media3D;

using SearchOption = System.IO.SearchOption;
using Control = System.Windows.Controls.Control;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using System.Windows.Controls;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Reverses the segment in place. Start and end node, type and size are swapped, and each
        /// start vector becomes the negated end vector and the reverse. Example: SVX=1 and EVX=0
        /// become SVX=0 (from -0) and EVX=-1. Every element carrying this segment number gets its
        /// from/to swapped and its delta and reference vectors negated, so its direction matches
        /// the new order.
        /// </summary>
        private void Segment_Reverse_C2PCF(int sEGM_ID, bool dummyProcess)
        {
            string[] n;
            string memo, tStr;
            int i;
            int idx;

            // When no segment row matches, only the element pass below runs. A matching row with a
            // null SEGM_MEMO throws at Split.
            var lastSegm = PCF_SEGM_TBLs.Where(r => r.SEGM_ID == sEGM_ID).FirstOrDefault();

            if (lastSegm != null)
            {
                memo = lastSegm.SEGM_MEMO;
                // Assumes the memo starts and ends with '-', so the first and last split pieces
                // are empty and the loop skips them. Example: "-A-B-C-" splits to ["", "A", "B",
                // "C", ""], and i running from 3 down to 1 rebuilds it as "-C-B-A-".
                n = memo.Split('-');
                memo = "-";
                for (i = n.Length - 2; i >= 1; i--)
                {
                    memo = memo + n[i] + "-";
                }
                lastSegm.SEGM_MEMO = memo;
                idx = lastSegm.SEGM_SNODE;
                lastSegm.SEGM_SNODE = lastSegm.SEGM_ENODE;
                lastSegm.SEGM_ENODE = idx;
                idx = lastSegm.SEGM_STYPE;
                lastSegm.SEGM_STYPE = lastSegm.SEGM_ETYPE;
                lastSegm.SEGM_ETYPE = idx;
                tStr = lastSegm.SEGM_SPSIZE;
                lastSegm.SEGM_SPSIZE = lastSegm.SEGM_EPSIZE;
                lastSegm.SEGM_EPSIZE = tStr;
                // Swap and negate together: the new start vector is the old end vector with its
                // sign flipped, and the same holds for the new end vector.
                var t = lastSegm.SEGM_SVX;
                lastSegm.SEGM_SVX = lastSegm.SEGM_EVX * -1;
                lastSegm.SEGM_EVX = t * -1;
                t = lastSegm.SEGM_SVY;
                lastSegm.SEGM_SVY = lastSegm.SEGM_EVY * -1;
                lastSegm.SEGM_EVY = t * -1;
                t = lastSegm.SEGM_SVZ;
                lastSegm.SEGM_SVZ = lastSegm.SEGM_EVZ * -1;
                lastSegm.SEGM_EVZ = t * -1;
            }

            // This query runs lazily inside the foreach. Changing EL_FROM, EL_TO and the vectors
            // does not affect the filter, because EL_REF_SEGNO stays the same.
            var lastSegmEls = PCF_EL_TBLs.Where(r => r.EL_REF_SEGNO == sEGM_ID);

            foreach (var r2 in lastSegmEls)
            {
                idx = r2.EL_FROM;
                r2.EL_FROM = r2.EL_TO;
                r2.EL_TO = idx;

                r2.EL_DX = r2.EL_DX * -1;
                r2.EL_DY = r2.EL_DY * -1;
                r2.EL_DZ = r2.EL_DZ * -1;


                r2.EL_REF_VX = r2.EL_REF_VX * -1;
                r2.EL_REF_VY = r2.EL_REF_VY * -1;
                r2.EL_REF_VZ = r2.EL_REF_VZ * -1;
            }

        }

        /// <summary>
        /// Same reversal with dummyProcess set to false.
        /// </summary>
        private void Segment_Reverse_C2PCF(int sEGM_ID)
        {
            Segment_Reverse_C2PCF(sEGM_ID, false);
        }

        /// <summary>
        /// Orders underscore-separated connection keys by folding each part into one decimal,
        /// weighted by 10^(-4i). Example: "4_1" gives 4.0001 and "4_0_9" gives 4.00000009, so the
        /// result is true. This matches a part-by-part comparison only while every part is below
        /// 10000. Equal keys return false, and a non-numeric part throws in Convert.ToDecimal.
        /// </summary>
        private static bool CONNECT_Compare_conn1_Bigger_conn2_C2PCF(string conn1, string conn2)
        {
            //connect 4_1_2_1
            string[] conn1a, conn2a;
            int maxConn;
            int i;
            decimal c1 = 0;
            decimal c2 = 0;

            conn1a = conn1.Split('_');
            conn2a = conn2.Split('_');

            maxConn = conn1a.Length;
            if (conn2a.Length > conn1a.Length) maxConn = conn2a.Length;


            for (i = 0; i <= conn1a.Length - 1; i++)
            {
                c1 = c1 + Convert.ToDecimal(conn1a[i]) * Convert.ToDecimal(Math.Pow(10, (-4 * i)));
            }
            for (i = 0; i <= conn2a.Length - 1; i++)
            {
                c2 = c2 + Convert.ToDecimal(conn2a[i]) * Convert.ToDecimal(Math.Pow(10, (-4 * i)));
            }
            return (c1 > c2);
        }


        /// <summary>
        /// Fills every CII table from the text lines in a fixed order, renumbers them, then builds
        /// PCF segments. If the version line is missing or non-numeric, sOURCE_VER stays 0, and
        /// like any version below 5.2 it ends the run before CII_SOURCE_VER or any other table is
        /// touched.
        /// </summary>
        public void ReadCII(List<String> lStrings, SGenRunModes sGenRunMode, object sender)
        {
            double sOURCE_VER = 0;
            int nUMELT = 0, nUMNOZ = 0, nOHGRS = 0, nONAM = 0, nORED = 0, nUMFLG = 0;
            ShowProgress(10, sender);
            // Must come first, because every reader below selects its rows by the section tag set
            // here.
            SaveTextFileToDB_CII(lStrings);

            TableFill_CII_VERSION_FROM_CII(ref sOURCE_VER);
            if (sOURCE_VER < 5.2) return;

            CII_SOURCE_VER = sOURCE_VER;  //Set a official ii Source Version  

            ShowProgress(20, sender);

            TableFill_CII_UNITS_FROM_CII(sOURCE_VER);
            // nUMELT, nUMNOZ and nOHGRS from the first control line are passed to the material,
            // exec, nozzle and hanger readers below. If the section is absent they stay 0.
            TableFill_CII_CONTROL_FROM_CII(sOURCE_VER, ref nUMELT, ref nUMNOZ, ref nOHGRS, ref nONAM, ref nORED, ref nUMFLG);

            ShowProgress(50, sender);
            TableFill_CII_ELEMENTS_FROM_CII(sOURCE_VER);

            ShowProgress(51, sender);
            TableFill_CII_NODENAME_FROM_CII(sOURCE_VER);

            ShowProgress(52, sender);
            TableFill_CII_BEND_FROM_CII(sOURCE_VER);

            ShowProgress(54, sender);
            TableFill_CII_EXPJT_FROM_CII(sOURCE_VER);

            ShowProgress(55, sender);
            TableFill_CII_RESTRANT_FROM_CII(sOURCE_VER);

            ShowProgress(60, sender);
            TableFill_CII_COOR_FROM_CII(sOURCE_VER);

            ShowProgress(65, sender);
            TableUpdate_CII_BEND(sOURCE_VER); //Coordinates 생성후, Bend CNode 등록...

            ShowProgress(70, sender);
            TableFill_CII_RIGID_FROM_CII(sOURCE_VER);
            TableFill_CII_DISPLMNT_FROM_CII(sOURCE_VER);

            ShowProgress(75, sender);
            TableFill_CII_FORCMNT_FROM_CII(sOURCE_VER);
            TableFill_CII_UNIFORM_FROM_CII(sOURCE_VER);
            TableFill_CII_WIND_FROM_CII(sOURCE_VER);
            TableFill_CII_OFFSETS_FROM_CII(sOURCE_VER);
            TableFill_CII_ALLOWBLS_FROM_CII(sOURCE_VER);
            TableFill_CII_SIF_TEES_FROM_CII(sOURCE_VER);
            TableFill_CII_REDUCERS_FROM_CII(sOURCE_VER);
            TableFill_CII_FLANGES_FROM_CII(sOURCE_VER);
            TableFill_CII_EQUIPMENTS_FROM_CII(sOURCE_VER);

            ShowProgress(80, sender);
            TableFill_CII_MATL_FROM_CII(sOURCE_VER, nUMELT);
            TableFill_CII_EXEC_FROM_CII(sOURCE_VER, nUMELT);
            TableFill_CII_NOZZLE_FROM_CII(sOURCE_VER, nUMELT, nUMNOZ);

            TableFill_CII_HGROPTION_FROM_CII(sOURCE_VER, nUMELT, nUMNOZ, nOHGRS);
            TableFill_CII_HGRDATA_FROM_CII(sOURCE_VER, nUMELT, nUMNOZ, nOHGRS);
            TableFill_REST_NOTE_TBL_from_CII();
            TableUpdate_CII_EL_NAME_CII(); //Note Table을 Update 한 다음에 Element Name을 만들어 넣음


            //각 Node들에 일정한 ELEMENT ID 값을 더해줌
            if (sGenRunMode == SGenRunModes.PcfGen)
            {
                // The offset is chosen so it exceeds every existing node number below 100000. For
                // example, a max node of 540 gets 100000, while 150000 gets 200000. Max throws if
                // CII_COOR_TBLs is empty. In other run modes the current EL_PRITERO.NofRev is kept.
                if (CII_COOR_TBLs.Max(r => r.COOR_NODE) < 100000) EL_PRITERO.NofRev = 100000;
                else EL_PRITERO.NofRev = 200000;
            }

            // Runs in every mode. Outside PcfGen, whatever EL_PRITERO.NofRev already holds is
            // added, and an offset of 0 leaves all numbers unchanged.
            AddNofRevToCII(EL_PRITERO.NofRev);

            //POST-PROCESSING
            CopyPCFTables(false);

            // Segments are built from the tables as they stand after the offset and the copy, so
            // this call has to follow both.
            TableFill_ELEMENTS_NEWSEGMENTS_C2PCF(JunctionNodes_PCF, sender);

            ShowProgress(90, sender);
            // Each segment refreshes its element IDs from the complete PCF element list.
            foreach (var r in PCF_SEGM_TBLs)
            {
                r.Update_ELIDs(PCF_EL_TBLs);
            }

            // Copies each PCF element's segment number onto the CII element with the same EL_ID.
            // PCF elements with no CII match are skipped. Each lookup scans CII_EL_TBLs from the
            // start.
            foreach (var r1 in PCF_EL_TBLs)
            {
                var t = CII_EL_TBLs.FirstOrDefault(r => r.EL_ID == r1.EL_ID);
                if (t != null) t.EL_REF_SEGNO = r1.EL_REF_SEGNO;
            }



            //ADD PCF_TABLES TO REF_SEGM_TBl

            REF_SEGM_TBLs.AddRange(PCF_SEGM_TBLs);
        }

        /// <summary>
        /// Adds nofRev to the ID and node-reference fields of the CII tables and to NODE_OLD in the
        /// node mapping, so all cross-references stay consistent with each other. Each call adds
        /// the offset again, so calling it twice shifts everything by twice the amount. Element aux
        /// fields are shifted unconditionally, while bend nodes are shifted only when they are
        /// non-zero.
        /// </summary>
        private void AddNofRevToCII(int nofRev)
        {
            foreach (var t in CII_EL_TBLs)
            {
                t.EL_ID = t.EL_ID + nofRev;
                t.EL_FROM = t.EL_FROM + nofRev;
                t.EL_TO = t.EL_TO + nofRev;
                t.EL_ALLOWAUX = t.EL_ALLOWAUX + nofRev;
                t.EL_BENDAUX = t.EL_BENDAUX + nofRev;
                t.EL_DISAUX = t.EL_DISAUX + nofRev;
                t.EL_EJAUX = t.EL_EJAUX + nofRev;
                t.EL_FLGAUX = t.EL_FLGAUX + nofRev;
                t.EL_FORAUX = t.EL_FORAUX + nofRev;
                t.EL_INTERSAUX = t.EL_INTERSAUX + nofRev;
                t.EL_NNAMEAUX = t.EL_NNAMEAUX + nofRev;
                t.EL_EQNLAUX = t.EL_EQNLAUX + nofRev;
                t.EL_OFFAUX = t.EL_OFFAUX + nofRev;
                t.EL_RBAUX = t.EL_RBAUX + nofRev;
                t.EL_REDAUX = t.EL_REDAUX + nofRev;
                t.EL_RESAUX = t.EL_RESAUX + nofRev;
                t.EL_UNIAUX = t.EL_UNIAUX + nofRev;
                t.EL_WINAUX = t.EL_WINAUX + nofRev;
            }
            foreach (var t1 in CII_ALLO_TBLs)
            {
                t1.ALLO_ID = t1.ALLO_ID + nofRev;
            }
            foreach (var t2 in CII_BEND_TBLs)
            {
                t2.BEND_ID = t2.BEND_ID + nofRev;
                // A bend node of 0 stays 0, so an unset node is not turned into a real number.
                // With an offset of 100000, node 30 becomes 100030 while 0 stays 0.
                if (t2.BEND_NODE1 != 0)
                    t2.BEND_NODE1 = t2.BEND_NODE1 + nofRev;
                if (t2.BEND_NODE2 != 0)
                    t2.BEND_NODE2 = t2.BEND_NODE2 + nofRev;
                if (t2.BEND_NODE3 != 0)
                    t2.BEND_NODE3 = t2.BEND_NODE3 + nofRev;
                if (t2.BEND_REF_NODE != 0)
                    t2.BEND_REF_NODE = t2.BEND_REF_NODE + nofRev;
            }
            foreach (var t3 in CII_COOR_TBLs)
            {
                t3.COOR_FID = t3.COOR_FID + nofRev;
                t3.COOR_NODE = t3.COOR_NODE + nofRev;
            }
            foreach (var t4 in CII_DISP_TBLs)
            {
                t4.DISP_ID = t4.DISP_ID + nofRev;
                t4.DISP_NODE = t4.DISP_NODE + nofRev;
            }
            foreach (var t5 in CII_EXPJT_TBLs)
            {
                t5.EXPJ_ID = t5.EXPJ_ID + nofRev;
            }
            foreach (var t6 in CII_FLAN_TBLs)
            {
                t6.FLAN_ID = t6.FLAN_ID + nofRev;
            }
            foreach (var t7 in CII_FORC_TBLs)
            {
                t7.FORC_ID = t7.FORC_ID + nofRev;
            }
            foreach (var t8 in CII_SIFS_TBLs)
            {
                t8.SIFS_ID = t8.SIFS_ID + nofRev;
                t8.SIFS_BR_ELID = t8.SIFS_BR_ELID + nofRev;
                t8.SIFS_REF_NODE = t8.SIFS_REF_NODE + nofRev;
            }
            foreach (var t11 in CII_NODENAME_TBLs)
            {
                t11.NNAM_ID = t11.NNAM_ID + nofRev;
                t11.NNAM_NODE_FROM = t11.NNAM_NODE_FROM + nofRev;
                t11.NNAM_NODE_TO = t11.NNAM_NODE_TO + nofRev;
            }
            foreach (var t12 in CII_NOZZ_TBLs)
            {
                t12.NOZZ_ID = t12.NOZZ_ID + nofRev;
                t12.NOZZ_NODE = t12.NOZZ_NODE + nofRev;
                t12.NOZZ_CNODE = t12.NOZZ_CNODE + nofRev;
            }
            foreach (var t13 in CII_OFFS_TBLs)
            {
                t13.OFFS_ID = t13.OFFS_ID + nofRev;
            }
            foreach (var t14 in CII_RIGID_TBLs)
            {
                t14.RIGI_FID = t14.RIGI_FID + nofRev;
                t14.RIGI_REF_NODE = t14.RIGI_REF_NODE + nofRev;
            }
            foreach (var t16 in CII_REDU_TBLs)
            {
                t16.REDU_ID = t16.REDU_ID + nofRev;
            }
            foreach (var t19 in CII_REST_TBLs)
            {
                t19.REST_ID = t19.REST_ID + nofRev;
                t19.REST_NODE = t19.REST_NODE + nofRev;
                t19.REST_CNODE = t19.REST_CNODE + nofRev;
            }
            foreach (var t21 in CII_UNIF_TBLs)
            {
                t21.UNIF_ID = t21.UNIF_ID + nofRev;
            }
            foreach (var t24 in CII_WIND_TBLs)
            {
                t24.WIND_ID = t24.WIND_ID + nofRev;
            }
            foreach (var t25 in REF_NODEMAPP_TBLs)
            {
                t25.NODE_OLD = t25.NODE_OLD + nofRev;
            }
        }

        /// <summary>
        /// Stores each input line as a row with a 1-based line number and the trimmed text of the
        /// most recent line containing "#$". A header line is tagged with its own text, and lines
        /// before the first header get an empty tag. SOUR_COMP_NO and SOUR_CATEN start equal to the
        /// line number.
        /// </summary>
        public void SaveTextFileToDB_CII(List<string> lStrings)
        {
            string cate_tmp = "";
            int line = 0;
            // Cleared first so that reading a second file replaces the rows instead of appending
            // to them.
            SOURCE_TBLs.Clear();
            foreach (string robot in lStrings)
            {
                if (robot.Contains("#$"))
                {
                    cate_tmp = robot.Trim();
                }
                line++;
                SOURCE_TBLs.Add(new SOURCE_TBL()
                {
                    SOUR_LN = line,
                    SOUR_CATE = cate_tmp,
                    SOUR_CONTENTS = robot,
                    SOUR_COMP_NO = line,  //default LINE_NO
                    SOUR_CATEN = (line)   //default LINE_NO
                });
            }
        }

        /// <summary>
        /// Stores every data line of the VERSION section with a 1-based key, but parses only the
        /// first one. The second of its six values becomes the version. A non-numeric value leaves
        /// sOURCE_VER unchanged.
        /// </summary>
        public void TableFill_CII_VERSION_FROM_CII(ref double sOURCE_VER)
        {
            string cate = "#$ VERSION";
            string o = "", p = "", q = "", u = "", s = "", v = "";
            int i = 0;

            CII_VERS_TBLs.Clear();
            // The tag must equal the header exactly, so extra text on the header line makes the
            // section invisible here. Lines containing the header text are left out, which drops
            // the header row itself.
            var r1s = SOURCE_TBLs.Where(r => r.SOUR_CATE == cate && r.SOUR_CONTENTS.Contains(cate) == false).OrderBy(r => r.SOUR_LN);

            foreach (var r1 in r1s)
            {
                i = i + 1;

                CII_VERS_TBLs.Add(new CII_VERS_TBL()
                {
                    VERS_LN_KEY = i,
                    VERS_CONTENTS = r1.SOUR_CONTENTS
                });

                if (i == 1)
                {
                    SGen_Functions.Get6Val(r1.SOUR_CONTENTS, ref o, ref p, ref q, ref u, ref s, ref v);
                    if (p.IsNumeric())
                    {
                        sOURCE_VER = p.ToDouble();
                    }
                }
            }
        }

        /// <summary>
        /// Stores every data line of the CONTROL section and reads six counts from the first one,
        /// in the order nUMELT, nUMNOZ, nOHGRS, nONAM, nORED, nUMFLG. With no data lines, the ref
        /// values keep whatever the caller passed in.
        /// </summary>
        public void TableFill_CII_CONTROL_FROM_CII(double sOURCE_VER, ref int nUMELT, ref int nUMNOZ, ref int nOHGRS, ref int nONAM, ref int nORED, ref int nUMFLG)
        {
            string cate = "#$ CONTROL";
            string o = "", p = "", q = "", u = "", s = "", t = "";
            int i = 0;

            CII_CONT_TBLs.Clear();
            var r1s = SOURCE_TBLs.Where(r => r.SOUR_CATE == cate && r.SOUR_CONTENTS.Contains(cate) == false).OrderBy(r => r.SOUR_LN);
            foreach (var r1 in r1s)
            {
                i++;
                CII_CONT_TBLs.Add(new CII_CONT_TBL()
                {
                    CONT_LN_KEY = i,
                    CONT_CONTENTS = r1.SOUR_CONTENTS
                });

                if (i == 1)
                {
                    SGen_Functions.Get6Val(r1.SOUR_CONTENTS, ref o, ref p, ref q, ref u, ref s, ref t);
                    nUMELT = o.ToInt32();
                    nUMNOZ = p.ToInt32();
                    nOHGRS = q.ToInt32();
                    nONAM = u.ToInt32();
                    nORED = s.ToInt32();
                    nUMFLG = t.ToInt32();
                }
            }

        }

    }

}

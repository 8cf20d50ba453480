/*
 * Normalises the pipe-stress restraint table and drives the IDF import pipeline, both working on
 * shared in-memory lists. TableUpdate_CII_RESTRANT edits CII_REST_TBLs and CII_EL_TBLs in place.
 * Restraint rows are grouped by REST_ID, padded to a fixed group size, copied onto suitable
 * unrestrained elements, merged at shared nodes when target groups have six rows, and finally
 * renumbered from 1 in EL_REF_SORT order. ReadIDF runs the import steps in a fixed order,
 * reporting progress through the BackgroundWorker passed as sender. Node numbering must succeed
 * before the rigid-body table is built.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Media.Media3D;
using System.Windows;
using DataTable = System.Data.DataTable;
using Microsoft.Win32;
using RalleTro;
using RalleTro.Tools;
using RalleTro.Extensions;
using ADODB;
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Xml.Linq;
using HelixToolkit.Wpf;
using System.Windows.Forms;

namespace S_Gen
{
    public partial class SGen
    {

        /// <summary>
        /// Works entirely on CII_REST_TBLs and CII_EL_TBLs, which link through EL_RESAUX ==
        /// REST_ID; nothing is returned.
        /// </summary>
        public void TableUpdate_CII_RESTRANT(string sOURCE_VER, double c2_TARGET_VER)
        {
            // Rows per restraint group: 4, or 6 when the target version is above 8 (e.g. 9 gives
            // 6, 8 gives 4).
            int max_Input = 4;
            if (c2_TARGET_VER > 8) max_Input = 6;
            double d_trans = 1.0;
            string sUnits_trans = INPUT_UNITS_TBL.TRANS_STIFF.Trim().ToUpper().Replace(".", "").Replace("INCH", "IN");
            double d_rotat = 1.0;
            string sUnits_rotat = INPUT_UNITS_TBL.ROTAT_STIFF.Trim().ToUpper().Replace(".", "").Replace("INCH", "IN");

            // Default stiffness and direction fixes apply only when the source version starts with
            // "OUT".
            if (sOURCE_VER.Left(3) == "OUT")
            {
                // Default stiffness is 10^12 times the unit conversion factor, e.g. a factor of 1
                // gives 1e12; it is used only where a row's stiffness is zero.
                d_trans = (Math.Pow(10, 12) * INPUT_UNITS_TBL.TRANS_STIFF_CONVF);
                d_rotat = (Math.Pow(10, 12) * INPUT_UNITS_TBL.ROTAT_STIFF_CONVF);

                // Node-less rows are dropped here; padding further down re-adds empty node-0 rows
                // where a group is short.
                CII_REST_TBLs.RemoveAll(r => r.REST_NODE == 0);

                // OUT of C2 format Conversion (common)
                foreach (CII_REST_TBL rr in CII_REST_TBLs.Where(r => r.REST_TYPE != 0))
                {
                    if (rr.REST_STIFF == 0)
                    {
                        // Type codes in this list take the rotational default; every other type
                        // takes the translational one.
                        if (new[] { 5, 6, 7, 19, 20, 21, 22, 23, 24, 39, 40, 41, 48, 49, 50, 51, 52, 53 }.Contains(rr.REST_TYPE))   // ROTATIONAL
                        {
                            rr.REST_STIFF = d_rotat;
                        }
                        else // TRANSLATIONAL
                        {
                            rr.REST_STIFF = d_trans;
                        }
                    }
                    Vector3D aVector3D = new Vector3D(rr.REST_DIR_X, rr.REST_DIR_Y, rr.REST_DIR_Z);
                    // REST_TYPE must be a valid key into C2SuppTypes for this lookup to succeed.
                    string SupType = CII_REST_TBL.C2SuppTypes[rr.REST_TYPE];
                    // Branch order matters: X, Y or Z only apply when no direction is given, and
                    // the first of them found wins. LIM or GUI types not caught earlier are forced
                    // to X even if a direction was given. ANC clears the direction.
                    if (SupType.Contains("X") && aVector3D.Length == 0)
                    {
                        rr.REST_DIR_X = 1;
                        rr.REST_DIR_Y = 0;
                        rr.REST_DIR_Z = 0;
                    }
                    else if (SupType.Contains("Y") && aVector3D.Length == 0)
                    {
                        rr.REST_DIR_X = 0;
                        rr.REST_DIR_Y = 1;
                        rr.REST_DIR_Z = 0;
                    }
                    else if (SupType.Contains("Z") && aVector3D.Length == 0)
                    {
                        rr.REST_DIR_X = 0;
                        rr.REST_DIR_Y = 0;
                        rr.REST_DIR_Z = 1;
                    }
                    else if (SupType.Contains("LIM") || SupType.Contains("GUI"))
                    {
                        rr.REST_DIR_X = 1;
                        rr.REST_DIR_Y = 0;
                        rr.REST_DIR_Z = 0;
                    }
                    else if (SupType.Contains("ANC"))
                    {
                        rr.REST_DIR_X = 0;
                        rr.REST_DIR_Y = 0;
                        rr.REST_DIR_Z = 0;
                    }
                }
            }


            // Pads every short group with empty rows. For example, a group of 2 with max_Input 6
            // gains sub numbers 3 to 6; existing rows are assumed to use subs 1 to CNT.
            var query1 = CII_REST_TBLs
                            .GroupBy(r => r.REST_ID)
                            .Where(gr => gr.Count() < max_Input)
                            .Select(gr => new { REST_ID = gr.Key, CNT = gr.Count() });

            foreach (var item in query1.ToList())
            {
                for (int i = item.CNT + 1; i <= max_Input; i++)
                {
                    CII_REST_TBLs.Add(new CII_REST_TBL());
                    CII_REST_TBL row = CII_REST_TBLs[CII_REST_TBLs.Count - 1];
                    row.REST_ID = item.REST_ID;
                    row.REST_ID_SUB = i;
                    row.REST_NODE = 0;
                    row.REST_TYPE = 0;
                    row.REST_STIFF = 0;
                    row.REST_GAP = 0;
                    row.REST_MU = 0;
                }
            }
            // Removes rows that have neither an ID nor a sub number.
            CII_REST_TBLs.RemoveAll(r => r.REST_ID == 0 && r.REST_ID_SUB == 0);
            // REST_SEQ_NUM speacial count
            int rest_seq = CII_REST_TBLs.Count > 0 ? CII_REST_TBLs.Max(r => r.REST_ID) : 0;

            // Yields one item per element holding a full group, so a group referenced by two
            // elements is processed twice.
            var query2 = CII_REST_TBLs
                            .GroupBy(r => r.REST_ID)
                            .Where(gr => gr.Count() == max_Input)
                            .Select(gr => new { REST_ID = gr.Key, CNT = gr.Count() })
                            .Join(CII_EL_TBLs, r1 => r1.REST_ID, r2 => r2.EL_RESAUX, (r1, r2) => new { r1.REST_ID, r1.CNT, r2.EL_ID, r2.EL_REF_VX, r2.EL_REF_VY, r2.EL_REF_VZ });
            if (query2.Count() > 0)
            {
                foreach (var item in query2.ToList())
                {
                    // Snapshot of the group's rows, taken before new rows are appended under the
                    // new ID.
                    var query3a = CII_REST_TBLs
                     .Where(r => r.REST_ID == item.REST_ID)
                     .ToList();
                    // Picks the lowest EL_ID available element that has no restraint and whose reference
                    // vector is within about 8 degrees of this one, parallel or opposite, since
                    // |dot| > 0.99 holds for unit vectors.
                    var query3 = CII_EL_TBLs
                                    .Where(r => r.EL_RESAUX == 0 && r.EL_REF_AVAIL)
                                    .Where(r => Math.Abs(r.EL_REF_VX * item.EL_REF_VX + r.EL_REF_VY * item.EL_REF_VY + r.EL_REF_VZ * item.EL_REF_VZ) > 0.99)
                                    .Where(r => ((r.EL_REF_VX == 1) && (item.EL_REF_VX == 0 || item.EL_REF_VX == 1)) ||
                                                ((r.EL_REF_VY == 1) && (item.EL_REF_VY == 0 || item.EL_REF_VY == 1)) ||
                                                ((r.EL_REF_VZ == 1) && (item.EL_REF_VZ == 0 || item.EL_REF_VZ == 1)) ||
                                                ((r.EL_REF_VX == 0) && (r.EL_REF_VY == 0) && (r.EL_REF_VZ == 0)))
                                    .OrderBy(r => r.EL_ID)
                                    .FirstOrDefault();
                    // With no matching element, the group is not copied.
                    if (query3 != null)
                    {
                        rest_seq += 1;
                        // The chosen element now has a nonzero EL_RESAUX, so later iterations
                        // cannot pick it again.
                        query3.EL_RESAUX = rest_seq;
                        int j = 0;
                        foreach (CII_REST_TBL grp in query3a)
                        {
                            j++;
                            // The copy is capped at max_Input rows; sub numbers restart at 1 under
                            // the new ID.
                            if (j <= max_Input)
                            {
                                CII_REST_TBLs.Add(new CII_REST_TBL());
                                CII_REST_TBL row = CII_REST_TBLs[CII_REST_TBLs.Count - 1];
                                row.REST_ID = rest_seq;
                                row.REST_ID_SUB = j;
                                row.REST_NODE = grp.REST_NODE;
                                row.REST_CNODE = grp.REST_CNODE;
                                row.REST_TYPE = grp.REST_TYPE;
                                row.REST_STIFF = grp.REST_STIFF;
                                row.REST_GAP = grp.REST_GAP;
                                row.REST_MU = grp.REST_MU;
                                row.REST_DIR_X = grp.REST_DIR_X;
                                row.REST_DIR_Y = grp.REST_DIR_Y;
                                row.REST_DIR_Z = grp.REST_DIR_Z;
                            }
                        }
                        // Pads the copy to max_Input rows in the same way as the earlier padding.
                        if (j<max_Input)
                        {
                            for(int i = (j+1); i <= max_Input; i++)
                            {
                                CII_REST_TBLs.Add(new CII_REST_TBL());
                                CII_REST_TBL row = CII_REST_TBLs[CII_REST_TBLs.Count - 1];
                                row.REST_ID = rest_seq;
                                row.REST_ID_SUB = i;
                                row.REST_NODE = 0;
                                row.REST_TYPE = 0;
                                row.REST_STIFF = 0;
                                row.REST_GAP = 0;
                                row.REST_MU = 0;
                            }
                        }
                    }
                }

            }
            // Only for six-row groups. Where a node has a four-row group and a group of at most
            // two rows, the four rows move into sub slots 3 and up of the smaller group, then the
            // four-row group is deleted.
            if (max_Input == 6) // NOT for C2 Add Extra Support Records
            {
                // Each four-row group is paired with every group of at most two rows at the same
                // node. ToList fixes the pairs before the rows are edited below.
                var queryaxx = CII_REST_TBLs.Where(r => r.REST_NODE > 0)
                    .GroupBy(r => new { r.REST_NODE, r.REST_ID })
                    .Select(gr => new { gr.Key.REST_NODE, gr.Key.REST_ID, CNT = gr.Count() })
                    .Where(r => r.CNT == 4)
                    .Join(CII_REST_TBLs.Where(r => r.REST_NODE > 0)
                        .GroupBy(r => new { r.REST_NODE, r.REST_ID })
                        .Select(gr => new { gr.Key.REST_NODE, gr.Key.REST_ID, CNT = gr.Count() })
                        .Where(r => r.CNT <= 2), r1 => r1.REST_NODE, r2 => r2.REST_NODE,
                        (r1, r2) => new { r1.REST_NODE, r1.REST_ID, r2_REST_ID = r2.REST_ID })
                    .ToList();
                foreach (var r2_1 in queryaxx)
                {
                    // el_ras holds the small group; el_rss is the element whose EL_ID equals the
                    // node. First throws if either is missing. The merge is skipped unless their
                    // reference vectors are within about 8 degrees, parallel or opposite.
                    CII_EL_TBL el_ras = CII_EL_TBLs.First(r => r.EL_RESAUX == r2_1.r2_REST_ID);
                    CII_EL_TBL el_rss = CII_EL_TBLs.First(r => r.EL_ID == r2_1.REST_NODE);
                    if (Math.Abs(el_ras.EL_REF_VX * el_rss.EL_REF_VX + el_ras.EL_REF_VY * el_rss.EL_REF_VY + el_ras.EL_REF_VZ * el_rss.EL_REF_VZ) < 0.99)
                        continue;

                    var mrst = CII_REST_TBLs.Where(r3 => r3.REST_ID == r2_1.REST_ID && r3.REST_NODE > 0).OrderBy(r => r.REST_ID_SUB);
                    int rid = 2;
                    foreach (var mr in mrst)
                    {
                        rid++;
                        // Target subs 3 to 6 exist only because the small group was padded to six
                        // rows; a missing slot makes First throw.
                        CII_REST_TBL row = CII_REST_TBLs.First(r2 => r2.REST_ID == r2_1.r2_REST_ID && r2.REST_ID_SUB == rid);
                        row.REST_ID = r2_1.r2_REST_ID;
                        row.REST_NODE = mr.REST_NODE;
                        row.REST_CNODE = mr.REST_CNODE;
                        row.REST_TYPE = mr.REST_TYPE;
                        row.REST_STIFF = mr.REST_STIFF;
                        row.REST_GAP = mr.REST_GAP;
                        row.REST_MU = mr.REST_MU;
                        row.REST_DIR_X = mr.REST_DIR_X;
                        row.REST_DIR_Y = mr.REST_DIR_Y;
                        row.REST_DIR_Z = mr.REST_DIR_Z;
                    }
                    // Deletes the whole four-row group, padding rows included.
                    CII_REST_TBLs.RemoveAll(r3 => r3.REST_ID == r2_1.REST_ID);

                    // Correct ELEMENT
                    foreach (CII_EL_TBL rr in CII_EL_TBLs.Where(r1 => r1.EL_RESAUX > 0 && r1.EL_ID > 0 && r1.EL_REF_VX == 0 && r1.EL_REF_VY == 0 && r1.EL_REF_VZ == 0 && (r1.EL_FROM == r2_1.REST_NODE || r1.EL_TO == r2_1.REST_NODE)))
                    {
                        rr.EL_RESAUX = 0;
                    }
                }
            }
 
            // Second cleanup, because the steps above can add rows again.
            CII_REST_TBLs.RemoveAll(r => r.REST_ID == 0 && r.REST_ID_SUB == 0);

            // Last correction of A2 derived d/b outCII_TEXT > flange
            // as we add new restraint ID
            foreach (CII_REST_TBL rr in CII_REST_TBLs)
            {
                // Negating every old ID keeps the new numbers 1, 2, … from colliding with old
                // positive IDs during renumbering.
                rr.REST_ID *= -1;
            }
            foreach (CII_EL_TBL rr in CII_EL_TBLs)
            {
                rr.EL_RESAUX *= -1;
            }

            // Pre corrected Restraint ID sequencing for
            // SupportMapping and rigid setup usinfg R2 buton

            int rest_id = 0;
            // Linked elements are numbered in EL_REF_SORT order, and their rows follow. For
            // example, if -3 sorts before -7, then -3 becomes 1 and -7 becomes 2. Rows not linked
            // to any element keep their negative ID.
            foreach (var r2 in CII_EL_TBLs.Where(r => r.EL_RESAUX != 0).OrderBy(r => r.EL_REF_SORT))
            {
                rest_id += 1;
                foreach (CII_REST_TBL rr in CII_REST_TBLs.Where(r => r.REST_ID == r2.EL_RESAUX))
                {
                    rr.REST_ID = rest_id;
                }
                r2.EL_RESAUX = rest_id;
            }

        }



        /// <summary>
        /// Import steps run in order, each working on tables filled by the step before. A
        /// cancellation returns at once and leaves the tables part-built.
        /// </summary>
        public void ReadIDF(string sOURCE_VER, bool chkCutOff, bool chkCutOff2, string cutoffSize, object sender)
        {

            int ERRNO = 0;
            int CII_EL_TAB = 0;

            // These unit strings are filled through ref by the text-file load and then stored in
            // config_SGen.
            string UNITS_IDF_BORE = "";
            string UNITS_IDF_CO_ORDS = "";
            string UNITS_IDF_WEIGHT = "";

            // Weight unit preset to KG before the load, which receives it by ref.
            UNITS_IDF_WEIGHT = "KG";

            SaveTextFileToDB_IDF(ref CII_EL_TAB, ref UNITS_IDF_BORE, ref UNITS_IDF_CO_ORDS, ref UNITS_IDF_WEIGHT, sender);
            // sender must be a BackgroundWorker; any other object makes this cast yield null and
            // the access throw.
            if ((sender as BackgroundWorker).CancellationPending) return;

            config_SGen.UNITS_IDF_BORE = UNITS_IDF_BORE;
            config_SGen.UNITS_IDF_CO_ORDS = UNITS_IDF_CO_ORDS;
            config_SGen.UNITS_IDF_WEIGHT = UNITS_IDF_WEIGHT;
            ShowProgress(30, sender);

            // Builds the element rows from the loaded IDF data using the bore and coordinate
            // units.
            TableFill_IDF_ELEMENTS(sOURCE_VER, ref CII_EL_TAB, UNITS_IDF_BORE, UNITS_IDF_CO_ORDS, sender);
            if (MyLicense.Company == Companies.VELRIVEX)
            {
                // The same rule SGenM runs for this company (SGenM.ReadIDF.cs).
                Manuplate_IDF_SGC_PipeExtendedToTEE();
            }
            ShowProgress(50, sender);

            // Merges elements after the element table has been filled.
            TableFill_CII_ELEMENTS_Elements_Merge(sender);
            ShowProgress(80, sender);

            List<CII_EL_TBL> a10 = CII_EL_TBLs;
            // Splitting happens only when enabled in config_SGen, using the length from SPLITEL in
            // the coordinate unit.
            if (config_SGen.CHKSPLITEL.ToBool() == true)
            {
                TableUpdate_to_Split_Element(UNITS_IDF_CO_ORDS, config_SGen.SPLITEL);
            }
            // Rebuilds segments after any merging and splitting.
            TableFill_ELEMENTS_NEWSEGMENTS(sender);
            ShowProgress(85, sender);

            // Whether each cut-off runs is read from config_SGen flags, not from the method's
            // arguments.
            if (Convert.ToBoolean(config_SGen.CHKCUTOFF) == true)
            {
                Status = "Smart Cutting off...";
                Progress = 85;
                (sender as BackgroundWorker).ReportProgress(Progress, Status);
                if ((sender as BackgroundWorker).CancellationPending) return;
                // Smart cut-off always uses the size string "2" passed through PSize.
                Segments_Cutoff("2".PSize());
            }


            if (Convert.ToBoolean(config_SGen.CHKCUTOFF2) == true)
            {
                Status = "Size Cutting off...";
                Progress = 87;
                (sender as BackgroundWorker).ReportProgress(Progress, Status);
                if ((sender as BackgroundWorker).CancellationPending) return;
                // Size cut-off uses the size chosen in config_SGen.CMBCUTOFFSIZE.
                Segments_Cutoff2((config_SGen.CMBCUTOFFSIZE).PSize());
            }

            // Support mapping runs after cut-offs, so it sees only the remaining segments.
            Apply_Support_Mapping_Table(UNITS_IDF_CO_ORDS);

            Status = "Dummy Support Process...";
            Progress = 88;
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;
            // Dummy supports are added after support mapping.
            Process_For_Dummy_Support_Addition();

            TableUpdate_CII_COORDS_COOR_REF_PRINT(default(SGenRunModes));

            // Recreate Ref_Segm ==> NearNode = NULL
            var query3 = REF_SEGM_TBLs.Where(r => r.SEGM_NUMEL == 1 && r.SEGM_HEADERTYPE == 2);
            foreach (REF_SEGM_TBL rr in query3)
            {
                rr.SEGM_REF_AVAIL = false;
            }


            Status = "Node numbering...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            string sRESULT = "";

            // A non-empty result is treated as an error: it is copied to ErrMsg and the rigid-body
            // step is skipped.
            Segments_NewNodeNumbers(ref sRESULT);
            if (sRESULT != "")
            {
                ErrMsg = sRESULT;
                return;
            }


            Status = "Making rigid body table...";
            (sender as BackgroundWorker).ReportProgress(Progress, Status);
            if ((sender as BackgroundWorker).CancellationPending) return;

            // Final step builds the rigid-body table, using the weight unit from the load.
            TableFill_IDF_ELEMENTS_RIGID(sOURCE_VER, UNITS_IDF_WEIGHT);
        }

    }

}

/*
 * Runs the PCF import as a fixed chain of table-building steps on a BackgroundWorker, and holds a
 * helper that turns a number into a letter name. ReadPCF reads the file into the component tables,
 * then fills and merges elements, optionally splits elements and cuts off lines, maps supports,
 * numbers nodes and builds the rigid table. It reports progress between steps and stops early on
 * cancellation or on a numbering error. Later steps work on instance tables such as CII_EL_TBLs,
 * CII_COOR_TBLs and REF_REST_TBLs that earlier steps fill, so the order matters. The last step
 * moves restraints on a flange face node onto a nearby added node and gives them a size and a
 * horizontal direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalleTro.Extensions;
using RalleTro.Tools;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Maps 1..26 to A..Z and higher values to two letters, like spreadsheet columns: 27 gives
        /// "AA", 52 gives "AZ" and 53 gives "BA".
        /// </summary>
        private static string NTL_SEGM_NAME(int ii)
        {
            string result;
            // Dividing as double makes 27 give 1.04 and fail this test; integer division would
            // give 1 and let 27 through as one character.
            if (Convert.ToDouble(ii) / 26 <= 1.0)
            {
                result = ((char)((ii) + 64)).ToString();
            }
            else if (ii % 26 == 0)
            {
                // For 52, ii/26 is 2, and adding 63 instead of 64 steps back one letter, so the
                // result reads "AZ" rather than "BZ".
                result = ((char)((ii / 26) + 63)).ToString() + "Z";
            }
            else
            {
                result = ((char)((ii / 26) + 64)).ToString() + ((char)((ii % 26) + 64)).ToString();
            }

            return result;
        }

        /// <summary>
        /// sender is dereferenced as a BackgroundWorker throughout, so it must be one; the unit
        /// strings come back by ref from the read step and feed the later steps.
        /// </summary>
        public void ReadPCF(string sOURCE_VER, bool chkCutOff, bool chkCutOff2, string cutoffSize, object sender)
        {
            int CURRENT_COMPONENT_INDEX = 0;
            string UNITS_BORE = "";
            string UNITS_CO_ORDS = "";
            string UNITS_WEIGHT = "";
            // Reads the source into the component tables and sets CURRENT_COMPONENT_INDEX and the
            // three unit strings that the fill step below uses.
            SaveTextFileToDB_PCF(ref CURRENT_COMPONENT_INDEX, ref UNITS_BORE, ref UNITS_CO_ORDS, ref UNITS_WEIGHT, sender);
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            config_SGen.UNITS_PCF_BORE = UNITS_BORE;
            config_SGen.UNITS_PCF_CO_ORDS = UNITS_CO_ORDS;
            config_SGen.UNITS_PCF_WEIGHT = UNITS_WEIGHT;
            ShowProgress(30, sender);
            // Duplicate removal runs only when more than one reference file was loaded.
            if (REF_FILES_TBLs.Count > 1)
            {
                DeleteDuplicateComponets();
            }

            ShowProgress(35, sender);
            TableFill_PCF_ELEMENTS(sOURCE_VER, ref CURRENT_COMPONENT_INDEX, UNITS_BORE, UNITS_CO_ORDS, UNITS_WEIGHT, sender);
            ShowProgress(50, sender);
            // Here cancellation is read from SGenStatus being CANC_DONE, not from the worker flag.
            if (SGenStatus == SGenStatuses.CANC_DONE)
            {
                return;
            }

            TableFill_CII_ELEMENTS_Elements_Merge(sender);
            BackgroundWorker frm9 = sender as BackgroundWorker;
            // Progress is set and the same value is reported, with Status passed on unchanged.
            int grp9 = (Progress = 80);
            frm9.ReportProgress(grp9, Status);
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            if (config_SGen.CHKSPLITEL.ToBool())
            {
                TableUpdate_to_Split_Element(UNITS_CO_ORDS, config_SGen.SPLITEL);
            }

            TableFill_ELEMENTS_NEWSEGMENTS(sender);
            TableUpdate_EL_BENDAUX_AtBendNode();
            BackgroundWorker frm18 = sender as BackgroundWorker;
            int grp18 = (Progress = 85);
            frm18.ReportProgress(grp18, Status);
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            // The vent/drain cutoff is switched by config_SGen.CHKCUTOFF and always uses the fixed
            // size "2".
            if (Convert.ToBoolean(config_SGen.CHKCUTOFF))
            {
                BackgroundWorker frm20 = sender as BackgroundWorker;
                int grp20 = (Progress = 87);
                frm20.ReportProgress(grp20, Status = "Cutting off Vent/Drain ...");
                if ((sender as BackgroundWorker).CancellationPending)
                {
                    return;
                }

                Segments_Cutoff("2".PSize());
            }

            // Switched by config_SGen.CHKCUTOFF2; the size limit comes from
            // config_SGen.CMBCUTOFFSIZE.
            if (Convert.ToBoolean(config_SGen.CHKCUTOFF2))
            {
                BackgroundWorker frm25 = sender as BackgroundWorker;
                int grp25 = (Progress = 90);
                frm25.ReportProgress(grp25, Status = "Cutting off small lines ...");
                if ((sender as BackgroundWorker).CancellationPending)
                {
                    return;
                }

                Segments_Cutoff2(config_SGen.CMBCUTOFFSIZE.PSize());
            }

            Apply_Support_Mapping_Table(UNITS_CO_ORDS);
            BackgroundWorker frm29 = sender as BackgroundWorker;
            int grp29 = (Progress = 92);
            frm29.ReportProgress(grp29, Status = "Adding dummies ...");
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            Process_For_Dummy_Support_Addition();
            BackgroundWorker frm30 = sender as BackgroundWorker;
            int grp30 = (Progress = 95);
            frm30.ReportProgress(grp30, Status = "Finding start nodes of each segment ...");
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            TableUpdate_CII_COORDS_COOR_REF_PRINT(SGenRunModes.SGen_8);
            BackgroundWorker frm31 = sender as BackgroundWorker;
            int grp31 = (Progress = 97);
            frm31.ReportProgress(grp31, Status = "Node numbering ...");
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            string ERR_MSG = "";
            // A non-empty ERR_MSG ends the run with ErrMsg set, so neither the rigid table nor the
            // flange-face restraint update below is done.
            Segments_NewNodeNumbers(ref ERR_MSG);
            if (ERR_MSG != "")
            {
                ErrMsg = ERR_MSG;
                return;
            }

            BackgroundWorker frm32 = sender as BackgroundWorker;
            int grp32 = (Progress = 97);
            frm32.ReportProgress(grp32, Status = "Preparing rigid body table ...");
            if ((sender as BackgroundWorker).CancellationPending)
            {
                return;
            }

            // The rigid table must be filled first, because the next call reads
            // CII_RIGID_TBLs.RIGI_REF_NODE to find flange face nodes.
            TableFill_PCF_ELEMENTS_RIGID(sOURCE_VER, UNITS_WEIGHT);
            TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace(UNITS_CO_ORDS);
        }

        public void TableUpdate_PCF_CII_REF_REST_TBL_AtFlangeFace(string uNITS_CO_ORDS)
        {
            // Collects every node used as an element end or as a non-zero bend node; Union also
            // removes repeats.
            List<int> nODEsAll = CII_EL_TBLs.Select((CII_EL_TBL r) => r.EL_FROM).Union(CII_EL_TBLs.Select((CII_EL_TBL r) => r.EL_TO)).Union(CII_BEND_TBLs.Where((CII_BEND_TBL r) => r.BEND_NODE1 != 0).Select((CII_BEND_TBL r) => r.BEND_NODE1))
                .Union(CII_BEND_TBLs.Where((CII_BEND_TBL r) => r.BEND_NODE2 != 0).Select((CII_BEND_TBL r) => r.BEND_NODE2))
                .Union(CII_BEND_TBLs.Where((CII_BEND_TBL r) => r.BEND_NODE3 != 0).Select((CII_BEND_TBL r) => r.BEND_NODE3))
                .ToList();
            // Rigid rows with a zero reference node are skipped.
            IEnumerable<int> nODEsFLFace = CII_RIGID_TBLs.Where((CII_RIGID_TBL r) => r.RIGI_REF_NODE != 0).Select((CII_RIGID_TBL r) => r.RIGI_REF_NODE).Distinct();
            // Only restraints at a flange face node (an element or bend node that is a rigid's
            // RIGI_REF_NODE) are taken. The list is copied with ToList before the loop, which
            // rewrites REST_NODE.
            var source = from r1 in REF_REST_TBLs.Where((REF_REST_TBL r1) => nODEsAll.Contains(r1.REST_NODE) && nODEsFLFace.Contains(r1.REST_NODE))
                join r2 in CII_COOR_TBLs on r1.REST_NODE equals r2.COOR_NODE
                select new { REST_TBL = r1, r1.REST_NODE, k1 = r2.COOR_X, k2 = r2.COOR_Y, k3 = r2.COOR_Z };
            // Restraints whose node has no row in CII_COOR_TBLs drop out of the join and are left
            // untouched.
            foreach (var r1l in source.ToList())
            {
                // A candidate is a node added after the fill (above Node_CTB_Begin_At) within 1.1
                // times its own size / 2 of the restraint.
                IEnumerable<CII_COOR_TBL> source2 = CII_COOR_TBLs.Where((CII_COOR_TBL r2) => r2.COOR_NODE > Node_CTB_Begin_At && r2.COOR_NODE != r1l.REST_NODE && HelixToolkit.Wpf.Point3DExtensions.DistanceTo(new Point3D(r1l.k1, r1l.k2, r1l.k3), new Point3D(r2.COOR_X, r2.COOR_Y, r2.COOR_Z)) <= 1.1 * r2.COOR_REF_PSIZEN / 2);
                // With no candidate in range, the restraint stays on its flange face node.
                if (source2.Count() <= 0)
                {
                    continue;
                }

                // The nearest candidate wins: with COOR_REF_PSIZEN 200 the radius is 1.1 * 200 / 2
                // = 110, so nodes 50 and 90 away both qualify and the one 50 away is taken.
                CII_COOR_TBL cII_COOR_TBL = source2.OrderBy((CII_COOR_TBL r2) => HelixToolkit.Wpf.Point3DExtensions.DistanceTo(new Point3D(r1l.k1, r1l.k2, r1l.k3), new Point3D(r2.COOR_X, r2.COOR_Y, r2.COOR_Z))).First();
                r1l.REST_TBL.REST_NODE = cII_COOR_TBL.COOR_NODE;
                // Of the elements touching the new node, the one with the largest EL_OD is chosen,
                // with ties going to the smallest absolute EL_REF_VY, the flattest one.
                CII_EL_TBL cII_EL_TBL = CII_EL_TBLs.Where((CII_EL_TBL r) => r.EL_FROM == cII_COOR_TBL.COOR_NODE || r.EL_TO == cII_COOR_TBL.COOR_NODE).OrderByDescending((CII_EL_TBL r) => r.EL_OD)
                    .ThenBy((CII_EL_TBL r) => Math.Abs(r.EL_REF_VY))
                    .FirstOrDefault();
                // With no such element, the restraint keeps its new node, but its size and
                // direction stay as they were.
                if (cII_EL_TBL != null)
                {
                    // Y is dropped to keep only the horizontal part, so (3, 5, 4) becomes (0.6, 0,
                    // 0.8) after normalizing; a vertical element leaves a zero vector, which is
                    // stored without normalizing.
                    Vector3D vector3D = new Vector3D(cII_EL_TBL.EL_REF_VX, 0.0, cII_EL_TBL.EL_REF_VZ);
                    if (vector3D.Length > 0.0)
                    {
                        vector3D.Normalize();
                    }

                    r1l.REST_TBL.REST_R_PSIZE = cII_EL_TBL.EL_REF_PSIZE;
                    r1l.REST_TBL.REST_VHH = vector3D;
                }
            }
        }
    }
}

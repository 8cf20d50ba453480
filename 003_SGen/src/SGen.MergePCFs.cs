/*
 * Merges a second SGen model into this one. The incoming model's IDs and node numbers are shifted
 * by a fixed offset, its tables are appended, and then the segment merge, renumbering, tee
 * connection, volume and sort steps are run again over the combined data. ResetIDsNodesforSGen_3D2
 * must run on the incoming instance before its rows are appended, because the same row objects end
 * up in both models. The file also rebuilds restraint note rows from CII restraint and hanger
 * tags. It exposes config-backed settings with fixed fallbacks, plus derived flags and a bend-node
 * list that is cached until Reset clears it.
 */
using RalleTro.Extensions;
using RalleTro.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace S_Gen
{
    public partial class SGen
    {
        /// <summary>
        /// Shifts this instance's identifiers in place by numAdd, table by table. Fields that act
        /// as optional references (aux pointers, secondary nodes, connecting nodes) are shifted
        /// only when nonzero, so zero keeps meaning "none". For example, with numAdd 1000000,
        /// EL_BENDAUX 0 stays 0 and 12 becomes 1000012.
        /// </summary>
        public void ResetIDsNodesforSGen_3D2(int numAdd)
        {
            foreach (var item in VBoxes)
            {
                item.EL_ID = numAdd + item.EL_ID;
            }
            foreach (var item in CII_EL_TBLs)
            {
                item.EL_ID += numAdd;
                item.EL_FROM += numAdd;
                item.EL_TO += numAdd;

                // Sign-aware shift: a positive component number grows by numAdd, while zero or a
                // negative one is decreased, so the sign is kept and the magnitude grows. With
                // numAdd 1000000, -5 becomes -1000005 and 0 becomes -1000000.
                if (item.EL_REF_COMP_NO > 0)
                    item.EL_REF_COMP_NO += numAdd;
                else
                    item.EL_REF_COMP_NO -= numAdd;

                if (item.EL_ALLOWAUX != 0) item.EL_ALLOWAUX += numAdd;
                if (item.EL_BENDAUX != 0) item.EL_BENDAUX += numAdd;
                if (item.EL_DISAUX != 0) item.EL_DISAUX += numAdd;
                if (item.EL_EJAUX != 0) item.EL_EJAUX += numAdd;
                if (item.EL_EQNLAUX != 0) item.EL_EQNLAUX += numAdd;
                if (item.EL_FLGAUX != 0) item.EL_FLGAUX += numAdd;
                if (item.EL_FORAUX != 0) item.EL_FORAUX += numAdd;
                if (item.EL_INTERSAUX != 0) item.EL_INTERSAUX += numAdd;
                if (item.EL_NNAMEAUX != 0) item.EL_NNAMEAUX += numAdd;
                if (item.EL_NOZZAUX != 0) item.EL_NOZZAUX += numAdd;
                if (item.EL_OFFAUX != 0) item.EL_OFFAUX += numAdd;
                if (item.EL_RBAUX != 0) item.EL_RBAUX += numAdd;
                if (item.EL_REDAUX != 0) item.EL_REDAUX += numAdd;
                if (item.EL_RESAUX != 0) item.EL_RESAUX += numAdd;
                if (item.EL_UNIAUX != 0) item.EL_UNIAUX += numAdd;
                if (item.EL_WINAUX != 0) item.EL_WINAUX += numAdd;

                // The segment reference is shifted unconditionally, unlike the aux fields above,
                // so a zero here also moves to numAdd.
                item.EL_REF_SEGNO += numAdd;
            }

            foreach (var item in CII_BEND_TBLs)
            {
                item.BEND_ID += numAdd;
                item.BEND_REF_NODE += numAdd;

                if (item.BEND_NODE1 != 0) item.BEND_NODE1 += numAdd;
                if (item.BEND_NODE2 != 0) item.BEND_NODE2 += numAdd;
                if (item.BEND_NODE3 != 0) item.BEND_NODE3 += numAdd;
            }
            foreach (var item in CII_RIGID_TBLs)
            {
                item.RIGI_ID += numAdd;

                if (item.RIGI_REF_NODE != 0) item.RIGI_REF_NODE += numAdd;

                // Same sign-keeping rule as the element component number: positive values go up
                // and zero or negative values go down.
                if (item.RIGI_REF_COMP_NO > 0) item.RIGI_REF_COMP_NO += numAdd;
                else item.RIGI_REF_COMP_NO -= numAdd;
            }
            foreach (var item in REF_REST_TBLs)
            {
                item.REST_REF_ID += numAdd;
                item.REST_NODE += numAdd;

                // Both restraint component numbers follow the same sign-keeping shift.
                if (item.REST_MCOMP_NO > 0) item.REST_MCOMP_NO += numAdd;
                else item.REST_MCOMP_NO -= numAdd;

                if (item.REST_CCOMP_NO > 0) item.REST_CCOMP_NO += numAdd;
                else item.REST_CCOMP_NO -= numAdd;
            }

            foreach (var item in CII_REST_TBLs)
            {
                item.REST_ID += numAdd;
                item.REST_NODE += numAdd;

                if (item.REST_CNODE != 0) item.REST_CNODE += numAdd;
            }

            foreach (var item in CII_SIFS_TBLs)
            {
                item.SIFS_ID += numAdd;
                item.SIFS_REF_NODE += numAdd;
            }

            foreach (var item in CII_COOR_TBLs)
            {
                item.COOR_NODE += numAdd;
            }

            foreach (var item in REF_SEGM_TBLs)
            {
                item.SEGM_ID += numAdd;
                item.SEGM_SNODE += numAdd;
                item.SEGM_ENODE += numAdd;

                // SEGM_MEMO holds dash-separated numbers. Each piece returned by Split2 is parsed
                // with ToInt32, shifted and rejoined. The result is wrapped in a leading and
                // trailing dash, a different layout from the PCF segment memo further down. If
                // Split2 yields "3" and "7", the result is "-1000003-1000007-".
                item.SEGM_MEMO = "-" + String.Join("-", item.SEGM_MEMO.Split2("-").Select(r => r.ToInt32() + numAdd)) + "-";
            }

            foreach (var item in CII_REDU_TBLs)
            {
                item.REDU_ID += numAdd;
            }

            foreach (var item in REF_NODENAME_TBLs)
            {
                item.NNAM_ID += numAdd;
                item.NNAM_NODE += numAdd;
                item.NNAM_NODE_ORG = numAdd;
            }

            foreach (var item in CII_NOZZ_TBLs)
            {
                item.NOZZ_ID += numAdd;
                item.NOZZ_NODE += numAdd;
                if (item.NOZZ_CNODE != 0) item.NOZZ_CNODE += numAdd;
            }
            foreach (var item in CII_ALLO_TBLs)
            {
                item.ALLO_ID += numAdd;
            }
            foreach (var item in CII_DISP_TBLs)
            {
                item.DISP_ID += numAdd;
                item.DISP_NODE += numAdd;
            }
            foreach (var item in CII_EXPJT_TBLs)
            {
                item.EXPJ_ID += numAdd;
            }
            foreach (var item in CII_EQNL_TBLs)
            {
                item.EQNL_ID += numAdd;
                item.EQNL_NODE += numAdd;
            }
            foreach (var item in CII_FLAN_TBLs)
            {
                item.FLAN_ID += numAdd;
                item.FLAN_NODE += numAdd;
            }
            foreach (var item in CII_FORC_TBLs)
            {
                item.FORC_ID += numAdd;
                item.FORC_NODE += numAdd;
            }
            foreach (var item in CII_OFFS_TBLs)
            {
                item.OFFS_ID += numAdd;
            }
            foreach (var item in CII_UNIF_TBLs)
            {
                item.UNIF_ID += numAdd;
            }
            foreach (var item in CII_WIND_TBLs)
            {
                item.WIND_ID += numAdd;
            }
            foreach (var item in PCF_EL_TBLs)
            {
                item.EL_ID += numAdd;
                item.EL_FROM += numAdd;
                item.EL_TO += numAdd;

                if (item.EL_ALLOWAUX != 0) item.EL_ALLOWAUX += numAdd;
                if (item.EL_BENDAUX != 0) item.EL_BENDAUX += numAdd;
                if (item.EL_DISAUX != 0) item.EL_DISAUX += numAdd;
                if (item.EL_EJAUX != 0) item.EL_EJAUX += numAdd;
                if (item.EL_EQNLAUX != 0) item.EL_EQNLAUX += numAdd;
                if (item.EL_FLGAUX != 0) item.EL_FLGAUX += numAdd;
                if (item.EL_FORAUX != 0) item.EL_FORAUX += numAdd;
                if (item.EL_INTERSAUX != 0) item.EL_INTERSAUX += numAdd;
                if (item.EL_NNAMEAUX != 0) item.EL_NNAMEAUX += numAdd;
                if (item.EL_NOZZAUX != 0) item.EL_NOZZAUX += numAdd;
                if (item.EL_OFFAUX != 0) item.EL_OFFAUX += numAdd;
                if (item.EL_RBAUX != 0) item.EL_RBAUX += numAdd;
                if (item.EL_REDAUX != 0) item.EL_REDAUX += numAdd;
                if (item.EL_RESAUX != 0) item.EL_RESAUX += numAdd;
                if (item.EL_UNIAUX != 0) item.EL_UNIAUX += numAdd;
                if (item.EL_WINAUX != 0) item.EL_WINAUX += numAdd;

                item.EL_REF_SEGNO += numAdd;
            }

            foreach (var item in PCF_COOR_TBLs)
            {
                item.COOR_NODE += numAdd;
            }
            foreach (var item in PCF_BEND_TBLs)
            {
                item.BEND_ID += numAdd;
                item.BEND_REF_NODE += numAdd;

                if (item.BEND_NODE1 != 0) item.BEND_NODE1 += numAdd;
                if (item.BEND_NODE2 != 0) item.BEND_NODE2 += numAdd;
                if (item.BEND_NODE3 != 0) item.BEND_NODE3 += numAdd;
            }
            foreach (var item in PCF_RIGID_TBLs)
            {
                item.RIGI_ID += numAdd;
                item.RIGI_REF_NODE += numAdd;
            }
            foreach (var item in PCF_SEGM_TBLs)
            {
                item.SEGM_ID += numAdd;
                item.SEGM_SNODE += numAdd;
                item.SEGM_ENODE += numAdd;

                // Elements are updated through the index because the list holds values that a
                // foreach variable could not write back.
                for (int i = 0; i < item.SEGM_ELIDs.Count; i++)
                    item.SEGM_ELIDs[i] += numAdd;

                // Here the shifted numbers are rejoined without outer dashes, so "3-7" becomes
                // "1000003-1000007" for numAdd 1000000.
                item.SEGM_MEMO = String.Join("-", item.SEGM_MEMO.Split2("-").Select(r => r.ToInt32() + numAdd));
            }
            foreach (var item in CII_HGRD_TBLs)
            {
                item.HGRD_NODE += numAdd;
                if (item.HGRD_CNODE != 0) item.HGRD_CNODE += numAdd;
            }
        }
        /// <summary>
        /// Appends every table of sGen_3D2 to this model and rebuilds the segment data; sGen_3D2 is
        /// changed in place along the way.
        /// </summary>
        public void MergePCFs(SGen sGen_3D2)
        {
            // The offset keeps incoming numbers apart from this model's own only while this
            // model's IDs and nodes stay below it.
            int addNumber = 1000000;
            // Must precede the AddRange calls. The rows are class instances, since they are
            // modified through foreach variables, so the appended lists reference the same shifted
            // objects.
            sGen_3D2.ResetIDsNodesforSGen_3D2(addNumber);

            VBoxes.AddRange(sGen_3D2.VBoxes);

            CII_EL_TBLs.AddRange(sGen_3D2.CII_EL_TBLs);
            CII_BEND_TBLs.AddRange(sGen_3D2.CII_BEND_TBLs);
            CII_RIGID_TBLs.AddRange(sGen_3D2.CII_RIGID_TBLs);
            REF_SEGM_TBLs.AddRange(sGen_3D2.REF_SEGM_TBLs);
            REF_NODENAME_TBLs.AddRange(sGen_3D2.REF_NODENAME_TBLs);
            REF_REST_TBLs.AddRange(sGen_3D2.REF_REST_TBLs);

            CII_REST_TBLs.AddRange(sGen_3D2.CII_REST_TBLs);
            CII_SIFS_TBLs.AddRange(sGen_3D2.CII_SIFS_TBLs);
            CII_COOR_TBLs.AddRange(sGen_3D2.CII_COOR_TBLs);

            CII_REDU_TBLs.AddRange(sGen_3D2.CII_REDU_TBLs);
            CII_NOZZ_TBLs.AddRange(sGen_3D2.CII_NOZZ_TBLs);
            CII_ALLO_TBLs.AddRange(sGen_3D2.CII_ALLO_TBLs);
            CII_DISP_TBLs.AddRange(sGen_3D2.CII_DISP_TBLs);

            CII_EXPJT_TBLs.AddRange(sGen_3D2.CII_EXPJT_TBLs);
            CII_HGRD_TBLs.AddRange(sGen_3D2.CII_HGRD_TBLs);
            CII_EQNL_TBLs.AddRange(sGen_3D2.CII_EQNL_TBLs);
            CII_FLAN_TBLs.AddRange(sGen_3D2.CII_FLAN_TBLs);
            CII_FORC_TBLs.AddRange(sGen_3D2.CII_FORC_TBLs);
            CII_OFFS_TBLs.AddRange(sGen_3D2.CII_OFFS_TBLs);
            CII_UNIF_TBLs.AddRange(sGen_3D2.CII_UNIF_TBLs);
            CII_WIND_TBLs.AddRange(sGen_3D2.CII_WIND_TBLs);

            PCF_EL_TBLs.AddRange(sGen_3D2.PCF_EL_TBLs);
            PCF_COOR_TBLs.AddRange(sGen_3D2.PCF_COOR_TBLs);
            PCF_BEND_TBLs.AddRange(sGen_3D2.PCF_BEND_TBLs);
            PCF_RIGID_TBLs.AddRange(sGen_3D2.PCF_RIGID_TBLs);
            PCF_SEGM_TBLs.AddRange(sGen_3D2.PCF_SEGM_TBLs);

            // Post-merge steps over the combined tables, in this order: segment merge, new node
            // numbers, tee connection, per-segment volume, sort and part reassignment.
            Segments_SEGM_MERGE2();

            string SEGM_MEMO_String = "";
            // The string filled through ref is not read afterwards in this method.
            Segments_NewNodeNumbers(ref SEGM_MEMO_String);

            Segments_SEGM_CONNECT_UTEE();

            // Volume is computed for each segment in ascending SEGM_ID order from the already
            // merged and renumbered data.
            foreach (var item in REF_SEGM_TBLs.OrderBy(r => r.SEGM_ID))
                item.SEGM_VOL = Return_SEGM_VOL(item.SEGM_ID);

            Segments_SEGM_SORT2();

            ReAssignSEGM_PART();
        }

        /// <summary>
        /// Rebuilds REST_NOTE_TBLs from scratch so that each node gets one row. Restraint tags go
        /// into the rigid column and hanger tags into the spring column, with several tags on one
        /// node joined by commas.
        /// </summary>
        public void TableFill_REST_NOTE_TBL_from_CII()
        {
            REST_NOTE_TBLs.Clear();

            var f_rest_Tags = CII_REST_TBLs.Where(r => r.REST_TAG != "").Select(r => new { NODE = r.REST_NODE, TAG = r.REST_TAG });
            foreach (var item in f_rest_Tags)
            {
                var rNote = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == item.NODE);

                string TAG = item.TAG;

                // Removes a bracketed part and joins what lies on either side: "G1 [x] A" gives
                // "G1" + "A" = "G1A".
                if (TAG.InStr("[") > 0 && TAG.InStr("]") > 0)
                {
                    TAG = TAG.Split('[')[0].Trim() + TAG.Split(']')[1].Trim();
                }

                // A tag that was only a bracketed part is now empty and adds nothing.
                if (TAG == "")
                {

                }
                else if (rNote == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL() { REST_NODE = item.NODE, REST_RIGID_TAG = TAG });
                }
                else
                {
                    // The first tag for a node is stored as-is; later ones are appended after a
                    // comma, in the order of CII_REST_TBLs.
                    if (rNote.REST_RIGID_TAG == "") rNote.REST_RIGID_TAG = TAG;
                    else rNote.REST_RIGID_TAG += "," + TAG;
                }
            }

            // Hanger tags are taken as-is, with no bracket stripping. They can land on a row
            // already created by a restraint tag for the same node.
            var f_hgrd_Tags = CII_HGRD_TBLs.Where(r => r.HGRD_TAG != "").Select(r => new { NODE = r.HGRD_NODE, TAG = r.HGRD_TAG });
            foreach (var item in f_hgrd_Tags)
            {
                var rNote = REST_NOTE_TBLs.FirstOrDefault(r => r.REST_NODE == item.NODE);
                var TAG = item.TAG;

                if (rNote == null)
                {
                    REST_NOTE_TBLs.Add(new REST_NOTE_TBL() { REST_NODE = item.NODE, REST_SPRING_TAG = TAG});
                }
                else
                {
                    if (rNote.REST_SPRING_TAG == "") rNote.REST_SPRING_TAG = TAG;
                    else rNote.REST_SPRING_TAG += "," + TAG;
                }
            }

        }
        /// <summary>
        /// Each setting below returns the config value when it is non-empty, otherwise a fixed
        /// default.
        /// </summary>
        public string DFolder_MDB
        {
            get
            {
                if (config_SGen.DFOLDER_MDB != "")
                    return config_SGen.DFOLDER_MDB;
                else
                    return "C:\\Users\\Operator\\Documents";
            }
        }
        public string JOBNO
        {
            get
            {
                if (config_SGen.JOBNO != "")
                    return config_SGen.JOBNO;
                else
                    return "_";
            }
        }
        public string NorthDir
        {
            get
            {
                if (config_SGen.NORTH_DIR != "")
                    return config_SGen.NORTH_DIR;
                else
                    return "-X";
            }
        }
        public double DEFAULT_MU
        {
            get
            {
                if (config_SGen.DEFAULT_MU != "")
                    return config_SGen.DEFAULT_MU.ToDouble();
                else
                    return 0.3;
            }
        }
        public string OUTPUTFILE
        {
            get
            {
                if (config_SGen.OUTPUTFILE != "")
                    return config_SGen.OUTPUTFILE;
                else
                    return "2";
            }
        }
        public bool IsSupportChanged { get; set; }
        public bool IsDummytChanged { get; set; }
        public bool IsElementsAddedorRemoved { get; set; } = false;
        /// <summary>
        /// Unless isJacketPiping already has a value, the result is worked out on every read from
        /// the restraint and element tables. The result is not stored here.
        /// </summary>
        public bool IsJacketPiping
        {
            get
            {
                if (!isJacketPiping.HasValue)
                {
                    // True as soon as any restraint node counts as a jacket anchor; otherwise the
                    // guide check decides.
                    if (CII_REST_TBLs.Where(r => CII_REST_TBL.IsJacketAnchor(r.REST_NODE, CII_REST_TBLs, CII_EL_TBLs, true)).Count() > 0)
                        return true;

                    else if (CII_REST_TBLs.Where(r => CII_REST_TBL.IsJacketGuide(r.REST_NODE, CII_REST_TBLs, CII_EL_TBLs, true)).Count() > 0)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return isJacketPiping.Value;
                }
            }
        }
        /// <summary>
        /// Clears the cached bend-node list so the next BendNodes read rebuilds it from
        /// CII_BEND_TBLs; MergePCFs does not call this.
        /// </summary>
        public void Reset()
        {
            bendNodes = null;
            ISO_ERRWARN_TBLs.Clear();
        }

        /// <summary>
        /// Built on first read from CII_BEND_TBLs and kept until Reset. It lists each bend's
        /// reference node and its nonzero extra nodes, so the same node can appear more than once.
        /// </summary>
        public List<int> BendNodes
        {
            get
            {
                if (bendNodes == null)
                {
                    bendNodes = new List<int>();
                    foreach (var item in CII_BEND_TBLs)
                    {
                        bendNodes.Add(item.BEND_REF_NODE);
                        if (item.BEND_NODE1 != 0) bendNodes.Add(item.BEND_NODE1);
                        if (item.BEND_NODE2 != 0) bendNodes.Add(item.BEND_NODE2);
                        if (item.BEND_NODE3 != 0) bendNodes.Add(item.BEND_NODE3);
                    }
                }
                return bendNodes;
            }
        }

        public bool IsAllMatchingPDFAvailable
        {
            get
            {
                // For types other than SPDF, the result is true when every non-equipment file has
                // a sketch path. With no non-equipment files both counts are 0, so it is also
                // true.
                if (config_SGen.FILE_TYPE != "SPDF")
                {
                    int numInData = REF_FILES_TBLs.Where(r => !r.IsEquipment).Count();
                    int numExits = REF_FILES_TBLs.Where(r => !r.IsEquipment && r.SKETCH_CURRENT_PATH != "").Count();

                    if (numInData == numExits)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // With FILE_TYPE "SPDF" the result is always false.
                    return false;
                }
            }
        }

        /// <summary>
        /// Needs at least one non-equipment file and at least one file of any kind whose extension
        /// is not .SPDF; the two may be different rows.
        /// </summary>
        public bool IsCanCreatesPDFs
        {

            get
            {
                // Path.GetExtension returns an empty string for a name without an extension, so
                // such a file counts as non-SPDF.
                if (REF_FILES_TBLs.Where(r => !r.IsEquipment).Count() > 0
                    && REF_FILES_TBLs.Where(r => Path.GetExtension(r.FILE_NAME).ToUpper() != ".SPDF").Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}

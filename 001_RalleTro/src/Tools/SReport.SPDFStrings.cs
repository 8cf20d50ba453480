/*
 * Builds one text export for a single file id from the report's in-memory tables. It writes a
 * CONFIG block, then one "****" headed section per table, closed by "****END", with each row's
 * values joined by ';'. It first collects the file's element ids, node ids, restraint nodes and
 * hanger nodes, and these sets then decide which rows of every later table are written, so they
 * must be complete before the sections that read them. Results go back through ref parameters: the
 * joined text, spring/nozzle/expansion-joint flags, continued nodes, engineering tag numbers and
 * the node list used.
 */
using RalleTro.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RalleTro.Tools
{
    public partial class SReport
    {
        public void ReturnStringfromTableforSPDF(int fILE_ID, bool isCaptain, S_GenM.SGenM sGenM, List<int> nODES_Continued_All, List<int> cNODES_Continued_All, ref string strData, ref bool isSpring, ref bool isNozzle, ref bool isEJoint, ref string nODES_Continued_Str, ref string eNG_TAGNOs, ref List<int> nodes_valid)
        {
            List<int> nODES_Continued = new List<int>();

            // Fills nODES_Continued for this file from the two "continued" lists; the result is
            // used for the comma string below and to pick extra bends in the bend section.
            Return_Nodes_Continued_For_A_File(nODES_Continued_All, cNODES_Continued_All, fILE_ID, sGenM, ref nODES_Continued);

            // For example, continued nodes 5 and 10 give "5,10"; an empty result gives an empty
            // string rather than leaving the caller's value.
            if (nODES_Continued.Count > 0) nODES_Continued_Str = string.Join(",", nODES_Continued.ToArray()); else nODES_Continued_Str = "";
            List<string> printContent = new List<string>();
            // The three flags are reset here so a caller's earlier values never survive; each is
            // set again further down from the selected rows.
            isSpring = false; isNozzle = false; isEJoint = false;
            string temp;
            string fieldsStr = "";

            //alberta first line
            printContent.Add("****CONFIG");
            // The CONFIG row is a run of KEY||value pairs separated by ';'; the last pair
            // (STUNITS) has no trailing separator.
            temp = "FORMAT||V1.10;";
            //Alberta second line
            temp = temp + $";JOBNAME||{this.JOBNAME};";
            temp += $"JOBNAME2||{this.JOBNAME2};";
            temp += $"LENUNITS||{this.COOR_UNIT_L};";
            temp += $"FUNITS2||{this.FUNITS2};";
            temp += $"DISPLAYOPT||{this.DisplayOpt};";
            temp += $"PUNITS||{this.PUNITS};";
            temp += $"TUNITS||{this.TUNITS};";
            temp += $"STUNITS||{this.STUNITS}";
            printContent.Add(temp);

            printContent.Add("****CII_EL_TBL");
            // KeyValues supplies the column order as a ';' separated list of names, and each name
            // must be a public field of CII_EL_TBL because the row loop reads it with GetField.
            fieldsStr = CII_EL_TBL.KeyValues;
            var fields = fieldsStr.Split(';').ToList();
            // Elements belong to the file when EL_REF_FID equals the file id; elements with
            // EL_REF_FID -1 are handled separately below as shared ("skinny") elements.
            List<int> eL_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_ID).ToList();
            // The node set is every from and to node of the file's elements, without duplicates;
            // later steps append bend, restraint and element nodes to it.
            List<int> nODES = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_FROM).Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_TO)).ToList().Distinct().ToList();
            // Rigid aux ids are taken from every element of the file, zeros included, and later
            // select rows of CII_RIGID_TBL by RIGI_ID.
            List<int> rBAUXs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_RBAUX).ToList(); //skinny rigids
            List<int> bEND_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_BENDAUX).ToList(); //skinny bends
            List<int> rEDU_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_REDAUX > 0).Select(r => r.EL_REDAUX).ToList(); //skinny redus
            // The to-node of each bend element; elements starting at these nodes and coordinates
            // at these nodes are added even if they are not in the file's own element list.
            List<int> nODEsforBends = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList(); //nodes for bends in skinnies

            // Nozzle nodes are end nodes lying in the file's node set, plus any file node touched
            // by an element with EL_REF_FID -1; they are used only to pick restraint notes.
            List<int> nODEsNozzles = EndNodes.Where(r => nODES.Contains(r)).Union(
                 CII_EL_TBLs.Where(r => r.EL_REF_FID == -1 && nODES.Contains(r.EL_FROM)).Select(r=>r.EL_FROM)).Union(
                 CII_EL_TBLs.Where(r => r.EL_REF_FID == -1 && nODES.Contains(r.EL_TO)).Select(r=>r.EL_TO)).ToList();
      
            //add bends internal nodes
            foreach (var bend in CII_BEND_TBLs.Where(r => nODES.Contains(r.BEND_REF_NODE)))
            {
                // A bend's internal node ids are added only when positive, so a zero node field
                // means no node there.
                if (bend.BEND_NODE1 > 0) nODES.Add(bend.BEND_NODE1);
                if (bend.BEND_NODE2 > 0) nODES.Add(bend.BEND_NODE2);
                if (bend.BEND_NODE3 > 0) nODES.Add(bend.BEND_NODE3);
            }

            // Restraint nodes come from joining the file's elements on EL_RESAUX to
            // CII_REST_TBL.REST_ID.
            List<int> nODES_REST = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Join(CII_REST_TBLs, r1 => r1.EL_RESAUX, r2 => r2.REST_ID, (r1, r2) => r2.REST_NODE).Distinct().ToList();
            nODES.AddRange(nODES_REST.ToList().Distinct().ToList());
            nODES.Distinct().ToList();
            List<int> nODES_HANGER;
            //add skinny rigids if exist

            var skinnyRigids = CII_EL_TBLs.Where(r => r.EL_REF_FID == -1).Join(CII_REST_TBLs.Where(r => nODES.Contains(r.REST_NODE)), r1 => r1.EL_RESAUX, r2 => r2.REST_ID, (r1, r2) => new { r1.EL_ID, r1.EL_FROM, r1.EL_TO, r2.REST_NODE });
            if (skinnyRigids.Count() > 0)
            {
                // Matching shared elements join the element list, so their rows, node names, SIFs,
                // displacements and allowables are exported with the file.
                eL_IDs.AddRange(skinnyRigids.Select(r => r.EL_ID).Distinct().ToList().ToList());
                nODES_REST.AddRange(skinnyRigids.Select(r => r.REST_NODE).Distinct().ToList().ToList());
                nODES.AddRange(skinnyRigids.Select(r => r.EL_FROM).Distinct().ToList().ToList());
                nODES.AddRange(skinnyRigids.Select(r => r.EL_TO).Distinct().ToList().ToList());
                nODES.Distinct().ToList();
            }

            

            // Hanger nodes are the L_HANGERS_TBL nodes that fall in the node set, with duplicates
            // kept if a node has several hanger rows.
            nODES_HANGER = L_HANGERS_TBLs.Where(r => nODES.Contains(r.NODE)).Select(r => r.NODE).ToList();
            // To-nodes of elements that belong to other files (neither -1 nor this file id).
            var rs1_2 = CII_EL_TBLs.Where(s => s.EL_REF_FID != -1 && s.EL_REF_FID != fILE_ID).Select(col => col.EL_TO);
            if (rs1_2.Count() > 0)
            {
                // A hanger on such a node is left to the other file, so it is not exported here
                // and does not count towards isSpring.
                nODES_HANGER.RemoveAll(r => rs1_2.ToList().Contains(r));
            }
            if (nODES_HANGER.Count > 0) isSpring = true; else isSpring = false;
            // isNozzle depends only on whether node-name reference rows exist, first on this
            // report and then on sGenM; a null sGenM falls through to false.
            if (REF_NODENAME_TBLs.Count() > 0)
            {
                isNozzle = true;
            }
            else
            {
                if (sGenM != null && sGenM.REF_NODENAME_TBLs.Count() > 0)
                {
                    isNozzle = true;
                }
                else
                {
                    isNozzle = false;
                }
            }

            // Rows are the collected elements plus any element starting at a bend element's
            // to-node, ordered by EL_ID. The query is enumerated twice, once for output and once
            // for the expansion-joint check.
            IOrderedEnumerable<CII_EL_TBL> CII_EL_TBLs_sub = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) || nODEsforBends.Contains(r.EL_FROM)).OrderBy(r => r.EL_ID);
            //add elements
            foreach (var item in CII_EL_TBLs_sub)
            {
                temp = "";
                foreach (string f in fields)
                {
                    // fi is null when a KeyValues name is not a public field, and GetValue then
                    // throws; a null field value writes an empty column.
                    System.Reflection.FieldInfo fi = typeof(CII_EL_TBL).GetField(f);
                    temp += fi.GetValue(item)?.ToString() + ";";
                }
                // Cuts the row to Length - 1 characters, dropping the separator added after the
                // last column.
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
                // Adding each exported element's to-node here makes sure the coordinate,
                // displacement and CNODE sections below cover the extra elements too.
                if (!nODES.Contains(item.EL_TO)) nODES.Add(item.EL_TO);
            }
            // isEJoint is true when any exported element has a positive expansion-joint aux.
            if (CII_EL_TBLs_sub.Where(r => r.EL_EJAUX > 0).Count() > 0) isEJoint = true; else isEJoint = false;

            printContent.Add("****CII_COOR_TBL");
            // VHX and VHZ are not fields of CII_COOR_TBL; the loop below builds them from the
            // COOR_VH vector instead of reading them by reflection.
            fieldsStr = "COOR_NODE;COOR_X;COOR_Y;COOR_Z;COOR_FID;COOR_REF_PSIZEN;COOR_UNIT_L;VHX;VHZ";
            fields = fieldsStr.Split(';').ToList();
            //add coords
            var CII_COOR_TBLs_filtered = CII_COOR_TBLs.Where(r => nODES.Contains(r.COOR_NODE) || nODEsforBends.Contains(r.COOR_NODE));
            foreach (var item in CII_COOR_TBLs_filtered)
            {
                temp = "";
                foreach (string f in fields)
                {
                    if (f == "VHX")
                    {
                        // Formatted to three decimals, so an X of 1.5 is written as 1.500.
                        temp += item.COOR_VH.X.ToString("0.000") + ";";
                    }
                    else if (f == "VHZ")
                    {
                        temp += item.COOR_VH.Z.ToString("0.000") + ";";
                    }
                    else
                    {
                        System.Reflection.FieldInfo fi = typeof(CII_COOR_TBL).GetField(f);
                        temp += fi.GetValue(item)?.ToString() + ";";
                    }
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }
            printContent.Add("****CII_BEND_TBL");
            fieldsStr = "BEND_ID;BEND_R;BEND_TYPE;BEND_ANG1;BEND_NODE1;BEND_ANG2;BEND_NODE2;BEND_ANG2;BEND_NODE2;BEND_REF_NODE;BEND_DEG;BEND_UNIT_L";
            fields = fieldsStr.Split(';').ToList();
            // Bends are picked either by the file's bend aux ids or by a reference node that is
            // one of the file's continued nodes.
            var CII_BEND_TBLs_filtered = CII_BEND_TBLs.Where(r => bEND_IDs.Contains(r.BEND_ID) || nODES_Continued.Contains(r.BEND_REF_NODE)).Distinct();
            //add bends
            foreach (var item in CII_BEND_TBLs_filtered)
            {
                temp = "";
                foreach (string f in fields)
                {
                    System.Reflection.FieldInfo fi = typeof(CII_BEND_TBL).GetField(f);
                    temp += fi.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****CII_REDU_TBL");
            fieldsStr = CII_REDU_TBL.KeyValues;
            fields = fieldsStr.Split(';').ToList();

            //add redus
            foreach (var item in CII_REDU_TBLs.Where(r => rEDU_IDs.Contains(r.REDU_ID)))
            {
                temp = "";

                foreach (string f in fields)
                {
                    // Each name is tried as a field first and then as a property; a name that is
                    // neither makes prop2 null and the call throws.
                    var prop = typeof(CII_REDU_TBL).GetField(f);
                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(CII_REDU_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }

                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }
            printContent.Add("****CII_REST_TBL");
            fieldsStr = CII_REST_TBL.KeyValues;
            fields = fieldsStr.Split(';').ToList();
            //add restraints
            foreach (var item in CII_REST_TBLs.Where(r => nODES_REST.Contains(r.REST_NODE)))
            {
                temp = "";
                foreach (string f in fields)
                {
                    System.Reflection.FieldInfo fi = typeof(CII_REST_TBL).GetField(f);
                    temp += fi.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }
            printContent.Add("****CII_RIGID_TBL");
            fieldsStr = "RIGI_ID;RIGI_WGT;RIGI_REF_TAG;RIGI_REF_CONN;RIGI_REF_PSIZE;RIGI_REF_RATI;RIGI_REF_NODE;RIGI_UNIT_L;RIGI_UNIT_WEIGHT;RIGI_ENG_TAGNO";
            fields = fieldsStr.Split(';').ToList();
            //add skinny rigids
            foreach (var item in CII_RIGID_TBLs.Where(r => rBAUXs.Contains(r.RIGI_ID)))
            {
                temp = "";
                foreach (string f in fields)
                {
                    var prop = typeof(CII_RIGID_TBL).GetField(f);
                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(CII_RIGID_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }

                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****LOADS_TBL");
            fieldsStr = LOADS_TBL.KeyValues;
            List<string> fieldNames_LOADS_TBL = fieldsStr.Split(';').ToList();

            //add loads
            foreach (var item in LOADS_TBLs.Where(r => r.IsValid && (nODES_REST.Contains(r.NODE) || nODES_HANGER.Contains(r.NODE))))
            {
                temp = "";
                foreach (string f in fieldNames_LOADS_TBL)
                {
                    var prop = typeof(LOADS_TBL).GetProperty(f);
                    temp += prop.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }


            printContent.Add("****LOADS_USER_TBL");
            fieldsStr = LOADS_USER_TBL.KeyValues;
            fieldNames_LOADS_TBL = fieldsStr.Split(';').ToList();
            //add user loads
            foreach (var item in LOADS_USER_TBLs.Where(r => (nODES_REST.Contains(r.NODE) || nODES_HANGER.Contains(r.NODE)) && r.IsUserLoads))
            {
                temp = "";
                foreach (string f in fieldNames_LOADS_TBL)
                {
                    var prop = typeof(LOADS_USER_TBL).GetProperty(f);
                    temp += prop.GetValue(item)?.ToString() + ";";

                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****DISPLACEMENTS_TBL");
            fieldsStr = DISPLACEMENTS_TBL.KeyValues;
            fieldNames_LOADS_TBL = fieldsStr.Split(';').ToList();
            //disp
            foreach (var item in DISPLACEMENTS_TBLs.Where(r => nODES.Contains(r.NODE)))
            {
                temp = "";
                foreach (string f in fieldNames_LOADS_TBL)
                {
                    System.Reflection.PropertyInfo fi = typeof(DISPLACEMENTS_TBL).GetProperty(f);
                    temp += fi.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****CNODE_TBL");
            fieldsStr = CNODE_TBL.KeyValues;
            fields = fieldsStr.Split(';').ToList();
            // A CNODE row is written when either its node or its connected node is in the set.
            foreach (var item in CNODE_TBLs.Where(r => nODES.Contains(r.NODE) || nODES.Contains(r.CNODE)))
            {
                temp = "";
                foreach (string f in fields)
                {
                    System.Reflection.FieldInfo fi = typeof(CNODE_TBL).GetField(f);
                    temp += fi.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****L_HANGERS_TBL");
            fieldsStr = L_HANGERS_TBL.KeyValues;
            fields = fieldsStr.Split(';').ToList();
            // Only hangers that survived the removal of other files' nodes are written.
            foreach (var item in L_HANGERS_TBLs.Where(r => nODES_HANGER.Contains(r.NODE)))
            {
                temp = "";
                foreach (string f in fields)
                {
                    var prop = typeof(L_HANGERS_TBL).GetField(f);
                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(L_HANGERS_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }



                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****CII_NODENAME_TBL");

            // Node-name rows are reached through each collected element's non-zero EL_NNAMEAUX.
            var eL_NNAMEAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_NNAMEAUX != 0).Select(r => r.EL_NNAMEAUX).ToList();
            fieldsStr = "NNAM_ID;NNAM_NODE_FROM;NNAM_NODE_TO;NNAM_FROM;NNAM_TO";
            var fields2 = fieldsStr.Split2(';').ToList();

            foreach (var item in CII_NODENAME_TBLs.Where(r => eL_NNAMEAUXs.Contains(r.NNAM_ID)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(CII_NODENAME_TBL).GetField(f);
                    temp += prop.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }


            printContent.Add("****CII_SIFS_TBL");
            // SIF rows are reached through each collected element's non-zero EL_INTERSAUX.
            System.Collections.Generic.List<int> eL_INTERSAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_INTERSAUX != 0).Select(r => r.EL_INTERSAUX).ToList();
            fieldsStr = "SIFS_ID;SIFS_LN_KEY;SIFS_CONTENTS;SIFS_REF_NODE;SIFS_REF_TYPECODE;SIFS_REF_TYPECODE_SBORE;SIFS_BR_ELID;SIFS_BR_OD;SIFS_BR_PSIZE;SIFS_COMP_NO;SIFS_MULTI_BR;SIFS_RPAD_THK;SIFS_I;SIFS_O";
            fields2 = fieldsStr.Split2(';').ToList();
            foreach (var item in CII_SIFS_TBLs.Where(r => eL_INTERSAUXs.Contains(r.SIFS_ID)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(CII_SIFS_TBL).GetField(f);
                    temp += prop.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****INPUT_UNITS_TBL");
            fieldsStr = "JOBNAME;UPDATE_TIME;NAME;NOMAUTOCONV;LENGTH;LENGTH_CONVF;FORCE;FORCE_CONVF;MASS_DYN;MASS_DYN_CONVF;MOMENT_IN;MOMENT_IN_CONVF;MOMENT_OUT;MOMENT_OUT_CONVF;STRESS;STRESS_CONVF;";
            fieldsStr += "TEMP;TEMP_CONVF;TEMP_OFFSET;TEMP_OFFSET_CONVF;PRESSURE;PRESSURE_CONVF;ELASTIC;ELASTIC_CONVF;PIPE_DENSITY;PIPE_DENSITY_CONVF;INSUL_DENSITY;INSUL_DENSITY_CONVF;";
            fieldsStr += "FLUID_DENSITY;FLUID_DENSITY_CONVF;TRANS_STIFF;TRANS_STIFF_CONVF;ROTAT_STIFF;ROTAT_STIFF_CONVF;UNIFORM_LOAD;UNIFORM_LOAD_CONVF;G_LOAD;G_LOAD_CONVF;WIND_LOAD;WIND_LOAD_CONVF;";
            fieldsStr += "ELEVATION;ELEVATION_CONVF;COMP_LEN;COMP_LEN_CONVF;DIAMETER;DIAMETER_CONVF;WALL_THK;WALL_THK_CONVF";
            fieldNames_LOADS_TBL = fieldsStr.Split2(';').ToList();

            // The units section has exactly one row, read property by property from this report's
            // INPUT_UNITS_TBL instance.
            temp = "";
            foreach (string f in fieldNames_LOADS_TBL)
            {

                var prop = typeof(INPUT_UNITS_TBL).GetProperty(f);
                temp += prop.GetValue(this.INPUT_UNITS_TBL)?.ToString() + ";";
            }

            temp = temp.Left(temp.Length - 1);
            printContent.Add(temp);

            printContent.Add("****CII_DISP_TBL");
            // Imposed displacement rows are reached through each collected element's non-zero
            // EL_DISAUX.
            System.Collections.Generic.List<int> eL_DISAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_DISAUX != 0).Select(r => r.EL_DISAUX).ToList();
            fieldsStr = "DISP_ID;DISP_ID_SUB;DISP_NODE;DX;DY;DZ;RX;RY;RZ";
            fields2 = fieldsStr.Split2(';').ToList();
            foreach (var item in CII_DISP_TBLs.Where(r => eL_DISAUXs.Contains(r.DISP_ID)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(CII_DISP_TBL).GetField(f);
                    temp += prop.GetValue(item)?.ToString() + ";";
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }
            printContent.Add("****REST_NOTE_TBL");
            fieldsStr = REST_NOTE_TBL.KeyValues;
            fields2 = fieldsStr.Split2(';').ToList();
            // Restraint notes are written for restraint, hanger and nozzle nodes; this is the only
            // place the nozzle node list is used.
            foreach (var item in REST_NOTE_TBLs.Where(r => nODES_REST.Contains(r.REST_NODE) || nODES_HANGER.Contains(r.REST_NODE) || nODEsNozzles.Contains(r.REST_NODE)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(REST_NOTE_TBL).GetField(f);

                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(REST_NOTE_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }
            printContent.Add("****CONTINUATION_TBL");
            fieldsStr = CONTINUATION_TBL.KeyValues;
            fields2 = fieldsStr.Split2(';').ToList();

            // Continuation rows are chosen by file id alone, not by node.
            foreach (var item in CONTINUATION_TBLs.Where(r => r.CONTI_FID == fILE_ID))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(CONTINUATION_TBL).GetField(f);

                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(CONTINUATION_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****OUTPUT_RESTRAINTS_TBL");
            fieldsStr = OUTPUT_RESTRAINTS_TBL.KeyValues;
            fields2 = fieldsStr.Split2(';').ToList();
            // Output restraint rows use the same restraint and hanger node rule as the loads.
            foreach (OUTPUT_RESTRAINTS_TBL item in OUTPUT_RESTRAINTS_TBLs.Where(r => nODES_REST.Contains(r.NODE) || nODES_HANGER.Contains(r.NODE)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(OUTPUT_RESTRAINTS_TBL).GetField(f);
                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(OUTPUT_RESTRAINTS_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            printContent.Add("****CII_ALLO_TBL");
            fieldsStr = CII_ALLO_TBL.KeyValues;
            fields2 = fieldsStr.Split2(';').ToList();
            // Allowable rows come from each collected element's non-zero EL_ALLOWAUX.
            List<int> eL_ALLOWAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_ALLOWAUX != 0).Select(r => r.EL_ALLOWAUX).ToList();
            // When the element with the lowest collected id carries no allowable aux, the nearest
            // lower-id element that does carry one supplies it. Example: ids 12, 13, 14 with
            // element 12 at 0, element 10 at 0 and element 9 at 3 adds aux 3.
            if (eL_IDs.Count() > 0 && CII_EL_TBLs.Where(r => r.EL_ID == eL_IDs.Min() && r.EL_ALLOWAUX != 0).FirstOrDefault() == null)
            {
                //Em outros casos a linha 11 não começa com o E=2.695722E+005... aqui temos que pegar a auxiliar de alow da linha de cima
                CII_EL_TBL item = CII_EL_TBLs.Where(r => r.EL_ID < eL_IDs.Min() && r.EL_ALLOWAUX != 0).OrderByDescending(r => r.EL_ID).FirstOrDefault();
                if (item != null)
                    eL_ALLOWAUXs.Add(item.EL_ALLOWAUX);
            }
            foreach (var item in CII_ALLO_TBLs.Where(r => eL_ALLOWAUXs.Contains(r.ALLO_ID)))
            {
                temp = "";
                foreach (string f in fields2)
                {
                    var prop = typeof(CII_ALLO_TBL).GetField(f);
                    if (prop != null)
                    {
                        temp += prop.GetValue(item)?.ToString() + ";";
                    }
                    else
                    {
                        var prop2 = typeof(CII_ALLO_TBL).GetProperty(f);
                        temp += prop2.GetValue(item)?.ToString() + ";";
                    }
                }
                temp = temp.Left(temp.Length - 1);
                printContent.Add(temp);
            }

            // Stress rows are written only for the captain export, and then all of them, with no
            // node or element filter.
            if (isCaptain == true)
            {
                printContent.Add("****STRESSES_TBL");

                fieldsStr = STRESSES_TBL.KeyValues;

                fields2 = fieldsStr.Split2(';').ToList();

                foreach (var item in this.STRESSES_TBLs)
                {
                    temp = "";
                    foreach (string f in fields2)
                    {
                        var prop = typeof(STRESSES_TBL).GetField(f);
                        if (prop != null)
                        {
                            temp += prop.GetValue(item)?.ToString() + ";";
                        }
                        else
                        {
                            var prop2 = typeof(STRESSES_TBL).GetProperty(f);
                            temp += prop2.GetValue(item)?.ToString() + ";";
                        }
                    }
                    temp = temp.Left(temp.Length - 1);
                    printContent.Add(temp);
                }
            }
            printContent.Add("****END");
            // Sections and rows are joined with CRLF; the text ends with the "****END" line and no
            // trailing newline.
            strData = string.Join("\r\n", printContent);

            // Tag numbers come from non-empty RIGI_ENG_TAGNO values of the collected elements'
            // rigids, with ';' inside a tag turned into a space so that ';' stays the list
            // separator.
            var rigids = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Join(CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != ""), r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r2.RIGI_ENG_TAGNO.Replace(";", " "));
            // When no rigid tag is found, eNG_TAGNOs keeps whatever value the caller passed in.
            if (rigids.Count() > 0)
                eNG_TAGNOs = string.Join(";", rigids.ToList());


            // Restraint-note tags on restraint and hanger nodes have their commas turned into ';'
            // so each tag becomes its own list item.
            List<string> eNG_TAGNOs_RESTS = REST_NOTE_TBLs.Where(r => (nODES_REST.Contains(r.REST_NODE) || nODES_HANGER.Contains(r.REST_NODE)) && r.REST_ENG_ALLTAGS != "").Select(r => r.REST_ENG_ALLTAGS.Replace(",", ";")).ToList();
            if (eNG_TAGNOs_RESTS.Count() > 0)
            {
                // Appends to the rigid tags with one ';' between them. Example: "P-1" plus a note
                // tag of "A,B" gives "P-1;A;B", and an empty start gives "A;B".
                eNG_TAGNOs = (eNG_TAGNOs != "" ? eNG_TAGNOs + ";" : "") + string.Join(";", eNG_TAGNOs_RESTS);
            }
            // The final node set is appended to the caller's list without clearing it first, so
            // repeated calls keep adding to it.
            nodes_valid.AddRange(nODES);
        }
    }
}

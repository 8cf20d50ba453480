/*
 * Turns the piping data linked to one file into a text block made of sections, and also returns
 * three flags, the continued-node string, tag numbers and the gathered nodes. The method first
 * collects element ids and node ids for the file. It then widens that set with bend points,
 * restraint nodes and restraining elements from the pool with reference file -1. The resulting
 * sets decide which rows each later section writes, so the order of the gathering steps matters.
 * Each section opens with a '****' header, and each row is built by reading fields or properties,
 * by name with reflection, from the class's shared table collections.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using DataTable = System.Data.DataTable;
using Window = System.Windows.Window;
using RalleTro.Extensions;
using RalleTro.S_GenM;
using static RalleTro.Tools.CaesarFileUtility;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using SkiaSharp;
using System.Numerics;
using static RalleTro.Tools.X_Report;
using System.Xml.Linq;


namespace RalleTro.Tools
{
    public partial class SReport
    {
        /// <summary>
        /// Puts the text for file fILE_ID into strData and sets the three flags. eNG_TAGNOs is
        /// assigned only when tags are found, so otherwise it keeps the value passed in.
        /// nodes_valid is added to, not cleared. isCaptain adds a stresses section that is not
        /// filtered. sGenM may be null; the method reads only its node-name table.
        /// </summary>
        public void ReturnStringfromTableforSPDF(int fILE_ID, bool isCaptain, SGenM sGenM, List<int> nODES_Continued_All, List<int> cNODES_Continued_All, ref string strData,
         ref bool isSpring, ref bool isNozzle, ref bool isEJoint, ref string nODES_Continued_Str, ref string eNG_TAGNOs, ref List<int> nodes_valid) { 
            // Takes the continued nodes that belong to this file from the two lists the caller
            // passes in. The result is also used below to select bends by their reference node.
            List<int> nODES_Continued = new List<int>();
            Return_Nodes_Continued_For_A_File(nODES_Continued_All, cNODES_Continued_All, fILE_ID, sGenM, ref nODES_Continued);
            // Example: continued nodes 12 and 15 give "12,15". With no continued nodes the string
            // is empty.
            if (nODES_Continued.Count > 0) nODES_Continued_Str = string.Join(",", nODES_Continued.ToArray());
            else nODES_Continued_Str = "";

            List<string> data_List = new List<string>();
            // The flags are reset here so that values passed in by the caller never reach the
            // result. Each flag is computed again further down.
            isSpring = false;
            isNozzle = false;
            isEJoint = false;
            
            string line = "", keyValuesStr = "";
            // The config section is one row of KEY||value pairs separated by ';'. The values come
            // from the class's job name and unit settings.
            data_List.Add("****CONFIG");
            line = @"FORMAT||V1.10;";
            line += ";JOBNAME||" + JOBNAME + ";";
            line += "JOBNAME2||" + JOBNAME2 + ";";
            line += "LENUNITS||" + COOR_UNIT_L.ToString() + ";";
            line += "FUNITS2||" + FUNITS2 + ";";
            line += "DISPLAYOPT||" + DisplayOpt.ToString() + ";";
            line += "PUNITS||" + PUNITS + ";";
            line += "TUNITS||" + TUNITS + ";";
            line += "STUNITS||" + STUNITS;
            data_List.Add(line);

            // Each section's columns come from a key string separated by ';'. Row values are
            // written in key order, so the key string sets the column layout of that section.
            data_List.Add("****CII_EL_TBL"); keyValuesStr = CII_EL_TBL.KeyValues; List<string> keyValues = keyValuesStr.Split(';').ToList();
            // eL_IDs starts with this file's own elements. It grows later with elements from the
            // pool with reference file -1 whose restraint sits on a gathered node.
            var eL_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_ID).ToList();
            // Union drops duplicates, so a node shared by two elements appears once in this list.
            var nODES = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_FROM).
                          Union(CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_TO)).Distinct().ToList();
            // Rigid aux ids are taken from every element of the file, zero values included. They
            // select the rows of the rigid section.
            var rBAUXs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Select(r => r.EL_RBAUX).ToList();

            // Only positive aux ids count as bend or reduction references.
            var bEND_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_BENDAUX).ToList();
            var rEDU_IDs = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_REDAUX > 0).Select(r => r.EL_REDAUX).ToList();
            // Holds the TO node of each bend element. Elements that start at these nodes, and the
            // coordinates of these nodes, are exported too.
            var nODEsforBends = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID && r.EL_BENDAUX > 0).Select(r => r.EL_TO).ToList();


            // Nozzle candidates are computed now, from the element nodes only, before bend,
            // restraint and element nodes are added below. They are end nodes inside the set plus
            // nodes of elements with reference file -1 that touch the set. They only widen the
            // restraint-note section.
            var nODEsNozzles = EndNodes.Where(r => nODES.Contains(r)).Union(
                CII_EL_TBLs.Where(r => r.EL_REF_FID == -1 && nODES.Contains(r.EL_FROM)).Select(r => r.EL_FROM)).Union(
                CII_EL_TBLs.Where(r => r.EL_REF_FID == -1 && nODES.Contains(r.EL_TO)).Select(r => r.EL_TO)).ToList();

            List<string> propertyinfos; FieldInfo fieldInfo; PropertyInfo propertyInfo;

            // A bend row whose reference node is a file node adds its positive intermediate nodes.
            // This makes the coordinates and displacements of the bend points part of the export.
            foreach (CII_BEND_TBL item in CII_BEND_TBLs.Where(r => nODES.Contains(r.BEND_REF_NODE)))
            {
                if (item.BEND_NODE1 > 0) nODES.Add(item.BEND_NODE1);
                if (item.BEND_NODE2 > 0) nODES.Add(item.BEND_NODE2);
                if (item.BEND_NODE3 > 0) nODES.Add(item.BEND_NODE3);
            }

            // Restraint nodes reached through the EL_RESAUX of the file's elements. This list
            // drives the restraint, load, note and output-restraint sections.
            var nODES_REST = CII_EL_TBLs.Where(r => r.EL_REF_FID == fILE_ID).Join(
                CII_REST_TBLs, r1 => r1.EL_RESAUX, r2 => r2.REST_ID, (r1, r2) => r2.REST_NODE).Distinct().ToList();
            nODES.AddRange(nODES_REST.Distinct().ToList()); nODES.Distinct();
            // Elements with reference file -1 whose restraint lies on a node already gathered. The
            // query is lazy and runs when it is enumerated below.
            var rest3 = CII_EL_TBLs.Where(r => r.EL_REF_FID == -1).Join(
                CII_REST_TBLs.Where(r => nODES.Contains(r.REST_NODE)), r1 => r1.EL_RESAUX, r2 => r2.REST_ID,
                   (r1, r2) => new yn<int, int, int, int>(r1.EL_ID, r1.EL_FROM, r1.EL_TO, r2.REST_NODE));

            // These elements are pulled into the export. Their ids join eL_IDs, their restraint
            // nodes join nODES_REST and their end nodes join nODES.
            if (rest3.Count() > 0)
            {
                eL_IDs.AddRange(rest3.Select(r => r.EL_ID).Distinct().ToList());
                nODES_REST.AddRange(rest3.Select(r => r.REST_NODE).Distinct().ToList());
                nODES.AddRange(rest3.Select(r => r.EL_FROM).Distinct().ToList());
                nODES.AddRange(rest3.Select(r => r.EL_TO).Distinct().ToList());
                nODES.Distinct();
            }

            //--For Hangers - check existing of Spring Hanger and where there is none there is nothing
            var nODES_HANGER = L_HANGERS_TBLs.Where(r => nODES.Contains(r.NODE)).Select(r => r.NODE).ToList();
            // TO nodes of elements that belong to other files (reference neither -1 nor this
            // file). A hanger at such a node is removed from this file's hanger list.
            var rs1_2 = CII_EL_TBLs.Where(r => r.EL_REF_FID != -1 && r.EL_REF_FID != fILE_ID).Select(s => s.EL_TO);
            if (rs1_2.Count() > 0)
            {
                nODES_HANGER.RemoveAll(r => rs1_2.ToList().Contains(r));
            }

            // isSpring is true when at least one hanger node is left after that removal.
            if (nODES_HANGER.Count > 0) isSpring = true;
            else isSpring = false;

            // isNozzle does not depend on the file. It is true when this report, or sGenM if
            // given, holds any node-name reference rows.
            if (REF_NODENAME_TBLs.Count()>0)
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

            // The exported elements are the gathered ids plus any element that starts at a bend TO
            // node. Ordering by EL_ID keeps the row order fixed between runs.
            var eL_Items = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) || nODEsforBends.Contains(r.EL_FROM)).OrderBy(r => r.EL_ID);
            foreach (var item in eL_Items)
            {
                line = "";
                foreach (var key in keyValues)
                {
                    // Every key in CII_EL_TBL.KeyValues is looked up as a public field. The value
                    // is written in its default string form.
                    fieldInfo = typeof(CII_EL_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                // Drops the trailing ';' left by the loop, so "1;2;" becomes "1;2".
                line = line.Left(line.Length - 1);
                data_List.Add(line);
                // The TO nodes of exported elements, including those reached through bends, are
                // added here. This must happen before the coordinate section so that their
                // coordinates are written.
                if(! nODES.Contains(item.EL_TO)) nODES.Add(item.EL_TO);
            }
            // isEJoint is true when any exported element has a positive EL_EJAUX.
            if (eL_Items.Where(r => r.EL_EJAUX > 0).Count() > 0) isEJoint = true;
            else isEJoint = false;

            data_List.Add("****CII_COOR_TBL");
            // VHX and VHZ are not fields of the row. The loop below handles them by name and reads
            // them from COOR_VH.
            keyValuesStr = "COOR_NODE;COOR_X;COOR_Y;COOR_Z;COOR_FID;COOR_REF_PSIZEN;COOR_UNIT_L;VHX;VHZ";
            keyValues = keyValuesStr.Split(';').ToList();
            // Coordinates are written for every gathered node and every bend TO node.
            foreach (var item in CII_COOR_TBLs.Where(r => nODES.Contains(r.COOR_NODE) || nODEsforBends.Contains(r.COOR_NODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    if (key == "VHX")
                    {
                        // Uses a fixed three decimals, so 0.5 becomes "0.500". The current culture
                        // decides the decimal mark.
                        line += item.COOR_VH.X.ToString("0.000") + ";";
                    }
                    else if ( key == "VHZ")
                    {
                        line += item.COOR_VH.Z.ToString("0.000") + ";";
                    }
                    else
                    {
                        fieldInfo = typeof(CII_COOR_TBL).GetField(key);
                        line += fieldInfo.GetValue(item) + ";";
                    }
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_BEND_TBL");
            keyValuesStr = "BEND_ID;BEND_R;BEND_TYPE;BEND_ANG1;BEND_NODE1;BEND_ANG2;BEND_NODE2;BEND_ANG2;BEND_NODE2;BEND_REF_NODE;BEND_DEG;BEND_UNIT_L";
            keyValues = keyValuesStr.Split(';').ToList();
            // A bend is exported when an element refers to it, or when its reference node is one
            // of this file's continued nodes.
            foreach (var item in CII_BEND_TBLs.Where(r => bEND_IDs.Contains(r.BEND_ID) || nODES_Continued.Contains(r.BEND_REF_NODE)).Distinct())
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_BEND_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_REDU_TBL");
            keyValuesStr = CII_REDU_TBL.KeyValues;
            keyValues = keyValuesStr.Split(';').ToList();
            // Reductions are chosen only by the positive EL_REDAUX ids of the file's own elements.
            foreach (var item in CII_REDU_TBLs.Where(r => rEDU_IDs.Contains(r.REDU_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_REDU_TBL).GetField(key);
                    // A key that is not a field is read as a property, so this key list can mix
                    // both kinds.
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(CII_REDU_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_REST_TBL");
            keyValuesStr = CII_REST_TBL.KeyValues;
            keyValues = keyValuesStr.Split(';').ToList();
            // Restraint rows are written for the restraint nodes of the file's elements and of the
            // pulled-in elements.
            foreach (var item in CII_REST_TBLs.Where(r => nODES_REST.Contains(r.REST_NODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_REST_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_RIGID_TBL");
            keyValuesStr = "RIGI_ID;RIGI_WGT;RIGI_REF_TAG;RIGI_REF_CONN;RIGI_REF_PSIZE;RIGI_REF_RATI;RIGI_REF_NODE;RIGI_UNIT_L;RIGI_UNIT_WEIGHT;RIGI_ENG_TAGNO";
            keyValues = keyValuesStr.Split(';').ToList();
            // Rows are matched against the rigid aux of every file element. A zero aux matches
            // only a rigid whose id is zero.
            foreach (var item in CII_RIGID_TBLs.Where(r => rBAUXs.Contains(r.RIGI_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_RIGID_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(CII_RIGID_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****LOADS_TBL");
            keyValuesStr = LOADS_TBL.KeyValues;
            propertyinfos = keyValuesStr.Split(';').ToList();
            
            // Only loads marked IsValid at restraint or hanger nodes are written. The keys in this
            // section name properties, not fields.
            foreach (var item in LOADS_TBLs.Where(r => r.IsValid && (nODES_REST.Contains(r.NODE)|| nODES_HANGER.Contains(r.NODE))))
            {
                line = "";
                foreach (var key in propertyinfos)
                {
                    propertyInfo = typeof(LOADS_TBL).GetProperty(key);
                    line += propertyInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****LOADS_USER_TBL");
            keyValuesStr = LOADS_USER_TBL.KeyValues;
            propertyinfos = keyValuesStr.Split(';').ToList();
            // User loads use the same node filter but also require IsUserLoads.
            foreach (var item in LOADS_USER_TBLs.Where(r => (nODES_REST.Contains(r.NODE) || nODES_HANGER.Contains(r.NODE)) && r.IsUserLoads))
            {
                line = "";
                foreach (var key in propertyinfos)
                {
                    propertyInfo = typeof(LOADS_USER_TBL).GetProperty(key);
                    line += propertyInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }


            data_List.Add("****DISPLACEMENTS_TBL");
            keyValuesStr = DISPLACEMENTS_TBL.KeyValues;
            propertyinfos = keyValuesStr.Split(';').ToList();
            // Displacements are written for every gathered node, including bend points and the end
            // nodes of pulled-in elements.
            foreach (var item in DISPLACEMENTS_TBLs.Where(r => nODES.Contains(r.NODE)))
            {
                line = "";
                foreach (var key in propertyinfos)
                {
                    propertyInfo = typeof(DISPLACEMENTS_TBL).GetProperty(key);
                    line += propertyInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CNODE_TBL");
            keyValuesStr = CNODE_TBL.KeyValues; keyValues = keyValuesStr.Split(';').ToList(); 
            // A row is kept when either its NODE or its CNODE is a gathered node.
            foreach (var item in CNODE_TBLs.Where(r => nODES.Contains(r.NODE) || nODES.Contains(r.CNODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CNODE_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            
            //-- For spring door, Hangers table is needed
            data_List.Add("****L_HANGERS_TBL");
            keyValuesStr = L_HANGERS_TBL.KeyValues; keyValues = keyValuesStr.Split(';').ToList();
            // Hanger rows are written only for the nodes left after hangers of other files were
            // removed.
            foreach (var item in L_HANGERS_TBLs.Where(r=> nODES_HANGER.Contains(r.NODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(L_HANGERS_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(L_HANGERS_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_NODENAME_TBL");
            // Node-name rows come from the non-zero EL_NNAMEAUX of eL_IDs. That list holds the
            // pulled-in elements but not the elements added only through bends.
            var eL_NNAMEAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_NNAMEAUX != 0).Select(r => r.EL_NNAMEAUX).ToList();
            keyValuesStr = "NNAM_ID;NNAM_NODE_FROM;NNAM_NODE_TO;NNAM_FROM;NNAM_TO"; keyValues = keyValuesStr.Split2(';').ToList();
            foreach (var item in CII_NODENAME_TBLs.Where(r => eL_NNAMEAUXs.Contains(r.NNAM_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_NODENAME_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_SIFS_TBL");
            // SIFS rows are chosen in the same way, through the non-zero EL_INTERSAUX of eL_IDs.
            var eL_INTERSAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_INTERSAUX != 0).Select(r => r.EL_INTERSAUX).ToList();
            keyValuesStr = "SIFS_ID;SIFS_LN_KEY;SIFS_CONTENTS;SIFS_REF_NODE;SIFS_REF_TYPECODE;SIFS_REF_TYPECODE_SBORE;SIFS_BR_ELID;SIFS_BR_OD;SIFS_BR_PSIZE;SIFS_COMP_NO;SIFS_MULTI_BR;SIFS_RPAD_THK;SIFS_I;SIFS_O"; 
            keyValues = keyValuesStr.Split2(';').ToList();
            foreach (var item in CII_SIFS_TBLs.Where(r => eL_INTERSAUXs.Contains(r.SIFS_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_SIFS_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****INPUT_UNITS_TBL");
            keyValuesStr = "JOBNAME;UPDATE_TIME;NAME;NOMAUTOCONV;LENGTH;LENGTH_CONVF;FORCE;FORCE_CONVF;MASS_DYN;MASS_DYN_CONVF;MOMENT_IN;MOMENT_IN_CONVF;MOMENT_OUT;MOMENT_OUT_CONVF;STRESS;STRESS_CONVF;";
            keyValuesStr += "TEMP;TEMP_CONVF;TEMP_OFFSET;TEMP_OFFSET_CONVF;PRESSURE;PRESSURE_CONVF;ELASTIC;ELASTIC_CONVF;PIPE_DENSITY;PIPE_DENSITY_CONVF;INSUL_DENSITY;INSUL_DENSITY_CONVF;";
            keyValuesStr += "FLUID_DENSITY;FLUID_DENSITY_CONVF;TRANS_STIFF;TRANS_STIFF_CONVF;ROTAT_STIFF;ROTAT_STIFF_CONVF;UNIFORM_LOAD;UNIFORM_LOAD_CONVF;G_LOAD;G_LOAD_CONVF;WIND_LOAD;WIND_LOAD_CONVF;";
            keyValuesStr += "ELEVATION;ELEVATION_CONVF;COMP_LEN;COMP_LEN_CONVF;DIAMETER;DIAMETER_CONVF;WALL_THK;WALL_THK_CONVF";
            keyValues = keyValuesStr.Split2(';').ToList();
            // Input units form a single row read from the one INPUT_UNITS_TBL object, through
            // properties and not fields.
            line = "";
            foreach (var item in keyValues)
            {
                propertyInfo = typeof(INPUT_UNITS_TBL).GetProperty(item);
                line += propertyInfo.GetValue(INPUT_UNITS_TBL) + ";";
            }
            line = line.Left(line.Length - 1);
            data_List.Add(line);


            data_List.Add("****CII_DISP_TBL");
            // Displacement rows come from the non-zero EL_DISAUX of eL_IDs. Several rows can share
            // one DISP_ID, and all of them are written.
            var eL_DISAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_DISAUX != 0).Select(r => r.EL_DISAUX).ToList();
            keyValuesStr = "DISP_ID;DISP_ID_SUB;DISP_NODE;DX;DY;DZ;RX;RY;RZ";
            keyValues = keyValuesStr.Split2(';').ToList();
            foreach (var item in CII_DISP_TBLs.Where(r => eL_DISAUXs.Contains(r.DISP_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_DISP_TBL).GetField(key);
                    line += fieldInfo.GetValue(item) + ";";
                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }


            data_List.Add("****REST_NOTE_TBL"); keyValuesStr = REST_NOTE_TBL.KeyValues; keyValues = keyValuesStr.Split2(';').ToList(); 
            // Notes are written for restraint nodes, hanger nodes and the nozzle candidates found
            // earlier.
            foreach (var item in REST_NOTE_TBLs.Where(r=> nODES_REST.Contains(r.REST_NODE) || nODES_HANGER.Contains(r.REST_NODE)|| nODEsNozzles.Contains(r.REST_NODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(REST_NOTE_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(REST_NOTE_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }

                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }


            data_List.Add("****CONTINUATION_TBL");
            keyValuesStr = CONTINUATION_TBL.KeyValues; keyValues = keyValuesStr.Split2(';').ToList();
            // Continuation rows are selected by file id alone, with no node filter.
            foreach (var item in CONTINUATION_TBLs.Where(r => r.CONTI_FID == fILE_ID))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CONTINUATION_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(CONTINUATION_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }

                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }


            data_List.Add("****OUTPUT_RESTRAINTS_TBL");
            keyValuesStr = OUTPUT_RESTRAINTS_TBL.KeyValues; keyValues = keyValuesStr.Split2(';').ToList();

            // Output restraints use the same restraint-or-hanger node filter as the load sections.
            foreach (var item in OUTPUT_RESTRAINTS_TBLs.Where(r => nODES_REST.Contains(r.NODE) || nODES_HANGER.Contains(r.NODE)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(OUTPUT_RESTRAINTS_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(OUTPUT_RESTRAINTS_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }

                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            data_List.Add("****CII_ALLO_TBL");
            keyValuesStr = CII_ALLO_TBL.KeyValues; keyValues = keyValuesStr.Split2(';').ToList();
            // Allowable rows come from the non-zero EL_ALLOWAUX of eL_IDs, plus one fallback id
            // added below.
            var eL_ALLOWAUXs = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID) && r.EL_ALLOWAUX != 0).Select(r => r.EL_ALLOWAUX).ToList();
            if (eL_IDs.Count()>0)
            {
                // When the lowest exported element has no allowable aux, the nearest lower element
                // that has one supplies it. Example: the lowest id is 40 with aux 0, and elements
                // 35 (aux 3) and 30 (aux 2) lie below it. Element 35 is picked and aux 3 is added.
                // The search covers elements of any file.
                if (!(CII_EL_TBLs.Where(r => r.EL_ID == eL_IDs.Min() && r.EL_ALLOWAUX != 0).FirstOrDefault() != null))
                {
                    var item = CII_EL_TBLs.Where(r => r.EL_ID < eL_IDs.Min() && r.EL_ALLOWAUX != 0).OrderByDescending(r => r.EL_ID).FirstOrDefault();
                    if (item != null) eL_ALLOWAUXs.Add(item.EL_ALLOWAUX);
                }
            }
            foreach (var item in CII_ALLO_TBLs.Where(r => eL_ALLOWAUXs.Contains(r.ALLO_ID)))
            {
                line = "";
                foreach (var key in keyValues)
                {
                    fieldInfo = typeof(CII_ALLO_TBL).GetField(key);
                    if (fieldInfo != null)
                    {
                        line += fieldInfo.GetValue(item) + ";";
                    }
                    else
                    {
                        propertyInfo = typeof(CII_ALLO_TBL).GetProperty(key);
                        line += propertyInfo.GetValue(item) + ";";
                    }

                }
                line = line.Left(line.Length - 1);
                data_List.Add(line);
            }

            // Stresses are exported only when isCaptain is set. Every row is written, with no
            // filter by node or file.
            if (isCaptain)
            {
                data_List.Add("****STRESSES_TBL"); keyValuesStr = STRESSES_TBL.KeyValues; keyValues = keyValuesStr.Split2(';').ToList();
                foreach (var item in STRESSES_TBLs)
                {
                    line = "";
                    foreach (var key in keyValues)
                    {
                        fieldInfo = typeof(STRESSES_TBL).GetField(key);
                        if (fieldInfo != null)
                        {
                            line += fieldInfo.GetValue(item) + ";";
                        }
                        else
                        {
                            propertyInfo = typeof(STRESSES_TBL).GetProperty(key);
                            line += propertyInfo.GetValue(item) + ";";
                        }
                    }
                    line = line.Left(line.Length - 1);
                    data_List.Add(line);
                }
            }

            // The end marker closes the text. All section headers and rows are joined with CRLF.
            data_List.Add("****END");
            strData = string.Join("\r\n", data_List);

            // Tag numbers from the rigids of exported elements. Any ';' inside a tag becomes a
            // space so it cannot split the ';'-joined list.
            var eNG_TAGNOsList = CII_EL_TBLs.Where(r => eL_IDs.Contains(r.EL_ID)).Join(
                CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != ""), r1 => r1.EL_RBAUX, r2 => r2.RIGI_ID, (r1, r2) => r2.RIGI_ENG_TAGNO.Replace(";", " ")).ToList();
            if (eNG_TAGNOsList.Count() > 0) eNG_TAGNOs = string.Join(";", eNG_TAGNOsList.ToList());

            // Tags on restraint or hanger notes are separated by commas, so each comma becomes
            // ';'. These tags go after the rigid tags, with a ';' between the two groups when the
            // first is not empty.
            var eNG_TAGNOsList1 = REST_NOTE_TBLs.Where(r => (nODES_REST.Contains(r.REST_NODE) || nODES_HANGER.Contains(r.REST_NODE)) && r.REST_ENG_ALLTAGS!="").Select(r =>r.REST_ENG_ALLTAGS.Replace(",",";")).ToList();
            if (eNG_TAGNOsList1.Count()>0) {
                eNG_TAGNOs = (eNG_TAGNOs != "" ? eNG_TAGNOs + ";" : "") + string.Join(";", eNG_TAGNOsList1);
            }

            // The gathered nodes are added to the caller's list, which is not cleared first.
            nodes_valid.AddRange(nODES);
        }

    }
}

/*
 * Reads a project database into memory: LoadDB opens one OLE DB connection to the file at dbPath
 * and, table by table, runs a SELECT, empties the matching in-memory list and refills it with one
 * object per row. Most lists belong to the SGen instance passed in, which is kept in the static
 * sGen field. The material list and the restraint-priority list are static lists on LIB_MATL_TBL
 * and LIB_CONS_REST, so a load replaces them for every reader of those classes. Every column is
 * read through its string form and converted with the RalleTro extension methods, and several
 * string columns map empty text to null. The DBBackup methods set fixed file paths, one of them
 * copying a file first, and pass a path on to DBBackup_EQ(string).
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using RalleTro.Extensions;
using RalleTro.Tools;
using Microsoft.Win32;

namespace S_Gen
{
    /// <summary>
    /// Static holder for the load and backup routines. Its own state is the sGen field; LoadDB also
    /// writes to the static lists of LIB_MATL_TBL and LIB_CONS_REST.
    /// </summary>
    public static class DBLoad_SGen
    {
        /// <summary>
        /// Set by LoadDB and by DBBackup_For_Test to the SGen they are given. LoadDB writes its
        /// tables into this instance's lists, and the field keeps pointing at that instance after
        /// the call returns.
        /// </summary>
        public static SGen sGen;

        /// <summary>
        /// dbPath is appended as is to the connection string as the data source, so it must be a
        /// path the provider can open without quoting. Tables are read in a fixed order on one
        /// connection, and each list is cleared next to its own query. If a query or conversion
        /// throws partway, lists already reloaded keep their new rows, while lists later in the
        /// sequence keep their earlier contents.
        /// </summary>
        public static void LoadDB(SGen _sgen, string dbPath)
        {
            // Stored first so the Clear and Add calls below all act on the instance passed in.
            sGen = _sgen;

            List<string> msg = new List<string>();

            // strSqls is reassigned before each query, and every query below selects all columns
            // of one table.
            string strSqls;
            object null_value = Type.Missing;

            // One connection serves every query below and is closed only at the end of the method.
            var cn = new OleDbConnection();
            var connectionString = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + dbPath; // S-Gen
            cn.ConnectionString = connectionString;
            // Open throws if the file or the provider cannot be reached; at that point no list has
            // been cleared yet.
            cn.Open();

            // Only this query sorts its rows, so the CII_EL_TBL rows enter CII_EL_TBLs in
            // EL_REF_SORT order. The other tables keep whatever order the provider returns.
            strSqls = "Select * from CII_EL_TBL Order By EL_REF_SORT";
            var command = new OleDbCommand(strSqls,cn);
            var dr = command.ExecuteReader();

            // Cleared after the reader is open, so a failing SELECT on this table leaves the
            // previous element rows in place.
            sGen.CII_EL_TBLs.Clear();
            while (dr.Read()) 
            {
                // Each row appends a fresh object and fetches it back with Last(), so the list
                // order matches the reader order. The same pattern repeats for every table below.
                sGen.CII_EL_TBLs.Add(new CII_EL_TBL());
                var tbl = sGen.CII_EL_TBLs.Last();
                tbl.EL_ID = dr["EL_ID"].ToString().ToInt32();
                tbl.EL_REF_SEGNO = dr["EL_REF_SEGNO"].ToString().ToInt32();
                tbl.EL_REF_SORT = dr["EL_REF_SORT"].ToString().ToInt32();
                tbl.EL_REF_FID = dr["EL_REF_FID"].ToString().ToInt32();
                tbl.EL_FROM = dr["EL_FROM"].ToString().ToInt32();
                tbl.EL_TO = dr["EL_TO"].ToString().ToInt32();
                tbl.EL_DX = dr["EL_DX"].ToString().ToDouble();
                tbl.EL_DY = dr["EL_DY"].ToString().ToDouble();
                tbl.EL_DZ = dr["EL_DZ"].ToString().ToDouble();
                tbl.EL_OD = dr["EL_OD"].ToString().ToDouble();
                tbl.EL_THK = dr["EL_THK"].ToString().ToDouble();
                tbl.EL_INSULTHK = dr["EL_INSULTHK"].ToString().ToDouble();
                tbl.EL_CA = dr["EL_CA"].ToString().ToDouble();
                tbl.EL_T1 = dr["EL_T1"].ToString().ToDouble();
                tbl.EL_T2 = dr["EL_T2"].ToString().ToDouble();
                tbl.EL_T3 = dr["EL_T3"].ToString().ToDouble();
                tbl.EL_T4 = dr["EL_T4"].ToString().ToDouble();
                tbl.EL_T5 = dr["EL_T5"].ToString().ToDouble();
                tbl.EL_T6 = dr["EL_T6"].ToString().ToDouble();
                tbl.EL_T7 = dr["EL_T7"].ToString().ToDouble();
                tbl.EL_T8 = dr["EL_T8"].ToString().ToDouble();
                tbl.EL_T9 = dr["EL_T9"].ToString().ToDouble();
                tbl.EL_P1 = dr["EL_P1"].ToString().ToDouble();
                tbl.EL_P2 = dr["EL_P2"].ToString().ToDouble();
                tbl.EL_P3 = dr["EL_P3"].ToString().ToDouble();
                tbl.EL_P4 = dr["EL_P4"].ToString().ToDouble();
                tbl.EL_P5 = dr["EL_P5"].ToString().ToDouble();
                tbl.EL_P6 = dr["EL_P6"].ToString().ToDouble();
                tbl.EL_P7 = dr["EL_P7"].ToString().ToDouble();
                tbl.EL_P8 = dr["EL_P8"].ToString().ToDouble();
                tbl.EL_P9 = dr["EL_P9"].ToString().ToDouble();
                tbl.EL_HE1 = dr["EL_HE1"].ToString().ToDouble();
                tbl.EL_HE2 = dr["EL_HE2"].ToString().ToDouble();
                tbl.EL_HE3 = dr["EL_HE3"].ToString().ToDouble();
                tbl.EL_HE4 = dr["EL_HE4"].ToString().ToDouble();
                tbl.EL_HE5 = dr["EL_HE5"].ToString().ToDouble();
                tbl.EL_HE6 = dr["EL_HE6"].ToString().ToDouble();
                tbl.EL_HE7 = dr["EL_HE7"].ToString().ToDouble();
                tbl.EL_HE8 = dr["EL_HE8"].ToString().ToDouble();
                tbl.EL_HE9 = dr["EL_HE9"].ToString().ToDouble();
                tbl.EL_E = dr["EL_E"].ToString().ToDouble();
                tbl.EL_PR = dr["EL_PR"].ToString().ToDouble();
                tbl.EL_PD = dr["EL_PD"].ToString().ToDouble();
                tbl.EL_INSULD = dr["EL_INSULD"].ToString().ToDouble();
                tbl.EL_FD = dr["EL_FD"].ToString().ToDouble();
                tbl.EL_PMT = dr["EL_PMT"].ToString().ToDouble();
                tbl.EL_MMT = dr["EL_MMT"].ToString().ToDouble();
                tbl.EL_SW = dr["EL_SW"].ToString().ToDouble();
                tbl.EL_HP = dr["EL_HP"].ToString().ToDouble();
                // EL_wL is filled from the column named EL_8_4, not from a column matching its own
                // name.
                tbl.EL_wL = dr["EL_8_4"].ToString().ToDouble();
                tbl.EL_BENDAUX = dr["EL_BENDAUX"].ToString().ToInt32();
                tbl.EL_RBAUX = dr["EL_RBAUX"].ToString().ToInt32();
                tbl.EL_EJAUX = dr["EL_EJAUX"].ToString().ToInt32();
                tbl.EL_RESAUX = dr["EL_RESAUX"].ToString().ToInt32();
                tbl.EL_DISAUX = dr["EL_DISAUX"].ToString().ToInt32();
                tbl.EL_FORAUX = dr["EL_FORAUX"].ToString().ToInt32();
                tbl.EL_UNIAUX = dr["EL_UNIAUX"].ToString().ToInt32();
                tbl.EL_WINAUX = dr["EL_WINAUX"].ToString().ToInt32();
                tbl.EL_OFFAUX = dr["EL_OFFAUX"].ToString().ToInt32();
                tbl.EL_ALLOWAUX = dr["EL_ALLOWAUX"].ToString().ToInt32();
                tbl.EL_INTERSAUX = dr["EL_INTERSAUX"].ToString().ToInt32();
                tbl.EL_NNAMEAUX = dr["EL_NNAMEAUX"].ToString().ToInt32();
                tbl.EL_REDAUX = dr["EL_REDAUX"].ToString().ToInt32();
                tbl.EL_FLGAUX = dr["EL_FLGAUX"].ToString().ToInt32();
                tbl.EL_MATCODE = dr["EL_MATCODE"].ToString().ToInt32();
                // Empty text, including a DB null that ToString() turns into "", is stored as
                // null. For example, an empty EL_REF_CLASS gives null, while "A1" is kept as "A1".
                // EL_REF_PIPESPEC and the other plain string columns keep "" instead.
                tbl.EL_REF_CLASS = dr["EL_REF_CLASS"].ToString()!="" ? dr["EL_REF_CLASS"].ToString() : null;
                tbl.EL_REF_PIPESPEC = dr["EL_REF_PIPESPEC"].ToString();
                tbl.EL_REF_PSIZE = dr["EL_REF_PSIZE"].ToString();
                tbl.EL_REF_PSCH = dr["EL_REF_PSCH"].ToString() != "" ? dr["EL_REF_PSCH"].ToString() : null;
                tbl.EL_REF_LINENO = dr["EL_REF_LINENO"].ToString();
                tbl.EL_REF_AREA = dr["EL_REF_AREA"].ToString();
                // EL_REF_COMP_NO is tested for DB null directly and stays null in that case,
                // rather than an empty string being passed through ToInt32 as happens for the
                // integer columns above.
                if (dr["EL_REF_COMP_NO"] != DBNull.Value) tbl.EL_REF_COMP_NO = dr["EL_REF_COMP_NO"].ToString().ToInt32();
                else tbl.EL_REF_COMP_NO = null;
                tbl.EL_REF_GASKET = dr["EL_REF_GASKET"].ToString().ToInt32();
                tbl.EL_REF_BRAN = dr["EL_REF_BRAN"].ToString().ToInt32();
                tbl.EL_REF_RBL = dr["EL_REF_RBL"].ToString().ToDouble();
                tbl.EL_REF_VX = dr["EL_REF_VX"].ToString().ToDouble();
                tbl.EL_REF_VY = dr["EL_REF_VY"].ToString().ToDouble();
                tbl.EL_REF_VZ = dr["EL_REF_VZ"].ToString().ToDouble();
                // Flags are converted with ToBool from the column's string form, such as "True" or
                // "False" for a boolean column. The result for any other text depends on that
                // extension.
                tbl.EL_REF_AVAIL = dr["EL_REF_AVAIL"].ToString().ToBool();
                // Uses the same DB-null test as EL_REF_COMP_NO, so an element with no
                // EL_REF_NTL_ID value carries null.
                if (dr["EL_REF_NTL_ID"] != DBNull.Value) tbl.EL_REF_NTL_ID = dr["EL_REF_NTL_ID"].ToString().ToInt32();
                else tbl.EL_REF_NTL_ID = null;
                tbl.EL_UNIT_L = dr["EL_UNIT_L"].ToString();
            }
            // Each reader is closed before the next command is executed, so only one reader is
            // open on the connection at a time.
            dr.Close();

            strSqls = "Select * from CII_NODENAME_TBL";
            // This list and every list after it are cleared before their query runs, so if that
            // SELECT throws, the list is left empty rather than holding the previous load.
            sGen.CII_NODENAME_TBLs.Clear();
            command = new OleDbCommand(strSqls, cn);
            dr = command.ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL());
                var tbl = sGen.CII_NODENAME_TBLs.Last();
                tbl.NNAM_ID = dr["NNAM_ID"].ToString().ToInt32();
                // Empty NNAM_FROM or NNAM_TO text, including a DB null, is stored as null.
                tbl.NNAM_FROM = dr["NNAM_FROM"].ToString()!="" ? dr["NNAM_FROM"].ToString() : null;
                tbl.NNAM_TO = dr["NNAM_TO"].ToString() != "" ? dr["NNAM_TO"].ToString() : null;
            }
            dr.Close();

            sGen.REF_NODENAME_TBLs.Clear();
            strSqls = "Select * from REF_NODENAME_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.REF_NODENAME_TBLs.Add(new REF_NODENAME_TBL());
                var tbl = sGen.REF_NODENAME_TBLs.Last();
                tbl.NNAM_ID = dr["NNAM_ID"].ToString().ToInt32();
                tbl.NNAM_NODE = dr["NNAM_NODE"].ToString().ToInt32();
                tbl.NNAM_NODE_ORG = dr["NNAM_NODE_ORG"].ToString().ToInt32();
                // NNAM_ORG, NNAM_SHOW and NNAM_FACE keep empty text as "", unlike the name columns
                // of CII_NODENAME_TBL.
                tbl.NNAM_ORG = dr["NNAM_ORG"].ToString();
                tbl.NNAM_SHOW = dr["NNAM_SHOW"].ToString();
                tbl.NNAM_FACE = dr["NNAM_FACE"].ToString();
            }
            dr.Close();

            // Bend rows: BEND_CONN and BEND_UNIT_L are kept as raw text, and every other column is
            // converted to a number.
            sGen.CII_BEND_TBLs.Clear();
            strSqls = "Select * from CII_BEND_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_BEND_TBLs.Add(new CII_BEND_TBL());
                var tbl = sGen.CII_BEND_TBLs.Last();
                tbl.BEND_ID = dr["BEND_ID"].ToString().ToInt32();
                tbl.BEND_R = dr["BEND_R"].ToString().ToDouble();
                tbl.BEND_TYPE = dr["BEND_TYPE"].ToString().ToInt32();
                tbl.BEND_ANG1 = dr["BEND_ANG1"].ToString().ToDouble();
                tbl.BEND_NODE1 = dr["BEND_NODE1"].ToString().ToInt32();
                tbl.BEND_ANG2 = dr["BEND_ANG2"].ToString().ToDouble();
                tbl.BEND_NODE2 = dr["BEND_NODE2"].ToString().ToInt32();
                tbl.BEND_ANG3 = dr["BEND_ANG3"].ToString().ToDouble();
                tbl.BEND_NODE3 = dr["BEND_NODE3"].ToString().ToInt32();
                tbl.BEND_MITER = dr["BEND_MITER"].ToString().ToDouble();
                tbl.BEND_THK = dr["BEND_THK"].ToString().ToDouble();
                tbl.BEND_SEAM = dr["BEND_SEAM"].ToString().ToDouble();
                tbl.BEND_FLEX = dr["BEND_FLEX"].ToString().ToDouble();
                tbl.BEND_REF_NODE = dr["BEND_REF_NODE"].ToString().ToInt32();
                tbl.BEND_CONN = dr["BEND_CONN"].ToString();
                tbl.BEND_INTERSAUX = dr["BEND_INTERSAUX"].ToString().ToInt32();
                tbl.BEND_DEG = dr["BEND_DEG"].ToString().ToDouble();
                tbl.BEND_UNIT_L = dr["BEND_UNIT_L"].ToString();
            }
            dr.Close();

            // RIGI_REF_COMP_NO has no DB-null test here, so unlike EL_REF_COMP_NO it always goes
            // through ToInt32.
            sGen.CII_RIGID_TBLs.Clear();
            strSqls = "Select * from CII_RIGID_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
                var tbl = sGen.CII_RIGID_TBLs.Last();
                tbl.RIGI_ID = dr["RIGI_ID"].ToString().ToInt32();
                tbl.RIGI_WGT = dr["RIGI_WGT"].ToString().ToDouble();
                tbl.RIGI_WGT_SOUR = dr["RIGI_WGT_SOUR"].ToString().ToDouble();
                // Tag and connection text become null when empty, while RIGI_REF_PSIZE,
                // RIGI_REF_CLASS, RIGI_REF_DESC and the unit columns keep "".
                tbl.RIGI_REF_TAG = dr["RIGI_REF_TAG"].ToString() != "" ? dr["RIGI_REF_TAG"].ToString() : null;
                tbl.RIGI_REF_CONN = dr["RIGI_REF_CONN"].ToString() != "" ? dr["RIGI_REF_CONN"].ToString() : null;
                tbl.RIGI_REF_PSIZE = dr["RIGI_REF_PSIZE"].ToString();
                tbl.RIGI_REF_RATI = dr["RIGI_REF_RATI"].ToString().ToInt32();
                tbl.RIGI_REF_CLASS = dr["RIGI_REF_CLASS"].ToString();
                tbl.RIGI_REF_COMP_NO = dr["RIGI_REF_COMP_NO"].ToString().ToInt32();
                tbl.RIGI_REF_RBL = dr["RIGI_REF_RBL"].ToString().ToDouble();
                tbl.RIGI_REF_NODE = dr["RIGI_REF_NODE"].ToString().ToInt32();
                tbl.RIGI_REF_DESC = dr["RIGI_REF_DESC"].ToString();
                tbl.RIGI_REF_AVAIL = dr["RIGI_REF_AVAIL"].ToString().ToBool();
                tbl.RIGI_UNIT_L = dr["RIGI_UNIT_L"].ToString();
                tbl.RIGI_UNIT_WEIGHT = dr["RIGI_UNIT_WEIGHT"].ToString();
                tbl.RIGI_UNIT_WEIGHT_FOR_C2 = dr["RIGI_UNIT_WEIGHT_FOR_C2"].ToString();
            }
            dr.Close();

            // Every column of these rows is numeric, including the direction components
            // REST_DIR_X, REST_DIR_Y and REST_DIR_Z, which are read as doubles.
            sGen.CII_REST_TBLs.Clear();
            strSqls = "Select * from CII_REST_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_REST_TBLs.Add(new CII_REST_TBL());
                var tbl = sGen.CII_REST_TBLs.Last();
                tbl.REST_ID = dr["REST_ID"].ToString().ToInt32();
                tbl.REST_ID_SUB = dr["REST_ID_SUB"].ToString().ToInt32();
                tbl.REST_NODE = dr["REST_NODE"].ToString().ToInt32();
                tbl.REST_TYPE = dr["REST_TYPE"].ToString().ToInt32();
                tbl.REST_STIFF = dr["REST_STIFF"].ToString().ToDouble();
                tbl.REST_GAP = dr["REST_GAP"].ToString().ToDouble();
                tbl.REST_MU = dr["REST_MU"].ToString().ToDouble();
                tbl.REST_CNODE = dr["REST_CNODE"].ToString().ToInt32();
                tbl.REST_DIR_X = dr["REST_DIR_X"].ToString().ToDouble();
                tbl.REST_DIR_Y = dr["REST_DIR_Y"].ToString().ToDouble();
                tbl.REST_DIR_Z = dr["REST_DIR_Z"].ToString().ToDouble();
            }
            dr.Close();

            sGen.CII_SIFS_TBLs.Clear();
            strSqls = "Select * from CII_SIFS_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_SIFS_TBLs.Add(new CII_SIFS_TBL());
                var tbl = sGen.CII_SIFS_TBLs.Last();
                tbl.SIFS_ID = dr["SIFS_ID"].ToString().ToInt32();
                tbl.SIFS_LN_KEY = dr["SIFS_LN_KEY"].ToString().ToInt32();
                tbl.SIFS_CONTENTS = dr["SIFS_CONTENTS"].ToString();
                tbl.SIFS_REF_NODE = dr["SIFS_REF_NODE"].ToString().ToInt32();
                tbl.SIFS_REF_TYPECODE = dr["SIFS_REF_TYPECODE"].ToString().ToInt32();
                tbl.SIFS_REF_TYPECODE_SBORE = dr["SIFS_REF_TYPECODE_SBORE"].ToString().ToInt32();
                tbl.SIFS_BR_ELID = dr["SIFS_BR_ELID"].ToString().ToInt32();
                tbl.SIFS_BR_OD = dr["SIFS_BR_OD"].ToString().ToDouble();
                tbl.SIFS_BR_PSIZE = dr["SIFS_BR_PSIZE"].ToString();
                // SIFS_MULTI_BR is a flag read through ToBool, like the availability columns.
                tbl.SIFS_MULTI_BR = dr["SIFS_MULTI_BR"].ToString().ToBool();
            }
            dr.Close();

            // Reducer rows: the size and schedule text for both ends is kept as read, with "" for
            // empty text or DB null.
            sGen.CII_REDU_TBLs.Clear();
            strSqls = "Select * from CII_REDU_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_REDU_TBLs.Add(new CII_REDU_TBL());
                var tbl = sGen.CII_REDU_TBLs.Last();
                tbl.REDU_ID = dr["REDU_ID"].ToString().ToInt32();
                tbl.REDU_DIA2 = dr["REDU_DIA2"].ToString().ToDouble();
                tbl.REDU_THK2 = dr["REDU_THK2"].ToString().ToDouble();
                tbl.REDU_ALPHA = dr["REDU_ALPHA"].ToString().ToDouble();
                tbl.REDU_R1 = dr["REDU_R1"].ToString().ToDouble();
                tbl.REDU_R2 = dr["REDU_R2"].ToString().ToDouble();
                tbl.REDU_REF_FROM = dr["REDU_REF_FROM"].ToString().ToInt32();
                tbl.REDU_REF_TO = dr["REDU_REF_TO"].ToString().ToInt32();
                tbl.REDU_REF_COMP_NO = dr["REDU_REF_COMP_NO"].ToString().ToInt32();
                tbl.REDU_REF_LINENO = dr["REDU_REF_LINENO"].ToString();
                tbl.REDU_REF_DIA1 = dr["REDU_REF_DIA1"].ToString().ToDouble();
                tbl.REDU_REF_THK1 = dr["REDU_REF_THK1"].ToString().ToDouble();
                tbl.REDU_REF_PSIZE1 = dr["REDU_REF_PSIZE1"].ToString();
                tbl.REDU_REF_PSCH1 = dr["REDU_REF_PSCH1"].ToString();
                tbl.REDU_REF_PSIZE2 = dr["REDU_REF_PSIZE2"].ToString();
                tbl.REDU_REF_PSCH2 = dr["REDU_REF_PSCH2"].ToString();
            }
            dr.Close();

            // COOR_REF_PSIZEN is read as a double, while the size columns of the other tables are
            // kept as text.
            sGen.CII_COOR_TBLs.Clear();
            strSqls = "Select * from CII_COOR_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.CII_COOR_TBLs.Add(new CII_COOR_TBL());
                var tbl = sGen.CII_COOR_TBLs.Last();
                tbl.COOR_NODE = dr["COOR_NODE"].ToString().ToInt32();
                tbl.COOR_X = dr["COOR_X"].ToString().ToDouble();
                tbl.COOR_Y = dr["COOR_Y"].ToString().ToDouble();
                tbl.COOR_Z = dr["COOR_Z"].ToString().ToDouble();
                tbl.COOR_REF_PRINT = dr["COOR_REF_PRINT"].ToString().ToInt32();
                tbl.COOR_REF_PSIZEN = dr["COOR_REF_PSIZEN"].ToString().ToDouble();
                tbl.COOR_FID = dr["COOR_FID"].ToString().ToInt32();
                tbl.COOR_UNIT_L = dr["COOR_UNIT_L"].ToString();
            }
            dr.Close();

            // Segment rows carry start and end data side by side (SEGM_SNODE/SEGM_ENODE,
            // SEGM_SVX..SEGM_SVZ and SEGM_EVX..SEGM_EVZ). SEGM_EQ_NAME is the only column here
            // that maps empty text to null.
            sGen.REF_SEGM_TBLs.Clear();
            strSqls = "Select * from REF_SEGM_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.REF_SEGM_TBLs.Add(new REF_SEGM_TBL());
                var tbl = sGen.REF_SEGM_TBLs.Last();
                tbl.SEGM_ID = dr["SEGM_ID"].ToString().ToInt32();
                tbl.SEGM_SORT = dr["SEGM_SORT"].ToString().ToInt32();
                tbl.SEGM_HEADERTYPE = dr["SEGM_HEADERTYPE"].ToString().ToInt32();
                tbl.SEGM_MEMO = dr["SEGM_MEMO"].ToString();
                tbl.SEGM_REF_AVAIL = dr["SEGM_REF_AVAIL"].ToString().ToBool();
                tbl.SEGM_SNODE = dr["SEGM_SNODE"].ToString().ToInt32();
                tbl.SEGM_ENODE = dr["SEGM_ENODE"].ToString().ToInt32();
                tbl.SEGM_STYPE = dr["SEGM_STYPE"].ToString().ToInt32();
                tbl.SEGM_ETYPE = dr["SEGM_ETYPE"].ToString().ToInt32();
                tbl.SEGM_SPSIZE = dr["SEGM_SPSIZE"].ToString();
                tbl.SEGM_SVX = dr["SEGM_SVX"].ToString().ToDouble();
                tbl.SEGM_SVY = dr["SEGM_SVY"].ToString().ToDouble();
                tbl.SEGM_SVZ = dr["SEGM_SVZ"].ToString().ToDouble();
                tbl.SEGM_EPSIZE = dr["SEGM_EPSIZE"].ToString();
                tbl.SEGM_EVX = dr["SEGM_EVX"].ToString().ToDouble();
                tbl.SEGM_EVY = dr["SEGM_EVY"].ToString().ToDouble();
                tbl.SEGM_EVZ = dr["SEGM_EVZ"].ToString().ToDouble();
                tbl.SEGM_NUMEL = dr["SEGM_NUMEL"].ToString().ToInt32();
                tbl.SEGM_MINPSIZE = dr["SEGM_MINPSIZE"].ToString();
                tbl.SEGM_MAXPSIZE = dr["SEGM_MAXPSIZE"].ToString();
                tbl.SEGM_PART = dr["SEGM_PART"].ToString().ToInt32();
                tbl.SEGM_DUMMY_RBL = dr["SEGM_DUMMY_RBL"].ToString().ToDouble();
                tbl.SEGM_EQ_NAME = dr["SEGM_EQ_NAME"].ToString()!="" ? dr["SEGM_EQ_NAME"].ToString() : null;
                tbl.SEGM_VOL = dr["SEGM_VOL"].ToString().ToDouble();
            }
            dr.Close();

            // Pairs of old and new node numbers; NODE_NEW_NTL is kept as text.
            sGen.REF_NODEMAPP_TBLs.Clear();
            strSqls = "Select * from REF_NODEMAPP_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.REF_NODEMAPP_TBLs.Add(new REF_NODEMAPP_TBL());
                var tbl = sGen.REF_NODEMAPP_TBLs.Last();
                tbl.NODE_OLD = dr["NODE_OLD"].ToString().ToInt32();
                tbl.NODE_NEW = dr["NODE_NEW"].ToString().ToInt32();
                tbl.NODE_NEW_NTL = dr["NODE_NEW_NTL"].ToString();
            }
            dr.Close();

            sGen.REF_REST_TBLs.Clear();
            strSqls = "Select * from REF_REST_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.REF_REST_TBLs.Add(new REF_REST_TBL());
                var tbl = sGen.REF_REST_TBLs.Last();
                tbl.REST_NODE = dr["REST_NODE"].ToString().ToInt32();
                tbl.REST_MCOMP_NO = dr["REST_MCOMP_NO"].ToString().ToInt32();
                tbl.REST_MCOMP_TYPE = dr["REST_MCOMP_TYPE"].ToString().ToInt32();
                tbl.REST_CCOMP_NO = dr["REST_CCOMP_NO"].ToString().ToInt32();
                tbl.REST_R_PSIZE = dr["REST_R_PSIZE"].ToString();
                tbl.REST_TAG = dr["REST_TAG"].ToString();
                tbl.REST_TYPE = dr["REST_TYPE"].ToString().ToInt32();
                tbl.REST_TYPE_BACKUP = dr["REST_TYPE_BACKUP"].ToString().ToInt32();
                tbl.REST_GAP = dr["REST_GAP"].ToString().ToDouble();
                tbl.REST_MU = dr["REST_MU"].ToString().ToDouble();
                tbl.REST_REF_ID = dr["REST_REF_ID"].ToString().ToInt32();
                tbl.REST_REF_FID = dr["REST_REF_FID"].ToString().ToInt32();
                tbl.REST_D_BYUSER = dr["REST_D_BYUSER"].ToString().ToInt32();
                // REST_D_PSIZE, REST_D_PSIZE2 and REST_D_LEN become null when empty, while
                // REST_R_PSIZE and REST_TAG keep "".
                tbl.REST_D_PSIZE = dr["REST_D_PSIZE"].ToString()!= "" ? dr["REST_D_PSIZE"].ToString() : null;
                tbl.REST_D_PSIZE2 = dr["REST_D_PSIZE2"].ToString() != "" ? dr["REST_D_PSIZE2"].ToString() : null;
                tbl.REST_D_LEN = dr["REST_D_LEN"].ToString() != "" ? dr["REST_D_LEN"].ToString() : null;
                tbl.REST_D_CLA = dr["REST_D_CLA"].ToString().ToInt32();
                tbl.REST_MAPRULE_ID = dr["REST_MAPRULE_ID"].ToString().ToInt32();
            }
            dr.Close();

            // This list is a static member of LIB_MATL_TBL, not of sGen. Reloading therefore
            // replaces the material list for every reader of LIB_MATL_TBL.DB_MATL_TBLs, whichever
            // SGen is being loaded.
            LIB_MATL_TBL.DB_MATL_TBLs.Clear();
            strSqls = "Select * from DB_MATL_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                // MATL_ID is converted to an integer, while MATL_ID_AP stays text; empty text is
                // kept as "".
                LIB_MATL_TBL.DB_MATL_TBLs.Add(new DB_MATL_TBL());
                var grp = LIB_MATL_TBL.DB_MATL_TBLs.Last();
                grp.MATL_AVAIL = dr["MATL_AVAIL"].ToString().ToBool();
                grp.MATL_C2_DESC = dr["MATL_C2_DESC"].ToString();
                grp.MATL_GRADE = dr["MATL_GRADE"].ToString();
                grp.MATL_ID = dr["MATL_ID"].ToString().ToInt32();
                grp.MATL_ID_AP = dr["MATL_ID_AP"].ToString();
                grp.MATL_SPEC = dr["MATL_SPEC"].ToString();
                
            }
            dr.Close();

            // Line specification rows: the pressure and temperature min and max columns are
            // converted to doubles, while OPER_PRESS, OPER_TEMP, DGN_PRESS and DGN_TEMP are kept
            // as text.
            sGen.S_LINE_SPEC_TBLs.Clear();
            strSqls = "Select * from S_LINE_SPEC_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.S_LINE_SPEC_TBLs.Add(new S_LINE_SPEC_TBL());
                var tbl = sGen.S_LINE_SPEC_TBLs.Last();
                tbl.UNIT = dr["UNIT"].ToString();
                tbl.FLUID = dr["FLUID"].ToString();
                tbl.LINE = dr["LINE"].ToString();
                tbl.CLASS = dr["CLASS"].ToString();
                tbl.PSIZE = dr["PSIZE"].ToString();
                tbl.FROM_P = dr["FROM_P"].ToString();
                tbl.TO_P = dr["TO_P"].ToString();
                tbl.OPER_PRESS = dr["OPER_PRESS"].ToString();
                tbl.OPER_PRESS_MAX = dr["OPER_PRESS_MAX"].ToString().ToDouble();
                tbl.OPER_PRESS_MIN = dr["OPER_PRESS_MIN"].ToString().ToDouble();
                tbl.OPER_TEMP = dr["OPER_TEMP"].ToString();
                tbl.OPER_TEMP_MAX = dr["OPER_TEMP_MAX"].ToString().ToDouble();
                tbl.OPER_TEMP_MIN = dr["OPER_TEMP_MIN"].ToString().ToDouble();
                tbl.DGN_PRESS = dr["DGN_PRESS"].ToString();
                tbl.DGN_PRESS_MAX = dr["DGN_PRESS_MAX"].ToString().ToDouble();
                tbl.DGN_PRESS_MIN = dr["DGN_PRESS_MIN"].ToString().ToDouble();
                tbl.DGN_TEMP = dr["DGN_TEMP"].ToString();
                tbl.DGN_TEMP_MAX = dr["DGN_TEMP_MAX"].ToString().ToDouble();
                tbl.DGN_TEMP_MIN = dr["DGN_TEMP_MIN"].ToString().ToDouble();
                tbl.PHASE = dr["PHASE"].ToString();
                tbl.TEST_FLAG = dr["TEST_FLAG"].ToString() != "" ? dr["TEST_FLAG"].ToString() : null;
                tbl.TEST_HYD = dr["TEST_HYD"].ToString();
                tbl.TEST_PNU = dr["TEST_PNU"].ToString()!=""? dr["TEST_PNU"].ToString() : null;
                tbl.ITCODE = dr["ITCODE"].ToString();
                tbl.IMCODE = dr["IMCODE"].ToString() != "" ? dr["IMCODE"].ToString() : null;
                tbl.ITHICK = dr["ITHICK"] != DBNull.Value ? dr["ITHICK"].ToString().ToDouble(): 0.0;
                tbl.XRAY = dr["XRAY"].ToString() != "" ? dr["XRAY"].ToString() : null;
                tbl.SR = dr["SR"].ToString() != "" ? dr["SR"].ToString() : null;
                tbl.PTHK = dr["PTHK"].ToString().ToDouble();
                tbl.PID = dr["PID"].ToString();
                tbl.NOTEFOR_ISO = dr["NOTEFOR_ISO"].ToString();
                tbl.REMARK = dr["REMARK"].ToString() != "" ? dr["REMARK"].ToString() : null;
                tbl.T_SG = dr["T_SG"].ToString() != "" ? dr["T_SG"].ToString() : null;
                // HOLD_TEMP is set only when the text is non-empty and IsNumeric accepts it;
                // otherwise the property keeps the value a new S_LINE_SPEC_TBL starts with. The
                // empty catch also absorbs a missing column or a failed conversion, so one bad
                // value does not stop the load.
                try { 
                    if (dr["HOLD_TEMP"].ToString() != "")
                    {
                        if(dr["HOLD_TEMP"].ToString().IsNumeric())
                           tbl.HOLD_TEMP = dr["HOLD_TEMP"].ToString().ToDouble();
                    }
                }
                catch { }
                // Uses the same guarded read as HOLD_TEMP. For example, "" or any text IsNumeric
                // rejects leaves STEAMOUT_TEMP untouched, and only text that passes is converted
                // and stored.
                try
                {
                    if (dr["STEAMOUT_TEMP"].ToString() != "")
                    {
                        if (dr["STEAMOUT_TEMP"].ToString().IsNumeric())
                            tbl.STEAMOUT_TEMP = dr["STEAMOUT_TEMP"].ToString().ToDouble();
                    }
                }
                catch { }
                // NOTEFOR_ISO was already assigned above; this block overwrites it so that empty
                // text ends up as null. The value the row keeps is the one set here.
                try
                {
                    if (dr["NOTEFOR_ISO"].ToString() != "")
                    {
                        tbl.NOTEFOR_ISO = dr["NOTEFOR_ISO"].ToString();
                    }
                    else
                    {
                        tbl.NOTEFOR_ISO = null;

                    }
                }
                catch { }
            }
            dr.Close();

            // Source file list: for each row, the stored path is also used to look up the file on
            // disk.
            sGen.REF_FILES_TBLs.Clear();
            strSqls = "Select * from REF_FILES_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                sGen.REF_FILES_TBLs.Add(new REF_FILES_TBL());
                var tbl = sGen.REF_FILES_TBLs.Last();
                tbl.FILE_ID = dr["FILE_ID"].ToString().ToInt32();
                // FILE_PATH is read from the FILE_NAME column.
                tbl.FILE_PATH = dr["FILE_NAME"].ToString();
                tbl.FILE_ISO = dr["FILE_ISO"].ToString() != "" ? dr["FILE_ISO"].ToString() : null;
                tbl.FILE_NODE_FROM = dr["FILE_NODE_FROM"].ToString().ToInt32();
                tbl.FILE_NODE_TO = dr["FILE_NODE_TO"].ToString().ToInt32();

                // The timestamp comes from the file at tbl.FILE_PATH. GetLastWriteTime does not
                // throw for an absent file; it returns its fixed no-file time, so FILE_MODIFIED is
                // always set.
                string path = tbl.FILE_PATH;
                DateTime ddtt = File.GetLastWriteTime(path);
                tbl.FILE_MODIFIED = ddtt;
            }
            dr.Close();


            // Restraint-type priorities go into the static LIB_CONS_REST list, which is shared in
            // the same way as the material list above.
            LIB_CONS_REST.CONS_REST_TBLs.Clear();
            strSqls = "Select * from CONS_REST_TBL";
            dr = new OleDbCommand(strSqls, cn).ExecuteReader();
            while (dr.Read())
            {
                LIB_CONS_REST.CONS_REST_TBLs.Add(new CONS_REST_TBL());
                var tbl = LIB_CONS_REST.CONS_REST_TBLs.Last();
                tbl.REST_TYPE = dr["REST_TYPE"].ToString().ToInt32();
                tbl.PRIORITY = dr["PRIORITY"].ToString().ToInt32();
            }
            dr.Close();



            // The connection is closed only here, after the last reader; the local reference is
            // then dropped.
            cn.Close();
            cn = null;

        }
        /// <summary>
        /// Points sGen at the given instance and passes a fixed database path to
        /// DBBackup_EQ(string); no file is copied here.
        /// </summary>
        public static void DBBackup_For_Test(SGen _sgen)
        {
            sGen = _sgen;
            
            string DBFullPath = "C:\\Users\\pipeuser\\Documents\\S-Gen\\S-Gen(WPF).mdb";

            DBBackup_EQ(DBFullPath);
        }

        /// <summary>
        /// Overwrites the fixed backup file with a copy of the fixed source file, then passes the
        /// copy's path to DBBackup_EQ(string). This method neither reads nor sets sGen.
        /// </summary>
        public static void DBBackup_EQ()
        {
            string DBFullPath = "C:\\Users\\pipeuser\\Documents\\S-Gen(WPF)_.mdb";
            string DBBackupPath = "C:\\Users\\pipeuser\\Documents\\S-Gen(WPF)_EQ.mdb";

            // overwrite is true, so an existing backup file is replaced. File.Copy throws if the
            // source file is missing, and the call below is then never reached.
            File.Copy(DBFullPath, DBBackupPath, true);

            DBBackup_EQ(DBBackupPath);
        }

        public static void DBBackup_EQ(string dbPath)
        {
        }

    }
}

/*
 * Writes the program's current in-memory tables into a fixed Access database file in the user's
 * Documents folder, replacing what that file held before. Backup opens one ADODB connection
 * through the ACE OLEDB provider and first empties every table in its list. It then refills the
 * tables one at a time. For each table it opens a single reused Recordset on "Select * from" that
 * table, adds one new record per source row, copies each property into its column, and closes the
 * Recordset again. Most rows come from the SGen instance passed in, but the category, material, RB
 * and CONS_REST rows come from static LIB_ collections. The emptying has to finish before any
 * refilling starts, and each Recordset has to be closed before the next one is opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ADODB;
using RalleTro.Tools;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalleTro.Extensions;

namespace S_Gen
{
    /// <summary>
    /// Holds only the static Backup routine and keeps no fields. The connection, the Recordset and
    /// the table list all live inside the method, so repeated calls share nothing in memory; they
    /// share only the one database file on disk.
    /// </summary>
    public static class DBBackup_SGen
    {
        /// <summary>
        /// Replaces the contents of the backup database with the rows currently held by bSGen and
        /// by the static LIB_ collections. The .mdb file must already exist and contain every
        /// listed table and every column named below, because nothing here creates tables or
        /// columns. bSGen and each collection read from it must be non-null, since none of them is
        /// checked. There is no exception handling. Any failure propagates to the caller, the Close
        /// at the end is skipped, and the tables processed so far stay emptied or partly rewritten.
        /// </summary>
        public static void Backup(SGen bSGen)
        {
                // Drives only the delete loop further down: each name here is emptied on every
                // backup. A table with a fill section but no entry here would keep its old rows
                // and gain the new ones beside them. A table listed here with no fill section ends
                // up empty after a backup. The list order is the delete order, and the fill
                // sections below follow their own order.
                List<string> tables = new List<string>();
                tables.Add("CII_VERS_TBL");
                tables.Add("CII_CONT_TBL");
                tables.Add("CII_EL_TBL");
                tables.Add("CII_NODENAME_TBL");
                tables.Add("REF_NODENAME_TBL");
                tables.Add("CII_BEND_TBL");
                tables.Add("CII_RIGID_TBL");
                tables.Add("CII_EXPJT_TBL");
                tables.Add("CII_REST_TBL");
                tables.Add("CII_DISP_TBL");
                tables.Add("CII_FORC_TBL");
                // CII_UNIF_TBL has no fill section further down, so a backup leaves it empty.
                tables.Add("CII_UNIF_TBL");
                tables.Add("CII_WIND_TBL");
                tables.Add("CII_OFFS_TBL");
                tables.Add("CII_ALLO_TBL");
                tables.Add("CII_SIFS_TBL");
                tables.Add("CII_REDU_TBL");
                tables.Add("CII_FLAN_TBL");
                tables.Add("CII_NOZZ_TBL");
                // Only CII_HGRD_TBL is refilled below; CII_HGRO_TBL is emptied here and stays
                // empty.
                tables.Add("CII_HGRO_TBL");
                tables.Add("CII_HGRD_TBL");
                // CII_EXEC_TBL is cleared here and nothing is written to it afterwards.
                tables.Add("CII_EXEC_TBL");
                tables.Add("CII_UNIT_TBL");
                tables.Add("CII_COOR_TBL");
                tables.Add("SOURCE_TBL");
                // PXF_CATES_TBL is emptied but, unlike the next two category tables, it is not
                // refilled from any collection.
                tables.Add("PXF_CATES_TBL");
                // PCF_CATES_TBL and IDF_CATES_TBL are refilled from the static LIB_PCF_CATES and
                // LIB_IDF_CATES collections, not from bSGen.
                tables.Add("PCF_CATES_TBL");
                tables.Add("IDF_CATES_TBL");
                tables.Add("REF_SEGM_TBL");
                tables.Add("REF_NODEMAPP_TBL");
                tables.Add("REF_REST_TBL");
                // DB_MATL_TBL and DB_RB_TBL are refilled from LIB_MATL_TBL and LIB_RB_TBL. Their
                // backup therefore reflects whatever library data is loaded in memory at call
                // time, whatever project bSGen holds.
                tables.Add("DB_MATL_TBL");
                tables.Add("DB_RB_TBL");
                tables.Add("OPT_RB_TBL");
                tables.Add("OPT_PIPE_TBL");
                tables.Add("OPT_LINE_TBL");
                tables.Add("REF_MATL_TBL");
                tables.Add("MERG_TBL");
                tables.Add("NTL_PIPEPROP_TBL");
                // The three S_ spec tables take the job number from bSGen.JOBNO for every row
                // instead of from the row objects.
                tables.Add("S_LINE_SPEC_TBL");
                tables.Add("S_PIPE_SPEC_TBL");
                tables.Add("S_INSUL_SPEC_TBL");
                tables.Add("REF_FILES_TBL");
                // CONS_REST_TBL is refilled from LIB_CONS_REST, another static source that does
                // not depend on bSGen.
                tables.Add("CONS_REST_TBL");
                tables.Add("REF_DUMMY_TBL");
                tables.Add("REF_EQ_TBL");
                // ORI_REST_TBL is last in the delete list, but it is filled before the two S_ spec
                // tables at the end of the method.
                tables.Add("ORI_REST_TBL");

                // Reused for every statement; each table section overwrites it just before opening
                // its Recordset.
                string sql;
                // Out target for the records-affected count returned by each Execute; each call
                // overwrites the Type.Missing start value.
                object a = Type.Missing;
                // Environment.SpecialFolder.Personal resolves to the user's Documents folder, so
                // the target is S-Gen(WPF).mdb in its S-Gen subfolder, and the caller cannot
                // choose another file. The file is opened and never created. If the file or folder
                // is missing, Open fails before any table is touched.
                string conStr_file = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\S-Gen\\S-Gen(WPF).mdb"; //DB파일 저장경로할당
                Connection cn__temp = new Connection();

                // The ACE OLEDB 12.0 provider must be installed with the same bitness as the
                // running process, or Open fails. The database password travels in the Jet
                // OLEDB:Database Password property, so the Open call below passes no credentials
                // of its own.
                string conStr = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source="
                                + conStr_file + "; Jet OLEDB:Database Password = <DB_PASSWORD>";

                cn__temp.ConnectionString = conStr;
                // The empty user ID and password leave authentication to the connection string.
                // The -1 option is the unspecified connect option, which opens synchronously, so
                // the delete loop can run as soon as this returns.
                cn__temp.Open("", "", "", -1);

                // One Recordset serves every table in turn. ADO raises an error when Open is
                // called on a Recordset that is still open, so every table section ends with Close
                // before the next Open.
                Recordset rs = new Recordset();  // Recordset 객체를 생성합니다.

                // Empties every listed table before any row is written; this step is what makes
                // the method replace data instead of appending to it. Each Execute takes effect at
                // once and no transaction wraps the method. If a later step throws, the tables
                // deleted so far stay empty or only partly refilled.
                for (int i = 0; i < tables.Count; i++)
                {
                    // Access SQL accepts the asterisk in Delete * From. The table name is
                    // concatenated only from the fixed list above.
                    sql = "Delete * From " + tables[i];
                    // The -1 option leaves the command type unspecified, so the provider works out
                    // for itself that the text is a command to run.
                    cn__temp.Execute(sql, out a, -1);
                }


                // The delete loop has just emptied CII_VERS_TBL, so this Select returns no rows.
                // It only provides an updatable Recordset, shaped like the table, to add records
                // into.
                sql = "Select * from CII_VERS_TBL";
                // A static cursor with optimistic locking is updatable, which AddNew requires.
                // Optimistic locking is immediate-update mode, so each record is written as soon
                // as Update or the next AddNew saves it instead of being held for a batch.
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                // One new record is created per source row. Keys are not checked here, so a
                // duplicate that breaks a unique index in the table makes the save fail with an
                // ADO error.
                foreach (var r0 in bSGen.CII_VERS_TBLs)
                {
                    // AddNew starts a blank record. If a new record is still pending, ADO saves it
                    // first, so inside the loop each AddNew commits the previous row. With three
                    // rows, the second AddNew saves row one, the third saves row two, and the
                    // Update after the loop saves row three.
                    rs.AddNew(Type.Missing, Type.Missing);
                    // Field names must match the table's column names exactly. An unknown name
                    // makes ADO throw at this assignment. A value the column type cannot hold
                    // fails either at assignment or when the record is saved.
                    rs.Fields["VERS_LN_KEY"].Value = r0.VERS_LN_KEY;
                    rs.Fields["VERS_CONTENTS"].Value = r0.VERS_CONTENTS;
                }
                // With an empty source no AddNew ran and no new record is pending, so the guard
                // skips Update. With exactly one row, that row is written only by this call.
                if (bSGen.CII_VERS_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing); // 이전 내용을 업데이트 합니다.
                // Closing frees the shared Recordset so the same object can be opened on the next
                // table.
                rs.Close();

                // CII_CONT_TBL has the same two-column shape as CII_VERS_TBL, copied from
                // bSGen.CII_CONT_TBLs.
                sql = "Select * from CII_CONT_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_CONT_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["CONT_LN_KEY"].Value = r0.CONT_LN_KEY;
                    rs.Fields["CONT_CONTENTS"].Value = r0.CONT_CONTENTS;
                }
                if (bSGen.CII_CONT_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing); // 이전 내용을 업데이트 합니다.
                rs.Close();
                // CII_EL_TBL is the widest table written here. Every column set below must exist
                // in the .mdb, and any column of the table not named here gets whatever a new
                // record holds by default.
                sql = "Select * from CII_EL_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                // ToList builds a new list before the loop, so the loop walks a fixed snapshot of
                // the element rows. The Count check after the loop still reads bSGen.CII_EL_TBLs
                // itself, not this snapshot.
                foreach (var r0 in bSGen.CII_EL_TBLs.ToList())
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["EL_ID"].Value = r0.EL_ID;
                    rs.Fields["EL_REF_SEGNO"].Value = r0.EL_REF_SEGNO;
                    rs.Fields["EL_REF_SORT"].Value = r0.EL_REF_SORT;
                    rs.Fields["EL_REF_FID"].Value = r0.EL_REF_FID;

                    // The blank lines only group the assignments for reading. ADO matches values
                    // to columns by name, so the order of these assignments has no effect on the
                    // saved record.
                    rs.Fields["EL_FROM"].Value = r0.EL_FROM;
                    rs.Fields["EL_TO"].Value = r0.EL_TO;
                    rs.Fields["EL_DX"].Value = r0.EL_DX;
                    rs.Fields["EL_DY"].Value = r0.EL_DY;
                    rs.Fields["EL_DZ"].Value = r0.EL_DZ;
                    rs.Fields["EL_OD"].Value = r0.EL_OD;
                    rs.Fields["EL_THK"].Value = r0.EL_THK;
                    rs.Fields["EL_INSULTHK"].Value = r0.EL_INSULTHK;
                    rs.Fields["EL_CA"].Value = r0.EL_CA;
                    rs.Fields["EL_T1"].Value = r0.EL_T1;

                    rs.Fields["EL_T2"].Value = r0.EL_T2;
                    rs.Fields["EL_T3"].Value = r0.EL_T3;
                    rs.Fields["EL_T4"].Value = r0.EL_T4;
                    rs.Fields["EL_T5"].Value = r0.EL_T5;
                    rs.Fields["EL_T6"].Value = r0.EL_T6;
                    rs.Fields["EL_T7"].Value = r0.EL_T7;
                    rs.Fields["EL_T8"].Value = r0.EL_T8;
                    rs.Fields["EL_T9"].Value = r0.EL_T9;
                    rs.Fields["EL_P1"].Value = r0.EL_P1;
                    rs.Fields["EL_P2"].Value = r0.EL_P2;

                    rs.Fields["EL_P3"].Value = r0.EL_P3;
                    rs.Fields["EL_P4"].Value = r0.EL_P4;
                    rs.Fields["EL_P5"].Value = r0.EL_P5;
                    rs.Fields["EL_P6"].Value = r0.EL_P6;
                    rs.Fields["EL_P7"].Value = r0.EL_P7;
                    rs.Fields["EL_P8"].Value = r0.EL_P8;
                    rs.Fields["EL_P9"].Value = r0.EL_P9;
                    rs.Fields["EL_HE1"].Value = r0.EL_HE1;
                    rs.Fields["EL_HE2"].Value = r0.EL_HE2;
                    rs.Fields["EL_HE3"].Value = r0.EL_HE3;

                    rs.Fields["EL_HE4"].Value = r0.EL_HE4;
                    rs.Fields["EL_HE5"].Value = r0.EL_HE5;
                    rs.Fields["EL_HE6"].Value = r0.EL_HE6;
                    rs.Fields["EL_HE7"].Value = r0.EL_HE7;
                    rs.Fields["EL_HE8"].Value = r0.EL_HE8;
                    rs.Fields["EL_HE9"].Value = r0.EL_HE9;
                    rs.Fields["EL_E"].Value = r0.EL_E;
                    rs.Fields["EL_PR"].Value = r0.EL_PR;
                    rs.Fields["EL_PD"].Value = r0.EL_PD;
                    rs.Fields["EL_INSULD"].Value = r0.EL_INSULD;

                    rs.Fields["EL_FD"].Value = r0.EL_FD;
                    rs.Fields["EL_PMT"].Value = r0.EL_PMT;
                    rs.Fields["EL_MMT"].Value = r0.EL_MMT;
                    rs.Fields["EL_SW"].Value = r0.EL_SW;
                    rs.Fields["EL_HP"].Value = r0.EL_HP;
                    // Column EL_8_4 is filled from property EL_wL. The two names differ, so
                    // renaming either one must keep this pairing intact.
                    rs.Fields["EL_8_4"].Value = r0.EL_wL;
                    rs.Fields["EL_BENDAUX"].Value = r0.EL_BENDAUX;
                    rs.Fields["EL_RBAUX"].Value = r0.EL_RBAUX;
                    rs.Fields["EL_EJAUX"].Value = r0.EL_EJAUX;
                    rs.Fields["EL_RESAUX"].Value = r0.EL_RESAUX;

                    rs.Fields["EL_DISAUX"].Value = r0.EL_DISAUX;
                    rs.Fields["EL_FORAUX"].Value = r0.EL_FORAUX;
                    rs.Fields["EL_UNIAUX"].Value = r0.EL_UNIAUX;
                    rs.Fields["EL_WINAUX"].Value = r0.EL_WINAUX;
                    rs.Fields["EL_OFFAUX"].Value = r0.EL_OFFAUX;
                    rs.Fields["EL_ALLOWAUX"].Value = r0.EL_ALLOWAUX;
                    rs.Fields["EL_INTERSAUX"].Value = r0.EL_INTERSAUX;
                    rs.Fields["EL_NNAMEAUX"].Value = r0.EL_NNAMEAUX;
                    rs.Fields["EL_REDAUX"].Value = r0.EL_REDAUX;
                    rs.Fields["EL_FLGAUX"].Value = r0.EL_FLGAUX;

                    rs.Fields["EL_MATCODE"].Value = r0.EL_MATCODE;
                    rs.Fields["EL_REF_CLASS"].Value = r0.EL_REF_CLASS;
                    rs.Fields["EL_REF_PIPESPEC"].Value = r0.EL_REF_PIPESPEC;
                    rs.Fields["EL_REF_PSIZE"].Value = r0.EL_REF_PSIZE;
                    rs.Fields["EL_REF_PSCH"].Value = r0.EL_REF_PSCH;
                    rs.Fields["EL_REF_LINENO"].Value = r0.EL_REF_LINENO;
                    rs.Fields["EL_REF_AREA"].Value = r0.EL_REF_AREA;
                    rs.Fields["EL_REF_COMP_NO"].Value = r0.EL_REF_COMP_NO;
                    rs.Fields["EL_REF_GASKET"].Value = r0.EL_REF_GASKET;
                    rs.Fields["EL_REF_BRAN"].Value = r0.EL_REF_BRAN;

                    rs.Fields["EL_REF_RBL"].Value = r0.EL_REF_RBL;
                    rs.Fields["EL_REF_VX"].Value = r0.EL_REF_VX;
                    rs.Fields["EL_REF_VY"].Value = r0.EL_REF_VY;
                    rs.Fields["EL_REF_VZ"].Value = r0.EL_REF_VZ;
                    rs.Fields["EL_REF_AVAIL"].Value = r0.EL_REF_AVAIL;
                    rs.Fields["EL_REF_NTL_ID"].Value = r0.EL_REF_NTL_ID;
                    rs.Fields["EL_UNIT_L"].Value = r0.EL_UNIT_L;
                }
                // Saves the final element record; the call is skipped when bSGen.CII_EL_TBLs has
                // no entries.
                if (bSGen.CII_EL_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_NODENAME_TBL gets three columns per row from bSGen.CII_NODENAME_TBLs.
                sql = "Select * from CII_NODENAME_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_NODENAME_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["NNAM_ID"].Value = r0.NNAM_ID;
                    rs.Fields["NNAM_FROM"].Value = r0.NNAM_FROM;
                    rs.Fields["NNAM_TO"].Value = r0.NNAM_TO;
                }
                if (bSGen.CII_NODENAME_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_NODENAME_TBL reuses the NNAM_ID column name of CII_NODENAME_TBL, but it is a
                // separate table with its own source, bSGen.REF_NODENAME_TBLs.
                sql = "Select * from REF_NODENAME_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_NODENAME_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["NNAM_ID"].Value = r0.NNAM_ID;
                    rs.Fields["NNAM_NODE"].Value = r0.NNAM_NODE;
                    rs.Fields["NNAM_NODE_ORG"].Value = r0.NNAM_NODE_ORG;
                    rs.Fields["NNAM_ORG"].Value = r0.NNAM_ORG;
                    rs.Fields["NNAM_SHOW"].Value = r0.NNAM_SHOW;
                    rs.Fields["NNAM_FACE"].Value = r0.NNAM_FACE;
                }
                if (bSGen.REF_NODENAME_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_BEND_TBL rows come from bSGen.CII_BEND_TBLs, and each property is copied
                // unchanged into the column of the same name.
                sql = "Select * from CII_BEND_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_BEND_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["BEND_ID"].Value = r0.BEND_ID;
                    rs.Fields["BEND_R"].Value = r0.BEND_R;
                    rs.Fields["BEND_TYPE"].Value = r0.BEND_TYPE;
                    rs.Fields["BEND_ANG1"].Value = r0.BEND_ANG1;
                    rs.Fields["BEND_NODE1"].Value = r0.BEND_NODE1;
                    rs.Fields["BEND_ANG2"].Value = r0.BEND_ANG2;
                    rs.Fields["BEND_NODE2"].Value = r0.BEND_NODE2;
                    rs.Fields["BEND_ANG3"].Value = r0.BEND_ANG3;
                    rs.Fields["BEND_NODE3"].Value = r0.BEND_NODE3;
                    rs.Fields["BEND_MITER"].Value = r0.BEND_MITER;
                    rs.Fields["BEND_THK"].Value = r0.BEND_THK;
                    rs.Fields["BEND_SEAM"].Value = r0.BEND_SEAM;
                    rs.Fields["BEND_FLEX"].Value = r0.BEND_FLEX;
                    rs.Fields["BEND_REF_NODE"].Value = r0.BEND_REF_NODE;
                    rs.Fields["BEND_CONN"].Value = r0.BEND_CONN;
                    rs.Fields["BEND_INTERSAUX"].Value = r0.BEND_INTERSAUX;
                    rs.Fields["BEND_DEG"].Value = r0.BEND_DEG;
                    rs.Fields["BEND_UNIT_L"].Value = r0.BEND_UNIT_L;
                }
                if (bSGen.CII_BEND_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_RIGID_TBL rows come from bSGen.CII_RIGID_TBLs, copied name for name in the
                // same way.
                sql = "Select * from CII_RIGID_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_RIGID_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["RIGI_ID"].Value = r0.RIGI_ID;
                    rs.Fields["RIGI_WGT"].Value = r0.RIGI_WGT;
                    rs.Fields["RIGI_WGT_SOUR"].Value = r0.RIGI_WGT_SOUR;
                    rs.Fields["RIGI_REF_TAG"].Value = r0.RIGI_REF_TAG;
                    rs.Fields["RIGI_REF_CONN"].Value = r0.RIGI_REF_CONN;
                    rs.Fields["RIGI_REF_PSIZE"].Value = r0.RIGI_REF_PSIZE;
                    rs.Fields["RIGI_REF_RATI"].Value = r0.RIGI_REF_RATI;
                    rs.Fields["RIGI_REF_CLASS"].Value = r0.RIGI_REF_CLASS;
                    rs.Fields["RIGI_REF_COMP_NO"].Value = r0.RIGI_REF_COMP_NO;
                    rs.Fields["RIGI_REF_RBL"].Value = r0.RIGI_REF_RBL;
                    rs.Fields["RIGI_REF_NODE"].Value = r0.RIGI_REF_NODE;
                    rs.Fields["RIGI_REF_DESC"].Value = r0.RIGI_REF_DESC;
                    rs.Fields["RIGI_REF_FACE"].Value = r0.RIGI_REF_FACE;
                    rs.Fields["RIGI_REF_AVAIL"].Value = r0.RIGI_REF_AVAIL;
                    rs.Fields["RIGI_UNIT_L"].Value = r0.RIGI_UNIT_L;
                    rs.Fields["RIGI_UNIT_WEIGHT"].Value = r0.RIGI_UNIT_WEIGHT;
                    rs.Fields["RIGI_UNIT_WEIGHT_FOR_C2"].Value = r0.RIGI_UNIT_WEIGHT_FOR_C2;
                }
                if (bSGen.CII_RIGID_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // CII_EXPJT_TBL gets six columns per row from bSGen.CII_EXPJT_TBLs.
                sql = "Select * from CII_EXPJT_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_EXPJT_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["EXPJ_ID"].Value = r0.EXPJ_ID;
                    rs.Fields["EXPJ_AX_STIFF"].Value = r0.EXPJ_AX_STIFF;
                    rs.Fields["EXPJ_TRANS_STIFF"].Value = r0.EXPJ_TRANS_STIFF;
                    rs.Fields["EXPJ_BEND_STIFF"].Value = r0.EXPJ_BEND_STIFF;
                    rs.Fields["EXPJ_TOR_STIFF"].Value = r0.EXPJ_TOR_STIFF;
                    rs.Fields["EXPJ_EFF_DIA"].Value = r0.EXPJ_EFF_DIA;
                }
                if (bSGen.CII_EXPJT_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_REST_TBL rows come from bSGen.CII_REST_TBLs. REF_REST_TBL and ORI_REST_TBL,
                // filled later, use other sources and other column sets even where column names
                // overlap.
                sql = "Select * from CII_REST_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);

                foreach (var r0 in bSGen.CII_REST_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["REST_ID"].Value = r0.REST_ID;
                    rs.Fields["REST_ID_SUB"].Value = r0.REST_ID_SUB;
                    rs.Fields["REST_NODE"].Value = r0.REST_NODE;
                    rs.Fields["REST_TYPE"].Value = r0.REST_TYPE;
                    rs.Fields["REST_STIFF"].Value = r0.REST_STIFF;
                    rs.Fields["REST_GAP"].Value = r0.REST_GAP;
                    rs.Fields["REST_MU"].Value = r0.REST_MU;
                    rs.Fields["REST_CNODE"].Value = r0.REST_CNODE;
                    rs.Fields["REST_DIR_X"].Value = r0.REST_DIR_X;
                    rs.Fields["REST_DIR_Y"].Value = r0.REST_DIR_Y;
                    rs.Fields["REST_DIR_Z"].Value = r0.REST_DIR_Z;
                }
                if (bSGen.CII_REST_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // CII_DISP_TBL gets three columns per row from bSGen.CII_DISP_TBLs.
                sql = "Select * from CII_DISP_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_DISP_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["DISP_ID"].Value = r0.DISP_ID;
                    rs.Fields["DISP_LN_KEY"].Value = r0.DISP_LN_KEY;
                    rs.Fields["DISP_CONTENTS"].Value = r0.DISP_CONTENTS;
                }
                if (bSGen.CII_DISP_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_FORC_TBL has the same three-column shape as CII_DISP_TBL, with its own
                // source collection.
                sql = "Select * from CII_FORC_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_FORC_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["FORC_ID"].Value = r0.FORC_ID;
                    rs.Fields["FORC_LN_KEY"].Value = r0.FORC_LN_KEY;
                    rs.Fields["FORC_CONTENTS"].Value = r0.FORC_CONTENTS;
                }
                if (bSGen.CII_FORC_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                
                // CII_WIND_TBL gets two columns per row from bSGen.CII_WIND_TBLs.
                sql = "Select * from CII_WIND_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_WIND_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["WIND_ID"].Value = r0.WIND_ID;
                    rs.Fields["WIND_CONTENTS"].Value = r0.WIND_CONTENTS;
                }
                if (bSGen.CII_WIND_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_OFFS_TBL gets two columns per row from bSGen.CII_OFFS_TBLs.
                sql = "Select * from CII_OFFS_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_OFFS_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["OFFS_ID"].Value = r0.OFFS_ID;
                    rs.Fields["OFFS_CONTENTS"].Value = r0.OFFS_CONTENTS;
                }
                if (bSGen.CII_OFFS_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_ALLO_TBL gets three columns per row from bSGen.CII_ALLO_TBLs.
                sql = "Select * from CII_ALLO_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_ALLO_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["ALLO_ID"].Value = r0.ALLO_ID;
                    rs.Fields["ALLO_LN_KEY"].Value = r0.ALLO_LN_KEY;
                    rs.Fields["ALLO_CONTENTS"].Value = r0.ALLO_CONTENTS;
                }
                if (bSGen.CII_ALLO_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_SIFS_TBL rows come from bSGen.CII_SIFS_TBLs, each property going to the
                // column of the same name.
                sql = "Select * from CII_SIFS_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_SIFS_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["SIFS_ID"].Value = r0.SIFS_ID;
                    rs.Fields["SIFS_LN_KEY"].Value = r0.SIFS_LN_KEY;
                    rs.Fields["SIFS_CONTENTS"].Value = r0.SIFS_CONTENTS;
                    rs.Fields["SIFS_REF_NODE"].Value = r0.SIFS_REF_NODE;
                    rs.Fields["SIFS_REF_TYPECODE"].Value = r0.SIFS_REF_TYPECODE;
                    rs.Fields["SIFS_REF_TYPECODE_SBORE"].Value = r0.SIFS_REF_TYPECODE_SBORE;
                    rs.Fields["SIFS_BR_ELID"].Value = r0.SIFS_BR_ELID;
                    rs.Fields["SIFS_BR_OD"].Value = r0.SIFS_BR_OD;
                    rs.Fields["SIFS_BR_PSIZE"].Value = r0.SIFS_BR_PSIZE;
                    rs.Fields["SIFS_COMP_NO"].Value = r0.SIFS_COMP_NO;
                    rs.Fields["SIFS_MULTI_BR"].Value = r0.SIFS_MULTI_BR;
                }
                if (bSGen.CII_SIFS_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // CII_REDU_TBL rows come from bSGen.CII_REDU_TBLs, copied name for name.
                sql = "Select * from CII_REDU_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_REDU_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["REDU_ID"].Value = r0.REDU_ID;
                    rs.Fields["REDU_DIA2"].Value = r0.REDU_DIA2;
                    rs.Fields["REDU_THK2"].Value = r0.REDU_THK2;
                    rs.Fields["REDU_ALPHA"].Value = r0.REDU_ALPHA;
                    rs.Fields["REDU_R1"].Value = r0.REDU_R1;
                    rs.Fields["REDU_R2"].Value = r0.REDU_R2;
                    rs.Fields["REDU_REF_FROM"].Value = r0.REDU_REF_FROM;
                    rs.Fields["REDU_REF_TO"].Value = r0.REDU_REF_TO;
                    rs.Fields["REDU_REF_COMP_NO"].Value = r0.REDU_REF_COMP_NO;
                    rs.Fields["REDU_REF_LINENO"].Value = r0.REDU_REF_LINENO;
                    rs.Fields["REDU_REF_DIA1"].Value = r0.REDU_REF_DIA1;
                    rs.Fields["REDU_REF_THK1"].Value = r0.REDU_REF_THK1;
                    rs.Fields["REDU_REF_PSIZE1"].Value = r0.REDU_REF_PSIZE1;
                    rs.Fields["REDU_REF_PSCH1"].Value = r0.REDU_REF_PSCH1;
                    rs.Fields["REDU_REF_PSIZE2"].Value = r0.REDU_REF_PSIZE2;
                    rs.Fields["REDU_REF_PSCH2"].Value = r0.REDU_REF_PSCH2;
                }
                if (bSGen.CII_REDU_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // In CII_FLAN_TBL, FLAN_CONTENTS is the only column given a fallback value.
                sql = "Select * from CII_FLAN_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_FLAN_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["FLAN_ID"].Value = r0.FLAN_ID;
                    rs.Fields["FLAN_LN_KEY"].Value = r0.FLAN_LN_KEY;
                    // A null FLAN_CONTENTS is replaced by an empty string before assignment.
                    // FLAN_ID and FLAN_LN_KEY pass their values through unchanged.
                    rs.Fields["FLAN_CONTENTS"].Value = r0.FLAN_CONTENTS ?? "";
                }
                if (bSGen.CII_FLAN_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // Only NOZZ_ID is assigned in CII_NOZZ_TBL, so any other columns of that table
                // take a new record's defaults.
                sql = "Select * from CII_NOZZ_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_NOZZ_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["NOZZ_ID"].Value = r0.NOZZ_ID;
                }
                if (bSGen.CII_NOZZ_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // CII_HGRD_TBL rows come from bSGen.CII_HGRD_TBLs, one column per property of the
                // same name.
                sql = "Select * from CII_HGRD_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_HGRD_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["HGRD_ID"].Value = r0.HGRD_ID;
                    rs.Fields["HGRD_NODE"].Value = r0.HGRD_NODE;
                    rs.Fields["HGRD_STIFF"].Value = r0.HGRD_STIFF;
                    rs.Fields["HGRD_VAR"].Value = r0.HGRD_VAR;
                    rs.Fields["HGRD_RIG"].Value = r0.HGRD_RIG;
                    rs.Fields["HGRD_MXSPACE"].Value = r0.HGRD_MXSPACE;
                    rs.Fields["HGRD_COLDL1"].Value = r0.HGRD_COLDL1;
                    rs.Fields["HGRD_HOTL1"].Value = r0.HGRD_HOTL1;
                    rs.Fields["HGRD_USEROL"].Value = r0.HGRD_USEROL;
                    rs.Fields["HGRD_MXTRAVEL"].Value = r0.HGRD_MXTRAVEL;
                    rs.Fields["HGRD_IMULTIOPTS"].Value = r0.HGRD_IMULTIOPTS;
                    rs.Fields["HGRD_CONSTANT"].Value = r0.HGRD_CONSTANT;
                    rs.Fields["HGRD_FREEN1"].Value = r0.HGRD_FREEN1;
                    rs.Fields["HGRD_FREEN2"].Value = r0.HGRD_FREEN2;
                    rs.Fields["HGRD_DOF1"].Value = r0.HGRD_DOF1;
                    rs.Fields["HGRD_DOF2"].Value = r0.HGRD_DOF2;
                    rs.Fields["HGRD_NUM"].Value = r0.HGRD_NUM;
                    rs.Fields["HGRD_TABLE"].Value = r0.HGRD_TABLE;
                    rs.Fields["HGRD_SHORT"].Value = r0.HGRD_SHORT;
                    rs.Fields["HGRD_CNODE"].Value = r0.HGRD_CNODE;
                }
                if (bSGen.CII_HGRD_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // CII_UNIT_TBL gets two columns per row from bSGen.CII_UNIT_TBLs.
                sql = "Select * from CII_UNIT_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_UNIT_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["UNIT_LN_KEY"].Value = r0.UNIT_LN_KEY;
                    rs.Fields["UNIT_CONTENTS"].Value = r0.UNIT_CONTENTS;
                }
                if (bSGen.CII_UNIT_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // CII_COOR_TBL gets one record per entry in bSGen.CII_COOR_TBLs.
                sql = "Select * from CII_COOR_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.CII_COOR_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["COOR_NODE"].Value = r0.COOR_NODE;
                    rs.Fields["COOR_X"].Value = r0.COOR_X;
                    rs.Fields["COOR_Y"].Value = r0.COOR_Y;
                    rs.Fields["COOR_Z"].Value = r0.COOR_Z;
                    rs.Fields["COOR_REF_PRINT"].Value = r0.COOR_REF_PRINT;
                    rs.Fields["COOR_REF_PSIZEN"].Value = r0.COOR_REF_PSIZEN;
                    rs.Fields["COOR_FID"].Value = r0.COOR_FID;
                    rs.Fields["COOR_UNIT_L"].Value = r0.COOR_UNIT_L;
                }
                if (bSGen.CII_COOR_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // SOURCE_TBL rows come from bSGen.SOURCE_TBLs, each property copied to the column
                // of the same name.
                sql = "Select * from SOURCE_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.SOURCE_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["SOUR_LN"].Value = r0.SOUR_LN;
                    rs.Fields["SOUR_FID"].Value = r0.SOUR_FID;
                    rs.Fields["SOUR_CATE"].Value = r0.SOUR_CATE;
                    rs.Fields["SOUR_CONTENTS"].Value = r0.SOUR_CONTENTS;
                    rs.Fields["SOUR_COMP_NO"].Value = r0.SOUR_COMP_NO;
                    rs.Fields["SOUR_NODE"].Value = r0.SOUR_NODE;
                    rs.Fields["SOUR_NODE2"].Value = r0.SOUR_NODE2;
                    rs.Fields["SOUR_NODE_TYPE"].Value = r0.SOUR_NODE_TYPE;
                    rs.Fields["SOUR_MATL_ID"].Value = r0.SOUR_MATL_ID;
                    rs.Fields["SOUR_PSIZEN"].Value = r0.SOUR_PSIZEN;
                    rs.Fields["SOUR_PSIZEN2"].Value = r0.SOUR_PSIZEN2;
                    rs.Fields["SOUR_COORD"].Value = r0.SOUR_COORD;
                    rs.Fields["SOUR_COORD2"].Value = r0.SOUR_COORD2;
                    rs.Fields["SOUR_CATEN"].Value = r0.SOUR_CATEN;
                    rs.Fields["SOUR_LINENO"].Value = r0.SOUR_LINENO;
                    rs.Fields["SOUR_AREA"].Value = r0.SOUR_AREA;
                    rs.Fields["SOUR_PIPESPEC"].Value = r0.SOUR_PIPESPEC;
                    rs.Fields["SOUR_ISREF"].Value = r0.SOUR_ISREF;
                    rs.Fields["SOUR_WGT"].Value = r0.SOUR_WGT;
                }
                if (bSGen.SOURCE_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // PCF_CATES_TBL is filled from the static LIB_PCF_CATES collection instead of from
                // bSGen.
                sql = "Select * from PCF_CATES_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                // The identity Select copies nothing. It is a deferred view of
                // LIB_PCF_CATES.PCF_CATES_TBLs, so the loop and the later Count() each enumerate
                // that collection on their own.
                var t6 = LIB_PCF_CATES.PCF_CATES_TBLs.Select(r1 => r1);
                foreach (var r0 in t6)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["PCFC_CLASS"].Value = r0.PCFC_CLASS;
                    rs.Fields["PCFC_ID"].Value = r0.PCFC_ID;
                    rs.Fields["PCFC_ISEL"].Value = r0.PCFC_ISEL;
                    rs.Fields["PCFC_ISRB"].Value = r0.PCFC_ISRB;
                    rs.Fields["PCFC_ISRES"].Value = r0.PCFC_ISRES;
                }
                // t6.Count() enumerates the static collection again; if it has any rows, the last
                // pending record is saved.
                if (t6.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // IDF_CATES_TBL is filled the same way, through a deferred identity view of
                // LIB_IDF_CATES.IDF_CATES_TBLs.
                sql = "Select * from IDF_CATES_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                var t7 = LIB_IDF_CATES.IDF_CATES_TBLs.Select(r1 => r1);
                foreach (var r0 in t7)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["IDFC_CLASS"].Value = r0.IDFC_CLASS;
                    rs.Fields["IDFC_ID"].Value = r0.IDFC_ID;
                    rs.Fields["IDFC_ISEL"].Value = r0.IDFC_ISEL;
                    rs.Fields["IDFC_ISRB"].Value = r0.IDFC_ISRB;
                }
                if (t7.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                // REF_SEGM_TBL rows come from bSGen.REF_SEGM_TBLs, copied name for name.
                sql = "Select * from REF_SEGM_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_SEGM_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["SEGM_ID"].Value = r0.SEGM_ID;
                    rs.Fields["SEGM_SORT"].Value = r0.SEGM_SORT;
                    rs.Fields["SEGM_HEADERTYPE"].Value = r0.SEGM_HEADERTYPE;
                    rs.Fields["SEGM_MEMO"].Value = r0.SEGM_MEMO;
                    rs.Fields["SEGM_REF_AVAIL"].Value = r0.SEGM_REF_AVAIL;
                    rs.Fields["SEGM_SNODE"].Value = r0.SEGM_SNODE;
                    rs.Fields["SEGM_ENODE"].Value = r0.SEGM_ENODE;
                    rs.Fields["SEGM_STYPE"].Value = r0.SEGM_STYPE;
                    rs.Fields["SEGM_ETYPE"].Value = r0.SEGM_ETYPE;
                    rs.Fields["SEGM_SPSIZE"].Value = r0.SEGM_SPSIZE;
                    rs.Fields["SEGM_SVX"].Value = r0.SEGM_SVX;
                    rs.Fields["SEGM_SVY"].Value = r0.SEGM_SVY;
                    rs.Fields["SEGM_SVZ"].Value = r0.SEGM_SVZ;
                    rs.Fields["SEGM_EPSIZE"].Value = r0.SEGM_EPSIZE;
                    rs.Fields["SEGM_EVX"].Value = r0.SEGM_EVX;
                    rs.Fields["SEGM_EVY"].Value = r0.SEGM_EVY;
                    rs.Fields["SEGM_EVZ"].Value = r0.SEGM_EVZ;
                    rs.Fields["SEGM_NUMEL"].Value = r0.SEGM_NUMEL;
                    rs.Fields["SEGM_MINPSIZE"].Value = r0.SEGM_MINPSIZE;
                    rs.Fields["SEGM_MAXPSIZE"].Value = r0.SEGM_MAXPSIZE;
                    rs.Fields["SEGM_PART"].Value = r0.SEGM_PART;
                    rs.Fields["SEGM_DUMMY_RBL"].Value = r0.SEGM_DUMMY_RBL;
                    rs.Fields["SEGM_EQ_NAME"].Value = r0.SEGM_EQ_NAME;
                    rs.Fields["SEGM_VOL"].Value = r0.SEGM_VOL;
                }
                if (bSGen.REF_SEGM_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_NODEMAPP_TBL gets three columns per row from bSGen.REF_NODEMAPP_TBLs.
                sql = "Select * from REF_NODEMAPP_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_NODEMAPP_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["NODE_OLD"].Value = r0.NODE_OLD;
                    rs.Fields["NODE_NEW"].Value = r0.NODE_NEW;
                    rs.Fields["NODE_NEW_NTL"].Value = r0.NODE_NEW_NTL;
                }
                if (bSGen.REF_NODEMAPP_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_REST_TBL rows come from bSGen.REF_REST_TBLs. It shares column names such as
                // REST_NODE and REST_TYPE with other restraint tables, but each table is opened
                // and written separately.
                sql = "Select * from REF_REST_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_REST_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["REST_NODE"].Value = r0.REST_NODE;
                    rs.Fields["REST_MCOMP_NO"].Value = r0.REST_MCOMP_NO;
                    rs.Fields["REST_MCOMP_TYPE"].Value = r0.REST_MCOMP_TYPE;
                    rs.Fields["REST_CCOMP_NO"].Value = r0.REST_CCOMP_NO;
                    rs.Fields["REST_R_PSIZE"].Value = r0.REST_R_PSIZE;
                    rs.Fields["REST_TAG"].Value = r0.REST_TAG;
                    rs.Fields["REST_TYPE"].Value = r0.REST_TYPE;
                    rs.Fields["REST_TYPE_BACKUP"].Value = r0.REST_TYPE_BACKUP;
                    rs.Fields["REST_GAP"].Value = r0.REST_GAP;
                    rs.Fields["REST_MU"].Value = r0.REST_MU;
                    rs.Fields["REST_REF_ID"].Value = r0.REST_REF_ID;
                    rs.Fields["REST_REF_FID"].Value = r0.REST_REF_FID;
                    rs.Fields["REST_D_BYUSER"].Value = r0.REST_D_BYUSER;
                    rs.Fields["REST_D_PSIZE"].Value = r0.REST_D_PSIZE;
                    rs.Fields["REST_D_PSIZE2"].Value = r0.REST_D_PSIZE2;
                    rs.Fields["REST_D_LEN"].Value = r0.REST_D_LEN;
                    rs.Fields["REST_D_CLA"].Value = r0.REST_D_CLA;
                    rs.Fields["REST_MAPRULE_ID"].Value = r0.REST_MAPRULE_ID;
                }
                if (bSGen.REF_REST_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // DB_MATL_TBL is filled from the static LIB_MATL_TBL collection through a deferred
                // identity view.
                sql = "Select * from DB_MATL_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                var t8 = LIB_MATL_TBL.DB_MATL_TBLs.Select(r1 => r1);
                foreach (var r0 in t8)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["MATL_AVAIL"].Value = r0.MATL_AVAIL;
                    rs.Fields["MATL_C2_DESC"].Value = r0.MATL_C2_DESC;
                    rs.Fields["MATL_GRADE"].Value = r0.MATL_GRADE;
                    rs.Fields["MATL_ID"].Value = r0.MATL_ID;
                    rs.Fields["MATL_ID_AP"].Value = r0.MATL_ID_AP;
                    rs.Fields["MATL_SPEC"].Value = r0.MATL_SPEC;
                }
                if (t8.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // DB_RB_TBL is filled from the static LIB_RB_TBL collection through a deferred
                // identity view.
                sql = "Select * from DB_RB_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                var t9 = LIB_RB_TBL.DB_RB_TBLs.Select(r1 => r1);
                foreach (var r0 in t9)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["RB_CATE"].Value = r0.RB_CATE;
                    rs.Fields["RB_CODE"].Value = r0.RB_CODE;
                    rs.Fields["RB_CONN"].Value = r0.RB_CONN;
                    rs.Fields["RB_NPS"].Value = r0.RB_NPS;
                    rs.Fields["RB_OD"].Value = r0.RB_OD;
                    rs.Fields["RB_PSIZE"].Value = r0.RB_PSIZE;
                    rs.Fields["RB_RATI"].Value = r0.RB_RATI;
                    // RB_REF1 is written only when it is not exactly 0. A value of 2.5 is stored
                    // as 2.5, while a value of 0 leaves the field untouched, so the column keeps a
                    // new record's default.
                    if (r0.RB_REF1 != 0d) rs.Fields["RB_REF1"].Value = r0.RB_REF1;
                    // RB_REF2 has no such check and is always written, a zero included.
                    rs.Fields["RB_REF2"].Value = r0.RB_REF2;
                    // RB_REF3 follows the same nonzero rule as RB_REF1.
                    if (r0.RB_REF3 != 0d) rs.Fields["RB_REF3"].Value = r0.RB_REF3;
                    rs.Fields["RB_REF_FILE"].Value = r0.RB_REF_FILE;
                    rs.Fields["RB_REMA"].Value = r0.RB_REMA;
                    rs.Fields["RB_TAG"].Value = r0.RB_TAG;
                    rs.Fields["RB_WGT"].Value = r0.RB_WGT;
                }
                if (t9.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // OPT_RB_TBL rows come from bSGen.OPT_RB_TBLs, not from the LIB_RB_TBL data
                // written just above.
                sql = "Select * from OPT_RB_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.OPT_RB_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["RB_CLASS"].Value = r0.RB_CLASS;
                    rs.Fields["RB_TAG"].Value = r0.RB_TAG;
                    rs.Fields["RB_CONN"].Value = r0.RB_CONN;
                    rs.Fields["RB_PSIZE"].Value = r0.RB_PSIZE;
                    rs.Fields["RB_RATI"].Value = r0.RB_RATI;
                    rs.Fields["RB_WGT_SOUR"].Value = r0.RB_WGT_SOUR;
                    rs.Fields["RB_WGT_CII"].Value = r0.RB_WGT_CII;
                    rs.Fields["RB_WGT_AP"].Value = r0.RB_WGT_AP;
                    rs.Fields["RB_WGT_USER"].Value = r0.RB_WGT_USER;
                    rs.Fields["RB_LEN_MIN"].Value = r0.RB_LEN_MIN;
                    rs.Fields["RB_LEN_MAX"].Value = r0.RB_LEN_MAX;
                    rs.Fields["RB_DESC"].Value = r0.RB_DESC;
                    rs.Fields["RB_UNIT_L"].Value = r0.RB_UNIT_L;
                    rs.Fields["RB_UNIT_WEIGHT"].Value = r0.RB_UNIT_WEIGHT;
                }
                if (bSGen.OPT_RB_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // OPT_PIPE_TBL rows come from bSGen.OPT_PIPE_TBLs, copied name for name.
                sql = "Select * from OPT_PIPE_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.OPT_PIPE_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["PIPE_AREA"].Value = r0.PIPE_AREA;
                    rs.Fields["PIPE_LINENO"].Value = r0.PIPE_LINENO;
                    rs.Fields["PIPE_PIPESPEC"].Value = r0.PIPE_PIPESPEC;
                    rs.Fields["PIPE_PSIZE"].Value = r0.PIPE_PSIZE;
                    rs.Fields["PIPE_PSIZE_GPIMS"].Value = r0.PIPE_PSIZE_GPIMS;
                    rs.Fields["PIPE_MATCODE"].Value = r0.PIPE_MATCODE;
                    rs.Fields["PIPE_MATL_SOUR"].Value = r0.PIPE_MATL_SOUR;
                    rs.Fields["PIPE_PSCH"].Value = r0.PIPE_PSCH;
                    rs.Fields["PIPE_PTHK"].Value = r0.PIPE_PTHK;
                    rs.Fields["PIPE_CA"].Value = r0.PIPE_CA;
                    rs.Fields["PIPE_FD"].Value = r0.PIPE_FD;
                    rs.Fields["PIPE_FD_SG"].Value = r0.PIPE_FD_SG;
                    rs.Fields["PIPE_INSULD"].Value = r0.PIPE_INSULD;
                    rs.Fields["PIPE_INSULD_MATL"].Value = r0.PIPE_INSULD_MATL;
                    rs.Fields["PIPE_INSULTHK"].Value = r0.PIPE_INSULTHK;
                    rs.Fields["PIPE_UNIT_L"].Value = r0.PIPE_UNIT_L;
                }
                if (bSGen.OPT_PIPE_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // OPT_LINE_TBL rows come from bSGen.OPT_LINE_TBLs. Several of its column names,
                // such as DGN_PRESS_MAX and ITCODE, have no LINE_ prefix and must be kept as
                // written.
                sql = "Select * from OPT_LINE_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.OPT_LINE_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["LINE_AREA"].Value = r0.LINE_AREA;
                    rs.Fields["LINE_LINENO"].Value = r0.LINE_LINENO;
                    rs.Fields["LINE_PIPESPEC"].Value = r0.LINE_PIPESPEC;
                    rs.Fields["DGN_PRESS_MAX"].Value = r0.DGN_PRESS_MAX;
                    rs.Fields["DGN_PRESS_MIN"].Value = r0.DGN_PRESS_MIN;
                    rs.Fields["DGN_TEMP_MAX"].Value = r0.DGN_TEMP_MAX;
                    rs.Fields["DGN_TEMP_MIN"].Value = r0.DGN_TEMP_MIN;
                    rs.Fields["OPER_PRESS_MAX"].Value = r0.OPER_PRESS_MAX;
                    rs.Fields["OPER_PRESS_MIN"].Value = r0.OPER_PRESS_MIN;
                    rs.Fields["OPER_TEMP_MAX"].Value = r0.OPER_TEMP_MAX;
                    rs.Fields["OPER_TEMP_MIN"].Value = r0.OPER_TEMP_MIN;
                    rs.Fields["TEST_HYD"].Value = r0.TEST_HYD;
                    rs.Fields["ITCODE"].Value = r0.ITCODE;
                    rs.Fields["IMCODE"].Value = r0.IMCODE;
                    rs.Fields["LINE_UNIT_T"].Value = r0.LINE_UNIT_T;
                    rs.Fields["LINE_UNIT_P"].Value = r0.LINE_UNIT_P;
                }
                if (bSGen.OPT_LINE_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();


                // REF_MATL_TBL rows come from bSGen.REF_MATL_TBLs.
                sql = "Select * from REF_MATL_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_MATL_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["MATL_FID"].Value = r0.MATL_FID;
                    rs.Fields["MATL_ID"].Value = r0.MATL_ID;
                    rs.Fields["MATL_LN"].Value = r0.MATL_LN;
                    rs.Fields["MATL_CATE"].Value = r0.MATL_CATE;
                    // A null MATL_ITEM_CODE becomes an empty string; the remaining columns are
                    // copied as they are.
                    rs.Fields["MATL_ITEM_CODE"].Value = r0.MATL_ITEM_CODE ?? "";
                    rs.Fields["MATL_DESC"].Value = r0.MATL_DESC;
                    rs.Fields["MATL_MATCODE"].Value = r0.MATL_MATCODE;
                    rs.Fields["MATL_PSCH"].Value = r0.MATL_PSCH;
                    rs.Fields["MATL_RATI"].Value = r0.MATL_RATI;
                    rs.Fields["MATL_FLUID"].Value = r0.MATL_FLUID;
                    rs.Fields["MATL_LINE"].Value = r0.MATL_LINE;
                    rs.Fields["MATL_AREA"].Value = r0.MATL_AREA;
                    rs.Fields["MATL_TAG"].Value = r0.MATL_TAG;
                    rs.Fields["MATL_COMP_80"].Value = r0.MATL_COMP_80;
                    rs.Fields["MATL_COMP_81"].Value = r0.MATL_COMP_81;
                    rs.Fields["MATL_COMP_82"].Value = r0.MATL_COMP_82;
                    rs.Fields["MATL_COMP_83"].Value = r0.MATL_COMP_83;
                    rs.Fields["MATL_COMP_84"].Value = r0.MATL_COMP_84;
                    rs.Fields["MATL_COMP_85"].Value = r0.MATL_COMP_85;
                    rs.Fields["MATL_COMP_86"].Value = r0.MATL_COMP_86;
                    rs.Fields["MATL_COMP_87"].Value = r0.MATL_COMP_87;
                    rs.Fields["MATL_COMP_88"].Value = r0.MATL_COMP_88;
                    rs.Fields["MATL_COMP_89"].Value = r0.MATL_COMP_89;
                }
                if (bSGen.REF_MATL_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // MERG_TBL gets nine columns per row from bSGen.MERG_TBLs.
                sql = "Select * from MERG_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.MERG_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["MERG_ID"].Value = r0.MERG_ID;
                    rs.Fields["MERG_ELID1"].Value = r0.MERG_ELID1;
                    rs.Fields["MERG_BRAN1"].Value = r0.MERG_BRAN1;
                    rs.Fields["MERG_FROM1"].Value = r0.MERG_FROM1;
                    rs.Fields["MERG_TO1"].Value = r0.MERG_TO1;
                    rs.Fields["MERG_ELID2"].Value = r0.MERG_ELID2;
                    rs.Fields["MERG_BRAN2"].Value = r0.MERG_BRAN2;
                    rs.Fields["MERG_FROM2"].Value = r0.MERG_FROM2;
                    rs.Fields["MERG_TO2"].Value = r0.MERG_TO2;
                }
                if (bSGen.MERG_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // NTL_PIPEPROP_TBL rows come from bSGen.NTL_PIPEPROP_TBLs, copied name for name.
                sql = "Select * from NTL_PIPEPROP_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.NTL_PIPEPROP_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["NTL_ID"].Value = r0.NTL_ID;
                    rs.Fields["NTL_PIPEID"].Value = r0.NTL_PIPEID;
                    rs.Fields["NTL_PIPEID2"].Value = r0.NTL_PIPEID2;
                    rs.Fields["NTL_FLUID"].Value = r0.NTL_FLUID;
                    rs.Fields["NTL_SERI"].Value = r0.NTL_SERI;
                    rs.Fields["NTL_REF_PSIZE"].Value = r0.NTL_REF_PSIZE;
                    rs.Fields["NTL_REF_PIPESPEC"].Value = r0.NTL_REF_PIPESPEC;
                    rs.Fields["NTL_MATCODE"].Value = r0.NTL_MATCODE;
                    rs.Fields["NTL_MATCODE_AP"].Value = r0.NTL_MATCODE_AP;
                    rs.Fields["NTL_REF_PSCH"].Value = r0.NTL_REF_PSCH;
                    rs.Fields["NTL_CA"].Value = r0.NTL_CA;
                    rs.Fields["NTL_SG"].Value = r0.NTL_SG;
                    rs.Fields["NTL_INSULD"].Value = r0.NTL_INSULD;
                    rs.Fields["NTL_INSULTHK"].Value = r0.NTL_INSULTHK;
                }
                if (bSGen.NTL_PIPEPROP_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // S_LINE_SPEC_TBL rows come from bSGen.S_LINE_SPEC_TBLs.
                sql = "Select * from S_LINE_SPEC_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.S_LINE_SPEC_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    // JOBNO is read from bSGen for every row, so all records written in this call
                    // carry the same job number whatever the row object holds.
                    rs.Fields["JOBNO"].Value = bSGen.JOBNO;
                    rs.Fields["UNIT"].Value = r0.UNIT;
                    rs.Fields["FLUID"].Value = r0.FLUID;
                    rs.Fields["LINE"].Value = r0.LINE;
                    rs.Fields["CLASS"].Value = r0.CLASS;
                    rs.Fields["PSIZE"].Value = r0.PSIZE;
                    rs.Fields["FROM_P"].Value = r0.FROM_P;
                    rs.Fields["TO_P"].Value = r0.TO_P;
                    rs.Fields["OPER_PRESS"].Value = r0.OPER_PRESS;
                    rs.Fields["OPER_PRESS_MAX"].Value = r0.OPER_PRESS_MAX;
                    rs.Fields["OPER_PRESS_MIN"].Value = r0.OPER_PRESS_MIN;
                    rs.Fields["OPER_TEMP"].Value = r0.OPER_TEMP;
                    rs.Fields["OPER_TEMP_MAX"].Value = r0.OPER_TEMP_MAX;
                    rs.Fields["OPER_TEMP_MIN"].Value = r0.OPER_TEMP_MIN;
                    rs.Fields["DGN_PRESS"].Value = r0.DGN_PRESS;
                    rs.Fields["DGN_PRESS_MAX"].Value = r0.DGN_PRESS_MAX;
                    rs.Fields["DGN_PRESS_MIN"].Value = r0.DGN_PRESS_MIN;
                    rs.Fields["DGN_TEMP"].Value = r0.DGN_TEMP;
                    rs.Fields["DGN_TEMP_MAX"].Value = r0.DGN_TEMP_MAX;
                    rs.Fields["DGN_TEMP_MIN"].Value = r0.DGN_TEMP_MIN;
                    rs.Fields["PHASE"].Value = r0.PHASE;
                    rs.Fields["TEST_FLAG"].Value = r0.TEST_FLAG;
                    rs.Fields["TEST_HYD"].Value = r0.TEST_HYD;
                    rs.Fields["ITCODE"].Value = r0.ITCODE;
                    rs.Fields["PID"].Value = r0.PID;
                    rs.Fields["NOTEFOR_ISO"].Value = r0.NOTEFOR_ISO;
                    rs.Fields["T_SG"].Value = r0.T_SG;
                    rs.Fields["REV_USER"].Value = r0.REV_USER;
                    rs.Fields["REV_DATE"].Value = r0.REV_DATE;
                }
                if (bSGen.S_LINE_SPEC_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_FILES_TBL rows come from bSGen.REF_FILES_TBLs; FLUID, SERIAL and AREA have
                // no FILE_ prefix.
                sql = "Select * from REF_FILES_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_FILES_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["FILE_ID"].Value = r0.FILE_ID;
                    rs.Fields["FILE_NAME"].Value = r0.FILE_NAME;
                    rs.Fields["FILE_ISO"].Value = r0.FILE_ISO;
                    rs.Fields["FILE_NODE_FROM"].Value = r0.FILE_NODE_FROM;
                    rs.Fields["FILE_NODE_TO"].Value = r0.FILE_NODE_TO;
                    rs.Fields["FLUID"].Value = r0.FLUID;
                    rs.Fields["SERIAL"].Value = r0.SERIAL;
                    rs.Fields["AREA"].Value = r0.AREA;
                }
                if (bSGen.REF_FILES_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();
                
                // CONS_REST_TBL is filled from the static LIB_CONS_REST collection. Both the loop
                // and the Count check read that collection directly.
                sql = "Select * from CONS_REST_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in LIB_CONS_REST.CONS_REST_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["REST_TYPE"].Value = r0.REST_TYPE;
                    rs.Fields["PRIORITY"].Value = r0.PRIORITY;
                }
                if (LIB_CONS_REST.CONS_REST_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_DUMMY_TBL gets four columns per row from bSGen.REF_DUMMY_TBLs.
                sql = "Select * from REF_DUMMY_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_DUMMY_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["DUM_NODE"].Value = r0.DUM_NODE;
                    rs.Fields["DUM_NODE_REF"].Value = r0.DUM_NODE_REF;
                    rs.Fields["DUM_ELBOW"].Value = r0.DUM_ELBOW;
                    rs.Fields["DUM_TOWARD"].Value = r0.DUM_TOWARD;
                }
                if (bSGen.REF_DUMMY_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // REF_EQ_TBL rows come from bSGen.REF_EQ_TBLs, and each column is filled from the
                // property of the same name.
                sql = "Select * from REF_EQ_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.REF_EQ_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["EQ_NAME"].Value = r0.EQ_NAME;
                    rs.Fields["EQ_TYPE"].Value = r0.EQ_TYPE;
                    rs.Fields["EQ_TYPE_NO"].Value = r0.EQ_TYPE_NO;
                    rs.Fields["EQ_DIR"].Value = r0.EQ_DIR;
                    rs.Fields["EQ_OD"].Value = r0.EQ_OD;
                    rs.Fields["EQ_THK"].Value = r0.EQ_THK;
                    rs.Fields["EQ_H"].Value = r0.EQ_H;
                    rs.Fields["EQ_L"].Value = r0.EQ_L;
                    rs.Fields["EQ_MATCODE"].Value = r0.EQ_MATCODE;
                    rs.Fields["EQ_NOZ_NO"].Value = r0.EQ_NOZ_NO;
                    rs.Fields["EQ_NOZ_DESC"].Value = r0.EQ_NOZ_DESC;
                    rs.Fields["EQ_NOZ_NODE"].Value = r0.EQ_NOZ_NODE;
                    rs.Fields["EQ_NOZ_NODE1"].Value = r0.EQ_NOZ_NODE1;
                    rs.Fields["EQ_NOZ_NODE2"].Value = r0.EQ_NOZ_NODE2;
                    rs.Fields["EQ_NOZ_NODE3"].Value = r0.EQ_NOZ_NODE3;
                    rs.Fields["EQ_NOZ_NODE4"].Value = r0.EQ_NOZ_NODE4;
                    rs.Fields["EQ_NOZ_NODE5"].Value = r0.EQ_NOZ_NODE5;
                    rs.Fields["EQ_NOZ_ELBOW"].Value = r0.EQ_NOZ_ELBOW;
                    rs.Fields["EQ_NOZ_FLANGE"].Value = r0.EQ_NOZ_FLANGE;
                    rs.Fields["EQ_NOZ_SHELL_JUNCTION"].Value = r0.EQ_NOZ_SHELL_JUNCTION;
                    rs.Fields["EQ_NOZ_L"].Value = r0.EQ_NOZ_L;
                    rs.Fields["EQ_NOZ_X0"].Value = r0.EQ_NOZ_X0;
                    rs.Fields["EQ_NOZ_Y0"].Value = r0.EQ_NOZ_Y0;
                    rs.Fields["EQ_NOZ_Z0"].Value = r0.EQ_NOZ_Z0;
                    rs.Fields["EQ_NOZ_X1"].Value = r0.EQ_NOZ_X1;
                    rs.Fields["EQ_NOZ_Y1"].Value = r0.EQ_NOZ_Y1;
                    rs.Fields["EQ_NOZ_Z1"].Value = r0.EQ_NOZ_Z1;
                    rs.Fields["EQ_NOZ_X2"].Value = r0.EQ_NOZ_X2;
                    rs.Fields["EQ_NOZ_Y2"].Value = r0.EQ_NOZ_Y2;
                    rs.Fields["EQ_NOZ_Z2"].Value = r0.EQ_NOZ_Z2;
                    rs.Fields["EQ_NOZ_X3"].Value = r0.EQ_NOZ_X3;
                    rs.Fields["EQ_NOZ_Y3"].Value = r0.EQ_NOZ_Y3;
                    rs.Fields["EQ_NOZ_Z3"].Value = r0.EQ_NOZ_Z3;
                    rs.Fields["EQ_NOZ_X5"].Value = r0.EQ_NOZ_X5;
                    rs.Fields["EQ_NOZ_Y5"].Value = r0.EQ_NOZ_Y5;
                    rs.Fields["EQ_NOZ_Z5"].Value = r0.EQ_NOZ_Z5;
                    rs.Fields["EQ_NOZ_VX"].Value = r0.EQ_NOZ_VX;
                    rs.Fields["EQ_NOZ_VY"].Value = r0.EQ_NOZ_VY;
                    rs.Fields["EQ_NOZ_VZ"].Value = r0.EQ_NOZ_VZ;
                    rs.Fields["EQ_NOZ_OD"].Value = r0.EQ_NOZ_OD;
                    rs.Fields["EQ_NOZ_THK"].Value = r0.EQ_NOZ_THK;
                    rs.Fields["EQ_NOZ_LINENO"].Value = r0.EQ_NOZ_LINENO;
                    rs.Fields["EQ_NOZ_PSIZE"].Value = r0.EQ_NOZ_PSIZE;
                    rs.Fields["EQ_NOZ_AVAIL"].Value = r0.EQ_NOZ_AVAIL;
                    rs.Fields["EQ_ANCHOR_ASSUMED"].Value = r0.EQ_ANCHOR_ASSUMED;
                    rs.Fields["EQ_NOZ_DIR"].Value = r0.EQ_NOZ_DIR;
                    rs.Fields["EQ_NOZ_RB_TAG"].Value = r0.EQ_NOZ_RB_TAG;
                    rs.Fields["EQ_NOZ_RB_CONN"].Value = r0.EQ_NOZ_RB_CONN;
                    rs.Fields["EQ_NOZ_RB_L"].Value = r0.EQ_NOZ_RB_L;
                    rs.Fields["EQ_NOZ_RB_RATI"].Value = r0.EQ_NOZ_RB_RATI;
                    rs.Fields["EQ_NOZ_RB_CLASS"].Value = r0.EQ_NOZ_RB_CLASS;
                    rs.Fields["EQ_WGT"].Value = r0.EQ_WGT;
                }
                if (bSGen.REF_EQ_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // ORI_REST_TBL is the only table here where sequence values are flattened into
                // text columns.
                sql = "Select * From ORI_REST_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);

                foreach (var r0 in bSGen.ORI_REST_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["REST_FID"].Value = r0.REST_FID;
                    rs.Fields["REST_NODE"].Value = r0.REST_NODE;
                    rs.Fields["REST_X"].Value = r0.REST_X;
                    rs.Fields["REST_Y"].Value = r0.REST_Y;
                    rs.Fields["REST_Z"].Value = r0.REST_Z;
                    // The REST_TAGs values are joined with semicolons into one string, so tags A
                    // and B are stored as A;B. Code that reads this column back has to split on
                    // the same separator.
                    rs.Fields["REST_TAGS"].Value = string.Join(";", r0.REST_TAGs);
                    // REST_TYPEs is flattened the same way, keeping its source order.
                    rs.Fields["REST_TYPES"].Value = string.Join(";", r0.REST_TYPEs);
                }
                // This check uses the Count property instead of LINQ Count(), so ORI_REST_TBLs is
                // a type that exposes Count directly.
                if (bSGen.ORI_REST_TBLs.Count > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // S_PIPE_SPEC_TBL is filled after ORI_REST_TBL, later than its place in the delete
                // list. That order is harmless, because every table was emptied before any was
                // filled.
                sql = "Select * from S_PIPE_SPEC_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.S_PIPE_SPEC_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    rs.Fields["JOBNO"].Value = bSGen.JOBNO;
                    rs.Fields["PIPE_PIPESPEC"].Value = r0.PIPE_PIPESPEC;
                    // PIPE_NPS is not read from the row but computed from PIPE_PSIZE through the
                    // PSize_NPS extension, so both columns derive from the same value.
                    rs.Fields["PIPE_NPS"].Value = r0.PIPE_PSIZE.PSize_NPS();
                    rs.Fields["PIPE_PSIZE"].Value = r0.PIPE_PSIZE;
                    rs.Fields["PIPE_MATCODE"].Value = r0.PIPE_MATCODE;
                    rs.Fields["PIPE_MATDESC"].Value = r0.PIPE_MATDESC;
                    rs.Fields["PIPE_PSCH"].Value = r0.PIPE_PSCH;
                    rs.Fields["PIPE_PTHK"].Value = r0.PIPE_PTHK;
                    rs.Fields["PIPE_CA"].Value = r0.PIPE_CA;
                    rs.Fields["PIPE_CLAD"].Value = r0.PIPE_CLAD;
                    rs.Fields["PIPE_UNIT_L"].Value = r0.PIPE_UNIT_L;
                    rs.Fields["REV_DATE"].Value = r0.REV_DATE;
                    rs.Fields["REV_USER"].Value = r0.REV_USER;
                }
                if (bSGen.S_PIPE_SPEC_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // S_INSUL_SPEC_TBL is the last table filled before the connection is closed.
                sql = "Select * from S_INSUL_SPEC_TBL";
                rs.Open(sql, cn__temp, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic);
                
                foreach (var r0 in bSGen.S_INSUL_SPEC_TBLs)
                {
                    rs.AddNew(Type.Missing, Type.Missing);
                    // As in the other spec tables, JOBNO comes from bSGen instead of from the row.
                    rs.Fields["JOBNO"].Value = bSGen.JOBNO;
                    rs.Fields["INSUL_CODE"].Value = r0.INSUL_CODE;
                    // INSUL_NPS is computed from INSUL_PSIZE with PSize_NPS, the same way PIPE_NPS
                    // is computed above.
                    rs.Fields["INSUL_NPS"].Value = r0.INSUL_PSIZE.PSize_NPS();
                    rs.Fields["INSUL_PSIZE"].Value = r0.INSUL_PSIZE;
                    rs.Fields["INSUL_TEMP"].Value = r0.INSUL_TEMP;
                    rs.Fields["INSUL_THK"].Value = r0.INSUL_THK;
                    rs.Fields["INSUL_MATL"].Value = r0.INSUL_MATL;
                    rs.Fields["INSUL_D"].Value = r0.INSUL_D;
                    rs.Fields["INSUL_TYPE"].Value = r0.INSUL_TYPE;
                    rs.Fields["INSUL_UNIT_L"].Value = r0.INSUL_UNIT_L;
                    rs.Fields["REV_DATE"].Value = r0.REV_DATE;
                    rs.Fields["REV_USER"].Value = r0.REV_USER;
                    rs.Fields["INSUL_UNIT_D"].Value = r0.INSUL_UNIT_D;
                }
                if (bSGen.S_INSUL_SPEC_TBLs.Count() > 0) rs.Update(Type.Missing, Type.Missing);
                rs.Close();

                // The connection is closed only on this normal path, which is reached only after
                // every table section has completed.
                cn__temp.Close();
                // Drops the local reference once the connection is closed.
                cn__temp = null;
        }
    }
}

/*
 * Copies in-memory row collections from an SReport into same-named tables of an Access .mdb file,
 * replacing each table's contents. Backup and Backup_C2PCF build parallel lists of table names and
 * collections, then run one shared loop per table: delete all rows, open the table as an updatable
 * recordset, append one record per item, and commit. Backup_Each_Table does the same for a single
 * table and collection given by the caller. Columns are filled by matching each column name to a
 * public property, then a public field, on the item's runtime type.
 */
using ADODB;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalleTro.Tools
{
    public class DBBackup_SReport
    {
        /// <summary>
        /// Rewrites every table listed below from the matching SReport collection, all over one
        /// connection that is closed after the last table.
        /// </summary>
        public static void Backup(SReport bSReport)
        {
            // nameTbl and object_List are parallel lists, so the name at index i pairs with the
            // collection at index i. Adding to one list without the other would shift every later
            // pairing onto the wrong table.
            List<string> nameTbl = new List<string>();
            List<dynamic> object_List = new List<dynamic>();


            nameTbl.Add("CII_EL_TBL");
            object_List.Add(bSReport.CII_EL_TBLs);

            nameTbl.Add("REF_NODENAME_TBL");
            object_List.Add(bSReport.REF_NODENAME_TBLs);

            nameTbl.Add("CII_BEND_TBL");
            object_List.Add(bSReport.CII_BEND_TBLs);

            nameTbl.Add("CII_RIGID_TBL");
            object_List.Add(bSReport.CII_RIGID_TBLs);

            nameTbl.Add("CII_REST_TBL");
            object_List.Add(bSReport.CII_REST_TBLs);

            nameTbl.Add("PCF_EL_TBL");
            object_List.Add(bSReport.PCF_EL_TBLs);

            nameTbl.Add("PCF_BEND_TBL");
            object_List.Add(bSReport.PCF_BEND_TBLs);

            nameTbl.Add("PCF_RIGID_TBL");
            object_List.Add(bSReport.PCF_RIGID_TBLs);

            nameTbl.Add("PCF_COOR_TBL");
            object_List.Add(bSReport.PCF_COOR_TBLs);

            nameTbl.Add("CII_REDU_TBL");
            object_List.Add(bSReport.CII_REDU_TBLs);

            nameTbl.Add("CII_COOR_TBL");
            object_List.Add(bSReport.CII_COOR_TBLs);

            nameTbl.Add("SOURCE_TBL");
            object_List.Add(bSReport.SOURCE_TBLs);

            nameTbl.Add("REF_FILES_TBL");
            object_List.Add(bSReport.REF_FILES_TBLs);

            nameTbl.Add("LCASES_TBL");
            object_List.Add(bSReport.LCASES_TBLs);

            nameTbl.Add("OUTPUT_RESTRAINTS_TBL");
            object_List.Add(bSReport.OUTPUT_RESTRAINTS_TBLs);

            nameTbl.Add("OUTPUT_GLOBAL_ELEMENT_FORCES_TBL");
            object_List.Add(bSReport.OUTPUT_GLOBAL_ELEMENT_FORCES_TBLs);

            nameTbl.Add("OUTPUT_DISPLACEMENTS_TBL");
            object_List.Add(bSReport.OUTPUT_DISPLACEMENTS_TBLs);

            nameTbl.Add("LOADS_TBL");
            object_List.Add(bSReport.LOADS_TBLs);

            nameTbl.Add("FLANGE_TBL");
            object_List.Add(bSReport.FLANGE_TBLs);

            nameTbl.Add("L_HANGERS_TBL");
            object_List.Add(bSReport.L_HANGERS_TBLs);

            nameTbl.Add("L_NOZZLES_TBL");
            object_List.Add(bSReport.L_NOZZLES_TBLs);


            // The database sits in the S-Report folder under the user's Personal (Documents)
            // folder, and it is opened through the ACE OLE DB provider with a database password.
            string dataPass = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\S-Report\S-Report(WPF).mdb";
            string connect = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + dataPass;
            connect += "; Jet OLEDB:Database Password = <DB_PASSWORD>";

            Connection Cn = new ADODB.Connection();
            Cn.Open(connect);
            for (int i = 0; i < nameTbl.Count; i++)
            {
                // Clearing the table first means it ends up holding only the current collection's
                // rows, not old rows plus new ones.
                string sql = "Delete * From " + nameTbl[i];
                object recordAffected;
                Cn.Execute(sql, out recordAffected);
                sql = "Select * From " + nameTbl[i];
                Recordset rs = new Recordset();
                // A static cursor with optimistic locking gives an updatable recordset. SELECT *
                // makes rs.Fields list every column, and those columns drive the copy below.
                rs.Open(sql, Cn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);

                // object_List[i] is dynamic, so enumeration and the Count used below bind at
                // runtime against whatever collection type SReport exposes.
                foreach (var item in object_List[i])
                {
                    // ADO saves a pending new record when AddNew is called again, so each item's
                    // row is committed by the next item's AddNew.
                    rs.AddNew();
                    for (int field_i = 0; field_i < rs.Fields.Count; field_i++)
                    {
                        // The lookup uses the column's exact, case-sensitive name and finds only
                        // public members.
                        PropertyInfo pInf = item.GetType().GetProperty(rs.Fields[field_i].Name);

                        // A missing property or a null value falls through to the public-field
                        // lookup. A column that matches neither is left unset, so it keeps the
                        // database's default or null.
                        if (pInf != null && pInf.GetValue(item) != null)
                        {
                            rs.Fields[rs.Fields[field_i].Name].Value = pInf.GetValue(item);
                        }
                        else
                        {
                            FieldInfo pInf2 = item.GetType().GetField(rs.Fields[field_i].Name);
                            if (pInf2 != null && pInf2.GetValue(item) != null)
                            {
                                rs.Fields[rs.Fields[field_i].Name].Value = pInf2.GetValue(item);

                            }
                        }
                    }
                }

                // Update commits only the last pending row. For example, with 3 items, rows 1 and
                // 2 are saved by the second and third AddNew and row 3 by this call. With no items
                // there is no pending row, so the call is skipped and the table stays empty.
                if (object_List[i].Count > 0) rs.Update();
            }
            Cn.Close();
        }
        /// <summary>
        /// Runs the same delete-and-refill loop as Backup over a smaller set of tables.
        /// </summary>
        public static void Backup_C2PCF(SReport bSReport)
        {
            List<string> nameTbl = new List<string>();
            List<dynamic> object_List = new List<dynamic>();
            nameTbl.Add("PCF_EL_TBL");
            object_List.Add(bSReport.PCF_EL_TBLs);

            nameTbl.Add("PCF_BEND_TBL");
            object_List.Add(bSReport.PCF_BEND_TBLs);

            nameTbl.Add("PCF_RIGID_TBL");
            object_List.Add(bSReport.PCF_RIGID_TBLs);

            nameTbl.Add("PCF_COOR_TBL");
            object_List.Add(bSReport.PCF_COOR_TBLs);

            nameTbl.Add("SOURCE_TBL");
            object_List.Add(bSReport.SOURCE_TBLs);

            nameTbl.Add("CII_REST_TBL");
            object_List.Add(bSReport.CII_REST_TBLs);


            // PCF_SEGM_TBL is written only by this method, not by Backup.
            nameTbl.Add("PCF_SEGM_TBL");
            object_List.Add(bSReport.PCF_SEGM_TBLs);

            // Uses the same file and connection string as Backup.
            string dataPass = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\S-Report\S-Report(WPF).mdb";
            string connect = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + dataPass;
            connect += "; Jet OLEDB:Database Password = <DB_PASSWORD>";

            Connection Cn = new ADODB.Connection();
            Cn.Open(connect);
            for (int i = 0; i < nameTbl.Count; i++)
            {
                string sql = "Delete * From " + nameTbl[i];
                object recordAffected;
                Cn.Execute(sql, out recordAffected);
                sql = "Select * From " + nameTbl[i];
                Recordset rs = new Recordset();
                rs.Open(sql, Cn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);

                foreach (var item in object_List[i])
                {
                    rs.AddNew();
                    for (int field_i = 0; field_i < rs.Fields.Count; field_i++)
                    {
                        PropertyInfo pInf = item.GetType().GetProperty(rs.Fields[field_i].Name);

                        if (pInf != null && pInf.GetValue(item) != null)
                        {
                            rs.Fields[rs.Fields[field_i].Name].Value = pInf.GetValue(item);
                        }
                        else
                        {
                            FieldInfo pInf2 = item.GetType().GetField(rs.Fields[field_i].Name);
                            if (pInf2 != null && pInf2.GetValue(item) != null)
                            {
                                rs.Fields[rs.Fields[field_i].Name].Value = pInf2.GetValue(item);

                            }
                        }
                    }
                }

                if (object_List[i].Count > 0) rs.Update();
            }
            Cn.Close();
        }
        /// <summary>
        /// Replaces the contents of the single table tblName with the items of tbl, using the same
        /// column matching and commit pattern as Backup.
        /// </summary>
        public static void Backup_Each_Table(SReport bSReport, string tblName, dynamic tbl)
        {
            string dataPass = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\S-Report\S-Report(WPF).mdb";
            string connect = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + dataPass;
            connect += "; Jet OLEDB:Database Password = <DB_PASSWORD>";

            Connection Cn = new ADODB.Connection();
            Cn.Open(connect);

            // The name is wrapped in brackets, and any closing bracket inside it is doubled so the
            // name reads as a single identifier. For example, "A]B" becomes "[A]]B]". A null name
            // becomes "[]".
            string quotedTbl = "[" + (tblName ?? "").Replace("]", "]]") + "]";
            string sql = "Delete * From " + quotedTbl;
            object recordAffected;
            Cn.Execute(sql, out recordAffected);
            sql = "Select * From " + quotedTbl;
            Recordset rs = new Recordset();
            rs.Open(sql, Cn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);

            // tbl is dynamic, so it only has to be enumerable at runtime and expose Count.
            foreach (var item in tbl)
            {
                rs.AddNew();
                for (int field_i = 0; field_i < rs.Fields.Count; field_i++)
                {
                    PropertyInfo pInf = item.GetType().GetProperty(rs.Fields[field_i].Name);

                    if (pInf != null && pInf.GetValue(item) != null)
                    {
                        rs.Fields[rs.Fields[field_i].Name].Value = pInf.GetValue(item);
                    }
                    else
                    {
                        FieldInfo pInf2 = item.GetType().GetField(rs.Fields[field_i].Name);
                        if (pInf2 != null && pInf2.GetValue(item) != null)
                        {
                            rs.Fields[rs.Fields[field_i].Name].Value = pInf2.GetValue(item);

                        }
                    }
                }
            }

            // This commits the final pending row, as in Backup. An empty tbl leaves the table
            // cleared.
            if (tbl.Count > 0) rs.Update();

            Cn.Close();
        }

    }
}

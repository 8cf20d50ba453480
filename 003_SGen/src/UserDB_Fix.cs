/*
 * Opens S-Gen_User.mdb with the ACE OLE DB provider and uses ADO and ADOX to add missing columns,
 * to widen a text column, or to read its size. Create_UserDB builds a new file from a SQL script
 * instead.
 */
using System;
using System.Linq;
using System.IO;
using System.Data.OleDb;
using System.Reflection;
using System.Windows.Media.Media3D;
using System.Runtime.InteropServices;
using ADODB;
using ADOX;
using RalleTro;

namespace S_Gen
{
	/// <summary>
	/// Fix problems of S-Gen_User database
	/// 1. Add two new fields in USER_REST_MAPP_TBL
	/// 
	/// </summary>
	internal static class UserDB_Fix
	{
		/// <summary>
		/// This is the folder holding S-Gen_User.mdb. It must be set before any Fix or GetLength
		/// call, since each one builds its path from it.
		/// </summary>
		public static string DFOLDER_MDB= "";

		/// <summary>
		/// Makes the user database at fname where none is installed to copy: an empty Access file
		/// through the ADOX catalog, then the tables of S-Gen_User.sql (installed beside S_Gen.exe).
		/// </summary>
		public static void Create_UserDB(string fname)
		{
			string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fname;
			new Catalog().Create(connectionString + ";Jet OLEDB:Engine Type=5");
			string schemaPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "S-Gen_User.sql");
			// Lines that start with "--" are dropped before the split on ';', so script comments
			// never run as statements; pieces that are blank after trimming are skipped.
			string schema = string.Join("\n", File.ReadAllLines(schemaPath).Where(line => !line.StartsWith("--")));
			using (OleDbConnection connection = new OleDbConnection(connectionString))
			{
				connection.Open();
				foreach (string sql in schema.Split(';').Where(sql => sql.Trim() != ""))
				{
					new OleDbCommand(sql, connection).ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// This is shared scratch state that each method below overwrites before it opens the file.
		/// </summary>
		private static string connection_string = "";

		public static bool Fix_USER_REST_MAPP_TBL()
		{
			bool bERROR = false;

			connection_string = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(DFOLDER_MDB, "S-Gen_User.mdb");

			ConnectionClass connection = new ConnectionClass();
			RecordsetClass recSet = new RecordsetClass();

			string sql = "Select RULE_ISINCLUDESPAD, RULE_MUFORSPAD From USER_REST_MAPP_TBL";

			// Selecting the two new columns tests whether they exist. If the open or the select
			// fails, the columns are treated as missing, and the connection is kept only if it did
			// open.
			try
			{
				connection.Open(connection_string, "", "", -1);
				recSet.Open(sql, connection, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, -1);
			}
			catch
			{
				bERROR = true;
				if (connection.State != (int)ObjectStateEnum.adStateOpen)
				{
					connection = null;
				}
			}

			// When the select succeeds the columns are already there, so the method closes the
			// connection and returns false. A true result means the columns were added.
			if (!bERROR)
			{
				connection.Close();
				return false;
			}
			else
			{
				//// Add new fields RULE_ISINCLUDESPAD and RULE_MUFORSPAD
				if (bERROR && connection != null)
				{
					// The catalog adds the columns over the open connection.
					Catalog catalog = new Catalog();

					catalog.ActiveConnection = connection;

					Table table = catalog.Tables["USER_REST_MAPP_TBL"];

					Column col = new Column();

					col.Name = "RULE_ISINCLUDESPAD";
					col.Type = DataTypeEnum.adBoolean;
					col.ParentCatalog = catalog;
					// The new Boolean column defaults to false and the Double column below
					// defaults to 0, so existing rows get those values.
					col.Properties["Default"].Value = false;

					table.Columns.Append(col, DataTypeEnum.adVarWChar, 0);

					catalog.ActiveConnection = connection;
					col = new Column();

					col.Name = "RULE_MUFORSPAD";
					col.Type = DataTypeEnum.adDouble;
					col.ParentCatalog = catalog;
					col.Properties["Default"].Value = 0;

					table.Columns.Append(col, DataTypeEnum.adVarWChar, 0);

					connection.Close();

					table = null;
					col = null;
					catalog.ActiveConnection = null;
					catalog = null;

					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public static bool Fix_USER_REST_TBLforSpecialSupport()
		{
			bool bERROR = false;

			connection_string = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(DFOLDER_MDB, "S-Gen_User.mdb");

			ConnectionClass connection = new ConnectionClass();

			try
			{
				connection.Open(connection_string, "", "", -1);
			}
			catch
			{
				// If the file cannot be opened the method returns false and changes nothing.
				connection = null;

				return bERROR;
			}

			if (connection != null)
			{
				//// Change filed length (REST_TYPE_STR: 30 -> 255)
				Catalog catalog = new Catalog();

				catalog.ActiveConnection = connection;

				Table table = catalog.Tables["USER_REST_TBL"];
				Column col = table.Columns["REST_TYPE_STR"];

				// The column is altered only when its defined size is exactly 30. The method still
				// returns true whenever the connection opened, even if no change was needed.
				if (col.DefinedSize == 30)
				{
					object recordsAffected;
					connection.Execute("ALTER TABLE USER_REST_TBL ALTER COLUMN REST_TYPE_STR TEXT(255)", out recordsAffected);
				}

				connection.Close();

				table = null;
				col = null;
				catalog.ActiveConnection = null;
				catalog = null;

				bERROR = true;
			}

			return bERROR;
		}

		/// <summary>
		/// Returns the defined size of REST_TYPE_STR, or -1 when the database cannot be opened.
		/// </summary>
		public static int GetLength_USER_REST_TBL_REST_TYPE_STR()
		{
			int defined_size = -1;

			connection_string = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(DFOLDER_MDB, "S-Gen_User.mdb");

			ConnectionClass connection = new ConnectionClass();

			try
			{
				connection.Open(connection_string, "", "", -1);
			}
			catch
			{
				connection = null;

				return defined_size;
			}

			if (connection != null)
			{
				Catalog catalog = new Catalog();

				catalog.ActiveConnection = connection;

				Table table = catalog.Tables["USER_REST_TBL"];
				Column col = table.Columns["REST_TYPE_STR"];

				defined_size = col.DefinedSize;

				connection.Close();

				table = null;
				col = null;
				catalog.ActiveConnection = null;
				catalog = null;
			}

			return defined_size;
		}
	}
    
}

// Stand-in for the ADODB COM library, written for this project: connections and recordsets over System.Data.OleDb.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;

namespace ADODB
{
    public enum ObjectStateEnum { adStateClosed, adStateOpen }
    public enum CursorTypeEnum { adOpenStatic = 3 }
    public enum LockTypeEnum { adLockReadOnly = 1, adLockOptimistic = 3 }

    public class Connection
    {
        public string ConnectionString { get; set; } = "";
        /// <summary>The OleDb connection behind this one, while open.</summary>
        public OleDbConnection OleDb { get; private set; }
        public int State => OleDb != null && OleDb.State == System.Data.ConnectionState.Open ? (int)ObjectStateEnum.adStateOpen : (int)ObjectStateEnum.adStateClosed;

        // An empty connection string keeps ConnectionString; a user and password are added when given.
        public void Open(string connectionString = "", string userID = "", string password = "", int options = -1)
        {
            if (!string.IsNullOrEmpty(connectionString)) ConnectionString = connectionString;
            var cs = ConnectionString;
            if (!string.IsNullOrEmpty(userID)) cs += ";User ID=" + userID;
            if (!string.IsNullOrEmpty(password)) cs += ";Password=" + password;
            var cn = new OleDbConnection(cs);
            cn.Open();
            OleDb = cn;
        }

        /// <summary>
        /// Execute returns nothing in this stub and ignores options, unlike ADODB, whose
        /// Connection.Execute returns a Recordset for the command.
        /// </summary>
        public void Execute(string commandText, out object recordsAffected, int options = -1)
        {
            using (var cmd = new OleDbCommand(commandText, OleDb)) recordsAffected = cmd.ExecuteNonQuery();
        }

        public void Close()
        {
            OleDb?.Close();
            OleDb = null;
        }
    }

    public class ConnectionClass : Connection { }

    public class Field
    {
        private readonly Recordset rs;
        internal Field(Recordset rs, string name) { this.rs = rs; Name = name; }
        public string Name { get; }
        public object Value
        {
            // Value always reads the first row of the table, because this stub has no current
            // record to move. ADODB reads the record under the cursor instead. A database null
            // also gives null here, where ADODB gives DBNull.Value.
            get => rs.Pending != null ? (rs.Pending.TryGetValue(Name, out var p) ? p : null) : rs.Table.Rows.Count > 0 && rs.Table.Rows[0][Name] is var v && !(v is DBNull) ? v : null;
            set
            {
                // Setting a value outside AddNew throws in this stub. In ADODB, a recordset opened
                // with an updatable lock type lets the current record be edited.
                if (rs.Pending == null) throw new InvalidOperationException("No record is being added.");
                var type = rs.Table.Columns[Name].DataType;
                rs.Pending[Name] = value is IConvertible && !(value is DBNull) && type != typeof(object) ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture) : value;
            }
        }
    }

    public class Fields
    {
        private readonly Recordset rs;
        internal Fields(Recordset rs) { this.rs = rs; }
        public int Count => rs.Table.Columns.Count;
        public Field this[int index] => new Field(rs, rs.Table.Columns[index].ColumnName);
        public Field this[string name] => new Field(rs, rs.Table.Columns[name]?.ColumnName ?? throw new ArgumentException("No field " + name));
    }

    /// <summary>The rows of a SELECT, held in a DataTable; AddNew/Update insert new rows into its table with the fields set.</summary>
    public class Recordset
    {
        private OleDbConnection cn;
        private string baseTable;
        internal DataTable Table { get; private set; }
        internal Dictionary<string, object> Pending { get; private set; }
        public Fields Fields => new Fields(this);

        /// <summary>
        /// cursorType, lockType and options are ignored, and all rows are read into Table at once,
        /// unlike ADODB, which honours the cursor and lock types.
        /// </summary>
        public void Open(string source, Connection activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options = -1)
        {
            cn = activeConnection.OleDb;
            Table = new DataTable();
            using (var adapter = new OleDbDataAdapter(source, cn)) adapter.Fill(Table);
            using (var cmd = new OleDbCommand(source, cn))
            using (var r = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                baseTable = r.GetSchemaTable()?.Rows.Cast<DataRow>().Select(x => x["BaseTableName"] as string).FirstOrDefault(x => !string.IsNullOrEmpty(x));
        }

        // A row still pending from the previous AddNew is saved first.
        public void AddNew(object fieldList = null, object values = null)
        {
            if (Pending != null) Update();
            Pending = new Dictionary<string, object>();
        }

        // Inserts the pending row with the fields that were set; the others keep the table's defaults.
        public void Update(object fields = null, object values = null)
        {
            if (Pending == null || Pending.Count == 0) { Pending = null; return; }
            var names = Pending.Keys.ToList();
            using (var cmd = new OleDbCommand($"INSERT INTO [{baseTable}] ([{string.Join("], [", names)}]) VALUES ({string.Join(", ", names.Select(n => "?"))})", cn))
            {
                foreach (var n in names)
                {
                    var p = cmd.Parameters.AddWithValue("@" + n, Pending[n] ?? DBNull.Value);
                    if (Pending[n] is DateTime) p.OleDbType = OleDbType.Date;
                }
                cmd.ExecuteNonQuery();
            }
            Pending = null;
        }

        public void Close()
        {
            Table = null;
            Pending = null;
            cn = null;
        }
    }

    public class RecordsetClass : Recordset { }
}

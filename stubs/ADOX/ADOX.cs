// Stand-in for the ADOX COM library, written for this project: reads and alters table columns over System.Data.OleDb; creates a database file through Windows' ADOX catalog.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Reflection;

namespace ADOX
{
    public enum DataTypeEnum { adBoolean = OleDbType.Boolean, adDouble = OleDbType.Double, adVarWChar = OleDbType.VarWChar }

    public class Catalog
    {
        /// <summary>An open ADODB.Connection, or null.</summary>
        public object ActiveConnection { get; set; }
        internal OleDbConnection OleDb => (ActiveConnection as ADODB.Connection)?.OleDb ?? throw new InvalidOperationException("The catalog has no open connection.");
        public Tables Tables => new Tables(this);

        /// <summary>
        /// Makes an empty database file through Windows' own ADOX catalog (ProgID ADOX.Catalog),
        /// which OleDb cannot do, and closes the connection that catalog opens on it.
        /// </summary>
        public void Create(string connectString)
        {
            object catalog = Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog", true));
            object connection = catalog.GetType().InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { connectString });
            connection?.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, connection, null);
        }

        internal void Run(string sql)
        {
            using (var cmd = new OleDbCommand(sql, OleDb)) cmd.ExecuteNonQuery();
        }
    }

    public class Tables
    {
        private readonly Catalog catalog;
        internal Tables(Catalog catalog) { this.catalog = catalog; }
        public Table this[string name] => catalog.OleDb.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, name, null }).Rows.Count > 0
            ? new Table(catalog, name) : throw new ArgumentException("No table " + name);
    }

    public class Table
    {
        internal Table(Catalog catalog, string name) { Catalog = catalog; Name = name; }
        internal Catalog Catalog { get; }
        public string Name { get; }
        public Columns Columns => new Columns(this);
    }

    public class Columns
    {
        private readonly Table table;
        internal Columns(Table table) { this.table = table; }

        public Column this[string name]
        {
            get
            {
                var rows = table.Catalog.OleDb.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, table.Name, name }).Rows;
                if (rows.Count == 0) throw new ArgumentException("No column " + name);
                var r = rows[0];
                var col = new Column { Name = name, Type = (DataTypeEnum)Convert.ToInt32(r["DATA_TYPE"]), ParentCatalog = table.Catalog };
                col.DefinedSize = r["CHARACTER_MAXIMUM_LENGTH"] is DBNull ? 0 : Convert.ToInt32(r["CHARACTER_MAXIMUM_LENGTH"]);
                col.Table = table;
                return col;
            }
        }

        /// <summary>Adds a Column, or a column of the given name, type and size, to the table.</summary>
        public void Append(object item, DataTypeEnum type = DataTypeEnum.adVarWChar, int definedSize = 0)
        {
            var col = item as Column ?? new Column { Name = (string)item, Type = type, DefinedSize = definedSize };
            var sql = $"ALTER TABLE [{table.Name}] ADD COLUMN [{col.Name}] {col.SqlType(col.DefinedSize)}";
            if (col.Properties.Default != null) sql += " DEFAULT " + Literal(col.Properties.Default);
            table.Catalog.Run(sql);
            col.Table = table;
        }

        // The default is a DDL literal, which takes no parameter.
        private static string Literal(object v) => v is bool b ? (b ? "-1" : "0") : v is string s ? "'" + s.Replace("'", "''") + "'" : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public class Column
    {
        private int definedSize;
        internal Table Table { get; set; }
        public string Name { get; set; }
        public DataTypeEnum Type { get; set; }
        public Catalog ParentCatalog { get; set; }
        public Properties Properties { get; } = new Properties();

        /// <summary>Set on a column of a table, the column is altered to the new size.</summary>
        public int DefinedSize
        {
            get => definedSize;
            set
            {
                if (Table != null && value != definedSize) Table.Catalog.Run($"ALTER TABLE [{Table.Name}] ALTER COLUMN [{Name}] {SqlType(value)}");
                definedSize = value;
            }
        }

        internal string SqlType(int size) => Type == DataTypeEnum.adBoolean ? "YESNO" : Type == DataTypeEnum.adDouble ? "DOUBLE" : size > 0 ? $"TEXT({size})" : "TEXT(255)";
    }

    public class Property
    {
        public object Value { get; set; }
    }

    public class Properties
    {
        private readonly Dictionary<string, Property> items = new Dictionary<string, Property>(StringComparer.OrdinalIgnoreCase);
        public Property this[string name] => items.TryGetValue(name, out var p) ? p : items[name] = new Property();
        internal object Default => items.TryGetValue("Default", out var p) ? p.Value : null;
    }
}

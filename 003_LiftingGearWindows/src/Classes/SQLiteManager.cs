using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Zentanor.CodeBlocks.SQLiteManager
{
    /// <summary>
    /// Model-level access to the local database. Models map to a table's real columns by name
    /// (ignoring case): only public scalar properties with a setter that the table has are read or
    /// written. The key is the table's declared primary key.
    /// </summary>
    public static class SQLite
    {
        #region Read

        public static List<T> GetAll<T>(string tableName) => GetAll<T>(tableName, (string)null);

        /// <summary>Rows whose columns equal the filter's set (non-default) properties; a null filter gives the whole table.</summary>
        public static List<T> GetAll<T>(string tableName, object filter)
        {
            using (var con = SQLiteHelper.Open())
            {
                var where = Where(con, tableName, filter, out var args);
                return Read<T>(con, "SELECT * FROM [" + tableName + "]" + where, args);
            }
        }

        /// <summary>Runs the given query, or reads the whole table when there is none.</summary>
        public static List<T> GetAll<T>(string tableName = "", string querystring = null)
        {
            using (var con = SQLiteHelper.Open())
                return Read<T>(con, string.IsNullOrWhiteSpace(querystring) ? "SELECT * FROM [" + tableName + "]" : querystring, null);
        }

        /// <summary>Runs the query with @Name parameters taken from the anonymous object's properties.</summary>
        public static List<T> GetAll2<T>(string query, object parameters = null)
        {
            using (var con = SQLiteHelper.Open())
                return Read<T>(con, query, parameters == null ? null : Readable(parameters.GetType())
                    .Select(p => new SQLiteParameter("@" + p.Name, ToDb(p.GetValue(parameters)))).ToList());
        }

        public static List<T> GetAllByQuery<T>(string query, object parameters = null) => GetAll2<T>(query, parameters);

        public static List<T> GetAllDM<T>(string tableName, object filter = null) => GetAll<T>(tableName, filter);

        /// <summary>Rows not yet uploaded: no SyncId (null, '' or '0'), or flagged updated or deleted.</summary>
        public static List<T> GetUnsync<T>(string tableName) =>
            GetAll<T>(tableName, "SELECT * FROM [" + tableName + "] WHERE SyncId IS NULL OR SyncId IN ('','0') OR IsUpdated = 1 OR IsDeleted = 1");

        public static List<T> GetUnsyncLocation<T>(string tableName) => GetUnsync<T>(tableName);

        /// <summary>First column of each row as text.</summary>
        public static List<string> GetDistinct(string query) =>
            SQLiteHelper.ExecuteTable(query).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0], CultureInfo.InvariantCulture)).ToList();

        public static ManufacturerModel GetManufactureByNameAndAddress(string tableName, string name, string address) =>
            GetAll2<ManufacturerModel>("SELECT * FROM [" + tableName + "] WHERE ManufactureName = @name AND Address = @address LIMIT 1",
                new { name, address }).FirstOrDefault();

        /// <summary>True when the table has any row.</summary>
        public static bool Exists(string tableName) =>
            Convert.ToInt32(RunQuery("SELECT EXISTS(SELECT 1 FROM [" + tableName + "])")) > 0;

        /// <summary>True when a row has this primary key.</summary>
        public static bool Exists(string tableName, object id)
        {
            using (var con = SQLiteHelper.Open())
                return Convert.ToInt32(Scalar(con, "SELECT COUNT(*) FROM [" + tableName + "] WHERE [" + Key(con, tableName) + "] = @id",
                    new[] { new SQLiteParameter("@id", ToDb(id)) })) > 0;
        }

        public static int GetMaxID(string tableName)
        {
            using (var con = SQLiteHelper.Open())
                return Convert.ToInt32(Scalar(con, "SELECT IFNULL(MAX([" + Key(con, tableName) + "]), 0) FROM [" + tableName + "]", null));
        }

        #endregion

        #region Write

        /// <summary>Inserts the model (its key left out while 0); returns the new row id, or the rows inserted when returnId is false.</summary>
        public static int Insert(string tableName, object model, bool returnId = true)
        {
            using (var con = SQLiteHelper.Open())
                return Insert(con, null, tableName, model, Columns(con, tableName), returnId);
        }

        public static int Insert<T>(string tableName, object model, bool returnId = true) => Insert(tableName, model, returnId);

        /// <summary>Updates the row with the model's primary key; returns the model, or null when no row changed.</summary>
        public static T Update<T>(string tableName, T model) => UpdateRow(tableName, model) > 0 ? model : default(T);

        public static T Update<T>(string tableName, object model) =>
            UpdateRow(tableName, model) > 0 ? (model is T t ? t : Activator.CreateInstance<T>()) : default(T);

        /// <summary>Inserts every row in one transaction; returns the rows inserted.</summary>
        public static int BulkInsert<T>(string tableName, IEnumerable<T> list)
        {
            if (list == null) return 0;
            using (var con = SQLiteHelper.Open())
            using (var tran = con.BeginTransaction())
            {
                var cols = Columns(con, tableName);
                int count = list.Sum(m => Insert(con, tran, tableName, m, cols, false));
                tran.Commit();
                return count;
            }
        }

        /// <summary>Deletes the rows matching the model's set properties; the table defaults to the model's type name less "Model".</summary>
        public static int Delete(object model, string tableName = "")
        {
            if (string.IsNullOrEmpty(tableName))
            {
                tableName = model.GetType().Name;
                if (tableName.EndsWith("Model")) tableName = tableName.Substring(0, tableName.Length - 5);
            }
            using (var con = SQLiteHelper.Open())
            {
                var where = Where(con, tableName, model, out var args);
                // A model with nothing set would match every row.
                return where.Length == 0 ? 0 : NonQuery(con, null, "DELETE FROM [" + tableName + "]" + where, args);
            }
        }

        public static int Delete(string tableName, string columnName, string value) =>
            SQLiteHelper.ExecuteQuery("DELETE FROM [" + tableName + "] WHERE [" + columnName + "] = @value", args: new List<SQLiteParameter> { new SQLiteParameter("@value", value) });

        public static int ClearTable(string tableName) => SQLiteHelper.ExecuteQuery("DELETE FROM [" + tableName + "]");

        /// <summary>Writes the server id into idColumn of the row whose SyncId matches and marks it as synced. extra is never given by callers.
        /// A row inserted with SyncId "0" (CorrectiveActions, pictures, crane media...) is sent with its key as SyncId, so it is found by its key and keeps that SyncId.</summary>
        public static int UpdateSyncResult(string tableName, string idColumn, string entityId, string syncId, string extra = null)
        {
            using (var con = SQLiteHelper.Open())
                return NonQuery(con, null, "UPDATE [" + tableName + "] SET [" + idColumn + "] = @entityId, IsUpdated = 0, SyncId = @syncId WHERE SyncId = @syncId" +
                    " OR (IFNULL(SyncId, '') IN ('', '0') AND [" + Key(con, tableName) + "] = @syncId)",
                    new List<SQLiteParameter> { new SQLiteParameter("@entityId", entityId), new SQLiteParameter("@syncId", syncId) });
        }

        /// <summary>Scalar form: the first value of a query that returns rows, else the rows affected; otherwise (or isDelete) the rows affected.</summary>
        public static object RunQuery(string query, bool isScalar = true, bool isDelete = false)
        {
            using (var con = SQLiteHelper.Open())
            {
                if (!isScalar || isDelete) return NonQuery(con, null, query, null);
                using (var cmd = Command(con, query, null))
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0) return reader.RecordsAffected;
                    return reader.Read() ? reader.GetValue(0) : null;
                }
            }
        }

        #endregion

        #region Mapping

        static int UpdateRow(string tableName, object model)
        {
            using (var con = SQLiteHelper.Open())
            {
                var cols = Columns(con, tableName);
                var key = cols.FirstOrDefault(c => c.Key);
                var props = Props(model.GetType());
                if (key == null || !props.ContainsKey(key.Name)) return 0;
                var set = cols.Where(c => !c.Key && props.ContainsKey(c.Name)).ToList();
                var args = set.Concat(new[] { key }).Select((c, i) => new SQLiteParameter("@p" + i, ToDb(props[c.Name].GetValue(model)))).ToArray();
                return NonQuery(con, null, "UPDATE [" + tableName + "] SET " + string.Join(", ", set.Select((c, i) => "[" + c.Name + "] = @p" + i))
                    + " WHERE [" + key.Name + "] = @p" + set.Count, args);
            }
        }

        static int Insert(SQLiteConnection con, SQLiteTransaction tran, string tableName, object model, List<Column> cols, bool returnId)
        {
            var props = Props(model.GetType());
            var used = cols.Where(c => props.ContainsKey(c.Name) && !(c.Key && IsUnset(props[c.Name].GetValue(model)))).ToList();
            int rows = NonQuery(con, tran, "INSERT INTO [" + tableName + "] (" + string.Join(", ", used.Select(c => "[" + c.Name + "]")) + ") VALUES ("
                + string.Join(", ", used.Select((c, i) => "@p" + i)) + ")",
                used.Select((c, i) => new SQLiteParameter("@p" + i, ToDb(props[c.Name].GetValue(model)))));
            return returnId ? (int)con.LastInsertRowId : rows;
        }

        /// <summary>" WHERE col = @w0 AND ..." over the filter's set properties that the table has; "" when none.</summary>
        static string Where(SQLiteConnection con, string tableName, object filter, out SQLiteParameter[] args)
        {
            args = new SQLiteParameter[0];
            if (filter == null) return "";
            var cols = Columns(con, tableName);
            var set = Readable(filter.GetType())
                .Select(p => new { Col = cols.FirstOrDefault(c => c.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase)), Value = p.GetValue(filter) })
                .Where(x => x.Col != null && !IsUnset(x.Value)).GroupBy(x => x.Col.Name).Select(g => g.First()).ToList();
            args = set.Select((x, i) => new SQLiteParameter("@w" + i, ToDb(x.Value))).ToArray();
            return set.Count == 0 ? "" : " WHERE " + string.Join(" AND ", set.Select((x, i) => "[" + x.Col.Name + "] = @w" + i));
        }

        static List<T> Read<T>(SQLiteConnection con, string query, IEnumerable<SQLiteParameter> args)
        {
            var list = new List<T>();
            var props = Props(typeof(T));
            using (var cmd = Command(con, query, args))
            using (var reader = cmd.ExecuteReader())
            {
                var map = Enumerable.Range(0, reader.FieldCount).Select(i => props.TryGetValue(reader.GetName(i), out var p) ? p : null).ToArray();
                while (reader.Read())
                {
                    var item = (T)Activator.CreateInstance(typeof(T));
                    for (int i = 0; i < map.Length; i++)
                    {
                        if (map[i] == null) continue;
                        try { map[i].SetValue(item, FromDb(reader.GetValue(i), map[i].PropertyType)); }
                        catch (Exception) { } // a value that does not fit the property leaves its default
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        class Column { public string Name; public bool Key; }

        /// <summary>The table's columns from PRAGMA table_info, with its (first) primary key column marked.</summary>
        static List<Column> Columns(SQLiteConnection con, string tableName)
        {
            var cols = new List<Column>();
            int keyOrder = int.MaxValue;
            Column key = null;
            using (var cmd = Command(con, "PRAGMA table_info([" + tableName + "])", null))
            using (var reader = cmd.ExecuteReader())
                while (reader.Read())
                {
                    var col = new Column { Name = reader["name"].ToString() };
                    int pk = Convert.ToInt32(reader["pk"]);
                    if (pk > 0 && pk < keyOrder) { keyOrder = pk; key = col; }
                    cols.Add(col);
                }
            if (key != null) key.Key = true;
            return cols;
        }

        static string Key(SQLiteConnection con, string tableName) => Columns(con, tableName).FirstOrDefault(c => c.Key)?.Name ?? "rowid";

        /// <summary>Public scalar properties with a public setter, by name ignoring case (a property declared on the type wins over a hidden base one).</summary>
        static Dictionary<string, PropertyInfo> Props(Type type)
        {
            var dict = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.DeclaringType == type ? 0 : 1))
                if (p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && IsScalar(p.PropertyType) && !dict.ContainsKey(p.Name))
                    dict[p.Name] = p;
            return dict;
        }

        static IEnumerable<PropertyInfo> Readable(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetGetMethod() != null && p.GetIndexParameters().Length == 0 && IsScalar(p.PropertyType));

        static bool IsScalar(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal) || t == typeof(byte[]) || t == typeof(Guid);
        }

        /// <summary>Unset filter values: null, "", 0, false, DateTime.MinValue (the type's default).</summary>
        static bool IsUnset(object v) =>
            v == null || v as string == "" || v is byte[] || (v.GetType().IsValueType && v.Equals(Activator.CreateInstance(v.GetType())));

        static object ToDb(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is bool b) return b ? 1 : 0;
            if (v is Enum) return Convert.ToInt64(v);
            return v;
        }

        static object FromDb(object v, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (v == null || v is DBNull || (v is string e && e.Length == 0 && t != typeof(string)))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string es ? Enum.Parse(t, es, true) : Enum.ToObject(t, Convert.ToInt64(v));
            if (t == typeof(bool)) return v is string bs ? (bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToInt64(v) != 0;
            if (t == typeof(DateTime)) return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            if (t == typeof(Guid)) return new Guid(v.ToString());
            if (t == typeof(string)) return v is byte[] bytes ? Convert.ToBase64String(bytes) : Convert.ToString(v, CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        internal static SQLiteCommand Command(SQLiteConnection con, string query, IEnumerable<SQLiteParameter> args)
        {
            var cmd = new SQLiteCommand(query, con);
            if (args != null) foreach (var a in args) cmd.Parameters.Add(a);
            return cmd;
        }

        internal static int NonQuery(SQLiteConnection con, SQLiteTransaction tran, string query, IEnumerable<SQLiteParameter> args)
        {
            using (var cmd = Command(con, query, args))
            {
                cmd.Transaction = tran;
                return cmd.ExecuteNonQuery();
            }
        }

        internal static object Scalar(SQLiteConnection con, string query, IEnumerable<SQLiteParameter> args)
        {
            using (var cmd = Command(con, query, args))
                return cmd.ExecuteScalar();
        }

        #endregion
    }

    /// <summary>
    /// Plain SQL over the local database. Connect() also makes the database: a new file (no table
    /// but those the code creates itself) gets the embedded schema.sql.
    /// </summary>
    public static class SQLiteHelper
    {
        static string _schemaReadyFor;

        public static void Connect()
        {
            _schemaReadyFor = null;
            using (Open()) { }
        }

        internal static SQLiteConnection Open()
        {
            var con = Connections.GetSqliteConnection();
            if (_schemaReadyFor != con.ConnectionString)
            {
                var dir = Path.GetDirectoryName(new SQLiteConnectionStringBuilder(con.ConnectionString).DataSource ?? "");
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            }
            con.Open();
            if (_schemaReadyFor != con.ConnectionString)
            {
                CreateSchema(con);
                _schemaReadyFor = con.ConnectionString;
            }
            return con;
        }

        static void CreateSchema(SQLiteConnection con)
        {
            var tables = SQLite.Scalar(con, "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name NOT IN ('SyncResult', 'SyncSession', 'sqlite_sequence')", null);
            if (Convert.ToInt32(tables) > 0) return;
            var asm = Assembly.GetExecutingAssembly();
            var name = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("schema.sql", StringComparison.OrdinalIgnoreCase));
            if (name == null) return;
            using (var reader = new StreamReader(asm.GetManifestResourceStream(name)))
            using (var tran = con.BeginTransaction())
            {
                SQLite.NonQuery(con, tran, reader.ReadToEnd(), null);
                tran.Commit();
            }
        }

        /// <summary>Runs the statement(s); returns the new row id when returnId, else the rows affected.</summary>
        public static int ExecuteQuery(string query, bool returnId = false, bool isnonquery = true, List<SQLiteParameter> args = null)
        {
            using (var con = Open())
            {
                int rows = SQLite.NonQuery(con, null, query, args);
                return returnId ? (int)con.LastInsertRowId : rows;
            }
        }

        public static object ExecuteScalar(string query)
        {
            using (var con = Open())
                return SQLite.Scalar(con, query, null);
        }

        public static DataTable ExecuteTable(string query)
        {
            var table = new DataTable();
            using (var con = Open())
            using (var cmd = SQLite.Command(con, query, null))
            using (var adapter = new SQLiteDataAdapter(cmd))
                adapter.Fill(table);
            return table;
        }

        /// <summary>One table per result set of the (possibly several) statements.</summary>
        public static DataSet ExecuteDataset(string query, bool multi, List<SQLiteParameter> args = null)
        {
            var ds = new DataSet();
            using (var con = Open())
            using (var cmd = SQLite.Command(con, query, args))
            using (var adapter = new SQLiteDataAdapter(cmd))
                adapter.Fill(ds);
            return ds;
        }
    }
}

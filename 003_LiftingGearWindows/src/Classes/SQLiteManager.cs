// TEMP compile placeholder (replaced by core-sqlite's file)
using System.Collections.Generic; using System.Data; using System.Data.SQLite;
namespace Zentanor.CodeBlocks.SQLiteManager {
public static class SQLite {
  public static List<T> GetAll<T>(string tableName) => null;
  public static List<T> GetAll<T>(string tableName, object filter) => null;
  public static List<T> GetAll<T>(string tableName = "", string querystring = null) => null;
  public static List<T> GetAll2<T>(string query, object parameters = null) => null;
  public static List<T> GetAllByQuery<T>(string query, object parameters = null) => null;
  public static List<T> GetAllDM<T>(string tableName, object filter = null) => null;
  public static List<T> GetUnsync<T>(string tableName) => null;
  public static List<T> GetUnsyncLocation<T>(string tableName) => null;
  public static List<string> GetDistinct(string query) => null;
  public static dynamic GetManufactureByNameAndAddress(string table, string name, string address) => null;
  public static bool Exists(string tableName) => false;
  public static bool Exists(string tableName, object id) => false;
  public static int GetMaxID(string tableName) => 0;
  public static int Insert(string tableName, object model, bool returnId = true) => 0;
  public static int Insert<T>(string tableName, object model, bool returnId = true) => 0;
  public static T Update<T>(string tableName, T model) => default;
  public static T Update<T>(string tableName, object model) => default;
  public static int BulkInsert<T>(string tableName, IEnumerable<T> list) => 0;
  public static int Delete(object model, string tableName = "") => 0;
  public static int Delete(string tableName, string columnName, string value) => 0;
  public static int ClearTable(string tableName) => 0;
  public static int UpdateSyncResult(string tableName, string idColumn, string entityId, string syncId, string extra = null) => 0;
  public static object RunQuery(string query, bool isScalar = true, bool isDelete = false) => null;
}
public static class SQLiteHelper {
  public static void Connect() {}
  public static int ExecuteQuery(string query, bool returnId = false, bool isnonquery = true, List<SQLiteParameter> args = null) => 0;
  public static object ExecuteScalar(string query) => null;
  public static DataTable ExecuteTable(string query) => null;
  public static DataSet ExecuteDataset(string query, bool multi, List<SQLiteParameter> args = null) => null;
}}

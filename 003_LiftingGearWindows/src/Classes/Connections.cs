/*
 * Creates database connections from named entries in the application configuration: an SQL Server
 * connection opened before it is returned, and an SQLite connection whose path is filled in at
 * runtime and left closed for the caller to open. Failures resurface as a plain Exception with the
 * original message.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public class Connections
    {
        public static SqlConnection GetConnection()
        {
            try
            {
                var sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["DOS"].ConnectionString);
                sqlConnection.Open();
                return sqlConnection;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        public static SQLiteConnection GetSqliteConnection()
        {
            try
            {

                String connectionstring = ConfigurationManager.ConnectionStrings["DBSqlite"].ConnectionString;
                // Fills a {0} placeholder, if present, with the user's Personal folder plus a
                // fixed subfolder name.
                connectionstring = String.Format(connectionstring, System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\HeliDeckInspection");

                SQLiteConnection sqlConnection = new SQLiteConnection(connectionstring);
                return sqlConnection;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
}

/*
 * Provides static helpers that open a new SQLite connection for each call against one database
 * file under the user's local application data folder. The static constructor builds the
 * connection string once, and creates the folder if needed, before any helper runs. CreateTable
 * and Execute run a single non-query, and SqlDataTable copies a query result into a detached
 * DataTable. BatchExecuteNonQuery runs several statements through AddTransaction on one command
 * inside one transaction, so either all of them commit or none do. ExecuteScalar is an instance
 * method that takes its own connection string rather than the shared one, and ToDBValue and
 * FromDBValue map between null and DBNull.Value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SQLiteConnection = Microsoft.Data.Sqlite.SqliteConnection;
using SQLiteCommand = Microsoft.Data.Sqlite.SqliteCommand;
using SQLiteParameter = Microsoft.Data.Sqlite.SqliteParameter;
using SQLiteTransaction = Microsoft.Data.Sqlite.SqliteTransaction;
using System.IO;

namespace GalroVel.DAL
{
    public class SqliteHelper
    {
        /// <summary>
        /// Holds a composite format with a {0} placeholder for the file path until the static
        /// constructor replaces it with the finished string; the connection string also turns on
        /// foreign key enforcement.
        /// </summary>
        private static string DataSource = "Data Source={0}; foreign keys=true";
        /// <summary>
        /// Relative path with backslash separators that is joined under the local application data
        /// folder.
        /// </summary>
        private static string DbPath = @"QuavoTor\BackgroundTools\IgnoreFileList.db";

        static SqliteHelper()
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DbPath);
            string directory = System.IO.Path.GetDirectoryName(path);
            // The folder must exist before a connection opens, because SQLite can create the
            // database file but not missing directories; CreateDirectory also creates any missing
            // parent folders.
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            // Replaces the template with the full connection string; a static constructor runs
            // once, so the string is never formatted twice.
            DataSource = string.Format(DataSource, path);
        }

        /// <summary>
        /// create the table specified
        /// </summary>
        /// <param name="sql"></param>
        public static void CreateTable(string sql)
        {
            // Each helper opens and disposes its own connection, so no connection or command is
            // shared between calls.
            using (SQLiteConnection conn = new SQLiteConnection(DataSource))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// executing sql and return the table data result
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DataTable SqlDataTable(string sql, IEnumerable<SQLiteParameter> parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DataSource))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();

                if (parameters != null)
                {
                    foreach (var param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }

                // The reader is disposed before the command and connection, because the using
                // blocks unwind in reverse order.
                using (var reader = cmd.ExecuteReader())
                {
                    // Columns declared as DATETIME are read back as DateTime, the rest as stored.
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Any declared type name containing DATE, such as DATE or DATETIME, gets a
                        // DateTime column; every other column is typed object and keeps whatever
                        // the provider returns.
                        bool isDate = reader.GetDataTypeName(i).ToUpperInvariant().Contains("DATE");
                        table.Columns.Add(reader.GetName(i), isDate ? typeof(DateTime) : typeof(object));
                    }
                    while (reader.Read())
                    {
                        DataRow row = table.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // SQL NULL becomes DBNull.Value, DateTime columns are parsed with
                            // GetDateTime, and other values such as long, double, string or byte[]
                            // are stored unchanged.
                            row[i] = reader.IsDBNull(i) ? DBNull.Value : (table.Columns[i].DataType == typeof(DateTime) ? reader.GetDateTime(i) : reader.GetValue(i));
                        }
                        table.Rows.Add(row);
                    }
                    // Returning inside the using blocks still disposes the reader, command and
                    // connection, and the filled table stays usable without them.
                    return table;
                }
            }
        }

        /// <summary>
        /// batch insert/update/delete
        /// </summary>
        /// <param name="keyValuePairs"></param>
        public static void BatchExecuteNonQuery(List<KeyValuePair<string, List<SQLiteParameter>>> keyValuePairs)
        {
            // One connection and one command are reused for every statement in the batch.
            using (SQLiteConnection conn = new SQLiteConnection(DataSource))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                conn.Open();
                cmd.Connection = conn;
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    cmd.Transaction = tran;
                    try
                    {
                        // Statements run in list order, and the first one that throws stops the
                        // loop before any later statements run.
                        foreach (var item in keyValuePairs)
                        {
                            AddTransaction(cmd, item.Key, item.Value);
                        }
                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback undoes the statements already run in this batch, and the bare
                        // throw rethrows the original exception to the caller.
                        tran.Rollback();
                        throw;
                    }

                }
            }
        }

        /// <summary>
        /// Shares the batch's command, so it replaces the SQL text and clears the previous
        /// statement's parameters before adding new ones; otherwise parameters would carry over
        /// between statements.
        /// </summary>
        private static void AddTransaction(SQLiteCommand cmd, string sql, IEnumerable<SQLiteParameter> parameters = null)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    // Null parameter values become DBNull.Value, and this change is written back
                    // into the caller's parameter objects.
                    param.Value = ToDBValue(param.Value);
                    cmd.Parameters.Add(param);
                }
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        ///  execute a sql and return the first column type T
        /// </summary>
        /// <typeparam name="dataType"></typeparam>
        /// <param name="dataSource"></param>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public dataType ExecuteScalar<dataType>(string dataSource, string sql, IEnumerable<SQLiteParameter> parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(dataSource))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                conn.Open();
                cmd.Connection = conn;
                cmd.CommandText = sql;

                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
                // Returns the first column of the first row, or null when the query returns no
                // rows.
                var o = cmd.ExecuteScalar();
                // Converts the provider's value to the requested type, for example a COUNT result
                // of long 3 becomes int 3; a null result requested as a value type makes
                // Convert.ChangeType throw.
                return (dataType)Convert.ChangeType(o, typeof(dataType));
            }
        }

        /// <summary>
        /// Unlike the batch path, parameters are added as they are, so null values are not passed
        /// through ToDBValue here.
        /// </summary>
        public static void Execute(string sql, IEnumerable<SQLiteParameter> parameters = null)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DataSource))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();

                if (parameters != null)
                {
                    foreach (var param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
                cmd.ExecuteNonQuery();
            }
        }

        public static object FromDBValue(object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return value;
        }

        public static object ToDBValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            return value;
        }
    }
}

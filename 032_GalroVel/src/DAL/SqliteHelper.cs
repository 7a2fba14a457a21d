using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace GalroVel.DAL
{
    public class SqliteHelper
    {
        private static string DataSource = "Data Source={0}; Version=3; foreign keys=true";
        private static string DbPath = @"QuavoTor\BackgroundTools\IgnoreFileList.db";

        static SqliteHelper()
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DbPath);
            string directory = System.IO.Path.GetDirectoryName(path);
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            DataSource = string.Format(DataSource, path);
        }

        /// <summary>
        /// create the table specified
        /// </summary>
        /// <param name="sql"></param>
        public static void CreateTable(string sql)
        {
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

                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                {
                    adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    return ds.Tables[0];
                }
            }
        }

        /// <summary>
        /// batch insert/update/delete
        /// </summary>
        /// <param name="keyValuePairs"></param>
        public static void BatchExecuteNonQuery(List<KeyValuePair<string, List<SQLiteParameter>>> keyValuePairs)
        {
            using (SQLiteConnection conn = new SQLiteConnection(DataSource))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                conn.Open();
                cmd.Connection = conn;
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    try
                    {
                        foreach (var item in keyValuePairs)
                        {
                            AddTransaction(cmd, item.Key, item.Value);
                        }
                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                    }

                }
            }
        }

        private static void AddTransaction(SQLiteCommand cmd, string sql, IEnumerable<SQLiteParameter> parameters = null)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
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
                var o = cmd.ExecuteScalar();
                return (dataType)Convert.ChangeType(o, typeof(dataType));
            }
        }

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

/*
 * Stores ignored local files as rows of an SQLite table holding only a hash, a path and a last
 * access date. It builds the parameterized SQL for reading, adding and removing those rows. The
 * static constructor creates the table on first use of the type. Each Create...Sql method returns
 * statement text and a fresh parameter list whose names match its @ placeholders. ToIgnoredFile
 * maps a row back to a LocalIgnoredFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SQLiteParameter = Microsoft.Data.Sqlite.SqliteParameter;
using GalroVel.Model.DalModel;

namespace GalroVel.DAL
{
    public class LocalIgnoredFileDAL : BaseIgnoredFileDAL
    {
        private static string LocalIgnoredFileTableName = "LocalIgnoredFileTable";
        private static string LocalIgnoredFileTableSql = "CREATE TABLE IF NOT EXISTS " + LocalIgnoredFileTableName +
            "(Id integer PRIMARY KEY autoincrement, " +
            "Hash CHAR(64) NOT NULL, " +
            "FullPath NVARCHAR NOT NULL, " +
            "LastAccessDate DATETIME)";

        /// <summary>
        /// Runs once before the type is first used; IF NOT EXISTS keeps an existing table and its
        /// rows.
        /// </summary>
        static LocalIgnoredFileDAL()
        {
            SqliteHelper.CreateTable(LocalIgnoredFileTableSql);
        }

        public override IIgnoredFile ToIgnoredFile(DataRow row)
        {
            // Text columns are read through 'as string', so a DBNull becomes null instead of
            // throwing.
            return new LocalIgnoredFile
            {
                Id = Convert.ToInt32(row["Id"]),
                Hash = row["Hash"] as string,
                FullPath = row["FullPath"] as string,
                LastAccessDate = (DateTime?)SqliteHelper.FromDBValue(row["LastAccessDate"])
            };
        }

        /// <summary>
        /// pickerId is accepted to match the shared signature but is never applied, since this
        /// table has no PickerId column.
        /// </summary>
        public override string CreateSelectSql(out List<SQLiteParameter> parameters,
            DateTime? lastAccessedDateStart = null,
            DateTime? lastAccessedDateEnd = null,
            int? pickerId = null)
        {
            // WHERE 1=1 lets either date bound be appended with ' AND ...', and both bounds are
            // inclusive. With neither bound, every row is returned.
            string selectSql = "SELECT * FROM " + LocalIgnoredFileTableName + " WHERE 1=1";
            parameters = new List<SQLiteParameter>();
            if (lastAccessedDateStart != null)
            {
                selectSql = selectSql + " AND LastAccessDate >= @lastAccessedDateStart";
                parameters.Add(new SQLiteParameter("lastAccessedDateStart", lastAccessedDateStart));
            }
            if (lastAccessedDateEnd != null)
            {
                selectSql = selectSql + " AND LastAccessDate <= @lastAccessedDateEnd";
                parameters.Add(new SQLiteParameter("lastAccessedDateEnd", lastAccessedDateEnd));
            }
            return selectSql;
        }

        public override string CreateInsertSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters)
        {
            string insertSql = "INSERT INTO " + LocalIgnoredFileTableName +
                "(Hash, FullPath, LastAccessDate) " +
                "VALUES(@Hash, @FullPath, @LastAccessDate)";
            // Any other IIgnoredFile type makes file null, and the reads below then throw.
            LocalIgnoredFile file = ignoredFile as LocalIgnoredFile;
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("Hash", file.Hash));
            parameters.Add(new SQLiteParameter("FullPath", file.FullPath));
            parameters.Add(new SQLiteParameter("LastAccessDate", file.LastAccessDate));
            return insertSql;
        }

        public override string CreateDeleteSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters)
        {
            // Removes every row with this Hash, whatever its Id.
            string deleteSql = "DELETE FROM " + LocalIgnoredFileTableName + " WHERE Hash = @Hash";
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("Hash", ignoredFile.Hash));
            return deleteSql;
        }
    }
}

/*
 * Maps ignored cloud entries to rows of an SQLite table and builds the parameterized SQL for
 * reading, adding and removing them. The static constructor creates the table on first use of the
 * type, so each SQL builder can assume the table exists. Each Create...Sql method returns the
 * statement text and fills a fresh parameter list through its out argument. The parameter names in
 * that list match the @ placeholders in the text. ToIgnoredFile turns a row read back into a
 * CloudIgnoredFile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SQLiteParameter = Microsoft.Data.Sqlite.SqliteParameter;
using System.Security.Cryptography;
using GalroVel.Model.DalModel;

namespace GalroVel.DAL
{
    public class CloudIgnoredFileDAL : BaseIgnoredFileDAL
    {
        public static string CloudIgnoredFileTableName = "CloudIgnoredFileTable";
        /// <summary>
        /// Hash is CHAR(64), the length of the lowercase hex SHA-256 string HashUtils returns. It
        /// has no unique constraint, so several rows can share one Hash.
        /// </summary>
        private static string CloudIgnoredFileTableSql = "CREATE TABLE IF NOT EXISTS " + CloudIgnoredFileTableName +
            "(Id integer PRIMARY KEY autoincrement, " +
            "Hash CHAR(64) NOT NULL, " +
            "EntryId NVARCHAR NOT NULL, " +
            "PickerId INT NOT NULL, " +
            "AuthId NVARCHAR NOT NULL, " +
            "FullPath NVARCHAR NOT NULL, " +
            "ParentId NVARCHAR NOT NULL, " +
            "NickName NVARCHAR NOT NULL, " +
            "LastAccessDate DATETIME)";

        /// <summary>
        /// Runs once, before the first use of this type; CREATE TABLE IF NOT EXISTS keeps an
        /// existing table and its rows.
        /// </summary>
        static CloudIgnoredFileDAL()
        {
            SqliteHelper.CreateTable(CloudIgnoredFileTableSql);
        }

        public override IIgnoredFile ToIgnoredFile(DataRow row)
        {
            // EntryId is read with a cast, so a DBNull there throws, while the other text columns
            // become null through 'as string'; LastAccessDate may be null.
            return new CloudIgnoredFile
            {
                Id = Convert.ToInt32(row["Id"]),
                Hash = row["Hash"] as string,
                EntryId = (string)row["EntryId"],
                PickerId = Convert.ToInt32(row["PickerId"]),
                AuthId = row["AuthId"] as string,
                FullPath = row["FullPath"] as string,
                ParentId = row["ParentId"] as string,
                NickName = row["NickName"] as string,
                LastAccessDate = (DateTime?)SqliteHelper.FromDBValue(row["LastAccessDate"])
            };
        }

        public override string CreateSelectSql(out List<SQLiteParameter> parameters,
            DateTime? lastAccessedDateStart = null,
            DateTime? lastAccessedDateEnd = null,
            int? pickerId = null)
        {
            // WHERE 1=1 lets each filter be appended with ' AND ...' in any combination. Example:
            // with only start and pickerId set, the text ends 'WHERE 1=1 AND LastAccessDate >=
            // @lastAccessedDateStart AND PickerId = @pickerId' and there are two parameters. With
            // no filters, every row is returned.
            string selectSql = "SELECT * FROM " + CloudIgnoredFileTableName + " WHERE 1=1";
            parameters = new List<SQLiteParameter>();
            if (lastAccessedDateStart != null)
            {
                // Both date bounds are inclusive.
                selectSql = selectSql + " AND LastAccessDate >= @lastAccessedDateStart";
                parameters.Add(new SQLiteParameter("lastAccessedDateStart", lastAccessedDateStart));
            }
            if (lastAccessedDateEnd != null)
            {
                selectSql = selectSql + " AND LastAccessDate <= @lastAccessedDateEnd";
                parameters.Add(new SQLiteParameter("lastAccessedDateEnd", lastAccessedDateEnd));
            }
            if (pickerId != null)
            {
                selectSql = selectSql + " AND PickerId = @pickerId";
                parameters.Add(new SQLiteParameter("pickerId", pickerId));
            }
            return selectSql;
        }

        public override string CreateInsertSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters)
        {
            string insertSql = "INSERT INTO " + CloudIgnoredFileTableName +
                "(Hash, EntryId, PickerId, AuthId, FullPath, ParentId, NickName, LastAccessDate) " +
                "VALUES(@Hash, @EntryId, @PickerId, @AuthId, @FullPath, @ParentId, @NickName, @LastAccessDate)";
            // If the argument is not a CloudIgnoredFile, file is null and the first property read
            // below throws.
            CloudIgnoredFile file = ignoredFile as CloudIgnoredFile;
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("Hash", file.Hash));
            parameters.Add(new SQLiteParameter("EntryId", file.EntryId));
            parameters.Add(new SQLiteParameter("PickerId", file.PickerId));
            parameters.Add(new SQLiteParameter("AuthId", file.AuthId));
            parameters.Add(new SQLiteParameter("FullPath", file.FullPath));
            parameters.Add(new SQLiteParameter("ParentId", file.ParentId));
            parameters.Add(new SQLiteParameter("NickName", file.NickName));
            parameters.Add(new SQLiteParameter("LastAccessDate", file.LastAccessDate));
            return insertSql;
        }

        public override string CreateDeleteSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters)
        {
            // Matches on Hash alone, so every row sharing that hash is removed, not only the row
            // with this Id.
            string deleteSql = "DELETE FROM " + CloudIgnoredFileTableName + " WHERE Hash = @Hash";
            parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("Hash", ignoredFile.Hash));
            return deleteSql;
        }
    }
}

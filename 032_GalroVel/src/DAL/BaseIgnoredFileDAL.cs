using System;
using System.Collections.Generic;
using System.Data;
using SQLiteParameter = Microsoft.Data.Sqlite.SqliteParameter;

namespace GalroVel.DAL
{
    /// <summary>
    /// Reads and writes one ignored-files table; the subclasses give the table's SQL and row
    /// mapping.
    /// </summary>
    public abstract class BaseIgnoredFileDAL
    {
        public abstract IIgnoredFile ToIgnoredFile(DataRow row);

        /// <summary>
        /// Each create method returns one statement and hands back its parameters through out.
        /// </summary>
        public abstract string CreateSelectSql(out List<SQLiteParameter> parameters,
            DateTime? lastAccessedDateStart = null,
            DateTime? lastAccessedDateEnd = null,
            int? pickerId = null);

        public abstract string CreateInsertSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters);

        public abstract string CreateDeleteSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters);

        /// <summary>
        /// Rows keep the order the select returns them in. An empty table gives an empty list,
        /// never null.
        /// </summary>
        public List<IIgnoredFile> GetByLastAccessedDate(DateTime? lastAccessedDateStart, DateTime? lastAccessedDateEnd, int? spid = null)
        {
            List<SQLiteParameter> parameters;
            string sql = CreateSelectSql(out parameters, lastAccessedDateStart, lastAccessedDateEnd, spid);
            List<IIgnoredFile> result = new List<IIgnoredFile>();
            foreach (DataRow row in SqliteHelper.SqlDataTable(sql, parameters).Rows)
            {
                result.Add(ToIgnoredFile(row));
            }
            return result;
        }

        public void BatchInsert(List<IIgnoredFile> ignoredFiles)
        {
            BatchExecute(ignoredFiles, CreateInsertSql);
        }

        public void BatchDelete(List<IIgnoredFile> ignoredFiles)
        {
            BatchExecute(ignoredFiles, CreateDeleteSql);
        }

        /// <summary>
        /// Matches CreateInsertSql and CreateDeleteSql, so both batch methods share BatchExecute.
        /// </summary>
        private delegate string CreateSql(IIgnoredFile ignoredFile, out List<SQLiteParameter> parameters);

        /// <summary>
        /// Every statement is built before any runs, so a throwing create call sends nothing to the
        /// database.
        /// </summary>
        private static void BatchExecute(List<IIgnoredFile> ignoredFiles, CreateSql createSql)
        {
            var statements = new List<KeyValuePair<string, List<SQLiteParameter>>>();
            foreach (IIgnoredFile file in ignoredFiles)
            {
                List<SQLiteParameter> parameters;
                string sql = createSql(file, out parameters);
                statements.Add(new KeyValuePair<string, List<SQLiteParameter>>(sql, parameters));
            }
            // One transaction for the whole batch.
            SqliteHelper.BatchExecuteNonQuery(statements);
        }
    }
}

/*
 * Schema helpers over DBManager that test for tables and columns, add a column (creating the table
 * when absent) and blank out a column's data, all by building SQL text. AddColumn checks the table
 * first and then the column, so it issues one CREATE TABLE, one ALTER TABLE, or nothing when the
 * column is already there.
 */
using System;

namespace Evlelor.Core
{
    public class DBMetaManager
    {
        public DBMetaManager()
        {
        }

        public static bool IsColumnExists(string table, string column)
        {
            // True when the probe runs without a SqliteException; a missing table or column makes
            // it fail silently, because logging is suppressed, and gives false.
            return DBManager.Execute("SELECT " + column + " FROM " + table + " LIMIT 1", true);
        }

        public static bool IsTableExists(string table)
        {
            string result = DBManager.GetScalar("SELECT count(*) FROM sqlite_master WHERE type='table' AND name='" + (table ?? string.Empty).Replace("'", "''") + "' COLLATE NOCASE");
            // Only the exact text "0" counts as absent; a null result from a failed query is
            // treated as an existing table.
            if (result == "0")
            {
                return false;
            }
            return true;
        }

        public static void AddColumn(string table, string column, string type, bool key = false, bool autoIncrement = false, string defaultValue = null)
        {
            string primaryKey = key ? "primary key" : string.Empty;

            // The autoincrement test uses the type before conversion, so "integer" qualifies but
            // "int" does not, although both end up as INTEGER.
            string autoinc = autoIncrement && key && type == "integer" ? "autoincrement" : string.Empty;

            string def = string.Empty;

            // Integer defaults are written bare, others quoted with inner quotes doubled; for
            // example "it's" becomes default 'it''s'.
            if (defaultValue != null && defaultValue.Length > 0 && type == "integer")
            {
                def = "default " + defaultValue;
            }
            else if (defaultValue != null && defaultValue.Length > 0)
            {
                def = "default '" + defaultValue.Replace("'", "''") + "'";
            }

            type = ConvertTypeToSQLite(type);

            if (!IsTableExists(table))
            {
                string createTableStatement = "CREATE TABLE " + table + " (\"" + column + "\" " + type + " " + primaryKey + " " + autoinc + " " + def + ")";
                DBManager.Execute(createTableStatement);
            }
            else if (!IsColumnExists(table, column))
            {
                string addColumnStatement = "ALTER TABLE " + table + " ADD COLUMN \"" + column + "\" " + type + " " + primaryKey + " " + autoinc + " " + def;
                DBManager.Execute(addColumnStatement);
            }
        }

        /// <summary>
        /// Because of sqlite doesn't support dropping column. So we simply clean data.
        /// https://sqlite.org/faq.html#q11
        /// </summary>
        /// <param name="table"></param>
        /// <param name="column"></param>
        public static void DeleteColumn(string table, string column)
        {
            // Errors are suppressed, so a missing table or column changes nothing and logs
            // nothing.
            string deleteCoumnStatement = "UPDATE " + table + " SET " + column + " = NULL";
            DBManager.Execute(deleteCoumnStatement,true);
        }

        private static string ConvertTypeToSQLite(string type)
        {
            // Only "int" is rewritten; every other type string passes through unchanged.
            if (type == "int")
                return "INTEGER";

            return type;
        }
    }
}

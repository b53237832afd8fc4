/*
 * Finds the main SQLite database in the data folder and creates connections to it. IsTableExist
 * asks sqlite_master whether a named table is present.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace PhotoSearch.util
{
    class DbUtil
    {
        /// <summary>
        /// Joined with Path.Combine, because the path reaches SQLite's native code as it is.
        /// </summary>
        public static string GetDbFullPath()
        {
            return Path.Combine(PathUtil.GetDataDir(), App.MAIN_DB_NAME);
        }

        public static SQLiteConnection GetSQLiteConnection()
        {
            // Each call returns a new, unopened connection, which the caller opens and disposes.
            return new SQLiteConnection("Data Source=" + GetDbFullPath());
        }

        public static bool IsTableExist(string tableName)
        {
            using (SQLiteConnection connection = GetSQLiteConnection())
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // The table name is bound as a parameter rather than joined into the SQL text.
                    command.CommandText = "select count(*) from sqlite_master where type='table' and name=@name";
                    command.Parameters.AddWithValue("@name", tableName);
                    // count(*) comes back as a long. Any count above zero means the table exists,
                    // and the using blocks close the connection.
                    return Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
        }
    }
}

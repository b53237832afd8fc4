/*
 * Lazily creates one shared object that ensures the SQLite database file exists, builds three
 * table wrappers and creates their tables if missing. Call Init before the getters, because until
 * then they return null. Connections come from DbUtil. GetLastRowId reads the rowid of the most
 * recent insert on a given connection.
 */
using PhotoSearch.db.biz;
using PhotoSearch.util;
using System;
using System.Data.SQLite;
using System.IO;

namespace PhotoSearch.db.sqlite
{
    class DbManager
    {

        private static DbManager instance;
        private TagImageTable imageTable;

        private TagSearchTable tagSearchTable;
        private TagTable tagTable;
        private DbManager() { }

        public static DbManager GetInstance()
        {
            if (instance == null)
            {

                instance = new DbManager();
            }
            return instance;
        }

        public void Init()
        {
            string dbPath = DbUtil.GetDbFullPath();
            // An existing file is left as is, so stored data survives restarts.
            if (!File.Exists(dbPath))
            {
                SQLiteConnection.CreateFile(dbPath);
                LogUtil.D("创建db文件: " + dbPath);
            }
            imageTable = TagImageTable.Build();
            tagSearchTable = TagSearchTable.Build();
            tagTable = TagTable.Build();
            imageTable.CreateTableIfNotExist();
            tagSearchTable.CreateTableIfNotExist();
            tagTable.CreateTableIfNotExist();
        }

        public TagImageTable getImageTable()
        {
            return imageTable;
        }

        public TagSearchTable getTagSearchTable()
        {
            return tagSearchTable;
        }

        public TagTable getTagTable()
        {
            return tagTable;
        }

        public SQLiteConnection GetConnection()
        {
            return DbUtil.GetSQLiteConnection();
        }

        /// <summary>
        /// SQLite's last_insert_rowid is tracked per connection, so conn must be the connection
        /// that ran the INSERT. Any exception is logged and 0 is returned.
        /// </summary>
        internal long GetLastRowId(SQLiteConnection conn)
        {
            try
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = conn;
                    command.CommandText = "SELECT last_insert_rowid()";
                    command.ExecuteNonQuery();
                    // The long rowid passes through int, so a value above Int32.MaxValue throws
                    // and yields 0.
                    return Convert.ToInt32(command.ExecuteScalar());
                }
            }
            catch (Exception e)
            {
                LogUtil.W(e.ToString());
            }
            return 0;
        }
    }
}

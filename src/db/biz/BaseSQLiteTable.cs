/*
 * Base for SQLite table wrappers. A subclass sets tableName and supplies CreateTable; the base
 * adds creation on demand, insert, batch insert, count, delete-all and drop. Each method opens its
 * own connection from DbUtil, runs its statements through SQLiteHelper and disposes the connection
 * when done, so no connection is shared between calls.
 */
using PhotoSearch.db.sqlite;
using PhotoSearch.util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace PhotoSearch.db.biz
{
    abstract class BaseSQLiteTable
    {
        /// <summary>
        /// Each subclass constructor sets this, and the methods below concatenate it straight into
        /// their SQL text, so it must be set before any of them runs.
        /// </summary>
        protected String tableName;

        protected abstract void CreateTable();

        /// <summary>
        /// CreateTable runs only when DbUtil reports the table missing, which lets subclasses use
        /// plain CREATE statements without IF NOT EXISTS.
        /// </summary>
        public void CreateTableIfNotExist()
        {
            if (!DbUtil.IsTableExist(tableName))
            {
                CreateTable();
                LogUtil.D("create " + tableName + " table finish");
            }
        }

        protected SQLiteConnection GetConnection()
        {
            return DbUtil.GetSQLiteConnection();
        }


        public long Insert(Dictionary<String, Object> dict, bool getLastInsert)
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    long start = ProfileUtil.currentTimeMillis();
                    sh.Insert(tableName, dict);
                    LogUtil.I(string.Format("db Insert耗时：{0}ms",(ProfileUtil.currentTimeMillis() - start)));
                    // Stays 0 when the caller does not ask for the row id. The id is read on the
                    // same still-open connection, because SQLite tracks the last inserted row per
                    // connection.
                    long lastInsert = 0;
                    if (getLastInsert)
                    {
                        lastInsert = DbManager.GetInstance().GetLastRowId(connection);
                    }
                    connection.Close();
                    return lastInsert;
                }
            }
        }

        public List<long> InsertBatch(IEnumerable<Dictionary<String, Object>> dicts, bool getLastInsert)
        {
            // Null or empty input returns an empty list. Count() walks the sequence once before
            // the loop walks it again, so the input should be a collection that can be enumerated
            // twice.
            if (dicts == null || dicts.Count() <= 0)
            {
                return new List<long>();
            }
            using (SQLiteConnection connection = GetConnection())
            {
                List<long> list = new List<long>();
                connection.Open();
                // All rows go into one transaction, committed after the last insert. If an insert
                // throws, the transaction is disposed without a commit and SQLite rolls back every
                // row. Row ids are collected only when asked for, one per input row in input
                // order; otherwise the list is empty.
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (Dictionary<String, Object> item in dicts)
                    {
                        using (SQLiteCommand command = connection.CreateCommand())
                        {
                            SQLiteHelper sh = new SQLiteHelper(command);
                            sh.Insert(tableName, item);
                            if (getLastInsert)
                            {
                                long resultId = DbManager.GetInstance().GetLastRowId(connection);
                                list.Add(resultId);
                            }
                        }
                    }
                    transaction.Commit();
                }
                connection.Close();
                return list;
            }
        }

        public int Total()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Object scalar = sh.ExecuteScalar("select count(*) from " + tableName);
                    connection.Close();
                    // A DBNull scalar gives 0; otherwise the count is converted through its string
                    // form.
                    if(!Convert.IsDBNull(scalar))
                    {
                        return Convert.ToInt32(scalar.ToString());
                    } else {
                        return 0;
                    }
                }
            }
        }

        public void DeleteAll()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    sh.Execute("delete from " + tableName);
                    connection.Close();
                }
            }
        }

        public void DropTable()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    // IF EXISTS makes dropping a missing table a no-op rather than an error.
                    sh.Execute("DROP TABLE IF EXISTS "+tableName);
                    connection.Close();
                }
            }
        }
    }
}

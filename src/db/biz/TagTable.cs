/*
 * Wraps the SQLite table named tag, which keeps one row per distinct tag with a running use count
 * and creation and change dates. UpdateCount either inserts a tag with a count of 1 or adds 1 to
 * its existing count. QueryTop returns the most-used tags first. Instances come only from Build,
 * which sets tableName.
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
    class TagTable : BaseSQLiteTable
    {
        private TagTable() : base() {
            tableName = "tag";
        }

        public static TagTable Build() {
            return new TagTable();
        }

        protected override void CreateTable()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    // tag is unique and declared as at most 20 characters, though SQLite does not
                    // enforce a varchar length. total_count starts at 0 and both dates default to
                    // empty strings.
                    command.CommandText = "CREATE TABLE " + tableName + " (id integer primary key autoincrement, tag varchar(20) not null unique default '', total_count integer default 0, create_date varchar not null default '', modify_date varchar not null default '')";
                    command.ExecuteNonQuery();
                    command.CommandText = "CREATE INDEX tag_index on " + tableName + "(tag)";
                    command.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        public DataTable QueryTop(string count)
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    param.Add("@count", count);
                    // The LIMIT value is bound as the count parameter rather than placed in the
                    // SQL text. Rows with equal total_count come back in no stated order.
                    DataTable queryData = sh.Select("select * from " + tableName + " order by total_count desc limit @count", param);
                    connection.Close();
                    return queryData;
                }
            }
        }

        /// <summary>
        /// 通过select判断tag是否存在，如果不存在，插入一条数据，如果存在，数量加1
        /// </summary>
        /// <param name="tag"></param>
        public void UpdateCount(string tag)
        {
            // An empty tag is ignored without touching the database.
            if (StringUtil.IsEmpty(tag))
            {
                return;
            }
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> selectParam = new Dictionary<string, object>();
                    selectParam.Add("@search", tag);

                    DataTable queryData = sh.Select("select id from " + tableName + " where tag=@search",selectParam);
                    // The lookup above is an exact match on tag. Example: a known tag with
                    // total_count 3 becomes 4 and gets a new modify_date; a new tag is inserted
                    // with total_count 1 and equal create_date and modify_date.
                    if (queryData.Rows.Count > 0)
                    {
                        // update
                        Object id = queryData.Rows[0]["id"];
                        Dictionary<String, Object> param = new Dictionary<string, object>();
                        param.Add("@id", id);
                        param.Add("@d", DateUtil.Current());
                        sh.Execute("update " + tableName + " set total_count=total_count+1, modify_date=@d where id=@id",param);
                    }
                    else
                    {
                        // insert
                        Dictionary<String, Object> param = new Dictionary<string, object>();
                        // These keys are column names, unlike the @ parameter names passed to
                        // Execute above. Because tag is unique, inserting a tag that already
                        // exists would fail, and the select above routes such tags to the update
                        // instead.
                        param.Add("tag", tag);
                        String current = DateUtil.Current();
                        param.Add("create_date", current);
                        param.Add("modify_date", current);
                        param.Add("total_count", 1);
                        sh.Insert(tableName, param);
                    }
                    connection.Close();
                } 
            } 
        }
    }
}

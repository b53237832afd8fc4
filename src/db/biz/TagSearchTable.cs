using PhotoSearch.util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace PhotoSearch.db.biz
{
    /// <summary>
    /// Table "tag_search": one row per searched term, with how many searches found pictures for it
    /// and when it was first and last searched.
    /// </summary>
    class TagSearchTable : BaseSQLiteTable
    {
        private TagSearchTable() : base() {
            tableName = "tag_search";
        }

        public static TagSearchTable Build() {
            return new TagSearchTable();
        }

        protected override void CreateTable()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = "CREATE TABLE " + tableName + " (id integer primary key autoincrement, tag varchar(20) not null unique default '', hit_count integer default 0, create_date varchar not null default '', modify_date varchar not null default '')";
                    command.ExecuteNonQuery();
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The most recently searched terms first.
        /// </summary>
        public DataTable QueryTop(int count)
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
                    DataTable queryData = sh.Select("select * from " + tableName + " order by modify_date desc, id desc limit @count", param);
                    connection.Close();
                    return queryData;
                }
            }
        }

        /// <summary>
        /// A new term starts at 1; a known one gets 1 more and a new modify_date. One statement, so
        /// two searches of the same new term cannot both insert it.
        /// </summary>
        public void UpdateHitCount(string tag)
        {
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
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    param.Add("@tag", tag);
                    param.Add("@d", DateUtil.Current());
                    sh.Execute("insert into " + tableName + " (tag, hit_count, create_date, modify_date) values (@tag, 1, @d, @d)"
                        + " on conflict(tag) do update set hit_count=hit_count+1, modify_date=@d", param);
                    connection.Close();
                }
            }
        }
    }
}

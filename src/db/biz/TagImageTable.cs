/*
 * Wraps the SQLite table named image, which stores one row per image: its path, original path, tag
 * string, like value, guid and creation date. Instances come only from Build, which sets tableName
 * before any base class method uses it. Rows can be looked up by substring matches on the tag
 * string, by a list of guids, or in full. Tags and like values are updated by id. FixInsertDict
 * fills in the columns a caller may leave out.
 */
using PhotoSearch.db.sqlite;
using PhotoSearch.helpler;
using PhotoSearch.util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace PhotoSearch.db.biz
{
    class TagImageTable : BaseSQLiteTable 
    {
        /// <summary>
        /// The constructor is private, so outside code can only get an instance through Build.
        /// </summary>
        private TagImageTable() : base() {
            tableName = "image";
        }

        public static TagImageTable Build() {
            return new TagImageTable();
        }

        protected override void CreateTable()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    SQLiteTable table = new SQLiteTable(tableName);
                    SQLiteColumnList sclist = new SQLiteColumnList()
                    {
                        new SQLiteColumn("id", ColType.Integer,true,true,true,""),
                        new SQLiteColumn("path",ColType.Text,false,false,true,""),
                        new SQLiteColumn("origin_path",ColType.Text,false,false,true,""),
                        new SQLiteColumn("tags",ColType.Text,false,false,true,""),
                        new SQLiteColumn("like",ColType.Integer,false,false,true,""),
                        new SQLiteColumn("guid",ColType.Text,false,false,true,""),
                        new SQLiteColumn("create_date",ColType.Text,false,false,true,""),
                    };
                    table.Columns = sclist;
                    sh.CreateTable(table);
                    // The indexes are created on the same open connection right after the table.
                    // CREATE INDEX has no IF NOT EXISTS here, so this method relies on
                    // CreateTableIfNotExist calling it only for a missing table.
                    command.CommandText = "CREATE INDEX image_tags on " + tableName + "(tags)";
                    command.ExecuteNonQuery();
                    command.CommandText = "CREATE INDEX image_guid on " + tableName + "(guid)";
                    command.ExecuteNonQuery();
                    connection.Close();
                } 
            }
        }
        /// <summary>
        /// Changes and returns the very dictionary the caller passed, adding only missing keys:
        /// create_date gets DateUtil.Current(), like gets 0 and origin_path gets an empty string.
        /// Keys already present are left alone, even when their value is null.
        /// </summary>
        public Dictionary<string, object> FixInsertDict(Dictionary<String, Object> dict)
        {
            if (!dict.ContainsKey("create_date"))
            {
                dict.Add("create_date",DateUtil.Current());
            }

            if (!dict.ContainsKey("like"))
            {
                dict.Add("like", 0);
            }

            if (!dict.ContainsKey("origin_path"))
            {
                dict.Add("origin_path", "");
            }

            return dict;
        }

        /// <summary>
        /// Returns the tags column of every row, with no filter and no order.
        /// </summary>
        public DataTable QueryAllTag()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    DataTable queryData = sh.Select("select tags from image");
                    connection.Close();
                    return queryData;
                }
            }
        }

        public DataTable QueryByTag(string tag)
        {
            String[] tags = TagImageHelper.TagStringSplit(tag);
            // Returns null, not an empty table, when splitting yields no terms.
            if (tags == null || tags.Length <= 0)
            {
                return null;
            }
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    string where = "";
                    int index = 0;
                    foreach (String item in tags)
                    {
                        param.Add("@search" + index, "%" + item + "%");
                        String key = "tags like @search" + index;
                        if (StringUtil.IsEmpty(where))
                        {
                            where = key;
                        }
                        else
                        {
                            where += " and " + key;
                        }
                        index ++;
                    }
                    // Liked rows sort first, and within each like value the highest id comes
                    // first.
                    String order = "order by like desc, id desc";
                    DataTable queryData = sh.Select("select * from image where " + where + " " + order, param);
                    connection.Close();
                    return queryData;
                }
            }
        }

        /// <summary>
        /// An empty guid returns null before any database work; any other guid is searched as a
        /// one-element list.
        /// </summary>
        public DataTable QueryByGuid(string guid) {
            if (StringUtil.IsEmpty(guid))
            {
                return null;
            }
            return QueryByGuid(new string[] { guid });
        }

        public DataTable QueryByGuid(IEnumerable<string> guids)
        {
            if (guids == null || guids.Count() <= 0)
            {
                return null;
            }
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    string keys = "";
                    int index = 0;
                    foreach (string item in guids)
                    {
                        String key = "@search" + index;
                        param.Add(key, item);
                        keys = StringUtil.IsEmpty(keys) ? key : keys + "," + key;
                        index++;
                    }
                    DataTable queryData = sh.Select("select id,tags,path from image where guid in (" + keys + ")", param);
                    connection.Close();
                    return queryData;
                }
            }
        }

        /// <summary>
        /// Replaces the whole tags value with the given string; an id that matches no row changes
        /// nothing and raises no error.
        /// </summary>
        public void UpdateTagById(string id, string tag)
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    param.Add("@id", id);
                    param.Add("@tags", tag);
                    sh.Execute("update image set tags=@tags where id=@id",param);
                    connection.Close();
                }  
            } 
        }

        /// <summary>
        /// Stores like as the given integer. FixInsertDict uses 0 for new rows, and QueryByTag
        /// sorts on this value.
        /// </summary>
        public void UpdateLikeById(string id, int like)
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    param.Add("@id", id);
                    param.Add("@like", like);
                    sh.Execute("update image set like=@like where id=@id",param);
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns every column of every row.
        /// </summary>
        public DataTable QueryAll()
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    DataTable queryData = sh.Select("select * from " + tableName);
                    connection.Close();
                    return queryData;
                }
            }
        }


        /// <summary>
        /// Deletes the rows whose id equals the given value; no match is not an error.
        /// </summary>
        public void DeleteById(string id)
        {
            using (SQLiteConnection connection = GetConnection())
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    connection.Open();
                    SQLiteHelper sh = new SQLiteHelper(command);
                    Dictionary<String, Object> param = new Dictionary<string, object>();
                    param.Add("@id", id);
                    sh.Execute("delete from image where id=@id", param);
                    connection.Close();
                }
            }
        }

    }
}

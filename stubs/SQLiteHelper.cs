// Stand-in for the outside SQLiteHelper file that db/biz uses. No registry serves that file, so this
// is a small working replacement with only the members db/biz calls, built on the System.Data.SQLite
// package's own command and data adapter.
using System.Collections.Generic;
using System.Linq;

namespace System.Data.SQLite
{
    public enum ColType
    {
        Integer,
        Text
    }

    public class SQLiteColumn
    {
        internal string ColumnName;
        internal ColType ColDataType;
        internal bool PrimaryKey;
        internal bool AutoIncrement;
        internal bool NotNull;
        internal string DefaultValue;

        public SQLiteColumn(string colName, ColType colDataType, bool primaryKey, bool autoIncrement, bool notNull, string defaultValue)
        {
            ColumnName = colName;
            ColDataType = colDataType;
            PrimaryKey = primaryKey;
            AutoIncrement = autoIncrement;
            NotNull = notNull;
            DefaultValue = defaultValue;
        }
    }

    public class SQLiteColumnList : List<SQLiteColumn>
    {
    }

    public class SQLiteTable
    {
        internal string TableName;

        public SQLiteColumnList Columns = new SQLiteColumnList();

        public SQLiteTable(string name)
        {
            TableName = name;
        }
    }

    /// <summary>
    /// Runs statements on the command it is given; the caller opens and closes its connection.
    /// Every value is bound as a parameter.
    /// </summary>
    public class SQLiteHelper
    {
        private SQLiteCommand cmd;

        public SQLiteHelper(SQLiteCommand command)
        {
            cmd = command;
        }

        public DataTable Select(string sql)
        {
            return Select(sql, null);
        }

        public DataTable Select(string sql, Dictionary<string, object> parameters)
        {
            Prepare(sql, parameters);
            DataTable dt = new DataTable();
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                adapter.Fill(dt);
            }
            return dt;
        }

        public void Execute(string sql)
        {
            Execute(sql, null);
        }

        public void Execute(string sql, Dictionary<string, object> parameters)
        {
            Prepare(sql, parameters);
            cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar(string sql)
        {
            Prepare(sql, null);
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// The keys are column names; each value is bound to its own parameter.
        /// </summary>
        public void Insert(string tableName, Dictionary<string, object> dic)
        {
            List<string> keys = dic.Keys.ToList();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < keys.Count; i++)
            {
                parameters.Add("@v" + i, dic[keys[i]]);
            }
            string sql = "insert into " + Quote(tableName) + " (" + string.Join(",", keys.Select(Quote)) + ") values (" + string.Join(",", parameters.Keys) + ")";
            Execute(sql, parameters);
        }

        public void CreateTable(SQLiteTable table)
        {
            List<string> defs = new List<string>();
            foreach (SQLiteColumn col in table.Columns)
            {
                string def = Quote(col.ColumnName) + (col.ColDataType == ColType.Integer ? " integer" : " text");
                if (col.PrimaryKey)
                {
                    def += col.AutoIncrement ? " primary key autoincrement" : " primary key";
                }
                if (col.NotNull)
                {
                    def += " not null";
                }
                if (!col.PrimaryKey && col.DefaultValue != null)
                {
                    def += " default '" + col.DefaultValue.Replace("'", "''") + "'";
                }
                defs.Add(def);
            }
            Execute("create table " + Quote(table.TableName) + " (" + string.Join(",", defs) + ")");
        }

        private void Prepare(string sql, Dictionary<string, object> parameters)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    cmd.Parameters.AddWithValue(p.Key, p.Value);
                }
            }
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}

/*
 * Runs start-up, then checks the folders, database file and .apg file association it sets up, and
 * reads and writes the picture, search-term and tag tables through DbManager. The tables are
 * shared by all tests and all runs, so the tests compare against a count taken first, use fresh
 * Guid strings, or empty the table before filling it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using PhotoSearch.component;
using PhotoSearch.db.sqlite;
using PhotoSearch.launcher;
using PhotoSearch.util;
using Microsoft.Win32;
using Xunit;

namespace PhotoSearch.Tests
{
    /// <summary>
    /// Start-up, then the tables through DbManager as the program reaches them.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so start-up runs before every test.
        /// </summary>
        public LibraryTests()
        {
            Launcher.onStartApp();
        }

        [Fact]
        public void StartMakesFoldersDatabaseAndAssociation()
        {
            Assert.True(Directory.Exists(PathUtil.GetAppDir() + App.IMG_SUB_PATH));
            Assert.True(Directory.Exists(PathUtil.GetAppDir() + App.THUMB_SUB_PATH));
            Assert.True(File.Exists(DbUtil.GetDbFullPath()));
            Assert.True(FileAssociation.IsAssociated(".apg", App.EXE_NAME));
            // Windows reads a user's file associations under Software\Classes.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Classes\.apg"))
            {
                // An empty name reads the key's default value, which names the program that opens
                // .apg files.
                Assert.Equal(App.EXE_NAME, key.GetValue(""));
            }
        }

        [Fact]
        public void PictureRowIsInsertedAndCountedAndKeptOverRestart()
        {
            var table = DbManager.GetInstance().getImageTable();
            // The count is taken first because earlier rows stay in the shared database.
            int before = table.Total();
            var dict = new Dictionary<string, object> { { "path", "p" }, { "tags", "t" }, { "guid", Guid.NewGuid().ToString() }, { "like", 1 } };
            long id = table.Insert(table.FixInsertDict(dict), true);

            Assert.True(id > 0);
            // The caller's dictionary still holds like as 1 after FixInsertDict and Insert.
            Assert.Equal(1, dict["like"]);
            // Start-up runs a second time, and the new row must still be counted afterwards.
            Launcher.onStartApp();
            Assert.Equal(before + 1, DbManager.GetInstance().getImageTable().Total());
        }

        [Fact]
        public void SearchTermCountedTwiceIsReadBackFirst()
        {
            var table = DbManager.GetInstance().getTagSearchTable();
            string other = Guid.NewGuid().ToString("N"), term = Guid.NewGuid().ToString("N");
            table.UpdateHitCount(other);
            table.UpdateHitCount(term);
            table.UpdateHitCount(term);

            DataTable dt = table.QueryTop(App.WELCOME_TOP_TAG_COUNT);
            Assert.Equal(term, dt.Rows[0]["tag"]);
            // SQLite integers come back as Int64 in a DataTable, hence 2L rather than 2.
            Assert.Equal(2L, dt.Rows[0]["hit_count"]);
            Assert.Equal(other, dt.Rows[1]["tag"]);
            Assert.Equal(1L, dt.Rows[1]["hit_count"]);
        }

        [Fact]
        public void TagTableRebuiltIsReadHighestFirst()
        {
            var table = DbManager.GetInstance().getTagTable();
            // The table is emptied first, so the two inserted rows are the only ones and
            // Rows.Count is 2.
            table.DeleteAll();
            table.InsertBatch(new[]
            {
                new Dictionary<string, object> { { "tag", "猫" }, { "total_count", 2 } },
                new Dictionary<string, object> { { "tag", "狗" }, { "total_count", 7 } },
            }, false);

            DataTable dt = table.QueryTop("200");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("狗", dt.Rows[0]["tag"]);
            Assert.Equal(7L, (long)dt.Rows[0]["total_count"]);
        }
    }
}

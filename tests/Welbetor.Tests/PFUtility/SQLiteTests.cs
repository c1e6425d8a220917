using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Welbetor.LS.Utility.SQLite;
using Xunit;

namespace Welbetor.Tests
{
    /// <summary>
    /// The folder is never created here directly, so Dispose checks that it exists before deleting
    /// it.
    /// </summary>
    public class PFUtilitySQLiteTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "pfu-sqlite-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// ID is the auto-increment primary key and is listed both as a key and as a column. Name
        /// is a plain string column.
        /// </summary>
        private static TableStructure SampleTable()
        {
            var table = new TableStructure() { TableName = "Sample" };
            var id = new ColumnStructure() { ColumnName = "ID", ColumnType = typeof(int), IsAutoIncrement = true, IsIdentity = true, IsNullValue = false, IsPrimaryKey = true };
            table.PrimaryKeyList.Add(id);
            table.ColumnDic.Add("ID", id);
            table.ColumnDic.Add("Name", new ColumnStructure() { ColumnName = "Name", ColumnType = typeof(string) });
            return table;
        }

        [Fact]
        public void CreatesTableAndReadsRowBack()
        {
            using (var db = new BasicSQLite())
            {
                Assert.True(db.CreateDB(Path.Combine(folder, "a.db")));
                Assert.True(db.CreateTable(SampleTable()));

                long id = 0;
                // The apostrophe in the value must come back unchanged. It must not end the text
                // early or be doubled.
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "it's here") }, ref id));

                DataTable dt;
                Assert.True(db.Select("Sample", out dt));
                Assert.Equal(1, dt.Rows.Count);
                Assert.Equal("it's here", dt.Rows[0]["Name"]);
            }
        }

        [Fact]
        public void ANullIntegerIsStoredAsSqlNull()
        {
            using (var db = new BasicSQLite())
            {
                Assert.True(db.CreateDB(Path.Combine(folder, "a.db")));
                var table = SampleTable();
                table.ColumnDic.Add("Amount", new ColumnStructure() { ColumnName = "Amount", ColumnType = typeof(int), IsNullValue = true });
                Assert.True(db.CreateTable(table));
                // A null value passed with type int must be stored as SQL NULL. It reads back as
                // DBNull, not as 0.
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "none"), new ColumnValue("Amount", null, typeof(int)) }));

                DataTable dt;
                Assert.True(db.Select("Sample", out dt));
                Assert.Equal(DBNull.Value, dt.Rows[0]["Amount"]);
            }
        }

        [Fact]
        public void CreateDBRefusesAnExistingFile()
        {
            var path = Path.Combine(folder, "a.db");
            using (var db = new BasicSQLite())
            {
                Assert.True(db.CreateDB(path));
            }
            // This second instance opens the same path. CreateDB refuses the existing file, but
            // CheckConnect still opens it.
            using (var db = new BasicSQLite())
            {
                Assert.False(db.CreateDB(path));
                Assert.True(db.CheckConnect(path));
            }
        }

        [Fact]
        public void LikeConditionTakesPercentInTheValueLiterally()
        {
            using (var db = new BasicSQLite())
            {
                Assert.True(db.CreateDB(Path.Combine(folder, "a.db")));
                Assert.True(db.CreateTable(SampleTable()));
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "50% done") }));
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "500 done") }));

                // With StartWith, the '%' in the value has to match literally. So "500 done" must
                // be left out even though a wildcard would take it.
                var where = db.CreateSelectWhere(new SelectColumnValue("Name", "50%", typeof(string), SelectColumnValue.ConditionEnum.StartWith), BasicSQLite.ColumnConnectionEnum.AND);
                DataTable dt;
                Assert.True(db.Select("Sample", out dt, new List<string>() { "Name" }, where, null));
                Assert.Equal(1, dt.Rows.Count);
                Assert.Equal("50% done", dt.Rows[0]["Name"]);
            }
        }

        /// <summary>
        /// A plain SQLite LIKE ignores ASCII case by default and would also return "cell". Here
        /// only "Cell" may match "C".
        /// </summary>
        [Fact]
        public void StartWithOutsideATransactionMatchesTheCase()
        {
            using (var db = new BasicSQLite())
            {
                Assert.True(db.CreateDB(Path.Combine(folder, "a.db")));
                Assert.True(db.CreateTable(SampleTable()));
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "Cell") }));
                Assert.True(db.Insert("Sample", new List<IColumnValue>() { new ColumnValue("Name", "cell") }));

                var where = db.CreateSelectWhere(new SelectColumnValue("Name", "C", typeof(string), SelectColumnValue.ConditionEnum.StartWith), BasicSQLite.ColumnConnectionEnum.AND);
                DataTable dt;
                Assert.True(db.Select("Sample", out dt, new List<string>() { "Name" }, where, null));
                Assert.Equal(1, dt.Rows.Count);
                Assert.Equal("Cell", dt.Rows[0]["Name"]);
            }
        }
    }
}

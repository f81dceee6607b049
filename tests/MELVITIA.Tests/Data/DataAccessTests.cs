/*
 * Runs DataAccess against a real SQLite file. Each test gets a new database holding table T
 * (integer primary key ID and text Name), created in the constructor and deleted in Dispose. Seed
 * fills T through the DataSet merge-and-update path, and the tests read it back through the query,
 * paging, scalar and schema methods. Several asserts also fix how connections are handled: a
 * method that opens the connection closes it again, a caller's transaction is used and left open,
 * and a paging reader that was cached must not break once the connection has been closed.
 */
using System;
using System.Data;
using System.IO;
using MELVITIA.Data;
using Xunit;

namespace MELVITIA.Tests.Data
{
    /// <summary>
    /// DataAccess on a SQLite file made by each test.
    /// </summary>
    public class DataAccessTests : IDisposable
    {
        private readonly string file;
        private readonly DataAccess da;

        public DataAccessTests()
        {
            // The GUID in the name keeps test files from different runs, or from tests running in
            // parallel, from colliding.
            file = Path.Combine(Path.GetTempPath(), "da-" + Guid.NewGuid().ToString("N") + ".db");
            // The file has to exist before DataAccess opens it, because opening a missing file
            // fails, as MissingFileFailsToOpen shows.
            System.Data.SQLite.SQLiteConnection.CreateFile(file);
            da = new DataAccess(file, null);
            da.ExecuteNoQuery("CREATE TABLE T (ID INTEGER PRIMARY KEY, Name TEXT)");
        }

        public void Dispose()
        {
            // Pooled connections can keep the file open, so the pools are cleared before the
            // delete, and a delete that still fails is ignored so that cleanup never fails a test.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            try { File.Delete(file); } catch { }
        }

        private void Seed(int n)
        {
            // WHERE 1=2 returns no rows but still gives T's schema; Clone copies that schema into
            // an empty table, the rows are added there and then merged back, so they arrive with
            // the Added state that UpdateDataSet inserts.
            DataSet ds = da.Query("SELECT * FROM T WHERE 1=2");
            DataTable dt = ds.Tables[0].Clone();
            for (int i = 1; i <= n; i++)
                dt.Rows.Add(i, "row" + i);
            ds.Tables[0].Merge(dt);
            da.UpdateDataSet("SELECT * FROM T WHERE 1=2", ds);
        }

        [Fact]
        public void UpdateDataSetInsertsMergedRows()
        {
            // the way HouseExtract's InsertIntoTb stores collected rows
            Seed(3);
            // SQLite returns COUNT(*) as a long, hence the 3L.
            Assert.Equal(3L, da.ExecuteScalar("SELECT COUNT(*) FROM T"));
            Assert.Equal("row2", da.ExecuteScalar("SELECT Name FROM T WHERE ID=2"));
        }

        [Fact]
        public void QueryWithStartAndMaxReadsAWindow()
        {
            Seed(5);
            // Start 1 and max 2 skip the first row, so the window holds IDs 2 and 3.
            DataTable t = da.Query("SELECT * FROM T ORDER BY ID", 1, 2).Tables[0];
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(2L, t.Rows[0]["ID"]);
        }

        [Fact]
        public void QueryWithPageSetsIsFinishedOnAShortPage()
        {
            Seed(5);
            bool finished = false;
            // Page size 2 at page 0 gives IDs 1 and 2, a full page, so finished stays false; page
            // 2 starts at row 4 and holds only ID 5, fewer rows than the page size, which sets
            // finished.
            DataTable first = da.QueryWithPage("SELECT * FROM T ORDER BY ID", 2, 0, ref finished).Tables[0];
            Assert.Equal(2, first.Rows.Count);
            Assert.False(finished);
            DataTable last = da.QueryWithPage("SELECT * FROM T ORDER BY ID", 2, 2, ref finished).Tables[0];
            Assert.Single(last.Rows);
            Assert.Equal(5L, last.Rows[0]["ID"]);
            Assert.True(finished);
        }

        [Fact]
        public void QueryWithTopLimitsRows()
        {
            Seed(4);
            // Top 3 over the descending order gives IDs 4, 3 and 2, in a table named by the last
            // argument.
            DataSet ds = da.QueryWithTop("SELECT * FROM T ORDER BY ID DESC", 3, "Top");
            Assert.Equal(3, ds.Tables["Top"].Rows.Count);
            Assert.Equal(4L, ds.Tables["Top"].Rows[0]["ID"]);
        }

        [Fact]
        public void ExecuteNoQueryCommitsAndRollsBackOnError()
        {
            // The duplicate key makes the second insert throw, and the first row keeps its Name,
            // so the failed statement left no change behind.
            Assert.Equal(1, da.ExecuteNoQuery("INSERT INTO T VALUES (1, 'a')"));
            Assert.ThrowsAny<Exception>(() => da.ExecuteNoQuery("INSERT INTO T VALUES (1, 'dup')"));
            Assert.Equal("a", da.ExecuteScalar("SELECT Name FROM T WHERE ID=1"));
        }

        [Fact]
        public void ExecuteBatchRunsEachStatementAndSkipsFailures()
        {
            // Of the three statements, the middle one breaks the primary key and is skipped; the
            // return value counts only the two that succeeded.
            int n = da.ExecuteBatch("INSERT INTO T VALUES (1, 'a');INSERT INTO T VALUES (1, 'dup');INSERT INTO T VALUES (2, 'b')");
            Assert.Equal(2, n);
            Assert.Equal(2L, da.ExecuteScalar("SELECT COUNT(*) FROM T"));
        }

        [Fact]
        public void ReaderPagingReadsEachPageOnceAndReleasesTheReader()
        {
            Seed(5);
            bool finished = false;
            DataTable window = da.QueryWithPageByDataReader("SELECT * FROM T ORDER BY ID", 2, 0, ref finished).Tables[0];
            Assert.Equal(1L, window.Rows[0]["ID"]);
            // no reader is left holding the table
            da.ExecuteNoQuery("CREATE TABLE U (ID INTEGER)");
            da.ExecuteNoQuery("DROP TABLE U");

            string sql = "SELECT * FROM T ORDER BY ID";
            // Each call reads one page of the same query: pages 0, 1 and 2 of size 2 give IDs 1 to
            // 2, 3 to 4, and 5.
            Assert.Equal(1L, da.GetDataSetByDataReader(sql, 2, 0, ref finished, "T").Tables[0].Rows[0]["ID"]);
            DataTable second = da.GetDataSetByDataReader(sql, 2, 1, ref finished, "T").Tables[0];
            Assert.Equal(new object[] { 3L, 4L }, new object[] { second.Rows[0]["ID"], second.Rows[1]["ID"] });
            // a call that closes the connection closes the cached reader too
            da.ExecuteScalar("SELECT COUNT(*) FROM T");
            // The ExecuteScalar call just before this one closes the connection, yet page 2 must
            // still return ID 5 and set finished.
            DataTable last = da.GetDataSetByDataReader(sql, 2, 2, ref finished, "T").Tables[0];
            Assert.Equal(5L, last.Rows[0]["ID"]);
            Assert.True(finished);
        }

        [Fact]
        public void CallsInACallersTransactionLeaveItOpen()
        {
            // The caller opens the connection and starts the transaction itself; each call given
            // tran runs inside it, so the uncommitted rows already show in the count, and the
            // commit afterwards keeps all three rows.
            da.Connection.Open();
            System.Data.Common.DbTransaction tran = da.Connection.BeginTransaction();
            Assert.Equal(2, da.ExecuteBatch("INSERT INTO T VALUES (1, 'a');INSERT INTO T VALUES (2, 'b');", tran));
            Assert.Equal(2L, da.ExecuteScalar("SELECT COUNT(*) FROM T", tran));
            da.ExecuteNoQuery("INSERT INTO T VALUES (3, 'c')", tran);
            tran.Commit();
            Assert.Equal(3L, da.ExecuteScalar("SELECT COUNT(*) FROM T"));
        }

        [Fact]
        public void UpdateDataSetWritesModifiedAndDeletedRows()
        {
            Seed(2);
            DataSet ds = da.Query("SELECT * FROM T ORDER BY ID");
            // One modified row and one deleted row: UpdateDataSet returns 2 for the two rows it
            // wrote.
            ds.Tables[0].Rows[0]["Name"] = "changed";
            ds.Tables[0].Rows[1].Delete();
            Assert.Equal(2, da.UpdateDataSet("SELECT * FROM T", ds));
            Assert.Equal(1L, da.ExecuteScalar("SELECT COUNT(*) FROM T"));
            Assert.Equal("changed", da.ExecuteScalar("SELECT Name FROM T"));
        }

        [Fact]
        public void GetSchemaSqlDescribesColumns()
        {
            // The result holds one row per result column, in select order, and the connection is
            // closed again afterwards.
            DataTable schema = da.GetSchemaSql("SELECT * FROM T").Tables[0];
            Assert.Equal(2, schema.Rows.Count);
            Assert.Equal("ID", schema.Rows[0]["ColumnName"]);
            Assert.Equal("Name", schema.Rows[1]["ColumnName"]);
            Assert.Equal(ConnectionState.Closed, da.Connection.State);
        }

        [Fact]
        public void MissingFileFailsToOpen()
        {
            // The query against a file that does not exist must throw, and it must not create the
            // file as a side effect.
            DataAccess missing = new DataAccess(file + ".none", null);
            Assert.ThrowsAny<Exception>(() => missing.Query("SELECT 1"));
            Assert.False(File.Exists(file + ".none"));
        }
    }
}

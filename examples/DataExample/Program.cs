/*
 * Rebuilds a SQLite file, creates the House table, adds five rows to an empty query result and
 * saves them with UpdateDataSet, then reads pages of two rows until QueryWithPage sets the ref
 * flag.
 */
using System;
using System.Data;
using System.IO;
using MELVITIA.Data;

namespace DataExample
{
    /// <summary>
    /// MELVITIA.Data example: opens a SQLite file, stores rows through UpdateDataSet and reads them
    /// back page by page.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "example.db");
            // Any existing file is deleted first, so CREATE TABLE does not fail on a second run.
            if (File.Exists(file))
                File.Delete(file);
            System.Data.SQLite.SQLiteConnection.CreateFile(file);

            DataAccess da = new DataAccess(file, null);
            da.ExecuteNoQuery("CREATE TABLE House (ID INTEGER PRIMARY KEY, Title TEXT, Price TEXT)");

            // WHERE 1=2 matches no row, so the query gives an empty table that still has the House
            // columns to take the new rows.
            string sql = "SELECT * FROM House WHERE 1=2";
            DataSet ds = da.Query(sql);
            for (int i = 1; i <= 5; i++)
                ds.Tables[0].Rows.Add(i, string.Format("房源{0}", i), string.Format("{0}万", 50 + i));
            Console.WriteLine(string.Format("stored {0} rows", da.UpdateDataSet(sql, ds)));

            bool isFinished = false;
            for (int page = 0; !isFinished; page++)
            {
                DataSet pageDs = da.QueryWithPage("SELECT * FROM House ORDER BY ID", 2, page, ref isFinished);
                Console.WriteLine(string.Format("page {0}:", page + 1));
                foreach (DataRow row in pageDs.Tables[0].Rows)
                    Console.WriteLine(string.Format("  {0} {1} {2}", row["ID"], row["Title"], row["Price"]));
            }
        }
    }
}

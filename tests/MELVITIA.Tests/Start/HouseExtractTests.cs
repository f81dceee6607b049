using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using MELVITIA.Data;
using Xunit;

namespace MELVITIA.Tests.Start
{
    /// <summary>
    /// HouseExtract.exe run as installed: a copy of the application folder with a new HouseRes.mdb,
    /// the configuration service and the sites answered by the stand-in through http_proxy.
    /// </summary>
    [Collection("web")]
    public class HouseExtractTests
    {
        /// <summary>
        /// An ExtractConfig dataset listing three sites by name and operation type, all with
        /// CanExtract True. Tests edit this text to switch sites off.
        /// </summary>
        private const string AllSites = "<NewDataSet>"
            + "<Table><SiteName>百姓网</SiteName><AssemblyType>_BXW_Operation</AssemblyType><CanExtract>True</CanExtract></Table>"
            + "<Table><SiteName>好租网</SiteName><AssemblyType>_AJK_Operation</AssemblyType><CanExtract>True</CanExtract></Table>"
            + "<Table><SiteName>猎房网</SiteName><AssemblyType>_LFW_Operation</AssemblyType><CanExtract>True</CanExtract></Table>"
            + "</NewDataSet>";

        private readonly WebStandIn web;
        private readonly string appDir;

        public HouseExtractTests(WebStandIn web)
        {
            this.web = web;
            // xUnit creates a new instance for each test, so every test gets its own folder and
            // database.
            appDir = Path.Combine(Path.GetTempPath(), "app-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(web.Root, "bin");
            Directory.CreateDirectory(Path.Combine(appDir, "Config"));
            // Only the top-level files of bin and of bin/Config are copied. Other subfolders are
            // not.
            foreach (string file in Directory.GetFiles(bin))
                File.Copy(file, Path.Combine(appDir, Path.GetFileName(file)));
            foreach (string file in Directory.GetFiles(Path.Combine(bin, "Config")))
                File.Copy(file, Path.Combine(appDir, "Config", Path.GetFileName(file)));
            string config = Path.Combine(appDir, "HousingMaster.exe.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1:\d+", "127.0.0.1:" + web.Port));
            string db = Path.Combine(appDir, "HouseRes.mdb");
            // Any database that came with the copy is deleted, and a new empty SQLite file is
            // created under the .mdb name. The schema script then builds its tables.
            File.Delete(db);
            System.Data.SQLite.SQLiteConnection.CreateFile(db);
            new DataAccess(db, null).ExecuteNoQuery(File.ReadAllText(Path.Combine(web.Root, "HouseExtract", "HouseRes.sql")));
        }

        private string Run(string login, string extractConfig)
        {
            // Each login has its own folder under User. A null extractConfig writes no file, which
            // tests a missing config.
            string userDir = Path.Combine(appDir, "User", login);
            Directory.CreateDirectory(userDir);
            if (extractConfig != null)
                File.WriteAllText(Path.Combine(userDir, "ExtractConfig.xml"), extractConfig);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "HouseExtract.exe " + login);
            psi.WorkingDirectory = appDir;
            psi.UseShellExecute = false;
            // The fixture receives the sites' requests through http_proxy. MONO_IOMAP=all makes
            // mono ignore case and separator differences in file paths.
            psi.EnvironmentVariables["http_proxy"] = web.Url;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Waits up to 120000 ms, which is two minutes. The exit code is not checked, and the
            // log is read either way.
            Process.Start(psi).WaitForExit(120000);
            // The log name carries the local date at read time in yyyy-MM-dd form, so the test
            // expects the program to log under the same day.
            string log = Path.Combine(userDir, "Log", "ExtractLog." + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.ReadAllText(log);
        }

        private DataTable Stored()
        {
            DataAccess da = new DataAccess(Path.Combine(appDir, "HouseRes.mdb"), null);
            // A new DataAccess is opened on each call, so a second call sees rows written by a
            // later run.
            return da.Query("SELECT ResUrl, SiteName, PublishType FROM PR_HM_HouseResTemp").Tables[0];
        }

        [Fact]
        public void ACollectionRunStoresEachSitesListingsOnce()
        {
            string log = Run("agent", AllSites);
            DataTable rows = Stored();
            // Expected per site: 5 rows from 百姓网, one of them 写字楼出租; 2 rows from 好租网; and one 出售
            // row from 猎房网.
            Assert.Equal(5, rows.Select("SiteName='百姓网'").Length);
            Assert.Single(rows.Select("SiteName='百姓网' AND PublishType='写字楼出租'"));
            Assert.Equal(2, rows.Select("SiteName='好租网'").Length);
            Assert.Single(rows.Select("SiteName='猎房网' AND PublishType='出售'"));
            Assert.Contains("执行百姓网采集", log);

            // a second run skips every known URL
            Run("agent", AllSites);
            // rows was captured before the second run. Equal counts show that no already stored
            // URL was inserted again.
            Assert.Equal(rows.Rows.Count, Stored().Rows.Count);
        }

        [Fact]
        public void ASiteWithCanExtractFalseIsSkipped()
        {
            // The first Replace sets every site's CanExtract to False, because each pattern ends
            // with </Table>. The second turns 猎房网 back to True. So only 猎房网's two rows are
            // collected.
            Run("agent", AllSites.Replace("<CanExtract>True</CanExtract></Table>", "<CanExtract>False</CanExtract></Table>")
                .Replace("_LFW_Operation</AssemblyType><CanExtract>False", "_LFW_Operation</AssemblyType><CanExtract>True"));
            DataTable rows = Stored();
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(2, rows.Select("SiteName='猎房网'").Length);
        }

        [Fact]
        public void AMissingOrEmptyExtractConfigIsLogged()
        {
            // "nobody" has no config file and "empty" has an empty dataset. Both are logged with
            // the empty-dataset message, and no rows are stored.
            string missing = Run("nobody", null);
            Assert.Contains("错误", missing);
            Assert.Contains("站点配置数据集为空", missing);
            Assert.Contains("站点配置数据集为空", Run("empty", "<NewDataSet />"));
            Assert.Equal(0, Stored().Rows.Count);
        }
    }
}

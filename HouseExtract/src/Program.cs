/*
 * Runs one pass of house-listing extraction. Main may take a login name from its first argument,
 * then reads city and service settings into the shared ExtractApplication.Instance before calling
 * Excute. Excute reads the site config XML and, for each row marked CanExtract=True, gets an
 * IHouseOperation from its AssemblyType. Each operation receives the distinct ResUrl values
 * already in the local Access table PR_HM_HouseResTemp and an empty table with that table's
 * columns, which it fills; the filled rows are then saved to the database. Each stage catches its
 * own errors and logs them to a dated text file.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using MELVITIA.Housing.Core;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;


namespace HouseExtract
{
    public class Program
    {
        /// <summary>
        /// 功能：程序主入口函数，程序寄住在main函数，先加载总体配置文件，然后执行采集操作
        /// 时间： 2008-09-07
        /// </summary>
        [STAThread]  
        private static void Main(string[] args)
        {
            // The login name is set only when an argument is passed; otherwise the property keeps
            // whatever value it already has.
            if (args.Length > 0)
                ExtractApplication.Instance.LoginName = args[0];
            WriteLog("启动采集程序", "信息", "开始");
            try
            {
                // If ReadMainExeConfig throws, for example when the main program's config cannot
                // be opened, Excute is skipped and the outer catch logs the error.
                ReadMainExeConfig();
                Excute();
            }
            catch (Exception Ex)
            {
                WriteLog("加载采集主程序", "错误", Ex.Message + "，详情：" + Ex.StackTrace + "");
            }
            finally
            {
                // Runs after both success and failure, so every run's log ends with this closing
                // entry.
                WriteLog("采集结束", "信息", "结束");
            }
           
        }
        // 功能：执行数据采集的核心函数
        //      1. 获取配置文件配置信息
        //      2. 创建临时数据存放表
        //      3. 获取已有的房源连接
        //      4. 将采集到的数据插入本地数据库
        // 时间： 2008-09-07
        private static void Excute()
        {
            DataSet dataSetConfig = LoadConfig();
            // LoadConfig returns null when the XML cannot be read, and a config with no tables
            // also ends the run here.
            if (dataSetConfig == null || dataSetConfig.Tables.Count < 1)
            {
                WriteLog("采集房源", "错误", "站点配置数据集为空");
                return;
            }
            // Only rows whose CanExtract column is True match this filter; every other row is
            // skipped.
            DataRow[] rowArr = dataSetConfig.Tables[0].Select("CanExtract=True");//只有配置表中CanExtract=True是才执行采集操作
            //查找每个站点的汇编名称和站点名称
            foreach (DataRow row in rowArr)
            {
                try
                {
                    string assemblyType = row["AssemblyType"].ToString();
                    string siteName = row["SiteName"].ToString();

                    IHouseOperation houseOpertation = Common.GetHouseType(assemblyType);

                    // An empty table with the columns of PR_HM_HouseResTemp, which the operation
                    // fills with the listings it extracts.
                    DataTable dt = GetTbStructure();//获取要存贮的数据结构

                    // The operation also receives every listing URL already stored, and its
                    // returned string is treated as a status message.
                    string INFO = houseOpertation.ExtractHouseRes(GetDistinctUrl(), dt);//查询所有未经采集的房源url并开始执行采集
                    //将采集到的数据插入数据库
                    if (dt.Rows.Count > 0)
                    {
                        InsertIntoTb(dt);
                    }
                    // An empty result or one containing the success word counts as success; an
                    // empty one is logged with a default success text.
                    if (INFO.Contains("成功") || INFO == "")
                    {
                        if (INFO == "")
                            INFO = "采集成功";
                        WriteLog("采集房源", "执行" + siteName + "采集", "采集完成：" + INFO);
                    }
                    else//执行发生异常
                    {
                        if (INFO != "")
                            WriteLog("采集房源", "执行" + siteName + "采集", "执行发生异常：" + INFO);
                    }
                    // Lets the Windows message queue run between sites.
                    Application.DoEvents();
                }
                catch (Exception ex)
                {
                    // This catch is inside the loop, so a failing site is logged and the remaining
                    // sites still run.
                    WriteLog("执行采集", "错误", ex.Message + "，详情：" + ex.StackTrace + "");
                }
            }
        }
        // 功能： 将数据插入本地数据库
        // 时间： 2008-09-07
        private static void InsertIntoTb(DataTable dt)
        {
            try
            {
                // Holds a lock on dt while the rows are copied and saved.
                lock (dt)
                {
                    // WHERE 1=2 matches no rows, so the query returns only the table's schema,
                    // giving an empty table to merge into.
                    string sql = "SELECT *  FROM PR_HM_HouseResTemp Where 1=2;";
                    DataSet houseresDs = GetLocalHouseResDataAccess().Query(sql);

                    // Merge keeps each row's state, so rows added by the operation stay marked as
                    // Added and UpdateDataSet inserts them.
                    houseresDs.Tables[0].Merge(dt);
                    GetLocalHouseResDataAccess().UpdateDataSet(sql, houseresDs);
                }
            }
            catch (Exception ex)
            {
                WriteLog("插入数据", "错误", ex.Message + "详细信息：" + ex.StackTrace);
            }
        }
        // 功能： 获取表格结构等信息
        // 时间： 2008-09-07
        private static DataTable GetTbStructure()
        {
            try
            {
                string sql = "SELECT *  FROM PR_HM_HouseResTemp Where 1=2;";
                DataSet houseresDs = GetLocalHouseResDataAccess().Query(sql);
                return houseresDs.Tables[0];
            }
            catch (Exception ex)
            {
                WriteLog("获取表结构", "错误", ex.Message + "详细信息：" + ex.StackTrace);
                return null;
            }
        }
        // 功能： 获取表格中所有的房源链接
        // 时间： 2008-09-07
        private static DataTable GetDistinctUrl()
        {
            try
            {
                string sql = "SELECT distinct ResUrl  FROM PR_HM_HouseResTemp;";
                DataSet houseresDs = GetLocalHouseResDataAccess().Query(sql);
                return houseresDs.Tables[0];
            }
            catch (Exception ex)
            {
                WriteLog("获取房源Url", "错误", ex.Message + "详细信息：" + ex.StackTrace);
                return null;
            }
        }
        // 功能： 获取本地数据库连接
        // 时间： 2008-09-07
        public static MELVITIA.Data.DataAccess GetLocalHouseResDataAccess()
        {
            try
            {
                // The database file HouseRes.mdb sits in the application directory.
                string dbPath = Common.AppDir + "\\HouseRes.mdb";
                string ConString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};User Id={1};jet OleDB:Database Password={2};";
                // Fills the placeholders with the file path, the user name and the password, in
                // that order.
                ConString = string.Format(ConString, dbPath, "Admin", "");
                // Each call builds a new connection, so each query and each update gets its own
                // DataAccess.
                OleDbConnection OleDbCon = new OleDbConnection(ConString);
                return new MELVITIA.Data.DataAccess(OleDbCon);

            }
            catch (Exception ex)
            {
                WriteLog("获得数据库连接", "错误", ex.Message + "详细信息：" + ex.StackTrace);
                return null;
            }
        }
        // 功能： 将执行的日志写入文件，存根路径为：应用程序下的Log文件夹
        // 时间： 2008-09-07
        private static void WriteLog(string operation, string info, string content)
        {
            // Any error while logging is swallowed, so logging never throws into the caller.
            try
            {
                // Opens a file in append mode, one per day with a yyyy-MM-dd date in its name, so
                // all runs on the same day share a file.
                using (StreamWriter sw = new StreamWriter(Common.CurrentUserLogDir + @"/ExtractLog." + System.DateTime.Now.ToString("yyyy-MM-dd") + ".txt", true, System.Text.Encoding.UTF8))
                {
                    sw.WriteLine(System.DateTime.Now.ToString() + "：");
                    sw.WriteLine(info + "   " + content);
                    sw.WriteLine("---------------------------------------------");
                    sw.Close();
                }
            }
            catch { }
        }
        // 功能： 加载配置文件
        // 时间： 2008-09-07
        private static DataSet LoadConfig()
        {
            DataSet dataSetConfig = new DataSet();
            try
            {
                // ReadXml builds the tables from the XML, and Excute reads only the first one.
                dataSetConfig.ReadXml(Common.CurrentUserExtractConfig);
                return dataSetConfig;
            }
            catch (Exception ex)
            {
                WriteLog("加载配置文件", "错误", ex.Message + "详细信息：" + ex.StackTrace);
                return null;
            }
        }
        // 功能： 加载主程序配置文件
        // 时间： 2008-09-07
        private static void ReadMainExeConfig()
        {
            // Reads the config file of HousingMaster.exe in the application directory, not this
            // program's own config.
            Configuration mainExeConfig = ConfigurationManager.OpenExeConfiguration(Path.Combine(Common.AppDir, "HousingMaster.exe"));
            try
            {
                // Each key is read in its own try, so a missing key leaves that property unchanged
                // and does not stop the remaining keys.
                ExtractApplication.Instance.CityStr = mainExeConfig.AppSettings.Settings["CityStr"].Value;
            }
            catch { }
            try
            {
                ExtractApplication.Instance.CityId = mainExeConfig.AppSettings.Settings["CityID"].Value;
            }
            catch { }
            try
            {
                ExtractApplication.Instance.ServiceUrl = mainExeConfig.AppSettings.Settings["ServiceUrl"].Value;
            }
            catch { }

            try
            {
                ExtractApplication.Instance.CityName = mainExeConfig.AppSettings.Settings["CityName"].Value;
            }
            catch { }
        }
    }
}

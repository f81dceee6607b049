/*
 * Fetches pending updates for the program, writes them into the executable's directory, records
 * the new version in update.xml and exits. Load starts timer2, whose first tick picks one of two
 * paths by UpdateByWebClient. WebClientUpdate asks a SOAP service for rows, downloads each file
 * into a Temp folder, then copies it or extracts it if it is a .7z archive. AutoUpdate fetches
 * rows that carry the file bytes on a BackgroundWorker and writes them directly. Both paths keep
 * the UI alive by pumping Application.DoEvents while shared flags stay set, and both end in
 * UpdateComplete or Application.Exit after setting m_canClose.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Net;
using System.Diagnostics;
using MELVITIA.Update.UpdateService;

namespace MELVITIA.Update
{
    /// <summary>
    /// 升级程序
    /// </summary>
    public partial class FrmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Filled by bk_DoWork on the worker thread and read by AutoUpdate only after worker.IsBusy
        /// turns false; null there makes AutoUpdate report failure and exit.
        /// </summary>
        private DataSet m_dsUpdate;
        private MELVITIA.Update.com.soldevio.SMSManage m_service;
        /// <summary>
        /// Loaded from update.xml in AutoUpdate; its AppName and VersionNo form the service query,
        /// and its Version is rewritten and saved after installing.
        /// </summary>
        private UpdateConfig m_uc;
        /// <summary>
        /// 发行程序名称
        /// </summary>
        public String AppName
        {
            get;set;
        }
        /// <summary>
        /// 要升级的版本号
        /// </summary>
        public string VersionNo
        {
            get;set;
        }

        /// <summary>
        /// 主程序路径
        /// </summary>
        public string ProcessName
        {
            // Started by UpdateComplete only when chkAutoRun is checked and the file exists.
            get;set;
        }

        /// <summary>
        ///  是否使用webclient方式更新
        /// </summary>

        [System.ComponentModel.DefaultValue("false")]
        public bool UpdateByWebClient
        {
            // DefaultValue is only metadata; the auto-property starts false from the language
            // default, which selects AutoUpdate in timer2_Tick.
            get;set;
        }
        
        /// <summary>
        /// 临时目录
        /// </summary>
        private string tempDir = "";
        WebClient client = new WebClient();
        public FrmMain()
        {
            InitializeComponent();
        }

        ArrayList downlist = new ArrayList();
        /// <summary>
        /// Set true before each download and cleared by client_DownloadFileCompleted;
        /// WebClientUpdate spins on it to wait for the download.
        /// </summary>
        bool  m_isBusy=false;
        /// <summary>
        /// Chooses which label updateTimer_Tick animates: the download title while true, the step
        /// label afterwards.
        /// </summary>
        bool m_isDownload = false;
        string currentFile = "";
        /// <summary>
        /// While false, closing the form asks for confirmation; every path sets it true before
        /// Application.Exit so the prompt does not block the exit.
        /// </summary>
        bool m_canClose = false;
        /// <summary>
        /// Error from the last async download, rethrown after the wait loop so the outer catch logs
        /// it.
        /// </summary>
        Exception m_downloadError = null;
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // The update runs on the first tick, 1000 ms after load, so the form is already shown.
            timer2.Start();
        }

      
        #region 基于WebClient的更新方式
        /// <summary>
        /// 基于WebClient的更新方式
        /// </summary>
        private void WebClientUpdate()
        {
            try
            {
            string currentDir = Path.GetDirectoryName(Application.ExecutablePath);
            tempDir = Path.Combine(currentDir, "Temp");
            // Temp is wiped and recreated on each run, discarding files left by an earlier run.
            if (Directory.Exists(tempDir)) Directory.Delete(tempDir, true);
            Directory.CreateDirectory(tempDir);
            string rollbackdir = Path.Combine(currentDir, "Update");
            if (!Directory.Exists(rollbackdir)) Directory.CreateDirectory(rollbackdir);
            string updatelog = Path.Combine(rollbackdir, "news.txt");
            index = 0;
            UpdateService.UpdateService service = new UpdateService.UpdateService();
            DataSet mds = service.GetUpdate(AppName, Convert.ToDouble(VersionNo));
            if (mds == null) return;
             string latestVersionNo="";
             // One step per row, advanced at the top of the loop; with 3 rows the bar reads 1, 2,
             // 3.
             prgDownLoad.Properties.Maximum = mds.Tables[0].Rows.Count;
             foreach (DataRow row in mds.Tables[0].Rows)
             {
                 prgDownLoad.Position += 1;
                 latestVersionNo = row["VersionNo"].ToString();
                 string tfile = row["TargetFilePath"].ToString();//服务器上的路径
                 string downUrl = row["DownloadUrl"].ToString();
                 string desc = row["Describe"].ToString();
                 currentFile= Path.GetFileName(tfile);
                 lblDownLoadTitle.Text = "正在下载：" + currentFile;
                 // Only the file name is kept, so rows with the same name in different server
                 // folders reuse one temp file; the delete below clears the previous copy.
                 string destFile = Path.Combine(tempDir, Path.GetFileName(tfile));
                 //down
                 if (File.Exists(destFile)) File.Delete(destFile);
                 // Plain concatenation, so DownloadUrl must already end with whatever separator
                 // SourceFilePath needs.
                 string source = downUrl + row["SourceFilePath"].ToString();
                 m_isBusy = true;
                 DownLoad(source, destFile, true);
                 // Pumping messages lets progress events update prgStep; the loop ends when the
                 // completed handler clears m_isBusy.
                 while (m_isBusy)
                 {
                     Application.DoEvents();
                 }
                 if (m_downloadError != null) throw m_downloadError;
                 // Throws if the server path resolves outside the program directory, which aborts
                 // the whole update through the outer catch.
                 string updateFile = GetPathInDirectory(currentDir, tfile);
                 string updateDir = Path.GetDirectoryName(updateFile);
                 // Archives are extracted into the program directory itself rather than to
                 // updateFile; any other file overwrites its target.
                 if (Path.GetExtension(destFile).ToLower().Trim() == ".7z")
                 {
                     SevenZipOperation seven = new SevenZipOperation();
                     seven.Extract(destFile,currentDir);
                     if (File.Exists(destFile)) File.Delete(destFile);//删除
                 }
                 else
                 {
                     if (!Directory.Exists(updateDir)) Directory.CreateDirectory(updateDir);//创建目录
                     File.Copy(destFile, updateFile, true);
                 }
                 while (m_isBusy)
                 {
                     Application.DoEvents();
                 }
                 try
                 {
                     // Logging errors are swallowed so a locked news.txt cannot abort the update.
                     string downlog = "\r\n    =================" + DateTime.Now.ToString("yyyyMMdd") + "  软件版本:" + latestVersionNo + "=================\r\n    "+desc;
                     File.AppendAllText(updatelog, downlog);
                 }
                 catch { }
             }
             string updateXmlPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "update.xml");
             UpdateConfig config = UpdateXmlSerializer.Load(updateXmlPath);
             double ver = 1;
             try
             {
                 // Highest VersionNo among the returned rows, e.g. rows 1.1 and 1.2 give 1.2.
                 ver = Convert.ToDouble(mds.Tables[0].Compute("Max(VersionNo)", ""));
             }
             catch {
                 ver = Convert.ToDouble(VersionNo);
             }
             config.Version.VersionNo = ver.ToString();
             // A one-character result such as "2" becomes "2.0"; "10" has two characters and stays
             // as is.
             if (config.Version.VersionNo.Length < 2)
             {
                 config.Version.VersionNo = config.Version.VersionNo + ".0";
             }
             config.Version.LastUpdateTime = DateTime.Now.ToString("s");
             UpdateXmlSerializer.Save(config);
            //安装完成
            prgStep.Position = prgStep.Properties.Maximum;
            // Waits until both bars show full before reporting completion.
            while (prgStep.Position != prgStep.Properties.Maximum || prgDownLoad.Position != prgDownLoad.Properties.Maximum)
            {
                Application.DoEvents();
            }
            UpdateComplete();
            }
            catch (Exception err)
            {
                // Set before the message box so the later Application.Exit is not held up by the
                // close prompt.
                m_canClose = true;
                MessageBox.Show(this, "更新失败，详细信息：" + err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    // One log file per day next to the executable, named updateLog plus yyyyMMdd.
                    string errorLogFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "updateLog" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                    string errorlog = "\r\n    =================" + DateTime.Now.ToString("HH-mm-ss") + "  错误:" + err.Message + "\r\n详细信息:" + err.StackTrace + "\r\n=================\r\n    ";
                    File.AppendAllText(errorLogFile, errorlog);
                }
                catch { }
                Application.Exit();
            }
        }
        #endregion

        private void AutoUpdate()
        {
            m_service = new MELVITIA.Update.com.soldevio.SMSManage();
            string currentDir = Path.GetDirectoryName(Application.ExecutablePath);
            string updateXmlPath = Path.Combine(currentDir, "update.xml");
            m_uc = UpdateXmlSerializer.Load(updateXmlPath); //载入更新XML
           
            // downLoadTime advances prgDownLoad by one every 30 s as a rough progress while the
            // request runs; updateTime animates the label every 500 ms.
            downLoadTime.Start();
            updateTime.Start();
            index = 0;
            m_isDownload = true;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(bk_DoWork);
            worker.RunWorkerAsync();
            // The service call runs on the worker while the UI thread pumps messages until it
            // ends.
            while (worker.IsBusy)
            {
                Application.DoEvents();//刷新UI
            }
            downLoadTime.Stop();
            lblDownLoadTitle.Text = "下载完成";
            if (m_dsUpdate == null)
            {
                MessageBox.Show(this, "更新失败，请稍候更新。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_canClose = true;
                Application.Exit();
                return;
            }
            prgDownLoad.Position = prgDownLoad.Properties.Maximum;
            m_isDownload = false;
            index = 0;
            // One step per row, advanced after each file is written.
            prgStep.Properties.Maximum = m_dsUpdate.Tables[0].Rows.Count;
            //下载完成后安装
            foreach (DataRow row in m_dsUpdate.Tables[0].Rows)
            {
                // Throws if FilePath escapes the program directory.
                string fileName = GetPathInDirectory(currentDir, row["FilePath"].ToString());
                if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                }
                if(File.Exists(fileName)) File.Delete(fileName);
                // The Content column must hold a byte array with the whole file.
                File.WriteAllBytes(fileName, (byte[])row["Content"]);
                //执行解压缩更新
                if (Path.GetExtension(fileName).ToLower().Trim() == ".7z")
                {
                    SevenZipOperation seven = new SevenZipOperation();
                    // The archive is extracted into the program directory, then removed.
                    seven.Extract(fileName, currentDir);
                    if (File.Exists(fileName)) File.Delete(fileName);//删除
                }
                prgStep.Position += 1;
            }
            updateTime.Stop();
            prgStep.Position = prgStep.Properties.Maximum;
            lblStepName.Text = "安装完成";
            // The version is only rewritten when rows arrived; if Max(VersionNo) fails it falls
            // back to 1, and unlike WebClientUpdate no ".0" is appended.
            if (m_dsUpdate.Tables[0].Rows.Count > 0)
            {
                double ver=1;
                try
                {
                    ver = Convert.ToDouble(m_dsUpdate.Tables[0].Compute("Max(VersionNo)", ""));
                }
                catch {
                    ver = 1;
                }
                m_uc.Version.VersionNo = ver.ToString();
                m_uc.Version.LastUpdateTime = DateTime.Now.ToString("s");
                UpdateXmlSerializer.Save(m_uc);
            }
            UpdateComplete();
        }

        /// <summary>
        /// 取得程序目录下的完整文件路径，路径不在程序目录内时抛出异常
        /// </summary>
        private static string GetPathInDirectory(string baseDir, string filePath)
        {
            // Appending the separator keeps a sibling such as C:\AppOther from passing the prefix
            // test for C:\App.
            string root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // A relative path like ..\x.dll from C:\App resolves to C:\x.dll, which fails the
            // check; a rooted path replaces root in Path.Combine and is rejected unless it lies
            // inside.
            string fullPath = Path.GetFullPath(Path.Combine(root, filePath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("更新文件路径无效：" + filePath);
            return fullPath;
        }

        /// <summary>
        /// 更新完成
        /// </summary>
        void UpdateComplete()
        {
            MessageBox.Show(this, "更新完成。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Set after the user dismisses the message so the close prompt is skipped.
            m_canClose = true;
            if (chkAutoRun.Checked)
            {
                if (File.Exists(ProcessName))
                    Process.Start(ProcessName);
            }
            Application.Exit();
        }
        void bk_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread; if GetAppUpdate throws, BackgroundWorker catches it and
            // m_dsUpdate stays null.
            m_dsUpdate = m_service.GetAppUpdate(m_uc.Version.AppName, m_uc.Version.VersionNo);
        }

        #region  WebClient Download
        /// <summary>
        /// 下载
        /// </summary>
        private void DownLoad(string urladdress, string fileName, bool Async)
        {
            WebClient wc = new WebClient();
            if (Async)
            {
                m_isBusy = true;
                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                // Returns at once; progress and completion arrive through the two handlers.
                wc.DownloadFileAsync(new Uri(urladdress), fileName);
            }
            else
            {
                wc.DownloadFile(urladdress, fileName);
            }
            
        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The error, null on success, is stored before m_isBusy is cleared so the waiting loop
            // sees it.
            m_downloadError = e.Error;
            ((WebClient)sender).Dispose();
            m_isBusy = false;
        }
        /// <summary>
        /// 客户端下载文件信息改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            m_isBusy = true;
            // ProgressPercentage is 0–100 for the current file.
            prgStep.Position = e.ProgressPercentage;
            lblStepName.Text = "下载进度";
        }
        #endregion

       

        #region

        int index = 0;
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            index++;
            // Odd and even ticks alternate between a backslash and a slash, giving a spinner every
            // 500 ms.
            if (index % 2 == 0)
            {
                if (!m_isDownload)
                    lblStepName.Text = "正在安装...\\";
                else
                    lblDownLoadTitle.Text = "正在下载...\\";
            }
            else
            {
                if (!m_isDownload)
                    lblStepName.Text = "正在安装.../";
                else
                    lblDownLoadTitle.Text = "正在下载.../";
            }
            // Wraps the counter back to 1 after 100 so it stays small.
            if (index > 100) index = 1;
        }
        #endregion

        private void timer2_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped first so that another tick cannot start a second update while this one
                // pumps DoEvents.
                timer2.Stop();
                if (UpdateByWebClient)
                    WebClientUpdate();
                else
                    AutoUpdate();
            }
            catch (Exception err)
            {
                MessageBox.Show(this, "程序发生异常：\r\n"+err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void downLoadTime_Tick(object sender, EventArgs e)
        {
            // Advances only while at or below 80, so the bar stops at 81 until AutoUpdate fills
            // it.
            if (prgDownLoad.Position <= 80)
                prgDownLoad.Position += 1;
        }


        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
          if (m_canClose == false)
          {
            DialogResult dr = MessageBox.Show(this, "确定退出更新？退出有可能引起程序不可用。", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Any answer but Yes cancels the close and the update continues.
            if (dr != DialogResult.Yes)
              e.Cancel = true;

          }
        }



    }
}

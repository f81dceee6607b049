/*
 * Plain holders for update settings: UpdateConfig wraps one UpdateVersion, which carries the app
 * name, the version number and the last update time, all kept as strings.
 */
namespace MELVITIA.Update
{
    /// <summary>
    /// 更新配置（update.xml）
    /// </summary>
    public class UpdateConfig
    {
        /// <summary>
        /// Starts as an empty UpdateVersion, so Version is not null unless a caller sets it to
        /// null.
        /// </summary>
        private UpdateVersion version = new UpdateVersion();
        /// <summary>
        /// 当前版本
        /// </summary>
        public UpdateVersion Version
        {
            get { return version; }
            set { version = value; }
        }
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public class UpdateVersion
    {
        private string appName;
        private string versionNo;
        /// <summary>
        /// Kept as text rather than a DateTime, so no format is checked or parsed here.
        /// </summary>
        private string lastUpdateTime;
        /// <summary>
        /// 发行程序名称
        /// </summary>
        public string AppName
        {
            get { return appName; }
            set { appName = value; }
        }
        /// <summary>
        /// 版本号
        /// </summary>
        public string VersionNo
        {
            get { return versionNo; }
            set { versionNo = value; }
        }
        /// <summary>
        /// 最后更新时间
        /// </summary>
        public string LastUpdateTime
        {
            get { return lastUpdateTime; }
            set { lastUpdateTime = value; }
        }
    }
}

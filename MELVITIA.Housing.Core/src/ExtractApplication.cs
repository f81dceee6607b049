/*
 * Holds application-wide state behind a lazily created singleton: per-site HTTP helpers, city and
 * service settings, a static stop flag and a site configuration table. ReadMainExeConfig fills the
 * city name, city id, city string and service URL from the main executable's appSettings. On the
 * first read of SiteConfigDataSouce, the table is fetched from the configuration service, parsed
 * from XML and cached. The CustomPublish event lets a subscriber do the publishing, given a URL,
 * cookies and a submit name.
 */
#region using...
using System;
using System.Data;
using System.Net;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MELVITIA.Housing.Core.Methods;


#endregion

namespace MELVITIA.Housing.Core
{
    public class ExtractApplication
    {
        #region ...事件定义
        /// <summary>
        /// Handlers return a status string, which CustomPublishHouseRes passes back to its caller.
        /// </summary>
        public delegate string UserCustomPublishHandler(string Url, CookieCollection cks, string submitName);
        public event UserCustomPublishHandler CustomPublish;
        #endregion

        #region ...变量定义...
        private static ExtractApplication m_instance;
        private HttpHelper m_58HttpHelper;
        private MELVITIA.Housing.Core.SiteOperation._58TCVIP_HttpHelper m_58VipHttpHelper;
        private string m_uuid;
        private BXWHttpHelper m_BxwHttpHelper;
        private HttpHelper m_GJ_ExtractHttpHelper;
        private string m_cityId;
        private string m_cityStr;
        private string m_cityName;
        private string m_serviceUrl;
        private string m_loginName;
        DataTable m_siteConfigDataSouce = null;
        #endregion

        #region ...属性定义...
        public static ExtractApplication Instance
        {
            get
            {
                // Created on first access and then reused; the public constructor still allows
                // separate instances that do not share these instance fields.
                if (m_instance == null)
                    m_instance = new ExtractApplication();

                return m_instance;
            }
        }

        /// <summary>
        /// 自定义发布
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="cks">会话对象</param>
        /// <returns></returns>
        public string CustomPublishHouseRes(string Url, CookieCollection cks, string submitName)
        {
            // With no subscriber the result is an empty string; with several, the multicast call
            // returns the last handler's result.
            if (CustomPublish != null)
                return CustomPublish(Url, cks, submitName);
            return "";
        }

        public HttpHelper _58HttpHelper
        {
            get { return this.m_58HttpHelper; }
            set { this.m_58HttpHelper = value; }
        }

        public MELVITIA.Housing.Core.SiteOperation._58TCVIP_HttpHelper _58VipHttpHelper
        {
            get { return this.m_58VipHttpHelper; }
            set { this.m_58VipHttpHelper = value; }
        }

        public string Uuid
        {
            get { return this.m_uuid; }
            set { this.m_uuid = value; }
        }

        public BXWHttpHelper _BxwHttpHelper
        {
            get { return this.m_BxwHttpHelper; }
            set { this.m_BxwHttpHelper = value; }
        }

        public HttpHelper GJ_ExtractHttpHelper
        {
            get { return this.m_GJ_ExtractHttpHelper; }
            set { this.m_GJ_ExtractHttpHelper = value; }
        }

        public string CityId
        {
            get { return this.m_cityId; }
            set { this.m_cityId = value; }
        }

        public string CityStr
        {
            get { return this.m_cityStr; }
            set { this.m_cityStr = value; }
        }

        public string CityName
        {
            get { return this.m_cityName; }
            set { this.m_cityName = value; }
        }

        public string ServiceUrl
        {
            get { return this.m_serviceUrl; }
            set { this.m_serviceUrl = value; }
        }

        public string LoginName
        {
            get { return this.m_loginName; }
            set { this.m_loginName = value; }
        }
        public ExtractApplication()
        {

        }

        /// <summary>
        /// Static, so one flag is shared across all instances through the Stop property.
        /// </summary>
        private static bool m_stop = false;//停止抓取
        public static bool Stop
        {
            get
            {
                return ExtractApplication.m_stop;
            }
            set
            {
                ExtractApplication.m_stop = value;
            }
        }

        public DataTable SiteConfigDataSouce
        {
            get
            {
                // Loaded on first read; if loading fails the field stays null, so the next read
                // tries again.
                if (m_siteConfigDataSouce == null)
                    GetConfigData();

                return m_siteConfigDataSouce;
            }
            set
            {
                m_siteConfigDataSouce = value;
            }
        }
        #endregion

        public static void ReadMainExeConfig()
        {
            // Opens the main executable's config file in the application directory rather than
            // this assembly's own.
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(Common.AppDir, "HousingMaster.exe"));
            // Each key is read in its own try block: a missing key makes Settings[...] null and
            // .Value throw, which leaves only that property unchanged.
            try
            {
                Instance.CityStr = config.AppSettings.Settings["CityStr"].Value;
            }
            catch { }

            try
            {
                Instance.CityId = config.AppSettings.Settings["CityID"].Value;
            }
            catch { }

            try
            {
                Instance.ServiceUrl = config.AppSettings.Settings["ServiceUrl"].Value;//获取配置值
            }
            catch { }

            try
            {
                Instance.CityName = config.AppSettings.Settings["CityName"].Value;
            }
            catch { }
        }

        private void GetConfigData()
        {
            // Reloads the city and service settings first, because the request below needs
            // ServiceUrl and CityId.
            ReadMainExeConfig();//先读取exe.config中的配置
            // When ServiceUrl is empty, no request is made and the table stays null.
            if (ServiceUrl != "")
            {
                try
                {
                    // p is a new GUID with two $ signs inserted, the first at a random index from
                    // 0 to 4 and the second at that index plus the day of month; index 2 on day 10
                    // puts them at positions 2 and 12.
                    string p = Guid.NewGuid().ToString();
                    Random r = new Random();
                    int js = r.Next(0, 5);
                    p = p.Insert(js, "$");
                    p = p.Insert(js + DateTime.Now.Day, "$");//加两个密码分隔符
                    string postData = "u=BelveriaService&p=" + p + "&cityid=" + CityId;
                    string s = new HttpHelper().PostDataToUrl(postData, ServiceUrl + "/GetConfigPropertiesValues");
                    string FileName = Path.Combine(Common.CurrentUserTempDir, "Cofig");
                    // Any earlier file is deleted first so AppendAllText writes only this reply.
                    if (File.Exists(FileName)) File.Delete(FileName);
                    File.AppendAllText(FileName, s);
                    DataSet ds = new DataSet();
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTD processing is prohibited and no resolver is set, so parsing the reply
                    // cannot pull in external entities.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(FileName, settings))
                    {
                        ds.ReadXml(reader);
                    }
                    // Only the first table is kept; if the reply produced none, the indexer throws
                    // and the catch below logs it.
                    this.m_siteConfigDataSouce = ds.Tables[0];
                    if (File.Exists(FileName)) File.Delete(FileName);
                }
                catch (Exception ex)
                {
                    // Failures are logged locally and not rethrown, so callers just see a null
                    // table.
                    Common.WriteLocalLog("获取站点配置信息GetConfigData", ex.Message + "\r\n详情：\r\n" + ex.StackTrace);
                }
            }
        }
    }
}

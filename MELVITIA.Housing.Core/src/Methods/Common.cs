/*
 * Helpers every site class shares: cutting values out of pages, the price and floor rules of the
 * listing records, the agency-phone and banned-word checks, handing cookies to the WebBrowser, the
 * site table's rows, and the application's folders. The folders of the current user sit under
 * User/<login name> in the application folder and are made when missing.
 *
 * The checks read Config/Common_Config.xml (NameValueList form): the group "中介电话" lists agency
 * phone numbers by Name, the group "违规信息" words that mark a listing to skip.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.PropertiesClass;

namespace MELVITIA.Housing.Core.Methods
{
    public class Common
    {
        #region 页面文本
        /// <summary>
        /// 截取start与end之间的文本，找不到时返回空串
        /// </summary>
        public static string GetHtmlString(string src, string start, string end)
        {
            if (string.IsNullOrEmpty(src))
                return "";
            int s = src.IndexOf(start);
            if (s < 0)
                return "";
            s += start.Length;
            int e = src.IndexOf(end, s);
            return e < 0 ? "" : src.Substring(s, e - s);
        }

        /// <summary>
        /// 去掉HTML标记，返回其中的文本
        /// </summary>
        public static string GetHtmlOutText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";
            return HttpUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
        }

        /// <summary>
        /// 去掉空白、换行及&amp;nbsp;
        /// </summary>
        public static string TrimString(string str)
        {
            if (str == null)
                return "";
            return Regex.Replace(str.Replace("&nbsp;", ""), @"[\r\n\t]", "").Trim();
        }

        /// <summary>
        /// 1-99 in Chinese numerals ("2" gives 二, "12" 十二); "" for anything else.
        /// </summary>
        public static string GetChineseNumByDigits(string digits)
        {
            const string num = "零一二三四五六七八九";
            int n;
            if (!int.TryParse(digits, out n) || n < 1 || n > 99)
                return "";
            if (n < 10)
                return num[n].ToString();
            return (n < 20 ? "" : num[n / 10].ToString()) + "十" + (n % 10 == 0 ? "" : num[n % 10].ToString());
        }

        /// <summary>
        /// Whether a list date shows today: a time of day, 今天, or "N分钟前"/"N小时前"; a full date
        /// counts when it is today's.
        /// </summary>
        public static bool VerdictToday(string date)
        {
            date = TrimString(date);
            if (date == "" || date.Contains("昨天") || date.Contains("前天") || date.Contains("天前"))
                return false;
            if (date.Contains("今天") || date.Contains("分钟前") || date.Contains("小时前") || date.Contains("刚刚"))
                return true;
            if (Regex.IsMatch(date, @"^\d{1,2}:\d{2}(:\d{2})?$"))
                return true;
            DateTime d;
            return DateTime.TryParse(date, out d) && d.Date == DateTime.Today;
        }
        #endregion

        #region 价格与楼层
        /// <summary>
        /// The first number in a price text ("1500元/月" gives 1500, "85.5万" 85); 0 without one.
        /// </summary>
        public static int GetPrice(string priceStr)
        {
            Match m = Regex.Match((priceStr ?? "").Replace(",", ""), @"\d+(\.\d+)?");
            return m.Success ? (int)double.Parse(m.Value) : 0;
        }

        /// <summary>
        /// 出售总价（万元）：单价（元/平方）乘面积，以元计的总价除以一万，以万计的不变；无法解析时为0
        /// </summary>
        public static int SetPrice(string price, string units, string area)
        {
            double p, a;
            units = units ?? "";
            if (!double.TryParse(price, out p))
                return 0;
            if (units.Contains("平"))
                p = double.TryParse(area, out a) ? p * a / 10000 : 0;
            else if (units.Contains("元") && !units.Contains("万"))
                p = p / 10000;
            return (int)Math.Floor(p);
        }

        /// <summary>
        /// 按房源的发布类型：出租为月租金（SetRentPrice），其余为出售总价（万元）
        /// </summary>
        public static int SetPrice(HouseResInfo hri)
        {
            if (hri.PublishType == "出租")
                return SetRentPrice(hri.Price, hri.Units, hri.BuildingArea);
            return SetPrice(hri.Price, hri.Units, hri.BuildingArea);
        }

        /// <summary>
        /// 月租金（元）：按平方计的乘面积，按天计的乘30；无法解析时为0
        /// </summary>
        public static int SetRentPrice(string price, string units, string area)
        {
            double p, a;
            units = units ?? "";
            if (!double.TryParse(price, out p))
                return 0;
            if (units.Contains("平"))
                p = double.TryParse(area, out a) ? p * a : 0;
            if (units.Contains("天"))
                p = p * 30;
            return (int)Math.Floor(p);
        }

        /// <summary>
        /// Splits HouseResInfo.Floor, "current&amp;total"; without "&amp;" the whole is the current floor.
        /// </summary>
        public static FloorInfo GetFloorInfo(string floor)
        {
            string[] parts = (floor ?? "").Split('&');
            FloorInfo fi = new FloorInfo();
            fi.CurrentFloor = parts[0].Trim();
            fi.TotalFloor = parts.Length > 1 ? parts[1].Trim() : "";
            return fi;
        }
        #endregion

        #region 中介及违规检查
        /// <summary>
        /// 是否中介电话
        /// </summary>
        public static bool IsAgencyPhone(string phone)
        {
            phone = TrimString(phone).Replace(" ", "").Replace("-", "");
            return phone != "" && CheckList().GetValueByName("中介电话", phone) != "";
        }

        /// <summary>
        /// 是否含违规信息
        /// </summary>
        public static bool IsIllegality(string text)
        {
            return !string.IsNullOrEmpty(text) && CheckList().GetValueByLikeName("违规信息", text) != "";
        }

        private static HouseConfigManage CheckList()
        {
            HouseConfigManage hcm = new HouseConfigManage(Path.Combine(ConfigDir, "Common_Config.xml"));
            if (hcm.NvList == null || hcm.NvList.NameValues == null)
                hcm.NvList = new NameValueList { NameValues = new NameValueListNameValues[0] };
            return hcm;
        }
        #endregion

        #region Cookie
        /// <summary>
        /// Every cookie in the jar, of every domain and path.
        /// </summary>
        public static CookieCollection GetAllCookies(CookieContainer cc)
        {
            CookieCollection all = new CookieCollection();
            Hashtable table = (Hashtable)typeof(CookieContainer).GetField("m_domainTable", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cc);
            lock (table.SyncRoot)
            {
                foreach (object pathList in table.Values)
                {
                    SortedList paths = (SortedList)pathList.GetType().GetField("m_list", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pathList);
                    foreach (CookieCollection cookies in paths.Values)
                        all.Add(cookies);
                }
            }
            return all;
        }

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true, EntryPoint = "InternetSetCookie")]
        private static extern bool WinInetSetCookie(string url, string cookieName, string cookieData);

        /// <summary>
        /// Hands a cookie to the WebBrowser's (WinINet's) store; false where WinINet is missing.
        /// </summary>
        public static bool InternetSetCookie(string url, string cookieName, string cookieData)
        {
            try
            {
                return WinInetSetCookie(url, cookieName, cookieData);
            }
            catch (DllNotFoundException) { return false; }
            catch (EntryPointNotFoundException) { return false; }
        }
        #endregion

        #region 站点
        /// <summary>
        /// The site's row of the site table (column SiteID), as SiteProperties; null when the table
        /// or the row can't be had. Empty city columns take the city of the main program's config.
        /// </summary>
        public static SiteProperties GetSiteProperties(string siteId)
        {
            try
            {
                DataTable dt = ExtractApplication.Instance.SiteConfigDataSouce;
                if (dt == null)
                    return null;
                DataRow[] rows = dt.Select("SiteID='" + siteId.Replace("'", "''") + "'");
                if (rows.Length == 0)
                    return null;
                DataRow r = rows[0];
                SiteProperties sp = new SiteProperties();
                sp.SiteName = Col(r, "SiteName");
                sp.SiteUrl = Col(r, "SiteUrl");
                sp.RegUrl = Col(r, "RegUrl");
                sp.LoginUrl = Col(r, "LoginUrl");
                sp.CanRefresh = IsTrue(Col(r, "CanRefresh"));
                sp.CanExtract = IsTrue(Col(r, "CanExtract"));
                int flog;
                int.TryParse(Col(r, "UserFlog"), out flog);
                sp.UserFlog = flog;
                sp.AssType = Col(r, "AssType");
                sp.SiteState = Col(r, "SiteState");
                sp.SiteVisible = IsTrue(Col(r, "SiteVisible"));
                sp.CityID = Col(r, "CityID") != "" ? Col(r, "CityID") : ExtractApplication.Instance.CityId;
                sp.CityName = Col(r, "CityName") != "" ? Col(r, "CityName") : ExtractApplication.Instance.CityName;
                sp.CityStr = Col(r, "CityStr") != "" ? Col(r, "CityStr") : ExtractApplication.Instance.CityStr;
                sp.DefaultUserName = Col(r, "DefaultUserName");
                sp.DefaultPassword = Col(r, "DefaultPassword");
                return sp;
            }
            catch (Exception ex)
            {
                WriteLocalLog("获取站点属性GetSiteProperties", ex.Message);
                return null;
            }
        }

        private static string Col(DataRow r, string name)
        {
            return r.Table.Columns.Contains(name) ? r[name].ToString() : "";
        }

        private static bool IsTrue(string v)
        {
            return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1";
        }

        /// <summary>
        /// The site class a config row's AssemblyType names: a full type name, or the class name
        /// within MELVITIA.Housing.Core.SiteOperation.
        /// </summary>
        public static IHouseOperation GetHouseType(string assemblyType)
        {
            Assembly asm = typeof(Common).Assembly;
            Type t = asm.GetType(assemblyType) ?? asm.GetType("MELVITIA.Housing.Core.SiteOperation." + assemblyType);
            if (t == null || !typeof(IHouseOperation).IsAssignableFrom(t))
                throw new ArgumentException("未知的站点类型：" + assemblyType);
            return (IHouseOperation)Activator.CreateInstance(t);
        }
        #endregion

        #region 目录与日志
        /// <summary>
        /// 应用程序目录
        /// </summary>
        public static string AppDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string ConfigDir
        {
            get { return Path.Combine(AppDir, "Config"); }
        }

        private static string UserDir(string name)
        {
            string dir = Path.Combine(Path.Combine(AppDir, "User"), ExtractApplication.Instance.LoginName ?? "");
            dir = Path.Combine(dir, name);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string CurrentUserTempDir
        {
            get { return UserDir("Temp"); }
        }

        public static string CurrentUserLogDir
        {
            get { return UserDir("Log"); }
        }

        /// <summary>
        /// 当前用户的采集配置文件（DataSet XML：SiteName, AssemblyType, CanExtract）
        /// </summary>
        public static string CurrentUserExtractConfig
        {
            get { return Path.Combine(UserDir(""), "ExtractConfig.xml"); }
        }

        /// <summary>
        /// 写本地错误日志（当前用户日志目录，每天一个文件）
        /// </summary>
        public static void WriteLocalLog(string title, string content)
        {
            try
            {
                string file = Path.Combine(CurrentUserLogDir, "ErrorLog." + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                File.AppendAllText(file, string.Format("{0}：{1}\r\n{2}\r\n---------------------------------------------\r\n", DateTime.Now, title, content));
            }
            catch { }
        }
        #endregion

        #region 实例方法
        /// <summary>
        /// 把采集到的房源加入dt，并把其链接记入sourceDt（已采集链接）
        /// </summary>
        public void AddSourceDataTable(DataTable sourceDt, DataTable dt, string type, string url, string title, string address, int price, string village, string remark, string siteName)
        {
            lock (dt)
            {
                DataRow row = dt.NewRow();
                row["ResUrl"] = url;
                row["PublishType"] = type;
                row["Title"] = title;
                row["Address"] = address;
                row["Price"] = price;
                row["VillageName"] = village;
                row["Remark"] = remark;
                row["SiteName"] = siteName;
                row["ExtractTime"] = DateTime.Now;
                dt.Rows.Add(row);
            }
            lock (sourceDt)
            {
                DataRow src = sourceDt.NewRow();
                src["ResUrl"] = url;
                sourceDt.Rows.Add(src);
            }
        }

        /// <summary>
        /// 等待seconds秒，期间界面照常响应
        /// </summary>
        public void Waitting(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
        #endregion
    }
}

/*
 * Posts rental and sale listings to one property website as GB2312-encoded form data, refreshes
 * listings on its management pages, opens its member area in an embedded browser, and pre-fills
 * its listing form. Each public operation starts with VerifyLogin on the instance's httphelper,
 * and the later requests go through that same helper. GetPostString is the single builder of form
 * fields. PublishHouseRes posts its output, while FinePublish splits the same string back into
 * name/value pairs and writes them into the page's inputs. Small mapping helpers turn HouseResInfo
 * values into the site's area codes, type codes and checkbox parameters.
 */
#region using...
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.PropertiesClass;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;
#endregion

namespace MELVITIA.Housing.Core.SiteOperation
{
    public class QZ_FCJYW_Operation : IHouseOperation
    {
        #region 变量定义...

        /// <summary>
        /// Code page for every UrlEncode and UrlDecode call here, so form values reach the site as
        /// GB2312 bytes.
        /// </summary>
        private const string m_encoding = "GB2312";
        private const string SITE_ID = "QZ_FCJYW";//站点ID
        /// <summary>
        /// Static, so the first constructor call loads it and every later instance shares it.
        /// </summary>
        private static SiteProperties m_siteProperties = null;
        /// <summary>
        /// Holds one instance's session: VerifyLogin posts through it and LoginManageCenter later
        /// reads its cookie container, so login and follow-up requests must use the same object.
        /// </summary>
        private HttpHelper httphelper = new HttpHelper();
        /// <summary>
        /// Parallel arrays: the area name at index i maps to the site code at the same index in
        /// AddressIDArry, so both must keep the same length and order.
        /// </summary>
        private string[] AddressArry = new string[] { "鲤城", "丰泽", "洛江", "泉港", "晋江", "石狮", "南安", "惠安", "安溪", "永春", "德化", "周边" };
        private string[] AddressIDArry = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "14" };

        #endregion

        public QZ_FCJYW_Operation()
        {
            if (m_siteProperties == null)
                m_siteProperties = Common.GetSiteProperties(SITE_ID);
        }

        #region 方法...
        /// <summary>
        /// 获取地区ID
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private string GetAddressID(HouseResInfo resInfo)
        {
            // Starts at "14", the code also paired with 周边, so an address matching no listed area
            // falls back to it.
            string id = "14";
            // The first match in array order wins; for example, an AreaAddress containing 晋江 hits
            // index 4 and returns "5".
            for (int i = 0; i < AddressArry.Length; i++)
            {
                string area = AddressArry[i];
                if (resInfo.AreaAddress.Contains(area))
                {
                    id = AddressIDArry[i];
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Maps SuiteType to the site's numeric type code; 商铺, 店面 and 商场 share "4", while 其他, 仓库,
        /// 土地 and any unlisted value all yield "8".
        /// </summary>
        private static string GetHouseType(HouseResInfo resInfo)
        {
            string type = "";
            switch (resInfo.SuiteType)
            {
                case "住宅":
                    type = "0";
                    break;
                case "楼中楼":
                    type = "7";
                    break;
                case "其他":
                    type = "8";
                    break;
                case "别墅":
                    type = "6";
                    break;
                case "商铺":
                case "店面":
                case "商场":
                    type = "4";
                    break;
                case "写字楼":
                    type = "2";
                    break;
                case "厂房":
                    type = "3";
                    break;
                case "仓库":
                case "土地":
                    type = "8";
                    break;
                default:
                    type = "8";
                    break;
            }
            return type;
        }

        private string GetSubSuiteType(HouseResInfo resInfo)
        {
            // Translates the floor-band option to the site's wording; an unlisted SubSuiteType
            // keeps this default.
            string type = "多层";
            switch (resInfo.SubSuiteType)
            {
                case "1-7多层":
                    type = "多层";
                    break;
                case "1-7多层带电梯":
                    type = "多层（带电梯）";
                    break;
                case "8-20小高层":
                    type = "小高层";
                    break;
                case "20层以上高层":
                    type = "高层[20层以上]";
                    break;
            }
            return type;
        }
        /// <summary>
        /// 基本设施
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private string GetJBSS(HouseResInfo info)
        {
            string facStr = "";
            string[] stats = { "水", "电", "煤气/天然气" };

            // Appends one &cz_jcss[]= pair for each listed facility found anywhere in
            // Infrastructure, giving a repeated array-style parameter; with no match it adds
            // nothing to the post.
            foreach (string sta in stats)
            {
                if (info.Infrastructure.Contains(sta)) facStr += "&cz_jcss[]=" + HttpUtility.UrlEncode(sta, Encoding.GetEncoding(m_encoding));
            }
            return facStr;
        }
        /// <summary>
        /// 设备情况
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private string GetSBQK(HouseResInfo info)
        {
            string facStr = "";
            string[] stats = { "电话", "电视", "热水器", "洗衣机", "空调", "家具", "宽带" };
            // Same substring scan as GetJBSS but emits cz_sbqk[] pairs; any Infrastructure text
            // that contains the word counts as a match.
            foreach (string sta in stats)
            {
                if (info.Infrastructure.Contains(sta)) facStr += "&cz_sbqk[]=" + HttpUtility.UrlEncode(sta, Encoding.GetEncoding(m_encoding));
            }
            return facStr;
        }
        /// <summary>
        /// 周边配置
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private string GetZBPT(HouseResInfo info)
        {
            string facStr = "";
            string[] stats = { "学校", "医院", "邮局", "商城", "银行", "看山", "看湖", "看海" };
            // Emits cz_zbpt[] pairs; their cz_ prefix lets GetPostString rename them to cs_ for
            // sale posts.
            foreach (string sta in stats)
            {
                if (info.Infrastructure.Contains(sta)) facStr += "&cz_zbpt[]=" + HttpUtility.UrlEncode(sta, Encoding.GetEncoding(m_encoding));
            }
            return facStr;
        }
        #endregion

        #region IHouseOperation 成员

        /// <summary>
        /// 抓取房源信息
        /// </summary>
        /// <param name="sourceDt"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            return "还未实现的接口";
        }

        public bool IsIllegalityByPhoneNumber(string Url)
        {
            return false;
        }

        /// <summary>
        /// 发布房源信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseResList"></param>
        /// <returns></returns>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            // Any reply containing 成功, including the success VerifyLogin reports on an empty
            // response, lets publishing go on; otherwise nothing is posted.
            string retStr = VerifyLogin(userName, passWord, events);
            if (retStr.Contains("成功") == false) return "登录失败";

            string showMsg = "";
            // Each listing is posted separately and one failure does not stop the rest; an empty
            // list returns an empty string.
            for (int i = 0; i < houseResList.Count; i++)
            {
                HouseResInfo resInfo = houseResList[i];

                string postUrl = "", postStr = "";
                GetPostString(resInfo, out postUrl, out postStr);

                string HtmlString = httphelper.PostDataToUrl(postStr, postUrl);

                string publishResult = "";
                // Success is judged only by this text in the returned page; any other reply counts
                // as a failure.
                if (HtmlString.Contains("信息发布成功"))
                {
                    publishResult = "成功";
                    showMsg += "【" + resInfo.Title + "】发布成功\r\n";
                }
                else
                {
                    publishResult = "失败";
                    showMsg += "【" + resInfo.Title + "】发布失败\r\n";
                }

                //添加到站点信息表
                if (events != null)
                {
                    // The outcome is recorded for every listing, failed or not, always with the
                    // fixed member-area address rather than a listing-specific one.
                    PublishSiteInfo psInfo = new PublishSiteInfo();
                    psInfo.PublishResult = publishResult;
                    psInfo.PublishedUrl = "http://www.qzpp.com/user/";
                    psInfo.SiteId = SITE_ID;
                    events.InsertPublishSucceed(resInfo.ID, psInfo);
                }
            }

            // One line per listing, in list order, giving its title and outcome.
            return showMsg;
        }

        /// <summary>
        /// 得到发布的信息
        /// </summary>
        /// <param name="resInfo"></param>
        /// <param name="postUrl"></param>
        /// <param name="postStr"></param>
        private void GetPostString(HouseResInfo resInfo, out string postUrl, out string postStr)
        {

            //发布地址
            postUrl = "http://www.qzpp.com/user/cz_addup.php";
            //卡厅
            string ting = Common.GetChineseNumByDigits(resInfo.LivingRoomNum);
            string shi = Common.GetChineseNumByDigits(resInfo.BedRoomNum);
            string hx = "";
            // hx becomes N房 when only the room count is set, N房M厅 when both counts are set, and 其他
            // otherwise.
            if (ting == "" && shi != "") hx = shi + "房";
            else if (ting != "" && shi != "") hx = shi + "房" + ting + "厅";
            else hx = "其他";
            //楼层分析
            FloorInfo floor = Common.GetFloorInfo(resInfo.Floor);
            //付款方式
            string payType = "季付";
            // Extra fields used only for sale posts; stays empty for rentals.
            string cs_href = "";

            string priceType = resInfo.Units;
            // Rewrites the unit text to the site's option wording, so 万/套 becomes 万元/套; other
            // units pass through unchanged.
            priceType = priceType.Replace("万/套", "万元/套");



            //如果发布出售需要改变以下东西
            if (resInfo.PublishType == "出售")
            {
                // Sale posts go to a different handler and get a fixed set of extra cs_ fields.
                postUrl = "http://www.qzpp.com/user/cs_addup.php";
                payType = "其它";//付款方式,默认季付		
                // A BuildingTime shorter than four characters is replaced by 2000, so "98" posts
                // cs_year=2000.
                cs_href += "&cs_year=" + (resInfo.BuildingTime.Length < 4 ? "2000" : resInfo.BuildingTime);//建造年代
                cs_href += "&cs_usedtime=5";
                cs_href += "&cs_xz=" + HttpUtility.UrlEncode("商品房", Encoding.GetEncoding(m_encoding));
                cs_href += "&cs_fwjg=" + HttpUtility.UrlEncode("混合", Encoding.GetEncoding(m_encoding));
                cs_href += "&cs_cq=" + HttpUtility.UrlEncode("产权", Encoding.GetEncoding(m_encoding));

            }

            // Starts with "&", so every field, including the first, is written as &name=value; the
            // renaming below and the split in FinePublish both rely on that.
            postStr = "&cz_infotype=" + HttpUtility.UrlEncode("中介", Encoding.GetEncoding(m_encoding));
            postStr += "&cz_hz=0"; 	//出租性质
            postStr += "&cz_dq=" + GetAddressID(resInfo);
            postStr += "&cz_addr=" + HttpUtility.UrlEncode(resInfo.DetialAddress, Encoding.GetEncoding(m_encoding));//具体位置
            postStr += "&cz_type=" + GetHouseType(resInfo);//房子所属类型
            postStr += "&cz_new=9";//房龄
            postStr += "&cz_subtype=" + HttpUtility.UrlEncode(GetSubSuiteType(resInfo), Encoding.GetEncoding(m_encoding));//楼房种类
            postStr += "&cz_hx=" + HttpUtility.UrlEncode(hx, Encoding.GetEncoding(m_encoding));//几室几厅
            postStr += "&cz_hx1=" + HttpUtility.UrlEncode(Common.GetChineseNumByDigits(resInfo.BathRoomNum), Encoding.GetEncoding(m_encoding));//几室几厅几厕
            postStr += "&cz_hx2=" + HttpUtility.UrlEncode("一阳台", Encoding.GetEncoding(m_encoding));
            postStr += "&cz_areas=" + resInfo.BuildingArea;//建筑面积
            postStr += "&cz_price=" + resInfo.Price;//价格
            postStr += "&cz_pricetype=" + HttpUtility.UrlEncode(priceType, Encoding.GetEncoding(m_encoding));//价格单位
            postStr += "&cz_pay=" + HttpUtility.UrlEncode(payType, Encoding.GetEncoding(m_encoding));
            postStr += "&cz_sumfloor=" + floor.TotalFloor;//总楼层
            postStr += "&cz_dofloor=" + floor.CurrentFloor;//当前楼层
            postStr += "&cz_pointto=" + HttpUtility.UrlEncode(resInfo.Orientations, Encoding.GetEncoding(m_encoding));//房屋朝向
            postStr += "&cz_intime=30";
            postStr += GetJBSS(resInfo);//基本设施
            postStr += GetSBQK(resInfo);//设备情况
            postStr += GetZBPT(resInfo);//周边配套
            postStr += "&cz_zxcd=" + HttpUtility.UrlEncode(resInfo.DecorateDegree, Encoding.GetEncoding(m_encoding));//装修程度
            postStr += "&cz_ifzj=" + HttpUtility.UrlEncode("请勿打扰", Encoding.GetEncoding(m_encoding));
            postStr += "&cz_content=" + HttpUtility.UrlEncode(resInfo.Memo, Encoding.GetEncoding(m_encoding));//详细介绍
            postStr += "&cz_lxr=" + HttpUtility.UrlEncode(resInfo.UserInfo.UserName, Encoding.GetEncoding(m_encoding));//联系人
            // Only the mobile field gets a value; the other contact fields are sent empty.
            postStr += "&cz_sex=&cz_tel1=&cz_tel2=&cz_mobile=" + HttpUtility.UrlEncode(resInfo.UserInfo.Phone, Encoding.GetEncoding(m_encoding));
            postStr += "&cz_address=&cz_mail=";
            if (resInfo.PublishType == "出售")
            {
                postStr += cs_href;
                // Renames every rental field to its sale form: &cz_dq=5 becomes &cs_dq=5 and
                // &cz_jcss[]= becomes &cs_jcss[]=. Encoded values cannot contain a literal &, so
                // only parameter names change.
                postStr = postStr.Replace("&cz_", "&cs_");
            }
        }
        /// <summary>
        /// 刷新房源信息
        /// </summary>
        /// <returns></returns>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            string retStr = VerifyLogin(userName, passWord, events);
            // Unlike PublishHouseRes, only an exact 成功 counts as logged in here.
            if (retStr != "成功") return "登录失败";

            // Both the rental and the sale management pages are fetched before any refresh request
            // is sent.
            string rentCode = httphelper.GetDataFromUrl("http://www.qzpp.com/user/cz_manage.php");
            string saleCode = httphelper.GetDataFromUrl("http://www.qzpp.com/user/cs_manage.php");


            int count = 0;
            // The running count passes through both pages; -1 from Refreh means the daily limit
            // was hit, so the sale page is skipped.
            count = Refreh(rentCode, count);
            if (count == -1)
            {
                return "刷新条数已满";
            }
            count = Refreh(saleCode, count);
            if (count == -1)
            {
                return "刷新条数已满";
            }
            // For example, 3 refreshes on the rental page and 0 on the sale page give 3 and 刷新成功;
            // none at all gives 刷新失败.
            if (count > 0) return "刷新成功";
            else return "刷新失败";
        }
        private int Refreh(string pageCode, int count)
        {
            // Lazily matches each anchor whose href starts with cz_up.php or cs_up.php, up to its
            // first closing tag.
            Regex regA = new Regex(@"((<a href=""cz_up.php)|(<a href=""cs_up.php))([\w\W]*?)(</a>)");
            MatchCollection matchs = regA.Matches(pageCode);

            string url, type, backData;
            foreach (Match m in matchs)
            {
                // Only links whose visible text contains 刷新 are followed.
                if (Common.GetHtmlOutText(m.Value).Contains("刷新"))
                {
                    url = Common.GetHtmlString(m.Value, "href=\"", "\"");
                    // The _infotype value runs up to the next &. It is re-encoded as GB2312 in
                    // place before the request is made.
                    type = Common.GetHtmlString(url, "_infotype=", "&");
                    url = url.Replace(type, HttpUtility.UrlEncode(type, Encoding.GetEncoding(m_encoding)));
                    url = "http://www.qzpp.com/user/" + url;
                    backData = httphelper.GetDataFromUrl(url);
                    // 置顶成功 in the reply counts as one refresh, and the daily-limit message stops
                    // the whole scan with -1; any other reply is ignored.
                    if (backData.Contains("置顶成功"))
                    {
                        count++;
                    }
                    else if (backData.Contains("您今天不能再发布或刷新信息了"))
                    {
                        return -1;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 验证登录
        /// </summary>
        /// <returns></returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            string postStr = "username={0}&password={1}&savetime=0&Submit={2}";
            postStr = string.Format(postStr,
                  HttpUtility.UrlEncode(userName, Encoding.GetEncoding(m_encoding)),
                   HttpUtility.UrlEncode(passWord, Encoding.GetEncoding(m_encoding)),
                    HttpUtility.UrlEncode("登陆", Encoding.GetEncoding(m_encoding))
                   );
            string HtmlString = httphelper.PostDataToUrl(postStr, "http://www.qzpp.com/user/checklogin.php");
            // An empty reply means success. Otherwise the text of the first alert('...') in the
            // page is returned as the error, or 失败 if there is no alert.
            if (HtmlString == "") return "成功";

            string err = Common.GetHtmlString(HtmlString, "alert('", "'");
            if (err != "") return err;
            else
                return "失败";
        }


        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "还未实现的接口";
        }

        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            return "泉州房产交易网无法删除";
        }

        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                // Passes null events, so this login reports to no handler.
                string loginStatus = VerifyLogin(userName, passWord, null);
                if (loginStatus == "成功")
                {

                    // Hands each cookie from the helper's session to Common.InternetSetCookie for
                    // the site before navigating, so the browser control can reuse the logged-in
                    // session.
                    System.Net.CookieCollection cks = Common.GetAllCookies(httphelper.HttpCookieContainer);
                    foreach (System.Net.Cookie ck in cks)
                    {
                        Common.InternetSetCookie("http://www.qzpp.com", ck.Name, ck.Value);
                    }
                    web.Navigate("http://www.qzpp.com/user/index.php");
                    return "成功";
                }
                else
                    return "登录失败";

            }
            catch (Exception ex) { return "失败：" + ex.Message; }
        }

        /// <summary>
        /// 精细发布
        /// </summary>
        /// <param name="web"></param>
        /// <param name="UserName"></param>
        /// <param name="Phone"></param>
        /// <param name="HouseRes"></param>
        /// <returns></returns>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            string postUrl, postStr;
            // Reuses the publish field string, including the cs_ renaming for sales, so the filled
            // form matches what PublishHouseRes would post.
            GetPostString(HouseRes, out postUrl, out postStr);

            // Swaps the submit handler for the form page, so cz_addup.php becomes cz_add.php.
            postUrl = postUrl.Replace("_addup.php", "_add.php");
            web.Navigate(postUrl);
            // Pumps the message loop until the page has fully loaded, so GetElementById can see
            // the form; the call blocks until then.
            while (web.ReadyState != WebBrowserReadyState.Complete)
                Application.DoEvents();

            // The leading & yields an empty first piece, which is skipped below.
            string[] vals = postStr.Split('&');
            //循环将对应内容放入HML的输入表单里
            foreach (string val in vals)
            {
                if (val == "") continue;
                int eq = val.IndexOf("=");
                string name = val.Substring(0, eq);
                if (name == "") continue;
                // Everything after the first = is the value, decoded back from GB2312 before it is
                // set.
                string value = val.Substring(eq + 1, val.Length - eq - 1);
                value = HttpUtility.UrlDecode(value, Encoding.GetEncoding(m_encoding));
                HtmlElement el = web.Document.GetElementById(name);
                // Fields are matched to elements by an id equal to the parameter name; parameters
                // with no such element are skipped.
                if (el != null) el.SetAttribute("value", value);
            }

            // Returns 成功 once filling ends, whatever the number of fields actually set.
            return "成功";
        }
        #endregion

    }
}

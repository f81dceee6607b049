/*
 * Publishes and refreshes housing listings on one property site over HTTP, as an IHouseOperation.
 * A single HttpHelper keeps the cookie session, so VerifyLogin has to run before any page that
 * needs a login; PublishHouseRes, RefreshHouseRes and LoginManageCenter each call it first. For
 * each listing, PublishHouseRes fetches the form page, GetWebParameter gathers its hidden fields
 * and GetPostString appends the listing's fields, using the private mappers for type, layout and
 * district. If the response lacks the success text, the returned page is saved to a temp file and
 * resubmitted through ExtractApplication. FinePublish reuses GetPostString to fill a WebBrowser
 * form by element id instead of posting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.PropertiesClass;
using System.Web;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.SiteOperation
{
    public class QZ_FCZX_Operation : IHouseOperation
    {
        /// <summary>
        /// Returns a fixed message and never reads either table.
        /// </summary>
        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            return "未实现该接口";
        }
        /// <summary>
        /// Always reports false, so listings on this site are never flagged by phone number.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            return false;
        }
        /// <summary>
        /// Shared by every method of the instance; its cookie container carries the session from
        /// VerifyLogin into the later GETs and POSTs, and into the cookies copied out by
        /// PublishHouseRes and LoginManageCenter.
        /// </summary>
        HttpHelper httphelper = new HttpHelper();
        /// <summary>
        /// Every URL encode and decode here uses this charset, as does the temp HTML file, so
        /// values reach the site in the charset its forms are parsed with.
        /// </summary>
        const string m_encoding = "GB2312";
        const string SITE_ID = "QZ_FCZX";
        #region 户型与区域
        /// <summary>
        /// Indexed by bedroom count in GetHouseType: 0 gives "单间", 1 "一房", up to 5 "五房"; index 6 is
        /// only reached by a count of 6.
        /// </summary>
        string[] HuXingArry = new string[] { "单间", "一房", "两房", "三房", "四房", "五房", "其他户型" };
        /// <summary>
        /// Parallel to AddressIDArry: the name at position i maps to the id at position i, so both
        /// arrays need the same length and order (12 each); "周边" maps to "12", which is also
        /// GetAddressID's default.
        /// </summary>
        string[] AddressArry = new string[] { "丰泽", "鲤城", "洛江", "泉港", "南安", "晋江", "石狮", "惠安", "安溪", "永春", "德化", "周边" };
        string[] AddressIDArry = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };
        #endregion
        /// <summary>
        /// 返回对应的房屋性质
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private static string GetHouseSuiteType(HouseResInfo resInfo)
        {
            // The empty start value is never returned, because every branch of the switch, default
            // included, assigns one.
            string SuiteType = "";
            // Residential kinds depend on the publish type: "出售" gives "小区楼" and any other value
            // gives "小区住宅". Shops, malls and storefronts share "商铺", land is sent as "仓库", and any
            // kind not listed, null included, falls to "公寓".
            switch (resInfo.SuiteType)
            {
                case "住宅":
                case "楼中楼":
                case "其他":
                    if (resInfo.PublishType == "出售")
                    {
                        SuiteType = "小区楼";
                    }
                    else
                    {
                        SuiteType = "小区住宅";
                    }
                    break;
                case "别墅":
                    SuiteType = "别墅";
                    break;
                case "商铺":
                case "店面":
                case "商场":
                    SuiteType = "商铺";
                    break;
                case "写字楼":
                    SuiteType = "写字楼";
                    break;
                case "厂房":
                    SuiteType = "厂房";
                    break;
                case "仓库":
                case "土地":
                    SuiteType = "仓库";
                    break;
                default:
                    SuiteType = "公寓";
                    break;
            }
            return SuiteType;
        }
        /// <summary>
        /// 返回户型描述
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private string GetHouseType(HouseResInfo resInfo)
        {
            string HouseType = "其他户型";
            // The bedroom count is used directly as an array index: "3" gives "三房", while "7" is
            // past the seven entries, so the default "其他户型" stays.
            int RoomIndex = Convert.ToInt32(resInfo.BedRoomNum);
            if (RoomIndex < HuXingArry.Length)
            {
                HouseType = HuXingArry[RoomIndex];
            }
            return HouseType;
        }
        /// <summary>
        /// 返回发布网站需要的区域ID号
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private string GetAddressID(HouseResInfo resInfo)
        {
            // Used when no district name is found in the address; it equals the id of "周边".
            string strid = "12";
            for (int i = 0; i < AddressArry.Length; i++)
            {
                string itemvalue = AddressArry[i];
                // Substring test in array order, and the first hit wins; "泉州市丰泽区..." stops at
                // index 0 and returns "1".
                if (resInfo.AreaAddress.Contains(itemvalue))
                {
                    strid = AddressIDArry[i];
                    break;
                }
            }
            return strid;
        }

        /// <summary>
        /// Returns "登录失败" alone when login fails; otherwise one line per listing, reporting success
        /// or the site's failure text.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            // VerifyLogin only returns "成功" or "失败", so this test reduces to the failure case.
            if (VerifyLogin(userName, passWord, events).Contains("成功") == false)
            {
                return "登录失败";
            }
            else
            {
                // Only a starting value; the loop sets the URL again for each listing.
                string url = @"http://www.qzfangchan.com/AddSell.aspx";
                string returnInfo = "";
                // These settings stay on the shared helper and apply to every request made through
                // it afterwards, including the per-listing GET and POST below.
                httphelper.AllowAutoRedirect = true;
                httphelper.ContentType = "application/x-www-form-urlencoded";
                httphelper.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                httphelper.UserAgent = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/535.19 (KHTML, like Gecko) Chrome/18.0.1025.142 Safari/535.19";
                httphelper.Origin = @"http://www.qzfangchan.com";
                for (int i = 0; i < houseResList.Count; i++)
                {
                    HouseResInfo resInfo = houseResList[i];
                    // Only "出租" goes to the rent form; every other publish type is posted to the
                    // sale form.
                    if (resInfo.PublishType == "出租")
                        url = @"http://www.qzfangchan.com/AddRent.aspx";
                    else
                        url = @"http://www.qzfangchan.com/AddSell.aspx";
                    //得到上次提交时的web参数
                    string getcode = httphelper.GetDataFromUrl(url);
                    // The hidden fields come from the page just fetched, so each post carries the
                    // state of its own form rather than that of an earlier listing.
                    string WebParameter = GetWebParameter(getcode);
                    // WebParameter ends with "&", so the listing fields can follow it directly.
                    string postdatastr = GetPostString(resInfo,WebParameter);
                    httphelper.Referer = @"http://www.qzfangchan.com/UserCenter.aspx";
                    string retHtml = httphelper.PostDataToUrl(postdatastr, url);
                    //检测是否发布成功
                    string strResult = "成功";
                    // Success is recognised only by this text appearing in the response.
                    if (retHtml.Contains("信息发布成功"))
                    {
                        returnInfo += "[" + resInfo.Title + "]发布成功\r\n";
                        strResult = "成功";
                    }
                    else
                    {
                        // The page's relative form action is made absolute so that the saved local
                        // copy posts back to the site. The confirm call is replaced with "1==1" so
                        // its submit check passes without a dialog.
                        string checkHtml = Common.GetHtmlString(retHtml, "action=\"", "\"");
                        retHtml = retHtml.Replace("action=\"" + checkHtml, "action=\"http://www.qzfangchan.com/" + checkHtml);
                        retHtml = retHtml.Replace(@"confirm(""您确定提交房源吗？"")", "1==1");
                        // The old file is deleted first, because AppendAllText would otherwise add
                        // to an earlier copy.
                        string tempPath = Path.Combine(Common.CurrentUserTempDir, "qzfczx.html");
                        if (File.Exists(tempPath))
                            File.Delete(tempPath);
                        File.AppendAllText(tempPath, retHtml, Encoding.GetEncoding(m_encoding));
                        // The saved page, the session cookies and the id of the submit button go
                        // to ExtractApplication. Its returned HTML is checked for the same success
                        // text.
                        retHtml = ExtractApplication.Instance.CustomPublishHouseRes(tempPath, Common.GetAllCookies(httphelper.HttpCookieContainer), "btnOK");
                        if (retHtml.Contains("信息发布成功"))
                        {
                            returnInfo += "[" + resInfo.Title + "]发布成功\r\n";
                            strResult = "成功";
                        }
                        else
                        {
                            strResult = "失败";
                            // The failure reason is the text of the msgtip cell up to the next
                            // tag.
                            string failureInfo = Common.GetHtmlString(retHtml, "<td class=\"msgtip\">", "<");
                            returnInfo += "[" + resInfo.Title + "]发布失败：" + failureInfo + "\r\n";
                        }
                       
                    }
                    // Raised once for every listing, failed or not, with the outcome in
                    // PublishResult. PublishedUrl is the user's rent or sale list page, not the
                    // listing itself.
                    if (events != null)
                    {
                        MELVITIA.HM.Contract.Publish.PublishSiteInfo info = new MELVITIA.HM.Contract.Publish.PublishSiteInfo();
                        info.PublishResult = strResult;
                        info.PublishedUrl = resInfo.PublishType == "出租" ? "http://www.qzfangchan.com/MyRents.aspx" : "http://www.qzfangchan.com/MySells.aspx";
                        info.SiteId = SITE_ID;
                        events.InsertPublishSucceed(resInfo.ID, info);
                    }
                }
                // Failed listings are only reported in this text; the loop never stops early.
                return returnInfo;
            }
        }
        /// <summary>
        /// 根据返回的HTML得到Web参数字符串
        /// </summary>
        /// <param name="GetCode"></param>
        /// <returns></returns>
        private static string GetWebParameter(string GetCode)
        {
            string WebParameter = "";
            // Matches hidden inputs written either with a double-quoted name or as type=hidden
            // with a single-quoted name, lazily up to the first "/>". Inputs closed only by ">"
            // are not matched. For `<input type="hidden" name="__VIEWSTATE" value="abc" />` the
            // result gains "__VIEWSTATE=abc&".
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"((<input type=""hidden"" name="")|(<input type=hidden name='))([\w\W]*?)(/>)");
            System.Text.RegularExpressions.MatchCollection mc = re.Matches(GetCode);
            foreach (System.Text.RegularExpressions.Match ma in mc)
            {
                string strName = Common.GetHtmlString(ma.Value, "name=\"", "\"");
                // Falls back to single quotes when the double-quoted form finds nothing.
                if (strName == "")
                    strName = Common.GetHtmlString(ma.Value, "name='", "'");
                string strValue = Common.GetHtmlString(ma.Value, "value=\"", "\"");
                if (strValue == "")
                    strValue = Common.GetHtmlString(ma.Value, "value='", "'");
                // This field can have an empty value attribute because the page sets it from
                // script; the value is then taken from that script assignment in the same HTML.
                if (strName == "__MAGICAJAX_SCRIPT_FINGERPRINTS" && strValue == "")
                    strValue = Common.GetHtmlString(GetCode, "document.form1[\"__MAGICAJAX_SCRIPT_FINGERPRINTS\"].value=\"", "\"");
                // Only the value is URL-encoded; the name is appended as found.
                strValue = System.Web.HttpUtility.UrlEncode(strValue, Encoding.GetEncoding(m_encoding));
                // Every pair ends in "&", so GetPostString can append "tbtitle=" directly; if no
                // input matched, the post string begins at tbtitle.
                WebParameter += strName + "=" + strValue + "&";
            }
            return WebParameter;
        }
        /// <summary>
        /// 得到Post字符串
        /// </summary>
        /// <param name="resInfo">房源对象</param>
        /// <returns></returns>
        private string GetPostString(MELVITIA.HM.Contract.Publish.HouseResInfo resInfo, string WebParameter)
        {
            // CurrentFloor and TotalFloor come from Common.GetFloorInfo, which parses the
            // listing's floor text.
            FloorInfo FloorModel = Common.GetFloorInfo(resInfo.Floor);
            string strdata = "";
            string BedRoomNum = GetHouseType(resInfo);
            string AreaID = GetAddressID(resInfo);
            string SuiteID = GetHouseSuiteType(resInfo);
            string memo = resInfo.Memo;
            // Only "出租" builds the rent form; every other type builds the sale form. FinePublish
            // posts "出售" to the sale page and all else to the rent page, and uses this same
            // string.
            if (resInfo.PublishType == "出租")
            {
                // The rent form gets fixed choices: whole rent, per month, one year, quarterly
                // payment, move in any time, no sex limit. '&' in the facility texts becomes a
                // full-width comma, so '&'-separated items reach the site as comma-separated text.
                // Price and size are appended without encoding.
                strdata = WebParameter
                    + "tbtitle=" + HttpUtility.UrlEncode(resInfo.Title, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbaddress=" + HttpUtility.UrlEncode(resInfo.DetialAddress, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&nid=&name=&address=&rbrenttype=" + HttpUtility.UrlEncode("整租", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbleixing=" + HttpUtility.UrlEncode(SuiteID, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbquartername=" + HttpUtility.UrlEncode(resInfo.VillageName, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&ddlRegion=" + AreaID + "&ddlArea=1"
                    + "&tbprice=" + resInfo.Price
                    + "&ddlrentunit=" + HttpUtility.UrlEncode("/月", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbshortrent=" + HttpUtility.UrlEncode("一年", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbpaytype=" + HttpUtility.UrlEncode("季付", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbsize=" + resInfo.BuildingArea + "&rbhuxing=" + HttpUtility.UrlEncode(BedRoomNum, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbhasleft=true&tbfloor=" + FloorModel.CurrentFloor
                    + "&tbtopfloors=" + FloorModel.TotalFloor
                    + "&tbruzhu=" + HttpUtility.UrlEncode("随时", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbsex=" + HttpUtility.UrlEncode("男女不限", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbzhuangxiu=" + HttpUtility.UrlEncode(resInfo.DecorateDegree, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbjianju=" + HttpUtility.UrlEncode(resInfo.Infrastructure.Replace("&", "，") + resInfo.HouseEquipment.Replace("&", "，") , System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbjiaotong=" + HttpUtility.UrlEncode(resInfo.SurroundingEquipment.Replace("&", "，"), System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbavai=30" + "&fck=" + HttpUtility.UrlEncode(memo, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&File1=&File2=&File3=&File4=&File5=&File6=&btnOK=" + HttpUtility.UrlEncode("提交（请勿重复提交）", System.Text.Encoding.GetEncoding(m_encoding));
            }
            else
            {
                // The sale form sends "0" for nid, name and address, ticks both payment-type boxes
                // and sends "不详" for rbfcz. The submit label here differs from the rent form's.
                strdata = WebParameter
                    + "tbtitle=" + HttpUtility.UrlEncode(resInfo.Title, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbaddress=" + HttpUtility.UrlEncode(resInfo.DetialAddress, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&nid=0&name=0&address=0&rbleixing=" + HttpUtility.UrlEncode(SuiteID, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&tbquartername=" + HttpUtility.UrlEncode(resInfo.VillageName, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&ddlRegion=" + AreaID + "&ddlArea=1"
                    + "&tbprice=" + resInfo.Price
                    + "&tbsize=" + resInfo.BuildingArea
                    + "&tbfloor=" + FloorModel.CurrentFloor
                    + "&tbtopfloors=" + FloorModel.TotalFloor + "&rbhuxing=" + HttpUtility.UrlEncode(BedRoomNum, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbhasleft=true"
                    + "&tbhouseage=" + (resInfo.BuildingTime.Length < 4 ? "2000" : resInfo.BuildingTime)
                    + "&cbpaytype$0=on&cbpaytype$1=on"
                    + "&rbfcz=" + HttpUtility.UrlEncode("不详", System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbfangwei=" + HttpUtility.UrlEncode(resInfo.Orientations, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbzhuangxiu=" + HttpUtility.UrlEncode(resInfo.DecorateDegree, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&rbavai=30" + "&fck=" + HttpUtility.UrlEncode(memo, System.Text.Encoding.GetEncoding(m_encoding))
                    + "&File1=&File2=&File3=&File4=&File5=&File6=&btnOK=" + HttpUtility.UrlEncode("提交", System.Text.Encoding.GetEncoding(m_encoding));
            }
            return strdata;
        }

        /// <summary>
        /// Passes null events to VerifyLogin, and goes on only on an exact "成功".
        /// </summary>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            if (VerifyLogin(userName, passWord, null) == "成功")
            {
                // The rent list and the sale list are each refreshed in the same way.
                string[] urlArr = new string[] { "http://www.qzfangchan.com/MyRents.aspx", "http://www.qzfangchan.com/MySells.aspx" };
                foreach (string url in urlArr)
                {
                    //通过每个列表-->选中全部-->刷新
                    string getcode = httphelper.GetDataFromUrl(url);
                    string WebParameter = GetWebParameter(getcode);
                    string strchecked = "";
                    // Captures each input whose id starts with dgUsers, up to the closing quote of
                    // that id. An id like "dgUsers_a_b" becomes the post pair "dgUsers$a$b=on",
                    // because ASP.NET client ids use '_' where the posted names use '$'.
                    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"(<input id=""dgUsers)([\w\W]*?)("")");
                    System.Text.RegularExpressions.MatchCollection mc = re.Matches(getcode);
                    foreach (System.Text.RegularExpressions.Match ma in mc)
                    {
                        string targetstr = ma.Value;
                        string itemid = Common.GetHtmlString(targetstr, "id=\"", "\"");
                        strchecked += "&" + itemid.Replace("_", "$") + "=on";
                    }
                    // Posts with the select-all box and every row box checked, then clicks the
                    // batch-refresh button. The responses are not inspected, so after a successful
                    // login the method always reports "刷新成功".
                    string postdatastr = WebParameter +
                        "Button1=" + HttpUtility.UrlEncode("批量刷新选中的房源", System.Text.Encoding.GetEncoding(m_encoding))
                        + "&chkSelectAll=on" + strchecked;
                    httphelper.PostDataToUrl(postdatastr, url);
                }
                return "刷新成功";
            }
            return "登录失败";
        }
        /// <summary>
        /// 网站登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            // The login page is fetched first because its __VIEWSTATE has to be posted back with
            // the credentials.
            httphelper.AllowAutoRedirect = true;
            string getcode = httphelper.GetDataFromUrl("http://www.qzfangchan.com/userlogin.aspx");
            string __VIEWSTATE = Common.GetHtmlString(getcode, "__VIEWSTATE\" value=\"", "\"");
            // The form carries two sets of account fields: the LoginUC1 pair gets fixed text,
            // while tbacc and tbpwd get the caller's credentials. The image-button coordinates are
            // fixed.
            string postString = "__VIEWSTATE={0}&LoginUC1$tbAcc={1}&LoginUC1$tbPwd={2}&tbacc={3}&tbpwd={4}&btnlogin.x=49&btnlogin.y=13";
            postString = String.Format(postString,
                System.Web.HttpUtility.UrlEncode(__VIEWSTATE, System.Text.Encoding.GetEncoding(m_encoding)),
                System.Web.HttpUtility.UrlEncode("用户名", System.Text.Encoding.GetEncoding(m_encoding)),
                System.Web.HttpUtility.UrlEncode("*****", System.Text.Encoding.GetEncoding(m_encoding)),
                System.Web.HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding(m_encoding)),
                System.Web.HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding(m_encoding)));
            getcode = httphelper.PostDataToUrl(postString, "http://www.qzfangchan.com/userlogin.aspx");
            // Success is recognised only by this text in the response; events is never used.
            if (getcode.Contains("登录成功"))
            {
                return "成功";
            }
            else
            {
                return "失败";
            }
        }

        /// <summary>
        /// 同步一个房源到多家网站
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseRes">房源列表</param>
        /// <param name="events"></param>
        /// <returns></returns>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            // Not implemented; returns a fixed message.
            return "未实现该接口";
        }
        /// <summary>
        /// 删除房源
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="housereslist"></param>
        /// <returns></returns>
        public string DeleteHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList)
        {
            // Deletion is not supported; returns a fixed message.
            return "泉州房产在线无法删除";
        }
        /// <summary>
        /// 登录管理中心
        /// </summary>
        /// <param name="web"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string LoginManageCenter(WebBrowser web, string userName,string passWord)
        {
            // Any exception from the login or the browser is returned as "失败：" plus its message.
            try
            {
                string retHtml = VerifyLogin(userName, passWord, null);
                if (retHtml == "成功")
                {
                    // Copies the session cookies into the system cookie store, so the WebBrowser
                    // opens the user centre already logged in.
                    System.Net.CookieCollection cks = Common.GetAllCookies(httphelper.HttpCookieContainer);
                    foreach (System.Net.Cookie ck in cks)
                    {
                        Common.InternetSetCookie(@"http://www.qzfangchan.com/", ck.Name, ck.Value);//设置cookie
                    }
                    web.Navigate(@"http://www.qzfangchan.com/UserCenter.aspx");
                    return "成功";
                }
                return "登录失败";
            }
            catch (Exception e)
            {
                return "失败：" + e.Message;
            }
        }

        /// <summary>
        /// 精细发布
        /// </summary>
        /// <param name="web"></param>
        /// <param name="Phone"></param>
        /// <param name="HouseRes"></param>
        /// <returns></returns>
        public string FinePublish(WebBrowser web,string UserName, string Phone, MELVITIA.HM.Contract.Publish.HouseResInfo HouseRes)
        {
            // An empty WebParameter leaves only the listing's own fields, because no hidden inputs
            // are needed to fill a form.
            string content = GetPostString(HouseRes, "");
            string postUrl = @"http://www.qzfangchan.com/AddRent.aspx";
            if (HouseRes.PublishType == "出售")
                postUrl = @"http://www.qzfangchan.com/AddSell.aspx";
            web.Navigate(postUrl);
            while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
            char[] delC = new char[] { '&' };
            // Each "name=value" pair is decoded with the same charset, and the name is looked up
            // as an element id. Only controls whose id equals the posted name get filled; pairs
            // with an empty name are skipped.
            string[] posts = content.Split(delC);
            foreach (string item in posts)
            {
                if (item == "")
                    continue;
                int index = item.IndexOf("=");
                string name = item.Substring(0, index);
                if (name == "") continue;
                string value = item.Substring(index + 1, item.Length - index - 1);
                value = System.Web.HttpUtility.UrlDecode(value, Encoding.GetEncoding(m_encoding));
                var control = web.Document.GetElementById(name);
                if (control != null)
                    control.SetAttribute("value", value);
            }
            // Returns an empty string; the form is filled but not submitted.
            return "";
        }
    }
}

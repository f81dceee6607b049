/*
 * Automates one property listing site through its web pages. It scrapes rent and sale listing
 * summaries into data tables, logs in with a user's account, posts rent or sale listings as
 * form-encoded requests, refreshes posted listings, and can fill the site's posting form inside a
 * WebBrowser control. Login, publishing, picture upload and refreshing all use the httphelper
 * field, so the session set up by VerifyLogin carries into later requests on the same instance.
 * The private publish methods need hcm loaded from the site's XML config first, which
 * PublishHouseRes and FinePublish do, and they report each outcome through m_events when one was
 * supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVITIA.Housing.Core.Interface;
using System.Windows.Forms;
using MELVITIA.HM.Contract.Publish;
using System.Text.RegularExpressions;
using MELVITIA.Housing.Core.Methods;
using System.Data;
using MELVITIA.Housing.Core.PropertiesClass;
using System.IO;
using System.Collections.Specialized;
using System.Web;
using System.Net;

namespace MELVITIA.Housing.Core.SiteOperation
{
    public class _LFW_Operation : IHouseOperation
    {
        /// <summary>
        /// Site settings for SITE_ID; ExtractHouseRes reads its CityStr to build the host names of
        /// the scraped listing pages.
        /// </summary>
        SiteProperties m_siteProperties;
        /// <summary>
        /// Maps local values such as area, house type, decoration, orientation and structure to the
        /// site's codes. It is null until PublishHouseRes or FinePublish loads it, so the private
        /// publish methods depend on one of those running first.
        /// </summary>
        HouseConfigManage hcm;
        private string SITE_ID = "LFW";
        /// <summary>
        /// Callback set by PublishHouseRes; publish results are reported only while it is non-null.
        /// </summary>
        private IHouseResEvent m_events;
        /// <summary>
        /// Shared HTTP client whose session, Referer and redirect setting pass from login to
        /// publishing, picture upload and refreshing.
        /// </summary>
        HttpHelper httphelper = new HttpHelper();
        /// <summary>
        /// Parallel to pzValue: the label at index i maps to the form key at the same index, so
        /// both arrays must keep the same length and order.
        /// </summary>
        string[] pzName = { "煤气", "电视", "宽带", "冰箱", "空调", "洗衣机", "热水器", "电话" };
        string[] pzValue = { "LNG", "TV", "Internet", "Refrigerators", "Air", "Washing", "Hotwater", "Tel" };
        public _LFW_Operation() 
        {
            // Loads the site settings at construction; ExtractHouseRes reports an error if they
            // come back null.
            if (m_siteProperties == null)
                m_siteProperties = Common.GetSiteProperties(SITE_ID);
        }

        #region 工具方法
        /// <summary>
        /// 获取几层几楼
        /// </summary>
        private static void GetFloor(HouseResInfo hri, out string InFloor, out string TotalFloor)
        {
            // Floor holds 'current&total'; e.g. '5&18' gives InFloor '5' and TotalFloor '18'.
            // Without '&', IndexOf returns -1 and Substring throws, which the callers' catch
            // blocks turn into a failure message.
            InFloor = hri.Floor.Substring(0, hri.Floor.IndexOf("&"));
            TotalFloor = hri.Floor.Substring(hri.Floor.IndexOf("&") + 1, hri.Floor.Length - hri.Floor.IndexOf("&") - 1);
        }

        /// <summary>
        /// Ticks every checkbox under the container whose label text appears in the resource's
        /// infrastructure, house equipment or surrounding equipment strings; nothing happens when
        /// no element has the container id.
        /// </summary>
        private void CheckBaseInfo(WebBrowser web,HouseResInfo HouseRes,string containerId)
        {
            HtmlElement container = web.Document.GetElementById(containerId);
            if (container != null)
            {
                HtmlElementCollection hlc = container.GetElementsByTagName("label");
                foreach (HtmlElement hl in hlc)
                {
                    // The test is a substring check, so a label whose text occurs inside a longer
                    // item name also matches.
                    if ((HouseRes.Infrastructure.Contains(hl.OuterText.Trim())) || (HouseRes.HouseEquipment.Contains(hl.OuterText.Trim())) || (HouseRes.SurroundingEquipment.Contains(hl.OuterText.Trim())))
                    {
                        // The label's target id is cut from its HTML, first between 'for=' and
                        // '>', then with the quoted delimiters if that gives nothing; labels with
                        // no target are skipped.
                        string equimentid=Common.GetHtmlString(hl.OuterHtml, "for=",">");
                        if (equimentid=="")
                            equimentid=Common.GetHtmlString(hl.OuterHtml, "for=\"", "\">");

                        if (equimentid=="")
                            continue;

                        web.Document.GetElementById(equimentid).SetAttribute("checked", "true");
                    }
                }
            }
        }

        /// <summary>
        /// 更新房源
        /// </summary>
        private bool Refresh(string code,string type)
        {
            try
            {
                // Finds each listing's refresh link on a list page; the lazy match stops at the
                // first 'type', so 'refresh.asp?id=123&type=1' yields id '123' once the prefix and
                // '&type' are removed.
                Regex re = new Regex("refresh.asp\\?id=[\\S]*?type");
                MatchCollection mc = re.Matches(code);
                if (mc.Count > 0)
                {
                    foreach (Match m in mc)
                    {
                        string id = m.Value.Replace("refresh.asp?id=", "").Replace("&type", "");
                        string msg=httphelper.GetDataFromUrl("http://my.letfind.com.cn/house/refresh.asp?id=" + id + "&type=" + type + "&pa=0");
                        // Unescaping turns escape sequences in the reply into plain characters
                        // before the text search.
                        msg=Regex.Unescape(msg);
                        // The site's update-terminated message means the refresh quota is spent;
                        // the loop ends at once and the remaining listings are not refreshed.
                        if (msg.Contains("更新终止"))
                        {
                            return false;
                        }
                    }
                }
                // A page with no refresh links also counts as success; any exception yields false,
                // which RefreshHouseRes reports the same way as a full quota.
                return true;
            }
            catch { return false; }
        }

        private string GetPz(HouseResInfo res)
        {
            // Builds the appliance part of the post body: each known label found in the
            // infrastructure plus house equipment text adds '&<key>=1'. E.g. text containing 宽带
            // and 空调 gives '&Internet=1&Air=1' in pzName order; no match gives an empty string.
            string result = "";
            string allpz = res.Infrastructure + res.HouseEquipment ;
            for (int i = 0; i < pzName.Length; i++)
            {
                string pzname = pzName[i];
                if (allpz.Contains(pzname))
                {
                    result += "&" + pzValue[i] + "=1";
                }
            }
            return result;
        }

        private string PubPic(HouseResInfo hri)
        {
            // Picture paths are resolved against the executable's folder, and missing files are
            // skipped without notice.
            string exepath = Path.GetDirectoryName(Application.ExecutablePath);
            string piclist = "";
            foreach (HouseResPic pic in hri.HousePic)
            {
                string picpath = Path.Combine(exepath, pic.PicUrl);
                if (File.Exists(picpath) == false)
                    continue;

                NameValueCollection collection = new NameValueCollection();
                collection.Add("Filename", pic.PicUrl);
                collection.Add("fileext", "*.jpg;*.jpeg;*.gif;*.png;*.bmp");
                collection.Add("folder", "/my/house/");
                // Uploads as multipart with GB2312 encoding and the shared cookie container, so it
                // runs under the logged-in session; the stored path is read from the reply's file
                // field and added as '&UploadFiles=<path>'.
                string uploadReply = Upload.PostFile(new Uri("http://upload.letfind.com.cn/extend/upload.asp?from=uploadify&type=Image&path=House"),
                    collection, picpath, "application/octet-stream", "Filedata", httphelper.HttpCookieContainer, null, Encoding.GetEncoding("gb2312"));
                piclist += "&UploadFiles=" + Common.GetHtmlString(uploadReply, "file\":\"", "\"");
            }
            // Removes backslashes from the collected paths, such as escaped slashes in the
            // JSON-like upload reply.
            piclist = piclist.Replace("\\", "");

            return piclist;
        }

        /// <summary>
        /// 发布租房房源
        /// </summary>
        private string PublishRentHouseRes(string PublishRentUrl, HouseResInfo hri)
        {
            // Stays a failure text unless the reply holds the site's success message; otherwise
            // the reply's alert text, or an exception message, is appended after a comma.
            string result = "发布失败";
            try
            {
                string area = hcm.GetValueByName("地区", hri.AreaAddress);
                string type = hcm.GetValueByName("房源类型", hri.SuiteType);
                string fix = hcm.GetValueByName("装修", hri.DecorateDegree);
                // A house type with no mapped code falls back to code 4.
                type = type.Equals("") ? "4" : type;

                string lay, Alllay;
                GetFloor(hri, out lay, out Alllay);


                string face = hcm.GetValueByName("朝向", hri.Orientations);
                string struct1 = hcm.GetValueByName("房屋结构", hri.BuildingStructure);

                // A build year that is missing or shorter than four characters becomes 1900; e.g.
                // '98' becomes '1900' while '2005' is kept.
                string time = hri.BuildingTime.Equals("") ? "1900" : hri.BuildingTime;
                if (time.Length < 4)
                {
                    time = "1900";
                }
                // The posted price comes from Common.SetPrice, unlike FinePublish, which types
                // HouseRes.Price as is.
                int perice = Common.SetPrice(hri);
                string piclist = PubPic(hri);

                string pzlist = GetPz(hri);

                // The appliance flags, upload fields and '&Upload_Nums=' followed by the picture
                // count go after the 37 numbered fields, so String.Format fills only {0} to {36}.
                string postFormat = String.Concat("l_name={0}&Name={1}&BuildID={2}&Build={3}&Area={4}&Address={5}&Pos_x={6}&Pos_y={7}&Use={8}&Room={9}&Hall={10}&Washroom={11}&Kitchen={12}&Veranda={13}&Acreage={14}&OtherAcreage={15}&Last={16}&Circs={17}&Price={18}&Pay={19}&Contact={20}&Note={21}&Lay={22}&AllLay={23}&Face={24}&Struct={25}&Time={26}&Bus={27}&Arrow={28}&InsideID={29}&DelImages={30}&DelImageIDs={31}&fp={32}&type={33}&id={34}&={35}&Fix={36}",
                    pzlist, piclist, "&Upload_Nums=", hri.HousePic.Count);
                // Free text is URL-encoded as GB2312, while config codes and numbers go in raw,
                // and memo line breaks become <br/>. Fixed values for the rent form: Kitchen 1,
                // Veranda 1, Last 2, Pay 5, fp 1, type 1, id 0.
                string postdata = String.Format(postFormat,
               HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("gb2312")),
               HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("gb2312")),
               "", HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("gb2312")), area,
               HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("gb2312")), "", "", type, hri.BedRoomNum, hri.LivingRoomNum, hri.BathRoomNum, "1", "1", hri.BuildingArea,"",
               "2", "", perice.ToString(), "5", hri.UserInfo.Phone, HttpUtility.UrlEncode(hri.Memo.Replace("\r\n", "<br/>"), Encoding.GetEncoding("gb2312")), lay,
               Alllay, face, struct1, time, "", "", "", "", "", "1", "1", "0",
               HttpUtility.UrlEncode("发布房源", Encoding.GetEncoding("gb2312")), fix);
                // The Referer is the rent posting form, matching type 1 in the body.
                httphelper.Referer = "http://my.letfind.com.cn/house/post.asp?type=1";
                string code = httphelper.PostDataToUrl(postdata, PublishRentUrl);
                code = Regex.Unescape(code);
                if (code.Contains("添加房源成功"))
                {
                    result = "发布成功";
                }
                else
                    result += "," + Common.GetHtmlString(code, "alert('", "'");

                // The result is reported even when it is a failure, but an exception earlier in
                // the block skips the report.
                if (m_events != null)
                {
                    PublishSiteInfo pubresult = new PublishSiteInfo();
                    pubresult.PublishResult = result;
                    pubresult.PublishedUrl = "http://my.letfind.com.cn/house/list.asp?type=1";
                    pubresult.SiteId = SITE_ID;
                    m_events.InsertPublishSucceed(hri.ID, pubresult);
                }
            }
            catch (Exception ex) { result += "," + ex.Message; }
            return result;
        }

        /// <summary>
        /// 发布二手房房源
        /// </summary>
        private string PublishSoldHouseRes(string PublishSoldUrl, HouseResInfo hri)
        {
            // Same steps as PublishRentHouseRes; only the fixed values Last 1, Pay 2 and type 3,
            // the Referer and the reported list URL switch to the sale section.
            string result = "发布失败";
            try
            {
                string area = hcm.GetValueByName("地区", hri.AreaAddress);
                string type = hcm.GetValueByName("房源类型", hri.SuiteType);
                string fix = hcm.GetValueByName("装修", hri.DecorateDegree);
                type = type.Equals("") ? "4" : type;

                string lay, Alllay;
                GetFloor(hri, out lay, out Alllay);


                string face = hcm.GetValueByName("朝向", hri.Orientations);
                string struct1 = hcm.GetValueByName("房屋结构", hri.BuildingStructure);

                string time = hri.BuildingTime.Equals("") ? "1900" : hri.BuildingTime;
                if (time.Length < 4)
                {
                    time = "1900";
                }
                int perice = Common.SetPrice(hri);
                string piclist = PubPic(hri);

                string pzlist = GetPz(hri);

                string postFormat = String.Concat("l_name={0}&Name={1}&BuildID={2}&Build={3}&Area={4}&Address={5}&Pos_x={6}&Pos_y={7}&Use={8}&Room={9}&Hall={10}&Washroom={11}&Kitchen={12}&Veranda={13}&Acreage={14}&OtherAcreage={15}&Last={16}&Circs={17}&Price={18}&Pay={19}&Contact={20}&Note={21}&Lay={22}&AllLay={23}&Face={24}&Struct={25}&Time={26}&Bus={27}&Arrow={28}&InsideID={29}&DelImages={30}&DelImageIDs={31}&fp={32}&type={33}&id={34}&={35}&Fix={36}",
                    pzlist, piclist, "&Upload_Nums=", hri.HousePic.Count);
                string postdata = String.Format(postFormat, HttpUtility.UrlEncode(hri.UserInfo.UserName, Encoding.GetEncoding("gb2312")),
               HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("gb2312")),
               "", HttpUtility.UrlEncode(hri.VillageName, Encoding.GetEncoding("gb2312")), area,
               HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("gb2312")), "", "", type, hri.BedRoomNum, hri.LivingRoomNum, hri.BathRoomNum, "1", "1", hri.BuildingArea, "",
               "1", "", perice.ToString(), "2", hri.UserInfo.Phone, HttpUtility.UrlEncode(hri.Memo.Replace("\r\n", "<br/>"), Encoding.GetEncoding("gb2312")), lay,
               Alllay, face, struct1, time, "", "", "", "", "", "1", "3", "0",
               HttpUtility.UrlEncode("发布房源", Encoding.GetEncoding("gb2312")), fix);
                httphelper.Referer = "http://my.letfind.com.cn/house/post.asp?type=3";
                string code = httphelper.PostDataToUrl(postdata, PublishSoldUrl);
                code = Regex.Unescape(code);
                if (code.Contains("添加房源成功"))
                {
                    result = "发布成功";
                }
                else
                    result += "," + Common.GetHtmlString(code, "alert('", "'");

                if (m_events != null)
                {
                    PublishSiteInfo pubresult = new PublishSiteInfo();
                    pubresult.PublishResult = result;
                    pubresult.PublishedUrl = "http://my.letfind.com.cn/house/list.asp?type=3";
                    pubresult.SiteId = SITE_ID;
                    m_events.InsertPublishSucceed(hri.ID, pubresult);
                }
            }
            catch (Exception ex) { result += "," + ex.Message; }
            return result;
        }
        #endregion

        #region IHouseOperation 成员 接口

        /// <summary>
        /// 提取房源
        /// </summary>
        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            // Scrapes the city's rent summary page and then its sale page, each in its own try
            // block whose errors are swallowed, so a failure on one page does not stop the other.
            // Returns an empty string on success or when the stop flag is set.
            try
            {
                // Without a city prefix the host names cannot be built; the exception goes to the
                // outer catch, which logs it and returns a failure text.
                if (m_siteProperties == null || m_siteProperties.CityStr == null)
                    throw new Exception("获取城市标识值为空");

                HttpHelper hh= new HttpHelper();
                string url = "";
                string html = "";
                try
                {
                    if (ExtractApplication.Stop) return "";
                    url = string.Format("http://{0}rent.letfind.com.cn/fy3.html", m_siteProperties.CityStr);
                    html = hh.GetDataFromUrl(url);
                    // Each match is one listing block, from the details link's title attribute to
                    // the closing </li>.
                    string reg = @"(title=""点击查看详情"")([\w\W]*?)(</li>)";
                    Regex re = new Regex(reg, RegexOptions.IgnoreCase);
                    MatchCollection mc = re.Matches(html);

                    string type = "出租";
                    // The rent page has the room count after the 'prop_detail_qt_prop_1' element
                    // and the sale page after '<p>', so each call passes its own prefix.
                    GetRes(dt, sourceDt, mc, type, string.Format("http://{0}rent.letfind.com.cn", m_siteProperties.CityStr), "id=\"prop_detail_qt_prop_1\">");
                }
                catch { }

                try
                {
                    if (ExtractApplication.Stop) return "";
                    url = string.Format("http://{0}sale.letfind.com.cn/fy3.html", m_siteProperties.CityStr);
                    html = hh.GetDataFromUrl(url);
                    string reg = @"(title=""点击查看详情"")([\w\W]*?)(</li>)";
                    Regex re = new Regex(reg, RegexOptions.IgnoreCase);
                    MatchCollection mc = re.Matches(html);

                    string type = "出售";
                    GetRes(dt, sourceDt, mc, type, string.Format("http://{0}sale.letfind.com.cn", m_siteProperties.CityStr), "<p>");
                }
                catch { }
                return "";
                
            }
            catch (Exception err)
            {
                Common.WriteLocalLog("采集房源(猎房网)", err.Message + "，详情：" + err.StackTrace);
                return "失败：" + err.Message;
            }
        }

        private void GetRes(DataTable dt, DataTable soudt, MatchCollection matchs, string ResType,string Link,string roomNumPrefix)
        {
            try
            {
                // Turns each matched block into a row via Common.AddSourceDataTable, walking from
                // the last match to the first and checking the stop flag before each one.
                for (int i = matchs.Count - 1; i >= 0; i--)
                {
                    if (ExtractApplication.Stop) return;
                    Match m = matchs[i];
                    string allstr = m.Value;
                    // Blocks flagged by Common.IsIllegality are skipped.
                    if (Common.IsIllegality(allstr))
                        continue;

                    string url = Link + Common.GetHtmlString(allstr, "href=\"", "\"");
                    lock (soudt)
                    {
                        // Skips listings whose absolute URL is already in soudt; single quotes are
                        // doubled for the Select filter, e.g. a'b becomes a''b, and the lock
                        // covers this lookup on the shared table.
                        if (soudt.Select("ResUrl='" + url.Replace("'", "''") + "'").Length > 0)
                            continue;
                    }
                    string title = Common.GetHtmlString(allstr, "a target=\"_blank\" title=\"", "\"");
                    string address = Common.GetHtmlString(allstr, "<address>", "</address>").Replace("\r\n", "").Replace("\t", "");
                    string price = Common.GetHtmlString(allstr, "class=\"price\"><strong>", "</strong>");
                    // The room number is the text from the page-specific prefix up to the next
                    // space.
                    string roomnum = Common.GetHtmlString(allstr, roomNumPrefix, " ");
                    string balcony = Common.GetHtmlString(allstr, "阳台 ", "</p>");
                    Common c = new Common();
                    c.AddSourceDataTable(soudt, dt, ResType, url, title, address, Common.GetPrice(price), roomnum, balcony, "猎房网");
                }
            }
            catch (Exception err)
            {
                // An error stops the rest of this page's blocks and is only logged.
                Common.WriteLocalLog("采集房源(猎房网)", err.Message + "，详情：" + err.StackTrace);
            }
        }

        /// <summary>
        ///  根据链接判断是否中介的电话
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            // Uses its own HttpHelper, so no login session is involved; the phone number inside
            // the page's h_tel element is handed to Common.IsAgencyPhone.
            HttpHelper httphelper = new HttpHelper();
            string html = httphelper.GetDataFromUrl(Url);
            string phone = Common.GetHtmlString(html, "<b class=\"h_tel\">", "</b>");

            return Common.IsAgencyPhone(phone);
        }

        /// <summary>
        /// 发布房源
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            string result = "";
            // Stored so the private publish methods can report each listing's result.
            m_events = events;

            try
            {
                // Loaded before any post because both private publish methods look codes up in
                // hcm.
                hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "LFW_Config.xml"));

                //验证登录
                string LoginResult = VerifyLogin(userName, passWord,events);
                if (LoginResult.Equals("成功"))
                {
                    #region 发布数据
                    // Loads the posting form page once after login, before any listing is posted.
                    httphelper.GetDataFromUrl("http://my.letfind.com.cn/house/post.asp?type=3");
                    string soldpostUrl = "http://my.letfind.com.cn/house/save.asp?pt=6";
                    string rentpostUrl = "http://my.letfind.com.cn/house/save.asp?pt=6";
                    // Any listing whose PublishType is not 出售 is posted as a rental; each outcome
                    // is appended as the title, the result in brackets, '&' and a line break.
                    foreach (HouseResInfo hri in houseResList)
                    {
                        if (hri.PublishType.Equals("出售"))
                        {
                            result += hri.Title + "，发布结果：【" + PublishSoldHouseRes(soldpostUrl, hri) + "】&\r\n";
                        }
                        else
                        {
                            result += hri.Title + "，发布结果：【" + PublishRentHouseRes(rentpostUrl, hri) + "】&\r\n";
                        }
                    }
                   #endregion
                }
                else
                    result = LoginResult;
            }
            catch (Exception err)
            {
                // Only errors from config loading, login or the loop itself reach here, since each
                // publish method catches its own.
                return "失败" + err.Message;
            }
            return result;
        }

        /// <summary>
        /// 刷新房源
        /// </summary>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            try
            {
                // The rental list is refreshed first and the sale list only if every rental
                // refresh went through; a false at either stage gives the quota-full message.
                bool refreshed = false;
                string LoginResult = VerifyLogin(userName, passWord, events);
                if (LoginResult.Equals("成功"))
                {
                    string listPage = httphelper.GetDataFromUrl("http://my.letfind.com.cn/house/list.asp?type=1");
                    refreshed = Refresh(listPage,"1");
                    if (refreshed == true)
                    {
                        listPage = httphelper.GetDataFromUrl("http://my.letfind.com.cn/house/list.asp?type=3");
                        refreshed = Refresh(listPage,"3");
                    }
                }
                else
                    return LoginResult;
                if (refreshed == true)
                {
                    return "刷新成功";
                }
                else
                    return "失败，刷新条数已满";
            }
            catch (Exception err)
            {
                return "失败，" + err.Message;
            }
        }

        /// <summary>
        /// 验证网站用户名和密码是否正确
        /// </summary>
        /// <returns>成功，失败</returns>
        public string VerifyLogin(string userName, string passWord,IHouseResEvent events)
        {
            // Redirects stay enabled for every later request on this shared helper.
            httphelper.AllowAutoRedirect = true;
            string loginPage = httphelper.GetDataFromUrl("http://www.letfind.com.cn/user/login.asp?");
            // The auto-login checkbox value from the login page is sent back as CookieTime.
            string AutoLogin = Common.GetHtmlString(loginPage, "<input type=\"checkbox\" value=\"", "\"");

            httphelper.Referer = "http://www.letfind.com.cn/user/login.asp";
            string poststr = "Action={0}&Account={1}&Password={2}&CookieTime={3}";
            string postdata = String.Format(poststr, HttpUtility.UrlEncode("Login", Encoding.GetEncoding("gb2312")),
                HttpUtility.UrlEncode(userName, Encoding.GetEncoding("gb2312")),
                HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("gb2312")), AutoLogin);

            string code = httphelper.PostDataToUrl(postdata, "http://user.letfind.com.cn/login.asp?url=http%3A%2F%2Fmy%2Eletfind%2Ecom%2Ecn%2FIndex%2Easp");
            // Only the site's wrong-account-or-password text counts as a failure; any other reply
            // is treated as a successful login.
            if (code.Contains("账号或密码错误"))
            {
                return "失败，账号或密码错误";
            }
            else
            {
                // Each external script URL found in the reply is requested with the same helper
                // before success is returned, and errors from those requests are ignored.
                Regex re = new Regex("<script type=\"text/javascript\" src=\"\\S*\"");
                MatchCollection mc = re.Matches(code);
                if (mc.Count > 0)
                {
                    foreach (Match m in mc)
                    {
                        string reurl = m.Value.Replace("<script type=\"text/javascript\" src=\"", "").Replace("\"", "");
                        try
                        {
                            httphelper.GetDataFromUrl(reurl);
                        }
                        catch { }
                    }
                }
                return "成功";
            }
        }

        /// <summary>
        /// 同步房源
        /// </summary>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            // Always returns a fixed not-supported text without sending any request.
            return "猎房网无法同步";
        }

        #endregion

        /// <summary>
        /// 删除房源
        /// </summary>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            // Always returns a fixed not-supported text without sending any request.
            return "猎房网无法删除";
        }

        /// <summary>
        /// 登录管理中心
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string LoginResult = VerifyLogin(userName, passWord, null);
                if (LoginResult == "成功")
                {
                    // After the HTTP login, every cookie in the helper's container is copied into
                    // the system cookie store for the member-center host, so the WebBrowser
                    // control opens that page signed in.
                    CookieCollection cookies = Common.GetAllCookies(httphelper.HttpCookieContainer);
                    foreach (Cookie ck in cookies)
                    {
                        Common.InternetSetCookie("http://my.letfind.com.cn", ck.Name, ck.Value);
                    }

                    web.Navigate("http://my.letfind.com.cn/");

                    return "成功";
                }
                else
                    return "登录失败";
            }
            catch (Exception err)
            {
                return "失败：" + err.Message;
            }
        }

        /// <summary>
        /// 第三方登录一个网站辅助发布房源
        /// </summary>
        /// <returns>成功或者失败</returns>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            // Fills the site's posting form in the given WebBrowser without submitting it; it
            // returns 成功 once all fields are set, or 失败 with the message when an element lookup or
            // mapping throws.
            try
            {
                #region 传值
                new Common().Waitting(1);
                // The config is loaded here too, since this path does not go through
                // PublishHouseRes.
                hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "LFW_Config.xml"));

                string area = hcm.GetValueByName("地区", HouseRes.AreaAddress);
                string type = hcm.GetValueByName("房源类型", HouseRes.SuiteType);
                type = type.Equals("") ? "4" : type;

                string fix = hcm.GetValueByName("装修", HouseRes.DecorateDegree);
                string lay, Alllay;
                GetFloor(HouseRes, out lay, out Alllay);

                string face = hcm.GetValueByName("朝向", HouseRes.Orientations);
                string struct1 = hcm.GetValueByName("房屋结构", HouseRes.BuildingStructure);

                string time = HouseRes.BuildingTime.Equals("") ? "1900" : HouseRes.BuildingTime;
                if (time.Length < 4)
                {
                    time = "1900";
                }

                // The raw price text is typed into the form, not the Common.SetPrice value used
                // when posting over HTTP.
                string perice = HouseRes.Price;

                // Sale listings open the type 3 form, everything else the type 1 rent form.
                if (HouseRes.PublishType == "出售")
                {
                    web.Navigate("http://my.letfind.com.cn/house/post.asp?type=3");
                }
                else
                {
                    web.Navigate("http://my.letfind.com.cn/house/post.asp?type=1");
                }

                // Pumps the message loop until the page reports Complete, so the form elements
                // exist before they are filled.
                while (web.ReadyState != WebBrowserReadyState.Complete)
                    Application.DoEvents();

                web.Document.GetElementById("Name").SetAttribute("value", HouseRes.Title);
                web.Document.GetElementById("Build").SetAttribute("value", HouseRes.VillageName);
                web.Document.GetElementById("Address").SetAttribute("value", HouseRes.DetialAddress);

                try
                {
                    // When no radio button has the mapped code, GetElementById returns null, the
                    // call throws, and the catch selects Area_1 instead.
                    web.Document.GetElementById("Area_" + area).SetAttribute("checked", "true");
                }
                catch
                {
                    web.Document.GetElementById("Area_" + "1").SetAttribute("checked", "true");
                }

                try
                {
                    // An unknown type code falls back to Use_4, the same default as the HTTP
                    // publish path.
                    web.Document.GetElementById("Use_" + type).SetAttribute("checked", "true");
                }
                catch
                {
                    web.Document.GetElementById("Use_" + "4").SetAttribute("checked", "true");
                }

                try
                {
                    // An unknown decoration code falls back to Fix_3.
                    web.Document.GetElementById("Fix_" + fix).SetAttribute("checked", "true");
                }
                catch
                {
                    web.Document.GetElementById("Fix_" + "3").SetAttribute("checked", "true");
                }

                web.Document.GetElementById("Room").SetAttribute("value", HouseRes.BedRoomNum);
                web.Document.GetElementById("Hall").SetAttribute("value", HouseRes.LivingRoomNum);
                web.Document.GetElementById("Washroom").SetAttribute("value", HouseRes.BathRoomNum);
                web.Document.GetElementById("Acreage").SetAttribute("value", HouseRes.BuildingArea);
                web.Document.GetElementById("Price").SetAttribute("value", perice);
                web.Document.GetElementById("Pay").SetAttribute("value", "5");
                // The contact field takes the Phone argument, not the phone stored on the
                // resource's user.
                web.Document.GetElementById("Contact").SetAttribute("value", Phone);
                // The memo keeps its own line breaks here, unlike the HTTP posts that turn them
                // into <br/>.
                web.Document.GetElementById("Note").SetAttribute("value", HouseRes.Memo);

                // Equipment checkboxes are looked up under the EquipmentItem container.
                CheckBaseInfo(web, HouseRes,"EquipmentItem");

                web.Document.GetElementById("Lay").SetAttribute("value", lay);
                web.Document.GetElementById("AllLay").SetAttribute("value", Alllay);
                web.Document.GetElementById("Face").SetAttribute("value", face);
                web.Document.GetElementById("Struct").SetAttribute("value", struct1);
                web.Document.GetElementById("Time").SetAttribute("value", time);
                #endregion

                return "成功";
            }
            catch (Exception err)
            {
                return "失败" + err.Message;
            }
        }
    }
}

/*
 * Publishes listings to a classifieds site through HTTP posts, collects new listings from its city
 * list pages into DataTables, and can fill the site's publish forms inside a WebBrowser control.
 * Login runs through this instance's BXWHttpHelper. A successful login stores that helper on
 * ExtractApplication.Instance, and the upload, form-token and post steps read it from there, so a
 * stored helper must exist before they run. PublishHouseRes uploads each listing's pictures, then
 * routes by SuiteType to PublishHouse or PublishFactoryOrShop. Both read hidden form values
 * through GetWebParameter and pass the reply to GetResult, which reports through m_events.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.PropertiesClass;

namespace MELVITIA.Housing.Core.SiteOperation
{
    public partial class _BXW_Operation : IHouseOperation
    {
        /// <summary>
        /// This instance's helper. VerifyLogin posts the login through it and then stores it
        /// app-wide. LoginManageCenter and GetSpzr use it directly.
        /// </summary>
        private BXWHttpHelper hh = new BXWHttpHelper();

        /// <summary>
        /// Built from BXW_Config.xml by PublishHouseRes and by FinePublish. PublishHouse and
        /// PublishFactoryOrShop read it to map district and business-area names to site codes, so
        /// one of those two must have run first.
        /// </summary>
        private HouseConfigManage hcm;

        /// <summary>
        /// Stamped on every PublishSiteInfo that GetResult reports.
        /// </summary>
        private string SITE_ID = "BX";
        //百姓网ID

        private string SourceSite = "百姓网";

        /// <summary>
        /// Set from the events argument at the start of PublishHouseRes. GetResult reports through
        /// it only when it is not null, while PublishHouse and PublishFactoryOrShop check their own
        /// events parameter instead.
        /// </summary>
        private IHouseResEvent m_events = null;
        //事件处理句柄

        private static SiteProperties m_siteproperties;
        //站点属性对象

        private FloorInfo m_floorinfo;
        //楼层信息

        private String[] AcquisitionType = new String[] { "zhengzu", "ershoufang", "shoufang", "shangpuchushou", "jingyingzhuanrang", 
            "changfang", "shangpu", "qiufang" };
        /// <summary>
        /// Parallel to AcquisitionType: entry i is the listing type recorded for rows collected
        /// from category i, so both arrays must keep the same length and order. Eight pairs are
        /// listed, but ExtractHouseRes has switch cases for five of them.
        /// </summary>
        private String[] AcquisitionTypeInfo = new String[] { "出租", "出售", "写字楼出售", "商铺出售", "商铺转让", "changfang","写字楼出租","qiufang"};
        /// <summary>
        /// 构造函数
        /// </summary>
        public _BXW_Operation()
        {
            //初始化变量
            if (m_siteproperties == null)
            {
                // The field is static, so only the first instance loads it, and every instance
                // then shares the same city setting.
                m_siteproperties = Common.GetSiteProperties(this.SITE_ID);
            }
        }

        /// <summary>
        /// 检查应用程序当前所使用HttpHelper是否登录
        /// </summary>
        /// <returns>成功/失败</returns>
        public bool SingleVerLogin()
        {
            // Tests only that some helper has been stored app-wide. No request is made.
            if (ExtractApplication.Instance._BxwHttpHelper == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 设置应用程序httpHelp
        /// </summary>
        /// <param name="hh"></param>
        private void SetHttpHelp(BXWHttpHelper hh)
        {
            // Stores this instance's helper, whose cookie container holds the login session, for
            // the shared publish steps to use.
            ExtractApplication.Instance._BxwHttpHelper = hh;
            ExtractApplication.Instance._BxwHttpHelper.HttpCookieContainer = hh.HttpCookieContainer;
        }


        #region 上传图片
        /// <summary>
        /// 返回上传图片的地址
        /// </summary>
        /// <param name="unloadUrl">接口地址</param>
        /// <param name="Appdir">应用程序基目录</param>
        /// <param name="resImglist">返回百姓网中图片地址的链接</param>
        /// <param name="houseRes">房源信息</param>
        private void UploadImage(string unloadUrl, string Appdir, List<string> resImglist, HouseResInfo houseRes)
        {
            // Uploads each listing picture that exists under Appdir and adds the address the site
            // returns to resImglist. Missing files and replies without an address are skipped
            // without notice, so resImglist can hold fewer entries than HousePic. Uploads use the
            // app-wide helper's cookie container, so a helper must already be stored.
            for (int i = 0; i < houseRes.HousePic.Count; i++)
            {
                HouseResPic housepic = houseRes.HousePic[i];
                //图片绝对地址
                string imgpath = Path.Combine(Appdir, housepic.PicUrl);
                if (!File.Exists(imgpath))
                {
                    continue;
                }
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("double_size", "");
                nvc.Add("PicPos", "1");
                //获取服务器连接;
                string htm = Upload.PostFile(new Uri(unloadUrl), nvc, imgpath, "image/pjpeg", "file", ExtractApplication.Instance._BxwHttpHelper.HttpCookieContainer, null, Encoding.GetEncoding("utf-8"));
                string pattern = "(http://)[\\S]*}";
                //正则表达式
                Regex r = new Regex(pattern);
                //取出百姓网中图片的地址
                Match m = r.Match(htm);
                // 匹配
               
                if (m.Success)
                {
                    string picHttpUrl = m.Value.Replace("\"}", "").Trim();
                    //成功时，取出百姓网中图片的地址
                    resImglist.Add(picHttpUrl);
                }
            }
        }
        #endregion

        #region 发布二手房
        /// <summary>
        /// 发布二手房
        /// </summary>
        /// <param name="houseRes">房源信息</param>
        /// <param name="imgList">房源图片url集合</param>
        /// <param name="isEdit">是否编辑</param>
        /// <returns></returns>
        private string PublishHouse(HouseResInfo houseRes, List<string> imgList, bool isEdit, IHouseResEvent events)
        {
            // Posts one home or office listing and returns GetResult's text. The category is
            // zhengzu for rentals, shangpu for rented office space, shoufang for office sales and
            // ershoufang for other sales. GetWebParameter then reads that category's form page for
            // the tokens and hidden fields. After the main fields, the body gets the equipment or
            // surrounding pairs, then the picture pairs, then the hidden-field pairs, in that
            // order.
            string strvUrl = "http://www.baixing.com/fabu/post/?city=" + m_siteproperties.CityStr.ToLower();

            string homeconfig = "";//房屋配置

            // Replaced by GetWebParameter's out value before it is used.
            string loadTimer = "5";
            string publish = "zhengzu";
            string wanted = "0";
            // FinePublish checks the same poster code, and its rental branch sets the same
            // category code.
            string postFaburen = "m33663";
            // The config lookups are put into the body without URL-encoding.
            string area2 = hcm.GetValueByName("区域", houseRes.AreaAddress);
            string area3 = hcm.GetValueByName("商圈", houseRes.RoadAddress);
            // Free-text values are URL-encoded as UTF-8. The room counts get their 室, 厅 and 卫
            // units before encoding, so 3 bedrooms are sent as the encoding of 3室.
            string address = System.Web.HttpUtility.UrlEncode(houseRes.DetialAddress, Encoding.GetEncoding("utf-8"));
            string dictypes = "m37617";
            string bedroomnum = System.Web.HttpUtility.UrlEncode(houseRes.BedRoomNum + "室", Encoding.GetEncoding("utf-8"));
            string livingroomnum = System.Web.HttpUtility.UrlEncode(houseRes.LivingRoomNum + "厅", Encoding.GetEncoding("utf-8"));
            string bathroomnum = System.Web.HttpUtility.UrlEncode(houseRes.BathRoomNum + "卫", Encoding.GetEncoding("utf-8"));
            string buildingarea = System.Web.HttpUtility.UrlEncode(houseRes.BuildingArea, Encoding.GetEncoding("utf-8"));
            string imageHTML = "";
            if (imgList != null)
            {
                foreach (string image in imgList)
                {
                    // Each uploaded picture becomes its own image[] pair; two pictures give two
                    // such pairs.
                    imageHTML += "&image[]=" + System.Web.HttpUtility.UrlEncode(image, Encoding.GetEncoding("utf-8"));
                }
            }
            string vprice = System.Web.HttpUtility.UrlEncode(houseRes.Price, Encoding.GetEncoding("utf-8"));
            string decorate = System.Web.HttpUtility.UrlEncode(houseRes.DecorateDegree, Encoding.GetEncoding("utf-8"));
            // The floor is stored as current&total, so a value of 5&18 is sent as 5/18.
            string vfloor = houseRes.Floor.Replace("&", "/");
            string TruenameUrl = System.Web.HttpUtility.UrlEncode(houseRes.UserInfo.UserName, Encoding.GetEncoding("utf-8"));
            // The phone is sent without encoding.
            string vphone = houseRes.UserInfo.Phone;
            string title = System.Web.HttpUtility.UrlEncode(houseRes.Title, Encoding.GetEncoding("utf-8"));
            string memo = System.Web.HttpUtility.UrlEncode(houseRes.Memo, Encoding.GetEncoding("utf-8"));

            // Rental equipment becomes 房屋配置[] pairs through substring tests on HouseEquipment. 可洗澡
            // is added for every rental, whatever the equipment text says.
            if (houseRes.PublishType == "出租")
            {
                if (houseRes.HouseEquipment.Contains("宽带"))
                {
                    homeconfig = homeconfig + "&" + System.Web.HttpUtility.UrlEncode("房屋配置[]", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode("可上网", Encoding.GetEncoding("utf-8"));
                }
                if (houseRes.HouseEquipment.Contains("厨房"))
                {
                    homeconfig = homeconfig + "&" + System.Web.HttpUtility.UrlEncode("房屋配置[]", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode("可做饭", Encoding.GetEncoding("utf-8"));
                }
                if (houseRes.HouseEquipment.Contains("空调"))
                {
                    homeconfig = homeconfig + "&" + System.Web.HttpUtility.UrlEncode("房屋配置[]", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode("空调房", Encoding.GetEncoding("utf-8"));
                }
                homeconfig = homeconfig + "&" + System.Web.HttpUtility.UrlEncode("房屋配置[]", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode("可洗澡", Encoding.GetEncoding("utf-8"));

                // A rented office changes only the category; the rental equipment pairs above are
                // still sent.
                if (houseRes.SuiteType == "写字楼")
                {
                    publish = "shangpu";
                }
            }
            else
            {
                if (houseRes.SuiteType == "写字楼")
                {
                    publish = "shoufang";
                }
                else
                {
                    publish = "ershoufang";
                }
                // Sales send each &-separated item of SurroundingEquipment as a 周边配套[] pair. An
                // empty text still yields one pair with an empty value.
                string[] webHousingInformation = houseRes.SurroundingEquipment.Split('&');
                foreach (string information in webHousingInformation)
                {
                    homeconfig = homeconfig + "&" + System.Web.HttpUtility.UrlEncode("周边配套[]", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode(information, Encoding.GetEncoding("utf-8"));
                }

                // Adds the 平米 unit unless the area already ends in 平米 or 平方, so 90 is sent as 90平米
                // and 90平方 is left as it is. The unit is added after the value was encoded.
                if (!houseRes.BuildingArea.EndsWith("平米") && !houseRes.BuildingArea.EndsWith("平方")) buildingarea += "平米";
            }

            string postToken, timestamp;
            string extendedParameters;
            // Fetched for each listing, because the token, timestamp and hidden fields come from
            // the form page for this exact category.
            GetWebParameter(publish, out postToken, out timestamp, out loadTimer, out extendedParameters);
            // The load-timer value read from the page is passed through the caller's events
            // object. Without an events object the listing is reported as failed and nothing is
            // posted, although its pictures were already uploaded.
            if (events != null)
            {
                loadTimer = events.GetLoadTimer(loadTimer);
            }
            else
            {
                return "发布失败";
            }
            string parameter = "";

            // The rental and sale bodies share most keys. Rentals send the area as 租用面积 with the
            // fixed 分类 code. Sales send it as 面积 and add the property type and a fixed
            // viewing-time value.
            if (houseRes.PublishType == "出租")
            {
                parameter = "loadTimer=" + loadTimer + "&category=" + publish + "&wanted=" + wanted + "&faburen=" + postFaburen + "&"
                    + System.Web.HttpUtility.UrlEncode("地区_area2", Encoding.GetEncoding("utf-8")) + "=" + area2 + "&"
                    + System.Web.HttpUtility.UrlEncode("地区_area3", Encoding.GetEncoding("utf-8")) + "=" + area3 + "&"
                    + System.Web.HttpUtility.UrlEncode("具体地点", Encoding.GetEncoding("utf-8")) + "=" + address + "&"
                    + System.Web.HttpUtility.UrlEncode("房型", Encoding.GetEncoding("utf-8")) + "=" + bedroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("房型厅", Encoding.GetEncoding("utf-8")) + "=" + livingroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("房型卫", Encoding.GetEncoding("utf-8")) + "=" + bathroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("分类", Encoding.GetEncoding("utf-8")) + "=" + dictypes + "&"
                    + System.Web.HttpUtility.UrlEncode("租用面积", Encoding.GetEncoding("utf-8")) + "=" + buildingarea + "&"
                    + System.Web.HttpUtility.UrlEncode("楼层", Encoding.GetEncoding("utf-8")) + "=" + vfloor + "&"
                    + System.Web.HttpUtility.UrlEncode("价格", Encoding.GetEncoding("utf-8")) + "=" + vprice + "&"
                    + System.Web.HttpUtility.UrlEncode("装修情况", Encoding.GetEncoding("utf-8")) + "=" + decorate + "&"
                    + System.Web.HttpUtility.UrlEncode("联系人", Encoding.GetEncoding("utf-8")) + "=" + TruenameUrl + "&"
                    + System.Web.HttpUtility.UrlEncode("title", Encoding.GetEncoding("utf-8")) + "=" + title + "&"
                    + System.Web.HttpUtility.UrlEncode("contact", Encoding.GetEncoding("utf-8")) + "=" + vphone + "&"
                    + System.Web.HttpUtility.UrlEncode("description", Encoding.GetEncoding("utf-8")) + "=" + memo
                    + "&postToken=" + postToken + "&timestamp=" + timestamp + "&src=header";
            }
            else
            {
                parameter = "loadTimer=" + loadTimer + "&category=" + publish + "&wanted=" + wanted + "&faburen=" + postFaburen + "&"
                    + System.Web.HttpUtility.UrlEncode("地区_area2", Encoding.GetEncoding("utf-8")) + "=" + area2 + "&"
                    + System.Web.HttpUtility.UrlEncode("地区_area3", Encoding.GetEncoding("utf-8")) + "=" + area3 + "&"
                    + System.Web.HttpUtility.UrlEncode("具体地点", Encoding.GetEncoding("utf-8")) + "=" + address + "&"
                    + System.Web.HttpUtility.UrlEncode("房型", Encoding.GetEncoding("utf-8")) + "=" + bedroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("房型厅", Encoding.GetEncoding("utf-8")) + "=" + livingroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("房型卫", Encoding.GetEncoding("utf-8")) + "=" + bathroomnum + "&"
                    + System.Web.HttpUtility.UrlEncode("面积", Encoding.GetEncoding("utf-8")) + "=" + buildingarea + "&"
                    + System.Web.HttpUtility.UrlEncode("楼层", Encoding.GetEncoding("utf-8")) + "=" + vfloor + "&"
                    + System.Web.HttpUtility.UrlEncode("价格", Encoding.GetEncoding("utf-8")) + "=" + vprice + "&"
                    + System.Web.HttpUtility.UrlEncode("装修情况", Encoding.GetEncoding("utf-8")) + "=" + decorate + "&"
                    + System.Web.HttpUtility.UrlEncode("联系人", Encoding.GetEncoding("utf-8")) + "=" + TruenameUrl + "&"
                    + System.Web.HttpUtility.UrlEncode("title", Encoding.GetEncoding("utf-8")) + "=" + title + "&"
                    + System.Web.HttpUtility.UrlEncode("contact", Encoding.GetEncoding("utf-8")) + "=" + vphone + "&"
                    + System.Web.HttpUtility.UrlEncode("description", Encoding.GetEncoding("utf-8")) + "=" + memo
                        + "&postToken=" + postToken + "&timestamp=" + timestamp + "&src=header&"
                    + System.Web.HttpUtility.UrlEncode("物业类型", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode(houseRes.BuildingProperties, Encoding.GetEncoding("utf-8")) + "&"
                    + System.Web.HttpUtility.UrlEncode("看房时间", Encoding.GetEncoding("utf-8")) + "=" + System.Web.HttpUtility.UrlEncode("电话预约", Encoding.GetEncoding("utf-8"));
            }

            // Each equipment pair already starts with &, so the pairs are appended directly.
            if (!string.IsNullOrEmpty(homeconfig)) parameter += homeconfig;

            if (!string.IsNullOrEmpty(imageHTML))
            {
                parameter = parameter + imageHTML;
            }

            // The hidden-field pairs go last. GetWebParameter has already dropped the four names
            // written explicitly above, so none of them is sent twice.
            parameter += extendedParameters;
            // Redirects are turned off for the post, so GetResult examines the post's own reply
            // for the postSuccess and adSave markers. A fixed page is fetched and Waitting(5)
            // pauses before the post is sent.
            ExtractApplication.Instance._BxwHttpHelper.Referer = "http://www.baixing.com/fabu/?src=header";
            ExtractApplication.Instance._BxwHttpHelper.AllowAutoRedirect = false;
            ExtractApplication.Instance._BxwHttpHelper.GetDataFromUrl("http://www.baixing.com/pages/uuFlash.php");
            new Common().Waitting(5);
            string result = ExtractApplication.Instance._BxwHttpHelper.PostDataToUrl(parameter, strvUrl);
            return GetResult(houseRes, result, isEdit);
        }

        /// <summary>
        /// Reads one category's publish form through the app-wide helper and returns its posting
        /// inputs. loadtime is rebuilt as the page's script assignment, so a page containing
        /// &lt;script&gt;___=abc; gives ___=abc;. timestamp and postToken come from their input
        /// tags and stay empty when they are not found. Every other hidden input becomes an
        /// unencoded &amp;name=value pair.
        /// </summary>
        private void GetWebParameter(string category, out string postToken, out string timestamp, out string loadtime, out string extendedParameters)
        {
            string strUrl = string.Format("http://www.baixing.com/fabu/?city=" + m_siteproperties.CityStr.ToLower() + "&category={0}", category);
            string strHtml = ExtractApplication.Instance._BxwHttpHelper.GetDataFromUrl(strUrl);

            string timestampPattern = "(name=\"timestamp\" value=\")[\\S]*\"";

            string loadtimer = Common.GetHtmlString(strHtml, "<script>___=", ";");

            loadtime = "___=" + loadtimer + ";";
            Regex timestampRegex = new Regex(timestampPattern);
            Match timestampMatch = timestampRegex.Match(strHtml);
            postToken = "";
            timestamp = "";
            if (timestampMatch.Success)
            {
                // The value is what remains of the match once the attribute prefix and the quotes
                // are removed.
                timestamp = timestampMatch.Value.Replace("name=\"timestamp\" value=\"", "").Replace("\"", "").Trim();
            }
            //extendedParameters 整合
            string postTokenPattern = "(name=\"postToken\" value=\")[\\S]*\"";
            Regex postTokenRegex = new Regex(postTokenPattern);
            Match postTokenMatch = postTokenRegex.Match(strHtml);
            if (postTokenMatch.Success)
            {
                postToken = postTokenMatch.Value.Replace("name=\"postToken\" value=\"", "").Replace("\"", "").Trim();
            }

            // The lookbehind captures what follows <input type="hidden" up to the next >, so only
            // tags written in exactly that form, with type first, are seen.
            Regex inputr = new Regex("(?<=<input type=\"hidden\")([\\w\\W]*?)(?=>)");
            MatchCollection inputmc = inputr.Matches(strHtml);
            extendedParameters = "";
            for (int i = 0; i < inputmc.Count; i++)
            {
                Match inputm = inputmc[i];
                string inputtag = inputm.Value;
                string inputname = Common.GetHtmlString(inputtag, "name=\"", "\"");
                // postToken, src, timestamp and category are skipped in any letter case, because
                // the publish methods write those keys themselves. Inputs without a name are
                // skipped too.
                if (inputname.ToUpper() == "POSTTOKEN" || inputname.ToUpper() == "SRC" || inputname.ToUpper() == "TIMESTAMP" || inputname.ToUpper() == "CATEGORY" || inputname == "")
                    continue;
                string inputvalue = Common.GetHtmlString(inputtag, "value=\"", "\"");

                // Names and values are added without encoding, exactly as they appear in the page.
                extendedParameters = extendedParameters + "&" + inputname + "=" + inputvalue;
            }
        }

        /// <summary>
        /// Turns the post reply into a result text and, unless isEdit is set, reports it through
        /// m_events with the published address and site ID. postSuccess=1 means success. adSave=1
        /// is a rejected save whose reason is fetched from a second page. The error label gives its
        /// text up to the next closing parenthesis. Any other reply is a plain failure. Failures
        /// are reported too.
        /// </summary>
        private string GetResult(HouseResInfo houseRes, string result, bool isEdit)
        {
            string strPublish = "";
            string strPublishedUrl = "";
            string WebPublishID = "";
            // The markers are tested in this order, so a reply containing both postSuccess=1 and
            // adSave=1 counts as a success.
            if (result.Contains("postSuccess=1"))
            {
                //URL: http://www.baixing.com/zhengzu/1318229855.html
                strPublish = "发布成功";
                // The address runs from the first link in the reply up to its question mark.
                strPublishedUrl = Common.GetHtmlString(result, "<a href=\"", "?");
                try
                {
                    // The ID is the text between the last slash and the last dot. If the address
                    // has no dot after its last slash, the length is negative, Substring throws,
                    // and the ID stays empty.
                    int pos = strPublishedUrl.LastIndexOf('/') + 1;
                    int length = (strPublishedUrl.LastIndexOf('.') - pos);
                    WebPublishID = strPublishedUrl.Substring(pos, length);
                }
                catch
                {
                    WebPublishID = "";
                }
            }
            else if (result.Contains("adSave=1"))
            {
                //百姓网帖子发布历史 错误信息： 只能添加有效信息 ( BA10803 ，您发重复帖了。感谢您对百姓网的支持。
                string strUrl = Common.GetHtmlOutText(result);

                // The text content of the reply is used as the address of the page that holds the
                // reason. Once that page is fetched, strPublish always carries the failure prefix,
                // so the default text below applies only when the address is empty.
                if (strUrl != "")
                {
                    string strHtml = ExtractApplication.Instance._BxwHttpHelper.GetDataFromUrl(strUrl);
                    string sMessage = Common.GetHtmlString(strHtml, "<p class=\"alert-description\">", "</p>");
                    // The reason paragraph is looked for with a quoted class attribute first, then
                    // with an unquoted one.
                    if (sMessage == "")
                        sMessage = Common.GetHtmlString(strHtml, "<p class=alert-description>", "</p>");
                    strPublish = "发布失败，" + Common.GetHtmlOutText(sMessage);
                }
                if (strPublish == "")
                    strPublish = "发布失败，该房源已经发布或超过该类目发帖限制";
                // For adSave replies, the reported address is the account's postings list rather
                // than a single listing.
                strPublishedUrl = "http://www.baixing.com/wo/postings/";
            }
            else if (result.Contains("错误信息："))
            {
                strPublish = "发布失败," + Common.GetHtmlString(result, "错误信息：", ")");
            }
            else
            {
                strPublish = "发布失败";
            }

            // Edits skip reporting, so only new posts create a record.
            if (!isEdit)
                if (m_events != null)
                {
                    PublishSiteInfo s = new PublishSiteInfo();
                    s.PublishResult = strPublish;
                    s.PublishedUrl = strPublishedUrl;
                    s.SiteId = SITE_ID;
                    s.WebPublishID = WebPublishID;
                    m_events.InsertPublishSucceed(houseRes.ID, s);
                }
            return strPublish;
        }

        #endregion


        #region 发布店面/写字楼/商铺/厂房

        /// <summary>
        /// Posts one shop, factory, parking, warehouse or land listing. The category is changfang
        /// unless isShop is set; then a sale uses shangpuchushou and a rental uses
        /// jingyingzhuanrang. Unlike PublishHouse, it sends the raw SuiteType as 类型, adds 元 to the
        /// price, and sends houseRes.Units as the price unit.
        /// </summary>
        private string PublishFactoryOrShop(HouseResInfo houseRes, List<string> imgList, bool isShop, bool isEdit, IHouseResEvent events)
        {
            string strvUrl = "http://www.baixing.com/fabu/post/?city=" + m_siteproperties.CityStr.ToLower();
            string suitetype = houseRes.SuiteType;
            string loadTimer = "10";
            string publish = "changfang";
            string wanted = "0";
            string postFaburen = "m33663";
            string area2 = hcm.GetValueByName("区域", houseRes.AreaAddress);
            string area3 = hcm.GetValueByName("商圈", houseRes.RoadAddress);
            string address = System.Web.HttpUtility.UrlEncode(houseRes.DetialAddress, Encoding.GetEncoding("utf-8"));
            string vbuildingarea = System.Web.HttpUtility.UrlEncode(houseRes.BuildingArea, Encoding.GetEncoding("utf-8"));

            string imageHTML = "";
            if (imgList != null)
            {
                foreach (string image in imgList)
                {
                    imageHTML += "&image[]=" + System.Web.HttpUtility.UrlEncode(image, Encoding.GetEncoding("utf-8"));
                }
            }
            // The currency is added before encoding, so a price of 3000 goes in as the encoding of
            // 3000元.
            string vprice = System.Web.HttpUtility.UrlEncode(houseRes.Price + "元", Encoding.GetEncoding("utf-8"));
            string TruenameUrl = System.Web.HttpUtility.UrlEncode(houseRes.UserInfo.UserName, Encoding.GetEncoding("utf-8"));
            string vphone = houseRes.UserInfo.Phone;
            string title = System.Web.HttpUtility.UrlEncode(houseRes.Title, Encoding.GetEncoding("utf-8"));
            string memo = System.Web.HttpUtility.UrlEncode(houseRes.Memo, Encoding.GetEncoding("utf-8"));

            // Non-shop types keep changfang for both rent and sale.
            if (houseRes.PublishType == "出售" && isShop)
                publish = "shangpuchushou";
            else if (houseRes.PublishType == "出租" && isShop)
                publish = "jingyingzhuanrang";
            string postToken, timestamp;
            string extendedParameters;
            // The initial value 10 in loadTimer is replaced here. As in PublishHouse, a missing
            // events object means no post and a failure text.
            GetWebParameter(publish, out postToken, out timestamp, out loadTimer, out extendedParameters);
            if (events != null)
            {
                loadTimer = events.GetLoadTimer(loadTimer);
            }
            else
            {
                return "发布失败";
            }
            // One body serves both publish types. 类型 carries SuiteType unencoded, and 类型其他 is sent
            // empty.
            string parameter = "loadTimer=" + loadTimer + "&category=" + publish + "&wanted=" + wanted + "&faburen=" + postFaburen + "&"
                + System.Web.HttpUtility.UrlEncode("地区_area2", Encoding.GetEncoding("utf-8")) + "=" + area2 + "&"
                + System.Web.HttpUtility.UrlEncode("地区_area3", Encoding.GetEncoding("utf-8")) + "=" + area3 + "&"
                + System.Web.HttpUtility.UrlEncode("具体地点", Encoding.GetEncoding("utf-8")) + "=" + address + "&"
                + System.Web.HttpUtility.UrlEncode("类型", Encoding.GetEncoding("utf-8")) + "=" + suitetype + "&"
                + System.Web.HttpUtility.UrlEncode("类型其他", Encoding.GetEncoding("utf-8")) + "=&"
                + System.Web.HttpUtility.UrlEncode("面积", Encoding.GetEncoding("utf-8")) + "=" + vbuildingarea + "&"
                + System.Web.HttpUtility.UrlEncode("价格", Encoding.GetEncoding("utf-8")) + "=" + vprice + "&"
                + System.Web.HttpUtility.UrlEncode("价格单位", Encoding.GetEncoding("utf-8")) + "=" + houseRes.Units + "&"
                + System.Web.HttpUtility.UrlEncode("联系人", Encoding.GetEncoding("utf-8")) + "=" + TruenameUrl + "&"
                + System.Web.HttpUtility.UrlEncode("title", Encoding.GetEncoding("utf-8")) + "=" + title + "&"
                + System.Web.HttpUtility.UrlEncode("contact", Encoding.GetEncoding("utf-8")) + "=" + vphone + "&"
                + System.Web.HttpUtility.UrlEncode("description", Encoding.GetEncoding("utf-8")) + "=" + memo + "&postToken=" + postToken + "&timestamp=" + timestamp + "&src=header";
            // For the transfer category, the price key is renamed to 租金, and a zero transfer fee
            // and an empty first-level type are added. The replace looks for the encoded 价格 key
            // followed by =, so the 价格单位 key is left unchanged, because its encoding continues
            // after 价格.
            if (publish == "jingyingzhuanrang")
            {
                parameter = parameter.Replace("&" + System.Web.HttpUtility.UrlEncode("价格", Encoding.GetEncoding("utf-8")) + "=", "&" + System.Web.HttpUtility.UrlEncode("租金", Encoding.GetEncoding("utf-8")) + "=");
                parameter = parameter + "&" + System.Web.HttpUtility.UrlEncode("转让费", Encoding.GetEncoding("utf-8")) + "=0";
                parameter = parameter + "&" + System.Web.HttpUtility.UrlEncode("分类_jingyingzhuanrangfirstleveltype", Encoding.GetEncoding("utf-8")) + "=";
            }

            // The picture pairs and then the hidden-field pairs follow, in the same order as in
            // PublishHouse.
            if (!string.IsNullOrEmpty(imageHTML))
            {
                parameter = parameter + imageHTML;
            }
            parameter += extendedParameters;
            // The referer is the category form page that GetWebParameter read.
            ExtractApplication.Instance._BxwHttpHelper.Referer = string.Format("http://www.baixing.com/fabu/?city=" + m_siteproperties.CityStr.ToLower() + "&category={0}", publish);
            ExtractApplication.Instance._BxwHttpHelper.AllowAutoRedirect = false;

            // No fixed-page fetch or wait comes before this post, unlike in PublishHouse.
            string result = ExtractApplication.Instance._BxwHttpHelper.PostDataToUrl(parameter, strvUrl);
            return GetResult(houseRes, result, isEdit);
        }
        #endregion


        #region 采集房源方法
        /// <summary>
        /// 采集房源方法
        /// </summary>
        /// <param name="sourceDt"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            //采集之前检查
            if (m_siteproperties == null || m_siteproperties.CityStr==null)
                throw new Exception("获取城市标识值为空");
            // Before any request, it throws when the site properties or the city code are missing.
            // Each category name fills the {0} slot of the list address built from the lower-cased
            // city code. zhengzu, ershoufang, shoufang, shangpu and jingyingzhuanrang are
            // collected, all through GetZZ; the other three names match no case. The return value
            // is always empty.
            string Url = "http://" + m_siteproperties.CityStr.ToLower() + ".baixing.com/{0}/m33660";
            for (int i = 0; i < AcquisitionType.Length; i++)
            {
                switch (AcquisitionType[i])
                {
                    case "zhengzu":
                        GetZZ(sourceDt, dt, Url, AcquisitionType[i], AcquisitionTypeInfo[i]);
                        break;
                    case "ershoufang":
                        GetZZ(sourceDt, dt, Url, AcquisitionType[i], AcquisitionTypeInfo[i]);
                        break;
                    case "shoufang":
                        GetZZ(sourceDt, dt, Url, AcquisitionType[i], AcquisitionTypeInfo[i]);
                        break;
                    case "shangpu":
                        GetZZ(sourceDt, dt, Url, AcquisitionType[i], AcquisitionTypeInfo[i]);
                        break;
                    case "jingyingzhuanrang":
                        GetZZ(sourceDt, dt, Url, AcquisitionType[i], AcquisitionTypeInfo[i]);
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// 检测房源地址是否属于菲法（中介）房源
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public Boolean IsIllegalityByPhoneNumber(string Url)
        {

            // Reads a listing page with a new HttpHelper, so no login cookies are sent. The
            // displayed phone text and the contact button's data-contact value are each looked for
            // with double quotes first, then single quotes. Common.IsAgencyPhone decides on the
            // combined number.
            string strHtml = new HttpHelper().GetDataFromUrl(Url);

            string phone1 = Common.GetHtmlString(strHtml, "<strong class=\"typo-h2 viewad-contact\">", "<");
            // The single-quoted fallback is also passed through Common.TrimString; the
            // double-quoted result is used as it is.
            if (phone1 == "") phone1 = Common.TrimString(Common.GetHtmlString(strHtml, "<strong class='typo-h2 viewad-contact'>", "<"));
            string phone2 = Common.GetHtmlString(strHtml, "<button data-contact=\"", "\"");
            if (phone2 == "") phone2 = Common.GetHtmlString(strHtml, "<button data-contact='", "'");
            // The four asterisks are replaced by the attribute value, so displayed text ab****cd
            // with data-contact xy gives abxycd.
            string result = phone1.Replace("****", phone2);
            return Common.IsAgencyPhone(result);

        }

        //采集商铺转让方法
        private void GetSpzr(DataTable sourceDt, DataTable dt, string Url, string HouseType, string ReType)
        {
            // Collects shop-transfer rows from one list page using this instance's helper. Each
            // item runs from aid= to the next </li>, and promoted items are skipped. The item's
            // href fills the {0} slot of Url, and an address already in sourceDt is skipped. Area
            // text containing 未填写 is reduced to exactly that word, and Common.GetPrice turns the
            // price text into a number.
            new Common().Waitting(1);
            string strHtml = hh.GetDataFromUrl(string.Format(Url, HouseType));
            Regex r = new Regex("(aid=)([\\w\\W]*?)(</li>)");
            MatchCollection mc = r.Matches(strHtml);
            for (int i = 0; i < mc.Count; i++)
            {
                string list = mc[i].ToString();
                if (!(list.Contains("置顶推广")))
                {
                    string date = Common.GetHtmlString(list, "<time>", "</time");
                    string url = string.Format(Url, Common.GetHtmlString(list, "content\"><div><a href=\"", "\""));
                    // The lookup holds a lock on sourceDt, the same object the other collectors
                    // lock. Single quotes are doubled so the Select filter stays a valid string
                    // literal.
                    lock (sourceDt)
                    {
                        if (sourceDt.Select("ResUrl='" + url.Replace("'", "''") + "'").Length > 0)
                        {
                            continue;
                        }
                    }
                    string title = Common.GetHtmlString(list, "class=\"topicLink\" target=\"_blank\">", "</a");
                    string houseType = Common.GetHtmlString(list, "<div>", "</div>");
                    houseType = Common.GetHtmlOutText(houseType);
                    string arease = Common.GetHtmlString(list, "</div><span class=\"list-item-block\">", "</span");
                    arease = Common.GetHtmlOutText(arease);
                    if (arease.Contains("未填写"))
                    {
                        arease = "未填写";
                    }
                    string priceStr = Common.GetHtmlString(list, "<cite>", "</cite");
                    int price = Common.GetPrice(priceStr);
                    new Common().AddSourceDataTable(sourceDt, dt, ReType, url, title, houseType, price, arease, "", SourceSite);
                }
            }
        }

        //采集厂房方法
        private void GetCS(DataTable sourceDt, DataTable dt, string Url, string HouseType, string ReType)
        {
            // Same steps as GetSpzr, with two differences: items that Common.VerdictToday does not
            // date as today are skipped, and for shoufang the href is used as the whole address
            // instead of being put into Url.
            new Common().Waitting(1);
            string strHtml = hh.GetDataFromUrl(string.Format(Url, HouseType));
            Regex r = new Regex("(aid=)([\\w\\W]*?)(</li>)");
            MatchCollection mc = r.Matches(strHtml);
            for (int i = 0; i < mc.Count; i++)
            {
                string list = mc[i].ToString();
                if (!(list.Contains("置顶推广")))
                {
                    string date = Common.GetHtmlString(list, "<time>", "</time");
                    if (!Common.VerdictToday(date))
                    {
                        continue;
                    }
                    string url = "";
                    if (HouseType.Equals("shoufang"))//处理百姓网的异常链接
                    {
                        url = Common.GetHtmlString(list, "content\"><div><a href=\"", "\"");
                    }
                    else
                    {
                        url = string.Format(Url, Common.GetHtmlString(list, "content\"><div><a href=\"", "\""));
                    }
                    lock (sourceDt)
                    {
                        if (sourceDt.Select("ResUrl='" + url.Replace("'", "''") + "'").Length > 0)
                        {
                            continue;
                        }
                    }
                    string title = Common.GetHtmlString(list, "class=\"topicLink\" target=\"_blank\">", "</a");
                    string houseType = Common.GetHtmlString(list, "<div>", "</div>");
                    houseType = Common.GetHtmlOutText(houseType);
                    string arease = Common.GetHtmlString(list, "</div><span class=\"list-item-block\">", "</span");
                    arease = Common.GetHtmlOutText(arease);
                    if (arease.Contains("未填写"))
                    {
                        arease = "未填写";
                    }
                    string priceStr = Common.GetHtmlString(list, "<cite>", "</cite");
                    int price = Common.GetPrice(priceStr);
                    new Common().AddSourceDataTable(sourceDt, dt, ReType, url, title, houseType, price, arease, "", SourceSite);
                }
            }
        }

        //采集出租方法
        private void GetZZ(DataTable sourceDt, DataTable dt, string Url, string HouseType, string ReType)
        {
            // Collects rows for one category from its list page using a new HttpHelper. Items run
            // from aid= to the next </li>. Promoted items, items not dated today and addresses
            // already in sourceDt are skipped. Each field is looked for with single-quoted
            // attributes first, and with double-quoted ones when that finds nothing.
            new Common().Waitting(1);
            string strHtml = (new HttpHelper()).GetDataFromUrl(string.Format(Url, HouseType));
            Regex r = new Regex("(aid=)([\\w\\W]*?)(</li>)");
            MatchCollection mc = r.Matches(strHtml);
            for (int i = 0; i < mc.Count; i++)
            {
                string list = mc[i].ToString();
                if (!(list.Contains("置顶推广")))
                {
                    // The cut starts right after <time, so the rest of the opening tag is left in.
                    // Wrapping it back in <time and </time> lets GetHtmlOutText drop the tag and
                    // keep only the date text.
                    string date = Common.GetHtmlString(list, "<time", "</time>");
                    if (!date.Equals(""))
                    {
                        date = Common.GetHtmlOutText("<time" + date + "</time>");
                    }
                    if (!Common.VerdictToday(date))
                    {
                        continue;
                    }
                    string url = Common.GetHtmlString(list, "href='", "'");
                    if (url.Equals(""))
                    {
                        url = Common.GetHtmlString(list, "href=\"", "\"");
                    }
                    lock (sourceDt)
                    {
                        if (sourceDt.Select("ResUrl='" + url.Replace("'", "''") + "'").Length > 0)
                        {
                            continue;
                        }
                    }
                    // The title is searched for inside the content block; the type, meta and price
                    // parts are searched for in the whole item.
                    string contentDiv = Common.GetHtmlString(list, "<div class='list-item list-content'>", "</div>");
                    if (contentDiv.Equals(""))
                    {
                        contentDiv = Common.GetHtmlString(list, "<div class=\"list-item list-content\">", "</div>");
                    }
                    // The title cut starts after <a target='_blank', which leaves the rest of the
                    // anchor tag in front of the text. The same rewrap in time tags lets
                    // GetHtmlOutText strip it, leaving only the title.
                    string title = Common.GetHtmlString(contentDiv, "<a target='_blank'", "</a>");
                    if (title.Equals(""))
                    {
                        title = Common.GetHtmlString(contentDiv, "<a target=\"_blank\"", "</a>");
                    }
                    if (!title.Equals(""))
                    {
                        title = Common.GetHtmlOutText("<time" + title + "</time>");
                    }
                    string houseType = Common.GetHtmlString(list, "<p class='list-content-des'>", "</p>");
                    if (houseType.Equals(""))
                    {
                        houseType = Common.GetHtmlString(list, "<p class=\"list-content-des\">", "</p>");
                    }
                    if (!houseType.Equals(""))
                    {
                        houseType = Common.GetHtmlOutText(houseType);
                    }
                    string tenantType = Common.GetHtmlString(list, "<p class='list-content-meta'>", "</p>");
                    if (tenantType.Equals(""))
                    {
                        tenantType = Common.GetHtmlString(list, "<p class=\"list-content-meta\">", "</p>");
                    }
                    // The type name is the text from the first closing span onward, with tags
                    // removed. If no closing span appears after the first character, it stays
                    // empty.
                    int spanIndex = tenantType.IndexOf("</span>");
                    string catename = "";
                    if (spanIndex > 0)
                    {
                        catename = tenantType.Substring(spanIndex);
                        catename = Common.GetHtmlOutText(catename);
                    }
                    if (catename.Contains("未填写"))
                    {
                        catename = "未填写";
                    }
                    // The price is the red span inside the same meta paragraph.
                    string priceStr = Common.GetHtmlString(tenantType, "<span class='red'>", "</span>");
                    if (priceStr.Equals(""))
                    {
                        priceStr = Common.GetHtmlString(tenantType, "<span class=\"red\">", "</span>");
                    }
                    int price = Common.GetPrice(priceStr);
                    new Common().AddSourceDataTable(sourceDt, dt, ReType, url, title, houseType, price, catename, "", "百姓网");
                }
            }
        }

        #endregion

        #region 发布房源资源

        /// <summary>
        /// Logs in only when no helper is stored app-wide. It then loads the config and publishes
        /// each listing in order, joining lines of title and bracketed result, each ended by &amp;
        /// and a line break. Pictures are uploaded before the type switch, so a listing whose
        /// SuiteType matches no case still has its pictures uploaded but adds no line. An exception
        /// stops the batch and returns only 失败 with its message.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            try
            {
                m_events = events;
                string uploadUrl = "http://www.baixing.com/image_upload/?s";//图片地址;

                string verLoginResult = "";
                //检查当前应用程序的HttpHelper是否已登录
                if (!this.SingleVerLogin())
                {
                    // A failed login returns its message at once, and nothing is uploaded.
                    verLoginResult = this.VerifyLogin(userName, passWord, null);
                    if (!verLoginResult.Equals("成功"))
                    {
                        return verLoginResult;
                    }
                }

                string result = "";
                
                // Picture paths are resolved against the executable's folder.
                string appdir = Path.GetDirectoryName(Application.ExecutablePath);
                // Turned on here, but PublishHouse and PublishFactoryOrShop turn redirects off
                // before their posts, and the setting stays off for the later listings in the
                // batch.
                ExtractApplication.Instance._BxwHttpHelper.AllowAutoRedirect = true;
                // Loaded once per batch; the publish helpers read it for every listing.
                hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "BXW_Config.xml"));


                for (int i = 0; i < houseResList.Count; i++)
                {
                    HouseResInfo houseRes = houseResList[i];
                    // A new list for each listing, so pictures never carry over from one listing
                    // to the next.
                    List<string> resImglist = new List<string>();
                    UploadImage(uploadUrl, appdir, resImglist, houseRes);
                    // 住宅, 楼中楼, 其他, 别墅 and 写字楼 go to PublishHouse. 商铺, 店面 and 商场 go to
                    // PublishFactoryOrShop as shops, and 厂房, 车位, 仓库 and 土地 go there as non-shops.
                    switch (houseRes.SuiteType)
                    {
                        case "住宅":
                            result = result + houseRes.Title + "，发布结果：【" + PublishHouse(houseRes, resImglist, false, events) + "】&\r\n";
                            break;
                        case "楼中楼":
                            result = result + houseRes.Title + "，发布结果：【" + PublishHouse(houseRes, resImglist, false, events) + "】&\r\n";
                            break;
                        case "其他":
                            result = result + houseRes.Title + "，发布结果：【" + PublishHouse(houseRes, resImglist, false, events) + "】&\r\n";
                            break;
                        case "别墅":
                            result = result + houseRes.Title + "，发布结果：【" + PublishHouse(houseRes, resImglist, false, events) + "】&\r\n";
                            break;
                        case "写字楼":
                            result = result + houseRes.Title + "，发布结果：【" + PublishHouse(houseRes, resImglist, false, events) + "】&\r\n";
                            break;
                        case "商铺":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, true, false, events) + "】&\r\n";
                            break;
                        case "店面":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, true, false, events) + "】&\r\n";
                            break;
                        case "商场":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, true, false, events) + "】&\r\n";
                            break;
                        case "厂房":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, false, false, events) + "】&\r\n";
                            break;
                        case "车位":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, false, false, events) + "】&\r\n";
                            break;
                        case "仓库":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, false, false, events) + "】&\r\n";
                            break;
                        case "土地":
                            result = result + houseRes.Title + "，发布结果：【" + PublishFactoryOrShop(houseRes, resImglist, false, false, events) + "】&\r\n";
                            break;
                        default:
                            break;
                    }
                }
                return result;
            }
            catch (Exception er)
            {
                return "失败" + er.Message;
            }
        }
        #endregion

        #region 登录网站
        /// <summary>
        /// 登录网站
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <returns></returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            // Posts the credentials through this instance's helper. The reply is lower-cased and
            // compared with two exact link bodies. Either match counts as success: it stores this
            // helper app-wide and returns 成功, the value callers compare with Equals. A
            // too-frequent notice gets its own message. Otherwise an error box is cut up to 或, or
            // an alert up to 。, with # appended, and any other reply returns 失败.
            try
            {
                string LoginUrl = "http://www.baixing.com/auth/denglu";
                string loginParameter = "identity={0}&userid={1}&password={2}&action=login&redirect=http://www.baixing.com/wo/&refer={3}";
                // The userid and refer slots are filled with empty strings.
                string result = hh.PostDataToUrl(string.Format(loginParameter, System.Web.HttpUtility.UrlEncode(userName, Encoding.GetEncoding("utf-8")), "", System.Web.HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("utf-8")), ""), LoginUrl);
                if (result.ToLower().Equals("<a href=\"http://www.baixing.com/wo/\">http://www.baixing.com/wo/</a>"))
                {
                    SetHttpHelp(hh);
                    return "成功";
                }
                else if (result.ToLower().Equals("<a href=\"/\">/</a>"))
                {
                    SetHttpHelp(hh);
                    return "成功";
                }
                else if (result.ToLower().Contains("过于频繁"))
                {
                    return "操作过于频繁";
                }
                else
                {
                    if (result.Contains("<div class=\"errMsg\">"))
                    {
                        return Common.GetHtmlString(result, "<div class=\"errMsg\">", "或") + "#";
                    }
                    else if (result.Contains("<div class=\"alert\">"))
                    {

                        return Common.GetHtmlString(result, "<div class=\"alert\">", "。") + "#";
                    }
                    else
                    {
                        return "失败";
                    }
                }
            }
            catch (Exception er)
            {
                return "失败" + er.Message;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Delete, refresh and sync are not available for this site. Each returns a fixed message
        /// without making a request.
        /// </summary>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            return "百姓网无法删除";
        }

        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            return "百姓网无法刷新";
        }

        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "百姓网无法同步";
        }

        #endregion

        #region 32个站点 固定语句

        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string result = VerifyLogin(userName, passWord, null);
                if (result.Equals("成功"))
                {
                    // The cookies come from this instance's helper, which VerifyLogin has just
                    // used. They are set for the site's root host before the postings page opens.
                    System.Net.CookieCollection c = Common.GetAllCookies(hh.HttpCookieContainer);
                    //将Cookie塞入webbrowser控件内,使其能够自动登陆;
                    foreach (System.Net.Cookie oCookie in c)
                    {
                        Common.InternetSetCookie("http://www.baixing.com", oCookie.Name, oCookie.Value);
                    }
                    web.Navigate("http://www.baixing.com/wo/postings#active");
                    return "成功";
                }
                else
                {
                    return "登录失败";
                }
            }
            catch (Exception er)
            {
                return "失败," + er.Message;
            }
        }


        /// <summary>
        /// 在网站中发布房源
        /// </summary>
        /// <param name="web"></param>
        /// <param name="Phone"></param>
        /// <param name="HouseRes"></param>
        /// <returns></returns>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            // Fills the site's publish form in the given browser without submitting it. It first
            // opens the generic form page, then opens the category page for the SuiteType and sets
            // each matching field. A conversion error or a missing element throws, and the
            // exception is returned as 失败 plus the message. A SuiteType with no case fills nothing
            // and still returns 成功.
            try
            {

                new Common().Waitting(1);
                string Url = "http://www.baixing.com/fabu/?src=header&city=" + m_siteproperties.CityStr.ToLower();
                web.Navigate(Url);
                // This first wait also accepts an Interactive page, so the cookie can be read
                // before loading finishes. The next loop waits for Complete.
                while (web.ReadyState != WebBrowserReadyState.Complete && !(web.ReadyState == WebBrowserReadyState.Interactive))
                    Application.DoEvents();

                if (Phone == "10086")
                {
                    // When Phone equals the fixed value above, the value between __uuid= and the
                    // next semicolon in the document's cookie string is stored on
                    // ExtractApplication.Instance and returned instead of 成功.
                    ExtractApplication.Instance.Uuid = Common.GetHtmlString(web.Document.Cookie, "__uuid=", ";");
                    return ExtractApplication.Instance.Uuid;
                }

                while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                new Common().Waitting(1);
                // Loaded here because this path does not go through PublishHouseRes.
                hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "BXW_Config.xml"));

                // The district and business-area codes are looked up once and passed to
                // FillAddress in every branch.
                string HouseCategory = hcm.GetValueByName("区域", HouseRes.AreaAddress);
                string CircleName = hcm.GetValueByName("商圈", HouseRes.RoadAddress);

                string structure = "";

                switch (HouseRes.SuiteType)
                {
                    case "住宅":
                    case "楼中楼":
                    case "其他":
                    case "别墅":
                        // The room selects stop at a top option: 5 bedrooms select 4室及以上, while 2
                        // select 2室. 4 or more halls or bathrooms select the above-3 options,
                        // while 3 selects 3厅 or 3卫. Convert.ToInt32 throws on a non-numeric count,
                        // which ends the whole fill.
                        if (Convert.ToInt32(HouseRes.BedRoomNum) >= 4)
                        {
                            structure = "4室及以上";
                        }
                        else
                        {
                            structure = HouseRes.BedRoomNum + "室";
                        }
                        string HallName;
                        if (Convert.ToInt32(HouseRes.LivingRoomNum) > 3)
                            HallName = "3厅以上";
                        else
                            HallName = HouseRes.LivingRoomNum + "厅";
                        string SanitationName;
                        if (Convert.ToInt32(HouseRes.BathRoomNum) > 3)
                            SanitationName = "3卫以上";
                        else
                            SanitationName = HouseRes.BathRoomNum + "卫";
                        if (HouseRes.PublishType == "出租")
                        {
                            // Each category page is loaded, waited on until Complete, and given a
                            // further Waitting(1) before its fields are read.
                            web.Navigate("http://www.baixing.com/fabu/?category=zhengzu&city=" + m_siteproperties.CityStr.ToLower());
                            while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                            new Common().Waitting(1);

                            // Inputs are matched by their OuterHtml, in both quoted and unquoted
                            // attribute form. The else-if chain gives each element at most one
                            // value, taken from the first branch it matches.
                            HtmlElementCollection tagList = web.Document.GetElementsByTagName("input");
                            foreach (HtmlElement htmlTag in tagList)
                            {
                                // Only the poster radio whose value is the fixed code is checked.
                                if ((htmlTag.OuterHtml.Contains("name=\"faburen\"") && htmlTag.OuterHtml.Contains("value=\"m33663\"")) ||
                                    (htmlTag.OuterHtml.Contains("name=faburen") && htmlTag.OuterHtml.Contains("value=m33663")))
                                {
                                    htmlTag.SetAttribute("checked", "true");
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"租用面积\"") || htmlTag.OuterHtml.Contains("name=租用面积"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.BuildingArea);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"价格\"") || htmlTag.OuterHtml.Contains("name=价格"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Price);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"楼层情况\"") || htmlTag.OuterHtml.Contains("name=楼层情况"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Floor.Replace("&", "/"));
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"联系人\"") || htmlTag.OuterHtml.Contains("name=联系人"))
                                {
                                    htmlTag.SetAttribute("value", UserName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"contact\"") || htmlTag.OuterHtml.Contains("name=contact"))
                                {
                                    htmlTag.SetAttribute("value", Phone);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"title\"") || htmlTag.OuterHtml.Contains("name=title"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Title);
                                }
                            }

                            // The category display and value inputs are set directly. If either ID
                            // is absent, GetElementById returns null and the call throws.
                            web.Document.GetElementById("display分类").SetAttribute("value", "整套出租");
                            web.Document.GetElementById("value分类").SetAttribute("value", "m37617");

                            // Select elements are matched the same way and set by option value.
                            HtmlElementCollection seletTagList = web.Document.GetElementsByTagName("select");
                            foreach (HtmlElement htmlTag in seletTagList)
                            {
                                if (htmlTag.OuterHtml.Contains("name=\"房型\"") || htmlTag.OuterHtml.Contains("name=房型"))
                                {
                                    htmlTag.SetAttribute("value", structure);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"房型厅\"") || htmlTag.OuterHtml.Contains("name=房型厅"))
                                {
                                    htmlTag.SetAttribute("value", HallName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"房型卫\"") || htmlTag.OuterHtml.Contains("name=房型卫"))
                                {
                                    htmlTag.SetAttribute("value", SanitationName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"押金方式\"") || htmlTag.OuterHtml.Contains("name=押金方式"))
                                {
                                    // The deposit select is always set to the same fixed option.
                                    htmlTag.SetAttribute("value", "付3押1");
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"装修情况\"") || htmlTag.OuterHtml.Contains("name=装修情况"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.DecorateDegree);
                                }
                            }
                        }
                        else
                        {
                            // Sales use the second-hand category page whatever the room count.
                            web.Navigate("http://www.baixing.com/fabu/?category=ershoufang&city=" + m_siteproperties.CityStr.ToLower());
                            while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                            new Common().Waitting(1);
                            // The sale form's inputs are area, floor, viewing time, price, contact
                            // and title.
                            HtmlElementCollection tagList = web.Document.GetElementsByTagName("input");

                            foreach (HtmlElement htmlTag in tagList)
                            {
                                if ((htmlTag.OuterHtml.Contains("name=\"faburen\"") && htmlTag.OuterHtml.Contains("value=\"m33663\"")) ||
                                    (htmlTag.OuterHtml.Contains("name=faburen") && htmlTag.OuterHtml.Contains("value=m33663")))
                                {
                                    htmlTag.SetAttribute("checked", "true");
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"面积\"") || htmlTag.OuterHtml.Contains("name=面积"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.BuildingArea);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"楼层\"") || htmlTag.OuterHtml.Contains("name=楼层"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Floor.Replace("&", "/"));
                                }
                                else if ((htmlTag.OuterHtml.Contains("name=\"看房时间\"") && htmlTag.OuterHtml.Contains("value=\"电话预约\"")) ||
                                    (htmlTag.OuterHtml.Contains("name=看房时间") && htmlTag.OuterHtml.Contains("value=电话预约")))
                                {
                                    htmlTag.SetAttribute("checked", "true");
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"价格\"") || htmlTag.OuterHtml.Contains("name=价格"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Price);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"联系人\"") || htmlTag.OuterHtml.Contains("name=联系人"))
                                {
                                    htmlTag.SetAttribute("value", UserName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"contact\"") || htmlTag.OuterHtml.Contains("name=contact"))
                                {
                                    htmlTag.SetAttribute("value", Phone);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"title\"") || htmlTag.OuterHtml.Contains("name=title"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Title);
                                }
                            }

                            HtmlElementCollection seletTagList = web.Document.GetElementsByTagName("select");
                            foreach (HtmlElement htmlTag in seletTagList)
                            {
                                if (htmlTag.OuterHtml.Contains("name=\"房型\"") || htmlTag.OuterHtml.Contains("name=房型 "))
                                {
                                    htmlTag.SetAttribute("value", structure);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"房型厅\"") || htmlTag.OuterHtml.Contains("name=房型厅"))
                                {
                                    htmlTag.SetAttribute("value", HallName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"房型卫\"") || htmlTag.OuterHtml.Contains("name=房型卫"))
                                {
                                    htmlTag.SetAttribute("value", SanitationName);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"建造年代\"") || htmlTag.OuterHtml.Contains("name=建造年代"))
                                {
                                    // The build year gets the 年 suffix, so 2005 selects 2005年.
                                    htmlTag.SetAttribute("value", HouseRes.BuildingTime + "年");
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"物业类型\"") || htmlTag.OuterHtml.Contains("name=物业类型"))
                                {
                                    string htype = HouseRes.SuiteType;
                                    // Only 住宅 is renamed; other types are set as they are.
                                    if (htype == "住宅") htype = "普通住宅";
                                    htmlTag.SetAttribute("value", htype);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"装修情况\"") || htmlTag.OuterHtml.Contains("name=装修情况"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.DecorateDegree);
                                }
                                else if (htmlTag.OuterHtml.Contains("name=\"朝向\"") || htmlTag.OuterHtml.Contains("name=朝向"))
                                {
                                    htmlTag.SetAttribute("value", HouseRes.Orientations);
                                }
                            }
                        }
                        // Only homes get the checkbox pass; every branch fills the address and the
                        // description.
                        FillBaseInfo(web, HouseRes);
                        FillAddress(web, HouseRes, HouseCategory, CircleName);
                        FillDescription(web, HouseRes);
                        break;
                    case "写字楼":
                        // Rented office space uses the shangpu page and office sales use the
                        // shoufang page, the same categories PublishHouse posts to.
                        if (HouseRes.PublishType == "出租")
                            web.Navigate("http://www.baixing.com/fabu/?category=shangpu&city=" + m_siteproperties.CityStr.ToLower());
                        else
                            web.Navigate("http://www.baixing.com/fabu/?category=shoufang&city=" + m_siteproperties.CityStr.ToLower());

                        while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                        new Common().Waitting(1);
                        // Office forms also take the building name and the detailed address as
                        // inputs.
                        HtmlElementCollection inpuTagList = web.Document.GetElementsByTagName("input");

                        foreach (HtmlElement htmlTag in inpuTagList)
                        {
                            if (htmlTag.OuterHtml.Contains("name=\"写字楼名称\"") || htmlTag.OuterHtml.Contains("name=写字楼名称"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.VillageName);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"楼层情况\"") || htmlTag.OuterHtml.Contains("name=楼层情况"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Floor.Replace("&", "/"));
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"面积\"") || htmlTag.OuterHtml.Contains("name=面积"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.BuildingArea);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"价格\"") || htmlTag.OuterHtml.Contains("name=价格"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Price);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"联系人\"") || htmlTag.OuterHtml.Contains("name=联系人"))
                            {
                                htmlTag.SetAttribute("value", UserName);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"contact\"") || htmlTag.OuterHtml.Contains("name=contact"))
                            {
                                htmlTag.SetAttribute("value", Phone);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"title\"") || htmlTag.OuterHtml.Contains("name=title"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Title);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"具体地点\"") || htmlTag.OuterHtml.Contains("name=具体地点"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.DetialAddress);
                            }
                        }
                        FillAddress(web, HouseRes, HouseCategory, CircleName);
                        FillDescription(web, HouseRes);
                        break;
                    case "商铺":
                    case "店面":
                    case "商场":
                        // Rented shops use the transfer page and sold ones use the shop-sale page,
                        // the same as in PublishFactoryOrShop.
                        if (HouseRes.PublishType == "出租")
                            web.Navigate("http://www.baixing.com/fabu/?category=jingyingzhuanrang&city=" + m_siteproperties.CityStr.ToLower());
                        else
                            web.Navigate("http://www.baixing.com/fabu/?category=shangpuchushou&city=" + m_siteproperties.CityStr.ToLower());

                        while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                        new Common().Waitting(1);
                        HtmlElementCollection tagList2 = web.Document.GetElementsByTagName("input");
                        foreach (HtmlElement htmlTag in tagList2)
                        {
                            // Both the 价格 and 租金 inputs get the listing price, so whichever of the
                            // two the loaded page has receives it.
                            if (htmlTag.OuterHtml.Contains("name=\"面积\"") || htmlTag.OuterHtml.Contains("name=面积"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.BuildingArea);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"价格\"") || htmlTag.OuterHtml.Contains("name=价格"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Price);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"租金\"") || htmlTag.OuterHtml.Contains("name=租金"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Price);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"联系人\"") || htmlTag.OuterHtml.Contains("name=联系人"))
                            {
                                htmlTag.SetAttribute("value", UserName);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"contact\"") || htmlTag.OuterHtml.Contains("name=contact"))
                            {
                                htmlTag.SetAttribute("value", Phone);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"title\"") || htmlTag.OuterHtml.Contains("name=title"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Title);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"具体地点\"") || htmlTag.OuterHtml.Contains("name=具体地点"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.DetialAddress);
                            }
                        }
                        FillAddress(web, HouseRes, HouseCategory, CircleName);
                        FillDescription(web, HouseRes);
                        break;
                    case "厂房":
                    case "车位":
                    case "仓库":
                    case "土地":
                        // 厂房, 车位, 仓库 and 土地 all use the single changfang page, whatever the
                        // publish type.
                        web.Navigate("http://www.baixing.com/fabu/?category=changfang&city=" + m_siteproperties.CityStr.ToLower());
                        while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                        new Common().Waitting(1);

                        HtmlElementCollection tagListcf = web.Document.GetElementsByTagName("input");
                        foreach (HtmlElement htmlTag in tagListcf)
                        {
                            if (htmlTag.OuterHtml.Contains("name=\"面积\"") || htmlTag.OuterHtml.Contains("name=面积"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.BuildingArea);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"价格\"") || htmlTag.OuterHtml.Contains("name=价格"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Price);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"租金\"") || htmlTag.OuterHtml.Contains("name=租金"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Price);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"联系人\"") || htmlTag.OuterHtml.Contains("name=联系人"))
                            {
                                htmlTag.SetAttribute("value", UserName);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"contact\"") || htmlTag.OuterHtml.Contains("name=contact"))
                            {
                                htmlTag.SetAttribute("value", Phone);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"title\"") || htmlTag.OuterHtml.Contains("name=title"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.Title);
                            }
                            else if (htmlTag.OuterHtml.Contains("name=\"具体地点\"") || htmlTag.OuterHtml.Contains("name=具体地点"))
                            {
                                htmlTag.SetAttribute("value", HouseRes.DetialAddress);
                            }
                        }
                        FillAddress(web, HouseRes, HouseCategory, CircleName);
                        FillDescription(web, HouseRes);
                        break;
                    default:
                        break;
                }
                // The contact label shows the phone when the label exists; a page without it is
                // left unchanged.
                HtmlElement contactLabel = web.Document.GetElementById("contactLabel");
                if (contactLabel != null) contactLabel.OuterText = Phone;
                return "成功";
            }
            catch (Exception er)
            {
                return "失败" + er.Message;
            }
        }

        /// <summary>
        /// Ticks each checkbox whose label text appears inside the listing's house equipment,
        /// infrastructure or surrounding text. The test is a substring match, so a 空调 label is
        /// ticked when the equipment text is 空调,冰箱. Only the first input inside the label is
        /// checked, and labels with no text are skipped.
        /// </summary>
        private static void FillBaseInfo(WebBrowser web, HouseResInfo HouseRes)
        {
            //设置配置信息;
            HtmlElementCollection labelList = web.Document.GetElementsByTagName("label");
            foreach (HtmlElement htmlTag in labelList)
            {
                if (htmlTag.OuterHtml.Contains("class=\"checkbox\"") || htmlTag.OuterHtml.Contains("class=checkbox"))
                {
                    if (htmlTag.OuterText == null)
                    {
                        continue;
                    }
                    if (HouseRes.HouseEquipment.Contains(htmlTag.OuterText.Trim()) || HouseRes.Infrastructure.Contains(htmlTag.OuterText.Trim()) || HouseRes.SurroundingEquipment.Contains(htmlTag.OuterText.Trim()))
                    {
                        HtmlElementCollection inputList = htmlTag.GetElementsByTagName("input");
                        if (inputList.Count > 0)
                            inputList[0].SetAttribute("checked", "true");
                    }
                }
            }
        }

        /// <summary>
        /// Sets the first textarea named description to the memo and stops, so later textareas with
        /// that name are left untouched.
        /// </summary>
        private static void FillDescription(WebBrowser web, HouseResInfo HouseRes)
        {
            //信息详情填写;
            HtmlElementCollection textAreaList = web.Document.GetElementsByTagName("textarea");
            foreach (HtmlElement htmlTag in textAreaList)
            {
                if (htmlTag.OuterHtml.Contains("name=\"description\"") || htmlTag.OuterHtml.Contains("name=description"))
                {
                    htmlTag.SetAttribute("value", HouseRes.Memo);
                    break;
                }
            }
        }

        /// <summary>
        /// Each place field has a display input, which gets the readable name, and a value input,
        /// which gets the site code from the config. The detailed address fills both of its inputs.
        /// Absent elements are skipped, and any exception is swallowed, which leaves the later
        /// fields unset.
        /// </summary>
        private static void FillAddress(WebBrowser web, HouseResInfo HouseRes, string area2, string area3)
        {
            //地区
            try
            {
                HtmlElement tag = web.Document.GetElementById("display地区_area2");
                if (tag != null) tag.SetAttribute("value", HouseRes.AreaAddress);
                HtmlElement tag1 = web.Document.GetElementById("value地区_area2");
                if (tag1 != null) tag1.SetAttribute("value", area2);
                HtmlElement tag2 = web.Document.GetElementById("display地区_area3");
                if (tag2 != null) tag2.SetAttribute("value", HouseRes.RoadAddress);
                HtmlElement tag3 = web.Document.GetElementById("value地区_area3");
                if (tag3 != null) tag3.SetAttribute("value", area3);
                HtmlElement tag4 = web.Document.GetElementById("display具体地点");
                if (tag4 != null) tag4.SetAttribute("value", HouseRes.DetialAddress);
                HtmlElement tag5 = web.Document.GetElementById("value具体地点");
                if (tag5 != null) tag5.SetAttribute("value", HouseRes.DetialAddress);
            }
            catch { };
        }
        #endregion
    }
}

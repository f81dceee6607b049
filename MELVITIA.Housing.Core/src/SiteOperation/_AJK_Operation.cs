/*
 * Posts, edits and hides property listings on a brokerage website by replaying its web forms over
 * HTTP, and fills the same forms inside an embedded WebBrowser for hand-checked publishing.
 * VerifyLogin signs in on the shared httphelper and stores a redirect URL template in m_verUrl;
 * PublishInit, DeleteHouseRes and LoginManageCenter call it first and then reuse that cookie
 * session and template. For each listing PublishInit opens the form page and reads the broker id.
 * It then calls Publish to post the fields, and UploadImageAndGetResult reports the outcome and
 * uploads photos through UploadImage, using the PublishWebID that Publish scraped. Login,
 * GetVillageInfo, ExtractHouseRes and IsIllegalityByPhoneNumber each build their own HttpHelper,
 * though Login also overwrites m_verUrl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using MELVITIA.Housing.Core.PropertiesClass;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.HM.Contract.Publish;
using System.Net;
using System.Web;
using System.Collections.Specialized;
using System.IO;
using MELVITIA.HM.Contract;
using System.Text.RegularExpressions;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// 安居客发布接口
    /// </summary>
    public class _AJK_Operation : IHouseOperation, ISpecialHouseOperation
    {
        /// <summary>
        /// Single client for the instance: its cookie container carries the session opened by
        /// VerifyLogin into every later form fetch, post, image upload and hide request, so those
        /// calls only work on the same instance after VerifyLogin has run.
        /// </summary>
        HttpHelper httphelper = new HttpHelper();
        #region 属性

        /// <summary>
        /// 站点ID
        /// </summary>
        const string SITE_ID = "AJK";
        /// <summary>
        /// 当前站点属性
        /// </summary>
        private static SiteProperties m_siteProperties;
        /// <summary>
        /// 房源发布相关事件接口
        /// </summary>
        IHouseResEvent m_events;

        #region 信息项目
        /// <summary>
        /// Parallel arrays: pzName[i] is the facility text searched for in the listing and
        /// pzValue[i] is the form checkbox field posted when it is found; both hold 12 entries and
        /// must stay in the same order.
        /// </summary>
        string[] pzName = new string[] { "水", "电", "煤气", "暖气", "电视", "宽带", "冰箱", "空调", "洗衣机", "热水器", "微波炉", "电话" };
        string[] pzValue = new string[] { "chkHaveWater", "chkHaveElect", "chkHaveGas", "chkHaveWarm", "chkHaveTv", "chkHaveBroad", "chkHaveRefr", "chkHaveAir", "chkHaveWash", "chkHaveHotwater", "chkHaveMicro", "chkHaveTel" };
        #endregion

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public _AJK_Operation()
        {
            // Only the first construction loads the site settings; later instances reuse the
            // static value.
            if (m_siteProperties == null)
                m_siteProperties = Common.GetSiteProperties(SITE_ID);
        }

        #region 静态方法
        /// <summary>
        /// Maps DecorateDegree to the form's fitment code: 毛坯 gives 115, 普通装修 or 中等装修 give 116, 精装修
        /// gives 117, 豪华装修 gives 118, and any other text, null included, falls through to 116.
        /// Shared by Publish and FinePublish.
        /// </summary>
        private static string GetFitMent(HouseResInfo res)
        {
            string fitment = "115";
            if (res.DecorateDegree == "毛坯")
                fitment = "115";
            else if (res.DecorateDegree == "普通装修" || res.DecorateDegree == "中等装修")
                fitment = "116";
            else if (res.DecorateDegree == "精装修")
                fitment = "117";
            else if (res.DecorateDegree == "豪华装修")
                fitment = "118";
            else
                fitment = "116";
            return fitment;
        }

        /// <summary>
        /// Maps the orientation text to a code from 0 to 9, for example 东南 gives "4" and 南北 gives
        /// "8"; an unlisted value, or null, takes the default branch and gives "1", the same as 南.
        /// </summary>
        private static string GetHouseOri(HouseResInfo res)
        {
            string houseOri = "1";
            switch (res.Orientations)
            {
                case "东":
                    houseOri = "0";
                    break;
                case "南":
                    houseOri = "1";
                    break;
                case "西":
                    houseOri = "2";
                    break;
                case "北":
                    houseOri = "3";
                    break;
                case "东南":
                    houseOri = "4";
                    break;
                case "东北":
                    houseOri = "5";
                    break;
                case "西南":
                    houseOri = "6";
                    break;
                case "西北":
                    houseOri = "7";
                    break;
                case "南北":
                    houseOri = "8";
                    break;
                case "东西":
                    houseOri = "9";
                    break;
                default:
                    houseOri = "1";
                    break;
            }
            return houseOri;
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 提取配置
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        private string GetPz(HouseResInfo res)
        {
            // Infrastructure and HouseEquipment are joined into one string and each facility name
            // is tested as a substring, so the order of the two fields does not matter. For "水电宽带"
            // the result is "&chkHaveWater=1&chkHaveElect=1&chkHaveBroad=1"; with no match it is
            // empty and nothing is appended to the form body.
            string pz = "";
            var equipment = res.Infrastructure + res.HouseEquipment;
            for (int i = 0; i < pzName.Length; i++)
            {
                var pzname = pzName[i];
                if (equipment.Contains(pzname))
                {
                    pz += "&" + pzValue[i] + "=1";
                }
            }
            return pz;
        }


        /// <summary>
        /// 发布动作
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseResList"></param>
        /// <param name="events"></param>
        /// <param name="isEdit"></param>
        /// <returns></returns>
        private string PublishInit(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events, bool isEdit)
        {
            // Collects one result line per listing; the catch block prefixes it to the exception
            // message, so lines for listings handled before a failure are still returned.
            string returnMsg = "";
            try
            {
 
                // The login runs on the shared httphelper, and its stored m_verUrl supplies the
                // form page URL for every listing below.
                string loginResult = VerifyLogin(userName, passWord, events);

                m_events = events;
                // Success is tested by substring, matching the "成功" that VerifyLogin returns; any
                // other reply ends the call with "登录失败" before any listing is sent.
                if (loginResult.Contains("成功"))
                {
                    //以后都带这个头了，不然会导致403 
                    httphelper.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.1; Trident/4.0; EmbeddedWB 14.52 from: http://www.bsalsa.com/ EmbeddedWB 14.52; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0)";
                    // Both this setting and the user agent above stay on the shared client for
                    // every later request of this instance, not only for this loop.
                    httphelper.AllowAutoRedirect = true;//设置301重定向
                    foreach (var des in houseResList)
                    {
                        //1.获取提交的地址
                        string nextWeb = "";
                        // The @@Url placeholder left by VerifyLogin is replaced by one of two
                        // fixed target strings, the first for 出租 and the second for any other
                        // PublishType.
                        if (m_verUrl != "")
                        {
                            if (des.PublishType == "出租")
                                nextWeb = m_verUrl.Replace("@@Url", "aHR0cDovL215LmFuanVrZS5jb20vdXNlci9icm9rZXIvcHJvcGVydHkvcmVudC9zdGVwMQ==");
                            else
                            {
                                nextWeb = m_verUrl.Replace("@@Url", "aHR0cDovL215LmFuanVrZS5jb20vdXNlci9icm9rZXIvcHJvcGVydHkvc2FsZS9zdGVwMQ==");
                            }
                        }
                        //2.获取一些基本的brokerID 和 imgSrc 
                        string publishWeb = httphelper.GetDataFromUrl(nextWeb);
                        // The quota message on the form page marks this listing as failed, and the
                        // loop moves on to the next listing.
                        if (publishWeb.Contains("抱歉，您本期发布的新房源已达上限"))
                        {
                            returnMsg += des.Title + "，发布失败：【抱歉，您本期发布的新房源已达上限】\r\n";
                        }
                        else
                        {
                            // hidBrokerID is read from the form page and posted back with the
                            // listing, and imgSrc is the image that follows the basic-information
                            // heading.
                            string brokerId = Common.GetHtmlString(publishWeb, "name=\"hidBrokerID\" value=\"", "\"");

                            string imgSrc = Common.GetHtmlString(publishWeb, "<strong>基本信息</strong>(此项必填)<img src=\"", "\"");

                            // The image is requested on the shared session and its reply is not
                            // used.
                            httphelper.GetDataFromUrl("http://my.anjuke.com" + imgSrc);



                            //3.提交的基本信息
                            string userType = "109";//109住宅、110别墅、111商铺、112写字楼、113厂房仓库、114车位
                            // Only 住宅 (109) and 别墅 (110) are sent; any other SuiteType is reported
                            // and skipped with continue, so Publish never sees it.
                            if (des.SuiteType == "住宅")
                            {
                                userType = "109";
                            }
                            else if (des.SuiteType == "别墅")
                            {
                                userType = "110";
                            }
                            else
                            {
                                returnMsg += des.Title + "，发布失败：【不支持的房源类型，仅支持“住宅”和“别墅”】\r\n";
                                continue;
                            }

                            // The village id is posted as hidCommunityID, so an empty id is
                            // reported instead of being posted.
                            if (des.AJKVillageID == "")
                            {
                                returnMsg += des.Title + "，发布失败：【安居客房源编号不能为空】\r\n";
                            }
                            else
                            {
                                string postResult = Publish(des, brokerId, userType, isEdit);
                                // The running message is passed in and returned with this
                                // listing's line appended, so it must be reassigned rather than
                                // appended to here.
                                returnMsg = UploadImageAndGetResult(returnMsg, des, postResult, isEdit);
                            }
                        }
                    }
                }
                else
                    return "登录失败";
                return returnMsg;
            }
            catch (Exception ex)
            {
                return returnMsg + "失败" + ex.Message;
            }
        }

        /// <summary>
        /// Builds the form body for one listing, posts it and returns the raw reply; the rent body
        /// is built first and replaced wholesale when PublishType is 出售, and that sale body has no
        /// facility, payment or sale-type fields.
        /// </summary>
        private string Publish(HouseResInfo res, string brokerId, string userType, bool isEdit)
        {
            string pageType = "rent";
            FloorInfo fi = Common.GetFloorInfo(res.Floor);
            string curFloor = fi.CurrentFloor;
            string totalFloor = fi.TotalFloor;
            string villageName = HttpUtility.UrlEncode(res.AJKVillageName, System.Text.Encoding.GetEncoding("UTF-8"));
            string villageId = res.AJKVillageID;
            string buildArea = res.BuildingArea;
            string BedRoom = res.BedRoomNum;
            string LivingRoom = res.LivingRoomNum;
            string BathRoom = res.BathRoomNum;
            // For 出售 priced in 元/平方 the total is price × area / 10000, floored: 15000 × 89.5 =
            // 1342500, divided by 10000 gives 134.25, posted as 134. A parse failure in that
            // branch leaves 0, and elsewhere int.TryParse gives 0 for text such as "2500.5".
            int priceIntNumber = 0;
            if (res.PublishType.Equals("出售"))
            {
                if (res.Units.Equals("元/平方"))
                {
                    try
                    {
                        double totalPrice = double.Parse(res.Price) * double.Parse(res.BuildingArea) / 10000;
                        priceIntNumber = (int)(Math.Floor(totalPrice));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    int.TryParse(res.Price, out priceIntNumber);
                }
            }
            else
            {
                int.TryParse(res.Price, out priceIntNumber);
            }
            string priceInt = priceIntNumber.ToString();
            // Any BuildingTime of at least four characters is posted as it stands, for example
            // "2005-06"; a shorter or empty value is replaced by the current year.
            string year = !string.IsNullOrEmpty(res.BuildingTime) && res.BuildingTime.Length >= 4 ? res.BuildingTime : DateTime.Now.Year.ToString();
            string fitment = GetFitMent(res);
            string houseOri = GetHouseOri(res);
            string isDolmus = "2";//选择下面的配置，1为有；2为无：默认无
            string uploadPic = "1";//1上传，2欠着
            string saleType = "2"; //1 一次性报价 2面议
            string pz = GetPz(res);
            // "saveedit" tells the form to update an existing property, and "save" creates a new
            // one; the same flag also picks the URL below.
            string act = isEdit == true ? "saveedit" : "save";
            string postData;
            // Rent body: payment and deposit counts are fixed at 3 and 1, and the facility flags
            // from GetPz are spliced in between the fitment and the orientation.
            postData = "txtCommunity=" + villageName +
            "&radUseType=" + userType +
            "&txtProFloor=" + curFloor +
            "&txtFloorNum=" + totalFloor +
            "&txtAreaNum=" + buildArea +
            "&txtRoomNum=" + BedRoom +
            "&txtHallNum=" + LivingRoom +
            "&txtToiletNum=" + BathRoom +
            "&txtProPrice=" + priceInt +
            "&txtPayNum=3&txtDepositNum=1" +
            "&txtHouseAge=" + year +
            "&radFitment=" + fitment +
            pz +
            "&radHouseOri=" + houseOri +
            "&radIsDolmus=" + isDolmus +
            "&txtUserDefine=&txtProName=" + HttpUtility.UrlEncode(res.Title, System.Text.Encoding.GetEncoding("UTF-8")) +
            "&areaTplId=&commTplId=&txtExplain=" + HttpUtility.UrlEncode(res.Memo, System.Text.Encoding.GetEncoding("UTF-8")) +
            "&videoUrl=&radSaleType=" + saleType +
            "&chkUploadPic=" + uploadPic +
            "&hidact=" + act +
            "&hidBrokerID=" + brokerId +
            "&hidCommunityID=" + villageId +
            "&hidCommunityName=" + villageName;
            // The sale body replaces the rent body and switches pageType, which feeds both the
            // post URL and no other part of the body.
            if (res.PublishType == "出售")
            {
                pageType = "sale";
                postData = "txtCommunity=" + villageName +
            "&radUseType=" + userType +
            "&txtProFloor=" + curFloor +
            "&txtFloorNum=" + totalFloor +
            "&txtAreaNum=" + buildArea +
            "&txtRoomNum=" + BedRoom +
            "&txtHallNum=" + LivingRoom +
            "&txtToiletNum=" + BathRoom +
            "&txtProPrice=" + priceInt +
            "&txtHouseAge=" + year +
            "&radFitment=" + fitment +
            "&radHouseOri=" + houseOri +
            "&txtProName=" + HttpUtility.UrlEncode(res.Title, System.Text.Encoding.GetEncoding("UTF-8")) +
            "&txtExplain=" + HttpUtility.UrlEncode(res.Memo, System.Text.Encoding.GetEncoding("UTF-8")) +
            "&hidact=" + act +
            "&hidCommunityID=" + villageId +
            "&hidBrokerID=" + brokerId +
            "&step=step2&hidCommunityName=" + villageName;
            }
            string url = "";
            // A new listing posts to the step1 page, while an edit embeds the listing's stored
            // WebPublishID in the URL.
            if (!isEdit)
            {
                url = string.Format("http://my.anjuke.com/user/broker/propertynew/{0}/step1/W0QQoooflagZ1", pageType);
            }
            else
            {
                url =string.Format( "http://my.anjuke.com/user/broker/propertynew/{0}/step1/W0QQpropidZ{1}QQhidactZedit", pageType, res.WebPublishID);
            }
            // After this post, the property id is scraped from the reply text between PROID": and
            // the next comma and kept in PublishWebID for UploadImage and the publish event.
            string postResult = httphelper.PostDataToUrl(postData, url);
           
            //获取发布的ID
            this.PublishWebID = Common.GetHtmlString(postResult, "PROID\":", ",");
            
            return postResult;
        }

        /// <summary>
        /// Overwritten by each Publish call; UploadImage and UploadImageAndGetResult read whatever
        /// the latest call left, so they must run straight after Publish for the same listing.
        /// </summary>
        string PublishWebID;

        /// <summary>
        /// Treats a reply containing either success marker as success. For a new listing it reads
        /// the view link and uploads the photos; the finally block adds the success line even when
        /// the upload throws, after which the exception goes up to PublishInit's catch.
        /// </summary>
        private string UploadImageAndGetResult(string publishResult, HouseResInfo res, string result, bool isEdit)
        {
            string publishMsg = "发布失败"; string publishUrl = "";
            if (result.Contains("批量传图方法") || result.Contains("编辑成功！"))
            {
                publishMsg = "发布成功";
                try
                {
                    if (!isEdit)
                    {
                        publishUrl = Common.GetHtmlString(result, "您可以查看&nbsp;<a href=\"", "\"");

                        UploadImage(res);
                    }
                }
                finally
                {
                    publishResult += res.Title + "，发布成功\r\n";
                }
            }
            else
                if (result.Contains("alert('"))
                {
                    publishMsg = Common.GetHtmlString(result, "alert('", "'");
                    publishResult += res.Title + "，发布失败【" + publishMsg + "】\r\n";
                }
                else
                {
                    publishResult += res.Title + "，发布失败\r\n";
                }
            // Only new publishes raise the event, and they raise it for failures too, with
            // PublishResult "发布失败" and an empty PublishedUrl.
            if (!isEdit)
                if (m_events != null)
                {
                    PublishSiteInfo sinfo = new PublishSiteInfo();
                    sinfo.PublishResult = publishMsg;
                    sinfo.PublishedUrl = publishUrl;
                    sinfo.SiteId = SITE_ID;
                    sinfo.WebPublishID = PublishWebID;
                    m_events.InsertPublishSucceed(res.ID, sinfo);
                }
            return publishResult;
        }

        /// <summary>
        /// Uploads each listed photo that exists under Common.AppDir, builds a descriptor for it
        /// from the upload reply, and then posts all descriptors in one request to the step2 page
        /// of the property that Publish created.
        /// </summary>
        private void UploadImage(HouseResInfo res)
        {

            if (res.HousePic.Count > 0)
            {
                string contents = "";
                string basePath = Common.AppDir;
                for (int i = 0; i < res.HousePic.Count; i++)
                {
                    HouseResPic hp = res.HousePic[i];
                    string imagePath = Path.Combine(basePath, hp.PicUrl);
                    // Missing files are skipped, but the index i still advances, so the dropDesc
                    // numbers follow positions in HousePic and can have gaps.
                    if (!File.Exists(imagePath))
                    {
                        continue;
                    }
                    NameValueCollection nvc = new NameValueCollection();
                    // The multipart upload reuses the shared cookie container, so it runs under
                    // the session opened by VerifyLogin.
                    string uploadReply = Upload.PostFile(new Uri("http://upd1.ajkimg.com/upload-anjuke"), nvc, imagePath, "image/pjpeg", "file", httphelper.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));

                    string imageId = Common.GetHtmlString(uploadReply, "\"id\":\"", "\"");

                    string time = Common.GetHtmlString(uploadReply, ";s:10:\\\"", "\\\"");

                    string fileSize = Common.GetHtmlString(uploadReply, ";s:6:\\\"", "\\\"");

                    // The image id, upload time and file size scraped above are inserted into a
                    // fixed descriptor template; the thumbnail URL is derived from the image id
                    // and the other fields are constants.
                    string images = imageId + "|http://pic1.ajkimg.com/display/" + imageId + "/100x75.jpg|||1|a:8:{s:12:\"FileDateTime\";s:10:\"" + time + "\";s:8:\"FileSize\";s:6:\"" + fileSize + "\";s:8:\"MimeType\";s:0:\"\";s:4:\"Make\";s:0:\"\";s:5:\"Model\";s:0:\"\";s:8:\"Software\";s:19:\"Adobe Photoshop 7.0\";s:8:\"DateTime\";s:10:\"" + time + "\";s:9:\"copyright\";i:0;}|550|321|" + fileSize;

                    contents += "&dropDesc[" + (i + 1) + "]=&newupdcomm[]=" + images + "&commorder[]=";
                }
                // Sent once per listing; when every file was skipped, contents is empty and the
                // post still carries the remaining fields.
                string post_param = "file=" + contents + "&defaultImgID=0&hidact=savepic";
                string nextWeb = "";
                string pageType = res.PublishType == "出租" ? "rent" : "sale";
                if (PublishWebID != "")
                    nextWeb = string.Format("http://my.anjuke.com/user/broker/propertynew/{1}/step2/W0QQpropidZ{0}QQsaletypeZ2QQoooflagZ1", PublishWebID, pageType);
                // Without a property id there is no step2 URL, so the photo descriptors are
                // dropped and nothing is posted.
                if (nextWeb == "") return;
                httphelper.PostDataToUrl(post_param, nextWeb);
            }


        }
        #endregion
        #region IHouseOperation 成员

        #region 获取工作台的小区信息 GetVillageInfo(System.Net.CookieCollection cc, string keyWord)
        /// <summary>
        /// Looks up communities by keyword in the configured city on a new client seeded with the
        /// caller's cookies. Spaces are stripped from the reply, each selectCommName(...) call is
        /// matched, and after quotes and parentheses are removed the comma-separated arguments give
        /// the name first and the id second.
        /// </summary>
        public List<VillageBaseInfo> GetVillageInfo(System.Net.CookieCollection cc, string keyWord)
        {
            var h = new HttpHelper();
            foreach (Cookie ccookie in cc)
            {
                h.HttpCookieContainer.Add(ccookie);
            }
            List<VillageBaseInfo> list = new List<VillageBaseInfo>();
            string url1 = string.Format("http://my.anjuke.com/ajax/community/list/W0QQiframeidZifrCommunityListQQhidcommidZhidCommunityIDQQcommunityidZtxtCommunityQQcityidZ{0}QQkwZ{1}",
                m_siteProperties.CityID, HttpUtility.UrlEncode(keyWord, System.Text.Encoding.GetEncoding("UTF-8")));

            string result = h.GetDataFromUrl(url1);
            result = result.Replace(" ", "");
            string pattern = @"(try{selectCommName\()[\S]*?\);";
            Regex r = new Regex(pattern);
            MatchCollection mc = r.Matches(result);
            foreach (Match m in mc)
            {
                if (m.Success)
                {
                    string callArgs = m.Value.Replace("try{selectCommName(", "").Replace(")", "").Replace("'", "");
                    string[] villageFields = callArgs.Split(',');
                    string aerVillageName = villageFields[0];
                    string aerVillageID = villageFields[1];

                    VillageBaseInfo vbi = new VillageBaseInfo();
                    vbi.Name = aerVillageName;
                    vbi.ID = aerVillageID;
                    list.Add(vbi);
                }
            }
            return list;
        }

        #endregion

        #region 登录 Login()
        /// <summary>
        /// 登录
        /// </summary>
        /// <returns>成功则返回Cookie,失败则返回Null</returns>
        public CookieCollection Login()
        {
            // Unlike VerifyLogin, this uses the site's default credentials on its own client with
            // a 2000 ms timeout.
            HttpHelper h = new HttpHelper();
            h.TimeOut = 2000;
            string tempurl = "http://agent.anjuke.com/login";
            h.GetDataFromUrl(tempurl);
            h.AllowAutoRedirect = true;//设置301重定向
            string loginData = "sid=anjuke&username={0}&password={1}&url=aHR0cDovL215LmFuanVrZS5jb20vdXNlci9icm9rZXIvcHJvcGVydHkvcmVudC9zdGVwMQ==";

            string result = h.PostDataToUrl(string.Format(loginData, HttpUtility.UrlEncode(m_siteProperties.DefaultUserName, System.Text.Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(m_siteProperties.DefaultPassword, System.Text.Encoding.GetEncoding("utf-8"))), "http://my.anjuke.com/usercenter/login");

            // A blank reply means the login failed and gives null instead of cookies.
            if (result.Trim() == "")
            {
                return null;
            }
            // Stores the meta-refresh URL as it stands, without the @@Url placeholder that
            // VerifyLogin inserts, and replaces whatever m_verUrl held before.
            m_verUrl = Common.GetHtmlString(result, "<meta http-equiv=\"refresh\" content=\"0;URL=", "\"");
            string result1 = h.GetDataFromUrl(m_verUrl);

            string imgSrc = Common.GetHtmlString(result1, "</span>为必填)</span><img src=\"", "\"");

            h.GetDataFromUrl("http://my.anjuke.com" + imgSrc);
            // The redirect page and the image it names are fetched first, so the returned cookies
            // include anything those requests set.
            return Common.GetAllCookies(h.HttpCookieContainer);
        }
        #endregion

        #region 获取周边信息 GetAroundInfo(string villageName)
        /// <summary>
        /// 获取周边信息
        /// </summary>
        /// <param name="villageName"></param>
        /// <returns></returns>
        public string GetAroundInfo(string villageName)
        {
            // Always returns an empty string.
            return "";
        }
        #endregion

        #region 从好租网获取房源信息 ExtractHouseRes()
        /// <summary>
        /// 从好租网获取房源信息
        /// </summary>
        /// <returns></returns>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            // Scrapes one listing page of another site for the configured city and adds each
            // unseen listing to the tables through Common.AddSourceDataTable; every entry is
            // recorded as 出租. Any exception is logged and turned into a "失败：" message.
            try
            {
                if (m_siteProperties == null || m_siteProperties.CityStr == null)
                    throw new Exception("获取城市标识值为空");
                HttpHelper h = new HttpHelper();
                string result = h.GetDataFromUrl(string.Format("http://{0}.haozu.com/listing/l2-o3-x1/", m_siteProperties.CityStr));
                Regex regHouse = new Regex("(?<=<dl class=\"dl_list_house clear_box\")([\\w\\W]*?)(?=</dl>)");
                MatchCollection mchs = regHouse.Matches(result);
                // Matches are walked from last to first, so rows are added in reverse page order.
                for (int i = mchs.Count - 1; i >= 0; i--)
                {
                    string tempValue = mchs[i].Value;
                    //标题
                    string title = Common.GetHtmlString(tempValue, "target=\"_blank\" title=\"", "\"");
                    //地址
                    string address = Common.GetHtmlString(tempValue, "<address>", "</address>").Replace("&nbsp;", " ");
                    //链接
                    string url = Common.GetHtmlString(tempValue, "href=\"", "\"");
                    // The lock serialises this lookup with other code that locks the same table.
                    lock (sourceDt)
                    {
                        // Single quotes are doubled for the DataTable filter syntax: a URL a'b
                        // becomes ResUrl='a''b'. A URL that is already present skips the listing.
                        if (sourceDt.Select("ResUrl='" + url.Replace("'", "''") + "'").Length > 0)
                            continue;
                    }
                    string village = "";
                    string pt = "出租";//发布类型：1出租2出售
                    //信息
                    string infos = Common.GetHtmlString(tempValue, "<p class=\"p_tag\">", "</p>").Replace("\n", "").Replace(" ", "");
                    // The split uses the full-width comma; the first part is taken as the village
                    // only when there are more than three parts, otherwise village stays empty.
                    string[] infoInfos = infos.Split('，');
                    if (infoInfos.Length > 3)
                    {
                        village = infoInfos[0];
                    }
                    //价格
                    string priceStr = Common.GetHtmlString(tempValue, "<dd class=\"dd_price\"><strong>", "</strong>");
                    int price = Common.GetPrice(priceStr);

                    Common cmn = new Common();
                    cmn.AddSourceDataTable(sourceDt, dt, pt, url, title, address, price, village, infos, "好租网");
                }
                return "成功";
            }
            catch (Exception ex)
            {
                Common.WriteLocalLog("采集房源(好房网)", ex.Message + "，详情：" + ex.StackTrace);
                return "失败：" + ex.Message;
            }
        }
        #endregion

        #region 根据电话，判断是否违规 IsIllegalityByPhoneNumber(string Url)
        /// <summary>
        /// 根据电话，判断是否是违规用户
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            // Takes the text of the strong element inside the tel_border div on the page, trims
            // it, and leaves the decision to Common.IsAgencyPhone.
            string html = new HttpHelper().GetDataFromUrl(Url);
            string ph = Common.GetHtmlString(html, "<div class=\"tel_border\">", "</div>");
            ph = Common.TrimString(Common.GetHtmlString(ph, "<strong>", "</strong>"));
            return Common.IsAgencyPhone(ph);
        }
        #endregion

        #region 发布房源信息 PublishHouseRes(string userName, string passWord, System.Collections.Generic.List<MELVITIA.HM.Contract.HouseResInfo> houseResList, IHouseResEvent events)
        /// <summary>
        /// 发布房源信息
        /// </summary>
        /// <returns></returns>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            // New publishes: isEdit false selects the create URL, the image upload and the publish
            // event.
            return PublishInit(userName, passWord, houseResList, events, false);
        }
        #endregion

        #region 刷新发布的房源信息 RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        /// <summary>
        /// 刷新发布的房源信息
        /// </summary>
        /// <returns></returns>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            // Always returns an empty string.
            return "";
        }
        #endregion
        /// <summary>
        /// 验证账号，并保存验证Url
        /// </summary>
        string m_verUrl = "";
        /// <summary>
        /// 验证账号 VerifyLogin()
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            // Logs in on the shared httphelper so its cookies serve every later request of this
            // instance; a blank reply gives "失败", and an exception gives "失败" plus its message.
            try
            {
                string tempurl = "http://agent.anjuke.com/login";
                httphelper.GetDataFromUrl(tempurl);
                string loginData = "sid=anjuke&username={0}&password={1}&url=aHR0cDovL3d3dy5hbmp1a2UuY29t";

                string result = httphelper.PostDataToUrl(string.Format(loginData, HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("utf-8"))), "http://my.anjuke.com/usercenter/login");
                if (result.Trim() == "")
                {
                    return "失败";
                }
                // The fixed target string sent in loginData is swapped for @@Url in the stored
                // refresh URL, so PublishInit and DeleteHouseRes can substitute their own target
                // pages.
                m_verUrl = Common.GetHtmlString(result, "<meta http-equiv=\"refresh\" content=\"0;URL=", "\"").Replace("aHR0cDovL3d3dy5hbmp1a2UuY29t", "@@Url");
                return "成功";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }
        #region 修改房源信息 SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        /// <summary>
        /// 修改房源信息
        /// </summary>
        /// <returns></returns>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            // Wraps the single listing in a list and publishes with isEdit true, so Publish posts
            // to the edit URL built from WebPublishID, and no photos are uploaded and no event is
            // raised.
            List<HouseResInfo> list = new List<HouseResInfo>();
            list.Add(houseRes);
            return PublishInit(userName, passWord, list, events, true);
        }
        #endregion
        #region 删除房源 DeleteHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList)
        /// <summary>
        /// 删除房源
        /// </summary>
        /// <returns></returns>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            try
            {
                string loginResult = VerifyLogin(userName, passWord, null);
                if (loginResult == "成功")
                {

                    string rentIds = "", saleIds = "";
                    foreach (var res in houseResList)
                    {
                        // The property id is the last path segment of PublishUrl: ".../12345"
                        // gives "12345", and a URL without a slash is used whole, since
                        // LastIndexOf gives -1 and l becomes 0.
                        int l = res.PublishUrl.LastIndexOf("/") + 1;
                        string propId = res.PublishUrl.Substring(l, res.PublishUrl.Length - l);
                        if (res.PublishType == "出租")
                            rentIds += "&rproid[]=" + propId;
                        else
                        {
                            saleIds += "&rproid[]=" + propId;
                        }
                    }
                    // Each listing goes into the rent or the sale body by PublishType; both bodies
                    // request action=hide, and both are posted even when one holds no ids.
                    string rentHideData = "propsort=0,0" + rentIds + "&action=hide&act=rent&ctype=0&ob=738328";
                    string saleHideData = "propsort=0,0" + saleIds + "&action=hide&act=sale&ctype=0&ob=738328";


                    // The rent management page is opened through the stored template before the
                    // two hide posts are sent.
                    string url1 = m_verUrl.Replace("@@Url", "aHR0cDovL215LmFuanVrZS5jb20vdXNlci9icm9rZXJwcm9wbWFuYWdlL1cwUVFhY3RacmVudA==");
                    httphelper.GetDataFromUrl(url1);

                    string nextWeb = "http://my.anjuke.com/user/brokerpropmanage/W0QQactZrent";
                    string nextWeb2 = "http://my.anjuke.com/user/brokerpropmanage/W0QQactZsale";
                    httphelper.AllowAutoRedirect = true;//设置301重定向
                    string result = httphelper.PostDataToUrl(rentHideData, nextWeb);
                    string result2 = httphelper.PostDataToUrl(saleHideData, nextWeb2);

                    // Success needs "操作成功" in both replies; if either lacks it, the whole call
                    // reports "删除失败".
                    if (!result.Contains("操作成功") || !result2.Contains("操作成功"))
                        return "删除失败";
                    return "删除成功";
                }
                else
                    return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }
        #endregion

        #region 自动登录管理中心，以便精确发布 LoginManageCenter(WebBrowser web, string userName, string passWord)
        /// <summary>
        /// 自动登录管理中心，以便精确发布
        /// </summary>
        /// <param name="web"></param>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                // Logs in over HTTP, copies every cookie of the shared client to
                // Common.InternetSetCookie for the site host, and then drives the browser control
                // with the stored redirect URL.
                string loginResult = VerifyLogin(userName, passWord, null);
                if (loginResult == "成功")
                {
                    CookieCollection allCookies = Common.GetAllCookies(httphelper.HttpCookieContainer);
                    foreach (Cookie item in allCookies)
                    {
                        Common.InternetSetCookie("http://my.anjuke.com", item.Name, item.Value);
                    }
                    web.Navigate(m_verUrl);
                    // The loop runs Application.DoEvents until the page finishes loading, so other
                    // UI events can be handled in the meantime.
                    while (web.ReadyState != WebBrowserReadyState.Complete)
                        Application.DoEvents();

                    // This navigation is not waited on; the call returns "成功" while the page may
                    // still be loading.
                    web.Navigate("http://my.anjuke.com/user/brokerpropmanage/W0QQactZsale");

                    return "成功";
                }
                else
                    return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败：" + ex.Message;
            }
        }
        #endregion
        #region 根据传过来的参数，精确发布房源 FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        /// <summary>
        /// 精确发布
        /// </summary>
        /// <param name="web"></param>
        /// <param name="UserName"></param>
        /// <param name="Phone"></param>
        /// <param name="HouseRes"></param>
        /// <returns></returns>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            // Opens the blank sale or rent form in the browser, waiting for it to load, and fills
            // it from the listing. Only the rent form gets the radIsDolmus_1 radio and the
            // facility checkboxes. The form fields take the raw listing values, so the price is
            // not converted as Publish does, and radUseType is set to "9". The method always
            // returns an empty string.
            string rentUrl = "http://my.anjuke.com/user/broker/propertynew/rent/step1/W0QQoooflagZ1";
            string saleUrl = "http://my.anjuke.com/user/broker/propertynew/sale/step1/W0QQoooflagZ1";
            string fitMent = GetFitMent(HouseRes);
            string housOri = GetHouseOri(HouseRes);
            var fi = Common.GetFloorInfo(HouseRes.Floor);
            string currFloor = fi.CurrentFloor;
            string totalFloor = fi.TotalFloor;
            if (HouseRes.PublishType == "出售")
            {

                web.Navigate(saleUrl);
                while (web.ReadyState != WebBrowserReadyState.Complete)
                    Application.DoEvents();

            }
            else
            {
                web.Navigate(rentUrl);
                while (web.ReadyState != WebBrowserReadyState.Complete)
                    Application.DoEvents();
                try
                {
                    web.Document.GetElementById("radIsDolmus_1").SetAttribute("checked", "true");

                    HtmlElementCollection hecs = web.Document.GetElementsByTagName("label");
                    // A checkbox is ticked when a label that points at a chk field has text found
                    // in HouseEquipment or Infrastructure.
                    foreach (HtmlElement he in hecs)
                    {
                        if (he.OuterHtml.Contains("for=chk") || he.OuterHtml.Contains("for=\"chk"))
                            if (HouseRes.HouseEquipment.Contains(he.OuterText.Trim())
                                || HouseRes.Infrastructure.Contains(he.OuterText.Trim()))
                            {
                                // For an unquoted label such as <LABEL for=chkHaveTv>电视</LABEL>,
                                // the text between "for=" and ">" gives the id chkHaveTv; the
                                // second pattern is tried only when the first finds nothing.
                                string checkboxId = Common.GetHtmlString(he.OuterHtml, "for=", ">");
                                if (checkboxId == "")
                                    checkboxId = Common.GetHtmlString(he.OuterHtml, "for=\"", "\">");
                                web.Document.GetElementById(checkboxId).SetAttribute("checked", "true");
                            }
                    }
                }
                catch { }

            }
            try
            {
                // Any missing element throws and the catch stops filling at that point, so fields
                // after the failing one stay empty.
                web.Document.GetElementById("txtCommunity").SetAttribute("value", HouseRes.AJKVillageName);

                web.Document.GetElementById("txtAreaNum").SetAttribute("value", HouseRes.BuildingArea);
                web.Document.GetElementById("txtProPrice").SetAttribute("value", HouseRes.Price);
                web.Document.GetElementById("txtRoomNum").SetAttribute("value", HouseRes.BedRoomNum);
                web.Document.GetElementById("txtHallNum").SetAttribute("value", HouseRes.LivingRoomNum);
                web.Document.GetElementById("txtToiletNum").SetAttribute("value", HouseRes.BathRoomNum);
                web.Document.GetElementById("radUseType").SetAttribute("value", "9");
                web.Document.GetElementById("radFitment").SetAttribute("value", fitMent);
                web.Document.GetElementById("radHouseOri").SetAttribute("value", housOri);
                web.Document.GetElementById("txtProFloor").SetAttribute("value", currFloor);
                web.Document.GetElementById("txtFloorNum").SetAttribute("value", totalFloor);
                web.Document.GetElementById("txtHouseAge").SetAttribute("value", HouseRes.BuildingTime);
                web.Document.GetElementById("txtProName").SetAttribute("value", HouseRes.Title);
                web.Document.GetElementById("txtExplain").SetAttribute("value", HouseRes.Memo);
            }
            catch { }
            return "";
        }
        #endregion
        #endregion
    }
}

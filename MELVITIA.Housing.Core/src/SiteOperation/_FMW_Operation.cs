/*
 * Publishes, refreshes and deletes property listings on one listing website by replaying its
 * ASP.NET WebForms posts through a shared HttpHelper, and can also fill the same add form inside a
 * WebBrowser. Each public remote operation first calls VerifyLogin, whose login post leaves
 * session cookies in hh's cookie container; the later GETs and POSTs travel on those cookies.
 * Before each form post the target page is fetched so that its __VIEWSTATE and __EVENTVALIDATION
 * values can be scraped and sent back. Listing values are turned into form values through
 * HouseConfigManage lookups in FMW_Config.xml. Results come back as returned text and, for
 * publishing, through IHouseResEvent.
 */
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.PropertiesClass;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Net;
using System.Collections.Specialized;
using MELVITIA.Housing.Core.Interface;
using System.IO;
using System.Data;
using MELVITIA.HM.Contract.Publish;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// Implements IHouseOperation for one site; the extract, phone-check and sync members throw
    /// NotSupportedException. The fields hh, hcm, m_floorinfo and m_events belong to the instance
    /// and are reused across calls, so every call on one instance shares the same cookies and
    /// state.
    /// </summary>
    public class _FMW_Operation : IHouseOperation
    {
        /// <summary>
        /// Single HTTP client whose cookie container carries the login session into every later
        /// request, including the cookies that LoginManageCenter copies to the browser.
        /// </summary>
        HttpHelper hh = new HttpHelper();
        /// <summary>
        /// Config lookup, recreated from FMW_Config.xml at the start of each PublishOneHouseRes and
        /// SetHouseInfo call.
        /// </summary>
        private HouseConfigManage hcm;
        /// <summary>
        /// Floor split for the listing currently being posted, parsed from HouseResInfo.Floor by
        /// Common.GetFloorInfo.
        /// </summary>
        private FloorInfo m_floorinfo;
        /// <summary>
        /// Site id stamped on each PublishSiteInfo reported through m_events.
        /// </summary>
        private String SITE_ID = "FMW";
        /// <summary>
        /// Set only by PublishHouseRes; PublishOneHouseRes reports each listing through it when it
        /// is not null.
        /// </summary>
        private IHouseResEvent m_events;
        /// <summary>
        /// Order matters: GetcbkDevice turns each entry's index i into the checkbox control name
        /// ctl plus (3 + i), so inserting or reordering an item shifts the form field of every item
        /// after it.
        /// </summary>
        private List<String> cbkDeviceList = new List<string>() 
        { "水", "电", "煤气", "电话", "电视", "热水器", "洗衣机", "冰箱", "空调", "家具", "宽带", "学校", "医院", "邮局", "商城", "银行", "看湖", "看海", "看山" };

        #region IHouseOperation 成员

        /// <summary>
        /// Not supported for this site; calling it always throws.
        /// </summary>
        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported for this site; calling it always throws.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 发布房源信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseResList"></param>
        /// <param name="events"></param>
        /// <returns>各房源的发布结果</returns>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            string strReturn = "";
            try
            {
                // Stored so that PublishOneHouseRes can report each listing; it remains set after
                // this call returns.
                m_events = events;
                // Login must succeed before any add form is fetched; any other reply, for example
                // an alert text ending in #, is returned as it is and nothing is posted.
                String retStr = this.VerifyLogin(userName, passWord, events);
                if (!retStr.Equals("成功"))
                {
                    return retStr;
                }

                // typeId=4 selects the sale form and typeId=1 the rent form; the same two ids
                // select the manage lists used by refresh and delete.
                string salePublishAddress = "http://www.fang33.com/FCard/Manage/HouseInfo/HouseInfosAdd.aspx?typeId=4";
                string rentPublishAddress = "http://www.fang33.com/FCard/Manage/HouseInfo/HouseInfosAdd.aspx?typeId=1";

                // Each listing appends its title, its bracketed result, an & and a line break; a
                // PublishType of exactly 出售 picks the sale form, and every other value picks the
                // rent form.
                foreach (HouseResInfo hri in houseResList)
                {
                    if (hri.PublishType.Equals("出售"))
                    {
                        strReturn += hri.Title + "，发布结果：【" + PublishOneHouseRes(salePublishAddress, hri) + "】&\r\n";
                    }
                    else
                    {
                        strReturn += hri.Title + "，发布结果：【" + PublishOneHouseRes(rentPublishAddress, hri) + "】&\r\n";
                    }
                }
                return strReturn;
            }
            catch (Exception ee)
            {
                // An exception from any listing, such as a road lookup that returns fewer than two
                // items, ends the loop here and returns only this failure text, without the
                // results already gathered in strReturn.
                return "失败" + ee.Message;
            }
        }

        /// <summary>
        /// Posts one listing. It fetches the add form for its state fields, uploads each picture
        /// file that exists, builds the whole form body from the mapped values and posts it. retStr
        /// stays 发布失败 unless the final reply confirms the add.
        /// </summary>
        private string PublishOneHouseRes(string publishUrl, HouseResInfo hri)
        {
            string retStr = "发布失败";
            // These state fields are read before the picture uploads and are posted back with the
            // final form, not with the upload posts.
            string getpage = hh.GetDataFromUrl(publishUrl);
            string VIEWSTATE = Common.GetHtmlString(getpage, "id=\"__VIEWSTATE\" value=\"", "\"");
            string EVENTVALIDATION = Common.GetHtmlString(getpage, "id=\"__EVENTVALIDATION\" value=\"", "\"");

            //1.房屋配置
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "FMW_Config.xml"));
            // Each GetValueByName call maps a listing value to the value the site's form expects,
            // looked up under the named group.
            string fwlx = hcm.GetValueByName("房屋类型", hri.SuiteType);
            string area = hcm.GetValueByName("区域", hri.AreaAddress);
            string road = hri.RoadAddress;
            // A blank road falls back to the area name, so the road lookup still has a key.
            if (road.Trim().Equals(""))
            {
                road = hri.AreaAddress;
            }
            // Item 0 is posted as ddlSec and item 1, URL-encoded, as hidSec, so this lookup has to
            // return at least two entries.
            List<string> roadList = hcm.GetValueNameByPRName("路段", road);

            string cx = hcm.GetValueByName("朝向", hri.Orientations);
            string price_unit = hcm.GetValueByName("价格单位", hri.Units);
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            string device = "";
            // Infrastructure and equipment share one run of ctlNN= pairs placed before txtshebei;
            // surroundings are built separately and placed before txtpeitao.
            device += GetcbkDevice(hri.Infrastructure);
            device += GetcbkDevice(hri.HouseEquipment);
            string surround = GetcbkDevice(hri.SurroundingEquipment);
            string zhuangxiu = hcm.GetValueByName("装修程度", hri.DecorateDegree);
            string housetype = hcm.GetValueByName("房屋性质", hri.BuildingProperties);
            string houseserver = hcm.GetValueByName("评估服务", hri.AssessmentServices);
            // Posted as txtPeriod: 15 unless EffectiveDay parses as a number below 15. For example
            // "10" gives "10", while "20" or "abc" keep "15".
            string houseyear = "15";
            float effectiveDay;
            if (float.TryParse(hri.EffectiveDay, out effectiveDay) && effectiveDay < 15.0)
            {
                houseyear = hri.EffectiveDay;
            }
            string usearea = hri.UsableArea;
            // An empty usable area is replaced by the building area, an empty property by 产权 and
            // an empty structure by 不清楚.
            if (hri.UsableArea.Equals(""))
            {
                usearea = hri.BuildingArea;
            }
            string property = hri.Property;
            if (property.Equals(""))
            {
                property = "产权";
            }
            string BuildingStructure = hri.BuildingStructure;
            if (BuildingStructure.Equals(""))
            {
                BuildingStructure = "不清楚";
            }
            string ImgArr = "";
            // Today's date in yyyyMMdd form names the upload folder; the same value appears in
            // savepath, HidIdList and commImgPath so all three point at the same file.
            string pdate = DateTime.Now.ToString("yyyyMMdd");
            string strExecPath = Path.GetDirectoryName(Application.ExecutablePath);

            foreach (HouseResPic Hrp in hri.HousePic)
            {
                // Picture paths are taken relative to the executable's folder; missing files are
                // skipped without error.
                String picUrl = Path.Combine(strExecPath, Hrp.PicUrl);
                if (!(File.Exists(picUrl))) continue;

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add("filetype", "*.jpg;*.bmp;*.gif;*.png");
                nvc.Add("savepath", "/Upload/images/" + pdate + "/");
                nvc.Add("waterset", "70|4|10|/Images/ImageWater.png");
                nvc.Add("Event", "upload");
                nvc.Add("Upload", "Submit Query");
                // First step for each picture: a multipart upload to the site's Ajax handler using
                // hh's cookies. The returned name is used below as name.jpg.
                String imageName = Upload.PostFile(new Uri("http://www.fang33.com/IQDTools/FileUpload/AjaxUpload.ashx"), nvc, picUrl, "image/pjpeg", "Filedata", hh.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));

                // A fresh random number is passed as rad when fetching the watermark page, whose
                // state fields are needed for the confirming post.
                Random rd = new Random();
                string rad = rd.NextDouble().ToString();
                string page2 = hh.GetDataFromUrl("http://www.fang33.com/admin/Upload/ImgWaterUpload.aspx?rad=" + rad);

                string VIEWSTATE2 = Common.GetHtmlString(page2, "id=\"__VIEWSTATE\" value=\"", "\"");
                string EVENTVALIDATION2 = Common.GetHtmlString(page2, "id=\"__EVENTVALIDATION\" value=\"", "\"");

                string imgPost2 = "__EVENTTARGET={0}&__EVENTARGUMENT={1}&__VIEWSTATE=" + System.Web.HttpUtility.UrlEncode(VIEWSTATE2)
                            + "&__EVENTVALIDATION=" + System.Web.HttpUtility.UrlEncode(EVENTVALIDATION2)
                            + "&Upload1$HidIdList=/Upload/images/" + pdate + "/" + imageName + ".jpg&btnUpLoad="
                            + System.Web.HttpUtility.UrlEncode("确定添加", System.Text.Encoding.GetEncoding("utf-8"));

                // Both event fields are formatted to empty, giving
                // __EVENTTARGET=&__EVENTARGUMENT=.
                imgPost2 = string.Format(imgPost2, "", "");
                // Each picture adds a commImgTit and commImgPath pair. Formatting right away
                // replaces {0} with an empty title, so ImgArr carries no braces into the main
                // template's string.Format.
                ImgArr += "commImgTit={0}&commImgPath=/Upload/images/" + pdate + "/" + imageName + ".jpg&";

                ImgArr = string.Format(ImgArr, "");

                // Second step: confirms the uploaded file through the watermark page; the reply is
                // not checked.
                hh.PostDataToUrl(imgPost2, "http://www.fang33.com/admin/Upload/ImgWaterUpload.aspx");
            }
            // Template for the whole add form, with placeholders {0} to {36}. The device, surround
            // and ImgArr strings are spliced in literally before Format, so they must contain no
            // braces.
            string post = "__VIEWSTATE={0}&__EVENTVALIDATION={1}&txtTitle={2}&ddlhousType={3}&ddlhouseTypeD={4}&ddlArea={5}&hidArea={6}&ddlSec={7}&hidSec={8}&txtHouseName={9}&txtHouseAddress={10}"
                        + "&txtEdArea={11}&txtUsedArea={12}&ddlF={13}&ddlT={14}&ddlW={15}&ddlYt={16}&ddlCx={17}&txtPrice={18}&ddlPriceType={19}&txtBCeng={20}&txtECeng={21}&txtPeriod={22}&dllHCreateD={23}&"
                        + device + "txtshebei={24}&" + surround + "txtpeitao={25}&zhuangxiu={26}&radCq={27}&radFwxz={28}&radFwjg={29}&radfuwu={30}&radzhongjie={31}&radyeshui={32}&txtCoverImg={33}&"
                        + ImgArr + "txtDetail={34}&txtTelephone={35}&btnSub={36}";

            // Text values are URL-encoded as UTF-8, while option ids and numbers are posted as
            // they are. hidArea gets the area name plus 区. ddlhouseTypeD, txtshebei, txtpeitao and
            // txtCoverImg are sent empty, ddlYt is sent as 1, and radzhongjie and radyeshui as 0.
            post = string.Format(post,
                System.Web.HttpUtility.UrlEncode(VIEWSTATE),
                System.Web.HttpUtility.UrlEncode(EVENTVALIDATION),
                System.Web.HttpUtility.UrlEncode(hri.Title.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                fwlx.Trim(),
                "",
                area,
                System.Web.HttpUtility.UrlEncode(hri.AreaAddress.Trim() + "区", System.Text.Encoding.GetEncoding("utf-8")),
                roadList[0].Trim(),
                System.Web.HttpUtility.UrlEncode(roadList[1].Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                System.Web.HttpUtility.UrlEncode(hri.VillageName.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                System.Web.HttpUtility.UrlEncode(hri.DetialAddress.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                hri.BuildingArea.Trim(),
                usearea,
                hri.BedRoomNum.Trim(),
                hri.LivingRoomNum.Trim(),
                hri.BathRoomNum.Trim(),
                "1",
                System.Web.HttpUtility.UrlEncode(cx.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                hri.Price,
                System.Web.HttpUtility.UrlEncode(price_unit.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                m_floorinfo.CurrentFloor,
                m_floorinfo.TotalFloor,
                houseyear.Trim(),
                hri.BuildingTime.Trim(),
                "",
                "",
                System.Web.HttpUtility.UrlEncode(zhuangxiu.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                System.Web.HttpUtility.UrlEncode(property.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                System.Web.HttpUtility.UrlEncode(housetype.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                System.Web.HttpUtility.UrlEncode(BuildingStructure.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                houseserver.Trim(),
                "0",
                "0",
                "",
                System.Web.HttpUtility.UrlEncode(hri.Memo.Trim(), System.Text.Encoding.GetEncoding("utf-8")),
                hri.UserInfo.Phone.Trim(),
                System.Web.HttpUtility.UrlEncode("提交", System.Text.Encoding.GetEncoding("utf-8")));

            string postResult = hh.PostDataToUrl(post, publishUrl);
            String id = "";
            // Success is recognised only by 添加成功 in the reply; the new listing id is then cut from
            // the id= parameter of the redirect script.
            if (postResult.Contains("添加成功"))
            {
                retStr = "发布成功";
                id = Common.GetHtmlString(postResult, "location.href='LeaseResult.aspx?type=1&id=", "'");
            }
            // Reported for every listing, failed ones included; on failure the id is empty and
            // PublishResult is 发布失败.
            if (m_events != null)
            {
                String url = "http://leasehouse.fang33.com/LeaseHouse.aspx?type=1";
                // The view URL uses type=1 only when PublishType is exactly 出租, and type=4
                // otherwise.
                if (hri.PublishType != "出租")
                    url = "http://leasehouse.fang33.com/LeaseHouse.aspx?type=4";

                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = retStr;
                psi.PublishedUrl = url + "&id=" + id;
                psi.SiteId = SITE_ID;
                psi.WebPublishID = id;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
            return retStr;
        }

        /// <summary>
        /// Builds form pairs for every cbkDeviceList entry found in Device. The control number is 3
        /// plus the index, padded to two digits: 水 (index 0) gives ctl03=水&amp;, 洗衣机 (6) gives
        /// ctl09 and 冰箱 (7) gives ctl10. 电视 is posted as 彩电. Matching is by substring, so a text
        /// containing 电视 also sets 电. An empty Device gives an empty string.
        /// </summary>
        private string GetcbkDevice(string Device)
        {
            string result = "";
            const int PREV_COUNT = 3;//前面已选3个
            for (int i = 0; i < cbkDeviceList.Count; i++)
            {
                if (Device.Contains(cbkDeviceList[i]))
                {
                    if (cbkDeviceList[i] == "电视")
                    {
                        // Any index above 6 already makes 3 + i a two-digit number, so only the
                        // lower indexes need the 0 pad.
                        if (i > 6)
                            result += "ctl" + (PREV_COUNT + i) + "=彩电&";
                        else
                            result += "ctl0" + (PREV_COUNT + i) + "=彩电&";
                    }
                    else
                    {
                        if (i > 6)
                            result += "ctl" + (PREV_COUNT + i) + "=" + cbkDeviceList[i] + "&";
                        else
                            result += "ctl0" + (PREV_COUNT + i) + "=" + cbkDeviceList[i] + "&";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 刷新房源信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="events"></param>
        /// <returns>刷新结果</returns>
        public string RefreshHouseRes(String userName, String passWord, IHouseResEvent events)
        {
            try
            {
                string strReturn = "";
                // After login, runs the private refresh for the sale list (typeId=4) and then for
                // the rent list (typeId=1).
                String retStr = this.VerifyLogin(userName, passWord, events);
                if (!retStr.Equals("成功"))
                {
                    return retStr;
                }

                List<String> refreshUrlList = new List<string>()
                {
                    "&typeId=4",
                    "&typeId=1"
                };

                foreach (string RefreshUrl in refreshUrlList)
                {
                    string ret = RefreshHouseRes(RefreshUrl);
                    // Takes the newest result until one starting with 失败 has been stored; after
                    // that, later results cannot replace it, so a failure in either list is what
                    // gets returned.
                    if (!strReturn.StartsWith("失败")) strReturn = ret;
                }

                return strReturn;
            }
            catch (Exception ee)
            {
                return "失败" + ee.Message;
            }
        }

        // http://www.fang33.com/FCard/Manage/HouseInfo/LeaseHouseManage.aspx?size=10&page=1&typeId=4
        private string RefreshHouseRes(String RefreshUrl)
        {
            // Refreshes every listing on every page of one manage list and returns 刷新成功, or 失败，
            // followed by the exception message.
            try
            {
                // The trailing ? is followed by parameters that each begin with &, for example
                // ...aspx?&typeId=4 or ...aspx?&page=2&typeId=4.
                string refreshPath = "http://www.fang33.com/FCard/Manage/HouseInfo/LeaseHouseManage.aspx?";

                string getPage = hh.GetDataFromUrl(refreshPath + RefreshUrl);
                // Pages are counted from the pager links on the first page. Each occurrence of
                // this anchor adds the next page number, so three links give pages 1 to 4.
                string pageKey = "a href=\"?size=10&page=";
                List<string> pageUrlList = new List<string>() { "&page=1" };
                int nPageCount = 1;
                for (int i = 0; i < getPage.Length - pageKey.Length; i++)
                {
                    if (getPage.Substring(i, pageKey.Length) == pageKey)
                    {
                        nPageCount++;
                        pageUrlList.Add("&page=" + nPageCount);
                    }
                }

                for (int j = 0; j < pageUrlList.Count; j++)
                {
                    string UrlNext = refreshPath + pageUrlList[j] + RefreshUrl;
                    getPage = hh.GetDataFromUrl(UrlNext);
                    string VIEWSTATE = Common.GetHtmlString(getPage, "id=\"__VIEWSTATE\" value=\"", "\"");
                    string EVENTVALIDATION = Common.GetHtmlString(getPage, "id=\"__EVENTVALIDATION\" value=\"", "\"");

                    // Each row checkbox carries a listing id in its value. Every id on the page is
                    // read up to the next quote; for example, values 11 and 12 give
                    // mid=11&mid=12&.
                    string inputKey = "<input id=\"mid\" type=\"checkbox\" value=\"";
                    List<String> MidList = new List<string>();
                    String mid = "";

                    for (int i = 0; i < getPage.Length - inputKey.Length; i++)
                    {
                        if (getPage.Substring(i, inputKey.Length) == inputKey)
                        {
                            int start = i + inputKey.Length;
                            // If no closing quote follows, IndexOf returns -1, Substring throws,
                            // and the catch below returns a failure.
                            int end = getPage.IndexOf("\"", i + inputKey.Length);
                            MidList.Add(getPage.Substring(start, end - start));
                        }
                    }

                    for (int i = 0; i < MidList.Count; i++)
                    {
                        mid += "mid=" + MidList[i] + "&";
                    }

                    // Posts the page's state back with all collected ids and the 刷新选中房源 button,
                    // with the list filters reset to 0; a page with no ids is still posted.
                    String refreshPost = "__EVENTTARGET={0}&__EVENTARGUMENT={1}" +
                                "&__VIEWSTATE=" + System.Web.HttpUtility.UrlEncode(VIEWSTATE) +
                                "&__EVENTVALIDATION=" + System.Web.HttpUtility.UrlEncode(EVENTVALIDATION) +
                                "&ddlArea=0&ddlHouseType=0&txtSeach=&ddlTime=0" +
                                "&" + mid +
                                "btnUpdateTime=" + System.Web.HttpUtility.UrlEncode("刷新选中房源", System.Text.Encoding.GetEncoding("utf-8")) +
                                "&";
                    refreshPost = string.Format(refreshPost, "", "");
                    // Sent to the same page URL it was read from, so the view state matches; the
                    // reply is not checked.
                    hh.PostDataToUrl(refreshPost, refreshPath + pageUrlList[j] + RefreshUrl);
                }
                return "刷新成功";
            }
            catch (Exception ex)
            {
                return "失败，" + ex.Message;
            }
        }

        /// <summary>
        /// 验证登录。包括帐户，密码的合法检测，登录状态检测
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="events"></param>
        /// <returns>成功：“成功”;否则返回失败信息</returns>
        public string VerifyLogin(String userName, String passWord, IHouseResEvent events)
        {
            // Fetches the login page for its state fields, then posts the credentials together
            // with image-button click coordinates.
            string url = "http://www.fang33.com/Vip/login.aspx";
            string getpage = hh.GetDataFromUrl(url);
            string VIEWSTATE = Common.GetHtmlString(getpage, "id=\"__VIEWSTATE\" value=\"", "\"");
            string EVENTVALIDATION = Common.GetHtmlString(getpage, "id=\"__EVENTVALIDATION\" value=\"", "\"");

            string post =  "__EVENTTARGET={0}&__EVENTARGUMENT={1}"
                            + "&__VIEWSTATE=" + System.Web.HttpUtility.UrlEncode(VIEWSTATE)
                            + "&__EVENTVALIDATION=" + System.Web.HttpUtility.UrlEncode(EVENTVALIDATION)
                            + "&txtLoginName=" + System.Web.HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("utf-8"))
                            + "&txtPwd=" + System.Web.HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("utf-8"))
                            + "&Image1.x=45&Image1.y=18";
            post = string.Format(post, "", "");
            string ret = hh.PostDataToUrl(post, url);

            // Three outcomes: a reply containing 登录成功 gives 成功; a reply with an alert(" script
            // gives the alert text plus #; anything else gives 失败.
            if (ret.Contains("登录成功"))
                return "成功";
            else if (ret.Contains("alert(\""))
            {
                return Common.GetHtmlString(ret, "alert(\"", "\"") + "#";
            }
            return "失败";
        }

        /// <summary>
        /// Not supported for this site; calling it always throws.
        /// </summary>
        public string SyncHouseRes(string userName, string passWord, MELVITIA.HM.Contract.Publish.HouseResInfo houseRes, IHouseResEvent events)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 删除发布的房源信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseResList"></param>
        /// <returns>成功返回空串;否则返回失败信息</returns>
        public string DeleteHouseRes(String userName, String passWord, List<HouseResInfo> houseResList)
        {
            try
            {
                // This check uses Contains, while publish and refresh test the login result with
                // Equals.
                if (this.VerifyLogin(userName, passWord, null).Contains("成功"))
                {
                    // Ids are grouped by type as runs of &mid=id: a PublishType of 出租 goes to the
                    // rent list, and every other value goes to the sale list.
                    var strRentMidList = "";
                    var strSaleMidList = "";
                    for (int i = 0; i < houseResList.Count; i++)
                    {
                        HouseResInfo hr = houseResList[i];
                        string webID = hr.WebPublishID;
                        if (hr.PublishType == "出租")
                        {
                            strRentMidList += "&mid=" + webID;
                        }
                        else
                        {
                            strSaleMidList += "&mid=" + webID;
                        }

                    }

                    // Rent list (typeId=1) first, then the sale list (typeId=4); a list is skipped
                    // when no id was grouped for it.
                    foreach (var url in new string[] { 
                        "http://www.fang33.com/FCard/Manage/HouseInfo/LeaseHouseManage.aspx?typeId=1", 
                        "http://www.fang33.com/FCard/Manage/HouseInfo/LeaseHouseManage.aspx?typeId=4" })
                    {
                        bool isTypeOne = false;
                        if (url.EndsWith("typeId=1"))
                        {
                            isTypeOne = true;
                            //租的
                            if (strRentMidList == "")
                            {
                                continue;
                            }
                        }
                        else
                        {
                            isTypeOne = false;
                            //卖的
                            if (strSaleMidList == "")
                            {
                                continue;
                            }
                        }


                        var result = hh.GetDataFromUrl(url);

                        // Rebuilds the postback from every hidden input on the page, so hidden
                        // fields beyond the two state fields are sent back too. __EVENTTARGET is
                        // forced to LinkButton1, which names the control the post triggers.
                        Regex mReg = new Regex(@"<input type=""hidden""([\w\W]*?)>");
                        var matches = mReg.Matches(result);
                        //获取页面的某些值
                        var strEventParam = "";
                        foreach (Match ma in matches)
                        {
                            var val = ma.Value;
                            var strName = Common.GetHtmlString(val, @"name=""", @"""");
                            var strVal = Common.GetHtmlString(val, @"value=""", @"""");
                            if (strName == "__EVENTTARGET")
                            {
                                strVal = "LinkButton1";
                            }
                            strEventParam += "&" + strName + "=" + System.Web.HttpUtility.UrlEncode(strVal, System.Text.Encoding.GetEncoding("utf-8"));
                        }

                        // Filters are reset to 0 and the search is left empty, then the grouped
                        // ids are appended; the reply is not read.
                        var strPostParam = strEventParam + "&ddlArea=0&ddlHouseType=0&txtSeach=&ddlTime=0";

                        if (isTypeOne)
                        {
                            strPostParam += strRentMidList;
                        }
                        else
                        {
                            strPostParam += strSaleMidList;
                        }

                        hh.PostDataToUrl(strPostParam, url);
                    }

                    // An empty string means that every needed list was posted.
                    return "";
                }
                else
                {
                    return "登录失败";
                }
            }
            catch (Exception e)
            {
                return "失败：" + e.Message;
            }
        }

        /// <summary>
        /// Logs in over HTTP, then copies each session cookie into the system cookie store with
        /// InternetSetCookie, so the WebBrowser opens the rent manage list already signed in.
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string ret = VerifyLogin(userName, passWord, null);
                if (ret.Equals("成功"))
                {
                    var cooks = Common.GetAllCookies(hh.HttpCookieContainer);

                    foreach (Cookie coo in cooks)
                    {
                        Common.InternetSetCookie(@"http://www.fang33.com", coo.Name, coo.Value);
                    }
                    web.Navigate("http://www.fang33.com/FCard/Manage/HouseInfo/LeaseHouseManage.aspx?typeId=1");
                    return "成功";
                }
                else
                {
                    return "登录失败";
                }
            }
            catch (Exception ex)
            {
                return "失败," + ex.Message;
            }
        }

        /// <summary>
        /// 代码手动发布
        /// </summary>
        /// <param name="UserName">发布的用户名</param>
        /// <param name="Phone">发布的电话</param>
        /// <param name="HouseRes">房源信息</param>
        /// <returns></returns>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            // Loads the sale (typeId=4) or rent (typeId=1) add form into the browser, waits until
            // it is complete and fills it through SetHouseInfo; nothing is submitted. Any
            // exception, such as one from a missing form element, gives 失败， followed by the
            // exception text.
            try
            {
                if (HouseRes.PublishType.Equals("出售"))
                {

                    web.Navigate("http://www.fang33.com/FCard/Manage/HouseInfo/HouseInfosAdd.aspx?typeId=4");
                    // Pumps window messages with DoEvents and returns only once ReadyState reaches
                    // Complete.
                    while (web.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }

                    SetHouseInfo(web, HouseRes, Phone);
                }

                else
                {
                    web.Navigate("http://www.fang33.com/FCard/Manage/HouseInfo/HouseInfosAdd.aspx?typeId=1");
                    while (web.ReadyState != WebBrowserReadyState.Complete)
                    {
                        Application.DoEvents();
                    }

                    SetHouseInfo(web, HouseRes, Phone);
                }

            }
            catch (Exception e)
            {
                return "失败，" + e.ToString();
            }

            return "成功";
        }

        /// <summary>
        /// Fills the add form in place from the listing. Elements are found by id, or by scanning
        /// the select and input tags; a missing id makes GetElementById return null, and the next
        /// call throws.
        /// </summary>
        private void SetHouseInfo(WebBrowser web, HouseResInfo HouseRes, string Phone)
        {
            //标题
            web.Document.GetElementById("txtTitle").SetAttribute("value", HouseRes.Title);

            //房屋类型
            string strFwlx = GetQFwlx(HouseRes);
            // The suite type passes through GetQFwlx, so 商铺, 土地 and 车位 are renamed, and all other
            // values are used as written.
            web.Document.GetElementById("ddlhousType").SetAttribute("value", strFwlx);

            string strFwxz = GetFwlx(HouseRes);
            // The storey class comes from SubSuiteType through GetFwlx.
            web.Document.GetElementById("ddlhouseTypeD").SetAttribute("value", strFwxz);

            //区域
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "FMW_Config.xml"));
            // Same config file and groups as the HTTP path, loaded again here.
            string area = hcm.GetValueByName("区域", HouseRes.AreaAddress);
            string housetype = hcm.GetValueByName("房屋性质", HouseRes.BuildingProperties);
            string zhuangxiu = hcm.GetValueByName("装修程度", HouseRes.DecorateDegree);

            foreach (HtmlElement he in web.Document.GetElementsByTagName("select"))
            {
                // Matched on OuterHtml both with and without quotes around the name, so either
                // markup form is found.
                if (he.OuterHtml.Contains("name=ddlArea") || he.OuterHtml.Contains("name=\"ddlArea\""))
                    he.SetAttribute("value", area);
                if (he.OuterHtml.Contains("name=dllHCreateD") || he.OuterHtml.Contains("name=\"dllHCreateD\""))
                    he.SetAttribute("value", HouseRes.BuildingTime);//建造时间
            }

            foreach (HtmlElement he in web.Document.GetElementsByTagName("input"))
            {
                // A checkbox whose markup mentions jichu, shebei or peitao is checked when its
                // value appears, as a substring, in any of the three equipment texts.
                if (he.OuterHtml.Contains("jichu") ||
                    he.OuterHtml.Contains("shebei") ||
                    he.OuterHtml.Contains("peitao"))
                {
                    string v = he.GetAttribute("value");
                    if (HouseRes.Infrastructure.Contains(v) || HouseRes.HouseEquipment.Contains(v) || HouseRes.SurroundingEquipment.Contains(v))
                        he.SetAttribute("checked", "true");
                }

                if (he.OuterHtml.Contains("name=zhuangxiu") || he.OuterHtml.Contains("name=\"zhuangxiu\""))
                {
                    string v = he.GetAttribute("value");
                    if (zhuangxiu.Equals(v))
                        he.SetAttribute("checked", "true");
                }

                if (he.OuterHtml.Contains("name=radfuwu") || he.OuterHtml.Contains("name=\"radfuwu\""))
                {
                    string v = he.GetAttribute("value");
                    // radfuwu and radzhongjie are always set to their 0 option.
                    if ("0".Equals(v))
                        he.SetAttribute("checked", "true");
                }

                if (he.OuterHtml.Contains("name=radzhongjie") || he.OuterHtml.Contains("name=\"radzhongjie\""))
                {
                    string v = he.GetAttribute("value");
                    if ("0".Equals(v))
                        he.SetAttribute("checked", "true");
                }

                if (he.OuterHtml.Contains("name=radFwxz") || he.OuterHtml.Contains("name=\"radFwxz\""))
                {
                    string v = he.GetAttribute("value");
                    if (housetype.Equals(v))
                        he.SetAttribute("checked", "true");
                }

                if (he.OuterHtml.Contains("name=radFwjg") || he.OuterHtml.Contains("name=\"radFwjg\""))
                {
                    string v = he.GetAttribute("value");
                    // Compared with the raw BuildingStructure, without the 不清楚 fallback that the
                    // HTTP post uses.
                    if (HouseRes.BuildingStructure.Equals(v))
                        he.SetAttribute("checked", "true");
                }


            }

            //小区名称
            web.Document.GetElementById("txtHouseName").SetAttribute("value", HouseRes.VillageName);

            //房屋地址：
            web.Document.GetElementById("txtHouseAddress").SetAttribute("value", HouseRes.DetialAddress);

            //建面：
            web.Document.GetElementById("txtEdArea").SetAttribute("value", HouseRes.BuildingArea);

            //使用面积
            web.Document.GetElementById("txtUsedArea").SetAttribute("value", HouseRes.UsableArea);

            //房室：
            web.Document.GetElementById("ddlF").SetAttribute("value", HouseRes.BedRoomNum);

            //厅室：
            web.Document.GetElementById("ddlT").SetAttribute("value", HouseRes.LivingRoomNum);

            //卫浴：
            web.Document.GetElementById("ddlW").SetAttribute("value", HouseRes.BathRoomNum);

            //出租没有用途，固定住宅
            web.Document.GetElementById("ddlYt").SetAttribute("value", "1");

            //朝向
            string cx = hcm.GetValueByName("朝向", HouseRes.Orientations);
            web.Document.GetElementById("ddlCx").SetAttribute("value", cx);

            //出租价格：
            web.Document.GetElementById("txtPrice").SetAttribute("value", HouseRes.Price);

            //出售价格单位
            string price = hcm.GetValueByName("价格单位", HouseRes.Units);
            web.Document.GetElementById("ddlPriceType").SetAttribute("value", price);

            //楼层
            string LowFloor = HouseRes.Floor.Substring(0, HouseRes.Floor.IndexOf("&"));
            // LowFloor and HighFloor split Floor at &, so "3&18" gives 3 and 18. Without an &,
            // IndexOf returns -1, Substring throws, and FinePublish reports the failure.
            string HighFloor = HouseRes.Floor.Substring(HouseRes.Floor.IndexOf("&") + 1, HouseRes.Floor.Length - HouseRes.Floor.IndexOf("&") - 1);

            web.Document.GetElementById("txtBCeng").SetAttribute("value", LowFloor);
            web.Document.GetElementById("txtECeng").SetAttribute("value", HighFloor);

            //产权年限
            web.Document.GetElementById("txtPeriod").SetAttribute("value", "15");

            //描述
            web.Document.GetElementById("txtDetail").SetAttribute("value", HouseRes.Memo);

            //联系电话：
            web.Document.GetElementById("txtTelephone").SetAttribute("value", Phone);
        }

        /// <summary>
        /// 返回楼层类型
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private static string GetFwlx(HouseResInfo resInfo)
        {
            // Maps SubSuiteType to the form's storey option text; unknown or empty values fall
            // back to 多层[1-7层].
            string strFwlx = "";
            switch (resInfo.SubSuiteType)
            {
                case "1-7多层":
                    strFwlx = "多层[1-7层]";
                    break;
                case "1-7多层带电梯":
                    strFwlx = "多层(带电梯)";
                    break;
                case "8-20小高层":
                    strFwlx = "小高层[8-20层]";
                    break;
                case "20层以上高层":
                    strFwlx = "高层[20层以上]";
                    break;
                default:
                    strFwlx = "多层[1-7层]";
                    break;
            }
            return strFwlx;
        }

        /// <summary>
        /// 返回种类
        /// </summary>
        /// <param name="resInfo"></param>
        /// <returns></returns>
        private static string GetQFwlx(MELVITIA.HM.Contract.Publish.HouseResInfo resInfo)
        {
            // Renames three suite types to the form's wording and returns any other SuiteType
            // unchanged.
            string strFwlx = "";
            switch (resInfo.SuiteType)
            {
                case "商铺":
                    strFwlx = "店面";
                    break;
                case "土地":
                    strFwlx = "其他";
                    break;
                case "车位":
                    strFwlx = "车库";
                    break;
                default:
                    strFwlx = resInfo.SuiteType;
                    break;
            }
            return strFwlx;
        }

        #endregion
    }
}

/*
 * Automates one property-listing website over HTTP, using a session shared by every call.
 * VerifyLogin starts the session: it loads the site's entry page, posts the credentials, and
 * leaves the session cookies in the shared HttpHelper. PublishHouseRes then visits each listing's
 * form page to read the ASP.NET hidden fields, fills a NameValueCollection and posts it with one
 * picture as multipart. Each result is sent to the caller's event sink. RefreshHouseRes works
 * through every page of the four listing tables and posts a refresh-all request for each page.
 * LoginManageCenter copies the session cookies into the embedded browser, and FinePublish fills
 * the same forms in that browser for the user to finish.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Web;
using System.IO;
using System.Net;
using System.Collections.Specialized;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.PropertiesClass;
using System.Text;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// Every method here depends on the session left in hh by an earlier VerifyLogin. The instance
    /// also keeps state between calls in m_events, hcm and m_floorinfo, so one instance should not
    /// run two operations at the same time.
    /// </summary>
    public class _ZFW_Operation : IHouseOperation
    {
        /// <summary>
        /// A single helper carries the cookie container for the whole login session, and every GET,
        /// POST and multipart upload goes through it. Creating a new helper would drop the login.
        /// </summary>
        HttpHelper hh = new HttpHelper();
        /// <summary>
        /// This value is stamped into every PublishSiteInfo reported through m_events.
        /// </summary>
        private string SITE_ID = "ZFW";
        /// <summary>
        /// PublishHouseRes assigns this, and PublishInfo reads it. It keeps the sink from the most
        /// recent publish call.
        /// </summary>
        private IHouseResEvent m_events;
        /// <summary>
        /// Each posting or form-filling method reloads this mapping from ZFW_Config.xml before it
        /// translates area, category, decoration and orientation values.
        /// </summary>
        private HouseConfigManage hcm;
        /// <summary>
        /// A device's position in this list is the index suffix of its checkbox on the rent form.
        /// For example, 空调 maps to 配套设施$0 when posting and 配套设施_0 in the browser, and 电视 maps to
        /// index 4. Reordering the list would tick the wrong boxes.
        /// </summary>
        private List<string> cbkDeviceList = new List<string>() { "空调", "冰箱", "洗衣机", "热水器", "电视", "床", "沙发", "电话", "宽带", "煤气" };
        /// <summary>
        /// Each residential posting overwrites this with the floor split from hri.Floor.
        /// </summary>
        private FloorInfo m_floorinfo;

        #region IHouseOperation 成员

        /// <summary>
        /// Always returns a fixed refusal message and does not read either table.
        /// </summary>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            return "置房网不支持采集，个人房源太少";
        }

        /// <summary>
        /// Always throws, whatever URL is passed.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 发布房源信息
        /// </summary>
        /// <param name="userName">发布网站用户名</param>
        /// <param name="passWord">发布网站密码</param>
        /// <param name="houseResList">房源信息集</param>
        /// <returns></returns>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            // Collects one result line per posted listing.
            string Info = "";
            // The sink is saved before any listing is posted, because PublishInfo reads it from
            // the field rather than from a parameter.
            m_events = events;
            try
            {
                //登录
                string Result = VerifyLogin(userName, passWord, events);
                // A login result that contains 成功 anywhere counts as success. RefreshHouseRes
                // instead requires an exact match.
                if (Result.Contains("成功"))
                {
                    String PublishUrl = "";
                    // Each listing is routed by PublishType and SuiteType to one of four form
                    // URLs. A SuiteType that matches no case is skipped and adds nothing to Info.
                    foreach (HouseResInfo hri in houseResList)
                    {
                        // Only an exact 出售 takes the sale branch. Any other PublishType, including
                        // null-free variants such as 出售 with extra text, is treated as a rental.
                        if (hri.PublishType.Equals("出售"))
                        {
                            switch (hri.SuiteType)
                            {
                                case "住宅":
                                case "别墅":
                                    PublishUrl = "http://mmt.111zf.com/mmt/zj_sale_pub.aspx";
                                    // Each line has the form title,发布结果:【result】& followed by
                                    // CRLF, for example 两室一厅,发布结果:【发布成功】&\r\n.
                                    Info += hri.Title + ",发布结果:【" + PublishSoldResidentialHouseRes(PublishUrl, hri) + "】&\r\n";
                                    break;
                                case "商铺":
                                case "写字楼":
                                case "厂房":
                                case "仓库":
                                    PublishUrl = "http://mmt.111zf.com/mmt/zj_sy_sale_pub.aspx";
                                    Info += hri.Title + ",发布结果:【" + PublishSoldShopsHouseRes(PublishUrl, hri) + "】&\r\n";
                                    break;
                            }
                        }
                        else
                        {
                            switch (hri.SuiteType)
                            {
                                case "住宅":
                                case "别墅":
                                    PublishUrl = "http://mmt.111zf.com/mmt/zj_lend_pub.aspx";
                                    Info += hri.Title + ",发布结果:【" + PublishRentResidentialHouseRes(PublishUrl, hri) + "】&\r\n";
                                    break;
                                case "商铺":
                                case "写字楼":
                                case "厂房":
                                case "仓库":
                                    PublishUrl = "http://mmt.111zf.com/mmt/zj_sy_lend_pub.aspx";
                                    Info += hri.Title + ",发布结果:【" + PublishRentShopsHouseRes(PublishUrl, hri) + "】&\r\n";
                                    break;
                            }
                        }
                    }
                }
                else return "登录失败";
                // If every listing was skipped, this returns an empty string rather than a failure
                // message.
                return Info;
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining listings and returns only the error. The
                // result lines already gathered are not returned, although PublishInfo has already
                // reported those listings.
                return "失败" + ex.Message;
            }
        }
        /// <summary>
        /// 发布出租商铺的房源信息
        /// </summary>
        /// <param name="hri">房源信息</param>
        /// <returns></returns>
        private string PublishRentShopsHouseRes(String PublishUrl, HouseResInfo hri)
        {
            // Stays at the failure text unless the response is recognised below.
            string Info = "发布失败";
            // The form page is fetched with the session cookies so that its __VIEWSTATE and
            // __EVENTVALIDATION can be echoed back. The site's postback is tied to those fields.
            string sHtml = hh.GetDataFromUrl(PublishUrl);
            //__VIEWSTATE
            string __VIEWSTATE = Common.GetHtmlString(sHtml, "id=\"__VIEWSTATE\" value=\"", "\"");
            // Picture paths in HousePic are resolved relative to the executable's folder.
            string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // The mapping file is read from Common.ConfigDir, as in the browser-filling methods.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", hri.AreaAddress);
            //商业类别
            string Shop_Type = hcm.GetValueByName("商业类别", hri.SuiteType);
            //价格
            int Price = Common.SetRentPrice(hri.Price, hri.Units, hri.BuildingArea);
            //__EVENTVALIDATION
            string __EVENTVALIDATION = Common.GetHtmlString(sHtml, "id=\"__EVENTVALIDATION\" value=\"", "\"");
            // The keys must match the form's input names exactly, including the Chinese names and
            // the ASP.NET postback fields. The fixed values are sent as they stand for every
            // listing.
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("__EVENTTARGET", "");
            nvc.Add("__EVENTARGUMENT", "");
            nvc.Add("__VIEWSTATE", __VIEWSTATE);
            nvc.Add("mapX", "");
            nvc.Add("mapY", "");
            nvc.Add("房源标题", hri.Title);
            nvc.Add("商业类别", Shop_Type);
            nvc.Add("商铺类型", "1");
            nvc.Add("付款方式", "2");
            nvc.Add("转让费", "0");
            nvc.Add("店铺状态", "2");
            nvc.Add("商圈", hri.DetialAddress);
            nvc.Add("房源编号", "");
            nvc.Add("行政区", AreaAddress);
            nvc.Add("详细地址", hri.DetialAddress);
            nvc.Add("建筑面积", hri.BuildingArea);
            nvc.Add("价格", Price.ToString());
            nvc.Add("经营项目", "");
            nvc.Add("房源描述", hri.Memo);
            nvc.Add("上架类型", "1");
            nvc.Add("btn_add", "确认发布");
            nvc.Add("__EVENTVALIDATION", __EVENTVALIDATION);
            List<string> FilesName = new List<string>();
            List<string> Files = new List<string>();
            // PicNum counts only pictures whose files exist, so the generated names stay
            // contiguous from pic0.
            int PicNum = 0;
            
            // Pictures whose file is missing on disk are skipped. For example, with three entries
            // where only the second exists, Files holds one path and FilesName holds pic0.
            foreach (HouseResPic hrp in hri.HousePic)
            {
                string picSaveAddress = Path.Combine(ExeDir, hrp.PicUrl);
                if (!File.Exists(picSaveAddress))
                {
                    continue;
                }
                Files.Add(picSaveAddress);
                FilesName.Add("pic" + PicNum.ToString());
                PicNum++;
            }
           
            // This returns before anything is posted, reporting the failure through PublishInfo.
            if (FilesName.Count == 0) { Info = "发布失败，置房网必须加入图片"; PublishInfo(hri, Info); return Info; }
            // Only the first existing picture, Files[0], is uploaded, under the multipart part
            // name File1, with the fields encoded as UTF-8. The session cookies come from hh.
            string Result = Upload.PostFile(new Uri(PublishUrl), nvc, Files[0], "image/pjpeg", "File1", hh.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));
            // The outcome is judged only by substrings of the returned HTML. A page containing 成功
            // counts as success.
            if (Result.Contains("成功"))
            {
                Info = "发布成功";
            }
            else if (Result.Contains("请不要重复添加"))
            {
                // When the site rejects a duplicate, the text of its first alert('...') call is
                // appended so the user sees the site's own reason.
                Info = "发布失败" + Common.GetHtmlString(Result, "alert('", "'");
            }
            else Info = "发布失败";
            // Every outcome that reaches this point is reported, success and failure alike.
            PublishInfo(hri, Info);
            return Info;
        }

        /// <summary>
        /// 发布出租普通住宅类房源的信息
        /// </summary>
        /// <param name="hri">房源信息</param>
        /// <returns></returns>
        private string PublishRentResidentialHouseRes(string PublishUrl, HouseResInfo hri)
        {    //返回结果
            // Same flow as the rent-shop posting, with a residential form that has floor,
            // decoration and device fields.
            string Info = "发布失败";
            //取得HTML源文本
            String sHtml = hh.GetDataFromUrl(PublishUrl);
            //__VIEWSTATE
            String __VIEWSTATE = Common.GetHtmlString(sHtml, "id=\"__VIEWSTATE\" value=\"", "\"");
            // Picture paths are again relative to the executable folder.
            string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // The mapping is reloaded from Common.ConfigDir on every call.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", hri.AreaAddress);
            //价格
            int Price = Common.SetRentPrice(hri.Price, hri.Units, hri.BuildingArea);
            //楼层
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            //装修程度
            string DecorateDegree = hcm.GetValueByName("装修程度", hri.DecorateDegree);
            //__EVENTVALIDATION
            String __EVENTVALIDATION = Common.GetHtmlString(sHtml, "id=\"__EVENTVALIDATION\" value=\"", "\"");
            //用途
            string Usage = "5";
            // 用途 is 2 only when SuiteType contains 别墅. Otherwise it stays 5.
            if (hri.SuiteType.Contains("别墅")) Usage = "2";
            // The key order follows the form, and TickDeviceBoxes appends its checkbox keys part-way
            // through the list.
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("__EVENTTARGET", "");
            nvc.Add("__EVENTARGUMENT", "");
            nvc.Add("__VIEWSTATE", __VIEWSTATE);
            nvc.Add("txtBid", "0");
            nvc.Add("txtType", "BuildLend");
            nvc.Add("mapX", "");
            nvc.Add("mapY", "");
            nvc.Add("txtBuildId", "0");
            nvc.Add("txtBianhao", "");
            nvc.Add("楼盘名称", hri.VillageName);
            nvc.Add("textfield2", "");
            nvc.Add("行政区", AreaAddress);
            nvc.Add("详细地址", hri.DetialAddress);
            nvc.Add("建筑面积", hri.BuildingArea);
            nvc.Add("户型室", hri.BedRoomNum);
            nvc.Add("户型厅", hri.LivingRoomNum);
            nvc.Add("户型卫", hri.BathRoomNum);
            nvc.Add("用途", Usage);
            // The floor values come from Common.GetFloorInfo, stored in the shared m_floorinfo
            // field.
            nvc.Add("所在楼层", m_floorinfo.CurrentFloor);
            nvc.Add("总楼层", m_floorinfo.TotalFloor);
            nvc.Add("是否电梯房", "是");
            nvc.Add("装修程度", DecorateDegree);
            nvc.Add("租金", Price.ToString());
            nvc.Add("租赁形式", "整年租");
            nvc.Add("zltype", "zlfs1");
            nvc.Add("xzsex", "rsex3");
            nvc.Add("押金要求", "押一付三");
            //配套设施
            TickDeviceBoxes(hri.Infrastructure, nvc);
            //房屋设施
            TickDeviceBoxes(hri.HouseEquipment, nvc);
            //周边环境
            TickDeviceBoxes(hri.SurroundingEquipment, nvc);
            //电力
            nvc.Add("hidePower", "");
            nvc.Add("房源描述", hri.Memo);
            nvc.Add("gettitle", "|||||");
            nvc.Add("newPicName", "");
            // A pair with an empty name is added as it stands.
            nvc.Add("", "");
            nvc.Add("上架类型", "1");
            nvc.Add("btn_add", "确认发布");
            nvc.Add("__EVENTVALIDATION", __EVENTVALIDATION);
            //上传图片
            List<string> FilesName = new List<string>();
            List<string> Files = new List<string>();
            int PicNum = 0;
            
            foreach (HouseResPic hrp in hri.HousePic)
            {
                string picSaveAddress = Path.Combine(ExeDir, hrp.PicUrl);
                if (!File.Exists(picSaveAddress))
                {
                    continue;
                }
                Files.Add(picSaveAddress);
                FilesName.Add("pic" + PicNum.ToString());
                PicNum++;
            }
         
            if (FilesName.Count == 0) { Info = "发布失败，置房网必须加入图片"; PublishInfo(hri, Info); return Info; }
            // The file part is named pic0 here, whereas the shop forms use File1.
            string Result = Upload.PostFile(new Uri(PublishUrl), nvc, Files[0], "image/pjpeg", "pic0", hh.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));
            if (Result.Contains("成功"))
            {
                Info = "发布成功";
            }
            else if (Result.Contains("请不要重复添加"))
            {
                Info = "发布失败" + Common.GetHtmlString(Result, "alert('", "'");
            }
            else Info = "发布失败";
            PublishInfo(hri, Info);
            return Info;
        }

        /// <summary>
        /// Ticks a form checkbox for each device name that occurs as a substring of cbkDevice. For
        /// example, 空调,宽带 adds 配套设施$0=on and 配套设施$8=on. This is called three times with the same
        /// list, so a device named in two strings adds the same key twice, and NameValueCollection
        /// keeps both values under that key.
        /// </summary>
        private void TickDeviceBoxes(string cbkDevice, NameValueCollection nvc)
        {
            for (int i = 0; i < cbkDeviceList.Count; i++)
            {
                // A null cbkDevice throws here, and the exception propagates to PublishHouseRes's
                // catch.
                if (cbkDevice.Contains(cbkDeviceList[i]))
                {
                    nvc.Add("配套设施$" + i.ToString(), "on");
                }
            }
        }

        /// <summary>
        /// 发布出售商铺类房源
        /// </summary>
        /// <param name="hri"></param>
        /// <returns></returns>
        private string PublishSoldShopsHouseRes(string PublishSoldUrl, HouseResInfo hri)
        {
            //返回结果
            string Info = "发布失败";
            //取得HTML源文本
            String sHtml = hh.GetDataFromUrl(PublishSoldUrl);
            // 拼接post字符串
            //__VIEWSTATE
            String __VIEWSTATE = Common.GetHtmlString(sHtml, "id=\"__VIEWSTATE\" value=\"", "\"");
            // Picture paths are relative to the executable folder.
            string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // The mapping is reloaded from Common.ConfigDir.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", hri.AreaAddress);
            //商业类别
            string Shop_Type = hcm.GetValueByName("商业类别", hri.SuiteType);
            //价格
            int Price = Common.SetPrice(hri.Price, hri.Units, hri.BuildingArea);
            //__EVENTVALIDATION
            String __EVENTVALIDATION = Common.GetHtmlString(sHtml, "id=\"__EVENTVALIDATION\" value=\"", "\"");
            // Same field names as the rent-shop post, minus the rent-only fields.
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("__EVENTTARGET", "");
            nvc.Add("__EVENTARGUMENT", "");
            nvc.Add("__VIEWSTATE", __VIEWSTATE);
            nvc.Add("mapX", "");
            nvc.Add("mapY", "");
            nvc.Add("房源标题", hri.Title);
            nvc.Add("商业类别", Shop_Type);
            nvc.Add("商铺类型", "1");
            nvc.Add("商圈", hri.DetialAddress);
            nvc.Add("房源编号", "");
            nvc.Add("行政区", AreaAddress);
            nvc.Add("详细地址", hri.DetialAddress);
            nvc.Add("建筑面积", hri.BuildingArea);
            nvc.Add("价格", Price.ToString());
            nvc.Add("经营项目", "");
            nvc.Add("房源描述", hri.Memo);
            nvc.Add("上架类型", "1");
            nvc.Add("btn_add", "确认发布");
            nvc.Add("__EVENTVALIDATION", __EVENTVALIDATION);
            List<string> FilesName = new List<string>();
            List<string> Files = new List<string>();
            int PicNum = 0;

            // Missing picture files are skipped, as in the other posting methods.
            foreach (HouseResPic hrp in hri.HousePic)
            {
                string picSaveAddress = Path.Combine(ExeDir, hrp.PicUrl);
                if (!File.Exists(picSaveAddress))
                {
                    continue;
                }
                Files.Add(picSaveAddress);
                FilesName.Add("pic" + PicNum.ToString());
                PicNum++;
            }


            // Without any existing picture file, nothing is posted and the failure is reported.
            if (FilesName.Count == 0) { Info = "发布失败，置房网必须加入图片"; PublishInfo(hri, Info); return Info; }
            // Only Files[0] is uploaded, as part File1.
            string Result = Upload.PostFile(new Uri(PublishSoldUrl), nvc, Files[0], "image/pjpeg", "File1", hh.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));
            if (Result.Contains("成功"))
            {
                Info = "发布成功";
            }
            else if (Result.Contains("请不要重复添加"))
            {
                Info = "发布失败" + Common.GetHtmlString(Result, "alert('", "'");
            }
            else Info = "发布失败";
            // Reports the outcome through m_events if a sink was supplied.
            PublishInfo(hri, Info);
            return Info;
        }

        /// <summary>
        /// 发布出售房源信息
        /// </summary>
        /// <param name="hri"></param>
        /// <returns></returns>
        private string PublishSoldResidentialHouseRes(string PublishSoldUrl, HouseResInfo hri)
        {
            //返回结果
            string Info = "发布失败";
            //取得HTML源文本
            String sHtml = hh.GetDataFromUrl(PublishSoldUrl);
            // 拼接post字符串
            //__VIEWSTATE
            String __VIEWSTATE = Common.GetHtmlString(sHtml, "id=\"__VIEWSTATE\" value=\"", "\"");
            // The mapping is reloaded from Common.ConfigDir for area, decoration and orientation.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", hri.AreaAddress);
            //实际面积
            string UsableArea = hri.UsableArea.Length < 3 ? "" : hri.UsableArea;
            //价格
            int Price = Common.SetPrice(hri.Price, hri.Units, hri.BuildingArea);
            //楼层
            m_floorinfo = Common.GetFloorInfo(hri.Floor);
            //装修程度
            string DecorateDegree = hcm.GetValueByName("装修程度", hri.DecorateDegree);
            //朝向
            string Direction = hcm.GetValueByName("朝向", hri.Orientations);
            //__EVENTVALIDATION
            String __EVENTVALIDATION = Common.GetHtmlString(sHtml, "id=\"__EVENTVALIDATION\" value=\"", "\"");
            //住宅类型
            string Usage = "5";
            //建筑年代
            string BuildingTime = hri.BuildingTime;
            // A value outside 1989–2009 becomes 不详; for example, 2012 or 1985 become 不详, and 1995
            // is sent as is. A non-numeric or empty BuildingTime becomes 不详 too.
            int year;
            if (!int.TryParse(hri.BuildingTime, out year) || year > 2009 || year < 1989) BuildingTime = "不详";
            // 用途 becomes 2 only when SuiteType contains 别墅.
            if (hri.SuiteType.Contains("别墅")) Usage = "2";
            // Build the sale form's field set in the same pattern as the other posting methods.
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("__EVENTTARGET", "");
            nvc.Add("__EVENTARGUMENT", "");
            nvc.Add("__VIEWSTATE", __VIEWSTATE);
            nvc.Add("txtBid", "0");
            nvc.Add("txtType", "BuildSale");
            nvc.Add("mapX", "");
            nvc.Add("mapY", "");
            nvc.Add("板块", "");
            nvc.Add("txtBuildId", "0");
            nvc.Add("txtBianhao", "");
            nvc.Add("房源标题", hri.Title);
            nvc.Add("楼盘名称", hri.VillageName);
            nvc.Add("房源编号", "0");
            nvc.Add("行政区", AreaAddress);
            nvc.Add("详细地址", hri.DetialAddress);
            nvc.Add("建筑面积", hri.BuildingArea);
            // UsableArea was set above to hri.UsableArea when it has at least three characters, and
            // to an empty string otherwise.
            nvc.Add("实际面积", UsableArea);
            nvc.Add("户型室", hri.BedRoomNum);
            nvc.Add("户型厅", hri.LivingRoomNum);
            nvc.Add("户型卫", hri.BathRoomNum);
            nvc.Add("户型阳台", "1");
            nvc.Add("价格", Price.ToString());
            nvc.Add("税收", "1");
            nvc.Add("所在楼层", m_floorinfo.CurrentFloor);
            nvc.Add("总楼层", m_floorinfo.TotalFloor);
            nvc.Add("是否电梯房", "是");
            nvc.Add("建筑年代", BuildingTime);
            nvc.Add("装修程度", DecorateDegree);
            nvc.Add("用途", Usage);
            nvc.Add("房屋朝向", Direction);
            nvc.Add("是否租约", "0");
            nvc.Add("预付款", "0");
            nvc.Add("hidePower", "0");
            nvc.Add("房源描述", hri.Memo);
            nvc.Add("上架类型", "1");
            nvc.Add("gettitle", "|||||");
            nvc.Add("newPicName", "");
            nvc.Add("btn_add", "确认发布");
            nvc.Add("__EVENTVALIDATION", __EVENTVALIDATION);
            List<string> FilesName = new List<string>();
            List<string> Files = new List<string>();
            int PicNum = 0;
            // Picture paths are resolved against the executable's folder.
            string ExeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // Only pictures that exist on disk are kept.
            foreach (HouseResPic hrp in hri.HousePic)
            {
                string picSaveAddress = Path.Combine(ExeDir, hrp.PicUrl);
                if(!File.Exists(picSaveAddress))
                {
                    continue;
                }
                Files.Add(picSaveAddress);
                FilesName.Add("pic" + PicNum.ToString());
                PicNum++;
            }
            
            // If no picture exists, the method reports the failure and leaves before posting.
            if (FilesName.Count == 0) { Info = "发布失败，置房网必须加入图片"; PublishInfo(hri, Info); return Info; }
            // The first picture is uploaded under the part name pic0.
            string Result = Upload.PostFile(new Uri(PublishSoldUrl), nvc, Files[0], "image/pjpeg", "pic0", hh.HttpCookieContainer, null, System.Text.Encoding.GetEncoding("utf-8"));
            if (Result.Contains("成功"))
            {
                Info = "发布成功";
            }
            else if (Result.Contains("请不要重复添加"))
            {
                Info = "发布失败" + Common.GetHtmlString(Result, "alert('", "'");
            }
            else Info = "发布失败";
            PublishInfo(hri, Info);
            return Info;
        }

        /// <summary>
        /// Does nothing when no event sink was given. Otherwise it records the result, failures
        /// included, through InsertPublishSucceed, with the site's home page as the URL and SITE_ID
        /// as the site.
        /// </summary>
        private void PublishInfo(HouseResInfo hri, string Info)
        {
            if (m_events != null)
            {
                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = Info;
                psi.PublishedUrl = "http://www.111zf.com/";
                psi.SiteId = SITE_ID;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
        }

        /// <summary>
        /// 刷新发布房源
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            // Accumulates the text returned for each listing table.
            string Info = "";
            try
            {
                //登录
                string Result = VerifyLogin(userName, passWord, null);
                // Only an exact 成功 proceeds. Otherwise the login text, 失败, is returned. The
                // caller's events are not passed to VerifyLogin.
                if (!Result.Equals("成功")) return Result;
                //Url地址集
                List<string> UrlList = new List<string>() { "http://mmt.111zf.com/mmt/zj_h_sale.aspx?zj_type=zj_sale", 
                    "http://mmt.111zf.com/mmt/zj_h_lend.aspx?zj_type=zj_lend",
                    "http://mmt.111zf.com/mmt/zj_sy_list.aspx?zj_type=zj_sale",
                    "http://mmt.111zf.com/mmt/zj_sy_list.aspx?zj_type=zj_lend"
                };
                //下拉框的选择项
                List<string> SelectVal = new List<string>() { "出售", "出租", "商铺出售", "商铺出租" };
                // UrlList and SelectVal are paired by index, so the two lists must keep the same
                // length and order.
                for (int i = 0; i < UrlList.Count; i++)
                {
                    // Each private refresh call returns an empty string or an error message, and
                    // that text is appended here.
                    Info += RefreshHouseRes(UrlList[i], SelectVal[i]) + "\r\n";
                }
            }
            catch (Exception ex)
            {
                // An exception here stops the loop, and only the error is returned.
                return "失败" + ex.Message;
            }
            // When every table has been visited, this returns 成功 unless a table failed; then it
            // returns the tables' texts.
            return Info.Contains("失败") ? Info : "成功";
        }

        /// <summary>
        /// Visits every page of one listing table and posts the site's refresh-all action for the
        /// IDs shown on that page. It returns an empty string when done, a no-listings message, or
        /// 失败 plus the exception message.
        /// </summary>
        private string RefreshHouseRes(string RefreshUrl, string RefreshInfo)
        {
            try
            {
                //出售的商铺：（12），出租的商铺（13），商铺（8），出售的住宅别墅（4）
                //取得HTML源文本
                String sHtml = hh.GetDataFromUrl(RefreshUrl);
                // The first scraped count is the total number of listings. If it is exactly 0,
                // nothing is posted.
                string pagenum = Common.GetHtmlString(sHtml, "共 <b style='color:black'>", "<");
                if (pagenum.Equals("0")) return RefreshInfo + "没有房源信息";
                // The dropdown value defaults to 8 and is overridden for the three other labels.
                // Any label not matched below, such as 出租, keeps 8.
                string RefreshId = "8";
                if (RefreshInfo == "商铺出售") RefreshId = "12";
                else if (RefreshInfo == "商铺出租") RefreshId = "13";
                else if (RefreshInfo == "出售") RefreshId = "4";
                // The second scrape reads the page count. If the marker is missing, int.Parse
                // throws and the method returns 失败 with the message.
                pagenum = Common.GetHtmlString(sHtml, "页 / 共 <b style='color:black'>", "<");
                int pageCount = int.Parse(pagenum);
                // Each page is fetched again because its own __VIEWSTATE, __EVENTVALIDATION and ID
                // list are needed for its postback.
                for (int i = 1; i <= pageCount; i++)
                {
                    sHtml = hh.GetDataFromUrl(RefreshUrl + "&Page=" + i.ToString());
                    // 拼接post字符串
                    //__VIEWSTATE
                    String __VIEWSTATE = Common.GetHtmlString(sHtml, "id=\"__VIEWSTATE\" value=\"", "\"");
                    //__EVENTVALIDATION
                    String __EVENTVALIDATION = Common.GetHtmlString(sHtml, "id=\"__EVENTVALIDATION\" value=\"", "\"");
                    //取得要刷新的房源ID
                    List<string> HouseIdList = new List<string>();
                    // Listing IDs are read from the value attribute that follows this marker.
                    string strHouseId = "id=\"ckbDel\" value=";
                    // The scan checks every position for the marker. The ID ends at the next space
                    // after the marker.
                    for (int j = 0; j < sHtml.Length - strHouseId.Length; j++)
                    {
                        if (sHtml.Substring(j, strHouseId.Length) == strHouseId)
                        {
                            int startId = j + strHouseId.Length;
                            int endId=sHtml.IndexOf(" ",j+strHouseId.Length);
                            // For example, id="ckbDel" value=1234 checked yields 1234. If no space
                            // follows the ID, IndexOf returns -1 and Substring throws.
                            HouseIdList.Add(sHtml.Substring(startId, endId-startId));
                        }
                    }
                    // The IDs are joined as repeated form keys. For example, IDs 12 and 34 give
                    // auction_id=12&auction_id=34&.
                    string HouseIdStr = "";
                    for (int h = 0; h < HouseIdList.Count; h++)
                    {
                        HouseIdStr += "auction_id=" + HouseIdList[h] + "&";
                    }
                    // 拼接post字符串
                    string strPost = "__EVENTTARGET=&__EVENTARGUMENT=&__LASTFOCUS=&__VIEWSTATE={0}&ddlmenu2={1}&salebianhao={2}&DropDownList1={3}&Price={4}&Text5={5}&checkAll={6}&" + HouseIdStr + "Button2={7}&__EVENTVALIDATION={8}";
                    // The list page is sent as Referer for the postback.
                    hh.Referer = RefreshUrl;
                    // Placeholders 0–8 receive the URL-encoded ViewState, the dropdown id, the
                    // search-box placeholder texts, a price value, checkAll=on, the button caption
                    // and EventValidation. Everything is encoded as UTF-8.
                    String strPostData = string.Format(strPost, HttpUtility.UrlEncode(__VIEWSTATE, Encoding.GetEncoding("utf-8")), RefreshId, HttpUtility.UrlEncode("请输入房源编号", Encoding.GetEncoding("utf-8")), "0", HttpUtility.UrlEncode(",", Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode("请输入房源名称", Encoding.GetEncoding("utf-8")), "on", HttpUtility.UrlEncode("一键刷新", Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(__EVENTVALIDATION, Encoding.GetEncoding("utf-8")));
                    // The response is not inspected, so a page the site rejects still counts as
                    // done.
                    hh.PostDataToUrl(strPostData, RefreshUrl);
                }
                // An empty string means every page was posted without an exception.
                return "";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            // The entry page is loaded first so that hh holds its cookies before the credentials
            // are posted.
            hh.GetDataFromUrl("http://mmt.111zf.com/mmt/default.aspx");
            // The entry page is sent as Referer for the Ajax login call.
            hh.Referer = "http://mmt.111zf.com/mmt/default.aspx";
            string LoginUrl = "http://mmt.111zf.com/mmt/MyAjax.aspx?fun=Login";
            string LoginData = "username={0}&password={1}";
            // User name and password are URL-encoded as UTF-8 and posted as a form body to the
            // Ajax login handler.
            string LoginReStr = hh.PostDataToUrl(string.Format(LoginData, HttpUtility.UrlEncode(userName, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("utf-8"))),
                LoginUrl);
            // Login counts as successful only if the response mentions the sale-list page name.
            // Any other response returns 失败.
            if (LoginReStr.Contains("zj_h_sale.aspx"))
            {
                return "成功";
            }
            else return "失败";
        }

        #endregion

        #region IHouseOperation 成员

        /// <summary>
        /// 同步信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="houseRes"></param>
        /// <returns></returns>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            // Always returns a fixed refusal message without contacting the site.
            return "置房网不支持修改，发布房源后没有返回ID";
        }

        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            // Always returns a fixed refusal message, and no listing is touched.
            return "置房网不支持删除，发布房源后没有返回ID";
        }

        /// <summary>
        /// Logs in through hh, then writes each session cookie into the system cookie store with
        /// Common.InternetSetCookie. That lets the WebBrowser control, which does not share hh's
        /// container, open the management page already logged in.
        /// </summary>
        public string LoginManageCenter(WebBrowser web,string userName, string passWord)
        {
            try
            {
                string VerifyResult = VerifyLogin(userName, passWord, null);
                if (VerifyResult.Equals("成功"))
                {
                    //获得cookie
                    CookieCollection cookieCollection = Common.GetAllCookies(hh.HttpCookieContainer);
                    //保持cookie
                    foreach (Cookie cookie in cookieCollection)
                    {
                        Common.InternetSetCookie("http://mmt.111zf.com", cookie.Name, cookie.Value);
                    }
                    // The browser lands on the sale-list page, the page whose name VerifyLogin
                    // looks for.
                    web.Navigate("http://mmt.111zf.com/mmt/zj_h_sale.aspx?zj_type=zj_sale");
                    return "成功";
                }
                else return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败," + ex.Message;
            }
        }

        /// <summary>
        /// Opens the matching form in the embedded browser and fills its fields. It does not
        /// submit, so the user finishes and posts by hand. It does not log in, so
        /// LoginManageCenter, or a browser session already open, is expected beforehand.
        /// </summary>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            string PublishUrl = "";
            try
            {
                #region 发布房源
                if (HouseRes.PublishType.Equals("出售"))
                {
                    switch (HouseRes.SuiteType)
                    {
                        case "住宅":
                        case "别墅":
                            PublishUrl = "http://mmt.111zf.com/mmt/zj_sale_pub.aspx";
                            web.Navigate(PublishUrl);
                            // Spins the message loop until the page reports Complete, so that
                            // GetElementById finds the form's elements. This blocks the caller
                            // until loading finishes.
                            while (web.ReadyState != WebBrowserReadyState.Complete)
                            {
                                Application.DoEvents();
                            }
                            SetSoldHouseInfo(web, HouseRes);
                            break;
                        case "商铺":
                        case "写字楼":
                        case "厂房":
                        case "仓库":
                            PublishUrl = "http://mmt.111zf.com/mmt/zj_sy_sale_pub.aspx";
                            web.Navigate(PublishUrl);
                            while (web.ReadyState != WebBrowserReadyState.Complete)
                            {
                                Application.DoEvents();
                            }
                            // The sale-shop form is filled by SetRentShopHouseInfo too. That
                            // method skips its rent-only fields when PublishType is 出售.
                            SetRentShopHouseInfo(web, HouseRes);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (HouseRes.SuiteType)
                    {
                        case "住宅":
                        case "别墅":
                            PublishUrl = "http://mmt.111zf.com/mmt/zj_lend_pub.aspx";
                            web.Navigate(PublishUrl);
                            while (web.ReadyState != WebBrowserReadyState.Complete)
                            {
                                Application.DoEvents();
                            }
                            SetRentHouseInfo(web, HouseRes);
                            break;
                        case "商铺":
                        case "写字楼":
                        case "厂房":
                        case "仓库":
                            PublishUrl = "http://mmt.111zf.com/mmt/zj_sy_lend_pub.aspx";
                            web.Navigate(PublishUrl);
                            while (web.ReadyState != WebBrowserReadyState.Complete)
                            {
                                Application.DoEvents();
                            }
                            // The rental shop form skips the rent-only fields only when
                            // PublishType is exactly 出售, so here they are filled.
                            SetRentShopHouseInfo(web, HouseRes);
                            break;
                        default:
                            break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is returned. A missing form
                // element surfaces here as a NullReferenceException from GetElementById.
                return "失败，" + ex.ToString();
            }
            // Also returned when SuiteType matched no case and nothing was filled.
            return "成功";
        }
        /// <summary>
        /// 设置出租商铺类房源信息
        /// </summary>
        /// <param name="web"></param>
        /// <param name="HouseRes"></param>
        private void SetRentShopHouseInfo(WebBrowser web, HouseResInfo HouseRes)
        {
            //指定标题
            web.Document.GetElementById("房源标题").SetAttribute("value", HouseRes.Title);
            // The mapping file is read from Common.ConfigDir, as in the posting methods.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //商业类别
            string Shop_Type = hcm.GetValueByName("商业类别", HouseRes.SuiteType);
            web.Document.GetElementById("商业类别").SetAttribute("value", Shop_Type);
            // Payment method and shop state are set only on the rental form. The sale form has no
            // such fields.
            if (!HouseRes.PublishType.Equals("出售"))
            {
                //付款方式
                web.Document.GetElementById("付款方式").SetAttribute("value", "2");
                //店铺状态
                web.Document.GetElementById("店铺状态").SetAttribute("value", "2");

            }
            //商圈地址
            web.Document.GetElementById("商圈").SetAttribute("value", HouseRes.DetialAddress);
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", HouseRes.AreaAddress);
            // The mapped area code is written as the select's value.
            web.Document.GetElementById("行政区").SetAttribute("value", AreaAddress);
            //指定详细地址
            web.Document.GetElementById("详细地址").SetAttribute("value", HouseRes.DetialAddress);
            //指定建筑面积
            web.Document.GetElementById("建筑面积").SetAttribute("value", HouseRes.BuildingArea);
            //价格
            int Price = Common.SetRentPrice(HouseRes.Price, HouseRes.Units, HouseRes.BuildingArea);
            //指定租金
            web.Document.GetElementById("价格").SetAttribute("value", Price.ToString());
            //注释
            web.Document.GetElementById("房源描述").SetAttribute("value", HouseRes.Memo);
        }

        /// <summary>
        /// 设置房源信息
        /// </summary>
        /// <param name="web"></param>
        /// <param name="HouseRes"></param>
        private void SetSoldHouseInfo(WebBrowser web, HouseResInfo HouseRes)
        {
            //指定标题
            web.Document.GetElementById("房源标题").SetAttribute("value", HouseRes.Title);
            //指定楼盘名称
            web.Document.GetElementById("楼盘名称").SetAttribute("value", HouseRes.VillageName);
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", HouseRes.AreaAddress);
            web.Document.GetElementById("行政区").SetAttribute("value", AreaAddress);
            //指定详细地址
            web.Document.GetElementById("详细地址").SetAttribute("value", HouseRes.DetialAddress);
            //指定建筑面积
            web.Document.GetElementById("建筑面积").SetAttribute("value", HouseRes.BuildingArea);
            //指定实际面积
            web.Document.GetElementById("实际面积").SetAttribute("value", HouseRes.UsableArea);
            //指定户型室
            web.Document.GetElementById("户型室").SetAttribute("value", HouseRes.BedRoomNum);
            //指定户型厅
            web.Document.GetElementById("户型厅").SetAttribute("value", HouseRes.LivingRoomNum);
            //指定户型卫
            web.Document.GetElementById("户型卫").SetAttribute("value", HouseRes.BathRoomNum);
            //指定户型阳台
            web.Document.GetElementById("户型阳台").SetAttribute("value", "1");
            //价格
            int Price = Common.SetPrice(HouseRes.Price, HouseRes.Units, HouseRes.BuildingArea);
            //指定价格
            web.Document.GetElementById("价格").SetAttribute("value", Price.ToString());
            //指定税收
            web.Document.GetElementById("税收").SetAttribute("value", "1");
            //指定所在层数
            string CurrentFloor = HouseRes.Floor.Substring(0, HouseRes.Floor.IndexOf("&"));
            // Floor must hold current&total. For example, 5&18 gives 5 and 18. Without &, IndexOf
            // returns -1 and the first Substring throws.
            string TotalFloor = HouseRes.Floor.Substring(HouseRes.Floor.IndexOf("&") + 1, HouseRes.Floor.Length - HouseRes.Floor.IndexOf("&") - 1);
            web.Document.GetElementById("所在楼层").SetAttribute("value", CurrentFloor);
            //指定总楼层数
            web.Document.GetElementById("总楼层").SetAttribute("value", TotalFloor);
            //指定建筑年代
            string BuildingTime = HouseRes.BuildingTime;
            // Same year rule as the posted sale form: values outside 1989–2009 become 不详, and
            // non-numeric text throws.
            if (int.Parse(HouseRes.BuildingTime) > 2009 || int.Parse(HouseRes.BuildingTime) < 1989) BuildingTime = "不详";
            web.Document.GetElementById("建筑年代").SetAttribute("value", BuildingTime);
            //指定装修程度
            string DecorateDegree = hcm.GetValueByName("装修程度", HouseRes.DecorateDegree);
            // Decoration is a radio group, so the element id is built from the mapped value and
            // that radio is checked.
            web.Document.GetElementById("装修程度_" + DecorateDegree).SetAttribute("checked", "True");
            //指定用途
            string UsageId = "用途_1";
            // Picks the 用途 radio by id, _2 for 别墅 and _1 otherwise.
            if (HouseRes.SuiteType.Contains("别墅")) UsageId = "用途_2";
            web.Document.GetElementById(UsageId).SetAttribute("checked", "true");
            //指定房屋朝向
            HtmlElementCollection hec = web.Document.GetElementsByTagName("label");
            // Orientation radios are found through their labels. A label whose for attribute
            // starts with 房屋 and whose text occurs in Orientations causes the element named in its
            // for attribute to be checked.
            foreach (HtmlElement he in hec)
            {
                if (he.OuterHtml.Contains("<label for=\"房屋"))
                    if (HouseRes.Orientations.Contains(he.OuterText))
                    {
                        string strLabel = Common.GetHtmlString(he.OuterHtml, "for=\"", "\"");
                        web.Document.GetElementById(strLabel).SetAttribute("checked", "true");
                    }
            }
            //房源描述
            web.Document.GetElementById("房源描述").SetAttribute("value", HouseRes.Memo);
        }

        /// <summary>
        /// Fills the residential rent form in the browser: mapped area and decoration, split
        /// floors, rent price and device checkboxes. Unlike the other fill methods, it sets no
        /// title.
        /// </summary>
        private void SetRentHouseInfo(WebBrowser web, HouseResInfo HouseRes)
        {
            //指定楼盘名称
            web.Document.GetElementById("楼盘名称").SetAttribute("value", HouseRes.VillageName);
            // Loads the mapping from Common.ConfigDir.
            hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "ZFW_Config.xml"));
            //行政区
            string AreaAddress = hcm.GetValueByName("区域", HouseRes.AreaAddress);
            web.Document.GetElementById("行政区").SetAttribute("value", AreaAddress);
            //指定详细地址
            web.Document.GetElementById("详细地址").SetAttribute("value", HouseRes.DetialAddress);
            //指定建筑面积
            web.Document.GetElementById("建筑面积").SetAttribute("value", HouseRes.BuildingArea);
            //指定户型室
            web.Document.GetElementById("户型室").SetAttribute("value", HouseRes.BedRoomNum);
            //指定户型厅
            web.Document.GetElementById("户型厅").SetAttribute("value", HouseRes.LivingRoomNum);
            //指定户型卫
            web.Document.GetElementById("户型卫").SetAttribute("value", HouseRes.BathRoomNum);
            //指定房间类型
            string Usage = "5";
            if (HouseRes.SuiteType.Contains("别墅")) Usage = "2";
            // Usage is a select here, set to 2 for 别墅 and 5 otherwise, the same values as the
            // posted rent form.
            web.Document.GetElementById("用途").SetAttribute("value", Usage);
            //指定所在层数
            string CurrentFloor = HouseRes.Floor.Substring(0, HouseRes.Floor.IndexOf("&"));
            // Parses current&total the same way as the sale form, so a Floor without & throws.
            string TotalFloor = HouseRes.Floor.Substring(HouseRes.Floor.IndexOf("&") + 1, HouseRes.Floor.Length - HouseRes.Floor.IndexOf("&") - 1);
            web.Document.GetElementById("所在楼层").SetAttribute("value", CurrentFloor);
            //指定总楼层数
            web.Document.GetElementById("总楼层").SetAttribute("value", TotalFloor);
            //指定电梯房
            web.Document.GetElementById("是否电梯房").SetAttribute("value", "是");
            //指定装修程度
            string DecorateDegree = hcm.GetValueByName("装修程度", HouseRes.DecorateDegree);
            // Checks the decoration radio whose id ends with the mapped value.
            web.Document.GetElementById("装修程度_" + DecorateDegree).SetAttribute("checked", "True");
            //价格
            int Price = Common.SetRentPrice(HouseRes.Price, HouseRes.Units, HouseRes.BuildingArea);
            //指定月租金
            web.Document.GetElementById("租金").SetAttribute("value", Price.ToString());
            //指定租约条件
            web.Document.GetElementById("租赁形式").SetAttribute("value", "整年租");
            //指定押金要求
            web.Document.GetElementById("押金要求").SetAttribute("value", "押一付三");
            //配套设施
            TickDeviceBoxes(HouseRes.Infrastructure, web);
            //房屋设施
            TickDeviceBoxes(HouseRes.HouseEquipment, web);
            //周边环境
            TickDeviceBoxes(HouseRes.SurroundingEquipment, web);
            //注释
            web.Document.GetElementById("房源描述").SetAttribute("value", HouseRes.Memo);
        }

        /// <summary>
        /// Browser counterpart of the posting overload. It checks the checkbox with id 配套设施_i for
        /// every device name found in cbkDevice.
        /// </summary>
        private void TickDeviceBoxes(string cbkDevice, WebBrowser web)
        {
            for (int i = 0; i < cbkDeviceList.Count; i++)
            {
                if (cbkDevice.Contains(cbkDeviceList[i]))
                {
                    // The id uses an underscore where the posted field name uses $, and the index
                    // comes from cbkDeviceList's order.
                    web.Document.GetElementById("配套设施_" + i.ToString()).SetAttribute("checked", "true");
                }
            }
        }

        #endregion
    }
}

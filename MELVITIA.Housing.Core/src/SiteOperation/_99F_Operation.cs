/*
 * Publishes rental listings to one listing site through plain HTTP form posts, and can also fill
 * that site's publish form inside a WebBrowser control. Each public entry point first runs
 * VerifyLogin, which logs in through the single HttpHelper field hh. Every later upload, check and
 * post goes through that same helper, so its cookies carry the session. For each listing, the
 * private PublishHouseRes uploads the pictures, maps names to site codes through the config loaded
 * for the batch, posts the form, and reports the outcome through InsertPublishInfo. Deleting is
 * supported; refreshing, extracting and syncing return fixed messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.PropertiesClass;
using System.Net;
using MELVITIA.Housing.Core.Interface;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using MELVITIA.Housing.Core.Methods;
namespace MELVITIA.Housing.Core.SiteOperation
{
    public partial class _99F_Operation : IHouseOperation
    {
        /// <summary>
        /// Shared by every instance of this class. The constructor loads it only while it is still
        /// null, so the site properties are read once and then reused. The publish post and
        /// FinePublish read CityStr from it to build the form address.
        /// </summary>
        static SiteProperties m_siteproperties;
        /// <summary>
        /// Set by the public PublishHouseRes from its events argument. InsertPublishInfo reports
        /// through it only when it is not null.
        /// </summary>
        private IHouseResEvent m_events;
        /// <summary>
        /// Key passed to Common.GetSiteProperties, and stamped on every PublishSiteInfo this class
        /// reports.
        /// </summary>
        private string SITE_ID = "99F";
        /// <summary>
        /// One helper per instance holds the login cookies. VerifyLogin, the picture uploads, the
        /// phone check, the publish post and DeleteHouseRes all go through it, so login must run on
        /// the same instance first.
        /// </summary>
        private HttpHelper hh = new HttpHelper();
        /// <summary>
        /// Created for each batch by the public PublishHouseRes from 99F_Config.xml. The private
        /// overload reads it for every listing, so it must not run before the public method has set
        /// this field.
        /// </summary>
        HouseConfigManage hcm;
        /// <summary>
        /// Parallel to configurationID. Entry i is looked for as a substring of the equipment text,
        /// and on a hit configurationID[i] is posted. Both arrays hold eight entries and must keep
        /// the same length and order.
        /// </summary>
        private string[] configurationName = new string[] { "家具", "家具", "电视", "宽带", "空调", "冰箱", "洗衣机", "热水器" };
        private string[] configurationID = new string[] { "9", "10", "2", "3", "4", "5", "6", "7" };
        /// <summary>
        /// Floor split of the listing currently being handled. It is overwritten for each listing
        /// by the publish path and again by FinePublish.
        /// </summary>
        private FloorInfo m_floorinfo;
        public _99F_Operation()
        {
            if (m_siteproperties == null)
            {
                m_siteproperties = Common.GetSiteProperties(SITE_ID);
            }
        }

        /// <summary>
        /// Logs in, then publishes each listing in order and joins the per-listing result lines,
        /// each one followed by &amp; and a line break. A login result other than exactly 成功 is
        /// returned as it is, and nothing is posted. Any exception ends the whole batch and returns
        /// 失败 plus the message, dropping the lines already collected.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HM.Contract.Publish.HouseResInfo> houseResList, IHouseResEvent events)
        {
            string Info = "";
            try
            {
                m_events = events;
                string VerifyResult = VerifyLogin(userName, passWord, null);
                if (!VerifyResult.Equals("成功"))
                {
                    return VerifyResult;
                }
                // Loaded after login succeeds and before the loop, because the private
                // PublishHouseRes reads hcm for every listing.
                hcm = new HouseConfigManage(Path.Combine(Common.ConfigDir, "99F_Config.xml"));
                foreach (HouseResInfo hri in houseResList)
                {
                    Info += PublishHouseRes(hri) + "&\r\n";
                }
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
            return Info;
        }
        /// <summary>
        /// Builds extra configuration pairs from the equipment text. Equipment text 电视,空调 hits
        /// entries 2 and 4 and yields configuration=2&amp;configuration=4&amp;. Text containing 家具
        /// hits the first two entries and yields configuration=9&amp;configuration=10&amp;. With no
        /// hit the result is empty.
        /// </summary>
        private string GetConfigUration(string Value)
        {
            string Configuration = "";
            for (int i = 0; i < configurationName.Length; i++)
            {
                if (Value.Contains(configurationName[i]))
                {
                    Configuration +="configuration=" +configurationID[i]+"&";
                }
            } 
            return Configuration;
        }
        /// <summary>
        /// Publishes one rental listing and returns its title with the outcome. Sale listings are
        /// refused before any request is made. Pictures are uploaded first, because their form
        /// pairs both join the post body and set the form-TOTAL_FORMS count.
        /// </summary>
        private string PublishHouseRes(HouseResInfo hri)
        {
            if(hri.PublishType.Equals("出售"))
            {
                return hri.Title +":发布失败，99房不支持发布出售房源"; 
            }
            string PicParame = UploadImage(hri);
            // Each name is trimmed and looked up under its category in hcm. The codes that come
            // back are sent unencoded.
            string area=hcm.GetValueByName("区域", hri.AreaAddress.Trim());
            string RoadName=hcm.GetValueByName("商圈", hri.RoadAddress.Trim());
            string HouseType=hcm.GetValueByName("房屋类型", hri.SuiteType.Trim());
            string Fitment=hcm.GetValueByName("装修", hri.DecorateDegree.Trim());
            string ToWard=hcm.GetValueByName("朝向", hri.Orientations.Trim());
            int Price=Common.SetPrice(hri);
            m_floorinfo=Common.GetFloorInfo(hri.Floor);
            // configuration=1 is always sent, and the pairs from GetConfigUration follow it.
            string ConfigUration ="configuration=1&";
            ConfigUration += GetConfigUration(hri.HouseEquipment);
            // The template has thirty placeholders, {0} to {29}, which the String.Format call
            // below fills. The picture pairs and configuration pairs are appended after the last
            // placeholder pair. Several fields are sent as fixed values such as ok and 1.
            string postStr = "rent_type=1&community_name={0}&address={1}&city={2}&district={3}&zone={4}&position_validate={5}&"+
            "floor={6}&total_floor={7}&room_number={8}&hall_number={9}&toilet_number={10}&area={11}&house_type={12}&"+
            "fitment={13}&toward={14}&toward_validate={15}&joint_rent_mode={16}&joint_rent_condition={17}&rent_fee={18}&"+
            "payment_mode={19}&conf={20}&equipment_list={21}&title={22}&description={23}&form-TOTAL_FORMS={24}&"+
            "form-INITIAL_FORMS={25}&form-MAX_NUM_FORMS={26}&phone={27}&contact_person={28}&contact_person_identify={29}&" 
            +PicParame+ConfigUration;
            // The contact phone is posted to the mobile check before the publish post is sent. The
            // reply to that check is not read.
            hh.PostDataToUrl("phone=" + hri.UserInfo.Phone, "http://www.99fang.com/user/ajax_verify_mobile/");
            hh.AllowAutoRedirect = true;
            // Free-text fields are URL-encoded as UTF-8, while numbers, hcm codes, the phone and
            // the contact name go in unencoded. form-TOTAL_FORMS is the count of -ORDER= in the
            // picture pairs, which equals the number of pictures uploaded. For example, three
            // uploaded pictures give 3.
            postStr = String.Format(postStr, HttpUtility.UrlEncode(hri.VillageName,Encoding.GetEncoding("utf-8")),
            HttpUtility.UrlEncode(hri.DetialAddress, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(ExtractApplication.Instance.CityName,Encoding.GetEncoding("utf-8")),
            HttpUtility.UrlEncode(area, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(RoadName, Encoding.GetEncoding("utf-8")),
            "ok",m_floorinfo.CurrentFloor, m_floorinfo.TotalFloor, hri.BedRoomNum, hri.LivingRoomNum, hri.BathRoomNum, hri.BuildingArea,
            HouseType,Fitment, ToWard, "ok", "1", "1", Price.ToString(), "1", "", "ok", HttpUtility.UrlEncode(hri.Title, Encoding.GetEncoding("utf-8")),
            HttpUtility.UrlEncode(hri.Memo, Encoding.GetEncoding("utf-8")), Regex.Matches(PicParame, "-ORDER=").Count.ToString(),"0","10",hri.UserInfo.Phone,hri.UserInfo.UserName,"1");
            
            string publishHtml = hh.PostDataToUrl(postStr, "http://www.99fang.com/publish/rent/add/?city="+m_siteproperties.CityStr);
            string Result = "";
            // Success is decided only by the congratulation text in the returned page. Any other
            // reply counts as a failure.
            if (publishHtml.Trim().Contains("恭喜您，房源发布成功啦"))
            {
                Result = hri.Title + ":发布成功";
            }
            else
            {
                Result = hri.Title + ":发布失败";
            }
            // Runs for failures too, so the event sink sees every attempt together with its result
            // text.
            InsertPublishInfo(hri, publishHtml, Result);
            return Result;
        }
        /// <summary>
        /// Reports one publish attempt to m_events. The published address is the site root plus the
        /// href that follows the manage-published-listings link in the reply. The site listing ID
        /// is the part of that address between rent/ and the next slash. Any exception here is
        /// swallowed, so reporting cannot change the publish result.
        /// </summary>
        private void InsertPublishInfo(HouseResInfo hri, string Code, string Info)
        {
            try
            {
                string Url = "http://www.99fang.com" + Common.GetHtmlString(Code, "管理已发布房源</a><a href=\"", "\"");
                if (m_events != null)
                {
                    PublishSiteInfo psi = new PublishSiteInfo();
                    psi.PublishResult = Info;
                    psi.PublishedUrl = Url;
                    psi.WebPublishID = Common.GetHtmlString(Url, "rent/", "/");
                    psi.SiteId = SITE_ID;
                    m_events.InsertPublishSucceed(hri.ID, psi);
                }    
            }
            catch
            { }
        }
        /// <summary>
        /// Uploads each picture file that exists under Common.AppDir and returns the formset pairs
        /// for the publish post. Missing files are skipped, and n advances only after an upload, so
        /// the indexes have no gaps. For example, if the first of three pictures is missing, the
        /// other two become form-0 and form-1. Each file key is cut from the upload reply after
        /// file_key":". With no pictures the result is empty.
        /// </summary>
        private string UploadImage(HouseResInfo hri)
        {
            string tempDir = Common.AppDir;
            string Parame ="";
            int n = 0;
            for (int i = 0; i < hri.HousePic.Count; i++)
            {
                HouseResPic HrPic = hri.HousePic[i];
                string picPath = Path.Combine(tempDir, HrPic.PicUrl);
                if (!File.Exists(picPath))
                {
                    continue;
                }
                NameValueCollection header = new NameValueCollection();
                header.Add("name", picPath);
                // Each picture is posted as a JPEG file field with hh's cookie container, so the
                // upload runs in the logged-in session.
                string strResult = Upload.PostFile(new Uri("http://client.fstat.net/upload/"),header, picPath, "image/jpeg", "file", hh.HttpCookieContainer, null, Encoding.GetEncoding("utf-8"));
                Parame += "form-" + n + "-ORDER=" + n + "&form-" + n + "-DELETE=&form-" + n + "-file_key=" + Common.GetHtmlString(strResult, "file_key\":\"", "\"") + "&";
                n++;
            }
            return Parame;
        }
        /// <summary>
        /// Not supported for this site. It returns a fixed message and makes no request.
        /// </summary>
        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            return "99房不支持刷新";
        }

        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            return "99房不支持采集";
        }

        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        public bool IsIllegalityByPhoneNumber(string Url)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Logs in through hh and returns exactly 成功 when the reply contains result": 1, the value
        /// that PublishHouseRes and LoginManageCenter compare against. The login address is fetched
        /// once with GET before the credentials are posted to it. On any other reply,
        /// Regex.Unescape turns escape sequences back into characters. The text between error": "
        /// and the closing brace is then returned with # appended. An exception returns 失败 plus its
        /// message.
        /// </summary>
        public string VerifyLogin(string userName, string passWord,IHouseResEvent events)
        {
            try
            {
                string postStr = "member_key={0}&password={1}&agency_status";
                hh.GetDataFromUrl("http://www.99fang.com/user/ajax_login/");
                postStr = String.Format(postStr, HttpUtility.UrlEncode(userName, Encoding.GetEncoding("utf-8")), HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("utf-8")));
                string LastResult = hh.PostDataToUrl(postStr, "http://www.99fang.com/user/ajax_login/");
                if (!LastResult.Contains("result\": 1"))
                {
                    LastResult =Regex.Unescape(LastResult);
                    return Common.GetHtmlString(LastResult, "error\": \"", "}") + "#";
                }
                return "成功";
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
            
        }
        /// <summary>
        /// Not implemented. It returns a fixed message.
        /// </summary>
        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "尚未实现该方法";
        }
        /// <summary>
        /// Logs in, then calls the delete address once per listing, using the site ID with every
        /// letter i removed; for example, i12345 becomes 12345. Only failures add a line, so an
        /// empty result means every delete reply contained result": 1. The login check here uses
        /// Contains, while PublishHouseRes requires an exact match.
        /// </summary>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            try
            {
                if (VerifyLogin(userName, passWord, null).Contains("成功"))
                {
                    string Info = "";
                    for (int i = 0; i < houseResList.Count; i++)
                    {
                        HouseResInfo hri = houseResList[i];
                        string id=hri.WebPublishID;
                        id = id.Replace("i", "");
                        string LastResult = hh.GetDataFromUrl("http://vip.99fang.com/agency/ajax/delete/zhengzu/" + id);
                        // Unescaping first lets the error field be cut out as readable characters.
                        LastResult = Regex.Unescape(LastResult);
                        if (!LastResult.Contains("result\": 1"))
                            Info += hri.Title + ":删除失败，" + Common.GetHtmlString(LastResult, "error\": \"", "\"") + "&\r\n";
                    }
                    return Info;
                }
                return "登录失败";
            }
            catch (Exception Ex)
            {
                return "失败：" + Ex.Message;
            }            
        }
        /// <summary>
        /// After a successful login, passes every cookie in hh's container to
        /// Common.InternetSetCookie for the management host, then opens the published-listings page
        /// in the browser, so the page opens with the session hh obtained.
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                string VerifyResult = VerifyLogin(userName, passWord,null);
                if (VerifyResult.Equals("成功"))
                {
                    CookieCollection cookies = Common.GetAllCookies(hh.HttpCookieContainer);
                    foreach (Cookie c in cookies)
                    {
                        Common.InternetSetCookie("http://vip.99fang.com/", c.Name, c.Value);
                    }
                    web.Navigate("http://vip.99fang.com/agency/publish_list/");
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
        /// Opens the publish form in the given browser and fills its fields by element ID; the form
        /// is not submitted. The loop pumps Windows messages until the page reports Complete,
        /// because the document cannot be read before then. If any ID is missing, GetElementById
        /// returns null, the call throws, and the exception message is returned. An empty string
        /// means every field was set. Contact values come from HouseRes.UserInfo.
        /// </summary>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            try
            {
                web.Navigate("http://www.99fang.com/publish/rent/add/?city=" + m_siteproperties.CityStr.ToLower());
                while (web.ReadyState != WebBrowserReadyState.Complete) //浏览器未加载完毕
                    Application.DoEvents(); //线程获取控制权
                //小区名称
                web.Document.GetElementById("id_community_name").SetAttribute("value",HouseRes.VillageName);
                //楼盘地址
                web.Document.GetElementById("id_address").SetAttribute("value", HouseRes.DetialAddress);
                //当前几层
                m_floorinfo = Common.GetFloorInfo(HouseRes.Floor);
                web.Document.GetElementById("id_floor").SetAttribute("value", m_floorinfo.CurrentFloor);
                //总共几层
                web.Document.GetElementById("id_total_floor").SetAttribute("value", m_floorinfo.TotalFloor);
                //几房
                web.Document.GetElementById("id_room_number").SetAttribute("value", HouseRes.BedRoomNum);
                //几厅
                web.Document.GetElementById("id_hall_number").SetAttribute("value", HouseRes.LivingRoomNum);
                //几卫
                web.Document.GetElementById("id_toilet_number").SetAttribute("value", HouseRes.BathRoomNum);
                //面积
                web.Document.GetElementById("id_area").SetAttribute("value", HouseRes.BuildingArea);
                //租金
                web.Document.GetElementById("id_rent_fee").SetAttribute("value", HouseRes.Price);
                //标题
                web.Document.GetElementById("id_title").SetAttribute("value", HouseRes.Title);
                //内容
                web.Document.GetElementById("tinymce").SetAttribute("value", HouseRes.Memo);
                //电话
                web.Document.GetElementById("phone").SetAttribute("value", HouseRes.UserInfo.Phone);
              
                //联系人
                web.Document.GetElementById("id_contact_person").SetAttribute("value", HouseRes.UserInfo.UserName);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }
    }
}

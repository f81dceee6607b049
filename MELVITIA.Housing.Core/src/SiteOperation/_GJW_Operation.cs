/*
 * Publishes listings in the classifieds site's member centre (xm.ganji.com/vip) over the session
 * that VerifyLogin leaves in _GjwHttpHelper. A listing is posted as one UTF-8 form; the reply names
 * the listing's page, ".../<id>x.htm", on success and calls alert('...') otherwise.
 * LoginManageCenter hands that session to the embedded browser. The site offers nothing else here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.PropertiesClass;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// 赶集网
    /// </summary>
    public class _GJW_Operation : IHouseOperation
    {
        /// <summary>
        /// 登录后的会话，每次VerifyLogin新建
        /// </summary>
        protected HttpHelper _GjwHttpHelper = new HttpHelper();
        /// <summary>
        /// Tags every success passed to InsertPublishSucceed so the handler knows which site the
        /// listing went to.
        /// </summary>
        private string SITE_ID = "GJW";
        /// <summary>
        /// Serves three purposes: post.php is appended to it for publishing, the embedded browser
        /// opens it, and session cookies are registered against it.
        /// </summary>
        private string VipUrl = "http://xm.ganji.com/vip/";
        /// <summary>
        /// Set by the public PublishHouseRes before its loop and read by the private overload. A
        /// later call replaces it.
        /// </summary>
        private IHouseResEvent m_events;

        /// <summary>
        /// 是否VIP用户
        /// </summary>
        public bool IsVip { get; set; }

        /// <summary>
        /// Collection is not offered; returns a fixed message without reading either table.
        /// </summary>
        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            return "赶集网无法采集";
        }

        public bool IsIllegalityByPhoneNumber(string Url)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Logs in once, then posts the listings in list order and adds one line per listing to the
        /// result. A failed login returns the login text without posting anything, and an empty
        /// list returns an empty string. An exception from any listing stops the loop and returns
        /// "失败" plus its message, so the lines already built are lost.
        /// </summary>
        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            string Info = "";
            try
            {
                m_events = events;
                // VerifyLogin is virtual, so a _GJWVIP_Operation instance logs in through its
                // member-centre override here.
                string VerifyResult = VerifyLogin(userName, passWord, events);
                if (!VerifyResult.Equals("成功"))
                    return VerifyResult;
                foreach (HouseResInfo hri in houseResList)
                {
                    // The per-listing result is either "发布成功" or "发布失败" followed by the site's
                    // reason.
                    Info += hri.Title + "，发布结果：【" + PublishHouseRes(hri) + "】&\r\n";
                }
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
            return Info;
        }

        private string PublishHouseRes(HouseResInfo hri)
        {
            // Only "出售" is treated as a sale (category fang5 with Common.SetPrice). Any other
            // PublishType is posted as a rental (fang1), priced from price, units and area.
            bool sale = hri.PublishType.Equals("出售");
            int price = sale ? Common.SetPrice(hri) : Common.SetRentPrice(hri.Price, hri.Units, hri.BuildingArea);
            // Splits the floor text into the current floor and the total floor count for ceng and
            // ceng_total.
            FloorInfo floor = Common.GetFloorInfo(hri.Floor);
            string postStr = "category={0}&house_type={1}&title={2}&xiaoqu={3}&district={4}&street={5}&address={6}"
                + "&huxing_shi={7}&huxing_ting={8}&huxing_wei={9}&area={10}&ceng={11}&ceng_total={12}&chaoxiang={13}"
                + "&zhuangxiu={14}&price={15}&description={16}&person={17}&phone={18}";
            // Text fields are UTF-8 URL-encoded. Room counts, area, floors, price and phone are
            // inserted as their plain string form.
            postStr = string.Format(postStr, sale ? "fang5" : "fang1", Encode(hri.SuiteType), Encode(hri.Title),
                Encode(hri.VillageName), Encode(hri.AreaAddress), Encode(hri.RoadAddress), Encode(hri.DetialAddress),
                hri.BedRoomNum, hri.LivingRoomNum, hri.BathRoomNum, hri.BuildingArea, floor.CurrentFloor, floor.TotalFloor,
                Encode(hri.Orientations), Encode(hri.DecorateDegree), price, Encode(hri.Memo),
                Encode(hri.UserInfo.UserName), hri.UserInfo.Phone);
            // Needs the cookies that VerifyLogin left in _GjwHttpHelper, so it must run after a
            // successful login.
            string html = _GjwHttpHelper.PostDataToUrl(postStr, VipUrl + "post.php");
            // Matches the first link whose path ends in digits plus "x.htm". For example,
            // ".../12345x.htm" gives group 1 "12345", which is stored as the site's listing ID.
            Match m = Regex.Match(html, "http://[^\"'\\s]+?/(\\d+)x\\.htm");
            if (!m.Success)
                return "发布失败" + Common.GetHtmlString(html, "alert('", "'");
            // When no event handler was given, the success is only reported in the returned text.
            if (m_events != null)
            {
                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = "发布成功";
                psi.PublishedUrl = m.Value;
                psi.WebPublishID = m.Groups[1].Value;
                psi.SiteId = SITE_ID;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
            return "发布成功";
        }

        private static string Encode(string value)
        {
            return HttpUtility.UrlEncode(value, Encoding.GetEncoding("utf-8"));
        }

        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            return "赶集网无法刷新";
        }

        /// <summary>
        /// 普通用户登录，成功后会话留在_GjwHttpHelper
        /// </summary>
        public virtual string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            // Each login starts a new session and clears IsVip, so a new login never inherits VIP
            // state from an earlier one.
            _GjwHttpHelper = new HttpHelper();
            IsVip = false;
            string parameter = "username=" + Encode(userName) + "&password=" + Encode(passWord);
            string retHtml = _GjwHttpHelper.PostDataToUrl(parameter, "https://www.ganji.com/user/login.php");
            if (retHtml.Contains("/user/login_success.php"))
                return "成功";
            return "失败";
        }

        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "赶集网无法同步";
        }

        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            return "赶集网无法删除";
        }

        /// <summary>
        /// Logs in without events, copies the session cookies into the system cookie store so the
        /// WebBrowser control sends them, and then opens the member centre. A rejected login
        /// returns "登录失败", and an exception returns "失败：" plus its message.
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                if (VerifyLogin(userName, passWord, null).Equals("成功"))
                {
                    foreach (Cookie c in Common.GetAllCookies(_GjwHttpHelper.HttpCookieContainer))
                    {
                        // Every cookie is registered under VipUrl, whatever domain or path it
                        // carried.
                        Common.InternetSetCookie(VipUrl, c.Name, c.Value);
                    }
                    web.Navigate(VipUrl);
                    return "成功";
                }
                return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败：" + ex.Message;
            }
        }

        /// <summary>
        /// Fine publishing is not offered; returns a fixed message.
        /// </summary>
        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            return "赶集网无法精细发布";
        }
    }
}

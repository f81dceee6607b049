/*
 * Publishes, edits and refreshes listings in the classifieds site's member centre through the
 * session helper kept on ExtractApplication.Instance (the VIP one when IsVip). A listing is posted
 * as one UTF-8 form; the reply names the listing's page, ".../<id>x.shtml", on success and calls
 * parent.showerr("...") otherwise. Login, deletion and the manage-centre login are left to the
 * member class. FinePublish fills the same fields into the post page of the embedded browser.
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
    /// Subclasses supply VerifyLogin, DeleteHouseRes and LoginManageCenter. Publish, sync and
    /// refresh reach VerifyLogin through Login and then use whichever session helper IsVip selects,
    /// so a subclass login must leave that helper on ExtractApplication.Instance or Login reports
    /// failure.
    /// </summary>
    public abstract class _58TC_Operation : IHouseOperation
    {
        private string SITE_ID = "58TC";
        private string PostUrl = "http://vip.58.com/post/";
        /// <summary>
        /// Only PublishHouseRes sets this, and Post reads it to record new listings; edits pass a
        /// non-empty infoId, so Post never records them whatever this holds.
        /// </summary>
        private IHouseResEvent m_events;

        /// <summary>
        /// 是否VIP用户
        /// </summary>
        public bool IsVip { get; set; }

        /// <summary>
        /// 应用程序保存的58会话，VIP用户取VIP的
        /// </summary>
        protected HttpHelper _58HttpHelper
        {
            get
            {
                // IsVip is read on every access, so setting it changes which application-wide
                // helper all following requests use; the member class sets it first in each
                // override.
                if (IsVip)
                    return ExtractApplication.Instance._58VipHttpHelper;
                return ExtractApplication.Instance._58HttpHelper;
            }
        }

        /// <summary>
        /// 检查应用程序的58会话是否存在
        /// </summary>
        public bool SingleVerLogin()
        {
            // Only the presence of a helper is tested, not whether its cookies still hold a live
            // session.
            return _58HttpHelper != null;
        }

        /// <summary>
        /// 把会话的Cookie以"名=值,名=值"写入CookieString，请求时加到请求的主机上
        /// </summary>
        protected void AddPostCookString()
        {
            string cookieStr = "";
            foreach (Cookie c in Common.GetAllCookies(_58HttpHelper.HttpCookieContainer))
            {
                // Cookies are joined as "a=1,b=2,", and the trailing comma is trimmed below; the
                // member helper's AddCookString splits this text back on commas.
                cookieStr += c.Name + "=" + c.Value + ",";
            }
            _58HttpHelper.CookieString = cookieStr.TrimEnd(',');
        }

        /// <summary>
        /// 没有会话时登录，登录后仍没有会话即失败
        /// </summary>
        private bool Login(string userName, string passWord, IHouseResEvent events)
        {
            // VerifyLogin's returned text is ignored; the result depends only on whether a helper
            // exists afterwards.
            if (!SingleVerLogin())
                VerifyLogin(userName, passWord, events);
            return SingleVerLogin();
        }

        public string ExtractHouseRes(DataTable sourceDt, DataTable dt)
        {
            // Collection is not supported for this site, so the fixed message is returned and
            // neither table is touched.
            return "58同城无法采集";
        }

        public bool IsIllegalityByPhoneNumber(string Url)
        {
            // Every call throws.
            throw new NotSupportedException();
        }

        public virtual string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            string Info = "";
            try
            {
                m_events = events;
                // A failed login stops before any listing is sent. Each listing then adds a line
                // such as "title，发布结果：【发布成功】&\r\n", but an exception from any post returns only
                // "失败" plus its message, and the lines already built are not returned.
                if (!Login(userName, passWord, events))
                    return "登录失败";
                foreach (HouseResInfo hri in houseResList)
                {
                    Info += hri.Title + "，发布结果：【发布" + Post(hri, "") + "】&\r\n";
                }
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
            return Info;
        }

        /// <summary>
        /// 修改网站上的房源，房源编号取自PublishUrl的"&lt;id&gt;x.shtml"
        /// </summary>
        public virtual string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            try
            {
                // The id is the run of digits just before "x.shtml", so ".../12345x.shtml" gives
                // "12345". A null URL is matched as empty, and this check runs before login, so
                // without an id nothing is requested.
                Match m = Regex.Match(houseRes.PublishUrl ?? "", "(\\d+)x\\.shtml");
                if (!m.Success)
                    return "同步失败，没有网站房源编号";
                if (!Login(userName, passWord, events))
                    return "登录失败";
                return "同步" + Post(houseRes, m.Groups[1].Value);
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }

        /// <summary>
        /// 刷新管理页上列出的全部房源
        /// </summary>
        public virtual string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            try
            {
                if (!Login(userName, passWord, events))
                    return "登录失败";
                string html = _58HttpHelper.GetDataFromUrl("http://vip.58.com/v2/infolist/");
                List<string> ids = new List<string>();
                // Every "<digits>x.shtml" on the list page is taken once, in first-seen order;
                // matches 7, 8, 7 post "infoIds=7,8".
                foreach (Match m in Regex.Matches(html, "(\\d+)x\\.shtml"))
                {
                    if (!ids.Contains(m.Groups[1].Value))
                        ids.Add(m.Groups[1].Value);
                }
                if (ids.Count == 0)
                    return "没有可刷新的房源";
                string ret = _58HttpHelper.PostDataToUrl("infoIds=" + string.Join(",", ids.ToArray()), "http://vip.58.com/refreshinfochecked/");
                // Success is judged only by "成功" appearing in the reply; otherwise any showerr
                // text is appended, which may be empty.
                if (ret.Contains("成功"))
                    return "刷新成功";
                return "刷新失败" + Common.GetHtmlString(ret, "parent.showerr(\"", "\"");
            }
            catch (Exception ex)
            {
                return "失败" + ex.Message;
            }
        }

        public abstract string VerifyLogin(string userName, string passWord, IHouseResEvent events);

        public abstract string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList);

        public abstract string LoginManageCenter(WebBrowser web, string userName, string passWord);

        /// <summary>
        /// 打开发布页并填好表单，由用户提交
        /// </summary>
        public virtual string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            try
            {
                web.Navigate(PostUrl);
                while (web.ReadyState != WebBrowserReadyState.Complete) Application.DoEvents();
                // The same form text as a real post is reused with an empty infoid. Each pair is
                // split at its first '=', the name is looked up as an element id, pages without
                // that id are skipped, and the value is URL-decoded back to plain text.
                foreach (string item in GetPostString(HouseRes, "").Split('&'))
                {
                    int index = item.IndexOf("=");
                    HtmlElement he = web.Document.GetElementById(item.Substring(0, index));
                    if (he != null)
                        he.SetAttribute("value", HttpUtility.UrlDecode(item.Substring(index + 1), Encoding.GetEncoding("utf-8")));
                }
                return "成功";
            }
            catch (Exception ex)
            {
                return "失败：" + ex.Message;
            }
        }

        /// <summary>
        /// 提交房源表单，infoId为空时新发布（并记录发布结果），否则修改该房源；返回成功或失败原因
        /// </summary>
        private string Post(HouseResInfo hri, string infoId)
        {
            string html = _58HttpHelper.PostDataToUrl(GetPostString(hri, infoId), PostUrl);
            // A reply counts as success only if it holds an http URL ending in "/<digits>x.shtml";
            // otherwise the showerr text, if any, follows "失败".
            Match m = Regex.Match(html, "http://[^\"'\\s]+?/(\\d+)x\\.shtml");
            if (!m.Success)
                return "失败" + Common.GetHtmlString(html, "parent.showerr(\"", "\"");
            if (infoId == "" && m_events != null)
            {
                PublishSiteInfo psi = new PublishSiteInfo();
                psi.PublishResult = "发布成功";
                psi.PublishedUrl = m.Value;
                psi.WebPublishID = m.Groups[1].Value;
                psi.SiteId = SITE_ID;
                m_events.InsertPublishSucceed(hri.ID, psi);
            }
            return "成功";
        }

        private string GetPostString(HouseResInfo hri, string infoId)
        {
            // Only "出售" is treated as a sale, with category ershoufang and SetPrice; any other
            // type posts as zufang with the rental price.
            bool sale = hri.PublishType.Equals("出售");
            int price = sale ? Common.SetPrice(hri) : Common.SetRentPrice(hri.Price, hri.Units, hri.BuildingArea);
            FloorInfo floor = Common.GetFloorInfo(hri.Floor);
            // Placeholders 0 to 19 match the arguments in order. Free-text fields are encoded,
            // while room counts, area, floors, price and Phone are inserted as they are.
            string postStr = "infoid={0}&cate={1}&ObjectType={2}&Title={3}&xiaoqu={4}&localArea={5}&localDiduan={6}&dizhi={7}"
                + "&huxingshi={8}&huxingting={9}&huxingwei={10}&area={11}&Floor={12}&zonglouceng={13}&Toward={14}&FitType={15}"
                + "&MinPrice={16}&Content={17}&goblianxiren={18}&Phone={19}";
            return string.Format(postStr, infoId, sale ? "ershoufang" : "zufang", Encode(hri.SuiteType), Encode(hri.Title),
                Encode(hri.VillageName), Encode(hri.AreaAddress), Encode(hri.RoadAddress), Encode(hri.DetialAddress),
                hri.BedRoomNum, hri.LivingRoomNum, hri.BathRoomNum, hri.BuildingArea, floor.CurrentFloor, floor.TotalFloor,
                Encode(hri.Orientations), Encode(hri.DecorateDegree), price, Encode(hri.Memo),
                Encode(hri.UserInfo.UserName), hri.UserInfo.Phone);
        }

        private static string Encode(string value)
        {
            // UTF-8 matches the encoding used for the rest of the form; HttpUtility turns spaces
            // into '+', which FinePublish's UrlDecode turns back.
            return HttpUtility.UrlEncode(value, Encoding.GetEncoding("utf-8"));
        }
    }
}

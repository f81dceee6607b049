/*
 * Wraps the classifieds site's base operation for paid member accounts. Every publish, sync,
 * refresh and fine-publish call sets IsVip and then delegates to the base class, while login and
 * deletion are handled here. VerifyLogin fetches login parameters and asks the user to solve a
 * captcha through the event callback when the page requests one. It then posts the member login
 * and, on success, shares its HTTP helper through ExtractApplication.Instance. DeleteHouseRes and
 * LoginManageCenter depend on that login, and the helper class at the end turns the stored cookie
 * string into request cookies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.SiteOperation
{
    public class _58TCVIP_Operation :_58TC_Operation
    {
        /// <summary>
        /// Each VerifyLogin call creates this helper anew, and LoginManageCenter reads its cookie
        /// container right after logging in, so it is null until a login has run.
        /// </summary>
        _58TCVIP_HttpHelper verHttphelper = null;

        /// <summary>
        /// IsVip is set before delegating so the base implementation sees the member flag; the
        /// other pass-through overrides follow the same pattern.
        /// </summary>
        public override string PublishHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList, MELVITIA.Housing.Core.Interface.IHouseResEvent events)
        {
            IsVip = true;
            return base.PublishHouseRes(userName, passWord, houseResList, events);
        }

        public override string SyncHouseRes(string userName, string passWord, MELVITIA.HM.Contract.Publish.HouseResInfo houseRes, MELVITIA.Housing.Core.Interface.IHouseResEvent events)
        {
            IsVip = true;
            return base.SyncHouseRes(userName, passWord, houseRes, events);
        }


        public override string VerifyLogin(string userName, string passWord, MELVITIA.Housing.Core.Interface.IHouseResEvent events)
        {

            // A new helper for each attempt means cookies from an earlier session are not carried
            // into this login.
            verHttphelper = new _58TCVIP_HttpHelper();
            // Placeholder {8} takes validStr, which is either empty or a complete
            // "&validatecode=..." pair, so the captcha field is sent only when the page asked for
            // one; the password is passed to GetLoginInfo rather than formatted here.
            string postStr = "isweak={0}&path={1}&p1={2}&p2={3}&timesign={4}&ptk={5}&cd={6}&txtusername={7}&txtpwd=password{8}";
            _58LoginInfo lgInfo = new _58TC_LoginHelper().GetLoginInfo("https://passport.58.com/pso/viplogin/", passWord);
            // A null result from the login helper ends the attempt before anything is posted.
            if (lgInfo == null)
                return "登录失败";
            string validStr = "";
            // The login page calling showvalidcode() signals a captcha, and its image is fetched
            // with the same helper that later posts the login.
            if (lgInfo.LoginCode.Contains("showvalidcode();"))
            {
                System.Drawing.Image image = verHttphelper.GetImageDataFromUrl("https://passport.58.com/validatecode");
                if (image == null)
                    return "获取验证码失败";
                // Without an events object nobody can answer the captcha, so no value is sent;
                // DeleteHouseRes and LoginManageCenter pass null here.
                if (events!=null)
                    validStr = "&validatecode=" + events.ShowCheckCode(image);
                image.Dispose();

            }
            string loginPost = string.Format(postStr, lgInfo.IsWeak, "http://vip.58.com", lgInfo.P1, lgInfo.P2, lgInfo.TimeSign, lgInfo.Ptk, lgInfo.Cd, System.Web.HttpUtility.UrlEncode(userName, Encoding.GetEncoding("utf-8")), validStr);
            string verHtml = verHttphelper.PostDataToUrl(loginPost, "https://passport.58.com/pso/doviplogin");

            // The response is classified by script fragments: a showerr call carries the error
            // text, which is returned after a "失败：" prefix, with a separate message for an unknown
            // user.
            if (verHtml.Contains("parent.showerr(\""))
            {
                string error = Common.GetHtmlString(verHtml, "parent.showerr(\"", "\"");
                if (error.Contains("用户名不存在"))
                    return "失败：用户名不存在";
                return "失败：" + error;
            }

            // Only a redirect to the member home counts as success; any other response, including
            // one with no recognisable script, clears IsVip and is reported as not a member.
            if (verHtml.Contains("parent.location.href = \"http://vip.58.com"))//成功
            {
                IsVip = true;
                // The logged-in helper is published on the shared application instance so other
                // code can reuse this session.
                ExtractApplication.Instance._58VipHttpHelper = verHttphelper;
                ExtractApplication.Instance._58VipHttpHelper.HttpCookieContainer = verHttphelper.HttpCookieContainer;
                AddPostCookString();
                return "VIP用户";
            }
            else
            {
                IsVip = false;
                return "失败，不是VIP用户";
            }
        }

        public override string DeleteHouseRes(string userName, string passWord, List<MELVITIA.HM.Contract.Publish.HouseResInfo> houseResList)
        {
            IsVip = true;
            bool isSuccess = false;
            // SingleVerLogin decides whether a session already exists. A full login runs only when
            // it reports none, and any result containing "VIP用户" counts as success.
            if (!SingleVerLogin())
            {
                string loginResult = VerifyLogin(userName, passWord, null);
                if (loginResult.Contains("VIP用户"))
                    isSuccess = true;
                else
                    isSuccess = false;
                
            }
            else
            {
                isSuccess = true;
            }
            if (isSuccess)
            {
                string ids = "";
                foreach (MELVITIA.HM.Contract.Publish.HouseResInfo item in houseResList)
                {
                    if (string.IsNullOrEmpty(item.PublishUrl))
                        continue;
                    // The listing id sits between the last slash and "x.shtml": for
                    // ".../12345x.shtml" the id is "12345". A URL without that suffix gives end
                    // -1, which is below start, so it is skipped just like an empty URL.
                    int start = item.PublishUrl.LastIndexOf("/") + 1;
                    int end = item.PublishUrl.IndexOf("x.shtml");
                    if (end < start || end - start < 0)
                    {
                        continue;
                    }
                    string pid = item.PublishUrl.Substring(start, end - start);
                    ids += pid + ",";
                }
                // The delete request goes through _58HttpHelper, with its redirect, referer,
                // accept and user-agent settings made just before the post.
                _58HttpHelper.AllowAutoRedirect = true;
                string deleteUrl = "http://vip.58.com/deleteinfochecked/";
                string deleteStr = "infoIds={0}&realDelete=true";
                // Ids are joined as "1,2,3" with the trailing comma dropped; if every listing was
                // skipped, the request is still sent with an empty infoIds.
                if (ids.EndsWith(","))
                    ids = ids.Substring(0, ids.Length - 1);
                deleteStr = string.Format(deleteStr, ids);
                _58HttpHelper.Referer = "http://vip.58.com/v2/infodeleted/";
                _58HttpHelper.Accept = "text/plain, */*";
                _58HttpHelper.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1; Trident/4.0; SLCC2; .NET CLR 2.0.50727; .NET CLR 3.5.30729; .NET CLR 3.0.30729; Media Center PC 6.0)";
                string deleteHtml = _58HttpHelper.PostDataToUrl(deleteStr, deleteUrl);
                // Only an empty body counts as failure; short and long bodies both report success,
                // and a long body also clears the helper's referer.
                if (deleteHtml.Trim() == "")
                {
                    return "删除失败";
                }
                else if (deleteHtml.Trim().Length < 20)
                {
                    return "删除成功";
                }
                else
                {
                    _58HttpHelper.Referer = "";
                    return "删除成功";
                }
            }
            else
                return "登录失败";
        }

        public override string RefreshHouseRes(string userName, string passWord, MELVITIA.Housing.Core.Interface.IHouseResEvent events)
        {
            IsVip = true;
            return base.RefreshHouseRes(userName, passWord, events);
        }

        public override string LoginManageCenter(System.Windows.Forms.WebBrowser web, string userName, string passWord)
        {
            IsVip = true;
            try
            {
                string loginResult = VerifyLogin(userName, passWord, null);
                // Unlike DeleteHouseRes, this accepts only an exact "VIP用户" result.
                if (loginResult == "VIP用户")
                {
                    // Each login cookie is handed to Common.InternetSetCookie for the member index
                    // URL before navigating, so the embedded browser's request can carry the
                    // session. Any exception is returned as a "失败：" message rather than thrown.
                    System.Net.CookieCollection cookies = Common.GetAllCookies(verHttphelper.HttpCookieContainer);
                    foreach (System.Net.Cookie item in cookies)
                    {
                        Common.InternetSetCookie("http://vip.58.com/index", item.Name, item.Value);
                    }
                    web.Navigate("http://vip.58.com/index");
                    return "成功";
                }
                else
                    return "登录失败";
            }

            catch(Exception e)
            {
                return "失败：" + e.Message;
            }

        }

        public override string FinePublish(System.Windows.Forms.WebBrowser web, string UserName, string Phone, MELVITIA.HM.Contract.Publish.HouseResInfo HouseRes)
        {
            IsVip = true;
            return base.FinePublish(web, UserName, Phone, HouseRes);
        }
    }

    public class _58TCVIP_HttpHelper :HttpHelper
    {
        /// <summary>
        /// CookieString is read as comma-separated cookies, each with ';'-separated parts, and only
        /// the first name=value part of each is used. Every cookie gets the request URL's host as
        /// its domain; for example "a=1; path=/,b=2" adds a=1 and b=2.
        /// </summary>
        public override void AddCookString(string url, System.Net.HttpWebRequest httpRequest)
        {
            if (!string.IsNullOrEmpty(CookieString))
            {
                // The Cates value can itself contain commas, so they become '@' before the comma
                // split. The change is stored back into CookieString and applies to every
                // occurrence of that text.
                string cates = Common.GetHtmlString(CookieString, "&Cates=", "&");
                if (cates != "")
                    CookieString = CookieString.Replace(cates, cates.Replace(",", "@"));
                string[] cookies = CookieString.Split(',');
                for (int i = 0; i < cookies.Length; i++)//一级
                {
                    string cookie = cookies[i];
                    string[] parts = cookie.Split(';');
                    if (parts.Length < 1)
                        continue;
                    string pair = parts[0];
                    int eq = pair.IndexOf("=");
                    if (eq < 0)
                        continue;
                    string paraName = pair.Substring(0, eq).Trim();
                    string paraValue = pair.Substring(eq + 1, pair.Length - eq - 1).Trim();
                    System.Net.Cookie objCookie = new System.Net.Cookie();
                    objCookie.Name = paraName;
                    objCookie.Value = paraValue;
                    objCookie.Domain = new Uri(url).Host;
                    // Any exception from Add, such as one for an invalid name or for a request
                    // without a cookie container, is swallowed and that cookie is skipped.
                    try
                    {
                        httpRequest.CookieContainer.Add(objCookie);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}

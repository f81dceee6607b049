/*
 * Reads the hidden values of the classifieds site's member login page, which the VIP login posts
 * back. P1 and P2 carry the password itself, URL-encoded: the simplest form those values allow.
 */
using System.Text;
using System.Web;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// 58同城登录页的参数
    /// </summary>
    public class _58LoginInfo
    {
        /// <summary>
        /// 登录页源码
        /// </summary>
        public string LoginCode { get; set; }

        public string IsWeak { get; set; }

        public string P1 { get; set; }

        public string P2 { get; set; }

        public string TimeSign { get; set; }

        public string Ptk { get; set; }

        public string Cd { get; set; }
    }

    public class _58TC_LoginHelper
    {
        /// <summary>
        /// 读取登录页的隐藏值，页面没有ptk（未取到登录页）时返回null
        /// </summary>
        public _58LoginInfo GetLoginInfo(string url, string password)
        {
            string html = new HttpHelper().GetDataFromUrl(url);
            _58LoginInfo info = new _58LoginInfo();
            info.Ptk = GetHiddenValue(html, "ptk");
            if (info.Ptk == "")
                return null;
            info.LoginCode = html;
            info.IsWeak = GetHiddenValue(html, "isweak");
            info.TimeSign = GetHiddenValue(html, "timesign");
            info.Cd = GetHiddenValue(html, "cd");
            info.P1 = HttpUtility.UrlEncode(password, Encoding.GetEncoding("utf-8"));
            info.P2 = info.P1;
            return info;
        }

        /// <summary>
        /// The values go into the login post as they are, so they are URL-encoded here.
        /// </summary>
        private string GetHiddenValue(string html, string name)
        {
            return HttpUtility.UrlEncode(Common.GetHtmlString(html, "name=\"" + name + "\" value=\"", "\""), Encoding.GetEncoding("utf-8"));
        }
    }
}

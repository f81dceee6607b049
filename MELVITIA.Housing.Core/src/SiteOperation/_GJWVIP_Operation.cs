/*
 * Overrides the site's login to sign in for the member centre and set IsVip to true when the reply
 * contains the login-success page. PublishHouseRes and LoginManageCenter call VerifyLogin
 * virtually, so they use this login on a VIP instance.
 */
using System;
using System.Text;
using MELVITIA.Housing.Core.PropertiesClass;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;

namespace MELVITIA.Housing.Core.SiteOperation
{
    /// <summary>
    /// 赶集网-VIP发布
    /// </summary>
    public class _GJWVIP_Operation : _GJW_Operation
    {
        public override string VerifyLogin(string userName, string passWord, IHouseResEvent events) 
        {
            // A fresh helper drops the previous session's cookies, so a failed login leaves no
            // usable session behind.
            _GjwHttpHelper = new HttpHelper();
            // The next parameter names the member centre as the page to go to after login.
            string parameter = "next=http://xm.ganji.com/vip/&no_cookie_test=1&username=" + System.Web.HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("utf-8")) +
                "&password=" + System.Web.HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("utf-8"));
            string retHtml = _GjwHttpHelper.PostDataToUrl(parameter, "https://www.ganji.com/user/login.php");
            if (retHtml.Contains("/user/login_success.php"))
            {
                // IsVip is only set here on success.
                IsVip = true;
                return "成功";
            }
            else
                return "失败";
        }
    }

}

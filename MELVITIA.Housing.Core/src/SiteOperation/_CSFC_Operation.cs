/*
 * Checks logins for one housing portal by posting the credentials to its sign-in page and
 * inspecting the reply. Deleting listings isn't supported, and that method always returns an
 * explanatory message.
 */
using System;
using System.Collections.Generic;

using MELVITIA.HM.Contract;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using MELVITIA.Housing.Core.Methods;
using System.Windows.Forms;
using System.Web;

namespace MELVITIA.Housing.Core.SiteOperation
{
    public partial class _CSFC_Operation : IHouseOperation
    {
        /// <summary>
        /// One helper per instance, reused by every call on this object.
        /// </summary>
        private HttpHelper hh = new HttpHelper();

        /// <summary>
        /// 验证登陆
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="events">登录事件</param>
        /// <returns>成功=成功，其他=错误原因</returns>
        public string VerifyLogin(string userName, string passWord, IHouseResEvent events)
        {
            string postData = "login[uid]={0}&login[pwd]={1}&login[ify]=1";

            // Both values are URL-encoded as GB2312 before they go into the form, so non-ASCII
            // user names are sent in that encoding. login[ify]=1 is a fixed field.
            postData = string.Format(postData, HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("gb2312")), HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("gb2312")));

            string html = hh.PostDataToUrl(postData, "http://qz.cityhouse.cn/signin.html");

            // Success is recognised only when a redirect to the backend manage index appears in
            // the reply. Any other page, including an error page, is reported as a wrong user name
            // or password. The events argument is never used.
            if (html.Contains("url=/backend.php/manage/index"))
            {
                return "成功";
            }
            else
            {
                return "用戶名或密码错误";
            }
        }

        /// <summary>
        /// 删除房源
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="houseResList">房源集合</param>
        /// <returns>成功、失败返回原因</returns>
        public string DeleteHouseRes(string userName, string passWord, List<HouseResInfo> houseResList)
        {
            return "城市房产无法删除";
        }

        public string ExtractHouseRes(System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            return "城市房产无法采集";
        }

        public bool IsIllegalityByPhoneNumber(string Url)
        {
            return false;
        }

        public string PublishHouseRes(string userName, string passWord, List<HouseResInfo> houseResList, IHouseResEvent events)
        {
            return "城市房产无法发布";
        }

        public string RefreshHouseRes(string userName, string passWord, IHouseResEvent events)
        {
            return "城市房产无法刷新";
        }

        public string SyncHouseRes(string userName, string passWord, HouseResInfo houseRes, IHouseResEvent events)
        {
            return "城市房产无法同步";
        }

        /// <summary>
        /// 登录管理中心：登录后把会话的Cookie交给浏览器，打开登录回复所指的管理页
        /// </summary>
        public string LoginManageCenter(WebBrowser web, string userName, string passWord)
        {
            try
            {
                if (VerifyLogin(userName, passWord, null) == "成功")
                {
                    foreach (System.Net.Cookie c in Common.GetAllCookies(hh.HttpCookieContainer))
                    {
                        Common.InternetSetCookie("http://qz.cityhouse.cn", c.Name, c.Value);
                    }
                    web.Navigate("http://qz.cityhouse.cn/backend.php/manage/index");
                    return "成功";
                }
                return "登录失败";
            }
            catch (Exception ex)
            {
                return "失败：" + ex.Message;
            }
        }

        public string FinePublish(WebBrowser web, string UserName, string Phone, HouseResInfo HouseRes)
        {
            return "城市房产无法精细发布";
        }
    }
}

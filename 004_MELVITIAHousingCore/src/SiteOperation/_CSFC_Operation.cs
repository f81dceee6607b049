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
    }
}

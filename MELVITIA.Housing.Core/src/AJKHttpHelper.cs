/*
 * Extends HttpHelper so that every request it prepares carries a fixed set of session cookies for
 * the listing portal. The base class then adds its own cookies.
 */
using System;
using System.Net;


namespace MELVITIA.Housing.Core
{
    public class AJKHttpHelper : HttpHelper
    {

        /// <summary>
        /// 重写Cookie方法
        /// </summary>
        /// <param name="httpRequest">httpWeb请求</param>
        public override void AddCookString(string url, HttpWebRequest httpRequest)
        {
            //设置单台Cookie
            httpRequest.CookieContainer.SetCookies(new Uri(url),"ajk_mem_id=YOUR_MEMBER_ID");

            //设置一组Cookie
            string cookieStr = @"ajk_member_id,YOUR_MEMBER_ID;ajk_mem_id,YOUR_MEMBER_ID;aQQ_ajkauthinfos,YOUR_AUTH_INFO;aQQ_ajkguid,YOUR_AJK_GUID;aQQ_ajklastuser,demo_user;aQQ_ajklogintime,1337567089;aQQ_ckimarkednum_YOUR_MEMBER_ID,0;aQQ_ckinewpm,0;aQQ_ckinewpmflg,1;aQQ_ckiprocondnum,0;href_type,0;isp,true;lui,YOUR_MEMBER_ID:2;miv,1;uid,YOUR_MEMBER_ID;usertype,2 ;";
            // Format is name,value pairs separated by ';'. The trailing ';' leaves an empty piece,
            // which the loop skips.
            string[] cstr = cookieStr.Split(';');
            
            foreach (string str in cstr)
            { 
                Cookie ck=new Cookie();
                if(string.IsNullOrEmpty (str))
                    continue;

                // Each non-empty piece must contain a comma; without one, s[1] throws
                // IndexOutOfRangeException.
                string[] s=str.Split(',');

                ck.Name =s[0];
                ck.Value = s[1];
                // Each cookie is bound to the host of the requested URL, so it is sent only to
                // that host. httpRequest.CookieContainer must already exist, because these calls
                // don't create it.
                ck.Domain = new Uri(url).Host;
                httpRequest.CookieContainer.Add(ck);
            }
            
            // The base call runs last, after the fixed cookies are already in the container.
            base.AddCookString(url, httpRequest);

        }
    }
}

/*
 * Extract downloads a résumé search page and cuts it into one block per résumé. It skips entries
 * already in sourceDt and those whose current job isn't sales-related, and adds the rest to both
 * tables. Refresh first calls VerifyLogin on this same instance, so the job listing page is
 * fetched by the helper that just posted the login. It then replays each listed job's update
 * action as a form post. VerifyLogin posts the credentials together with the login page's view
 * state.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.Recruitment
{
    public partial class XGZRC_Operation : IRecruitmentOperation
    {
        /// <summary>
        /// Shared by Extract, Refresh and VerifyLogin.
        /// </summary>
        private HttpHelper httphelper = new HttpHelper();

        #region 采集方法Extract
        /// <summary>
        /// 采集方法
        /// </summary>
        /// <param name="siteUrl">网站地址</param>       
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <param name="sourceDt">已采集的信息Dt</param>
        /// <param name="dt">查询的Dt</param>
        /// <returns>成功、失败(原因)</returns>
        public string Extract(string siteUrl, string userName, string passWord
            , System.Data.DataTable sourceDt, System.Data.DataTable dt)
        {
            // The search page address is fixed; siteUrl, userName and passWord are not used by
            // this method.
            string html = httphelper.GetDataFromUrl("http://www.xgzrc.com/Company/Com_Search_New.aspx");

            // Each match starts at a résumé-list input element and runs lazily to the first
            // closing table tag, so one match holds one résumé's fields.
            string regex = @"<input name=""lit_ResumeList.*?>[\s\S]*?<\/table>";
            Regex rg = new Regex(regex, RegexOptions.IgnoreCase);
            MatchCollection m = rg.Matches(html);
            if (m.Count > 0)
            {
                foreach (Match ma in m)
                {
                    // Takes the link between href=' and the next single quote; blocks without a
                    // link are skipped.
                    string url = Common.GetHtmlString(ma.Value, "href='", "'");//招聘链接
                    if (url == "")
                        continue;
                    if (url == null || url == "")
                    {
                        continue;
                    }
                    // The duplicate lookup and the add run under one lock on sourceDt. Single
                    // quotes in the URL are doubled for the Select filter, so a'b becomes 'a''b'.
                    lock(sourceDt)
                    {
                        if (sourceDt.Select("Url='" + url.Replace("'", "''") + "'").Length > 0)
                        {
                            continue;
                        }
                    string position = Common.GetHtmlString(ma.Value, "_CurrentJob\">", "<");//职业
                    // Keeps the résumé only when the current job contains 销售 (sales), equals 不限
                    // (any), or is empty.
                    if (position.Contains("销售")||position=="不限"||position =="")
                    {
                        string perName = Common.GetHtmlString(ma.Value, "_Realname\">", "<");//姓名
                        string Sex = Common.GetHtmlString(ma.Value , "_Sex\">","<");//性别
                        string Age = Common.GetHtmlString(ma.Value , "_Age\">","<");//年龄
                        // Pay is not read from the page and is always "0".
                        string Pay = "0";//月薪
                        string Edu = Common.GetHtmlString(ma.Value , "_Degree\">","<");//学历
                        string Exp = Common.GetHtmlString(ma.Value , "_WorkYears\">","<").Replace ("&nbsp;","");//从业年限

                        DataRow dr = sourceDt.NewRow();
                        dr["Url"] = url;
                        dr["Sex"] = Sex;
                        int ageNum = 0;
                        // A non-numeric or blank age leaves ageNum at 0.
                        int.TryParse(Age, out ageNum);
                        dr["Age"] = ageNum;
                        dr["Pay"] = Pay;
                        dr["Edu"] = Edu;
                        dr["Exp"] = Exp;
                        dr["PerName"] = perName;
                        dr["PresentPost"] = position;
                        dr["ID"] = Guid.NewGuid().ToString();
                        // Stored as local-time text in yyyy-MM-dd HH:mm:ss form.
                        dr["GetTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        sourceDt.Rows.Add(dr);
                        // A DataRow can belong to only one table, so dt receives a copy of the
                        // values. dt must have the same column order as sourceDt.
                        dt.Rows.Add(dr.ItemArray);
                    }
                    }
                }
            }
            // Reports success whether or not any résumé was found.
            return "采集成功";
        }
        #endregion

        public string Publish(string siteId, string loginUrl, string userName, string passWord)
        {
            throw new NotSupportedException();
        }

        #region 刷新方法Refresh
        /// <summary>
        /// 刷新方法
        /// </summary>
        /// <param name="siteUrl">网站地址</param>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <returns>成功、失败(原因)</returns>
        public string Refresh(string LoginUrl, string userName, string passWord)
        {
            // Any reply other than 成功 stops the refresh before anything is posted.
            string loginResult = VerifyLogin(LoginUrl, userName, passWord);
            if (loginResult != "成功")
                return "登录失败";
            string html = httphelper.GetDataFromUrl("http://www.xgzrc.com/net/enterprise/RecruitS.aspx");
            // The view state comes from the listing page and is reused unchanged for every post in
            // the loop.
            string viewState = Common.GetHtmlString(html, "id=\"__VIEWSTATE\" value=\"", "\"");
            string regex = @"'javascript:Update\(""[\s\S]*?""\)'";
            Regex rg = new Regex(regex, RegexOptions.IgnoreCase);
            MatchCollection m = rg.Matches(html);
            for (int i = 0; i < m.Count; i++)
            {
                // Strips the javascript:Update(" wrapper and keeps its argument, so
                // 'javascript:Update("123")' gives 123. The value goes into Data1 without URL
                // encoding.
                string jobId = m[i].Value.Replace(@"'javascript:Update(""", "").Replace(@""")'", "");
                // Rebuilds the page's postback with event target DoFlag and Action=Update. The
                // validate code field carries the input box's prompt text, GB2312-encoded.
                string  postData = "__EVENTTARGET=DoFlag&__EVENTARGUMENT=&__VIEWSTATE=" + System.Web.HttpUtility.UrlEncode(viewState, System.Text.Encoding.GetEncoding("GB2312")) + "&Status=&QueryField=job_name_cn&QueryChoice=Like&KeyWord=&Sort=release_time&AscDesc=Desc&PageSize=30&Data1="
                               + jobId + "&Data2=&Action=Update&pager_input=1&pager1_input=1&ISValidateCode=1&ValidateCode=" + System.Web.HttpUtility.UrlEncode("请输入验证码", System.Text.Encoding.GetEncoding("GB2312"));
                // The reply is not inspected, and the method returns success even when no job
                // matched.
                httphelper.PostDataToUrl(postData, "http://www.xgzrc.com/net/enterprise/RecruitS.aspx");
            }

            return "刷新成功";

        }
        #endregion

        #region 验证登录VerifyLogin
        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="siteUrl">网址</param>
        /// <param name="userName">用户名</param>
        /// <param name="passWord">密码</param>
        /// <returns>成功、失败</returns>
        public string VerifyLogin(string siteUrl, string userName, string passWord)
        {
            // The login page is fetched first to obtain its current __VIEWSTATE, which the form
            // post must send back.
            string html = httphelper.GetDataFromUrl(siteUrl);

            string viewState = Common.GetHtmlString(html, "id=\"__VIEWSTATE\" value=\"", "\"");
            // Reproduces every field of the login form, including other controls' default texts.
            // All values are URL-encoded as GB2312.
            string postdata = "__EVENTTARGET=&__EVENTARGUMENT=&__VIEWSTATE=" + System.Web.HttpUtility.UrlEncode(viewState, System.Text.Encoding.GetEncoding("GB2312"))
                        + "&txt_Username=" + HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("GB2312"))
                        + "&txt_Password=" + HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("GB2312"))
                        + "&rbn_User=rbn_User2&btn_Login=" + HttpUtility.UrlEncode("登录", System.Text.Encoding.GetEncoding("GB2312"))
                        + "&funtype_big=&funtype=&issuedate=0&btnSltFuntype1=&btnSltPosition1=" + HttpUtility.UrlEncode("选择/修改", System.Text.Encoding.GetEncoding("GB2312"))
                        + "&btnSltIssuedate1=&rbn_Class=rbn_Class1&txt_Key=" + HttpUtility.UrlEncode("请输入关键字", System.Text.Encoding.GetEncoding("GB2312"));

            string loginHtml = httphelper.PostDataToUrl(postdata, siteUrl);
            // Failure is detected only by this exact text. Any other reply, including an error
            // page, counts as success.
            if (loginHtml.Contains("登录失败！"))
                return "失败";
            else
                return "成功";
        }
        #endregion
    }
}

/*
 * Automates one regional recruitment site by posting its HTML forms and parsing the returned
 * pages. Extract runs one keyword search and splits the result HTML into résumé rows and cells
 * with regular expressions. It appends each matching row that is not already in the source table
 * to both tables. Refresh first calls VerifyLogin, then reads the postings page and sends one
 * update postback per posting it finds. All requests go through the one HttpHelper field, so the
 * login and the later postings requests share that instance; Publish is not supported.
 */
using System;
using MELVITIA.HM.Contract;
using MELVITIA.Housing.Core.Methods;

//厦门人才网操作
namespace MELVITIA.Housing.Core.Recruitment
{
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    public class XMRC_Operation: IRecruitmentOperation
	{
        /// <summary>
        /// Shared by every method of an instance; Refresh depends on VerifyLogin having used this
        /// same object before the postings page is fetched.
        /// </summary>
        HttpHelper httphelper = new HttpHelper();

        public string Extract(string siteUrl, string userName, string passWord, DataTable sourceDt, DataTable dt)
        {
            // Search form with recency, row cap and page size fixed; the keyword is URL-encoded as
            // GB2312, the encoding all form values here use.
            string arg = "releasetime=30&worklength=&worklengthflag=2&sex=&agel=&ageh=&language=&marks=&spoken_level=&edul=&eduh=&jobtype=&specialty=&place=&homeaddr=&marriage=&heightl=&heighth=&eyesight=&political=&toprows=500&keyword=" + HttpUtility.UrlEncode("销售", Encoding.GetEncoding("GB2312")) + "&sortby=updatetime&ascdesc=Desc&pagesize=30&TalentID=&Name=&IsLikeName=1";
            string html = httphelper.PostDataToUrl(arg, "http://www.xmrc.com.cn/net/resume/result.aspx");
            // Each match runs from a résumé link to the end of its table row, so one match holds
            // one candidate's cells.
            string pattern = @"<a href='Resume.aspx?.*?>[\s\S]*?<\/tr>";
            Regex reg = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection mc = reg.Matches(html);
            foreach (Match m in mc)
            {
                // The ID is cut at the next single quote, so resumeUrl never contains a quote that
                // would break the Select filter below; an empty result is skipped.
                string resumeUrl = Common.GetHtmlString(m.Value, "TalentID=", "'");
                if (resumeUrl == "") continue;
                if (string.IsNullOrEmpty(resumeUrl)) continue;
                resumeUrl = "http://www.xmrc.com.cn/net/resume/Resume.aspx?TalentID=" + resumeUrl;
                // The lock, held from the lookup to the add, lets several Extract calls share one
                // source table; a Url already present means the résumé was collected before.
                lock (sourceDt)
                {
                    if (sourceDt.Select("Url='" + resumeUrl + "'").Length > 0)
                    {
                        continue;
                    }
                pattern = @"<td.*?>[\s\S]*?<\/td>";
                reg = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection cells = reg.Matches(m.Value);
                // Cells are read by position: 0 age, 1 sex, 2 education, 5 current post, 6
                // experience; rows with fewer than eight cells are ignored.
                if (cells.Count < 8) continue;
                string PerName = "";
                string Sex = Common.GetHtmlString(cells[1].Value, ">", "<").Replace("&nbsp;", "");
                string Age = Common.GetHtmlString(cells[0].Value, ">", "<").Replace("岁", "");
                string Pay = "0";
                string Education = Common.GetHtmlString(cells[2].Value, ">", "<").Replace("&nbsp;", "");
                string Experience = Common.GetHtmlString(cells[6].Value, ">", "<").Replace("&nbsp;", "");
                string PresentPost = Common.GetHtmlString(cells[5].Value, ">", "<").Replace("&nbsp;", "");
                // Only rows whose post contains the search keyword or equals the '不限' value are
                // kept.
                if (PresentPost.Contains("销售") || PresentPost == "不限")
                {
                   DataRow drow = sourceDt.NewRow();
                    drow["Url"] = resumeUrl;
                    drow["Sex"] = Sex;
                    int iAge = 0;
                    // An age cell that is not a number, for example an empty one, leaves iAge at
                    // 0.
                    int.TryParse(Age, out iAge);
                    drow["Age"] = iAge;
                    drow["Pay"] = Pay;
                    drow["Edu"] = Education;
                    drow["Exp"] = Experience;
                    drow["PerName"] = PerName;
                    // Unlike the value used in the filter above, the stored post text keeps any
                    // &nbsp; entities.
                    drow["PresentPost"] = Common.GetHtmlString(cells[5].Value, ">", "<");
                    drow["ID"] = Guid.NewGuid().ToString();
                    drow["GetTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    sourceDt.Rows.Add(drow);
                    // dt receives a copy of the same values, so both tables hold the row under the
                    // same generated ID.
                    dt.Rows.Add(drow.ItemArray);
                }
                }
            }
            // Always returns an empty string; results are delivered only through the two tables.
            return "";
        }

        public string Publish(string siteId, string loginUrl, string userName, string passWord)
        {
            // Publishing is not available for this site.
            throw new NotSupportedException();
        }

        public string Refresh(string LoginUrl, string userName, string passWord)
        {
            // VerifyLogin reports failure only when its error message appears in the response, so
            // any other page counts as a successful login.
            string result = VerifyLogin(LoginUrl, userName, passWord);
            if (result != "成功") return "登录失败";
            string url = "http://www.xmrc.com.cn/net/enterprise/RecruitS.aspx";
            string htmlstr = httphelper.GetDataFromUrl(url);
            // The page's view state must be echoed back in every postback below.
            string __VIEWSTATE = Common.GetHtmlString(htmlstr, "id=\"__VIEWSTATE\" value=\"", "\"");
            string pattern = @"'javascript:Update\(""[\s\S]*?""\)'";
            Regex reg = new Regex(pattern, RegexOptions.IgnoreCase);
            MatchCollection updateLinks = reg.Matches(htmlstr);
            string _ID = "";
            List<string> IDlist = new List<string>();
            for (int i = 0; i < updateLinks.Count; i++)
            {
                // Strips the link wrapper, leaving the posting ID that is passed as Data1.
                string id = updateLinks[i].Value.Replace("'javascript:Update(\"", "").Replace("\")'", "");
                _ID += "&_ID=" + id;
                // Grid row controls are numbered from 02 and zero-padded, e.g. i = 0 gives ctl02
                // and i = 9 gives ctl11; the field marks that row's checkbox as on for the posting
                // being updated.
                string rowNo = (i + 2).ToString();
                rowNo = rowNo.Length < 2 ? "0" + rowNo : rowNo;
                string args = "__EVENTTARGET=DoFlag&__EVENTARGUMENT=&__VIEWSTATE=" + HttpUtility.UrlEncode(__VIEWSTATE, Encoding.GetEncoding("GB2312")) + "&Status=&QueryField=job_name_cn&QueryChoice=Like&KeyWord=&Sort=release_time&AscDesc=Desc&PageSize=30&Data1=" + id + "&Data2=&Action=Update&pager_input=1&DataGrid1_ctl" + rowNo + "__xmrcnet=on&pager1_input=1&ISValidateCode=1&ValidateCode=" + HttpUtility.UrlEncode("请输入验证码", Encoding.GetEncoding("GB2312"));
                // The response is not inspected, so the method returns the success text whenever
                // login passed.
                httphelper.PostDataToUrl(args, "http://www.xmrc.com.cn/net/enterprise/RecruitS.aspx");
            }
            return "刷新成功";
        }

        public string VerifyLogin(string siteUrl, string userName, string passWord)
        {
            string htmlstr = httphelper.GetDataFromUrl(siteUrl);
            // The login form's view state is read from a fresh GET and posted back with the
            // credentials to the same URL.
            string viewState = Common.GetHtmlString(htmlstr, "id=\"__VIEWSTATE\" value=\"", "\"");
            string arg = "__EVENTTARGET&__EVENTARGUMENT=&__VIEWSTATE={0}&Username={1}&Password={2}&ButtonLogin=" + HttpUtility.UrlEncode("登录", Encoding.GetEncoding("GB2312"));
            string loginHtml = httphelper.PostDataToUrl(string.Format(arg, HttpUtility.UrlEncode(viewState, Encoding.GetEncoding("GB2312")), HttpUtility.UrlEncode(userName, Encoding.GetEncoding("GB2312")), HttpUtility.UrlEncode(passWord, Encoding.GetEncoding("GB2312"))), siteUrl);
            if (loginHtml.Contains("输入的用户名或密码错了！")) return "失败";
            return "成功";
        }
	}
}

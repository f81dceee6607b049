/*
 * Collects job seekers' summaries from a regional recruitment site's resume search and offers a
 * company login; publishing and refreshing are not supported. Extract posts a fixed search and
 * takes the results table from the page. It turns each new row into a DataRow appended both to
 * sourceDt, which acts as the duplicate filter across calls, and to dt. VerifyLogin uses the
 * class-level helper, whereas Extract creates its own.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using MELVITIA.Housing.Core.Methods;

namespace MELVITIA.Housing.Core.Recruitment
{
    public class RC597_Operation : IRecruitmentOperation
    {
        HttpHelper httphelper = new HttpHelper();

        public string Extract(string siteUrl, string userName, string passWord, DataTable sourceDt, DataTable dt)
        {
            // This local helper hides the field, so the search is not sent with the helper that
            // VerifyLogin used.
            HttpHelper httphelper = new HttpHelper();
            // The region values are GB2312-encoded and every search field is fixed, so each call
            // sends the same query.
            string postStr = "Key=&SearchSort=2&Sex=2&Industry=0&slt_workplacearea=" + System.Web.HttpUtility.UrlEncode("福建-", Encoding.GetEncoding("GB2312")) + "&slt_workplacecity=" + System.Web.HttpUtility.UrlEncode("福建-厦门市区", Encoding.GetEncoding("GB2312")) + "&actSear=1&x_suozaidi1=" + System.Web.HttpUtility.UrlEncode("地区不限", Encoding.GetEncoding("GB2312"));
            string htmlText = httphelper.PostDataToUrl(postStr, "http://www.597.com/company/Com_Search_AdvanceSearchq.shtml");

            string regexString = "<table.*?>[\\s\\S]*?<\\/table>";
            Regex regex = new Regex(regexString, RegexOptions.IgnoreCase);
            MatchCollection matches = regex.Matches(htmlText);
            // The results are taken to be the third table on the page; with two or fewer tables
            // nothing is extracted, and an empty string is still returned.
            if (matches.Count > 2)
            {
                htmlText = matches[2].Value;


                regexString = "<tr.*?>[\\s\\S]*?<\\/tr>";
                regex = new Regex(regexString, RegexOptions.IgnoreCase);
                matches = regex.Matches(htmlText);
                foreach (Match match in matches)
                {
                    // Rows without a "../" link are skipped, and the rest are turned into absolute
                    // URLs.
                    string gwUrl = Common.GetHtmlString(match.Value, "href=\"../", "\"");
                    if (gwUrl == "")
                        continue;
                    gwUrl = "http://www.597.com/" + gwUrl;
                    if (string.IsNullOrEmpty(gwUrl))
                        continue;
                    // Url is the duplicate key: single quotes are doubled for the Select filter
                    // expression, and the lookup and the add run under one lock on sourceDt.
                    lock (sourceDt)
                    {
                        if (sourceDt.Select("Url='" + gwUrl.Replace("'", "''") + "'").Length > 0)
                            continue;

                    regexString = "<td.*?>[\\s\\S]*?<\\/td>";
                    regex = new Regex(regexString, RegexOptions.IgnoreCase);
                    MatchCollection cells = regex.Matches(match.Value);
                    // Cells are read by position, so at least ten are required. Cell 1 gives sex
                    // (text after '>' up to '&') and age (after '&nbsp;' up to '<', with "岁"
                    // removed). Cell 2 gives education, cell 5 the present post and cell 7
                    // experience.
                    if (cells.Count < 10)
                        continue;
                    string PerName = "";
                    string Sex = Common.GetHtmlString(cells[1].Value, ">", "&");
                    string Age = Common.GetHtmlString(cells[1].Value, "&nbsp;", "<").Replace("岁", "");

                    // Pay is always stored as "0" and PerName as empty, since neither is read from
                    // the row.
                    string xzSR = "0";
                    string XL = Common.GetHtmlString(cells[2].Value, ">", "<");
                    string jygz = Common.GetHtmlString(cells[7].Value, ">", "<");

                    DataRow dr = sourceDt.NewRow();
                    dr["Url"] = gwUrl;
                    dr["Sex"] = Sex;
                    int ageNum = 0;
                    // An age that fails to parse is stored as 0.
                    int.TryParse(Age, out ageNum);
                    dr["Age"] = ageNum;
                    dr["Pay"] = xzSR;
                    dr["Edu"] = XL;
                    dr["Exp"] = jygz;
                    dr["PerName"] = PerName;
                    dr["PresentPost"] = Common.GetHtmlString(cells[5].Value, ">", "<");
                    dr["ID"] = Guid.NewGuid().ToString();
                    dr["GetTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    sourceDt.Rows.Add(dr);
                    // The same values are copied into dt by position, so dt needs the same column
                    // order as sourceDt.
                    dt.Rows.Add(dr.ItemArray);
                    }
                }
            }

            return "";
        }

        public string Publish(string siteId, string loginUrl, string userName, string passWord)
        {
            throw new NotSupportedException();
        }

        public string Refresh(string LoginUrl, string userName, string passWord)
        {
            throw new NotSupportedException();
        }

        public string VerifyLogin(string loginUrl, string userName, string passWord)
        {
            // Username and password are GB2312-encoded, and the image-button coordinates are fixed
            // values sent with the form. Success depends only on the response containing "登录成功".
            string postStr = "username={0}&password={1}&usertype=company&imageField.x=58&imageField.y=17";
            string ret = httphelper.PostDataToUrl(string.Format(postStr, System.Web.HttpUtility.UrlEncode(userName, System.Text.Encoding.GetEncoding("GB2312")), System.Web.HttpUtility.UrlEncode(passWord, System.Text.Encoding.GetEncoding("GB2312"))), loginUrl);
            if (ret.Contains("登录成功"))
                return "成功";
            else
                return "失败";
        }
    }
}

using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// XMRC_Operation through HousingMaster's job commands, against stubs/web/sites/xmrc.py.
    /// </summary>
    [Collection("web")]
    public class XmrcTests
    {
        private const string Type = "MELVITIA.Housing.Core.Recruitment.XMRC_Operation";
        private const string LoginUrl = "http://www.xmrc.com.cn/net/enterprise/Login.aspx";
        private readonly WebStandIn web;

        public XmrcTests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string url, string user, string password)
        {
            // Argument order is command, type, url, user, password.
            return HousingMaster.Program.Run(new[] { command, Type, url, user, password });
        }

        /// <summary>
        /// The stand-in's refresh time of a posting.
        /// </summary>
        private string Refreshed(string id)
        {
            string state = new WebClient().DownloadString(web.Url + "/_state/xmrc");
            // Depends on the state listing id, title and refreshed in that order, separated by '":
            // "'. If no posting matches, Groups[1].Value is "".
            return Regex.Match(state, "\"id\": \"" + id + "\", \"title\": \"[^\"]*\", \"refreshed\": \"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void ExtractKeepsTheSalesOrAnyPostsOfTheKeywordSearch()
        {
            string rows = Run("job-extract", "http://www.xmrc.com.cn", "hr", "secret");
            // Rows are tab-separated in the order URL, sex, age, pay, education, experience, name,
            // post. The name field is empty here, and each expected string ends with a tab so it
            // matches whole fields.
            Assert.Contains("http://www.xmrc.com.cn/net/resume/Resume.aspx?TalentID=9001\t男\t28\t0\t本科\t4年\t\t销售代表\t", rows);
            Assert.Contains("?TalentID=9002\t女\t26\t0\t大专\t2年\t\t不限\t", rows);
            // Talent 9003 is left out. By the test name, only sales posts or posts open to any
            // position are kept.
            Assert.DoesNotContain("?TalentID=9003", rows);
        }

        [Fact]
        public void VerifyLoginAnswersRightAndWrongPasswords()
        {
            Assert.Equal("成功", Run("job-verify", LoginUrl, "hr", "secret"));
            Assert.Equal("失败", Run("job-verify", LoginUrl, "hr", "wrong"));
        }

        [Fact]
        public void RefreshUpdatesTheAccountsPostings()
        {
            // 3001 and 3002 should get new times after hr's refresh. 3101's time should stay the
            // same.
            string first = Refreshed("3001"), second = Refreshed("3002"), other = Refreshed("3101");
            Assert.Equal("刷新成功", Run("job-refresh", LoginUrl, "hr", "secret"));
            Assert.NotEqual(first, Refreshed("3001"));
            Assert.NotEqual(second, Refreshed("3002"));
            Assert.Equal(other, Refreshed("3101"));
        }

        [Fact]
        public void RefreshWithAWrongPasswordFailsAtTheLogin()
        {
            // With the wrong password the command stops at login and returns the login failure
            // text.
            Assert.Equal("登录失败", Run("job-refresh", LoginUrl, "boss", "wrong"));
        }
    }
}

using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// XGZRC_Operation through HousingMaster's job commands, against stubs/web/sites/xgzrc.py.
    /// </summary>
    [Collection("web")]
    public class XgzrcTests
    {
        private const string Type = "MELVITIA.Housing.Core.Recruitment.XGZRC_Operation";
        private const string LoginUrl = "http://www.xgzrc.com/Default.aspx";
        private readonly WebStandIn web;

        public XgzrcTests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string url, string user, string password)
        {
            return HousingMaster.Program.Run(new[] { command, Type, url, user, password });
        }

        /// <summary>
        /// The stand-in's refresh time of a posting.
        /// </summary>
        private string Refreshed(string id)
        {
            // The state is fetched as plain text and is not parsed. The regex below depends on its
            // exact formatting.
            string state = new WebClient().DownloadString(web.Url + "/_state/xgzrc");
            // Matches the keys id, title, refreshed in exactly that order, each separated by '":
            // "'. If no posting has this id, the match fails and Groups[1].Value is "", so the
            // test compares empty strings.
            return Regex.Match(state, "\"id\": \"" + id + "\", \"title\": \"[^\"]*\", \"refreshed\": \"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void ExtractKeepsSalesAnyOrEmptyPosts()
        {
            string rows = Run("job-extract", "http://www.xgzrc.com", "hr", "secret");
            // The output begins with the success line, and the collected rows follow it.
            Assert.StartsWith("采集成功", rows);
            Assert.Contains("http://www.xgzrc.com/Person/ResumeView.aspx?id=7001\t女\t25\t0\t大专\t2年\t林小燕\t房产销售\t", rows);
            Assert.Contains("?id=7002\t男\t30\t0\t本科\t5年\t黄伟\t不限\t", rows);
            // A posting with an empty post and no experience is still kept. This is the "or empty"
            // case of the test name. Posting 7004 is filtered out.
            Assert.Contains("?id=7003\t女\t22\t0\t中专\t\t王芳\t\t", rows);
            Assert.DoesNotContain("?id=7004", rows);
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
            // 2001 and 2002 are expected to change after hr refreshes. 2101 is expected to keep
            // its time, which shows that the refresh touches only this account's postings.
            string first = Refreshed("2001"), second = Refreshed("2002"), other = Refreshed("2101");
            Assert.Equal("刷新成功", Run("job-refresh", LoginUrl, "hr", "secret"));
            Assert.NotEqual(first, Refreshed("2001"));
            Assert.NotEqual(second, Refreshed("2002"));
            Assert.Equal(other, Refreshed("2101"));
        }

        [Fact]
        public void RefreshWithAWrongPasswordFailsAtTheLogin()
        {
            // A wrong password stops the refresh at the login step, and the login failure text is
            // returned.
            Assert.Equal("登录失败", Run("job-refresh", LoginUrl, "boss", "wrong"));
        }
    }
}

/*
 * Runs RC597_Operation's job-extract and job-verify commands through HousingMaster.Program.Run. It
 * also calls Extract directly with two DataTables to check that a resume already collected is not
 * collected again. Every command takes the same five arguments in the order command, type, url,
 * user, password. The WebStandIn fixture is requested by the constructor and nothing else.
 */
using System.Data;
using MELVITIA.Housing.Core.Recruitment;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// RC597_Operation through HousingMaster's job commands, against stubs/web/sites/rc597.py.
    /// </summary>
    [Collection("web")]
    public class Rc597Tests
    {
        /// <summary>
        /// The full type name is passed as the second argument of every command.
        /// </summary>
        private const string Type = "MELVITIA.Housing.Core.Recruitment.RC597_Operation";
        private const string LoginUrl = "http://www.597.com/company/login.shtml";

        public Rc597Tests(WebStandIn web)
        {
        }

        /// <summary>
        /// Returns whatever string Program.Run produces. Each test compares that output with the
        /// site's answer text or with expected rows.
        /// </summary>
        private static string Run(string command, string url, string user, string password)
        {
            return HousingMaster.Program.Run(new[] { command, Type, url, user, password });
        }

        [Fact]
        public void ExtractGivesTheRowsOfTheSearchedCity()
        {
            // Each row is tab-separated in the column order of the source table below: URL, sex,
            // age, pay, education, experience, name, post. Every expected string ends with a tab,
            // so it matches only whole leading fields, never a longer value. The name field is
            // empty for this site.
            string rows = Run("job-extract", "http://www.597.com", "hr", "secret");
            Assert.Contains("http://www.597.com/person/resume_5001.shtml\t男\t26\t0\t本科\t3年\t\t销售经理\t", rows);
            Assert.Contains("http://www.597.com/person/resume_5002.shtml\t女\t23\t0\t大专\t1年\t\t行政文员\t", rows);
            // resume_5003 must not appear at all. By the test name, it belongs to a city other
            // than the searched one.
            Assert.DoesNotContain("resume_5003", rows);
        }

        [Fact]
        public void VerifyLoginAnswersRightAndWrongPasswords()
        {
            Assert.Equal("成功", Run("job-verify", LoginUrl, "hr", "secret"));
            Assert.Equal("失败", Run("job-verify", LoginUrl, "hr", "wrong"));
        }

        [Fact]
        public void AResumeAlreadyInTheSourceTableIsNotAddedAgain()
        {
            // source holds the resumes already collected, and Extract adds to it. dt is a Clone of
            // source, with the same columns and no rows, and it receives the rows that are new on
            // each call.
            DataTable source = new DataTable();
            foreach (string column in new[] { "Url", "Sex", "Age", "Pay", "Edu", "Exp", "PerName", "PresentPost", "ID", "GetTime" })
                source.Columns.Add(column);
            DataTable dt = source.Clone();
            RC597_Operation op = new RC597_Operation();
            op.Extract("http://www.597.com", "", "", source, dt);
            int collected = source.Rows.Count;
            // Only dt is cleared, so the second Extract still sees every URL the first call put
            // into source. Passing means source did not grow and no row was added to dt.
            dt.Clear();
            op.Extract("http://www.597.com", "", "", source, dt);
            Assert.True(collected > 0);
            Assert.Equal(collected, source.Rows.Count);
            Assert.Empty(dt.Rows);
        }
    }
}

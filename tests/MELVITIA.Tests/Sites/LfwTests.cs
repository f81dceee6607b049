/*
 * Runs _LFW_Operation through HousingMaster.Program.Run, handing it a temporary copy of the sample
 * listings file. The publish test counts the agent's stored listings through web.Listings before
 * publishing and skips that many afterwards, so records left by earlier tests are ignored. The
 * refresh test uses its own account, refresher, whose refreshes run out on the third call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// _LFW_Operation (猎房网) through HousingMaster, against stubs/web/sites/letfind.py.
    /// </summary>
    [Collection("web")]
    public class LfwTests
    {
        private readonly WebStandIn web;

        public LfwTests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string user, string password, string listings = null)
        {
            // The listings path stays null for commands that take no file, such as verify and
            // refresh, but it still goes in as the fifth argument.
            return HousingMaster.Program.Run(new[] { command, "_LFW_Operation", user, password, listings });
        }

        /// <summary>
        /// HousingMaster/listings.xml with absolute picture paths and the given (from, to) change.
        /// </summary>
        private string Listings(string from = "<ID>", string to = "<ID>")
        {
            string xml = File.ReadAllText(Path.Combine(web.Root, "HousingMaster", "listings.xml"));
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml.Replace("<PicUrl>", "<PicUrl>" + Path.Combine(web.Root, "HousingMaster") + "/").Replace(from, to));
            return file;
        }

        [Fact]
        public void VerifyAnswersSuccessOrTheSitesError()
        {
            Assert.Equal("成功", Run("verify", "agent", "secret"));
            Assert.Equal("失败，账号或密码错误", Run("verify", "agent", "wrong"));
        }

        [Fact]
        public void PublishSignsOnAndStoresBothListingsWithTheirPicture()
        {
            int before = web.Listings("letfind", "agent").Count;
            string result = Run("publish", "agent", "secret", Listings());
            Assert.Contains("莲前西路精装三房 南北通透，发布结果：【发布成功】", result);
            Assert.Contains("湖滨南路两房出租 拎包入住，发布结果：【发布成功】", result);
            // Skip(before) keeps only the records this publish added, in post order: the sale
            // first, then the rent.
            List<dynamic> added = web.Listings("letfind", "agent").Skip(before).ToList();
            Assert.Equal(new[] { "3", "莲花新城", "260" }, new string[] { added[0]["fields"]["type"], added[0]["fields"]["Build"], added[0]["fields"]["Price"] });
            Assert.Equal(new[] { "1", "湖滨一里", "2500" }, new string[] { added[1]["fields"]["type"], added[1]["fields"]["Build"], added[1]["fields"]["Price"] });
            Assert.All(added, l => Assert.Single(l["pictures"]));
        }

        [Fact]
        public void RefreshMarksEachListingRefreshedUntilTheDaysRefreshesAreUsed()
        {
            Run("publish", "refresher", "secret", Listings());
            Assert.Equal("刷新成功", Run("refresh", "refresher", "secret"));
            Assert.All(web.Listings("letfind", "refresher"), l => Assert.NotNull(l["refreshed"]));
            Assert.Equal("刷新成功", Run("refresh", "refresher", "secret"));
            // Two refreshes succeed for this account; the third gets the site's limit message.
            Assert.Equal("失败，刷新条数已满", Run("refresh", "refresher", "secret"));
        }

        [Fact]
        public void ThePhoneCheckAnswersFromTheListingPage()
        {
            // The phone command takes a listing page URL instead of an account: the rent page
            // answers as an agent's phone, the sale page as not one.
            Assert.Equal("中介电话", HousingMaster.Program.Run(new[] { "phone", "_LFW_Operation", "http://xmrent.letfind.com.cn/fy/300001.html" }));
            Assert.Equal("非中介电话", HousingMaster.Program.Run(new[] { "phone", "_LFW_Operation", "http://xmsale.letfind.com.cn/fy/300002.html" }));
        }

        [Fact]
        public void AListingWithoutTitleGetsTheSitesAlert()
        {
            // The sale's title is emptied, so its result line begins directly with the comma
            // before the site's alert.
            string result = Run("publish", "agent", "secret", Listings("<Title>莲前西路精装三房 南北通透</Title>", "<Title></Title>"));
            Assert.Contains("，发布结果：【发布失败,请填写房源标题！】", result);
        }
    }
}

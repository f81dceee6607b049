/*
 * Drives XM_XFW_Operation (厦房网) through HousingMaster.Program.Run for verify, publish, refresh and
 * the phone check. Listings come from SampleListings.Read with a per-test title mark. They are
 * passed as a temp XML file and then found again by title in the "xfw596" module's state. Two
 * accounts are used: "agent" covers normal behaviour, and "busy" gets the site's refusals for
 * refreshing too often and for exceeding the daily posting limit.
 */
using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// XM_XFW_Operation (厦房网) through HousingMaster, against stubs/web/sites/xfw596.py.
    /// </summary>
    [Collection("web")]
    public class XmXfwTests
    {
        /// <summary>
        /// A short type name, unlike the full namespace-qualified names used by the recruitment
        /// tests.
        /// </summary>
        private const string Type = "XM_XFW_Operation";
        private readonly WebStandIn web;

        public XmXfwTests(WebStandIn web)
        {
            this.web = web;
        }

        /// <summary>
        /// A non-null list is serialized to a temp file by SampleListings.Write. A null list leaves
        /// the last argument null.
        /// </summary>
        private static string Run(string command, string user, string password, List<HouseResInfo> list = null)
        {
            return HousingMaster.Program.Run(new[] { command, Type, user, password, list == null ? null : SampleListings.Write(list) });
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Run("verify", "agent", "secret"));
            // The site's error text is returned as it stands, including its trailing '#'.
            Assert.Equal("用户名或密码错误#", Run("verify", "agent", "wrong"));
        }

        [Fact]
        public void PublishStoresBothListings()
        {
            // The mark "xp" is appended to every title, so Find picks out these listings among
            // those published by other tests on the shared fixture.
            List<HouseResInfo> list = SampleListings.Read(web, "xp");
            string result = Run("publish", "agent", "secret", list);
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", result);
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", result);
            Dictionary<string, object> sale = SampleListings.Find(web, "xfw596", list[0].Title);
            Dictionary<string, object> rent = SampleListings.Find(web, "xfw596", list[1].Title);
            // The sale and the rental each store a different I_InfoType code.
            Assert.Equal("394", SampleListings.Field(sale, "I_InfoType"));
            Assert.Equal("395", SampleListings.Field(rent, "I_InfoType"));
            // 3室2厅 and 2室1厅 by the config's 房型 codes
            Assert.Equal("415", SampleListings.Field(sale, "I_HouseSort"));
            Assert.Equal("413", SampleListings.Field(rent, "I_HouseSort"));
        }

        [Fact]
        public void RefreshMarksTheListingsRefreshed()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "xr");
            Run("publish", "agent", "secret", list);
            // Refresh is run after a publish, so both marked listings exist and their "refreshed"
            // value can be checked.
            Assert.Equal("成功", Run("refresh", "agent", "secret"));
            Assert.All(list, l => Assert.NotEqual("", SampleListings.Find(web, "xfw596", l.Title)["refreshed"]));
        }

        [Fact]
        public void ASecondRefreshWithinTwentyMinutesIsRefused()
        {
            // The "busy" account: a first refresh succeeds, and an immediate second one is refused
            // as too frequent.
            Assert.Equal("成功", Run("refresh", "busy", "busy123"));
            Assert.StartsWith("失败，更新太频繁了", Run("refresh", "busy", "busy123"));
        }

        [Fact]
        public void AListingPastTheDailyLimitIsReportedAndNotStored()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "xd");
            // Under the "busy" account, only the first listing fits the daily limit. The second is
            // reported as full, and Find returns null because it was never stored.
            string result = Run("publish", "busy", "busy123", list);
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", result);
            Assert.Contains(list[1].Title + "，发布结果：【发布失败，发贴数已满】", result);
            Assert.Null(SampleListings.Find(web, "xfw596", list[1].Title));
        }

        [Fact]
        public void ThePhoneCheckAnswersFromTheListingPage()
        {
            // The phone check takes only the type and a listing URL, with no account. It answers
            // whether that page's phone belongs to an agency.
            Assert.Equal("中介电话", HousingMaster.Program.Run(new[] { "phone", Type, "http://www.596.com/HouseInfo.asp?ID=400001" }));
            Assert.Equal("非中介电话", HousingMaster.Program.Run(new[] { "phone", Type, "http://www.596.com/HouseInfo.asp?ID=400002" }));
        }
    }
}

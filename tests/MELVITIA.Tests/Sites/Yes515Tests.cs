/*
 * Exercises _YES515_Operation through HousingMaster.Program.Run for verify, publish and refresh.
 * Publish writes listings to a temp file with SampleListings.Write and passes it to the program.
 * Each test marks titles with its own text, so SampleListings.Find can pick out that test's
 * listings in the "yes515" module's state despite the shared fixture. Refusals are checked from
 * the output text alone. Stored fields, pictures and the refreshed value are read from the state.
 */
using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    using Program = HousingMaster.Program;

    /// <summary>
    /// _YES515_Operation through HousingMaster against the YES515 stand-in (stubs/web/sites/yes515.py).
    /// </summary>
    [Collection("web")]
    public class Yes515Tests
    {
        private readonly WebStandIn web;

        public Yes515Tests(WebStandIn web)
        {
            this.web = web;
        }

        /// <summary>
        /// Always publishes under agent/secret and returns the program's output text.
        /// </summary>
        private string Publish(List<HouseResInfo> list)
        {
            return Program.Run(new[] { "publish", "_YES515_Operation", "agent", "secret", SampleListings.Write(list) });
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Program.Run(new[] { "verify", "_YES515_Operation", "agent", "secret" }));
            Assert.Equal("用户名密码有误", Program.Run(new[] { "verify", "_YES515_Operation", "agent", "wrong" }));
        }

        [Fact]
        public void APasswordWithFormCharactersLogsIn()
        {
            // The password contains &, + and %, which all have a special meaning in form encoding.
            // Login succeeds only if each is sent as its literal character.
            Assert.Equal("成功", Program.Run(new[] { "verify", "_YES515_Operation", "member", "a&b+c%d" }));
        }

        [Fact]
        public void ListingsTheSiteRefusesAreReportedFailedAndNotRecorded()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "yes-refused");
            // Every title is emptied so the site refuses each listing. This test runs through
            // ListingsFile.Run instead of the local Publish.
            list.ForEach(h => h.Title = "");
            string output = ListingsFile.Run("publish", "_YES515_Operation", list);
            Assert.Contains("，发布结果：【发布失败】", output);
            Assert.DoesNotContain("发布成功", output);
            // The "[已发布]" marker must not appear either, so nothing refused is recorded as
            // published.
            Assert.DoesNotContain("[已发布]", output);
        }

        [Fact]
        public void PublishStoresBothListingsWithTheirPictures()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "yes-publish");
            string result = Publish(list);
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", result);
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", result);
            Dictionary<string, object> sale = SampleListings.Find(web, "yes515", list[0].Title);
            Dictionary<string, object> rent = SampleListings.Find(web, "yes515", list[1].Title);
            // Sale fields sit under "esf." names and rental fields under "zufang." names. The zone
            // is 101.
            Assert.Equal("260", SampleListings.Field(sale, "esf.myPrice"));
            Assert.Equal("101", SampleListings.Field(sale, "esf.zoneId"));
            Assert.Equal("2500", SampleListings.Field(rent, "zufang.price"));
            Assert.Equal("多层", SampleListings.Field(rent, "zufang.lei"));
            // pictures comes back as an object[] with exactly one entry per listing.
            Assert.Single((object[])sale["pictures"]);
            Assert.Single((object[])rent["pictures"]);
        }

        [Fact]
        public void AListingWhosePictureIsMissingIsPublishedWithoutIt()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "yes-nopic");
            // Appending ".missing" points the rental's only picture at a file that doesn't exist.
            // GetRange(1, 1) publishes the rental alone, and it must succeed with an empty
            // pictures array.
            list[1].HousePic[0].PicUrl += ".missing";
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", Publish(list.GetRange(1, 1)));
            Assert.Empty((object[])SampleListings.Find(web, "yes515", list[1].Title)["pictures"]);
        }

        [Fact]
        public void RefreshVisitsEveryListPage()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "yes-refresh");
            // The publish adds the listings, so refresh has entries to mark. Both marked titles
            // must then carry a non-null "refreshed".
            Publish(list);
            Assert.Equal("刷新成功", Program.Run(new[] { "refresh", "_YES515_Operation", "agent", "secret" }));
            Assert.NotNull(SampleListings.Find(web, "yes515", list[0].Title)["refreshed"]);
            Assert.NotNull(SampleListings.Find(web, "yes515", list[1].Title)["refreshed"]);
        }
    }
}

using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    using Program = HousingMaster.Program;

    /// <summary>
    /// _AJK_Operation through HousingMaster against the 安居客 stand-in (stubs/web/sites/anjuke.py).
    /// </summary>
    [Collection("web")]
    public class AjkTests
    {
        private readonly WebStandIn web;

        public AjkTests(WebStandIn web)
        {
            this.web = web;
        }

        private List<HouseResInfo> Publish(string mark, string user)
        {
            List<HouseResInfo> list = SampleListings.Read(web, mark);
            // Write saves the listings and returns the file argument that Run reads; Run's result
            // text is checked for each title followed by the success text.
            string result = Program.Run(new[] { "publish", "_AJK_Operation", user, "secret", SampleListings.Write(list) });
            Assert.Contains(list[0].Title + "，发布成功", result);
            Assert.Contains(list[1].Title + "，发布成功", result);
            return list;
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            // Only the right password verifies; a wrong one gives the failure text, not an
            // exception.
            Assert.Equal("成功", Program.Run(new[] { "verify", "_AJK_Operation", "agent", "secret" }));
            Assert.Equal("失败", Program.Run(new[] { "verify", "_AJK_Operation", "agent", "wrong" }));
        }

        [Fact]
        public void PublishStoresBothListingsWithTheirPictures()
        {
            List<HouseResInfo> list = Publish("ajk-publish", "agent");
            Dictionary<string, object> sale = SampleListings.Find(web, "anjuke", list[0].Title);
            Dictionary<string, object> rent = SampleListings.Find(web, "anjuke", list[1].Title);
            Assert.Equal("sale", sale["kind"]);
            Assert.Equal("260", SampleListings.Field(sale, "txtProPrice"));
            Assert.Equal("1002", SampleListings.Field(rent, "hidCommunityID"));
            Assert.Single((object[])sale["pictures"]);
            Assert.Single((object[])rent["pictures"]);
        }

        [Fact]
        public void SyncEditsTheListingAndDeleteHidesIt()
        {
            List<HouseResInfo> list = Publish("ajk-sync", "agent");
            Dictionary<string, object> rent = SampleListings.Find(web, "anjuke", list[1].Title);
            // Sync and delete need the site's own id and URL, copied from the stored listing; the
            // price change to 2600 must then show up in txtProPrice.
            list[1].WebPublishID = (string)rent["id"];
            list[1].PublishUrl = (string)rent["url"];
            list[1].Price = "2600";
            Assert.Contains("发布成功", Program.Run(new[] { "sync", "_AJK_Operation", "agent", "secret", SampleListings.Write(list.GetRange(1, 1)) }));
            Assert.Equal("2600", SampleListings.Field(SampleListings.Find(web, "anjuke", list[1].Title), "txtProPrice"));

            // Only the rent listing is deleted, and the sale listing must stay on the site.
            Assert.Equal("删除成功", Program.Run(new[] { "delete", "_AJK_Operation", "agent", "secret", SampleListings.Write(list.GetRange(1, 1)) }));
            Assert.Null(SampleListings.Find(web, "anjuke", list[1].Title));
            Assert.NotNull(SampleListings.Find(web, "anjuke", list[0].Title));
        }

        [Fact]
        public void DeletingAListingTheSiteNoLongerHoldsFails()
        {
            List<HouseResInfo> list = Publish("ajk-delete", "agent").GetRange(0, 1);
            list[0].PublishUrl = (string)SampleListings.Find(web, "anjuke", list[0].Title)["url"];
            string file = SampleListings.Write(list);
            // The same file is deleted twice: the second time the site no longer holds the
            // listing, so Run reports failure.
            Assert.Equal("删除成功", Program.Run(new[] { "delete", "_AJK_Operation", "agent", "secret", file }));
            Assert.Equal("删除失败", Program.Run(new[] { "delete", "_AJK_Operation", "agent", "secret", file }));
        }

        [Fact]
        public void PublishReportsARefusedKindAndTheSitesMessages()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "ajk-refused");
            // The unsupported suite type is refused with Run's own message, while the unknown
            // community ID makes the site answer with its own message, which Run quotes in
            // brackets; the busy account then hits the site's limit.
            list[0].SuiteType = "商铺";
            list[1].AJKVillageID = "9999";
            string result = Program.Run(new[] { "publish", "_AJK_Operation", "agent", "secret", SampleListings.Write(list) });
            Assert.Contains(list[0].Title + "，发布失败：【不支持的房源类型", result);
            Assert.Contains(list[1].Title + "，发布失败【请从列表中选择小区】", result);
            Assert.Contains("已达上限", Program.Run(new[] { "publish", "_AJK_Operation", "busy", "secret", SampleListings.Write(list) }));
        }

        [Fact]
        public void ThePhoneCheckReadsTheTelephoneBox()
        {
            // The phone command takes only a listing URL and classes its phone as agency or not.
            Assert.Equal("中介电话", Program.Run(new[] { "phone", "_AJK_Operation", "http://xm.haozu.com/rent/200001/" }));
            Assert.Equal("非中介电话", Program.Run(new[] { "phone", "_AJK_Operation", "http://xm.haozu.com/rent/200002/" }));
        }

        [Fact]
        public void EstateSearchListsTheCommunitiesOfTheKeyword()
        {
            // Each community is reported as its ID, a tab and its name; a community that does not
            // match the keyword is left out.
            string villages = Program.Run(new[] { "estate", "_AJK_Operation", "莲花" });
            Assert.Contains("1001\t莲花新城", villages);
            Assert.Contains("1003\t莲花五村", villages);
            Assert.DoesNotContain("湖滨一里", villages);
        }
    }
}

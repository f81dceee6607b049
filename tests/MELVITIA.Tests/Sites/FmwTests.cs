using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    using Program = HousingMaster.Program;

    /// <summary>
    /// _FMW_Operation through HousingMaster against the 房33 stand-in (stubs/web/sites/fmw.py).
    /// </summary>
    [Collection("web")]
    public class FmwTests
    {
        private readonly WebStandIn web;

        public FmwTests(WebStandIn web)
        {
            this.web = web;
        }

        private List<HouseResInfo> Publish(string mark)
        {
            List<HouseResInfo> list = SampleListings.Read(web, mark);
            string result = Program.Run(new[] { "publish", "_FMW_Operation", "agent", "secret", SampleListings.Write(list) });
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", result);
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", result);
            return list;
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Program.Run(new[] { "verify", "_FMW_Operation", "agent", "secret" }));
            // The failure text ends with #, as the site class returns it.
            Assert.Equal("用户名或密码错误#", Program.Run(new[] { "verify", "_FMW_Operation", "agent", "wrong" }));
        }

        [Fact]
        public void PublishStoresBothListingsWithTheirPictures()
        {
            List<HouseResInfo> list = Publish("fmw-publish");
            Dictionary<string, object> sale = SampleListings.Find(web, "fmw", list[0].Title);
            Dictionary<string, object> rent = SampleListings.Find(web, "fmw", list[1].Title);
            // The sale is posted with type id 4 and the rent with 1.
            Assert.Equal("4", sale["typeId"]);
            Assert.Equal("1", rent["typeId"]);
            Assert.Equal("11", SampleListings.Field(sale, "ddlSec"));
            Assert.Equal("空调", SampleListings.Field(rent, "ctl11"));
            // The sale's first picture is stored with its watermark flag set, while the rent has
            // exactly one picture.
            Assert.Equal(true, ((Dictionary<string, object>)((object[])sale["pictures"])[0])["watermark"]);
            Assert.Single((object[])rent["pictures"]);
        }

        [Fact]
        public void RefreshMarksTheListingsAndDeleteRemovesThem()
        {
            List<HouseResInfo> list = Publish("fmw-refresh");
            Assert.Equal("刷新成功", Program.Run(new[] { "refresh", "_FMW_Operation", "agent", "secret" }));
            foreach (HouseResInfo res in list)
            {
                Dictionary<string, object> item = SampleListings.Find(web, "fmw", res.Title);
                Assert.NotNull(item["refreshed"]);
                res.WebPublishID = (string)item["id"];
            }
            // A delete with nothing to report returns an empty string.
            Assert.Equal("", Program.Run(new[] { "delete", "_FMW_Operation", "agent", "secret", SampleListings.Write(list) }));
            Assert.Null(SampleListings.Find(web, "fmw", list[0].Title));
            Assert.Null(SampleListings.Find(web, "fmw", list[1].Title));
        }

        [Fact]
        public void AListingWithoutAValidityPeriodIsPublishedWithTheOthers()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "fmw-period");
            // An empty validity period must not stop the post; the stored txtPeriod shows 15 was
            // sent in its place.
            list[0].EffectiveDay = "";
            string result = Program.Run(new[] { "publish", "_FMW_Operation", "agent", "secret", SampleListings.Write(list) });
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", result);
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", result);
            Assert.Equal("15", SampleListings.Field(SampleListings.Find(web, "fmw", list[0].Title), "txtPeriod"));
        }

        [Fact]
        public void PublishReportsTheSitesRefusal()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "fmw-refused");
            list[0].AreaAddress = "同安区";
            string result = Program.Run(new[] { "publish", "_FMW_Operation", "agent", "secret", SampleListings.Write(list.GetRange(0, 1)) });
            Assert.Contains(list[0].Title + "，发布结果：【发布失败】", result);
            Assert.Null(SampleListings.Find(web, "fmw", list[0].Title));
        }
    }
}

/*
 * Runs the _99F_Operation site class through HousingMaster's verify, publish and delete commands
 * and checks the printed text against the fang99 module's stored records. Each test reads the
 * sample listings under its own mark, and SampleListings.Find locates stored records by title.
 * Only the rent listing is accepted: the sale is refused with its own message and never stored.
 */
using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// _99F_Operation (99房) through HousingMaster, against stubs/web/sites/fang99.py.
    /// </summary>
    [Collection("web")]
    public class Fang99Tests
    {
        private const string Type = "_99F_Operation";
        private readonly WebStandIn web;

        public Fang99Tests(WebStandIn web)
        {
            this.web = web;
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", Type, "agent", "secret" }));
            // Only the start of the failure text is fixed here.
            Assert.StartsWith("用户名或密码错误", HousingMaster.Program.Run(new[] { "verify", Type, "agent", "wrong" }));
        }

        [Fact]
        public void PublishStoresTheRentListingWithItsPictureAndRefusesTheSale()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "fp");
            string printed = ListingsFile.Run("publish", Type, list);
            Assert.Contains(list[0].Title + ":发布失败，99房不支持发布出售房源", printed);
            Assert.Contains(list[1].Title + ":发布成功", printed);
            Assert.Null(SampleListings.Find(web, "fang99", list[0].Title));
            Dictionary<string, object> rent = SampleListings.Find(web, "fang99", list[1].Title);
            // The site id appears with an i prefix both as the reported id and inside the rent
            // URL.
            Assert.Contains(string.Format("[已发布] 1002 99F i{0} http://www.99fang.com/rent/i{0}/", rent["id"]), printed);
            Assert.Equal("2500", rent["rent_fee"]);
            Assert.Single((object[])rent["pictures"]);
        }

        [Fact]
        public void DeleteRemovesThePublishedListing()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "fd");
            ListingsFile.Run("publish", Type, list);
            list[0].WebPublishID = "";
            list[1].WebPublishID = "i" + SampleListings.Find(web, "fang99", list[1].Title)["id"];
            // the sale was never published here, and the site refuses its delete
            Assert.Equal(list[0].Title + ":删除失败，房源不存在&", ListingsFile.Run("delete", Type, list).Trim());
            Assert.Null(SampleListings.Find(web, "fang99", list[1].Title));
        }

        [Fact]
        public void APhoneTheMobileCheckRefusesFailsThePublish()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "fm");
            // A landline number, which the site's mobile check refuses; the listing's line then
            // shows an empty id and the site root as URL, followed by the failure.
            list[1].UserInfo.Phone = "05925551234";
            // the listing's line names its result
            Assert.Contains(string.Format("[已发布] 1002 99F  http://www.99fang.com {0}:发布失败", list[1].Title), ListingsFile.Run("publish", Type, list));
            Assert.Null(SampleListings.Find(web, "fang99", list[1].Title));
        }
    }
}

using System.Collections.Generic;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// _99F_Operation (99房) through HousingMaster, against stubs/web/sites/fang99.py.
    /// </summary>
    [Collection("web")]
    public class Fang99Tests
    {
        private readonly WebStandIn web;

        public Fang99Tests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string password, string listings = null)
        {
            return StandInListings.Printed(new[] { command, "_99F_Operation", "agent", password, listings });
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Run("verify", "secret"));
            Assert.StartsWith("用户名或密码错误", Run("verify", "wrong"));
        }

        [Fact]
        public void PublishStoresTheRentListingWithItsPictureAndRefusesTheSale()
        {
            string result = Run("publish", "secret", StandInListings.File(web, "fp"));
            Assert.Contains("fp 莲前西路精装三房 南北通透:发布失败，99房不支持发布出售房源", result);
            Assert.Contains("fp 湖滨南路两房出租 拎包入住:发布成功", result);
            Dictionary<string, object> stored = Assert.Single(StandInListings.Stored(web, "fang99", "title", "fp "));
            Assert.Equal("2500", stored["rent_fee"]);
            Assert.Single((object[])stored["pictures"]);
            Assert.Contains(string.Format("[已发布] 1002 99F i{0} http://www.99fang.com/rent/i{0}/", stored["id"]), result);
        }

        [Fact]
        public void DeleteRemovesThePublishedListing()
        {
            Run("publish", "secret", StandInListings.File(web, "fd"));
            string id = (string)Assert.Single(StandInListings.Stored(web, "fang99", "title", "fd "))["id"];
            string listings = StandInListings.File(web, "fd", "<ID>1001</ID>", "<ID>1001</ID><WebPublishID />",
                "<ID>1002</ID>", "<ID>1002</ID><WebPublishID>i" + id + "</WebPublishID>");
            Assert.Equal("", Run("delete", "secret", listings));
            Assert.Empty(StandInListings.Stored(web, "fang99", "title", "fd "));
        }

        [Fact]
        public void APhoneTheMobileCheckRefusesFailsThePublish()
        {
            string result = Run("publish", "secret", StandInListings.File(web, "fm", "<Phone>13900001111</Phone>", "<Phone>05925551234</Phone>"));
            Assert.Contains("fm 湖滨南路两房出租 拎包入住:发布失败", result);
            Assert.Empty(StandInListings.Stored(web, "fang99", "title", "fm "));
        }
    }
}

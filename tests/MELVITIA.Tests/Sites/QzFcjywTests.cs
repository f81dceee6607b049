using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// QZ_FCJYW_Operation (泉州房产交易网) through HousingMaster, against stubs/web/sites/qzpp.py.
    /// </summary>
    [Collection("web")]
    public class QzFcjywTests
    {
        private readonly WebStandIn web;

        public QzFcjywTests(WebStandIn web)
        {
            this.web = web;
        }

        private string Run(string command, string user, string password)
        {
            return HousingMaster.Program.Run(new[] { command, "QZ_FCJYW_Operation", user, password, Path.Combine(web.Root, "HousingMaster", "listings.xml") });
        }

        [Fact]
        public void VerifyAnswersSuccessOrTheSitesAlert()
        {
            Assert.Equal("成功", Run("verify", "agent", "secret"));
            Assert.Equal("用户名或密码错误！", Run("verify", "agent", "wrong"));
        }

        [Fact]
        public void PublishStoresTheSaleAndTheRentWithTheirRooms()
        {
            int before = web.Listings("qzpp", "agent").Count;
            string result = Run("publish", "agent", "secret");
            // The whole output is compared: one CRLF-ended line per listing, in file order.
            Assert.Equal("【莲前西路精装三房 南北通透】发布成功\r\n【湖滨南路两房出租 拎包入住】发布成功\r\n", result);
            List<dynamic> added = web.Listings("qzpp", "agent").Skip(before).ToList();
            // The sale is stored as kind cs with price unit 万元, the rent as cz with 元/月, each with
            // its room layout.
            Assert.Equal(new[] { "cs", "三房二厅", "万元" }, new string[] { added[0]["kind"], added[0]["hx"], added[0]["pricetype"] });
            Assert.Equal(new[] { "cz", "二房一厅", "元/月" }, new string[] { added[1]["kind"], added[1]["hx"], added[1]["pricetype"] });
        }

        [Fact]
        public void RefreshTopsEveryListingOfTheAccount()
        {
            Run("publish", "agent", "secret");
            Assert.Equal("刷新成功", Run("refresh", "agent", "secret"));
            Assert.All(web.Listings("qzpp", "agent"), l => Assert.NotNull(l["refreshed"]));
        }

        [Fact]
        public void RefreshStopsAtTheDaysLimit()
        {
            Run("publish", "trial", "secret");
            Assert.Equal("刷新条数已满", Run("refresh", "trial", "secret"));
            // The refused refresh leaves every listing of the account without a refresh time.
            Assert.All(web.Listings("qzpp", "trial"), l => Assert.Null(l["refreshed"]));
        }
    }
}

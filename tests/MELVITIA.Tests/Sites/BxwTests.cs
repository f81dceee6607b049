using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// 百姓网 (_BXW_Operation) through HousingMaster against stubs/web/sites/baixing.py.
    /// </summary>
    [Collection("web")]
    public class BxwTests
    {
        private readonly WebStandIn web;

        public BxwTests(WebStandIn web)
        {
            this.web = web;
            // The class keeps its session application-wide once logged in.
            ExtractApplication.Instance._BxwHttpHelper = null;
        }

        private Dictionary<string, object> Stored(HouseResInfo h)
        {
            // Looks the listing up by its posted "title" field, so it relies on titles differing
            // between tests; null when the site stored nothing with that title.
            return ListingsFile.Stored(web, "baixing", "title", h.Title);
        }

        private static object Picture(Dictionary<string, object> listing)
        {
            // The name of the first picture stored with the listing; indexing throws when the
            // listing has no pictures, which fails the test.
            return ((Dictionary<string, object>)((object[])listing["pictures"])[0])["name"];
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", "_BXW_Operation", "agent", "secret" }));
            Assert.Equal("登录失败，密码错误#", HousingMaster.Program.Run(new[] { "verify", "_BXW_Operation", "agent", "wrong" }));
        }

        [Fact]
        public void APasswordWithFormCharactersLogsIn()
        {
            // The password holds &, + and %, which must reach the site properly encoded as form
            // data for this login to succeed.
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", "_BXW_Operation", "member", "a&b+c%d" }));
        }

        [Fact]
        public void PublishStoresBothListingsWithTheirFieldsAndPictures()
        {
            List<HouseResInfo> list = ListingsFile.Read(web);
            string output = ListingsFile.Run("publish", "_BXW_Operation", list);
            Assert.Contains(list[0].Title + "，发布结果：【发布成功】", output);
            Assert.Contains(list[1].Title + "，发布结果：【发布成功】", output);
            Dictionary<string, object> sale = Stored(list[0]), rent = Stored(list[1]);
            Assert.Contains(string.Format("[已发布] 1001 BX {0} {1}", sale["id"], sale["url"]), output);
            Assert.Contains(string.Format("[已发布] 1002 BX {0} {1}", rent["id"], rent["url"]), output);
            Assert.Equal("ershoufang", sale["category"]);
            Assert.Equal("120平米", ListingsFile.Field(sale, "面积"));
            Assert.Equal("m7290", ListingsFile.Field(sale, "地区_area2"));
            Assert.Equal("m7301", ListingsFile.Field(sale, "地区_area3"));
            Assert.Equal("1.jpg", Picture(sale));
            Assert.Equal("zhengzu", rent["category"]);
            Assert.Equal("2500", ListingsFile.Field(rent, "价格"));
            Assert.Equal("3/7", ListingsFile.Field(rent, "楼层"));
            Assert.Equal("2.jpg", Picture(rent));
        }

        [Fact]
        public void AShopForRentIsPostedWithRentAndPriceUnit()
        {
            // Only the rent listing is taken; making it a shop moves it to another category, whose
            // rent and price unit are posted in fields of their own.
            List<HouseResInfo> list = ListingsFile.Read(web).GetRange(1, 1);
            list[0].SuiteType = "商铺";
            Assert.Contains("【发布成功】", ListingsFile.Run("publish", "_BXW_Operation", list));
            Dictionary<string, object> shop = Stored(list[0]);
            Assert.Equal("jingyingzhuanrang", shop["category"]);
            Assert.Equal("2500元", ListingsFile.Field(shop, "租金"));
            Assert.Equal("元/月", ListingsFile.Field(shop, "价格单位"));
        }

        [Fact]
        public void ARepeatedListingGetsTheSitesMessage()
        {
            List<HouseResInfo> list = ListingsFile.Read(web).GetRange(0, 1);
            // BuildingArea is given in its stored form and the same listing is posted twice: the
            // first post stores it, and the second must come back with the site's duplicate-post
            // message inside the result brackets.
            list[0].BuildingArea = "120平米";
            ListingsFile.Run("publish", "_BXW_Operation", list);
            Assert.Equal("120平米", ListingsFile.Field(Stored(list[0]), "面积"));
            Assert.Contains("【发布失败，只能添加有效信息 ( BA10803 ，您发重复帖了。感谢您对百姓网的支持。】",
                ListingsFile.Run("publish", "_BXW_Operation", list));
        }
    }
}

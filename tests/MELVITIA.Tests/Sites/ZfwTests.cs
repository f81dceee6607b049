/*
 * Drives 置房网 (_ZFW_Operation) through HousingMaster.Program.Run for verify, publish and refresh.
 * It uses ListingsFile to read, run and look up listings, and finds stored entries by description
 * rather than by title. Results here use ASCII "," and ":" (",发布结果:【…】"), where the other sites
 * use full-width punctuation. Further tests cover the site's duplicate alert, the check for a
 * missing picture, an empty build year and villa listings.
 */
using System.Collections.Generic;
using MELVITIA.HM.Contract.Publish;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// 置房网 (_ZFW_Operation) through HousingMaster against stubs/web/sites/zfw.py.
    /// </summary>
    [Collection("web")]
    public class ZfwTests
    {
        private readonly WebStandIn web;

        public ZfwTests(WebStandIn web)
        {
            this.web = web;
        }

        private Dictionary<string, object> Stored(HouseResInfo h)
        {
            // Finds the stored entry whose 房源描述 field equals the listing's Memo. The result is
            // null when nothing was stored.
            return ListingsFile.Stored(web, "zfw", "房源描述", h.Memo);
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", "_ZFW_Operation", "agent", "secret" }));
            Assert.Equal("失败", HousingMaster.Program.Run(new[] { "verify", "_ZFW_Operation", "agent", "wrong" }));
        }

        [Fact]
        public void PublishStoresBothListingsWithTheirFieldsAndPictures()
        {
            List<HouseResInfo> list = ListingsFile.Read(web);
            string output = ListingsFile.Run("publish", "_ZFW_Operation", list);
            // Each listing's ID followed by ZFW is reported with the [已发布] marker.
            Assert.Contains("[已发布] 1001 ZFW", output);
            Assert.Contains("[已发布] 1002 ZFW", output);
            Assert.Contains(list[0].Title + ",发布结果:【发布成功】", output);
            Assert.Contains(list[1].Title + ",发布结果:【发布成功】", output);
            Dictionary<string, object> sale = Stored(list[0]), rent = Stored(list[1]);
            // Sales and rentals go to different tables, zj_sale and zj_lend. Each table has its
            // own field names, such as 价格 for the sale price and 租金 for the rent.
            Assert.Equal("zj_sale", sale["table"]);
            Assert.Equal(list[0].Title, ListingsFile.Field(sale, "房源标题"));
            Assert.Equal("260", ListingsFile.Field(sale, "价格"));
            Assert.Equal("350203", ListingsFile.Field(sale, "行政区"));
            Assert.Equal("3", ListingsFile.Field(sale, "装修程度"));
            Assert.Equal("1.jpg", ((Dictionary<string, object>)sale["picture"])["name"]);
            Assert.Equal("zj_lend", rent["table"]);
            Assert.Equal("2500", ListingsFile.Field(rent, "租金"));
            // A checkbox field is keyed as 配套设施$2 and stores "on" when it is set.
            Assert.Equal("on", ListingsFile.Field(rent, "配套设施$2"));
            Assert.Equal("2.jpg", ((Dictionary<string, object>)rent["picture"])["name"]);
        }

        [Fact]
        public void RefreshMarksThePublishedListingsRefreshed()
        {
            List<HouseResInfo> list = ListingsFile.Read(web);
            ListingsFile.Run("publish", "_ZFW_Operation", list);
            // "refreshed" is null straight after publishing. Only the refresh command sets it.
            Assert.Null(Stored(list[0])["refreshed"]);
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "refresh", "_ZFW_Operation", "agent", "secret" }));
            Assert.NotNull(Stored(list[0])["refreshed"]);
            Assert.NotNull(Stored(list[1])["refreshed"]);
        }

        [Fact]
        public void ARepeatedListingGetsTheSitesAlert()
        {
            // The rental alone is published twice. The second run returns the site's alert text
            // inside the failure result.
            List<HouseResInfo> list = ListingsFile.Read(web).GetRange(1, 1);
            ListingsFile.Run("publish", "_ZFW_Operation", list);
            Assert.Contains("发布结果:【发布失败该房源已发布，请不要重复添加！】", ListingsFile.Run("publish", "_ZFW_Operation", list));
        }

        [Fact]
        public void AListingWithoutAPictureIsRefusedBeforePosting()
        {
            // The sale's picture list is cleared. The operation refuses the listing before
            // posting, so nothing is stored under its description.
            List<HouseResInfo> list = ListingsFile.Read(web).GetRange(0, 1);
            list[0].HousePic.Clear();
            Assert.Contains("【发布失败，置房网必须加入图片】", ListingsFile.Run("publish", "_ZFW_Operation", list));
            Assert.Null(Stored(list[0]));
        }

        [Fact]
        public void ASaleWithoutABuildYearIsPublishedWithTheOthers()
        {
            List<HouseResInfo> list = ListingsFile.Read(web);
            // With an empty BuildingTime the sale is still published. Its 建筑年代 is sent as 不详.
            list[0].BuildingTime = "";
            string output = ListingsFile.Run("publish", "_ZFW_Operation", list);
            Assert.Contains(list[0].Title + ",发布结果:【发布成功】", output);
            Assert.Contains(list[1].Title + ",发布结果:【发布成功】", output);
            Assert.Equal("不详", ListingsFile.Field(Stored(list[0]), "建筑年代"));
        }

        [Fact]
        public void AVillaIsPostedAsVillaWithItsUsableArea()
        {
            List<HouseResInfo> list = ListingsFile.Read(web);
            // Both listings become villas, and only the sale gets a UsableArea of 110. Both are
            // stored with 用途 2, and the sale's 实际面积 is 110.
            list.ForEach(h => h.SuiteType = "别墅");
            list[0].UsableArea = "110";
            ListingsFile.Run("publish", "_ZFW_Operation", list);
            Assert.Equal("2", ListingsFile.Field(Stored(list[0]), "用途"));
            Assert.Equal("110", ListingsFile.Field(Stored(list[0]), "实际面积"));
            Assert.Equal("2", ListingsFile.Field(Stored(list[1]), "用途"));
        }
    }
}

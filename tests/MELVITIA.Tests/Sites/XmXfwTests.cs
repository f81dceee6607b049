using System.Collections.Generic;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// XM_XFW_Operation (厦房网) through HousingMaster, against stubs/web/sites/xfw596.py.
    /// </summary>
    [Collection("web")]
    public class XmXfwTests
    {
        private readonly WebStandIn web;

        public XmXfwTests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string user, string password, string listings = null)
        {
            return StandInListings.Printed(new[] { command, "XM_XFW_Operation", user, password, listings });
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Run("verify", "agent", "secret"));
            Assert.Equal("用户名或密码错误#", Run("verify", "agent", "wrong"));
        }

        [Fact]
        public void PublishStoresBothListings()
        {
            string result = Run("publish", "agent", "secret", StandInListings.File(web, "xp"));
            Assert.Contains("xp 莲前西路精装三房 南北通透，发布结果：【发布成功】", result);
            Assert.Contains("xp 湖滨南路两房出租 拎包入住，发布结果：【发布成功】", result);
            List<Dictionary<string, object>> stored = StandInListings.Stored(web, "xfw596", "I_Title", "xp ");
            Assert.Equal(new[] { "394", "395" }, stored.ConvertAll(l => (string)l["I_InfoType"]).ToArray());
            // 3室2厅 and 2室1厅 by the config's 房型 codes
            Assert.Equal(new[] { "415", "413" }, stored.ConvertAll(l => (string)l["I_HouseSort"]).ToArray());
        }

        [Fact]
        public void RefreshMarksTheListingsRefreshed()
        {
            Run("publish", "agent", "secret", StandInListings.File(web, "xr"));
            Assert.Equal("成功", Run("refresh", "agent", "secret"));
            Assert.All(StandInListings.Stored(web, "xfw596", "I_Title", "xr "), l => Assert.NotEqual("", l["refreshed"]));
        }

        [Fact]
        public void ASecondRefreshWithinTwentyMinutesIsRefused()
        {
            Assert.Equal("成功", Run("refresh", "busy", "busy123"));
            Assert.StartsWith("失败，更新太频繁了", Run("refresh", "busy", "busy123"));
        }

        [Fact]
        public void AListingPastTheDailyLimitIsReportedAndNotStored()
        {
            string result = Run("publish", "busy", "busy123", StandInListings.File(web, "xd"));
            Assert.Contains("xd 莲前西路精装三房 南北通透，发布结果：【发布成功】", result);
            Assert.Contains("xd 湖滨南路两房出租 拎包入住，发布结果：【发布失败，发贴数已满】", result);
            Assert.Single(StandInListings.Stored(web, "xfw596", "I_Title", "xd "));
        }

        [Fact]
        public void ThePhoneCheckAnswersFromTheListingPage()
        {
            Assert.Equal("中介电话", HousingMaster.Program.Run(new[] { "phone", "XM_XFW_Operation", "http://www.596.com/HouseInfo.asp?ID=400001" }));
            Assert.Equal("非中介电话", HousingMaster.Program.Run(new[] { "phone", "XM_XFW_Operation", "http://www.596.com/HouseInfo.asp?ID=400002" }));
        }
    }
}

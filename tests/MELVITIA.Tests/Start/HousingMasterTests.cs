/*
 * Checks HousingMaster's start against the shared "web" collection fixture. Before each test, the
 * constructor sets SiteConfigDataSouce to null. One test then reads the site table and looks up
 * site properties by code; the other calls Program.Run's phone command on two listing URLs.
 */
using MELVITIA.Housing.Core;
using Xunit;

namespace MELVITIA.Tests.Start
{
    using Common = MELVITIA.Housing.Core.Methods.Common;

    /// <summary>
    /// HousingMaster's start: its config names the configuration service; the site table and the
    /// phone check come from the stand-in.
    /// </summary>
    [Collection("web")]
    public class HousingMasterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this reset runs before every test; the web
        /// parameter is not used here and is taken so the collection fixture is started first.
        /// </summary>
        public HousingMasterTests(WebStandIn web)
        {
            ExtractApplication.Instance.SiteConfigDataSouce = null;
        }

        [Fact]
        public void TheSiteTableComesFromTheConfigurationService()
        {
            Assert.True(ExtractApplication.Instance.SiteConfigDataSouce.Rows.Count >= 10);
            Assert.Equal("1", ExtractApplication.Instance.CityId);
            Assert.Equal("百姓网", Common.GetSiteProperties("BX").SiteName);
            Assert.Equal("xm", Common.GetSiteProperties("LFW").CityStr);
            // An unknown site code is expected to give null, not to throw.
            Assert.Null(Common.GetSiteProperties("NONE"));
        }

        [Fact]
        public void ThePhoneCheckAnswersFromTheListingPage()
        {
            // The two URLs differ only in the listing path, and each must give its own fixed
            // answer.
            Assert.Equal("中介电话", HousingMaster.Program.Run(new[] { "phone", "_BXW_Operation", "http://xm.baixing.com/zhengzu/a100001.html" }));
            Assert.Equal("非中介电话", HousingMaster.Program.Run(new[] { "phone", "_BXW_Operation", "http://xm.baixing.com/ershoufang/a100002.html" }));
        }
    }
}

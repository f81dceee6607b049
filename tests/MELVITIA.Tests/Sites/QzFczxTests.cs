/*
 * Runs QZ_FCZX_Operation through HousingMaster and checks the qzfangchan module's stored listings
 * by title. Publish reports each listing by its ID with an empty site id and the account's sale or
 * rent list page as URL. When a post comes back as a page instead of a success, the site class
 * hands that page to ExtractApplication's CustomPublish. The last test subscribes there and
 * unsubscribes in finally, since the handler would otherwise stay on the shared instance for later
 * tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// QZ_FCZX_Operation (泉州房产在线) through HousingMaster, against stubs/web/sites/qzfangchan.py.
    /// </summary>
    [Collection("web")]
    public class QzFczxTests
    {
        private const string Type = "QZ_FCZX_Operation";
        private readonly WebStandIn web;

        public QzFczxTests(WebStandIn web)
        {
            this.web = web;
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", Type, "agent", "secret" }));
            Assert.Equal("失败", HousingMaster.Program.Run(new[] { "verify", Type, "agent", "wrong" }));
        }

        [Fact]
        public void PublishStoresBothListingsAndReportsTheirListPages()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "qp");
            string printed = ListingsFile.Run("publish", Type, list);
            Assert.Contains("[" + list[0].Title + "]发布成功", printed);
            Assert.Contains("[" + list[1].Title + "]发布成功", printed);
            Assert.Contains("[已发布] 1001 QZ_FCZX  http://www.qzfangchan.com/MySells.aspx", printed);
            Assert.Contains("[已发布] 1002 QZ_FCZX  http://www.qzfangchan.com/MyRents.aspx", printed);
            Dictionary<string, object> sale = SampleListings.Find(web, "qzfangchan", list[0].Title);
            Assert.Equal("出售", sale["kind"]);
            Assert.Equal("三房", SampleListings.Field(sale, "rbhuxing"));
            Assert.Equal("出租", SampleListings.Find(web, "qzfangchan", list[1].Title)["kind"]);
        }

        [Fact]
        public void RefreshMarksTheListingsRefreshed()
        {
            List<HouseResInfo> list = SampleListings.Read(web, "qr");
            ListingsFile.Run("publish", Type, list);
            Assert.Equal("刷新成功", HousingMaster.Program.Run(new[] { "refresh", Type, "agent", "secret" }));
            Assert.All(list, l => Assert.NotNull(SampleListings.Find(web, "qzfangchan", l.Title)["refreshed"]));
        }

        [Fact]
        public void APageTheSiteSendsBackGoesToTheCustomPublisherAndItsTipIsReported()
        {
            string page = null, submit = null;
            // The handler gets the page as a file path, the cookies and the submit button's name;
            // it reads the page as GB2312 and returns it unchanged, so the site class reports the
            // tip it contains.
            ExtractApplication.UserCustomPublishHandler handler = (url, cookies, submitName) =>
            {
                page = File.ReadAllText(url, Encoding.GetEncoding("GB2312"));
                submit = submitName + " " + cookies["qzfc"].Name;
                return page;
            };
            List<HouseResInfo> list = SampleListings.Read(web, "qc");
            list[1].Price = "";
            ExtractApplication.Instance.CustomPublish += handler;
            try
            {
                Assert.Contains("[" + list[1].Title + "]发布失败：请填写标题和价格", ListingsFile.Run("publish", Type, list));
            }
            finally
            {
                ExtractApplication.Instance.CustomPublish -= handler;
            }
            // The page the handler got is the rent form, and the submit went through btnOK with
            // the qzfc cookie present.
            Assert.Contains("action=\"http://www.qzfangchan.com/AddRent.aspx\"", page);
            Assert.Contains("1==1", page);
            Assert.Equal("btnOK qzfc", submit);
            Assert.Null(SampleListings.Find(web, "qzfangchan", list[1].Title));
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Text;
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
        private readonly WebStandIn web;

        public QzFczxTests(WebStandIn web)
        {
            this.web = web;
        }

        private static string Run(string command, string password, string listings = null)
        {
            return StandInListings.Printed(new[] { command, "QZ_FCZX_Operation", "agent", password, listings });
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", Run("verify", "secret"));
            Assert.Equal("失败", Run("verify", "wrong"));
        }

        [Fact]
        public void PublishStoresBothListings()
        {
            string result = Run("publish", "secret", StandInListings.File(web, "qp"));
            Assert.Contains("[qp 莲前西路精装三房 南北通透]发布成功", result);
            Assert.Contains("[qp 湖滨南路两房出租 拎包入住]发布成功", result);
            Assert.Contains("[已发布] 1001 QZ_FCZX  http://www.qzfangchan.com/MySells.aspx", result);
            Assert.Contains("[已发布] 1002 QZ_FCZX  http://www.qzfangchan.com/MyRents.aspx", result);
            var stored = StandInListings.Stored(web, "qzfangchan", "title", "qp ");
            Assert.Equal(new[] { "出售", "出租" }, stored.ConvertAll(l => (string)l["kind"]).ToArray());
            Assert.Equal("三房", ((Dictionary<string, object>)stored[0]["fields"])["rbhuxing"]);
        }

        [Fact]
        public void RefreshMarksTheListingsRefreshed()
        {
            Run("publish", "secret", StandInListings.File(web, "qr"));
            Assert.Equal("刷新成功", Run("refresh", "secret"));
            var stored = StandInListings.Stored(web, "qzfangchan", "title", "qr ");
            Assert.Equal(2, stored.Count);
            Assert.All(stored, l => Assert.NotNull(l["refreshed"]));
        }

        [Fact]
        public void APageTheSiteSendsBackGoesToTheCustomPublisherAndItsTipIsReported()
        {
            string page = null, submit = null;
            ExtractApplication.UserCustomPublishHandler handler = (url, cookies, submitName) =>
            {
                page = File.ReadAllText(url, Encoding.GetEncoding("GB2312"));
                submit = submitName + " " + cookies["qzfc"].Name;
                return page;
            };
            ExtractApplication.Instance.CustomPublish += handler;
            try
            {
                string result = Run("publish", "secret", StandInListings.File(web, "qc", "<Price>2500</Price>", "<Price></Price>"));
                Assert.Contains("[qc 湖滨南路两房出租 拎包入住]发布失败：请填写标题和价格", result);
            }
            finally
            {
                ExtractApplication.Instance.CustomPublish -= handler;
            }
            Assert.Contains("action=\"http://www.qzfangchan.com/AddRent.aspx\"", page);
            Assert.Contains("1==1", page);
            Assert.Equal("btnOK qzfc", submit);
            Assert.Empty(StandInListings.Stored(web, "qzfangchan", "title", "qc 湖滨"));
        }
    }
}

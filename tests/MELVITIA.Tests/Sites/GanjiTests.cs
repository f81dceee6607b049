/*
 * Calls the 赶集网 site classes directly through IHouseOperation, sharing FiveEightTests.Events as
 * the event sink and as the reader of the ganji module's stored listings. The VIP class is checked
 * for login, for publish and for the site's refusal of a member who is not VIP. The plain
 * _GJW_Operation class is used only for the member login, with a null event sink.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    using Common = MELVITIA.Housing.Core.Methods.Common;

    /// <summary>
    /// 赶集网 VIP (_GJWVIP_Operation) against stubs/web/sites/ganji.py: the member login and the
    /// VIP publish in xm.ganji.com/vip/.
    /// </summary>
    [Collection("web")]
    public class GanjiTests
    {
        private readonly WebStandIn web;
        private readonly IHouseOperation op = Common.GetHouseType("_GJWVIP_Operation");
        private readonly FiveEightTests.Events events;

        public GanjiTests(WebStandIn web)
        {
            this.web = web;
            events = new FiveEightTests.Events(web, "ganji");
        }

        [Fact]
        public void LoginAnswersRightAndWrongPasswords()
        {
            Assert.Equal("成功", op.VerifyLogin("agent", "secret", events));
            Assert.Equal("失败", op.VerifyLogin("agent", "wrong", events));
        }

        [Fact]
        public void TheMemberLoginGoesOverHttps()
        {
            // the site sends a plain-http login on to https
            Assert.Equal("成功", Common.GetHouseType("_GJW_Operation").VerifyLogin("member", "member123", null));
        }

        [Fact]
        public void PublishStoresBothListingsAndReportsThem()
        {
            List<HouseResInfo> list = FiveEightTests.Events.Listings(web);
            string result = op.PublishHouseRes("agent", "secret", list, events);
            Assert.Equal(2, Regex.Matches(result, "【发布成功】").Count);
            PublishSiteInfo sale = events.Published["1001"];
            // The sale URL is the fang5 path followed by the site id and x.htm.
            Assert.Equal("http://xm.ganji.com/fang5/" + sale.WebPublishID + "x.htm", sale.PublishedUrl);
            Assert.Contains("\"title\": \"" + list[0].Title + "\"", events.Listing(sale.WebPublishID));
            // The rent listing, ID 1002, is stored under category fang1.
            Assert.Contains("\"category\": \"fang1\"", events.Listing(events.Published["1002"].WebPublishID));
        }

        [Fact]
        public void TheSiteRefusesAMemberWhoIsNotVip()
        {
            string result = op.PublishHouseRes("member", "member123", FiveEightTests.Events.Listings(web), events);
            Assert.Contains("【发布失败您还不是VIP会员，不能使用VIP发布】", result);
            // A refused publish records nothing through InsertPublishSucceed.
            Assert.Empty(events.Published);
        }
    }
}

using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using MELVITIA.HM.Contract.Publish;
using MELVITIA.Housing.Core.Interface;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    using Common = MELVITIA.Housing.Core.Methods.Common;

    /// <summary>
    /// 58同城 VIP (_58TCVIP_Operation) against stubs/web/sites/fivetwo8.py: the login at
    /// https://passport.58.com with its captcha, and publish, refresh, sync and delete in vip.58.com.
    /// </summary>
    [Collection("web")]
    public class FiveEightTests
    {
        private readonly WebStandIn web;
        /// <summary>
        /// Resolved by the same type name HousingMaster takes on its command line.
        /// </summary>
        private readonly IHouseOperation op = Common.GetHouseType("_58TCVIP_Operation");
        private readonly Events events;

        public FiveEightTests(WebStandIn web)
        {
            this.web = web;
            events = new Events(web, "fivetwo8");
        }

        [Fact]
        public void PublishStoresBothListingsAndReportsThem()
        {
            List<HouseResInfo> list = Events.Listings(web);
            string result = op.PublishHouseRes("agent", "secret", list, events);
            // Counting the success marks shows both listings succeeded, whatever order they appear
            // in.
            Assert.Equal(2, Regex.Matches(result, "【发布成功】").Count);
            PublishSiteInfo sale = events.Published["1001"];
            // The URL is built from the id the site returned: the ershoufang path, then the id
            // followed by x.shtml.
            Assert.Equal("http://xm.58.com/ershoufang/" + sale.WebPublishID + "x.shtml", sale.PublishedUrl);
            Assert.Contains("\"Title\": \"" + list[0].Title + "\"", events.Listing(sale.WebPublishID));
            // The rent listing, ID 1002, is stored under the zufang category.
            Assert.Contains("\"cate\": \"zufang\"", events.Listing(events.Published["1002"].WebPublishID));
        }

        [Fact]
        public void RefreshUpdatesTheListingsRefreshTimes()
        {
            List<HouseResInfo> list = Publish();
            // Before the refresh, the stored listing has a null refresh time, so the later check
            // proves the refresh changed it.
            Assert.Contains("\"refreshed\": null", events.Listing(list[0].WebPublishID));
            Assert.Equal("刷新成功", op.RefreshHouseRes("agent", "secret", events));
            foreach (HouseResInfo hri in list)
                Assert.DoesNotContain("\"refreshed\": null", events.Listing(hri.WebPublishID));
        }

        [Fact]
        public void SyncPostsTheChangedListingUnderItsId()
        {
            HouseResInfo rent = Publish()[1];
            rent.Price = "2600";
            Assert.Equal("同步成功", op.SyncHouseRes("agent", "secret", rent, events));
            // Sync posts under the listing's existing site id, so the record under that same id
            // now holds the new price.
            Assert.Contains("\"MinPrice\": \"2600\"", events.Listing(rent.WebPublishID));
        }

        [Fact]
        public void DeleteRemovesTheListingsByTheirIds()
        {
            List<HouseResInfo> list = Publish();
            Assert.Equal("删除成功", op.DeleteHouseRes("agent", "secret", list));
            Assert.Null(events.Listing(list[0].WebPublishID));
            Assert.Null(events.Listing(list[1].WebPublishID));
        }

        [Fact]
        public void DeletePassesOverAListingNeverPublishedThere()
        {
            List<HouseResInfo> list = Publish();
            // Without a PublishUrl the listing counts as never published there, so delete leaves
            // its stored record in place.
            list[1].PublishUrl = null;
            Assert.Equal("删除成功", op.DeleteHouseRes("agent", "secret", list));
            Assert.Null(events.Listing(list[0].WebPublishID));
            Assert.NotNull(events.Listing(list[1].WebPublishID));
        }

        [Fact]
        public void AfterAWrongPasswordTheLoginPostsTheCaptcha()
        {
            // The wrong password makes the site ask for a captcha on the next login, which must
            // post the code that ShowCheckCode supplies exactly once.
            Assert.Equal("失败：密码错误", op.VerifyLogin("agent", "wrong", events));
            Assert.Equal("VIP用户", op.VerifyLogin("agent", "secret", events));
            Assert.Equal(1, events.CheckCodes);
        }

        [Fact]
        public void AMemberWhoIsNotVipIsRefused()
        {
            Assert.Equal("失败，不是VIP用户", op.VerifyLogin("member", "member123", events));
        }

        [Fact]
        public void TheSitesReasonIsReportedWhenAPostFails()
        {
            List<HouseResInfo> list = Events.Listings(web);
            // An empty phone makes the site refuse the post, and its reason appears inside the
            // result brackets.
            list[0].UserInfo.Phone = "";
            Assert.Contains("【发布失败请填写联系电话】", op.PublishHouseRes("agent", "secret", list, events));
        }

        /// <summary>
        /// Publishes the two sample listings and keeps each one's site id and URL on it.
        /// </summary>
        private List<HouseResInfo> Publish()
        {
            List<HouseResInfo> list = Events.Listings(web);
            op.PublishHouseRes("agent", "secret", list, events);
            foreach (HouseResInfo hri in list)
            {
                // Published is keyed by listing ID; a listing whose post failed has no entry, and
                // the indexer throws.
                hri.WebPublishID = events.Published[hri.ID].WebPublishID;
                hri.PublishUrl = events.Published[hri.ID].PublishedUrl;
            }
            return list;
        }

        /// <summary>
        /// The events a site class reports to: keeps the published listings, and answers a
        /// captcha with the code the stand-in drew (from its state).
        /// </summary>
        public class Events : IHouseResEvent
        {
            private readonly WebStandIn web;
            private readonly string module;

            public Events(WebStandIn web, string module)
            {
                this.web = web;
                this.module = module;
                Published = new Dictionary<string, PublishSiteInfo>();
            }

            /// <summary>
            /// Filled only through InsertPublishSucceed; a listing reported twice keeps the latest
            /// info.
            /// </summary>
            public Dictionary<string, PublishSiteInfo> Published { get; private set; }

            /// <summary>
            /// Counts ShowCheckCode calls, that is, how many captchas the site class asked to have
            /// read.
            /// </summary>
            public int CheckCodes { get; private set; }

            /// <summary>
            /// The sample listings of HousingMaster/listings.xml.
            /// </summary>
            public static List<HouseResInfo> Listings(WebStandIn web)
            {
                // Deserialises the sample file directly, without the tag that ListingsFile.Read
                // appends to each listing.
                using (FileStream fs = File.OpenRead(Path.Combine(web.Root, "HousingMaster", "listings.xml")))
                    return (List<HouseResInfo>)new XmlSerializer(typeof(List<HouseResInfo>)).Deserialize(fs);
            }

            public string State()
            {
                WebClient wc = new WebClient();
                wc.Encoding = Encoding.UTF8;
                return wc.DownloadString(web.Url + "/_state/" + module);
            }

            /// <summary>
            /// The stand-in's listing of that id as JSON text, null when it has none.
            /// </summary>
            public string Listing(string id)
            {
                // Matches the id as a JSON key followed by a flat object; the pattern stops at the
                // first closing brace, so a listing object with nested braces would not match. For
                // id 42 it returns text like "42": {...}.
                Match m = Regex.Match(State(), "\"" + id + "\": \\{[^{}]*\\}");
                return m.Success ? m.Value : null;
            }

            public void InsertPublishSucceed(string resId, PublishSiteInfo info)
            {
                Published[resId] = info;
            }

            public string ShowCheckCode(Image img)
            {
                CheckCodes++;
                return Regex.Match(State(), "\"codes\": \\{[^}]*\"(\\d+)\"\\}").Groups[1].Value;
            }

            /// <summary>
            /// Notifications are ignored; the tests check returned text and stored state instead.
            /// </summary>
            public void OnError(string taskName, string mess) { }

            public void OnSucceed(string taskName) { }

            public void OnWarning(string taskName, string mess) { }

            public void OnSuspend(string taskName, string mess) { }

            public string GetLoadTimer(string code)
            {
                // Hands the code back unchanged.
                return code;
            }
        }
    }
}

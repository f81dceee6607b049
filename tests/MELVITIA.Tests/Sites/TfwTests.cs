/*
 * Drives the 淘房 operation through HousingMaster.Program.Run for verify, publish, refresh and
 * delete. Results are checked against the listings in web.State("tfw"). Listings writes a
 * temporary copy of the shared listings.xml with absolute picture paths and optional text
 * substitutions. Publish compares stored ids before and after a run to find the listings that run
 * added. Every test in the "web" collection shares one fixture, so earlier tests can leave
 * listings behind. Tests therefore diff ids rather than count stored entries.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// _TFW_Operation (淘房) through HousingMaster, against stubs/web/sites/tfw.py.
    /// </summary>
    [Collection("web")]
    public class TfwTests
    {
        private readonly WebStandIn web;

        public TfwTests(WebStandIn web)
        {
            this.web = web;
        }

        /// <summary>
        /// The account is always "agent". listings is an XML file path. It is null for verify and
        /// refresh, and the argument array then ends with a null element.
        /// </summary>
        private static string Run(string command, string password, string listings = null)
        {
            return HousingMaster.Program.Run(new[] { command, "_TFW_Operation", "agent", password, listings });
        }

        /// <summary>
        /// HousingMaster/listings.xml with absolute picture paths and the given (from, to) changes.
        /// </summary>
        private string Listings(params string[] changes)
        {
            string xml = File.ReadAllText(Path.Combine(web.Root, "HousingMaster", "listings.xml"));
            // Turns every relative picture name into a path under Root/HousingMaster. For example,
            // <PicUrl>1.jpg becomes <PicUrl>{Root}/HousingMaster/1.jpg, joined with "/".
            xml = xml.Replace("<PicUrl>", "<PicUrl>" + Path.Combine(web.Root, "HousingMaster") + "/");
            // changes are read as (from, to) pairs. Each pair replaces every occurrence of its
            // from text in the whole XML, so a non-unique from text changes more than one listing.
            for (int i = 0; i < changes.Length; i += 2)
                xml = xml.Replace(changes[i], changes[i + 1]);
            // Each call writes a new temp file, so tests that change the listings don't affect
            // each other's input.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            return file;
        }

        /// <summary>
        /// The stand-in's listings by id.
        /// </summary>
        private Dictionary<string, dynamic> Stored()
        {
            Dictionary<string, object> state = web.State("tfw");
            // Values are cast to dynamic so tests can index nested fields, such as
            // ["fields"]["priceValue"], without a cast at each level.
            return ((Dictionary<string, object>)state["listings"]).ToDictionary(p => p.Key, p => (dynamic)p.Value);
        }

        /// <summary>
        /// Publishes listings.xml; the stand-in's ids of the two new listings, sale first.
        /// </summary>
        private string[] Publish()
        {
            // The Keys come from a dictionary built fresh by this call, so the set stays fixed
            // while the publish below adds listings.
            ICollection<string> before = Stored().Keys;
            string result = Run("publish", "secret", Listings());
            Assert.Contains("莲前西路精装三房 南北通透，发布结果：【发布成功】", result);
            Assert.Contains("湖滨南路两房出租 拎包入住，发布结果：【发布成功】", result);
            // Keeps only listings whose id was absent before. It then sorts by kind descending,
            // which puts "resale" before "rent": after "re", 's' > 'n' ordinally. So index 0 is
            // the sale and index 1 is the rental.
            return Stored().Values.Where(l => !before.Contains((string)l["id"])).OrderByDescending(l => (string)l["kind"]).Select(l => (string)l["id"]).ToArray();
        }

        [Fact]
        public void VerifyAnswersSuccessOrTheSitesError()
        {
            Assert.Equal("成功", Run("verify", "secret"));
            Assert.Equal("用户名或密码错误", Run("verify", "wrong"));
        }

        [Fact]
        public void PublishStoresBothListingsOnShelveWithTheirPicture()
        {
            string[] ids = Publish();
            Assert.Equal(2, ids.Length);
            Dictionary<string, dynamic> stored = Stored();
            Assert.Equal("resale", stored[ids[0]]["kind"]);
            Assert.Equal("260", stored[ids[0]]["fields"]["priceValue"]);
            Assert.Equal("rent", stored[ids[1]]["kind"]);
            foreach (string id in ids)
            {
                Assert.Equal("onshelve", stored[id]["status"]);
                Assert.Single(stored[id]["photos"]);
            }
        }

        [Fact]
        public void RefreshMarksTheListingsRefreshedOnceInFiveMinutes()
        {
            string[] ids = Publish();
            // A second refresh straight after the first falls inside the site's five-minute
            // interval, so it returns the site's refusal text.
            Assert.Equal("刷新成功", Run("refresh", "secret"));
            Assert.All(ids, id => Assert.NotNull(Stored()[id]["refreshed"]));
            Assert.Equal("刷新失败，两次刷新之间至少间隔5分钟。", Run("refresh", "secret"));
        }

        [Fact]
        public void DeleteRemovesTheListings()
        {
            string[] ids = Publish();
            // Adds a WebPublishID after each listing ID. The sale's new id goes with ID 1001 and
            // the rental's with ID 1002, so delete can address the listings just published.
            string listings = Listings("<ID>1001</ID>", "<ID>1001</ID><WebPublishID>" + ids[0] + "</WebPublishID>",
                "<ID>1002</ID>", "<ID>1002</ID><WebPublishID>" + ids[1] + "</WebPublishID>");
            Assert.Equal("删除成功", Run("delete", "secret", listings));
            Assert.Empty(ids.Intersect(Stored().Keys));
        }

        [Fact]
        public void AShortDescriptionGetsTheSitesError()
        {
            // Removes this sentence from the description, which takes it below the site's
            // 50-character minimum. The sale listing's result then carries the site's error.
            string result = Run("publish", "secret", Listings("业主诚心出售，随时看房。", ""));
            Assert.Contains("莲前西路精装三房 南北通透，发布结果：【发布失败，房源描述不能少于50个字】", result);
        }
    }
}

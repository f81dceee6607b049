/*
 * Checks the string and price rules of the Common helper, and the XML lookups of
 * HouseConfigManage, against fixed inputs. The Xml constant is a small NameValueList with three
 * typed groups, written to a temp file because HouseConfigManage reads from a path. The site-class
 * test swaps the shared site table on the ExtractApplication singleton and sets it back to null in
 * finally. The last test reads the configuration file that ships with the code, not this constant.
 */
using System;
using System.Data;
using System.IO;
using MELVITIA.Housing.Core;
using MELVITIA.Housing.Core.Methods;
using MELVITIA.Housing.Core.SiteOperation;
using Xunit;

namespace MELVITIA.Tests.HousingCore
{
    using Common = MELVITIA.Housing.Core.Methods.Common;

    /// <summary>
    /// The rules of Common that the site classes rest on, and HouseConfigManage's lookups.
    /// </summary>
    public class CommonTests
    {
        /// <summary>
        /// The 思明 entry has a space inside its Name but none in its PRName, which lets the tests
        /// show how spaces are matched.
        /// </summary>
        private const string Xml = "<NameValueList>"
            + "<NameValues Type=\"区域\"><NameValue Name=\"思明 区\" Value=\"12\" PRName=\"思明\" /><NameValue Name=\"湖里\" Value=\"13\" PRName=\"湖里\" /></NameValues>"
            + "<NameValues Type=\"中介电话\"><NameValue Name=\"13800001111\" Value=\"1\" /></NameValues>"
            + "<NameValues Type=\"违规信息\"><NameValue Name=\"中介勿扰\" Value=\"1\" /></NameValues>"
            + "</NameValueList>";

        [Fact]
        public void GetHtmlStringGivesEmptyWhenStartOrEndIsMissing()
        {
            // Returns the text between the start marker and the end marker; when either marker is
            // absent, or the input is null, the result is empty rather than an exception.
            Assert.Equal("12", Common.GetHtmlString("<b>12</b>", "<b>", "</b>"));
            Assert.Equal("", Common.GetHtmlString("<b>12</b>", "<i>", "</b>"));
            Assert.Equal("", Common.GetHtmlString("<b>12", "<b>", "</b>"));
            Assert.Equal("", Common.GetHtmlString(null, "<b>", "</b>"));
        }

        [Fact]
        public void GetFloorInfoSplitsCurrentAndTotal()
        {
            // "3&18" splits at '&' into current floor 3 and total 18; with no '&', as in "5", the
            // total is empty.
            Assert.Equal("18", Common.GetFloorInfo("3&18").TotalFloor);
            Assert.Equal("3", Common.GetFloorInfo("3&18").CurrentFloor);
            Assert.Equal("", Common.GetFloorInfo("5").TotalFloor);
        }

        /// <summary>
        /// Results are in units of ten thousand yuan with the fraction dropped: 8000 per square
        /// metre times 100.5 is 804000, which gives 80; 85.5 per unit gives 85; 850000 yuan gives
        /// 85; text with no number gives 0.
        /// </summary>
        [Theory]
        [InlineData("8000", "元/平方", "100.5", 80)]
        [InlineData("85.5", "万元/套", "", 85)]
        [InlineData("850000", "元", "", 85)]
        [InlineData("面议", "万元", "", 0)]
        public void SetPriceGivesTenThousands(string price, string units, string area, int expected)
        {
            Assert.Equal(expected, Common.SetPrice(price, units, area));
        }

        /// <summary>
        /// Results are monthly yuan: a monthly price stays 1500; 30 per square metre per month over
        /// 100 square metres is 3000; 2 per square metre per day over 100 square metres is 200 a
        /// day, and times 30 days that is 6000.
        /// </summary>
        [Theory]
        [InlineData("1500", "元/月", "", 1500)]
        [InlineData("30", "元/平方/月", "100", 3000)]
        [InlineData("2", "元/平方/天", "100", 6000)]
        public void SetRentPriceGivesMonthlyYuan(string price, string units, string area, int expected)
        {
            Assert.Equal(expected, Common.SetRentPrice(price, units, area));
        }

        [Fact]
        public void GetPriceReadsTheFirstNumber()
        {
            // The thousands comma is skipped, so "1,500" reads as 1500; text with no digits gives
            // 0.
            Assert.Equal(1500, Common.GetPrice("1,500元/月"));
            Assert.Equal(0, Common.GetPrice("面议"));
        }

        [Fact]
        public void GetHouseTypeMakesTheNamedSiteClassFromTheSiteTable()
        {
            DataTable sites = new DataTable();
            sites.Columns.Add("SiteID");
            sites.Columns.Add("CityStr");
            sites.Rows.Add("BX", "xiamen");
            ExtractApplication.Instance.SiteConfigDataSouce = sites;
            try
            {
                // The site class is created from its name; an unknown name throws
                // ArgumentException instead of returning null.
                Assert.IsType<_BXW_Operation>(Common.GetHouseType("_BXW_Operation"));
                Assert.Equal("xiamen", Common.GetSiteProperties("BX").CityStr);
                Assert.Throws<ArgumentException>(() => Common.GetHouseType("NoSuchSite"));
            }
            finally
            {
                // the next reader fetches the site table from the configuration service again
                ExtractApplication.Instance.SiteConfigDataSouce = null;
            }
        }

        [Fact]
        public void HouseConfigManageLooksUpByNameLikeNameAndPRName()
        {
            // The file is deleted right after the constructor, so HouseConfigManage must load its
            // data inside the constructor.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Xml);
            HouseConfigManage hcm = new HouseConfigManage(file);
            File.Delete(file);
            // The name lookup ignores the space in "思明 区"; a type that has no group gives an empty
            // string.
            Assert.Equal("12", hcm.GetValueByName("区域", "思明区"));
            Assert.Equal("", hcm.GetValueByName("朝向", "思明区"));
            // The like lookup finds a stored Name that is contained in the longer text.
            Assert.Equal("13", hcm.GetValueByLikeName("区域", "湖里区江头"));
            // The PRName lookup trims the leading space and returns both the Value and the stored
            // Name.
            Assert.Equal(new[] { "12", "思明 区" }, hcm.GetValueNameByPRName("区域", " 思明"));
        }

        [Fact]
        public void HouseConfigManageWithoutItsFileGivesEmptyLookups()
        {
            // A missing file is not an error: every lookup then returns an empty string, or an
            // empty array.
            HouseConfigManage hcm = new HouseConfigManage(Path.Combine(Path.GetTempPath(), "NoSuch_Config.xml"));
            Assert.Equal("", hcm.GetValueByName("区域", "思明区"));
            Assert.Equal("", hcm.GetValueByLikeName("区域", "湖里区江头"));
            Assert.Empty(hcm.GetValueNameByPRName("区域", "思明"));
        }

        [Fact]
        public void AgencyPhoneAndBannedWordsComeFromTheConfigFile()
        {
            // the shipped Config/Common_Config.xml
            Assert.True(Common.IsAgencyPhone(" 138-1234-5678 "));
            // The padded, dashed number counts as an agency phone, while 13800002222 does not.
            Assert.False(Common.IsAgencyPhone("13800002222"));
            // The banned phrase is found even though it sits inside HTML markup.
            Assert.True(Common.IsIllegality("<li>湖里 两房 中介勿扰</li>"));
        }
    }
}

/*
 * Checks that _CSFC_Operation's verify through HousingMaster answers 成功 for the right password and
 * returns the site's error text for a wrong one.
 */
using Xunit;

namespace MELVITIA.Tests.Sites
{
    /// <summary>
    /// _CSFC_Operation (城市房产) through HousingMaster, against stubs/web/sites/cityhouse.py.
    /// </summary>
    [Collection("web")]
    public class CsfcTests
    {
        public CsfcTests(WebStandIn web)
        {
        }

        [Fact]
        public void VerifyAnswersSuccessOnlyForTheRightPassword()
        {
            Assert.Equal("成功", HousingMaster.Program.Run(new[] { "verify", "_CSFC_Operation", "agent", "secret" }));
            Assert.Equal("用戶名或密码错误", HousingMaster.Program.Run(new[] { "verify", "_CSFC_Operation", "agent", "wrong" }));
        }
    }
}

/*
 * Checks that lap times format as text and that request parameters read typed values or fall back
 * to defaults.
 */
using System.Collections.Generic;
using TalsaZo.Utils;
using TalsaZo.Webserver;
using Xunit;

namespace TalsaZo.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void TimingToStringWritesGapsAndTimes()
        {
            // 83.25 seconds is 60 + 23.25, giving 1:23.250; with true, positive values gain a plus
            // sign and zero does not.
            Assert.Equal("+1:23.250", TimingUtil.timingToString(83.25f, true));
            Assert.Equal("0.000", TimingUtil.timingToString(0f, true));
            Assert.Equal("-5.500", TimingUtil.timingToString(-5.5f, true));
            // 3725.5 is 3600 + 120 + 5.5, so minutes pad to 02 once hours appear.
            Assert.Equal("+1:02:05.500", TimingUtil.timingToString(3725.5f, true));
            Assert.Equal("+1:00:05.000", TimingUtil.timingToString(3605f, true));
            // With these flags trailing zeros drop, so 7.5 stays 7.5.
            Assert.Equal("1.005", TimingUtil.timingToString(1.005f, false, false, true, false));
            Assert.Equal("1.05", TimingUtil.timingToString(1.05f, false, false, true, false));
            Assert.Equal("7.5", TimingUtil.timingToString(7.5f, false, false, true, false));
        }

        [Fact]
        public void HttpParametersReadTypedValuesWithDefaults()
        {
            HttpParameters parameters = new HttpParameters(new Dictionary<string, string> { { "lat", "27" }, { "name", "Sebring" } });
            Assert.Equal(27, parameters.GetInt("lat", 5));
            // An absent key returns the given default.
            Assert.Equal(5, parameters.GetInt("lon", 5));
            Assert.Equal("Sebring", parameters.GetString("name", "none"));
            Assert.Equal("none", parameters.GetString("track", "none"));
        }
    }
}

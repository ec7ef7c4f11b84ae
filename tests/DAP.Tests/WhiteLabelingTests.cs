/*
 * One test checks that WhiteLabelHelper's static properties return the settings and images built
 * into the assembly.
 */
using System;
using WhiteLabeling;
using Xunit;

namespace DAP.Tests
{
    public class WhiteLabelingTests
    {
        [Fact]
        public void ReadsTheEmbeddedSettingsAndImages()
        {
            Assert.Equal("DAP", WhiteLabelHelper.TitleText);
            Assert.Equal("https://localhost:5000", WhiteLabelHelper.Url);
            Assert.Equal("https://localhost:5001", WhiteLabelHelper.DAPNextUrl);
            Assert.Equal(EnDAPEnvironment.Dev, WhiteLabelHelper.DAPEnvironment);
            // The expected text uses the current year, so it matches whenever the test runs.
            Assert.Equal("Copyright © " + DateTime.Now.Year + " DAP", WhiteLabelHelper.Copyright);
            Assert.Equal("", WhiteLabelHelper.AppInsightsKey);
            // The icon loads at 16 pixels wide, and the other images only need to load with some
            // width.
            Assert.Equal(16, WhiteLabelHelper.Icon.Width);
            Assert.True(WhiteLabelHelper.Splash.Width > 0 && WhiteLabelHelper.Banner.Width > 0 && WhiteLabelHelper.BannerLarge.Width > 0);
        }
    }
}

/*
 * Switches the program language through LanguageManager and checks that the resource text of
 * ResLanguage follows it, then puts back the culture settings it changed.
 */
using WmsLocalization.Assets;
using WmsLocalization.Server;
using Xunit;

namespace WmsStation.Tests;

public class LanguageTests
{
    [Fact]
    public void ConfiguredLanguageSwitchesTheTexts()
    {
        // ResLanguage.Culture and the UI cultures are process-wide, so they are saved here and
        // restored in finally for the tests that run later.
        var before = ResLanguage.Culture;
        var ui = System.Globalization.CultureInfo.CurrentUICulture;
        try
        {
            LanguageManager.SetLanguage("en-US");
            var english = ResLanguage.Connected;
            LanguageManager.SetLanguage("zh-CN");

            Assert.Equal("zh-CN", LanguageManager.GetCurrentLanguage());
            Assert.NotEqual(english, ResLanguage.Connected);
            Assert.Equal("zh-Hans-CN", RegionCode.ZH_HANS_CN.GetDes());
        }
        finally
        {
            ResLanguage.Culture = before;
            System.Globalization.CultureInfo.CurrentUICulture = ui;
            // Clears the default UI culture for threads started later.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = null;
        }
    }
}

/*
 * Tests that ConfigManager stores the app config, the license and the app cache as three JSON
 * files and that a new manager reads them back. One test saves directly; the other goes through
 * the static ConfigUtils and UICacheUtils helpers, which save in the background, so it polls the
 * files until they match.
 */
using WmsCircle.Config;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsServer.Config;
using Xunit;

namespace WmsStation.Tests;

public class ConfigTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder and never sees
    /// another test's files.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("wms-config").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// A new manager on each call, so every load after a save comes from a manager that saved
    /// nothing itself.
    /// </summary>
    private ConfigManager Manager() => new(Path.Combine(_dir, "config.json"), Path.Combine(_dir, "license.json"),
        Path.Combine(_dir, "appcache.json"));

    /// <summary>Waits for a state the program saves in the background; a file caught mid-write is not it yet.</summary>
    private static async Task Until(Func<bool> done)
    {
        bool Done()
        {
            try { return done(); }
            catch (InvalidDataException) { return false; }
        }
        // Polls up to 100 times with 50 ms pauses, about five seconds, then checks once more so a
        // timeout fails on the last state seen.
        for (var i = 0; i < 100 && !Done(); i++)
        {
            await Task.Delay(50, TestContext.Current.CancellationToken);
        }
        Assert.True(Done());
    }

    [Fact]
    public async Task TheThreeFilesAreSavedAndLoadedBack()
    {
        var manager = Manager();
        // With no files yet the loads still return objects, since their members are read here, and
        // those members are null.
        Assert.Null(manager.LoadConfig().ServerUrl);
        Assert.Null(manager.LoadAppCacheConfig().LoginUserList);

        await manager.SaveConfig(new AppConfig
        {
            ServerUrl = "127.0.0.1", ServerPort = 5080, StationGroupId = 3, LanguageCode = "zh-CN", UseSsl = true,
            PrinterItem = new PrinterItem { PrinterName = "Label", PrinterType = PrinterType.Bluetooth }
        });
        await manager.SaveLicense(new LicenseConfig { LicenseId = "id-1", LicenseName = "station" });
        await manager.SaveAppCacheConfig(new AppCacheConfig { LoginUserList = [new LoginUserData("ann", "today")] });

        var again = Manager();
        var config = again.LoadConfig();
        Assert.Equal(("127.0.0.1", 5080, 3, "zh-CN", true), (config.ServerUrl, config.ServerPort, config.StationGroupId,
            config.LanguageCode, config.UseSsl));
        Assert.Equal(PrinterType.Bluetooth, config.PrinterItem.PrinterType);
        Assert.Equal("station", again.LoadLicense().LicenseName);
        Assert.Equal("ann", Assert.Single(again.LoadAppCacheConfig().LoginUserList).Name);
    }

    [Fact]
    public async Task PrinterAndUsersAreSavedAsTheProgramCallsThem()
    {
        var manager = Manager();
        // After this the static helpers save through this manager, into this test's folder.
        ConfigUtils.Register(manager);
        UICacheUtils.Register(manager);

        ConfigUtils.SavePrinter(new PrinterItem { PrinterName = "Office", PrinterIp = "127.0.0.9:631", PrinterType = PrinterType.Network });
        UICacheUtils.SaveUser("ann");
        UICacheUtils.SaveUser("bob");
        // The expected list is ann, bob: saving a name again adds no second entry and does not
        // move it.
        UICacheUtils.SaveUser("ann");

        // Each check loads through a fresh manager, because the helper calls return before their
        // writes finish.
        await Until(() => Manager().LoadConfig().PrinterItem?.PrinterIp == "127.0.0.9:631");
        await Until(() => Manager().LoadAppCacheConfig().LoginUserList?.Select(u => u.Name).SequenceEqual(["ann", "bob"]) == true);
    }
}

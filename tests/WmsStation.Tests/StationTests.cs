/*
 * Starts the station program in this process against a StandInServer on a free loopback port and
 * checks start-up, login, login settings, the reconnect overlay and the device id.
 * Station.StartAsync writes a config file into a new temp directory, registers the config
 * managers, resets the static session in UApp, optionally activates the device on the server,
 * initialises NApp's connection and shows MainWindow. Page and PageIs then read whatever control
 * sits first in MainPanel. Until runs the Avalonia dispatcher in 25 ms steps, because work posted
 * to the UI thread only runs when the test runs its jobs. DisposeAsync clears the page, closes the
 * window, resets the messenger and stops the server.
 */
using System.Net.WebSockets;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Ursa.Controls;
using WmsCircle.Enums;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsServerStandIn;
using WmsStationUI.Dialogs;
using WmsStationUI.Pages.System;
using WmsStationUI.Pages.User;
using WmsStationUI.Desktop.Service;
using WmsStationUI.ViewModels.User;
using WmsStationUI.Views;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// The program started as App starts it, against the WMS server stand-in on a free loopback port.
/// </summary>
public sealed class Station : IAsyncDisposable
{
    public StandInServer Server { get; private set; }
    public MainWindow Window { get; private set; }
    public string ConfigFile { get; private set; }

    public static async Task<Station> StartAsync(bool deviceActive, string stationClient = null)
    {
        // Port 0 lets the server choose a free port, which is then written into the config file as
        // ServerPort.
        var station = new Station { Server = await StandInServer.StartAsync("http://127.0.0.1:0", (string)null) };
        var dir = Directory.CreateTempSubdirectory("wms-station").FullName;
        station.ConfigFile = Path.Combine(dir, "config.json");
        File.WriteAllText(station.ConfigFile,
            $$"""{"ServerUrl":"127.0.0.1","ServerPort":{{station.Server.Port}},"StationType":"DELIVERY","StationGroupId":1,"LanguageCode":"en-US"}""");
        // Licence and app cache files sit in the same temp directory, so each station starts
        // without earlier tests' saved logins or settings.
        var configManager = new ConfigManager(station.ConfigFile, Path.Combine(dir, "license.json"), Path.Combine(dir, "appcache.json"));
        ConfigUtils.Register(configManager);
        UICacheUtils.Register(configManager);
        DesktopManage.Register();
        // A fresh process has no session yet.
        UApp.LoginResult = new WmsCircle.DataPack.Login.LoginResult();
        UApp.LoginRequest = null;
        if (deviceActive)
        {
            // The device is activated under the id this machine reports, and StationClient is set
            // on that device record; with deviceActive false the device stays inactive and
            // start-up stops at DeviceLock.
            station.Server.State.ActivateDevice(SystemUtils.GetDeviceId());
            station.Server.State.FindDevice(SystemUtils.GetDeviceId()).StationClient = stationClient;
        }
        // NApp is initialised and its URL reset after the new config is registered, and the window
        // is created last so that it starts against them.
        NApp.Init();
        NApp.ResetConnectUrl();
        station.Window = new MainWindow();
        station.Window.Show();
        return station;
    }

    /// <summary>
    /// The current page is the first child of the panel named MainPanel; First throws if no such
    /// panel exists.
    /// </summary>
    public Control Page => Window.GetVisualDescendants().OfType<Panel>().First(p => p.Name == "MainPanel").Children[0];

    public MainUI MainUI => Window.GetVisualDescendants().OfType<MainUI>().First();

    public async Task<T> PageIs<T>() where T : Control
    {
        // On failure the message names the type of the page actually shown.
        await Until(() => Page is T { IsLoaded: true }, () => Page.GetType().Name);
        return (T)Page;
    }

    public static async Task Until(Func<bool> done, Func<string> state = null)
    {
        // At most 400 rounds of 25 ms, about ten seconds, running the UI jobs after each wait; the
        // condition is checked once more so that a timeout fails with the state's text.
        for (var i = 0; i < 400 && !done(); i++)
        {
            await Task.Delay(25);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.True(done(), state?.Invoke());
    }

    public async ValueTask DisposeAsync()
    {
        // The closed program's connection keeps retrying, and its MainUIViewModel would show the network
        // overlay in the next test's window; with no page it ignores the connection states.
        ((Panel)Page.Parent!).Children.Clear();
        Window.Close();
        // A closed window's view models stay registered with the messenger; a new process has none.
        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Reset();
        await Server.DisposeAsync();
    }
}

public class StationTests
{
    [AvaloniaFact]
    public async Task StartUpStopsOnActivationThenOnTheRefusedLicence()
    {
        await using var station = await Station.StartAsync(deviceActive: false);

        // An inactive device lands on DeviceLock, and the server record confirms it is inactive.
        var deviceLock = await station.PageIs<DeviceLock>();
        Assert.Equal(0, station.Server.State.RoleOfDevice(SystemUtils.GetDeviceId()).IsActive);
        deviceLock.FindControl<IconButton>("ApplyDeviceRequest")!.Command!.Execute(null);

        // Applying activates the device on the server, and start-up goes on to LicenseInfo.
        await station.PageIs<LicenseInfo>();
        Assert.Equal(1, station.Server.State.RoleOfDevice(SystemUtils.GetDeviceId()).IsActive);
    }

    [AvaloniaFact]
    public async Task AComponentOlderThanTheServerVersionStopsStartUpOnTheVersionPage()
    {
        // A component built on 1 Jan 2000 comes first; the program's own, built later, are not older.
        var metadata = new System.Reflection.Emit.CustomAttributeBuilder(
            typeof(System.Reflection.AssemblyMetadataAttribute).GetConstructor([typeof(string), typeof(string)])!,
            ["BuildTime", "20000101000000"]);
        // The assembly is defined in this process, which puts it among the loaded components that
        // start-up compares.
        System.Reflection.Emit.AssemblyBuilder.DefineDynamicAssembly(new System.Reflection.AssemblyName("WmsOlderComponent"),
            System.Reflection.Emit.AssemblyBuilderAccess.Run, [metadata]);
        await using var station = await Station.StartAsync(deviceActive: true, stationClient: "20000102000000");

        await station.PageIs<VersionUpdate>();
        // Waits about one second more to check that start-up stays on the version page.
        for (var i = 0; i < 40; i++)
        {
            await Task.Delay(25);
            Dispatcher.UIThread.RunJobs();
        }
        Assert.IsType<VersionUpdate>(station.Page);
    }

    public static async Task<UserLogin> LoginPage(Station station)
    {
        await station.PageIs<LicenseInfo>();
        // Loads the login page directly once the licence page has been reached.
        station.MainUI.LoadUserControl(UserControlView.UserLogin);
        return await station.PageIs<UserLogin>();
    }

    public static async Task Login(UserLogin page, string user, string password)
    {
        page.FindControl<AutoCompleteBox>("UserNameBox")!.Text = user;
        page.FindControl<TextBox>("PasswordBox")!.Text = password;
        var viewModel = (UserLoginViewModel)page.DataContext!;
        page.FindControl<IconButton>("ButtonLogin")!.Command!.Execute(null);
        // The flag is already set right after the command runs, so the test then waits for it to
        // clear.
        Assert.True(viewModel.IsLoginLoading);
        await Station.Until(() => !viewModel.IsLoginLoading);
    }

    [AvaloniaFact]
    public async Task WrongPasswordStaysOnTheLoginPageAndGoodOneFillsTheSession()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var page = await LoginPage(station);
        // Menus is cleared first, so the null check after the wrong password shows that the failed
        // login filled nothing.
        UApp.Menus = null;

        await Login(page, "picker", "wrong");
        Assert.IsType<UserLogin>(station.Page);
        Assert.Null(UApp.Menus);

        await Login(page, "picker", "picker123");
        await station.PageIs<MainView>();
        Assert.Equal("picker", UApp.LoginResult.UserName);
        // A good login fills the station groups, print templates, task states and the saved login
        // user list.
        Assert.Equal([-1, 0], UApp.StationGroups!.Keys.Order());
        Assert.True(UApp.PrintTemplateMap.ContainsKey(OrderType.DELIVERY));
        Assert.NotEmpty(UApp.TaskStatusMap);
        Assert.Contains(UICacheUtils.GetAppCacheConfig().LoginUserList, u => u.Name == "picker");
    }

    [AvaloniaFact]
    public async Task AccountOnlineElsewhereOffersForceLogin()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        using var other = new ClientWebSocket();
        // A second client logs in as admin over the station socket under the session name
        // other-station, which the force-login page then shows.
        await other.ConnectAsync(new Uri(station.Server.StationUrl + "?stationType=DELIVERY&session=other-station"), default);
        await other.SendAsync(Encoding.UTF8.GetBytes(
            """{"msgId":"1","messageType":"USER_LOGIN","data":{"UserName":"admin","PassWord":"admin123"}}"""),
            WebSocketMessageType.Text, true, default);
        // Waits for the server's reply so the admin login is in place before this station tries.
        await other.ReceiveAsync(new byte[8192], default);
        var page = await LoginPage(station);

        await Login(page, "admin", "admin123");
        var force = await station.PageIs<ForceUserLogin>();
        var viewModel = (ForceUserLoginViewModel)force.DataContext!;
        Assert.Equal("other-station", viewModel.OnlineIpAddress);

        viewModel.RequestForceLoginCommand.Execute(null);
        // After the forced login the session belongs to admin and the stored request has Force
        // back at 0.
        await Station.Until(() => UApp.LoginResult.UserName == "admin" && UApp.LoginRequest.Force == 0);
    }

    [AvaloniaFact]
    public async Task LoginSettingsAreSavedOnOk()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var page = await LoginPage(station);

        ((UserLoginViewModel)page.DataContext!).OpenSettingCommand.Execute(null);
        await Station.Until(() => station.Window.GetVisualDescendants().OfType<LoginSettingDialog>().Any());
        var setting = (LoginSettingDialogViewModel)station.Window.GetVisualDescendants().OfType<LoginSettingDialog>().First().DataContext!;
        setting.ServerIp = "localhost";
        setting.StationGroupId = "7";
        setting.LanguageCode = "zh-CN";
        // The dialog's OK button is found by its caption and clicked through ClickEvent.
        station.Window.GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, "OK"))
            .RaiseEvent(new Avalonia.Interactivity.RoutedEventArgs(Button.ClickEvent));

        // Waits until the file on disk holds the new server address, then reads back the saved
        // group and language.
        await Station.Until(() => File.ReadAllText(station.ConfigFile).Contains("localhost"));
        var saved = ConfigUtils.GetAppConfig();
        Assert.Equal((7, "zh-CN"), (saved.StationGroupId, saved.LanguageCode));
        Assert.Equal("zh-CN", WmsLocalization.Server.LanguageManager.GetCurrentLanguage());
        // LanguageManager is shared by the process, so the language is set back for later tests.
        WmsLocalization.Server.LanguageManager.SetLanguage("en-US");
    }

    [AvaloniaFact]
    public async Task EachOutageWhileLoggedInOpensTheNetworkOverlay()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        NetStatusDialog Overlay() => station.Window.GetVisualDescendants().OfType<NetStatusDialog>().FirstOrDefault();
        // Logs in, stops the given server, waits for the network overlay, returns to login through
        // it, and hands back the login page for the next round.
        async Task<UserLogin> Outage(UserLogin page, StandInServer server)
        {
            await Login(page, "admin", "admin123");
            await station.PageIs<MainView>();
            await server.StopAsync();
            await Station.Until(() => Overlay() != null);
            ((NetStatusDialogViewModel)Overlay().DataContext!).ReturnToLoginCommand.Execute(null);
            return await station.PageIs<UserLogin>();
        }

        var page = await Outage(await LoginPage(station), station.Server);
        // A new server on the same URL takes the old one's place; the test waits for NApp to
        // reconnect before repeating the outage.
        await using var back = await StandInServer.StartAsync(station.Server.Url, (string)null);
        await Station.Until(() => NApp.GetState() == WebSocketState.Open);
        await Outage(page, back);
    }

    [Fact]
    public void DeviceIdIsTwelveHexCharactersOfTheHashedMachineId()
    {
        // The id is the CRC-32, as eight hex digits, of the upper-case MD5 of the machine id,
        // followed by the hash's first four characters: 12 characters in all.
        var id = new DeviceUtils().GetDeviceId();

        Assert.Matches("^[0-9A-F]{12}$", id);
        var hash = WmsCircle.UtilsCrypto.MD5(DesktopUtils.GetDeviceId()).ToUpper();
        Assert.Equal(WmsCircle.Crc32.ComputeChecksum(Encoding.UTF8.GetBytes(hash)).ToString("X8") + hash[..4], id);
        // Checks the checksum routine itself against a fixed input and its expected result.
        Assert.Equal(0xCBF43926u, WmsCircle.Crc32.ComputeChecksum(Encoding.ASCII.GetBytes("123456789")));
    }
}

/*
 * Drives the main view in Avalonia headless tests. Each test starts a Station, reaches MainView by
 * logging in or by loading it directly, and activates menu entries by key through
 * MainViewViewModel. The tests check which menu an admin gets and which page each key shows, that
 * a chosen theme is applied and written to the config file, and how the transport mode page shows
 * pods, stations and bots and sends a choice. The server's state is changed under its Sync lock
 * while the page is open, and Station.Until waits for the UI to catch up.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using WmsCircle.Enums;
using WmsServer.Config;
using WmsServer.Core;
using WmsStationUI.Pages.System;
using WmsStationUI.Pages.Transport;
using Ursa.Controls;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Transport;
using WmsStationUI.Views;
using Xunit;

namespace WmsStation.Tests;

public class MainViewTests
{
    /// <summary>
    /// Goes through the login page helpers of StationTests, then waits for MainView.
    /// </summary>
    private static async Task<MainView> MainViewAfterLogin(Station station, string user, string password)
    {
        await StationTests.Login(await StationTests.LoginPage(station), user, password);
        return await station.PageIs<MainView>();
    }

    /// <summary>
    /// Flattens the menu one level deep, each top item followed by its children, and returns the
    /// first entry with the key; First throws if none has it.
    /// </summary>
    private static MenuItemViewModel Entry(MainViewViewModel main, string key) =>
        main.Menus.MenuItems.SelectMany(m => m.Children.Prepend(m)).First(m => m.Key == key);

    /// <summary>
    /// Searches the rendered visual tree, so it gives null until the page is shown; callers wait on
    /// it with Until.
    /// </summary>
    private static T Shown<T>(MainView view) where T : Control =>
        view.GetVisualDescendants().OfType<T>().FirstOrDefault();

    [AvaloniaFact]
    public async Task RoleMenuOpensItsFirstEntryAndNavigatesByKey()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station, "admin", "admin123");
        var main = (MainViewViewModel)view.DataContext!;

        // A top item with no key is a group and is listed here by its first child's key.
        Assert.Equal(["My Desktop", "DeliveryList", "ReceiveList", "DeliveryOperation", "ReceiveOperation-2",
            "TransportModeOperation", "System", "SettingPrint"], main.Menus.MenuItems.Select(m => m.Key ?? m.Children[0].Key));
        Entry(main, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        Entry(main, "System").ActivateCommand.Execute(null);
        // Activating System is expected to show SystemAbout.
        await Station.Until(() => Shown<SystemAbout>(view) != null);
    }

    [AvaloniaFact]
    public async Task DefaultMenuWithoutRoleMenusAndUnknownKeysKeepThePage()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        await station.PageIs<LicenseInfo>();
        // With the role menus cleared, MainView is loaded straight from the license page without a
        // login, so the default menu is built.
        UApp.Menus = null;
        station.MainUI.LoadUserControl(UserControlView.MainView);
        var view = await station.PageIs<MainView>();
        var main = (MainViewViewModel)view.DataContext!;

        Entry(main, "System").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<SystemAbout>(view) != null);
        // Neither the unknown Logs key nor the separator is expected to replace the page shown,
        // which the assert below checks.
        Entry(main, "Logs").ActivateCommand.Execute(null);
        main.Menus.MenuItems.First(m => m.IsSeparator).ActivateCommand.Execute(null);
        Assert.NotNull(Shown<SystemAbout>(view));
    }

    [AvaloniaFact]
    public async Task ChosenThemeIsAppliedAndSaved()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var main = ((MainWindowViewModel)station.Window.DataContext!).MainViewViewModel;

        // Setting SelectedTheme applies the variant at once; the write to the config file is
        // awaited since it can come later.
        main.SelectedTheme = main.Themes.First(t => t.Name == "Dark");

        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);
        await Station.Until(() => File.ReadAllText(station.ConfigFile).Contains("\"Dark\""));
        Assert.Equal("Dark", ConfigUtils.GetAppConfig().Theme);
        // The theme is app-wide, so it is set back for the tests that follow.
        Application.Current.RequestedThemeVariant = ThemeVariant.Default;
    }

    private static async Task<TransportModeOperation> ShowTransportMode(MainView view)
    {
        Entry((MainViewViewModel)view.DataContext!, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        return Shown<TransportModeOperation>(view);
    }

    [AvaloniaFact]
    public async Task TransportModeShowsTheStandInsDataAndSendsAFullChoice()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var page = await ShowTransportMode(await MainViewAfterLogin(station, "admin", "admin123"));
        var viewModel = (TransportModeOperationViewModel)page.DataContext!;
        // Finds a button of a named WrapPanel by its exact content, or null.
        IconButton Button(string panel, string content) => page.FindControl<WrapPanel>(panel)!.Children
            .OfType<IconButton>().FirstOrDefault(b => Equals(b.Content, content));
        // Waits until the server's data fills all three panels.
        await Station.Until(() => Button("PodListPanel", "105:1") != null && Button("StationListPanel", "4#5") != null
                                  && Button("BotListPanel", "1") != null);
        // 1#1 is expected not to be offered in the station list.
        Assert.Null(Button("StationListPanel", "1#1"));

        // With nothing chosen, starting is expected to show a warning asking for a pod.
        viewModel.StartTransportModeCommand.Execute(null);
        await Station.Until(() => station.Window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Please select a pod first"));

        foreach (var (panel, content) in new[] { ("PodListPanel", "105:1"), ("StationListPanel", "4#5"), ("BotListPanel", "1") })
        {
            // Raising Click on each button selects it, as the view model's values checked next
            // show.
            Button(panel, content)!.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        }
        Assert.Equal((105, 5, 1), (viewModel.SelectPodId, viewModel.SelectStationId, viewModel.SelectBotId));
        viewModel.StartTransportModeCommand.Execute(null);

        // SelectBotId going back to null marks the choice as sent; the server then has bot 1
        // carrying pod 105.
        await Station.Until(() => viewModel.SelectBotId == null);
        Assert.Equal(105, station.Server.State.Bots.First(b => b.BotId == 1).TaskPodID);
        // The bot turns busy; busy bots' pods show as current tasks.
        await Station.Until(() => Equals(Button("BotListPanel", "1")?.Background, Brushes.Red));
        await Station.Until(() => Equals(Button("CurrentTaskPodPanel", "105")?.Background, Brushes.Red));
    }

    [AvaloniaFact]
    public async Task TransportModeFollowsPodsBotsAndPositionsThatChangeAtTheSameCount()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var page = await ShowTransportMode(await MainViewAfterLogin(station, "admin", "admin123"));
        var viewModel = (TransportModeOperationViewModel)page.DataContext!;
        IconButton Button(string panel, string content) => page.FindControl<WrapPanel>(panel)!.Children
            .OfType<IconButton>().FirstOrDefault(b => Equals(b.Content, content));
        void Click(string panel, string content) => Button(panel, content)!.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        // The server's live data; the test changes it only inside lock (state.Sync).
        var state = station.Server.State;
        await Station.Until(() => Button("PodListPanel", "105:1") != null && Button("CurrentTaskPodPanel", "104") != null);

        // Another pod stands at the station; then bot 3 finishes its task and bot 4 gets one.
        lock (state.Sync)
        {
            // The pod at the station changes while the number of pods stays the same, and the list
            // is expected to follow.
            state.PodStations.First(p => p.PodId == 105).PodId = 107;
        }
        await Station.Until(() => Button("PodListPanel", "107:1") != null);
        Click("PodListPanel", "107:1");
        lock (state.Sync)
        {
            // Bot 3 turns free and bot 4 busy, again with the same bot count.
            state.Bots.First(b => b.BotId == 3).TaskPodID = 0;
            state.Bots.First(b => b.BotId == 4).TaskPodID = 106;
        }
        // Bot 4 turns red as busy, pod 106 joins the current tasks and 104 leaves them.
        await Station.Until(() => Equals(Button("BotListPanel", "4").Background, Brushes.Red));
        await Station.Until(() => Button("CurrentTaskPodPanel", "106") != null && Button("CurrentTaskPodPanel", "104") == null);
        Click("BotListPanel", "3");
        Click("BotListPanel", "4");
        // Clicking the busy bot 4 is expected to leave bot 3 selected, and pod 107 stays chosen.
        Assert.Equal((107, 3), (viewModel.SelectPodId, viewModel.SelectBotId));

        // A single bot shows where it is now.
        lock (state.Sync)
        {
            // With only bot 2 left, its X position is shown, 6 at first.
            state.Bots.RemoveAll(b => b.BotId != 2);
        }
        await Station.Until(() => viewModel.BotCurrentXPos == 6);
        lock (state.Sync)
        {
            // Moving the single bot to 9 is expected to reach the view model.
            state.Bots[0].RobotTransXPos = 9;
        }
        await Station.Until(() => viewModel.BotCurrentXPos == 9);
    }

    [AvaloniaFact]
    public async Task OnlyTheShownTransportPageHandlesRepliesAndItPollsEachTimeItIsShown()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station, "admin", "admin123");
        var main = (MainViewViewModel)view.DataContext!;
        Entry(main, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        Entry(main, "System").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<SystemAbout>(view) != null);
        // The page is shown a second time so both of its showings have existed.
        Entry(main, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        var page = Shown<TransportModeOperation>(view);
        var viewModel = (TransportModeOperationViewModel)page.DataContext!;
        (viewModel.SelectPodId, viewModel.SelectStationId, viewModel.SelectBotId) = (105, 5, 1);

        viewModel.StartTransportModeCommand.Execute(null);
        // Exactly one toast is expected, so only the page shown now handles the reply.
        int Toasts() => station.Window.GetVisualDescendants().OfType<TextBlock>().Count(t => t.Text == "Transport Order Received Success");
        await Station.Until(() => Toasts() > 0);
        Assert.Equal(1, Toasts());
        // Only a later poll of the page shown again brings the bot's new task.
        await Station.Until(() => page.FindControl<WrapPanel>("CurrentTaskPodPanel")!.Children.OfType<IconButton>().Any(b => Equals(b.Content, "105")));
    }
}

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
    private static async Task<MainView> MainViewAfterLogin(Station station, string user, string password)
    {
        await StationTests.Login(await StationTests.LoginPage(station), user, password);
        return await station.PageIs<MainView>();
    }

    private static MenuItemViewModel Entry(MainViewViewModel main, string key) =>
        main.Menus.MenuItems.SelectMany(m => m.Children.Prepend(m)).First(m => m.Key == key);

    private static T Shown<T>(MainView view) where T : Control =>
        view.GetVisualDescendants().OfType<T>().FirstOrDefault();

    [AvaloniaFact]
    public async Task RoleMenuOpensItsFirstEntryAndNavigatesByKey()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station, "admin", "admin123");
        var main = (MainViewViewModel)view.DataContext!;

        Assert.Equal(["My Desktop", "DeliveryList", "ReceiveList", "DeliveryOperation", "ReceiveOperation-2",
            "TransportModeOperation", "System", "SettingPrint"], main.Menus.MenuItems.Select(m => m.Key ?? m.Children[0].Key));
        Entry(main, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        Entry(main, "System").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<SystemAbout>(view) != null);
    }

    [AvaloniaFact]
    public async Task DefaultMenuWithoutRoleMenusAndUnknownKeysKeepThePage()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        await station.PageIs<LicenseInfo>();
        UApp.Menus = null;
        station.MainUI.LoadUserControl(UserControlView.MainView);
        var view = await station.PageIs<MainView>();
        var main = (MainViewViewModel)view.DataContext!;

        Entry(main, "System").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<SystemAbout>(view) != null);
        Entry(main, "Logs").ActivateCommand.Execute(null);
        main.Menus.MenuItems.First(m => m.IsSeparator).ActivateCommand.Execute(null);
        Assert.NotNull(Shown<SystemAbout>(view));
    }

    [AvaloniaFact]
    public async Task ChosenThemeIsAppliedAndSaved()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var main = ((MainWindowViewModel)station.Window.DataContext!).MainViewViewModel;

        main.SelectedTheme = main.Themes.First(t => t.Name == "Dark");

        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);
        await Station.Until(() => File.ReadAllText(station.ConfigFile).Contains("\"Dark\""));
        Assert.Equal("Dark", ConfigUtils.GetAppConfig().Theme);
        Application.Current.RequestedThemeVariant = ThemeVariant.Default;
    }

    [AvaloniaFact]
    public async Task TransportModeShowsTheStandInsDataAndSendsAFullChoice()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station, "admin", "admin123");
        Entry((MainViewViewModel)view.DataContext!, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        var page = Shown<TransportModeOperation>(view);
        var viewModel = (TransportModeOperationViewModel)page.DataContext!;
        IconButton Button(string panel, string content) => page.FindControl<WrapPanel>(panel)!.Children
            .OfType<IconButton>().FirstOrDefault(b => Equals(b.Content, content));
        await Station.Until(() => Button("PodListPanel", "105:1") != null && Button("StationListPanel", "4#5") != null
                                  && Button("BotListPanel", "1") != null);
        Assert.Null(Button("StationListPanel", "1#1"));

        viewModel.StartTransportModeCommand.Execute(null);
        await Station.Until(() => station.Window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Please select a pod first"));

        foreach (var (panel, content) in new[] { ("PodListPanel", "105:1"), ("StationListPanel", "4#5"), ("BotListPanel", "1") })
        {
            Button(panel, content)!.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));
        }
        Assert.Equal((105, 5, 1), (viewModel.SelectPodId, viewModel.SelectStationId, viewModel.SelectBotId));
        viewModel.StartTransportModeCommand.Execute(null);

        await Station.Until(() => viewModel.SelectBotId == null);
        Assert.Equal(105, station.Server.State.Bots.First(b => b.BotId == 1).TaskPodID);
        // The bot list keeps its buttons while the bot count is unchanged; busy bots' pods show as current tasks.
        await Station.Until(() => Equals(Button("CurrentTaskPodPanel", "105")?.Background, Brushes.Red));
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
        Entry(main, "TransportModeOperation").ActivateCommand.Execute(null);
        await Station.Until(() => Shown<TransportModeOperation>(view) != null);
        var page = Shown<TransportModeOperation>(view);
        var viewModel = (TransportModeOperationViewModel)page.DataContext!;
        (viewModel.SelectPodId, viewModel.SelectStationId, viewModel.SelectBotId) = (105, 5, 1);

        viewModel.StartTransportModeCommand.Execute(null);
        int Toasts() => station.Window.GetVisualDescendants().OfType<TextBlock>().Count(t => t.Text == "Transport Order Received Success");
        await Station.Until(() => Toasts() > 0);
        Assert.Equal(1, Toasts());
        // Only a later poll of the page shown again brings the bot's new task.
        await Station.Until(() => page.FindControl<WrapPanel>("CurrentTaskPodPanel")!.Children.OfType<IconButton>().Any(b => Equals(b.Content, "105")));
    }
}

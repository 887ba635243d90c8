using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using WmsCircle;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsServerStandIn;
using WmsStationUI.Controls;
using WmsStationUI.Pages.Order;
using WmsStationUI.Pages.Order.Drawer;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Order;
using WmsStationUI.Views;
using WmsStationUI.Views.Common.UserControls;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// The delivery order screens against the stand-in: the list (pages, number search, drawer, archive),
/// an order's lines in the list's pane and on the DeliveryItem page, and scanning a line.
/// </summary>
public class DeliveryOrderTests
{
    /// <summary>
    /// Flattens the menu one level deep, with each parent placed before its children, so a key can
    /// name a top item or a child. It runs that item's command, then waits until a loaded T is in
    /// the main view's visual tree.
    /// </summary>
    private static async Task<T> Open<T>(Station station, string key) where T : Control
    {
        await StationTests.Login(await StationTests.LoginPage(station), "admin", "admin123");
        var view = await station.PageIs<MainView>();
        var main = (MainViewViewModel)view.DataContext!;
        main.Menus.MenuItems.SelectMany(m => m.Children.Prepend(m)).First(m => m.Key == key).ActivateCommand.Execute(null);
        await Station.Until(() => view.GetVisualDescendants().OfType<T>().Any(p => p.IsLoaded));
        return view.GetVisualDescendants().OfType<T>().First();
    }

    private static async Task<(DeliveryList Page, DeliveryListViewModel ViewModel)> OpenList(Station station)
    {
        var page = await Open<DeliveryList>(station, "DeliveryList");
        var viewModel = (DeliveryListViewModel)page.DataContext!;
        // Waits for a non-empty grid and a load that is not in progress; the != true test also
        // lets a null flag through.
        await Station.Until(() => viewModel.GridData?.Count > 0 && viewModel.IsLoadingOrder != true);
        return (page, viewModel);
    }

    /// <summary>The live orders of the configured station group 1, in the stand-in's order.</summary>
    private static List<string> GroupOneOrders(Station station, bool archived = false) =>
        (archived ? station.Server.State.ArchivedDeliveryOrders : station.Server.State.DeliveryOrders)
        .Select(d => d.Order).Where(o => o.StationGroupID == "1")
        .OrderByDescending(o => o.Priority).ThenBy(o => o.RequestNo, StringComparer.Ordinal)
        .Select(o => o.RequestNo).ToList();

    private static List<string> Shown(DeliveryListViewModel viewModel) =>
        viewModel.GridData!.Select(o => o.RequestNo).ToList();

    /// <summary>
    /// Picks the first pager button whose content is exactly the given text, skipping any matching
    /// button inside a ListBox, and raises Click on it directly instead of using real pointer
    /// input.
    /// </summary>
    private static void Click(DeliveryList page, string text) =>
        page.GetVisualDescendants().OfType<PaginationButton>()
            .First(b => Equals(b.Content, text) && b.FindAncestorOfType<ListBox>() == null)
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    private static List<string> LinesOf(Station station, string requestNo, bool archived = false) =>
        (archived ? station.Server.State.ArchivedDeliveryOrders : station.Server.State.DeliveryOrders)
        .First(d => d.Order.RequestNo == requestNo).Items.Select(i => i.ProductCode).ToList();

    [AvaloniaFact]
    public async Task DeliveryListShowsTheFirstPageOfTheGroupWithItsTotalAndPageText()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (page, viewModel) = await OpenList(station);
        var orders = GroupOneOrders(station);

        // Pages hold ten orders, so the first page is the first ten of the expected order.
        Assert.Equal(orders.Take(10), Shown(viewModel));
        // Ceiling division: 25 orders give (25 + 9) / 10 = 3 pages, and 30 orders also give 3.
        Assert.Equal((orders.Count + 9) / 10, viewModel.DeliveryPageTotalCount);
        // The divider text is built from the order total and the current page, which is 1 after a
        // load.
        Assert.Equal(string.Format(ResLanguage.PaginationDividerContest, orders.Count, 1), viewModel.DeliveryDividerContent);
        Assert.NotNull(page.FindControl<DeliveryTabItemDetails>("DeliveryTabItemDetails"));
        // Only the live list shows until archive mode is switched on.
        Assert.Equal((true, false), (page.FindControl<ListBox>("DeliveryListBox")!.IsVisible, page.FindControl<ListBox>("ArchiveListBox")!.IsVisible));
    }

    /// <summary>Expands the shown card of <paramref name="requestNo"/>; the product codes of its line grid.</summary>
    private static async Task<List<string>> ExpandedLines(DeliveryList page, string requestNo)
    {
        // Finds the card by its bound order, so only an order on the current page can be expanded.
        var card = page.FindControl<ListBox>("DeliveryListBox")!.GetVisualDescendants().OfType<Expander>()
            .First(x => ((VDelivery)x.DataContext!).RequestNo == requestNo);
        card.IsExpanded = true;
        // The line grid appears only after expanding, so the test waits until it is loaded before
        // reading its items.
        await Station.Until(() => card.GetVisualDescendants().OfType<DataGrid>().Any(g => g.IsLoaded));
        return card.GetVisualDescendants().OfType<DataGrid>().First().ItemsSource!.Cast<DeliveryItem>().Select(i => i.ProductCode).ToList();
    }

    [AvaloniaFact]
    public async Task PagerMovesFirstPreviousNextLastWithinThePages()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (page, viewModel) = await OpenList(station);
        var orders = GroupOneOrders(station);
        var last = (orders.Count + 9) / 10;
        // At least three pages, so the first, a middle and the last page are all different; that
        // needs 21 or more orders.
        Assert.True(last >= 3);

        Assert.Equal(LinesOf(station, orders[0]), await ExpandedLines(page, orders[0]));
        // The button texts are next, last, previous and first page, as the test name lists them.
        Click(page, "下一页");
        await Station.Until(() => viewModel.DeliveryPageIndex == 2 && Shown(viewModel).SequenceEqual(orders.Skip(10).Take(10)));
        // An expanded card shows its order's lines, on every page.
        Assert.Equal(LinesOf(station, orders[11]), await ExpandedLines(page, orders[11]));
        Click(page, "尾页");
        // The last page shows the remainder: with 25 orders, Skip(20) leaves 5.
        await Station.Until(() => viewModel.DeliveryPageIndex == last && Shown(viewModel).SequenceEqual(orders.Skip((last - 1) * 10)));
        // Next on the last page must do nothing. If it moved past the end, the Previous after it
        // would land back on the last page instead of last - 1.
        Click(page, "下一页");
        Click(page, "上一页");
        await Station.Until(() => viewModel.DeliveryPageIndex == last - 1 && Shown(viewModel).SequenceEqual(orders.Skip((last - 2) * 10).Take(10)));
        Click(page, "首页");
        await Station.Until(() => viewModel.DeliveryPageIndex == 1 && Shown(viewModel).SequenceEqual(orders.Take(10)));
        Click(page, "上一页");
        // Previous on page 1 gives nothing to poll for, so the test waits a fixed time and drains
        // the UI queue before checking that the page and the divider are unchanged.
        await Task.Delay(200);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(1, viewModel.DeliveryPageIndex);
        Assert.Equal(string.Format(ResLanguage.PaginationDividerContest, orders.Count, 1), viewModel.DeliveryDividerContent);
    }

    [AvaloniaFact]
    public async Task ChoosingAnOrderCardShowsItsLinesInTheDetailPane()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (page, viewModel) = await OpenList(station);
        // The shared details view model of the list's pane, taken from WindowHelper.
        var details = WindowHelper.TabItemDetailsViewModel;
        // After a load the first order is shown.
        await Station.Until(() => details.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, viewModel.GridData![0].RequestNo)) == true);

        // A click on a card's header chooses it.
        var chosen = viewModel.GridData![1];
        // The first ToggleButton in the card's visual tree is the header that the user clicks.
        page.FindControl<ListBox>("DeliveryListBox")!.GetVisualDescendants().OfType<Expander>()
            .First(x => x.DataContext == chosen).GetVisualDescendants().OfType<ToggleButton>().First()
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // Checked at once after the click, with no wait, so the choice is made synchronously.
        Assert.Same(chosen, page.FindControl<ListBox>("DeliveryListBox")!.SelectedItem);

        await Station.Until(() => details.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, chosen.RequestNo)) == true);
        Assert.Equal(chosen.RequestNo, details.OrderDeliveryItemTitle.Id);
        Assert.Same(details, page.FindControl<Control>("DeliveryTabItemDetails")!.DataContext);
        // Choosing a line fills OrderDeliveryItem, whose barcode must be that line's product
        // barcode.
        details.SelectedItem = details.GridData![0];
        Assert.Equal(details.GridData[0].ProductBarcode, details.OrderDeliveryItem!.Barcode);
    }

    [AvaloniaFact]
    public async Task SearchByNumberListsOnlyMatchingOrders()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (_, viewModel) = await OpenList(station);

        // A lowercase number still finds DO-1007, so the match does not depend on case.
        viewModel.OrderSearchNumber = "do-1007";
        await viewModel.SearchCommand.ExecuteAsync(null);

        Assert.Equal(["DO-1007"], Shown(viewModel));
        Assert.Equal(1, viewModel.DeliveryPageTotalCount);
        Assert.Equal(string.Format(ResLanguage.PaginationDividerContest, 1, 1), viewModel.DeliveryDividerContent);
    }

    [AvaloniaFact]
    public async Task DrawerSearchReachesOnlyTheListWithItsHostAndPagingKeepsItsFilters()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (page, viewModel) = await OpenList(station);

        viewModel.MoreCommand.Execute(null);
        await Station.Until(() => page.GetVisualDescendants().OfType<DeliveryListDrawer>().Any());
        var drawer = (DeliveryListDrawerViewModel)page.GetVisualDescendants().OfType<DeliveryListDrawer>().First().DataContext!;
        Assert.Equal("Delivery Search", drawer.DeliverySearchDrawerTitle);
        // The delivery types load in the background, so the test waits for all three.
        await Station.Until(() => drawer.DeliveryTypeList.Count == 3);
        // No group is chosen, yet the expected list keeps group 1 only, so the search stays within
        // the configured group.
        drawer.StationGroupListSelectItem = null;
        // UN_ASSIGN is matched against status id 0 in the expected list below.
        drawer.OrderStateListSelectItem = nameof(TaskV2Status.UN_ASSIGN);
        drawer.DeliveryTypeListSelectItem = drawer.DeliveryTypeList.First(t => t.DeliveryTypeID == 2);
        // Both bounds count: an order dated 2025-01-08 is included.
        drawer.StartDate = new DateTime(2025, 1, 6);
        drawer.EndDate = new DateTime(2025, 1, 8);
        drawer.SearchCommand.Execute(null);

        // Both sides are sorted, because only which orders appear is checked here, not their
        // order.
        var expected = station.Server.State.DeliveryOrders.Select(d => d.Order)
            .Where(o => o.StationGroupID == "1" && o.TaskStatusID == 0 && o.DeliveryTypeID == 2 &&
                        string.CompareOrdinal(o.OrderDate, "2025-01-06") >= 0 && string.CompareOrdinal(o.OrderDate, "2025-01-08") <= 0)
            .Select(o => o.RequestNo).Order(StringComparer.Ordinal).ToList();
        // Guards against an empty expectation, which would pass without testing anything.
        Assert.NotEmpty(expected);
        await Station.Until(() => Shown(viewModel).Order(StringComparer.Ordinal).SequenceEqual(expected));
        await Station.Until(() => !page.GetVisualDescendants().OfType<DeliveryListDrawer>().Any());

        // Another list's host id leaves this list alone.
        MApp.Send(new DeliveryPageSearch(new DeliveryPageRequest { RequestNo = "DO-1001" }, "DeliveryUnAssignListHost"));
        await Task.Delay(300);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(expected, Shown(viewModel).Order(StringComparer.Ordinal));

        // Group 1 alone with this list's host id brings back the full group: three pages with ten
        // rows on the first.
        MApp.Send(new DeliveryPageSearch(new DeliveryPageRequest { StationGroupId = 1 }, "DeliveryListHost"));
        await Station.Until(() => viewModel.DeliveryPageTotalCount == 3 && viewModel.GridData!.Count == 10);
        // The pager keeps the last search's filters and changes only the page.
        Click(page, "尾页");
        // Page 3 holds the orders from the 21st on, so the group has between 21 and 30 orders
        // here.
        await Station.Until(() => viewModel.DeliveryPageIndex == 3 && Shown(viewModel).SequenceEqual(GroupOneOrders(station).Skip(20)));
    }

    [AvaloniaFact]
    public async Task ArchiveModeSearchesArchivedOrdersAndShowsTheirLines()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (_, viewModel) = await OpenList(station);
        var archived = GroupOneOrders(station, archived: true);

        viewModel.IsArchive = true;
        // Switching to archive mode empties the grid at once, before any search.
        Assert.Empty(viewModel.GridData!);
        viewModel.ArchiveMoreCommand.Execute(null);
        Assert.Equal("取消", viewModel.ArchiveOrderStateListSelectItem);
        viewModel.ArchiveOrderStateListSelectItem = null;
        await viewModel.ArchiveSearchCommand.ExecuteAsync(null);

        Assert.Equal(archived, Shown(viewModel));
        Assert.Equal(string.Format(ResLanguage.PaginationDividerContest, archived.Count, 1), viewModel.ArchiveDeliveryDividerContent);
        // All archived orders of the group fit on one page.
        Assert.Equal(1, viewModel.ArchiveDeliveryPageTotalCount);
        var details = WindowHelper.TabItemDetailsViewModel;
        // The pane then shows the first archived order's lines, read from the archived set and not
        // the live one.
        await Station.Until(() => details.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, archived[0], archived: true)) == true);

        // Cancelled archived orders only.
        viewModel.ArchiveOrderStateListSelectItem = "取消";
        await viewModel.ArchiveSearchCommand.ExecuteAsync(null);
        Assert.Equal(station.Server.State.ArchivedDeliveryOrders.Select(d => d.Order)
            .Where(o => o.StationGroupID == "1" && o.TaskStatusID == (int)TaskV2Status.CANCEL).Select(o => o.RequestNo).Order(),
            Shown(viewModel).Order());

        viewModel.IsArchive = false;
        // Leaving archive mode reloads the first live page.
        await Station.Until(() => Shown(viewModel).SequenceEqual(GroupOneOrders(station).Take(10)));
    }

    private static async Task<(DeliveryTabItemDetails Control, DeliveryTabItemDetailsViewModel ViewModel)> OpenItemPage(Station station)
    {
        var page = await Open<DeliveryItemDetails>(station, "DeliveryItem");
        var control = page.FindControl<DeliveryTabItemDetails>("DeliveryTabItemDetails")!;
        await Station.Until(() => control.IsLoaded);
        return (control, (DeliveryTabItemDetailsViewModel)control.DataContext!);
    }

    [AvaloniaFact]
    public async Task DeliveryItemPageShowsTheLinesOfATypedNumber()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (_, viewModel) = await OpenItemPage(station);
        // The item page has its own view model, not the shared one behind the list's pane.
        Assert.NotSame(WindowHelper.TabItemDetailsViewModel, viewModel);

        // Typed in lowercase; the title's Id comes back as DO-1003.
        viewModel.RequestNo = "do-1003";
        viewModel.SearchCommand.Execute(null);

        await Station.Until(() => viewModel.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, "DO-1003")) == true);
        Assert.Equal("DO-1003", viewModel.OrderDeliveryItemTitle.Id);
        // NotEqual(true) accepts both false and null once the lines are shown.
        Assert.NotEqual(true, viewModel.IsLoadingOrder);

        // An unknown number shows no lines.
        viewModel.RequestNo = "DO-0000";
        viewModel.SearchCommand.Execute(null);
        // An unknown number ends with an empty grid and a loading flag that is false, not null.
        await Station.Until(() => viewModel.GridData?.Count == 0 && viewModel.IsLoadingOrder == false);
    }

    [AvaloniaFact]
    public async Task UpdateParameterReadsLiveLinesForOperationTypesAndArchivedLinesForTheArchive()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (control, viewModel) = await OpenItemPage(station);
        var archivedNo = station.Server.State.ArchivedDeliveryOrders[0].Order.RequestNo;

        // The two operation types read live lines and ArchiveDelivery reads archived ones; the
        // last argument is 0 in every call here.
        control.UpdateParameter("DO-1001", DeliveryArchiveType.UnPicking, 0);
        await Station.Until(() => viewModel.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, "DO-1001")) == true);
        control.UpdateParameter(archivedNo, DeliveryArchiveType.ArchiveDelivery, 0);
        await Station.Until(() => viewModel.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, archivedNo, archived: true)) == true);
        // The same control and view model show the next order again.
        control.UpdateParameter("DO-1001", DeliveryArchiveType.DeliveryPicking, 0);
        await Station.Until(() => viewModel.GridData?.Select(i => i.ProductCode).SequenceEqual(LinesOf(station, "DO-1001")) == true);
        Assert.Same(viewModel, control.DataContext);
    }

    [AvaloniaFact]
    public async Task ScanningSelectsTheLineByBarcodeOrByProductCode()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var (control, viewModel) = await OpenItemPage(station);
        // DO-1003 has three lines, and the scans below pick the second and third.
        control.UpdateParameter("DO-1003", DeliveryArchiveType.Delivery, 0);
        await Station.Until(() => viewModel.GridData?.Count == 3);
        var grid = control.GetDataGrid();
        // The grid must hold focus for the simulated keys to reach it.
        Assert.True(grid.Focus());
        var window = station.Window;

        void Type(string text)
        {
            foreach (var c in text)
            {
                // Each character is sent as text with Key.None, the way a scanner types, followed
                // by its release.
                window.KeyPress(Key.None, RawInputModifiers.None, PhysicalKey.None, c.ToString());
                window.KeyRelease(Key.None, RawInputModifiers.None, PhysicalKey.None, c.ToString());
            }
        }

        var byBarcode = viewModel.GridData![1];
        Type(byBarcode.ProductBarcode);
        // Enter ends the scan at once.
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, "\r");
        await Station.Until(() => viewModel.SelectedItem == byBarcode);

        // Without the closing Enter the scan ends after the pause; the code matches in any case. A
        // stall of the test host longer than the pause splits a scan, so it is tried again then.
        var byCode = viewModel.GridData[2];
        // Up to three tries, each polling 80 times every 25 ms, about two seconds. The code is
        // typed in lowercase and still matches.
        for (var attempt = 0; attempt < 3 && viewModel.SelectedItem != byCode; attempt++)
        {
            Type(byCode.ProductCode.ToLowerInvariant());
            for (var i = 0; i < 80 && viewModel.SelectedItem != byCode; i++)
            {
                await Task.Delay(25);
                Dispatcher.UIThread.RunJobs();
            }
        }
        Assert.Same(byCode, viewModel.SelectedItem);

        // A code that matches no line, followed by Enter, must leave the earlier selection in
        // place. There is nothing to poll for, so the test waits one second instead.
        Type("NO-SUCH-CODE");
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, "\r");
        await Task.Delay(1000);
        Dispatcher.UIThread.RunJobs();
        Assert.Same(byCode, viewModel.SelectedItem);
    }
}

/*
 * Drives the station's order pages through their view models and named controls, and checks the
 * request numbers, page dividers and tabs that each search produces against the seed orders of the
 * server that Station starts. Each test starts its own Station, logs in as admin and opens a page
 * by its menu key through Open, then sets filter properties and executes commands. Searches answer
 * asynchronously, so Answered and Station.Until run the UI dispatcher until IsLoadingOrder becomes
 * false or the expected rows appear. PageSize writes the list page sizes into the process-wide
 * WmsConfig before the station starts, and a test that lowers them sets them back to 10 at its
 * end.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Receive;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsStationUI.Pages.Order;
using WmsStationUI.Pages.Order.Drawer;
using WmsStationUI.Pages.OrderUnAssign;
using WmsStationUI.Pages.OrderUnAssign.Drawer;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Order;
using WmsStationUI.ViewModels.OrderUnAssign;
using WmsStationUI.Views;
using Xunit;

namespace WmsStation.Tests;

/// <summary>
/// The receive list, the unassigned delivery and receive lists, their drawers and the item pages,
/// against the stand-in's seed orders.
/// </summary>
public class ReceiveOrderTests
{
    /// <summary>
    /// Gets from the licence page to the login page through StationTests.LoginPage, logs in as
    /// admin and waits until MainView is the loaded page, because every order page is reached from
    /// the main view's menu.
    /// </summary>
    private static async Task<MainView> MainViewAfterLogin(Station station)
    {
        await StationTests.Login(await StationTests.LoginPage(station), "admin", "admin123");
        return await station.PageIs<MainView>();
    }

    /// <summary>
    /// Opens a page the way a menu click would, then waits for it to load and returns it.
    /// </summary>
    private static async Task<T> Open<T>(MainView view, string key) where T : Control
    {
        var main = (MainViewViewModel)view.DataContext!;
        // Flattens the menu tree by one level, with each top item followed by its children, and
        // runs the activate command of the first entry with the key; a key with no entry makes
        // First throw.
        main.Menus.MenuItems.SelectMany(m => m.Children.Prepend(m)).First(m => m.Key == key).ActivateCommand.Execute(null);
        // Waits until a control of type T appears under the view and is loaded, and reports the
        // key if it never does; the first matching control found is then returned.
        await Station.Until(() => view.GetVisualDescendants().OfType<T>().FirstOrDefault() is { IsLoaded: true }, () => key);
        return view.GetVisualDescendants().OfType<T>().First();
    }

    /// <summary>A click: the button's command, or its Click handler when it has none.</summary>
    private static void Click(Control page, string name)
    {
        var button = page.FindControl<Button>(name)!;
        // A button bound to a command is driven through that command with its own
        // CommandParameter; a button without one is clicked by raising ClickEvent, which reaches
        // handlers wired in code-behind.
        if (button.Command != null)
        {
            button.Command.Execute(button.CommandParameter);
        }
        else
        {
            button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
    }

    /// <summary>
    /// True means a request is still running and null means no search has run yet (the host-id test
    /// relies on that), so only false counts as an answer.
    /// </summary>
    private static Task Answered(Func<bool?> isLoading) => Station.Until(() => isLoading() == false);

    /// <summary>
    /// Searches the whole main view rather than the page that opened the drawer, and waits for it
    /// because the drawer is not there synchronously after the click.
    /// </summary>
    private static async Task<TDrawer> Drawer<TDrawer>(MainView view) where TDrawer : Control
    {
        await Station.Until(() => view.GetVisualDescendants().OfType<TDrawer>().Any());
        return view.GetVisualDescendants().OfType<TDrawer>().First();
    }

    /// <summary>
    /// Builds the expected divider text from the localized format: the first argument is the total
    /// row count and the second the current page, so Divider(11, 4) is 11 rows shown on page 4.
    /// </summary>
    private static string Divider(int total, int page) => string.Format(ResLanguage.PaginationDividerContest, total, page);

    /// <summary>
    /// Both list page sizes are read from these two configuration keys, so a call changes the size
    /// for the receive and delivery lists alike until it is loaded again.
    /// </summary>
    private static void PageSize(int size) => WmsConfig.LoadConfig(
    [
        new WmsCircle.DataPack.System.ConfigItem { ConfigKey = "RECEIVE_LIST_PAGE", ConfigValue = size.ToString() },
        new WmsCircle.DataPack.System.ConfigItem { ConfigKey = "DELIVERY_LIST_PAGE", ConfigValue = size.ToString() }
    ]);

    // ---- one test per job ----

    [AvaloniaFact]
    public async Task ReceiveListSearchesByGroupStatusNumberAndProduct()
    {
        // Set before the station starts so that the list reads ten rows a page when it opens.
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveList>(view, "ReceiveList");
        var vm = (ReceiveListViewModel)page.DataContext!;

        // The page fills in the station group itself; the test only checks that group 2 is
        // selected before the search.
        Assert.Equal(2, vm.StationGroupListSelectItem!.StationGroupID);
        vm.OrderStateListSelectItem = "UN_ASSIGN";
        page.FindControl<Button>("SearchButton")!.Command!.Execute(null);
        await Answered(() => vm.IsLoadingOrder);

        // Eight unassigned receive orders fit on one 10-row page, so the divider reads 8 rows on
        // page 1 and the page count is 1; the expected order is the server's and not sorted by
        // number.
        Assert.Equal(["RO-2008", "RO-2003", "RO-2001", "RO-2002", "RO-2005", "RO-2006", "RO-2009", "RO-2010"],
            vm.GridData.Select(r => r.RequestNo));
        // The grid is bound to the same collection the view model fills, so the rows checked above
        // are the rows on screen.
        Assert.Same(vm.GridData, page.FindControl<DataGrid>("ReceiveGrid")!.ItemsSource);
        Assert.Equal(Divider(8, 1), page.FindControl<TextBlock>("ReceiveDividerText")!.Text);
        Assert.Equal(1, vm.ReceivePageTotalCount);

        // A partial number is enough: "2003" finds RO-2003 alone.
        vm.RequestNo = "2003";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2003"], vm.GridData.Select(r => r.RequestNo));

        // The number is cleared first so that the product search is not also narrowed to RO-2003.
        vm.RequestNo = null;
        vm.ProductCode = "PRD-004";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2001", "RO-2006"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal(Divider(2, 1), vm.ReceiveDividerContent);
    }

    [AvaloniaFact]
    public async Task ReceiveListDrawerSearchesWithItsFilters()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveList>(view, "ReceiveList");
        var vm = (ReceiveListViewModel)page.DataContext!;

        // MoreButton opens the drawer, whose view model carries its own group, state and date
        // filters.
        Click(page, "MoreButton");
        var drawer = (ReceiveListDrawerViewModel)(await Drawer<ReceiveListDrawer>(view)).DataContext!;
        Assert.Equal(2, drawer.StationGroupListSelectItem.StationGroupID);
        drawer.OrderStateListSelectItem = "UN_ASSIGN";
        drawer.StartDate = new DateTime(2025, 1, 7);
        drawer.EndDate = new DateTime(2025, 1, 8);
        drawer.SearchCommand.Execute(null);

        // The drawer search closes the drawer and then refills the list, and both are awaited
        // because neither happens synchronously.
        await Station.Until(() => !view.GetVisualDescendants().OfType<ReceiveListDrawer>().Any());
        // The date range keeps three of the eight unassigned orders, and the divider follows with
        // 3 rows on page 1.
        await Station.Until(() => vm.GridData.Select(r => r.RequestNo).SequenceEqual(["RO-2003", "RO-2005", "RO-2006"]));
        Assert.Equal(Divider(3, 1), vm.ReceiveDividerContent);
    }

    [AvaloniaFact]
    public async Task ReceiveOrderOpensInItsOwnClosableTab()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveList>(view, "ReceiveList");
        var vm = (ReceiveListViewModel)page.DataContext!;
        vm.OrderStateListSelectItem = "UN_ASSIGN";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        var tabs = page.FindControl<TabControl>("ReceiveTabControl")!;

        // A click in the request number column of the grid.
        var grid = page.FindControl<DataGrid>("ReceiveGrid")!;
        // The first column (the request number) becomes current with the row.
        grid.SelectedItem = vm.GridData.First(r => r.RequestNo == "RO-2003");

        // Selecting a row opens a details tab next to the list tab at index 0, and that new tab at
        // index 1 is selected.
        Assert.Equal(2, tabs.ItemCount);
        Assert.Equal(1, tabs.SelectedIndex);
        var details = (ReceiveTabItemDetails)((TabItem)tabs.Items[1]!).Content!;
        var lines = (ReceiveTabItemDetailsViewModel)details.DataContext!;
        // The order lines load after the tab appears, so the count is awaited; Order() makes the
        // product check independent of line order.
        await Station.Until(() => lines.GridData.Count == 3);
        Assert.Equal(["PRD-003", "PRD-005", "PRD-006"], lines.GridData.Select(l => l.ProductCode).Order());
        Assert.Equal("RO-2003", lines.RequestNo);
    }

    [AvaloniaFact]
    public async Task ReceiveItemPageShowsTheLinesOfATypedNumber()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        // The item page hosts a ReceiveTabItemDetails, which carries the number box, the search
        // button and the line grid.
        var page = await Open<ReceiveItemDetails>(view, "ReceiveItem");
        var details = page.GetVisualDescendants().OfType<ReceiveTabItemDetails>().First();
        var lines = (ReceiveTabItemDetailsViewModel)details.DataContext!;

        // Text typed into RequestNoBox reaches the view model through its binding, so the search
        // command uses that number.
        details.FindControl<TextBox>("RequestNoBox")!.Text = "RO-2001";
        details.FindControl<Button>("SearchButton")!.Command!.Execute(null);

        await Answered(() => lines.IsLoadingOrder);
        Assert.Equal(["PRD-001", "PRD-004"], lines.GridData.Select(l => l.ProductCode).Order());
        Assert.Same(lines.GridData, details.FindControl<DataGrid>("ItemGrid")!.ItemsSource);
    }

    [AvaloniaFact]
    public async Task UnassignedReceiveListSearchesAndPages()
    {
        // At three rows a page the 11 unassigned receive orders take four pages (3 + 3 + 3 + 2),
        // so the page count is 4 and the divider shows 11 rows on page 1.
        PageSize(3);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveUnAssignList>(view, "UnAssignReceieList");
        var vm = (ReceiveUnAssignListViewModel)page.DataContext!;

        Click(page, "SearchButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2008", "RO-2003", "RO-2001"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal((4, Divider(11, 1)), (vm.ReceivePageTotalCount, page.FindControl<TextBlock>("ReceiveDividerText")!.Text));

        // Each paging button issues a new request, so every move is awaited before its rows are
        // checked.
        Click(page, "PageNextButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2002", "RO-2004", "RO-2005"], vm.GridData.Select(r => r.RequestNo));
        // The last page is page 4 and holds only the remaining two orders, RO-2010 and RO-2011.
        Click(page, "PageLastButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2010", "RO-2011"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal(Divider(11, 4), vm.ReceiveDividerContent);
        // Previous from page 4 lands on page 3, which holds rows 7 to 9 of the 11.
        Click(page, "PagePreviousButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2006", "RO-2007", "RO-2009"], vm.GridData.Select(r => r.RequestNo));
        // First goes back to page 1, as the divider shows.
        Click(page, "PageFirstButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(Divider(11, 1), vm.ReceiveDividerContent);

        // A new search with a product barcode restarts the list and keeps two orders.
        vm.ProductBarcode = "6901234567893";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2001", "RO-2006"], vm.GridData.Select(r => r.RequestNo));
        // Restores the default size for the tests that follow, because WmsConfig is shared by the
        // whole process.
        PageSize(10);
    }

    [AvaloniaFact]
    public async Task UnassignedReceiveDrawerSearchesWithItsFilters()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveUnAssignList>(view, "UnAssignReceieList");
        var vm = (ReceiveUnAssignListViewModel)page.DataContext!;

        Click(page, "MoreButton");
        // The view is kept as well as its view model, because its search button is looked up
        // inside it.
        var drawerView = await Drawer<ReceiveUnAssignListDrawer>(view);
        var drawer = (ReceiveUnAssignListDrawerViewModel)drawerView.DataContext!;
        drawer.StartDate = new DateTime(2025, 1, 6);
        drawer.EndDate = new DateTime(2025, 1, 9);
        drawer.ProductCode = "PRD-005";
        // The search button is found by its localized caption and driven through its command.
        drawerView.GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, ResLanguage.Search)).Command!.Execute(null);

        // The date range together with PRD-005 leaves two orders; waiting for the exact list
        // covers the closing of the drawer and the reload.
        await Station.Until(() => vm.GridData.Select(r => r.RequestNo).SequenceEqual(["RO-2003", "RO-2007"]));
        // Once the rows match, the drawer has already closed, so a plain assertion is enough.
        Assert.False(view.GetVisualDescendants().OfType<ReceiveUnAssignListDrawer>().Any());
    }

    [AvaloniaFact]
    public async Task UnassignedReceiveOrderTabAndItemPage()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveUnAssignList>(view, "UnAssignReceieList");
        var vm = (ReceiveUnAssignListViewModel)page.DataContext!;
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);

        // SelectItemCommand takes the row and the header of the clicked column; the request number
        // column opens a details tab at index 1.
        vm.SelectItemCommand(vm.GridData.First(r => r.RequestNo == "RO-2006"), ResLanguage.RequestNo);
        var tabs = page.FindControl<TabControl>("ReceiveUnAssignTabControl")!;
        Assert.Equal((2, 1), (tabs.ItemCount, tabs.SelectedIndex));
        var lines = (ReceiveTabItemDetailsViewModel)((ReceiveUnAssignTabItemDetails)((TabItem)tabs.Items[1]!).Content!).DataContext!;
        // RO-2006 has four lines, which arrive after the tab is created.
        await Station.Until(() => lines.GridData.Count == 4);

        var item = await Open<ReceiveUnAssignItemDetails>(view, "UnAssignReceiveItem");
        var details = item.GetVisualDescendants().OfType<ReceiveUnAssignTabItemDetails>().First();
        // UpdateParameter sets the number and loads its lines directly, without going through the
        // number box.
        details.UpdateParameter("RO-2005");
        var typed = (ReceiveTabItemDetailsViewModel)details.DataContext!;
        await Answered(() => typed.IsLoadingOrder);
        Assert.Equal(["PRD-001", "PRD-008"], typed.GridData.Select(l => l.ProductCode).Order());
    }

    [AvaloniaFact]
    public async Task UnassignedDeliveryListSearchesAndPages()
    {
        // At four rows a page the 11 unassigned delivery orders take three pages (4 + 4 + 3), so
        // the page count is 3.
        PageSize(4);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<DeliveryUnAssignList>(view, "UnAssignDeliveryList");
        var vm = (DeliveryUnAssignListViewModel)page.DataContext!;

        Click(page, "SearchButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["DO-1005", "DO-1001", "DO-1003", "DO-1004"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal((3, Divider(11, 1)), (vm.DeliveryPageTotalCount, page.FindControl<TextBlock>("DeliveryDividerText")!.Text));
        Click(page, "PageNextButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["DO-1007", "DO-1008", "DO-1010", "DO-1011"], vm.GridData.Select(r => r.RequestNo));
        // The last page holds the remaining three orders.
        Click(page, "PageLastButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["DO-1012", "DO-1013", "DO-1014"], vm.GridData.Select(r => r.RequestNo));

        // Searching by account number returns to page 1 with three orders, which fit on a single
        // page.
        vm.AccountNumber = "ACC-001";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["DO-1001", "DO-1004", "DO-1013"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal(Divider(3, 1), vm.DeliveryDividerContent);
        // Restores the default page size shared by later tests.
        PageSize(10);
    }

    [AvaloniaFact]
    public async Task UnassignedDeliveryDrawerLoadsTheTypesAndSearchesWithItsFilters()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<DeliveryUnAssignList>(view, "UnAssignDeliveryList");
        var vm = (DeliveryUnAssignListViewModel)page.DataContext!;

        Click(page, "MoreButton");
        var drawer = (DeliveryUnAssignListDrawerViewModel)(await Drawer<DeliveryUnAssignListDrawer>(view)).DataContext!;
        // The delivery types arrive after the drawer opens; once they have loaded, the first type
        // in the list is the default selection.
        await Station.Until(() => drawer.DeliveryTypeList.Any(t => t.DeliveryTypeName == "Express"));
        Assert.Same(drawer.DeliveryTypeList[0], drawer.DeliveryTypeListSelectItem);
        // Choosing Express together with the date range leaves three orders.
        drawer.DeliveryTypeListSelectItem = drawer.DeliveryTypeList.First(t => t.DeliveryTypeName == "Express");
        drawer.StartDate = new DateTime(2025, 1, 6);
        drawer.EndDate = new DateTime(2025, 1, 10);
        drawer.SearchCommand.Execute(null);

        await Station.Until(() => vm.GridData.Select(r => r.RequestNo).SequenceEqual(["DO-1002", "DO-1006", "DO-1015"]));
        Assert.Equal(Divider(3, 1), vm.DeliveryDividerContent);
    }

    [AvaloniaFact]
    public async Task UnassignedDeliveryOrderTabAndItemPage()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<DeliveryUnAssignList>(view, "UnAssignDeliveryList");
        var vm = (DeliveryUnAssignListViewModel)page.DataContext!;
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);

        // Opens a details tab for DO-1007 as a click in its request number column would.
        vm.SelectItemCommand(vm.GridData.First(r => r.RequestNo == "DO-1007"), ResLanguage.RequestNo);
        var tabs = page.FindControl<TabControl>("DeliveryTabControl")!;
        Assert.Equal((2, 1), (tabs.ItemCount, tabs.SelectedIndex));
        var lines = (DeliveryUnAssignTabItemDetailsViewModel)((DeliveryUnAssignTabItemDetails)((TabItem)tabs.Items[1]!).Content!).DataContext!;
        // The lines of DO-1007 arrive after the tab is created, four of them.
        await Station.Until(() => lines.GridData.Count == 4);

        var item = await Open<DeliveryUnAssignItemDetails>(view, "UnAssignDeliveryItem");
        var details = item.GetVisualDescendants().OfType<DeliveryUnAssignTabItemDetails>().First();
        // Text typed into RequestNoBox reaches the view model through its binding before the
        // search command runs.
        details.FindControl<TextBox>("RequestNoBox")!.Text = "DO-1003";
        details.FindControl<Button>("SearchButton")!.Command!.Execute(null);
        var typed = (DeliveryUnAssignTabItemDetailsViewModel)details.DataContext!;
        await Answered(() => typed.IsLoadingOrder);
        Assert.Equal(["PRD-004", "PRD-005", "PRD-006"], typed.GridData.Select(l => l.ProductCode).Order());
    }

    // ---- rules ----

    [AvaloniaFact]
    public async Task SameOrderReusesItsTabOtherColumnsOpenNoneAndTheXClosesIt()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveList>(view, "ReceiveList");
        var vm = (ReceiveListViewModel)page.DataContext!;
        vm.OrderStateListSelectItem = "UN_ASSIGN";
        vm.SearchCommand.Execute(null);
        await Answered(() => vm.IsLoadingOrder);
        var tabs = page.FindControl<TabControl>("ReceiveTabControl")!;
        // Looks up a row of the current result by its request number.
        VReceive Row(string no) => vm.GridData.First(r => r.RequestNo == no);

        // A click in the status column opens nothing, so only the list tab remains.
        vm.SelectItemCommand(Row("RO-2001"), ResLanguage.Status);
        Assert.Equal(1, tabs.ItemCount);
        vm.SelectItemCommand(Row("RO-2001"), ResLanguage.RequestNo);
        vm.SelectItemCommand(Row("RO-2002"), ResLanguage.RequestNo);
        // Two different orders give two details tabs after the list tab, and the newest one, at
        // index 2, is selected.
        Assert.Equal((3, 2), (tabs.ItemCount, tabs.SelectedIndex));
        var first = ((TabItem)tabs.Items[1]!).Content;

        // RO-2001 again selects its existing tab at index 1 and keeps the same content control
        // instead of adding a fourth tab.
        vm.SelectItemCommand(Row("RO-2001"), ResLanguage.RequestNo);
        Assert.Equal((3, 1), (tabs.ItemCount, tabs.SelectedIndex));
        Assert.Same(first, ((TabItem)tabs.Items[1]!).Content);
        var lines = (ReceiveTabItemDetailsViewModel)((Control)first!).DataContext!;
        await Answered(() => lines.IsLoadingOrder);
        // The reused tab still holds the two lines of RO-2001.
        Assert.Equal(2, lines.GridData.Count);

        // Each tab header is a StackPanel that holds one close button and is named after the
        // request number, as the later check on Name shows.
        var header = (StackPanel)((TabItem)tabs.Items[1]!).Header!;
        // Closing the first details tab removes it, so the RO-2002 tab moves up to index 1.
        header.Children.OfType<Button>().Single().RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(2, tabs.ItemCount);
        Assert.Equal("RO-2002", ((StackPanel)((TabItem)tabs.Items[1]!).Header!).Name);
    }

    [AvaloniaFact]
    public async Task DrawerSearchReachesOnlyTheListWithItsHostIdAndPagingKeepsItsFilters()
    {
        PageSize(2);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        var page = await Open<ReceiveUnAssignList>(view, "UnAssignReceieList");
        var vm = (ReceiveUnAssignListViewModel)page.DataContext!;

        // Mimics the request a drawer would send: product PRD-001, page 1, two rows a page to
        // match the configured size.
        var request = new ReceivePageRequest { StationGroupId = -1, ProductCode = "PRD-001", CurrentPage = 1, EveryPageCount = 2 };
        // The message is addressed to another host id, so the unassigned list has to ignore it;
        // after a pause and a run of the dispatcher it has neither started loading (null) nor
        // filled any rows.
        WeakReferenceMessenger.Default.Send(new ReceivePageSearch(request, "ReceiveListHost"));
        await Task.Delay(200);
        Avalonia.Threading.Dispatcher.UIThread.RunJobs();
        Assert.Null(vm.IsLoadingOrder);
        Assert.Empty(vm.GridData);

        // The same request with this list's host id is taken up.
        WeakReferenceMessenger.Default.Send(new ReceivePageSearch(request, "ReceiveUnAssignListHost"));
        await Answered(() => vm.IsLoadingOrder);
        // PRD-001 in unassigned receive orders: RO-2001, RO-2005, RO-2010.
        Assert.Equal(["RO-2001", "RO-2005"], vm.GridData.Select(r => r.RequestNo));
        // Three matches at two rows a page give two pages, and the first page shows two of them.
        Assert.Equal(Divider(3, 1), vm.ReceiveDividerContent);

        // Next keeps the filter from the message: page 2 holds the remaining RO-2010 and the
        // divider reads 3 rows, page 2.
        Click(page, "PageNextButton");
        await Answered(() => vm.IsLoadingOrder);
        Assert.Equal(["RO-2010"], vm.GridData.Select(r => r.RequestNo));
        Assert.Equal(Divider(3, 2), vm.ReceiveDividerContent);
        // Restores the default page size shared by later tests.
        PageSize(10);
    }

    [AvaloniaFact]
    public async Task ListsStayApartAndWorkAgainOnASecondVisit()
    {
        PageSize(10);
        await using var station = await Station.StartAsync(deviceActive: true);
        var view = await MainViewAfterLogin(station);
        // The view model is kept to check later that leaving the page does not reset it.
        var receive = (ReceiveListViewModel)(await Open<ReceiveList>(view, "ReceiveList")).DataContext!;
        receive.OrderStateListSelectItem = "UN_ASSIGN";
        receive.RequestNo = "RO-2003";
        receive.SearchCommand.Execute(null);
        await Answered(() => receive.IsLoadingOrder);

        var page = await Open<ReceiveUnAssignList>(view, "UnAssignReceieList");
        var unassigned = (ReceiveUnAssignListViewModel)page.DataContext!;
        unassigned.SearchCommand.Execute(null);
        await Answered(() => unassigned.IsLoadingOrder);
        // Searching the unassigned list shows its own 11 orders and leaves the receive list's
        // single row untouched.
        Assert.Equal(Divider(11, 1), unassigned.ReceiveDividerContent);
        Assert.Equal(["RO-2003"], receive.GridData.Select(r => r.RequestNo));

        // Opening the receive list again from the menu gives a page bound to the same view model,
        // so filters and rows survive the visit.
        var second = await Open<ReceiveList>(view, "ReceiveList");
        Assert.Same(receive, second.DataContext);
        receive.RequestNo = "RO-2005";
        receive.SearchCommand.Execute(null);
        await Answered(() => receive.IsLoadingOrder);
        Assert.Equal(["RO-2005"], receive.GridData.Select(r => r.RequestNo));
        // A new receive search does not change the unassigned list's divider.
        Assert.Equal(Divider(11, 1), unassigned.ReceiveDividerContent);
        receive.SelectItemCommand(receive.GridData[0], ResLanguage.RequestNo);
        // The reopened page's tab control still reacts to SelectItemCommand and gains a details
        // tab.
        Assert.Equal(2, second.FindControl<TabControl>("ReceiveTabControl")!.ItemCount);
    }
}

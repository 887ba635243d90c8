/*
 * Runs the delivery and receive operation screens in Avalonia headless tests against the test
 * server. OpenAsync starts a Station, logs in as admin and opens a station group's menu entry; the
 * test then owns the station and disposes it with await using. The tests check that groups open
 * and close on the server, the status panel's counts, pause flags and heartbeat display, detail
 * tabs opened from the status grid, picking through the bins to completion with printing, bin
 * changes, the quantity dialog, that another group's pushes leave the screen alone, and the
 * receive flow. Replies come asynchronously, so most checks wait with Station.Until.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.VisualTree;
using CommunityToolkit.Mvvm.Messaging;
using Ursa.Controls;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Operation;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.Dialogs;
using WmsStationUI.Pages.Operation;
using WmsStationUI.Pages.Order;
using WmsStationUI.Pages.System;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Operation;
using WmsStationUI.Views;
using Xunit;

namespace WmsStation.Tests;

public class OperationTests
{
    /// <summary>
    /// The station is not disposed here; the caller takes it over.
    /// </summary>
    private static async Task<(Station Station, MainView View)> OpenAsync(string key)
    {
        var station = await Station.StartAsync(deviceActive: true);
        await StationTests.Login(await StationTests.LoginPage(station), "admin", "admin123");
        var view = await station.PageIs<MainView>();
        Navigate(view, key);
        return (station, view);
    }

    /// <summary>
    /// Flattens the menu one level, each top item followed by its children, and activates the first
    /// entry with the key.
    /// </summary>
    private static void Navigate(MainView view, string key) =>
        ((MainViewViewModel)view.DataContext!).Menus.MenuItems.SelectMany(m => m.Children.Prepend(m))
            .First(m => m.Key == key).ActivateCommand.Execute(null);

    /// <summary>
    /// Waits until some T in the visual tree is loaded, then returns the first T found.
    /// </summary>
    private static async Task<T> Shown<T>(MainView view) where T : Control
    {
        await Station.Until(() => view.GetVisualDescendants().OfType<T>().Any(c => c.IsLoaded), () => typeof(T).Name);
        return view.GetVisualDescendants().OfType<T>().First();
    }

    private static DeliveryStationStatus Status(DeliveryOperation page) =>
        page.FindControl<DeliveryStationStatus>("DeliveryOperationStationStatus")!;

    private static PickPalletOperation Pallet(DeliveryOperation page) =>
        page.FindControl<PickPalletOperation>("DeliveryPalletOperation")!;

    /// <summary>
    /// True when any server session has the group open in the server's handlers.
    /// </summary>
    private static bool HasOpen(Station station, int group) =>
        station.Server.Sessions.Any(s => station.Server.Handlers.HasOpen(s, group));

    /// <summary>
    /// Waits for the status to stop loading before starting, then until the start is done and at
    /// least one request number is listed.
    /// </summary>
    private static async Task<(DeliveryOperation Page, DeliveryStationStatusViewModel Status)> StartTaskAsync(MainView view)
    {
        var page = await Shown<DeliveryOperation>(view);
        var status = (DeliveryStationStatusViewModel)Status(page).DataContext!;
        await Station.Until(() => !status.IsLoading);
        status.BtnStartTaskCommand.Execute(null);
        await Station.Until(() => !status.StartTaskButtonIsLoading && status.RequestNoStatistics.Count > 0);
        return (page, status);
    }

    [AvaloniaFact]
    public async Task OpeningAStationGroupTellsTheServerAndLeavingClosesIt()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        await Shown<DeliveryOperation>(view);
        // Opening DeliveryOperation-1 opens group 1 on the server; going to System closes it.
        await Station.Until(() => HasOpen(station, 1));

        Navigate(view, "System");
        await Shown<SystemAbout>(view);
        await Station.Until(() => !HasOpen(station, 1));
    }

    [AvaloniaFact]
    public async Task StatusShowsPendingOrdersAndStartingTheTaskFillsTheGrid()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var page = await Shown<DeliveryOperation>(view);
        var status = (DeliveryStationStatusViewModel)Status(page).DataContext!;
        var border = Status(page).FindControl<Border>("OrderPickingStatusBorder")!;
        await Station.Until(() => !status.IsLoading);
        // 12 orders pending before the start; the task takes two of them, leaving 10.
        Assert.Equal(12, status.PendingOrderCount);
        // Before a task the border holds a TitleControl; after the start it holds the grid named
        // OrderPickingStatusGrid.
        Assert.IsType<TitleControl>(border.Child);

        status.BtnStartTaskCommand.Execute(null);
        // Checked right after Execute, before the reply arrives.
        Assert.True(status.StartTaskButtonIsLoading);
        await Station.Until(() => status.RequestNoStatistics.Count == 2 && !status.StartTaskButtonIsLoading);
        Assert.Equal(10, status.PendingOrderCount);
        Assert.Equal(["DO-1001", "DO-1009"], status.RequestNoStatistics.Select(s => s.RequestNo));
        Assert.Equal(4, status.ItemCount);
        Assert.Equal("OrderPickingStatusGrid", border.Child!.Name);
        Assert.Equal(Brushes.Green, status.StartTaskButtonBackgroundBrush);

        // The heartbeat shows the robots and maintenance.
        var bot = Status(page).FindControl<IconButton>("StatusBotStatusButton")!;
        var maintenance = Status(page).FindControl<IconButton>("MaintenanceStatus")!;
        // Both buttons and the clock are set by the heartbeat, so all three are awaited together.
        await Station.Until(() => !bot.IsLoading && !maintenance.IsLoading && status.Now != null);
        Assert.Equal(Brushes.Green, maintenance.Background);
        // Now is a clock time with two digits each for hours, minutes and seconds.
        Assert.Matches(@"^\d\d:\d\d:\d\d$", status.Now);
    }

    [AvaloniaFact]
    public async Task PauseAndPauseAfterOrderShowTheStateTheServerReports()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var page = await Shown<DeliveryOperation>(view);
        var status = (DeliveryStationStatusViewModel)Status(page).DataContext!;
        var pause = Status(page).FindControl<IconButton>("StatusPauseButton")!;
        var orderPause = Status(page).FindControl<IconButton>("StatusOrderCompletePauseButton")!;
        // Chartreuse shows an unset flag and Green a set one, as the waits below show.
        await Station.Until(() => Equals(pause.Background, Brushes.Chartreuse) && Equals(orderPause.Background, Brushes.Chartreuse));

        status.BtnShowStatusPauseCommand.Execute(null);
        Assert.True(pause.IsLoading);
        await Station.Until(() => Equals(pause.Background, Brushes.Green) && !pause.IsLoading);
        // The server's state for group 1 has the pause set; a second press clears it again.
        Assert.Equal(1, station.Server.State.OperationStateOf(1).PauseStatus);
        status.BtnShowStatusPauseCommand.Execute(null);
        await Station.Until(() => Equals(pause.Background, Brushes.Chartreuse));

        status.BtnOrderCompletePauseStatusCommand.Execute(null);
        await Station.Until(() => Equals(orderPause.Background, Brushes.Green));
        // Pause after order is its own flag: OrderStatus becomes 1 while PauseStatus stays 0.
        Assert.Equal((0, 1), (station.Server.State.OperationStateOf(1).PauseStatus, station.Server.State.OperationStateOf(1).OrderStatus));
    }

    [AvaloniaFact]
    public async Task AnOrderOfTheStatusGridOpensItsDetailTab()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var (page, status) = await StartTaskAsync(view);
        var tabs = page.FindControl<TabControl>("TabOperationControl")!;
        // Tab 0 holds the status grid, which must be shown for the grid to load.
        tabs.SelectedIndex = 0;
        await Station.Until(() => Status(page).GetVisualDescendants().OfType<DataGrid>().Any(g => g.IsLoaded));
        var grid = Status(page).GetVisualDescendants().OfType<DataGrid>().First();

        // A row chosen in the RequestNo column opens its order in a new tab.
        grid.SelectedIndex = 0;
        // Two tabs exist already, so the detail tab is the third, at index 2.
        await Station.Until(() => tabs.Items.Count == 3);
        Assert.Equal(2, tabs.SelectedIndex);
        var details = Assert.IsType<DeliveryTabItemDetails>(((TabItem)tabs.Items[2]!).Content);
        // The same row again selects its tab instead of adding one.
        tabs.SelectedIndex = 0;
        grid.SelectedIndex = 0;
        Assert.Equal((3, 2), (tabs.Items.Count, tabs.SelectedIndex));
        // The detail tab's header StackPanel carries the row's request number as its Name.
        Assert.Equal(status.RequestNoStatistics[0].RequestNo, ((StackPanel)((TabItem)tabs.Items[2]!).Header!).Name);
        // Two rows chosen in the Qty column, then one deselected with Ctrl in the RequestNo column:
        // the row still selected opens its order.
        tabs.SelectedIndex = 0;
        // Clicks the centre of a cell in the row bound to the given statistic, with the modifiers,
        // through the pointer helper of PrinterTemplateTests; column 0 is RequestNo and 4 is Qty.
        void Click(int row, int column, RawInputModifiers modifiers)
        {
            var cell = grid.GetVisualDescendants().OfType<DataGridRow>().First(r => r.DataContext == status.RequestNoStatistics[row])
                .GetVisualDescendants().OfType<DataGridCell>().ElementAt(column);
            PrinterTemplateTests.Click(station.Window, cell, new Point(cell.Bounds.Width / 2, cell.Bounds.Height / 2), modifiers);
        }
        // The grid is shown again on tab 0 before cells are clicked.
        await Station.Until(() => grid.IsEffectivelyVisible);
        Click(1, 4, RawInputModifiers.None);
        Click(0, 4, RawInputModifiers.Control);
        Click(0, 0, RawInputModifiers.Control);
        // The row still selected, row 1, opens a new tab, the fourth.
        await Station.Until(() => tabs.Items.Count == 4);
        Assert.Equal(status.RequestNoStatistics[1].RequestNo, ((StackPanel)((TabItem)tabs.Items[3]!).Header!).Name);
    }

    [AvaloniaFact]
    public async Task TheTaskIsPickedToTheEndAndItsLabelsArePrinted()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var (page, status) = await StartTaskAsync(view);
        var operation = (DeliveryOperationViewModel)page.DataContext!;
        var pallet = (PickPalletOperationViewModel)Pallet(page).DataContext!;
        var bins = Pallet(page).FindControl<StackPanel>("BinListPanel")!;
        // Starting the task switches to tab 1 and loads the first pick, of DO-1001.
        await Station.Until(() => operation.SelectedTabIndex == 1 && pallet.CurrentOrderRequestNo == "DO-1001");
        Assert.Equal(("Blue T-shirt M", 3, 102), (pallet.ProductName, pallet.Qty, pallet.PodNo));
        await Station.Until(() => bins.Children.Count == 2);

        // Only the lit bin completes the pick.
        ((IconButton)bins.Children[1]).Command!.Execute(null);
        ((IconButton)bins.Children[0]).Command!.Execute(null);
        // The press on the unlit second bin is expected to change nothing, while the first bin
        // moves on to Red Cap; one more press on it finishes DO-1001.
        await Station.Until(() => pallet.ProductName == "Red Cap");
        ((IconButton)bins.Children[0]).Command!.Execute(null);

        var dialog = await Shown<PickCompletionPromptPrinting>(view);
        var print = (PickCompletionPromptPrintingViewModel)dialog.DataContext!;
        // DO-1001's summary: two items, five pieces, one basket.
        Assert.Equal(("DO-1001", 2, 5, 1), (print.PickCompleteOrderNo, print.Items, print.Qty, print.BasketQty));
        // A label printer from the PrintingTests helper; its Printed list is read below.
        var printer = PrintingTests.LabelPrinter("OrderNo");
        print.PrintPickCompleteCommand.Execute(null);
        // Printing is done once the server marks the task's first print record with PrintFlag 1
        // and the dialog stops loading.
        await Station.Until(() => station.Server.State.TaskOf(1).Prints[0].PrintFlag == 1 && print.IsLoadingPrint == false);
        // The slip's order number is the request number.
        Assert.Equal("DO-1001", PrintingTests.ReadQrCode((Bitmap)Assert.Single(printer.Printed).Bitmap));
        print.SkipPrintingCommand.Execute(null);
        await Station.Until(() => !view.GetVisualDescendants().OfType<PickCompletionPromptPrinting>().Any());

        // Picks the rest by pressing the bin each current line names; BinLocation counts from 1,
        // hence the minus one.
        while (pallet.CurrentOrderRequestNo != null)
        {
            var assign = pallet.CurrentInfo!.DeliveryItemAssignPicking.DeliveryItemAssignID;
            ((IconButton)bins.Children[pallet.CurrentInfo.DeliveryItemAssignPicking.BinLocation - 1]).Command!.Execute(null);
            // Waits until the current line's assign ID changes, or the line goes away, before the
            // next press.
            await Station.Until(() => pallet.CurrentInfo.DeliveryItemAssignPicking?.DeliveryItemAssignID != assign);
        }
        dialog = await Shown<PickCompletionPromptPrinting>(view);
        Assert.Equal("DO-1009", ((PickCompletionPromptPrintingViewModel)dialog.DataContext!).PickCompleteOrderNo);
        // The last order, DO-1009, leaves no items and the screen stays on tab 1.
        await Station.Until(() => status.RemainingItemCount == 0 && operation.SelectedTabIndex == 1);
        // No pick is left: no bin is shown.
        await Station.Until(() => bins.Children.Count == 0);
        // The server marks DO-1009 as COMPLETE.
        Assert.Equal("COMPLETE", station.Server.State.DeliveryOrders.First(o => o.Order.RequestNo == "DO-1009").Order.Status);
    }

    [AvaloniaFact]
    public async Task ChangeBinMovesTheOrderToAFreeBinWhichIsLit()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var (page, _) = await StartTaskAsync(view);
        var pallet = (PickPalletOperationViewModel)Pallet(page).DataContext!;
        var bins = Pallet(page).FindControl<StackPanel>("BinListPanel")!;
        await Station.Until(() => pallet.CurrentOrderRequestNo == "DO-1001" && bins.Children.Count == 2);

        // Change bin moves the order to bin 3, the second button, lit yellow with its number at
        // the end of its text.
        pallet.ChangeBinCommand.Execute(null);
        await Station.Until(() => Equals(((IconButton)bins.Children[1]).Foreground, Brushes.Yellow));
        Assert.EndsWith(" 3", (string)((IconButton)bins.Children[1]).Content!);
        Assert.Equal(3, pallet.CurrentInfo!.DeliveryItemAssignPicking.BinLocation);
        ((IconButton)bins.Children[1]).Command!.Execute(null);
        // Picking from the new bin moves on to the next product.
        await Station.Until(() => pallet.ProductName == "Red Cap");
    }

    [AvaloniaFact]
    public async Task AQuickQuantityOfTheDialogChangesThePick()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var (page, _) = await StartTaskAsync(view);
        var pallet = (PickPalletOperationViewModel)Pallet(page).DataContext!;
        await Station.Until(() => pallet.IsEnterQtyEnabled);

        pallet.EnterQtyCommand.Execute(null);
        var dialog = await Shown<OperationChangeQtyDialog>(view);
        var quantity = (OperationChangeQtyDialogViewModel)dialog.DataContext!;
        // The dialog opens at 2 for this line.
        Assert.Equal(2, quantity.EnterQty);
        // A quick quantity button passes its value as the command parameter; 0 empties the pick,
        // and the server's usable quantity follows.
        quantity.EnterButtonCommand.Execute(0);
        await Station.Until(() => pallet.Qty == 0 && !view.GetVisualDescendants().OfType<OperationChangeQtyDialog>().Any());
        Assert.Equal(0, station.Server.State.TaskOf(1).Current.UsableQty);
    }

    [AvaloniaFact]
    public void TheQuantityDialogOffersQuartersAndWarnsOnAnEmptyField()
    {
        var info = new OperationDeliveryInfoResult
        {
            DeliveryItemAssignPicking = new DeliveryItemAssignPicking { ProductCode = "PRD-001", AssignUsableQty = 10 }
        };
        var dialog = new OperationChangeQtyDialogViewModel(info);
        // With 10 assigned, the quick values are 6, 4, 2 and 0 and the field starts at 9.
        Assert.Equal((6, 4, 2, 0), (dialog.Enter0Qty, dialog.Enter1Qty, dialog.Enter2Qty, dialog.Enter3Qty));
        Assert.Equal(9, dialog.EnterQty);
        // Four or fewer: each smaller count once, the assigned quantity shown as it is.
        info.DeliveryItemAssignPicking.AssignUsableQty = 3;
        var small = new OperationChangeQtyDialogViewModel(info);
        // With 3 assigned the first quick button is off, the others count down 2, 1, 0, and Qty
        // shows 3.
        Assert.Equal((3, false, 2, 1, 0), (small.Qty, small.IsEnter0Qty, small.Enter1Qty, small.Enter2Qty, small.Enter3Qty));
        info.DeliveryItemAssignPicking.AssignUsableQty = 4;
        var four = new OperationChangeQtyDialogViewModel(info);
        // With 4 assigned the four buttons show 3, 2, 1 and 0.
        Assert.Equal((3, 2, 1, 0), (four.Enter0Qty, four.Enter1Qty, four.Enter2Qty, four.Enter3Qty));

        var sent = new List<int>();
        var closed = 0;
        // The view model serves only as a messenger recipient, unregistered at the end so its
        // handler does not outlive the test.
        var recipient = new DeliveryOperationViewModel(1);
        MApp.Register<OperationEnterQtyCutShortMessage>(recipient, (_, m) => sent.Add(m.Qty));
        dialog.RequestClose += (_, _) => closed++;
        dialog.EnterQty = null;
        // An empty field sends nothing and keeps the dialog open.
        dialog.ChangeQtyDialogYesCommand.Execute(null);
        Assert.Equal((0, 0), (sent.Count, closed));
        dialog.EnterQty = 7;
        // A value sends one message with it and closes the dialog once.
        dialog.ChangeQtyDialogYesCommand.Execute(null);
        Assert.Equal([7], sent);
        Assert.Equal(1, closed);
        WeakReferenceMessenger.Default.UnregisterAll(recipient);
    }

    [AvaloniaFact]
    public async Task AnotherStationGroupsPickDoesNotChangeTheScreen()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        var page = await Shown<DeliveryOperation>(view);
        var operation = (DeliveryOperationViewModel)page.DataContext!;
        var pallet = (PickPalletOperationViewModel)Pallet(page).DataContext!;
        await Station.Until(() => HasOpen(station, 1));
        var session = station.Server.Sessions.First(s => station.Server.Handlers.HasOpen(s, 1));

        // DO-1005 is moved to group 3 so a task can start there, and its info is pushed first to
        // the session that has group 1 open.
        station.Server.State.DeliveryOrders.First(o => o.Order.RequestNo == "DO-1005").Order.StationGroupID = "3";
        Assert.NotNull(station.Server.State.StartTask(3));
        await station.Server.PushAsync(session, MessageType.DELIVERY_OPERATION_ORDER_INFO, station.Server.State.OrderInfoOf(3));
        Assert.NotNull(station.Server.State.StartTask(1));
        await station.Server.PushAsync(session, MessageType.DELIVERY_OPERATION_ORDER_INFO, station.Server.State.OrderInfoOf(1));

        // Only group 1's info is expected to reach the pallet, on tab 1.
        await Station.Until(() => pallet.CurrentOrderRequestNo == "DO-1001");
        Assert.Equal(1, operation.SelectedTabIndex);
        Assert.Equal(1, pallet.CurrentInfo!.StationGroupOperationStatus.StationGroupId);
    }

    [AvaloniaFact]
    public async Task TheReceiveScreenOpensItsGroupAndPausesIt()
    {
        var (station, view) = await OpenAsync("DeliveryOperation-1");
        await using var _ = station;
        await Shown<DeliveryOperation>(view);
        Navigate(view, "ReceiveOperation-2");
        var page = await Shown<ReceiveOperation>(view);
        // Moving to the receive screen opens group 2 and closes group 1.
        await Station.Until(() => HasOpen(station, 2) && !HasOpen(station, 1));
        var statusPage = page.FindControl<ReceiveStationStatus>("ReceiveOperationStationStatus")!;
        var status = (ReceiveStationStatusViewModel)statusPage.DataContext!;
        await Station.Until(() => !status.IsLoading);

        status.PauseCommand.Execute(null);
        var pause = statusPage.FindControl<IconButton>("StatusPauseButton")!;
        await Station.Until(() => Equals(pause.Background, Brushes.Green));
        Assert.Equal(1, station.Server.State.OperationStateOf(2).PauseStatus);
    }

    [AvaloniaFact]
    public async Task TheReceiveTaskReachesTheOperationTabAndItsLinesAreReceived()
    {
        var (station, view) = await OpenAsync("ReceiveOperation-2");
        await using var _ = station;
        var page = await Shown<ReceiveOperation>(view);
        var status = (ReceiveStationStatusViewModel)page.FindControl<ReceiveStationStatus>("ReceiveOperationStationStatus")!.DataContext!;
        var palletPage = page.FindControl<ReceivePalletOperation>("ReceivePalletOperation")!;
        var pallet = (ReceivePalletOperationViewModel)palletPage.DataContext!;
        var bins = palletPage.FindControl<StackPanel>("BinListPanel")!;
        await Station.Until(() => !status.IsLoading);
        // 8 orders pending; starting takes two, leaving 6.
        Assert.Equal(8, status.PendingOrderCount);

        status.StartTaskCommand.Execute(null);
        await Station.Until(() => ((ReceiveOperationViewModel)page.DataContext!).SelectedIndex == 1 && bins.Children.Count == 1);
        Assert.Equal(("RO-2008", "Hiking Boots 42", 4, 3, 106, true),
            (pallet.CurrentOrderRequestNo, pallet.ProductName, pallet.Qty, pallet.StationNo, pallet.PodNo, pallet.IsEnterQtyEnabled));
        // The first receive line is RO-2008 with quantity entry on.
        Assert.Equal(6, status.PendingOrderCount);

        // Enter Qty sets the quantity to receive; the lit bin receives the line.
        pallet.EnterQtyCommand.Execute(null);
        var dialog = await Shown<OperationChangeQtyDialog>(view);
        ((OperationChangeQtyDialogViewModel)dialog.DataContext!).EnterButtonCommand.Execute(1);
        // Quick button 1 sets the quantity to 1.
        await Station.Until(() => pallet.Qty == 1);
        ((IconButton)bins.Children[0]).Command!.Execute(null);
        await Station.Until(() => pallet.ProductName == "Canvas Bag");
        // Receiving the line with the lit bin records RealQty 1 for RO-2008 on the server.
        Assert.Equal(1, station.Server.State.ReceiveOrders.First(o => o.Order.RequestNo == "RO-2008").Order.RealQty);
    }
}

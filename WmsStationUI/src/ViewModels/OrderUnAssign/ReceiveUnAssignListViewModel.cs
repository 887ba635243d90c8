/*
 * Drives a receive-order list page with a data grid and a tab control of per-order detail tabs. A
 * search from the toolbar fields or from a side drawer is sent as a ReceivePageRequest message,
 * and the reply handler refills the grid and the paging values. The last request is kept so that
 * paging reuses its filters. Clicking a request number opens or refreshes a detail tab for that
 * order. OnLoaded must run first, since it registers the handlers and captures the tab control
 * that the tab logic uses.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Ursa.Common;
using Ursa.Controls;
using Ursa.Controls.Options;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Receive;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsStationUI.Pages.OrderUnAssign;
using WmsStationUI.Pages.OrderUnAssign.Drawer;

namespace WmsStationUI.ViewModels.OrderUnAssign;

public partial class ReceiveUnAssignListViewModel : WmsCherry.BaseModel.BaseViewModel<Pages.OrderUnAssign.ReceiveUnAssignList>
{
    /// <summary>
    /// Refilled in place by the result handler rather than replaced, so the grid binding keeps the
    /// same collection.
    /// </summary>
    [ObservableProperty] private ObservableCollection<VReceive> _gridData;
    [ObservableProperty] private string? _productBarcode;
    [ObservableProperty] private string? _productCode;
    [ObservableProperty] private string? _requestNo;
    [ObservableProperty] private bool? _isLoadingOrder;
    [ObservableProperty] private int? _dataGridHeight;
    [ObservableProperty] private int? _receivePageTotalCount;
    [ObservableProperty] private string? _receiveDividerContent;
    [ObservableProperty] private int _receivePageIndex;

    // The last request sent, so paging keeps the filters of the search (toolbar or drawer) it pages.
    private ReceivePageRequest? _lastRequest;

    /// <summary>
    /// Assigned in OnLoaded; it holds the list tab and any detail tabs opened from it.
    /// </summary>
    private TabControl _tabControl;
    [ObservableProperty] private int _selectedTabIndex;

    /// <summary>
    /// The detail view most recently opened or matched, which is then told which request number to
    /// show.
    /// </summary>
    private ReceiveUnAssignTabItemDetails _itemDetails;

    public ReceiveUnAssignListViewModel()
    {
        GridData = [];
        SearchCommand = new RelayCommand(SearchCommandTask);
        MoreCommand = new AsyncRelayCommand(MoreCommandTask);
        ReceiveLoadPageCommand = new RelayCommand<int?>(ReceiveLoadPage);
        // Written to the backing field, so the placeholder text is in place before any result sets
        // the formatted divider.
        _receiveDividerContent = ResLanguage.None;
    }

    public ICommand SearchCommand { get; }

    public ICommand MoreCommand { get; }

    private async Task MoreCommandTask()
    {
        DrawerOptions option = new()
        {
            Position = Position.Right,
            Buttons = DialogButton.None,
            CanLightDismiss = false,
            IsCloseButtonVisible = true,
            Title = ResLanguage.Search,
            CanResize = false
        };
        // Must equal the literal tested in ReceivePageSearchHandler; that handler ignores
        // ReceivePageSearch messages with any other host id.
        string hostId = "ReceiveUnAssignListHost";
        await Ursa.Controls.Drawer.ShowCustomModal<ReceiveUnAssignListDrawer, ReceiveUnAssignListDrawerViewModel, object>(
            new ReceiveUnAssignListDrawerViewModel(hostId), hostId, option);
    }

    public ICommand ReceiveLoadPageCommand { get; }

    /// <summary>
    /// A null page becomes 1. Before any search there is no request to reuse, so a toolbar search
    /// runs for that page. Afterwards only CurrentPage changes on the stored object, so drawer
    /// filters survive paging too.
    /// </summary>
    private void ReceiveLoadPage(int? pageIndex)
    {
        pageIndex ??= 1;
        if (_lastRequest == null)
        {
            SearchCommandTask(pageIndex.Value);
            return;
        }

        _lastRequest.CurrentPage = pageIndex.Value;
        NApp.SendMessage(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST, _lastRequest);
        IsLoadingOrder = true;
    }

    /// <summary>
    /// Maps the reply onto the view. TotalPage feeds the page count, CurrentPage feeds the pager
    /// index, and Total with CurrentPage fill the divider text. It also ends the loading state that
    /// each send sets.
    /// </summary>
    private void ReceivePageResult_Handler(object sender, ReceivePageResultMessage e)
    {
        ReceivePageResult response = e.GetData();
        GridData.Clear();
        response.Items.ForEach(a => GridData.Add(a));
        IsLoadingOrder = false;
        ReceivePageTotalCount = response.TotalPage;
        ReceivePageIndex = response.CurrentPage;
        ReceiveDividerContent =
            string.Format(ResLanguage.PaginationDividerContest, response.Total, response.CurrentPage);
    }

    /// <summary>
    /// Cells of any column other than the request number do nothing. Tabs are found by a header
    /// StackPanel whose Name equals the request number, which is how new tabs are labelled below.
    /// </summary>
    public void SelectItemCommand(VReceive item, string columnName)
    {
        if (columnName != ResLanguage.RequestNo) return;
        int openTabIndex = 0;
        for (int index = 0; index < _tabControl.Items.Count; index++)
        {
            TabItem? tabItem = _tabControl.Items[index] as TabItem;
            if (tabItem.Header is StackPanel panel && panel.Name == item.RequestNo)
            {
                openTabIndex = index;
                if (tabItem.Content is ReceiveUnAssignTabItemDetails details) _itemDetails = details;
                break;
            }
        }

        // openTabIndex stays 0 when no header matches, so only a position above 0 counts as an
        // already open tab.
        if (openTabIndex > 0)
        {
            SelectedTabIndex = openTabIndex;
            // _itemDetails was taken from the matched tab, so the existing view is refreshed rather
            // than replaced.
            _itemDetails.UpdateParameter(item.RequestNo);
            return;
        }

        _itemDetails = new ReceiveUnAssignTabItemDetails();
        TabItem detailsTab = new()
        {
            Content = _itemDetails
        };

        // The Name set here is the key that the lookup loop above matches on, so it must stay the
        // request number.
        StackPanel headerPanel = new()
        {
            Name = item.RequestNo,
            Height = 12,
            Orientation = Orientation.Horizontal
        };
        TextBlock headerText = new()
        {
            Text = item.RequestNo,
            Margin = new Avalonia.Thickness(0, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        headerPanel.Children.Add(headerText);
        Button closeButton = new()
        {
            Content = "X",
            Width = 35,
            Height = 10,
            FontSize = 8,
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Avalonia.Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Right
        };
        // Removes the tab through its current parent, so closing works without a reference to
        // _tabControl.
        closeButton.Click += delegate(object? sender, RoutedEventArgs e) { ((TabControl)detailsTab.Parent).Items.Remove(detailsTab); };
        headerPanel.Children.Add(closeButton);
        detailsTab.Header = headerPanel;
        _tabControl.Items.Add(detailsTab);
        // The new tab was appended, so the last index selects it. For example, with the list plus
        // two open tabs, the count is 4 and index 3 is selected.
        SelectedTabIndex = _tabControl.Items.Count - 1;
        _itemDetails.UpdateParameter(item.RequestNo);
    }

    /// <summary>
    /// Builds the request from the toolbar filters, with the page size from config. It is stored
    /// before sending so a later page change reuses these filters.
    /// </summary>
    private void SearchCommandTask(int page)
    {
        ReceivePageRequest requestPage = new()
        {
            StationGroupId = -1,
            OrderStatusId = 0,
            ProductBarcode = ProductBarcode,
            RequestNo = RequestNo,
            ProductCode = ProductCode,
            EveryPageCount = WmsConfig.GetReceiveListPage(),
            CurrentPage = page
        };
        _lastRequest = requestPage;
        NApp.SendMessage(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST, requestPage);
        IsLoadingOrder = true;
    }

    /// <summary>
    /// Every new toolbar search starts at page 1.
    /// </summary>
    private void SearchCommandTask()
    {
        SearchCommandTask(1);
    }

    public override void OnLoaded()
    {
        NApp.Register<ReceivePageResultMessage>(this, ReceivePageResult_Handler);
        MApp.Register<ReceiveUnAssignListSelectIndex>(this, NavTabItemTask);
        MApp.RegisterUI<ReceivePageSearch>(this, ReceivePageSearchHandler);
        // Uses 70% of the page height, truncated. For example, a height of 655 gives 458.5, which
        // becomes 458.
        DataGridHeight = (int)(Control.Bounds.Height * 0.7);
        // SelectItemCommand relies on this, so it must not run before OnLoaded. Each visit builds
        // a new page whose only tab is the list.
        SelectedTabIndex = 0;
        _tabControl = Control.ReceiveUnAssignTabControl;
        CheckRole();
    }

    public override void OnUnLoaded()
    {
        // The view model outlives its page; the next visit registers again in OnLoaded.
        NApp.UnRegister(this);
        // Drops every registration this object holds on the default weak-reference messenger.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Handles searches built in the drawer. The drawer's request replaces _lastRequest, so paging
    /// afterwards keeps the drawer filters.
    /// </summary>
    private void ReceivePageSearchHandler(ObservableObject recipient, ReceivePageSearch message)
    {
        if (message.HostId.Equals("ReceiveUnAssignListHost"))
        {
            _lastRequest = message.RequestPage;
            NApp.SendMessage(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST, message.RequestPage);
            IsLoadingOrder = true;
        }
    }

    private void CheckRole()
    {
    }

    /// <summary>
    /// Lets another component switch the visible tab by index.
    /// </summary>
    private void NavTabItemTask(ObservableObject recipient, ReceiveUnAssignListSelectIndex message)
    {
        SelectedTabIndex = message.SelectIndex;
    }

    public override void SizeChanged(object? sender, SizeChangedEventArgs e)
    {
        // Keeps the grid at the same 70% ratio that OnLoaded applies when the page resizes.
        DataGridHeight = (int)(Control.Bounds.Height * 0.7);
    }
}

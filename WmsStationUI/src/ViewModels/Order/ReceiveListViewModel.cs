/*
 * Drives a receive-order list page with paging and per-order detail tabs. Toolbar filters (station
 * group, order state, request number, product code) are built into a ReceivePageRequest and sent
 * through NApp, and each ReceivePageResultMessage refills the grid. A drawer search under host id
 * "ReceiveListHost" can supply the request instead, and _lastRequest holds whichever request was
 * sent last so that page changes keep its filters. OnLoaded must run before detail tabs can open,
 * because it registers the handlers, captures the TabControl and fills the station groups;
 * OnUnLoaded unregisters this from NApp and from the default WeakReferenceMessenger.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Ursa.Common;
using Ursa.Controls;
using Ursa.Controls.Options;
using WmsCherry.BaseModel;
using WmsCircle;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Receive;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsLocalization.Assets;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.Pages.Order;
using WmsStationUI.Pages.Order.Drawer;

namespace WmsStationUI.ViewModels.Order;

public partial class ReceiveListViewModel : BaseViewModel<ReceiveList>
{
    [ObservableProperty] private ObservableCollection<StationGroup> _stationGroupList;
    [ObservableProperty] private StationGroup? _stationGroupListSelectItem;


    [ObservableProperty] private ObservableCollection<string?> _orderStateList;
    [ObservableProperty] private string? _orderStateListSelectItem;


    [ObservableProperty] private ObservableCollection<VReceive> _gridData;

    [ObservableProperty] private bool _isStationGroupVisible;

    [ObservableProperty] private string? _productCode;

    [ObservableProperty] private string? _requestNo;

    [ObservableProperty] private bool? _isLoadingOrder;

    [ObservableProperty] private int? _dataGridHeight;

    [ObservableProperty] private int? _receivePageTotalCount;

    [ObservableProperty] private string? _receiveDividerContent;

    [ObservableProperty] private int _receivePageIndex;

    // The last request sent, so paging keeps the filters of the search (toolbar or drawer) it pages.
    private ReceivePageRequest? _lastRequest;

    #region Detail tabs

    private TabControl? _tabControl;

    [ObservableProperty] private int _selectedTabIndex;


    private ReceiveTabItemDetails? _itemDetails;


    #endregion


    public ICommand SearchCommand { get; }
    public ICommand MoreCommand { get; }

    public ICommand ReceiveLoadPageCommand { get; }

    public ReceiveListViewModel()
    {
        OrderStateList = new ObservableCollection<string?>(UApp.GetTaskStatus());
        StationGroupList = [];
        GridData = new ObservableCollection<VReceive>();

        SearchCommand = new RelayCommand(SearchCommandTask);
        MoreCommand = new AsyncRelayCommand(MoreCommandTask);
        ReceiveLoadPageCommand = new RelayCommand<int?>(ReceiveLoadPage);
        ReceiveDividerContent = ResLanguage.None;

        // Preselects the second status when there are at least two. With fewer, the selection
        // stays null, so Enum.TryParse in SearchCommandTask fails and no OrderStatusId is set.
        if (OrderStateList.Count > 1)
        {
            OrderStateListSelectItem = OrderStateList[1];
        }
    }

    private async Task MoreCommandTask()
    {
        DrawerOptions options = new DrawerOptions()
        {
            Position = Position.Right,
            Buttons = DialogButton.None,
            CanLightDismiss = false,
            IsCloseButtonVisible = true,
            Title = ResLanguage.Search,
            CanResize = false
        };
        // ReceivePageSearchHandler compares against this same literal and ignores search messages
        // that carry any other host id.
        var name = "ReceiveListHost";
        await Drawer.ShowCustomModal<ReceiveListDrawer, ReceiveListDrawerViewModel, object>(
                new ReceiveListDrawerViewModel(name), name, options);
    }

    /// <summary>
    /// Serves the pager. A null index means page 1.
    /// </summary>
    private void ReceiveLoadPage(int? pageIndex)
    {
        pageIndex ??= 1;
        // If nothing has been searched yet, this runs a toolbar search at the requested page.
        // Otherwise only CurrentPage changes on the stored request object and it is resent; for
        // example, after a drawer search, page 3 reuses the drawer's filters with CurrentPage = 3.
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
    /// Replaces the whole grid rather than appending. ReceivePageTotalCount takes the page count
    /// (TotalPage), while the divider text shows page.Total and the current page.
    /// </summary>
    private void ReceivePageResult_Handler(object sender, ReceivePageResultMessage message)
    {
        var page = message.GetData();
        GridData.Clear();
        page.Items.ForEach(a => { GridData.Add(a); });
        IsLoadingOrder = false;
        ReceivePageTotalCount = page.TotalPage;
        ReceivePageIndex = page.CurrentPage;
        ReceiveDividerContent = string.Format(ResLanguage.PaginationDividerContest, page.Total, page.CurrentPage);
    }


    public void SelectItemCommand(VReceive item, string? columnName)
    {
        // Only clicks in the request-number column open details. The column name is matched
        // against the localized header text.
        if (columnName != ResLanguage.RequestNo)
        {
            return;
        }

        // A tab matches when its header is a StackPanel named after the request number, which is
        // how tabs are built below.
        int openTabIndex = 0;
        for (int i = 0; i < _tabControl!.Items.Count; i++)
        {
            if (_tabControl.Items[i] is TabItem tab)
            {
                if (tab.Header is StackPanel headerPanel && headerPanel.Name == item.RequestNo)
                {
                    openTabIndex = i;
                    _itemDetails = tab.Content as ReceiveTabItemDetails;
                    break;
                }
            }
        }

        // Zero doubles as "not found", which works because index 0 holds the list tab. An existing
        // tab is reselected and refreshed instead of being duplicated.
        if (openTabIndex > 0)
        {
            SelectedTabIndex = openTabIndex;
            _itemDetails?.UpdateParameter(item.RequestNo);
            return;
        }


        ReceiveTabItemDetails tabItemDetails = new ReceiveTabItemDetails();

        TabItem detailsTab = new TabItem();
        detailsTab.Content = tabItemDetails;


        StackPanel headStackPanel = new StackPanel() { Name = item.RequestNo, Height = 12, Orientation = Avalonia.Layout.Orientation.Horizontal };

        TextBlock headText = new TextBlock() { Text = item.RequestNo, Margin = new Avalonia.Thickness(0, 0, 0, 0), VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center };
        headStackPanel.Children.Add(headText);

        Button closeButton = new Button()
        {
            Content = "X",
            Width = 35,
            Height = 10,
            FontSize = 8,
            Background = Avalonia.Media.Brushes.Transparent,
            BorderBrush = Avalonia.Media.Brushes.Transparent,
            BorderThickness = new Avalonia.Thickness(0),
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Right,
        };
        // Removes the tab from whichever TabControl is its parent when clicked, independent of
        // _tabControl.
        closeButton.Click += (sender, e) =>
        {
            var tabControl = detailsTab.Parent as TabControl;
            tabControl!.Items.Remove(detailsTab);
        };

        headStackPanel.Children.Add(closeButton);

        detailsTab.Header = headStackPanel;


        _tabControl!.Items.Add(detailsTab);
        // Focuses the tab just appended. _itemDetails tracks the details view most recently opened
        // or reselected.
        SelectedTabIndex = _tabControl.Items.Count - 1;
        _itemDetails = tabItemDetails;
        tabItemDetails.UpdateParameter(item.RequestNo);
    }


    private void SearchCommandTask(int page)
    {
        var request = new ReceivePageRequest();

        // When no group is selected, which is the case when CheckRole found none, the request
        // falls back to the configured SystemConfig.GroupId.
        if (StationGroupListSelectItem == null)
        {
            request.StationGroupId = SystemConfig.GroupId;
        }
        else
        {
            request.StationGroupId = StationGroupListSelectItem.StationGroupID;
        }

        // The selected status text must parse as a TaskV2Status name. If it does not parse,
        // OrderStatusId stays at the request's default.
        if (Enum.TryParse<TaskV2Status>(OrderStateListSelectItem, out var value))
        {
            request.OrderStatusId = (int)value;
        }


        request.RequestNo = RequestNo;
        request.ProductCode = ProductCode;
        request.EveryPageCount = WmsConfig.GetReceiveListPage();
        request.CurrentPage = page;

        // The request is stored before sending so that ReceiveLoadPage can page through these same
        // filters.
        _lastRequest = request;
        NApp.SendMessage(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST, request);
        IsLoadingOrder = true;
    }

    /// <summary>
    /// Backs SearchCommand, so a toolbar search always starts at page 1.
    /// </summary>
    private void SearchCommandTask()
    {
        SearchCommandTask(1);
    }

    public override void OnLoaded()
    {
        NApp.Register<ReceivePageResultMessage>(this, ReceivePageResult_Handler);
        MApp.Register<ReceiveListSelectIndex>(this, NavTabItemTask);
        MApp.RegisterUI<ReceivePageSearch>(this, ReceivePageSearchHandler);
        // The grid takes 70% of the control height; for example, 800 gives 560. SizeChanged
        // repeats this calculation.
        DataGridHeight = (int)(Control.Bounds.Height * 0.7);
        // SelectItemCommand dereferences this field, so detail tabs can open only after OnLoaded
        // has run. Each visit builds a new page whose only tab is the list.
        SelectedTabIndex = 0;
        _tabControl = Control.ReceiveTabControl;
        CheckRole();
    }

    public override void OnUnLoaded()
    {
        // The view model outlives its page; the next visit registers again in OnLoaded.
        NApp.UnRegister(this);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Handles a search from the drawer. Its RequestPage is stored and sent as it is, including its
    /// own CurrentPage, and it replaces the toolbar filters for later paging.
    /// </summary>
    private void ReceivePageSearchHandler(ObservableObject recipient, ReceivePageSearch message)
    {
        if (message.HostId.Equals("ReceiveListHost"))
        {
            // The request is kept so that ReceiveLoadPage can later page through it.
            _lastRequest = message.RequestPage;
            NApp.SendMessage(MessageType.RECEIVE_GET_RECEIVE_LIST_REQUEST, message.RequestPage);
            IsLoadingOrder = true;
        }
    }

    private void CheckRole()
    {
        // With no receive station groups, the selector is hidden and the selection is cleared, so
        // searches fall back to SystemConfig.GroupId. Otherwise the list is rebuilt, and the group
        // whose ID equals SystemConfig.GroupId is preferred, with the first group as the fallback.
        var data = UApp.GetStationGroups(OrderType.RECEIVE);
        if (data == null || data.Count == 0)
        {
            IsStationGroupVisible = false;
            StationGroupList.Clear();
            StationGroupListSelectItem = null;
        }
        else
        {
            IsStationGroupVisible = true;
            StationGroupList.Clear();
            StationGroup? systemGroup = null;
            data.ForEach(p =>
            {
                StationGroupList.Add(p);
                if (p.StationGroupID == SystemConfig.GroupId)
                {
                    systemGroup = p;
                }
            });

            // For example, with groups [5, 7] and GroupId 7, group 7 is selected; with GroupId 9,
            // group 5 is selected.
            if (systemGroup != null)
            {
                StationGroupListSelectItem = systemGroup;
            }
            else
            {
                StationGroupListSelectItem = StationGroupList[0];
            }
        }
    }

    /// <summary>
    /// Lets another part of the program switch the visible tab by index. The index is applied as
    /// given, with no range check.
    /// </summary>
    private void NavTabItemTask(ObservableObject recipient, ReceiveListSelectIndex message)
    {
        SelectedTabIndex = message.SelectIndex;
    }

    /// <summary>
    /// Keeps the grid at 70% of the control height after each resize.
    /// </summary>
    public override void SizeChanged(object? sender, SizeChangedEventArgs e)
    {
        DataGridHeight = (int)(Control.Bounds.Height * 0.7);
    }
}

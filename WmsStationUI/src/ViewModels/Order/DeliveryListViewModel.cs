using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using Ursa.Controls;
using Ursa.Controls.Options;
using WmsCircle;
using WmsCircle.Config;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsStationUI.Controls;
using WmsStationUI.Pages.Order.Drawer;

namespace WmsStationUI.ViewModels.Order;

public partial class DeliveryListViewModel : ViewModelBase 
{
    #region SubVM

    /// <summary>
    /// Backing field for the order list; the setter always raises a change notice, even when the
    /// same collection is assigned again.
    /// </summary>
    private ObservableCollection<VDelivery>? _gridData;

    public ObservableCollection<VDelivery>? GridData
    {
        get => _gridData;
        set
        {
            _gridData = value;
            OnPropertyChanged();
        }
    }



    /// <summary>
    /// Text shown beside the archive toggle and above the archive list.
    /// </summary>
    [ObservableProperty] private string _deliveryDividerContent;
    [ObservableProperty] private bool? _isArchive = false;
    [ObservableProperty] private bool _isVisibleBatchReceiving;
    /// <summary>
    /// Nullable because the pager binds it two-way, and a zero count is checked separately through
    /// DeliveryPageTotalCount.
    /// </summary>
    [ObservableProperty] private int? _deliveryPageIndex = WindowHelper.DEFAULT_PAGE_NUMBER;
    [ObservableProperty] private int _deliveryPageButtonCount = WindowHelper.DEFAULT_PAGE_BUTTON_COUNT;
    [ObservableProperty] private int _deliveryPageSize = WindowHelper.DEFAULT_PAGE_SIZE;
    [ObservableProperty] private int? _deliveryPageTotalCount;
    [ObservableProperty] private ObservableCollection<StationGroup>? _archiveStationGroupList;
    [ObservableProperty] private StationGroup? _archiveStationGroupListSelectItem;
    [ObservableProperty] private ObservableCollection<string>? _archiveOrderStateList;
    [ObservableProperty] private string? _archiveOrderStateListSelectItem;
    [ObservableProperty] private DateTime? _archiveStartDate;
    [ObservableProperty] private DateTime? _archiveEndDate;
    [ObservableProperty] private string? _archiveAccountNumber;
    [ObservableProperty] private string? _archiveRequestNo;
    [ObservableProperty] private string? _archiveProductCode;
    [ObservableProperty] private string _archiveDeliveryDividerContent;
    [ObservableProperty] private bool? _archiveIsLoadingOrder;
    [ObservableProperty] private int _archiveDeliveryPageIndex = WindowHelper.DEFAULT_PAGE_NUMBER;
    [ObservableProperty] private int _archiveDeliveryPageButtonCount = WindowHelper.DEFAULT_PAGE_BUTTON_COUNT;
    [ObservableProperty] private int _archiveDeliveryPageSize = WindowHelper.DEFAULT_PAGE_SIZE;
    [ObservableProperty] private int? _archiveDeliveryPageTotalCount;
    [ObservableProperty] private string? _orderSearchNumber;
    [ObservableProperty] private string? _deliveryDividerContent1;
    [ObservableProperty] private string? _deliveryDividerContent2;
    [ObservableProperty] private bool _isBusy;

    /// <summary>
    /// Set while Ctrl is held, for a choice of several orders.
    /// </summary>
    private bool _isCtrlDown;

    /// <summary>
    /// Orders ticked for a batch.
    /// </summary>
    private List<VDelivery>? _deliverySelectedItemList;

    /// <summary>
    /// Paging direction: true selects the last order of the new page, false the first, null none.
    /// </summary>
    private bool? _isReverseOrderDetails = false;

    /// <summary>
    /// Filters of the last live search (the toolbar's number or the drawer's filters); the pager
    /// changes only its page.
    /// </summary>
    private DeliveryPageRequest? _deliveryPageRequest;

    /// <summary>
    /// Completed by the reply to the list request that is awaited; null while none is.
    /// </summary>
    private TaskCompletionSource<DeliveryPageResult>? _pageResultSource;

    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public DeliveryListViewModel()
    {
        MApp.RegisterUI<DeliveryPageSearch>(this, DeliveryPageSearchHandler);
    }

    /// <summary>
    /// Live and archive lists share GridData: a switch empties it, and back in live mode the live
    /// page is loaded again; the archive list fills on its search.
    /// </summary>
    partial void OnIsArchiveChanged(bool? value)
    {
        GridData = new ObservableCollection<VDelivery>();
        if (value != true)
            LoadPageCommand.Execute(null);
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        NApp.UnRegister(this);
        NApp.Register<DeliveryPageResultMessage>(this, (_, e) => PageResult(e.GetData(), false));
        NApp.Register<ArchiveDeliveryPageResultMessage>(this, (_, e) => PageResult(e.GetData(), true));
        ArchiveStationGroupList = new ObservableCollection<StationGroup>(UApp.GetStationGroups(OrderType.DELIVERY) ?? new List<StationGroup>());
        // The first visit shows the first page.
        if (GridData == null)
            LoadPageCommand.Execute(null);
    }

    public override void OnUnLoaded()
    {
        base.OnUnLoaded();
        NApp.UnRegister(this);
    }

    /// <summary>
    /// Opens the filter drawer; its search comes back through DeliveryPageSearch.
    /// </summary>
    [RelayCommand]
    async Task More()
    {
        var drawerOptions = new DrawerOptions()
        {
            Position = Ursa.Common.Position.Right,
            Buttons = DialogButton.None,
            CanLightDismiss = false,
            IsCloseButtonVisible = true,
            Title = ResLanguage.Search,
            CanResize = false,
        };
        var key = "DeliveryListHost";
        await Drawer.ShowCustomModal<DeliveryListDrawer, DeliveryListDrawerViewModel, object>(
            new DeliveryListDrawerViewModel(key), key, drawerOptions);
    }

    /// <summary>
    /// Searches by the typed request number from the first page; an empty number lists every order.
    /// </summary>
    [RelayCommand]
    async Task Search()
    {
        _deliveryPageRequest = new DeliveryPageRequest
        {
            StationGroupId = SystemConfig.GroupId,
            RequestNo = OrderSearchNumber
        };
        DeliveryPageIndex = 1;
        await LoadPageCommand.ExecuteAsync(null);
    }

    private void DeliveryPageSearchHandler(ObservableObject recipient, DeliveryPageSearch message)
    {
        if (!message.HostId.Equals("DeliveryListHost")) return;
        _deliveryPageRequest = message.RequestPage;
        DeliveryPageIndex = 1;
        LoadPageCommand.Execute(null);
    }

    /// <summary>
    /// The live request: the last search's filters at the pager's page.
    /// </summary>
    private DeliveryPageRequest GetDeliveryPageRequest()
    {
        _deliveryPageRequest ??= new DeliveryPageRequest { StationGroupId = SystemConfig.GroupId };
        _deliveryPageRequest.CurrentPage = DeliveryPageIndex ?? 1;
        // The configured page size may be missing (0); the pager's size stands in then.
        if (_deliveryPageRequest.EveryPageCount <= 0)
            _deliveryPageRequest.EveryPageCount = WmsConfig.GetDeliveryListPage() > 0 ? WmsConfig.GetDeliveryListPage() : DeliveryPageSize;
        return _deliveryPageRequest;
    }

    /// <summary>
    /// The archive request, built from the archive popup's filters.
    /// </summary>
    private DeliveryPageRequest GetArchiveDeliveryPageRequest()
    {
        var request = new DeliveryPageRequest
        {
            StationGroupId = ArchiveStationGroupListSelectItem?.StationGroupID ?? SystemConfig.GroupId,
            StartTime = ArchiveStartDate?.ToString("yyyy-MM-dd 00:00:00"),
            EndTime = ArchiveEndDate?.ToString("yyyy-MM-dd 23:59:59"),
            AccountNumber = ArchiveAccountNumber,
            RequestNo = ArchiveRequestNo,
            ProductCode = ArchiveProductCode,
            CurrentPage = ArchiveDeliveryPageIndex,
            EveryPageCount = ArchiveDeliveryPageSize
        };
        if (ArchiveOrderStateListSelectItem != null &&
            ArchiveOrderStates.TryGetValue(ArchiveOrderStateListSelectItem, out var status))
            request.OrderStatusId = (int)status;
        return request;
    }

    /// <summary>
    /// Status of each archive state text (新建 new, 取消 cancelled, 移除 removed).
    /// </summary>
    private static readonly Dictionary<string, TaskV2Status> ArchiveOrderStates = new()
    {
        { "新建", TaskV2Status.UN_ASSIGN },
        { "取消", TaskV2Status.CANCEL },
        { "移除", TaskV2Status.COMPLETE }
    };

    /// <summary>
    /// Sends the live or archive list request and waits for its reply, at most 10 seconds.
    /// </summary>
    private async Task LoadOrderGridDataAsync()
    {
        var archive = IsArchive == true;
        var source = new TaskCompletionSource<DeliveryPageResult>();
        _pageResultSource = source;
        if (archive)
        {
            ArchiveIsLoadingOrder = true;
            NApp.SendMessage(MessageType.GET_DELIVERY_ARCHIVE_LIST_REQUEST, GetArchiveDeliveryPageRequest());
        }
        else
        {
            IsLoadingOrder = true;
            NApp.SendMessage(MessageType.DELIVERY_GET_DELIVERY_LIST_REQUEST, GetDeliveryPageRequest());
        }
        try
        {
            await source.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
        catch (TimeoutException)
        {
            Logger.Warn("No reply to the delivery list request");
        }
        if (_pageResultSource == source)
            _pageResultSource = null;
        IsLoadingOrder = false;
        ArchiveIsLoadingOrder = false;
    }

    /// <summary>
    /// Shows a list reply, only while this list waits for one of its kind.
    /// </summary>
    private void PageResult(DeliveryPageResult? result, bool archive)
    {
        if (_pageResultSource == null || result == null || archive != (IsArchive == true)) return;
        GridData = new ObservableCollection<VDelivery>(result.Items ?? new List<VDelivery>());
        var text = string.Format(ResLanguage.PaginationDividerContest, result.Total, result.CurrentPage);
        if (archive)
        {
            ArchiveDeliveryPageTotalCount = result.TotalPage;
            ArchiveDeliveryDividerContent = text;
        }
        else
        {
            DeliveryPageTotalCount = result.TotalPage;
            DeliveryDividerContent = text;
        }
        _pageResultSource.TrySetResult(result);
    }

    /// <summary>
    /// Records the paging direction of a pager button: Previous selects the last order of the new
    /// page, any other button the first.
    /// </summary>
    private void SetPagingDirection(string param)
    {
        _isReverseOrderDetails = param == "Previous";
    }

    /// <summary>
    /// Shows the chosen order in the details pane. It also resets the Ctrl flag, so a new selection
    /// starts a fresh single choice. A null item is ignored and the pane keeps its last order.
    /// </summary>
    [RelayCommand]
    void DeliverySelectionChanged(VDelivery? item)
    {
        _isCtrlDown = false;
        if (item == null)
            return;
        // Id and RequestNo both take the request number, and Description repeats RequestDate.
        var title = new WmsCircle.Entity.OrderItem
        {
            Id = item.RequestNo,
            Status = item.Status,
            Label = item.Label,
            RequestNo = item.RequestNo,
            RequestDate = item.OrderDate,
            Description = item.OrderDate,
            BizState = item.ReceiptStatus
        };
        WindowHelper.TabItemDetailsViewModel.OrderDeliveryItemTitle = title;
        WindowHelper.TabItemDetailsViewModel.UpdateParameter(item.RequestNo,
            IsArchive == true ? DeliveryArchiveType.ArchiveDelivery : DeliveryArchiveType.Delivery);
    }
    
    /// <summary>
    /// Product codes of the lines that have been picked.
    /// </summary>
    private HashSet<string> _pickedProductCodes;
    
    /// <summary>
    /// Unticks every selected order, then zeroes the scan count on the detail line of each product
    /// code in _pickedProductCodes. A code with no matching line is skipped.
    /// </summary>
    [RelayCommand]
    void ClearSelectItem()
    {
        if (_deliverySelectedItemList != null)
            foreach (var item in _deliverySelectedItemList)
            {
                // ReceiptStatus is taken to be non-null for every selected order.
                item.ReceiptStatus!.IsChecked = false;
                item.IsSelect = false;
            }

        if (_pickedProductCodes != null)
            foreach (var item in _pickedProductCodes)
            {
                // Only the first line with this product code is reset, so duplicate codes keep
                // their counts.
                var line = WindowHelper.TabItemDetailsViewModel.GridData!.FirstOrDefault(n => n.ProductCode == item);
                if (line == null) continue;
                line.IsChecked = false;
                line.ProductBarcodeScanQuantity = 0;
            }
    }

    #endregion

    #region LoadOrder

    /// <summary>
    /// Runs only for a null parameter or the Fn-Enter event; any other button value returns at
    /// once.
    /// </summary>
    [RelayCommand]
    async Task LoadPage(string? param)
    {
        if (param != WindowHelper.BUTTON_EVENT_TYPE_FN_ENTER && param != null) return;

        IsBusy = true;
        // The lists are cleared before reloading so the old rows never show beside the new page.
        if (GridData != null)
            GridData?.Clear();
        if (WindowHelper.TabItemDetailsViewModel.GridData != null)
            WindowHelper.TabItemDetailsViewModel.GridData?.Clear();
        await LoadOrderGridDataAsync();
        // After loading, selects the last order when browsing in reverse and the first otherwise.
        // When _isReverseOrderDetails is null, nothing is selected.
        if (_isReverseOrderDetails != null)
            if ((bool)_isReverseOrderDetails)
                DeliverySelectionChangedCommand.Execute(GridData?.LastOrDefault());
            else
            {
                DeliverySelectionChangedCommand.Execute(GridData?.FirstOrDefault());
            }

        IsBusy = false;
    }

    [ObservableProperty] private bool? _isLoadingOrder;

    [RelayCommand]
    void ArchiveMore()
    {
        // Archive filters are only offered in archive mode; outside it nothing is done.
        if (IsArchive != true) return;
        ArchiveOrderStateList = new ObservableCollection<string> { "新建", "取消", "移除" };
        // Defaults the state filter to the cancelled state when it is in the list.
        ArchiveOrderStateListSelectItem = ArchiveOrderStateList.Contains("取消")?"取消": ArchiveOrderStateList[0];
    }

    [RelayCommand]
    async Task ArchiveSearch()
    {
        if (IsArchive != true) return;
        // A new search starts from the first page.
        ArchiveDeliveryPageIndex = 1;
        await LoadArchivePage();
        DeliverySelectionChangedCommand.Execute(GridData?.FirstOrDefault());        
    }

    /// <summary>
    /// Loads the archive page ArchiveDeliveryPageIndex.
    /// </summary>
    async Task LoadArchivePage()
    {
        IsBusy = true;
        if (GridData != null)
            GridData?.Clear();
        if (WindowHelper.TabItemDetailsViewModel.GridData != null)
            WindowHelper.TabItemDetailsViewModel.GridData?.Clear();
        await LoadOrderGridDataAsync();
        IsBusy = false;
    }

    /// <summary>
    /// The archive pager shares the normal page handler, and "Archive"-prefixed parameters choose
    /// the archive branch.
    /// </summary>
    public IAsyncRelayCommand<string> ArchiveDeliveryLoadPageCommand => DeliveryLoadPageCommand;

    /// <summary>
    /// Turns the archive list to another page; the live list only reloads on Fn-Enter.
    /// </summary>
    [RelayCommand]
    async Task DeliveryLoadPage(string param)
    {
        // A parameter ending in "clear" only resets the paging direction.
        if (param.EndsWith("clear"))
        {
            _isReverseOrderDetails = null;
            return;
        }

        if (param.StartsWith("Archive"))
        {
            // No paging before a search has given a page count.
            if (!(ArchiveDeliveryPageTotalCount > 0)) return;
            var pageIndex = ArchiveDeliveryPageIndex;
            switch (param)
            {
                case "ArchiveFirst":
                    ArchiveDeliveryPageIndex = 1;
                    break;
                case "ArchiveLast":
                    ArchiveDeliveryPageIndex = ArchiveDeliveryPageTotalCount!.Value;
                    break;
                case "ArchivePrevious":
                    if (ArchiveDeliveryPageIndex > 1)
                        ArchiveDeliveryPageIndex -= 1;
                    break;
                case "ArchiveNext":
                    if (ArchiveDeliveryPageIndex < ArchiveDeliveryPageTotalCount)
                        ArchiveDeliveryPageIndex += 1;
                    break;
                default:
                    Logger.Warn("Unknown archive page command {0}", param);
                    break;
            }

            // When the index did not move (for example "ArchiveNext" from 3 to 4 moves it, a
            // default case does not), the spinner stops and no reload runs.
            if (pageIndex == ArchiveDeliveryPageIndex)
            {
                ArchiveIsLoadingOrder = false;
                return;
            }

            ArchiveIsLoadingOrder = true;
            // Substring(7) strips the "Archive" prefix, so "ArchiveNext" becomes "Next".
            SetPagingDirection(param.Substring(7));
            await LoadArchivePage();
            if (_isReverseOrderDetails != null)
                if ((bool)_isReverseOrderDetails)
                    DeliverySelectionChangedCommand.Execute(GridData?.LastOrDefault());
                else
                {
                    DeliverySelectionChangedCommand.Execute(GridData?.FirstOrDefault());
                }
        }
        else
        {
            // Outside archive mode only the Fn-Enter event reloads.
            if (param != WindowHelper.BUTTON_EVENT_TYPE_FN_ENTER) return;
            if (0 >= DeliveryPageTotalCount) return;
            IsLoadingOrder = true;
            SetPagingDirection(param);
            await LoadPageCommand.ExecuteAsync(param);
        }
    }

    [RelayCommand]
    async Task DeliveryPageLast()
    {
        // Nothing to do with no pages or when already on the last page; the spinner is cleared
        // either way.
        if (0 >= DeliveryPageTotalCount || DeliveryPageTotalCount == DeliveryPageIndex)
        {
            IsLoadingOrder = false;
            return;
        }

        DeliveryPageIndex = DeliveryPageTotalCount;
        SetPagingDirection("Last");
        await LoadPageCommand.ExecuteAsync(null);
    }

    [RelayCommand]
    async Task DeliveryPageFirst()
    {
        if (0 >= DeliveryPageTotalCount || 1 == DeliveryPageIndex)
        {
            IsLoadingOrder = false;
            return;
        }

        DeliveryPageIndex = 1;
        SetPagingDirection("First");
        await LoadPageCommand.ExecuteAsync(null);
    }

    [RelayCommand]
    async Task ArchiveDeliveryPageLast()
    {
        if (0 >= ArchiveDeliveryPageTotalCount || ArchiveDeliveryPageTotalCount == ArchiveDeliveryPageIndex)
        {
            ArchiveIsLoadingOrder = false;
            return;
        }

        await ArchiveDeliveryLoadPageCommand.ExecuteAsync("ArchiveLast");
    }

    [RelayCommand]
    async Task ArchiveDeliveryPageFirst()
    {
        if (0 >= ArchiveDeliveryPageTotalCount || 1 == ArchiveDeliveryPageIndex)
        {
            ArchiveIsLoadingOrder = false;
            return;
        }

        await ArchiveDeliveryLoadPageCommand.ExecuteAsync("ArchiveFirst");
    }

    #endregion
}

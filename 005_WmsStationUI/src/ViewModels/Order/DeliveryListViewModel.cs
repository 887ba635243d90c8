using System.Collections.ObjectModel;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Entity;
using WmsStationUI.Controls;
using WmsStationUI.Views.Order;

namespace WmsStationUI.ViewModels.Order;

public partial class DeliveryListViewModel : ViewModelBase 
{
    #region SubVM

    /// <summary>
    /// Backing field for the order list; the setter always raises a change notice, even when the
    /// same collection is assigned again.
    /// </summary>
    private ObservableCollection<VDelivery>? _gridData2;

    public ObservableCollection<VDelivery>? GridData2
    {
        get => _gridData2;
        set
        {
            _gridData2 = value;
            OnPropertyChanged();
        }
    }



    /// <summary>
    /// Text shown beside the archive toggle and above the archive list.
    /// </summary>
    [ObservableProperty] private string _deliveryDividerContent;
    [ObservableProperty] private bool? _isArchive;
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
        var rs = new WmsCircle.Entity.OrderItem
        {
            Id = item.RequestNo,
            Status = item.OrderStatus,
            Label = item.Label,
            RequestNo = item.RequestNo,
            RequestDate = item.RequestDate,
            Description = item.RequestDate,
            BizState = item.ReceiptStatus
        };
        WindowHelper.tabItemDetailsViewModel.RequestNo = item.RequestNo;
        WindowHelper.tabItemDetailsViewModel.OrderDeliveryItem = rs;
    }
    
    /// <summary>
    /// Product codes of the lines that have been picked.
    /// </summary>
    private HashSet<string> _set;
    
    /// <summary>
    /// Unticks the selected orders whose RequestNo is in _set, then zeroes the scan count on each
    /// matching detail line. A code with no matching line is skipped.
    /// </summary>
    [RelayCommand]
    void ClearSelectItem()
    {
        if (_deliverySelectedItemList != null)
            foreach (var item in _deliverySelectedItemList)
            {
                if (_set != null && _set.Contains(item.RequestNo!))
                {
                    // BizState is taken to be non-null for every selected order.
                    item.BizState!.IsChecked = false;
                    item.IsSelect = false;
                }
            }

        if (_set != null)
            foreach (var item in _set)
            {
                // Only the first line with this product code is reset, so duplicate codes keep
                // their counts.
                var d = WindowHelper.tabItemDetailsViewModel.GridData1!.FirstOrDefault(n => n.ProductCode == item);
                if (d == null) continue;
                d.IsChecked = false;
                d.ProductBarcodeScanQuantity = 0;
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
        if (GridData2 != null)
            GridData2?.Clear();
        if (WindowHelper.tabItemDetailsViewModel.GridData1 != null)
            WindowHelper.tabItemDetailsViewModel.GridData1?.Clear();
        await LoadOrderGridDataAsync();
        // After loading, selects the last order when browsing in reverse and the first otherwise.
        // When _isReverseOrderDetails is null, nothing is selected.
        if (_isReverseOrderDetails != null)
            if ((bool)_isReverseOrderDetails)
                DeliverySelectionChangedCommand.Execute(GridData2?.LastOrDefault());
            else
            {
                DeliverySelectionChangedCommand.Execute(GridData2?.FirstOrDefault());
            }

        IsBusy = false;
    }

    [ObservableProperty] private bool? _isLoadingOrder;

    [RelayCommand]
    void ArchiveMore()
    {
        // Archive filters are only offered in archive mode. An explicit false throws, while null
        // passes.
        if (_isArchive == false) throw new Exception();        
        ArchiveOrderStateList = new ObservableCollection<string> { "新建", "取消", "移除" };
        // Defaults the state filter to the cancelled state when it is in the list.
        ArchiveOrderStateListSelectItem = ArchiveOrderStateList.Contains("取消")?"取消": ArchiveOrderStateList[0];
    }

    [RelayCommand]
    async Task ArchiveSearch()
    {
        if (_isArchive == false) throw new Exception();  
        
        IsBusy = true;
        if (GridData2 != null)
            GridData2?.Clear();
        if (WindowHelper.tabItemDetailsViewModel.GridData1 != null)
            WindowHelper.tabItemDetailsViewModel.GridData1?.Clear();
        await LoadOrderGridDataAsync();
        DeliverySelectionChangedCommand.Execute(GridData2?.FirstOrDefault());        
        IsBusy = false;
    }

    /// <summary>
    /// The archive pager shares the normal page handler, and "Archive"-prefixed parameters choose
    /// the archive branch.
    /// </summary>
    public IAsyncRelayCommand<string> ArchiveDeliveryLoadPageCommand => DeliveryLoadPageCommand;

    /// <summary>
    /// Deliveryskip
    /// </summary>
    [RelayCommand]
    async Task DeliveryLoadPage(string param)
    {
        // A parameter ending in "clear" only resets the paging direction. For the archive prefix
        // it throws.
        if (param.EndsWith("clear"))
        {
            if (param.StartsWith("Archive")) throw new Exception();
            _isReverseOrderDetails = null;
            return;
        }

        if (param.StartsWith("Archive"))
        {
            // A null total compares false here, so paging still goes ahead before any count is
            // known.
            if (0 >= ArchiveDeliveryPageTotalCount) return;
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
                    ArchiveDeliveryPageIndex -= 1;
                    break;
                case "ArchiveNext":
                    ArchiveDeliveryPageIndex += 1;
                    break;
                default:
                    Ex.Log();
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
            SetClassesInternalDeliveryLoadPageCommand(param.Substring(7));
            await ExecuteArchiveSearchCommand();
            if (_isReverseOrderDetails != null)
                if ((bool)_isReverseOrderDetails)
                    DeliverySelectionChangedCommand.Execute(GridData2?.LastOrDefault());
                else
                {
                    DeliverySelectionChangedCommand.Execute(GridData2?.FirstOrDefault());
                }
        }
        else
        {
            // Outside archive mode only the Fn-Enter event reloads.
            if (param != WindowHelper.BUTTON_EVENT_TYPE_FN_ENTER) return;
            if (0 >= DeliveryPageTotalCount) return;
            IsLoadingOrder = true;
            SetClassesInternalDeliveryLoadPageCommand(param);
            await LoadPageCommand.ExecuteAsync(param);
        }
    }

    [RelayCommand]
    async Task DeliveryPageLast()
    {
        // Nothing to do with no pages or when already on the last page; the spinner is cleared
        // either way.
        if (0 >= DeliveryPageTotalCount || MaxPage == DeliveryPageIndex)
        {
            IsLoadingOrder = false;
            return;
        }

        DeliveryPageIndex = DeliveryPageTotalCount;
        await LoadPageCommand.ExecuteAsync(WindowHelper.Button4);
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
        await LoadPageCommand.ExecuteAsync(WindowHelper.Button1);
    }

    [RelayCommand]
    async Task ArchiveDeliveryPageLast()
    {
        if (0 >= ArchiveDeliveryPageTotalCount || ArchiveMaxPage == ArchiveDeliveryPageIndex)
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

        // Not awaited, unlike the Last counterpart, so the method returns before the page loads.
        ArchiveDeliveryLoadPageCommand.Execute("ArchiveFirst");
    }

    #endregion
}

using System.Collections.ObjectModel;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Messaging;
using WmsServer.Core;

namespace WmsStationUI.ViewModels.Order;

public partial class DeliveryTabItemDetailsViewModel : ViewModelBase
{
    #region SubVM

    /// <summary>
    /// Order types offered when the return control is visible.
    /// </summary>
    [ObservableProperty] private ObservableCollection<string>? _orderTypeList;

    [ObservableProperty] private string? _orderTypeListSelectItem;
    [ObservableProperty] private string? _requestNo;
    [ObservableProperty] private bool _isVisibleReturn;
    [ObservableProperty] private bool? _isLoadingOrder;
    [ObservableProperty] private bool? _isLoadingImage;
    /// <summary>
    /// The chosen line's product picture, decoded.
    /// </summary>
    [ObservableProperty] private Bitmap? _productImage;
    /// <summary>
    /// Bound to the detail grid height; null leaves the height automatic.
    /// </summary>
    [ObservableProperty] private int? _dataGridHeight;
    [ObservableProperty] private OrderItem _orderDeliveryItemTitle;
    [ObservableProperty] private OrderItem? _orderDeliveryItem;
    [ObservableProperty] private DeliveryItem _selectedItem;

    /// <summary>
    /// Live or archive lines; set by UpdateParameter and kept for later searches.
    /// </summary>
    private DeliveryArchiveType _archiveType = DeliveryArchiveType.Delivery;

    /// <summary>
    /// Request number whose lines are awaited; null while no request is open.
    /// </summary>
    private string? _loadingRequestNo;

    private ObservableCollection<DeliveryItem>? _gridData;

    /// <summary>
    /// Detail lines of the open order; scanning matches barcodes or codes against this list.
    /// </summary>
    public ObservableCollection<DeliveryItem>? GridData
    {
        get => _gridData;

        set
        {
            _gridData = value;
            OnPropertyChanged();
        }
    }
    #endregion

    /// <summary>
    /// Shows the lines of one order: archived lines for ArchiveDelivery, live lines for every other
    /// type.
    /// </summary>
    public void UpdateParameter(string requestNo, DeliveryArchiveType archiveType)
    {
        _archiveType = archiveType;
        RequestNo = requestNo;
        Search();
    }

    [RelayCommand]
    void Search()
    {
        if (string.IsNullOrWhiteSpace(RequestNo)) return;
        _loadingRequestNo = RequestNo.Trim();
        IsLoadingOrder = true;
        NApp.SendMessage(_archiveType == DeliveryArchiveType.ArchiveDelivery
                ? MessageType.GET_ARCHIVE_DELIVERY_ITEM_DESC_REQUEST
                : MessageType.DELIVERY_GET_DELIVERY_ITEM_DESC_REQUEST,
            new OrderRequestNo(_loadingRequestNo));
    }

    /// <summary>
    /// Back to the list tab of the page that holds these details.
    /// </summary>
    [RelayCommand]
    void Return()
    {
        MApp.Send(new DeliveryListSelectIndex(0));
    }

    public override void OnLoaded()
    {
        base.OnLoaded();
        // Every details view listens while it is shown, so each keeps only the lines it asked for.
        NApp.UnRegister(this);
        NApp.Register<DeliveryItemMessage>(this, (_, e) => ItemsResult(e.GetData()));
        NApp.Register<ArchiveDeliveryItemMessage>(this, (_, e) => ItemsResult(e.GetData()));
    }

    public override void OnUnLoaded()
    {
        base.OnUnLoaded();
        NApp.UnRegister(this);
    }

    /// <summary>
    /// Takes a reply only while this view waits for it: an empty list, or lines of the awaited
    /// order.
    /// </summary>
    private void ItemsResult(List<DeliveryItem>? items)
    {
        if (_loadingRequestNo == null) return;
        if (items != null && items.Count > 0 &&
            !string.Equals(items[0].RequestNo, _loadingRequestNo, StringComparison.OrdinalIgnoreCase))
            return;
        // The title takes the number as the server spells it.
        var requestNo = items?.FirstOrDefault()?.RequestNo ?? _loadingRequestNo;
        if (OrderDeliveryItemTitle == null || OrderDeliveryItemTitle.RequestNo != requestNo)
        {
            OrderDeliveryItemTitle = new OrderItem { Id = requestNo, RequestNo = requestNo };
        }
        _loadingRequestNo = null;
        GridData = new ObservableCollection<DeliveryItem>(items ?? new List<DeliveryItem>());
        IsLoadingOrder = false;
    }

    /// <summary>
    /// The header row shows the chosen line.
    /// </summary>
    partial void OnSelectedItemChanged(DeliveryItem value)
    {
        OrderDeliveryItem = value == null
            ? null
            : new OrderItem
            {
                Id = value.DeliveryItemID.ToString(),
                RequestNo = value.RequestNo,
                Barcode = value.ProductBarcode,
                ProductCode = value.ProductCode,
                Name = value.Name,
                Sku = value.Sku,
                Status = value.Status,
                Quantity = value.Quantity.ToString(),
                UpdateTime = value.UpdateTime,
                ImageUrl = value.ImageUrl
            };
    }
}

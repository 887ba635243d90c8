using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using WmsCircle.DataPack.Delivery;
using WmsCircle.Entity;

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
    /// Holds a decoded bitmap, not a URL, despite the name.
    /// </summary>
    [ObservableProperty] private Bitmap? _productImageUrl;
    /// <summary>
    /// Bound to the detail grid height; null leaves the height automatic.
    /// </summary>
    [ObservableProperty] private int? _dataGridHeight;
    [ObservableProperty] private OrderItem _orderDeliveryItemTitle;
    [ObservableProperty] private OrderItem? _orderDeliveryItem;
    [ObservableProperty] private DeliveryItem _selectedItem;
    /// <summary>
    /// Handle used to wait for background work.
    /// </summary>
    private EventWaitHandle? _waitHandle;

    private ObservableCollection<DeliveryItem>? _gridData1;

    /// <summary>
    /// Detail lines of the open order; scanning matches barcodes or codes against this list.
    /// </summary>
    public ObservableCollection<DeliveryItem>? GridData1
    {
        get => _gridData1;

        set
        {
            _gridData1 = value;
            OnPropertyChanged();
        }
    }
    #endregion
}

using System.Windows.Input;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.Messaging;
using WmsServer.Core;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Members the pick and receive operation tabs share: the current item, the pause buttons and the
/// station group they act on.
/// </summary>
public partial class PickCommonOperationViewModel : ViewModelBase
{
    [ObservableProperty] private string? _currentStationName;
    [ObservableProperty] private string? _currentOrderRequestNo;
    [ObservableProperty] private bool _isProductImageLoading;
    [ObservableProperty] private bool _isProductImageVisible;
    [ObservableProperty] private Bitmap? _productImage;
    [ObservableProperty] private int _qty;
    [ObservableProperty] private int _stationNo;
    [ObservableProperty] private int _podNo;
    [ObservableProperty] private string? _productName;
    [ObservableProperty] private double _productNameMaxWidth = 600;
    [ObservableProperty] private bool _isEnterQtyEnabled;

    public ICommand CopyOrderRequestNoCommand { get; }
    public ICommand EnterQtyCommand { get; }
    public ICommand ChangeBinCommand { get; }
    public ICommand PauseCommand { get; }
    public ICommand OrderPauseCommand { get; }

    protected int PauseStatusValue;
    protected int OrderStatusValue;
    private bool _isOpen;

    public PickCommonOperationViewModel()
    {
        CopyOrderRequestNoCommand = new RelayCommand<string>(text => CopyToClipboard(text));
        EnterQtyCommand = new RelayCommand(EnterQty);
        ChangeBinCommand = new RelayCommand(ChangeBin);
        PauseCommand = new RelayCommand(() => SendOperationStatus(StationGroupId, PauseStatusValue == 0 ? 1 : 0, OrderStatusValue));
        OrderPauseCommand = new RelayCommand(() => SendOperationStatus(StationGroupId, PauseStatusValue, OrderStatusValue == 0 ? 1 : 0));
    }

    public int StationGroupId { get; private set; }

    /// <summary>
    /// Starts listening on the station group. Called each time the screen loads.
    /// </summary>
    public void Open(int stationGroupId)
    {
        StationGroupId = stationGroupId;
        CurrentStationName = $"{WmsLocalization.Assets.ResLanguage.StationGroupId} {stationGroupId}";
        if (!_isOpen)
        {
            _isOpen = true;
            MApp.Register<OperationOrderPauseStatus>(this, (_, message) =>
            {
                PauseStatusValue = message.PauseStatus;
                OrderStatusValue = message.OrderStatus;
            });
            OnOpen();
        }
    }

    /// <summary>
    /// Stops listening, so a screen that is not shown does not act on another group's messages.
    /// </summary>
    public void Close()
    {
        _isOpen = false;
        NApp.UnRegister(this);
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void EnterQty()
    {
    }

    /// <summary>
    /// The line the tab shows, with its order's bin; null when there is none.
    /// </summary>
    protected virtual DeliveryItemAssignPicking? CurrentPick => null;

    /// <summary>
    /// Asks the server to move the current line's order to a free bin; the new bin comes with the
    /// next line info.
    /// </summary>
    private void ChangeBin()
    {
        var pick = CurrentPick;
        if (pick == null)
        {
            return;
        }
        NApp.SendMessage(MessageType.DELIVERY_OPERATION_CHANGE_BIN,
            new ScanBinRequest(pick.RequestNo, pick.BinLocation) { StationGroupId = StationGroupId });
    }

    /// <summary>
    /// Asks the server for the group's new pause flags; the pause buttons spin until it answers.
    /// </summary>
    internal static void SendOperationStatus(int stationGroupId, int pauseStatus, int orderStatus)
    {
        MApp.Send(new PauseStatus(0));
        NApp.SendMessage(MessageType.DELIVERY_UPDATE_OPERATION_STATUS,
            new UpdateOperationStatus(stationGroupId) { Status = pauseStatus, OrderStatus = orderStatus });
    }
}

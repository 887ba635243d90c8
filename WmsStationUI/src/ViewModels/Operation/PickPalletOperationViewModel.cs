using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Ursa.Controls;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Dialogs;
using WmsStationUI.Pages.Operation;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Operation tab of a delivery station group: the pick the server assigns, confirmed by tapping
/// its bin; a short pick goes through the change-quantity dialog, a completed order through the
/// print dialog.
/// </summary>
public partial class PickPalletOperationViewModel : PickCommonOperationViewModel
{
    public const string DialogHostId = "PickPalletOperationHost";

    [ObservableProperty] private string? _currentUserName;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private IBrush? _productBackground;
    [ObservableProperty] private IBrush? _podBackground;
    [ObservableProperty] private bool _isPodImageLoading;
    [ObservableProperty] private bool _isPodImageVisible;
    [ObservableProperty] private Bitmap? _podImage;

    /// <summary>
    /// The last order info of this station group; its assignment is the current pick.
    /// </summary>
    public OperationDeliveryInfoResult? CurrentInfo { get; private set; }

    protected override DeliveryItemAssignPicking? CurrentPick => CurrentInfo?.DeliveryItemAssignPicking;

    private readonly HashSet<int> _shownPrints = new();

    protected override void OnOpen()
    {
        CurrentUserName = UApp.LoginResult?.UserName;
        NApp.Register<OperationDeliveryInfoResultMessage>(this, OperationDeliveryInfoResultMessage_Handler);
        NApp.Register<OperationScanResultMessage>(this, OperationScanResultMessage_Handler);
        NApp.Register<OperationChangeQtyResultMessage>(this, OperationChangeQtyResultMessage_Handler);
        MApp.Register<DeliveryOperationBinClick>(this, (_, message) => CompleteItemAssign(message.BinLocation));
        MApp.Register<OperationEnterQtyCutShortMessage>(this, (_, message) => ChangeQty(message.Qty));
        // The page turns its pause spinners on each time it loads; the known state clears them.
        Control.Loaded += (_, _) =>
        {
            if (CurrentInfo?.StationGroupOperationStatus != null)
            {
                MApp.Send(new OperationOrderPauseStatus(OrderStatusValue, PauseStatusValue));
            }
        };
    }

    private void OperationDeliveryInfoResultMessage_Handler(object sender, OperationDeliveryInfoResultMessage e)
    {
        var info = e.GetData();
        if (info?.StationGroupOperationStatus == null || info.StationGroupOperationStatus.StationGroupId != StationGroupId)
        {
            return;
        }
        CurrentInfo = info;
        var picking = info.DeliveryItemAssignPicking;
        CurrentOrderRequestNo = picking?.RequestNo;
        ProductName = picking?.Name;
        Qty = picking?.AssignUsableQty ?? 0;
        StationNo = picking?.StationId ?? 0;
        PodNo = picking?.AssignPodId ?? 0;
        IsEnterQtyEnabled = picking != null;
        if (info.BoxColor != null)
        {
            var brush = new SolidColorBrush(Color.FromRgb((byte)info.BoxColor.ColorR, (byte)info.BoxColor.ColorG, (byte)info.BoxColor.ColorB));
            ProductBackground = brush;
            PodBackground = brush;
        }
        // After the last pick the bins are empty, which clears the bin bar.
        if (info.Bins != null)
        {
            MApp.Send(new DeliveryOperationStationBins(info));
        }
        MApp.Send(new OperationOrderPauseStatus(info.StationGroupOperationStatus.OrderStatus, info.StationGroupOperationStatus.Status));
        // Each order's prints are offered once; the server repeats them until they are printed.
        var prints = info.DeliveryPrints?.Where(p => _shownPrints.Add(p.DeliveryPrintID)).ToList();
        if (prints?.Count > 0)
        {
            // Posted, so the operation tab the parent selects for this message is shown first.
            Dispatcher.UIThread.Post(() => ShowPrintDialog(prints));
        }
    }

    /// <summary>
    /// Shows the print dialog of a completed order in this tab's dialog host.
    /// </summary>
    public Task ShowPrintDialog(List<DeliveryPrint> prints)
    {
        var viewModel = new PickCompletionPromptPrintingViewModel();
        viewModel.UpdateInfo(prints);
        return OverlayDialog.ShowCustomModal<PickCompletionPromptPrinting, PickCompletionPromptPrintingViewModel, object>(
            viewModel, DialogHostId);
    }

    protected override void EnterQty()
    {
        if (CurrentInfo?.DeliveryItemAssignPicking == null)
        {
            return;
        }
        OverlayDialog.ShowCustomModal<OperationChangeQtyDialog, OperationChangeQtyDialogViewModel, object>(
            new OperationChangeQtyDialogViewModel(CurrentInfo), DialogHostId);
    }

    private void CompleteItemAssign(int binLocation)
    {
        var picking = CurrentInfo?.DeliveryItemAssignPicking;
        if (picking == null || picking.BinLocation != binLocation)
        {
            return;
        }
        NApp.SendMessage(MessageType.DELIVERY_COMPLETE_ITEM_ASSIGN_REQUEST,
            new DeliveryItemAssignCompleteRequest(picking.DeliveryItemAssignID, StationGroupId));
    }

    private void ChangeQty(int qty)
    {
        var picking = CurrentInfo?.DeliveryItemAssignPicking;
        if (picking == null)
        {
            return;
        }
        NApp.SendMessage(MessageType.DELIVERY_UPDATE_ITEM_ASSIGN_QTY_REQUEST, new OperationEnterQtyRequest
        {
            StationGroupId = StationGroupId,
            AssignItemId = picking.DeliveryItemAssignID,
            Qty = qty
        });
    }

    private void OperationScanResultMessage_Handler(object sender, OperationScanResultMessage e)
    {
        var result = e.GetData();
        if (result == null)
        {
            return;
        }
        if (result.ResultCode == 1)
        {
            ToastUtils.ShowSuccess(result.ResultDetail);
        }
        else
        {
            ToastUtils.ShowWarning(result.ResultDetail);
        }
    }

    private void OperationChangeQtyResultMessage_Handler(object sender, OperationChangeQtyResultMessage e)
    {
        var result = e.GetData();
        if (result == null)
        {
            return;
        }
        if (result.ResultCode == 1)
        {
            Qty = result.Qty;
            ToastUtils.ShowSuccess(result.ResultDetail);
        }
        else
        {
            ToastUtils.ShowWarning(result.ResultDetail);
        }
    }
}

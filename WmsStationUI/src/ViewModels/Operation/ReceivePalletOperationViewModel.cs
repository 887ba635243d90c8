/*
 * Runs the receive operation tab on the shared pick tab base. Each receive info reply for this
 * station group is stored and rebuilt into a delivery-shaped line, so the bin bar, the quantity
 * dialog and the base's CurrentPick can treat a receive line like a pick. A bin tap confirms the
 * line only when it matches that line's bin. A quantity entered in the dialog goes to the server
 * as OPERATION_RECEIVE_ENTER_QTY.
 */
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Ursa.Controls;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Operation;
using WmsCircle.DataPack.Receive;
using WmsCircle.Messaging;
using WmsServer.Core;
using WmsStationUI.Dialogs;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Operation tab of a receive station group: the line the server assigns, received by tapping its
/// order's bin; Enter Qty changes the quantity to receive through the change-quantity dialog.
/// </summary>
public partial class ReceivePalletOperationViewModel : PickCommonOperationViewModel
{
    [ObservableProperty] private string? _operationStatusText;
    [ObservableProperty] private bool _isOperationLoading;
    [ObservableProperty] private IBrush? _productImageBackground;
    [ObservableProperty] private IBrush? _palletImageBackground;
    [ObservableProperty] private bool _isPalletImageLoading;
    [ObservableProperty] private bool _isPalletImageVisible;
    [ObservableProperty] private Bitmap? _palletImage;

    /// <summary>
    /// The last receive info of this station group; its ItemAssignId is the current line.
    /// </summary>
    public OperationReceiveInfoResult? CurrentInfo { get; private set; }

    /// <summary>
    /// The current line in the shape the bin bar and the quantity dialog read.
    /// </summary>
    private OperationDeliveryInfoResult? _currentLine;

    protected override DeliveryItemAssignPicking? CurrentPick => _currentLine?.DeliveryItemAssignPicking;

    protected override void OnOpen()
    {
        NApp.Register<OperationReceiveInfoResultMessage>(this, OperationReceiveInfoResultMessage_Handler);
        MApp.Register<DeliveryOperationBinClick>(this, (_, message) => CompleteReceive(message.BinLocation));
        // The entered quantity is sent on its own, with neither the station group nor the line id
        // in the request.
        MApp.Register<OperationEnterQtyCutShortMessage>(this, (_, message) =>
            NApp.SendMessage(MessageType.OPERATION_RECEIVE_ENTER_QTY, new OperationReceiveEnterQtyRequest(message.Qty)));
        // The page turns its pause spinners on each time it loads; the known state clears them.
        Control.Loaded += (_, _) =>
        {
            // CurrentInfo stays null until a reply for this group arrives, so a page loaded before
            // the first reply gets no pause state from here.
            if (CurrentInfo != null)
            {
                MApp.Send(new OperationOrderPauseStatus(OrderStatusValue, PauseStatusValue));
            }
        };
    }

    private void OperationReceiveInfoResultMessage_Handler(object sender, OperationReceiveInfoResultMessage e)
    {
        var info = e.GetData();
        // The reply carries the group as text, so the number is compared in that form; group 3
        // matches only "3".
        if (info == null || info.StationGroupId != StationGroupId.ToString())
        {
            return;
        }
        CurrentInfo = info;
        // An ItemAssignId of 0 means no line is assigned; the parent view model then shows the
        // status tab.
        var hasLine = info.ItemAssignId != 0;
        // Without an unconfirmed order the line falls back to bin 0.
        var bin = info.UnConfirmOrder?.BinLocation ?? 0;
        // A missing color becomes a default ColorRGB, used only for the BinColor text; the brushes
        // below change only when the reply has a color.
        var color = info.BoxColor ?? new ColorRGB();
        // With no line the pick is null and Bins is empty, which clears the bin bar and makes
        // EnterQty and CompleteReceive return early; a color of 255, 0, 0 gives BinColor
        // "255,0,0".
        _currentLine = new OperationDeliveryInfoResult
        {
            DeliveryItemAssignPicking = hasLine ? new DeliveryItemAssignPicking
            {
                DeliveryItemAssignID = info.ItemAssignId,
                RequestNo = info.RequestNo,
                ProductCode = info.Barcode,
                AssignUsableQty = info.UsableQty,
                BinLocation = bin,
                BinColor = $"{color.ColorR},{color.ColorG},{color.ColorB}"
            } : null,
            Bins = hasLine ? new List<int> { bin } : new List<int>()
        };
        // These are copied even when there is no line, so the display shows whatever the reply
        // holds.
        CurrentOrderRequestNo = info.RequestNo;
        ProductName = info.ProductName;
        Qty = info.UsableQty;
        StationNo = info.StationId;
        PodNo = info.PodId;
        IsEnterQtyEnabled = hasLine;
        if (info.BoxColor != null)
        {
            // The byte casts keep only the low eight bits of each channel value.
            var brush = new SolidColorBrush(Color.FromRgb((byte)color.ColorR, (byte)color.ColorG, (byte)color.ColorB));
            ProductImageBackground = brush;
            PalletImageBackground = brush;
        }
        // Sent on every reply, so the bin bar always follows the current line or is cleared.
        MApp.Send(new DeliveryOperationStationBins(_currentLine));
    }

    protected override void EnterQty()
    {
        if (_currentLine?.DeliveryItemAssignPicking == null)
        {
            return;
        }
        // Opens in the dialog host named by the delivery tab's id.
        OverlayDialog.ShowCustomModal<OperationChangeQtyDialog, OperationChangeQtyDialogViewModel, object>(
            new OperationChangeQtyDialogViewModel(_currentLine), PickPalletOperationViewModel.DialogHostId);
    }

    private void CompleteReceive(int binLocation)
    {
        // The tapped bin must equal the rebuilt line's bin; a tap on bin 4 while the line sits in
        // bin 2 sends nothing.
        var line = CurrentPick;
        if (line == null || line.BinLocation != binLocation)
        {
            return;
        }
        NApp.SendMessage(MessageType.OPERATION_RECEIVE_COMPLETE_CONFIRM,
            new ReceiveOperationCompleteRequest(line.DeliveryItemAssignID) { StationGroupId = StationGroupId });
    }
}

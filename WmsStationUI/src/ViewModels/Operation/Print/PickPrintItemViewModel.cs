/*
 * Shows one pick-complete print row and prints it. UpdateInfo copies a DeliveryPrint record into
 * bindable properties and keeps the record, which the print command later reads to build the
 * printout and the server request. Printing sets IsPrintLoading, and any
 * DeliveryPrintResultMessage received while the view is loaded clears it. UpdateInfo must run
 * before printing, because the print handler dereferences the stored record.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Windows.Input;
using WmsCherry.BaseModel;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Operation;
using WmsCircle.Entity;
using WmsServer.Core;
using WmsServer.Core.WebSocket;
using WmsServer.Utils;

namespace WmsStationUI.ViewModels.Operation.Print;

public partial class PickPrintItemViewModel : ViewModelBase
{
    [ObservableProperty]
    private string? _completePickBinBarcode;

    [ObservableProperty]
    private int? _items;

    [ObservableProperty]
    private int? _qty;

    [ObservableProperty]
    private int? _deliveryPrintId;

    /// <summary>
    /// True when the usable quantity equals the requested quantity: UsableQty 5 of Qty 5 gives
    /// true, and 4 of 5 gives false.
    /// </summary>
    [ObservableProperty]
    private bool? _isFullPick;


    [ObservableProperty]
    private int? _printFlag;

    [ObservableProperty]
    private bool? _isPrintLoading;

    public ICommand PrintPickCompleteCommand { get; } // 打印按钮

    public ICommand CopyPickBinBarcodeToClipboardCommand { get; }

    /// <summary>
    /// Holds the record from the latest UpdateInfo call and is null until that call.
    /// </summary>
    WmsCircle.DataPack.Delivery.DeliveryPrint deliveryPrint;


    public PickPrintItemViewModel()
    {
        PrintPickCompleteCommand = new RelayCommand(this.PrintPickCompleteCommand_handler);
        CopyPickBinBarcodeToClipboardCommand = new RelayCommand(CopyPickBinBarcodeToClipboardCommand_Handler);
        // Sets the backing field, so no change notification is raised during construction.
        this._isPrintLoading = false;
    }

    public override void OnLoaded()
    {
        // The subscription follows load state, and OnUnLoaded removes it, so an unloaded row
        // ignores print results.
        NApp.Register<DeliveryPrintResultMessage>(this, this.DeliveryPrintResultMessage_Handler);
    }

    public override void OnUnLoaded()
    {
        NApp.UnRegister(this);
    }

    private void DeliveryPrintResultMessage_Handler(object sender, DeliveryPrintResultMessage e)
    {
        // Clears the flag for any result message, without matching its DeliveryPrintID.
        this.IsPrintLoading = false;
    }
    public void UpdateInfo(WmsCircle.DataPack.Delivery.DeliveryPrint confirmOrder)
    {
        this.deliveryPrint = confirmOrder;
        this.CompletePickBinBarcode = confirmOrder.BinBarcode;
        this.Items = confirmOrder.Items;
        this.Qty = confirmOrder.Qty;
        this.IsFullPick = confirmOrder.UsableQty == confirmOrder.Qty;
        this.DeliveryPrintId = confirmOrder.DeliveryPrintID;
        this.PrintFlag = confirmOrder.PrintFlag;
    }
    private void CopyPickBinBarcodeToClipboardCommand_Handler()
    {
    }

    private void PrintPickCompleteCommand_handler()
    {
         // The flag stays set until a result message arrives.
         this.IsPrintLoading = true;
        // Status uses the same comparison as IsFullPick. DateTime.Parse throws on an unparsable
        // UpdateTime, and then the server message below is never sent.
        PrintUtils.PrintDelivery(new DeliveryOrderCompletePrintData
        {
            OrderNo = deliveryPrint.RequestNo,
            PrintUser = UApp.LoginResult.UserName,
            Status = deliveryPrint.UsableQty == deliveryPrint.Qty ? "Full" : "Short",
            CompleteTime = DateTime.Parse(deliveryPrint.UpdateTime).ToString("yyyy-MM-dd HH:mm:ss"),
            PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            AccountNumber = deliveryPrint.AccountNumber,
            StationGroupId = "" + deliveryPrint.StationGroupId,
            Products = deliveryPrint.Items + "",
            TotalOfQty = "" + deliveryPrint.UsableQty,
            BinId = "" + deliveryPrint.BinLocation,
            BinBarcode = deliveryPrint.BinBarcode,
            PrintFlag = "" + deliveryPrint.PrintFlag
        });
        // Sent only after the local print call returns.
        NApp.SendMessage(MessageType.DELIVERY_COMPLETE_PRINT,
             new DeliveryPrintRequest(deliveryPrint.StationGroupId, deliveryPrint.DeliveryPrintID));
    }
}

/*
 * Shows the summary of a finished pick and prints its delivery slips. UpdateInfo takes the list of
 * DeliveryPrint entries, totals them for display and keeps the list. OnLoaded then adds one tab
 * per entry when there are two or more. The print commands send each slip to PrintUtils and tell
 * the server with DELIVERY_COMPLETE_PRINT. The loading flag stays set until a
 * DeliveryPrintResultMessage arrives, and Close unregisters from NApp before raising RequestClose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Irihi.Avalonia.Shared.Contracts;
using WmsCherry.BaseModel;
using WmsCircle.DataPack;
using WmsCircle.DataPack.Delivery;
using WmsCircle.DataPack.Operation;
using WmsCircle.Entity;
using WmsLocalization.Assets;
using WmsServer.Core;
using WmsServer.Core.WebSocket;
using WmsServer.Utils;
using WmsStationUI.Pages.Operation;
using WmsStationUI.Pages.Operation.Print;
using WmsStationUI.ViewModels.Operation.Print;

namespace WmsStationUI.ViewModels.Operation;

public partial class PickCompletionPromptPrintingViewModel : ViewModelBase, IDialogContext
{
    /// <summary>
    /// The order, bin, group, account and barcode fields hold the last entry given to UpdateInfo,
    /// because each pass of its loop overwrites them.
    /// </summary>
    [ObservableProperty] private string? _pickCompleteOrderNo;
    [ObservableProperty] private string? _pickCompleteBinId;
    [ObservableProperty] private string? _stationGroupId;
    [ObservableProperty] private string? _accountNumber;
    [ObservableProperty] private string? _binBarcode;
    [ObservableProperty] private int? _tabSelectIndex;
    /// <summary>
    /// Set to true by both print commands and set back to false only by
    /// DeliveryPrintResultMessage_Handler.
    /// </summary>
    [ObservableProperty] private bool? _isLoadingPrint;
    [ObservableProperty] private int? _items;
    [ObservableProperty] private int? _qty;
    [ObservableProperty] private int? _basketQty;
    /// <summary>
    /// Becomes false as soon as any entry's Qty differs from its UsableQty.
    /// </summary>
    [ObservableProperty] private bool? _isFullPick;
    /// <summary>
    /// Both this and PrintAllText are chosen in OnLoaded from the number of entries.
    /// </summary>
    [ObservableProperty] private bool? _isPrintNewAllVisible;
    [ObservableProperty] private string? _printAllText;
    public ICommand CopyRequestNoToClipboardCommand { get; }
    public ICommand PrintPickCompleteCommand { get; }
    public ICommand PrintPickAllNewCommand { get; }
    public ICommand SkipPrintingCommand { get; }

    /// <summary>
    /// Raised by Close with a null result so the dialog host can close the dialog.
    /// </summary>
    public event EventHandler<object?>? RequestClose;

    public PickCompletionPromptPrintingViewModel()
    {
        CopyRequestNoToClipboardCommand = new RelayCommand(CopyRequestNoToClipboardCommand_Handler);
        PrintPickCompleteCommand = new RelayCommand(PrintPickCompleteCommand_Handler);
        PrintPickAllNewCommand = new RelayCommand(PrintPickAllNewCommand_Handler);
        // Skipping only closes the dialog. Nothing is printed or sent.
        SkipPrintingCommand = new RelayCommand(Close);
        _isLoadingPrint = false;
    }

    /// <summary>
    /// Prints only the entries whose PrintFlag is 0 and reports each one to the server. Unlike
    /// PrintPickCompleteCommand_Handler, it shows no success toast.
    /// </summary>
    private void PrintPickAllNewCommand_Handler()
    {
        IsLoadingPrint = true;
        foreach (DeliveryPrint item in deliveryPrints)
        {
            if (item.PrintFlag==0)
            {
                // Status is "Full" when UsableQty equals Qty and "Short" otherwise; for example,
                // Qty 5 with UsableQty 3 gives "Short". DateTime.Parse throws a FormatException if
                // UpdateTime is not a readable date.
                PrintUtils.PrintDelivery(new DeliveryOrderCompletePrintData
                {
                    OrderNo = item.RequestNo,
                    PrintUser = UApp.LoginResult.UserName,
                    Status = item.UsableQty == item.Qty ? "Full" : "Short",
                    CompleteTime = DateTime.Parse(item.UpdateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    AccountNumber = item.AccountNumber,
                    StationGroupId = item.StationGroupId.ToString(),
                    Products = item.Items.ToString(),
                    TotalOfQty = item.UsableQty.ToString(),
                    BinId = item.BinLocation.ToString(),
                    BinBarcode = item.BinBarcode,
                    PrintFlag =  item.PrintFlag.ToString()
                });
                // Sends one message per printed entry, carrying that entry's station group and
                // print id.
                NApp.SendMessage(MessageType.DELIVERY_COMPLETE_PRINT,new DeliveryPrintRequest(item.StationGroupId,item.DeliveryPrintID));
            }
           
        }
    }

    /// <summary>
    /// Prints every entry whatever its PrintFlag, and reports each one to the server.
    /// </summary>
    private void PrintPickCompleteCommand_Handler()
    {
        IsLoadingPrint = true;
        foreach (DeliveryPrint item in deliveryPrints)
        {
            PrintUtils.PrintDelivery(new DeliveryOrderCompletePrintData
            {
                OrderNo = item.RequestNo,
                PrintUser = UApp.LoginResult.UserName,
                Status = item.UsableQty == item.Qty ? "Full" : "Short",
                CompleteTime = DateTime.Parse(item.UpdateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                PrintTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                AccountNumber = item.AccountNumber,
                StationGroupId = item.StationGroupId.ToString(),
                Products = item.Items.ToString(),
                TotalOfQty = item.UsableQty.ToString(),
                BinId = item.BinLocation.ToString(),
                BinBarcode = item.BinBarcode,
                PrintFlag=item.PrintFlag.ToString()
            });
            NApp.SendMessage(MessageType.DELIVERY_COMPLETE_PRINT,new DeliveryPrintRequest(item.StationGroupId,item.DeliveryPrintID));
        }
        // The toast appears as soon as the messages are sent, before the server answers.
        ToastUtils.ShowSuccess();
    }

    private void CopyRequestNoToClipboardCommand_Handler()
    {
    }

    /// <summary>
    /// Filled by UpdateInfo and read by OnLoaded and both print handlers, so UpdateInfo must run
    /// before the dialog loads.
    /// </summary>
    private List<DeliveryPrint> deliveryPrints;

    /// <summary>
    /// Sums Qty and Items over all entries. For example, entries (Qty 4, UsableQty 4, Items 2) and
    /// (Qty 3, UsableQty 1, Items 1) give Items 3, Qty 7, BasketQty 2 and IsFullPick false. The
    /// shown Qty sums Qty, while the printed TotalOfQty uses UsableQty.
    /// </summary>
    public void UpdateInfo(List<DeliveryPrint> confirmOrder)
    {
        var completeQty = 0;
        var items = 0;
        var isFullPick = true;
        foreach (var confirm in confirmOrder)
        {
            PickCompleteOrderNo = confirm.RequestNo;
            PickCompleteBinId = confirm.BinLocation.ToString();
            StationGroupId = confirm.StationGroupId.ToString();
            AccountNumber = confirm.AccountNumber;
            BinBarcode = confirm.BinBarcode;
            completeQty += confirm.Qty;
            items += confirm.Items;
            if (confirm.Qty != confirm.UsableQty)
            {
                isFullPick = false;
            }
        }
        Items = items;
        Qty = completeQty;
        // BasketQty counts the entries, not the pieces.
        BasketQty = confirmOrder.Count;
        IsFullPick = isFullPick;
        deliveryPrints = confirmOrder;
    }


    /// <summary>
    /// Registers for print results before anything else, so that an answer to a print can end the
    /// loading state.
    /// </summary>
    public override void OnLoaded()
    {
        NApp.Register<DeliveryPrintResultMessage>(this, DeliveryPrintResultMessage_Handler);
        // With no list or a single entry, no tabs are built and the button reads Print. With two
        // or more, each entry gets its own tab and the "print all new" button is shown.
        if (deliveryPrints == null || deliveryPrints.Count < 2)
        {
            IsPrintNewAllVisible = false;
            PrintAllText = ResLanguage.Print;
        }
        else
        {
            IsPrintNewAllVisible = true;
            PrintAllText = ResLanguage.PrintAll;
            foreach (DeliveryPrint item in deliveryPrints)
            {
                PickPrintItem printItem = new PickPrintItem();
                // Each tab hosts a PickPrintItem whose view model receives that entry through
                // UpdateInfo.
                var tabPage = new TabItem() { Content = printItem };
        
                var header = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
        
                var tabText = new TextBlock()
                {
                    Text = item.DeliveryPrintID.ToString(),
                    FontSize = 22
                };
               
                // The tab header shows the entry's DeliveryPrintID in a 22-point TextBlock.
                header.Children.Add(tabText);
                tabPage.Header = header;
                (this.Control as PickCompletionPromptPrinting).TabPickCompletePrintControl.Items.Add(tabPage);
                (printItem.DataContext as PickPrintItemViewModel).UpdateInfo(item);
            }
        }
    }

    /// <summary>
    /// Any print result clears the loading flag, whatever the message contains.
    /// </summary>
    private void DeliveryPrintResultMessage_Handler(object sender, DeliveryPrintResultMessage e)
    {
        IsLoadingPrint = false;
    }

    /// <summary>
    /// Unregistering first keeps later print results from reaching a dialog that has already
    /// closed.
    /// </summary>
    public void Close()
    {
        NApp.UnRegister(this);
        RequestClose?.Invoke(this, null);
    }
}

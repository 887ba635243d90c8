using System.Collections.ObjectModel;
using System.Windows.Input;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;

namespace WmsStationUI.ViewModels.Setting;

/// <summary>
/// Lists the printers of the chosen kind through the registered print service, and saves the chosen
/// one as the station printer. Discovery reports arrive off the UI thread and are posted to it.
/// </summary>
public partial class SettingPrintViewModel : ViewModelBase
{
    [ObservableProperty] private string _currentPrinterName;
    [ObservableProperty] private bool _showPrintTest;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private double _dataGridHeight = double.NaN;
    [ObservableProperty] private PrinterItem _selectedPrinterItem;
    [ObservableProperty] private bool _isPrinterSelected;
    [ObservableProperty] private string _selectedPrinterType;
    [ObservableProperty] private string _selectedPrinterName;
    [ObservableProperty] private bool _showPrinterFlag;
    [ObservableProperty] private string _selectedPrinterFlag;

    public ObservableCollection<PrinterItem> PrinterItems { get; } = [];
    public ICommand PrintTestCommand { get; }
    public ICommand DiscoverPrinterCommand { get; }
    public ICommand SetDefaultPrinterCommand { get; }

    /// <summary>
    /// Remembered so DiscoverPrinterCommand repeats the last kind; it holds the enum default until
    /// a kind is chosen.
    /// </summary>
    private PrinterType _printerType;

    public SettingPrintViewModel()
    {
        PrintTestCommand = new RelayCommand(PrintUtils.PrintTest);
        DiscoverPrinterCommand = new RelayCommand(() => PrinterTypeSelectCommand_handler(_printerType));
        SetDefaultPrinterCommand = new RelayCommand(SetDefaultPrinterCommand_handler);
        var saved = ConfigUtils.GetPrinterItem();
        CurrentPrinterName = saved?.PrinterName;
        // Print test is offered only once a printer has been saved.
        ShowPrintTest = saved != null;
    }

    /// <summary>
    /// Lists the printers of one kind: the local ones at once, network and Bluetooth ones as their
    /// discovery reports them.
    /// </summary>
    public void PrinterTypeSelectCommand_handler(PrinterType printerType)
    {
        _printerType = printerType;
        // The list and selection are cleared first, so a missing print service leaves an empty
        // list.
        PrinterItems.Clear();
        IsPrinterSelected = false;
        var service = WApp.GetPrintService();
        if (service == null)
        {
            return;
        }
        switch (printerType)
        {
            case PrinterType.Local:
                foreach (var name in service.GetLocalPrinterList())
                {
                    PrinterItems.Add(new PrinterItem { PrinterType = PrinterType.Local, PrinterName = name });
                }
                break;
            case PrinterType.Network:
                IsLoading = true;
                // Each network report carries the full list, so the items are rebuilt, not
                // appended. The list is read through a copy on the UI thread.
                service.GetDiscoveredNetworkPrinter().Register((_, list) => Dispatcher.UIThread.Post(() =>
                {
                    PrinterItems.Clear();
                    foreach (var item in list.ToList())
                    {
                        PrinterItems.Add(item);
                    }
                    // The first network report ends the loading state.
                    IsLoading = false;
                }));
                service.GetDiscoveredNetworkPrinter().StartDiscovery();
                break;
            case PrinterType.Bluetooth:
                IsLoading = true;
                // A report with no sender ends the scan.
                service.GetDiscoveredBluetoothPrinter().Register((sender, item) => Dispatcher.UIThread.Post(() =>
                {
                    if (sender == null)
                    {
                        IsLoading = false;
                    }
                    else
                    {
                        // Bluetooth reports one printer at a time, which is appended as it is
                        // found. Repeats are not filtered here.
                        PrinterItems.Add(item);
                    }
                }));
                service.GetDiscoveredBluetoothPrinter().StartDiscovery();
                break;
        }
    }

    /// <summary>
    /// Shows the clicked printer's kind, name and address (MAC for Bluetooth, IP otherwise).
    /// </summary>
    public void SelectItemCommand(PrinterItem item, string header)
    {
        if (item == null)
        {
            return;
        }
        SelectedPrinterItem = item;
        SelectedPrinterType = item.PrinterType.ToString();
        SelectedPrinterName = item.PrinterName;
        SelectedPrinterFlag = item.PrinterType == PrinterType.Bluetooth ? item.Mac : item.PrinterIp;
        // Local printers have no address, so the address field is hidden.
        ShowPrinterFlag = item.PrinterType != PrinterType.Local;
        IsPrinterSelected = true;
    }

    private void SetDefaultPrinterCommand_handler()
    {
        // Nothing is saved until a printer has been clicked.
        if (SelectedPrinterItem == null)
        {
            return;
        }
        ConfigUtils.SavePrinter(SelectedPrinterItem);
        CurrentPrinterName = SelectedPrinterItem.PrinterName;
        ShowPrintTest = true;
    }
}

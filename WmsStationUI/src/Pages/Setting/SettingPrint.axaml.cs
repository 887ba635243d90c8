/*
 * Code-behind for a printer settings page. It creates its own SettingPrintViewModel, and on load
 * reads the saved printer entry to choose which printer type to show. The load handler and all
 * four radio buttons go through ShowPrinterType, which sets grid column visibility and the address
 * panel, tells the view model the chosen type, and checks the matching radio button. Row selection
 * passes the selected PrinterItem and the clicked column's header to the view model.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using WmsCircle.Enums;
using WmsServer.Config;
using WmsStationUI.ViewModels.Setting;

namespace WmsStationUI.Pages.Setting;

public partial class SettingPrint : UserControl
{
    /// <summary>
    /// Casts DataContext on every access, so it depends on the constructor having set a
    /// SettingPrintViewModel and throws if DataContext is later replaced with another type.
    /// </summary>
    private SettingPrintViewModel ViewModel => (SettingPrintViewModel)DataContext!;


    public SettingPrint()
    {
        InitializeComponent();
        // The DataContext is set here, before Loaded can fire, so ViewModel already works in the
        // load handler and in ShowPrinterType.
        DataContext = new SettingPrintViewModel
        {
            Control = this
        }; 
        // Each time Loaded fires, the saved entry is read again and its type reapplied.
        Loaded += OnLoadedHandler;
    }


    private void OnLoadedHandler(object? sender, RoutedEventArgs e)
    {
        var printerItem = ConfigUtils.GetPrinterItem();
        // No saved entry falls back to Local.
        if (printerItem == null)
        {
            ShowPrinterType(WmsCircle.Enums.PrinterType.Local);
            return;
        }
        ShowPrinterType(printerItem.PrinterType);
    }

    private void DataGrid_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var dataGrid = sender as DataGrid;
        if (dataGrid is null)
        {
            return;
        }
        var selectedItem = dataGrid.SelectedItem;
        var currentColumn = dataGrid.CurrentColumn;
        // CurrentColumn is required so the clicked column's header text can be passed along with
        // the selected item. The selected item is passed, not the added one: a row deselected with
        // Ctrl while another stays selected adds none.
        if (selectedItem != null && currentColumn != null)
        {
            var header = currentColumn.Header.ToString();
            // The as cast yields null when the row is not a PrinterItem, and that null is passed
            // on to the view model.
            ViewModel.SelectItemCommand(selectedItem as  WmsCircle.Entity.PrinterItem,header);
        }
    }

    private void ShowPrinterType(PrinterType type)
    {
        // Columns are addressed by index, so indexes 1, 2, 3 and 5 must match the column order
        // declared in the markup; columns 0 and 4 are left untouched. Network and Middleware show
        // columns 1 and 2 and hide 3 and 5, Bluetooth does the reverse, and Local shows only
        // column 1.
        switch (type)
        {
            case PrinterType.Network:
                DataGridPrinterList.Columns[1].IsVisible = true;
                DataGridPrinterList.Columns[2].IsVisible = true;
                DataGridPrinterList.Columns[3].IsVisible = false;
                DataGridPrinterList.Columns[5].IsVisible = false;
                SelectStackPanelPrinterFlag.IsVisible = true;
                // The address label reads as an IP address here and as a MAC address for
                // Bluetooth; Local leaves the label text unchanged but hides its panel.
                SelectPrinterFlag.Text = WmsLocalization.Assets.ResLanguage.PrinterIp;
                ViewModel.PrinterTypeSelectCommand_handler(PrinterType.Network);
                RadioButtonNetworkPrinter.IsChecked = true;
                break;
            case PrinterType.Middleware:
                DataGridPrinterList.Columns[1].IsVisible = true;
                DataGridPrinterList.Columns[2].IsVisible = true;
                DataGridPrinterList.Columns[3].IsVisible = false;
                DataGridPrinterList.Columns[5].IsVisible = false;
                SelectStackPanelPrinterFlag.IsVisible = true;
                SelectPrinterFlag.Text = WmsLocalization.Assets.ResLanguage.PrinterIp;
                ViewModel.PrinterTypeSelectCommand_handler(PrinterType.Middleware);
                RadioButtonMiddlewarePrinter.IsChecked = true;
                break;
            case PrinterType.Bluetooth:
                DataGridPrinterList.Columns[1].IsVisible = false;
                DataGridPrinterList.Columns[2].IsVisible = false;
                DataGridPrinterList.Columns[3].IsVisible = true;
                DataGridPrinterList.Columns[5].IsVisible = true;
                SelectStackPanelPrinterFlag.IsVisible = true;
                SelectPrinterFlag.Text = WmsLocalization.Assets.ResLanguage.PrinterMac;
                ViewModel.PrinterTypeSelectCommand_handler(PrinterType.Bluetooth);
                RadioButtonBluetooth.IsChecked = true;
                break;
            // Local and any other enum value land here, so an unrecognised saved type is shown and
            // reported to the view model as Local.
            default:
                DataGridPrinterList.Columns[1].IsVisible = true;
                DataGridPrinterList.Columns[2].IsVisible = false;
                DataGridPrinterList.Columns[3].IsVisible = false;
                DataGridPrinterList.Columns[5].IsVisible = false;
                SelectStackPanelPrinterFlag.IsVisible = false;
                ViewModel.PrinterTypeSelectCommand_handler(PrinterType.Local);
                RadioButtonLocalPrinter.IsChecked = true;
                break;
        }
    }




    /// <summary>
    /// A click reapplies the whole layout and notifies the view model again, even when that type
    /// was already selected.
    /// </summary>
    private void RadioButtonLocalPrinter_OnClick(object? sender, RoutedEventArgs e)
    {
        ShowPrinterType(PrinterType.Local);
    }

    private void RadioButtonMiddlewarePrinter_OnClick(object? sender, RoutedEventArgs e)
    {
        ShowPrinterType(PrinterType.Middleware);
    }

    private void RadioButtonNetworkPrinter_OnClick(object? sender, RoutedEventArgs e)
    {
        ShowPrinterType(PrinterType.Network);
    }

    private void RadioButtonBluetooth_OnClick(object? sender, RoutedEventArgs e)
    {
        ShowPrinterType(PrinterType.Bluetooth);
    }
}

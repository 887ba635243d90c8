/*
 * Covers printing from two sides. The settings page lists network printers found from a hosts file
 * and saves the chosen one to the station's config. PrintUtils renders a label from the delivery
 * default template and hands it to the registered print service. LabelPrinter sets that up: it
 * registers a RecordingPrintService, saves a local printer and puts a template into the shared
 * default map. The recorded bitmap is then checked by reading its pixels and decoding the QR code
 * with ZXing.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.VisualTree;
using WmsAlpaca.Printer.Bluetooth;
using WmsAlpaca.Printer.IppPrint;
using WmsCircle.DataPack.System;
using WmsCircle.Entity;
using WmsCircle.Enums;
using WmsCircle.Server;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.Pages.Setting;
using WmsStationUI.ViewModels;
using WmsStationUI.ViewModels.Setting;
using WmsStationUI.Views;
using Xunit;
using ZXing;

namespace WmsStation.Tests;

public class PrintingTests
{
    [AvaloniaFact]
    public async Task DiscoveredNetworkPrinterIsChosenAndSaved()
    {
        var hosts = Path.GetTempFileName();
        File.WriteAllText(hosts, """
            [{"DisplayName":"Zebra ZD421","IPAddress":"127.0.0.2","Services":{"_ipp._tcp.local.":{"Port":631,"Properties":[]}}},
             {"DisplayName":"Brother QL","IPAddress":"127.0.0.3","Services":{"_ipp._tcp.local.":{"Port":631,"Properties":[]}}}]
            """);
        // The variable is set before the station starts, so every network scan in this test reads
        // these two hosts.
        Environment.SetEnvironmentVariable("WMS_STANDIN_ZEROCONF_HOSTS", hosts);
        // The finally block clears the variable and deletes the file even when an assertion fails,
        // so later tests don't see these hosts.
        try
        {
            await using var station = await Station.StartAsync(deviceActive: true);
            await StationTests.Login(await StationTests.LoginPage(station), "admin", "admin123");
            var view = await station.PageIs<MainView>();
            var main = (MainViewViewModel)view.DataContext!;
            main.Menus.MenuItems.SelectMany(m => m.Children).First(m => m.Key == "SettingPrint").ActivateCommand.Execute(null);
            await Station.Until(() => view.GetVisualDescendants().OfType<SettingPrint>().Any(p => p.IsLoaded));
            var page = view.GetVisualDescendants().OfType<SettingPrint>().First();
            var viewModel = (SettingPrintViewModel)page.DataContext!;

            // Clicking the network radio starts discovery. The test waits until both hosts are
            // listed.
            page.FindControl<RadioButton>("RadioButtonNetworkPrinter")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            await Station.Until(() => viewModel.PrinterItems.Count == 2);
            Assert.False(viewModel.IsLoading);
            // Both rows chosen (the second with Ctrl), then the second unchosen with Ctrl: the first is shown.
            station.Window.UpdateLayout();
            // Sorting by Index makes rows[0] the first printer, Zebra ZD421.
            var rows = page.GetVisualDescendants().OfType<DataGridRow>().OrderBy(r => r.Index).ToList();
            // Clicks the middle of the row, with any modifier keys given.
            void Click(DataGridRow row, RawInputModifiers modifiers = RawInputModifiers.None) =>
                PrinterTemplateTests.Click(station.Window, row, new Point(row.Bounds.Width / 2, row.Bounds.Height / 2), modifiers);
            Click(rows[0]);
            Click(rows[1], RawInputModifiers.Control);
            // With both rows chosen, the one clicked last is shown.
            Assert.Equal("Brother QL", viewModel.SelectedPrinterName);
            Click(rows[1], RawInputModifiers.Control);
            Assert.Equal(("Zebra ZD421", "127.0.0.2:631"), (viewModel.SelectedPrinterName, viewModel.SelectedPrinterFlag));
            viewModel.SetDefaultPrinterCommand.Execute(null);

            Assert.Equal("Zebra ZD421", viewModel.CurrentPrinterName);
            // Polls the config file until the chosen address has been written to it.
            await Station.Until(() => File.ReadAllText(station.ConfigFile).Contains("127.0.0.2:631"));
            // Reading the saved printer back gives type Network.
            Assert.Equal(PrinterType.Network, ConfigUtils.GetPrinterItem().PrinterType);
        }
        finally
        {
            Environment.SetEnvironmentVariable("WMS_STANDIN_ZEROCONF_HOSTS", null);
            File.Delete(hosts);
        }
    }

    /// <summary>
    /// Records every PrintBitmap call with its printer name. The printer lists are always empty,
    /// and each discovery getter returns a new object.
    /// </summary>
    internal class RecordingPrintService : IWmsPrintService
    {
        public readonly List<(object Bitmap, string Printer)> Printed = [];
        public List<string> GetLocalPrinterList() => [];
        public List<PrinterItem> GetNetworkPrinterList() => [];
        public void PrintBitmap(object bitmap, string printerName) => Printed.Add((bitmap, printerName));
        public void PrintPdf(string filePath, string printerName) { }
        public IDiscoveredNetworkPrinter GetDiscoveredNetworkPrinter() => new DiscoveredNetworkPrinter();
        public IDiscoveredBluetoothPrinter GetDiscoveredBluetoothPrinter() => new DiscoveredBluetoothPrinter();
    }

    /// <summary>
    /// Copies the bitmap into a new array with four bytes per pixel and a stride of width × 4, so a
    /// 300 × 200 label fills 240,000 bytes. fixed pins the array while CopyPixels writes through
    /// the pointer.
    /// </summary>
    private static byte[] Pixels(Bitmap bitmap)
    {
        var size = bitmap.PixelSize;
        var pixels = new byte[size.Width * size.Height * 4];
        unsafe
        {
            fixed (byte* buffer = pixels)
            {
                bitmap.CopyPixels(new PixelRect(size), (nint)buffer, pixels.Length, size.Width * 4);
            }
        }
        return pixels;
    }

    /// <summary>
    /// Reads the QR code of a rendered label, its transparent background taken as white.
    /// </summary>
    internal static string ReadQrCode(Bitmap bitmap)
    {
        var size = bitmap.PixelSize;
        var pixels = Pixels(bitmap);
        var gray = new byte[size.Width * size.Height];
        for (var i = 0; i < gray.Length; i++)
        {
            // The average of the first three channels, with integer division.
            var luminance = (pixels[i * 4] + pixels[i * 4 + 1] + pixels[i * 4 + 2]) / 3;
            // Blends the pixel over white by its alpha: alpha 0 gives 255, opaque black gives 0,
            // and black at alpha 128 gives 255 - 128 × 255 / 255 = 127.
            gray[i] = (byte)(255 - pixels[i * 4 + 3] * (255 - luminance) / 255);
        }
        var source = new RGBLuminanceSource(gray, size.Width, size.Height, RGBLuminanceSource.BitmapFormat.Gray8);
        // Only QR codes are searched for, with TryHarder on. If none is found, Decode returns null
        // and so does this method.
        return new BarcodeReaderGeneric { Options = { TryHarder = true, PossibleFormats = [BarcodeFormat.QR_CODE] } }
            .Decode(source)?.Text;
    }

    /// <summary>
    /// Records the labels printed from now on, from a delivery template of the order number's text
    /// and a QR code of the <paramref name="qrBind"/> field.
    /// </summary>
    internal static RecordingPrintService LabelPrinter(string qrBind)
    {
        var printService = new RecordingPrintService();
        // Registers the recorder as the print service, then saves a local printer named "Label
        // printer" as the one to print on.
        WApp.Register(printService);
        ConfigUtils.SavePrinter(new PrinterItem { PrinterName = "Label printer", PrinterType = PrinterType.Local });
        // The template sits in the shared default map under DELIVERY, replacing any earlier entry.
        // Its panel is 300 × 200, the text is at 10,10 (200 × 30) and the QR code at 150,60 (120 ×
        // 120).
        UApp.PrintTemplateMap[OrderType.DELIVERY] = new TaskTypeDefaultPrintTemplate
        {
            TaskType = "DELIVERY", PrintTemplateID = 901, TemplateName = "Bin label",
            PrintTemplate = $$"""
                [{"ComponentName":"Panel","Name":"Panel","Width":300,"Height":200},
                 {"ComponentName":"TextBlockCherry","Name":"t1","Text":"[OrderNo]","Bind":"OrderNo","X":10,"Y":10,"Width":200,"Height":30,"Color":"#000000","FontSize":14},
                 {"ComponentName":"QrcodeCherry","Name":"q1","Bind":"{{qrBind}}","X":150,"Y":60,"Width":120,"Height":120}]
                """
        };
        return printService;
    }

    [AvaloniaFact]
    public async Task LabelFromTheDefaultTemplateCarriesTheDataToThePrinter()
    {
        await using var station = await Station.StartAsync(deviceActive: true);
        var printService = LabelPrinter("BinBarcode");

        // No wait follows, so the bitmap must already be recorded by the time PrintDelivery
        // returns.
        PrintUtils.PrintDelivery(new DeliveryOrderCompletePrintData { OrderNo = "DO-4242", BinBarcode = "BIN-0007" });

        var (bitmap, printer) = Assert.Single(printService.Printed);
        Assert.Equal("Label printer", printer);
        var label = Assert.IsType<Bitmap>(bitmap);
        // The label is the size of the template's panel.
        Assert.Equal(new PixelSize(300, 200), label.PixelSize);
        // The QR code holds the BinBarcode value, "BIN-0007", not the order number.
        Assert.Equal("BIN-0007", ReadQrCode(label));
        // The text (the rows above the QR code) has anti-aliased edges: partly covered pixels.
        Assert.Contains(Pixels(label).Take(300 * 4 * 50).Where((_, i) => i % 4 == 3), alpha => alpha is > 0 and < 255);
    }
}

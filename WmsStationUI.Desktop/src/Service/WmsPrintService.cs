using Avalonia.Media.Imaging;
using MonoMac.AppKit;
using MonoMac.CoreGraphics;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using WmsAlpaca.Printer;
using WmsAlpaca.Printer.Bluetooth;
using WmsAlpaca.Printer.IppPrint;
using WmsAlpaca.Server;
using WmsCircle.Server;

namespace WmsStationUI.Desktop.Service;

public class WmsPrintService : AlpacaPrintService
{
  /// <summary>
  /// Network and Bluetooth printer discovery are handed to the base service; this class adds local
  /// printer listing and bitmap printing.
  /// </summary>
  public WmsPrintService() : base(new DiscoveredNetworkPrinter(), new DiscoveredBluetoothPrinter()) { }

  /// <summary>
  /// PDF printing has no body here; calls return without printing.
  /// </summary>
  public override void PrintPdf(string filePath, string printerName)
  {
  }

  // Avalonia模式专用
  public override List<String> GetLocalPrinterList()
  {
    List<string> list = new List<String>();
    // System.Drawing printer enumeration is not used on macOS; AppKit's printer list is used there
    // instead.
    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
    {
      foreach (var printer in NSPrinter.PrinterNames)
      {
        list.Add(printer);
      }
    }
    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
    {
      // The print spooler's destinations, one name a line.
      list.AddRange(Spooler("lpstat", "-e").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
    else
    {
      foreach (string printer in PrinterSettings.InstalledPrinters)
      {
        list.Add(printer);
      }
    }
    return list;
  }

  /// <summary>
  /// Only macOS prints; on other platforms the call returns without printing. The object must be an
  /// Avalonia Bitmap or the cast throws.
  /// </summary>
  public override void PrintBitmap(object bitmap, string printerName)
  {
    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
      PrintBitmapOsx((Bitmap)bitmap, printerName);
    else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
      PrintBitmapLinux((Bitmap)bitmap, printerName);
  }

  /// <summary>
  /// Linux: the label is saved as a PNG and handed to the print spooler's chosen destination.
  /// </summary>
  private void PrintBitmapLinux(Bitmap bitmap, string printerName)
  {
    var tempPath = Path.Combine(PrinterServer.GetPrintTempPath(), Guid.NewGuid() + ".png");
    bitmap.Save(tempPath);
    Spooler("lp", "-d", printerName, tempPath);
    File.Delete(tempPath);
  }

  /// <summary>
  /// Runs a print spooler command and returns what it printed; a missing spooler gives nothing.
  /// </summary>
  private static string Spooler(string command, params string[] arguments)
  {
    try
    {
      using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(command, arguments)
        { RedirectStandardOutput = true, UseShellExecute = false });
      var output = process!.StandardOutput.ReadToEnd();
      process.WaitForExit();
      return output;
    }
    catch (System.ComponentModel.Win32Exception)
    {
      return "";
    }
  }

  /// <summary>
  /// macOS: the label is saved to a temporary file and printed through AppKit.
  /// </summary>
  /// <param name="bitmap"></param>
  /// <param name="printerName"></param>
  private void PrintBitmapOsx(Bitmap bitmap, string printerName)
  {
    // 获取打印设置
    var printInfo = NSPrintInfo.SharedPrintInfo;
    // This changes the shared print info, so the chosen printer persists for later AppKit print
    // operations.
    printInfo.Printer = NSPrinter.PrinterWithName(printerName);

    // 保存Bitmap到临时PNG文件
    var fileName = Guid.NewGuid().ToString();
    var tempPath = Path.Combine(PrinterServer.GetPrintTempPath(), fileName);
    // The image is written to a temporary file because NSImage is loaded from a path rather than
    // from the Avalonia bitmap.
    bitmap.Save(tempPath);

    // 创建打印操作
    var printOperation = NSPrintOperation.FromView(new NSImageView(new CGRect(0, 0, bitmap.Size.Width, bitmap.Size.Height))
    {
      Image = new NSImage(tempPath)
    }, printInfo);
    // Both panels are hidden so the job runs without user interaction.
    printOperation.ShowsPrintPanel = false;
    printOperation.ShowsProgressPanel = false;

    // 执行打印
    printOperation.RunOperation();
    File.Delete(tempPath);
  }
}

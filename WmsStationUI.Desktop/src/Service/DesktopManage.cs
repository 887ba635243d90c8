/*
 * Registers the desktop platform services before the Avalonia app starts: device and network
 * helpers, the print service, and, on macOS only, AppKit initialization followed by the permission
 * service.
 */
using Avalonia.Controls;
using MonoMac.AppKit;
using NLog;
using System.Runtime.InteropServices;
using WmsCircle.Server;
using WmsServer.Core;

namespace WmsStationUI.Desktop.Service;

public static class DesktopManage
{
  private static bool _isInitialized = false;

  public static void Register()
  {
    DesktopUtils.Register();
    WApp.Register(new WmsPrintService());
    EnsureOsxInitialized();
  }

  private static void EnsureOsxInitialized()
  {
    if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
    {
      // The flag guards only the macOS branch, so a repeated Register call registers the helpers
      // and print service again but initializes AppKit once.
      if (_isInitialized)
        return;
      _isInitialized = true;

      NSApplication.Init();

      WApp.Register(new DesktopPermissionService());
    }
  }
}

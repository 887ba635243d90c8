using System;
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Dialogs;
using WmsStationUI.Desktop.Service;

namespace WmsStationUI.Desktop;

/// <summary>
/// Platform attributes let platform-specific APIs such as PrinterSettings and the IOKit imports be
/// called without analyzer warnings on these three systems.
/// </summary>
[SupportedOSPlatform("windows")]
[SupportedOSPlatform("linux")]
[SupportedOSPlatform("macos")]
sealed class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    public static void Main(string[] args)
    {
        // Services must be registered before the Avalonia app starts, so the interface can resolve
        // them from its first view.
        DesktopManage.Register();
        BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    private static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .UseManagedSystemDialogs()
            .WithInterFont()
            .LogToTrace();
}

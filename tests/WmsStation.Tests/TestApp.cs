using Avalonia;
using Avalonia.Headless;
using WmsStation.Tests;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(TestApp))]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WmsStation.Tests;

/// <summary>
/// The program's App (themes, resources, view locator) on the headless platform. Its start sequence
/// runs only under a desktop lifetime, so tests start what they need themselves.
/// </summary>
public class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<WmsStationUI.App>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}

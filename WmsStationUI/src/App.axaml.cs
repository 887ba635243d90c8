/*
 * Startup runs once, when the framework finishes initialising, and the order matters. Logging is
 * set up first. The three configuration files are then registered under one manager, and the
 * language is read from the registered app config. The connection is prepared before the main
 * window is built, so the saved theme can be looked up in the window's view model. Closing the
 * window tears down the connection and then logging.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using NLog;
using WmsAlpaca;
using WmsLocalization.Server;
using WmsServer.Config;
using WmsServer.Core;
using WmsServer.Utils;
using WmsStationUI.ViewModels;
using WmsStationUI.Views;

namespace WmsStationUI;

/// <summary>
/// Starts logging, the configuration files, the language and the server connection, then shows the
/// main window.
/// </summary>
public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Setup runs only under the classic desktop lifetime; any other lifetime goes straight to
        // the base call.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var baseDirectory = AppContext.BaseDirectory;
            // With optional: true, a missing nlog.config does not stop start-up.
            LogManager.Setup().LoadConfigurationFromFile(Path.Combine(baseDirectory, "nlog.config"), optional: true);
            // A single manager over the three JSON files is shared by the three registrations
            // below.
            var configManager = new ConfigManager(Path.Combine(baseDirectory, "config.json"),
                Path.Combine(baseDirectory, "license.json"), Path.Combine(baseDirectory, "appcache.json"));
            ConfigUtils.Register(configManager);
            LicenseUtils.Register(configManager);
            UICacheUtils.Register(configManager);
            PCherry.Init();
            // This must follow ConfigUtils.Register, because GetAppConfig reads through it.
            LanguageManager.SetLanguage(ConfigUtils.GetAppConfig().LanguageCode);
            SystemUtils.Register(desktop);
            NApp.Init();
            NApp.ResetConnectUrl();
            desktop.MainWindow = new MainWindow();
            // The theme is saved by name. FirstOrDefault gives null when no theme has that name,
            // and then the default variant stays.
            var savedTheme = ((MainWindowViewModel)desktop.MainWindow.DataContext!).MainViewViewModel.Themes
                .FirstOrDefault(t => t.Name == ConfigUtils.GetAppConfig().Theme);
            if (savedTheme != null)
            {
                RequestedThemeVariant = savedTheme.Theme;
            }
            // Shutdown order: the connection is destroyed first, then NLog flushes and closes its
            // targets.
            desktop.Exit += (_, _) =>
            {
                NApp.Destroy();
                LogManager.Shutdown();
            };
        }

        base.OnFrameworkInitializationCompleted();
    }
}

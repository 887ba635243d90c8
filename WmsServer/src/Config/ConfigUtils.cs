/*
 * Holds the one application config shared by the process. Register loads it through ConfigManager
 * and passes it to SystemConfig.Register, and every later getter and setter works on that same
 * instance. Each save method changes fields of the shared object in place and then writes the
 * whole object back. Register must run first; until then both static fields are null.
 */
using WmsCircle.Config;
using WmsCircle.Entity;
using WmsCircle.Enums;

namespace WmsServer.Config;

public static class ConfigUtils
{
    private static ConfigManager? _configManager;
    private static AppConfig? _appConfig;

    public static void Register(ConfigManager configManager)
    {
        _configManager = configManager;
        _appConfig = _configManager.LoadConfig();
            
        SystemConfig.Register(_appConfig);
    }

    /// <summary>
    /// Returns the shared instance itself, so changes made through it are written by the next save
    /// call.
    /// </summary>
    public static AppConfig GetAppConfig() => _appConfig;

    public static PrinterItem GetPrinterItem() => _appConfig.PrinterItem;

    public static void SaveWmsServer(string wmsServer,int port,bool useSsl,int stationGroupId,string stationType,string language)
    {
        _appConfig.ServerUrl = wmsServer;
        _appConfig.ServerPort = port;
        _appConfig.UseSsl = useSsl;
        _appConfig.StationGroupId = stationGroupId;
        _appConfig.LanguageCode = language;
        _appConfig.StationType = stationType;
            
        // SaveConfig is started but not awaited, so this returns before the file is written and a
        // failed write is not reported to the caller; the in-memory change is visible at once.
        _configManager.SaveConfig(_appConfig);
    }
        
    public static void SavePrinter(PrinterItem printerItem)
    {
        _appConfig.PrinterItem = printerItem;
        _configManager.SaveConfig(_appConfig);
    }
    public static void SaveTheme(string theme)
    {
        _appConfig.Theme = theme;
        _configManager.SaveConfig(_appConfig);
    }
        
    public static void SavePrinter(string brand, PrinterType printerType, string printerName, string printerIp)
    {
        // A new PrinterItem replaces the previous one entirely, so any field not set from these
        // four values goes back to its default.
        _appConfig.PrinterItem = new PrinterItem
        {
            Brand = brand,
            PrinterType = printerType,
            PrinterName = printerName,
            PrinterIp = printerIp
        };
        _configManager.SaveConfig(_appConfig);
    }
}

/*
 * Keeps the loaded license config in static state. Register loads it from its file, then
 * overwrites its ID and key with two newly generated GUID strings plus a fixed name and version.
 * It saves that and passes the object to SystemConfig.Register.
 */
using WmsCircle.Config;

namespace WmsServer.Config;

public static class LicenseUtils
{
    private static ConfigManager? _configManager;
    private static LicenseConfig? _licenseConfig;

    public static void Register(ConfigManager configManager)
    {
        _configManager = configManager;
        _licenseConfig = _configManager.LoadLicense();
            
        // This runs on every Register, so the stored ID and key change each time, whatever the
        // file held before.
        SaveWmsServer(Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), "Dalbemex", "1.0.01");

        SystemConfig.Register(_licenseConfig);
    }

    public static LicenseConfig GetAppConfig() => _licenseConfig!;

    /// <summary>
    /// Needs Register to have set both fields; it sets four fields on the shared object and starts
    /// the save without awaiting it.
    /// </summary>
    public static void SaveWmsServer(string licenseId,string licenseKey,string licenseName,string licenseVersion)
    {
        _licenseConfig.LicenseId = licenseId;
        _licenseConfig.LicenseKey = licenseKey;
        _licenseConfig.LicenseName = licenseName;
        _licenseConfig.LicenseVersion = licenseVersion;
            
        _configManager.SaveLicense(_licenseConfig);
    }

    public static readonly string InvalidLicense = "Invalid or expired license";

}

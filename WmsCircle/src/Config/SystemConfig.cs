/*
 * Stores one app, license and cache config in static fields, and each Register call replaces the
 * earlier instance of that type.
 */
namespace WmsCircle.Config;

public static class SystemConfig
{
    private static AppConfig _appConfig;
    private static LicenseConfig _licenseConfig;
    private static AppCacheConfig _appCacheConfig;
    public static void Register(AppConfig appConfig)
    {
        _appConfig = appConfig;
    }
    public static void Register(LicenseConfig licenseConfig)
    {
        _licenseConfig = licenseConfig;
    }
    public static void Register(AppCacheConfig appCacheConfig)
    {
        _appCacheConfig = appCacheConfig;
    }
    /// <summary>
    /// Throws NullReferenceException until Register(AppConfig) has run, and so does StationType.
    /// </summary>
    public static int GroupId => _appConfig.StationGroupId;
    
    public static string StationType => _appConfig.StationType;
}

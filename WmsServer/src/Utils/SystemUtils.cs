/*
 * Static access point for platform and device details and for shutting the app down. The desktop
 * lifetime and the device and network services come in through the Register overloads. The methods
 * that use them throw a NullReferenceException until the matching Register call has run. The other
 * methods read Environment, the current culture or the runtime directly.
 */
using Avalonia.Controls.ApplicationLifetimes;
using NLog;
using WmsCircle.Server;
using WmsServer.Core;

namespace WmsServer.Utils;

public static class SystemUtils
{
    private static readonly NLog.ILogger Logger  = 
        NLog.LogManager.GetCurrentClassLogger();
        
        
    private static IDeviceUtils? _deviceUtils;
    private static INetworkState? _networkState;
    private static IClassicDesktopStyleApplicationLifetime? _desktop;

    /// <summary>
    /// Must run before Shutdown is called.
    /// </summary>
    public static void Register(IClassicDesktopStyleApplicationLifetime desktop)
    {
        _desktop = desktop;
    }

    /// <summary>
    /// Must run before IsNetworkConnected, GetDeviceId, GetDeviceSessionId and GetLocalIp are
    /// called.
    /// </summary>
    public static void Register(IDeviceUtils deviceUtils, INetworkState networkState)
    {
        _deviceUtils = deviceUtils;
        _networkState = networkState;
    }


    public static void Shutdown()
    {
        _desktop!.Shutdown();
    }

    public static bool IsNetworkConnected()
    {
        return _networkState!.IsNetworkConnected();
    }

    public static string GetOsVersion()
    {
        return Environment.OSVersion.VersionString;
    }

    public static string GetOsLanguage()
    {
        // Culture name such as en-US, taken from the calling thread, so it can differ between
        // threads.
        return Thread.CurrentThread.CurrentCulture.Name;
    }

    public static PlatformID GetPlatform()
    {
        return Environment.OSVersion.Platform;
    }

    /// <summary>
    /// Android is reported as Unix by .NET and its version string holds only the kernel version,
    /// so the runtime's own platform check is used.
    /// </summary>
    public static bool IsAndroid()
    {
        return OperatingSystem.IsAndroid();
    }

    public static string GetDeviceId()
    {
        return _deviceUtils!.GetDeviceId();
    }


    /// <summary>
    /// Differs on each call: the hash of a fresh GUID, made non-negative, is appended to the device
    /// id after an underscore, e.g. a hash of -42 gives "id_42".
    /// </summary>
    public static string GetDeviceSessionId()
    {
        int hash = Guid.NewGuid().GetHashCode();
        if (hash < 0)
        {
            // int.MinValue stays negative, because negating it overflows back to itself.
            hash = -hash;
        }
        return _deviceUtils!.GetDeviceId() + "_" + hash;
    }

    public static string GetLocalIp()
    {
        return _deviceUtils!.GetLocalIp();
    }


    public static string GetOsName()
    {
        // Uses WApp's platform value rather than the OS details from Environment.
        return WApp.CurrentPlatform.ToString();
    }
}

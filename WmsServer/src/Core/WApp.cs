using System.Globalization;
using System.Reflection;
using WmsCircle.Enums;
using WmsCircle.Server;

namespace WmsServer.Core;

/// <summary>
/// Holds the platform services the host program registers, and tells the platform and the build
/// of each shipped component.
/// </summary>
public static class WApp
{
    private static IWmsPrintService? _printService;
    private static IPermissionService? _permissionService;

    public static void Register(IWmsPrintService printService)
    {
        _printService = printService;
    }

    public static void Register(IPermissionService permissionService)
    {
        _permissionService = permissionService;
    }

    public static IWmsPrintService? GetPrintService() => _printService;

    public static IPermissionService? GetPermissionService() => _permissionService;

    public static OsPlatform CurrentPlatform =>
        OperatingSystem.IsWindows() ? OsPlatform.Windows :
        OperatingSystem.IsMacOS() ? OsPlatform.Osx :
        OperatingSystem.IsAndroid() ? OsPlatform.Android :
        OperatingSystem.IsIOS() ? OsPlatform.Ios :
        OperatingSystem.IsLinux() ? OsPlatform.Linux : OsPlatform.None;

    /// <summary>
    /// One entry per loaded assembly of this program that carries a build time, oldest build first.
    /// </summary>
    public static IEnumerable<ComponentVersion> GetComponentVersions()
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(ComponentVersion.FromAssembly)
            .Where(c => c != null && c.Name.StartsWith("Wms"))
            .OrderBy(c => c!.CompilerOptions.CompileTime)
            .ToList()!;
    }
}

/// <summary>
/// A shipped assembly with its version and build time.
/// </summary>
public class ComponentVersion
{
    public string Name { get; set; }
    public string Version { get; set; }
    public CompilerOptions CompilerOptions { get; set; }

    /// <summary>
    /// Reads the BuildTime metadata (yyyyMMddHHmmss, UTC) that the build writes; null when missing.
    /// </summary>
    public static ComponentVersion? FromAssembly(Assembly assembly)
    {
        var stamp = assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == "BuildTime")?.Value;
        if (!DateTime.TryParseExact(stamp, "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
        {
            return null;
        }
        var name = assembly.GetName();
        return new ComponentVersion
        {
            Name = name.Name,
            Version = name.Version?.ToString(),
            CompilerOptions = new CompilerOptions { CompileTime = time }
        };
    }
}

public class CompilerOptions
{
    public DateTime CompileTime { get; set; }
}

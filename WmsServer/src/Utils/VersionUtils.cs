using System.Reflection;

namespace WmsServer.Utils;

public static class VersionUtils
{
    /// <summary>
    /// Version of the program that runs, e.g. "1.0.0.0".
    /// </summary>
    public static string GetMainVersion()
    {
        return (Assembly.GetEntryAssembly() ?? typeof(VersionUtils).Assembly).GetName().Version?.ToString() ?? "0.0.0.0";
    }

    /// <summary>
    /// Build stamp yyyyMMddHHmmss, which compares by date in its first eight digits.
    /// </summary>
    public static string GetCompileVersion(DateTime compileTime)
    {
        return compileTime.ToString("yyyyMMddHHmmss");
    }
}

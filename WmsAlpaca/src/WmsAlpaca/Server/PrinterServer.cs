/*
 * Returns the Cache folder under Assets in the application's base directory as the print temp
 * location, creating either folder if it is missing.
 */
namespace WmsAlpaca.Server;

public static class PrinterServer
{
    /// <summary>
    /// 获取打印临时文件目录
    /// </summary>
    /// <returns></returns>
    public static string GetPrintTempPath()
    {
        var assetsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        if (!Directory.Exists(assetsPath))
        {
            Directory.CreateDirectory(assetsPath);
        }

        var cachePath = Path.Combine(assetsPath, "Cache");
        if (!Directory.Exists(cachePath))
        {
            Directory.CreateDirectory(cachePath);
        }

        return cachePath;
    }
}

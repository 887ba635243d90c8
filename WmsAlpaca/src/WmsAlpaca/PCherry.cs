/*
 * On macOS only, Init makes sure an Assets folder and its Cache subfolder exist under the
 * application's base directory, the same folders that PrinterServer.GetPrintTempPath prepares. On
 * other platforms it does nothing, and folders that already exist are left as they are.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WmsAlpaca;

public class PCherry
{
    public static void Init()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // macOS平台专属的初始化代码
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
        }
    }
}

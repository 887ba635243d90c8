namespace WmsServer.Utils;

/// <summary>
/// Supplies the device identity and local IP reported by the workstation.
/// </summary>
public interface IDeviceUtils
{
    /// <summary>
    /// 获取机器的唯一id
    /// </summary>
    string GetDeviceId();

    /// <summary>
    /// 获取机器IP
    /// </summary>
    string GetLocalIp();
}

/*
 * Registers the desktop device and network helpers with SystemUtils and derives a raw device
 * identifier from a network adapter's MAC address, falling back to the machine name.
 */
using NLog;
using System.Net.NetworkInformation;
using WmsCircle.Server;
using WmsServer.Utils;

namespace WmsStationUI.Desktop.Service;

public static class DesktopUtils
{
  private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

  public static void Register()
  {
    SystemUtils.Register(new DeviceUtils(), new NetworkState());
  }

  public static string GetDeviceId()
  {
    try
    {
      // Takes the first Up, non-loopback adapter in the order the OS lists them; with no such
      // adapter nic is null and adapterId becomes empty.
      NetworkInterface? nic = NetworkInterface
          .GetAllNetworkInterfaces()
          .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).FirstOrDefault();

      string adapterId = nic?.GetPhysicalAddress().ToString() ?? "";
      if (!string.IsNullOrEmpty(adapterId))
      {
        Logger.Debug("MAC Address: " + adapterId);
        return adapterId.ToUpper();
      }

      return Environment.MachineName;
    }
    catch (Exception ex)
    {
      // An exception yields an empty id, which DeviceUtils.GetDeviceId returns unchanged.
      Logger.Error("Error getting unique device identifier: " + ex.Message);
      return string.Empty;
    }
  }
} // DesktopUtils

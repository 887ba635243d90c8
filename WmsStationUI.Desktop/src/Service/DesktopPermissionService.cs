using WmsCircle.Server;

namespace WmsStationUI.Desktop.Service;

public class DesktopPermissionService : IPermissionService
{
  /// <summary>
  /// Desktop has no runtime permission model, so every request reports Granted without prompting.
  /// </summary>
  public Task<PermissionStatus> RequestPermissionAsync(string permission)
  {
    return Task.FromResult(PermissionStatus.Granted);
  }
}

/*
 * Asynchronously requests a named permission and yields Granted, the zero default, or Denied.
 */
using System.Threading.Tasks;

namespace WmsCircle.Server
{
    public interface IPermissionService
    {
        Task<PermissionStatus> RequestPermissionAsync(string permission);
    }
    public enum PermissionStatus
    {
        Granted,
        Denied
    }
}

/*
 * Declares one parameterless Close operation for implementers to provide.
 */
namespace WmsServer.Utils;

public interface IAppUtils
{
    void Close();
}

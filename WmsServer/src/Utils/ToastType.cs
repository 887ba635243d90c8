/*
 * Two values that tell a window toast from a window notification.
 */
namespace WmsServer.Utils;

public enum ToastType
{
    WindowToast,
    WindowNotification
}

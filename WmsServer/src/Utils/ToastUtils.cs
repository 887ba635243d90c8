/*
 * Static front end that shows user messages either as Ursa window toasts or as Avalonia window
 * notifications, chosen by the stored ToastType. Register must run first to store both managers;
 * until then the null-conditional calls make every Show method do nothing. The success, warning
 * and error paths move to the UI thread when called from elsewhere. Show and ShowInfo call the
 * managers on the caller's thread.
 */
using Avalonia.Controls.Notifications;
using Ursa.Controls;
using Avalonia.Threading;
using WmsLocalization.Assets;

using Avalonia;

namespace WmsServer.Utils;

public static class ToastUtils
{
    public static void Register(WindowToastManager windowToastManager, WindowNotificationManager notificationManager, ToastType toastType)
    {
        ToastManager = windowToastManager;
        NotificationManager = notificationManager;
        ToastType = toastType;
        notificationManager.Position = NotificationPosition.TopRight;
    }

    private static WindowToastManager ToastManager { get; set; }
    private static WindowNotificationManager NotificationManager { get; set; }

    private static ToastType ToastType { get; set; }

    public static void SetNotificationType(ToastType toastType)
    {
        ToastType = toastType;
    }

    /// <summary>
    /// Only this overload lets the caller pick the notification type, which becomes the
    /// notification title through its enum name, so NotificationType.Error gives the title Error.
    /// In toast mode the type is ignored and a plain toast is shown.
    /// </summary>
    public static void Show(string message, NotificationType notificationType = NotificationType.Information)
    {
        if (ToastType == ToastType.WindowToast)
        {
            ToastManager?.Show(new Toast(message));
            return;
        }
        NotificationManager?.Show(new Notification(notificationType.ToString(), message));
    }

    public static void ShowInfo(string message)
    {
        if (ToastType == ToastType.WindowToast)
        {
            ToastManager?.Show(new Toast(message));
            return;
        }
        NotificationManager?.Show(new Notification(NotificationType.Information.ToString(), message));
    }

    public static void ShowOtherOperationsInProgress()
    {
        ShowWarning(WmsLocalization.Assets.ResLanguage.OtherOperationsInProgress);
    }
    
    public static void ShowSuccess()
    {
        ShowSuccess(WmsLocalization.Assets.ResLanguage.OperationSuccess);
    }

    public static void ShowSuccess(string message)
    {
        // When Application.Current is null the comparison with true fails, so the message is
        // posted to the dispatcher rather than shown inline. A posted message appears after this
        // call returns.
        if (Avalonia.Application.Current?.CheckAccess() == true)
        {
            ShowSuccessOnUiThread(message);
        }
        else
        {
            Dispatcher.UIThread.Post(() => { ShowSuccessOnUiThread(message); });
        }
    }
    
    private static void ShowSuccessOnUiThread(string message)
    {
        if (ToastType == ToastType.WindowToast)
        {
            // Toasts get the type as a separate argument, whereas notifications carry it only in
            // their title.
            ToastManager?.Show(new Toast(message), NotificationType.Success);
            return;
        }
        NotificationManager?.Show(new Notification(NotificationType.Success.ToString(), message));
    }
    
    public static void ShowRefusedPermission()
    {
        ShowWarning(WmsLocalization.Assets.ResLanguage.RefusedPermissionToast);
    }

    public static void ShowWarningIsNotNull()
    {
        ShowWarning(ResLanguage.Info_is_not_null);
    }
    
    public static void ShowWarning(string message)
    {
        if (Avalonia.Application.Current?.CheckAccess() == true)
        {
            ShowWarningOnUiThread(message);
        }
        else
        {
            Dispatcher.UIThread.Post(() => { ShowWarningOnUiThread(message); });
        }
    }
    
    private static void ShowWarningOnUiThread(string message)
    {
        if (ToastType == ToastType.WindowToast)
        {
            ToastManager?.Show(new Toast(message), NotificationType.Warning);
            return;
        }
        NotificationManager?.Show(new Notification(NotificationType.Warning.ToString(), message));
    }
    
    public static void ShowError(int errorCode)
    {
        // The code is inserted into the localized ShowErrorCode format string at its placeholder,
        // so passing 42 shows that text with 42 in place.
        ShowError(string.Format(ResLanguage.ShowErrorCode, errorCode));
    }
    
    public static void ShowError(string message)
    {
        if (Avalonia.Application.Current?.CheckAccess() == true)
        {
            ShowErrorOnUiThread(message);
        }
        else
        {
            Dispatcher.UIThread.Post(() => { ShowErrorOnUiThread(message); });
        }
    }
    
    private static void ShowErrorOnUiThread(string message)
    {
        if (ToastType == ToastType.WindowToast)
        {
            ToastManager?.Show(new Toast(message), NotificationType.Error);
            return;
        }
        NotificationManager?.Show(new Notification(NotificationType.Error.ToString(), message));
    }
}

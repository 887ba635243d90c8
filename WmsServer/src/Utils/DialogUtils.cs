/*
 * Builds option sets for Ursa overlay dialogs. Every set opens the dialog centred and not full
 * screen, lets the user drag it but not resize it, shows a close button, and keeps it open on a
 * click outside. The sets differ only in buttons, mode and title.
 */
using Ursa.Controls;

namespace WmsServer.Utils;

public class DialogUtils
{
    /// <summary>
    /// A single OK button suits a message the user only has to acknowledge. The mode is Info.
    /// </summary>
    public static OverlayDialogOptions CreateDefaultTipsOptions(string title)
    {
        return new OverlayDialogOptions
        {
            FullScreen = false,
            HorizontalAnchor = HorizontalPosition.Center,
            VerticalAnchor = VerticalPosition.Center,
            Mode = DialogMode.Info,
            Buttons = DialogButton.OK,
            Title = title,
            CanLightDismiss = false,
            CanDragMove = true,
            IsCloseButtonVisible = true,
            CanResize = false,
            StyleClass = null
        };
    }

    /// <summary>
    /// Passes a null title to the titled overload.
    /// </summary>
    public static OverlayDialogOptions CreateDefaultOptions()
    {
        return CreateDefaultOptions(null);
    }


    /// <summary>
    /// Same layout as the tips options, but with OK and Cancel buttons.
    /// </summary>
    public static OverlayDialogOptions CreateDefaultOptions(string title)
    {
        return new OverlayDialogOptions
        {
            FullScreen = false,
            HorizontalAnchor = HorizontalPosition.Center,
            VerticalAnchor = VerticalPosition.Center,
            Mode = DialogMode.Info,
            Buttons = DialogButton.OKCancel,
            Title = title,
            CanLightDismiss = false,
            CanDragMove = true,
            IsCloseButtonVisible = true,
            CanResize = false,
            StyleClass = null
        };
    }

    /// <summary>
    /// Leaves Mode, Buttons and StyleClass unset, so they keep the OverlayDialogOptions defaults.
    /// The title is null.
    /// </summary>
    public static OverlayDialogOptions CreateCustomOptions()
    {
        return new OverlayDialogOptions
        {
            FullScreen = false,
            HorizontalAnchor = HorizontalPosition.Center,
            VerticalAnchor = VerticalPosition.Center,
            Title = null,
            CanLightDismiss = false,
            CanDragMove = true,
            IsCloseButtonVisible = true,
            CanResize = false,
        };
    }
}

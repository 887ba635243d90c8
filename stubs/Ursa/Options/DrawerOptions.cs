// Stand-in: a small replacement for the Ursa UI control library (Ursa.Avalonia), which no registry serves here.
using Ursa.Common;

namespace Ursa.Controls.Options;

/// <summary>How Drawer.ShowCustomModal shows a drawer.</summary>
public class DrawerOptions
{
    /// <summary>The host edge the drawer is docked to.</summary>
    public Position Position { get; set; } = Position.Right;

    /// <summary>Kept for callers; custom drawers bring their own buttons.</summary>
    public DialogButton Buttons { get; set; } = DialogButton.None;

    /// <summary>A click on the mask outside the drawer closes it (default result).</summary>
    public bool CanLightDismiss { get; set; }

    public bool IsCloseButtonVisible { get; set; } = true;

    public string? Title { get; set; }

    /// <summary>Kept for callers; this stand-in never resizes.</summary>
    public bool CanResize { get; set; }
}

using Avalonia.Controls;

namespace WmsCherry.Component;

/// <summary>
/// The label background; its child panel (replaceable through Child) holds the components.
/// </summary>
public class PanelCherry : CherryBase
{
    public PanelCherry()
    {
        Child = new Panel();
    }

    /// <summary>
    /// The panel inside, i.e. Child when it is a Panel.
    /// </summary>
    public Panel GetInnerPanel() => Child as Panel;

    /// <summary>
    /// Called when a click lands outside any component: drops a pending press, so no Click follows.
    /// </summary>
    public void OnLostFocus()
    {
        Pressed = false;
    }
}

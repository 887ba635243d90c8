using Avalonia;
using Avalonia.Input;

namespace WmsCherry.Component;

/// <summary>
/// A press on a component.
/// </summary>
public class MouseDownEventArgs(PointerPressedEventArgs args) : EventArgs
{
    public PointerPressedEventArgs Args { get; } = args;

    /// <summary>
    /// The button that was pressed.
    /// </summary>
    public MouseButton Button => Args.Properties.PointerUpdateKind switch
    {
        PointerUpdateKind.LeftButtonPressed => MouseButton.Left,
        PointerUpdateKind.RightButtonPressed => MouseButton.Right,
        PointerUpdateKind.MiddleButtonPressed => MouseButton.Middle,
        PointerUpdateKind.XButton1Pressed => MouseButton.XButton1,
        PointerUpdateKind.XButton2Pressed => MouseButton.XButton2,
        _ => MouseButton.None,
    };

    public Point GetPosition(Visual relativeTo) => Args.GetPosition(relativeTo);
}

/// <summary>
/// A pointer move over (or captured by) a component.
/// </summary>
public class MouseMoveEventArgs(PointerEventArgs args) : EventArgs
{
    public PointerEventArgs Args { get; } = args;

    public Point GetPosition(Visual relativeTo) => Args.GetPosition(relativeTo);
}

/// <summary>
/// A release on a component.
/// </summary>
public class MouseUpEventArgs(PointerReleasedEventArgs args) : EventArgs
{
    public PointerReleasedEventArgs Args { get; } = args;
}

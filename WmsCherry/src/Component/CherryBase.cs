using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace WmsCherry.Component;

/// <summary>
/// Common base of the label designer components: a unique default Name, a Direct-routed Click
/// and MouseDown/MouseMove/MouseUp events raised from the pointer events.
/// </summary>
public abstract class CherryBase : Border
{
    /// <summary>
    /// Raised on the component only (Direct), so a click on a child component never reaches a
    /// handler on the panel that holds it.
    /// </summary>
    public static readonly RoutedEvent<RoutedEventArgs> ClickEvent =
        RoutedEvent.Register<CherryBase, RoutedEventArgs>(nameof(Click), RoutingStrategies.Direct);

    /// <summary>
    /// True between a press on this component and the release that raises Click.
    /// </summary>
    private protected bool Pressed;

    protected CherryBase()
    {
        // Templates key their components by Name, so every component gets a unique one.
        Name = $"{GetType().Name}_{Guid.NewGuid():N}";
        // A transparent background makes the whole area hit-testable.
        Background = Brushes.Transparent;
    }

    /// <summary>
    /// Raised when the component is pressed and released.
    /// </summary>
    public event EventHandler<RoutedEventArgs> Click
    {
        add => AddHandler(ClickEvent, value);
        remove => RemoveHandler(ClickEvent, value);
    }

    public event EventHandler<MouseDownEventArgs> MouseDown;

    public event EventHandler<MouseMoveEventArgs> MouseMove;

    public event EventHandler<MouseUpEventArgs> MouseUp;

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        // Capture keeps moves coming during a fast drag; Handled keeps a parent component from
        // starting its own click.
        e.Pointer.Capture(this);
        e.Handled = true;
        Pressed = true;
        MouseDown?.Invoke(this, new MouseDownEventArgs(e));
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        MouseMove?.Invoke(this, new MouseMoveEventArgs(e));
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        MouseUp?.Invoke(this, new MouseUpEventArgs(e));
        if (!Pressed)
        {
            return;
        }

        Pressed = false;
        if (e.Pointer.Captured == this)
        {
            e.Pointer.Capture(null);
        }

        RaiseEvent(new RoutedEventArgs(ClickEvent, this));
    }

    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);
        Pressed = false;
    }
}

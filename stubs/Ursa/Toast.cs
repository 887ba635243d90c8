// Stand-in: a small replacement for the Ursa UI control library (Ursa.Avalonia), which no registry serves here.
// Toasts: short messages shown at the top centre of a window's overlay layer that fade out after a few seconds.
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.Threading;

namespace Ursa.Controls;

public class Toast
{
    public Toast(string message) => Content = message;

    public string Content { get; }
}

public class WindowToastManager
{
    private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(3);
    private static readonly TimeSpan FadeTime = TimeSpan.FromMilliseconds(300);

    private readonly TopLevel? _host;
    private Panel? _layerPanel;
    private StackPanel? _stack;

    public WindowToastManager(TopLevel? host) => _host = host;

    public void Show(Toast toast) => Show(toast, NotificationType.Information);

    public void Show(Toast toast, NotificationType type)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            Dispatcher.UIThread.Post(() => Show(toast, type));
            return;
        }
        var stack = EnsureLayer();
        if (stack is null)
        {
            // The window has no overlay layer yet (not shown); try once more after layout.
            if (_host != null)
                Dispatcher.UIThread.Post(() => { if (EnsureLayer() != null) Show(toast, type); }, DispatcherPriority.Loaded);
            return;
        }

        var item = new Border
        {
            Background = new SolidColorBrush(ColorOf(type)),
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(16, 8),
            Margin = new Thickness(0, 4),
            HorizontalAlignment = HorizontalAlignment.Center,
            BoxShadow = BoxShadows.Parse("0 2 8 0 #40000000"),
            Transitions = new Transitions { new DoubleTransition { Property = Visual.OpacityProperty, Duration = FadeTime } },
            Child = new TextBlock { Text = toast.Content, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, MaxWidth = 600 },
        };
        stack.Children.Add(item);
        DispatcherTimer.RunOnce(() =>
        {
            item.Opacity = 0;
            DispatcherTimer.RunOnce(() => stack.Children.Remove(item), FadeTime);
        }, ShowTime);
    }

    private static Color ColorOf(NotificationType type) => type switch
    {
        NotificationType.Success => Color.Parse("#E0237A3B"),
        NotificationType.Warning => Color.Parse("#E0C26A00"),
        NotificationType.Error => Color.Parse("#E0C0362C"),
        _ => Color.Parse("#E0333333"),
    };

    private StackPanel? EnsureLayer()
    {
        if (_host is null) return null;
        var layer = OverlayLayer.GetOverlayLayer(_host);
        if (layer is null) return null;
        if (_layerPanel != null && ReferenceEquals(_layerPanel.Parent, layer)) return _stack;

        _stack = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 24, 0, 0) };
        // The overlay layer is a canvas: size the toast panel to it so the stack can centre itself.
        _layerPanel = new Panel { IsHitTestVisible = false, Children = { _stack } };
        void Fit(Rect r) { _layerPanel.Width = r.Width; _layerPanel.Height = r.Height; }
        Fit(layer.Bounds);
        layer.GetObservable(Visual.BoundsProperty).Subscribe(new AnonymousObserver<Rect>(Fit));
        layer.Children.Add(_layerPanel);
        return _stack;
    }
}

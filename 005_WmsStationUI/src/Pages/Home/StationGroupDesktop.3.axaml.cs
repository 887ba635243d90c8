namespace WmsStationUI.Pages.Home;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

/// <summary>
/// StationGroupDesktop - 工作站组合桌面视图
/// </summary>
public partial class StationGroupDesktop : UserControl
{
    /// <summary>
    /// Builds one row whose bindings have no source, so they resolve against the inherited
    /// DataContext. That item must expose Name, Code, Remark, StatusBrush and StatusText.
    /// </summary>
    private static Control BuildStationRow()
    {
        var root = new Border
        {
            Padding = new Thickness(12, 8, 12, 8),
            BorderThickness = new Thickness(0, 0, 0, 1)
        };
        BindResourceBrush(root, Border.BorderBrushProperty, "SemiGrey2Color");

        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto,Auto")
        };
        root.Child = grid;

        var nameText = new TextBlock
        {
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(nameText, 0);
        nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
        grid.Children.Add(nameText);

        var codeText = new TextBlock
        {
            FontSize = 13,
            Margin = new Thickness(15, 0, 15, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(codeText, 1);
        codeText.Bind(TextBlock.TextProperty, new Binding("Code"));
        BindResourceBrush(codeText, TextBlock.ForegroundProperty, "SemiGrey6Color");
        grid.Children.Add(codeText);

        var remarkText = new TextBlock
        {
            FontSize = 13,
            Margin = new Thickness(15, 0, 15, 0),
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(remarkText, 2);
        remarkText.Bind(TextBlock.TextProperty, new Binding("Remark"));
        BindResourceBrush(remarkText, TextBlock.ForegroundProperty, "SemiGrey5Color");
        grid.Children.Add(remarkText);

        var statusBadge = new Border
        {
            CornerRadius = new CornerRadius(4),
            Padding = new Thickness(8, 2, 8, 2)
        };
        Grid.SetColumn(statusBadge, 3);
        statusBadge.Bind(Border.BackgroundProperty, new Binding("StatusBrush"));
        grid.Children.Add(statusBadge);

        var statusText = new TextBlock
        {
            FontSize = 12,
            Foreground = new ImmutableSolidColorBrush(Colors.White)
        };
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
        statusBadge.Child = statusText;

        return root;
    }

    /// <summary>
    /// The card binds Title and Description on its DataContext.
    /// </summary>
    private static Control BuildStationCard()
    {
        var root = new Border
        {
            Padding = new Thickness(12, 8, 12, 8),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Cursor = new Cursor(StandardCursorType.Hand)
        };
        BindResourceBrush(root, Border.BorderBrushProperty, "SemiGrey2Color");

        var panel = new StackPanel
        {
            Spacing = 5
        };
        root.Child = panel;

        var titleText = new TextBlock
        {
            FontSize = 14,
            FontWeight = FontWeight.Medium,
            TextWrapping = TextWrapping.Wrap
        };
        titleText.Bind(TextBlock.TextProperty, new Binding("Title"));
        panel.Children.Add(titleText);

        var descriptionText = new TextBlock
        {
            FontSize = 12
        };
        descriptionText.Bind(TextBlock.TextProperty, new Binding("Description"));
        BindResourceBrush(descriptionText, TextBlock.ForegroundProperty, "SemiGrey5Color");
        panel.Children.Add(descriptionText);

        return root;
    }

    private static void BindResourceBrush(Control target, AvaloniaProperty property, string resourceKey)
    {
        // GetResourceObservable emits again whenever the resource changes, such as on a theme
        // switch, so the bound brush follows the theme without rebuilding the control.
        target.Bind(property, target.GetResourceObservable(resourceKey, ToBrush));
    }

    private static object? ToBrush(object? value)
    {
        // Semi grey keys resolve to Color values, and brush properties need an IBrush, so each
        // colour is wrapped in a brush. Any other value passes through unchanged.
        return value is Color color ? new ImmutableSolidColorBrush(color) : value;
    }
}

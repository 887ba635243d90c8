using Avalonia;
using Avalonia.Controls;

namespace WmsStationUI.Views.Common.UserControls;

/// <summary>
/// A button of AdvancedPagination. With IsClickDisabled the pager disables it where it would not
/// move the page (first/previous on the first page, next/last on the last).
/// </summary>
public class PaginationButton : Button
{
    public static readonly StyledProperty<bool> IsClickDisabledProperty =
        AvaloniaProperty.Register<PaginationButton, bool>(nameof(IsClickDisabled));

    public bool IsClickDisabled
    {
        get => GetValue(IsClickDisabledProperty);
        set => SetValue(IsClickDisabledProperty, value);
    }

    protected override Type StyleKeyOverride => typeof(Button);
}

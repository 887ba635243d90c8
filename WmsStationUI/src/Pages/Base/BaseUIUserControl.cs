/*
 * Gives every derived user control its own button-loading helper.
 */
using Avalonia.Controls;

namespace WmsStationUI.Pages.Base;

public class BaseUIUserControl : UserControl
{
    protected TaskDelayButtonLoadingControl ButtonLoading { get; } = new TaskDelayButtonLoadingControl();
}

using Avalonia.Controls;
using WmsCherry.BaseModel;

namespace WmsStationUI.Pages.Base;

/// <summary>
/// Represents the base UI view model.
/// </summary>
/// <typeparam name="T">The type of UserControl for the view.</typeparam>
public abstract class BaseUIViewModel<T> : BaseViewModel<T>  where T : UserControl
{
    /// <summary>
    /// Separate from the view's helper; a busy state set here is not seen by the view's own check.
    /// </summary>
    protected TaskDelayButtonLoadingControl ButtonLoading { get; } = new TaskDelayButtonLoadingControl();
}

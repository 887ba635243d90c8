using Avalonia.Controls;
using WmsCherry.BaseModel;

namespace WmsStationUI.ViewModels;

/// <summary>
/// Base of view models whose page is any UserControl; the page that shows it becomes its Control.
/// </summary>
public class ViewModelBase : BaseViewModel<UserControl>
{
}

/*
 * Defines a view model with no state or behavior of its own.
 */
namespace WmsStationUI.ViewModels.System;

public class SystemAboutViewModel : ViewModelBase
{
    public SystemAboutViewModel()
    {
    }
}

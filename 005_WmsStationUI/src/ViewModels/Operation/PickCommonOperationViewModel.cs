using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using WmsCherry.BaseModel;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Holds no state or commands of its own; the constructor leaves everything at defaults.
/// </summary>
public class PickCommonOperationViewModel : ViewModelBase
{
    public PickCommonOperationViewModel()
    {
        
    }
}

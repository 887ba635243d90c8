using Avalonia.Controls;
using WmsStationUI.ViewModels.Home;

namespace WmsStationUI.Pages.Home;

public partial class StationGroupDesktop : UserControl
{
    public StationGroupDesktop()
    {
        InitializeComponent();
        // Each page instance creates and owns its own view model.
        DataContext = new StationGroupDesktopViewModel();
    }
}

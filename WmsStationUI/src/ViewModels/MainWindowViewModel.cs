/*
 * Window view model that creates and exposes the main view's view model.
 */
namespace WmsStationUI.ViewModels;

public class MainWindowViewModel:ViewModelBase
{
    public MainViewViewModel MainViewViewModel { get; set; } = new();

  
    public MainWindowViewModel()
    {
      
    }
}

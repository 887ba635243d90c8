using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace WmsStationUI.ViewModels;

/// <summary>
/// One menu entry; activating it sends its Key as the navigation string. Separators and parents
/// without a key send nothing.
/// </summary>
public class MenuItemViewModel
{
    public string MenuHeader { get; set; }
    public string Key { get; set; }
    public bool IsSeparator { get; set; }
    public string Status { get; set; }
    public ObservableCollection<MenuItemViewModel> Children { get; set; } = [];
    public ICommand ActivateCommand { get; }

    public MenuItemViewModel()
    {
        ActivateCommand = new RelayCommand(() =>
        {
            if (!IsSeparator && Key != null)
            {
                WeakReferenceMessenger.Default.Send(Key);
            }
        });
    }
}

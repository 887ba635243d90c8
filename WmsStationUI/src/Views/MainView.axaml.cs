using Avalonia.Controls;
using WmsStationUI.ViewModels;

namespace WmsStationUI.Views;

/// <summary>
/// The page after login: the menu, the page of the chosen entry and the theme picker.
/// </summary>
public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
        Loaded += (_, _) => (DataContext as MainViewViewModel)?.OnLoaded();
    }

    private void MenuTree_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        (MenuTree.SelectedItem as MenuItemViewModel)?.ActivateCommand.Execute(null);
    }
}

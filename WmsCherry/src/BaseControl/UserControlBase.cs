using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using WmsCherry.BaseModel;

namespace WmsCherry.BaseControl;

/// <summary>
/// A view whose DataContext is its view model: when the DataContext becomes a BaseViewModel, the
/// view sets itself as its Control and forwards Loaded, Unloaded and SizeChanged to it.
/// </summary>
/// <typeparam name="TViewModel">The view model type, a BaseViewModel of some view type.</typeparam>
public class UserControlBase<TViewModel> : UserControl where TViewModel : ObservableObject
{
    public UserControlBase()
    {
        Loaded += (_, _) => Attach()?.OnLoaded();
        Unloaded += (_, _) => (DataContext as IViewModelControl)?.OnUnLoaded();
        SizeChanged += (sender, e) => (DataContext as IViewModelControl)?.SizeChanged(sender, e);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        Attach();
    }

    private IViewModelControl Attach()
    {
        var viewModel = DataContext as IViewModelControl;
        viewModel?.AttachControl(this);
        return viewModel;
    }
}

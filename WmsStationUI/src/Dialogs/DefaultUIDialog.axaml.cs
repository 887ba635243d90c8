/*
 * Pairs an Avalonia dialog view with a view model whose body text raises change notifications, so
 * bound controls update when it changes.
 */
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using WmsLocalization;

namespace WmsStationUI.Dialogs;

public partial class DefaultUIDialog :UserControl
{
    public DefaultUIDialog()
    {
        InitializeComponent();
    }
}

public partial class DefaultUIDialogViewModel : ObservableObject
{
    [ObservableProperty] private string? _dialogBody;

    public DefaultUIDialogViewModel(string body)
    {
        // Sets the field directly, which raises no change notification; before construction
        // returns, nothing is bound yet to be notified.
        _dialogBody = body;
    }
}

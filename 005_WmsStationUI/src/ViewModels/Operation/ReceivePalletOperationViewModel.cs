using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WmsStationUI.ViewModels.Operation;

/// <summary>
/// Operation tab of a receive station group. Only the members the page binds besides the shared
/// ones.
/// </summary>
public partial class ReceivePalletOperationViewModel : PickCommonOperationViewModel
{
    [ObservableProperty] private string? _operationStatusText;
    [ObservableProperty] private bool _isOperationLoading;
    [ObservableProperty] private IBrush? _productImageBackground;
    [ObservableProperty] private IBrush? _palletImageBackground;
    [ObservableProperty] private bool _isPalletImageLoading;
    [ObservableProperty] private bool _isPalletImageVisible;
    [ObservableProperty] private Bitmap? _palletImage;
}

using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ZXing;

namespace WmsCherry.Component;

/// <summary>
/// A component that draws its Barcode text as a code of one format.
/// </summary>
public abstract class CodeCherry : CherryBase
{
    private readonly BarcodeFormat _format;
    private readonly int _moduleSize;
    private readonly int _codeHeight;
    private string _barcode;

    protected CodeCherry(double width, double height, Stretch stretch, BarcodeFormat format, int moduleSize, int codeHeight)
    {
        _format = format;
        _moduleSize = moduleSize;
        _codeHeight = codeHeight;
        Width = width;
        Height = height;
        InnerImage = new Image { Width = Width - 5, Height = Height - 5, Stretch = stretch };
        RenderOptions.SetBitmapInterpolationMode(InnerImage, BitmapInterpolationMode.None);
        Child = InnerImage;
    }

    public Image InnerImage { get; }

    /// <summary>
    /// The encoded text; setting it redraws the code at once (empty when the format cannot encode it).
    /// </summary>
    public string Barcode
    {
        get => _barcode;
        set
        {
            _barcode = value;
            InnerImage.Source = BarcodeBitmap.Create(value, _format, _moduleSize, _codeHeight);
        }
    }
}

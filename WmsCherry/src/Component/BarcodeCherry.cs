using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ZXing;

namespace WmsCherry.Component;

/// <summary>
/// A 1-D barcode (CODE_128) component.
/// </summary>
public class BarcodeCherry : CherryBase
{
    private string _barcode;

    public BarcodeCherry()
    {
        Width = 300;
        Height = 100;
        InnerImage = new Image { Width = Width - 5, Height = Height - 5, Stretch = Stretch.Fill };
        RenderOptions.SetBitmapInterpolationMode(InnerImage, BitmapInterpolationMode.None);
        Child = InnerImage;
    }

    public Image InnerImage { get; }

    /// <summary>
    /// The encoded text; setting it redraws the barcode at once (empty when the text cannot be
    /// encoded in CODE_128).
    /// </summary>
    public string Barcode
    {
        get => _barcode;
        set
        {
            _barcode = value;
            InnerImage.Source = BarcodeBitmap.Create(value, BarcodeFormat.CODE_128, 2, 80);
        }
    }
}

using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using ZXing;

namespace WmsCherry.Component;

/// <summary>
/// A QR code component.
/// </summary>
public class QrcodeCherry : CherryBase
{
    private string _barcode;

    public QrcodeCherry()
    {
        Width = 100;
        Height = 100;
        InnerImage = new Image { Width = Width - 5, Height = Height - 5, Stretch = Stretch.Uniform };
        RenderOptions.SetBitmapInterpolationMode(InnerImage, BitmapInterpolationMode.None);
        Child = InnerImage;
    }

    public Image InnerImage { get; }

    /// <summary>
    /// The encoded text (UTF-8); setting it redraws the QR code at once.
    /// </summary>
    public string Barcode
    {
        get => _barcode;
        set
        {
            _barcode = value;
            InnerImage.Source = BarcodeBitmap.Create(value, BarcodeFormat.QR_CODE, 4);
        }
    }
}

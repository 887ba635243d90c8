using Avalonia.Media;
using ZXing;

namespace WmsCherry.Component;

/// <summary>
/// A 1-D barcode (CODE_128) component.
/// </summary>
public class BarcodeCherry() : CodeCherry(300, 100, Stretch.Fill, BarcodeFormat.CODE_128, 2, 80);

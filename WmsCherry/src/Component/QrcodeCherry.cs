using Avalonia.Media;
using ZXing;

namespace WmsCherry.Component;

/// <summary>
/// A QR code component (UTF-8 text).
/// </summary>
public class QrcodeCherry() : CodeCherry(100, 100, Stretch.Uniform, BarcodeFormat.QR_CODE, 4, 0);

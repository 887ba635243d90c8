using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using ZXing;
using ZXing.Common;

namespace WmsCherry.Component;

/// <summary>
/// Encodes text with ZXing and draws the modules black on white into a bitmap.
/// </summary>
internal static class BarcodeBitmap
{
    /// <summary>
    /// Returns null for empty text or text the format cannot encode.
    /// </summary>
    /// <param name="moduleSize">Pixels per module (bar or QR cell).</param>
    /// <param name="barHeight">Height in pixels for a 1-D code; a 2-D code is square.</param>
    public static WriteableBitmap Create(string content, BarcodeFormat format, int moduleSize, int barHeight = 0)
    {
        if (string.IsNullOrEmpty(content))
        {
            return null;
        }

        BitMatrix matrix;
        try
        {
            // Width and height 0 give one pixel per module, with the format's quiet zone.
            var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.CHARACTER_SET] = "UTF-8" };
            matrix = new MultiFormatWriter().encode(content, format, 0, 0, hints);
        }
        catch (Exception)
        {
            return null;
        }

        var width = matrix.Width * moduleSize;
        var height = barHeight > 0 ? barHeight : matrix.Height * moduleSize;
        var bitmap = new WriteableBitmap(new PixelSize(width, height), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Opaque);
        using var buffer = bitmap.Lock();
        var row = new int[width];
        for (var y = 0; y < height; y++)
        {
            var matrixY = barHeight > 0 ? 0 : y / moduleSize;
            for (var x = 0; x < width; x++)
            {
                row[x] = matrix[x / moduleSize, matrixY] ? unchecked((int)0xFF000000) : unchecked((int)0xFFFFFFFF);
            }

            Marshal.Copy(row, 0, buffer.Address + y * buffer.RowBytes, width);
        }

        return bitmap;
    }
}

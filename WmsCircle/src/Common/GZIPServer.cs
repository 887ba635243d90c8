using System.IO.Compression;
using System.Text;

namespace WmsCircle;

/// <summary>
/// Unpacks the data of an envelope marked isZip: base64 text of gzip bytes holding UTF-8 JSON.
/// </summary>
public static class GZIPServer
{
    public static string UNZIPSharp(string compressed)
    {
        using var input = new MemoryStream(Convert.FromBase64String(compressed));
        using var gzip = new GZipStream(input, CompressionMode.Decompress);
        using var reader = new StreamReader(gzip, Encoding.UTF8);
        return reader.ReadToEnd();
    }
}

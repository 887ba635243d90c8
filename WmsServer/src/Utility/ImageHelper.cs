/*
 * Two static bitmap loaders: one decodes an embedded Avalonia resource, and the other downloads a
 * URL. When the request fails or returns a non-success status, the downloader writes the error to
 * the console and returns null.
 */
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace WmsServer.Utility;

public class ImageHelper
{
    public static Bitmap LoadFromResource(Uri resourceUri)
    {
        return new Bitmap(AssetLoader.Open(resourceUri));
    }

    public static async Task<Bitmap?> LoadFromWeb(Uri url)
    {
        using var httpClient = new HttpClient();
        try
        {
            var response = await httpClient.GetAsync(url);
            response.EnsureSuccessStatusCode();
            using var ms = new MemoryStream(await response.Content.ReadAsByteArrayAsync());
            return new Bitmap(ms);
        }
        catch (HttpRequestException ex)
        {
            Console.WriteLine($"An error occurred while downloading image '{url}' : {ex.Message}");
        }

        return null;
    }
}

/*
 * Loads an image for a URL and delivers it through the OnImageStream event, caching downloads
 * under the application's Assets/image folder. Start derives a cache file name from the URL and
 * decodes that file if it exists; otherwise it downloads, saves and reads the saved file back.
 * Results, including the embedded fallback picture and failures, arrive only through the event, so
 * subscribe before calling Start.
 */
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using NLog;
using WmsCircle;

namespace WmsServer.Utility;

public class ImageAssets
{
    public static string DEFAULT_LOADING_FAIL = "Assets/welletra_logo.png";

    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly string imageDirectory;

    public ImageAssets()
    {
        var baseDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets");
        if (!Directory.Exists(baseDirectory))
        {
            Directory.CreateDirectory(baseDirectory);
        }

        imageDirectory = Path.Combine(baseDirectory, "image");
        if (!Directory.Exists(imageDirectory))
        {
            Directory.CreateDirectory(imageDirectory);
        }
    }

    /// <summary>
    /// Raised with the decoded bitmap on success and may fire on a thread-pool thread; the catch
    /// paths raise it with the exception message as sender and a null bitmap.
    /// </summary>
    public event EventHandler<Bitmap>? OnImageStream;

    public async Task Start(string url)
    {
        await Task.Run(() =>
        {
            // The cache name is UtilsCrypto.MD5 of the whole URL plus its extension, so a URL
            // ending in /pics/a.png gives that hash followed by .png. An empty or relative URL
            // makes new Uri throw here, which faults the task that Start returns.
            var fileName = $"{UtilsCrypto.MD5(url)}.{GetImageExtensionFromUrl(url)}";
            var imagePath = Path.Combine(imageDirectory, fileName);
            if (File.Exists(imagePath))
            {
                loadLocalImage(imagePath);
            }
            else
            {
                loadImageFile(url, imagePath);
            }
        });
    }

    private void loadImageFile(string url, string imageFilePath)
    {
        if (url == "")
        {
            return;
        }

        if (File.Exists(imageFilePath))
        {
            return;
        }

        if (!Directory.Exists(imageDirectory))
        {
            Directory.CreateDirectory(imageDirectory);
        }

        try
        {
            LoadImageFromUrl(url, imageFilePath);
        }
        catch (Exception e)
        {
            OnImageStream?.Invoke(e.Message, null);
        }
    }

    private string GetImageExtensionFromUrl(string url)
    {
        var uri = new Uri(url);
        string extension = Path.GetExtension(uri.LocalPath);
        return extension.TrimStart('.');
    }

    /// <summary>
    /// This method is async void, so Start's task completes once the download has begun, and
    /// OnImageStream fires whenever the download finishes.
    /// </summary>
    private async void LoadImageFromUrl(string imageUrl, string filePath)
    {
        try
        {
            using var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(10);

            using var stream = new MemoryStream(await httpClient.GetByteArrayAsync(imageUrl));
            if (stream.Length > 0)
            {
                // The downloaded bytes are decoded and re-encoded to the cache path, then read
                // back, so first loads and later cache hits share one path.
                new Bitmap(stream).Save(filePath);
                loadLocalImage(filePath);
            }
            else
            {
                Bitmap bitmap =
                    new Bitmap(AssetLoader.Open(new Uri(
                        "avares://WmsStationUI/Assets/0a6bee1be062bdb02c2cd920aaabbad5.png")));
                OnImageStream?.Invoke(this, bitmap);
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
            // After a failed download there is usually no cached file, so loadLocalImage falls
            // back to the embedded asset.
            loadLocalImage(filePath);
        }
    }

    private void loadLocalImage(string path)
    {
        FileStream? fileStream = null;

        try
        {
            if (File.Exists(path))
            {
                fileStream = File.OpenRead(path);
                Bitmap bitmap = new Bitmap(fileStream);
                OnImageStream?.Invoke(this, bitmap);
            }
            else
            {
                Bitmap bitmap =
                    new Bitmap(AssetLoader.Open(new Uri(
                        "avares://WmsStationUI/Assets/0a6bee1be062bdb02c2cd920aaabbad5.png")));
                OnImageStream?.Invoke(this, bitmap);
            }
        }
        catch (Exception e)
        {
            OnImageStream?.Invoke(e.Message, null);
        }
        finally
        {
            if (fileStream != null) fileStream.Close();
        }
    }
}

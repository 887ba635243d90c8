using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;

namespace WmsCherry.Component;

/// <summary>
/// An image component.
/// </summary>
public class ImageCherry : CherryBase
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    private string _imageUrl;

    public ImageCherry()
    {
        Width = 100;
        Height = 100;
        InnerImage = new Image { Width = Width - 5, Height = Height - 5, Stretch = Stretch.Uniform };
        Child = InnerImage;
    }

    public Image InnerImage { get; }

    /// <summary>
    /// Where the image comes from: an avares:// resource or a local file (relative to the app
    /// directory) loads at once; an http(s) URL loads in the background. An image that cannot be
    /// loaded leaves the component empty.
    /// </summary>
    public string ImageUrl
    {
        get => _imageUrl;
        set
        {
            _imageUrl = value;
            InnerImage.Source = null;
            Load(value);
        }
    }

    private async void Load(string url)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            Uri.TryCreate(url, UriKind.Absolute, out var uri);
            if (uri?.Scheme == Uri.UriSchemeHttp || uri?.Scheme == Uri.UriSchemeHttps)
            {
                var bytes = await Http.GetByteArrayAsync(uri).ConfigureAwait(false);
                var bitmap = new Bitmap(new MemoryStream(bytes));
                // Shown only if the URL was not changed while downloading.
                Dispatcher.UIThread.Post(() =>
                {
                    if (_imageUrl == url)
                    {
                        InnerImage.Source = bitmap;
                    }
                });
            }
            else if (uri?.Scheme == "avares")
            {
                InnerImage.Source = new Bitmap(AssetLoader.Open(uri));
            }
            else
            {
                var path = uri?.IsFile == true ? uri.LocalPath : Path.Combine(AppContext.BaseDirectory, url);
                InnerImage.Source = new Bitmap(path);
            }
        }
        catch (Exception)
        {
            // Not found, not an image, or not reachable: the component stays empty.
        }
    }
}

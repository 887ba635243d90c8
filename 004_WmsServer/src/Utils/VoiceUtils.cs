using Avalonia.Platform;
using NLog;
using WmsCircle.Server;

namespace WmsServer.Utils;

/// <summary>
/// Copies embedded wav assets to disk on first use, because the audio player takes a file path
/// rather than a stream.
/// </summary>
public static class VoiceUtils
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    
    private static IWmsAudio WmsVoice = new WmsAlpaca.Server.AudioServer();
        
    public static void PlaySuccess()
    {
        var assetUri = new Uri("avares://WmsStationUI/Assets/success.wav");
        // The asset stream is opened on every call even when the file already exists, and it is
        // never disposed.
        Stream stream = AssetLoader.Open(assetUri);
                            
        string? baseDirectory =
            Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "success.wav");
        // Only existence is checked, so a stale or truncated file from an earlier failed copy is
        // played as is.
        if (File.Exists(baseDirectory) == false)
        {
            SaveStreamToFile(stream, baseDirectory);
        }
        WmsVoice.PlayAudio(baseDirectory);
    }
    
    public static void PlayError()
    {
        var assetUri = new Uri("avares://WmsStationUI/Assets/error.wav");
        Stream stream = AssetLoader.Open(assetUri);
                            
        string? baseDirectory =
            Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "error.wav");
        if (File.Exists(baseDirectory) == false)
        {
            SaveStreamToFile(stream, baseDirectory);
        }
        WmsVoice.PlayAudio(baseDirectory);
    }
    
    /// <summary>
    /// A failed copy is only logged; PlayAudio is still called afterwards with a path that may not
    /// exist.
    /// </summary>
    private static void SaveStreamToFile(Stream stream, string filePath)
    {
        try
        {
            if (stream != null && stream.CanRead)
            {
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
        }
    }
}

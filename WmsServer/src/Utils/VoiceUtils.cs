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
        // The asset stream is opened on every call even when the file already exists.
        using Stream stream = AssetLoader.Open(assetUri);
                            
        string? filePath =
            Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "success.wav");
        // Only existence is checked; a failed copy leaves no file, so the next call copies again.
        if (File.Exists(filePath) == false)
        {
            SaveStreamToFile(stream, filePath);
        }
        WmsVoice.PlayAudio(filePath);
    }
    
    public static void PlayError()
    {
        var assetUri = new Uri("avares://WmsStationUI/Assets/error.wav");
        using Stream stream = AssetLoader.Open(assetUri);
                            
        string? filePath =
            Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets"), "error.wav");
        if (File.Exists(filePath) == false)
        {
            SaveStreamToFile(stream, filePath);
        }
        WmsVoice.PlayAudio(filePath);
    }
    
    /// <summary>
    /// Creates the Assets folder if needed. A failed copy is logged and its partial file removed;
    /// PlayAudio is still called afterwards with a path that may not exist.
    /// </summary>
    private static void SaveStreamToFile(Stream stream, string filePath)
    {
        try
        {
            if (stream != null && stream.CanRead)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath)!);
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fileStream);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Error(e.Message);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    }
}

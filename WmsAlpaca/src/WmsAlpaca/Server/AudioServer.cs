/*
 * PlayAudio only checks that the file exists and throws FileNotFoundException if it does not;
 * PlaySuccess and PlayError do nothing.
 */
using WmsCircle.Server;

namespace WmsAlpaca.Server;

public class AudioServer : IWmsAudio
{
    public void PlaySuccess()
    {

    }
    public void PlayError()
    {

    }

    public void PlayAudio(string audioPath)
    {
        if (!File.Exists(audioPath))
            throw new FileNotFoundException("Audio file not found: " + audioPath);
    }
}

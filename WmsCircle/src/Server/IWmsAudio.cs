/*
 * Plays success and error sounds, or an audio file by path.
 */
namespace WmsCircle.Server
{
    public interface IWmsAudio
    {
        void PlaySuccess();
        void PlayError();
        
        void PlayAudio(string audioPath);
        
    }
}

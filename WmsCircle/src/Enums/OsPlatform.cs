/*
 * Platforms with implicit values from 0, so the default is Windows.
 */
namespace WmsCircle.Enums
{
    public enum OsPlatform
    {
        Windows,
        Osx,
        Linux,
        Android,
        Ios,
        None
    }

}

// Namespaces that files import and that hold no other types: each gets one empty class.

namespace WmsServer.Core.Station
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsServer.Localization
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

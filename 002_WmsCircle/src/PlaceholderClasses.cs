// Namespaces that files import and that hold no other types: each gets one empty class.

namespace WmsCircle.Exceptions
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Controller
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Entity.QueryPack
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Utils
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Interface
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Manager
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Model
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Printer
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Messaging.DataRequest.Delivery
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Messaging.UI
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Model.Delivery
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Model.Message
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.WebSocket
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

namespace WmsCircle.Cherry
{
    /// <summary>
    /// Empty class; the namespace holds no other types.
    /// </summary>
    public class PlaceholderClass
    {
    }
}

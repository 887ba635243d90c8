// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// The handler table: one method per MessageType, found by its [Handles] attribute.

using System.Reflection;
using Microsoft.Extensions.Logging;
using WmsCircle.DataPack;
using WmsServerStandIn.Protocol;

namespace WmsServerStandIn.Handlers;

/// <summary>
/// A handler: what to send for one request from <paramref name="session"/>. It runs while the
/// dispatcher holds <see cref="StandInState.Sync"/>, so it reads and changes the state freely and
/// must not block. Return no message to stay silent.
/// </summary>
public delegate IEnumerable<Outgoing> MessageHandler(StationSession session, StandInRequest request);

/// <summary>Marks a <see cref="StandInHandlers"/> method as the handler of a message type.</summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class HandlesAttribute(MessageType type) : Attribute
{
    public MessageType Type { get; } = type;
}

/// <summary>
/// All handlers, split over partial files by area (Handlers/*.cs). To answer a new message type,
/// add a method <c>IEnumerable&lt;Outgoing&gt; Name(StationSession session, StandInRequest request)</c>
/// with <c>[Handles(MessageType.X)]</c> to any part; the constructor finds it. A type handled twice
/// is a startup error.
/// </summary>
public sealed partial class StandInHandlers
{
    private readonly Dictionary<MessageType, MessageHandler> _handlers = new();

    public StandInHandlers(StandInState state, ILogger logger)
    {
        State = state;
        Log = logger;
        foreach (var method in typeof(StandInHandlers).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            foreach (var attribute in method.GetCustomAttributes<HandlesAttribute>())
            {
                var handler = (MessageHandler)Delegate.CreateDelegate(typeof(MessageHandler), this, method);
                if (!_handlers.TryAdd(attribute.Type, handler))
                {
                    throw new InvalidOperationException($"{attribute.Type} has two handlers ({method.Name}).");
                }
            }
        }
    }

    public StandInState State { get; }
    private ILogger Log { get; }

    /// <summary>The message types answered, each with its handler.</summary>
    public IReadOnlyDictionary<MessageType, MessageHandler> Table => _handlers;

    /// <summary>Adds or replaces a handler (e.g. a test that wants a different answer).</summary>
    public void Register(MessageType type, MessageHandler handler) => _handlers[type] = handler;

    public bool TryGet(MessageType type, out MessageHandler handler) => _handlers.TryGetValue(type, out handler);

    private static IEnumerable<Outgoing> One(Outgoing message) => new[] { message };
}

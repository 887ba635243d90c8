// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// Server -> client messages: the MessageResult envelope {msgId, result, data, isZip, messageType}.

using WmsCircle.DataPack;

namespace WmsServerStandIn.Protocol;

/// <summary>
/// The wire form of WmsCircle's <see cref="MessageResult"/>. messageType travels as the member
/// name ("USER_LOGIN"), which Json.NET reads back into the client's MessageType enum; result is a
/// <see cref="ResultStatus"/> name. isZip is always 0 here: data is plain JSON.
/// </summary>
public sealed class ReplyEnvelope
{
    public string msgId;
    public string result;
    public object data;
    public int isZip;
    public string messageType;
}

/// <summary>
/// One message a handler wants sent: to <see cref="Target"/>, or to the requesting session when
/// Target is null.
/// </summary>
public sealed class Outgoing
{
    public StationSession Target { get; init; }
    public ReplyEnvelope Envelope { get; init; }
}

/// <summary>
/// Builders for handler results. A reply carries the request's messageType and msgId; a push
/// (a message the client only listens for) gets a fresh msgId.
/// </summary>
public static class Reply
{
    public static Outgoing Success(StandInRequest request, object data) =>
        To(request, ResultStatus.SUCCESS, data);

    /// <summary>A refused or failed request: result "NONE".</summary>
    public static Outgoing None(StandInRequest request, object data) =>
        To(request, ResultStatus.NONE, data);

    public static Outgoing To(StandInRequest request, ResultStatus status, object data) => new()
    {
        Envelope = new ReplyEnvelope
        {
            msgId = request.MsgId,
            result = status.ToString(),
            data = data,
            isZip = 0,
            messageType = request.MessageType.ToString()
        }
    };

    /// <summary>An unrequested message to <paramref name="target"/> (null: the current session).</summary>
    public static Outgoing Push(StationSession target, MessageType type, object data,
        ResultStatus status = ResultStatus.SUCCESS) => new()
    {
        Target = target,
        Envelope = new ReplyEnvelope
        {
            msgId = Guid.NewGuid().ToString(),
            result = status.ToString(),
            data = data,
            isZip = 0,
            messageType = type.ToString()
        }
    };
}

// Stand-in for the WMS server (a server that commands robots; not rebuilt here).
// One client -> server message: the MessageRequest envelope {msgId, token, messageType, data}.

using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using WmsCircle.DataPack;

namespace WmsServerStandIn.Protocol;

/// <summary>
/// A parsed <see cref="MessageRequest"/> envelope. <see cref="Data"/> stays a JSON token; a handler
/// reads it with <see cref="DataAs{T}"/> into the WmsCircle class it expects.
/// </summary>
public sealed class StandInRequest
{
    public string MsgId { get; init; }
    public string Token { get; init; }
    public MessageType MessageType { get; init; }
    /// <summary>The payload, or null when the request carries none.</summary>
    public JToken Data { get; init; }
    public string RawJson { get; init; }

    /// <summary>
    /// The payload as <typeparamref name="T"/>, or null when there is none. A payload sent as a
    /// string that holds JSON is parsed first. The client's config is not needed (see
    /// <see cref="WithoutClientConfigResolver"/>). Throws JsonException on a payload of the wrong shape;
    /// the dispatcher logs that and drops the request.
    /// </summary>
    public T DataAs<T>() where T : class
    {
        var token = Data;
        if (token == null || token.Type is JTokenType.Null or JTokenType.Undefined)
        {
            return null;
        }

        if (token.Type == JTokenType.String)
        {
            var text = token.Value<string>()?.Trim();
            if (string.IsNullOrEmpty(text) || (text[0] != '{' && text[0] != '['))
            {
                return null;
            }
            token = JToken.Parse(text);
        }

        return token.ToObject<T>(Reader);
    }

    private static readonly JsonSerializer Reader = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new WithoutClientConfigResolver()
    });

    /// <summary>
    /// Several request bodies read the client's SystemConfig.GroupId in their constructor; no client
    /// config is registered in the stand-in's own process, so such a constructor throws. A body whose
    /// parameterless constructor throws, or that has none (its constructors with arguments may read
    /// the config too, and of several none can be chosen), is created without running one; the JSON
    /// then sets its fields.
    /// </summary>
    private sealed class WithoutClientConfigResolver : DefaultContractResolver
    {
        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            var create = contract.DefaultCreator;
            if (create == null && !objectType.IsValueType && !objectType.IsAbstract)
            {
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            else if (create != null && !objectType.IsValueType)
            {
                contract.DefaultCreator = () =>
                {
                    try
                    {
                        return create();
                    }
                    catch (NullReferenceException)
                    {
                        return RuntimeHelpers.GetUninitializedObject(objectType);
                    }
                };
            }
            return contract;
        }
    }

    /// <summary>
    /// Parses one text frame. Returns false with a reason for anything that is not an envelope
    /// with a known message type name (or number).
    /// </summary>
    public static bool TryParse(string json, out StandInRequest request, out string error)
    {
        request = null;
        error = null;
        JObject obj;
        try
        {
            obj = JToken.Parse(json) as JObject;
        }
        catch (JsonException e)
        {
            error = "not JSON: " + e.Message;
            return false;
        }

        if (obj == null)
        {
            error = "not a JSON object";
            return false;
        }

        var typeToken = obj.GetValue("messageType", StringComparison.OrdinalIgnoreCase);
        if (!TryReadMessageType(typeToken, out var type))
        {
            error = $"unknown messageType '{typeToken}'";
            return false;
        }

        request = new StandInRequest
        {
            MsgId = ReadText(obj.GetValue("msgId", StringComparison.OrdinalIgnoreCase)),
            Token = ReadText(obj.GetValue("token", StringComparison.OrdinalIgnoreCase)),
            MessageType = type,
            Data = obj.GetValue("data", StringComparison.OrdinalIgnoreCase),
            RawJson = json
        };
        return true;
    }

    private static string ReadText(JToken token) => token switch
    {
        null => null,
        { Type: JTokenType.Null or JTokenType.Undefined } => null,
        { Type: JTokenType.String } => token.Value<string>(),
        _ => token.ToString(Formatting.None)
    };

    private static bool TryReadMessageType(JToken token, out MessageType type)
    {
        type = MessageType.NONE;
        if (token == null)
        {
            return false;
        }

        if (token.Type == JTokenType.Integer)
        {
            var number = token.Value<long>();
            if (number is < int.MinValue or > int.MaxValue || !Enum.IsDefined(typeof(MessageType), (int)number))
            {
                return false;
            }
            type = (MessageType)(int)number;
            return true;
        }

        if (token.Type != JTokenType.String)
        {
            return false;
        }

        // The client sends the member name (MessageType.ToString()); names are matched exactly.
        var name = token.Value<string>();
        return !string.IsNullOrEmpty(name)
               && Enum.TryParse(name, ignoreCase: false, out type)
               && Enum.IsDefined(type);
    }
}

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WmsCircle;

/// <summary>
/// Turns JSON payloads into objects with Json.NET, which also fills public fields.
/// </summary>
public static class JsonManage
{
    /// <summary>
    /// Reads JSON text.
    /// </summary>
    public static T JsonToObject<T>(string json)
    {
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// Reads a payload as it came out of an envelope: a parsed token, a string holding JSON, or an object.
    /// </summary>
    public static T JsonToObject<T>(object data)
    {
        return data switch
        {
            JToken token => token.ToObject<T>(),
            string json => JsonToObject<T>(json),
            _ => JToken.FromObject(data).ToObject<T>()
        };
    }
}

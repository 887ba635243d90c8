/*
 * Checks how a server reply envelope, parsed into BaseMessageResult with Newtonsoft.Json, yields
 * its payload: as a typed message, as an object or as a list. The payload comes either as plain
 * JSON or as a Base64 string of gzip bytes flagged by isZip 1. Each test writes the reply JSON by
 * hand and parses it through Parse.
 */
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using WmsCircle.DataPack;
using WmsCircle.DataPack.System;
using Xunit;

namespace WmsStation.Tests;

public class EnvelopeTests
{
    /// <summary>
    /// Deserializes into the concrete BaseMessageResult but returns the base type MessageResult, so
    /// ToObject and ToList are called through it; the first test casts back to reach ToObj.
    /// </summary>
    private static MessageResult Parse(string json) => JsonConvert.DeserializeObject<BaseMessageResult>(json);

    [Fact]
    public void ReplyIsReadAsItsTypedMessage()
    {
        var result = Parse("{\"msgId\":\"7\",\"result\":\"SUCCESS\",\"isZip\":0,\"messageType\":\"HEARTBEAT\"," +
                           "\"data\":{\"PauseStatus\":1,\"OrderStatus\":2,\"Maintenance\":true}}");

        // ToObj rebinds the parsed reply to HeartbeatMessage, keeping msgId and messageType;
        // GetData then gives the heartbeat payload whose three fields are checked below.
        var message = ((BaseMessageResult)result).ToObj<HeartbeatMessage>();
        var heartbeat = message.GetData();

        Assert.Equal(MessageType.HEARTBEAT, message.messageType);
        Assert.Equal("7", message.msgId);
        Assert.Equal(1, heartbeat.PauseStatus);
        Assert.Equal(2, heartbeat.OrderStatus);
        Assert.True(heartbeat.Maintenance);
    }

    [Fact]
    public void ListAndZippedPayloadsAreRead()
    {
        var list = Parse("{\"messageType\":\"HEARTBEAT\",\"data\":[{\"DeviceId\":\"a\"},{\"DeviceId\":\"b\"}]}");
        Assert.Equal(["a", "b"], list.ToList<WatchItem>().Select(w => w.DeviceId));

        using var buffer = new MemoryStream();
        // The third argument leaves buffer open when the GZipStream is disposed at the end of the
        // block; disposing it writes the last compressed bytes, so buffer.ToArray holds the whole
        // gzip stream.
        using (var gzip = new GZipStream(buffer, CompressionMode.Compress, true))
        {
            gzip.Write(Encoding.UTF8.GetBytes("[{\"DeviceId\":\"zipped\"}]"));
        }
        // With isZip 1 the data field is a string, the gzip bytes in Base64, from which ToList is
        // expected to recover the one-item array.
        var zipped = Parse("{\"messageType\":\"HEARTBEAT\",\"isZip\":1,\"data\":\"" +
                           Convert.ToBase64String(buffer.ToArray()) + "\"}");
        Assert.Equal("zipped", Assert.Single(zipped.ToList<WatchItem>()).DeviceId);
    }

    [Fact]
    public void NullPayloadGivesNoObjectAndNoList()
    {
        var result = Parse("{\"messageType\":\"HEARTBEAT\",\"data\":null}");

        Assert.Null(result.ToObject<Heartbeat>());
        Assert.Null(result.ToList<WatchItem>());
        // A null payload flagged as zipped throws NullReferenceException from ToObject, while the
        // unzipped null above gives null.
        Assert.Throws<NullReferenceException>(() =>
            Parse("{\"messageType\":\"HEARTBEAT\",\"isZip\":1,\"data\":null}").ToObject<Heartbeat>());
    }
}

/*
 * Incoming message envelope whose data payload is decoded on demand: ToObject and ToList gunzip
 * the payload's string form first when isZip is 1, otherwise pass data straight to JsonManage; a
 * null payload yields default or null.
 */
namespace WmsCircle.DataPack;

/// <summary>
/// Wrapper holding a whole MessageResult under a single welletra field.
/// </summary>
public class welletraResult{
    public MessageResult welletra;
}

public class MessageResult
{
    public string msgId;

    public string result;

    public object data;

    /// <summary>
    /// Only the value 1 selects the compressed path; every other value is read as plain JSON.
    /// </summary>
    public int isZip;
    public MessageType messageType;

    public MessageResult(){}
        
    public MessageResult(MessageType messageType)
    {
        this.messageType=messageType;
        this.msgId=Guid.NewGuid().ToString();
    }
        
    public T ToObject<T>()
    {
        if (isZip == 1)
        {
            return JsonManage.JsonToObject<T>(GZIPServer.UNZIPSharp(data.ToString()));
        }

        if (data != null)
        {
            return JsonManage.JsonToObject<T>(data);
        }

        return default;
    }
    
    public List<T> ToList<T>()
    {
        if (isZip == 1)
        {
            return JsonManage.JsonToObject<List<T>>(GZIPServer.UNZIPSharp(data.ToString()));
        }

        if (data != null)
        {
            return JsonManage.JsonToObject<List<T>>(data);
        }

        return null;
    }
}

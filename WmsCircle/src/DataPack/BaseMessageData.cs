/*
 * Typed wrappers over MessageResult. ToObj copies a received message's fields into a specific
 * subclass. BaseMessageData and BaseMessageList then decode the payload as one TData or a list
 * through the inherited ToObject and ToList. Subclasses fix their MessageType in their
 * constructors.
 */
namespace WmsCircle.DataPack;

public class BaseMessageResult : MessageResult
{
    protected BaseMessageResult()
    {
    }

    protected BaseMessageResult(MessageType messageType) : base(messageType)
    {
        this.messageType = messageType;
    }

    public TMessage ToObj<TMessage>() where TMessage : BaseMessageResult
    {
        // TMessage needs a public parameterless constructor or CreateInstance throws; the copied
        // messageType then replaces whatever that constructor set.
        var message = (TMessage)Activator.CreateInstance(typeof(TMessage));
        if (message != null)
        {
            message.messageType = messageType;
            message.data = data;
            message.result = result;
            message.msgId = msgId;
            message.isZip = isZip;
            return message;
        }

        return default;
    }
}


public class BaseMessageData<TData> : BaseMessageResult
{
    public BaseMessageData(MessageType messageType) : base(messageType)
    {
    }

    public TData GetData()
    {
        return ToObject<TData>();
    }
}

public class BaseMessageList<TData> : BaseMessageResult
{
    public BaseMessageList(MessageType messageType) : base(messageType)
    {
    }

    public List<TData> GetData()
    {
        return ToList<TData>();
    }
}

/*
 * Outgoing message envelope: the type-taking constructors store the MessageType as its name string
 * and give each request a fresh GUID msgId, while the parameterless one leaves every field null.
 */
using WmsCircle.Config;

namespace WmsCircle.DataPack;

public class MessageRequest
{
  public string msgId;
  public string token;
  public string messageType;
  public object data;
  public MessageRequest(){}
        
  public MessageRequest(MessageType messageType)
  {
      this.messageType=messageType.ToString();
      this.msgId=Guid.NewGuid().ToString();
  }
  
  public MessageRequest(MessageType messageType, object _data)
  {
      this.messageType=messageType.ToString();
      this.msgId=Guid.NewGuid().ToString();
      this.data = _data;
  }
}

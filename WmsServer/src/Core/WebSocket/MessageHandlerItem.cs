using CommunityToolkit.Mvvm.ComponentModel;
using WmsCircle.DataPack;

namespace WmsServer.Core.WebSocket;

public delegate void OnMessageHandler(object sender, object e);

public delegate void OnMessageHandler<T>(object sender, T e);

/// <summary>
/// Pairs a typed message handler with the view model that receives it; TMessage must derive from
/// MessageResult and TRecipient from ObservableObject.
/// </summary>
public class MessageHandlerItem<TMessage, TRecipient> 
    where TMessage : MessageResult 
    where TRecipient : ObservableObject
{
    public MessageHandlerItem()
    {
    }

    public MessageHandlerItem(TRecipient recipient, OnMessageHandler<TMessage> handler)
    {
        Recipient = recipient;
        Handler = handler;
    }
    public OnMessageHandler<TMessage> Handler { get; set; }

    public TRecipient Recipient { get; set; }
}

/*
 * Static wrappers over the shared WeakReferenceMessenger.Default, so all senders and recipients in
 * the app use one messenger instance. Register passes the handler straight through, so it runs on
 * the sending thread during Send. RegisterUI queues the handler onto the Avalonia UI thread
 * instead. Each pair differs only in recipient type.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using WmsCircle.Messaging;

namespace WmsServer.Core;

public static class MApp
{
    public static void Send<TMessage>(TMessage message)
        where TMessage : class
    {
        WeakReferenceMessenger.Default.Send(message);
    }

    public static void Register<T>(ObservableObject recipient, MessageHandler<ObservableObject, T> handler)
        where T : BaseMessage
    {
        WeakReferenceMessenger.Default.Register(recipient, handler);
    }

    public static void RegisterUI<T>(ObservableObject recipient, MessageHandler<ObservableObject, T> handler)
        where T : BaseMessage
    {
        // The wrapping lambda posts rather than invokes, so Send returns before the handler runs,
        // and the handler sees the message later on the UI thread.
        WeakReferenceMessenger.Default.Register<ObservableObject, T>(recipient,
            (receiver, message) => { Dispatcher.UIThread.Post(() => { handler(receiver, message); }); });
    }

    public static void Register<T>(UserControl recipient, MessageHandler<UserControl, T> handler)
        where T : BaseMessage
    {
        WeakReferenceMessenger.Default.Register(recipient, handler);
    }

    public static void RegisterUI<T>(UserControl recipient, MessageHandler<UserControl, T> handler)
        where T : BaseMessage
    {
        WeakReferenceMessenger.Default.Register<UserControl, T>(recipient,
            (receiver, message) => { Dispatcher.UIThread.Post(() => { handler(receiver, message); }); });
    }
}

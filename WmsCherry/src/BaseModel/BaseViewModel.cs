using Avalonia.Controls;
using Avalonia.Input.Platform;
using CommunityToolkit.Mvvm.ComponentModel;

namespace WmsCherry.BaseModel;

/// <summary>
/// Lets UserControlBase attach itself to a view model whatever its view type is.
/// </summary>
internal interface IViewModelControl
{
    void AttachControl(UserControl control);
    void OnLoaded();
    void OnUnLoaded();
    void SizeChanged(object sender, SizeChangedEventArgs e);
}

/// <summary>
/// Base of the view models that drive one view. The view sets <see cref="Control"/> (directly, or
/// through UserControlBase) and forwards its Loaded, Unloaded and SizeChanged events.
/// </summary>
/// <typeparam name="T">The type of UserControl for the view.</typeparam>
public abstract class BaseViewModel<T> : ObservableObject, IViewModelControl where T : UserControl
{
    /// <summary>
    /// The view this view model drives.
    /// </summary>
    public T Control { get; set; }

    /// <summary>
    /// Called when the view is loaded.
    /// </summary>
    public virtual void OnLoaded()
    {
    }

    /// <summary>
    /// Called when the view is unloaded.
    /// </summary>
    public virtual void OnUnLoaded()
    {
    }

    /// <summary>
    /// Called when the view's size changes.
    /// </summary>
    public virtual void SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    /// <summary>
    /// Finds a named control in the view's name scope; null while no view is set.
    /// </summary>
    public TControl FindControl<TControl>(string name) where TControl : Control
    {
        return Control?.FindControl<TControl>(name);
    }

    /// <summary>
    /// Puts the text on the clipboard of the view's top level. Does nothing while the view is not
    /// in a window.
    /// </summary>
    public Task CopyToClipboard(string text)
    {
        var clipboard = TopLevel.GetTopLevel(Control)?.Clipboard;
        return clipboard == null ? Task.CompletedTask : clipboard.SetTextAsync(text ?? string.Empty);
    }

    void IViewModelControl.AttachControl(UserControl control)
    {
        if (control is T view)
        {
            Control = view;
        }
    }
}

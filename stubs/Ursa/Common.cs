// Stand-in: a small replacement for the Ursa UI control library (Ursa.Avalonia), which no registry serves here.
// Shared enums, the XAML namespace mapping and the dialog contract.
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://irihi.tech/ursa", "Ursa.Controls")]

namespace Ursa.Common
{
    /// <summary>An edge or side: label position, icon placement, drawer edge.</summary>
    public enum Position { Left, Top, Right, Bottom }
}

namespace Ursa.Controls
{
    public enum HorizontalPosition { Left, Center, Right }

    public enum VerticalPosition { Top, Center, Bottom }

    public enum DialogMode { None, Info, Warning, Error, Question, Success }

    public enum DialogButton { None, OK, OKCancel, YesNo, YesNoCancel }

    /// <summary>The footer button that closed a ShowModal dialog; None when it was closed otherwise.</summary>
    public enum DialogResult { None, OK, Cancel, Yes, No }
}

namespace Irihi.Avalonia.Shared.Contracts
{
    /// <summary>A view model shown in a dialog or drawer; raising RequestClose closes it with the given result.</summary>
    public interface IDialogContext
    {
        event EventHandler<object?> RequestClose;

        void Close();
    }
}

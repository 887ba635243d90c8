namespace WmsStationUI.Controls;

public enum ScanStatus
{
    Success,
    Cancel
}

/// <summary>
/// Collects the characters of one scan. A scanner types fast, so the scan ends when no key has come
/// for the interval; the callback then gets the collected text, unless the token was cancelled.
/// </summary>
public class ScanGunHelper
{
    private readonly int _intervalMs;
    private readonly Action<(ScanStatus, string)> _onResult;
    private readonly CancellationToken _cancellationToken;
    private readonly System.Text.StringBuilder _text = new();
    private readonly Timer _timer;

    public bool IsEnd { get; private set; }

    public ScanGunHelper(int intervalMs, Action<(ScanStatus, string)> onResult, CancellationToken cancellationToken)
    {
        _intervalMs = intervalMs;
        _onResult = onResult;
        _cancellationToken = cancellationToken;
        _timer = new Timer(_ => End());
    }

    public void InputKey(char key)
    {
        if (IsEnd) return;
        lock (_text)
        {
            _text.Append(key);
        }
        _timer.Change(_intervalMs, Timeout.Infinite);
    }

    /// <summary>
    /// Ends the session now (a scanner's closing Enter); collected text is handed over as at the
    /// end of the interval.
    /// </summary>
    public void Stop()
    {
        _timer.Change(Timeout.Infinite, Timeout.Infinite);
        End();
    }

    public void Clear()
    {
        lock (_text)
        {
            _text.Clear();
        }
    }

    private void End()
    {
        if (IsEnd) return;
        IsEnd = true;
        string text;
        lock (_text)
        {
            text = _text.ToString();
        }
        if (text.Length == 0) return;
        if (_cancellationToken.IsCancellationRequested)
        {
            _onResult((ScanStatus.Cancel, text));
            return;
        }
        // The session is ended from a timer thread; the result is handed over on the UI thread.
        Avalonia.Threading.Dispatcher.UIThread.Post(() => _onResult((ScanStatus.Success, text)));
    }
}

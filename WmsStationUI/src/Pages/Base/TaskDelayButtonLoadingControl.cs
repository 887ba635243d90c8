/*
 * Puts an icon button into a loading state that ends itself after ten seconds unless ended sooner.
 * Start arms a cancellable background delay whose expiry posts the end call to the UI thread, and
 * the shared token source field marks a running period for the busy check.
 */
using Avalonia.Threading;
using Ursa.Controls;
using WmsServer.Utils;

namespace WmsStationUI.Pages.Base;

public class TaskDelayButtonLoadingControl
{
    private CancellationTokenSource? _loadingCancellationTokenSource;


    public void StartTaskAfter10S(IconButton button)
    {
        button.IsLoading = true;
        var source = _loadingCancellationTokenSource = new CancellationTokenSource();
        var token = source.Token;

        // 在后台线程启动延迟任务
        _ = Task.Run(async () =>
        {
            try
            {
                // Cancelling the token throws here, skipping the post.
                await Task.Delay(10000, token);
             
                // 在Avalonia UI线程上调用结束方法
                Dispatcher.UIThread.Post(() =>
                {
                    EndTaskAfter10S(button);
                });
            }
            catch (OperationCanceledException)
            {
                // 任务被取消
                // Cancellation comes from EndTaskAfter10S, which has already cleared the field; a
                // token source a later start put there is left alone.
                if (_loadingCancellationTokenSource == source)
                {
                    _loadingCancellationTokenSource?.Dispose();
                    _loadingCancellationTokenSource = null;
                }
            }
        }, token);
    }

    /// <summary>
    /// Cancel is skipped once already requested, and the null checks let a second call just reset
    /// the button.
    /// </summary>
    public void EndTaskAfter10S(IconButton button)
    {
        // 取消之前的延迟任务
        if (_loadingCancellationTokenSource is { IsCancellationRequested: false })
        {
            _loadingCancellationTokenSource.Cancel();
        }
        _loadingCancellationTokenSource?.Dispose();
        _loadingCancellationTokenSource = null;
        button.IsLoading = false;
    }
    
    
    public bool IsBusy()
    {
        // A non-null field means a period is still running; the toast informs the user before true
        // is returned.
        if (_loadingCancellationTokenSource != null)
        {
            ToastUtils.ShowOtherOperationsInProgress();
            return true;
        }
        return false;
    }
}

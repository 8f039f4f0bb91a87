// A thread with a synchronization context, standing in for the UI thread: the store and its
// middlewares are built on it, and what they post runs on it in order.
using System.Collections.Concurrent;
using Redux;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.Tests.Support;

public sealed class UiContext : SynchronizationContext, IDisposable
{
    private readonly BlockingCollection<(SendOrPostCallback, object?)> _queue = new();
    private readonly Thread _thread;

    public UiContext()
    {
        _thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                callback(state);
            }
        }) { IsBackground = true };
        _thread.Start();
    }

    /// <summary>
    /// Queues the callback; once the context is disposed, what is posted is dropped.
    /// </summary>
    public override void Post(SendOrPostCallback d, object? state)
    {
        try
        {
            _queue.Add((d, state));
        }
        catch (InvalidOperationException)
        {
        }
    }

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    /// <summary>
    /// Runs the function on the context's thread and returns its result.
    /// </summary>
    public T Invoke<T>(Func<T> func)
    {
        if (Thread.CurrentThread == _thread)
        {
            return func();
        }
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(_ => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } }, null);
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    /// <summary>
    /// Dispatches on the context's thread, as the view models do.
    /// </summary>
    public void Dispatch(IStore<State> store, IAction action) => Invoke(() => store.Dispatch(action));

    /// <summary>
    /// Waits until the condition holds on the store's state, reading it on the context's thread.
    /// </summary>
    public bool WaitFor(IStore<State> store, Func<State, bool> condition, int timeoutMs = 10000) =>
        WaitUntil(() => Invoke(() => condition(store.GetState())), timeoutMs);

    /// <summary>
    /// Polls the condition until it holds or the time runs out; returns whether it held.
    /// </summary>
    public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
    {
        var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (DateTime.UtcNow < deadline)
        {
            if (condition())
            {
                return true;
            }
            Thread.Sleep(50);
        }
        return false;
    }

    public void Dispose() => _queue.CompleteAdding();
}

// Stand-in for Redux.NET (not served here): the action, dispatcher, middleware and reducer types and the
// store that the program calls, written from its callers.
using System.Reactive.Subjects;

namespace Redux;

/// <summary>An action dispatched to the store.</summary>
public interface IAction
{
}

/// <summary>Passes an action on and returns the action that was dispatched.</summary>
public delegate IAction Dispatcher(IAction action);

/// <summary>Wraps the next dispatcher of the chain.</summary>
public delegate Func<Dispatcher, Dispatcher> Middleware<TState>(IStore<TState> store);

/// <summary>Computes the next state from the current state and an action.</summary>
public delegate TState Reducer<TState>(TState previousState, IAction action);

/// <summary>
/// A store of state: a subscriber gets the current state at once, then the state after each dispatch.
/// </summary>
public interface IStore<TState> : IObservable<TState>
{
    IAction Dispatch(IAction action);

    TState GetState();
}

/// <summary>
/// Holds the state, runs each action through the middlewares and then the reducer, and publishes the
/// new state. The last middleware given is the outermost: it sees an action first.
/// </summary>
public class Store<TState> : IStore<TState>
{
    private readonly object _syncRoot = new();
    private readonly Reducer<TState> _reducer;
    private readonly BehaviorSubject<TState> _state;
    private readonly Dispatcher _dispatcher;

    public Store(Reducer<TState> reducer, TState initialState, params Middleware<TState>[] middlewares)
    {
        _reducer = reducer;
        _state = new BehaviorSubject<TState>(initialState);
        Dispatcher dispatcher = InnerDispatch;
        foreach (var middleware in middlewares)
        {
            dispatcher = middleware(this)(dispatcher);
        }
        _dispatcher = dispatcher;
    }

    public IAction Dispatch(IAction action) => _dispatcher(action);

    public TState GetState() => _state.Value;

    public IDisposable Subscribe(IObserver<TState> observer) => _state.Subscribe(observer);

    private IAction InnerDispatch(IAction action)
    {
        lock (_syncRoot)
        {
            _state.OnNext(_reducer(_state.Value, action));
        }
        return action;
    }
}

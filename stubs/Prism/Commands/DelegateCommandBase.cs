// Stand-in for Prism's DelegateCommandBase: what DelegateCommand and DelegateCommand<T> share.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands;

/// <summary>
/// An ICommand whose CanExecuteChanged is raised on the synchronization context it was created on,
/// and can be tied to properties of the object that owns it.
/// </summary>
public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext? _synchronizationContext = SynchronizationContext.Current;

    public event EventHandler? CanExecuteChanged;

    bool ICommand.CanExecute(object? parameter) => CanExecute(parameter);

    void ICommand.Execute(object? parameter) => Execute(parameter);

    protected abstract bool CanExecute(object? parameter);

    protected abstract void Execute(object? parameter);

    /// <summary>
    /// Raises CanExecuteChanged, posting it to the creating thread's context when raised elsewhere.
    /// </summary>
    protected void RaiseCanExecuteChanged()
    {
        var handler = CanExecuteChanged;
        if (handler is null)
        {
            return;
        }
        if (_synchronizationContext is not null && _synchronizationContext != SynchronizationContext.Current)
        {
            _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
        }
        else
        {
            handler(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Raises CanExecuteChanged whenever the owner of the property named by <c>() => Property</c>
    /// reports that property, or all of its properties, changed.
    /// </summary>
    protected void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
    {
        var member = (MemberExpression)propertyExpression.Body;
        var owner = (INotifyPropertyChanged)((ConstantExpression)member.Expression!).Value!;
        var propertyName = member.Member.Name;
        owner.PropertyChanged += (_, e) =>
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
            {
                RaiseCanExecuteChanged();
            }
        };
    }
}

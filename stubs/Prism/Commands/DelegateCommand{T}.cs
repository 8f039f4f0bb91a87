// Stand-in for Prism's DelegateCommand<T>: a command with a typed parameter built from delegates.
using System.Linq.Expressions;

namespace Prism.Commands;

/// <summary>
/// Runs an action on the parameter cast to T; Execute does not consult CanExecute, callers do.
/// </summary>
public class DelegateCommand<T> : DelegateCommandBase
{
    private readonly Action<T> _executeMethod;
    private readonly Func<T, bool> _canExecuteMethod;

    public DelegateCommand(Action<T> executeMethod)
        : this(executeMethod, _ => true)
    {
    }

    public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
    {
        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
    }

    public void Execute(T parameter) => _executeMethod(parameter);

    public bool CanExecute(T parameter) => _canExecuteMethod(parameter);

    /// <summary>
    /// Raises CanExecuteChanged whenever the given property of the owner changes.
    /// </summary>
    public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override bool CanExecute(object? parameter) => CanExecute((T)parameter!);

    protected override void Execute(object? parameter) => Execute((T)parameter!);
}

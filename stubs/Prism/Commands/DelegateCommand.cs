// Stand-in for Prism's DelegateCommand: a parameterless command built from delegates.
using System.Linq.Expressions;

namespace Prism.Commands;

/// <summary>
/// Runs an action; Execute does not consult CanExecute, callers do.
/// </summary>
public class DelegateCommand : DelegateCommandBase
{
    private readonly Action _executeMethod;
    private readonly Func<bool> _canExecuteMethod;

    public DelegateCommand(Action executeMethod)
        : this(executeMethod, () => true)
    {
    }

    public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
    {
        _executeMethod = executeMethod;
        _canExecuteMethod = canExecuteMethod;
    }

    public void Execute() => _executeMethod();

    public bool CanExecute() => _canExecuteMethod();

    /// <summary>
    /// Raises CanExecuteChanged whenever the given property of the owner changes.
    /// </summary>
    public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
    {
        ObservesPropertyInternal(propertyExpression);
        return this;
    }

    protected override bool CanExecute(object? parameter) => CanExecute();

    protected override void Execute(object? parameter) => Execute();
}

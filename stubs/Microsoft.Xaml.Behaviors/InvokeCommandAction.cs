// Stand-in for Microsoft.Xaml.Behaviors' InvokeCommandAction: runs a bound command when its trigger fires.
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Executes Command, if it can execute, with CommandParameter; without a CommandParameter it passes
/// the event's arguments when PassEventArgsToCommand is set, else null.
/// </summary>
public class InvokeCommandAction : TriggerAction
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

    public ICommand? Command
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool PassEventArgsToCommand { get; set; }

    protected internal override void Invoke(object? parameter)
    {
        var commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
        if (Command?.CanExecute(commandParameter) == true)
        {
            Command.Execute(commandParameter);
        }
    }
}

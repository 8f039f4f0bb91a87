// Stand-in for Microsoft.Xaml.Behaviors' TriggerAction: what a trigger runs.
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

public abstract class TriggerAction : Animatable
{
    /// <param name="parameter">The arguments of the event that fired the trigger.</param>
    protected internal abstract void Invoke(object? parameter);

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

// Stand-in for Microsoft.Xaml.Behaviors: the common base of behaviors and triggers, which are
// attached to the element whose collection they are added to.
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// A freezable, so that bindings on its properties see the DataContext of the element it is
/// attached to.
/// </summary>
public abstract class AttachableObject : Animatable
{
    internal abstract void Attach(DependencyObject associatedObject);

    internal abstract void Detach();

    protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType())!;
}

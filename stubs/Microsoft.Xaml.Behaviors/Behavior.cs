// Stand-in for Microsoft.Xaml.Behaviors' Behavior: the base the program's behaviors derive from.
namespace Microsoft.Xaml.Behaviors;

/// <summary>
/// Added to Interaction.Behaviors of an element, it hears OnAttached; removed, OnDetaching.
/// </summary>
public abstract class Behavior : AttachableObject
{
    protected virtual void OnAttached()
    {
    }

    protected virtual void OnDetaching()
    {
    }
}

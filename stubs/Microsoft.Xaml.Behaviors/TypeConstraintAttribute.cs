// Stand-in for Microsoft.Xaml.Behaviors' TypeConstraintAttribute: names the element type a behavior is for.
namespace Microsoft.Xaml.Behaviors;

[AttributeUsage(AttributeTargets.Class)]
public sealed class TypeConstraintAttribute : Attribute
{
    public TypeConstraintAttribute(Type constraint)
    {
        Constraint = constraint;
    }

    public Type Constraint { get; }
}

// Stand-in for Prism's ViewModelLocator: the attached property that gives a view its view model.
using System.Windows;

namespace Prism.Mvvm;

/// <summary>
/// A view with AutoWireViewModel set to true gets its view model as DataContext: the type registered
/// for the view, else X.ViewModels.FooViewModel for the view X.Views.Foo (FooViewModel for FooView).
/// </summary>
public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty =
        DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
            new PropertyMetadata(null, OnAutoWireViewModelChanged));

    private static readonly Dictionary<Type, Type> _viewModelTypes = new();

    /// <summary>
    /// Builds a view model of the given type; the application points it at its container.
    /// </summary>
    private static Func<Type, object> _viewModelFactory = type => Activator.CreateInstance(type)!;

    public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

    internal static void SetViewModelFactory(Func<Type, object> factory) => _viewModelFactory = factory;

    internal static void Register(Type viewType, Type viewModelType) => _viewModelTypes[viewType] = viewModelType;

    /// <summary>
    /// Sets the view model of the view as its DataContext; a view with no view model is left as it is.
    /// </summary>
    internal static void AutoWire(FrameworkElement view)
    {
        var viewType = view.GetType();
        if (!_viewModelTypes.TryGetValue(viewType, out var viewModelType))
        {
            var viewModelName = viewType.FullName!.Replace(".Views.", ".ViewModels.");
            viewModelName += viewModelName.EndsWith("View") ? "Model" : "ViewModel";
            viewModelType = viewType.Assembly.GetType(viewModelName);
        }
        if (viewModelType is not null)
        {
            view.DataContext = _viewModelFactory(viewModelType);
        }
    }

    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((bool?)e.NewValue == true && d is FrameworkElement view)
        {
            AutoWire(view);
        }
    }
}

/*
 * Reports an Image's rendered size to a view-model command each time the element's size changes,
 * as an ActualSize built from ActualWidth and ActualHeight.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Prism.Commands;

namespace RoleSettingApp.Interactions;

public class ImageSizeChangeBehavior : Behavior<Image>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(DelegateCommand<ActualSize>), typeof(ImageSizeChangeBehavior));

    public DelegateCommand<ActualSize> Command
    {
        get => (DelegateCommand<ActualSize>)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SizeChanged += OnSizeChanged;
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var actualSize = new ActualSize { Height = AssociatedObject.ActualHeight, Width = AssociatedObject.ActualWidth };
        // The null-conditional check skips the event while no command is bound.
        if (Command?.CanExecute(actualSize) == true) Command.Execute(actualSize);
    }
}

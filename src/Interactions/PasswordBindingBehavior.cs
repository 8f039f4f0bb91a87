/*
 * Gives a PasswordBox a bindable Password property. Every PasswordChanged copies the box's
 * password into the property, and new property values are copied back into the box.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions;

public class PasswordBindingBehavior : Behavior<PasswordBox>
{
    public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.Register(nameof(Password), typeof(string), typeof(PasswordBindingBehavior),
            new PropertyMetadata(string.Empty, PasswordPropertyChanged));

    public string Password
    {
        get => (string)GetValue(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PasswordChanged += OnPasswordChanged;
    }

    private static void PasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = d as PasswordBindingBehavior;
        var passwordBox = behavior.AssociatedObject;

        // Writes into the box only while it lacks focus, so the property update caused by the
        // user's own typing is not echoed back. A null value becomes an empty string.
        if (!passwordBox.IsFocused) passwordBox.Password = e.NewValue != null ? e.NewValue.ToString() : string.Empty;
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        Password = ((PasswordBox)sender).Password;
    }
}

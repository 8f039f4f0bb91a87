/*
 * Forwards a Hyperlink click to a view-model command, passing the link's NavigateUri so the
 * command decides whether and how to act on it.
 */
using System.Windows;
using System.Windows.Documents;
using Microsoft.Xaml.Behaviors;
using Prism.Commands;

namespace RoleSettingApp.Interactions;

public class HyperlinkBehavior : Behavior<Hyperlink>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(DelegateCommand<Uri>), typeof(HyperlinkBehavior));

    public DelegateCommand<Uri> Command
    {
        get => (DelegateCommand<Uri>)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.Click += OnHyperlinkClicked;
        base.OnAttached();
    }

    private void OnHyperlinkClicked(object sender, RoutedEventArgs e)
    {
        // NavigateUri is read at click time, so a target changed later by binding is the one sent;
        // CanExecute gates the call.
        var url = AssociatedObject.NavigateUri;
        if (Command.CanExecute(url)) Command.Execute(url);
    }
}

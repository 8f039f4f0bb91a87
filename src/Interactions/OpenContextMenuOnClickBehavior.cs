/*
 * Opens a Button's ContextMenu below the button on a normal click. Before opening, it gives the
 * menu the DataContext of the enclosing UserControl and sets the button's Tag as each menu item's
 * CommandParameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions;

public class OpenContextMenuOnClickBehavior : Behavior<Button>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Click += OnButtonClick;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.Click -= OnButtonClick;
    }

    /// <summary>
    /// Walks up the visual tree recursively and returns the first ancestor of type T, or null once
    /// the root is passed without a match.
    /// </summary>
    private static T FindParentVisual<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = VisualTreeHelper.GetParent(child);
        if (parent == null) return default;

        if (parent is T parentTyped) return parentTyped;

        return FindParentVisual<T>(parent);
    }

    /// <summary>
    /// Same search over the logical tree, used when the visual search finds no UserControl.
    /// </summary>
    private static T FindParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = LogicalTreeHelper.GetParent(child);

        if (parent == null) return default;

        if (parent is T parentTyped) return parentTyped;

        return FindParent<T>(parent);
    }

    private void OnButtonClick(object sender, RoutedEventArgs e)
    {
        if (AssociatedObject?.ContextMenu != null)
        {
            var parentUserControl = FindParentVisual<UserControl>(AssociatedObject) ?? FindParent<UserControl>(AssociatedObject);
            // The menu's DataContext is overwritten with the UserControl's, so menu bindings
            // resolve against the view's data. If no UserControl is found, the menu keeps its
            // existing DataContext. Only direct MenuItem children get the Tag.
            if (parentUserControl != null) AssociatedObject.ContextMenu.DataContext = parentUserControl.DataContext;
            // メニューアイテムのCommandParameterを更新
            foreach (var item in AssociatedObject.ContextMenu.Items)
                if (item is MenuItem menuItem)
                {
                    // ボタンのTagをCommandParameterに設定
                    menuItem.CommandParameter = AssociatedObject.Tag;
                }

            AssociatedObject.ContextMenu.PlacementTarget = AssociatedObject;
            AssociatedObject.ContextMenu.Placement = PlacementMode.Bottom;
            AssociatedObject.ContextMenu.IsOpen = true;
        }
    }
}

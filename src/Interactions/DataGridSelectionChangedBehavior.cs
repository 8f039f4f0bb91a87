/*
 * Mirrors a DataGrid's selection into the IsSelected flag of each row item, so the bound cameras,
 * overhead cameras, virtual cameras and roles each report their own selection state. Attaching
 * subscribes to SelectionChanged and detaching unsubscribes. Each event marks added items selected
 * and removed items unselected.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using Prism.Commands;
using RoleSettingApp.ViewModels;

namespace RoleSettingApp.Interactions;

[TypeConstraint(typeof(DataGrid))]
public class DataGridSelectionChangedBehavior : Behavior<DataGrid>
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(DelegateCommand), typeof(DataGridSelectionChangedBehavior));

    public DelegateCommand Command
    {
        get => (DelegateCommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.SelectionChanged -= OnSelectionChanged;
    }

    /// <summary>
    /// For cameras and overhead cameras, the type of the first item in each list decides the
    /// branch, and the typed foreach then casts every item, so every item in that list is expected
    /// to be of that same type.
    /// </summary>
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // カメラ
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is ObservableCamera)
            foreach (ObservableCamera item in e.AddedItems)
                item.IsSelected = true;

        if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is ObservableCamera)
            foreach (ObservableCamera item in e.RemovedItems)
                item.IsSelected = false;

        // オーバーヘッドカメラ
        if (e.AddedItems.Count > 0 && e.AddedItems[0] is ObservableOverheadCamera)
            foreach (ObservableOverheadCamera item in e.AddedItems)
                item.IsSelected = true;

        if (e.RemovedItems.Count > 0 && e.RemovedItems[0] is ObservableOverheadCamera)
            foreach (ObservableOverheadCamera item in e.RemovedItems)
                item.IsSelected = false;

        // Virtual cameras and roles are matched item by item, so a list that mixes the two is
        // handled; removed items are cleared before added ones are set.
        foreach (var item in e.RemovedItems)
            if (item is ObservableVirtualCamera vitemDel)
                vitemDel.IsSelected = false;
            else if (item is ObservableRole roleDel)
                roleDel.IsSelected = false;

        foreach (var item in e.AddedItems)
            if (item is ObservableVirtualCamera vitemAdd)
                vitemAdd.IsSelected = true;
            else if (item is ObservableRole roleAdd)
                roleAdd.IsSelected = true;
    }
}

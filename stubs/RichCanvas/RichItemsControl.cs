// Stand-in for RichCanvas' RichItemsControl: an items control that places its items on a canvas.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RichCanvas;

/// <summary>
/// Lays its items out on a Canvas, each at the Left and Top of the item.
/// </summary>
public class RichItemsControl : ItemsControl
{
    public RichItemsControl()
    {
        ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
        var containerStyle = new Style(typeof(ContentPresenter));
        containerStyle.Setters.Add(new Setter(Canvas.LeftProperty, new Binding("Left")));
        containerStyle.Setters.Add(new Setter(Canvas.TopProperty, new Binding("Top")));
        ItemContainerStyle = containerStyle;
    }
}

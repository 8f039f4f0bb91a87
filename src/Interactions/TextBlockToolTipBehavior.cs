/*
 * Shows a TextBlock's full text as a tooltip only when the text is wider than the block, checking
 * again on every size change.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions;

[TypeConstraint(typeof(TextBlock))]
public class TextBlockToolTipBehavior : Behavior<TextBlock>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SizeChanged += ApplyToolTip;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.SizeChanged -= ApplyToolTip;
        base.OnDetaching();
    }

    private void ApplyToolTip(object sender, SizeChangedEventArgs e)
    {
        var textBlock = (TextBlock)sender;

        // Measures the unwrapped width of Text in the block's own font settings so it can be
        // compared with the width actually laid out.
        var formattedText = new FormattedText(
            textBlock.Text,
            CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            new Typeface(
                textBlock.FontFamily,
                textBlock.FontStyle,
                textBlock.FontWeight,
                textBlock.FontStretch),
            textBlock.FontSize,
            textBlock.Foreground,
            0);

        // Wider text gets a new tooltip TextBlock with the same Text; otherwise any earlier
        // tooltip is removed.
        if (textBlock.ActualWidth < formattedText.Width)
        {
            var toolTip = new TextBlock
            {
                Text = textBlock.Text
            };

            textBlock.ToolTip = toolTip;
        }
        else
        {
            textBlock.ToolTip = null;
        }
    }
}

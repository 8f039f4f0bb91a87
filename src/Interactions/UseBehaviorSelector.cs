/*
 * Lets XAML pick one numeric input filter for a TextBox through a single enum attached property.
 * It switches the four per-filter flags so that at most one is active.
 */
using System.Windows;
using System.Windows.Controls;

namespace RoleSettingApp.Interactions;

public class UseBehaviorSelector
{
    /// <summary>
    /// None turns every filter off; each other value maps to exactly one filter flag.
    /// </summary>
    public enum UseBehaviorType
    {
        None,
        Decimal,
        DecimalWithMinus,
        Numeric,
        NumericalWithMinus
    }

    public static readonly DependencyProperty UseBehaviorProperty =
        DependencyProperty.RegisterAttached("UseBehavior", typeof(UseBehaviorType), typeof(UseBehaviorSelector), new UIPropertyMetadata(UseBehaviorType.None, OnUseBehaviorChanged));

    public static UseBehaviorType GetUseBehavior(DependencyObject obj) 
    {
        return (UseBehaviorType)obj.GetValue(UseBehaviorProperty);
    }

    public static void SetUseBehavior(DependencyObject obj, UseBehaviorType value)
    {
        obj.SetValue(UseBehaviorProperty, value);
    }

    private static void OnUseBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Any element other than a TextBox is ignored.
        if (d is TextBox tb)
        {
            var newValue = (UseBehaviorType)e.NewValue;
            // All four flags are cleared before the chosen one is set, so a change from Decimal to
            // Numeric first detaches the decimal handlers. Flags that are already false raise no
            // change callback.
            TextBoxDecimalWithMinusBehavior.SetIsDecimalWithMinus(tb, false);
            TextBoxDecimalBehavior.SetIsDecimal(tb, false);
            TextBoxNumericalBehavior.SetIsNumeric(tb, false);
            TextBoxNumericalWithMinusBehavior.SetIsNumericWithMinus(tb, false);
            // None matches no case and leaves every filter off.
            switch (newValue)
            {
                case UseBehaviorType.Decimal:
                    TextBoxDecimalBehavior.SetIsDecimal(tb, true);
                    break;
                case UseBehaviorType.DecimalWithMinus:
                    TextBoxDecimalWithMinusBehavior.SetIsDecimalWithMinus(tb, true);
                    break;
                case UseBehaviorType.Numeric:
                    TextBoxNumericalBehavior.SetIsNumeric(tb, true);
                    break;
                case UseBehaviorType.NumericalWithMinus:
                    TextBoxNumericalWithMinusBehavior.SetIsNumericWithMinus(tb, true);
                    break;
            }
        }
    }
}

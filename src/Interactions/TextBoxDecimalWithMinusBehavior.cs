/*
 * Works like the plain decimal filter but also accepts a leading minus. Setting IsDecimalWithMinus
 * subscribes a key filter and a paste handler, and clearing it removes both.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions;

public class TextBoxDecimalWithMinusBehavior : Behavior<TextBox>
{
    public static readonly DependencyProperty IsDecimalWithMinusDependencyProperty
        = DependencyProperty.RegisterAttached(
            "IsDecimalWithMinus",
            typeof(bool),
            typeof(TextBoxDecimalWithMinusBehavior),
            new UIPropertyMetadata(false, IsDecimalWithMinusPropertyChanged));

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static bool GetIsDecimalWithMinus(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsDecimalWithMinusDependencyProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static void SetIsDecimalWithMinus(DependencyObject obj, bool value)
    {
        obj.SetValue(IsDecimalWithMinusDependencyProperty, value);
    }

    private static void IsDecimalWithMinusPropertyChanged(
        DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        if (!(sender is TextBox textBox))
            return;

        // Removing first keeps exactly one subscription per TextBox however often the flag
        // changes.
        textBox.PreviewKeyDown -= OnKeyDown;
        DataObject.RemovePastingHandler(textBox, OnPasting);
        if ((bool)e.NewValue)
        {
            textBox.PreviewKeyDown += OnKeyDown;
            DataObject.AddPastingHandler(textBox, OnPasting);
        }
    }

    private static void OnKeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl combinations approved by InteractionsUtils.IsAllowedCtrlPlusKey are left unhandled
        // and reach the TextBox.
        if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key)) return;

        // After the modifier checks, the allowed set depends on CaretIndex. At index 0 the minus
        // and plus keys are also accepted; anywhere else they are rejected. In "12" with the caret
        // at 2, OemMinus is handled and nothing is typed.
        if (sender is TextBox textBox)
        {
            // In the check below, && binds tighter than ||, so it blocks Shift with a digit, minus
            // or period key, and also an unmodified OemPlus.
            var isShift = Keyboard.Modifiers == ModifierKeys.Shift;

            // 【仕様2.4】Shift＋数値キーは入力不可とする
            if (isShift && (e.Key is >= Key.D0 and <= Key.D9 or Key.OemMinus or Key.OemPeriod) ||
                Keyboard.Modifiers == ModifierKeys.None && e.Key == Key.OemPlus)
            {
                e.Handled = true;
                return;
            }

            // 【仕様2.3】マイナス記号（-）はテキストボックスの1文字目でのみ入力可能とする
            e.Handled = textBox.CaretIndex == 0 ? !IsDecimalWithMinusFirstInputKey(e.Key) : !IsDecimalWithMinusInputKey(e.Key);
        }
    }

    /// <summary>
    /// With allowNegative set to true, a paste such as "-1.5" passes, while "1-5" fails the pattern
    /// and is cancelled.
    /// </summary>
    private static void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        if (sender is TextBox textBox) InteractionsUtils.OnNumericDecimalPasting(textBox, e, false, true);
    }

    /// <summary>
    /// Same set as the plain decimal filter: no sign keys once the caret has left the first
    /// position.
    /// </summary>
    private static bool IsDecimalWithMinusInputKey(Key key)
    {
        return key is
                   Key.D0 or Key.NumPad0 or Key.D1 or Key.NumPad1 or Key.D2 or Key.NumPad2 or Key.D3 or
                   Key.NumPad3 or Key.D4 or Key.NumPad4 or Key.D5 or Key.NumPad5 or Key.D6 or Key.NumPad6 or
                   Key.D7 or Key.NumPad7 or Key.D8 or Key.NumPad8 or Key.D9 or Key.NumPad9 or Key.OemPeriod or
                   Key.Left or Key.Right or Key.Decimal or Key.Home or Key.End or Key.Back or Key.Delete or Key.Tab
            or Key.Escape or Key.System;
    }

    /// <summary>
    /// Adds OemMinus, Subtract, Add and OemPlus to the mid-text set. An unmodified OemPlus never
    /// reaches this method because OnKeyDown has already handled it.
    /// </summary>
    private static bool IsDecimalWithMinusFirstInputKey(Key key)
    {
        // マイナス、またはマイナス以外の数値の入力を許可
        return key is
                   Key.D0 or Key.NumPad0 or Key.D1 or Key.NumPad1 or Key.D2 or Key.NumPad2 or Key.D3 or
                   Key.NumPad3 or Key.D4 or Key.NumPad4 or Key.D5 or Key.NumPad5 or Key.OemMinus or Key.D6 or Key.NumPad6 or
                   Key.Add or Key.OemPlus or Key.D7 or Key.NumPad7 or Key.D8 or Key.NumPad8 or Key.Subtract or Key.D9 or
                   Key.NumPad9 or Key.OemPeriod or Key.Left or Key.Right or Key.Decimal or Key.Home or Key.End or Key.Back or Key.Delete or Key.Tab
            or Key.Escape or Key.System;
    }
}

/*
 * Restricts a TextBox to non-negative decimal input through an attached IsDecimal flag. Keys
 * outside a fixed set are swallowed in PreviewKeyDown, and pastes go through the shared decimal
 * validation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions;

public class TextBoxDecimalBehavior : Behavior<TextBox>
{
    public static readonly DependencyProperty IsDecimalDependencyProperty
        = DependencyProperty.RegisterAttached(
            "IsDecimal",
            typeof(bool),
            typeof(TextBoxDecimalBehavior),
            new UIPropertyMetadata(false, IsDecimalPropertyChanged));

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static bool GetIsDecimal(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsDecimalDependencyProperty);
    }

    [AttachedPropertyBrowsableForType(typeof(TextBox))]
    public static void SetIsDecimal(DependencyObject obj, bool value)
    {
        obj.SetValue(IsDecimalDependencyProperty, value);
    }

    private static void IsDecimalPropertyChanged(
        DependencyObject sender,
        DependencyPropertyChangedEventArgs e)
    {
        if (!(sender is TextBox textBox))
            return;

        // Handlers are removed before being re-added, so toggling the flag never subscribes twice,
        // and setting it to false leaves none.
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
        // Ctrl併用は許可
        if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key)) return;

        if (sender is TextBox)
        {
            // Exact comparison: Shift held together with another modifier does not count as Shift
            // here.
            var isShift = Keyboard.Modifiers == ModifierKeys.Shift;

            // 【仕様2.4】Shift＋数値キーは入力不可とする
            if (isShift && (e.Key is >= Key.D0 and <= Key.D9 or Key.OemPeriod))
            {
                e.Handled = true;
                return;
            }

            // Setting Handled to true suppresses the key, so anything outside IsDecimalInputKey,
            // such as letters or the minus key, is rejected.
            e.Handled = !IsDecimalInputKey(e.Key);
        }
    }

    private static void OnPasting(object sender, DataObjectPastingEventArgs e)
    {
        // Passing false, false selects the decimal pattern without a sign, so "0.5" and ".5" pass
        // while "-1" and "1." are cancelled.
        if (sender is TextBox textBox) InteractionsUtils.OnNumericDecimalPasting(textBox, e, false, false);
    }

    /// <summary>
    /// Allows digits on both rows, period and numpad decimal, Left, Right, Home, End, Back, Delete,
    /// Tab and Escape; Key.System is what arrives for keys pressed with Alt.
    /// </summary>
    private static bool IsDecimalInputKey(Key key)
    {
        return key is
                   Key.D0 or Key.NumPad0 or Key.D1 or Key.NumPad1 or Key.D2 or Key.NumPad2 or Key.D3 or
                   Key.NumPad3 or Key.D4 or Key.NumPad4 or Key.D5 or Key.NumPad5 or Key.D6 or Key.NumPad6 or
                   Key.D7 or Key.NumPad7 or Key.D8 or Key.NumPad8 or Key.D9 or Key.NumPad9 or Key.OemPeriod or
                   Key.Left or Key.Right or Key.Decimal or Key.Home or Key.End or Key.Back or Key.Delete or Key.Tab
            or Key.Escape or Key.System;
    }
}

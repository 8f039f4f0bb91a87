/*
 * Restricts keyboard entry in a TextBox to digits through the attached IsNumeric property rather
 * than OnAttached. Setting the property true hooks a PreviewKeyDown filter and a paste handler,
 * and setting it false unhooks them. The filter lets through top-row and numpad digits plus
 * navigation and editing keys, and swallows every other key, including the decimal point and minus
 * keys. Pastes are judged by InteractionsUtils.OnNumericDecimalPasting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions
{
    /// <summary>
    /// 非負数のみのための処理
    /// </summary>
    public class TextBoxNumericalBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty IsNumericDependencyProperty =
            DependencyProperty.RegisterAttached(
                "IsNumeric",
                typeof(bool),
                typeof(TextBoxNumericalBehavior),
                new UIPropertyMetadata(false, IsNumericPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetIsNumeric(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumericDependencyProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetIsNumeric(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumericDependencyProperty, value);
        }

        private static void IsNumericPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                return;
            }

            // Removing first means that setting the property true twice still leaves one
            // subscription, and setting it false leaves none.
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
            // Combinations approved by IsAllowedCtrlPlusKey skip the rest of the filter, including
            // the Shift check.
            if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key))
            {
                return; // Always allow accessibility shortcuts at any position.
            }

            if (sender is TextBox)
            {
                // The exact comparison matches Shift alone. Other Shift-plus-key cases fall
                // through to IsNumericInputKey.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    Key keyPressed = e.Key;

                    // Shift + number keys produce symbols
                    if (keyPressed >= Key.D0 && keyPressed <= Key.D9)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Example: Key.OemPeriod, Key.Decimal, Key.Up or a letter key is not in the
                // accepted list, so Handled becomes true and the key is swallowed.
                e.Handled = !IsNumericInputKey(e.Key);
            }
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // The fourth argument is false here and true in the variant that accepts a minus
                // sign.
                InteractionsUtils.OnNumericDecimalPasting(textBox, e, true, false);
            }
        }

        private static bool IsNumericInputKey(Key key)
        {
            // WPF reports Key.System while Alt is held, so Alt-based shortcuts pass through.
            return key switch
            {
                // D0 to D9, NumPad 0-9, System, Back, Tab, Escape, End, Home, Left, Right, Delete.
                >= Key.D0 and <= Key.D9 => true,
                >= Key.NumPad0 and <= Key.NumPad9 => true,
                Key.System => true,
                Key.Back or Key.Tab or Key.Escape or Key.End or Key.Home
                    or Key.Left or Key.Right or Key.Delete => true,

                _ => false
            };
        }
    }
}

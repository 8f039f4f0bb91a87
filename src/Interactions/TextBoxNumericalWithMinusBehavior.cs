/*
 * Uses the same attached-property pattern as the digit-only field, here under the name
 * IsNumericWithMinus, but the key filter depends on the caret position. At index 0 it also accepts
 * plus and minus keys from the main keyboard and the numpad. Everywhere else it accepts only
 * digits and navigation or editing keys. Pastes go to InteractionsUtils.OnNumericDecimalPasting
 * with the fourth argument set to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions
{
    /// <summary>
    /// 負の値を含む数値のみのための処理
    /// </summary>
    public class TextBoxNumericalWithMinusBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty IsNumericDependencyProperty =
            DependencyProperty.RegisterAttached(
                "IsNumericWithMinus",
                typeof(bool),
                typeof(TextBoxNumericalWithMinusBehavior),
                new UIPropertyMetadata(false, IsNumericWithMinusPropertyChanged));

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static bool GetIsNumericWithMinus(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNumericDependencyProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        public static void SetIsNumericWithMinus(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNumericDependencyProperty, value);
        }

        private static void IsNumericWithMinusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                return;
            }

            // Removing before adding keeps a single subscription however often the property is set
            // true, and none after it is set false.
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
            if (InteractionsUtils.IsAllowedCtrlPlusKey(Keyboard.Modifiers, e.Key))
            {
                return;
            }

            if (sender is TextBox textBox)
            {
                // Only Shift alone triggers this branch. Shift-plus-digit is swallowed before the
                // caret-based check below.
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

                // Example: with the caret at 0, Key.OemMinus passes, so a leading sign can be
                // typed. After "-" the caret is at 1, so a second Key.OemMinus goes to
                // IsNumericInputKey and is swallowed. Index 0 also applies when text already
                // exists, so a sign can be typed in front of "12".
                e.Handled = textBox.CaretIndex == 0 ? !IsNumericFirstInputKey(e.Key) : !IsNumericInputKey(e.Key);
            }
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                InteractionsUtils.OnNumericDecimalPasting(textBox, e, true, true);
            }
        }

        /// <summary>
        /// Used for every position except the first. It accepts no sign keys, so a sign can be
        /// entered by keyboard only at index 0.
        /// </summary>
        private static bool IsNumericInputKey(Key key)
        {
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

        /// <summary>
        /// Adds Add, Subtract, OemPlus and OemMinus to the keys IsNumericInputKey accepts, so
        /// either a plus or a minus sign is allowed at the start.
        /// </summary>
        private static bool IsNumericFirstInputKey(Key key)
        {
            return key switch
            {
                // D0-D9, NumPad 0-9, Add, Subtract, OemPlus, OemMinus, System, Back, Tab, Escape, End, Home, Left, Right, Delete.
                >= Key.D0 and <= Key.D9 => true,
                >= Key.NumPad0 and <= Key.NumPad9 => true,
                Key.Add or Key.Subtract or Key.OemPlus or Key.OemMinus or Key.System => true,
                Key.Back or Key.Tab or Key.Escape or Key.End or Key.Home
                    or Key.Left or Key.Right or Key.Delete => true,

                _ => false
            };
        }
    }
}

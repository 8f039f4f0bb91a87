/*
 * Rejects typed or pasted text when the text it would produce has more digits after the current
 * culture's decimal separator than DecimalDigits allows. Typing and pasting both build that text
 * by replacing the current selection with the new input, then pass it to IsWithinLimit. Typing is
 * refused by marking the event handled, and pasting by cancelling the paste command. Only the
 * number of decimals is checked, so other characters, signs or a second separator are not judged
 * here.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions
{
    /// <summary>
    /// TextBox小数位控制
    /// </summary>
    public class TextBoxDecimalLimitBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Defaults to 2 decimals when no value is set.
        /// </summary>
        public static readonly DependencyProperty MaxDecimalDigitsProperty =
            DependencyProperty.RegisterAttached("DecimalDigits", typeof(int),
                typeof(TextBoxDecimalLimitBehavior), new UIPropertyMetadata(2));

        public int DecimalDigits
        {
            get => (int)GetValue(MaxDecimalDigitsProperty);
            set => SetValue(MaxDecimalDigitsProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            // Pasting does not raise PreviewTextInput, so pasted text needs its own check.
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);

            // 禁用 IME
            InputMethod.SetIsInputMethodEnabled(AssociatedObject, false);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);
            base.OnDetaching();
        }

        private void OnPreviewTextInput(object? sender, TextCompositionEventArgs e)
        {
            string prospective = BuildProspectiveText(e.Text);
            e.Handled = !IsWithinLimit(prospective);
        }

        private void OnPaste(object? sender, DataObjectPastingEventArgs e)
        {
            // Pastes with no text format are cancelled outright.
            if (!e.DataObject.GetDataPresent(DataFormats.Text))
            {
                e.CancelCommand();
                return;
            }

            var pasteText = (string)e.DataObject.GetData(DataFormats.Text)!;
            string prospective = BuildProspectiveText(pasteText);
            if (!IsWithinLimit(prospective))
            {
                e.CancelCommand();
            }
        }

        private string BuildProspectiveText(string newInput)
        {
            TextBox tb = AssociatedObject;
            // Example: Text "1.23" with "23" selected (start 2, length 2) and input "456" gives
            // "1.456", which is the text IsWithinLimit then measures.
            return tb.Text.Remove(tb.SelectionStart, tb.SelectionLength)
                .Insert(tb.SelectionStart, newInput);
        }

        // 使用当前文化的小数点符号
        private bool IsWithinLimit(string value)
        {
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            int idx = value.IndexOf(decimalSeparator, StringComparison.Ordinal);
            if (idx < 0)
            {
                return true; // no decimal separator → always ok
            }

            // Counts every character after the first separator. For "12.345" with "." the index is
            // 2, so 6 - 2 - 1 = 3 decimals, which the default of 2 rejects. A trailing separator,
            // as in "12.", counts 0 and is accepted.
            int decimalPlaces = value.Length - idx - decimalSeparator.Length;
            return decimalPlaces <= DecimalDigits;
        }
    }
}

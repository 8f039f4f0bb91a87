/*
 * Limits a TextBox to ASCII letters, digits, hyphen, dot and space. Typed input that contains any
 * other character is dropped whole. Pasted text is stripped of other characters and spliced in
 * place of the selection by hand, and the original paste is cancelled. Pastes that are already
 * clean, and non-text pastes, pass through unchanged.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions
{
    public class TextBoxHostNameInputBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows alphanumerics, hyphen, dot, space.
            if (!Regex.IsMatch(e.Text, @"^[a-zA-Z0-9\-\. ]+$"))
            {
                e.Handled = true;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(DataFormats.Text))
            {
                string pastedText = (e.DataObject.GetData(DataFormats.Text) as string) ?? string.Empty;
                string sanitized = Regex.Replace(pastedText, @"[^a-zA-Z0-9\-\. ]", string.Empty);
                // Example: pasting "my_host:80" inserts "myhost80" over the selection and leaves
                // the caret right after it.
                if (sanitized != pastedText)
                {
                    if (sender is TextBox textBox)
                    {
                        int selectionStart = textBox.SelectionStart;
                        string newText = textBox.Text
                            .Remove(selectionStart, textBox.SelectionLength)
                            .Insert(selectionStart, sanitized);
                        textBox.Text = newText;
                        textBox.SelectionStart = selectionStart + sanitized.Length;
                    }

                    // Cancelling stops the raw text from being inserted as well. If the sender is
                    // not a TextBox, the paste is dropped and nothing is inserted.
                    e.CancelCommand();
                }
            }
        }
    }
}

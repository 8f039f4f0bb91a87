/*
 * Validates a paste into a numeric TextBox by building the text the paste would produce and
 * checking it against an integer or decimal pattern, with or without a leading minus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RoleSettingApp.Interactions;

public class InteractionsUtils
{
    /// <summary>
    /// Ctrl with A, C, V, X or Z (select all, copy, paste, cut, undo) passes through the input
    /// filters; pasted text is still checked on pasting.
    /// </summary>
    public static bool IsAllowedCtrlPlusKey(ModifierKeys modifiers, Key key)
    {
        return modifiers == ModifierKeys.Control
            && key is Key.A or Key.C or Key.V or Key.X or Key.Z;
    }

    public static void OnNumericDecimalPasting(
        TextBox textBox,
        DataObjectPastingEventArgs e,
        bool isInteger,
        bool allowNegative)
    {
        if (e.SourceDataObject.GetDataPresent(DataFormats.Text))
        {
            var text = e.SourceDataObject.GetData(DataFormats.Text) as string ?? string.Empty;

            var selectionStart = textBox.SelectionStart;
            var selectionLength = textBox.SelectionLength;
            // The pasted text replaces the selection: Text "12" with the caret at 1, no selection
            // and pasted "34" gives "1342".
            var newText = textBox.Text.Remove(selectionStart, selectionLength).Insert(selectionStart, text);

            string pattern;
            if (isInteger)
                pattern = allowNegative ? @"^-?\d+$" : @"^\d+$";
            else
                pattern = allowNegative ? @"^-?\d*\.?\d+$" : @"^\d*\.?\d+$";

            if (!System.Text.RegularExpressions.Regex.IsMatch(newText, pattern))
            {
                e.CancelCommand();
                return;
            }

            // Text can match the pattern and still fail to parse; twenty digits exceed the long
            // range, and such a paste is dropped with the box unchanged.
            bool parsed;
            if (isInteger)
                parsed = long.TryParse(newText, out _);
            else
                parsed = decimal.TryParse(newText, out _);

            if (parsed)
            {
                var maxLength = textBox.MaxLength;
                if (maxLength > 0 && newText.Length > maxLength) newText = newText.Substring(0, maxLength);

                textBox.Text = newText;
                // With MaxLength 3, the "1342" above becomes "134" and the caret lands at min(1 +
                // 2, 3) = 3.
                textBox.SelectionStart = Math.Min(selectionStart + text.Length, newText.Length);
            }

            // The default paste is cancelled in every text case because accepted text was already
            // written above; non-text data skips these checks entirely.
            e.CancelCommand();
        }
    }
}

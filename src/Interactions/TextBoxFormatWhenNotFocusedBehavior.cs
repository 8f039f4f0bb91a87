/*
 * Rewrites a TextBox's text as a number formatted with FormatString whenever the user is not
 * editing it. This happens on load, on losing focus, on text changes made while unfocused (for
 * example from a binding), and when FormatString itself changes. Text that does not parse as a
 * double is left untouched.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace RoleSettingApp.Interactions
{
    public sealed class TextBoxFormatWhenNotFocusedBehavior : Behavior<TextBox>
    {
        // Optional override
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register(
                nameof(FormatString), typeof(string),
                typeof(TextBoxFormatWhenNotFocusedBehavior),
                new PropertyMetadata("F", OnFormatChanged));

        /// <summary>
        /// Writing Text inside ApplyFormat raises TextChanged again. While this flag is set, the
        /// nested call returns at once, so the rewrite does not loop.
        /// </summary>
        private bool _inside;   // guards against re-entry

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.LostFocus += OnLostFocusOrLoaded;
            AssociatedObject.TextChanged += OnTextChanged;
            AssociatedObject.Loaded += OnLostFocusOrLoaded;     // initial paint
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LostFocus -= OnLostFocusOrLoaded;
            AssociatedObject.TextChanged -= OnTextChanged;
            AssociatedObject.Loaded -= OnLostFocusOrLoaded;
            base.OnDetaching();
        }

        private void OnLostFocusOrLoaded(object? sender, RoutedEventArgs e)
        {
            ApplyFormat();
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (TextBoxFormatWhenNotFocusedBehavior)d;
            if (self.AssociatedObject != null && !self.AssociatedObject.IsFocused)
            {
                self.ApplyFormat();
            }
        }

        private void OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            // While the box is focused, input is left as entered, so partial input such as "1." is
            // not rewritten mid-edit.
            if (!AssociatedObject.IsFocused)
            {
                ApplyFormat();
            }
        }

        private void ApplyFormat()
        {
            if (_inside)
            {
                return;
            }

            _inside = true;
            try
            {
                // NumberStyles.Any also accepts group separators, currency symbols and exponents.
                // In en-US, "1,234.5" parses to 1234.5 and the default "F" writes it as "1234.50".
                if (double.TryParse(AssociatedObject.Text, NumberStyles.Any,
                                    CultureInfo.CurrentCulture, out double d))
                {
                    AssociatedObject.Text = d.ToString(FormatString);      // e.g. “0.00”
                }
            }
            finally
            {
                _inside = false;
            }
        }
    }
}

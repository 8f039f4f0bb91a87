/*
 * Holds a knob's state as a dependency property; the slider makes it an icon's DataContext, so
 * bindings to CurrentState follow state changes.
 */
using System.Windows;

namespace RoleSettingApp.Views.Extentions
{
    public class IconStateWrapper : DependencyObject
    {
        public static readonly DependencyProperty CurrentStateProperty = 
            DependencyProperty.Register("CurrentState", typeof(object), typeof(IconStateWrapper), 
                new PropertyMetadata(null));

        public object CurrentState
        {
            get => GetValue(CurrentStateProperty);
            set => SetValue(CurrentStateProperty, value);
        }
    }
}

/*
 * Takes keyboard focus away from the panel's inputs when a click lands outside them. A preview
 * mouse-down handler walks up from the clicked element through content, logical and visual parents
 * and, unless it meets a TextBox, ComboBox or ComboBoxItem, focuses the focusable RootGrid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RoleSettingApp.Views
{
    public partial class CameraConnectionInformation : UserControl
    {
        public CameraConnectionInformation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Content elements such as text runs are not visuals, so their parent comes from the
        /// content or logical tree; visuals and 3D visuals use the visual tree.
        /// </summary>
        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child is ContentElement contentElement)
            {
                if (contentElement is FrameworkContentElement frameworkContentElement
                    && frameworkContentElement.Parent is not null)
                {
                    return frameworkContentElement.Parent;
                }

                var contentParent = ContentOperations.GetParent(contentElement);
                if (contentParent is not null)
                {
                    return contentParent;
                }

                return LogicalTreeHelper.GetParent(contentElement);
            }

            if (child is Visual || child is Visual3D)
            {
                return VisualTreeHelper.GetParent(child);
            }

            return LogicalTreeHelper.GetParent(child);
        }

        private void OnOutsideMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject source && IsInsideTextBox(source))
            {
                return;
            }

            RootGrid.Focus();
        }

        private bool IsInsideTextBox(DependencyObject source)
        {
            while (source is not null)
            {
                if (source is TextBox || source is ComboBox || source is ComboBoxItem)
                {
                    return true;
                }

                source = GetParentObject(source);
            }

            // The walk ends at a null parent, meaning no input control was an ancestor of the
            // clicked element.
            return false;
        }
    }
}

/*
 * State for one page button; IsSelected and HasActiveItem notify the view when they change.
 */
using Prism.Mvvm;

namespace RoleSettingApp.ViewModels
{
    public class PageNumberItem : BindableBase
    {
        private bool _isSelected;
        private bool _hasActiveItem;

        public int PageNumber { get; set; }
        public bool IsEnabled { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool HasActiveItem
        {
            get => _hasActiveItem;
            set => SetProperty(ref _hasActiveItem, value);
        }

        /// <summary>
        /// Each page covers ten items, so page 1 shows "01-" and page 3 shows "21-". D2 pads to at
        /// least two digits, so page 11 shows "101-".
        /// </summary>
        public string DisplayPageNumber => $"{(PageNumber - 1)*10 + 1:D2}-";
    }
}

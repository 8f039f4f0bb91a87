/*
 * Holds the start and end of a group range, each as a base point plus an index, and renders them
 * as one line: start label and index, a wave dash, then end label and index. All four properties
 * raise change notifications through SetProperty. ToString reuses the base point label class, so
 * both ends share its wording.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Group表示用
    /// </summary>
    public class ObservableRoleDetailGroupRange : BindableBase
    {
        /// <summary>
        /// All four parts start null, so a fresh instance renders as an empty string.
        /// </summary>
        private GroupBasePoint? _startBase = null;
        private int? _startIndex = null;
        private GroupBasePoint? _endBase = null;
        private int? _endIndex = null;

        /// <summary>
        /// 値
        /// </summary>
        public GroupBasePoint? StartBase
        {
            get => _startBase;
            set => SetProperty(ref _startBase, value);
        }

        /// <summary>
        /// 値
        /// </summary>
        public int? StartIndex
        {
            get => _startIndex;
            set => SetProperty(ref _startIndex, value);
        }

        /// <summary>
        /// 値
        /// </summary>
        public GroupBasePoint? EndBase
        {
            get => _endBase;
            set => SetProperty(ref _endBase, value);
        }

        /// <summary>
        /// 値
        /// </summary>
        public int? EndIndex
        {
            get => _endIndex;
            set => SetProperty(ref _endIndex, value);
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            var startBase = new ObservableRoleDetailGroupBasePoint() { Value = StartBase }.ToString();
            var endBase = new ObservableRoleDetailGroupBasePoint() { Value = EndBase }.ToString();
            var startIndex = StartIndex?.ToString() ?? string.Empty;
            var endIndex = EndIndex?.ToString() ?? string.Empty;

            // The result is empty only when all four parts are empty. If any one part is set, the
            // full template is used and missing parts leave blank gaps around the spaces and the
            // dash.
            if (string.IsNullOrEmpty(startBase) && string.IsNullOrEmpty(startIndex) && string.IsNullOrEmpty(endBase) && string.IsNullOrEmpty(endIndex))
                return string.Empty;

            // For example, start index 2 and end index 5 with no bases give " 2 ～  5".
            return $"{startBase} {startIndex} ～ {endBase} {endIndex}";
        }
    }
}

/*
 * Gives the localized group label only for the Range group type; every other case shows nothing.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Group表示用
    /// </summary>
    public class ObservableRoleDetailGroupType : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public GroupType? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Null and every non-Range value skip this branch and reach the empty return.
            if (Value == GroupType.Range)
                return Resources.groupSpecifyFromStageEnd;

            return string.Empty;
        }
    }
}

/*
 * Maps a nullable group base point to its localized stage-end label. The group range display
 * builds both its start and end base texts through this class.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Group Base Point表示用
    /// </summary>
    public class ObservableRoleDetailGroupBasePoint : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public GroupBasePoint? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Null or an unlisted value returns empty, and the range display treats that as an
            // absent base.
            return Value switch
            {
                GroupBasePoint.StageLeftEnd => Resources.groupStageLeftEnd,
                GroupBasePoint.StageRightEnd => Resources.groupStageRightEnd,
                _ => string.Empty,
            };
        }
    }
}

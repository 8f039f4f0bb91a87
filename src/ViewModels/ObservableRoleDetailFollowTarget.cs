/*
 * Turns a nullable follow-target setting into its localized label. Value is a plain property that
 * raises no change notification, so the text is produced by calling ToString after Value is
 * assigned.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Follower Target表示用
    /// </summary>
    public class ObservableRoleDetailFollowTarget : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public FollowTarget? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // A null Value or any value outside the six listed members falls through to an empty
            // string, so the cell shows nothing.
            return Value switch
            {
                FollowTarget.Same => Resources.sameTarget,
                FollowTarget.StageLeftEnd => Resources.stageLeftEnd,
                FollowTarget.StageRightEnd => Resources.stageRightEnd,
                FollowTarget.All => Resources.everyone,
                FollowTarget.BasePoint => Resources.specifyFromReferencePosition,
                FollowTarget.Group => Resources.group,
                _ => string.Empty,
            };
        }
    }
}

/*
 * Uses the same mapping as the full follow-target label, except that the stage-end and
 * reference-position cases read shorter Trim resource strings. The same, all and group cases keep
 * the shared labels.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Follower Target表示用
    /// </summary>
    public class ObservableRoleDetailFollowTargetTrim : BindableBase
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
            // A null Value or any value outside the six listed cases gives an empty string rather
            // than a placeholder.
            return Value switch
            {
                FollowTarget.Same => Resources.sameTarget,
                FollowTarget.StageLeftEnd => Resources.stageLeftEndTrim,
                FollowTarget.StageRightEnd => Resources.stageRightEndTrim,
                FollowTarget.All => Resources.everyone,
                FollowTarget.BasePoint => Resources.specifyFromReferencePositionTrim,
                FollowTarget.Group => Resources.group,
                _ => string.Empty,
            };
        }
    }
}

/*
 * Maps a role's post to its localized control-mode label: Free uses the manualControl text,
 * Follower uses autoControl, and Fix uses fixedFov.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Role Post表示用
    /// </summary>
    public class ObservableRoleDetailRolePost : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public RolePost? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Null or any other value gives an empty string, so an unset post leaves the cell
            // blank.
            return Value switch
            {
                RolePost.Free => Resources.manualControl,
                RolePost.Follower => Resources.autoControl,
                RolePost.Fix => Resources.fixedFov,
                _ => string.Empty,
            };
        }
    }
}

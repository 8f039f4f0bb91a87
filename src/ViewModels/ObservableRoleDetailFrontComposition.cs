/*
 * Maps a nullable front-composition setting to its localized label: Center uses the resetToCenter
 * text and Keep uses the keep text.
 */
using Prism.Mvvm;
using RoleSettingApp.Models.States;
using RoleSettingApp.Properties;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロール詳細Front Composition表示用
    /// </summary>
    public class ObservableRoleDetailFrontComposition : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public FrontComposition? Value { get; set; }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns>文字列</returns>
        public override string ToString()
        {
            // Null or any other value yields an empty string, so an unset composition shows
            // nothing.
            return Value switch
            {
                FrontComposition.Center => Resources.resetToCenter,
                FrontComposition.Keep => Resources.keep,
                _ => string.Empty,
            };
        }
    }
}

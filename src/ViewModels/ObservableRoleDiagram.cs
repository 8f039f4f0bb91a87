using Prism.Mvvm;

namespace RoleSettingApp.ViewModels
{
    /// <summary>
    /// ロールダイアグラム表示用
    /// </summary>
    public class ObservableRoleDiagram : BindableBase
    {
        /// <summary>
        /// 値
        /// </summary>
        public int? Value { get; set; }

        /// <summary>
        /// 名前
        /// </summary>
        public string RoleName { get; set; } = string.Empty;

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <returns> 文字列 </returns>
        public override string ToString() => (Value is not null and not 0) ? $"#{Value} : {RoleName}" : string.Empty;
    }
}

/*
 * User control with no behavior of its own; everything it displays is declared in its XAML markup.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// RestrictedAreaSettingIcon.xaml の相互作用ロジック
/// </summary>
public partial class RestrictedAreaSettingIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// RestrictedAreaSettingIcon コントロールクラスの新しいインスタンスを初期化します。
    /// </summary>
    public RestrictedAreaSettingIcon()
    {
        // Builds the element tree from the XAML and is the constructor's only step, with no
        // trailing return.
        InitializeComponent();
    }
    #endregion
}

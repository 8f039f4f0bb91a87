/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// PTLeftIcon.xaml の相互作用ロジック
/// </summary>
public partial class PTLeftIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// PTLeftIcon コントロールクラスのインスタンスを
    /// 初期化します。
    /// </summary>
    public PTLeftIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}

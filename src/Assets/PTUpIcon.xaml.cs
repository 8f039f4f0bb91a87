/*
 * User control with no behavior of its own; everything it displays is declared in its XAML.
 */
using System.Windows.Controls;

namespace RoleSettingApp.Assets;

/// <summary>
/// PTUpIcon.xaml の相互作用ロジック
/// </summary>
public partial class PTUpIcon : UserControl
{
    #region コンストラクタ
    /// <summary>
    /// PTUpIcon コントロールクラスのインスタンスを
    /// 初期化します。
    /// </summary>
    public PTUpIcon()
    {
        // Builds the element tree from the XAML; without this call the control would render empty.
        InitializeComponent();

        return;
    }
    #endregion
}
